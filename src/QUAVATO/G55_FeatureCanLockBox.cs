/*
 * Fades a lock-hint box in and out with an NGUI TweenAlpha. Show fades from 0 to 1, but only when
 * the box is hidden. Hide fades to 0 and hooks Reset to the tween's finish; Reset deactivates the
 * box and removes that hook, so it runs only once.
 */
using DG.Tweening;
using UnityEngine;

namespace QUAVATO
{
    /// <summary> 表示可以Lock有落磚更改的地方 </summary>
    public class G55_FeatureCanLockBox : MonoBehaviour
    {
        [SerializeField] TweenAlpha m_TweenAlpha;

        public void Reset()
        {
            gameObject.SetActive(false);
            m_TweenAlpha.Reset();
            EventDelegate.Remove(m_TweenAlpha.onFinished, Reset);
        }

        public void Show()
        {
            if (!gameObject.activeInHierarchy)
            {
                gameObject.SetActive(true);
                m_TweenAlpha.from = 0;
                m_TweenAlpha.to = 1f;
                m_TweenAlpha.Reset();
                m_TweenAlpha.PlayForward();
            }
        }
        public void Hide()
        {
            if (gameObject.activeInHierarchy)
            {
                m_TweenAlpha.from = 1f;
                m_TweenAlpha.to = 0f;
                m_TweenAlpha.Reset();
                m_TweenAlpha.PlayForward();
                EventDelegate.Add(m_TweenAlpha.onFinished, Reset);
            }
        }
    }
}
