/*
 * Runs the leaderboard popup. InitContent clears the rows and requests the current or previous
 * ranking through FH_LeaderBoardNet. OnGetFH_LeaderBoardData builds a row per ranked entry plus
 * the player's own row, then starts a 0.2 s delay that hides the loading circle and enables the
 * countdown, which Update ticks each frame. When the countdown reaches zero it waits 30 s and
 * calls InitContent again. FakeJsonInit feeds locally parsed JSON through the same handler without
 * sending a request.
 */
using UnityEngine;
using System;
using System.Collections;

public class FH_LeaderBoardControl : PopUpMessageBase {

    [Tooltip("parentFish Haunter Leader board Button.")]
    public FH_LeaderBoardBtn m_FH_LeaderBoardBtn;

    public GameObject m_LoadingCircle;
    public GameObject m_TopBarGameObject;
    public GameObject m_ShowGameObject;
    public GameObject m_LineGameObject;
    public UILabel m_NoDataLabel;
    public GameObject m_PleaseJoinLabel;
    public FHRankType m_FHRankTypeType;

    public UIToggle[] m_TabToggle;
    public GameObject[] m_TabGO;

    private FH_LeaderBoardNet m_System;

    /// <summary>
    /// Rank from Top three
    /// </summary>
    public int m_RankTopThree;

    //================= Normal =========================
    public UIScrollView m_NormalScrollView;
    public UITable m_NormalParent;
    /// <summary>
    /// m_RaceItem is refilled with the player's own data on each reply instead of being cloned.
    /// m_RaceItemPrefab and m_Top3RaceItem are cloned once per ranked entry.
    /// </summary>
    public FH_LeaderBoardItem m_RaceItem;
    public FH_LeaderBoardItem m_RaceItemPrefab;
    public FH_LeaderBoardItem m_Top3RaceItem;

    /// <summary>
    /// Timer
    /// </summary>
    private double m_dTimeLeft;
    private double m_dTimeTotal;
    /// <summary>
    /// Set after the loading delay and cleared on timeout or tab switch. Update only ticks the
    /// label while this is true and the Current tab is shown.
    /// </summary>
    private bool isTimeCountDown = false;
    /// <summary>
    /// This holds the absolute end time, which is reply time plus time_left. The remaining seconds
    /// are recomputed from it each frame rather than decremented, so frame timing cannot drift the
    /// count.
    /// </summary>
    private DateTime m_dTimeDt;
    public UILabel m_TimeLeftLabel;

    public GameObject m_CloseButton;
    public UILabel m_TitleLabel;

    // Use this for initialization
    void Start()
    {
        m_System = new FH_LeaderBoardNet();
        InitButton();
        InitContent(FHRankType.Current);

        StartSound();
    }

    void Update()
    {
        if (m_FHRankTypeType == FHRankType.Current)
        {
            if (isTimeCountDown)
            {
                UpdateLeftTimeText();
            }
        }
    }

    /// <summary>
    /// Inits the content.and Reset
    /// </summary>
    /// <param name="RankType">Rank type.</param>
    private void InitContent(FHRankType RankType)
    {
        // Destroy is deferred to the end of the frame, so childCount does not shrink during the
        // loop and every old row is reached.
        for (int i = 0; i < m_NormalParent.transform.childCount; ++i)
        {
            GameObject Go = m_NormalParent.transform.GetChild(i).gameObject;
            Destroy(Go);
        }
        // Reset before the reply arrives because the handler counts rank 1–3 rows into it, and
        // each new row reads it to choose its layout.
        m_RankTopThree = 0;
        m_ShowGameObject.SetActive(false);
        m_TopBarGameObject.SetActive(false);
        m_FHRankTypeType = RankType;



        m_LoadingCircle.SetActive(true);
        m_System.SendGetFHRank(RankType);

        // Plain assignment keeps exactly one handler on m_System, however often tab clicks or
        // timeouts call InitContent.
        m_System.ReceiveFH_LeaderBoardData = OnGetFH_LeaderBoardData;
    }

