/*
 * Builds and refreshes the daily mission page from a JSON payload. Root and ResetUI both go
 * through Launch, which parses the payload with ParserData into reward and mission lists plus a
 * countdown. On success it runs SetUI, which fills the countdown, reward boxes, progress bar and
 * mission rows in stages. Collecting a reward is sent through the controller made in Start. Its
 * reply comes back in OnCollectRewardCallback, which refreshes the matching box and plays
 * fly-to-wallet effects. Clean resets the visuals and destroys the mission rows, so a rebuild
 * starts from an empty list.
 */
namespace SolleZa
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using Debug = global::Debug;
    using BeginnersGuide;

    /// <summary>
    /// 每日任務 主頁
    /// </summary>
    public class EventSystem_DailyMissionMainPage : EventSystemPageBase
    {
        #region Serialize:
        [SerializeField] private CountDownTimer                         m_CountDownTimer;
        [SerializeField] private EventSystem_DailyMissionRewardItem[]   m_RewardBoxAry;
        [SerializeField] private EventSystem_DailyMissionMissionItem[]  m_MissionBoxAry;
        [SerializeField] private UISprite                               m_RewardScrollBarSprite;
        [SerializeField] private GameObject                             m_MissionGoTemp;
        [SerializeField] private Transform                              m_MissionListCreateRoot;
        [SerializeField] private UIGrid                                 m_MissionListGrid;
        #endregion

        #region Const:
        // 紅色長度固定值
        private int[]   REWARD_SCROLL_VALUE = new int[] { 0, 110, 240, 370, 500, 640 };
        #endregion

        #region Private Variable:
        private Coroutine                           m_SetUICor              = null;
        /// <summary>
        /// Seconds left in the event; it starts negative until a payload has been parsed, and a
        /// value of 0 or less disables every collect button when the mission list is built.
        /// </summary>
        private double                              m_dCountDownTime        = -1.0f;
        /// <summary>
        /// Event identifier from the last payload, sent back with each collect request.
        /// </summary>
        private string                              m_sEvent                = string.Empty;
        private List<DailyMissionRewardData>        m_RewardDataList        = null;
        private List<DailyMissionMissoinData>       m_MissionDataList       = null;
        private EventSystem_DailyMissionCtrl        m_Ctrl                  = null;
        #endregion

        #region MonoBehaviour:
        // Use this for initialization
        public override void Start () {
            base.Start();

            this.m_Ctrl = new EventSystem_DailyMissionCtrl();

            // Registration needs the controller made just above, so the order of these two lines
            // matters.
            this.RegisterAction();

            // Set Format
            this.m_CountDownTimer.m_TimeFormat = CountDownTimer.TimeFormat.TRY_DD_HH_MM_ss;
        }
        
        // This function is called when the MonoBehaviour will be destroyed.
        private void OnDestroy() {
	        this.UnregisterAction();

            this.m_Ctrl = null;
        }
        #endregion

        #region Init UI:
        public override void Clean()
        {
            base.Clean();

            // countdown
            m_CountDownTimer.m_TimerLabel.color = Color.white;

            // reward box
            for (int i = 0; i < m_RewardBoxAry.Length; i++)
            {
                m_RewardBoxAry[i].Clean();
            }

            // mission box
            if (m_MissionBoxAry != null)
            {
                for (int i = 0; i < m_MissionBoxAry.Length; i++)
                {
                    if (m_MissionBoxAry[i] == null)
                        continue;

                    // Item Clean destroys the row's GameObject, so this loop is what removes the
                    // mission rows built by SetMissionListData.
                    m_MissionBoxAry[i].Clean();
                }
            }
        }

        #region Register:
        private void RegisterAction()
        {
            // Ctrl
            m_Ctrl.m_OnCollectDailyMissionReward += OnCollectRewardCallback;
        }

        private void UnregisterAction()
        {
            // Ctrl
            m_Ctrl.m_OnCollectDailyMissionReward -= OnCollectRewardCallback;

            // Count Down
            m_CountDownTimer.CleanCallback(OnCountDownOverCallback);
        }
        #endregion

        #region Show UI:
        public override void Root(JSON _JsData, EventSystemMessageWindow _EventSystemMessageWindow)
        {
            base.Root(_JsData, _EventSystemMessageWindow);

            this.Launch(_JsData);
        }

        public override void ResetUI(JSON _JsData)
        {
            base.ResetUI(_JsData);

            this.Launch(_JsData);
        }

        private void Launch(JSON _JsData)
        {
            bool isParserDataSuccessed = this.ParserData(_JsData);
            if (isParserDataSuccessed == false)
            {                
                // A failed parse leaves the previous UI in place and only shows an error popup;
                // the page-shown log event below is still written either way.
                PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, "DailyMission Data Error ");
            }
            else
            {
                // Stops a staged build still running from an earlier Launch so two builds cannot
                // fill the same widgets at once.
                if (this.m_SetUICor != null)
                    StopCoroutine(this.m_SetUICor);
                this.m_SetUICor = StartCoroutine(SetUI());
            }

            // Log 
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.EVENTSYSTEM_SHOW_DAILY_MISSION_PAGE);
        }

        private IEnumerator SetUI()
        {
            // Two end-of-frame waits separate each stage so the widgets filled in one stage get
            // frames to update before the next stage runs; listeners on m_OnSetUIFinish are told
            // only after all four stages.
            WaitForEndOfFrame _Wait = new WaitForEndOfFrame();

            // CountDown
            SetCountDownTimer();
            yield return _Wait;
            yield return _Wait;

            // Reward List
            SetRewardListData();
            yield return _Wait;
            yield return _Wait;

            // Reward Bar
            SetRewardBarData();
            yield return _Wait;
            yield return _Wait;

            // Mission List            
            SetMissionListData();            
            yield return _Wait;
            yield return _Wait;

            // Action
            if (this.m_OnSetUIFinish != null)
                this.m_OnSetUIFinish();
        }

        private void SetCountDownTimer()
        {
            // Count Down
            m_CountDownTimer.CleanCallback(OnCountDownOverCallback);
            // The page callback is cleared and then registered again, so each Launch leaves
            // exactly one registration as far as this page is concerned.
            m_CountDownTimer.SetCountDownTime(m_dCountDownTime, OnCountDownOverCallback);
            m_CountDownTimer.StartCounting();
        }

        private void SetRewardListData()
        {
            for (int i = 0; i < m_RewardBoxAry.Length; i++)
            {
                // Boxes without matching data, either beyond the list's end or null, keep whatever
                // they showed before.
                if (i < m_RewardDataList.Count && m_RewardDataList[i] != null)
                {
                    m_RewardBoxAry[i].Root(m_RewardDataList[i]);
                }                
            }
        }

        private void SetRewardBarData()
        {
            // Both collectable and already collected rewards count as reached, and together they
            // set how far the bar fills.
            int iCanCollectPage = 0; // 已經達成的獎勵
            for (int i = 0; i < m_RewardDataList.Count; i++)
            {
                if (m_RewardDataList[i]._Status == DailyMissionRewardData.Status.CAN_COLLECT
                    || m_RewardDataList[i]._Status == DailyMissionRewardData.Status.COLLECTED)
                {
                    iCanCollectPage++;
                }
            }

            // 紅色長度
            if (iCanCollectPage < REWARD_SCROLL_VALUE.Length)
            {
                // If the reached count is 6 or more it falls outside the table, and the width set
                // earlier is kept.
                m_RewardScrollBarSprite.width = REWARD_SCROLL_VALUE[iCanCollectPage];
            }

            // 如果都沒有完成的話, active = false; 反之, active = true
            if (iCanCollectPage == 0)
            {
                m_RewardScrollBarSprite.enabled = false;
            }
            else
            {
                m_RewardScrollBarSprite.enabled = true;
            }
        }

        private void SetMissionListData()
        {
            if (m_MissionDataList == null)
                return;

            // The new array replaces the old references, so the rows from an earlier build are
            // only destroyed if Clean ran before this point.
            m_MissionBoxAry = null;
            m_MissionBoxAry = new EventSystem_DailyMissionMissionItem[m_MissionDataList.Count];
            for (int i = 0; i < m_MissionDataList.Count; i++)
            {
                // Create
                Transform tfBox = GameObject.Instantiate(m_MissionGoTemp, m_MissionListCreateRoot).transform;
                tfBox.localPosition  = Vector3.zero;
                tfBox.localScale     = Vector3.one;
                // The sibling order follows the data order so the grid lays the rows out in list
                // order when Reposition runs.
                tfBox.SetSiblingIndex(i);

                // Show Data
                m_MissionBoxAry[i] = tfBox.gameObject.GetComponent<EventSystem_DailyMissionMissionItem>();
                m_MissionBoxAry[i].Root(m_MissionDataList[i]);
            }

            m_MissionListGrid.Reposition();

            // Disable 所有 RewardBox Btn
            if (m_dCountDownTime <= 0)
            {
                for (int i = 0; i < m_RewardBoxAry.Length; i++)
                {
                    // When the event time is already up at build time, the boxes are disabled here
                    // as well, matching what the countdown-over callback does.
                    m_RewardBoxAry[i].SetCollectBtnEnable(false);
                }
            }
        }

        private EventSystem_DailyMissionRewardItem FindRewardBoxByRewardNo(int _iNo)
        {
            for (int i = 0; i < m_RewardBoxAry.Length; i++)
            {
                // Linear scan that returns the first box whose data has this reward number, or
                // null if none matches.
                if (m_RewardBoxAry[i].Data.iRewardNo == _iNo)
                {
                    return m_RewardBoxAry[i];
                }
            }

            return null;
        }
        #endregion

        #region Callback Function:
        private void OnCountDownOverCallback()
        {
            Debug.Log("[Event] DailyMission On CountDownOver ", Debug.PrintLevel.all);

            // 變色
            m_CountDownTimer.m_TimerLabel.color = Color.red;

            // Disable 所有 RewardBox Btn
            for (int i = 0; i <  m_RewardBoxAry.Length; i++)
            {
                m_RewardBoxAry[i].SetCollectBtnEnable(false);
            }
        }

        private void OnCollectRewardCallback(DailyMissionRewardData _RewardData, JSON _DataJs)
        {
            // A reply missing either the reward or its JSON is ignored entirely, including the
            // guide step at the end.
            if (_RewardData == null || _DataJs == null)
                return;
            

            // update data
            EventSystem_DailyMissionRewardItem _TargetBox = this.FindRewardBoxByRewardNo(_RewardData.iRewardNo);
            if (_TargetBox != null)
            {
                // The box is re-rooted with the updated reward data, which refreshes its status
                // after collection.
                _TargetBox.Root(_RewardData);
            }

            // fly
            if (_DataJs.fields.ContainsKey("delta_balance") && _TargetBox != null)
            {
                JSON _BalanceJs = _DataJs.ToJSON("delta_balance");

                // coin
                if (_BalanceJs.fields.ContainsKey("coin") && _BalanceJs.ToDouble("coin") > 0)
                {
                    double dFlyCoin = _BalanceJs.ToDouble("coin");
                    this.m_MainWindow.PlayFlyCoin(_TargetBox.transform, dFlyCoin);
                }

                // gem
                if (_BalanceJs.fields.ContainsKey("gem") && _BalanceJs.ToDouble("gem") > 0)
                {
                    double dFlyGem = _BalanceJs.ToDouble("gem");
                    this.m_MainWindow.PlayFlyGem(_TargetBox.transform, dFlyGem);
                }

                // ticket
                if (_BalanceJs.fields.ContainsKey("ticket") && _BalanceJs.ToDouble("ticket") > 0)
                {
                    double dFlyTicket = _BalanceJs.ToDouble("ticket");
                    this.m_MainWindow.PlayFlyTicket(_TargetBox.transform, dFlyTicket);
                }

                // item
                if (_BalanceJs.fields.ContainsKey("bag_item") && _BalanceJs.ToDouble("bag_item") > 0)
                {
                    // Items fly without an amount; only the presence of a positive bag_item count
                    // matters.
                    this.m_MainWindow.PlayFlyItem(_TargetBox.transform);
                }
            }
            
            // 新手教學
            StartCoroutine(this.BeginnersGuideShow());
        }

        /// <summary>
        /// 新手教學的Delay處理
        /// </summary>
        /// <returns></returns>
        private IEnumerator BeginnersGuideShow()
        {
            // 跑新手教學的特效
            BeginnersGuideController.MonoRef.Transit("StepMI-DailyMissionReward", 0 );

            // 等待一段時間
            yield return new WaitForSeconds(1.5f);

            // ChangeState
            BeginnersGuideController.MonoRef.Transit("StepMI-DailyMissionRewardWaiting", 0);
        }
        #endregion
        #endregion

        #region Public Callback:
        public void ClickCollectReward(int _iRewardID)
        {
            // The event ID from the most recent parse goes with the request; the reply arrives
            // through OnCollectRewardCallback.
            m_Ctrl.SendCollectDailyMissionReward(_iRewardID, this.m_sEvent);
        }

        public void ClickMission(int _iMissionID, bool _isTriggerFinish)
        {
        }
        #endregion

        #region ParserData:
        private bool ParserData(JSON _JsData)
        {
            if (_JsData == null)
            {
                return false;
            }


            // Check Key
            Dictionary<string, object> dicJsKey = _JsData.fields;

            // Reward List
            if (!dicJsKey.ContainsKey("reward_list"))
            {
                // Both reward_list and mission_list are required; event is optional and defaults
                // to empty, while count_down_time is read without a key check.
                return false;
            }

            // Mission List
            if (!dicJsKey.ContainsKey("mission_list"))
            {
                return false;
            }

            if(dicJsKey.ContainsKey("event"))
            {
                this.m_sEvent = _JsData.ToString("event");                
            }
            else
            {
                this.m_sEvent = string.Empty;
            }

            // CountDown Time
            m_dCountDownTime = _JsData.ToDouble("count_down_time");

            // Reward List
            bool isAlreadyHave = false;
            if (this.m_RewardDataList != null)
                this.m_RewardDataList.Clear();

            // The lists are rebuilt from scratch on every parse, so entries from an earlier
            // payload never carry over.
            this.m_RewardDataList = new List<DailyMissionRewardData>();
            JSON[] aryRewardJs = _JsData.ToArray<JSON>("reward_list");
            for (int i = 0; i < aryRewardJs.Length; i++)
            {
                DailyMissionRewardData _RewardData = new DailyMissionRewardData(aryRewardJs[i]);
                this.m_RewardDataList.Add(_RewardData);

                if (_RewardData._Status == DailyMissionRewardData.Status.CAN_COLLECT )
                {
                    isAlreadyHave = true;
                }
            }

            // 新手教學 見面禮
            if(isAlreadyHave)
            {
                // The guide step receives 0 when at least one reward is collectable and 1 when
                // none is.
                BeginnersGuideController.MonoRef.Transit("StepMI-WaitingToEnterDailyMissionAndCheck", 0);
            }
            else
            {
                BeginnersGuideController.MonoRef.Transit("StepMI-WaitingToEnterDailyMissionAndCheck", 1);
            }

            // Mission List
            if (this.m_MissionDataList != null)
                this.m_MissionDataList.Clear();

            this.m_MissionDataList = new List<DailyMissionMissoinData>();
            JSON[] aryMissionJs = _JsData.ToArray<JSON>("mission_list");
            for (int i = 0; i < aryMissionJs.Length; i++)
            {
                DailyMissionMissoinData _MissionData = new DailyMissionMissoinData(aryMissionJs[i]);
                this.m_MissionDataList.Add(_MissionData);
            }            

            return true;
        }
        #endregion
    }  
}
