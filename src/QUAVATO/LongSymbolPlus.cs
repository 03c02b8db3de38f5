/*
 * Fakes tall symbols on a WheelEx reel: one visible cell stands for a block of SymbolHeight cells,
 * and the other cells in the block are hidden. Awake hooks the wheel's events. Each symbol change
 * extends or closes the current block, and a wheel result whose first symbol is a listed big
 * symbol records how many matching cells are still missing. A wheel stop resets that state.
 * m_NowPieceLength and m_MemoSymbolList carry the open block across calls, and when a normal
 * symbol arrives, or a result arrives mid-block, the block's cells are swapped for random fake
 * single symbols.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    // 假Symbol，假的常態化大圖
    [Serializable]
    public class BigSymbolItem
    {
        public int SymbolID;
        /// <summary>
        /// Number of reel cells one big symbol covers; OnSymbolChange closes a block once this many
        /// cells are counted.
        /// </summary>
        public int SymbolHeight = 2;
        public int SymbolWidth = 1;
        [NonSerialized]
        public int ResultSymbolNeedLength = 0;
    }

    public class LongSymbolPlus : MonoBehaviour
    {
        /// <summary>
        /// Random.Range's int overload excludes the max unless both ends are equal, in which case
        /// it returns the min, so the defaults of 10 and 10 always give 10.
        /// </summary>
        [SerializeField]
        int m_FakeSymbolIDRangeMin = 10;
        [SerializeField]
        int m_FakeSymbolIDRangeMax = 10;

        [SerializeField]
        SymbolSetting m_SymbolSetting;

        [Serializable]
        public class BigSymbolReorderableListTable : ReorderableList<BigSymbolItem>
        {
        }
        [Header("Big Symbol List")]
        public BigSymbolReorderableListTable BigSymbolList = new BigSymbolReorderableListTable();

        #region WheelSetting
        // 衍生自WheelEx相關物件
        private WheelEx m_Wheel;
        #endregion WheelSetting

        // 紀錄目前正在製作的大圖長度
        private int m_NowPieceLength;
        // 紀錄Symbol實質狀態是否已更換為結果
        private bool m_IsRealSymbolChange;
        // 紀錄正在被製作的大圖，這些大圖之後會被還原
        private DynamicList<SymbolEx> m_MemoSymbolList = new DynamicList<SymbolEx>();
        
        #region UnityMonoFunc
        private void Awake()
        {
            // Without a WheelEx on the same object, no events are hooked and the component does
            // nothing.
            m_Wheel = GetComponent<WheelEx>();
            if (m_Wheel == null)
                return;

            m_Wheel.Event_WheelStopped += OnWheelStop;
            m_Wheel.Event_GetWheelResult += OnGetWheelResult;
            m_Wheel.Event_SymbolChanged += OnSymbolChange;
            m_Wheel.Event_InitWheelResult += OnWheelInit;

            if (m_SymbolSetting == null)
            {
                m_SymbolSetting = GetComponentInParent<SymbolSetting>();
            }
        }

        private void OnDestroy()
        {
            if (m_Wheel != null)
            {
                m_Wheel.Event_WheelStopped -= OnWheelStop;
                m_Wheel.Event_GetWheelResult -= OnGetWheelResult;
                m_Wheel.Event_SymbolChanged -= OnSymbolChange;
                m_Wheel.Event_InitWheelResult -= OnWheelInit;
            }
        }
        #endregion UnityMonoFunc
        
        private void ResetLongSymbolInfoStatus()
        {
            for (int i = 0, iMax = BigSymbolList.Count; i < iMax; i++)
            {
                BigSymbolList[i].ResultSymbolNeedLength = 0;
            }
            m_NowPieceLength = 0;
        }

        #region AllEvent
        private void OnWheelInit(SlotGameEx.SymbolInfomation[] ResultAry, int WheelIndex)
        {
            // Replays every current cell, from the last index down, as a symbol change to build
            // the starting blocks; it passes the wheel's own index, not the event's.
            for (int i = m_Wheel.SymbolAmount - 1; i >= 0; i--)
            {
                OnSymbolChange(m_Wheel.WheelIndex, i, m_Wheel.SymbolAry[i]);
            }
        }

        private void OnWheelStop(int WheelIndex, SymbolEx[] ResultAry)
        {
            m_IsRealSymbolChange = false;
            ResetLongSymbolInfoStatus();
        }

        private void OnGetWheelResult(int WheelIndex, SlotGameEx.SymbolInfomation[] ResultAry)
        {
            BigSymbolItem BigSymbol = BigSymbolList.Find((BigSymbolItem bigSymbolItem) =>
            {
                return (bigSymbolItem.SymbolID == ResultAry[0].SymbolID);
            });
            if (BigSymbol != null)
            {
                int WheelCount = ResultAry.Length;
                // Counts down over the matching cells after the first. With SymbolHeight 3 and ID
                // 7, results 7,7,7 go 2, 1, 0 and stop with nothing missing, while 7,7,5 stop at
                // the mismatch with 1 missing.
                int NeedLengthCount = BigSymbol.SymbolHeight - 1;
                for (int i = 1; i < WheelCount; i++)
                {
                    if (ResultAry[i].SymbolID == BigSymbol.SymbolID)
                    {
                        NeedLengthCount--;
                        if (NeedLengthCount == 0)
                            break;
                    }
                    else
                        break;
                    if (i > BigSymbol.SymbolHeight)
                        break;
                }
                BigSymbol.ResultSymbolNeedLength = NeedLengthCount;

                // 這段碼用來修正 NeedLength>0，但 m_NowPieceLength==0 的問題
                // Case1 : 這是因為 GetResult 時輪帶其實還沒停下來。
                // Case2 : m_NowPieceLength 沒有歸零
                if (m_NowPieceLength > 0)
                {
                    // 狀況異常下校正
                    ChangeFakeBigToFakeSingle();
                    m_NowPieceLength = 0;
                }
            }

            // 在輪帶停下來後,標記主軸結果已經確認
            // 此時整體包含主帶以外，全部都是假的，全部都會先換成假Symbol
            // 也因為是假Symbol才會進行更換動作下面的這行才是關鍵
            // 讓原本OnGetResult中的 "if (Wheel.IsRealSymbolChange == false)" 不符合條件
            m_IsRealSymbolChange = true;
        }

        private void OnSymbolChange(int WheelIndex, int SymbolIndex, SymbolEx SymbolObj)
        {
            BigSymbolItem BigSymbol = BigSymbolList.Find((BigSymbolItem bigSymbolItem) =>
            {
                return (bigSymbolItem.SymbolID == SymbolObj.SymbolInfo.SymbolID);
            });
            //要放大Symbol
            if (BigSymbol != null)
            {
                //確認結果是否會有大圖
                if (BigSymbol.ResultSymbolNeedLength > 0)
                {
                    //找可能的大圖
                    for (int i = 0; i <= BigSymbol.ResultSymbolNeedLength; i++)
                    {
                        // Walks from the changed cell onward and wraps past the end. With need 2,
                        // index 4 and 5 cells, it visits 4, 0 and 1, hides 4 and 0, and turns 1
                        // into the big symbol.
                        int FindIndex = SymbolIndex + i;
                        //要確認是否超過最大那圖
                        if (FindIndex >= m_Wheel.SymbolAmount)
                        {
                            FindIndex = FindIndex % m_Wheel.SymbolAmount;
                        }
                        SymbolEx item = m_Wheel.SymbolAry[FindIndex];
                        m_MemoSymbolList.Add(item);
                        
                        //製作大圖，且大圖是結果物件
                        m_NowPieceLength++;
                        if (i == BigSymbol.ResultSymbolNeedLength)
                        {
                            SlotGameEx.SymbolInfomation BigResultInfo = m_SymbolSetting.CreateSymbolInfo(BigSymbol.SymbolID, 0);
                            item.Show();
                            item.ChangeSymbol(BigResultInfo);

                            // Clearing the need sends later changes of this ID down the fake-block
                            // path.
                            BigSymbol.ResultSymbolNeedLength = 0;
                            m_NowPieceLength = 0;
                            m_MemoSymbolList.Clear();
                        }
                        else
                            item.Hide();
                    }
                }
                //製作大圖，且大圖是假物件
                else
                {
                    // The first cell of a fake block stays visible, and the cells that follow in
                    // the same block are hidden.
                    if (m_NowPieceLength == 0)
                    {
                        SymbolObj.Show();
                    }
                    if (m_NowPieceLength > 0)
                    {
                        SymbolObj.Hide();
                    }
                    m_NowPieceLength++;
                    m_MemoSymbolList.Add(SymbolObj);
                }

                //下條切分線
                if (m_NowPieceLength >= BigSymbol.SymbolHeight)
                {
                    m_NowPieceLength = 0;
                    m_MemoSymbolList.Clear();
                }
            }
            //不是大圖就全部改成一堆小小的假圖
            else
            {
                // A normal symbol breaks any open block: its cells get random fake symbols and are
                // shown again.
                ChangeFakeBigToFakeSingle();
                SymbolObj.Show();
            }
        }
        #endregion AllEvent

        #region WheelFunc
        //一堆假圖醬成一顆假圖
        private void ChangeFakeBigToFakeSingle()
        {
            for (int i = 0, iMax = m_MemoSymbolList.Count; i < iMax; i++)
            {
                // Each cell gets its own random pick, so a former block turns into separate small
                // symbols.
                SlotGameEx.SymbolInfomation FakeInfo = m_SymbolSetting.CreateSymbolInfo(UnityEngine.Random.Range(m_FakeSymbolIDRangeMin, m_FakeSymbolIDRangeMax), 0);

                m_MemoSymbolList[i].Show();
                m_MemoSymbolList[i].ChangeSymbol(FakeInfo);
            }
            m_NowPieceLength = 0;
            m_MemoSymbolList.Clear();
        }
        #endregion WheelFunc
    }
}
