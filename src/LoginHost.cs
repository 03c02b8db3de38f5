using System;
using UnityEngine;
using ALLAVEX;
using Ark;
using BeginnersGuide;
using Facebook.Unity;

public class LoginHost : MonoBehaviour
{
    public static Ark.ArkClient.LoginType s_TryLoginType = Ark.ArkClient.LoginType.Unknown;
    public static Ark.ArkClient.BindType s_TryBindType = Ark.ArkClient.BindType.Device;
    public static LoginInfo s_TryLoginInfo = null;
    public static bool s_bIsShowLoginPanel = false;
    public static bool s_bIsLoginWithRecord = false;
    private static bool s_bIsAppOpen = false;
    private static bool s_bIsFirstEnterLogin = false;
    public static bool s_bDebugForCnctCN = false;

    public static TimeStamper s_TimeStamper = new TimeStamper();
    public static float s_fDownloadTime = 0f;
    private Ark.ArkClient.LoginType m_LoginType = Ark.ArkClient.LoginType.Device;

    public GameObject m_LoadingPageObj;
    public GameObject m_LoginPageObj;

    //For music
    public AudioCtrlManager m_AudioCtrlManager;

    private bool m_bSettingAfterDeviceInfo;
    private bool m_bFirstUpdate;
    private bool m_bFirstWaitRound;
    private bool m_bIsLoginSuccess;
    public GameObject m_MultLangObj;
    private bool m_bIsLangInit;
    private bool m_bIsFBInit;

    public UILabel m_LoadingLabel;
    public UISprite m_LoadingbarSP;

    // Account credentials used for account login.
    public static string s_sIGSAC;
    public static string s_sIGSPW;

    private float m_fLoadRate
    {
        get { return m_LoadingbarSP.fillAmount; }

        set
        {
            m_LoadingbarSP.fillAmount = value;
            string loadingText = MultLang.GetText(MultLangSet.Comm, Txt.LOADING);
            if (string.IsNullOrEmpty(loadingText))
            {
                loadingText = "Loading ";
            }
            MultLang.SetLabel(m_LoadingLabel, loadingText + (value * 100f).ToString("N2") + "%");
        }
    }

    public GameObject m_TermsOfServiceObj = null;
    public GameObject m_TermsOfServiceAgreeObj = null;
    public GameObject m_TermsOfServiceCheckboxObj = null;

    //for connct country CN
    private float m_fCompareConnectTimer = 0f;
    private float m_fTotalConnectTimer = 0f;

    private Timer m_mediaSourceTimer = new Timer();
    private string[] m_sTermsOfServiceMultiLangUrl = null;
    private string m_sFBLoginStr = "";

    private string m_sNormalSite = "http://client.game-portal.example:8080/services/region/detect";
    private string m_sCNSite = "http://203.0.113.10:38019/services/region/detect";
    private int m_iTryTimes = 1;
    private float m_fCompareRateThreshold = 1.5f;

    private float m_fMoreWaitThreshold = 0.2f;

    private float m_fTotalWaitThreshold = 8f;
    private int m_iTermsVersion = 0;

    private Timer m_WaitFBInitCallbackTimer = new Timer();
    private bool m_bIsGetMediaSourceTimeOut
    {
        get
        {
            if (m_mediaSourceTimer.IsAbove(ArgsCtrl.Instance.m_fGetMediaSourceWaitTime))
            {
                return true;
            }
            return false;
        }
    }
    private bool m_bIsWaitFBInitCallbackTimeOut
    {
        get
        {
            if (m_WaitFBInitCallbackTimer.IsAbove(ArgsCtrl.Instance.m_fWaitFBInitCallbackTime))
            {
                return true;
            }
            return false;
        }
    }


    private bool m_bIsLogining = false;
    private bool m_bIsStartInit = false;

    void Awake()
    {

        if (Local.GetString(SaveType.ENV_MODE) == string.Empty)
        {
            Debug.LogError("no data Record Release_Mode");
            Local.SetString(SaveType.ENV_MODE, "Release_Mode");
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.FRIST_ENTER_APP);
        }
        else if (Local.GetString(SaveType.ENV_MODE) != "Release_Mode")
        {
            Debug.LogError("change to Release_Mode");
            Local.DeleteAll();
            Local.SetString(SaveType.ENV_MODE, "Release_Mode");
        }
        m_bFirstUpdate = true;

        DragonCtrl.State = DragonCtrl.DragonState.LOGIN;
        m_LoadingPageObj.SetActive(false);
        m_LoginPageObj.SetActive(false);

        Downloader.s_sDocumentFolder = Application.persistentDataPath;
        Downloader.s_sCacheFolder = Application.persistentDataPath;
        addNonBackupPath(Downloader.GetLocalPath(Downloader.FileType.AllaVexs));
        addNonBackupPath(Downloader.GetLocalPath(Downloader.FileType.AllaVexsZip));
        addNonBackupPath(Downloader.GetLocalPath(Downloader.FileType.Bundle));
        addNonBackupPath(Downloader.GetLocalPath(Downloader.FileType.BundleZip));
        addNonBackupPath(Downloader.GetLocalPath(Downloader.FileType.ADPic));
        addNonBackupPath(Downloader.GetLocalPath(Downloader.FileType.AchievementPic));

