/*
 * Drives the fish PK tournament lobby screen. On startup it requests lobby info, the free-pass
 * reward, the player's battle list and the winner list, and each reply callback parses the server
 * JSON into arrays for the rooms, matches-state, ticket and leaderboard controllers. Room info is
 * re-polled from Update on an interval the server sends, while the battle and winner lists
 * reschedule themselves by name with Invoke. A small queue of WorkFlow steps, run by the Proccess
 * coroutine, checks the app version against the server's enable_version and waits on m_bIsDone
 * before moving on. The tutorial starts once both lobby and room replies have arrived, and
 * GetPrizeCallback plays the coin-collect animation and updates the balance.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Ark;

namespace PKTournament
{
    public class FHPKTourLobby : PKTourBase
    {
        /// <summary>
        /// Set in Start and cleared in OnDestroy, so it is null before Start runs and after the
        /// lobby is destroyed.
        /// </summary>
        public static FHPKTourLobby Instance = null;

        public GameObject m_Loading = null;

        public FHPKTourRoomsCtrl m_FHPKTourRoomsCtrl = null;
        public FHPKTourMatchesStateCtrl m_FHPKTourMatchesStateCtrl = null;
        public FHTicketInfoCtrl m_FHTicketInfoCtrl = null;
        public FHPKTourLeaderBoardCtrl m_FHPKTourLeaderBoardCtrl = null;

        // 工作流程管理
        public enum WorkFlow
        {
            Idle = 0,
            CheckGameDownload = 1,
            CheckAppVersion = 2,
            ShowBattleResult = 3,
            ShowMsg,
            Proccessing
        };

        private enum Sound
        {
            COIN_FLY = 0,
            COIN_ADD = 2,
        }

        /// <summary>
        /// Current step of the Proccess coroutine; Idle ends its loop and Proccessing means waiting
        /// for m_bIsDone.
        /// </summary>
        WorkFlow m_WorkFlow;
        /// <summary>
        /// Created on first use in AddWorkFlow; m_MaxWorkFlowCnt is only the queue's initial
        /// capacity, so more steps can still be queued.
        /// </summary>
        Queue<WorkFlow> m_WorkFlowQueue = null;
        int m_MaxWorkFlowCnt = 5;
        /// <summary>
        /// True while a Proccess coroutine is running, so AddWorkFlow starts at most one at a time.
        /// </summary>
        bool m_bIsProccessing = false;
        /// <summary>
        /// Set by the message callbacks when they are called back with UpdateMsg; GetNextFlow
        /// clears it whenever a real step starts.
        /// </summary>
        bool m_bIsDone = false;

        public FireworkManager CoinCreator;

        public AudioCtrlManager m_AudioMgr;

        /// <summary>
        /// Indices into the room list picked in ReqUpdateRoomInfoCallback for the tutorial; -1
        /// means no room matched.
        /// </summary>
        public int m_iShowTutorialJoinRoomID = -1;
        public int m_iShowTutorialLeftTimeRoomID = -1;

        #region private member

        Timer m_RoomUpdataTimer;
        /// <summary>
        /// Seconds between room-info polls from Update. Any value of 0 or below turns polling off,
        /// and ReloadGameRoomInfo sets -1 while a request is out so Update does not send another
        /// one every frame.
        /// </summary>
        float m_fRoomUpdataFrequency = -1;
        int m_iAskGameID = -1;
        /// <summary>
        /// Filled from the lobby reply's game_list and enable_version, and read by the WorkFlow
        /// steps.
        /// </summary>
        string[] m_strCheckGameIDList = null;
        string m_strCheckAppVersion = null;

        /// <summary>
        /// In-flight guard for the battle-list request; its callback clears it.
        /// </summary>
        bool m_bIsReqTourHistoryInfoProc = false;
        string m_strPlayerSelectRoomID = null;
        int m_strPlayerSelectExtendRound = 1;

        /// <summary>
        /// Copy of SoundCtrl.Instance.SoundSwitch, refreshed once a second by SyncUpdate.
        /// </summary>
        bool m_bIsSoundOn = true;

        /// <summary>
        /// In-flight guard for the winner-list request; its callback clears it.
        /// </summary>
        bool m_bIsReqUpdateWinnerWaiting = false;

        /// <summary>
        /// One-shot gate. Update starts the tutorial only after both the lobby reply and the room
        /// reply have set their flags, and m_bCanShowTutorial keeps it from starting twice.
        /// </summary>
        bool m_bCanShowTutorial = true;
        bool m_bLobbyInfoIsBack = false;
        bool m_bRoomInfoIsBack = false;
        #endregion

        #region UnityMethod

        private void Awake()
        {
            // The timer and the top bar are built in Awake so both exist before Start and Update
            // run.
            m_RoomUpdataTimer = new Timer();

            BuildTopbar();
        }

        // Use this for initialization
        void Start()
        { 
            Instance = this;
            // 改變Topbar外觀
            MonoSingleton<TopBarMainRoot>.Instance.ChangeTopBarType();
            // Resets the workflow state. The loading overlay stays up until the lobby reply hides
            // it.
            m_WorkFlow = WorkFlow.Idle;
            SetLoadingActive(true);
            m_bIsProccessing = false;

            // StartUp sends the first requests after a short delay; SyncUpdate loops for as long
            // as the object lives.
            StartCoroutine(StartUp());
            StartCoroutine(SyncUpdate());

            m_AudioMgr.PlayMusic(0, true, true);

            m_iShowTutorialJoinRoomID = -1;
            m_iShowTutorialLeftTimeRoomID = -1;

            // StartUp does not request room info. m_fRoomUpdataFrequency starts at -1, so Update
            // will not poll either, and room info first arrives when ReloadGameRoomInfo is called,
            // for example through this static callback.
            PKTourCtrl.s_GetPKFreePassRewardCallback += ReloadGameRoomInfo;

            if (JallaNia.GameLogic_Lobby.Instance != null)
            {
                JallaNia.GameLogic_Lobby.Instance.ResetFishData();
            }
        }

        // Update is called once per frame
        void Update()
        {
            // Because ReloadGameRoomInfo sets the frequency to -1, this fires once per interval
            // and then stays off until the next room reply stores a new frequency and resets the
            // timer.
            if (m_fRoomUpdataFrequency > 0 && m_RoomUpdataTimer.IsAbove(m_fRoomUpdataFrequency, false))
            {
                ReloadGameRoomInfo();
            }

            if (m_bCanShowTutorial && m_bRoomInfoIsBack && m_bLobbyInfoIsBack)
            {
                // Cleared before the tutorial starts, so it runs once per lobby instance even
                // though later room reloads set m_bRoomInfoIsBack again.
                m_bCanShowTutorial = false;

                FHPKTutorialCtrl.Instance.iFreePassRoomID = m_iShowTutorialJoinRoomID;
                FHPKTutorialCtrl.Instance.iLeftTimeRoomID = m_iShowTutorialLeftTimeRoomID;

                FHPKTutorialCtrl.Instance.GoToStep(0);
            }
        }

       private void OnDestroy()
        {
            Instance = null;
            // The event is static, so without this unsubscribe it would keep calling into a
            // destroyed lobby.
            PKTourCtrl.s_GetPKFreePassRewardCallback -= ReloadGameRoomInfo;
        }


        // update on second for check check seldom change logic
        IEnumerator SyncUpdate()
        {
            while (true)
            {
                if (SoundCtrl.Instance.SoundSwitch != m_bIsSoundOn)
                {
                    m_bIsSoundOn = SoundCtrl.Instance.SoundSwitch;
                }
                yield return new WaitForSeconds(1);
            }
        }

        /// <summary>
        /// Room info is not requested here; see the subscription in Start.
        /// </summary>
        IEnumerator StartUp()
        {
            yield return new WaitForSeconds(0.1f);
            ReqTourLobbyInfo();
            PKTourCtrl.Instance.ReqGetFreePassReward();
            ReqUpdateUserBattleList();
            ReqUpdateWinnerList();
        }
        /// <summary>
        /// Walks the queued steps, re-checking the current one every 0.5 s until GetNextFlow gives
        /// Idle. For example, with only CheckAppVersion queued and an outdated app, it opens the
        /// update message, switches to Proccessing, polls until CheckAppVersionCallback sets
        /// m_bIsDone, then finds the queue empty, ends the loop and clears m_bIsProccessing so the
        /// next AddWorkFlow starts a new run.
        /// </summary>
        IEnumerator Proccess()
        {
            GetNextFlow();

            while (m_WorkFlow != WorkFlow.Idle)
            {
                switch (m_WorkFlow)
                {
                    case WorkFlow.CheckAppVersion:

                        // An empty version means there is nothing to check, so the step is
                        // skipped.
                        if (!string.IsNullOrEmpty(m_strCheckAppVersion))
                        {
                            if (CheckAppVersion(m_strCheckAppVersion))
                            {
                                GetNextFlow();
                            }
                            else
                            {
                                // CheckAppVersion has opened the update message, so wait for its
                                // callback.
                                m_WorkFlow = WorkFlow.Proccessing;
                            }
                        }
                        else
                        {
                            GetNextFlow();
                        }
                        break;
                    case WorkFlow.CheckGameDownload:

                        if (m_strCheckGameIDList != null && (m_strCheckGameIDList.Length > 0))
                        {
                            // After starting the download check, the step waits in Proccessing
                            // until m_bIsDone is set.
                            this.CheckSlotGameDownload(m_strCheckGameIDList);
                            m_WorkFlow = WorkFlow.Proccessing;
                        }
                        else
                        {
                            GetNextFlow();
                        }
                        break;

                    case WorkFlow.Proccessing:

                        if (m_bIsDone == true)
                        {
                            GetNextFlow();
                        }
                        break;
                }
                yield return new WaitForSeconds(0.5f);
            }

            // Cleared only after the loop ends, so steps added meanwhile are handled by this same
            // run.
            m_bIsProccessing = false;
        }
        #endregion

        #region Proccess

        /// <summary>
        /// A missing or empty queue gives Idle, which ends Proccess. m_bIsDone is cleared only for
        /// real steps, so a queued Idle or Proccessing entry does not throw away a completion
        /// already signalled.
        /// </summary>
        private void GetNextFlow()
        {
            if ((m_WorkFlowQueue != null) && (m_WorkFlowQueue.Count > 0))
            {
                m_WorkFlow = m_WorkFlowQueue.Dequeue();
                if (m_WorkFlow != WorkFlow.Idle && m_WorkFlow != WorkFlow.Proccessing)
                {
                    m_bIsDone = false;
                }
            }
            else
            {
                m_WorkFlow = WorkFlow.Idle;
            }
        }

        public void AddWorkFlow(WorkFlow workFlow)
        {
            if (m_WorkFlowQueue == null)
            {
                m_WorkFlowQueue = new Queue<WorkFlow>(m_MaxWorkFlowCnt);
            }

            m_WorkFlowQueue.Enqueue(workFlow);

            if (m_bIsProccessing == false)
            {
                m_bIsProccessing = true;
                StartCoroutine(Proccess());
            }
        }
        #endregion

        public void CheckSlotGameDownload(string[] checkGameIDList)
        {
            if (PKTourDownloadProc.Instance.IsAllGameExists(checkGameIDList) == false)
            {
                JSON msgData = new JSON();
                msgData["status"] = PKTourUpdateMsg.Status.AskGameDownload;
                msgData["game_id_list"] = checkGameIDList;
            }
        }
        private void CheckSlotGameDownloadCallback(string msgName)
        {
            if ("UpdateMsg" == msgName)
            {
                m_bIsDone = true;
            }
        }

        /// <summary>
        /// Returns true when no update is needed: verifyVersion is empty, or
        /// BaseFunc.CompareVersion of the running version against it is 0 or more. Otherwise it
        /// opens the UpdateMsg window with CheckAppVersionCallback and returns false, which the
        /// CheckAppVersion step takes as a reason to wait.
        /// </summary>
        public bool CheckAppVersion(string verifyVersion)
        {
            string version = DeviceInfo.GameRealVersion();
            bool bIsVerifyVersionValid = false;

            if (!string.IsNullOrEmpty(verifyVersion) && (BaseFunc.CompareVersion(version, verifyVersion) < 0))
            {
                bIsVerifyVersionValid = true;
            }

            if(bIsVerifyVersionValid == false)
            {
                return true;
            }

            JSON data = new JSON();
            data["status"] = PKTourUpdateMsg.Status.AppUpdate;
            FHPKTourWindowHandler.Instance.OpenMsg("UpdateMsg", data, CheckAppVersionCallback);

            return false;
        }

        /// <summary>
        /// Returns false when the server gave no enable_version. Otherwise it returns
        /// CheckAppVersion's result, which may also open the update message as a side effect.
        /// </summary>
        public bool IsAppVersionVerify()
        {
            if (!string.IsNullOrEmpty(m_strCheckAppVersion))
            {
                return CheckAppVersion(m_strCheckAppVersion);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The window handler calls back with the message name; only UpdateMsg marks the waiting
        /// step as done.
        /// </summary>
        private void CheckAppVersionCallback(string msgName)
        {
            if ("UpdateMsg" == msgName)
            {
                m_bIsDone = true;
            }
        }

        public bool HaveRewardMsg()
        {
            return false;
        }

        #region SetObj

        public void SetLoadingActive(bool active)
        {
            m_Loading.SetActive(active);
        }

        /// <summary>
        /// Can only hide the loading overlay: passing false, or true while the overlay is already
        /// hidden, changes nothing.
        /// </summary>
        public void SetLookingForActive(bool active)
        {
            if (active && m_Loading.activeSelf)
            {
                m_Loading.SetActive(!active);
            }
        }
        #endregion

        #region Getprize
        /// <summary>
        /// Plays the coin animation only while DragonCtrl.State shows this lobby; otherwise it just
        /// returns to the PK lobby. The four coroutines run in parallel: coins fly for about 1.5 s,
        /// and at 2 s the result window closes while the new balance is stored and shown.
        /// </summary>
        public void GetPrizeCallback(double _userBalance, Transform _coinTrans)
        {
            if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER_PK_TOURNAMENT_LOBBY)
            {
                FHPKTourCtrl.Instance.PlaySound(PKTourDefine.SOUND.COIN_FLY, false);
                StartCoroutine(CollectCoin(_coinTrans));
                StartCoroutine(CloseResultWindow());
                StartCoroutine(CloseCoinCollect());
                StartCoroutine(CountingCoinNum(_userBalance));
            }
            else
            {
                FHPKTourCtrl.Instance.ToPKLobby();
            }
        }
        /// <summary>
        /// Moves the first path point to the prize transform and, when it exists, the third to the
        /// top bar's coin symbol; the second point is left as set up.
        /// </summary>
        IEnumerator CollectCoin(Transform _coinTrans)
        {
            // 收集座標
            CoinCreator.worldPath[0].position = _coinTrans.position;

            if (CoinCreator.worldPath[2] != null)
            {
                CoinCreator.worldPath[2].position = TopBarMainRoot.MonoRef.GetCoinSymbolTransform().position;
            }

            // 收集Coin
            for (int i = 0; i < 10; i++)
            {
                // The sounds start once, before the first coin. Ten coins play 0.15 s apart, about
                // 1.5 s in all.
                if (i == 0)
                {
                    PrefabSingleton<CommSound>.Instance.PlaySound(CommSound.SOUND_ID.COIN_OUT);
                    PrefabSingleton<CommSound>.Instance.PlaySoundLoop(CommSound.SOUND_ID.COIN_BLING);
                }
                yield return new WaitForSeconds(0.15f);
                CoinCreator.Play(false);


            }
        }
        IEnumerator CloseResultWindow()
        {
            yield return new WaitForSeconds(2);
            FHPKTourWindowHandler.Instance.CloseMsg("FHBattleResult", 0);
        }
        IEnumerator CountingCoinNum(double _userBalance)
        {
            yield return new WaitForSeconds(2);

            FHPKTourCtrl.Instance.PlaySound(PKTourDefine.SOUND.COIN_ADD, false);

            // The balance goes into UserData first, so the top bar shows the same value that later
            // reads of m_dCoinNum return.
            UserData.Instance.m_dCoinNum = _userBalance;
            TopBarMainRoot.MonoRef.UpdateCoinBank(UserData.Instance.m_dCoinNum, true);
        }
        IEnumerator CloseCoinCollect()
        {
            yield return new WaitForSeconds(5);
        }
        #endregion

        /// <summary>
        /// Public entry point that still passes through the in-flight guard.
        /// </summary>
        public void ReloadUserBattleList()
        {
            ReqUpdateUserBattleList();
        }

        #region Topbar
        [SerializeField]
        public GameObject m_TopBarRoot;
        GameObject m_TopbarObj = null;

        /// <summary>
        /// Loads the MainTopBar prefab from Resources and parents it under m_TopBarRoot; if the
        /// prefab is missing it logs an error and m_TopbarObj stays null.
        /// </summary>
        void BuildTopbar()
        {
            UnityEngine.Object retObj = Resources.Load("MainTopBar");
            if (retObj == null)
            {
                Debug.LogError("Topbar prefab resource is not found");
                return;
            }

            m_TopbarObj = UnityEngine.Object.Instantiate(retObj) as GameObject;
            m_TopbarObj.transform.parent = m_TopBarRoot.transform;
            // Scale and position are reset after parenting so the bar sits at the root's origin at
            // unit scale.
            m_TopbarObj.transform.localScale = Vector3.one;
            m_TopbarObj.transform.localPosition = Vector3.zero;
        }
        #endregion

        #region PK
        #region -- Lobby Setting --

        // 判斷該Window LookingBG是否需要開啟音樂
        public void ElseBGMStartOnWindow(bool _isOn)
        {
            // Passes the inverted flag as PlayMusic's second argument for lobby track 0.
            if (m_AudioMgr != null)
                m_AudioMgr.PlayMusic(0, !_isOn, true);
        }

        /// <summary>
        /// The reply is handled in ReqTourLobbyInfoCallback.
        /// </summary>
        private void ReqTourLobbyInfo()
        {
            JSON jsonData = new JSON();
            jsonData["lang"] = LanguageCtrl.Instance.GetAnnounceLangCodeForServer(string.Empty);
            jsonData["battle_type"] = "fish";
            Send(CMD.PK_GET_LOBBY_INFO, jsonData, CmdData.LEVEL.NOMRAL, ReqTourLobbyInfoCallback);
        }
        private void ReqTourLobbyInfoCallback(string arkType, Ark.ArkClient.ResultStatus status, JSON arkData, string sn, Ark.ArkConnModule www, JSON extraLocalData)
        {
            // Unity's overloaded == treats a destroyed object as null, so a reply that arrives
            // after the lobby is gone stops here.
            if (this == null)
            {
                Debug.LogError("FHPKTourLobby is null!");
                return;
            }
            if (status != Ark.ArkClient.ResultStatus.OK || arkData == null)
            {
                Debug.LogError("伺服器回傳異常,跳錯誤返回大廳");
                return;
            }

            JSON retCode = arkData.ToJSON("status");
            int iRetID = retCode.ToInt("id");
            string sRetMsg = retCode.ToString("msg");

            JSON retData = arkData.ToJSON("data");
            if (iRetID != 0 || retData == null)
            {
                Debug.LogError("伺服器回傳異常,跳錯誤返回大廳");
                FHPKTourCtrl.Instance.HandleErrorStatus(iRetID, sRetMsg);

                // Only for status id 813 is the loading overlay hidden after the error is handled;
                // for other ids it stays up.
                if (iRetID == 813)
                {
                    SetLoadingActive(false);
                }

                return;
            }

            JSON userData = retData.ToJSON("user_info");
            int ticket = userData.ToInt("ticket");
            SetLobbyTicketNum(ticket);
            UserData.Instance.m_dCoinNum = userData.ToDouble("coin");
            TopBarMainRoot.MonoRef.UpdateCoinBank(UserData.Instance.m_dCoinNum, false);

            // 購買Button狀態
            if (retData.fields.ContainsKey("is_special_sale"))
            {
                // is_special_sale is optional; without it the buy button keeps its current style.
                bool isSpecial = retData.ToBoolean("is_special_sale");
                m_FHTicketInfoCtrl.SetBuyTicketButtonStyle(isSpecial ? "Special" : "Normal");
            }

            // game_list is only stored here, for a CheckGameDownload step. enable_version also
            // queues the CheckAppVersion step when it is present.
            m_strCheckGameIDList = retData.ToArray<string>("game_list");
            m_strCheckAppVersion = retData.ToString("enable_version");
            string[] tipCache = retData.ToArray<string>("tip_list");
            FHPKTourCtrl.Instance.SetLoadingTipList(tipCache);

            if (!string.IsNullOrEmpty(m_strCheckAppVersion))
            {
                AddWorkFlow(WorkFlow.CheckAppVersion);
            }

            SetLoadingActive(false);

            // One half of the tutorial gate checked in Update.
            m_bLobbyInfoIsBack = true;
        }


        public void SetLobbyTicketNum(int iAmount)
        {
            m_FHTicketInfoCtrl.SetTicketNum(iAmount);
        }

        /// <summary>
        /// Called from Update, from the free-pass callback and from outside. Setting the frequency
        /// to -1 pauses polling until the reply brings a new interval.
        /// </summary>
        public void ReloadGameRoomInfo()
        {
            m_fRoomUpdataFrequency = -1;

            ReqTourGameRoomInfo();
        }
        private void ReqTourGameRoomInfo()
        {
            JSON jsonData = new JSON();
            jsonData["battle_type"] = "fish";
            jsonData["lang"] = LanguageCtrl.Instance.GetDeviceLangCode();

            Send(CMD.PK_UPDATE_ROOM_INFO, jsonData, CmdData.LEVEL.NOMRAL, ReqUpdateRoomInfoCallback);
        }
        private void ReqUpdateRoomInfoCallback(string arkType, Ark.ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
        {
            if (this == null)
            {
                Debug.LogError("FHPKTourLobby is null!");
                return;
            }
            if (status != Ark.ArkClient.ResultStatus.OK || arkData == null)
            {
                Debug.LogError("伺服器回傳異常,處理一下錯誤訊息");
                return;
            }

            JSON retCode = arkData.ToJSON("status");
            int iRetID = retCode.ToInt("id");
            string sRetMsg = retCode.ToString("msg");

            JSON retData = arkData.ToJSON("data");
            if (iRetID != 0 || retData == null)
            {
                Debug.LogError("Server return Error, ID : " + iRetID.ToString() + ", Error message : " + sRetMsg);
                FHPKTourCtrl.Instance.HandleErrorStatus(iRetID, sRetMsg);
                return;
            }

            m_RoomUpdataTimer.Reset();
            // Read as a whole number of seconds; a value of 0 leaves Update polling off until the
            // next call to ReloadGameRoomInfo.
            m_fRoomUpdataFrequency = retData.ToInt("update_frequency");
            string battleType = retData.ToString("cur_battle_type");
            BattleType cur_battleType;
            // Any value other than slots or table falls back to FISH.
            if (battleType == "slots") cur_battleType = BattleType.SLOTS;
            else if (battleType == "table") cur_battleType = BattleType.TABLE;
            else cur_battleType = BattleType.FISH;

            JSON[] roomInfoJSON = retData.ToArray<JSON>("room_list");

            RoomData[] roomDataList = new RoomData[roomInfoJSON.Length];
            for (int i = 0; i < roomInfoJSON.Length; i++)
            {
                RoomData roomData = new RoomData();

                string tmpRoomType = roomInfoJSON[i].ToString("room_type");
                // Unknown room types map to High here, while the battle list maps them to Low.
                if (tmpRoomType == "low") roomData.m_matchRoomType = MatchRoomType.Low;
                else if (tmpRoomType == "mid") roomData.m_matchRoomType = MatchRoomType.Middle;
                else roomData.m_matchRoomType = MatchRoomType.High;

                // m_iRoomID is the room's index in this reply, the same index used for the
                // tutorial room IDs; m_sRoomID holds the server's ID.
                roomData.m_iRoomID = i;
                roomData.m_sRoomID = roomInfoJSON[i].ToString("room_id");
                roomData.m_sRoomName = roomInfoJSON[i].ToString("room_name");
                roomData.m_iNeedTicket = roomInfoJSON[i].ToInt("basic_ticket");
                roomData.m_dPrizePool = roomInfoJSON[i].ToDouble("prize_pool");
                roomData.m_dPrizeAry = roomInfoJSON[i].ToArray<double>("prize_list");
                // The fields below are optional; when one is absent, RoomData keeps the value it
                // was constructed with.
                if (roomInfoJSON[i].fields.ContainsKey("pkpass_left_time"))
                {
                    roomData.m_iFreePassLeftTime = roomInfoJSON[i].ToInt("pkpass_left_time");
                }
                if (roomInfoJSON[i].fields.ContainsKey("take_interval"))
                {
                    roomData.m_iGetTicketInterval = roomInfoJSON[i].ToInt("take_interval");
                }
                if (roomInfoJSON[i].fields.ContainsKey("max_pkpass_limit"))
                {
                    roomData.m_iFreePassMaxLimit = roomInfoJSON[i].ToInt("max_pkpass_limit");
                }
                if (roomInfoJSON[i].fields.ContainsKey("pkpass_final_date"))
                {
                    roomData.m_dFreePassFinalDate = roomInfoJSON[i].ToDouble("pkpass_final_date");
                }
                if (roomInfoJSON[i].fields.ContainsKey("free_pass_run_out"))
                {
                    roomData.m_bFreePassRunOut = roomInfoJSON[i].ToBoolean("free_pass_run_out");
                    // The VIP popup shows only when free passes have run out, the VIP level is 1
                    // or below, and the saved DAILY_FREE_PASS flag is not yet 1. Setting the flag
                    // to 1 afterwards stops later reloads from showing it again.
                    if (roomInfoJSON[i].ToBoolean("free_pass_run_out") && UserData.Instance.m_iVIPLv <= 1 && Local.GetInt(SaveType.DAILY_FREE_PASS) != 1)
                    {
                        JSON jsonOption = new JSON();
                        jsonOption.fields.Add("isfrombuywindow", false);
                        string[] TipIconCashe = new string[] { PurchaseDiscountTabPage.TipIcon.DailyFreePass.ToString() };
                        jsonOption.fields.Add("tipicon", TipIconCashe);
                        PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.VIP_ALL_INFO_MESSAGE, jsonOption, true);
                        Local.SetInt(SaveType.DAILY_FREE_PASS, 1);
                    }
                }
                if (roomInfoJSON[i].fields.ContainsKey("combine_fee"))
                {
                    JSON comineFee = roomInfoJSON[i].ToJSON("combine_fee");
                    if (comineFee.fields.ContainsKey("ticket"))
                    {
                        roomData.m_iCombineTicket = comineFee.ToInt("ticket");
                    }

                    if (comineFee.fields.ContainsKey("freepass"))
                    {
                        roomData.m_iCombineFreePass = comineFee.ToInt("freepass");
                    }
                }

                // Each extend_ticket entry is copied into an ExtendTicket, keeping the reply's
                // order.
                JSON[] extendTicket = roomInfoJSON[i].ToArray<JSON>("extend_ticket");
                roomData.m_ExtendTicket = new ExtendTicket[extendTicket.Length];
                for (int et = 0; et < extendTicket.Length; et++)
                {
                    ExtendTicket ticket = new ExtendTicket();
                    ticket.m_iBeginRound = extendTicket[et].ToInt("begin_round");
                    ticket.m_iTicket = extendTicket[et].ToInt("ticket");
                    ticket.m_bIsSale = extendTicket[et].ToBoolean("is_sale");
                    roomData.m_ExtendTicket[et] = ticket;
                }

                roomDataList[i] = roomData;

                // The last matching room wins. With rooms 0 to 2 where rooms 0 and 2 have
                // m_iCombineTicket 0, the join-room index ends at 2. If no room matches, each
                // index keeps its earlier value.
                if (roomData.m_iCombineTicket == 0)
                {
                    m_iShowTutorialJoinRoomID = i;
                }
                if (roomData.m_iFreePassLeftTime > 0)
                {
                    m_iShowTutorialLeftTimeRoomID = i;
                }
            }

            m_FHPKTourRoomsCtrl.Init(cur_battleType, roomDataList);

            // Set on every reply, but Update reads it for the tutorial only once.
            m_bRoomInfoIsBack = true;
        }


        /// <summary>
        /// Returns at once while a request is out; otherwise it sends with IGNORE_BUT_RETRY and
        /// leaves clearing the guard to the callback.
        /// </summary>
        private void ReqUpdateUserBattleList()
        {
            if (m_bIsReqTourHistoryInfoProc)
            {
                return;
            }

            m_bIsReqTourHistoryInfoProc = true;

            JSON jsonData = new JSON();
            jsonData["battle_type"] = "fish";
            Send(CMD.PK_UPDATE_USER_BATTLE_LIST, jsonData, CmdData.LEVEL.IGNORE_BUT_RETRY, ReqUpdateUserBattleListCallback);
        }
        
        public void ReqUpdateUserBattleListCallback(string arkType, Ark.ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
        {
            // Cleared first, so the early returns below do not block later requests.
            m_bIsReqTourHistoryInfoProc = false;

            if (this == null)
            {
                Debug.LogError("FHPKTourLobby is null!");
                return;
            }
            if (status != Ark.ArkClient.ResultStatus.OK || arkData == null)
            {
                Debug.LogError("伺服器回傳異常,處理一下錯誤訊息");
                return;
            }

            JSON retCode = arkData.ToJSON("status");
            int iRetID = retCode.ToInt("id");
            string sRetMsg = retCode.ToString("msg");

            JSON retData = arkData.ToJSON("data");
            if (iRetID != 0 || retData == null)
            {
                Debug.LogError("Server return Error, CMD : ReqUpdateUserBattleListCallback, ID : " + iRetID.ToString() + ", Error message : " + sRetMsg);
                FHPKTourCtrl.Instance.HandleErrorStatus(iRetID, sRetMsg);
                return;
            }

            // A positive update_frequency reschedules this request by method name after that many
            // seconds, and CancelInvoke keeps only one call pending. Renaming
            // ReqUpdateUserBattleList would silently stop the polling. A zero or missing interval
            // ends polling until ReloadUserBattleList is called.
            float updateFrequency = retData.ToFloat("update_frequency");
            if (updateFrequency > 0 && this != null)
            {
                CancelInvoke("ReqUpdateUserBattleList");
                base.Invoke("ReqUpdateUserBattleList", updateFrequency);
            }

            JSON[] matchStateInfoJSON = retData.ToArray<JSON>("user_battle_list");
            MatchStateData[] matchStateList = new MatchStateData[matchStateInfoJSON.Length];
            for (int i = 0; i < matchStateInfoJSON.Length; i++)
            {
                MatchStateData matchStateData = new MatchStateData();
                matchStateData.m_strBattleID = matchStateInfoJSON[i].ToString("battle_id");

                string battle_type = matchStateInfoJSON[i].ToString("battle_type");
                MatchType _battleType;
                // Anything other than slots counts as FISHING, and unknown room types become Low.
                if (battle_type == "slots") _battleType = MatchType.SLOTS;
                else _battleType = MatchType.FISHING;
                matchStateData.m_type = _battleType;

                MatchRoomType _roomType;
                string roomtype = matchStateInfoJSON[i].ToString("room_type");
                if (roomtype == "high") _roomType = MatchRoomType.High;
                else if (roomtype == "mid") _roomType = MatchRoomType.Middle;
                else _roomType = MatchRoomType.Low;
                matchStateData.m_RoomType = _roomType;

                // When opponent_user_info is absent, the opponent fields keep their constructed
                // values.
                if (matchStateInfoJSON[i].fields.ContainsKey("opponent_user_info"))
                {
                    JSON opponent_user_info = matchStateInfoJSON[i].ToJSON("opponent_user_info");
                    if (opponent_user_info != null)
                    {
                        matchStateData.m_sOpponentUserID = opponent_user_info.ToString("user_id");
                        matchStateData.m_sOpponentName = opponent_user_info.ToString("nickname");
                        matchStateData.m_sOpponentCountry = opponent_user_info.ToString("country");
                        JSON third_party_info = opponent_user_info.ToJSON("third_party_info");
                        if (third_party_info != null)
                        {
                            string type = third_party_info.ToString("type");
                            switch (type)
                            {
                                // Only twitter and wechat also read pic_url; unknown types fall
                                // back to GUEST.
                                case "guest":
                                
                                    matchStateData.m_OpponentThirdPartyType = ThirdPartyType.GUEST;
                                    break;
                                case "facebook":
                                    matchStateData.m_OpponentThirdPartyType = ThirdPartyType.FACEBOOK;
                                    break;
                                case "twitter":
                                    matchStateData.m_OpponentThirdPartyType = ThirdPartyType.TWITTER;
                                    matchStateData.m_sOpponentThirdPartyPicUrl = third_party_info.ToString("pic_url");
                                    break;
                                case "dalverex":
                                    matchStateData.m_OpponentThirdPartyType = ThirdPartyType.DALVEREX;
                                    break;
                                case "wechat":
                                    matchStateData.m_OpponentThirdPartyType = ThirdPartyType.WECHAT;
                                    matchStateData.m_sOpponentThirdPartyPicUrl = third_party_info.ToString("pic_url");
                                    break;
                                default:
                                    matchStateData.m_OpponentThirdPartyType = ThirdPartyType.GUEST;
                                    break;
                            }
                            matchStateData.m_sOpponentPicID = third_party_info.ToString("id");
                        }
                        else
                        {
                            matchStateData.m_OpponentThirdPartyType = ThirdPartyType.GUEST;
                            matchStateData.m_sOpponentPicID = string.Empty;
                        }
                    }
                    else {matchStateData.m_sOpponentUserID = string.Empty;}
                }

                matchStateData.m_iCurrentRound = matchStateInfoJSON[i].ToInt("round_no");
                matchStateData.m_dMyScore = matchStateInfoJSON[i].ToDouble("player_score");
                matchStateData.m_dOpponentScore = matchStateInfoJSON[i].ToDouble("opponent_score");
                // status is cast straight to MatchState, so the server's integer values must match
                // the enum.
                matchStateData.m_state = (MatchState)(matchStateInfoJSON[i].ToInt("status"));

                // Only the fields each state needs are read: resume data while in progress, the
                // retry countdown for Retry, and the coin reward when Finished.
                if (matchStateData.m_state == MatchState.InProgress)
                {

                    matchStateData.m_iCountDownTime = matchStateInfoJSON[i].ToInt("resume_left_time");
                    matchStateData.m_strResumeGameID = matchStateInfoJSON[i].ToString("resume_game_id");
                    matchStateData.m_strResumeGameName = matchStateInfoJSON[i].ToString("resume_game_name");
                }
                else if (matchStateData.m_state == MatchState.Retry)
                {
                    matchStateData.m_iCountDownTime = matchStateInfoJSON[i].ToInt("retry_left_time");
                }
                else if (matchStateData.m_state == MatchState.Finished)
                {
                    matchStateData.m_dReward = matchStateInfoJSON[i].ToDouble("coin_reward");
                }


                // No win result is read while a match is in progress or waiting for an opponent.
                if (matchStateData.m_state != MatchState.InProgress && matchStateData.m_state != MatchState.WaitingOpponent)
                {
                    matchStateData.m_ResultState = (ResultState)(matchStateInfoJSON[i].ToInt("player_win_result"));
                }





                matchStateList[i] = matchStateData;
            }

            m_FHPKTourMatchesStateCtrl.UpdateData(matchStateList);
        }


        /// <summary>
        /// Replaces any scheduled poll with one 2 s from now; the in-flight guard in
        /// ReqUpdateWinnerList still applies.
        /// </summary>
        public void ForceUpdateWinnerList()
        {
            CancelInvoke("ReqUpdateWinnerList");
            Invoke("ReqUpdateWinnerList", 2);
        }
        private void ReqUpdateWinnerList()
        {
            if (m_bIsReqUpdateWinnerWaiting)
            {
                return;
            }

            m_bIsReqUpdateWinnerWaiting = true;

            JSON jsonData = new JSON();
            jsonData["battle_type"] = "fish";
            Send(CMD.PK_UPDATE_WINNER_LIST, jsonData, CmdData.LEVEL.IGNORE_BUT_RETRY, ReqUpdateWinnerListCallback);
        }
        private void ReqUpdateWinnerListCallback(string arkType, Ark.ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
        {
            // Cleared first, so the early returns below do not block later requests.
            m_bIsReqUpdateWinnerWaiting = false;

            if (this == null)
            {
                Debug.LogError("FHPKTourLobby is null!");
                return;
            }
            if (status != Ark.ArkClient.ResultStatus.OK || arkData == null)
            {
                Debug.LogError("伺服器回傳異常,處理一下錯誤訊息");
                return;
            }

            JSON retCode = arkData.ToJSON("status");
            int iRetID = retCode.ToInt("id");
            string sRetMsg = retCode.ToString("msg");

            JSON retData = arkData.ToJSON("data");
            if (iRetID != 0 || retData == null)
            {
                // Unlike the other callbacks, an error here is logged with code 106999 and not
                // passed to HandleErrorStatus.
                LogCtrl.Instance.AddErrorLog(ErrorType.CMD_ERROR, 106999);
                Debug.LogError("伺服器回傳異常,跳錯誤返回大廳");
                return;
            }

            // Same by-name rescheduling as the battle list; a zero interval stops polling until
            // ForceUpdateWinnerList is called.
            float updateFrequency = retData.ToFloat("update_frequency");
            if (updateFrequency > 0 && this != null)
            {
                CancelInvoke("ReqUpdateWinnerList");
                base.Invoke("ReqUpdateWinnerList", updateFrequency);
            }


            JSON[] winnerListInfoJSON = retData.ToArray<JSON>("battle_winner_list");
            LeaderBoardPlayerData[] winnerList = new LeaderBoardPlayerData[winnerListInfoJSON.Length];
            for (int i = 0; i < winnerListInfoJSON.Length; i++)
            {
                LeaderBoardPlayerData winnerData = new LeaderBoardPlayerData();

                string tmpRoomType = winnerListInfoJSON[i].ToString("room_type");
                // Unknown room types map to High, as in the room list.
                if (tmpRoomType == "low") winnerData.m_matchRoomType = MatchRoomType.Low;
                else if (tmpRoomType == "mid") winnerData.m_matchRoomType = MatchRoomType.Middle;
                else winnerData.m_matchRoomType = MatchRoomType.High;

                winnerData.m_strBattleID = winnerListInfoJSON[i].ToString("battle_id");
                JSON opponent_user_info = winnerListInfoJSON[i].ToJSON("winner_user_info");
                winnerData.m_strName = opponent_user_info.ToString("nickname");
                winnerData.m_strCountry = opponent_user_info.ToString("country");
                winnerData.m_strUserID = opponent_user_info.ToString("user_id");
                // ThirdPartyDataParse writes the type, ID and picture URL straight into winnerData
                // through ref.
                JSON third_party_info = opponent_user_info.ToJSON("third_party_info");
                BaseFunc.ThirdPartyDataParse(third_party_info, ref winnerData.m_ThirdPartyType,
                    ref winnerData.m_strrThirdPartyID, ref winnerData.m_strThirdPartyPicUrl);

                winnerList[i] = winnerData;
            }
            m_FHPKTourLeaderBoardCtrl.UpdateData(winnerList);
        }
        #endregion
        #endregion


        #region Join Room
        /// <summary>
        /// Forwards to FHPKTourCtrl, with the optional free-pass count defaulting to 0.
        /// </summary>
        public void JoinGame(BattleType _battleType, string strRoomID, int iExtendRound, int iNeedTicket, int iFreePass = 0)
        {
            FHPKTourCtrl.Instance.JoinGame(_battleType, strRoomID, iExtendRound, iNeedTicket, iFreePass);
        }
        #endregion

        public void EnterGame(int iGameID)
        {
            Debug.LogError("Enter Game");
        }

        public void EnterFishGame()
        {
        }

        public void GotoLobby()
        {
        }

        #region Show Battle Result

        /// <summary>
        /// Empty IDs are ignored, and no new request is sent while FHPKTourCtrl is already fetching
        /// a battle result.
        /// </summary>
        public void ShowBattleResultCmd(string iBattleID)
        {
            if (!string.IsNullOrEmpty(iBattleID))
            {
                if (!FHPKTourCtrl.Instance.IsGettingBattleResult)
                {
                    FHPKTourCtrl.Instance.ReqGetBattleResult(iBattleID);
                }
            }
        }
        #endregion
    }
}
