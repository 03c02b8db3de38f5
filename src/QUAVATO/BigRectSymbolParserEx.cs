/*
 * Detects runs of matching "big rectangle" symbols on the reels and merges each rectangle into one
 * displayed symbol. Each reel's Event_SymbolChanged feeds OnSymbolChange, which keeps a per-reel
 * BigRectSymbolStatus counting consecutive matches and hiding them as they arrive. When a run and
 * the runs of the neighbouring reels are all complete, ShowCenterPointBigRectSymbol shows one
 * symbol and raises ShowBigRectSymbol. A broken run is redrawn with random IDs. Init must run
 * before any symbol event, because it allocates the per-reel state and subscribes to the reels.
 * CreatBigRectGroupInfo runs when the wheel controller finishes and rebuilds a grid that maps
 * every cell to the cell anchoring the symbol that covers it.
 */
using System.Collections.Generic;
using UnityEngine;
using QUAVATO;

namespace QUAVATO
{
    public class BigRectSymbolParserEx : MonoBehaviour
    {
        #region Debug

        #region Editor可見參數獲取
        /// <summary>
        /// Pool of symbol IDs that RandomChangeToCurrentCheckSymbol draws from, one entry at a
        /// time, to redraw a broken run; when it is empty, those cells are left hidden.
        /// </summary>
        [SerializeField]
        private int[] m_RandomSymbolAry;

        /// <summary>
        /// Source of the SymbolInfo for each random redraw; the second argument passed to
        /// CreateSymbolInfo is always 0.
        /// </summary>
        [SerializeField]
        private SymbolSetting m_SymbolSetting;

        /// <summary>
        /// Supplies the reels (WheelAry) and their symbols. Its Event_Finished triggers
        /// CreatBigRectGroupInfo, and each reel's Event_SymbolChanged drives OnSymbolChange.
        /// </summary>
        [SerializeField]
        private WheelBlockControllerEx m_WheelBlockControllerEx;

        /// <summary>
        /// One entry per big symbol ID, giving the reels to the left and right and the cells above
        /// and below its centre. Lookups use List.Find, so with duplicate IDs only the first entry
        /// counts, and an ID with no entry is treated as an ordinary single cell.
        /// </summary>
        [SerializeField]
        private List<BigRectSymbolSetting> m_BigRectSymbolSettingList = new List<BigRectSymbolSetting>();

        #endregion

        #endregion

        #region 變數
        /// <summary>
        /// 與盤面直立line數同數量的狀態變數
        /// </summary>
        private BigRectSymbolStatus[] m_CurrentCheckBigRectSymbolStatusAry;

        /// <summary>
        /// Indexed [reel][sorted cell]. After CreatBigRectGroupInfo, each entry holds the reel and
        /// sorted index of the cell that anchors the symbol covering it, which for ordinary symbols
        /// is the cell itself.
        /// </summary>
        private SlotGameEx.SymbolPosInfo[][] m_BigRectGroupInfo;

        /// <summary>
        /// Raised with the single symbol left visible to carry a merged big image, right after it
        /// is shown.
        /// </summary>
        public System.Action<SymbolEx> ShowBigRectSymbol;

        #endregion

        #region 生命週期
        // Use this for initialization
        void Awake ()
        {
            // Init is deferred to the start-game request, so the reels and their symbol arrays
            // exist by the time it allocates per-reel state.
            MainGameHostEx.s_Event_AfterStartGameRequest += Init;
            m_WheelBlockControllerEx.Event_Finished += CreatBigRectGroupInfo;
            CallEventOrderSorting.Sort<CallEventOrderSorting.ExToolInitOrder>(ref MainGameHostEx.s_Event_AfterStartGameRequest);
        }

        private void OnDestroy()
        {
            MainGameHostEx.s_Event_AfterStartGameRequest -= Init;
            m_WheelBlockControllerEx.Event_Finished -= CreatBigRectGroupInfo;
            // Removing a handler that was never added is harmless, so this also works if Init
            // never ran.
            for (int i = 0; i < m_WheelBlockControllerEx.WheelAry.Length; i++)
            {
                m_WheelBlockControllerEx.WheelAry[i].Event_SymbolChanged -= OnSymbolChange;
            }
        }

