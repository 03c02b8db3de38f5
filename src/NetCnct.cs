/*
 * Wraps a single ArkClient to log players in or bind accounts through several login types, then
 * sends game and store commands and dispatches their replies. Login runs in two stages: Login or
 * Bind hands credentials to ArkClient, LoginCallback or BindThirdPartyCallback checks the Ark
 * result, and CmdLogin or CmdBindLogin sends a LOGIN or BIND_LOGIN command whose reply
 * CmdLoginCallback applies to UserData, local storage and the server clock. Game and store
 * commands go through SendCmd, which numbers each one, records it in m_SendCmdDic and routes its
 * reply to AllCmdCallback. That callback resends after server-side failures with a growing,
 * randomized delay, shows errors, then calls the caller's callback and feeds any data block to HUD
 * and event handlers. Commands other than LOGIN are refused until a successful login reply sets
 * m_bIsTokenAvailable, and an invalid-token reply clears it again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using Ark;
using ALLAVEX;
using PKTournament;



public class NetCnct
{

    /// <summary>
    /// This field, the client-chosen URL and the three social URLs are only stored and returned
    /// through their properties; every request in this class uses m_sServerUrl instead.
    /// </summary>
    string[] m_sBackupHostUrls;
    string m_sClientChioseServerUrl = string.Empty;
    string m_sSocialServerUrl = string.Empty;
    string m_sGlobalSocialServerUrl = string.Empty;
    string m_sCNSocialServerUrl = string.Empty;

    /// <summary>
    /// Raised from CmdLoginCallback with the full login-command reply, after UserData, the cookie
    /// and the server clock have been updated, so subscribers see the logged-in state. Being
    /// static, subscriptions outlive any single login.
    /// </summary>
    public static event Ark.ArkClient.ArkCallback s_LoginCallback = null;
    /// <summary>
    /// Created together with the type, so every field below already holds its initializer value
    /// when Instance is first read.
    /// </summary>
    static NetCnct s_instance = new NetCnct();

	/// <summary>
	/// One client object carries the Ark identity and connection for the whole session; its
	/// NetworkStatus gates every SendCmd.
	/// </summary>
	ArkClient m_ArkClient = new ArkClient();

	/// <summary>
	/// False until the first successful login reply. CmdLoginCallback passes its old value to
	/// LogCtrl.SetActive before setting it, so the first login of the process reports false and
	/// later relogins report true.
	/// </summary>
	bool m_bIsAlreadyLogin = false;
	/// <summary>
	/// Set to true only by a zero-status login reply in CmdLoginCallback; nothing in this class
	/// sets it back to false.
	/// </summary>
	bool m_bIsLogin = false;
	/// <summary>
	/// Set by Login and Bind and cleared only when LoginCallback or BindThirdPartyCallback accept
	/// the Ark result or find a blocked account. Failure paths leave it true, and while it is true
	/// SendCmdWaitForSec drops its delayed send.
	/// </summary>
	bool m_bLogining = false;
	/// <summary>
	/// Token gate for SendCmd: true after a zero-status login reply, false again when a command
	/// that is not ignore-level gets InvalidToken or status 5.
	/// </summary>
	bool m_bIsTokenAvailable = false;
	/// <summary>
	/// Set for third-party types in Login and Bind and exposed as IsThirdPartyLogining; cleared on
	/// the same paths that clear m_bLogining, not on failures.
	/// </summary>
	bool m_bThirdPartyLogining = false;
	/// <summary>
	/// Target of every ArkClient login, bind and register call here, and sent in the login payload
	/// as contect_url. CmdLoginCallback compares it with m_sCNServerUrl to choose the CNCT_PROXY
	/// label.
	/// </summary>
	string m_sServerUrl = string.Empty;
	string m_sGlobalServerUrl = string.Empty;
	string m_sCNServerUrl = string.Empty;
	/// <summary>
	/// Serial of the last command. SendCmd pre-increments it, so the first command goes out as "1";
	/// its string form keys m_SendCmdDic and travels with the request so the reply can be matched.
	/// </summary>
	uint m_uiCmdSn = 0;

    /// <summary>
    /// Resend delay per attempt: slot 0 for the first resend, 1 for the second, 2 for every later
    /// one. Resend waits the base plus a random extra up to m_fResendDuringExtraMax at the same
    /// slot, so with these defaults the waits are 0.5–1 s, 5–8 s, then 10–14 s. InitConfigData
    /// overwrites all three slots of both arrays.
    /// </summary>
    float[] m_fResendDuringBase = new float[] { 0.5f, 5f, 10f };	//second
	float[] m_fResendDuringExtraMax = new float[] { 0.5f, 3f, 4f }; //second
    /// <summary>
    /// Default wait for SendCmdWaitForSec when it is given 0; the Max value below is the number of
    /// seconds after which repeated delayed sends of one command give up with error 777.
    /// </summary>
    float m_fResendnCubeDuring = 0.1f;
	/// <summary>
	/// Resending stops once a command's resend count exceeds this or its timer passes
	/// m_fResendDuringMax seconds, whichever comes first; see HandleResendAndReconnect.
	/// </summary>
	int m_iResendTimesMax = 3;
	float m_fResendDuringMax = 45f; //second
    float m_fResendnCubeDuringMax = 20f;
	float m_fTotalWaitTime_TokenValid = 0;
    /// <summary>
    /// LOGIN_ERROR popups are shown while ErrorMessage.GetShowCount is below this; at the limit
    /// ShowErrorMessage sends the player back to the login scene instead.
    /// </summary>
    int m_iErrorMsgShowTimesMax = 3;

	/// <summary>
	/// Commands awaiting a reply, keyed by serial string. SendCmd adds entries, Resend reads them
	/// and AllCmdCallback removes them on a final outcome. Login and Bind clear the table, so
	/// replies to commands sent before a relogin find no entry and are dropped.
	/// </summary>
	Dictionary<string, CmdData> m_SendCmdDic = new Dictionary<string, CmdData>();

    /// <summary>
    /// Tracks one command being sent through SendCmdWaitForSec, so repeated calls for the same
    /// command share one timer; AllCmdCallback clears it when a final reply for that command name
    /// arrives.
    /// </summary>
    CmdData m_ResendCmdData = null;

	public static NetCnct Instance
	{
		get
		{
			return s_instance;
		}
	}

	public bool IsLogin
	{
		get
		{
			return m_bIsLogin;
		}
	}

	public string ArkID
	{
		get
		{
			return m_ArkClient.ArkId;
		}
	}

	public string ArkToken
	{
		get
		{
			return m_ArkClient.ArkToken;
		}
	}

	public string ArkFromToken
	{
		get
		{
			return m_ArkClient.FromToken;
		}
	}

	public string ServerUrl
	{
		get
		{
			return m_sServerUrl;
		}
		set
		{
			m_sServerUrl = value;
		}
	}

	public string GlobalServerUrl
	{
		get
		{
			return m_sGlobalServerUrl;
		}
		set
		{
			m_sGlobalServerUrl = value;
		}
	}

	/// <summary>
	/// Used by CmdLoginCallback only as a comparison value for choosing the proxy label.
	/// </summary>
	public string CNServerUrl
	{
		get
		{
			return m_sCNServerUrl;
		}
		set
		{
			m_sCNServerUrl = value;
		}
	}

	public bool IsThirdPartyLogining
	{
		get
		{
			return m_bThirdPartyLogining;
		}
	}

    public ArkClient ArkClient
    {
        get
        {
            return m_ArkClient;
        }
    }

	/// <summary>
	/// Chosen by Login or Bind. CmdLogin and CmdBindLogin switch on it to attach third-party data,
	/// and the Add*Data methods send its lower-cased name as third_party_type.
	/// </summary>
	public ArkClient.LoginType m_LoginType = ArkClient.LoginType.Device;

	UserData m_user = UserData.Instance;

    /// <summary>
    /// Failure counts for IGNORE and IGNORE_BUT_RETRY commands only. Once a count reaches
    /// ArgsCtrl's m_iBamCmdFailThreshold, SendCmd refuses that command until ClearBanCMDDic empties
    /// the table.
    /// </summary>
    Dictionary<CMD,int> m_BanCMDDic = new Dictionary<CMD,int>();

	/// <summary>
	/// Taken from the login reply's dalverex_cookie and attached by SendCmd to every command except
	/// LOGIN; empty until a login reply provides it.
	/// </summary>
	string m_sDALVEREXCookie = string.Empty;
    public string DALVEREXCookie
    {
        get
        {
            return m_sDALVEREXCookie;
        }
    }
    public string ClientChioseServerUrl
    {
        get
        {
            return m_sClientChioseServerUrl;
        }
        set
        {
            m_sClientChioseServerUrl = value;
        }
    }
    public string[] BackupHostUrls
    {
        get
        {
            return m_sBackupHostUrls;
        }
        set
        {
            m_sBackupHostUrls = value;
        }
    }
    public string SocialServerUrl
    {
        get
        {
            return m_sSocialServerUrl;
        }
        set
        {
            m_sSocialServerUrl = value;
        }
    }
    public string GlobalSocialServerUrl
    {
        get
        {
            return m_sGlobalSocialServerUrl;
        }
        set
        {
            m_sGlobalSocialServerUrl = value;
        }
    }
    public string CNSocialServerUrl
    {
        get
        {
            return m_sCNSocialServerUrl;
        }
        set
        {
            m_sCNSocialServerUrl = value;
        }
    }

    /// <summary>
    /// Reset with the server time at login; GetServerTimeStamper10, GetServerTimeStamper16 and
    /// GetBaseTimeFromServer read from it.
    /// </summary>
    TimeStamper m_ServerTimeStamper = new TimeStamper();

	/// <summary>
	/// Filled by LoginCallback from the Ark login result; AddDALVEREXData uses m_ArkID. These
	/// differ from the ArkID and ArkToken properties, which read m_ArkClient directly.
	/// </summary>
	string m_ArkID = string.Empty, m_ArkToken = string.Empty;

	

	public void Init()
    {
        
    }

    /// <summary>
    /// Replaces the resend, error-count and delayed-send defaults from a config JSON. Each pair of
    /// keys fills one slot of the base and extra arrays, so the first, second and all later resend
    /// delays can be tuned separately.
    /// </summary>
    public void InitConfigData(JSON dataJson)
    {
        m_fResendDuringBase[0] = dataJson.ToFloat("resend1st_during_base");
        m_fResendDuringExtraMax[0] = dataJson.ToFloat("resend1st_during_extra_max");

        m_fResendDuringBase[1] = dataJson.ToFloat("resend2nd_during_base");
        m_fResendDuringExtraMax[1] = dataJson.ToFloat("resend2nd_during_extra_max");

        m_fResendDuringBase[2] = dataJson.ToFloat("resend_during_base");
        m_fResendDuringExtraMax[2] = dataJson.ToFloat("resend_during_extra_max");

        m_iResendTimesMax = dataJson.ToInt("resend_times_max");
        m_fResendDuringMax = dataJson.ToFloat("resend_total_during_max");

        m_iErrorMsgShowTimesMax = dataJson.ToInt("errormsg_times_max");

        m_fResendnCubeDuring = dataJson.ToFloat("resend_ncube_during");
        m_fResendnCubeDuringMax = dataJson.ToFloat("resend_ncube_during_max");
    }

    /// <summary>
    /// Lifts every command ban, so ignore-level commands that reached the failure threshold can be
    /// sent again.
    /// </summary>
    public void ClearBanCMDDic()
    {
        m_BanCMDDic.Clear();
    }

    /// <summary>
    /// Read by DALVEREXRegisterAndBindCallback to choose its branch and reset to false there after
    /// the bind-mode branch runs.
    /// </summary>
    public bool m_isBind=false;

    /// <summary>
    /// Registers the account on m_sServerUrl and only chooses the follow-up: the login callback
    /// goes on to DALVEREXLogin, the bind callback either reports the register result or binds.
    /// </summary>
    public void DALVEREXRegisterAndLogin(string _sAccount, string _sPassword, bool _isBind = false)
    {
        if (_isBind == false)
        {
            m_ArkClient.DALVEREXRegister(DALVEREXRegisterAndLoginCallback, m_sServerUrl, _sAccount, _sPassword, ArgsCtrl.Instance.m_fCmdTimeout, null);
        }
        else
        {
            m_ArkClient.DALVEREXRegister(DALVEREXRegisterAndBindCallback, m_sServerUrl, _sAccount, _sPassword, ArgsCtrl.Instance.m_fCmdTimeout, null);
        }
    }

    /// <summary>
    /// Handles the register reply on the login path by registerStatus: 0 shows the new-account
    /// panel, 2 shows the too-many-accounts message, and any other value, 1 and 3 included, goes on
    /// to DALVEREXLogin with the stored credentials. A failed request shows a LOGIN_NET_ERROR
    /// instead.
    /// </summary>
    private void DALVEREXRegisterAndLoginCallback(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
    {
        if (status != ArkClient.ResultStatus.Success)
        {
			ArkDebug.LogError("dalverexRegisterCallback: arkType=" + arkType + " arkStatus="+status+" error=" + (www == null ? "www null" : www.error));

            ShowErrorMessage(ErrorType.LOGIN_NET_ERROR, arkData, (int)status, www);
        }
        else
        {
            int vstatus = -1;
            vstatus = Convert.ToInt32(arkData["registerStatus"]);
            if (vstatus == 0)
            {
                PopUpMessageCtrl.ShowLoginPanelMessage(PopUpMessageCtrl.LoginPanelType.DALVEREX_NEW_ACCOUNT_MESSAGE);
            }
            else if (vstatus == 1 || vstatus == 3)
            {
                DALVEREXLogin();
            }
            else if (vstatus == 2)
            {
                Debug.Log("this device has too many account", Debug.PrintLevel.all);
                PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, MultLang.GetText(MultLangSet.Comm, Txt.EMAIL_ACCOUNT_MAX_COUNT));
            }
            else
            {
                DALVEREXLogin();
            }
        }
    }

    /// <summary>
    /// Handles the register reply on the bind path; a failed request is reported the same way as on
    /// the login path.
    /// </summary>
    private void DALVEREXRegisterAndBindCallback(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
    {
        if (status != ArkClient.ResultStatus.Success)
        {
			ArkDebug.LogError("dalverexRegisterCallback: arkType=" + arkType + " arkStatus=" + status + " error=" + (www == null ? "www null" : www.error));
            ShowErrorMessage(ErrorType.LOGIN_NET_ERROR, arkData, (int)status, www);
        }
        else
        {
            int vstatus = Convert.ToInt32(arkData["registerStatus"]);
            // m_isBind chooses between reporting the register result and binding the account with
            // the stored DALVEREX credentials.
            if (m_isBind)
            {
                if (vstatus == 0)
                {
                    PopUpMessageCtrl.ShowLoginPanelMessage(PopUpMessageCtrl.LoginPanelType.DALVEREX_NEW_ACCOUNT_MESSAGE);
                }
                else if (vstatus == 2)
                {
                    Debug.Log("this device has too many account", Debug.PrintLevel.all);
                    PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, MultLang.GetText(MultLangSet.Comm, Txt.EMAIL_ACCOUNT_MAX_COUNT));
                }
                else
                {
                    // Any status other than 0 and 2 hands over to Bind3PCtrl with the stored
                    // account name.
                    Bind3PCtrl.Instance.GetDALVEREXData(LoginHost.s_sIGSAC);
                }
                m_isBind = false;
            }
            else
            {
                // Binds the current Ark identity with the stored account and password;
                // BindThirdPartyCallback then continues to CmdBindLogin.
                m_ArkClient.DALVEREXBind(BindThirdPartyCallback, LoginHost.s_sIGSAC, LoginHost.s_sIGSPW, ArgsCtrl.Instance.m_fCmdTimeout, null);
            }
            
        }
    }


    /// <summary>
    /// Login specially for dalverex platform, these data used to do permission authorization.
    /// </summary>
    /// <param name="_sAccount"> Login account, "" means Login with device ID.</param>
    /// <param name="_sPassword"> Login password, "" means use Token to replace password value </param>
    public void DALVEREXLogin(string _sAccount = "", string _sPassword = "")
    {
        if (string.IsNullOrEmpty(_sAccount))
        {
            _sAccount = LoginHost.s_sIGSAC;
        }
        if (string.IsNullOrEmpty(_sPassword))
        {
            _sPassword = LoginHost.s_sIGSPW;
        }

        // Login starts no wait of its own; CmdLoginCallback cancels this one when the login
        // command returns a non-zero status.
        WaitCtrl.MonoRef.StartWait(CLIENT_PROTECT_TYPE.WAIT_LOGIN_THIRDPARTY);
        // Recording DALVEREX as the attempted type makes LoginCallback and BindThirdPartyCallback
        // answer a missing id or token with the login panel's error message instead of the generic
        // error dialog.
        LoginHost.s_TryLoginType = ArkClient.LoginType.DALVEREX;
        Instance.Login(LoginHost.s_TryLoginType, null, _sAccount, _sPassword);
    }


    /// <summary>
    /// Login specially for ARK platform, these data used to do permission authorization.
    /// </summary>
    /// <param name="vLoginType"> Login to Ark by device, facebook or Guest.</param>
    /// <param name="vLoginInfo"> Login data returned by by the third party sdk</param>
    /// <param name="_sDALVEREXAccount"> Login dalverex with param</param>
    /// <param name="_sDALVEREXPassword"> Login dalverex with param</param>
    public void Login(ArkClient.LoginType vLoginType, LoginInfo vLoginInfo = null, string _sDALVEREXAccount = "", string _sDALVEREXPassword = "", string _sDALVEREXEncrypPassword = "")
    {
        m_LoginType = vLoginType;
        // Each attempt starts fresh: Facebook profile data and bind mode are dropped, and pending
        // commands are forgotten, so AllCmdCallback ignores their late replies.
        m_FBJson = null;
        m_bFBBind = false;
        JSON loginDataJS = null;
        m_SendCmdDic.Clear();
        m_bLogining = true;
        // Credentials for a different type than the one requested are discarded, so the switch
        // takes that type's no-credentials branch.
        if (vLoginInfo != null && vLoginInfo.Type != m_LoginType)
        {
            Debug.LogError("Error m_LoginType:" + m_LoginType + ", vLoginInfo.Type: " + vLoginInfo.Type);
            vLoginInfo = null;
        }

        // Each case either hands off to ArkClient and returns, or breaks when it lacks
        // credentials, leaving the generic m_ArkClient.Login call at the end. Example: Guest with
        // a saved ARK_ID but no ARK_FROM_TOKEN breaks and is logged in through the generic call.
        switch (m_LoginType)
        {
            case ArkClient.LoginType.DALVEREX:
                m_bThirdPartyLogining = true;
                // An encrypted password selects ArkLogin; otherwise the plain account and password
                // go to ArkClient.Login. DALVEREXLogin never passes one, so it always takes the
                // plain call.
                if (string.IsNullOrEmpty(_sDALVEREXEncrypPassword))
                {
                    m_ArkClient.Login(LoginCallback, m_sServerUrl, ArkClient.LoginType.DALVEREX, ArgsCtrl.Instance.m_fCmdTimeout, loginDataJS, _sDALVEREXAccount, _sDALVEREXPassword);
                }
                else
                {
                    m_ArkClient.ArkLogin(LoginCallback, m_sServerUrl, "dalverex", _sDALVEREXAccount, _sDALVEREXEncrypPassword, ArgsCtrl.Instance.m_fCmdTimeout, null);
                }
                return;
            case ArkClient.LoginType.QQ:
                m_bThirdPartyLogining = true;
                if (vLoginInfo != null)
                {
                    m_ArkClient.ArkLogin(LoginCallback, m_sServerUrl, "qq", vLoginInfo.ID, vLoginInfo.Token, ArgsCtrl.Instance.m_fCmdTimeout, null);
                    return;
                }
                break;
            case ArkClient.LoginType.Twitter:
                m_bThirdPartyLogining = true;
                if (vLoginInfo != null)
                {
                    m_ArkClient.ArkLogin(LoginCallback, m_sServerUrl, "twitter", vLoginInfo.ID, vLoginInfo.Token, ArgsCtrl.Instance.m_fCmdTimeout, null);
                    return;
                }
                break;
            case ArkClient.LoginType.Facebook:
                m_bThirdPartyLogining = true;
                if (vLoginInfo != null)
                {
                    Debug.LogError("use facebook vLoginInfo data login");
                    m_ArkClient.ArkLogin(LoginCallback, m_sServerUrl, "facebook", vLoginInfo.ID, vLoginInfo.Token, ArgsCtrl.Instance.m_fCmdTimeout, null);
                }
                else if (FB.IsLoggedIn)
                {
                    Debug.LogError("FB.IsLoggedIn: " + FB.IsLoggedIn);
                    if (Facebook.Unity.AccessToken.CurrentAccessToken != null)
                    {
                        Debug.LogError("AccessToken.CurrentAccessToken.UserId: " + Facebook.Unity.AccessToken.CurrentAccessToken.UserId + ", ExpiresAt: " + Facebook.Unity.AccessToken.CurrentAccessToken.ExpirationTime.ToLongTimeString());
                    }
                    GetFBData();
                }
                else
                {
                    Bind3PCtrl.s_FBLoginCallback += FBLoginResult;
                    Bind3PCtrl.Instance.GetFBLogin();
                }
                return;
            case ArkClient.LoginType.Device:
                // A saved device key is sent as both id and token; without it the generic login
                // below gets the same key lookup as its last argument.
                if (Local.HasKey(SaveType.MACIDFV))
                {
                    m_ArkClient.ArkLogin(LoginCallback, m_sServerUrl, "android", Local.GetString(SaveType.MACIDFV), Local.GetString(SaveType.MACIDFV), ArgsCtrl.Instance.m_fCmdTimeout, null);
                    return;
                }
                break;
            case ArkClient.LoginType.Guest:
                // Needs both the id and the from-token that a previous guest login saved.
                // CmdLoginCallback saves them, and deletes them when that Ark id is later logged
                // in through another type.
                if (Local.HasKey(SaveType.ARK_ID) && Local.HasKey(SaveType.ARK_FROM_TOKEN))
                {
                    m_ArkClient.ArkLogin(LoginCallback, m_sServerUrl, "guest", Local.GetString(SaveType.ARK_ID), Local.GetString(SaveType.ARK_FROM_TOKEN), ArgsCtrl.Instance.m_fCmdTimeout, null);
                    return;
                }
                break;
            case ArkClient.LoginType.WeChat:
                m_bThirdPartyLogining = true;
                // A new player uses ArkClient.Login; an existing one uses passed credentials if
                // any, otherwise OldPlayerLogin. Every branch returns.
                if (m_ArkClient.IsNewPlayer)
                {
                    m_ArkClient.Login(LoginCallback, m_sServerUrl, ArkClient.LoginType.WeChat, ArgsCtrl.Instance.m_fCmdTimeout);
                }
                else if (vLoginInfo != null)
                {
                    m_ArkClient.ArkLogin(LoginCallback, m_sServerUrl, "wechat", vLoginInfo.ID, vLoginInfo.Token, ArgsCtrl.Instance.m_fCmdTimeout, null);
                }
                else
                {
                    m_ArkClient.OldPlayerLogin(LoginCallback, m_sServerUrl, ArgsCtrl.Instance.m_fCmdTimeout, null);
                }
                return;
            case ArkClient.LoginType.I17:
                m_bThirdPartyLogining = true;
                // I17 with credentials still goes through ArkClient.Login rather than ArkLogin;
                // without credentials it reaches the generic call below with extra arguments.
                if (vLoginInfo != null)
                {
                    m_ArkClient.Login(LoginCallback, m_sServerUrl, ArkClient.LoginType.I17, ArgsCtrl.Instance.m_fCmdTimeout);
                    return;
                }
                break;
            case ArkClient.LoginType.Huawei:
                m_bThirdPartyLogining = true;
                if (vLoginInfo != null)
                {
                    m_ArkClient.ArkLogin(LoginCallback, m_sServerUrl, "huawei", vLoginInfo.ID, vLoginInfo.Token, ArgsCtrl.Instance.m_fCmdTimeout, null);
                }
                else
                {
                    m_ArkClient.Login(LoginCallback, m_sServerUrl, ArkClient.LoginType.Huawei, ArgsCtrl.Instance.m_fCmdTimeout);
                }
                return;
        }

        // Among QQ paths, only QQ without credentials gets here; the QQ session is logged out
        // first, and any exception is logged so the login still proceeds.
        if (m_LoginType == ArkClient.LoginType.QQ)
        {
            try
            {
                Instance.ArkClient.QQLogout();
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.ToString());
            }
        }
        // Reached by QQ, Twitter, I17, Device and Guest without usable credentials, and by any
        // type the switch does not list.
        m_ArkClient.Login(LoginCallback, m_sServerUrl, m_LoginType, ArgsCtrl.Instance.m_fCmdTimeout, loginDataJS, _sDALVEREXAccount, _sDALVEREXPassword, Local.GetString(SaveType.MACIDFV));

    }
	
    /// <summary>
    /// One-shot handler: it unsubscribes first so a later Facebook login does not re-enter it, then
    /// continues with GetFBData on success or returns to the login scene on failure.
    /// </summary>
    void FBLoginResult(bool bLogin)
    {
        Bind3PCtrl.s_FBLoginCallback -= FBLoginResult;
        if (bLogin)
        {
            GetFBData();
        }
        else
        {
            BackToLoginScene();
        }
    }

    /// <summary>
    /// Sends the Facebook identity to Ark and, separately, requests the user's profile through
    /// FB.API. With a user id and token string present it calls ArkBind or ArkLogin with them;
    /// otherwise ArkClient runs its own Facebook flow with the listed scope. m_bFBBind picks bind
    /// over login. The profile request runs even when the Ark call throws, and its reply lands in
    /// GetFBDataCallback.
    /// </summary>
    void GetFBData()
    {
        Dictionary<string, string> query = new Dictionary<string, string>();
        query.Add("fields", "id,name,email,birthday,gender,permissions");
        try
        {
			if(!string.IsNullOrEmpty(Facebook.Unity.AccessToken.CurrentAccessToken.UserId) && !string.IsNullOrEmpty(Facebook.Unity.AccessToken.CurrentAccessToken.TokenString))
			{
				if (m_bFBBind)
				{
					m_ArkClient.ArkBind(BindThirdPartyCallback, m_sServerUrl, "facebook", Facebook.Unity.AccessToken.CurrentAccessToken.UserId, Facebook.Unity.AccessToken.CurrentAccessToken.TokenString, ArgsCtrl.Instance.m_fCmdTimeout, null);
				}
				else
				{
					m_ArkClient.ArkLogin(LoginCallback, m_sServerUrl, "facebook", Facebook.Unity.AccessToken.CurrentAccessToken.UserId, Facebook.Unity.AccessToken.CurrentAccessToken.TokenString, ArgsCtrl.Instance.m_fCmdTimeout, null);
				}
			}
			else
			{
				JSON vLoginDataJS = new JSON ();
				vLoginDataJS.fields.Add ("facebook_login_scope", "user_friends,email,user_birthday");
				if (m_bFBBind)
				{
					m_ArkClient.Bind (BindThirdPartyCallback, ArkClient.BindType.Facebook, ArgsCtrl.Instance.m_fCmdTimeout, vLoginDataJS, "", "");
				}
				else
				{
					m_ArkClient.Login (LoginCallback, m_sServerUrl, m_LoginType, ArgsCtrl.Instance.m_fCmdTimeout, vLoginDataJS);
				}
				m_bFBBind = false;
			}
        }
        catch(Exception e)
        {
            Debug.LogError("FB Login"+e.ToString());
        }

        FB.API("me", Facebook.Unity.HttpMethod.GET, GetFBDataCallback, query);

    }
    /// <summary>
    /// Keeps the profile only when it includes a permissions block, making it the m_FBJson that
    /// AddFBData reads; any entry named publish_actions sets the user's publish permission flag.
    /// Parse errors are logged and leave m_FBJson unchanged.
    /// </summary>
    void GetFBDataCallback(Facebook.Unity.IResult result)
    {
		try
		{
		    JSON _json = new JSON();
		    _json.serialized = result.RawResult;
		    Debug.LogError("GetFBDataCallback: " + _json.serialized);
		    if (_json.fields.ContainsKey("permissions"))
		    {
		        m_FBJson = _json;
		        JSON[] permissions = _json.ToJSON("permissions").ToArray<JSON>("data");
		        if(permissions != null)
		        {
		            for (int i = 0; i < permissions.Length; ++i)
		            {
		                if ("publish_actions" == permissions[i].ToString("permission"))
		                {
		                    UserData.Instance.m_bPublishPermission = true;
		                }
		            }                
		        }
		    }
		}
		catch(System.Exception ex)
		{
			Debug.LogError("GetFBDataCallback Exception: " + ex.ToString());
		}
    }

    /// <summary>
    /// Starts linking a third-party account, mirroring Login: it resets the same state, checks that
    /// passed credentials match the bind type, and sets m_LoginType so CmdBindLogin later attaches
    /// the right profile data. Results arrive in BindThirdPartyCallback.
    /// </summary>
    public void Bind(ArkClient.BindType vBindType, LoginInfo vLoginInfo = null)
    {
        Debug.Log("Bind: " + vBindType, Debug.PrintLevel.all);
        m_FBJson = null;
        m_bFBBind = false;
        m_SendCmdDic.Clear();
        m_bLogining = true;
        if (vLoginInfo != null)
        {
            // A matching pair only logs. Any mismatch, including a type with no branch here,
            // discards the credentials.
            if (vBindType == ArkClient.BindType.Facebook
                && vLoginInfo.Type == ArkClient.LoginType.Facebook)
            {
                Debug.Log("vLoginInfo.Type: " + vLoginInfo.Type, Debug.PrintLevel.all);
            }
            else if (vBindType == ArkClient.BindType.Twitter
                && vLoginInfo.Type == ArkClient.LoginType.Twitter)
            {
                Debug.Log("vLoginInfo.Type: " + vLoginInfo.Type, Debug.PrintLevel.all);
            }
            else if (vBindType == ArkClient.BindType.QQ
                && vLoginInfo.Type == ArkClient.LoginType.QQ)
            {
                Debug.Log("vLoginInfo.Type: " + vLoginInfo.Type, Debug.PrintLevel.all);
            }
            else if (vBindType == ArkClient.BindType.DALVEREX
                && vLoginInfo.Type == ArkClient.LoginType.DALVEREX)
            {
                Debug.Log("vLoginInfo.Type: " + vLoginInfo.Type, Debug.PrintLevel.all);
            }
            else if (vBindType == ArkClient.BindType.WeChat
                && vLoginInfo.Type == ArkClient.LoginType.WeChat)
            {
                Debug.Log("vLoginInfo.Type: " + vLoginInfo.Type, Debug.PrintLevel.all);
            }
            else if (vBindType == ArkClient.BindType.Huawei
                && vLoginInfo.Type == ArkClient.LoginType.Huawei)
            {
                Debug.Log("vLoginInfo.Type: " + vLoginInfo.Type, Debug.PrintLevel.all);
            }
            else
            {
                Debug.LogError("Error vBindType:" + vBindType + ", vLoginInfo.Type: " + vLoginInfo.Type);
                vLoginInfo = null;
            }
        }

        switch (vBindType)
        {
            case ArkClient.BindType.Twitter:
                m_LoginType = ArkClient.LoginType.Twitter;
                m_bThirdPartyLogining = true;
                if (vLoginInfo != null)
                {
                    m_ArkClient.ArkBind(BindThirdPartyCallback, m_sServerUrl, "twitter", vLoginInfo.ID, vLoginInfo.Token, ArgsCtrl.Instance.m_fCmdTimeout, null);
                    return;
                }
                break;
            case ArkClient.BindType.Facebook:
                // Bind mode makes GetFBData call ArkBind or ArkClient.Bind instead of the login
                // calls. Passed credentials are not used directly; GetFBData reads the current
                // Facebook access token.
                m_bFBBind = true;
                m_LoginType = ArkClient.LoginType.Facebook;
                m_bThirdPartyLogining = true;
                if (vLoginInfo != null)
                {
                    Debug.LogError("use facebook vLoginInfo data bind");
                    GetFBData();
                    return;
                }
                else if (FB.IsLoggedIn)
                {
                    Debug.LogError("FB.IsLoggedIn: " + FB.IsLoggedIn);
                    if (Facebook.Unity.AccessToken.CurrentAccessToken != null)
                    {
                        Debug.LogError("AccessToken.CurrentAccessToken.UserId: " + Facebook.Unity.AccessToken.CurrentAccessToken.UserId + ", ExpiresAt: " + Facebook.Unity.AccessToken.CurrentAccessToken.ExpirationTime.ToLongDateString());
                    }
                    GetFBData();
                    return;
                }
                break;
            case ArkClient.BindType.QQ:
                m_LoginType = ArkClient.LoginType.QQ;
                m_bThirdPartyLogining = true;
                if (vLoginInfo != null)
                {
                    m_ArkClient.ArkBind(BindThirdPartyCallback, m_sServerUrl, "qq", vLoginInfo.ID, vLoginInfo.Token, ArgsCtrl.Instance.m_fCmdTimeout, null);
                    return;
                }
                break;
            case ArkClient.BindType.DALVEREX:
                m_LoginType = ArkClient.LoginType.DALVEREX;
                m_bThirdPartyLogining = true;
                // Any matching credentials make DALVEREX register in bind mode. Otherwise it uses
                // register-then-login.
                if (vLoginInfo != null)
                {
                    DALVEREXRegisterAndLogin(LoginHost.s_sIGSAC, LoginHost.s_sIGSPW, true);
                }
                else
                {
                    DALVEREXRegisterAndLogin(LoginHost.s_sIGSAC, LoginHost.s_sIGSPW, false);
                }
                return;
            case ArkClient.BindType.WeChat:
                m_LoginType = ArkClient.LoginType.WeChat;
                m_bThirdPartyLogining = true;
                if (vLoginInfo != null)
                {
                    m_ArkClient.ArkBind(BindThirdPartyCallback, m_sServerUrl, "wechat", vLoginInfo.ID, vLoginInfo.Token, ArgsCtrl.Instance.m_fCmdTimeout, null);
                    return;
                }
                break;
            case ArkClient.BindType.Huawei:
                m_LoginType = ArkClient.LoginType.Huawei;
                m_bThirdPartyLogining = true;
                if (vLoginInfo != null)
                {
                    m_ArkClient.ArkBind(BindThirdPartyCallback, m_sServerUrl, "huawei", vLoginInfo.ID, vLoginInfo.Token, ArgsCtrl.Instance.m_fCmdTimeout, null);
                    return;
                }
                break;
            default:
                Debug.LogError("vBindType: " + vBindType);
                break;
        }
        // Reached when a listed type lacks credentials (Facebook also needs no active session) or
        // the type is unlisted; ArkClient then runs its own bind flow for vBindType.
        m_ArkClient.Bind(BindThirdPartyCallback, vBindType, ArgsCtrl.Instance.m_fCmdTimeout);

        Debug.Log("m_LoginType: "+m_LoginType, Debug.PrintLevel.all);
    }

    /// <summary>
    /// Checks the Ark login result in order: a block flag in the data wins even over a failed
    /// status, then a failed status, then a missing ark_id or ark_token. Only a fully valid result
    /// clears the login flags and sends the LOGIN command through CmdLogin. Failure paths keep
    /// m_bLogining set and wipe the saved connection data.
    /// </summary>
    void LoginCallback(string sArkType, ArkClient.ResultStatus status, JSON arkData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        try
        {
            if (arkData != null)
            {
                // Stored before any check, so AddDALVEREXData can use the id even in a later bind.
                m_ArkID = arkData.ToString("ark_id");
                m_ArkToken = arkData.ToString("ark_token");
                bool vIsBlock = arkData.fields.ContainsKey("block") ? arkData.ToBoolean("block") : false;
                if (vIsBlock)
                {
                    m_bThirdPartyLogining = false;
                    m_bLogining = false;
                    ShowErrorMessage(ErrorType.LOGIN_ERROR, arkData, 10, www, CMD.LOGIN);
                    return;
                }
            }
            

            if (status != ArkClient.ResultStatus.Success)
            {
				Debug.LogError("LoginCallback: arkType=" + sArkType + " arkStatus="+status+", m_sServerUrl: "+m_sServerUrl);
				if(www != null)
				{
					Debug.LogError(" error=" + www.error);
				}

                // A cancelled or failed third-party step returns silently to the login scene;
                // other failures show a network error.
                if(status == ArkClient.ResultStatus.ThirdPartyCancel || status == ArkClient.ResultStatus.ThirdPartyError)
                {
                    BackToLoginScene();
                }
                else
                {
                    ShowErrorMessage(ErrorType.LOGIN_NET_ERROR, arkData, (int)status, www);
                }

                LogCtrl.Instance.SendConnectFailToParner("login_net_error", Local.GetString(SaveType.CNCT_PROXY));
                ClearNetCnctRecord();
            }
            else if (arkData == null ||
                (arkData != null && (string.IsNullOrEmpty(arkData.ToString("ark_id")) || string.IsNullOrEmpty(arkData.ToString("ark_token")))))
            {
                if (LoginHost.s_TryLoginType == ArkClient.LoginType.DALVEREX)
                {
                    PopUpMessageCtrl.ShowLoginPanelMessage(PopUpMessageCtrl.LoginPanelType.LOGIN_ERROR_MESSAGE);
                }
                else
				{
                    ShowErrorMessage(ErrorType.LOGIN_ERROR, arkData, (int)status, www);
                }
                LogCtrl.Instance.SendConnectFailToParner("login_error", Local.GetString(SaveType.CNCT_PROXY));
                ClearNetCnctRecord();
            }
            else
            {
                m_bThirdPartyLogining = false;
                m_bLogining = false;
                CmdLogin();
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
            // Code 999 marks an exception raised while handling the result.
            ShowErrorMessage(ErrorType.LOGIN_ERROR, arkData, 999, www);
            LogCtrl.Instance.SendConnectFailToParner("login_error999", Local.GetString(SaveType.CNCT_PROXY));
            ClearNetCnctRecord();
        }
    }

    /// <summary>
    /// Same checks as LoginCallback, except that success needs auto_id and invite_code instead of
    /// an Ark id and token, there is no block check, and success sends BIND_LOGIN through
    /// CmdBindLogin.
    /// </summary>
    void BindThirdPartyCallback(string sArkType, ArkClient.ResultStatus status, JSON arkData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        try
        {
            if (status != ArkClient.ResultStatus.Success)
            {
				Debug.LogError("bindThirdPartyCallback callback: arkType=" + sArkType + " arkStatus="+status+" error=" + (www == null ? "www null" : www.error));
                if(status == ArkClient.ResultStatus.ThirdPartyCancel || status == ArkClient.ResultStatus.ThirdPartyError)
                {
                    BackToLoginScene();
                }
                else
                {
                    ShowErrorMessage(ErrorType.LOGIN_NET_ERROR, arkData, (int)status, www);
                } 
                LogCtrl.Instance.SendConnectFailToParner("login_net_error", Local.GetString(SaveType.CNCT_PROXY));
                ClearNetCnctRecord();
            }
            else if (arkData == null ||
                (arkData != null && (string.IsNullOrEmpty(arkData.ToString("auto_id")) || string.IsNullOrEmpty(arkData.ToString("invite_code")))))
            {
                if (LoginHost.s_TryLoginType == ArkClient.LoginType.DALVEREX)
                {
                    PopUpMessageCtrl.ShowLoginPanelMessage(PopUpMessageCtrl.LoginPanelType.LOGIN_ERROR_MESSAGE);
                }
                else
				{
                    ShowErrorMessage(ErrorType.LOGIN_ERROR, arkData, (int)status, www);
                }
                LogCtrl.Instance.SendConnectFailToParner("login_error", Local.GetString(SaveType.CNCT_PROXY));
                ClearNetCnctRecord();
            }
            else
            {
                string vsAutoID = arkData.ToString("auto_id");
                string vsInvitationCode = arkData.ToString("invite_code");

                if (string.IsNullOrEmpty(vsAutoID) && string.IsNullOrEmpty(vsInvitationCode))
                {
                    Debug.LogError("Bind third party failed!");
                }

                m_bThirdPartyLogining = false;
                m_bLogining = false;
                CmdBindLogin();
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
            ShowErrorMessage(ErrorType.LOGIN_ERROR, arkData, 999, www);
            LogCtrl.Instance.SendConnectFailToParner("login_error999", Local.GetString(SaveType.CNCT_PROXY));
            ClearNetCnctRecord();
        }
    }

	bool m_bFBBind = false;
	JSON m_FBJson = null;
	/// <summary>
	/// Adds Facebook identity, birthday, gender and e-mail to a login payload and copies them into
	/// UserData and local storage. Returns the object it was given; after an exception the fields
	/// filled so far stay and the error is logged.
	/// </summary>
	JSON AddFBData(JSON json)
	{
		try
		{
		    Debug.Log("m_ArkClient.LoginResultParam: "+ m_ArkClient.LoginResultParam, Debug.PrintLevel.all);
		    // GetFBDataCallback may not have answered yet, so the profile from ArkClient's
		    // Facebook flow is used while m_FBJson is empty; with neither, the payload goes out
		    // without Facebook fields.
		    if(m_FBJson == null && Instance.ArkClient.LoginResultParam is ArkClient.FacebookLoginParam)
		    {
		        m_FBJson = (Instance.ArkClient.LoginResultParam as ArkClient.FacebookLoginParam).UserInfo;
		    }

		    if (m_FBJson == null)
		    {
		        Debug.Log("m_FBJson null", Debug.PrintLevel.all);
		        return json;
		    }

		    JSON _3PartyInfo = new JSON();
		    _3PartyInfo["type"] = m_LoginType.ToString().ToLower();
		    _3PartyInfo["id"] = Facebook.Unity.AccessToken.CurrentAccessToken.UserId;
		    _3PartyInfo["name"] = m_FBJson.ToString("name");
		    json["third_party_type"] = m_LoginType.ToString().ToLower();
		    json["third_party_info"] = _3PartyInfo;

		    string sBirthday = m_FBJson.ToString("birthday");
		    // Example: "04/29/1986" gives month 4, day 29 and year 1986, sent as birthdate
		    // "19860429". Any other length skips the birthday.
		    if (!string.IsNullOrEmpty(sBirthday) && sBirthday.Length == 10) // 04/29/1986
		    {
		        int iMonth = Convert.ToInt32(sBirthday.Substring(0, 2));
		        int iDate = Convert.ToInt32(sBirthday.Substring(3, 2));
		        int iYear = Convert.ToInt32(sBirthday.Substring(6, 4));
		        m_user.m_Birthday = new DateTime(iYear, iMonth, iDate);
		        json["birthdate"] =  m_user.m_Birthday.ToString("yyyyMMdd");
		    }

		    string sGender = m_FBJson.ToString("gender");
		    // Codes sent: 2 for male, 1 for female, 0 for anything else, a missing value included.
		    int iGender = 0;// female, male
		    Debug.Log("sGender: " + sGender, Debug.PrintLevel.all);
		    switch (sGender)
		    {
		        case "male":
		            iGender = 2;
		            break;
		        case "female":
		            iGender = 1;
		            break;
		        default:
		            iGender = 0;
		            Debug.LogError("sGender: " + sGender);
		            break;
		    }
		    json["gender"] = iGender;

		    string sEMail = m_FBJson.ToString("email");
		    json["email"] = sEMail;
		    m_user.m_sFBID = Facebook.Unity.AccessToken.CurrentAccessToken.UserId;
		    m_user.m_sFBName = m_FBJson.ToString("name");
		    m_user.m_sEMail = sEMail;

		    Debug.Log("m_user.m_Birthday: " + m_user.m_Birthday, Debug.PrintLevel.all);
		    Debug.Log("m_user.m_sEMail: " + m_user.m_sEMail, Debug.PrintLevel.all);
		    Debug.Log("m_user.m_sFBID: " + m_user.m_sFBID, Debug.PrintLevel.all);
		    Debug.Log("m_user.m_sFBName: " + m_user.m_sFBName, Debug.PrintLevel.all);

		    // The id and token are saved only when both are present.
		    if(!string.IsNullOrEmpty(Facebook.Unity.AccessToken.CurrentAccessToken.UserId) && !string.IsNullOrEmpty(Facebook.Unity.AccessToken.CurrentAccessToken.TokenString))
		    {
		        Local.SetString(SaveType.F_USER_ID, Facebook.Unity.AccessToken.CurrentAccessToken.UserId);
		        Local.SetString(SaveType.F_TOKEN, Facebook.Unity.AccessToken.CurrentAccessToken.TokenString);
		    }            
		}
		catch(Exception ex)
		{
			Debug.LogError(ex.ToString());
		}
		return json;
	}

	/// <summary>
	/// Adds the Twitter id, names and picture URL from ArkClient's login result to the payload and
	/// UserData. If the result is not a Twitter result the cast yields null, the next use throws,
	/// and the payload comes back without Twitter fields.
	/// </summary>
	JSON AddTWData(JSON json)
	{
		try
		{
		    Debug.Log("AddTWData UserId: " + m_ArkClient.LoginResultParam.UserId + " UserName: " + m_ArkClient.LoginResultParam.UserName + " ImageUrl: " + m_ArkClient.LoginResultParam.ImageUrl, Debug.PrintLevel.all);
		    JSON twJson = (Instance.ArkClient.LoginResultParam as ArkClient.TwitterLoginParam).UserInfo;
		    Debug.LogError("twJson: " + twJson);
		    JSON _3PartyInfo = new JSON();
		    _3PartyInfo["type"] = m_LoginType.ToString().ToLower();
		    _3PartyInfo["id"] = m_ArkClient.LoginResultParam.UserId;
		    _3PartyInfo["name"] = twJson.ToString("name");
            _3PartyInfo["screen_name"] = twJson.ToString("screen_name");
		    _3PartyInfo["pic_url"] = m_ArkClient.LoginResultParam.ImageUrl;
		    json["third_party_type"] = m_LoginType.ToString().ToLower();
		    json["third_party_info"] = _3PartyInfo;

		    m_user.m_sTWID = m_ArkClient.LoginResultParam.UserId;
		    m_user.m_sTWName = _3PartyInfo.ToString("name");
            m_user.m_sTWScreenName = _3PartyInfo.ToString("screen_name");
            m_user.m_sTWPicURL = m_ArkClient.LoginResultParam.ImageUrl;
		    Debug.LogError("m_user.m_sTWID: " + m_user.m_sTWID);
		    Debug.LogError("m_user.m_sTWName: " + m_user.m_sTWName);
            Debug.LogError("m_user.m_sTWScreenName: " + m_user.m_sTWScreenName);
            Debug.LogError("m_user.m_sTWBigPicURL: " + m_user.m_sTWBigPicURL);
		    Debug.LogError("m_user.m_sTWPicURL: " + m_user.m_sTWPicURL);
		}
		catch(Exception ex)
		{
			Debug.LogError(ex.ToString());
		}
		return json;
	}

	/// <summary>
	/// Same pattern for QQ, with gender read from the QQ profile: the two strings matched below
	/// become 2 and 1, the codes AddFBData uses, and anything else 0.
	/// </summary>
	JSON AddQQData(JSON json)
	{
        try
        {
            Debug.Log("AddQQData UserId: " + m_ArkClient.LoginResultParam.UserId + " UserName: " + m_ArkClient.LoginResultParam.UserName + " ImageUrl: " + m_ArkClient.LoginResultParam.ImageUrl, Debug.PrintLevel.all);
            JSON qqJson = (Instance.ArkClient.LoginResultParam as ArkClient.QQLoginParam).UserInfo;
            JSON _3PartyInfo = new JSON();
            _3PartyInfo["type"] = m_LoginType.ToString().ToLower();
            _3PartyInfo["id"] = m_ArkClient.LoginResultParam.UserId;
            _3PartyInfo["name"] = m_ArkClient.LoginResultParam.UserName;
            _3PartyInfo["pic_url"] = m_ArkClient.LoginResultParam.ImageUrl;
            json["third_party_type"] = m_LoginType.ToString().ToLower();
            json["third_party_info"] = _3PartyInfo;

            m_user.m_sQQID = m_ArkClient.LoginResultParam.UserId;
            m_user.m_sQQName = m_ArkClient.LoginResultParam.UserName;
            m_user.m_sQQPicURL = m_ArkClient.LoginResultParam.ImageUrl;
            Debug.LogError("m_user.m_sQQID: " + m_user.m_sQQID);
            Debug.LogError("m_user.m_sQQName: " + m_user.m_sQQName);
            Debug.LogError("m_user.m_sQQPicURL: " + m_user.m_sQQPicURL);

            string sGender = qqJson.ToString("gender");
            int iGender = 0;// female, male
            Debug.Log("sGender: " + sGender, Debug.PrintLevel.all);
            switch (sGender)
            {
                case "男":
                    iGender = 2;
                    break;
                case "女":
                    iGender = 1;
                    break;
                default:
                    iGender = 0;
                    Debug.LogError("sGender: " + sGender);
                    break;
            }
            json["gender"] = iGender;
            Debug.Log("iGender: " + iGender, Debug.PrintLevel.all);
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
        }
		return json;
	}

    /// <summary>
    /// Identifies the account only by m_ArkID from the last LoginCallback; it adds no name or
    /// gender.
    /// </summary>
    JSON AddDALVEREXData(JSON json)
    {
        try
        {
            Debug.Log("AddDALVEREXData UserId: " + m_ArkID, Debug.PrintLevel.all);

            JSON _3PartyInfo = new JSON();
            _3PartyInfo["type"] = m_LoginType.ToString().ToLower();
            _3PartyInfo["id"] = m_ArkID;
            json["third_party_type"] = m_LoginType.ToString().ToLower();
            json["third_party_info"] = _3PartyInfo;

            m_user.m_sIGSID = m_ArkID;
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
        }
        return json;
    }


	/// <summary>
	/// Takes id, name and picture only from ArkClient's login result; no profile JSON is read.
	/// </summary>
	JSON AddWeChatData(JSON json)
	{
		try
		{
		    JSON _3PartyInfo = new JSON();
		    _3PartyInfo["type"] = m_LoginType.ToString().ToLower();
            _3PartyInfo["id"] = m_ArkClient.LoginResultParam.UserId;
            _3PartyInfo["name"] = m_ArkClient.LoginResultParam.UserName;
            _3PartyInfo["pic_url"] = m_ArkClient.LoginResultParam.ImageUrl;
		    json["third_party_type"] = m_LoginType.ToString().ToLower();
		    json["third_party_info"] = _3PartyInfo;

            m_user.m_sWeChatID = m_ArkClient.LoginResultParam.UserId;
            m_user.m_sWeChatName = m_ArkClient.LoginResultParam.UserName;
            m_user.m_sWeChatPicURL = m_ArkClient.LoginResultParam.ImageUrl;
		}
		catch(Exception ex)
		{
			Debug.LogError(ex.ToString());
		}
		return json;
	}

	/// <summary>
	/// Reads the access id and token, plus the linked Facebook id and token, from the I17 login
	/// result; the Facebook pair goes into third_party_info only when non-empty.
	/// </summary>
	JSON AddI17GameData(JSON json)
	{
		try
		{
		    string sAccessID = (Instance.ArkClient.LoginResultParam as ArkClient.i17GameLoginParam).AccessID;
		    string sAccessToken = (Instance.ArkClient.LoginResultParam as ArkClient.i17GameLoginParam).AccessToken;
		    string sAccessFBID = (Instance.ArkClient.LoginResultParam as ArkClient.i17GameLoginParam).AccessFBID;
		    string sAccessFBToken = (Instance.ArkClient.LoginResultParam as ArkClient.i17GameLoginParam).AccessFBToken;
		    JSON _3PartyInfo = new JSON();
		    _3PartyInfo["type"] = m_LoginType.ToString().ToLower();
		    _3PartyInfo["id"] = sAccessID;
		    _3PartyInfo["token"] = sAccessToken;
		    if (!string.IsNullOrEmpty(sAccessFBID))
		    {
		        _3PartyInfo["fb_id"] = sAccessFBID;
		    }
		    if (!string.IsNullOrEmpty(sAccessFBToken))
		    {
		        _3PartyInfo["fb_token"] = sAccessFBToken;
		    }
		    json["third_party_type"] = m_LoginType.ToString().ToLower();
		    json["third_party_info"] = _3PartyInfo;

		    m_user.m_sI17GameID = sAccessID;
		}
		catch(Exception ex)
		{
			Debug.LogError(ex.ToString());
		}
		return json;
	}

	/// <summary>
	/// Huawei logins add nothing to the payload.
	/// </summary>
	JSON AddHuaWeiData(JSON json)
	{
		return json;
	}

	/// <summary>
	/// Builds the LOGIN payload from device, attribution, locale, notification, location and
	/// network data, adds type-specific third-party data, and sends it at normal level. The reply
	/// reaches CmdLoginCallback through AllCmdCallback.
	/// </summary>
	void CmdLogin()
	{

		JSON cmdJson = new JSON();

		string sMediaSource = DeviceInfo.GetMediaSource();
		string sCampaignSource = DeviceInfo.GetCampaignSource();
		cmdJson["install_source"] = sMediaSource;
		cmdJson["campaign_name"] = sCampaignSource;
		string sAAID = DeviceInfo.GetAAID();
		if(!string.IsNullOrEmpty(sAAID))
		{
			cmdJson["aaid"] = sAAID;
		}
		// Example: an ad source of "a,b,c" sends ad "a" and ad_set "b"; a value without a comma
		// sends only ad.
		string sAdSource = DeviceInfo.GetAdSource();
		if(!string.IsNullOrEmpty(sAdSource))
		{
			string[] vArray = sAdSource.Split(new char[]{','});
			if(vArray != null && vArray.Length > 0)
			{
				cmdJson["ad"] = vArray[0];
				if (vArray.Length > 1)
				{
					cmdJson["ad_set"] = vArray[1];
				}
			}
		}
		cmdJson["longitude"] = m_user.m_sLongitude;
		cmdJson["latitude"] = m_user.m_sLatitude;
        // FIRST_OPEN_TIME is written by the first successful login reply, so the first login
        // reports 0.
        if (Local.HasKey(SaveType.FIRST_OPEN_TIME))
        {
            cmdJson["install_date"] = Local.GetLong(SaveType.FIRST_OPEN_TIME);
        }
        else
        {
            cmdJson["install_date"] = 0;
        }

        //devCountry devLang
        cmdJson["dev_country"] = DeviceInfo.LocaleCountry();
        cmdJson["dev_lang"] = DeviceInfo.LocaleLanguage(); ;
        //appLang
        cmdJson["app_lang"] = LanguageCtrl.Instance.GetDeviceLangCodeForServer(string.Empty);
        //isEnableNotify
        cmdJson["is_enable_notify"] = Convert.ToBoolean(Local.GetInt(SaveType.NOTIFY_SET));
        //contectUrl
        cmdJson["contect_url"] = m_sServerUrl;
        //devToken
        cmdJson["dev_token"] = DeviceInfo.GetDevicePushID();
        //arkToken
        cmdJson["ark_push_token"] = DeviceInfo.GetDevicePushID();
        //deviceID
        cmdJson["device_id"] = DeviceInfo.GetDeviceID();
        //deviceType
        cmdJson["device_type"] = DeviceInfo.GetDeviceType();
        cmdJson["appsflyer_id"] = AppsFlyerInfoCtrl.GetAppsFlyerID; 
        cmdJson["advertising_id"] = AppsFlyerInfoCtrl.GetAndroidAdvertisingID; 
    
        cmdJson = LogCtrl.Instance.AddSessionActiveData(cmdJson);

		switch(m_LoginType)
		{
            case ArkClient.LoginType.Guest:
                Debug.LogError("!!!!!!Guest!!!!!!");
                break;
            case ArkClient.LoginType.Device:
			    break;
            case ArkClient.LoginType.Facebook:
			    cmdJson = AddFBData(cmdJson);
			    break;
            case ArkClient.LoginType.Twitter:
                cmdJson = AddTWData(cmdJson);
			    break;
            case ArkClient.LoginType.QQ:
                cmdJson = AddQQData(cmdJson);
			    break;
            case ArkClient.LoginType.DALVEREX:
                cmdJson = AddDALVEREXData(cmdJson);
			    break;
            case ArkClient.LoginType.WeChat:
                cmdJson = AddWeChatData(cmdJson);
			    break;
            case ArkClient.LoginType.I17:
                cmdJson = AddI17GameData(cmdJson);
			    break;
            case ArkClient.LoginType.Huawei:
                cmdJson = AddHuaWeiData(cmdJson);
			    break;
            default:
                Debug.LogError("ERROR");
			    break;
		}

        string sDEviceMail = DeviceInfo.GetDeviceEmail();
        if (!string.IsNullOrEmpty(sDEviceMail))
        {
            cmdJson["device_email"] = sDEviceMail;
        }

        if (DeviceInfo.GetDeepPath().IndexOf(ArgsCtrl.Instance.m_strFishDeepPath) != -1 || ArgsCtrl.Instance.m_bIsFishDeepLink)
        {
            cmdJson["ta_kind"] = "fish";
        }
        else
        {
            cmdJson["ta_kind"] = "slot";
        }

        Local.SetString(SaveType.LOGIN_TYPE, m_LoginType.ToString());

        cmdJson["time_zone"] = m_user.m_TimeZone;
        // Every rebuild of the payload restarts the invalid-token allowance that AllCmdCallback
        // checks; Resend does not rebuild, so the count survives resends.
        m_iLoginFailTryCnt = 0;

        cmdJson["country"] = PingHost.MonoRef.m_PlayerCountry;
        cmdJson["ip"] = PingHost.MonoRef.m_PlayerIP;
        cmdJson["region"] = PingHost.MonoRef.m_PlayerRegion;
        cmdJson["channel"] = (int)m_user.m_Channel;

		// At normal level a failure shows errors and the duration is logged; LOGIN itself is
		// exempt from SendCmd's token gate.
		SendCmd(CMD.LOGIN, cmdJson, CmdLoginCallback,CmdData.LEVEL.NOMRAL,0f);
	}
    
    int m_iLoginFailTryCnt = 0;

	/// <summary>
	/// Sends BIND_LOGIN carrying only the third-party data for m_LoginType; I17 has no case and
	/// only logs. BIND_LOGIN is not exempt from SendCmd's token gate, so it goes out only after a
	/// LOGIN reply has made the token available. Its reply also lands in CmdLoginCallback.
	/// </summary>
	void CmdBindLogin()
	{
        JSON cmdJson = new JSON();

		switch(m_LoginType)
		{
            case ArkClient.LoginType.Guest:
                Debug.LogError("!!!!GUEST!!!!");
                break;
            case ArkClient.LoginType.Device:
			    break;
            case ArkClient.LoginType.Facebook:
			    cmdJson = AddFBData(cmdJson);
			    break;
            case ArkClient.LoginType.Twitter:
                cmdJson = AddTWData(cmdJson);
			    break;
            case ArkClient.LoginType.QQ:
                cmdJson = AddQQData(cmdJson);
			    break;
            case ArkClient.LoginType.DALVEREX:
                cmdJson = AddDALVEREXData(cmdJson);
                Debug.Log("CmdBindLogin dalverex", Debug.PrintLevel.all);
			    break;
            case ArkClient.LoginType.WeChat:
                cmdJson = AddWeChatData(cmdJson);
			    break;
            case ArkClient.LoginType.Huawei:
                cmdJson = AddHuaWeiData(cmdJson);
			    break;
            default:
                Debug.LogError("ERROR");
			    break;
		}

        Local.SetString(SaveType.LOGIN_TYPE, m_LoginType.ToString());
        m_iLoginFailTryCnt = 0;

        SendCmd(CMD.BIND_LOGIN, cmdJson, CmdLoginCallback,CmdData.LEVEL.NOMRAL,0f);
	}

    /// <summary>
    /// Applies the LOGIN or BIND_LOGIN reply. On success it reconciles the saved guest identity,
    /// then reads status.id: 1000 asks for an e-mail, any other non-zero value shows a command
    /// error, and 0 marks the session logged in and copies balance, levels, location, cookie,
    /// server time, rewards and feature data into their owners before raising s_LoginCallback.
    /// Exceptions are only logged.
    /// </summary>
    void CmdLoginCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        if (status != ArkClient.ResultStatus.Success)
        {
			Debug.LogError("CmdLoginCallback: arkType=" + sArkType + " arkStatus="+status+" error=" + www.error);
            if (cmdData != null)
            {
                // A failed LOGIN or BIND_LOGIN is rebuilt and sent again while m_iLoginFailTryCnt
                // is below 1.
                if (cmdData.ToString("cmd_name") == CMD.LOGIN.ToString())
                {
                    if (m_iLoginFailTryCnt < 1)
                    {
                        m_iLoginFailTryCnt++;
                        CmdLogin();
                    }
                }
                else if (cmdData.ToString("cmd_name") == CMD.BIND_LOGIN.ToString())
                {
                    if (m_iLoginFailTryCnt < 1)
                    {
                        m_iLoginFailTryCnt++;
                        CmdBindLogin();
                    }
                }
            }
        }
        else
        {
            // A guest's Ark id and from-token are saved for the next Guest login in Login.
            if (m_LoginType == ArkClient.LoginType.Guest)
            {
                Local.SetString(SaveType.ARK_ID, Instance.ArkID);
                Local.SetString(SaveType.ARK_FROM_TOKEN, Instance.ArkFromToken);
            }
			else if(m_LoginType != ArkClient.LoginType.Guest && m_LoginType != ArkClient.LoginType.Device && m_LoginType != ArkClient.LoginType.Huawei && Instance.ArkID == Local.GetString(SaveType.ARK_ID))
            {
                // Login by other ID, but old Guest info exist, need to delete
                Debug.LogError("ArkID is bind: " + Instance.ArkID + ", " + m_LoginType);
                Local.DeleteKey(SaveType.ARK_ID);
                Local.DeleteKey(SaveType.ARK_FROM_TOKEN);
            }

			try
			{
				JSON statusData = cmdData.ToJSON("status");
				int iStatus = statusData.ToInt("id");
				if (iStatus == 1000)
				{
					Debug.LogError("statusData.ToInt(\"id\"): "+ statusData.ToInt("id"));
					PopUpMessageCtrl.ShowLoginPanelMessage(PopUpMessageCtrl.LoginPanelType.COLLECT_EMAIL);
                    WaitCtrl.MonoRef.CancelWait();
				}
				else if (iStatus != 0)
				{
				    ShowErrorMessage(ErrorType.CMD_ERROR, cmdData, statusData.ToInt("id"), www, CMD.LOGIN);
                    WaitCtrl.MonoRef.CancelWait();
				}
				else
				{
					m_bIsLogin = true;
					m_bIsTokenAvailable = true;
					JSON _json = cmdData.ToJSON ("data");
                    // Checked after the login flags are already set: when the server asks to clear
                    // data for a recorded login, error 16 is shown, the local login record is
                    // deleted and ArkClient logs out, and nothing else from the reply is applied.
                    if (_json.ToBoolean("need_clear_login_data") && LoginHost.s_bIsLoginWithRecord)
                    {
                        ShowErrorMessage(ErrorType.CMD_ERROR, cmdData, 16, www, CMD.LOGIN);
                        WaitCtrl.MonoRef.CancelWait();
                        CleanLoginRecord();
                        return;
                    }
					JSON _json1 = _json.ToJSON ("user_status");
                    m_user.m_dCoinNum = _json1.ToDouble("coin");
                    m_user.m_iLv = _json1.ToInt("game_level");
                    m_user.m_iVIPLv = _json1.ToInt("vip_level");
                    m_user.m_iVPNum = _json1.ToInt("vip_point");
					if(_json1.fields.ContainsKey("gem"))
					{
						m_user.m_dGemNum = _json1.ToDouble("gem");
					}
					if(_json.fields.ContainsKey("dalverex_cookie"))
					{
						m_sDALVEREXCookie = _json.ToString ("dalverex_cookie");
					}
					m_user.m_sCustomCountryKey = _json1.fields.ContainsKey("custom_country")? _json1.ToString("custom_country") : string.Empty;
					m_user.m_sIPCountry = _json1.fields.ContainsKey("ip_country")? _json1.ToString("ip_country") : string.Empty;
					m_user.m_sIPCity = _json1.fields.ContainsKey("ip_city")? _json1.ToString("ip_city"): string.Empty;
					m_user.m_iCreatAccountTime = _json1.fields.ContainsKey("create_time")? _json1.ToInt("create_time") : -1;

					Local.SetString(SaveType.IP_COUNTRY, m_user.m_sIPCountry);
					// The proxy label comes from comparing server URLs: equal to m_sCNServerUrl
					// gives "SH", anything else the other label. ClearNetCnctRecord deletes it
					// after connection failures.
					Local.SetString(SaveType.CNCT_PROXY, (m_sServerUrl == m_sCNServerUrl) ? "SH" : "AWS");

                    if (_json.fields.ContainsKey("bind_reward"))
                    {
                        m_user.m_BindRewardJson = _json.ToJSON("bind_reward");
                        // Queues the bind reward as a work order for loading; the reward JSON
                        // stays in UserData.
                        WorkOrderCtrl.Instance.m_LoadingOrder.Add(WorkOrderCtrl.WorkName.BIND_REWARD);
                    }



					// A server_time string is parsed as a 64-bit integer; without one, TimeData's
					// Timestamp_16 is used. The same value resets m_ServerTimeStamper, seeds
					// FIRST_OPEN_TIME if unset, and goes to LogCtrl and MonitorSys.
					long lTimeStamper = 0;
					if(_json.fields.ContainsKey("server_time"))
					{
						lTimeStamper = Convert.ToInt64(_json.ToString("server_time"));
						RealTimeSinceStartUp.Instance.SetTimeFromServer(lTimeStamper);
					}
					else
					{
						TimeData vData = new TimeData();
						lTimeStamper = vData.Timestamp_16;	
						RealTimeSinceStartUp.Instance.SetTimeFromServer(lTimeStamper);
					}
					m_ServerTimeStamper.Reset(lTimeStamper);

					if (_json.fields.ContainsKey("is_create_achievement") && _json.ToBoolean("is_create_achievement"))
					{
						// When the server reports a newly created achievement set, both saved
						// achievement data keys are dropped.
						Local.DeleteKey(SaveType.SLOT_ACHIEVEMENT_DATA_FILE);
						Local.DeleteKey(SaveType.SLOT_ACHIEVEMENT_DATA_BACKUP);
					}

					if(_json.fields.ContainsKey("chopsticks"))
					{
						// The server value when sent, otherwise the ArgsCtrl default, so the
						// static is overwritten on every login.
						DragonCtrl.s_iChopsticks = _json.ToInt("chopsticks");
					}
					else
					{
						DragonCtrl.s_iChopsticks = ArgsCtrl.Instance.m_iChopsticks;
					}

					if(_json.fields.ContainsKey("coin_everywhere") && CollectRewardCtrl._Instance != null)
					{
						CollectRewardCtrl._Instance.ParserEventListData(_json);
					}

                    if (_json.fields.ContainsKey("extra_data"))
					{
						ArgsCtrl.Instance.InitDataFromServer(_json.ToJSON("extra_data"));
					}

					if(_json.fields.ContainsKey("display_mystery_reward"))
					{
						JSON vJson = _json.ToJSON("display_mystery_reward");
						m_user.m_dDisplayNewbieCoin = vJson.ToDouble("coin");
					}
					else
					{
						// Reset to 0 when absent, so a previous session's value does not carry
						// over.
						m_user.m_dDisplayNewbieCoin = 0;
					}
					m_user.m_bEnableForceLogout = _json.ToBoolean("enable_force_logout");
					if(_json.fields.ContainsKey("directly_slot"))
					{
						DragonCtrl.s_DirectlySlotJsonData = _json.ToJSON("directly_slot");
					}
					if (!Local.HasKey(SaveType.FIRST_OPEN_TIME))
					{
						Local.SetLong(SaveType.FIRST_OPEN_TIME, lTimeStamper);
					}

                    // Called before m_bIsAlreadyLogin is set, so it receives false on the first
                    // login of the process and true afterwards.
                    LogCtrl.Instance.SetActive(lTimeStamper, m_bIsAlreadyLogin);
                    if (MonitorSys.MonoRef != null)
                    {
                        MonitorSys.MonoRef.ResetTimeStamp(lTimeStamper);
                    }

                    BuyCtrl.Instance.SendProductList();
					m_bIsAlreadyLogin = true;
                    if (null != s_LoginCallback)
                    {
                        s_LoginCallback(sArkType, status, cmdData, sSN, www, extraLocalData);
                    }

                    if (BeginnersGuide.BeginnersGuideController.MonoRef != null)
                    {
                        BeginnersGuide.BeginnersGuideController.MonoRef.Restart();
                    }

                    DeviceInfo.SendToAppier("VipLV", "VipLV", UserData.Instance.m_iVIPLv.ToString());
                    DeviceInfo.SendToAppier("Country", "Country", UserData.Instance.m_sIPCountry);
                    DeviceInfo.SendToAppier("Language", "Language", LanguageCtrl.Instance._LanguageType.ToString());
                    AppsFlyerInfoCtrl.SetCustomerID(m_user.m_sArkID);

                    if (_json.fields.ContainsKey("event_system_on_arrival"))
                    {
                        SocialNoticeBroadcastCtrl.Instance.SetArrivalEvent(_json.ToString("event_system_on_arrival"));
                    }

				}
			}
			catch (Exception e)
			{
				Debug.LogError(e.ToString());
			}
		}
    }

	/// <summary>
	/// Logs a failed command or an empty reply and takes no other action.
	/// </summary>
	void CmdCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        if (status != ArkClient.ResultStatus.Success)
        {
			Debug.LogError("CmdCallback sendCmd callback: arkType=" + sArkType + " arkStatus="+status+" error=" + www.error);
        }
        else if (cmdData == null)
        {
			Debug.Log("CmdCallback: sArkType=" + sArkType + " arkStatus=" + status + " sn=" + sSN, Debug.PrintLevel.all);
        }
    }

	/// <summary>
	/// Gatekeeper and recorder for every game and store command. It drops the command with a log
	/// when the network is not ready or the command is banned, and shows token error 7001 when no
	/// valid token exists, except for LOGIN and ignore-level commands. Otherwise it takes the next
	/// serial, adds the cookie and, for GET_FLASH_SALE, the user currency, records a CmdData and
	/// sends it. cmdData is changed in place, and null becomes an empty object.
	/// </summary>
	public void SendCmd(CMD cmdName, JSON cmdData, ArkClient.ArkCallback callback = null, CmdData.LEVEL lvl = CmdData.LEVEL.NOMRAL, float fDelayTime = 0)
	{
        if (m_ArkClient.NetworkStatus != ArkConnModule.NetworkStatusEnum.Ready)
        {
            Debug.LogError("NetworkStatus notready Cmd: " + cmdName);
            return;
        }

        if (m_BanCMDDic.ContainsKey(cmdName))
        {
            if (m_BanCMDDic[cmdName] >= ArgsCtrl.Instance.m_iBamCmdFailThreshold)
            {
                Debug.LogError("Ban Cmd: " + cmdName);
                return;
            }
        }

        if (m_bIsTokenAvailable == false && cmdName != CMD.LOGIN && (lvl != CmdData.LEVEL.IGNORE && lvl != CmdData.LEVEL.IGNORE_BUT_RETRY))
        {
            Debug.LogError("m_bIsTokenAvailable: " + m_bIsTokenAvailable + ", does not Send Cmd: " + cmdName);
            PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE, new ErrorInfo(ErrorType.TOKEN_INVALID_ERROR, 7001, null, cmdName));
            return;
        }

		m_uiCmdSn++;
        float vTimeout = ArgsCtrl.Instance.m_fCmdTimeout;

		if (cmdData == null)
		{
			cmdData = new JSON();
		}

		// Only LOGIN goes without the cookie; the cookie is set from LOGIN's reply.
		if(cmdName != CMD.LOGIN)
		{
			cmdData["dalverex_cookie"] = m_sDALVEREXCookie;
		}

        if (cmdName == CMD.GET_FLASH_SALE && !string.IsNullOrEmpty(m_user.m_sUserCurrency))
        {
            cmdData["user_currency"] = m_user.m_sUserCurrency;
        }

        // The copy carries the payload plus the command name under "cmd";
        // IsStatusErrorAndShowErrorMsg parses that name back into a CMD.
        JSON ExtraLocalData = new JSON();
        ExtraLocalData.serialized = cmdData.serialized;
        ExtraLocalData["cmd"] = cmdName.ToString();

        
        // The record keeps level, timeout, delay and the local copy, so Resend can repeat the
        // exact request and AllCmdCallback can find the caller's callback.
        m_SendCmdDic.Add(m_uiCmdSn.ToString(), new CmdData(cmdName, cmdData, callback, m_uiCmdSn.ToString(), lvl, vTimeout, fDelayTime, ExtraLocalData));
        
        AllSendCmd(cmdName, cmdData, m_uiCmdSn.ToString(), vTimeout, ExtraLocalData);
	}

    /// <summary>
    /// Coroutine that sends a command after a delay, for callers that retry a command themselves.
    /// Calls for the same command share m_ResendCmdData and its timer; once that timer passes
    /// m_fResendnCubeDuringMax seconds the call shows error 777 and sends nothing. A call for a
    /// different command replaces the tracked one.
    /// </summary>
    public IEnumerator SendCmdWaitForSec(CMD cmdName, JSON dataJson, ArkClient.ArkCallback callback, CmdData.LEVEL lvl, int iTimes, float fDuring = 0)
    {
        if (m_ResendCmdData == null || m_ResendCmdData.m_CmdName != cmdName)
        {
            m_ResendCmdData = new CmdData(cmdName, dataJson, callback, string.Empty, lvl, 0, fDuring, null);
        }
        else if (m_ResendCmdData.m_timer.IsAbove(m_fResendnCubeDuringMax, false))
        {
            PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE, new ErrorInfo(ErrorType.RESEND_ERROR, 777, null, cmdName));
            yield break;
        }


        // 0 means use m_fResendnCubeDuring. The chosen delay is also passed to SendCmd as
        // fDelayTime, so the logged duration includes it.
        if (fDuring == 0)
        {
            fDuring = m_fResendnCubeDuring;
        }
        // The token is captured before waiting. If it changes or a login starts during the wait,
        // the command is not sent; high and normal commands then show token error 7001, others
        // only log.
        string sToken = m_user.m_sArkToken;

        yield return new WaitForSeconds(fDuring);
        if(m_user.m_sArkToken == sToken && m_bLogining == false)
        {
            SendCmd(cmdName, dataJson, callback, lvl, fDuring);
        }
        else
        {
            if (lvl == CmdData.LEVEL.HIGH || lvl == CmdData.LEVEL.NOMRAL)
            {
                Debug.LogError("Token Update arleady, should not send but relogin");
                PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE, new ErrorInfo(ErrorType.TOKEN_INVALID_ERROR, 7001, null, cmdName));
            }
            else
            {
                Debug.LogError("Token Update arleady, should not send previous token");
            }
        }
    }

	/// <summary>
	/// Sends through ArkClient, with the category taken from the command's numeric value: above 700
	/// is "store", 700 and below is "game". Every reply comes back to AllCmdCallback with the
	/// serial.
	/// </summary>
	void AllSendCmd(CMD cmdName, JSON cmdData, string sSN, float fTimeout = 45f, JSON extraLocalData = null)
	{
		string sCategory = string.Empty;
		if((int)cmdName > 700)
		{
			sCategory    = "store";
		}
		else
		{
			sCategory    = "game";
		}

        m_ArkClient.SendCmd(sCategory, cmdName.ToString(), cmdData, AllCmdCallback, sSN, fTimeout, extraLocalData);
	}

	/// <summary>
	/// Decides between another resend and giving up. It gives up when the resend count exceeds
	/// m_iResendTimesMax, the command's timer is above m_fResendDuringMax, or bIsShowMsg forces it.
	/// Giving up shows a token or network error for high and normal commands, and a non-token
	/// failure also wipes the saved connection data; otherwise Resend runs as a coroutine. With the
	/// default of 3, a count of 3 still resends and 4 gives up. The record stays in m_SendCmdDic
	/// either way.
	/// </summary>
	void HandleResendAndReconnect(JSON cmdData, string sSN, ArkClient.ResultStatus status, ArkConnModule www, bool bIsShowMsg = false)
	{
        if (m_SendCmdDic[sSN].m_iResendTimes > m_iResendTimesMax || m_SendCmdDic[sSN].m_timer.IsAbove(m_fResendDuringMax, false) || bIsShowMsg)
		{
			if(status == ArkClient.ResultStatus.InvalidToken)
			{
                if (m_SendCmdDic[sSN].m_Level == CmdData.LEVEL.HIGH || m_SendCmdDic[sSN].m_Level == CmdData.LEVEL.NOMRAL)
				{
                    ShowErrorMessage(ErrorType.TOKEN_INVALID_ERROR, cmdData, (int)status, www, m_SendCmdDic[sSN].m_CmdName);
				}
			}
			else
			{
                if (m_SendCmdDic[sSN].m_Level == CmdData.LEVEL.HIGH || m_SendCmdDic[sSN].m_Level == CmdData.LEVEL.NOMRAL)
				{
                    ShowErrorMessage(ErrorType.CMD_NET_ERROR, cmdData, (int)status, www, m_SendCmdDic[sSN].m_CmdName);
				}
                LogCtrl.Instance.SendConnectFailToParner("cmd_net_error", Local.GetString(SaveType.CNCT_PROXY));
                ClearNetCnctRecord();
			}
		}
		else
		{
			ArkUtility.StartAsync(Resend(sSN));
		}
	}

	/// <summary>
	/// Central handler for every reply to AllSendCmd. It matches the reply to its record by serial,
	/// counts failures of ignore-level commands toward a ban, then splits on outcome: invalid token
	/// or status 5 goes to the resend-or-give-up logic, status 14 shows an error, a transport
	/// failure resends or gives up, and anything else is final. A final reply clears the matching
	/// delayed-send tracker, logs the duration, removes the record, calls the caller's callback and
	/// passes any data object to the achievement, daily-mission and event handlers.
	/// </summary>
	public void AllCmdCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
	{
		bool vIsCmdError = false;
        try
        {
            // Replies with no record, because a relogin cleared the table or the command already
            // finished, are dropped without calling any callback.
            if (m_SendCmdDic.ContainsKey(sSN) == false)
            {
                return;
            }
            CMD vCmdName = m_SendCmdDic[sSN].m_CmdName;
            if (m_SendCmdDic[sSN].m_Level == CmdData.LEVEL.IGNORE || m_SendCmdDic[sSN].m_Level == CmdData.LEVEL.IGNORE_BUT_RETRY)
            {
                if (status != ArkClient.ResultStatus.Success)
                {
                    if (!m_BanCMDDic.ContainsKey(vCmdName))
                    {
                        m_BanCMDDic.Add(vCmdName, 0);
                    }
                    m_BanCMDDic[vCmdName]++;
                }
            }
            // status.id is read only from successful replies with data; it stays 0 otherwise.
            int iStatusID = 0;
            if (status == ArkClient.ResultStatus.Success && cmdData != null)
            {
                JSON statusJs = cmdData.ToJSON("status");
                iStatusID = statusJs.ToInt("id");
            }

            // Ignore-level commands skip this block and continue to the failure checks below.
            if (status == ArkClient.ResultStatus.InvalidToken || iStatusID == 5)
            {
                if (m_SendCmdDic[sSN].m_Level != CmdData.LEVEL.IGNORE
                    && m_SendCmdDic[sSN].m_Level != CmdData.LEVEL.IGNORE_BUT_RETRY)
                {
                    m_bIsTokenAvailable = false;
                    // Example: the first invalid-token reply to LOGIN raises m_iLoginFailTryCnt to
                    // 1 and takes the resend path without a message; a second one, since Resend
                    // does not reset the count, shows the token error at once.
                    bool vIsShowMsg = true;
                    if (m_SendCmdDic[sSN] != null)
                    {
                        if (m_SendCmdDic[sSN].m_CmdName == CMD.LOGIN && m_iLoginFailTryCnt < 1)
                        {
                            m_iLoginFailTryCnt++;
                            vIsShowMsg = false;
                        }
                        else if (m_SendCmdDic[sSN].m_CmdName == CMD.BIND_LOGIN && m_iLoginFailTryCnt < 1)
                        {
                            m_iLoginFailTryCnt++;
                            vIsShowMsg = false;
                        }
                    }
                    HandleResendAndReconnect(cmdData, sSN, status, www, vIsShowMsg);
                    return;
                }

            }
            else if (iStatusID == 14)
            {
                // Status 14 is shown and the method returns, leaving the record in place without
                // calling the caller's callback.
                ShowErrorMessage(ErrorType.CMD_ERROR, cmdData, iStatusID, www, m_SendCmdDic.ContainsKey(sSN) ? m_SendCmdDic[sSN].m_CmdName : CMD.DEFAULT);
                return;
            }


            // 0 or a 5xx code counts as a server-side or unknown error; GetHttpStatusCode returns
            // its NORMAL value when it finds no usable status header.
            int iGetHttpStatus = GetHttpStatusCode(www);
            bool bIsHttpServerError = (iGetHttpStatus == 0 || (500 <= iGetHttpStatus && iGetHttpStatus < 600)) ? true : false;
            if (status != ArkClient.ResultStatus.Success || cmdData == null)
            {
                // IGNORE commands are dropped after a failure and keep their record;
                // IGNORE_BUT_RETRY continues into the resend logic.
                if (m_SendCmdDic[sSN].m_Level == CmdData.LEVEL.IGNORE)
                {
                    Debug.LogError("ignore");
                    return;
                }
                else
                {
                    // Only a transport error together with a server-side or unknown HTTP status is
                    // retried silently. Other failures, a missing request among them, go straight to the
                    // message path.
                    if (www != null && !string.IsNullOrEmpty(www.getConn().error) && bIsHttpServerError)
                    {
                        HandleResendAndReconnect(cmdData, sSN, status, www);
                    }
                    else
                    {
                        HandleResendAndReconnect(cmdData, sSN, status, www, true);
                    }
                    return;
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
            ShowErrorMessage(ErrorType.CMD_ERROR, cmdData, 999, www, m_SendCmdDic.ContainsKey(sSN) ? m_SendCmdDic[sSN].m_CmdName : CMD.DEFAULT);
            // After an exception the record is still removed below, but the caller's callback is
            // skipped.
            vIsCmdError = true;
        }

        // A final reply for the command being sent through SendCmdWaitForSec ends that tracking,
        // so its time limit starts over on the next call.
        if (m_ResendCmdData != null && m_ResendCmdData.m_CmdName == m_SendCmdDic[sSN].m_CmdName)
        {
            m_ResendCmdData = null;
        }

		if(m_SendCmdDic[sSN].m_Level == CmdData.LEVEL.NOMRAL || m_SendCmdDic[sSN].m_Level == CmdData.LEVEL.HIGH)
		{
            // Duration is the timer of the last send plus any requested delay. Example: a send
            // delayed 0.1 s whose reply came 0.3 s after the last send or resend logs 0.4 s.
            float vTime = m_SendCmdDic[sSN].m_SingleTimer.GetTime() + m_SendCmdDic[sSN].m_fDelayTime;
            LogCtrl.Instance.AddCmdDuration(vTime);
		}

		ArkClient.ArkCallback	callback = m_SendCmdDic[sSN].m_callback;

        m_SendCmdDic.Remove(sSN);

        if (vIsCmdError)
        {
            return;
        }


        if (callback != null)
		{
			callback(sArkType, status, cmdData, sSN, www, extraLocalData);
		}



        // Post-processing runs only when data is present, non-null and of a non-generic type; any
        // other shape returns here.
        if (cmdData == null)
        {
            return;
        }
        if (cmdData.fields.ContainsKey("data") == false)
        {
            return;
        }
        if (cmdData.fields["data"] == null)
        {
            return;
        }
        if (cmdData.fields["data"].GetType().IsGenericType)
        {
            return;
        }
        

        JSON _jsonData = cmdData.ToJSON("data");
        HUDCtrl.Instance.ResolveAcievementData(_jsonData);
        if ( TopBarManager.MonoRef != null)
        {
            TopBarManager.MonoRef.ResolveDailyMissionFinishPop(_jsonData);
        }
        // With a social_data block, that block also goes to the achievement and mission handlers
        // and to the event item handler; otherwise the item handler gets the whole data only when
        // it holds activity_coin.
        if (_jsonData != null && _jsonData.fields.ContainsKey("social_data"))
        {
            JSON _socialData = _jsonData.ToJSON("social_data");
            HUDCtrl.Instance.ResolveAcievementData(_socialData);
            if (TopBarManager.MonoRef != null)
            {
                TopBarManager.MonoRef.ResolveDailyMissionFinishPop(_socialData);
            }

            if (SolleZa.EventSystem_GotItemCtrl.MonoRef != null)
            {
                SolleZa.EventSystem_GotItemCtrl.MonoRef.ReceiveResponse(_socialData);
            }
        }
        else
        {
            if (_jsonData != null && _jsonData.fields.ContainsKey("activity_coin"))
            {
                if (SolleZa.EventSystem_GotItemCtrl.MonoRef != null)
                {
                    SolleZa.EventSystem_GotItemCtrl.MonoRef.ReceiveResponse(_jsonData);
                }
            }
        }
	}

	/// <summary>
	/// Coroutine that waits, then repeats a recorded command with the same serial and local data.
	/// The wait slot is the resend count, capped at the last slot: count 0 uses base[0] plus up to
	/// extra[0], count 1 uses slot 1, and 2 or more use slot 2. The record is looked up again after
	/// the wait, so nothing is sent if a reply or a relogin removed it meanwhile. The count is
	/// raised and the single-send timer reset just before sending.
	/// </summary>
	IEnumerator Resend(string sSN)
	{
		if (m_SendCmdDic.ContainsKey(sSN))
		{
            CmdData vCmdData = m_SendCmdDic[sSN];
            int vIndex = 2;
            if (vCmdData.m_iResendTimes < m_fResendDuringExtraMax.Length && vCmdData.m_iResendTimes < m_fResendDuringBase.Length)
            {
                vIndex = vCmdData.m_iResendTimes;
            }
            float vResendTime = UnityEngine.Random.Range(0f, m_fResendDuringExtraMax[vIndex]) + m_fResendDuringBase[vIndex];
            Debug.Log("Resend waitfor: " + vResendTime + "cmd: " + vCmdData.m_CmdName + ", sn: " + vCmdData.m_sSN, Debug.PrintLevel.all);
			yield return new WaitForSeconds(vResendTime);
		}

		if (m_SendCmdDic.ContainsKey(sSN))
		{
            CmdData vCmdData = m_SendCmdDic[sSN];
            vCmdData.m_iResendTimes++;
            vCmdData.m_SingleTimer.Reset();
            AllSendCmd(vCmdData.m_CmdName, vCmdData.m_cmdData, vCmdData.m_sSN, vCmdData.m_fTimeout, vCmdData.m_extraLocalData);
		}
		else
		{
			Debug.Log("Resend no data " + sSN, Debug.PrintLevel.all);
		}
	}

    /// <summary>
    /// Shows at most one error popup at a time and returns whether it acted. LOGIN_ERROR is shown
    /// while ErrorMessage.GetShowCount is below m_iErrorMsgShowTimesMax and always carries
    /// CMD.DEFAULT; at the limit the player goes back to the login scene instead. Other types are
    /// shown with the command name and reset the show count. Example with the default 3: counts 0
    /// to 2 get a popup, and 3 returns to the login scene.
    /// </summary>
    public bool ShowErrorMessage(ErrorType errType, JSON dataJson, int iErrorCode, ArkConnModule www, CMD CmdName = CMD.DEFAULT)
    {
        if (!ErrorMessage.IsShow)
        {
            if (errType == ErrorType.LOGIN_ERROR)
            {
                if (ErrorMessage.GetShowCount() < m_iErrorMsgShowTimesMax)
                {
                    PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE, new ErrorInfo(errType, iErrorCode, www, CMD.DEFAULT));
                }
                else
                {
                    BackToLoginScene();
                }

            }
            else
            {
                PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE, new ErrorInfo(errType, iErrorCode, www, CmdName));
                ErrorMessage.ResetShowCount();
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// For callers that inspect a reply: returns true when the reply is missing or carries a
    /// non-zero status, after logging it and routing the error. Statuses 20 and 28 show an
    /// account-in-game error first, 800–899 go to PKTourCtrl, commands valued 134–147 go to
    /// Arena.ArenaCtrl, and anything else shows a command error. The command comes from the "cmd"
    /// name SendCmd stored in the local data. An exception shows error 999 and returns false.
    /// </summary>
    public bool IsStatusErrorAndShowErrorMsg(JSON allDataJS, ArkConnModule www, JSON extraLocalJS, ErrorType errorType)
    {
        try
        {
            if (allDataJS == null || extraLocalJS == null)
            {
                Debug.LogError("GDKLinker IsStatusErrorAndShowErrorMsg allDataJS == null || extraLocalJS == null");
                return true;
            }
            int iStatusID = allDataJS.ToJSON("status").ToInt("id");
            if (iStatusID != 0)
            {
                String cmd = extraLocalJS.ToString("cmd");
                CMD cmdEnum = (CMD)Enum.Parse(typeof(CMD), cmd);
                LogCtrl.Instance.AddErrorLog(errorType, (int)cmdEnum, "ErrorScene:" + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, DragonCtrl.s_sNowMachineID);

                switch (iStatusID)
                {
                    case 20:
                    case 28:
                        ShowErrorMessage(ErrorType.ACCOUNT_ALREADY_IN_GAME, allDataJS, iStatusID, www, cmdEnum);
                        break;
                    default:
                        if (iStatusID >= 800 && iStatusID < 900)
                        {
                            PKTourCtrl.Instance.HandleErrorStatus(iStatusID, null);
                            return true;
                        }
                        if ((int)cmdEnum >= 134 && (int)cmdEnum <= 147)
                        {
                            Arena.ArenaCtrl.s_monoRef.HandleErrorCode(iStatusID, cmdEnum);
                            return true;
                        }
                        ShowErrorMessage(ErrorType.CMD_ERROR, allDataJS, iStatusID, www, cmdEnum);
                        break;
                }
                return true;
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
            ShowErrorMessage(ErrorType.CMD_ERROR, allDataJS, 999, www);
        }
        return false;
    }
    /// <summary>
    /// Resets the error show count so the login-error limit starts fresh, shows the login panel and
    /// loads the login scene.
    /// </summary>
    private void BackToLoginScene()
    {
        ErrorMessage.ResetShowCount();
        LoginHost.SetLoginPanelShow();
        LoadSceneManager.Instance.LoadScene(SceneState.Login, SceneState.Login, true, string.Empty);
    }
    /// <summary>
    /// Forgets the IP country and proxy label written by CmdLoginCallback, plus DownloadConfig's
    /// connection data when DownloadConfig exists.
    /// </summary>
    private void ClearNetCnctRecord()
    {
        Local.DeleteKey(SaveType.IP_COUNTRY);
        Local.DeleteKey(SaveType.CNCT_PROXY);
        if (DownloadConfig.MonoRef != null)
        {
            DownloadConfig.MonoRef.ClearCnctData();
        }
    }
    /// <summary>
    /// Reads the code from the STATUS response header by splitting it on spaces. Example: "HTTP/1.1
    /// 503 Service Unavailable" yields 503. Two words or fewer, no STATUS header, an unfinished
    /// request, no headers or a parse error give the NORMAL value; a null module or connection
    /// gives WWW_ERROR.
    /// </summary>
    private int GetHttpStatusCode(ArkConnModule www)
    {
        try
        {
            if (www == null || www.getConn() == null)
            {
                return (int)HttpStatusCode.WWW_ERROR;
            }
            if (www.getConn().isDone == true && www.getConn().responseHeaders != null && www.getConn().responseHeaders.Count > 0)
            {
                foreach (KeyValuePair<string, string> headerData in www.getConn().responseHeaders)
                {
                    if (headerData.Key == "STATUS")
                    {
                        char[] delimiterChars = {' '};
                        string[] words = headerData.Value.Split(delimiterChars);
                        if (words.Length > 2)
                        {
                            return Convert.ToInt32(words[1]);
                        }
                    }
                }
            }
            else
            {
                return (int)HttpStatusCode.NORMAL;
            }
        }
        catch (Exception e)
        {
			Debug.LogError(e.ToString());
        }
        return (int)HttpStatusCode.NORMAL;
    }

    /// <summary>
    /// These three read m_ServerTimeStamper, which CmdLoginCallback resets from the login reply's
    /// server time.
    /// </summary>
    public long GetServerTimeStamper10()
    {
        return m_ServerTimeStamper.GetNow_10;
    }
    public long GetServerTimeStamper16()
    {
        return m_ServerTimeStamper.GetNow_16;
    }

	public double GetBaseTimeFromServer()
	{
		return m_ServerTimeStamper.GetBase_10;
	}

    /// <summary>
    /// Adds GetServerTimeStamper10 as seconds to 1970-01-01 08:00:00. Example: 86400 gives
    /// 1970-01-02 08:00:00.
    /// </summary>
    public DateTime GetServerTime()
    {
        return new DateTime(1970, 1, 1, 8, 0, 0).AddSeconds(GetServerTimeStamper10());
    }

    /// <summary>
    /// Deletes the saved login record and logs ArkClient out; CmdLoginCallback calls it when the
    /// server asks for login data to be cleared.
    /// </summary>
    public void CleanLoginRecord()
    {
        Local.DeleteLoginRecord();
        m_ArkClient.Logout();
    }
}
