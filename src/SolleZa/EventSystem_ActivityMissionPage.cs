/*
 * Builds an activity mission page from server JSON. Launch parses the data, then SetUI spreads its
 * work over several frames: timer, mission list, collection info, then the banner download. Start
 * creates m_Ctrl and subscribes to its collect and piggy-bank events. Collect clicks go to the
 * server through m_Ctrl, and the reply returns through CollectRewardConfirm, which updates the
 * matching item and plays reward fly effects on the main window. Root builds the shared item
 * template first; ResetUI clears the old items and collection before launching again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SolleZa
{

    public class EventSystem_ActivityMissionPage : EventSystemPageBase
    {

        [SerializeField]
        private bool m_isTest = true;

        [SerializeField]
        private Transform m_TempGoCreateTf;

        [SerializeField]
        private UITexture m_BannerTexutre;

        [SerializeField]
        private UITexture m_DefaultBannerTexutre;

        [SerializeField]
        private CountDownTimer m_CountDownTimer;

        [SerializeField]
        private GameObject m_MissionItemTemp;

        [SerializeField]
        private Transform m_MissionCreateTf;

        [SerializeField]
        private UIGrid m_MissionListGrid;

        [SerializeField]
        private UIScrollView m_RootScrollView;

        [SerializeField]
        private UITable m_MissionTabel;

        [SerializeField]
        private UITweener m_DefaultTextureTweener;

        [SerializeField]
        private UITweener m_EventTextureTweener;

        private ActivityMissionCollectionInfo m_CollectionInfo;

        [SerializeField]
        private Transform m_CollectionInfoMainTf;

        [SerializeField]
        private Transform m_CollectionItemCreateRootTf;

        [SerializeField]
        private NumberAnimationCurve m_CollectionItemValue;

        private Transform m_CollectionItem;

        /// <summary>
        /// Filled from the collection title and inserted into the about pop-up text.
        /// </summary>
        private string m_sCollectionItemName = string.Empty;

        private EventSystem_ActivityMissionCtrl m_Ctrl;

        /// <summary>
        /// -1 until ParserJsData reads countdown_time.
        /// </summary>
        private double m_dCountDownTime = -1;

        private string m_sBannerUrl = string.Empty;

        private string m_sEventTag = string.Empty;

        private List<EventSystem_ActivityMissionItem> m_MissionItemList;

        private List<ActivityMissionItemData> m_MisstionDataList;

        private Coroutine m_SetUIMailCor;

        private Coroutine m_CreateMissionCor;

        private Coroutine m_DownloadBannerCor;

        [SerializeField]
        private string m_sTextData = string.Empty;

        /// <summary>
        /// One instance of the "Item" resource, kept under m_TempGoCreateTf. It is cloned for the
        /// collection item and handed to each mission item as a template.
        /// </summary>
        private GameObject m_BagItemGoTemp;

        /// <summary>
        /// Set when the countdown ends. Items created after that have their rewards closed as they
        /// appear.
        /// </summary>
        private bool m_isTimesUp = false;

        /// <summary>
        /// Cached and reused for each frame wait in SetUI.
        /// </summary>
        private WaitForEndOfFrame m_WaitForEndOfFrame = new WaitForEndOfFrame();

        /// <summary>
        /// m_Ctrl must exist before RegisterAction subscribes to it. OnDestroy undoes both steps.
        /// </summary>
        public override void Start()
        {
            base.Start();
            m_Ctrl = new EventSystem_ActivityMissionCtrl();
            RegisterAction();
           
        }

        /// <summary>
        /// Called only from Root, so the template made there is reused by every later ResetUI. If
        /// the resource is missing, the template stays null.
        /// </summary>
        private void InitTempGo()
        {
            GameObject temp = BundleCtrl.Instance.GetResObject("Item") as GameObject;

            if (temp != null)
            {
                m_BagItemGoTemp = UnityEngine.Object.Instantiate(temp, m_TempGoCreateTf);
                m_BagItemGoTemp.transform.localPosition = Vector3.zero;
                m_BagItemGoTemp.transform.localScale = Vector3.one;
            }
        }

        private void OnDestroy()
        {
            UnregisterAction();
            m_Ctrl = null;
        }

        private void RegisterAction()
        {
            m_Ctrl.OnCollectActivityMission += this.CollectRewardConfirm;
            m_Ctrl.OnPiggyBankRoulettePopUp += this.OnPiggyBankRoulettePopUp;
        }

        private void UnregisterAction()
        {
            m_Ctrl.OnCollectActivityMission -= this.CollectRewardConfirm;
            // Also detaches the timer callback so the timer no longer calls back into this page.
            m_CountDownTimer.CleanCallback(new CountDownTimer.TimeUpCallBack(OnCountDownOverCallback));
            m_Ctrl.OnPiggyBankRoulettePopUp -= this.OnPiggyBankRoulettePopUp;
        }

        /// <summary>
        /// Stops a banner download that is still running and destroys the downloaded texture the
        /// banner holds.
        /// </summary>
        public override void Clean()
        {
            base.Clean();
            if (m_DownloadBannerCor != null)
            {
                StopCoroutine(m_DownloadBannerCor);
                m_DownloadBannerCor = null;
            }
            if (m_BannerTexutre.mainTexture != null)
            {
                Destroy(m_BannerTexutre.mainTexture);
            }
        }

        /// <summary>
        /// InitTempGo must run before Launch, because the mission and collection items are cloned
        /// from the template.
        /// </summary>
        public override void Root(JSON _JsData, EventSystemMessageWindow _EventSystemMessageWindow)
        {
            base.Root(_JsData, _EventSystemMessageWindow);
            this.InitTempGo();
            this.Launch(_JsData);

            if (m_OnSetUIFinish != null)
            {
                m_OnSetUIFinish();
            }
           
        }

        /// <summary>
        /// Destroys the current mission items and collection item and rewinds the scroll view
        /// before parsing the new data.
        /// </summary>
        public override void ResetUI(JSON _JsData)
        {
            base.ResetUI(_JsData);
            this.CleanUI();
            this.CleanCollection();
            m_RootScrollView.ResetPosition();
            this.Launch(_JsData);

            if (m_OnSetUIFinish != null)
            {
                m_OnSetUIFinish();
            }
        }

        /// <summary>
        /// Stops any SetUI or mission-building coroutine still running before starting a new SetUI,
        /// so two builds never interleave. The page-show event is logged whether or not parsing
        /// succeeded.
        /// </summary>
        private void Launch(JSON _jsData)
        {
            bool isParserSucess = this.ParserJsData(_jsData);

            if (!isParserSucess)
            {
                PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, " Data Error ", null);
            }
            else
            {
                if (m_SetUIMailCor != null)
                {
                    StopCoroutine(m_SetUIMailCor);
                }
                if (m_CreateMissionCor != null)
                {
                    StopCoroutine(m_CreateMissionCor);
                }
                m_SetUIMailCor = StartCoroutine(SetUI());
            }

            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.EVENTSYSTEM_SHOW_ACTIVITY_MISSION_PAGE, m_sEventTag);
        }

        /// <summary>
        /// Each step waits for the end of a frame, so the timer, list, collection and banner appear
        /// over successive frames.
        /// </summary>
        private IEnumerator SetUI()
        {
            this.SetCountDownTimer();
            yield return m_WaitForEndOfFrame;
            this.SetMission();
            yield return m_WaitForEndOfFrame;
            this.SetCollectionInfo();
            yield return m_WaitForEndOfFrame;
            this.SetTexture();
           
        }

        /// <summary>
        /// Shows the collection panel only when collection_info was parsed. The counter animates
        /// from 0 up to the collection value.
        /// </summary>
        private void SetCollectionInfo()
        {
            if (m_CollectionInfo != null)
            {
                if (m_CollectionInfoMainTf != null)
                {
                    m_CollectionInfoMainTf.gameObject.SetActive(true);

                    // Cloned from the shared item template.
                    GameObject go = UnityEngine.Object.Instantiate(m_BagItemGoTemp, m_CollectionItemCreateRootTf);

                    if (go != null)
                    {
                        m_CollectionItem = go.transform;
                        m_CollectionItem.localPosition = Vector3.zero;
                        m_CollectionItem.localScale = Vector3.one;

                        var bag = go.GetComponent<Items.ItemObjCtrl>();
                        bag.SetItem(m_CollectionInfo.GetItemInfo.m_StaticData, m_CollectionInfo.GetItemInfo.m_DynamicData, Items.ItemObjCtrl.ClickEvent.ShowPopUpHint, false, null);
                        bag.CloseAllDetailUI();
                    }

                    m_sCollectionItemName = m_CollectionInfo.GetTitle;
                    m_CollectionItemValue.Play(0,m_CollectionInfo.GetValue);
                }
            }
            else
            {
                if (m_CollectionInfoMainTf != null)
                {
                    m_CollectionInfoMainTf.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// If an earlier build is still running, it is stopped and its partly built items are
        /// destroyed before the list is rebuilt.
        /// </summary>
        private void SetMission()
        {
            if (m_CreateMissionCor != null)
            {
                StopCoroutine(m_CreateMissionCor);
                //clean
                CleanUI();
                m_CreateMissionCor = null;
            }
            m_CreateMissionCor = StartCoroutine(CreateMisstionList(m_MisstionDataList));
           
        }

        /// <summary>
        /// Creates one item every 0.1 s, so five missions take about half a second. Each item
        /// starts at local (0, -1000), and the table is repositioned after every item to lay them
        /// out.
        /// </summary>
        private IEnumerator CreateMisstionList(List<ActivityMissionItemData> _MissionItemDataList)
        {
            Vector3 _CreatePosition = new Vector3(0f, -1000f);

            if (_MissionItemDataList != null && _MissionItemDataList.Count > 0)
            {
                if (m_MissionItemList != null)
                {
                    m_MissionItemList.Clear();
                }
                // Old item objects are not destroyed here; CleanUI does that.
                m_MissionItemList = new List<EventSystem_ActivityMissionItem>();
                WaitForSeconds _WaitForSeconds = new WaitForSeconds(0.1f);
                for (int i = 0; i < _MissionItemDataList.Count; i++)
                {
                    EventSystem_ActivityMissionItem _MissionItem = 
                        UnityEngine.Object.Instantiate(m_MissionItemTemp, m_MissionCreateTf).GetComponent<EventSystem_ActivityMissionItem>();
                   
                    // An item without the component is skipped and never added to the list.
                    if (_MissionItem != null)
                    {
                        _MissionItem.transform.localScale = Vector3.one;
                        _MissionItem.transform.localPosition = _CreatePosition;
                        _MissionItem.OnClickCollectBtn += OnClickCollectBtn;
                        _MissionItem.OnClickActionBtn += OnClickActionBtn;
                        m_MissionItemList.Add(_MissionItem);

                        _MissionItem.SetBagItemTempGo(m_BagItemGoTemp);
                        bool _isSetSucess = _MissionItem.SetMisstionByData(_MissionItemDataList[i]);

                        // If the timer has already run out, the reward is closed as soon as the
                        // item's data is set.
                        if (_isSetSucess && m_isTimesUp)
                        {
                            _MissionItem.CloseReward();
                        }
                        yield return _WaitForSeconds;
                    }

                    m_MissionTabel.Reposition();
                 
                }

            }
        }

        /// <summary>
        /// Detaches each item's collect handler before destroying it. It also switches the banner
        /// back to the default texture.
        /// </summary>
        private void CleanUI()
        {
            if (m_MissionItemList != null && m_MissionItemList.Count > 0)
            {
                for (int i = 0; i < m_MissionItemList.Count; i++)
                {
                    if (m_MissionItemList[i] != null)
                    {
                        if (m_MissionItemList[i].gameObject != null)
                        {
                            m_MissionItemList[i].OnClickCollectBtn = null;
                            Destroy(m_MissionItemList[i].gameObject);
                        }
                    }
                }
                m_MissionItemList.Clear();
            }
            this.SetEventBannerEnable(false);
        }

        /// <summary>
        /// Clears the parsed collection as well, so a reload without collection_info hides the
        /// panel.
        /// </summary>
        private void CleanCollection()
        {
            m_CollectionInfo = null;
            if (m_CollectionItem != null)
            {
                Destroy(m_CollectionItem.gameObject);
            }
        }

        /// <summary>
        /// Removes this page's callback before setting it again, so repeated launches do not stack
        /// callbacks. The label returns to white after an earlier expiry turned it red.
        /// </summary>
        private void SetCountDownTimer()
        {
            m_isTimesUp = false;
            m_CountDownTimer.CleanCallback(new CountDownTimer.TimeUpCallBack(OnCountDownOverCallback));
            m_CountDownTimer.SetCountDownTime(m_dCountDownTime,new CountDownTimer.TimeUpCallBack(OnCountDownOverCallback));
            m_CountDownTimer.StartCounting();
            m_CountDownTimer.m_TimerLabel.color = Color.white;
        }

        /// <summary>
        /// Only sends the request. The reply arrives later through OnCollectActivityMission in
        /// CollectRewardConfirm.
        /// </summary>
        public void OnClickCollectBtn(string _MissionID)
        {
            m_Ctrl.SendCollectActivityMissionReward(_MissionID, m_sEventTag);
        }

        public void OnClickActionBtn(ActivityMissionItemData _Data)
        {
            EventSystemCommonClass.OnMissionAction(_Data);
        }

        /// <summary>
        /// Closes the rewards on every built item and turns the timer label red.
        /// </summary>
        public void OnCountDownOverCallback()
        {
            m_isTimesUp = true;

            //CloseReward
            if (m_MissionItemList != null)
            {
                for (int i = 0; i < m_MissionItemList.Count; i++)
                {
                    m_MissionItemList[i].CloseReward();
                }
            }

            //timer color red
            m_CountDownTimer.m_TimerLabel.color = Color.red;
        }

        public override void OnExtraMessage(JSON _JsData)
        {
            base.OnExtraMessage(_JsData);
        }

        /// <summary>
        /// Rebuilds the mission list from missions_list. m_CollectionInfo is replaced only when
        /// collection_info is present; otherwise it keeps whatever value it already has.
        /// </summary>
        private bool ParserJsData(JSON _JsData)
        {
            if (m_MisstionDataList != null)
            {
                m_MisstionDataList.Clear();
            }

            m_MisstionDataList = new List<ActivityMissionItemData>();

            m_dCountDownTime = _JsData.ToDouble("countdown_time");
            m_sEventTag = _JsData.ToString("event");     

            m_sBannerUrl = _JsData.ToString("banner_url");

            JSON[] MissionItemDataListJS = _JsData.ToArray<JSON>("missions_list");

            ActivityMissionItemData _MisstionData = null;

            for (int i = 0; i < MissionItemDataListJS.Length; i++)
            {
                _MisstionData = new ActivityMissionItemData(MissionItemDataListJS[i]);
                m_MisstionDataList.Add(_MisstionData);
                _MisstionData = null;
            }

            if (_JsData.fields.ContainsKey("collection_info"))
            {
                m_CollectionInfo = new ActivityMissionCollectionInfo(_JsData.ToJSON("collection_info"));
            }

            return true;
        }

        /// <summary>
        /// While the roulette pop-up is open, the main window's coin bank stops listening to user
        /// data. It listens again when the pop-up closes.
        /// </summary>
        public void OnPiggyBankRoulettePopUp(bool _isPopUp)
        {
            if (_isPopUp)
            {
                m_MainWindow.CoinBankListenUserData(false);
            }
            else
            {
                m_MainWindow.CoinBankListenUserData(true);
            }
        }

        /// <summary>
        /// Ignores replies without mission_id. The amounts in delta_balance decide which fly
        /// effects play, starting from the matching item's reward transforms.
        /// </summary>
        public void CollectRewardConfirm(JSON _JsData)
        {
            if (_JsData == null) { return; }
            if (!_JsData.fields.ContainsKey("mission_id")) { return; }

            string _MissionID = _JsData.ToString("mission_id");
            int _iStatus = _JsData.ToInt("status");

            JSON _MissionReward = _JsData.ToJSON("delta_balance");
            double _CoinReward = _MissionReward.ToDouble("coin");
            double _GemReward = _MissionReward.ToDouble("gem");
            double _TicketReward = _MissionReward.ToDouble("ticket");
            int _ItemCount = 0;
            if (_MissionReward.fields.ContainsKey("bag_item"))
            {
                _ItemCount = _MissionReward.ToArray<JSON>("bag_item").Length;
            }

            List<EventSystem_ActivityMissionItem.RewardTf> _RewardTfList = null;

            // If several items share the ID, the last match supplies the reward transforms.
            for (int i = 0; i < m_MissionItemList.Count; i++)
            {
                if (_MissionID.Equals(m_MissionItemList[i].Data.sMissionID))
                {
                    m_MissionItemList[i].ResetStatus(_iStatus);
                    _RewardTfList = m_MissionItemList[i].GetRewardTfData();
                }
            }

            if (_RewardTfList != null)
            {
                for (int i = 0; i < _RewardTfList.Count; i++)
                {
                    if (_RewardTfList[i].m_sType.Equals("coin"))
                    {
                        // Each currency flies once, from the first matching transform. Setting the
                        // amount to -1 marks it as used; for example, a coin reward of 500 with
                        // two coin entries plays only from the first.
                        if (_CoinReward > 0)
                        {
                            GetCoinReward(_RewardTfList[i].m_RootTf, _CoinReward);
                            _CoinReward = -1;
                        }
                    }
                    else if (_RewardTfList[i].m_sType.Equals("gem"))
                    {
                        if (_GemReward > 0)
                        {
                            GetGemReward(_RewardTfList[i].m_RootTf, _GemReward);
                            _GemReward = -1;
                        }
                    }
                    else if (_RewardTfList[i].m_sType.Equals("ticket"))
                    {
                        if (_TicketReward > 0)
                        {
                            GetTicketReward(_RewardTfList[i].m_RootTf, _TicketReward);
                            _TicketReward = -1;
                        }
                    }
                    else if (_RewardTfList[i].m_sType.Equals("bag_item"))
                    {
                        // _ItemCount is not lowered, so every bag_item entry plays an item fly.
                        if (_ItemCount > 0)
                        {
                            GetItemReward(_RewardTfList[i].m_RootTf);
                        }
                    }
                }
            }
        }

        private void GetCoinReward(Transform _Tf , double _dValue )
        {
            m_MainWindow.PlayFlyCoin(_Tf, _dValue, true);
        }

        private void GetGemReward(Transform _Tf, double _dValue)
        {
            m_MainWindow.PlayFlyGem(_Tf, _dValue, true);
        }

        private void GetTicketReward(Transform _Tf, double _dValue)
        {
            m_MainWindow.PlayFlyTicket(_Tf, _dValue, true);
        }

        private void GetItemReward(Transform _Tf)
        {
            m_MainWindow.PlayFlyItem(_Tf);
        }

        /// <summary>
        /// Does nothing when there is no URL. Otherwise any download in progress is restarted with
        /// the current URL.
        /// </summary>
        private void SetTexture()
        {
            if (!string.IsNullOrEmpty(m_sBannerUrl))
            {
                if (m_DownloadBannerCor != null)
                {
                    StopCoroutine(m_DownloadBannerCor);
                    m_DownloadBannerCor = null;
                }
                
                m_DownloadBannerCor = StartCoroutine(GetTexture(m_sBannerUrl));
            }
        }

        private IEnumerator GetTexture(string _sUrl)
        {
            WWW _www = new WWW(_sUrl);
            yield return _www;
            // On error the default banner stays shown.
            if (_www.error != null)
            {
                //error                
            }
            else
            {
                m_BannerTexutre.mainTexture = _www.texture;
                SetEventBannerEnable(true);
            }

        }
        
        /// <summary>
        /// Plays the two tweeners in opposite directions to switch between the event banner and the
        /// default one.
        /// </summary>
        private void SetEventBannerEnable(bool _isEnable)
        {
            if (_isEnable)
            {
                m_EventTextureTweener.PlayForward();
                m_DefaultTextureTweener.PlayReverse();
            }
            else
            {
                m_EventTextureTweener.PlayReverse();
                m_DefaultTextureTweener.PlayForward();
            }
        }

        /// <summary>
        /// Fills the localized collection text with the collection item's name.
        /// </summary>
        public void ClickCollectionAboutBtn()
        {
            PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, string.Format(MultLang.GetText(Txt.ACTIVITY_MISSION_COLLECTION_INFO), m_sCollectionItemName), null);
        }

    }
}
