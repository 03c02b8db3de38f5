/*
 * Popup that shows the player's team for the group competition. When data arrives through
 * DragonBoatCtrl.OnGetDragonBoatData, it animates the team's accumulated coin, swaps the team
 * symbol sprite and writes a localized team-plus-event name. The window subscribes in Start and
 * unsubscribes in OnDestroy, and the loading block stays up until a valid, active payload arrives.
 * GroupMultlan holds the per-language names set in the inspector. The view-race button opens the
 * racing popup and closes this one.
 */
using System;
using UnityEngine;

public class DragonBoatNotificationWindow : PopUpMessageBase
{
    /// <summary>
    /// Inspector-filled localized names; m_TeamName is indexed by the group number that comes from
    /// the server.
    /// </summary>
    [Serializable]
    public class GroupMultlan
    {
        public string m_sEventEnName;
        public string m_sEventChtName;
        public string m_sEventChsName;
        public string m_sEventJpName;
        public string m_sEventThName;

        public TeamNaem[] m_TeamName;

        [Serializable]
        public class TeamNaem
        {
            public string m_sTeamEnName;
            public string m_sTeamChtName;
            public string m_sTeamChsName;
            public string m_sTeamJpName;
            public string m_sTeamThName;
        }

        /// <summary>
        /// Builds the label as the team name followed directly by the event name, with no
        /// separator, so an index outside m_TeamName yields just the event name.
        /// </summary>
        public string GetMultiLanTeamName(int _iValue)
        {
            string TeamString = GetMultiTeamName(_iValue);
            string EventString = GetMultiEventName();

            Debug.LogError(TeamString + EventString);

            return TeamString + EventString;
        }

        /// <summary>
        /// Picks the event name for the current language, and any language not listed falls back to
        /// English.
        /// </summary>
        private string GetMultiEventName()
        {
            switch (LanguageCtrl.Instance._LanguageType)
            {
                case LanguageCtrl.LanguageType.ENGLISH:
                    return m_sEventEnName;

                case LanguageCtrl.LanguageType.CHINESE_T:
                    return m_sEventChtName;

                case LanguageCtrl.LanguageType.CHINESE_S:
                    return m_sEventChsName;

                case LanguageCtrl.LanguageType.JP:
                    return m_sEventJpName;

                case LanguageCtrl.LanguageType.TH:
                    return m_sEventThName;
            }

            return m_sEventEnName;
        }

        private string GetMultiTeamName(int _iValue)
        {
            // A null array or an out-of-range index, including the -1 default of m_iMyGroup, gives
            // an empty team name instead of throwing.
            if(null == m_TeamName || _iValue < 0 || _iValue >= m_TeamName.Length)
            {
                return string.Empty;
            }

            TeamNaem OneGroup = m_TeamName[_iValue];
            switch (LanguageCtrl.Instance._LanguageType)
            {
                case LanguageCtrl.LanguageType.ENGLISH:
                    return OneGroup.m_sTeamEnName;

                case LanguageCtrl.LanguageType.CHINESE_T:
                    return OneGroup.m_sTeamChtName;

                case LanguageCtrl.LanguageType.CHINESE_S:
                    return OneGroup.m_sTeamChsName;

                case LanguageCtrl.LanguageType.JP:
                    return OneGroup.m_sTeamJpName;

                case LanguageCtrl.LanguageType.TH:
                    return OneGroup.m_sTeamThName;
            }

            return OneGroup.m_sTeamEnName;
        }
    }


    public GroupMultlan m_GroupMultlan;
    public NGUISpriteChange m_MyTeamSymbolSpriteChange;
    public NumberAnimationCurve m_TeamAccumulatedReward;

    public UIButton m_ViewRacingBtn;
    public UILabel m_TeamLabel;
    
    private DragonBoatCtrl m_Ctrl;
    private JSON m_DataJS;

    /// <summary>
    /// -1 means not parsed yet; both fields are overwritten only by a successful ParserData.
    /// </summary>
    private double m_dTeamAccumulateReward = -1;
    private int m_iMyGroup = -1;


    /// <summary>
    /// The loading block raised here is lowered only by InitUI, after the first successful Root.
    /// </summary>
    void Awake()
    {
        SortPanelDepth();
        ShowBlackScreenBlock(true);
        ShowLoadingScreenBlock(true);
    }


    void Start()
    {
        Register();
    }

    void OnDestroy()
    {
        UnRegister();
    }

    private void Register()
    {
        m_Ctrl = DragonBoatCtrl._Instance;


        EventDelegate ClickEvent = new EventDelegate();
        ClickEvent.target = this;
        ClickEvent.methodName = "ClickViewTheRaceBtn";

        m_ViewRacingBtn.onClick.Add(ClickEvent);

        m_Ctrl.OnGetDragonBoatData += Root;
    }

    /// <summary>
    /// Setting onClick to null removes every click handler on the button, not only the one added in
    /// Register.
    /// </summary>
    private void UnRegister()
    {
        m_ViewRacingBtn.onClick = null;
        m_Ctrl.OnGetDragonBoatData -= Root;
        m_Ctrl = null;
    }

    /// <summary>
    /// Delegate target: a null or inactive payload leaves the UI untouched with the loading block
    /// still shown.
    /// </summary>
    public void Root(object _Value)
    {
        JSON DataJS = (JSON)_Value;

        bool isSucceed = ParserData(DataJS);

        if (false == isSucceed)
        {
            return;
        }


        InitUI();
    }

    /// <summary>
    /// Hides the loading block and then pushes the parsed group and coin values to the widgets. It
    /// relies on ParserData having just succeeded.
    /// </summary>
    private void InitUI()
    {
        ShowLoadingScreenBlock(false);

        SetTeamAccumulatedReward(m_dTeamAccumulateReward);
        ChangeTeamSymbol(m_iMyGroup);
        SetTeamLabel(m_iMyGroup);
    }

    public bool ParserData(JSON _DataJS)
    {

        if (null == _DataJS)
        {
            return false;
        }

        bool isActive = _DataJS.ToBoolean("is_activity_start");

        if (false == isActive)
        {
            return false;
        }

        // The payload is stored only after the active check, so an inactive reply keeps the
        // previous data.
        m_DataJS = _DataJS;
   
        m_iMyGroup = _DataJS.ToInt("my_group");
        m_dTeamAccumulateReward = _DataJS.ToDouble("accumulated_coin");

        return true;
    }

    private void ChangeTeamSymbol(int _iGroup)
    {
        m_MyTeamSymbolSpriteChange.ChangeSprite(_iGroup);
    }

    private void SetTeamAccumulatedReward(double _dValue)
    {
        m_TeamAccumulatedReward.Play(_dValue);
    }

    private void SetTeamLabel(int _iValue)
    {
        string TeamName = m_GroupMultlan.GetMultiLanTeamName(_iValue);
        m_TeamLabel.text = TeamName;
    }
    
    /// <summary>
    /// Opens the racing popup with null data and then closes this notification.
    /// </summary>
    public void ClickViewTheRaceBtn()
    {
        PopUpMessageCtrl.ShowGroupCompetitionMessage(PopUpMessageCtrl.SocialPanelMessageType.DRAGONBOAT_RACING_MESSAGE, null, true);
        ClickCancelButton(null);
    }


    public void Test_ClickViewTheRaceBtn()
    {
        
    }
}
