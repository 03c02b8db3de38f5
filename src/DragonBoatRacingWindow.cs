/*
 * Popup that runs the live group-race screen. In Start it requests competition data from
 * DragonBoatCtrl and receives each reply in Root, through the subscription made in Awake. Root
 * parses the reply into per-group GroupInfo entries, then pushes river progress, scores, pictures,
 * the player's score, the team symbol and team coin to DragonBoatsMonoCtrl and the widgets, and
 * re-arms the end-time countdown. The countdown drives the phases: fierce-competition music at
 * m_dFierceCompetitionCDTime, the result phase at RESAULT_SHOW_TIME (after which replies are
 * ignored), and StopUpdate at zero.
 */
using UnityEngine;
using DragonBoatRacing;

public class DragonBoatRacingWindow : PopUpMessageBase
{
    public delegate void CloseLobbyBGM(bool _bIsOn);
    /// <summary>
    /// Raised with true when this window starts race music and with false when the window is
    /// destroyed.
    /// </summary>
    public static CloseLobbyBGM OnCloseLobbyBGM;

    public UILabel m_TeamAcculatedRewardLabel;
    public CountDownTimer m_EndTimeCountDown;

    public DragonBoatsMonoCtrl m_DragonBoatCtrl;
    public NumberAnimationCurve m_MyScoreAnimation;
    public NumberAnimationCurve m_TeamAcculatedRewardAnimation;
    public NGUISpriteChange m_GroupSymbol;
    public UIWidgetGrid m_UIWidgetGrid;
    public AudioCtrlManager m_AudioManager;


    private enum RacingType
    {
        RACING,
        RESAULT,
    }

    private RacingType m_RacingType;

    /// <summary>
    /// Seconds before the end at which the result phase begins; a positive end time is raised to at
    /// least this value before the countdown is set.
    /// </summary>
    private float FIRST_TIME_INIT_MOVING_DURATION_TIME = 2f;
    private float RESAULT_SHOW_TIME = 10f;
    /// <summary>
    /// Countdown point at which the fierce phase begins: one hour, or 3600 seconds.
    /// </summary>
    public double m_dFierceCompetitionCDTime = 1 * 60 * 60;

    private GroupInfo[] m_GroupInfoAry;

    private Coroutine m_CouuntEndTime;

    // Data
    private string m_sEventID = string.Empty;
    private int m_iMyGroup = -1;
    private float m_fMovingOriginValue = -1;
    private float m_fEventTotalTime = -1;
    private float m_fEndTime = -1;
    /// <summary>
    /// Defaults to 30 and is replaced only when a reply contains "sent_time_gap".
    /// </summary>
    private float m_fSendTimeGap = 30f;
    private double m_dMyScore = -1;
    private double m_dTeamAccmulatedCoin = -1;


    private bool m_isFirstInit = true;
    private bool m_isUpdateUI = true;

    private DragonBoatCtrl m_Ctrl;

    void Awake()
    {
        SortPanelDepth();
        ShowBlackScreenBlock(true);
        ShowLoadingScreenBlock(true);

        m_Ctrl = DragonBoatCtrl._Instance;
        Register();
    }

    /// <summary>
    /// The subscription is removed first so the singleton stops calling Root on this window once it
    /// is destroyed.
    /// </summary>
    void OnDestroy()
    {
        Unregister();
        m_Ctrl = null;

        if (null != OnCloseLobbyBGM)
        {
            OnCloseLobbyBGM(false);
        }
        m_AudioManager.PlayMusic(0, false, true);
    }

    // Use this for initialization
    void Start()
    {
        // The subscription was made in Awake, so the reply to this request reaches Root.
        m_RacingType = RacingType.RACING;
        m_Ctrl.SendGetDragonBoatData();
        isFirstRoot = true;
    }

    private Coroutine m_SendGetData;

    /// <summary>
    /// Music phase: 0 means nothing started, 1 means the regular track (index 0) is playing, and 2
    /// means the fierce track (index 1) is playing. Each step happens once.
    /// </summary>
    private int m_PlayingBGMusicState = 0;

    private bool isFirstRoot = true;

    private double eventEndTime;
    private JSON[] groupInfo;
    private double accumulatedCoin;

