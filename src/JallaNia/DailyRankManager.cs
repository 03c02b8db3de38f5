/*
 * Drives a daily leaderboard panel with two tabs, the running session and the last finished one,
 * fed by events from a rank system that Start subscribes to. Open, or a tab click, clears both
 * tabs' cached pages and asks for the first m_MaxCount entries; onNow and onLast parse each JSON
 * reply, group entries by rank, and hand the page to UpdateUI, which fills the three podium slots
 * and then the scroll rows. Scrolling to the bottom asks for the next slice, starting at the count
 * already received, until the total capped at 50 is reached. isGetting marks a request in flight;
 * a reply clears it, or Update does after three seconds. onInfo starts a one-second countdown, and
 * when it reaches zero the panel switches back to the current tab in its updating state.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace JallaNia
{
    public class DailyRankManager : MonoBehaviour
    {
        /// <summary>
        /// Hands out row objects through GetElement, and raises ScrollDownEvent, which
        /// onScrollViewDown answers by requesting the next page.
        /// </summary>
        public ScrollViewContrl m_ScrollViewContrl;
        [SerializeField] private ShowAwardsUI m_showAwardsUI;
        /// <summary>
        /// Podium slots, filled in order for entries ranked 1 to 3; ClearTopTreeData reads indexes
        /// 0 to 2, so at least three are needed.
        /// </summary>
        [SerializeField] private DailyRankObj[] m_LeaderTopThree;
        /// <summary>
        /// Shows the player's own entry. It is redrawn after each drawn page and reset by
        /// ClearData.
        /// </summary>
        [SerializeField] private DailyRankObj m_MyRankObj;
        [SerializeField] private Button m_NowButton;
        [SerializeField] private GameObject m_NowImage;
        [SerializeField] private Button m_LastButton;
        [SerializeField] private GameObject m_LastImage;
        /// <summary>
        /// These four sprite arrays and m_TimeLeftLangSprite are indexed by the language number (0
        /// to 3) chosen in Init, so each needs four entries.
        /// </summary>
        [SerializeField] private Sprite[] m_Now_dLangSprite;
        [SerializeField] private Sprite[] m_NowLangSprite;
        [SerializeField] private Sprite[] m_Last_dLangSprite;
        [SerializeField] private Sprite[] m_LastLangSprite;
        [SerializeField] private Image m_TimeLeftImg;
        [SerializeField] private Sprite[] m_TimeLeftLangSprite;
        [SerializeField] private Image m_TimeLeftBar;
        [SerializeField] private Text m_RemainTimeTxt;
        [SerializeField] private Text m_RankTxt;
        [SerializeField] private Text m_PlayerTxt;
        [SerializeField] private Text m_TotalWinTxt;
        [SerializeField] private Text m_PrizeTxt;
        [SerializeField] private Text m_YourRankTxt;
        [SerializeField] private Text m_InfoRankTxt;
        [SerializeField] private Text m_TitleTxt;
        [SerializeField] private GameObject m_DailyRankUIObj;
        [SerializeField] private GameObject m_UpdateGameObj;
        [SerializeField] private GameObject m_LoadingObj;
        /// <summary>
        /// Set in Start. It stays null when Start returns early for junior or rookie lobbies, and
        /// then no events are bound.
        /// </summary>
        private ValriZo.DailyRankSystem m_DailyRankSystem;
        /// <summary>
        /// Chooses which tab's replies are accepted. onNow drops replies while this is false, and
        /// onLast drops them while it is true.
        /// </summary>
        private bool isNowPage = true;
        private int m_currentIndex;
        private Button m_CurrentBtn;
        private Button m_PreviousBtn;
        private Text m_TimeLeftTxt;
        /// <summary>
        /// True while a page request is outstanding. It blocks Open and scroll paging; Update
        /// forces it back to false after more than three seconds.
        /// </summary>
        private bool isGetting = false;
        private bool isInit = false;
        /// <summary>
        /// Page size for every request.
        /// </summary>
        private int m_MaxCount = 10;
        /// <summary>
        /// Entry total reported by the server for the current tab, capped at 50 in onNow.
        /// </summary>
        private int m_Nowtotal;
        /// <summary>
        /// Count of current-tab entries received so far; it is the offset of the next scroll
        /// request.
        /// </summary>
        private int m_NowUILastIndex;
        /// <summary>
        /// Current-tab entries keyed by rank. Each value is a list because several players can
        /// share a rank.
        /// </summary>
        private Dictionary<int, List<RankData>> m_NowRankData = new Dictionary<int, List<RankData>>();
        private List<string> m_NowRankID = new List<string>();
        private RankData m_NowMyRank = new RankData();
        /// <summary>
        /// Rank of the first entry in the last accepted current-tab page, or -1 after ClearData;
        /// onNow uses it to drop pages that repeat.
        /// </summary>
        private int m_NowLastFirstRank = -1;
        private int m_Lasttotal;
        private int m_LastUILastIndex;
        private Dictionary<int, List<RankData>> m_LastRankData = new Dictionary<int, List<RankData>>();
        private List<string> m_LastRankID = new List<string>();
        private RankData m_LastMyRank = new RankData();
        private int m_LastLastFirstRank = -1;
        /// <summary>
        /// Number of podium slots already filled, from 0 to 3.
        /// </summary>
        private int m_TopThree = 0;
        private int m_ruleVip = 0;
        /// <summary>
        /// Seconds left in the session, and the session length, both set by onInfo; together they
        /// drive the countdown text and bar.
        /// </summary>
        private int m_remainTime = 0;
        private int m_totalTime = 0;
        private bool isRemaining = false;
        /// <summary>
        /// Collects frame time so that Update counts down once per second.
        /// </summary>
        private float m_remainFPS = 0f;
        /// <summary>
        /// True after ClearData, so the first page scrolls the list to the top. onScrollViewDown
        /// sets it false so that appended pages keep the scroll position.
        /// </summary>
        private bool isJumpTop = true;
        /// <summary>
        /// Collects frame time for the three-second isGetting timeout.
        /// </summary>
        private float m_ramainGetingFPS = 0f;
        public DailyRankWinAward m_DailyRankWinAward;
        /// <summary>
        /// Points at whichever tab dictionary is being drawn. Assigning it shares the same
        /// dictionary and does not copy it.
        /// </summary>
        private Dictionary<int, List<RankData>> m_UIRankData = new Dictionary<int, List<RankData>>();

        void Start()
        {
            // With a lobby present at junior or rookie level, nothing is subscribed.
            if (GameLogic_Lobby.Instance != null)
            {
                if (GameLogic_Lobby.Instance.gameLevel == GameLogic_Lobby.GameLevel.junior ||
                    GameLogic_Lobby.Instance.gameLevel == GameLogic_Lobby.GameLevel.rookie)
                {
                    return;
                }
            }

            m_DailyRankSystem = ValriZo.GameClient.Instance.getDailyRankSystem();
            m_DailyRankSystem.onNowEvent += onNow;
            m_DailyRankSystem.onLastEvent += onLast;
            m_DailyRankSystem.onSettleEvent += onSettle;
            m_DailyRankSystem.onInfoEvent += onInfo;
        }

        void Update()
        {
            if (isRemaining)
            {
                // Once the collected time reaches one second, it is reset to zero and one second
                // comes off the countdown.
                m_remainFPS += Time.deltaTime;
                if (m_remainFPS >= 1)
                {
                    m_remainFPS = 0;
                    m_remainTime--;
                    // At zero the countdown stops, the panel is forced back to the current tab
                    // with its data cleared, and UpdateGameShow(true) shows the updating object,
                    // since isNowPage is now true.
                    if (m_remainTime <= 0)
                    {
                        m_RemainTimeTxt.text = "00:00:00";
                        isRemaining = false;
                        //顯示正在更新中

                        isNowPage = true;
                        m_NowImage.gameObject.SetActive(true);
                        m_LastImage.gameObject.SetActive(false);
                        ClearData();
                        UpdateGameShow(true);
                    }
                    else
                    {
                        RemainTime();
                    }
                }
            }

            if (isGetting)
            {
                m_ramainGetingFPS += Time.deltaTime;
                // A reply lost for over three seconds no longer blocks Open or paging.
                if (m_ramainGetingFPS > 3f)
                {
                    isGetting = false;
                    m_ramainGetingFPS = 0;
                }
            }

        }

        /// <summary>
        /// Formats the seconds as hh:mm:ss and sets the bar fill to remaining over total. For
        /// example, 3725 seconds shows 01:02:05, and 21600 left of 86400 gives a fill of 0.25.
        /// </summary>
        private void RemainTime()
        {
            // While the object is inactive only the display is skipped; Update keeps counting
            // down.
            if(!this.gameObject.activeSelf)
            {
                return;
            }
            int hh = m_remainTime / 3600;
            int mm = (m_remainTime / 60) % 60;
            int ss = m_remainTime % 60;
            if (m_RemainTimeTxt != null)
            {
                m_RemainTimeTxt.text = hh.ToString("D2") + ":" + mm.ToString("D2") + ":" + ss.ToString("D2");
            }
            if (m_TimeLeftBar != null)
            {
                m_TimeLeftBar.fillAmount = (float)m_remainTime / m_totalTime;
            }
        }

        private void OnDestroy()
        {
            // Removes the same handlers that Start and Init added.
            if (m_DailyRankSystem != null)
            {
                m_DailyRankSystem.onNowEvent -= onNow;
                m_DailyRankSystem.onLastEvent -= onLast;
                m_DailyRankSystem.onSettleEvent -= onSettle;
                m_DailyRankSystem.onInfoEvent -= onInfo;
                m_ScrollViewContrl.ScrollDownEvent -= onScrollViewDown;
            }
        }

        /// <summary>
        /// Runs once, guarded by isInit in Open, so the scroll handler and click listeners are
        /// added only once.
        /// </summary>
        public void Init()
        {
            m_ScrollViewContrl.ScrollDownEvent += onScrollViewDown;

            // Language to index: CHT is 0, CHS is 1, JP is 2, and any other language is 3.
            int lang = 0;
            if (LanguageManager.Instance.GetLanguage() == "CHT")
            {
                lang = 0;
            }
            else if (LanguageManager.Instance.GetLanguage() == "CHS")
            {
                lang = 1;
            }
            else if (LanguageManager.Instance.GetLanguage() == "JP")
            {
                lang = 2;
            }
            else
            {
                lang = 3;
            }

            // Each tab's selected image and its button have an "Image" child that takes the
            // localized sprite; SetNativeSize resizes it to fit that sprite.
            m_NowImage.FindChild("Image").GetComponent<Image>().sprite = m_NowLangSprite[lang];
            m_NowImage.FindChild("Image").GetComponent<Image>().SetNativeSize();
            m_NowButton.FindChild("Image").GetComponent<Image>().sprite = m_Now_dLangSprite[lang];
            m_NowButton.FindChild("Image").GetComponent<Image>().SetNativeSize();
            m_NowButton.onClick.AddListener(onNowClick);

            m_LastImage.FindChild("Image").GetComponent<Image>().sprite = m_LastLangSprite[lang];
            m_LastImage.FindChild("Image").GetComponent<Image>().SetNativeSize();

            m_LastButton.FindChild("Image").GetComponent<Image>().sprite = m_Last_dLangSprite[lang];
            m_LastButton.FindChild("Image").GetComponent<Image>().SetNativeSize();
            m_LastButton.onClick.AddListener(onLastClick);

            //剩餘時間文字
            m_TimeLeftImg.sprite = m_TimeLeftLangSprite[lang];
            m_TimeLeftImg.SetNativeSize();

            isInit = true;

            //我的排行資訊
            m_NowMyRank.id = m_LastMyRank.id = ValriZo.GameClient.Instance.getGameSystem().getMainPlayer().id.ToString();
            m_NowMyRank.country = m_LastMyRank.country = ValriZo.GameClient.Instance.getGameSystem().getMainPlayer().country;
            m_NowMyRank.nickname = m_LastMyRank.nickname = ValriZo.GameClient.Instance.getGameSystem().getMainPlayer().name;
            m_NowMyRank.vip_level = m_LastMyRank.vip_level = ValriZo.GameClient.Instance.getGameSystem().getMainPlayer().vip_lv;
            m_NowMyRank.FBID = m_LastMyRank.FBID = ValriZo.GameClient.Instance.getGameSystem().getMainPlayer().FBID;
            m_NowMyRank.Twitter = m_LastMyRank.Twitter = ValriZo.GameClient.Instance.getGameSystem().getMainPlayer().Twitter;
            m_NowMyRank.WeChat = m_LastMyRank.WeChat = ValriZo.GameClient.Instance.getGameSystem().getMainPlayer().WeChat;

            CheckLanguage();

        }

        /// <summary>
        /// Fills the column headers and info labels from localized static strings.
        /// </summary>
        private void CheckLanguage()
        {
            m_RankTxt.text = LanguageManager.Instance.GetStaticString("LEADERBOARD_RANK");
            m_PlayerTxt.text = LanguageManager.Instance.GetStaticString("LEADERBOARD_PLAYER");
            m_TotalWinTxt.text = LanguageManager.Instance.GetStaticString("LEADERBOARD_SCORE");
            m_PrizeTxt.text = LanguageManager.Instance.GetStaticString("LEADERBOARD_PRIZE");
            m_YourRankTxt.text = LanguageManager.Instance.GetStaticString("LEADERBOARD_YOURRANK");
            m_InfoRankTxt.text = LanguageManager.Instance.GetStaticString("LEADERBOARD_INFO");
        }

        //現在排行按鍵
        private void onNowClick()
        {
            // Hides the updating object, shows loading, switches the tab visuals, clears both
            // tabs, and requests the first page from offset 0.
            UpdateGameShow(false);
            LoadingShow(true);
            m_NowImage.gameObject.SetActive(true);
            m_LastImage.gameObject.SetActive(false);
            PlayerUIManager.Instance.ClosePlayerInfo();
            isNowPage = true;
            ClearData();
            m_DailyRankSystem.now(0, m_MaxCount);
        }

        //歷史排行按鍵
        private void onLastClick()
        {
            // Mirrors onNowClick for the last-session tab; setting isNowPage false makes onLast
            // accept the reply.
            UpdateGameShow(false);
            LoadingShow(true);
            m_NowImage.gameObject.SetActive(false);
            m_LastImage.gameObject.SetActive(true);
            PlayerUIManager.Instance.ClosePlayerInfo();
            isNowPage = false;
            ClearData();
            m_DailyRankSystem.last(0, m_MaxCount);
        }

        public void Open()
        {
            // The click is ignored when the global state does not allow clicks.
            if (!ValriZo.Global.Instance.IsCanClick())
            {
                return;
            }
            ValriZo.Global.DebugLog("LeaderBord Open Get Server Data !!");
            if (!isInit)
            {
                Init();
            }
            // A panel that is already visible, or a request in flight, makes Open a no-op, so a
            // repeated click does not send a second request.
            if (m_DailyRankUIObj.activeInHierarchy || isGetting)
            {
                return;
            }
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.PlayOneShot("bet_switch", 1f);
            }

            UpdateNowData();

        }

        /// <summary>
        /// Marks a request in flight, then asks for session info (countdown and title) and the
        /// first current-tab page. The panel itself is shown by onNow when the reply arrives.
        /// </summary>
        private void UpdateNowData()
        {
            isGetting = true;
            isNowPage = true;
            m_NowImage.gameObject.SetActive(true);
            m_LastImage.gameObject.SetActive(false);
            ClearData();
            m_DailyRankSystem.info();
            m_DailyRankSystem.now(0, m_MaxCount);
        }

        //清除資料
        private void ClearData()
        {
            // Both tabs are cleared because each tab switch reloads from offset 0. The first-rank
            // markers go back to -1 so that the next page is accepted without the repeat check.
            // Only the current-tab own-rank record is zeroed and shown.
            isJumpTop = true;
            m_NowRankData.Clear();
            m_LastRankData.Clear();
            m_NowRankID.Clear();
            m_LastRankID.Clear();
            m_TopThree = 0;
            m_NowUILastIndex = 0;
            m_LastUILastIndex = 0;
            m_ScrollViewContrl.ClearElement();
            ClearTopTreeData();
            m_NowLastFirstRank = -1;
            m_LastLastFirstRank = -1;
            m_NowMyRank.score = 0;
            m_NowMyRank.rank = 0;
            m_NowMyRank.reward_coin = 0;
            m_NowMyRank.m_ItemCardList.Clear();
            m_MyRankObj.SetRankData(m_NowMyRank);

        }

        private void UpdateGameShow(bool isShow)
        {
            if (m_UpdateGameObj == null)
            {
                return;
            }
            // The updating object can appear only on the current tab; on the last-session tab it
            // is always hidden.
            if (isNowPage)
            {
                m_UpdateGameObj.SetActive(isShow);
            }
            else
            {
                m_UpdateGameObj.SetActive(false);
            }
        }

        private void LoadingShow(bool isShow)
        {
            if (m_LoadingObj == null)
            {
                return;
            }
            m_LoadingObj.SetActive(isShow);
        }

        //現在排行
        private void onNow(JSON data)
        {
            // The panel is activated even when the reply is then dropped for the wrong tab.
            if (!m_DailyRankUIObj.activeInHierarchy)
            {
                m_DailyRankUIObj.SetActive(true);
            }
            
            if (!isNowPage)
            {
                Debug.LogError("isNotNowPage  !!!");
                return;
            }
            LoadingShow(false);
            // Caps the total at 50. For example, a total of 120 becomes 50, so paging stops after
            // five pages of 10.
            m_Nowtotal = data.ToInt("total") > 50 ? 50 : data.ToInt("total");

            JSON m_MyRank = data.ToJSON("my_rank");
            // The card list is emptied first so that rewards from an earlier reply do not pile up.
            // A missing my_rank zeroes score, rank and coin.
            m_NowMyRank.m_ItemCardList.Clear();
            if (m_MyRank == null)
            {
                m_NowMyRank.score = 0;
                m_NowMyRank.rank = 0;
                m_NowMyRank.reward_coin = 0;
            }
            else
            {
                m_NowMyRank.score = m_MyRank.ToDouble("score");
                m_NowMyRank.rank = m_MyRank.ToInt("rank");
                JSON myReward = m_MyRank.ToJSON("reward");
                m_NowMyRank.reward_coin = myReward.ToInt("coin");
                m_NowMyRank = GetItemData(m_NowMyRank, myReward);
            }

            JSON[] m_RankerJSON = data.ToArray<JSON>("leader");
            int firstrank = -1;
            int inde = 0;
            string startID = string.Empty;
            for (int i = 0; i < m_RankerJSON.Length; i++)
            {
                JSON ranker = m_RankerJSON[i];
                int tmprank = ranker.ToInt("rank");

                // The first entry's rank is checked against the previous page's first rank. The
                // page is dropped whole if the two differ by less than 5 or the new one is lower.
                // For example, after a page starting at rank 1, a page starting at 11 passes, but
                // a repeated page starting at 1 is dropped.
                if (i == 0)
                {
                    if (m_NowLastFirstRank != -1)
                    {
                        if (Mathf.Abs(m_NowLastFirstRank - tmprank) < 5 || tmprank < m_NowLastFirstRank)
                        {
                            isGetting = false;
                            return;
                        }

                    }
                    m_NowLastFirstRank = tmprank;
                }
                RankData tmpData = new RankData();
                tmpData.id = ranker.ToString("user_id");
                tmpData.level = ranker.ToInt("level");
                tmpData.country = ranker.ToString("country");
                tmpData.score = ranker.ToDouble("score");
                tmpData.vip_level = ranker.ToInt("vip_level");
                tmpData.nickname = ranker.ToString("nickname");
                tmpData.rank = tmprank;
                JSON reward = ranker.ToJSON("reward");
                tmpData.reward_coin = reward.ToInt("coin");
                tmpData = GetItemData(tmpData, reward);
                tmpData.coin = ranker.ToDouble("coin");
                tmpData.gem = ranker.ToInt("gem");

                // The type field decides which field takes the id. FBID is emptied for any other
                // type, while Twitter and WeChat keep their defaults; for twitter the substring
                // "_normal" in the id is replaced with "_bigger".
                JSON third_party_info = ranker.ToJSON("third_party_info");
                if (third_party_info.ToString("type") == "facebook")
                    tmpData.FBID = third_party_info.ToString("id");
                else
                    tmpData.FBID = string.Empty;
                if (third_party_info.ToString("type") == "twitter")
                {
                    string picUrl = third_party_info.ToString("id");
                    picUrl = picUrl.Replace("_normal", "_bigger");
                    tmpData.Twitter = picUrl;
                }
                if (third_party_info.ToString("type") == "wechat")
                {
                    string picUrl = third_party_info.ToString("id");
                    tmpData.WeChat = picUrl;
                }

                // Advances once per entry; onScrollViewDown uses the result as the offset of the
                // next request.
                m_NowUILastIndex++;
                m_NowRankID.Add(tmpData.id);
                // The first entry's rank and id become the starting point handed to UpdateUI.
                if (firstrank == -1)
                {
                    firstrank = tmprank;
                    startID = tmpData.id;
                }
                // Entries with the same rank are appended to one list in arrival order.
                if (m_NowRankData.ContainsKey(tmprank))
                {
                    m_NowRankData[tmprank].Add(tmpData);
                }
                else
                {
                    m_NowRankData.Add(tmprank, new List<RankData>());
                    m_NowRankData[tmprank].Add(tmpData);
                }
                inde++;
            }
            isGetting = false;
            // An empty page shows the updating object only when nothing is cached at all, which is
            // the first page; later empty pages leave the list as it is.
            if (firstrank == -1)
            {
                if (m_NowRankData.Count <= 0)
                {
                    UpdateGameShow(true);
                }
                return;
            }
            UpdateGameShow(false);
            UpdateUI(firstrank, inde, startID);
        }
        //歷史排行
        private void onLast(JSON data)
        {
            if (!m_DailyRankUIObj.activeInHierarchy)
            {
                m_DailyRankUIObj.SetActive(true);
            }
            if (isNowPage)
            {
                Debug.LogError("isNowPage  !!!");
                return;
            }
            LoadingShow(false);
            // Capped at 50 like the current tab, which limits how far paging can go.
            m_Lasttotal = data.ToInt("total") > 50 ? 50 : data.ToInt("total");
            JSON m_MyRank = data.ToJSON("my_rank");
            m_LastMyRank.m_ItemCardList.Clear();
            if (m_MyRank == null)
            {
                m_LastMyRank.score = 0;
                m_LastMyRank.rank = 0;
                m_LastMyRank.reward_coin = 0;
            }
            else
            {
                m_LastMyRank.score = m_MyRank.ToDouble("score");

                m_LastMyRank.rank = m_MyRank.ToInt("rank");

                JSON myReward = m_MyRank.ToJSON("reward");
                m_LastMyRank.reward_coin = myReward.ToInt("coin");
                m_LastMyRank = GetItemData(m_LastMyRank, myReward);
            }

            JSON[] m_RankerJSON = data.ToArray<JSON>("leader");
            int inde = 0;
            int firstrank = -1;
            string startID = string.Empty;
            
            for (int i = 0; i < m_RankerJSON.Length; i++)
            {
                JSON ranker = m_RankerJSON[i];
                int tmprank = ranker.ToInt("rank");

                if (i == 0)
                {
                    if (m_LastLastFirstRank != -1)
                    {
                        // Same repeat check as onNow: a first rank that is lower or within 5 of
                        // the previous page's first rank drops the page.
                        if (Mathf.Abs(m_LastLastFirstRank - tmprank) < 5 || tmprank < m_LastLastFirstRank)
                        {
                            isGetting = false;
                            return;
                        }

                    }
                    m_LastLastFirstRank = tmprank;
                }

                RankData tmpData = new RankData();
                tmpData.id = ranker.ToString("user_id");
                tmpData.level = ranker.ToInt("level");
                tmpData.country = ranker.ToString("country");
                tmpData.score = ranker.ToDouble("score");
                tmpData.vip_level = ranker.ToInt("vip_level");
                tmpData.nickname = ranker.ToString("nickname");
                tmpData.coin = ranker.ToDouble("coin");
                tmpData.gem = ranker.ToInt("gem");
                tmpData.rank = tmprank;
                JSON reward = ranker.ToJSON("reward");
                tmpData.reward_coin = reward.ToInt("coin");
                tmpData = GetItemData(tmpData, reward);
                JSON third_party_info = ranker.ToJSON("third_party_info");
                if (third_party_info.ToString("type") == "facebook")
                    tmpData.FBID = third_party_info.ToString("id");
                else
                    tmpData.FBID = string.Empty;
                if (third_party_info.ToString("type") == "twitter")
                {
                    string picUrl = third_party_info.ToString("id");
                    picUrl = picUrl.Replace("_normal", "_bigger");
                    tmpData.Twitter = picUrl;
                }
                if (third_party_info.ToString("type") == "wechat")
                {
                    string picUrl = third_party_info.ToString("id");
                    tmpData.WeChat = picUrl;
                }
                // Counts received entries, giving the offset of the next last-session request.
                m_LastUILastIndex++;
                m_LastRankID.Add(tmpData.id);
                if (firstrank == -1)
                {
                    firstrank = tmprank;
                    startID = tmpData.id;
                }
                if (m_LastRankData.ContainsKey(tmprank))
                {
                    m_LastRankData[tmprank].Add(tmpData);
                }
                else
                {
                    m_LastRankData.Add(tmprank, new List<RankData>());
                    m_LastRankData[tmprank].Add(tmpData);
                }

                inde++;
            }
            isGetting = false;
            // An empty page draws nothing and leaves the updating object alone.
            if (firstrank == -1)
            {

                return;
            }
            UpdateUI(firstrank, inde, startID, false);
        }
        //排行獎勵

        private void onSettle(JSON data)
        {
            // Passes the "data" sub-object of the settlement event to the award display.
            m_DailyRankWinAward.onSettle(data.ToJSON("data"));
        }

        private void onInfo(JSON data)
        {
            // Session length is end minus start, for example 87400 - 1000 = 86400 seconds. The
            // remaining time restarts the countdown and is shown at once.
            int m_startTime = data.ToInt("session_start_time");
            int m_endTime = data.ToInt("session_end_time");
            m_ruleVip = data.ToInt("rule_arg");
            m_totalTime = m_endTime - m_startTime;
            m_remainTime = data.ToInt("remaining_time");
            RemainTime();
            isRemaining = true;
            // The title is set only when a lobby instance exists.
            if(GameLogic_Lobby.Instance == null)
            {
                return;
            }
            // The language picks the title key: title_cht, title_chs, title_ja, or the plain title
            // for any other language.
            switch (LanguageManager.Instance.GetLanguage())
            {
                case "CHT":
                    if (m_TitleTxt != null)
                        m_TitleTxt.text = data.ToString("title_cht");
                    break;
                case "CHS":
                    if (m_TitleTxt != null)
                        m_TitleTxt.text = data.ToString("title_chs");
                    break;
                case "JP":
                    if (m_TitleTxt != null)
                        m_TitleTxt.text = data.ToString("title_ja");
                    break;
                default:
                    if (m_TitleTxt != null)
                        m_TitleTxt.text = data.ToString("title");
                    break;
            }
        }



        //獎勵資料解析
        private RankData GetItemData(RankData _RankData, JSON RewardJson)
        {
            if (RewardJson.fields.ContainsKey("gem"))
            {
                _RankData.m_ItemCardList.Add(new ItemCardData("gem", string.Empty, RewardJson.ToInt("gem"), 0f));
            }
            if (RewardJson.fields.ContainsKey("bag_item"))
            {
                JSON[] BagItem = RewardJson.ToArray<JSON>("bag_item");
                for (int i = 0; i < BagItem.Length; i++)
                {
                    string named = string.Empty;
                    string level = string.Empty;
                    int amount = 0;
                    double param = 0f;
                    if (BagItem[i].fields.ContainsKey("named"))
                    {
                        named = BagItem[i].ToString("named");
                    }
                    if (BagItem[i].fields.ContainsKey("level"))
                    {
                        level = BagItem[i].ToString("level");
                    }
                    if (BagItem[i].fields.ContainsKey("amount"))
                    {
                        amount = BagItem[i].ToInt("amount");
                    }
                    if (BagItem[i].fields.ContainsKey("param"))
                    {
                        double[] p = BagItem[i].ToArray<double>("param");
                        if (p.Length > 0)
                            param = p[0];
                    }
                    _RankData.m_ItemCardList.Add(new ItemCardData(named, level, amount, param));
                }

            }
            return _RankData;
        }

        private void onScrollViewDown()
        {
            if (isGetting)
            {
                return;
            }
            // Uses the current tab's total, received count and cache, or the last tab's when
            // isNowPage is false.
            int totalNOW = m_Nowtotal;
            int lastIndex = m_NowUILastIndex;
            m_UIRankData = m_NowRankData;
            if (!isNowPage)
            {
                totalNOW = m_Lasttotal;
                lastIndex = m_LastUILastIndex;
                m_UIRankData = m_LastRankData;
            }
            // The request size is the smaller of the page size and the entries still missing. With
            // a total of 50, 40 received gives 10; a total of 23 with 20 received gives 3; 50
            // received gives 0 and stops.
            int count = ((totalNOW - lastIndex) > m_MaxCount) ? m_MaxCount : (totalNOW - lastIndex);

            if (count <= 0)
            {
                isGetting = false;
                return;
            }
            // Marks the request in flight and shows loading, then asks for the slice starting at
            // the received count.
            isGetting = true;
            LoadingShow(true);
            if (isNowPage)
            {
                m_DailyRankSystem.now(lastIndex, count);
            }
            else
            {
                m_DailyRankSystem.last(lastIndex, count);
            }
            // Appended pages keep the current scroll position.
            isJumpTop = false;
        }


        /// <summary>
        /// Walks ranks upward from _index and places _length entries, moving to the next rank when
        /// a rank is missing or its list is used up.
        /// </summary>
        private void UpdateUI(int _index, int _length, string _startID, bool isNow = true, bool isUp = false)
        {
            int m_index = _index;
            int m_startIndex = 0;
            // Caps the loop at 100 passes, counting skipped ranks as well as placed entries.
            int infinite = 0;

            if (isNow)
            {
                m_UIRankData = m_NowRankData;
            }
            else
            {
                m_UIRankData = m_LastRankData;
            }
            for (int i = 0; i < _length; )
            {
                infinite++;
                if (infinite > 100)
                {
                    break;
                }
                // On the first pass, finds _startID within its rank's list, so a page that begins
                // partway through a tie starts at the right player. For example, if rank 10 holds
                // A and B and the page starts at B, the start position is 1.
                if (i == 0)
                {
                    for (int x = 0; x < m_UIRankData[m_index].Count; x++)
                    {
                        if (m_UIRankData[m_index][x].id == _startID)
                        {
                            m_startIndex = x;
                        }
                    }
                }

                // Ties leave gaps; for example, two players at rank 5 mean there is no rank 6, and
                // the loop moves on to the next rank.
                if (!m_UIRankData.ContainsKey(m_index))
                {
                    m_index++;
                    m_startIndex = 0;
                    continue;
                }
                if (m_UIRankData[m_index].Count <= m_startIndex)
                {
                    m_index++;
                    m_startIndex = 0;
                    continue;
                }

                // Ranks 1 to 3 go to the podium slots while fewer than three are filled. Tied
                // players beyond the third slot, and every later rank, get a scroll row from
                // GetElement.
                if (m_index <= 3 && m_TopThree < 3)
                {
                    if (!m_LeaderTopThree[m_TopThree].gameObject.activeInHierarchy)
                    {
                        m_LeaderTopThree[m_TopThree].gameObject.SetActive(true);
                    }
                    m_LeaderTopThree[m_TopThree].SetRankData(m_UIRankData[m_index][m_startIndex]);
                    m_LeaderTopThree[m_TopThree].transform.SetAsLastSibling();
                    m_TopThree++;
                }
                else
                {
                    m_ScrollViewContrl.GetElement(false).GetComponent<DailyRankObj>().SetRankData(m_UIRankData[m_index][m_startIndex]);
                }
                m_startIndex++;
                i++;
            }
            // Redraws the own-rank panel for the tab just drawn.
            if (isNow)
            {
                m_MyRankObj.SetRankData(m_NowMyRank);
            }
            else
            {
                m_MyRankObj.SetRankData(m_LastMyRank);
            }
            if (isJumpTop)
            {
                m_ScrollViewContrl.JumpTop();
            }
        }


        /// <summary>
        /// Clears all three podium slots and hides any that are active.
        /// </summary>
        private void ClearTopTreeData()
        {
            for (int i = 0; i < 3; i++)
            {
                m_LeaderTopThree[i].ClearData();
                if (m_LeaderTopThree[i].gameObject.activeInHierarchy)
                {
                    m_LeaderTopThree[i].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Hides the panel and any open player info. Cached pages stay until the next Open clears
        /// them.
        /// </summary>
        public void Close()
        {
            PlayerUIManager.Instance.ClosePlayerInfo();
            m_DailyRankUIObj.SetActive(false);
        }
    }
}
