/*
 * Drives the settings pop-up: it shows and changes sound, notification, in-game community and
 * language settings, and handles login and logout for each account provider plus the support, fan
 * page, rating, e-coupon and asset-check buttons. Start arranges the panel and fills every widget
 * from the singleton controllers through InitUI, and each button or tab handler then writes
 * straight back to those controllers. Language and community changes only take effect when
 * FinishSettingButton compares them with the values captured when the window was created,
 * reloading the current scene or reconnecting the community room. OnEnable and OnDisable add and
 * remove the same three event handlers, so they must stay paired. GetSettingJson builds the same
 * settings as JSON without needing a window instance.
 */
using UnityEngine;

public class SettingMessageWindow:PopUpMessageBase
{
    /// <summary>
    /// Captured when the component is constructed, before Start; FinishSettingButton compares the
    /// live language with it to decide whether the scene must be reloaded.
    /// </summary>
    private LanguageCtrl.LanguageType m_OriginalLanguageType = LanguageCtrl.Instance._LanguageType;
    /// <summary>
    /// Snapshot of the community switch taken at construction; FinishSettingButton acts only when
    /// the live value differs from it, so flipping the tab on and off again sends nothing.
    /// </summary>
    private bool m_bOriginalInGameCommunitySwitch = InGameCommunityCtrl.Instance.InGameCommunitySwitch;
    /// <summary>
    /// Static, so any listener can learn whether a settings window exists: it is called with true
    /// from Awake and false from OnDestroy.
    /// </summary>
    public static event VoidBoolCallBack s_ShowCallback = null; 

    /// <summary>
    /// Serialized fallback for the version label; OnEnable replaces it with the build date from
    /// AppActiveStatus when that value is non-empty.
    /// </summary>
    public string m_strBuildDateTime;
    public string m_sVersionDescribe;
    public TabButtonManager m_SoundSwitch;
    public TabButtonManager m_NotificationSwitch;
    /// <summary>
    /// Hidden in InitUI when ArgsCtrl reports the community feature closed, but its handler and
    /// FinishSettingButton still read the controller value.
    /// </summary>
    [SerializeField] private TabButtonManager m_InGameCommunitySwitch;
    public TabButtonManager m_LanguageSelect;
    public UILabel m_LanguageLabel;
    public UILabel m_FBLabel;
    public UILabel m_WeChatLabel;
    public UILabel m_TWLabel;
    public UILabel m_QQLabel;
    public UILabel m_DALVEREXLabel;
    public UILabel m_FriendCodeLabel;
    public UILabel m_GameVerLabel;
    public GameObject m_SelectLanguagePanel;
    public GameObject m_EcouponObj;
    public GameObject m_ForceLogoutObj;
    public UIButton m_QQButton;
    /// <summary>
    /// Account widgets that InitUI hides for a DALVEREX login, where m_AccountText shows the saved
    /// account name in their place; null entries are skipped.
    /// </summary>
    public GameObject[] m_AccountObj;
    public UILabel m_AccountText;
    public GameObject m_EmailLogo;
    public GameObject m_AccountLogo;
    public UILabel m_AccountLabel;
    public GameObject m_FBObj;
    public GameObject m_TWObj;
    public GameObject m_WeChatObj;
    public GameObject m_AccountRootObj;

    public GameObject m_FanPageObj;
    public GameObject m_RateAppObj;
    public GameObject m_SurveyTestObj;
    void Awake()
    {
        if (s_ShowCallback != null)
        {
            s_ShowCallback(true);
        }
    }

    void OnDestroy()
    {
        if (s_ShowCallback != null)
        {
            s_ShowCallback(false);
        }
    }

