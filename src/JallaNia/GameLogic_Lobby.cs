using UnityEngine;

namespace JallaNia
{
    /// <summary>
    /// The fish games' link to the lobby: the room the player chose, the servers, the player's
    /// settings, the moves between the fish lobby, a fish table and the login, and the event log
    /// of the fish games.
    /// </summary>
    public class GameLogic_Lobby : MonoBehaviour
    {
        public enum GameLevel
        {
            none,
            newbie,
            rookie,
            junior,
            common,
            normal,
            delux,
            vip,
            king_taco,
            pk,
        }

        public enum scene
        {
            LoginScreen,
            Lobby,
            InGame,
        }

        public static GameLogic_Lobby Instance { get; private set; }

        public GameLevel gameLevel = GameLevel.none;
        public scene currentScene = scene.LoginScreen;
        public string ServerUrl = "http://127.0.0.1:8280/";
        public string ServerCNUrl = "http://127.0.0.1:8280/";
        /// <summary>Country of the player's address, as the lobby server reported it.</summary>
        public string IPCountry = string.Empty;
        public bool m_isHideTW_flag;
        public bool isTutorialGoToRookieFlag;
        public bool isRookieGoToNormalFlag;
        public bool isPreloaded;
        public bool TournamentOpen;
        /// <summary>The download prompt shown before a room's bundles are fetched.</summary>
        public GameObject m_CheckDownloadMsg;
        public FH_LobbyInitData initData;

        void Awake()
        {
            Instance = this;
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        /// <summary>The room type to join: the fish lobby's choice, else the game level.</summary>
        public string GetChooseRoom()
        {
            if (DragonCtrl.sFishHunterData != null && !string.IsNullOrEmpty(DragonCtrl.sFishHunterData.sChooseRoom))
            {
                return DragonCtrl.sFishHunterData.sChooseRoom;
            }
            return gameLevel.ToString();
        }

        public string GetIPCountry()
        {
            return IPCountry;
        }

        public bool GetLobbySoundOn()
        {
            return PlayerPrefs.GetInt("FH_LobbySoundOn", 1) == 1;
        }

        /// <summary>Shown name of a VIP level (0 is "VIP1").</summary>
        public string GetVIPText(int vip)
        {
            return "VIP" + (vip + 1);
        }

        /// <summary>The game language's code: EN, CHT, CHS, JP, TA (Thai), ID, VN.</summary>
        public string GetLang()
        {
            switch (LanguageCtrl.Instance._LanguageType)
            {
                case LanguageCtrl.LanguageType.CHINESE_T: return "CHT";
                case LanguageCtrl.LanguageType.CHINESE_S: return "CHS";
                case LanguageCtrl.LanguageType.JP: return "JP";
                case LanguageCtrl.LanguageType.TH: return "TA";
                case LanguageCtrl.LanguageType.ID: return "ID";
                case LanguageCtrl.LanguageType.VN: return "VN";
                default: return "EN";
            }
        }

        public string GetLangMulti()
        {
            return GetLang();
        }

        public bool isTouramentOpen()
        {
            return TournamentOpen;
        }

        /// <summary>Asks the store for the current sales; BuyCtrl.OnGetSaleInfo answers.</summary>
        public void GetSaleSwitch()
        {
            BuyCtrl.Instance.SendGetFHFlashSale(false);
        }

        /// <summary>Shows the download prompt for room's bundles, or starts the room when there is none.</summary>
        public void CheckDownloadAssetbundle(string room)
        {
            if (m_CheckDownloadMsg != null)
            {
                m_CheckDownloadMsg.SetActive(true);
                return;
            }
            FishStart();
        }

        /// <summary>Called once the room's bundles are on the device (EnterFishHunterCheck, the download prompt).</summary>
        public void FishStart()
        {
            isPreloaded = true;
            StartLoadFishScene();
        }

        /// <summary>
        /// Loads the table scene from FishHunter_Init (its SceneLoading shows the progress); the table plays
        /// the chosen room as gameLevel. The "tutorial" room (the fish lobby's tutorial board) loads the offline
        /// tutorial's scene instead (FH_TutorialManager and its parts), which joins no table.
        /// </summary>
        public void StartLoadFishScene()
        {
            GameLevel level;
            gameLevel = System.Enum.TryParse(GetChooseRoom(), out level) ? level : GameLevel.none;
            currentScene = scene.InGame;
            SourceManager.Instance.ChangeScene(GetChooseRoom() == "tutorial" ? TutorialScene : "FishHunter");
        }

        /// <summary>The offline tutorial's scene.</summary>
        public const string TutorialScene = "FH_Tutorial";

        /// <summary>Leaves the fish table: for the fish lobby, or where a PK duel's exit set the stage (FHPKTourCtrl.PKStage: its lobby, the login,
        /// or a new duel from the table: Replay_PK, its socket closed and the duel's table loaded as FHPKTourCtrl.EnterGame does from outside it).</summary>
        public void GotoUnloadScene()
        {
            PKTournament.FHPKTourCtrl pk = PKTournament.FHPKTourCtrl.Instance;
            if (pk != null && pk.PKStage == PKTournament.LoadingStage.GotoPKLobby)
                pk.ToPKLobby();
            else if (pk != null && pk.PKStage == PKTournament.LoadingStage.GotoLoginLobby)
                pk.ToLoginLobby();
            else if (pk != null && pk.PKStage == PKTournament.LoadingStage.Replay_PK)
            {
                ValriZo.GameClient.Instance.ExitGame(); // the ended duel's table socket: the new duel's table joins anew
                LoadSceneManager.Instance.LoadScene("FishHunter_Init", false);
            }
            else
                GotoLobby();
        }

        public void GotoLobby()
        {
            currentScene = scene.Lobby;
            LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.FishHunterLobby, true);
        }

