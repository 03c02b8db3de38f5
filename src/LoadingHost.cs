using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Ark;
using Arena;
using ResultStatus = Ark.ArkClient.ResultStatus;

/// <summary>
/// Exists only while the loading scene is up: FixedUpdate does nothing unless the manager's current
/// state is Loading, and OnDestroy clears s_bIsLoadingScene and unloads the bundles it kept.
/// </summary>
public class LoadingHost : MonoBehaviour
{
    /// <summary>
    /// These field initializers run when the component is constructed, so each field holds
    /// whichever singleton instance exists at that moment.
    /// </summary>
    private LoadSceneManager m_LSM = LoadSceneManager.Instance;
    private NetCnct m_NetCnct = NetCnct.Instance;
    private UserData m_userData = UserData.Instance;
    private MachineCtrl m_MachineCtrl = MachineCtrl.Instance;
    /// <summary>
    /// Reset only in the Lobby branch of StartInit; the fish hunter lobby branch of FixedUpdate
    /// compares it against a server-given delay before entering.
    /// </summary>
    private Timer m_UpdateTimer = new Timer();

    [SerializeField]
    private Transform m_CameraRoot;
    /// <summary>
    /// Lets FixedUpdate run the language-setting check exactly once, on the first tick after
    /// StartInit.
    /// </summary>
    private bool m_bUpdateBegin = true;
    /// <summary>
    /// Stays null until the SwitchScreen coroutine picks the landscape or portrait page; until then
    /// the m_fLoadRate setter returns at once, and the getter reads 0.
    /// </summary>
    private LoadingPage m_TempLoadingPageRoot;
    public LoadingPage LoadingPageRoot;
    public LoadingPage LoadingPortraitPageRoot;
    public SetArphicFontMono m_LoadingArphicCompactFont;
    public BundleDownloader m_BundleDownloader;
    /// <summary>
    /// Progress value backed by the chosen page's bars, with no field of its own: the getter reads
    /// the main bar fill, and the setter redraws both bars, the label and any PK or arena overlay.
    /// </summary>
    private float m_fLoadRate
    {
        // With no page chosen yet, or with no main bar, reports 0, so code that adds to it (as the
        // fish hunter branch does) starts from 0.
        get
        {
            if (m_TempLoadingPageRoot != null && m_TempLoadingPageRoot.m_LoadingbarSP != null)
            {
                return m_TempLoadingPageRoot.m_LoadingbarSP.fillAmount;
            }
            return 0f;
        }
        // Values above 1 are capped at 1 but nothing sets a lower bound; when bundles are
        // downloading the bars follow the downloader's total progress rather than the value passed
        // in.
        set
        {
            if (m_TempLoadingPageRoot == null)
            {
                return;
            }
            if (value > 1f)
            {
                value = 1f;
            }
            // fMainRate is the value that the percentage label prints, and in split mode it is
            // replaced by the fraction of the current segment.
            float fMainRate = value;

            // Stays empty unless a file counter is shown, so the label is then just the loading
            // text and the percentage.
            string strCountingInfo = string.Empty;
            // Set by StartInit when TriggerCommonAstDownload reports files to fetch; from then on
            // the main bar shows total download progress and the sub bar shows finer progress.
            if (m_bNeedToDownloadBundle)
            {
                // The sub bar first takes the passed value; the split branch below overwrites it
                // with the segment fraction.
                m_TempLoadingPageRoot.m_SubLoadingbarSP.fillAmount = fMainRate;
                // Split mode cuts total progress into segments: 10 files with m_fViewDownloadSplit
                // 0.5 gives CeilToInt(10 / 0.5) = 20 segments shown as "(n / 20)".
                if (m_iNeedToDownloadFilesCount > 0 && ArgsCtrl.Instance.m_fViewDownloadSplit > 0f)
                {
                    int iTotalFileCount = Mathf.CeilToInt(m_iNeedToDownloadFilesCount / ArgsCtrl.Instance.m_fViewDownloadSplit);
                    // The downloader's overall progress, expected in 0..1, is spread across the
                    // segment count.
                    float fLoadingPrgs = m_BundleDownloader.GetTotalPrgs();
                    // Traced: progress 0.37 with 20 segments gives 7.4, so iCropX is 7 and the sub
                    // bar gets about 0.4.
                    float fDecimalX = fLoadingPrgs * iTotalFileCount;
                    int iCropX = Mathf.FloorToInt(fDecimalX);
                    fMainRate = fDecimalX - iCropX;
                    // The counter is shown 1-based, so 7.4 displays "(8 / 20)" as the segment in
                    // progress.
                    iCropX++;
                    // At progress 1.0 the sum is exactly 20, the fraction is 0 and iCropX becomes
                    // 21; it is held to "(20 / 20)" with a full sub bar.
                    if (iCropX > iTotalFileCount)
                    {
                        fMainRate = 1f;
                        iCropX = iTotalFileCount;
                    }
                    m_TempLoadingPageRoot.m_SubLoadingbarSP.fillAmount = fMainRate;
                    // The main bar always shows total progress here, whatever the setter was
                    // given.
                    m_TempLoadingPageRoot.m_LoadingbarSP.fillAmount = m_BundleDownloader.GetTotalPrgs();
                    // Leading spaces keep the counter apart from the percentage in the label text.
                    strCountingInfo = 
                        "  (" +
                        iCropX.ToString() + " / " + iTotalFileCount.ToString() + ")";
                }
                else if (m_iNeedToDownloadFilesCount > 0)
                {
                    // Without a split, the counter is the finished-file count out of the total,
                    // such as "(3 / 5)", taken from the fields that AstLoadingHandler updates.
                    m_TempLoadingPageRoot.m_LoadingbarSP.fillAmount = m_BundleDownloader.GetTotalPrgs();
                    strCountingInfo = (m_iNeedToDownloadFilesCount == 0)
                        ? string.Empty
                        : "  (" +
                        m_iFinishProcessFilesCount.ToString() + " / " + m_iNeedToDownloadFilesCount.ToString()
                        + ")";
                }
                else
                {
                    // No file count is known, so the label keeps the passed value as its
                    // percentage while the bar shows downloader progress.
                    m_TempLoadingPageRoot.m_LoadingbarSP.fillAmount = m_BundleDownloader.GetTotalPrgs();
                }
            }
            else
            {
                // Outside downloads the value drives the main bar directly and the sub bar is kept
                // empty.
                m_TempLoadingPageRoot.m_LoadingbarSP.fillAmount = fMainRate;
                m_TempLoadingPageRoot.m_SubLoadingbarSP.fillAmount = 0f;
            }
            // The percentage uses two decimals, so 0.6 prints as "60.00%" followed by any file
            // counter.
            MultLang.SetLabel(
                m_TempLoadingPageRoot.m_LoadingLabel, MultLang.GetText(MultLangSet.Comm, Txt.LOADING)
                + (fMainRate * 100).ToString("0.00") + "%" + strCountingInfo);

            // m_LoadingGO is the PK or arena overlay created during StartInit; SetProgressBar and
            // SetLoadingLabel touch it only in those two machine states.
            if (m_LoadingGO != null)
            {
                SetProgressBar(fMainRate);
                SetLoadingLabel(MultLang.GetText(MultLangSet.Comm, Txt.LOADING)
                    + (fMainRate * 100).ToString("0.00") + "%");
            }
        }
    }
    private int m_iResendTiems = 0;
    private const int c_iResendTiemsMax = 2;

    /// <summary>
    /// Total files to download, copied from the downloader in StartInit; it is the upper bound for
    /// m_iFinishProcessFilesCount.
    /// </summary>
    private int m_iNeedToDownloadFilesCount = 0;
    /// <summary>
    /// Starts at 1 when downloads begin and grows on each End_DownloadFile event, capped at the
    /// total.
    /// </summary>
    private int m_iFinishProcessFilesCount = 0;

    /// <summary>
    /// Static, so it survives scene changes: set when LoadBundleData starts, cleared when that
    /// coroutine must run again (a parse failure or an MD5 mismatch), and reset by StartInit on the
    /// first lobby entry after login.
    /// </summary>
    private static bool s_bIsLoadBundleDataStart = false;
    /// <summary>
    /// Set only at the end of LoadBundleData; IsBundleDone needs it together with
    /// BundleCtrl.LoadDone.
    /// </summary>
    private static bool s_bIsLoadBundleDataDone = false;
    private bool m_bNeedToDownloadBundle = false;
    /// <summary>
    /// Makes sure ChangeBundleToTargetScene runs once per host, whether from StartInit, FixedUpdate
    /// or the end of LoadBundleData.
    /// </summary>
    private bool m_bSwitchLoadBundle = false;

    /// <summary>
    /// Public and static: true from Awake until OnDestroy, so other code can tell that a loading
    /// scene is up.
    /// </summary>
    public static bool s_bIsLoadingScene = false;
    /// <summary>
    /// Set before each LoadScene call and then overwritten with its result, so a LoadScene that
    /// returns false lets the next tick try again.
    /// </summary>
    private bool m_bDoChangeScene = false;

    /// <summary>
    /// Set by the main lobby and rich lobby callbacks; both lobby branches of FixedUpdate wait for
    /// it.
    /// </summary>
    private bool m_bReceivedEnterLobby = false;
    /// <summary>
    /// Whether the current machine's asset is already on the device; read in StartInit and
    /// refreshed by AstLoadingHandler at the end of a download or unzip.
    /// </summary>
    private bool m_bAstMachineDone = false;
    /// <summary>
    /// Set by whichever start-game path finished: the plain callback, the GameEx action or the
    /// generic host callback.
    /// </summary>
    private bool m_bReceivedEnterMachine = false;
    private bool m_bReceivedEnterBonusMachine = false;
    /// <summary>
    /// Set by StartGameCallback when any start-game argument set reports a bonus; FixedUpdate then
    /// retargets to Machine_Bonus instead of loading the machine.
    /// </summary>
    private bool m_bIsBonus = false;
    private Coroutine m_SendWaitSecsCoroutine;

    /// <summary>
    /// Filled through BuyCtrl.s_TacoSaleInfoCallback; the plain machine path cannot load until it
    /// is true.
    /// </summary>
    private bool m_bIsTacoSale = false;

    /// <summary>
    /// Overlay created for PK or arena loading and parented next to the loading page.
    /// </summary>
    private GameObject m_LoadingGO;

    /// <summary>
    /// Set by PKProccess when the round must be joined first; FixedUpdate sends the join request
    /// once the machine asset is done.
    /// </summary>
    private bool m_bPKNeedJoinRound = false;

    private int m_iAstDownloadIndex = 0;

    void Awake()
    {
        // Clears IEnumeraterQueue.Instance before any loading work begins.
        IEnumeraterQueue.Instance.Clean();

        // In portrait the page is switched at once for the app orientation; in landscape the
        // landscape page is shown and the portrait page is left unchanged. SwitchScreen chooses
        // again later in StartInit.
        if (ScreenCtrl.Instance.IsScreenPortrait)
        {
            SwitchLoadingPage(ScreenCtrl.Instance.AppOrientation);            

        }
        else
        {
            LoadingPageRoot.gameObject.SetActive(true);
        }

        // Caps the frame rate at 30 while the loading screen is up.
        Application.targetFrameRate = 30;

        s_bIsLoadingScene = true;

        // The HUD is paused here and restarted by StartInit through StartHUDUpdate.
        HUDManager.Instance.PauseHUD(true);

        // No page has been chosen yet, so the setter returns straight away and this write changes
        // nothing on screen.
        m_fLoadRate = 0f;

        ArenaCtrl.s_monoRef.CleanData();
    }

    /// <summary>
    /// Makes sure StartInit runs only on the first tick that gets past the guide and download
    /// gates.
    /// </summary>
    private bool m_bIsStartInit = false;

    private int m_iFirstEnterLobbyWaitFontCount = 0;
    private const int c_iFirstEnterLobbyWaitFontMax = 600;

    /// <summary>
    /// Set by ConfirmToDownload, or straight away when there is nothing to download; FixedUpdate
    /// waits for it only when ArgsCtrl asks for confirmation.
    /// </summary>
    private bool m_isConfirmToDownload = false;
    /// <summary>
    /// Makes sure the size check and the confirmation popup happen only once.
    /// </summary>
    private bool m_isCheckDownload = false;
    /// <summary>
    /// Holds the confirmation popup when one was shown.
    /// </summary>
    private GameObject m_ConfirmMessageWindow;

