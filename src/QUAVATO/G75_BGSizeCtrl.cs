/*
 * Adjusts a background's scale and position each time the object is enabled, based on the screen's
 * height-to-width ratio or one specific device model. CheckandSizeChange classifies the screen and
 * stores the ratio in m_fCurrentScreen, which OnEnable then uses for the middle case, so the
 * classification has to run first.
 */
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// 描述Free Game背景的尺寸設置
    /// </summary>
    public class G75_BGSizeCtrl : MonoBehaviour
    {


        protected enum Type
        {
            IPAD_NOKIA,
            BIGGER_16_9,
            _16_9
        }
        [SerializeField]
        private RectTransform m_BGTransform;

        /// <summary> IPAD與NOKIA的縮放。 </summary>
        [SerializeField]
        private Vector3 m_ScaleSize;

        /// <summary> IPAD與NOKIA的移動。 </summary>
        [SerializeField]
        private Vector3 m_PositionMove;

        /// <summary> 修正BG圖的縮放尺寸。 </summary>
        [SerializeField]
        private Vector3 m_fOriginalSize;

        private float m_fCurrentScreen;
        void OnEnable()
        {
            switch (CheckandSizeChange())
            {
                case Type.BIGGER_16_9:
                    // Example: with m_fOriginalSize (1, 1.5) and a ratio of 1.5, x = (1.5 / 1.5) /
                    // 1 = 1, and taller screens give a smaller x. The y scale is kept as it was.
                    float x = ((m_fOriginalSize.y / m_fCurrentScreen) / m_fOriginalSize.x);
                    Vector3 scale = new Vector3(x, m_BGTransform.localScale.y);
                    m_BGTransform.localScale = scale;
                    break;

                case Type.IPAD_NOKIA:
                    m_BGTransform.localScale = m_ScaleSize;
                    m_BGTransform.localPosition = m_PositionMove;
                    break;

                // _16_9 screens keep the transform as it was authored.
                default:
                    break;
            }
        }

        protected Type CheckandSizeChange()
        {
            // A model match returns before the ratio is computed and leaves m_fCurrentScreen
            // unchanged.
            if (SystemInfo.deviceModel == "Nokia N1")
            {
                return Type.IPAD_NOKIA;
            }

            m_fCurrentScreen = ((float)Screen.height / (float)Screen.width);

            // A ratio up to 1.335 counts as IPAD_NOKIA, a ratio below 1.775 as BIGGER_16_9, and
            // anything else as _16_9. A 1080 by 1920 portrait screen gives 1.778 and falls in
            // _16_9.
            if (m_fCurrentScreen <= 1.335f)
            {
                return Type.IPAD_NOKIA;
            }
            else if (m_fCurrentScreen < 1.775f)
            {
                return Type.BIGGER_16_9;
            }
            else
            {
                return Type._16_9;
            }
        }
    }


}
