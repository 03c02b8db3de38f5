/*
 * Base behaviour for a slot win display that counts a NumberAnimation label up to the win amount.
 * PlayEffect resets the label to zero and starts it. A coroutine then waits until the label
 * reports IsFinishAnim and calls StopEffect. StopEffect raises Event_WinNumberAnimFinish and
 * starts a second coroutine, which waits an optional delay and then calls
 * CustomPrepareDisableShow. Both steps share m_WinEffectCoroutine, which is stopped on disable and
 * destroy. Subclasses hook in through the Custom methods and can override PlayEffect, StopEffect
 * and OnAssignWinText.
 */
using System;
using System.Collections;
using UnityEngine;

namespace QUAVATO
{

    // For Slotgame's win anim
    public class WinEffectBase : MonoBehaviour
    {
        // Event 用來回傳 NumberAnimation 完成的 callback
        // 其他 CtrlClass 偵聽事件來改變狀態
        public Action<WinEffectBase> Event_WinNumberAnimFinish;
        
        [SerializeField]
        protected NumberAnimation m_WinLabel;
        protected Coroutine m_WinEffectCoroutine;

        protected WaitUntil m_WaitUntil; // use custom-delegate check value
        protected WaitForSeconds m_WaitForDelayStop;

        private void Awake()
        {
            // Use WaitUntil check NumberAnimation is finish
            // Immutable
            if (m_WinLabel != null)
                m_WaitUntil = new WaitUntil(() => m_WinLabel.IsFinishAnim);
        }

        private void OnEnable()
        {
            CustomEnable();
        }

        private void OnDisable()
        {
            if (m_WinEffectCoroutine != null)
                StopCoroutine(m_WinEffectCoroutine);
            
            CustomDisable();
        }

        private void OnDestroy()
        {
            if (m_WinEffectCoroutine != null)
                StopCoroutine(m_WinEffectCoroutine);

            CustomDestroy();
        }

        // UI 類別可以使用通用的介面來管理
        public virtual void PlayEffect(double dWinNum, float fWinLabelAniTime, float fDelayStopEffectDuration, SlotGameEx.WinType winType, bool bIsSpecialMode)
        {
            ShowWinLabel(dWinNum, fWinLabelAniTime);
        }

        public virtual void ForceSkipEffect()
        {
            if (m_WinLabel != null)
                m_WinLabel.SetNumberNow(m_WinLabel.targetNumber);
        }

        // For wait nmumber anim stop in time or use delay
        public virtual void StopEffect()
        {
            if (m_WinEffectCoroutine != null)
                StopCoroutine(m_WinEffectCoroutine);
            
            // 通知回調
            if (Event_WinNumberAnimFinish != null)
                Event_WinNumberAnimFinish(this);

            // 延遲特效停止表現機制
            m_WinEffectCoroutine = StartCoroutine(DoShowCustomStopEffect());
        }

        // 此類別會在 Enable / Disable 做附掛監聽事件等等動作
        // 如果要 override 父類別的 Enable
        // 可以覆寫這兩個 virtual function
        protected virtual void CustomEnable() { }
        protected virtual void CustomDisable() { }
        protected virtual void CustomDestroy() { }

        // 客製延後隱藏WinLabel的成員function
        protected virtual void CustomPrepareDisableShow() { }
        // 客製重置延後隱藏物件的Dalay時間
        protected virtual void CustomResetDelayStop(float fDuration) { m_WaitForDelayStop = new WaitForSeconds(fDuration); }

        protected void ShowWinLabel(double dWinNum, float fWinLabelAniTime)
        {
            if (m_WinLabel != null)
            {
                m_WinLabel.currentNumber = 0;
                m_WinLabel.totalAnimationTime = fWinLabelAniTime;
                m_WinLabel.SetTargetNumberAnimation(dWinNum, false);
                // The finish flag is cleared after the animation is started, so the WaitUntil in
                // DoStopEffect cannot pass on an old true value.
                m_WinLabel.IsFinishAnim = false;
                m_WinEffectCoroutine = StartCoroutine(DoStopEffect());
            }
        }

        // wait action finish
        protected IEnumerator DoStopEffect()
        {
            if(m_WaitUntil != null)
                yield return m_WaitUntil;
            StopEffect();
        }

        protected IEnumerator DoShowCustomStopEffect()
        {
            if (m_WaitForDelayStop != null)
                yield return m_WaitForDelayStop;
            CustomPrepareDisableShow();
        }
        
        protected virtual void OnAssignWinText(double win)
        {
            if (m_WinLabel != null)
                m_WinLabel.SetNumberNow(win);
        }
    }
}
