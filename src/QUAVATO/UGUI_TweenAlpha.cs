using DG.Tweening;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>Fades this UGUI object's canvas group from one alpha to another over a time.</summary>
    public class UGUI_TweenAlpha : MonoBehaviour
    {
        [SerializeField] private CanvasGroup m_CanvasGroup;

        public void SetAlpha(float Alpha)
        {
            m_CanvasGroup.DOKill();
            m_CanvasGroup.alpha = Alpha;
        }

        public void Play(float From, float To, float Duration)
        {
            SetAlpha(From);
            m_CanvasGroup.DOFade(To, Duration);
        }
    }
}
