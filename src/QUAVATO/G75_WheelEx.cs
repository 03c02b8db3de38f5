/*
 * A reel that carries a red gem marker for each symbol slot. When symbols scroll down or right,
 * the gems move with them. New fake symbols entering at slot 0 may light a random gem outside free
 * game, and real result symbols take their gem state from a queue filled by SetGemResult.
 * Scrolling up or left moves only the symbols.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    [ExecuteInEditMode]
    public class G75_WheelEx : UGUI_WheelEx
    {
        [SerializeField] GameObject[] m_RedGem = null;
        [HideInInspector] public bool m_bIsFreeGame;

        /// <summary>
        /// One entry is dequeued for each real symbol that enters at slot 0; once the queue is
        /// empty, new real symbols stay unlit.
        /// </summary>
        Queue<int> m_GemResultQueue = new Queue<int>();
        public void SetGemResult(short[] _result)
        {
            m_GemResultQueue.Clear();
            // Array.Reverse works in place, so the caller's array ends up reversed. The last
            // element given is the first dequeued.
            System.Array.Reverse(_result);
            for (int i = 0; i < _result.Length; i++)
            {
                m_GemResultQueue.Enqueue(_result[i]);
            }
        }

        /// <summary>
        /// The index is the slot index in m_SymbolAryUGUI; the array must have a gem for every
        /// slot.
        /// </summary>
        public void HideorShowGem(int _index, bool _actvie)
        {
            m_RedGem[_index].SetActive(_actvie);
        }

        protected override void PassTheSymbol(SlotGameEx.SymbolInfomation _info = null)
        {
            m_ThisLocalPosition -= m_RotationDistance;
            m_ThisTransform.localPosition = m_ThisLocalPosition;

            switch (m_Direction)
            {
                case SlotGameEx.RotateDirection.Down:
                case SlotGameEx.RotateDirection.Right:
                    // Walks from the last slot down, so each slot copies from the one before it
                    // before that one is overwritten.
                    for (int i = m_SymbolAryUGUI.Length - 1; i >= 0; i--)
                    {
                        if (i != 0)
                        {
                            m_SymbolAryUGUI[i].ChangeSymbol(m_SymbolAryUGUI[i - 1].m_SymbolInfo);
                            // Each gem state moves down one slot with its symbol, lit or unlit.
                            m_RedGem[i].SetActive(m_RedGem[i - 1].activeSelf);
                            // Clears the source slot, so slot 0 starts unlit before its new symbol
                            // decides whether to light.
                            m_RedGem[i - 1].SetActive(false);

                        }
                        else if (_info == null)
                        {
                            m_SymbolAryUGUI[i].ChangeSymbol(GetNextFakeSymbol());
                            // The upper bound of the int Range is exclusive, so values run from 0
                            // to 4 and a gem lights with 1 in 5 odds.
                            int random = UnityEngine.Random.Range(0, 5);
                            if (random == 0 && m_bIsFreeGame == false)
                            {
                                m_RedGem[i].SetActive(true);
                            }
                        }
                        else
                        {
                            m_SymbolAryUGUI[i].ChangeSymbol(_info);
                            if (m_GemResultQueue.Count != 0)
                            {
                                int result = m_GemResultQueue.Dequeue();
                                // Only the value 1 lights the gem; any other value leaves it off.
                                if (result == 1)
                                {
                                    m_RedGem[i].SetActive(true);
                                }
                            }
                        }
                    }
                    break;

                // This direction shifts symbols only; gem states stay in their slots.
                case SlotGameEx.RotateDirection.Up:
                case SlotGameEx.RotateDirection.Left:
                    for (int i = 0; i < m_SymbolAryUGUI.Length; i++)
                    {
                        if (i != m_SymbolAryUGUI.Length - 1)
                        {
                            m_SymbolAryUGUI[i].ChangeSymbol(m_SymbolAryUGUI[i + 1].m_SymbolInfo);
                        }
                        else
                        {
                            if (_info == null)
                            {
                                m_SymbolAryUGUI[i].ChangeSymbol(GetNextFakeSymbol());
                            }
                            else
                            {
                                m_SymbolAryUGUI[i].ChangeSymbol(_info);
                            }
                        }

                    }
                    break;

            }
        }
    }
}
