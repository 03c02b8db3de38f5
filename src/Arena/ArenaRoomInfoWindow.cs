/*
 * Shows one arena room's details in a popup: fee and currency, center and machine names, machine
 * icon, player count, entry and recovery countdowns, a recycled prize list, and one action button
 * (join, free pass or resume). SetData must run first, because it caches the room JSON and builds
 * m_RoomData; Start then runs Co_SetupUI, which returns at once if that data is missing. m_Status
 * is shared state: it starts from the room data, and both countdown coroutines may change it and
 * call UpdateRoomStatus to swap or disable the buttons. Entering a room is asynchronous:
 * ClickEnter subscribes to a static response event, and ReceivedEnterRoomCallback unsubscribes and
 * restores the button on error. Start subscribes to buy events and OnDestroy removes every
 * subscription.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Arena
{
    public class ArenaRoomInfoWindow : PopUpMessageBaseData
    {
        /// <summary>
        /// Warning threshold in seconds, used when the JSON has no "warning_time". A countdown
        /// switches to its warning colour once fewer seconds than this remain, so 600 means the
        /// last ten minutes.
        /// </summary>
        private readonly float m_fDefaultWarningTime = 600f;

        [SerializeField]
        private UILabel m_CurrencyLabel;

        [SerializeField]
        private MultLangBehaviour m_CenterNameLabel;

        [SerializeField]
        private MultLangBehaviour m_MachineNameMultLang;

        [SerializeField]
        private UISprite m_MachineIconSprite;

        [SerializeField]
        private UILabel m_RoomIDLabel;

        [SerializeField]
        private UILabel m_PlayerLimitLabel;

        [SerializeField]
        private UILabel m_CountDownTimeLabel;

        [SerializeField]
        private GameObject[] m_EntryPriceKindObjs;

        [SerializeField]
        private GameObject[] m_FrameBgObjs;

        [SerializeField]
        private UIButton m_JoinBtn;

        [SerializeField]
        private UIGridWrapContent m_PrizeGridWrapContent;

        [SerializeField]
        private UIScrollView m_PrizeScrollView;

        [SerializeField]
        private GameObject m_PrizeItem;

        [SerializeField]
        private TournamentCenter.TournamentBuyTicket m_TournamentBuyTicket;

        [SerializeField]
        private TournamentCenter.TournamentAboutGem m_TournamentAboutGem;

        [SerializeField]
        private UILabel m_RecoveryTimeLabel;

        [SerializeField]
        private UIButton m_ResumeBtn;

        [SerializeField]
        private Animator m_FlashScaleAnima;

        [SerializeField]
        private UIButton m_FreePassBtn;

        [SerializeField]
        private GameObject m_FreePassGobj;

        [SerializeField]
        private GameObject m_FreePassPlusGobj;

        [SerializeField]
        private UIWidgetGrid m_TicketUIWidgetGrid;

        [SerializeField]
        private RedDotNotification m_RedDotNotification;

        private RoomData m_RoomData;

        private JSON m_JsonData;

        private string m_strRoomID;

        /// <summary>
        /// Read by both countdown coroutines to choose between the warning colour and the normal
        /// colour.
        /// </summary>
        private float m_fWarningTimeSec;

        /// <summary>
        /// Working copy of the room status. The countdowns move it to CLOSED or back to JOIN
        /// without changing m_RoomData.
        /// </summary>
        private RoomStatus m_Status;

        private List<GameObject> m_ItemObjList;

        /// <summary>
        /// Stays 0 unless OpenEntryKind shows a positive free-pass fee for the ticket kind. The
        /// value is passed to EnterRoom.
        /// </summary>
        private int m_iUseFreePass;

        /// <summary>
        /// Set only when a free pass is the whole fee (ticket fee zero). UpdateRoomStatus then
        /// shows the free-pass button instead of the join button.
        /// </summary>
        private bool m_bOnlyFreePass;

        /// <summary>
        /// Backing list for the recycled prize cells. OnInitializePrizeItem indexes into it.
        /// </summary>
        private List<PrizeData> m_PrizeJSONList;

        /// <summary>
        /// The button that last sent an enter request, kept so that a failed response can re-enable
        /// its collider.
        /// </summary>
        private GameObject m_EnterSender;

        private NetCnct m_net = NetCnct.Instance;

        /// <summary>
        /// Selects which currency view ClickBuy and CostCurrencyEnterGameCallback update. If
        /// SetData finds no positive fee, the field keeps its previous value.
        /// </summary>
        private CurrencyType m_CostType = CurrencyType.TICKET;

        private void Awake()
        {
            // The wrap content reuses a few cell objects and calls this method whenever a cell is
            // moved to show another row.
            m_PrizeGridWrapContent.onInitializeItem = OnInitializePrizeItem;
        }

        /// <summary>
        /// Maps a virtual row to a prize. A row past the end of the list hides its cell, so with 3
        /// prizes realIndex 4 is set inactive. With no list loaded, the cell is left untouched.
        /// </summary>
        private void OnInitializePrizeItem(GameObject go, int wrapIndex, int realIndex)
        {
            if (m_PrizeJSONList == null || m_PrizeJSONList.Count <= 0)
            {
                return;
            }

            if (realIndex < m_PrizeJSONList.Count)
            {
                PrizeData prizeData = m_PrizeJSONList[realIndex];

                ArenaPrizeListItemWithTopEffect prizeListItem = go.GetComponent<ArenaPrizeListItemWithTopEffect>();
                prizeListItem.SetUI(prizeData);

                go.SetActive(true);
            }
            else
            {
                go.SetActive(false);
            }
        }

        public override void SetData(JSON jsonData)
        {
            m_JsonData = jsonData;

            int center_index = m_JsonData.ToInt("center_index");
            m_CenterNameLabel.SetLabelString("center_name", m_JsonData.ToString("center_Name"));

            JSON roomInfoJSON = m_JsonData.ToJSON("room_info");
            JSON feeJSON = roomInfoJSON.ToJSON("fee");

            // A ticket or free-pass fee takes precedence over a gem fee, and only one of the two
            // currency panels stays active. The label uses N0, so 12345 shows with group
            // separators and no decimals.
            if (feeJSON.ToDouble("ticket") > 0 || feeJSON.ToDouble("free_pass") > 0)
            {
                m_CurrencyLabel.text = m_JsonData.ToDouble("ticket").ToString("N0");
                m_TournamentBuyTicket.gameObject.SetActive(true);

                if (m_TournamentAboutGem != null)
                {
                    m_TournamentAboutGem.gameObject.SetActive(false);
                }

                m_CostType = CurrencyType.TICKET;
            }
            else if (feeJSON.ToDouble("gem") > 0)
            {
                m_CurrencyLabel.text = m_JsonData.ToDouble("gem").ToString("N0");
                m_TournamentBuyTicket.gameObject.SetActive(false);

                if (m_TournamentAboutGem != null)
                {
                    m_TournamentAboutGem.gameObject.SetActive(true);
                }

                m_CostType = CurrencyType.GEM;
            }

            // The JSON may override the warning threshold. Without the key, the 600-second default
            // applies.
            if (m_JsonData.fields.ContainsKey("warning_time"))
            {
                m_fWarningTimeSec = jsonData.ToFloat("warning_time");
            }
            else
            {
                m_fWarningTimeSec = m_fDefaultWarningTime;
            }

            // Parses the same "room_info" object that was read for the fee. The ID and status are
            // copied so that later status changes stay local to this window.
            m_RoomData = new RoomData(jsonData.ToJSON("room_info"));
            m_strRoomID = m_RoomData.m_sID;
            m_Status = m_RoomData.m_Status;
        }

        /// <summary>
        /// Builds the UI over several frames. Room info comes first, then the prize list one frame
        /// later, so the work is spread out instead of done in one frame.
        /// </summary>
        private IEnumerator Co_SetupUI()
        {
            if (m_RoomData == null)
            {
                yield break;
            }

            CreateRoomInfo();
            yield return null;

            // 創建獎勵列表
            if (m_RoomData.m_PrizeList != null)
            {
                CreatePrizeList(m_RoomData.m_PrizeList);
            }

            yield return null;
        }

        private void CreateRoomInfo()
        {
            // The room label is the ID with a "No." prefix. The player count below is red when the
            // room is closed and white otherwise.
            m_RoomIDLabel.text = "No." + m_strRoomID;

            // 多國語言
            string machineName = m_RoomData.m_sTitle;
            m_MachineNameMultLang.SetLabelString("machine_name", machineName);

            // 人數上限
            m_PlayerLimitLabel.text = string.Format((m_RoomData.m_Status == RoomStatus.CLOSED ? "[ff0000]" : "[ffffff]") + "{0}/{1}",
                m_RoomData.m_iJoinPlayerCount, m_RoomData.m_iMaxPlayerCount);

            // 入門價
            CurrencyData entryPriceData = m_RoomData.m_EntryPriceData;
            // Picks the entry-price kind in priority order: coin (0), then ticket or free pass
            // (1), then gem (2). The index matches the order of m_EntryPriceKindObjs. If every
            // price is zero, kind 0 is shown with the value 0. For example, ticket 0 with free
            // pass 1 gives kind 1, entry value 0 and free pass 1.
            double serverValue = 0;
            if (entryPriceData != null)
            {
                int frameBgIndex = 0;
                double freePass = 0d;

                if (entryPriceData.m_dCoin > 0)
                {
                    frameBgIndex = 0;
                    serverValue = entryPriceData.m_dCoin;
                }
                else if (entryPriceData.m_dTicket > 0 || entryPriceData.m_dFreePass > 0)
                {
                    frameBgIndex = 1;
                    serverValue = entryPriceData.m_dTicket;
                    freePass = entryPriceData.m_dFreePass;
                }
                else if (entryPriceData.m_dGem > 0)
                {
                    frameBgIndex = 2;
                    serverValue = entryPriceData.m_dGem;
                }

                OpenEntryKind(frameBgIndex, serverValue, freePass);
            }

            // Machine Icon
            string gameID = m_RoomData.m_sGameID;
            // Turns the game ID into a machine index, then looks up the small icon sprite for that
            // index.
            int iMachineIndex = DragonCtrl.GetMachineIDIndex(gameID);
            m_MachineIconSprite.spriteName = MachineIconAtlasManager.GetMachineSmallIconSpriteName(iMachineIndex);

            // Room倒數Timer
            long endTimeStampSec = m_RoomData.m_lEntryEndTimeStamp;
            // Converts the end timestamp in seconds by starting at the Unix epoch, adding 8 hours,
            // then adding the seconds. A value of 90 gives the epoch plus 8 h 1 min 30 s. The
            // result is compared against the server time in Co_UpdateTime.
            System.DateTime endTime = new DateTime(1970, 1, 1, 0, 0, 0).AddHours(8).AddSeconds(endTimeStampSec);
            // Red once under the warning threshold, white before that. When the countdown reaches
            // zero, the room is marked CLOSED.
            StartCoroutine(Co_UpdateTime(m_CountDownTimeLabel, endTime, "[ff0000]", "[ffffff]"));

            // 恢復時間
            if (m_Status == RoomStatus.RECOVERY)
            {
                // A recovery countdown runs only for rooms already in RECOVERY. It uses the same
                // timestamp conversion, shown red under the threshold and green otherwise.
                long recoveryEndTimeTimeStampSec = m_RoomData.m_lRecoveryEndTime;
                System.DateTime recoveryEndTime = new DateTime(1970, 1, 1, 0, 0, 0).AddHours(8).AddSeconds(recoveryEndTimeTimeStampSec);
                StartCoroutine(Co_UpdateResumeTime(m_RecoveryTimeLabel, recoveryEndTime, "[ff0000]", "[00ff00]"));
            }

            // Room狀態
            UpdateRoomStatus(m_Status);
        }

        /// <summary>
        /// An empty or null list leaves the previous prize state unchanged. Otherwise the list is
        /// stored for OnInitializePrizeItem, the wrap content gets the row count, and it is asked
        /// to lay out its cells.
        /// </summary>
        private void CreatePrizeList(List<PrizeData> _DataList)
        {
            if (_DataList == null || _DataList.Count == 0)
            {
                return;
            }

            if (m_ItemObjList == null)
            {
                m_ItemObjList = new List<GameObject>();
            }
            else
            {
                m_ItemObjList.Clear();
            }

            m_PrizeJSONList = _DataList;
            m_PrizeGridWrapContent.SetTotalCount(m_PrizeJSONList.Count);
            m_PrizeGridWrapContent.SortBasedOnScrollMovement();

            // With five or fewer prizes the scroll view component is disabled, so the list cannot
            // be dragged.
            if (m_PrizeScrollView != null && _DataList.Count <= 5)
            {
                m_PrizeScrollView.enabled = false;
            }
        }

        /// <summary>
        /// Once per second, recomputes the time left against server time rather than counting down
        /// locally, which keeps it in step after a pause. For example, 599 s left with a 600 s
        /// threshold shows the warning colour. At zero it shows zeros, switches to CLOSED only if
        /// not already closed, and ends.
        /// </summary>
        IEnumerator Co_UpdateTime(UILabel label, DateTime endTime, string strWarningColor, string strNormalColor)
        {
            while (true)
            {
                TimeSpan ts = endTime.Subtract(RealTimeSinceStartUp.Instance.GetServerDateTime());

                if (ts.TotalSeconds > 0)
                {
                    label.text = (ts.TotalSeconds < m_fWarningTimeSec ? strWarningColor : strNormalColor) + BaseFunc.getTimeString((int)ts.TotalSeconds).PadLeft(2, '0');
                }
                else
                {
                    label.text = strWarningColor + "00:00:00";

                    if (m_Status != RoomStatus.CLOSED)
                    {
                        m_Status = RoomStatus.CLOSED;
                        UpdateRoomStatus(m_Status);
                    }
                    break;
                }

                yield return new WaitForSeconds(1.0f);
            }
        }

        /// <summary>
        /// Works the same way as Co_UpdateTime, but on expiry returns the room to JOIN. If the
        /// entry countdown has already closed the room, the room stays CLOSED, so closing wins over
        /// recovery.
        /// </summary>
        IEnumerator Co_UpdateResumeTime(UILabel label, DateTime endTime, string strWarningColor, string strNormalColor)
        {
            while (true)
            {
                TimeSpan ts = endTime.Subtract(RealTimeSinceStartUp.Instance.GetServerDateTime());

                if (ts.TotalSeconds > 0)
                {
                    label.text = (ts.TotalSeconds < m_fWarningTimeSec ? strWarningColor : strNormalColor) + BaseFunc.getTimeString((int)ts.TotalSeconds).PadLeft(2, '0');
                }
                else
                {
                    label.text = strWarningColor + "00:00:00";

                    if (m_Status != RoomStatus.CLOSED)
                    {
                        m_Status = RoomStatus.JOIN;
                        UpdateRoomStatus(m_Status);
                    }
                    break;
                }

                yield return new WaitForSeconds(1.0f);
            }
        }
        /// <summary>
        /// 開啟入場kind:0 coin 1.ticket 2.gem
        /// </summary>
        private void OpenEntryKind(int iKind, double dEntryValue, double dFreePass)
        {
            // Every kind object other than iKind is hidden. An iKind outside the array therefore
            // leaves all of them hidden.
            for (int i = 0; i < m_EntryPriceKindObjs.Length; i++)
            {
                // open kind
                if (i == iKind)
                {
                    UILabel priceLabel = null;
                    // Ticket kind with a free-pass fee. If the ticket fee is also positive, the
                    // free pass, a plus sign and the ticket price all show. For example, ticket 5
                    // with free pass 1 shows "free pass + 5". With a zero ticket fee, only the
                    // free pass shows and m_bOnlyFreePass is set.
                    if (iKind == 1 && m_FreePassGobj != null && dFreePass > 0)
                    {
                        m_FreePassGobj.SetActive(true);
                        m_iUseFreePass = 1;
                        if (dEntryValue > 0)
                        {
                            m_FreePassPlusGobj.SetActive(true);
                            m_EntryPriceKindObjs[i].SetActive(true);
                            priceLabel = m_EntryPriceKindObjs[i].GetComponentInChildren<UILabel>(true);
                        }
                        else
                        {
                            m_FreePassPlusGobj.SetActive(false);
                            m_EntryPriceKindObjs[i].SetActive(false);
                            m_bOnlyFreePass = true;
                            // The ticket grid is re-enabled so it lays out whichever ticket
                            // widgets are now active.
                            m_TicketUIWidgetGrid.enabled = true;
                        }
                    }
                    else
                    {
                        if (m_FreePassGobj != null)
                        {
                            m_FreePassGobj.SetActive(false);
                        }
                        if (m_FreePassPlusGobj != null)
                        {
                            m_FreePassPlusGobj.SetActive(false);
                        }

                        m_EntryPriceKindObjs[i].SetActive(true);
                        priceLabel = m_EntryPriceKindObjs[i].GetComponentInChildren<UILabel>(true);
                        if (iKind == 1)
                        {
                            m_TicketUIWidgetGrid.enabled = true;
                        }
                    }

                    // priceLabel stays null in the free-pass-only case, so no price text is
                    // written.
                    if (priceLabel != null)
                    {
                        priceLabel.text = dEntryValue.ToString("N0");
                    }
                }
                else // close kind
                {
                    m_EntryPriceKindObjs[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// Chooses the visible button for the status. JOIN shows either the free-pass button or the
        /// join button, depending on m_bOnlyFreePass, so OpenEntryKind must already have run.
        /// RECOVERY shows resume. Any other status hides all buttons and logs an error.
        /// </summary>
        private void UpdateRoomStatus(RoomStatus status)
        {
            switch (status)
            {
                case RoomStatus.JOIN:
                    if (m_bOnlyFreePass)
                    {
                        m_FreePassBtn.gameObject.SetActive(true);
                        m_JoinBtn.gameObject.SetActive(false);
                        m_ResumeBtn.gameObject.SetActive(false);
                        m_RedDotNotification.SetActive(true);
                    }
                    else
                    {
                        m_FreePassBtn.gameObject.SetActive(false);
                        m_JoinBtn.gameObject.SetActive(true);
                        m_ResumeBtn.gameObject.SetActive(false);
                    }
                    break;

                case RoomStatus.CLOSED:

                    // CLOSED leaves the currently visible button on screen but disabled, with its
                    // collider off so it cannot be clicked. The checks run in order: join, then
                    // resume, then free pass. If none is active, nothing changes.
                    if (m_JoinBtn.gameObject.activeSelf)
                    {
                        m_JoinBtn.SetState(UIButtonColor.State.Disabled, false);
                        m_JoinBtn.GetComponent<BoxCollider>().enabled = false;
                        m_ResumeBtn.gameObject.SetActive(false);
                        m_FreePassBtn.gameObject.SetActive(false);
                    }
                    else if (m_ResumeBtn.gameObject.activeSelf)
                    {
                        m_ResumeBtn.SetState(UIButtonColor.State.Disabled, false);
                        m_ResumeBtn.GetComponent<BoxCollider>().enabled = false;
                        m_JoinBtn.gameObject.SetActive(false);
                        m_FreePassBtn.gameObject.SetActive(false);
                    }
                    else if (m_FreePassBtn.gameObject.activeSelf)
                    {
                        m_FreePassBtn.SetState(UIButtonColor.State.Disabled, false);
                        m_FreePassBtn.GetComponent<BoxCollider>().enabled = false;
                        m_JoinBtn.gameObject.SetActive(false);
                        m_ResumeBtn.gameObject.SetActive(false);
                    }
                    break;

                case RoomStatus.RECOVERY:
                    m_JoinBtn.gameObject.SetActive(false);
                    m_ResumeBtn.gameObject.SetActive(true);
                    m_FreePassBtn.gameObject.SetActive(false);
                    break;

                default:
                    m_JoinBtn.gameObject.SetActive(false);
                    m_ResumeBtn.gameObject.SetActive(false);
                    m_FreePassBtn.gameObject.SetActive(false);
                    Debug.LogError("UpdateRoomStatus: Error");
                    break;
            }
        }

        /// <summary>
        /// Activates one frame background and deactivates the rest. An index at or past the end
        /// changes nothing, and a negative index hides every frame.
        /// </summary>
        private void ChangeFrame(int index)
        {
            if (index < m_FrameBgObjs.Length)
            {
                for (int j = 0; j < m_FrameBgObjs.Length; j++)
                {
                    if (j == index)
                    {
                        m_FrameBgObjs[j].SetActive(true);
                    }
                    else
                    {
                        m_FrameBgObjs[j].SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// A disabled collider means a request from this button is already pending or the room is
        /// closed, so the click is ignored. Otherwise the collider is turned off to block repeat
        /// clicks, the response handler is subscribed before the request is sent, and the cost
        /// callback is assigned after the request.
        /// </summary>
        public void ClickEnter(GameObject sender)
        {
            m_EnterSender = sender;

            if (sender != null && sender.GetComponent<BoxCollider>().enabled == false)
            {
                return;
            }

            if (sender != null)
            {
                sender.GetComponent<BoxCollider>().enabled = false;
            }

            ArenaCtrl.s_ReceiveEnterRoom += ReceivedEnterRoomCallback;
            ArenaLobby.MonoRef.EnterRoom(m_strRoomID, m_iUseFreePass);
            ArenaLobby.MonoRef.m_CostCurrencyEnterGameCallback = CostCurrencyEnterGameCallback;
        }

        private void ReceivedEnterRoomCallback(JSON json)
        {
            // Unsubscribes first, so each request is handled once. On a non-zero error code the
            // button's collider is re-enabled so the player can retry. On success the collider
            // stays off.
            ArenaCtrl.s_ReceiveEnterRoom -= ReceivedEnterRoomCallback;
            int errorCode = ArenaCtrl.s_monoRef.GetErrorCode(json);

            m_FlashScaleAnima.enabled = true;

            if (errorCode != 0)
            {
                if (m_EnterSender != null)
                {
                    m_EnterSender.GetComponent<BoxCollider>().enabled = true;
                }
            }
        }

        /// <summary>
        /// A one-shot handler that clears itself from the lobby. A positive cost updates the ticket
        /// or gem display, depending on m_CostType. A cost of zero or less changes nothing.
        /// </summary>
        private void CostCurrencyEnterGameCallback(int iCostCurrency)
        {
            ArenaLobby.MonoRef.m_CostCurrencyEnterGameCallback = null;

            if (m_TournamentBuyTicket != null && m_CostType == CurrencyType.TICKET)
            {
                if (iCostCurrency > 0)
                {
                    m_TournamentBuyTicket.UpdateTicketAndCost(UserData.Instance.m_dTicket, iCostCurrency);
                }
            }
            else if (m_TournamentAboutGem != null && m_CostType == CurrencyType.GEM)
            {
                if (iCostCurrency > 0)
                {
                    m_TournamentAboutGem.UpdateGemAndCost(iCostCurrency);
                }
            }
        }

        public void ClickBuy()
        {
            // Only ticket rooms can buy from this window, so a gem room ignores the request. Both
            // the button and the lobby event added in Start reach this method.
            if (m_CostType == CurrencyType.TICKET)
            {
                m_TournamentBuyTicket.OnClickBuyTicket(AfterButTicketCallback);
            }
        }

        private void AfterButTicketCallback(double _dTicketNum)
        {
            // After a purchase, the lobby's own ticket display is updated with the new amount.
            ArenaLobby.MonoRef.m_TournamentBuyTicket.UpdateTicketAmount(_dTicketNum);
        }

        // Use this for initialization
        void Start()
        {
            StartSound();
            SortPanelDepth();
            // Runs after SetData, so the coroutine can find m_RoomData.
            StartCoroutine(Co_SetupUI());

            // 準備付款所需
            BuyCtrl.s_BuyProductCallback += OnBuyTicketCallback;

            // The lobby reference may be null, in which case the buy event is not wired. Each
            // subscription made here is removed in OnDestroy.
            if (ArenaLobby.MonoRef != null)
            {
                ArenaLobby.MonoRef.m_ArenaRoomInfoClickBuy += ClickBuy;
            }
        }

        private void OnBuyTicketCallback(string arkType, Ark.ArkClient.ResultStatus status, JSON arkData, string sn, Ark.ArkConnModule www, JSON extraLocalData)
        {
            // Refreshes the currency label from the player's current ticket total, whatever status
            // or data the purchase callback carries.
            m_CurrencyLabel.text = UserData.Instance.m_dTicket.ToString("N0");
        }

        void OnDestroy()
        {
            // The enter-room handler is also removed here in case the window closes before the
            // response arrives. Static events would otherwise keep calling into a destroyed
            // window.
            ArenaCtrl.s_ReceiveEnterRoom -= ReceivedEnterRoomCallback;
            BuyCtrl.s_BuyProductCallback -= OnBuyTicketCallback;

            if (ArenaLobby.MonoRef != null)
            {
                ArenaLobby.MonoRef.m_ArenaRoomInfoClickBuy -= ClickBuy;
            }

            m_PrizeGridWrapContent.ClearObject();

            if (ArenaLobby.MonoRef != null)
            {
                // Clears the lobby's cost callback so it no longer points at this window.
                ArenaLobby.MonoRef.m_CostCurrencyEnterGameCallback = null;
            }
        }
    }
}
