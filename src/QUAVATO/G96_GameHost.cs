/*
 * Runs a bingo round as a queue-driven state machine: each GameStatus handler starts an action,
 * and a later event (button press, server result or animation end) calls SwitchNextStatus or
 * StatusJumpTo to move on. A round goes from standby through the ball-fall request and animation,
 * an optional extra-ball purchase loop, collection, platform award, special games and platform
 * time, then the queue refills back to Standby. Server results arrive through GameProcessCallBack
 * and are pushed into the card, ball and award controllers before the state advances, and
 * StartGameCallBack can resume a half-finished round. Flags such as m_bCollect, m_bNeedReset and
 * the selected ball index carry decisions between these callbacks, while two looping music tracks
 * are swapped and faded as the state changes.
 */
using DG.Tweening;
using QUAVATO.GenericGameDataSet;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// The base class drives this host through the overridden Init, StartGameCallBack,
    /// GameProcessCallBack and InputEvent; everything else is reached from those or from controller
    /// events wired up in Init.
    /// </summary>
    public class G96_GameHost : GenericGameHostBase
    {
        [SerializeField] private G96_AwardCtrl m_AwardCtrl = default;
        [SerializeField] private G96_SpecialGameCtrl m_SGCtrl = default;
        [SerializeField] private GG_InfoController m_InfoCtrl = default;

        [Header("Costom System")]
        [SerializeField] private G96_CardSystem m_CardSystem = default;
        [SerializeField] private G96_BallsSystem m_BallsSystme = default;
        [SerializeField] private G96_GameTransitionCtrl m_TransitionCtrl = default;
        [SerializeField] private G96_ExtraBuyTipBoardCtrl m_ExtraBuyTipBoardCtrl = default;
        [SerializeField] private G96_OddsTableSystem m_OddsTableSystem = default;

        /// <summary>
        /// Music timings and volume levels: fades last m_fTweenBGMTime seconds, standby music drops
        /// to m_fLowVolume after m_fAutoLowBgmTime seconds, and award display plays at
        /// m_fAwardBGMVolume.
        /// </summary>
        private float m_fAfterPlatformAwardDelayTime = 0.5f;
        private float m_fTweenBGMTime = 0.5f;
        private float m_fAutoLowBgmTime = 5f;
        private float m_fLowVolume = 0.2f;
        private float m_fAwardBGMVolume = 0.8f;

        /// <summary>
        /// Cast of the base jackpot system taken in Init, so Init must run before any jackpot or
        /// bet call goes through it.
        /// </summary>
        private G96_JackpotSystem m_g96JpSystem = default;
        /// <summary>
        /// The numeric order of these values is the round order: the status queue is filled by
        /// counting upward from a value to StatusAmount, so inserting or reordering entries changes
        /// which step follows which. Wait and StartGame are below Standby and are only set
        /// directly, never queued.
        /// </summary>
        private enum GameStatus
        {
            Wait = 0,
            StartGame,
            Standby,
            SendPlayWaitResult,
            FallBall,
            ExtraBuyIdle,
            SendExtraBuyWaitResult,
            ExtraBallShowAward,
            SendCollectWaitResult,
            CollectWin,
            PlatformAward,
            SpecialGame,
            PlatformTime,
            StatusAmount
        }
        /// <summary>
        /// Handlers compare this value to drop events that arrive in the wrong phase, such as a
        /// Play press outside Standby.
        /// </summary>
        private GameStatus m_CurrentStatus = GameStatus.Wait;
        /// <summary>
        /// Pending statuses of the current round; SwitchNextStatus dequeues from it and refills it
        /// from Standby when it runs empty.
        /// </summary>
        private Queue<GameStatus> m_StatusQueue = default;
        private Coroutine m_AutoLowVolume = default;
        /// <summary>
        /// Special game data saved by a recovery start, consumed once by SpecialGameStatus and then
        /// cleared.
        /// </summary>
        private G96_StartGameArgs.SGRecovery m_SGRecovery = default;

        /// <summary>
        /// At most one of these two loops is kept at a time: starting one track stops and forgets
        /// the other.
        /// </summary>
        private AudioSource m_MG_BGM = default;
        private AudioSource m_ExtraBuy_BGM = default;

        /// <summary>
        /// Part of the current win already committed as gaming; the extra-buy affordability check
        /// subtracts it from the total win.
        /// </summary>
        private double m_dCurrentGaming = default;
        /// <summary>
        /// Cost of the next extra ball as last reported by the server; starts at -1 until a fall,
        /// recovery or extra-buy result sets it.
        /// </summary>
        private double m_dExtraBuyBet = -1;
        /// <summary>
        /// Index of the extra ball the player tapped, or -1 when none was chosen, in which case
        /// SendExtraBuyStatus asks the ball system for one.
        /// </summary>
        private int m_iSelectedExtraBallIndex = -1;
        /// <summary>
        /// Set only when the balls finish falling without a collect, and cleared once the extra-buy
        /// phase has been entered, so the ball system can treat that first entry differently.
        /// </summary>
        private bool m_bFirstEnterExtraBuy = default;
        /// <summary>
        /// Marks that board state from a result or recovery is still on screen; ResetAllSystem
        /// clears the systems only while this is true, so a reset happens at most once per round.
        /// </summary>
        private bool m_bNeedReset = default;
        /// <summary>
        /// Set when a result says the round ends in a collect; the next animation-end handler reads
        /// it to jump to CollectWin and then clears it.
        /// </summary>
        private bool m_bCollect = default;

        /// <summary>
        /// Mirrors every subscription made in Init, plus the platform-time handler that
        /// PlatformTimeStatus adds; removing a handler that is not attached leaves a delegate
        /// unchanged.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            G96_GameData.DestroyInstance();
            m_BallsSystme.Event_FallBallEnd -= BallAllFallen;
            GenericGDK.Instance.Event_GetCurrentTotalBet -= ReturnTotalBet;
            GenericGDK.Instance.Event_PlatformBackToGame -= PlatformTimeEndEvent;
            m_CardSystem.Event_WhenCardOnOff -= WhenSwitchCardActive;
            m_CardSystem.Event_RandomNumber -= WhenRandomNumber;
            m_BallsSystme.Event_OnClickExtraBall -= OnExtraBallClicked;
            m_AwardCtrl.Event_ExtraBuyAwardEnd -= ExtraBallAwardEnd;
            m_AwardCtrl.Event_PlatformAwardEnd -= PlatformAwardEnd;
            m_AwardCtrl.Event_AwardAdjustBGM -= WhenAwardAdjustVolume;
            m_SGCtrl.Event_SendCmd -= SG_SendCmdEvent;
            m_SGCtrl.Event_SpecialGameEnd -= SpecialGameEnd;
            m_TransitionCtrl.Event_ActiveMGObj -= MainGameAcitve;
            m_ExtraBuyTipBoardCtrl.Event_ExtraBuyMessage -= CheckIsExtraBuyByWin;
            m_g96JpSystem.Event_InitEnd -= JackpotInitEnd;
        }

        /// <summary>
        /// Wires all controller events to this host and primes the status queue with Standby
        /// through PlatformTime, so the first SwitchNextStatus after start yields Standby.
        /// </summary>
        protected override void Init()
        {
            base.Init();

            if (m_InfoCtrl != null)
            {
                m_InfoCtrl.Init();
            }

            // Game data must exist before the card and ball systems are initialised and before any
            // bet or line handler reads it.
            G96_GameData.NewInstance();
            m_StatusQueue = new Queue<GameStatus>();
            for (int i = (int)GameStatus.Standby; i < (int)GameStatus.StatusAmount; i++)
            {
                m_StatusQueue.Enqueue((GameStatus)i);
            }

            // Subscriptions happen before the controllers' own Init calls below, so events raised
            // during their initialisation already reach these handlers.
            m_g96JpSystem = m_InGameJpSystem as G96_JackpotSystem;

            m_CardSystem.Event_WhenCardOnOff += WhenSwitchCardActive;
            m_CardSystem.Event_RandomNumber += WhenRandomNumber;
            m_BallsSystme.Event_FallBallEnd += BallAllFallen;
            m_BallsSystme.Event_OnClickExtraBall += OnExtraBallClicked;
            GenericGDK.Instance.Event_GetCurrentTotalBet += ReturnTotalBet;
            m_AwardCtrl.Event_ExtraBuyAwardEnd += ExtraBallAwardEnd;
            m_AwardCtrl.Event_PlatformAwardEnd += PlatformAwardEnd;
            m_AwardCtrl.Event_AwardAdjustBGM += WhenAwardAdjustVolume;
            m_SGCtrl.Event_SendCmd += SG_SendCmdEvent;
            m_SGCtrl.Event_SpecialGameEnd += SpecialGameEnd ;
            m_TransitionCtrl.Event_ActiveMGObj += MainGameAcitve;
            m_ExtraBuyTipBoardCtrl.Event_ExtraBuyMessage += CheckIsExtraBuyByWin;
            m_g96JpSystem.Event_InitEnd += JackpotInitEnd;

            m_AwardCtrl.Init();
            m_CardSystem.Init();
            m_BallsSystme.Init();
        }

        /// <summary>
        /// Blanks all down-bar buttons first so nothing can be pressed while the start data is
        /// applied, then either resumes a recovered round or begins a normal one.
        /// </summary>
        protected override void StartGameCallBack(StartGameArgs _args)
        {
            G96_OutputArgs temOutputArgs = new G96_OutputArgs();
            temOutputArgs.OutputType = OutputType.DownBar_BlackAllBtn;
            m_IOCtrl.UIOutput(temOutputArgs);

            G96_StartGameArgs temStartGameArgs = _args as G96_StartGameArgs;
            // Jackpot bet limits are set before the base start handling runs.
            m_g96JpSystem.SetJackpotInfo(temStartGameArgs.JPMaxBet, temStartGameArgs.JPMinBet);
            base.StartGameCallBack(_args);
            // StartGame sits outside the queue, so no handler that checks for a queued status
            // reacts until the switch below moves on.
            m_CurrentStatus = GameStatus.StartGame;
            m_CardSystem.AfterStartGame();
            m_InfoCtrl.SetOddsDic(temStartGameArgs.OddsDic);

            m_OddsTableSystem.SetAllOddsText(temStartGameArgs.OddsDic);

            // ExtraBuy recovery rebuilds the board and jumps back into extra-ball selection;
            // SpecialGame recovery rebuilds the board when main game data exists and stores the
            // special game data for SpecialGameStatus; None just dequeues Standby from the queue
            // Init filled.
            switch (temStartGameArgs.RecoveryType)
            {
                case G96_RecoveryType.ExtraBuy:
                    ExtraBuyRecoveryProcess(temStartGameArgs.MGData);
                    StatusJumpTo(GameStatus.ExtraBuyIdle);
                    break;
                case G96_RecoveryType.SpecialGame:
                    if (temStartGameArgs.MGData != null)
                    {
                        ExtraBuyRecoveryProcess(temStartGameArgs.MGData);
                    }

                    // The award controller only gets the card special-game status when both the
                    // main game data and its CardSGStatus exist and the special game id is zero or
                    // more.
                    if (temStartGameArgs.MGData != null && temStartGameArgs.MGData.CardSGStatus != null && temStartGameArgs.SGData.SpecialGameId >= 0)
                    {
                        m_AwardCtrl.SetSGInfo(temStartGameArgs.MGData.CardSGStatus, temStartGameArgs.SGData.SpecialGameId);
                    }

                    m_SGRecovery = temStartGameArgs.SGData;
                    StatusJumpTo(GameStatus.SpecialGame);
                    break;
                case G96_RecoveryType.None:
                    SwitchNextStatus();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Restores balls, card numbers and awards from saved data, keeps the cards locked and
        /// restores the next extra cost; the gaming figure is shown only when it is above zero.
        /// </summary>
        private void ExtraBuyRecoveryProcess(G96_StartGameArgs.MGRecovery _data)
        {
            m_BallsSystme.Recovery(_data.FallBallAry, _data.ExtraBallResultAry, _data.CollectNumber);
            m_CardSystem.AssignCardNumber(_data.CardNumberAry);
            m_AwardCtrl.Recovery(_data.FallBallAry, _data.ExtraBallResultAry, _data.AwardInfoList);
            m_CardSystem.ActiveAllCardBtn(false);
            m_dExtraBuyBet = _data.NextExtraCost;

            if (_data.Gaming > 0)
            {
                m_dCurrentGaming = _data.Gaming;
                G96_OutputArgs temOutputArgs = new G96_OutputArgs();
                temOutputArgs.OutputType = OutputType.BingoDownBar_SetGaming;
                temOutputArgs.IsShowGaming = true;
                temOutputArgs.Gaming = _data.Gaming;
                m_IOCtrl.UIOutput(temOutputArgs);
            }

            // The restored board stays until the next round, card change or random-number event
            // triggers ResetAllSystem.
            m_bNeedReset = true;
        }

        /// <summary>
        /// Routes a server result by command type; special game results go straight to the special
        /// game controller. Any result marks the board as needing a reset before the next round.
        /// </summary>
        protected override void GameProcessCallBack(GameProcessArgs _args)
        {
            G96_GameProcessArgs temGameProcessArgs = _args as G96_GameProcessArgs;

            switch (temGameProcessArgs.CmdType)
            {
                case CmdType.BINGO_MG_FALL_BALL:
                    FallBallCallBack(temGameProcessArgs.FallBallResultData);
                    break;
                case CmdType.BINGO_MG_EXTRA_BUY:
                    ExtraBuyCallBack(temGameProcessArgs.ExtraBuyResultData);
                    break;
                case CmdType.BINGO_SG:
                    m_SGCtrl.CmdCallBack(temGameProcessArgs.BonusGameResultData);
                    break;
                default:
                    break;
            }

            m_bNeedReset = true;
        }

        /// <summary>
        /// Applies a ball-fall result and advances from SendPlayWaitResult to FallBall; if the
        /// status has already moved on, the data is still applied but no step is taken.
        /// </summary>
        private void FallBallCallBack(G96_GameProcessArgs.FallBallResult _result)
        {
            if (_result.AssignCardNumber != null)
            {
                m_CardSystem.AssignCardNumber(_result.AssignCardNumber);
            }

            m_AwardCtrl.SetFallBallAwardList(_result.AwardInfoList);
            m_BallsSystme.SetFallBall(_result.FallBallAry);
            m_dExtraBuyBet = _result.ExtraCost;

            if (_result.IsCollect)
            {
                m_bCollect = true;
                // The total bet in the award data is overwritten with Line times LineBet from the
                // game data, e.g. 4 lines at 2.5 gives 10.
                _result.TotalAwardData.ThisTotalBet = G96_GameData.Instance.Line * G96_GameData.Instance.LineBet;
                m_AwardCtrl.SetAwardData(_result.TotalAwardData);
                m_AwardCtrl.SetSGInfo(_result.CardSgStatus, _result.SpecialGameId);
                // Passes -1 here, while an extra-buy collect passes the server's collect number.
                m_BallsSystme.SetCollectShowBall(-1);
            }

            if (m_CurrentStatus == GameStatus.SendPlayWaitResult)
            {
                SwitchNextStatus();
            }
        }

        /// <summary>
        /// Handles both purchase and collect replies to the extra-buy command. A reply with an
        /// extra number above zero shows that ball and advances from SendExtraBuyWaitResult to
        /// ExtraBallShowAward; a reply with no extra number while a collect is pending advances
        /// from SendCollectWaitResult to CollectWin.
        /// </summary>
        private void ExtraBuyCallBack(G96_GameProcessArgs.ExtraBuyResult _result)
        {
            // Setting m_bCollect first lets a collect reply with no extra ball fall into the else
            // branch below in the same call.
            if (_result.IsCollect)
            {
                m_bCollect = true;
                _result.TotalAwardData.ThisTotalBet = G96_GameData.Instance.Line * G96_GameData.Instance.LineBet;
                m_AwardCtrl.SetAwardData(_result.TotalAwardData);
                m_AwardCtrl.SetSGInfo(_result.CardSgStatus, _result.SpecialGameId);
                m_BallsSystme.SetCollectShowBall(_result.CollectNumber);
            }

            if (_result.ExtraNumber > 0)
            {
                m_BallsSystme.SetExtraBall(_result.ExtraNumber);
                m_dExtraBuyBet = _result.NextExtraCost;
                m_AwardCtrl.SetExtraBuyAward(_result.AwardInfoList);

                if (_result.Gaming > 0)
                {
                    m_dCurrentGaming = _result.Gaming;
                    G96_OutputArgs temOutputArgs = new G96_OutputArgs();
                    temOutputArgs.OutputType = OutputType.BingoDownBar_SetGaming;
                    temOutputArgs.IsShowGaming = true;
                    temOutputArgs.Gaming = _result.Gaming;
                    m_IOCtrl.UIOutput(temOutputArgs);
                }

                // If a collect was also flagged, m_bCollect stays true here and ExtraBallAwardEnd
                // jumps to CollectWin after the ball's award is shown.
                if (m_CurrentStatus == GameStatus.SendExtraBuyWaitResult)
                {
                    SwitchNextStatus();
                }
            }
            else if (m_bCollect)
            {
                // The flag is cleared even when the status is not SendCollectWaitResult, so a late
                // reply does not leak into the next round.
                m_bCollect = false;
                if (m_CurrentStatus == GameStatus.SendCollectWaitResult)
                {
                    SwitchNextStatus();
                }
            }
        }

        protected virtual void SG_OutputEvent(OutputUIArgs _args)
        {
            m_IOCtrl.UIOutput(_args);
        }

        /// <summary>
        /// Forwards a special game command to the protocol processor and returns whether it was
        /// sent.
        /// </summary>
        protected virtual bool SG_SendCmdEvent(G96_SendCmdArgs _args)
        {

            return m_ProtocolProcessor.SendGameProcess(_args);
        }

        /// <summary>
        /// Fires after each bonus game; if the award controller has another special game to run, it
        /// is started after the announce delay and the status stays SpecialGame, otherwise the
        /// round moves on to PlatformTime.
        /// </summary>
        private void SpecialGameEnd()
        {
            
            if (m_CurrentStatus == GameStatus.SpecialGame)
            {
                if (m_AwardCtrl.CheckNextSG())
                {
                    DOVirtual.DelayedCall(m_AwardCtrl.AnnounceSGTime, () => m_SGCtrl.StartBonus());
                }
                else
                {
                    SwitchNextStatus();
                }
            }
        }

        /// <summary>
        /// End of the fall animation: a pending collect skips the extra-buy steps and jumps
        /// straight to CollectWin, otherwise the next queued status is ExtraBuyIdle and it is
        /// marked as the first entry.
        /// </summary>
        private void BallAllFallen()
        {
            if (m_CurrentStatus == GameStatus.FallBall)
            {
                if (m_bCollect)
                {
                    m_bCollect = false;
                    StatusJumpTo(GameStatus.CollectWin);
                }
                else
                {
                    m_bFirstEnterExtraBuy = true;
                    SwitchNextStatus();
                }
            }
        }

        /// <summary>
        /// A tap on an extra ball only counts in ExtraBuyIdle; it records the ball, dims the buy
        /// and collect buttons and moves to SendExtraBuyWaitResult.
        /// </summary>
        private void OnExtraBallClicked(int _index)
        {
            if (m_CurrentStatus == GameStatus.ExtraBuyIdle)
            {
                m_iSelectedExtraBallIndex = _index;
                G96_OutputArgs temOutputArgs = new G96_OutputArgs();
                temOutputArgs.OutputType = OutputType.BingoDownBar_BlackBuyCollect;
                m_IOCtrl.UIOutput(temOutputArgs);
                SwitchNextStatus();
            }
        }

        /// <summary>
        /// After an extra ball's award is shown, either go to CollectWin when a collect was
        /// flagged, or restart extra-ball selection by rebuilding the queue from ExtraBuyIdle.
        /// </summary>
        private void ExtraBallAwardEnd()
        {
            if (m_CurrentStatus == GameStatus.ExtraBallShowAward)
            {
                if (m_bCollect)
                {
                    m_bCollect = false;
                    m_BallsSystme.SetShowEBEndBGTrigger();
                    StatusJumpTo(GameStatus.CollectWin);
                }
                else
                {
                    StatusJumpTo(GameStatus.ExtraBuyIdle);
                }
            }
        }

        /// <summary>
        /// The platform award display decides when it has ended; this only advances if the status
        /// is still PlatformAward.
        /// </summary>
        private void PlatformAwardEnd()
        {
            if (m_CurrentStatus == GameStatus.PlatformAward)
            {
                SwitchNextStatus();
            }
        }

        /// <summary>
        /// Only a OneCycleFinish return counts; the handler then removes itself so it runs once per
        /// PlatformTimeStatus subscription, restores full music and dequeues the next status.
        /// PlatformTime is the last queued value, so the queue refills and yields Standby.
        /// </summary>
        private void PlatformTimeEndEvent(GenericGDK.PlatformTimeType _type)
        {
            if (_type != GenericGDK.PlatformTimeType.OneCycleFinish) { return; }
            GenericGDK.Instance.Event_PlatformBackToGame -= PlatformTimeEndEvent;
            AdjustVolume(1f);
            SwitchNextStatus();
        }

        /// <summary>
        /// Called by the transition controller to show or hide the main game; showing it again also
        /// restores the ball system after a bonus game.
        /// </summary>
        private void MainGameAcitve(bool _active)
        {
            G96_InputCtrl temInputCtrl = m_IOCtrl as G96_InputCtrl;
            temInputCtrl.ActiveDownbar(_active);

            if (_active)
            {
                m_BallsSystme.BonusGameEndRecovry();
            }
        }

        /// <summary>
        /// Shows or hides the jackpot row of the odds table once the jackpot system reports its
        /// initial bet state.
        /// </summary>
        private void JackpotInitEnd(bool _canGetJp)
        {
            m_OddsTableSystem.JackpotOddsActive(_canGetJp);
        }

        /// <summary>
        /// Replaces the rest of the round with the given status and everything after it in enum
        /// order, then enters that status at once. For example, jumping to CollectWin leaves
        /// PlatformAward, SpecialGame and PlatformTime queued behind it.
        /// </summary>
        private void StatusJumpTo(GameStatus _status)
        {
            m_StatusQueue.Clear();
            for (int i = (int)_status; i < (int)GameStatus.StatusAmount; i++)
            {
                m_StatusQueue.Enqueue((GameStatus)i);
            }

            SwitchNextStatus();
        }

        /// <summary>
        /// Dequeues and runs the next status handler; when the queue is empty it first refills
        /// Standby through PlatformTime, which is what loops one round into the next.
        /// </summary>
        protected virtual void SwitchNextStatus()
        {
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
                    StandbyStauts();
                    break;
                case GameStatus.SendPlayWaitResult:
                    SendPlayWaitResultStatus();
                    break;
                case GameStatus.FallBall:
                    FallBallStatus();
                    break;
                case GameStatus.ExtraBuyIdle:
                    ExtraBuyIdleStatus();
                    break;
                case GameStatus.SendExtraBuyWaitResult:
                    SendExtraBuyStatus();
                    break;
                case GameStatus.ExtraBallShowAward:
                    ShowExtraBallAwardStatus();
                    break;
                case GameStatus.SendCollectWaitResult:
                    SendCollectWaitResult();
                    break;
                case GameStatus.CollectWin:
                    CollectWinStatus();
                    break;
                case GameStatus.PlatformAward:
                    PlatformAwardStatus();
                    break;
                case GameStatus.SpecialGame:
                    SpecialGameStatus();
                    break;
                case GameStatus.PlatformTime:
                    PlatformTimeStatus(); break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Unlocks the cards and readies the Play button. If main music is already playing, a
        /// coroutine lowers it after m_fAutoLowBgmTime; otherwise the main track starts directly at
        /// the low volume.
        /// </summary>
        private void StandbyStauts()
        {
            m_CardSystem.ActiveAllCardBtn(true);
            G96_OutputArgs temOutputArgs = new G96_OutputArgs();

            temOutputArgs.OutputType = OutputType.DownBar_ReadyToPlay;
            m_IOCtrl.UIOutput(temOutputArgs);

            if (m_MG_BGM != null)
            {
                m_AutoLowVolume = StartCoroutine(AutoLowVolumeBGM());
            }
            else
            {
                PlayMainGameBGM(m_fLowVolume);
            }
        }

        /// <summary>
        /// Locks the cards, clears the previous round and sends the fall-ball request with the card
        /// numbers and a total bet of LineBet times Line. The status stays SendPlayWaitResult until
        /// FallBallCallBack advances it.
        /// </summary>
        private void SendPlayWaitResultStatus()
        {
            m_CardSystem.ActiveAllCardBtn(false);
            m_InGameJpSystem.OnSpinClick();
            ResetAllSystem();

            G96_SendCmdArgs temSendCmdArgs = new G96_SendCmdArgs();
            temSendCmdArgs.CmdType = CmdType.BINGO_MG_FALL_BALL;
            temSendCmdArgs.Line = G96_GameData.Instance.Line;
            temSendCmdArgs.LineBet = G96_GameData.Instance.LineBet;
            temSendCmdArgs.TotalBet = G96_GameData.Instance.LineBet * G96_GameData.Instance.Line;
            temSendCmdArgs.AllCardNumber = m_CardSystem.AllCardNumber;

            // If the request cannot be sent, auto play is cancelled to 0, the down bar is told,
            // and the round restarts from Standby.
            if (!m_ProtocolProcessor.SendGameProcess(temSendCmdArgs))
            {
                G96_GameData.Instance.AutoPlayTime = 0;
                G96_OutputArgs temOutputArgs = new G96_OutputArgs();
                temOutputArgs.OutputType = OutputType.DownBar_ChangeAutoPlay;
                temOutputArgs.AutoPlayTime = G96_GameData.Instance.AutoPlayTime;
                m_IOCtrl.UIOutput(temOutputArgs);

                StatusJumpTo(GameStatus.Standby);
                return;
            }

            // The pending auto-lower is stopped so it cannot dim the music after play has started,
            // then the main track fades to full volume.
            if(m_AutoLowVolume != null)
            {
                StopCoroutine(m_AutoLowVolume);
                m_AutoLowVolume = null;
            }

            PlayMainGameBGM();
        }

        /// <summary>
        /// The status advances when the ball system raises Event_FallBallEnd, handled by
        /// BallAllFallen.
        /// </summary>
        private void FallBallStatus()
        {
            m_BallsSystme.StartFallBall();
        }

        /// <summary>
        /// Enters the extra-ball phase: tells the platform a feature is active, switches to
        /// extra-buy music and hides jackpot odds. The ball system returns how long its closing
        /// animation takes, and only after that delay does the down bar switch to extra-buy mode
        /// and the balls become selectable.
        /// </summary>
        private void ExtraBuyIdleStatus()
        {
            if (GenericGDK.Instance.Event_InOrOutSpecialGame != null)
            {
                GenericGDK.Instance.Event_InOrOutSpecialGame(true);
            }

            PlayExtraBuyBGM(1f);
            m_AwardCtrl.StartExtraBuyOldMenShow();
            m_OddsTableSystem.JackpotOddsActive(false);

            float timer = m_BallsSystme.CloseHatStartExtraBuy(m_dExtraBuyBet, m_bFirstEnterExtraBuy);
            DOVirtual.DelayedCall(timer, () =>
            {
                G96_OutputArgs temOutputArgs = new G96_OutputArgs();
                temOutputArgs.OutputType = OutputType.BingoDownBar_ExtraBuyStatus;
                m_IOCtrl.UIOutput(temOutputArgs);
                m_BallsSystme.StartExtraBuy(m_bFirstEnterExtraBuy);
                m_bFirstEnterExtraBuy = false;
            });
        }

        /// <summary>
        /// Validates and sends an extra-ball purchase. With no ball chosen, the ball system picks
        /// one; all ball buttons are then turned off so no second pick can arrive while this
        /// request is pending.
        /// </summary>
        private void SendExtraBuyStatus()
        {
            if(m_iSelectedExtraBallIndex == -1)
            {
                m_iSelectedExtraBallIndex = m_BallsSystme.ReturnNoClickExtraBall();
            }

            m_BallsSystme.OffAllExtraBallBtn();

            bool isByWallet = false;

            if(GenericGDK.Instance.Event_CheckUserCoinBiggerBet != null)
            {
                isByWallet = GenericGDK.Instance.Event_CheckUserCoinBiggerBet(m_dExtraBuyBet);
            }
            // The tip board is shown when the wallet check reports false, or no handler is
            // attached, and the cost fits within the current win minus gaming. For example, win
            // 50, gaming 10 and cost 30 gives 30 <= 40, so the board asks how to pay; with cost 45
            // the coin purchase below is sent. The board answers through CheckIsExtraBuyByWin
            // while the status stays SendExtraBuyWaitResult.
            if(!isByWallet && m_dExtraBuyBet <= m_AwardCtrl.CurrentTotalWin - m_dCurrentGaming)
            {
                m_ExtraBuyTipBoardCtrl.gameObject.SetActive(true);
                return;
            }

            G96_SendCmdArgs temSendCmdArgs = new G96_SendCmdArgs();
            temSendCmdArgs.CmdType = CmdType.BINGO_MG_EXTRA_BUY;
            temSendCmdArgs.EBStatus = G96_SendCmdArgs.ExtraBuyStatus.buy_from_coin;
            temSendCmdArgs.TotalBet = m_dExtraBuyBet;
            temSendCmdArgs.ExtraIndex = m_iSelectedExtraBallIndex;

            // On a failed send the choice is dropped and selection restarts from ExtraBuyIdle.
            if(!m_ProtocolProcessor.SendGameProcess(temSendCmdArgs))
            {
                if(m_iSelectedExtraBallIndex >= 0)
                {
                    m_iSelectedExtraBallIndex = -1;
                }
                StatusJumpTo(GameStatus.ExtraBuyIdle);
                return;
            }

            m_BallsSystme.OnLawfulExtraBuy(m_iSelectedExtraBallIndex);

            if (m_AutoLowVolume != null)
            {
                StopCoroutine(m_AutoLowVolume);
                m_AutoLowVolume = null;
            }
        }

        /// <summary>
        /// Answer from the tip board. Agreeing sends the purchase paid from the win with a zero
        /// bet; declining drops the chosen ball and returns to extra-ball selection.
        /// </summary>
        private void CheckIsExtraBuyByWin(bool _isByWin)
        {
            if (_isByWin)
            {
                G96_SendCmdArgs temSendCmdArgs = new G96_SendCmdArgs();
                temSendCmdArgs.CmdType = CmdType.BINGO_MG_EXTRA_BUY;
                temSendCmdArgs.EBStatus = G96_SendCmdArgs.ExtraBuyStatus.buy_from_win;
                temSendCmdArgs.TotalBet = 0;
                temSendCmdArgs.ExtraIndex = m_iSelectedExtraBallIndex;

                if (!m_ProtocolProcessor.SendGameProcess(temSendCmdArgs))
                {
                    if (m_iSelectedExtraBallIndex >= 0)
                    {
                        m_iSelectedExtraBallIndex = -1;
                    }
                    StatusJumpTo(GameStatus.ExtraBuyIdle);
                    return;
                }

                m_BallsSystme.OnLawfulExtraBuy(m_iSelectedExtraBallIndex);

                if (m_AutoLowVolume != null)
                {
                    StopCoroutine(m_AutoLowVolume);
                    m_AutoLowVolume = null;
                }
            }
            else
            {
                if (m_iSelectedExtraBallIndex >= 0)
                {
                    m_iSelectedExtraBallIndex = -1;
                }
                StatusJumpTo(GameStatus.ExtraBuyIdle);
            }
        }

        /// <summary>
        /// Lowers music for the award, reveals the bought ball and clears the selection so the next
        /// purchase starts with none chosen. ExtraBallAwardEnd decides what follows.
        /// </summary>
        private void ShowExtraBallAwardStatus()
        {
            AdjustVolume(m_fAwardBGMVolume);
            m_BallsSystme.ShowExtraBallNumber(m_iSelectedExtraBallIndex);
            m_iSelectedExtraBallIndex = -1;
        }

        /// <summary>
        /// Sends the collect variant of the extra-buy command; ExtraBuyCallBack advances to
        /// CollectWin when the reply arrives, and a failed send returns to selection.
        /// </summary>
        private void SendCollectWaitResult()
        {
            m_BallsSystme.OffAllExtraBallBtn(true);

            G96_SendCmdArgs temSendCmdArgs = new G96_SendCmdArgs();
            temSendCmdArgs.CmdType = CmdType.BINGO_MG_EXTRA_BUY;
            temSendCmdArgs.TotalBet = 0;
            temSendCmdArgs.EBStatus = G96_SendCmdArgs.ExtraBuyStatus.collect;

            if (!m_ProtocolProcessor.SendGameProcess(temSendCmdArgs))
            {
                StatusJumpTo(GameStatus.ExtraBuyIdle);
            }
        }

        /// <summary>
        /// Ends the extra-ball phase and restores jackpot odds to the current bet state. The move
        /// to PlatformAward waits 1 second when the ball system's Collect returns true and 0.5
        /// seconds otherwise; the platform is told the feature has ended, pairing with the true
        /// sent from ExtraBuyIdleStatus.
        /// </summary>
        private void CollectWinStatus()
        {
            m_AwardCtrl.EndExtraBuyOldMenShow();
            m_BallsSystme.OffAllExtraBallBtn(true);
            m_OddsTableSystem.JackpotOddsActive(m_g96JpSystem.CanGetJackpot);

            if (m_BallsSystme.Collect())
            {
                DOVirtual.DelayedCall(1f, () => SwitchNextStatus());
            }
            else
            {
                DOVirtual.DelayedCall(0.5f, () => SwitchNextStatus());
            }

            if (GenericGDK.Instance.Event_InOrOutSpecialGame != null)
            {
                GenericGDK.Instance.Event_InOrOutSpecialGame(false);
            }
        }

        /// <summary>
        /// Starts the platform award display, which returns its length. Only when that length
        /// exceeds DelayShowSkipTime is the music lowered and a skip button shown after
        /// DelayShowSkipTime; PlatformAwardEnd advances the round.
        /// </summary>
        private void PlatformAwardStatus()
        {
            float delay = m_AwardCtrl.ShowPlatformAward(true);

            if(delay > m_AwardCtrl.DelayShowSkipTime)
            {
                PlayMainGameBGM(m_fLowVolume);
                DOVirtual.DelayedCall(m_AwardCtrl.DelayShowSkipTime, () =>
                {
                    G96_OutputArgs temOutputArgs = new G96_OutputArgs();
                    temOutputArgs.OutputType = OutputType.DownBar_ShowSkipBtn;
                    m_IOCtrl.UIOutput(temOutputArgs);
                });
            }
        }

        /// <summary>
        /// A recovery start is handled first and once: status 1 replays the announcement and then
        /// starts the bonus, and any other status mutes music and resumes the bonus from the saved
        /// data. Without recovery, a pending special game is announced with music muted and started
        /// after the announce delay, otherwise the round moves on.
        /// </summary>
        private void SpecialGameStatus()
        {
            if(m_SGRecovery != null)
            {
                if(m_SGRecovery.Status == 1)
                {
                    m_AwardCtrl.RecoverAnnounceSG();
                    DOVirtual.DelayedCall(m_AwardCtrl.AnnounceSGTime, ()=> m_SGCtrl.StartBonus());
                }
                else
                {
                    AdjustVolume(0f);
                    m_SGCtrl.StartBonus(m_SGRecovery);
                }
                m_SGRecovery = null;
                return;
            }

            if (m_AwardCtrl.CheckAndAnnounceSG())
            {
                AdjustVolume(0f);
                DOVirtual.DelayedCall(m_AwardCtrl.AnnounceSGTime, () => m_SGCtrl.StartBonus());
            }
            else
            {
                SwitchNextStatus();
            }
        }

        /// <summary>
        /// Lowers music and hands control to the platform; the round continues in
        /// PlatformTimeEndEvent. When no platform-time handler is attached, nothing is subscribed
        /// or requested here.
        /// </summary>
        private void PlatformTimeStatus()
        {
            AdjustVolume(m_fLowVolume);

            if (GenericGDK.Instance.Event_PlatformTime != null)
            {
                GenericGDK.Instance.Event_PlatformBackToGame += PlatformTimeEndEvent;
                GenericGDK.Instance.Event_PlatformTime(GenericGDK.PlatformTimeType.OneCycleFinish);
            }
        }

        /// <summary>
        /// All down-bar and info inputs arrive here and are dispatched by type; the handlers
        /// themselves check the current status.
        /// </summary>
        protected override void InputEvent(InputUIArgs _args)
        {
            DownBarInputUIArgs temArgs = _args as DownBarInputUIArgs;
            switch (temArgs.InputType)
            {
                case InputType.DownBar_PlayBtn:
                    PlayButtonEvent();
                    break;
                case InputType.BingoDownBar_ExtraBuyBtn:
                    ExtraBuyButtonEvent();
                    break;
                case InputType.BingoDownBar_CollectBtn:
                    CollectButtonEvent();
                    break;
                case InputType.DownBar_SkipBtn:
                    SkipButtonEvent();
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

        private void PlayButtonEvent()
        {
            if (m_CurrentStatus == GameStatus.Standby)
            {
                SwitchNextStatus();
            }
        }

        /// <summary>
        /// The Extra Buy button buys without a chosen ball, so the selection is cleared and
        /// SendExtraBuyStatus picks one.
        /// </summary>
        private void ExtraBuyButtonEvent()
        {
            if (m_CurrentStatus == GameStatus.ExtraBuyIdle)
            {
                m_iSelectedExtraBallIndex = -1;
                SwitchNextStatus();
            }
        }

        /// <summary>
        /// Collect jumps past the purchase and award steps to SendCollectWaitResult, keeping
        /// CollectWin and the later steps queued after it.
        /// </summary>
        private void CollectButtonEvent()
        {
            if(m_CurrentStatus == GameStatus.ExtraBuyIdle)
            {
                m_iSelectedExtraBallIndex = -1;
                StatusJumpTo(GameStatus.SendCollectWaitResult);
            }
        }

        /// <summary>
        /// Skip speeds up the award display during the fall or extra-ball award, or asks the
        /// platform to skip its award; in other statuses it does nothing.
        /// </summary>
        private void SkipButtonEvent()
        {
            if(m_CurrentStatus == GameStatus.FallBall || m_CurrentStatus == GameStatus.ExtraBallShowAward)
            {
                m_AwardCtrl.SkipAward();
            }
            else if (m_CurrentStatus == GameStatus.PlatformAward)
            {
                if (GenericGDK.Instance.Event_SkipPlatformAward != null)
                {
                    GenericGDK.Instance.Event_SkipPlatformAward();
                }
            }
        }

        private void AutoPlayChangeEvent(DownBarInputUIArgs _args)
        {
            G96_GameData.Instance.AutoPlayTime = _args.AutoPlayTime;
        }

        private void InfoButtonEvent()
        {
            m_InfoCtrl.Show();
        }

        private void InfoCloseBtnEvent()
        {
            m_InfoCtrl.Hide();
        }

        /// <summary>
        /// The initial bet only informs the jackpot system; the odds table is updated later through
        /// JackpotInitEnd.
        /// </summary>
        private void BetInitialEvent(DownBarInputUIArgs _args)
        {
            RecordBet(_args.LineBet);
            m_g96JpSystem.InitBet(_args.LineBet);
        }

        /// <summary>
        /// Bet changes store the new line bet and show the jackpot odds row only if the jackpot
        /// system reports the new bet can win it.
        /// </summary>
        private void AddBetButtonEvent(DownBarInputUIArgs _args)
        {
            RecordBet(_args.LineBet);
            bool canGetJackpot = m_g96JpSystem.ChangeBet(_args.LineBet);
            m_OddsTableSystem.JackpotOddsActive(canGetJackpot);
        }

        private void DecBetButtonEvent(DownBarInputUIArgs _args)
        {
            RecordBet(_args.LineBet);
            bool canGetJackpot = m_g96JpSystem.ChangeBet(_args.LineBet);
            m_OddsTableSystem.JackpotOddsActive(canGetJackpot);
        }

        private void MaxBetButtonEvent(DownBarInputUIArgs _args)
        {
            RecordBet(_args.LineBet);
            bool canGetJackpot = m_g96JpSystem.ChangeBet(_args.LineBet);
            m_OddsTableSystem.JackpotOddsActive(canGetJackpot);
        }

        /// <summary>
        /// Card numbers were randomised, so the previous round's board is cleared; the spin notice
        /// goes to the jackpot system only when _initFinish is true.
        /// </summary>
        private void WhenRandomNumber(bool _initFinish)
        {
            if (_initFinish)
            {
                m_InGameJpSystem.OnSpinClick();
            }

            ResetAllSystem();
        }

        /// <summary>
        /// Clears balls, cards and award data once after a result, zeroes gaming, hides the gaming
        /// display and sets the win display to 0. The same output args object is reused, so the
        /// second output also carries IsShowGaming false.
        /// </summary>
        private void ResetAllSystem()
        {
            if (m_bNeedReset)
            {
                m_BallsSystme.ResetSystem();
                m_CardSystem.ResetSystem();
                m_AwardCtrl.ResetAwardData();
                m_AwardCtrl.ResetBingoAwardData();
                m_bNeedReset = false;
                m_dCurrentGaming = 0;

                G96_OutputArgs temOutputArgs = new G96_OutputArgs();
                temOutputArgs.OutputType = OutputType.BingoDownBar_SetGaming;
                temOutputArgs.IsShowGaming = false;
                m_IOCtrl.UIOutput(temOutputArgs);

                temOutputArgs.OutputType = OutputType.DownBar_SetWinNumber;
                temOutputArgs.WinNumAnimeTarget = 0d;
                m_IOCtrl.UIOutput(temOutputArgs);
            }
        }

        /// <summary>
        /// Switches to the main track: the extra-buy loop is stopped, then the main loop is started
        /// at _volume or, if already playing, faded from its current volume to _volume.
        /// </summary>
        private void PlayMainGameBGM(float _volume = 1f)
        {
            if(m_ExtraBuy_BGM != null)
            {
                SlotAudioManager.Instance.Stop(m_ExtraBuy_BGM);
                m_ExtraBuy_BGM = null;
            }

            if(m_MG_BGM == null)
            {
                m_MG_BGM = SlotAudioManager.Instance.PlayLoop("mg_music");
                m_MG_BGM.volume = _volume;
            }
            else
            {
                SlotAudioManager.Instance.VolumeMoveTowards(m_MG_BGM, m_MG_BGM.volume, _volume, m_fTweenBGMTime);
            }
        }

        /// <summary>
        /// Mirror of PlayMainGameBGM for the extra-buy track, stopping the main loop first.
        /// </summary>
        private void PlayExtraBuyBGM(float _volume = 1f)
        {
            if (m_MG_BGM != null)
            {
                SlotAudioManager.Instance.Stop(m_MG_BGM);
                m_MG_BGM = null;
            }

            if (m_ExtraBuy_BGM == null)
            {
                m_ExtraBuy_BGM = SlotAudioManager.Instance.PlayLoop("extra_buy_music");
                m_ExtraBuy_BGM.volume = _volume;
            }
            else
            {
                SlotAudioManager.Instance.VolumeMoveTowards(m_ExtraBuy_BGM, m_ExtraBuy_BGM.volume, _volume, m_fTweenBGMTime);
            }
        }

        /// <summary>
        /// Fades whichever track is playing to _volume without starting or stopping anything.
        /// </summary>
        private void AdjustVolume(float _volume)
        {
            if(m_MG_BGM != null)
            {
                SlotAudioManager.Instance.VolumeMoveTowards(m_MG_BGM, m_MG_BGM.volume, _volume, m_fTweenBGMTime);
            }

            if (m_ExtraBuy_BGM != null)
            {
                SlotAudioManager.Instance.VolumeMoveTowards(m_ExtraBuy_BGM, m_ExtraBuy_BGM.volume, _volume, m_fTweenBGMTime);
            }
        }

        /// <summary>
        /// Waits m_fAutoLowBgmTime seconds in Standby, then fades main music to m_fLowVolume;
        /// SendPlayWaitResultStatus and SendExtraBuyStatus stop it when play starts.
        /// </summary>
        private IEnumerator AutoLowVolumeBGM()
        {
            yield return new WaitForSeconds(m_fAutoLowBgmTime);
            PlayMainGameBGM(m_fLowVolume);
        }

        /// <summary>
        /// Total bet is derived from the new line bet and the current line count, e.g. line bet 2
        /// with 3 lines stores 6.
        /// </summary>
        private void RecordBet(double _lineBet)
        {
            G96_GameData.Instance.TotalBet = _lineBet * G96_GameData.Instance.Line;
            G96_GameData.Instance.LineBet = _lineBet;
        }

        /// <summary>
        /// A card was switched on or off: the old board is cleared, the new line count is stored,
        /// the total bet recomputed (5 lines at 0.5 gives 2.5) and the down bar shows the new bet.
        /// </summary>
        private void WhenSwitchCardActive(int _line)
        {
            ResetAllSystem();
            G96_GameData.Instance.Line = _line;
            G96_GameData.Instance.TotalBet = _line * G96_GameData.Instance.LineBet;

            DownBarOuputUIArgs temOutputArgs = new DownBarOuputUIArgs();
            temOutputArgs.OutputType = OutputType.DownBar_ChangeBet;
            temOutputArgs.TotalBet = G96_GameData.Instance.TotalBet;
            temOutputArgs.LineBet = G96_GameData.Instance.LineBet;
            temOutputArgs.Line = _line;
            m_IOCtrl.UIOutput(temOutputArgs);
        }

        /// <summary>
        /// Award controller request: full music or the award level.
        /// </summary>
        private void WhenAwardAdjustVolume(bool _fullSound)
        {
            if (_fullSound)
            {
                AdjustVolume(1f);
            }
            else
            {
                AdjustVolume(m_fAwardBGMVolume);
            }
        }

        /// <summary>
        /// Dims every down-bar button.
        /// </summary>
        private void NoInput()
        {
            G96_OutputArgs temOutputArgs = new G96_OutputArgs();
            temOutputArgs.OutputType = OutputType.DownBar_BlackAllBtn;
            m_IOCtrl.UIOutput(temOutputArgs);
        }

        /// <summary>
        /// Answers the platform's request for the current total bet from game data.
        /// </summary>
        private double ReturnTotalBet()
        {
            return G96_GameData.Instance.TotalBet;
        }
    }
}