        private void Init(System.EventArgs _Args)
        {
            // Init runs at most once. Repeating it on a later start-game event would subscribe
            // OnSymbolChange to each reel a second time and double every event.
            if (m_CurrentCheckBigRectSymbolStatusAry != null)
            {
                return;
            }

            m_CurrentCheckBigRectSymbolStatusAry = new BigRectSymbolStatus[m_WheelBlockControllerEx.WheelAry.Length];
            for (int i = 0; i < m_CurrentCheckBigRectSymbolStatusAry.Length; i++)
            {
                m_CurrentCheckBigRectSymbolStatusAry[i] = new BigRectSymbolStatus();
            }

            // Each reel gets a row as long as its own symbol array, so reels of different heights
            // are allowed.
            m_BigRectGroupInfo = new SlotGameEx.SymbolPosInfo[m_WheelBlockControllerEx.WheelAry.Length][];
            for (int i = 0; i < m_WheelBlockControllerEx.WheelAry.Length; i++)
            {
                m_BigRectGroupInfo[i] = new SlotGameEx.SymbolPosInfo[m_WheelBlockControllerEx.WheelAry[i].SymbolAry.Length];

                for (int j = 0; j < m_WheelBlockControllerEx.WheelAry[i].SymbolAry.Length; j++)
                {
                    m_BigRectGroupInfo[i][j] = new SlotGameEx.SymbolPosInfo();
                }
            }

            // Subscribing only after both arrays exist keeps OnSymbolChange from indexing a null
            // status array.
            for (int i = 0; i < m_WheelBlockControllerEx.WheelAry.Length; i++)
            {
                m_WheelBlockControllerEx.WheelAry[i].Event_SymbolChanged += OnSymbolChange;
            }

            // Replays the symbols already on the reels, so runs present before any spin are
            // detected too.
            InitCurrentWheelBlockSymbol();
        }

        public void InitCurrentWheelBlockSymbol()
        {
            // If this is called before Init, Init allocates the state and calls back here. That
            // second call passes the guard, so the replay still happens exactly once.
            if (m_CurrentCheckBigRectSymbolStatusAry == null)
            {
                Init(null);
                return;
            }

            // Runs left over from earlier events would otherwise absorb the replayed symbols.
            ResetAllCheckStatus();

            // Example: reels of heights 3, 4 and 3 give iMaxHigh 4. Row 3 is then fed only from
            // the second reel, because the others skip it below.
            int iMaxHigh = 0;
            for (int i = 0; i < m_WheelBlockControllerEx.WheelAry.Length; i++)
            {
                iMaxHigh = Mathf.Max(iMaxHigh, m_WheelBlockControllerEx.WheelAry[i].SymbolAry.Length);
            }        

            // Rows go from the highest sorted index down to 0, and each row crosses every reel.
            // This way neighbouring reels finish a rectangle's runs in the same pass, and each
            // reel's run list is filled in descending index order.
            for (int iHighIndex = iMaxHigh - 1; iHighIndex >= 0; iHighIndex--)
            {
                for (int iLineIndex = 0; iLineIndex < m_WheelBlockControllerEx.WheelAry.Length; iLineIndex++)
                {
                    //Line超出上限需要跳過
                    if (iHighIndex >= m_WheelBlockControllerEx.WheelAry[iLineIndex].SymbolAry.Length)
                    {
                        continue;
                    }

                    OnSymbolChange(iLineIndex, iHighIndex, m_WheelBlockControllerEx.WheelAry[iLineIndex].GetSymbolBySortedIndex(iHighIndex));
                }
            }
        }

        #endregion

        #region 遊戲功能
        /// <summary>
        /// Returns the live grid, not a copy. It reflects the last CreatBigRectGroupInfo call and
        /// is overwritten by the next one.
        /// </summary>
        public SlotGameEx.SymbolPosInfo[][] GetBigRectGroupData()
        {
            return m_BigRectGroupInfo;
        }

        /// <summary>
        /// Indices outside the grid throw IndexOutOfRangeException, and any call before Init throws
        /// NullReferenceException.
        /// </summary>
        public SlotGameEx.SymbolPosInfo GetTargetBigRectGroupData(int _iWheelIndex, int _iSymbolIndex)
        {
            return m_BigRectGroupInfo[_iWheelIndex][_iSymbolIndex];
        }

