/* 
 * File Name     : G71_SymbolShowCtrl.cs
 * Description   : G71 Symbol ShowFunction
 * Special Note(s)  :
 *
G71_SymbolShowCtrl

----------------------------FUNCTION & DELEGATE-----------------------
OnAllStoppedAndCheckBigSymbol(int WheelCtrlIndex)
private void OnSpawnBingoAnimaPrefab(List<short[]> _SymbolList,bool _bIsShowSGBingo) 
private void OnExtraDeSpawnBingoAnimaPrefab(List<short[]> _SymbolList, bool _bIsShowSGBingo)

PlayBingoAnimaPrefab(int SymID, Transform PrefabTsorm, int WheelIndex, int SortedIndex) 

public void ShowOffclipping(int WheelIndex, int SymbolSortedIndex)
public Transform GetSymbolShowStopTransform(int WheelIndex, int SymbolSortedIndex)
public void SetSymbolShowOffClippingIsNull(int WheelIndex, int SymbolSortedIndex)
public void HideSymbolShowOffClipping(int WheelIndex, int SymbolSortedIndex)

*
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using QUAVATO.SlotGameEx;

namespace QUAVATO
{
    /// <summary>
    /// Extends SymbolShowPrefabControllerEx with big-rect group handling. When a winning cell
    /// belongs to a group, its bingo prefab is spawned and stored for the group's origin cell.
    /// Off-clipping objects are created and removed on request for one symbol ID.
    /// </summary>
    public class G71_SymbolShowCtrl : SymbolShowPrefabControllerEx
    {
        /// <summary>
        /// Parent that prefabs for symbol IDs 20, 21 and 22 are moved under in
        /// PlayBingoAnimaPrefab.
        /// </summary>
        [SerializeField]
        private GameObject m_BackOfForeground;
        /// <summary>
        /// Maps a (wheel, sorted index) inside a big-rect group to a SymbolPosInfo that holds the
        /// group's origin wheel and sorted index. It returns null for cells outside any group, and
        /// every caller here checks for that.
        /// </summary>
        [SerializeField]
        private BigRectSymbolParserEx m_BigRectParse;

        #region FUNCTION & DELEGATE
        protected override void InitialFinish()
        {
            // Takes SpawnBingoAnimaPrefab off Event_ShowBingo and puts OnSpawnBingoAnimaPrefab in
            // its place, so bingo display goes through the group-aware version below. Group info
            // is built before any of the events can fire.
            m_WheelBlockControllerEx.Event_ShowBingo -= SpawnBingoAnimaPrefab;
            m_WheelBlockControllerEx.Event_ShowBingo += OnSpawnBingoAnimaPrefab;
            m_WheelBlockControllerEx.Event_StopBingo += OnExtraDeSpawnBingoAnimaPrefab;
            m_WheelBlockControllerEx.Event_Finished += OnAllStoppedAndCheckBigSymbol;
            m_BigRectParse.CreatBigRectGroupInfo(0);            
        }

        protected override void DeInitialFinish()
        {
            // Undoes the three subscriptions made in InitialFinish. SpawnBingoAnimaPrefab is not
            // re-attached here.
            m_WheelBlockControllerEx.Event_ShowBingo -= OnSpawnBingoAnimaPrefab;
            m_WheelBlockControllerEx.Event_StopBingo -= OnExtraDeSpawnBingoAnimaPrefab;
            m_WheelBlockControllerEx.Event_Finished -= OnAllStoppedAndCheckBigSymbol;
        }
        
        /// <summary>
        /// 轉輪中心大獎的顯示處理
        /// </summary>
        /// <param name="WheelIndex"></param>
        public override void PlayBingoAnimaPrefab(int SymID, Transform PrefabTform, int WheelIndex, int SortedIndex)
        {
            // Only symbol IDs 20, 21 and 22 take this path. For any other ID this override does
            // nothing and the base version is not called, so the prefab stays where CreatPrefab
            // put it.
            if ( SymID == 20|| SymID == 21 || SymID == 22 )
            {
                SymbolPosInfo pos = m_BigRectParse.GetTargetBigRectGroupData(WheelIndex, SortedIndex);
                if (pos != null)
                {
                    // The prefab is reparented under m_BackOfForeground. The
                    // SetActive(false)/SetActive(true) pair then runs the object's OnDisable and
                    // OnEnable again after the move.
                    PrefabTform.parent = m_BackOfForeground.transform;
                    PrefabTform.gameObject.SetActive(false);
                    PrefabTform.gameObject.SetActive(true);

                    G71_BigSymSpineCtrl BigSymCtrl = PrefabTform.GetComponent<G71_BigSymSpineCtrl>();
                    if (BigSymCtrl != null)
                    {
                        // The prefab is moved to the origin cell's world position, not the
                        // triggering cell's position. ShowAnima gets the same origin coordinates,
                        // so one graphic stands for the whole group.
                        Vector3 v3 = m_WheelBlockControllerEx.GetSymbolPositionBySortedIndex(pos.m_iWheelIndex, pos.m_iSortIndex);
                        PrefabTform.transform.position = v3;
                        BigSymCtrl.ShowAnima(pos.m_iWheelIndex, pos.m_iSortIndex);
                    }
                }
            }
        }

        /// <summary>
        /// 以實際停輪後的結果再檢查中心大區域判定，確認是否了有中心大獎Symbol
        /// </summary>
        /// <param name="WheelCtrlIndex"></param>
        private void OnAllStoppedAndCheckBigSymbol(int WheelCtrlIndex)
        {
            // Runs on Event_Finished, after the reels stop. Wheels 1 to 3 are skipped by the check
            // below, so with five wheels only wheels 0 and 4 are scanned for group cells.
            for (int WheelIndex = 0; WheelIndex < m_WheelBlockControllerEx.WheelAmount; WheelIndex++)
            {
                if (WheelIndex > 0 && WheelIndex < 4)
                    continue;
                int TopCutAmount = m_WheelBlockControllerEx.WheelAry[WheelIndex].OutOfTopSymbolAmount;
                // Sorted indices count the hidden rows above the window, so the visible range is
                // [TopCut, TopCut + Visible). For example, 1 hidden row and 3 visible rows give
                // indices 1, 2 and 3.
                int VisibleAmount = m_WheelBlockControllerEx.WheelAry[WheelIndex].VisibleSymbolAmount + m_WheelBlockControllerEx.WheelAry[WheelIndex].OutOfTopSymbolAmount;

                for (int SpinSortedIndex = TopCutAmount; SpinSortedIndex < VisibleAmount; SpinSortedIndex++)
                {
                    SymbolEx symbolEx = m_WheelBlockControllerEx.GetTargetSymbolBySortedIndex(WheelIndex, SpinSortedIndex);
                    if (symbolEx.SymbolInfo.Type == SymbolType.Special)
                    {
                        SymbolPosInfo pos = m_BigRectParse.GetTargetBigRectGroupData(WheelIndex, SpinSortedIndex);
                        //如果它包括在GetTargetBigRectGroupData內
                        if (pos != null)
                        {
                            //從BigRect的index取回原本的物件
                            SymbolEx sym = m_WheelBlockControllerEx.GetTargetSymbolBySortedIndex(WheelIndex, pos.m_iSortIndex);
                            // Records the origin symbol as the show info of this group cell. The
                            // origin is fetched from the same wheel, using the group's sorted
                            // index.
                            SetTargetSymbolShowInfo(WheelIndex, SpinSortedIndex, sym);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 產生快照表演用的Prefab - 中心大獎$11
        /// </summary>
        /// <param name="_SymbolList"> -中心大獎的顯示訊息 </param>
        /// <param name="_bIsShowSGBingo"> -目前判定結果是否有中心大獎 </param>
        private void OnSpawnBingoAnimaPrefab(List<short[]> _SymbolList,bool _bIsShowSGBingo)
        {
            // _SymbolList holds one array per wheel, indexed from the first visible row, and a
            // value of 1 marks a winning cell. The audio key is collected across all cells so that
            // one sound plays after the loops, not one per cell.
            string _sBingoAudioKey = string.Empty;

            for (int WheelIdx = 0; WheelIdx < _SymbolList.Count; WheelIdx++)
            {
                for (int SortedIdx = 0; SortedIdx < _SymbolList[WheelIdx].Length; SortedIdx++)
                {
                    if (_SymbolList[WheelIdx][SortedIdx] == 1)
                    {
                        // Converts the visible row to a sorted index. For example, row 2 with 1
                        // hidden row above gives sorted index 3.
                        int _iSortedIndex = SortedIdx + m_WheelBlockControllerEx.WheelAry[WheelIdx].OutOfTopSymbolAmount;
                        SymbolEx _SymbolEx = m_WheelBlockControllerEx.GetTargetSymbolBySortedIndex(WheelIdx, _iSortedIndex);
                        bool _ActiveSelf = m_SymbolShowInfoAry[WheelIdx][_iSortedIndex].ActiveSelf();
                        // A cell continues if its symbol is Special or its show info is already
                        // active. It is skipped only when neither holds.
                        if (_SymbolEx.SymbolInfo.Type != SymbolType.Special && !_ActiveSelf)
                            continue;

                        //查詢對應Symbol的SymbolShowSetting
                        SymbolShowSetting _SymbolShowSettingInfo = m_SymbolShowSettingList.Find((SymbolShowSetting _SearchSymbolShowSetting) =>
                        {
                            // Matches by SymbolID. Find returns null when no setting exists, and
                            // that case is checked before anything is spawned.
                            return _SearchSymbolShowSetting.m_iSymbolID == _SymbolEx.SymbolInfo.SymbolID;
                        });

                        // HideAnimaPrefab runs on every winning cell that gets past the filter,
                        // even when no new prefab is created afterwards.
                        HideAnimaPrefab(WheelIdx, _iSortedIndex);

                        //如果找不到對應的話，開始搜尋中心的Symbol的內容資訊
                        int _iOriginWheelIdx = WheelIdx;
                        // The spawn target defaults to the cell itself and is redirected only for
                        // group cells.
                        int _iOriginSortedIdx = _iSortedIndex;
                        if (_SymbolShowSettingInfo != null && _SymbolShowSettingInfo.m_BingoAnimaPrefabArgs.m_AnimaPrefabTform != null)
                        {
                            // An inactive symbol with no off-clipping object is treated as covered
                            // by a big-rect group. The target moves to the group's origin, and the
                            // origin's show info gets its SymbolEx refreshed.
                            if (!_SymbolEx.gameObject.activeSelf && m_SymbolShowInfoAry[WheelIdx][_iSortedIndex].m_OffClippingTform == null)
                            {
                                SymbolPosInfo pos = m_BigRectParse.GetTargetBigRectGroupData(WheelIdx, _iSortedIndex);
                                if (pos != null)
                                {
                                    _iOriginWheelIdx = pos.m_iWheelIndex;
                                    _iOriginSortedIdx = pos.m_iSortIndex;
                                    m_SymbolShowInfoAry[_iOriginWheelIdx][_iOriginSortedIdx].m_SymbolEx = m_WheelBlockControllerEx.GetTargetSymbolBySortedIndex(_iOriginWheelIdx, _iOriginSortedIdx);
                                }
                            }

                            // A group spawns only once. The first winning cell creates the prefab
                            // on the origin, and later cells of the same group find it already set
                            // and skip. For example, three winning cells in one group produce one
                            // prefab.
                            if (m_SymbolShowInfoAry[_iOriginWheelIdx][_iOriginSortedIdx].m_BingoAnimaPrefabTform == null)
                            {
                                //開始產生表演Prefab
                                Transform _ShowAnimaPrefab = CreatPrefab(_SymbolShowSettingInfo.m_BingoAnimaPrefabArgs.m_AnimaPrefabTform, m_AnimaPrefabTform, _SymbolEx.transform.position, Vector3.one);
                                ShowAnima(_ShowAnimaPrefab, _iOriginWheelIdx, _iOriginSortedIdx);
                                m_SymbolShowInfoAry[_iOriginWheelIdx][_iOriginSortedIdx].m_BingoAnimaPrefabTform = _ShowAnimaPrefab;
                                PlayBingoAnimaPrefab(_SymbolEx.SymbolInfo.SymbolID, _ShowAnimaPrefab, _iOriginWheelIdx, _iOriginSortedIdx);

                                // Later non-empty keys overwrite earlier ones, so the key of the
                                // last spawned prefab is the one that plays.
                                if (_SymbolShowSettingInfo.m_BingoAnimaPrefabArgs.m_sAudioKey != string.Empty)
                                {
                                    _sBingoAudioKey = _SymbolShowSettingInfo.m_BingoAnimaPrefabArgs.m_sAudioKey;
                                }
                            }
                        }
                    }
                }
            }

            if (_sBingoAudioKey != string.Empty)
            {
                SlotAudioManager.Instance.PlayOnce( _sBingoAudioKey, null, true );
            }
        }

        /// <summary>
        /// 立即刪除目前所有的快照表演用的Prefab
        /// </summary>
        private void OnExtraDeSpawnBingoAnimaPrefab(List<short[]> _SymbolList, bool _bIsShowSGBingo)
        {
            // A null list does nothing.
            if (_SymbolList != null)
            {
                for (int WheelIdx = 0; WheelIdx < _SymbolList.Count; WheelIdx++)
                {
                    for (int SortedIdx = 0; SortedIdx < _SymbolList[WheelIdx].Length; SortedIdx++)
                    {
                        if (_SymbolList[WheelIdx][SortedIdx] == 1)
                        {
                            int _iSortedIndex = SortedIdx + m_WheelBlockControllerEx.WheelAry[WheelIdx].OutOfTopSymbolAmount;
                            SymbolPosInfo pos = m_BigRectParse.GetTargetBigRectGroupData(WheelIdx, _iSortedIndex);
                            // The prefab lives on the group's origin, so it is looked up and
                            // hidden there rather than on the winning cell. Cells outside a group
                            // are not touched by this handler.
                            if (pos != null && m_SymbolShowInfoAry[pos.m_iWheelIndex][pos.m_iSortIndex].HaveAnimaPrefabTform())
                            {
                                HideAnimaPrefab(pos.m_iWheelIndex, pos.m_iSortIndex);
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region for OffClipping


        /// <summary>
        /// 如果Symbol為待機表演需要的物件，則創建此物件
        /// </summary>
        public void ShowOffclipping(int WheelIndex, int SymbolSortedIndex)
        {
            SymbolEx sym = m_WheelBlockControllerEx.GetTargetSymbolBySortedIndex(WheelIndex, SymbolSortedIndex);
            // Only symbol ID 10 gets an off-clipping object. Any other symbol leaves the cell
            // unchanged.
            if (sym.SymbolInfo.SymbolID == 10)
            {
                CreatOffClippingTform(sym, WheelIndex, SymbolSortedIndex);
            }
        }

        /// <summary>
        /// 取得指定Symbol表演的Prefab
        /// </summary>
        public Transform GetSymbolShowStopTransform(int WheelIndex, int SymbolSortedIndex)
        {
            SymbolShowInfo info = GetTargetSymbolShowInfo(WheelIndex, SymbolSortedIndex);
            // Returns the wheel-stop anima prefab stored for the cell, or null if none was set.
            return info.m_WheelStopAnimaPrefabTform;
        }

        /// <summary>
        /// 設置對應OffClippingPrefab的PrefabSymbolShowInfo為Null
        /// </summary>
        public void SetSymbolShowOffClippingIsNull(int WheelIndex, int SymbolSortedIndex)
        {
            SymbolShowInfo info = GetTargetSymbolShowInfo(WheelIndex, SymbolSortedIndex);
            if (info.m_OffClippingTform != null)
            {
                // The object is returned to m_SymbolShowSpawnPool and the reference is cleared,
                // and then the reel symbol's GameObject is re-enabled. After this, an inactive
                // symbol at this cell counts as group-covered again in OnSpawnBingoAnimaPrefab.
                m_SymbolShowSpawnPool.Despawn(info.m_OffClippingTform);
                info.m_OffClippingTform = null;
                info.m_SymbolEx.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Only deactivates the off-clipping object. The reference is kept, so the pooled object is
        /// not despawned until SetSymbolShowOffClippingIsNull runs.
        /// </summary>
        public void HideSymbolShowOffClipping(int WheelIndex, int SymbolSortedIndex)
        {
            SymbolShowInfo info = GetTargetSymbolShowInfo(WheelIndex, SymbolSortedIndex);
            if (info.m_OffClippingTform != null)
                info.m_OffClippingTform.gameObject.SetActive(false);
        }
        #endregion
    }
}
