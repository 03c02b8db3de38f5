/*
 * Links a third-party account (Facebook, Twitter, QQ, WeChat or DALVEREX) to the current player,
 * or switches the player to it. Each public Get* or register entry resets m_LoginInfo, records the
 * provider in m_TryBindType and starts that provider's SDK, plugin or web OAuth chain. The final
 * callback of each chain fills m_LoginInfo with an id and token and sends GET_ARK_USER_DATA with
 * from_type and from_id. GetArkDataCallback sorts the reply into LOGIN or BIND and either shows a
 * panel or calls Handle at once. Handle commits the stored state to LoginHost and reloads the
 * Login scene, while NotToHandle discards it. Outcomes reach listeners through the static
 * s_AskUserCallback and s_FBLoginCallback events on the single shared instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Ark;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Bind 3PCtrl.
/// </summary>
public class Bind3PCtrl
{

    /// <summary>
    /// Outcome of the last user-data lookup. DEFAULT is the idle value restored by Handle and
    /// NotToHandle. BIND means the reply had no user_id, and LOGIN means it had one.
    /// </summary>
    public enum HandleType
    {
        DEFAULT = 0,
        BIND,
        LOGIN
    }

    /// <summary>
    /// Provider of the flow in progress. It reads Unknown after Handle or NotToHandle, and
    /// GetArkDataCallback uses it as the new_type shown on the notice panel.
    /// </summary>
    public ArkClient.LoginType TryBindType
    {
        get
        {
            return this.m_TryBindType;
        }
    }

    /// <summary>
    /// Returns the instance built by the static initializer, so it is never null. Every flow shares
    /// its m_LoginInfo, m_TryBindType and m_HandleType, so starting a second provider overwrites
    /// the first one's pending state.
    /// </summary>
    public static Bind3PCtrl Instance
    {
        get
        {
            return s_instance;
        }
    }

    /// <summary>
    /// Empty, so nothing has to be prepared before the Get* entry points are called.
    /// </summary>
    public void Init()
    {
    }

    /// <summary>
    /// Reply handler for GET_ARK_USER_DATA, shared by every provider chain. It only sets
    /// m_HandleType and either shows a panel or calls Handle. m_TryBindType and m_LoginInfo must
    /// already be filled by the chain that sent the command.
    /// </summary>
    private void GetArkDataCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        // A failed status or a missing payload reports false and returns without touching the
        // pending state.
        if (status != ArkClient.ResultStatus.SUCCESS || cmdData == null)
        {
            if (s_AskUserCallback != null)
            {
                s_AskUserCallback(false);
            }

            return;
        }

        try
        {
            JSON jsonData = cmdData.ToJSON("data");
            // Only the presence of the user_id key decides, not its value. Data holding user_id
            // gives LOGIN (the id already belongs to a user), and data without it gives BIND (the
            // id is free to attach).
            m_HandleType = jsonData.fields.ContainsKey("user_id") ? HandleType.LOGIN : HandleType.BIND;
            // Guest and Device players take a BIND result straight to Handle without a
            // confirmation panel. Every other account type gets a LOGIN_NOTICE_MESSAGE panel
            // first.
            if (UserData.Instance.m_ThirdPartyType == ArkClient.LoginType.Guest || UserData.Instance.m_ThirdPartyType == ArkClient.LoginType.Device)
            {
                switch (m_HandleType)
                {
                    case HandleType.LOGIN:
                        // Shows the owning user's info from the reply data. The true result tells
                        // the listener that a panel is now on screen rather than that the flow has
                        // finished.
                        PopUpMessageCtrl.ShowToolMessage(PopUpMessageCtrl.ToolPanelType.LOGIN_USERINFO_MESSAGE, jsonData);
                        if (s_AskUserCallback != null) {
                            s_AskUserCallback(true);
                        }
                    break;

                    case HandleType.BIND:
                        // A DALVEREX BIND goes ahead only when m_isDALVEREXNewAccountBind was set
                        // beforehand. Otherwise an error panel is shown and the method returns
                        // with no event fired and the pending state kept.
                        if (m_TryBindType == ArkClient.LoginType.DALVEREX && !m_isDALVEREXNewAccountBind)
                        {
                            PopUpMessageCtrl.ShowLoginPanelMessage(PopUpMessageCtrl.LoginPanelType.LOGIN_ERROR_MESSAGE);
                            return;
                        }
                        else
                        {
                            // The flag is cleared before Handle, so every later DALVEREX lookup
                            // needs it set again.
                            m_isDALVEREXNewAccountBind = false;
                            Handle();
                        }
                    break;

                    default:
                        // Not reached for LOGIN or BIND. It logs the try type and reports false.
                        Debug.LogError("!!!! m_TryBindType: " + m_TryBindType);
                        if (s_AskUserCallback != null) {
                            s_AskUserCallback(false);
                        }
                    break;
                }
            }
            else
            {
                // Non-guest players already have a linked account, so a bind replaces that link
                // and is shown as a notice first.
                switch (m_HandleType)
                {
                    case HandleType.LOGIN:
                        PopUpMessageCtrl.ShowToolMessage(PopUpMessageCtrl.ToolPanelType.LOGIN_USERINFO_MESSAGE, jsonData);
                        if (s_AskUserCallback != null) {
                            s_AskUserCallback(true);
                        }
                        break;

                    case HandleType.BIND:
                        if(m_TryBindType == ArkClient.LoginType.DALVEREX && !m_isDALVEREXNewAccountBind)
                        {
                            PopUpMessageCtrl.ShowLoginPanelMessage(PopUpMessageCtrl.LoginPanelType.LOGIN_ERROR_MESSAGE);
                        }
                        else 
                        {
                            m_isDALVEREXNewAccountBind = false;
                            // ori_type is the current login type from NetCnct and new_type is the
                            // pending provider. The notice panel receives both together with the
                            // reply data.
                            jsonData.fields.Add("ori_type", NetCnct.Instance.m_LoginType.ToString());
                            jsonData.fields.Add("new_type", TryBindType.ToString());
                            PopUpMessageCtrl.ShowToolMessage(PopUpMessageCtrl.ToolPanelType.LOGIN_NOTICE_MESSAGE, jsonData);
                            if (s_AskUserCallback != null) {
                                s_AskUserCallback(true);
                            }
                        }
                        break;

                    default:
                        Debug.LogError("!!!! m_TryBindType: " + m_TryBindType);
                        if (s_AskUserCallback != null) {
                            s_AskUserCallback(false);
                        }
                        break;
                }
            }
        }
        catch (Exception e)
        {
            // Any exception while reading the reply or showing a panel is logged and reported as
            // false.
            Debug.LogError(e.ToString());
            if (s_AskUserCallback != null) {
                s_AskUserCallback(false);
            }
        }
    }

    /// <summary>
    /// Commits the pending flow. For BIND it maps m_TryBindType to the matching BindType; in every
    /// case it copies the login type and m_LoginInfo into LoginHost's static fields before loading
    /// the Login scene. Unlike NotToHandle it does not reset m_LoginInfo. LogCtrl.SaveEndData runs
    /// first, even when the type falls through to the default case.
    /// </summary>
    public void Handle()
    {
        // Send log 
        LogCtrl.Instance.SaveEndData();

        if (m_HandleType == HandleType.BIND)
        {
            switch (m_TryBindType)
            {
                case ArkClient.LoginType.Facebook:
                    // The three LoginHost statics are assigned before LoadScene, so they are
                    // already in place when the Login scene is requested.
                    LoginHost.s_TryBindType = ArkClient.BindType.Facebook;
                    LoginHost.s_TryLoginType = m_TryBindType;
                    LoginHost.s_TryLoginInfo = m_LoginInfo;

                    LoadSceneManager.Instance.LoadScene(SceneState.Login, SceneState.Login);
                    break;
                
                case ArkClient.LoginType.Twitter:
                	LoginHost.s_TryBindType = ArkClient.BindType.Twitter;
                    LoginHost.s_TryLoginType = m_TryBindType;
                    LoginHost.s_TryLoginInfo = m_LoginInfo;

                    // For Twitter, twitterRecordLogin is called before the scene load, on both the
                    // bind and the login path.
                    NetCnct.Instance.ArkClient.twitterRecordLogin();
                    LoadSceneManager.Instance.LoadScene(SceneState.Login, SceneState.Login);
                    break;

                case ArkClient.LoginType.QQ:
                    LoginHost.s_TryBindType = ArkClient.BindType.QQ;
                    LoginHost.s_TryLoginType = m_TryBindType;
                    LoginHost.s_TryLoginInfo = m_LoginInfo;

                    LoadSceneManager.Instance.LoadScene(SceneState.Login, SceneState.Login);
                    break;

                case ArkClient.LoginType.DALVEREX:
                    LoginHost.s_TryBindType = ArkClient.BindType.DALVEREX;
                    LoginHost.s_TryLoginType = m_TryBindType;
                    LoginHost.s_TryLoginInfo = m_LoginInfo;

                    LoadSceneManager.Instance.LoadScene(SceneState.Login, SceneState.Login);
                    break;

                case ArkClient.LoginType.WeChat:
                    LoginHost.s_TryBindType = ArkClient.BindType.WeChat;
                    LoginHost.s_TryLoginType = m_TryBindType;
                    LoginHost.s_TryLoginInfo = m_LoginInfo;

                    LoadSceneManager.Instance.LoadScene(SceneState.Login, SceneState.Login);
                    break;

                case ArkClient.LoginType.Huawei:
                    LoginHost.s_TryBindType = ArkClient.BindType.Huawei;
                    LoginHost.s_TryLoginType = m_TryBindType;
                    LoginHost.s_TryLoginInfo = m_LoginInfo;

                    LoadSceneManager.Instance.LoadScene(SceneState.Login, SceneState.Login);
                    break;

                default:
                    // Unknown types log an error and load no scene, but the state reset below
                    // still runs.
                    Debug.LogError("!!!! m_TryBindType: " + m_TryBindType);
                    break;
            }
        }
        else
        {
            // A non-BIND result (LOGIN or DEFAULT) sets only the login type and info and leaves
            // s_TryBindType as it was.
            LoginHost.s_TryLoginType = m_TryBindType;
            LoginHost.s_TryLoginInfo = m_LoginInfo;

            if(LoginHost.s_TryLoginType == ArkClient.LoginType.Twitter) {
            	NetCnct.Instance.ArkClient.twitterRecordLogin();
            }

            LoadSceneManager.Instance.LoadScene(SceneState.Login, SceneState.Login);
        }
        

        // The reset after the load request makes TryBindType read Unknown until the next entry
        // point sets it.
        m_TryBindType = ArkClient.LoginType.Unknown;
        m_HandleType = HandleType.DEFAULT;
    }

    /// <summary>
    /// Discards the pending result, for example when the user declines a panel. It clears login
    /// info, try type and handle type and changes no scene.
    /// </summary>
    public void NotToHandle()
    {
        m_LoginInfo.Reset();
        m_TryBindType = ArkClient.LoginType.Unknown;
        m_HandleType = HandleType.DEFAULT;
    }

    /// <summary>
    /// Logs out of an initialized Facebook session so the read-permission login starts fresh. It
    /// then marks Facebook as the pending provider. The result arrives in FBLoginCallback.
    /// </summary>
    public void GetFBLogin()
    {
        if (FB.IsInitialized)
        {
            Debug.Log("FB.LogOut", Debug.PrintLevel.all);
            FB.LogOut();
        }

        m_LoginInfo.Reset();
        m_TryBindType = ArkClient.LoginType.Facebook;
        var perms = new List<string>() { "user_friends,email,user_birthday" };
        FB.LogInWithReadPermissions(perms, FBLoginCallback);
    }

    /// <summary>
    /// Result of the read-permission login. An SDK error reports false to both events. A payload
    /// that fails to parse returns with no event fired. A session that is not logged in reports
    /// false to both events, and when the ArgsCtrl flag is set and the current token has expired,
    /// it first sends a Graph DELETE of the permissions and reports only once that call answers. On
    /// success it saves the id and token locally and records the publish permission.
    /// </summary>
    private void FBLoginCallback(IResult result)
    {
        Debug.Log("result==null: " + (result == null), Debug.PrintLevel.all);
        Debug.Log("resut.Text length: " + (result.RawResult == null ? 0 : result.RawResult.Length), Debug.PrintLevel.all);
        Debug.Log("result.Error: " + result.Error, Debug.PrintLevel.all);

        // An empty or null Error counts as no error.
        if (!string.IsNullOrEmpty(result.Error))
        {
            Debug.LogError("result.Error: " + result.Error);
            if (s_FBLoginCallback != null) {
                s_FBLoginCallback(false);
            }

            if (s_AskUserCallback != null) {
                s_AskUserCallback(false);
            }

            return;
        }

        JSON resultData = new JSON();
        try
        {
            // Assigning serialized parses RawResult, so a parse failure surfaces here as an
            // exception.
            resultData.serialized = result.RawResult;
        }
        catch (Exception e)
        {
            Debug.LogError("Facebook parse login data error: " + e.ToString());
            return;
        }

        var loginOk = FB.IsLoggedIn;

        if (!loginOk)
        {
            Debug.LogError("FBLoginCallback loginOk: " + loginOk);

            if (ArgsCtrl.Instance.m_bIsFbLoginFailDeletePermission)
            {
                Debug.LogError("m_bIsFbLoginFailDeletePermission: " + ArgsCtrl.Instance.m_bIsFbLoginFailDeletePermission);
                // Expired means ExpirationTime is earlier than the current UTC time. A live or
                // missing token skips the DELETE and reports false at once.
                if (AccessToken.CurrentAccessToken != null &&
                    AccessToken.CurrentAccessToken.ExpirationTime < DateTime.UtcNow)
                {
                    // Both events fire inside this delegate, so listeners hear nothing until the
                    // Graph call completes.
                    FB.API("me/permissions?access_token=" + AccessToken.CurrentAccessToken.TokenString,
                                HttpMethod.DELETE, delegate(IGraphResult callback) {
                                    Debug.LogError("DELETE: permissions re login");

                                    if (s_AskUserCallback != null) {
                                        s_AskUserCallback(false);
                                    }

                                    if (s_FBLoginCallback != null) {
                                        s_FBLoginCallback(false);
                                    }
                                 });
                }
                else
                {
                    if (s_AskUserCallback != null) {
                        s_AskUserCallback(false);
                    }

                    if (s_FBLoginCallback != null) {
                        s_FBLoginCallback(false);
                    }
                }

            }
            else
            {
                if (s_AskUserCallback != null) {
                    s_AskUserCallback(false);
                }

                if (s_FBLoginCallback != null) {
                    s_FBLoginCallback(false);
                }
            }

            return;
        }
        Debug.LogError("ID: " + AccessToken.CurrentAccessToken.UserId);
        // Stores the Facebook user id and token under the F_USER_ID and F_TOKEN keys before any
        // server round trip.
        Local.SetString(SaveType.F_USER_ID, AccessToken.CurrentAccessToken.UserId);
        Local.SetString(SaveType.F_TOKEN, AccessToken.CurrentAccessToken.TokenString);

        // Check publish_actions permission
        var permissions = resultData.ToString("permissions");
        // A substring test on the serialized permissions text, so any text containing
        // publish_actions sets the flag.
        UserData.Instance.m_bPublishPermission = permissions.Contains("publish_actions");
        Debug.LogError("UserData.Instance.m_bPublishPermission: " + UserData.Instance.m_bPublishPermission);
        // In the DragonCtrl LOGIN state the result only serves the login screen.
        // s_FBLoginCallback(true) fires, no lookup is sent and m_LoginInfo stays reset.
        if (DragonCtrl.State == DragonCtrl.DragonState.LOGIN)
        {
            if (s_FBLoginCallback != null) {
                s_FBLoginCallback(true);
            }
        }
        else
        {
            JSON dataJS = new JSON();
            dataJS["from_type"] = "facebook";
            dataJS["from_id"] = AccessToken.CurrentAccessToken.UserId;
            NetCnct.Instance.SendCmd(CMD.GET_ARK_USER_DATA, dataJS, GetArkDataCallback);

            // Records Facebook, the user id and the token string so that Handle can pass them to
            // LoginHost once the lookup reply is handled.
            m_LoginInfo.Set(ArkClient.LoginType.Facebook, AccessToken.CurrentAccessToken.UserId, AccessToken.CurrentAccessToken.TokenString);
        }
    }

    /// <summary>
    /// Waits fSecs seconds inside a coroutine, then requests publish_actions. The result goes to
    /// FBPublishPermissionsCallback.
    /// </summary>
    private IEnumerator CallLogInWithPublishPermissionsAfterSecs(float fSecs)
    {
        yield return new WaitForSeconds(fSecs);
        Debug.LogError("LogInWithPublishPermissions");
        var perms = new List<string>() { "publish_actions" };
        FB.LogInWithPublishPermissions(perms, FBPublishPermissionsCallback);
    }

    /// <summary>
    /// Handles the publish-permission login with the same branches as FBLoginCallback. It does not
    /// store the id and token locally, and in the non-login state it still sends the user-data
    /// lookup with the Facebook id.
    /// </summary>
    private void FBPublishPermissionsCallback(IResult result)
    {
        Debug.LogError("FBPublishPermissionsCallback");
        Debug.Log("result==null: " + (result == null), Debug.PrintLevel.all);
        Debug.Log("resut.Text length: " + (result.RawResult == null ? 0 : result.RawResult.Length), Debug.PrintLevel.all);
        Debug.Log("result.Error: " + result.Error, Debug.PrintLevel.all);

        if (!string.IsNullOrEmpty(result.Error))
        {
            Debug.LogError("result.Error: " + result.Error);
            if (s_FBLoginCallback != null) {
                s_FBLoginCallback(false);
            }

            if (s_AskUserCallback != null) {
                s_AskUserCallback(false);
            }

            return;
        }

        JSON resultData = new JSON();
        try
        {
            resultData.serialized = result.RawResult;
        }
        catch (Exception e)
        {
            Debug.LogError("Facebook parse login data error: " + e.ToString());
            return;
        }

        var loginOk = FB.IsLoggedIn;

        if (!loginOk)
        {
            Debug.LogError("FBPublishPermissionsCallback loginOk: " + loginOk);

            if (ArgsCtrl.Instance.m_bIsFbLoginFailDeletePermission)
            {
                Debug.LogError("m_bIsFbLoginFailDeletePermission: " + ArgsCtrl.Instance.m_bIsFbLoginFailDeletePermission);
                if (AccessToken.CurrentAccessToken != null &&
                    AccessToken.CurrentAccessToken.ExpirationTime < DateTime.UtcNow)
                {
                    FB.API("me/permissions?access_token=" + AccessToken.CurrentAccessToken.TokenString,
                                HttpMethod.DELETE, delegate(IGraphResult callback) {
                                    Debug.LogError("DELETE: permissions re login");

                                    if (s_AskUserCallback != null) {
                                        s_AskUserCallback(false);
                                    }

                                    if (s_FBLoginCallback != null) {
                                        s_FBLoginCallback(false);
                                    }
                                 });
                }
                else
                {
                    if (s_AskUserCallback != null) {
                        s_AskUserCallback(false);
                    }

                    if (s_FBLoginCallback != null) {
                        s_FBLoginCallback(false);
                    }
                }
            }
            else
            {
                if (s_AskUserCallback != null) {
                    s_AskUserCallback(false);
                }

                if (s_FBLoginCallback != null) {
                    s_FBLoginCallback(false);
                }
            }

            return;
        }

        // Check publish_actions permission
        var permissions = resultData.ToString("permissions");
        UserData.Instance.m_bPublishPermission = permissions.Contains("publish_actions");
        Debug.LogError("UserData.Instance.m_bPublishPermission: " + UserData.Instance.m_bPublishPermission);
        if (DragonCtrl.State == DragonCtrl.DragonState.LOGIN)
        {
            if (s_FBLoginCallback != null) {
                s_FBLoginCallback(true);
            }
        }
        else
        {
            JSON dataJS = new JSON();
            dataJS["from_type"] = "facebook";
            dataJS["from_id"] = AccessToken.CurrentAccessToken.UserId;
            NetCnct.Instance.SendCmd(CMD.GET_ARK_USER_DATA, dataJS, GetArkDataCallback);

            m_LoginInfo.Set(ArkClient.LoginType.Facebook, AccessToken.CurrentAccessToken.UserId, AccessToken.CurrentAccessToken.TokenString);
        }
    }

    /// <summary>
    /// Logs out of any earlier QQ session, marks QQ as pending and starts the QQ chain. An
    /// exception from the logout is only logged, so a missing session does not stop the new login.
    /// </summary>
    public void GetQQData()
    {
        try
        {
            NetCnct.Instance.ArkClient.QQLogout();
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
        }

        m_LoginInfo.Reset();
        m_TryBindType = ArkClient.LoginType.QQ;
        ArkUtility.StartAsync(StartQQLogin());
    }

    /// <summary>
    /// Installs a fresh QQLoginParam as ArkClient.LoginResultParam. Both QQ callbacks cast that
    /// same object, so it must stay a QQLoginParam until the chain ends. The monitor callbacks are
    /// registered before QQDoLogin so its replies have somewhere to go.
    /// </summary>
    private IEnumerator StartQQLogin()
    {
        NetCnct.Instance.ArkClient.LoginResultParam = new ArkClient.QQLoginParam(NetCnct.Instance.ArkClient);
        ArkClient.QQLoginParam qqParam = (ArkClient.QQLoginParam)NetCnct.Instance.ArkClient.LoginResultParam;

        ArkClient.QQLoginMonitor.EnsureExist();
        ArkClient.QQLoginMonitor.Inst.init(QQGetMeLoginCallback,
                                            QQGetMeUserInfoCallback);

        Debug.Log("qqParam.app_id " + qqParam.app_id, Debug.PrintLevel.all);
        NetCnct.Instance.ArkClient.QQDoLogin(qqParam.app_id);

        yield return null;
    }

    /// <summary>
    /// First QQ step. A parse failure or an Error field shows a network error, logs out and reports
    /// false. A Cancel field logs out and reports false without a popup. Otherwise it keeps the
    /// access token and openid and requests user info, whose reply arrives in
    /// QQGetMeUserInfoCallback.
    /// </summary>
    private void QQGetMeLoginCallback(string result)
    {
        Debug.Log("result length " + (result == null ? 0 : result.Length), Debug.PrintLevel.all);

        ArkClient.QQLoginParam qqParam = (ArkClient.QQLoginParam)NetCnct.Instance.ArkClient.LoginResultParam;
        JSON oriJSON = new JSON();
        try
        {
            oriJSON.serialized = result;
        }
        catch (Exception e)
        {
            Debug.LogError("QQ parse login data error: " + e.ToString());
            PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE,
                                              new ErrorInfo(ErrorType.LOGIN_NET_ERROR, 5));
            NetCnct.Instance.ArkClient.QQLogout();
            if (s_AskUserCallback != null) {
                s_AskUserCallback(false);
            }

            return;
        }

        // Error is tested before Cancel, so a reply carrying both is treated as an error and shows
        // the popup.
        string getMeError = oriJSON.ToString("Error");
        string getMeCancel = oriJSON.ToString("Cancel");
        if (!string.IsNullOrEmpty(getMeError))
        {
            Debug.LogError("QQLogin  getMe error: " + result.ToString());
            PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE,
                                              new ErrorInfo(ErrorType.LOGIN_NET_ERROR, 5));
            NetCnct.Instance.ArkClient.QQLogout();
            if (s_AskUserCallback != null) {
                s_AskUserCallback(false);
            }

            return;
        }
        // 使用者於取消授權, 退出登入流程
        else if (!string.IsNullOrEmpty(getMeCancel))
        {
            Debug.LogError("QQLogin  getMe error: " + result.ToString());
            NetCnct.Instance.ArkClient.QQLogout();
            if (s_AskUserCallback != null) {
                s_AskUserCallback(false);
            }

            return;
        }

        qqParam.AccessToken = oriJSON.ToString("access_token");
        qqParam.UserId = oriJSON.ToString("openid");

        NetCnct.Instance.ArkClient.QQGetUserInfo();
    }

    /// <summary>
    /// Second QQ step, with the same Error and Cancel handling as the first. On success it fills
    /// the name and avatar, stores QQ login info from the openid and access token saved in the
    /// first step, and sends the lookup with from_type qq.
    /// </summary>
    private void QQGetMeUserInfoCallback(string result)
    {
        ArkClient.QQLoginParam qqParam = (ArkClient.QQLoginParam)NetCnct.Instance.ArkClient.LoginResultParam;
        JSON userInfoJS = new JSON();
        try
        {

            userInfoJS.serialized = result;
        }
        catch (Exception e)
        {
            Debug.LogWarning("Parsing QQ me Error: " + e.ToString());
            // On a parse failure UserInfo is replaced with an empty object, so no partial data
            // stays in the param.
            qqParam.UserInfo = new JSON();
            PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE,
                                              new ErrorInfo(ErrorType.LOGIN_NET_ERROR, 5));
            NetCnct.Instance.ArkClient.QQLogout();
            if (s_AskUserCallback != null) {
                s_AskUserCallback(false);
            }

            return;
        }

        string getMeError = userInfoJS.ToString("Error");
        string getMeCancel = userInfoJS.ToString("Cancel");
        if (!string.IsNullOrEmpty(getMeError))
        {
            Debug.LogError("QQLogin  getMe error: " + result.ToString());
            PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE,
                                              new ErrorInfo(ErrorType.LOGIN_NET_ERROR, 5));
            NetCnct.Instance.ArkClient.QQLogout();
            if (s_AskUserCallback != null) {
                s_AskUserCallback(false);
            }

            return;
        }
        // 使用者於取消授權, 退出登入流程
        else if (!string.IsNullOrEmpty(getMeCancel))
        {
            Debug.LogError("QQLogin  getMe error: " + result.ToString());
            NetCnct.Instance.ArkClient.QQLogout();
            if (s_AskUserCallback != null) {
                s_AskUserCallback(false);
            }

            return;
        }

        // The reply is parsed a second time into the param's own UserInfo. userInfoJS was only
        // used for the Error and Cancel checks.
        qqParam.UserInfo.serialized = result;
        qqParam.UserName = qqParam.UserInfo.ToString("nickname");
        qqParam.ImageUrl = qqParam.UserInfo.ToString("figureurl_qq_2");

        // Set data
        string userType = "qq";
        string userID = qqParam.UserId;
        string userToken = qqParam.AccessToken;
        m_LoginInfo.Set(ArkClient.LoginType.QQ, userID, userToken);

        JSON dataJS = new JSON();
        dataJS["from_type"] = userType;
        dataJS["from_id"] = userID;
        NetCnct.Instance.SendCmd(CMD.GET_ARK_USER_DATA, dataJS, GetArkDataCallback);

    }

    /// <summary>
    /// Starts a DALVEREX bind by setting NetCnct.m_isBind and asking NetCnct to register and log in
    /// with the given account and password. No lookup is sent here, and m_LoginInfo stays reset
    /// until GetDALVEREXData runs.
    /// </summary>
    public void DALVEREXRegisterAndBind(string _sAccount, string _sPassword)
    {
        m_LoginInfo.Reset();
        m_TryBindType = ArkClient.LoginType.DALVEREX;
        NetCnct.Instance.m_isBind = true;

        NetCnct.Instance.DALVEREXRegisterAndLogin(_sAccount, _sPassword, true);
    }

    /// <summary>
    /// Sends the DALVEREX lookup for _sFromID. A null _LoginHost keeps the previously stored host.
    /// The login info has a null token, so Handle passes only the id on. A BIND reply then goes
    /// ahead only when m_isDALVEREXNewAccountBind is set.
    /// </summary>
    public void GetDALVEREXData(string _sFromID, LoginHost _LoginHost = null)
    {
        if (_LoginHost != null)
        {
            m_LoginHost = _LoginHost;
        }

        m_LoginInfo.Reset();
        m_LoginInfo.Set(ArkClient.LoginType.DALVEREX, _sFromID, null);

        m_TryBindType = ArkClient.LoginType.DALVEREX;

        JSON dataJS = new JSON();
        dataJS["from_type"] = "dalverex";
        dataJS["from_id"] = _sFromID;
        NetCnct.Instance.SendCmd(CMD.GET_ARK_USER_DATA, dataJS, GetArkDataCallback);
    }

    /// <summary>
    /// Marks Twitter as pending and starts the OAuth chain: request token, web authorization,
    /// access token, user info, then the lookup.
    /// </summary>
    public void GetTWData()
    {
        m_LoginInfo.Reset();
        m_TryBindType = ArkClient.LoginType.Twitter;
        ArkUtility.StartAsync(StartTWLogin());
    }

    /// <summary>
    /// Creates a fresh TwitterLoginParam that later Twitter callbacks cast back from
    /// LoginResultParam. It requests a token with the consumer key and secret, and names the app
    /// URL that the web page returns to.
    /// </summary>
    private IEnumerator StartTWLogin()
    {
        NetCnct.Instance.ArkClient.LoginResultParam = new ArkClient.TwitterLoginParam(NetCnct.Instance.ArkClient);
        ArkClient.TwitterLoginParam twitterParam = (ArkClient.TwitterLoginParam)NetCnct.Instance.ArkClient.LoginResultParam;
        ArkUtility.StartAsync(UnityTwitter.API.GetRequestToken(twitterParam.ConsumerKey,
                                                               twitterParam.ConsumerSecret,
                                                               TWRequestTokenCallback,
                                                               "ark://TwitterLogin/"));
        yield return null;
    }

    /// <summary>
    /// On success it appends the request token to c_twRedirectBase and opens it in the webview. The
    /// handler under c_twCallbackDispatcher is registered only if absent, and the second URL is the
    /// one that signals a denied authorization. On failure it shows a network error and reports
    /// false.
    /// </summary>
    private void TWRequestTokenCallback(bool success, UnityTwitter.RequestTokenResponse response)
    {
        if (success)
        {
            string redirectUrl = c_twRedirectBase + response.Token;

            Debug.Log("redirectUrl: " + redirectUrl, Debug.PrintLevel.all);

            // Register callback
            if (!ArkWebview.Inst.ArkUrlCallbacks.ContainsKey(c_twCallbackDispatcher))
            {
                ArkWebview.Inst.ArkUrlCallbacks.Add(c_twCallbackDispatcher, TWGetAccessToken);
            }

            ArkWebview.Inst.LoadWithActivity(redirectUrl, "ark://TwitterLogin/?denied=true");
        }
        else
        {
            Debug.LogError("twitter get RequestToken failed");
            PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE,
                                              new ErrorInfo(ErrorType.LOGIN_NET_ERROR, 5));
            if (s_AskUserCallback != null) {
                s_AskUserCallback(false);
            }
        }
    }

    /// <summary>
    /// Handles the webview return URL. The handler is removed first, so it fires once per flow and
    /// the next flow can register it again. After the leading character is dropped the query is
    /// split on &amp; and =, and later duplicates overwrite earlier ones. For example
    /// "?oauth_token=abc&amp;oauth_verifier=xyz" gives oauth_token abc and oauth_verifier xyz,
    /// while "?denied=true" gives denied true.
    /// </summary>
    private void TWGetAccessToken(string loginCallbackUrl)
    {
        ArkWebview.Inst.ArkUrlCallbacks.Remove(c_twCallbackDispatcher);

        ArkClient.TwitterLoginParam twitterParam = (ArkClient.TwitterLoginParam)NetCnct.Instance.ArkClient.LoginResultParam;
        try
        {
            loginCallbackUrl = loginCallbackUrl.Substring(1);

            string[] param1 = new string[] { "&" };
            string[] param2 = new string[] { "=" };
            string[] urlParamAry = loginCallbackUrl.Split(param1, StringSplitOptions.RemoveEmptyEntries);
            Dictionary<string, string> urlParam = new Dictionary<string, string>();
            for (int i = 0; i < urlParamAry.Length; i++)
            {
                // A pair with no value, such as "x=", splits into one element, so reading p[1]
                // throws and the catch below reports false.
                string[] p = urlParamAry[i].Split(param2, StringSplitOptions.RemoveEmptyEntries);
                if (urlParam.ContainsKey(p[0]))
                {
                    urlParam[p[0]] = p[1];
                }
                else
                {
                    urlParam.Add(p[0], p[1]);
                }
            }

            // A denied key ends the flow with false and no popup.
            if (urlParam.ContainsKey("denied"))
            {
                Debug.LogError("urlParam ContainsKey denied");
                if (s_AskUserCallback != null) {
                    s_AskUserCallback(false);
                }

                return;
            }

            // A URL lacking oauth_token or oauth_verifier throws a missing-key exception that the
            // catch below handles.
            twitterParam.OAuthToken = urlParam["oauth_token"];
            twitterParam.OAuthVerifier = urlParam["oauth_verifier"];
        }
        catch (Exception e)
        {
            Debug.LogError("Parse twitter access token error: " + e.ToString());
            PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE,
                                              new ErrorInfo(ErrorType.LOGIN_NET_ERROR, 5));
            if (s_AskUserCallback != null) {
                s_AskUserCallback(false);
            }

            return;
        }

        // Exchanges the request token and verifier for an access token. The reply goes to
        // TWGetAccesTokenCallback.
        ArkUtility.StartAsync(UnityTwitter.API.GetAccessToken(twitterParam.ConsumerKey,
                                                              twitterParam.ConsumerSecret,
                                                              twitterParam.OAuthToken,
                                                              twitterParam.OAuthVerifier,
                                                              TWGetAccesTokenCallback));
    }

    /// <summary>
    /// On failure it shows a network error and reports false. On success it saves the token,
    /// secret, user id, screen name and the whole response in the shared param, then requests the
    /// user's info with that response.
    /// </summary>
    private void TWGetAccesTokenCallback(bool bSuccess, UnityTwitter.AccessTokenResponse response)
    {
        if (bSuccess == false)
        {
            Debug.LogError("TWGetAccesTokenCallback fail");
            PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE,
                                              new ErrorInfo(ErrorType.LOGIN_NET_ERROR, 5));
            if (s_AskUserCallback != null) {
                s_AskUserCallback(false);
            }

            return;
        }

        try
        {
            Debug.Log("ScreenName: " + response.ScreenName, Debug.PrintLevel.all);
            Debug.Log("UserId: " + response.UserId, Debug.PrintLevel.all);
            Debug.Log("Token received: " + !string.IsNullOrEmpty(response.Token), Debug.PrintLevel.all);
            Debug.Log("TokenSecret received: " + !string.IsNullOrEmpty(response.TokenSecret), Debug.PrintLevel.all);

            ArkClient.TwitterLoginParam twitterParam = (ArkClient.TwitterLoginParam)NetCnct.Instance.ArkClient.LoginResultParam;
            twitterParam.AccessToken = response.Token;
            twitterParam.AccessTokenSecret = response.TokenSecret;
            twitterParam.UserId = response.UserId;
            twitterParam.UserName = response.ScreenName;
            twitterParam.AccessTokenRes = response;

            ArkUtility.StartAsync(UnityTwitter.API.GetUserInfo(twitterParam.UserId, twitterParam.ConsumerKey,
                                                               twitterParam.ConsumerSecret,
                                                               response,
                                                               TWGetUserInfoCallback));
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
            PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE,
                                              new ErrorInfo(ErrorType.LOGIN_NET_ERROR, 5));

            if (s_AskUserCallback != null) {
                s_AskUserCallback(false);
            }

            return;
        }
    }

    /// <summary>
    /// Final Twitter step. It parses the user info for the avatar URL, stores the Twitter login
    /// info and sends the lookup with from_type twitter.
    /// </summary>
    private void TWGetUserInfoCallback(bool success, string userInfoString)
    {
        ArkClient.TwitterLoginParam twitterParam = (ArkClient.TwitterLoginParam)NetCnct.Instance.ArkClient.LoginResultParam;
        if (success == false)
        {
            Debug.LogError("Twitter parse twitter user info fail: " + success);
            PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE,
                                              new ErrorInfo(ErrorType.LOGIN_NET_ERROR, 5));
            return;
        }

        try
        {
            twitterParam.UserInfo.serialized = userInfoString;
            twitterParam.ImageUrl = twitterParam.UserInfo.ToString("profile_image_url"); ;
        }
        catch (Exception e)
        {
            Debug.LogError("Twitter parse twitter user info fail: " + e.ToString());
            PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE,
                                              new ErrorInfo(ErrorType.LOGIN_NET_ERROR, 5));
            return;
        }

        // Set Data
        string userType = "twitter";
        string userID = twitterParam.UserId;
        // The token and secret are joined with a comma, so token abc and secret def give
        // "abc,def".
        string userToken = twitterParam.AccessToken + "," + twitterParam.AccessTokenSecret;
        m_LoginInfo.Set(ArkClient.LoginType.Twitter, userID, userToken);

        JSON dataJS = new JSON();
        dataJS["from_type"] = "twitter";
        dataJS["from_id"] = userID;
        NetCnct.Instance.SendCmd(CMD.GET_ARK_USER_DATA, dataJS, GetArkDataCallback);
    }

    /// <summary>
    /// The WeChatLoginParam is created here, before the coroutine starts, so startWeChatBind can
    /// cast it at once.
    /// </summary>
    public void GetWeChatData()
    {
        Debug.Log("Bind3PCtrl WeChat Clcik", Debug.PrintLevel.all);
        m_LoginInfo.Reset();
        m_TryBindType = ArkClient.LoginType.WeChat;
        NetCnct.Instance.ArkClient.LoginResultParam = new ArkClient.WeChatLoginParam(NetCnct.Instance.ArkClient);
        ArkUtility.StartAsync(startWeChatBind());
    }

    /// <summary>
    /// Registers both monitor callbacks and asks the Android plugin for an authorization code with
    /// the app id, the snsapi_userinfo scope and a time of 0. The code arrives in
    /// WeChatGetCodeCallback.
    /// </summary>
    private IEnumerator startWeChatBind()
    {
        ArkClient.WeChatLoginParam wechatParam = (ArkClient.WeChatLoginParam)NetCnct.Instance.ArkClient.LoginResultParam;

        int time = 0;
        ArkClient.WeChatLoginMonitor.EnsureExist();
        ArkClient.WeChatLoginMonitor.Inst.init(this.WeChatGetCodeCallback, this.WeChatShareThingsCallback);

        // we_java
        wcjavaObj.Call("getCodeWeChat", wechatParam.app_id, "snsapi_userinfo", time);

        yield return null;
    }

    /// <summary>
    /// A false status is logged, and only the exact "WeChat is not installed" text shows a popup.
    /// On success result is the authorization code, which goes into the token request along with
    /// the app id and secret.
    /// </summary>
    private void WeChatGetCodeCallback(bool status, string result)
    {
        ArkClient.WeChatLoginParam wechatParam = (ArkClient.WeChatLoginParam)NetCnct.Instance.ArkClient.LoginResultParam;

        // Check if user is installing WeChat
        if (!status)
        {
            ArkDebug.LogError("WeChatLogin GetCode error: " + result);
            if (result == "WeChat is not installed")
            {
                PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE, new ErrorInfo(ErrorType.LOGIN_ERROR, 100));
            }
            return;
        }
        ArkDebug.Log("WeChatLogin GetCode success: " + result);

        string url = "https://api.weixin.qq.com/sns/oauth2/access_token?appid=" + wechatParam.app_id +
            "&secret=" + wechatParam.app_secret + "&code=" + result + "&grant_type=authorization_code";
        ArkUtility.StartAsync(RetreveToken(url));
    }

    /// <summary>
    /// Downloads the token reply and keeps the access token, refresh token and openid. It then
    /// requests the user info with that token and openid.
    /// </summary>
    private IEnumerator RetreveToken(string url)
    {
        ArkClient.WeChatLoginParam wechatParam = (ArkClient.WeChatLoginParam)NetCnct.Instance.ArkClient.LoginResultParam;

        ArkDebug.Log("Bind3PCtrl WeChatLogin RetreveToken");

        WWW retreveTokenFromWeChat = new WWW(url);
        yield return retreveTokenFromWeChat;

        JSON resultData = new JSON();
        resultData.serialized = retreveTokenFromWeChat.text;
        wechatParam.AccessToken = resultData.ToString("access_token");
        wechatParam.RefreshToken = resultData.ToString("refresh_token");
        wechatParam.UserId = resultData.ToString("openid");

        string _url = "https://api.weixin.qq.com/sns/userinfo?access_token=" + wechatParam.AccessToken + "&openid=" + wechatParam.UserId;
        ArkUtility.StartAsync(RetreveUserInfo(_url));
    }

    /// <summary>
    /// Parses the user info into both a local object and the param's UserInfo. It takes the
    /// nickname, avatar URL and openid, overwriting the UserId saved from the token reply. It then
    /// stores the WeChat login info and sends the lookup with from_type wechat.
    /// </summary>
    private IEnumerator RetreveUserInfo(string url)
    {
        ArkClient.WeChatLoginParam wechatParam = (ArkClient.WeChatLoginParam)NetCnct.Instance.ArkClient.LoginResultParam;

        ArkDebug.Log("Bind3PCtrl WeChatLogin RetreveUserInfo");

        WWW retreveUserInfoFromWeChat = new WWW(url);
        yield return retreveUserInfoFromWeChat;

        JSON resultData = new JSON();
        resultData.serialized = retreveUserInfoFromWeChat.text;
        wechatParam.UserInfo.serialized = retreveUserInfoFromWeChat.text;

        try
        {
            wechatParam.UserName = resultData.ToString("nickname");
            wechatParam.ImageUrl = resultData.ToString("headimgurl");
            wechatParam.UserId = resultData.ToString("openid");
        }
        catch (Exception e)
        {
            Debug.LogError("WeChat parse wechat user info fail: " + e.ToString());
            PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE,
                                              new ErrorInfo(ErrorType.LOGIN_NET_ERROR, 5));
            yield break;
        }

        // Set Data
        string userType = "wechat";
        string userID = wechatParam.UserId;
        string userToken = wechatParam.AccessToken;
        m_LoginInfo.Set(ArkClient.LoginType.WeChat, wechatParam.UserId, wechatParam.AccessToken);

        JSON dataJS = new JSON();
        dataJS["from_type"] = userType;
        dataJS["from_id"] = userID;
        NetCnct.Instance.SendCmd(CMD.GET_ARK_USER_DATA, dataJS, GetArkDataCallback);

    }
    /// <summary>
    /// The plugin class is created on first use and then reused.
    /// </summary>
    AndroidJavaClass wcjavaClass {
        get {
            if (_wcjavaClass == null) {
                _wcjavaClass = new AndroidJavaClass("com.dalverex.WeChat.Login.WeChatLoginPlugin");
            }
            return _wcjavaClass;
        }
    }
    /// <summary>
    /// The plugin instance comes from the class's static getInst, fetched on first use and then
    /// cached.
    /// </summary>
    AndroidJavaObject wcjavaObj {
        get {
            if (_wcjavaObj == null) {
                _wcjavaObj = wcjavaClass.CallStatic<AndroidJavaObject>("getInst", new object[] {});
            }
            return _wcjavaObj;
        }
    }
    /// <summary>
    /// Registers the same monitor callbacks as the login flow, so a share result reaches
    /// WeChatShareThingsCallback. It then asks the plugin to share the text with the given app id
    /// and type.
    /// </summary>
    public void WeChatShareThings(string app_id, string text, int type)
    {
        ArkClient.WeChatLoginMonitor.EnsureExist();
        ArkClient.WeChatLoginMonitor.Inst.init(this.WeChatGetCodeCallback, this.WeChatShareThingsCallback);

        // we_java
        wcjavaObj.Call("shareThings", app_id, text, type);
    }

    /// <summary>
    /// Only logs the share outcome and fires no event.
    /// </summary>
    private void WeChatShareThingsCallback(bool status, string result)
    {
        // Check if user is installing WeChat
        if (!status)
        {
            ArkDebug.LogError("WeChatLogin ShareThings error: " + result);
            return;
        }
        ArkDebug.Log("WeChatLogin ShareThings success: " + result);
    }

    /// <summary>
    /// Pending provider, set by each entry point and read by Handle to choose the BindType and
    /// login type.
    /// </summary>
    private ArkClient.LoginType m_TryBindType;
    /// <summary>
    /// Set only by GetArkDataCallback and reset by Handle and NotToHandle.
    /// </summary>
    private HandleType m_HandleType;
    /// <summary>
    /// Id and token of the pending provider. It is reset at each start, filled by the chain's last
    /// callback and handed to LoginHost by Handle.
    /// </summary>
    public LoginInfo m_LoginInfo = new LoginInfo();

    // QQ
    public static event VoidBoolCallBack s_AskUserCallback = null;

    // FB
    public static event VoidBoolCallBack s_FBLoginCallback = null;

    // TW
    const string c_twCallbackDispatcher = "TwitterLogin";
    /// <summary>
    /// The Twitter request token is appended directly to this base to form the authorization URL.
    /// </summary>
    const string c_twRedirectBase = "https://api.twitter.com/oauth/authenticate?oauth_token=";

    /// <summary>
    /// Must be set to true before a DALVEREX lookup for a BIND result to go ahead.
    /// GetArkDataCallback clears it when the bind is accepted.
    /// </summary>
    public bool m_isDALVEREXNewAccountBind = false;

    /// <summary>
    /// Created eagerly when the class is first used. Instance returns it.
    /// </summary>
    private static Bind3PCtrl s_instance = new Bind3PCtrl();

    /// <summary>
    /// Changed only when GetDALVEREXData receives a non-null host.
    /// </summary>
    private LoginHost m_LoginHost;

    /// <summary>
    /// Backing fields for the lazily created WeChat plugin class and instance.
    /// </summary>
    private AndroidJavaClass _wcjavaClass;
    private AndroidJavaObject _wcjavaObj;
}