        /// <summary>
        /// Scans reel by reel, and within a reel by increasing sorted index. A visible big symbol
        /// claims its whole rectangle unconditionally, while a hidden cell claims itself only if
        /// nothing has claimed it yet. So a hidden cell in an earlier reel or at a lower index is
        /// first self-recorded and then overwritten by its anchor, and one scanned later is already
        /// claimed.
        /// </summary>
        public void CreatBigRectGroupInfo(int _iCtrlIndex)
        {
            //清除之前紀錄
            for (int i = 0; i < m_WheelBlockControllerEx.WheelAry.Length; i++)
            {
                for (int j = 0; j < m_WheelBlockControllerEx.WheelAry[i].SymbolAry.Length; j++)
                {
                    // The hidden-cell branch below treats -1/-1 as "not yet recorded", so this
                    // clearing pass must finish before the scan.
                    m_BigRectGroupInfo[i][j].Reset();
                }            
            }

            //以真正的順序直行建立圖標群資訊
            for (int iLineIndex = 0; iLineIndex < m_WheelBlockControllerEx.WheelAry.Length; iLineIndex++)
            {
                for (int iHighIndex = 0; iHighIndex < m_WheelBlockControllerEx.WheelAry[iLineIndex].SymbolAry.Length; iHighIndex++)
                {                
                    SymbolEx SymbolEx = m_WheelBlockControllerEx.GetTargetSymbolBySortedIndex(iLineIndex, iHighIndex);

                    //只記錄Show狀態下的圖標
                    if (!SymbolEx.gameObject.activeSelf)
                    {
                        //若已經被紀錄過,則不必往下進行動作
                        if (m_BigRectGroupInfo[iLineIndex][iHighIndex].m_iWheelIndex == -1 && m_BigRectGroupInfo[iLineIndex][iHighIndex].m_iSortIndex == -1)
                        {
                            // A hidden cell that no big symbol has claimed points to itself.
                            m_BigRectGroupInfo[iLineIndex][iHighIndex].m_iWheelIndex = iLineIndex;
                            m_BigRectGroupInfo[iLineIndex][iHighIndex].m_iSortIndex = iHighIndex;
                        }

                        continue;
                    }

                    // Only visible symbols reach this lookup, so the hidden members of a merged
                    // rectangle never become anchors themselves.
                    BigRectSymbolSetting searchSetting = m_BigRectSymbolSettingList.Find((BigRectSymbolSetting _SearchBigRectSymbolSetting) =>
                    {
                        return _SearchBigRectSymbolSetting.m_iSymbolID == SymbolEx.SymbolInfo.SymbolID;
                    });

                    //進入大圖標區塊設定
                    if(searchSetting != null)
                    {
                        //橫向掃描
                        for (int iMarginLeftOffset = -searchSetting.m_iMarginLeft; iMarginLeftOffset <= searchSetting.m_iMarginRight; iMarginLeftOffset++)
                        {
                            // Both the horizontal and the vertical range are bounds-checked,
                            // the vertical one against the target reel's own height.
                            for (int iMarginTopOffset = -searchSetting.m_iMarginTop; iMarginTopOffset <= searchSetting.m_iMarginBottom; iMarginTopOffset++)
                            {
                                //格式是直式的陣列
                                //驗證，如果查超出邊界則不進行深度預存
                                if(SlotBaseFunc.CheckOutOfRange(0, m_WheelBlockControllerEx.WheelAry.Length - 1, (iMarginLeftOffset + iLineIndex)) ||
                                    SlotBaseFunc.CheckOutOfRange(0, m_WheelBlockControllerEx.WheelAry[iMarginLeftOffset + iLineIndex].SymbolAry.Length - 1, (iMarginTopOffset + iHighIndex)))
                                {
                                    continue;
                                }

                                //記錄大圖標的區塊
                                m_BigRectGroupInfo[iMarginLeftOffset + iLineIndex][iMarginTopOffset + iHighIndex].m_iWheelIndex = iLineIndex;
                                // Example: a setting with every margin 1 at reel 2, index 1 claims
                                // reels 1 to 3, indices 0 to 2, all pointing to (2, 1). Near an
                                // edge, the out-of-board cells are skipped and fewer cells are
                                // claimed.
                                m_BigRectGroupInfo[iMarginLeftOffset + iLineIndex][iMarginTopOffset + iHighIndex].m_iSortIndex = iHighIndex;
                            }
                        }

                        continue;
                    }

                    //記錄圖標區塊
                    m_BigRectGroupInfo[iLineIndex][iHighIndex].m_iWheelIndex = iLineIndex;
                    m_BigRectGroupInfo[iLineIndex][iHighIndex].m_iSortIndex = iHighIndex;
                }
            }
        }
        #endregion

