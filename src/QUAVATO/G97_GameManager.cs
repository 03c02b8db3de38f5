using UnityEngine;
using DG.Tweening;

#region G97-Scripts
namespace QUAVATO{
	/// <summary>
	/// [97]Poseidon Game Manager
	/// </summary>
	public class G97_GameManager : MonoBehaviour {
	#region Parameters
		public UGUI_WheelBlockControllerEx WheelCtrl;
		public G97_SymbolShowCtrl SymbolShowCtrl;
		public G97_FreeGame FreeGameCtrl;
		[Header("MG Scenery")]
		[SerializeField]
		private CanvasGroup m_MainGameBG;
		[SerializeField]
		private CanvasGroup m_MainGameWheelBG;
		[SerializeField]
		private CanvasGroup m_MainGameFG;
		public static G97_GameManager Instance = null;
		public string TweenKey = "G97ProcessTween";
	#endregion
	#region BuiltIn-Function
		/// <summary>
		/// 初始化
		/// </summary>
		void Awake() {
			// Only the first instance becomes Instance.
			if(Instance == null) {
				Instance = this;
			}
			// OnInit removes itself, so the feature-center handlers are attached only once.
			MainGameHostEx.s_Init += OnInit;

			MainGameHostEx.s_Event_AfterStartGameRequestOnNotReload += OnSecondStartGame;
		}
		void OnDestroy() {
			// Unsubscribe only while the feature center still exists.
			if(G9798_FeatureCenter.Instance != null) {
				G9798_FeatureCenter.Instance.Event_ShowMainGameScenery -= OnCallShowMainGameScenery;
				G9798_FeatureCenter.Instance.Event_HideMainGameScenery -= OnCallHideMainGameScenery;
				G9798_FeatureCenter.Instance.Event_SetSymbolShowInfo -= OnCallSetSymbolShowInfo;
			}
			MainGameHostEx.s_Init -= OnInit;
			MainGameHostEx.s_Event_AfterStartGameRequestOnNotReload -= OnSecondStartGame;
			
			// Stops the alpha fades so they don't write to destroyed canvas groups.
			DOTween.Kill(TweenKey);
			Instance = null;
		}
	#endregion
	#region Function
		/// <summary>
		/// Change Main Game BG Alpha
		/// </summary>
		/// <param name="a"></param>
		public void ChangeMainGameBGAlpha(float a) {
			m_MainGameBG.alpha = a;
		}
		/// <summary>
		/// Change Main Game Wheel BG Alpha
		/// </summary>
		/// <param name="a"></param>
		public void ChangeMainGameWheelBGAlpha(float a) {
			m_MainGameWheelBG.alpha = a;
		}
		/// <summary>
		/// Change Main Game FG Alpha
		/// </summary>
		/// <param name="a"></param>
		public void ChangeMainGameFGAlpha(float a) {
			m_MainGameFG.alpha = a;
		}
		/// <summary>
		/// Call Show/Hide Main Game Scenery
		/// </summary>
		private void OnCallShowMainGameScenery() {
			WheelCtrl.gameObject.SetActive(true);
			// The background snaps to full, while the wheel background and foreground fade in over
			// 0.5 seconds.
			m_MainGameBG.alpha = 1f;
			DOVirtual.Float(0f, 1, 0.5f, ChangeMainGameWheelBGAlpha)
			.SetId(TweenKey);//to change alpha
			DOVirtual.Float(0f, 1, 0.5f, ChangeMainGameFGAlpha)
			.SetId(TweenKey);//to change alpha
		}
		private void OnCallHideMainGameScenery() {
			// Spawned symbol prefabs are cleared before the wheel is deactivated.
			SymbolShowCtrl.ClearAllPrefab();
			WheelCtrl.gameObject.SetActive(false);
			// Hiding leaves the foreground alpha untouched; only the background and wheel
			// background drop to zero.
			m_MainGameBG.alpha = 0f;
			m_MainGameWheelBG.alpha = 0f;
		}
		/// <summary>
		/// Call Set Target Symbol Show Info
		/// </summary>
		/// <param name="WheelIndex"></param>
		/// <param name="SymbolIndex"></param>
		private void OnCallSetSymbolShowInfo(int WheelIndex, int SymbolIndex) {
			SymbolShowCtrl.SetTargetSymbolShowInfo(WheelIndex, SymbolIndex, null);
		}
	#region On-Event
		/// <summary>
		/// On Init
		/// </summary>
		private void OnInit() {
			MainGameHostEx.s_Init -= OnInit;
			G9798_FeatureCenter.Instance.Event_ShowMainGameScenery += OnCallShowMainGameScenery;
			G9798_FeatureCenter.Instance.Event_HideMainGameScenery += OnCallHideMainGameScenery;
			G9798_FeatureCenter.Instance.Event_SetSymbolShowInfo += OnCallSetSymbolShowInfo;
		}
		/// <summary>
		/// On Second Start Game
		/// </summary> 
		/// <param name="Args"></param> 
		private void OnSecondStartGame(System.EventArgs Args) {
			// Leftover free game state is cleared on every start request that isn't a reload.
			FreeGameCtrl.CallClearOnSpinOrReStart();
		}
	#endregion
	#endregion
	}
}
#endregion
