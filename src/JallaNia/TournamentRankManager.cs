/*
 * Drives an in-game tournament panel from server replies. It polls contest info through
 * m_TournamentRankSystem, then slides and resizes a "ready" panel and a "start" panel according to
 * the contest status. It also shows the countdown, a prize pool that rolls up, the rank rows, a
 * prize table and settlement popups. UpdateDataEnvet waits for the server-given interval, sends a
 * request and installs onInfo (vip level) or onNormalNotice (delux level) as the reply handler.
 * Each handler restarts UpdateDataEnvet, so polling loops at the pace the server sets. For vip,
 * GetErrDataEvent resends every 15 s until a reply arrives. Contest results go through
 * WaitTimeForDelay to onSettle, which feeds a popup and a queue.
 */
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using ValriZo;
using UnityEngine;
using System.Collections;

namespace JallaNia
{
    /// <summary>
    /// Keeps every UI reference and all per-contest state. Every request to m_TournamentRankSystem
    /// is paired with an assignment of the matching ReceiveOn...Event field, so the handler is
    /// re-set each time a request goes out.
    /// </summary>
    public class TournamentRankManager : MonoBehaviour
    {
        private TournamentRankSystem m_TournamentRankSystem;

        /// <summary>
        /// Raised by onNormalNotice with the raw reply, so other components get delux-level contest
        /// data even though this panel does not draw it.
        /// </summary>
        public delegate void NoticeAction(JSON _data);
        public static event NoticeAction NoticeEvent;

        [SerializeField]
        private GameObject m_ReadyObj;
        [SerializeField]
        private GameObject m_StartObj;
        [SerializeField]
        private GameObject m_ReadyPrizeObj;
        [SerializeField]
        private GameObject m_StartStateObj;
        [SerializeField]
        private Image m_ReadyDownImg;
        [SerializeField]
        private Image m_StartDownImg;

        [SerializeField]
        private GameObject m_ReadyBg;
        [SerializeField]
        private GameObject m_StartBg;

        [SerializeField]
        private Image m_ReadyTimeLeftBarImg;
        [SerializeField]
        private Text m_ReadyTimeLeftBarText;
        [SerializeField]
        private Image m_GamingTimeLeftBarImg;
        [SerializeField]
        private Text m_GamingTimeLeftBarText;
        [SerializeField]
        private Text m_GamingCurrentRankText;

        [SerializeField]
        private Sprite[] m_TimeLeftSprite;

        /// <summary>
        /// Seconds left in the current phase, taken from "left_time". It stays at 1200 until the
        /// first Game_Ready or Gaming reply overwrites it.
        /// </summary>
        private int m_remainTime = 1200;
        /// <summary>
        /// The two tweens that flip the countdown text in or out. SetShowTimeOrRank kills them, and
        /// each OnComplete sets its field back to null so a finished tween is not killed twice.
        /// </summary>
        private Tween m_TimeLeftMoveTween;
        private Tween m_TimeLeftScaleTween;

        /// <summary>
        /// The two tweens that flip the "#rank" text, handled the same way as the countdown pair.
        /// </summary>
        private Tween m_CurrentRankMoveTween;
        private Tween m_CurrentRankScaleTween;

        /// <summary>
        /// Tween durations in seconds. The ready panel resizes in 0.2 s, the start panel in 0.4 s
        /// and both panels slide sideways in 1.2 s. SetObjData reuses the 0.2 value as the per-row
        /// stagger delay, so row i starts i*0.2 s after the first.
        /// </summary>
        private const float m_ShowReadyObjSpeed = 0.2f;
        private const float m_ShowStartObjSpeed = 0.4f;
        private const float m_ShowInGameTourObjSpeed = 1.2f;

        [SerializeField]
        private Text[] m_PrizeText;

        [SerializeField]
        private GameObject m_CurrentButton;
        [SerializeField]
        private GameObject m_CurrentDisableBtn;

        [SerializeField]
        private GameObject m_TopButton;
        [SerializeField]
        private GameObject m_TopDisableBtn;

        [SerializeField]
        private Text m_JoinPlayerNumText;

        [SerializeField]
        private TournamentRankObj[] m_PlayerDataObjs;
        [SerializeField]
        private Sprite[] m_PlayerDataBackgroundSprites;
        [SerializeField]
        private TournamentRankWinAward m_TournamentRankWinAward;

        [SerializeField]
        private GameObject m_InfoPage;

        [Header("Prize")]
        [SerializeField]
        private TournamentRankPrizeObj[] m_PrizeDataObjs;
        [SerializeField]
        private GameObject m_PrizeDataPage;
        [SerializeField]
        private GameObject m_PrizeGridLayoutPanel;

        [SerializeField]
        private Text m_ScoreText;

        [Header("Language Text")]
        [SerializeField]
        private List<Text> TextList;
        [SerializeField]
        private Sprite[] m_OceankingTitleSprite;
        [SerializeField]
        private Image m_ReadyObjTitleSprite;
        [SerializeField]
        private Image m_StartTitleSprite;

        private List<string> m_TextContextList = new List<string>();

        /// <summary>
        /// Status from the latest reply and from the reply before it. The pair is compared to
        /// detect the Game_Ready→Gaming change (start sound) and the Gaming→Wait_Prize change
        /// (result request).
        /// </summary>
        private TourStatus NowGameStatus;
        private TourStatus LastGameStatus;

        private List<TournamentPlayerData> m_PlayerDataList = new List<TournamentPlayerData>();

        /// <summary>
        /// False until the first Game_Ready or Gaming reply with a prize pool. That reply seeds
        /// m_CurrentPrize at 80% of the pool, so the display counts up instead of jumping. DataInit
        /// clears it again.
        /// </summary>
        private bool m_IsInit = false;
        /// <summary>
        /// Whether each panel is expanded vertically (tall background) or collapsed. Flipped by the
        /// click handlers, and forced closed by the X-slide methods when no countdown is live.
        /// </summary>
        private bool m_IsOpenReadyObj = false;
        private bool m_IsOpenStartObj = false;
        /// <summary>
        /// Whether each panel should be slid on screen. These flags pick the target X in
        /// OpenAndCloseReadyObj_X and OpenAndCloseStartObj_X.
        /// </summary>
        private bool m_IsShowReadyObj = false;
        private bool m_IsShowStartObj = false;
        /// <summary>
        /// True while any slide or resize tween runs. The click handlers return early while it is
        /// set, so overlapping tweens cannot fight over the same RectTransform.
        /// </summary>
        private bool m_IsMoveState = false;
        /// <summary>
        /// True shows the rows around the player (current list). False shows the top list.
        /// SetObjData uses it to choose the slice of m_PlayerDataList.
        /// </summary>
        private bool m_IsShowCurrent = true;
        /// <summary>
        /// True only after a Gaming reply. SetShowTimeOrRank resets the flipping texts when this is
        /// false.
        /// </summary>
        private bool m_IsStart = false;
        /// <summary>
        /// Set once a reply carries a countdown and cleared by ReSetTimeLeft. While it is true, the
        /// X-slide methods leave an expanded panel expanded.
        /// </summary>
        private bool m_IsRemaining = false;
        private bool m_IsShowRank = false;
        private bool m_IsPrizeScrolling = false;
        /// <summary>
        /// Set for 0.5 s after the settle button. While it is set, incoming results are queued
        /// instead of opening the popup.
        /// </summary>
        private bool m_IsSettleCDTime = false;

