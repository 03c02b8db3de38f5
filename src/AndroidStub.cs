/*
 * Bridges the game to the current Android activity. The first instance keeps itself across scene
 * loads and fetches the activity once into a static reference. Most public methods then forward
 * one call, by Java method name, to that activity. When no activity was fetched, as on any other
 * platform, they return an empty string, false, zero, null or an empty list. The object also polls
 * the back key and, on a fresh press, closes an open popup or steps back from the current lobby or
 * machine scene.
 */
using UnityEngine;
using System.Collections;//IEnumerator
using System;//Serializable
using System.Reflection;//Reflection
using System.Collections.Generic;
using MiniJSON;
using System.Runtime.InteropServices;//DllImport

public class AndroidStub : MonoBehaviour
{
    private const string androidObjAliasName = "AndroidStub";
    #region Android Function
    #region public variable
    /// <summary>
    /// Set once Initialize has reached the activity and queried the CPU type. Off Android there is
    /// no activity to reach, so Initialize sets it at once.
    /// </summary>
    public static bool IsAndroidInitFinished = false;
	/// <summary>
	/// Invoked after DoAction on each handled back-key press; when null, nothing extra runs.
	/// </summary>
	public System.Action m_IsAndroidKeyEscapPressCallBack;
    #endregion

    #region private variable
    /// <summary>
    /// The single live instance: Awake claims it for the first object, and OnDestroy releases it
    /// only when that same object is destroyed.
    /// </summary>
    private static AndroidStub s_monoRef = null;
    private bool m_bIsCpuX86 = false;

    /// <summary>
    /// Static, so every call shares the activity fetched by the first instance. It stays null off
    /// Android, which is why each guarded wrapper falls back to its default there.
    /// </summary>
    private static AndroidJavaObject javaObj;

    private bool m_bIsNetConnect = false;
    private bool m_bKeyPadEnable = true;//显示一个对话框时,不能再按Android Key显示其他对话框
    /// <summary>
    /// Escape state from the previous poll, so that only the change from released to held triggers
    /// an action.
    /// </summary>
    private bool m_bEscapeWasHeld = false;

    private string m_strUserAutoID = string.Empty;
    #endregion

    #region public  variable

    /// <summary>
    /// Nothing in this class assigns these fields beyond their initial values. The plain getters
    /// below return them, while the ByJava methods ask the activity on every call.
    /// </summary>
    public string m_strFcmPushToken = string.Empty;
    public bool m_bInstallToSDCard = false;
    public string m_strCountry = string.Empty;
    public string m_strLanguage = string.Empty;
    public string m_strAndroidVer = string.Empty;
    public string m_strDeviceModel = string.Empty;

    public bool m_bIsWifiConnect = true;
    public string m_strMacAddress = string.Empty;
    #endregion
    #region get_set
    public static AndroidStub MonoRef
    {
        get
        {
            return s_monoRef;
        }
    }
    #endregion
    #region Unity function
    /// <summary>
    /// The first instance survives scene loads and initializes the bridge. A later duplicate is
    /// deactivated and logged rather than destroyed; Start does not run on an inactive object, so
    /// the duplicate never begins polling.
    /// </summary>
    void Awake()
    {
        if (s_monoRef == null)
        {
            s_monoRef = this;
            GameObject.DontDestroyOnLoad(this.gameObject);
            this.Initialize();
        }
        else
        {
            this.gameObject.SetActive(false);
            Debug.LogError(this.GetType().Name + " Double SingleMono");
        }
    }

    /// <summary>
    /// Clears the singleton slot only if this object holds it, so a destroyed duplicate cannot
    /// clear the live instance. The static activity reference is left as it is.
    /// </summary>
    void OnDestroy()
    {
        if (s_monoRef == this)
        {
            s_monoRef = null;
        }
        CancelInvoke("CheckAndroidKeyPad");
    }

    void Start()
    {
        // Polls the back key every 0.1 s after a 1 s delay. Input.GetKey reports true on every
        // frame the key is held, so a press is handled only once until the key is released.
        InvokeRepeating("CheckAndroidKeyPad", 1f, 0.1f);
    }

    /// <summary>
    /// Destroying the object here makes OnDestroy run, which stops the polling and frees the
    /// singleton slot.
    /// </summary>
    void OnApplicationQuit()
    {
        Destroy(this.gameObject);
    }

