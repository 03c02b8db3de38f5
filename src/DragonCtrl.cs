using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;

public class DragonCtrl {
    /// <summary>
    /// for fruit server消費成功時回傳中的message
    /// </summary>
    public const string c_sCostSuccessfully = "Cost Successfully";
    /// <summary>
    /// 遊戲最小倍數
    /// </summary>
    public const float c_fMinRate = 1.5f;
    /// <summary>
    /// The machine state.
    /// </summary>
    private static DragonState s_DragonMachineState = DragonState.NONE;
    /// <summary>
    /// The current state.
    /// </summary>
    private static DragonState s_DragonState = DragonState.NONE;
    /// <summary>
    /// The s_ download mode.
    /// </summary>
    private static DownloadMode s_DownloadMode = DownloadMode.NumInOnce;

    public static string s_sBundleID = "com.dalverex.fafafa";
    public static string s_sNowMachineID = string.Empty;
    public static string s_sNowMachineName = string.Empty;
    public static FeverState s_NowMachineFeverState = FeverState.NONE;
    public static string s_snCubeSessionID = string.Empty;
    public static string s_snCubeRecoveryData = string.Empty;
    public static double s_dTotalBet = 0;
    public static double s_dMaxTotalBet = 0;
    public static double s_dLineBetValue = 0;
    public static List<BetInfo> s_MachineBetList = new List<BetInfo>();
    public static List<BetInfo> s_TenBillionBetList = new List<BetInfo>();
    public static List<BetInfo> s_AllBetList = new List<BetInfo>();
    public static float s_fRecordMachineMenuObjX = 0f;
    public static float s_fRecordMachineMenuPanelX = 0f;
    public static int s_iChooseBetID = 0;
    public static int s_iInitBetID = 0;
    public static int s_iMaxLines = 0;
    public static string s_sGemGameMachineID = string.Empty;
    public static int s_iDefineLabelNormalSpacingX = 0;
    public static float s_fDefineLabelNormalSpacingX = 0f;
    public static int s_iDefineLabelBoldSpacingX = 0;
    public static float s_fDefineLabelBoldSpacingX = 0f;
    public static string s_sDALVEREXSessionID = string.Empty;
    public static int s_iDALVEREXInitToken = 0;
    public static LobbyDataWithFishHonter s_LobbyDataWithFishHonter = null;
    public static LobbyDataWithOceanKing s_LobbyDataWithOceanKing = null;
    public static FH_LobbyInitData s_FH_LobbyInitData = null;
    public static JSON s_FH_EnterLobbyData = null;
    public static FishHunterData sFishHunterData = null;
    public static bool s_bIsCachaponOpen = true;
    public static readonly string s_FishHunterGameName = "dalverexOceanKing2";
    public static readonly string s_FishHunterLobbyName = "dalverexOceanKing2Lobby";
    public static bool s_isCheckingAsset = false;
    public static bool s_isLeagueHintEnable = false;
    public static bool s_isRecoveryTheBetNoExistInList = false;
    public static Vector3 s_v3DefaultLabelScale = new Vector3(1f, 1f, 1f);
    public static bool s_bFirstOpenAppOnThisDeivce = false;
    public static int s_iChopsticks = 1001;
    public static bool s_bSingleMachineMode = false;
    public static bool s_bIsAgreeTermsOfService = false;
    public static bool s_bDebugPanel = false;
    public static JSON s_DirectlySlotJsonData = null;
    public static int s_iInGameDynamicPanelDepth = 50;
    public static bool s_bIsGroupCompetitionAlreadyPopUp = false;
    public static double s_dBetVipLimit = 0;

