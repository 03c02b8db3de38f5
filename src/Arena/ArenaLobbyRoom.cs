/*
 * Drives one arena room entry in a lobby list. SetData reads a room's JSON, fills the labels,
 * icon, prize and entry-fee widgets, and starts the entry countdown, plus the resume countdown
 * when the room is in recovery. The shared field m_Status moves between JOIN, RECOVERY and CLOSED
 * as those countdowns expire, and UpdateRoomStatus turns each state into the visible buttons,
 * effects and download widgets. While the room's game is not yet on the device, clicks go to the
 * download delegate instead of entry, and UpdateDownloadProgress drives the bar until its finish
 * flag re-applies the real status. Entry and resume clicks hand a small JSON request to the enter
 * delegate supplied by SetData.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace Arena
{
    public class ArenaLobbyRoom : UIListItemCommon
    {
        /// <summary>
        /// 遊戲名稱
        /// </summary>
        [HideInInspector]
        public string m_strGameName;

        #region UI物件變數

        /// <summary>
        /// 房間編號文字
        /// </summary>
        [SerializeField]
        private UILabel m_RoomIDLabel;

        /// <summary>
        /// 機台名字(多語系)
        /// </summary>
        [SerializeField]
        private MultLangBehaviour m_MachineNameMultLang;

        /// <summary>
        /// 進入人數文字
        /// </summary>
        [SerializeField]
        private UILabel m_PlayerLimitLabel;

        /// <summary>
        /// 倒數文字
        /// </summary>
        [SerializeField]
        private UILabel m_CountDownTimeLabel;

        /// <summary>
        /// 復活倒數文字
        /// </summary>
        [SerializeField]
        private UILabel m_RecoveryTimeLabel;

        /// <summary>
        /// 進行中按扭
        /// </summary>
        [SerializeField]
        private UIButton m_JoinBtn;

        /// <summary>
        /// 復活按扭
        /// </summary>
        [SerializeField]
        private UIButton m_ResumeBtn;

        /// <summary>
        /// 機台圖示
        /// </summary>
        [SerializeField]
        private UISprite m_MachineIcon;

        /// <summary>
        /// 獎金類別物件陣列
        /// 0.金幣, 1.門票, 2.鑰石
        /// </summary>
        [SerializeField]
        private GameObject[] m_PrizeKindObjs;

        /// <summary>
        /// 入場費類別物件陣列
        /// 0.金幣, 1.門票, 2.鑰石
        /// </summary>
        [SerializeField]
        private GameObject[] m_EntryPriceKindObjs;

        /// <summary>
        /// 獲獎人數文字(多語系)
        /// </summary>
        [SerializeField]
        private MultLangBehaviour m_WinCountMultLang;

        /// <summary>
        /// 最佳排名物件
        /// </summary>
        [SerializeField]
        private GameObject m_BestRankingObj;
        /// <summary>
        /// Receives the user_best_rank number when it is above zero; m_BestRankingObj is shown or
        /// hidden alongside it.
        /// </summary>
        [SerializeField]
        private UILabel m_BestRankingLabel;
        /// <summary>
        /// 框物件集合
        /// </summary>
        [SerializeField]
        private GameObject[] m_FrameBgObjs;

        /// <summary>
        /// 機台下載讀取條
        /// </summary>
        [SerializeField]
        private ScrollBarManager m_DownloadBar;
        /// <summary>
        /// Its fillAmount is set to the maximum minus the current value in UpdateDownloadProgress,
        /// so with a maximum of 1 it shrinks as the bar grows (0.25 done leaves 0.75).
        /// </summary>
        [SerializeField]
        private UISprite m_DownloadBgSprite;

        /// <summary>
        /// 下載文字物件
        /// </summary>
        [SerializeField]
        private GameObject m_DownloadHintObj;

        /// <summary>
        /// 下載比例文字
        /// </summary>
        [SerializeField]
        private UILabel m_DownloadRateLabel;

        /// <summary>
        /// 特效皮膚
        /// </summary>
        [SerializeField]
        private GameObject[] m_SpecialSkins;

        /// <summary>
        /// 按鈕開特效
        /// </summary>
        [SerializeField]
        private GameObject[] m_ResumeEffect;

        /// <summary>
        /// 關閉特效
        /// </summary>
        [SerializeField]
        private GameObject[] m_CloseEffect;

        /// <summary>
        /// Activated only when the entry fee is paid by free pass alone, with no ticket price.
        /// </summary>
        [SerializeField]
        private RedDotNotification m_RedDotNotification;

        /// <summary>
        /// Shown when a ticket-kind fee carries a free pass; it may be left unassigned, which
        /// OpenEntryKind checks before deciding on the free-pass layout.
        /// </summary>
        [SerializeField]
        private GameObject m_FreePassGobj;

        /// <summary>
        /// The plus sign between the free pass and a ticket price; shown only when both amounts are
        /// above zero.
        /// </summary>
        [SerializeField]
        private GameObject m_FreePassPlusGobj;

        /// <summary>
        /// Enabled whenever the ticket-kind fee is shown, so it can lay out whichever of the
        /// free-pass, plus and ticket widgets are active.
        /// </summary>
        [SerializeField]
        private UIWidgetGrid m_TicketUIWidgetGrid;

        #endregion

        /// <summary>
        /// 警告變色時間
        /// </summary>
        private float m_fWarningTimeSec;

        /// <summary>
        /// 截止時間(Stamp)
        /// </summary>
        private double m_dEntryEndTime = 0.0;

        /// <summary>
        /// 復活截止時間(Stamp)
        /// </summary>
        private double m_dResumeEndTime = 0.0;

        /// <summary>
        /// 進入遊戲代理物件
        /// </summary>
        
        private VoidJSONCallBack m_ClickEnterDelegate = null;

        /// <summary>
        /// 按下下載按鈕委派
        /// </summary>
        private RoomDownloadClickDelegate m_ClickDownloadDelegate = null;
        /// <summary>
        /// Hands the room itself to the owner, so the owner can download m_strGameName and report
        /// back through UpdateDownloadProgress and DisplayDownloadBar.
        /// </summary>
        public delegate void RoomDownloadClickDelegate(ArenaLobbyRoom room);

        /// <summary>
        /// 房間關閉回調
        /// </summary>
        private VoidBoolCallBack m_RoomCloseCallback = null;

        /// <summary>
        /// 房號ID
        /// </summary>
        private string m_strRoomID = "";

        /// <summary>
        /// 狀態文字色彩字串
        /// </summary>
        private string m_NormalColorString = "[ffffff]";

        /// <summary>
        /// 警告文字色彩字串
        /// </summary>
        private string m_WarningColorString = "[ff0000]";

        /// <summary>
        /// 截止時間(Stamp)
        /// </summary>
        private double m_dEndTimeStamp;

        /// <summary>
        /// 復活截止時間(Stamp)
        /// </summary>
        private double m_dResumeTimeStamp;

        /// <summary>
        /// 狀態
        /// </summary>
        private RoomStatus m_Status = RoomStatus.NONE;

        /// <summary>
        /// 連線管理器
        /// </summary>
        private NetCnct m_net = NetCnct.Instance;

        /// <summary>
        /// 是否下載
        /// </summary>
        private bool m_bIsDownload;

        /// <summary>
        /// 是否在下載
        /// </summary>
        private bool m_bIsDownloading;

        /// <summary>
        /// 特殊皮膚編號
        /// </summary>
        private int m_iSkinID;

        /// <summary>
        /// 房間倒數計時
        /// </summary>
        private Coroutine m_EndTimeCoroutine;

        /// <summary>
        /// 復活倒數計時
        /// </summary>
        private Coroutine m_ResumeTimeCoroutine;

        /// <summary>
        /// 是否正在下載
        /// </summary>
        public bool SetIsDownloading
        {
            get { return m_bIsDownloading; }
            // StartDownload sets this to true and nothing in this class sets it back, so false
            // must come through this setter before another download request can pass.
            set { m_bIsDownloading = value; }
        }

        /// <summary>
        /// 設置房間資訊
        /// </summary>
        /// <param name="jsonData">Room的資料內容</param>
        public void SetData(JSON jsonData, VoidJSONCallBack clickEnterDelegate, int indexOfFrame, 
            RoomDownloadClickDelegate clickDownload, VoidBoolCallBack isRoomClosedCallback)
        {
            #region 第一步，拿起Delegate翻出來看
            // Stop countdowns from an earlier SetData on this item first; otherwise an old
            // coroutine could keep writing the labels or close the room on a stale end time.
            if (m_EndTimeCoroutine != null)
                StopCoroutine(m_EndTimeCoroutine);

            if (m_ResumeTimeCoroutine != null)
                StopCoroutine(m_ResumeTimeCoroutine);

            // Enter and download delegates are kept when null is passed, but the close callback
            // below is always replaced, even with null.
            if (clickEnterDelegate != null)
                m_ClickEnterDelegate = clickEnterDelegate;

            if (clickDownload != null)
                m_ClickDownloadDelegate = clickDownload;

            m_RoomCloseCallback = isRoomClosedCallback;
            #endregion

            #region 第二步，解析所有來的資料
            m_strRoomID = jsonData.ToString("room_id");
            m_strGameName = jsonData.ToString("game_name");
            // Download state is read once here from the asset handler; afterwards only
            // UpdateDownloadProgress with its finish flag turns it true.
            m_bIsDownload = CheckGameDownload(m_strGameName);
            m_iSkinID = jsonData.ToInt("room_skin_id");
            // The skin ID is kept because ActiveResumeEffect also uses it to pick which resume
            // effect to light.
            SetSpecialSkin(m_iSkinID);

            ChangeFrame(indexOfFrame);

            // The real status is stored even when the game still has to be downloaded, because the
            // NEED_DOWNLOAD display and the end of the download both read m_Status to pick the
            // right button.
            m_Status = (RoomStatus)jsonData.ToInt("status"); //房間狀態

            if(m_bIsDownload)
                UpdateRoomStatus(m_Status);
            else
                UpdateRoomStatus(RoomStatus.NEED_DOWNLOAD);

            m_dEndTimeStamp = jsonData.ToDouble("entry_end_time");
            // The stamp is taken as seconds after the Unix epoch, with eight hours added, so it
            // can be compared with the server time the countdown reads; a stamp of 3600 becomes
            // 09:00 on the epoch day.
            System.DateTime endTime = new System.DateTime(1970, 1, 1, 0, 0, 0).AddHours(8).AddSeconds(m_dEndTimeStamp);
            m_EndTimeCoroutine = StartCoroutine(Co_UpdateTime(m_CountDownTimeLabel, endTime, m_WarningColorString, m_NormalColorString));

            // Only a room in recovery gets the second countdown, shown green until the warning
            // threshold; when it expires, the room moves to JOIN or CLOSED.
            if(m_Status == RoomStatus.RECOVERY)
            {
                m_dResumeTimeStamp = jsonData.ToDouble("recovery_end_time");
                System.DateTime resumeCloseTime = new System.DateTime(1970, 1, 1, 0, 0, 0).AddHours(8).AddSeconds(m_dResumeTimeStamp);
                m_ResumeTimeCoroutine = StartCoroutine(Co_UpdateResumeTime(m_RecoveryTimeLabel, resumeCloseTime, m_WarningColorString, "[00ff00]"));
            }

            m_RoomIDLabel.text = "No." + m_strRoomID;

            string machine_name = jsonData.ToString("room_title");
            m_MachineNameMultLang.SetLabelString("machine_name", machine_name);

            int join_player_count = jsonData.ToInt("join_player_count");
            int max_player_count = jsonData.ToInt("max_player_count");

            // The count turns red only when exactly full: 8/8 is red, 7/8 stays white.
            string limitColor = (join_player_count == max_player_count) ? "[ff0000]" : "[ffffff]";
            m_PlayerLimitLabel.text = string.Format(limitColor + "{0}/{1}", join_player_count, max_player_count);

            //獎金
            JSON jsonPrize = jsonData.ToJSON("total_prize");
            CurrencyData PrizeData = new CurrencyData(jsonPrize);
            double dPrizeValue = 0.0;

            if (PrizeData != null)
            {
                int iKind = 0;

                // The prize kind is the first positive amount in the order coin, ticket, gem; with
                // all three zero it falls back to kind 0 showing 0. For coin 0 and ticket 500,
                // kind 1 shows 500.
                if (PrizeData.m_dCoin > 0.0)
                {
                    iKind = 0;
                    dPrizeValue = PrizeData.m_dCoin;
                }
                else if (PrizeData.m_dTicket > 0.0)
                {
                    iKind = 1;
                    dPrizeValue = PrizeData.m_dTicket;
                }
                else if (PrizeData.m_dGem > 0.0)
                {
                    iKind = 2;
                    dPrizeValue = PrizeData.m_dGem;
                }

                OpenPrizeKind(iKind, dPrizeValue);
            }

            //入場費
            JSON jsonEntryPrice = jsonData.ToJSON("fee");
            CurrencyData EntryPriceData = new CurrencyData(jsonEntryPrice);
            double dEntryValue = 0.0;

            if (EntryPriceData != null)
            {
                int iKind = 0;
                double dFreePass = 0.0;

                // Same priority as the prize, except a free pass alone also selects the ticket
                // kind: ticket 0 with free pass 1 gives kind 1, value 0, free pass 1.
                if (EntryPriceData.m_dCoin > 0.0)
                {
                    iKind = 0;
                    dEntryValue = EntryPriceData.m_dCoin;
                }
                else if (EntryPriceData.m_dTicket > 0.0 || EntryPriceData.m_dFreePass > 0.0)
                {
                    iKind = 1;
                    dEntryValue = EntryPriceData.m_dTicket;
                    dFreePass = EntryPriceData.m_dFreePass;
                }
                else if (EntryPriceData.m_dGem > 0.0)
                {
                    iKind = 2;
                    dEntryValue = EntryPriceData.m_dGem;
                }

                OpenEntryKind(iKind, dEntryValue, dFreePass);
            }

            //遊戲圖示
            string game_id = jsonData.ToString("game_id");
            // The game_id is first mapped to a machine index, and that index picks the small icon
            // sprite name.
            int iMachineIDIndex = DragonCtrl.GetMachineIDIndex(game_id);
            m_MachineIcon.spriteName = MachineIconAtlasManager.GetMachineSmallIconSpriteName(iMachineIDIndex);

            //獲獎人數
            m_WinCountMultLang.SetLabelStringFormat("winner_count", new string[] { jsonData.ToInt("winner_count").ToString() });
            
            //我的最佳排名
            int mybest = jsonData.ToInt("user_best_rank");
            // A rank of zero or less means the user has no rank in this room, so the rank object
            // is hidden.
            if (mybest > 0)
            {
                m_BestRankingObj.SetActive(true);
                m_BestRankingLabel.text = mybest.ToString();
            }
            else
            {
                m_BestRankingObj.SetActive(false);
            }

            //警告
            if(jsonData.fields.ContainsKey("warning_time"))
                m_fWarningTimeSec = jsonData.ToFloat("warning_time");
            else
                m_fWarningTimeSec = (60 * 10); //預設10分鐘
#endregion

 
        }

        private void SetUpTimer(RoomStatus status, DateTime endTime)
        {
            if (status == RoomStatus.JOIN)
            {
                StartCoroutine(Co_UpdateTime(m_CountDownTimeLabel, endTime, m_WarningColorString, m_NormalColorString));
            }
            else
            {
                StartCoroutine(Co_UpdateTime(m_RecoveryTimeLabel, endTime, m_WarningColorString, "[00ff00]"));
            }
        }

        /// <summary>
        /// 倒數計時
        /// </summary>
        private IEnumerator Co_UpdateTime(UILabel label, DateTime endTime, string strWarningColor, string strNormalColor)
        {
            // Remaining time is recomputed from server time every second rather than counted down
            // locally, so the label follows the server clock. Text switches to the warning colour
            // once fewer than m_fWarningTimeSec seconds remain; with the default of 600, a value
            // of 599 shows red.
            while (true)
            {
                var ts = endTime.Subtract(RealTimeSinceStartUp.Instance.GetServerDateTime());

                if (ts.TotalSeconds > 0)
                {
                    label.text = (ts.TotalSeconds < m_fWarningTimeSec ? strWarningColor : strNormalColor) + BaseFunc.getTimeString((int)ts.TotalSeconds).PadLeft(2, '0');
                }
                else
                {
                    // On expiry the room closes only when it is neither closed nor in recovery; in
                    // RECOVERY this loop just ends, and Co_UpdateResumeTime later rereads
                    // m_dEndTimeStamp to decide.
                    label.text = strWarningColor + "00:00:00";

                    //非關閉且非復活狀態時，倒數結束即關閉房間
                    if(m_Status != RoomStatus.CLOSED && m_Status != RoomStatus.RECOVERY)
                    {
                        // CloseCallback has to run before m_Status becomes CLOSED, because it
                        // returns early once the status is already CLOSED.
                        CloseCallback();
                        m_Status = RoomStatus.CLOSED;
                        UpdateRoomStatus(m_Status);
                    }

                    break;
                }
                yield return new WaitForSeconds(1);
            }
        }

        /// <summary>
        /// 復活倒數計時
        /// </summary>
        private IEnumerator Co_UpdateResumeTime(UILabel label, DateTime endTime, string strWarningColor, string strNormalColor)
        {
            // Same per-second display as Co_UpdateTime, but its expiry either hands the room back
            // to JOIN or closes it.
            while (true)
            {
                var ts = endTime.Subtract(RealTimeSinceStartUp.Instance.GetServerDateTime());

                if (ts.TotalSeconds > 0)
                {
                    label.text = (ts.TotalSeconds < m_fWarningTimeSec ? strWarningColor : strNormalColor) + BaseFunc.getTimeString((int)ts.TotalSeconds).PadLeft(2, '0');
                }
                else
                {
                    label.text = strWarningColor + "00:00:00";

                    //從復活倒數到進行中倒數
                    if (m_Status != RoomStatus.CLOSED)
                    {
                        // The entry end time is rebuilt from the stored stamp. If recovery ends
                        // with 120 seconds of entry left, the room returns to JOIN and the entry
                        // countdown, still running on the same clock, carries on; with no time
                        // left it closes.
                        var joinCloseTime = new System.DateTime(1970, 1, 1, 0, 0, 0).AddHours(8).AddSeconds(m_dEndTimeStamp);
                        var tsJoinCloseTime = joinCloseTime.Subtract(RealTimeSinceStartUp.Instance.GetServerDateTime());

                        if(tsJoinCloseTime.TotalSeconds > 0)
                        {
                            m_Status = RoomStatus.JOIN;
                        }
                        else
                        {                            
                            CloseCallback();
                            m_Status = RoomStatus.CLOSED;
                        }

                        UpdateRoomStatus(m_Status);
                    }

                    break;
                }
                yield return new WaitForSeconds(1);
            }
        }

        /// <summary>
        /// 房間已關閉狀態
        /// </summary>
        private void CloseCallback()
        {
            // Makes the callback fire once per close; both callers set CLOSED right after calling
            // this.
            if (m_Status == RoomStatus.CLOSED) return;
            
            if (m_RoomCloseCallback != null)
               m_RoomCloseCallback(true);
        }

        /// <summary>
        /// 開啟獎金種類的文字物件並設獎金數值
        /// </summary>
        /// <param name="iKind">種類 0.金幣, 1.門票, 2.鑰石</param>
        /// <param name="dPrizeValue">獎金數值</param>
        private void OpenPrizeKind(int iKind, double dPrizeValue)
        {
            // Exactly one prize object stays active; an iKind outside the array leaves them all
            // hidden. Amounts use N0, so 1234567 shows with group separators and no decimals.
            for (int i = 0; i < m_PrizeKindObjs.Length; i++)
            {
                if(i == iKind)
                {
                    m_PrizeKindObjs[i].SetActive(true);

                    UILabel prizeLabel = m_PrizeKindObjs[i].GetComponentInChildren<UILabel>(true);
                    if (prizeLabel != null)
                        prizeLabel.text = dPrizeValue.ToString("N0");
                }
                else
                {
                    m_PrizeKindObjs[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// 開啟入場費種類的文字物件
        /// </summary>
        /// <param name="iKind">種類 0.金幣, 1.門票, 2.鑰石</param>
        /// <param name="dEntryValue">入場費數值</param>
        private void OpenEntryKind(int iKind, double dEntryValue, double dFreePass)
        {
            for (int i = 0; i < m_EntryPriceKindObjs.Length; i++)
            {
                if (i == iKind)
                {
                    UILabel entryPriceLabel = null;
                    // Free-pass layout needs the ticket kind, an assigned free-pass object and a
                    // positive free pass. Ticket 2 with free pass 1 shows pass, plus and "2";
                    // ticket 0 with free pass 1 shows only the pass and the red dot.
                    if(iKind == 1 && m_FreePassGobj != null && dFreePass > 0.0)
                    {
                        m_FreePassGobj.SetActive(true);

                        if(dEntryValue > 0.0)
                        {
                            m_FreePassPlusGobj.SetActive(true);
                            m_EntryPriceKindObjs[i].SetActive(true);
                            entryPriceLabel = m_EntryPriceKindObjs[i].GetComponentInChildren<UILabel>(true);
                        }
                        else
                        {
                            // Free pass alone: the ticket price widget is hidden and the red dot
                            // marks that entry costs only the pass.
                            m_FreePassPlusGobj.SetActive(false);
                            m_EntryPriceKindObjs[i].SetActive(false);

                            m_RedDotNotification.SetActive(true);

                            m_TicketUIWidgetGrid.enabled = true;
                        }
                    }
                    else
                    {
                        // Any other fee, including a ticket fee without a free pass, shows just
                        // the price widget; the grid is enabled for the ticket kind so it re-lays
                        // the remaining widgets.
                        if (m_FreePassGobj != null)
                            m_FreePassGobj.SetActive(false);

                        if (m_FreePassPlusGobj != null)
                            m_FreePassPlusGobj.SetActive(false);

                        m_EntryPriceKindObjs[i].SetActive(true);

                        entryPriceLabel = m_EntryPriceKindObjs[i].GetComponentInChildren<UILabel>(true);

                        if (iKind == 1)
                            m_TicketUIWidgetGrid.enabled = true;
                    }

                    // In the free-pass-only case the label stays null, so no amount is written.
                    if (entryPriceLabel != null)
                        entryPriceLabel.text = dEntryValue.ToString("N0");
                }
                else
                {
                    m_EntryPriceKindObjs[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// 更新房間狀態
        /// </summary>
        /// <param name="status"></param>
        private void UpdateRoomStatus(RoomStatus status)
        {
            // Maps a status to the visible buttons and effects. NEED_DOWNLOAD is only a display
            // state and is never stored in m_Status; it reads m_Status to decide which button
            // appears next to the download widgets.
            switch (status)
            {
                case RoomStatus.JOIN:
                    m_JoinBtn.gameObject.SetActive(true);
                    m_JoinBtn.SetState(UIButtonColor.State.Normal, true);
                    m_JoinBtn.GetComponent<BoxCollider>().enabled = true;
                    m_ResumeBtn.gameObject.SetActive(false);
                    VisibleDownloadObj(false);
                    ActiveResumeEffect(false);
                    break;
                case RoomStatus.RECOVERY:
                    m_JoinBtn.gameObject.SetActive(false);
                    m_ResumeBtn.gameObject.SetActive(true);
                    m_ResumeBtn.SetState(UIButtonColor.State.Normal, true);
                    m_ResumeBtn.GetComponent<BoxCollider>().enabled = true;
                    VisibleDownloadObj(false);
                    ActiveResumeEffect(true);
                    break;
                // Closing keeps whichever button was visible but greys it out and disables its
                // collider, so it can no longer be clicked.
                case RoomStatus.CLOSED:
                    if (m_JoinBtn.gameObject.activeSelf)
                    {
                        m_JoinBtn.SetState(UIButtonColor.State.Disabled, true);
                        m_JoinBtn.GetComponent<BoxCollider>().enabled = false;
                        m_ResumeBtn.gameObject.SetActive(false);
                    }
                    else if(m_ResumeBtn.gameObject.activeSelf)
                    {
                        m_ResumeBtn.SetState(UIButtonColor.State.Disabled, true);
                        m_ResumeBtn.GetComponent<BoxCollider>().enabled = false;
                        m_JoinBtn.gameObject.SetActive(false);
                    }
                    else
                    {
                        m_JoinBtn.gameObject.SetActive(false);
                        m_ResumeBtn.gameObject.SetActive(false);
                    }

                    if (m_DownloadHintObj.activeSelf)
                        m_DownloadHintObj.SetActive(false);

                    // Closing also stops the skin particles and the resume glow before the close
                    // effects start.
                    CloseSkinParticle();
                    ActiveResumeEffect(false);
                    OnClose();
                    break;
                case RoomStatus.NEED_DOWNLOAD:
                    if (m_Status == RoomStatus.JOIN)
                    {
                        m_JoinBtn.gameObject.SetActive(true);
                        m_ResumeBtn.gameObject.SetActive(false);
                    }
                    else if(m_Status == RoomStatus.RECOVERY)
                    {
                        m_JoinBtn.gameObject.SetActive(false);
                        m_ResumeBtn.gameObject.SetActive(true);
                    }
                    else
                    {
                        m_JoinBtn.gameObject.SetActive(false);
                        m_ResumeBtn.gameObject.SetActive(false);
                    }

                    ActiveResumeEffect(false);
                    VisibleDownloadObj(true);
                    break;
                // Any status outside the handled ones hides both buttons and plays the close
                // effects, as for a closed room.
                default:
                    m_JoinBtn.gameObject.SetActive(false);
                    m_ResumeBtn.gameObject.SetActive(false);
                    VisibleDownloadObj(false);
                    ActiveResumeEffect(false);
                    OnClose();
                    Debug.LogError("UpdateRoomStatus: Error");
                    break;
            }
        }

        /// <summary>
        /// 結束房間效果
        /// </summary>
        private void OnClose()
        {
            // Turns on every close effect, and stops the best-rank animator if the rank is showing
            // so it no longer plays.
            if(m_CloseEffect != null)
                for (int i = 0; i < m_CloseEffect.Length; i++)
                    m_CloseEffect[i].SetActive(true);

            if(m_BestRankingObj.activeSelf)
            {
                var progressAni = m_BestRankingObj.GetComponent<Animator>();
                if (progressAni != null)
                    progressAni.enabled = false;
            }
        }

        /// <summary>
        /// 更換框
        /// </summary>
        /// <param name="iIndex"></param>
        private void ChangeFrame(int index)
        {
            // An index past the end leaves the current frame untouched; otherwise exactly that
            // frame is shown.
            if(index < m_FrameBgObjs.Length)
            {
                for (int i = 0; i < m_FrameBgObjs.Length; i++)
                {
                    if (i == index)
                        m_FrameBgObjs[i].SetActive(true);
                    else
                        m_FrameBgObjs[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// 啟用[復活]紅光特效
        /// </summary>
        /// <param name="bActive"></param>
        private void ActiveResumeEffect(bool bActive)
        {
            // The resume button's animator runs only while the room is in RECOVERY.
            if (m_ResumeBtn != null && m_ResumeBtn.GetComponent<Animator>() != null)
                 m_ResumeBtn.GetComponent<Animator>().enabled = bActive;

            if (m_ResumeEffect != null && m_ResumeEffect.Length > 0)
            {
                // Only the effect at the skin ID follows bActive, and all others are forced off. A
                // null entry ends the loop, so entries after it are left as they are.
                for (int i = 0; i < m_ResumeEffect.Length; i++)
                {
                    if (m_ResumeEffect[i] == null)
                        break;

                    if (i == m_iSkinID)
                    {
                        m_ResumeEffect[i].SetActive(bActive);
                    }
                    else
                    {
                        m_ResumeEffect[i].SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// 設置特服主題皮膚
        /// </summary>
        private void SetSpecialSkin(int iSkin)
        {
            // An out-of-range skin ID returns without touching the skins, so whatever was shown
            // before stays. A null entry ends the loop below.
            if (m_SpecialSkins == null || iSkin >= m_SpecialSkins.Length)
                return;

            int iActiveIndex = iSkin;

            for (int i = 0; i < m_SpecialSkins.Length; i++)
            {
                if (m_SpecialSkins[i] == null)
                    break;

                if (i == iActiveIndex)
                {
                    m_SpecialSkins[i].SetActive(true);
                }
                else
                {
                    m_SpecialSkins[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// 關閉特殊皮膚的粒子
        /// </summary>
        private void CloseSkinParticle()
        {
            if (m_SpecialSkins == null || m_SpecialSkins.Length == 0)
            {
                return;
            }

            for (int i = 0; i < m_SpecialSkins.Length; i++)
            {
                if (m_SpecialSkins[i] == null)
                {
                    break;
                }

                // GetComponentInChildren without includeInactive finds the first active particle
                // system under each skin. Hiding it stops the skin's particles once the room
                // closes.
                ParticleSystem ps = m_SpecialSkins[i].GetComponentInChildren<ParticleSystem>();
                if (ps != null)
                {
                    ps.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// 功能:【去看看】點擊事件
        /// </summary>
        public void ClickAboutBtn()
        {
            // A game not yet downloaded starts a download; otherwise the enter request asks the
            // receiver to open the detail window.
            if (m_Status == RoomStatus.CLOSED) return;

            if(!m_bIsDownload)
                ClickDownload(null);
            else
                EnterGame(true);
        }

        /// <summary>
        /// 點擊下載
        /// </summary>
        public void ClickDownload(UnityEngine.Object sender)
        {
            if (m_Status == RoomStatus.CLOSED) return;

            if (!m_bIsDownload)
                StartDownload(m_strGameName);

        }

        /// <summary>
        /// 功能:【進行中】點擊事件
        /// </summary>
        public void ClickJoinBtn()
        {
            // Join and resume share the same flow; the status sent by EnterGame lets the receiver
            // tell them apart.
            if (m_Status == RoomStatus.CLOSED) return;

            if (!m_bIsDownload)
            {
                ClickDownload(null);
                return;
            }

            EnterGame();
        }

        /// <summary>
        /// 功能:復活點擊事件
        /// </summary>
        public void ClickResumeBtn()
        {
            if (m_Status == RoomStatus.CLOSED) return;

            if (!m_bIsDownload)
            {
                ClickDownload(null);
                return;
            }

            EnterGame();
        }

        /// <summary>
        /// 點擊進入遊戲
        /// </summary>
        private void EnterGame(bool openWindow = false)
        {
            if (m_Status == RoomStatus.CLOSED) return;

            // The request carries the room ID, the current m_Status and whether to open the detail
            // window; without an enter delegate the click does nothing.
            if (m_ClickEnterDelegate != null)
            {
                //資料參數格式：發送參數說明，room_id 房間編號,room_status = status
                JSON sendIDsJson = new JSON();
                sendIDsJson["room_id"] = m_strRoomID;
                sendIDsJson["room_status"] = m_Status;
                sendIDsJson["window"] = openWindow; //to show detail
                m_ClickEnterDelegate(sendIDsJson);
            }
        }

        /// <summary>
        /// 點擊事件
        /// </summary>
        private void OnClick()
        {
            if (!m_bIsDownload)
                ClickDownload(null);
        }

        /// <summary>
        /// 檢查此遊戲是否已下載過
        /// </summary>
        /// <param name="strGameName">遊戲名稱</param>
        /// <returns></returns>
        private bool CheckGameDownload(string strGameName)
        {
            // The game counts as present once its file download has ended, even while it is still
            // unzipping; any earlier or other step means it must be downloaded.
            var astHandler = AstHandler.Instance;
            var step = astHandler.GetStep(strGameName);

            switch (step)
            {
                case AstData.Step.End_DownloadFile:
                case AstData.Step.Start_UnzipFile:
                case AstData.Step.Prgs_UnzipFile:
                case AstData.Step.End_UnzipFile:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// 開始下載
        /// </summary>
        /// <param name="strGameName">遊戲名稱</param>
        private void StartDownload(string strGameName)
        {
            // m_bIsDownloading blocks repeat requests, so the delegate is called once until that
            // flag is cleared through SetIsDownloading.
            if (m_bIsDownloading)
            {
                return;
            }

            m_bIsDownloading = true;

            if (m_ClickDownloadDelegate != null)
            {
                m_ClickDownloadDelegate(this);
            }
        }

        /// <summary>
        /// 更新進度
        /// </summary>
        /// <param name="_fValue"></param>
        /// <param name="_fMAx"></param>
        /// <param name="_isFinish"></param>
        public void UpdateDownloadProgress(float _fValue, float _fMAx, bool _isFinish)
        {
            if (m_DownloadBar == null)
                return;

            // Bar fill is the plain ratio, for example 30 of 120 gives 0.25.
            m_DownloadBar.SetFillAmount(_fValue / _fMAx);

            // With _fMAx of 1, fProgress is the part still missing and the label shows the part
            // done: a value of 0.4 gives 0.6 here and 40% on the label.
            float fProgress = _fMAx - _fValue;

            if(m_DownloadBgSprite != null)
                m_DownloadBgSprite.fillAmount = fProgress;

            if (m_DownloadHintObj.activeSelf)
                m_DownloadHintObj.SetActive(false);

            m_DownloadRateLabel.text = Mathf.Round((1.0f - fProgress) * 100).ToString() + "%";

            //finish loading file
            if (_isFinish)
            {
                // Finishing marks the game present and re-applies the stored status, which
                // replaces the NEED_DOWNLOAD display with the real buttons.
                m_bIsDownload = true;
                VisibleDownloadObj(false);
                UpdateRoomStatus(m_Status);
            }
        }

        /// <summary>
        /// 顯示下載讀取相關物件
        /// </summary>
        /// <param name="bActive"></param>
        public void VisibleDownloadObj(bool bActive)
        {
            // Toggles the hint's parent, which holds the whole download group, not only the hint.
            m_DownloadHintObj.transform.parent.gameObject.SetActive(bActive);
        }

        /// <summary>
        /// 顯示下載進度條
        /// </summary>
        /// <param name="bActive"></param>
        public void DisplayDownloadBar(bool bActive)
        {
            m_DownloadBar.gameObject.SetActive(bActive);

            if (bActive)
                m_DownloadHintObj.SetActive(false);
        }

    } //End Class: Room
} //End Namespace: Arena
