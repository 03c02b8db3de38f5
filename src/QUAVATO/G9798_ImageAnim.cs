/*
 * Plays a frame animation on a UI Image by swapping sprites from an array in a coroutine that
 * advances once per fixed update. Play resets the frame index and timer and restarts the
 * coroutine. Stop lets the loop end at its next check, while ImmediateStop also kills the
 * coroutine. Enabling the object plays it when m_IsEnableToPlay is set, disabling stops it at
 * once, and pausing or resuming the app stops and restarts the loop without resetting its frame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    public class G9798_ImageAnim : MonoBehaviour
    {
        [SerializeField]
        private Image       m_Image;
        [SerializeField]
        private Sprite[]    m_FrameSpriteAry;
        [SerializeField]
        private int         m_FPS = 30;
        [SerializeField]
        private bool        m_IsLoop = true;
        [SerializeField]
        private bool        m_IsNativeSize;
        [SerializeField]
        private bool        m_IsEnableToPlay = true;

        private bool        m_Playing;
        private int         m_FrameIndex;
        private int         m_TotalFrameAmount;
        private float       m_PlayDeltaTime;
        private float       m_Rate;
        private WaitForFixedUpdate m_WatiForFixedUpdate = new WaitForFixedUpdate();

        public int FrameIndex
        { get { return m_FrameIndex; } }

        void OnDestroy()
        {
            StopAllCoroutines();
        }

        void OnEnable()
        {
            if (m_IsEnableToPlay)
                Play();
        }

        void OnDisable()
        {
            ImmediateStop();
        }

        public void Play(int StartIndex = 0)
        {
            // The frame count is cached on the first Play, so a sprite array replaced afterwards
            // keeps the old count.
            if (m_TotalFrameAmount == 0)
                m_TotalFrameAmount = m_FrameSpriteAry.Length;

            m_FrameIndex = StartIndex;
            m_Playing = true;
            m_PlayDeltaTime = 0;
            // Seconds per frame: 30 FPS gives about 0.0333 s. An FPS of 0 makes this infinity, so
            // no frame is ever shown.
            m_Rate = 1/ (float)m_FPS;

            StopAllCoroutines();
            StartCoroutine(DoPlay());
        }

        public void Stop()
        {
            m_Playing = false;
        }

        public void ImmediateStop()
        {
            m_Playing = false;
            StopAllCoroutines();
        }

        IEnumerator DoPlay()
        {
            while (m_Playing)
            {
                // With a 0.02 s fixed step at 30 FPS, the first frame shows on the second step
                // (0.04 ≥ 0.0333). The 0.0067 s remainder carries over, which keeps the average
                // rate near the target.
                m_PlayDeltaTime += Time.fixedDeltaTime;

                if (m_Rate <= m_PlayDeltaTime)
                {
                    // At most one frame advances per step, so an FPS above the fixed-update rate
                    // plays slower than set.
                    m_PlayDeltaTime = (m_Rate > 0) ? m_PlayDeltaTime - m_Rate : 0;

                    m_Image.sprite = m_FrameSpriteAry[m_FrameIndex];

                    if (m_IsNativeSize)
                        m_Image.SetNativeSize();

                    // Without looping, the last frame stays on screen and the while loop exits at
                    // its next check.
                    if (++m_FrameIndex >= m_TotalFrameAmount)
                    {
                        if (m_IsLoop)
                        {
                            m_FrameIndex = 0;
                        }
                        else
                        {
                            m_Playing = false;
                        }
                    }
                }

                yield return m_WatiForFixedUpdate;
            }
        }

        void OnApplicationPause(bool pause)
        {
            if (!pause)
            {
                if (m_Playing)
                {
                    StopAllCoroutines();
                    StartCoroutine(DoPlay());
                }
            }
            else
            {
                // Pausing the app ends the play loop; it restarts on resume if it was playing.
                StopAllCoroutines();
            }
        }
    }
}
