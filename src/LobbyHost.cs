/*
 * Runs the lobby scene's startup and works through its queue of pop-up tasks. Awake registers
 * OnUpdate with MonoUpdater. The first OnUpdate enters INIT_LOBBY and starts Co_Start, which
 * builds the top bar and machine icons and spreads the rest of the setup over later frames.
 * CheckWork takes the head of WorkOrderCtrl's m_LoadingOrder and maps it to a LobbyState, and
 * ChangeState stores that state and runs CheckState for it. Each state either shows a window or
 * sends a request and waits for a callback wired in RegisterEvent (the *Switch methods,
 * PopUpWindowFinish and the like) to call CheckWork again, or returns to CHECK_WORK at once; an
 * empty queue ends in IDLE. Facebook and Twitter login helpers, holiday background swaps and lobby
 * music control sit alongside.
 */
using UnityEngine;
using Ark;
using System;
using System.Collections;
using System.Collections.Generic;
using BeginnersGuide;
using PKTournament;
using JallaNia;
using Facebook.Unity;
using UnityTwitter;
using System.Text;
using GroupCompetition;
using UnityEngine.Networking;
using SolleZa;

public class LobbyHost : MonoBehaviour
{
    #region 大廳ICON

    public GameObject m_HighRollerCenter_ICONObj;

    #endregion 大廳ICON

    /// <summary>
    /// Steps of the lobby pop-up sequence that CheckState handles. Every value except INIT_LOBBY,
    /// CHECK_WORK and IDLE is entered from the WorkOrderCtrl.WorkName of the same name in
    /// CheckWork. Adding a step therefore needs a WorkName, a case in CheckWork and a case in
    /// CheckState.
    /// </summary>
    public enum LobbyState
    {
        /// <summary>
        /// Entered once, from the first OnUpdate; it clears the loading-page picture flag and
        /// passes straight on to CHECK_WORK.
        /// </summary>
        INIT_LOBBY,
        /// <summary>
        /// A passing state: CheckState calls CheckWork at once, which replaces it with the state
        /// that the next queued work item maps to.
        /// </summary>
        CHECK_WORK,
        BIND_NOTIFY,
        BIND_REWARD,
        WEB_VIEW,
        SUPER_DEAL,
        DAILY_BONUS,
        SET_BIRTHDAY,
        REWARD,
        WEB_OBTAIN,
        STORAGE_RECEIPT,
        TUTORIAL,
        ANNOUNCEMENT,
        REMIND_BIND,
        TIGERSHARK_LV_UP,
        QUESTIONNAIRE,
        PASS_CARD,
        CHECKING_ASSET_COMPLECT_MESSAGE,
        TREASURE_BOWL,
        PKFREEPASS_TUTORIAL,
        PKFREEPASS_LEFTDAYS,
        SL_CARD_NOTICE,
        NEW_TUTORIAL,
        RANDOM_POPUP_EVENT,
        GROUP_COMPETITION,
        /// <summary>
        /// Reached when the queue is null or empty, or holds an item CheckWork does not map; the
        /// setup it triggers runs only on the first visit per instance.
        /// </summary>
        IDLE
    }

    /// <summary>
    /// Set in Awake and cleared in OnDestroy; MonoRef returns it, so callers get null while no
    /// lobby instance is alive.
    /// </summary>
    private static LobbyHost s_monoRef = null;

    /// <summary>
    /// Static, so it survives scene reloads. The EnterLobby_AnyAction timing event is ended only on
    /// the first touch of the first lobby visit; later lobby instances skip the touch scan
    /// entirely.
    /// </summary>
    private static bool s_bIsRecordAnyAction = false;

    /// <summary>
    /// Lets OnUpdate start the state machine and Co_Start exactly once, on the first frame that
    /// MonoUpdater calls it.
    /// </summary>
    private bool m_bIsFirstUpdate = true;

    public GameObject m_LoadingCircle;
    /// <summary>
    /// Overwritten in CreatMachine with MachineIconMenuManager.MonoRef, so any Inspector assignment
    /// is replaced.
    /// </summary>
    public MachineIconMenuManager m_MachineIconMenuManager;
    /// <summary>
    /// Plays the lobby music that startBGM chooses; ElseBGMStartOnWindow toggles it when other
    /// windows open or close.
    /// </summary>
    public AudioCtrlManager m_AudioCtrlManager;
    //左下周賽活動圖示與公告
    public LobbyLeftPinWindow m_LobbyLeftPinWindow;

    /// <summary>
    /// The regular background pieces. When a holiday background is applied, they are moved to local
    /// y 9000 rather than disabled.
    /// </summary>
    [SerializeField]
    private Transform[] m_NormalBgObj;

    /// <summary>
    /// Parent under which SetSpecialBackground instantiates the activity background.
    /// </summary>
    [SerializeField]
    private Transform m_BgRoot;

    #region debug 測試功能相關參數
    private bool m_YCDebugWindow = false;
    /// <summary>
    /// Holds the raw text of the last successful Twitter request response or Facebook query result.
    /// </summary>
    public string m_sThirdPartyLog = string.Empty;
    private bool m_YCDebugTrigger = false;

    public static int s_iTestRecvryTime;
    private string m_sTestLv = string.Empty;
    private string m_sTestCoin = string.Empty;
    private string m_sTestVIPLv = string.Empty;
    private string m_sTestVP = string.Empty;
    private string m_sTestWords = string.Empty;
    private string m_sTestAfterWords = string.Empty;
    private string m_sTestBuyItem = string.Empty;
    private string m_sTestRecvryTime = string.Empty;
    private string m_sTestTriggerPassCardPrice = string.Empty;

    //DailyBonus天数
    private string m_sTestDailyBounsDays = string.Empty;

    private string m_sTestPassCardDays = string.Empty;
    private string m_sTestPassCardHours = string.Empty;
    private string m_sTestPassCardPackge = string.Empty;

    private string m_sBuyTestWeekPassCardProductPrice = string.Empty;
    private string m_sBuyPassCardProductName = string.Empty;
    private string m_sBuyPassCardProductPrice = string.Empty;

    private string m_sTestRecoveryDataRetryCount = string.Empty;
    private string m_sTestRecoveryRetries = string.Empty;

    #endregion debug 測試功能相關參數

    /// <summary>
    /// The step CheckState is working on. Only ChangeState writes it; SuperDealSwitch reads it to
    /// decide whether a closed sale window should advance the queue.
    /// </summary>
    private LobbyState m_State;
    public static UnityEngine.Object s_Object;      // 抓腳本參數用的

    /// <summary>
    /// Per-instance guard so the IDLE setup runs once, even though CheckWork falls into IDLE every
    /// time the queue runs dry.
    /// </summary>
    private bool m_isIdleBefore = false;

    //大廳彈窗用參數
    private ArgsCtrl.SceneRandPopEvent m_SceneRandPopEvent;
    private EventSystem_MysteryStoreCtrl m_MysteryStoreCtrl = null;     // 只是為了移除時，能移除脅持為null

    public static int s_iTestRecoveryDataRetryCount = 3;
    public static string s_sTestRecoveryRetriesName = string.Empty;
    public static int s_iTestRecoveryRetries = 0;

    //Test Recovery Text Name
    public static string s_sID = string.Empty;

    /// <summary>
    /// Captured once when the component is created. CheckWork, Start and OnApplicationPause use
    /// this reference, while several states read WorkOrderCtrl.Instance directly.
    /// </summary>
    private WorkOrderCtrl m_WorkOrderCtrl = WorkOrderCtrl.Instance;

    /// <summary>
    /// Called each frame by MonoUpdater, not by Unity's Update, because Awake registers it through
    /// AddToUpdate.
    /// </summary>
    private void OnUpdate()
    {
        if (m_bIsFirstUpdate)
        {
            m_bIsFirstUpdate = false;

            // INIT_LOBBY chains synchronously through CHECK_WORK, so the first queued pop-up is
            // dispatched before Co_Start runs its first step.
            ChangeState(LobbyState.INIT_LOBBY);
            StartCoroutine(Co_Start());
        }

        
        // Scans touches only until a touch that is not cancelled appears; the flag is static, so
        // the scan stops for every later frame and lobby instance.
        if (!s_bIsRecordAnyAction)
        {
            foreach (Touch touch in Input.touches)
            {
                if (touch.phase != TouchPhase.Canceled)
                {
                    s_bIsRecordAnyAction = true;
                    LogCtrl.Instance.SetEventEnd(EVENT_TIME_LOG_ID.EnterLobby_AnyAction);
                }
            }
        }
    }

    public static LobbyHost MonoRef
    {
        get { return s_monoRef; }
    }

    #region Twitter

    private void TwitterPostCallback(bool success)
    {
        Debug.LogError("TwitterPostCallback:" + success);
    }

    /// <summary>
    /// On success the raw response is stored in m_sThirdPartyLog; a failure is logged and nothing
    /// is stored.
    /// </summary>
    private void TwitterRequestCallback(bool success, string resultString)
    {
        if (!success)
        {
            Debug.LogError("twitterRequestCallback fail:" + resultString);
            return;
        }

        try
        {
            Debug.Log("twitterRequestCallback OK: " + resultString, Debug.PrintLevel.all);
            m_sThirdPartyLog = resultString;
        }
        catch (Exception exc)
        {
            Debug.LogError("Twitter parse twitter twitter fail: " + exc.ToString());
        }
    }

    /// <summary>
    /// Starts the Facebook flow: FB.Init calls FBInitCallback, which asks for a login with no extra
    /// read permissions and sends the result to FBLoginCallback.
    /// </summary>
    private void GetFBData()
    {
            FB.Init(FBInitCallback);
    }

    private void FBInitCallback()
    {
        FB.LogInWithReadPermissions(null, FBLoginCallback);
    }

