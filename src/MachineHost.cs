/*
 * Connects a slot machine scene to the game kit's round lifecycle and keeps the app's top bar,
 * player data, jackpot displays and pop-ups in step with each spin. GDKLinker events drive the
 * flow: InvokeService marks a request as pending, ResponseResult stores the new balance and
 * experience and caches any big-win, level-up or jackpot data, RoundStarted shows the bet as
 * spent, and RoundEnded feeds the achievement counter. RoundPresent then either hands the round to
 * m_EventRoundPresend subscribers or calls ShowServerResult, which schedules one presentation by
 * priority. Finish callbacks from those pop-ups chain into the next presentation or call
 * GDKLinker.Instance.SetRoundPresented. The static s_monoRef and the static bonus-scene JSON
 * caches hold state beyond this component's own fields, and ClearStaticData resets those caches.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using Ark;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using DragonU3DSDK.Network.API.Cocoslib;
using DragonU3DSDK;
using Machine.JP;
using System.Linq;

/// <summary>
/// A scene-level component that other code reaches through MonoRef while it is alive.
/// </summary>
public class MachineHost : MonoBehaviour
{
    /// <summary>
    /// When this has subscribers, RoundPresent returns their result and skips ShowServerResult. For
    /// a multicast delegate that returns bool, only the last subscriber's return value reaches the
    /// caller.
    /// </summary>
    public event BoolJSONCallBack m_EventRoundPresend;
    /// <summary>
    /// Raised when GDKLinker reports that win counting has started, passing the same JSON through
    /// unchanged.
    /// </summary>
    public event VoidJSONCallBack m_EventWinCountingStart;

    /// <summary>
    /// Awake sets this and OnDestroy clears it, so it is null before the scene's host wakes and
    /// after it is destroyed.
    /// </summary>
    private static MachineHost s_monoRef = null;
    public static MachineHost MonoRef
    {
        get { return s_monoRef; }
    }

    public TutorialMachineMono m_TutorialMachineMono;
    public UILabel m_LoadingLabel;
    public UISprite m_LoadingbarSP;

    public Transform m_MultiJPRoot;

    private string m_sLog = string.Empty;
    /// <summary>
    /// Grows by one line, holding the running m_dWin, for each counted response, but only while
    /// m_bIsRecord is true.
    /// </summary>
    private string m_sLogWin = string.Empty;

    private double m_dTotalTime = 0;
    private int m_iTotalTimes = 0;
    /// <summary>
    /// Static, so it carries over between host instances. Each response that holds a "game" node
    /// recomputes it. While it is true, ResponseResult skips experience updates and RoundPresent
    /// skips bet-list recovery.
    /// </summary>
    private static bool s_bFreeFeverBonus = false;

    private double m_dThisTime = 0.0f;
    /// <summary>
    /// InvokeService resets this timer and Update compares it against the configured net-status
    /// delay, so it measures how long the current request has been pending.
    /// </summary>
    private static DateTimer s_timer = new DateTimer();

    /// <summary>
    /// Holds the server's "spin_delay" converted from milliseconds to seconds.
    /// </summary>
    private float m_fDelayTime = 0.0f;
    private bool m_bJustRecoverySuccess = false;

    /// <summary>
    /// ResponseResult sets this when the server returns a balance, and ShowServerResult clears it.
    /// In between, RoundEnded and RoundPresent use it to push the new balance to the top bar early.
    /// </summary>
    private bool m_bIsBalanceReturn = false;
    /// <summary>
    /// True from RoundStarted until RoundPresent finishes with the round. IsPlaying reads it.
    /// </summary>
    private bool m_bIsSpining = false;
    private bool m_bIsFeature = false;
    /// <summary>
    /// Set once by MachineBuildDone. Until then IsPlaying reports true.
    /// </summary>
    private bool m_bIsLoadAndRecoveryDone = false;
    private bool m_isTriggerReviewGame = false;
    /// <summary>
    /// Survives from one round to the next: if the previous ShowServerResult scheduled a
    /// presentation, the next one uses a 0.1 s delay instead of the configured interval.
    /// </summary>
    private bool m_bShouldPresent = false;

    /// <summary>
    /// These four caches hold the whole "data" object of a response, not just the sub-node. The
    /// Show methods pull out the sub-node they need and then null the cache.
    /// </summary>
    private JSON m_BigWinJson = null;
    private JSON m_LevelUpJson = null;
    private JSON m_JackpotJson = null;
    private JSON m_JackpotShareWinJson = null;

    /// <summary>
    /// Used in Start as the wait value when the machine starts in a fever state. Otherwise 0.1 s is
    /// used.
    /// </summary>
    private const float c_fAutoSpinInterval = 2.0f;
    private const float c_fShowMachineInterval = 0.3f;
    private const float c_fTriggerRecovery = 0.3f;
    private int m_iResendTiems = 0;
    private const int c_iResendTiemsMax = 2;
    /// <summary>
    /// If a coroutine is stored here, OnDestroy stops it.
    /// </summary>
    private Coroutine m_SendWaitSecsCoroutine = null;
    /// <summary>
    /// Guards Update so that ShowNetStatus is called once per change, not once per frame.
    /// </summary>
    private bool m_bIsShowNetStatus = false;
    private bool m_bIsInvoking = false;
    /// <summary>
    /// RoundStarted clears this. ShowServerResult sets it when the taco pop-up fires, which limits
    /// that check to one firing per round.
    /// </summary>
    private bool m_bCheckedTacoThisRound = false;
    /// <summary>
    /// Coin balance captured at RoundStarted, before the response updates m_user. The taco check
    /// compares it with the new balance.
    /// </summary>
    private double m_dUserPreCoin = 0;

    private bool m_bIsRecord = false;
    /// <summary>
    /// m_iTimes counts responses that carried "win_amount". m_dWin sums the net result of those
    /// responses over the life of this host.
    /// </summary>
    private int m_iTimes = 0;
    private double m_dWin = 0;
    private double m_dTotalBet = 0;
    private int m_iBetID = 0;

    /// <summary>
    /// These per-round flags are set by the matching GDK events. RoundPresent clears the responded,
    /// started and ended flags at the end of each round.
    /// </summary>
    private bool m_bHasResponsed = false;
    private bool m_bHasRoundStarted = false;
    private bool m_bHasRecoveryStatus = false;
    private bool m_bHasRoundEnded = false;
    private bool m_bHasPresented = false;
    private bool m_bHasShowWin = false;
    private bool m_bReceivedCmtBet = false;
    private bool m_bReceivedCmtSpin = false;
    private bool m_bWrongRecovery = false;
    private int m_iSpinSN = 0;

    /// <summary>
    /// While true, StartMultiJPRolling stops and JackpotFinish skips its share-win and big-win
    /// chain. JackpotMiniGameFinish clears it.
    /// </summary>
    private bool m_isJpMiniGaming = false;
    /// <summary>
    /// Filled per spin: RoundStarted sets the bet, ResponseResult sets the win and the flag, and
    /// AchievementCalculator consumes and zeroes them.
    /// </summary>
    private bool m_isAchievementThisSpin = false;
    private double m_dAchievementWin = 0;
    private double m_dAchievementBet = 0;
    /// <summary>
    /// Created by CreateMultiJP. StartMultiJPRolling drops it when all three jackpot pools read
    /// zero.
    /// </summary>
    private Machine.JP.TopBarJP multiJPTopBar = null;
    /// <summary>
    /// Total bet of the latest round, passed to the taco pop-up check.
    /// </summary>
    private double m_dLastTotalBet = 0;
    private bool m_bCleanRecovery = true;
    private Timer m_PushTimer = new Timer();

    private UserData m_user = UserData.Instance;

    /// <summary>
    /// These static caches are set only when a response's game node contains "bonus_map". Because
    /// they are static, they outlive this instance until they are shown or ClearStaticData runs.
    /// </summary>
    private static JSON s_BonusSceneBigWinJson = null;
    public static JSON GetStaticBonusSceneLevelUpJson()
    {
        return s_BonusSceneLevelUpJson;
    }

    public static JSON GetStaticBonusSceneJackpotJson()
    {
        return s_BonusSceneJackpotJson;
    }
    private static JSON s_BonusSceneLevelUpJson = null;
    private static JSON s_BonusSceneJackpotJson = null;

    /// <summary>
    /// Drops all three static bonus-scene caches. The instance caches and s_bFreeFeverBonus are
    /// left unchanged.
    /// </summary>
    public static void ClearStaticData()
    {
        s_BonusSceneBigWinJson = null;
        s_BonusSceneLevelUpJson = null;
        s_BonusSceneJackpotJson = null;
    }

    /// <summary>
    /// Sets s_bFreeFeverBonus to true when the game state reports fever, bonus, scatter, or free
    /// spins still remaining. A missing or null "game_state" resets it to false. An exception is
    /// logged and leaves the flag at its previous value.
    /// </summary>
    public static void SetFreeFeverBonus(JSON gameJS)
    {
        try
        {
            if (!gameJS.fields.ContainsKey("game_state"))
            {
                s_bFreeFeverBonus = false;
                return;
            }

            JSON gameStateJS = gameJS.ToJSON("game_state");
            if (gameStateJS == null)
            {
                s_bFreeFeverBonus = false;
                return;
            }

            bool isFever = gameStateJS.ToInt("is_fever") > 0 ? true : false;
            bool isBonus = gameStateJS.ToInt("is_bonus") > 0 ? true : false;
            // Remaining free spins count as scatter. For example, total_free_spins 10 and
            // current_free_spin 3 gives 10 > 3, so isScatter is true even if is_scatter is 0.
            bool isScatter = (gameStateJS.ToInt("is_scatter") > 0 || gameStateJS.ToInt("total_free_spins") > gameStateJS.ToInt("current_free_spin")) ? true : false;

            // The "free_game" notice goes out only when the flag rises from false to true through
            // scatter, so a run of free-spin responses sends it once.
            if (isScatter && !s_bFreeFeverBonus && InGameCommunity.InGameRoomSystem.Instance != null && InGameCommunityCtrl.Instance.InGameCommunitySwitch)
            {
                InGameCommunity.InGameRoomSystem.Instance.SendNoticeUserStatusToSocket(UserData.Instance.m_sArkID, "free_game");
            }

            s_bFreeFeverBonus = isFever || isBonus || isScatter;
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.ToString());
        }
    }

    public bool GetIsFreeFeverBonus()
    {
        return s_bFreeFeverBonus;
    }

    /// <summary>
    /// True until the load and recovery are finished, and again during each spin.
    /// </summary>
    public bool IsPlaying
    {
        get
        {
            return !m_bIsLoadAndRecoveryDone || m_bIsSpining;
        }
    }

    public bool IsLoaded
    {
        get
        {
            return m_bIsLoaded;
        }
    }

    public bool IsJPMiniGame
    {
        get
        {
            return m_isJpMiniGaming;
        }
    }

    /// <summary>
    /// Every subscription here is mirrored in UnregisteredEvent, which OnDisable calls. Adding a
    /// handler here without removing it there would leave this host attached to static events after
    /// it is gone.
    /// </summary>
    void OnEnable()
    {
        VipUpgradeMessageWindow.s_ShowCallback += this.PopWindowShow;
        GetProductMessage.s_ShowCallback += this.PopWindowShow;
        BuyCoinWindow.s_ShowCallback += this.PopWindowShow;
        SettingMessageWindow.s_ShowCallback += this.PopWindowShow;
        FeedbackWindow.s_ShowCallback += this.PopWindowShow;
        JackpotWinnerHistoryWindow.s_ShowCallback += this.PopWindowShow;
        FlashSalePage.s_ShowCallback += this.PopWindowShow;
        ProfileMessageWindow.s_ShowCallback += this.PopWindowShow;
        SolleZa.EventSystemMessageWindow.s_ShowCallback += this.PopWindowShow;
        SliceInputHandler.s_SliceCallback += this.DoSlice;
        BigWinMessage.s_FinishCallback += this.BigWinFinish;
        LvUpMessage.s_FinishCallback += this.LvUpFinish;
        JackPotWinMsg.s_FinishCallback += this.JackpotFinish;
        GameReviewMessageWindow.s_FinishCallback += this.ReviewGameFinish;
        // TacoPopUpFinish and BuyWindowFinish listen to show callbacks, not finish callbacks.
        // Their bool parameter lets them act only when the window reports that it is hidden.
        FlashSalePage.s_ShowCallback += this.TacoPopUpFinish;
        BuyCoinWindow.s_ShowCallback += this.BuyWindowFinish;
        MiniJPGame.MiniJPGameController.s_FinishCallback += this.JackpotMiniGameFinish;
        VipUpgradeMessageWindow.s_VIPUpFinishCallback += this.VIPUpEvent;
        FlashSalePage.s_FinishCallback += this.FlashSaleFinish;
        RouletteMono.s_FinishCallback += this.FlashSaleFinish;

        GDKLinker.s_Loaded += this.Loaded;
        GDKLinker.s_RoundStarted += this.RoundStarted;
        GDKLinker.s_RoundEnded += this.RoundEnded;
        GDKLinker.s_RoundPresent += this.RoundPresent;
        GDKLinker.s_InvokeService += this.InvokeService;
        GDKLinker.s_ResponseResult += this.ResponseResult;
        GDKLinker.s_StackChange += this.StakeChanged;
        GDKLinker.s_FeatureStarted += this.FeatureStarted;
        GDKLinker.s_FeatureEnded += this.FeatureEnded;
        GDKLinker.s_SetTopBarButton += this.SetTopBarButton;
        GDKLinker.s_WinCountStarted += this.WinCountingStarted;

        PiggyBankCtrl.EventPiggyBankCreate += this.OnCreatePiggyBankObj;
    }

    /// <summary>
    /// Public, so other code can detach this host early. Calling it twice is harmless because
    /// removing an absent delegate does nothing.
    /// </summary>
    public void UnregisteredEvent()
    {
        VipUpgradeMessageWindow.s_ShowCallback -= this.PopWindowShow;
        GetProductMessage.s_ShowCallback -= this.PopWindowShow;
        BuyCoinWindow.s_ShowCallback -= this.PopWindowShow;
        SettingMessageWindow.s_ShowCallback -= this.PopWindowShow;
        FeedbackWindow.s_ShowCallback -= this.PopWindowShow;
        JackpotWinnerHistoryWindow.s_ShowCallback -= this.PopWindowShow;
        FlashSalePage.s_ShowCallback -= this.PopWindowShow;
        ProfileMessageWindow.s_ShowCallback -= this.PopWindowShow;
        SolleZa.EventSystemMessageWindow.s_ShowCallback -= this.PopWindowShow;
        SliceInputHandler.s_SliceCallback -= this.DoSlice;
        BigWinMessage.s_FinishCallback -= this.BigWinFinish;

        // BeginnersGuideShow adds this handler only when it runs. Removing it here is a no-op in
        // C# if it was never added.
        BeginnersGuide.BeginnersGuideController.s_StateTerminateCallback -= this.BeginnersGuideShowFinish;
        LvUpMessage.s_FinishCallback -= this.LvUpFinish;
        JackPotWinMsg.s_FinishCallback -= this.JackpotFinish;
        GameReviewMessageWindow.s_FinishCallback -= this.ReviewGameFinish;
        FlashSalePage.s_ShowCallback -= this.TacoPopUpFinish;
        BuyCoinWindow.s_ShowCallback -= this.BuyWindowFinish;
        MiniJPGame.MiniJPGameController.s_FinishCallback -= this.JackpotMiniGameFinish;
        VipUpgradeMessageWindow.s_VIPUpFinishCallback -= this.VIPUpEvent;
        FlashSalePage.s_FinishCallback -= this.FlashSaleFinish;
        RouletteMono.s_FinishCallback -= this.FlashSaleFinish;

        GDKLinker.s_Loaded -= this.Loaded;
        GDKLinker.s_RoundStarted -= this.RoundStarted;
        GDKLinker.s_RoundEnded -= this.RoundEnded;
        GDKLinker.s_RoundPresent -= this.RoundPresent;
        GDKLinker.s_InvokeService -= this.InvokeService;
        GDKLinker.s_ResponseResult -= this.ResponseResult;
        GDKLinker.s_StackChange -= this.StakeChanged;
        GDKLinker.s_FeatureStarted -= this.FeatureStarted;
        GDKLinker.s_FeatureEnded -= this.FeatureEnded;
        GDKLinker.s_SetTopBarButton -= this.SetTopBarButton;
        GDKLinker.s_WinCountStarted -= this.WinCountingStarted;

        PiggyBankCtrl.EventPiggyBankCreate -= this.OnCreatePiggyBankObj;
        // Also tells the piggy bank it is no longer in a game.
        if (PiggyBankCtrl.s_monoRef != null)
        {
            PiggyBankCtrl.s_monoRef.IsInGame = false;
        }
    }
    private void OnDisable()
    {
        UnregisteredEvent();
    }

    /// <summary>
    /// Registers the singleton and marks the app as being in a machine before any other component's
    /// Start can query it. It shows a recovery pop-up if a fever state carried over, and starts
    /// jackpot polling and entry logging.
    /// </summary>
    void Awake()
    {
        s_monoRef = this;
        DragonCtrl.State = DragonCtrl.DragonState.MACHINE;
        if (DragonCtrl.s_NowMachineFeverState != DragonCtrl.FeverState.NONE)
        {
            PopUpMessageCtrl.ShowMachineEffectPopUpMessage(PopUpMessageCtrl.MachineEffectMessageType.RECOVERY_MESSAGE, null, true, true, null);
        }
        JackpotNumberCount.MonoRef.SetRepeatGetJackPotInfo();
        LogCtrl.Instance.SendEnterGameEventToParner();
        string sEventName = "Slot_" + DragonCtrl.s_sNowMachineID;
        LogCtrl.Instance.SendEventToPartner(sEventName, string.Empty, 0.0f, false);
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.ENTER_SLOT_MACHINE, sEventName, string.Empty, true);

        // The slot guide step is set up only for a player with zero experience who came from the
        // normal lobby with the guide controller active.
        if (UserData.Instance.m_dExpNum == 0
            && BeginnersGuide.BeginnersGuideController.MonoRef != null
            && BeginnersGuide.BeginnersGuideController.MonoRef.enabled
            && DragonCtrl.MachineState == DragonCtrl.DragonState.LOBBY)
        {
            BeginnersGuide.BeginnersGuideController.MonoRef.SetUpSlotMachineGuideStep();
        }

        //mark logic
        if (!Local.HasKey(SaveType.HAVE_ENTER_SLOT))
        {
            // The HasKey check means the flag is written only once, on the first machine entry.
            Local.SetInt(SaveType.HAVE_ENTER_SLOT, 1);
        }
    }

    /// <summary>
    /// Besides clearing the singleton, this stops any pending send coroutine and clears arena data
    /// when the host is torn down in the arena state.
    /// </summary>
    private void OnDestroy()
    {
        s_monoRef = null;
        if (m_SendWaitSecsCoroutine != null)
        {
            StopCoroutine(m_SendWaitSecsCoroutine);
        }

        if (DragonCtrl.State == DragonCtrl.DragonState.ARENA_LOBBY && Arena.ArenaCtrl.s_monoRef != null)
        {
            Debug.Log("MachineHost - ArenaCtrl CleanData");
            Arena.ArenaCtrl.s_monoRef.CleanData();
        }
    }

    /// <summary>
    /// Sets up the top bar from the cached player data. It then picks the starting bet from
    /// s_iInitBetID, pushes the level- and VIP-filtered bet list to the game kit, and starts the
    /// lobby-only extras.
    /// </summary>
    void Start()
    {
        if (TopBarMainRoot.Instance != null)
        {
            TopBarMainRoot.Instance.ChangeTopBarType();
            TopBarMainRoot.Instance.UpdateExpBarLevel(m_user.m_iLv);
            TopBarMainRoot.Instance.UpdateExpBarExp(m_user.m_dExpMin, 0, m_user.m_dExpNum, m_user.m_dExpMax);
            TopBarMainRoot.Instance.UpdateCoinBank(m_user.m_dCoinNum);
        }


        // The jackpot threshold bet comes from the machine's own minimum bet only for JACKPOT-type
        // machines in the normal lobby. The rich lobby uses the HRC_LAYER_A top-bar minimum
        // instead.
        if (TopbarJackpotScreen.MonoRef != null)
        {
            TopbarJackpotScreen.MonoRef.m_JackpotSill.CreatJackpotSill();
            if (DragonCtrl.MachineState == DragonCtrl.DragonState.LOBBY)
            {
                if (JackpotNumberCount.MonoRef.GetJackpotType(DragonCtrl.s_sNowMachineID) == JackpotType.JACKPOT)
                {
                    double dJackpotSill = JackpotNumberCount.MonoRef.GetMinBet(DragonCtrl.s_sNowMachineID);
                    TopbarJackpotScreen.MonoRef.m_JackpotSill.SillTotalBet = dJackpotSill;
                }
            }
            else if (DragonCtrl.MachineState == DragonCtrl.DragonState.RICH_LOBBY)
            {
                double dJackpotSill = JackpotNumberCount.MonoRef.GetTopbarMinBet(JackpotType.HRC_LAYER_A);
                TopbarJackpotScreen.MonoRef.m_JackpotSill.SillTotalBet = dJackpotSill;
            }
        }

        float fWaitSecs = DragonCtrl.s_NowMachineFeverState != DragonCtrl.FeverState.NONE ? c_fAutoSpinInterval : 0.1f;

        MonitorSys.MonoRef.StartRecord();

        TreasureBowlCtrl.Instance.SendGetTreasureBowl(false);

        CreateMultiJP();

        // Finds the list position of the initial bet ID and falls back to index 0 if it is
        // missing. For example, IDs [3, 5, 8] with an initial ID of 5 give index 1.
        int iFirstBetIndex = 0;
        for (int i = 0; i < DragonCtrl.s_MachineBetList.Count; i++)
        {
            if (DragonCtrl.s_MachineBetList[i].m_iID == DragonCtrl.s_iInitBetID)
            {
                iFirstBetIndex = i;
                break;
            }
        }

        var sceneData = ALLAVEX.GameData.Instance.sceneData;
        var playerData = ALLAVEX.PlayerData.Instance;

        // The bet list handed to the game kit is derived from the player's level and VIP level, so
        // it must be rebuilt whenever either of them changes. LvUpShow and VIPUpEvent do that.
        List<BetInfo> bets = GDKLinker.Instance.MakeGameUseBet(DragonCtrl.s_MachineBetList, m_user.m_iLv, m_user.m_iVIPLv);
        GDKLinker.Instance.UpdateBetData(bets);

        DragonCtrl.s_dLineBetValue = DragonCtrl.s_MachineBetList[iFirstBetIndex].m_iLineBet;

        var gameState = ALLAVEX.GameData.Instance;
        gameState.sceneData.BetIndex = iFirstBetIndex;
        // Read back after BetIndex is set so that DragonCtrl holds the total for the chosen index.
        DragonCtrl.s_dTotalBet = gameState.CurrentTotalBet;

        SetTopBarButtonEnable(false);

        //將上限設最大，使預設讀取進遊戲為最高押注倍率
        ALLAVEX.GameData.Instance.sceneData.Lines = DragonCtrl.s_iMaxLines;
        ALLAVEX.GameData.Instance.sceneData.LinesMax = DragonCtrl.s_iMaxLines;
        // The result handler, piggy bank and extra-times display exist only in the normal and rich
        // lobbies, not in PK or arena play.
        if (DragonCtrl.MachineState == DragonCtrl.DragonState.LOBBY || DragonCtrl.MachineState == DragonCtrl.DragonState.RICH_LOBBY)
        {
            if (LGResultHandler.s_monoRef != null)
            {
                LGResultHandler.s_monoRef.SetToShowResult();
            }
            PiggyBankCtrl.s_monoRef.SendPiggyBankInfo(true);

            if (SlotGDK.Instance.Event_ExtraTimes != null)
            {
                SlotGDK.Instance.Event_ExtraTimes(ALLAVEX.GameData.Instance.ExtraTimes, ALLAVEX.GameData.Instance.ExtraLevel);
            }
        }
    }

    /// <summary>
    /// Builds the multi-jackpot top bar only for GRAND-type machines in the normal or rich lobby.
    /// It instantiates the bundled prefab under m_MultiJPRoot, sets its minimum bet and starts the
    /// rolling update. JackpotShow also calls it to rebuild the bar if it was dropped.
    /// </summary>
    void CreateMultiJP()
    {
        if (DragonCtrl.MachineState != DragonCtrl.DragonState.LOBBY &&
            DragonCtrl.MachineState != DragonCtrl.DragonState.RICH_LOBBY)
        {
            return;
        }

        if (JackpotNumberCount.MonoRef.GetJackpotType(DragonCtrl.s_sNowMachineID) == JackpotType.GRAND)
        {
            GameObject multiJPObject = BundleCtrl.Instance.GetResObject("MachineMultiJP") as GameObject;
            if (multiJPObject != null && m_MultiJPRoot != null)
            {
                GameObject go = MonoBehaviour.Instantiate(multiJPObject) as GameObject;
                go.transform.parent = m_MultiJPRoot;
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = new Vector3(0, -153f, 0);
                multiJPTopBar = go.GetComponent<Machine.JP.TopBarJP>();

                // The cast drops any fractional part of the minimum bet before it reaches the top
                // bar.
                int minBetRequired = (int)JackpotNumberCount.MonoRef.GetMinBet(DragonCtrl.s_sNowMachineID);
                if (multiJPTopBar != null)
                {
                    multiJPTopBar.SetMinBetRequired(minBetRequired);
                }

                StartCoroutine(StartMultiJPRolling());
            }
        }
    }

    /// <summary>
    /// Pushes the current grand, major and minor pool values to the bar every 0.025 s, about 40
    /// times a second. It stops when a jackpot mini game starts or the bar reference is gone. All
    /// three pools at zero drop the reference, so the loop ends after one more wait.
    /// </summary>
    IEnumerator StartMultiJPRolling()
    {
        while (!m_isJpMiniGaming)
        {
            if (multiJPTopBar == null)
            {
                break;
            }

            double _grand = JackpotNumberCount.MonoRef.GetCoin(DragonCtrl.s_sNowMachineID, JackpotType.GRAND);
            double _major = JackpotNumberCount.MonoRef.GetCoin(DragonCtrl.s_sNowMachineID, JackpotType.MAJOR);
            double _minor = JackpotNumberCount.MonoRef.GetCoin(DragonCtrl.s_sNowMachineID, JackpotType.MINOR);
            multiJPTopBar.UpdateAccPrize(_grand, _major, _minor);

            if (_grand == 0 && _major == 0 && _minor == 0)
            {
                multiJPTopBar = null;
            }

            yield return new WaitForSeconds(0.025f);
        }
    }

    /// <summary>
    /// Only GRAND-type machines with a live multi-jackpot bar get the minimum-bet check.
    /// </summary>
    void CheckMultiJPMinBetRequired(int _iTotalBat)
    {
        if (JackpotNumberCount.MonoRef.GetJackpotType(DragonCtrl.s_sNowMachineID) == JackpotType.GRAND && multiJPTopBar != null)
        {
            multiJPTopBar.CheckMinBetRequired(_iTotalBat);
        }
    }

    /// <summary>
    /// Shows the network indicator once a request has been pending longer than the configured
    /// duration. It hides the indicator as soon as that condition no longer holds, for example when
    /// ResponseResult clears m_bIsInvoking.
    /// </summary>
    void Update()
    {
        if (m_bIsInvoking && s_timer.IsAbove(ArgsCtrl.Instance.m_fShowNetStatusDuring, false))
        {
            if (TopBarManager.MonoRef != null && !m_bIsShowNetStatus)
            {
                TopBarManager.MonoRef.ShowNetStatus(true);
                m_bIsShowNetStatus = true;
            }
        }
        else if (m_bIsShowNetStatus)
        {
            m_bIsShowNetStatus = false;
            if (TopBarManager.MonoRef != null)
            {
                TopBarManager.MonoRef.ShowNetStatus(false);
            }
        }
    }

    public void BalanceInsufficient(JSON values)
    {
        if (values["balance"] == null || values["stake"] == null)
        {
            return;
        }
        double dBalance = values.ToDouble("balance");
        double dStake = values.ToDouble("stake");
    }

    /// <summary>
    /// Only errors marked fatal produce a pop-up, and that pop-up always uses the fixed
    /// machine-init error info.
    /// </summary>
    void Error(JSON values)
    {
        int iCode = values.ToInt("code");
        string sMessage = values.ToString("message");
        bool bFatal = values.ToBoolean("fatal");
        if (bFatal)
        {
            PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.MACHINE_ERROR_MESSAGE, new ErrorInfo(ErrorType.CLIENT_PROTECT, (int)APIErrorCode.MACHINE_INIT_ERR, null, CMD.DEFAULT), true);
        }
    }

    /// <summary>
    /// When a feature starts, this closes the extra-times display, locks the top-bar buttons,
    /// forces the coin bank to the current balance, pauses HUD updates and slides the community
    /// table out.
    /// </summary>
    void FeatureStarted(JSON values)
    {
        if (ALLAVEX.GameData.Instance.ExtraTimes > 0 && SlotGDK.Instance.Event_ExtraClose != null)
        {
            SlotGDK.Instance.Event_ExtraClose();
        }
        m_bIsFeature = true;
        SetTopBarButtonEnable(false);
        TopBarMainRoot.Instance.UpdateCoinBank(m_user.m_dCoinNum, true);
        SetHUDUpdate(false);
        if (InGameCommunity.InGameRoomSystem.Instance != null && InGameCommunityCtrl.Instance.InGameCommunitySwitch)
        {
            InGameCommunity.InGameRoomSystem.Instance.HandleTableSlideOut(false, true);
        }
    }

    /// <summary>
    /// Only HUD updates resume here. The top-bar buttons come back through SetTopBarButton or
    /// ShowServerResult.
    /// </summary>
    void FeatureEnded(JSON values)
    {
        m_bIsFeature = false;
        SetHUDUpdate(true);
    }

    public bool GetIsFeature()
    {
        return m_bIsFeature;
    }

    public bool GetWinEffectIsPlaying()
    {
        return GDKLinker.Instance.GetWinEffectIsPlaying();
    }

    void SetTopBarButton(JSON values)
    {
        bool bEnable = values.ToBoolean("enable");
        SetTopBarButtonEnable(bEnable);
    }

    private bool m_bIsLoaded = false;
    /// <summary>
    /// Runs when the game kit reports the machine is loaded. PK and arena modes first override the
    /// bet and coin display from their own controllers. Input is enabled only in normal mode, then
    /// load completion is recorded, the jackpot threshold is checked and the timing spans are
    /// closed.
    /// </summary>
    void Loaded(JSON values)
    {
        if (DragonCtrl.MachineState == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY)
        {
            GDKLinker.Instance.SetBetIDByBetValue(PKTournament.PKTourCtrl.Instance.GetBattleBet());
            // In PK tournaments the coin display is set to the current total bet, not to the
            // player's balance.
            GDKLinker.Instance.UpdateCoin(ALLAVEX.GameData.Instance.CurrentTotalBet);
        }
        else if (DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY)
        {
            GDKLinker.Instance.SetBetID(DragonCtrl.s_iInitBetID);
            GDKLinker.Instance.UpdateCoin(Arena.ArenaCtrl.s_monoRef.GetBalance());
        }

        bool isAutoSpin = values.ToBoolean("is_auto_spin");
        int iMode = values.ToInt("mode");
        SlotPlayMode vSlotPlayMode = (SlotPlayMode)iMode;
        SetInputEnable((vSlotPlayMode == SlotPlayMode.Normal));

        MachineBuildDone();

        var gameData = ALLAVEX.GameData.Instance;
        DragonCtrl.s_dTotalBet = gameData.CurrentTotalBet;
        CheckJackpotSill(DragonCtrl.s_sNowMachineID, (int)DragonCtrl.s_dTotalBet);

        m_bIsLoaded = true;

        if (ALLAVEX.InputHandler.MonoRef != null)
        {
            ALLAVEX.InputHandler.MonoRef.SetLeagueHintEnable(DragonCtrl.s_isLeagueHintEnable);
        }
        else if (TopBarManager.MonoRef != null)
        {
            TopBarManager.MonoRef.SetLeagueHintEnable(DragonCtrl.s_isLeagueHintEnable);
        }

        // Closes the selection and download timing spans and opens GameInited_Spin, which
        // RoundStarted closes on the first spin.
        LogCtrl.Instance.SetEventEnd(EVENT_TIME_LOG_ID.SelectBet_GameInited, DragonCtrl.s_sNowMachineID);
        LogCtrl.Instance.SetEventEnd(EVENT_TIME_LOG_ID.GameDownloaded_GameInited, DragonCtrl.s_sNowMachineID);
        LogCtrl.Instance.SetEventBegin(EVENT_TIME_LOG_ID.GameInited_Spin, DragonCtrl.s_sNowMachineID);

        if (ALLAVEX.GameData.Instance.ExtraTimes > 0)
        {
            PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, MultLang.GetText(Txt.EXTRA_USE_TIP), null, string.Empty, false, true);
        }
    }

    /// <summary>
    /// Resetting the timer here makes Update measure the time since this request was sent.
    /// </summary>
    void InvokeService(JSON values)
    {
        s_timer.Reset();

        m_bIsInvoking = true;    //是否正在傳送指令中
    }

    /// <summary>
    /// Previews the spin before the server answers. The experience bar grows by the total bet and
    /// the coin bank drops by it. For example, experience 1000 with a bet of 250 animates to 1250,
    /// and coins of 10000 show as 9750. ResponseResult later replaces both with server values.
    /// </summary>
    void RoundStarted(JSON values)
    {
        m_bHasRoundStarted = true;

        double dTotalBet = values.ToDouble("total_bet_value");
        m_dTotalBet = dTotalBet;
        m_dLastTotalBet = dTotalBet;

        m_dUserPreCoin = m_user.m_dCoinNum;

        SetAchievementBet(dTotalBet);

        double dProgressBarExpNum = m_user.m_dExpNum + dTotalBet;
        TopBarMainRoot.Instance.UpdateExpBarExp(m_user.m_dExpMin, m_user.m_dExpNum, dProgressBarExpNum, m_user.m_dExpMax);
        TopBarMainRoot.Instance.UpdateExpBarLevel(m_user.m_iLv);

        TopBarMainRoot.Instance.UpdateCoinBank(m_user.m_dCoinNum - dTotalBet);
        SetTopBarButtonEnable(false);
        m_bIsSpining = true;
        LogCtrl.Instance.SetEventEnd(EVENT_TIME_LOG_ID.GameInited_Spin, DragonCtrl.s_sNowMachineID);
        if (TutorialCtrl.Instance != null)
        {
            TutorialCtrl.Instance.FinishTutorial();
        }

        // Records on the first PK spin that the battle tutorial has been seen.
        if (DragonCtrl.MachineState == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY && Local.HasKey(SaveType.PK_BATTLE_TUTORIAL_SHOW) == false)
            Local.SetInt(SaveType.PK_BATTLE_TUTORIAL_SHOW, 0);
        m_PushTimer.Reset();
        m_bCheckedTacoThisRound = false;
        // The piggy bank indicator is placed beside the total-bet label, so it needs a non-zero
        // bet and a live input handler.
        if (dTotalBet != 0 && ALLAVEX.InputHandler.MonoRef != null)
        {
            PiggyBankCtrl.s_monoRef.GetPiggyBankEnable(0, ALLAVEX.InputHandler.MonoRef.totalBetLabelUI.transform.position + new Vector3(-0.15f, 0.1f));
        }
    }

    /// <summary>
    /// Always returns false. It marks the round ended, pushes a returned balance to the top bar
    /// during auto-spin in fever, bonus or feature modes, then counts achievements and updates the
    /// community table and extra-times display for the mode. Exceptions are logged.
    /// </summary>
    bool RoundEnded(JSON values)
    {
        try
        {
            m_bHasRoundEnded = true;
            if (values["is_auto_spin"] == null)
            {
                Debug.LogError("ERROR: status is null or data is null or flags is null");
                return false;
            }

            bool bIsAutoSpin = values.ToBoolean("is_auto_spin");
            int iMode = values.ToInt("mode");
            SlotPlayMode vSlotPlayMode = (SlotPlayMode)iMode;

            if (m_bIsBalanceReturn && bIsAutoSpin)
            {
                if (vSlotPlayMode == SlotPlayMode.FeverGame || vSlotPlayMode == SlotPlayMode.BonusGame || vSlotPlayMode == SlotPlayMode.FeatureGame)
                {
                    TopBarMainRoot.Instance.UpdateCoinBank(m_user.m_dCoinNum, true);
                }
            }

            // Runs before RoundPresent, so it can still read m_BigWinJson before BigWinShow clears
            // it.
            AchievementCalculator();

            if (vSlotPlayMode != SlotPlayMode.Normal)
            {
                if (InGameCommunity.InGameRoomSystem.Instance != null && InGameCommunityCtrl.Instance.InGameCommunitySwitch)
                {
                    InGameCommunity.InGameRoomSystem.Instance.HandleTableSlideOut(false, true);
                }
                if (ALLAVEX.GameData.Instance.ExtraTimes > 0 && SlotGDK.Instance.Event_ExtraClose != null)
                {
                    SlotGDK.Instance.Event_ExtraClose();
                }
            }
            else
            {
                if (InGameCommunity.InGameRoomSystem.Instance != null && InGameCommunityCtrl.Instance.InGameCommunitySwitch)
                {
                    InGameCommunity.InGameRoomSystem.Instance.HandleTableSlideOut(true, true);
                }
                if (ALLAVEX.GameData.Instance.ExtraTimes > 0 && SlotGDK.Instance.Event_ExtraTimes != null)
                {
                    SlotGDK.Instance.Event_ExtraTimes(ALLAVEX.GameData.Instance.ExtraTimes, ALLAVEX.GameData.Instance.ExtraLevel);
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.ToString());
        }
        return false;
    }

    /// <summary>
    /// Closes the round. It repairs the bet list after a recovery whose bet was missing, resets the
    /// per-round flags and updates the side UI. It then returns true when a presentation is
    /// pending, and false when the round can continue at once.
    /// </summary>
    bool RoundPresent(JSON values)
    {
        if (values["is_auto_spin"] == null)
        {
            Debug.LogError("ERROR: status is null or data is null or flags is null");
            return false;
        }

        bool bIsAutoSpin = values.ToBoolean("is_auto_spin");
        int iMode = values.ToInt("mode");
        SlotPlayMode vSlotPlayMode = (SlotPlayMode)iMode;

        // Manual spins get the returned balance here. Auto-spins in feature modes got it in
        // RoundEnded.
        if (m_bIsBalanceReturn && !bIsAutoSpin)
        {
            TopBarMainRoot.Instance.UpdateCoinBank(m_user.m_dCoinNum, true);
        }

        // Runs once, outside free, fever or bonus play. It removes the recovered bet entry and
        // then selects the player's chosen bet by ID. If that ID is absent, it selects the entry
        // whose line bet is nearest the chosen value. The chosen value is looked up before the
        // removal.
        if (DragonCtrl.s_isRecoveryTheBetNoExistInList && !s_bFreeFeverBonus)
        {
            DragonCtrl.s_isRecoveryTheBetNoExistInList = false;
            int iChooseBetValue = GetLineBetValueByID(DragonCtrl.s_iChooseBetID);
            bool bFoundChooseBet = false;

            for (int i = 0; i < DragonCtrl.s_MachineBetList.Count; ++i)
            {
                BetInfo vBet = DragonCtrl.s_MachineBetList[i];
                if (DragonCtrl.s_iInitBetID == vBet.m_iID)
                {
                    DragonCtrl.s_MachineBetList.RemoveAt(i);
                    break;
                }
            }

            // The search starts from the first entry, so the list must still hold at least one bet
            // at this point.
            BetInfo vNearBet = DragonCtrl.s_MachineBetList[0];
            int iNearBetIndex = 0;
            for (int i = 0; i < DragonCtrl.s_MachineBetList.Count; ++i)
            {
                BetInfo vBet = DragonCtrl.s_MachineBetList[i];
                if (DragonCtrl.s_iChooseBetID == vBet.m_iID)
                {
                    Debug.LogError("DragonCtrl.s_iChooseBetID " + DragonCtrl.s_iChooseBetID);
                    Debug.LogError("GameData.Instance.sceneData.BetIndex from " + ALLAVEX.GameData.Instance.sceneData.BetIndex + " to " + i);
                    ALLAVEX.GameData.Instance.sceneData.BetIndex = i;
                    DragonCtrl.s_iInitBetID = DragonCtrl.s_iChooseBetID;
                    bFoundChooseBet = true;
                    break;
                }

                // Uses a strict comparison, so a tie keeps the earlier entry. For example, a
                // chosen line bet of 300 against [100, 250, 500] picks 250, because its gap of 50
                // beats 200 for both others. A chosen value of -1 (ID not listed) skips this
                // search and leaves BetIndex unchanged.
                if (iChooseBetValue > 0 && BaseFunc.GetABS(iChooseBetValue - vNearBet.m_iLineBet) > BaseFunc.GetABS(iChooseBetValue - vBet.m_iLineBet))
                {
                    Debug.LogError("iChooseBetValue  " + iChooseBetValue);
                    Debug.LogError("vNearBet.m_iLineBet from " + vNearBet.m_iLineBet + " to " + vBet.m_iLineBet);
                    vNearBet = vBet;
                    iNearBetIndex = i;
                }
            }

            if (!bFoundChooseBet && iChooseBetValue > 0)
            {
                DragonCtrl.s_iInitBetID = vNearBet.m_iID;
                ALLAVEX.GameData.Instance.sceneData.BetIndex = iNearBetIndex;
            }

            // The game kit gets the pruned list and the input handler re-reads the bet, so the UI
            // and the game agree on the new index.
            List<BetInfo> bets = GDKLinker.Instance.MakeGameUseBet(DragonCtrl.s_MachineBetList, m_user.m_iLv, m_user.m_iVIPLv);
            GDKLinker.Instance.UpdateBetData(bets);
            if (ALLAVEX.InputHandler.MonoRef != null)
            {
                ALLAVEX.InputHandler.MonoRef.UpdateBetAndCallbackToGDKLinker();
            }
        }

        // Clearing these flags marks the round as finished for the next spin.
        m_bHasResponsed = false;
        m_bHasRoundStarted = false;
        m_bHasRoundEnded = false;

        if (vSlotPlayMode != SlotPlayMode.Normal)
        {
            if (InGameCommunity.InGameRoomSystem.Instance != null && InGameCommunityCtrl.Instance.InGameCommunitySwitch)
            {
                InGameCommunity.InGameRoomSystem.Instance.HandleTableSlideOut(false, true);
            }
            if (ALLAVEX.GameData.Instance.ExtraTimes > 0 && SlotGDK.Instance.Event_ExtraClose != null)
            {
                SlotGDK.Instance.Event_ExtraClose();
            }
        }
        else
        {
            if (InGameCommunity.InGameRoomSystem.Instance != null && InGameCommunityCtrl.Instance.InGameCommunitySwitch)
            {
                InGameCommunity.InGameRoomSystem.Instance.HandleTableSlideOut(true, true);
            }
            if (ALLAVEX.GameData.Instance.ExtraTimes > 0 && SlotGDK.Instance.Event_ExtraTimes != null)
            {
                SlotGDK.Instance.Event_ExtraTimes(ALLAVEX.GameData.Instance.ExtraTimes, ALLAVEX.GameData.Instance.ExtraLevel);
            }
        }

        // Subscribers take over presentation. In PK and arena modes, a true result locks input and
        // stops auto-play. m_bIsSpining must be cleared here because ShowServerResult is skipped
        // on this path.
        if (m_EventRoundPresend != null)
        {
            bool bPresent = m_EventRoundPresend(values);
            if (bPresent)
            {
                if (DragonCtrl.MachineState == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY || DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY)
                {
                    SetInputEnable(false);
                    StopGameAutoPlay(false);
                }
            }
            m_bIsSpining = false;
            return bPresent;
        }

        return ShowServerResult(m_dWin, m_dTotalBet, vSlotPlayMode, bIsAutoSpin);
    }

    void WinCountingStarted(JSON dataJS)
    {
        if (m_EventWinCountingStart != null)
        {
            m_EventWinCountingStart(dataJS);
        }
    }

    /// <summary>
    /// Returns the line bet of the first entry with the ID, or -1 when no entry matches.
    /// </summary>
    int GetLineBetValueByID(int iID)
    {
        for (int i = 0; i < DragonCtrl.s_MachineBetList.Count; ++i)
        {
            if (iID == DragonCtrl.s_MachineBetList[i].m_iID)
            {
                return DragonCtrl.s_MachineBetList[i].m_iLineBet;
            }
        }
        return -1;
    }

    /// <summary>
    /// Takes the coin balance from user_status and subtracts any jackpot payout. For example, coin
    /// 50000 with jp_coin 20000 gives 30000.
    /// </summary>
    double GetAfterLvUpUserBalance(JSON dataJS)
    {
        double dBalance = 0;
        JSON userStatusJS = dataJS.ToJSON("user_status");
        dBalance = userStatusJS.ToDouble("coin");
        if (dataJS.fields.ContainsKey("jackpot_win"))
        {
            JSON jackpotWinJS = dataJS.ToJSON("jackpot_win");
            double dJackpotCoin = jackpotWinJS.ToDouble("jp_coin");
            dBalance -= dJackpotCoin;
        }
        return dBalance;
    }

    double GetFinalUserBalance(JSON dataJS)
    {
        double dBalance = 0;
        JSON userStatusJS = dataJS.ToJSON("user_status");
        dBalance = userStatusJS.ToDouble("coin");
        return dBalance;
    }

    /// <summary>
    /// Only the top bar's coin bank is updated, and only when the top bar exists.
    /// </summary>
    void UpdateBlanceOfTopbarAndGDK(double dCoinNum)
    {
        if (TopBarMainRoot.Instance != null)
        {
            TopBarMainRoot.Instance.UpdateCoinBank(dCoinNum, true);
        }
    }

    /// <summary>
    /// Picks at most one presentation per call by priority: big win, then jackpot, then level-up,
    /// then the beginner guide, then the taco pop-up. It schedules the choice with Invoke and
    /// returns whether something is pending. Later items wait for the finish chain or a later
    /// round. If an exception is thrown, it returns false without clearing the balance or spinning
    /// flags.
    /// </summary>
    bool ShowServerResult(double dWin, double dWager, SlotPlayMode vSlotPlayMode, bool _bIsAutoSpin)
    {
        try
        {
            float fShowInterval = ArgsCtrl.Instance.m_fShowPopInterval;
            if (m_bShouldPresent)
            {
                fShowInterval = 0.1f;
            }

            // A bonus-scene big win is dropped outside normal mode. The bonus-scene jackpot and
            // level-up caches are kept.
            if (vSlotPlayMode != SlotPlayMode.Normal)
            {
                s_BonusSceneBigWinJson = null;
            }

            if (m_BigWinJson != null || s_BonusSceneBigWinJson != null)
            {
                SetInputEnable(false);
                // Invoke looks up the method by its string name, so renaming BigWinShow,
                // JackpotShow, LvUpShow or BeginnersGuideShow breaks these calls without a compile
                // error.
                Invoke("BigWinShow", fShowInterval);
                m_bShouldPresent = true;
            }
            else if (m_JackpotJson != null || s_BonusSceneJackpotJson != null)
            {
                SetInputEnable(false);
                // Jackpots always use their own configured delay, even when the 0.1 s shortcut
                // applies.
                Invoke("JackpotShow", ArgsCtrl.Instance.m_fShowJPInterval);
                m_bShouldPresent = true;
            }
            else if (m_LevelUpJson != null || s_BonusSceneLevelUpJson != null)
            {
                SetInputEnable(false);
                Invoke("LvUpShow", fShowInterval);
                m_bShouldPresent = true;
            }
            else if (dWager > 0 && BeginnersGuide.BeginnersGuideController.MonoRef != null && BeginnersGuide.BeginnersGuideController.MonoRef.m_CurrentCollectionsName == "MachineIntro")
            {
                SetInputEnable(true);
                Invoke("BeginnersGuideShow", fShowInterval);
                m_bShouldPresent = true;
            }
            else if (!m_bCheckedTacoThisRound && TacoCtrl.Instance.CheckTacoPopUp(m_dUserPreCoin, m_user.m_dCoinNum, m_dLastTotalBet))
            {
                SetInputEnable(false);
                m_bCheckedTacoThisRound = true;
                m_bShouldPresent = true;
                StopGameAutoPlay(false);
            }
            else if (_bIsAutoSpin || vSlotPlayMode != SlotPlayMode.Normal)
            {
                SetInputEnable(false);
                m_bShouldPresent = false;
            }
            else
            {
                SetInputEnable(true);
                m_bShouldPresent = false;
            }

            // When a presentation is pending, the coin bank is left for the presentation flow to
            // handle.
            if (!m_bShouldPresent)
            {
                UpdateBlanceOfTopbarAndGDK(m_user.m_dCoinNum);
            }

            m_bIsBalanceReturn = false;
            m_bIsSpining = false;
            return m_bShouldPresent;
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.ToString());
        }
        return false;
    }

    /// <summary>
    /// Runs at most once per flagged spin and zeroes the stored win and bet afterwards. A cached
    /// big win is mapped to the matching flag before the spin is passed to the achievement
    /// calculator.
    /// </summary>
    public void AchievementCalculator()
    {
        if (!m_isAchievementThisSpin)
        {
            return;
        }

        m_isAchievementThisSpin = false;
        SpinInfoForSlotAchievement spinInfo = new SpinInfoForSlotAchievement();
        spinInfo.m_dWin = m_dAchievementWin;
        spinInfo.m_dBet = m_dAchievementBet;
        m_dAchievementBet = 0;
        m_dAchievementWin = 0;

        if (m_BigWinJson != null)
        {
            BigWinType vBigWinType = BigWinType.Default;
            JSON bigWinInfoJS = m_BigWinJson.ToJSON("big_win_info");
            // Enum.Parse throws when the type string is not a BigWinType name. The call from
            // RoundEnded sits inside that method's try block.
            vBigWinType = (BigWinType)System.Enum.Parse(typeof(BigWinType), bigWinInfoJS.ToString("type"));
            switch (vBigWinType)
            {
                case BigWinType.bigwin:
                    spinInfo.m_isBigWin = true;
                    break;
                case BigWinType.megawin:
                    spinInfo.m_isMegaWin = true;
                    break;
                case BigWinType.superwin:
                    spinInfo.m_isSuperWin = true;
                    break;
            }
        }

        if (SlotAchievementCalculator.Instance != null)
        {
            SlotAchievementCalculator.Instance.CalculatorBySpinInfo(spinInfo);
        }
    }

    void SetAchievementBet(double _Value)
    {
        m_dAchievementBet = _Value;
    }

    /// <summary>
    /// Called last in ResponseResult. The presence of "single_win" decides whether
    /// AchievementCalculator runs for this spin.
    /// </summary>
    public void GetAchievementValue(JSON _JS)
    {
        m_dAchievementWin = GetAchievementWin(_JS);
        m_isAchievementThisSpin = GetIsAchievementThisSpin(_JS);
        GetItemTotalWin(_JS);
        GetItemUsedBetList(_JS);
    }

    double GetAchievementWin(JSON _JS)
    {
        return _JS.ToDouble("single_win");
    }

    bool GetIsAchievementThisSpin(JSON _JS)
    {
        return _JS.fields.ContainsKey("single_win");
    }

    /// <summary>
    /// Only a positive item bonus win is stored. Zero or a negative value leaves the previous value
    /// in place.
    /// </summary>
    void GetItemTotalWin(JSON _JS)
    {
        double dItemTotalWin = _JS.ToDouble("item_bonus_total_win");
        if (dItemTotalWin > 0)
        {
            ALLAVEX.GameData.Instance.ItemTotalWin = dItemTotalWin;
        }
    }

    /// <summary>
    /// Only a non-empty bet list replaces the stored one.
    /// </summary>
    void GetItemUsedBetList(JSON _JS)
    {
        if (_JS.fields.ContainsKey("init_total_bet_list"))
        {
            JSON[] usedBetList = _JS.ToArray<JSON>("init_total_bet_list");
            if (usedBetList.Length > 0)
            {
                ALLAVEX.GameData.Instance.ItemeUsedBetID = usedBetList;
            }
        }
    }

    /// <summary>
    /// Maps the new line bet back to a bet-list entry by exact value. If nothing matches, index 0
    /// is used and m_iBetID keeps its old value, which triggers the error log below. The total bet
    /// from game data is checked against the server's value and replaced by it on mismatch.
    /// </summary>
    void StakeChanged(JSON values)
    {
        double dBetValue = values.ToDouble("bet_value");
        double dTotalBetValue = values.ToDouble("total_bet_value");
        int iFindID = 0;

        for (int i = 0; i < DragonCtrl.s_MachineBetList.Count; ++i)
        {
            if (dBetValue == DragonCtrl.s_MachineBetList[i].m_iLineBet)
            {
                iFindID = i;
                m_iBetID = DragonCtrl.s_MachineBetList[i].m_iID;
                break;
            }
        }

        if (DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY)
        {
            DragonCtrl.s_iInitBetID = m_iBetID;
        }

        if (DragonCtrl.s_MachineBetList[iFindID].m_iLineBet != (int)dBetValue) {
            Debug.LogError("ERROR!!!! StakeChanged  DragonCtrl.s_MachineBetList [" + iFindID + "].m_iLineBet: "
            + DragonCtrl.s_MachineBetList[iFindID].m_iLineBet + " != dBetValue: " + dBetValue);
        }

        DragonCtrl.s_dLineBetValue = DragonCtrl.s_MachineBetList[iFindID].m_iLineBet;
        var gameData = ALLAVEX.GameData.Instance;
        DragonCtrl.s_dTotalBet = gameData.CurrentTotalBet;

        // The server value is truncated before comparing. For example, a local total of 5000
        // against 4999.5 compares 5000 with 4999, logs, and stores 4999.5.
        if (DragonCtrl.s_dTotalBet != (int)dTotalBetValue) {
            Debug.LogError("ERROR!!!! StakeChanged  DragonCtrl.s_dTotalBet: " + DragonCtrl.s_dTotalBet
                + " != dTotalBetValue: " + dTotalBetValue);
            DragonCtrl.s_dTotalBet = dTotalBetValue;
        }
        CheckJackpotSill(DragonCtrl.s_sNowMachineID, (int)DragonCtrl.s_dTotalBet);
    }

    /// <summary>
    /// In the normal lobby, the threshold display is updated only for JACKPOT_1 machines. Other
    /// states always update it. The multi-jackpot minimum-bet check runs whenever the threshold
    /// object exists.
    /// </summary>
    void CheckJackpotSill(string sMachineID, int iTotalBet)
    {
        if (TopbarJackpotScreen.MonoRef != null)
        {
            if (TopbarJackpotScreen.MonoRef.m_JackpotSill != null)
            {
                if (DragonCtrl.MachineState == DragonCtrl.DragonState.LOBBY)
                {
                    if (JackpotNumberCount.MonoRef.GetJackpotNumType(sMachineID) == JACKPOT_NUM_TYPE.JACKPOT_1)
                    {
                        TopbarJackpotScreen.MonoRef.m_JackpotSill.CheckSill(iTotalBet);
                    }
                }
                else
                {
                    TopbarJackpotScreen.MonoRef.m_JackpotSill.CheckSill(iTotalBet);
                }
                CheckMultiJPMinBetRequired(iTotalBet);
            }
            else
            {
                Debug.LogError("TopbarJackpotScreen.MonoRef.m_JackpotSill == null");
            }
        }
        else
        {
            Debug.LogError("TopbarJackpotScreen.MonoRef == null");
        }
    }

    public delegate void nCubeCallbackDelegate(string sGameName, JSON json);
    /// <summary>
    /// Sends a GET request, or a POST when a form is given, and waits for it. The callback is
    /// always called. On failure, the JSON passed to it has no "data" key.
    /// </summary>
    IEnumerator CustomSendCmd(string sGameName, string sURL, nCubeCallbackDelegate nCubeCallback, WWWForm form = null)
    {
        WWW www = null;

        if (form != null)
        {
            www = new WWW(sURL, form);
        }
        else
        {
            www = new WWW(sURL);
        }

        yield return www;

        JSON resultData = new JSON();
        if (www.isDone && string.IsNullOrEmpty(www.error))
        {
            resultData["data"] = www.text;
        }
        else
        {
            Debug.LogError("www is err: " + www.error);
        }
        nCubeCallback(sGameName, resultData);
    }

    /// <summary>
    /// Applies a spin response. It stores the balance, counts the net win, updates the free, fever
    /// and bonus state and the experience, and caches the data for later presentations. It freezes
    /// the jackpot display on a jackpot win, reads the spin delay and league hint, and finally
    /// records achievement input.
    /// </summary>
    void ResponseResult(JSON cmdData)
    {
        m_bIsInvoking = false;  //是否正在傳送指令中
        m_bHasResponsed = true;

        bool bFlagTempBigWin = false;
        bool bFlagTempLvUp = false;
        bool bFlagTempJackpot = false;

        var data = cmdData.ToJSON("data");
        var keys = new List<string>(data.fields.Keys);
        if (keys.Contains("balance"))
        {
            // The server balance replaces the player's coins here, but the top bar shows it only
            // later, in RoundEnded, RoundPresent or ShowServerResult.
            m_user.m_dCoinNum = data.ToDouble("balance");
            m_bIsBalanceReturn = true;
        }

        JSON gameJS = null;
        if (keys.Contains("game"))
        {
            gameJS = data.ToJSON("game");
            if (gameJS.fields.ContainsKey("win_amount"))
            {
                m_iTimes++;
                double dWinAmount = gameJS.ToDouble("win_amount");
                // Win amount minus the round's total bet. For example, winning 800 on a 500 bet
                // adds 300, and winning 0 adds -500.
                m_dWin += (dWinAmount - m_dTotalBet); //win_amount-total_bet_value
                if (m_bIsRecord)
                    m_sLogWin = m_sLogWin + m_dWin.ToString() + "\n";
            }

            // Runs before the experience check below, so that check already reflects this
            // response's free, fever or bonus state.
            SetFreeFeverBonus(gameJS);
        }

        if (keys.Contains("user_status"))
        {
            // Experience updates only when the value changed and the player is not in free, fever
            // or bonus play.
            if (data.ToJSON("user_status").ToDouble("exp") != m_user.m_dExpNum && !s_bFreeFeverBonus)
            {
                m_user.m_dExpNum = data.ToJSON("user_status").ToDouble("exp");
                TopBarMainRoot.Instance.UpdateExpBarExpContinue(m_user.m_dExpMin, m_user.m_dExpNum, m_user.m_dExpMax);
            }
        }
        else
        {
            Debug.Log("no user_status");
        }


        if (data.fields.ContainsKey("big_win_info") && !bFlagTempBigWin && !bFlagTempLvUp && !bFlagTempJackpot)
        {
            m_BigWinJson = data;
            if (gameJS != null)
            {
                // A response carrying "bonus_map" also fills the static cache, so the presentation
                // can still be found through the static field.
                if (gameJS.fields.ContainsKey("bonus_map"))
                {
                    s_BonusSceneBigWinJson = m_BigWinJson;
                }
            }
        }

        if (data.fields.ContainsKey("game_level_info"))
        {
            m_LevelUpJson = data;
            if (gameJS != null)
            {
                if (gameJS.fields.ContainsKey("bonus_map"))
                {
                    s_BonusSceneLevelUpJson = m_LevelUpJson;
                }
            }
        }

        if (data.fields.ContainsKey("jackpot_win"))
        {
            m_JackpotJson = data;
            if (gameJS != null)
            {
                if (gameJS.fields.ContainsKey("bonus_map"))
                {
                    s_BonusSceneJackpotJson = m_JackpotJson;
                }
            }

            JSON jackpotWiJS = m_JackpotJson.ToJSON("jackpot_win");
            double coin = jackpotWiJS.ToDouble("jp_coin");
            // The type string is upper-cased to match the enum names. For example, "grand" becomes
            // GRAND.
            JackpotType type = (JackpotType)System.Enum.Parse(typeof(JackpotType), jackpotWiJS.ToString("jp_type").ToUpper());
            TopbarJackpotScreen.MonoRef.FreezeJackpot(type, coin);
        }

        if (data.fields.ContainsKey("spin_delay"))
        {
            // Milliseconds to seconds. For example, 1500 becomes 1.5.
            m_fDelayTime = data.ToFloat("spin_delay") / 1000.0f;
        }

        // Reset on every response, so a response without the key turns the hint off.
        DragonCtrl.s_isLeagueHintEnable = false;
        if (data.fields.ContainsKey("league_hint_enable"))
        {
            DragonCtrl.s_isLeagueHintEnable = data.ToBoolean("league_hint_enable");
        }

        if (ALLAVEX.InputHandler.MonoRef != null)
        {
            ALLAVEX.InputHandler.MonoRef.SetLeagueHintEnable(DragonCtrl.s_isLeagueHintEnable);
        }
        else if (TopBarManager.MonoRef != null)
        {
            TopBarManager.MonoRef.SetLeagueHintEnable(DragonCtrl.s_isLeagueHintEnable);
        }

        GetAchievementValue(data);
    }

    void InformBigWin(JSON values, string sValues)
    {
    }

    void NotifyWinSnapAvailable(JSON values, string sValues)
    {
        m_bHasShowWin = true;
    }

    void NotifyGameRulesActive(JSON values, string sValues)
    {

    }

    void DoSlice()
    {
        if (PopUpMessageCtrl.IsNowShowMessage())
        {
            return;
        }
    }

    /// <summary>
    /// Prefers the instance cache over the static bonus-scene cache, then clears both so the same
    /// big win is not shown twice.
    /// </summary>
    void BigWinShow()
    {
        if (m_BigWinJson != null)
        {
            PopUpMessageCtrl.ShowMachineEffectPopUpMessage(PopUpMessageCtrl.MachineEffectMessageType.SHARE_WIN_MESSAGE, m_BigWinJson, true, true, null);
        }
        else if (s_BonusSceneBigWinJson != null)
        {
            PopUpMessageCtrl.ShowMachineEffectPopUpMessage(PopUpMessageCtrl.MachineEffectMessageType.SHARE_WIN_MESSAGE, s_BonusSceneBigWinJson, true, true, null);
        }
        else
        {
            Debug.LogError("no BigJSON");
        }

        m_BigWinJson = null;
        s_BonusSceneBigWinJson = null;
    }

    /// <summary>
    /// Players above level 5 who have not reviewed the game see the review window, and
    /// ReviewGameFinish then marks the round presented. Everyone else marks it presented here.
    /// </summary>
    public void BigWinFinish()
    {
        if (UserData.Instance.m_iLv > 5 && !GameReviewCtrl.Instance.HasGameReview)
        {
            GameReviewShow();
        }
        else
        {
            GDKLinker.Instance.SetRoundPresented();
        }
    }

    /// <summary>
    /// The handler is added for one guide step only, and BeginnersGuideShowFinish removes it again
    /// when the step ends.
    /// </summary>
    void BeginnersGuideShow()
    {
        BeginnersGuide.BeginnersGuideController.MonoRef.Transit("StepMI-WaitingToBigWin", 0, null);
        BeginnersGuide.BeginnersGuideController.s_StateTerminateCallback += this.BeginnersGuideShowFinish;
    }

    void BeginnersGuideShowFinish()
    {
        BeginnersGuide.BeginnersGuideController.s_StateTerminateCallback -= this.BeginnersGuideShowFinish;
        GDKLinker.Instance.SetRoundPresented();
    }

    void GameReviewShow()
    {
        PopUpMessageCtrl.ShowToolPanelPopUpMessage(PopUpMessageCtrl.ToolPanelType.GAME_REVIEW_MESSAGE, null, true);
    }

    public void ReviewGameFinish()
    {
        GDKLinker.Instance.SetRoundPresented();
    }

    /// <summary>
    /// Returns the line bet of the player's max bet ID. If that ID is not in the full list, it
    /// returns the largest line bet seen. Matches found earlier in the list return at once.
    /// </summary>
    int GetUserMaxLineBet()
    {
        int iRes = 0;
        for (int i = 0; i < DragonCtrl.s_AllBetList.Count; ++i)
        {
            if (DragonCtrl.s_AllBetList[i].m_iID == m_user.GetMaxBetID())
            {
                return DragonCtrl.s_AllBetList[i].m_iLineBet;
            }
            else if (DragonCtrl.s_AllBetList[i].m_iLineBet > iRes)
            {
                iRes = DragonCtrl.s_AllBetList[i].m_iLineBet;
            }
        }
        return iRes;
    }

    /// <summary>
    /// Finds the largest machine total bet (line bet times max lines) that does not exceed the
    /// player's cap. For example, 50 lines with a 200 cap allow 10000; line bets [100, 200, 400]
    /// give 5000, 10000 and 20000, so the result is 10000. If nothing fits, the result is 0.
    /// </summary>
    double GetMaxTotalBet()
    {
        int iMaxLineBet = GetUserMaxLineBet();
        double dResAllLineBet = iMaxLineBet * DragonCtrl.s_iMaxLines;
        double dAllLineBet = 0.0f;
        double dTotalBet = 0.0f;
        for (int i = 0; i < DragonCtrl.s_MachineBetList.Count; ++i)
        {
            dAllLineBet = DragonCtrl.s_MachineBetList[i].m_iLineBet * DragonCtrl.s_iMaxLines;
            if ((dResAllLineBet >= dAllLineBet) &&
                (dAllLineBet > dTotalBet))
            {
                dTotalBet = dAllLineBet;
            }
        }
        return dTotalBet;
    }

    /// <summary>
    /// Applies a cached level-up, preferring the instance cache. It updates level, experience
    /// bounds and max bet, shows the pop-up, redraws the experience bar and rebuilds the
    /// level-filtered bet list. With nothing cached it marks the round presented at once.
    /// </summary>
    void LvUpShow()
    {
        if (m_LevelUpJson == null && s_BonusSceneLevelUpJson == null)
        {
            LvUpFinish();
            return;
        }

        JSON levelUpJS = m_LevelUpJson != null ? m_LevelUpJson.ToJSON("game_level_info") : s_BonusSceneLevelUpJson.ToJSON("game_level_info");
        m_user.m_iLv = levelUpJS.ToInt("game_level");
        m_user.m_dExpMin = Convert.ToInt64(levelUpJS.ToString("need_exp"));
        m_user.m_dExpMax = Convert.ToInt64(levelUpJS.ToString("next_exp"));


        // Must run before GetMaxTotalBet, which reads the player's max bet ID through
        // GetUserMaxLineBet.
        bool bCanGoLevelUpBet = m_user.CheckAndSetMaxBetID(levelUpJS.ToInt("max_bet_id"));
        DragonCtrl.s_dMaxTotalBet = GetMaxTotalBet();

        if (m_LevelUpJson != null)
        {
            PopUpMessageCtrl.ShowMachineEffectPopUpMessage(PopUpMessageCtrl.MachineEffectMessageType.LEVEL_UP_MESSAGE, m_LevelUpJson, true, true, null);
        }
        else if (s_BonusSceneLevelUpJson != null)
        {
            PopUpMessageCtrl.ShowMachineEffectPopUpMessage(PopUpMessageCtrl.MachineEffectMessageType.LEVEL_UP_MESSAGE, s_BonusSceneLevelUpJson, true, true, null);
        }

        TopBarMainRoot.Instance.UpdateExpBarLevel(m_user.m_iLv);
        TopBarMainRoot.Instance.UpdateExpBarExp(m_user.m_dExpMin, m_user.m_dExpMin, m_user.m_dExpNum, m_user.m_dExpMax);
        List<BetInfo> bets = GDKLinker.Instance.MakeGameUseBet(DragonCtrl.s_MachineBetList, m_user.m_iLv, m_user.m_iVIPLv);
        GDKLinker.Instance.UpdateBetData(bets);

        m_LevelUpJson = null;
        s_BonusSceneLevelUpJson = null;
    }

    public void LvUpFinish()
    {
        GDKLinker.Instance.SetRoundPresented();
    }

    /// <summary>
    /// Shows a cached jackpot either as the mini game, when the data holds a "Mahjong_mini_game"
    /// key, or as the normal win pop-up. It then prepares a share-win payload if the jackpot
    /// carries a coupon and clears both caches. With nothing cached it returns without marking the
    /// round presented.
    /// </summary>
    void JackpotShow()
    {
        if (m_JackpotJson == null && s_BonusSceneJackpotJson == null)
        {
            return;
        }

        JSON jackpotJS = m_JackpotJson != null ? m_JackpotJson.ToJSON("jackpot_win") : s_BonusSceneJackpotJson.ToJSON("jackpot_win");
        bool bHaveMiniGame = jackpotJS.fields.ContainsKey("Mahjong_mini_game");

        if (bHaveMiniGame)
        {
            // The mini game needs the multi-jackpot bar, so it is rebuilt if the rolling loop had
            // dropped it.
            if (multiJPTopBar == null)
            {
                CreateMultiJP();
            }

            TopbarJackpotScreen.MonoRef.ChangeToFaFaFaTitle();
            // Setting this also ends the rolling coroutine, which keeps the displayed pools from
            // moving during the mini game.
            m_isJpMiniGaming = true;

            var hostInstance = ALLAVEX.MainGameAgent.Instance.getMainGameHostInstance();
            hostInstance.GetEffectController.activeGarbageWin(false);

            if (m_JackpotJson != null)
            {
                PopUpMessageCtrl.ShowJPMiniGameMessage(PopUpMessageCtrl.MachineEffectMessageType.JP_MINI_GAME, m_JackpotJson, true);
            }
            else if (s_BonusSceneJackpotJson != null)
            {
                PopUpMessageCtrl.ShowJPMiniGameMessage(PopUpMessageCtrl.MachineEffectMessageType.JP_MINI_GAME, s_BonusSceneJackpotJson, true);
            }

            SetInputEnable(false);
        }
        else
        {
            if (m_JackpotJson != null)
            {
                PopUpMessageCtrl.ShowMachineEffectPopUpMessage(PopUpMessageCtrl.MachineEffectMessageType.JACKPOT_WIN_MESSAGE, m_JackpotJson, true, true, null);
            }
            else if (s_BonusSceneJackpotJson != null)
            {
                PopUpMessageCtrl.ShowMachineEffectPopUpMessage(PopUpMessageCtrl.MachineEffectMessageType.JACKPOT_WIN_MESSAGE, s_BonusSceneJackpotJson, true, true, null);
            }
        }

        //CreateShareWinJSON
        m_JackpotShareWinJson = new JSON();
        // Reads the jackpot node again. This must happen before the caches are cleared at the end
        // of this method.
        JSON jackpotWiJS = (m_JackpotJson != null ? m_JackpotJson.ToJSON("jackpot_win") : s_BonusSceneJackpotJson.ToJSON("jackpot_win"));
        bool bHaveCouponData = jackpotWiJS.fields.ContainsKey("coupon_id");
        if (bHaveCouponData)
        {
            double coin = jackpotWiJS.ToDouble("jp_coin");
            JackpotType type = (JackpotType)System.Enum.Parse(typeof(JackpotType), jackpotWiJS.ToString("jp_type").ToUpper());
            string couponID = jackpotWiJS.ToString("coupon_id");
            string couponIconURL = jackpotWiJS.ToString("coupon_icon_url");

            JSON bigWinInfoJS = new JSON();
            // The share pop-up expects the lower-case type name. For example, GRAND becomes
            // "grand".
            bigWinInfoJS["type"] = type.ToString().ToLower();
            bigWinInfoJS["coupon_id"] = couponID;
            bigWinInfoJS["coupon_icon_url"] = couponIconURL;
            bigWinInfoJS["big_win"] = coin;

            m_JackpotShareWinJson["big_win_info"] = bigWinInfoJS;
        }
        else
        {
            m_JackpotShareWinJson = null;
        }

        m_JackpotJson = null;
        s_BonusSceneJackpotJson = null;
    }


    /// <summary>
    /// Switches the jackpot screen back to the winner list. Outside a mini game, it shows the
    /// coupon share pop-up if one was prepared; otherwise it continues with a pending big win or
    /// goes straight to the big-win finish handling.
    /// </summary>
    public void JackpotFinish()
    {
        TopbarJackpotScreen.MonoRef.ChangeToWinnerList();

        if (m_JackpotShareWinJson != null && !m_isJpMiniGaming)
        {
            PopUpMessageCtrl.ShowMachineEffectPopUpMessage(PopUpMessageCtrl.MachineEffectMessageType.SHARE_WIN_MESSAGE, m_JackpotShareWinJson, true, true, null);
            m_JackpotShareWinJson = null;
        }
        //是否BigWin
        else if (!m_isJpMiniGaming)
        {
            if (m_BigWinJson != null)
            {
                BigWinShow();
            }
            else
            {
                BigWinFinish();
            }
        }
    }

    /// <summary>
    /// The flag must be cleared before JackpotFinish, or that call would skip its chain. Rolling
    /// restarts afterwards because the loop ended when the mini game began.
    /// </summary>
    public void JackpotMiniGameFinish()
    {
        m_isJpMiniGaming = false;
        JackpotFinish();
        StartCoroutine(StartMultiJPRolling());
        Machine.JP.TopBarJP.Instance.ForcedShowFinish();
    }

    /// <summary>
    /// Marks the round presented only when the window reports it is hidden.
    /// </summary>
    public void TacoPopUpFinish(bool bOn)
    {
        if (!bOn)
        {
            GDKLinker.Instance.SetRoundPresented();
        }
    }

    public void BuyWindowFinish(bool bOn)
    {
        if (!bOn)
        {
            GDKLinker.Instance.SetRoundPresented();
        }
    }

    /// <summary>
    /// Shared by the flash sale and roulette finish events, so either one ends the round's
    /// presentation.
    /// </summary>
    public void FlashSaleFinish()
    {
        GDKLinker.Instance.SetRoundPresented();
    }

    /// <summary>
    /// Static command callback that only logs non-success results, including the connection's error
    /// text.
    /// </summary>
    public static void CmdCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        if (status != ArkClient.ResultStatus.SUCCESS)
        {
            Debug.LogError("CmdCallback callback: arkType=" + sArkType + " arkStatus=" + status.ToString() + " error=" + www.error);
            return;
        }

        if (cmdData == null)
        {
            Debug.Log("QQ");
        }
    }

    public void PopWindowShowJS(bool bShow, JSON js = null)
    {
        PopWindowShow(bShow);
    }

    /// <summary>
    /// Any registered window that opens locks the top-bar buttons, and closing it unlocks them.
    /// </summary>
    public void PopWindowShow(bool bShow)
    {
        SetInputEnable(!bShow);
    }

    #region Four Star Lottery

    void ReachCountEffect(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Logs the failed game creation and drops the saved recovery data for the current machine.
    /// </summary>
    void AfterShowCreateGameFial(int iType)
    {
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.CREATE_GAME_FAIL, string.Empty, string.Empty, false);
        m_user.ClearRecoveryData(DragonCtrl.s_sNowMachineName);
    }

    /// <summary>
    /// Clears leftover pop-ups, records that loading and recovery are done (which turns IsPlaying
    /// off when not spinning), cancels both wait screens and lets the tutorial check run.
    /// </summary>
    void MachineBuildDone()
    {
        LogCtrl.Instance.LogPlayerGameEvent(DragonCtrl.s_sNowMachineName, LogCtrl.GAME_EVENT.ENTER);

        PopUpMessageCtrl.DestroyAllPopUpMessage();

        m_bIsLoadAndRecoveryDone = true;
        if (WaitCtrl.MonoRef != null)
        {
            WaitCtrl.MonoRef.CancelWait();
        }

        if (WaitCtrl.MonoRef != null)
        {
            WaitCtrl.MonoRef.CancelWaitForCreateMachine();
        }

        if (m_TutorialMachineMono != null)
        {
            m_TutorialMachineMono.CheckTutorial();
        }
    }

    #endregion
    /// <summary>
    /// Toggles input inside the game kit. SetInputEnable below toggles only the top-bar buttons.
    /// </summary>
    public void SetGameInputEnable(bool bEnable)
    {
        GDKLinker.Instance.SetInputEnable(bEnable);
    }


    public void StopGameAutoPlay(bool bSave)
    {
        GDKLinker.Instance.StopAutoPlay(bSave);
    }

    public void SetInputEnable(bool bEnable)
    {
        SetTopBarButtonEnable(bEnable);
    }

    private void SetHUDUpdate(bool _isActive)
    {
        if (HUDManager.Instance != null)
        {
            if (_isActive)
            {
                HUDManager.Instance.StartHUDUpdate();
            }
            else
            {
                HUDManager.Instance.StopHUDUpdate();
            }
        }
    }

    /// <summary>
    /// The coin shop button can be enabled only in the normal and rich lobbies. In other states it
    /// stays disabled even when bEnable is true.
    /// </summary>
    private void SetTopBarButtonEnable(bool bEnable)
    {

        if (DragonCtrl.MachineState == DragonCtrl.DragonState.LOBBY || DragonCtrl.MachineState == DragonCtrl.DragonState.RICH_LOBBY)
        {
            TopBarMainRoot.Instance.SetButtonEnable(TopBarMainRoot.Button.COINSHOP_BUTTON, bEnable);
        }
        else
        {
            TopBarMainRoot.Instance.SetButtonEnable(TopBarMainRoot.Button.COINSHOP_BUTTON, false);
        }

        TopBarMainRoot.Instance.SetButtonEnable(TopBarMainRoot.Button.EVENT_BUTTON, bEnable);
        TopBarMainRoot.Instance.SetButtonEnable(TopBarMainRoot.Button.TOOL_BUTTON, bEnable);
        TopBarMainRoot.Instance.SetButtonEnable(TopBarMainRoot.Button.JACKPOT_SCREEN_BUTTON, bEnable);
        TopBarMainRoot.Instance.SetButtonEnable(TopBarMainRoot.Button.INFO_BUTTON, bEnable);
        TopBarMainRoot.Instance.SetButtonEnable(TopBarMainRoot.Button.FU_BAG_BUTTON, bEnable);
    }

    /// <summary>
    /// The bet list depends on VIP level, so a VIP upgrade rebuilds it for the game kit.
    /// </summary>
    private void VIPUpEvent(int iVipType)
    {
        List<BetInfo> bets = GDKLinker.Instance.MakeGameUseBet(DragonCtrl.s_MachineBetList, m_user.m_iLv, m_user.m_iVIPLv);
        GDKLinker.Instance.UpdateBetData(bets);
    }

    public bool ChangeSequenceSpinAudio(AudioSource audioSource)
    {
        return GDKLinker.Instance.ChangeSequenceSpinAudio(audioSource);
    }

    /// <summary>
    /// Uses the first entry's line bet times max lines. For example, 100 × 50 gives 5000. A null or
    /// empty list logs an error and returns 0.
    /// </summary>
    public double GetMiniTotalBet()
    {
        double dResult = 0;
        if (DragonCtrl.s_MachineBetList == null || DragonCtrl.s_MachineBetList.Count <= 0)
        {
            Debug.LogError("s_MachineBetList data error");

            return dResult;
        }

        dResult = DragonCtrl.s_MachineBetList[0].m_iLineBet * DragonCtrl.s_iMaxLines;

        return dResult;
    }

    public void SendStartGame()
    {
        GDKLinker.Instance.SendStartGame();
    }

    /// <summary>
    /// Stores the extra level and times in game data and tells the extra-times display. The event
    /// receives times first, then level.
    /// </summary>
    public void SetBigwinUpData(int ilevel, int iExtraTime)
    {
        ALLAVEX.GameData.Instance.ExtraLevel = ilevel;
        ALLAVEX.GameData.Instance.ExtraTimes = iExtraTime;
        if (SlotGDK.Instance.Event_ExtraTimes != null)
        {
            SlotGDK.Instance.Event_ExtraTimes(iExtraTime, ilevel);
        }
    }
    
    /// <summary>
    /// Without an input handler there is no total-bet label to attach to, so the piggy bank is
    /// hidden. Otherwise it sits 77 units above that label at unit scale.
    /// </summary>
    void OnCreatePiggyBankObj(GameObject piggyBank)
    {
        if (ALLAVEX.InputHandler.MonoRef == null)
        {
            piggyBank.SetActive(false);
            return;
        }
        piggyBank.transform.SetParent(ALLAVEX.InputHandler.MonoRef.totalBetLabelUI.transform);
        piggyBank.transform.localPosition = new Vector3(0f, 77f, 0f);
        piggyBank.transform.localScale = Vector3.one;
    }
}