    /// <summary>
    /// 遊戲狀態
    /// </summary>
    public enum DragonState
    {
        /// <summary>
        /// The none.
        /// </summary>
        NONE,
        /// <summary>
        /// The login.
        /// </summary>
        LOGIN,
        /// <summary>
        /// The lobby.
        /// </summary>
        LOBBY,
        /// <summary>
        /// The rich lobby.
        /// </summary>
        RICH_LOBBY,
        /// <summary>
        /// The machine.
        /// </summary>
        MACHINE,
        /// <summary>
        /// The multi player game.
        /// </summary>
        MULTI_PLAYER_GAME,
        /// <summary>
        /// The fish hunter lobby.
        /// </summary>
        FISH_HUNTER_LOBBY,
        /// <summary>
        /// The fish hunter.
        /// </summary>
        FISH_HUNTER,
        /// <summary>
        /// The p k tournament lobby.
        /// </summary>
        PK_TOURNAMENT_LOBBY,
        /// <summary>
        /// The center lobby.
        /// </summary>
        CENTER_LOBBY,
        /// <summary>
        /// The arena lobby.
        /// </summary>
        ARENA_LOBBY,
        /// <summary>
        /// The game center.
        /// </summary>
        GAME_CENTER,
        /// <summary>
        /// The game center machine.
        /// </summary>
        GAME_CENTER_MACHINE,
        /// <summary>
        /// The scaratchlotterylobby.
        /// </summary>
        SCRATCHLOTTERYLOBBY,
        /// <summary>
        /// The fish hunter p k tournament lobby.
        /// </summary>
        FISH_HUNTER_PK_TOURNAMENT_LOBBY
    }

    /// <summary>
    /// Feverstate
    /// </summary>
    public enum FeverState
    {
        /// <summary>
        /// The none.
        /// </summary>
        NONE,
        /// <summary>
        /// The feve r_ recovery.
        /// </summary>
        FEVER_RECOVERY,
        /// <summary>
        /// The feve r_ recover y_ fail.
        /// </summary>
        FEVER_RECOVERY_FAIL
    }

    /// <summary>
    /// 下載模式
    /// </summary>
    public enum DownloadMode
    {
        /// <summary>
        /// The all in once.
        /// </summary>
        AllInOnce,
        /// <summary>
        /// The one by one.
        /// </summary>
        OneByOne,
        /// <summary>
        /// The num in once.
        /// </summary>
        NumInOnce
    }

    /// <summary>
    /// Gets the state.
    /// </summary>
    /// <value> The state. </value>
    public static DragonState State
    {
        get { return s_DragonState; }
        set
        {
            s_DragonState = value;

            if (s_DragonState == DragonState.LOBBY ||
            s_DragonState == DragonState.RICH_LOBBY ||
            s_DragonState == DragonState.FISH_HUNTER_LOBBY ||
            s_DragonState == DragonState.PK_TOURNAMENT_LOBBY ||
            s_DragonState == DragonState.ARENA_LOBBY ||
            s_DragonState == DragonState.FISH_HUNTER_PK_TOURNAMENT_LOBBY)
            {
                s_DragonMachineState = s_DragonState;
            }
            ALLAVEX.GameData.Instance.isMainGame = true;
        }
    }

    /// <summary>
    /// Gets the state of the machine.
    /// </summary>
    /// <value> The state of the machine. </value>
    public static DragonState MachineState
    {
        get { return s_DragonMachineState; }
    }

    /// <summary>
    /// Gets the dl mode.
    /// </summary>
    /// <value> The dl mode. </value>
    public static DownloadMode DlMode
    {
        get { return s_DownloadMode; }
    }

    /// <summary>
    /// 查看使用者是否在遊戲過程中使用備手機
    /// </summary>
    public enum Chuachou
    {
        /// <summary>
        /// The none.
        /// </summary>
        NONE,
        /// <summary>
        /// The never.
        /// </summary>
        NEVER,
        /// <summary>
        /// The modify.
        /// </summary>
        MODIFY,
    }

    /// <summary>
    /// Gets the <see cref="DragonCtrl"/>.
    /// </summary>
    /// <value> The s_ chuachou. </value>
    public static Chuachou s_Chuachou
    {
        get
        {
            if (s_iChopsticks < 100)
                return Chuachou.NEVER;
            else if (s_iChopsticks < 1000)
                return Chuachou.MODIFY;
            else
                return Chuachou.NONE;
        }
    }

