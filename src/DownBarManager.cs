/*
 * Drives a bar of lobby buttons and red notification dots: it enables or disables buttons,
 * forwards clicks to pop-up controllers and refreshes the VIP widgets. Start publishes the
 * instance through MonoRef, and OnDestroy clears it. OnEnable subscribes to purchase-finished
 * callbacks, the third-party reply callback and the social notice broadcast, and OnDisable removes
 * the same handlers. Binding to Facebook or Twitter is a two-step flow: BindFB or BindTW starts
 * the request and shows the lobby loading circle, and ThirdPartyDataBack hides it when the reply
 * arrives.
 */
using UnityEngine;

public class DownBarManager : MonoBehaviour
{
    public PersonalSocialBox m_UserSelfSocialBox;

    public SpecialBonusWindow m_SpecialBonusWindow; 

    public UIButton m_LeaderBoardsButton;

    public UIButton m_CouponCollectButton;

    public UIButton m_SpecialBonusButton;

    public UIButton m_VIPButton;

    public UIButton m_FriendButton;

    public VIPInfoMono[] m_VIPMonfoAry;

    public RedDotNotification m_CollectRedDotNotice;

    public RedDotNotification m_ProfileRedDotNotice;

    public RedDotNotification m_ProfileBirthDayRedNotice;

    public RedDotNotification m_FriendRedDotNotice;

    public GameEvent_Base m_TreasureBowlGameEvent;

    /// <summary>
    /// Null until Start runs and again after OnDestroy, so callers must check MonoRef for null
    /// before use.
    /// </summary>
    private static DownBarManager s_monoRef = null;
    public static DownBarManager MonoRef { get { return s_monoRef; } }

    private UIPanel m_MainPanel;

    void Start()
    {
        s_monoRef = this;

        // Stays null if the object has no UIPanel, which is why SetMainPanelStatic guards it.
        m_MainPanel = GetComponent<UIPanel>();

        // The special bonus button starts disabled; the special bonus window, whose button it is,
        // enables it when the bonus is ready.
        SetSpecialBonusButton(false);
        CheckVIPDisplay();
    }

    void OnDestroy()
    {
        s_monoRef = null;
    }

    /// <summary>
    /// The VIP widgets are refreshed after every finished purchase, whatever the value of bVIPUp.
    /// </summary>
    public void GetProductFinishCallback(bool bVIPUp)
    {
        Debug.Log("DownBarManager GetProductFinishCallback");

        CheckVIPDisplay();

    }

    public void GetWebProductFinishCallback(bool bVIPUp)
    {
        Debug.Log("DownBarManager GetWebProductFinishCallback");

        CheckVIPDisplay();
    }

    #region VIP

    public void CheckVIPDisplay()
    {
        // Every VIPInfoMono receives the same UserData VIP info object and builds its own UI from
        // it.
        for (int i = 0; i < m_VIPMonfoAry.Length; i++)
        {
            m_VIPMonfoAry[i].InitUI(UserData.Instance.m_VIPInfo);
        }
    }

    #endregion

    #region 綁定FB 或 TW
    /// <summary>
    /// LobbyHost is preferred when both hosts exist; if neither exists, the call does nothing.
    /// </summary>
    public void SetLobbyLoadingCircle(bool bIsLoading)
    {
        if (LobbyHost.MonoRef != null)
        {
            LobbyHost.MonoRef.SetLoadingCircle(bIsLoading);
        }
        else if (RichLobbyHost.MonoRef != null)
        {
            RichLobbyHost.MonoRef.SetLoadingCircle(bIsLoading);
        }
    }

    public void BindFB()
    {
        Bind3PCtrl.Instance.GetFBLogin();
        SetLobbyLoadingCircle(true);
    }
    public void BindTW()
    {
        Bind3PCtrl.Instance.GetTWData();
        SetLobbyLoadingCircle(true);
    }

    /// <summary>
    /// The loading circle is hidden on both success and failure, so a failed bind does not leave
    /// the lobby stuck loading.
    /// </summary>
    private void ThirdPartyDataBack(bool bIsSuccess)
    {
        SetLobbyLoadingCircle(false);
    }
    #endregion

    #region 點擊贈送Coin

    public void ClickLeaderBoardBtn()
    {
        PopUpMessageCtrl.ShowSocialPanelMessage(PopUpMessageCtrl.SocialPanelMessageType.LEADER_BOARD_MESSAGE);
    }

    public void ClickCollectButton()
    {
        PopUpMessageCtrl.ShowSocialPanelMessage(PopUpMessageCtrl.SocialPanelMessageType.COLLECT_MESSAGE);
    }

    #endregion

    #region 點擊特殊贈送
    public void ClickSpecialBonusBtn()
    {
        m_SpecialBonusWindow.ClickSpecialBonusButton();
    }
    #endregion

