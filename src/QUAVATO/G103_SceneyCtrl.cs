/*
 * Switches the scenery between the main, free and feature games by changing the alpha of their
 * CanvasGroup layers and turning the two wheel roots on or off. The instant Show and Hide methods
 * write alpha 0 or 1 directly. The fade variants tween a value from 0 to 1 or from 1 to 0 over
 * m_FadeDuration through ChangeFeatureGame or ChangeFreeGame, and tag the tween with c_TweenKey so
 * OnDestroy can kill them all at once. On fade-in, the main layers stay visible under the overlay
 * until the tween completes. On fade-out, the main scenery is restored at once and the overlay
 * fades away over it.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace QUAVATO
{
    /// <summary>
    /// Main遊戲，爆爆海的布景
    /// </summary>
    public class G103_SceneyCtrl : MonoBehaviour
	{
        /// <summary>
        /// Read-only access to m_FadeDuration, the length in seconds of every fade tween started
        /// here.
        /// </summary>
        public float SceneryFadDuration
        {
            get { return m_FadeDuration; }
        }

		/// <summary>
        /// 主遊戲的布景
		/// </summary>
        [Header("Main Game")]

        /// <summary>
        /// 背景
        /// </summary>
        [SerializeField]
        private CanvasGroup m_MainGameBG = null;

        /// <summary>
        /// 旋轉圓盤裡面的背景
        /// </summary>
        [SerializeField]
        private CanvasGroup m_MainGameWheelBG = null;

        /// <summary>
        /// 前景
        /// </summary>
        [SerializeField]
        private CanvasGroup m_MainGameFG = null;

        /// <summary>
        /// 包覆轉輪的遊戲物件
        /// </summary>
        [SerializeField]
        private GameObject m_WheelCtrlRoot = null;

        /// <summary>
        /// 免費遊戲的布景
        /// </summary>
        [Header("Free Game")]

        /// <summary>
        /// 背景
        /// </summary>
        [SerializeField]
        private CanvasGroup m_FreeGameBG = null;

        /// <summary>
        /// 旋轉圓盤裡面的背景
        /// </summary>
        [SerializeField]
        private CanvasGroup m_FreeGameWheelBG = null;
        
        /// <summary>
        /// 奖励游戏的布景
        /// </summary>
        [Header("Feature Game")]

        /// <summary>
        /// 背景
        /// </summary>
        [SerializeField]
        private CanvasGroup m_FeatureGameBG = null;

        /// <summary>
        /// 旋轉圓盤裡面的背景
        /// </summary>
        [SerializeField]
        private CanvasGroup m_FeatureGameWheelBG = null;

        /// <summary>
        /// 包覆轉輪的遊戲物件
        /// </summary>
        [SerializeField]
        private GameObject m_FeatureWheelCtrlRoot = null;
        
        /// <summary>
        /// 渐变动画时间
        /// </summary>
        [Header("Properties")]
        [SerializeField]
        private float m_FadeDuration = 0.5f;

		/// <summary>
		/// DOTween id set on every fade tween, so one Kill call can stop them all together.
		/// </summary>
		private const string c_TweenKey = "G103SceneyTween";

        void OnDestroy()
        {
            // Kills running fades without completing them, so their update and complete callbacks
            // don't touch canvas groups after this object is gone.
            DOTween.Kill(c_TweenKey,false);
        }
        
        /// <summary>
        /// Restores all three main layers and re-enables the main wheel root; the fade-out methods
        /// call it first so the main scenery is already in place behind the fading overlay.
        /// </summary>
        public void ShowMainGame()
        {
            m_MainGameBG.alpha = 1f;
            m_MainGameWheelBG.alpha = 1f;
            m_MainGameFG.alpha = 1f;
            m_WheelCtrlRoot.SetActive(true);
        }

        /// <summary>
        /// Leaves m_WheelCtrlRoot active; only the feature methods toggle that root.
        /// </summary>
        public void HideMainGame()
		{
            m_MainGameBG.alpha = 0f;
            m_MainGameWheelBG.alpha = 0f;
            m_MainGameFG.alpha = 0f;
        }

        /// <summary>
        /// Instant switch that shows the feature layers and swaps the wheel roots; the main layers
        /// keep their current alpha.
        /// </summary>
        public void ShowFreatureGame()
        {
            m_FeatureGameBG.alpha = 1f;
            m_FeatureGameWheelBG.alpha = 1f;
            m_FeatureWheelCtrlRoot.SetActive(true);
            m_WheelCtrlRoot.SetActive(false);
        }

        public void ShowFeatureGameWithFadeIn()
        {
            // SetUpdate(true) runs the tween on unscaled time, so it still progresses while
            // Time.timeScale is 0; main layers are hidden only when the value reaches 1.
            DOVirtual.Float(0,1,m_FadeDuration,ChangeFeatureGame)
                .SetUpdate(true)
                .SetId(c_TweenKey)
                .OnComplete(HideMainGame);
            // The wheel roots swap at once, not when the fade ends.
            m_FeatureWheelCtrlRoot.SetActive(true);
            m_WheelCtrlRoot.SetActive(false);
         }

        /// <summary>
        /// Does not re-enable the main wheel root or main layers; ShowMainGame does that.
        /// </summary>
        public void HideFeatureGame()
		{
            m_FeatureGameBG.alpha = 0f;
            m_FeatureGameWheelBG.alpha = 0f;
            m_FeatureWheelCtrlRoot.SetActive(false);
		}

        public void HideeatureGameWithFadeOut()
        {
            // With m_FadeDuration 0.5, the main scenery and wheel appear immediately and the
            // feature layers drop from alpha 1 to 0 over half a second, revealing them.
            ShowMainGame();
            m_FeatureWheelCtrlRoot.SetActive(false);
            DOVirtual.Float(1, 0, m_FadeDuration,ChangeFeatureGame)
                .SetUpdate(true)
                .SetId(c_TweenKey);
        }

        /// <summary>
        /// Tween update callback: applies the current interpolated value to both feature layers
        /// every step.
        /// </summary>
        void ChangeFeatureGame(float a)
        {
            m_FeatureGameBG.alpha = a;
            m_FeatureGameWheelBG.alpha = a;
        }

        /// <summary>
        /// The free game covers the main background and wheel background but keeps the main
        /// foreground opaque, so it is set back to 1 after HideMainGame zeroes it.
        /// </summary>
        public void ShowFreeGame()
		{
            ChangeFreeGame(1f);
            HideMainGame();
            m_MainGameFG.alpha = 1f;
        }

        public void ShowFreeGameWithFadeIn()
        {
            DOVirtual.Float(0,1,m_FadeDuration,ChangeFreeGame)
                .SetUpdate(true)
                .SetId(c_TweenKey)
                .OnComplete(FadeInFreeGameComplete);
        }

        /// <summary>
        /// Runs at the end of the free fade-in and leaves the same state as ShowFreeGame.
        /// </summary>
        private void FadeInFreeGameComplete()
        {
            HideMainGame();
            m_MainGameFG.alpha = 1f;
        }

        public void HideFreeGame()
		{
            // Clears only the free layers; the main scenery must be restored separately, for
            // example with ShowMainGame.
            ChangeFreeGame(0);
        }

        public void HideFreeGameWithFadeOut()
        {
            ShowMainGame();
            DOVirtual.Float(1, 0, m_FadeDuration,ChangeFreeGame)
                .SetUpdate(true)
                .SetId(c_TweenKey);
        }

        /// <summary>
        /// Tween update callback for the free layers, also used for the instant 0 and 1 settings.
        /// </summary>
        private void ChangeFreeGame(float a)
        {
            m_FreeGameBG.alpha = a;
            m_FreeGameWheelBG.alpha = a;
        }

	}
}