    /// <summary>
    /// Gets the s_bs chuachou check.
    /// </summary>
    /// <value> The s_bs chuachou check. </value>
    public static bool s_bIsChuachouCheck
    {
        get
        {
            if (s_Chuachou == Chuachou.NEVER || s_Chuachou == Chuachou.MODIFY)
                return true;
            else
                return false;
        }
    }

    /// <summary>
    /// Gets the index of the s_machine id.
    /// </summary>
    /// <value> The index of the s_machine id. </value>
    public static int s_iMachineIDIndex
    {
        get { return GetMachineIDIndex(s_sNowMachineID); }
    }

    /// <summary>
    /// Gets the index of the machine id.
    /// </summary>
    /// <returns> The machine id index. </returns>
    /// <param name="sMachineID"> S machine I. </param>
    public static int GetMachineIDIndex(string sMachineID)
    {
        if (string.IsNullOrEmpty(sMachineID))
        {
            Debug.LogError("sMachineID is null");
            return 0;
        }

        sMachineID = sMachineID.Replace("_high", string.Empty);

        if (sMachineID.IndexOf("gdk") == 0)
        {
            sMachineID = sMachineID.Substring(3);
        }

        if (sMachineID.IndexOf("dalverex") == 0)
        {
            sMachineID = sMachineID.Substring(3);
        }

        if (Enum.IsDefined(typeof(MachineID), "M_" + sMachineID) == false)
        {
            return 0;
        }

        try
        {
            return (int)System.Enum.Parse(typeof(MachineID), "M_" + sMachineID);
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
        }

        return 0;
    }

    /// <summary>
    /// Gets the name of the lobby scene.
    /// </summary>
    /// <returns> The lobby scene name. </returns>
    /// <param name="sLobbyID"> S lobby I. </param>
    public static string GetLobbySceneName(string sLobbyID)
    {
        switch (sLobbyID)
        {
            case "pk_lobby":
                return "PKTournament";
            case "arena_lobby":
                return "Arena";
            case "tour_center":
                return "TournamentCenter";
            case "game_center_scene":
            case "game_center":
                return "GameCenterLobby";
            case "scratch_lottery_lobby":
                return "ScratchLotteryLobby";
            case "fish_lobby":
            case "fish_hunter_lobby":
                return "FishHunterLobby";
            case "fh_pk_lobby":
                return "FishHunterPKTournament";
        }

        return string.Empty;
    }

