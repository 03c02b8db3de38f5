/*
 * Keeps a static handle to the first G103 manager and the game's shared controllers. When the
 * machine initialises it shows the main-game scene, and it clears bomb markers on each spin and on
 * each repeated start request. OnDestroy unhooks every event this class added.
 */
using System;
using PathologicalGames;
using QUAVATO.SlotGameEx;
using DG.Tweening;
using UnityEngine;

namespace QUAVATO
{
    public class G103_GameManager : MonoBehaviour
    {
        #region Public Property
        public static G103_GameManager Instance = null;
        #endregion

        #region Inspector
        public UGUI_WheelBlockControllerEx WheelCtrl;

		public UGUI_WheelBlockControllerEx FeatureWheelCtrl;

        public G103_SymbolShowCtrl SymbolShowCtrl;

		public G103_BombsManager BombsManager;

        public InGameJPQuotaAccPlusCtrl JackpotQuotaAccPlusCtrl;
        public G103_InGameJPWinCtrl JackpotWinCtrl;
        public G103_SceneyCtrl SceneyCtrl;
        public G103_FreeGame FreeGameCtrl;
        #endregion

        /// <summary>
        /// Id the free-game controller puts on its delayed calls, so the single DOTween.Kill in
        /// OnDestroy stops them all.
        /// </summary>
        public const string c_TweenKey = "G103ProcessTween";

        #region Unity Method
        private void Awake()
        {
            if (Instance == null)
            {
                // A later instance leaves Instance unchanged but still hooks all events.
                Instance = this;
            }
            MainGameHostEx.s_Init += OnMechineInit;
            MainGameHostEx.s_Event_AfterStartGameRequestOnNotReload += OnSecondStartGame;

            SlotGDK.Instance.Event_Spin += OnSpin;
			SlotGDK.Instance.Event_ClickSpGameStartBtn += OnStartFreatureGame;
        }

        private void OnDestroy()
        {
            DOTween.Kill(c_TweenKey);
            MainGameHostEx.s_Init -= OnMechineInit;
            MainGameHostEx.s_Event_AfterStartGameRequestOnNotReload -= OnSecondStartGame;

            SlotGDK.Instance.Event_Spin -= OnSpin;
			SlotGDK.Instance.Event_ClickSpGameStartBtn -= OnStartFreatureGame;

            Instance = null;
        }
        #endregion

        #region Private Method
        private void OnMechineInit()
        {
            // Unhooks itself so the initial scene setup runs only once.
            MainGameHostEx.s_Init -= OnMechineInit;

            //初始化顯示
            SceneyCtrl.ShowMainGame();
            SceneyCtrl.HideFeatureGame();
            SceneyCtrl.HideFreeGame();
        }

        private void OnStartGame(EventArgs Args)
        {
        }

        private bool OnGetSpinRequest(EventArgs Args)
        {
            return false;
        }

        private void OnSecondStartGame(EventArgs Args)
        {
			// Bombs are cleared both here and on every spin, so none carry over into the next
			// result.
			BombsManager.ClearAllSymbolShowBomb();
            BombsManager.Clear();
        }

        private void OnSpin()
        {
            BombsManager.ClearAllSymbolShowBomb();
            BombsManager.Clear();
        }

		private void OnStartFreatureGame()
		{
            SymbolShowCtrl.StopAudioWithBombTrigger();
		}

        #endregion
    }
}
