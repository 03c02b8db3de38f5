/*
 * Runs one slot machine session as a singleton that persists across scene loads. When SlotGDK
 * reports the machine scene ready, it builds the bottom bar and input controller, then sends
 * start, spin and feature-round commands to the server and passes each reply to SlotGDK. The
 * current bet is a position in a sorted BetInfo list, and the total bet is m_iLinesOrCost times
 * the current line bet. Spin replies store big-win, jackpot and level-up data, which a queued
 * post-round state sequence turns into popups before the round closes. In the arena and PK
 * tournament states, commands, balances and error handling go to those controllers instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using FishCore;
using UnityEngine;
using UnityEngine.SceneManagement;
using PKTournament;
using BeginnersGuide;
using QUAVATO.SlotGameEx;

public class MachineHostEx : MonoBehaviour {

    /// <summary>
    /// One selectable bet: its server bet id, the per-line bet, the level and VIP level that unlock
    /// it, and an optional special-bet condition. Only entries in m_TenBillionBetList carry a
    /// non-zero condition; entries in m_ThisGameBetList are built with it left at 0.
    /// </summary>
    public class BetInfo{
        public int m_iID;
        public int m_iLineBet;
        public int m_iUnlockLv;
        public int m_iUnlockVip;
        public double m_dSpecialBetCondition;
        /// <summary>
        /// _Sepcial defaults to 0, so ordinary entries need not pass it.
        /// </summary>
        public BetInfo(int _ID, int _LineBet, int _UnlockLv, int _UnlockVip, double _Sepcial = 0)
        {
            m_iID = _ID;
            m_iLineBet = _LineBet;
            m_iUnlockLv = _UnlockLv;
            m_iUnlockVip = _UnlockVip;
            m_dSpecialBetCondition = _Sepcial;
        }
    }

    private static MachineHostEx instance = null;
    /// <summary>
    /// Creates the host on first access: a new GameObject with this component, plus a child object
    /// carrying the shared static input controller. The host is marked DontDestroyOnLoad so it
    /// survives scene loads. Access through this property is the only place shown that creates
    /// m_InputCtrlEx; Awake does not create it.
    /// </summary>
    public static MachineHostEx Instance {
        get {
            if(instance == null) {
                instance = new GameObject("MachineHostEx").AddComponent<MachineHostEx>();
                m_InputCtrlEx = new GameObject("InputCtrlEx").AddComponent<QUAVATO.InputControllerEx>();
                m_InputCtrlEx.transform.parent = instance.transform;
                DontDestroyOnLoad(instance.gameObject);
            }
            return instance;
        }
    }

    /// <summary>
    /// Raised with a null argument from WinCountingStarted, which OnProcessFinish calls once
    /// SlotGDK finishes a round's processing.
    /// </summary>
    public event VoidJSONCallBack m_EventWinCountingStart;
    private string ErrorMsg = "None";

    /// <summary>
    /// Static so the Instance getter can assign it. It lives on a child of the host object, so it
    /// is destroyed together with the host.
    /// </summary>
    private static QUAVATO.InputControllerEx m_InputCtrlEx;
    /// <summary>
    /// Assigned through SetSlotAwardEffect. Spin replies with social_data write extra-award fields
    /// into it, and the win-effect handlers call it, so it must be set before those run.
    /// </summary>
    private static SlotAwardManager m_SlotAwardManager;

    private bool m_bIsAutoSpin = false;

    /// <summary>
    /// Bets offered on this machine, sorted ascending by line bet after each rebuild.
    /// m_iBetDataIndex points into this list.
    /// </summary>
    private List<BetInfo> m_ThisGameBetList = new List<BetInfo>();
    /// <summary>
    /// Position of the current bet in m_ThisGameBetList. FindBetIndex sets it to -1 when no entry
    /// has the requested line bet.
    /// </summary>
    private int m_iBetDataIndex = -1;

    /// <summary>
    /// Special bets (special_bet &gt; 0) collected across start replies. The list is never cleared
    /// here, so entries from an earlier reply are added back to m_ThisGameBetList when a later
    /// reply carries no special bet.
    /// </summary>
    private List<BetInfo> m_TenBillionBetList = new List<BetInfo>();

    public System.Action StartGameExAction;
    /// <summary>
    /// Line count or cost multiplier from the server. The total bet is this value times the current
    /// line bet; for example, 50 lines at line bet 200 give 10,000.
    /// </summary>
    private int m_iLinesOrCost = 0;
    private bool m_bFixedLineOrCost = false;

    private int m_iThisGameBetMin = 0;
    private double m_dThisGameBetMin = 0;
    private int m_iThisGameBetMax = 0;
    /// <summary>
    /// Server bet_value_max. MakeGameUseBet raises m_dUserBetValueMax to the last unlocked line bet
    /// only when that bet does not exceed this value. OnAddBet compares the two values to choose
    /// the max-bet tip.
    /// </summary>
    private double m_dThisGameBetMax = 0;

    /// <summary>
    /// Line-bet bounds among the bets the player has unlocked, plus the current line bet.
    /// MakeGameUseBet sets the bounds. The current value can fall outside the list after an item
    /// multiplier in OnFreeGameTriggerCB.
    /// </summary>
    private double m_dUserBetValueMin = 0;
    private double m_dUserBetValueMax = 0;
    private double m_dUserBetValueNow = 0;

    /// <summary>
    /// Total-bet ceiling from bet_vip_limit. A value of -1 makes OnAddBet skip the VIP-limit tip.
    /// </summary>
    private double m_dBetVipLimit = -1;

    /// <summary>
    /// Current and previous steps of the post-round popup sequence that ChangeState drives.
    /// </summary>
    private MachineHostExState m_State;
    private MachineHostExState m_LastState;

    /// <summary>
    /// Post-round steps. SetNecessaryState queues every value declared after NecessaryStateStart,
    /// in declaration order. Adding a member there adds a step, and End must stay last because it
    /// closes the round.
    /// </summary>
    public enum MachineHostExState
    {
        None,
        Start,
        NecessaryStateStart,
        BeginnersGuide,
        NormalShareShow,
        JackpotShow,
        JPShareShow,
        GameReview,
        LevelupShow,
        End
    }

    public MachineHostExState NowState { get { return m_State; } }
    public MachineHostExState LastState { get { return m_LastState; } }

    /// <summary>
    /// Stays true until a popup is scheduled in the current sequence. Once it is false, later
    /// popups use a 0.1 s delay instead of ArgsCtrl's interval; DelayRoundEnd sets it back to true.
    /// </summary>
    private bool m_bIsDelay = true;

    /// <summary>
    /// Parts of the latest spin or feature reply. Each is kept until its post-round step uses it
    /// and sets it back to null; m_UserStatusJson is only ever overwritten. The big-win, jackpot
    /// and level-up fields hold the whole social_data object, not just the named key.
    /// </summary>
    private JSON m_UserStatusJson;
    private JSON m_BigWinJson;
    private JSON m_JackpotJson;
    private JSON m_JackpotShareWinJson;
    private JSON m_LevelUpJson;
    /// <summary>
    /// Start data held until the scene is ready. InMachineScene or the start callback passes it to
    /// SetArenaPkData and then clears it.
    /// </summary>
    private JSON m_StartGameJson;

    /// <summary>
    /// Static queue of the remaining post-round steps, refilled by SetNecessaryState each time a
    /// round's processing finishes.
    /// </summary>
    private static Queue<MachineHostExState> m_NecessaryStateQueue = new Queue<MachineHostExState>();

    /// <summary>
    /// StartSpin clears m_bIsWin and OnShowAwardFinished sets it; OnReadyToSpin uses it to decide
    /// how to chain autospin. m_bIsShowAward records that an award display started this round and
    /// shapes the End-step delay.
    /// </summary>
    private bool m_bIsWin = false;
    private bool m_bIsShowAward = false;
    /// <summary>
    /// Set when SlotGDK says it will trigger the spin send itself. StartSpin then skips sending,
    /// and CallSendSpinCommand sends later.
    /// </summary>
    private bool m_bIsStopSendCmd = false;

    /// <summary>
    /// Parent for the multi-jackpot bar, assigned from outside. CreateMultiJP builds nothing while
    /// it is null.
    /// </summary>
    public Transform m_MultiJPRoot;
    /// <summary>
    /// True while a jackpot mini-game runs. It stops the StartMultiJPRolling loop until
    /// JackpotMiniGameFinish clears it.
    /// </summary>
    private bool m_isJpMiniGaming = false;
    /// <summary>
    /// Coin balance at spin start, compared in OnRoundEnd with the balance after the round.
    /// </summary>
    private double m_dUserPreCoin = 0;
    /// <summary>
    /// Achievement bookkeeping. The bet is stored on every spin reply; the win and the flag are set
    /// only when social_data has single_win. AchievementCalculator reads these values and resets
    /// them.
    /// </summary>
    private bool m_isAchievementThisSpin;
    private double m_dAchievementWin = 0;
    private double m_dAchievementBet = 0;
    /// <summary>
    /// Whether the slow-network indicator is shown, so Update switches it only when the state
    /// changes.
    /// </summary>
    private bool m_bIsShowNetStatus = false;
    /// <summary>
    /// Restarted by InvokeService. Update measures how long the current request has been
    /// outstanding against it.
    /// </summary>
    private DateTimer s_timer = new DateTimer();
    public bool IsSpeicalGame { get { return isSpecialGameStarted; } }

    /// <summary>
    /// True from sending a command until its successful callback. It drives the network indicator
    /// and stops CallSendSpinCommand from sending a second spin.
    /// </summary>
    private bool m_bIsInvoking = false;
    /// <summary>
    /// Latest jackpot winners. InGameJackpotDataCallback replaces it with a one-element list on
    /// each reply that has jp_winners.
    /// </summary>
    public List<List<ALLAVEX.InGameJackpotWinnerBoxCtrl.JPWinnerInfo>> m_WinnerInfoList;
    /// <summary>
    /// Set by SendAndGetJackpotList from the index SlotGDK passes.
    /// </summary>
    public int JPWinnerListIndex = 0;
    /// <summary>
    /// Reports whether a host exists without creating one, unlike Instance.
    /// </summary>
    public static bool isMachineHostEx
    {
        get
        {
            if (instance == null)
            {
                return false;
            }
            return true;
        }
    }
    /// <summary>
    /// Destroys the host object. OnDestroy then unsubscribes and clears the singleton, so the next
    /// Instance access builds a new host.
    /// </summary>
    public static void DestroyMachineHostEx()
    {
        Destroy(instance.gameObject);
    }

    /// <summary>
    /// Polling timer for in-game jackpot data. Update sends a request when it passes
    /// m_fSendJPCmdTime seconds.
    /// </summary>
    private Timer m_UpdateTimer;
    /// <summary>
    /// Cleared when a jackpot request is sent and set again only in a successful callback, so
    /// Update never has two polls outstanding.
    /// </summary>
    private bool m_bCanUpdate = true;
    /// <summary>
    /// Polling interval in seconds. The callback also passes this value plus 2 (12 s) to SlotGDK
    /// along with the data.
    /// </summary>
    private float m_fSendJPCmdTime = 10f;
    /// <summary>
    /// Static hook invoked after each jackpot-winner refresh.
    /// </summary>
    public static Action m_GetJPWinnerListCallBack;
    /// <summary>
    /// Flags for the current feature round. OnProcessFinish clears both.
    /// </summary>
    private bool isSpecialGameStarted = false;
    private bool isSpecialGameEnded = false;
    /// <summary>
    /// Status of the held start reply, passed to SetArenaPkData together with m_StartGameJson.
    /// </summary>
    private int m_StartGameStatus;
    /// <summary>
    /// Item bonus win from a feature reply. A positive value makes OnSpecialGameEnded run the item
    /// award animation before restoring normal play.
    /// </summary>
    private double m_dItemWinTotalWin = 0;
    /// <summary>
    /// Set at the end of InMachineScene. It decides whether the start callback applies its data at
    /// once or leaves it for InMachineScene.
    /// </summary>
    private bool IsSceneReady = false;
    /// <summary>
    /// NGUI objects shown while a multiplier item is active. They are destroyed when a new trigger
    /// arrives or when the award animation finishes.
    /// </summary>
    private GameObject m_ItemMultiLabel;
    private GameObject m_ItemFreeCardInUse;
    /// <summary>
    /// Bet list from init_total_bet_list, which ItemUsedChackBet uses to restore bets after the
    /// item award.
    /// </summary>
    private JSON[] m_jItemeUsedBetID;
    private UGUI_ItemBall m_ItemBall;
    /// <summary>
    /// Set through SlotGDK when the game supplies its own win manager; the win-effect handlers then
    /// skip m_SlotAwardManager. OnInit resets it to false.
    /// </summary>
    private bool m_UseCustomWinEffect = false;
    /// <summary>
    /// m_iPlayerChooseBetID is the id last reached through the bet buttons, so Event_ClickChangeBet
    /// fires only on a real change. m_iLastChooseBetID also follows forced changes and is the id
    /// ItemUsedChackBet tries to restore.
    /// </summary>
    private int m_iPlayerChooseBetID = -1;
    private int m_iLastChooseBetID = -1;
    /// <summary>
    /// Multi-jackpot bar from CreateMultiJP. It is set to null when all three jackpot amounts read
    /// 0, which ends the rolling loop.
    /// </summary>
    private Machine.JP.TopBarJP multiJPTopBar;
    /// <summary>
    /// Whether extra-reward items work in this game, read from the start data. OnExtraTimes does
    /// nothing while it is false.
    /// </summary>
    private bool m_bExtraEnable = true;
    public bool bIsAutoSpin { get { return m_bIsAutoSpin; } }
    /// <summary>
    /// Delay in seconds before an autospin calls StartSpin again.
    /// </summary>
    private float OnReadyToSpinDelayTime = 0.75f;

    /// <summary>
    /// Waits for SlotGDK's scene-ready event so setup runs only once the machine scene exists. The
    /// other subscriptions happen in OnInit, which InMachineScene calls.
    /// </summary>
    public void Awake() {
        SlotGDK.Instance.Event_SceneIsReady += InMachineScene;
        SlotGDK.Instance.SetUsingLanguage(ChangeLang(MultLang.NowLangType));
        SlotGDK.Instance.Event_SetUseCustomWinManager += OnSetUseCustomWinManager;
        m_UpdateTimer = new Timer();
    }

    /// <summary>
    /// Runs two timers each frame. It shows the network indicator once a request has been
    /// outstanding longer than ArgsCtrl's threshold and hides it when the request completes. It
    /// also polls jackpot data at the fixed interval.
    /// </summary>
    public void Update() {

        if (m_bIsInvoking && s_timer.IsAbove(ArgsCtrl.Instance.m_fShowNetStatusDuring,false)) {
            if (TopBarManager.MonoRef != null && !m_bIsShowNetStatus) {
                TopBarManager.MonoRef.ShowNetStatus(true);
                m_bIsShowNetStatus = true;
            }
        } else {
            if (m_bIsShowNetStatus) {
                m_bIsShowNetStatus = false;
                if (TopBarManager.MonoRef != null) {
                    TopBarManager.MonoRef.ShowNetStatus(false);
                }
            }
        }

        //判断时间是否已经超时
        if (m_UpdateTimer.IsAbove(m_fSendJPCmdTime,false) && m_bCanUpdate == true) {
            // The timer is reset only after sending, so the next interval counts from this send.
            // m_bCanUpdate blocks further polls until the reply arrives.
            OnSendInGameJackpotDataCmd();
            m_UpdateTimer.Reset();
        }
    }

    /// <summary>
    /// Runs when SlotGDK reports the machine scene ready. It logs entry, builds the bottom bar and
    /// event wiring through OnInit, sets up the top-bar, jackpot and piggy-bank displays, and
    /// initializes SlotGDK. Start data that arrived earlier is applied near the end, so
    /// IsSceneReady is set only after everything else is in place.
    /// </summary>
    public void InMachineScene() {
        string className = "Slot_" + DragonCtrl.s_sNowMachineID;
        LogCtrl.Instance.SendEventToPartner(className, string.Empty, 0f,false);
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.ENTER_SLOT_MACHINE,className, string.Empty );
        Application.targetFrameRate = 60;
        OnInit();
        JackpotNumberCount.MonoRef.SetRepeatGetJackPotInfo();
        if (MonoSingleton<TopBarMainRoot>.Instance != null) {
            MonoSingleton<TopBarMainRoot>.Instance.ChangeTopBarType();

            MonoSingleton<TopBarMainRoot>.Instance.UpdateExpBarLevel(UserData.Instance.m_iLv);
            MonoSingleton<TopBarMainRoot>.Instance.UpdateExpBarExp(UserData.Instance.m_dExpMin, 0, UserData.Instance.m_dExpNum, UserData.Instance.m_dExpMax);
            MonoSingleton<TopBarMainRoot>.Instance.UpdateCoinBank(UserData.Instance.m_dCoinNum, false);
        }

        if (TopbarJackpotScreen.MonoRef!=null)
        {
            TopbarJackpotScreen.MonoRef.m_JackpotSill.CreatJackpotSill();
            // In the normal lobby, JACKPOT-type machines start the jackpot threshold from the
            // machine's minimum bet. The rich lobby uses the HRC_LAYER_A top-bar minimum instead.
            if (DragonCtrl.MachineState == DragonCtrl.DragonState.LOBBY)
            {
                if (JackpotNumberCount.MonoRef.GetJackpotType(DragonCtrl.s_sNowMachineID) == JackpotType.JACKPOT)
                {
                    double minBet = JackpotNumberCount.MonoRef.GetMinBet(DragonCtrl.s_sNowMachineID);
                    TopbarJackpotScreen.MonoRef.m_JackpotSill.SillTotalBet = minBet;
                }
            } else if(DragonCtrl.MachineState == DragonCtrl.DragonState.RICH_LOBBY)
            {
                double topbarMinBet = JackpotNumberCount.MonoRef.GetTopbarMinBet(JackpotType.HRC_LAYER_A);
                TopbarJackpotScreen.MonoRef.m_JackpotSill.SillTotalBet = topbarMinBet;
            }
        }
        TreasureBowlCtrl.Instance.SendGetTreasureBowl(false, false);
        //-----------------------------MultiJP-----------------------   
        CreateMultiJP();

        //checkJackpotSill
        CheckJackpotSill(DragonCtrl.s_sNowMachineID, (int)(m_iLinesOrCost * m_dUserBetValueNow));
        //-----------------------------MultiJP End-----------------------

        if (DragonCtrl.MachineState == DragonCtrl.DragonState.LOBBY || DragonCtrl.MachineState == DragonCtrl.DragonState.RICH_LOBBY) {
            if (LGResultHandler.s_monoRef != null)
                LGResultHandler.s_monoRef.SetToShowResult();

            PiggyBankCtrl.s_monoRef.SendPiggyBankInfo(true);
        }

        /** 底層 初始化 */
        SlotGDK.Instance.InitGame();

        // These checks read SlotGDK's start data. They run here, and again in the start callback
        // when that callback arrives after the scene.
        CheckItemStatus();
        CheckTenBillion();

        // Lets the host send its own spin commands again for the new machine.
        m_bIsStopSendCmd = false;

        if(SlotGDK.Instance.Event_SetStartGameData != null) {
            SlotGDK.Instance.Event_SetStartGameData();
        }
        IsSceneReady = true;
        // The start reply arrived before the scene was ready, so its arena or PK data is applied
        // now that the controls exist.
        if(m_StartGameJson != null) {
            SetArenaPkData(m_StartGameJson, m_StartGameStatus);
            m_StartGameJson = null;
        }
        // Records that the player has entered a slot at least once.
        if(!Local.HasKey(SaveType.HAVE_ENTER_SLOT)) {
            Local.SetInt(SaveType.HAVE_ENTER_SLOT, 1);
        }
        // A player with zero experience in the normal lobby gets the machine-intro guide step, if
        // the guide controller is enabled.
        if(UserData.Instance.m_dExpNum == 0) {
            if(BeginnersGuideController.MonoRef != null && BeginnersGuideController.MonoRef.enabled) {
                if(DragonCtrl.MachineState == DragonCtrl.DragonState.LOBBY) {
                    BeginnersGuideController.MonoRef.SetUpSlotMachineGuideStep();
                }
            }
        }
    }

    /// <summary>
    /// Builds the machine UI and wires events, in an order that matters. The bottom bar must exist
    /// before its Init, and the input controller needs its bottom bar before the slice input
    /// handler and its own Init. OnDestroy removes the subscriptions made here.
    /// </summary>
    private void OnInit() {

        SlotGDK.Instance.SetMuted(!SoundCtrl.Instance.SoundSwitch);

        /*設置動態UI panel.depth最大值。*/
        SlotGDK.Instance.SetDynamicUIDepthMax(100, QUAVATO.SlotGameEx.WinType.NoWin);

        // The root is deactivated while MainGameUICloner is added, so Unity delays the new
        // component's Awake until the root is active again, after its two flags are set.
        var dynamicUIRootObj = SlotGDK.Instance.GetDynamicUIRootObj();
        dynamicUIRootObj.SetActive(false);
        ALLAVEX.MainGameUICloner p_MainGameUICloner = dynamicUIRootObj.AddComponent<ALLAVEX.MainGameUICloner>();
        p_MainGameUICloner.m_bIsCreateLowerBar = false;
        p_MainGameUICloner.m_IsCreateMachineHost = false;
        dynamicUIRootObj.SetActive(true);

        UIAtlas p_uiAtlas = Resources.Load<UIAtlas>("NGUI/Game_UI_Info");
        SlotGDK.Instance.SetCustomGameInfo(1000, p_uiAtlas);

        GameObject goBottomBar = null;
        // UGUI machines load InGameDownBar, or InGameDownBar_Straight for vertical layouts, under
        // SlotGDK's UGUI bar. Other machines load the NGUI InGameDownBarEx under the dynamic UI
        // root. In each case the matching typed bar reference is set next to m_BottomBar.
        if(ALLAVEX.GameData.Instance.OnCheckNewMainGameHostUGUI(DragonCtrl.s_sNowMachineID)) {
            string sDownBarName = "InGameDownBar";
            if(ALLAVEX.GameData.Instance.OnCheckNewMainGameHostVerticalLayout(DragonCtrl.s_sNowMachineID)) {
                sDownBarName = "InGameDownBar_Straight";
            }
            goBottomBar = Instantiate(Resources.Load<GameObject>(sDownBarName),
                                      SlotGDK.Instance.GetUGUIDownBar().transform,
                                      false);
            // Placed first among its siblings so it renders beneath the other children of the UGUI
            // bar.
            goBottomBar.transform.SetAsFirstSibling();
            QUAVATO.UGUI_BottomBar uguiBottomBar = goBottomBar.GetComponent<QUAVATO.UGUI_BottomBar>();
            PiggyBankCtrl.s_monoRef.SetPiggyBankUGUI(uguiBottomBar.m_PiggyBank, uguiBottomBar.m_PiggyBankBtn);
            m_InputCtrlEx.m_BottomBar = goBottomBar.GetComponent<QUAVATO.BottomBarBase>();
            m_InputCtrlEx.m_UGUIBottomBar = m_InputCtrlEx.m_BottomBar as QUAVATO.UGUI_BottomBar;
        }
        else {
            goBottomBar = Instantiate(Resources.Load<GameObject>("InGameDownBarEx"),
                                      SlotGDK.Instance.GetDynamicUIRootObj().transform,
                                      false);

            m_InputCtrlEx.m_BottomBar = goBottomBar.GetComponent<QUAVATO.BottomBarBase>();
            m_InputCtrlEx.m_NGUIBottomBar = m_InputCtrlEx.m_BottomBar as QUAVATO.BottomBar;
            m_InputCtrlEx.m_UGUIBottomBar = null;
        }
        m_InputCtrlEx.m_BottomBar.Init();

        // SetBottomBarInfo hands the bar's positions to SlotGDK half a second later.
        StartCoroutine(DelayToSetBottomBarInfo());

        if(ALLAVEX.GameData.Instance.OnCheckNewMainGameHostUGUI(DragonCtrl.s_sNowMachineID)) {
            m_InputCtrlEx.SetUGUISliceInputHandler(SlotGDK.Instance.GetSliceInputRootObj());
        }
        else {
            m_InputCtrlEx.CreateSliceInputHandler(SlotGDK.Instance.GetSliceInputRootObj());
        }

        m_InputCtrlEx.Init();

        // Player input from the bottom bar; spin clicks go through StartSpin.
        m_InputCtrlEx.Event_StartAutoSpin += OnStartAutoSpin;
        m_InputCtrlEx.Event_StopAutoSpin += OnStopAutoSpin;
        m_InputCtrlEx.Event_SpinBtnClick += StartSpin;
        m_InputCtrlEx.Event_AddBetClick += OnAddBet;
        m_InputCtrlEx.Event_DecBetClick += OnDecBet;
        m_InputCtrlEx.Event_MaxBetClick += OnMaxBet;

        // SlotGDK's round lifecycle: ready to spin, reels turning, reels stopped, award display,
        // feature rounds and final processing.
        SlotGDK.Instance.Event_ReadyToSpin += OnReadyToSpin;
        SlotGDK.Instance.Event_WaitForWheelStop += OnWaitForWheelStop;
        SlotGDK.Instance.Event_WheelStop += OnWheelAllStop;

        SlotGDK.Instance.Event_ShowAwardStart += OnShowAwardStart;
        SlotGDK.Instance.Event_ShowAwardFinished += OnShowAwardFinished;
        SlotGDK.Instance.SendNextFeverCmd += OnSendFeverGameExCmd;
        SlotGDK.Instance.Event_SpecialGameStarted += OnSpecialGameStarted;
        SlotGDK.Instance.Event_SpecialGameEnded += OnSpecialGameEnded;
        SlotGDK.Instance.Event_ProcessFinish += OnProcessFinish;
        SlotGDK.Instance.Event_IsRecoveryStatus += OnRecoverStatus;
        SlotGDK.Instance.SendInGameJackpotDataCmd += OnSendInGameJackpotDataCmd;
        // SlotGDK asks the host for a jackpot winner-list prefab through this delegate.
        SlotGDK.Instance.GetWinnerListGobj += SendAndGetJackpotList;
        SlotGDK.Instance.Event_NeedSendCommand += SetNeedAutoSendSpinCommand;
        SlotGDK.Instance.Event_SendSpinCommand += CallSendSpinCommand;


        SlotGDK.Instance.Event_ActiveFreeGameBar += ActiveFreeGameBar;
        SlotGDK.Instance.Event_BlockButton += BlockDownBarButtonAndWait;
        SlotGDK.Instance.Event_SetFreeGameBarSpinTimes += SetFreeGameBarSpinTimes;
        SlotGDK.Instance.Event_SetFreeGameBarText += SetFreeGameBarSpinTimesByString;

        SlotGDK.Instance.Event_ShowEnterSpecialGameBtn += ActiveEnterSpecialGameMsg;

        SlotGDK.Instance.Event_ShowWinAnim += ShowWinAnim;
        SlotGDK.Instance.Event_ShowWinAnimCount += ShowWinAnimCount;
        SlotGDK.Instance.Event_ActiveSkipBtn += ActiveSkipBtn;
        SlotGDK.Instance.Event_ActiveSpinBtn += ActiveSpinBtn;
        SlotGDK.Instance.Event_InfoPageClosed += OnCloseInfo;

        SlotGDK.Instance.SetCustomBigWinCoinParticle(null, 0.3f);

        SlotGDK.Instance.Error += OnErrorShow;

        m_UseCustomWinEffect = false;

        // These are static events on other classes; they keep a reference to this instance until
        // OnDestroy removes the same handlers.
        SlotAwardManager.s_FinishEvent += OnWinEffectFinished;
        SlotGDK.Instance.Event_SetSGWinSoundEnable += OnCallSetSGWinSoundEnable;
        SlotGDK.Instance.Event_ResetWinEffect += OnResetWinEffect;
        SlotGDK.Instance.Event_StopWinEffect += OnStopWinEffect;
        SlotGDK.Instance.Event_PlayWinEffect += OnPlayWinEffect;
        SlotGDK.Instance.Event_ExtraTimes += OnExtraTimes;
        // Each of these windows calls PopWindowShow when it is shown or hidden, which disables or
        // enables the top-bar buttons.
        VipUpgradeMessageWindow.s_ShowCallback += PopWindowShow;
        GetProductMessage.s_ShowCallback += PopWindowShow;
        BuyCoinWindow.s_ShowCallback += PopWindowShow;
        SettingMessageWindow.s_ShowCallback += PopWindowShow;
        FeedbackWindow.s_ShowCallback += PopWindowShow;
        JackpotWinnerHistoryWindow.s_ShowCallback += PopWindowShow;
        FlashSalePage.s_ShowCallback += PopWindowShow;
        MiniJPGame.MiniJPGameController.s_StartCallback += JackpotMiniGameStart;
        MiniJPGame.MiniJPGameController.s_FinishCallback += JackpotMiniGameFinish;
        VipUpgradeMessageWindow.s_VIPUpFinishCallback += VipUpShow;
        SolleZa.EventSystemMessageWindow.s_ShowCallback += PopWindowShow;

        SoundCtrl.Instance.OnSoundSwitchCtelDelegate += OnSetMuted;
        // Recolors the bet label whenever the coin balance changes.
        UserData.Instance.OnUpdateCoinCallBack += UpdateBetColor;
        // Starts the last chosen id at the lobby's initial bet id, which is the fallback
        // ItemUsedChackBet tries first.
        m_iLastChooseBetID = DragonCtrl.s_iInitBetID;

        PiggyBankCtrl.EventPiggyBankCreate += OnCreatePiggyBankObj;
        PiggyBankCtrl.EventGetReward += OnPiggyBankGetReward;
    }

    private void OnClickRightBottomAllBtnIfAvailable() {
        if(m_InputCtrlEx.m_NowProtectStatus == QUAVATO.InputControllerEx.UserProtectStatus.CanSpin && !m_bIsAutoSpin) {
            m_InputCtrlEx.OnClickSpinButton();
        }
        else if(m_InputCtrlEx.m_NowProtectStatus == QUAVATO.InputControllerEx.UserProtectStatus.CanStop) {
            m_InputCtrlEx.OnClickStopButton();
        }
        else if(m_InputCtrlEx.m_NowProtectStatus == QUAVATO.InputControllerEx.UserProtectStatus.CanStart) {
            m_InputCtrlEx.OnClickStartButton();
        }
        else {
            m_InputCtrlEx.OnClickSkipButton();
        }
    }

    /// <summary>
    /// Waits 0.5 s after OnInit before reading the bottom bar's positions.
    /// </summary>
    private IEnumerator DelayToSetBottomBarInfo() {
        yield return new WaitForSeconds(0.5f);
        SetBottomBarInfo();
    }

    /// <summary>
    /// Gives SlotGDK the bar name, the dynamic panel depth, and the world positions of the win
    /// counter and spin button. Vertical-layout and UGUI machines both read the UGUI bar's spin
    /// button; other machines read the NGUI one.
    /// </summary>
    public void SetBottomBarInfo() {
        //設置公版 DownBar 的 WinNumberCounter RectTransform
        if(ALLAVEX.GameData.Instance.OnCheckNewMainGameHostVerticalLayout(DragonCtrl.s_sNowMachineID)) {
            SlotGDK.Instance.SetBottomBarInfo("BottonBar_ugui",
                                              DragonCtrl.s_iInGameDynamicPanelDepth,
                                              m_InputCtrlEx.m_BottomBar.WinNumberCounter.transform.position,
                                              m_InputCtrlEx.m_UGUIBottomBar.UGUI_SpinButton.transform.position);
        }
        else if (m_InputCtrlEx != null)
        {
            if(ALLAVEX.GameData.Instance.OnCheckNewMainGameHostUGUI(DragonCtrl.s_sNowMachineID)) {
                SlotGDK.Instance.SetBottomBarInfo("BottonBar_ugui",
                                                  DragonCtrl.s_iInGameDynamicPanelDepth,
                                                  m_InputCtrlEx.m_BottomBar.WinNumberCounter.transform.position,
                                                  m_InputCtrlEx.m_UGUIBottomBar.UGUI_SpinButton.transform.position);
            }
            else {
                SlotGDK.Instance.SetBottomBarInfo("BottonBar",
                                                  DragonCtrl.s_iInGameDynamicPanelDepth,
                                                  m_InputCtrlEx.m_BottomBar.WinNumberCounter.transform.position,
                                                  m_InputCtrlEx.m_NGUIBottomBar.SpinButton.transform.position);
            }
        }
    }

    private void ActiveSkipBtn(bool bActive) {
        m_InputCtrlEx.ShowSkipButton(bActive);
    }

    /// <summary>
    /// Arena games that are finished or at zero balance, and PK games for which
    /// ReceiveMainGameRoundPresend returns true, always block the spin button regardless of the
    /// requested state. In every other case bActive passes through unchanged.
    /// </summary>
    private void ActiveSpinBtn(bool bActive) {

        if(DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY) {
            if(Arena.ArenaCtrl.s_monoRef.GetIsGameFinished() ||
                Arena.ArenaCtrl.s_monoRef.GetBalance() == 0) {
                m_InputCtrlEx.BlockSpinButton(true);
                return;
            }
        }
        else if(DragonCtrl.MachineState == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY) {
            if(PKTourCtrl.Instance.ReceiveMainGameRoundPresend(null)) {
                m_InputCtrlEx.BlockSpinButton(true);
                return;
            }
        }

        m_InputCtrlEx.BlockSpinButton(bActive);
    }

    /// <summary>
    /// Plays the win count-up on the bar and asks the piggy bank to animate from the win area. On
    /// NGUI bars the source point is offset by (-0.15, 0.1) from the win counter.
    /// </summary>
    private void ShowWinAnim(double dWinNum, float fAnimTime) {
        m_InputCtrlEx.ShowWinAnim(dWinNum, fAnimTime);
        if(ALLAVEX.GameData.Instance.OnCheckNewMainGameHostUGUI(DragonCtrl.s_sNowMachineID)) {
            PiggyBankCtrl.s_monoRef.GetPiggyBankEnable(1, m_InputCtrlEx.m_UGUIBottomBar.m_PiggyWinTransform.position);
        }
        else {
            PiggyBankCtrl.s_monoRef.GetPiggyBankEnable(1, m_InputCtrlEx.m_BottomBar.WinNumberCounter.transform.position + new Vector3(-0.15f, 0.1f));
        }
    }

    /// <summary>
    /// Same as ShowWinAnim, but uses the bar's counting animation.
    /// </summary>
    private void ShowWinAnimCount(double dWinNum, float fAnimTime) {
        m_InputCtrlEx.ShowWinAnimCount(dWinNum, fAnimTime);
        if(ALLAVEX.GameData.Instance.OnCheckNewMainGameHostUGUI(DragonCtrl.s_sNowMachineID)) {
            PiggyBankCtrl.s_monoRef.GetPiggyBankEnable(1, m_InputCtrlEx.m_UGUIBottomBar.m_PiggyWinTransform.position);
        }
        else {
            PiggyBankCtrl.s_monoRef.GetPiggyBankEnable(1, m_InputCtrlEx.m_BottomBar.WinNumberCounter.transform.position + new Vector3(-0.15f, 0.1f));
        }
    }

    private void WinCountingStarted() {
        if(m_EventWinCountingStart != null) {
            m_EventWinCountingStart(null);
        }
    }

    private void ActiveFreeGameBar(bool bActive) {
        m_InputCtrlEx.ShowFreeGameBar(bActive);
    }

    private void BlockDownBarButtonAndWait() {
        m_InputCtrlEx.BlockSpinAndWait();
    }

    private void SetFreeGameBarSpinTimes(int iCurrentTimes, int iTotalTimes) {
        m_InputCtrlEx.SetFreeGameBarSpinTimes(iCurrentTimes, iTotalTimes);
    }

    private void SetFreeGameBarSpinTimesByString(string sCurrentText) {
        m_InputCtrlEx.SetFreeGameBarSpinTimesByString(sCurrentText);
    }

    /// <summary>
    /// Shows the button for entering a feature round and lets the bottom-right control start it.
    /// When the community feature is on, it calls HandleTableSlideOut(false, true); OnCloseInfo and
    /// the end of a feature round call it with true.
    /// </summary>
    private void ActiveEnterSpecialGameMsg() {
        m_InputCtrlEx.ShowStartSpecialGameButton();
        m_InputCtrlEx.SetUserProtectStatus(QUAVATO.InputControllerEx.UserProtectStatus.CanStart);

        if(InGameCommunity.InGameRoomSystem.Instance != null &&
            InGameCommunityCtrl.Instance.InGameCommunitySwitch) {
            InGameCommunity.InGameRoomSystem.Instance.HandleTableSlideOut(false, true);
        }
    }

    /// <summary>
    /// The autospin flag follows the input controller's events; IsStatusErrorAndShowErrorMsg also
    /// clears it on a server error.
    /// </summary>
    private void OnStartAutoSpin() {
        m_bIsAutoSpin = true;
    }

    private void OnStopAutoSpin() {
        m_bIsAutoSpin = false;
    }

    private void OnCloseInfo() {
        m_InputCtrlEx.OnClickInfoCloseButton();
        if(InGameCommunity.InGameRoomSystem.Instance != null &&
            InGameCommunityCtrl.Instance.InGameCommunitySwitch) {
            InGameCommunity.InGameRoomSystem.Instance.HandleTableSlideOut(true, true);
        }
    }

    /// <summary>
    /// Attaches the piggy bank at local (0, 77) under the NGUI total-bet label, so it depends on
    /// the NGUI bar being present.
    /// </summary>
    private void OnCreatePiggyBankObj(GameObject piggyBank) {
        piggyBank.transform.SetParent(m_InputCtrlEx.m_NGUIBottomBar.TotalBetLabelUI.transform);
        piggyBank.transform.localPosition = new Vector3(0, 77, 0);
        piggyBank.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Collecting the piggy-bank reward stops autospin.
    /// </summary>
    private void OnPiggyBankGetReward() {
        m_InputCtrlEx.OnStopAutoSpin();
    }

    //StartGameEx
    public void OnSendStartGameExCmd() {
        // Sends the start command with the machine id, the lobby's initial bet id and the client
        // version; StartGameExCallback handles the reply. InvokeService runs first so the network
        // indicator measures from the send.
        InvokeService();

        JSON jsonRoot = new JSON();
        jsonRoot["game_id"] = DragonCtrl.s_sNowMachineID;
        jsonRoot["select_bet_id"] = DragonCtrl.s_iInitBetID;
        jsonRoot["publish_ver"] = DeviceInfo.GameRealVersion();
        NetCnct.Instance.SendCmd(CMD.START_GAME_EX, jsonRoot, StartGameExCallback);


        if(InGameCommunity.InGameRoomSystem.Instance != null &&
            InGameCommunityCtrl.Instance.InGameCommunitySwitch) {
            InGameCommunity.InGameRoomSystem.Instance.RestartInGameTimer();
        }
    }

    /// <summary>
    /// Arena start: identifies the room and seat instead of a bet, and the reply goes through the
    /// same StartGameExCallback.
    /// </summary>
    public void OnSendArenaStartGameExCmd(string strRoomdID, string strSeat, string strGameID) {
        InvokeService();

        JSON jsonRoot = new JSON();
        jsonRoot["room_id"] = strRoomdID;
        jsonRoot["seat_sn"] = strSeat;
        jsonRoot["game_id"] = strGameID;
        jsonRoot["publish_ver"] = DeviceInfo.GameRealVersion();
        NetCnct.Instance.SendCmd(CMD.ARENA_START_GAME_EX, jsonRoot, StartGameExCallback);
    }

    /// <summary>
    /// PK start: the caller builds the payload, and the reply goes to the shared callback.
    /// </summary>
    public void OnSendPKStartGameExCmd(JSON json) {
        InvokeService();

        NetCnct.Instance.SendCmd(CMD.PK_START_GAME_EX, json, StartGameExCallback);
    }

    /// <summary>
    /// Handles every start reply. It builds the bet list from bet_info, keeping only ids in
    /// DragonCtrl.s_AllBetList, computes the unlocked bounds and selects the initial bet. A
    /// recoverable game_state can override that bet, and the player's data is refreshed. The full
    /// reply goes to SlotGDK; item checks and arena or PK data run now if the scene is ready,
    /// otherwise InMachineScene runs them.
    /// </summary>
    private void StartGameExCallback(string sArkType,
                                     Ark.ArkClient.ResultStatus status,
                                     JSON cmdData,
                                     string sSN,
                                     Ark.ArkConnModule www,
                                     JSON extraLocalData) {

        // On a non-zero status the error handler has already shown its message, so nothing else
        // here runs.
        if(IsStatusErrorAndShowErrorMsg(cmdData, www, extraLocalData)) { return; }
        // Only logs when the machine is not flagged as a GameEx module; processing continues.
        if(ALLAVEX.GameData.Instance.OnCheckNewMainGameHostEx(DragonCtrl.s_sNowMachineID) != ALLAVEX.GameData.ModuleType.GameEx) {
            LogCtrl.Instance.AddErrorLog(ErrorType.SLOTGAME_EX, 149, ErrorCode.ErrorScene.ToString(), DragonCtrl.s_sNowMachineID);
        }

        CancelInvokeService();
        JSON dataJS = cmdData.ToJSON("data");

        // max_lines takes priority over max_costs. When neither key is present, m_iLinesOrCost
        // keeps its previous value.
        if(dataJS.fields.ContainsKey("max_lines")) {
            m_iLinesOrCost = dataJS.ToInt("max_lines");
        }
        else if(dataJS.fields.ContainsKey("max_costs")) {
            m_iLinesOrCost = dataJS.ToInt("max_costs");
        }
        else {
            ErrorMsg = "MachineHostEx Error:Dont have Line Or Cost";
            Debug.LogError("MachineHostEx Error:Dont have Line Or Cost");
        }

        if(dataJS.fields.ContainsKey("fixed_lines")) {
            m_bFixedLineOrCost = dataJS.ToBoolean("fixed_lines");
        }
        else if(dataJS.fields.ContainsKey("fixed_costs")) {
            m_bFixedLineOrCost = dataJS.ToBoolean("fixed_costs");
        }
        else {
            ErrorMsg = "MachineHostEx Error:Dont have fixed_lines Or fixed_costs";
            Debug.LogError("MachineHostEx Error:Dont have fixed_lines Or fixed_costs");
        }
        // The bet list is rebuilt from scratch on each start; m_TenBillionBetList is not cleared.
        m_ThisGameBetList.Clear();
        JSON[] jsonBetInfoAry = dataJS.ToArray<JSON>("bet_info");
        // Stays 0 only when no entry in this reply has special_bet > 0. Otherwise it ends as the
        // id of the last such entry, or -1 when that id was already stored.
        int iSpecialBetCheck = 0;
        double dSpecialBet = 0;
        for(int i = 0; i < jsonBetInfoAry.Length; i++) {
            // Keeps a server bet only when its id appears in the global bet list; the break adds
            // it at most once per server entry.
            for(int j = 0; j < DragonCtrl.s_AllBetList.Count; j++) {
                if(jsonBetInfoAry[i].ToInt("bet_id") == DragonCtrl.s_AllBetList[j].m_iID) {
                    dSpecialBet = jsonBetInfoAry[i].ToDouble("special_bet");
                    // A special bet is also recorded in m_TenBillionBetList, once per id, while
                    // its copy in m_ThisGameBetList has no special condition.
                    if(dSpecialBet > 0) {
                        iSpecialBetCheck = jsonBetInfoAry[i].ToInt("bet_id");
                        foreach(BetInfo p_Info in m_TenBillionBetList) {
                            if(p_Info.m_iID == iSpecialBetCheck) {
                                iSpecialBetCheck = -1;
                                break;
                            }
                        }
                        if(iSpecialBetCheck != -1) {
                            m_TenBillionBetList.Add(new BetInfo(jsonBetInfoAry[i].ToInt("bet_id"),
                                                                jsonBetInfoAry[i].ToInt("line_bet"),
                                                                jsonBetInfoAry[i].ToInt("unlock_level"),
                                                                jsonBetInfoAry[i].ToInt("unlock_vip_level"),
                                                                dSpecialBet));
                        }
                    }

                    m_ThisGameBetList.Add(new BetInfo(jsonBetInfoAry[i].ToInt("bet_id"),
                                                      jsonBetInfoAry[i].ToInt("line_bet"),
                                                      jsonBetInfoAry[i].ToInt("unlock_level"),
                                                      jsonBetInfoAry[i].ToInt("unlock_vip_level")));
                    break;
                }
            }
        }
        // When this reply has no special bet, the recorded special bets are added back if their
        // ids are missing. Example: recorded id 30 and reply ids 10 and 20 give a list of 10, 20
        // and 30 before sorting.
        if(iSpecialBetCheck == 0 && m_TenBillionBetList.Count > 0) {
            bool bIsSpecialBetInfo = false;
            foreach(BetInfo p_Info in m_TenBillionBetList) {
                bIsSpecialBetInfo = false;
                foreach(BetInfo p_InfoCheckIn in m_ThisGameBetList) {
                    if(p_Info.m_iID == p_InfoCheckIn.m_iID) {
                        bIsSpecialBetInfo = true;
                        break;
                    }
                }
                if(!bIsSpecialBetInfo) {
                    m_ThisGameBetList.Add(new BetInfo(p_Info.m_iID, p_Info.m_iLineBet, p_Info.m_iUnlockLv, p_Info.m_iUnlockVip));
                }
            }
        }

        // Sorted ascending by line bet, so index 0 is the smallest bet and OnAddBet and OnDecBet
        // step between neighbours.
        m_ThisGameBetList.Sort((BetInfo a, BetInfo b) => { return a.m_iLineBet.CompareTo(b.m_iLineBet); });

        m_iThisGameBetMin = dataJS.ToInt("bet_id_min");
        m_dThisGameBetMin = dataJS.ToDouble("bet_value_min");

        m_iThisGameBetMax = dataJS.ToInt("bet_id_max");
        m_dThisGameBetMax = dataJS.ToDouble("bet_value_max");

        m_dBetVipLimit = dataJS.ToDouble("bet_vip_limit");

        // Recomputes the unlocked min and max line bets for the player's current level and VIP
        // level.
        MakeGameUseBet(m_ThisGameBetList, UserData.Instance.m_iLv, UserData.Instance.m_iVIPLv);

        int ichooseBetId = DragonCtrl.s_iInitBetID;

        // Looks up the initial bet id's line bet and selects it. An id missing from the list gives
        // line bet 0 and index -1.
        FindBetIndex(GetBetValue(ichooseBetId));

        // A game_state block means an unfinished game is being recovered. Its costs or lines
        // (costs checked first here) and its bet id replace the defaults.
        if(dataJS.fields.ContainsKey("game_state")) {
            JSON recoverJS = dataJS.ToJSON("game_state");
            if(recoverJS.fields.ContainsKey("current_costs")) {
                m_iLinesOrCost = recoverJS.ToInt("current_costs");
            }
            else if(recoverJS.fields.ContainsKey("current_lines")) {
                m_iLinesOrCost = recoverJS.ToInt("current_lines");
            }
            else {
                ErrorMsg = "MachineHostEx Error:Dont have recover costs or lines";
                Debug.LogError("MachineHostEx Error:Dont have recover costs or lines");
            }
            if(recoverJS.fields.ContainsKey("current_bet_id")) {
                FindBetIndex(GetBetValue(recoverJS.ToInt("current_bet_id")));
            }
        }

        // Outside the arena and PK, the total bet shows red when it exceeds the player's coins; in
        // the arena and PK this call shows white.
        if(DragonCtrl.MachineState != DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY &&
            DragonCtrl.MachineState != DragonCtrl.DragonState.ARENA_LOBBY) {
            if(BaseFunc.CompareDouble(m_iLinesOrCost * m_dUserBetValueNow, UserData.Instance.m_dCoinNum, 3) > 0) {
                m_InputCtrlEx.SetBetInfo(m_iLinesOrCost, m_dUserBetValueNow, m_iLinesOrCost * m_dUserBetValueNow, Color.red);
            }
            else {
                m_InputCtrlEx.SetBetInfo(m_iLinesOrCost, m_dUserBetValueNow, m_iLinesOrCost * m_dUserBetValueNow, Color.white);
            }
        }
        else {
            m_InputCtrlEx.SetBetInfo(m_iLinesOrCost, m_dUserBetValueNow, m_iLinesOrCost * m_dUserBetValueNow, Color.white);
        }
        SetTopBarButtonEnable(true);

        // Passes autospin options to the input controller when the server sends them.
        if(dataJS.fields.ContainsKey("auto_spin_info")) {
            m_InputCtrlEx.SetStartGameData(dataJS.ToJSON("auto_spin_info"));
        }

        // Platform data: the league hint (false when absent), achievement data, and the server's
        // values for level, experience, VIP level and coins.
        if(dataJS.fields.ContainsKey("social_data")) {
            JSON socialDataJS = dataJS.ToJSON("social_data");

            DragonCtrl.s_isLeagueHintEnable = false;
            if(socialDataJS.fields.ContainsKey("league_hint_enable")) {
                DragonCtrl.s_isLeagueHintEnable = socialDataJS.ToBoolean("league_hint_enable");
            }

            if(socialDataJS.fields.ContainsKey("achievement_info")) {
                SlotAchievementCalculator.Instance.ResolveSlotAchievementData(socialDataJS);
            }

            if(socialDataJS.fields.ContainsKey("user_info")) {
                JSON userInfoJS = socialDataJS.ToJSON("user_info");
                // These overwrite the local user data with the server's values.
                UserData.Instance.m_iLv = userInfoJS.ToInt("game_level");
                UserData.Instance.m_dExpNum = userInfoJS.ToDouble("exp");
                UserData.Instance.m_iVIPLv = userInfoJS.ToInt("vip_level");
                UserData.Instance.m_dCoinNum = userInfoJS.ToDouble("coin");
            }
        }

        // SlotGDK receives the whole reply, not only its data block.
        SlotGDK.Instance.SetStartGameData(cmdData);

        // Kept for SetArenaPkData, and cleared below when it can be applied now.
        m_StartGameJson = dataJS;
        m_StartGameStatus = (int)status;

        // The scene is already set up, so this repeats the steps InMachineScene would have run
        // with this data.
        if(IsSceneReady) {
            CheckItemStatus();
            CheckTenBillion();
            if(SlotGDK.Instance.Event_SetStartGameData != null) {
                SlotGDK.Instance.Event_SetStartGameData();
            }
            SetArenaPkData(m_StartGameJson, m_StartGameStatus);
            m_StartGameJson = null;
        }

        // External listeners run only after all the state above is set.
        if(StartGameExAction != null) { StartGameExAction(); }

        AchievementCalculator();
    }

    /// <summary>
    /// In PK, matches the bet to the battle's total bet and passes the start data to the PK
    /// controller. In the arena, passes it to the arena controller and shows the arena balance.
    /// Both feed achievement data. Exceptions are logged and reported as a client-protect error
    /// instead of propagating.
    /// </summary>
    public void SetArenaPkData(JSON dataJS, int status) {
        try {
            if(DragonCtrl.MachineState == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY) {
                SetBetIDByBetValue(PKTourCtrl.Instance.GetBattleBet());
                PKTourCtrl.Instance.CheckStartGameData(status, dataJS);
                SlotAchievementCalculator.Instance.ResolveSlotAchievementData(dataJS);
            }
            else if(DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY) {
                Arena.ArenaCtrl.s_monoRef.CheckStartGameData(status, dataJS);
                UpdateCoin(Arena.ArenaCtrl.s_monoRef.GetBalance());
                SlotAchievementCalculator.Instance.ResolveSlotAchievementData(dataJS);
            }
        }
        catch(Exception e) {
            Debug.LogError(e.ToString());
            LogCtrl.Instance.AddErrorLog(ErrorType.CLIENT_PROTECT, 10, string.Empty, string.Empty);
        }
    }

    /// <summary>
    /// Only the arena has a separate balance label; in other states this call does nothing. N0
    /// rounds to whole units with group separators, for example 12345.6 becomes 12,346 in an
    /// English-style culture.
    /// </summary>
    public void UpdateCoin(double dBalance) {
        if(DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY) {
            UpdateArenaBalanceLabelUI(dBalance.ToString("N0"));
        }
    }

    /// <summary>
    /// 以後端Start回應的下注金額做標準設定跟顯示
    /// </summary>
    /// <param name="dval"></param>
    public void SetBetIDByBetValue(int dval) {
        // Searches from the highest entry for a line bet whose total equals dval; with 50 lines, a
        // dval of 5,000 selects line bet 100. When nothing matches, the previous value and index
        // stay and are applied again below.
        for(int i = m_ThisGameBetList.Count - 1; i >= 0; i--) {
            if(m_ThisGameBetList[i].m_iLineBet * m_iLinesOrCost == dval) {
                m_dUserBetValueNow = m_ThisGameBetList[i].m_iLineBet;
                m_iBetDataIndex = i;
                break;
            }
        }
        // The lobby-wide initial id and the last chosen id both follow this forced bet.
        DragonCtrl.s_iInitBetID = m_iLastChooseBetID = m_ThisGameBetList[m_iBetDataIndex].m_iID;
        CheckJackpotSill(DragonCtrl.s_sNowMachineID, (int)(m_iLinesOrCost * m_dUserBetValueNow));
        m_InputCtrlEx.SetBetInfo(m_iLinesOrCost, m_dUserBetValueNow, m_iLinesOrCost * m_dUserBetValueNow, Color.white);
        m_InputCtrlEx.OnChangeBet();
        if(SlotGDK.Instance.Event_ClickChangeBet != null) {
            SlotGDK.Instance.Event_ClickChangeBet();
        }
    }


    /// <summary>
    /// Spin entry point for the spin button and for autospin's delayed Invoke. It first cancels any
    /// pending Invoke of itself so an autospin cannot fire twice. It then checks the spin is
    /// allowed and affordable, sets input to wait, shows the balance minus the bet, and sends the
    /// spin unless SlotGDK will send it.
    /// </summary>
    private void StartSpin() {
        m_bIsWin = false;
        CancelInvoke("StartSpin");

        if(m_InputCtrlEx.m_NowProtectStatus != QUAVATO.InputControllerEx.UserProtectStatus.CanSpin) { return; }


        /*修正競技場遊戲餘額不足，處理為一滿token，或者是調整下注值。*/
        if(DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY) {
            // A zero arena balance ends autoplay. Otherwise the highest bet whose total fits the
            // balance is chosen and the spin continues. Example: 50 lines, balance 3,000 and line
            // bets 10, 20, 50 and 100 give totals of 500, 1,000, 2,500 and 5,000, so 50 is picked.
            // When none fits, the previous index stays.
            if(Arena.ArenaCtrl.s_monoRef.IsBalanceNotEnough(m_iLinesOrCost * m_dUserBetValueNow)) {
                double dArenaBalance = Arena.ArenaCtrl.s_monoRef.GetBalance();
                if(dArenaBalance == 0) {
                    StopGameAutoPlay();
                    return;
                }
                else {
                    for(int i = m_ThisGameBetList.Count - 1; i >= 0; i--) {
                        if(m_ThisGameBetList[i].m_iLineBet * m_iLinesOrCost <= dArenaBalance) {
                            m_dUserBetValueNow = m_ThisGameBetList[i].m_iLineBet;
                            m_iBetDataIndex = i;
                            break;
                        }
                    }
                    DragonCtrl.s_iInitBetID = m_iLastChooseBetID = m_ThisGameBetList[m_iBetDataIndex].m_iID;
                    CheckJackpotSill(DragonCtrl.s_sNowMachineID, (int)(m_iLinesOrCost * m_dUserBetValueNow));
                    m_InputCtrlEx.SetBetInfo(m_iLinesOrCost, m_dUserBetValueNow, m_iLinesOrCost * m_dUserBetValueNow, Color.white);
                    m_InputCtrlEx.OnChangeBet();
                    if(SlotGDK.Instance.Event_ClickChangeBet != null) {
                        SlotGDK.Instance.Event_ClickChangeBet();
                    }
                }
            }
        }
        else if(DragonCtrl.MachineState != DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY) {

            // Outside the arena and PK, a total bet above the player's coins stops the spin. The
            // buy-coin prompt appears unless TacoCtrl reports a process running, autospin stops,
            // and the spin button is restored.
            bool bIsSpinBtn = m_iLinesOrCost * m_dUserBetValueNow > UserData.Instance.m_dCoinNum ? true : false;

            if(bIsSpinBtn) {
                if(!TacoCtrl.Instance.m_bIsTacoProcess) {
                    TopBarMainRoot.MonoRef.TriggerBuyCoin();
                }
                if(m_bIsAutoSpin) {
                    m_InputCtrlEx.OnStopAutoSpin();
                }
                m_InputCtrlEx.ShowSpinButton();
                m_InputCtrlEx.SetUserProtectStatus(QUAVATO.InputControllerEx.UserProtectStatus.CanSpin);

                return;
            }
        }

        // From here the round is committed, and input waits for the server.
        m_InputCtrlEx.SetUserProtectStatus(QUAVATO.InputControllerEx.UserProtectStatus.Wait);

        OnRoundStart();

        // Autospin prepares its next spin; a manual spin blocks the button until the round
        // finishes.
        if(m_bIsAutoSpin) {
            m_InputCtrlEx.SetNextAutoSpin();
        }
        else {
            m_InputCtrlEx.BlockSpinAndWait();
        }
        m_InputCtrlEx.ForceStopWinAnim();

        // The win number is reset after 1 s only in normal play mode.
        if(SlotGDK.Instance.GetPlayMode() == QUAVATO.SlotGameEx.GamePlayMode.Normal) {
            m_InputCtrlEx.DelayToResetWinNum(1.0f);
        }

        // Shows the balance already reduced by the total bet before the server replies;
        // OnProcessFinish later shows the server's balance.
        MonoSingleton<TopBarMainRoot>.Instance.UpdateCoinBank(UserData.Instance.m_dCoinNum - m_dUserBetValueNow * m_iLinesOrCost, false);

        if(ALLAVEX.GameData.Instance.OnCheckNewMainGameHostUGUI(DragonCtrl.s_sNowMachineID)) {
            PiggyBankCtrl.s_monoRef.GetPiggyBankEnable(0, m_InputCtrlEx.m_UGUIBottomBar.m_PiggyCoinTransform.transform.position);
        }
        else {
            PiggyBankCtrl.s_monoRef.GetPiggyBankEnable(0, m_InputCtrlEx.m_NGUIBottomBar.TotalBetLabelUI.transform.position + new Vector3(-0.15f, 0.1f));
        }
        // Moves the beginners guide past its play-button step.
        BeginnersGuideController.MonoRef.Transit("StepMI-PlayButton", 0);
        if(SlotGDK.Instance.Event_Spin != null) { SlotGDK.Instance.Event_Spin(); }
        // Skipped when SlotGDK has taken over sending; CallSendSpinCommand sends the spin later.
        if(!m_bIsStopSendCmd) {
            OnSendSpinExCmd();
        }
    }

    /// <summary>
    /// Acts only while autospin is on: it stops autospin and returns the button to a spinnable
    /// state.
    /// </summary>
    public void StopGameAutoPlay() {
        if(m_bIsAutoSpin) {
            m_InputCtrlEx.OnStopAutoSpin();
            m_InputCtrlEx.ShowSpinButton();
            m_InputCtrlEx.SetUserProtectStatus(QUAVATO.InputControllerEx.UserProtectStatus.CanSpin);
        }
    }

    /// <summary>
    /// A false flag means SlotGDK will trigger the send itself.
    /// </summary>
    private void SetNeedAutoSendSpinCommand(bool bFlag) {
        m_bIsStopSendCmd = !bFlag;
    }

    /// <summary>
    /// Ignored while a command is outstanding, so this path never sends a second spin before the
    /// first reply.
    /// </summary>
    private void CallSendSpinCommand() {
        if(m_bIsInvoking) return;
        OnSendSpinExCmd();
    }

    //SpinEx
    public void OnSendSpinExCmd() {
        // Sends the bet id of the current line bet and the line count. The arena adds its room and
        // seat, and PK adds the battle bet and battle id; each uses its own command, but all
        // replies go to SpinExCallback. GetBetID returns 0 when the current line bet matches no
        // entry.
        InvokeService();

        JSON jsonRoot = new JSON();
        jsonRoot["bet_id"] = GetBetID(m_dUserBetValueNow);
        jsonRoot["bet_lines_or_ways"] = m_iLinesOrCost;

        if(DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY) {
            jsonRoot["room_id"] = Arena.ArenaCtrl.s_monoRef.m_strEnterRoomID;
            jsonRoot["seat_sn"] = Arena.ArenaCtrl.s_monoRef.m_strEnterSeatSn;
            NetCnct.Instance.SendCmd(CMD.ARENA_SPIN_EX, jsonRoot, SpinExCallback);
        }
        else if(DragonCtrl.MachineState == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY) {
            jsonRoot["pk_battle_line_bet_value"] = PKTourCtrl.Instance.GetBattleBet();
            jsonRoot["pk_battle_id"] = PKTourCtrl.Instance.GetBattleID();
            NetCnct.Instance.SendCmd(CMD.PK_SPIN_EX, jsonRoot, SpinExCallback);
        }
        else {
            NetCnct.Instance.SendCmd(CMD.SPIN_EX, jsonRoot, SpinExCallback);
        }

        if(InGameCommunity.InGameRoomSystem.Instance != null &&
            InGameCommunityCtrl.Instance.InGameCommunitySwitch) {
            InGameCommunity.InGameRoomSystem.Instance.RestartInGameTimer();
        }
    }

    //DataSampleFromPro
    private void SpinExCallback(string sArkType,
                                Ark.ArkClient.ResultStatus status,
                                JSON cmdData,
                                string sSN,
                                Ark.ArkConnModule www,
                                JSON extraLocalData) {
        
        if(IsStatusErrorAndShowErrorMsg(cmdData, www, extraLocalData)) { return; }

        CancelInvokeService();

        SlotGDK.Instance.SetSpinData(cmdData);

        // The achievement bet is the total bet at the time the reply arrives.
        SetAchievementBet(m_iLinesOrCost * m_dUserBetValueNow);
        JSON dataJS = cmdData.ToJSON("data");

        if(dataJS.fields.ContainsKey("social_data")) {
            var socialDataJS = dataJS.ToJSON("social_data");
            if(socialDataJS.fields.ContainsKey("user_status")) {
                m_UserStatusJson = socialDataJS.ToJSON("user_status");
            }
            if(socialDataJS.fields.ContainsKey("balance")) {
                UserData.Instance.m_dCoinNum = socialDataJS.ToDouble("balance");
            }
            if(socialDataJS.fields.ContainsKey("big_win_info")) {
                // The whole social_data object is kept; AchievementCalculator and the share popup
                // read big_win_info from it.
                m_BigWinJson = socialDataJS;
            }
            if(socialDataJS.fields.ContainsKey("jackpot_win")) {
                m_JackpotJson = socialDataJS;
            }
            if(socialDataJS.fields.ContainsKey("game_level_info")) {
                m_LevelUpJson = socialDataJS;
            }
            // Achievement values are set only when single_win is present.
            if(socialDataJS.fields.ContainsKey("single_win")) {
                GetAchievementValue(socialDataJS);
                AchievementCalculator();
            }
            if(socialDataJS.fields.ContainsKey("league_hint_enable")) {
                DragonCtrl.s_isLeagueHintEnable = socialDataJS.ToBoolean("league_hint_enable");
            }
            else {
                DragonCtrl.s_isLeagueHintEnable = false;
            }

            // GetLevelByString maps the level letter to a number, and zero remaining times closes
            // the extra display. Without extra_award, the extra win resets to 0.
            if(socialDataJS.fields.ContainsKey("extra_award")) {
                JSON p_extra_JSon = socialDataJS.ToJSON("extra_award");
                m_SlotAwardManager.m_iExtraLevel = GetLevelByString(p_extra_JSon.ToString("level"));
                m_SlotAwardManager.m_dExtraWin = p_extra_JSon.ToDouble("reward_coin");
                m_SlotAwardManager.m_iExtraMultiple = p_extra_JSon.ToInt("reward_multiple");
                m_SlotAwardManager.m_iExtraTimes = p_extra_JSon.ToInt("left_times");
                if(m_SlotAwardManager.m_iExtraTimes == 0) {
                    m_InputCtrlEx.m_BottomBar.ExtraClose();
                }
            }else {
                m_SlotAwardManager.m_dExtraWin = 0;
            }


            // The league hint goes to the bottom bar when the input controller exists, and
            // otherwise to the top bar.
            if(m_InputCtrlEx != null) {
                m_InputCtrlEx.SetLeagueHintEnable(DragonCtrl.s_isLeagueHintEnable);
            }
            else if(TopBarManager.MonoRef != null) {
                TopBarManager.MonoRef.SetLeagueHintEnable(DragonCtrl.s_isLeagueHintEnable);
            }
        }
        else {
            Debug.Log("沒有平台需要資料");
        }
        // In the arena, a zero balance with no pending win score tells the arena controller that
        // the win count finished at 0.
        if(DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY) {
            Arena.ArenaCtrl.s_monoRef.ReceivedSpinCallback((int)status, dataJS);
            UpdateCoin(Arena.ArenaCtrl.s_monoRef.GetBalance());
            if(Arena.ArenaCtrl.s_monoRef.GetBalance() == 0 && Arena.ArenaCtrl.s_monoRef.GetWinScoreNoClear() == 0) {
                Arena.ArenaCtrl.s_monoRef.ReceiveMainGameWinCountStarted(0);
            }
        }
        else if(DragonCtrl.MachineState == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY) {
            PKTourCtrl.Instance.ReceivedSpinCallback((int)status, dataJS);
        }
    }

    //NextFeverEx
    public void OnSendFeverGameExCmd(int _Id, JSON _data) {
        // Sends the feature-round id, plus _data only when it is not null, through the command for
        // the current lobby state. Every reply goes to FeverGameExCallback.
        InvokeService();

        JSON jsonRoot = new JSON();
        jsonRoot["sg_id"] = _Id;
        if(_data != null) {
            jsonRoot["data"] = _data;
        }

        if(DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY) {
            //若GameFinished則不需要再送Cmd了
            if(!Arena.ArenaCtrl.s_monoRef.GetIsGameFinished()) {
                jsonRoot["room_id"] = Arena.ArenaCtrl.s_monoRef.m_strEnterRoomID;
                jsonRoot["seat_sn"] = Arena.ArenaCtrl.s_monoRef.m_strEnterSeatSn;
                NetCnct.Instance.SendCmd(CMD.ARENA_NEXT_FEVER_EX, jsonRoot, FeverGameExCallback);
            }
        }
        else if(DragonCtrl.MachineState == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY) {
            jsonRoot["pk_battle_id"] = PKTourCtrl.Instance.GetBattleID();
            NetCnct.Instance.SendCmd(CMD.PK_NEXT_FEVER_EX, jsonRoot, FeverGameExCallback);
        }
        else {
            NetCnct.Instance.SendCmd(CMD.NEXT_FEVER_EX, jsonRoot, FeverGameExCallback);
        }
        if(InGameCommunity.InGameRoomSystem.Instance != null &&
            InGameCommunityCtrl.Instance.InGameCommunitySwitch) {
            InGameCommunity.InGameRoomSystem.Instance.RestartInGameTimer();
        }
    }

    //DataSampleFromPro
    private void FeverGameExCallback(string sArkType,
                                     Ark.ArkClient.ResultStatus status,
                                     JSON cmdData,
                                     string sSN,
                                     Ark.ArkConnModule www,
                                     JSON extraLocalData) {
        if(IsStatusErrorAndShowErrorMsg(cmdData, www, extraLocalData)) { return; }

        CancelInvokeService();
        // The player can stop the feature round's reels as soon as the data arrives.
        m_InputCtrlEx.SetUserProtectStatus(QUAVATO.InputControllerEx.UserProtectStatus.CanStop);

        SlotGDK.Instance.SetNextFeverData(cmdData);

        JSON dataJS = cmdData.ToJSON("data");

        if(dataJS.fields.ContainsKey("social_data")) {
            var socialDataJS = dataJS.ToJSON("social_data");
            if(socialDataJS.fields.ContainsKey("balance")) {
                UserData.Instance.m_dCoinNum = socialDataJS.ToDouble("balance");
            }
            if(socialDataJS.fields.ContainsKey("big_win_info")) {
                m_BigWinJson = socialDataJS;
            }
            if(socialDataJS.fields.ContainsKey("jackpot_win")) {
                m_JackpotJson = socialDataJS;
            }
            if(socialDataJS.fields.ContainsKey("game_level_info")) {
                m_LevelUpJson = socialDataJS;
            }
            if(socialDataJS.fields.ContainsKey("single_win")) {
                GetAchievementValue(socialDataJS);
                AchievementCalculator();
            }
            if(socialDataJS.fields.ContainsKey("league_hint_enable")) {
                DragonCtrl.s_isLeagueHintEnable = socialDataJS.ToBoolean("league_hint_enable");
            }
            else {
                DragonCtrl.s_isLeagueHintEnable = false;
            }

            // Read from the data block rather than social_data, but only when social_data exists.
            if(dataJS.fields.ContainsKey("item_bonus_total_win")) {
                m_dItemWinTotalWin = dataJS.ToDouble("item_bonus_total_win");
            }

            if(dataJS.fields.ContainsKey("init_total_bet_list")) {
                m_jItemeUsedBetID = dataJS.ToArray<JSON>("init_total_bet_list");
            }

            if(m_InputCtrlEx != null) {
                m_InputCtrlEx.SetLeagueHintEnable(DragonCtrl.s_isLeagueHintEnable);
            }
            else if(TopBarManager.MonoRef != null) {
                TopBarManager.MonoRef.SetLeagueHintEnable(DragonCtrl.s_isLeagueHintEnable);
            }
        }
        else {
            Debug.Log("沒有平台需要資料");
        }

        if(DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY) {
            Arena.ArenaCtrl.s_monoRef.ReceivedFeverNextLevelCallback((int)status, dataJS);
            UpdateCoin(Arena.ArenaCtrl.s_monoRef.GetBalance());
        }
        else if(DragonCtrl.MachineState == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY) {
            PKTourCtrl.Instance.ReceivedFeverNextLevelCallback((int)status, dataJS);
        }
    }

    // item
    public void OnSendItemGameExCmd() {
    }

    private void ItemGameExCallback(string sArkType,
                                    Ark.ArkClient.ResultStatus status,
                                    JSON cmdData,
                                    string sSN,
                                    Ark.ArkConnModule www,
                                    JSON extraLocalData) {
        OnSendStartGameExCmd();
    }

    /// <summary>
    /// Applies item effects from the start data. A triggered item blocks input, notifies SlotGDK
    /// and shows the free-game trigger message with the current total bet added. Separately,
    /// extra_reward sets the extra level, remaining times and enable flag. A tip then appears:
    /// either items cannot be used here, or extras remain and no item is in use.
    /// </summary>
    private void CheckItemStatus() {
        if(SlotGameDataEx.s_StartGameData.fields.ContainsKey("is_item_trigger")) {
            bool bIsItemTigger = SlotGameDataEx.s_StartGameData.ToBoolean("is_item_trigger");
            if(bIsItemTigger) {
                JSON itemInfoJS = new JSON();
                if(SlotGameDataEx.s_StartGameData.fields.ContainsKey("item_card_info")) {
                    itemInfoJS = SlotGameDataEx.s_StartGameData.ToJSON("item_card_info");
                }
                // Adds the total bet, for example 50 lines × 200 = 10,000, so the message can show
                // it.
                itemInfoJS["total_bet"] = (m_iLinesOrCost * m_dUserBetValueNow);
                m_InputCtrlEx.SetUserProtectStatus(QUAVATO.InputControllerEx.UserProtectStatus.Wait);
                if(SlotGDK.Instance.Event_ItemTrigger != null) {
                    SlotGDK.Instance.Event_ItemTrigger();
                    // IsItemUsing is set only when a SlotGDK listener exists.
                    SlotGDK.Instance.IsItemUsing = true;
                }
                GameItemManager.Instance.ShowFreeGameTriggerMsg(itemInfoJS, OnFreeGameTriggerCB);
            }
        }

        if(SlotGameDataEx.s_StartGameData.fields.ContainsKey("social_data")) {
            var SocialDataJS = SlotGameDataEx.s_StartGameData.ToJSON("social_data");
            if(SocialDataJS.fields.ContainsKey("extra_reward")) {
                var ExtraRewardJs = SocialDataJS.ToJSON("extra_reward");
                int iExtraTimes = ExtraRewardJs.ToInt("left_times");
                int iLevel = GetLevelByString(ExtraRewardJs.ToString("level"));
                m_bExtraEnable = ExtraRewardJs.ToBoolean("enable");
                if(m_SlotAwardManager != null) {
                    m_SlotAwardManager.m_iExtraLevel = iLevel;
                    m_SlotAwardManager.m_iExtraTimes = iExtraTimes;
                }
                if(!m_bExtraEnable) {
                    PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE,
                                                      MultLang.GetText(Txt.ITEM_CANT_USE_IN_THIS_GAME), null, string.Empty, false, true);
                }
                else if(m_bExtraEnable&&!SlotGDK.Instance.IsItemUsing &&iExtraTimes >0) {
                    PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE,
                                                 MultLang.GetText(Txt.EXTRA_USE_TIP), null, string.Empty, false, true);
                }
                // Extra counts appear on the bar only when no item is in use.
                if(!SlotGDK.Instance.IsItemUsing) {
                    OnExtraTimes(iExtraTimes, iLevel);
                }

            }
        }
    }

    /// <summary>
    /// Callback from the trigger message. It fires Event_ClickItemInfoBtn and replaces any earlier
    /// item visuals. It shows the multiplier on the UGUI item ball, or as NGUI objects beside the
    /// max-bet and spin buttons. It shows any pending total win and multiplies the current line bet
    /// by amount.
    /// </summary>
    private void OnFreeGameTriggerCB(GameObject multiLabelPrefab, float mulit, int vip, int amount) {

        if(SlotGDK.Instance.Event_ClickItemInfoBtn != null) {
            SlotGDK.Instance.Event_ClickItemInfoBtn();
        }

        // Earlier item visuals are destroyed so only one set exists at a time.
        if(m_ItemMultiLabel != null) {
            Destroy(m_ItemMultiLabel);
            m_ItemMultiLabel = null;
        }
        if(m_ItemFreeCardInUse != null) {
            Destroy(m_ItemFreeCardInUse);
            m_ItemFreeCardInUse = null;
        }

        if(multiLabelPrefab != null) {
            if(m_InputCtrlEx.m_UGUIBottomBar != null &&
                m_InputCtrlEx.m_UGUIBottomBar.m_ItemBall != null) {
                // UGUI bars use their built-in item ball, so the prefab is not instantiated.
                multiLabelPrefab = null;
                m_ItemBall = m_InputCtrlEx.m_UGUIBottomBar.m_ItemBall.GetComponent<UGUI_ItemBall>();
                m_ItemBall.SetMultiData(mulit, vip);
                m_ItemBall.Show();
            }
            else {
                m_ItemMultiLabel = (GameObject)Instantiate(multiLabelPrefab, m_InputCtrlEx.m_NGUIBottomBar.MaxBetButton.transform);
                m_ItemMultiLabel.transform.localPosition = new Vector3(-91.5f, 18f, 0f);
                m_ItemMultiLabel.transform.localScale = Vector3.one;
                m_ItemMultiLabel.GetComponent<SlotWinPlusBall>().SetPlusSprte(mulit, vip);
                GameObject prefab = BundleCtrl.Instance.GetResObject("FreeCardInUse_NGUI") as GameObject;
                m_ItemFreeCardInUse = (GameObject)Instantiate(prefab,
                                                               m_InputCtrlEx.m_NGUIBottomBar.SpinButton.transform.parent.transform);
                m_ItemFreeCardInUse.transform.localPosition = m_InputCtrlEx.m_NGUIBottomBar.SpinButton.transform.localPosition + new Vector3(0, 13.5f, 0f);
                m_ItemFreeCardInUse.transform.localScale = Vector3.one;
            }

            // The extra display closes while a multiplier item is active.
            m_InputCtrlEx.m_BottomBar.ExtraClose();
        }

        // A pending total win from the start data is shown at once, with no count-up time.
        if(SlotGameDataEx.s_StartGameData.fields.ContainsKey("total_win_amount")) {
            if(SlotGDK.Instance.Event_ShowWinAnim != null) {
                SlotGDK.Instance.Event_ShowWinAnim(SlotGameDataEx.s_StartGameData.ToDouble("total_win_amount"), 0f);
            }
        }

        // Example: line bet 200 with amount 3 becomes 600, shown as a total of 600 × lines. The
        // result need not match any entry in the bet list.
        m_dUserBetValueNow *= amount;
        m_InputCtrlEx.SetBetInfo(m_iLinesOrCost, m_dUserBetValueNow, m_iLinesOrCost * m_dUserBetValueNow, Color.white);
        m_InputCtrlEx.OnChangeBet();
        if(SlotGDK.Instance.Event_ClickChangeBet != null) {
            SlotGDK.Instance.Event_ClickChangeBet();
            // IsItemUsing is cleared only when a listener handled the change.
            SlotGDK.Instance.IsItemUsing = false;
        }
    }

    /// <summary>
    /// Restores the normal bet list after an item round from the given entries. It rebuilds and
    /// sorts the list, recomputes the unlocked bounds and selects the last chosen bet. If no
    /// earlier choice can be used, it picks a bet from a coin-based target total. It then updates
    /// the sill, the label color and the change listeners.
    /// </summary>
    private void ItemUsedChackBet(JSON[] betID) {
        m_ThisGameBetList.Clear();
        for(int i = 0; i < betID.Length; i++) {
            for(int j = 0; j < DragonCtrl.s_AllBetList.Count; j++) {
                if(betID[i].ToInt("bet_id") == DragonCtrl.s_AllBetList[j].m_iID) {
                    m_ThisGameBetList.Add(new BetInfo(betID[i].ToInt("bet_id"),
                                                      betID[i].ToInt("line_bet"),
                                                      betID[i].ToInt("unlock_level"),
                                                      betID[i].ToInt("unlock_vip_level")));
                    break;
                }
            }
        }
        //大小排序
        m_ThisGameBetList.Sort((BetInfo a, BetInfo b) => { return a.m_iLineBet.CompareTo(b.m_iLineBet); });
        //更新使用的範圍
        MakeGameUseBet(m_ThisGameBetList, UserData.Instance.m_iLv, UserData.Instance.m_iVIPLv);

        // Ids -1 and 0 mean there is no earlier choice to use, which forces the coin-based pick.
        int ichooseBetId = m_iLastChooseBetID;
        if(ichooseBetId != -1 && ichooseBetId != 0) {
            FindBetIndex(GetBetValue(ichooseBetId));
        }
        else {
            m_dUserBetValueNow = 0;
        }

        // Sets a target total bet by coin tier. For example, 7,000,000 coins fall in the 5,000,000
        // to 10,000,000 tier and target 100,000; below 100,000 coins the target stays 1,000.
        if(m_dUserBetValueNow == 0) {
            int iNow = 1000;
            double dTotalBetMini = m_dUserBetValueMin;
            if(UserData.Instance.m_dCoinNum >= 500000000) {
                iNow = 10000000;
            }
            else if(UserData.Instance.m_dCoinNum >= 300000000 && UserData.Instance.m_dCoinNum < 500000000) {
                iNow = 5000000;
            }
            else if(UserData.Instance.m_dCoinNum >= 100000000 && UserData.Instance.m_dCoinNum < 300000000) {
                iNow = 2500000;
            }
            else if(UserData.Instance.m_dCoinNum >= 50000000 && UserData.Instance.m_dCoinNum < 100000000) {
                iNow = 1000000;
            }
            else if(UserData.Instance.m_dCoinNum >= 10000000 && UserData.Instance.m_dCoinNum < 50000000) {
                iNow = 200000;
            }
            else if(UserData.Instance.m_dCoinNum >= 5000000 && UserData.Instance.m_dCoinNum < 10000000) {
                iNow = 100000;
            }
            else if(UserData.Instance.m_dCoinNum >= 1000000 && UserData.Instance.m_dCoinNum < 5000000) {
                iNow = 20000;
            }
            else if(UserData.Instance.m_dCoinNum >= 500000 && UserData.Instance.m_dCoinNum < 1000000) {
                iNow = 10000;
            }
            else if(UserData.Instance.m_dCoinNum >= 100000 && UserData.Instance.m_dCoinNum < 500000) {
                iNow = 5000;
            }

            // Walks from the highest entry down to index 1 and takes the first unlocked bet whose
            // total is within the target. With 50 lines and a target of 100,000, line bets up to
            // 2,000 qualify. A candidate within the target that is still locked switches the
            // fallback to the unlocked max line bet.
            for(int i = m_ThisGameBetList.Count - 1; i > 0; i--) {
                if(m_ThisGameBetList[i].m_iLineBet * m_iLinesOrCost <= iNow) {
                    if(UserData.Instance.m_iLv >= m_ThisGameBetList[i].m_iUnlockLv &&
                        UserData.Instance.m_iVIPLv >= m_ThisGameBetList[i].m_iUnlockVip) {
                        m_dUserBetValueNow = m_ThisGameBetList[i].m_iLineBet;
                        m_iBetDataIndex = i;
                        break;
                    }
                    else {
                        dTotalBetMini = m_dUserBetValueMax;
                    }
                }
            }
            // If nothing was chosen, selects the fallback: the min line bet, or the max after a
            // locked candidate.
            if(m_dUserBetValueNow == 0) {
                FindBetIndex(dTotalBetMini);
            }
            ichooseBetId = DragonCtrl.s_iInitBetID = m_iLastChooseBetID = m_ThisGameBetList[m_iBetDataIndex].m_iID;
        }
        //檢查checkJackpotSill
        CheckJackpotSill(DragonCtrl.s_sNowMachineID, (int)(m_iLinesOrCost * m_dUserBetValueNow));

        if(BaseFunc.CompareDouble(m_iLinesOrCost * m_dUserBetValueNow, UserData.Instance.m_dCoinNum, 3) > 0) {
            m_InputCtrlEx.SetBetInfo(m_iLinesOrCost, m_dUserBetValueNow, m_iLinesOrCost * m_dUserBetValueNow, Color.red);
        }
        else {
            m_InputCtrlEx.SetBetInfo(m_iLinesOrCost, m_dUserBetValueNow, m_iLinesOrCost * m_dUserBetValueNow, Color.white);
        }
        m_InputCtrlEx.OnChangeBet();
        if(SlotGDK.Instance.Event_ClickChangeBet != null) {
            SlotGDK.Instance.Event_ClickChangeBet();
            SlotGDK.Instance.IsItemUsing = false;
        }
    }

    /// <summary>
    /// Passes the first special bet's total and condition to the bottom bar. Nothing happens when
    /// there are no special bets or no bar.
    /// </summary>
    private void CheckTenBillion() {
        if(m_TenBillionBetList.Count > 0 && m_InputCtrlEx.m_BottomBar != null) {
            m_InputCtrlEx.m_BottomBar.OnTenBillion(m_TenBillionBetList[0].m_iLineBet * m_iLinesOrCost,
                                                   m_TenBillionBetList[0].m_dSpecialBetCondition);
        }
    }

    /// <summary>
    /// Called when the reels can spin again; manual play shows the spin button. Autospin calls
    /// StartSpin after 0.75 s. The exception is a win at normal speed with the win count still
    /// running, which waits for the count to finish through OnReadyToAutoSpin.
    /// </summary>
    private void OnReadyToSpin() {

        m_InputCtrlEx.SetUserProtectStatus(QUAVATO.InputControllerEx.UserProtectStatus.CanSpin);
        m_InputCtrlEx.ShowFreeGameBar(false);
        if(!m_bIsAutoSpin) {
            m_InputCtrlEx.ShowSpinButton();
        }
        else {
            if(!m_bIsWin) {
                Invoke("StartSpin", OnReadyToSpinDelayTime);
            }
            else {
                if(!m_InputCtrlEx.IsFastSpin && !m_InputCtrlEx.IsWinNumberAnimFinish) {
                    m_InputCtrlEx.s_WinAnimFinishEvent += OnReadyToAutoSpin;
                }
                else if(!m_InputCtrlEx.IsFastSpin && m_InputCtrlEx.IsWinNumberAnimFinish) {
                    Invoke("StartSpin", OnReadyToSpinDelayTime);
                }
                else {
                    Invoke("StartSpin", OnReadyToSpinDelayTime);
                }
            }
        }
    }

    /// <summary>
    /// Runs once: it unsubscribes first. Autospin may have been turned off while the count ran, in
    /// which case the spin button comes back instead.
    /// </summary>
    private void OnReadyToAutoSpin() {
        m_InputCtrlEx.s_WinAnimFinishEvent -= OnReadyToAutoSpin;
        if(m_bIsAutoSpin) {
            Invoke("StartSpin", OnReadyToSpinDelayTime);
        }
        else {
            m_InputCtrlEx.ShowSpinButton();
        }
    }

    /// <summary>
    /// While the reels spin, the bottom-right control becomes a stop button.
    /// </summary>
    private void OnWaitForWheelStop() {
        m_InputCtrlEx.ShowStopButton();
        m_InputCtrlEx.SetUserProtectStatus(QUAVATO.InputControllerEx.UserProtectStatus.CanStop);
    }

    /// <summary>
    /// Manual play blocks the button after the reels stop; autospin keeps its own button.
    /// </summary>
    private void OnWheelAllStop() {
        if(!m_bIsAutoSpin) {
            m_InputCtrlEx.BlockSpinAndWait();
        }
        m_InputCtrlEx.SetUserProtectStatus(QUAVATO.InputControllerEx.UserProtectStatus.Wait);
    }

    /// <summary>
    /// Records the balance for OnRoundEnd's comparison and disables the top-bar buttons for the
    /// round.
    /// </summary>
    private void OnRoundStart() {
        m_dUserPreCoin = UserData.Instance.m_dCoinNum;
        SetTopBarButtonEnable(false);
    }

    /// <summary>
    /// 結果顯示前
    /// </summary>
    public void OnShowAwardStart(int _iWinType) {
        m_bIsShowAward = true;
        // Win types of 4 or more switch the bar to its bigger-win state and disable the top-bar
        // buttons.
        if(_iWinType >= 4) {
            m_InputCtrlEx.ShowBiggerWindAndDisable();
            SetTopBarButtonEnable(false);
        }
    }

    /// <summary>
    /// Remembers whether the round won; OnReadyToSpin uses this to chain autospin.
    /// </summary>
    public void OnShowAwardFinished(bool bIsWin) {
        m_bIsWin = bIsWin;
        m_InputCtrlEx.BlockSpinAndWait();
    }

    /// <summary>
    /// A recovered game starts with input blocked and the top-bar buttons off.
    /// </summary>
    public void OnRecoverStatus() {
        m_InputCtrlEx.OnBlockButton();
        SetTopBarButtonEnable(false);
    }

    /// <summary>
    /// Entering a feature round blocks input and disables the top-bar buttons and the HUD. It marks
    /// the piggy bank and game data as outside the main game, closes the extra display and moves
    /// the community table away.
    /// </summary>
    public void OnSpecialGameStarted() {
        m_InputCtrlEx.OnBlockButton();
        m_InputCtrlEx.SetSpecialGameing(true);
        SetTopBarButtonEnable(false);
        isSpecialGameStarted = true;
        SetHUDUpdate(false);
        PiggyBankCtrl.s_monoRef.IsMainGame = false;
        ALLAVEX.GameData.Instance.isMainGame = false;
        m_InputCtrlEx.m_BottomBar.ExtraClose();

        if(InGameCommunity.InGameRoomSystem.Instance != null &&
            InGameCommunityCtrl.Instance.InGameCommunitySwitch) {
            InGameCommunity.InGameRoomSystem.Instance.HandleTableSlideOut(false, true);
        }
    }

    /// <summary>
    /// When an item bonus win is pending, the process waits and an item award animation starts
    /// after 2 s. That path resets m_dItemWinTotalWin to 0 and calls this method again. The second
    /// call takes the normal branch and restores main-game input, the HUD, the league hint, the
    /// flags and the extra display.
    /// </summary>
    public void OnSpecialGameEnded() {
        if(m_dItemWinTotalWin > 0) {
            SlotGDK.Instance.SetProcessToWaiting(true);
            // UGUI bars with an item ball use the ball's fly events; otherwise the NGUI label
            // animation and fixed timers run.
            DOVirtual.DelayedCall(2f, () => {
                if(m_InputCtrlEx.m_UGUIBottomBar != null && m_InputCtrlEx.m_UGUIBottomBar.m_ItemBall != null) {
                    UGUIItemCheck();
                }
                else {
                    NGUIItemCheck();
                    ItemCountAward();
                }
            }, true);
        }
        else {
            m_InputCtrlEx.BlockSpinAndWait();
            DragonCtrl.s_isLeagueHintEnable = false;
            if(m_InputCtrlEx != null) {
                m_InputCtrlEx.SetLeagueHintEnable(DragonCtrl.s_isLeagueHintEnable);
            }
            else if(TopBarManager.MonoRef != null) {
                TopBarManager.MonoRef.SetLeagueHintEnable(DragonCtrl.s_isLeagueHintEnable);
            }
            isSpecialGameEnded = true;
            isSpecialGameStarted = false;
            m_InputCtrlEx.SetSpecialGameing(false);
            SetHUDUpdate(true);
            PiggyBankCtrl.s_monoRef.IsMainGame = true;
            ALLAVEX.GameData.Instance.isMainGame = true;
            if(m_SlotAwardManager.m_iExtraTimes > 0) {
                OnExtraTimes(m_SlotAwardManager.m_iExtraTimes, m_SlotAwardManager.m_iExtraLevel);
            }
            if(InGameCommunity.InGameRoomSystem.Instance != null &&
            InGameCommunityCtrl.Instance.InGameCommunitySwitch) {
                InGameCommunity.InGameRoomSystem.Instance.HandleTableSlideOut(true, true);
            }
        }
    }
    /// <summary>
    /// Two timers start from this call. At 2 s it shows the item win with a 2 s count and clears
    /// the stored win. At 5.6 s it ends the feature round again, releases the process and restores
    /// the bet list from the item's bet ids. Counted from OnSpecialGameEnded, these land at 4 s and
    /// 7.6 s.
    /// </summary>
    private void ItemCountAward() {
        DOVirtual.DelayedCall(2f, () => {
            SlotGameDataEx.m_bIsItemAwarding = true;
            if(SlotGDK.Instance.Event_ShowWinAnim != null) {
                SlotGDK.Instance.Event_ShowWinAnim(m_dItemWinTotalWin, 2f);
            }
            m_dItemWinTotalWin = 0d;
        }, true);

        DOVirtual.DelayedCall(5.6f, () => {
            SlotGameDataEx.m_bIsItemAwarding = false;
            OnSpecialGameEnded();
            SlotGDK.Instance.SetProcessToWaiting(false);
            ItemUsedChackBet(m_jItemeUsedBetID);
            m_jItemeUsedBetID = null;

        }, true);
    }

    /// <summary>
    /// Moves the NGUI multiplier label to 0.4 above the bottom coin number in 0.35 s, then back
    /// down 1.66 s later, and destroys it 1 s after that. The free-card marker goes at the same
    /// time. Extra counts are re-sent only when that marker existed.
    /// </summary>
    private void NGUIItemCheck() {
        if(m_ItemMultiLabel != null) {
            Vector3 endPos = SlotGameDataEx.s_BottomCoinNumberPosV3;
            m_ItemMultiLabel.GetComponent<SlotWinPlusBall>().BallToMove();
            OnFlyUpEvent();
            m_ItemMultiLabel.transform.DOMove(endPos + new Vector3(0, .4f, 0), 0.35f);
            DOVirtual.DelayedCall(1.66f, () => {
                OnMoveDownEvent();
                m_ItemMultiLabel.transform.DOMove(endPos, 0.35f);
                DOVirtual.DelayedCall(1.00f, () => {
                    Destroy(m_ItemMultiLabel);
                    m_ItemMultiLabel = null;
                    if(m_ItemFreeCardInUse != null) {
                        Destroy(m_ItemFreeCardInUse);
                        m_ItemFreeCardInUse = null;

                        if(m_SlotAwardManager.m_iExtraTimes > 0) {
                            if(SlotGDK.Instance.Event_ExtraTimes != null) {
                                SlotGDK.Instance.Event_ExtraTimes(m_SlotAwardManager.m_iExtraTimes, m_SlotAwardManager.m_iExtraLevel);
                            }
                        }
                    }
                }, true);
            }, true);
        }
    }

    /// <summary>
    /// Subscribes to the item ball's static fly events before starting its award display;
    /// UGUIItemFlyEndEvent removes all three.
    /// </summary>
    private void UGUIItemCheck() {
        UGUI_ItemBall.ItemFlyEndEvent += UGUIItemFlyEndEvent;
        UGUI_ItemBall.ItemFlyUpEvent += OnFlyUpEvent;
        UGUI_ItemBall.ItemFlyDownEvent += OnMoveDownEvent;
        if(m_ItemBall != null) {
            m_ItemBall.ShowAward();
        }
    }

    /// <summary>
    /// After the ball lands, shows the item win with a 2 s count. After 3.6 s it ends the feature
    /// round, restores the bets and re-sends the extra counts.
    /// </summary>
    private void UGUIItemFlyEndEvent() {
        UGUI_ItemBall.ItemFlyEndEvent -= UGUIItemFlyEndEvent;
        UGUI_ItemBall.ItemFlyUpEvent -= OnFlyUpEvent;
        UGUI_ItemBall.ItemFlyDownEvent -= OnMoveDownEvent;

        SlotGameDataEx.m_bIsItemAwarding = true;
        if(SlotGDK.Instance.Event_ShowWinAnim != null) {
            SlotGDK.Instance.Event_ShowWinAnim(m_dItemWinTotalWin, 2f);
        }
        m_dItemWinTotalWin = 0d;

        DOVirtual.DelayedCall(3.6f, () => {
            SlotGameDataEx.m_bIsItemAwarding = false;
            OnSpecialGameEnded();
            SlotGDK.Instance.SetProcessToWaiting(false);
            ItemUsedChackBet(m_jItemeUsedBetID);
            m_jItemeUsedBetID = null;
            if(m_SlotAwardManager.m_iExtraTimes > 0) {
                if(SlotGDK.Instance.Event_ExtraTimes != null) {
                    SlotGDK.Instance.Event_ExtraTimes(m_SlotAwardManager.m_iExtraTimes, m_SlotAwardManager.m_iExtraLevel);
                }
            }
        }, true);
    }

    /// <summary>
    /// Plays the fly-up sound on whichever bar has one, and only when sound is on.
    /// </summary>
    private void OnFlyUpEvent() {
        if(m_InputCtrlEx.m_UGUIBottomBar != null &&
            m_InputCtrlEx.m_UGUIBottomBar.m_ItemFlyUpSound != null &&
            SoundCtrl.Instance.SoundSwitch) {
            m_InputCtrlEx.m_UGUIBottomBar.m_ItemFlyUpSound.Play();
        }
        if(m_InputCtrlEx.m_NGUIBottomBar != null &&
            m_InputCtrlEx.m_NGUIBottomBar.m_ItemFlyUpSound != null &&
            SoundCtrl.Instance.SoundSwitch) {
            m_InputCtrlEx.m_NGUIBottomBar.m_ItemFlyUpSound.Play();
        }
    }

    private void OnMoveDownEvent() {
        if(m_InputCtrlEx.m_UGUIBottomBar != null &&
            m_InputCtrlEx.m_UGUIBottomBar.m_ItemMoveDownSound != null &&
            SoundCtrl.Instance.SoundSwitch) {
            m_InputCtrlEx.m_UGUIBottomBar.m_ItemMoveDownSound.Play();
        }
        if(m_InputCtrlEx.m_NGUIBottomBar != null &&
            m_InputCtrlEx.m_NGUIBottomBar.m_ItemMoveDownSound != null &&
            SoundCtrl.Instance.SoundSwitch) {
            m_InputCtrlEx.m_NGUIBottomBar.m_ItemMoveDownSound.Play();
        }
    }

    /// <summary>
    /// Called when SlotGDK finishes a round's processing. It holds the process waiting, shows the
    /// server balance, starts win counting and begins the post-round sequence; DelayRoundEnd later
    /// releases the wait.
    /// </summary>
    public void OnProcessFinish() {
        SlotGDK.Instance.SetProcessToWaiting(true);
        MonoSingleton<TopBarMainRoot>.Instance.UpdateCoinBank(UserData.Instance.m_dCoinNum, true);
        WinCountingStarted();
        ShowMachineHostExState();

        isSpecialGameEnded = false;
        isSpecialGameStarted = false;
    }

    /// <summary>
    /// Closes a round and notifies SlotGDK listeners. Outside the arena and PK, TacoCtrl checks the
    /// balance change against the bet; if it shows a popup, the bet turns red and autoplay stops.
    /// Manual play gets its top-bar buttons back, and achievements are processed.
    /// </summary>
    private void OnRoundEnd() {
        if(SlotGDK.Instance.Event_OnRoundEnd != null) {
            SlotGDK.Instance.Event_OnRoundEnd();
        }
        if(DragonCtrl.MachineState != DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY &&
            DragonCtrl.MachineState != DragonCtrl.DragonState.ARENA_LOBBY) {
            if(TacoCtrl.Instance.CheckTacoPopUp(m_dUserPreCoin, UserData.Instance.m_dCoinNum, (m_iLinesOrCost * m_dUserBetValueNow))) {
                m_InputCtrlEx.SetBetInfo(m_iLinesOrCost, m_dUserBetValueNow, m_iLinesOrCost * m_dUserBetValueNow, Color.red);
                StopGameAutoPlay();
            }
        }
        if(!m_bIsAutoSpin) {
            SetTopBarButtonEnable(true);
        }
        AchievementCalculator();

    }

    /// <summary>
    /// Starts the post-round sequence after cancelling any pending Invoke of itself.
    /// </summary>
    public void ShowMachineHostExState() {
        CancelInvoke("ShowMachineHostExState");

        SetNecessaryState();

        ChangeState(MachineHostExState.Start);
    }

    /// <summary>
    /// Queues every step after NecessaryStateStart, in order: BeginnersGuide, NormalShareShow,
    /// JackpotShow, JPShareShow, GameReview, LevelupShow and End.
    /// </summary>
    private void SetNecessaryState() {
        m_NecessaryStateQueue.Clear();
        foreach(MachineHostExState state in Enum.GetValues(typeof(MachineHostExState))) {
            if(state > MachineHostExState.NecessaryStateStart) {
                m_NecessaryStateQueue.Enqueue(state);
            }
        }
    }

    /// <summary>
    /// Moves to the next queued step; an empty queue leads to None.
    /// </summary>
    private void CheckNecessaryState() {
        if(m_NecessaryStateQueue.Count > 0) {
            ChangeState(m_NecessaryStateQueue.Dequeue());
        }
        else {
            ChangeState(MachineHostExState.None);
        }
    }

    /// <summary>
    /// Public hook for popups and handlers that finish a step asynchronously.
    /// </summary>
    public void GoNextState() {
        CheckNecessaryState();
    }

    /// <summary>
    /// Runs one step. A step with nothing to show moves on at once. A step that shows something
    /// moves on only when GoNextState or a callback calls CheckNecessaryState. fDelay is ArgsCtrl's
    /// popup interval until something has been shown this round, and 0.1 s after that.
    /// </summary>
    private void ChangeState(MachineHostExState state) {
        m_LastState = m_State;
        m_State = state;

        float fDelay = ArgsCtrl.Instance.m_fShowPopInterval;
        if(!m_bIsDelay) fDelay = 0.1f;

        switch(m_State) {
            case MachineHostExState.Start:
                CheckNecessaryState();
                break;
            case MachineHostExState.BeginnersGuide:
                // Runs only during the MachineIntro guide collection; BeginnersGuideShow advances
                // the queue itself.
                if(BeginnersGuideController.MonoRef != null && BeginnersGuideController.MonoRef.m_CurrentCollectionsName == "MachineIntro") {
                    Invoke("BeginnersGuideShow", fDelay);
                }
                else {
                    CheckNecessaryState();
                }
                break;
            case MachineHostExState.NormalShareShow:
                // Share popup for a big win. m_BigWinJson stays set, so GameReview and the
                // achievement step can still read it.
                if(m_BigWinJson != null) {
                    Invoke("DelayNormalShareShow", fDelay);
                }
                else {
                    CheckNecessaryState();
                }
                break;
            case MachineHostExState.JackpotShow:
                // Shown without delay. JackpotShow also builds the share data that decides whether
                // JPShareShow has anything to show.
                if(m_JackpotJson != null) {
                    JackpotShow();
                    m_JackpotJson = null;
                    m_bIsDelay = false;
                }
                else {
                    CheckNecessaryState();
                }
                break;
            case MachineHostExState.JPShareShow:
                if(m_JackpotShareWinJson != null) {
                    PopUpMessageCtrl.ShowMachineEffectPopUpMessage(PopUpMessageCtrl.MachineEffectMessageType.SHARE_WIN_MESSAGE,
                                                                   m_JackpotShareWinJson, true, true);
                    m_bIsDelay = false;
                }
                else {
                    CheckNecessaryState();
                }
                break;
            case MachineHostExState.GameReview:
                // Review prompt after a big win or a jackpot share, shown only above level 5 and
                // when no review was given before. Every branch clears both share objects.
                if(m_BigWinJson != null || m_JackpotShareWinJson != null) {
                    if(UserData.Instance.m_iLv > 5 && !GameReviewCtrl.Instance.HasGameReview) {
                        PopUpMessageCtrl.ShowToolPanelPopUpMessage(PopUpMessageCtrl.ToolPanelType.GAME_REVIEW_MESSAGE, null, true);
                        m_BigWinJson = null;
                        m_JackpotShareWinJson = null;
                    }
                    else {
                        m_BigWinJson = null;
                        m_JackpotShareWinJson = null;
                        CheckNecessaryState();
                    }
                }
                else {
                    m_BigWinJson = null;
                    m_JackpotShareWinJson = null;
                    CheckNecessaryState();
                }
                break;
            case MachineHostExState.LevelupShow:
                // Animates the bar as if the total bet were added as experience; exp 1,000 and a
                // total bet of 500 animate to 1,500. When user_status arrived, the bar then
                // continues to the server's exp.
                double UpDateNum = UserData.Instance.m_dExpNum + (m_iLinesOrCost * m_dUserBetValueNow);
                MonoSingleton<TopBarMainRoot>.Instance.UpdateExpBarExp(UserData.Instance.m_dExpMin, UserData.Instance.m_dExpNum, UpDateNum, UserData.Instance.m_dExpMax);

                if(m_UserStatusJson != null) {
                    UserData.Instance.m_dExpNum = m_UserStatusJson.ToDouble("exp");
                    MonoSingleton<TopBarMainRoot>.Instance.UpdateExpBarExpContinue(UserData.Instance.m_dExpMin, UserData.Instance.m_dExpNum, UserData.Instance.m_dExpMax);
                }
                if(m_LevelUpJson != null) {
                    Invoke("LvUpShow", fDelay);
                    m_bIsDelay = false;
                }
                else {
                    CheckNecessaryState();
                }
                break;
            case MachineHostExState.End://一定要是最後一個state
                // Delay before DelayRoundEnd. In manual play it is 1 s only when an award was
                // shown but no popup was; otherwise 0.1 s. In autospin it is 0.3 s when no award
                // was shown, and 1 s otherwise.
                float fDelay2 = 1.0f;
                if(!m_bIsAutoSpin) {
                    if(!m_bIsDelay) {
                        fDelay2 = 0.1f;
                    }
                    else if(!m_bIsShowAward && m_bIsDelay) {
                        fDelay2 = 0.1f;
                    }
                }
                else {
                    m_InputCtrlEx.ShowAutoSpinBtn();
                    if(m_InputCtrlEx.IsFastSpin && !m_bIsShowAward) {
                        fDelay2 = 0.3f;
                    }
                    else if(!m_InputCtrlEx.IsFastSpin && !m_bIsShowAward) {
                        fDelay2 = 0.3f;
                    }
                    else if(!m_bIsDelay) {
                        fDelay2 = 1.0f;
                    }
                }

                Invoke("DelayRoundEnd", fDelay2);
                break;
        }
    }
    /// <summary>
    /// Shows the big-win share popup after the interval and switches later steps to the short
    /// delay.
    /// </summary>
    private void DelayNormalShareShow() {
        PopUpMessageCtrl.ShowMachineEffectPopUpMessage(PopUpMessageCtrl.MachineEffectMessageType.SHARE_WIN_MESSAGE, m_BigWinJson, true);
        m_bIsDelay = false;
    }

    /// <summary>
    /// Resets the per-round flags and ends the round. In the arena or PK, when the game cannot spin
    /// or the player's round is done, the process stays waiting; in other cases SlotGDK is
    /// released.
    /// </summary>
    private void DelayRoundEnd() {
        m_bIsShowAward = false;
        m_bIsDelay = true;

        if(DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY) {
            if(Arena.ArenaCtrl.s_monoRef.IsGameCannotSpin()) {
                OnRoundEnd();
                ChangeState(MachineHostExState.None);
                return;
            }
        }
        else if(DragonCtrl.MachineState == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY) {
            if(PKTourCtrl.Instance.IsPlayerFinishRound()) {
                OnRoundEnd();
                ChangeState(MachineHostExState.None);
                return;
            }
        }
        SlotGDK.Instance.SetProcessToWaiting(false);
        OnRoundEnd();
        ChangeState(MachineHostExState.None);
    }

    /// <summary>
    /// Without a big win, the guide's waiting step is transited with 1 and the queue continues at
    /// once. With a big win, it is transited with 0, the top-bar buttons are enabled, and the
    /// sequence waits for the guide's terminate callback.
    /// </summary>
    private void BeginnersGuideShow() {
        if(m_BigWinJson == null) {
            BeginnersGuideController.MonoRef.Transit("StepMI-WaitingToBigWin", 1);
            BeginnersGuideShowFinish();
        }
        else {
            SetTopBarButtonEnable(true);
            BeginnersGuideController.MonoRef.Transit("StepMI-WaitingToBigWin", 0);
            BeginnersGuideController.s_StateTerminateCallback += BeginnersGuideShowFinish;
        }
    }

    /// <summary>
    /// Unsubscribes itself so the callback advances the queue only once.
    /// </summary>
    private void BeginnersGuideShowFinish() {
        SetTopBarButtonEnable(false);
        BeginnersGuideController.s_StateTerminateCallback -= BeginnersGuideShowFinish;
        CheckNecessaryState();
    }

    /// <summary>
    /// Freezes the top-bar jackpot at the won amount, then shows either the mini-game popup or the
    /// jackpot-win popup. jp_type is upper-cased and parsed into JackpotType, so an unknown name
    /// throws. m_JackpotShareWinJson is built only when coupon_id is present; otherwise it stays
    /// null and the share and review steps skip it.
    /// </summary>
    private void JackpotShow() {
        JSON jackpotWinJS = m_JackpotJson.ToJSON("jackpot_win");
        double dJpWinScore = jackpotWinJS.ToDouble("jp_coin");
        JackpotType enJpType = (JackpotType)Enum.Parse(typeof(JackpotType), jackpotWinJS.ToString("jp_type").ToUpper());
        TopbarJackpotScreen.MonoRef.FreezeJackpot(enJpType, dJpWinScore);
        bool isMiniGaming = jackpotWinJS.fields.ContainsKey("Mahjong_mini_game");
        // A mini-game pauses the multi-jackpot rolling until JackpotMiniGameFinish.
        if(isMiniGaming) {
            if(multiJPTopBar == null) {
                CreateMultiJP();
            }
            TopbarJackpotScreen.MonoRef.ChangeToFaFaFaTitle();
            m_isJpMiniGaming = true;
            if(m_JackpotJson != null) {
                PopUpMessageCtrl.ShowJPMiniGameMessage(PopUpMessageCtrl.MachineEffectMessageType.JP_MINI_GAME, m_JackpotJson, true);
            }
        }
        else if(m_JackpotJson != null) {
            PopUpMessageCtrl.ShowMachineEffectPopUpMessage(PopUpMessageCtrl.MachineEffectMessageType.JACKPOT_WIN_MESSAGE, m_JackpotJson, true, true);
        }
        m_JackpotShareWinJson = new JSON();
        JSON jpWinJS = m_JackpotJson.ToJSON("jackpot_win");
        bool hasBigWinInfo = jpWinJS.fields.ContainsKey("coupon_id");
        if(hasBigWinInfo) {
            double dJpWinScore2 = jpWinJS.ToDouble("jp_coin");
            JackpotType enJpType2 = (JackpotType)Enum.Parse(typeof(JackpotType), jpWinJS.ToString("jp_type").ToUpper());
            string strCouponId = jpWinJS.ToString("coupon_id");
            string strCouponIconUrl = jpWinJS.ToString("coupon_icon_url");
            JSON shareWinJS = new JSON();
            // The type is lower-cased for the share data, for example GRAND becomes grand.
            shareWinJS["type"] = enJpType2.ToString().ToLower();
            shareWinJS["coupon_id"] = strCouponId;
            shareWinJS["coupon_icon_url"] = strCouponIconUrl;
            shareWinJS["big_win"] = dJpWinScore2;
            m_JackpotShareWinJson["big_win_info"] = shareWinJS;
        }
        else {
            m_JackpotShareWinJson = null;
        }
    }

    /// <summary>
    /// Applies the server's new level and experience bounds and shows the level-up popup. It
    /// redraws the bar from the new minimum and refreshes the unlocked bets and autospin options
    /// for the new level.
    /// </summary>
    private void LvUpShow() {
        JSON levelUpJs = m_LevelUpJson.ToJSON("game_level_info");
        UserData.Instance.m_iLv = levelUpJs.ToInt("game_level");
        UserData.Instance.m_dExpMin = System.Convert.ToDouble(levelUpJs.ToString("need_exp"));
        UserData.Instance.m_dExpMax = System.Convert.ToDouble(levelUpJs.ToString("next_exp"));
        PopUpMessageCtrl.ShowMachineEffectPopUpMessage(PopUpMessageCtrl.MachineEffectMessageType.LEVEL_UP_MESSAGE, m_LevelUpJson, true, true);
        MonoSingleton<TopBarMainRoot>.Instance.UpdateExpBarLevel(UserData.Instance.m_iLv);
        MonoSingleton<TopBarMainRoot>.Instance.UpdateExpBarExp(UserData.Instance.m_dExpMin, UserData.Instance.m_dExpMin, UserData.Instance.m_dExpNum, UserData.Instance.m_dExpMax);
        MakeGameUseBet(m_ThisGameBetList, UserData.Instance.m_iLv, UserData.Instance.m_iVIPLv);
        m_InputCtrlEx.SetAutoSpinData(UserData.Instance.m_iLv, UserData.Instance.m_iVIPLv);
        m_LevelUpJson = null;
    }

    /// <summary>
    /// A VIP upgrade refreshes the unlocked bets and autospin options for the player's current
    /// level and VIP level.
    /// </summary>
    private void VipUpShow(int iVipType) {
        MakeGameUseBet(m_ThisGameBetList, UserData.Instance.m_iLv, UserData.Instance.m_iVIPLv);
        m_InputCtrlEx.SetAutoSpinData(UserData.Instance.m_iLv, UserData.Instance.m_iVIPLv);
    }

    /// <summary>
    /// Keeps the entries unlocked by iLv and iVip and relies on the list being sorted, so the first
    /// kept entry is the min and the last is the max. Example: line bets 10, 20, 50 and 100
    /// unlocked at levels 1, 1, 5 and 10, for a level-6 player, give min 10. The max becomes 50
    /// only when m_dThisGameBetMax is at least 50. With no unlocked entry, both bounds keep their
    /// values.
    /// </summary>
    private void MakeGameUseBet(List<BetInfo> betInfoList, int iLv, int iVip) {
        List<BetInfo> UsedList = new List<BetInfo>();
        for(int i = 0; i < betInfoList.Count; i++) {
            if(iLv >= betInfoList[i].m_iUnlockLv && iVip >= betInfoList[i].m_iUnlockVip) {
                // Each copy stores its list position as its id; only the line bets are read
                // afterwards.
                UsedList.Add(new BetInfo(i, betInfoList[i].m_iLineBet, betInfoList[i].m_iUnlockLv, betInfoList[i].m_iUnlockVip));
            }
        }
        if(UsedList != null && UsedList.Count > 0) {
            m_dUserBetValueMin = UsedList[0].m_iLineBet;
            if(m_dThisGameBetMax >= UsedList[UsedList.Count - 1].m_iLineBet) {
                m_dUserBetValueMax = UsedList[UsedList.Count - 1].m_iLineBet;
            }
        }
    }
    #region Animat相關
    /// <summary>
    /// Must be called with an object that has a SlotAwardManager before spin replies and win
    /// effects use it.
    /// </summary>
    public void SetSlotAwardEffect(GameObject awardEffect) {
        m_SlotAwardManager = awardEffect.GetComponent<SlotAwardManager>();
    }

    private void OnSetUseCustomWinManager() {
        m_UseCustomWinEffect = true;
    }

    private void OnCallSetSGWinSoundEnable(bool bIsEnable) {
        m_SlotAwardManager.SpGameWinSoundLoopEnable = bIsEnable;
    }

    /// <summary>
    /// Each win-effect handler forwards to SlotAwardManager unless the game uses a custom win
    /// manager.
    /// </summary>
    private void OnResetWinEffect() {
        if(!m_UseCustomWinEffect) {
            m_SlotAwardManager.ResetWinEffect();
        }
    }

    private void OnStopWinEffect() {
        if(!m_UseCustomWinEffect) {
            m_SlotAwardManager.StopEffect();
        }
    }

    private void OnPlayWinEffect(QUAVATO.AwardControllerEx.AwardData AwardData) {
        if(!m_UseCustomWinEffect) {
            m_SlotAwardManager.PlayEffect(AwardData);
        }
    }

    /// <summary>
    /// Tells SlotGDK the win effect has finished.
    /// </summary>
    private void OnWinEffectFinished() {
        if(SlotGDK.Instance.Event_WinEffectIsDespawn != null) {
            SlotGDK.Instance.Event_WinEffectIsDespawn();
        }
    }
    #endregion

    #region Bet
    /// <summary>
    /// Steps to the next higher bet. Past the end of the list or above the unlocked max, it clamps
    /// to the max line bet and, outside the arena and PK, may show a tip. OnShowTip(false) appears
    /// when the clamped total exceeds the VIP limit. OnShowTip(true) appears, except in the rich
    /// lobby, when the unlocked max equals the game max.
    /// </summary>
    public void OnAddBet(bool _bIsLoop) {
        m_iBetDataIndex++;
        if(m_iBetDataIndex < m_ThisGameBetList.Count &&
            m_ThisGameBetList[m_iBetDataIndex].m_iLineBet <= m_dUserBetValueMax) {
            m_dUserBetValueNow = m_ThisGameBetList[m_iBetDataIndex].m_iLineBet;
        }
        else {
            if(DragonCtrl.MachineState != DragonCtrl.DragonState.ARENA_LOBBY &&
                DragonCtrl.MachineState != DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY) {
                // Clamps the index for the tip check; with 5 entries and index 5, entry 4 is
                // checked.
                int CheckIndex = m_iBetDataIndex < m_ThisGameBetList.Count ? m_iBetDataIndex : m_ThisGameBetList.Count - 1;
                if(DragonCtrl.MachineState != DragonCtrl.DragonState.RICH_LOBBY) {
                    if(m_dBetVipLimit != -1) {
                        // Example: 50 lines at line bet 200 give 10,000, which exceeds a limit of
                        // 5,000, so OnShowTip(false) is called.
                        if((m_iLinesOrCost * m_ThisGameBetList[CheckIndex].m_iLineBet) > m_dBetVipLimit) {
                            m_InputCtrlEx.OnShowTip(false);
                        }
                        else if(m_dUserBetValueMax == m_dThisGameBetMax) {
                            m_InputCtrlEx.OnShowTip(true);
                        }
                    }
                    else {
                        if(m_dUserBetValueMax == m_dThisGameBetMax) {
                            m_InputCtrlEx.OnShowTip(true);
                        }
                    }
                }
                else {
                    if(m_dBetVipLimit != -1) {
                        if((m_iLinesOrCost * m_ThisGameBetList[CheckIndex].m_iLineBet) > m_dBetVipLimit) {
                            m_InputCtrlEx.OnShowTip(false);
                        }
                    }
                }
            }
            FindBetIndex(m_dUserBetValueMax);
        }

        CheckJackpotSill(DragonCtrl.s_sNowMachineID, (int)(m_iLinesOrCost * m_dUserBetValueNow));

        if(DragonCtrl.MachineState != DragonCtrl.DragonState.ARENA_LOBBY &&
            BaseFunc.CompareDouble(m_iLinesOrCost * m_dUserBetValueNow, UserData.Instance.m_dCoinNum, 3) > 0) {
            m_InputCtrlEx.SetBetInfo(m_iLinesOrCost, m_dUserBetValueNow, m_iLinesOrCost * m_dUserBetValueNow, Color.red);
        }
        else if(DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY &&
            BaseFunc.CompareDouble(m_iLinesOrCost * m_dUserBetValueNow, Arena.ArenaCtrl.s_monoRef.GetBalance(), 3) > 0) {
            m_InputCtrlEx.SetBetInfo(m_iLinesOrCost, m_dUserBetValueNow, m_iLinesOrCost * m_dUserBetValueNow, Color.red);
        }
        else {
            m_InputCtrlEx.SetBetInfo(m_iLinesOrCost, m_dUserBetValueNow, m_iLinesOrCost * m_dUserBetValueNow, Color.white);
        }

        // Fires Event_ClickChangeBet only when the id differs from the player's last pick;
        // pressing add repeatedly at the max fires it once.
        bool bValueChoose = false;
        if(m_iPlayerChooseBetID != m_ThisGameBetList[m_iBetDataIndex].m_iID) {
            bValueChoose = true;
        }
        m_iLastChooseBetID = m_iPlayerChooseBetID = m_ThisGameBetList[m_iBetDataIndex].m_iID;
        if(bValueChoose && SlotGDK.Instance.Event_ClickChangeBet != null) {
            SlotGDK.Instance.Event_ClickChangeBet();
        }
    }

    /// <summary>
    /// Steps to the next lower bet and hides any tip. Reaching index 0, or a line bet below the
    /// unlocked min, selects the min through FindBetIndex.
    /// </summary>
    public void OnDecBet(bool _bIsLoop) {
        m_InputCtrlEx.OnHideTip();
        m_iBetDataIndex--;
        if(m_iBetDataIndex > 0 && m_ThisGameBetList[m_iBetDataIndex].m_iLineBet >= m_dUserBetValueMin) {
            m_dUserBetValueNow = m_ThisGameBetList[m_iBetDataIndex].m_iLineBet;
        }
        else {
            FindBetIndex(m_dUserBetValueMin);
            Debug.Log("=============Min");
        }

        CheckJackpotSill(DragonCtrl.s_sNowMachineID, (int)(m_iLinesOrCost * m_dUserBetValueNow));

        if(DragonCtrl.MachineState != DragonCtrl.DragonState.ARENA_LOBBY &&
            BaseFunc.CompareDouble(m_iLinesOrCost * m_dUserBetValueNow, UserData.Instance.m_dCoinNum, 3) > 0) {
            m_InputCtrlEx.SetBetInfo(m_iLinesOrCost, m_dUserBetValueNow, m_iLinesOrCost * m_dUserBetValueNow, Color.red);
        }
        else if(DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY &&
            BaseFunc.CompareDouble(m_iLinesOrCost * m_dUserBetValueNow, Arena.ArenaCtrl.s_monoRef.GetBalance(), 3) > 0) {
            m_InputCtrlEx.SetBetInfo(m_iLinesOrCost, m_dUserBetValueNow, m_iLinesOrCost * m_dUserBetValueNow, Color.red);
        }
        else {
            m_InputCtrlEx.SetBetInfo(m_iLinesOrCost, m_dUserBetValueNow, m_iLinesOrCost * m_dUserBetValueNow, Color.white);
        }

        bool bValueChoose = false;
        if(m_iPlayerChooseBetID != m_ThisGameBetList[m_iBetDataIndex].m_iID) {
            bValueChoose = true;
        }
        m_iLastChooseBetID = m_iPlayerChooseBetID = m_ThisGameBetList[m_iBetDataIndex].m_iID;
        if(bValueChoose && SlotGDK.Instance.Event_ClickChangeBet != null) {
            SlotGDK.Instance.Event_ClickChangeBet();
        }
    }

    /// <summary>
    /// Selects the unlocked max, then lowers it to fit the balance. In the arena it takes the
    /// highest total not above the arena balance; in other states, the highest total strictly below
    /// the player's coins. If nothing fits, it shows the min in red and returns without firing the
    /// change event.
    /// </summary>
    public void OnMaxBet() {

        FindBetIndex(m_dUserBetValueMax);

        if(DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY) {
            if(BaseFunc.CompareDouble(m_iLinesOrCost * m_dUserBetValueNow, Arena.ArenaCtrl.s_monoRef.GetBalance(), 3) > 0) {
                double dArenaBalance = Arena.ArenaCtrl.s_monoRef.GetBalance();
                bool isTrue = false;
                for(int i = m_ThisGameBetList.Count - 1; i >= 0; i--) {
                    if(m_ThisGameBetList[i].m_iLineBet * m_iLinesOrCost <= dArenaBalance) {
                        m_dUserBetValueNow = m_ThisGameBetList[i].m_iLineBet;
                        m_iBetDataIndex = i;
                        isTrue = true;
                        break;
                    }
                }
                if(!isTrue) {
                    FindBetIndex(m_dUserBetValueMin);
                    CheckJackpotSill(DragonCtrl.s_sNowMachineID, (int)(m_iLinesOrCost * m_dUserBetValueNow));
                    m_InputCtrlEx.SetBetInfo(m_iLinesOrCost, m_dUserBetValueNow, m_iLinesOrCost * m_dUserBetValueNow, Color.red);
                    return;
                }
            }
        }
        else if(BaseFunc.CompareDouble(m_iLinesOrCost * m_dUserBetValueNow, UserData.Instance.m_dCoinNum, 3) > 0) {
            bool isTrue = false;
            for(int i = m_ThisGameBetList.Count - 1; i >= 0; i--) {
                // Uses strictly less than the player's coins here, unlike the arena check.
                if((m_ThisGameBetList[i].m_iLineBet * m_iLinesOrCost) < UserData.Instance.m_dCoinNum) {
                    m_iBetDataIndex = i;
                    m_dUserBetValueNow = m_ThisGameBetList[i].m_iLineBet;
                    isTrue = true;
                    break;
                }
            }
            if(!isTrue) {
                FindBetIndex(m_dUserBetValueMin);
                CheckJackpotSill(DragonCtrl.s_sNowMachineID, (int)(m_iLinesOrCost * m_dUserBetValueNow));
                m_InputCtrlEx.SetBetInfo(m_iLinesOrCost, m_dUserBetValueNow, m_iLinesOrCost * m_dUserBetValueNow, Color.red);
                return;
            }
        }
        CheckJackpotSill(DragonCtrl.s_sNowMachineID, (int)(m_iLinesOrCost * m_dUserBetValueNow));
        m_InputCtrlEx.SetBetInfo(m_iLinesOrCost, m_dUserBetValueNow, m_iLinesOrCost * m_dUserBetValueNow, Color.white);

        bool bValueChoose = false;
        if(m_iPlayerChooseBetID != m_ThisGameBetList[m_iBetDataIndex].m_iID) {
            bValueChoose = true;
        }
        m_iLastChooseBetID = m_iPlayerChooseBetID = m_ThisGameBetList[m_iBetDataIndex].m_iID;
        if(bValueChoose && SlotGDK.Instance.Event_ClickChangeBet != null) {
            SlotGDK.Instance.Event_ClickChangeBet();
        }
    }

    /// <summary>
    /// Returns the line bet of the entry with BetId, or 0 when the id is not in the list.
    /// </summary>
    private double GetBetValue(int BetId) {
        double iNum = 0;
        for(int i = 0; i < m_ThisGameBetList.Count; i++) {
            if(m_ThisGameBetList[i].m_iID == BetId) {
                iNum = m_ThisGameBetList[i].m_iLineBet;
                break;
            }
        }
        return iNum;
    }

    /// <summary>
    /// 確認BetValue相對應的index
    /// </summary>
    /// <param name="BetValue"></param>
    private void FindBetIndex(double BetValue) {
        // Stores the value even when nothing matches. The loop resets the index to -1 after each
        // miss, so it ends at -1 unless a match breaks out; the first equal entry wins.
        m_dUserBetValueNow = BetValue;
        for(int i = 0; i < m_ThisGameBetList.Count; i++) {
            if(m_ThisGameBetList[i].m_iLineBet == BetValue) {
                m_iBetDataIndex = i;
                break;
            }
            m_iBetDataIndex = -1;
        }
        if(m_iBetDataIndex == -1) {
            ErrorMsg = "MachineHostEx Error:Dont have BetValue:" + BetValue;
        }
    }

    /// <summary>
    /// Returns the id of the first entry with this line bet, or 0 when none matches.
    /// </summary>
    private int GetBetID(double BetValue) {
        int id = 0;
        for(int i = 0; i < m_ThisGameBetList.Count; i++) {
            if(m_ThisGameBetList[i].m_iLineBet == BetValue) {
                id = m_ThisGameBetList[i].m_iID;
                break;
            }
        }
        return id;
    }
    #endregion

    public void UpdateArenaBalanceLabelUI(string balance) {
        m_InputCtrlEx.m_BottomBar.UpdateArenaBalanceLabelUI(balance);
    }

    /// <summary>
    /// Returns the lowest unlocked line bet, not a total bet.
    /// </summary>
    public double GetMiniTotalBet() {
        return m_dUserBetValueMin;
    }

    /// <summary>
    /// Runs once per spin that has achievement data; other calls return early. It clears the flag
    /// and stored values, sets big, mega or super win from big_win_info's type, and passes the
    /// result to SlotAchievementCalculator. Enum.Parse throws on an unknown type string.
    /// </summary>
    private void AchievementCalculator() {
        if(!m_isAchievementThisSpin) { return; }

        m_isAchievementThisSpin = false;
        SpinInfoForSlotAchievement achievementSpinInfo = new SpinInfoForSlotAchievement();
        achievementSpinInfo.m_dWin = m_dAchievementWin;
        achievementSpinInfo.m_dBet = m_dAchievementBet;
        m_dAchievementBet = 0;
        m_dAchievementWin = 0;
        if(m_BigWinJson != null) {
            BigWinType p_enBigWinType = BigWinType.Default;
            var bigWinJS = m_BigWinJson.ToJSON("big_win_info");
            p_enBigWinType = (BigWinType)Enum.Parse(typeof(BigWinType), bigWinJS.ToString("type"));
            switch(p_enBigWinType) {
                case BigWinType.bigwin:
                    achievementSpinInfo.m_isBigWin = true;
                    break;
                case BigWinType.megawin:
                    achievementSpinInfo.m_isMegaWin = true;
                    break;
                case BigWinType.superwin:
                    achievementSpinInfo.m_isSuperWin = true;
                    break;
            }
        }

        if(SlotAchievementCalculator.Instance != null) {
            SlotAchievementCalculator.Instance.CalculatorBySpinInfo(achievementSpinInfo);
        }
    }

    private void SetAchievementBet(double _Value) {
        m_dAchievementBet = _Value;
    }

    private void GetAchievementValue(JSON _JS) {
        m_dAchievementWin = GetAchievementWin(_JS);
        m_isAchievementThisSpin = GetIsAchievementThisSpin(_JS);
    }

    private double GetAchievementWin(JSON _JS) {
        double p_dAchievementWin = _JS.ToDouble("single_win");
        return p_dAchievementWin;
    }

    private bool GetIsAchievementThisSpin(JSON _JS) {
        bool p_bBool = _JS.fields.ContainsKey("single_win");
        return p_bBool;
    }

    /// <summary>
    /// Requests jackpot status at the IGNORE_BUT_RETRY level and blocks further polls from Update
    /// until the reply.
    /// </summary>
    private void OnSendInGameJackpotDataCmd() {
        m_bCanUpdate = false;
        JSON jsonRoot = new JSON();
        jsonRoot["game_id"] = DragonCtrl.s_sNowMachineID;
        NetCnct.Instance.SendCmd(CMD.GET_IN_GAME_JP_STATUS, jsonRoot, InGameJackpotDataCallback,
                                 CmdData.LEVEL.IGNORE_BUT_RETRY);
    }

    /// <summary>
    /// A failed or empty reply is logged and m_bCanUpdate stays false, so Update sends no further
    /// poll; SlotGDK's request event can still send one. Otherwise SlotGDK receives the data with
    /// m_fSendJPCmdTime + 2 (12 s) and polling resumes. jp_winners becomes a single-group winner
    /// list, announced through m_GetJPWinnerListCallBack.
    /// </summary>
    private void InGameJackpotDataCallback(string sArkType,
                                         Ark.ArkClient.ResultStatus status,
                                         JSON cmdData,
                                         string sSN,
                                         Ark.ArkConnModule www,
                                         JSON extralocalData) {

        if(status != Ark.ArkClient.ResultStatus.SUCCESS) {
            Debug.LogError("GetInGameJPStatusCallBack: arkType=" + sArkType
                           + " arkStatus=" + status.ToString()
                           + " error=" + www.error);
            return;
        }
        if(cmdData == null) {
            Debug.LogError("[ GetInGameJPStatusCallBack ] sArkType=" + sArkType
                           + " arkStatus=" + status.ToString()
                           + " arkData=null "
                           + " sn=" + sSN);
            return;
        }

        try {
            SlotGDK.Instance.SetInGameJackpotData(cmdData, m_fSendJPCmdTime + 2);
            // Set before the winners are parsed, so a parsing exception does not stop polling.
            m_bCanUpdate = true;
            JSON dataJS = cmdData.ToJSON("data");
            if(dataJS.fields.ContainsKey("jp_winners")) {
                JSON[] jpWinners = dataJS.ToArray<JSON>("jp_winners");
                List<ALLAVEX.InGameJackpotWinnerBoxCtrl.JPWinnerInfo> JpWinnerInfos = new List<ALLAVEX.InGameJackpotWinnerBoxCtrl.JPWinnerInfo>();
                for(int i = 0; i < jpWinners.Length; i++) {
                    JpWinnerInfos.Add(ALLAVEX.InGameJackpotWinnerBoxCtrl.AnalyzeWinnerDataJson(jpWinners[i]));
                }
                m_WinnerInfoList = new List<List<ALLAVEX.InGameJackpotWinnerBoxCtrl.JPWinnerInfo>>();
                m_WinnerInfoList.Clear();
                m_WinnerInfoList.Add(JpWinnerInfos);
                if(m_GetJPWinnerListCallBack != null) {
                    m_GetJPWinnerListCallBack();
                }
            }
        }
        catch(Exception e) {
            Debug.LogError(e.ToString());
        }
    }

    /// <summary>
    /// Returns the winner-list prefab for SlotGDK to use: JPListRoot for NGUI, otherwise a
    /// machine-specific UGUI prefab.
    /// </summary>
    private GameObject SendAndGetJackpotList(int Index,bool IsNGUI) {
        JPWinnerListIndex = Index;
        if (IsNGUI)
        {
            GameObject prefab = Resources.Load("JPListRoot") as GameObject;
            return prefab;
        }
        else
        {
            GameObject prefab = Resources.Load(GetJpWinnerListPrefabName()) as GameObject;
            return prefab;
        }
    }

    /// <summary>
    /// A few machines, each with a _high variant, share themed prefabs; every other machine uses
    /// UGUI_JPWinnerList.
    /// </summary>
    private string GetJpWinnerListPrefabName() {
        switch(DragonCtrl.s_sNowMachineName) {
            case "HighwayGold":
            case "HighwayGold_high":
                return "UGUI_JPWinnerList_HighwayGold";
            case "FortuneOfLegends":
            case "FortuneOfLegends_high":
                return "UGUI_JPWinnerList_FortuneOfLegends";
            case "Atlantis":
            case "Atlantis_high":
            case "AbyssalTrek":
            case "AbyssalTrek_high":
                return "UGUI_JPWinnerList_Atlantis";

            default:
                return "UGUI_JPWinnerList";
        }
    }

    /// <summary>
    /// Maps SS, S, A, B and C to 0 through 4; any other string, including null, also gives 4.
    /// </summary>
    private int GetLevelByString(string _level) {
        if(_level == "SS") {
            return 0;
        }else if(_level == "S") {
            return 1;
        }else if(_level == "A") {
            return 2;
        }else if(_level == "B") {
            return 3;
        }else if(_level == "C") {
            return 4;
        }
        return 4;
    }

    /// <summary>
    /// Shows the extra-reward times and level on the bar, only while extras are enabled for this
    /// game.
    /// </summary>
    private void OnExtraTimes(int times, int level) {
        if(m_bExtraEnable) {
            m_InputCtrlEx.m_BottomBar.SetExtraData(times, level);
        }
    }
    private List<ALLAVEX.InGameJackpotWinnerBoxCtrl.JPWinnerInfo> SetFakeData(int Index) {
        List<ALLAVEX.InGameJackpotWinnerBoxCtrl.JPWinnerInfo> jpwinnerList = new List<ALLAVEX.InGameJackpotWinnerBoxCtrl.JPWinnerInfo>();
            jpwinnerList.Add(new ALLAVEX.InGameJackpotWinnerBoxCtrl.JPWinnerInfo("測試玩家", (100000 + Index), "JP", "5", "100000000000001", "10000001", string.Empty, string.Empty));
            for(int i = 0; i < 6; i++) {
                jpwinnerList.Add(new ALLAVEX.InGameJackpotWinnerBoxCtrl.JPWinnerInfo("測試玩家二號", (100 + i), "JP", "3", "100000000000001", "10000001", string.Empty, string.Empty));
            }
        return jpwinnerList;
    }

    /// <summary>
    /// Runs only in the normal and rich lobbies, and only for GRAND-type machines. It creates the
    /// multi-jackpot bar under m_MultiJPRoot at (0, -153) and sets its minimum bet from the
    /// machine's min bet, truncated to int. It then starts updating the bar.
    /// </summary>
    private void CreateMultiJP() {
        if(DragonCtrl.MachineState != DragonCtrl.DragonState.LOBBY &&
                DragonCtrl.MachineState != DragonCtrl.DragonState.RICH_LOBBY) {
            return;
        }
        if(JackpotNumberCount.MonoRef.GetJackpotType(DragonCtrl.s_sNowMachineID) == JackpotType.GRAND) {
            GameObject prefab = BundleCtrl.Instance.GetResObject("MachineMultiJP") as GameObject;
            if(prefab != null && m_MultiJPRoot != null) {
                GameObject multiJP = (GameObject)Instantiate(prefab);
                multiJP.transform.parent = m_MultiJPRoot;
                multiJP.transform.localScale = Vector3.one;
                multiJP.transform.localPosition = new Vector3(0f, -153f, 0f);
                multiJPTopBar = multiJP.GetComponent<Machine.JP.TopBarJP>();
                int _BetMin = (int)JackpotNumberCount.MonoRef.GetMinBet(DragonCtrl.s_sNowMachineID);
                if(multiJPTopBar != null) {
                    multiJPTopBar.SetMinBetRequired(_BetMin);
                }
                StartCoroutine(StartMultiJPRolling());
            }
        }
    }

    /// <summary>
    /// Updates the grand, major and minor amounts every 0.025 s (40 times a second) until a
    /// mini-game starts or the bar reference is cleared. When all three read 0, the reference is
    /// cleared and the loop ends after that update.
    /// </summary>
    private IEnumerator StartMultiJPRolling() {
        while(!m_isJpMiniGaming) {
            if(multiJPTopBar == null) {
                break;
            }
            double _grand = JackpotNumberCount.MonoRef.GetCoin(DragonCtrl.s_sNowMachineID, JackpotType.GRAND);
            double _major = JackpotNumberCount.MonoRef.GetCoin(DragonCtrl.s_sNowMachineID, JackpotType.MAJOR);
            double _minor = JackpotNumberCount.MonoRef.GetCoin(DragonCtrl.s_sNowMachineID, JackpotType.MINOR);
            multiJPTopBar.UpdateAccPrize(_grand, _major, _minor);
            if(_grand == 0 && _major == 0 && _minor == 0) {
                multiJPTopBar = null;
            }
            yield return new WaitForSeconds(0.025f);
        }
        yield break;
    }

    /// <summary>
    /// Lets the multi-jackpot bar react to a new total bet on GRAND-type machines.
    /// </summary>
    private void CheckMultiJPMinBetRequired(int _iTotalBat) {
        if(JackpotNumberCount.MonoRef.GetJackpotType(DragonCtrl.s_sNowMachineID) == JackpotType.GRAND) {
            if(multiJPTopBar != null) {
                multiJPTopBar.CheckMinBetRequired(_iTotalBat);
            }
        }
    }

    /// <summary>
    /// When a mini-game starts, the award effects and award display are hidden.
    /// </summary>
    public void JackpotMiniGameStart() {
        SlotGDK.Instance.CloseAwardWinEffect();
        SlotGDK.Instance.HideAllAward();
    }

    /// <summary>
    /// Resumes rolling, switches the top bar back to the winner list and forces the jackpot bar's
    /// finish display. It then advances the post-round sequence that the JackpotShow step left
    /// waiting.
    /// </summary>
    public void JackpotMiniGameFinish() {
        m_isJpMiniGaming = false;
        TopbarJackpotScreen.MonoRef.ChangeToWinnerList();
        StartCoroutine(StartMultiJPRolling());
        Machine.JP.TopBarJP.Instance.ForcedShowFinish();
        GoNextState();
    }

    #region SoundCtrl
    /// <summary>
    /// Sound switched on means SlotGDK is not muted.
    /// </summary>
    public void OnSetMuted(bool isSoundOn) {
        SlotGDK.Instance.SetMuted(!isSoundOn);
    }
    #endregion
    #region jackpotSill

    /// <summary>
    /// Updates the jackpot threshold display for a total bet, which callers truncate to int. In the
    /// normal lobby only JACKPOT_1 machines are checked; other states are always checked. The
    /// multi-jackpot bar is checked whenever the sill exists.
    /// </summary>
    private void CheckJackpotSill(string sMachineID, int iTotalBet) {
        if(TopbarJackpotScreen.MonoRef!=null)
        {
            if (TopbarJackpotScreen.MonoRef.m_JackpotSill != null)
            {
                if(DragonCtrl.MachineState == DragonCtrl.DragonState.LOBBY)
                {
                    if(JackpotNumberCount.MonoRef.GetJackpotNumType(sMachineID)== JACKPOT_NUM_TYPE.JACKPOT_1)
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
    #endregion
    #region 視窗
    /// <summary>
    /// A shown window disables the top-bar buttons; a hidden one enables them again.
    /// </summary>
    public void PopWindowShow(bool bShow) {
        SetTopBarButtonEnable(!bShow);
    }
    #endregion
    #region TopBar
    /// <summary>
    /// Switches the coin shop, event, tool, jackpot screen, info and FU_BAG buttons together.
    /// </summary>
    private void SetTopBarButtonEnable(bool bEnable) {
        MonoSingleton<TopBarMainRoot>.Instance.SetButtonEnable(TopBarMainRoot.Button.COINSHOP_BUTTON, bEnable);
        MonoSingleton<TopBarMainRoot>.Instance.SetButtonEnable(TopBarMainRoot.Button.EVENT_BUTTON, bEnable);
        MonoSingleton<TopBarMainRoot>.Instance.SetButtonEnable(TopBarMainRoot.Button.TOOL_BUTTON, bEnable);
        MonoSingleton<TopBarMainRoot>.Instance.SetButtonEnable(TopBarMainRoot.Button.JACKPOT_SCREEN_BUTTON, bEnable);
        MonoSingleton<TopBarMainRoot>.Instance.SetButtonEnable(TopBarMainRoot.Button.INFO_BUTTON, bEnable);
        MonoSingleton<TopBarMainRoot>.Instance.SetButtonEnable(TopBarMainRoot.Button.FU_BAG_BUTTON, bEnable);
    }
    #endregion

    #region NetCntCode

    /// <summary>
    /// Marks a request as outstanding and restarts the timer that Update uses for the network
    /// indicator.
    /// </summary>
    private void InvokeService() {
        s_timer.Reset();
        m_bIsInvoking = true;
    }

    /// <summary>
    /// Called on the success paths of the start, spin and feature callbacks.
    /// </summary>
    private void CancelInvokeService() {
        m_bIsInvoking = false;
    }


    #endregion

    /// <summary>
    /// Converts the app language to SlotGDK's code; a language not listed gives an empty string.
    /// </summary>
    private string ChangeLang(MultLang.LangType m_LangType) {
        string p_sLangType = string.Empty;
        switch(m_LangType) {
            case MultLang.LangType.en:
                p_sLangType = "en";
                break;
            case MultLang.LangType.zh_Hans:
                p_sLangType = "zh_Hans";
                break;
            case MultLang.LangType.zh_Hant:
                p_sLangType = "zh_Hant";
                break;
            case MultLang.LangType.JA:
                p_sLangType = "ja";
                break;
            case MultLang.LangType.TH:
                p_sLangType = "th";
                break;
            case MultLang.LangType.ID:
                p_sLangType = "id";
                break;
            case MultLang.LangType.VN:
                p_sLangType = "vn";
                break;
        }
        return p_sLangType;
    }

    /// <summary>
    /// Coin-change handler: the total bet shows red when it exceeds the player's coins and white
    /// otherwise, then the bet display refreshes.
    /// </summary>
    private void UpdateBetColor() {
        if(BaseFunc.CompareDouble(m_iLinesOrCost * m_dUserBetValueNow, UserData.Instance.m_dCoinNum, 3) > 0) {
            m_InputCtrlEx.SetBetInfo(m_iLinesOrCost, m_dUserBetValueNow, m_iLinesOrCost * m_dUserBetValueNow, Color.red);
        }
        else {
            m_InputCtrlEx.SetBetInfo(m_iLinesOrCost, m_dUserBetValueNow, m_iLinesOrCost * m_dUserBetValueNow, Color.white);
        }
        m_InputCtrlEx.OnChangeBet();
    }

    /// <summary>
    /// Returns a world point above the total-bet area, by layout. UGUI vertical layouts use the
    /// piggy coin transform, other UGUI bars use the total-bet label, and NGUI uses the label's
    /// parent.
    /// </summary>
    public Vector3 GetBottomBarTotalBetAbove() {
        if(ALLAVEX.GameData.Instance.OnCheckNewMainGameHostUGUI(DragonCtrl.s_sNowMachineID)) {
            if(ALLAVEX.GameData.Instance.OnCheckNewMainGameHostVerticalLayout(DragonCtrl.s_sNowMachineID)) {
                return m_InputCtrlEx.m_UGUIBottomBar.m_PiggyCoinTransform.transform.position;
            }
            return m_InputCtrlEx.m_UGUIBottomBar.UGUI_TotalBetLabelUI.transform.position;
        }
        return m_InputCtrlEx.m_NGUIBottomBar.TotalBetLabelUI.transform.parent.position;
    }

    #region Error
    /// <summary>
    /// SlotGDK reports errors as numeric status strings; int.Parse throws on any other text.
    /// </summary>
    private void OnErrorShow(string sError) {
        int iStatus = int.Parse(sError);
        NetCnct.Instance.ShowErrorMessage(ErrorType.SLOTGAME_EX, null, iStatus, null, CMD.DEFAULT);
        ErrorMsg = "Slot:" + sError;
        Debug.LogError("MachineHostEx Error:" + sError);
    }

    // status錯誤檢查
    private bool IsStatusErrorAndShowErrorMsg(JSON allDataJS, Ark.ArkConnModule www, JSON extraLocalJS) {
        // Returns false only for a reply whose status id is 0; callers stop processing when it
        // returns true. Missing data, any non-zero status, and any exception during the check all
        // count as errors.
        try {
            if(allDataJS == null || extraLocalJS == null) {
                Debug.LogError("MachineHostEx IsStatusErrorAndShowErrorMsg allDataJS == null || extraLocalJS == null");
                return true;
            }
            int iStatusID = allDataJS.ToJSON("status").ToInt("id");
            // A failure stops autospin, keeps SlotGDK waiting and logs the command parsed from the
            // request's cmd name.
            if(iStatusID != 0) {
                OnStopAutoSpin();
                SlotGDK.Instance.SetProcessToWaiting(true);
                Debug.LogError("iStatusID: " + iStatusID);

                string sCmd = extraLocalJS.ToString("cmd");
                Debug.LogError("sCmd: " + sCmd);
                CMD cmdName = (CMD)System.Enum.Parse(typeof(CMD), sCmd);
                Debug.LogError("cmdName: " + cmdName);

                LogCtrl.Instance.AddErrorLog(ErrorType.SLOTGAME_EX, (int)cmdName,
                    ErrorCode.ErrorScene.ToString() + ":" + SceneManager.GetActiveScene().name, DragonCtrl.s_sNowMachineID);

                switch(iStatusID) {
                    case 20: // 若後端有做單點登入協定
                    case 28:
                        // Statuses 20 and 28 show the account-already-in-game message.
                        NetCnct.Instance.ShowErrorMessage(ErrorType.ACCOUNT_ALREADY_IN_GAME, allDataJS, iStatusID, www, cmdName);
                        break;
                    default:
                        // Statuses 800 to 899 go to the PK tournament handler, or in the arena
                        // lobby to the arena handler, as do commands numbered 134 to 147. Both
                        // return without the generic error popup.
                        if(iStatusID >= 800 && iStatusID < 900 && DragonCtrl.MachineState != DragonCtrl.DragonState.ARENA_LOBBY) {
                            PKTourCtrl.Instance.HandleErrorStatus(iStatusID, string.Empty);
                            return true;
                        }
                        else if((iStatusID >= 800 && iStatusID < 900) || ((int)cmdName >= 134 && (int)cmdName <= 147)) {
                            Arena.ArenaCtrl.s_monoRef.HandleErrorCode(iStatusID, cmdName);
                            return true;
                        }
                        // Any other status gets the generic command error popup.
                        NetCnct.Instance.ShowErrorMessage(ErrorType.CMD_ERROR, allDataJS, iStatusID, www, cmdName);
                        break;
                }
                return true;
            }
        }
        catch(Exception ex) {
            // A failure while checking the reply shows the generic error with status 999.
            Debug.LogError(ex.ToString());
            NetCnct.Instance.ShowErrorMessage(ErrorType.CMD_ERROR, allDataJS, 999, www, CMD.DEFAULT);
            return true;
        }
        return false;
    }
    #endregion

    #region 

    /// <summary>
    /// Removes the subscriptions made in Awake and OnInit, plus the guide and item-ball handlers.
    /// It clears the piggy bank's in-game flag, cancels pending Invokes and clears the singleton,
    /// so Instance creates a new host next time.
    /// </summary>
    public void OnDestroy() {
        SlotGDK.Instance.Event_SceneIsReady -= InMachineScene;
        m_InputCtrlEx.Event_StartAutoSpin -= OnStartAutoSpin;
        m_InputCtrlEx.Event_StopAutoSpin -= OnStopAutoSpin;
        m_InputCtrlEx.Event_SpinBtnClick -= StartSpin;
        m_InputCtrlEx.Event_AddBetClick -= OnAddBet;
        m_InputCtrlEx.Event_DecBetClick -= OnDecBet;
        m_InputCtrlEx.Event_MaxBetClick -= OnMaxBet;
        SlotGDK.Instance.Event_ReadyToSpin -= OnReadyToSpin;
        SlotGDK.Instance.Event_WaitForWheelStop -= OnWaitForWheelStop;
        SlotGDK.Instance.Event_WheelStop -= OnWheelAllStop;

        SlotGDK.Instance.Event_ShowAwardStart -= OnShowAwardStart;
        SlotGDK.Instance.Event_ShowAwardFinished -= OnShowAwardFinished;
        SlotGDK.Instance.Event_ProcessFinish -= OnProcessFinish;
        SlotGDK.Instance.Event_IsRecoveryStatus -= OnRecoverStatus;
        SlotGDK.Instance.SendNextFeverCmd -= OnSendFeverGameExCmd;
        SlotGDK.Instance.Event_SpecialGameStarted -= OnSpecialGameStarted;
        SlotGDK.Instance.Event_SpecialGameEnded -= OnSpecialGameEnded;


        SlotGDK.Instance.SendInGameJackpotDataCmd -= OnSendInGameJackpotDataCmd;

        SlotGDK.Instance.GetWinnerListGobj -= SendAndGetJackpotList;

        SlotGDK.Instance.Event_ActiveFreeGameBar -= ActiveFreeGameBar;
        SlotGDK.Instance.Event_BlockButton -= BlockDownBarButtonAndWait;
        SlotGDK.Instance.Event_SetFreeGameBarSpinTimes -= SetFreeGameBarSpinTimes;
        SlotGDK.Instance.Event_SetFreeGameBarText -= SetFreeGameBarSpinTimesByString;

        SlotGDK.Instance.Event_ShowEnterSpecialGameBtn -= ActiveEnterSpecialGameMsg;

        SlotGDK.Instance.Event_ShowWinAnim -= ShowWinAnim;
        SlotGDK.Instance.Event_ShowWinAnimCount -= ShowWinAnimCount;
        SlotGDK.Instance.Event_ActiveSkipBtn -= ActiveSkipBtn;
        SlotGDK.Instance.Event_ActiveSpinBtn -= ActiveSpinBtn;
        SlotGDK.Instance.Event_InfoPageClosed -= OnCloseInfo;

        SlotGDK.Instance.Error -= OnErrorShow;

        SlotAwardManager.s_FinishEvent -= OnWinEffectFinished;
        SlotGDK.Instance.Event_SetUseCustomWinManager -= OnSetUseCustomWinManager;
        SlotGDK.Instance.Event_SetSGWinSoundEnable -= OnCallSetSGWinSoundEnable;
        SlotGDK.Instance.Event_ResetWinEffect -= OnResetWinEffect;
        SlotGDK.Instance.Event_StopWinEffect -= OnStopWinEffect;
        SlotGDK.Instance.Event_PlayWinEffect -= OnPlayWinEffect;
        SlotGDK.Instance.Event_NeedSendCommand -= SetNeedAutoSendSpinCommand;
        SlotGDK.Instance.Event_SendSpinCommand -= CallSendSpinCommand;
        SlotGDK.Instance.Event_ExtraTimes -= OnExtraTimes;
        BeginnersGuideController.s_StateTerminateCallback -= BeginnersGuideShowFinish;
        VipUpgradeMessageWindow.s_ShowCallback -= PopWindowShow;
        GetProductMessage.s_ShowCallback -= PopWindowShow;
        BuyCoinWindow.s_ShowCallback -= PopWindowShow;
        SettingMessageWindow.s_ShowCallback -= PopWindowShow;
        FeedbackWindow.s_ShowCallback -= PopWindowShow;
        JackpotWinnerHistoryWindow.s_ShowCallback -= PopWindowShow;
        FlashSalePage.s_ShowCallback -= PopWindowShow;
        MiniJPGame.MiniJPGameController.s_StartCallback -= JackpotMiniGameStart;
        MiniJPGame.MiniJPGameController.s_FinishCallback -= JackpotMiniGameFinish;
        VipUpgradeMessageWindow.s_VIPUpFinishCallback -= VipUpShow;
        SolleZa.EventSystemMessageWindow.s_ShowCallback -= PopWindowShow;
        SoundCtrl.Instance.OnSoundSwitchCtelDelegate -= OnSetMuted;
        UserData.Instance.OnUpdateCoinCallBack -= UpdateBetColor;
        PiggyBankCtrl.EventPiggyBankCreate -= OnCreatePiggyBankObj;
        PiggyBankCtrl.EventGetReward -= OnPiggyBankGetReward;
        UGUI_ItemBall.ItemFlyEndEvent -= UGUIItemFlyEndEvent;
        UGUI_ItemBall.ItemFlyUpEvent -= OnFlyUpEvent;
        UGUI_ItemBall.ItemFlyDownEvent -= OnMoveDownEvent;
        if(PiggyBankCtrl.s_monoRef != null) {
            PiggyBankCtrl.s_monoRef.IsInGame = false;
        }
        CancelInvoke();
        instance = null;
    }

    /// <summary>
    /// Stops the HUD during feature rounds and restarts it afterwards; does nothing when there is
    /// no HUDManager.
    /// </summary>
    private void SetHUDUpdate(bool _isActive) {
        if(HUDManager.Instance != null) {
            if(_isActive) {
                HUDManager.Instance.StartHUDUpdate();
            }
            else {
                HUDManager.Instance.StopHUDUpdate();
            }
        }
    }

    /// <summary>
    /// Sets the extra-reward level and remaining times on the award manager and shows them on the
    /// bar, subject to m_bExtraEnable.
    /// </summary>
    public void SetBigwinUpData(int ilevel,int iExtraTime)
    {
        m_SlotAwardManager.m_iExtraLevel = ilevel;
        m_SlotAwardManager.m_iExtraTimes = iExtraTime;
        OnExtraTimes(iExtraTime, ilevel);

    }
    #endregion


}
