/*
 * Runs a pop-up that loads fishing-boat status from the server, shows one board per free and paid
 * boat, and handles collecting rewards, buying paid boats and opening boat info. Start shows the
 * loading screen and sends the status request. GetFishGameCMDCallBack parses the reply into
 * m_NormalData and m_VipData, and the GenerateItemBoard coroutine then creates missing boards,
 * lays them out, starts timers and hides loading. m_State gates the flow: clicks work only in
 * IDLE, ReSendCMD moves to REFRESH and asks again after a delay, and CLOSE turns late server
 * callbacks into no-ops. Purchases run through the static BuyCtrl callback and the PurchaseManager
 * end event.
 */
using Ark;
using ValriZo;
using Cachapon;
using FH_FishBoat;
using JallaNia;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FH_FishBoat
{
    public class FH_FishBoatWindow : PopUpMessageBase
    {
        [SerializeField]
        private AudioCtrlManager    m_AudioCtrlManager = null;
        [SerializeField]
        private GameObject          m_LoadingScreen = null;
        [SerializeField]
        private UIButton            m_XBtn = null;
        [SerializeField]
        private GameObject          m_BoardRoot = null;
        [SerializeField]
        private UIScrollView        m_WindowScroll = null;
        [SerializeField]
        private GameObject          m_BoardPrefab = null;
        [SerializeField]
        private GameObject          m_ComingSoonPrefab = null;
        [SerializeField]
        private UIDragScrollView    m_ComingDragView = null;
        /// <summary>
        /// Horizontal step in local units between neighbouring boards; with the default 210, the
        /// third visible board sits at x = 420.
        /// </summary>
        [SerializeField]
        private int                 m_iBoardInterval = 210;
        /// <summary>
        /// Gap between the last visible board and the coming-soon card; with the defaults and three
        /// boards the card lands at 420 + 320 = 740.
        /// </summary>
        [SerializeField]
        private int                 m_iComingInterval = 320;
        /// <summary>
        /// Drag scrolling on boards and the coming-soon card is enabled only when the visible board
        /// count is strictly greater than this; with the default 2, three boards enable it and two
        /// do not.
        /// </summary>
        [SerializeField]
        private int                 m_iActiveDragNum = 2;
        [SerializeField]
        private FH_FishBoatRewardWindowCtrl m_RewardWindow = null;
        [SerializeField]
        private CountDownTimer      m_SpeedupTimer = null;
        [SerializeField]
        private GameObject          m_SpeedupTimerBottomIcon = null;
        [SerializeField]
        private UILabel             m_SpeedupLabel = null;
        [SerializeField]
        private GameObject          m_ResetBtn = null;
        [SerializeField]
        private GameObject          m_RepositionBtn = null;
        [SerializeField]
        private MultLangBehaviour   m_TipMult = null;
        /// <summary>
        /// Seconds DelayToReSend waits before a refresh request is sent.
        /// </summary>
        [SerializeField]
        private float               m_fDelayResendTime = 1.0f;
        [SerializeField]
        private float               m_fTestTime = 1.0f;

        /// <summary>
        /// Pending delayed refresh; ReSendCMD stops it before starting a new one so only one
        /// request is queued at a time.
        /// </summary>
        private Coroutine           m_DelaySendCoroutine = null;

        /// <summary>
        /// Parsed boat entries, kept across refreshes so each entry keeps the board created for it;
        /// surplus entries are cleared rather than removed.
        /// </summary>
        private List<NormalBoatData>m_NormalData = new List<NormalBoatData>();
        private List<VIPBoatData>   m_VipData = new List<VIPBoatData>();

        /// <summary>
        /// Seconds since the Unix epoch; -1 until loaded, and any value not above zero means there
        /// is no speed-up period.
        /// </summary>
        private double              m_dTimeSpeedUpEnd = -1;
        private double              m_dTimeSpeedUpStart = -1;

        /// <summary>
        /// Passed to PlayerUIManager.SetReFlashData before a purchase is reported as successful.
        /// </summary>
        private Dictionary<string, int> m_FishBoatItemReward = new Dictionary<string, int> ();

        private State               m_State = State.IDLE;

        private BuyCtrl             m_BuyCtrl = null;
        private Timer               m_waitForBuyCompleteTimer = new Timer();

        /// <summary>
        /// Running GenerateItemBoard coroutine; a new server reply stops it before starting another
        /// so two runs never create boards at the same time.
        /// </summary>
        private Coroutine           m_GenerateItemCo = null;

        /// <summary>
        /// Set through SetCloseEvent and invoked with false when the server reports the feature
        /// disabled; cleared in OnDestroy.
        /// </summary>
        private Action<bool>        m_CloseEvent = null;
        /// <summary>
        /// Receives m_bCanCollect after every successful status reply.
        /// </summary>
        private Action<bool>        m_SwitchIconBtnEvent = null;

        /// <summary>
        /// Chooses which open event Start logs, so RecordLog must be called before Start runs.
        /// </summary>
        private bool                m_bAutoPop = false;

        /// <summary>
        /// Both flags are reset at the start of each successful parse and only ever set to true by
        /// SetCommonData.
        /// </summary>
        private bool                m_bCanCollect = false;
        private bool                m_bHaveSailing = false;
        public bool                 m_bTestData = false;

        /// <summary>
        /// Prefix for the per-boat flag key; for boat id "b7" the key is "FishBoatCanPopb7".
        /// </summary>
        private string              m_sFishBoatID = "FishBoatCanPop";

        /// <summary>
        /// The integer value is what PlaySound receives, so reordering these entries changes which
        /// clip plays.
        /// </summary>
        private enum SoundIndex
        {
            BTN_CLICK = 0,
            CACHAPON_WIN,
            CACHAPON_BIG_WIN,
            MOVE_MULT_ITEM,
        }

        /// <summary>
        /// IDLE allows clicks; REFRESH waits for a reply; BUY waits for the store; BUYCOMPLETE and
        /// GET_REWARD are the states after a purchase or reward request that ReSendCMD accepts;
        /// CLOSE makes server callbacks return early.
        /// </summary>
        private enum State
        {
            IDLE = 0,
            REFRESH,
            BUY,
            BUYCOMPLETE,
            GET_REWARD,
            CLOSE,
        }

        /// <summary>
        /// Replace the JSON as the Git one (For testing)
        /// </summary>
        public void SetJson(JSON _Js)
        {
            // Board countdown callbacks are stopped first so old timers do not fire while the
            // injected data replaces the lists.
            StopTimeUpCallBack();
            // Goes through the normal reply path as an Ok result, so _Js needs a status.id of 0
            // and a data object to be shown.
            GetFishGameCMDCallBack("FakeJsFishBoat", ArkClient.ResultStatus.Ok, _Js, string.Empty, null, null);
        }

        public void ResetData()
        {
        }

        private void ResetdataCMDCallBack(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
        {
            // A reply that arrives after the window is destroyed or closed must not touch the UI.
            if (m_State == State.CLOSE)
                return;

            m_State = State.IDLE;

            ReSendCMD();
        }


        public void RePosition()
        {
        }

        private void Start()
        {
            // Both buttons are hidden whenever the window opens.
            if (m_ResetBtn.activeSelf)
            {
                m_ResetBtn.SetActive(false);
            }
            if (m_RepositionBtn.activeSelf)
            {
                m_RepositionBtn.SetActive(false);
            }

            ShowLoading(true);
            SortPanelDepth();
            StartSound();
            ShowUIRoot(true);

            // Must be set before SendFishGameCMD, which reads m_BuyCtrl.m_sPayType, and before any
            // reply reaches SetVipData, which looks up local prices through it.
            m_BuyCtrl = BuyCtrl.Instance;

            SendFishGameCMD();

            // OnClickGoToBtn sets m_bCollectFishBoatReward before loading the Fish Hunter scene;
            // opening the window again clears that flag.
            if (DragonCtrl.sFishHunterData == null)
            {
                DragonCtrl.sFishHunterData = new FishHunterData();
            }
            if (DragonCtrl.sFishHunterData.m_bCollectFishBoatReward)
            {
                DragonCtrl.sFishHunterData.m_bCollectFishBoatReward = false;
            }

            if (m_bAutoPop)
            {
                LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.FH_AUTO_OPEN_FISH_BOAT);
            }
            else
            {
                LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.FH_OPEN_FISH_BOAT);
            }
        }

        private void OnDestroy()
        {
            // Set first so any server callback arriving after destruction returns early.
            m_State = State.CLOSE;

            CancelInvoke("WaitForBuyComplete");
            // These are static events, so the handlers are removed here; otherwise they would
            // still point at the destroyed window.
            BuyCtrl.s_BuyProductCallback -= OnBuyItemComplete;

            PurchaseManager.PurchaseEndEvent -= OnPurchaseEnd;

            if (m_CloseEvent != null)
            {
                m_CloseEvent = null;
            }
            if (m_DelaySendCoroutine != null)
            {
                StopCoroutine(m_DelaySendCoroutine);
                m_DelaySendCoroutine = null;
            }
            if (m_GenerateItemCo != null)
            {
                StopCoroutine(m_GenerateItemCo);
                m_GenerateItemCo = null;
            }

            // Board countdowns and the speed-up timer callback are stopped so neither calls back
            // into this window after it is gone.
            StopTimeUpCallBack();
            if (m_SpeedupTimer != null)
                m_SpeedupTimer.CleanCallback(SpeedupTimeUp);
        }

        private void ShowLoading(bool _bActive)
        {
            // Calls SetActive only when the state actually changes.
            if (m_LoadingScreen.activeSelf != _bActive)
            {
                m_LoadingScreen.SetActive(_bActive);
            }
        }

        private void GetFishGameCMDCallBack(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
        {
            if (m_State == State.CLOSE)
                return;

            // A failed request or an empty reply shows an error and closes the window.
            if (status != ArkClient.ResultStatus.Ok || arkData == null)
            {
                ArkDebug.LogError("FishBoat Data Error : sArkType=" + arkType + " arkStatus=" + status + " error=" + (www != null ? www.error : string.Empty));
                ShowErrorMsg();
                ClickXButton();
                return;
            }

            var jsStatus = arkData.ToJSON("status");
            int iStatusID = jsStatus.ToInt("id");
            string sMsg = jsStatus.ToString("msg");

            // A status id of 0 means success; any other id is shown to the player in the error
            // text.
            if (iStatusID == 0)
            {
                UpdateJsonData(arkData.ToJSON("data"));

                if (m_SwitchIconBtnEvent != null)
                {
                    // Only switch button in Fish hunter room.
                    m_SwitchIconBtnEvent(m_bCanCollect);
                }

                if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER && FishBoatManager.Instance != null)
                {
                    FishBoatManager.Instance.IsHaveCollect(m_bCanCollect, m_bHaveSailing);
                }

                SetTipContent();

                // A reply that arrives while boards are still being created stops the old run; the
                // new run skips boards that already exist.
                if (m_GenerateItemCo != null)
                {
                    StopCoroutine(m_GenerateItemCo);
                    m_GenerateItemCo = null;
                }
                m_GenerateItemCo = StartCoroutine(GenerateItemBoard());
            }
            else // Other
            {
                ShowErrorMsg(iStatusID.ToString());
                ShowLog(sMsg, true);
                LogCtrl.Instance.AddErrorLog(ErrorType.CMD_ERROR, 227999, string.Empty);
                ClickXButton();
            }
        }
        
        private void UpdateJsonData(JSON _JsData)
        {
            // If enable is false, the lists are left as they were and the window closes.
            bool bEnable = _JsData.ToBoolean("enable");

            if (bEnable)
            {
                // The flags are cleared here because SetCommonData can only set them, so a boat
                // that stopped being collectable or sailing drops out on the next refresh.
                m_bCanCollect = false;
                m_bHaveSailing = false;

                m_dTimeSpeedUpStart = _JsData.ToDouble("speed_up_start_time");
                m_dTimeSpeedUpEnd = _JsData.ToDouble("speed_up_end_time");
                SetNormalDataList(_JsData.ToArray<JSON>("free_boat_list"));
                SetVipDataList(_JsData.ToArray<JSON>("paid_boat_list"));
            }
            else // False, gone for now if error
            {
                ShowErrorMsg();
                ShowLog("Enable is false, Close window", true);

                if (m_CloseEvent != null)
                {
                    m_CloseEvent(false);
                }

                ClickXButton();
            }
        }

        /// <summary>
        /// Builds a comma-joined list of yellow, localised names for active free boats; for active
        /// skins 0 and 2 at indices 0 and 1 it yields "[FFFF00]name0[-],[FFFF00]name2[-]". A skin
        /// outside 0 to 2 adds nothing.
        /// </summary>
        private void SetTipContent()
        {
            string sAllString = string.Empty;
            for (int i = 0; i < m_NormalData.Count; i++)
            {
                if (m_NormalData[i].m_CommonData.m_bActive)
                {
                    switch (m_NormalData[i].m_CommonData.m_iBoatSkin)
                    {
                        case 0:
                            {
                                if (i > 0)
                                {
                                    sAllString = sAllString + ",";
                                }
                                sAllString = sAllString + "[FFFF00]" + MultLang.GetText(MultLangSet.Comm, Txt.FH_FISH_BOAT_NAME_NEMO) + "[-]";
                                break;
                            }
                        case 1:
                            {
                                if (i > 0)
                                {
                                    sAllString = sAllString + ",";
                                }
                                sAllString = sAllString + "[FFFF00]" + MultLang.GetText(MultLangSet.Comm, Txt.FH_FISH_BOAT_NAME_TACO) + "[-]";
                                break;
                            }

                        case 2:
                            {
                                if (i > 0)
                                {
                                    sAllString = sAllString + ",";
                                }
                                sAllString = sAllString + "[FFFF00]" + MultLang.GetText(MultLangSet.Comm, Txt.FH_FISH_BOAT_NAME_SHARK) + "[-]";
                                break;
                            }
                    }
                }
            }

            // The joined names fill the first placeholder of the localised tip text.
            ShowLog(MultLang.GetText(MultLangSet.Comm, Txt.FH_FISH_BOAT_TIPS), false);
            m_TipMult.SetLabelString("tip_text", string.Format(MultLang.GetText(MultLangSet.Comm, Txt.FH_FISH_BOAT_TIPS), sAllString));
        }

        /// <summary>
        /// Fills the fields shared by both boat kinds and marks the entry active, which is what
        /// makes UpdateMissionBoard show its board.
        /// </summary>
        private void SetCommonData(ref BoatCommonData _CommonData, JSON _JsCommon, BoatType _BoatType)
        {
            _CommonData.m_sBoatID = _JsCommon.ToString("boat_id");
            _CommonData.m_sRewardID = _JsCommon.ToString("reward_id");
            _CommonData.m_iStatus = _JsCommon.ToInt("status");
            _CommonData.m_iBoatSkin = _JsCommon.ToInt("boat_type");

            // Status 3 marks a boat whose reward can be collected; status 2 marks a sailing boat,
            // and its countdown is read only when wait_time is present.
            if (_CommonData.m_iStatus == 3 && !m_bCanCollect)
            {
                m_bCanCollect = true;
            }
            else if (_CommonData.m_iStatus == 2 && _JsCommon.fields.ContainsKey("wait_time"))
            {
                if (!m_bHaveSailing)
                {
                    m_bHaveSailing = true;
                }

                // Without wait_time, m_dLeftTime keeps whatever value ClearData left in it.
                _CommonData.m_dLeftTime = _JsCommon.ToDouble("wait_time");

                // If VIP3 or VIP4 boat will not apear Normal boats, so should be push notification.
                if (_BoatType == BoatType.NORMAL && UserData.Instance.m_iVIPLv < 3)
                {
                    // The left time is truncated to whole seconds for the notification; 125.7
                    // becomes 125.
                    FH_FishBoatPushManager.Instance.SetNotification(_CommonData.m_iBoatSkin, _CommonData.m_sBoatID, (int)_CommonData.m_dLeftTime);
                }
                else if (_BoatType == BoatType.VIP)
                {
                    // Sailing paid boats get a notification at any VIP level.
                    FH_FishBoatPushManager.Instance.SetNotification(_CommonData.m_iBoatSkin, _CommonData.m_sBoatID, (int)_CommonData.m_dLeftTime);
                }
            }

            _CommonData.m_bActive = true;
        }

        /// <summary>
        /// Adds the mission fields that UpdateMissionBoard passes to the board as progress and
        /// target.
        /// </summary>
        private void SetNormalData(ref NormalBoatData _NormalData, JSON _JsNormal)
        {
            SetCommonData(ref _NormalData.m_CommonData, _JsNormal, BoatType.NORMAL);
            _NormalData.m_sMissionType = _JsNormal.ToString("mission_type");
            _NormalData.m_iMissionAmount = _JsNormal.ToInt("mission_amount");
            _NormalData.m_iMissionPlayerCount = _JsNormal.ToInt("player_mission_count");
        }

        private void SetVipData(ref VIPBoatData _VipData, JSON _JsVip)
        {
            SetCommonData(ref _VipData.m_CommonData, _JsVip, BoatType.VIP);

            // The current and total reward counts take the mission progress slots when the board
            // status is set.
            _VipData.m_iTotlaRewardTimes = _JsVip.ToInt("total_reward_times");
            _VipData.m_iCurrenRewardTimes = _JsVip.ToInt("current_reward_times");
            _VipData.m_ProductInfo.m_sPayID = _JsVip.ToString("pay_id");
            _VipData.m_ProductInfo.m_sProductID = _JsVip.ToString("product_id");
            _VipData.m_ProductInfo.m_dPrice = _JsVip.ToDouble("price");
            _VipData.m_ProductInfo.m_sCurrencyName = _JsVip.ToString("currency_id");

            // If no local price is returned, the local price fields keep their cleared values.
            JSON jsLocalPriceData = m_BuyCtrl.GetLocalPriceProductInfo(_VipData.m_ProductInfo.m_sPayID);
            if (jsLocalPriceData != null)
            {
                _VipData.m_ProductInfo.m_dLocalPrice = jsLocalPriceData.ToDouble("local_amount");
                _VipData.m_ProductInfo.m_sLocalCurrencyName = jsLocalPriceData.ToString("local_currency");
            }
            // The boat id doubles as the sale id on the product sent to BuyCtrl.
            _VipData.m_ProductInfo.m_sFlashSaleID = _VipData.m_CommonData.m_sBoatID;
            _VipData.m_ProductInfo.m_EventType = ProductInfo.EventKind.fish_hunter_fishing_boat_sale;
        }

        /// <summary>
        /// Entries are reused by index: entry i always takes array element i, so a board keeps its
        /// list slot and sibling order across refreshes.
        /// </summary>
        private void SetNormalDataList(JSON[] _NormalDataAry)
        {
            // Remove excess data...
            for (int i = _NormalDataAry.Length; i < m_NormalData.Count; i++)
            {
                // Surplus entries keep their boards; since only SetCommonData marks an entry
                // active, UpdateMissionBoard hides them.
                m_NormalData[i].ClearData();
            }

            // copy data            
            for (int i = 0; i < _NormalDataAry.Length; i++)
            {
                if (i < m_NormalData.Count)
                {
                    // Clearing before refilling stops fields missing from this reply from keeping
                    // values from the previous one.
                    m_NormalData[i].ClearData();
                    NormalBoatData normalData = m_NormalData[i];
                    SetNormalData(ref normalData, _NormalDataAry[i]);
                }
                else
                {
                    // New entries have no board yet; GenerateItemBoard creates one for them.
                    var normalData = new NormalBoatData();
                    SetNormalData(ref normalData, _NormalDataAry[i]);
                    m_NormalData.Add(normalData);
                }
            }
        }

        /// <summary>
        /// Same reuse scheme as SetNormalDataList, applied to paid boats.
        /// </summary>
        private void SetVipDataList(JSON[] _VipDataAry)
        {
            //Remove excess data...
            for (int i = _VipDataAry.Length; i < m_VipData.Count; i++)
            {
                m_VipData[i].ClearData();
            }

            // copy data
            for (int i = 0; i < _VipDataAry.Length; i++)
            {
                // Overwrite the data
                if (i < m_VipData.Count)
                {
                    m_VipData[i].ClearData(); // To Avoid that server give the original data, the original data can't be overwrite.
                    VIPBoatData normalData = m_VipData[i];
                    SetVipData(ref normalData, _VipDataAry[i]);
                }
                else // Add new data
                {
                    VIPBoatData normalData = new VIPBoatData();
                    SetVipData(ref normalData, _VipDataAry[i]);
                    m_VipData.Add(normalData);
                }
            }
        }

        /// <summary>
        /// to generate the item each frame, avoid that the object position will be the wrong one.
        /// </summary>
        /// <returns></returns>
        private IEnumerator GenerateItemBoard()
        {
            // A frame is yielded only after a board is created, so on a refresh where every entry
            // already has a board this runs straight through in one frame.
            for (int i = 0; i < m_NormalData.Count; i++)
            {
                if (m_NormalData[i].m_CommonData.m_BoardItem == null)
                {
                    FH_FishBoatMissionBoard BoardItem = Instantiate(m_BoardPrefab).GetComponent<FH_FishBoatMissionBoard>();
                    BoardItem.transform.parent = m_BoardRoot.transform;
                    // Free boards take sibling indices 0 to count minus 1, and paid boards follow
                    // from m_NormalData.Count onward.
                    BoardItem.transform.SetSiblingIndex(i);
                    BoardItem.transform.localPosition = Vector3.zero;
                    BoardItem.transform.localScale = Vector3.one;
                    BoardItem.name = "NormalBoat";
                    m_NormalData[i].m_CommonData.m_BoardItem = BoardItem;

                    yield return new WaitForEndOfFrame();
                }
            }

            for (int i = 0; i < m_VipData.Count; i++)
            {
                if (m_VipData[i].m_CommonData.m_BoardItem == null)
                {
                    FH_FishBoatMissionBoard BoardItem = Instantiate(m_BoardPrefab).GetComponent<FH_FishBoatMissionBoard>();
                    BoardItem.transform.parent = m_BoardRoot.transform;
                    BoardItem.transform.SetSiblingIndex(m_NormalData.Count + i);
                    BoardItem.transform.localPosition = Vector3.zero;
                    BoardItem.transform.localScale = Vector3.one;
                    BoardItem.name = "VipBoat";
                    m_VipData[i].m_CommonData.m_BoardItem = BoardItem;

                    yield return new WaitForEndOfFrame();
                }
            }

            if (!m_ComingSoonPrefab.activeSelf)
            {
                m_ComingSoonPrefab.SetActive(true);
            }

            // By this point every entry in both lists has a board, which UpdateMissionBoard and
            // the later calls depend on because they do not null-check it.
            UpdateMissionBoard();

            // Clicks become possible again only once the boards are laid out.
            m_State = State.IDLE;

            StartTimerOrReward();

            ShowLoading(false);
        }

        private void UpdateMissionBoard()
        {
            // Visible boards are counted first because the drag decision needs the total before
            // any board is set up.
            int iBoardNum = 0;
            for (int i = 0; i < m_NormalData.Count; i++)
            {
                if (m_NormalData[i].m_CommonData.m_bActive)
                {
                    iBoardNum++;
                }
            }

            for (int i = 0; i < m_VipData.Count; i++)
            {
                if (m_VipData[i].m_CommonData.m_bActive)
                {
                    iBoardNum++;
                }
            }

            bool bActiveDrag = (iBoardNum > m_iActiveDragNum) ? true : false;

            int iSetBoarderCount = 0;
            // Set data card
            for (int i = 0; i < m_NormalData.Count; i++)
            {
                // Hidden entries are skipped without advancing iSetBoarderCount, so visible boards
                // pack left with no gaps.
                if (m_NormalData[i].m_CommonData.m_bActive && !m_NormalData[i].m_CommonData.m_BoardItem.gameObject.activeSelf)
                {
                    m_NormalData[i].m_CommonData.m_BoardItem.gameObject.SetActive(true);
                }
                else if (!m_NormalData[i].m_CommonData.m_bActive)
                {
                    if (m_NormalData[i].m_CommonData.m_BoardItem.gameObject.activeSelf)
                    {
                        m_NormalData[i].m_CommonData.m_BoardItem.gameObject.SetActive(false);
                    }
                    continue;
                }

                m_NormalData[i].m_CommonData.m_BoardItem.SetData(this, i, m_NormalData[i].m_CommonData.m_iBoatSkin, BoatType.NORMAL);
                m_NormalData[i].m_CommonData.m_BoardItem.SetUIStatus(m_NormalData[i].m_CommonData.m_iStatus, m_NormalData[i].m_iMissionPlayerCount, m_NormalData[i].m_iMissionAmount
                                                                , m_NormalData[i].m_CommonData.m_dLeftTime, m_NormalData[i].m_sMissionType);                
                // Position is slot index times the interval: the second visible board goes to x =
                // 210 with the default interval.
                m_NormalData[i].m_CommonData.m_BoardItem.transform.localPosition = new Vector3(iSetBoarderCount * m_iBoardInterval, 0, 0);
                m_NormalData[i].m_CommonData.m_BoardItem.SetDragScrollView(bActiveDrag);
                iSetBoarderCount++;
            }

            for (int i = 0; i < m_VipData.Count; i++)
            {
                if (m_VipData[i].m_CommonData.m_bActive && !m_VipData[i].m_CommonData.m_BoardItem.gameObject.activeSelf)
                {
                    m_VipData[i].m_CommonData.m_BoardItem.gameObject.SetActive(true);
                }
                else if (!m_VipData[i].m_CommonData.m_bActive)
                {
                    if (m_VipData[i].m_CommonData.m_BoardItem.gameObject.activeSelf)
                    {
                        m_VipData[i].m_CommonData.m_BoardItem.gameObject.SetActive(false);
                    }
                    continue;
                }

                m_VipData[i].m_CommonData.m_BoardItem.SetData(this, i, m_VipData[i].m_CommonData.m_iBoatSkin, BoatType.VIP);
                // Paid boards also get both prices and currency names, and their mission slots
                // carry the reward counts.
                m_VipData[i].m_CommonData.m_BoardItem.SetPaidPrice(m_VipData[i].m_ProductInfo.m_dPrice, m_VipData[i].m_ProductInfo.m_dLocalPrice,
                                                                    m_VipData[i].m_ProductInfo.m_sCurrencyName, m_VipData[i].m_ProductInfo.m_sLocalCurrencyName);
                m_VipData[i].m_CommonData.m_BoardItem.SetUIStatus(m_VipData[i].m_CommonData.m_iStatus, m_VipData[i].m_iCurrenRewardTimes,
                                                                    m_VipData[i].m_iTotlaRewardTimes, m_VipData[i].m_CommonData.m_dLeftTime, string.Empty);
                m_VipData[i].m_CommonData.m_BoardItem.SetDragScrollView(bActiveDrag);
                m_VipData[i].m_CommonData.m_BoardItem.transform.localPosition = new Vector3(iSetBoarderCount * m_iBoardInterval, 0, 0);
                iSetBoarderCount++;
            }

            // With no visible board this is -210, so the coming-soon card sits at 110 with the
            // default intervals.
            int iLastBoardPos = (iSetBoarderCount - 1) * m_iBoardInterval;
            m_ComingSoonPrefab.transform.localPosition = new Vector3(iLastBoardPos + m_iComingInterval, 0, 0);
            if (m_ComingDragView != null && m_ComingDragView.enabled != bActiveDrag)
            {
                m_ComingDragView.enabled = bActiveDrag;
            }

            if (m_WindowScroll != null)
            {
                // Resets the scroll view after the layout changes.
                m_WindowScroll.ResetPosition();
            }
        }

        /// <summary>
        /// Speed-up state is set before the boards advance, then each sailing or collectable board
        /// moves to its next state.
        /// </summary>
        private void StartTimerOrReward()
        {
            SetTimeSpeedUpCount();

            for (int i = 0; i < m_NormalData.Count; i++)
            {
                if (m_NormalData[i].m_CommonData.m_iStatus == 2 ||
                    m_NormalData[i].m_CommonData.m_iStatus == 3)
                {
                    m_NormalData[i].m_CommonData.m_BoardItem.ToSetNextState();

                    if (m_NormalData[i].m_CommonData.m_iStatus == 3)
                    {
                        // Stores 1 under this boat's key for a collectable boat; OnClickReward
                        // sets it back to 0 when the reward is requested.
                        string sNotifiKey = m_sFishBoatID + m_NormalData[i].m_CommonData.m_sBoatID;
                        Local.SetInt(sNotifiKey, 1);
                    }
                }
            }

            for (int i = 0; i < m_VipData.Count; i++)
            {
                if (m_VipData[i].m_CommonData.m_iStatus == 2 ||
                    m_VipData[i].m_CommonData.m_iStatus == 3)
                {
                    m_VipData[i].m_CommonData.m_BoardItem.ToSetNextState();

                    if (m_VipData[i].m_CommonData.m_iStatus == 3)
                    {
                        string sNotifiKey = m_sFishBoatID + m_VipData[i].m_CommonData.m_sBoatID;
                        Local.SetInt(sNotifiKey, 1);
                    }
                }
            }
        }

        private void SetTimeSpeedUpCount()
        {
            // A period is shown only for an end time above zero, so the initial -1 and 0 both show
            // the no-speed-up state.
            if (m_dTimeSpeedUpEnd > 0)
            {
                // The old callback is removed before a new target is set so a refresh does not
                // register SpeedupTimeUp twice.
                if (m_SpeedupTimer != null)
                    m_SpeedupTimer.CleanCallback(SpeedupTimeUp);

                // Seconds are added to the Unix epoch; a start of 86400 gives Jan 2, 1970. Month
                // names follow the current culture.
                var TimeStart = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
                TimeStart = TimeStart.AddSeconds(m_dTimeSpeedUpStart);
                var TimeEnd = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
                TimeEnd = TimeEnd.AddSeconds(m_dTimeSpeedUpEnd);
                m_SpeedupLabel.text = TimeStart.ToString("MMM.dd, yyyy") + " ~ " + TimeEnd.ToString("MMM.dd, yyyy");

                if (!m_SpeedupTimer.gameObject.activeSelf)
                {
                    m_SpeedupTimer.gameObject.SetActive(true);
                }
                if (m_SpeedupTimerBottomIcon.activeSelf)
                {
                    m_SpeedupTimerBottomIcon.SetActive(false);
                }

                // SpeedupTimeUp runs when the countdown reaches the end timestamp.
                m_SpeedupTimer.SetTargetTimestamp(m_dTimeSpeedUpEnd, SpeedupTimeUp);

                // Start Time
                m_SpeedupTimer.StartCounting();

                SwitchTimeSpeedUpIcon(true);
            }
            else // no time speed up icon
            {
                if (m_SpeedupTimer.gameObject.activeSelf)
                {
                    m_SpeedupTimer.gameObject.SetActive(false);
                }
                if (!m_SpeedupTimerBottomIcon.activeSelf)
                {
                    m_SpeedupTimerBottomIcon.SetActive(true);
                }

                SwitchTimeSpeedUpIcon(false);
            }
        }

        /// <summary>
        /// Returns the window to the no-speed-up look once the period ends.
        /// </summary>
        private void SpeedupTimeUp()
        {
            if (m_SpeedupTimer.gameObject.activeSelf)
            {
                m_SpeedupTimer.gameObject.SetActive(false);
            }
            if (!m_SpeedupTimerBottomIcon.activeSelf)
            {
                m_SpeedupTimerBottomIcon.SetActive(true);
            }

            SwitchTimeSpeedUpIcon(false);
        }

        /// <summary>
        /// On free boats the card icon shows only while sailing (status 2) and the door icon
        /// follows _bActive; paid boats never show either icon.
        /// </summary>
        private void SwitchTimeSpeedUpIcon(bool _bActive)
        {
            for (int i = 0; i < m_NormalData.Count; i++)
            {
                if (m_NormalData[i].m_CommonData.m_iStatus == 2)
                {
                    m_NormalData[i].m_CommonData.m_BoardItem.SetTimeSpeedUpIcon(_bActive);
                }
                else
                {
                    m_NormalData[i].m_CommonData.m_BoardItem.SetTimeSpeedUpIcon(false);
                }
                m_NormalData[i].m_CommonData.m_BoardItem.SetDoorTimeSpeedUpIcon(_bActive);
            }

            for (int i = 0; i < m_VipData.Count; i++)
            {
                m_VipData[i].m_CommonData.m_BoardItem.SetTimeSpeedUpIcon(false);
                m_VipData[i].m_CommonData.m_BoardItem.SetDoorTimeSpeedUpIcon(false);
            }
        }

        // Send cmd from server when purchase end      
        private void OnBuyItemComplete(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
        {
            BuyCtrl.s_BuyProductCallback -= OnBuyItemComplete;
            CancelInvoke("WaitForBuyComplete");

            if (status == ArkClient.ResultStatus.Ok)
            {
                // An Ok status with no product data is treated as an error.
                var purchaseProduct = m_BuyCtrl.ObtainProductData;

                if (purchaseProduct != null)
                {
                    // Subscribing before PurchaseSuccess means the handler is in place whenever
                    // the end event fires.
                    PurchaseManager.PurchaseEndEvent += OnPurchaseEnd;

                    if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER &&
                        GameLogic_Lobby.Instance != null)
                    {
                        // Before refalsh, set Reflash target
                        PlayerUIManager.Instance.SetReFlashData(0, 0, m_FishBoatItemReward);
                    }

                    PurchaseManager.PurchaseSuccess(purchaseProduct);

                    ShowLoading(false);

                    // BUYCOMPLETE is one of the states ReSendCMD accepts, so the boards are
                    // refreshed to show the bought boat.
                    m_State = State.BUYCOMPLETE;
                    ReSendCMD();
                }
                else
                {
                    ShowErrorMsg();
                    ClickXButton();
                }
            }
            else if (status == ArkClient.ResultStatus.ThirdPartyCancel)
            {
                // A store cancellation also refreshes; loading stays visible from the buy click
                // until the refresh finishes.
                m_State = State.BUYCOMPLETE;
                ReSendCMD();
            }
            else
            {
                ShowErrorMsg();
                ClickXButton();
            }

            // The X button was disabled in OnClickBuyBtn and is enabled again here on every path.
            if (m_XBtn != null)
            {
                m_XBtn.isEnabled = true;
            }
        }

        /// <summary>
        /// Runs once per subscription because it removes itself, and it pairs with the
        /// SetReFlashData call made before PurchaseSuccess.
        /// </summary>
        private void OnPurchaseEnd(object o, EventArgs e)
        {
            PurchaseManager.PurchaseEndEvent -= OnPurchaseEnd;

            // OnBuyItemComplete hid the loading screen before starting the refresh; if that
            // refresh has not finished, loading is shown again.
            if (m_State == State.REFRESH)
            {
                ShowLoading(true);
            }

            if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER &&
                GameLogic_Lobby.Instance != null)
            {
                //After normal refresh
                PlayerUIManager.Instance.ReFlashData();
            }
        }

        // Reward
        private void GetRewardCallBack(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
        {
            if (m_State == State.CLOSE)
                return;

            if (status != ArkClient.ResultStatus.Ok || arkData == null)
            {
                ShowErrorMsg();
                ClickXButton();
                return;
            }

            if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER)
            {
                GameClient.Instance.getPlayerSystem().SendFishBoatReward();//打漁船得獎勵時需要發送專用指令
            }

            if (arkData.fields.ContainsKey("data"))
            {
                JSON jsData = arkData.ToJSON("data");
                if (!jsData.fields.ContainsKey("reward_data_list")
                    || jsData.ToArray<JSON>("reward_data_list").Length == 0)
                {
                    ShowErrorMsg();
                    ClickXButton();
                    return;
                }

                // Loading is hidden so the reward window is visible while the boards refresh
                // underneath it from GET_REWARD.
                ShowLoading(false);
                ReSendCMD();

                GameObject poMsgObj = PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.FH_CachaponRewardWindow);
                FH_CachaponRewardWindow rewardWindow = poMsgObj.GetComponent<FH_CachaponRewardWindow>();
                // Reward-window sounds are routed through ChangeSoundIndex, and
                // CloseRewardWindowEvent runs when the window closes.
                rewardWindow.SetInit(jsData, CloseRewardWindowEvent, null, ChangeSoundIndex, true);

                if (m_XBtn != null)
                {
                    // Stays disabled until CloseRewardWindowEvent enables it again.
                    m_XBtn.isEnabled = false;
                }
            }
            else
            {
                ShowErrorMsg();
                ClickXButton();
            }
        }

        private void CloseRewardWindowEvent()
        {
            if (m_XBtn != null)
            {
                m_XBtn.isEnabled = true;
            }

            PlaySoundClip(SoundIndex.BTN_CLICK);

            // If the refresh started in GetRewardCallBack is still pending, loading comes back
            // until GenerateItemBoard hides it.
            if (m_State == State.REFRESH)
            {
                ShowLoading(true);
            }
        }

        /// <summary>
        /// Sometime if purchase end ,but cmd can't be send, cause gray screen.
        /// </summary>
        private void WaitForBuyComplete()
        {
            if (m_State == State.BUY && m_waitForBuyCompleteTimer.IsAbove(WaitCtrl.WaitTimeBuySpecial))
            {
                var errInfo = new ErrorInfo(ErrorType.CLIENT_PROTECT, 999);
                PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE, errInfo);

                m_State = State.CLOSE;
            }
        }

        private void StopTimeUpCallBack()
        {
            // Boards may not exist yet, for example when SetJson runs before the first
            // GenerateItemBoard, so each one is null-checked.
            for (int i = 0; i < m_NormalData.Count; i++)
            {
                if (m_NormalData[i].m_CommonData.m_BoardItem != null)
                {
                    m_NormalData[i].m_CommonData.m_BoardItem.StopTimeUpCallBack();
                }
            }
            for (int i = 0; i < m_VipData.Count; i++)
            {
                if (m_VipData[i].m_CommonData.m_BoardItem != null)
                {
                    m_VipData[i].m_CommonData.m_BoardItem.StopTimeUpCallBack();
                }
            }
        }

        private void PlaySoundClip(SoundIndex _SoundIndex)
        {
            if (m_AudioCtrlManager != null)
            {
                m_AudioCtrlManager.PlaySound((int)_SoundIndex);
            }
        }

        private IEnumerator DelayToReSend()
        {
            // The wait lets the server apply the previous action before the status is requested
            // again.
            yield return new WaitForSeconds(m_fDelayResendTime);
            SendFishGameCMD();
        }

        #region Implement of PopUpMessageBase
        #region Show Log and error
        public void ShowLog(string _sLog, bool _bError = false)
        {

        }

        public void ShowErrorMsg(string _sErrorID = "")
        {
            // The id follows the generic error text after a space; with the default empty id only
            // the trailing space is added.
            string poErrString = MultLang.GetText(MultLangSet.Comm, Txt.ERROR_UNEXPECTED) + " " + _sErrorID;
            PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, poErrString);
        }
        #endregion

        #endregion

        /// <summary>
        /// Requires m_BuyCtrl to be set, which Start does first; the reply goes to
        /// GetFishGameCMDCallBack.
        /// </summary>
        public void SendFishGameCMD()
        {
            JSON requestData = new JSON();
            requestData["lang"] = LanguageCtrl.Instance.GetDeviceLangCodeForServer();
            requestData["pay_type"] = m_BuyCtrl.m_sPayType;
            NetCnct.Instance.SendCmd(CMD.GET_FISHING_BOAT_STATUS, requestData, GetFishGameCMDCallBack);
        }

        #region Event
        /// <summary>
        /// Set Callback to tell Event that every thing's closed
        /// </summary>
        public void SetCloseEvent(Action<bool> _Event)
        {
            m_CloseEvent = _Event;
        }

        public void SetBtnIconEvent(Action<bool> _Event)
        {
            m_SwitchIconBtnEvent = _Event;
        }

        /// <summary>
        /// Must run before Start, which reads the flag to pick the logged open event.
        /// </summary>
        public void RecordLog(bool _bAuto)
        {
            m_bAutoPop = _bAuto;
        }

        /// <summary>
        /// Shows the generic error and closes the window.
        /// </summary>
        public void PopErrorMsg()
        {
            ShowErrorMsg();
            ClickXButton();
        }

        public void OnClickInfo(int _iIndex, BoatType _BoatType)
        {
            // Ignored unless IDLE, so clicks during loading, buying or refresh do nothing.
            if (m_State != State.IDLE)
                return;

            PlaySoundClip(SoundIndex.BTN_CLICK);

            GameObject poMsgObj = PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.FH_FISH_GAME_INFO_MSG);

            string sData = string.Empty;
            string sType = string.Empty;
            if (_BoatType == BoatType.VIP)
            {
                // _iIndex is the list index the board received in SetData, so it indexes the
                // matching list directly.
                sData = m_VipData[_iIndex].m_CommonData.m_sBoatID;
                sType = "paid";
            }
            else
            {
                sData = m_NormalData[_iIndex].m_CommonData.m_sBoatID;
                sType = "free";
            }

            if (poMsgObj != null)
            {
                FH_FishBoatInfoWindow _InfoWindow = poMsgObj.GetComponent<FH_FishBoatInfoWindow>();
                _InfoWindow.InitSet(sData, sType);
            }
        }

        /// <summary>
        /// Requests the reward for one boat and moves to GET_REWARD so other clicks are blocked
        /// until the refresh that follows.
        /// </summary>
        public void OnClickReward(int _iIndex, BoatType _BoatType)
        {
            if (m_State != State.IDLE)
                return;

            PlaySoundClip(SoundIndex.BTN_CLICK);

            ShowLoading(true);
            m_State = State.GET_REWARD;

            JSON requestData = new JSON();
            requestData["lang"] = LanguageCtrl.Instance.GetDeviceLangCodeForServer();

            int iBoarderType = 0;
            string sBoardID = string.Empty;
            if (_BoatType == BoatType.VIP)
            {
                // reason_id is 3 for a paid boat and 2 for a free one.
                requestData["reason_id"] = 3;
                requestData["reward_id"] = m_VipData[_iIndex].m_CommonData.m_sRewardID;
                iBoarderType = m_VipData[_iIndex].m_CommonData.m_iBoatSkin;
                sBoardID = m_VipData[_iIndex].m_CommonData.m_sBoatID;
            }
            else
            {
                requestData["reason_id"] = 2;
                requestData["reward_id"] = m_NormalData[_iIndex].m_CommonData.m_sRewardID;
                iBoarderType = m_NormalData[_iIndex].m_CommonData.m_iBoatSkin;
                sBoardID = m_NormalData[_iIndex].m_CommonData.m_sBoatID;
            }

            string sNotifiKey = m_sFishBoatID + sBoardID;
            // Clears the collectable flag set in StartTimerOrReward and cancels this boat's
            // pending notification before the request goes out.
            Local.SetInt(sNotifiKey, 0);
            FH_FishBoatPushManager.Instance.CancelNotification(sBoardID);

            NetCnct.Instance.SendCmd(CMD.GET_FISH_REWARD, requestData, GetRewardCallBack);
        }

        /// <summary>
        /// Starts a store purchase. The product comes from m_VipData at _iIndex, and the watchdog
        /// timer is reset before the state becomes BUY so WaitForBuyComplete measures from this
        /// click.
        /// </summary>
        public void OnClickBuyBtn(int _iIndex, BoatType _BoatType)
        {
            if (m_State != State.IDLE)
                return;

            if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER &&
                GameClient.Instance != null)
            {
                // In the Fish Hunter room the game is asked to pause while the store flow runs.
                ValriZo.GameClient.Instance.getGameSystem().sendPauseGameRequest();
            }

            PlaySoundClip(SoundIndex.BTN_CLICK);

            if (m_XBtn != null)
            {
                m_XBtn.isEnabled = false;
            }

            ShowLoading(true);

            // Removed again in OnBuyItemComplete and OnDestroy.
            BuyCtrl.s_BuyProductCallback += OnBuyItemComplete;

            var productInfo = m_VipData[_iIndex].m_ProductInfo;
            m_BuyCtrl.SendMakeOrder(productInfo, false);
            m_waitForBuyCompleteTimer.Reset();

            m_State = State.BUY;

            // Cancelling first keeps a single repeating watchdog even if an earlier one is still
            // running.
            CancelInvoke("WaitForBuyComplete");
            InvokeRepeating("WaitForBuyComplete", 0.0f, 0.1f);
        }

        public void OnClickGoToBtn()
        {
            PlaySoundClip(SoundIndex.BTN_CLICK);

            if (DragonCtrl.sFishHunterData == null)
            {
                DragonCtrl.sFishHunterData = new FishHunterData();
            }
            // VIP level 2 or higher picks the "vip" room; level 1 or 0 picks "normal".
            DragonCtrl.sFishHunterData.sChooseRoom = UserData.Instance.m_iVIPLv > 1 ? "vip" : "normal";
            DragonCtrl.sFishHunterData.iChooseBet = 500;
            // Start clears this flag the next time the window opens.
            DragonCtrl.sFishHunterData.m_bCollectFishBoatReward = true;

            LoadSceneManager.Instance.LoadScene("FishHunter_Init", false);
            ClickXButton();
        }

        public void ReSendCMD()
        {
            // Accepted only from IDLE or right after a reward or purchase, so a second call while
            // REFRESH or BUY is ignored.
            if (m_State != State.IDLE &&
                m_State != State.GET_REWARD &&
                m_State != State.BUYCOMPLETE)
                return;

            // Only the IDLE path shows loading here; the reward and purchase paths bring it back
            // through CloseRewardWindowEvent and OnPurchaseEnd.
            if (m_State == State.IDLE)
            {
                ShowLoading(true);
            }

            StopTimeUpCallBack();

            // REFRESH blocks clicks until GenerateItemBoard sets IDLE after the new reply is laid
            // out.
            m_State = State.REFRESH;

            if (m_DelaySendCoroutine != null)
            {
                StopCoroutine(m_DelaySendCoroutine);
                m_DelaySendCoroutine = null;
            }
            m_DelaySendCoroutine = StartCoroutine(DelayToReSend());
        }

        /// <summary>
        /// To translate Cachapon Sound
        /// </summary>
        public void ChangeSoundIndex(Cachapon.SoundIndex _CachaponIndex)
        {
            // Maps each reward-window sound to the same-named entry here; a value with no match
            // plays nothing.
            SoundIndex SoundIndex = SoundIndex.BTN_CLICK;
            bool bFind = true;

            switch (_CachaponIndex)
            {
                case Cachapon.SoundIndex.BTN_CLICK:
                    SoundIndex = SoundIndex.BTN_CLICK;
                    break;
                case Cachapon.SoundIndex.CACHAPON_WIN:
                    SoundIndex = SoundIndex.CACHAPON_WIN;
                    break;
                case Cachapon.SoundIndex.CACHAPON_BIG_WIN:
                    SoundIndex = SoundIndex.CACHAPON_BIG_WIN;
                    break;
                case Cachapon.SoundIndex.MOVE_MULT_ITEM:
                    SoundIndex = SoundIndex.MOVE_MULT_ITEM;
                    break;
                default:
                    bFind = false;
                    break;
            }

            if (bFind)
            {
                PlaySoundClip(SoundIndex);
            }
        }
        #endregion
    }
}
