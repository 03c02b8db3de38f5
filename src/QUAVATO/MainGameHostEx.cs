/*
 * Runs one slot-machine round as a queue-driven state machine on a Unity scene object. It ties
 * SlotGDK input events, the wheel manager, the award controller and an optional special-game agent
 * together. Init caches child components and subscribes handlers. Server JSON enters through
 * SetStartGameData, SetSpinData and SetFeverGameData, is parsed into argument objects and passed
 * to the Receive methods. Each NextProcess call dequeues one GameStatus and runs its step: some
 * steps advance at once, and others wait for a callback (spin click, spin response, wheel stop,
 * award finish, special-game return) to call NextProcess again. ProcessFinish refills the queue
 * for the next round, item events can pause the queue, and main-game music is raised, lowered and
 * faded around these steps.
 */
using DG.Tweening;
using QUAVATO.SlotGameEx;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    public class MainGameHostEx : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance whose Awake runs; later instances leave it unchanged, and
        /// OnDestroy clears it.
        /// </summary>
        public static MainGameHostEx MonoRef = null;

        /// <summary>
        /// Invoked at the end of Init, after every cached child component has run its own Init;
        /// OnDestroy clears it.
        /// </summary>
        public static Action s_Init;
        /// <summary>
        /// Invoked first in OnDestroy, before any handler is detached; unlike the other static
        /// hooks, OnDestroy does not clear it.
        /// </summary>
        public static Action s_Exit;

        //當獲得遊戲訊息請求並完成後，中途插入處理
        public static Action<EventArgs> s_Event_AfterStartGameRequest;
        //當資料已經初始化重讀後獲得遊戲訊息請求並完成後，中途插入處理
        public static Action<EventArgs> s_Event_AfterStartGameRequestOnNotReload;

        //Spin請求
        //回傳是否已經做過處理
        public static Func<EventArgs, Boolean> s_Event_SpinRequest;

        /// <summary>
        /// Receives the sg_id and the raw JSON from SetFeverGameData, after the special-game agent
        /// has been given the same data.
        /// </summary>
        public static Action<int, JSON> s_Event_SGRequest;
        /// <summary>
        /// Raised at the start of ProcessFinish, before the SlotGDK ProcessFinish event.
        /// </summary>
        public static Action s_Event_ProcessFinished;

        //枚舉
        public enum GameStatus : int
        {
            /// <summary>
            /// The numeric values set the run order: the Set...ProcessQueue methods enqueue values
            /// in ascending order and filter them by integer comparison, so renumbering changes
            /// every queue. ProcessStart has no case in NextProcess, so dequeuing it runs nothing
            /// and the queue waits for the next NextProcess call.
            /// </summary>
            ProcessStart = 0,
            ReadyToSpin = 1,
            Spin = 2,
            WaitForSpinRequestCallBack = 3,
            WaitForWheelStop = 4,
            WheelsAllStopped = 5,
            ShowAward = 6,
            AfterShowAward = 7,
            ProcessFinish = 8
        }

        public GameObject m_CreatorRoot;
        public GameObject m_SliceInputRoot;
        public GameObject m_UGUI_DownBar;

        //盤面結果停止的時間
        private float m_SGtoMGNeedDelayTime = 1f;

        //狀態管理數組(佇列)
        static Queue<GameStatus> m_StatusQueue;
        //目前正在進行的狀態
        private GameStatus m_NowGameStatus;

        //滾輪管理
        private WheelsBlockManagerEx m_WheelsManager;
        //得獎處理
        private AwardControllerEx m_AwardController;
        //特殊遊戲控制器
        private SpecialGameAgent m_SpecialGameAgent;

        //版面設定
        private PlatformAdjustment m_PlatformAdjustment;
        //資訊呈現
        private GameInfoControllerBase m_InfoController;
        /// <summary>
        /// Alternative info panel: it is initialized and given odds whenever present, but
        /// OnClickInfoBtn opens it only when m_InfoController is missing.
        /// </summary>
        private UGUI_InfoCtrl m_UGUI_InfoCtrl;
        //音樂呈現
        private SlotAudioManager m_AudioManager;
        //圖騰對應檔
        private SymbolSetting m_SymbolSetting;

        //是否結束特殊遊戲事件，可以進行下一個Process
        private Boolean m_IsSpecialGameCanNextProcess = false;

        //是否暫停進行下一個Process
        private Boolean m_IsStopProcess = false;
        //是否正在進行過程
        private Boolean m_IsStarted = false;

        //音訊常用常數
        private const float c_SmallVolume = 0.05f;
        /// <summary>
        /// Target volumes for the main BGM are 0.05 when lowered and 0.3 at half. c_TweenVolumeTime
        /// is the default ramp length in seconds for the Lower helpers.
        /// </summary>
        private const float c_HalfVolume = 0.3f;
        private const float c_TweenVolumeTime = 0.5f;
        //主遊戲背景音
        private AudioSource m_MainGameBGM;
        //背景音緩和消失的Tween
        private const string c_DelayHideBGMTweenKey = "c_DelayHideMGBGMTween";
        /// <summary>
        /// True from the moment NextProcess dequeues a status until that step's handler returns, or
        /// until a nested NextProcess call inside it returns. SetStopProcess reads it so that
        /// resuming from inside a step being dispatched does not start another step on top of it.
        /// </summary>
        private Boolean m_bIsProcessComplete = false;

        //取得目前的狀態
        public GameStatus NowGameStatus
        {
            get { return m_NowGameStatus; }
        }

        /// <summary>
        /// These getters return references cached by Init, so they are null before Init and after
        /// OnDestroy.
        /// </summary>
        public WheelsBlockManagerEx GetWheelsBlockManagerEx
        {
            get { return m_WheelsManager; }
        }

        public SpecialGameAgent GetSpecialGameAgent
        {
            get { return m_SpecialGameAgent; }
        }

        public AwardControllerEx GetAwardController
        {
            get { return m_AwardController; }
        }

        public SymbolSetting GetSymbolSetting
        {
            get { return m_SymbolSetting; }
        }

        #region MonoBehaviour
        void Awake()
        {
            //UICanvas的Awake比較慢，需要為null才可以
            if (MonoRef == null)
                MonoRef = this;
        }

        /// <summary>
        /// This class never calls Init itself; until Init runs, the queue and the component
        /// references stay null.
        /// </summary>
        void Start()
        {
            //遊戲場景準備好了
            if (SlotGDK.Instance.Event_SceneIsReady != null)
                SlotGDK.Instance.Event_SceneIsReady();
        }

        /// <summary>
        /// Teardown order: s_Exit fires while everything is still wired, handlers are detached from
        /// the wheel manager, the award controller statics and SlotGDK, the static hooks and cached
        /// references are cleared, and SceneIsExit fires last.
        /// </summary>
        void OnDestroy()
        {
            //遊戲場景即將離開
            if (s_Exit != null)
                s_Exit();

            m_WheelsManager.Event_Finished -= OnWheelManagerFinish;
            m_WheelsManager.Event_PrewinStart -= OnPrewinStart;

            AwardControllerEx.s_FinishEvent -= OnAwardProcessFinish;
            AwardControllerEx.s_StartShowBingoEvent -= OnShowBingoStart;

            //與GDK的聯絡
            SlotGDK.Instance.Event_Spin -= OnSpin;
            SlotGDK.Instance.Event_ActiveFastSpin -= OnActiveFastSpin;
            // Removes the delegate bound to the wheel manager's QuickStop. This must run before
            // m_WheelsManager is nulled below, because the removal needs the same instance that
            // Init subscribed.
            SlotGDK.Instance.Event_ClickStop -= m_WheelsManager.QuickStop;
            SlotGDK.Instance.Event_ClickInfoBtn -= OnClickInfoBtn;
            SlotGDK.Instance.Event_SetStartGameData -= OnSetStartGameData;
            SlotGDK.Instance.Event_ItemTrigger -= OnItemTrigger;
            SlotGDK.Instance.Event_ClickItemInfoBtn -= OnItemInfoClick;


            if (m_SpecialGameAgent != null)
                m_SpecialGameAgent.Evnet_BackToMaingameMode -= OnBackToMainGameMode;

            // Static hooks are cleared so handlers registered for this scene are not invoked by a
            // later instance; s_Exit is left in place.
            s_Init = null;
            s_Event_AfterStartGameRequest = null;
            s_Event_AfterStartGameRequestOnNotReload = null;
            s_Event_SpinRequest = null;
            s_Event_SGRequest = null;
            s_Event_ProcessFinished = null;

            m_WheelsManager = null;
            m_AwardController = null;
            m_SpecialGameAgent = null;
            m_PlatformAdjustment = null;
            m_InfoController = null;
            m_UGUI_InfoCtrl = null;
            m_AudioManager = null;
            // The queue is static, so nulling it here affects every instance until an Init creates
            // it again.
            m_StatusQueue = null;

            //離開遊戲整體的轉換
            if (SlotGDK.Instance.Event_SceneIsExit != null)
                SlotGDK.Instance.Event_SceneIsExit();

            MonoRef = null;
        }
        #endregion

        #region 遊戲進程初始化及設定相關
        //--------------  遊戲進程初始化及設定相關Code  ------------------
        /// <summary>
        /// main進程初始化
        /// </summary>
        public void Init()
        {
            // Makes DOTween tweens ignore Time.timeScale by default, so volume ramps and delayed
            // calls keep running when game time is scaled, unless a call sets otherwise.
            DOTween.defaultTimeScaleIndependent = true;
            //-------------------排序用管理-----------------------
            m_StatusQueue = new Queue<GameStatus>();

            //-------------------各項元件初始化-----------------------
            //資訊
            m_InfoController = GetComponentInChildren<GameInfoControllerBase>();
            // GetComponentInChildren searches this object and its children. The wheel manager,
            // award controller and audio manager are used later without null checks, so they must
            // exist. The info controllers, special-game agent and platform adjustment are
            // optional.
            m_UGUI_InfoCtrl = GetComponentInChildren<UGUI_InfoCtrl>();
            //滾輪
            m_WheelsManager = GetComponentInChildren<WheelsBlockManagerEx>();
            //中獎控制
            m_AwardController = GetComponentInChildren<AwardControllerEx>();
            //特殊遊戲控制器
            m_SpecialGameAgent = GetComponentInChildren<SpecialGameAgent>();
            //版面調整
            m_PlatformAdjustment = GetComponentInChildren<PlatformAdjustment>();
            //設定Audio管理
            m_AudioManager = GetComponentInChildren<SlotAudioManager>();
            //符號對應表
            m_SymbolSetting = GetComponentInChildren<SymbolSetting>();

            //與GDK的聯絡
            SlotGDK.Instance.Event_Spin += OnSpin;
            // Each subscription here has a matching removal in OnDestroy. A handler added here
            // needs a matching removal there, or the SlotGDK singleton keeps a delegate into the
            // destroyed object.
            SlotGDK.Instance.Event_ActiveFastSpin += OnActiveFastSpin;
            SlotGDK.Instance.Event_ClickStop += m_WheelsManager.QuickStop;
            SlotGDK.Instance.Event_ClickInfoBtn += OnClickInfoBtn;
            SlotGDK.Instance.Event_SetStartGameData += OnSetStartGameData;
            SlotGDK.Instance.Event_ItemTrigger += OnItemTrigger;
            SlotGDK.Instance.Event_ClickItemInfoBtn += OnItemInfoClick;

            //與INGAME的聯絡
            AwardControllerEx.s_StartShowBingoEvent += OnShowBingoStart;

            if (m_SpecialGameAgent != null)
            {
                m_SpecialGameAgent.Init();
                m_SpecialGameAgent.Evnet_BackToMaingameMode += OnBackToMainGameMode;
            }

            //--------------------------變數初始化-------------------------
            m_SGtoMGNeedDelayTime = 1f;
            m_IsSpecialGameCanNextProcess = false;

            //--------------------------數值重置---------------------
            //滾輪
            m_WheelsManager.Init();
            //資訊
            if (m_InfoController != null)
                m_InfoController.Init();

            if (m_UGUI_InfoCtrl != null)
                m_UGUI_InfoCtrl.Init();
            //音樂
            m_AudioManager.Init();
            //版面Adjustment
            if (m_PlatformAdjustment != null)
                m_PlatformAdjustment.Init(SlotGameDataEx.s_ScreenOffsetV2, SlotGameDataEx.s_fScreenScale);

            // Fired last, so listeners can rely on every component having finished its own Init.
            if (s_Init != null)
                //單機遊戲初始化完畢
                s_Init();
        }


        /// <summary>
        /// 設定進行下一個process
        /// </summary>
        private void NextProcess()
        {
            //1.  暫停
            if (m_IsStopProcess)
                return;
            //2.  正常進入
            //沒有東西了
            if (m_StatusQueue.Count == 0)
                return;

            // The status is dequeued before dispatch, so m_NowGameStatus already names the running
            // step while its handler runs. OnSpin, OnWheelManagerFinish and ReceiveSpinRequest
            // compare against it to decide whether to act.
            m_NowGameStatus = m_StatusQueue.Dequeue();

            m_bIsProcessComplete = true;

            // Spin and WheelsAllStopped call NextProcess themselves, so dispatch recurses into the
            // following step. ReadyToSpin, WaitForSpinRequestCallBack, WaitForWheelStop and
            // ShowAward return and leave the queue waiting for a callback. Example: in ReadyToSpin
            // a spin click makes OnSpin dequeue Spin, which dequeues WaitForSpinRequestCallBack
            // and stops until SetSpinData arrives.
            switch (m_NowGameStatus)
            {
                case GameStatus.ReadyToSpin:
                    ReadyToSpin();
                    break;
                case GameStatus.Spin:
                    Spin();
                    break;
                case GameStatus.WaitForSpinRequestCallBack:
                    WaitForSpinRequestCallBack();
                    break;
                case GameStatus.WaitForWheelStop:
                    WaitForWheelStop();
                    break;
                case GameStatus.WheelsAllStopped:
                    WheelsAllStopped();
                    break;
                case GameStatus.ShowAward:
                    ShowAward();
                    break;
                case GameStatus.AfterShowAward:
                    AfterShowAward();
                    break;
                case GameStatus.ProcessFinish:
                    ProcessFinish();
                    break;
            }

            // Cleared after the handler returns. In nested calls the innermost call clears it
            // first, so the rest of an outer handler runs with the flag false.
            m_bIsProcessComplete = false;
        }

        /// <summary>
        /// 設定暫停功能
        /// </summary>
        /// <param name="IsOn"></param>
        public void SetStopProcess(Boolean IsOn)
        {
            // Pausing only sets the flag: the step already running finishes, and the next
            // NextProcess call returns without dequeuing. Resuming calls NextProcess at once
            // unless a step is being dispatched, in which case nothing is dequeued here.
            m_IsStopProcess = IsOn;

            if (!m_IsStopProcess && !m_bIsProcessComplete)
            {
                //先等一個結束時，addition的部分就趕上來停了
                //會導致在展示完全部的scatter的情況下，提早退出十個以上scatter的表演
                NextProcess();
            }
        }
        //可以在initial前先設置
        public void SetMainGameProcessQueue()
        {
            // Enum.GetValues returns the values in ascending order. This builds the full
            // eight-step round from ReadyToSpin through ProcessFinish, leaving out the inert
            // ProcessStart.
            m_StatusQueue.Clear();
            foreach (GameStatus Value in Enum.GetValues(typeof(GameStatus)))
            {
                if ((int)Value == (int)GameStatus.ProcessStart)
                    continue;
                m_StatusQueue.Enqueue(Value);
            }
        }

        /// <summary>
        /// Builds ProcessStart, ShowAward, AfterShowAward, ProcessFinish. The leading ProcessStart
        /// does nothing when dequeued, so award display starts only on the second NextProcess call.
        /// </summary>
        public void SetFeverGameProcessQueue()
        {
            m_StatusQueue.Clear();
            m_StatusQueue.Enqueue(GameStatus.ProcessStart);
            foreach (GameStatus Value in Enum.GetValues(typeof(GameStatus)))
            {
                if ((int)Value < (int)GameStatus.ShowAward)
                    continue;
                m_StatusQueue.Enqueue(Value);
            }
        }
        /// <summary>
        /// Builds ShowAward, AfterShowAward, ProcessFinish, so the next NextProcess goes straight
        /// to award display. It is used after a special game and when recovered results are shown
        /// at start-up.
        /// </summary>
        public void SetAwardProcessQueue()
        {
            m_StatusQueue.Clear();
            foreach (GameStatus Value in Enum.GetValues(typeof(GameStatus)))
            {
                if ((int)Value < (int)GameStatus.ShowAward)
                    continue;
                m_StatusQueue.Enqueue(Value);
            }
        }
        /// <summary>
        /// Builds AfterShowAward, ProcessFinish, skipping award display.
        /// </summary>
        public void SetAfterShowAwardProcessQueue()
        {
            m_StatusQueue.Clear();
            foreach (GameStatus Value in Enum.GetValues(typeof(GameStatus)))
            {
                if ((int)Value < (int)GameStatus.AfterShowAward)
                    continue;
                m_StatusQueue.Enqueue(Value);
            }
        }
        /// <summary>
        /// With the queue empty, NextProcess returns without doing anything, so the round halts
        /// until a queue is built and NextProcess is called again.
        /// </summary>
        public void ClearProcessQueue()
        {
            m_StatusQueue.Clear();
        }
        #endregion

        #region 遊戲狀態相關Event
        //-------------- Game Event ------------------

        public void ReadyToSpin()
        {
            // Only notifies SlotGDK; the round waits in this status until OnSpin sees it and
            // advances.
            if (SlotGDK.Instance.Event_ReadyToSpin != null)
                SlotGDK.Instance.Event_ReadyToSpin();
        }

        /// <summary>
        /// 跳轉遊戲狀態至Spin
        /// </summary>
        public void Spin()
        {
            //如果是主遊戲的話，音樂播為maingame
            if (GetNowPlayMode() == GamePlayMode.Normal)
                PlayMainGameBGM();

            // The wheels start with no result data; results arrive later through SpinRequest in
            // ReceiveSpinRequest. The award controller is reset for the new round before advancing
            // to WaitForSpinRequestCallBack.
            m_WheelsManager.Spin(null);
            m_AwardController.Reset();
            NextProcess();
        }

        /// <summary>
        /// 獲得Spin交易成功後送出callback，並且等待交易的path執行過來
        /// </summary>
        public void WaitForSpinRequestCallBack()
        {

        }

        /// <summary>
        /// 獲得盤面結果後，並且等待在滾輪停止前的特殊遊戲訊息
        /// </summary>
        public void WaitForWheelStop()
        {
            if (SlotGDK.Instance.Event_WaitForWheelStop != null)
                SlotGDK.Instance.Event_WaitForWheelStop();

            // The stop and prewin handlers are attached only on the no-special-game path. If a
            // special game is entered while the wheels rotate, no stop handler is attached here.
            CheckEnterSpecialGame(SpecialGameEnterTiming.WheelRotating, null, () =>
            {
                m_WheelsManager.Event_Finished += OnWheelManagerFinish;
                m_WheelsManager.Event_PrewinStart += OnPrewinStart;
            });
        }

        /// <summary>
        /// 在5個wheel block全部停止之後要做的特效
        /// </summary>
        public void WheelsAllStopped()
        {
            if (SlotGDK.Instance.Event_WheelStop != null)
                SlotGDK.Instance.Event_WheelStop();
            // Advances at once, so this status is only a notification point between the wheel stop
            // and ShowAward.
            NextProcess();
        }

        /// <summary>
        /// 在中獎停止之後處理的流程
        /// </summary>
        public void ShowAward()
        {
            // Attached for each ShowAward and detached when the award finish arrives, so the
            // handlers are not stacked across rounds. Subscribing before DoStart means a finish
            // raised during DoStart is still caught.
            AwardControllerEx.s_FinishEvent += OnAwardProcessFinish;
            AwardControllerEx.s_BeforeDoBingoAlarm += OnBingoAlarmStart;

            m_AwardController.DoStart();
        }

        /// <summary>
        /// 在呈現完獎勵後要做的事情
        /// </summary>
        public void AfterShowAward()
        {
            // With a special game, the award controller and wheels are prepared for it and the
            // queue is not advanced here. Without one, the wheels go back to Normal mode, which
            // drops any FastSpin mode set by OnActiveFastSpin, and the round continues to
            // ProcessFinish.
            CheckEnterSpecialGame(SpecialGameEnterTiming.AfterShowAward, () =>
            {
                m_AwardController.OnEnterSpGameBtnClick();
                //將停下來的要補上終局符號
                m_WheelsManager.SetWheelBlocksHideOverFrameSymbol();
            }, () =>
            {
                m_WheelsManager.SetPlayMode(GamePlayMode.Normal);
                NextProcess();
            });
        }

        /// <summary>
        /// 在一次轉動完成後要做的事情，會再開始新的
        /// </summary>
        public void ProcessFinish()
        {
            // After the notifications, the delayed BGM fade is scheduled, then the main queue is
            // rebuilt and advanced. That dequeues ReadyToSpin and waits for the next spin click.
            if (s_Event_ProcessFinished != null)
                s_Event_ProcessFinished();
            if (SlotGDK.Instance.Event_ProcessFinish != null)
                SlotGDK.Instance.Event_ProcessFinish();

            SetDelayToHideMainGameBGM();
            SetMainGameProcessQueue();
            NextProcess();
        }
        #endregion

        #region 特殊遊戲判定
        /// <summary>
        /// 在哪些時機切換遊戲功能，分為輪軸開始進行，開始顯示獎金，顯示獎金結束，CallBack不依循程序完成
        /// </summary>
        /// <param name="EnterType"></param>
        public void CheckEnterSpecialGame(SpecialGameEnterTiming EnterType, Action HaveSG, Action NoSG)
        {
            if (m_SpecialGameAgent != null)
            {
                // EnterSpecialGameMessage returns whether a special game is being entered. When it
                // returns true, NoSG is skipped and HaveSG runs only if and when the agent invokes
                // the callback. NoSG runs when the agent declines or there is no agent.
                Boolean bCanNext = m_SpecialGameAgent.EnterSpecialGameMessage(EnterType, (IsCallSpecialStart) =>
                {
                    m_IsSpecialGameCanNextProcess = true;
                    //SpecialGame開始
                    if (IsCallSpecialStart && SlotGDK.Instance.Event_SpecialGameStarted != null)
                        SlotGDK.Instance.Event_SpecialGameStarted();

                    if (HaveSG != null)
                        HaveSG();
                });
                if (!bCanNext)
                {
                    if (NoSG != null)
                        NoSG();
                }
            }
            else
            {
                if (NoSG != null)
                    NoSG();
            }
        }

        #endregion

        #region 與GDK的聯絡處

        private void OnSetStartGameData()
        {
            // The start payload is read from the static SlotGameDataEx.s_StartGameData, not passed
            // in by the event.
            SetStartGameData(SlotGameDataEx.s_StartGameData);
        }

        //按下i鍵，打開遊戲資訊
        private void OnClickInfoBtn()
        {
            // GameInfoControllerBase takes precedence; the UGUI panel opens only when it is
            // missing.
            if (m_InfoController != null)
                m_InfoController.Show();
            else if (m_UGUI_InfoCtrl != null)
                m_UGUI_InfoCtrl.Open();
            else
                return;
        }

        //按下spin鍵後
        private void OnSpin()
        {
            // Spin clicks in any other status are ignored, so repeated clicks during a round
            // cannot dequeue further steps.
            if (m_NowGameStatus == GameStatus.ReadyToSpin)
                NextProcess();
        }

        //某顆滾輪即將準備停輪時
        private void OnPrewinStart(int CtrlIndex)
        {
            // Drops the BGM to half volume when prewin starts; SetMainGameBGMHalf itself skips
            // special-game mode.
            SetMainGameBGMHalf();
        }
        //將開始顯示獎勵
        private void OnShowBingoStart()
        {
            SetMainGameBGMLower();
        }


        //滾輪停輪
        private void OnWheelManagerFinish()
        {
            // Unsubscribes first, so each WaitForWheelStop subscription triggers this at most
            // once. The status check keeps it from advancing when the round is no longer waiting
            // for the wheels.
            m_WheelsManager.Event_Finished -= OnWheelManagerFinish;
            m_WheelsManager.Event_PrewinStart -= OnPrewinStart;
            if (m_NowGameStatus == GameStatus.WaitForWheelStop)
            {
                NextProcess();
            }
        }



        /// <summary>
        /// 滾輪的快速化
        /// </summary>
        public void OnActiveFastSpin(Boolean bActive)
        {
            // Only the wheel mode changes; the queue is untouched. AfterShowAward and
            // OnBackToMainGameMode set the wheels back to Normal.
            if(bActive)
                m_WheelsManager.SetPlayMode(GamePlayMode.FastSpin);
            else
                m_WheelsManager.SetPlayMode(GamePlayMode.Normal);
        }

        #endregion

        #region 與特殊滾輪的事件處理
        private void OnBackToMainGameMode(SpecialGameEndProcess NextProcessType)
        {
            // The pause flag is cleared directly rather than through SetStopProcess, so nothing
            // advances until the branch chosen below.
            m_IsStopProcess = false;

            if (SlotGDK.Instance.Event_SpecialGameEnded != null)
                SlotGDK.Instance.Event_SpecialGameEnded();

            //1. play MainGame BGM
            PlayMainGameBGM();
            //2. set wheelblock mode = Normal
            m_WheelsManager.SetPlayMode(GamePlayMode.Normal);
            //3. set next state: may be wait to judge next judgement`
            if (NextProcessType == SpecialGameEndProcess.NeedShowAward)
            {
                // NeedShowAward resumes at ShowAward with a freshly built queue, and
                // NeedAfterShowAward skips straight to AfterShowAward.
                SetAwardProcessQueue();
                NextProcess();
            }
            else if (NextProcessType == SpecialGameEndProcess.NeedAfterShowAward)
            {
                SetAfterShowAwardProcessQueue();
                NextProcess();
            }
            else
            {
                // For any other value the existing queue is kept and continued after
                // m_SGtoMGNeedDelayTime seconds (1 by default). Invoke finds the method by its
                // string name, so renaming NextProcess would break this call with no compile
                // error.
                Invoke("NextProcess", m_SGtoMGNeedDelayTime);
            }
        }

        #endregion

        #region 與Award的事件處理
        /// <summary>
        /// 在展示盤面結果時，有冒bingo的訊息時
        /// </summary>
        private void OnBingoAlarmStart()
        {
            // Detaches itself so the alarm response runs once per ShowAward, then lowers the BGM
            // and lets the special-game agent react.
            AwardControllerEx.s_BeforeDoBingoAlarm -= OnBingoAlarmStart;

            SetMainGameBGMLower();
            if (m_SpecialGameAgent != null)
                m_SpecialGameAgent.OnWhenSpecialAlarm();
        }

        /// <summary>
        /// 展示完所有獎勵後開啟下一局
        /// </summary>
        private void OnAwardProcessFinish()
        {
            // Both award handlers are detached, including the alarm handler if no alarm was
            // raised. Advancing then moves to AfterShowAward, which follows ShowAward in every
            // queue built here.
            AwardControllerEx.s_FinishEvent -= OnAwardProcessFinish;
            AwardControllerEx.s_BeforeDoBingoAlarm -= OnBingoAlarmStart;
            NextProcess();
        }

        #endregion

        #region 與SpecialGameAgent的聯絡
        /// <summary>
        /// 於特殊遊戲打開時，撥接接收到想要暫停對process的控制
        /// </summary>
        private void OnItemTrigger()
        {
            // Pauses the queue. The running step finishes, but nothing more is dequeued until
            // OnItemInfoClick or OnBackToMainGameMode clears the flag.
            SetStopProcess(true);
        }
        /// <summary>
        /// 在特殊遊戲打開時獲得道具
        /// </summary>
        private void OnItemInfoClick()
        {
            // Resumes through SetStopProcess, which advances at once when no step is being
            // dispatched.
            SetStopProcess(false);
        }
        #endregion

        //--------------  轉輪開始停止相關Code  ------------------
        #region 功能相關
        /// <summary>
        /// 設置盤面完美結束的時間
        /// </summary>
        /// <param name="sec"></param>
        public void SetSGtoMGDelayTime(float sec)
        {
            // Init resets this to 1 second, so a value set before Init is overwritten. Only
            // OnBackToMainGameMode's default branch uses it.
            m_SGtoMGNeedDelayTime = sec;
        }

        /// <summary>
        /// 獲得目前的遊戲模式
        /// </summary>
        /// <returns></returns>
        public GamePlayMode GetNowPlayMode()
        {
            // FastSpin is never reported here: the result is SpecialGame only when the agent's
            // flag is set, and with no agent it is always Normal.
            if (m_SpecialGameAgent != null && m_SpecialGameAgent.NowSpecialGamePlayMode)
            {
                return GamePlayMode.SpecialGame;
            }
            return GamePlayMode.Normal;
        }

        /// <summary>
        /// 如果要進入特殊遊戲，當輪軸正在轉動時進入
        /// </summary>
        public Boolean IsReadyToEnterSG()
        {
            // Both this and IsNeedBingoAlarm return false when the scene has no special-game
            // agent.
            if (m_SpecialGameAgent != null)
                return m_SpecialGameAgent.CheckReadyToEnterSpecialGame();

            return false;
        }

        public Boolean IsNeedBingoAlarm()
        {
            if (m_SpecialGameAgent != null)
            {
                return m_SpecialGameAgent.IsNeedBingoAlarm();
            }
            return false;
        }
        #endregion

        #region 背景音處理
        public void PlayMainGameBGM()
        {
            // In Normal mode only, the first call starts the looped track and keeps its
            // AudioSource; later calls ramp that source from its current volume to 1 over 0.5
            // seconds. A pending delayed fade from SetDelayToHideMainGameBGM is killed so it
            // cannot lower the music during the new round.
            if (GetNowPlayMode() == GamePlayMode.Normal)
            {
                //開始audio的播放
                if (m_MainGameBGM == null)
                {
                    m_MainGameBGM = m_AudioManager.PlayLoop("mg_music");
                }
                else
                {
                    m_AudioManager.VolumeMoveTowards(m_MainGameBGM, m_MainGameBGM.volume, 1f, 0.5f);
                }
                if (DOTween.IsTweening(c_DelayHideBGMTweenKey))
                    DOTween.Kill(c_DelayHideBGMTweenKey);
            }
        }

        /// <summary>
        /// Same as PlayMainGameBGM but without the mode check, so it also runs during a special
        /// game.
        /// </summary>
        public void ForcePlayMainGameBGM()
        {
            //開始audio的播放
            if (m_MainGameBGM == null)
            {
                m_MainGameBGM = m_AudioManager.PlayLoop("mg_music");
            }
            else
            {
                m_AudioManager.VolumeMoveTowards(m_MainGameBGM, m_MainGameBGM.volume, 1f, 0.5f);
            }
            if (DOTween.IsTweening(c_DelayHideBGMTweenKey))
                DOTween.Kill(c_DelayHideBGMTweenKey);
        }

        public void SetMainGameBGMLower(float TweenTime = c_TweenVolumeTime)
        {
            // Ramps from the current volume to 0.05 over TweenTime; does nothing in special-game
            // mode or before the music has started.
            if (GetNowPlayMode() == GamePlayMode.Normal)
            {
                //spinNow
                if (m_MainGameBGM != null)
                    m_AudioManager.VolumeMoveTowards(m_MainGameBGM, m_MainGameBGM.volume, c_SmallVolume, TweenTime);
            }
        }

        /// <summary>
        /// Same ramp as SetMainGameBGMLower without the mode check.
        /// </summary>
        public void ForceSetMainGameBGMLower(float TweenTime = c_TweenVolumeTime)
        {
            //spinNow
            if (m_MainGameBGM != null)
                m_AudioManager.VolumeMoveTowards(m_MainGameBGM, m_MainGameBGM.volume, c_SmallVolume, TweenTime);
        }

        public void SetMainGameBGMHalf()
        {
            // Ramps to 0.3 over a fixed 0.5 seconds rather than c_TweenVolumeTime; skipped in
            // special-game mode or before the music has started.
            if (GetNowPlayMode() == GamePlayMode.Normal)
            {
                //spinNow
                if (m_MainGameBGM != null)
                    m_AudioManager.VolumeMoveTowards(m_MainGameBGM, m_MainGameBGM.volume, c_HalfVolume, 0.5f);
            }
        }

        public void ForceSetMainGameBGMHalf()
        {
            //spinNow
            if (m_MainGameBGM != null)
                m_AudioManager.VolumeMoveTowards(m_MainGameBGM, m_MainGameBGM.volume, c_HalfVolume, 0.5f);
        }

        public void SetMainGameBGMPause(float TweenTime = c_TweenVolumeTime)
        {
            // Unlike the other helpers, the ramp starts from a fixed 1 rather than the current
            // volume, and there is no mode check.
            m_AudioManager.VolumeMoveTowards(m_MainGameBGM, 1, 0, TweenTime);
        }

        private void SetDelayToHideMainGameBGM()
        {
            if (m_MainGameBGM == null)
                return;
            // Example: a Normal-mode round ends with volume 1, so after 5 seconds it ramps from 1
            // to 0.05 over 1 second, unless a new spin's PlayMainGameBGM kills the tween by its id
            // first. If the volume is already 0.05 or below, nothing is scheduled.
            if (GetNowPlayMode() == GamePlayMode.Normal && m_MainGameBGM.volume > c_SmallVolume)
            {
                DOVirtual.DelayedCall(5f, () =>
                {
                    //spinNow
                    m_AudioManager.VolumeMoveTowards(m_MainGameBGM, 1, c_SmallVolume, 1f);
                }, false).SetId(c_DelayHideBGMTweenKey);
            }
        }

        #endregion

        #region Begin中介請求開始(原yield cortoutine)
        //------- cortoutine step 1 -------
        /// <summary>
        /// 開始遊戲的行動
        /// </summary>
        private void ReceiveStartGameRequest(StartGameExArgs Args)
        {
            // Any exception here is caught below and reported as an InitError for StartGame, so
            // SetStartGameData's own catch only sees failures during parsing.
            try
            {
                Boolean IsNeedSpecial = false;
                // The main queue is built first; the recovery branch below may replace it with the
                // award queue.
                SetMainGameProcessQueue();

                //資訊：盤面及中獎數據
                if (m_InfoController != null)
                    m_InfoController.SetOddsDic(Args.OddsDic);
                if (m_UGUI_InfoCtrl != null)
                    m_UGUI_InfoCtrl.SetInfoData(Args.OddsDic, Args.ExtraInfo);

                //顯示盤面
                m_WheelsManager.SetFakeWheelsData(Args.FakeWheelDataList);


                // Defaults to AfterShowAward, so only a recovery that the agent reports as
                // WheelRotating enters the special game right away below.
                SpecialGameEnterTiming TimingExtra = SpecialGameEnterTiming.AfterShowAward;
                //特殊遊戲訊息更新
                if (Args.GameStatusData.SGState != SpecialGameState.Close)
                {
                    if (m_SpecialGameAgent != null)
                    {
                        TimingExtra = m_SpecialGameAgent.SetRecovery(Args.GameStatusData);
                    }
                    IsNeedSpecial = true;
                }
                // A coupon alone is enough to take the recovery path, even when no special game is
                // open.
                if (Args.IsHaveCoupon)
                {
                    IsNeedSpecial = true;
                }


                //  把第一盤的結果呈現出來
                if (IsNeedSpecial)
                {
                    // Builds per-wheel results from the start data that hold only the wheel index
                    // and scatter positions. The award controller can then replay the recovered
                    // state with no win type and the server's total win. SetAwardProcessQueue
                    // makes the first NextProcess go to ShowAward instead of ReadyToSpin.
                    List<WheelBlockResultArgs> WheelResultArgsList = new List<WheelBlockResultArgs>();
                    for (int Index = 0, Count = Args.FakeWheelDataList.Count; Index < Count; Index++)
                    {
                        WheelBlockResultArgs Item = new WheelBlockResultArgs();
                        Item.WheelCtrlIndex = Args.FakeWheelDataList[Index].WheelCtrlIndex;
                        if (Args.FakeWheelDataList[Index].ScatterToWheelPosAry != null)
                            Item.ScatterAry = Args.FakeWheelDataList[Index].ScatterToWheelPosAry;
                        WheelResultArgsList.Add(Item);
                    }
                    m_AwardController.Reset();
                    m_AwardController.Init(0, Args.TotalWin, WinType.NoWin, WheelResultArgsList, Args.GameStatusData, 2f);
                    SetAwardProcessQueue();

                    // The win animation is skipped when the start came from an item trigger.
                    if (!Args.IsItemUse && SlotGDK.Instance.Event_ShowWinAnim != null)
                    {
                        SlotGDK.Instance.Event_ShowWinAnim(Args.TotalWin, 0f);
                    }

                    if (SlotGDK.Instance.Event_IsRecoveryStatus != null)
                        SlotGDK.Instance.Event_IsRecoveryStatus();
                }

                //初始化完成，告知遊戲可以開始遊玩
                if (!m_IsStarted && s_Event_AfterStartGameRequest != null)
                    s_Event_AfterStartGameRequest(Args);
                else if (m_IsStarted)
                {
                    if (s_Event_AfterStartGameRequestOnNotReload != null)
                        s_Event_AfterStartGameRequestOnNotReload(Args);
                    if (SlotGDK.Instance.Event_ClickChangeBet != null)
                        DOVirtual.DelayedCall(0.1f, () =>
                        {
                            SlotGDK.Instance.Event_ClickChangeBet();
                        }, true);
                }

                if (TimingExtra == SpecialGameEnterTiming.WheelRotating)
                {
                    // HaveSG pauses the queue; once it has run, the NextProcess below returns
                    // without dequeuing, so the round stays held until the special game ends.
                    CheckEnterSpecialGame(SpecialGameEnterTiming.WheelRotating, () =>
                    {
                        SetStopProcess(true);
                        if (SlotGDK.Instance.Event_IsRecoveryStatus != null)
                            SlotGDK.Instance.Event_IsRecoveryStatus();
                    }, null);
                }
                NextProcess();
                // Set only after a full pass. An exception before this line leaves it false, so
                // the next start is again handled as the first.
                m_IsStarted = true;
            }
            catch (Exception)
            {
                ErrorCode.SendErrorCodeEvent(ErrorCode.Type.InitError, ErrorCode.Code.StartGame);
            }
        }

        public void SetStartGameData(JSON JsonData)
        {
            try
            {
                // wheel_blocks and odds are read without a presence check. The other keys are
                // optional and keep their defaults when absent.
                StartGameExArgs Args = new StartGameExArgs();
                Args.FakeWheelDataList = new List<WheelDataArgs>();
                JSON[] WheelsInitJsonAry = JsonData.ToArray<JSON>("wheel_blocks");
                foreach (JSON WheelInitJson in WheelsInitJsonAry)
                {
                    WheelDataArgs Item = ParseWheelInitData(WheelInitJson);
                    Args.FakeWheelDataList.Add(Item);
                }

                Args.OddsDic = new Dictionary<int, int[]>();
                JSON OddsJson = JsonData.ToJSON("odds");

                // Each index from 0 to the field count minus one is tried as a key. Example: keys
                // "0", "1", "5" give a count of 3, so 0 and 1 are added, "2" is missing, and "5"
                // is never looked up.
                for (int i = 0, Count = OddsJson.fields.Count; i < Count; i++)
                {
                    if (OddsJson.fields.ContainsKey("" + i))
                    {
                        Args.OddsDic.Add(i, OddsJson.ToArray<int>("" + i));
                    }
                }

                if (JsonData.fields.ContainsKey("special_odds"))
                    Args.SpecialOddsJson = JsonData.ToJSON("special_odds");

                Args.GameStatusData = ParseGameStatusData(JsonData);
                if (JsonData.fields.ContainsKey("extra_info"))
                    Args.ExtraInfo = JsonData.ToJSON("extra_info");
                if (JsonData.fields.ContainsKey("total_win_amount"))
                    Args.TotalWin = JsonData.ToDouble("total_win_amount");
                if (JsonData.fields.ContainsKey("is_item_trigger"))
                    Args.IsItemUse = JsonData.ToBoolean("is_item_trigger");

                Args.IsHaveCoupon = false;
                if (JsonData.fields.ContainsKey("social_data"))
                {
                    JSON SocialJson = JsonData.ToJSON("social_data");
                    if (SocialJson.fields.ContainsKey("coupon"))
                    {
                        // Only the presence of a coupon key matters; its value is not read.
                        Args.IsHaveCoupon = true;
                    }
                }
                ReceiveStartGameRequest(Args);
            }
            catch (Exception)
            {
                ErrorCode.SendErrorCodeEvent(ErrorCode.Type.ParseError, ErrorCode.Code.StartGame);
            }
        }

        //------- cortoutine step 2 -------
        /// <summary>
        /// 接下SpinRequestCallBack之後，交易成功
        /// </summary>
        /// <param name="ResultArgs"></param>
        void ReceiveSpinRequest(SpinResultExArgs ResultArgs)
        {
            try
            {
                Boolean IsNeedSetData = false;
                if (s_Event_SpinRequest != null)
                    IsNeedSetData = s_Event_SpinRequest(ResultArgs);

                // A true return from s_Event_SpinRequest means a listener handled the result, so
                // the data is not applied here. The data is also skipped when the round is not
                // waiting for the response. NextProcess runs in every case that does not throw.
                if (!IsNeedSetData && m_NowGameStatus == GameStatus.WaitForSpinRequestCallBack)
                {
                    // Results reach the wheels first, then the special-game agent, then the award
                    // controller.
                    m_WheelsManager.SpinRequest(ResultArgs.WheelResultArgsList);
                    //特殊滾輪的數據
                    if (m_SpecialGameAgent != null)
                        m_SpecialGameAgent.SetRequest(ResultArgs.GameStatusData);

                    //設定獎金數據，如果遇到滿版後，獎金會後補
                    m_AwardController.Init(ResultArgs, 2f);
                }
                NextProcess();
            }
            catch (Exception)
            {
                ErrorCode.SendErrorCodeEvent(ErrorCode.Type.InitError, ErrorCode.Code.Spin);
            }
        }

        public void SetSpinData(JSON JsonData)
        {
            try
            {
                // Win amounts here are read as 64-bit integers, while the start payload reads
                // total_win_amount as a double.
                SpinResultExArgs ResultArgs = new SpinResultExArgs();
                ResultArgs.WheelResultArgsList = new List<WheelBlockResultArgs>();

                JSON[] WheelsJsonAry = JsonData.ToArray<JSON>("wheel_blocks");
                for (int WheelCount = 0; WheelCount < WheelsJsonAry.Length; WheelCount++)
                {
                    ResultArgs.WheelResultArgsList.Add(ParseWheelResultData(WheelsJsonAry[WheelCount]));
                }

                ResultArgs.AutoSpinArgsData = ParseAutoSpinArgs(JsonData);

                if (JsonData.fields.ContainsKey("total_win_amount"))
                    ResultArgs.TotalWin = JsonData.ToInt64("total_win_amount");
                if (JsonData.fields.ContainsKey("this_win_amount"))
                    ResultArgs.ThisWin = JsonData.ToInt64("this_win_amount");
                if (JsonData.fields.ContainsKey("win_type"))
                {
                    int WinTypeInt = JsonData.ToInt("win_type");
                    //應該沒有不合法數值會進來，採取預設忽略
                    ResultArgs.ThisWinType = (WinType)WinTypeInt;
                }

                ResultArgs.GameStatusData = ParseGameStatusData(JsonData);
                if (JsonData.fields.ContainsKey("extra_info"))
                    ResultArgs.ExtraInfo = JsonData.ToJSON("extra_info");

                ResultArgs.AutoSpinArgsData = ParseAutoSpinArgs(JsonData);

                ReceiveSpinRequest(ResultArgs);
            }
            catch (Exception)
            {
                ErrorCode.SendErrorCodeEvent(ErrorCode.Type.ParseError, ErrorCode.Code.Spin);
            }
        }

        public void SetFeverGameData(JSON JsonData)
        {
            try
            {
                // { "sg_id": "x", ....}
                int SGID = JsonData.ToInt("sg_id");

                //在MainGameHostEx以通用方法接收的遊戲
                if (m_SpecialGameAgent != null)
                {
                    // The agent gets the data before any s_Event_SGRequest listener.
                    m_SpecialGameAgent.ProcessExecutingRemote(SGID, JsonData);
                }

                //接收與其他系統聯動
                if (s_Event_SGRequest != null)
                    s_Event_SGRequest(SGID, JsonData);

            }
            catch (Exception)
            {
                ErrorCode.SendErrorCodeEvent(ErrorCode.Type.ParseError, ErrorCode.Code.FeverGame);
            }
        }
        #endregion

        #region Parsse
        public WheelDataArgs ParseWheelInitData(JSON WheelBlockJsondData)
        {
            WheelDataArgs Args = new WheelDataArgs();

            // id is read without a presence check. fake_wheels, init_wheels and
            // win_special_symbols are optional, and their lists stay null when the key is absent.
            Args.WheelCtrlIndex = WheelBlockJsondData.ToInt("id");
            if (WheelBlockJsondData.fields.ContainsKey("fake_wheels"))
            {
                //轉輪資料初始化
                JSON FakeWheelBlockJsondData = WheelBlockJsondData.ToJSON("fake_wheels");
                int NowIndex = 0;
                Args.FakeWheelDataAry = new List<short[]>();
                // Collects rows keyed "0", "1", ... in order. NowIndex advances only on a hit, so
                // the first gap ends collection. Example: keys "0", "1", "3" give a count of 3:
                // rows 0 and 1 are added, "2" is then checked once more and missing, and row 3 is
                // dropped.
                for (int i = 0, Count = FakeWheelBlockJsondData.fields.Count; i < Count; i++)
                {
                    string IdxName = "" + NowIndex;
                    if (FakeWheelBlockJsondData.fields.ContainsKey(IdxName))
                    {
                        short[] FakeWheelAry = FakeWheelBlockJsondData.ToArray<short>(IdxName);
                        Args.FakeWheelDataAry.Add(FakeWheelAry);
                        NowIndex++;
                    }
                }
            }
            if (WheelBlockJsondData.fields.ContainsKey("init_wheels"))
            {
                //轉輪資料初始化
                JSON ResultWheelBlockJsondData = WheelBlockJsondData.ToJSON("init_wheels");
                int NowIndex = 0;
                Args.ResultWheelDataAry = new List<short[]>();
                // Same gap-stopping scan as fake_wheels above.
                for (int i = 0, Count = ResultWheelBlockJsondData.fields.Count; i < Count; i++)
                {
                    string IdxName = "" + NowIndex;
                    if (ResultWheelBlockJsondData.fields.ContainsKey(IdxName))
                    {
                        short[] ResultWheelAry = ResultWheelBlockJsondData.ToArray<short>(IdxName);
                        Args.ResultWheelDataAry.Add(ResultWheelAry);
                        NowIndex++;
                    }
                }
            }
            if (WheelBlockJsondData.fields.ContainsKey("win_special_symbols"))
            {
                //轉輪資料初始化
                JSON WinSpecialSymbolsJsondData = WheelBlockJsondData.ToJSON("win_special_symbols");
                int NowIndex = 0;
                Args.ScatterToWheelPosAry = new List<short[]>();
                // Same gap-stopping scan again, here for the scatter position rows.
                for (int i = 0, Count = WinSpecialSymbolsJsondData.fields.Count; i < Count; i++)
                {
                    string IdxName = "" + NowIndex;
                    if (WinSpecialSymbolsJsondData.fields.ContainsKey(IdxName))
                    {
                        short[] ScatterToWheelPos_Ary = WinSpecialSymbolsJsondData.ToArray<short>(IdxName);
                        Args.ScatterToWheelPosAry.Add(ScatterToWheelPos_Ary);
                        NowIndex++;
                    }
                }
            }
            return Args;
        }

        public WheelBlockResultArgs ParseWheelResultData(JSON WheelblockJsonData)
        {
            // Every key is optional. Lists stay null when their key is absent, except FeaturList,
            // which is always created.
            WheelBlockResultArgs Args = new WheelBlockResultArgs();

            //WheelBlock的Index
            if (WheelblockJsonData.fields.ContainsKey("id"))
                Args.WheelCtrlIndex = WheelblockJsonData.ToInt("id");

            //轉輪結果
            if (WheelblockJsonData.fields.ContainsKey("result_wheels"))
            {
                JSON ResultBlockJsondData = WheelblockJsonData.ToJSON("result_wheels");
                int NowIndex = 0;
                Args.ResultAry = new List<short[]>();
                // Same gap-stopping scan as in ParseWheelInitData.
                for (int i = 0, Count = ResultBlockJsondData.fields.Count; i < Count; i++)
                {
                    string IdxName = "" + NowIndex;
                    if (ResultBlockJsondData.fields.ContainsKey(IdxName))
                    {
                        short[] ResultAry = ResultBlockJsondData.ToArray<short>(IdxName);
                        Args.ResultAry.Add(ResultAry);
                        NowIndex++;
                    }
                }
            }

            //各feature的情況
            //win_special_symbols
            if (WheelblockJsonData.fields.ContainsKey("win_special_symbols"))
            {
                JSON FeatureJsonData = WheelblockJsonData.ToJSON("win_special_symbols");
                Args.ScatterAry = new List<short[]>();
                //出現幾組，第Index組的坐標
                for (int i = 0, Count = FeatureJsonData.fields.Count; i < Count; i++)
                {
                    // This scan checks each index i directly, so a gap is skipped instead of
                    // ending the list, but any key at or above the field count is ignored.
                    // Example: keys "0" and "2" give a count of 2, so only row 0 is added.
                    string IdxName = "" + i;
                    if (FeatureJsonData.fields.ContainsKey(IdxName))
                    {
                        short[] FeatureAry = FeatureJsonData.ToArray<short>(IdxName);
                        Args.ScatterAry.Add(FeatureAry);
                    }
                }
            }

            Args.FeaturList = new List<FeatureData>();
            if (WheelblockJsonData.fields.ContainsKey("feature_wheels"))
            {
                JSON FeatureJsonData = WheelblockJsonData.ToJSON("feature_wheels");
                //呈現消失
                if (FeatureJsonData.fields.ContainsKey("end_feature_map"))
                {
                    JSON[] PathsFeatureJsonAry = FeatureJsonData.ToArray<JSON>("end_feature_map");
                    // End features are added before Rotating ones, so FeaturList holds all End
                    // entries followed by all Rotating entries.
                    Args.FeaturList.AddRange(ParseFeatureData(PathsFeatureJsonAry, FeatureType.End));
                }
                //呈現旋轉效果
                if (FeatureJsonData.fields.ContainsKey("rot_feature_map"))
                {
                    JSON[] PathsFeatureJsonAry = FeatureJsonData.ToArray<JSON>("rot_feature_map");
                    Args.FeaturList.AddRange(ParseFeatureData(PathsFeatureJsonAry, FeatureType.Rotating));
                }
            }

            if (WheelblockJsonData.fields.ContainsKey("pre_win_wheels"))
            {
                Args.PreWinAry = WheelblockJsonData.ToArray<short>("pre_win_wheels");
            }
            //bigo呈現
            if (WheelblockJsonData.fields.ContainsKey("bingo"))
            {
                Args.BingoArgsList = new List<BingoArgs>();
                //轉輪結果
                JSON[] BingoJsonAry = WheelblockJsonData.ToArray<JSON>("bingo");
                foreach (JSON BingoJson in BingoJsonAry)
                {
                    // Each bingo entry is parsed by the BingoArgs constructor from its own JSON
                    // object.
                    BingoArgs Item = new BingoArgs(BingoJson);
                    Args.BingoArgsList.Add(Item);
                }
            }

            if (WheelblockJsonData.fields.ContainsKey("bingo_type"))
            {
                Args.BingoKind = (BingoType)WheelblockJsonData.ToInt("bingo_type");
            }

            return Args;
        }

        /// <summary>
        /// 解析聯動的對象和參數
        /// </summary>
        /// <param name="FeatureJsonAry"></param>
        /// <returns></returns>
        private FeatureData[] ParseFeatureData(JSON[] FeatureJsonAry, FeatureType FeatureKind)
        {
            // Produces one FeatureData per entry, in the same order. Each pairs the string key
            // with the raw value field and the given kind; an empty array yields an empty result.
            int FeatureCount = FeatureJsonAry.Length;
            FeatureData[] FeatureDataAry = new FeatureData[FeatureCount];

            for (int i = 0; i < FeatureCount; i++)
            {
                JSON FeatureJson = FeatureJsonAry[i];
                FeatureData TempData = new FeatureData(FeatureJson.ToString("key"), FeatureJson.fields["value"], FeatureKind);
                FeatureDataAry[i] = TempData;
            }

            return FeatureDataAry;
        }

        public GameStatusArgs ParseGameStatusData(JSON JsonData)
        {
            // Returns a default GameStatusArgs when game_state is absent; each inner field is set
            // only when its key is present.
            GameStatusArgs Args = new GameStatusArgs();
            if (JsonData.fields.ContainsKey("game_state"))
            {
                JSON GameStatusData = JsonData.ToJSON("game_state");
                if (GameStatusData.fields.ContainsKey("sg_state"))
                {
                    Args.SGState = (SpecialGameState)GameStatusData.ToInt("sg_state");
                }
                if (GameStatusData.fields.ContainsKey("current_sg_id"))
                {
                    Args.SpecialGameID = GameStatusData.ToInt("current_sg_id");
                }
                if (GameStatusData.fields.ContainsKey("current_bet_id"))
                {
                    Args.BetNowID = GameStatusData.ToInt("current_bet_id");
                }
                if (GameStatusData.fields.ContainsKey("current_costs"))
                {
                    Args.BingoCurrentCosts = GameStatusData.ToInt("current_costs");
                }
                if (GameStatusData.fields.ContainsKey("current_lines"))
                {
                    Args.BingoCurrentLines = GameStatusData.ToInt("current_lines");
                }
                // current_script is kept only when it is a non-empty object; an empty script
                // leaves SpecialGameJsonData unset.
                if (GameStatusData.fields.ContainsKey("current_script") && GameStatusData.ToJSON("current_script").fields.Count > 0)
                {
                    Args.SpecialGameJsonData = GameStatusData.ToJSON("current_script");
                }
                if (GameStatusData.fields.ContainsKey("recovery_need_start"))
                {
                    Args.IsRecoveryNeedStart = GameStatusData.ToBoolean("recovery_need_start");
                }
            }
            return Args;
        }

        private AutoSpinArgs ParseAutoSpinArgs(JSON JsonData)
        {
            // Returns default AutoSpinArgs when auto_spin_info is absent; each inner key is
            // optional.
            AutoSpinArgs args = new AutoSpinArgs();

            if (JsonData.fields.ContainsKey("auto_spin_info"))
            {
                JSON AutoSpinInfo = JsonData.ToJSON("auto_spin_info");
                if (AutoSpinInfo.fields.ContainsKey("auto_spin"))
                {
                    args.IsCanAutoSpin = AutoSpinInfo.ToBoolean("auto_spin");
                }
                if (AutoSpinInfo.fields.ContainsKey("unlocked_vip"))
                {
                    args.UnlockVip = AutoSpinInfo.ToInt("unlocked_vip");
                }
                if (AutoSpinInfo.fields.ContainsKey("count_type"))
                {
                    args.TimesAry = AutoSpinInfo.ToArray<int>("count_type");
                }
                if (AutoSpinInfo.fields.ContainsKey("unlocked"))
                {
                    int[] BoolAry = AutoSpinInfo.ToArray<int>("unlocked");
                    int AryCount = BoolAry.Length;
                    args.EnableAry = new bool[AryCount];
                    for (int i = 0; i < AryCount; i++)
                    {
                        // Only a value of exactly 1 counts as unlocked; for example [1, 0, 2]
                        // becomes [true, false, false].
                        args.EnableAry[i] = BoolAry[i] == 1;
                    }
                }
                if (AutoSpinInfo.fields.ContainsKey("level"))
                {
                    args.UnlockLvAry = AutoSpinInfo.ToArray<int>("level");
                }
            }

            return args;
        }
        #endregion
    }
}