        private double m_TotalPrize = 0;
        private double m_CurrentPrize = 0;
        private int m_JoinPlayerNum = 0;
        private int m_MainPlayerRank = 0;
        private int m_totalTime = 0;

        /// <summary>
        /// Row counts of the current and top lists from the last Gaming reply. m_PlayerDataList
        /// holds the current rows first, so m_currentRankCount is also the index where the top rows
        /// begin.
        /// </summary>
        private int m_currentRankCount = 3;
        private int m_topRankCount = 3;

        private string m_contest_sn = string.Empty;
        /// <summary>
        /// Serial of the contest that just ended, set in onInfo and sent by WaitTimeForDelay to
        /// request its result.
        /// </summary>
        private string m_OverConset_sn = string.Empty;

        /// <summary>
        /// Delay before the next poll, from "update_frequency". DataInit sets it to 2 s for the
        /// first request.
        /// </summary>
        private float m_getInfoTimer = 0;
        private float m_remainTimer = 0;
        private float m_showTimeOrRankTimer = 0;

        /// <summary>
        /// Results that arrived while the win popup was open or cooling down. ReOpenSettle shows
        /// one per settle-button press.
        /// </summary>
        private Queue<JSON> m_SettleQueue = new Queue<JSON>();

        /// <summary>
        /// 15 s is used as the retry delay in GetErrDataEvent and as the duration of the prize
        /// roll-up. It is also the start height from which an incoming text flips in.
        /// </summary>
        private const float UPDATE_INFO_TIME = 15f;
        private const float UPDATE_SHOW_TIMEORRANK_TIME = 4f;

        /// <summary>
        /// Handle of the current UpdateDataEnvet run, stopped before each restart so only one poll
        /// timer is pending.
        /// </summary>
        private Coroutine m_cCoroutine;
        /// <summary>
        /// Handle of the newest GetErrDataEvent link. The chain reassigns it on every resend, so
        /// stopping it in onInfo cancels the pending retry.
        /// </summary>
        private Coroutine m_ErrDataEvent;

        /// <summary>
        /// Server-chosen default view. It is applied once, on the first info reply after
        /// WaitTimeForDelay arms m_IsFirtstTime: mode 1 expands the start panel, and tab 1 then
        /// switches to the top list.
        /// </summary>
        private int m_DefaultMode = 0;
        private int m_DefaultTab = 0;

        private bool m_IsFirtstTime = false;
        /// <summary>
        /// Target heights of the two backgrounds when expanded or collapsed, used as the end value
        /// of the resize tweens.
        /// </summary>
        private const float StartBgOpenSize = 291;
        private const float StartBgCloseSize = 70;
        private const float ReadyBgOpenSize = 134;
        private const float ReadyBgCloseSize = 92;
        /// <summary>
        /// Tween id that lets ScrollingPrize find and pause the roll-up that is still running
        /// before starting a new one.
        /// </summary>
        private const string m_PrizeTweenKey = "PrizeTween";

        private int[] RewardRankArray;
        private double[] RewardArray;

        private float m_update_frequency = 0;

        /// <summary>
        /// Chooses in UpdateDataEnvet whether replies go to onInfo (vip) or onNormalNotice (delux).
        /// For any other level no handler is assigned by that coroutine.
        /// </summary>
        private JallaNia.GameLogic_Lobby.GameLevel m_NowGameLevel;

        /// <summary>
        /// Handles delux-level replies: forwards the data to NoticeEvent subscribers and schedules
        /// the next poll. It does not draw the panels and does not start the retry chain.
        /// </summary>
        private void onNormalNotice(JSON data)
        {
            if (NoticeEvent != null)
            {
                NoticeEvent(data);
            }

            // For example, "update_frequency" 5 means the next request goes out 5 s after this
            // reply.
            m_getInfoTimer = data.ToFloat("update_frequency");

            // Stopping the old timer first keeps a single poll loop alive even if replies arrive
            // faster than the interval.
            StopCoroutine(m_cCoroutine);
            m_cCoroutine = StartCoroutine(UpdateDataEnvet());
        }