    /// <summary>
    /// Gets the name of the machine scene.
    /// </summary>
    /// <returns> The machine scene name. </returns>
    /// <param name="sMachineID"> S machine I. </param>
    public static string GetMachineSceneName(string sMachineID)
    {
        sMachineID = sMachineID.Replace("_high", string.Empty);
        switch (sMachineID)
        {
            case "dalverexDolphinsNight":
                return "Game39_DolphinNight_MG";
            case "dalverexWildWedding":
                return "Game20_WildWedding";
            case "dalverexHomerunBaseball":
                return "Game16_HomeRunBaseball_MG";
            case "dalverexLostEgypt":
                return "Game08_LostEgypt_MG";
            case "dalverexHelloDoggy":
                return "Game48_HelloDoggy_MG";
            case "dalverexFortunePanda":
                return "Game33_FortunePanda_MG";
            case "dalverexSAYURI":
                return "Game49_Geisha_MG";
            case "dalverexCalriTia":
                return "Game40_CalriTia_MG";
            case "dalverexMoneyMage":
                return "Game45_MoneyMage_MG";
            case "dalverexGodOfWealth":
                return "Game26_ChineseNewYear_MG";
            case "dalverexGongXiFaCai":
                return "Game46_FaFaFa_MG";
            case "dalverexVolcano":
                return "Game38_Volcano_MG";
            case "dalverexAladdin":
                return "Game21_AladdinGod_MG";
            case "dalverexRooster88":
                return "Game47_GoldenHen_MG";
            case "dalverexHotShot":
                return String.Empty;
            case "dalverexMedusa":
                return "Game50_Medusa_MG";
            case "dalverexMeetAlice":
                return "Game10_ALICE_MG";
            case "dalverexRobinOfSherwood":
                return "Game22_RobinHood_MG";
            case "dalverexGladiator":
                return "Game27_Gladiator_MG";
            case "dalverexIrishLuck":
                return "Game23_LrishLuck_MG";
            case "dalverexSexyEvil":
                return "Game42_SexyEvil_MG";

            case "dalverexCaptainJack":
                return "Game52_CaptainJack_MG";
            case "dalverexFireSpin":
                return "Game51_HotShot_MG";
            case "dalverexHercules":
                return "Game53_Hercules_MG";
            case "dalverexFortuneTree":
                SlotGDK.Instance.SetScreenOption(new Vector2(0, -10), 0.95f);
                return "Game54_FortuneTree_MG";
            case "dalverexWitchForest":
                return "Game56_TheWitch_MG";
            case "dalverexHoHoHo":
                return "Game62_XmasEx_MG";
            case "dalverexDayOfTheDead":
                return "Game55_DayofTheDead_MG";

            case "dalverex5DragonLegend":
                return "Game58_FiveDragon_MG";
            case "dalverexTheThreeLittlePigs":
                return "Game57_PigPigPig_MG";
            case "dalverexEasterIsland":
                return "Game59_Moai_MG";
            case "dalverexMonkeyKing":
                return "Game60_MonkeyKing_MG";
            case "dalverexSherlockHolmes":
                return "Game61_SherlockHolmes_MG";

            case "dalverexFruitCarnival":
                return "Game70_FruitCarnival_MG";
            case "dalverexJungleQueen":
                return "Game71_JungleQueen_MG";
            case "dalverexSambaCarnival":
                return "Game72_Samba_MG";
            case "dalverexZeus":
                return "Game73_Zeus_MG";
            case "dalverexWildFishing":
                return "Game74_Fishing_MG";
            case "dalverexWuZetian":
                return "Game75_WuZetian_MG";
            case "dalverexHighwayGold":
                return "Game78_HighwayKing_MG";
            case "dalverexFortuneOfLegends":
                return "Game77_FortuneOfLegends_MG";

            case "dalverexMeetAliceEX":
                return "Game79_Alice_MG"; //國王玩愛麗絲
            case "dalverexFortunePandaEX":
                return "Game65_FortunePandaEx_MG";
            case "dalverexFuXingGaoZhao":
                return "Game82_FuHsiangKaoChao_MG";
            case "dalverexBeachBabes":
                return "Game83_Beach_MG";
            case "dalverexGladiatorEX":
                return "Game67_Gladiator_MG";
            case "dalverexGodOfWealthEX":
                return "Game66_GodOfWealth_MG";
            case "dalverexFortuneCat":
                return "Game84_LuckyCat_MG";
            case "dalverexRobinOfSherwoodEX":
                return "Game86_RobinHoodEx_MG";
            case "dalverexHelloDoggyDeluxe":
                return "Game87_DeluxeHelloDoggy_MG";
            case "dalverexArcaneEgypt":
                return "Game88_ISIS_MG";
            case "dalverexThreeMusketeers":
                return "Game89_ThreeMusketeers_MG";//三劍客
            case "dalverexGoldenPiggy":
                return "Game90_GoldPig_MG";//金豬發發發
            case "dalverexFortuneLantern":
                return "Game92_SkyLanterns_MG";//天燈
            case "dalverexDragonKnight":
                return "Game91_Dragoon_MG";
            case "dalverexSongkranFestival":
                return "Game95_Songkran_MG";
            case "dalverexWildFishingEX":
                return "Game99_FishingEx_MG";//愛釣
            case "dalverexDaruma":
                return "Game93_Daruma_MG";
            case "dalverexMonsterFamily":
                return "Game100_VampireFamily_MG";
            case "dalverexAtlantis":
                return "Game97_AtlantisAncient_MG";
            case "dalverexGummyParty":
                return "Game94_GummyBear_MG";
            case "dalverexBridgeOfLove":
                return "Game101_TheCowherd_MG";
            case "dalverexAbyssalTrek":
                return "Game98_AtlantisModern_MG";
            case "dalverexPresidentMania":
                return "Game102_President_MG";
            case "dalverexRoyalAgent":
                return "Game103_RoyalAgent_MG";
            case "dalverexLionSafari":
                return "Game106_LionSafari_MG";
            case "dalverexBingoBingo":
                return "Game96_MexicanBingo_MG";
            case "dalverexMafia":
                return "Game107_Gangsta_MG";
            case "dalverexDragonGate":
                return "Game110_DragonGate_MG";
            case "dalverexMulan":
                return "Game113_HuaMuLan_MG";
            case "dalverexOnmyoji":
                return "Game114_Onmyoji_MG";
        }

        return string.Empty;
    }