    /// <summary>
    /// Shows the page that matches the orientation and sets every UIRoot to fit a 640-unit side:
    /// height in landscape, width in portrait. Any orientation that is neither landscape nor
    /// portrait falls back to the landscape layout.
    /// </summary>
    private void SwitchLoadingPage(ScreenOrientation _Orientation)
    {
        // Searches every UIRoot in the loaded scenes, including those that persist across scene
        // loads.
        UIRoot[] lstUIRoot = GameObject.FindObjectsOfType<UIRoot>();
        if (_Orientation == ScreenOrientation.LandscapeLeft ||
            _Orientation == ScreenOrientation.LandscapeLeft ||
            _Orientation == ScreenOrientation.LandscapeRight)
        {
            LoadingPageRoot.gameObject.SetActive(true);
            LoadingPortraitPageRoot.gameObject.SetActive(false);
            if (lstUIRoot != null)
            {
                for (int i = 0; i < lstUIRoot.Length; i++)
                {
                    lstUIRoot[i].manualHeight = 640;
                    lstUIRoot[i].fitWidth = false;
                    lstUIRoot[i].fitHeight = true;
                    lstUIRoot[i].enabled = true;
                }
            }
        }
        else if (_Orientation == ScreenOrientation.Portrait || _Orientation == ScreenOrientation.PortraitUpsideDown)
        {
            // Portrait uses a fixed 640-unit width and scales the tagged message root to 0.59 so
            // popups fit the narrower layout.
            LoadingPageRoot.gameObject.SetActive(false);
            LoadingPortraitPageRoot.gameObject.SetActive(true);
            if (lstUIRoot != null)
            {
                for (int i = 0; i < lstUIRoot.Length; i++)
                {
                    lstUIRoot[i].manualWidth = 640;
                    lstUIRoot[i].fitWidth = true;
                    lstUIRoot[i].fitHeight = false;
                    lstUIRoot[i].enabled = true;
                }
            }

            // Only the object tagged "MessageRoot" is scaled; if no such object exists the step is
            // skipped.
            GameObject MessageRoot = GameObject.FindGameObjectWithTag("MessageRoot");
            if (MessageRoot != null)
            {
                MessageRoot.transform.localScale = new Vector3(0.590f, 0.590f, 0.590f);
            }
        }
        else
        {
            // Any other orientation value gets the same layout as landscape.
            LoadingPageRoot.gameObject.SetActive(true);
            LoadingPortraitPageRoot.gameObject.SetActive(false);
            if (lstUIRoot != null)
            {
                for (int i = 0; i < lstUIRoot.Length; i++)
                {
                    lstUIRoot[i].manualHeight = 640;
                    lstUIRoot[i].fitWidth = false;
                    lstUIRoot[i].fitHeight = true;
                    lstUIRoot[i].enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// Picks the loading page for the target scene after a short settle: 0.1 s, then the forced
    /// orientation from ScreenCtrl for the target state and machine, then another 0.1 s.
    /// </summary>
    private IEnumerator SwitchScreen()
    {
        yield return new WaitForSeconds(0.1f);
        // CheckScreenForce decides the orientation from the target state and the current machine
        // ID, so this must run after the target is known.
        ScreenOrientation _Orientation = ScreenCtrl.Instance.CheckScreenForce(m_LSM.TagetStatus, DragonCtrl.s_sNowMachineID);
        yield return new WaitForSeconds(0.1f);
        // Only the two portrait values pick the portrait page; every other value picks the
        // landscape page.
        m_TempLoadingPageRoot = (_Orientation == ScreenOrientation.Portrait ||
            _Orientation == ScreenOrientation.PortraitUpsideDown) ? LoadingPortraitPageRoot : LoadingPageRoot;

        SwitchLoadingPage(_Orientation);
    }

    /// <summary>
    /// One-time setup for the target scene: clears popups and bundle caches, sends the server
    /// command the target needs, starts any required common downloads, and picks the wait-overlay
    /// type. FixedUpdate calls it once, and a second time when a start-game reply turns the target
    /// into Machine_Bonus.
    /// </summary>
    private void StartInit()
    {
        // StartCoroutine runs SwitchScreen only up to its first wait, so m_TempLoadingPageRoot is
        // not chosen yet when the rest of this method runs.
        StartCoroutine(SwitchScreen());

        ALLAVEX.GameData.Instance.m_iAutoPlayTImes = 0;

        PopUpMessageCtrl.DestroyAllPopUpMessage();

        // Bundle caches from the previous scene are cleared before the new target's list is built.
        BundleCtrl.Instance.ClearShouldLoadAssetToMemoryData();
        BundleCtrl.Instance.ClearUIAtlas();
        // Lobby: reloads league settings, clears the league game ID, closes and opens the login
        // timing events, and sends ENTER_MAIN_LOBBY, whose callback sets m_bReceivedEnterLobby.
        if (m_LSM.TagetStatus == SceneState.Lobby)
        {
            League.LGCtrl.s_monoRef.GetSetting();

            League.LGCtrl.s_monoRef.SetGameID(string.Empty);

            LogCtrl.Instance.SetEventEnd(EVENT_TIME_LOG_ID.UnityInited_LoginComplete, string.Empty);
            LogCtrl.Instance.SetEventBegin(EVENT_TIME_LOG_ID.LoginComplete_BundleLoaded);

            // Restarts LoginHost's stamper and this host's timer together; FixedUpdate later reads
            // the stamper to record how long the download took.
            LoginHost.s_TimeStamper.Init();
            m_UpdateTimer.Reset();

            BuyCtrl.Instance.StopFHFlashSaleUpdate();
            BuyCtrl.Instance.SendGetVipUpSale();
            EnterMainLobby();
        }
        else if (m_LSM.TagetStatus == SceneState.RichLobby)
        {
            // Rich lobby follows the same pattern but sends ENTER_HRC_LOBBY, and its callback sets
            // the same m_bReceivedEnterLobby flag.
            League.LGCtrl.s_monoRef.GetSetting();

            League.LGCtrl.s_monoRef.SetGameID(string.Empty);

            EnterHRCLobby();

            BuyCtrl.Instance.SendGetVipUpSale();
        }
        else if (m_LSM.TagetStatus == SceneState.Machine)
        {
            // An asset that is already present sets this flag now; otherwise it waits for
            // AstLoadingHandler to report the download or unzip finished.
            m_bAstMachineDone = AstHandler.Instance.GetIsDone(DragonCtrl.s_sNowMachineName);
            // PK and arena machines have their own start commands and overlays; every other
            // machine goes through the module-type switch below.
            if (DragonCtrl.MachineState == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY)
                PKProccess();
            else if (DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY)
                ArenaProccess();
            else
            {
                if (AdBanner.Instance != null)
                {
                    AdBanner.Instance.RequestRewardBasedVideo(AdBanner.UnitKind.Taco);
                }

                // The module type picks the start path: Old sends START_GAME here, GameEx asks
                // MachineHostEx and waits for StartGameExCallBack, and NonSlot creates a generic
                // host that calls back GenericStartGameCallback.
                if (ALLAVEX.GameData.Instance.OnCheckNewMainGameHostEx(DragonCtrl.s_sNowMachineID) == ALLAVEX.GameData.ModuleType.Old)
                {
                    StartGame(DragonCtrl.s_sNowMachineID);
                }
                else if (ALLAVEX.GameData.Instance.OnCheckNewMainGameHostEx(DragonCtrl.s_sNowMachineID) == ALLAVEX.GameData.ModuleType.GameEx)
                {
                    // Assignment rather than +=, so any earlier handler on the action is replaced;
                    // StartGameExCallBack removes itself when called.
                    MachineHostEx.Instance.StartGameExAction = StartGameExCallBack;
                    MachineHostEx.Instance.OnSendStartGameExCmd();
                }
                else if (ALLAVEX.GameData.Instance.OnCheckNewMainGameHostEx(DragonCtrl.s_sNowMachineID) == ALLAVEX.GameData.ModuleType.NonSlot)
                {
                    // A new host GameObject is made for each NonSlot start, and DontDestroyOnLoad
                    // keeps it alive into the machine scene after this loading scene is gone.
                    MachineHostGeneric _MH_GenericHost = new GameObject("MachineHostGeneric").AddComponent<MachineHostGeneric>();
                    DontDestroyOnLoad(_MH_GenericHost.gameObject);
                    _MH_GenericHost.SendStartGame(DragonCtrl.s_sNowMachineID, GenericStartGameCallback);
                }

                League.LGCtrl.s_monoRef.SetGameID(DragonCtrl.s_sNowMachineID);
                League.LGCtrl.s_monoRef.GetTipRankImmediately();

                // The taco sale request goes out here; the machine branch of FixedUpdate does not
                // load until ReceiveTacoSaleInfo has set m_bIsTacoSale to true.
                BuyCtrl.Instance.SendGetTacoSale();
            }
        }
        else if (m_LSM.TagetStatus == SceneState.Machine_Bonus)
        {
            // Bonus target: sends ENTER_BONUS_GAME; FixedUpdate waits only for its reply before
            // loading.
            EnterBonusGame(DragonCtrl.s_sNowMachineID);
        }
        else if (m_LSM.TagetStatus == SceneState.FishHunterLobby)
        {
            // The fish hunter lobby sends no enter command here; its level and room commands are
            // sent from FixedUpdate once downloads are done.
            League.LGCtrl.s_monoRef.SetGameID(string.Empty);
            BuyCtrl.Instance.SendGetFishTacoSale();
            BuyCtrl.Instance.InitFHFlashSale();
        }
        else if (m_LSM.TagetStatus == SceneState.TournamentCenter)
        {
            // The tournament center requests a FreePass video, and the plain machine path a Taco
            // one.
            if (AdBanner.Instance != null)
            {
                AdBanner.Instance.RequestRewardBasedVideo(AdBanner.UnitKind.FreePass);
            }
        }

        // Static machine data is kept only when heading into a machine.
        if (m_LSM.TagetStatus != SceneState.Machine)
        {
            MachineHost.ClearStaticData();
        }
        // Guarded because on the first call the page is not chosen yet, as noted at the coroutine
        // start above.
        if (m_TempLoadingPageRoot != null)
        {
            m_TempLoadingPageRoot.ShowUnzippingLabel(false);
        }

        // A true result means downloads were queued for this list: the counters are seeded so that
        // the label starts at "(1 / N)" before any file finishes.
        bool bIsAllCommonAstDownload = m_BundleDownloader.TriggerCommonAstDownload(GetDownloadBundleList());
        if (bIsAllCommonAstDownload)
        {
            m_bNeedToDownloadBundle = true;
            m_iFinishProcessFilesCount = 1;
            m_iNeedToDownloadFilesCount = m_BundleDownloader.iShouldDownloadCount; // 需要下載的檔案總數加入進度條計算
        }

        // The first lobby after login forces the bundle config to be read again by clearing both
        // static flags.
        if (m_LSM.TagetStatus == SceneState.Lobby && DragonCtrl.State == DragonCtrl.DragonState.LOGIN)
        {
            s_bIsLoadBundleDataStart = false;
            s_bIsLoadBundleDataDone = false;
        }
        // The wait overlay shows the download-and-unzip kind while common assets are still
        // pending, and the normal kind otherwise.
        if (!m_BundleDownloader.IsAllCommonAstDownload())
        {
            WaitCtrl.MonoRef.StartWait(ALLAVEX.CLIENT_PROTECT_TYPE.WAIT_DOWNLOAD_AND_UNZIP, null);
        }
        else
        {
            WaitCtrl.MonoRef.StartWait(ALLAVEX.CLIENT_PROTECT_TYPE.WAIT_NORMAL, null);
        }

        // Nothing to download and the config already read by an earlier loading scene: bundles are
        // switched now, because LoadBundleData will not run again to do it.
        if (!bIsAllCommonAstDownload && s_bIsLoadBundleDataDone && !m_bSwitchLoadBundle)
        {
            BundleCtrl.Instance.ChangeBundleToTargetScene(m_LSM.TagetStatus);
            m_bSwitchLoadBundle = true;
        }

        HUDManager.Instance.StartHUDUpdate();

        // Clears NetCnct's ban command dictionary on each StartInit.
        m_NetCnct.ClearBanCMDDic();

        // ClearObjDic runs last, after the bundle switch above.
        BundleCtrl.Instance.ClearObjDic();
    }

    /// <summary>
    /// Completion hook for the NonSlot generic host; it only marks the machine start as received.
    /// </summary>
    void GenericStartGameCallback()
    {
        m_bReceivedEnterMachine = true;
    }

    /// <summary>
    /// Builds the list of bundle keys the target scene needs, used both for the download trigger
    /// and for the size check. The language common keys always come first; the rest depend on the
    /// target, and targets not listed (such as RichLobby, Login or PKTournament) get only the
    /// language keys.
    /// </summary>
    private List<string> GetDownloadBundleList()
    {
        List<string> lstResult = new List<string>();

        lstResult.AddRange(AstHandler.Instance.GetCommonBundleKeyListForLanguage);

        // For the lobby the beginner choice picks the set: -1 (no guide) takes the full lobby list
        // from AstHandler, 0 a fixed slot-path set plus the directed slot's bundle, and 1 a
        // smaller fixed set.
        if (m_LSM.TagetStatus == SceneState.Lobby)
        {
            if (m_iBeginnerSelect == 0)
            {
                lstResult.Add("bundle_bundle_config");
                lstResult.Add("bundle_machine_small_icon");
                lstResult.Add("bundle_flash_sale");
                lstResult.Add("bundle_roulette");
                lstResult.Add("bundle_passcard_atlas");
                lstResult.Add("bundle_jackpot_atlas");
                lstResult.Add("bundle_achievement");
                lstResult.Add("bundle_topbar_jackpot_effect");
                lstResult.Add("bundle_special_effect");
                lstResult.Add("bundle_event_daily_mission");
                lstResult.Add("bundle_items_bag");
                lstResult.Add("bundle_event_activity_mission");
                lstResult.Add("bundle_event_battle_pass_activity_mission");

                // The directed slot's "game_name" is added so that its machine bundle arrives with
                // the lobby bundles.
                if (DragonCtrl.s_DirectlySlotJsonData != null && DragonCtrl.s_DirectlySlotJsonData.fields.ContainsKey("game_name"))
                {
                    lstResult.Add(DragonCtrl.s_DirectlySlotJsonData.ToString("game_name"));
                }
            }
            else if (m_iBeginnerSelect == 1)
            {
                lstResult.Add("bundle_bundle_config");
                lstResult.Add("bundle_flash_sale");
                lstResult.Add("bundle_roulette");
                lstResult.Add("bundle_passcard_atlas");
                lstResult.Add("bundle_achievement");
                lstResult.Add("bundle_special_effect");
                lstResult.Add("bundle_items_bag");
            }
            else
            {
                // Covers m_iBeginnerSelect of -1 and any value other than 0 or 1.
                lstResult.AddRange(AstHandler.Instance.m_sCommonBundleKeyListForLobby);
            }
        }
        else if (m_LSM.TagetStatus == SceneState.Machine || m_LSM.TagetStatus == SceneState.Machine_Bonus)
        {
            // Machine and bonus targets need only the current machine's bundle.
            lstResult.Add(DragonCtrl.s_sNowMachineName);
        }
        else if (m_LSM.TagetStatus == SceneState.GemGameMachine)
        {
            lstResult.Add(DragonCtrl.s_sGemGameMachineID);
        }
        else if (m_LSM.TagetStatus == SceneState.ScratchLotteryLobby)
        {
            lstResult.Add("bundle_scratch_lottery_lobby");
            lstResult.Add("bundle_scratch_lottery_detail");
        }
        else if (m_LSM.TagetStatus == SceneState.Arena)
        {
            lstResult.Add("bundle_arena_lobby");
            lstResult.Add("bundle_arena_detail");
        }
        else if (m_LSM.TagetStatus == SceneState.TournamentCenter)
        {
            lstResult.Add("bundle_tour_center");
        }
        else if (m_LSM.TagetStatus == SceneState.GameCenterLobby)
        {
            lstResult.Add("bundle_game_center");
        }
        else if (m_LSM.TagetStatus == SceneState.FishHunterLobby)
        {
            lstResult.Add("bundle_fish_hunter_lobby");
            lstResult.Add("bundle_fish_msg");
        }

        return lstResult;
    }

    /// <summary>
    /// Adds up the size of the needed bundles that are not on the device yet and, if any, asks the
    /// user before downloading. Language bundles are left out of the sum, and so is any key that
    /// AstHandler does not list.
    /// </summary>
    private void CheckDownloadAndAskUserConfirmToDownload()
    {
        if (AstHandler.Instance != null)
        {
            float fNeedDownloadSizeKB = 0f;
            // Uses the same list as the download trigger, so the user is asked about exactly what
            // StartInit will fetch.
            List<string> lstCommonBundleKeyList = GetDownloadBundleList();
            for (int i = 0; i < lstCommonBundleKeyList.Count; i++)
            {
                // Keys are checked without the "_high" suffix, so a high-quality key is matched by
                // its base entry in m_AstDic.
                string downloadKey = lstCommonBundleKeyList[i].Replace("_high", string.Empty);
                if (AstHandler.Instance.GetIsDone(downloadKey) == false &&
                   AstHandler.Instance.m_AstDic.ContainsKey(downloadKey) &&
                   AstHandler.Instance.m_AstDic[downloadKey] != null &&
                   AstHandler.Instance.m_AstDic[downloadKey].m_Type != AstData.Type.Common_Language)
                {
                    fNeedDownloadSizeKB += AstHandler.Instance.m_AstDic[downloadKey].m_fKBSize;
                }
            }
            // Traced: 2500 KB becomes 2500 / 1000 = 2.5, shown with format N1 as "2.5" on a new
            // line inside the localized message.
            if (fNeedDownloadSizeKB > 0)
            {
                string strConfirmMessageContent = string.Format(MultLang.GetText(Txt.CONFIRM_TO_DOWNLOAD), "\n" + (fNeedDownloadSizeKB / 1000f).ToString("N1"));
                string okString = MultLang.GetText(Txt.OK);
                string cancelString = MultLang.GetText(Txt.CANCLE);
                // The OK and cancel handlers are passed by name, together with this gameObject, so
                // ConfirmToDownload and NoConfirmToDownload must keep these exact names.
                m_ConfirmMessageWindow = PopUpMessageCtrl.ShowStringPopUpMessage(
                    PopUpMessageCtrl.StringMessageType.STRING_MESSAGE,
                    strConfirmMessageContent, okString, cancelString,
                    gameObject, "ConfirmToDownload", "NoConfirmToDownload", false, true);
            }
            else
            {
                // Nothing left to download, so the gate opens without a popup.
                m_isConfirmToDownload = true;
            }
        }
        else
        {
            // Without an AstHandler nothing can be sized, so the gate opens.
            m_isConfirmToDownload = true;
        }
    }
    
    /// <summary>
    /// OK button of the download popup: opens the confirmation gate in FixedUpdate.
    /// </summary>
    public void ConfirmToDownload()
    {
        m_isConfirmToDownload = true;
    }

    /// <summary>
    /// Cancel button of the download popup: leaves the loading scene instead of downloading, while
    /// FixedUpdate keeps returning at the gate.
    /// </summary>
    public void NoConfirmToDownload()
    {
        // Coming from login, the saved login type is deleted before going back to the login scene.
        if (m_LSM.LastState == SceneState.Login)
        {
            Local.DeleteKey(SaveType.LOGIN_TYPE);
            LoadSceneManager.Instance.LoadScene(SceneState.Login, SceneState.Login);
        }
        else if ((m_LSM.LastState != SceneState.Loading) && (m_LSM.LastState != SceneState.FishHunter))
        {
            // Any other previous state, except Loading and FishHunter, runs the loading scene
            // again aimed at that state.
            LoadSceneManager.Instance.LoadScene(SceneState.Loading, m_LSM.LastState);
        }
        else
        {
            // Previous state Loading or FishHunter: loads the Login scene with Lobby as the second
            // argument.
            LoadSceneManager.Instance.LoadScene(SceneState.Login, SceneState.Lobby);
        }
    }

    /// <summary>
    /// Makes sure the beginner-guide popup, or its automatic answer, happens only once.
    /// </summary>
    bool m_isPopupBeginnerGuide2Choose1 = false;
    bool m_isBeginnerGuide2Choose1Selected = false;
    /// <summary>
    /// -1 means no guide answer; 0 leads to the directed slot and 1 to the fish tutorial when the
    /// lobby is ready.
    /// </summary>
    int m_iBeginnerSelect = -1;

    /// <summary>
    /// Callback from the beginner-guide popup, and also called directly with 1 on the fish path; it
    /// records the choice and opens the guide gate.
    /// </summary>
    private void BeginnersGuide2Choose1Callback(int _iAction)
    {
        LocalNotificationBuilder.Ctrl.SetBeginnerGuideNotification();
        m_iBeginnerSelect = _iAction;
        m_isBeginnerGuide2Choose1Selected = true;
    }

    /// <summary>
    /// Runs the loading steps in a fixed order each tick. Every early return ends the tick, so each
    /// gate must be passed before the later steps run, and the one-time steps (StartInit, language
    /// check, unused-asset unload) each take a tick of their own.
    /// </summary>
    private void FixedUpdate()
    {
        // Does nothing once the manager has left the Loading state, such as during the scene
        // switch this method started.
        if (m_LSM.NowState != SceneState.Loading)
        {
            return;
        }

        // A directed slot JSON turns on the beginner guide; without it the guide gate is skipped
        // entirely.
        if (DragonCtrl.s_DirectlySlotJsonData != null)
        {
            if (!m_isPopupBeginnerGuide2Choose1)
            {
                m_isPopupBeginnerGuide2Choose1 = true;

                // A fish deep-link path, the fish deep-link flag or a fish-guide country picks
                // choice 1 without showing the popup.
                if (DeviceInfo.GetDeepPath().IndexOf(ArgsCtrl.Instance.m_strFishDeepPath) != -1 || ArgsCtrl.Instance.m_bIsFishDeepLink || ArgsCtrl.Instance.CheckIsFishGuideContry(UserData.Instance.m_sIPCountry))
                {
                    Debug.Log($"deep link to fish {DeviceInfo.GetDeepPath().IndexOf(ArgsCtrl.Instance.m_strFishDeepPath)} ___ {ArgsCtrl.Instance.m_bIsFishDeepLink}");
                    BeginnersGuide2Choose1Callback(1);
                }
                else
                {
                    // Otherwise the two-choice popup is shown and its component is wired to
                    // BeginnersGuide2Choose1Callback.
                    GameObject _toolpanelgo = PopUpMessageCtrl.ShowToolPanelPopUpMessage(
                    PopUpMessageCtrl.ToolPanelType.BEGINNER_GUIDE_2CHOOSE1_MESSAGE );
                    BeginnersGuide2Choose1Message _msg = _toolpanelgo.GetComponent<BeginnersGuide2Choose1Message>();
                    _msg.SetCallback(BeginnersGuide2Choose1Callback);
                }
            }

            // All later steps wait until a choice is recorded.
            if (!m_isBeginnerGuide2Choose1Selected)
            {
                return;
            }
        }

        // Confirmation is asked only when ArgsCtrl requires it; the check runs once and the gate
        // stays closed until the user accepts or nothing needs downloading.
        if (ArgsCtrl.Instance.m_isNeedToConfirmToDownload)
        {
            if (!m_isCheckDownload)
            {
                m_isCheckDownload = true;
                CheckDownloadAndAskUserConfirmToDownload();
            }

            if (!m_isConfirmToDownload)
            {
                return;
            }
        }

        // StartInit runs once and the tick ends, so its commands and coroutine get started before
        // any readiness checks.
        if (!m_bIsStartInit)
        {
            m_bIsStartInit = true;

            StartInit();
            return;
        }

        // On the first tick after StartInit, a language mismatch loads the language-setting prefab
        // and skips that tick only; the flag is already cleared, so the next tick goes on.
        if (m_bUpdateBegin)
        {
            m_bUpdateBegin = false;
            if (NeedReloadLangSetting())
                return;
        }

        // Unloads unused assets once, in a tick of its own.
        if (m_bNeedUnloadUnuse)
        {
            m_bNeedUnloadUnuse = false;
            Resources.UnloadUnusedAssets();
            return;
        }

        // Nothing below runs until every common asset is downloaded; in the meantime
        // AstLoadingHandler drives the progress bar.
        if (m_BundleDownloader.IsAllCommonAstDownload())
        {
            // The static start flag makes the bundle config coroutine start once, even across
            // loading scenes, until it is cleared again.
            if (!s_bIsLoadBundleDataStart)
            {
                s_bIsLoadBundleDataStart = true;
                StartCoroutine(LoadBundleData());

                // On the first lobby after login, the time since the stamper reset is stored as
                // the download time.
                if (m_LSM.TagetStatus == SceneState.Lobby && DragonCtrl.State == DragonCtrl.DragonState.LOGIN)
                {
                    LoginHost.s_fDownloadTime = LoginHost.s_TimeStamper.GetTime();
                }
            }
            else
            {
                // The config was already loaded before: bundles are switched to the target scene
                // once.
                if (!m_bSwitchLoadBundle && s_bIsLoadBundleDataDone)
                {
                    BundleCtrl.Instance.ChangeBundleToTargetScene(m_LSM.TagetStatus);
                    m_bSwitchLoadBundle = true;
                }
            }
        }
        else
        {
            // Still downloading: wait for the next tick.
            return;
        }

        // Machine target: the rate is the sum of fixed shares for each finished piece, and the
        // scene loads when every piece for that machine kind is ready.
        if (m_LSM.TagetStatus == SceneState.Machine)
        {
            bool bCanLoadScene = false;
            if (!m_bDoChangeScene)
            {

                if (DragonCtrl.MachineState == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY)
                {
                    // The join request is sent once, after the machine asset is ready;
                    // ReceivedJoinRound then sends the PK start.
                    if (m_bAstMachineDone && m_bPKNeedJoinRound)
                    {
                        m_bPKNeedJoinRound = false;
                        PKTournament.PKTourCtrl.Instance.ReqJoinRound(ReceivedJoinRound);
                    }

                    // The rate is set here only when no bundles are downloading, since downloads
                    // drive it otherwise. Traced: asset done and start reply received but bundles
                    // not done gives 0.30 + 0.30 = 0.60.
                    if (!m_bNeedToDownloadBundle)
                        m_fLoadRate = (m_bAstMachineDone ? 0.30f : 0f) + (m_bReceivedEnterMachine ? 0.30f : 0f) + (IsBundleDone() ? 0.40f : 0f);
                    bCanLoadScene = m_bAstMachineDone && m_bReceivedEnterMachine && IsBundleDone();
                }
                else if (DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY)
                {
                    // Arena uses the same shares as PK but always sets the rate.
                    m_fLoadRate = (m_bAstMachineDone ? 0.30f : 0f) + (m_bReceivedEnterMachine ? 0.30f : 0f) + (IsBundleDone() ? 0.40f : 0f);
                    bCanLoadScene = m_bAstMachineDone && m_bReceivedEnterMachine && IsBundleDone();
                }
                else
                {
                    // Plain machine shares are 0.30 asset, 0.40 start reply and 0.30 taco sale;
                    // the bundle state is not in the rate but is needed to load.
                    m_fLoadRate = (m_bAstMachineDone ? 0.30f : 0f) + (m_bReceivedEnterMachine ? 0.40f : 0f) + (m_bIsTacoSale ? 0.30f : 0f);
                    bCanLoadScene = m_bAstMachineDone && m_bReceivedEnterMachine && m_bIsTacoSale && IsBundleDone();
                }

                // A bonus reply blocks the plain machine load; the bonus branch below takes over.
                if (bCanLoadScene && !m_bDoChangeScene && !m_bIsBonus)
                {
                    m_bDoChangeScene = true;
                    m_fLoadRate = 1;
                    // The machine ID is passed so that LoadScene can open the right machine.
                    m_bDoChangeScene = m_LSM.LoadScene(SceneState.Machine, SceneState.Machine, true, DragonCtrl.s_sNowMachineID);
                }

                // A bonus reply switches the target to Machine_Bonus and runs StartInit again,
                // which sends ENTER_BONUS_GAME and chooses the page again; later ticks take the
                // bonus branch.
                if (m_bIsBonus && !m_bDoChangeScene)
                {
                    m_LSM.SetTagetState(SceneState.Machine_Bonus);
                    StartInit();
                }
            }
        }
        else if (m_LSM.TagetStatus == SceneState.Machine_Bonus)
        {
            // The bonus target waits only for the ENTER_BONUS_GAME reply, not for IsBundleDone.
            if (m_bReceivedEnterBonusMachine && !m_bDoChangeScene)
            {
                m_bDoChangeScene = true;
                m_fLoadRate = 1;
                m_bDoChangeScene = m_LSM.LoadScene(SceneState.Machine_Bonus, SceneState.Machine_Bonus, true, DragonCtrl.s_sNowMachineID);
            }
        }
        else if (m_LSM.TagetStatus == SceneState.Lobby)
        {

            // The lobby loads only when bundles are done, the lobby reply has arrived, AstHandler
            // is initialized and StatusCtrl reports done.
            if (IsBundleDone() && m_bReceivedEnterLobby && AstHandler.Instance.IsInited &&
                StatusCtrl.MonoRef.IsDone && !m_bDoChangeScene)
            {
                m_bDoChangeScene = true;
                m_fLoadRate = 1;

                // No guide choice: load the lobby and keep LoadScene's result for a retry.
                if (m_iBeginnerSelect == -1)
                {
                    m_bDoChangeScene = m_LSM.LoadScene(SceneState.Lobby, SceneState.Lobby);
                }
                else if (m_iBeginnerSelect == 0)
                {
                    // Choices 0 and 1 leave m_bDoChangeScene true, so neither path is retried by
                    // this host.
                    BeginnerGuide2Choose1GoToSlot();
                }
                else if (m_iBeginnerSelect == 1)
                {

                    BeginnerGuide2Choose1GoToOceanKing(true);
                }

                // Clearing the directed slot JSON turns the beginner-guide gate off for later
                // loading scenes.
                DragonCtrl.s_DirectlySlotJsonData = null;
            }
        }
        else if (m_LSM.TagetStatus == SceneState.RichLobby)
        {
            // The rich lobby uses the same readiness conditions as the lobby but has no
            // beginner-guide branch.
            if (m_bReceivedEnterLobby && AstHandler.Instance.IsInited &&
                StatusCtrl.MonoRef.IsDone && IsBundleDone() && !m_bDoChangeScene)
            {
                m_bDoChangeScene = true;
                m_fLoadRate = 1;
                m_bDoChangeScene = m_LSM.LoadScene(SceneState.RichLobby, SceneState.RichLobby);
            }
        }
        else if (m_LSM.TagetStatus == SceneState.FishHunterLobby)
        {
            // The entry delay comes from the fish hunter data when present; the stored value is
            // reset to 0 once read.
            float enterFHLobbyDelaySec = 0f;
            if (DragonCtrl.sFishHunterData != null)
            {
                enterFHLobbyDelaySec = DragonCtrl.sFishHunterData.fEnterFHLobbyDelaySec;
                DragonCtrl.sFishHunterData.fEnterFHLobbyDelaySec = 0f;
            }
            if (m_UpdateTimer.IsAbove(enterFHLobbyDelaySec))
            {
                // The level command is sent once, the room info command after the level reply, and
                // the lobby loads after the room info reply and when bundles are done.
                DragonCtrl.State = DragonCtrl.DragonState.FISH_HUNTER_LOBBY;
                if (!m_bIsSendFHLevelCmd)
                {
                    m_bIsSendFHLevelCmd = true;
                    FHLobbyLevelUpCmd();
                }
                if (m_bIsReceiveFHLevelData)
                {
                    if (!m_bIsSendGetFHRoomInfoCmd)
                    {
                        SendGetFHRoomInfoCmd();
                    }
                    if (m_bIsReceiveFHRoomInfoData && !m_bDoChangeScene && IsBundleDone())
                    {
                        // The rate is raised by the frame time and capped at 1; once LoadScene
                        // succeeds it is set to 1.
                        m_fLoadRate += Time.deltaTime;
                        if (m_fLoadRate >= 1)
                        {
                            m_fLoadRate = 1;
                        }
                        // The received flag is cleared before LoadScene, so this block needs a new
                        // room info reply to run again.
                        m_bIsReceiveFHRoomInfoData = false;
                        m_bDoChangeScene = m_LSM.LoadScene(SceneState.FishHunterLobby, SceneState.FishHunterLobby);
                        if (m_bDoChangeScene) m_fLoadRate = 1;
                    }
                }
            }

        }
        else if (m_LSM.TagetStatus == SceneState.Login)
        {
            // The login target loads at once, with no bundle or server checks.
            if (!m_bDoChangeScene)
            {
                m_bDoChangeScene = true;
                m_fLoadRate = 1;
                m_bDoChangeScene = m_LSM.LoadScene(SceneState.Login, SceneState.Login);
            }
        }
        else if (m_LSM.TagetStatus == SceneState.PKTournament)
        {
            // The remaining lobby-type targets share one pattern: wait for IsBundleDone, set
            // DragonCtrl.State to the matching state, then load the scene and keep LoadScene's
            // result for a retry.
            if (!m_bDoChangeScene && IsBundleDone())
            {
                m_bDoChangeScene = true;
                m_fLoadRate = 1;
                DragonCtrl.State = DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY;
                m_bDoChangeScene = m_LSM.LoadScene(SceneState.PKTournament, SceneState.PKTournament);
            }
        }
        else if (m_LSM.TagetStatus == SceneState.Arena)
        {
            if (!m_bDoChangeScene && IsBundleDone())
            {
                m_bDoChangeScene = true;
                m_fLoadRate = 1;
                DragonCtrl.State = DragonCtrl.DragonState.ARENA_LOBBY;
                m_bDoChangeScene = m_LSM.LoadScene(SceneState.Arena, SceneState.Arena);
            }
        }
        else if (m_LSM.TagetStatus == SceneState.TournamentCenter)
        {
            if (!m_bDoChangeScene && IsBundleDone())
            {
                m_bDoChangeScene = true;
                m_fLoadRate = 1;
                DragonCtrl.State = DragonCtrl.DragonState.CENTER_LOBBY;
                m_bDoChangeScene = m_LSM.LoadScene(SceneState.TournamentCenter, SceneState.TournamentCenter);
            }
        }
        else if (m_LSM.TagetStatus == SceneState.GameCenterLobby)
        {
            if (!m_bDoChangeScene && IsBundleDone())
            {
                m_bDoChangeScene = true;
                m_fLoadRate = 1;
                DragonCtrl.State = DragonCtrl.DragonState.GAME_CENTER;
                m_bDoChangeScene = m_LSM.LoadScene(SceneState.GameCenterLobby, SceneState.GameCenterLobby);
            }
        }
        else if (m_LSM.TagetStatus == SceneState.GemGameMachine)
        {
            if (!m_bDoChangeScene && IsBundleDone())
            {
                m_bDoChangeScene = true;
                m_fLoadRate = 1;
                DragonCtrl.State = DragonCtrl.DragonState.GAME_CENTER_MACHINE;
                // The gem game machine passes its own machine ID rather than s_sNowMachineID.
                m_bDoChangeScene = m_LSM.LoadScene(SceneState.GemGameMachine, SceneState.GemGameMachine, true, DragonCtrl.s_sGemGameMachineID);
            }
        }
        else if (m_LSM.TagetStatus == SceneState.ScratchLotteryLobby)
        {
            if (!m_bDoChangeScene && IsBundleDone())
            {
                m_bDoChangeScene = true;
                m_fLoadRate = 1;
                DragonCtrl.State = DragonCtrl.DragonState.SCRATCHLOTTERYLOBBY;
                m_bDoChangeScene = m_LSM.LoadScene(SceneState.ScratchLotteryLobby, SceneState.ScratchLotteryLobby);
            }
        }
        else if (m_LSM.TagetStatus == SceneState.FishHunterPKTournament)
        {
            if (!m_bDoChangeScene && IsBundleDone())
            {
                m_bDoChangeScene = true;
                m_fLoadRate = 1;
                DragonCtrl.State = DragonCtrl.DragonState.FISH_HUNTER_PK_TOURNAMENT_LOBBY;
                m_bDoChangeScene = m_LSM.LoadScene(SceneState.FishHunterPKTournament, SceneState.FishHunterPKTournament);
            }
        }
    }

    /// <summary>
    /// Beginner choice 0: copies the directed slot's ID, name and bet into DragonCtrl and runs the
    /// loading scene again with Machine as the target, so the next loading scene takes the machine
    /// path.
    /// </summary>
    private void BeginnerGuide2Choose1GoToSlot()
    {
        DragonCtrl.State = DragonCtrl.DragonState.LOBBY;
        DragonCtrl.s_sNowMachineID = DragonCtrl.s_DirectlySlotJsonData.ToString("game_id");
        DragonCtrl.s_sNowMachineName = DragonCtrl.s_DirectlySlotJsonData.ToString("game_name");
        // The same "bet_id" becomes both the initial and the chosen bet.
        DragonCtrl.s_iInitBetID = DragonCtrl.s_DirectlySlotJsonData.ToInt("bet_id");
        DragonCtrl.s_iChooseBetID = DragonCtrl.s_DirectlySlotJsonData.ToInt("bet_id");
        DragonCtrl.s_NowMachineFeverState = DragonCtrl.FeverState.NONE;
        LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.Machine, true, DragonCtrl.s_sNowMachineID);
    }

    /// <summary>
    /// Beginner choice 1, and any other fish entry through this method: makes sure the fish hunter
    /// data exists, sets the room (and the tutorial type for tutorials), then loads the
    /// "FishHunter_Init" scene by name.
    /// </summary>
    private void BeginnerGuide2Choose1GoToOceanKing(bool bIsTutorial = false)
    {
        if (DragonCtrl.sFishHunterData == null)
        {
            DragonCtrl.sFishHunterData = new FishHunterData();
        }
        if (bIsTutorial)
        {
            DragonCtrl.sFishHunterData.sTutorialType = "TutorialShoot";
            DragonCtrl.sFishHunterData.sChooseRoom = "tutorial";
        }
        else
        {
            DragonCtrl.sFishHunterData.sChooseRoom = "rookie";
            // Outside the tutorial the room is "rookie" with a chosen bet of 50.
            DragonCtrl.sFishHunterData.iChooseBet = 50;
        }
        LoadSceneManager.Instance.LoadScene("FishHunter_Init", false);
    }

    /// <summary>
    /// Bundles count as ready only when the config has been loaded (static flag) and BundleCtrl
    /// reports its own load done.
    /// </summary>
    private bool IsBundleDone()
    {
        return s_bIsLoadBundleDataDone && BundleCtrl.Instance.LoadDone();
    }

    /// <summary>
    /// Send and reply flags for the fish lobby room info; the send flag makes sure the command goes
    /// out once per host.
    /// </summary>
    private bool m_bIsSendGetFHRoomInfoCmd = false;
    private bool m_bIsReceiveFHRoomInfoData = false;

    /// <summary>
    /// Send and reply flags for the fish lobby level command.
    /// </summary>
    private bool m_bIsSendFHLevelCmd = false;
    private bool m_bIsReceiveFHLevelData = false;

    /// <summary>
    /// Sends RESOLVE_TABLE_GAME with a fixed game ID and clears the reply flag; the reply goes to
    /// GetFHLobbyLevelUpCallBack.
    /// </summary>
    public void FHLobbyLevelUpCmd()
    {
        JSON sendData = new JSON();
        sendData["game_id"] = 304;
        m_bIsReceiveFHLevelData = false;
        m_NetCnct.SendCmd(CMD.RESOLVE_TABLE_GAME, sendData, GetFHLobbyLevelUpCallBack);
    }
    /// <summary>
    /// Stores the reply in a new LobbyDataWithFishHonter without checking the status, and marks the
    /// level data as received.
    /// </summary>
    private void GetFHLobbyLevelUpCallBack(string sArkType, ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
    {
        DragonCtrl.s_LobbyDataWithFishHonter = new LobbyDataWithFishHonter();
        DragonCtrl.s_LobbyDataWithFishHonter.m_ExtraDataJson = cmdData;
        m_bIsReceiveFHLevelData = true;
    }

    /// <summary>
    /// Asks the server for the fish lobby room info and marks the request as sent; its reply sets
    /// m_bIsReceiveFHRoomInfoData.
    /// </summary>
    private void SendGetFHRoomInfoCmd()
    {
        List<string> lstTutorialList = new List<string>();
        // A tutorial ID is sent only when its PlayerPrefs key holds "Send" and the stored "UserID"
        // matches the current user's ark ID.
        if (PlayerPrefs.GetString("Tutorial001") == "Send" && PlayerPrefs.GetString("UserID") == UserData.Instance.m_sArkID)
        {
            lstTutorialList.Add("T000001");
        }
        if (PlayerPrefs.GetString("Tutorial002") == "Send" && PlayerPrefs.GetString("UserID") == UserData.Instance.m_sArkID)
        {
            lstTutorialList.Add("T000002");
        }

        JSON sendData = new JSON();
        sendData["tutorial_id_list"] = lstTutorialList.ToArray();
        // The language code is built with "_" passed to GetDeviceLangCodeForServer.
        sendData["lang"] = LanguageCtrl.Instance.GetDeviceLangCodeForServer("_");
        NetCnct.Instance.SendCmd(CMD.ENTER_FH_LOBBY, sendData, GetRoomInfoCmdCallback);
        sendData = null;
        m_bIsSendGetFHRoomInfoCmd = true;
        m_bIsReceiveFHRoomInfoData = false;
    }
    /// <summary>
    /// Parses the fish lobby reply into DragonCtrl and UserData and marks it as received. On a
    /// network or status error it shows the error and returns with the received flag still false,
    /// so the fish lobby branch keeps waiting.
    /// </summary>
    private void GetRoomInfoCmdCallback(string sArkType, ResultStatus status, JSON cmdData, string sSN,
                                                         Ark.ArkConnModule www, JSON extraLocalData)
    {
        if (status == ResultStatus.OK)
        {
            JSON status_reply = cmdData.ToJSON("status");
            int rspId = status_reply.ToInt("id");
            if (rspId != 0)
            {
                ShowErrorMsg(ErrorType.CMD_NET_ERROR, cmdData, rspId, www, CMD.ENTER_FH_LOBBY);
                return;
            }

            if (DragonCtrl.s_FH_EnterLobbyData == null)
            {
                DragonCtrl.s_FH_EnterLobbyData = new JSON();
            }

            // The "data" object is kept whole in DragonCtrl; the exchange-center switch and the
            // bag item level limit are read from it.
            DragonCtrl.s_FH_EnterLobbyData = cmdData.ToJSON("data");
            DragonCtrl.s_bIsCachaponOpen = cmdData.ToJSON("data").ToBoolean("enable_exchange_center");

            ArgsCtrl.Instance.m_iFishBagItemLvLimit = cmdData.ToJSON("data").ToInt("fh_room_lv_limit");

            if (DragonCtrl.s_FH_EnterLobbyData.fields.ContainsKey("user_info"))
            {
                JSON userInfoData = DragonCtrl.s_FH_EnterLobbyData.ToJSON("user_info");

                // FixedUpdate sends this command only after the level reply, so
                // s_LobbyDataWithFishHonter is already set here.
                if (DragonCtrl.s_LobbyDataWithFishHonter.m_ExtraDataJson != null)
                {
                    // Without a level-up, level, experience and coins come straight from the
                    // reply.
                    if (!DragonCtrl.s_LobbyDataWithFishHonter.IsLevelUp)
                    {
                        m_userData.m_iLv = userInfoData.ToInt("game_level");
                        m_userData.m_dExpNum = userInfoData.ToDouble("exp");
                        m_userData.m_dCoinNum = userInfoData.ToDouble("coin");
                    }
                    else
                    {
                        // On a level-up the level and experience are not taken from this reply,
                        // and the coins shown are the reply's coins minus the level-up data's
                        // GetBalance.
                        m_userData.m_dCoinNum = userInfoData.ToDouble("coin") - DragonCtrl.s_LobbyDataWithFishHonter.GetBalance;
                    }
                }

                // Gems are updated only when the reply includes them.
                if (userInfoData.fields.ContainsKey("gem"))
                    m_userData.m_dGemNum = Convert.ToDouble(userInfoData["gem"]);

                m_userData.m_sName = userInfoData.ToString("nickname");
                m_userData.m_iVIPLv = userInfoData.ToInt("vip_level");
                m_userData.m_sCustomCountryKey = userInfoData.ToString("custom_country");
            }
            m_bIsReceiveFHRoomInfoData = true;
        }
        else
        {
            Debug.LogError(
                 "GetRoomInfoCmdCallback: " +
                "arkType=" + sArkType +
                " arkStatus=" + status.ToString() +
                " error=" + www.error
            );
            // The ResultStatus value is passed as the error code.
            ShowErrorMsg(ErrorType.CMD_NET_ERROR, cmdData, (int)status, www, CMD.ENTER_FH_LOBBY);
            return;
        }

    }
    //-----------------------------------------------------SceneController------------------------------------------------------------

    IEnumerator LoadBundleScene(string _sPath)
    {
        // Downloads a bundle with WWW, loads all of its assets unless it is a streamed-scene
        // bundle, keeps it in m_waitUnloadList for OnDestroy, and then loads the OceanKing scene.
        // On a download error it may delete the machine asset and shows a machine error popup.
        WWW www = new WWW(_sPath);
        yield return www;
        if (www.error == null)
        {
            AssetBundle _Bundle = www.assetBundle;
            if (_Bundle != null)
            {
                if (!_Bundle.isStreamedSceneAssetBundle)
                {
                    _Bundle.LoadAllAssets();
                    yield return _Bundle;
                }
                // The bundle stays loaded so the next scene can use its assets; OnDestroy unloads
                // it with false.
                m_waitUnloadList.Add(_Bundle);
            }
            m_LSM.LoadScene(SceneState.OceanKing, SceneState.OceanKing);
        }
        else
        {
            Debug.LogError(www.error);
            // The machine asset is deleted on failure only when ArgsCtrl enables it.
            if (ArgsCtrl.Instance.m_isMachineCreateFailDelData)
                AstHandler.Instance.DeleteAsset(DragonCtrl.s_sNowMachineName);
            ErrorInfo _ErrorInfo = new ErrorInfo(ErrorType.CLIENT_PROTECT, 12, null);
	        PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.MACHINE_ERROR_MESSAGE, _ErrorInfo, true);
        }
        www.Dispose();
        www = null;
    }
    //-----------------------------------------------------AST downLoad over------------------------------------------------------------
    private bool AstLoadingHandler(AstData vAstData, float fPrgs)
    {
        // Handles progress and end events from BundleDownloader and turns them into progress, file
        // counts and unzip labels. For a machine target, events for other assets are ignored and
        // false is returned; the machine name also matches without its "_high" suffix.
        if (m_LSM.TagetStatus == SceneState.Machine && DragonCtrl.s_sNowMachineName != vAstData.m_sID && DragonCtrl.s_sNowMachineName.Replace("_high", string.Empty) != vAstData.m_sID )
            return false;

        // Start and end of the part of the bar used for download start events: 0 to 0.3 by
        // default, 0 to 0.5 for a machine, and the full 0 to 1 for the lobby.
        float fLoading_MainStart = 0f;
        float fLoading_MainEnd = 0.3f;
        float fLoading_MachineStart = 0.4f;

        if (m_LSM.TagetStatus == SceneState.Machine)
        {
            fLoading_MainStart = 0f;
            fLoading_MainEnd = 0.5f;
            fLoading_MachineStart = 1f;
        }
        else if (m_LSM.TagetStatus == SceneState.Lobby)
        {
            fLoading_MainStart = 0f;
            fLoading_MainEnd = 1f;
            fLoading_MachineStart = 1f;
        }

        // Traced for a machine: progress 0.4 times the 0.5 range gives 0.2 at the start event.
        float f = fPrgs * (fLoading_MainEnd - fLoading_MainStart);
        switch (vAstData.m_step)
        {
            case AstData.Step.Start_DownloadFile:
                m_fLoadRate = fLoading_MainStart + f;
                break;
            // During a download the rate follows the downloader's fast progress, not the per-event
            // value.
            case AstData.Step.Prgs_DownloadFile:
                m_fLoadRate = m_BundleDownloader.GetFastPrgs();
                break;
            // Each finished file logs a download event, counts one more finished file (never above
            // the total) and fills the bar.
            case AstData.Step.End_DownloadFile:
                Debug.LogError("Add LogPlayerEvent: " + vAstData.m_sID);
                LogCtrl.Instance.LogPlayerEvent_Download(vAstData.m_sID);
                m_iFinishProcessFilesCount++;
                if (m_iFinishProcessFilesCount > m_iNeedToDownloadFilesCount)
                {
                    m_iFinishProcessFilesCount = m_iNeedToDownloadFilesCount;
                }
                m_fLoadRate = 1f;
                // The machine and fish targets refresh m_bAstMachineDone, which the machine branch
                // of FixedUpdate needs.
                if (m_LSM.TagetStatus == SceneState.Machine || m_LSM.TagetStatus == SceneState.FishHunterLobby)
                {
                    m_bAstMachineDone = AstHandler.Instance.GetIsDone(DragonCtrl.s_sNowMachineName);
                    Debug.LogError("DragonCtrl.s_sNowMachineName: " + DragonCtrl.s_sNowMachineName + ", m_bAstMachineDone: " + m_bAstMachineDone);
                }
                break;
            // The unzip label is shown from unzip start to unzip end.
            case AstData.Step.Start_UnzipFile:
                m_TempLoadingPageRoot.ShowUnzippingLabel(true);
                break;
            case AstData.Step.Prgs_UnzipFile:
                break;
            case AstData.Step.End_UnzipFile:
                m_TempLoadingPageRoot.ShowUnzippingLabel(false);
                // When the lobby finishes unzipping, the finished count is set to the total;
                // machine targets refresh the asset-done flag instead.
                if (m_LSM.TagetStatus == SceneState.Lobby)
                {
                    m_iFinishProcessFilesCount = m_BundleDownloader.iShouldDownloadCount; // 補滿
                }
                else if (m_LSM.TagetStatus == SceneState.Machine || m_LSM.TagetStatus == SceneState.FishHunterLobby)
                {
                    m_bAstMachineDone = AstHandler.Instance.GetIsDone(DragonCtrl.s_sNowMachineName);
                }
                break;
        }
        return true;
    }

    /// <summary>
    /// Subscribed in OnEnable to BuyCtrl's taco sale callback; the value is stored as given, so a
    /// false reply keeps a plain machine from loading.
    /// </summary>
    private void ReceiveTacoSaleInfo(bool bIsTacoSale)
    {
        m_bIsTacoSale = bIsTacoSale;
    }

    //-----------------------------------------------------SlotGame------------------------------------------------------------
    private void StartGame(string sGameName)
    {
        // Sends START_GAME for an Old-module machine; the received flag is cleared first so only
        // this reply can set it.
        m_bReceivedEnterMachine = false;
        JSON sendData = new JSON();
        sendData["game_id"] = sGameName;
        sendData["select_bet_id"] = DragonCtrl.s_iInitBetID;
        sendData["publish_ver"] = DeviceInfo.GameRealVersion();
        m_NetCnct.SendCmd(CMD.START_GAME, sendData, StartGameCallback);
    }
    /// <summary>
    /// Shared reply handler for START_GAME, PK_START_GAME and ARENA_START_GAME. A network or status
    /// error shows the message and returns with m_bReceivedEnterMachine still false, so the machine
    /// never loads from this host.
    /// </summary>
    private void StartGameCallback(string sArkType, ResultStatus status, JSON cmdData, string sSN,
                                    Ark.ArkConnModule www, JSON extraLocalData)
    {
        if (status != ResultStatus.OK)
        {
            Debug.LogError(
                     "sendCmd callback: sArkType=" + sArkType +
                     " arkStatus=" + status.ToString() + " error=" + www.error
                     );
            ShowErrorMsg(ErrorType.CMD_NET_ERROR, cmdData, (int)status, www, CMD.START_GAME);
            return;
        }

        if (cmdData != null)
        {
            JSON status_reply = cmdData.ToJSON("status");
            int rspId = status_reply.ToInt("id");
            if (rspId != 0)
            {
                NetCnct.Instance.IsStatusErrorAndShowErrorMsg(cmdData, www, extraLocalData, ErrorType.SLOTGAME);
                return;
            }
        }

        // For GameEx only an error log entry is added here and the received flag is not set.
        if (ALLAVEX.GameData.Instance.OnCheckNewMainGameHostEx(DragonCtrl.s_sNowMachineID) == ALLAVEX.GameData.ModuleType.GameEx)
        {
            LogCtrl.Instance.AddErrorLog( ErrorType.SLOTGAME, 76, "ErrorScene:" + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, DragonCtrl.s_sNowMachineID);
        }
        else if (ALLAVEX.GameData.Instance.OnCheckNewMainGameHostEx(DragonCtrl.s_sNowMachineID) == ALLAVEX.GameData.ModuleType.Old)
        {
            // For Old modules the reply is passed to GDKLinker, which fills the start-game
            // arguments read below.
            DragonCtrl.s_TenBillionBetList.Clear();
            GDKLinker.Instance.ReceiveStartGame(sArkType, status, cmdData, sSN, www, extraLocalData);

            bool m_NewGameBonus1 = false;
            bool m_NewGameBonus2 = false;
            bool m_NewGameBonusGrid = false;
            m_bIsBonus = false;

            // Tournament games read three tournament argument sets, and other games read three
            // normal sets; any set reporting a bonus makes m_bIsBonus true.
            if (ALLAVEX.GameData.Instance.IsTournament)
            {
                ALLAVEX.NetworkConnt.ReceiveTourStartGameArgs _ReceiveTourStartGameArgs = ALLAVEX.NetworkConnt.Instance.getTourStartGameArgs();
                m_NewGameBonus1 = _ReceiveTourStartGameArgs.m_gameStateArgs.m_bIsBonus;
                // Each set's bonus flag is cleared right after reading, so a later read starts
                // from false.
                _ReceiveTourStartGameArgs.m_gameStateArgs.m_bIsBonus = false;

                ALLAVEX.NetworkConnt.ReceiveTourVer2StartGameArgs _ReceiveTourVer2StartGameArgs = ALLAVEX.NetworkConnt.Instance.getTourVer2StartGameArgs();
                m_NewGameBonus2 = _ReceiveTourVer2StartGameArgs.m_gameStateArgs.m_bIsBonus;
                _ReceiveTourVer2StartGameArgs.m_gameStateArgs.m_bIsBonus = false;

                ALLAVEX.NetworkConnt.ReceiveTourGridStartGameArgs _ReceiveTourGridStartGameArgs = ALLAVEX.NetworkConnt.Instance.getTourGridStartGameArgs();
                m_NewGameBonusGrid = _ReceiveTourGridStartGameArgs.m_gameStateArgs.m_bIsBonus;
                _ReceiveTourGridStartGameArgs.m_gameStateArgs.m_bIsBonus = false;

                if (m_NewGameBonus1 || m_NewGameBonus2 || m_NewGameBonusGrid)
                {
                    m_bIsBonus = true;
                }
                else
                {
                    m_bIsBonus = false;
                }
            }
            else
            {
                ALLAVEX.NetworkConnt.ReceiveStartGameArgs _ReceiveStartGameArgs = ALLAVEX.NetworkConnt.Instance.getStartGameArgs();
                m_NewGameBonus1 = _ReceiveStartGameArgs.m_gameStateArgs.m_bIsBonus;
                _ReceiveStartGameArgs.m_gameStateArgs.m_bIsBonus = false;

                ALLAVEX.NetworkConnt.ReceiveGridStartGameArgs _ReceiveGridStartGameArgs = ALLAVEX.NetworkConnt.Instance.getGridStartGameArgs();
                m_NewGameBonusGrid = _ReceiveGridStartGameArgs.m_gameStateArgs.m_bIsBonus;
                _ReceiveGridStartGameArgs.m_gameStateArgs.m_bIsBonus = false;

                ALLAVEX.NetworkConnt.ReceiveMGHostVer2StartGameArgs _ReceiveMGHostVer2StartGameArgs = ALLAVEX.NetworkConnt.Instance.getMGHostVer2StartGameArgs();
                m_NewGameBonus2 = _ReceiveMGHostVer2StartGameArgs.m_gameStateArgs.m_bIsBonus;
                _ReceiveMGHostVer2StartGameArgs.m_gameStateArgs.m_bIsBonus = false;

                if (m_NewGameBonus1 || m_NewGameBonus2 || m_NewGameBonusGrid)
                {
                    m_bIsBonus = true;
                }
                else
                {
                    m_bIsBonus = false;
                }
            }

            // With a bonus the bonus protocol is set up and GameData's bonus flag cleared, and
            // FixedUpdate switches the target; without one the machine start counts as received.
            if (m_bIsBonus && !m_bDoChangeScene)
            {
                ALLAVEX.BonusGameManager.Instance.setPotocol();
                ALLAVEX.GameData.Instance.IsBonus = false;
            }
            else
            {
                m_bReceivedEnterMachine = true;
            }
        }
    }

    /// <summary>
    /// Completion hook for GameEx start commands: it removes itself from the action before marking
    /// the machine start as received.
    /// </summary>
    private void StartGameExCallBack()
    {
        MachineHostEx.Instance.StartGameExAction -= StartGameExCallBack;
        m_bReceivedEnterMachine = true;
    }

    /// <summary>
    /// Sends ENTER_BONUS_GAME with the same fields as START_GAME; the reply goes to
    /// BonusGameCallback.
    /// </summary>
    private void EnterBonusGame(string sGameName)
    {
        m_bReceivedEnterBonusMachine = false;
        JSON sendData = new JSON();
        sendData["game_id"] = sGameName;
        sendData["select_bet_id"] = DragonCtrl.s_iInitBetID;
        sendData["publish_ver"] = DeviceInfo.GameRealVersion();
        m_NetCnct.SendCmd(CMD.ENTER_BONUS_GAME, sendData, BonusGameCallback);
    }
    /// <summary>
    /// Passes the reply to GDKLinker and marks the bonus entry as received whatever the status was.
    /// </summary>
    private void BonusGameCallback(string sArkType, ResultStatus status, JSON cmdData, string sSN,
                                   Ark.ArkConnModule www, JSON extraLocalData)
    {
        GDKLinker.Instance.ReceiveEnterBonus(sArkType, status, cmdData, sSN, www, extraLocalData);
        m_bReceivedEnterBonusMachine = true;
    }



    //-----------------------------------------------------MainLobby------------------------------------------------------------
    private void EnterMainLobby()
    {
        // Sends ENTER_MAIN_LOBBY with the version and device type; EnterMainLobbyCallback parses
        // the reply.
        JSON sendData = new JSON();
        sendData["publish_ver"] = DeviceInfo.GameRealVersion();
        sendData["device"] = BaseFunc.GetDeviceType();

        m_NetCnct.SendCmd(CMD.ENTER_MAIN_LOBBY, sendData, EnterMainLobbyCallback);
    }
    /// <summary>
    /// Fills user data, the machine list, the loading work order and the bet list from the lobby
    /// reply. A network or status error returns without setting m_bReceivedEnterLobby; an exception
    /// during parsing is logged and the flag is still set, so the lobby can load with whatever was
    /// parsed before the failure.
    /// </summary>
    private void EnterMainLobbyCallback(string sArkType, ResultStatus status, JSON cmdData, string sSN,
                                Ark.ArkConnModule www, JSON extraLocalData)
    {
        if (status != ResultStatus.OK)
        {
            ShowErrorMsg(ErrorType.CMD_NET_ERROR, cmdData, (int)status, www, CMD.ENTER_MAIN_LOBBY);
            return;
        }

        try
        {
            JSON status_reply = cmdData.ToJSON("status");
            int rspId = status_reply.ToInt("id");
            if (rspId != 0)
            {
                ShowErrorMsg(ErrorType.CMD_ERROR, cmdData, rspId, www, CMD.ENTER_MAIN_LOBBY);
                return;
            }

            // Everything below reads from the reply's "data" object.
            JSON data = cmdData.ToJSON("data");

            ArgsCtrl.Instance.m_isDailyBounsVer2 = data.ToBoolean("new_daily_bonus");
            ArgsCtrl.Instance.m_isFishRootAvalible = data.ToBoolean("fh_avalible");
            ArgsCtrl.Instance.m_bFishHunterOpenAll = data.ToBoolean("fh_vip_open");
            ArgsCtrl.Instance.m_bFishHunterMission = data.ToBoolean("fh_mission_open");
            ArgsCtrl.Instance.m_iTournamentHintCount = data.ToInt("tournament_hint");

            UserData.Instance.m_bIsPKTutorialOpenFromServer = data.ToBoolean("pk_tutorial_ex");
            UserData.Instance.m_bIsArenaTutorialOpenFromServer = data.ToBoolean("arena_tutorial_ex");
            UserData.Instance.m_bIsFHPKTutorialOpenFromServer = data.ToBoolean("fish_pk_tutorial_ex");

            JSON userInfo = (JSON)data["user_info"];
            m_userData.m_iLv = Convert.ToInt32(userInfo["game_level"]);
            m_userData.m_dCoinNum = Convert.ToDouble(userInfo["coin"]);

            if (userInfo.fields.ContainsKey("gem"))
                m_userData.m_dGemNum = Convert.ToDouble(userInfo["gem"]);

            m_userData.m_sName = Convert.ToString(userInfo["nickname"]);
            m_userData.m_iVIPLv = Convert.ToInt32(userInfo["vip_level"]);
            m_userData.m_sCustomCountryKey = Convert.ToString(userInfo["custom_country"]);
            m_userData.m_dExpNum = Convert.ToDouble(userInfo["exp"]);

            JSON level_info = (JSON)data["level_info"];
            m_userData.m_dExpMin = Convert.ToDouble(level_info["need_exp"]);
            m_userData.m_dExpMax = Convert.ToDouble(level_info["next_exp"]);

            // The machine list is rebuilt from scratch; a parse error partway leaves only the
            // machines added before it.
            m_MachineCtrl.m_MachineDataList.Clear();
            foreach (JSON onemachine in data.ToArray<JSON>("game_list"))
            {
                string _sMachineId = Convert.ToString(onemachine["game_id"]);
                // Game IDs containing either of these substrings are left out of the list.
                if (_sMachineId.Contains("gdk") || _sMachineId.Contains("dalverexOceanKing"))
                {
                    continue;
                }

                MachineData oneMachineData = new MachineData();

                oneMachineData.m_sMachineID = Convert.ToString(onemachine["game_id"]);
                oneMachineData.m_sMachineName = Convert.ToString(onemachine["game_name"]);
                oneMachineData.m_isNewTag = Convert.ToBoolean(onemachine["is_using_new_tag"]);
                oneMachineData.m_sVipLockType = onemachine.ToString("vip_lock_type");
                oneMachineData.m_iVIPLockLevel = onemachine.ToInt("vip_lock_level");
                oneMachineData.m_iSortID = Convert.ToInt32(onemachine["sort_id"]);

                JSON[] specBetListArray = onemachine.ToArray<JSON>("spec_bet_list");
                for (int i = 0; i < specBetListArray.Length; i++ )
                {
                    oneMachineData.m_BetInfoJS.Add(specBetListArray[i]);
                }
                

                // The type string is upper-cased and parsed into the enum; a value with no
                // matching name throws, which ends the whole parse in the catch below.
                oneMachineData.m_MachineEnteranceType =
                        (MachineData.MachineEntranceType)Enum.Parse(typeof(MachineData.MachineEntranceType)
                        , onemachine.ToString("type").ToUpper());

                if (oneMachineData.m_MachineEnteranceType == MachineData.MachineEntranceType.SLOT)
                {
                    if (onemachine.fields.ContainsKey("slot_type"))
                    {
                        string sSlotType = onemachine.ToString("slot_type");
                        // An empty slot_type means ALLWAYS; a missing key leaves the MachineData
                        // default.
                        oneMachineData.m_SlotType = string.IsNullOrEmpty(sSlotType) ? MachineData.SlotType.ALLWAYS
                        : (MachineData.SlotType)Enum.Parse(typeof(MachineData.SlotType), sSlotType.ToUpper());
                    }
                }

                // The line count comes from "max_ways" for ALLWAYS, "max_lines" for LINE, and is 0
                // for any other slot type.
                if (oneMachineData.m_SlotType == MachineData.SlotType.ALLWAYS)
                    oneMachineData.m_iMaxLines = Convert.ToInt32(onemachine["max_ways"]);
                else if (oneMachineData.m_SlotType == MachineData.SlotType.LINE)
                    oneMachineData.m_iMaxLines = Convert.ToInt32(onemachine["max_lines"]);
                else
                    oneMachineData.m_iMaxLines = 0;

                // "stereotype" is parsed as given, without upper-casing.
                oneMachineData.m_IconSizeType = (MachineData.SizeType)Enum.Parse(typeof(MachineData.SizeType), onemachine.ToString("stereotype"));

                oneMachineData.m_isMachineEnable = onemachine.ToBoolean("enable");
                oneMachineData.m_isFeverGameState = false;
                oneMachineData.m_iFeverBetID = onemachine.ToInt("last_fever_game_bet_id");

                // The machine asset is deleted when its bundle file is not on disk.
                bool bIsAssetFileExisted = AstHandler.Instance.GetBundleAssetFileExists(oneMachineData.m_sMachineName);

                if (!bIsAssetFileExisted)
                {
                    AstHandler.Instance.DeleteAsset(oneMachineData.m_sMachineName);
                }

                m_MachineCtrl.m_MachineDataList.Add(oneMachineData);

                LogCtrl.Instance.AddEventTimeLogInfoOfMachine(oneMachineData.m_sMachineID);
            }

            // The work order is rebuilt: the asset check comes first when ArgsCtrl enables it,
            // then each server name that matches a WorkName in the server's order.
            WorkOrderCtrl WC = WorkOrderCtrl.Instance;
            WC.ClearOrderList();

            if (ArgsCtrl.Instance.m_isCheckAsset)
            {
                WC.m_LoadingOrder.Add(WorkOrderCtrl.WorkName.CHECKING_ASSET_COMPLECT_MESSAGE);
            }

            string[] LoadingOrder = data.ToArray<string>("loading_order");
            List<string> lstEnumNameList = new List<string>(Enum.GetNames(typeof(WorkOrderCtrl.WorkName)));

            // Names in "loading_order" that are not WorkName members are skipped, not parsed.
            for (int i = 0; i < LoadingOrder.Length; i++)
            {
                if (lstEnumNameList.Contains(LoadingOrder[i]))
                {
                    WorkOrderCtrl.WorkName type = (WorkOrderCtrl.WorkName)Enum.Parse(typeof(WorkOrderCtrl.WorkName), LoadingOrder[i]);
                    WC.m_LoadingOrder.Add(type);
                }
            }

            // The bet list is rebuilt from "line_bet", whose keys are parsed as integer bet IDs.
            DragonCtrl.s_AllBetList.Clear();
            JSON betList = data.ToJSON("line_bet");

            List<string> betKeyList = new List<string>(betList.fields.Keys);
            for (int i = 0; i < betKeyList.Count; i++)
            {
                JSON betJS = betList.ToJSON(betKeyList[i]);
                // A key that is not a number throws here and ends the parse in the catch.
                DragonCtrl.s_AllBetList.Add(new BetInfo(Convert.ToInt32(betKeyList[i])
                    , betJS.ToInt("bet_value")
                    , betJS.ToInt("unlock_level")
                    , betJS.ToInt("unlock_vip_level")));                
            }

            //整理投注線的投注順序
            DragonCtrl.s_AllBetList.Sort((BetInfo a, BetInfo b) =>
            { return a.m_iLineBet.CompareTo(b.m_iLineBet); });

            // The max bet ID from the reply is passed to CheckAndSetMaxBetID.
            bool _dpIsSetMaxBetID = m_userData.CheckAndSetMaxBetID(data.ToInt("max_bet_id"));

            DownBarLeaderBoardCtrl.Instance.DataJS = data;

            LeaderBoardMessageWindow.SetDefaultState(data.ToString("leader_board_default"));
            // The arrival event is set only when the reply includes it.
            if (data.fields.ContainsKey("event_system_on_arrival"))
            {
                SocialNoticeBroadcastCtrl.Instance.SetArrivalEvent(data.ToString("event_system_on_arrival"));
            }
        }
        catch (Exception e)
        {
            Debug.LogError("EnterMainLobbyCallback Error: " + e.ToString());
        }

        // Set after the try block, so a parse exception does not keep the lobby from loading.
        m_bReceivedEnterLobby = true;
    }

    //-----------------------------------------------------filteredLobby------------------------------------------------------------
    private void EnterHRCLobby()
    {
        // Sends ENTER_HRC_LOBBY with the same fields as the main lobby command.
        JSON sendData = new JSON();
        sendData["publish_ver"] = DeviceInfo.GameRealVersion();
        sendData["device"] = BaseFunc.GetDeviceType();

        m_NetCnct.SendCmd(CMD.ENTER_HRC_LOBBY, sendData, EnterHRCLobbyCallback);
    }
    /// <summary>
    /// Rich lobby version of the lobby parse. User and level fields are read before the try block,
    /// and the try covers the machine list, work order and bet list. This version has no asset-file
    /// check, no asset-check work entry and no arrival event.
    /// </summary>
    private void EnterHRCLobbyCallback(string sArkType, ResultStatus status, JSON cmdData, string sSN,
                                        Ark.ArkConnModule www, JSON extraLocalData)
    {
        if (status != ResultStatus.OK)
        {
            Debug.LogError(
                     "sendCmd callback: sArkType=" + sArkType +
                     " arkStatus=" + status.ToString() + " error=" + www.error
                     );
            ShowErrorMsg(ErrorType.CMD_NET_ERROR, cmdData, (int)status, www, CMD.ENTER_HRC_LOBBY);
            return;
        }

        // A status id other than 0 shows a command error and returns without marking the lobby as
        // received.
        JSON status_reply = cmdData.ToJSON("status");
        int rspId = status_reply.ToInt("id");
        if (rspId != 0)
        {
            ShowErrorMsg(ErrorType.CMD_ERROR, cmdData, rspId, www, CMD.ENTER_HRC_LOBBY);
            return;
        }

        JSON data = cmdData.ToJSON("data");

        ArgsCtrl.Instance.m_isDailyBounsVer2 = data.ToBoolean("new_daily_bonus");
        JSON userInfo = (JSON)data["user_info"];
        m_userData.m_iLv = Convert.ToInt32(userInfo["game_level"]);
        m_userData.m_dCoinNum = Convert.ToDouble(userInfo["coin"]);

        if (userInfo.fields.ContainsKey("gem"))
            m_userData.m_dGemNum = Convert.ToDouble(userInfo["gem"]);

        m_userData.m_sName = Convert.ToString(userInfo["nickname"]);
        m_userData.m_iVIPLv = Convert.ToInt32(userInfo["vip_level"]);
        m_userData.m_sCustomCountryKey = Convert.ToString(userInfo["custom_country"]);
        m_userData.m_dExpNum = Convert.ToDouble(userInfo["exp"]);

        JSON level_info = (JSON)data["level_info"];
        m_userData.m_dExpMin = Convert.ToDouble(level_info["need_exp"]);
        m_userData.m_dExpMax = Convert.ToDouble(level_info["next_exp"]);

        // The machine list is cleared before the try, so a parse error leaves only the machines
        // added so far.
        m_MachineCtrl.m_MachineDataList.Clear();
        try
        {
            MachineData oneMachineData;
            JSON[] game_list = data.ToArray<JSON>("game_list");

            for (int i = 0; i < game_list.Length; i++)
            {
                oneMachineData = new MachineData();
                JSON oneGame = game_list[i];
                string _sMachineId = Convert.ToString(oneGame["game_id"]);
                if (_sMachineId.Contains("gdk") || _sMachineId.Contains("dalverexOceanKing"))
                {
                    continue;
                }
                oneMachineData.m_sMachineID = Convert.ToString(oneGame["game_id"]);
                oneMachineData.m_sMachineName = Convert.ToString(oneGame["game_name"]);
                oneMachineData.m_isNewTag = Convert.ToBoolean(oneGame["is_using_new_tag"]);
                oneMachineData.m_sVipLockType = oneGame.ToString("vip_lock_type");
                oneMachineData.m_iVIPLockLevel = oneGame.ToInt("vip_lock_level");
                oneMachineData.m_iSortID = Convert.ToInt32(oneGame["sort_id"]);

                JSON[] specBetListArray = oneGame.ToArray<JSON>("spec_bet_list");
                for (int j = 0; j < specBetListArray.Length; j++)
                {
                    oneMachineData.m_BetInfoJS.Add(specBetListArray[j]);
                }


                oneMachineData.m_MachineEnteranceType =
                        (MachineData.MachineEntranceType)Enum.Parse(typeof(MachineData.MachineEntranceType)
                        , oneGame.ToString("type").ToUpper());

                if (oneMachineData.m_MachineEnteranceType == MachineData.MachineEntranceType.SLOT)
                {
                    if (oneGame.fields.ContainsKey("slot_type"))
                    {
                        string sSlotType = oneGame.ToString("slot_type");
                        oneMachineData.m_SlotType = string.IsNullOrEmpty(sSlotType) ? MachineData.SlotType.ALLWAYS
                        : (MachineData.SlotType)Enum.Parse(typeof(MachineData.SlotType), sSlotType.ToUpper());
                    }
                }

                if (oneMachineData.m_SlotType == MachineData.SlotType.ALLWAYS)
                    oneMachineData.m_iMaxLines = Convert.ToInt32(oneGame["max_ways"]);
                else if (oneMachineData.m_SlotType == MachineData.SlotType.LINE)
                    oneMachineData.m_iMaxLines = Convert.ToInt32(oneGame["max_lines"]);
                else
                    oneMachineData.m_iMaxLines = 0;


                oneMachineData.m_IconSizeType = (MachineData.SizeType)Enum.Parse(typeof(MachineData.SizeType), oneGame.ToString("stereotype"));

                oneMachineData.m_isMachineEnable = oneGame.ToBoolean("enable");
                oneMachineData.m_isFeverGameState = false;
                oneMachineData.m_iFeverBetID = oneGame.ToInt("last_fever_game_bet_id");

                m_MachineCtrl.m_MachineDataList.Add(oneMachineData);

                LogCtrl.Instance.AddEventTimeLogInfoOfMachine(oneMachineData.m_sMachineID);
            }

            // Only the loading order list is cleared here, with no asset-check entry added first.
            WorkOrderCtrl WC = WorkOrderCtrl.Instance;
            WC.m_LoadingOrder.Clear();

            string[] LoadingOrder = data.ToArray<string>("loading_order");
            List<string> lstEnumNameList = new List<string>(Enum.GetNames(typeof(WorkOrderCtrl.WorkName)));

            for (int i = 0; i < LoadingOrder.Length; i++)
            {
                if (lstEnumNameList.Contains(LoadingOrder[i]))
                {
                    WorkOrderCtrl.WorkName type = (WorkOrderCtrl.WorkName)Enum.Parse(typeof(WorkOrderCtrl.WorkName), LoadingOrder[i]);
                    WC.m_LoadingOrder.Add(type);
                }
            }

            DragonCtrl.s_AllBetList.Clear();
            JSON betList = data.ToJSON("line_bet");

            List<string> betKeyList = new List<string>(betList.fields.Keys);
            for (int i = 0; i < betKeyList.Count; i++)
            {
                JSON betJS = betList.ToJSON(betKeyList[i]);
                DragonCtrl.s_AllBetList.Add(new BetInfo(Convert.ToInt32(betKeyList[i])
                    , betJS.ToInt("bet_value")
                    , betJS.ToInt("unlock_level")
                    , betJS.ToInt("unlock_vip_level")));
            }

            //整理投注線的投注順序
            DragonCtrl.s_AllBetList.Sort((BetInfo a, BetInfo b) =>
            { return a.m_iLineBet.CompareTo(b.m_iLineBet); });

            bool _dpIsSetMaxBetID = m_userData.CheckAndSetMaxBetID(data.ToInt("max_bet_id"));

            DownBarLeaderBoardCtrl.Instance.DataJS = data;

            LeaderBoardMessageWindow.SetDefaultState(data.ToString("leader_board_default"));
        }
        catch (Exception e)
        {
            Debug.LogError("EnterMainLobbyCallback Error: " + e.ToString());
        }

        // Set after the try block, as in the main lobby callback.
        m_bReceivedEnterLobby = true;
    }

    /// <summary>
    /// Starts true so that FixedUpdate unloads unused assets once after StartInit.
    /// </summary>
    private bool m_bNeedUnloadUnuse = true;

    /// <summary>
    /// Bundles loaded by LoadBundleScene, unloaded in OnDestroy.
    /// </summary>
    private List<AssetBundle> m_waitUnloadList = new List<AssetBundle>();

    /// <summary>
    /// Reads the local bundle config, registers every listed asset with the bundle that holds it,
    /// removes local bundle files the config does not name, and switches bundles to the target
    /// scene. The static done flag is set only when all of this finishes.
    /// </summary>
    private IEnumerator LoadBundleData()
    {
        BundleCtrl.Instance.ResetAstBundleData();
        List<string> _sBundleTagList = AstHandler.Instance.m_sCommonBundleKeyListForLobby;

        string[] sInfoTag = _sBundleTagList.ToArray();
        // The config file is the only info file read; its name also goes into the list of files to
        // keep.
        string[] sInfoTxt = new string[1] { "bundle_config.txt" };

        List<string> sAllBundleList = new List<string>(sInfoTxt);
        for (int k = 0; k < sInfoTxt.Length; k++)
        {
            string sURL = Downloader.GetLocalURL(Downloader.FileType.Bundle, sInfoTxt[k]);
            
            WWW bundle = new WWW(sURL);
            // The local file is read with WWW, which the coroutine waits for.
            yield return bundle;

            JSON bundleInfo = new JSON();

            // An empty or missing text leaves bundleInfo empty, so no bundles are registered; a
            // parse exception clears the start flag so the next tick starts this coroutine again.
            try
            {
                if (bundle != null && !string.IsNullOrEmpty(bundle.text))
                {
                    bundleInfo.serialized = bundle.text;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
                s_bIsLoadBundleDataStart = false;
                yield break;
            }

           // Each key of the config is a bundle file name.
           List<string> sBundleList = new List<string>(bundleInfo.fields.Keys);

            for (int b = 0; b < sBundleList.Count; b++)
            {
                sURL = Downloader.GetLocalURL(Downloader.FileType.Bundle, sBundleList[b]);
                string sPath = Downloader.GetLocalPath(Downloader.FileType.Bundle, sBundleList[b]);

                string[] sList = null;

                // An entry is either an object with an optional "md5" and a "list" of asset names,
                // or a plain array of asset names.
                if (bundleInfo.fields[sBundleList[b]].GetType() == typeof(JSON))
                {
                    JSON oJson = bundleInfo.ToJSON(sBundleList[b]);
                    string sMD5 = oJson.ToString("md5");

                    // The unzipping label covers the MD5 check, which hashes the whole local file.
                    if (!string.IsNullOrEmpty(sMD5))
                    {
                        if (m_TempLoadingPageRoot != null)
                            m_TempLoadingPageRoot.ShowUnzippingLabel(true);
                        DateTimer _DateTimer = new DateTimer();
                        string sFileMD5 = BaseFunc_Crypt.GetMD5HashFromFile(sPath);
                        // If the local file does not match the listed MD5, it is deleted and every
                        // listed bundle whose files are gone is downloaded again. The start flag is
                        // cleared, so once those downloads end a later tick reads the config again.
                        if(sFileMD5 != sMD5)
                        {
                            Downloader.DeleteFromLocal(Downloader.FileType.Bundle, sBundleList[b]);
                            foreach (string sID in GetDownloadBundleList())
                            {
                                if (!AstHandler.Instance.GetBundleAssetFileExists(sID))
                                    AstHandler.Instance.DeleteAsset(sID);
                            }
                            m_BundleDownloader.TriggerCommonAstDownload(GetDownloadBundleList());
                            s_bIsLoadBundleDataStart = false;
                            if (m_TempLoadingPageRoot != null)
                                m_TempLoadingPageRoot.ShowUnzippingLabel(false);
                            yield break;
                        }
                        if (m_TempLoadingPageRoot != null)
                            m_TempLoadingPageRoot.ShowUnzippingLabel(false);

                    }
                    sList = oJson.ToArray<string>("list");
                }
                else
                {
                    // Plain arrays have no MD5 and are never checked.
                    sList = bundleInfo.ToArray<string>(sBundleList[b]);
                }
                // Each asset name is registered with its bundle's URL; BundleCtrl later loads the
                // asset from that bundle.
                for (int p = 0; p < sList.Length; p++)
                {
                    BundleCtrl.Instance.AddData(sList[p], sURL);
                }
            }

            sAllBundleList.AddRange(sBundleList);
        }

        // Every bundle file under the local bundle path is passed along with the config name and
        // all keys from the config, as the list of names to keep.
        string sFilePath = Downloader.GetLocalPath(Downloader.FileType.Bundle, "");
        BaseFunc.DeleteAllFilesFromPath(sFilePath, sAllBundleList);

        // The switch happens before the done flag is set.
        BundleCtrl.Instance.ChangeBundleToTargetScene(m_LSM.TagetStatus);
        m_bSwitchLoadBundle = true;

        // From here IsBundleDone depends only on BundleCtrl finishing its own load.
        s_bIsLoadBundleDataDone = true;

        LogCtrl.Instance.SetEventEnd(EVENT_TIME_LOG_ID.LoginComplete_BundleLoaded, string.Empty);
        LogCtrl.Instance.SetEventBegin(EVENT_TIME_LOG_ID.BundleLoaded_EnterLobby);
    }

    /// <summary>
    /// Maps BundleCtrl's load rate onto the last part of the bar: 0.9825 plus 0.0175 times the
    /// rate, so 0.5 gives 0.99125 and 1 gives 1.
    /// </summary>
    private void SetLoadingBundleRate()
    {
        float f = BundleCtrl.Instance.GetLoadRate();
        float fLoading_MainEnd = 0.9825f;
        float a = 0.0175f * f;
        m_fLoadRate = fLoading_MainEnd + a;
    }

    /// <summary>
    /// When the active language differs from the language that was loaded, it instantiates the
    /// LoadMultLangSetting prefab and returns true so FixedUpdate ends that tick.
    /// </summary>
    private bool NeedReloadLangSetting()
    {
        if (MultLang.NowLangType != MultLang.OnLoadLangType)
        {
            GameObject oPrefab = Instantiate(Resources.Load("LoadMultLangSetting")) as GameObject;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Listener for AstHandler download errors, subscribed in OnEnable: an OK result hides the
    /// page's error label, and a failure shows "&lt;asset ID&gt; Error." on it.
    /// </summary>
    public void OnDownloadAssetError(AstData _AstData, bool _isOK)
    {
        // An error can come before SwitchScreen picks the page (0.2 s after init): it goes on the default (landscape) page.
        LoadingPage page = m_TempLoadingPageRoot != null ? m_TempLoadingPageRoot : LoadingPageRoot;
        if (_isOK)
        {
            page.m_ErrorLabel.enabled = false;
        }
        else
        {
            page.m_ErrorLabel.text = _AstData.m_sID + " Error.";
            page.m_ErrorLabel.enabled = true;
        }
    }
    /// <summary>
    /// Cancels the wait overlay before showing the network error, so the error popup is not left
    /// behind the overlay.
    /// </summary>
    private void ShowErrorMsg(ErrorType errType, JSON dataJson, int iErrorCode, ArkConnModule www , CMD CmdName = CMD.DEFAULT)
    {
        WaitCtrl.MonoRef.CancelWait();
        NetCnct.Instance.ShowErrorMessage(errType, dataJson, iErrorCode, www , CmdName);
    }

    /// <summary>
    /// Both the progress and the end events of the downloader go to AstLoadingHandler; each
    /// subscription has a matching removal in OnDisable.
    /// </summary>
    private void OnEnable()
    {
        m_BundleDownloader.BundleDownloadPrgsEvent += AstLoadingHandler;
        m_BundleDownloader.BundleDownloadEndEvent += AstLoadingHandler;
        BuyCtrl.s_TacoSaleInfoCallback += ReceiveTacoSaleInfo;
        AstHandler.Instance.m_OnAstDownloadError += OnDownloadAssetError;
    }
    /// <summary>
    /// Removes the same four handlers, so a disabled or destroyed host gets no more download, taco
    /// sale or error events.
    /// </summary>
    private void OnDisable()
    {
        m_BundleDownloader.BundleDownloadPrgsEvent -= AstLoadingHandler;
        m_BundleDownloader.BundleDownloadEndEvent -= AstLoadingHandler;
        BuyCtrl.s_TacoSaleInfoCallback -= ReceiveTacoSaleInfo;
        AstHandler.Instance.m_OnAstDownloadError -= OnDownloadAssetError;
    }

    /// <summary>
    /// Unloads the kept bundles with false, which keeps the assets already loaded from them, then
    /// clears download data, popups, waits and the loading flag.
    /// </summary>
    void OnDestroy()
    {
        for (int i = 0; i < m_waitUnloadList.Count; i++)
        {
            m_waitUnloadList[i].Unload(false);
            m_waitUnloadList[i] = null;
        }
        m_waitUnloadList.Clear();

        AstHandler.Instance.ClearDownloadData();
        // Clearing s_bIsLoadingScene here pairs with setting it in Awake.
        s_bIsLoadingScene = false;

        PopUpMessageCtrl.DestroyAllPopUpMessage();
        MachineDownloadManager.Instance.Reset();
        if (WaitCtrl.MonoRef != null)
        {
            WaitCtrl.MonoRef.CancelWait();
            WaitCtrl.MonoRef.CancelWaitForCreateMachine();
        }

        if (m_SendWaitSecsCoroutine != null)
        {
            StopCoroutine(m_SendWaitSecsCoroutine);
        }
    }

    /// <summary>
    /// Creates a named overlay from BundleCtrl's resources next to the loading page, scaled 1.5; it
    /// does nothing if the prefab or the page is missing.
    /// </summary>
    private void SetLoading(string strLoadingObjName)
    {
        UnityEngine.Object loadingPrefab = BundleCtrl.Instance.GetResObject(strLoadingObjName);
        if (loadingPrefab == null)
        {
            return;
        }
        if (m_TempLoadingPageRoot == null || LoadingPageRoot == null)
        {
            return;
        }

        m_LoadingGO = Instantiate(loadingPrefab) as GameObject;
        m_LoadingGO.transform.parent = m_TempLoadingPageRoot != null ? m_TempLoadingPageRoot.transform.parent : LoadingPageRoot.transform.parent;
        m_LoadingGO.transform.localPosition = Vector3.zero;
        m_LoadingGO.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        m_LoadingGO.SetActive(true);
    }

    /// <summary>
    /// Assumes m_LoadingGO exists and has a PK_Loading component.
    /// </summary>
    private void SetProgressValue(float _value)
    {
        PKTournament.PK_Loading _PK_Loading = m_LoadingGO.GetComponent<PKTournament.PK_Loading>();
        _PK_Loading.m_ProgressBar.fillAmount = _value;
    }

    /// <summary>
    /// Same assumption as SetProgressValue, for the tip text.
    /// </summary>
    private void SetLoadingTips( string _value )
    {
        PKTournament.PK_Loading _PK_Loading = m_LoadingGO.GetComponent<PKTournament.PK_Loading>();
        _PK_Loading.m_TipLabel.text = _value;
    }

    /// <summary>
    /// PK machine start: shows the tournament overlay, then either starts the game at once or
    /// leaves a flag for FixedUpdate to join the round first. Without a PKTourCtrl it only logs,
    /// and the machine start is never received.
    /// </summary>
    private void PKProccess()
    {
        if (PKTournament.PKTourCtrl.Instance != null)
        {
            SetPKLoading();
            if (!PKTournament.PKTourCtrl.Instance.NeedJoinRound())
            {
                m_bPKNeedJoinRound = false;
                PKStartGame(DragonCtrl.s_sNowMachineID, PKTournament.PKTourCtrl.Instance.GetBattleID());
            }
            else
            {
                m_bPKNeedJoinRound = true;
            }
        }
        else
        {
            Debug.LogError("PKTourCtrl 不存在，請相關人員檢查設定!!!!!");
            return;
        }
    }

    /// <summary>
    /// Creates the tournament overlay from BundleCtrl's resources; returns without an overlay when
    /// the page is not chosen yet or the prefab is missing.
    /// </summary>
    private void SetPKLoading()
    {
        if (m_TempLoadingPageRoot == null || LoadingPageRoot == null)
        {
            return;
        }
        UnityEngine.Object loadingPrefab = BundleCtrl.Instance.GetResObject("LoadingPage_Tournament");
        if (loadingPrefab == null)
        {
            return;
        }

        m_LoadingGO = Instantiate(loadingPrefab) as GameObject;
        m_LoadingGO.transform.parent = m_TempLoadingPageRoot != null ? m_TempLoadingPageRoot.transform.parent : LoadingPageRoot.transform.parent;
        m_LoadingGO.transform.localPosition = Vector3.zero;
        m_LoadingGO.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        m_LoadingGO.SetActive(true);
    }
    /// <summary>
    /// Only the PK and arena states have an overlay bar; every other state leaves it alone.
    /// </summary>
    private void SetProgressBar(float _value)
    {
        if (DragonCtrl.MachineState == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY)
        {
            PKTournament.PK_Loading _PK_Loading = m_LoadingGO.GetComponent<PKTournament.PK_Loading>();
            _PK_Loading.m_ProgressBar.fillAmount = _value;
        }
        else if (DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY)
        {
            ArenaLoading _ArenaLoading = m_LoadingGO.GetComponent<ArenaLoading>();
            _ArenaLoading.SetRate(_value);
        }
    }

    /// <summary>
    /// Sets the overlay label for PK or arena, like SetProgressBar.
    /// </summary>
    private void SetLoadingLabel(string _value)
    {
        if (DragonCtrl.MachineState == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY)
        {
            PKTournament.PK_Loading _PK_Loading = m_LoadingGO.GetComponent<PKTournament.PK_Loading>();
            _PK_Loading.m_TipLabel.text = _value;
        }
        else if (DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY)
        {
            ArenaLoading _ArenaLoading = m_LoadingGO.GetComponent<ArenaLoading>();
            _ArenaLoading.SetProgressLabel(_value);
        }
    }

    /// <summary>
    /// Reply to the PK join request. A network error shows a message; a status id other than 0 or
    /// missing data is only logged. Either way the PK start is not sent, so the machine stays
    /// unloaded.
    /// </summary>
    private void ReceivedJoinRound(string arkType, ResultStatus status, JSON arkData, string sn, ArkConnModule www, JSON extraLocalData)
    {
        if (status != ResultStatus.OK || arkData == null)
        {
            Debug.LogError("伺服器回傳異常,處理一下錯誤訊息status:" + status);
            ShowErrorMsg(ErrorType.CMD_NET_ERROR, arkData, (int)status, www, CMD.PK_JOIN_ROUND);
            return;
        }

        JSON status_reply = arkData.ToJSON("status");
        int _Id = status_reply.ToInt("id");
        string _sMsg = status_reply.ToString("msg");

        JSON _data = arkData.ToJSON("data");
        if (_Id != 0 || _data == null)
        {
            Debug.LogError("伺服器回傳異常,跳錯誤or返回大廳" + "-" + _sMsg);
            return;
        }

        PKStartGame(DragonCtrl.s_sNowMachineID, PKTournament.PKTourCtrl.Instance.GetBattleID());
    }

    /// <summary>
    /// Sends the PK start: Old and NonSlot modules send PK_START_GAME to StartGameCallback, and
    /// GameEx asks MachineHostEx and waits for StartGameExCallBack.
    /// </summary>
    private void PKStartGame(string strMachineID, string strBattleID)
    {
        m_bReceivedEnterMachine = false;
        JSON sendData = new JSON();
        sendData["game_id"] = strMachineID;
        sendData["select_bet_id"] = DragonCtrl.s_iInitBetID;
        sendData["publish_ver"] = DeviceInfo.GameRealVersion();
        // The battle ID from PKTourCtrl goes out with the usual start fields.
        sendData["pk_battle_id"] = strBattleID;

        if (ALLAVEX.GameData.Instance.OnCheckNewMainGameHostEx(DragonCtrl.s_sNowMachineID) == ALLAVEX.GameData.ModuleType.Old ||
            ALLAVEX.GameData.Instance.OnCheckNewMainGameHostEx(DragonCtrl.s_sNowMachineID) == ALLAVEX.GameData.ModuleType.NonSlot)
        {
            m_NetCnct.SendCmd(CMD.PK_START_GAME, sendData, StartGameCallback);
        }
        else if (ALLAVEX.GameData.Instance.OnCheckNewMainGameHostEx(DragonCtrl.s_sNowMachineID) == ALLAVEX.GameData.ModuleType.GameEx)
        {
            MachineHostEx.Instance.StartGameExAction = StartGameExCallBack;
            MachineHostEx.Instance.OnSendPKStartGameExCmd(sendData);
        }
    }

    /// <summary>
    /// Arena machine start: sends the start command first, then shows the arena overlay, taken from
    /// BundleCtrl's resources or from Resources when the bundle lacks it.
    /// </summary>
    private void ArenaProccess()
    {
        ArenaStartGame(ArenaCtrl.s_monoRef.m_strEnterRoomID, ArenaCtrl.s_monoRef.m_strEnterSeatSn, DragonCtrl.s_sNowMachineID);
        if (m_TempLoadingPageRoot == null || LoadingPageRoot == null)
        {
            return;
        }
        string strObjName = "ArenaLoading";

        UnityEngine.Object loadingPrefab = null;

        loadingPrefab = BundleCtrl.Instance.GetResObject(strObjName);
        if (loadingPrefab == null)
        {
            loadingPrefab = Resources.Load(strObjName);
        }

        if (loadingPrefab == null)
        {
            return;
        }
        m_LoadingGO = Instantiate(loadingPrefab) as GameObject;
        m_LoadingGO.transform.parent = m_TempLoadingPageRoot != null ? m_TempLoadingPageRoot.transform.parent : LoadingPageRoot.transform.parent;
        m_LoadingGO.transform.localPosition = Vector3.zero;
        m_LoadingGO.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        m_LoadingGO.SetActive(true);
    }

    /// <summary>
    /// Sends the arena start with the room, seat and game IDs: Old and NonSlot modules through
    /// ARENA_START_GAME, and GameEx through MachineHostEx.
    /// </summary>
    private void ArenaStartGame(string strRoomdID, string strSeat,string strGameID)
    {
        m_bReceivedEnterMachine = false;

        if (ALLAVEX.GameData.Instance.OnCheckNewMainGameHostEx(DragonCtrl.s_sNowMachineID) == ALLAVEX.GameData.ModuleType.Old ||
            ALLAVEX.GameData.Instance.OnCheckNewMainGameHostEx(DragonCtrl.s_sNowMachineID) == ALLAVEX.GameData.ModuleType.NonSlot)
        {
            JSON sendData = new JSON();
            sendData["room_id"] = strRoomdID;
            sendData["seat_sn"] = strSeat;
            sendData["game_id"] = strGameID;
            sendData["publish_ver"] = DeviceInfo.GameRealVersion();
        
            m_NetCnct.SendCmd(CMD.ARENA_START_GAME, sendData, StartGameCallback);
        }
        else if (ALLAVEX.GameData.Instance.OnCheckNewMainGameHostEx(DragonCtrl.s_sNowMachineID) == ALLAVEX.GameData.ModuleType.GameEx)
        {
            MachineHostEx.Instance.StartGameExAction = StartGameExCallBack;
            MachineHostEx.Instance.OnSendArenaStartGameExCmd(strRoomdID, strSeat, strGameID);
        }
    }
}
