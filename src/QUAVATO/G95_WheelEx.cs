/*
 * Customises the wheel so its speed is broadcast after each rotation step and its fake-strip
 * symbols can skip special symbols. PassTheSymbol shifts the symbols down one slot, fills the top
 * from the given info or the fake strip, then raises Event_SymbolChanged for listeners such as the
 * trace controller.
 */
using UnityEngine;
using QUAVATO.SlotGameEx;
using DG.Tweening;

namespace QUAVATO
{
    /// <summary>
    /// 客製化輪帶
    /// </summary>
    public class G95_WheelEx : UGUI_WheelEx
    {
        /// <summary>
        /// 事件通知目前輪帶的速度
        /// </summary>
        public System.Action<float> Event_RotationMove;

        /// <summary>
        /// Inverse of the flag given to SetHaveFeatureSymOnFakeWheel; while true, the fake strip
        /// skips special symbols.
        /// </summary>
        bool m_NoFeatureSymOnWheel = false;

        public void SetHaveFeatureSymOnFakeWheel(bool BeHave)
        {
            m_NoFeatureSymOnWheel = !BeHave;
        }

        /// <summary>
        /// 復寫滾輪移動事件
        /// </summary>
        protected override void RotationMove()
        {
            base.RotationMove();

            if (Event_RotationMove != null)
            {
                Event_RotationMove(m_RotationSpeed);
            }
        }

        /// <summary>
        /// 修改輪盤均速旋轉時將 Symbol 改為從輪帶取得
        /// </summary>
        protected override void PassTheSymbol(SymbolInfomation _info = null)
        {
            // 修正輪帶位置無法回歸原為問題
            m_ThisLocalPosition = m_OriginWheelPos;
            m_ThisTransform.localPosition = m_ThisLocalPosition;

            // Running from the last slot backward lets each slot copy the one above it before that
            // one is overwritten.
            for (int i = m_SymbolAryUGUI.Length - 1; i >= 0; i--)
            {
                if (i != 0)
                {
                    m_SymbolAryUGUI[i].ChangeSymbol(m_SymbolAryUGUI[i - 1].m_SymbolInfo);
                }
                else
                {
                    if (_info == null)
                    {
                        m_SymbolAryUGUI[i].ChangeSymbol(GetNextFakeSymbolByCustom());
                    }
                    else
                    {
                        m_SymbolAryUGUI[i].ChangeSymbol(_info);
                    }
                }
            }

            if (Event_SymbolChanged != null)
            {
                Event_SymbolChanged(WheelIndex, m_SymbolAryUGUI);
            }
        }

        protected SymbolInfomation GetNextFakeSymbolByCustom()
        {
            m_FakeWheelCurrentIndex++;

            // With 10 fake entries, index 9 advances to 10 and wraps to 0.
            if (m_FakeWheelCurrentIndex >= m_FakeWheelList.Count)
            {
                m_FakeWheelCurrentIndex = 0;
            }

            SymbolInfomation ThisSymbol = m_FakeWheelList[m_FakeWheelCurrentIndex];

            if (m_NoFeatureSymOnWheel && ThisSymbol.Type == SymbolType.Special)
            {
                ThisSymbol = GetNextFakeSymbolByCustom();
            }

            return ThisSymbol;
        }
    }
}