    /// <summary>
    /// Simulates progress. The first call passes the real data to Root and caches its end time,
    /// groups and coin. Each later call shortens the end time by 5 (not below 0), multiplies each
    /// group score by a random 1.05 to 1.75 (so 100 becomes 105 to 175) and the coin by 1.5, then
    /// feeds the edited data to Root.
    /// </summary>
    public void RootTesting(JSON _JsData)
    {
        if (isFirstRoot)
        {
            Root(_JsData);
            isFirstRoot = false;

            eventEndTime = _JsData.ToDouble("event_end_time");
            groupInfo = _JsData.ToArray<JSON>("group_info");
            accumulatedCoin = _JsData.ToDouble("accumulated_coin");
        }
        else
        {
            eventEndTime -= 5;
            _JsData["event_end_time"] = (double)Mathf.Max(0f, (float)eventEndTime);

            for (int i = 0; i < groupInfo.Length; i++)
            {
                double score = groupInfo[i].ToDouble("score");
                score *= Random.Range(1.05f, 1.75f);
                groupInfo[i]["score"] = score;
            }

            _JsData["group_info"] = groupInfo;

            accumulatedCoin *= 1.5;
            _JsData["accumulated_coin"] = accumulatedCoin;
            Root(_JsData);
        }

    }

    private void Register()
    {
        m_Ctrl.OnGetDragonBoatData += Root;
    }

    private void Unregister()
    {
        m_Ctrl.OnGetDragonBoatData -= Root;
    }

    public void Root(object _Value)
    {
        // Once the result phase has started, further replies are ignored so the final layout stays
        // fixed.
        if(m_RacingType == RacingType.RESAULT)
        {
            return;
        }

        ShowLoadingScreenBlock(false);

        // The loading block is hidden and the first music starts even when parsing then fails.
        if (0 == m_PlayingBGMusicState)
        {
            if (null != OnCloseLobbyBGM)
            {
                OnCloseLobbyBGM(true);
            }
            m_AudioManager.PlayMusic(0, true, true);
            m_PlayingBGMusicState = 1;
        }
      
        JSON DataJS = _Value as JSON;

        bool isSucceed = ParserData(DataJS);

        if (false == isSucceed)
        {
            return;
        }

        // Only the first successful reply passes true, because m_isFirstInit is cleared right
        // after.
        SetUI(m_isFirstInit);
        StartCountEndTime(m_isFirstInit);
        m_isFirstInit = false;
    }

    /// <summary>
    /// Returns false for null data, an event_id different from the one already accepted, no group
    /// entries, or any exception.
    /// </summary>
    private bool ParserData(JSON _DataJS)
    {
        if(null == _DataJS)
        {
            return false;
        }

        try
        {

            // Set My Data
            string SessionvalueToCheck = _DataJS.ToString("event_id");
            if (true == CheckSession(SessionvalueToCheck))
            {
                m_sEventID = SessionvalueToCheck;
            }
            else
            {
                return false;
            }

            m_iMyGroup = _DataJS.ToInt("my_group");
            m_dMyScore = _DataJS.ToDouble("my_score");
            m_fEventTotalTime = _DataJS.ToInt("event_total_time");
            m_fEndTime = _DataJS.ToFloat("event_end_time");

            if(_DataJS.fields.ContainsKey("sent_time_gap"))
            {
                m_fSendTimeGap = _DataJS.ToFloat("sent_time_gap");
            }

            m_dTeamAccmulatedCoin = _DataJS.ToDouble("accumulated_coin");

            // Set All Group Array
            JSON[] groupInfoAry = _DataJS.ToArray<JSON>("group_info");
            if (null != groupInfoAry && groupInfoAry.Length > 0)
            {
                // Entries are stored by their "group" value rather than their order in the reply,
                // so slot i holds group i. A group number outside 0..count-1 throws and is caught
                // below.
                m_GroupInfoAry = new GroupInfo[groupInfoAry.Length];
                for (int i = 0; i < m_GroupInfoAry.Length; i++)
                {
                    int group = groupInfoAry[i].ToInt("group");
                    if (null == m_GroupInfoAry[group])
                    {
                        m_GroupInfoAry[group] = new GroupInfo();
                    }

                    m_GroupInfoAry[group].m_dScore = groupInfoAry[i].ToDouble("score");
                    m_GroupInfoAry[group].m_sUserID = groupInfoAry[i].ToString("user_id");

                    JSON thirdPartyInfoJS = groupInfoAry[i].ToJSON("leader_third_party_info");

                    // Without "leader_third_party_info", the ID, URL and type keep their defaults.
                    // Only twitter and wechat read "pic_url", and any unknown type is treated as
                    // guest.
                    if (thirdPartyInfoJS != null)
                    {
                        // Set ThirdPart for type
                        m_GroupInfoAry[group].m_sThirdPartyID = thirdPartyInfoJS.ToString("id");

                        string typeString = thirdPartyInfoJS.ToString("type");
                        if (typeString == "facebook")
                        {
                            m_GroupInfoAry[group].m_ThirdPartyType = ThirdPartyType.FACEBOOK;
                        }
                        else if (typeString == "twitter")
                        {
                            m_GroupInfoAry[group].m_ThirdPartyType = ThirdPartyType.TWITTER;
                            m_GroupInfoAry[group].m_sThirdPartyPicUrl = thirdPartyInfoJS.ToString("pic_url");
                        }
                        else if (typeString == "wechat")
                        {
                            m_GroupInfoAry[group].m_ThirdPartyType = ThirdPartyType.WECHAT;
                            m_GroupInfoAry[group].m_sThirdPartyPicUrl = thirdPartyInfoJS.ToString("pic_url");
                        }
                        else if (typeString == "guest")
                        {
                            m_GroupInfoAry[group].m_ThirdPartyType = ThirdPartyType.GUEST;
                        }
                        else if (typeString == "dalverex")
                        {
                            m_GroupInfoAry[group].m_ThirdPartyType = ThirdPartyType.DALVEREX;
                        }
                        else
                        {
                            m_GroupInfoAry[group].m_ThirdPartyType = ThirdPartyType.GUEST;
                        }
                    }
                }
            }
            else
            {
                return false;
            }

            return true;
        }
        catch(System.Exception e)
        {
            Debug.LogError(e);
            return false;
        }
    }