    #region 點擊史上最優惠
    public void ClickVipBtn()
    {
        JSON tempJson = new JSON();
        // The VIP pop-up is given a single field, isfrombuywindow, set to false.
        tempJson.fields.Add("isfrombuywindow", false);
        PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.VIP_ALL_INFO_MESSAGE, tempJson);
    }
    #endregion

    #region 點擊邀請朋友
    public void ClickFriendButton()
    {
        PopUpMessageCtrl.ShowSocialPanelMessage(PopUpMessageCtrl.SocialPanelMessageType.FRIEND_MESSAGE);
    }

    public void SetInviteFriendButton(bool _isEnabled)
    {
        if (m_FriendButton != null)
        {
            m_FriendButton.isEnabled = _isEnabled;
        }
    }
    #endregion

    #region

    /// <summary>
    /// If the treasure bowl event is no longer live, the click hides the event view instead of
    /// opening a pop-up.
    /// </summary>
    public void ClickTreasureBowlEventBtn()
    {
        if (TreasureBowlCtrl.Instance.IsLive())
        {
            TreasureBowlCtrl.Instance.PopUp();
        }
        else
        {
            SetTreasureBowlViewDisplay(false, null);
        }

    }

    /// <summary>
    /// This setter and the ones below tolerate unassigned button fields by skipping the change.
    /// </summary>
    public void SetLeaderBoardsButton(bool _isEnabled)
    {
        if (m_LeaderBoardsButton != null)
        {
            m_LeaderBoardsButton.isEnabled = _isEnabled;
        }
    }

    public void SetCouponShareButton(bool _isEnabled)
    {
        if (m_CouponCollectButton != null)
        {
            m_CouponCollectButton.isEnabled = _isEnabled;
        }
    }

    public void SetSpecialBonusButton(bool _isEnabled)
    {
        if (m_SpecialBonusButton != null)
        {
            m_SpecialBonusButton.isEnabled = _isEnabled;
        }
    }

    public void SetVipButton(bool _isEnabled)
    {
        if (m_VIPButton != null)
        {
            m_VIPButton.isEnabled = _isEnabled;
        }
    }

    public void SetFrientNoticeDisplay(bool _isOn)
    {
        m_FriendRedDotNotice.SetActive(_isOn);
    }

    public void SetCollectNoticeDisplay(bool _isOn)
    {
        m_CollectRedDotNotice.SetActive(_isOn);
    }

    public void SetAchievementNoticeDisplay(bool _isOn)
    {
        m_ProfileRedDotNotice.SetActive(_isOn);
    }

    public void SetBirthNoticeDisplay(bool _isOn)
    {
        m_ProfileBirthDayRedNotice.SetActive(_isOn);
    }

    public void SetMainPanelStatic(bool _isStatic)
    {
        if(m_MainPanel != null)
        {
            m_MainPanel.widgetsAreStatic = _isStatic;
        }
    }

    /// <summary>
    /// Each time the view is shown, the click handler is reassigned with "=", which replaces any
    /// earlier handler; hiding the view leaves the handler in place.
    /// </summary>
    public void SetTreasureBowlViewDisplay(bool _isOn, object _Pic = null)
    {
        m_TreasureBowlGameEvent.GameEventSwitch(_isOn, _Pic);

        if(_isOn)
        {
            m_TreasureBowlGameEvent.OnBtnClick = ClickTreasureBowlEventBtn;
        }
    }

    public void OnGetSocialNoticeBroadcast()
    {
        
        // The collect dot lights for either of two reasons: unclaimed coupons, or a pending
        // Facebook invite.
        bool isCollectActive = (SocialNoticeBroadcastCtrl.Instance.CouponCount > 0) ? true : false;
        // The invite counts only when all five conditions hold: Facebook login, event started,
        // reward tag set, IP country not "CN", and the broadcast flag. For example, with zero
        // coupons and all five conditions true, the collect dot is still shown.
        bool isFacebookInviteActive = UserData.Instance.m_ThirdPartyType == Ark.ArkClient.LoginType.Facebook 
           && ArgsCtrl.Instance.m_isEventStart   
           && ArgsCtrl.Instance.m_isFacebookInviteRewardTag
           && UserData.Instance.m_sIPCountry != "CN"
           && SocialNoticeBroadcastCtrl.Instance.FbIvtiteNotice;

        SetCollectNoticeDisplay(isCollectActive || isFacebookInviteActive);

        bool isFriendActive = SocialNoticeBroadcastCtrl.Instance.FriendNotice;
        SetFrientNoticeDisplay(isFriendActive);

        // The birthday dot is not changed by the broadcast; only SetBirthNoticeDisplay changes it.
        SetAchievementNoticeDisplay(SocialNoticeBroadcastCtrl.Instance.AchievementNotice);

    }

    #endregion

    #region Register/UnRegister Events
    void OnEnable()
    {
        GetProductMessage.s_GetProductFinishCallback += new VoidBoolCallBack(GetProductFinishCallback);
        GetProductMessage.s_GetWebProductFinishCallback += new VoidBoolCallBack(GetWebProductFinishCallback);
        Bind3PCtrl.s_AskUserCallback += ThirdPartyDataBack;
        SocialNoticeBroadcastCtrl.Instance.OnGetSocialNoticeBroadcast += OnGetSocialNoticeBroadcast;
    }

    void OnDisable()
    {
        // Removing a new delegate instance works because delegate equality compares the target and
        // the method, so this undoes the matching += in OnEnable.
        GetProductMessage.s_GetProductFinishCallback -= new VoidBoolCallBack(GetProductFinishCallback);
        GetProductMessage.s_GetWebProductFinishCallback -= new VoidBoolCallBack(GetWebProductFinishCallback);
        Bind3PCtrl.s_AskUserCallback -= ThirdPartyDataBack;
        SocialNoticeBroadcastCtrl.Instance.OnGetSocialNoticeBroadcast -= OnGetSocialNoticeBroadcast;
    }
    #endregion
}
