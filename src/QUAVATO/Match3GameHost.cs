/*
 * Runs a match-3 slot's main game as a queue-driven state machine. A queue of GameStatus values
 * from Standby to PlatformTime is consumed one step at a time by SwitchNextStatus, and
 * StatusJumpTo rebuilds it from a chosen status onward. Each status either advances at once or
 * waits for a callback: a server result through GameProcessCallBack, or the end event of the
 * wheel, award, special-game or platform side, which then calls SwitchNextStatus again. Handlers
 * are attached when a status begins and removed when they fire. Bet and auto-play values live in
 * the M3G_GameData singleton created in Init and destroyed in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

using QUAVATO.GenericGameDataSet;

namespace QUAVATO
{
    public class Match3GameHost : GenericGameHostBase
    {

        #region 參數：
        /// <summary>
        /// Declaration order matters: every enqueue loop adds statuses by integer value up to
        /// StatusAmount, so reordering members changes the round's sequence. Wait and StartGame sit
        /// before Standby and are never queued.
        /// </summary>
        protected enum GameStatus
        {
            /// <summary>
            /// Default value of m_CurrentStatus, which holds it until StartGameCallBack assigns
            /// StartGame.
            /// </summary>
            Wait,
            /// <summary>
            /// Set directly during start-up so the start button can cut a recovered special-game
            /// announcement short.
            /// </summary>
            StartGame,
            Standby,
            /// <summary>
            /// Sends the next command, then waits for GameProcessCallBack to deliver the result.
            /// </summary>
            SendCmdWaitResult,
            /// <summary>
            /// Passes straight through to EliminationAward in this class.
            /// </summary>
            SpecialResultShow,
            EliminationAward,
            PlatformAward,
            CheckSpecialGame,
            SpecialGame,
            PlatformTime,
            /// <summary>
            /// Count of statuses, used as the exclusive upper bound of every enqueue loop and never
            /// dispatched.
            /// </summary>
            StatusAmount
        }

        /// <summary>
        /// Picked before SendCmdWaitResult: Spin for a new round from the play button, Fall for a
        /// cascade after an elimination or when a recovered main game resumes.
        /// </summary>
        public enum NextCmdType
        {
            Spin,
            Fall
        }

        [SerializeField] protected M3G_AwardCtrl m_AwardCtrl = null;
        [SerializeField] protected M3G_SpecialGameCtrl m_SGCtrl = null;
        [SerializeField] protected M3G_WheelBlockCtrl m_WheelBlockCtrl = null;
        [SerializeField] protected GG_InfoController m_InfoCtrl = null;
        /// <summary>
        /// Steps left in the current round; when it is empty, SwitchNextStatus refills it from
        /// Standby.
        /// </summary>
        protected Queue<GameStatus> m_StatusQueue;
        /// <summary>
        /// Gates input: play works only in Standby, and the start button acts differently in
        /// StartGame and SpecialGame.
        /// </summary>
        protected GameStatus m_CurrentStatus;
        protected NextCmdType m_NextCmdType;
        /// <summary>
        /// Coroutine handles are nulled when they finish or are stopped, so a non-null value means
        /// the coroutine is still pending and can be cancelled.
        /// </summary>
        protected Coroutine m_DelayShowSkipBtn;
        protected Coroutine m_AutoEnterSG;
        protected Coroutine m_AutoLowVolume;
        /// <summary>
        /// Recovery data handed to the next special game, then cleared so a later special game
        /// starts with null.
        /// </summary>
        protected M3G_SpecialGameArgs m_SGRecovery;

        /// <summary>
        /// Looping main-game music; null means none is playing, and PlayMainGameBGM then starts a
        /// new loop.
        /// </summary>
        protected AudioSource m_MG_BGM;
        #endregion

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Releases the shared game data created in Init.
            M3G_GameData.DestroyInstance();

            // Removing a handler that is not attached does nothing on a C# event, so these lines
            // cover whatever status the host was destroyed in.
            GenericGDK.Instance.Event_PlatformBackToGame -= PlatformTimeEndEvent;

            m_WheelBlockCtrl.Event_AllWheelFallEnd -= AllFallenEvent;
            m_AwardCtrl.Event_EliminationEnd -= EliminationEndEvent;
            // This one is assigned rather than added in PlatformAwardStatus, so it is cleared by
            // assignment.
            m_AwardCtrl.Event_PlatformAwardEnd = null;
            m_SGCtrl.Event_Output -= SG_OutputEvent;
            m_SGCtrl.Event_SendCmd -= SG_SendCmdEvent;
            m_SGCtrl.Event_SpecialGameEnd -= SpecialGameEndEvent;

            GenericGDK.Instance.Event_GetCurrentTotalBet -= ReturnCurrentTotalBet;
        }

        #region 初始化

        protected override void Init()
        {
            base.Init();

            if (m_InfoCtrl != null)
            {
                m_InfoCtrl.Init();
            }

            // Must exist before any bet input or result arrives, because RecordBet,
            // GameProcessCallBack and SendCmdWaitResultStatus all read it.
            M3G_GameData.NewInstance();

            // Preloads one full round starting at Standby, so the single SwitchNextStatus in
            // NormalStartGame lands in Standby.
            m_StatusQueue = new Queue<GameStatus>();
            for (int i = (int)GameStatus.Standby; i < (int)GameStatus.StatusAmount; i++)
            {
                m_StatusQueue.Enqueue((GameStatus)i);
            }

            m_WheelBlockCtrl.Init();
            m_AwardCtrl.Init();

            // Greys out the down bar until start-up has decided the first status.
            NoInput();

            GenericGDK.Instance.Event_GetCurrentTotalBet += ReturnCurrentTotalBet;
        }

        #endregion

        #region 起始遊戲

        protected override void StartGameCallBack(StartGameArgs _args)
        {
            base.StartGameCallBack(_args);

            m_CurrentStatus = GameStatus.StartGame;

            M3G_StartGameArgs args = (M3G_StartGameArgs)_args;

            CommonRecovery(args);

            // MG resumes an unfinished cascade, SG resumes an unfinished special game, and
            // anything else starts fresh at Standby.
            switch (args.RecoveryType)
            {
                case M3G_RecoveyType.MG:
                    MainGameRecovery(args.MGRecoveryData);
                    break;

                case M3G_RecoveyType.SG:
                    SpecialGameRecovery(args.SGRecoveryData);
                    break;

                default:
                    NormalStartGame(args);
                    break;
            }
        }

        protected virtual void CommonRecovery(M3G_StartGameArgs _args)
        {
            m_InfoCtrl.SetOddsDic(_args.OddsDic);
        }

        protected virtual void MainGameRecovery(M3G_MGRecoveryArgs _args)
        {
            // Puts the board straight onto the stored symbols without spinning.
            m_WheelBlockCtrl.Recovery(_args.PreFallSymbols, _args.ResultSymbols);

            m_AwardCtrl.Recovery(_args);

            // A recovered main game continues with a cascade request, not a new spin.
            m_NextCmdType = NextCmdType.Fall;

            PlayMainGameBGM();

            // Checks whether the restored award data triggers a special game; the announcement
            // runs for AnnounceSGTime seconds before the next step.
            if (m_AwardCtrl.CheckAndAnnounceSG())
            {
                // With a start button, the player can enter early through StartButtonEvent while
                // the status is still StartGame, or wait AutoEnterSGTime seconds for the
                // coroutine.
                if (m_AwardCtrl.m_bOnMGShowStartBtn)
                {
                    DOTween.Sequence().AppendInterval(m_AwardCtrl.AnnounceSGTime).AppendCallback(() =>
                    {
                        DownBarOuputUIArgs args = new DownBarOuputUIArgs();
                        args.OutputType = OutputType.DownBar_ShowStartBtn;
                        m_IOCtrl.UIOutput(args);

                        m_AutoEnterSG = StartCoroutine(AutoRecoveryEnterSGProcess(m_AwardCtrl.AutoEnterSGTime));
                    });
                }
                else
                {
                    DOTween.Sequence().AppendInterval(m_AwardCtrl.AnnounceSGTime).AppendCallback(() =>
                    {
                        StatusJumpTo(GameStatus.SpecialGame);
                    });
                }
            }
            else
            {
                // No special game is due, so the next Fall is requested and the queue then
                // continues through the normal round.
                StatusJumpTo(GameStatus.SendCmdWaitResult);
            }
        }

        /// <summary>
        /// Jumps rather than advancing, because during recovery the queue still starts at Standby,
        /// not at SpecialGame; unlike AutoEnterSGProcess it does not call NoInput.
        /// </summary>
        protected IEnumerator AutoRecoveryEnterSGProcess(float _delayTime)
        {
            yield return new WaitForSeconds(_delayTime);
            m_AutoEnterSG = null;
            StatusJumpTo(GameStatus.SpecialGame);
        }

        protected virtual void SpecialGameRecovery(M3G_SpecialGameArgs _args)
        {
            // Read and cleared by SpecialGameStatus.
            m_SGRecovery = _args;
            StatusJumpTo(GameStatus.SpecialGame);
        }

        protected virtual void NormalStartGame(M3G_StartGameArgs _args)
        {
            SwitchNextStatus();
        }

        #endregion

        #region 遊戲過程

        protected override void GameProcessCallBack(GameProcessArgs _args)
        {
            // Special-game results go on to the special-game controller unchanged; everything else
            // is treated as a main-game result.
            if (_args.CmdType == CmdType.M3G_SG)
            {
                Status_SG((M3G_SpecialGameArgs)_args);
            }
            else
            {
                M3G_GameProcessArgs mg = (M3G_GameProcessArgs)_args;

                // Stamps the current bet onto the award data so the award controller receives it
                // together with this result.
                mg.ShowAwardArgs.ThisTotalBet = M3G_GameData.Instance.TotalBet;
                mg.ShowAwardArgs.ThisLineBet = M3G_GameData.Instance.LineBet;
                m_AwardCtrl.SetAwardData(mg.ShowAwardArgs);

                switch (mg.CmdType)
                {
                    case CmdType.M3G_MG_SPIN:
                        Status_MG_SPIN(mg);
                        break;

                    case CmdType.M3G_MG_FALL:
                        Status_MG_FALL(mg);
                        break;

                    // Any other command type sets award data but starts no animation, so no status
                    // change follows.
                    default:
                        break;
                }
            }
        }

        protected virtual void Status_MG_SPIN(M3G_GameProcessArgs _args)
        {
            m_WheelBlockCtrl.SetSpinFallData(_args.PreFallSymbols, _args.ResultSymbols);

            // Subscribed before the fall starts, so its end advances to SpecialResultShow;
            // AllFallenEvent unsubscribes itself, so each result advances the machine only once.
            m_WheelBlockCtrl.Event_AllWheelFallEnd += AllFallenEvent;
            m_WheelBlockCtrl.StartSpinFall();
        }

        protected virtual void Status_MG_FALL(M3G_GameProcessArgs _args)
        {
            m_WheelBlockCtrl.SetEliminateFallData(_args.FallSymbols, _args.PreFallSymbols, _args.ResultSymbols);

            m_WheelBlockCtrl.Event_AllWheelFallEnd += AllFallenEvent;
            m_WheelBlockCtrl.StartEliminateFall();
        }

        protected virtual void Status_SG(M3G_SpecialGameArgs _args)
        {
            // A host without a special-game controller drops special-game results.
            if (m_SGCtrl != null)
            {
                m_SGCtrl.CmdCallBack(_args);
            }
        }

        #endregion

        #region 狀態機
        /// <summary>
        /// Example: StatusJumpTo(CheckSpecialGame) queues CheckSpecialGame, SpecialGame and
        /// PlatformTime, then dequeues and runs CheckSpecialGame, leaving two steps before the
        /// refill.
        /// </summary>
        protected virtual void StatusJumpTo(GameStatus _status)
        {
            m_StatusQueue.Clear();
            for (int i = (int)_status; i < (int)GameStatus.StatusAmount; i++)
            {
                m_StatusQueue.Enqueue((GameStatus)i);
            }

            SwitchNextStatus();
        }

        protected virtual void SwitchNextStatus()
        {
            // An exhausted queue means PlatformTime has finished, so a new round starts at
            // Standby.
            if (m_StatusQueue.Count == 0)
            {
                for (int i = (int)GameStatus.Standby; i < (int)GameStatus.StatusAmount; i++)
                {
                    m_StatusQueue.Enqueue((GameStatus)i);
                }
            }
            m_CurrentStatus = m_StatusQueue.Dequeue();

            switch (m_CurrentStatus)
            {
                case GameStatus.Standby:
                    StandbyStatus();
                    break;

                case GameStatus.SendCmdWaitResult:
                    SendCmdWaitResultStatus();
                    break;

                case GameStatus.SpecialResultShow:
                    SpecialResultShowStatus();
                    break;

                case GameStatus.EliminationAward:
                    EliminationAwardStatus();
                    break;

                case GameStatus.PlatformAward:
                    PlatformAwardStatus();
                    break;

                case GameStatus.CheckSpecialGame:
                    CheckSpecialGameStatus();
                    break;

                case GameStatus.SpecialGame:
                    SpecialGameStatus();
                    break;

                case GameStatus.PlatformTime:
                    PlatformTimeStatus();
                    break;


                // Wait, StartGame and StatusAmount are never queued, so the queue never leads
                // here.
                default:
                    break;
            }
        }

        #region 狀態：等待
        protected virtual void StandbyStatus()
        {
            // Enables play and bet controls, then waits for PlayButtonEvent.
            DownBarOuputUIArgs _args = new DownBarOuputUIArgs();
            _args.OutputType = OutputType.DownBar_ReadyToPlay;
            m_IOCtrl.UIOutput(_args);

            // Only dims music that already exists: after m_fAutoLowBgmTime (5 s) of idling, the
            // volume tweens to m_fWaitingVolume (0.1).
            if (m_MG_BGM != null)
            {
                m_AutoLowVolume = StartCoroutine(AutoLowVolumeBGM());
            }
        }
        #endregion
        #region 狀態：發送指令
        protected virtual void SendCmdWaitResultStatus()
        {
            M3G_SendGPCmdArgs sendArgs = new M3G_SendGPCmdArgs();
            // Only Spin carries TotalBet; Fall sends just the command type.
            switch (m_NextCmdType)
            {
                case NextCmdType.Spin:
                    sendArgs.CmdType = CmdType.M3G_MG_SPIN;
                    sendArgs.TotalBet = M3G_GameData.Instance.TotalBet;
                    break;

                case NextCmdType.Fall:
                    sendArgs.CmdType = CmdType.M3G_MG_FALL;
                    break;

                default:
                    break;
            }

            // On success the queue is not advanced here; the result arrives later through
            // GameProcessCallBack.
            if (m_ProtocolProcessor.SendGameProcess(sendArgs))
            {
                // Cancels the idle dimming and tweens the music back to full volume.
                if (m_AutoLowVolume != null)
                {
                    StopCoroutine(m_AutoLowVolume);
                    m_AutoLowVolume = null;
                }
                PlayMainGameBGM();
            }
            else
            {
                // On a failed send, auto-play is cancelled and shown as zero, and the round
                // restarts at Standby so the player can try again.
                M3G_GameData.Instance.AutoPlayTime = 0;

                DownBarOuputUIArgs outputArgs = new DownBarOuputUIArgs();
                outputArgs.OutputType = OutputType.DownBar_ChangeAutoPlay;
                outputArgs.AutoPlayTime = M3G_GameData.Instance.AutoPlayTime;
                m_IOCtrl.UIOutput(outputArgs);

                StatusJumpTo(GameStatus.Standby);
            }
        }
        protected virtual void SpecialResultShowStatus()
        {
            SwitchNextStatus();
        }
        #endregion
        #region 狀態：消除計分
        protected virtual void EliminationAwardStatus()
        {
            // With an elimination, music dips to m_fLowVolume and EliminationEndEvent later
            // restarts at SendCmdWaitResult; without one, the cascade is over and the queue moves
            // on to PlatformAward.
            if (m_AwardCtrl.CheckHaveElimination())
            {
                PlayMainGameBGM(m_fLowVolume);
                m_AwardCtrl.ShowEliminateAward();
                m_AwardCtrl.Event_EliminationEnd += EliminationEndEvent;
            }
            else
            {
                SwitchNextStatus();
            }
        }
        #endregion
        #region 狀態：平台獎項表演
        protected virtual void PlatformAwardStatus()
        {
            // Assigned rather than added, so at most one handler is attached;
            // PlatformAwardEndEvent clears it again.
            m_AwardCtrl.Event_PlatformAwardEnd = PlatformAwardEndEvent;

            // ShowPlatformAward returns the show's length. Only shows longer than
            // DelayShowSkipTime dim the music and get a skip button after that delay. Example:
            // with a 1 s delay, a 3 s show dims and offers a skip at 1 s, while a 0.5 s show does
            // neither. The machine advances only from PlatformAwardEndEvent.
            if (m_AwardCtrl.ShowPlatformAward(true) > m_AwardCtrl.DelayShowSkipTime)
            {
                PlayMainGameBGM(m_fLowVolume);
                m_DelayShowSkipBtn = StartCoroutine(DelayShowSkip(m_AwardCtrl.DelayShowSkipTime));
            }
        }

        protected IEnumerator DelayShowSkip(float _delayTime)
        {
            yield return new WaitForSeconds(_delayTime);

            DownBarOuputUIArgs _arg = new DownBarOuputUIArgs();
            _arg.OutputType = OutputType.DownBar_ShowSkipBtn;

            m_IOCtrl.UIOutput(_arg);

            m_DelayShowSkipBtn = null;
        }
        #endregion
        #region 狀態：檢查特殊遊戲
        protected virtual void CheckSpecialGameStatus()
        {
            // With no special game, the queue jumps to PlatformTime and SpecialGame is dropped.
            if (m_AwardCtrl.CheckAndAnnounceSG())
            {
                // With a start button, the wait ends through StartButtonEvent or through
                // AutoEnterSGProcess after AutoEnterSGTime; without one, the announcement delay
                // alone leads into SpecialGame.
                if (m_AwardCtrl.m_bOnMGShowStartBtn)
                {
                    DOTween.Sequence().AppendInterval(m_AwardCtrl.AnnounceSGTime).AppendCallback(() =>
                    {
                        DownBarOuputUIArgs args = new DownBarOuputUIArgs();
                        args.OutputType = OutputType.DownBar_ShowStartBtn;
                        m_IOCtrl.UIOutput(args);

                        m_AutoEnterSG = StartCoroutine(AutoEnterSGProcess(m_AwardCtrl.AutoEnterSGTime));
                    });
                }
                else
                {
                    DOTween.Sequence().AppendInterval(m_AwardCtrl.AnnounceSGTime).AppendCallback(() =>
                   {
                       SwitchNextStatus();
                   });
                }
            }
            else
            {
                StatusJumpTo(GameStatus.PlatformTime);
            }
        }

        protected IEnumerator AutoEnterSGProcess(float _delayTime)
        {
            yield return new WaitForSeconds(_delayTime);
            // Greys out the down bar, start button included, before the special game is entered.
            NoInput();
            m_AutoEnterSG = null;
            SwitchNextStatus();
        }
        #endregion
        #region 狀態：特殊遊戲
        protected virtual void SpecialGameStatus()
        {
            // Attached for each special game and removed in SpecialGameEndEvent, so outputs and
            // commands are routed only while it runs.
            m_SGCtrl.Event_Output += SG_OutputEvent;
            m_SGCtrl.Event_SendCmd += SG_SendCmdEvent;
            m_SGCtrl.Event_SpecialGameEnd += SpecialGameEndEvent;

            StopMainGameBGM();
            // Passes recovery data if there is any; null means a fresh special game.
            m_SGCtrl.StartSG(m_SGRecovery);
            m_SGRecovery = null;
        }
        #endregion
        #region 狀態：平台換局
        protected virtual void PlatformTimeStatus()
        {
            // The back-to-game handler is attached only when a platform handler exists to hand
            // control to.
            if (GenericGDK.Instance.Event_PlatformTime != null)
            {
                GenericGDK.Instance.Event_PlatformBackToGame += PlatformTimeEndEvent;
                GenericGDK.Instance.Event_PlatformTime(GenericGDK.PlatformTimeType.OneCycleFinish);
            }
        }
        #endregion

        #endregion

        #region 事件相關
        #region 盤面輪滾相關
        protected virtual void AllFallenEvent()
        {
            // Unsubscribes first, so the next fall, which subscribes again, triggers only one
            // advance.
            m_WheelBlockCtrl.Event_AllWheelFallEnd -= AllFallenEvent;
            SwitchNextStatus();
        }
        #endregion
        #region 消除計分結束事件
        protected virtual void EliminationEndEvent()
        {
            m_AwardCtrl.Event_EliminationEnd -= EliminationEndEvent;
            // Every elimination is followed by a Fall request and a restart at SendCmdWaitResult,
            // repeating fall and elimination until EliminationAwardStatus finds none.
            m_NextCmdType = NextCmdType.Fall;
            StatusJumpTo(GameStatus.SendCmdWaitResult);
        }
        #endregion
        #region 平台獎項表演結束事件
        protected virtual void PlatformAwardEndEvent()
        {
            m_AwardCtrl.Event_PlatformAwardEnd = null;
            // Stops a pending skip-button coroutine so the button does not appear after the show
            // has ended.
            if (m_DelayShowSkipBtn != null)
            {
                StopCoroutine(m_DelayShowSkipBtn);
                m_DelayShowSkipBtn = null;
            }
            // Waits m_fAfterPlatformAwardDelayTime (0.5 s) before CheckSpecialGame.
            DOTween.Sequence().AppendInterval(m_fAfterPlatformAwardDelayTime).AppendCallback(() =>
            {
                SwitchNextStatus();
            });
        }
        #endregion
        #region 特殊遊戲結束事件
        protected virtual void SpecialGameEndEvent()
        {
            m_SGCtrl.Event_Output -= SG_OutputEvent;
            m_SGCtrl.Event_SendCmd -= SG_SendCmdEvent;
            m_SGCtrl.Event_SpecialGameEnd -= SpecialGameEndEvent;
            // The queue now yields PlatformTime.
            SwitchNextStatus();
        }
        #endregion
        #region 平台換局結束事件
        protected virtual void PlatformTimeEndEvent(GenericGDK.PlatformTimeType _type)
        {
            // Any other platform event is ignored; the next round starts only after a full
            // cycle finishes.
            if (_type != GenericGDK.PlatformTimeType.OneCycleFinish)
                return;
            GenericGDK.Instance.Event_PlatformBackToGame -= PlatformTimeEndEvent;

            // Wheels fade out, then the win display is reset to 0 before the empty queue refills
            // at Standby.
            m_WheelBlockCtrl.FadeOutAll(() =>
            {
                DownBarOuputUIArgs _downBarArgs = new DownBarOuputUIArgs();
                _downBarArgs.OutputType = OutputType.DownBar_SetWinNumber;
                _downBarArgs.WinNumAnimeTarget = 0;

                m_IOCtrl.UIOutput(_downBarArgs);
                SwitchNextStatus();
            }, true);
        }
        #endregion
        #region 特殊遊戲顯示輸出事件
        protected virtual void SG_OutputEvent(OutputUIArgs _args)
        {
            m_IOCtrl.UIOutput(_args);
        }
        #endregion
        #region 特殊遊戲發送指令事件
        protected virtual bool SG_SendCmdEvent(M3G_SendGPCmdArgs _args)
        {
            // Returns the processor's send result, so the special-game controller learns whether
            // the command went out.
            return m_ProtocolProcessor.SendGameProcess(_args);
        }
        #endregion

        protected override void InputEvent(InputUIArgs _args)
        {
            DownBarInputUIArgs args = (DownBarInputUIArgs)_args;

            switch (args.InputType)
            {
                case InputType.DownBar_PlayBtn:
                    PlayButtonEvent();
                    break;

                case InputType.DownBar_StopBtn:
                    StopButtonEvent();
                    break;

                case InputType.DownBar_SkipBtn:
                    SkipButtonEvent();
                    break;

                case InputType.DownBar_StartBtn:
                    StartButtonEvent();
                    break;

                case InputType.DownBar_AutoPlayChange:
                    AutoPlayChangeEvent((DownBarInputUIArgs)_args);
                    break;

                case InputType.DownBar_BetInit:
                    BetInitialEvent((DownBarInputUIArgs)_args);
                    break;

                case InputType.DownBar_AddBetBtn:
                    AddBetButtonEvent((DownBarInputUIArgs)_args);
                    break;

                case InputType.DownBar_DecBetBtn:
                    DecBetButtonEvent((DownBarInputUIArgs)_args);
                    break;

                case InputType.DownBar_MaxBetBtn:
                    MaxBetButtonEvent((DownBarInputUIArgs)_args);
                    break;

                case InputType.DownBar_FastBtn:
                    FastButtonEvent();
                    break;

                case InputType.DownBar_BagBtn:
                    BagButtonEvent();
                    break;

                case InputType.DownBar_InfoBtn:
                    InfoButtonEvent();
                    break;

                case InputType.InfoPage_Close:
                    InfoCloseBtnEvent();
                    break;

                default:
                    break;
            }
        }

        #region 輸入事件
        protected virtual void PlayButtonEvent()
        {
            // Ignored outside Standby, so presses during a round cannot send a second spin.
            if(m_CurrentStatus == GameStatus.Standby)
            {
                m_NextCmdType = NextCmdType.Spin;
                SwitchNextStatus();
            }
        }

        protected virtual void SkipButtonEvent()
        {
            // Skipping is delegated to the platform and only happens if it has a handler.
            if(GenericGDK.Instance.Event_SkipPlatformAward != null)
            {
                GenericGDK.Instance.Event_SkipPlatformAward();
            }
        }

        protected virtual void StartButtonEvent()
        {
            // In SpecialGame the press goes to the special-game controller; in StartGame it ends a
            // recovery announcement by jumping to SpecialGame; otherwise it cancels the auto-enter
            // timer and advances the queue, which from CheckSpecialGame is SpecialGame.
            if(m_CurrentStatus == GameStatus.SpecialGame)
            {
                if(m_SGCtrl != null)
                {
                    m_SGCtrl.OnClickStartBtn();
                }
            }
            else if(m_CurrentStatus == GameStatus.StartGame)
            {
                if(m_AutoEnterSG != null)
                {
                    StopCoroutine(m_AutoEnterSG);
                    m_AutoEnterSG = null;
                }
                StatusJumpTo(GameStatus.SpecialGame);
            }
            else
            {
                if (m_AutoEnterSG != null)
                {
                    StopCoroutine(m_AutoEnterSG);
                    m_AutoEnterSG = null;
                }
                SwitchNextStatus();
            }
        }

        protected virtual void AutoPlayChangeEvent(DownBarInputUIArgs _args)
        {
            // Only stored here; this class reads it back only when a failed send resets it to 0.
            M3G_GameData.Instance.AutoPlayTime = _args.AutoPlayTime;
        }

        protected virtual void BagButtonEvent()
        {

        }

        protected virtual void InfoButtonEvent()
        {
            m_InfoCtrl.Show();
        }

        protected virtual void InfoCloseBtnEvent()
        {
            m_InfoCtrl.Hide();
        }
        #endregion
        #region 押注相關
        protected virtual void BetInitialEvent(DownBarInputUIArgs _args)
        {
            // Each bet button just records the values the UI reports; nothing is sent back to the
            // UI.
            RecordBet(_args.TotalBet, _args.LineBet);
        }

        protected virtual void AddBetButtonEvent(DownBarInputUIArgs _args)
        {
            RecordBet(_args.TotalBet, _args.LineBet);
        }

        protected virtual void DecBetButtonEvent(DownBarInputUIArgs _args)
        {
            RecordBet(_args.TotalBet, _args.LineBet);
        }

        protected virtual void MaxBetButtonEvent(DownBarInputUIArgs _args)
        {
            RecordBet(_args.TotalBet, _args.LineBet);
        }
        #endregion
        #endregion


        protected virtual void StopButtonEvent()
        {
        }

        protected virtual void FastButtonEvent()
        {

        }

        //=========================================================================
        #region 輔助

        //============================BGM================================
        protected virtual void PlayMainGameBGM(float _volume = 1)
        {
            // The first call starts the loop at _volume; later calls tween from the current volume
            // over m_fTweenBGMTime (0.5 s). Example: idling in Standby drops 1 to 0.1, an
            // elimination sets 0.2, a successful send restores 1.
            if (m_MG_BGM == null)
            {
                m_MG_BGM = SlotAudioManager.Instance.PlayLoop("mg_music");
                m_MG_BGM.volume = _volume;
            }
            else
            {
                SlotAudioManager.Instance.VolumeMoveTowards(m_MG_BGM, m_MG_BGM.volume, _volume, m_fTweenBGMTime);
            }
        }

        protected virtual IEnumerator AutoLowVolumeBGM()
        {
            yield return new WaitForSeconds(m_fAutoLowBgmTime);
            PlayMainGameBGM(m_fWaitingVolume);
        }

        protected virtual void StopMainGameBGM()
        {
            if(m_MG_BGM != null)
            {
                SlotAudioManager.Instance.Stop(m_MG_BGM);
                // Cleared so the next PlayMainGameBGM starts a fresh loop.
                m_MG_BGM = null;
            }
        }
        
        //============================BGM================================

        //============================Bet================================
        protected virtual void RecordBet(double _total, double _line)
        {
            // Stores the values only, because they come from the UI.
            M3G_GameData.Instance.TotalBet = _total;
            M3G_GameData.Instance.LineBet = _line;
        }

        protected virtual void ChangeBet(double _total, double _line)
        {
            M3G_GameData.Instance.TotalBet = _total;
            M3G_GameData.Instance.LineBet = _line;

            // Unlike RecordBet, this also pushes the new bet to the down bar.
            DownBarOuputUIArgs outputArgs = new DownBarOuputUIArgs();
            outputArgs.OutputType = OutputType.DownBar_ChangeBet;
            outputArgs.TotalBet = _total;
            outputArgs.LineBet = _line;
            m_IOCtrl.UIOutput(outputArgs);
        }
        //============================Bet================================

        //============================Other================================

        #region 自由指令
        protected virtual void NoInput()   //連動下拉列和押注按鈕不能操作
        {
            // Used at start-up and just before a special game is auto-entered.
            DownBarOuputUIArgs args = new DownBarOuputUIArgs();
            args.OutputType = OutputType.DownBar_BlackAllBtn;

            m_IOCtrl.UIOutput(args);
        }

        protected virtual double ReturnCurrentTotalBet()
        {
            // Answers the platform's total-bet query, registered in Init.
            return M3G_GameData.Instance.TotalBet;
        }
        #endregion

        #endregion
        //=========================================================================

        #region 參數
        protected float m_fAfterPlatformAwardDelayTime = 0.5f;
        /// <summary>
        /// Seconds for each music volume tween.
        /// </summary>
        protected float m_fTweenBGMTime = 0.5f;
        /// <summary>
        /// Seconds of idling in Standby before the music dims.
        /// </summary>
        protected float m_fAutoLowBgmTime = 5f;
        /// <summary>
        /// Music volume during eliminations and long platform award shows.
        /// </summary>
        protected float m_fLowVolume = 0.2f;

        /// <summary>
        /// Music volume after idling in Standby.
        /// </summary>
        protected float m_fWaitingVolume = 0.1f;
        #endregion
    }
}