        /// <summary>
        /// Main vip reply handler. It cancels the retry, records the status change, re-arms polling
        /// and moves the panels by status. None, Wait_Prize and GameOver stop there. Game_Ready
        /// also updates the countdown and prize pool. Gaming additionally fills the player rank,
        /// the join count and the rank rows.
        /// </summary>
        private void onInfo(JSON data)
        {
            // A reply arrived, so the pending 15 s resend is cancelled. UpdateDataEnvet starts a
            // fresh one with the next request.
            StopCoroutine(m_ErrDataEvent);

            // This must run before m_contest_sn is overwritten below. On GameOver, or on
            // Wait_Prize straight after Gaming, it keeps the serial of the contest that just
            // ended, and WaitTimeForDelay then asks for that contest's result. Any other status
            // clears it.
            if (data.ToInt("status") == (int)TourStatus.GameOver || (data.ToInt("status") == (int)TourStatus.Wait_Prize && NowGameStatus == TourStatus.Gaming))
            {
                m_OverConset_sn = m_contest_sn;
            }
            else
            {
                m_OverConset_sn = string.Empty;
            }

            // Must run before NowGameStatus is overwritten, otherwise the transition checks below
            // and in OpenAndCloseStartObj_X would compare the new status with itself.
            LastGameStatus = NowGameStatus;
            NowGameStatus = (TourStatus)data.ToInt("status");
            m_getInfoTimer = data.ToFloat("update_frequency");
            m_contest_sn = data.ToString("contest_sn");
            m_DefaultMode = data.ToInt("rank_default_mode");
            m_DefaultTab = data.ToInt("rank_default_tab");
            StopCoroutine(m_cCoroutine);

            m_cCoroutine = StartCoroutine(UpdateDataEnvet());

            switch (NowGameStatus)
            {
                case TourStatus.None:
                    ResetToFirst();
                    break;
                case TourStatus.Wait_Prize:
                    ResetToFirst();
                    break;
                case TourStatus.Game_Ready:
                    // Game_Ready slides the ready panel on screen. If that panel is expanded and
                    // no countdown is live yet, it is collapsed first.
                    m_IsShowReadyObj = true;
                    OpenAndCloseReadyObj_X();
                    m_IsStart = false;
                    break;
                case TourStatus.Gaming:
                    // Gaming slides the start panel in after a 1 s delay. m_IsStart set just below
                    // lets later SetShowTimeOrRank calls flip the texts.
                    StartCoroutine(GameStartAnimateEnvet());

                    m_IsStart = true;
                    break;
                case TourStatus.GameOver:
                    m_IsStart = false;
                    StartCoroutine(WaitTimeForDelay());
                    break;
            }

            // The switch already slid both panels out through ResetToFirst. Leaving Gaming for
            // Wait_Prize still needs the finished contest's result.
            if (NowGameStatus == TourStatus.Wait_Prize && LastGameStatus == TourStatus.Gaming)
            {
                StartCoroutine(WaitTimeForDelay());
            }

            // These statuses carry no countdown or ranking handled here, so the panels keep their
            // last values.
            if (NowGameStatus == TourStatus.None || NowGameStatus == TourStatus.Wait_Prize || NowGameStatus == TourStatus.GameOver)
            {
                return;
            }

            m_totalTime = data.ToInt("total_time");
            m_remainTime = data.ToInt("left_time");
            // The text and bars are drawn before m_IsRemaining is set. From then on, the X-slide
            // methods keep an expanded panel open.
            SetRemainTime();
            m_IsRemaining = true;

            m_TotalPrize = data.ToDouble("prize_pool");
            if (!m_IsInit)
            {
                m_IsInit = true;
                // Example: a pool of 1,000,000 starts the display at 800,000, and ScrollingPrize
                // rolls it to 1,000,000 over 15 s. Later replies roll from wherever the counter
                // stands.
                m_CurrentPrize = m_TotalPrize * 0.8;
                if (NowGameStatus == TourStatus.Gaming)
                {
                    AudioManager.Instance.PlaySound("04_Tournament_start2");
                }
            }
            ScrollingPrize(m_TotalPrize);

            // Only Gaming replies carry rank, player count and rank lists.
            if (NowGameStatus != TourStatus.Gaming)
            {
                return;
            }
            m_MainPlayerRank = data.ToInt("player_rank");
            // Rank 0 means the player has no rank yet. The false branch shows the progress text
            // and the join prompt instead of "#rank".
            if (m_MainPlayerRank == 0)
            {
                SetMainPlayerRank(false);
            }
            else
            {
                SetMainPlayerRank(true);
            }

            m_JoinPlayerNum = data.ToInt("total_player_num");
            SetJoinPlayerNum();

            // Rebuilt on every Gaming reply: current-list entries first, then top-list entries.
            // SetObjData depends on this order to find the top rows at offset m_currentRankCount.
            m_PlayerDataList.Clear();
            JSON[] currentlist = data.ToArray<JSON>("current_rank_list");
            JSON[] toplist = data.ToArray<JSON>("top_rank_list");
            m_currentRankCount = currentlist.Length;
            m_topRankCount = toplist.Length;

            if (currentlist.Length + toplist.Length != 0)
            {
                // Example: 3 current and 3 top entries give i 0–2 from currentlist[i] and i 3–5
                // from toplist[i-3].
                for (int i = 0; i < currentlist.Length + toplist.Length; i++)
                {
                    JSON json;
                    // With no current entries, the index maps straight into the top list. This is
                    // the same position the general branch would give.
                    if (currentlist.Length == 0)
                    {
                        json = toplist[i];
                    }
                    else
                    {
                        json = i < currentlist.Length ? currentlist[i] : toplist[i - currentlist.Length];
                    }

                    TournamentPlayerData playerData = new TournamentPlayerData();
                    playerData.id = json.ToString("user_id");
                    playerData.Rank = json.ToInt("rank");
                    playerData.Is_self = json.ToBoolean("Is_self");
                    playerData.nickname = json.ToString("nickname");
                    playerData.Score = json.ToDouble("score");
                    playerData.country = json.ToString("country");
                    playerData.VipLevel = json.ToInt("user_vip");

                    // FBID is filled only when the third-party type is "facebook". Every other
                    // type leaves it empty.
                    JSON thirdPartInfo = json.ToJSON("third_party_info");
                    if (thirdPartInfo.ToString("type") == "facebook")
                    {
                        playerData.FBID = thirdPartInfo.ToString("id");
                    }
                    else
                    {
                        playerData.FBID = string.Empty;
                    }
                    m_PlayerDataList.Add(playerData);
                }
                // The rows are asked to animate. SetObjData still turns the animation off unless
                // both lists have exactly 3 entries.
                SetObjData(true);
            }
            else
            {
                // With no entries at all, every row is hidden rather than left showing the
                // previous contest.
                for (int i = 0; i < m_PlayerDataObjs.Length; i++)
                {
                    m_PlayerDataObjs[i].gameObject.SetActive(false);
                }
            }

            // m_IsFirtstTime is armed by WaitTimeForDelay and cleared here, so the server default
            // view is applied on one Gaming reply only, not on every poll.
            if (m_IsFirtstTime)
            {
                m_IsFirtstTime = false;
                if (m_DefaultMode == 1)
                {
                    OnClickOpenOrCloseStartObj();
                    if (m_DefaultTab == 1)
                    {
                        OnClickTop3Btn();
                    }
                }

            }
                
        }