        #region 內部系統方法
        /// <summary>
        /// 改變圖片事件
        /// </summary>
        /// <param name="_iLineIndex"></param>
        /// <param name="_iHighIndex"></param>
        /// <param name="_SymbolEx"></param>
        void OnSymbolChange(int _iLineIndex, int _iHighIndex, SymbolEx _SymbolEx)
        {
            //取得當前line的狀態
            BigRectSymbolStatus CurrentWheelBigRectSymbolStatus = m_CurrentCheckBigRectSymbolStatusAry[_iLineIndex];

            //當前line是否有在比對狀態
            if (CurrentWheelBigRectSymbolStatus.m_iSymbolID > 0)
            {
                //判斷是否為比對恢復圖標
                if(CurrentWheelBigRectSymbolStatus.m_iSymbolID == _SymbolEx.SymbolInfo.SymbolID && CurrentWheelBigRectSymbolStatus.m_iNeedLength > 0)
                {
                    // Counts down from top+bottom, and the run is complete at 0. Example: with top
                    // 1 and bottom 1 the count starts at 2, so the second and third consecutive
                    // matches bring it to 1 and then 0.
                    CurrentWheelBigRectSymbolStatus.m_iNeedLength--;

                    //為符合目前比對圖標結果
                    CurrentWheelBigRectSymbolStatus.m_SymbolExList.Add(_SymbolEx);

                    // Run members stay hidden until ShowCenterPointBigRectSymbol shows the chosen
                    // one or a break redraws them.
                    _SymbolEx.Hide();

                    //判斷是否所有位置類同者已經滿足條件
                    if (CheckSymbolMergerBigSymbolRect(_iLineIndex))
                    {
                        // Finishing this reel may complete a rectangle centred on another reel, so
                        // the whole board is checked for this ID.
                        ShowCenterPointBigRectSymbol(CurrentWheelBigRectSymbolStatus.m_iSymbolID);
                    }                
                    
                    return;
                }
                else
                {
                    // A different symbol, or a further match after the run was complete, broke
                    // the run, so the hidden cells collected so far are
                    // redrawn with random IDs. This keeps a partial run from showing a gap. The
                    // new symbol may then start a run of its own.
                    RandomChangeToCurrentCheckSymbol(_iLineIndex);
                    ResetCurrentCheckStatus(_iLineIndex);
                    //做新判斷
                    CheckToAddBigRectSymbolSetting(CurrentWheelBigRectSymbolStatus, _SymbolEx);

                    return;
                }
            }

            // An idle reel, whose status ID is 0, may start a run with this symbol.
            CheckToAddBigRectSymbolSetting(CurrentWheelBigRectSymbolStatus, _SymbolEx);
        }

        /// <summary>
        /// 重設當前輪盤的檢查狀態
        /// </summary>
        /// <param name="_iLineIndex"></param>
        void ResetCurrentCheckStatus(int _iLineIndex)
        {
            // ID 0 marks the reel idle, so OnSymbolChange treats only positive IDs as an active
            // run. The hidden symbols are not touched here.
            m_CurrentCheckBigRectSymbolStatusAry[_iLineIndex].m_iNeedLength = 0;
            m_CurrentCheckBigRectSymbolStatusAry[_iLineIndex].m_iSymbolID = 0;
            m_CurrentCheckBigRectSymbolStatusAry[_iLineIndex].m_SymbolExList.Clear();
        }

        /// <summary>
        /// 重設所有檢查狀態
        /// </summary>
        void ResetAllCheckStatus()
        {
            // Clears runs without redrawing their hidden symbols; those stay as they are.
            for (int i = 0; i < m_CurrentCheckBigRectSymbolStatusAry.Length; i++)
            {
                m_CurrentCheckBigRectSymbolStatusAry[i].m_iNeedLength = 0;
                m_CurrentCheckBigRectSymbolStatusAry[i].m_iSymbolID = 0;
                m_CurrentCheckBigRectSymbolStatusAry[i].m_SymbolExList.Clear();
            }
        }