    //For Fake Json data Check Last Record Rewards
    public void FakeJsonInit(JSON cmdData)
    {
        //Destory All Child record
        for (int i = 0; i < m_NormalParent.transform.childCount; ++i)
        {
            GameObject Go = m_NormalParent.transform.GetChild(i).gameObject;
            Destroy(Go);
        }
        m_RankTopThree = 0;

        m_ShowGameObject.SetActive(false);
        m_TopBarGameObject.SetActive(false);
        m_FHRankTypeType = FHRankType.Current;
        m_LoadingCircle.SetActive(true);

        // Expects the reply shape under data: a rank_list array, a me object, and time_left,
        // total_time, vip_limit, title and joined. The tab is forced to Current and no request is
        // sent.
        JSON Data = cmdData.ToJSON("data");

        FH_LeaderBoardData FHData = new FH_LeaderBoardData();

        JSON[] Array = Data.ToArray("rank_list");
        FHData.rank_list = new FH_LeaderBoardPlayerData[Array.Length];
        for (int i = 0; i < FHData.rank_list.Length; i++)
        {
            FHData.rank_list[i] = new FH_LeaderBoardPlayerData(Array[i]);
        }

        JSON JMe = Data.ToJSON("me");
        FHData.me = new FH_LeaderBoardPlayerData(JMe);

        FHData.time_left = Data.ToInt("time_left");
        FHData.total_time = Data.ToInt("total_time");
        FHData.vip_limit = Data.ToInt("vip_limit");

        FHData.s_title = Data.ToString("title");
        FHData.i_joined = Data.ToInt("joined");

        // The parsed data reaches the same handler the network reply uses, one frame-end later
        // through FakeCallBack.
        StartCoroutine(FakeCallBack(FHData));
    }

    /// <summary>
    /// Fakes the call back.
    /// </summary>
    /// <returns>The call back.</returns>
    /// <param name="_Args">Arguments.</param>
    private IEnumerator FakeCallBack(FH_LeaderBoardData _Args)
    {
        yield return new WaitForEndOfFrame();

        OnGetFH_LeaderBoardData(_Args);
    }

    /// <summary>
    /// Inits the button.
    /// </summary>
    private void InitButton()
    {
        UIEventListener.Get(m_CloseButton).onClick = OnCloseButton;
        for (int i = 0; i < m_TabGO.Length; i++)
        {
            // All tabs share one handler, which tells them apart by comparing the clicked object
            // with m_TabGO[0] (Current) and m_TabGO[1] (Previous).
            UIEventListener.Get(m_TabGO[i]).onClick = OnTabButton;
        }
    }

    /// <summary>
    /// Gets the FH_ leader board data.
    /// Send Callback
    /// </summary>
    /// <param name="Args">Leader board data.</param>
    private void OnGetFH_LeaderBoardData(System.EventArgs Args)
    {
        FH_LeaderBoardData FHData = Args as FH_LeaderBoardData;

        // The list is shown when the player has joined or whenever the Previous tab is open;
        // otherwise only the join prompt appears. The timer and title below are set in both cases.
        if (FHData.i_joined == 1 || m_FHRankTypeType == FHRankType.Previous)
        {
            if (m_PleaseJoinLabel != null)
            {
                m_PleaseJoinLabel.SetActive(false);
            }
            m_ShowGameObject.SetActive(true);

            if (FHData.rank_list.Length == 0)
            {
                m_NoDataLabel.gameObject.SetActive(true);
            }
            else
            {
                m_NoDataLabel.gameObject.SetActive(false);
            }

            for (int i = 0; i < FHData.rank_list.Length; i++)
            {
                FH_LeaderBoardItem NormalRace = null;
                // Only the first three rank 1–3 entries get the top-three prefab. For ranks 1, 2,
                // 2, 3, 5, the first three rows count 1 to 3 and use it, the fourth (rank 3)
                // counts 4 and gets the plain prefab, and rank 5 is plain.
                if (FHData.rank_list[i].rank == 1 || FHData.rank_list[i].rank == 2 || FHData.rank_list[i].rank == 3)
                {
                    m_RankTopThree++;

                    if (m_RankTopThree <= 3)
                    {
                        NormalRace = NGUITools.AddChild(m_NormalParent.gameObject, m_Top3RaceItem.gameObject).GetComponent<FH_LeaderBoardItem>();
                    }
                    else
                    {
                        NormalRace = NGUITools.AddChild(m_NormalParent.gameObject, m_RaceItemPrefab.gameObject).GetComponent<FH_LeaderBoardItem>();
                    }
                }
                else
                { if (FHData.rank_list[i].rank == -1)//out of point
                    {
                        // Rank -1 entries get no row.
                        continue;
                    }
                    NormalRace = NGUITools.AddChild(m_NormalParent.gameObject, m_RaceItemPrefab.gameObject).GetComponent<FH_LeaderBoardItem>();
                }
                // This must be set before OnSetData, which reads m_RankTopThree through it. At
                // that moment the counter already includes this row.
                NormalRace.m_FHLeaderBoardControl = this;
                NormalRace.OnSetData(FHData.rank_list[i]);
            }
            // Repositioning the table and then resetting the scroll view lays the rebuilt rows out
            // in order before the view is reset.
            m_NormalParent.repositionNow = true;
            m_NormalParent.Reposition();
            m_NormalScrollView.ResetPosition();

            //Set Me
            m_RaceItem.m_FHLeaderBoardControl = this;
            m_RaceItem.OnSetData(FHData.me, true);
        }
        else
        {
            if (m_PleaseJoinLabel != null)
            {
                m_PleaseJoinLabel.SetActive(true);
            }
            if (m_NoDataLabel != null)
            {
                m_NoDataLabel.gameObject.SetActive(false);
            }
            m_ShowGameObject.SetActive(false);
        }

        m_dTimeLeft = FHData.time_left;
        m_dTimeTotal = FHData.total_time;
        m_dTimeDt = DateTime.Now.AddSeconds(FHData.time_left); // For Timer Passing
        if (m_TitleLabel != null)
        {
            m_TitleLabel.text = FHData.s_title;
        }

        // The lobby button assigns m_FH_LeaderBoardBtn after opening this popup. This call
        // restarts the button's fill from the same time_left and total_time.
        m_FH_LeaderBoardBtn.SetLeaderBoardTime(m_dTimeLeft, m_dTimeTotal);
        if (m_FHRankTypeType == FHRankType.Previous)
        {
            m_TopBarGameObject.SetActive(false);
        }
        else
        {
            m_TopBarGameObject.SetActive(true);
        }

        // Stopping all coroutines first cancels a pending 30 s refresh or an earlier loading
        // delay, so only this reply's 0.2 s delay runs.
        StopAllCoroutines();
        StartCoroutine(OnLoadingCircle());
    }