    /// <summary>
    /// Gets the name of the machine bonus scene.
    /// </summary>
    /// <returns> The machine bonus scene name. </returns>
    /// <param name="sMachineID"> S machine I. </param>
    public static string GetMachineBonusSceneName(string sMachineID)
    {
        sMachineID = sMachineID.Replace("_high", string.Empty);
        switch (sMachineID)
        {
            case "dalverexGodOfWealth":
                return "Game26_ChineseNewYear_BG";

            default:
                Debug.LogError("No sMachineID Bonus Scene");
                break;
        }

        return string.Empty;
    }

    /// <summary>
    /// Gets the name of the game center game scene.
    /// </summary>
    /// <returns> The game center game scene name. </returns>
    /// <param name="sMachineID"> S machine I. </param>
    public static string GetGameCenterGameSceneName(string sMachineID)
    {
        switch (sMachineID)
        {
            case "dalverexSuperSeven":
                return "SuperSeven";

            case "dalverexWonderland":
                return "Wonderland";

            case "dalverexSpinRich":
                return "SpinRich";

            default:
                Debug.LogError("No sMachineID Game Center Scene");
                break;
        }

        return string.Empty;
    }

    /// <summary>
    /// Gets the machine mult lang index.
    /// </summary>
    /// <value> The machine mult lang index. </value>
    public static int GetMachineMultLangIndex
    {
        get
        {
            switch (s_iMachineIDIndex)
            {
                case 1:
                    return 194;
                case 2:
                    return 195;
                case 3:
                    return 196;
                case 4:
                    return 197;
                case 5:
                    return 198;
                case 6:
                    return 199;
                case 7:
                    return 200;
                case 8:
                    return 201;
                case 9:
                    return 202;
                case 10:
                    return 206;
                case 11:
                    return 228;
                case 12:
                    return 238;
                case 13:
                    return 237;
                case 14:
                    return 243;
                case 15:
                    return 268;
                case 16:
                    return 269;
                case 17:
                    return 270;
                case 18:
                    return 271;
                case 19:
                    return 272;
                case 20:
                    return 273;
            }
            return 0;
        }
    }

    /// <summary>
    /// Gets the fly coin num by buy.
    /// </summary>
    /// <returns> The fly coin num by buy. </returns>
    /// <param name="dCoin"> The coin. </param>
    public static int GetFlyCoinNumByBuy(double dCoin)
    {
        //購買飛幣數量
        double[] d15mil = new double[7] {15000000, 6250000, 3750000, 1250000, 625000, 375000, 62500};

        int[] iRtn = new int[7] { 14, 13, 12, 11, 10, 9, 8 };

        for (int i = 0; i < iRtn.Length; i++)
        {
            if (dCoin > d15mil[i])
            {
                return iRtn[i];
            }
        }

        return UnityEngine.Random.Range(8, 15);
    }

    /// <summary>
    /// Gets the fly coin num by reward.
    /// </summary>
    /// <returns> The fly coin num by reward. </returns>
    /// <param name="dCoin"> The coin. </param>
    public static int GetFlyCoinNumByReward(double dCoin)
    {
        //日常獎勵飛幣數量
        double[] d6w = new double[7] { 60000, 55000, 50000, 30000, 12000, 3000, 500 };

        int[] iRtn = new int[7] { 14, 13, 12, 11, 10, 9, 8 };

        for (int i = 0; i < iRtn.Length; i++)
        {
            if (dCoin > d6w[i])
            {
                return iRtn[i];
            }
        }

        return UnityEngine.Random.Range(8, 15);
    }

