/*
 * Adds two reel behaviours to the base symbol display. On the wheel controller's bingo event, it
 * asks the feature bar to play a win animation for each row list holding the value 1.
 * ChangeWheelToSpecialWild rebuilds one wheel's visible rows as a single symbol 6 in the centre,
 * with symbol 0 elsewhere. The bingo handler is attached in InitialFinish and detached in
 * DeInitialFinish.
 */
using QUAVATO.SlotGameEx;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    public class G78_SymbolShowCtrl : UGUI_SymbolShowPrefabCtrl
    {
        [SerializeField] private G78_FeatureBar m_FeatureBar;

        readonly private int m_EmptySymbolId = 0;
        readonly private int m_iVisibleCenterSymbolIndex = 1;

        readonly private int m_SpecialWildWheelSymbolId = 6;

        protected override void InitialFinish()
        {
            this.m_WheelBlockControllerEx.Event_ShowBingo += ExtraSpawnBingoAnimaPrefab;
        }

        protected override void DeInitialFinish()
        {
            this.m_WheelBlockControllerEx.Event_ShowBingo -= ExtraSpawnBingoAnimaPrefab;
        }

        /// <summary>
        /// The inner break stops at the first 1 in each list, so each list triggers at most one
        /// call; for example, {0,1,1} triggers one call with that list's index.
        /// </summary>
        private void ExtraSpawnBingoAnimaPrefab(List<short[]> _SymbolList, bool _bIsShowSGBingo)
        {
            bool _bHaveWild = false;
            for (int row = 0; row < _SymbolList.Count; row++)
            {
                _bHaveWild = false;
                for (int col = 0; col < _SymbolList[row].Length; col++)
                {
                    if (_SymbolList[row][col] == 1)
                    {
                        m_FeatureBar.PlayWheelWildWinAnima(row);
                        _bHaveWild = true;
                    }

                    if (_bHaveWild)
                    {
                        break;
                    }

                }
            }
        }

        /// <summary>
        /// Clears the wheel's pooled overlays first, which needs the wheel to be a G78_WheelEx.
        /// Rows run from OutOfTopSymbolAmount up to, but not including, that plus
        /// VisibleSymbolAmount; with 1 hidden top row and 3 visible rows, slots 1 to 3 are
        /// rewritten and slot 2, visible index 1, gets symbol 6.
        /// </summary>
        public void ChangeWheelToSpecialWild(int _iWheelIndex)
        {
            ((G78_WheelEx)m_WheelBlockControllerEx.WheelAry[_iWheelIndex]).ShowOriginalWheel();

            int _StartIndexAll = m_WheelBlockControllerEx.WheelAry[_iWheelIndex].VisibleSymbolAmount + m_WheelBlockControllerEx.WheelAry[_iWheelIndex].OutOfTopSymbolAmount;
            int _iShowWildIndex = m_iVisibleCenterSymbolIndex + m_WheelBlockControllerEx.WheelAry[_iWheelIndex].OutOfTopSymbolAmount;
            for (int i = m_WheelBlockControllerEx.WheelAry[_iWheelIndex].OutOfTopSymbolAmount; i < _StartIndexAll; i++)
            {
                // Any stop animation still shown on the slot is hidden before the symbol under it
                // changes.
                if (m_SymbolShowInfoAry[_iWheelIndex][i].m_WheelStopAnimaPrefabTform != null)
                {
                    HideAnimaPrefab(_iWheelIndex, i);
                }
                m_SymbolShowInfoAry[_iWheelIndex][i].m_SymbolEx = null;

                SlotGameEx.SymbolInfomation _SymbolInfoEx = null;
                if (i == _iShowWildIndex)
                {
                    _SymbolInfoEx = MainGameHostEx.MonoRef.GetSymbolSetting.CreateSymbolInfo(m_SpecialWildWheelSymbolId, 0);
                    m_WheelBlockControllerEx.WheelAry[_iWheelIndex].GetSymbolEx(_iShowWildIndex).ChangeSymbol(_SymbolInfoEx);
                }
                else
                {
                    _SymbolInfoEx = MainGameHostEx.MonoRef.GetSymbolSetting.CreateSymbolInfo(m_EmptySymbolId, 0);
                    m_WheelBlockControllerEx.WheelAry[_iWheelIndex].GetSymbolEx(i).ChangeSymbol(_SymbolInfoEx);
                }
            }
        }
    }
}