        /// <summary>
        /// 檢查是否為bigrect圖標並且要加入檢查設定
        /// </summary>
        /// <param name="_CurrentWheelBigRectSymbolStatus"></param>
        /// <param name="_SymbolEx"></param>
        void CheckToAddBigRectSymbolSetting(BigRectSymbolStatus _CurrentWheelBigRectSymbolStatus, SymbolEx _SymbolEx )
        {
            BigRectSymbolSetting searchSetting = m_BigRectSymbolSettingList.Find((BigRectSymbolSetting _SearchBigRectSymbolSetting) =>
            {
                return _SearchBigRectSymbolSetting.m_iSymbolID == _SymbolEx.SymbolInfo.SymbolID;
            });

            if (searchSetting != null)
            {
                _CurrentWheelBigRectSymbolStatus.m_iSymbolID = _SymbolEx.SymbolInfo.SymbolID;
                // A run spans top+bottom+1 cells of one reel, including this first one, so this
                // many further matches are still needed.
                _CurrentWheelBigRectSymbolStatus.m_iNeedLength = searchSetting.m_iMarginTop + searchSetting.m_iMarginBottom;
                _CurrentWheelBigRectSymbolStatus.m_SymbolExList.Add(_SymbolEx);
                _SymbolEx.Hide();
            }
            else
            {
                // Showing ordinary symbols undoes any earlier Hide on this symbol object.
                _SymbolEx.Show();
            }
        }