        BaseFunc.DeleteFileRecursiveFromDevice(Downloader.s_sDocumentFolder + "/Aristocrat");
        BaseFunc.DeleteFileRecursiveFromDevice(Downloader.s_sDocumentFolder + "/AristocratPic");
        BaseFunc.DeleteFileRecursiveFromDevice(Downloader.s_sDocumentFolder + "/AristocratZip");

        AndroidStub stub = AndroidStub.MonoRef;



        m_MultLangObj.SetActive(false);


        if (string.IsNullOrEmpty(Local.GetString(SaveType.MACIDFV)))
        {
            Local.SetString(SaveType.MACIDFV, Ark.ArkUtility.MacIDFV);
        }

        if (Local.GetString(SaveType.MACIDFV) == "00000000-0000-0000-0000-000000000000")
        {
            Local.SetString(SaveType.MACIDFV, Ark.ArkUtility.MacIDFV_FaFaFa);
        }

        if (Local.GetString(SaveType.MACIDFV) == "cd9e459ea708a948d5c2f5a6ca8838cf02:00:00:00:00:00")
        {
            Local.SetString(SaveType.MACIDFV, Ark.ArkUtility.MacIDFV_FaFaFa);
        }

        if (string.IsNullOrEmpty(Local.GetString(SaveType.JACKPOT_HUD_ID_CLEAR_RECORD)))
        {
            Local.DeleteKey(SaveType.JACKPOT_HUD_ID);

            Local.SetString(SaveType.JACKPOT_HUD_ID_CLEAR_RECORD, "Clear Already");
        }

        m_WaitFBInitCallbackTimer.Reset();
        if (FB.IsInitialized)
        {
            Debug.Log("s_bIsAppOpen: " + s_bIsAppOpen, Debug.PrintLevel.all);
            m_bIsFBInit = true;
            FB.Mobile.FetchDeferredAppLinkData(DeepLinkCallback);
        }
        else
        {
            m_sFBLoginStr = DeviceInfo.GetFBLoginStr();
            Debug.Log("sFBLoginStr: " + m_sFBLoginStr, Debug.PrintLevel.all);
            FB.Init(FBInitCallback);
        }

        // Init Language action at the latter
        if (!m_bIsLangInit)
        {
            m_bIsLangInit = true;
            SetLangInit();
            m_MultLangObj.SetActive(true);
        }

        WorkOrderCtrl.Instance.m_isShowQuestionnaieeBefore = false;
        HUDCtrl.Instance.IsFirstTime = true;
        if (JackpotNumberCount.MonoRef != null)
        {
            JackpotNumberCount.MonoRef.Clean();
        }

