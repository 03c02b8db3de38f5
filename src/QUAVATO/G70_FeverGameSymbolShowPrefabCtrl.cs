/*
 * Adds fever-game bingo and wheel-stop handling on top of SymbolShowPrefabControllerEx, where one
 * large symbol can cover several cells. InitialFinish attaches three handlers to the wheel block
 * controller's events, and DeInitialFinish detaches the same three, so the two must stay paired.
 * The bingo handlers map each marked cell through BigRectSymbolParserEx to the cell that holds its
 * group data. They then spawn or hide the bingo animation in the m_SymbolShowInfoAry slot for that
 * cell. The wheel-stop handler only records symbol references in those slots.
 */
using System.Collections.Generic;
using QUAVATO.SlotGameEx;

namespace QUAVATO
{
    public class G70_FeverGameSymbolShowPrefabCtrl : SymbolShowPrefabControllerEx
    {
        /// <summary>
        /// Maps a reel and sorted index to the SymbolPosInfo of the big-rect group covering it;
        /// both bingo handlers use its m_iWheelIndex and m_iSortIndex instead of the raw cell.
        /// </summary>
        [UnityEngine.SerializeField]
        BigRectSymbolParserEx m_BigRectSymbolParserEx;

        protected override void InitialFinish()
        {
            m_WheelBlockControllerEx.Event_ShowBingo += ExtraSpawnBingoAnimaPrefab;
            m_WheelBlockControllerEx.Event_StopBingo += ExtraDeSpawnBingoAnimaPrefab;
            m_WheelBlockControllerEx.Event_SingleWheelStopped += ExtraSpawnWheelStopAnimaPrefab;
        }

        protected override void DeInitialFinish()
        {
            m_WheelBlockControllerEx.Event_ShowBingo -= ExtraSpawnBingoAnimaPrefab;
            m_WheelBlockControllerEx.Event_StopBingo -= ExtraDeSpawnBingoAnimaPrefab;
            m_WheelBlockControllerEx.Event_SingleWheelStopped -= ExtraSpawnWheelStopAnimaPrefab;
        }

        //實際顯示目標Bingo圖示特效
        void ExtraSpawnBingoAnimaPrefab(List<short[]> _SymbolList, bool _bIsShowSGBingo)
        {
            // Walks the win mask: one short array per reel, where an entry of 1 marks a winning
            // visible cell and any other value is skipped.
            for (int ReelIndex = 0; ReelIndex < _SymbolList.Count; ReelIndex++)
            {
                for (int SymbolIndex = 0; SymbolIndex < _SymbolList[ReelIndex].Length; SymbolIndex++)
                {
                    if (_SymbolList[ReelIndex][SymbolIndex] == 1)
                    {
                        // The mask counts visible rows only, so the wheel's symbols above the
                        // window are added to get a sorted index; for example,
                        // OutOfTopSymbolAmount 1 and SymbolIndex 2 give iIndex 3.
                        int iIndex = SymbolIndex + m_WheelBlockControllerEx.WheelAry[ReelIndex].OutOfTopSymbolAmount;
                        SymbolPosInfo BigRectData = m_BigRectSymbolParserEx.GetTargetBigRectGroupData(ReelIndex, iIndex);
                        // Nothing happens for this cell when the group's slot already reports an
                        // anima prefab; several marked cells can map to the same slot.
                        if (!m_SymbolShowInfoAry[BigRectData.m_iWheelIndex][BigRectData.m_iSortIndex].HaveAnimaPrefabTform())
                        {
                            SymbolEx _SymbolEx = m_WheelBlockControllerEx.GetTargetSymbolBySortedIndex(BigRectData.m_iWheelIndex, BigRectData.m_iSortIndex);
                            SymbolShowSetting _SymbolShowSetting = m_SymbolShowSettingList.Find((_SearchSymbolShowSetting) =>
                            {
                                return _SearchSymbolShowSetting.m_iSymbolID == _SymbolEx.SymbolInfo.SymbolID;
                            });
                            // The slot is hidden even when no matching setting or bingo prefab is
                            // found below.
                            HideAnimaPrefab(BigRectData.m_iWheelIndex, BigRectData.m_iSortIndex);

                            if (_SymbolShowSetting != null && _SymbolShowSetting.m_BingoAnimaPrefabArgs.m_AnimaPrefabTform != null)
                            {
                                // The instance is created under m_AnimaPrefabTform at the symbol's
                                // world position with unit scale, and it is stored in the slot's
                                // m_BingoAnimaPrefabTform before playback starts.
                                UnityEngine.Transform _AnimPrefabTran = CreatPrefab(_SymbolShowSetting.m_BingoAnimaPrefabArgs.m_AnimaPrefabTform, m_AnimaPrefabTform, _SymbolEx.transform.position, UnityEngine.Vector3.one);
                                ShowAnima(_AnimPrefabTran, BigRectData.m_iWheelIndex, BigRectData.m_iSortIndex);
                                m_SymbolShowInfoAry[BigRectData.m_iWheelIndex][BigRectData.m_iSortIndex].m_BingoAnimaPrefabTform = _AnimPrefabTran;
                                PlayBingoAnimaPrefab(_SymbolEx.SymbolInfo.SymbolID, _AnimPrefabTran, BigRectData.m_iWheelIndex, BigRectData.m_iSortIndex);
                            }
                        }
                    }
                }
            }
        }

