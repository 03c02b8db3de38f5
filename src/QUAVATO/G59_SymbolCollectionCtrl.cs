/*
 * Drives a row of collection symbols. InitCounting sets the current index, marks the next
 * spin-count items as pre-closing and darkens every item before the start index. Each CountDown
 * plays a sound, bursts the current item and moves on one. ResetAll restores every item and sets
 * the index back to -1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO {
    public class G59_SymbolCollectionCtrl : MonoBehaviour {
        private const int MAX_INDEX = 10;

        [SerializeField]
        private G59_SymbolCollectionObj[] m_SymbolItemAry;

        private int m_CurrentSymbolIndex = -1;

        public void InitCounting(int _spinTime, int _startIndex = 0) {
            m_CurrentSymbolIndex = _startIndex;
            CheckPreClose(_spinTime);

            for(int i = 0; i < _startIndex; i++) {
                m_SymbolItemAry[i].SetSymbolDark();
            }
        }

        public void CountDown() {
            if (m_CurrentSymbolIndex > MAX_INDEX)
                return;

            SlotAudioManager.Instance.PlayOnce("symbol_burst");
            m_SymbolItemAry[m_CurrentSymbolIndex].PlayChangeAnim();
            m_CurrentSymbolIndex++;
        }

        public void CheckPreClose(int _spinTime) {
            if (m_CurrentSymbolIndex > MAX_INDEX)
                return;

            // Example: index 3 and spinTime 2 pre-close items 3 and 4.
            for(int i = m_CurrentSymbolIndex; i < m_CurrentSymbolIndex + _spinTime; i++) { 
                m_SymbolItemAry[i].PreClose();
            }
        }

        public void ResetAll() {
            m_CurrentSymbolIndex = -1;

            for (int i = 0; i < m_SymbolItemAry.Length; i++) {
                m_SymbolItemAry[i].ResetItem();
            }
        }
    }
}
