/*
 * Animates a displayed number from its current value to a target by linear interpolation over
 * totalAnimationTime seconds, and snaps to the exact target when the time is up. It redraws
 * through Show at most updateFPS times a second. SetNumberNow ends any running count.
 * SetTargetNumberAnimation starts a new count from whatever currentNumber holds, so retargeting
 * mid-count continues from the partly counted value.
 */
using UnityEngine;

namespace ALLAVEX
{
    /// <summary>
    /// Counts the number on this object's UILabel (written with commas) up or down to a target
    /// over totalAnimationTime, updateFPS times a second, with a sound while it counts and one
    /// at the end.
    /// </summary>
    public class NumberCount : MonoBehaviour
    {
        public AudioSource m_CountDownAudio;
        public AudioSource m_CountEndAudio;
        public float totalAnimationTime = 2f;
        public float updateFPS = 30f;

        private double m_dStart;
        private double m_dTarget;
        private float m_fElapsed;
        private float m_fSinceUpdate;
        private bool m_bCounting;
        private bool m_bPlaySound;

        public double currentNumber { get; private set; }

        public void SetNumberNow(double dNumber)
        {
            m_bCounting = false;
            currentNumber = dNumber;
            Show();
        }

        public void SetTargetNumberAnimation(double dTarget, bool bMute = false)
        {
            m_dStart = currentNumber;
            m_dTarget = dTarget;
            m_fElapsed = 0f;
            m_fSinceUpdate = 0f;
            m_bCounting = true;
            m_bPlaySound = !bMute;
            if (m_bPlaySound && m_CountDownAudio != null)
            {
                m_CountDownAudio.Play();
            }
        }

        private void Update()
        {
            if (!m_bCounting)
            {
                return;
            }
            m_fElapsed += Time.deltaTime;
            m_fSinceUpdate += Time.deltaTime;
            // With a totalAnimationTime of zero or below, the first frame snaps straight to the
            // target.
            if (m_fElapsed >= totalAnimationTime)
            {
                // SetNumberNow clears m_bCounting, so Update stops after this frame, and the final
                // value is the exact target rather than an interpolated one.
                SetNumberNow(m_dTarget);
                if (m_bPlaySound && m_CountDownAudio != null)
                {
                    m_CountDownAudio.Stop();
                }
                if (m_bPlaySound && m_CountEndAudio != null)
                {
                    m_CountEndAudio.Play();
                }
            }
            else if (updateFPS <= 0f || m_fSinceUpdate >= 1f / updateFPS)
            {
                // An updateFPS of zero or below redraws every frame. With updateFPS 30, a redraw
                // happens once about 0.033 s has built up since the last one.
                m_fSinceUpdate = 0f;
                // Example: start 1000, target 2000, 0.5 s elapsed of a 2 s animation gives 1000 +
                // 1000 × 0.25 = 1250.
                currentNumber = m_dStart + (m_dTarget - m_dStart) * (m_fElapsed / totalAnimationTime);
                Show();
            }
        }

        private void Show()
        {
            UILabel _label = GetComponent<UILabel>();
            if (_label != null)
            {
                // Floor drops the fraction, so 1249.7 shows as 1249, whether counting up or down.
                _label.text = ParseNumberToStringWithComma.Parse(System.Math.Floor(currentNumber));
            }
        }
    }
}
