using UnityEngine;

namespace JallaNia
{
    /// <summary>
    /// ----AnimateFX遊戲物件池物件
    /// </summary>
    public class AnimateFXPoolObj : IPoolObeject
    {
        #region Member Field
        [SerializeField]
        bool m_ReturnPool = true;//roll back to pool.
        #endregion//Member Field

        #region Aimation Call Back

        /// <summary>
        /// 特效播放完畢，Callback回傳
        /// </summary>
        public void OnAnimationEnd()
        {
            // Fired at the end of the effect animation; m_ReturnPool decides whether the object
            // goes back to the pool.
            Despawn(m_ReturnPool);
        }
        #endregion
    }
}