        /// <summary>
        /// Builds the prize table from "prize_list", where index i is the prize for rank i+1.
        /// Consecutive ranks with equal prizes collapse into one "a-b" row. A row is marked when
        /// m_MainPlayerRank falls in its range. Afterwards the grid panel is resized to the number
        /// of rows used. The table needs at least as many row objects as rows produced.
        /// </summary>
        private void onPrize(JSON data)
        {
            // Every row is hidden first, so rows left from a longer earlier list do not remain
            // visible.
            for (int i = 0; i < m_PrizeDataObjs.Length; i++)
            {
                m_PrizeDataObjs[i].gameObject.SetActive(false);
            }

            JSON prizeData = data.ToJSON("data");
            double[] prizeArr = prizeData.ToArray<double>("prize_list");


            int currentRank = 0;
            int next1Rank = 0;
            int lastcurrentRank = 0;
            int nodeNum = 0;
            bool isMyRank = false;

            // A one-element list gives a single row labelled "1".
            if (prizeArr.Length == 1)
            {
                m_PrizeDataObjs[nodeNum].gameObject.SetActive(true);
                double i = prizeArr[currentRank];
                string prizeNum = string.Empty;
                // Large prizes are shortened: from 1e11 in millions with "M", from 1e8 in
                // thousands with "K". For example 250,000,000 shows "250,000K". Zero is written
                // out because "##,###" prints nothing for it.
                if (i >= 1e11)
                {
                    prizeNum = (i / 1000000).ToString("##,###") + "M";
                }
                else if (i >= 1e8)
                {
                    prizeNum = (i / 1000).ToString("##,###") + "K";
                }
                else if (i > 0)
                {
                    prizeNum = i.ToString("##,###");
                }
                else
                {
                    prizeNum = "0";
                }
                m_PrizeDataObjs[nodeNum].GetComponent<TournamentRankPrizeObj>().SetData((currentRank + 1).ToString(), prizeNum, isMyRank);
                nodeNum++;
            }
            else
            {
                // Walks pairs (i, i+1). lastcurrentRank is the index where the current run of
                // equal prizes began. A row is written when a run ends, and the last element is
                // handled inside the loop because the loop stops one short of it.
                for (int i = 0; i < prizeArr.Length - 1; i++)
                {
                    currentRank = i;
                    next1Rank = i + 1;
                    double iPrize = prizeArr[currentRank];

                    string prizeString = string.Empty;
                    // Same shortening as above, except that the K form applies only from 1e9.
                    if (iPrize >= 1e11)
                    {
                        prizeString = (iPrize / 1000000).ToString("##,###") + "M";
                    }
                    else if (iPrize >= 1e9)
                    {
                        prizeString = (iPrize / 1000).ToString("##,###") + "K";
                    }
                    else if (iPrize > 0)
                    {
                        prizeString = iPrize.ToString("##,###");
                    }
                    else
                    {
                        prizeString = "0";
                    }

                    // The run ending at i is closed when the next prize differs.
                    if (prizeArr[currentRank] != prizeArr[next1Rank])
                    {
                        // The run holds only index i, so the label is the single rank i+1.
                        if (lastcurrentRank == currentRank)
                        {
                            if (m_MainPlayerRank == (currentRank + 1))
                            {
                                isMyRank = true;
                            }
                            else
                            {
                                isMyRank = false;
                            }

                            m_PrizeDataObjs[nodeNum].gameObject.SetActive(true);
                            m_PrizeDataObjs[nodeNum].GetComponent<TournamentRankPrizeObj>().SetData((currentRank + 1).ToString(), prizeString, isMyRank);
                            nodeNum++;
                        }
                        else
                        {
                            // The run spans lastcurrentRank to i and is labelled "(last+1)-(i+1)".
                            // Example: prizes [100,50,50,10] give rows "1", "2-3" and "4".
                            if (m_MainPlayerRank <= (currentRank+1) && m_MainPlayerRank >= (lastcurrentRank + 1))
                            {
                                isMyRank = true;
                            }
                            else
                            {
                                isMyRank = false;
                            }

                            m_PrizeDataObjs[nodeNum].gameObject.SetActive(true);
                            m_PrizeDataObjs[nodeNum].GetComponent<TournamentRankPrizeObj>().SetData((lastcurrentRank + 1).ToString()+"-"+ (currentRank + 1).ToString(), prizeString, isMyRank);
                            nodeNum++;
                        }

                        //last
                        if (next1Rank + 1 == prizeArr.Length)
                        {
                            if (m_MainPlayerRank == (next1Rank + 1))
                            {
                                isMyRank = true;
                            }
                            else
                            {
                                isMyRank = false;
                            }

                            double next1Prize = prizeArr[next1Rank];

                            string next1PrizeString = string.Empty;
                            if (iPrize >= 1e11)
                            {
                                next1PrizeString = (next1Prize / 1000000).ToString("##,###") + "M";
                            }
                            else if (iPrize >= 1e9)
                            {
                                next1PrizeString = (next1Prize / 1000).ToString("##,###") + "K";
                            }
                            else if (iPrize > 0)
                            {
                                next1PrizeString = next1Prize.ToString("##,###");
                            }
                            else
                            {
                                next1PrizeString = "0";
                            }

                            m_PrizeDataObjs[nodeNum].gameObject.SetActive(true);
                            m_PrizeDataObjs[nodeNum].GetComponent<TournamentRankPrizeObj>().SetData((next1Rank+1).ToString(), next1PrizeString, isMyRank);
                            nodeNum++;
                        }

                        // The next run begins at the element after the one that differed.
                        lastcurrentRank = i + 1;
                    }
                    else
                    {
                        //last rank is double
                        if ((i+1) == prizeArr.Length-1)
                        {
                            if (lastcurrentRank == currentRank)
                            {
                                if (m_MainPlayerRank == (currentRank + 1) || m_MainPlayerRank == prizeArr.Length)
                                {
                                    isMyRank = true;
                                }
                                else
                                {
                                    isMyRank = false;
                                }

                                m_PrizeDataObjs[nodeNum].gameObject.SetActive(true);
                                m_PrizeDataObjs[nodeNum].GetComponent<TournamentRankPrizeObj>().SetData((currentRank + 1).ToString() + "-" + prizeArr.Length.ToString(), prizeString, isMyRank);
                                nodeNum++;
                            }
                            else
                            {
                                if (m_MainPlayerRank <= (currentRank + 1) && m_MainPlayerRank >= (lastcurrentRank + 1))
                                {
                                    isMyRank = true;
                                }
                                else
                                {
                                    isMyRank = false;
                                }

                                m_PrizeDataObjs[nodeNum].gameObject.SetActive(true);
                                m_PrizeDataObjs[nodeNum].GetComponent<TournamentRankPrizeObj>().SetData((lastcurrentRank + 1).ToString() + "-" + prizeArr.Length.ToString(), prizeString, isMyRank);
                                nodeNum++;
                            }
                        }
                    }


                }
            }

            // The first row takes 26 units and each further row 22. Three rows give 26 + 44 = 70.
            float setHeight = (nodeNum - 1) * 22;
            RectTransform rt = m_PrizeGridLayoutPanel.GetComponent<RectTransform>();
            rt.sizeDelta = new Vector2(rt.rect.width, 26f + setHeight);
        }

        /// <summary>
        /// When "top_list" is not empty, its first entry is wrapped as {type: 1, user_info: entry}
        /// into a JackpotInfo and handed to the shared notice board.
        /// </summary>
        private void onSetTop1(JSON data)
        {
            JSON jsonData = data.ToJSON("data");
            JSON[] topList = jsonData.ToArray<JSON>("top_list");

            if (topList.Length != 0)
            {
                ValriZo.JackpotInfo jackpotInfo = new ValriZo.JackpotInfo();

                JSON webObjData = new JSON();

                webObjData["type"] = 1;
                webObjData["user_info"] = topList[0];

                jackpotInfo.Set(webObjData);

                PlayerUIManager.Instance.SetNoticeBoardData(jackpotInfo);
            }
        }