    private class GroupInfo
    {
        public int m_iRank = -1;
        public string m_sThirdPartyID = string.Empty;
        public string m_sThirdPartyPicUrl = string.Empty;
        public ThirdPartyType m_ThirdPartyType;
        public double m_dScore = -1;
        public string m_sUserID = string.Empty;
    }

    /// <summary>
    /// The first non-empty event_id is accepted and then kept, so later replies from another event
    /// are rejected. While the stored id is empty, any value is accepted.
    /// </summary>
    private bool CheckSession(string _sValue)
    {
        if (string.IsNullOrEmpty(m_sEventID))
        {
            return true;
        }

        if (m_sEventID == _sValue)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Rejects data whose group count differs from the boat count. The river band is set before the
    /// scores because DragonBoatsMonoCtrl places boats against the current band.
    /// </summary>
    private bool SetUI(bool _isFirstInit)
    {

        if (null != m_GroupInfoAry && m_GroupInfoAry.Length != m_DragonBoatCtrl.GetGameObjectCount)
        {
            Debug.LogError("Data count != GameObject count !!");
            return false;
        }


        // A non-positive end time leaves the band where it was.
        if (m_fEndTime > 0)
        {
            SetRiverArea(GetEventRunPercentage(m_fEndTime));
        }

        SetMyScore(m_dMyScore);
        SetGroupSymbol(m_iMyGroup);
        SetTeamAcculatedReward(m_dTeamAccmulatedCoin);


        double[] scoreAry = new double[m_GroupInfoAry.Length];
        for (int i = 0; i < m_GroupInfoAry.Length; i++)
        {
            scoreAry[i] = m_GroupInfoAry[i].m_dScore;
        }
        m_DragonBoatCtrl.SetScoreAndRun(scoreAry);

        UserFBPic.ThirdPartyPicInfo[] thirdPartyPicInfo = new UserFBPic.ThirdPartyPicInfo[m_GroupInfoAry.Length];
        string[] userIDs = new string[m_GroupInfoAry.Length];
        for (int i = 0; i < m_GroupInfoAry.Length; i++)
        {
            thirdPartyPicInfo[i] = new UserFBPic.ThirdPartyPicInfo(m_GroupInfoAry[i].m_sThirdPartyID, m_GroupInfoAry[i].m_sThirdPartyPicUrl, m_GroupInfoAry[i].m_ThirdPartyType);
            userIDs[i] = m_GroupInfoAry[i].m_sUserID;
        }
        m_DragonBoatCtrl.SetPlayerPic(userIDs, thirdPartyPicInfo);

        return true;
    }

    /// <summary>
    /// Countdown-finished callback set in StartCountEndTime: it disables this component, turns the
    /// timer label red and stops every boat.
    /// </summary>
    private void StopUpdate()
    {
        m_isUpdateUI = false;
        this.enabled = false;

        m_EndTimeCountDown.m_TimerLabel.color = Color.red;
        m_DragonBoatCtrl.StopUpdate();
    }
   
    private void SetRiverArea(float _fEventRunPercentage)
    {
        m_DragonBoatCtrl.SetRiverArea(_fEventRunPercentage);
    }
    
    /// <summary>
    /// Fraction of the event already run; for example, 1800 seconds left of 7200 gives 1 - 0.25 =
    /// 0.75.
    /// </summary>
    private float GetEventRunPercentage(float _fEndTime)
    {
        float Percentage = 1f - (_fEndTime / m_fEventTotalTime);
        return Percentage;
    }

    /// <summary>
    /// Reads the displayed score text of the boat at index 1.
    /// </summary>
    private string GetMyTeamScore
    {
        get
        {
            return m_DragonBoatCtrl.m_DragonBoats[1].m_dScoreLabel.text;
        }
    }

    /// <summary>
    /// Runs on every accepted reply and re-arms the countdown with the new end time. An end time of
    /// 10 or less is raised to 10 so the result phase still gets its full showing. Within the last
    /// hour the fierce phase starts at once; otherwise it is registered on the countdown at 3600.
    /// </summary>
    private void StartCountEndTime(bool _isFirstInit)
    {
        if (m_fEndTime <= 0)
        {
            return;
        }

        if (m_fEndTime <= RESAULT_SHOW_TIME)
        {
            m_fEndTime = RESAULT_SHOW_TIME;
        }

        if (m_fEndTime <= m_dFierceCompetitionCDTime)
        {
            StartToFierceCompetition();
        }
        else
        {
            m_EndTimeCountDown.SetTriggerEventCallback(m_dFierceCompetitionCDTime, StartToFierceCompetition);
        }

        m_EndTimeCountDown.SetCountDownTime(m_fEndTime, StopUpdate);
        m_EndTimeCountDown.StartCounting();
    }

    /// <summary>
    /// Switches to the fierce track only once, then registers the result phase on the countdown at
    /// RESAULT_SHOW_TIME.
    /// </summary>
    private void StartToFierceCompetition()
    {
        if (m_PlayingBGMusicState <= 1)
        {
            if (null != OnCloseLobbyBGM)
            {
                OnCloseLobbyBGM(true);
            }
            m_AudioManager.PlayMusic(1, true, true);
            m_PlayingBGMusicState = 2;
        }

        m_EndTimeCountDown.SetTriggerEventCallback(RESAULT_SHOW_TIME, StartToShowResult);
    }

    public void ClickReadMore()
    {
        string url = ArgsCtrl.Instance.GetAboutDragonRaceUrl(LanguageCtrl.Instance._LanguageType.ToString());
        GameObject ToolPanel = PopUpMessageCtrl.ShowToolPanelPopUpMessage(PopUpMessageCtrl.ToolPanelType.NEWS_MESSAGE, null, true);
        ToolPanel.GetComponentInChildren<NewsWeb>().OpenWebView(url, false, NewsWeb.NEWS_WEB_STYLE.BIG_WINDOW);
    }

    private void SetGroupSymbol(int _iGroup)
    {
        m_GroupSymbol.ChangeSprite(_iGroup);
    }

    private void SetTeamAcculatedReward(double _dValue)
    {
        m_TeamAcculatedRewardAnimation.Play(_dValue);
    }

    /// <summary>
    /// The type is set first so that Root drops later replies; the flag animation then starts.
    /// </summary>
    private void StartToShowResult()
    {
        SetType(RacingType.RESAULT);
        m_DragonBoatCtrl.StartToShowResult();
    }

    private void SetType(RacingType _Type)
    {
        m_RacingType = _Type;
    }

    private void SetMyScore(double _dValue)
    {
        m_MyScoreAnimation.Play(_dValue);
    }

    /// <summary>
    /// Clamps negative values to 0 and splits seconds into days, hours, minutes and seconds; for
    /// example, 90061 gives 1d:01h:01m:01s.
    /// </summary>
    private string getTimeString(int _iTime)
    {
        if (_iTime < 0)
        {
            _iTime = 0;
        }

        int iSecond = _iTime % 60;
        int iMinute = (_iTime / 60) % 60;
        int iHour = (_iTime / (60 * 60)) % 24;
        int iDay = (_iTime / (60 * 60 * 24));

        return string.Format("{0:0}d:{1:00}h:{2:00}m:{3:00}s", iDay, iHour, iMinute, iSecond);
    }
}
