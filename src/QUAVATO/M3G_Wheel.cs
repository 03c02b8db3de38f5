/*
 * Controls one column of symbols held in two fixed arrays: top symbols, which feed falls, and
 * visible symbols. Init captures every symbol's local position; these serve as fall targets and
 * reset positions. Slots below m_iTopSymVsblMinIndex and m_iVsblSymUsingMinIndex are unused and
 * get parked at m_ReadyToFallPos. SpinFallSymbol drops every used symbol in a staggered sequence.
 * ReadyToEliminate, EliminateSymbols and EliminateFallSymbol mark removed symbols and let the
 * remaining ones fill the gaps. Each started fall hooks SymbolFallenEvent, and
 * Event_SymbolAllFallen fires once the expected number have stopped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QUAVATO.GenericGameDataSet;

namespace QUAVATO
{
    public class M3G_Wheel : MonoBehaviour
    {
        /// <summary>
        /// Raised from SymbolFallenEvent when m_iSymbolStopCount reaches m_iFallingSymbolAmount.
        /// </summary>
        [SerializeField] public System.Action<M3G_Wheel> Event_SymbolAllFallen;

        [SerializeField] protected M3G_Symbol[] m_TopSymbolAry;
        [SerializeField] protected M3G_Symbol[] m_VsblSymbolAry;

        [SerializeField] protected Vector3 m_ReadyToFallPos;
        /// <summary>
        /// Filled by Init, which must run before any fall or reset reads these arrays.
        /// </summary>
        protected Vector3[] m_aTopSymbolOrinPos;
        protected Vector3[] m_aVsblSymbolOrinPos;

        /// <summary>
        /// First used slot in each array; entries below these indexes are unused.
        /// </summary>
        public short m_iTopSymVsblMinIndex;
        public short m_iVsblSymUsingMinIndex;

        protected short m_iFallingSymbolAmount;
        protected short m_iSymbolStopCount;

        /// <summary>
        /// Per-slot occupancy during an elimination: 1 holds a symbol and 0 is empty. The visible
        /// array is indexed relative to m_iVsblSymUsingMinIndex.
        /// </summary>
        protected short[] m_aTopFallSimulate;
        protected short[] m_aVsblFallSimulate;

        public virtual void Init()
        {
            m_aVsblSymbolOrinPos = new Vector3[m_VsblSymbolAry.Length];
            m_aTopSymbolOrinPos = new Vector3[m_TopSymbolAry.Length];
            for (int i = 0; i < m_VsblSymbolAry.Length; i++)
            {
                m_aVsblSymbolOrinPos[i] = m_VsblSymbolAry[i].transform.localPosition;
            }
            for (int i = 0; i < m_TopSymbolAry.Length; i++)
            {
                m_aTopSymbolOrinPos[i] = m_TopSymbolAry[i].transform.localPosition;
            }
        }

        public virtual void SetAllSymbolToReady()
        {
            for (int i = 0; i < m_VsblSymbolAry.Length; i++)
            {
                m_VsblSymbolAry[i].transform.localPosition = m_ReadyToFallPos;
            }
            for (int i = 0; i < m_TopSymbolAry.Length; i++)
            {
                m_TopSymbolAry[i].transform.localPosition = m_ReadyToFallPos;
            }
        }

        public virtual void SetUnvisibleSymbolToReady()
        {
            // Only the unused slots below the minimum indexes are parked.
            for (int i = 0; i < m_iVsblSymUsingMinIndex; i++)
            {
                m_VsblSymbolAry[i].transform.localPosition = m_ReadyToFallPos;
            }
            for (int i = 0; i < m_iTopSymVsblMinIndex; i++)
            {
                m_TopSymbolAry[i].transform.localPosition = m_ReadyToFallPos;
            }
        }

        public virtual void ChangeAllSymbol(M3G_SymbolSetting.SymbolSettingInfo[] _prefalls, M3G_SymbolSetting.SymbolSettingInfo[] _symbols)
        {
            // Entries go to consecutive used slots starting at the minimum index. Copying stops
            // when either side runs out, so slots left uncovered keep their old data.
            for (int i = m_iTopSymVsblMinIndex, j = 0; i < m_TopSymbolAry.Length && j < _prefalls.Length; j++, i++)
            {
                m_TopSymbolAry[i].ChangeSymbol(_prefalls[j]);
            }
            for (int i = m_iVsblSymUsingMinIndex, j = 0; i < m_VsblSymbolAry.Length && j < _symbols.Length; i++, j++)
            {
                m_VsblSymbolAry[i].ChangeSymbol(_symbols[j]);
            }
        }

        /// <summary>
        /// Symbols never change array slot during a fall; only their positions move. This puts each
        /// symbol back at its captured position and loads new data, so slot order and screen order
        /// agree again. Visible symbols are made opaque at once.
        /// </summary>
        public virtual void ResetAfterEliminateFall(M3G_SymbolSetting.SymbolSettingInfo[] _prefalls, M3G_SymbolSetting.SymbolSettingInfo[] _symbols)
        {
            for (int i = m_iVsblSymUsingMinIndex, j = 0; i < m_VsblSymbolAry.Length && j < _symbols.Length; i++, j++)
            {
                m_VsblSymbolAry[i].ChangeSymbol(_symbols[j]);
                m_VsblSymbolAry[i].transform.localPosition = m_aVsblSymbolOrinPos[i];
                m_VsblSymbolAry[i].Appear(true);
            }
            for (int i = 0; i < m_TopSymbolAry.Length; i++)
            {
                // Only used top slots receive new data, but every top symbol is repositioned.
                if (i >= m_iTopSymVsblMinIndex && (i - m_iTopSymVsblMinIndex) < _prefalls.Length)
                {
                    m_TopSymbolAry[i].ChangeSymbol(_prefalls[i - m_iTopSymVsblMinIndex]);
                }
                m_TopSymbolAry[i].transform.localPosition = m_aTopSymbolOrinPos[i];
            }
        }

        #region "FreeGame Fall Animation"
        /// <summary>
        /// Loads only the unused top slots below m_iTopSymVsblMinIndex. Positive entries are symbol
        /// IDs, and other entries leave the slot unchanged. The method returns whether any slot
        /// changed. _readyFall needs at least m_iTopSymVsblMinIndex entries.
        /// </summary>
        public virtual bool ChangeFallSymbol(short[] _readyFall)
        {
            bool doFall = false;
            for (int i = 0; i < m_iTopSymVsblMinIndex; i++)
            {
                if (_readyFall[i] > 0)
                {
                    M3G_SymbolSetting.SymbolSettingInfo tmpSymbolInfo = M3G_SymbolSetting.Instance.CreateSymbolInfoByID(_readyFall[i]);
                    m_TopSymbolAry[i].ChangeSymbol(tmpSymbolInfo);
                    doFall = true;
                }
            }
            return doFall;
        }
        #endregion

        #region EliminateFall
        public virtual void ReadyToEliminate()
        {
            // Must run before EliminateSymbols and EliminateFallSymbol; every top slot and every
            // used visible slot starts as occupied.
            m_aTopFallSimulate = new short[m_TopSymbolAry.Length];
            m_aVsblFallSimulate = new short[m_VsblSymbolAry.Length - m_iVsblSymUsingMinIndex];
            for (int i = 0; i < m_aTopFallSimulate.Length; i++)
            {
                m_aTopFallSimulate[i] = 1;
            }
            for (int i = 0; i < m_aVsblFallSimulate.Length; i++)
            {
                m_aVsblFallSimulate[i] = 1;
            }
        }

        public virtual void EliminateSymbols(short[] _pos, bool _recovery)
        {
            // _pos is aligned from its end: its last entry maps to the last used visible slot, so
            // a 5-entry _pos against 4 used slots ignores _pos[0]. Passing _recovery true hides
            // symbols instantly.
            for (int i = _pos.Length - 1, j = m_aVsblFallSimulate.Length - 1; i >= 0 && j >= 0; i--, j--)
            {
                if (_pos[i] > 0)
                {
                    m_aVsblFallSimulate[j] = 0;
                    m_VsblSymbolAry[j + m_iVsblSymUsingMinIndex].Disappear(_recovery);
                }
            }
        }

        public virtual void SpinFallSymbol(M3G_FallingParam _param, float _interval)
        {
            // Example: 5 visible slots with minimum index 1 and 3 top slots with minimum index 1
            // expect 4 + 2 = 6 stops.
            m_iFallingSymbolAmount = (short)(m_VsblSymbolAry.Length - m_iVsblSymUsingMinIndex + m_TopSymbolAry.Length - m_iTopSymVsblMinIndex);
            m_iSymbolStopCount = 0;
            StartCoroutine(FallSymbolProcess(_param, _interval));
        }

        protected virtual System.Collections.IEnumerator FallSymbolProcess(M3G_FallingParam _param, float _interval)
        {
            // Visible symbols start from the highest index down, one every _interval seconds,
            // before any top symbol.
            for (int pos = m_VsblSymbolAry.Length - 1; pos >= m_iVsblSymUsingMinIndex; pos--)
            {
                m_VsblSymbolAry[pos].StartFalling(_param, m_aVsblSymbolOrinPos[pos]);
                m_VsblSymbolAry[pos].Event_Fallen += SymbolFallenEvent;
                yield return new WaitForSeconds(_interval);
            }
            for (int pos = m_TopSymbolAry.Length - 1; pos >= 0; pos--)
            {
                // Top symbols fall without braking. All of them move, but only those at or above
                // m_iTopSymVsblMinIndex are subscribed, which matches the count set in
                // SpinFallSymbol.
                m_TopSymbolAry[pos].StartFalling(_param, m_aTopSymbolOrinPos[pos], false);
                if (pos >= m_iTopSymVsblMinIndex)
                {
                    m_TopSymbolAry[pos].Event_Fallen += SymbolFallenEvent;
                }
                yield return new WaitForSeconds(_interval);
            }
        }

        /// <summary>
        /// Each empty visible slot, scanned from the highest index, takes the nearest occupied slot
        /// with a smaller index. That source then becomes empty and is filled later in the same
        /// scan. Example: occupancy [1,0,1,0] sends slot 2 to slot 3 and slot 0 to slot 2; slots 1
        /// and 0 are then filled from the top array.
        /// </summary>
        public virtual bool EliminateFallSymbol(M3G_FallingParam _param)
        {
            bool doFall = false;
            m_iFallingSymbolAmount = 0;
            m_iSymbolStopCount = 0;
            for (int i = m_aVsblFallSimulate.Length - 1; i >= 0; i--)
            {
                if (m_aVsblFallSimulate[i] == 0)
                {
                    bool find = false;
                    for (int j = i - 1; j >= 0; j--)
                    {
                        if (m_aVsblFallSimulate[j] > 0)
                        {
                            m_aVsblFallSimulate[j] = 0;
                            m_VsblSymbolAry[j + m_iVsblSymUsingMinIndex].StartFalling(_param, m_aVsblSymbolOrinPos[i + m_iVsblSymUsingMinIndex]);
                            m_VsblSymbolAry[j + m_iVsblSymUsingMinIndex].Event_Fallen += SymbolFallenEvent;

                            m_iFallingSymbolAmount += 1;

                            m_aVsblFallSimulate[i] = 1;
                            find = true;
                            doFall = true;
                            break;
                        }
                    }
                    // With no visible symbol left before the hole, the highest-index occupied top
                    // symbol falls into the visible slot, with braking.
                    if (find == false)
                    {
                        for (int j = m_aTopFallSimulate.Length - 1; j >= 0; j--)
                        {
                            if (m_aTopFallSimulate[j] > 0)
                            {
                                m_aTopFallSimulate[j] = 0;
                                m_TopSymbolAry[j].StartFalling(_param, m_aVsblSymbolOrinPos[i + m_iVsblSymUsingMinIndex]);
                                m_TopSymbolAry[j].Event_Fallen += SymbolFallenEvent;

                                m_iFallingSymbolAmount += 1;

                                m_aVsblFallSimulate[i] = 1;
                                doFall = true;
                                break;
                            }
                        }
                    }
                }
            }
            // Used top slots are compacted the same way, without braking; top symbols already
            // taken for visible holes count as empty here.
            for (int i = m_aTopFallSimulate.Length - 1; i >= m_iTopSymVsblMinIndex; i--)
            {
                if (m_aTopFallSimulate[i] == 0)
                {
                    for (int j = i - 1; j >= 0; j--)
                    {
                        if (m_aTopFallSimulate[j] > 0)
                        {
                            m_aTopFallSimulate[j] = 0;
                            m_TopSymbolAry[j].StartFalling(_param, m_aTopSymbolOrinPos[i], false);
                            m_TopSymbolAry[j].Event_Fallen += SymbolFallenEvent;

                            m_iFallingSymbolAmount += 1;

                            m_aTopFallSimulate[i] = 1;
                            doFall = true;
                            break;
                        }
                    }
                }
            }
            // When this returns false, no handler was added and the expected count is 0, so
            // Event_SymbolAllFallen is not raised for this call.
            return doFall;
        }

        protected virtual void SymbolFallenEvent(M3G_Symbol _symbol)
        {
            // Removing the handler on landing makes a later batch count this symbol only once.
            _symbol.Event_Fallen -= SymbolFallenEvent;
            m_iSymbolStopCount += 1;

            if (m_iSymbolStopCount >= m_iFallingSymbolAmount)
            {
                if (Event_SymbolAllFallen != null)
                {
                    Event_SymbolAllFallen(this);
                }
            }
        }
        #endregion

        #region Symbol Getter
        public M3G_Symbol GetTopSymbol(int _symbolIndex, bool _byVisible)
        {
            M3G_Symbol returnVal = null;
            if (_byVisible == true)
            {
                // Visible mode shifts the index by m_iTopSymVsblMinIndex; an index past the end
                // returns null.
                if (_symbolIndex + m_iTopSymVsblMinIndex < m_TopSymbolAry.Length)
                {
                    returnVal = m_TopSymbolAry[_symbolIndex + m_iTopSymVsblMinIndex];
                }
            }
            else {
                if (_symbolIndex < m_TopSymbolAry.Length)
                {
                    returnVal = m_TopSymbolAry[_symbolIndex];
                }
            }
            return returnVal;
        }

        public M3G_Symbol GetVsblSymbol(int _symbolIndex)
        {
            M3G_Symbol returnVal = null;
            // The index is relative to the first used visible slot; an index past the end returns
            // null.
            if (_symbolIndex + m_iVsblSymUsingMinIndex < m_VsblSymbolAry.Length)
            {
                returnVal = m_VsblSymbolAry[_symbolIndex + m_iVsblSymUsingMinIndex];
            }
            return returnVal;
        }
        #endregion


        private void OnDestroy()
        {
            // Detaches from every symbol, used or not, so none calls back into a destroyed wheel.
            for (int i = 0; i < m_VsblSymbolAry.Length; i++)
            {
                m_VsblSymbolAry[i].Event_Fallen -= SymbolFallenEvent;
            }
            for (int i = 0; i < m_TopSymbolAry.Length; i++)
            {
                m_TopSymbolAry[i].Event_Fallen -= SymbolFallenEvent;
            }
        }
    }
}
