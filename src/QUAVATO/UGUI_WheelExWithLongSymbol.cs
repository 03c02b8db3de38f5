/*
 * Extends the reel so symbols listed in m_LongSymbolList can span several cells: a MainID head
 * followed by AirID filler cells, SymbolZise cells in all. While spinning, PassTheSymbol tracks a
 * head that has entered, turns the following entering cells into AirID, and swaps stray filler
 * cells for random IDs. When results arrive, OnGetResult measures the filler run at the front of
 * the result. The first stopping step of Rotation then either draws the rest of that long symbol
 * into the top cells or replaces the filler with random IDs. m_CurrentHandle and m_iCurrentCount
 * carry the long symbol in progress between these methods and across spins.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace QUAVATO
{
    public class UGUI_WheelExWithLongSymbol : UGUI_WheelEx
    {
        /// <summary>
        /// SymbolZise counts every cell, head included. Example: 3 means one MainID cell and two
        /// AirID cells.
        /// </summary>
        [Serializable]
        public class LongSymbolInfo
        {
            public int MainID;
            public int AirID;
            public int SymbolZise = 2;
        }

        [SerializeField] private SymbolSetting m_SymbolSetting;
        [SerializeField] private bool m_bHaveLongSymbol = true;
        /// <summary>
        /// Random replacement IDs come from Random.Range(min, max), whose int form excludes max, so
        /// the defaults give 15 to 19.
        /// </summary>
        [SerializeField] private int m_iRandMaxID = 20;
        [SerializeField] private int m_iRandMinID = 15;

        [Serializable]
        public class LongSymbolReorderableListTable : ReorderableList<LongSymbolInfo>
        {
        }
        [SerializeField] private LongSymbolReorderableListTable m_LongSymbolList = new LongSymbolReorderableListTable();

        /// <summary>
        /// Number of AirID entries at the start of the result array passed to OnGetResult.
        /// </summary>
        private int m_iResultButtonAirAmont;
        private SlotGameEx.SymbolInfomation[] m_CurrentResult;

        /// <summary>
        /// Long symbol currently being drawn, with m_iCurrentCount cells already placed; null when
        /// none is.
        /// </summary>
        LongSymbolInfo m_CurrentHandle;
        private int m_iCurrentCount;
        /// <summary>
        /// Long symbol whose filler opens the result, or null.
        /// </summary>
        LongSymbolInfo m_ResultNeedInfo;
        /// <summary>
        /// The same array that was passed to Event_GetWheelResult, which is the one Stop queued;
        /// Rotation may rewrite its filler entries.
        /// </summary>
        SlotGameEx.SymbolInfomation[] m_Result;
        private void Start()
        {
            // Subscribes only when long symbols are enabled; OnDestroy checks the same flag so the
            // unsubscribe matches.
            if (m_bHaveLongSymbol)
            {
                this.Event_GetWheelResult += OnGetResult;
            }
        }

        private void OnDestroy()
        {
            if (m_bHaveLongSymbol)
            {
                this.Event_GetWheelResult -= OnGetResult;
            }
        }

        private void OnGetResult(int _index, SlotGameEx.SymbolInfomation[] _infoAry)
        {
            // Example: IDs [air, air, main, X] give a count of 2 with m_ResultNeedInfo set, while
            // a leading head or non-long entry returns with a count of 0 and null.
            m_iResultButtonAirAmont = 0;
            m_ResultNeedInfo = null;
            m_Result = _infoAry;
            for (int i = 0; i < _infoAry.Length; i++)
            {
                var _item = m_LongSymbolList.Find(obj=> obj.AirID == _infoAry[i].SymbolID || obj.MainID == _infoAry[i].SymbolID);
                if (_item == null)
                {
                    // The scan stops at the first entry not in the list, and the values counted so
                    // far remain.
                    return;
                }
                else
                {
                    if(_item.MainID == _infoAry[i].SymbolID)
                    {
                        return;
                    }
                    m_ResultNeedInfo = _item;
                    m_iResultButtonAirAmont++;
                }
            }

        }

        public override void SetResultWheelSymbolAry(SlotGameEx.SymbolInfomation[] _infoAry)
        {
            base.SetResultWheelSymbolAry(_infoAry);
            if (m_bHaveLongSymbol)
            {
                m_CurrentHandle = null;
                m_iCurrentCount = 0;
                // Counts the run of long-symbol cells that ends at cell 0, walking from the last
                // cell down and resetting on any other symbol; m_CurrentHandle ends as the lookup
                // for cell 0. Example: [air, main, X] gives a count of 2.
                for (int i = _infoAry.Length -1; i >= 0; i--)
                {
                    var _searchID = _infoAry[i].SymbolID;
                    m_CurrentHandle = m_LongSymbolList.Find(item => item.MainID == _searchID || item.AirID == _searchID);
                    if (m_CurrentHandle != null)
                    {
                        m_iCurrentCount++;
                    }
                    else
                    {
                        m_iCurrentCount = 0;
                    }
                }
            }
        }

        #region 實做轉動中的狀態

        protected override IEnumerator Rotation()
        {
            while (m_Status == Status.Rotating || m_Status == Status.ReadyToStop)
            {
                RotationMove();

                if (CheckOverSymbolChangingPos()) //當物件移動使他的位置低於最下方界線時
                {
                    PassTheSymbol();
                }

                yield return new WaitForFixedUpdate();
                
                if (m_Status == Status.Stopping)
                {
                    break;
                }
            }//輪子開始停止的命令

            //在慢慢旋轉的時候檢查順移坐標，（重轉5圈）
            bool _firstResultChange = true;
            while (m_Status == Status.Stopping)
            {
                if (m_ResultQueue.Count == 0)
                    break;
                
                #region LongSymbol
                
                // Runs once, on the first stopping step, before any result is dequeued.
                if (_firstResultChange && m_bHaveLongSymbol)
                {

                    _firstResultChange = false;
                    // A long symbol still being drawn at the top has its first m_iCurrentCount
                    // cells replaced with random IDs.
                    if (m_iCurrentCount > 0)
                    {
                        for (int i = 0; i < m_iCurrentCount; i++)
                        {
                            m_SymbolAryUGUI[i].ChangeSymbol(m_SymbolSetting.CreateSymbolInfo(Random.Range(m_iRandMinID,m_iRandMaxID), 0));
                        }
                        m_iCurrentCount = 0;
                        m_CurrentHandle = null;
                    }

                    if (m_ResultNeedInfo != null)
                    {

                        int _needAmount = 0;
                        // Cells of the long symbol that the result does not cover. Example: size 3
                        // with one filler cell in the result gives 2.
                        var _idealResult = m_ResultNeedInfo.SymbolZise - m_iResultButtonAirAmont;  
                        // Counts the top off-screen cells that come before the first long-symbol
                        // cell.
                        for (int i=0;i< base.OutOfTopSymbolAmount;i++)
                        {
                            var _topSymbolID = m_SymbolAryUGUI[i].m_SymbolInfo.SymbolID;
                            LongSymbolInfo _checkHandle = m_LongSymbolList.Find(info => info.AirID == _topSymbolID || info.MainID == _topSymbolID);
                            if (_checkHandle == null)
                            {
                                _needAmount++;
                                continue;
                            }
                            break;
                        }

                        // Not enough room above: the result's filler entries become random IDs and
                        // the queue is rebuilt from m_Result in the same order Stop used.
                        if (_idealResult > _needAmount)
                        {
                            for (int i = 0; i < m_iResultButtonAirAmont; i++)
                            {
                                m_Result[i] = m_SymbolSetting.CreateSymbolInfo(Random.Range(m_iRandMinID, m_iRandMaxID), 0);
                            }
                            m_ResultQueue.Clear();
                            for (int i = 0, len = m_Result.Length; i < len; ++i)
                            {
                                m_ResultQueue.Enqueue(m_Result[i]);
                            }
                        }
                        else
                        {
                            // Enough room: cells 0 through ideal-2 get AirID and cell ideal-1 gets
                            // MainID. Example: ideal 2 puts AirID in cell 0 and MainID in cell 1.
                            for (int i = 0; i < _idealResult; i++)
                            {
                                if (i != _idealResult - 1)
                                {
                                    m_SymbolAryUGUI[i].ChangeSymbol(m_SymbolSetting.CreateSymbolInfo(m_ResultNeedInfo.AirID, 0));
                                }
                                else
                                {
                                    m_SymbolAryUGUI[i].ChangeSymbol(m_SymbolSetting.CreateSymbolInfo(m_ResultNeedInfo.MainID, 0));
                                }
                            }
                        }

                    }

                    // Recounts over the result array. PassTheSymbol reads these values only while
                    // Rotating or ReadyToStop, so they carry over into the next spin.
                    for(int i = 0;i<m_Result.Length;i++)
                    {
                        var _searchID = m_Result[i].SymbolID;
                        m_CurrentHandle = m_LongSymbolList.Find(item => item.MainID == _searchID || item.AirID == _searchID);
                        if (m_CurrentHandle != null)
                        {
                            m_iCurrentCount++;
                        }
                        else
                        {
                            m_iCurrentCount = 0;
                        }
                    }

                }
                
                #endregion
                
                RotationMove();

                if (CheckOverSymbolChangingPos()) //當物件移動使他的位置低於最下方界線時
                {
                    var symbolSwitch = m_ResultQueue.Dequeue();
                    PassTheSymbol(symbolSwitch);
                }

                yield return new WaitForFixedUpdate();
            }//由大盤開始剎車(假消耗Queue)

            //wheel迴轉完成,進入停止狀態
            StartCoroutine(BreakAndBound());
        }

        /// <summary>
        /// Works on cell 0, the cell the base class fills for Down and Right. It acts only while
        /// Rotating or ReadyToStop, so result symbols fed while Stopping are left as they are.
        /// </summary>
        protected override void PassTheSymbol(SlotGameEx.SymbolInfomation _info = null)
        {
            base.PassTheSymbol(_info);

            if (m_bHaveLongSymbol)
            {
                var _passSymbol = m_SymbolAryUGUI[0];
                int _topSymbolID = m_SymbolAryUGUI[0].m_SymbolInfo.SymbolID;

                if (WheelStatus == Status.Rotating || WheelStatus == Status.ReadyToStop)
                {
                    // While continuing a head, each pass turns the entering cell into AirID until
                    // SymbolZise cells are drawn. Example: size 3 gives the head and then two
                    // filler cells, after which tracking resets.
                    if (m_CurrentHandle != null && m_iCurrentCount < m_CurrentHandle.SymbolZise)
                    {
                        _passSymbol.ChangeSymbol(m_SymbolSetting.CreateSymbolInfo(m_CurrentHandle.AirID, 0));
                        m_iCurrentCount++;
                        if (m_iCurrentCount >= m_CurrentHandle.SymbolZise)
                        {
                            m_CurrentHandle = null;
                            m_iCurrentCount = 0;
                        }
                    }
                    else
                    {
                        LongSymbolInfo _tmpHandle = m_LongSymbolList.Find(info => info.AirID == _topSymbolID || info.MainID == _topSymbolID);

                        // A symbol that is not a long symbol needs no change.
                        if (_tmpHandle == null)
                            return;

                        if (_tmpHandle.MainID == _topSymbolID)
                        {
                            m_CurrentHandle = _tmpHandle;
                            m_iCurrentCount = 1;
                        }
                        else
                        {
                            // Filler that has no tracked head is replaced with a random ID.
                            _passSymbol.ChangeSymbol(m_SymbolSetting.CreateSymbolInfo(Random.Range(m_iRandMinID, m_iRandMaxID), 0));
                        }
                    }
                }
            }
        }


        #endregion
    }
}