    /// <summary>
    /// Parses the raw login result as JSON and reads is_logged_in. A non-empty error string or an
    /// unparsable result ends the flow after logging.
    /// </summary>
    private void FBLoginCallback(IResult result)
    {
        Debug.Log("result==null: " + (result == null), Debug.PrintLevel.all);
        Debug.Log("resut.Text: " + result.RawResult, Debug.PrintLevel.all);
        Debug.Log("result.Error: " + result.Error, Debug.PrintLevel.all);

        if (!string.IsNullOrEmpty(result.Error))
        {
            Debug.LogError("result.Error: " + result.Error);
            return;
        }

        JSON jsonRespone = new JSON();
        try
        {
            jsonRespone.serialized = result.RawResult;
        }
        catch (Exception exc)
        {
            Debug.LogError("Facebook parse login data error: " + exc.ToString());
            return;
        }
        bool loginOk = jsonRespone.ToBoolean("is_logged_in");
        if (!loginOk)
        {
            Debug.LogError("LobbyHost FBLoginCallback loginOk: " + loginOk);
            // When the login fails and ArgsCtrl enables this option, a current token that has
            // expired gets its permissions deleted through the Graph API. The DELETE callback then
            // starts a new login that reports back to this method.
            if (ArgsCtrl.Instance.m_bIsFbLoginFailDeletePermission)
            {
                Debug.LogError("m_bIsFbLoginFailDeletePermission: " + ArgsCtrl.Instance.m_bIsFbLoginFailDeletePermission);
                if (AccessToken.CurrentAccessToken != null)
                {
                    if (AccessToken.CurrentAccessToken.ExpirationTime < DateTime.UtcNow)
                    {
                        FB.API(
                                "me/permissions?access_token=" + Facebook.Unity.AccessToken.CurrentAccessToken.TokenString,
                                HttpMethod.DELETE,
                                delegate (IGraphResult callback) {
                                    Debug.LogError("lobbyhost DELETE: permissions re login");
                                    FB.LogInWithReadPermissions(null, FBLoginCallback);
                                });
                    }
                }
            }
            return;
        }
        // Reached only when is_logged_in is true; the user id is only logged.
        Debug.LogError("ID: " + AccessToken.CurrentAccessToken.UserId);
    }

    /// <summary>
    /// Starts the Twitter chain: StartTWLogin, then TWRequestTokenCallback, then TWGetAccessToken
    /// (called by the web view) and finally TWGetAccesTokenCallback.
    /// </summary>
    private void GetTWData()
    {
        ArkUtility.StartAsync(StartTWLogin());
    }

    private IEnumerator StartTWLogin()
    {
        // A new TwitterLoginParam replaces the client's LoginResultParam. Later steps cast
        // LoginResultParam back to this type to read the consumer key and to store the OAuth token
        // and verifier.
        NetCnct.Instance.ArkClient.LoginResultParam = new ArkClient.TwitterLoginParam(NetCnct.Instance.ArkClient, false);
        ArkClient.TwitterLoginParam twitterParam = (ArkClient.TwitterLoginParam)NetCnct.Instance.ArkClient.LoginResultParam;

        // The request-token call runs as its own async task with the app's TwitterLogin callback
        // address; this coroutine does not wait for it and ends after one frame.
        ArkUtility.StartAsync(UnityTwitter.API.GetRequestToken(twitterParam.ConsumerKey, twitterParam.ConsumerSecret, new RequestTokenCallback(TWRequestTokenCallback), "ark://TwitterLogin/"));

        yield return null;
    }

    /// <summary>
    /// On success opens the authentication page for the returned token in ArkWebview.
    /// TWGetAccessToken is registered only if the key is absent, so repeated logins do not add it
    /// twice; the second address passed carries denied=true.
    /// </summary>
    private void TWRequestTokenCallback(bool success, RequestTokenResponse response)
    {
        if (success)
        {
            //開啟網頁
            string beginUrl = "https://api.twitter.com/oauth/authenticate?oauth_token=" + response.Token;
            Debug.Log("redirectUrl: " + beginUrl, Debug.PrintLevel.all);

            if (!ArkWebview.Inst.ArkUrlCallbacks.ContainsKey("TWGetAccessToken"))
            {
                ArkWebview.Inst.ArkUrlCallbacks.Add("TWGetAccessToken", TWGetAccessToken);
            }

            ArkWebview.Inst.LoadWithActivity(beginUrl, "ark://TwitterLogin/?denied=true", null);
        }
        else
        {
            Debug.LogError("twitter get RequestToken failed");
        }
    }

    /// <summary>
    /// Turns the callback URL's parameters into a dictionary. Unless a denied key is present, it
    /// stores oauth_token and oauth_verifier on the login param and then requests the access token.
    /// </summary>
    private void TWGetAccessToken(string loginCallbackUrl)
    {
        ArkClient.TwitterLoginParam twitterParam = (ArkClient.TwitterLoginParam)NetCnct.Instance.ArkClient.LoginResultParam;

        try
        {
            // Example: "#oauth_token=t1&oauth_verifier=v1" becomes
            // "oauth_token=t1&oauth_verifier=v1", which splits on "&" into two pairs.
            loginCallbackUrl = loginCallbackUrl.Substring(1);  //去除#狗

            string[] firstSplit = { "&" };
            string[] secondSplit = { "=" };
            string[] loginCallbakcSplit;
            loginCallbakcSplit = loginCallbackUrl.Split(firstSplit, StringSplitOptions.RemoveEmptyEntries);
            Dictionary<string, string> urlParam = new Dictionary<string, string>();
            for (int i = 0; i < loginCallbakcSplit.Length; ++i)
            {
                // Each segment is split on "=". A segment with no value, or a missing oauth_token
                // or oauth_verifier key, throws; the catch logs it and returns before the
                // access-token call.
                string[] pair = loginCallbakcSplit[i].Split(secondSplit, StringSplitOptions.RemoveEmptyEntries);
                // 重覆情形存最後一個
                if (urlParam.ContainsKey(pair[0]))
                {
                    urlParam[pair[0]] = pair[1];
                }
                else
                {
                    urlParam.Add(pair[0], pair[1]);
                }
            }
            // A denied login ends here without an access-token request.
            if (urlParam.ContainsKey("denied"))
            {
                Debug.LogError("urlParam ContainsKey denied");
                return;
            }
            twitterParam.OAuthToken = urlParam["oauth_token"];
            twitterParam.OAuthVerifier = urlParam["oauth_verifier"];
        }
        catch (Exception ex)
        {
            Debug.LogError("Parse twitter access token error: " + ex.ToString());
            return;
        }

        ArkUtility.StartAsync(API.GetAccessToken(twitterParam.ConsumerKey, twitterParam.ConsumerSecret, twitterParam.OAuthToken, twitterParam.OAuthVerifier, new AccessTokenCallback(TWGetAccesTokenCallback)));
    }

    /// <summary>
    /// Logs the returned screen name and user id; nothing else is stored.
    /// </summary>
    private void TWGetAccesTokenCallback(bool success, AccessTokenResponse response)
    {
        Debug.Log("ScreenName: " + response.ScreenName, Debug.PrintLevel.all);
        Debug.Log("UserId: " + response.UserId, Debug.PrintLevel.all);
    }

    #endregion Twitter

    /// <summary>
    /// 設定並取得大廳StateManager在執行什麼工作。
    /// </summary>
    /// <param name="_State"></param>
    private void ChangeState(LobbyState _State)
    {
        m_State = _State;
        // CheckState runs synchronously, so a state that goes straight back to CHECK_WORK recurses
        // through ChangeState and CheckWork. Skipped work items are all consumed in one call
        // stack, one nesting level per item.
        CheckState();
    }

    public void SetLoadingCircle(bool bIsLoading)
    {
        m_LoadingCircle.SetActive(bIsLoading);
    }

    /// <summary>
    /// Marks DragonCtrl as being in the lobby; Awake calls it before any state runs.
    /// </summary>
    private void InitLobbyHost()
    {
        DragonCtrl.State = DragonCtrl.DragonState.LOBBY;
    }

    /// <summary>
    /// 設定並取得大廳StateManager在執行什麼工作的狀態。
    /// </summary>
    public LobbyState GetLobbyState() { return m_State; }

