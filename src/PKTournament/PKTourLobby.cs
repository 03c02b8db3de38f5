/*
 * Drives the tournament lobby screen. On start it shows a loading panel and, after a short delay,
 * sends requests for lobby info, a free-pass reward, the player's battle list and the winner list;
 * each server callback parses its JSON reply into data arrays for the rooms, matches-state, ticket
 * and leaderboard controllers. Room info refreshes through a Timer polled in Update, while the
 * battle and winner lists reschedule themselves with Invoke at the interval the server returns. A
 * small queue of WorkFlow steps, drained by one coroutine at a time, runs checks such as the app
 * version that may wait on a message window's close callback. The tutorial starts once, only after
 * both the lobby and room replies have arrived.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace PKTournament
{
    public class PKTourLobby : PKTourBase
    {
        /// <summary>
        /// Steps the Proccess coroutine can run. It acts on CheckAppVersion, CheckGameDownload and
        /// Proccessing, where Proccessing waits for m_bIsDone; Idle ends its loop.
        /// </summary>
        public enum WorkFlow
        {
            Idle,
            CheckGameDownload,
            CheckAppVersion,
            ShowBattleResult,
            ShowMsg,
            Proccessing,
        };

        /// <summary>
        /// Set in Start and cleared in OnDestroy, so it is null before Start has run and after the
        /// lobby is destroyed.
        /// </summary>
        public static PKTourLobby Instance;

        public GameObject m_Loading;
        public PKTourRoomsCtrl m_PKTourRoomsCtrl;
        public PKTourMatchesStateCtrl m_PKTourMatchesStateCtrl;
        public TicketInfoCtrl m_TicketInfoCtrl;
        public PKTourLeaderBoardCtrl m_PKTourLeaderBoardCtrl;
        public GameObject m_LookingForPlayerLoading;
        
        /// <summary>
        /// Only the starting capacity of the queue; a Queue grows past it, so it does not cap how
        /// many steps can be added.
        /// </summary>
        private int m_MaxWorkFlowCnt = 5;
        private WorkFlow m_WorkFlow = WorkFlow.Idle;
        /// <summary>
        /// Created lazily by the first AddWorkFlow call; GetNextFlow treats null the same as empty
        /// and returns Idle.
        /// </summary>
        private Queue<WorkFlow> m_WorkFlowQueue = null;
        /// <summary>
        /// True while a Proccess coroutine is running. AddWorkFlow checks it so that only one
        /// coroutine drains the queue at a time.
        /// </summary>
        bool m_bIsProccessing = false;
        /// <summary>
        /// Set to true by the message close callbacks and cleared when GetNextFlow dequeues a real
        /// step, so a Proccessing step waits only for the window opened by its own step.
        /// </summary>
        bool m_bIsDone = false;
        private bool m_bIsSoundOn = true;

        public FireworkManager CoinCreator;
        public AudioCtrlManager m_AudioMgr;

		/// <summary>
		/// Seconds between room-info reloads, taken from the server's update_frequency. Any value
		/// of 0 or below turns polling off in Update; ReloadGameRoomInfo sets it to -1 so no second
		/// request fires while one is pending.
		/// </summary>
		private float m_fRoomUpdataFrequency = -1;
		
        private int m_iAskGameID = -1;
        
        private int m_strPlayerSelectExtendRound = 1;

        private string[] m_strCheckGameIDList;
		private string m_strCheckAppVersion;

        /// <summary>
        /// Guard that keeps at most one battle-list request in flight; it is cleared at the top of
        /// the callback, whatever the reply.
        /// </summary>
        private bool m_bIsReqTourHistoryInfoProc = false;
        private string m_strPlayerSelectRoomID;

        /// <summary>
        /// Same single-request guard for the winner list, cleared at the top of
        /// ReqUpdateWinnerListCallback.
        /// </summary>
        private bool m_bIsReqUpdateWinnerWaiting = false;




        #region Tutorial

        /// <summary>
        /// Index in the room array handed to the tutorial; it stays -1 if no room matches the rule
        /// in the room callback.
        /// </summary>
        public int m_iShowTutorialJoinRoomID;
        
        public int m_iShowTutorialLeftTimeRoomID;
        
        /// <summary>
        /// Measures time since the last successful room reply; the callback resets it and Update
        /// compares it with m_fRoomUpdataFrequency.
        /// </summary>
        private Timer m_RoomUpdataTimer;
        
        #endregion
        
        /// <summary>
        /// Runs before Start, so the timer exists before Update first polls it and the top bar
        /// prefab is instantiated before Start changes the top bar type.
        /// </summary>
        private void Awake()
        {
            m_RoomUpdataTimer = new Timer();
            BuildTopbar();
        }

        private enum Sound
        {
            COIN_FLY,
            COIN_ADD = 2,
        };

        // Use this for initialization
        void Start()
        {
            Instance = this;

            TopBarMainRoot.Instance.ChangeTopBarType();
            
            m_WorkFlow = WorkFlow.Idle;
            // The loading panel stays up until the lobby-info callback hides it on success, or for
            // one specific error ID; transport failures leave it showing.
            SetLoadingActive(true);

            m_bIsProccessing = false;
            // StartUp sends the first requests; SyncUpdate runs for the object's lifetime, copying
            // the sound switch once per second.
            StartCoroutine(StartUp());
            StartCoroutine(SyncUpdate());

            m_AudioMgr.PlayMusic(0, true, true);

            m_iShowTutorialJoinRoomID = -1;
            m_iShowTutorialLeftTimeRoomID = -1;

            // A free-pass reward from PKTourCtrl triggers a room reload. The handler is removed in
            // OnDestroy because a static event would otherwise keep calling into the destroyed
            // lobby.
            PKTourCtrl.s_GetPKFreePassRewardCallback += ReloadGameRoomInfo;
        }

        private bool m_bCanShowTutorial = true;
        private bool m_bLobbyInfoIsBack = false;
        private bool m_bRoomInfoIsBack = false;
        
        // Update is called once per frame
        void Update()
        {
            // Example: with a frequency of 30, once the timer passes 30 s the rooms reload.
            // ReloadGameRoomInfo sets the frequency to -1, so this branch stays quiet until the
            // reply resets the timer and restores the frequency.
            if( m_fRoomUpdataFrequency > 0 )
            {
                if( m_RoomUpdataTimer.IsAbove( m_fRoomUpdataFrequency ) )
                {
                    ReloadGameRoomInfo();
                }
            }

            // Runs only once. Until both the lobby and room replies have set their flags it
            // returns early every frame, and after that it clears m_bCanShowTutorial so the step
            // is not repeated.
            if (m_bCanShowTutorial)
            {
                if (!m_bRoomInfoIsBack || !m_bLobbyInfoIsBack) return;

                m_bCanShowTutorial = false;

                // Passes the room indexes chosen while the room list was parsed; either may be -1
                // if no room qualified.
                PKTutorialCtrl.Instance.iFreePassRoomID = m_iShowTutorialJoinRoomID;
                PKTutorialCtrl.Instance.iLeftTimeRoomID = m_iShowTutorialLeftTimeRoomID;
                
                PKTutorialCtrl.Instance.GoToStep((int)PK_TUTORIAL_STEP.PK_HOW_TO_PLAY);
            }
        }

        void OnDestroy()
        {
            Instance = null;
            PKTourCtrl.s_GetPKFreePassRewardCallback -= ReloadGameRoomInfo;
        }

        /// <summary>
        /// Loops until the coroutine stops with the object, re-reading SoundCtrl's switch every
        /// second into m_bIsSoundOn.
        /// </summary>
        IEnumerator SyncUpdate()
		{
			while (true)
			{
				if (SoundCtrl.Instance.SoundSwitch != m_bIsSoundOn)
				{
                    m_bIsSoundOn = SoundCtrl.Instance.SoundSwitch;
                }
 
				yield return new WaitForSeconds(1f);
			}
		}

        /// <summary>
        /// initial
        /// </summary>
        /// <returns></returns>
        IEnumerator StartUp()
        {
            // Waits 0.1 s before sending the lobby requests.
            yield return new WaitForSeconds(0.1f);

            ReqTourLobbyInfo();

            // 第一次進拿獎勵
            PKTourCtrl.Instance.ReqGetFreePassReward();

            ReqUpdateUserBattleList();

            ReqUpdateWinnerList();
        }

        /// <summary>
        /// Takes the first queued step, then re-evaluates the current step every half second until
        /// it becomes Idle. Example: with a queue of [CheckAppVersion] and an old client, the step
        /// moves to Proccessing; when the update message closes, m_bIsDone turns true, GetNextFlow
        /// finds the queue empty and returns Idle, the loop ends and m_bIsProccessing is cleared so
        /// the next AddWorkFlow starts a new coroutine.
        /// </summary>
        IEnumerator Proccess()
        {

            GetNextFlow();
            while (m_WorkFlow != WorkFlow.Idle)
            {
                switch (m_WorkFlow)
                {
                    case WorkFlow.CheckAppVersion:
                        if (!string.IsNullOrEmpty(m_strCheckAppVersion))
                        {
                            // A current version opens no message, so the step ends at once;
                            // otherwise it waits for the message's close callback to set m_bIsDone.
                            if (CheckAppVersion(m_strCheckAppVersion))
                                GetNextFlow();
                            else
                                m_WorkFlow = WorkFlow.Proccessing;
                        }
                        else
                        {
                            GetNextFlow();
                        }
                        break;
                    case WorkFlow.CheckGameDownload:
                        // A null or empty game list skips the step; otherwise the step waits in
                        // Proccessing until something sets m_bIsDone.
                        if (m_strCheckGameIDList != null && m_strCheckGameIDList.Length > 0)
                        {
                            CheckSlotGameDownload(m_strCheckGameIDList);
                            m_WorkFlow = WorkFlow.Proccessing;
                        }
                        else
                        {
                            GetNextFlow();
                        }
                        break;
                    case WorkFlow.Proccessing:
                        if (m_bIsDone)
                        {
                            GetNextFlow();
                        }
                        break;
                }

                yield return new WaitForSeconds(0.5f);
            }
            m_bIsProccessing = false;
        }

        /// <summary>
        /// An empty or missing queue yields Idle, which ends the Proccess loop. m_bIsDone is reset
        /// only when a real step is dequeued, so the step cannot finish on a flag left over from an
        /// earlier window.
        /// </summary>
        void GetNextFlow()
        {
            if (m_WorkFlowQueue != null && m_WorkFlowQueue.Count > 0)
            {
                m_WorkFlow = m_WorkFlowQueue.Dequeue();
                if (m_WorkFlow != WorkFlow.Idle && m_WorkFlow != WorkFlow.Proccessing)
                    m_bIsDone = false;
            }
            else
            {
                m_WorkFlow = WorkFlow.Idle;
            }

        }

        /// <summary>
        /// Enqueues the step and starts Proccess only if none is running; a step added while one
        /// runs is picked up when the current step finishes.
        /// </summary>
        public void AddWorkFlow(WorkFlow workFlow)
        {
            if (m_WorkFlowQueue == null)
                m_WorkFlowQueue = new Queue<WorkFlow>(m_MaxWorkFlowCnt);

            m_WorkFlowQueue.Enqueue(workFlow);

            if (!m_bIsProccessing)
            {
                m_bIsProccessing = true;
                StartCoroutine(Proccess());
            }
        }

        public void CheckSlotGameDownload(string[] checkGameIDList)
        {
            if (!PKTourDownloadProc.Instance.IsAllGameExists(checkGameIDList))
            {
                JSON json = new JSON();
                json["status"] = PKTourUpdateMsg.Status.AskGameDownload;
                json["game_id_list"] = checkGameIDList;
            }
        }
        /// <summary>
        /// Only a close of the window named "UpdateMsg" counts; closes of any other window are
        /// ignored.
        /// </summary>
        void CheckSlotGameDownloadCallback(string msgName)
        {
            if ("UpdateMsg" == msgName)
            {
                m_bIsDone = true;
            }
        }

        /// <summary>
        /// 檢查是否為可玩版本
        /// </summary>
        /// <param name="verifyVersion"></param>
        public bool CheckAppVersion(string verifyVersion)
        {
            string cliVersion = DeviceInfo.GameRealVersion();
            bool bVersionOld = false;
            if (!string.IsNullOrEmpty(verifyVersion))
            {
                int result = BaseFunc.CompareVersion(cliVersion, verifyVersion);
                if (result < 0)
                    bVersionOld = true;
            }

            if (!bVersionOld)
                return true;

            JSON json = new JSON();
            json["status"] = PKTourUpdateMsg.Status.AppUpdate;
            PKTourWindowHandler.Instance.OpenMsg("UpdateMsg", json, CheckAppVersionCallback);

            return false;
        }

        /// <summary>
        /// Calling this can open the update message, just as the queued CheckAppVersion step does.
        /// </summary>
        public bool IsAppVersionVerify()
        {
            if (!string.IsNullOrEmpty(m_strCheckAppVersion))
                return CheckAppVersion(m_strCheckAppVersion);

            // not check if null
            return false;
        }

        /// <summary>
        /// Setting m_bIsDone lets a step waiting in Proccessing move on to the next queued step.
        /// </summary>
        void CheckAppVersionCallback(string msgName)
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
        #region Actions

        /// <summary>
        /// The two loading panels are exclusive: turning one on hides the other, while turning one
        /// off leaves the other as it was.
        /// </summary>
        public void SetLoadingActive(bool active)
        {
            m_Loading.SetActive(active);
            if (active && m_LookingForPlayerLoading.activeSelf == true)
            {
                m_LookingForPlayerLoading.SetActive(!active);
            }
        }

        public void SetLookingForActive(bool active)
        {
            m_LookingForPlayerLoading.SetActive(active);
            if (active && m_Loading.activeSelf == true)
            {
                m_Loading.SetActive(!active);
            }
        }

        /// <summary>
        /// 帶入玩家獲勝後金錢數字與sprite轉換按鈕
        /// </summary>
        public void GetPrizeCallback(double _userBalance, Transform _coinTrans)
        {
            if (DragonCtrl.State == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY)
            {
                PKTourCtrl.Instance.PlaySound(PKTourDefine.SOUND.COIN_FLY, false);

                StartCoroutine(CollectCoin(_coinTrans));

                StartCoroutine(CloseResultWindow());

                StartCoroutine(CloseCoinCollect());

                StartCoroutine(CountingCoinNum(_userBalance));
            }
            else
            {
                PKTourCtrl.Instance.ToPKLobby();
            }
        }

        /// <summary>
        /// The coin path runs from worldPath[0], placed at the clicked transform, to worldPath[2],
        /// placed on the top bar's coin symbol when that slot is set. Ten bursts 0.15 s apart give
        /// about 1.5 s of coins, and the sounds start only before the first wait.
        /// </summary>
        IEnumerator CollectCoin(Transform _coinTrans)
        {
            CoinCreator.worldPath[0].position = _coinTrans.position;

            if (CoinCreator.worldPath[2] != null)
            {
                CoinCreator.worldPath[2].position = TopBarMainRoot.MonoRef.GetCoinSymbolTransform().position;
            }

            for (int i = 0; i < 10; i++)
            {
                if (i == 0)
                {
                    PrefabSingleton<CommSound>.Instance.PlaySound(CommSound.SOUND_ID.COIN_OUT);
                    PrefabSingleton<CommSound>.Instance.PlaySoundLoop(CommSound.SOUND_ID.COIN_BLING);
                }

                yield return new WaitForSeconds(0.15f);
                CoinCreator.Play();
            }
        }

        IEnumerator CloseResultWindow()
        {
            yield return new WaitForSeconds(2);

            PKTourWindowHandler.Instance.CloseMsg("BattleResult", 0f);
        }

        /// <summary>
        /// The balance is written after the same 2 s delay used to close the result window, then
        /// pushed to the top bar's coin bank.
        /// </summary>
        IEnumerator CountingCoinNum(double _userBalance)
        {
            yield return new WaitForSeconds(2);
        
            PKTourCtrl.Instance.PlaySound(PKTourDefine.SOUND.COIN_ADD, false);

            UserData.Instance.m_dCoinNum = _userBalance;
        
            TopBarMainRoot.MonoRef.UpdateCoinBank(UserData.Instance.m_dCoinNum, true);
        }

        IEnumerator CloseCoinCollect()
        {

            yield return new WaitForSeconds(5);
        }

        public void ReloadUserBattleList()
        {
            ReqUpdateUserBattleList();
        }
        #endregion

        public GameObject m_TopBarRoot;
        GameObject m_TopbarObj;
        /// <summary>
        /// Loads the MainTopBar prefab from Resources and parents it under m_TopBarRoot, resetting
        /// scale and position so it sits at the root's origin. If the prefab is missing it logs and
        /// returns, leaving m_TopbarObj null.
        /// </summary>
        void BuildTopbar()
        {
            Object TopbarObj = Resources.Load("MainTopBar");

            if (TopbarObj == null)
            {
                Debug.LogError("Topbar prefab resource is not found");
                return;
            }

            m_TopbarObj = Instantiate(TopbarObj) as GameObject;

            m_TopbarObj.transform.parent = m_TopBarRoot.transform;
            m_TopbarObj.transform.localScale = Vector3.one;
            m_TopbarObj.transform.localPosition = Vector3.zero;
        }

        /// <summary>
        /// On彈窗模式 音樂控制
        /// </summary>
        /// <param name="_isOn"></param>
        public void ElseBGMStartOnWindow(bool _isOn)
        {
            if (m_AudioMgr != null)
                m_AudioMgr.PlayMusic(0, !_isOn, true);
        }

        #region Sent CMD

        /// <summary>
        /// Sent CMD to Server for Game Info
        /// </summary>
        void ReqTourLobbyInfo()
        {
            JSON data = new JSON();
            data["lang"] = LanguageCtrl.Instance.GetAnnounceLangCodeForServer(string.Empty);
            Send(CMD.PK_GET_LOBBY_INFO, data, CmdData.LEVEL.NOMRAL, ReqTourLobbyInfoCallback);
        }

        void ReqTourLobbyInfoCallback(string arkType,
                                           Ark.ArkClient.ResultStatus status,
                                           JSON arkData, string sn,
                                           Ark.ArkConnModule www,
                                           JSON extraLocalData)
        {
            // A transport failure or null body only logs, so the loading panel stays up and the
            // tutorial flag is never set.
            if (status != Ark.ArkClient.ResultStatus.SUCCESS || arkData == null)
            {
                Debug.LogError("伺服器回傳異常,跳錯誤返回大廳");
                return;
            }
            // This reply nests id and msg under "status", unlike the room, battle and winner
            // replies, which read them at the top level.
            JSON status_data = arkData.ToJSON("status");

            int ID = status_data.ToInt("id");
            string errMsg = status_data.ToString("msg");
            JSON Data = arkData.ToJSON("data");
            if (ID != 0 || Data == null)
            {
                Debug.LogError("伺服器回傳異常,跳錯誤返回大廳");

                PKTourCtrl.Instance.HandleErrorStatus(ID, errMsg);
                // Only this error ID hides the loading panel; every other error leaves it shown
                // after HandleErrorStatus runs.
                if (ID == 813)
                {
                    SetLoadingActive(false);
                }

                return;
            }

            // 戰場票券數顯示
            JSON user = Data.ToJSON("user_info");
            int userTicket = user.ToInt("ticket");
            SetLobbyTicketNum(userTicket);

            // 玩家彩金
            UserData.Instance.m_dCoinNum = user.ToDouble("coin");
            TopBarMainRoot.MonoRef.UpdateCoinBank(UserData.Instance.m_dCoinNum, false);

            // 購票按鈕樣式
            if (Data.fields.ContainsKey("is_special_sale"))
            {
                bool isSpecial = Data.ToBoolean("is_special_sale");
                m_TicketInfoCtrl.SetBuyTicketButtonStyle(isSpecial ? "Special" : "Normal");
            }

            //Check game id list
            m_strCheckGameIDList = Data.ToArray<string>("game_list");

            m_strCheckAppVersion = Data.ToString("enable_version");

            // loading tip
            string[] loadingTipAry = Data.ToArray<string>("tip_list");
            PKTourCtrl.Instance.SetLoadingTipList(loadingTipAry);

            // The version check is queued only when the server sends a required version.
            if (!string.IsNullOrEmpty(m_strCheckAppVersion))
            {
                AddWorkFlow(PKTourLobby.WorkFlow.CheckAppVersion);
            }

            SetLoadingActive(false);


            // For Tutorial
            m_bLobbyInfoIsBack = true;
        }

        public void SetLobbyTicketNum(int iAmount)
        {
            m_TicketInfoCtrl.SetTicketNum(iAmount);
        }
        
        /// <summary>
        /// Turns polling off until the reply arrives, then sends the room request.
        /// </summary>
        public void ReloadGameRoomInfo()
        {
            m_fRoomUpdataFrequency = -1;
            ReqTourGameRoomInfo();
        }

        void ReqTourGameRoomInfo()
        {
            //房間資訊
            JSON data = new JSON();
            data["battle_type"] = "slots";
            data["lang"] = LanguageCtrl.Instance.GetDeviceLangCode();
            Send(CMD.PK_UPDATE_ROOM_INFO, data, CmdData.LEVEL.NOMRAL, ReqUpdateRoomInfoCallback);
        }

        void ReqUpdateRoomInfoCallback(string arkType,
                                       Ark.ArkClient.ResultStatus status,
                                       JSON arkData, string sn,
                                       Ark.ArkConnModule www,
                                       JSON extraLocalData)
        {
            if (status != Ark.ArkClient.ResultStatus.SUCCESS || arkData == null)
            {
                Debug.LogError("伺服器回傳異常,處理一下錯誤訊息");
                return;
            }
            
            // On an error reply polling stays at -1, so rooms do not refresh again until
            // ReloadGameRoomInfo is called, for example by the free-pass event.
            int ID = arkData.ToInt("id");
            string errMsg = arkData.ToString("msg");
            JSON Data = arkData.ToJSON("data");



            if (ID != 0 || Data == null)
            {
                Debug.LogError("Server return Error, CMD : ReqUpdateRoomInfoCallback, ID : " + ID.ToString() + ", Error message : " + errMsg);
                PKTourCtrl.Instance.HandleErrorStatus(ID, errMsg);
                return;
            }
            // 重置計時器
            m_RoomUpdataTimer.Reset();

            // 時間
            m_fRoomUpdataFrequency = Data.ToInt("update_frequency");

            // 遊戲種類
            string strBattleType = Data.ToString("cur_battle_type");
            BattleType koBattleType;
            // 遊戲種類資料
            if( strBattleType == "slots" )
            {
                koBattleType = BattleType.SLOTS;
            }
            else
            {
                koBattleType = BattleType.TABLE;
            }

            JSON[] roomDataAry = Data.ToArray<JSON>("room_list");
            RoomData[] roomDatas = new RoomData[roomDataAry.Length];

            for (int i = 0; i < roomDataAry.Length; i ++ )
            {
                RoomData roomData = new RoomData();
                // 房間種類
                string strRoomType = roomDataAry[i].ToString( "room_type" );
                // Unknown room types fall through to High here, while the battle list parse below
                // maps them to Low.
                if (strRoomType == "low")
                {
                    roomData.m_matchRoomType = MatchRoomType.Low;
                }
                else if (strRoomType == "mid")
                {
                    roomData.m_matchRoomType = MatchRoomType.Middle;
                }
                else
                {
                    roomData.m_matchRoomType = MatchRoomType.High;
                }
                // 階層ID
                roomData.m_iRoomID = i;

                // 階層ID
                roomData.m_sRoomID = roomDataAry[i].ToString( "room_id" );

                // 階層名稱
                roomData.m_sRoomName = roomDataAry[i].ToString( "room_name" );

                // 入場耗損戰場票
                roomData.m_iNeedTicket = roomDataAry[i].ToInt("basic_ticket");

                // 獎池
                roomData.m_dPrizePool = roomDataAry[i].ToDouble("prize_pool");
                
                // 獎金組
                roomData.m_dPrizeAry = roomDataAry[i].ToArray<double>("prize_list");
                
                // Each free-pass key is optional; a missing key leaves that RoomData field at its
                // initial value.
                if(roomDataAry[i].fields.ContainsKey("pkpass_left_time"))
                    {
                        // 免費入場券剩餘時間
                        roomData.m_iFreePassLeftTime = roomDataAry[i].ToInt("pkpass_left_time");
                    }
                    
                if(roomDataAry[i].fields.ContainsKey("take_interval"))
                    {
                        // 免費入場券領取CD
                        roomData.m_iGetTicketInterval = roomDataAry[i].ToInt("take_interval");
                    }
                    
                if(roomDataAry[i].fields.ContainsKey("max_pkpass_limit"))
                    {
                        // 免費入場券領取上限
                        roomData.m_iFreePassMaxLimit = roomDataAry[i].ToInt("max_pkpass_limit");
                    }

                if(roomDataAry[i].fields.ContainsKey("pkpass_final_date"))
                    {
                        // 免費入場券的到期時戳
                        roomData.m_dFreePassFinalDate = roomDataAry[i].ToDouble("pkpass_final_date");
                    }

                if(roomDataAry[i].fields.ContainsKey("free_pass_run_out")) 
                    {
                        // 免費入場券領取 boolean
                        roomData.m_bFreePassRunOut = roomDataAry[i].ToBoolean("free_pass_run_out");
                        
                        // 免費入場券用完才會跳黑卡折扣, 當天首次看到跳
                        if (roomDataAry[i].ToBoolean("free_pass_run_out") && UserData.Instance.m_iVIPLv <= 1 && Local.GetInt(SaveType.DAILY_FREE_PASS) != 1)
                        {
                            JSON fields = new JSON();
                            fields.fields.Add("isfrombuywindow", false);

                            string[] icontype = {PurchaseDiscountTabPage.TipIcon.DailyFreePass.ToString()};
                            
                            fields.fields.Add("tipicon", icontype);
                            
                            PopUpMessageCtrl.ShowMessage(
                                PopUpMessageCtrl.SocialPanelMessageType.VIP_ALL_INFO_MESSAGE, 
                                fields, 
                                true,
                                false, 
                                false);
                            
                            Local.SetInt(SaveType.DAILY_FREE_PASS, 1);
                        }                        
                    }                    
                    
                // 若免費券用完,合併支付的戰場票數
                if(roomDataAry[i].fields.ContainsKey("free_pass_run_out")) 
                    {
                        JSON combine_fee_json = roomDataAry[i].ToJSON("combine_fee");
                        
                        if(combine_fee_json.fields.ContainsKey("ticket"))
                        {
                            // 戰場票幾張
                            roomData.m_iCombineTicket = combine_fee_json.ToInt("ticket");
                        }

                        if(combine_fee_json.fields.ContainsKey("freepass"))
                        {
                            // 入場券幾張(始終為0)
                            roomData.m_iCombineFreePass = combine_fee_json.ToInt("freepass");
                        }
                    }

                // 延長台幣
                JSON[] extendAry = roomDataAry[i].ToArray<JSON>("extend_ticket");
                // One ExtendTicket per server tier, in the order the server sends them.
                roomData.m_ExtendTicket = new ExtendTicket[extendAry.Length];

                for (int j = 0; j < extendAry.Length; j ++ )
                {
                    ExtendTicket extendTicket = new ExtendTicket();

                    // 延長開始回合
                    extendTicket.m_iBeginRound = extendAry[j].ToInt("begin_round");

                    // 延長消耗戰場票
                    extendTicket.m_iTicket = extendAry[j].ToInt("ticket");

                    // 是否熱賣
                    extendTicket.m_bIsSale = extendAry[j].ToBoolean("is_sale");


                    roomData.m_ExtendTicket[j] = extendTicket;

                }

                roomDatas[i] = roomData;
                
                // The loop overwrites these indexes, so the last qualifying room wins; for
                // example, if rooms 0 and 1 both have a combine ticket of 0, the tutorial gets 1.
                if (roomData.m_iCombineTicket == 0)
                {
                    m_iShowTutorialJoinRoomID = i;
                }
                
                if (roomData.m_iFreePassLeftTime > 0)
                {
                    m_iShowTutorialLeftTimeRoomID = i;
                }


            }
            // Every room is passed in one call, then the flag Update waits on is set.
            m_PKTourRoomsCtrl.Init(koBattleType, roomDatas);

            m_bRoomInfoIsBack = true;
        }

        /// <summary>
        /// Returns at once while a previous request is in flight. The request is sent with the
        /// IGNORE_BUT_RETRY level, unlike the NOMRAL level used for the lobby and room requests.
        /// </summary>
        void ReqUpdateUserBattleList()
        {
            if( m_bIsReqTourHistoryInfoProc == true )
            {
                return;
            }

            m_bIsReqTourHistoryInfoProc = true;

            JSON data = new JSON();
            Send(CMD.PK_UPDATE_USER_BATTLE_LIST, data, CmdData.LEVEL.IGNORE_BUT_RETRY, ReqUpdateUserBattleListCallback);
        }

        public void ReqUpdateUserBattleListCallback(string arkType,
                                       Ark.ArkClient.ResultStatus status,
                                       JSON arkData, string sn,
                                       Ark.ArkConnModule www,
                                       JSON extraLocalData)
        {
            // Cleared before the status checks, so a failed reply does not block later requests.
            m_bIsReqTourHistoryInfoProc = false;

            if (status != Ark.ArkClient.ResultStatus.SUCCESS || arkData == null)
            {
                Debug.LogError("伺服器回傳異常,處理一下錯誤訊息");
                return;
            }

            int ID = arkData.ToInt("id");
            string errMsg = arkData.ToString("msg");
            JSON Data = arkData.ToJSON("data");

            if (ID != 0 || Data == null)
            {
                Debug.LogError("Server return Error, CMD : ReqUpdateUserBattleListCallback, ID : " + ID.ToString() + ", Error message : " + errMsg);
                PKTourCtrl.Instance.HandleErrorStatus(ID, errMsg);
                return;
            }

            float fUpdateFrequency = Data.ToFloat("update_frequency");

            // 是否定時更新
            if (fUpdateFrequency > 0 && this != null)
            {
                CancelInvoke("ReqUpdateUserBattleList");
                Invoke("ReqUpdateUserBattleList", fUpdateFrequency);
            }

            JSON[] forBattleAry = Data.ToArray<JSON>("user_battle_list");
            MatchStateData[] matchStateDatasAry = new MatchStateData[forBattleAry.Length];

            for (int i = 0; i < matchStateDatasAry.Length; i ++ )
            {
                MatchStateData matchStateData = new MatchStateData();

                // 戰場ID
                matchStateData.m_strBattleID = forBattleAry[i].ToString("battle_id");

                // 遊戲種類
                string strMatchType = forBattleAry[i].ToString( "battle_type" );
                if (strMatchType == "slots")
                {
                    matchStateData.m_type = MatchType.SLOTS;
                }
                else
                {
                    matchStateData.m_type = MatchType.FISHING;
                }

                // 房間等級
                string strRoomType = forBattleAry[i].ToString( "room_type" );
                // Unknown room types map to Low here.
                if (strRoomType == "high")
                {
                    matchStateData.m_RoomType = MatchRoomType.High;
                }
                else if (strRoomType == "mid")
                {
                    matchStateData.m_RoomType = MatchRoomType.Middle;
                }
                else
                {
                    matchStateData.m_RoomType = MatchRoomType.Low;
                }
                
                // 配對到對手資訊
                if (forBattleAry[i].fields.ContainsKey("opponent_user_info"))
                {
                    JSON oponentData = forBattleAry[i].ToJSON("opponent_user_info");

                    if (oponentData != null)
                    {
                        // 對手User ID
                        matchStateData.m_sOpponentUserID = oponentData.ToString("user_id");

                        // 對手暱稱
                            matchStateData.m_sOpponentName = oponentData.ToString("nickname");

                        // 對手國家
                            matchStateData.m_sOpponentCountry = oponentData.ToString("country");

                        // 對手第三方資訊
                        JSON thirdPartyData = oponentData.ToJSON("third_party_info");
                        if (thirdPartyData != null)
                        {
                            string strOpponentThirdPartyType = thirdPartyData.ToString("type");
                            switch (strOpponentThirdPartyType)
                            {
                                case "guest": matchStateData.m_OpponentThirdPartyType = ThirdPartyType.GUEST; break;
                                case "facebook": matchStateData.m_OpponentThirdPartyType = ThirdPartyType.FACEBOOK; break;
                                case "twitter":
                                    matchStateData.m_OpponentThirdPartyType = ThirdPartyType.TWITTER;
                                    matchStateData.m_sOpponentThirdPartyPicUrl = thirdPartyData.ToString("pic_url");
                                    break;
                                case "dalverex": matchStateData.m_OpponentThirdPartyType = ThirdPartyType.DALVEREX; break;
                                case "wechat":
                                    matchStateData.m_OpponentThirdPartyType = ThirdPartyType.WECHAT;
                                    matchStateData.m_sOpponentThirdPartyPicUrl = thirdPartyData.ToString("pic_url");
                                    break;
                                default: matchStateData.m_OpponentThirdPartyType = ThirdPartyType.GUEST; break;
                            }

                            matchStateData.m_sOpponentPicID = thirdPartyData.ToString("id");
                        }
                        else
                        {
                            matchStateData.m_OpponentThirdPartyType = ThirdPartyType.GUEST;
                            matchStateData.m_sOpponentPicID = string.Empty;
                        }
                    }
                    else
                    {
                        matchStateData.m_sOpponentUserID = string.Empty;
                    }
                }
                
                // 戰場對戰回合數
                matchStateData.m_iCurrentRound = forBattleAry[i].ToInt("round_no");

                // 玩家目前對戰分數
                matchStateData.m_dMyScore = forBattleAry[i].ToDouble("player_score");

                // 對手目前對戰分數
                matchStateData.m_dOpponentScore = forBattleAry[i].ToDouble("opponent_score");

                // 當前戰場狀態
                matchStateData.m_state = (MatchState)forBattleAry[i].ToInt("status");

                // 狀態(合併)
                if (matchStateData.m_state == MatchState.Resumable)
                {
                    // "可遊戲或重試倒數時間" 
                    matchStateData.m_iCountDownTime = forBattleAry[i].ToInt("resume_left_time");

                    // "可遊戲戳記game_id" 
                    matchStateData.m_strResumeGameID = forBattleAry[i].ToString("resume_game_id");

                    // "遊戲名稱
                    matchStateData.m_strResumeGameName = forBattleAry[i].ToString("resume_game_name");
                }
                else if (matchStateData.m_state == MatchState.Retry)
                {
                    // "可遊戲或重試倒數時間" 
                    matchStateData.m_iCountDownTime = forBattleAry[i].ToInt("retry_left_time");
                }
                else if (matchStateData.m_state == MatchState.Finished)
                {
                    // 獎金
                    matchStateData.m_dReward = forBattleAry[i].ToDouble("coin_reward");
                }

                /* 目前戰場狀態 */
                // 1.對戰中 可能顯示 等待對手，等待回結果 轉 show結果
                // 2.顯示結果
                if (matchStateData.m_state != MatchState.Resumable && matchStateData.m_state != MatchState.WaitingOpponent)
                {
                    // 對戰結果
                    matchStateData.m_ResultState = (ResultState)forBattleAry[i].ToInt("player_win_result");
                }

                // Set Data

                matchStateDatasAry[i] = matchStateData;

            }
            m_PKTourMatchesStateCtrl.UpdateData(matchStateDatasAry);
        }
        
        /// <summary>
        /// Replaces any pending scheduled refresh with one in 2 s; it is still skipped if a request
        /// is already in flight.
        /// </summary>
        public void ForceUpdateWinnerList()
        {
            CancelInvoke("ReqUpdateWinnerList");
            Invoke("ReqUpdateWinnerList", 2f);
        }

        void ReqUpdateWinnerList()
        {
            if (m_bIsReqUpdateWinnerWaiting) return;
            m_bIsReqUpdateWinnerWaiting = true;
            
            JSON data = new JSON();
            data["battle_type"] = "slots";
            Send(CMD.PK_UPDATE_WINNER_LIST, data, CmdData.LEVEL.IGNORE_BUT_RETRY, ReqUpdateWinnerListCallback);
        }

        void ReqUpdateWinnerListCallback(string arkType,
                                       Ark.ArkClient.ResultStatus status,
                                       JSON arkData, string sn,
                                       Ark.ArkConnModule www,
                                       JSON extraLocalData)
        {
            m_bIsReqUpdateWinnerWaiting = false;

            if (status != Ark.ArkClient.ResultStatus.SUCCESS || arkData == null)
            {
                Debug.LogError("伺服器回傳異常,處理一下錯誤訊息");
                return;
            }
            int ID = arkData.ToInt("id");
            string errMsg = arkData.ToString("msg");
            JSON Data = arkData.ToJSON("data");
            if (ID != 0 || Data == null)
            {
                // Errors here are logged with a fixed code and are not passed to
                // HandleErrorStatus, so no message is shown to the player.
                LogCtrl.Instance.AddErrorLog(ErrorType.CMD_ERROR, 106999, string.Empty, string.Empty);
                Debug.LogError("伺服器回傳異常,跳錯誤返回大廳");
                return;
            }

            float fUpdateFrequency = Data.ToFloat("update_frequency");

            // 是否定時更新
            if (fUpdateFrequency > 0 && this != null)
            {
                CancelInvoke("ReqUpdateWinnerList");
                Invoke("ReqUpdateWinnerList", fUpdateFrequency);
            }

            JSON[] winnerAry = Data.ToArray<JSON>("battle_winner_list");
            LeaderBoardPlayerData[] playerDataAry = new LeaderBoardPlayerData[winnerAry.Length];

            for (int i = 0; i < playerDataAry.Length; i ++ )
            {
                LeaderBoardPlayerData newPlayerData = new LeaderBoardPlayerData();

                // 房間等級
                string strRoomType = winnerAry[i].ToString("room_type");
                if (strRoomType == "low")
                {
                    newPlayerData.m_matchRoomType = MatchRoomType.Low;
                }
                else if (strRoomType == "mid")
                {
                    newPlayerData.m_matchRoomType = MatchRoomType.Middle;
                }
                else
                {
                    newPlayerData.m_matchRoomType = MatchRoomType.High;
                }

                // 戰場ID
                newPlayerData.m_strBattleID = winnerAry[i].ToString("battle_id");

                // 勝利者
                JSON wineerData = winnerAry[i].ToJSON("winner_user_info");
                
                // 玩家暱稱
                newPlayerData.m_strName = wineerData.ToString("nickname");

                // 玩家所在國家
                newPlayerData.m_strCountry = wineerData.ToString("country");

                // 玩家ID
                newPlayerData.m_strUserID = wineerData.ToString("user_id");

                // 玩家第三方資訊
                JSON thirdPartyData = wineerData.ToJSON("third_party_info");
                // The third-party type, id and picture URL are filled through ref parameters by
                // BaseFunc.ThirdPartyDataParse.
                BaseFunc.ThirdPartyDataParse(thirdPartyData, ref newPlayerData.m_ThirdPartyType, 
                                                             ref newPlayerData.m_strrThirdPartyID, 
                                                             ref newPlayerData.m_strThirdPartyPicUrl);

                // 加到玩家資料裡
                playerDataAry[i] = newPlayerData;

            }
            
            m_PKTourLeaderBoardCtrl.UpdateData(playerDataAry);
        }

        /// <summary>
        /// 開始對戰
        /// </summary>
        public void JoinGame(BattleType _battleType, string strRoomID, int iExtendRound, int iNeedTicket, int iFreePass = 0)
        {

            PKTourCtrl.Instance.JoinGame(_battleType, strRoomID, iExtendRound, iNeedTicket, iFreePass);
        }

        /// <summary>
        /// Enter Game
        /// </summary>
        public void EnterGame(int iGameID)
        {
            Debug.LogError("Enter Game");
        }

        /// <summary>
        /// Enter Fishing Game
        /// </summary>
        public void EnterFishGame()
        {
            
            
            
        }

       /// <summary>
        /// 離開
        /// </summary>
        public void GotoLobby()
        {
           
        }
        /// <summary>
        /// 看battle結果
        /// </summary>
        /// <param name="iBattleID"></param>
        public void ShowBattleResultCmd(string iBattleID)
        {
            if (!string.IsNullOrEmpty(iBattleID))
            {
                PKTourCtrl.Instance.ReqGetBattleResult(iBattleID);
            }
        }

        #endregion
    }
}