        DragonCtrl.s_DirectlySlotJsonData = null;
    }

    private void DeepLinkCallback(IAppLinkResult result)
    {

        try
        {
            Debug.Log("FB.Mobile.DeepLinkCallback Url:" + result.Url, Debug.PrintLevel.all);

            if (string.IsNullOrEmpty(result.TargetUrl) == false)
            {
                int iIndex = result.TargetUrl.IndexOf(ArgsCtrl.Instance.m_strFishDeepPath);
                if (iIndex != -1)
                {
                    ArgsCtrl.Instance.m_bIsFishDeepLink = true;
                    if (BeginnersGuideController.MonoRef != null)
                    {
                        BeginnersGuideController.MonoRef.DeepLinkToChangeFlow();
                    }
                }

            }

        }
        catch (Exception e)
        {
            Debug.LogError("TargetUrl parser error:" + e.ToString());
        }


        try
        {
            if (result.Extras != null)
            {
                foreach (string key in result.Extras.Keys)
                {
                    if (result.Extras[key] != null)
                    {

                    }
                }
            }

            if (result.ResultDictionary != null)
            {
                foreach (string key in result.ResultDictionary.Keys)
                {
                    if (result.ResultDictionary[key] != null)
                    {

                    }
                }
                if (result.ResultDictionary.ContainsKey("extras") && result.ResultDictionary["extras"] != null)
                {
                    JSON jsonExtra = new JSON();
                    jsonExtra.serialized = result.ResultDictionary["extras"].ToString();
                    JSON jsonDeep = jsonExtra.ToJSON("extras");
                    JSON jsonInfo = jsonDeep.ToJSON("deeplink_context");
                    string strCode = jsonInfo.ToString("promo_code");
                    ArgsCtrl.Instance.m_strDeepLinkGiftCode = strCode;
                    Debug.Log("FB.Mobile.DeepLinkCallback promo_code:" + strCode, Debug.PrintLevel.all);
                }
            }

        }
        catch (Exception e)
        {
            Debug.LogError("giftCode parser error:" + e.ToString());
        }

    }

    void Start()
    {
        string strOutsideCountry = string.Empty;
        string strCurrentRegion = string.Empty;

        m_fLoadRate = 0.0f;

        if ((!string.IsNullOrEmpty(strOutsideCountry) &&
            !string.IsNullOrEmpty(strCurrentRegion)) ||
            DownloadConfig.MonoRef.GetIsStableGlobal())
        {
            Debug.Log("Do not need to ping", Debug.PrintLevel.all);
            if (strOutsideCountry == "CN" && strCurrentRegion == "SH" &&
                DownloadConfig.MonoRef.GetIsStableGlobal() == false)
            {
                DownloadConfig.MonoRef.SetIsStableGlobal(false);
                DownloadConfig.MonoRef.SetIsCN(true);
            }
            else
            {
                DownloadConfig.MonoRef.SetIsStableGlobal(true);
                DownloadConfig.MonoRef.SetIsCN(false);
            }
        }
        else
        {
            Debug.Log("Do need to ping", Debug.PrintLevel.all);
            string strNet = Local.GetString(SaveType.CNCT_NORMAL_SITE);
            string strCNNet = Local.GetString(SaveType.CNCT_CN_SITE);

            m_sNormalSite = strNet == string.Empty ? m_sNormalSite : strNet;
            m_sCNSite = strCNNet == string.Empty ? m_sCNSite : strCNNet;
            int iSaveTryTimes = Local.GetInt(SaveType.CNCT_TRY_TIMES);
            float fSaveCmpThresold = Local.GetFloat(SaveType.CNCT_COMPARE_RATE_THRESHOLD);
            float fSaveMoreThresold = Local.GetFloat(SaveType.CNCT_MORE_WAIT_THRESHOLD);
            float fSaveTotalThresold = Local.GetFloat(SaveType.CNCT_TOTAL_WAIT_THRESHOLD);

            m_iTryTimes = (iSaveTryTimes > 0) ? iSaveTryTimes : m_iTryTimes;
            m_fCompareRateThreshold = (fSaveCmpThresold > 0) ? fSaveCmpThresold : m_fCompareRateThreshold;
            m_fMoreWaitThreshold = (fSaveMoreThresold > 0) ? fSaveMoreThresold : m_fMoreWaitThreshold;
            m_fTotalWaitThreshold = (fSaveTotalThresold > 0) ? fSaveTotalThresold : m_fTotalWaitThreshold;

            PingHost.MonoRef.PingServer(m_sNormalSite, m_iTryTimes);
            PingHost.MonoRef.PingCnServer(m_sCNSite, m_iTryTimes);
        }

        if (HUDManager.Instance != null)
        {
            HUDManager.Instance.PauseHUD(true);
        }
    }

    private void StartInit()
    {
        PopUpMessageCtrl.DestroyAllPopUpMessage();

        WaitCtrl.MonoRef.StartWait(CLIENT_PROTECT_TYPE.WAIT_NORMAL);

        if (ScreenCtrl.Instance.IsScreenPortrait == true)
        {
            ScreenCtrl.Instance.CheckScreenForce(SceneState.Login);
        }

        if (s_bIsAppOpen)
        {
            return;
        }

        s_bIsAppOpen = true;
        s_bIsFirstEnterLogin = true;
        UserData.Instance.Init();
        LevelUpCtrl.Instance.Init();
        NetCnct.Instance.Init();
        BuyCtrl.Instance.Init();
        LogCtrl.Instance.Init();
        Bind3PCtrl.Instance.Init();
        MachineDownloadManager.Instance.Init();
        SoundCtrl soundCtrl = SoundCtrl.Instance;
        ArgsCtrl.Instance.Init();
        ThirdPartyCtrl.Instance.Init();

        // Init Language action at the latter
        // LanguageType instance inited => json downloaded => ServerUrl inited
        LanguageCtrl.Instance.Init();
        TacoCtrl.Instance.Init();

        LogCtrl.Instance.SetEventBegin(EVENT_TIME_LOG_ID.OpenPage_EnterLobby, FlashContainerCommunicator.OpenPageTimeStamp);
        LogCtrl.Instance.SetEventBegin(EVENT_TIME_LOG_ID.OpenPage_UnityInited, FlashContainerCommunicator.OpenPageTimeStamp);
        LogCtrl.Instance.SetEventBegin(EVENT_TIME_LOG_ID.UnityInited_LoginComplete);

        m_TermsOfServiceObj.SetActive(false);
        m_TermsOfServiceAgreeObj.SetActive(false);
        m_TermsOfServiceCheckboxObj.SetActive(false);
    }

    private void FBInitCallback()
    {
        Debug.Log("FB Init done", Debug.PrintLevel.all);
        m_bIsFBInit = true;

        Debug.Log("FB.IsLoggedIn: " + FB.IsLoggedIn, Debug.PrintLevel.all);
        if (AccessToken.CurrentAccessToken != null)
        {
            Debug.Log("FB.UserId: " + AccessToken.CurrentAccessToken.UserId, Debug.PrintLevel.all);
        }

        //打FB Logi之前，先登入過Ark Client，再來打FBLogin要先登入到IGS後才看的到FB結果，Ark內部認為FB已登入，所以不再做FB Log In
      
        if (!string.IsNullOrEmpty(m_sFBLoginStr) && FB.IsLoggedIn)
        {
            Ark.ArkClient.LoginType loginType = Ark.ArkClient.LoginType.Facebook;
            Local.SetString(SaveType.LOGIN_TYPE, loginType.ToString());
        }
        else
        {
            m_sFBLoginStr = DeviceInfo.GetFBLoginStr();
            if (!string.IsNullOrEmpty(m_sFBLoginStr) && FB.IsLoggedIn)
            {
                Ark.ArkClient.LoginType loginType = Ark.ArkClient.LoginType.Facebook;
                Local.SetString(SaveType.LOGIN_TYPE, loginType.ToString());
            }
        }
             

        m_sFBLoginStr = string.Empty;

        FB.Mobile.FetchDeferredAppLinkData(DeepLinkCallback);
    }

    public static void SetLoginPanelShow()
    {
        s_TryLoginType = Ark.ArkClient.LoginType.Unknown;
        s_TryBindType = Ark.ArkClient.BindType.Device;
        s_bIsShowLoginPanel = true;
    }

    private bool LunachSetting()
    {
        bool bSave = false;
        bSave = Local.HasKey(SaveType.LOGIN_TYPE);

        if (bSave == false)
        {
            PrefabSingleton<CommSound>.Instance.setup();

            NotificationCtrl.Instance.SoundSwitch = true;
            SoundCtrl.Instance.SoundSwitch = true;
            if (BaseFunc.IsPadScale == true)
            {
                InGameCommunityCtrl.Instance.InGameCommunitySwitch = false;
            }
            else
            {
                InGameCommunityCtrl.Instance.InGameCommunitySwitch = true;
            }

            Invoke("startBGM", 0.1f);
        }
        else
        {
            if ((Local.HasKey(SaveType.NOTIFY_SET) == false))
            {
                NotificationCtrl.Instance.SoundSwitch = true;
            }
            else
            {
                NotificationCtrl.Instance.SoundSwitch = Convert.ToBoolean(Local.GetInt(SaveType.NOTIFY_SET));
            }

            if (Local.HasKey(SaveType.SOUND_OPEN) == false)
            {
                SoundCtrl.Instance.SoundSwitch = true;
            }
            else
            {
                SoundCtrl.Instance.SoundSwitch = Convert.ToBoolean(Local.GetInt(SaveType.SOUND_OPEN));
            }

            if (Local.HasKey(SaveType.INGAME_COMMUNITY_SET) == false)
            {
                if (BaseFunc.IsPadScale == true)
                {
                    InGameCommunityCtrl.Instance.InGameCommunitySwitch = false;
                }
                else
                {
                    InGameCommunityCtrl.Instance.InGameCommunitySwitch = true;
                }
            }
            else
            {
                InGameCommunityCtrl.Instance.InGameCommunitySwitch = Convert.ToBoolean(Local.GetInt(SaveType.INGAME_COMMUNITY_SET));
            }
            GameManager.Instance.m_bIsSoundOn = SoundCtrl.Instance.SoundSwitch;
        }

        return bSave;
    }


    void FixedUpdate()
    {
        if (!AndroidStub.IsAndroidInitFinished) { return; }

        if (!m_bIsStartInit)
        {
            m_bIsStartInit = true;
            StartInit();
        }

        m_fTotalConnectTimer += Time.fixedDeltaTime;
        if (!m_bSettingAfterDeviceInfo)
        {
            if (!string.IsNullOrEmpty(NetCnct.Instance.ClientChioseServerUrl))
            {
                m_bSettingAfterDeviceInfo = true;
                return;
            }

            string strOutsideCountry = string.Empty;
            string strCurrentRegion = string.Empty;

            strOutsideCountry = PingHost.MonoRef.GetCountry(m_sNormalSite);
            strCurrentRegion = PingHost.MonoRef.GetCountry(m_sCNSite);

            if (DownloadConfig.MonoRef.GetIsStableGlobal() || 
                DownloadConfig.MonoRef.GetIsCN())
            {
                m_bSettingAfterDeviceInfo = true;

                DownloadConfig.MonoRef.AllConfigStart();
            }
            else if (!string.IsNullOrEmpty(strOutsideCountry) ||
                !string.IsNullOrEmpty(strCurrentRegion))
            {
                if (strOutsideCountry == "CN" ||
                    strCurrentRegion == "CN")
                {
                    DownloadConfig.MonoRef.SetIsStableGlobal(false);
                    DownloadConfig.MonoRef.SetIsCN(true);
                    m_bIsFBInit = true;
                }
                else
                {
                    DownloadConfig.MonoRef.SetIsStableGlobal(true);
                    DownloadConfig.MonoRef.SetIsCN(false);
                }

                m_bSettingAfterDeviceInfo = true;


                DownloadConfig.MonoRef.AllConfigStart();

                if (!string.IsNullOrEmpty(strOutsideCountry))
                {
                    DeviceInfo.SendToAppier("setCity", "setCity", strOutsideCountry);
                }
                else if (!string.IsNullOrEmpty(strCurrentRegion))
                {
                    DeviceInfo.SendToAppier("setCity", "setCity", strCurrentRegion);
                }
            }
            else if (m_fTotalConnectTimer > m_fTotalWaitThreshold)
            {
                m_bSettingAfterDeviceInfo = true;
                if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_S &&
                    ArgsCtrl.Instance.m_CnAskNetwork == true)
                {
                    PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE,
                                                            Txt.ARE_YOU_IN_CHINA,
                                                            Txt.YES,
                                                            Txt.NO,
                                                            this.gameObject,
                                                            "DetectCN_Yes",
                                                            "DetectCN_No",
                                                            false,
                                                            true);
                }
                else
                {
                    DownloadConfig.MonoRef.SetIsStableGlobal(true);
                    DownloadConfig.MonoRef.SetIsCN(false);
                    DownloadConfig.MonoRef.AllConfigStart();
                }
            }
        }
        else
        {
            if (!m_bFirstWaitRound &&
                m_bIsFBInit &&
                StatusCtrl.MonoRef.IsDone &&
                AstHandler.Instance.IsInited &&
                !string.IsNullOrEmpty(NetCnct.Instance.ServerUrl) &&
                ArgsCtrl.Instance.IsInitDone)
            {
                m_bFirstWaitRound = true;

                WaitCtrl.MonoRef.CancelWait();
                WaitCtrl.MonoRef.CancelWaitForCreateMachine();
            }
        }

        if (!m_bIsFBInit && !m_bIsWaitFBInitCallbackTimeOut)
        {
            return;
        }



        if (StatusCtrl.MonoRef.IsDone &&
            AstHandler.Instance.IsInited &&
            !string.IsNullOrEmpty(NetCnct.Instance.ServerUrl) &&
            ArgsCtrl.Instance.IsInitDone)
        {
            if (!DeviceInfo.IsInitFinished() && !m_bIsGetMediaSourceTimeOut)
            {
                return;
            }


            if (m_bFirstUpdate)
            {
                m_bFirstUpdate = false;

                m_sTermsOfServiceMultiLangUrl = new string[] {
                        "https://www.game-portal.example/PrivacyTerms?lang=en",
                        "https://www.game-portal.example/PrivacyTerms?lang=zh_Hant",
                        "https://www.game-portal.example/PrivacyTerms?lang=zh_Hans" };

                m_TermsOfServiceObj.SetActive(true);
                m_TermsOfServiceAgreeObj.SetActive(true);
                m_TermsOfServiceCheckboxObj.SetActive(true);

                DragonCtrl.s_bIsAgreeTermsOfService = true;

                // Check if this user is in China which is switched Cn server for terms of service
                if(!string.IsNullOrEmpty(NetCnct.Instance.ClientChioseServerUrl))
                {
                    NetCnct.Instance.ServerUrl = NetCnct.Instance.ClientChioseServerUrl;
                    NetCnct.Instance.ClientChioseServerUrl = string.Empty;
                }


                if (s_bIsShowLoginPanel)
                {
                    Invoke("startBGM", 0.1f);
                    s_bIsShowLoginPanel = false;
                    ShowLoading(false);
                }
                else
                {
                    s_bIsLoginWithRecord = LunachSetting();
                    ShowLoading(s_bIsLoginWithRecord);

                    if (s_bIsLoginWithRecord)
                    {
                        LoginWithRecord();
                    }
                }
            }

            if (m_bIsLoginSuccess
                && AstHandler.Instance.IsInited
                && StatusCtrl.MonoRef.IsDone)
            {
                m_bIsLoginSuccess = false;
                LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.Lobby, true);
            }
        }

    }

    void DetectCN_Yes()
    {
        DownloadConfig.MonoRef.SetIsStableGlobal(false);
        DownloadConfig.MonoRef.SetIsCN(true);
        DownloadConfig.MonoRef.AllConfigStart();
    }

    void DetectCN_No()
    {
        DownloadConfig.MonoRef.SetIsStableGlobal(true);
        DownloadConfig.MonoRef.SetIsCN(false);
        DownloadConfig.MonoRef.AllConfigStart();
    }

    private void LoginWithRecord()
    {
        if (s_TryBindType == Ark.ArkClient.BindType.Facebook ||
            s_TryBindType == Ark.ArkClient.BindType.Twitter ||
            s_TryBindType == Ark.ArkClient.BindType.QQ ||
            s_TryBindType == Ark.ArkClient.BindType.DALVEREX ||
            s_TryBindType == Ark.ArkClient.BindType.WeChat)
        {
            NetCnct.Instance.Bind(s_TryBindType, s_TryLoginInfo);
            s_TryBindType = Ark.ArkClient.BindType.Device;
            s_TryLoginInfo = null;
        }
        else
        {
            Ark.ArkClient.LoginType enumLogin = Ark.ArkClient.LoginType.Unknown;
            string sLastLogin = Local.GetString(SaveType.LOGIN_TYPE);

            if (s_TryLoginType != Ark.ArkClient.LoginType.Unknown)
            {
                enumLogin = s_TryLoginType;
                Debug.LogError("s_TryLoginType: " + s_TryLoginType);
            }
            else
            {
                try
                {
                    enumLogin = (Ark.ArkClient.LoginType)Enum.Parse(typeof(Ark.ArkClient.LoginType), sLastLogin);
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                    enumLogin = Ark.ArkClient.LoginType.Device;
                }
            }

            m_LoginType = enumLogin;

            string dalverexAc = string.Empty;
            string dalverexPw = string.Empty;

            if (m_LoginType == Ark.ArkClient.LoginType.Facebook ||
                m_LoginType == Ark.ArkClient.LoginType.Twitter ||
                m_LoginType == Ark.ArkClient.LoginType.QQ ||
                m_LoginType == Ark.ArkClient.LoginType.WeChat)
            {

                bool fbInfoLogin = DownloadConfig.MonoRef.GetIsCN() || ArgsCtrl.Instance.m_isCanUseLocalFbInfoLogin ? true : false;

                if (m_LoginType == Ark.ArkClient.LoginType.Facebook && fbInfoLogin)
                {
                    string sFbUserId = Local.GetString(SaveType.F_USER_ID);
                    string sFbToken = Local.GetString(SaveType.F_TOKEN);
                    if (!string.IsNullOrEmpty(sFbUserId) && !string.IsNullOrEmpty(sFbToken))
                    {
                        s_TryLoginInfo = new LoginInfo();
                        s_TryLoginInfo.Set(Ark.ArkClient.LoginType.Facebook, sFbUserId, sFbToken);
                    }
                }

                WaitCtrl.MonoRef.StartWait(CLIENT_PROTECT_TYPE.WAIT_LOGIN_THIRDPARTY);
            }
            else if (m_LoginType == Ark.ArkClient.LoginType.DALVEREX)
            {
                dalverexAc = Local.GetString(SaveType.DALVEREX_AC);
                dalverexPw = Local.GetString(SaveType.DALVEREX_PW);
                if (!string.IsNullOrEmpty(dalverexPw))
                {
                    dalverexPw = BaseFunc.decodeAES(dalverexPw);
                }
            }
            else
            {
                WaitCtrl.MonoRef.StartWait(CLIENT_PROTECT_TYPE.WAIT_NORMAL);
            }

            if (m_LoginType == Ark.ArkClient.LoginType.DALVEREX)
            {
                NetCnetDALVEREXLogin(dalverexAc, dalverexPw, true);
            }
            else
            {
                NetCnct.Instance.Login(m_LoginType, s_TryLoginInfo, dalverexAc, dalverexPw);
            }

            s_TryLoginInfo = null;
        }
    }

    void OnEnable()
    {
        NetCnct.s_LoginCallback += LoginCallback;
    }

    void OnDisable()
    {
        NetCnct.s_LoginCallback -= LoginCallback;
    }

    public void LoginCallback(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
    {
        m_bIsLoginSuccess = true;

        LogCtrl.Instance.SetEventEnd(EVENT_TIME_LOG_ID.OpenPage_UnityInited);
        LogCtrl.Instance.SendEventToPartner(LogCtrl.PARTNER_EVENT_ID.CompletedRegistration, "Method", (float)s_TryLoginType);
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.COMPLETED_LOGIN);
        switch (s_TryLoginType)
        {
            case Ark.ArkClient.LoginType.Facebook:
                LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.LOG_IN_WITH_FACEBOOK);
                break;
            case Ark.ArkClient.LoginType.Twitter:
                LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.LOG_IN_WITH_TWITTER);
                break;
            case Ark.ArkClient.LoginType.QQ:
                LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.LOG_IN_WITH_QQ);
                break;
            case Ark.ArkClient.LoginType.DALVEREX:
                LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.LOG_IN_WITH_E_MAIL);
                break;
            case Ark.ArkClient.LoginType.WeChat:
                LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.LOG_IN_WITH_WECHAT);
                break;
            default:
                break;
        }

        WorkOrderCtrl.Instance.ResetWorkOrder();

    }

    public void FBLogin()
    {
        if (m_bIsLogining)
        {
            Debug.LogError("avoid not just call one times");
            return;
        }

        m_bIsLogining = true;

        Local.CleanFBLoinInfo();

        if (FB.IsInitialized)
        {
            Debug.Log("FB.LogOut", Debug.PrintLevel.all);
            FB.LogOut();
        }

        WaitCtrl.MonoRef.StartWait(CLIENT_PROTECT_TYPE.WAIT_LOGIN_THIRDPARTY);
        s_TryLoginType = Ark.ArkClient.LoginType.Facebook;
        NetCnct.Instance.Login(s_TryLoginType);
        ShowLoading(true);

    }

    /// <summary>
    /// Get Guest Token
    /// </summary>
    public void GuestOrDeviceLogin()
    {
        if (!string.IsNullOrEmpty(Local.GetString(SaveType.ARK_ID))
            && !string.IsNullOrEmpty(Local.GetString(SaveType.ARK_FROM_TOKEN)))
        {
            GuestLogin();
        }
        else
        {
            DeviceLogin();
        }

    }

    private void GuestLogin()
    {
        if (m_bIsLogining)
        {
            Debug.LogError("avoid not just call one times");
            return;
        }

        m_bIsLogining = true;

        WaitCtrl.MonoRef.StartWait(CLIENT_PROTECT_TYPE.WAIT_NORMAL);
        s_TryLoginType = Ark.ArkClient.LoginType.Guest;
        NetCnct.Instance.Login(s_TryLoginType);
        ShowLoading(true);
    }

    private void DeviceLogin()
    {
        if (m_bIsLogining)
        {
            Debug.LogError("avoid not just call one times");
            return;
        }

        m_bIsLogining = true;

        WaitCtrl.MonoRef.StartWait(CLIENT_PROTECT_TYPE.WAIT_NORMAL);
        s_TryLoginType = Ark.ArkClient.LoginType.Device;
        NetCnct.Instance.Login(s_TryLoginType);
        ShowLoading(true);
    }

    public void TwitterLogin()
    {
        if (m_bIsLogining)
        {
            Debug.LogError("avoid not just call one times");
            return;
        }

        m_bIsLogining = true;

        NetCnct.Instance.ArkClient.Logout();
        WaitCtrl.MonoRef.StartWait(CLIENT_PROTECT_TYPE.WAIT_LOGIN_THIRDPARTY);
        s_TryLoginType = Ark.ArkClient.LoginType.Twitter;
        NetCnct.Instance.Login(s_TryLoginType);
        ShowLoading(true);
    }

    public void I17GameLogin()
    {
        if (m_bIsLogining)
        {
            Debug.LogError("avoid not just call one times");
            return;
        }

        m_bIsLogining = true;

        NetCnct.Instance.ArkClient.Logout();
        WaitCtrl.MonoRef.StartWait(CLIENT_PROTECT_TYPE.WAIT_LOGIN_THIRDPARTY);
        s_TryLoginType = Ark.ArkClient.LoginType.I17;
        NetCnct.Instance.Login(s_TryLoginType);
        ShowLoading(true);
    }

    public void QQLogin()
    {
        if (m_bIsLogining)
        {
            Debug.LogError("avoid not just call one times");
            return;
        }

        m_bIsLogining = true;

        NetCnct.Instance.ArkClient.Logout();
        WaitCtrl.MonoRef.StartWait(CLIENT_PROTECT_TYPE.WAIT_LOGIN_THIRDPARTY);
        s_TryLoginType = Ark.ArkClient.LoginType.QQ;
        NetCnct.Instance.Login(s_TryLoginType);
        ShowLoading(true);
    }

    public void NetCnetDALVEREXLogin(string _Ac = "", string _Pw = "", bool _isRecord = false)
    {
        if (m_bIsLogining)
        {
            Debug.LogError("avoid not just call one times");
            return;
        }

        m_bIsLogining = true;

        string dalverexAc = _Ac;
        string dalverexPw = _Pw;

        s_sIGSAC = dalverexAc;
        s_sIGSPW = dalverexPw;

        s_TryLoginType = Ark.ArkClient.LoginType.DALVEREX;
        NetCnct.Instance.DALVEREXLogin(s_sIGSAC, s_sIGSPW);
    }

    public void DALVEREXRegisterAndLogin(string _Ac = "", string _Pw = "", bool _isRecord = false)
    {
        if (m_bIsLogining)
        {
            Debug.LogError("avoid not just call one times");
            return;
        }

        m_bIsLogining = true;

        string dalverexAc = _Ac;
        string dalverexPw = _Pw;

        s_sIGSAC = dalverexAc;
        s_sIGSPW = dalverexPw;

        s_TryLoginType = Ark.ArkClient.LoginType.DALVEREX;
        NetCnct.Instance.DALVEREXRegisterAndLogin(s_sIGSAC, s_sIGSPW, false);
    }

    public void DALVEREXLogin()
    {
        PopUpMessageCtrl.ShowLoginPanelMessage(PopUpMessageCtrl.LoginPanelType.DALVEREX_LOGIN_MESSGAE, this);
    }

    public void WeChatLogin()
    {
        if (m_bIsLogining)
        {
            Debug.LogError("avoid not just call one times");
            return;
        }

        m_bIsLogining = true;

        NetCnct.Instance.ArkClient.Logout();
        WaitCtrl.MonoRef.StartWait(CLIENT_PROTECT_TYPE.WAIT_LOGIN_THIRDPARTY);
        s_TryLoginType = Ark.ArkClient.LoginType.WeChat;
        NetCnct.Instance.Login(s_TryLoginType);
        ShowLoading(true);
    }

    public void HuaWeiLogin()
    {
        if (m_bIsLogining)
        {
            Debug.LogError("avoid not just call one times");
            return;
        }

        m_bIsLogining = true;

        NetCnct.Instance.ArkClient.Logout();
        WaitCtrl.MonoRef.StartWait(CLIENT_PROTECT_TYPE.WAIT_LOGIN_THIRDPARTY);
        s_TryLoginType = Ark.ArkClient.LoginType.Huawei;
        NetCnct.Instance.Login(s_TryLoginType);
        ShowLoading(true);
    }

    private void ShowLoading(bool bShow)
    {
        m_LoadingPageObj.SetActive(bShow);
        m_LoginPageObj.SetActive(!bShow);
    }

    private void SetLangInit()
    {
        // Init Client Language
        if (Local.HasKey(SaveType.LANGUAGE) == false)
        {
            string sLang = DeviceInfo.LocaleLanguage();
            if (string.IsNullOrEmpty(sLang) == false)
            {
                LanguageCtrl.Instance.DeviceLangToGameLang(sLang);
            }
            else
            {
                LanguageCtrl.Instance._LanguageType = LanguageCtrl.LanguageType.ENGLISH;
            }
        }
        else
        {
            LanguageCtrl.Instance._LanguageType = (LanguageCtrl.LanguageType)Local.GetInt(SaveType.LANGUAGE);
        }
    }



    void OnDestroy()
    {
        PopUpMessageCtrl.DestroyAllPopUpMessage();
        MachineDownloadManager.Instance.Reset();
        if (WaitCtrl.MonoRef != null)
        {
            WaitCtrl.MonoRef.CancelWait();
            WaitCtrl.MonoRef.CancelWaitForCreateMachine();
        }
        s_bIsFirstEnterLogin = false;

    }


    private void EditorSetting()
    {
    }

    private void startBGM()
    {
        CancelInvoke("startBGM");
        m_AudioCtrlManager.FadeInMusic("bgm", 1f, 0f, 1f, true);
    }

    private void addNonBackupPath(string strPath)
    {
#if (!UNITY_EDITOR && UNITY_IOS)
		DynamLib.excludeNoBackupPath(strPath);
#endif
    }


    #region Terms of Service
    public void SendGetTermsOfServiceDataCmd()
    {
        NetCnct.Instance.SendCmd(CMD.GET_TERMS_OF_SERVICE, null, GetTermsOfServiceDataCallBack);
    }

    private void GetTermsOfServiceDataCallBack(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
    {
        if (status != Ark.ArkClient.ResultStatus.SUCCESS)
        {
            Ark.ArkDebug.LogError("GetTermsOfServiceDataCallBack callback: sArkType=" + sArkType +
                " arkStatus=" + status.ToString() +
                " error=" + www.error);
            return;
        }

        try
        {
            JSON data = (JSON)cmdData["data"];

            if (data.ToBoolean("enable"))
            {
                JSON url = data.ToJSON("terms_url");

                m_iTermsVersion = data.ToInt("terms_version");

                m_sTermsOfServiceMultiLangUrl = new string[3];
                m_sTermsOfServiceMultiLangUrl[0] = url.ToString("en");
                m_sTermsOfServiceMultiLangUrl[1] = url.ToString("zh-Hant");
                m_sTermsOfServiceMultiLangUrl[2] = url.ToString("zh-Hans");

                GameObject termsPopup = PopUpMessageCtrl.ShowToolPanelPopUpMessage(PopUpMessageCtrl.ToolPanelType.TERMS_OF_SERVICE);
                termsPopup.GetComponentInChildren<TermsOfServiceWindow>().Init(m_sTermsOfServiceMultiLangUrl, m_iTermsVersion);

                WaitCtrl.MonoRef.CancelWait();
                WaitCtrl.MonoRef.CancelWaitForCreateMachine();
            }
            else
            {
                m_TermsOfServiceObj.SetActive(false);
                m_TermsOfServiceAgreeObj.SetActive(false);
                m_TermsOfServiceCheckboxObj.SetActive(false);
            }

            DragonCtrl.s_bIsAgreeTermsOfService = true;
        }
        catch (Exception)
        {
            DragonCtrl.s_bIsAgreeTermsOfService = true;
        }
    }

    /// <summary>
    /// 用WebView開啟服務條款網頁
    /// </summary>
    public void OpenTermsWindow()
    {
        if (m_sTermsOfServiceMultiLangUrl == null ||
            m_sTermsOfServiceMultiLangUrl.Length == 0)
        {
            return;
        }

        if (DownloadConfig.MonoRef.GetIsCN())
        {
            for (int i = 0; i < m_sTermsOfServiceMultiLangUrl.Length; i++)
            {
                m_sTermsOfServiceMultiLangUrl[i] = m_sTermsOfServiceMultiLangUrl[i].Replace(
                    "www.game-portal.example", "cn-portal.example:38088");
            }
        }

        GameObject termsPopup = PopUpMessageCtrl.ShowToolPanelPopUpMessage(PopUpMessageCtrl.ToolPanelType.TERMS_OF_SERVICE);
        termsPopup.GetComponentInChildren<TermsOfServiceWindow>().Init(m_sTermsOfServiceMultiLangUrl,
                m_iTermsVersion);


    }

    #endregion
}
