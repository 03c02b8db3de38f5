/*
 * Turns one NGUI button into a tap-or-hold control. Pressing resets a timer. A hold past 0.8
 * seconds raises the static long-press event once from LateUpdate. A shorter press raises the
 * static click event on release.
 */
using System;
using UnityEngine;

namespace QUAVATO
{
    public class AutoPlayComboBtn : UIComboButton
    {
        public static EventHandler OnClickEvent;
        public static EventHandler OnLongPressEvent;

        private const float C_fLongPressDefine = 0.8f;
        private bool m_bOnHold = false;

        private Timer m_Timer = new Timer();

        public override void OnPress(bool bOnPress)
        {
            base.OnPress(bOnPress);
            m_bOnHold = bOnPress;
            if (bOnPress) {
                m_Timer.Reset();
            }
        }

        public void OnClick() //Action! Trigger by NGUI Button Action
        {
            if (m_Timer.IsAbove(C_fLongPressDefine, false)) {
                CheckOnLongPress();
            }
            else {
                OnClickEvent(this, null);
            }
        }

        /// <summary>
        /// Clearing the hold flag before raising the event makes the long press fire only once per
        /// press, whether LateUpdate or OnClick reaches it first.
        /// </summary>
        private void CheckOnLongPress() //Check by both Hold & OnClick
        {
            if (!m_bOnHold) {
                return;
            }
            m_bOnHold = false;
            OnLongPressEvent(this, new EventArgs());
        }

        void LateUpdate() //Event for LongPressing
        {
            if (m_bOnHold && m_Timer.IsAbove(C_fLongPressDefine, false)) {
                CheckOnLongPress();
            }
        }
    }
}//end namespace