        /// <summary>
        /// 有當前大圖比對條件
        /// </summary>
        /// <param name="_iLineIndex"></param>
        /// <returns></returns>
        bool CheckSymbolMergerBigSymbolRect(int _iLineIndex)
        {
            // An idle reel also has a need length of 0, so callers must check the reel's ID before
            // relying on this.
            if (m_CurrentCheckBigRectSymbolStatusAry[_iLineIndex].m_iNeedLength != 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 顯示大圖且置換對應狀態的資訊
        /// </summary>
        /// <param name="_iSymbolId"></param>
        void ShowCenterPointBigRectSymbol(int _iSymbolId)
        {
            // Every reel is tried as the centre, because the reel whose run finished last need not
            // be the centre.
            int iLineMaxCount = m_CurrentCheckBigRectSymbolStatusAry.Length;

            //取得_iSymbolId在職設定表的資訊
            BigRectSymbolSetting searchSetting = m_BigRectSymbolSettingList.Find((BigRectSymbolSetting _SearchBigRectSymbolSetting) =>
            {
                return _SearchBigRectSymbolSetting.m_iSymbolID == _iSymbolId;
            });

            for (int i = 0; i < iLineMaxCount; i++)
            {
                // searchSetting is never null here, because _iSymbolId comes from a status that
                // CheckToAddBigRectSymbolSetting only sets for IDs found in the list.
                BigRectSymbolStatus CurrentWheelBigRectSymbolStatus = m_CurrentCheckBigRectSymbolStatusAry[i];

                //判斷途中的狀態目前對應的圖標是否與傳入圖標類同
                if (CurrentWheelBigRectSymbolStatus.m_iSymbolID != _iSymbolId)
                {
                    continue;
                }

                //判斷途中的狀態目前對應的直行指行的類同圖標是否依然存在
                if(SlotBaseFunc.CheckOutOfRange(0, iLineMaxCount, i - searchSetting.m_iMarginLeft) ||
                    SlotBaseFunc.CheckOutOfRange(0, iLineMaxCount, i + searchSetting.m_iMarginRight) ||
                   m_CurrentCheckBigRectSymbolStatusAry[i - searchSetting.m_iMarginLeft].m_iSymbolID != _iSymbolId ||
                   m_CurrentCheckBigRectSymbolStatusAry[i + searchSetting.m_iMarginRight].m_iSymbolID != _iSymbolId)
                {
                    // A reel qualifies as centre only if the reels margin-left before it and
                    // margin-right after it are on the board and track the same ID.
                    continue;
                }

                //向左右比對類同圖標
                bool bIsAllSymbolMerger = true;
                // Every reel from i-left to i+right must have finished its run. An unfinished one
                // defers the merge until its own completing match calls back in here.
                for (int j = -searchSetting.m_iMarginLeft; j <= searchSetting.m_iMarginRight; j++)
                {
                    if(!CheckSymbolMergerBigSymbolRect(i + j))
                    {
                        bIsAllSymbolMerger = false;
                    }
                }

                if(!bIsAllSymbolMerger)
                {
                    continue;
                }

                //此時所有類同圖標都以就緒在比對途中狀態
                for (int j = 0; j < CurrentWheelBigRectSymbolStatus.m_SymbolExList.Count; j++)
                {
                    // Picks the centre of the run list. Example: with top 1, bottom 1 and three
                    // collected symbols, j=0 is skipped because j-1 is below 0 and j=1 passes, so
                    // entry 1 is shown. With top 2 and bottom 0, entry 0 is shown.
                    if (SlotBaseFunc.CheckOutOfRange(0, CurrentWheelBigRectSymbolStatus.m_SymbolExList.Count, j + searchSetting.m_iMarginTop) ||
                    SlotBaseFunc.CheckOutOfRange(0, CurrentWheelBigRectSymbolStatus.m_SymbolExList.Count, j - searchSetting.m_iMarginBottom))
                    {
                        continue;
                    }

                    //顯示替換的大圖
                    CurrentWheelBigRectSymbolStatus.m_SymbolExList[j].Show();
                    if (ShowBigRectSymbol != null)
                    {
                        ShowBigRectSymbol(CurrentWheelBigRectSymbolStatus.m_SymbolExList[j]);
                    }

                    //置換中點左右比對所有輪盤的次序狀態
                    //中間
                    ResetCurrentCheckStatus(i);

                    //左側
                    for (int k = 1; k <= searchSetting.m_iMarginLeft; k++)
                    {
                        // The neighbours' runs are consumed too, and their symbols stay hidden,
                        // leaving the centre symbol as the only visible one. Because reel i's list
                        // was cleared above, the j loop ends after this pass.
                        ResetCurrentCheckStatus(i - k);
                    }

                    for (int k = 1; k <= searchSetting.m_iMarginRight; k++)
                    {
                        ResetCurrentCheckStatus(i + k);
                    }
                }
            }
        }

        void RandomChangeToCurrentCheckSymbol(int _iWheelIndex)
        {
            if(m_RandomSymbolAry.Length > 0)
            {
                for (int i = 0; i < m_CurrentCheckBigRectSymbolStatusAry[_iWheelIndex].m_SymbolExList.Count; i++)
                {
                    // Random.Range with int bounds excludes the upper bound, so every pool entry
                    // can be drawn and the index never reaches Length.
                    int iRandomSymbolId = m_RandomSymbolAry[Random.Range(0, m_RandomSymbolAry.Length)];
                    var SymbolInfo = m_SymbolSetting.CreateSymbolInfo(iRandomSymbolId, 0);
                    var TargetSymbol = m_CurrentCheckBigRectSymbolStatusAry[_iWheelIndex].m_SymbolExList[i];
                    TargetSymbol.ChangeSymbol(SymbolInfo);
                    TargetSymbol.Show();
                }
            }
            
        }
        #endregion
        #region 資料結構
        /// <summary>
        /// 大圖設定
        /// </summary>
        [System.Serializable]
        private class BigRectSymbolSetting
        {
            /// <summary>
            /// 要連接的圖標索引
            /// </summary>
            public int m_iSymbolID;
            /// <summary>
            /// 大圖中點上有東西
            /// </summary>
            public int m_iMarginTop;
            /// <summary>
            /// 大圖中點左邊有東西
            /// </summary>
            public int m_iMarginLeft;
            /// <summary>
            /// 大圖中點右邊有東西
            /// </summary>
            public int m_iMarginRight;
            /// <summary>
            /// 大圖中點下有東西
            /// </summary>
            public int m_iMarginBottom;
        }

        /// <summary>
        /// Tracks one reel's run. ID 0 means idle, and the list holds the hidden run members in the
        /// order they arrived.
        /// </summary>
        private class BigRectSymbolStatus
        {
            /// <summary>
            /// 要連接的圖標索引
            /// </summary>
            public int m_iSymbolID;
            /// <summary>
            /// 尚需比對的圖標數量
            /// </summary>
            public int m_iNeedLength;
            /// <summary>
            /// 大圖已經過比對的Symbol軀體清單
            /// </summary>
            public List<SymbolEx> m_SymbolExList = new List<SymbolEx>();
        }
        #endregion
    }
}
