/*
 * Sets NGUI widget depths for reel symbols as they change, so scatters draw above everything and
 * sprite-index-0 symbols layer against the symbol next to them. Start finds a WheelController_Grid
 * under this object's parent and subscribes to each wheel's symbol-changed event; OnDestroy
 * removes those handlers.
 */
using UnityEngine;

namespace ALLAVEX
{
    /// <summary>
    /// Symbol 排序
    /// </summary>
    public class G52_SymbolCtrl : MonoBehaviour
    {
        private WheelController_Grid m_WheelCtrl;

        private const int c_SYMBOL_NORMAL_DEPTH = 1;
        /// <summary>
        /// Scatters get depth 25 and ordinary symbols get depth 1; sprite-index-0 symbols are
        /// placed in between.
        /// </summary>
        private const int c_SYMBOL_SCATTER_DEPTH = 25;

        private void Start()
        {
            m_WheelCtrl = transform.parent.GetComponentInChildren<WheelController_Grid>();

            for (int i = 0, max = m_WheelCtrl.TOTAL_REEL_AMOUNT; i < max; ++i)
            {
                m_WheelCtrl.Wheels[i].Event_SymbolChanged += OnSymbolChange;
                m_WheelCtrl.Wheels[i].Event_WheelStopping += OnWheelStopped;
            }
        }

        private void OnDestroy()
        {
            if (m_WheelCtrl != null)
            {
                for (int i = 0, max = m_WheelCtrl.TOTAL_REEL_AMOUNT; i < max; ++i)
                {
                    m_WheelCtrl.Wheels[i].Event_SymbolChanged -= OnSymbolChange;
                    m_WheelCtrl.Wheels[i].Event_WheelStopping -= OnWheelStopped;
                }
            }
        }

        /// <summary>
        /// 轉輪轉動
        /// </summary>
        public void OnSymbolChange(int WheelIndex, int SymbolIndex, Symbol SymbolIcon)
        {
            var UIWidhet = SymbolIcon.GetComponent<UIWidget>();

            if (SymbolIcon.Info.Type == Symbol.Types.Scatter)
            {
                UIWidhet.depth = c_SYMBOL_SCATTER_DEPTH;
            }
            else if (SymbolIcon.Info.SpriteIndex == 0)
            {
                // The reference symbol is the next index on the same wheel, wrapping from 4 back
                // to 0, so five symbols per wheel (indices 0 to 4) are expected.
                var SymbolIndex_Previous = SymbolIndex + 1;

                if (SymbolIndex_Previous > 4)
                {
                    SymbolIndex_Previous = 0;
                }

                var UIWidgetOld = m_WheelCtrl.Wheels[WheelIndex].Symbols[SymbolIndex_Previous].GetComponent<UIWidget>();

                // A neighbour at depth 1 or lower puts this symbol at 2; otherwise this symbol
                // goes one below the neighbour. A neighbour at 5 gives 4, and a scatter neighbour
                // at 25 gives 24.
                if (UIWidgetOld.depth <= c_SYMBOL_NORMAL_DEPTH)
                {
                    UIWidhet.depth = 2;
                }
                else
                {
                    UIWidhet.depth = UIWidgetOld.depth - 1;
                }

            }
            else
            {
                UIWidhet.depth = c_SYMBOL_NORMAL_DEPTH;
            }
        }

        public void OnWheelStopped(int WheelIndex)
        {

        }
    }
}
