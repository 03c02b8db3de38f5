/*
 * Runs the bonus fever round of a grid slot game on top of the main game. EnterFeverGame either
 * rebuilds the round from recovery data or asks the server for the first level. Each server reply
 * goes through GetServerDataByKind and SetLevelData into the parsed arrays, then into the
 * SwitchStatus state machine. That machine drives fake respin wheels, symbol locks, merges, the
 * respin counter and the award, mostly through delayed coroutines. The per-slot arrays
 * m_OneRoundResult, m_LockSymStatus and m_LockSymType (16 slots, 4 per respin wheel) are shared by
 * the state handlers and the wheel-stop callbacks. After End, the next main-game spin scrolls the
 * lock and Hercules roots away with wheel 0's symbols before they reset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace ALLAVEX
{
    /// <summary>
    /// G53 Hercules Fever Game
    /// </summary>
    public class G53_Hercules_FeverGame : FeverGameBasePlus
    {
        /// <summary>
        /// States of one fever round. SwitchStatus runs a state's actions once on entry and moves
        /// on either by calling itself directly or through a DelaySwitchStatus coroutine.
        /// </summary>
        public enum GameState
        {
            INIT,
            RECOVERY,
            TRANSITION,
            RESPIN_AND_NEXT_LEVEL,
            STOP_WHEEL,
            RESPIN_COUNTDOWN,
            RESPIN_COUNTUP,
            DISABLE_LIGHTNING_FRAME,
            MERGE,
            AWARD,
            WAIT_SPECIAL_EFFECT,
            END,
        }

        /// <summary>
        /// Value of the payload's "fever_id" field, which picks how GetServerDataByKind handles the
        /// fever_map list. NONE and any unlisted value reach the default branch and only log a
        /// warning.
        /// </summary>
        enum FeverDataKind
        {
            NONE = -1,
            LEVEL = 2,//一般關卡
            RECOVER = 3,//Recover
            RESULT = 4,//同INIT但轉盤停全聚
            INIT_FEVER = 5,//進入Fever轉一次
        }

        /// <summary>
        /// Value of the "key" field of each fever_map entry. SetLevelData stores the matching
        /// "value" in a field. Unlisted values, including NONE, are ignored.
        /// </summary>
        enum FeverDataKey
        {
            NONE = -1,
            CURRENT_RESPIN_TIME = 0,
            TOTAL_RESPIN_TIME,
            LINEWIN_INFO,
            ONE_ROUND_RESULT,
            LOCK_SYMBOL_STATE,
            CURRENT_WIN,
            TOTAL_WIN,

            MERGE_DATA = 10,
            SPECIAL_MOVE,

            FAKE_SYMBOL_LIST = 99,
        }

        /// <summary>
        /// Number of respin wheels that can merge. HerculesMerge reads merge flags 1..4 and drives
        /// m_BigHerculesCtrl[1..4], leaving index 0 for the full-board effect.
        /// </summary>
        public const int RESPIN_WHEEL_AMOUNT = 4;
        /// <summary>
        /// Slots per respin wheel. Slot i*4+j is row j of respin wheel i, which gives the 16
        /// entries of m_LockSymType.
        /// </summary>
        public const int SYMBOL_AMOUNT = 4;
        //-----------------------------------------------Reference
        [Header("FEVER_Reference")]

        public AudioManager m_AudioManager;


        public WheelController_Grid m_WheelCtrl_Grid;
        public MainGameHostPlus_Grid m_MainGameHost;

        public UIWidget m_FeverBG;
        public UIWidget m_FeverFrame;
        public GameObject m_OpenLightning;
        public GameObject m_LightningFrame;
        public G53_FakeWheelCtrl m_FakeWheelCtrl;
        public G53_SymbolLockCtrl m_SymbolLockCtrl;
        public G53_SpecialSymbolMove m_SpecialSymMove;
        public G53_FreeGame m_FreeGameCtrl;

        public GameObject m_HerculesAnimRoot;
        public GameObject m_LockSymRoot;

        public G53_ReSpinCtrl m_RespinCtrl;
        public G53_FeverAwardFrameCtrl m_AwardFrameCtrl;
        public G53_HerculesAnimCtrl[] m_BigHerculesCtrl;
        public GameObject[] m_SymbolLightning;
        public GameObject m_MainGameStopWheelSound;

        public GameObject[] m_SpecialCtrlObjRoot;

        //-----------------------------------------------FromServer_Data
        private GameData gameData;

        /// <summary>
        /// One symbol list per winning line, parsed from LINEWIN_INFO and handed to the award frame
        /// in AWARD.
        /// </summary>
        private short[][] m_WinLineAry;
        /// <summary>
        /// Set only when a RESULT payload arrives. It makes MERGE go to AWARD instead of requesting
        /// another level.
        /// </summary>
        private bool m_bIsLastRound;

        /// <summary>
        /// Set in End and exposed through IsEnding. SpecialActiveFunc hides the special roots only
        /// while it is true.
        /// </summary>
        private bool m_bIsEndFever;
        /// <summary>
        /// Set in End. The next main-game spin consumes it in OnMainGameSpin to start the follow
        /// scroll.
        /// </summary>
        private bool m_bFinishAndWaitSpin;
        /// <summary>
        /// While true, FixedUpdate keeps the lock and Hercules roots pinned to the followed
        /// main-wheel symbol.
        /// </summary>
        private bool m_bFollowSpin;
        /// <summary>
        /// Set in End. OnFeverEndAndStartGame clears it after blanking the main-wheel sprites that
        /// sit under locked slots.
        /// </summary>
        private bool m_bIsHideSymbol;
        /// <summary>
        /// Set in End when the free spins are used up. OnFeverEndAndStartGame turns it into the
        /// free-spin-finished flags and clears it.
        /// </summary>
        private bool m_bFGEndFlag;

        /// <summary>
        /// The respin counter shows total minus current. For example, total 5 and current 2
        /// displays 3.
        /// </summary>
        private int m_iTotalRespinTime;
        private int m_iCurrentRespinTime;
        private int m_iSpecialMoveType;

        /// <summary>
        /// Offsets that cycle 0..3 and are added to base sound ids, so consecutive merges and lock
        /// frames play different clips.
        /// </summary>
        private short m_sMergeSoundCount = 0;
        private short m_sFrameSoundCount = 0;


        //-----------------------------------------------Custom_Data
        private int[] m_OpenResult;

        /// <summary>
        /// Symbol strip for each fake wheel, indexed by wheel number, from FAKE_SYMBOL_LIST.
        /// </summary>
        private short[][] m_FakeWheelAry;
        /// <summary>
        /// Per-slot result rows. Element [1] is the symbol type that locks in that slot: RECOVERY
        /// treats values above 0 as locked, and OnOneWheelStop treats any non-zero value as locked.
        /// </summary>
        private short[][] m_OneRoundResult;
        /// <summary>
        /// Per-slot lock state. Only value 1 makes OnOneWheelStop flash lightning and lock the slot
        /// when its wheel stops.
        /// </summary>
        private short[] m_LockSymStatus;
        /// <summary>
        /// Symbol type held by each of the 16 slots, or -1 for none. It is passed to SpinAll on
        /// every spin, copied into the merge effects, and read to blank sprites after the fever.
        /// </summary>
        private short[] m_LockSymType;
        /// <summary>
        /// Merge flags from MERGE_DATA. HerculesMerge reads entries 1..4, one per respin wheel, and
        /// ignores entry 0. The array stays null until the first MERGE_DATA arrives.
        /// </summary>
        private short[] m_HerculesMergeAry;

        /// <summary>
        /// Delay between the all-wheels-stopped event and RESPIN_COUNTDOWN. OnOneWheelStop grows it
        /// so that all lock reveals finish first, and WhenAllWheelStopEvent resets it to 0.
        /// </summary>
        private float m_fLightningFrameWaitTime;

        [SerializeField]
        private float m_fNumberCountDownTime;

        /// <summary>
        /// Reset whenever a fake spin starts. STOP_WHEEL holds the stop until m_fSpinTime has
        /// elapsed on it.
        /// </summary>
        private Timer m_SpinTimer;

        /// <summary>
        /// Resting positions saved when the follow scroll starts and restored by FixedUpdate once
        /// both roots are off screen.
        /// </summary>
        private Vector3 m_HercuAnimOriPos, m_LockSymOriPos;
        /// <summary>
        /// Offsets from the followed symbol, so each root keeps the same distance to it while it
        /// scrolls.
        /// </summary>
        private Vector3 m_HercuAnimFollowVec, m_LockSymFollowVec;
        private Symbol m_FollwSymbol;
        /// <summary>
        /// Slots whose lightning frame was shown during this stop. DISABLE_LIGHTNING_FRAME fades
        /// them out and clears the list.
        /// </summary>
        private List<int> m_FrameIndexAry;

        /// <summary>
        /// One flag per respin wheel, all set to true on entry. HerculesMerge clears a flag when it
        /// plays that wheel's merge, so each wheel merges at most once per fever.
        /// </summary>
        private bool[] m_bCanMargeAry = new bool[SYMBOL_AMOUNT];

        /// <summary>
        /// Arguments of the last start-game event. INIT falls back to their m_iViewReels when
        /// m_OpenResult is still null.
        /// </summary>
        private NetworkConnt.ReceiveGridStartGameArgs m_StartGameArgs;

        /// <summary>
        /// Set by a counter decrement or a merge. MERGE then waits m_fNumberCountUpTime before
        /// moving on, and clears the flag.
        /// </summary>
        private bool m_bIsShowMargeOrCountUp;

        //Parameter
        [Header("Parameter")]

        [SerializeField]
        private float m_fMG_BreakingTime = 0.5f;
        /// <summary>
        /// Time from INIT to the start of the special symbol move. With the defaults 0.5 and 1.5,
        /// the lightning shows from 0.5s to 1.3s and the move starts at 1.5s.
        /// </summary>
        [SerializeField]
        private float m_fMG_SymbolMoveDelayTime = 1.5f;
        /// <summary>
        /// Minimum time fake wheels spin before STOP_WHEEL may stop them, even if the server reply
        /// came sooner.
        /// </summary>
        [SerializeField]
        private float m_fSpinTime = 1f;
        /// <summary>
        /// Stagger between successive lock reveals on the same wheel. It also extends the wait
        /// before the countdown.
        /// </summary>
        [SerializeField]
        private float m_fLightningIntervals = 0.5f;
        /// <summary>
        /// Delay from the RECOVERY visuals to the first RESPIN_AND_NEXT_LEVEL.
        /// </summary>
        [SerializeField]
        private float m_fRecoveryTime = 1f;
        /// <summary>
        /// Delay from TRANSITION to the request for the first level.
        /// </summary>
        [SerializeField]
        private float m_fOpenToSendLevel = 2f;
        /// <summary>
        /// Duration given to the moving effect. INIT also adds it to the delay before TRANSITION,
        /// so TRANSITION waits for the move to finish (2.5s with defaults).
        /// </summary>
        [SerializeField]
        private float m_fSymbolMoveTime = 1f;
        /// <summary>
        /// Pause after a counter decrement or a merge, so its animation can play before the next
        /// step.
        /// </summary>
        [SerializeField]
        private float m_fNumberCountUpTime = 2f;

        /// <summary>
        /// True from End until the next EnterFeverGame.
        /// </summary>
        public override bool IsEnding
        {
            get
            {
                return m_bIsEndFever;
            }
        }

        /// <summary>
        /// Entry point of a fever round. It re-enables the special roots, removes panel clipping,
        /// empties every lock slot, resets the end and last-round flags, and re-arms every wheel
        /// merge. A non-empty dataDic means resumption, so Recovery rebuilds the round. Otherwise
        /// the first level is requested with -1.
        /// </summary>
        public override void EnterFeverGame(IDictionary dataDic)
        {
            for (int i = 0; i < m_SpecialCtrlObjRoot.Length; i++)
            {
                m_SpecialCtrlObjRoot[i].SetActive(true);
            }

            // Clipping is turned off so fever visuals outside the panel rectangle stay visible.
            // EndTranslate puts soft clipping back.
            UIPanel _Panel = this.gameObject.GetComponent<UIPanel>();
            _Panel.clipping = UIDrawCall.Clipping.None;

            m_LockSymType = new short[] { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };

            // Paired with the removal in End and OnDestroy.
            EffectManager.FinishPlayEffectEvent += onFinishShareCoupon;
            m_bIsStarted = true;
            m_bIsEndFever = false;
            m_bIsLastRound = false;
            for (int i = 0; i < m_bCanMargeAry.Length; i++)
            {
                m_bCanMargeAry[i] = true;
            }

            // The free-game bar appears only when spins have reached the total. For example, total
            // 10 and spins 10 shows 1.
            if (gameData.FreeTotalTimes > 0 && gameData.FreeSpinTimes >= gameData.FreeTotalTimes)
            {
                m_MainGameHost.FreeGameBarShow(true, gameData.FreeTotalTimes - gameData.FreeSpinTimes + 1, -1);
            }

            if (dataDic != null && dataDic.Count > 0)
            {
                Recovery(dataDic);
            }
            else
            {
                FeverSendNextLevel(-1);
            }
        }

        //-----Reference--->Unity_Function >> Awake(), Start(), FixedUpdate(), OnDestroy()-----

        private void Awake()
        {
            // Subscribed in Awake, before Start runs, so a start-game event raised early is still
            // caught.
            m_MainGameHost.Event_StartGameFinished += OnFeverEndAndStartGame;
        }

        // Use this for initialization
        private void Start()
        {
            // Hooks that let the host hand control to the fever when a spin ends in fever, let the
            // server drive levels, and let the fake wheels report stops.
            NetworkConnt.Instance.ReceiveFeverNextLevelDataEvent += ReceivedFeverNextLevelEvent;
            m_MainGameHost.Event_SpinEnd += SpecialEnterFeverGame;
            m_MainGameHost.Event_SpinRequest += OnMainGameSpin;
            m_MainGameHost.Event_SpinReceived += MainGameSpinReceived;

            m_SpinTimer = new Timer();

            m_FakeWheelCtrl.Event_AllWheelStop += WhenAllWheelStopEvent;
            m_FakeWheelCtrl.Event_OneWheelStop += OnOneWheelStop;

            gameData = ALLAVEX.GameData.Instance;
            m_FrameIndexAry = new List<int>();

            // Element 0 is the frame source for ChangeHerculesAnimIndex, so only elements from 1
            // on subscribe.
            for (int i = 1; i < m_BigHerculesCtrl.Length; i++)
            {
                m_BigHerculesCtrl[i].Event_HerculesAnimEnble += ChangeHerculesAnimIndex;
            }//大力士光圈特效關閉自己時，呼叫血統招喚的大力士叫他們換成自己的圖

        }

        /// <summary>
        /// Runs the post-fever follow scroll. Once both roots pass local y -550, it resets the
        /// Hercules effects, hides the lock symbols, restores the saved positions, ends the follow
        /// and lets SpecialActiveFunc hide the special roots.
        /// </summary>
        private void FixedUpdate()
        {
            if (m_bFollowSpin)
            {
                m_LockSymRoot.transform.localPosition = m_FollwSymbol.transform.localPosition + m_LockSymFollowVec;
                m_HerculesAnimRoot.transform.localPosition = m_FollwSymbol.transform.localPosition + m_HercuAnimFollowVec;
                if (m_LockSymRoot.transform.localPosition.y < -550f)
                {
                    if (m_HerculesAnimRoot.transform.localPosition.y < -550f)
                    {
                        for (int i = 0; i < m_BigHerculesCtrl.Length; i++)
                        {
                            m_BigHerculesCtrl[i].ResetObj();
                        }

                        m_SymbolLockCtrl.AllSymbolDisable();
                        m_LockSymRoot.transform.localPosition = m_LockSymOriPos;
                        m_HerculesAnimRoot.transform.localPosition = m_HercuAnimOriPos;
                        m_bFollowSpin = false;
                        SpecialActiveFunc();
                    }
                }
            }
        }

        /// <summary>
        /// Removes every subscription made in Awake, Start and EnterFeverGame, so the host and
        /// network singletons keep no callbacks into a destroyed object.
        /// </summary>
        private void OnDestroy()
        {
            m_MainGameHost.Event_SpinEnd -= SpecialEnterFeverGame;
            m_MainGameHost.Event_SpinRequest -= OnMainGameSpin;
            m_MainGameHost.Event_SpinReceived -= MainGameSpinReceived;
            m_MainGameHost.Event_StartGameFinished -= OnFeverEndAndStartGame;

            NetworkConnt.Instance.ReceiveFeverNextLevelDataEvent -= ReceivedFeverNextLevelEvent;

            EffectManager.FinishPlayEffectEvent -= onFinishShareCoupon;

            m_FakeWheelCtrl.Event_AllWheelStop -= WhenAllWheelStopEvent;
            m_FakeWheelCtrl.Event_OneWheelStop -= OnOneWheelStop;

            for (int i = 1; i < m_BigHerculesCtrl.Length; i++)
            {
                m_BigHerculesCtrl[i].Event_HerculesAnimEnble -= ChangeHerculesAnimIndex;
            }//大力士光圈特效關閉自己時，呼叫血統招喚的大力士叫他們換成自己的圖
        }

        //-----ControlFlow--->SwitchStatus()-----
        private void SwitchStatus(GameState _state)
        {
            // Several states re-enter themselves by a timed retry (STOP_WHEEL,
            // WAIT_SPECIAL_EFFECT), and some chain straight into the next state in the same frame
            // (RESPIN_COUNTDOWN to DISABLE_LIGHTNING_FRAME to MERGE).
            switch (_state)
            {
                case GameState.INIT:
                    {
                        // Used when the fever began without SpecialEnterFeverGame storing a
                        // main-game result.
                        if (m_OpenResult == null && m_StartGameArgs.m_iViewReels != null)
                        {
                            m_OpenResult = new int[m_StartGameArgs.m_iViewReels.Length];

                            for (int i = 0; i < m_StartGameArgs.m_iViewReels.Length; i++)
                            {
                                m_OpenResult[i] = m_StartGameArgs.m_iViewReels[i];
                            }
                        }
                        // Only wheel 0 is stopped here. TRANSITION stops wheels 1 and up.
                        if (m_WheelCtrl_Grid.Wheels[0].Status == Wheel_Grid.State.Rotating)
                        {
                            m_WheelCtrl_Grid.StopSingle(0, m_OpenResult, SlotGame.GamePlayMode.Normal);
                        }

                        m_FakeWheelCtrl.SetFakeWheel(m_FakeWheelAry);

                        // A type of 1 takes its symbol from m_OpenResult[4], and any other
                        // positive type from m_OpenResult[1].
                        if (m_iSpecialMoveType > 0)
                        {
                            int _stopSymbolID = -1;
                            if (m_iSpecialMoveType == 1)
                            {
                                _stopSymbolID = m_OpenResult[4];
                            }
                            else
                            {
                                _stopSymbolID = m_OpenResult[1];
                            }

                            StartCoroutine(DelayMoveSpecialSymbol(
                                m_fMG_BreakingTime, m_fMG_SymbolMoveDelayTime, _stopSymbolID, m_iSpecialMoveType));
                            StartCoroutine(DelaySwitchStatus(GameState.TRANSITION, m_fMG_SymbolMoveDelayTime + m_fSymbolMoveTime));
                        }
                        else
                        {
                            StartCoroutine(DelaySwitchStatus(GameState.TRANSITION, m_fMG_BreakingTime));
                        }
                    }
                    break;
                case GameState.RECOVERY:
                    {
                        // Rebuilds the visual state of a resumed round without a spin. Slots with
                        // a result type above 0 get their lock faded in, and HerculesMerge replays
                        // the stored merges, which works because every merge flag was re-armed on
                        // entry.
                        StopOtherBGM();
                        m_SymbolLockCtrl.Show1stWheelLock(true);

                        for (int i = 0; i < m_OneRoundResult.Length; i++)
                        {
                            if (m_OneRoundResult[i][1] > 0)
                            {
                                m_LockSymType[i] = m_OneRoundResult[i][1];
                                m_SymbolLockCtrl.fadeInLockSym(m_LockSymType[i], i, 0.8f);
                            }
                        }

                        m_FakeWheelCtrl.ActiveFakeWheel(true);
                        m_BigHerculesCtrl[0].PlayHerculesEffcet(new short[] { 10, 10, 10, 10 }); //Id < 10 is fake symbol
                        m_OpenLightning.SetActive(true);
                        HerculesMerge();

                        StartCoroutine(DelayActiveObj(m_LightningFrame, true, 0.35f));
                        FadeInBGFrame(0f);

                        // Four quick background flashes, at 0, 0.1, 0.3 and 0.5s. Each dims to
                        // 0.01 and restores after its duration, so the first one is a single-frame
                        // blink.
                        StartCoroutine(DelayFlashBG(0.0f, 0.0f));
                        StartCoroutine(DelayFlashBG(0.1f, 0.1f));
                        StartCoroutine(DelayFlashBG(0.3f, 0.1f));
                        StartCoroutine(DelayFlashBG(0.5f, 0.1f));
                        StartCoroutine(DelayDisable1stWheelLock(1f));

                        // Set without animation before the counter becomes visible, so it appears
                        // already showing the remaining respins.
                        m_RespinCtrl.SetCountNumber(m_iTotalRespinTime - m_iCurrentRespinTime, true);
                        StartCoroutine(DelayActiveObj(m_RespinCtrl.gameObject, true, 0.6f));
                        StartCoroutine(DelaySwitchStatus(GameState.RESPIN_AND_NEXT_LEVEL, m_fRecoveryTime));
                    }
                    break;
                case GameState.TRANSITION:
                    {
                        // Opening of a new fever. It stops auto play, starts the fake spins, stops
                        // the remaining main wheels with the stored result, and after
                        // m_fOpenToSendLevel requests the first level.
                        if (AutoPlayHandler.Instance != null)
                        {
                            AutoPlayHandler.Instance.StopAutoPlay(true);
                        }

                        StopOtherBGM();
                        m_SymbolLockCtrl.Show1stWheelLock(true);

                        m_FakeWheelCtrl.SpinAll(m_LockSymType);
                        m_FakeWheelCtrl.ActiveFakeWheel(true);
                        m_BigHerculesCtrl[0].PlayHerculesEffcet(new short[] { 10, 10, 10, 10 }); //Id < 10 is fake symbol
                        m_AudioManager.PlaySound(5);
                        m_OpenLightning.SetActive(true);

                        StartCoroutine(DelayActiveObj(m_LightningFrame, true, 0.35f));
                        FadeInBGFrame(0f);

                        StartCoroutine(DelayFlashBG(0.0f, 0.0f));
                        StartCoroutine(DelayFlashBG(0.1f, 0.1f));
                        StartCoroutine(DelayFlashBG(0.3f, 0.1f));
                        StartCoroutine(DelayFlashBG(0.5f, 0.1f));
                        StartCoroutine(DelayDisable1stWheelLock(1f));

                        m_RespinCtrl.SetCountNumber(m_iTotalRespinTime - m_iCurrentRespinTime, true);
                        StartCoroutine(DelayActiveObj(m_RespinCtrl.gameObject, true, 1f));

                        // Mutes the main-game wheel stop sound while the main wheels are stopped
                        // here. End turns it back on.
                        m_MainGameStopWheelSound.SetActive(false);
                        for (int i = 1; i < m_WheelCtrl_Grid.Wheels.Length; i++)
                        {
                            if (m_WheelCtrl_Grid.Wheels[i].Status == Wheel_Grid.State.Rotating)
                            {
                                m_WheelCtrl_Grid.StopSingle(i, m_OpenResult, SlotGame.GamePlayMode.Normal);
                            }
                        }
                        StartCoroutine(DelaySendNextLevel(m_fOpenToSendLevel));
                    }
                    break;
                case GameState.RESPIN_AND_NEXT_LEVEL:
                    {
                        // The request and the fake spin start together. Resetting the timer lets
                        // STOP_WHEEL hold a fast reply until the minimum spin time has passed.
                        m_LightningFrame.SetActive(true);
                        FeverSendNextLevel(-1);
                        m_FakeWheelCtrl.SpinAll(m_LockSymType);
                        m_SpinTimer.Reset();
                    }
                    break;
                case GameState.STOP_WHEEL:
                    {
                        // With m_fSpinTime 1 and a reply after 0.3s, the stop is retried 0.7s
                        // later. StopAll then leads to OnOneWheelStop for each wheel and finally
                        // WhenAllWheelStopEvent.
                        if (m_SpinTimer.IsAbove(m_fSpinTime))
                        {
                            m_LightningFrame.SetActive(false);
                            m_FakeWheelCtrl.StopAll(m_OneRoundResult);
                        }
                        else
                        {
                            StartCoroutine(DelaySwitchStatus(
                                GameState.STOP_WHEEL,
                                m_fSpinTime - m_SpinTimer.GetTime()));
                        }
                    }
                    break;
                case GameState.RESPIN_COUNTDOWN:
                    {
                        // The counter only steps down when the display is above the server's
                        // remaining count. For example, display 3, total 5 and current 3 gives
                        // remaining 2, so it counts down and flags a pause.
                        if (m_iTotalRespinTime - m_iCurrentRespinTime < m_RespinCtrl.CountNubmer)
                        {
                            m_RespinCtrl.CountDown();
                            m_bIsShowMargeOrCountUp = true;
                        }
                        SwitchStatus(GameState.DISABLE_LIGHTNING_FRAME);
                    }
                    break;
                case GameState.DISABLE_LIGHTNING_FRAME:
                    {
                        // Fades the lightning frames of the slots locked this round from 1 to 0.01
                        // over 0.5s, then waits 0.8s before merging.
                        if (m_FrameIndexAry.Count > 0)
                        {
                            for (int i = 0; i < m_FrameIndexAry.Count; i++)
                            {
                                TweenAlpha _Twn = m_SymbolLightning[m_FrameIndexAry[i]].GetComponent<TweenAlpha>();
                                if (_Twn == null)
                                {
                                    _Twn = m_SymbolLightning[m_FrameIndexAry[i]].AddComponent<TweenAlpha>();
                                }
                                _Twn.enabled = false;
                                _Twn.Reset();
                                _Twn.from = 1f;
                                _Twn.to = 0.01f;
                                _Twn.duration = 0.5f;
                                _Twn.enabled = true;
                            }
                            m_FrameIndexAry.Clear();
                            StartCoroutine(DelaySwitchStatus(GameState.MERGE, 0.8f));
                        }
                        else
                        {
                            SwitchStatus(GameState.MERGE);
                        }
                    }
                    break;
                case GameState.MERGE:
                    {
                        // The OR keeps a pause already requested by the countdown, and
                        // HerculesMerge adds one if any wheel merges now.
                        m_bIsShowMargeOrCountUp |= HerculesMerge();
                        if (m_bIsShowMargeOrCountUp)
                        {
                            m_bIsShowMargeOrCountUp = false;
                            if (m_bIsLastRound)
                            {
                                StartCoroutine(DelaySwitchStatus(GameState.AWARD, m_fNumberCountUpTime));
                            }
                            else
                            {
                                StartCoroutine(DelaySwitchStatus(GameState.RESPIN_AND_NEXT_LEVEL, m_fNumberCountUpTime));
                            }
                        }
                        else
                        {
                            if (m_bIsLastRound)
                            {
                                SwitchStatus(GameState.AWARD);
                            }
                            else
                            {
                                SwitchStatus(GameState.RESPIN_AND_NEXT_LEVEL);// NextLevel
                            }
                        }
                    }
                    break;
                case GameState.AWARD:
                    {
                        m_LightningFrame.SetActive(false);
                        // Wait times: above MegaWin uses the super-win constant; above SmallWin or
                        // above NoWin uses the big-win constant; otherwise 0.5s.
                        SetWinType(m_CurrentWin);

                        NewAwardProcessCtrl.ConstWaitingTime _Const = new NewAwardProcessCtrl.ConstWaitingTime();
                        float _fTime = 0.5f;
                        if (GameData.Instance.IsWinTypeAbove(GameData.WIN_TYPE.MegaWin))
                        {
                            _fTime = _Const.GetSuperWinAbove;
                        }
                        else if (GameData.Instance.IsWinTypeAbove(GameData.WIN_TYPE.SmallWin))
                        {
                            _fTime = _Const.GetBigWinAbove;
                        }
                        else if (GameData.Instance.IsWinTypeAbove(GameData.WIN_TYPE.NoWin))
                        {
                            _fTime = _Const.GetBigWinAbove;
                        }

                        ShowWinEffect();
                        MainGameAudioManager.Instance.PlayGeneralWinSound();
                        m_AwardFrameCtrl.ShowAward(m_WinLineAry);
                        SetWinNum(m_TotalWin, true);

                        // Wins above SmallWin wait for the win effect to finish, wins only above
                        // NoWin get 3s more, and anything else ends after _fTime.
                        m_AwardControl.UpdateWinNumbers(true, gameData.IsWinTypeAbove(GameData.WIN_TYPE.SmallWin));
                        if (gameData.IsWinTypeAbove(GameData.WIN_TYPE.SmallWin))
                        {
                            MainGameAudioManager.Instance.PlayFeverGameBGMusic(0.2f);
                            StartCoroutine(DelaySwitchStatus(GameState.WAIT_SPECIAL_EFFECT, _fTime));
                        }
                        else if (gameData.IsWinTypeAbove(GameData.WIN_TYPE.NoWin))
                        {
                            MainGameAudioManager.Instance.PlayFeverGameBGMusic(0.2f);
                            StartCoroutine(DelaySwitchStatus(GameState.END, _fTime + 3f));
                        }
                        else
                        {
                            StartCoroutine(DelaySwitchStatus(GameState.END, _fTime));
                        }
                    }
                    break;

                case GameState .WAIT_SPECIAL_EFFECT:
                    {
                        // Polls every 0.1s until the host's effect controller reports no effect
                        // playing.
                        if (m_MainGameHost.EffectController.IsEffectPlaying())
                        {
                            StartCoroutine(DelaySwitchStatus(GameState.WAIT_SPECIAL_EFFECT, 0.1f));
                        }
                        else
                        {
                            SwitchStatus(GameState.END);
                        }
                    }
                    break;

                case GameState.END:
                    {
                        this.End();
                    }
                    break;
            }
        }

        #region GameState Relative Function
        /// <summary>
        /// Nothing cancels these coroutines, so every scheduled state change runs unless this
        /// component is disabled or destroyed.
        /// </summary>
        private IEnumerator DelaySwitchStatus(GameState _state, float _time)
        {
            yield return new WaitForSeconds(_time);
            this.SwitchStatus(_state);
        }

        /// <summary>
        /// Called once the follow scroll finishes. It acts only after End, hiding the roots that
        /// EnterFeverGame showed.
        /// </summary>
        private void SpecialActiveFunc()
        {
            if (m_bIsEndFever)
            {
                for (int i = 0; i < m_SpecialCtrlObjRoot.Length; i++)
                {
                    m_SpecialCtrlObjRoot[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// Returns true when at least one wheel starts its merge now. For example, merge flags
        /// [x,0,1,0,0] merge respin wheel 1: slots 4..7 of m_LockSymType go to
        /// m_BigHerculesCtrl[2]. Wheels already merged, or flagged with anything other than 1, are
        /// skipped.
        /// </summary>
        private bool HerculesMerge()
        {
            if (m_HerculesMergeAry == null)
            {
                return false;
            }

            bool _Result = false;

            for (int i = 0; i < RESPIN_WHEEL_AMOUNT; i++)
            {
                if (m_HerculesMergeAry[i + 1] == 1 && m_bCanMargeAry[i])
                {
                    m_bCanMargeAry[i] = false;

                    short[] _mergeIndex = new short[4];
                    for (int j = 0; j < SYMBOL_AMOUNT; j++)
                    {
                        _mergeIndex[j] = m_LockSymType[i * 4 + j];
                    }

                    m_BigHerculesCtrl[i + 1].PlayHerculesEffcet(_mergeIndex);
                    // Sound id goes 5, 6, 7, 8 and wraps back to 5 for later merges.
                    m_AudioManager.PlaySound(5 + m_sMergeSoundCount);

                    m_sMergeSoundCount++;
                    m_sMergeSoundCount %= 4;

                    // The whole merge array is passed, not just this wheel's flag.
                    StartCoroutine(m_SymbolLockCtrl.ActiveSingleWheelLock(m_HerculesMergeAry, false, 0.8f));
                    _Result = true;
                }
            }

            return _Result;
        }
        #endregion

        /// <summary>
        /// Spin-end hook of the host. While the host is in fever, it tells the server to enter the
        /// fever, switches the host to fever play, keeps the main result for INIT, and returns
        /// true.
        /// </summary>
        private bool SpecialEnterFeverGame(int[] _mainGameResult)
        {
            bool _isSpecialEntry = false;

            if (m_MainGameHost.IsFever)
            {
                NetworkConnt.Instance.sendEnterFeverGame();
                m_MainGameHost.changeProccessState(MainGameHostPlus_Grid.State.FeverGamePlaying);
                m_OpenResult = _mainGameResult;
                _isSpecialEntry = true;
            }

            return _isSpecialEntry;
        }

        private bool MainGameSpinReceived()
        {
            return m_MainGameHost.IsFever;
        }

        /// <summary>
        /// The pending wait is used once and cleared, so the next round's stops build it up from
        /// zero.
        /// </summary>
        private void WhenAllWheelStopEvent()
        {
            StartCoroutine(DelaySwitchStatus(GameState.RESPIN_COUNTDOWN, m_fLightningFrameWaitTime));
            m_fLightningFrameWaitTime = 0f;
        }

        /// <summary>
        /// Acts only on the first main spin after End. It picks the wheel-0 symbol with the highest
        /// local y and records both roots' offsets from it, so FixedUpdate can move them with the
        /// reel.
        /// </summary>
        private void OnMainGameSpin()
        {
            if (m_bFinishAndWaitSpin)
            {
                m_FollwSymbol = m_WheelCtrl_Grid.Wheels[0].Symbols[0];
                for (int i = 1; i < m_WheelCtrl_Grid.Wheels[0].Symbols.Length; i++)
                {
                    if (m_FollwSymbol.transform.localPosition.y <
                        m_WheelCtrl_Grid.Wheels[0].Symbols[i].transform.localPosition.y)
                    {
                        m_FollwSymbol = m_WheelCtrl_Grid.Wheels[0].Symbols[i];
                    }
                }
                m_HercuAnimOriPos = m_HerculesAnimRoot.transform.localPosition;
                m_LockSymOriPos = m_LockSymRoot.transform.localPosition;
                m_HercuAnimFollowVec = m_HercuAnimOriPos - m_FollwSymbol.transform.localPosition;
                m_LockSymFollowVec = m_LockSymOriPos - m_FollwSymbol.transform.localPosition;
                m_bFollowSpin = true;
                m_bFinishAndWaitSpin = false;
            }
        }

        /// <summary>
        /// Handles one fake-wheel stop: wheel n covers slots 4n..4n+3 (wheel 2 gives slots 8..11).
        /// Each lock is revealed 0.2s, 0.7s, 1.2s… after the stop with the default interval. The
        /// pending wait becomes the larger of the last reveal time plus 0.8 and the previous wait
        /// minus 0.6. Two locks give 2.0; a following wheel with none gives max(1.0, 1.4) = 1.4.
        /// </summary>
        private void OnOneWheelStop(int _index)
        {
            float _fWait = 0.2f;
            for (int i = 4 * _index; i < 4 * (_index + 1); i++)
            {
                // A slot needs both a non-zero result type and lock state 1. Its fake cell is
                // hidden and m_LockSymType records the type, so later spins and merges see it.
                if (m_OneRoundResult[i][1] != 0 && m_LockSymStatus[i] == 1)
                {
                    StartCoroutine(DelayActiveObj(m_SymbolLightning[i], true, _fWait));
                    m_FrameIndexAry.Add(i);
                    m_AudioManager.DelayPlaySound(_fWait, 1 + m_sFrameSoundCount);
                    m_sFrameSoundCount++;

                    m_sFrameSoundCount %= 4;
                    m_SymbolLockCtrl.ActiveLockSymbol(m_OneRoundResult[i][1], i, true, _fWait);
                    m_FakeWheelCtrl.ActiveSingleWheel(i, false);
                    m_LockSymType[i] = m_OneRoundResult[i][1];
                    _fWait += m_fLightningIntervals;
                }
            }
            if (m_fLightningFrameWaitTime - 0.6f < _fWait + 0.8f)
                m_fLightningFrameWaitTime = _fWait + 0.8f;
            else
                m_fLightningFrameWaitTime = m_fLightningFrameWaitTime - 0.6f;
        }

        /// <summary>
        /// Start-game hook of the host. It may reset wheel 0, turns a pending free-game end into
        /// the host flags, and once after each End blanks the main-wheel sprites under every locked
        /// slot.
        /// </summary>
        private void OnFeverEndAndStartGame(System.EventArgs e)
        {
            m_StartGameArgs = e as NetworkConnt.ReceiveGridStartGameArgs;
            // Throws if the event is not ReceiveGridStartGameArgs or has no "fever_id", since the
            // cast result and the dictionary value are used without checks.
            int _iFeverId = System.Convert.ToInt32(m_StartGameArgs.m_gameStateArgs.m_DataDic["fever_id"]);

            if (_iFeverId == 3)//Fever is end
            {
                Symbol.Infomation _Infomation = new Symbol.Infomation(Symbol.Types.Normal, 0);
                for (int i = 0; i < m_WheelCtrl_Grid.Wheels[0].Symbols.Length; i++)
                {
                    m_WheelCtrl_Grid.Wheels[0].Symbols[i].ChangeSymbol(_Infomation);
                }
            }

            if (m_bFGEndFlag)
            {
                gameData.m_bIsFreeSpinEnd = true;
                m_MainGameHost.FreeSpinFinishedShow = true;
                m_bFGEndFlag = false;
            }

            if (!m_bIsHideSymbol)
            {
                return;
            }
            m_bIsHideSymbol = false;

            // For each main wheel, finds the index of the topmost symbol, used as the base for the
            // row lookup below.
            int[] _snapWheel = new int[m_WheelCtrl_Grid.Wheels.Length];
            for (int i = 0; i < _snapWheel.Length; i++)
            {
                int yMaxSymbol = 0;
                Symbol[] _symbolAry = m_WheelCtrl_Grid.Wheels[i].Symbols;

                for (int j = 1; j < _symbolAry.Length; j++)
                {
                    if (_symbolAry[j].transform.localPosition.y > _symbolAry[yMaxSymbol].transform.localPosition.y)
                    {
                        yMaxSymbol = j;
                    }
                }

                _snapWheel[i] = yMaxSymbol;
            }

            for (int i = 0; i < m_LockSymType.Length; i++)
            {
                if (m_LockSymType[i] > 0)
                {
                    // Slot i maps to main wheel (i/4)+1 and symbol ((i%4)+1+top)%6. For example,
                    // slot 6 with top index 4 gives wheel 2, symbol (2+1+4)%6 = 1.
                    int _wheelID = (i / 4) + 1;
                    int _symbolID = ((i % 4) + 1 + _snapWheel[_wheelID]) % 6;

                    m_WheelCtrl_Grid.Wheels[_wheelID].Symbols[_symbolID].gameObject.GetComponent<UISprite>().spriteName = "NONE";
                }
            }
        }

        /// <summary>
        /// Gets or adds the tween before waiting, then uses zero-length tweens, so the background
        /// snaps to 0.01 after _delay and back to 1 after _duration.
        /// </summary>
        private IEnumerator DelayFlashBG(float _delay, float _duration)
        {
            TweenAlpha _twnBG = m_FeverBG.gameObject.GetComponent<TweenAlpha>();
            if (_twnBG == null)
            {
                _twnBG = m_FeverBG.gameObject.AddComponent<TweenAlpha>();
            }

            yield return new WaitForSeconds(_delay);

            _twnBG.enabled = false;
            _twnBG.Reset();
            _twnBG.from = 1f;
            _twnBG.to = 0.01f;
            _twnBG.duration = 0f;
            _twnBG.enabled = true;

            yield return new WaitForSeconds(_duration);

            _twnBG.enabled = false;
            _twnBG.Reset();
            _twnBG.from = 0.01f;
            _twnBG.to = 1f;
            _twnBG.duration = 0f;
            _twnBG.enabled = true;
        }

        /// <summary>
        /// Toggles an object after a delay. Several calls can be pending for the same object at
        /// once.
        /// </summary>
        private IEnumerator DelayActiveObj(GameObject _obj, bool _active, float _delay)
        {
            yield return new WaitForSeconds(_delay);
            _obj.SetActive(_active);
        }

        /// <summary>
        /// Keeps the first-wheel lock visible for _time seconds, then hides it.
        /// </summary>
        private IEnumerator DelayDisable1stWheelLock(float _time)
        {
            yield return new WaitForSeconds(_time);
            m_SymbolLockCtrl.Show1stWheelLock(false);
        }

        /// <summary>
        /// First level request after TRANSITION. It also switches off the special symbol move and
        /// restarts the spin timer, so STOP_WHEEL measures from here.
        /// </summary>
        private IEnumerator DelaySendNextLevel(float _time)
        {
            yield return new WaitForSeconds(_time);
            FeverSendNextLevel(-1);
            m_SpecialSymMove.DisableSymbolMove();
            m_SpinTimer.Reset();
        }

        /// <summary>
        /// Timeline: lightning on at _breakTime, off 0.2s before _moveTime, then the move effect
        /// starts at _moveTime. After that every wheel-0 sprite is set to "NONE" so only the moving
        /// symbol shows.
        /// </summary>
        private IEnumerator DelayMoveSpecialSymbol(float _breakTime, float _moveTime, int _symbolID, int _type)
        {
            yield return new WaitForSeconds(_breakTime);
            m_AudioManager.PlaySound(9);
            m_SpecialSymMove.ActiveLightning(true, (G53_SpecialSymbolMove.MoveType)_type);

            yield return new WaitForSeconds(_moveTime - _breakTime - 0.2f);
            m_SpecialSymMove.ActiveLightning(false, G53_SpecialSymbolMove.MoveType.NONE);

            yield return new WaitForSeconds(0.2f);
            m_SpecialSymMove.PlayMovingEffect((G53_SpecialSymbolMove.MoveType)_type, _symbolID, m_fSymbolMoveTime);

            for (int i = 0; i < m_WheelCtrl_Grid.Wheels[0].Symbols.Length; i++)
            {
                m_WheelCtrl_Grid.Wheels[0].Symbols[i].gameObject.GetComponent<UISprite>().spriteName = "NONE";
            }
        }

        /// <summary>
        /// Fades the fever frame from 0.01 to 1 over _time. A value of 0 makes it appear at once.
        /// </summary>
        private void FadeInBGFrame(float _time)
        {
            TweenAlpha _twn = m_FeverFrame.gameObject.GetComponent<TweenAlpha>();
            if (_twn == null)
            {
                _twn = m_FeverFrame.gameObject.AddComponent<TweenAlpha>();
            }
            _twn.enabled = false;
            _twn.Reset();
            _twn.from = 0.01f;
            _twn.to = 1f;
            _twn.duration = _time;
            _twn.enabled = true;
        }

        /// <summary>
        /// Element 0's frame index is copied to the reporting element so its animation stays in
        /// step. An _id of 0 is ignored.
        /// </summary>
        private void ChangeHerculesAnimIndex(int _id)
        {
            if (_id != 0)
                m_BigHerculesCtrl[_id].SetHerculesFrameIndex(m_BigHerculesCtrl[0].GetHerculesFrameIndex());
        }

        /// <summary>
        /// Plays the effect matching the current win type with this win's amount and multiplier.
        /// Other types, such as NoWin, play nothing.
        /// </summary>
        private void ShowWinEffect()
        {
            switch (gameData.m_WinType)
            {
                case GameData.WIN_TYPE.LightWin:
                    m_MainGameHost.EffectController.PlayEffect(EffectManager.EffectID.LightWin, gameData.ThisWinNum, gameData.WinTimes);
                    break;
                case GameData.WIN_TYPE.SmallWin:
                    m_MainGameHost.EffectController.PlayEffect(EffectManager.EffectID.SmallWin, gameData.ThisWinNum, gameData.WinTimes);
                    break;
                case GameData.WIN_TYPE.BigWin:
                    m_MainGameHost.EffectController.PlayEffect(EffectManager.EffectID.BigWin, gameData.ThisWinNum, gameData.WinTimes);
                    break;
                case GameData.WIN_TYPE.MegaWin:
                    m_MainGameHost.EffectController.PlayEffect(EffectManager.EffectID.MegaWin, gameData.ThisWinNum, gameData.WinTimes);
                    break;
                case GameData.WIN_TYPE.SuperWin:
                    m_MainGameHost.EffectController.PlayEffect(EffectManager.EffectID.SuperWin, gameData.ThisWinNum, gameData.WinTimes);
                    break;
            }
        }

        /// <summary>
        /// Silences main-game audio, and the sequence-spin audio when its instance exists, before
        /// starting the fever music.
        /// </summary>
        private void StopOtherBGM()
        {
            MainGameAudioManager.Instance.StopAllSound();

            if (FortunePandaSequenceSpinAudio.Instance != null)
            {
                FortunePandaSequenceSpinAudio.Instance.StopAudioNO(FortunePandaSequenceSpinAudio.Instance.m_iPlayingIndex);
            }

            MainGameAudioManager.Instance.PlayFeverGameBGMusic(0.7f);
        }

        //>------回復前端資料
        private void Recovery(IDictionary dataDic)
        {
            // Reads fever_id and fever_map from the resume data and stores them; a RECOVER kind
            // only stores. It then builds and initialises the fake wheels and enters RECOVERY. If
            // free spins are active, the free-game bar and the free-game performance are restored
            // with an empty board.
            Debug.Log("FeverRecovery", Debug.PrintLevel.all);

            IList _datalist = dataDic["fever_map"] as IList;
            int fever_id = System.Convert.ToInt16(dataDic["fever_id"]);
            GetServerDataByKind(fever_id, _datalist);

            // Must follow GetServerDataByKind, which fills m_FakeWheelAry.
            m_FakeWheelCtrl.SetFakeWheel(m_FakeWheelAry);
            m_FakeWheelCtrl.InitAllWheel();
            SwitchStatus(GameState.RECOVERY);

            //FreeGame Recovery
            if (gameData.FreeTotalTimes > 0)
            {
                m_MainGameHost.FreeGameBarShow(true, gameData.FreeTotalTimes - gameData.FreeSpinTimes + 1, -1);

                int[] _TempMainBoardAry = new int[0];
                m_FreeGameCtrl.IsStarted = true;
                m_FreeGameCtrl.PlayPerform(_TempMainBoardAry);
            }
        }

        /// <summary>
        /// Fades the frame and background out over 1s and restores the panel's soft clip: offset
        /// (0,5), an 850×420 region and no softness.
        /// </summary>
        private void EndTranslate()
        {
            TweenAlpha _twn = m_FeverFrame.gameObject.GetComponent<TweenAlpha>();
            if (_twn == null)
            {
                _twn = m_FeverFrame.gameObject.AddComponent<TweenAlpha>();
            }

            _twn.enabled = false;
            _twn.Reset();
            _twn.from = 1f;
            _twn.to = 0.01f;
            _twn.duration = 1f;
            _twn.enabled = true;

            TweenAlpha _twnBG = m_FeverBG.gameObject.GetComponent<TweenAlpha>();
            if (_twnBG == null)
            {
                _twnBG = m_FeverBG.gameObject.AddComponent<TweenAlpha>();
            }

            _twnBG.enabled = false;
            _twnBG.Reset();
            _twnBG.from = 1f;
            _twnBG.to = 0.01f;
            _twnBG.duration = 1f;
            _twnBG.enabled = true;

            UIPanel _pan = this.gameObject.GetComponent<UIPanel>();
            _pan.clipping = UIDrawCall.Clipping.SoftClip;
            _pan.clipOffset = new Vector2(0f, 5f);
            _pan.baseClipRegion = new Vector4(0f, 0f, 850f, 420f);
            _pan.clipSoftness = new Vector2(0f, 0f);
        }

        /// <summary>
        /// Ends the round: stops the fever music, resets main symbols, sets the end flags that arm
        /// the follow scroll and the sprite blanking, fades out the fever visuals, and hides the
        /// lightning, counter, fake wheels, Hercules animations and award frame.
        /// </summary>
        private void End()
        {
            MainGameAudioManager.Instance.StopFeverGameBGMusic();
            EffectManager.FinishPlayEffectEvent -= onFinishShareCoupon;

            m_MainGameStopWheelSound.SetActive(true);

            Symbol.Infomation _Info = new Symbol.Infomation(Symbol.Types.Normal, 11); //11修改為血統招喚未開啟前精靈為透明
            for (int i = 0; i < m_WheelCtrl_Grid.Wheels.Length; i++)
            {
                Wheel_Grid _wheel = m_WheelCtrl_Grid.Wheels[i];
                for (int j = 0; j < _wheel.Symbols.Length; j++)
                {
                    _wheel.Symbols[j].ChangeSymbol(_Info);
                }
            }

            // m_bFinishAndWaitSpin and m_bIsHideSymbol are consumed by the next main spin and the
            // next start-game event.
            m_bIsEndFever = true;
            m_bIsStarted = false;
            m_bFinishAndWaitSpin = true;
            m_bIsHideSymbol = true;
            EndTranslate();

            m_OpenLightning.SetActive(false);
            m_RespinCtrl.gameObject.SetActive(false);

            if (gameData.FreeTotalTimes > 0 && gameData.FreeSpinTimes >= gameData.FreeTotalTimes)
            {
                m_bFGEndFlag = true;
            }

            m_FakeWheelCtrl.ActiveFakeWheel(false);
            // Each lightning frame is hidden and its alpha snapped back to 1, undoing the fade
            // from DISABLE_LIGHTNING_FRAME for the next fever.
            for (int i = 0; i < m_SymbolLightning.Length; i++)
            {
                m_SymbolLightning[i].SetActive(false);
                TweenAlpha _Twn = m_SymbolLightning[i].GetComponent<TweenAlpha>();
                if (_Twn == null)
                {
                    _Twn = m_SymbolLightning[i].AddComponent<TweenAlpha>();
                }
                _Twn.enabled = false;
                _Twn.Reset();
                _Twn.from = 0.01f;
                _Twn.to = 1f;
                _Twn.duration = 0f;
                _Twn.enabled = true;
            }

            for (int i = 0; i < m_BigHerculesCtrl.Length; i++)
            {
                m_BigHerculesCtrl[i].StopHerculesAnim();
            }

            m_AwardFrameCtrl.StopAward();
        }

        //>------Receive_From_Server-------------------------------------------------
        private void ReceivedFeverNextLevelEvent(object sender, System.EventArgs e)
        {
            // Server reply to a next-level request. A missing fever_map only logs an error, which
            // leaves the state machine waiting.
            Debug.Log("ENTER_FEVER_NEXT_LEVEL ReceiveData", Debug.PrintLevel.all);

            NetworkConnt.ReceiveFeverNextLevelArgs _Temparg = e as NetworkConnt.ReceiveFeverNextLevelArgs;
            IList _datalist = _Temparg.m_FeverData["fever_map"] as IList;
            if (_datalist != null)
            {
                int fever_id = System.Convert.ToInt16(_Temparg.m_FeverData["fever_id"]);
                GetServerDataByKind(fever_id, _datalist);
            }
            else
            {
                Debug.LogError("FeverData error");
            }
        }

        /// <summary>
        /// 根據不同的Data kind使用不同方法來取資料
        /// </summary>
        private void GetServerDataByKind(int nDataKind, IList _lData)
        {
            // LEVEL and RESULT store data and go to STOP_WHEEL, with RESULT also marking the last
            // round. INIT_FEVER stores data and goes to INIT. RECOVER only stores, because
            // Recovery runs the state change itself.
            switch ((FeverDataKind)nDataKind)
            {
                case FeverDataKind.LEVEL:
                    SetLevelData(_lData);
                    SwitchStatus(GameState.STOP_WHEEL);
                    break;

                case FeverDataKind.INIT_FEVER:
                    SetLevelData(_lData);
                    SwitchStatus(GameState.INIT);
                    break;

                case FeverDataKind.RESULT:
                    SetLevelData(_lData);
                    m_bIsLastRound = true;
                    SwitchStatus(GameState.STOP_WHEEL);
                    break;

                case FeverDataKind.RECOVER:
                    SetLevelData(_lData);
                    break;

                default:
                    Debug.LogWarning("FeverDataKind type not defined!!!");
                    break;
            }
        }

        /// <summary>
        /// Each entry is a dictionary with "key" and "value". Keys not present leave the earlier
        /// values in place, so data persists across levels until overwritten.
        /// </summary>
        private void SetLevelData(IList _lData)
        {
            foreach (IDictionary _dic in _lData)
            {
                int nKind = System.Convert.ToInt32(_dic["key"]);

                switch ((FeverDataKey)nKind)
                {
                    case FeverDataKey.CURRENT_RESPIN_TIME:
                        m_iCurrentRespinTime = System.Convert.ToInt32(_dic["value"]);
                        break;
                    case FeverDataKey.TOTAL_RESPIN_TIME:
                        m_iTotalRespinTime = System.Convert.ToInt32(_dic["value"]);
                        break;
                    case FeverDataKey.ONE_ROUND_RESULT:
                        m_OneRoundResult = AnalyzeOneRoundResult(_dic["value"] as IList);
                        break;
                    case FeverDataKey.LOCK_SYMBOL_STATE:
                        m_LockSymStatus = AnalyzeOneRoundLockSymbol(_dic["value"] as IList);
                        break;
                    case FeverDataKey.FAKE_SYMBOL_LIST:
                        m_FakeWheelAry = AnalyzeFakeWheelData(_dic["value"] as IList);
                        break;
                    case FeverDataKey.LINEWIN_INFO:
                        m_WinLineAry = AnalyzeWinLineData(_dic["value"] as IList);
                        break;
                    case FeverDataKey.CURRENT_WIN:
                        m_CurrentWin = System.Convert.ToDouble(_dic["value"]);
                        break;
                    case FeverDataKey.TOTAL_WIN:
                        m_TotalWin = System.Convert.ToDouble(_dic["value"]);
                        break;
                    case FeverDataKey.SPECIAL_MOVE:
                        m_iSpecialMoveType = System.Convert.ToInt32(_dic["value"]);
                        break;
                    case FeverDataKey.MERGE_DATA:
                        m_HerculesMergeAry = AnalyzeMergeAry(_dic["value"] as IList);
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Converts each entry to a short, keeping order and length.
        /// </summary>
        private short[] AnalyzeMergeAry(IList _data)
        {
            short[] _Result = new short[_data.Count];
            for (int i = 0; i < _data.Count; i++)
            {
                _Result[i] = System.Convert.ToInt16(_data[i]);
            }

            return _Result;
        }

        /// <summary>
        /// Each entry is a dictionary whose "symbols" list becomes one row.
        /// </summary>
        private short[][] AnalyzeWinLineData(IList _data)
        {
            short[][] _Result = new short[_data.Count][];
            for (int i = 0; i < _data.Count; i++)
            {
                IList _temp = (_data[i] as IDictionary)["symbols"] as IList;

                _Result[i] = new short[_temp.Count];
                for (int j = 0; j < _temp.Count; j++)
                {
                    _Result[i][j] = System.Convert.ToInt16(_temp[j]);
                }

            }
            return _Result;
        }

        /// <summary>
        /// The result is sized by the fake wheel count. Rows beyond _data.Count stay null, and
        /// _data must not have more entries than that count.
        /// </summary>
        private short[][] AnalyzeOneRoundResult(IList _data)
        {
            short[][] _Result = new short[m_FakeWheelCtrl.m_FakeWheelCount][];
            for (int i = 0; i < _data.Count; i++)
            {
                IList _temp = _data[i] as IList;
                _Result[i] = new short[_temp.Count];

                for (int j = 0; j < _temp.Count; j++)
                {
                    _Result[i][j] = System.Convert.ToInt16(_temp[j]);
                }
            }
            return _Result;
        }

        /// <summary>
        /// Outer entry 0 and the first and last value of each inner list are skipped. Outer entry i
        /// fills slots (i-1)*4 to (i-1)*4+3, so entry 1 with six values [a,b,c,d,e,f] puts b..e
        /// into slots 0..3. Slots not written stay 0.
        /// </summary>
        private short[] AnalyzeOneRoundLockSymbol(IList _data)
        {
            short[] _Result = new short[m_FakeWheelCtrl.GetWheelAmount];

            for (int i = 1; i < _data.Count; i++)
            {
                IList _temp = _data[i] as IList;

                for (int j = 1; j < _temp.Count - 1; j++)
                {
                    short _value = System.Convert.ToInt16(_temp[j]);
                    _Result[((i - 1) * 4) + j - 1] = _value;
                }
            }

            return _Result;
        }

        /// <summary>
        /// Reads the dictionary in the first list element, keyed by wheel index as a string ("0",
        /// "1", …). A wheel without a key keeps a null strip.
        /// </summary>
        private short[][] AnalyzeFakeWheelData(IList lWheelData)
        {
            short[][] _result = new short[m_FakeWheelCtrl.m_FakeWheelCount][];
            IDictionary _TempDic = lWheelData[0] as IDictionary;

            for (int i = 0; i < _result.Length; i++)
            {
                if (_TempDic.Contains(i.ToString()))
                {
                    IList _allSymList = _TempDic[i.ToString()] as IList;

                    _result[i] = new short[_allSymList.Count];
                    for (int j = 0; j < _allSymList.Count; j++)
                    {
                        _result[i][j] = System.Convert.ToInt16(_allSymList[j]);
                    }
                }
            }

            return _result;
        }
    }
}