    /// <summary>
    /// 檢查與實現大廳上一組「設定狀態」產生的working。
    /// </summary>
    private void CheckState()
    {
        // Each case either hands control to a window or request and waits for a callback bound in
        // RegisterEvent, or moves on at once through ChangeState(CHECK_WORK) or CheckWork. A case
        // that does neither leaves the queue parked in that state.
        switch (m_State)
        {
            case LobbyState.INIT_LOBBY:
                UserData.Instance.m_IsShowingLoadingPageInfoPic = false;

                ChangeState(LobbyState.CHECK_WORK);
                break;
            case LobbyState.IDLE:
                {
                    if (m_isIdleBefore)
                    {   //回到大廳IDLE狀態只做一次要做的事情，不做重複的
                        return;
                    }
                    m_isIdleBefore = true;
                    EfficacyControler.SetLobbyMachinePanelStatic(true);
                    // The free-pass reward is requested only if PKTourCtrl has not already
                    // received it.
                    if (!PKTourCtrl.Instance.isGetFreePassReward)
                    {
                        PKTourCtrl.Instance.ReqGetFreePassReward();
                    }

                    TopBarManager.MonoRef.StartTopbarNotice();
                    TopBarManager.MonoRef.m_FuBagSale.InitFuBag();       //不會自動顯示，要點擊才會秀
                    break;
                }
            case LobbyState.CHECK_WORK:
                CheckWork();
                break;
            case LobbyState.BIND_NOTIFY:
                {
                    // The bind notice shows at most once per WorkOrderCtrl lifetime. When the
                    // window closes, BindNotifyMessage.s_FinishCallback reaches PopUpWindowFinish,
                    // which resumes the queue.
                    if (!WorkOrderCtrl.Instance.m_isShowBindNotifyBefore)
                    {
                        WorkOrderCtrl.Instance.m_isShowBindNotifyBefore = true;
                        ShowBindNotifyMessage();
                    }
                    else
                    {
                        ChangeState(LobbyState.CHECK_WORK);
                    }
                    break;
                }
            case LobbyState.BIND_REWARD:
                // With no reward data, ShowBindRewardMessage resumes the queue itself; otherwise
                // BindRewardMessage.s_FinishCallback does it.
                ShowBindRewardMessage();
                break;
            case LobbyState.WEB_VIEW:
                // Nothing is shown for this step; it only advances the queue.
                ChangeState(LobbyState.CHECK_WORK);
                break;
            case LobbyState.DAILY_BONUS:
                // RegisterEvent uses the same version flag to choose which controller's callback
                // resumes the queue, so the two choices always match.
                if (ArgsCtrl.Instance.m_isDailyBounsVer2)
                {
                    DoDailyBonusVer2();
                }
                else
                {
                    DoDailyBonus();
                }
                break;
            case LobbyState.SET_BIRTHDAY:
                // Decision on the DontShowLuckyDay pref. Missing or 1 asks for the birthday
                // status; 0 only lights the down bar's birthday notice and moves on; any other
                // stored value just moves on.
                if (PlayerPrefs.GetInt("DontShowLuckyDay") == 1 || !PlayerPrefs.HasKey("DontShowLuckyDay"))
                {
                    DoSetBirthDay();
                }
                else if (PlayerPrefs.GetInt("DontShowLuckyDay") == 0 && PlayerPrefs.HasKey("DontShowLuckyDay"))
                {
                    DownBarManager.MonoRef.SetBirthNoticeDisplay(true);
                    ChangeState(LobbyState.CHECK_WORK);
                }
                else
                {
                    ChangeState(LobbyState.CHECK_WORK);
                }
                break;
            case LobbyState.SUPER_DEAL:
                // DoSuperDeal checks the same flag again, because the wait-for-pop-ups path reruns
                // this case later.
                if (!WorkOrderCtrl.Instance.m_isShowSuperDealBefore)
                {       //(super_sale)特別撥款
                    DoSuperDeal();
                }
                else
                {
                    ChangeState(LobbyState.CHECK_WORK);
                }
                break;
            case LobbyState.REWARD:
                DoAward();
                break;
            case LobbyState.WEB_OBTAIN:
                DoWebObtain();
                break;
            case LobbyState.STORAGE_RECEIPT:
                DoStoragePay();
                break;
            case LobbyState.TUTORIAL:
                // The guide runs only when its controller exists and is enabled.
                // CheckBeginnersGuideStop is subscribed to resume the queue when the guide stops.
                if (BeginnersGuideController.MonoRef != null && BeginnersGuideController.MonoRef.enabled == true)  //如果新手教學是新手教學是"要開啟"
                {
                    BeginnersGuideController.MonoRef.Trigger(true, 0);
                    BeginnersGuideController.s_BGControllerStopCallback += CheckBeginnersGuideStop;
                }
                else
                {
                    CheckWork();
                }
                break;
            case LobbyState.ANNOUNCEMENT:
                if (!WorkOrderCtrl.Instance.m_isShowAnnouncementBefore)
                {       //系統公告強制彈出
                    DoAnnouncement();
                }
                else
                {
                    ChangeState(LobbyState.CHECK_WORK);
                }
                break;
            case LobbyState.REMIND_BIND:
                if (m_WorkOrderCtrl.m_isShowRemindBindBefore)
                {       //提示財神帳號綁FB，可無限重複彈出
                    ChangeState(LobbyState.CHECK_WORK);
                }
                else
                {
                    // The remind data comes from RemindBindMessageCtrl; DoRemindBind shows the
                    // window after a one-second delay.
                    RemindBindMessageCtrl.RemindBindData _Data = RemindBindMessageCtrl.IsNeetToRemindBind;
                    if (_Data.m_isNeedToRemindBind)
                    {
                        StartCoroutine(DoRemindBind(_Data));
                    }
                    else
                    {
                        ChangeState(LobbyState.CHECK_WORK);
                    }
                }
                break;
            case LobbyState.TIGERSHARK_LV_UP:
                // Sends the level-up command; LvUpMessageFin is the public entry that returns the
                // lobby to CHECK_WORK afterwards.
                LevelUpCtrl.Instance.SendTigerSharkLevelUpCmd();
                break;
            case LobbyState.PASS_CARD:
                DoPassCard();
                break;
            case LobbyState.QUESTIONNAIRE:
                if (!WorkOrderCtrl.Instance.m_isShowQuestionnaieeBefore)
                {       //好意問卷強制彈出
                    DoQuestionnaire();
                }
                else
                {
                    // An already shown questionnaire is skipped through
                    // QuestionnaireSwitch(false), which calls CheckWork.
                    QuestionnaireSwitch(false);
                }
                break;
            case LobbyState.CHECKING_ASSET_COMPLECT_MESSAGE:
                // When an asset check has just finished, the flag is cleared and a success message
                // is shown. The message is given this GameObject and the name RemoteCheckWork, the
                // public method that resumes the queue. Otherwise the step is skipped.
                if (DragonCtrl.s_isCheckingAsset)
                {
                    DragonCtrl.s_isCheckingAsset = false;
                    PopUpMessageCtrl.ShowStringPopUpMessage(
                           PopUpMessageCtrl.StringMessageType.STRING_MESSAGE,
                           MultLang.GetText(Txt.CHECK_ATI_GAMEPACK_SUCCESS),
                           gameObject,
                           "RemoteCheckWork",
                           false);
                }
                else
                {
                    CheckWork();
                }
                break;

            case LobbyState.TREASURE_BOWL:
                // On the first visit the treasure bowl is requested with true and the queue waits.
                // On later visits it is requested with false and the queue moves on at once.
                if (!WorkOrderCtrl.Instance.m_isShowTreasureBowlBefore)
                {   //寶箱懸浮視窗強制彈出
                    TreasureBowlCtrl.Instance.SendGetTreasureBowl(true);
                }
                else
                {
                    TreasureBowlCtrl.Instance.SendGetTreasureBowl(false);
                    ChangeState(LobbyState.CHECK_WORK);
                }
                break;

            case LobbyState.PKFREEPASS_TUTORIAL:  //PK周賽教學視窗
                // The flag is set before the window opens, so the tutorial opens once per
                // WorkOrderCtrl lifetime.
                if (!WorkOrderCtrl.Instance.m_isShowPKFreePassTutorialBefore)
                {
                    WorkOrderCtrl.Instance.m_isShowPKFreePassTutorialBefore = true;
                    m_LobbyLeftPinWindow.OpenPKFreePassTutorial();
                }
                else
                {
                    ChangeState(LobbyState.CHECK_WORK);
                }
                break;
            case LobbyState.SL_CARD_NOTICE:

                // The queue resumes when SLCtrl raises OnFinishFreeCardNotice, which RegisterEvent
                // binds to CheckWork.
                ScratchLottory.SLCtrl.Instance.SendFreeSLCardNotice();
                break;
            case LobbyState.PKFREEPASS_LEFTDAYS:  //PK周賽VIP Upgrade領取剩餘天數小於1天
                if (!WorkOrderCtrl.Instance.m_isShowPKFreePassLeftDayBefore)
                {
                    WorkOrderCtrl.Instance.m_isShowPKFreePassLeftDayBefore = true;
                    // Compares the stored show date with now in whole days. A date 3 days and 5
                    // hours ago gives Days 3, so EnableLeftThreeDaysObj(3) runs. One day and 20
                    // hours gives 1, which is not greater than 1, so the step is skipped.
                    if (UserData.Instance.ShowFreePassLeftDay && Local.HasKey(SaveType.PK_FREE_PASS_SHOW_DATE))
                    {
                        DateTime _ShowDate = Convert.ToDateTime(Local.GetString(SaveType.PK_FREE_PASS_SHOW_DATE));
                        TimeSpan _TimeSpan = DateTime.Now.Subtract(_ShowDate);
                        int iLeftDay = _TimeSpan.Days;
                        if (iLeftDay > 1)
                        {
                            m_LobbyLeftPinWindow.EnableLeftThreeDaysObj(iLeftDay);
                        }
                        else
                        {
                            ChangeState(LobbyState.CHECK_WORK);
                        }
                    }
                    else
                    {
                        ChangeState(LobbyState.CHECK_WORK);
                    }
                }
                else
                {
                    ChangeState(LobbyState.CHECK_WORK);
                }
           
                break;
            case LobbyState.NEW_TUTORIAL:
                // The tutorial command is sent only when NewTutorialMono exists.
                if (NewTutorialMono.MonoRef != null)
                    NewTutorialMono.MonoRef.SendCmdTutorial();
                break;

            case LobbyState.RANDOM_POPUP_EVENT:     //跳大廳隨機事件
                // The event kind chosen by ArgsCtrl is kept in a field because
                // WaitAndPopupRandomEvent may run later through Invoke and needs it then.
                m_SceneRandPopEvent = ArgsCtrl.Instance.GetScenePopEventIndex();
                if (m_SceneRandPopEvent != ArgsCtrl.SceneRandPopEvent.FISH_CHOSICE)
                {
                    WaitAndPopupRandomEvent();
                }
                else
                {
                    ChangeState(LobbyState.CHECK_WORK);
                }
                break;
            case LobbyState.GROUP_COMPETITION:
                // A static DragonCtrl flag limits the announcement request to once; later visits
                // skip the step.
                if (!DragonCtrl.s_bIsGroupCompetitionAlreadyPopUp)
                {
                    GroupCompetitionCtrl.Instance.SendGetCompetitionAnnouncement();
                    DragonCtrl.s_bIsGroupCompetitionAlreadyPopUp = true;
                }
                else
                {
                    ChangeState(LobbyState.CHECK_WORK);
                }
                break;
        }
    }

