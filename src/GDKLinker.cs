/*
 * Connects the slot-machine game to an outside host layer. Static events carry JSON snapshots of
 * game moments (load, round start and end, stake change, features, top bar, win counting) out to
 * subscribers, and public methods let the host press buttons, set bets and push balances in.
 * Server requests go through NetCnct.SendCmd with a matching Receive method as callback, and
 * DragonCtrl.MachineState picks between the PK tournament, arena and normal command variants. Each
 * Receive method first filters errors through IsStatusErrorAndShowErrorMsg, then updates UserData,
 * hands a rewrapped game JSON to NetworkConnt and raises s_ResponseResult. ReceiveStartGame also
 * rebuilds DragonCtrl's shared bet list, and SendSpinData reads bet IDs from that list by index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FishCore;
using ALLAVEX;
using Ark;
using System;
using System.Linq;
using InGameCommunity;

public delegate void VoidCallBack();
/// <summary>
/// Used by s_RoundEnded and s_RoundPresent, whose raisers hand the handler's bool back to their
/// callers.
/// </summary>
public delegate bool BoolJSONCallBack(JSON _dataJS);

/// <summary>
/// 用來串接 GDK SDK 的物件
/// </summary>
public class GDKLinker
{
    /// <summary>
    /// These events are static, so handlers stay attached regardless of the singleton. Every raiser
    /// below checks for null first, so an event with no subscriber is simply skipped.
    /// </summary>
    public static event VoidJSONCallBack s_AutoPlayToggled = null;
    public static event VoidJSONCallBack s_StackChange = null;
    public static event VoidJSONCallBack s_RoundStarted = null;
    /// <summary>
    /// With several handlers attached, invoking a multicast delegate yields only the last handler's
    /// return value. With none attached, RoundEnded and RoundPresent return false.
    /// </summary>
    public static event BoolJSONCallBack s_RoundEnded = null;
    public static event BoolJSONCallBack s_RoundPresent = null;
    public static event VoidJSONCallBack s_FeatureStarted = null;
    public static event VoidJSONCallBack s_FeatureEnded = null;
    public static event VoidJSONCallBack s_Loaded = null;
    public static event VoidJSONCallBack s_InvokeService = null;
    public static event VoidJSONCallBack s_ResponseResult = null;

    public static event VoidJSONCallBack s_SetTopBarButton = null;
    public static event VoidJSONCallBack s_WinCountStarted = null;

    /// <summary>
    /// Created eagerly by the static initializer through the private constructor, so the machine-ID
    /// table is filled before any Instance access.
    /// </summary>
    private static GDKLinker s_instance = new GDKLinker();
    // 用來加到字串上方便區分機種的類別名稱，也就是 ALLAVEX 這個命名空間中的類別名稱
    private Dictionary<string, int> m_MachineStrIDDic = new Dictionary<string, int>();

    /// <summary>
    /// Both singletons are captured once, when this object is constructed. If either Instance
    /// property later returned a different object, these fields would still hold the first one.
    /// </summary>
    private UserData m_userData = UserData.Instance;
    private ALLAVEX.GameData m_gameData = ALLAVEX.GameData.Instance;

    //=============================OverWork===============
    private VIPLv m_UnlockVIPLv;
    //=============================================================
    #region 送指令給伺服器後，等待X秒才收到伺服器真正回應 需變數
    //需要等待S秒才能開始START_GAME，起跑時間GDK拿取方式不同於原本方式導致功能問題
    private float m_fDelayTime = 0;
    private List<AutoSpinInfo> m_AutoSpinList = new List<AutoSpinInfo>();
    #endregion

    private static List<recvBonus> m_recvBonusList = new List<recvBonus>();

    /// <summary>
    /// Dictionary.Add throws ArgumentException on a repeated key, so each name may appear only
    /// once. A repeat would make the static initialization of s_instance fail.
    /// </summary>
    private GDKLinker()
    {
        //=============================================================
        m_MachineStrIDDic.Add("dalverexLostEgypt", 8);
        m_MachineStrIDDic.Add("dalverexMeetAlice", 10);
        m_MachineStrIDDic.Add("dalverexHomerunBaseball", 16);
        m_MachineStrIDDic.Add("dalverexWildWedding", 20);
        m_MachineStrIDDic.Add("dalverexAladdin", 21);
        m_MachineStrIDDic.Add("dalverexRobinOfSherwood", 22);
        m_MachineStrIDDic.Add("dalverexIrishLuck", 23);
        m_MachineStrIDDic.Add("dalverexGodOfWealth", 26);
        m_MachineStrIDDic.Add("dalverexGladiator", 27);
        m_MachineStrIDDic.Add("dalverexFortunePanda", 33);
        m_MachineStrIDDic.Add("dalverexVolcano", 38);
        m_MachineStrIDDic.Add("dalverexDolphinsNight", 39);
        m_MachineStrIDDic.Add("dalverexCalriTia", 40);
        m_MachineStrIDDic.Add("dalverexSexyEvil", 42);
        m_MachineStrIDDic.Add("dalverexMoneyMage", 45);
        m_MachineStrIDDic.Add("dalverexGongXiFaCai", 46);
        m_MachineStrIDDic.Add("dalverexRooster88", 47);
        m_MachineStrIDDic.Add("dalverexHelloDoggy", 48);
        m_MachineStrIDDic.Add("dalverexSAYURI", 49);
        m_MachineStrIDDic.Add("dalverexMedusa", 50);
        m_MachineStrIDDic.Add("dalverexFireSpin", 51);
        m_MachineStrIDDic.Add("dalverexCaptainJack", 52);
        m_MachineStrIDDic.Add("dalverexHercules", 53);

        // The keys are copied to a list first because adding to a Dictionary while enumerating its
        // Keys throws InvalidOperationException.
        List<string> Dirstr2ID = new List<string>(m_MachineStrIDDic.Keys);
        // NOTE: 舊版沒有高倍場的 serverID, 為了不改海豚小遊戲的code,需要start_game都傳低倍場的game_id
        for (int i = 0; i < Dirstr2ID.Count; i++)
        {
            // Each base name gets a twin with "_high" appended that carries the same number. A
            // base key mapped to 16 and its twin both give 16, and the table grows from 23 to 46
            // entries.
            m_MachineStrIDDic.Add(Dirstr2ID[i] + "_high", m_MachineStrIDDic[Dirstr2ID[i]]);
        }
        //=============================================================
    }
    //<!----------------------------------------送指令給伺服器開始------------------------------->
    public static GDKLinker Instance { get { return s_instance; } }
    #region ExpActivity

    /// <summary>
    /// 回傳給後端玉玦挑戰選擇的關卡
    /// </summary>
    public static void NetCallProtocol2(int id, Dictionary<int, System.Object> protocol)
    {
        // protocol[0] must hold a boxed int. A missing key throws KeyNotFoundException and any
        // other boxed type throws InvalidCastException, and either happens before anything is
        // sent.
        int selectID = (int)protocol[0];
        JSON dataJS = new JSON();

        dataJS["selection"] = selectID;
        // Goes out as ENTER_BONUS_NEXT_LEVEL with a body holding only selection, and
        // ReceiveEnterBonusNextLevel handles the reply.
        Instance.SendEnterBonusNextLevel(dataJS);
    }

    #endregion

    /// <summary>
    /// Precondition: the main game host returned by MainGameAgent must exist when this is called.
    /// </summary>
    public void SetRoundPresented()
    {
        IMainGameHost mainHost = ALLAVEX.MainGameAgent.Instance.getMainGameHostInstance();
        mainHost.SetRoundPresented();
    }

    #region 按鈕點擊

    /// <summary>
    /// 轉/停/Start/Skip 按鈕介面
    /// </summary>
    public void RightBottomBtnRequest()
    {
        // Checked once here and again inside each helper. Without an InputHandler the press only
        // logs, and none of the four requests is made, not even the skip, which does not itself
        // use InputHandler.
        if (ALLAVEX.InputHandler.MonoRef == null)
        {
            Debug.LogError("InputHandler.MonoRef == null");
            return;
        }
        // All four requests go out on every press, in the fixed order spin, stop, start, skip.
        SpinRequested();
        StopRequested();
        StartRequested();
        SkipRequested();
    }

    /// <summary>
    /// 轉
    /// </summary>
    void SpinRequested()
    {
        if (ALLAVEX.InputHandler.MonoRef == null)
        {
            Debug.LogError("InputHandler.MonoRef == null");
            return;
        }
        InputHandler.MonoRef.SpinRequestIfAvailable();
    }
    /// <summary>
    /// 停
    /// </summary>
    void StopRequested()
    {
        if (ALLAVEX.InputHandler.MonoRef == null)
        {
            Debug.LogError("InputHandler.MonoRef == null");
            return;
        }
        InputHandler.MonoRef.StopRequestIfAvailable();
    }
    /// <summary>
    /// start
    /// </summary>
    void StartRequested()
    {
        if (ALLAVEX.InputHandler.MonoRef == null)
        {
            Debug.LogError("InputHandler.MonoRef == null");
            return;
        }
        InputHandler.MonoRef.StartPressIfAvailable();
    }
    /// <summary>
    /// skip
    /// </summary>
    void SkipRequested()
    {
        // Unlike the other three, skip goes to the main game host's effect controller. It does
        // nothing, without logging, when the host or its controller is null.
        IMainGameHost mainHost = ALLAVEX.MainGameAgent.Instance.getMainGameHostInstance();
        if (mainHost != null && mainHost.GetEffectController != null)
        {
            mainHost.GetEffectController.SkipIfAvailable();
        }
    }
    #endregion

    #region 返回UI Scene
    /// <summary>
    /// 更新金額到 UI Scene
    /// </summary>
    /// <param name="dBalance"></param>
    public void UpdateBalance(double dBalance)
    {
        // UpdateUserData calls this with the coin value after its level-reward and jackpot
        // adjustments.
        ALLAVEX.NetworkConnt.Instance.SetBalance(dBalance);
    }

    /// <summary>
    /// 更新金額到 ArenaLobby
    /// </summary>
    /// <param name="dBalance"></param>
    public void UpdateCoin(double dBalance)
    {
        // Acts only in the arena lobby with an InputHandler present; elsewhere the call has no
        // effect. ToString("N0") rounds to a whole number with group separators for the current
        // culture, e.g. 1234567.6 shows as 1,234,568 under en-US.
        if (DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY && InputHandler.MonoRef != null)
        {
            InputHandler.MonoRef.UpdateArenaBalanceLabelUI(dBalance.ToString("N0"));
        }
    }

    /// <summary>
    /// 設定 BET 倍率
    /// </summary>
    /// <param name="iBetID"></param>
    public void SetBetID(int iBetID)
    {
        // Linear search for the first entry whose server bet ID matches; the UI is then given the
        // list position, not the ID. For IDs 3, 5, 9 and iBetID 5, SetBetIndex(1) is called. With
        // no match nothing changes and nothing is logged.
        for (int i = 0; i < DragonCtrl.s_MachineBetList.Count; i++)
        {
            BetInfo betInfo = DragonCtrl.s_MachineBetList[i];
            if (betInfo.m_iID == iBetID)
            {
                if (ALLAVEX.InputHandler.MonoRef != null)
                    ALLAVEX.InputHandler.MonoRef.SetBetIndex(i);
                Debug.LogError("SetBetID: " + iBetID + " done");
                break;
            }
        }
    }

    /// <summary>
    /// 設定 BET 倍率
    /// </summary>
    /// <param name="dBetValue"></param>
    public void SetBetIDByBetValue(double dBetValue)
    {
        for (int i = 0; i < DragonCtrl.s_MachineBetList.Count; i++)
        {
            BetInfo betInfo = DragonCtrl.s_MachineBetList[i];
            // Uses exact equality between the double and the line bet, so 50.0 matches a line bet
            // of 50 but 50.0001 does not, and the first match wins. ReceiveStartGame uses this to
            // apply the PK battle bet.
            if (betInfo.m_iLineBet == dBetValue)
            {
                if (ALLAVEX.InputHandler.MonoRef != null)
                    ALLAVEX.InputHandler.MonoRef.SetBetIndex(i);
                Debug.LogError("BetValue:" + dBetValue.ToString() + "SetBetID: " + betInfo.m_iID + " done");
                break;
            }
        }
    }
    /// <summary>
    /// 取得玩家 iBetIndex
    /// </summary>
    /// <returns></returns>
    public int GetBetID(int iBetIndex)
    {
        // Only the upper bound is tested. An index of Count or more logs and returns -1, and the
        // index must also be 0 or more for the list access below.
        if (iBetIndex >= DragonCtrl.s_MachineBetList.Count)
        {
            Debug.LogError("GDKLinker GetBetID" + " iBetIndex: " + iBetIndex + " >= s_MachineBetList.Count: " + DragonCtrl.s_MachineBetList.Count);
            return -1;
        }
        return DragonCtrl.s_MachineBetList[iBetIndex].m_iID;
    }

    /// <summary>
    /// 取得玩家 Game的 BetIndex
    /// </summary>
    /// <returns></returns>
    public int GetGameBetIndex(int iD)
    {
        // Inverse of GetBetID: returns the first position whose ID equals iD, or -1 if there is
        // none. For IDs 3, 5, 9 and iD 9 it returns 2.
        for (int i = 0; i < DragonCtrl.s_MachineBetList.Count; i++)
        {
            if (iD == DragonCtrl.s_MachineBetList[i].m_iID)
                return i;
        }
        return -1;
    }

    public bool IsPopUpShow()
    {
        return PopUpMessageCtrl.IsNowShowMessage();
    }

    public void SetInputEnable(bool bEnable)
    {
        // If the award controller or its input controller is missing, the call has no effect.
        if (NewAwardProcessCtrl.Instance != null && NewAwardProcessCtrl.Instance.m_InputController != null)
        {
            NewAwardProcessCtrl.Instance.m_InputController.EnableSpinBetButtons(bEnable);
        }
    }

    public bool GetWinEffectIsPlaying()
    {
        bool result = false;
        if (NewAwardProcessCtrl.Instance != null)
        {
            result = NewAwardProcessCtrl.Instance.IsWinEffectPlaying();
        }
        // This second check runs only when no win effect is reported. A feature remote that exists
        // and is not yet ending also counts as playing, so the result is true during a running
        // feature even with no win animation.
        if(!result)
        {
            result |= ( MainGameAgent.Instance != null && MainGameAgent.Instance.getMainGameHostInstance().featureRemote != null 
            && !MainGameAgent.Instance.getMainGameHostInstance().featureRemote.IsEnding );
        }
        return result;
    }
    #endregion
    #region 傳值至NGUI
    /// <summary>
    /// 進入機台 (第一次轉動之前)
    /// </summary>
    public void Loaded(bool bAutoSpin, int iMode)
    {
        // Carries is_auto_spin and mode, the same shape RoundEnded and RoundPresent send.
        JSON mDataJS = new JSON();
        mDataJS["is_auto_spin"] = bAutoSpin;
        mDataJS["mode"] = iMode;
        if (s_Loaded != null)
            s_Loaded(mDataJS);
    }
    /// <summary>
    /// 呼叫開始
    /// </summary>
    public void RoundStarted(int iBetIndex, double dBetValue, int iLineNum, double dTotalBet, int iPlayMode)
    {
        JSON mDataJS = new JSON();
        mDataJS["bet_index"] = iBetIndex;
        mDataJS["line_num"] = iLineNum;
        // Play mode 0 reports the real bet amounts. Any other mode zeroes bet_value and
        // total_bet_value but keeps bet_index and line_num, so mode 1 with a 500 total bet sends
        // total_bet_value 0.
        if (iPlayMode == 0)
        {
            mDataJS["bet_value"] = dBetValue;
            mDataJS["total_bet_value"] = dTotalBet;
        }
        else
        {
            mDataJS["bet_value"] = 0;
            mDataJS["total_bet_value"] = 0;
        }


        if (s_RoundStarted != null)
            s_RoundStarted(mDataJS);
    }
    /// <summary>
    /// Spin 動畫結束時送出 Bet and Line and Play demo
    /// </summary>
    public bool RoundEnded(bool bAutoSpin, int iMode)
    {
        JSON mDataJS = new JSON();
        mDataJS["is_auto_spin"] = bAutoSpin;
        mDataJS["mode"] = iMode;
        if (s_RoundEnded != null)
            return s_RoundEnded(mDataJS);
        return false;
    }

    public bool RoundPresent(bool bAutoSpin, int iMode)
    {
        JSON mDataJS = new JSON();
        mDataJS["is_auto_spin"] = bAutoSpin;
        mDataJS["mode"] = iMode;
        if (s_RoundPresent != null)
            return s_RoundPresent(mDataJS);
        return false;
    }

    /// <summary>
    /// 呼叫下注或是下注線變動
    /// </summary>
    public void StakeChanged(int iBetIndex, double dBetValue, int iLineNum, double dTotalBet)
    {
        JSON mDataJS = new JSON();
        mDataJS["bet_index"] = iBetIndex;
        mDataJS["bet_value"] = dBetValue;
        mDataJS["line_num"] = iLineNum;
        mDataJS["total_bet_value"] = dTotalBet;

        // Same four keys as RoundStarted, but the amounts are never zeroed here, whatever the play
        // mode.
        if (s_StackChange != null)
            s_StackChange(mDataJS);
    }
    /// <summary>
    /// 進入Bonus
    /// </summary>
    public void FeatureStarted(JSON dataJS)
    {
        // Pass-through: the caller's JSON reaches subscribers unchanged, as in FeatureEnded,
        // SetTopBarButton and WinCountingStarted.
        if (s_FeatureStarted != null)
            s_FeatureStarted(dataJS);
    }
    /// <summary>
    /// 結束Bonus
    /// </summary>
    public void FeatureEnded(JSON dataJS)
    {
        if (s_FeatureEnded != null)
            s_FeatureEnded(dataJS);
    }

    /// <summary>
    /// 設定上方列按鈕
    /// </summary>
    public void SetTopBarButton(JSON dataJS)
    {
        if (s_SetTopBarButton != null)
            s_SetTopBarButton(dataJS);
    }

    /// <summary>
    /// 開始跑分
    /// </summary>
    public void WinCountingStarted(JSON dataJS)
    {
        if (s_WinCountStarted != null)
            s_WinCountStarted(dataJS);
    }

    #endregion

    //<!----------------------------------------送指令給伺服器結束------------------------------->
    #region 送指令給伺服器 GDKLinker.Instance
    /// <summary>
    /// 開始遊戲
    /// </summary>
    /// <param name="iGameID">機台ID</param>
    public void SendStartGame(int iGameID)
    {
        JSON dataJS = new JSON();

        // An unknown ID only logs. The request is still built and sent, since the body uses
        // DragonCtrl.s_sNowMachineID rather than iGameID.
        if (!m_MachineStrIDDic.ContainsValue(iGameID))
        {
            Debug.LogError("GameID " + iGameID + " not exist.");
        }

        string sGameID = string.Empty;
        // Reverse lookup by value: takes the first key in enumeration order that holds this
        // number. Because base and "_high" forms share a number, either one may come first.
        List<string> Dirstr2ID = new List<string>(m_MachineStrIDDic.Keys);
        for (int i = 0; i < Dirstr2ID.Count; i++)
        {
            if (m_MachineStrIDDic[Dirstr2ID[i]] == iGameID)
            {
                sGameID = Dirstr2ID[i];
                Debug.Log("sGameID: " + sGameID, Debug.PrintLevel.all);
                break;
            }
        }
        // Stripping "_high" lets a high-room machine ID compare equal to its base name. A mismatch
        // only logs.
        if (DragonCtrl.s_sNowMachineID.Replace("_high", string.Empty) != sGameID)
        {
            Debug.LogError("ERROR: ID " + DragonCtrl.s_sNowMachineID);
        }

        // The server receives the current machine ID string, including any "_high" suffix, plus
        // the starting bet ID and the client version.
        dataJS["game_id"] = DragonCtrl.s_sNowMachineID;
        dataJS["select_bet_id"] = DragonCtrl.s_iInitBetID;
        dataJS["publish_ver"] = DeviceInfo.GameRealVersion();

        // The lobby state picks the command, and every variant replies to ReceiveStartGame. PK
        // adds the battle ID. Arena adds room and seat, and resumes a bet when s_iInitBetID is not
        // -1. Everything else sends START_GAME and restarts the in-game room timer when that
        // feature is switched on.
        if (DragonCtrl.MachineState == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY)
        {
            dataJS["pk_battle_id"] = PKTournament.PKTourCtrl.Instance.GetBattleID();
            NetCnct.Instance.SendCmd(CMD.PK_START_GAME, dataJS, ReceiveStartGame, CmdData.LEVEL.HIGH, 0);
        }
        else if (DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY)
        {
            // When the arena game is finished no request is sent. s_InvokeService below still
            // fires with the built body.
            if (!Arena.ArenaCtrl.s_monoRef.GetIsGameFinished())
            {
                dataJS["room_id"] = Arena.ArenaCtrl.s_monoRef.m_strEnterRoomID;
                dataJS["seat_sn"] = Arena.ArenaCtrl.s_monoRef.m_strEnterSeatSn;
                if (DragonCtrl.s_iInitBetID != -1)//對戰牌局接續
                {
                    dataJS["bet_id"] = DragonCtrl.s_iInitBetID;
                }
                NetCnct.Instance.SendCmd(CMD.ARENA_START_GAME, dataJS, ReceiveStartGame, CmdData.LEVEL.HIGH, 0);
            }
        }
        else
        {
            NetCnct.Instance.SendCmd(CMD.START_GAME, dataJS, ReceiveStartGame, CmdData.LEVEL.HIGH, 0);
            if (InGameCommunity.InGameRoomSystem.Instance != null && InGameCommunityCtrl.Instance.InGameCommunitySwitch)
            {
                InGameCommunity.InGameRoomSystem.Instance.RestartInGameTimer();
            }
        }

        // Raised right after the branch above, with the request body, whichever lobby state
        // applied.
        if (s_InvokeService != null)
            s_InvokeService(dataJS);
    }

    /// <summary>
    /// Shorter form that always sends plain START_GAME. It has no ID check, no lobby branches, no
    /// room timer and no s_InvokeService.
    /// </summary>
    public void SendStartGame()
    {
        JSON dataJS = new JSON();

        dataJS["game_id"] = DragonCtrl.s_sNowMachineID;
        dataJS["select_bet_id"] = DragonCtrl.s_iInitBetID;
        dataJS["publish_ver"] = DeviceInfo.GameRealVersion();
        NetCnct.Instance.SendCmd(CMD.START_GAME, dataJS, ReceiveStartGame, CmdData.LEVEL.HIGH, 0);

    }

    /// <summary>
    /// Works in two guarded phases. The first applies the response to game state and shows error
    /// 999 on any exception. The second feeds achievements and the PK or arena controller, and only
    /// logs its own failures. An error status returns from inside the first try, so neither the
    /// second phase nor AchievementCalculator runs in that case.
    /// </summary>
    public void ReceiveStartGame(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalJS)
    {
        CMD cmd = CMD.START_GAME;
        try
        {
            if (IsStatusErrorAndShowErrorMsg(cmdData, www, extraLocalJS)) return;

            // 遊戲運作成功
            JSON dataJS = cmdData.ToJSON("data");

            Debug.Log("TS Recieve now1: " + DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss.fff"), Debug.PrintLevel.all);
            Debug.Log("GF DragonCtrl.s_NowMachineFeverState: " + DragonCtrl.s_NowMachineFeverState, Debug.PrintLevel.all);

            JSON game = dataJS.ToJSON("game");

            //===========Free Bonus Count===============
            MachineHost.SetFreeFeverBonus(game);
            //=============================================

            //==============current max line================            
            DragonCtrl.s_iMaxLines = game.fields.ContainsKey("max_ways") ? game.ToInt("max_ways") : game.ToInt("max_lines");
            //==============current max line================

            string sGameID = DragonCtrl.s_sNowMachineID.Replace("_high", string.Empty);
            // Maps the stripped name to its number minus one, so a name mapped to 8 gives
            // MachineNO 7. An unknown name logs and leaves MachineNO as it was. The bonus handlers
            // below repeat this step.
            if (m_MachineStrIDDic.ContainsKey(sGameID))
            {
                m_gameData.sceneData.MachineNO = m_MachineStrIDDic[sGameID] - 1;
            }
            else
            {
                Debug.LogError("ERROR m_MachineStrIDDic no " + sGameID);
            }
            // Runs before the bet list is rebuilt, so the m_iLv and m_iVIPLv that MakeGameUseBet
            // uses below come from this same response.
            UpdateUserData(cmdData);

            // The machine list is rebuilt from scratch on every start. s_TenBillionBetList is not
            // cleared here, so it keeps special bets across starts.
            DragonCtrl.s_MachineBetList.Clear();
            JSON[] betlist = dataJS.ToArray<JSON>("total_bet_list");
            int iSpecialBetID = 0;
            double dSpecialCoin = 0;
            for (int i = 0; i < betlist.Length; i++)
            {
                // A positive special_bet marks a special entry. It is remembered in
                // s_TenBillionBetList unless that ID is already there, in which case iSpecialBetID
                // becomes -1. Either way the entry also goes into the machine list, without the
                // special amount.
                dSpecialCoin = betlist[i].ToDouble("special_bet");
                if (dSpecialCoin > 0.0)
                {
                    iSpecialBetID = betlist[i].ToInt("bet_id");
                    foreach (BetInfo a_bet in DragonCtrl.s_TenBillionBetList)
                    {
                        if (a_bet.m_iID == iSpecialBetID)
                        {
                            iSpecialBetID = -1;
                            break;
                        }
                    }
                    if (iSpecialBetID != -1)
                        DragonCtrl.s_TenBillionBetList.Add(new BetInfo(betlist[i].ToInt("bet_id"), betlist[i].ToInt("line_bet"), betlist[i].ToInt("unlock_level"), betlist[i].ToInt("unlock_vip_level"), dSpecialCoin));
                }
                DragonCtrl.s_MachineBetList.Add(new BetInfo(betlist[i].ToInt("bet_id"), betlist[i].ToInt("line_bet"), betlist[i].ToInt("unlock_level"), betlist[i].ToInt("unlock_vip_level")));
            }
            // iSpecialBetID is still 0 only when no entry in this response had special_bet above
            // 0, or when the last one that did has bet_id 0. Then each remembered special bet
            // whose ID is missing from the machine list is appended. With remembered ID 12 and a
            // response holding IDs 1 to 10, ID 12 is added.
            if (iSpecialBetID == 0 && DragonCtrl.s_TenBillionBetList.Count > 0)
            {
                Debug.LogError("GDKLinker Add TenBillion Bet");
                bool bIsTenBillionBetinVIP = false;
                foreach (BetInfo a_bet in DragonCtrl.s_TenBillionBetList)
                {
                    bIsTenBillionBetinVIP = false;
                    foreach (BetInfo machine_bet in DragonCtrl.s_MachineBetList)
                    {
                        if (a_bet.m_iID == machine_bet.m_iID)
                        {
                            bIsTenBillionBetinVIP = true;
                            break;
                        }
                    }
                    if (!bIsTenBillionBetinVIP)
                    {
                        DragonCtrl.s_MachineBetList.Add(new BetInfo(a_bet.m_iID, a_bet.m_iLineBet, a_bet.m_iUnlockLv, a_bet.m_iUnlockVip));
                    }
                }
            }


            // Rewraps data.game with an OK status and the auto_spin and extra_award fields folded
            // in, before NetworkConnt sees it.
            JSON dataJS2 = GetStatusOKAndIncludeGameJson(cmdData);
            if (dataJS2 != null)
            {
                NetworkConnt.Instance.StartGameCallback(sArkType, status, dataJS2, sSN, www, extraLocalJS);
            }
            else
            {
                Debug.LogError("ReceiveSpinData No game data");
            }

            int iBetIndex = -1;

            // There is no break, so with duplicate IDs the last matching position wins. Only found
            // versus -1 matters below.
            for (int i = 0; i < DragonCtrl.s_MachineBetList.Count; i++)
            {
                if (DragonCtrl.s_iInitBetID == DragonCtrl.s_MachineBetList[i].m_iID)
                {
                    iBetIndex = i;
                }
            }

            // When the initial bet is not offered, the flag is raised and the matching entry from
            // s_AllBetList is appended, if it exists and is not already in the list. This keeps a
            // resumed bet selectable.
            if (iBetIndex == -1)
            {
                DragonCtrl.s_isRecoveryTheBetNoExistInList = true;
                for (int i = 0; i < DragonCtrl.s_AllBetList.Count; i++)
                {
                    if (DragonCtrl.s_iInitBetID == DragonCtrl.s_AllBetList[i].m_iID && !DragonCtrl.s_MachineBetList.Contains(DragonCtrl.s_AllBetList[i]))
                    {
                        DragonCtrl.s_MachineBetList.Add(DragonCtrl.s_AllBetList[i]);
                        break;
                    }
                }
            }
            else
            {
                DragonCtrl.s_isRecoveryTheBetNoExistInList = false;
            }

            // Sorts ascending by line bet, so 100, 20, 50 becomes 20, 50, 100. List.Sort is not
            // stable, so equal line bets may swap. Positions after this sort are the bet indexes
            // used elsewhere, including SendSpinData.
            DragonCtrl.s_MachineBetList.Sort(delegate (BetInfo a, BetInfo b) { return a.m_iLineBet.CompareTo(b.m_iLineBet); });

            // Only bets unlocked for the player's level and VIP level reach the bet system, with
            // their IDs renumbered to positions in the sorted list.
            NetworkConnt.Instance.FeedToBetSystem(MakeGameUseBet(DragonCtrl.s_MachineBetList, m_userData.m_iLv, m_userData.m_iVIPLv));

            // A false return is only logged; the rest of the response is still applied.
            bool bRetSetBet = m_userData.CheckAndSetMaxBetID(dataJS.ToInt("max_bet_id"));

            if (!bRetSetBet)  //  s_AllBetList資訊還沒抓到
            {
                Debug.LogError("CheckAndSetMaxBetID should after s_AllBetList inited");
            }

            // Reset first, so a response without league_hint_enable turns the hint off.
            // bet_vip_limit, by contrast, keeps its old value when absent.
            DragonCtrl.s_isLeagueHintEnable = false;

            if (dataJS.fields.ContainsKey("league_hint_enable"))
            {
                DragonCtrl.s_isLeagueHintEnable = dataJS.ToBoolean("league_hint_enable");
            }

            if (dataJS.fields.ContainsKey("bet_vip_limit"))
            {
                DragonCtrl.s_dBetVipLimit = dataJS.ToDouble("bet_vip_limit");
            }

            if (s_ResponseResult != null)
                s_ResponseResult(cmdData);

            // 若有extra_reward 批訂
            SetExtraReward(dataJS);
        }
        // 處理包裝Json檔的錯誤
        catch (System.Exception e)
        {
            // Any exception in the block above shows a command error with code 999, and the method
            // then continues to the second phase.
            Debug.LogError(e);
            NetCnct.Instance.ShowErrorMessage(ErrorType.CMD_ERROR, cmdData, 999, www, cmd);
        }

        // 記錄機台以及想要增加的內部變數
        try
        {
            JSON dataJS = cmdData.ToJSON("data");
            // Reads data again on its own, so this phase still runs after the first one failed
            // partway.
            SlotAchievementCalculator.Instance.ResolveSlotAchievementData(dataJS);
            if (DragonCtrl.MachineState == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY)
            {
                // In the PK lobby the bet is forced to the battle's line bet, matched by value.
                SetBetIDByBetValue(PKTournament.PKTourCtrl.Instance.GetBattleBet());
                UpdateCoin(ALLAVEX.GameData.Instance.CurrentTotalBet);
                PKTournament.PKTourCtrl.Instance.CheckStartGameData((int)status, dataJS);
            }
            else if (DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY)
            {
                Arena.ArenaCtrl.s_monoRef.CheckStartGameData((int)status, dataJS);
                UpdateCoin(Arena.ArenaCtrl.s_monoRef.GetBalance());
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
            // Failures here are only logged as a client-protect error; no message is shown to the
            // player.
            LogCtrl.Instance.AddErrorLog(ErrorType.CLIENT_PROTECT, 10, string.Empty, string.Empty);
        }
        //=====================send event=======================
        if (MachineHost.MonoRef != null)
            MachineHost.MonoRef.AchievementCalculator();
    }

    public void SendEnterBonus(JSON dataJS)
    {
        // Sent at once, with no lobby branching. s_InvokeService fires after SendCmd returns.
        NetCnct.Instance.SendCmd(CMD.ENTER_BONUS_GAME, dataJS, ReceiveEnterBonus, CmdData.LEVEL.HIGH, 0);

        if (s_InvokeService != null)
            s_InvokeService(dataJS);
    }

    /// <summary>
    /// 顯示進入Bonus Game的資訊
    /// </summary>
    public void ReceiveEnterBonus(string sArkType, ArkClient.ResultStatus status, JSON allDataJS, string sSN, ArkConnModule www, JSON extraLocalJS)
    {
        // 確定status_id
        if (IsStatusErrorAndShowErrorMsg(allDataJS, www, extraLocalJS))
            return;

        string sGameID = DragonCtrl.s_sNowMachineID.Replace("_high", string.Empty);
        if (allDataJS != null)
        {

            if (m_MachineStrIDDic.ContainsKey(sGameID))
            {
                m_gameData.sceneData.MachineNO = m_MachineStrIDDic[sGameID] - 1;
            }
            else
            {
                Debug.LogError("ERROR m_MachineStrIDDic no " + sGameID);
            }
            Debug.LogError("m_gameData.sceneData.MachineNO " + m_gameData.sceneData.MachineNO);

            // Unlike the next-level handlers, this passes the full response to NetworkConnt as
            // received, without the OK-status rewrap.
            NetworkConnt.Instance.EnterBonusGameCallback(sArkType, status, allDataJS, sSN, www, extraLocalJS);
            UpdateUserData(allDataJS);
            if (s_ResponseResult != null)
                s_ResponseResult(allDataJS);
        }
        else
        {
            Debug.LogError("ReceiveEnterBonus No game data");
        }
    }

    public void SendEnterBonusNextLevel(JSON dataJS)
    {
        NetCnct.Instance.SendCmd(CMD.ENTER_BONUS_NEXT_LEVEL, dataJS, ReceiveEnterBonusNextLevel, CmdData.LEVEL.HIGH, 0);
        if (InGameCommunity.InGameRoomSystem.Instance != null && InGameCommunityCtrl.Instance.InGameCommunitySwitch)
        {
            InGameCommunity.InGameRoomSystem.Instance.RestartInGameTimer();
        }
        if (s_InvokeService != null)
            s_InvokeService(dataJS);
    }

    /// <summary>
    /// 顯示進入Bonus Game的Next Level的畫面
    /// </summary>
    public void ReceiveEnterBonusNextLevel(string sArkType, ArkClient.ResultStatus status, JSON allDataJS, string sSN, ArkConnModule www, JSON extraLocalJS)
    {
        // 確定status_id
        if (IsStatusErrorAndShowErrorMsg(allDataJS, www, extraLocalJS))
            return;
        string sGameID = DragonCtrl.s_sNowMachineID.Replace("_high", string.Empty);
        // Needs data.game. Without it the handler logs and skips MachineNO, NetworkConnt, UserData
        // and s_ResponseResult.
        JSON dataJS2 = GetStatusOKAndIncludeGameJson(allDataJS);
        if (dataJS2 != null)
        {
            if (m_MachineStrIDDic.ContainsKey(sGameID))
            {
                m_gameData.sceneData.MachineNO = m_MachineStrIDDic[sGameID] - 1;
            }
            else
            {
                Debug.LogError("ERROR m_MachineStrIDDic no " + sGameID);
            }
            Debug.LogError("m_gameData.sceneData.MachineNO " + m_gameData.sceneData.MachineNO);

            NetworkConnt.Instance.EnterNextLevelCallback(sArkType, status, dataJS2, sSN, www, extraLocalJS);
            UpdateUserData(allDataJS);
            if (s_ResponseResult != null)
                s_ResponseResult(allDataJS);
        }
        else
        {
            Debug.LogError("ReceiveEnterBonusNextLevel No game data");
        }

    }

    /// <summary>
    /// 送封包進入 FREE FEVER 遊戲
    /// </summary>
    /// <param name="dataJS"></param>
    public void SendEnterFever(JSON dataJS)
    {
        // Same three-way lobby split as SendStartGame, without the ID lookup. dataJS is modified
        // in place, so the caller's object gains pk_battle_id, or room_id and seat_sn.
        if (DragonCtrl.MachineState == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY)
        {
            dataJS["pk_battle_id"] = PKTournament.PKTourCtrl.Instance.GetBattleID();
            NetCnct.Instance.SendCmd(CMD.PK_ENTER_FEVER_GAME, dataJS, ReceiveEnterFever, CmdData.LEVEL.HIGH, 0);
        }
        else if (DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY)
        {
            if (!Arena.ArenaCtrl.s_monoRef.GetIsGameFinished())
            {
                dataJS["room_id"] = Arena.ArenaCtrl.s_monoRef.m_strEnterRoomID;
                dataJS["seat_sn"] = Arena.ArenaCtrl.s_monoRef.m_strEnterSeatSn;
                NetCnct.Instance.SendCmd(CMD.ARENA_ENTER_FEVER_GAME, dataJS, ReceiveEnterFever, CmdData.LEVEL.HIGH, 0);
            }
        }
        else
        {
            NetCnct.Instance.SendCmd(CMD.ENTER_FEVER_GAME, dataJS, ReceiveEnterFever, CmdData.LEVEL.HIGH, 0);
            if (InGameCommunity.InGameRoomSystem.Instance != null && InGameCommunityCtrl.Instance.InGameCommunitySwitch)
            {
                InGameCommunity.InGameRoomSystem.Instance.RestartInGameTimer();
            }
        }

        if (s_InvokeService != null)
            s_InvokeService(dataJS);
    }

    public void ReceiveEnterFever(string sArkType, ArkClient.ResultStatus status, JSON allDataJS, string sSN, ArkConnModule www, JSON extraLocalJS)
    {
        // 確定status_id
        if (IsStatusErrorAndShowErrorMsg(allDataJS, www, extraLocalJS))
            return;
        if (allDataJS != null)
        {
            NetworkConnt.Instance.EnterFeverGameCallback(sArkType, status, allDataJS, sSN, www, extraLocalJS);
            UpdateUserData(allDataJS);
            if (s_ResponseResult != null)
                s_ResponseResult(allDataJS);
        }
        else
        {
            Debug.LogError("ReceiveEnterFever No game data");
        }

        //===================send event========================


        if (DragonCtrl.MachineState == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY)
        {
            // The PK or arena update runs even when the block above logged no game data, and it
            // reads data straight from the response.
            PKTournament.PKTourCtrl.Instance.CheckStartGameData((int)status, allDataJS.ToJSON("data"));
        }
        else if (DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY)
        {
            Arena.ArenaCtrl.s_monoRef.CheckStartGameData((int)status, allDataJS.ToJSON("data"));
            UpdateCoin(Arena.ArenaCtrl.s_monoRef.GetBalance());
        }
    }

    public void SendEnterFeverNextLevel(JSON dataJS)
    {
        if (DragonCtrl.MachineState == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY)
        {
            dataJS["pk_battle_id"] = PKTournament.PKTourCtrl.Instance.GetBattleID();
            NetCnct.Instance.SendCmd(CMD.PK_ENTER_FEVER_NEXT_LEVEL, dataJS, ReceiveEnterFeverNextLevel, CmdData.LEVEL.HIGH, 0);
        }
        else if (DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY)
        {
            if (!Arena.ArenaCtrl.s_monoRef.GetIsGameFinished())
            {
                dataJS["room_id"] = Arena.ArenaCtrl.s_monoRef.m_strEnterRoomID;
                dataJS["seat_sn"] = Arena.ArenaCtrl.s_monoRef.m_strEnterSeatSn;
                NetCnct.Instance.SendCmd(CMD.ARENA_ENTER_FEVER_NEXT_LEVEL, dataJS, ReceiveEnterFeverNextLevel, CmdData.LEVEL.HIGH, 0);
            }
        }
        else
        {
            NetCnct.Instance.SendCmd(CMD.ENTER_FEVER_NEXT_LEVEL, dataJS, ReceiveEnterFeverNextLevel, CmdData.LEVEL.HIGH, 0);
            if (InGameCommunity.InGameRoomSystem.Instance != null && InGameCommunityCtrl.Instance.InGameCommunitySwitch)
            {
                InGameCommunity.InGameRoomSystem.Instance.RestartInGameTimer();
            }
        }
        if (s_InvokeService != null)
            s_InvokeService(dataJS);
    }

    public void ReceiveEnterFeverNextLevel(string sArkType, ArkClient.ResultStatus status, JSON allDataJS, string sSN, ArkConnModule www, JSON extraLocalJS)
    {
        // 確定status_id
        if (IsStatusErrorAndShowErrorMsg(allDataJS, www, extraLocalJS))
            return;
        JSON dataJS2 = GetStatusOKAndIncludeGameJson(allDataJS);
        if (dataJS2 != null)
        {
            // dataJS is the raw data block for the PK, arena and achievement handlers. dataJS2 is
            // the rewrapped envelope for NetworkConnt.
            JSON dataJS = allDataJS.ToJSON("data");
            NetworkConnt.Instance.EnterFeverNextLevelCallback(sArkType, status, dataJS2, sSN, www, extraLocalJS);
            UpdateUserData(allDataJS);
            if (s_ResponseResult != null)
                s_ResponseResult(allDataJS);

            if (DragonCtrl.MachineState == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY)
            {
                PKTournament.PKTourCtrl.Instance.ReceivedFeverNextLevelCallback((int)status, dataJS);
            }
            else if (DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY)
            {
                Arena.ArenaCtrl.s_monoRef.ReceivedFeverNextLevelCallback((int)status, dataJS);
                UpdateCoin(Arena.ArenaCtrl.s_monoRef.GetBalance());
            }

            // to sync achievement value
            if (MachineHost.MonoRef != null)
            {
                // Achievement values are read from this response before the calculator runs, so
                // the calculator sees this level's values.
                MachineHost.MonoRef.GetAchievementValue(dataJS);
                MachineHost.MonoRef.AchievementCalculator();
            }
        }
        else
        {
            Debug.LogError("ReceiveEnterFeverNextLevel No game data");
        }
    }
    /// <summary>
    /// 送出玩家資訊
    /// </summary>
    /// <param name="dataJS">含 bet_index 的轉動資料</param>
    public void SendSpinData(JSON dataJS)
    {
        // A trigger ID that parses as an integer is sent as dev_mode; an empty or non-numeric one
        // adds nothing. ReceiveSpinData clears it, so it applies to one spin only.
        int iTriggerID = 0;
        if (int.TryParse(InputHandler.s_sTriggerID, out iTriggerID))
        {
            dataJS["dev_mode"] = iTriggerID;
        }
        // Only the upper bound is checked. On failure an error popup is shown and nothing is sent.
        int iBetIndex = dataJS.ToInt("bet_index");
        // iBetIndex 已經在 SlotScene2d 檢查過
        if (iBetIndex >= DragonCtrl.s_MachineBetList.Count)
        {
            Debug.LogError("iBetIndex(" + iBetIndex + ") >= m_NowGameBetInfoList.Count(" + DragonCtrl.s_MachineBetList.Count + ")");
            PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE, new ErrorInfo(ErrorType.CLIENT_PROTECT, 14, null, CMD.DEFAULT), true);
            return;
        }

        // The server gets the bet ID and line bet from the sorted machine list. With line bets 20,
        // 50, 100, index 1 sends line_bet_value 50.
        dataJS["bet_id"] = DragonCtrl.s_MachineBetList[iBetIndex].m_iID;
        dataJS["line_bet_value"] = DragonCtrl.s_MachineBetList[iBetIndex].m_iLineBet;
        if (DragonCtrl.MachineState == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY)
        {
            dataJS["pk_battle_line_bet_value"] = PKTournament.PKTourCtrl.Instance.GetBattleBet();
            dataJS["pk_battle_id"] = PKTournament.PKTourCtrl.Instance.GetBattleID();
            // Spins go through SendCmdWaitForSec, so both the send and s_InvokeService wait
            // m_fDelayTime seconds. That value was set by an earlier spin response.
            Ark.ArkUtility.StartAsync(SendCmdWaitForSec(CMD.PK_SPIN, dataJS, ReceiveSpinData, CmdData.LEVEL.HIGH, m_fDelayTime, s_InvokeService, dataJS));
        }
        else if (DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY)
        {
            // When the arena reports that no spin is allowed, nothing is sent and s_InvokeService
            // is not raised.
            if (!Arena.ArenaCtrl.s_monoRef.IsGameCannotSpin())
            {
                dataJS["room_id"] = Arena.ArenaCtrl.s_monoRef.m_strEnterRoomID;
                dataJS["seat_sn"] = Arena.ArenaCtrl.s_monoRef.m_strEnterSeatSn;
                Ark.ArkUtility.StartAsync(SendCmdWaitForSec(CMD.ARENA_SPIN, dataJS, ReceiveSpinData, CmdData.LEVEL.HIGH, m_fDelayTime, s_InvokeService, dataJS));
            }
        }
        else
        {
            Ark.ArkUtility.StartAsync(SendCmdWaitForSec(CMD.SPIN, dataJS, ReceiveSpinData, CmdData.LEVEL.HIGH, m_fDelayTime, s_InvokeService, dataJS));
            if (InGameCommunity.InGameRoomSystem.Instance != null && InGameCommunityCtrl.Instance.InGameCommunitySwitch)
            {
                InGameCommunity.InGameRoomSystem.Instance.RestartInGameTimer();
            }
        }
    }

    public void ReceiveSpinData(string sArkType, ArkClient.ResultStatus status, JSON allDataJS, string sSN, ArkConnModule www, JSON extraLocalJS)
    {
        // Cleared before the status check, so even an error response ends the dev trigger.
        ALLAVEX.InputHandler.s_sTriggerID = string.Empty;
        // 確定status_id
        if (IsStatusErrorAndShowErrorMsg(allDataJS, www, extraLocalJS))
            return;
        JSON dataJS_firsthalf = allDataJS.ToJSON("data");

        if (dataJS_firsthalf.fields.ContainsKey("spin_delay"))
        {
            // spin_delay arrives in milliseconds, so 1500 becomes 1.5 seconds. The value holds for
            // every later spin until another response carries the key.
            m_fDelayTime = dataJS_firsthalf.ToFloat("spin_delay") / 1000;
        }

        JSON dataJS2 = GetStatusOKAndIncludeGameJson(allDataJS);
        if (dataJS2 != null)
        {
            NetworkConnt.Instance.SpinCmdCallback(sArkType, status, dataJS2, sSN, www, extraLocalJS);
            UpdateUserData(allDataJS);
            if (s_ResponseResult != null)
                s_ResponseResult(allDataJS);
        }
        else
        {
            Debug.LogError("ReceiveSpinData No game data");
        }

        //===================send event========================
        if (DragonCtrl.MachineState == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY)
        {
            // The PK and arena handlers get the raw data block, and they run even when the game
            // block was missing.
            PKTournament.PKTourCtrl.Instance.ReceivedSpinCallback((int)status, dataJS_firsthalf);
        }
        else if (DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY)
        {
            Arena.ArenaCtrl.s_monoRef.ReceivedSpinCallback((int)status, dataJS_firsthalf);
            UpdateCoin(Arena.ArenaCtrl.s_monoRef.GetBalance());
        }
    }

    /// <summary>
    /// 更新UserData數據
    /// </summary>
    public void UpdateUserData(JSON cmdDataJS)
    {
        // Without data the call logs and returns. Without user_info it returns without logging,
        // and all stored values stay as they were.
        if (!cmdDataJS.fields.ContainsKey("data"))
        {
            Debug.LogError("UpdateUserData no data");
            return;
        }

        JSON dataJS = cmdDataJS.ToJSON("data");

        if (!dataJS.fields.ContainsKey("user_info"))
        {
            return;
        }

        JSON userInfoJS = dataJS.ToJSON("user_info");

        // Coin is stored first, then reduced by any pending level reward and jackpot win from the
        // static bonus-scene JSON. Only the reduced value reaches UpdateBalance. Coin 10000 with a
        // level reward of 1000 and jp_coin 500 leaves 8500.
        m_userData.m_dCoinNum = userInfoJS.ToDouble("coin");

        if (MachineHost.GetStaticBonusSceneLevelUpJson() != null)
        {
            JSON game_level_info = MachineHost.GetStaticBonusSceneLevelUpJson().ToJSON("game_level_info");
            JSON level_reward = game_level_info.ToJSON("level_reward");
            double dRewardCoin = level_reward.ToDouble("coin");
            Debug.LogError("dRewardCoin: " + dRewardCoin);
            Debug.LogError("m_userData.m_dCoinNum from: " + m_userData.m_dCoinNum);
            m_userData.m_dCoinNum -= dRewardCoin;
            Debug.LogError("m_userData.m_dCoinNum to : " + m_userData.m_dCoinNum);
        }

        if (MachineHost.GetStaticBonusSceneJackpotJson() != null)
        {
            JSON jackpot_win = MachineHost.GetStaticBonusSceneJackpotJson().ToJSON("jackpot_win");
            // A jackpot JSON without jp_coin leaves coin untouched.
            if (jackpot_win.fields.ContainsKey("jp_coin"))
            {
                double dJPWin = jackpot_win.ToDouble("jp_coin");
                Debug.LogError("dJPWin: " + dJPWin);
                Debug.LogError("m_userData.m_dCoinNum from: " + m_userData.m_dCoinNum);
                m_userData.m_dCoinNum -= dJPWin;
                Debug.LogError("m_userData.m_dCoinNum to : " + m_userData.m_dCoinNum);
            }
        }





        m_userData.m_iLv = userInfoJS.ToInt("game_level");

        m_userData.m_dExpNum = userInfoJS.ToDouble("exp");
        m_userData.m_iVIPLv = userInfoJS.ToInt("vip_level");
        UpdateBalance(m_userData.m_dCoinNum);
    }


    /// <summary>
    /// 取得AllData status為OK和game的值
    /// </summary>
    /// <param name="allDataJS">allData</param>
    /// <returns>status為OK和game的值</returns>
    public JSON GetStatusOKAndIncludeGameJson(JSON allDataJS)
    {
        // Builds a fresh envelope: status is the OK JSON and data is the game block with extra
        // keys added. The response's own status and the sibling keys of game are not carried over.
        JSON dataJS = allDataJS.ToJSON("data");

        if (dataJS.fields.ContainsKey("game"))
        {
            JSON newAllData = new JSON();
            newAllData["status"] = GetStatusOKJson();
            JSON dataJS2 = dataJS.ToJSON("game");
            // The auto_spin fields are flattened into the game block under prefixed names, and
            // auto_spin itself is set to 1.
            if (dataJS.fields.ContainsKey("auto_spin"))
            {
                JSON autoJS = dataJS.ToJSON("auto_spin");
                dataJS2["auto_spin"] = 1;
                dataJS2["count_type"] = autoJS["count_type"];
                dataJS2["auto_spin_level"] = autoJS["level"];
                dataJS2["auto_spin_enable"] = autoJS["enable"];
                dataJS2["auto_spin_vip_lv"] = autoJS["vip_lv"];
            }
            if (dataJS.fields.ContainsKey("extra_award"))
            {
                JSON extraAwardJS = dataJS.ToJSON("extra_award");
                dataJS2["extra_level"] = extraAwardJS["level"];
                dataJS2["extra_win"] = extraAwardJS["reward_coin"];
                dataJS2["extra_multiple"] = extraAwardJS["reward_multiple"];
                dataJS2["extra_times"] = extraAwardJS["left_times"];
                dataJS2["extra_enable"] = extraAwardJS["enable"];
            }
            else
            {
                // When extra_award is absent, only extra_win is written, as -1; the other extra_
                // keys are left out.
                dataJS2["extra_win"] = -1;

            }
            newAllData["data"] = dataJS2;
            return newAllData;
        }
        else
        {
            Debug.LogError("GetStatusOKAndIncludeGameJson No game data");
            return null;
        }
    }

    /// <summary>
    /// 設定遊戲中可使用之Bet倍率
    /// </summary>
    /// <param name="iLv"></param>
    /// <param name="iVip"></param>
    /// <returns></returns>
    public List<BetInfo> MakeGameUseBet(List<BetInfo> betInfoList, int iLv, int iVip)
    {
        // Each unlocked bet gets its position in the input list as its ID, not its server ID. With
        // unlock levels 1, 5, 10, iLv 6 and enough VIP, the result holds IDs 0 and 1. A locked bet
        // leaves a gap rather than shifting later IDs.
        List<BetInfo> nowBetInfoList = new List<BetInfo>();
        for (int i = 0; i < betInfoList.Count; i++)
        {
            if (iLv >= betInfoList[i].m_iUnlockLv && iVip >= betInfoList[i].m_iUnlockVip)
            {
                nowBetInfoList.Add(new BetInfo(i, betInfoList[i].m_iLineBet, betInfoList[i].m_iUnlockLv, betInfoList[i].m_iUnlockVip));
            }
        }
        return nowBetInfoList;
    }

    /// <summary>
    /// 回傳給 NetWork
    /// </summary>
    /// <param name="betInfoList"></param>
    public void UpdateBetData(List<BetInfo> betInfoList)
    {
        PlayerData PData = PlayerData.Instance;
        GameData GData = ALLAVEX.GameData.Instance;
        // Both lists are cleared and refilled with the same BetInfoData objects, so an entry
        // changed through one list is changed in the other.
        PData.m_BetInfoList.Clear();
        PData.m_BetInfoFullList.Clear();
        GData.sceneData.BetList = new double[betInfoList.Count];
        for (int i = 0; i < betInfoList.Count; i++)
        {
            BetInfo betInfo = betInfoList[i];

            BetInfoData PDataBetInfo = new BetInfoData();
            PDataBetInfo.BetID = betInfo.m_iID;
            PDataBetInfo.BetValue = betInfo.m_iLineBet;
            PData.m_BetInfoList.Add(PDataBetInfo);
            PData.m_BetInfoFullList.Add(PDataBetInfo);

            GData.sceneData.BetList[i] = betInfo.m_iLineBet;
        }
        // The bounds span the whole list: 5 bets give min 0 and max 4. BetIndex is clamped, so 7
        // becomes 4 and -2 becomes 0. An empty list gives max -1, and BetIndex then becomes -1 as
        // well.
        short iBetIndexMin = 0;
        short iBetIndexMax = (short)(betInfoList.Count - 1);
        PData.m_iMaxBetIndex = iBetIndexMax;
        GData.sceneData.StartGameServerMaxBetID = iBetIndexMax;
        GData.sceneData.BetIndexMin = iBetIndexMin;
        GData.sceneData.BetIndexMax = iBetIndexMax;
        if (GData.sceneData.BetIndex > iBetIndexMax)
        {
            GData.sceneData.BetIndex = iBetIndexMax;
        }
        else if (GData.sceneData.BetIndex < 0)
        {
            GData.sceneData.BetIndex = 0;
        }
    }
    //=============================================================
    /// <summary>
    /// 終止AutoPlay 參數:儲存AutoPlay時間
    /// </summary>
    public void StopAutoPlay(bool _saveAutoPlayTime = true)
    {
        AutoPlayHandler.Instance.StopAutoPlay(_saveAutoPlayTime);
    }
    /// <summary>
    /// 更改捲軸停轉的聲音
    /// </summary>
    /// <returns></returns>
    public bool ChangeSequenceSpinAudio(AudioSource audioSource)
    {
        // Only reel slot 0 gets the new source, and the stop style switches to SMALL_VOLUME. A
        // false return means the audio singleton is absent and nothing changed.
        int reelEnum = 0;
        if (FortunePandaSequenceSpinAudio.Instance != null)
        {
            FortunePandaSequenceSpinAudio.Instance.ChangeAudioSource(reelEnum, audioSource);
            FortunePandaSequenceSpinAudio.Instance.m_UseStopType = FortunePandaSequenceSpinAudio.AudioStopType.SMALL_VOLUME;
            return true;
        }
        return false;
    }
    /// <summary>
    /// 設定extra
    /// </summary>
    /// <param name="_JS"></param>
    public void SetExtraReward(JSON _JS)
    {
        // 不要檢查 dataJS 中的存在與否
        if (_JS.fields.ContainsKey("extra_reward"))
        {
            JSON dataJS = _JS.ToJSON("extra_reward");
            int iLeftTimes = dataJS.ToInt("left_times");
            // An unchanged left_times returns before the level is read. A new level that comes
            // with an equal count is therefore not applied.
            if (GameData.Instance.ExtraTimes == iLeftTimes)
                return;

            GameData.Instance.ExtraLevel = GetLevelByString(dataJS.ToString("level"));
            GameData.Instance.ExtraTimes = iLeftTimes;
        }
        else  // 某些機台不會攜帶額 extra 的封包欄位 —> 預設都給0
        {
            // ExtraTimes 只有無即發有值 其餘都不變
            if (GameData.Instance.ExtraTimes == 0)
                return;
            // An absent key means zero remaining times. The early return only avoids rewriting an
            // existing 0.
            GameData.Instance.ExtraTimes = 0;
        }
    }

    private int GetLevelByString(string _level)
    {
        // Matching is exact and case-sensitive. Anything else, including "ss" or null, falls back
        // to C.
        int iReturnValue = (int)ExtraAwardLevel.C;
        if (_level == "SS")
        {
            return (int)ExtraAwardLevel.SS;
        }
        else if (_level == "S")
        {
            return (int)ExtraAwardLevel.S;
        }
        else if (_level == "A")
        {
            return (int)ExtraAwardLevel.A;
        }
        else if (_level == "B")
        {
            return (int)ExtraAwardLevel.B;
        }
        else if (_level == "C")
        {
            return (int)ExtraAwardLevel.C;
        }
        return iReturnValue;
    }
    #endregion

    #region 處理JSON
    /// <summary>
    /// 確定Status OK
    /// </summary>
    private bool IsStatusErrorAndShowErrorMsg(JSON allDataJS, ArkConnModule www, JSON extraLocalJS)
    {
        try
        {
            // A true return means stop, and every caller returns at once. A null response or null
            // local extras counts as an error but shows no message.
            if (allDataJS == null || extraLocalJS == null)
            {
                Debug.LogError("GDKLinker IsStatusErrorAndShowErrorMsg allDataJS == null || extraLocalJS == null");
                return true;
            }

            // A status id of 0 is success and falls through to return false. Any other id is
            // logged to LogCtrl with the command and active scene before a handler is chosen.
            int id = allDataJS.ToJSON("status").ToInt("id");
            if (id != 0) //有錯誤回報
            {
                string sCmd = extraLocalJS.ToString("cmd");
                Debug.LogError("sCmd: " + sCmd);
                // The cmd string in extraLocalJS must name a CMD member. Otherwise Enum.Parse
                // throws, and control lands in the catch below.
                CMD cmdName = (CMD)Enum.Parse(typeof(CMD), sCmd);
                Debug.LogError("cmdName: " + cmdName);

                LogCtrl.Instance.AddErrorLog(ErrorType.SLOTGAME, (int)cmdName, "ErrorScene:" + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, DragonCtrl.s_sNowMachineID);
                switch (id)
                {
                    // Both ids show ACCOUNT_ALREADY_IN_GAME and return true.
                    case 20:
                    case 28:
                        NetCnct.Instance.ShowErrorMessage(ErrorType.ACCOUNT_ALREADY_IN_GAME, allDataJS, id, www, cmdName);
                        break;
                    default:
                        // Codes 800 to 899 take this branch outside the arena lobby. In the arena
                        // lobby they reach the arena handler, as does the command range 134 to 147.
                        if (id >= 800 && id < 900 && DragonCtrl.MachineState != DragonCtrl.DragonState.ARENA_LOBBY)
                        {
                            PKTournament.PKTourCtrl.Instance.HandleErrorStatus(id);
                            return true;
                        }
                        else if ((id >= 800 && id < 900) || ((int)cmdName >= 134 && (int)cmdName <= 147))
                        {
                            Arena.ArenaCtrl.s_monoRef.HandleErrorCode(id, cmdName);
                            return true;
                        }
                        NetCnct.Instance.ShowErrorMessage(ErrorType.CMD_ERROR, allDataJS, id, www, cmdName);
                        break;
                }
                return true;
            }
        }
        // 處理包裝Json檔的錯誤
        catch (System.Exception e)
        {
            // An exception shows code 999 with CMD.DEFAULT and then falls through to return false,
            // so the caller goes on handling the response.
            Debug.LogError(e);
            NetCnct.Instance.ShowErrorMessage(ErrorType.CMD_ERROR, allDataJS, 999, www, CMD.DEFAULT);
        }
        return false;
    }

    /// <summary>
    /// 取得Status OK的Json資料
    /// </summary>
    /// <returns></returns>
    private JSON GetStatusOKJson()
    {
        // A new object is built on each call, so the envelopes from GetStatusOKAndIncludeGameJson
        // never share a status JSON.
        return new JSON()
        {
            ["id"] = 0,
            ["msg"] = string.Empty
        };
    }

    /// <summary>
    /// Coroutine started through ArkUtility.StartAsync. It waits fDuring seconds, sends, then
    /// raises func with dataJS, so subscribers hear of the request only after the delay. fDuring is
    /// also passed to SendCmd as its last argument.
    /// </summary>
    private IEnumerator SendCmdWaitForSec(CMD cmdName, JSON dataJson, ArkClient.ArkCallback callback, CmdData.LEVEL lvl, float fDuring = 0, VoidJSONCallBack func = null, JSON dataJS = null)
    {
        Debug.Log("SendCmdWaitForSec: " + fDuring + "cmd: " + cmdName, Debug.PrintLevel.all);
        yield return new WaitForSeconds(fDuring);

        NetCnct.Instance.SendCmd(cmdName, dataJson, callback, lvl, fDuring);

        if (func != null)
            func(dataJS);
    }




    private Dictionary<int, System.Object> makeBonusMap(System.Collections.IList bonusList)
    {
        // Stays null for a null or empty list, so callers receive null in that case.
        Dictionary<int, System.Object> bonusMap = null;
        try
        {
            Debug.Log("makeBonusMap", Debug.PrintLevel.all);
            if (bonusList != null && bonusList.Count > 0)
            {
                bonusMap = new Dictionary<int, System.Object>();

                foreach (System.Collections.IDictionary bonusInfo in bonusList)
                {
                    int i = 0;
                    int j = 0;
                    // type picks the value shape: 1 int, 2 int array, 3 float, 4 float array, 5
                    // string, 6 jagged int array, 7 string array, 8 jagged string array. Any other
                    // type logs and is skipped. Type 2 with value [1, 2] stores int[] {1, 2} under
                    // key.
                    int iType = System.Convert.ToInt32(bonusInfo["type"]);
                    int iKey = System.Convert.ToInt32(bonusInfo["key"]);
                    int iValue = 0;
                    int[] iValueAry = null;
                    int[][] iValueAry2 = null;
                    float fValue = 0;
                    float[] fValueAry = null;
                    string sValue = null;
                    string[] sValueAry = null;
                    string[][] sValueAry2 = null;

                    Debug.Log("iType: " + iType + "iKey: " + iKey, Debug.PrintLevel.all);

                    //===============================================
                    if (iType == 1)
                    {
                        iValue = System.Convert.ToInt32(bonusInfo["value"]);
                        Debug.Log("iKey: " + iKey + ", iValue: " + iValue, Debug.PrintLevel.all);
                        // Dictionary.Add throws on a repeated key, and the empty catch below
                        // swallows that exception.
                        bonusMap.Add(iKey, iValue);
                    }
                    else if (iType == 2)
                    {
                        System.Collections.IList valueAry = (System.Collections.IList)bonusInfo["value"];
                        iValueAry = new int[valueAry.Count];
                        i = 0;
                        for (int k = 0; k < valueAry.Count; k++)
                        {
                            iValueAry[i] = System.Convert.ToInt32(valueAry[k]);
                            Debug.Log(string.Format("key:{0} iValueAry[{1}]: {2} ", iKey, i, iValueAry[i]), Debug.PrintLevel.all);
                            i++;
                        }
                        bonusMap.Add(iKey, iValueAry);
                    }
                    else if (iType == 3)
                    {
                        fValue = (float)System.Convert.ToDouble(bonusInfo["value"]);
                        Debug.Log("iKey: " + iKey + ", fValue: " + fValue, Debug.PrintLevel.all);
                        bonusMap.Add(iKey, fValue);
                    }
                    else if (iType == 4)
                    {
                        System.Collections.IList valueAry = (System.Collections.IList)bonusInfo["value"];
                        fValueAry = new float[valueAry.Count];
                        i = 0;
                        for (int k = 0; k < valueAry.Count; k++)
                        {
                            fValueAry[i] = (float)System.Convert.ToDouble(valueAry[k]);
                            Debug.Log(string.Format("key:{0} iValueAry[{1}]: {2} ", iKey, i, fValueAry[i]), Debug.PrintLevel.all);
                            i++;
                        }
                        bonusMap.Add(iKey, fValueAry);
                    }
                    else if (iType == 5)
                    {
                        sValue = System.Convert.ToString(bonusInfo["value"]);
                        Debug.Log("iKey: " + iKey + ", sValue: " + sValue, Debug.PrintLevel.all);
                        bonusMap.Add(iKey, sValue);
                    }
                    else if (iType == 6)
                    {
                        System.Collections.IList valueAry = (System.Collections.IList)bonusInfo["value"];
                        iValueAry2 = new int[valueAry.Count][];
                        i = 0;
                        foreach (System.Collections.IList internalAry in valueAry)
                        {
                            iValueAry2[i] = new int[internalAry.Count];
                            j = 0;
                            for (int k = 0; k < internalAry.Count; k++)
                            {
                                iValueAry2[i][j] = System.Convert.ToInt32(internalAry[k]);
                                j++;
                            }
                            i++;
                        }
                        bonusMap.Add(iKey, iValueAry2);
                    }
                    else if (iType == 7)
                    {
                        System.Collections.IList valueAry = (System.Collections.IList)bonusInfo["value"];
                        sValueAry = new string[valueAry.Count];
                        i = 0;
                        // A foreach with a string loop variable casts each element, so a
                        // non-string element throws InvalidCastException and ends the whole loop.
                        foreach (string item in valueAry)
                        {
                            sValueAry[i] = item;
                            Debug.Log(string.Format("key:{0} sValueAry[{1}]: {2} ", iKey, i, sValueAry[i]), Debug.PrintLevel.all);
                            i++;
                        }
                        bonusMap.Add(iKey, sValueAry);
                    }
                    else if (iType == 8)
                    {
                        System.Collections.IList valueAry = (System.Collections.IList)bonusInfo["value"];
                        sValueAry2 = new string[valueAry.Count][];
                        i = 0;
                        foreach (System.Collections.IList internalAry in valueAry)
                        {
                            sValueAry2[i] = new string[internalAry.Count];
                            j = 0;
                            foreach (string item in internalAry)
                            {
                                sValueAry2[i][j] = item;
                                j++;
                            }
                            i++;
                        }
                        bonusMap.Add(iKey, sValueAry2);
                    }
                    else
                    {
                        Debug.Log("ERROR: MapDataType cant recognize", Debug.PrintLevel.all);
                    }
                }
            }

        }
        catch (System.Exception)
        {
        }
        // The map exists before the loop, so an exception partway returns the entries added so far
        // rather than null.
        return bonusMap;
    }
    #endregion
}
