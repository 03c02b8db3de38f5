/*
 * Scene singleton giving other G82 classes access to shared controllers. MonoRef is set in Awake
 * by the first instance, and the serialized controllers are exposed through read-only properties.
 * G82_FreeGame, for example, reaches SceneChange and FeatureSymManager through it. It also holds
 * fixed symbol ids, golden-board timings and a reusable end-of-frame wait.
 */
using UnityEngine;


namespace QUAVATO
{
    public class G82_GameManager : MonoBehaviour
    {
        /// <summary>
        /// Null until Awake runs and after OnDestroy, so callers reading it earlier or later get
        /// null.
        /// </summary>
        public static G82_GameManager MonoRef = null;
        [SerializeField]
        private InGameJackpotPoolsCtrl m_InGameJPCtrl;
        [SerializeField]
        private G82_FeatureSymbolManager m_FeatureSymManager;
        [SerializeField]
        private G82_GoldSymbolChangeCtrl m_GoldSymbolCtrl;
        [SerializeField]
        private G82_SpecialSymbolShowCtrl m_SymbolShowCtrl;
        [SerializeField]
        private G82_SceneChange m_SceneChange;
        [SerializeField]
        private G82_AnimationClipRef m_AnimationClipRef;
        [SerializeField]
        private G82_CollectEffectCtrl m_CollectEffectCtrl;
        [SerializeField]
        private G82_GoldenPot m_GoldenPot;

        /// <summary>
        /// Readonly instance fields rather than constants, so they are read through an instance
        /// such as MonoRef.
        /// </summary>
        public readonly int m_M1Symbol = 10;
        public readonly int m_M2Symbol = 11;
        public readonly int m_M3Symbol = 12;
        public readonly int m_M4Symbol = 13;
        public readonly int m_M5Symbol = 14;

        public readonly float m_fActiveGoldenSymbolBoardAnimaDuration = 0.1f;
        public readonly float m_fActiveGoldenSymbolBoardShowDuration = 1.5f;

        /// <summary>
        /// Shared so coroutines can reuse one wait object instead of creating one each frame.
        /// </summary>
        public WaitForEndOfFrame CoroutineWaitForOneFrame = new WaitForEndOfFrame();

        public InGameJackpotPoolsCtrl InGameJPCtrl
        {
            get
            {
                return m_InGameJPCtrl;
            }
        }


        public G82_FeatureSymbolManager FeatureSymManager
        {
            get
            {
                return m_FeatureSymManager;
            }
        }

        public G82_GoldSymbolChangeCtrl GoldSymbolCtrl
        {
            get
            {
                return m_GoldSymbolCtrl;
            }
        }

        public G82_SpecialSymbolShowCtrl SymbolShowCtrl
        {
            get
            {
                return m_SymbolShowCtrl;
            }
        }
        public G82_SceneChange SceneChange
        {
            get
            {
                return m_SceneChange;
            }
        }
        public G82_AnimationClipRef AnimationClipRefCtrl
        {
            get
            {
                return m_AnimationClipRef;
            }
        }

        public G82_CollectEffectCtrl CollectEffectCtrl
        {
            get
            {
                return m_CollectEffectCtrl;
            }
        }

        public G82_GoldenPot GoldenPot
        {
            get
            {
                return m_GoldenPot;
            }
        }
        private void Awake()
        {
            // A later instance leaves MonoRef pointing at the first.
            if (MonoRef == null)
            {
                MonoRef = this;
            }
        }

        private void OnDestroy()
        {
            // Cleared whichever instance is destroyed.
            MonoRef = null;
        }
    }
}