        /// <summary>
        /// Shows each result in the win-award popup when the popup is inactive and not cooling
        /// down, and queues it otherwise. The check runs per entry, so once the popup is active the
        /// remaining entries wait in m_SettleQueue.
        /// </summary>
        private void onSettle(JSON data)
        {
            onSetTop1(data);

            JSON settleData = data.ToJSON("data");
            JSON[] resultList = settleData.ToArray<JSON>("result_list");

            if (resultList.Length != 0)
            {
                for (int i = 0; i < resultList.Length; i++)
                {
                    if (!m_TournamentRankWinAward.gameObject.activeSelf && !m_IsSettleCDTime)
                    {
                        m_TournamentRankWinAward.onSettle(resultList[i]);
                    }
                    else
                    {
                        m_SettleQueue.Enqueue(resultList[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Starts a 0.5 s cooldown. During it, onSettle queues new results instead of replacing the
        /// popup, and ReOpenSettle runs afterwards.
        /// </summary>
        private void OnClickSettleBtn()
        {
            m_IsSettleCDTime = true;

            DOVirtual.DelayedCall(0.5f, ReOpenSettle);
        }

        /// <summary>
        /// Ends the cooldown and shows at most one queued result. Further results wait for the next
        /// settle-button press.
        /// </summary>
        private void ReOpenSettle()
        {
            m_IsSettleCDTime = false;

            if (m_SettleQueue.Count > 0)
            {
                m_TournamentRankWinAward.onSettle(m_SettleQueue.Dequeue());
            }
        }

        /// <summary>
        /// Localisation keys in the same order as TextList. DataInit looks them up by TextList
        /// index, so this must run first and TextList may hold at most five entries.
        /// </summary>
        private void InitTextContextList()
        {
            m_TextContextList.AddRange(new[] {
                "TOUR_TOTAL_PRIZE",
                "TOUR_TOTAL_PRIZE",
                "TOUR_RANK",
                "TOUR_PRIZE_LIST",
                "TOUR_RULE"
            });
        }
        

        /// <summary>
        /// Prepares the panel: links each rank row back to this object, applies localised texts and
        /// a title sprite pair per language, and zeroes the displayed state. It then starts the
        /// first poll after 2 s, requests the prize list, and 1 s later asks for a contest result
        /// using the still-empty ended-contest serial. The sprite pairs are EN 2/3, CHT 0/1, others
        /// 4/5.
        /// </summary>
        private void DataInit()
        {
            for (int i = 0; i < m_PlayerDataObjs.Length; i++)
            {
                m_PlayerDataObjs[i].SetTournamentObj(this.gameObject);
            }

            for (int i = 0; i < TextList.Count; i++)
            {
                TextList[i].text = LanguageManager.Instance.GetStaticString(m_TextContextList[i]);
            }

            string lang = LanguageManager.Instance.GetLanguage();
            if (lang == "EN")
            {
                m_ReadyObjTitleSprite.sprite = m_OceankingTitleSprite[2];
                m_StartTitleSprite.sprite = m_OceankingTitleSprite[3];
                m_ReadyObjTitleSprite.SetNativeSize();
                m_StartTitleSprite.SetNativeSize();
            }
            else if (lang == "CHT")
            {
                m_ReadyObjTitleSprite.sprite = m_OceankingTitleSprite[0];
                m_StartTitleSprite.sprite = m_OceankingTitleSprite[1];
                m_ReadyObjTitleSprite.SetNativeSize();
                m_StartTitleSprite.SetNativeSize();
            }
            else
            {
                m_ReadyObjTitleSprite.sprite = m_OceankingTitleSprite[4];
                m_StartTitleSprite.sprite = m_OceankingTitleSprite[5];
                m_ReadyObjTitleSprite.SetNativeSize();
                m_StartTitleSprite.SetNativeSize();
            }

            m_contest_sn = string.Empty;
            m_getInfoTimer = 2f;
            m_showTimeOrRankTimer = UPDATE_SHOW_TIMEORRANK_TIME;
            m_IsShowRank = false;
            m_IsInit = false;
            // m_IsStart is still false, so this kills any flip tweens and resets the countdown
            // text.
            SetShowTimeOrRank();
            m_remainTimer = 0;
            SetRemainTime();
            m_MainPlayerRank = 0;
            SetMainPlayerRank(false);
            m_TotalPrize = 0;
            double zeroPrize = 0;
            SetCurrentPrize(zeroPrize);
            m_JoinPlayerNum = 0;
            SetJoinPlayerNum();
            m_PlayerDataList.Clear();
            m_SettleQueue.Clear();

            // This first poll uses an empty contest serial. Later polls send the serial returned
            // by onInfo.
            m_cCoroutine = StartCoroutine(UpdateDataEnvet());
            m_TournamentRankSystem.SendGetPrizeList();
            m_TournamentRankSystem.ReceiveOnPrizeEvent = onPrize;
            StartCoroutine(WaitTimeForDelay());
        }

        /// <summary>
        /// Flips between the countdown text and the "#rank" text. The incoming text starts 15 units
        /// up and rotated 90° and settles at the origin in 1 s. The outgoing text drops and rotates
        /// to -90°, then deactivates. Outside a running contest, every flip tween is killed and the
        /// ready countdown text is put back at the origin.
        /// </summary>
        private void SetShowTimeOrRank()
        {
            if (!m_IsStart)//無遊戲中比賽
            {
                m_IsShowRank = false;
                if (m_CurrentRankMoveTween != null)
                {
                    DOTween.Kill(m_CurrentRankMoveTween);
                }
                if (m_CurrentRankScaleTween != null)
                {
                    DOTween.Kill(m_CurrentRankScaleTween);
                }

                if (m_TimeLeftMoveTween != null)
                {
                    DOTween.Kill(m_TimeLeftMoveTween);
                }
                if (m_TimeLeftScaleTween != null)
                {
                    DOTween.Kill(m_TimeLeftScaleTween);
                }

                m_ReadyTimeLeftBarText.transform.localPosition = Vector3.zero;
                m_ReadyTimeLeftBarText.transform.localRotation = Quaternion.identity;
                return;
            }

            //tween
            if (m_IsShowRank)
            {
                m_GamingCurrentRankText.gameObject.SetActive(true);

                //原始
                m_GamingCurrentRankText.transform.localPosition = new Vector3(0, UPDATE_INFO_TIME, 0);
                m_GamingCurrentRankText.transform.localEulerAngles = new Vector3(90f, 0, 0);
                m_CurrentRankMoveTween = m_GamingCurrentRankText.transform.DOLocalMoveY(0f, 1f).OnComplete(delegate ()
                {
                    m_CurrentRankMoveTween = null;
                });
                m_CurrentRankScaleTween = m_GamingCurrentRankText.transform.DOLocalRotate(new Vector3(0f, 0, 0), 1f).OnComplete(delegate ()
                {
                    m_CurrentRankScaleTween = null;
                });

                //即將被關掉的Text
                m_GamingTimeLeftBarText.transform.localPosition = Vector3.zero;
                m_GamingTimeLeftBarText.transform.localRotation = Quaternion.identity;

                m_TimeLeftMoveTween = m_GamingTimeLeftBarText.transform.DOLocalMoveY(-10f, 1f).OnComplete(delegate ()
                {
                    m_TimeLeftMoveTween = null;
                });
                m_TimeLeftScaleTween = m_GamingTimeLeftBarText.transform.DOLocalRotate(new Vector3(-90f, 0, 0), 1f).OnComplete(delegate ()
                {
                    // Deactivated only once the rotation finishes, so the outgoing text stays
                    // visible during the flip.
                    m_GamingTimeLeftBarText.gameObject.SetActive(false);
                    m_TimeLeftScaleTween = null;
                });
            }
            else
            {
                m_GamingTimeLeftBarText.gameObject.SetActive(true);

                //原始
                m_GamingTimeLeftBarText.transform.localPosition = new Vector3(0, UPDATE_INFO_TIME, 0);
                m_GamingTimeLeftBarText.transform.localEulerAngles = new Vector3(90f, 0, 0);
                m_TimeLeftMoveTween = m_GamingTimeLeftBarText.transform.DOLocalMoveY(0f, 1f).OnComplete(delegate ()
                {
                    m_TimeLeftMoveTween = null;
                });
                m_TimeLeftScaleTween = m_GamingTimeLeftBarText.transform.DOLocalRotate(new Vector3(0f, 0, 0), 1f).OnComplete(delegate ()
                {
                    m_TimeLeftScaleTween = null;
                });

                //即將被關掉的Text
                m_GamingCurrentRankText.transform.localPosition = Vector3.zero;
                m_GamingCurrentRankText.transform.localRotation = Quaternion.identity;

                m_CurrentRankMoveTween = m_GamingCurrentRankText.transform.DOLocalMoveY(-8f, 1f).OnComplete(delegate ()
                {
                    m_CurrentRankMoveTween = null;
                });

                m_CurrentRankScaleTween = m_GamingCurrentRankText.transform.DOLocalRotate(new Vector3(-90f, 0, 0), 1f).OnComplete(delegate ()
                {
                    m_GamingCurrentRankText.gameObject.SetActive(false);
                    m_CurrentRankScaleTween = null;
                });
            }

        }

        /// <summary>
        /// Fills the rank rows from m_PlayerDataList. The current view reads from index 0 and the
        /// top view from m_currentRankCount. In the current view, the player's own row gets
        /// background 0 and the others background 1. In the top view the background index is
        /// Rank+1. Rows beyond the list count are hidden.
        /// </summary>
        private void SetObjData(bool IsAnim = false)
        {
            int nowIndex = m_IsShowCurrent ? 0 : m_currentRankCount;

            for (int i = 0; i < m_PlayerDataObjs.Length; i++)
            {
                // In the current view, all rows are hidden while the player has no rank. The
                // branches below can switch individual rows back on.
                m_PlayerDataObjs[i].gameObject.SetActive(!(m_MainPlayerRank == 0 && m_IsShowCurrent));

                // With IsAnim true in the current view, rows with i below m_currentRankCount
                // animate. In the top view, rows at or past that offset animate.
                bool checkIsAnimEnd = IsAnim ? (nowIndex + i) < m_currentRankCount && m_IsShowCurrent || (nowIndex + i) >= m_currentRankCount && !m_IsShowCurrent : false;
                int rankImageIndex = 1;
                // Animation is used only when both lists have exactly 3 entries. Any other shape
                // redraws the rows without it.
                if (m_currentRankCount != 3 || m_topRankCount != 3)
                {
                    checkIsAnimEnd = false;
                }
                if (m_IsShowCurrent)
                {
                    if (i < m_currentRankCount)
                    {
                        m_PlayerDataObjs[i].gameObject.SetActive(true);

                        //Player
                        if (GameClient.Instance.getGameSystem().getMainPlayer() != null)
                        {
                            // Needs a main player to compare ids. Without one, rankImageIndex
                            // stays 1.
                            rankImageIndex = m_IsShowCurrent ? (m_PlayerDataList[nowIndex + i].id == GameClient.Instance.getGameSystem().getMainPlayer().id.ToString()) ? 0 : 1 : m_PlayerDataList[nowIndex + i].Rank + 1;
                        }
                        m_PlayerDataObjs[i].SetRankData(m_PlayerDataList[nowIndex + i], m_PlayerDataBackgroundSprites[rankImageIndex], checkIsAnimEnd, m_IsShowCurrent, i * m_ShowReadyObjSpeed);
                    }
                    else
                    {
                        m_PlayerDataObjs[i].gameObject.SetActive(false);
                    }
                }
                else
                {
                    if (i < m_topRankCount)
                    {
                        m_PlayerDataObjs[i].gameObject.SetActive(true);
                        //Player
                        if (GameClient.Instance.getGameSystem().getMainPlayer() != null)
                        {
                            rankImageIndex = m_IsShowCurrent ? (m_PlayerDataList[nowIndex + i].id == GameClient.Instance.getGameSystem().getMainPlayer().id.ToString()) ? 0 : 1 : m_PlayerDataList[nowIndex + i].Rank + 1;
                        }
                        m_PlayerDataObjs[i].SetRankData(m_PlayerDataList[nowIndex + i], m_PlayerDataBackgroundSprites[rankImageIndex], checkIsAnimEnd, m_IsShowCurrent, i * m_ShowReadyObjSpeed);
                    }
                    else
                    {
                        m_PlayerDataObjs[i].gameObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Splits m_remainTime into hh:mm:ss. For example, 3725 s shows "01:02:05". The gaming bar
        /// sprite changes below 420 s and again below 180 s. Both bars fill by remaining over total
        /// time, so 600 of 1200 gives 0.5. A negative value shows "0:0:0".
        /// </summary>
        private void SetRemainTime()
        {
            int hours = m_remainTime / 3600;
            int minutes = m_remainTime / 60 % 60;
            int sends = m_remainTime % 60;
            if (m_remainTime < 180)
            {
                m_GamingTimeLeftBarImg.sprite = m_TimeLeftSprite[2];
            }
            else if (m_remainTime < 420)
            {
                m_GamingTimeLeftBarImg.sprite = m_TimeLeftSprite[1];
            }
            else
            {
                m_GamingTimeLeftBarImg.sprite = m_TimeLeftSprite[0];
            }

            if (m_ReadyTimeLeftBarText != null)
            {
                if (m_remainTime >= 0)
                {
                    m_ReadyTimeLeftBarText.text = hours.ToString("D2") + ":" + minutes.ToString("D2") + ":" + sends.ToString("D2");
                }
                else
                {
                    m_ReadyTimeLeftBarText.text = "0:0:0";
                }
            }

            if (m_ReadyTimeLeftBarImg != null)
            {
                m_ReadyTimeLeftBarImg.fillAmount = m_remainTime / (float)m_totalTime;
            }
            if (m_GamingTimeLeftBarText != null)
            {
                if (m_remainTime >= 0)
                {
                    m_GamingTimeLeftBarText.text = hours.ToString("D2") + ":" + minutes.ToString("D2") + ":" + sends.ToString("D2");
                }
                else
                {
                    m_GamingTimeLeftBarText.text = "0:0:0";
                }
            }
            if (m_GamingTimeLeftBarImg != null)
            {
                m_GamingTimeLeftBarImg.fillAmount = m_remainTime / (float)m_totalTime;
            }
        }

        /// <summary>
        /// With a rank, it shows "#rank" and hides the score prompt. Without one, it shows the
        /// progress string and the join prompt. The prompt is visible only when the top-list button
        /// is not active, which is what OnClickCurrentBtn and OnClickTop3Btn also arrange.
        /// </summary>
        private void SetMainPlayerRank(bool m_IsPlaying)
        {
            string TimeLeftString = LanguageManager.Instance.GetStaticString("TOUR_CONTEST_PROCESS");
            string JoinString = LanguageManager.Instance.GetStaticString("TOUR_SCORE_JOIN");
            if (m_GamingCurrentRankText != null)
            {
                if (m_IsPlaying)
                {
                    m_GamingCurrentRankText.text = "#" + m_MainPlayerRank;
                    m_GamingCurrentRankText.fontSize = 15;
                    m_ScoreText.gameObject.SetActive(false);
                }
                else
                {
                    m_GamingCurrentRankText.text = TimeLeftString;
                    m_GamingCurrentRankText.fontSize = 15;
                    if (m_TopButton.activeInHierarchy)
                    {
                        m_ScoreText.gameObject.SetActive(false);
                    }
                    else
                    {
                        m_ScoreText.gameObject.SetActive(true);
                    }
                    m_ScoreText.text = JoinString;
                }
            }
        }

        /// <summary>
        /// Setter driven by the prize roll-up tween, so it runs every frame of the tween. It writes
        /// the same shortened text into every prize label: from 1e11 in "M", from 1e8 in "K". For
        /// example, 123,456,789 shows "123,456K".
        /// </summary>
        private void SetCurrentPrize(double _prize)
        {
            m_CurrentPrize = _prize;

            if (m_PrizeText == null)
            {
                return;
            }

            for (int i = 0; i < m_PrizeText.Length; i++)
            {
                if (m_CurrentPrize >= 1e11)
                {
                    m_PrizeText[i].text = ((long)m_CurrentPrize / 1000000).ToString("##,###") + "M";
                }
                else if (m_CurrentPrize >= 1e8)
                {
                    m_PrizeText[i].text = ((long)m_CurrentPrize / 1000).ToString("##,###") + "K";
                }
                else if (m_CurrentPrize > 0)
                {
                    m_PrizeText[i].text = ((int)m_CurrentPrize).ToString("##,###");
                }
                else
                {
                    m_PrizeText[i].text = "0";
                }
            }
        }

        private void SetJoinPlayerNum()
        {
            if (m_JoinPlayerNumText != null)
            {
                m_JoinPlayerNumText.text = m_JoinPlayerNum.ToString();
            }
        }

        /// <summary>
        /// Zeroes both countdowns and clears m_IsRemaining. After that, the X-slide methods
        /// collapse an expanded panel again.
        /// </summary>
        private void ReSetTimeLeft()
        {
            m_ReadyTimeLeftBarText.text = "00:00:00";
            m_GamingTimeLeftBarText.text = "00:00:00";
            m_ReadyTimeLeftBarImg.fillAmount = 0;
            m_GamingTimeLeftBarImg.fillAmount = 0;
            m_IsRemaining = false;
        }

        /// <summary>
        /// Tweens the ready background height from its current value to 134 (open) or 92 (closed)
        /// in 0.2 s. Opening hides the down arrow at once and shows the prize object only after the
        /// tween. Closing hides the prize object at once and restores the arrow at the end.
        /// </summary>
        private void OpenAndCloseAnim_ReadyObj_Y()
        {
            m_IsMoveState = true;
            float m_MovePosY = m_IsOpenReadyObj ? ReadyBgOpenSize : ReadyBgCloseSize;

            if (m_IsOpenReadyObj)
            {
                m_ReadyDownImg.enabled = false;
                AudioManager.Instance.PlaySound("08_Tournament_Stretch");
            }
            else
            {
                m_ReadyPrizeObj.SetActive(false);
                AudioManager.Instance.PlaySound("09_Tournament_Shrink");
            }
            RectTransform rt = m_ReadyBg.GetComponent<RectTransform>();
            double _tempHeight = rt.rect.height;
            // The getter returns the height captured before the tween, and DOTween feeds each step
            // into UpdateReadyBgSize.
            DOTween.To(() => {
                return _tempHeight;
            }, UpdateReadyBgSize, m_MovePosY, m_ShowReadyObjSpeed).OnComplete(delegate ()
            {
                m_IsMoveState = false;
                if (!m_IsOpenReadyObj)
                {
                    m_ReadyDownImg.enabled = true;
                }
                else
                {
                    m_ReadyPrizeObj.SetActive(true);
                }
            });
        }

        /// <summary>
        /// Same resize for the start background, 291 open and 70 closed, over 0.4 s. The state
        /// object is shown or hidden to match once the tween ends. Any open prize page is closed
        /// immediately.
        /// </summary>
        private void OpenAndCloseAnim_StartObj_Y()
        {
            m_IsMoveState = true;
            float m_MovePosY = m_IsOpenStartObj ? StartBgOpenSize : StartBgCloseSize;

            if (m_IsOpenStartObj)
            {
                m_StartDownImg.enabled = false;
                AudioManager.Instance.PlaySound("08_Tournament_Stretch");
            }
            else
            {
                AudioManager.Instance.PlaySound("09_Tournament_Shrink");
            }
            RectTransform rt = m_StartBg.GetComponent<RectTransform>();
            double _tempHeight = rt.rect.height;
            DOTween.To(() => {
                return _tempHeight;
            }, UpdateStartBgSize, m_MovePosY, m_ShowStartObjSpeed).OnComplete(delegate ()
            {
                m_StartStateObj.SetActive(m_IsOpenStartObj);
                m_IsMoveState = false;
                if (!m_IsOpenStartObj)
                {
                    m_StartDownImg.enabled = true;
                }
            });
            if (m_PrizeDataPage.activeSelf)
            {
                m_PrizeDataPage.SetActive(false);
            }
        }

        /// <summary>
        /// Keeps the current width and sets only the height, so the tween value maps directly onto
        /// the panel height.
        /// </summary>
        private void UpdateReadyBgSize(double _Height)
        {
            RectTransform readyBg = m_ReadyBg.GetComponent<RectTransform>();
            readyBg.sizeDelta = new Vector2(readyBg.rect.width, (float)_Height);
        }

        private void UpdateStartBgSize(double _Height)
        {
            RectTransform readyBg = m_StartBg.GetComponent<RectTransform>();
            readyBg.sizeDelta = new Vector2(readyBg.rect.width, (float)_Height);
        }

        /// <summary>
        /// Slides the ready panel to x 52 (shown) or -61 (hidden) over 1.2 s with OutCubic, keeping
        /// its y. An expanded panel is collapsed first unless a countdown is live.
        /// </summary>
        private void OpenAndCloseReadyObj_X()
        {
            if (m_IsOpenReadyObj && !m_IsRemaining)
            {
                m_IsOpenReadyObj = !m_IsOpenReadyObj;
                OpenAndCloseAnim_ReadyObj_Y();
                PlayerUIManager.Instance.ClosePlayerInfo();
            }
            m_IsMoveState = true;
            float m_MovePosX = m_IsShowReadyObj ? 52 : -61;
            RectTransform rt = m_ReadyObj.GetComponent<RectTransform>();
            Vector2 _anchoredPos = new Vector2(m_MovePosX, rt.localPosition.y);
            m_ReadyObj.GetComponent<RectTransform>().DOAnchorPos(_anchoredPos, m_ShowInGameTourObjSpeed, false).SetEase(Ease.OutCubic).OnComplete(delegate ()
            {
                m_IsMoveState = false;
            });
        }

        /// <summary>
        /// Slides the start panel to x 79 or -88 over 1.2 s. Collapsing also parks the info page
        /// 10000 units up, and OnClickInfoBtn brings it back. Sounds mark the start of play and the
        /// end of a Gaming phase whose countdown reached zero.
        /// </summary>
        private void OpenAndCloseStartObj_X()
        {
            if (m_IsOpenStartObj && !m_IsRemaining)
            {
                m_IsOpenStartObj = !m_IsOpenStartObj;
                OpenAndCloseAnim_StartObj_Y();
                m_InfoPage.transform.localPosition = new Vector3(0, 10000f, 0);
                PlayerUIManager.Instance.ClosePlayerInfo();
            }
            if (!m_IsOpenStartObj && m_StartStateObj.activeSelf)
            {
                m_StartStateObj.SetActive(false);
            }
            m_IsMoveState = true;
            float m_MovePosX = m_IsShowStartObj ? 79 : -88;
            RectTransform rt = m_StartObj.GetComponent<RectTransform>();
            Vector2 _anchoredPos = new Vector2(m_MovePosX, rt.localPosition.y);
            if (LastGameStatus == TourStatus.Game_Ready && NowGameStatus == TourStatus.Gaming)
            {
                AudioManager.Instance.PlaySound("04_Tournament_start2");
            }
            if (LastGameStatus == TourStatus.Gaming && m_remainTime <= 0)
            {
                AudioManager.Instance.PlaySound("05_Tournament_end");
            }
            m_StartObj.GetComponent<RectTransform>().DOAnchorPos(_anchoredPos, m_ShowInGameTourObjSpeed, false).SetEase(Ease.OutCubic).OnComplete(delegate ()
            {
                m_IsMoveState = false;
            });
        }

        /// <summary>
        /// One poll step: waits m_getInfoTimer, sends the info request for m_contest_sn, then
        /// installs the reply handler for the level. For vip it also starts the 15 s retry chain.
        /// The handler restarts this coroutine, which keeps the loop going.
        /// </summary>
        private IEnumerator UpdateDataEnvet()
        {
            yield return new WaitForSeconds(m_getInfoTimer);
            m_TournamentRankSystem.SendGetInGameTourDate(m_contest_sn);
            if (m_NowGameLevel == GameLogic_Lobby.GameLevel.vip)
            {
                m_ErrDataEvent = StartCoroutine(GetErrDataEvent());
                m_TournamentRankSystem.ReceiveOnInfoEvent = onInfo;
            }
            else if (m_NowGameLevel == GameLogic_Lobby.GameLevel.delux)
            {
                m_TournamentRankSystem.ReceiveOnInfoEvent = onNormalNotice;
            }
        }

        /// <summary>
        /// Waits 1 s, then arms the one-time default-view flag and requests the result of
        /// m_OverConset_sn, routing the reply to onSettle.
        /// </summary>
        private IEnumerator WaitTimeForDelay()
        {
            yield return new WaitForSeconds(1f);
            m_IsFirtstTime = true;
            m_TournamentRankSystem.SendGetContestResult(m_OverConset_sn);
            m_TournamentRankSystem.ReceiveOnResultEvent = onSettle;
        }

        /// <summary>
        /// The 1 s wait lets the status change settle before the start panel slides in.
        /// </summary>
        private IEnumerator GameStartAnimateEnvet()
        {
            yield return new WaitForSeconds(1f);
            m_IsShowStartObj = true;
            OpenAndCloseStartObj_X();
        }

        /// <summary>
        /// Waits a random 3–5 s, then resends the info request and re-arms the retry chain with
        /// onInfo as the handler.
        /// </summary>
        private IEnumerator WaitForReSend()
        {
            float _randomNum = UnityEngine.Random.Range(3f, 5f);
            yield return new WaitForSeconds(_randomNum);
            m_TournamentRankSystem.SendGetInGameTourDate(m_contest_sn);
            m_ErrDataEvent = StartCoroutine(GetErrDataEvent());
            m_TournamentRankSystem.ReceiveOnInfoEvent = onInfo;
        }

        /// <summary>
        /// Resends the info request every 15 s for as long as no reply arrives. Each link starts
        /// the next one and stores it in m_ErrDataEvent, and onInfo ends the chain by stopping that
        /// handle.
        /// </summary>
        private IEnumerator GetErrDataEvent()
        {
            yield return new WaitForSeconds(UPDATE_INFO_TIME);
            m_TournamentRankSystem.SendGetInGameTourDate(m_contest_sn);
            m_TournamentRankSystem.ReceiveOnInfoEvent = onInfo;
            m_ErrDataEvent = StartCoroutine(GetErrDataEvent());
        }

        /// <summary>
        /// Pauses any running roll-up and redraws the current value, then tweens m_CurrentPrize to
        /// the new pool over 15 s. For example, 800,000 to 1,000,000 climbs about 13,333 per
        /// second.
        /// </summary>
        private void ScrollingPrize(double _val)
        {
            if (DOTween.IsTweening(m_PrizeTweenKey))
            {
                DOTween.Pause(m_PrizeTweenKey);
            }
            SetCurrentPrize(m_CurrentPrize);
            DOTween.To(() => m_CurrentPrize, SetCurrentPrize, _val, UPDATE_INFO_TIME).SetId(m_PrizeTweenKey);
        }

        private void TurnPageAnim()
        {

        }

        /// <summary>
        /// Slides both panels out, collapsing expanded ones when no countdown is live, and resets
        /// the time/rank texts because m_IsStart is now false.
        /// </summary>
        private void ResetToFirst()
        {
            m_IsShowReadyObj = false;
            OpenAndCloseReadyObj_X();
            m_IsShowStartObj = false;
            OpenAndCloseStartObj_X();
            m_IsStart = false;
            if (!m_IsStart)
            {
                SetShowTimeOrRank();
            }
        }

        /// <summary>
        /// Toggles the ready panel height. It is ignored while the global click gate is closed or a
        /// panel tween is still running.
        /// </summary>
        public void OnClickOpenOrCloseReadyObj()
        {
            if (!Global.Instance.IsCanClick())
            {
                return;
            }
            if (!Global.Instance.IsCanClick())
            {
                return;
            }
            if (m_IsMoveState)
            {
                return;
            }
            m_IsOpenReadyObj = !m_IsOpenReadyObj;
            PlayerUIManager.Instance.ClosePlayerInfo();
            OpenAndCloseAnim_ReadyObj_Y();
        }

        /// <summary>
        /// Toggles the start panel height, with the same guards. When closing, the state object is
        /// hidden at once instead of waiting for the tween to finish.
        /// </summary>
        public void OnClickOpenOrCloseStartObj()
        {
            if (!Global.Instance.IsCanClick())
            {
                return;
            }
            if (!Global.Instance.IsCanClick())
            {
                return;
            }
            if (m_IsMoveState)
            {
                return;
            }
            PlayerUIManager.Instance.ClosePlayerInfo();
            m_IsOpenStartObj = !m_IsOpenStartObj;
            OpenAndCloseAnim_StartObj_Y();
            if (!m_IsOpenStartObj && m_StartStateObj.activeSelf)
            {
                m_StartStateObj.SetActive(false);
            }
        }

        /// <summary>
        /// Toggles the prize page. Each opening requests a fresh prize list, so the table and the
        /// marked row reflect the latest rank.
        /// </summary>
        public void OnClickPrizeButton()
        {
            if (!Global.Instance.IsCanClick())
            {
                return;
            }
            if (m_PrizeDataPage == null)
            {
                return;
            }
            AudioManager.Instance.PlaySound("lobby_002");
            m_PrizeDataPage.SetActive(!m_PrizeDataPage.activeSelf);
            if (m_PrizeDataPage.activeSelf)
            {
                m_TournamentRankSystem.SendGetPrizeList();
                m_TournamentRankSystem.ReceiveOnPrizeEvent = onPrize;
            }
        }

        /// <summary>
        /// Moves the page back to the origin because collapsing the start panel parks it far off
        /// screen.
        /// </summary>
        public void OnClickInfoBtn()
        {
            if (m_InfoPage == null)
            {
                return;
            }
            AudioManager.Instance.PlaySound("lobby_002");

            m_InfoPage.transform.localPosition = new Vector3(0, 0, 0);
            m_InfoPage.SetActive(true);
            m_InfoPage.GetComponent<InGameTourInfo.TournamentRankInfoObj>().SetMultLang();
        }

        /// <summary>
        /// Acts only when switching from the top view to the current view. It shows the join prompt
        /// when the player has no rank, swaps the enabled and disabled button pairs, and redraws
        /// the rows without animation.
        /// </summary>
        public void OnClickCurrentBtn()
        {
            if (!Global.Instance.IsCanClick())
            {
                return;
            }
            PlayerUIManager.Instance.ClosePlayerInfo();
            if (!m_IsShowCurrent)
            {
                if (m_MainPlayerRank == 0)
                {
                    m_ScoreText.gameObject.SetActive(true);
                }
                else
                {
                    m_ScoreText.gameObject.SetActive(false);
                }

                AudioManager.Instance.PlaySound("lobby_002");
                m_IsShowCurrent = !m_IsShowCurrent;
                if (m_CurrentButton != null)
                {
                    m_CurrentButton.SetActive(m_IsShowCurrent);
                }
                if (m_CurrentDisableBtn != null)
                {
                    m_CurrentDisableBtn.SetActive(!m_IsShowCurrent);
                }
                if (m_TopButton != null)
                {
                    m_TopButton.SetActive(!m_IsShowCurrent);
                }
                if (m_TopDisableBtn != null)
                {
                    m_TopDisableBtn.SetActive(m_IsShowCurrent);
                }
                SetObjData();
            }
        }

        /// <summary>
        /// Acts only when switching from the current view to the top view. It hides the join
        /// prompt, swaps the button pairs and redraws the rows without animation.
        /// </summary>
        public void OnClickTop3Btn()
        {
            if (!Global.Instance.IsCanClick())
            {
                return;
            }
            PlayerUIManager.Instance.ClosePlayerInfo();
            if (m_IsShowCurrent)
            {
                AudioManager.Instance.PlaySound("lobby_002");
                m_IsShowCurrent = !m_IsShowCurrent;
                if (m_CurrentButton != null)
                {
                    m_CurrentButton.SetActive(m_IsShowCurrent);
                }
                if (m_CurrentDisableBtn != null)
                {
                    m_CurrentDisableBtn.SetActive(!m_IsShowCurrent);
                }
                if (m_TopButton != null)
                {
                    m_TopButton.SetActive(!m_IsShowCurrent);
                }
                if (m_TopDisableBtn != null)
                {
                    m_TopDisableBtn.SetActive(m_IsShowCurrent);
                }
                m_ScoreText.gameObject.SetActive(false);
                SetObjData();
            }
        }
    }
}
