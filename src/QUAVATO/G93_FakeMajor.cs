/*
 * Plays frame-by-frame sprite animations on UI images, one G93_FakeWheelAnim per wheel, which
 * G93_FakeWheelCtrl switches on and off by wheel index. Play starts a coroutine that advances
 * frames on fixed updates at the set FPS. Stop lets that loop end on its next pass, while
 * ImmediateStop, disabling the object or pausing the app end it at once. On resume, a clip that
 * was playing restarts its loop from its current frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using QUAVATO.SlotGameEx;

namespace QUAVATO
{
    public class G93_FakeWheelAnim : MonoBehaviour
    {
        [SerializeField]
        private UnityEngine.UI.Image m_Image = null;

        [SerializeField]
        private int m_FPS = 30;

        [SerializeField]
        private bool m_IsLoop = true;

        [SerializeField]
        private Sprite[] m_FrameSpriteAry = null;

        private bool m_Playing = false;
        private int m_FrameIndex = 0;
        /// <summary>
        /// Cached from m_FrameSpriteAry on the first Play only, so later changes to the array
        /// length are not picked up.
        /// </summary>
        private int m_TotalFrameAmount = 0;
        private float m_PlayDeltaTime = 0.0f;
        private float m_Rate = 0.0f;
        readonly WaitForFixedUpdate m_WatiForFixedUpdate = new WaitForFixedUpdate();

        private void OnDestroy()
        {
            StopAllCoroutines();
        }

        private void OnDisable()
        {
            ImmediateStop();
        }

        public void Play(int StartIndex = 0)
        {
            if (m_TotalFrameAmount == 0)
            {
                m_TotalFrameAmount = m_FrameSpriteAry.Length;
            }

            m_FrameIndex = StartIndex;
            m_Playing = true;
            m_PlayDeltaTime = 0.0f;
            m_Rate = 1.0f / m_FPS;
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

        private System.Collections.IEnumerator DoPlay()
        {
            while (m_Playing)
            {
                m_PlayDeltaTime += Time.fixedDeltaTime;
                // At 30 FPS, m_Rate is about 0.0333 s; with a 0.02 s fixed step the first frame
                // changes on the second step, and about 0.0067 s carries toward the next change.
                if (m_Rate <= m_PlayDeltaTime)
                {
                    // The inner loop always breaks after one pass, so at most one frame advances
                    // per fixed step even when more time has built up.
                    while (true)
                    {
                        m_PlayDeltaTime = (m_Rate > 0) ? (m_PlayDeltaTime - m_Rate) : 0f;

                        m_Image.sprite = m_FrameSpriteAry[m_FrameIndex];
                        m_Image.SetNativeSize();

                        // Past the last frame, a looping clip wraps to 0; otherwise m_Playing goes
                        // false and the outer loop ends after this step, leaving the last frame
                        // shown.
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

                        break;
                    }
                }

                yield return m_WatiForFixedUpdate;
            }
        }

        private void OnApplicationPause(bool pause)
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

    public class G93_FakeWheelCtrl : UGUI_WheelFakeRotControllerEx
    {
        [SerializeField]
        private G93_FakeWheelAnim[] m_FakeImageAniAry = null;

        private int m_FakeImageAniAmount = 0;

        private void Awake()
        {
            m_FakeImageAniAmount = m_FakeImageAniAry.Length;
            SetAllFakeAnimEnable(false);
        }

        public override void SetSingleFakeSpriteStart(int WheelIndex)
        {
            m_FakeImageAniAry[WheelIndex].gameObject.SetActive(true);
            // Each start picks a random frame from 0 to 29, which must be a valid index into that
            // wheel's frame array.
            m_FakeImageAniAry[WheelIndex].Play(UnityEngine.Random.Range(0, 30));
        }

        public override void SetSingleFakeSpriteStop(int WheelIndex)
        {
            m_FakeImageAniAry[WheelIndex].Stop();
            // Deactivating the object after Stop also runs OnDisable, which ends the coroutine at
            // once.
            m_FakeImageAniAry[WheelIndex].gameObject.SetActive(false);
        }

        public override void SetAllFakeSpriteStart()
        {
            SetAllFakeAnimEnable(true);
        }

        private void SetAllFakeAnimEnable(bool IsEnabled)
        {
            for (int i = 0; i < m_FakeImageAniAmount; ++i)
            {
                m_FakeImageAniAry[i].gameObject.SetActive(IsEnabled);
            }
        }
    }
}