    /// <summary>
    /// Raises the loading circle.
    /// </summary>
    /// <returns>The loading circle.</returns>
    private IEnumerator OnLoadingCircle()
    {
        yield return new WaitForSeconds(0.2f);

        isTimeCountDown = true;
        m_LoadingCircle.SetActive(false);
    }

    /// <summary>
    /// Updates the left time text.
    /// </summary>
    private void UpdateLeftTimeText()
    {
        // m_dTimeLeft is tested before it is recomputed, so the frame that crosses zero still
        // shows a formatted time and the zero branch runs on the next frame. If a reply gives
        // time_left 0, the first tick goes straight to the zero branch, and the board is requested
        // again every 30 s.
        if (m_dTimeLeft > 0)
        {
            TimeSpan ts = m_dTimeDt.Subtract(DateTime.Now);
            m_dTimeLeft = ts.TotalSeconds;
            m_TimeLeftLabel.text = BaseFunc.GetTimeCountFormat(m_dTimeDt);
        }
        else
        {
            m_TimeLeftLabel.text = "00:00:00";
            isTimeCountDown = false;
            StopAllCoroutines();
            // Counting is switched off and coroutines are cleared, so this branch runs once per
            // timeout and queues a single refresh.
            StartCoroutine(OnTimeOut30s());
        }
    }

    /// <summary>
    /// Raises the time out30s event. and re-request 30s
    /// </summary>
    /// <returns>The time out30s.</returns>
    private IEnumerator OnTimeOut30s()
    {
        yield return new WaitForSeconds(30f);
        InitContent(m_FHRankTypeType);
    }

    /// <summary>
    /// Raises the tab button event.
    /// </summary>
    /// <param name="GO">Go.</param>
    public void OnTabButton(GameObject GO)
    {
        // Switching tabs pauses counting until the next reply; pressing the tab already shown
        // does nothing and counting goes on.
        if (GO == m_TabGO[0] && m_FHRankTypeType != FHRankType.Current)
        {
            isTimeCountDown = false;
            InitContent(FHRankType.Current);
        }
        else if (GO == m_TabGO[1] && m_FHRankTypeType != FHRankType.Previous)
        {
            isTimeCountDown = false;
            InitContent(FHRankType.Previous);
        }
    }

    /// <summary>
    /// Raises the close button event.
    /// </summary>
    /// <param name="GO">Go.</param>
    private void OnCloseButton(GameObject GO)
    {
        // Closing is left to the base popup's cancel handler.
        ClickCancelButton(null);
    }

    void OnDestroy()
    {
        // Removes the handler InitContent attached, so m_System no longer calls into this
        // destroyed popup.
        m_System.ReceiveFH_LeaderBoardData -= OnGetFH_LeaderBoardData;
    }
}