    /// <summary>
    /// The order matters: the lobby bar is frozen and panel depths sorted before the black backdrop
    /// and sound start, and InitUI fills the widgets last. OnDisable unfreezes the lobby bar.
    /// </summary>
    void Start()
    {
        EfficacyControler.SetLobbyBarPanelStatic(true);
        SortPanelDepth();
        ShowBlackScreenBlock(true);
        StartSound();
        InitUI();
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.ENTER_SETTINGS_PAGE);
    }

    /// <summary>
    /// Each provider label reads "logout" only when the current login type is that provider and
    /// "login" otherwise, so at most one provider row offers logout. Switch tabs are set with
    /// GoIndex(..., false, false) to match controller state.
    /// </summary>
    void InitUI()
    {
        Debug.LogError(NetCnct.Instance.m_LoginType.ToString());
        if (NetCnct.Instance.m_LoginType == Ark.ArkClient.LoginType.Facebook)
        {
            MultLang.SetLabel(m_FBLabel, MultLangSet.Comm, Txt.SETTING_LOGOUT);
        }
        else
        {
            MultLang.SetLabel(m_FBLabel, MultLangSet.Comm, Txt.SETTING_LOGIN);
        }

        if (NetCnct.Instance.m_LoginType == Ark.ArkClient.LoginType.WeChat)
        {
            MultLang.SetLabel(m_WeChatLabel, MultLangSet.Comm, Txt.SETTING_LOGOUT);
        }
        else
        {
            MultLang.SetLabel(m_WeChatLabel, MultLangSet.Comm, Txt.SETTING_LOGIN);
        }

        if (NetCnct.Instance.m_LoginType == Ark.ArkClient.LoginType.Twitter)
        {
            MultLang.SetLabel(m_TWLabel, MultLangSet.Comm, Txt.SETTING_LOGOUT);
        }
        else
        {
            MultLang.SetLabel(m_TWLabel, MultLangSet.Comm, Txt.SETTING_LOGIN);
        }

        if (NetCnct.Instance.m_LoginType == Ark.ArkClient.LoginType.DALVEREX)
        {
            MultLang.SetLabel(m_DALVEREXLabel, MultLangSet.Comm, Txt.SETTING_LOGOUT);

            // For a DALVEREX login the generic account widgets are replaced by m_AccountText,
            // filled from the locally saved DALVEREX account value.
            if (m_AccountObj != null && m_AccountObj.Length > 0)
            {
                for (int i = 0; i < m_AccountObj.Length; i++)
                {
                    if (m_AccountObj[i] != null)
                    {
                        m_AccountObj[i].SetActive(false);
                    }
                }
            }

            if (m_AccountText != null)
            {
                m_AccountText.gameObject.SetActive(true);
                m_AccountText.enabled = this.enabled;
                MultLang.SetLabel(m_AccountText, Local.GetString(SaveType.DALVEREX_AC));
            }
        }
        else
        {
            MultLang.SetLabel(m_DALVEREXLabel, MultLangSet.Comm, Txt.SETTING_LOGIN);
            // Always false here, so the account logo is shown and the email logo hidden for
            // non-DALVEREX logins.
            bool bIsEmail = false;
            m_EmailLogo.SetActive(bIsEmail);
            m_AccountLogo.SetActive(!bIsEmail);
            if (bIsEmail) MultLang.SetLabel(m_AccountLabel, "Email");

            if (m_AccountText != null) m_AccountText.enabled = false;
        }

        // The force-logout row is shown only when UserData allows it; its button calls
        // ForceLogoutAllDevice.
        if (m_ForceLogoutObj != null)
        {
            m_ForceLogoutObj.SetActive(UserData.Instance.m_bEnableForceLogout);
        }

        if (NetCnct.Instance.m_LoginType == Ark.ArkClient.LoginType.QQ)
        {
            MultLang.SetLabel(m_QQLabel, MultLangSet.Comm, Txt.SETTING_LOGOUT);
        }
        else
        {
            MultLang.SetLabel(m_QQLabel, MultLangSet.Comm, Txt.SETTING_LOGIN);
        }

        // The QQ button is disabled in every case here, whatever the login type.
        if (m_QQButton != null)
        {
            BaseFunc.SetButtonEnble(m_QQButton,false);
        }

        // Shows the player's Ark ID as the friend code.
        m_FriendCodeLabel.text = UserData.Instance.m_sArkID;

        if (SoundCtrl.Instance.SoundSwitch)
        {
            m_SoundSwitch.GoIndex((int)TabButtonManager.TabType.TAB_ON, false, false);
        }
        else
        {
            m_SoundSwitch.GoIndex((int)TabButtonManager.TabType.TAB_OFF, false, false);
        }

        if (NotificationCtrl.Instance.SoundSwitch)
        {
            m_NotificationSwitch.GoIndex((int)TabButtonManager.TabType.TAB_ON, false, false);
        }
        else
        {
            m_NotificationSwitch.GoIndex((int)TabButtonManager.TabType.TAB_OFF, false, false);
        }

        if (InGameCommunityCtrl.Instance.InGameCommunitySwitch)
        {
            m_InGameCommunitySwitch.GoIndex((int)TabButtonManager.TabType.TAB_ON, false, false);
        }
        else
        {
            m_InGameCommunitySwitch.GoIndex((int)TabButtonManager.TabType.TAB_OFF, false, false);
        }

        // The enum's integer value indexes s_languageName, so the enum order and the array order
        // must match; a value of 7 or more would throw.
        m_LanguageLabel.text = s_languageName[(int)LanguageCtrl.Instance._LanguageType];

        m_SelectLanguagePanel.SetActive(false);

        // A "CN" IP country hides the Facebook and Twitter rows and, further down, moves the
        // remaining rows to fill the gaps.
        bool bIsChinaIP = UserData.Instance.m_sIPCountry == "CN";

        if (m_FBObj != null) m_FBObj.gameObject.SetActive(!bIsChinaIP);
        if (m_TWObj != null) m_TWObj.gameObject.SetActive(!bIsChinaIP);

        bool bIsWechatON = true;

        if (m_WeChatObj != null) m_WeChatObj.gameObject.SetActive(bIsWechatON);

        // When the WeChat row is hidden while Twitter is shown, the account row takes Twitter's
        // slot and Twitter moves into WeChat's slot so no gap is left.
        if (m_WeChatObj != null && !m_WeChatObj.activeSelf && m_TWObj.activeSelf)
        {
            m_AccountRootObj.transform.localPosition = m_TWObj.transform.localPosition;
            m_TWObj.transform.localPosition = m_WeChatObj.transform.localPosition;
        }

        // China layout: the account row takes the Facebook row's height, the e-coupon row moves to
        // y = 31, and Rate App takes the fan page's position before the fan page is hidden.
        if (bIsChinaIP)
        {
            Vector3 FBPos = m_AccountRootObj.transform.localPosition;
            m_AccountRootObj.transform.localPosition = new Vector3(FBPos.x, m_FBObj.transform.localPosition.y, FBPos.z);

            FBPos = m_EcouponObj.transform.localPosition;
            m_EcouponObj.transform.localPosition = new Vector3(FBPos.x, 31, FBPos.z);

            FBPos = m_FanPageObj.transform.localPosition;
            m_RateAppObj.transform.localPosition = FBPos;

            m_FanPageObj.SetActive(false);
        }

        if (!ArgsCtrl.Instance.m_bIsInGameCommunityOpen)
        {
            m_InGameCommunitySwitch.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Alternative layout that hides every third-party login row and the account row, keeps the
    /// friend-code row visible, and moves the community switch into Twitter's old slot when the
    /// feature is open.
    /// </summary>
    void HuaweiSetup()
    {
        if (m_FBObj != null) m_FBObj.SetActive(false);
        if (m_TWObj != null) m_TWObj.SetActive(false);
        if (m_AccountRootObj != null) m_AccountRootObj.SetActive(false);
        if (m_WeChatObj != null) m_WeChatObj.SetActive(false);
        m_FriendCodeLabel.transform.parent.gameObject.SetActive(true); 

        if (ArgsCtrl.Instance.m_bIsInGameCommunityOpen && m_TWObj != null)
        {
            m_InGameCommunitySwitch.transform.localPosition = m_TWObj.transform.localPosition;
        }
    }

    //FACEBOOK
    public void FaceBookButton()
    {
        // If Facebook is the current login, the button asks for confirmation, and confirming calls
        // FBLogOut. Otherwise it starts a Facebook login behind a loading block, which
        // ThirdPartyDataBack removes when Bind3PCtrl reports back.
        Debug.Log("FaceBookButton",Debug.PrintLevel.all);

        if (NetCnct.Instance.m_LoginType == Ark.ArkClient.LoginType.Facebook)
        {
            // The method name is passed as a string with this gameObject as target, so renaming
            // FBLogOut would break the confirm action.
            PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE,
                                                        MultLang.GetText(Txt.LOG_OUT_WARRING), gameObject,
                                                        "FBLogOut", true);
        }
        else
        {
            ShowLoadingScreenBlock(true);
            Bind3PCtrl.Instance.GetFBLogin();
        }
    }

    /// <summary>
    /// Logout sequence shared by the provider handlers: log the event, ask for the login panel to
    /// be shown, delete the saved login type, reload the login scene, then clear the network login
    /// record.
    /// </summary>
    public void FBLogOut()
    {
        //FB Log out                
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.LOG_OUT_OF_FACEBOOK);
        LoginHost.SetLoginPanelShow();

        Local.DeleteKey(SaveType.LOGIN_TYPE);
        //FB Log out END  

        LoadSceneManager.Instance.LoadScene(SceneState.Login, SceneState.Login,true);

        NetCnct.Instance.CleanLoginRecord();
    }

    //TWITTER
    public void TwitterButton()
    {
        // Same confirm-or-login pattern as FaceBookButton; confirming calls TwitterLogOut by name.
        Debug.Log("TwitterButton",Debug.PrintLevel.all);

        if (NetCnct.Instance.m_LoginType == Ark.ArkClient.LoginType.Twitter)
        {
            PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE,
                                                       MultLang.GetText(Txt.LOG_OUT_WARRING), gameObject,
                                                       "TwitterLogOut", true);
        }
        else
        {
            ShowLoadingScreenBlock(true);
            Bind3PCtrl.Instance.GetTWData();
        }
    }

    public void TwitterLogOut()
    {
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.LOG_OUT_OF_TWITTER);
        LoginHost.SetLoginPanelShow();

        Local.DeleteKey(SaveType.LOGIN_TYPE);

        LoadSceneManager.Instance.LoadScene(SceneState.Login, SceneState.Login,true);
        NetCnct.Instance.CleanLoginRecord();
    }

    //DALVEREX LOGIN
    public void IGSBUtton()
    {
        Debug.Log("DALVEREXButton",Debug.PrintLevel.all);
        // When DALVEREX is the current login the button confirms logout by name. Otherwise it
        // opens the DALVEREX login panel, which gets this window as its owner, instead of starting
        // a third-party request.
        if (NetCnct.Instance.m_LoginType == Ark.ArkClient.LoginType.DALVEREX)
        {
            PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE,
                                                       MultLang.GetText(Txt.LOG_OUT_WARRING), gameObject,
                                                       "DALVEREXLogOut", true);
        }
        else
        {
            PopUpMessageCtrl.ShowLoginPanelMessage(PopUpMessageCtrl.LoginPanelType.DALVEREX_LOGIN_MESSGAE, null, this, true);
        }
    }

    public void DALVEREXLogOut()
    {
        // The login panel flag and login type are reset as in the other logouts, but
        // CleanLoginRecord is not called here.
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.LOG_OUT_OF_E_MAIL);
        LoginHost.SetLoginPanelShow();

        Local.DeleteKey(SaveType.LOGIN_TYPE);

        LoadSceneManager.Instance.LoadScene(SceneState.Login, SceneState.Login,true);
    }

    //QQ
    public void QQButton()
    {
        // Same confirm-or-login pattern for QQ, although InitUI disables this button.
        if (NetCnct.Instance.m_LoginType == Ark.ArkClient.LoginType.QQ)
        {
            PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE,
                                                     MultLang.GetText(Txt.LOG_OUT_WARRING), gameObject,
                                                     "QQLogOut", true);
        }
        else
        {
            ShowLoadingScreenBlock(true);
            Bind3PCtrl.Instance.GetQQData();
        }
    }

    public void QQLogOut()
    {
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.LOG_OUT_OF_QQ);
        LoginHost.SetLoginPanelShow();

        Local.DeleteKey(SaveType.LOGIN_TYPE);

        LoadSceneManager.Instance.LoadScene(SceneState.Login, SceneState.Login,true);
        NetCnct.Instance.CleanLoginRecord();
    }

    //WeChat
    public void WeChatButton()
    {
        // The WeChat login path shows no loading block, so ThirdPartyDataBack has nothing to hide
        // for it.
        if (NetCnct.Instance.m_LoginType == Ark.ArkClient.LoginType.WeChat)
        {
            PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE,
                                                     MultLang.GetText(Txt.LOG_OUT_WARRING).ToString(), gameObject,
                                                     "WeChatLogOut", true);
        }
        else
        {
            Bind3PCtrl.Instance.GetWeChatData();
        }
    }

    public void WeChatLogOut()
    {
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.LOG_OUT_OF_WECHAT);
        LoginHost.SetLoginPanelShow();

        Local.DeleteKey(SaveType.LOGIN_TYPE);

        LoadSceneManager.Instance.LoadScene(SceneState.Login, SceneState.Login,true);
        NetCnct.Instance.CleanLoginRecord();
    }

    /// <summary>
    /// Subscribed to Bind3PCtrl.s_AskUserCallback in OnEnable; it removes the loading block whether
    /// the third-party request succeeded or not.
    /// </summary>
    private void ThirdPartyDataBack(bool bIsSuccess)
    {
        ShowLoadingScreenBlock(false);
    }

    //ACCOUNT
    public void AccountButton()
    {
        Debug.Log("AccountButton",Debug.PrintLevel.all);
    }

    /// <summary>
    /// Fills any format placeholders with the auto-login hash path (empty when there is no hash),
    /// the device language code joined with "_", and a store tag, then opens the result in a web
    /// view.
    /// </summary>
    public void ECouponButton()
    {
        Debug.Log("ECouponButton",Debug.PrintLevel.all);
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.TAP_ON_E_COUPON);

        string url = string.Empty;
        string hashStr = UserData.Instance.GetUserDataHashString();
        url = string.Format(url, (hashStr == string.Empty ? string.Empty : "autologin/" + hashStr),
                                 LanguageCtrl.Instance.GetDeviceLangCodeForServer("_"), "googlePlay");

        Debug.LogWarning("ecoupon url:" + url);
        AndroidStub.MonoRef.ShowWebView(url, string.Empty, string.Empty, string.Empty, true);
    }

    //NOTIFICATION
    public void NotificationsButton(int _iIndex)
    {
        Debug.Log("NotificationsButton",Debug.PrintLevel.all);

        // Any index other than TAB_ON turns notifications off.
        if (_iIndex == (int)TabButtonManager.TabType.TAB_ON)
        {
            Debug.Log("!! Notification Switch On !!",Debug.PrintLevel.all);
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.TURN_ON_PUSH_NOTIFICATION);
            NotificationCtrl.Instance.SoundSwitch = true;
        }
        else
        {
            Debug.Log("!! Notification Switch On !!",Debug.PrintLevel.all);
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.TURN_OFF_PUSH_NOTIFICATION);
            NotificationCtrl.Instance.SoundSwitch = false;
        }
    }

    //SOUND
    public void SoundButton(int _iIndex)
    {
        Debug.Log("SoundButton",Debug.PrintLevel.all);
        // Any index other than TAB_ON turns sound and music off; setting SoundCtrl.SoundSwitch
        // also raises its delegate, which reaches TestSound while enabled.
        if (_iIndex == (int)TabButtonManager.TabType.TAB_ON)
        {
            Debug.Log("!! Sound Switch On !!",Debug.PrintLevel.all);
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.TURN_ON_SOUND_AND_MUSIC);
            SoundCtrl.Instance.SoundSwitch = true;
        }
        else
        {
            Debug.Log("!! Sound Switch On !!",Debug.PrintLevel.all);
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.TURN_OFF_SOUND_AND_MUSIC);
            SoundCtrl.Instance.SoundSwitch = false;
        }
    }

    public void InGameCommunityButton(int _iIndex)
    {
        Debug.Log("InGameCommunityButton", Debug.PrintLevel.all);
        // This changes only the local controller value; the room connection and server update wait
        // for FinishSettingButton.
        if (_iIndex == (int)TabButtonManager.TabType.TAB_ON)
        {
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.TURN_ON_INGAME_COMMUNITY);
            InGameCommunityCtrl.Instance.InGameCommunitySwitch = true;
        }
        else
        {
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.TURN_OFF_INGAME_COMMUNITY);
            InGameCommunityCtrl.Instance.InGameCommunitySwitch = false;
        }
    }

    //LANGUAGE
    public void LanguageButton()
    {
        // Toggles the language list; when it opens, the tab of the current language is highlighted
        // by its enum index.
        Debug.Log("LanguageButton",Debug.PrintLevel.all);
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.TAP_TO_CHANGE_THE_LANGUAGE);
        if (m_SelectLanguagePanel.activeInHierarchy)
        {
            m_SelectLanguagePanel.SetActive(false);
        }
        else
        {
            m_SelectLanguagePanel.SetActive(true);
            m_LanguageSelect.GoIndex((int)LanguageCtrl.Instance._LanguageType, false, false);
        }
    }

    /// <summary>
    /// Display names in LanguageCtrl.LanguageType order; GetSettingJson also pairs entry i with
    /// con_sLangList[i], so all three lists must line up.
    /// </summary>
    private static string[] s_languageName = { "English(US)", "中文(繁體)", "中文(简体)", "日本語", "ภาษาไทยย", "BAHASA (IDN)" ,"Tiếng Việt(VN)"};

    //LANGUAGE FUNCTION
    public void SelectLanguage(int _iIndex)
    {
        Debug.Log("SelectLanguage",Debug.PrintLevel.all);
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.CONFIRM_THE_LANGUAGE);

        LanguageCtrl.Instance._LanguageType = (LanguageCtrl.LanguageType)_iIndex;
        Debug.LogError("(LanguageCtrl.LanguageType)_iIndex = " + (LanguageCtrl.LanguageType)_iIndex);
        m_LanguageLabel.text = s_languageName[_iIndex];
        m_SelectLanguagePanel.SetActive(false);
    }

    //FEEDBACK FUNCTION
    public void FeedbackButton()
    {
        Debug.Log("FeedbackButton",Debug.PrintLevel.all);

        // The window is closed before the web view opens.
        ClickCancelButton(null);

        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.TAP_ON_CUSTOMER_SERVICE_CENTER);
        string url = ArgsCtrl.Instance.m_sReportUrl;
        if (!string.IsNullOrEmpty(url))
        {
            // The report URL is a format string with {0} as the Ark ID and {1} as the web language
            // key, and the VIP level is appended: "a/{0}/{1}" with ID "A1", key "en" and VIP 3
            // gives "a/A1/en/3" before DragonCtrl adds its parameters. An empty URL skips the
            // whole step.
            url = string.Format(url, UserData.Instance.m_sArkID, BaseFunc.GetWebUseLangKey());

            url = url + "/" + UserData.Instance.m_iVIPLv;

            url = DragonCtrl.GetFeedbackUrlWithParams(url);
            Debug.LogWarning("feedback url: " + url);
            // The web view gets this object's name and "setWebviewCallback" so it can call back by
            // name.
            AndroidStub.MonoRef.ShowWebView(url, gameObject.name, "setWebviewCallback", UserData.Instance.m_sArkID, true);
        }
    }



    //FANPAGE FUNCTION
    public void FanPageButton()
    {
        Debug.Log("FanPageButton", Debug.PrintLevel.all);
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.TAP_ON_FAN_PAGE_BUTTON);

        string url = ArgsCtrl.Instance.m_sFanPageUrl;
        AndroidStub.MonoRef.ShowWebView(url, string.Empty, string.Empty, UserData.Instance.m_sArkID, true);
    }

    //CHECK ATI Asset    
    public void CheckATIAssetButton()
    {
        // Deleting the "common" and "GAMES" assets and setting s_isCheckingAsset before reloading
        // the login scene lets the asset check run again on the next load.
        AstHandler.Instance.DeleteAsset("common");
        AstHandler.Instance.DeleteAsset("GAMES");
        DragonCtrl.s_isCheckingAsset = true;
        LoadSceneManager.Instance.LoadScene(SceneState.Login, SceneState.Login, true);
    }

    //Rate Our App
    public void RateOurAppButton()
    {
        Debug.Log("Rate Our Button", Debug.PrintLevel.all);
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.TAP_ON_RATE_OUR_APP);

        // The store page opens only when a review URL exists, but the game is marked as reviewed
        // and the achievement reported either way.
        string url = GameReviewCtrl.Instance.ReviewWebSiteUrl;
        if (!string.IsNullOrEmpty(url))
        {
            Application.OpenURL(url);
        }

        GameReviewCtrl.Instance.SetHasGameReview(true);

        SlotAchievementCalculator.Instance.RemoteAchievement("000701");
    }

    /// <summary>
    /// Attached in OnEnable to the sound and notification change delegates; these two only write
    /// the new value to the log.
    /// </summary>
    private void TestSound(bool _isOn)
    {
        Debug.LogError("Test Sound Delegate :: " + _isOn);
    }

    private void TestNotification(bool _isOn)
    {
        Debug.LogError("Test Notification Delegate :: " + _isOn);
    }

    /// <summary>
    /// A language change rebuilds achievement and bag item data in the new language, then reloads
    /// the current area through the Loading scene, picked from DragonCtrl.State; any unlisted state
    /// falls back to Lobby.
    /// </summary>
    public void FinishSettingButton()
    {
        if (LanguageCtrl.Instance._LanguageType != m_OriginalLanguageType)
        {
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.CONFIRM_DEFINITELY_THE_LANGUAGE);

            AchievementDataCenter.Instance.InitData();

			Items.BagItemsManager.Instance.ChangeLanguageAndReloadItemData();
            Items.BagSkinItemsManager.Instance.ChangeLanguageAndReloadItemData();

            if (DragonCtrl.State == DragonCtrl.DragonState.MACHINE)
            {
                LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.Machine);
            }
            else if (DragonCtrl.State == DragonCtrl.DragonState.RICH_LOBBY)
            {
                LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.RichLobby);
            }
            else if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER_LOBBY)
            {
                LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.FishHunterLobby);
            }
            else if (DragonCtrl.State == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY)
            {
                LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.PKTournament);
            }
            else if (DragonCtrl.State == DragonCtrl.DragonState.ARENA_LOBBY)
            {
                LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.Arena);
            }
            else if (DragonCtrl.State == DragonCtrl.DragonState.CENTER_LOBBY)
            {
                LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.TournamentCenter);
            }
            else if (DragonCtrl.State == DragonCtrl.DragonState.GAME_CENTER)
            {
                LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.GameCenterLobby);
            }
            else if (DragonCtrl.State == DragonCtrl.DragonState.GAME_CENTER_MACHINE)
            {
                LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.GemGameMachine);
            }
            else if (DragonCtrl.State == DragonCtrl.DragonState.SCRATCHLOTTERYLOBBY)
            {
                LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.ScratchLotteryLobby);
            }
            else if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER_PK_TOURNAMENT_LOBBY)
            {
                LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.FishHunterPKTournament);
            }
            else
            {
                LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.Lobby);
            }
        }

        // A community switch change reconnects or leaves the room live only inside a machine that
        // is not in its bonus scene and was not entered from the arena or PK tournament. The
        // server is told the new value (1 on, 0 off) in every case.
        if (InGameCommunityCtrl.Instance.InGameCommunitySwitch != m_bOriginalInGameCommunitySwitch)
        {
            if (DragonCtrl.State == DragonCtrl.DragonState.MACHINE &&
                LoadSceneManager.Instance.NowState != SceneState.Machine_Bonus &&
                DragonCtrl.MachineState != DragonCtrl.DragonState.ARENA_LOBBY &&
                DragonCtrl.MachineState != DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY
                )
            {
                if (InGameCommunityCtrl.Instance.InGameCommunitySwitch)
                {
                    InGameCommunity.InGameRoomSystem.Instance.Connect();
                    InGameCommunity.InGameRoomSystem.Instance.JoinRoom();
                }
                else
                {
                    InGameCommunity.InGameRoomSystem.Instance.LeaveRoom();
                }
            }

            JSON jsonSetting = new JSON();
            jsonSetting["switch_type"] = InGameCommunityCtrl.Instance.InGameCommunitySwitch ? 1 : 0;
            NetCnct.Instance.SendCmd(CMD.PLAYING_TOGETHER_SWITCH, jsonSetting, null, CmdData.LEVEL.IGNORE);

            Debug.LogError("Change In Game Community");
        }

        // Closing happens only here, after both comparisons, so a scene load requested above may
        // already be under way.
        base.ClickXButton(null);
    }

    
    /// <summary>
    /// Static, so it can be called without opening the window. Any exception is logged and the
    /// partly filled JSON is still returned.
    /// </summary>
    public static JSON GetSettingJson() {
        JSON jsonSetting = new JSON();
        try
        {
            jsonSetting["user_id"] = UserData.Instance.m_sArkID;
            jsonSetting["notifications"] = NotificationCtrl.Instance.SoundSwitch;
            jsonSetting["sound"] = SoundCtrl.Instance.SoundSwitch;

            // One entry per display name, with the id taken from the first element of the matching
            // con_sLangList entry.
            JSON[] languages = new JSON[s_languageName.Length];
            for (int i = 0; i < languages.Length; i++)
            {
                languages[i] = new JSON();
                languages[i]["id"] = LanguageCtrl.Instance.con_sLangList[i][0];
                languages[i]["face"] = s_languageName[i];
            }
            jsonSetting["language"] = languages;
            // Built like FeedbackButton's URL but without the VIP suffix; an empty setting leaves
            // "feedback" empty.
            string url = ArgsCtrl.Instance.m_sReportUrl;
            if (!string.IsNullOrEmpty(url))
            {
                url = string.Format(url, UserData.Instance.m_sArkID, BaseFunc.GetWebUseLangKey());
                url = DragonCtrl.GetFeedbackUrlWithParams(url);
                Debug.LogWarning("feedback url:" + url);
            }

            jsonSetting["user_language_index"] = (int)LanguageCtrl.Instance._LanguageType;
            jsonSetting["feedback"] = url;
            jsonSetting["fanpage"] = ArgsCtrl.Instance.m_sFanPageUrl;
            jsonSetting["rateourapp"] = GameReviewCtrl.Instance.ReviewWebSiteUrl;

            string hashStr = UserData.Instance.GetUserDataHashString();

            string versionPrefix = string.Empty;
            versionPrefix = "Ver.R.";
            // Same "Ver.R." prefix as the label built in OnEnable.
            jsonSetting["view_version"] = versionPrefix + DeviceInfo.GameRealVersion();
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.ToString());
        }

        return jsonSetting;
    }

    public void ForceLogoutAllDevice()
    {
        // LogoutCallback handles the reply; the window stays open until it succeeds.
        NetCnct.Instance.SendCmd(CMD.FORCE_LOGOUT_ALL_DEVICE, null, LogoutCallback, CmdData.LEVEL.NOMRAL);
    }

    private void LogoutCallback(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
    {
        // Leaves the player logged in unless the reply is OK, has data, and data.success is true;
        // only then is the login record cleared and the login scene loaded.
        if (status == Ark.ArkClient.ResultStatus.OK && cmdData != null && cmdData.fields.Count > 0)
        {
            JSON data = cmdData.ToJSON("data");

            if (data != null && data.fields.Count > 0 && data.ToBoolean("success"))
            {
                NetCnct.Instance.CleanLoginRecord();
                LoginHost.SetLoginPanelShow();
                LoadSceneManager.Instance.LoadScene(SceneState.Login, SceneState.Login);
            }
        }
    }

    /// <summary>
    /// Every += here has a matching -= in OnDisable; without it a disabled or destroyed window
    /// would stay subscribed to the singletons.
    /// </summary>
    void OnEnable()
    {
        SoundCtrl.Instance.OnSoundSwitchCtelDelegate += TestSound;
        NotificationCtrl.Instance.OnNotificationSwitchCtelDelegate += TestNotification;

        Bind3PCtrl.s_AskUserCallback += ThirdPartyDataBack;

        if (m_GameVerLabel != null)
        {
            string url = string.Empty;

            url =  "Ver.R.";

            if (AppActiveStatus.MonoRef != null && !string.IsNullOrEmpty(AppActiveStatus.MonoRef.m_sBuildDate))
            {
                m_strBuildDateTime = AppActiveStatus.MonoRef.m_sBuildDate;
            }

            // For version "1.2.3", build date "B" and description "D" the label reads
            // "Ver.R.1.2.3(B)_D".
            m_GameVerLabel.text = url + DeviceInfo.GameRealVersion() + "(" + m_strBuildDateTime + ")_" + m_sVersionDescribe;
        }
    }

    void OnDisable()
    {
        EfficacyControler.SetLobbyBarPanelStatic(false);

        SoundCtrl.Instance.OnSoundSwitchCtelDelegate -= TestSound;
        NotificationCtrl.Instance.OnNotificationSwitchCtelDelegate -= TestNotification;

        Bind3PCtrl.s_AskUserCallback -= ThirdPartyDataBack;
    }

    /// <summary>
    /// Asks BuyCtrl to refresh undelivered purchases and queues the storage-receipt work once,
    /// using the Contains check to avoid a duplicate entry.
    /// </summary>
    public void RefreshTransaction()
    {
        BuyCtrl.Instance.RefreshUnreceiveGoods();
        if (!WorkOrderCtrl.Instance.m_LoadingOrder.Contains(WorkOrderCtrl.WorkName.STORAGE_RECEIPT))
        {
            WorkOrderCtrl.Instance.m_LoadingOrder.Add(WorkOrderCtrl.WorkName.STORAGE_RECEIPT);
        }

        // Outside the lobby, loading the lobby lets the queued work run there; in the lobby,
        // LobbyHost is asked to check its work directly.
        if (DragonCtrl.State != DragonCtrl.DragonState.LOBBY)
            LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.Lobby);
        else
            LobbyHost.MonoRef.RemoteCheckWork();
        ClickXButton(null);
    }
}