    /// <summary>
    /// Polls every 0.5 s through Invoke until no pop-up message is showing. It then shows the
    /// random event and advances the queue at once, without waiting for that event's window to
    /// close.
    /// </summary>
    private void WaitAndPopupRandomEvent()
    {
        if (!PopUpMessageCtrl.IsNowShowMessage())
        {
            ShowRandomPopup(m_SceneRandPopEvent);
            ChangeState(LobbyState.CHECK_WORK);
        }
        else
        {
            Invoke("WaitAndPopupRandomEvent", 0.5f);     // 延遲0.5秒檢查，有可能卡其他面板還沒移除
        }
    }

    private void ShowRandomPopup(ArgsCtrl.SceneRandPopEvent _SceneRandPopEvent)
    {
        // CheckState filters out FISH_CHOSICE before calling here, so that case does nothing.
        switch (_SceneRandPopEvent)
        {
            case ArgsCtrl.SceneRandPopEvent.FISH_CHOSICE:
                break;
            case ArgsCtrl.SceneRandPopEvent.LOBBY_CHOSICE:
                // If super-deal data is already loaded, the package shows at once. Otherwise
                // GetSuperDealCallback is subscribed before the request is sent, so the reply can
                // show it.
                if (SuperDealCtrl.Instance.m_SuperDealInfoAry != null && SuperDealCtrl.Instance.m_SuperDealInfoAry.Length > 0)
                {   //假設大廳有檢查到超級特賣有打開LobbyState.SUPER_DEAL，將直接顯示超級特賣
                    SuperDealCtrl.Instance.ShowPackage();
                }
                else
                {   //如果前面還沒陷尚等RecoveryData.cs去要取得超級特賣資料，等回報了直接打開超級特賣，這裡就移除等待超級特賣這段
                    SuperDealCtrl.Instance.m_OnGetDataCallback += GetSuperDealCallback; //加入取得超級特賣結果回報
                    SuperDealCtrl.Instance.SendSuperDealCmd();
                }
                break;
            case ArgsCtrl.SceneRandPopEvent.FLASH_SALE:
                // Delayed 2 s through Invoke; DelayCheckFlashSalePopup does nothing if no
                // FlashSaleButton exists by then.
                Invoke("DelayCheckFlashSalePopup", 2f); //2秒後跳限時特賣
                break;
            case ArgsCtrl.SceneRandPopEvent.MONTH_CARD:
                // The pass-card page of the buy-coin panel opens only when the pass card is to be
                // shown and the player is not subscribed.
                if (PassCardCtrl.Instance._bShowPassCard && !PassCardCtrl.Instance._bIsSubScribed)
                {
                    JSON _jsonData = new JSON();
                    _jsonData["page"] = "pass_card";
                    PopUpMessageCtrl.ShowToolPanelPopUpMessage(PopUpMessageCtrl.ToolPanelType.BUY_COIN_MESSAGE, _jsonData, true);
                }
                break;
            case ArgsCtrl.SceneRandPopEvent.MYSTERY_STORE:
                // A store controller is created only when none is pending, so a second
                // MYSTERY_STORE event before the reply arrives is ignored. GetMysteryItemCallback
                // releases it afterwards.
                if (m_MysteryStoreCtrl == null)
                {
                    m_MysteryStoreCtrl = new EventSystem_MysteryStoreCtrl();
                    m_MysteryStoreCtrl.OnGetMysteryItemCallback += GetMysteryItemCallback;
                    m_MysteryStoreCtrl.SendGetMysteryItemList();
                }
                break;
            default:
                Debug.LogError("wrong pop event, please check ArgsCtrl.Instance.GetScenePopEventIndex()");
                break;
        }
    }

    private void DelayCheckFlashSalePopup()
    {
        if (FlashSaleButton.MonoRef != null)
        {
            FlashSaleButton.MonoRef.ClickButton(false);
        }
    }

    /// <summary>
    /// Unsubscribes itself so it handles one reply per request. It shows the package only if the
    /// request succeeded, no other pop-up is open and data arrived.
    /// </summary>
    private void GetSuperDealCallback(bool bSuccess)
    {
        if (SuperDealCtrl.Instance == null)
        {
            return;
        }
        SuperDealCtrl.Instance.m_OnGetDataCallback -= GetSuperDealCallback; //移除
        if (bSuccess && !PopUpMessageCtrl.IsNowShowMessage() && SuperDealCtrl.Instance.m_SuperDealInfoAry != null && SuperDealCtrl.Instance.m_SuperDealInfoAry.Length > 0)
        {
            SuperDealCtrl.Instance.ShowPackage();
        }
    }

    /// <summary>
    /// Shows the mystery-store event window only when the request succeeded, items came back and no
    /// other pop-up is open; the controller is released either way.
    /// </summary>
    private void GetMysteryItemCallback(bool bSuccess)
    {
        m_MysteryStoreCtrl.OnGetMysteryItemCallback -= GetMysteryItemCallback; //移除
        if ((m_MysteryStoreCtrl != null) && (!PopUpMessageCtrl.IsNowShowMessage()) && bSuccess && (m_MysteryStoreCtrl.m_MysteryItemDataAry != null) && (m_MysteryStoreCtrl.m_MysteryItemDataAry.Length > 0))
        {
            JSON _jsonData = new JSON();
            _jsonData["event"] = "mystery_store";
            PopUpMessageCtrl.ShowToolMessage(PopUpMessageCtrl.ToolPanelType.EVENT_SYSTEM_MESSAGE, _jsonData, true);
        }
        m_MysteryStoreCtrl = null;
    }

    //新手教學結束
    private void CheckBeginnersGuideStop()
    {
        // Unsubscribing first stops a later guide stop from calling CheckWork a second time.
        BeginnersGuideController.s_BGControllerStopCallback -= CheckBeginnersGuideStop;
        CheckWork();
    }

    //遠程查詢待辦事項用的
    public void RemoteCheckWork()
    {
        // Public so it can be named as a callback, as the asset-check message in CheckState does.
        CheckWork();
    }

    //去查待辦事項
    private void CheckWork()
    {
        // A null queue, an empty queue and an item with no matching case all end in IDLE.
        if (m_WorkOrderCtrl.m_LoadingOrder != null)
        {
            if (m_WorkOrderCtrl.m_LoadingOrder.Count > 0)
            {
                WorkOrderCtrl.WorkName _WorkName = m_WorkOrderCtrl.m_LoadingOrder[0];
                // The head item is removed before ChangeState, because the chosen state may call
                // CheckWork again synchronously and must see the next item. A queue of
                // [DAILY_BONUS, REWARD] dispatches DAILY_BONUS and leaves [REWARD].
                m_WorkOrderCtrl.m_LoadingOrder.RemoveRange(0, 1);

				switch (_WorkName)
                {
                    case WorkOrderCtrl.WorkName.BIND_NOTIFY:
                        ChangeState(LobbyState.BIND_NOTIFY);
                        break;
                    case WorkOrderCtrl.WorkName.BIND_REWARD:
                        ChangeState(LobbyState.BIND_REWARD);
                        break;
                    case WorkOrderCtrl.WorkName.STORAGE_RECEIPT:
                        ChangeState(LobbyState.STORAGE_RECEIPT);
                        break;
                    case WorkOrderCtrl.WorkName.REWARD:
                        ChangeState(LobbyState.REWARD);
                        break;
                    case WorkOrderCtrl.WorkName.DAILY_BONUS:
                        ChangeState(LobbyState.DAILY_BONUS);
                        break;
                    case WorkOrderCtrl.WorkName.SET_BIRTHDAY:
                        ChangeState(LobbyState.SET_BIRTHDAY);
                        break;
                    case WorkOrderCtrl.WorkName.SUPER_DEAL:
                        ChangeState(LobbyState.SUPER_DEAL);
                        break;
                    case WorkOrderCtrl.WorkName.WEB_VIEW:
                        ChangeState(LobbyState.WEB_VIEW);
                        break;
                    case WorkOrderCtrl.WorkName.WEB_OBTAIN:
                        ChangeState(LobbyState.WEB_OBTAIN);
                        break;
                    case WorkOrderCtrl.WorkName.TUTORIAL:
                        ChangeState(LobbyState.TUTORIAL);
                        break;
                    case WorkOrderCtrl.WorkName.ANNOUNCEMENT:
                        ChangeState(LobbyState.ANNOUNCEMENT);
                        break;
                    case WorkOrderCtrl.WorkName.REMIND_BIND:
                        ChangeState(LobbyState.REMIND_BIND);
                        break;
                    case WorkOrderCtrl.WorkName.TIGERSHARK_LV_UP:
                        ChangeState(LobbyState.TIGERSHARK_LV_UP);
                        break;
                    case WorkOrderCtrl.WorkName.PASS_CARD:

                        ChangeState(LobbyState.PASS_CARD);
                        break;
                    case WorkOrderCtrl.WorkName.QUESTIONNAIRE:
                        ChangeState(LobbyState.QUESTIONNAIRE);
                        break;
                    case WorkOrderCtrl.WorkName.CHECKING_ASSET_COMPLECT_MESSAGE:
                        ChangeState(LobbyState.CHECKING_ASSET_COMPLECT_MESSAGE);
                        break;
                    case WorkOrderCtrl.WorkName.TREASURE_BOWL:
                        ChangeState(LobbyState.TREASURE_BOWL);
                        break;
                    case WorkOrderCtrl.WorkName.SL_CARD_NOTICE:
                        ChangeState(LobbyState.SL_CARD_NOTICE);
                        break;
                    case WorkOrderCtrl.WorkName.PKFREEPASS_TUTORIAL:  //PK周賽教學視窗
                        ChangeState(LobbyState.PKFREEPASS_TUTORIAL);
                        break;
                    case WorkOrderCtrl.WorkName.PKFREEPASS_LEFTDAYS:      //PK周賽VIP Upgrade領取剩餘天數小於1天
                        ChangeState(LobbyState.PKFREEPASS_LEFTDAYS);
                        break;
                    case WorkOrderCtrl.WorkName.NEW_TUTORIAL:
                        ChangeState(LobbyState.NEW_TUTORIAL);
                        break;
                    case WorkOrderCtrl.WorkName.RANDOM_POPUP_EVENT:
                        ChangeState(LobbyState.RANDOM_POPUP_EVENT);
                        break;
                    case WorkOrderCtrl.WorkName.GROUP_COMPETITION:
                        ChangeState(LobbyState.GROUP_COMPETITION);
                        break;
                    default:
                        //working 完了, 或被清除掉時.
                        ChangeState(LobbyState.IDLE);
                        break;
                }
            }
            else
            {
                ChangeState(LobbyState.IDLE);
            }
        }
        else
        {   //隨時被銷毀
            ChangeState(LobbyState.IDLE);
        }
    }