        void ExtraDeSpawnBingoAnimaPrefab(List<short[]> _SymbolList, bool _bIsShowSGBingo)
        {
            // A null list does nothing. Otherwise the same mask walk and big-rect mapping as the
            // spawn handler find each slot, and only slots that report an anima prefab are hidden.
            if (_SymbolList != null)
            {
                for (int ReelIndex = 0; ReelIndex < _SymbolList.Count; ReelIndex++)
                {
                    for (int SymbolIndex = 0; SymbolIndex < _SymbolList[ReelIndex].Length; SymbolIndex++)
                    {
                        if (_SymbolList[ReelIndex][SymbolIndex] == 1)
                        {
                            int iIndex = SymbolIndex + m_WheelBlockControllerEx.WheelAry[ReelIndex].OutOfTopSymbolAmount;
                            SymbolPosInfo BigRectData = m_BigRectSymbolParserEx.GetTargetBigRectGroupData(ReelIndex, iIndex);
                            if (m_SymbolShowInfoAry[BigRectData.m_iWheelIndex][BigRectData.m_iSortIndex].HaveAnimaPrefabTform())
                            {
                                HideAnimaPrefab(BigRectData.m_iWheelIndex, BigRectData.m_iSortIndex);
                            }
                        }
                    }
                }
            }
        }

        void ExtraSpawnWheelStopAnimaPrefab(int _iWheelCtrlIndex, int _iWheelIndex, SymbolEx[] _SortedSymbolAry)
        {
            // The bound comes from the stopped wheel's own SymbolAry length, so _SortedSymbolAry
            // must have at least that many entries; inactive symbols and symbols without a show
            // setting are skipped.
            for (int SortedIndex = 0; SortedIndex < m_WheelBlockControllerEx.WheelAry[_iWheelIndex].SymbolAry.Length; SortedIndex++)
            {
                SymbolEx _SymbolEx = _SortedSymbolAry[SortedIndex];
                if (!_SymbolEx.gameObject.activeSelf)
                    continue;
                
                SymbolShowSetting _SymbolShowSetting = m_SymbolShowSettingList.Find((_SearchSymbolShowSetting) =>
                {
                    return _SearchSymbolShowSetting.m_iSymbolID == _SymbolEx.SymbolInfo.SymbolID;
                });
                if (_SymbolShowSetting != null)
                {
                    // Only an empty slot takes the symbol; a reference already stored there is
                    // kept.
                    if (m_SymbolShowInfoAry[_iWheelIndex][SortedIndex].m_SymbolEx == null)
                    {
                        m_SymbolShowInfoAry[_iWheelIndex][SortedIndex].m_SymbolEx = _SymbolEx;
                    }
                }
            }
        }
    }
}
