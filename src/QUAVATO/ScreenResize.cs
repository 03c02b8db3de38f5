using UnityEngine;
namespace QUAVATO
{
    /// <summary>
    /// 這個腳本用來調整手機尺寸範圍
    /// 附加在Particle System上
    /// </summary>
    public class ScreenResize : MonoBehaviour
    {

        /// <summary>
        /// 改變Particle System的相對位置 例如X+0.1等於往X軸偏移0.1
        /// </summary>
        [SerializeField]
        protected Vector3 m_RelativePosition;
        
        /// <summary>
        /// 改變Particle System的相對旋轉 例如X+90度等於往X軸面向上翻
        /// </summary>
        [SerializeField]
        protected Quaternion m_RelativeRotation;
        
        /// <summary>
        /// 改變Particle System的相對縮放 例如X*0.9等於X軸縮小0.9倍
        /// </summary>
        [SerializeField]
        protected float m_RelativeScale = 1;

        /// <summary>
        /// 改變Particle System的左右開啟比例 例如0.7等於完全沒開啟 0.85等於開啟到85%的左右寬度
        /// </summary>
        [SerializeField]
        private ParticleSystemClipper[] m_ParticleSystemClipperAry;

        /// <summary>
        /// 是否已經重設過
        /// </summary>
        private bool m_HasResized;

        private void OnEnable()
        {
            // 有需要重設才做事
            if (!this.m_HasResized && this.CheckSizeChange())
            {
                this.m_HasResized = true;

                // 共用重設
                this.Resize();

                // 可被改寫的客製化重設
                this.CustomizedResize();
            }
        }

        /// <summary>
        /// 共用重設
        /// </summary>
        protected virtual void Resize()
        {
            // These offsets are added to the current transform, not to a stored baseline,
            // so OnEnable calls this only once.
            this.transform.localPosition += this.m_RelativePosition;
            // Multiplying on the right applies the extra rotation in the object's own local frame.
            this.transform.localRotation *= this.m_RelativeRotation;
            this.transform.localScale *= this.m_RelativeScale;

            // 是否有clipper 有的話重設範圍
            if (this.m_ParticleSystemClipperAry != null)
            {
                for (int i = 0; i < this.m_ParticleSystemClipperAry.Length; i++)
                {
                    // Clip scale is multiplied by the same factor so the clip region follows the
                    // scaled effect.
                    this.m_ParticleSystemClipperAry[i].ClipScale *= this.m_RelativeScale;
                }
            }
        }

        /// <summary>
        /// 可被改寫的客製化重設
        /// </summary>
        protected virtual void CustomizedResize()
        {

        }

        /// <summary>
        /// 只有特定螢幕尺寸才去調整
        /// </summary>
        protected bool CheckSizeChange()
        {
            // N1測試機特規
            if (SystemInfo.deviceModel == "Nokia N1")
            {
                // This device model is adjusted whatever its aspect ratio.
                return true;
            }

            // 取得長與寬的比例
            float widthHeightRatio = (float)Screen.width / (float)Screen.height;

            // 條件檢查
            if (widthHeightRatio <= 1.335f)
            {
                // Width over height: 1024x768 gives 1.333 and is adjusted, while 1920x1080 gives
                // 1.778 and is not. Portrait screens are always below 1, so they always pass.
                return true;
            }

            return false;
        }
        
    }
}