    /// <summary>
    /// Polls every 0.1 s and reruns CheckState for the current state, not CheckWork, so a step that
    /// found a pop-up open retries itself once the screen is clear. A DAILY_BONUS that met an open
    /// message waits, then DoDailyBonus runs again and sends its request.
    /// </summary>
    private void StartToWaitForPopUpMessageAllClose()
    {
        InvokeRepeating("WaitForPopUpMessageAllClose", 0.1f, 0.1f);
    }

    private void WaitForPopUpMessageAllClose()
    {
        if (PopUpMessageCtrl.IsNowShowMessage() == false)
        {
            CancelInvoke("WaitForPopUpMessageAllClose");

            CheckState();
        }
    }

    private void ShowBindNotifyMessage()
    {
        PopUpMessageCtrl.ShowSocialPanelMessage(PopUpMessageCtrl.SocialPanelMessageType.BIND_NOTIFY_MESSAGE, null);
    }

    private void ShowBindRewardMessage()
    {
        // The reward JSON is used up: after showing, it is set to null, so a later InitTopBar or
        // BIND_REWARD sees no data.
        if (UserData.Instance.m_BindRewardJson != null)
        {
            // All other pop-ups are destroyed before the reward panel opens.
            PopUpMessageCtrl.DestroyAllPopUpMessage();
            PopUpMessageCtrl.ShowBindRewardMessage(PopUpMessageCtrl.SocialPanelMessageType.BIND_REWARD_MESSAGE, UserData.Instance.m_BindRewardJson);
            UserData.Instance.m_BindRewardJson = null;
        }
        else
        {
            Debug.LogError("ShowBindRewardMessage m_BindRewardJson no data");
            PopUpWindowFinish();
        }
    }
    

    /// <summary>
    /// Switches the top bar to its lobby type and fills level, experience and coins from UserData.
    /// </summary>
    private void InitTopBar()
    {
        MonoSingleton<TopBarMainRoot>.Instance.ChangeTopBarType();

        UserData _UserData = UserData.Instance;
        TopBarManager.MonoRef.SetLevel(_UserData.m_iLv);
        TopBarManager.MonoRef.UpdateExp(_UserData.m_dExpMin, _UserData.m_dExpMin, _UserData.m_dExpNum, _UserData.m_dExpMax);

        try
        {   //包含綁定獎勵時，扣除綁定獎勵
            // Any pending bind reward is subtracted from the shown coins: 50,000 coins with
            // coin_reward 10,000 shows 40,000. A failure reading coin_reward is caught and logged,
            // and the coin display is left unchanged.
            if (UserData.Instance.m_BindRewardJson != null)
                TopBarManager.MonoRef.UpdateCoin(UserData.Instance.m_dCoinNum - UserData.Instance.m_BindRewardJson.ToDouble("coin_reward"), false);
            else
                TopBarManager.MonoRef.UpdateCoin(_UserData.m_dCoinNum, false);
        }
        catch (Exception _Exception)
        {
            Debug.LogError(_Exception.ToString());
        }
    }

    /// <summary>
    /// Public entry back into the queue after the level-up message, as after TIGERSHARK_LV_UP.
    /// </summary>
    public void LvUpMessageFin()
    {
        ChangeState(LobbyState.CHECK_WORK);
    }

    private void startBGM()
    {
        // Drops any other pending startBGM call. BHD takes priority over Xmas; otherwise the plain
        // bgm key is faded in.
        CancelInvoke("startBGM");
        string type = "bgm";
        if (ArgsCtrl.Instance.m_bIsBHD)
        {
            type = "BHD_BGM";
        }
        else if (ArgsCtrl.Instance.m_bIsXmas)
        {
            type = "XMas_BGM";
        }
        m_AudioCtrlManager.FadeInMusic(type, 1.0f, 0f);
    }

    //有其餘彈窗上來時關主背景音樂
    public void ElseBGMStartOnWindow(bool _isOn)
    {
        // Picks the same key as startBGM and passes the inverse of _isOn to PlayMusic: a window
        // reporting true passes false, and the reverse.
        if (m_AudioCtrlManager != null)
        {
            string type = "bgm";
            if (ArgsCtrl.Instance.m_bIsBHD)
            {
                type = "BHD_BGM";
            }
            else if (ArgsCtrl.Instance.m_bIsXmas)
            {
                type = "XMas_BGM";
            }
            m_AudioCtrlManager.PlayMusic(type, !_isOn);
        }
    }

    private void PopUpWindowFinish()
    {
        // Polls every 0.1 s; CheckWorkWhenNoPopUpFront resumes the queue only once no pop-up is on
        // screen, then cancels the polling.
        InvokeRepeating("CheckWorkWhenNoPopUpFront", 0.1f, 0.1f);
    }

    private void CheckWorkWhenNoPopUpFront()
    {
        if (!PopUpMessageCtrl.IsNowShowMessage())
        {
            CancelInvoke("CheckWorkWhenNoPopUpFront");

            CheckWork();
        }
    }

    //生成兩個大廳版本的slot
    private void CreatMachine()
    {
        // Uses the scene's MachineIconMenuManager singleton; if none exists, no icons are built.
        m_MachineIconMenuManager = MachineIconMenuManager.MonoRef;
        if (m_MachineIconMenuManager != null)
        {
            m_MachineIconMenuManager.CreatMachineIcon();
        }
    }

    private void SetHRCIconPosition()
    {
    }

    /// <summary>
    /// 大廳提示問卷
    /// </summary>
    private void DoQuestionnaire()
    {
        // The reply comes back through OnQuestionnaireSwitch, which RegisterEvent binds to
        // QuestionnaireSwitch.
        QuestionnaireMessageCtrl._Instance.SendGetQuestionnaire();
    }

    /// <summary>
    /// 好意問卷關掉後流程
    /// </summary>
    /// <param name="_isOn"></param>
    private void QuestionnaireSwitch(bool _isOn)
    {
        // Only a false report resumes the queue; true is ignored here.
        if (!_isOn)
        {
            CheckWork();
        }
    }

    /// <summary>
    /// 大廳提示Pass Card
    /// </summary>
    private void DoPassCard()
    {
        // The pass-card step ends through OnLobbyCheckPassCardProcess, which RegisterEvent binds
        // to PassCardClose.
        PassCardCtrl.Instance.SendGetPassCardDataCmd();
    }

    /// <summary>
    /// 大廳提示Pass Card 關閉後
    /// </summary>
    private void PassCardClose()
    {
        CheckWork();
    }

    /// <summary>
    /// 大廳提示到帳
    /// </summary>
    private void DoWebObtain()
    {
        // Uses the pay type stored on BuyCtrl; the server reply comes back through
        // s_WebReceiveCallback to DoWebObtainCallback.
        BuyCtrl.Instance.DoWebObtain(BuyCtrl.Instance.m_sPayType);
    }

    //私人方法
    private IEnumerator DoRemindBind(RemindBindMessageCtrl.RemindBindData _data)
    {
        yield return new WaitForSeconds(1.0f);
        PopUpMessageCtrl.ShowRemindBindMessage(PopUpMessageCtrl.SocialPanelMessageType.REMIND_BIND_MESSAGE, _data);
    }

    //到帳回來
    private void DoWebObtainCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        // A failed send is logged and nothing else happens here.
        if (status != ArkClient.ResultStatus.SEND_SUCCESS)
        {
            Debug.LogError("TestCallback: arkType=" + sArkType + " arkStatus=" + status.ToString() + " error=" + www.error);
            return;
        }

        if (cmdData == null)
        {
            Debug.Log("DoWebObtainCallback data = null", Debug.PrintLevel.all);
        }

