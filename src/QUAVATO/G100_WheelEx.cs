/*
 * Wheel subclass that reports its index and current speed through one of two callbacks on each
 * rotation step, with m_IsPunch choosing which. It also adds calls that set the symbol movement to
 * run one way or the other, and a call that stops the wheel.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace QUAVATO
{
    public class G100_WheelEx : UGUI_WheelEx
    {
        public Action<int, float> Event_FGRotationMove;
        public Action<int, float> Event_RotationMove;

        [NonSerialized]
        public bool m_IsPunch;

        /// <summary>
        /// Base movement runs first, then exactly one callback fires: the FG one while m_IsPunch is
        /// true, otherwise the normal one. An unset callback is skipped.
        /// </summary>
        protected override void RotationMove()
        {
            base.RotationMove();
            if (m_IsPunch == true)
            {
                if (Event_FGRotationMove != null)
                {
                    Event_FGRotationMove(m_iWheelIndex, m_RotationSpeed);
                }
            }
            else
            {
                if (Event_RotationMove != null)
                {
                    Event_RotationMove(m_iWheelIndex, m_RotationSpeed);
                }
            }
        }

        public void FGPrepare()
        {
            // Distance is symbol 0 minus symbol 1, the reverse of DownPrepare. For example,
            // symbols at y 100 and 0 give +100, so the swap position sits 100 above the wheel.
            // Needs at least two symbols.
            m_RotationDistance = m_SymbolAryUGUI[0].transform.localPosition - m_SymbolAryUGUI[1].transform.localPosition;
            //调整切换Symbol的图片的Position
            m_SymbolChangingPos = m_ThisTransform.localPosition + m_RotationDistance;
            m_ThisLocalPosition = m_ThisTransform.localPosition;
        }

        public void DownPrepare()
        {
            m_RotationDistance = m_SymbolAryUGUI[1].transform.localPosition - m_SymbolAryUGUI[0].transform.localPosition;
            //调整切换Symbol的图片的Position
            m_SymbolChangingPos = m_ThisTransform.localPosition + m_RotationDistance;
            m_ThisLocalPosition = m_ThisTransform.localPosition;
        }

        /// <summary>
        /// 停轮
        /// </summary>
        public void Stop()
        {
            // Swapping in an empty queue drops any pending results before the status turns to
            // Stopping.
            m_ResultQueue = new Queue<SlotGameEx.SymbolInfomation>();
            m_Status = Status.Stopping;
        }

        public int GetFakeWheelCurrentIndex()
        {
            return m_FakeWheelCurrentIndex;
        }
    }
}
