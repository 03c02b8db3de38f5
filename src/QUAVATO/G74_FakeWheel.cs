/*
 * Sets a fixed array of symbols to show either wheel result ids or a pattern of
 * m_iGoldenFishSymbolId and m_iEmptySymbolId symbols, building each one through the symbol
 * setting's CreateSymbolInfo. init calls Init on every symbol, SetWheelResult copies visible
 * result rows in order, SetLockGoldenFishData maps one flag to each symbol, and ResetToEmpty sets
 * every symbol to the empty id.
 */
using UnityEngine;
using System.Collections.Generic;
using QUAVATO;

namespace QUAVATO
{
    public class G74_FakeWheel : MonoBehaviour
    {
        [SerializeField] 
        private SymbolEx[] m_SymbolAry = default;

        private readonly int m_iEmptySymbolId; //空值編號

        private readonly int m_iGoldenFishSymbolId = 5; //鎖龍軸的代號

        public void init()
        {
            for (int i = 0; i < m_SymbolAry.Length; i++)
            {
                m_SymbolAry[i].Init();
            }
        }

        public void SetWheelResult(List<short[]> _WheelResult, int _iHideSymbolAmount, int _iVisibleSymbolAmount)
        {
            // Only the visible rows of each result array are copied, from _iHideSymbolAmount up
            // to, but not including, _iHideSymbolAmount plus _iVisibleSymbolAmount, and they go to
            // consecutive symbols. Example: 5 arrays with 1 hidden and 3 visible rows fill
            // m_SymbolAry[0] to [14], so the array needs at least Count × visible entries.
            int iTargetSymbolAmount = _iHideSymbolAmount + _iVisibleSymbolAmount;
            int iJumpAmount = 0;

            for (int _iWheelHeight = 0; _iWheelHeight < _WheelResult.Count; _iWheelHeight++)
            {
                for (int _iSymbolIndex = _iHideSymbolAmount; _iSymbolIndex < iTargetSymbolAmount; _iSymbolIndex++)
                {
                    SlotGameEx.SymbolInfomation _SymbolInfo = MainGameHostEx.MonoRef.GetSymbolSetting.CreateSymbolInfo(_WheelResult[_iWheelHeight][_iSymbolIndex], 0);
                    m_SymbolAry[iJumpAmount].ChangeSymbol(_SymbolInfo);
                    iJumpAmount += 1;
                }
            }
        }

        public void SetLockGoldenFishData(bool[] _WheelResult)
        {
            // _WheelResult is read at the same index as each symbol, so it needs at least as many
            // entries as m_SymbolAry. A true entry gives m_iGoldenFishSymbolId and a false one
            // gives m_iEmptySymbolId.
            for (int i = 0; i < m_SymbolAry.Length; i++)
            {
                SlotGameEx.SymbolInfomation _SymbolInfo = null;
                if (_WheelResult[i])
                {
                    _SymbolInfo = MainGameHostEx.MonoRef.GetSymbolSetting.CreateSymbolInfo(m_iGoldenFishSymbolId, 0);
                }
                else
                {
                    _SymbolInfo = MainGameHostEx.MonoRef.GetSymbolSetting.CreateSymbolInfo(m_iEmptySymbolId, 0);
                }
                m_SymbolAry[i].ChangeSymbol(_SymbolInfo);
            }
        }

        public void ResetToEmpty()
        {
            for (int i = 0; i < m_SymbolAry.Length; i++)
            {
                SlotGameEx.SymbolInfomation _SymbolInfo = MainGameHostEx.MonoRef.GetSymbolSetting.CreateSymbolInfo(m_iEmptySymbolId, 0);
                m_SymbolAry[i].ChangeSymbol(_SymbolInfo);
            }
        }
    }
}
