using UnityEngine;

namespace QUAVATO
{
    /// <summary>The fever game's odds multiplier plate: faded in with the fever scene and out with it.</summary>
    public class G58_FeverGameOddsMultiplier : MonoBehaviour
    {
        [SerializeField] private UIWidget m_UIWidget;
        [SerializeField] private TweenAlpha m_TweenAlpha;

        private void Start()
        {
            m_UIWidget.alpha = 0.0f;
        }

        public void Appear()
        {
            if (m_UIWidget.alpha == 1f) // 已經出現不再設定
            {
                return;
            }
            SlotBaseFunc.PlayTweenAlpha(m_TweenAlpha, 0.0f, 1.0f, 0.5f);
        }

        public void DisAppear()
        {
            if (m_UIWidget.alpha == 0f) // 已經消失不再設定
            {
                return;
            }
            SlotBaseFunc.PlayTweenAlpha(m_TweenAlpha, 1.0f, 0.0f, 0.5f);
        }
    }
}
