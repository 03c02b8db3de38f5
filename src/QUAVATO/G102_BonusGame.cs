/*
 * Shows and hides the bonus roulette's scene objects one step at a time: the spin button, the
 * prize animation, the win frame and the move effect, then swaps from the roulette roots to the
 * pick game. Each public method does a single step and keeps no state, so the order comes wholly
 * from the caller. Only ShowMoveEffect is deferred, through a DOTween delayed call tagged with
 * c_TweenKey, which OnDestroy kills.
 */
using DG.Tweening;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// The bonus roulette's scene steps, driven by G102_RotaryWheelAnimeEvent's animation events.
    /// </summary>
    public class G102_BonusGame : MonoBehaviour
    {
        [SerializeField] private GameObject m_SpinButton;
        [SerializeField] private Animator m_PrizeAnima;
        [SerializeField] private GameObject m_WinFrame;
        [SerializeField] private GameObject m_MoveEffect;
        [SerializeField] private GameObject m_BonusGameRoot;
        [SerializeField] private GameObject m_PickGameRoot;
        [SerializeField] private GameObject m_RotaryWheelRoot;
        [SerializeField] private GameObject m_JPRotaryWheelRoot;

        private const string c_TweenKey = "G102BonusGameTween";

        private void OnDestroy()
        {
            DOTween.Kill(c_TweenKey);
        }

        public void PrepareSpinButton()
        {
            m_SpinButton.SetActive(true);
        }

        public void ShowPrizeAnima()
        {
            m_PrizeAnima.gameObject.SetActive(true);
            // Plays "In" on layer 0 from normalized time 0, so a repeat call replays it from the
            // start.
            m_PrizeAnima.Play("In", 0, 0f);
        }

        public void ShowWinFrameAnima()
        {
            m_WinFrame.SetActive(true);
        }

        public void ChangePickGameScene()
        {
            m_WinFrame.SetActive(false);
            m_BonusGameRoot.SetActive(false);
            m_PickGameRoot.SetActive(true);
        }

        public void ShowMoveEffect(bool _bShow, float _fDelay)
        {
            // Passing false makes the delay follow Time.timeScale, and each call queues its own
            // timer, so with overlapping calls the last to fire sets the effect's visibility.
            DOVirtual.DelayedCall(_fDelay, () => m_MoveEffect.SetActive(_bShow), false).SetId(c_TweenKey);
        }

        public void JPRotaryWheelEnd()
        {
            m_WinFrame.SetActive(false);
            m_JPRotaryWheelRoot.SetActive(false);
        }

        public void RotaryWheelEnd()
        {
            m_WinFrame.SetActive(false);
            m_RotaryWheelRoot.SetActive(false);
        }
    }
}