        public void GotoLogin()
        {
            ResetFishData();
            currentScene = scene.LoginScreen;
            LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.Login, true);
        }

        /// <summary>Forgets the chosen room and the table flags.</summary>
        public void ResetFishData()
        {
            gameLevel = GameLevel.none;
            isRookieGoToNormalFlag = false;
            isTutorialGoToRookieFlag = false;
            initData = null;
        }

        public void LobbySalePictureDownload(GameObject owner)
        {
            Log("LobbySalePictureDownload " + (owner != null ? owner.name : string.Empty));
        }

        /// <summary>Asks the lobby server to settle the table's exp into levels (RESOLVE_TABLE_GAME, as the fish lobby's entry does);
        /// a level reached goes to the table's level-up (PlayerLvUp) with its reward.</summary>
        public void SendLevelUpCmd()
        {
            Log("LevelUp");
            if (NetCnct.Instance == null)
            {
                return;
            }
            JSON param = new JSON();
            param["game_id"] = 304;
            NetCnct.Instance.SendCmd(CMD.RESOLVE_TABLE_GAME, param, (sArkType, status, cmdData, sSN, www, extra) =>
            {
                JSON data = cmdData != null ? cmdData.ToJSON("data") : null;
                if (data == null || !data.ToBoolean("game_level_up") || PlayerLvUp.Instance == null)
                {
                    return;
                }
                JSON info = data.ToJSON("game_level_info");
                if (PlayerLvUp.Instance.m_PlayerLv == 0)
                {
                    PlayerLvUp.Instance.m_PlayerLv = UserData.Instance.m_iLv; // the level before (LevelUp's original level)
                }
                UserData.Instance.m_iLv = data.ToJSON("user_status").ToInt("game_level");
                PlayerLvUp.Instance.LevelUp(UserData.Instance.m_iLv, info.ToJSON("level_reward").ToDouble("coin"), info.ToInt("special_bonus"));
            }, CmdData.LEVEL.IGNORE);
        }

        /// <summary>Keeps the lobby session alive while the player is at a table.</summary>
        public void SendEchoHttp()
        {
            if (NetCnct.Instance != null)
            {
                NetCnct.Instance.SendCmd(CMD.ECHO, new JSON(), null);
            }
        }

        // Event log of the fish games.
        public void LogServerError(string code, string detail = "") { Log("ServerError " + code + " " + detail); }
        public void LogConnectError() { Log("ConnectError"); }
        public void LogBundleError(string bundle) { Log("BundleError " + bundle); }
        public void LogEnterGame() { Log("EnterGame " + GetChooseRoom()); }
        public void LogLoadFinish() { Log("LoadFinish"); }
        public void LogLockFish(string data) { Log("LockFish " + data); }
        public void LogFishSingal(JSON data) { Log("FishSignal " + (data != null ? data.serialized : string.Empty)); }

        static void Log(string msg)
        {
            Debug.Log("[GameLogic_Lobby] " + msg);
        }
    }
}
