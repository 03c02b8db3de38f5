using System;

namespace ALLAVEX
{
    /// <summary>
    /// The grid main game host (module 2 and 3 machines): as MainGameHost, and it announces each
    /// spin it starts and receives, the start board, and the reels' stop (a fever game may take
    /// the round over there). It runs the machine's fever game: entered with a resumed round's
    /// state or on the enter-fever reply, and, once that game has started and ended, the round
    /// ends and the machine's start game is asked again.
    /// </summary>
    public class MainGameHostPlus_Grid : MainGameHost
    {
        /// <summary>The round's stages, as MainGameHost counts them.</summary>
        public enum State
        {
            ReadyToSpin,
            WaitSpinResult,
            ShowResult,
            FeverGamePlaying,
        }

        public enum PlayMode
        {
            NormalPlayMode,
            FreeGamePlayMode,
            FeverGamePlayMode,
        }

        public event Action Event_SpinRequest;
        /// <summary>The machine's spin, bet and start buttons.</summary>
        public InputController InputController;
        [UnityEngine.SerializeField] private FeverGameBasePlus m_FeverGame;

        /// <summary>Raised with the start game reply's arguments once it is taken in.</summary>
        public event Action<EventArgs> Event_StartGameFinished;
        /// <summary>Raised with the start board (view_reels).</summary>
        public event Action<int[]> Event_InitSymbolId;
        /// <summary>Raised on a spin reply; true when a fever game follows.</summary>
        public event Func<bool> Event_SpinReceived;
        /// <summary>Raised with the result when the reels stand; true when a fever game takes the round over.</summary>
        public event Func<int[], bool> Event_SpinEnd;

        private bool m_bFeverStarted;
        private bool m_bFeverEnded;

        public EffectManager EffectController { get { return m_EffectManager; } }
        public bool IsStopOnTime { get { return m_IsStopOnTime; } }
        public bool IsFreeGameRecover { get; private set; }
        public PlayMode NowPlayMode { get { return IsFever ? PlayMode.FeverGamePlayMode : IsScatter ? PlayMode.FreeGamePlayMode : PlayMode.NormalPlayMode; } }

        protected override void Awake()
        {
            base.Awake();
            NetworkConnt.Instance.ReceiveFeverGameDataEvent += OnReceiveFeverGameData;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            NetworkConnt.Instance.ReceiveFeverGameDataEvent -= OnReceiveFeverGameData;
        }

        public void changeProccessState(State NewState) { m_State = (RoundState)NewState; }
        public void FreeGameBarShow(bool bVisible, int iTimes, int iTotalTimes) { showFreeGameBar(bVisible, iTimes, iTotalTimes); }

        protected override void OnReceiveStartGameData(object sender, EventArgs e)
        {
            base.OnReceiveStartGameData(sender, e);
            IsFreeGameRecover = IsScatter;
            Event_InitSymbolId?.Invoke(((NetworkConnt.ReceiveStartGameArgs)e).m_iViewReels);
            Event_StartGameFinished?.Invoke(e);
            if (IsFever && m_FeverGame != null)
            {
                m_FeverGame.EnterFeverGame(m_GameState.m_DataDic);
            }
            else if (m_bFeverEnded)
            {
                // The fever's round ends once the start game reply has set the reels, so no spin turns them before it.
                m_bFeverEnded = false;
                EndRound();
            }
        }

        protected override void OnReceiveSpinData(object sender, EventArgs e)
        {
            base.OnReceiveSpinData(sender, e);
            Event_SpinReceived?.Invoke();
        }

        protected override void OnReelsStopped(int[] Result)
        {
            if (Event_SpinEnd != null && Event_SpinEnd(Result))
            {
                return;
            }
            base.OnReelsStopped(Result);
        }

        public override void spinWheelRequest()
        {
            if (IsReadyToSpin())
            {
                IsFreeGameRecover = false;
                Event_SpinRequest?.Invoke();
            }
            base.spinWheelRequest();
        }

        private void OnReceiveFeverGameData(object sender, EventArgs e)
        {
            if (m_FeverGame != null)
            {
                m_FeverGame.EnterFeverGame(null);
            }
        }

        private void Update()
        {
            if (!IsFeverProccess() || m_FeverGame == null)
            {
                return;
            }
            if (m_FeverGame.IsStarted)
            {
                m_bFeverStarted = true;
            }
            else if (m_bFeverStarted && m_FeverGame.IsEnding)
            {
                m_bFeverStarted = false;
                IsFever = false;
                m_bFeverEnded = true;
                GDKLinker.Instance.SendStartGame();
            }
        }
    }
}
