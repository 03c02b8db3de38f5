/*
 * Holds the scene's singleton reference to the wheel, symbol display and free-game controllers,
 * and fades the main-game scenery in and out. Awake subscribes to host events. The one-time init
 * handler then hooks the feature center's show, hide and symbol-info events, so the feature center
 * must exist by then. A later start-game event clears the free game's gate frames. OnDestroy
 * removes every subscription and kills the fade tweens by their shared id.
 */
using UnityEngine;
using DG.Tweening;

namespace QUAVATO {
    public class G98_GameManager : MonoBehaviour {
        public static G98_GameManager Instance = null;

        public UGUI_WheelBlockControllerEx WheelCtrl;
        public G98_SymbolShowCtrl SymbolShowCtrl;
        public G98_FreeGame FreeGameCtrl;
        
        [Header("MG Scenery")]
        [SerializeField] private CanvasGroup m_MainGameBG;
        [SerializeField] private CanvasGroup m_MainGameWheelBG;
        [SerializeField] private CanvasGroup m_MainGameFG;

        public string TweenKey = "G98ProcessTween";

        private void Awake()
        {
            // The first instance wins; a later one still subscribes to events but is not
            // published.
            if (Instance == null) {
                Instance = this;
            }

            MainGameHostEx.s_Init += OnInit;
            MainGameHostEx.s_Event_AfterStartGameRequestOnNotReload += OnSecondStartGame;
        }

        private void OnDestroy()
        {
            if (G9798_FeatureCenter.Instance != null) {
                G9798_FeatureCenter.Instance.Event_ShowMainGameScenery -= OnCallShowMainGameScenery;
                G9798_FeatureCenter.Instance.Event_HideMainGameScenery -= OnCallHideMainGameScenery;
                G9798_FeatureCenter.Instance.Event_SetSymbolShowInfo -= OnCallSetSymbolShowInfo;
            }

            MainGameHostEx.s_Init -= OnInit;
            MainGameHostEx.s_Event_AfterStartGameRequestOnNotReload -= OnSecondStartGame;
            DOTween.Kill(TweenKey, false);
            Instance = null;
        }

        public void ChangeMainGameBGAlpha(float a)
        {
            m_MainGameBG.alpha = a;
        }
        public void ChangeMainGameWheelBGAlpha(float a)
        {
            m_MainGameWheelBG.alpha = a;
        }
            public void ChangeMainGameFGAlpha(float a)
        {
            m_MainGameFG.alpha = a;
        }

        private void OnCallShowMainGameScenery()
        {
            WheelCtrl.gameObject.SetActive(true);
            m_MainGameBG.alpha = 1;
            // The background snaps to full while the wheel background and foreground fade from 0
            // to 1 over 0.5 seconds; the id lets OnDestroy kill fades that are still running.
            DOVirtual.Float(0, 1, 0.5f, ChangeMainGameWheelBGAlpha).SetId(TweenKey);
            DOVirtual.Float(0, 1, 0.5f, ChangeMainGameFGAlpha).SetId(TweenKey);
        }

        private void OnCallHideMainGameScenery()
        {
            SymbolShowCtrl.ClearAllPrefab();
            WheelCtrl.gameObject.SetActive(false);
            // Only the two backgrounds are zeroed; the foreground alpha is left as it is.
            m_MainGameBG.alpha = 0;
            m_MainGameWheelBG.alpha = 0;
        }

        private void OnCallSetSymbolShowInfo(int WheelIndex, int SymbolIndex)
        {
            SymbolShowCtrl.SetTargetSymbolShowInfo(WheelIndex, SymbolIndex, null);
        }

        private void OnInit()
        {
            // Unsubscribes itself so the feature center handlers are added only once.
            MainGameHostEx.s_Init -= OnInit;
            G9798_FeatureCenter.Instance.Event_ShowMainGameScenery += OnCallShowMainGameScenery;
            G9798_FeatureCenter.Instance.Event_HideMainGameScenery += OnCallHideMainGameScenery;
            G9798_FeatureCenter.Instance.Event_SetSymbolShowInfo += OnCallSetSymbolShowInfo;
        }

        private void OnSecondStartGame(System.EventArgs Args)
        {
            FreeGameCtrl.ClearGateFrame();
        }
    }
}