    #endregion
    #region Initialize
    private void Initialize()
    {
        Debug.Log("AndroidStub Initialize init", Debug.PrintLevel.all);
        if (Application.platform != RuntimePlatform.Android)
        {
            IsAndroidInitFinished = true;
            return;
        }
        // Only the class handle is disposed by the using block; the activity reference it returns
        // is kept in javaObj.
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            javaObj = jc.GetStatic<AndroidJavaObject>("currentActivity");
        }
        // These steps must come after javaObj is set. Each is a guarded call, so running it
        // earlier would do nothing, and the CPU check would report false.
        StartSession();
        SetJavaLogShow(false);
        m_bIsCpuX86 = GetIsCpuX86ByJava();
        Debug.Log("unity get cpu is x86:" + m_bIsCpuX86, Debug.PrintLevel.all);
        IsAndroidInitFinished = true;
        SetPatchActive();
        Debug.Log("Initialize init over", Debug.PrintLevel.all);
    }

    #endregion
    #region check AndoridKey
    /// <summary>
    /// Detects the moment Escape goes from released to held. For polls reading held, held,
    /// released, held, it acts on the first and fourth only. The previous state is stored before
    /// the enable check, so a press that begins while the key pad is disabled is never handled,
    /// even after it is re-enabled, until the key is released and pressed again.
    /// </summary>
    private void CheckAndroidKeyPad()
    {
        bool bEscapeHeld = Input.GetKey(KeyCode.Escape);
        bool bWasHeld = m_bEscapeWasHeld;
        m_bEscapeWasHeld = bEscapeHeld;
        if (!bWasHeld && IsAndroidKeyEscapPress)
        {
            // Disabled before DoAction runs. DoAction turns the key pad back on in every path,
            // either at once or one second after closing a popup.
            SetKeyPadEnable(false);
            DoAction();
			// Runs after DoAction, by which time the key pad is usually enabled again.
			if(null != m_IsAndroidKeyEscapPressCallBack)
			{
				m_IsAndroidKeyEscapPressCallBack();
			}
        }
    }

    public void SetKeyPadEnable(bool bEnable)
    {
        m_bKeyPadEnable = bEnable;
    }

    /// <summary>
    /// True only while the key pad is enabled, Escape is held and LoadingHost reports no scene load
    /// in progress. It reads Input directly, apart from the edge tracking in CheckAndroidKeyPad.
    /// </summary>
    public bool IsAndroidKeyEscapPress
    {
        get
        {
            if (m_bKeyPadEnable)
            {
                if (((Input.GetKey(KeyCode.Escape)) && (!LoadingHost.s_bIsLoadingScene)))
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Picks the back action by state, in this order. A multiplayer game does nothing. An open
    /// popup is closed, unless a purchase is running or an error message is showing. Otherwise,
    /// when no level is loading, the lobby asks to confirm exiting, the rich lobby returns to the
    /// lobby, and a machine returns to whichever lobby MachineState records.
    /// </summary>
    private void DoAction()
    {
        if (DragonCtrl.State == DragonCtrl.DragonState.MULTI_PLAYER_GAME)//多人游戏中
        {
            SetKeyPadEnable(true);
            return;
        }
        if (PopUpMessageCtrl.IsNowShowMessage())
        {
            if(BuyCtrl.Instance.IsBuying)
            {
                SetKeyPadEnable(true);
                return;
            }
            if (ErrorMessage.IsShow)
            {
                SetKeyPadEnable(true);
                return;
            }
            PopUpMessageCtrl.UndoAction();
            // This path skips the final re-enable, so the key pad stays off for one second after
            // the popup is undone.
            Invoke("DelayEnableKeyPad", 1);
            return;
        }
        if (!Application.isLoadingLevel)
        {
            if (DragonCtrl.State == DragonCtrl.DragonState.LOBBY)
            {
                // Passes this object and the name of ExitApp below, which quits the application.
                PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, MultLang.GetText(Txt.EXIT_APP_TIPS), base.gameObject, "ExitApp", true);
            }
            else if (DragonCtrl.State == DragonCtrl.DragonState.RICH_LOBBY)
            {
                LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.Lobby, true);
            }
            else if (DragonCtrl.State == DragonCtrl.DragonState.MACHINE)
            {
                // Any other machine state leaves nothing to load.
                if (DragonCtrl.MachineState == DragonCtrl.DragonState.LOBBY)
                {
                    LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.Lobby, true);
                }
                else if (DragonCtrl.MachineState == DragonCtrl.DragonState.RICH_LOBBY)
                {
                    LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.RichLobby, true);
                }
            }
        }
        SetKeyPadEnable(true);
    }

    void DelayEnableKeyPad()
    {
        SetKeyPadEnable(true);
    }

    void ExitApp()
    {
        Application.Quit();
    }

    #endregion
    #region Flurry
    public void EndSession()
    {
    }

    public void StartSession()
    {
    }
    #endregion
    #region other
    private void SetPatchActive()
    {
        Debug.Log("AndroidStub SetPatchActive", Debug.PrintLevel.all);
        string fristStr = "file:///";
        if (getIsInstallToSDCard())
        {
            fristStr = "file://";
        }
    }

    /// <summary>
    /// The activity methods are looked up by name when each call runs, so a name that does not
    /// match fails only at that call.
    /// </summary>
    public string getGameVersionByJava()
    {
        if (javaObj != null)
            return javaObj.Call<string>("getVersionName");
        return string.Empty;
    }

    /// <summary>
    /// A comma-separated answer comes back separated by semicolons. A null or empty answer gives an
    /// empty string.
    /// </summary>
    public string getEmailByJava()
    {
        string email = string.Empty;
        if (javaObj != null)
        {
            string tmpEmail = javaObj.Call<string>("getEmail");
            if (!string.IsNullOrEmpty(tmpEmail))
            {
                email = tmpEmail.Replace(",", ";");
            }
        }
        return email;
    }

    void changeUserFromAndroid()
    {
        if (javaObj != null)
            javaObj.Call("changeUser", m_strUserAutoID);
    }

    /// <summary>
    /// Returns [width, height]; for example, {"width":1920,"height":1080} gives [1920, 1080]. The
    /// list is empty without an activity or when the text does not parse to a dictionary. A missing
    /// key becomes 0, because the non-generic indexer yields null and Convert.ToInt32 maps null to
    /// 0.
    /// </summary>
    public List<int> getResolution()
    {
        List<int> resolutions = new List<int>();

        string resolutionsJsonStr = string.Empty;
        IDictionary dctResolutions = null;

        if (javaObj != null)
        {
            resolutionsJsonStr = javaObj.Call<string>("getResolution");

            dctResolutions = (IDictionary)MiniJSON.Json.Deserialize(resolutionsJsonStr);
            if (dctResolutions != null)
            {
                resolutions.Add(Convert.ToInt32(dctResolutions["width"]));
                resolutions.Add(Convert.ToInt32(dctResolutions["height"]));
            }
        }
        return resolutions;
    }

	/// <summary>
	/// Parses the answer as a decimal count; for example, "1048576" gives 1048576. An empty answer
	/// is logged and gives 0. A negative or too-large value such as "-1" raises OverflowException,
	/// which is caught and also gives 0.
	/// </summary>
	public UInt64 getCanUseStorageSpace()
	{
		UInt64 ret = 0;
		string space = String.Empty;
		try
		{
			if (javaObj != null)
			{
				space = javaObj.Call<string>("getCanUseStorageSpace");

				Debug.Log("getCanUseStorageSpace:" + space, Debug.PrintLevel.all);

				if (!string.IsNullOrEmpty(space))
				{
                    ret = Convert.ToUInt64(space);
				}
				else
				{
					Debug.LogError("Storage Space data error:" + space);
				}
			}
		}
        catch (OverflowException)
        {
            Debug.LogError(String.Format("Unable to convert '0x{0}' to an unsigned long integer.", space));
        }
		return ret;
	}

    public string getCountry()
    {
        return m_strCountry;
    }

    public string getCountryByJava()
    {
        string strCountry = string.Empty;
        if (javaObj != null)
            strCountry = javaObj.Call<string>("getCountry");
        return strCountry;
    }

    public string getLanguage()
    {
        return m_strLanguage;
    }

    public string getLanguageByJava()
    {
        string strLanguage = string.Empty;
        if (javaObj != null)
            strLanguage = javaObj.Call<string>("getLanguage");
        return strLanguage;
    }

    public string getAndroidVer()
    {
        return m_strAndroidVer;
    }

    public string getAndroidVerByJava()
    {
        string strAndroidVer = string.Empty;
        if (javaObj != null)
            strAndroidVer = javaObj.Call<string>("getVersionForOS");
        return strAndroidVer;
    }

    public string getDeviceModel()
    {
        return m_strDeviceModel;
    }

    public string getDeviceModelByJava()
    {
        string strDeviceModel = string.Empty;
        if (javaObj != null)
            strDeviceModel = javaObj.Call<string>("getDeviceName");
        return strDeviceModel;
    }

    /// <summary>
    /// Pairs with setIntentStrInit, which asks the activity to reset the value. The SN, coupon,
    /// push data, deep path and QCode methods follow the same read-then-reset pattern.
    /// </summary>
    public string getIntentStr()
    {
        string intentStr = string.Empty;
        if (javaObj != null)
            intentStr = javaObj.Call<string>("getIntentStr");
        return intentStr;
    }

    public void setIntentStrInit()
    {
        if (javaObj != null)
            javaObj.Call("setIntentStrInit");
    }

    public string getSnID()
    {
        string snID = string.Empty;
        if (javaObj != null)
            snID = javaObj.Call<string>("getSNId");
        return snID;
    }

    public void setSnInit()
    {
        if (javaObj != null)
            javaObj.Call("setSNInit");
    }

    public string getCouponStr()
    {
        string couponStr = string.Empty;
        if (javaObj != null)
            couponStr = javaObj.Call<string>("getCouponData");
        return couponStr;
    }

    public void setCouponStrInit()
    {
        if (javaObj != null)
            javaObj.Call("setCouponDataInit");
    }

    /// <summary>
    /// Returns [connected, using Wi-Fi] from one JSON answer, or an empty list when there is no
    /// activity or no dictionary. A missing key becomes false, since Convert.ToBoolean maps null to
    /// false.
    /// </summary>
    public List<bool> getConnectInfo()
    {
        List<bool> connectInfo = new List<bool>();
        string connectInfoJsonStr = string.Empty;
        IDictionary dctConnectInfo = null;

        if (javaObj != null)
        {
            connectInfoJsonStr = javaObj.Call<string>("getConnectInfo");

            dctConnectInfo = (IDictionary)MiniJSON.Json.Deserialize(connectInfoJsonStr);
            if (dctConnectInfo != null)
            {
                connectInfo.Add(Convert.ToBoolean(dctConnectInfo["isConnect"]));
                connectInfo.Add(Convert.ToBoolean(dctConnectInfo["isUseWifi"]));
            }
        }
        Debug.Log("connect8", Debug.PrintLevel.all);
        return connectInfo;
    }

    public bool getIsNetConnect()
    {
        return m_bIsNetConnect;
    }
    /// <summary>
    /// Reads the same JSON as getConnectInfo but returns only the connected flag, or false when
    /// anything is missing.
    /// </summary>
    public bool getIsNetConnectByJava()
    {
        bool retData = false;
        string connectInfoJsonStr = string.Empty;
        IDictionary dctConnectInfo = null;
        if (javaObj != null)
        {
            connectInfoJsonStr = javaObj.Call<string>("getConnectInfo");
            dctConnectInfo = (IDictionary)MiniJSON.Json.Deserialize(connectInfoJsonStr);
            if (dctConnectInfo != null)
            {
                if (dctConnectInfo["isConnect"] != null)
                {
                    retData = Convert.ToBoolean(dctConnectInfo["isConnect"]);
                }
            }
        }
        Debug.Log("getIsNetConnect:" + (retData ? "True" : "False"), Debug.PrintLevel.all);
        return retData;
    }

    public bool getIsWifiConnect()
    {
        return m_bIsWifiConnect;
    }

    public bool getIsWifiConnectByJava()
    {
        bool retData = false;
        string connectInfoJsonStr = string.Empty;
        IDictionary dctConnectInfo = null;
        if (javaObj != null)
        {
            connectInfoJsonStr = javaObj.Call<string>("getConnectInfo");
            dctConnectInfo = (IDictionary)MiniJSON.Json.Deserialize(connectInfoJsonStr);
            if (dctConnectInfo != null)
            {
                if (dctConnectInfo["isUseWifi"] != null)
                    retData = Convert.ToBoolean(dctConnectInfo["isUseWifi"]);
            }
        }
        return retData;
    }

    public string getMacAddress()
    {
        return m_strMacAddress;
    }

    public string getMacAddressByJava()
    {
        string strMacAddress = string.Empty;
        if (javaObj != null)
            strMacAddress = javaObj.Call<string>("getMacAddress");
        return strMacAddress;
    }

    public bool getIsInstallToSDCard()
    {
        return m_bInstallToSDCard;
    }

    public bool getIsInstallToSDCardByJava()
    {
		if (javaObj != null)
			return javaObj.Call<bool>("getIsInstallToSDCard");
		return false;
    }

	/// <summary>
	/// Sends the JavaScript switch as 1 or 0 before showing the page. This plain view uses the
	/// SetWebView0 switch, while the positioned views below share SetWebView1.
	/// </summary>
	public void ShowWebView(string url, string callBackTargetName, string callBackMethodName, string userID, bool enableJS)
	{
		if (null != javaObj)
		{
			javaObj.Call("SetWebView0_EnableJavaScripts", ((enableJS)?(1):(0)));
			object[] parms = { url, callBackTargetName, callBackMethodName , userID};
			javaObj.Call("ShowWebView", url, callBackTargetName, callBackMethodName , userID);
		}
	}
		
	/// <summary>
	/// Makes three calls in order: the JavaScript switch, then the close button with the callback
	/// target and method, then the view with its rectangle and URL.
	/// </summary>
	public void ShowWebViewX(int left, int top, int width, int height, string url, string userID, bool enableJS,
		                     bool haveCloseBtn = false, string callBackTargetName = "", string callBackMethodName = "")
	{
		if (null != javaObj)
		{
			javaObj.Call("SetWebView1_EnableJavaScripts", ((enableJS)?(1):(0)));
			javaObj.Call("SetWebviewX_Params", haveCloseBtn, callBackTargetName, callBackMethodName);
			javaObj.Call("ShowWebViewX", left, top, width, height, url, userID);
		}
	}

	/// <summary>
	/// Follows the same sequence as ShowWebViewX, but the activity receives HTML content instead of
	/// a URL.
	/// </summary>
	public void ShowWebViewByHTML(int left, int top, int width, int height, string html, string userID, bool enableJS,
		bool haveCloseBtn = false, string callBackTargetName = "", string callBackMethodName = "")
	{
		if (null != javaObj)
		{
			javaObj.Call("SetWebView1_EnableJavaScripts", ((enableJS)?(1):(0)));
			javaObj.Call("SetWebviewX_Params", haveCloseBtn, callBackTargetName, callBackMethodName);
			javaObj.Call("ShowWebViewByHtmlContent", left, top, width, height, html);
		}
	}

    public void CloseWebViewX()
    {
        if (null != javaObj)
        {
			javaObj.Call("CloseWebViewX");
        }	
    }

    public string GetGoogleCloudMessageIDByJava()
    {
        string id = string.Empty;
        if (null != javaObj)
            id = javaObj.Call<string>("getRegIdFromGCM");
        return id;
    }

    /// <summary>
    /// Returns null, not an empty array, when there is no activity or no data. Otherwise it splits
    /// on ';', so "a;b;" gives three entries, the last one empty.
    /// </summary>
    public string[] GetGCMPushDataByJava()
    {
        string[] Data = null;
        if (null != javaObj)
        {
            string strData = javaObj.Call<string>("getPushData");
            if (!string.IsNullOrEmpty(strData))
                Data = strData.Split(';');
        }
        return Data;
    }

    public void CleanGCMPushDataByJava()
    {
        if (null != javaObj)
        {
            javaObj.Call("cleanPushData");
        }
    }
     
	public bool IsTablet()
	{
		bool isTablet = false;
		if (null != javaObj)
			isTablet = javaObj.Call<bool>("IsTablet");
		return isTablet;
	}

    public string GetMediaSourceByJava()
    {
        string mediaSource = string.Empty;
        if (null != javaObj)
            mediaSource = javaObj.Call<string>("getMediaSource");
        return mediaSource;
    }

    public string GetCampaignSourceByJava()
    {
        string campaignSource = string.Empty;
        if (null != javaObj)
            campaignSource = javaObj.Call<string>("getCampaignSource");
        return campaignSource;
    }

    public void SetJavaLogShow(bool show)
    {
        if (null != javaObj)
            javaObj.Call("setIsShowLog", show);
        
    }

    public void SendEventWithParams(string strEvent, string strKey, string strValue, bool sendToAppier, string deviceModel)
    {
        if (null != javaObj)
            javaObj.Call("sendEventWithParams", strEvent, strKey, strValue, sendToAppier, deviceModel);
    }

    /// <summary>
    /// Any exception from the Java call is caught and logged, so a failure never reaches the
    /// caller.
    /// </summary>
    public void SetAppsFlyerCustomerUserID(string _sID) {
		try {
			if (null != javaObj)
			{
				Debug.LogError ("AppsFlyer SetCustomerID Start");
				javaObj.Call ("SetAppsFlyerCustomerUserID", _sID);
				Debug.LogError ("AppsFlyer SetCustomerID End");
			}
		} catch (Exception e) {
			Debug.LogError (e);
		}
    }

    public bool GetIsCpuX86ByJava()
    {
        bool isCpuX86 = false;
        if (null != javaObj)
            isCpuX86 = javaObj.Call<bool>("getIsCpuX86");
        return isCpuX86;
    }

    /// <summary>
    /// Returns the value Initialize stored once; off Android this is false.
    /// </summary>
    public bool GetIsCpuX86()
    {
        return m_bIsCpuX86;
    }

    public void UnZip(string sSourcefile, string sDestionationFile, int iBufferSize)
    {

    }

    public string GetDeepPathByJava()
    {
        string strDeepPath = string.Empty;

        if (null != javaObj)
            strDeepPath = javaObj.Call<string>("GetDeepPath");
        return strDeepPath;
    }

    public void CleanDeepPathByJava()
    {
        if (null != javaObj)
            javaObj.Call("CleanDeepPath");
    }

    public string GetQCodeByJava()
    {
        string strQCode = string.Empty;

        if (null != javaObj)
            strQCode = javaObj.Call<string>("GetQCode");
        return strQCode;
    }

    public void CleanQCodeByJava()
    {
        if (null != javaObj)
            javaObj.Call("CleanQCode");
    }

    public string GetADIDByJava()
    {
        string strADID = string.Empty;

        if (null != javaObj)
            strADID = javaObj.Call<string>("GetAdId");
        return strADID;
    }

    public string GetAdSourceByJava()
    {
        string strAdSource = string.Empty;

        if (null != javaObj)
            strAdSource = javaObj.Call<string>("getAdSource");
        return strAdSource;
    }



    public void SendGamePlayToAppier(string strGameName)
    {
        if (null != javaObj)
            javaObj.Call("SendPlayGameToAppier", strGameName);
    }

    public void SendGiftboxGivenToAppier(string strCurrency, string strSaleCode)
    {
        if (null != javaObj)
            javaObj.Call("SendGiftboxGivenToAppier", strCurrency, strSaleCode);
    }

    public void SendPurchaseToAppier(string strCurrency, string strPurchaseAmount, string strSaleCode, string strCoin, string strGem,
        string strTicket, string strItem, string strItemCnt, string strFirstPurchase)
    {
        if (null != javaObj)
            javaObj.Call("SendPurchaseToAppier", strCurrency, strPurchaseAmount, strSaleCode, strCoin, strGem, strTicket, strItem, strItemCnt, strFirstPurchase);
    }

    public void SendToAppier(string strEventType, string strKey, string strValue)
    {
        if (null != javaObj)
            javaObj.Call("SendToAppier", strEventType, strKey, strValue);
    }

    /// <summary>
    /// Creates a new Java helper on every call and hands it the activity, the text to copy and the
    /// text to show. Unlike the other wrappers, it does not check javaObj first.
    /// </summary>
    public void CopyToClipboard(string strContent, string strForShow)
    {
		AndroidJavaObject clipboardTools = new AndroidJavaObject("com.test.ClipboardTools");//封装有复制功能的ClipboardTools实例
		if (null != clipboardTools)
		{
			clipboardTools.Call("copyTextToClipboard", javaObj, strContent, strForShow);
		}
		else
		{
		}
    }

	/// <summary>
	/// Returns null, not an empty string, when there is no activity.
	/// </summary>
	public string getMetaDataByKey(string strKey)
	{
		string retData = null;
		if (null != javaObj)
			retData = javaObj.Call<string>("getMetaData", strKey);
		return retData;
	}
    #endregion
    #endregion

}
