/*
 * Drives the collapsible team contribution ranking panel. It is the OnGetRankListData handler on
 * GroupCompetitionCtrl, fills a recycled NGUI wrap list with one
 * EventSystem_GroupCompetitionRankPlayer per row, and shows the local player's own rank and score.
 * Opening the panel puts the scroll view back to its initial position. It asks the server for a
 * new list only when the event has changed or enough server time has passed since the last
 * request. Registration happens in Awake and is cleared in OnDestroy, so the most recently
 * awakened panel is the one that receives data.
 */
using UnityEngine;

namespace GroupCompetition
{
        public class EventSystem_GroupCompetitionRank : MonoBehaviour
        {
                [Header("Object Reference")]
                [Tooltip("捲動軸")]
                [SerializeField]
                UIScrollView m_PlayerListScrollView;
                [Tooltip("排名列表")]
                [SerializeField]
                UIGridWrapContent m_PlayerListWrapContent;
                [Tooltip("排名列表動畫")]
                [SerializeField]
                Animator m_RankListAnimator;
                [Tooltip("玩家目前分數 Label")]
                [SerializeField]
                UILabel m_PlayerScoreLable;
                [Tooltip("玩家目前排名 Label")]
                [SerializeField]
                UILabel m_PlayerRankLable;
                [Tooltip("沒有玩家上榜的文字 Label")]
                [SerializeField]
                UILabel m_EmptyLable;
                [Tooltip("按鈕上的箭頭方向")]
                [SerializeField]
                NGUISpriteChange m_ArrowSpriteChange;




                [Header("Parameters Setting")]
                [Tooltip("排行榜資料需要大於此設定秒數才會和 Server 重新要資料")]
                [SerializeField]
                double m_ResentBlock = 15.0;



                /// <summary>
                /// Rows from the last rank_list; the wrap content reads them by realIndex whenever
                /// it recycles an item.
                /// </summary>
                JSON[] m_PlayerJsonList;

                bool m_bIsListOpen = false;

                /// <summary>
                /// Server time of the last request; it starts at 0, so the first opening requests
                /// data once server time is past m_ResentBlock.
                /// </summary>
                double m_LastUpdateFromServer = 0;

                /// <summary>
                /// Event the shown list belongs to; a different current event forces a request on
                /// the next opening, whatever the time block says.
                /// </summary>
                string m_strLastEventID = string.Empty;
                /// <summary>
                /// Lists shorter than this have scrolling disabled.
                /// </summary>
                public static int NO_SCROLL_COUNT_LESS_THAN = 8;



                /// <summary>
                /// Starting y and clip offset of the scroll view, cached in Awake and restored on
                /// every opening so the list shows from its initial state.
                /// </summary>
                float m_ScrollViewY;
                float m_ScrollViewOfssetY;


                void Awake()
                {
                        // Rows are filled only through this callback, so it is set before any data
                        // can arrive.
                        m_PlayerListWrapContent.onInitializeItem = OnInitializePrizeItem;

                        //ScrollView 的初始資料
                        m_ScrollViewY = m_PlayerListScrollView.transform.localPosition.y;
                        m_ScrollViewOfssetY = m_PlayerListScrollView.gameObject.GetComponent<UIPanel>().clipOffset.y;

                        Register();
                      
                }

                void OnDestroy()
                {
                        Unregister();
                }

                void Register()
                {
						// Plain assignment replaces any handler already set on the singleton.
						GroupCompetitionCtrl.Instance.OnGetRankListData = SetData;
                }

                void Unregister()
                {
						// Clears the handler even if another panel registered after this one.
						GroupCompetitionCtrl.Instance.OnGetRankListData = null;
                }