        // Products are handled one at a time: the first is processed now and GetWebProductFinish
        // takes the next when its message finishes. With none left, the queue resumes.
        bool bHasProduct = ShowWebProdcut();
        if (!bHasProduct)
        {
            PopUpWindowFinish();
        }
    }

    /// <summary>
    /// 使用產品
    /// </summary>
    /// <returns></returns>
    private bool ShowWebProdcut()
    {
        // Takes the first web product, passes it to PurchaseManager.PurchaseSuccess and removes
        // it. Returns false when the list is null or empty.
        if (BuyCtrl.Instance.WebProductDataList != null && BuyCtrl.Instance.WebProductDataList.Count > 0)
        {
            GetProductData _DataObj = BuyCtrl.Instance.WebProductDataList[0];
            PurchaseManager.PurchaseSuccess(_DataObj);
            BuyCtrl.Instance.WebProductDataList.RemoveAt(0);
            return true;
        }
        return false;
    }

    private void GetWebProductFinish(bool bIsVIPUp)
    {
        // When the product caused a VIP upgrade, VIPUpFinish from the upgrade window continues the
        // chain, so this returns early.
        if (bIsVIPUp)
        {
            return;
        }
        bool bHasProduct = ShowWebProdcut();
        if (!bHasProduct)
        {
            PopUpWindowFinish();
        }
    }

    private void VIPUpFinish(int iType)
    {
        bool bHasProduct = false;
        // The int is cast to VipUpgradeMessageWindow.TYPE to choose which chain to continue. The
        // REWARD case leaves bHasProduct false, so PopUpWindowFinish also runs after the reward is
        // shown.
        switch ((VipUpgradeMessageWindow.TYPE)iType)
        {
            case VipUpgradeMessageWindow.TYPE.WEBOBTAIN:
                bHasProduct = ShowWebProdcut();
                break;
            case VipUpgradeMessageWindow.TYPE.STORAGE:
                bHasProduct = ShowStorageProdcut();
                break;
            case VipUpgradeMessageWindow.TYPE.REWARD:
                RewardMessageCtrl.Instance.ShowReward();
                break;
        }
        if (!bHasProduct)
        {
            PopUpWindowFinish();
        }

        // The down bar's VIP display is refreshed after every upgrade window.
        if (DownBarManager.MonoRef != null)
        {
            DownBarManager.MonoRef.CheckVIPDisplay();
        }
    }

    /// <summary>
    /// 隨時檢查是否有Storage 跟 Unfinish Receipt
    /// </summary>
    private void DoStoragePay()
    {
        // When BuyCtrl reports a received charge, the result arrives later through
        // s_StorageReceiveCallback to DoStorageCallback. Otherwise leftover storage products are
        // shown, or the queue resumes.
        bool _HasChargeReceived = BuyCtrl.Instance.HandleStorageAndUnfinishReceipt();
        if (_HasChargeReceived == false)
        {
            if (BuyCtrl.Instance.StorageProductDataList != null && BuyCtrl.Instance.StorageProductDataList.Count > 0)
            {   //如果取了storage及補單，但是都沒有任何結果，那就繼續處理storage
                ShowStorageProdcut();
            }
            else
            {   //如果取了storage及補單後，結果沒有任何東東，也沒有先前沒處理的，直接下一個
                PopUpWindowFinish();
            }
        }
    }

    private void DoStorageCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        // Same one-at-a-time chain as the web products, on the storage list.
        bool bHasProduct = ShowStorageProdcut();
        if (!bHasProduct)
        {
            PopUpWindowFinish();
        }
    }

    /// <summary>
    ///使用產品
    /// </summary>
    /// <returns></returns>
    private bool ShowStorageProdcut()
    {
        if (BuyCtrl.Instance.StorageProductDataList != null && BuyCtrl.Instance.StorageProductDataList.Count > 0)
        {
            GetProductData _DataObj = BuyCtrl.Instance.StorageProductDataList[0];
            PurchaseManager.PurchaseSuccess(_DataObj);
            BuyCtrl.Instance.StorageProductDataList.RemoveAt(0);
            return true;
        }
        return false;
    }

    private void GetStorageProductFinish(bool bIsVIPUp)
    {
        // Mirrors GetWebProductFinish: a VIP upgrade hands the chain to VIPUpFinish.
        if (bIsVIPUp)
        {
            return;
        }
        bool bHasProduct = ShowStorageProdcut();
        if (!bHasProduct)
        {
            PopUpWindowFinish();
        }
    }

    private void DoAward()
    {
        // Reward info comes back through OnAwardInfo, which RegisterEvent binds to RewardSwitch.
        RewardMessageCtrl.Instance.SeneGetPromoInfo();
    }

    /// <summary>
    /// 有獎金掉落時開啟
    /// </summary>
    /// <param name="_isOn"></param>
    public void RewardSwitch(bool _isOn)
    {
        if (!_isOn)
        {
            CheckWork();
        }
        else
        {
            PopUpMessageCtrl.DestroyAllPopUpMessage();
            RewardMessageCtrl.Instance.ShowReward();
        }
    }

    /// <summary>
    /// 大廳提示事件處理
    /// </summary>
    private void DoDailyBonus()
    {
        // The shown flag is set before the request. With a pop-up open, the state is retried later
        // through StartToWaitForPopUpMessageAllClose.
        if (!PopUpMessageCtrl.IsNowShowMessage())
        {
            WorkOrderCtrl.Instance.m_isShowDailyBonusBefore = true;

            DailyBonusCtrl.Instance.SeneGetSignPrompt();
        }
        else
        {
            StartToWaitForPopUpMessageAllClose();
        }
    }

    private void DoDailyBonusVer2()
    {
        // Same pattern through the version-two controller; its reply comes through
        // OnGetDailySicboInitData to DailyBonusVer2Switch.
        if (!PopUpMessageCtrl.IsNowShowMessage())
        {
            WorkOrderCtrl.Instance.m_isShowDailyBonusBefore = true;

            DailyBonusVer2Ctrl.Instance.SendDailySicboInitDataCmd();
        }
        else
        {
            StartToWaitForPopUpMessageAllClose();
        }
    }

    private void DoSetBirthDay()
    {
        // LuckyDayCtrl reports back through OnGetBirthData to BirthDaySwitch.
        if (!PopUpMessageCtrl.IsNowShowMessage())
        {
            LuckyDayCtrl.Instance.GetBirthStatus();
        }
        else
        {
            StartToWaitForPopUpMessageAllClose();
        }
    }

    /// <summary>
    /// 輪盤icon與幽靈船都可能開啟第二版大廳提醒視窗
    /// </summary>
    /// <param name="_isOn"></param>
    public void DailyBonusVer2Switch(bool _isOn)
    {
        if (!_isOn)
        {
            CheckWork();
        }
    }

    /// <summary>
    /// 輪盤icon或提示視窗開啟的大廳提醒視窗
    /// </summary>
    /// <param name="_isOn"></param>
    public void DailyBonusSwitch(bool _isOn)
    {
        // True asks the controller for the sign bonus, and the queue waits for a later false.
        if (!_isOn)
        {
            CheckWork();
        }
        else
        {   //按下去才結束視窗 --- > 寫在 SeneGetSignBonus 回拋認證 + 發獎
            DailyBonusCtrl.Instance.SeneGetSignBonus();
        }
    }

    /// <summary>
    /// 生日有獎關閉，進行檢查
    /// </summary>
    /// <param name="_isOn"></param>
    public void BirthDaySwitch(int _isOn)
    {
        // Takes an int; only 0 resumes the queue.
        if (_isOn == 0)
        {
            CheckWork();
        }
    }

    /// <summary>
    /// 系統郵件關閉，進行檢查
    /// </summary>
    public void MailClose()
    {
        // Close hook bound to NewsMessage.OnGetSignPrompt.
        CheckWork();
    }

    /// <summary>
    /// 大廳提示限時特賣
    /// </summary>
    private void DoSuperDeal()
    {
        // When the deal is not yet shown, there are three outcomes. A pop-up is open: the state is
        // retried later. Data is ready: SuperDealSwitch gets the enable flag. Data is not ready:
        // ReCheckSuperDeal polls every 0.25 s after 0.1 s.
        if (!WorkOrderCtrl.Instance.m_isShowSuperDealBefore)
        {
            if (!PopUpMessageCtrl.IsNowShowMessage())
            {
                if (BuyCtrl.s_FlashSaleInfo.m_isGetData)
                {   //如果已經拿到資料
                    
                    SuperDealSwitch(BuyCtrl.s_FlashSaleInfo.enable && !WorkOrderCtrl.Instance.m_isShowSuperDealBefore);
                }
                else
                {   //如果還沒拿到資料，重拿一次
                    InvokeRepeating("ReCheckSuperDeal", 0.1f, 0.25f);
                }
            }
            else
            {
                StartToWaitForPopUpMessageAllClose();
            }
        }
        else
        {
            ChangeState(LobbyState.CHECK_WORK);
        }
    }

    private void ReCheckSuperDeal()
    {
        // Keeps polling while data is missing, or while the sale is enabled but FlashSaleRoot or
        // its button controller does not exist yet. It stops once the sale is shown or reported
        // disabled.
        if (BuyCtrl.s_FlashSaleInfo.m_isGetData)
        {
            if (BuyCtrl.s_FlashSaleInfo.enable && FlashSaleRoot.Instance != null && FlashSaleRoot.Instance.FlashSaleButtonCtrl != null)
            {   //如果已經資料是開的且FlashSaleRoot有被new出來，CancelInvoke把它結束
                CancelInvoke("ReCheckSuperDeal");
                
                SuperDealSwitch(BuyCtrl.s_FlashSaleInfo.enable && !WorkOrderCtrl.Instance.m_isShowSuperDealBefore);

            }else if(!BuyCtrl.s_FlashSaleInfo.enable)
            {   //如果已經資料是關的，CancelInvoke把它結束
                SuperDealSwitch(false);
                CancelInvoke("ReCheckSuperDeal");
            }
        }
    }

    /// <summary>
    /// 限時視窗關閉 is OFF 自動下一個
    /// </summary>
    /// <param name="_isOn"></param>
    public void SuperDealSwitch(bool _isOn)
    {
        if (!_isOn)
        {
            // A false report advances the queue only while the lobby is in SUPER_DEAL, so closing
            // a sale window at another time does not consume a queued item.
            if (m_State == LobbyState.SUPER_DEAL)
            {
                CheckWork();
            }
        }else if (FlashSaleRoot.Instance != null)
        {
            PopUpMessageCtrl.DestroyAllPopUpMessage();
            // The shown flag is set only when ClickButton returns true; otherwise the queue
            // resumes.
            if (FlashSaleRoot.Instance != null && FlashSaleRoot.Instance.FlashSaleButtonCtrl != null && FlashSaleRoot.Instance.FlashSaleButtonCtrl.ClickButton(false))
            {
                WorkOrderCtrl.Instance.m_isShowSuperDealBefore = true;
            }
            else
            {
                CheckWork();
            }
        }
        else
        {
            CheckWork();
        }
    }

    /// <summary>
    /// 教學關閉，進行檢查
    /// </summary>
    /// <param name="_isOn"></param>
    public void TutorailSwitch(bool _isOn)
    {
        // Bound to TutorialCtrl.OnTutorialSwitch; only false resumes the queue.
        if (!_isOn)
        {
            CheckWork();
        }
    }

    /// <summary>
    /// 大廳提示系統公告
    /// </summary>
    private void DoAnnouncement()
    {
        // If an event-system message is already open, no new one is created and the queue waits
        // for AnnouncementSwitch(false).
        GameObject _PopupWindowObj = PopUpMessageCtrl.FindTheSmaePopUpWindow(PopUpMessageCtrl.ToolPanelType.EVENT_SYSTEM_MESSAGE.ToString());

        JSON _Data = new JSON();
        if (_PopupWindowObj != null)
        {       //假如已經有這個公告彈窗，就不再開
        }
        else
        {
            _Data["event"] = "announcement";
            PopUpMessageCtrl.ShowToolMessage(PopUpMessageCtrl.ToolPanelType.EVENT_SYSTEM_MESSAGE, _Data, true);
        }
    }

    /// <summary>
    /// 系統公告關閉，進行檢查
    /// </summary>
    /// <param name="_isOn"></param>
    public void AnnouncementSwitch(bool _isOn)
    {
        if (!_isOn)
        {
            CheckWork();
        }
    }

    //點擊財神按鈕
    public void GotoHRCLobby()
    {
        // The player's level must reach ArgsCtrl's unlock level. With unlock level 30, a level-30
        // player loads RichLobby through the Loading scene, and a level-29 player stays put.
        if (UserData.Instance.m_iLv >= ArgsCtrl.Instance.m_iHRCUnlockLv)
        {
            LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.RichLobby);
        }
    }

    /// <summary>
    /// 系統公告前往財神
    /// </summary>
    /// <returns></returns>
    public bool GotoHRCLobbyByAnnouncement()
    {
        // Same level check, returning whether the scene load was started.
        if (UserData.Instance.m_iLv >= ArgsCtrl.Instance.m_iHRCUnlockLv)
        {
            LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.RichLobby);
            return true;
        }
        return false;
    }

    IEnumerator LoadGameObject()
    {
        // Loads the bundle from the local download path. On success the main asset is kept in
        // s_Object and the bundle is unloaded with false, which frees the bundle but keeps the
        // loaded assets.
        string path = Downloader.GetLocalURL(Downloader.FileType.Bundle, "SELECT_BET_MESSAGE_M_Prefab.assetbundle");
        WWW bundle = new WWW(path);
        yield return bundle;
        Debug.Log("bundle done", Debug.PrintLevel.all);
        if (bundle.error == null)
        {
            s_Object = bundle.assetBundle.mainAsset;
            Debug.Log("mainAsset Done", Debug.PrintLevel.all);
            bundle.assetBundle.Unload(false);
        }
        else
        {
            Debug.LogError("error: " + bundle.error);
        }

        Debug.Log("LoadGameObject End", Debug.PrintLevel.all);
    }

    private void GetRecoveryData()
    {
    }

    private IEnumerator GetData(string sPath)
    {
        // Reads a local file through a file URL and logs its text.
        string sURL = "file://" + sPath;
        WWW www = new WWW(sURL);
        yield return www;
        Debug.LogError("sURL: " + sURL + ", " + www.text);
    }

    //秀目前有幾個popup UI
    private void DisPlayPopUpMessageCount()
    {
        Debug.LogError("PopUpMessageCtrl.PopUpMessageObjListCount :: " + PopUpMessageCtrl.PopUpMessageObjListCount);
    }

    //FB 取得 id
    private void FacebookDelegateFunc(IResult result)
    {
        // Stores the id of the first entry in the result's data array in s_sID and keeps the raw
        // result in m_sThirdPartyLog.
        JSON _JSON = new JSON();
        _JSON.serialized = result.RawResult;

        if (_JSON.fields.ContainsKey("data"))
        {
            JSON[] _JSONArray = _JSON.ToArray<JSON>("data");
            if (_JSONArray[0].fields.ContainsKey("id"))
            {
                s_sID = _JSONArray[0].ToString("id");

                Debug.LogError("s_sID: " + s_sID);
            }
        }
        m_sThirdPartyLog = _JSON.serialized;
    }

    private void TestCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        // On success, reloads the Login scene.
        if (status != ArkClient.ResultStatus.SEND_SUCCESS)
        {
            Debug.LogError("TestCallback: arkType=" + sArkType + " arkStatus=" + status.ToString() + " error=" + www.error);
            return;
        }
        if (cmdData == null)
        {
            Debug.Log("QQ", Debug.PrintLevel.all);
        }
        LoadSceneManager.Instance.LoadScene(SceneState.Login, SceneState.Login);
    }

    private void Awake()
    {
        // Forces landscape when the screen is in portrait.
        if (ScreenCtrl.Instance.ScreenViewOrientation == ScreenOrientation.Portrait || ScreenCtrl.Instance.IsScreenPortrait)
        {
            ScreenCtrl.Instance.ScreenLandscape(true);
        }

        s_monoRef = this;

        InitLobbyHost();

        // Without MonoUpdater, OnUpdate never runs, so neither the state machine nor Co_Start
        // starts.
        if (MonoUpdater.Instance != null)
        {
            MonoUpdater.Instance.AddToUpdate(OnUpdate);
        }
        else
        {
            Debug.Log("MonoUpdater不存在！！，請找Client人員！！", Debug.PrintLevel.all);
        }
    }

    /// <summary>
    ///  Wait for before win coin want show tip.
    /// </summary>
    public void Start()
    {
        // Lets LGResultHandler show its pending result. When random pop-ups are enabled, one is
        // appended to the end of the queue unless already queued.
        if (LGResultHandler.s_monoRef != null)
        {
            LGResultHandler.s_monoRef.SetToShowResult();
        }

        if (ArgsCtrl.Instance.m_bIsEnableRandomPopEvent)
        {      //開啟大廳彈窗才機率顯示
            if (!m_WorkOrderCtrl.m_LoadingOrder.Contains(WorkOrderCtrl.WorkName.RANDOM_POPUP_EVENT))
            {   //尚未排入才塞
                m_WorkOrderCtrl.m_LoadingOrder.Add(WorkOrderCtrl.WorkName.RANDOM_POPUP_EVENT);
            }
        }
    }

    IEnumerator Co_Start()
    {
        // One WaitForEndOfFrame instance is reused for every yield; each yield moves the next step
        // to the end of a later frame.
        WaitForEndOfFrame _Wait = new WaitForEndOfFrame();

        PrefabSingleton<CommSound>.Instance.setup();

        // Music starts 0.1 s later through Invoke.
        Invoke("startBGM", 0.1f);

        //1.初始化大廳TOPBAR，包含等級，EXP，暫時娘家金幣數字
        InitTopBar();

        //2.設定高額場Slot的位置，如果是高額場的話
        SetHRCIconPosition();

        //3.生成兩個大廳版本的slot
        CreatMachine();

        // Three frame waits before the enter-lobby events are logged.
        yield return _Wait;
        yield return _Wait;
        yield return _Wait;
        LogCtrl.Instance.SendEnterLobbyEventToParner();
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.ENTER_LOBBY);


        //6.遠端通知鯉魚大廳開好（待辦事項）
        //6.0.PK周賽提示引導，為了把待辦事項的m_HrcIconRoot限定於此，有點撇腳做法
        m_LobbyLeftPinWindow.HrcIconRootTf = MachineIconMenuManager.MonoRef.m_MachineIconBuilder.HrcRootIconInstantiate.GetComponent<HRCIcon>().m_CheckPoint;
        // Runs after HrcIconRootTf is taken from the HRC icon's check point, which relies on
        // CreatMachine having run earlier in this coroutine.
        m_LobbyLeftPinWindow.StartCheckTag();
        yield return _Wait;
        //6.1.檢查有無記錄訂單(搶frame用)
        SlotAchievementCalculator.Instance.BackUpSyncAchievementData(false);

        // Resale data is requested only when it is not enabled.
        if (!BuyCtrl.s_ReSaleInfo.enable)
        {
            BuyCtrl.Instance.SendGetReSale();
        }
        yield return _Wait;

        //6.2.定時取得jackpot Info
        JackpotNumberCount.MonoRef.SetRepeatGetJackPotInfo();
        yield return _Wait;

        //6.3清除未載入的遊戲資料包
        EfficacyControler.UnloadUnesedAsset();
        yield return _Wait;

        //7.要求MonitorSys開始輸出記錄檔，最短間格時間為3秒，因為考慮到短時間要進遊戲或離開遊戲短時間異動資料較少，因此第二次的log最快也會產生在3秒後。
        MonitorSys.MonoRef.StartRecord();
        yield return _Wait;

        //8.檢查有無領取生日價金，剩餘年
        if (LuckyDayCtrl.Instance != null)
        {
            LuckyDayCtrl.Instance.CheckBirthStatus();
        }
        yield return _Wait;

        // 9.日誌時間相關結算與開始
        LogCtrl.Instance.SetEventEnd(EVENT_TIME_LOG_ID.BundleLoaded_EnterLobby);
        LogCtrl.Instance.SetEventEnd(EVENT_TIME_LOG_ID.OpenPage_EnterLobby);
        LogCtrl.Instance.SetEventBegin(EVENT_TIME_LOG_ID.EnterLobby_AnyAction);
        LogCtrl.Instance.SetEventBegin(EVENT_TIME_LOG_ID.EnterLobby_ClickSpecialBonus);
        // The lobby game logic's fish data is reset only when that singleton exists.
        if (JallaNia.GameLogic_Lobby.Instance != null)
        {
            JallaNia.GameLogic_Lobby.Instance.ResetFishData();
        }
    }

    #region 註冊事件＆檢查插入新BG

    /// <summary>
    /// Subscribes the callbacks and, on BHD or Xmas, replaces the background; BHD takes priority
    /// when both flags are set.
    /// </summary>
    private void OnEnable()
    {
        RegisterEvent();

        //判斷時間差插入新的BG
        if (ArgsCtrl.Instance.m_bIsBHD)
        {
            SetSpecialBackground();
        }
        else if (ArgsCtrl.Instance.m_bIsXmas)
        {
            SetXmasSpecialBackground();
        }
    }

    private void OnDisable()
    {
        // Unsubscribing mirrors RegisterEvent. Both choose the daily-bonus handlers from
        // m_isDailyBounsVer2, so the flag must hold the same value at disable as at enable.
        DeRegisterEvent();
    }

    private void RegisterEvent()
    {
        // Every callback that resumes the queue is wired here, so the queue can advance only while
        // the component is enabled.
        BuyCtrl.s_WebReceiveCallback += DoWebObtainCallback;
        GetProductMessage.s_GetWebProductFinishCallback += GetWebProductFinish;
        BindNotifyMessage.s_FinishCallback += PopUpWindowFinish;
        BindRewardMessage.s_FinishCallback += PopUpWindowFinish;
        RewardMessageCtrl.Instance.OnAwardInfo += RewardSwitch;

        NewsMessage.OnGetSignPrompt += MailClose;

        LittleMarioGameWindowV2.OnGetLittleMarioBGMStart += ElseBGMStartOnWindow;
        TutorialCtrl.Instance.OnTutorialSwitch += TutorailSwitch;
        AnnouncementMessageCtrl.Instance.OnAnnouncementSwitch += AnnouncementSwitch;
        BuyCtrl.s_StorageReceiveCallback += DoStorageCallback;
        GetProductMessage.s_GetStorageProductFinishCallback += GetStorageProductFinish;
        VipUpgradeMessageWindow.s_VIPUpFinishCallback += VIPUpFinish;
        QuestionnaireMessageCtrl._Instance.OnQuestionnaireSwitch += QuestionnaireSwitch;
        PassCardCtrl.Instance.OnLobbyCheckPassCardProcess += PassCardClose;

        //切換欲定義的大廳每日提示
        ScratchLottory.SLCtrl.Instance.OnFinishFreeCardNotice += CheckWork;

        // Only one daily-bonus controller is bound, matching the branch CheckState takes for
        // DAILY_BONUS.
        if (ArgsCtrl.Instance.m_isDailyBounsVer2)
        {
            DailyBonusVer2Ctrl.Instance.OnGetDailySicboInitData += DailyBonusVer2Switch;
            DailyBonusVer2MessageWindow.OnCloseLobbyBGM += ElseBGMStartOnWindow;     //輪盤視窗正在關閉BGM也關
        }
        else
        {
            DailyBonusCtrl.Instance.OnGetSignPrompt += DailyBonusSwitch;
            DailyBonusMessageWindow.OnGetDailyBonusBGMStart += ElseBGMStartOnWindow;     //輪盤BGM關閉大廳的BGM也關
        }

        //生日提示
        LuckyDayCtrl.Instance.OnGetBirthData += BirthDaySwitch;

        //組隊比大小
        GroupCompetition.EventSystem_GroupCompetitionMainPage.OnCloseLobbyBGM += ElseBGMStartOnWindow;
        GroupcometitionRewardMessage.OnCloseLobbyBGM += ElseBGMStartOnWindow;


        RouletteMono.OnCloseLobbyBGM += ElseBGMStartOnWindow;
    }

    private void DeRegisterEvent()
    {
        BuyCtrl.s_WebReceiveCallback -= DoWebObtainCallback;
        GetProductMessage.s_GetWebProductFinishCallback -= GetWebProductFinish;
        BindNotifyMessage.s_FinishCallback -= PopUpWindowFinish;
        BindRewardMessage.s_FinishCallback -= PopUpWindowFinish;
        RewardMessageCtrl.Instance.OnAwardInfo -= RewardSwitch;

        NewsMessage.OnGetSignPrompt -= MailClose;

        LittleMarioGameWindowV2.OnGetLittleMarioBGMStart -= ElseBGMStartOnWindow;
        TutorialCtrl.Instance.OnTutorialSwitch -= TutorailSwitch;
        AnnouncementMessageCtrl.Instance.OnAnnouncementSwitch -= AnnouncementSwitch;
        BuyCtrl.s_StorageReceiveCallback -= DoStorageCallback;
        GetProductMessage.s_GetStorageProductFinishCallback -= GetStorageProductFinish;
        VipUpgradeMessageWindow.s_VIPUpFinishCallback -= VIPUpFinish;
        LvUpMessage.s_FinishCallback -= LvUpMessageFin;
        QuestionnaireMessageCtrl._Instance.OnQuestionnaireSwitch -= QuestionnaireSwitch;
        PassCardCtrl.Instance.OnLobbyCheckPassCardProcess -= PassCardClose;

        //切換欲定義的大廳每日提示
        ScratchLottory.SLCtrl.Instance.OnFinishFreeCardNotice -= CheckWork;

        if (ArgsCtrl.Instance.m_isDailyBounsVer2)
        {
            DailyBonusVer2Ctrl.Instance.OnGetDailySicboInitData -= DailyBonusVer2Switch;
            DailyBonusVer2MessageWindow.OnCloseLobbyBGM -= ElseBGMStartOnWindow;
        }
        else
        {
            DailyBonusCtrl.Instance.OnGetSignPrompt -= DailyBonusSwitch;
            DailyBonusMessageWindow.OnGetDailyBonusBGMStart -= ElseBGMStartOnWindow;
        }

        //生日提示
        LuckyDayCtrl.Instance.OnGetBirthData -= BirthDaySwitch;

        //組隊比大小
        GroupCompetition.EventSystem_GroupCompetitionMainPage.OnCloseLobbyBGM -= ElseBGMStartOnWindow;
        GroupcometitionRewardMessage.OnCloseLobbyBGM -= ElseBGMStartOnWindow;

        RouletteMono.OnCloseLobbyBGM -= ElseBGMStartOnWindow;
    }

    /// <summary>
    /// 插入新的BG
    /// </summary>
    private void SetSpecialBackground()
    {
        UnityEngine.Object _BjResource = null;

        // Prefers the bundle's ActivityLobbyBg and falls back to Resources; if neither has it,
        // nothing changes.
        _BjResource = BundleCtrl.Instance.GetResObject("ActivityLobbyBg");

        if (_BjResource == null)
        {
            _BjResource = Resources.Load("ActivityLobbyBg");
        }

        if (_BjResource != null)
        {
            // Instantiated under m_BgRoot, centred at scale 1; null entries in m_NormalBgObj are
            // skipped when moving the normal pieces aside.
            GameObject background = Instantiate(_BjResource, m_BgRoot) as GameObject;

            //置中並關掉原始背景
            background.transform.localPosition = Vector3.zero;
            background.transform.localScale = Vector3.one;

            for (int i = 0; i < m_NormalBgObj.Length; i++)
                if (m_NormalBgObj[i] != null) m_NormalBgObj[i].localPosition = new Vector3(0, 9000, 0);

        }
    }

    /// <summary>
    /// 插入新的聖誕BG
    /// </summary>
    private void SetXmasSpecialBackground()
    {
        // Uses HolidayDecorationHandler on this object. The normal backgrounds are moved aside
        // only when Open(isNight) returns true and at least one exists, after the first one's
        // parent scale is reset to 1.
        var _BjResource = GetComponent<HolidayDecorationHandler>();
        if (_BjResource != null)
        {
            bool bIsXmasEveBG = _BjResource.Open(ArgsCtrl.Instance.m_bIsNight);
            if (bIsXmasEveBG && m_NormalBgObj.Length > 0)
            {
                m_NormalBgObj[0].parent.localScale = Vector3.one;
                for (int i = 0; i < m_NormalBgObj.Length; i++)
                    if (m_NormalBgObj[i] != null) m_NormalBgObj[i].localPosition = new Vector3(0, 9000, 0);

            }
        }
    }
    #endregion


    private void OnApplicationPause(bool bPause)
    {
        // On resume (bPause false), a pending code, deep-link gift code or push data queues REWARD
        // once. CheckWork then runs at once and takes whatever item is at the head of the queue.
        if (!bPause)
        {
            if (!string.IsNullOrEmpty(DeviceInfo.GetQCode())
                || !string.IsNullOrEmpty(ArgsCtrl.Instance.m_strDeepLinkGiftCode)
                || (DeviceInfo.GetPushData() != null && DeviceInfo.GetPushData().Length > 0))
            {
                if (m_WorkOrderCtrl.m_LoadingOrder.Contains(WorkOrderCtrl.WorkName.REWARD) == false)
                {
                    m_WorkOrderCtrl.m_LoadingOrder.Add(WorkOrderCtrl.WorkName.REWARD);
                    CheckWork();
                }
            }
        }
    }


    private void OnDestroy()
    {
        StopCoroutine(Co_Start());

        // Clears the static reference and removes the handlers this instance attached outside
        // RegisterEvent: the guide stop, the mystery-store and super-deal callbacks, and the
        // MonoUpdater entry.
        s_monoRef = null;
        BeginnersGuideController.s_BGControllerStopCallback -= CheckBeginnersGuideStop;

        if (m_MysteryStoreCtrl != null)
        {
            m_MysteryStoreCtrl.OnGetMysteryItemCallback -= GetMysteryItemCallback;
            m_MysteryStoreCtrl = null;
        }
        if (SuperDealCtrl.Instance != null)
        {
            SuperDealCtrl.Instance.m_OnGetDataCallback -= GetSuperDealCallback;
        }        

        if (MonoUpdater.Instance != null)
        {
            MonoUpdater.Instance.DelToUpdate(OnUpdate);
        }
        else
        {
            Debug.Log("MonoUpdater不存在！！，請找Client人員！！", Debug.PrintLevel.all);
        }
    }
}
