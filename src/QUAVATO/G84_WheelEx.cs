/*
 * Extends the base wheel with two rotation events chosen by a mode flag, setup for spinning in
 * either direction, and helpers to plant a feature wild and stop on the current fake strip.
 * FGPrepare or DownPrepare must run before a spin in that mode. They set the step vector, the
 * change point and the fake-strip start index that the base rotation uses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    public class G84_WheelEx : UGUI_WheelEx
    {
        public Action<int, float> Event_FGRotationMove = null;
        public Action<int, float> Event_RotationMove = null;

        private bool m_IsPunch = false;


        protected override void RotationMove()
        {
            base.RotationMove();

            // The flag set by FGPrepare routes the speed to the FG event; otherwise it goes to the
            // regular event, which G84_TraceSymbolCtrl listens to.
            if (m_IsPunch)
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
            m_IsPunch = true;

            m_FakeWheelCurrentIndex = -1;
            // Slot 0 minus slot 1 gives a step opposite to the one DownPrepare computes, since
            // that method subtracts the other way round.
            m_RotationDistance
                = m_SymbolAryUGUI[0].transform.localPosition - m_SymbolAryUGUI[1].transform.localPosition;
            m_SymbolChangingPos = m_ThisTransform.localPosition + m_RotationDistance;
            m_ThisLocalPosition = m_ThisTransform.localPosition;
        }

        public void DownPrepare()
        {
            m_IsPunch = false;

            m_FakeWheelCurrentIndex = SymbolAmount;
            m_RotationDistance
                = m_SymbolAryUGUI[1].transform.localPosition - m_SymbolAryUGUI[0].transform.localPosition;
            m_SymbolChangingPos = m_ThisTransform.localPosition + m_RotationDistance;
            m_ThisLocalPosition = m_ThisTransform.localPosition;
        }

        public void AddFeatureWild(int SymIndex, SlotGameEx.SymbolInfomation nowSymInfo)
        {
            // The fake strip entry at the current index is overwritten along with the shown
            // symbol, so Stop later lands on the same wild.
            m_FakeWheelList[m_FakeWheelCurrentIndex] = nowSymInfo;
            m_SymbolAryUGUI[SymIndex].ChangeSymbol(nowSymInfo);
        }

        public void Stop()
        {
            // The first SymbolAmount fake strip entries become the result the base class lands on
            // once the status is Stopping.
            m_ResultQueue = new Queue<SlotGameEx.SymbolInfomation>();
            for (int i = 0; i < SymbolAmount; i++)
            {
                m_ResultQueue.Enqueue(m_FakeWheelList[i]);
            }

            m_Status = Status.Stopping;
        }

        public SlotGameEx.SymbolInfomation[] GetSymbolInfoAry()
        {
            SlotGameEx.SymbolInfomation[] infoAry = new SlotGameEx.SymbolInfomation[SymbolAmount];

            for (int i = 0; i < SymbolAmount; i++)
                infoAry[i] = m_SymbolAryUGUI[i].m_SymbolInfo;

            return infoAry;
        }

        public int GetFeatureWildSymbolIndex()
        {
            // Returns the first slot with symbol id 4, or SymbolAmount when there is none.
            int index = 0;

            for (; index < SymbolAmount; index++)
            {
                if (m_SymbolAryUGUI[index].m_SymbolInfo.SymbolID == 4)
                    break;
            }

            return index;
        }

        public int GetFakeWheelCurrentIndex()
        {
            return m_FakeWheelCurrentIndex;
        }
    }
}
