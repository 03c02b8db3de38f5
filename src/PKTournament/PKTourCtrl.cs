/*
 * Runs the client side of a PK tournament battle, from entering a match through status polling to
 * showing the result. It also runs side polls for free-pass rewards, winner and finished-battle
 * notices, and ticket purchases. Each public entry method records an EnterGameState and the IDs,
 * then sends a request whose reply stores the game ID and name and loads the machine scene through
 * EnterGame. ReqJoinRound then builds the join request from that recorded state, and StartGame
 * starts a chain of battle-status polls. Spin replies, times-up and status replies end the round
 * through SetFinishRound and ReqNowBattleResult, whose flag collapses repeated triggers into one
 * request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Ark;
using PKTournament;
using ALLAVEX;

namespace PKTournament
{
public class PKTourCtrl : PKTourBase
{
    /// <summary>
    /// Caps the saved winner list at its newest 5 battle IDs. The finished-battle notice list is
    /// bounded by the same value.
    /// </summary>
    private static int WINNER_LIST_NOTIFY_UPPER_LIMIT = 5;
    private static int FINISH_LIST_NOTIFY_UPPER_LIMIT = 50;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy. CheckStartGameData and HandleErrorStatus call through
    /// it instead of through this.
    /// </summary>
    public static PKTourCtrl Instance;

    /// <summary>
    /// Filled from the reply to the ask-join, next, retry or play-again request, or passed in by
    /// ResumeRound. EnterGame copies it into DragonCtrl, and ReqJoinRound sends it as game_id.
    /// </summary>
    string m_strGameID = string.Empty;
    string m_strGameName = string.Empty;
    /// <summary>
    /// Starts at 1 and is reset to 1 by ResetData. JoinGame overwrites it, and it is sent as
    /// begin_round both in the ask-join request and in a new-join PK_JOIN_ROUND.
    /// </summary>
    int m_iCurRound = 1;
    private int m_iNextAskTime;
    /// <summary>
    /// Only a new join reads it, and only as room_id.
    /// </summary>
    private string m_strRoomID;
    /// <summary>
    /// Set by each entry method. ReqJoinRound clears it for every state except a new join, and the
    /// join reply sets it again from battle_id. Status polls, result requests and the forced finish
    /// all read it, so those calls do nothing or send an empty ID while it is null.
    /// </summary>
    private string m_strBattleID;

    /// <summary>
    /// -1 after ResetData and 0 after EnterGame. CheckStartGameData then sets it to the machine's
    /// line bet.
    /// </summary>
    private int m_iBattleBet;
    /// <summary>
    /// Chooses the battle_type string: SLOTS sends "slots", TABLE sends "table", and any other
    /// value sends no battle_type key.
    /// </summary>
    private BattleType m_BattleType;
    /// <summary>
    /// A value above 0 makes the reply handlers play the ticket animation and delay entry by 2 s. A
    /// value of 0 is treated as a free-pass entry. ResetData sets it to -1, so neither of those
    /// paths runs after a reset.
    /// </summary>
    private int m_iNeedTicket;
    /// <summary>
    /// Sent as use_free_pass only for a new join. Every other entry state sends 0.
    /// </summary>
    private int m_iFreePass;

    /// <summary>
    /// Decides which battle-ID key ReqJoinRound sends and whether NeedJoinRound returns false.
    /// </summary>
    private EnterGameState m_EnterGameState;

    private float m_DelayCloseLoadingTime = 1.0f;
    /// <summary>
    /// Set only by StartGame and nulled by ResetData. SpinFinishHandler, SetFinishRound,
    /// UpdateTopbarScore and GetAudioManager outside the PK lobby use it without a null check, so
    /// they need StartGame to have run first.
    /// </summary>
    private PKTourContestTopBarCtrl m_ContestTopBarCtrl;
    /// <summary>
    /// The "looking for player" panel. It is created lazily from a bundle resource and destroyed in
    /// ResetData and ToPKLobby.
    /// </summary>
    private GameObject m_loadingGO;

    /// <summary>
    /// Set by SetFinishRound once this player's spins or time are used up. WaitGameFinShowResult,
    /// the status poll and IsFinishRound read it.
    /// </summary>
    private bool m_bIsMyEnding = false;
    /// <summary>
    /// Set either by SetFinishRound, when the top bar already shows the opponent done, or by the
    /// status poll. Once this and m_bIsMyEnding are both set and the opponent has nothing left,
    /// polling stops.
    /// </summary>
    private bool m_bIsOppoEnding = false;
    /// <summary>
    /// The single-flight guard read by ReqNowBattleResult.
    /// </summary>
    private bool m_bIsReqBattleResult = false;
    /// <summary>
    /// Set when the main game reports round-present and cleared when a spin uses up the round.
    /// WaitGameFinShowResult treats it as one way to release the result.
    /// </summary>
    private bool m_bIsRoundPresend = false;
    /// <summary>
    /// Set only after a successful forced finish and cleared only in StartGame. While set, the
    /// result shows on the next one-second check, whatever the animations are doing.
    /// </summary>
    private bool m_bIsEndRightNow = false;

    /// <summary>
    /// Each coroutine handle is kept so the running instance can be stopped before a new one starts
    /// or when leaving the battle.
    /// </summary>
    private Coroutine m_DelayCloseLoadingCoroutine;
    private Coroutine m_UpdateGameDataCoroutine;
    private Coroutine m_WaitGameFinShowResult;

    /// <summary>
    /// Reset when a result wait begins. Its IsAbove check against m_fMaxWaitTime gives the wait its
    /// timeout.
    /// </summary>
    private Timer m_WaitResultTimer = new Timer();

    private List<string> m_LoadingTipFromServerList = new List<string>();

    /// <summary>
    /// Holds the already-shown winner list and finished-battle dictionary between notification
    /// replies, so each poll can tell what is new.
    /// </summary>
    private PKTourPopUpHUDCtrl m_PopUpCtrl;

    /// <summary>
    /// Set only when the server reports the round already ended during play. The result window then
    /// opens without waiting for animations. ResetData clears it.
    /// </summary>
    private bool m_bIsSpinReturnFinish;

    /// <summary>
    /// Cached on first use by the sound and music methods. ResetData does not clear it, so a cached
    /// manager outlives the battle.
    /// </summary>
    private AudioCtrlManager m_audioMgr;

    //=================================================
    // 等結果的錯誤時所作的Timer數
    private int m_iWaitResultErrorCnt = 0;
    private const int m_iWaitResultErrorMaxCnt = 20;

    ArkClient.ArkCallback m_JoinRoundCallbackDel = null;

    //======================================================
    #region Aboout PK Defines

    //=====================
    private const int m_iSpinFinishCnt = 0;
    // 拿到結果以後等幾秒 ?  
    private const float m_fMaxWaitTime = 20f;

    /// <summary>
    /// False until the first winner-list reply is recorded. Nothing in this class sets it back to
    /// false, so the silent first pass happens only once per instance.
    /// </summary>
    private bool m_isWinnerNotifySave;

    #endregion
    //======================================================

    private bool m_bIsLobbyToPKLobby = false;

    /// <summary>
    /// Started by ReceiveMainGameWinCountStarted. SpinFinishHandler stops it early and pushes the
    /// pending win number itself.
    /// </summary>
    private Coroutine m_WaitingWinEffectFinishCoroutine;

    private bool m_bIsUsingFreePass;

    /// <summary>
    /// Same value as m_bIsMyEnding. HandleErrorStatus uses it to tell whether a round was still in
    /// play.
    /// </summary>
    private bool IsFinishRound
    {
        get
        {
            return m_bIsMyEnding;
        }
    }

    /// <summary>
    /// The newest instance wins the static Instance slot. The scene-load subscription made here is
    /// removed in OnDestroy.
    /// </summary>
    void Awake()
    {
        Instance = this;
        m_PopUpCtrl = new PKTourPopUpHUDCtrl();
        LoadSceneManager.Instance.OnSceneloadFinishNotify += OnSceneLoadFinish;
    }

    void OnSceneLoadFinish(SceneState state)
    {
    }

    /// <summary>
    /// Unsubscribing with the same handler matters, since the event on LoadSceneManager would
    /// otherwise keep calling into a destroyed component.
    /// </summary>
    void OnDestroy()
    {
        LoadSceneManager.Instance.OnSceneloadFinishNotify -= OnSceneLoadFinish;
        Instance = null;
    }

    #region Public Func.

    /// <summary>
    /// Clears all per-battle state, coroutines and pending result invokes. Free-pass, notification
    /// and audio state are kept.
    /// </summary>
    public void ResetData()
    {
        if (m_UpdateGameDataCoroutine != null)
        {
            StopCoroutine(m_UpdateGameDataCoroutine);
        }
        if (m_DelayCloseLoadingCoroutine != null)
        {
            StopCoroutine(m_DelayCloseLoadingCoroutine);
        }
        if (m_WaitGameFinShowResult != null)
        {
            StopCoroutine(m_WaitGameFinShowResult);
        }

        m_bIsMyEnding = false;
        m_bIsOppoEnding = false;
        m_bIsReqBattleResult = false;
        m_bIsRoundPresend = false;
        m_ContestTopBarCtrl = null;
        if (m_loadingGO != null)
        {
            Destroy(m_loadingGO);
        }
        m_loadingGO = null;
        m_strRoomID = null;
        m_strGameID = string.Empty;
        m_strGameName = string.Empty;
        m_iCurRound = 1;
        m_strBattleID = null;
        // -1 marks the bet as unknown until EnterGame and CheckStartGameData set it again.
        m_iBattleBet = -1;
        m_BattleType = BattleType.SLOTS;
        m_iNeedTicket = -1;
        m_bIsSpinReturnFinish = false;
        m_iWaitResultErrorCnt = 0;
        // Only the delayed result request is cancelled by name. Other pending Invokes, such as
        // StartEnterGame, CheckStatusAtOnce or the free-pass and notification polls, keep running.
        CancelInvoke("ReqNowBattleResult");
    }

    /// <summary>
    /// Logs at PrintLevel.all on every set and get, so these calls show in the most verbose log
    /// level only.
    /// </summary>
    public void SetBattleBet(int iValue)
    {
        m_iBattleBet = iValue;
        Debug.Log(string.Format("<color=yellow><size=10>SetBattleBet{0}</size></color>", iValue.ToString()), Debug.PrintLevel.all);
    }

    public int GetBattleBet()
    {
        Debug.Log(string.Format("<color=yellow><size=10>GetBattleBet{0}</size></color>", m_iBattleBet.ToString()), Debug.PrintLevel.all);
        return m_iBattleBet;
    }

    /// <summary>
    /// Returns null between ReqJoinRound and its reply for every non-new entry state, because
    /// ReqJoinRound clears the ID before sending.
    /// </summary>
    public string GetBattleID()
    {
        return m_strBattleID;
    }

    /// <summary>
    /// The manager is looked up by the current DragonCtrl state but not stored here. The sound and
    /// music methods cache what it returns, and ResetData leaves that cache in place, so it is
    /// reused even after the state changes.
    /// </summary>
    public AudioCtrlManager GetAudioManager()
    {
        if (m_audioMgr != null)
        {
            return m_audioMgr;
        }

        AudioCtrlManager _audioMgr;
        // In the PK lobby, sound comes from the lobby. Elsewhere it comes from the top bar, which
        // must already be set.
        if (DragonCtrl.State == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY)
        {
            _audioMgr = PKTourLobby.Instance.m_AudioMgr;
        }
        else
        {
            _audioMgr = m_ContestTopBarCtrl.m_AudioMgr;
        }

        return _audioMgr;
    }

    /// <summary>
    /// Returns at once when the global sound switch is off. The manager is fetched and cached on
    /// the first call that gets past that check.
    /// </summary>
    public void PlaySound(PKTourDefine.SOUND soundID, bool isLoop = false)
    {
        if (!SoundCtrl.Instance.SoundSwitch)
        {
            return;
        }

        if (m_audioMgr == null)
        {
            m_audioMgr = GetAudioManager();
        }

        if (m_audioMgr != null)
        {
            m_audioMgr.PlaySound((int)soundID, true, isLoop);
        }
    }

    /// <summary>
    /// Unlike PlaySound, it does not check the sound switch, so a sound can still be stopped after
    /// sound is turned off. It stops the sound by passing false through the same PlaySound call.
    /// </summary>
    public void StopSound(PKTourDefine.SOUND soundID)
    {
        if (m_audioMgr == null)
        {
            m_audioMgr = GetAudioManager();
        }

        if (m_audioMgr != null)
        {
            m_audioMgr.PlaySound((int)soundID, false);
        }
    }

    /// <summary>
    /// The last BGM passed to PlayMusic, so StopMusic knows which track to stop. Before any
    /// PlayMusic call it holds the enum's default value.
    /// </summary>
    PKTourDefine.BGM m_NowPlayMusicID;

    public void PlayMusic(PKTourDefine.BGM bgmID)
    {
        if (!SoundCtrl.Instance.SoundSwitch)
        {
            return;
        }

        if (m_audioMgr == null)
        {
            m_audioMgr = GetAudioManager();
        }

        if (m_audioMgr != null)
        {
            m_audioMgr.PlayMusic((int)bgmID, true, true);
            m_NowPlayMusicID = bgmID;
        }
    }

    public void StopMusic()
    {
        if (m_audioMgr == null)
        {
            m_audioMgr = GetAudioManager();
        }

        if (m_audioMgr != null)
        {
            m_audioMgr.PlayMusic((int)m_NowPlayMusicID, false, false);
        }
    }

    #endregion

    /// <summary>
    /// First step of a new join. It shows the loading circle and records every parameter that
    /// ReqJoinRound will send again later. An empty room ID only logs an error and sends nothing.
    /// </summary>
    public void JoinGame(BattleType battleType, string strRoomID, int iExtendRound, int iNeedTicket, int iFreePass = 0)
    {
        if (!string.IsNullOrEmpty(strRoomID))
        {
            ShowLoadingCircle(true, false, string.Empty);

            m_EnterGameState = EnterGameState.JOIN_NEW_GAME;
            m_strRoomID = strRoomID;
            m_iCurRound = iExtendRound;
            m_iNeedTicket = iNeedTicket;
            m_iFreePass = iFreePass;
            m_BattleType = battleType;

            ReqAskJoinRound(m_BattleType, m_strRoomID, m_iCurRound, iFreePass);
        }
        else
        {
            Debug.LogError("資料錯誤");
        }
    }

    /// <summary>
    /// Sends PK_ASK_JOIN_ROUND. Its reply only supplies the game to load; the battle itself is
    /// joined later by ReqJoinRound.
    /// </summary>
    private void ReqAskJoinRound(BattleType battleType, string strRoomID, int iExtendRound, int iFreePass = 0)
    {
        JSON _json = new JSON();
        _json["room_id"] = strRoomID;
        _json["begin_round"] = iExtendRound;
        _json["use_free_pass"] = iFreePass;
        if (battleType == BattleType.SLOTS)
        {
            _json["battle_type"] = "slots";
        }
        else if (battleType == BattleType.TABLE)
        {
            _json["battle_type"] = "table";
        }

        Send(CMD.PK_ASK_JOIN_ROUND, _json,
            CmdData.LEVEL.NOMRAL, ReqAskJoinRoundCallback);
    }

    /// <summary>
    /// A transport failure only logs. A server error hides the loading circle, re-enables the
    /// ticket button and hands the code to HandleErrorStatus.
    /// </summary>
    private void ReqAskJoinRoundCallback(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
    {
        if (status != ArkClient.ResultStatus.OK || arkData == null)
        {
            Debug.LogError("伺服器回傳異常,處理一下錯誤訊息");
            return;
        }

        JSON _status = arkData.ToJSON("status");
        int _iErrorID = _status.ToInt("id");
        string _sErrorMsg = _status.ToString("msg");
        JSON _data = arkData.ToJSON("data");
        if (_iErrorID != 0 || _data == null)
        {
            ShowLoadingCircle(false, false, string.Empty);

            if (PKTourWindowHandler.Instance != null)
            {
                PKTourWindowHandler.Instance.ResetTicketCanPress();
            }

            HandleErrorStatus(_iErrorID, _sErrorMsg);
            Debug.LogError("伺服器回傳異常,跳錯誤or返回大廳-" + _sErrorMsg);
            return;
        }

        // Stored for StartEnterGame, which may run 2 s later through Invoke.
        m_strGameID = _data.ToString("game_id");
        m_strGameName = _data.ToString("game_name");

        // A zero ticket cost is taken as a free-pass entry. The free-pass tutorial is finished and
        // the local tip flags are updated so the tip is not shown again.
        if (m_iNeedTicket == 0)
        {
            PKTutorialCtrl.Instance.FinishFreePassTutorial();

            if (!Local.HasKey(SaveType.PK_FREE_PASS_SHOW_TIP))
            {
                Local.SetInt(SaveType.PK_FREE_PASS_SHOW_TIP, 1);
            }

            if (Local.GetInt(SaveType.PK_FREE_PASS_NEXT_GET_SHOW) == 1)
            {
                Local.SetInt(SaveType.PK_FREE_PASS_NEXT_GET_SHOW, 0);
            }
        }

        // With a ticket cost, the ticket-pay animation plays first and the scene change is delayed
        // 2 s to let it finish.
        if (PKTourWindowHandler.Instance != null && m_iNeedTicket > 0)
        {
            ShowLoadingCircle(false, false, string.Empty);
            PKTourWindowHandler.Instance.ShowTicketAnimationInTicketPay();
            // Invoke looks the method up by name, so StartEnterGame must keep that exact name and
            // take no parameters.
            Invoke("StartEnterGame", 2f);
        }
        else
        {
            StartEnterGame();
        }
    }

    /// <summary>
    /// Takes no parameters so it can be scheduled with Invoke. It enters whichever game ID and name
    /// were stored last.
    /// </summary>
    private void StartEnterGame()
    {
        EnterGame(m_strGameID, m_strGameName);
    }
    
    /// <summary>
    /// A hide request does nothing when the panel was never created. If the bundle resource is
    /// missing, the show request returns quietly. The new panel is parented under the object tagged
    /// "Message", and its local position and scale are reset.
    /// </summary>
    private void OpenLookingForPlayer(bool active)
    {
        if (m_loadingGO == null)
        {
            if (active)
            {
                UnityEngine.Object _config = BundleCtrl.Instance.GetResObject("LookingForPlayer");
                if (_config != null)
                {
                    m_loadingGO = Instantiate(_config) as GameObject;
                }
                if (m_loadingGO == null)
                {
                    return;
                }
                m_loadingGO.transform.parent = GameObject.FindWithTag("Message").transform;
                m_loadingGO.transform.localPosition = Vector3.zero;
                m_loadingGO.transform.localScale = Vector3.one;
                m_loadingGO.SetActive(active);
            }
        }
        else
        {
            m_loadingGO.SetActive(active);
        }
    }
    #region Next Round

    /// <summary>
    /// Unlike join and retry, this entry shows no loading circle and never plays a ticket
    /// animation.
    /// </summary>
    public void NextRound(string _sBattleID)
    {
        if (!string.IsNullOrEmpty(_sBattleID))
        {
            m_EnterGameState = EnterGameState.NEXT_ROUND;
            m_strBattleID = _sBattleID;

            ReqNextRound(m_strBattleID);
        }
        else
        {
            Debug.LogError("資料錯誤");
        }
    }

    private void ReqNextRound(string _sBattleID)
    {
        JSON _json = new JSON();
        _json["battle_id"] = _sBattleID;
        Send(CMD.PK_NEXT_ROUND, _json,
            CmdData.LEVEL.NOMRAL, ReqNextRoundCallback);
    }

    /// <summary>
    /// A successful reply enters the game at once. A server error goes to HandleErrorStatus without
    /// resetting any window buttons.
    /// </summary>
    private void ReqNextRoundCallback(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
    {
        if (status != ArkClient.ResultStatus.OK || arkData == null)
        {
            Debug.LogError("伺服器回傳異常,處理一下錯誤訊息");
            return;
        }

        JSON _status = arkData.ToJSON("status");
        int _iErrorID = _status.ToInt("id");
        string _sErrorMsg = _status.ToString("msg");
        JSON _data = arkData.ToJSON("data");
        if (_iErrorID != 0 || _data == null)
        {
            Debug.LogError("伺服器回傳異常,跳錯誤or返回大廳-" + _sErrorMsg);
            HandleErrorStatus(_iErrorID, _sErrorMsg);
            return;
        }

        m_strGameID = _data.ToString("game_id");
        m_strGameName = _data.ToString("game_name");
        StartEnterGame();
    }

    #endregion

    #region Retry Round

    /// <summary>
    /// Records the retry state and ticket cost, then sends PK_RETRY. The shared callback decides
    /// whether to play the ticket animation.
    /// </summary>
    public void RetryRound(string _sBattleID, int _iNeedTicket)
    {
        if (!string.IsNullOrEmpty(_sBattleID))
        {
            ShowLoadingCircle(true, false, string.Empty);
            m_EnterGameState = EnterGameState.RETRY_ROUND;
            m_strBattleID = _sBattleID;
            m_iNeedTicket = _iNeedTicket;
            ReqRetryRound(m_strBattleID);
        }
        else
        {
            Debug.LogError("資料錯誤");
        }
    }

    private void ReqRetryRound(string _sBattleID)
    {
        JSON _json = new JSON();
        _json["battle_id"] = _sBattleID;
        Send(CMD.PK_RETRY, _json,
            CmdData.LEVEL.NOMRAL, ReqRetryRoundCallback);
    }

    /// <summary>
    /// Same flow as RetryRound, but it sends PK_RETRYD and records RETRY_DOWN_ROUND, so
    /// ReqJoinRound later sends retryd_battle_id.
    /// </summary>
    public void RetryDownRound(string _sBattleID, int _iNeedTicket)
    {
        if (!string.IsNullOrEmpty(_sBattleID))
        {
            ShowLoadingCircle(true, false, string.Empty);
            m_EnterGameState = EnterGameState.RETRY_DOWN_ROUND;
            m_strBattleID = _sBattleID;
            m_iNeedTicket = _iNeedTicket;
            ReqRetryDownRound(m_strBattleID);
        }
        else
        {
            Debug.LogError("資料錯誤");
        }
    }

    private void ReqRetryDownRound(string _sBattleID)
    {
        JSON _json = new JSON();
        _json["battle_id"] = _sBattleID;
        Send(CMD.PK_RETRYD, _json,
            CmdData.LEVEL.NOMRAL, ReqRetryRoundCallback);
    }

    /// <summary>
    /// Both retry commands share this callback. The EnterGameState recorded before sending is what
    /// keeps them apart later, in ReqJoinRound. On a server error the lose-result buttons are
    /// re-enabled before the error is handled.
    /// </summary>
    private void ReqRetryRoundCallback(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
    {
        if (status != ArkClient.ResultStatus.OK || arkData == null)
        {
            Debug.LogError("伺服器回傳異常,處理一下錯誤訊息");
            return;
        }

        JSON _status = arkData.ToJSON("status");
        int _iErrorID = _status.ToInt("id");
        string _sErrorMsg = _status.ToString("msg");
        JSON _data = arkData.ToJSON("data");

        if (_iErrorID != 0 || _data == null)
        {
            Debug.LogError("伺服器回傳異常,跳錯誤or返回大廳-" + _sErrorMsg);
            if (PKTourWindowHandler.Instance != null)
            {
                PKTourWindowHandler.Instance.ResetLoseResultButtonCanPress();
            }
            HandleErrorStatus(_iErrorID, _sErrorMsg);
            return;
        }

        m_strGameID = _data.ToString("game_id");
        m_strGameName = _data.ToString("game_name");

        // Same 2 s delay as a paid new join, but the ticket animation plays in the lose-result
        // window instead of the ticket-pay window.
        if (PKTourWindowHandler.Instance != null && m_iNeedTicket > 0)
        {
            ShowLoadingCircle(false, false, string.Empty);
            PKTourWindowHandler.Instance.ShowTicketAnimationInLoseResult();
            Invoke("StartEnterGame", 2f);
        }
        else
        {
            StartEnterGame();
        }
    }

    #endregion

    #region Play Again Round
    /// <summary>
    /// Sends PK_PLAY_AGAIN. A successful reply enters the game at once, and ReqJoinRound later
    /// sends the ID as play_battle_id with ticket 0.
    /// </summary>
    public void PlayAgainRound(string _sBattleID)
    {
        if (!string.IsNullOrEmpty(_sBattleID))
        {
            m_EnterGameState = EnterGameState.PLAY_AGAIN;
            m_strBattleID = _sBattleID;
            ReqPlayAgainRound(m_strBattleID);
        }
        else
        {
            Debug.LogError("資料錯誤");
        }
    }

    private void ReqPlayAgainRound(string _sBattleID)
    {
        JSON _json = new JSON();
        _json["battle_id"] = _sBattleID;
        Send(CMD.PK_PLAY_AGAIN, _json,
            CmdData.LEVEL.NOMRAL, ReqPlayAgainRoundCallback);
    }

    private void ReqPlayAgainRoundCallback(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
    {
        if (status != ArkClient.ResultStatus.OK || arkData == null)
        {
            Debug.LogError("伺服器回傳異常,處理一下錯誤訊息");
            return;
        }

        JSON _status = arkData.ToJSON("status");
        int _iErrorID = _status.ToInt("id");
        string _sErrorMsg = _status.ToString("msg");
        JSON _data = arkData.ToJSON("data");
        if (_iErrorID != 0 || _data == null)
        {
            Debug.LogError("伺服器回傳異常,跳錯誤or返回大廳-" + _sErrorMsg);
            HandleErrorStatus(_iErrorID, _sErrorMsg);
            return;
        }

        m_strGameID = _data.ToString("game_id");
        m_strGameName = _data.ToString("game_name");
        StartEnterGame();
    }
    #endregion

    #region Resume Round
    /// <summary>
    /// Makes no server request: the caller supplies the game ID and name. NeedJoinRound then
    /// returns false for this state. An empty battle ID is ignored without a log.
    /// </summary>
    public void ResumeRound(string _sBattleID, string _strGameID, string _strGameName)
    {
        if (!string.IsNullOrEmpty(_sBattleID))
        {
            m_EnterGameState = EnterGameState.RESUME_ROUND;
            m_strGameID = _strGameID;
            m_strGameName = _strGameName;
            m_strBattleID = _sBattleID;
            StartEnterGame();
        }
    }
    #endregion

    /// <summary>
    /// Records END as the entry state. ReqJoinRound sends only game_id for END, since no branch
    /// there matches it.
    /// </summary>
    public void GetPrize(string _sBattleID, Transform _coinTrans)
    {
        if (!string.IsNullOrEmpty(_sBattleID))
        {
            m_EnterGameState = EnterGameState.END;
            m_strBattleID = _sBattleID;
            ReqGetPrize(m_strBattleID, _coinTrans);
        }
        else
        {
            Debug.LogError("GetPrize() Battle ID is Null or Empty");
        }
    }

    /// <summary>
    /// Kept between the prize request and its reply. A second GetPrize before the reply replaces
    /// it.
    /// </summary>
    Transform m_PrizeCoinTrans = null;

    private void ReqGetPrize(string _sBattleID, Transform _coinTrans)
    {
        m_PrizeCoinTrans = _coinTrans;
        JSON _json = new JSON();
        _json["battle_id"] = _sBattleID;

        Send(CMD.PK_GET_PRIZE, _json,
            CmdData.LEVEL.NOMRAL, ReqGetPrizeCallback);
    }

    /// <summary>
    /// On success it reads the new coin total from user_info and refreshes the lobby battle list.
    /// It then calls PKTourLobby.Instance directly, so the PK lobby must exist when the reply
    /// arrives. A server error only logs.
    /// </summary>
    private void ReqGetPrizeCallback(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
    {
        if (status != ArkClient.ResultStatus.OK || arkData == null)
        {
            Debug.LogError("伺服器回傳異常,處理一下錯誤訊息");
            return;
        }

        JSON _status = arkData.ToJSON("status");
        int _iErrorID = _status.ToInt("id");
        string _sErrorMsg = _status.ToString("msg");
        JSON _data = arkData.ToJSON("data");

        if (_iErrorID != 0 || _data == null)
        {
            Debug.LogError("伺服器回傳異常,跳錯誤返回大廳");
            return;
        }

        JSON _user_info = _data.ToJSON("user_info");
        double dCoin = _user_info.ToDouble("coin");

        ReloadUserBattleList();
        PKTourLobby.Instance.GetPrizeCallback(dCoin, m_PrizeCoinTrans);
    }

    /// <summary>
    /// Does nothing outside the PK tournament lobby state.
    /// </summary>
    public void ReloadUserBattleList()
    {
        if (DragonCtrl.State == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY)
        {
            PKTourLobby.Instance.ReloadUserBattleList();
        }
    }

    /// <summary>
    /// Nothing in this class calls it. It relies on m_EnterGameState and the IDs left by whichever
    /// entry method ran last, so no other entry method may run between entering the game and
    /// joining.
    /// </summary>
    public void ReqJoinRound(ArkClient.ArkCallback reqJoinRoundCallback = null)
    {
        JSON _json = new JSON();

        _json["game_id"] = m_strGameID;
        // Each entry state tells the server which battle to continue, under its own key. All
        // states except a new join clear m_strBattleID here; the join reply sets it again from
        // battle_id. Any other state sends only game_id.
        if (m_EnterGameState == EnterGameState.JOIN_NEW_GAME)
        {
            if (m_BattleType == BattleType.SLOTS)
            {
                _json["battle_type"] = "slots";
            }
            else if (m_BattleType == BattleType.TABLE)
            {
                _json["battle_type"] = "table";
            }
            _json["room_id"] = m_strRoomID;
            _json["begin_round"] = m_iCurRound;
            // For a free-pass entry this sends 0, and the free pass itself is signalled by
            // use_free_pass.
            _json["ticket"] = m_iNeedTicket;
            _json["use_free_pass"] = m_iFreePass;
        }
        else if (m_EnterGameState == EnterGameState.NEXT_ROUND)
        {
            _json["next_battle_id"] = m_strBattleID;
            _json["ticket"] = 0;
            _json["use_free_pass"] = 0;
            m_strBattleID = null;
        }
        else if (m_EnterGameState == EnterGameState.RETRY_ROUND)
        {
            _json["retry_battle_id"] = m_strBattleID;
            _json["ticket"] = m_iNeedTicket;
            _json["use_free_pass"] = 0;
            m_strBattleID = null;
        }
        else if (m_EnterGameState == EnterGameState.RETRY_DOWN_ROUND)
        {
            _json["retryd_battle_id"] = m_strBattleID;
            _json["ticket"] = m_iNeedTicket;
            _json["use_free_pass"] = 0;
            m_strBattleID = null;
        }
        else if (m_EnterGameState == EnterGameState.RESUME_ROUND)
        {
            _json["play_battle_id"] = m_strBattleID;
            _json["ticket"] = 0;
            _json["use_free_pass"] = 0;
            m_strBattleID = null;
        }
        else if (m_EnterGameState == EnterGameState.PLAY_AGAIN)
        {
            _json["play_battle_id"] = m_strBattleID;
            _json["ticket"] = 0;
            _json["use_free_pass"] = 0;
            m_strBattleID = null;
        }

        // The caller's delegate is kept only when one is given. It is invoked once, on success or
        // error, and then cleared. A null argument therefore leaves an earlier delegate in place.
        if (reqJoinRoundCallback != null)
        {
            m_JoinRoundCallbackDel = reqJoinRoundCallback;
        }

        Send(CMD.PK_JOIN_ROUND, _json,
            CmdData.LEVEL.NOMRAL, ReqJoinRoundCallback);
    }

    /// <summary>
    /// The reply's battle_id becomes the ID used by status polls, result requests and the forced
    /// finish. On a transport failure the method returns before the stored delegate runs, so that
    /// delegate stays stored for the next join.
    /// </summary>
    private void ReqJoinRoundCallback(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
    {
        if (status != ArkClient.ResultStatus.OK || arkData == null)
        {
            Debug.LogError("伺服器回傳異常,處理一下錯誤訊息");
            return;
        }

        JSON _status = arkData.ToJSON("status");
        int _iErrorID = _status.ToInt("id");
        string _sErrorMsg = _status.ToString("msg");
        JSON _data = arkData.ToJSON("data");

        if (_iErrorID != 0 || _data == null)
        {
            Debug.LogError("伺服器回傳異常,跳錯誤or返回大廳-" + _sErrorMsg);
            HandleErrorStatus(_iErrorID, _sErrorMsg);
            if (m_JoinRoundCallbackDel != null)
            {
                m_JoinRoundCallbackDel(arkType, status, arkData, sn, www, extraLocalData);
            }
            m_JoinRoundCallbackDel = null;
            return;
        }

        string _sBattleID = _data.ToString("battle_id");
        m_strBattleID = _sBattleID;
        if (m_JoinRoundCallbackDel != null)
        {
            m_JoinRoundCallbackDel(arkType, status, arkData, sn, www, extraLocalData);
        }
        m_JoinRoundCallbackDel = null;
    }

    /// <summary>
    /// The panel is destroyed but the field is not nulled. Unity compares a destroyed object equal
    /// to null, so OpenLookingForPlayer still creates a fresh panel later. Polling, the result wait
    /// and any delayed result request are stopped alongside the scene load.
    /// </summary>
    public void ToPKLobby()
    {
        if(m_loadingGO != null)
        {
            Destroy(m_loadingGO);
        }
        LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.PKTournament, true, string.Empty);
        if (m_UpdateGameDataCoroutine != null)
        {
            StopCoroutine(m_UpdateGameDataCoroutine);
        }
        if (m_WaitGameFinShowResult != null)
        {
            StopCoroutine(m_WaitGameFinShowResult);
        }
        CancelInvoke("ReqNowBattleResult");
    }

    /// <summary>
    /// Publishes the machine ID and name through DragonCtrl statics for the machine scene to read.
    /// The bet drops to 0 until CheckStartGameData supplies the real line bet.
    /// </summary>
    public void EnterGame(string strGameID, string strGameName)
    {
        DragonCtrl.s_sNowMachineID = strGameID;
        DragonCtrl.s_sNowMachineName = strGameName;
        m_iBattleBet = 0;
        LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.Machine, true, string.Empty);
    }

    /// <summary>
    /// Called once the machine is ready: resets the round flags, hooks the times-up callback and
    /// starts polling at once with input off.
    /// </summary>
    public void StartGame(PKTourContestTopBarCtrl _topBarCtrl)
    {
        m_bIsMyEnding = false;
        m_bIsOppoEnding = false;
        m_bIsReqBattleResult = false;
        m_bIsRoundPresend = false;
        m_bIsEndRightNow = false;

        m_ContestTopBarCtrl = _topBarCtrl;

        // The times-up callback from the top bar ends the round the same way as running out of
        // spins, but with a 2 s delay on the result request.
        m_ContestTopBarCtrl.SetMyLeftTimesUpCallback(ReceiveTimesUp);

        if (m_UpdateGameDataCoroutine != null)
        {
            StopCoroutine(m_UpdateGameDataCoroutine);
        }
        // A zero wait sends the first status poll almost at once. ReqGetBattleStatus skips an
        // empty battle ID and nothing reschedules it, so the join reply must have set
        // m_strBattleID before this runs.
        m_UpdateGameDataCoroutine = StartCoroutine(UpdateGameData(0.0f));
        SetGameInputEnable(false);
        ShowLoadingCircle(true, false, string.Empty);
    }

    /// <summary>
    /// A null payload shows the client-protect error popup. A payload without pk_data passes null
    /// to SpinFinishHandler, which shows the same popup.
    /// </summary>
    public void ReceivedSpinCallback(int iCode, JSON jsonData)
    {
        Debug.Log("[pk競賽館製作期log]偷聽到spin在說什麼了~~~");
        if(jsonData != null)
        {
            if(jsonData.fields.ContainsKey("pk_data"))
            {
                SpinFinishHandler(iCode, jsonData.ToJSON("pk_data"));
            }
            else
            {
                SpinFinishHandler(iCode, null);
            }            
        }
        else
        {
            Debug.LogError("[pk競賽館log]狀態有錯誤沒有pk data，或是資料有錯，請聯絡阿豪");
            ErrorInfo info = new ErrorInfo(ErrorType.CLIENT_PROTECT, 23, null, CMD.PK_SPIN);
            PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE, info, false);
        }
    }

    /// <summary>
    /// Handles fever next-level replies in the same way as spin replies, since both carry the same
    /// pk_data score fields.
    /// </summary>
    public void ReceivedFeverNextLevelCallback(int iCode, JSON jsonData)
    {
        Debug.Log("[pk競賽館製作期log]偷聽到FeverNextLevel在說什麼了~~~");
        if (jsonData != null)
        {
            if (jsonData.fields.ContainsKey("pk_data"))
            {
                SpinFinishHandler(iCode, jsonData.ToJSON("pk_data"));
            }
            else
            {
                SpinFinishHandler(iCode, null);
            }
        }
        else
        {
            Debug.LogError("[pk競賽館log]狀態有錯誤沒有pk data，或是資料有錯，請聯絡阿豪");
            ErrorInfo info = new ErrorInfo(ErrorType.CLIENT_PROTECT, 23, null, CMD.PK_SPIN);
            PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE, info, false);
        }
    }

    /// <summary>
    /// A non-success code goes straight to HandleErrorStatus. Example: pk_player_left_spin 0 with
    /// 35 s left ends the round, and so does 3 spins with 0 s left. 3 spins with -1 s left does not
    /// end it.
    /// </summary>
    private void SpinFinishHandler(int iCode, JSON dataJson)
    {
        if (iCode != (int)ErrorCode.SUCCESSS)
        {
            HandleErrorStatus(iCode, string.Empty);
            return;
        }

        if (dataJson != null)
        {
            // A new spin result replaces any pending score update. The top bar is forced to show
            // the previous win at once, so scores are not shown out of order.
            if (m_WaitingWinEffectFinishCoroutine != null)
            {
                StopCoroutine(m_WaitingWinEffectFinishCoroutine);
                m_ContestTopBarCtrl.ForceUpdateWinNumberEvent();
            }

            float _fScore = dataJson.ToFloat("pk_player_score");
            int _iSpinLeft = dataJson.ToInt("pk_player_left_spin");
            int _iTimeLeft = dataJson.ToInt("pk_player_left_time");

            // The time and spins go to the top bar before the score, and both happen before the
            // end check, so the last spin's numbers are shown even when the round ends.
            SetLeftTimeAndSpinTimes(_iTimeLeft, _iSpinLeft);
            m_ContestTopBarCtrl.SyncMyScore(_fScore);

            // The end check is delayed by 4 s so the last spin's animation and score count can
            // play before polling is stopped and the result is requested.
            if (_iSpinLeft <= 0 || _iTimeLeft == 0)
            {
                // Clears round-present so the result waits for a fresh signal from the main game
                // rather than an old one.
                m_bIsRoundPresend = false;
                SetGameInputEnable(false);                

                SetFinishRound();
                Invoke("CheckStatusAtOnce", 4.0f);
            }
        }
        else
        {
            Debug.LogError("[pk競賽館log]狀態有錯誤沒有pk data，或是資料有錯，請聯絡阿豪");
            ErrorInfo info = new ErrorInfo(ErrorType.CLIENT_PROTECT, 23, null, CMD.PK_SPIN);
            PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE, info, false);
        }
    }

    /// <summary>
    /// Restarting the coroutine keeps a single wait loop running. A later result replaces the data
    /// of an earlier one that has not shown yet.
    /// </summary>
    private void ShowResult(JSON dataJson)
    {
        if (m_WaitGameFinShowResult != null)
        {
            StopCoroutine(m_WaitGameFinShowResult);
        }
        m_WaitGameFinShowResult = StartCoroutine(WaitGameFinShowResult(dataJson));        
    }

    /// <summary>
    /// Shows the result window at once in the PK lobby. In a machine it checks roughly every 1 to
    /// 1.5 s. In any other state it gives up without showing anything. Whether a win effect was
    /// playing is sampled once, at the start, and only adds one extra second before showing.
    /// </summary>
    private IEnumerator WaitGameFinShowResult(JSON dataJson)
    {
        bool bCheckFinished = false;
        m_WaitResultTimer.Reset();

        bool _IsHadWinEffect = NewAwardProcessCtrl.Instance != null ? NewAwardProcessCtrl.Instance.IsWinEffectPlaying() : false;
        while (bCheckFinished == false)
        {
            if (DragonCtrl.State == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY)
            {
                bCheckFinished = true;
                ShowLoadingCircle(false, false, string.Empty);
                PKTutorialCtrl.Instance.AbortTutorialStep();
                PKTourWindowHandler.Instance.OpenMsg("BattleResult", dataJson);
            }
            else if (DragonCtrl.State == DragonCtrl.DragonState.MACHINE)
            {
                // One check costs this second, plus another 0.5 s when nothing is ready yet, plus
                // one frame.
                yield return new WaitForSeconds(1.0f);
                bool _IsFeatureFinished = IsFeatureFinished();
                bool _IsWaitToShowResult = IsWaitToShowResult();
                // The result is shown as soon as any one of these holds: a forced finish
                // succeeded, my round ended and the round-present signal arrived with animations
                // idle, no feature is running and animations are idle, or m_fMaxWaitTime (20 s)
                // passed since the timer reset. The timeout keeps a stuck feature or win effect
                // from holding back the result forever.
                if (m_bIsEndRightNow || ((m_bIsMyEnding == true &&
                    m_bIsRoundPresend == true &&
                    _IsWaitToShowResult == true) ||
                    (_IsFeatureFinished == true && _IsWaitToShowResult == true) ||
                    (m_WaitResultTimer.IsAbove(m_fMaxWaitTime, true) == true)))
                {                    
                    if(_IsHadWinEffect)
                    {
                        yield return new WaitForSeconds(1.0f);
                    }
                    if (m_ContestTopBarCtrl != null)
                    {
                        m_ContestTopBarCtrl.FinishRound(dataJson);
                    }
                    ShowLoadingCircle(false, false, string.Empty);
                    bCheckFinished = true;
                    if (PKTourWindowHandler.Instance != null)
                    {
                        PKTutorialCtrl.Instance.AbortTutorialStep();
                        PKTourWindowHandler.Instance.OpenMsg("BattleResult", dataJson);
                    }
                }
                else if (m_bIsSpinReturnFinish == true)
                {
                    ShowLoadingCircle(false, false, string.Empty);
                    bCheckFinished = true;
                    if (m_ContestTopBarCtrl != null)
                    {
                        m_ContestTopBarCtrl.FinishRound(dataJson);
                    }
                    if (PKTourWindowHandler.Instance != null)
                    {
                        PKTutorialCtrl.Instance.AbortTutorialStep();
                        PKTourWindowHandler.Instance.OpenMsg("BattleResult", dataJson);
                    }
                }
                else
                {
                    yield return new WaitForSeconds(0.5f);
                }
            }
            else
            {
                bCheckFinished = true;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Returns true only if the player's round had already ended when the main-game round-present
    /// signal arrived.
    /// </summary>
    public bool ReceiveMainGameRoundPresend(JSON dataJson)
    {
        m_bIsRoundPresend = true;
        if (m_bIsMyEnding == true)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Restarting keeps only the newest win count waiting, so one win number reaches the top bar
    /// per count.
    /// </summary>
    public void ReceiveMainGameWinCountStarted(JSON dataJson)
    {
        if (m_WaitingWinEffectFinishCoroutine != null)
        {
            StopCoroutine(m_WaitingWinEffectFinishCoroutine);
        }
        m_WaitingWinEffectFinishCoroutine = StartCoroutine(WaitingWinEffectFinishAndUpdateScore());
    }

    /// <summary>
    /// Waits 1 s, then checks every 0.7 s and pushes the win number to the top bar once the
    /// machine's win effect stops.
    /// </summary>
    private IEnumerator WaitingWinEffectFinishAndUpdateScore()
    {
        yield return new WaitForSeconds(1f);

        // If neither the machine host nor the top bar exists, the loop keeps waiting in 0.7 s
        // steps until one appears or the coroutine is stopped.
        while (true)
        {
            if (MachineHost.MonoRef != null && MachineHost.MonoRef.GetWinEffectIsPlaying())
            {
                yield return new WaitForSeconds(0.7f);
            }
            else if (m_ContestTopBarCtrl != null)
            {
                m_ContestTopBarCtrl.ForceUpdateWinNumberEvent();
                yield break;
            }
            yield return new WaitForSeconds(0.7f);
        }
    }

    /// <summary>
    /// A missing machine host or top bar counts as idle. The result is held back only while a win
    /// effect plays or my score is still counting.
    /// </summary>
    public bool IsWaitToShowResult()
    {
        if (MachineHost.MonoRef != null && MachineHost.MonoRef.GetWinEffectIsPlaying())
        {
            return false;
        }

        if (m_ContestTopBarCtrl != null && !m_ContestTopBarCtrl.IsMyScoreCountFinish())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// A missing machine host counts as feature finished.
    /// </summary>
    private bool IsFeatureFinished()
    {
        bool _IsFinish = true;
        // MachineHost takes precedence. The MachineHostEx flag is checked only when no MachineHost
        // exists.
        if (MachineHost.MonoRef != null)
        {
            _IsFinish = !MachineHost.MonoRef.GetIsFeature();
        }
        else if (MachineHostEx.isMachineHostEx)
        {
            _IsFinish = !MachineHostEx.Instance.IsSpeicalGame;
        }

        return _IsFinish;
    }

    /// <summary>
    /// Sends one poll per coroutine. The reply decides whether to start the next one, so polling is
    /// a chain of replies rather than a loop.
    /// </summary>
    private IEnumerator UpdateGameData(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        ReqGetBattleStatus(m_strBattleID);
    }

    /// <summary>
    /// The opponent is marked as ending only if the top bar already saw it done. Otherwise the
    /// status poll sets it later.
    /// </summary>
    private void SetFinishRound()
    {
        m_bIsMyEnding = true;
        if (m_ContestTopBarCtrl.IsOpponentDoneSpining() == true)
        {
            m_bIsOppoEnding = true;
        }        
        // Auto play is stopped on whichever host is present, so no more automatic spins start once
        // the round is marked over.
        if (MachineHost.MonoRef != null)
        {
            MachineHost.MonoRef.StopGameAutoPlay(false);
        }
        else if(MachineHostEx.isMachineHostEx)
        {
            MachineHostEx.Instance.StopGameAutoPlay();
        }
    }

    public bool IsPlayerFinishRound()
    {
        return m_bIsMyEnding;
    }

    /// <summary>
    /// Takes the time as a float, while every caller here passes whole seconds.
    /// </summary>
    public void SetLeftTimeAndSpinTimes(float _leftTime, int _spinTimes)
    {
        if (m_ContestTopBarCtrl != null)
        {
            m_ContestTopBarCtrl.SetMyLeftTimeAndSpinTimes(_leftTime, _spinTimes);
        }
    }

    /// <summary>
    /// An empty ID returns without sending. Since nothing else reschedules a poll, this ends the
    /// polling chain.
    /// </summary>
    private void ReqGetBattleStatus(string strBattleID)
    {
        if (string.IsNullOrEmpty(strBattleID))
        {
            return;
        }
        JSON _json = new JSON();
        _json["battle_id"] = strBattleID;

        // Status polls and notification lists use IGNORE_BUT_RETRY, so failed polls retry without
        // a popup. Join and prize requests use the normal level.
        Send(CMD.PK_GET_BATTLE_STATUS, _json,
            CmdData.LEVEL.IGNORE_BUT_RETRY, ReqGetBattleStatusCallback);
    }

    /// <summary>
    /// A transport failure or server error returns without starting another poll, so the chain
    /// stops there.
    /// </summary>
    private void ReqGetBattleStatusCallback(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
    {
        if (status != ArkClient.ResultStatus.OK || arkData == null)
        {
            Debug.LogError("[ReqGetBattleStatusCallback] Server Response Error :　" + status);
            return;
        }

        JSON _status = arkData.ToJSON("status");
        int _iErrorID = _status.ToInt("id");
        string _sErrorMsg = _status.ToString("msg");
        JSON _data = arkData.ToJSON("data");

        if (_iErrorID != 0 || _data == null)
        {
            HandleErrorStatus(_iErrorID, _sErrorMsg);
            Debug.LogError("伺服器回傳異常,跳錯誤or返回大廳-" + _sErrorMsg);
            Debug.LogError("[ReqGetBattleStatusCallback] Server Response Error :" + _iErrorID + ", dataJson : " + _data);
            return;
        }

        // Example: a value of 8 keeps the panel up and polls again after 8 s. A value of 0
        // switches to the update_frequency interval.
        int _iBeginLeftTime = _data.ToInt("battle_begin_left_time");
        if (m_DelayCloseLoadingCoroutine != null)
        {
            StopCoroutine(m_DelayCloseLoadingCoroutine);
            m_DelayCloseLoadingCoroutine = null;
        }
        // A nonzero begin-left-time means the battle has not started yet. The "looking for player"
        // panel stays up and the next status poll waits exactly that many seconds. Once it reaches
        // 0, the interval comes from update_frequency instead.
        if (_iBeginLeftTime != 0)
        {
            OpenLookingForPlayer(true);
            ShowLoadingCircle(false, false, string.Empty);
            m_UpdateGameDataCoroutine = StartCoroutine(UpdateGameData(_iBeginLeftTime));
        }
        else
        {
            OpenLookingForPlayer(false);
            Debug.Log("<color='#eb81ff'>iBeginLeftTime = 0</color>");
            // Read with ToInt, so the interval is a whole number of seconds.
            float _fInterval = _data.ToInt("update_frequency");

            // Without a top bar, nothing below runs and no next poll is scheduled.
            if (m_ContestTopBarCtrl != null)
            {
                bool _bHasOpponent = false;
                bool _bIsOppoDoneSpin = false;
                float _fScore = 0;
                int _iSpinLeft = 0, _iTimeLeft = 0;
                JSON _OpponentInfoJson = _data.ToJSON("opponent_user_info");
                // An opponent counts as present only when the info object exists and has at least
                // one field. An empty object is treated as still matching.
                _bHasOpponent = _OpponentInfoJson != null && _OpponentInfoJson.fields.Count > 0 ? true : false;


                //=======================
                // Opponent
                string _sOppoName = "-";
                string _sDalverexCountryOpp = string.Empty;
                ThirdPartyType _thirdPartyTypeOpp = ThirdPartyType.GUEST;
                string _strFbPicUrlOpp = string.Empty;
                string _strMarterDace = string.Empty;

                //=======================
                // Player
                string _sPlayName = "-";
                string _sDalverexCountryPla = string.Empty;
                ThirdPartyType _thirdPartyTypePla = ThirdPartyType.GUEST;
                string _strSelfPicUrl = string.Empty;
                string _strSide = string.Empty;

                if (_bHasOpponent)
                {
                    string _sOppoID = _OpponentInfoJson.ToString("user_id");
                    string _sOppoNickName = _OpponentInfoJson.ToString("nickname");
                    string _sOppoDalverexCountry = _OpponentInfoJson.ToString("country");
                    // The level is always passed as 0; the reply's level field is not read.
                    int _iOppoLevel = 0;
                    JSON _ThirdPartyInfoJsonOpp = _OpponentInfoJson.ToJSON("third_party_info");
                    // Fills the third-party type, the picture URL and the third value by
                    // reference. When the info is absent, the defaults set above remain.
                    BaseFunc.ThirdPartyDataParse(_ThirdPartyInfoJsonOpp, ref _thirdPartyTypeOpp, ref _strFbPicUrlOpp, ref _strMarterDace);

                    _sOppoName = _sOppoNickName;
                    _sDalverexCountryOpp = _sOppoDalverexCountry;

                    _fScore = _data.ToFloat("opponent_score");
                    _iSpinLeft = _data.ToInt("opponent_left_spin");
                    _iTimeLeft = _data.ToInt("opponent_left_time");

                    int _iOppoGameStatus = _data.ToInt("opponent_game_status");
                    int _iOppoWinStatus = _data.ToInt("opponent_win_status");
                    bool _bPlayerCanFinish = _data.ToBoolean("player_can_finish");
                    m_ContestTopBarCtrl.SetOpponentTopBarData(_sOppoNickName, _sOppoDalverexCountry, _iOppoLevel, _fScore, _iOppoGameStatus, _iOppoWinStatus,
                        _strFbPicUrlOpp, _thirdPartyTypeOpp, _strMarterDace,
                        _iTimeLeft, _iSpinLeft, _bPlayerCanFinish);
                    // A spin count of zero or less, or exactly zero time left, counts as done. A
                    // negative time does not count as done.
                    if (_iSpinLeft <= 0 || _iTimeLeft == 0)
                    {
                        _bIsOppoDoneSpin = true;
                    }
                    else
                    {
                        _bIsOppoDoneSpin = false;
                    }

                    // Only after my round ended does the result window get refreshed with the
                    // opponent's live numbers.
                    if (m_bIsMyEnding == true)
                    {
                        PKTourWindowHandler.Instance.UpdateResult(_data); //比牌畫面更新對手來隨即畫面
                    }
                }

                // The player's side of the top bar is filled only once. If the status already
                // shows no spins or time left (for example after resuming a finished round), the
                // result is requested and polling stops here without rescheduling.
                if (m_ContestTopBarCtrl.IsInitPlayerData == false)
                {
                    //============
                    // 首次進入初始化我方資料
                    int _iRoundNo = _data.ToInt("round_no");
                    JSON _UserInfoJson = _data.ToJSON("user_info");
                    string _sUserName = _UserInfoJson.ToString("nickname");
                    string _sDalverexCountryplay = _UserInfoJson.ToString("country");
                    int _iUserLevel = 0;
                    JSON _ThirdPartyInfoJsonPla = _UserInfoJson.ToJSON("third_party_info");
                    BaseFunc.ThirdPartyDataParse(_ThirdPartyInfoJsonPla, ref _thirdPartyTypePla, ref _strSelfPicUrl, ref _strSide);

                    _sPlayName = _sUserName;
                    _sDalverexCountryPla = _sDalverexCountryplay;

                    _fScore = _data.ToFloat("player_score");
                    _iSpinLeft = _data.ToInt("player_left_spin");
                    _iTimeLeft = _data.ToInt("player_left_time");

                    m_ContestTopBarCtrl.SetRound(_iRoundNo, _iSpinLeft, _sPlayName, _thirdPartyTypePla, _strSelfPicUrl, _strSide, _sDalverexCountryPla, _sOppoName, _thirdPartyTypeOpp, _strFbPicUrlOpp, _strMarterDace, _sDalverexCountryOpp, _bHasOpponent);
                    m_ContestTopBarCtrl.SetMyTopBarData(_sUserName, _sDalverexCountryplay, _iUserLevel, _fScore, _strSelfPicUrl, _thirdPartyTypePla, _strSide, _iTimeLeft, _iSpinLeft);

                    // The method returns before the scheduling check below, so no further poll is
                    // started from this reply.
                    if (_iSpinLeft <= 0 || _iTimeLeft == 0)
                    {
                        ReqNowBattleResult();
                        SetFinishRound();
                        return;
                    }
                }

                // Polling continues until both sides are known to be done. Once there is an
                // opponent, my round has ended, the opponent-ending flag is set and the opponent
                // has no spins or time left, no further UpdateGameData is scheduled.
                if ((_bHasOpponent == false) ||
                    (m_bIsMyEnding == false) ||
                    (m_bIsOppoEnding == false) ||
                    (_bIsOppoDoneSpin == false))
                {
                    // Example: my round ended, the top bar had not seen the opponent done, and the
                    // opponent now has 0 spins. This reply schedules one more poll, because
                    // m_bIsOppoEnding is still false, and then enters the branch below. The next
                    // reply has all four conditions true, so it schedules nothing.
                    m_UpdateGameDataCoroutine = StartCoroutine(UpdateGameData(_fInterval));
                }

                // This branch runs at most once per round: it sets m_bIsOppoEnding, so the next
                // status reply fails this check. Clearing m_bIsReqBattleResult lets
                // ReqNowBattleResult send again even if an earlier result request already went
                // out.
                if (m_bIsMyEnding == true &&
                    m_bIsOppoEnding == false &&
                    _bHasOpponent == true &&
                    _bIsOppoDoneSpin == true)
                {
                    m_bIsOppoEnding = true;
                    m_bIsReqBattleResult = false;
                    // The result window is closed before a fresh result is requested, so the
                    // result that opens next includes the opponent's final numbers.
                    ShowLoadingCircle(true, false, string.Empty);
                    PKTourWindowHandler.Instance.CloseMsg("BattleResult");
                    ReqNowBattleResult();
                }
            }
        }
    }

    private IEnumerator DelayCloseLoading(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);
        ShowLoadingCircle(false, false, string.Empty);
    }

    /// <summary>
    /// Does nothing when the PK window handler is absent, for example outside the PK scenes.
    /// </summary>
    public void ShowLoadingCircle(bool bActive, bool bShowTips = false, string sTips = "")
    {
        if (PKTourWindowHandler.Instance != null)
        {
            PKTourWindowHandler.Instance.ShowLoadingCircle(bActive, bShowTips, sTips);
        }
    }

    public void ReqNowBattleResult()
    {
        // The single-flight guard: while a result request is outstanding, repeated triggers from
        // times-up, spin end, status polling and error retries collapse into one request. It is
        // cleared in ResetData, StartGame, the opponent-finish branch and the error retry.
        if (!m_bIsReqBattleResult)
        {
            // An empty battle ID leaves the flag clear, so a later call can still send once the ID
            // arrives.
            if (!string.IsNullOrEmpty(m_strBattleID))
            {
                ReqGetBattleResult(m_strBattleID);
                m_bIsReqBattleResult = true;
            }
        }
    }

    /// <summary>
    /// Public and without the guard. Calling it directly skips the single-flight flag that
    /// ReqNowBattleResult keeps.
    /// </summary>
    public void ReqGetBattleResult(string strBattleID)
    {
        JSON _json = new JSON();
        _json["battle_id"] = strBattleID;

        Send(CMD.PK_GET_BATTLE_RESULT, _json,
            CmdData.LEVEL.NOMRAL, ReqGetBattleResultCallback);
    }

    /// <summary>
    /// A transport failure returns with the guard still set, so later ReqNowBattleResult calls send
    /// nothing until one of the resets clears it. A server error goes through HandleErrorStatus,
    /// which retries "status not correct" replies.
    /// </summary>
    private void ReqGetBattleResultCallback(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
    {
        if (status != ArkClient.ResultStatus.OK || arkData == null)
        {
            Debug.LogError("伺服器回傳異常,處理一下錯誤訊息");
            return;
        }

        JSON _status = arkData.ToJSON("status");
        int _iErrorID = _status.ToInt("id");
        string _sErrorMsg = _status.ToString("msg");
        JSON _data = arkData.ToJSON("data");

        if (_iErrorID != 0 || _data == null)
        {
            HandleErrorStatus(_iErrorID, string.Empty);
            return;
        }

        ShowResult(_data);
    }

    #region Get Free Pass Reward

    /// <summary>
    /// Public so other code can see whether a free-pass claim is in flight.
    /// </summary>
    public bool isGetFreePassReward = false;

    public void ReqGetFreePassReward()
    {
        // The in-flight flag stops overlapping claims and is cleared only in the success path of
        // the callback. A transport failure or a missing data object leaves it set, which blocks
        // later calls.
        if (LoadSceneManager.Instance.NowState == SceneState.Loading || isGetFreePassReward)
        {
            return;
        }
        // Cancelling the scheduled claim first means a manual call replaces the timed one instead
        // of running beside it.
        CancelInvoke("ReqGetFreePassReward");
        isGetFreePassReward = true;
        JSON _json = new JSON();
        Send(CMD.GET_PK_FREEPASS_REWARD,
                    _json,
                    CmdData.LEVEL.IGNORE_BUT_RETRY,
                    ReqGetFreePassRewardCallBack);
    }

    /// <summary>
    /// The next claim is scheduled by name through Invoke. The in-flight flag in
    /// ReqGetFreePassReward still applies when it fires.
    /// </summary>
    void DelayToGetFreePassReward(float fDelay)
    {
        Invoke("ReqGetFreePassReward", fDelay);
    }

    private void ReqGetFreePassRewardCallBack(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
    {
        if (status != ArkClient.ResultStatus.OK || arkData == null)
        {
            Debug.LogError("ReqGetFreePassRewardCallBack 伺服器回傳異常,處理一下錯誤訊息");
            return;
        }

        JSON _status = arkData.ToJSON("status");
        int _iErrorID = _status.ToInt("id");
        string _sErrorMsg = _status.ToString("msg");
        JSON _dataJson = arkData.ToJSON("data");

        if (_dataJson == null)
        {
            Debug.LogError("ReqGetFreePassRewardCallBack 伺服器回傳異常,處理一下錯誤訊息 dataJson == null");
            return;
        }

        // A reward takes priority over the run-out notice. In lobbies the popup shows only for VIP
        // level 1 or lower; in a machine it goes through the HUD queue instead.
        if (_dataJson.fields.ContainsKey("pkpass_reward") &&
            _dataJson.ToInt("pkpass_reward") > 0)
        {
            // Rewards arriving during the loading scene are dropped without a popup. The next
            // scheduled claim still happens.
            if (LoadSceneManager.Instance.NowState != SceneState.Loading)
            {
                if (DragonCtrl.State == DragonCtrl.DragonState.LOBBY ||
                    DragonCtrl.State == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY ||
                    DragonCtrl.State == DragonCtrl.DragonState.RICH_LOBBY ||
                    DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER_LOBBY ||
                    DragonCtrl.State == DragonCtrl.DragonState.CENTER_LOBBY ||
                    DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER_PK_TOURNAMENT_LOBBY)
                {
                    //VIP 一級以上不開跳窗改用PK大廳看板
                    if (UserData.Instance.m_iVIPLv <= 1)
                    {
                        RewardInfoData infoData = new RewardInfoData();
                        infoData.m_AwardType = RewardInfoData.RewardType.PK_FREEPASS_REWARD;
                        infoData.m_JSON = _dataJson;
                        StartCoroutine(WaitToShow(infoData));
                    }
                }
                else if (DragonCtrl.State == DragonCtrl.DragonState.MACHINE)
                {
                    if (HUDManager.Instance != null)
                    {
                        // Inside a machine the reward goes into the HUD queue at high priority
                        // instead of waiting for an idle lobby.
                        HUDManager.HUDMsgInfo _MsgInfoData = new HUDManager.HUDMsgInfo(HUDManager.HUD_MSG_GOBJ_NAME.PK_TOUR_FREEPASS, _dataJson,
                            HUDManager.HUD_MSG_PRIORITY_SEQUENCE.HIGH, true);
                        HUDManager.Instance.AddHUDMsg(_MsgInfoData);
                    }
                }
            }
        }
        else if (_dataJson.fields.ContainsKey("free_pass_run_out") &&
            _dataJson.ToBoolean("free_pass_run_out"))
        {
            if (DragonCtrl.State == DragonCtrl.DragonState.LOBBY ||
                DragonCtrl.State == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY ||
                DragonCtrl.State == DragonCtrl.DragonState.RICH_LOBBY ||
                DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER_LOBBY ||
                DragonCtrl.State == DragonCtrl.DragonState.CENTER_LOBBY ||
                DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER_PK_TOURNAMENT_LOBBY)
            {
                // The run-out notice is shown only once per account. The flag is set when
                // ShowPKFreePass or ShowFHPKFreePass displays it.
                if (Local.GetString(SaveType.PK_FREE_PASS_RUN_OUT_SHOW + UserData.Instance.m_sArkID) != "TRUE")
                {
                    StartCoroutine(WaitToShow(null));
                }
            }
        }

        // A non-negative next_take_left_time schedules the next claim. A missing or negative value
        // stops the automatic claims.
        if (_dataJson.fields.ContainsKey("next_take_left_time") &&
            _dataJson.ToFloat("next_take_left_time") >= 0)
        {
            // Example: a value of 3600 claims again in 3600 s. A value of -1, or no key at all,
            // schedules nothing more.
            DelayToGetFreePassReward(_dataJson.ToFloat("next_take_left_time"));
        }

        isGetFreePassReward = false;

        // Fired after every reply that carries data, whether or not a popup was shown. Being
        // static, the event keeps its subscribers alive across scene loads until they remove
        // themselves.
        if (s_GetPKFreePassRewardCallback != null)
        {
            s_GetPKFreePassRewardCallback();
        }
    }

    public static event System.Action s_GetPKFreePassRewardCallback;

    /// <summary>
    /// The coroutine polls every frame until the current lobby is idle and no other popup is
    /// showing. It gives up without showing anything once the player is in a game, in a machine or
    /// back at login.
    /// </summary>
    IEnumerator WaitToShow(RewardInfoData _InfoData)
    {
        // One WaitForEndOfFrame object is reused for every pass of the loop.
        var _Wait = new WaitForEndOfFrame();

        while (true)
        {
            if (DragonCtrl.State == DragonCtrl.DragonState.LOBBY &&
                LobbyHost.MonoRef != null &&
                LobbyHost.MonoRef.GetLobbyState() == LobbyHost.LobbyState.IDLE
                && PopUpMessageCtrl.IsNowShowMessage() == false)
            {//在電子大廳直接開啟
                ShowPKFreePass(_InfoData);
                yield break;
            }
            else if (DragonCtrl.State == DragonCtrl.DragonState.RICH_LOBBY &&
                    RichLobbyHost.MonoRef != null &&
                    RichLobbyHost.MonoRef.GetLobbyState() == RichLobbyHost.LobbyState.IDLE
                    && PopUpMessageCtrl.IsNowShowMessage() == false)
            {
                ShowPKFreePass(_InfoData);
                yield break;
            }
            else if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER_LOBBY
                    && PopUpMessageCtrl.IsNowShowMessage() == false)
            {
                ShowPKFreePass(_InfoData);
                yield break;
            }
            else if (DragonCtrl.State == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY
                    && PopUpMessageCtrl.IsNowShowMessage() == false)
            {
                ShowPKFreePass(_InfoData);
                yield break;
            }
            else if (DragonCtrl.State == DragonCtrl.DragonState.CENTER_LOBBY
                    && PopUpMessageCtrl.IsNowShowMessage() == false)
            {
                ShowPKFreePass(_InfoData);
                yield break;
            }
            else if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER_PK_TOURNAMENT_LOBBY
                    && PopUpMessageCtrl.IsNowShowMessage() == false)
            {
                ShowFHPKFreePass(_InfoData);
                yield break;
            }
            else if (DragonCtrl.State == DragonCtrl.DragonState.NONE ||
                DragonCtrl.State == DragonCtrl.DragonState.LOGIN ||
                DragonCtrl.State == DragonCtrl.DragonState.MULTI_PLAYER_GAME ||
                DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER ||
                DragonCtrl.State == DragonCtrl.DragonState.MACHINE)
            {
                yield break;
            }

            yield return _Wait;
        }
    }

    /// <summary>
    /// A null info means the run-out notice. The per-account flag is written before the popup
    /// opens, so the notice does not repeat even if the popup is dismissed at once.
    /// </summary>
    private void ShowPKFreePass(RewardInfoData _InfoData)
    {
        if (_InfoData != null)
        {
            PopUpMessageCtrl.ShowRewardPopUpMessage(PopUpMessageCtrl.RewardMessageType.PK_FREEPASS_REWARD_MESSAGE,
            _InfoData, true);
        }
        else
        {
            Local.SetString(SaveType.PK_FREE_PASS_RUN_OUT_SHOW + UserData.Instance.m_sArkID, "TRUE");
            PopUpMessageCtrl.ShowRewardPopUpMessage(PopUpMessageCtrl.RewardMessageType.PK_FREEPASS_RUNOUT_MESSAGE,
            null, true);
        }
    }

    /// <summary>
    /// Same as ShowPKFreePass but with the fish-hunter message types; it writes the same
    /// per-account flag, so the run-out notice shows in only one of the two lobbies.
    /// </summary>
    private void ShowFHPKFreePass(RewardInfoData _InfoData)
    {
        if (_InfoData != null)
        {
            PopUpMessageCtrl.ShowRewardPopUpMessage(PopUpMessageCtrl.RewardMessageType.FHPK_FREEPASS_REWARD_MESSAGE,
            _InfoData, true);
        }
        else
        {
            Local.SetString(SaveType.PK_FREE_PASS_RUN_OUT_SHOW + UserData.Instance.m_sArkID, "TRUE");
            PopUpMessageCtrl.ShowRewardPopUpMessage(PopUpMessageCtrl.RewardMessageType.FHPK_FREEPASS_RUNOUT_MESSAGE,
            null, true);
        }
    }

    #endregion Get Free Pass Reward

    /// <summary>
    /// When the top-bar timer runs out, input stops and the round is marked finished at once, but
    /// the result request waits 2 s.
    /// </summary>
    private void ReceiveTimesUp()
    {
        // 更改為2s 後結息
        Invoke("ReqNowBattleResult", 2.0f);
        // Input is turned off right away, and SetFinishRound runs before the delayed result
        // request fires.
        SetGameInputEnable(false);
        SetFinishRound();
    }

    /// <summary>
    /// Reads the machine's start data. Example: begin time 0, 40 s left and 0 spins finishes the
    /// round at once. Begin time 0 with 40 s and 10 spins only refreshes the spin count. A nonzero
    /// begin time only sets the bet.
    /// </summary>
    public void CheckStartGameData(int iCode, JSON dataJson)
    {
        if (iCode != (int)ErrorCode.SUCCESSS || dataJson == null)
        {
            HandleErrorStatus(iCode, string.Empty);
            return;
        }

        if (dataJson.fields.ContainsKey("pk_data"))
        {
            JSON _pk_data = dataJson.ToJSON("pk_data");
            int _iLineBetValue = _pk_data.ToInt("pk_battle_line_bet_value");
            // Goes through the static Instance, which is this object while it is alive.
            Instance.SetBattleBet(_iLineBetValue);

            int _iBeginLeftTime = _pk_data.ToInt("pk_battle_begin_left_time");
            if (_iBeginLeftTime == 0)
            {
                int _iPlayerLeftTime = _pk_data.ToInt("pk_player_left_time");
                int _iPlayerLeftSpin = _pk_data.ToInt("pk_player_left_spin");
                // When entering a machine that has no time or spins left, the client goes straight
                // to the finished state, the same way it does when time runs out.
                if (_iPlayerLeftTime == 0 || _iPlayerLeftSpin <= 0)
                {
                    Invoke("ReqNowBattleResult", 2.0f);
                    SetGameInputEnable(false);
                    SetFinishRound();
                }
                else if (m_ContestTopBarCtrl != null)
                {
                    m_ContestTopBarCtrl.ForceUpdateSpinTimes();
                }
            }

            Debug.LogError("[pk競賽館製作期log]pk_data = iLineBetValue" + _iLineBetValue);
        }
    }

    /// <summary>
    /// MachineHost is tried first. With neither host present, the call does nothing.
    /// </summary>
    public void SetGameInputEnable(bool bEnable)
    {
        if (MachineHost.MonoRef != null)
        {
            MachineHost.MonoRef.SetGameInputEnable(bEnable);
        }
        else if (MachineHostEx.isMachineHostEx)
        {
            // On this host the spin button event takes the inverse flag, so true here disables the
            // button.
            if (SlotGDK.Instance.Event_ActiveSpinBtn != null)
            {
                SlotGDK.Instance.Event_ActiveSpinBtn(!bEnable);
            }
        }
    }

    public void GetPkProductList()
    {
        // The listener is added after the request is made and removed when the reply arrives,
        // whatever its result.
        BuyCtrl.Instance.GetTicketProductList();
        BuyCtrl.s_ProductListCallback += GetPkProductListCallback;
        // The loading circle stays up until the reply arrives. Paths that return early leave it
        // shown.
        ShowLoadingCircle(true);
    }

    /// <summary>
    /// The listener removes itself before anything else, so each request handles exactly one reply
    /// even on failure.
    /// </summary>
    private void GetPkProductListCallback(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
    {
        BuyCtrl.s_ProductListCallback -= GetPkProductListCallback;
        if (status != ArkClient.ResultStatus.OK || arkData == null)
        {
            Debug.LogError("伺服器回傳異常,處理一下錯誤訊息");
            return;
        }

        JSON _status = arkData.ToJSON("status");
        int _iErrorID = _status.ToInt("id");
        string _sErrorMsg = _status.ToString("msg");
        JSON _data = arkData.ToJSON("data");
        if (_iErrorID != 0 || _data == null)
        {
            Debug.LogError("伺服器回傳iErrorID:" + _iErrorID.ToString() + "," + _sErrorMsg);
            HandleErrorStatus(_iErrorID, _sErrorMsg);
            return;
        }

        JSON _products = _data.ToJSON("products");
        // An empty or missing product list opens no purchase window, but the loading circle is
        // still hidden.
        if (_products != null && _products.fields.Count > 0)
        {
            // Fish-hunter PK lobby purchases update that controller's ticket count; all others use
            // this controller's UpdateTicketAmount.
            if (DragonCtrl.MachineState == DragonCtrl.DragonState.FISH_HUNTER_PK_TOURNAMENT_LOBBY
                && FHPKTourCtrl.Instance != null)
            {
                //購買體驗券 方式調整
                PopUpMessageCtrl.ShowBuyTicketMessage(
                PopUpMessageCtrl.ToolPanelType.BUY_TICKET_MESSAGE_FHPK,
                _data,
                FHPKTourCtrl.Instance.UpdateTicketAmount,
                true
                );
            }
            else
            {
                //購買體驗券 方式調整
                PopUpMessageCtrl.ShowBuyTicketMessage(
                PopUpMessageCtrl.ToolPanelType.BUY_TICKET_MESSAGE,
                _data,
                UpdateTicketAmount,
                true
                );
            }
        }

        ShowLoadingCircle(false);
    }

    /// <summary>
    /// Requires the top bar set by StartGame.
    /// </summary>
    public void UpdateTopbarScore()
    {
        m_ContestTopBarCtrl.ForceUpdateWinNumberEvent();
    }

    /// <summary>
    /// Starts both notification polls. After their first replies, each reschedules itself by its
    /// own update_frequency.
    /// </summary>
    public void ShowPopUpTest()
    {
        ReqGetPkWinnerList();
        ReqGetPkBattleList();
    }

    /// <summary>
    /// Cancels only the scheduled calls. A reply already in flight still reschedules its poll when
    /// it arrives.
    /// </summary>
    public void StopAllNotify()
    {
        CancelInvoke("ReqGetPkWinnerList");
        CancelInvoke("ReqGetPkBattleList");
    }

    //==============================
    // 檢查得獎者的req
    //==============================
    public void ReqGetPkWinnerList()
    {
        // Sends an empty request at IGNORE_BUT_RETRY level. The reply both carries the winners and
        // sets when to ask again.
        JSON _json = new JSON();
        Send(CMD.GET_PK_WINNER_LIST, _json,
            CmdData.LEVEL.IGNORE_BUT_RETRY, ReqGetPkWinnerListCallback);
    }

    /// <summary>
    /// A reschedule happens only for update_frequency above 0. A failed or erroneous reply returns
    /// before that, so it also ends the winner poll until something calls it again.
    /// </summary>
    private void ReqGetPkWinnerListCallback(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
    {
        if (status != ArkClient.ResultStatus.OK || arkData == null)
        {
            Debug.LogError("伺服器回傳異常,處理一下錯誤訊息");
            return;
        }

        JSON _status = arkData.ToJSON("status");
        int _iErrorID = _status.ToInt("id");
        string _sErrorMsg = _status.ToString("msg");
        JSON _data = arkData.ToJSON("data");

        if (_iErrorID != 0 || _data == null)
        {
            Debug.LogError("伺服器回傳異常,跳錯誤返回大廳");
            return;
        }

        float _fInterval = _data.ToFloat("update_frequency");
        if (_fInterval > 0)
        {
            CancelInvoke("ReqGetPkWinnerList");
            Invoke("ReqGetPkWinnerList", _fInterval);
        }
        

        //=============================================
        // 檢查有沒有廣播過的內容
        List<string> _alreadyShowList = m_PopUpCtrl.GetAlreadyShowWinnerList();
        List<string> _newWinnerList = new List<string>();

        JSON[] _winnerList = _data.ToArray<JSON>("winner_list");

        bool _isNewList = false;

        // On the first reply after start (m_isWinnerNotifySave false), every entry is only
        // recorded, not shown, so old winners do not pop up. After that, only battle IDs missing
        // from the saved list are announced.
        for (int i = 0; i < _winnerList.Length; i++)
        {
            JSON _info = _winnerList[i];

            string _battleID = _info.ToString("battle_id");

            if (m_isWinnerNotifySave)
            {
                // Entries with an empty battle ID never pop up, but they are still added to the
                // new list below.
                if (_battleID != string.Empty && !_alreadyShowList.Contains(_battleID))
                {
                _isNewList = true;

                    string _pkType = _info.ToString("battle_type");
                    // "fish" battles use the fish-hunter winner popup. Any other type uses the
                    // slots one.
                    if (_pkType == "fish")
                    {
                        m_PopUpCtrl.ShowPopUp(HUDManager.HUD_MSG_GOBJ_NAME.FH_PK_TOUR_WINNER, _info);
                    }
                    else
                    {
                        m_PopUpCtrl.ShowPopUp(HUDManager.HUD_MSG_GOBJ_NAME.PK_TOUR_WINNER, _info);
                    }
                }
            }
            else
            {
                _isNewList = true;
            }

            // Every ID from this reply is added, old or new, so the saved list mirrors the
            // server's latest list rather than growing.
            _newWinnerList.Add(_battleID);            
        }

        //======================
        //限制數量         
        if (_newWinnerList.Count > WINNER_LIST_NOTIFY_UPPER_LIMIT)
        {
            // Number of oldest entries to drop.
            int _iMaxCount = _newWinnerList.Count - WINNER_LIST_NOTIFY_UPPER_LIMIT;
            // Example: 8 IDs drop the first 3 and keep the last 5.
            _newWinnerList.RemoveRange(0, _iMaxCount);
        }

        // When nothing was new, the saved list is kept unchanged.
        if(_isNewList)
        {
            m_PopUpCtrl.SetAlreadyShowWinnerList(_newWinnerList); //紀錄已經出現過的列表
            m_isWinnerNotifySave = true;
        }
    }

    /// <summary>
    /// Same pattern as the winner poll, but for this user's own battles and their status changes.
    /// </summary>
    public void ReqGetPkBattleList()
    {
        JSON _json = new JSON();
        Send(CMD.GET_USER_PK_BATTLE_LIST, _json,
            CmdData.LEVEL.IGNORE_BUT_RETRY, ReqGetPkBattleListCallback);
    }

    /// <summary>
    /// Like the winner poll, it reschedules only for a positive update_frequency, and errors end
    /// the chain.
    /// </summary>
    private void ReqGetPkBattleListCallback(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
    {
        if (status != ArkClient.ResultStatus.OK || arkData == null)
        {
            Debug.LogError("伺服器回傳異常,處理一下錯誤訊息");
            return;
        }

        JSON _status = arkData.ToJSON("status");
        int _iErrorID = _status.ToInt("id");
        string _sErrorMsg = _status.ToString("msg");
        JSON _data = arkData.ToJSON("data");

        if (_iErrorID != 0 || _data == null)
        {
            Debug.LogError("伺服器回傳異常,跳錯誤返回大廳");
            return;
        }

        float _fInterval = _data.ToFloat("update_frequency");
        if (_fInterval > 0)
        {
            CancelInvoke("ReqGetPkBattleList");
            Invoke("ReqGetPkBattleList", _fInterval);
        }
        

        //=============================================
        //檢查有沒有廣播過的內容
        Dictionary<string, int> _alreadyShowList = m_PopUpCtrl.GetAlreadyShowFinishList();
        Dictionary<string, int> _newBattleList = new Dictionary<string, int>();

        JSON[] _winnerList = _data.ToArray<JSON>("user_battle_list");

        bool _isNewList = false;
        bool _hasPopupOnce = false;

        for (int i = 0; i < _winnerList.Length; i++)
        {
            JSON _info = _winnerList[i];
            string _battleID = _info.ToString("battle_id");
            int _iStatus = _info.ToInt("status");

            // A battle ID not yet saved counts as new but never pops up; only a status change on a
            // saved ID can show a popup.
            if (_battleID != null)
            {
                if (_alreadyShowList.ContainsKey(_battleID))
                {
                    int _iOldStatus = _alreadyShowList[_battleID];
                    if (_iOldStatus != _iStatus)
                    {
                        _isNewList = true;
                        // A status change to calculation finished or retry down shows at most one
                        // popup per reply. It is skipped when the player is already in the lobby
                        // of that battle type.
                        if (_iStatus == (int)PKBattleStatus.CalculationFinished ||
                            _iStatus == (int)PKBattleStatus.RetryDown)
                        {//結算完成和降級重試的只顯示一次 
                            if (!_hasPopupOnce)
                            {
                                string _pkType = _info.ToString("battle_type");
                                if (_pkType == "fish" &&
                                    DragonCtrl.State != DragonCtrl.DragonState.FISH_HUNTER_PK_TOURNAMENT_LOBBY)
                                {
                                    m_PopUpCtrl.ShowPopUp(HUDManager.HUD_MSG_GOBJ_NAME.FH_PK_TOUR_FINISH, new JSON());
                                }
                                else if (_pkType == "slots" &&
                                    DragonCtrl.State != DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY)
                                {
                                    m_PopUpCtrl.ShowPopUp(HUDManager.HUD_MSG_GOBJ_NAME.PK_TOUR_FINISH, new JSON());
                                }
                                // Set even when the lobby check suppressed the popup, so later
                                // changes in the same reply stay silent.
                                _hasPopupOnce = true;
                            }
                        }
                    }
                }
                else
                {
                    _isNewList = true;
                }

                // The check is "<=", so up to 6 entries (limit 5 plus one) can be recorded. Only
                // Initialized and Finished statuses are stored. The catch drops duplicate battle
                // IDs from the server list.
                if (_newBattleList.Count <= WINNER_LIST_NOTIFY_UPPER_LIMIT)  //限制數量
                {

                    try
                    {
                        if (_iStatus == ((int)PKBattleStatus.Initialized) ||
                        _iStatus == ((int)PKBattleStatus.Finished))
                        {
                            _newBattleList.Add(_battleID, _iStatus);
                        }

                    }
                    catch
                    {
                        Debug.LogError("ArgumentException Dictionary Duplicate Key");
                    }
                }
            }
        }

        // The saved dictionary is replaced. Example: A saved as Initialized changes to
        // CalculationFinished, pops up and is not stored. On the next reply A is unknown again, so
        // it counts as new without a popup.
        if (_isNewList)
        {
            m_PopUpCtrl.SetAlreadyShowFinishList(_newBattleList); //紀錄已經出現過的列表
        }      
    }
    #region 客戶端強制結束遊戲
    //===========================
    // 強制結束一場無法繼續的對戰
    public void ReqCalledFinishGame()
    {
        // Asks the server to end the current battle by m_strBattleID, with the loading circle
        // shown. The reply sets m_bIsEndRightNow and checks status at once.
        ShowLoadingCircle(true, false, string.Empty);
        JSON _json = new JSON();
        _json["battle_id"] = m_strBattleID;
        Send(CMD.PK_FINISH_BATTLE, _json, CmdData.LEVEL.IGNORE_BUT_RETRY, ReqCalledFinishGameCallback);
    }

    /// <summary>
    /// Failures only log, leaving the loading circle up and the battle running on the client.
    /// </summary>
    private void ReqCalledFinishGameCallback(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
    {
        if (status != ArkClient.ResultStatus.OK || arkData == null)
        {
            Debug.LogError("伺服器回傳異常,處理一下錯誤訊息");
            return;
        }

        JSON _status = arkData.ToJSON("status");
        int _iErrorID = _status.ToInt("id");
        string _sErrorMsg = _status.ToString("msg");
        JSON _data = arkData.ToJSON("data");

        if (_iErrorID != 0 || _data == null)
        {
            Debug.LogError("伺服器回傳異常,跳錯誤返回大廳");
            return;
        }

        //======================
        //成功強制結束
        m_bIsEndRightNow = true;
        // With the end-now flag set, the result window opens on its first check without waiting
        // for animations.
        CheckStatusAtOnce();
    }

    /// <summary>
    /// Stops the scheduled poll before asking for both the result and a fresh status. Otherwise two
    /// poll chains could run at the same time.
    /// </summary>
    private void CheckStatusAtOnce()
    {
        if (m_UpdateGameDataCoroutine != null)
        {
            StopCoroutine(m_UpdateGameDataCoroutine);
        }

        SetFinishRound();
        ReqNowBattleResult();
        // The status reply may start a new poll chain if both sides are not yet done, so this is
        // the only chain running.
        ReqGetBattleStatus(m_strBattleID);
    }

    #endregion

    /// <summary>
    /// A resumed round already exists on the server, so it must not send PK_JOIN_ROUND again.
    /// </summary>
    public bool NeedJoinRound()
    {
        // Every other state, including END, returns true.
        if (m_EnterGameState == EnterGameState.RESUME_ROUND)
        {
            return false;
        }

        return true;
    }

    #region Handle Error Status

    /// <summary>
    /// Routes a server or client error code to the matching window or retry. Codes not listed fall
    /// through to a generic error popup.
    /// </summary>
    public void HandleErrorStatus(int iCode, string sErrorMsg = "")
    {
        string displayMessage = string.Empty;

        // Server codes are handled only outside the loading scene. A zero code with a message
        // sends the player back to the PK lobby with that text.
        if (iCode != (int)ErrorCode.SUCCESSS &&
            LoadSceneManager.Instance.NowState != SceneState.Loading)
        {
            if (iCode == (int)ErrorCode.PK_BATTLE_MAX_COUNT)
            {
                PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE,
                    MultLang.GetText(Txt.PK_STATUS_CODE_ERR_MAX_BATTLE_COUNT),
                    null);
                // The ticket-pay window closes after a 0.5 s delay, and any running tutorial is
                // closed as well.
                PKTourWindowHandler.Instance.CloseMsg("TicketPay", 0.5f);
                if (PKTutorialCtrl.Instance != null)
                {
                    PKTutorialCtrl.Instance.CloseAllTutorial();
                }
            }
            else if (iCode == (int)ErrorCode.PK_CLIENT_UPDATE)
            {
                // Opens the update message with the app-update status instead of an error popup.
                JSON _dataJson = new JSON();
                _dataJson["status"] = PKTourUpdateMsg.Status.AppUpdate;
                PKTourWindowHandler.Instance.OpenMsg("UpdateMsg", _dataJson);
            }
            else if (iCode == (int)ErrorCode.FREE_PASS_TICKET_ERROR)
            {
                displayMessage = MultLang.GetText(Txt.FREE_PASS_TICKET_ERROR);
                PKTourWindowHandler.Instance.ShowErrorMessageAndBackToPKLobby(displayMessage);
            }
            else if (iCode == (int)ErrorCode.PK_BATTLE_NO_TICKET)
            {
                // No ticket opens the ticket product list, so the player can buy one instead of
                // seeing an error.
                Instance.GetPkProductList();
            }
            else if (iCode == (int)ErrorCode.BATTLE_ROUND_HAS_ENDED)
            {
                // The round ended on the server while this client still thought it was playing.
                // The client ends the round locally and asks for the result. Outside a machine,
                // only the lobby list is refreshed.
                if (IsFinishRound == false && LoadSceneManager.Instance.NowState == SceneState.Machine)//遊戲進行中
                {
                    // Lets WaitGameFinShowResult show the result without waiting for animations.
                    m_bIsSpinReturnFinish = true;
                    ReqNowBattleResult();
                    ShowLoadingCircle(true, false, string.Empty);
                    SetGameInputEnable(false);
                    SetFinishRound();
                }
                else if (PKTourLobby.Instance != null) //在大廳 或遊戲結束等回傳
                {
                    PKTourLobby.Instance.ReloadUserBattleList();
                }
            }
            else
            {
                if (iCode == (int)ErrorCode.PK_BATTLE_THE_STATUS_NOT_CORRECT)
                {
                    if (DragonCtrl.State == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY)
                    {
                        displayMessage = MultLang.GetText(Txt.PK_STATUS_CODE_ERR_GAME_STATUS_ERR);
                        if (string.IsNullOrEmpty(displayMessage))
                        {
                            displayMessage = "Operation error. Please try again.";
                        }
                        PKTourWindowHandler.Instance.ShowErrorMessageNoBtn(displayMessage);
                    }
                    else
                    {
                        Debug.LogError("還沒結束，要再等一下再問，可能有誤差時間");
                        // Each "status not correct" reply schedules one more result request one
                        // second later, so the client waits about m_iWaitResultErrorMaxCnt (20)
                        // seconds before sending the player back to the PK lobby. The counter is
                        // reset only in ResetData.
                        if (m_iWaitResultErrorCnt >= m_iWaitResultErrorMaxCnt)
                        {
                            // Example: with the counter at 19, one more retry is scheduled and the
                            // counter becomes 20. The next error sends the player back to the
                            // lobby.
                            displayMessage = MultLang.GetText(Txt.PK_STATUS_CODE_ERR_PK_GET_RESULT_STATUS_ERR);
                            if (string.IsNullOrEmpty(displayMessage))
                            {
                                displayMessage = "Back to the lobby and wait for the game result.";
                            }
                            PKTourWindowHandler.Instance.ShowErrorMessageAndBackToPKLobby(displayMessage);
                        }
                        else
                        {
                            // The guard flag must be cleared first, otherwise the delayed
                            // ReqNowBattleResult would return without sending anything.
                            m_bIsReqBattleResult = false;
                            Invoke("ReqNowBattleResult", 1.0f);
                            m_iWaitResultErrorCnt++;
                        }
                    }
                }
                else if (iCode == (int)ErrorCode.PK_BATTLE_NOT_BEGIN)
                {
                    displayMessage = MultLang.GetText(Txt.PK_STATUS_CODE_ERR_GAME_STATUS_ERR);
                    if (string.IsNullOrEmpty(displayMessage))
                    {
                        displayMessage = "Operation error. Please try again.";
                    }
                    if (DragonCtrl.State == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY)
                    {
                        PKTourWindowHandler.Instance.ShowErrorMessageNoBtn(displayMessage);
                    }
                    else
                    {
                        PKTourWindowHandler.Instance.ShowErrorMessageAndBackToPKLobby(displayMessage);
                    }
                }
                else if (iCode == (int)ErrorCode.GAME_INITIALD_NOT_DONE)
                {
                    Debug.LogError("PK BATTLE NOT BEGIN : " + iCode.ToString());
                }
                else
                {
                    // Any other code shows the generic client-protect popup carrying that code.
                    ErrorInfo info = new ErrorInfo(ErrorType.CLIENT_PROTECT, iCode);
                    PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE, info, true);
                    Debug.LogError("PK Unknow Error : " + iCode.ToString());
                }
            }
        }
        else if (!string.IsNullOrEmpty(sErrorMsg) &&
                PKTourWindowHandler.Instance != null)
        {
            displayMessage = sErrorMsg;
            PKTourWindowHandler.Instance.ShowErrorMessageAndBackToPKLobby(displayMessage);
        }
        else
        {
            ErrorInfo info = new ErrorInfo(ErrorType.CLIENT_PROTECT, iCode);
            PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE, info, true);
            Debug.LogError("2 PK Unknow Error : " + iCode.ToString());
        }
    }

    #endregion

    #region Loading TIP

    /// <summary>
    /// Clears and refills the same list object, so a list obtained earlier from GetLoadingTipList
    /// sees the new tips.
    /// </summary>
    public void SetLoadingTipList(string[] tipAry)
    {
        m_LoadingTipFromServerList.Clear();
        for (int i = 0; i < tipAry.Length; i++)
        {
            m_LoadingTipFromServerList.Add(tipAry[i]);
        }
    }

    /// <summary>
    /// Returns the live list, not a copy, so callers see later changes and can alter it.
    /// </summary>
    public List<string> GetLoadingTipList()
    {
        return m_LoadingTipFromServerList;
    }

    #endregion

    #region 購買 體驗券 調整

    /// <summary>
    /// The amount is cast to int. The lobby count changes only inside the PK lobby, while the
    /// window handler is updated every time, so it must exist.
    /// </summary>
    public void UpdateTicketAmount(double dAmount)
    {
        if (DragonCtrl.State == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY &&
            PKTourLobby.Instance != null)
        {
            PKTourLobby.Instance.SetLobbyTicketNum((int)dAmount);
        }
        PKTourWindowHandler.Instance.UpdateTicketNum((int)dAmount);
    }

    /// <summary>
    /// Only stored and returned here; nothing in this class reads it.
    /// </summary>
    public void SetLobbyToPKLobbyTag(bool isLobbyToPKLobby)
    {
        m_bIsLobbyToPKLobby = isLobbyToPKLobby;
    }

    public bool GetLobbyToPKLobbyTag()
    {
        return m_bIsLobbyToPKLobby;
    }

    #endregion
}
}
