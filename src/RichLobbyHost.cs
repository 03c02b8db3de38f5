/*
 * Runs the lobby's entry sequence as a queue of pending tasks held in
 * WorkOrderCtrl.m_LoadingOrder. CheckWork takes the front name, ChangeState records the matching
 * LobbyState, and CheckState starts that task's action. Most actions finish later: the handlers
 * subscribed in OnEnable call CheckWork again when their popup or reply is done. Tasks therefore
 * run one at a time in queue order until the queue is empty and the state becomes IDLE. While a
 * popup is still on screen, InvokeRepeating polling waits for PopUpMessageCtrl to report none
 * before going on.
 */
using UnityEngine;
using Ark;
using GroupCompetition;

public class RichLobbyHost : MonoBehaviour
{
    /// <summary>
    /// CheckState gives each value an action except INIT_LOBBY, which does nothing, and IDLE, which
    /// only logs.
    /// </summary>
    public enum LobbyState
    {
        INIT_LOBBY,
        CHECK_WORK,
        WEB_VIEW,
        SUPER_DEAL,
        DAILY_BONUS,
        REWARD,
        WEB_OBTAIN,
        STORAGE_RECEIPT,
        TIGERSHARK_LV_UP,
        PASS_CARD,
        TREASURE_BOWL,
        IDLE,
    };

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so MonoRef is null whenever no lobby is alive and
    /// callers have to check it.
    /// </summary>
    private static RichLobbyHost s_monoRef = null;
    private LobbyState m_State = LobbyState.IDLE;
    public GameObject m_LoadingCircle;
    public MachineIconMenuManager m_MachineIconMenuManager;
    private bool m_bDebugPanel = false;
    public AudioCtrlManager m_AudioCtrlManager;
    public static RichLobbyHost MonoRef
    {
        get { return s_monoRef; }
    }
    /// <summary>
    /// Captured from the WorkOrderCtrl singleton when the component is constructed. Its
    /// m_LoadingOrder is the task queue that CheckWork consumes from the front.
    /// </summary>
    private WorkOrderCtrl m_WorkOrderCtrl = WorkOrderCtrl.Instance;
    public UITexture m_BGTexture;
    /// <summary>
    /// Holds the latest raw reply text stored by the Facebook and Twitter callbacks below.
    /// </summary>
    public string m_sThirdPartyLog = string.Empty;

    public RichLobbyHost()
    {
    }

    private void FacebookDelegateFunc(Facebook.Unity.IResult result)
    {
        // Passes the raw Facebook result through a JSON object and keeps the serialized text.
        JSON js = new JSON();
        js.serialized = result.RawResult;
        m_sThirdPartyLog = js.serialized;
    }

