using DG.Tweening;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// Scales the game root: out (smaller) while the feature grows the reels taller, back in to
    /// the normal size afterwards. IsZoomed is true while the root is scaled out.
    /// </summary>
    public class G56_GameRootSizeCtrl : MonoBehaviour
    {
        [SerializeField] private Transform m_GameRoot;
        [SerializeField] private float m_ZoomedScale = 0.8f;
        [SerializeField] private float m_ZoomTime = 0.5f;

        public bool IsZoomed { get; private set; }
        public bool IsZooming { get; private set; }

        /// <summary>true: back to the normal size; false: scale out for the grown reels.</summary>
        public void TweenZoom(bool ZoomIn)
        {
            if (IsZoomed != ZoomIn)
            {
                return;
            }
            IsZooming = true;
            IsZoomed = !ZoomIn;
            m_GameRoot.DOKill();
            m_GameRoot.DOScale(ZoomIn ? 1f : m_ZoomedScale, m_ZoomTime).OnComplete(() => IsZooming = false);
        }
    }
}
