/*
 * Shows a pending-spin message when the server takes too long to answer a spin. Awake registers
 * Init with the main host. Init swaps that for spin-start and spin-response handlers and hides the
 * message. Each spin start clears a flag and starts a 3-second wait; if no response has arrived by
 * then, the message appears. A response sets the flag, stops the wait and hides the message one
 * second later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

namespace QUAVATO
{
    /// <summary> 水果拉霸顯示正在處理中字樣訊息 </summary>
    public class G57_ErrorMsg : MonoBehaviour
    {
        /// <summary> Animator </summary>
        private Animator m_Animator;

        private Coroutine m_WaitforSpinBackCoroutine;
        private bool m_IsComeback = false; //spin是否回來
        /// <summary>
        /// One cached 3-second wait that every spin's coroutine reuses.
        /// </summary>
        private WaitForSeconds m_WaitSeconds = new WaitForSeconds(3f);

        private void Awake()
        {
            MainGameHostEx.s_Init += Init;
            m_Animator = GetComponentInChildren<Animator>();
        }
        private void OnDestroy()
        {
            if (m_WaitforSpinBackCoroutine != null)
            {
                StopCoroutine(m_WaitforSpinBackCoroutine);
            }
            MainGameHostEx.s_Init -= Init;
            SlotGDK.Instance.Event_Spin -= OnSpinStart;
            MainGameHostEx.s_Event_SpinRequest -= (OnSpinEnd);
        }

        public void Init()
        {
            // Unsubscribes itself so that the spin handlers are registered only once.
            MainGameHostEx.s_Init -= Init;
            SlotGDK.Instance.Event_Spin += OnSpinStart;
            MainGameHostEx.s_Event_SpinRequest += OnSpinEnd;
            m_Animator.gameObject.SetActive(false);
        }
        private IEnumerator DoWaitForSpinComeback()
        {
            yield return m_WaitSeconds;
            if (!m_IsComeback)//如果spin沒有回來 顯示ErrorMsg
            {
                m_Animator.gameObject.SetActive(true);
            }
        }

        //關閉spin請求時間過長的提示
        private void StopErrorMsg()
        {
            m_Animator.gameObject.SetActive(false);
        }

        //當收到spin的response
        private bool OnSpinEnd(EventArgs SpinRequestArgs)
        {
            m_IsComeback = true;

            if (m_WaitforSpinBackCoroutine != null)
            {
                StopCoroutine(m_WaitforSpinBackCoroutine);
            }
            // Hides by method name after a one-second delay, so a message that is already showing
            // stays up for at least that long.
            Invoke("StopErrorMsg", 1);
            return false;
        }

        //點擊spin
        private void OnSpinStart()
        {
            this.m_IsComeback = false;
            // Each spin start overwrites the handle, so OnSpinEnd can stop only the most recent
            // wait.
            m_WaitforSpinBackCoroutine = StartCoroutine(DoWaitForSpinComeback());
        }
    }
}
