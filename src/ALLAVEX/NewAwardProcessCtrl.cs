using System;
using UnityEngine;

namespace ALLAVEX
{
    /// <summary>
    /// The older framework's award process: it owns the spin/bet buttons while awards show,
    /// tells whether a win effect is playing, and announces special games and award steps.
    /// </summary>
    public class NewAwardProcessCtrl : MonoBehaviour
    {
        /// <summary>How long awards stay on screen before the game goes on (seconds).</summary>
        public class ConstWaitingTime
        {
            public float GetBigWinAbove { get { return 2.0f; } }
            public float GetSuperWinAbove { get { return 4.0f; } }
        }

        public static NewAwardProcessCtrl Instance = null;

        /// <summary>Raised with the server's data as a special game (free, fever, bonus) starts and ends.</summary>
        public static Action<JSON> s_EnterSpecialGame;
        public static Action<JSON> s_SpecialGameFinish;

        /// <summary>Raised after the award when a special display (e.g. the free game board) is due.</summary>
        public event Action OnSpecialDisplayAfterShowAwardEvent;
        /// <summary>Raised when the award after a free game has been shown.</summary>
        public event Action OnShowAwardAfterPlayFreeGameEvent;

        public InputController m_InputController;
        [SerializeField] private EffectManager m_EffectManager;

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public bool IsWinEffectPlaying()
        {
            return m_EffectManager != null && m_EffectManager.IsEffectPlaying();
        }

        public void SpecialDisplayAfterShowAward()
        {
            OnSpecialDisplayAfterShowAwardEvent?.Invoke();
        }

        public void ShowAwardAfterPlayFreeGame()
        {
            OnShowAwardAfterPlayFreeGameEvent?.Invoke();
        }
    }
}
