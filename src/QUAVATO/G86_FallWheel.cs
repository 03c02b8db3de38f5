/*
 * Animates one reel column in which burned symbols vanish and the symbols above drop into the
 * gaps. SetWheel loads the image slots from the real wheel and from the queued incoming symbols.
 * CalculusFallPoint works out which slot moves to which rest position, and BurnSymbol fades the
 * burned slots. StartFall runs the drop, reports the burned and wild positions to the show
 * controller, then calls back with m_ID. SetWheel and CalculusFallPoint must run before StartFall,
 * because the coroutine reads the map, dictionary and list that they create.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace QUAVATO
{
    public class G86_FallWheel : MonoBehaviour
    {
        const int VisibleSymbol2FallSymbolIndex = 3;//最下方可見圖標對應到掉落圖標index(在空值情況下才會使用)
        const int FallSymbol2SymbolIndex = -2;//最下方掉落圖標對應到圖標index(在被燃燒情況下才會使用)
        const int VisibleSymbolEndIndex = 3;//最下方圖標是從index幾開始的
        const int WildBottomSymbolID = 9;

        [SerializeField]
        int m_ID = 0;
        [SerializeField]
        UGUI_SymbolEx[] m_FallSymbolAry;
        [SerializeField]
        Image[] m_FallSymbolImageAry;
        [SerializeField]
        UGUI_WheelEx m_RealWheelCtrl;
        [SerializeField]
        UGUI_SymbolShowPrefabCtrl m_SymbolShowCtrl;

        /// <summary>
        /// Rest positions captured in Awake. ResetThis restores them and CalculusFallPoint uses
        /// them as landing targets.
        /// </summary>
        Vector3[] m_OriginalSymbolPos;
        /// <summary>
        /// Keys are the slots of symbols that must move, not where they land. FallingProcess
        /// removes each key once its symbol reaches the target.
        /// </summary>
        Dictionary<int, Vector3> m_Fall2Pos;//結束index,結束位置
        float m_fGravity = -9.8f;
        [SerializeField]
        float m_fMassValue = 10f;
        [SerializeField]
        float m_fBurnTime = 0.8f;
        /// <summary>
        /// A single velocity shared by every falling symbol; StartFall sets it to zero.
        /// </summary>
        float m_fVelocity;

        /// <summary>
        /// Holds slot indices that already include the VisibleSymbolEndIndex offset.
        /// </summary>
        List<int> m_NeedFadeOutSymbol;

        private void Awake()
        {
            m_OriginalSymbolPos = new Vector3[m_FallSymbolAry.Length];
            for(int index1 = 0; index1 < m_OriginalSymbolPos.Length; index1++)
            {
                m_OriginalSymbolPos[index1] = m_FallSymbolAry[index1].transform.localPosition;
            }
        }

        public void ResetThis()
        {
            for (int index = 0; index < m_FallSymbolAry.Length; index++)
            {
                m_FallSymbolAry[index].Show();
                m_FallSymbolAry[index].transform.localPosition = m_OriginalSymbolPos[index];
                m_FallSymbolImageAry[index].color = new Color(1f, 1f, 1f, 1f);
            }
        }

        /// <summary>
        /// Kept from SetWheel for ShowWild and FallingProcess. A value above zero at i marks a
        /// triggered wild in visible row i.
        /// </summary>
        int[] m_FeatureWildMap;
        public void SetWheel(int[] _featureWildMap, SlotGameEx.SymbolInfomation[] _readyToFallSymbolID)
        {
            // Slots are filled from the last one upward. The first loop places wheel symbols 3
            // down to 0, so wheel index i lands in slot Length-4+i.
            int visibleSymbolStartIndex = m_FallSymbolAry.Length - 1;
            m_FeatureWildMap = _featureWildMap;
            for (int index = VisibleSymbolEndIndex; index >= 0; index--)
            {
                // Wheel index i is checked against map entry i-1, so wheel 0 is never swapped and
                // the map needs at least three entries. A triggered wild is loaded as ID 9 and
                // stays hidden until ShowWild.
                if (index - 1 >= 0 && _featureWildMap[index - 1] > 0)
                {
                    //如果是轉換為觸發後Wild
                    SlotGameEx.SymbolInfomation info = new SlotGameEx.SymbolInfomation(SlotGameEx.SymbolType.Wild, WildBottomSymbolID, 1, 1);
                    m_FallSymbolAry[visibleSymbolStartIndex].ChangeSymbol(info);
                    m_FallSymbolAry[visibleSymbolStartIndex].Hide();
                }
                else
                {
                    //如果不是轉換為觸發後Wild(裡頭包括被觸發的一般絕症，與和會觸發的Wild一樣露在同一格上)
                    m_FallSymbolAry[visibleSymbolStartIndex].ChangeSymbol(m_RealWheelCtrl.GetSymbolEx(index).m_SymbolInfo);
                }
                visibleSymbolStartIndex--;
            }

            // Incoming symbols fill the slots above, starting from the end of the array. The loop
            // stops when either the array or the slots run out.
            for (int index = _readyToFallSymbolID.Length - 1; index >= 0
                && visibleSymbolStartIndex >= 0; visibleSymbolStartIndex--, index--)
            {
                //要掉下來的圖標
                m_FallSymbolAry[visibleSymbolStartIndex].ChangeSymbol(_readyToFallSymbolID[index]);
            }

            for (; visibleSymbolStartIndex >= 0; visibleSymbolStartIndex--)
            {
                //可能還有剩
                m_FallSymbolAry[visibleSymbolStartIndex].Hide();
            }
        }

        public void CalculusFallPoint(int[] _burnSymbolIndex)
        {
            // sourceAry[k] names the slot whose symbol ends up in slot k, and -1 means empty.
            int[] sourceAry = new int[m_FallSymbolAry.Length];
            m_Fall2Pos = new Dictionary<int, Vector3>();

            for (int index = 0; index < sourceAry.Length; index++)
            {
                sourceAry[index] = index;
            }

            m_NeedFadeOutSymbol = new List<int>();
            for (int index1 = 0; index1 < _burnSymbolIndex.Length; index1++)
            {
                // Burn index b is a visible row, so it clears slot b+3, which must lie inside the
                // array. Duplicate indices only repeat the fade entry.
                int index = _burnSymbolIndex[index1] + VisibleSymbolEndIndex;
                sourceAry[index] = -1;
                m_NeedFadeOutSymbol.Add(index);
            }

            // From the bottom visible slot upward, each empty slot pulls down the nearest filled
            // slot above it, which then becomes empty, so the gaps climb into the rows above. For
            // example, with six slots and burn [1], [0,1,2,3,-1,5] becomes [0,1,-1,2,3,5].
            for (int index = sourceAry.Length - 1; index >= VisibleSymbolEndIndex; index--)
            {
                if (sourceAry[index] >= 0)
                {
                    continue;
                }

                // If no slot above is filled, this slot stays -1.
                for (int index1 = index; index1 >= 0; index1--)
                {
                    if (sourceAry[index1] >= 0)
                    {
                        sourceAry[index] = sourceAry[index1];
                        sourceAry[index1] = -1;
                        break;
                    }
                }
            }

            // Only symbols whose slot changed get a target. In the example, symbol 3 goes to
            // position 4 and symbol 2 to position 3. Each source moves at most once, so Add never
            // meets a duplicate key.
            for (int index = 0; index < sourceAry.Length; index++)
            {
                if (sourceAry[index] >= 0 &&
                    (sourceAry[index] != index))
                {
                    m_Fall2Pos.Add(sourceAry[index], m_OriginalSymbolPos[index]);
                }
            }
        }

        public void BurnSymbol()
        {
            if (m_NeedFadeOutSymbol == null)
                return;
            // Tweens alpha from 1 to 0 over m_fBurnTime on each burned slot's image; ResetThis
            // restores full alpha.
            DOVirtual.Float(1f, 0f, m_fBurnTime,
                (float value) => {
                    for (int index = 0; index < m_NeedFadeOutSymbol.Count; index++)
                    {
                        m_FallSymbolImageAry[m_NeedFadeOutSymbol[index]].color = new Color(1f, 1f, 1f, value);
                    }
                });
        }

        public void ShowWild()
        {
            // Only a three-entry map is applied, and row i shows slot i+3.
            if (m_FeatureWildMap != null && m_FeatureWildMap.Length == VisibleSymbolEndIndex)
            {
                for (int index = 0; index < m_FeatureWildMap.Length; index++)
                {
                    if (m_FeatureWildMap[index] > 0)
                    {
                        //如果是觸發後的Wild需要顯示，原本隱藏是為了要給燃燒不知道隱藏用
                        m_FallSymbolAry[index + VisibleSymbolEndIndex].Show();
                    }
                }
            }
        }

        public void StartFall(System.Action<int> _callBack)
        {
            m_fVelocity = 0f;
            StartCoroutine(FallingProcess(_callBack));
        }

        IEnumerator FallingProcess(System.Action<int> _callBack)
        {
            //計算非空格下落
            while (m_Fall2Pos.Count > 0)
            {
                for (int index = 0; index < m_FallSymbolAry.Length; index++)
                {
                    // Each moving symbol that is still above its target adds gravity times mass
                    // times the fixed step to the shared velocity. With several symbols moving,
                    // the speed therefore grows once per symbol per step. For example, with a 0.02
                    // fixed step each addition is -1.96. The new y is clamped to the target, and
                    // the entry is removed on the following step.
                    if (m_Fall2Pos.ContainsKey(index) == true)
                    {
                        //使用自由落體的方式進行增加Y轉換座標
                        if (m_FallSymbolAry[index].transform.localPosition.y > m_Fall2Pos[index].y)
                        {
                            m_fVelocity += m_fGravity * Time.fixedDeltaTime * m_fMassValue;
                            Vector3 pos = m_FallSymbolAry[index].transform.localPosition;
                            pos.y += m_fVelocity;
                            m_FallSymbolAry[index].transform.localPosition = (pos.y < m_Fall2Pos[index].y) ? m_Fall2Pos[index] : pos;
                        }
                        else
                        {
                            m_Fall2Pos.Remove(index);
                        }
                    }
                }
                // Plays once, on the step where the last entry is removed. If nothing had to move,
                // the loop is skipped and no sound plays.
                if(m_Fall2Pos.Count == 0)
                {
                    SlotAudioManager.Instance.PlayOnce("symbol_fall_down", null, true);
                }
                yield return new WaitForFixedUpdate();
            }

            //顯示被燃燒的符號
            for (int index = 0; index < m_NeedFadeOutSymbol.Count; index++)
            {
                // Burned slot k maps to wheel index k-2; for example, slot 4 maps to wheel 2.
                // Negative results are skipped.
                int symbol_index = m_NeedFadeOutSymbol[index] + FallSymbol2SymbolIndex;
                if(symbol_index < 0)
                {
                    continue;
                }
                m_SymbolShowCtrl.SetTargetSymbolShowInfo(m_ID, symbol_index, m_RealWheelCtrl.GetSymbolEx(symbol_index));
            }

            for(int index = 0; index < m_FeatureWildMap.Length; index++)
            {
                if(m_FeatureWildMap[index] > 0)
                {
                    // Wild row i is offset by the wheel's out-of-top count to get its wheel index.
                    int symbol_index = index + m_RealWheelCtrl.OutOfTopSymbolAmount;
                    //觸發後的Wild在停輪後就會清除變成絕症顯示，因此可參與顯示計算
                    m_SymbolShowCtrl.SetTargetSymbolShowInfo(m_ID, symbol_index, m_RealWheelCtrl.GetSymbolEx(symbol_index));
                }
            }

            // m_ID tells the listener which column has finished.
            if (_callBack != null)
            {
                _callBack(m_ID);
            }
        }
    }
}
