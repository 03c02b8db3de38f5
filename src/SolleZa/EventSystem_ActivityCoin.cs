/*
 * Shows a queue of "+amount" coin pop-ups one at a time. Play records each amount and starts the
 * LatePlay coroutine if it is not already running. LatePlay shows the next amount whenever
 * PlayFinish is true. AnimatorCallback and DelayCloseObj set PlayFinish back to true and hide the
 * root.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace SolleZa
{

    public class EventSystem_ActivityCoin : MonoBehaviour
    {
        public Transform m_Root;

        public Transform m_LabelTrans;

        public UISpriteAnimation m_SpriteAnimation;

        public Transform m_FlyRefTrans;

        /// <summary>
        /// Gate shared by LatePlay, AnimatorCallback and DelayCloseObj. While false, queued amounts
        /// wait.
        /// </summary>
        public bool PlayFinish = true;

        private UILabel m_Label;

        /// <summary>
        /// Pending amounts, shown in arrival order.
        /// </summary>
        private Queue<int> m_GotCoinQueue;

        /// <summary>
        /// Non-null while LatePlay is looping. Play checks it so that only one loop runs at a time.
        /// </summary>
        private Coroutine m_LatePlayCoroutine;

        private Vector3 m_StartPos;

        private Vector3 m_EndPos;

        private TweenPosition m_TweenPos;

        private Animator m_Animator;

        private Transform[] m_FlyPathTrans;

        private bool m_bInit;

        private Transform m_EventSymbolTrans;

        public Action Callback;

        /// <summary>
        /// The first call sets up the cached components and positions. Every call queues the
        /// amount, so amounts that arrive during a pop-up are shown later, not dropped.
        /// </summary>
        public void Play(int iActivityCoinNum)
        {
            if (!m_bInit)
            {
                m_bInit = true;

                m_Label = m_LabelTrans.GetComponent<UILabel>();
                m_GotCoinQueue = new Queue<int>();
                m_Animator = base.gameObject.GetComponent<Animator>();
                m_StartPos = this.transform.localPosition;
                m_EndPos = this.transform.localPosition;

                if (MonoSingleton<TopBarMainRoot>.Instance != null)
                {
                    m_EventSymbolTrans = MonoSingleton<TopBarMainRoot>.Instance.GetEventSymbolTransform();
                    if (m_EventSymbolTrans != null)
                    {

                        // Moves to the event symbol's world position only to read the matching
                        // local position into m_EndPos, then restores the start position.
                        this.transform.position = MonoSingleton<TopBarMainRoot>.Instance.GetEventSymbolTransform().position;
                        m_EndPos = this.transform.localPosition;
                        this.transform.localPosition = m_StartPos;
                    }
                }
            }

            m_GotCoinQueue.Enqueue(iActivityCoinNum);
            if (m_LatePlayCoroutine == null)
                m_LatePlayCoroutine = StartCoroutine(LatePlay());
        }

        private IEnumerator LatePlay()
        {
            while (m_GotCoinQueue.Count > 0)
            {
                // Polls once per second until the previous pop-up reports it has finished.
                if (!PlayFinish)
                {
                    yield return new WaitForSeconds(1f);
                }
                else
                {
                    PlayFinish = false;
                    int iActivityCoinNum = m_GotCoinQueue.Dequeue();
                    // "N0" adds group separators, so 12500 shows as "+12,500" (the separator
                    // depends on the culture).
                    m_Label.text = "+" + iActivityCoinNum.ToString("N0");
                    m_Root.gameObject.SetActive(true);

                    m_Animator.SetTrigger("play");


                    if (m_SpriteAnimation != null)
                        m_SpriteAnimation.Play();

                    // Holds this loop for three seconds before it checks the queue again.
                    yield return new WaitForSeconds(3f);
                }
            }
            // Cleared after the queue empties, so the next Play starts a fresh loop.
            m_LatePlayCoroutine = null;

        }

        /// <summary>
        /// Runs the external Callback, schedules DelayCloseObj one second later, and releases the
        /// gate at once.
        /// </summary>
        public void AnimatorCallback()
        {
            if (Callback != null)
                Callback();
            FlyCallback();
            PlayFinish = true;

        }
        
        public void FlyCallback()
        {
            base.Invoke("DelayCloseObj", 1f);
        }

        /// <summary>
        /// Resets the position and scale, hides the root, and releases the gate again.
        /// </summary>
        private void DelayCloseObj()
        {
            this.transform.localPosition = m_StartPos;
            PlayFinish = true;
            m_Root.gameObject.SetActive(false);
            if (m_EventSymbolTrans != null)
            {
                m_EventSymbolTrans.localScale = Vector3.one;
            }
        }
        

    }
}