                /// <summary>
                /// 設定資料
                /// </summary>
                public void SetData(JSON _data)
                {
						m_strLastEventID = GroupCompetitionCtrl.Instance.CurrentEventID;

                        // A payload without rank_list keeps the previous list and its visibility;
                        // only the player's own rank and score below change.
                        if (_data.fields.ContainsKey("rank_list"))
                        {
                                m_PlayerJsonList = _data.ToArray<JSON>("rank_list");
                                m_PlayerListWrapContent.SetTotalCount(m_PlayerJsonList.Length);
                                m_PlayerListWrapContent.SortBasedOnScrollMovement();

                                if (m_PlayerJsonList.Length <= 0)
                                {
                                        m_EmptyLable.gameObject.SetActive(true);
                                        m_PlayerListWrapContent.gameObject.SetActive(false);
                                }
                                else
                                {
                                        m_EmptyLable.gameObject.SetActive(false);
                                        m_PlayerListWrapContent.gameObject.SetActive(true);

                                        // Example: 5 rows is below 8, so the view stays fixed; 8
                                        // or more rows can scroll.
                                        if (m_PlayerJsonList.Length < NO_SCROLL_COUNT_LESS_THAN)
                                        {
                                                m_PlayerListScrollView.enabled = false;
                                        }
                                        else
                                        {
                                               m_PlayerListScrollView.enabled = true;
                                        }
                                }
                        }

                        int rank = _data.ToInt("user_rank");
                        // A rank of 0 or below shows a dash instead of a number.
                        if (rank <= 0)
                        {
                                m_PlayerRankLable.text = "-";
                        }
                        else
                        {
                                m_PlayerRankLable.text = "# " + rank;
                        }
                        // N0 gives thousands separators and no decimals, e.g. 1234567.8 shows as
                        // 1,234,568 in an English culture.
                        m_PlayerScoreLable.text = _data.ToDouble("user_score").ToString("N0");
                }

                /// <summary>
                /// 初始化
                /// </summary>
                private void OnInitializePrizeItem(GameObject go, int wrapIndex, int realIndex)
                {
                        // With no data, every recycled item is hidden.
                        if (m_PlayerJsonList == null || m_PlayerJsonList.Length <= 0)
                        {
                                go.SetActive(false);
                                return;
                        }

                        if (realIndex < m_PlayerJsonList.Length)
                        {
                                var v = go.GetComponent<EventSystem_GroupCompetitionRankPlayer>();

                                v.SetData(m_PlayerJsonList[realIndex]);
                        }
                        else
                        {
                                // Indices past the end of the list are hidden.
                                go.SetActive(false);
                        }
                }

                /// <summary>
                /// 點擊整隊貢獻度按鈕執行
                /// </summary>
                public void OnClickTeamContributionButtun()
                {
                        // Without an animator the open flag never flips, so the panel stays closed
                        // as far as this code is concerned and the method ends in the close
                        // branch.
                        if (m_RankListAnimator != null)
                        {
                                m_bIsListOpen = !m_bIsListOpen;
                                m_RankListAnimator.SetBool("isOpen", m_bIsListOpen);
                        }

                        if (m_bIsListOpen)
                        {
                                m_ArrowSpriteChange.ChangeSprite(1);
                                m_PlayerListWrapContent.SortBasedOnScrollMovement();

                                //把 ScrollView 設回一開始的狀態 m_bIsListOpen
                                m_PlayerListScrollView.transform.localPosition = new Vector3(0, m_ScrollViewY, 0);
                                m_PlayerListScrollView.gameObject.GetComponent<UIPanel>().clipOffset = new Vector2(0, m_ScrollViewOfssetY);
                        }
                        else
                        {
                                m_ArrowSpriteChange.ChangeSprite(0);
                                // Closing never sends a request.
                                return;
                        }

                        

                        // Example with m_ResentBlock 15: after a request at server time 1000,
                        // reopening at 1010 reuses the current list, while reopening at 1015 or
                        // later sends a new request.
                        if (m_strLastEventID != GroupCompetitionCtrl.Instance.CurrentEventID ||
                            ( RealTimeSinceStartUp.Instance.GetServerTime() - m_LastUpdateFromServer >= m_ResentBlock))
                        {
                                m_LastUpdateFromServer = RealTimeSinceStartUp.Instance.GetServerTime();
                                Debug.Log("On Click Team Contribution Button : " + m_LastUpdateFromServer, Debug.PrintLevel.all);

                                if (m_bIsListOpen && GroupCompetitionCtrl.Instance != null)
                                {
                                        GroupCompetitionCtrl.Instance.SendGetRankList();
                                }
                        }
                }
        }
}
