/*
 * Drives the leaderboard pop-up. It turns a chosen period tab (today, yesterday, total) and a
 * chosen ranking type (league points, total win, single win) into one State value, asks
 * LeaderBoardMessageCtrl for that ranking, and fills the grid and the player's own row when the
 * controller's data callback fires. The shared state is the pair m_iTabIndex and m_iWinTypeIndex:
 * InitState seeds it from s_DefaultState, ClickTab and ClickWin change it, and StateCheck,
 * ChangeState and StateChange turn it into a request. Each request shows a loading block, which
 * UpdataDisplay hides half a second after the response. On the today tab a coroutine counts the
 * controller's LastTime down once a second, and AppBack subtracts a duration reported by
 * AppActiveStatus.
 */
using Ark;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LeaderBoardMessageWindow : PopUpMessageBase
{
    /// <summary>
    /// Member names are sent as text. ToString gives the sort key passed to SendGetRandData, so
    /// renaming a member changes the request.
    /// </summary>
    private enum RankSort
    {
        League, TotalWin, SingleWin
    }
    /// <summary>
    /// Member names become the period string of the request, e.g. Yesterday is sent as "Yesterday".
    /// </summary>
    private enum RankTab
    {
        Daily, Yesterday, Total, Event
    }
    /// <summary>
    /// Each value other than NONE pairs a period with a ranking type. StateCheck maps the two tab
    /// indices onto these values, and StateChange maps them back onto the range, the sort key and
    /// m_iRankRange.
    /// </summary>
    public enum State
    {
        NONE, TODAY_TOTAL_WIN, TODAY_SINGLE_WIN, TODAY_LEAGUE_POINT,
        YESTERDAY_TOTAL_WIN, YESTERDAY_SINGLE_WIN, YESTERDAY_LEAGUE_POINT,
        TOTAL_TOTAL_WIN, TOTAL_SINGLE_WIN, TOTAL_LEAGUE_POINT
    }
    /// <summary>
    /// Period and sort key of the current request, both taken from enum names in StateChange.
    /// </summary>
    private string m_sRange;
    private string m_sSoryBy;
    public TabButtonManager m_WinTypeTabManager;
    public TabButtonManager m_TabManager;

    public UILabel[] m_TimeLeft;
    /// <summary>
    /// Countdown labels. They are visible only on the today tab; on the other tabs, and when no
    /// data arrives, they are hidden and set to "-".
    /// </summary>
    public UILabel[] m_TimeLeftCount;
    /// <summary>
    /// Per-language VIP limit notes, indexed as chosen in SetVIPAboveText. All of them start
    /// hidden.
    /// </summary>
    public UILabel[] m_RankingLimitLabelAry;
    public UILabel[] m_LeagueRankingLimitLabelAry;

    public RankGridView m_RankGridView;
    public LeagueGridView m_LeagueGridView;
    
    public GameObject m_NormalRankGO;
    public GameObject m_LeagueRankGO;
    public GameObject m_NoDataGO;
    
    public UIPanel m_ListPanel;

    /// <summary>
    /// Last state passed to ChangeState; StateChange reads it.
    /// </summary>
    private LeaderBoardMessageWindow.State m_State;

    public UILabel m_TotalWin;
    public UILabel m_SingleWin;
    [Header("一般排行榜 玩家自己的資料")]

    public UILabel m_YourNormalRank;
    public UILabel m_YourNormalName;
    public UILabel m_YourNormalLevel;
    public UserFBPic m_YourNormalFBPic;
    public UISprite m_YourNormalFlag;
    public UILabel m_YourNormalScore;
    public UILabel m_YourNormalReward;

    [Space(10)]
    public LeagueRankSelf m_LeagueRankSelf;

    [Space(10)]
    public GameObject m_WebRankTag;
    public LeaderBoardWebViewWindow m_WebRank;
    public Transform m_TotalRankTab;
    public Transform m_EventRankTab;

    public Transform m_ScoreRankPanel;
    public Transform m_LeagueRankPanel;

    private List<RankData> m_RankDataList;
    /// <summary>
    /// Taken from the singleton when the component is constructed, so every later call here goes to
    /// that instance.
    /// </summary>
    private LeaderBoardMessageCtrl m_Ctrl = LeaderBoardMessageCtrl.Instance;
    /// <summary>
    /// Static, so a value set before the window opens carries over between windows. InitState reads
    /// it when Start runs.
    /// </summary>
    public static LeaderBoardMessageWindow.State s_DefaultState = State.TODAY_TOTAL_WIN;

    /// <summary>
    /// Period tab: 0 today, 1 yesterday, 2 total. StateChange copies the same number into the
    /// controller's m_iRankRange.
    /// </summary>
    private int m_iTabIndex = 0;
    /// <summary>
    /// Ranking type: 0 league points, 1 total win, 2 single win. In UpdataDisplay, 0 also selects
    /// the league grid instead of the normal grid.
    /// </summary>
    private int m_iWinTypeIndex = 0;
    /// <summary>
    /// Win-type index that BackToOriWinTab returns to; the code here leaves it at 0.
    /// </summary>
    private int m_iWinTypeOriIndex = 0;
    #region Interface
    
    /// <summary>
    /// 設定開啟排行榜所要進入的元件 (預設為排行榜第一種)
    /// </summary>
    /// <param name="sState">e.g. "TOTAL_TOTAL_WIN"</param>
    public static bool SetDefaultState(string sState)
    {
        // A null or empty name fails at once and leaves s_DefaultState untouched.
        if(string.IsNullOrEmpty(sState) == true) 
            return false;
        try
        {
            // Upper-casing makes the match case-insensitive, e.g. "total_total_win" becomes
            // TOTAL_TOTAL_WIN. Enum.Parse also accepts numeric text, so "1" selects
            // TODAY_TOTAL_WIN.
            s_DefaultState = (State)System.Enum.Parse(typeof(State), sState.ToUpper());
            return true;
        }
        catch (System.Exception e)
        {
            Debug.Log("[SetDefaultState] Enum Parse Fail :" + e.ToString(), Debug.PrintLevel.all);
            // A name that matches no member throws, so the previous default stays in place.
            return false;
        }
    }

    public static bool SetDefaultState(State vState)
    {
        s_DefaultState = vState;
        return true;
    }

    #endregion

    // Use this for initialization
    void Start ()
    {
        // Order matters here. The blocking screens go up before InitLeaderBoardWindow, because
        // that call already sends the first request through StateChange.
        this.SortPanelDepth();
        
        this.ShowBlackScreenBlock(true);
        this.ShowLoadingScreenBlock(true);
        this.StartSound();
        this.InitLeaderBoardWindow();
        // The VIP limit notes stay hidden until SetVIPAboveText shows the one for the current
        // language.
        for (int i = 0; i < m_RankingLimitLabelAry.Length; ++i)
        {
            m_RankingLimitLabelAry[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < m_LeagueRankingLimitLabelAry.Length; ++i)
        {
            m_LeagueRankingLimitLabelAry[i].gameObject.SetActive(false);
        }
        
        this.ShowUIRoot(true);
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.ENTER_THE_RANKING_SCREEN);
        EfficacyControler.SetLobbyBarPanelStatic(true);
        SetTotalRankTab();
        // Removed only in OnDestroy, unlike UpdataDisplay, which is tied to enable and disable.
        LeaderBoardMessageCtrl.s_GetRandDataCallback += SetVIPAboveText;
    }

    void OnDestroy()
    {
        LeaderBoardMessageCtrl.s_GetRandDataCallback -= SetVIPAboveText;

    }
    /// <summary>
    /// Runs on every ranking response. ID and VN share slot 0, and every other language uses its
    /// enum integer as the index, so both label arrays must be long enough for that value. The
    /// label's current text serves as the format string, and the VIP name fills {0}. Visibility
    /// follows m_isShowRankingLimit. The league note uses the league's prize VIP limit instead of
    /// the controller's m_iVip_Limit.
    /// </summary>
    private void SetVIPAboveText(string sArkType, global::Ark.ArkClient.ResultStatus status, global::JSON cmdData, string sSN, global::Ark.ArkConnModule www, global::JSON extraLocalData)
    {
        int iValue = 0;
        if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.ID || LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.VN)
        {
            iValue = 0;
        }
        else
        {
            iValue = (int)LanguageCtrl.Instance._LanguageType;
        }
        m_RankingLimitLabelAry[iValue].gameObject.SetActive(ArgsCtrl.Instance.m_isShowRankingLimit);
        m_LeagueRankingLimitLabelAry[iValue].gameObject.SetActive(ArgsCtrl.Instance.m_isShowRankingLimit);
        MultLang.SetLabel(m_RankingLimitLabelAry[iValue], string.Format(m_RankingLimitLabelAry[iValue].text, MultLang.GetText(VIPInfoMono.GetVipLabel(m_Ctrl.m_iVip_Limit))));
        MultLang.SetLabel(m_LeagueRankingLimitLabelAry[iValue], string.Format(m_LeagueRankingLimitLabelAry[iValue].text, MultLang.GetText(VIPInfoMono.GetVipLabel(League.LGCtrl.s_monoRef.MasterGetPrizeVIPLimit))));
    }

    private void SetTotalRankTab()
    {
        bool isEnable = ArgsCtrl.Instance.m_isTotalRankTabShow;
        // Only hiding is handled. When the flag is false, the total tab is hidden and the event
        // tab moves to local x 12; when it is true, the layout is left as built.
        if (isEnable == false)
        {
            m_TotalRankTab.gameObject.SetActive(isEnable);
            m_EventRankTab.localPosition = new Vector3(12, 0);
        }
    }

    void OnEnable()
    {
        // Subscribed on enable and removed on disable, so a hidden window gets no ranking data.
        // OnDisable also clears the controller's data.
        LeaderBoardMessageCtrl.s_GetRandDataCallback += this.UpdataDisplay;
        AppActiveStatus.s_DurationCallback += AppBack;
    }

    void OnDisable()
    {
        // Undoes the static lobby bar panel setting made in Start.
        EfficacyControler.SetLobbyBarPanelStatic(false);
        LeaderBoardMessageCtrl.s_GetRandDataCallback -= this.UpdataDisplay;
        AppActiveStatus.s_DurationCallback -= AppBack;
        LeaderBoardMessageCtrl.Instance.CleanData();
    }

    void InitLeaderBoardWindow()
    {
        // Both tab managers are reset before InitState picks the indices; StateCheck then sends
        // the matching request.
        this.m_WinTypeTabManager.Reset();
        this.m_TabManager.Reset();
        this.InitState();
        this.StateCheck();
    }

    void InitState()
    {
        //預設選中
        this.m_NormalRankGO.SetActive(false);
        this.m_LeagueRankGO.SetActive(false);
        this.m_NoDataGO.SetActive(false);
        // NONE has no case here. It falls through with whatever indices are already
        // set, 0/0 on first open, which means today's league ranking.
        switch (s_DefaultState)
        {
            // Each case sets tab and win type, e.g. TODAY_LEAGUE_POINT gives tab 0 and win type 0.
            case State.TODAY_LEAGUE_POINT:
                this.m_iTabIndex = 0;
                this.m_iWinTypeIndex = 0;
                break;
            // The class default, today's total win, gives tab 0 and win type 1.
            case State.TODAY_TOTAL_WIN:
                this.m_iTabIndex = 0;
                this.m_iWinTypeIndex = 1;
                break;
            case State.TODAY_SINGLE_WIN:
                this.m_iTabIndex = 0;
                this.m_iWinTypeIndex = 2;
                break;
            case State.YESTERDAY_LEAGUE_POINT:
                this.m_iTabIndex = 1;
                this.m_iWinTypeIndex = 0;
                break;
            case State.YESTERDAY_TOTAL_WIN:
                this.m_iTabIndex = 1;
                this.m_iWinTypeIndex = 1;
                break;
            case State.YESTERDAY_SINGLE_WIN:
                this.m_iTabIndex = 1;
                this.m_iWinTypeIndex = 2;
                break;
            case State.TOTAL_LEAGUE_POINT:
                this.m_iTabIndex = 2;
                this.m_iWinTypeIndex = 0;
                break;
            case State.TOTAL_TOTAL_WIN:
                this.m_iTabIndex = 2;
                this.m_iWinTypeIndex = 1;
                break;
            case State.TOTAL_SINGLE_WIN:
                this.m_iTabIndex = 2;
                this.m_iWinTypeIndex = 2;
                break;
        }
        // Moves the tab visuals to the chosen indices. StateCheck, run next by
        // InitLeaderBoardWindow, reads the same indices.
        this.m_TabManager.GoIndex(this.m_iTabIndex);
        this.m_WinTypeTabManager.GoIndex(this.m_iWinTypeIndex, false);
    }

    /// <summary>
    /// Reverses InitState. The tab index picks the period and the win-type index picks the ranking
    /// type, e.g. tab 1 with win type 2 gives YESTERDAY_SINGLE_WIN. If either index is outside 0 to
    /// 2, nothing matches, and no state change or request happens.
    /// </summary>
    void StateCheck()
    {
        switch (this.m_iTabIndex)
        {
            case 0:
                if (this.m_iWinTypeIndex == 1)
                {
                    this.ChangeState(State.TODAY_TOTAL_WIN);
                }
                else if (this.m_iWinTypeIndex == 2)
                {
                    this.ChangeState(State.TODAY_SINGLE_WIN);
                }
                else if (this.m_iWinTypeIndex == 0)
                {
                    this.ChangeState(State.TODAY_LEAGUE_POINT);
                }

                break;
            case 1:
                if (this.m_iWinTypeIndex == 1)
                {
                    this.ChangeState(State.YESTERDAY_TOTAL_WIN);
                }
                else if (this.m_iWinTypeIndex == 2)
                {
                    this.ChangeState(State.YESTERDAY_SINGLE_WIN);
                }
                else if (this.m_iWinTypeIndex == 0)
                {
                    this.ChangeState(State.YESTERDAY_LEAGUE_POINT);
                }

                break;
            case 2:
                if (this.m_iWinTypeIndex == 1)
                {
                    this.ChangeState(State.TOTAL_TOTAL_WIN);
                }
                else if (this.m_iWinTypeIndex == 2)
                {
                    this.ChangeState(State.TOTAL_SINGLE_WIN);
                }
                else if (this.m_iWinTypeIndex == 0)
                {
                    this.ChangeState(State.TOTAL_LEAGUE_POINT);
                }

                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Each ranking request goes through here, so m_State names the ranking that was last
    /// requested.
    /// </summary>
    void ChangeState(State _state)
    {
        this.m_State = _state;
        this.StateChange();
    }

    void StateChange()
    {
        // Each case sets five things: the controller's m_iRankRange to the tab index, the period
        // and sort strings, the content root to show, which win label the normal grid enables, and
        // the countdown's visibility. Only the today cases show the countdown. For example,
        // YESTERDAY_TOTAL_WIN sends "Yesterday" and "TotalWin", shows the normal grid with the
        // total win label, and hides the countdown with its text set to "-".
        switch (this.m_State)
        {
            case State.TODAY_SINGLE_WIN:
                LeaderBoardMessageCtrl.Instance.m_iRankRange = 0;
                this.m_sRange = RankTab.Daily.ToString();
                this.m_sSoryBy = RankSort.SingleWin.ToString();
                this.m_NormalRankGO.SetActive(true);
                this.m_TotalWin.enabled = false;
                this.m_SingleWin.enabled = true;
                foreach (var item in this.m_TimeLeftCount)
                {
                    item.gameObject.SetActive( true);
                }
                foreach (var item in this.m_TimeLeft)
                {
                    item.gameObject.SetActive(true);
                }
                break;
            case State.TODAY_TOTAL_WIN:
                LeaderBoardMessageCtrl.Instance.m_iRankRange = 0;
                this.m_sRange = RankTab.Daily.ToString();
                this.m_sSoryBy = RankSort.TotalWin.ToString();

                this.m_NormalRankGO.SetActive(true);
                this.m_TotalWin.enabled = true;
                this.m_SingleWin.enabled = false;
                foreach (var item in this.m_TimeLeftCount)
                {
                    item.gameObject.SetActive( true);
                }
                foreach (var item in this.m_TimeLeft)
                {
                    item.gameObject.SetActive(true);
                }
                break;
            // League states leave the total and single win labels as they are, since those belong
            // to the normal grid.
            case State.TODAY_LEAGUE_POINT:
                LeaderBoardMessageCtrl.Instance.m_iRankRange = 0;
                this.m_sRange = RankTab.Daily.ToString();
                this.m_sSoryBy = RankSort.League.ToString();

                this.m_LeagueRankGO.SetActive(true);
                foreach (var item in this.m_TimeLeftCount)
                {
                    item.gameObject.SetActive(true);
                }
                foreach (var item in this.m_TimeLeft)
                {
                    item.gameObject.SetActive(true);
                }
                break;
            case State.YESTERDAY_SINGLE_WIN:
                LeaderBoardMessageCtrl.Instance.m_iRankRange = 1;
                this.m_sRange = RankTab.Yesterday.ToString();
                this.m_sSoryBy = RankSort.SingleWin.ToString();

                this.m_NormalRankGO.SetActive(true);
                this.m_TotalWin.enabled = false;
                this.m_SingleWin.enabled = true;
                foreach (var item in this.m_TimeLeftCount)
                {
                    item.gameObject.SetActive(false);
                    item.text = "-";
                }
                foreach (var item in this.m_TimeLeft)
                {
                    item.gameObject.SetActive(false);
                }
                break;
            case State.YESTERDAY_TOTAL_WIN:
                LeaderBoardMessageCtrl.Instance.m_iRankRange = 1;
                this.m_sRange = RankTab.Yesterday.ToString();
                this.m_sSoryBy = RankSort.TotalWin.ToString();
                this.m_NormalRankGO.SetActive(true);
                this.m_TotalWin.enabled = true;
                this.m_SingleWin.enabled = false;
                foreach (var item in this.m_TimeLeftCount)
                {
                    item.gameObject.SetActive(false);
                    item.text = "-";
                }
                foreach (var item in this.m_TimeLeft)
                {
                    item.gameObject.SetActive(false);
                }
                break;
            case State.YESTERDAY_LEAGUE_POINT:
                LeaderBoardMessageCtrl.Instance.m_iRankRange = 1;
                this.m_sRange = RankTab.Yesterday.ToString();
                this.m_sSoryBy = RankSort.League.ToString();

                this.m_LeagueRankGO.SetActive(true);
                foreach (var item in this.m_TimeLeftCount)
                {
                    item.gameObject.SetActive(false);
                    item.text = "-";
                }
                foreach (var item in this.m_TimeLeft)
                {
                    item.gameObject.SetActive(false);
                }
                break;
            case State.TOTAL_SINGLE_WIN:
                LeaderBoardMessageCtrl.Instance.m_iRankRange = 2;
                this.m_sRange = RankTab.Total.ToString();
                this.m_sSoryBy = RankSort.SingleWin.ToString();

                this.m_NormalRankGO.SetActive(true);
                this.m_TotalWin.enabled = false;
                this.m_SingleWin.enabled = true;
                foreach (var item in this.m_TimeLeftCount)
                {
                    item.gameObject.SetActive(false);
                    item.text = "-";
                }
                foreach (var item in this.m_TimeLeft)
                {
                    item.gameObject.SetActive(false);
                }
                break;
            case State.TOTAL_TOTAL_WIN:
                LeaderBoardMessageCtrl.Instance.m_iRankRange = 2;
                this.m_sRange = RankTab.Total.ToString();
                this.m_sSoryBy = RankSort.TotalWin.ToString();
                this.m_NormalRankGO.SetActive(true);
                this.m_TotalWin.enabled = true;
                this.m_SingleWin.enabled = false;
                foreach (var item in this.m_TimeLeftCount)
                {
                    item.gameObject.SetActive(false);
                    item.text = "-";
                }
                foreach (var item in this.m_TimeLeft)
                {
                    item.gameObject.SetActive(false);
                }
                break;
            case State.TOTAL_LEAGUE_POINT:
                LeaderBoardMessageCtrl.Instance.m_iRankRange = 2;
                this.m_sRange = RankTab.Total.ToString();
                this.m_sSoryBy = RankSort.League.ToString();
                this.m_LeagueRankGO.SetActive(true);
                foreach (var item in this.m_TimeLeftCount)
                {
                    item.gameObject.SetActive(false); 
                    item.text = "-";
                }
                foreach (var item in this.m_TimeLeft)
                {
                    item.gameObject.SetActive(false); 
                }
                break;
        }
        // The request goes out after the switch, using whatever range and sort strings are stored
        // at this point.
        m_Ctrl.SendGetRandData(this.m_sRange, this.m_sSoryBy);
        // The list panel's clip offset and position are reset to fixed values before the new list
        // arrives.
        this.m_ListPanel.clipOffset = new Vector2(0f, 328f);
        this.m_ListPanel.gameObject.transform.localPosition = new Vector3(0f, -314f, 0f);
        // The block stays up until a response reaches UpdataDisplay, which schedules
        // OffLoadingCircleDelay.
        ShowLoadingScreenBlock(true);
    }

    /// <summary>
    /// Called with the period tab index. Tabs 0, 1 and 2 set the period, reset the ranking type to
    /// 0 (league points), set the countdown visibility and close any open web view. Index 3 opens
    /// the web ranking only when a URL is configured, and it leaves both indices unchanged. The
    /// win-type tabs then move to match, and StateCheck sends the request for the current indices,
    /// so index 3 re-requests the ranking already shown.
    /// </summary>
    public void ClickTab(int _iSelectIndex)
    {
        this.m_NormalRankGO.SetActive(false);
        this.m_LeagueRankGO.SetActive(false);
        this.m_NoDataGO.SetActive(false);
        switch (_iSelectIndex)
        {
            case 0:
                LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.TAP_ON_RANKING_TODAY_BUTTON);
                this.m_iTabIndex = 0;
                this.m_iWinTypeIndex = 0;
                foreach (var item in this.m_TimeLeftCount)
                {
                    item.gameObject.SetActive(true);
                }
                foreach (var item in this.m_TimeLeft)
                {
                    item.gameObject.SetActive(true);
                }
                CloseRankWebView();
                break;
            case 1:
                LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.TAP_ON_RANKING_YESTERDAY_BUTTON);
                this.m_iTabIndex = 1;
                this.m_iWinTypeIndex = 0;
                foreach (var item in this.m_TimeLeftCount)
                {
                    item.gameObject.SetActive( false);
                    item.text = "-";
                }
                foreach (var item in this.m_TimeLeft)
                {
                    item.gameObject.SetActive( false);
                }
                CloseRankWebView();
                break;
            case 2:
                LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.TAP_ON_RANKING_GENERAL_RANKING_BUTTON);
                this.m_iTabIndex = 2;
                this.m_iWinTypeIndex = 0;
                foreach (var item in this.m_TimeLeftCount)
                {
                    item.gameObject.SetActive(false);
                    item.text = "-";
                }
                foreach (var item in this.m_TimeLeft)
                {
                    item.gameObject.SetActive(false);
                }
                CloseRankWebView();
                break;
            case 3:
                string sUrl = ArgsCtrl.Instance.m_sWebRankUrl;
                if (string.IsNullOrEmpty(sUrl) == false)
                {
                    Debug.LogWarning("Web Rank URL = " + sUrl);
                    Debug.LogError("m_WebRank.OpenRankWebView " + sUrl);
                    m_WebRank.OpenRankWebView(sUrl);
                    this.m_WinTypeTabManager.GoIndex(this.m_iWinTypeIndex, false);
                }
                break;
        }
        this.m_WinTypeTabManager.GoIndex(this.m_iWinTypeIndex, false);
        this.StateCheck();
    }

    private void BackToOriWinTab()
    {
        this.m_WinTypeTabManager.GoIndex(this.m_iWinTypeOriIndex);
    }


    private void CloseRankWebView()
    {
        m_WebRank.CloseWebview();
    }

    /// <summary>
    /// An index outside 0 to 2 keeps the current ranking type, and StateCheck re-requests it. Index
    /// 0 logs no event.
    /// </summary>
    public void ClickWin(int _iSelectIndex)
    {
        this.m_NormalRankGO.SetActive(false);
        this.m_LeagueRankGO.SetActive(false);
        this.m_NoDataGO.SetActive(false);
        switch (_iSelectIndex)
        {
            case 0:
                this.m_iWinTypeIndex = 0;
                break;
            case 1:
                this.m_iWinTypeIndex = 1;
                LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.TAP_ON_RANKING_TOTAL_WIN_BUTTON);
                break;
            case 2:
                this.m_iWinTypeIndex = 2;
                LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.TAP_ON_RANKING_SINGLE_WIN_BUTTON);
                break;
        }
  
        this.StateCheck();
       
    }

    /// <summary>
    /// A rank of 0 or below, or an award of 0, shows " - ". Award and score use the N0 format, e.g.
    /// 1234567 becomes "1,234,567" under an English culture. The picture is set only for non-guest
    /// accounts, so a guest keeps whatever picture was shown before.
    /// </summary>
    void InitMyNormalRank(RankData _Data)
    {
        this.m_YourNormalRank.text = (_Data.m_iRank <= 0) ? " - " : _Data.m_iRank.ToString();
        this.m_YourNormalFlag.spriteName = FlagCtrl.Instance.GetFlagFileNameBykey(_Data.m_sCountryKey);
        // An empty m_sName falls back to the local user's name; otherwise the data's sName member
        // is shown.
        this.m_YourNormalName.text = (_Data.m_sName == string.Empty) ? UserData.Instance.sName : _Data.sName;
        if(_Data.m_ThirdPartyType != ThirdPartyType.GUEST)
            this.m_YourNormalFBPic.SetUserPic(_Data.m_sThirdPartyID, _Data.m_ThirdPartyType, _Data.m_sThirdPartyPicUrl, true);
        this.m_YourNormalReward.text = (_Data.m_dAward == 0) ? " - " : _Data.m_dAward.ToString("N0");
        this.m_YourNormalLevel.text = _Data.m_iLevel.ToString();
        this.m_YourNormalScore.text = _Data.m_dScore.ToString("N0");
    }

    /// <summary>
    /// Only the today tab shows a countdown. The text comes from m_Ctrl.LastTime through
    /// BaseFunc.getTimeString. While the value is above 0, the coroutine is stopped and restarted
    /// by name, so only one tick chain runs at a time.
    /// </summary>
    void InitTimeCountUI(long _Time)
    {
        if (this.m_iTabIndex == 0)
        {
            
            foreach (var item in m_TimeLeftCount)
            {
                item.text = BaseFunc.getTimeString((float)m_Ctrl.LastTime);
            }
            if (m_Ctrl.LastTime > 0)
            {
                StopCoroutine("CountLastTime");
                StartCoroutine("CountLastTime");
            }
        }
    }

    /// <summary>
    /// One tick: it waits a second, decrements LastTime and calls InitTimeCountUI, which starts the
    /// next tick while time remains. For example, starting from 3 the labels show 2, then 1, then
    /// 0, and the chain ends. Leaving the today tab also ends the chain, because InitTimeCountUI
    /// then starts no new tick.
    /// </summary>
    IEnumerator CountLastTime()
    {
        yield return new WaitForSeconds(1f);
        m_Ctrl.LastTime--;
        InitTimeCountUI(m_Ctrl.LastTime);
    }

    void SetEventTag(bool _isEnable)
    {
        m_WebRankTag.SetActive(_isEnable);
    }

    /// <summary>
    /// Handles every ranking response. When data is present, win type 0 fills the league grid and
    /// the league self row, while types 1 and 2 fill the normal grid (which also receives the type
    /// index) and the player's own row. When no data is present, the countdown is hidden, and the
    /// content root of the current type is swapped for the no-data object. Both paths hide the
    /// loading block after 0.5 seconds.
    /// </summary>
    public void UpdataDisplay(string sArkType, global::Ark.ArkClient.ResultStatus status, global::JSON cmdData, string sSN, global::Ark.ArkConnModule www, global::JSON extraLocalData)
    {
        if (!m_Ctrl.m_isNonGameData)
        {
            m_NoDataGO.SetActive(false);
            // The web ranking tag follows the controller's flag on each response.
            SetEventTag(m_Ctrl.IsWebRandActive);
            if (this.m_iWinTypeIndex == 0)
            {
                m_LeagueGridView.InitRankList(m_Ctrl.LeagueRandDataList);
                m_LeagueRankSelf.SetData(m_Ctrl.MyLeagueRankData);
            }
            else
            {
                m_RankGridView.InitRankList(m_Ctrl.RandDataList, this.m_iWinTypeIndex);
                InitMyNormalRank(m_Ctrl.MyRankData);
            }
            InitTimeCountUI(m_Ctrl.LastTime);
            Invoke("OffLoadingCircleDelay", 0.5f);
        }
        else
        {
            Invoke("OffLoadingCircleDelay", 0.5f);
            foreach (var item in this.m_TimeLeft)
            {
                item.gameObject.SetActive(false);
            }
            foreach (UILabel item in this.m_TimeLeftCount)
            {
                item.gameObject.SetActive(false);
                item.text = "-";
            }
            if (m_iWinTypeIndex == 0)
            {
                m_LeagueRankGO.SetActive(false);
                m_NoDataGO.SetActive(true);
            }
            else
            {
                m_NormalRankGO.SetActive(false);
                m_NoDataGO.SetActive(true);
            }
        }
    }
    /// <summary>1.92已處理過排行榜子元件回到預設功能,此為原本的</summary>
    public void SetLeaderBoardToDefault() 
    {
        this.m_iTabIndex = 0;
        LeaderBoardMessageCtrl.Instance.m_iRankRange = 0;
        this.m_iWinTypeIndex = 0;
        // Both tab managers move to 0, and StateCheck then requests today's league ranking.
        this.m_WinTypeTabManager.GoIndex(0, true);
        this.m_TabManager.GoIndex(0, true);
        this.StateCheck();
    }
    void OffLoadingCircleDelay()
    {
        // CancelInvoke drops any other pending calls, so several quick responses hide the block
        // only once.
        CancelInvoke("OffLoadingCircleDelay");
        ShowLoadingScreenBlock(false);
    }

    /// <summary>
    /// Subtracts the reported duration from the countdown with the fraction dropped, e.g. 12.7
    /// removes 12.
    /// </summary>
    public void AppBack(float _fDeltaTime)
    {
        m_Ctrl.LastTime -= (int)_fDeltaTime;
    }
}