    /// <summary>
    /// Gets the feedback url with parameters.
    /// </summary>
    /// <returns> The feedback url with parameters. </returns>
    /// <param name="url"> URL. </param>
    public static string GetFeedbackUrlWithParams(string url)
    {
        string suffix = string.Empty;
        suffix += "Auto_ID=" + UserData.Instance.m_sArkID;
        suffix += "&反應問題時間=" + DateTime.UtcNow.AddHours(8);
        suffix += "&國家=" + DeviceInfo.LocaleCountry();
        suffix += "&手機型號=" + SystemInfo.deviceModel;
        string os = SystemInfo.operatingSystem;
        suffix += "&作業系統=" + os.Substring(0, os.Length > 20 ? 20 : os.Length);
        suffix += "&遊戲版本=" + DeviceInfo.GameRealVersion();
        suffix += "&IMEI=" + DeviceInfo.GetDeviceID();//IMEI
        suffix += "&VIP等級=" + UserData.Instance.m_iVIPLv;
        suffix += "&當下金幣數量=" + UserData.Instance.m_dCoinNum;
        suffix += "&當下VP數量=" + UserData.Instance.m_iVPNum;
        suffix += "&UDID=" + LogCtrl.GetUDID();
#if UNITY_IOS
        suffix += "&MacIDFV=" + Local.GetString(SaveType.MACIDFV);
#endif

        url += "?";
        url += suffix;

        return url;
    }

    /// <summary>
    /// Saves the pic data.
    /// </summary>
    /// <param name="pic"> Pic. </param>
    /// <param name="sURL"> S UR. </param>
    /// <param name="sFileName"> S file name. </param>
    public static void SavePicData(WWW pic, string sURL, string sFileName)
    {
        string filePath = Downloader.GetLocalPath(Downloader.FileType.ADPic);

        JSON jsonData = new JSON();
        string localPic = Local.GetString(SaveType.LOCAL_FLASH_SALE_PIC);
        if (!string.IsNullOrEmpty(localPic))
        {
            jsonData.serialized = localPic;
        }

        DateTimer dt = new DateTimer();
        JSON jsonField = new JSON();
        jsonField["time"] = dt.GetLastTime();
        jsonField["URL"] = sURL;
        jsonData[sFileName] = jsonField;

        List<string> pics = new List<string>();

        List<string> keys = new List<string>(jsonData.fields.Keys);
        for (int i = 0; i < keys.Count; ++i)
        {
            string time = jsonData.ToJSON(keys[i]).ToString("time");
            DateTimer delDt = new DateTimer(time);

            if (delDt.GetTime() < ArgsCtrl.Instance.m_dDeleteADPicTime)
            {
                pics.Add(keys[i]);
            } else
            {
                jsonData.fields.Remove(keys[i]);
            }
        }

        Local.SetString(SaveType.LOCAL_FLASH_SALE_PIC, jsonData.serialized);

        BaseFunc.DeleteAllFilesFromPath(filePath, pics);
        BaseFunc.SaveFileToDevice(pic.bytes, filePath, sFileName);
    }

    /// <summary>
    /// Gets the name of the local filename.
    /// </summary>
    /// <returns> The local filename. </returns>
    /// <param name="sURL"> S UR. </param>
    public static string GetLocalFilename(string sURL)
    {
        if (string.IsNullOrEmpty(sURL)) return string.Empty;

        JSON jsonData = new JSON();
        string localPic = Local.GetString(SaveType.LOCAL_FLASH_SALE_PIC);
        if (!string.IsNullOrEmpty(localPic))
        {
            jsonData.serialized = localPic;
        }

        List<string> keys = new List<string>(jsonData.fields.Keys);
        for (int i = 0; i < keys.Count; ++i)
        {
            string compareUrl = jsonData.ToJSON(keys[i]).ToString("URL");
            if (compareUrl == sURL)
            {
                string local = Downloader.GetLocalPath(Downloader.FileType.ADPic, keys[i]);
                if (File.Exists(local) == false)
                {
                    Debug.LogError("No File: " + local);
                    return string.Empty;
                }
                return keys[i];
            }
        }

        return string.Empty;
    }
}
