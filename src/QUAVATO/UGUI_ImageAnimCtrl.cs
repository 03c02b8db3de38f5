/*
 * Plays a frame-by-frame sprite animation on a UI Image from a coroutine that runs once per fixed
 * update. It adds Time.fixedDeltaTime each step and advances one frame whenever a full 1/FPS
 * interval has built up. Play sets the start frame and an optional completion callback, then
 * restarts the coroutine. Stop lets the loop end at its next check, while ImmediateStop and
 * disabling the object kill it at once. A non-looping run fires the inspector UnityEvent and the
 * code callback after its last frame, and application pause suspends and later resumes playback.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

namespace QUAVATO
{
    public class UGUI_ImageAnimCtrl : MonoBehaviour
    {
        [SerializeField]
        private Image m_Image;

        [SerializeField]
        private int m_FPS = 30;

        [SerializeField]
        private bool m_IsLoop = true;

        [SerializeField]
        private Sprite[] m_FrameSpriteAry;

        [SerializeField]
        private bool m_IsSetNativeSize = true;

        [SerializeField]
        private bool m_IsPlayOnEnabled;

        [SerializeField]
        private UnityEvent m_CompleteEvent;

        private bool m_Playing;
        private bool m_ResumeOnUnpause;
        private int m_FrameIndex;
        /// <summary>
        /// Taken from the sprite array on the first Play and not read again while it is nonzero.
        /// </summary>
        private int m_TotalFrameAmount;
        private float m_PlayDeltaTime;
        private float m_Rate;
        private WaitForFixedUpdate m_WatiForFixedUpdate = new WaitForFixedUpdate();
        /// <summary>
        /// Set only when Play receives a non-null callback, and kept through later Play calls that
        /// pass none.
        /// </summary>
        private Action<UGUI_ImageAnimCtrl> Event_CompleteCallback;

        public int CurrentFrameIndex
        {
            get
            {
                return m_FrameIndex;
            }
        }

        private void Start()
        {
            if (m_IsPlayOnEnabled)
            {
                Play();
            }
        }

        private void OnDestroy()
        {
            StopAllCoroutines();
        }

        private void OnDisable()
        {
            ImmediateStop();
        }

        public void Play(int StartIndex = 0, Action<UGUI_ImageAnimCtrl> CompleteCallback = null)
        {
            if (m_TotalFrameAmount == 0)
            {
                m_TotalFrameAmount = m_FrameSpriteAry.Length;
            }

            if (CompleteCallback != null)
            {
                Event_CompleteCallback = CompleteCallback;
            }

            // A negative StartIndex keeps the current frame, so Play(-1) continues from where
            // playback stopped.
            if (StartIndex > -1)
            {
                m_FrameIndex = StartIndex;
            }

            m_Playing = true;
            m_PlayDeltaTime = 0;
            m_Rate = 1f / m_FPS;
            // Play stops any running DoPlay first, so only one loop advances frames.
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

        public void StopAndSetSpriteIndex(int FrameIndex = 0)
        {
            // Before the first Play, m_TotalFrameAmount is 0, so every index is rejected and
            // nothing changes.
            if (FrameIndex >= m_TotalFrameAmount)
            {
                return;
            }

            ImmediateStop();
            m_FrameIndex = FrameIndex;
            m_Image.sprite = m_FrameSpriteAry[FrameIndex];

            if (m_IsSetNativeSize)
            {
                m_Image.SetNativeSize();
            }
        }

        private IEnumerator DoPlay()
        {
            while (m_Playing)
            {
                // The loop yields WaitForFixedUpdate, so it adds the fixed timestep. At most one
                // frame advances per iteration even when several intervals have built up.
                m_PlayDeltaTime += Time.fixedDeltaTime;

                if (m_Rate <= m_PlayDeltaTime)
                {
                    // Keeps the remainder instead of zeroing it. Example: a rate of 0.0333 with
                    // 0.04 accumulated leaves 0.0067 for the next frame.
                    m_PlayDeltaTime = m_Rate > 0 ? m_PlayDeltaTime - m_Rate : 0;
                    // The current index is shown before it is incremented, so m_FrameIndex always
                    // names the next frame to display.
                    m_Image.sprite = m_FrameSpriteAry[m_FrameIndex];

                    if (m_IsSetNativeSize)
                    {
                        m_Image.SetNativeSize();
                    }

                    ++m_FrameIndex;

                    if (m_FrameIndex >= m_TotalFrameAmount)
                    {
                        if (m_IsLoop)
                        {
                            m_FrameIndex = 0;
                        }
                        else
                        {
                            m_Playing = false;
                            m_CompleteEvent.Invoke();

                            if (Event_CompleteCallback != null)
                            {
                                Event_CompleteCallback(this);
                            }
                        }
                    }
                }

                yield return m_WatiForFixedUpdate;
            }
        }

        private void OnApplicationPause(bool pause)
        {
            // On resume this restarts the loop only if it was playing when paused.
            if (!pause)
            {
                if (m_ResumeOnUnpause)
                {
                    m_ResumeOnUnpause = false;
                    m_Playing = true;
                    StopAllCoroutines();
                    StartCoroutine(DoPlay());
                }
            }
            else
            {
                // Remembers whether playback was running; clearing m_Playing ends the coroutine at
                // its next loop check.
                m_ResumeOnUnpause = m_Playing;
                m_Playing = false;
            }
        }
    }
}
