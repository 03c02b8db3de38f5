/*
 * Runs the client side of a fish PK match. It sends join, next-round, retry, play-again, prize and
 * result requests to the server, enters the game scene, polls until the battle starts and until
 * the opponent's result arrives, and turns server error codes into popups or scene changes. Each
 * entry method (JoinGame, NextRound, RetryRound, RetryDownRound, PlayAgainRound) records an
 * EnterGameState plus a room or battle id, and a first request returns game_id and game_name.
 * StartEnterGame then loads the game, and ReqJoinRound sends a join built from that stored state.
 * The join reply starts ReqGetBattleStatus polling until battle_begin_left_time is zero, and
 * FinishSearchingOpponent hands the battle id to s_JoinRoundCallBack. Most requests arm one shared
 * 20-second timeout, which a successful reply cancels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PKTournament
{
    public class FHPKTourCtrl : PKTourBase
    {
        public delegate void VoidStringCallBack(string sValue);
        /// <summary>
        /// Receives the battle id once the match is ready to play. EnterGame, a failed join reply,
        /// the resume branch of ReqJoinRound and FinishSearchingOpponent all set it to null, so it
        /// only fires if it is assigned after EnterGame has run.
        /// </summary>
        public static VoidStringCallBack s_JoinRoundCallBack;
        private static int WINNER_LIST_NOTIFY_UPPER_LIMIT = 5;    //通知更新的筆數上限
        private static int FINISH_LIST_NOTIFY_UPPER_LIMIT = 50;
        /// <summary>
        /// Set by OnSceneLoadFinish only when the fish lobby or the tournament center finishes
        /// loading, so it holds whichever of those two loaded last.
        /// </summary>
        public SceneState m_EntryState;
        /// <summary>
        /// Last scene to finish loading other than Loading. OnSceneLoadFinish reads it before
        /// overwriting it, to tell which screen led into the PK tournament scene.
        /// </summary>
        private SceneState m_prevSceneState;
        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so it is null before Awake and after destruction.
        /// </summary>
        public static FHPKTourCtrl Instance;
        /// <summary>
        /// Raised by ReqGetBattleResult and lowered by that request's reply or by any
        /// HandleErrorStatus call. ReqCalledFinishGame sends the same command without raising it.
        /// </summary>
        private bool m_bIsGettingBattleResult = false;        //加入戰局中要等結果回傳，等待中不能要求其他報名
        private int m_iNextAskTime;
        private string m_strRoomID;
        /// <summary>
        /// The battle that the next request acts on. Entry methods set it, ReqJoinRound clears it
        /// before sending for every state except a new game, and the join reply stores the server's
        /// battle_id here.
        /// </summary>
        private string m_strBattleID = null;
        private BattleType m_BattleType;
        /// <summary>
        /// Ticket cost of the pending entry. A value above zero makes the ask-join and retry
        /// replies play the ticket animation and wait 2 seconds. A value of 0 marks a free-pass
        /// entry. ResetData sets it to -1.
        /// </summary>
        private int m_iNeedTicket;
        private int m_iFreePass = 0;
        /// <summary>
        /// Decides which id key and ticket values ReqJoinRound puts in the join request.
        /// RESUME_ROUND also makes the join reply hand over the id without polling the battle
        /// status.
        /// </summary>
        private EnterGameState m_EnterGameState = EnterGameState.JOIN_NEW_GAME;
        /// <summary>
        /// Stored by ReqCalledFinishGame and written into the result JSON as main_player_position
        /// when ShowResult runs inside the game.
        /// </summary>
        private int m_iMainPlayerPosition;
        /// <summary>
        /// Set by SetFinishRound and cleared by EnterGame and ResetData. The 809 branch of
        /// HandleErrorStatus acts only while this flag is false.
        /// </summary>
        private bool m_bIsMyEnding = false;
        /// <summary>
        /// Lets ReqNowBattleResult send only once. The in-game 806 path clears it before scheduling
        /// the next try.
        /// </summary>
        private bool m_bIsReqBattleResult = false;
        private Coroutine m_UpdateBattleStatusCoroutine;
        private Coroutine m_UpdateBattleStatusTimeOutCoroutine;
        private Coroutine m_UpdateBattleResultCoroutine;
        /// <summary>
        /// ShowResult asks for the result again every 3 seconds while the opponent is not done, for
        /// at most 10 retries. Example: after the 10th retry the count is 10, the check 10 &lt; 10
        /// fails, polling stops and the count goes back to 0.
        /// </summary>
        private const int m_iMaxRetryUpdateResultCount = 10;
        private int m_iRetryUpdateResultCount = 0;
        private const float m_fRetryUpdateResultTime = 3f;
        private bool m_bIsRoundFinish = false;
        private AudioCtrlManager m_audioMgr;
        /// <summary>
        /// Counts in-game 806 replies. Each reply retries after 1 second until the count reaches
        /// 20, so the 21st 806 shows the back-to-lobby message and resets the count.
        /// </summary>
        private int m_iWaitResultErrorCnt;
        private const int m_iWaitResultErrorMaxCnt = 20;
        private bool m_bIsLobbyToPKLobby;
        /// <summary>
        /// Number of seconds WaitForResponse waits before reporting 899. It is also the length of
        /// the battle-status watchdog.
        /// </summary>
        private const float m_fWaitTimeOut = 20f;
        private Coroutine m_WaitingServerRespondCoroutine;
        private string m_strGameID = string.Empty;
        private string m_strGameName = string.Empty;
        /// <summary>
        /// Sent as begin_round both by the ask-join request and by the new-game join.
        /// </summary>
        private int m_iCurRound = 1;
        /// <summary>
        /// Tells the loading flow where the PK player is headed. OnSceneLoadFinish, EnterGame,
        /// BackToPKLobby and BackToLoginLobby set it.
        /// </summary>
        public LoadingStage PKStage = LoadingStage.None_PK;
        /// <summary>
        /// SetLoadingTipList refills this same list object and GetLoadingTipList returns it, so a
        /// caller holding it sees later replacements.
        /// </summary>
        List<string> m_LoadingTipFromServerList = new List<string>();   //Loading 時要秀出來的Tip
        /// <summary>
        /// Last track that PlayMusic actually started. StopMusic stops this one.
        /// </summary>
        PKTourDefine.BGM m_NowPlayMusicID;
        /// <summary>
        /// Coin transform passed to GetPrize. It is kept until the prize reply hands it to the
        /// lobby.
        /// </summary>
        Transform m_PrizeCoinTrans;

        public bool IsGettingBattleResult
        {
            get
            {
                return m_bIsGettingBattleResult;
            }
        }

        /// <summary>
        /// Private alias of m_bIsMyEnding, read by the 809 branch of HandleErrorStatus.
        /// </summary>
        bool IsFinishRound
        {
            get
            {
                return m_bIsMyEnding;
            }
        }

        #region unity method
        void Awake()
        {
            Instance = this;
        }

        void Start()
        {
            // Paired with the unsubscribe in OnDestroy, so scene-load notices stop reaching a
            // destroyed controller.
            LoadSceneManager.Instance.OnSceneloadFinishNotify += OnSceneLoadFinish;
        }

        void OnDestroy()
        {
            Instance = null;
            LoadSceneManager.Instance.OnSceneloadFinishNotify -= OnSceneLoadFinish;
        }
        #endregion

        /// <summary>
        /// Clears per-battle state before a new entry. CancelInvoke drops any 806 retry of
        /// ReqNowBattleResult still pending. It leaves m_iFreePass, m_EnterGameState, the retry
        /// count and running coroutines as they are.
        /// </summary>
        public void ResetData()
        {
            m_bIsMyEnding = false;
            m_bIsReqBattleResult = false;
            m_strRoomID = null;
            m_strGameID = string.Empty;
            m_strGameName = string.Empty;
            m_iCurRound = 1;
            m_strBattleID = null;
            m_BattleType = BattleType.FISH;
            m_iNeedTicket = -1;
            m_bIsRoundFinish = false;
            m_iWaitResultErrorCnt = 0;
            CancelInvoke("ReqNowBattleResult");
        }

        public string GetBattleID()
        {
            return m_strBattleID;
        }

        /// <summary>
        /// Caches the first non-null manager it finds: the lobby's in the PK lobby state, or the
        /// window handler's in the fish game state. While neither exists it returns null and looks
        /// again on the next call.
        /// </summary>
        public AudioCtrlManager GetAudioManager()
        {
            if (m_audioMgr != null)
            {
                return m_audioMgr;
            }

            if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER_PK_TOURNAMENT_LOBBY && FHPKTourLobby.Instance != null)
            {
                m_audioMgr = FHPKTourLobby.Instance.m_AudioMgr;
            }
            else if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER && FHPKTourWindowHandler.Instance != null)
            {
                m_audioMgr = FHPKTourWindowHandler.Instance.m_AudioMgr;
            }

            return m_audioMgr;
        }

        /// <summary>
        /// Does nothing while the global sound switch is off. StopSound calls the same PlaySound
        /// with false to stop the clip.
        /// </summary>
        public void PlaySound(PKTourDefine.SOUND soundID, bool isLoop = false)
        {
            if (!SoundCtrl.Instance.SoundSwitch)
                return;

            if (m_audioMgr == null)
            {
                m_audioMgr = GetAudioManager();
            }

            if (m_audioMgr != null)
            {
                m_audioMgr.PlaySound((int)soundID, true, isLoop);
            }
        }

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
        /// The track id is recorded only when a manager exists, so StopMusic never targets a track
        /// that did not start.
        /// </summary>
        public void PlayMusic(PKTourDefine.BGM bgmID)
        {
            if (!SoundCtrl.Instance.SoundSwitch)
                return;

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

        /// <summary>
        /// Does not check the sound switch, so music started before the switch was turned off can
        /// still be stopped.
        /// </summary>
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

        /// <summary>
        /// Runs for every finished scene load. Example: the fish game finishing while
        /// DragonCtrl.MachineState is the PK tournament lobby state sets Replay_PK. Any scene other
        /// than the PK tournament scene or that case sets None_PK.
        /// </summary>
        void OnSceneLoadFinish(SceneState sceneState)
        {
            if (sceneState == SceneState.FishHunterPKTournament)
            {
                PKStage = LoadingStage.GotoPKLobby;
            }
            else if (sceneState == SceneState.FishHunter && DragonCtrl.MachineState == DragonCtrl.DragonState.FISH_HUNTER_PK_TOURNAMENT_LOBBY)
            {
                PKStage = LoadingStage.Replay_PK;
            }
            else
            {
                PKStage = LoadingStage.None_PK;
            }

            if (sceneState == SceneState.FishHunterLobby)
            {
                m_EntryState = SceneState.FishHunterLobby;
            }
            else if (sceneState == SceneState.TournamentCenter)
            {
                m_EntryState = SceneState.TournamentCenter;
            }

            ///LOG
            if (sceneState == SceneState.FishHunterPKTournament)
            {
                // m_prevSceneState still holds the earlier scene at this point because it is
                // updated only at the end. This logs which screen, fish lobby or tournament
                // center, the player came from.
                if (m_prevSceneState == SceneState.FishHunterLobby)
                {
                    LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.TAP_PK_FISHHUNTER, string.Empty, string.Empty, false);
                }
                else if (m_prevSceneState == SceneState.TournamentCenter)
                {
                    LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.TAP_PK_TOURNAMENT_FISHHUNTER, string.Empty, string.Empty, false);
                }
            }

            // Loading is skipped so that the loading screen between two scenes never counts as the
            // previous scene.
            if (sceneState != SceneState.Loading)
            {
                m_prevSceneState = sceneState;
            }
        }

        /// <summary>
        /// 打開PK所要使用的Handler
        /// </summary>
        public void CreatePKWindowHandler()
        {
            Debug.LogError("CreatePKWindowHandler");
            // Instantiates the handler prefab under the MessageRoot-tagged object named
            // FishPK_ResultWindowRoot and gives it that root as m_MsgRoot. A missing prefab or
            // root only logs. ShowResult calls this when no handler exists.
            GameObject FHPKWindowHandlerGO = BundleCtrl.Instance.GetResObject("FHPKWindowHandler") as GameObject;
            if (FHPKWindowHandlerGO != null)
            {
                Transform pkWindowParent = null;
                // Scans the tagged objects and takes the first one with the matching name. Each
                // non-matching object is logged along the way.
                foreach (var go in GameObject.FindGameObjectsWithTag("MessageRoot"))
                {
                    if (go.name == "FishPK_ResultWindowRoot")
                    {
                        pkWindowParent = go.transform;
                        Debug.LogError("FishPK_ResultWindowRoot found");
                        break;
                    }

                    Debug.LogError(go.name + " is not FishPK_ResultWindowRoot!");
                }

                if (pkWindowParent != null)
                {
                    // Instantiation and setup errors are caught and logged, so they do not
                    // propagate into ShowResult.
                    try
                    {
                        GameObject newObj = UnityEngine.Object.Instantiate(FHPKWindowHandlerGO);
                        newObj.transform.parent = pkWindowParent;
                        newObj.transform.localPosition = Vector3.zero;
                        newObj.transform.localScale = Vector3.one;
                        newObj.GetComponent<FHPKTourWindowHandler>().m_MsgRoot = pkWindowParent;
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e);
                    }
                }
                else
                {
                    Debug.LogError("Message root is missing");
                }
            }
            else
            {
                Debug.LogError("FHPKWindowHandler cannot be loaded!");
            }
        }

        /// <summary>
        /// Restarts the single shared timer. A second request replaces the first one's timer, so
        /// only the latest send is timed.
        /// </summary>
        private void StartSendTimeOut()
        {
            StopTimeOut();
            m_WaitingServerRespondCoroutine = StartCoroutine(WaitForResponse());
        }

        /// <summary>
        /// send time out
        /// </summary>
        private void StopTimeOut()
        {
            if (m_WaitingServerRespondCoroutine != null)
            {
                StopCoroutine(m_WaitingServerRespondCoroutine);
            }
        }

        /// <summary>
        /// If no successful reply stops it within 20 seconds, reports code 899 with an empty
        /// message through HandleErrorStatus. A reply with a failed transport status returns before
        /// StopTimeOut, so it also ends in this report.
        /// </summary>
        private IEnumerator WaitForResponse()
        {
            yield return new WaitForSeconds(m_fWaitTimeOut);
            HandleErrorStatus(899, string.Empty);
        }

        /// <summary>
        /// Entry for a new match. It stores the room, round, ticket and free-pass values that
        /// ReqJoinRound later resends, shows the loading circle and asks to join. An empty room id
        /// only logs.
        /// </summary>
        public void JoinGame(BattleType battleType, string strRoomID, int iExtendRound, int iNeedTicket, int iFreePass = 0)
        {
            if (!string.IsNullOrEmpty(strRoomID))
            {
                ShowLoadingCircle(true);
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
        /// battle_type is sent as the literal fish whatever battleType is passed.
        /// </summary>
        void ReqAskJoinRound(BattleType battleType, string strRoomID, int iExtendRound, int iFreePass = 0)
        {
            JSON dataJSON = new JSON();
            dataJSON["room_id"] = strRoomID;
            dataJSON["begin_round"] = iExtendRound;
            dataJSON["use_free_pass"] = iFreePass;
            dataJSON["battle_type"] = "fish";

            Send(CMD.PK_ASK_JOIN_ROUND, dataJSON, CmdData.LEVEL.NOMRAL, ReqAskJoinRoundCallback);
            StartSendTimeOut();
        }

        /// <summary>
        /// 回報伺服器自己要加入
        /// </summary>
        void ReqAskJoinRoundCallback(string arkType, Ark.ArkClient.ResultStatus status, JSON arkData, string sn, Ark.ArkConnModule www, JSON extraLocalData)
        {
            // The reply supplies the game_id and game_name that StartEnterGame passes to
            // EnterGame.
            if (status != Ark.ArkClient.ResultStatus.SUCCESS || arkData == null)
            {
                Debug.LogError("伺服器回傳異常,處理一下錯誤訊息");
                return;
            }

            StopTimeOut();

            JSON statusJson = arkData.ToJSON("status");
            int iStatusCode = statusJson.ToInt("id");
            string sStatusMsg = statusJson.ToString("msg");

            JSON dataJson = arkData.ToJSON("data");
            // A non-zero status or missing data hides the loading circle and re-enables the ticket
            // buttons before HandleErrorStatus shows the error.
            if (iStatusCode != 0 || dataJson == null)
            {
                ShowLoadingCircle(false);
                if (FHPKTourWindowHandler.Instance != null)
                {
                    FHPKTourWindowHandler.Instance.ResetTicketCanPress();
                }
                HandleErrorStatus(iStatusCode, sStatusMsg);
                Debug.LogError("伺服器回傳異常,跳錯誤or返回大廳-" + sStatusMsg);
                return;
            }

            m_strGameID = dataJson.ToString("game_id");
            m_strGameName = dataJson.ToString("game_name");

            //第一次的體驗劵消失
            if (m_iNeedTicket == 0)
            {
                // A ticket cost of 0 marks a free-pass entry. This finishes that tutorial and sets
                // the local flags so its first-time hints do not show again.
                if (FHPKTutorialCtrl.Instance != null)
                {
                    FHPKTutorialCtrl.Instance.FinishFreePassTutorial();
                }

                if (!Local.HasKey(SaveType.FH_PK_FREE_PASS_SHOW_TIP))
                {
                    Local.SetInt(SaveType.FH_PK_FREE_PASS_SHOW_TIP, 1);  //Show 下次不播放自動選取按鈕動畫
                }

                if (Local.GetInt(SaveType.FH_PK_FREE_PASS_NEXT_GET_SHOW) == 1)  //Free Pass是新取得的
                {
                    Local.SetInt(SaveType.FH_PK_FREE_PASS_NEXT_GET_SHOW, 0);//Show First get free pass Text 只秀一次
                }
            }

            // A paid entry with a window handler plays the ticket animation and enters after 2
            // seconds. Example: a cost of 3 with a handler waits 2 seconds, while a cost of 0 or
            // the -1 left by ResetData enters at once.
            if (FHPKTourWindowHandler.Instance != null && m_iNeedTicket > 0)
            {
                ShowLoadingCircle(false);
                FHPKTourWindowHandler.Instance.ShowTicketAnimationInTicketPay();
                Invoke("StartEnterGame", 2f);   //播放動畫delay進入遊戲
            }
            else
            {
                StartEnterGame();
            }
        }

        /// <summary>
        /// Takes no parameters so that Invoke can call it by name after the ticket animation.
        /// </summary>
        void StartEnterGame()
        {
            EnterGame(m_strGameID, m_strGameName);
        }

        /// <summary>
        /// Continues an existing battle into its next round. Unlike JoinGame and the retries, it
        /// does not show the loading circle.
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

        void ReqNextRound(string _sBattleID)
        {
            JSON dataJSON = new JSON();
            dataJSON["battle_type"] = "fish";
            dataJSON["battle_id"] = _sBattleID;

            Send(CMD.PK_NEXT_ROUND, dataJSON, CmdData.LEVEL.NOMRAL, ReqNextRoundCallback);
            StartSendTimeOut();
        }

        /// <summary>
        /// Uses the same status handling as the other entry replies, without any button reset or
        /// ticket animation.
        /// </summary>
        void ReqNextRoundCallback(string arkType, Ark.ArkClient.ResultStatus status, JSON arkData, string sn, Ark.ArkConnModule www, JSON extraLocalData)
        {
            if (status != Ark.ArkClient.ResultStatus.SUCCESS || arkData == null)
            {
                Debug.LogError("伺服器回傳異常,處理一下錯誤訊息");
                return;
            }

            StopTimeOut();

            JSON statusJson = arkData.ToJSON("status");
            int iStatusCode = statusJson.ToInt("id");
            string sStatusMsg = statusJson.ToString("msg");

            JSON dataJson = arkData.ToJSON("data");
            if (iStatusCode != 0 || dataJson == null)
            {
                Debug.LogError("伺服器回傳異常,跳錯誤or返回大廳-" + sStatusMsg);

                HandleErrorStatus(iStatusCode, sStatusMsg);
                return;
            }

            m_strGameID = dataJson.ToString("game_id");
            m_strGameName = dataJson.ToString("game_name");
            StartEnterGame();
        }

        public void RetryRound(string _sBattleID, int _iNeedTicket)
        {
            if (!string.IsNullOrEmpty(_sBattleID))
            {
                ShowLoadingCircle(true);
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

        void ReqRetryRound(string _sBattleID)
        {
            JSON dataJSON = new JSON();
            dataJSON["battle_type"] = "fish";
            dataJSON["battle_id"] = _sBattleID;

            Send(CMD.PK_RETRY, dataJSON, CmdData.LEVEL.NOMRAL, ReqRetryRoundCallback);
            StartSendTimeOut();
        }

        /// <summary>
        /// Differs from RetryRound only in the command it sends and in the state it records, which
        /// makes ReqJoinRound send retryd_battle_id instead of retry_battle_id.
        /// </summary>
        public void RetryDownRound(string _sBattleID, int _iNeedTicket)
        {
            if (!string.IsNullOrEmpty(_sBattleID))
            {
                ShowLoadingCircle(true);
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

        void ReqRetryDownRound(string _sBattleID)
        {
            JSON dataJSON = new JSON();
            dataJSON["battle_type"] = "fish";
            dataJSON["battle_id"] = _sBattleID;

            // Shares ReqRetryRoundCallback with ReqRetryRound, so both retries behave the same
            // once the reply arrives.
            Send(CMD.PK_RETRYD, dataJSON, CmdData.LEVEL.NOMRAL, ReqRetryRoundCallback);
            StartSendTimeOut();
        }

        void ReqRetryRoundCallback(string arkType, Ark.ArkClient.ResultStatus status, JSON arkData, string sn, Ark.ArkConnModule www, JSON extraLocalData)
        {
            if (status != Ark.ArkClient.ResultStatus.SUCCESS || arkData == null)
            {
                Debug.LogError("伺服器回傳異常,處理一下錯誤訊息");
                return;
            }

            StopTimeOut();

            JSON statusJson = arkData.ToJSON("status");
            int iStatusCode = statusJson.ToInt("id");
            string sStatusMsg = statusJson.ToString("msg");

            JSON dataJson = arkData.ToJSON("data");
            if (iStatusCode != 0 || dataJson == null)
            {
                Debug.LogError("伺服器回傳異常,跳錯誤or返回大廳-" + sStatusMsg);
                // On failure, re-enables the lose-result buttons the retry started from.
                if (FHPKTourWindowHandler.Instance != null)
                {
                    FHPKTourWindowHandler.Instance.ResetLoseResultButtonCanPress();
                }
                HandleErrorStatus(iStatusCode, sStatusMsg);
                return;
            }

            m_strGameID = dataJson.ToString("game_id");
            m_strGameName = dataJson.ToString("game_name");

            // As in the ask-join reply, a cost above zero plays the ticket animation, here in the
            // lose-result window, and enters 2 seconds later.
            if (FHPKTourWindowHandler.Instance != null && m_iNeedTicket > 0)
            {
                ShowLoadingCircle(false);
                FHPKTourWindowHandler.Instance.ShowTicketAnimationInLoseResult();
                Invoke("StartEnterGame", 2f);   //播放動畫delay進入遊戲
            }
            else
            {
                StartEnterGame();
            }
        }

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

        void ReqPlayAgainRound(string _sBattleID)
        {
            JSON dataJSON = new JSON();
            dataJSON["battle_type"] = "fish";
            dataJSON["battle_id"] = _sBattleID;

            Send(CMD.PK_PLAY_AGAIN, dataJSON, CmdData.LEVEL.NOMRAL, ReqPlayAgainRoundCallback);
            StartSendTimeOut();
        }

        void ReqPlayAgainRoundCallback(string arkType, Ark.ArkClient.ResultStatus status, JSON arkData, string sn, Ark.ArkConnModule www, JSON extraLocalData)
        {
            if (status != Ark.ArkClient.ResultStatus.SUCCESS || arkData == null)
            {
                Debug.LogError("伺服器回傳異常,處理一下錯誤訊息");
                return;
            }

            StopTimeOut();

            JSON statusJson = arkData.ToJSON("status");
            int iStatusCode = statusJson.ToInt("id");
            string sStatusMsg = statusJson.ToString("msg");
            JSON dataJson = arkData.ToJSON("data");
            if (iStatusCode != 0 || dataJson == null)
            {
                Debug.LogError("伺服器回傳異常,跳錯誤or返回大廳-" + sStatusMsg);

                HandleErrorStatus(iStatusCode, sStatusMsg);
                return;
            }

            m_strGameID = dataJson.ToString("game_id");
            m_strGameName = dataJson.ToString("game_name");
            StartEnterGame();
        }

        /// <summary>
        /// 繼續戰局
        /// </summary>
        /// <param name="_sBattleID"></param>
        public void ResumeRound(string _sBattleID, string _strGameID, string _strGameName)
        {
            // Makes no server request: the game id and name come from the caller. An empty battle
            // id does nothing, and nothing is logged.
            if (!string.IsNullOrEmpty(_sBattleID))
            {
                m_EnterGameState = EnterGameState.RESUME_ROUND;
                m_strGameID = _strGameID;
                m_strGameName = _strGameName;
                m_strBattleID = _sBattleID;
                StartEnterGame();
            }
        }

        /// <summary>
        /// Claims the prize of a finished battle. The coin transform is kept in m_PrizeCoinTrans
        /// until the reply arrives.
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

        void ReqGetPrize(string _sBattleID, Transform _coinTrans)
        {
            m_PrizeCoinTrans = _coinTrans;
            JSON dataJSON = new JSON();
            dataJSON["battle_id"] = _sBattleID;
            Send(CMD.PK_GET_PRIZE, dataJSON, CmdData.LEVEL.NOMRAL, ReqGetPrizeCallback);
            StartSendTimeOut();
        }

        void ReqGetPrizeCallback(string arkType, Ark.ArkClient.ResultStatus status, JSON arkData, string sn, Ark.ArkConnModule www, JSON extraLocalData)
        {
            if (status != Ark.ArkClient.ResultStatus.SUCCESS || arkData == null)
            {
                Debug.LogError("伺服器回傳異常,處理一下錯誤訊息");
                return;
            }

            StopTimeOut();

            JSON statusJson = arkData.ToJSON("status");
            int iStatusCode = statusJson.ToInt("id");
            string sStatusMsg = statusJson.ToString("msg");

            JSON dataJson = arkData.ToJSON("data");
            if (iStatusCode != 0 || dataJson == null)
            {
                HandleErrorStatus(iStatusCode, sStatusMsg);
                return;
            }

            // Reads the updated coin total from data.user_info.coin, reloads the battle list when
            // in the PK lobby, and passes the coins and the stored transform to the lobby.
            JSON userInfoJson = dataJson.ToJSON("user_info");
            double dCoin = userInfoJson.ToDouble("coin");
            ReloadUserBattleList();
            FHPKTourLobby.Instance.GetPrizeCallback(dCoin, m_PrizeCoinTrans);
        }

        /// <summary>
        /// Acts only in the PK lobby state.
        /// </summary>
        public void ReloadUserBattleList()
        {
            if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER_PK_TOURNAMENT_LOBBY)
            {
                FHPKTourLobby.Instance.ReloadUserBattleList();
            }
        }

        /// <summary>
        /// Sends the actual join for the game that EnterGame loaded, with fields chosen by
        /// m_EnterGameState. Example: after RetryRound("b1", 2) it sends game_id, battle_type fish,
        /// retry_battle_id b1, ticket 2 and use_free_pass 0.
        /// </summary>
        public void ReqJoinRound()
        {
            //繼續戰局不需要伺服器
            if (m_EnterGameState == EnterGameState.RESUME_ROUND)
            {
                // A resumed battle already has its id, so the callback gets it at once and is
                // cleared. No join request is sent.
                if (s_JoinRoundCallBack != null)
                {
                    s_JoinRoundCallBack(m_strBattleID);
                }
                s_JoinRoundCallBack = null;
                return;
            }

            JSON dataJSON = new JSON();
            dataJSON["game_id"] = m_strGameID;

            if (m_EnterGameState == EnterGameState.JOIN_NEW_GAME)
            {
                // Lower-casing BattleType.FISH gives the same fish string that the other requests
                // send as a literal.
                dataJSON["battle_type"] = BattleType.FISH.ToString().ToLower();
                dataJSON["room_id"] = m_strRoomID;
                dataJSON["begin_round"] = m_iCurRound;
                dataJSON["ticket"] = m_iNeedTicket;
                dataJSON["use_free_pass"] = m_iFreePass;
            }
            else if (m_EnterGameState == EnterGameState.NEXT_ROUND)
            {
                dataJSON["battle_type"] = BattleType.FISH.ToString().ToLower();
                dataJSON["next_battle_id"] = m_strBattleID;
                dataJSON["ticket"] = 0;
                dataJSON["use_free_pass"] = 0;
                // m_strBattleID stays null from here until the join reply stores the new
                // battle_id.
                m_strBattleID = null;
            }
            else if (m_EnterGameState == EnterGameState.RETRY_ROUND)
            {
                dataJSON["battle_type"] = BattleType.FISH.ToString().ToLower();
                dataJSON["retry_battle_id"] = m_strBattleID;
                dataJSON["ticket"] = m_iNeedTicket;
                dataJSON["use_free_pass"] = 0;
                m_strBattleID = null;
            }
            else if (m_EnterGameState == EnterGameState.RETRY_DOWN_ROUND)
            {
                dataJSON["battle_type"] = BattleType.FISH.ToString().ToLower();
                dataJSON["retryd_battle_id"] = m_strBattleID;
                dataJSON["ticket"] = m_iNeedTicket;
                dataJSON["use_free_pass"] = 0;
                m_strBattleID = null;
            }
            else if (m_EnterGameState == EnterGameState.RESUME_ROUND)
            {
                dataJSON["battle_type"] = BattleType.FISH.ToString().ToLower();
                dataJSON["play_battle_id"] = m_strBattleID;
                dataJSON["ticket"] = 0;
                dataJSON["use_free_pass"] = 0;
                m_strBattleID = null;
            }
            else if (m_EnterGameState == EnterGameState.PLAY_AGAIN)
            {
                dataJSON["battle_type"] = BattleType.FISH.ToString().ToLower();
                dataJSON["play_battle_id"] = m_strBattleID;
                dataJSON["ticket"] = 0;
                dataJSON["use_free_pass"] = 0;
                m_strBattleID = null;
            }

            Send(CMD.PK_JOIN_ROUND, dataJSON, CmdData.LEVEL.NOMRAL, ReqJoinRoundCallback);
            StartSendTimeOut();
        }

        void ReqJoinRoundCallback(string arkType, Ark.ArkClient.ResultStatus status, JSON arkData, string sn, Ark.ArkConnModule www, JSON extraLocalData)
        {
            if (status != Ark.ArkClient.ResultStatus.SUCCESS || arkData == null)
            {
                Debug.LogError("伺服器回傳異常,處理一下錯誤訊息");
                return;
            }

            StopTimeOut();

            JSON statusJson = arkData.ToJSON("status");
            int iStatusCode = statusJson.ToInt("id");
            string sStatusMsg = statusJson.ToString("msg");

            JSON dataJson = arkData.ToJSON("data");
            // A failed join drops the battle id and the pending callback, then loads the PK lobby
            // after the error is shown.
            if (iStatusCode != 0 || dataJson == null)
            {
                Debug.LogError("伺服器回傳異常,跳錯誤or返回大廳-" + sStatusMsg);
                HandleErrorStatus(iStatusCode, sStatusMsg);
                m_strBattleID = null;
                s_JoinRoundCallBack = null;
                ToPKLobby();
                return;
            }

            string sBattleID = dataJson.ToString("battle_id");

            // An empty battle_id is reported as 899, the same code that WaitForResponse uses.
            if (sBattleID == string.Empty)
            {
                HandleErrorStatus(899, string.Empty);
                m_strBattleID = null;
                return;
            }
            else
            {
                m_strBattleID = sBattleID;
            }

            // New, next, retry and play-again battles wait for the start time, while a resumed
            // battle hands over its id at once.
            if (m_EnterGameState != EnterGameState.RESUME_ROUND)
            {
                ReqGetBattleStatus(m_strBattleID);
            }
            else
            {
                FinishSearchingOpponent();
            }
        }

        /// <summary>
        /// One polling step: waits the number of seconds the server reported, then asks again for
        /// the current battle.
        /// </summary>
        IEnumerator UpdateBattleStatue(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);
            ReqGetBattleStatus(m_strBattleID);
        }

        /// <summary>
        /// Watchdog restarted by each status request. Example: a reported left time of 25 schedules
        /// the next poll after 25 seconds, but the watchdog started with the request fires at 20
        /// and hands the id over first.
        /// </summary>
        private IEnumerator UpdateBattleStatusTimeOut(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);

            if (m_strBattleID != string.Empty)
            {
                FinishSearchingOpponent();
            }
        }

        /// <summary>
        /// Uses the IGNORE_BUT_RETRY level, and its own watchdog instead of the shared send timer.
        /// A null or empty id sends nothing.
        /// </summary>
        void ReqGetBattleStatus(string strBattleID)
        {
            if (string.IsNullOrEmpty(strBattleID))
            {
                return;
            }

            JSON dataJson = new JSON();
            dataJson["battle_id"] = strBattleID;
            dataJson["battle_type"] = "fish";
            Send(CMD.PK_GET_BATTLE_STATUS, dataJson, CmdData.LEVEL.IGNORE_BUT_RETRY, ReqGetBattleStatusCallback);

            if (m_UpdateBattleStatusTimeOutCoroutine != null)
            {
                StopCoroutine(m_UpdateBattleStatusTimeOutCoroutine);
            }

            m_UpdateBattleStatusTimeOutCoroutine = StartCoroutine(UpdateBattleStatusTimeOut(m_fWaitTimeOut));
        }

        private void ReqGetBattleStatusCallback(string arkType, Ark.ArkClient.ResultStatus status, JSON arkData, string sn, Ark.ArkConnModule www, JSON extraLocalData)
        {
            if (status != Ark.ArkClient.ResultStatus.SUCCESS || arkData == null)
            {
                Debug.LogError("[ReqGetBattleStatusCallback] Server Response Error :\u3000" + status);
                return;
            }

            JSON statusJson = arkData.ToJSON("status");
            int iStatusCode = statusJson.ToInt("id");
            string sStatusMsg = statusJson.ToString("msg");
            JSON dataJson = arkData.ToJSON("data");
            if (iStatusCode != 0 || dataJson == null)
            {
                if (m_UpdateBattleStatusTimeOutCoroutine != null)
                {
                    StopCoroutine(m_UpdateBattleStatusTimeOutCoroutine);
                }
                HandleErrorStatus(iStatusCode, sStatusMsg);
                Debug.LogError("伺服器回傳異常,跳錯誤or返回大廳-" + sStatusMsg);
                Debug.LogError("[ReqGetBattleStatusCallback] Server Response Error :" + iStatusCode + ", dataJson : " + dataJson);
                return;
            }

            // Seconds until the battle begins. A non-zero value schedules another poll after that
            // many seconds, and zero finishes the search.
            int iTime = dataJson.ToInt("battle_begin_left_time");

            if (iTime != 0)
            {
                Debug.Log("Fish PK Begin Left Time " + iTime, Debug.PrintLevel.all);
                m_UpdateBattleStatusCoroutine = StartCoroutine(UpdateBattleStatue(iTime));
            }
            else
            {
                if (m_UpdateBattleStatusTimeOutCoroutine != null)
                {
                    StopCoroutine(m_UpdateBattleStatusTimeOutCoroutine);
                }

                FinishSearchingOpponent();
            }
        }

        /// <summary>
        /// Clears the callback after calling it, so a later poll or watchdog firing does nothing.
        /// </summary>
        private void FinishSearchingOpponent()
        {
            if (s_JoinRoundCallBack != null && m_strBattleID != string.Empty)
            {
                s_JoinRoundCallBack(m_strBattleID);
            }

            s_JoinRoundCallBack = null;
        }

        /// <summary>
        /// 回PK 大廳
        /// </summary>
        public void ToPKLobby()
        {
            // Loads the PK tournament scene through Loading, then stops the status poll, the
            // result poll and any pending 806 retry. The retry count is reset only when a result
            // poll existed.
            LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.FishHunterPKTournament);

            if (m_UpdateBattleStatusCoroutine != null)
            {
                StopCoroutine(m_UpdateBattleStatusCoroutine);
            }

            if (m_UpdateBattleResultCoroutine != null)
            {
                StopCoroutine(m_UpdateBattleResultCoroutine);
                m_iRetryUpdateResultCount = 0;
            }

            CancelInvoke("ReqNowBattleResult");

        }

        /// <summary>
        /// Same teardown as ToPKLobby, but goes to the Login scene.
        /// </summary>
        public void ToLoginLobby()
        {
            //回登入大廳場景名是Login
            LoadSceneManager.Instance.LoadScene(SceneState.Login, SceneState.Login);

            if (m_UpdateBattleStatusCoroutine != null)
            {
                StopCoroutine(m_UpdateBattleStatusCoroutine);
            }

            if (m_UpdateBattleResultCoroutine != null)
            {
                StopCoroutine(m_UpdateBattleResultCoroutine);
                m_iRetryUpdateResultCount = 0;
            }

            CancelInvoke("ReqNowBattleResult");

        }

        /// <summary>
        /// Starts a round. It clears the ending flags and the join callback, marks the fish data as
        /// a pk room, and picks a loading route.
        /// </summary>
        public void EnterGame(string strGameID, string strGameName)
        {
            m_bIsMyEnding = false;
            m_bIsRoundFinish = false;
            s_JoinRoundCallBack = null;

            //設定並記錄是從 PK冒險島 進來
            if (DragonCtrl.sFishHunterData == null)
            {
                DragonCtrl.sFishHunterData = new FishHunterData();
            }

            DragonCtrl.sFishHunterData.sChooseRoom = "pk";

            // Example: called from inside the fish game with a GameLogic_Lobby instance present,
            // it takes the unload path. Called from the PK lobby, it loads FishHunter_Init.
            if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER)
            {
                PKStage = LoadingStage.Replay_PK;
            }
            else
            {
                PKStage = LoadingStage.GotoPKLobby;
            }

            if(PKStage == LoadingStage.Replay_PK && JallaNia.GameLogic_Lobby.Instance != null)
            {
                JallaNia.GameLogic_Lobby.Instance.GotoUnloadScene();
            }
            else
            {
                LoadSceneManager.Instance.LoadScene("FishHunter_Init", false);
            }
        }

        /// <summary>
        /// Opens the FHBattleResult window for the current client state. In the PK lobby it stops
        /// result polling. In the fish game it shows the result so far and schedules
        /// ReqGetBattleResult again while the opponent is not done.
        /// </summary>
        void ShowResult(JSON dataJson)
        {
            if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER_PK_TOURNAMENT_LOBBY)
            {
                ShowLoadingCircle(false);

                if (m_UpdateBattleResultCoroutine != null)
                {
                    StopCoroutine(m_UpdateBattleResultCoroutine);
                }

                if (FHPKTutorialCtrl.Instance != null)
                {
                    FHPKTutorialCtrl.Instance.AbortTutorialStep();
                }

                m_iRetryUpdateResultCount = 0;
                FHPKTourWindowHandler.Instance.OpenMsg("FHBattleResult", dataJson, null);

                Debug.LogError("ShowResult in lobby");
            }
            else if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER)
            {
                ShowLoadingCircle(false);

                if (FHPKTourWindowHandler.Instance != null)
                {
                    if (FHPKTutorialCtrl.Instance != null)
                    {
                        FHPKTutorialCtrl.Instance.AbortTutorialStep();
                    }

                    // Adds the position given to ReqCalledFinishGame, so the window receives it
                    // together with the server data.
                    dataJson["main_player_position"] = m_iMainPlayerPosition;

                    FHPKTourWindowHandler.Instance.OpenMsg("FHBattleResult", dataJson, null);

                    bool bIsOpponentFinish = false;

                    // A missing opponent_done field counts as not done, so polling goes on.
                    if (dataJson.fields.ContainsKey("opponent_done"))
                    {
                        bIsOpponentFinish = dataJson.ToBoolean("opponent_done");
                    }

                    if (!bIsOpponentFinish && m_iRetryUpdateResultCount < m_iMaxRetryUpdateResultCount)
                    {
                        if (m_UpdateBattleResultCoroutine != null)
                        {
                            StopCoroutine(m_UpdateBattleResultCoroutine);
                        }

                        m_UpdateBattleResultCoroutine = StartCoroutine(UpdateBattleResult(m_fRetryUpdateResultTime));
                        m_iRetryUpdateResultCount++;
                        Debug.LogError("Opponent is not finished, StartCoroutine : " + m_iRetryUpdateResultCount);
                    }
                    else
                    {
                        Debug.LogError("Get battle result finish, retry count : " + m_iRetryUpdateResultCount);
                        m_iRetryUpdateResultCount = 0;
                    }
                }
                else
                {
                    Debug.LogError("FHPKTourWindowHandler.Instance is null!");
                    // With no handler, creates one and calls itself once more only if a handler
                    // now exists. Otherwise the result is dropped after the log.
                    CreatePKWindowHandler();

                    if (FHPKTourWindowHandler.Instance != null)
                    {
                        ShowResult(dataJson);
                    }
                }

            }
            else
            {
                Debug.LogError("ShowResult " + DragonCtrl.State);
            }
        }

        /// <summary>
        /// Reads m_strBattleID when it fires, not when it was scheduled.
        /// </summary>
        IEnumerator UpdateBattleResult(float fWaitTime)
        {
            yield return new WaitForSeconds(fWaitTime);
            ReqGetBattleResult(m_strBattleID);
        }

        public void SetFinishRound()
        {
            m_bIsMyEnding = true;
        }

        public bool IsPlayerFinishRound()
        {
            return m_bIsMyEnding;
        }

        private IEnumerator DelayCloseLoading(float fDelay)
        {
            yield return new WaitForSeconds(fDelay);
            ShowLoadingCircle(false);
        }

        /// <summary>
        /// Does nothing without a window handler.
        /// </summary>
        public void ShowLoadingCircle(bool bActive, bool bShowTips = false, string sTips = "")
        {
            if (FHPKTourWindowHandler.Instance != null)
            {
                FHPKTourWindowHandler.Instance.ShowLoadingCircle(bActive, bShowTips, sTips);
            }
        }

        /// <summary>
        /// Called directly by the 809 branch, and by name through Invoke from the 806 branch. An
        /// empty battle id sends nothing.
        /// </summary>
        public void ReqNowBattleResult()
        {
            if (!m_bIsReqBattleResult)
            {
                if (!string.IsNullOrEmpty(m_strBattleID))
                {
                    ReqGetBattleResult(m_strBattleID);
                    m_bIsReqBattleResult = true;
                }
            }
        }

        public void ReqGetBattleResult(string strBattleID)
        {
            m_bIsGettingBattleResult = true;

            JSON dataJson = new JSON();
            dataJson["battle_id"] = strBattleID;
            dataJson["battle_type"] = "fish";
            Send(CMD.PK_GET_BATTLE_RESULT, dataJson, CmdData.LEVEL.NOMRAL, ReqGetBattleResultCallback);

            StartSendTimeOut();
        }

        /// <summary>
        /// The flag is lowered before the status check, so even a failed transport reply clears it.
        /// </summary>
        void ReqGetBattleResultCallback(string arkType, Ark.ArkClient.ResultStatus status, JSON arkData, string sn, Ark.ArkConnModule www, JSON extraLocalData)
        {
            m_bIsGettingBattleResult = false;

            if (status != Ark.ArkClient.ResultStatus.SUCCESS || arkData == null)
            {
                Debug.LogError("伺服器回傳異常,處理一下錯誤訊息");
                return;
            }

            StopTimeOut();

            JSON statusJson = arkData.ToJSON("status");
            int iStatusCode = statusJson.ToInt("id");
            string sStatusMsg = statusJson.ToString("msg");

            JSON dataJson = arkData.ToJSON("data");
            if (iStatusCode != 0 || dataJson == null)
            {
                HandleErrorStatus(iStatusCode, sStatusMsg);
                return;
            }

            ShowResult(dataJson);
        }

        /// <summary>
        /// Marks the local player finished and asks for the result with the same command and
        /// callback as ReqGetBattleResult, but leaves m_bIsGettingBattleResult unset.
        /// </summary>
        public void ReqCalledFinishGame(int iMainPlayerPosition = 0)    //不用送出prize金額了 -> 改由伺服器計算
        {
            m_iMainPlayerPosition = iMainPlayerPosition;

            JSON dataJSON = new JSON();
            dataJSON["battle_type"] = "fish";
            dataJSON["battle_id"] = m_strBattleID;

            SetFinishRound();
            Debug.LogError("ReqCalledFinishGame " + iMainPlayerPosition);

            Send(CMD.PK_GET_BATTLE_RESULT, dataJSON, CmdData.LEVEL.NOMRAL, ReqGetBattleResultCallback);
            StartSendTimeOut();
        }

        /// <summary>
        /// No callback and no timeout: nothing here waits for or reacts to the reply.
        /// </summary>
        public void ReqBackToLobby()
        {
            JSON dataJSON = new JSON();
            dataJSON["battle_type"] = "fish";
            dataJSON["battle_id"] = m_strBattleID;
            Send(CMD.FISH_PK_BACK_TO_LOBBY, dataJSON, CmdData.LEVEL.NOMRAL);

            Debug.LogError("ReqBackToLobby");
        }

        //====== 錯誤訊息代碼 ======
        public void HandleErrorStatus(int iCode, string sErrorMsg)
        {
            // Handles every failed reply and the 899 timeout. A non-zero code outside the Loading
            // scene goes to its own branch. Otherwise a server message sends the player to the
            // login lobby, and with no message a generic popup shows. Example: code 807 during
            // Loading with an empty message shows the generic popup.
            Debug.LogError("Error Code : " + iCode + "   Msg : " + sErrorMsg);
            ShowLoadingCircle(false);


            // Every error clears the getting-result flag. Every error except 809 and 806 clears
            // the battle id, which those two still need to ask for the result again.
            if (iCode != 809 && iCode != 806)
            {
                m_strBattleID = null;
            }
            m_bIsGettingBattleResult = false;

            //錯誤訊息
            string sErrMsgCode = string.Empty;

            //Unity 報錯
            if (iCode != 0 && LoadSceneManager.Instance.NowState != SceneState.Loading)
            {
                // 812 shows the max-battle message, closes the ticket window after 0.5 seconds and
                // closes any tutorial still open.
                if (iCode == 812)
                {
                    PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.FHPK_STRING_MESSAGE, MultLang.GetText(Txt.PK_STATUS_CODE_ERR_MAX_BATTLE_COUNT));

                    if (FHPKTourWindowHandler.Instance != null)
                    {
                        FHPKTourWindowHandler.Instance.CloseMsg("TicketPay", 0.5f);
                    }

                    if (FHPKTutorialCtrl.Instance != null)
                    { //如果tutorial還在中
                        FHPKTutorialCtrl.Instance.CloseAllTutorial();
                    }
                }
                else if (iCode == 813)
                {
                    // 813 opens the update window with the AppUpdate status.
                    JSON dataJson = new JSON();
                    dataJson["status"] = PKTourUpdateMsg.Status.AppUpdate;
                    if (FHPKTourWindowHandler.Instance != null)
                    {
                        FHPKTourWindowHandler.Instance.OpenMsg("UpdateMsg", dataJson, null);
                    }
                }
                else if (iCode == 814)
                {
                    sErrMsgCode = MultLang.GetText(Txt.FREE_PASS_TICKET_ERROR);
                    ShowErrorMessageAndBackToPKLobby(sErrMsgCode);
                }
                else if (iCode == 802)
                {
                    // 802 only refreshes the product list and shows no message.
                    PKTourCtrl.Instance.GetPkProductList();
                }
                else if (iCode == 809)
                {
                    // The first 809 in a round marks it finished, shows the loading circle and
                    // asks for the result once. Later 809s in the same round do nothing.
                    if (!IsFinishRound)
                    {
                        m_bIsRoundFinish = true;
                        ReqNowBattleResult();
                        ShowLoadingCircle(true);
                        SetFinishRound();
                    }
                }
                else if (iCode == 806)
                {
                    // In the PK lobby, 806 only shows a message with no buttons. Inside the game
                    // it retries the result request.
                    if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER_PK_TOURNAMENT_LOBBY)
                    {
                        sErrMsgCode = MultLang.GetText(Txt.PK_STATUS_CODE_ERR_GAME_STATUS_ERR);

                        // Falls back to fixed English text when the localized string is empty.
                        if (string.IsNullOrEmpty(sErrMsgCode))
                        {
                            sErrMsgCode = "Operation error. Please try again.";
                        }

                        if (FHPKTourWindowHandler.Instance != null)
                        {
                            FHPKTourWindowHandler.Instance.ShowErrorMessageNoBtn(sErrMsgCode);
                        }
                    }
                    else
                    {
                        Debug.LogError("還沒結束，要再等一下再問，可能有誤差時間");

                        if (m_iWaitResultErrorCnt >= m_iWaitResultErrorMaxCnt)
                        {
                            sErrMsgCode = MultLang.GetText(Txt.PK_STATUS_CODE_ERR_PK_GET_RESULT_STATUS_ERR);
                            if (string.IsNullOrEmpty(sErrMsgCode))
                            {
                                sErrMsgCode = "Back to the lobby and wait for the game result.";
                            }
                            ShowErrorMessageAndBackToPKLobby(sErrMsgCode);
                            m_iWaitResultErrorCnt = 0;
                        }
                        else
                        {
                            // Clearing the guard lets the scheduled ReqNowBattleResult send again.
                            // ResetData, ToPKLobby and ToLoginLobby cancel this Invoke.
                            m_bIsReqBattleResult = false;
                            Invoke("ReqNowBattleResult", 1f);
                            m_iWaitResultErrorCnt++;
                        }
                    }
                }
                else if (iCode == 807)
                {
                    sErrMsgCode = MultLang.GetText(Txt.PK_STATUS_CODE_ERR_GAME_STATUS_ERR);
                    if (string.IsNullOrEmpty(sErrMsgCode))
                    {
                        sErrMsgCode = "Operation error. Please try again.";
                    }
                    // 807 in the PK lobby only shows a message. Elsewhere the popup carries the
                    // player back to the PK lobby.
                    if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER_PK_TOURNAMENT_LOBBY && FHPKTourWindowHandler.Instance != null)
                    {
                        FHPKTourWindowHandler.Instance.ShowErrorMessageNoBtn(sErrMsgCode);
                    }
                    else
                    {
                        ShowErrorMessageAndBackToPKLobby(sErrMsgCode);
                    }
                }
                else if (iCode == 815)
                {
                    // 815 and 816 both send the player back to the login lobby, each with its own
                    // localized text.
                    sErrMsgCode = MultLang.GetText(Txt.PK_IN_MAINTAIN_STATUS);
                    ShowErrorMessageAndBackToLoginLobby(sErrMsgCode);
                }
                else if (iCode == 816)
                {
                    sErrMsgCode = MultLang.GetText(Txt.PK_ADD_EXPIRATION);
                    ShowErrorMessageAndBackToLoginLobby(sErrMsgCode);
                }
                else if (iCode == 805)
                {
                    // 805 is only logged.
                    Debug.LogError("Ignore error : " + PKErrorCodeStatus.STATUS_CODE_ERR_PK_BATTLE_ID_ERR);
                }
                else
                {
                    // Any other code shows the generic client error popup carrying that code.
                    ErrorInfo info = new ErrorInfo(ErrorType.CLIENT_PROTECT, iCode, null, CMD.DEFAULT);
                    PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.FHPK_ERROR_STRING_MESSAGE, info, true);
                    Debug.LogError("PK Unknow Error : " + iCode);
                }
            }

            //Server 報錯
            else if (!string.IsNullOrEmpty(sErrorMsg))
            {
                sErrMsgCode = sErrorMsg;
                ShowErrorMessageAndBackToLoginLobby(sErrMsgCode);
            }
            else
            {
                ErrorInfo info = new ErrorInfo(ErrorType.CLIENT_PROTECT, iCode, null, CMD.DEFAULT);
                PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.FHPK_ERROR_STRING_MESSAGE, info, true);
                Debug.LogError("2 PK Unknow Error : " + iCode);
            }
        }

        /// <summary>
        /// Passes this object and the name BackToPKLobby to the popup along with the text. An empty
        /// text shows no popup and the player stays where they are.
        /// </summary>
        public void ShowErrorMessageAndBackToPKLobby(string context)
        {
            if (!string.IsNullOrEmpty(context))
            {
                PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.FHPK_STRING_MESSAGE, context, gameObject, "BackToPKLobby");
            }
        }

        public void ShowErrorMessageAndBackToLoginLobby(string context)
        {
            if (!string.IsNullOrEmpty(context))
            {
                PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.FHPK_STRING_MESSAGE, context, gameObject, "BackToLoginLobby");
            }
        }

        /// <summary>
        /// Inside the fish game, exits the game client, sets GotoPKLobby and unloads through
        /// GameLogic_Lobby 0.1 seconds later. Without that instance, or outside the game, it loads
        /// the PK lobby directly.
        /// </summary>
        public void BackToPKLobby()
        {
            if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER)
            {
                ValriZo.Global.Instance.GameClient().ExitGame(m_iMaxRetryUpdateResultCount);
                //先回開獎畫面的pk大廳,切換畫面的場景名會變
                Instance.PKStage = LoadingStage.GotoPKLobby;
                if (JallaNia.GameLogic_Lobby.Instance != null)
                {
                    StartCoroutine(DelayGotoUnloadScene());
                }
                else
                {
                    ToPKLobby();
                }
            } else
            {
                ToPKLobby();
            }
        }

        /// <summary>
        /// Mirrors BackToPKLobby, using GotoLoginLobby and the Login scene.
        /// </summary>
        public void BackToLoginLobby()
        {
            if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER)
            {
                ValriZo.Global.Instance.GameClient().ExitGame(m_iMaxRetryUpdateResultCount);
                //先回開獎畫面的大廳,切換畫面的場景名會變
                Instance.PKStage = LoadingStage.GotoLoginLobby;
                if (JallaNia.GameLogic_Lobby.Instance != null)
                {
                    StartCoroutine(DelayGotoUnloadScene());
                }
                else
                {
                    ToLoginLobby();
                }
            }
            else
            {
                ToLoginLobby();
            }
        }

        /// <summary>
        /// Reads GameLogic_Lobby.Instance again after the 0.1-second wait instead of keeping a
        /// reference from before.
        /// </summary>
        private IEnumerator DelayGotoUnloadScene()
        {
            yield return new WaitForSeconds(0.1f);
            JallaNia.GameLogic_Lobby.Instance.GotoUnloadScene();
        }

        /// <summary>
        /// Replaces the tips in the same list object rather than creating a new one.
        /// </summary>
        public void SetLoadingTipList(string[] tipAry)
        {
            m_LoadingTipFromServerList.Clear();
            for (int i = 0; i < tipAry.Length; i++)
            {
                m_LoadingTipFromServerList.Add(tipAry[i]);
            }

        }

        public List<string> GetLoadingTipList()
        {
            return m_LoadingTipFromServerList;
        }

        /// <summary>
        /// Truncates the amount to an int, so 4.9 becomes 4. The lobby count updates only in the PK
        /// lobby state, while the window handler's count updates in every state.
        /// </summary>
        public void UpdateTicketAmount(double dAmount)
        {
            if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER_PK_TOURNAMENT_LOBBY && FHPKTourLobby.Instance != null)
            {
                FHPKTourLobby.Instance.SetLobbyTicketNum((int)dAmount);
            }

            FHPKTourWindowHandler.Instance.UpdateTicketNum((int)dAmount);
        }

        public void SetLobbyToPKLobbyTag(bool isLobbyToPKLobby)
        {
            m_bIsLobbyToPKLobby = isLobbyToPKLobby;
        }

        public bool GetLobbyToPKLobbyTag()
        {
            return m_bIsLobbyToPKLobby;
        }
    }
}
