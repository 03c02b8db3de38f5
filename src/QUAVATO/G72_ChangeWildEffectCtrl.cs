/*
 * Displays a wild-change effect. On Awake it subscribes to the multi-atlas animation's finish
 * event and re-raises it as Event_AllFinished, and OnDestroy removes that handler. Callers swap
 * the shown sprite with ChangeSprite and pick the "Loop" or "Change" animator state.
 */
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// 變格式表演物件
    /// </summary>
    public class G72_ChangeWildEffectCtrl: MonoBehaviour
    {
        #region Global Parameters
        /// <summary>
        /// All Animation 播放結束事件
        /// </summary>
        public System.Action Event_AllFinished;
        #endregion

        /// <summary>
        /// Wild圖片
        /// </summary>
        [SerializeField]
        private UISprite m_Sprite;
        /// <summary>
        /// Wild圖片Animator
        /// </summary>
        [SerializeField]
        private Animator m_Animator;
        /// <summary>
        /// Wild特效
        /// </summary>
        [SerializeField]
        private UIMultiAtlasAnimation m_WildPlayAni;  
        #region Monobehaviour Functions
        /// <summary>
        /// Awake()
        /// </summary>
        private void Awake()
        {
            Init();
        }
        private void OnDestroy()
        {
            m_WildPlayAni.Event_PlayFinished -= OnWildPlayAniFinished;
        }
        #endregion
        #region Public Functions
        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            // Each call adds another subscription, and Awake already calls it once. With repeated
            // calls, Event_AllFinished fires once per subscription.
            m_WildPlayAni.Event_PlayFinished += OnWildPlayAniFinished;
        }
       
        /// <summary>
        /// 更換Sprite(圖片)
        /// </summary>
        public void ChangeSprite(string SpriteName)
        {
            // NGUI's MakePixelPerfect resizes the widget to the new sprite's native size, so
            // sprites of different sizes are not stretched to the previous one.
            m_Sprite.spriteName = SpriteName;
            //儘量將Sprite符合Wild的圖片符合大小
            m_Sprite.MakePixelPerfect();
        }

        /// <summary>
        /// WildPrefab執行Loop動畫
        /// </summary>
        public void PlayLoop()
        {
            // Layer 0 at normalized time 0 restarts the state from its first frame, even if it is
            // already playing.
            m_Animator.Play("Loop", 0, 0);
        }
        /// <summary>
        /// WildPrefab執行Change動畫
        /// </summary>
        public void PlayChange()
        {
            m_Animator.Play("Change", 0, 0);
        }       
        #endregion
        #region Private Functions
        //播放結束後執行
        private void OnWildPlayAniFinished(UIMultiAtlasAnimation Ani)
        {
            // The null check covers the case where nobody has subscribed yet.
            if (Event_AllFinished != null)
                Event_AllFinished();
        }
        #endregion
    }
}