    private void TwitterPostCallback(bool success)
    {
        Debug.LogError("TwitterPostCallback:" + success);
    }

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
            // Only a successful request overwrites the stored reply; a failure is logged and
            // leaves it as it was.
            m_sThirdPartyLog = resultString;
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Twitter parse twitter twitter fail: " + ex);
        }

    }

    void Awake()
    {
        // Published before anything else, so code reached during initialization can already find
        // the lobby through MonoRef.
        s_monoRef = this;

        InitLobbyHost();

        try
        {

            // The background is optional. Any exception from the bundle lookup is only logged, so
            // Awake still finishes.
            if (null != m_BGTexture)
            {
                Texture n_Texture = BundleCtrl.Instance.GetResObject("HRC_BG_Texture") as Texture;
                m_BGTexture.mainTexture = n_Texture;
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex.ToString());
        }
    }
    // Use this for initialization
    void Start()
    {
        InitTopBar();

        CreatMachine();

        // Starts the task queue. The first task's action begins right here, before the rest of
        // Start runs, and later tasks follow through callbacks.
        ChangeState(LobbyState.CHECK_WORK);

        //mono script 初始化
        CommSound.Instance.setup();

        // Music starts after a 0.1 s delay instead of directly in Start.
        Invoke("startBGM", 0.1f);

        FaceBookInviteRewardsCtrl.Instance.SeneGetFackBookAlreadyInvitorName();
        FaceBookInviteRewardsCtrl.Instance.SendGetFBFriend();
        // 玩家进入大厅LOG
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.ENTER_HR_LOBBY, "", "", false);
        LogCtrl.Instance.SendEnterRichLobbyEventToParner();

        // JackpotNumberCount
        JackpotNumberCount.MonoRef.SetRepeatGetJackPotInfo();

        // 清掉tigersharklevelup和tigersharktoplevel特效的预制件
        EfficacyControler.UnloadUnesedAsset();

        // 确认生日奖励
        if (LuckyDayCtrl.Instance != null)
        {
            LuckyDayCtrl.Instance.CheckBirthStatus();
        }

        //输入输出监管,且保证只开一次
        MonitorSys.MonoRef.StartRecord();
        // A machine requested to open automatically is started once and then cleared, so the next
        // lobby entry does not open it again.
        if (AnnouncementMessageCtrl.Instance.m_HRCAutoOpenMachine != null)
        {
            AnnouncementMessageCtrl.Instance.StartMachine(AnnouncementMessageCtrl.Instance.m_HRCAutoOpenMachine.sHRCMachineName);
            AnnouncementMessageCtrl.Instance.m_HRCAutoOpenMachine = null;
        }
        if (null != LGResultHandler.s_monoRef)
        {
            LGResultHandler.s_monoRef.SetToShowResult();
        }
        // The lobby runs in landscape, so a portrait screen is switched over.
        if (ScreenCtrl.Instance.ScreenViewOrientation == ScreenOrientation.Portrait)
        {
            ScreenCtrl.Instance.ScreenLandscape(true);
        }
    }

    void OnEnable()
    {
        // OnDisable removes the handlers added here. These handlers are how finished popups and
        // server replies hand control back to the task queue.
        BuyCtrl.s_WebReceiveCallback += this.DoWebObtainCallback;

        GetProductMessage.s_GetWebProductFinishCallback += this.GetWebProductFinish;

        RewardMessageCtrl.Instance.OnAwardInfo += RewardSwitch;
        NewsMessage.OnGetSignPrompt += MailClose;
        LittleMarioGameWindowV2.OnGetLittleMarioBGMStart += ElseBGMStartOnWindow;

        BuyCtrl.s_StorageReceiveCallback += this.DoStorageCallback;
        GetProductMessage.s_GetStorageProductFinishCallback += this.GetStorageProductFinish;

        VipUpgradeMessageWindow.s_VIPUpFinishCallback += this.VIPUpFinish;

        PassCardCtrl.Instance.OnLobbyCheckPassCardProcess += PassCardClose;

        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.GO_BACK_TO_HIGH_SCORE_ROOM_LOBBY, "", "", false);


        // Which daily-bonus pair to listen to depends on the active daily-bonus version. OnDisable
        // picks its pair with the same flag.
        if(ArgsCtrl.Instance.m_isDailyBounsVer2)
        {
            DailyBonusVer2Ctrl.Instance.OnGetDailySicboInitData += DailyBonusVer2Switch;
            DailyBonusVer2MessageWindow.OnCloseLobbyBGM += ElseBGMStartOnWindow;
        }
        else
        {
            DailyBonusCtrl.Instance.OnGetSignPrompt += DailyBonusSwitch;
            DailyBonusMessageWindow.OnGetDailyBonusBGMStart += ElseBGMStartOnWindow;
        }

        //GROUP COMPETITION
        EventSystem_GroupCompetitionMainPage.OnCloseLobbyBGM += ElseBGMStartOnWindow;
    }

    void OnDisable()
    {
        BuyCtrl.s_WebReceiveCallback -= this.DoWebObtainCallback;

        GetProductMessage.s_GetWebProductFinishCallback -= this.GetWebProductFinish;

        RewardMessageCtrl.Instance.OnAwardInfo -= RewardSwitch;
        NewsMessage.OnGetSignPrompt -= MailClose;
        LittleMarioGameWindowV2.OnGetLittleMarioBGMStart -= ElseBGMStartOnWindow;

        BuyCtrl.s_StorageReceiveCallback -= this.DoStorageCallback;
        GetProductMessage.s_GetStorageProductFinishCallback -= this.GetStorageProductFinish;

        VipUpgradeMessageWindow.s_VIPUpFinishCallback -= this.VIPUpFinish;

        PassCardCtrl.Instance.OnLobbyCheckPassCardProcess -= PassCardClose;


        // Uses the same flag as OnEnable, so the pair removed matches the pair added only while
        // the flag has not changed in between.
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

        //GROUP COMPETITION
        EventSystem_GroupCompetitionMainPage.OnCloseLobbyBGM -= ElseBGMStartOnWindow;
    }

    void OnApplicationPause(bool bPause)
    {
        // Acts only on resume, when bPause is false.
        if (bPause == false)
        {
            // 经由deeplink转跳回游戏，检测是否需要兑换礼品卡
            if (!string.IsNullOrEmpty(DeviceInfo.GetQCode()) || !string.IsNullOrEmpty(ArgsCtrl.Instance.m_strDeepLinkGiftCode) || ((DeviceInfo.GetPushData() != null) && (DeviceInfo.GetPushData().Length > 0)))
            {
                // If a QR code, deep-link gift code or push payload is waiting, REWARD is appended
                // once, never twice, and the queue is kicked. CheckWork takes the front task,
                // which need not be REWARD. Example: with [PASS_CARD] queued, resume makes the
                // queue [PASS_CARD, REWARD] and runs PASS_CARD now.
                if (m_WorkOrderCtrl.m_LoadingOrder.Contains(WorkOrderCtrl.WorkName.REWARD) == false)
                {
                    m_WorkOrderCtrl.m_LoadingOrder.Add(WorkOrderCtrl.WorkName.REWARD);
                    CheckWork();
                }
            }
        }


    }

    void OnDestroy()
    {
        s_monoRef = null;
    }

    public LobbyState GetLobbyState()
    {
        return m_State;
    }

    public void SetLoadingCircle(bool bIsLoading)
    {
        m_LoadingCircle.SetActive(bIsLoading);
    }

    private void InitLobbyHost()
    {

        DragonCtrl.State = DragonCtrl.DragonState.RICH_LOBBY;
    }

    // 換狀態
    private void ChangeState(LobbyState _State)
    {
        // The state is recorded first because CheckState acts on m_State. Several cases call
        // ChangeState again, so one call can chain through several states.
        m_State = _State;

        CheckState();
    }

    private void CheckState()
    {
        // Each case either starts an asynchronous step and waits for a handler to call CheckWork,
        // or goes straight back to CHECK_WORK. WEB_VIEW and SUPER_DEAL always go straight back, so
        // a run of them is drained on the call stack within a single call.
        switch (m_State)
        {
            case LobbyState.INIT_LOBBY:
                break;
            case LobbyState.IDLE:
                Debug.Log("Lobby Idle");
                break;
            case LobbyState.CHECK_WORK:
                CheckWork();
                break;
            case LobbyState.WEB_VIEW:
                ChangeState(LobbyState.CHECK_WORK);
                break;
            case LobbyState.DAILY_BONUS:
                if (ArgsCtrl.Instance.m_isDailyBounsVer2)
                {
                    DoDailyBonusVer2();
                }
                else
                {
                    DoDailyBonus();
                }
                break;
            case LobbyState.SUPER_DEAL:
                // Marks the super deal as shown and moves on at once; nothing is displayed here.
                WorkOrderCtrl.Instance.m_isShowSuperDealBefore = true;
                ChangeState(LobbyState.CHECK_WORK);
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
            case LobbyState.TIGERSHARK_LV_UP:
                // Sends the level-up command and does not advance the queue itself. LvUpMessageFin
                // returns the lobby to CHECK_WORK.
                LevelUpCtrl.Instance.SendTigerSharkLevelUpCmd();
                break;
            case LobbyState.PASS_CARD:
                DoPassCard();
                break;
            case LobbyState.TREASURE_BOWL:
                // The first time, it requests with true and waits without advancing. After that,
                // it requests and continues with the queue at once.
                if (!WorkOrderCtrl.Instance.m_isShowTreasureBowlBefore)
                {
                    TreasureBowlCtrl.Instance.SendGetTreasureBowl(true);
                }
                else
                {
                    TreasureBowlCtrl.Instance.SendGetTreasureBowl();
                    ChangeState(LobbyState.CHECK_WORK);
                }
                break;
        }
    }

    /// <summary>
    /// Public entry that lets other code advance the queue.
    /// </summary>
    public void RemoteCheckWork()
    {
        CheckWork();
    }

    private void CheckWork()
    {
        // Removes the front task before running it, so an action that calls CheckWork again cannot
        // pick the same task twice. A null queue and an empty queue both end in IDLE. Example:
        // [DAILY_BONUS, REWARD] runs DAILY_BONUS and leaves [REWARD]. The daily-bonus handler
        // later calls CheckWork, which runs REWARD. The next call finds the queue empty and sets
        // IDLE.
        if (m_WorkOrderCtrl.m_LoadingOrder != null)
        {
            if (m_WorkOrderCtrl.m_LoadingOrder.Count > 0)
            {
                WorkOrderCtrl.WorkName _WorkName = m_WorkOrderCtrl.m_LoadingOrder[0];
                m_WorkOrderCtrl.m_LoadingOrder.RemoveRange(0, 1);
                // Names with no case here are removed without running
                // and leave the lobby in its previous state.
                switch (_WorkName)
                {
                    case WorkOrderCtrl.WorkName.REWARD:
                        ChangeState(LobbyState.REWARD);
                        break;
                    case WorkOrderCtrl.WorkName.DAILY_BONUS:
                        ChangeState(LobbyState.DAILY_BONUS);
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
                    case WorkOrderCtrl.WorkName.STORAGE_RECEIPT:
                        ChangeState(LobbyState.STORAGE_RECEIPT);
                        break;
                    case WorkOrderCtrl.WorkName.TIGERSHARK_LV_UP:
                        ChangeState(LobbyState.TIGERSHARK_LV_UP);
                        break;
                    case WorkOrderCtrl.WorkName.PASS_CARD:
                        ChangeState(LobbyState.PASS_CARD);
                        break;
                    case WorkOrderCtrl.WorkName.TREASURE_BOWL:
                        ChangeState(LobbyState.TREASURE_BOWL);
                        break;
                }
            }
            else
            {
                ChangeState(LobbyState.IDLE);
            }
        }
        else
        {
            ChangeState(LobbyState.IDLE);
        }
    }

    void StartToWaitForPopUpMessageAllClose()
    {
        // Polls every 0.1 s, starting after 0.1 s.
        InvokeRepeating("WaitForPopUpMessageAllClose", 0.1f, 0.1f);
    }

    void WaitForPopUpMessageAllClose()
    {
        if (PopUpMessageCtrl.IsNowShowMessage() == false)
        {
            CancelInvoke("WaitForPopUpMessageAllClose");
            // Re-runs the action of whatever state is current once the popups are gone. When
            // started from DoDailyBonus or DoDailyBonusVer2, this lands back in the daily-bonus
            // step.
            CheckState();
        }
    }

    private void InitTopBar()
    {

        TopBarMainRoot.Instance.ChangeTopBarType();


        // Fills the top bar with the player's coins, level and experience from UserData as they
        // stand at lobby entry.
        UserData user = UserData.Instance;
        TopBarManager.MonoRef.UpdateCoin(user.m_dCoinNum, false);
        TopBarManager.MonoRef.SetLevel(user.m_iLv);
        TopBarManager.MonoRef.UpdateExp(user.m_dExpMin, user.m_dExpMin, user.m_dExpNum, user.m_dExpMax);

    }

    void startBGM()
    {
        // Scheduled once by Invoke in Start; the cancel only clears any pending call of the same
        // name.
        CancelInvoke("startBGM");
        m_AudioCtrlManager.PlayMusic("bgm", true, true);
    }

    void PopUpWindowFinish()
    {
        // Resumes the queue once no popup is showing. The purchase and VIP chains call this when
        // they have nothing more to show.
        InvokeRepeating("CheckWorkWhenNoPopUpFront", 0.1f, 0.1f);
    }

    void CheckWorkWhenNoPopUpFront()
    {
        if (!PopUpMessageCtrl.IsNowShowMessage())
        {
            CheckWork();
            CancelInvoke("CheckWorkWhenNoPopUpFront");
        }
    }

    void CreatMachine()
    {
        // Replaces whatever the inspector assigned with the MachineIconMenuManager singleton
        // before building the icons.
        m_MachineIconMenuManager = MachineIconMenuManager.MonoRef;
        m_MachineIconMenuManager.CreatMachineIcon();
    }
    // 網頁礼物
    void DoWebObtain()
    {
        BuyCtrl.Instance.DoWebObtain(BuyCtrl.Instance.m_sPayType);
    }

    void DoWebObtainCallback(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
    {
        // A failed reply is logged and returns without showing anything or advancing the queue.
        if (status != Ark.ArkClient.ResultStatus.OK)
        {
            Debug.LogError("TestCallback: arkType=" + sArkType + " arkStatus=" + status + " error=" + www.error);
            return;
        }

        if (cmdData == null)
        {
            Debug.Log("DoWebObtainCallback data = null", Debug.PrintLevel.all);
        }
        // Starts the web-product chain: each shown popup, when finished, leads to
        // GetWebProductFinish for the next one. With two products, this call shows the first (one
        // left). The first finish shows the second (none left). The second finish finds none and
        // calls PopUpWindowFinish.
        bool bDoShowWebProdcut = ShowWebProdcut();
        if (bDoShowWebProdcut == false)
        {
            Debug.Log("BuyCtrl.Instance.WebProductDataList no Data", Debug.PrintLevel.all);
            PopUpWindowFinish();
        }
    }

    bool ShowWebProdcut()
    {
        // Shows and removes only the front product, and returns whether one was shown.
        if (null != BuyCtrl.Instance.WebProductDataList && BuyCtrl.Instance.WebProductDataList.Count > 0)
        {
            GetProductData tmp_WebData = BuyCtrl.Instance.WebProductDataList[0];
            PopUpMessageCtrl.ShowGetProductMessage(PopUpMessageCtrl.ToolPanelType.GET_PRODUCT_MESSAGE, tmp_WebData, null);
            BuyCtrl.Instance.WebProductDataList.RemoveAt(0);
            return true;
        }
        return false;
    }

    private void GetWebProductFinish(bool bIsVIPUp)
    {
        // When a VIP upgrade window opens instead, VIPUpFinish continues the chain once
        // VipUpgradeMessageWindow raises s_VIPUpFinishCallback on closing.
        if (bIsVIPUp == true)
        {
            // VIP升等要先讓動畫撥完，獎勵才跳
            return;
        }

        bool bDoShowWebProdcut = ShowWebProdcut();
        if (bDoShowWebProdcut == false)
        {
            Debug.Log("BuyCtrl.Instance.WebProductDataList no Data", Debug.PrintLevel.all);
            PopUpWindowFinish();
        }
    }

    private void VIPUpFinish(int iType)
    {
        bool bDoNext = false;
        // The upgrade window reports which flow it interrupted. WEBOBTAIN and STORAGE resume their
        // product chains. REWARD shows the reward, and since bDoNext stays false, it also
        // schedules the queue to resume after popups close. Any other type goes straight to that
        // resume.
        switch ((VipUpgradeMessageWindow.TYPE)iType)
        {
            case VipUpgradeMessageWindow.TYPE.WEBOBTAIN:
                bDoNext = ShowWebProdcut();
                break;
            case VipUpgradeMessageWindow.TYPE.STORAGE:
                bDoNext = ShowStorageProdcut();
                break;
            case VipUpgradeMessageWindow.TYPE.REWARD:
                RewardMessageCtrl.Instance.ShowReward();
                break;
            default:
                break;
        }
        if (bDoNext == false)
        {
            Debug.Log("BuyCtrl.Instance.WebProductDataList no Data", Debug.PrintLevel.all);
            PopUpWindowFinish();
        }

        // Refreshes the bottom bar's VIP display when the bar exists.
        if (DownBarManager.MonoRef != null)
        {
            DownBarManager.MonoRef.CheckVIPDisplay();
        }
    }

    void DoStoragePay()
    {
        // When the receipt handler reports true, this returns without showing anything or
        // advancing the queue. Otherwise, pending stored products are shown one by one, or the
        // queue resumes.
        bool bIsDone = BuyCtrl.Instance.HandleStorageAndUnfinishReceipt();
        if (bIsDone == false)
        {
            if (BuyCtrl.Instance.StorageProductDataList != null && BuyCtrl.Instance.StorageProductDataList.Count > 0)
            {
                ShowStorageProdcut();
            }
            else
            {
                PopUpWindowFinish();
            }
        }

    }

    void DoStorageCallback(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
    {
        // Unlike the web callback, this reads neither status nor payload and always tries the next
        // stored product.
        bool bDoShowWebProdcut = ShowStorageProdcut();
        if (bDoShowWebProdcut == false)
        {
            Debug.Log("BuyCtrl.Instance.StorageProductDataList no Data", Debug.PrintLevel.all);
            PopUpWindowFinish();
        }
    }

    bool ShowStorageProdcut()
    {
        if (null != BuyCtrl.Instance.StorageProductDataList && BuyCtrl.Instance.StorageProductDataList.Count > 0)
        {
            GetProductData tmp_StorageData = BuyCtrl.Instance.StorageProductDataList[0];
            // Stored products are granted through PurchaseManager.PurchaseSuccess rather than
            // shown with the get-product popup.
            PurchaseManager.PurchaseSuccess(tmp_StorageData,null);
            BuyCtrl.Instance.StorageProductDataList.RemoveAt(0);
            return true;
        }
        return false;
    }

    private void GetStorageProductFinish(bool bIsVIPUp)
    {
        if (bIsVIPUp == true)
        {
            // VIP升等要先讓動畫撥完，獎勵才跳
            return;
        }

        bool bDoShowWebProdcut = ShowStorageProdcut();
        if (bDoShowWebProdcut == false)
        {
            Debug.Log("BuyCtrl.Instance.StorageProductDataList no Data", Debug.PrintLevel.all);
            PopUpWindowFinish();
        }
    }


    void DoPassCard()
    {
        // The queue advances when PassCardCtrl raises OnLobbyCheckPassCardProcess, which
        // PassCardClose handles.
        PassCardCtrl.Instance.SendGetPassCardDataCmd();
    }

    void PassCardClose()
    {
        CheckWork();
    }


    void DoAward()
    {
        // Asks for promo info; RewardSwitch gets the outcome through OnAwardInfo.
        RewardMessageCtrl.Instance.SeneGetPromoInfo();
    }
    public void RewardSwitch(bool _isOn)
    {
        // false means there is nothing to show, so the queue moves on. true shows the reward, and
        // the queue waits for a later callback.
        if (!_isOn)
        {
            CheckWork();
        }
            
        else
        {
            Debug.LogError(" RewardSwitch On");
            RewardMessageCtrl.Instance.ShowReward();
        }
            
    }

    void DoDailyBonusVer2()
    {
        // The request waits until no popup is showing; while one is, polling re-runs CheckState,
        // which lands back here. The shown flag is set as the request goes out, not when it
        // succeeds.
        if (!(PopUpMessageCtrl.IsNowShowMessage()))
        {
            WorkOrderCtrl.Instance.m_isShowDailyBonusBefore = true;
            DailyBonusVer2Ctrl.Instance.SendDailySicboInitDataCmd();
        }
        else
        {
            StartToWaitForPopUpMessageAllClose();
        }
    }
    public void DailyBonusVer2Switch(bool _isOn)
    {
        // Only the closing signal advances the queue; true needs no action here.
        if (!_isOn)
        {
            CheckWork();
        }
    }

    void DoDailyBonus()
    {
        if (!(PopUpMessageCtrl.IsNowShowMessage()))
        {
            WorkOrderCtrl.Instance.m_isShowDailyBonusBefore = true;
            DailyBonusCtrl.Instance.SeneGetSignPrompt();
        }
        else
        {
            StartToWaitForPopUpMessageAllClose();
        }
    }
    public void DailyBonusSwitch(bool _isOn)
    {
        if (!_isOn)
        {
            CheckWork();
        }
        else
        {
            // true requests the sign-in bonus itself; false moves the queue on.
            DailyBonusCtrl.Instance.SeneGetSignBonus();
        }
    }

    public void MailClose()
    {
        // Closing the mail also advances the queue.
        CheckWork();
    }


    // 手機的返回鍵
    public void GotoLobby()
    {
        LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.Lobby, false);
    }

    public void LvUpMessageFin()
    {
        // Resumes the queue after a level-up message, the step TIGERSHARK_LV_UP leaves waiting.
        ChangeState(LobbyState.CHECK_WORK);
    }

    public void ElseBGMStartOnWindow(bool _isOn)
    {
        // The second PlayMusic argument is the inverse of the window flag: false while such a
        // window opens, true once it closes.
        m_AudioCtrlManager.PlayMusic("bgm", !_isOn, true);
    }
}
