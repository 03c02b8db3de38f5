/*
 * Fills a grid of serialized symbol cells by building symbol info through
 * MainGameHostEx.MonoRef.GetSymbolSetting and passing it to each cell's ChangeSymbol. The cells
 * can show a spin result, per-cell golden fish flags, or the empty symbol in every cell.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// 用於即時繪製的假輪軸
    /// </summary>
    public class G99_FakeWheel : MonoBehaviour
    {
        private readonly int m_iEmptySymbolId;

        /// <summary>
        /// Cells are laid out column by column, matching the order SetWheelResult writes them.
        /// </summary>
        [SerializeField]
        private SymbolEx[] m_SymbolAry;

        /// <summary>
        /// Symbol id shown in cells whose golden fish flag is true.
        /// </summary>
        private readonly int m_iGoldenFishSymbolId = 5;

        public void init()
        {
            for (int i = 0; i < m_SymbolAry.Length; i++)
            {
                m_SymbolAry[i].Init();
            }
        }

        /// <summary>
        /// 設定輪盤的結果：每欄略過隱藏格，依序填入可見格
        /// </summary>
        public void SetWheelResult(
            List<short[]> _WheelResult,
            int _iHideSymbolAmount,
            int _iVisibleSymbolAmount)
        {
            // Exclusive row bound. For example, 1 hidden and 3 visible rows reads rows 1 to 3 of
            // each column.
            int visibleEnd = _iHideSymbolAmount + _iVisibleSymbolAmount;
            // Shared across columns, so with 3 visible rows, column 1 row 1 lands in cell 3. The
            // cell array needs at least columns × visible entries.
            int symbolIndex = 0;

            for (int col = 0; col < _WheelResult.Count; col++)
            {
                for (int row = _iHideSymbolAmount; row < visibleEnd; row++)
                {
                    var info = MainGameHostEx.MonoRef.GetSymbolSetting.CreateSymbolInfo(_WheelResult[col][row], 0);
                    m_SymbolAry[symbolIndex].ChangeSymbol(info);
                    symbolIndex++;
                }
            }
        }

        /// <summary>
        /// 設定鎖定金魚分佈：有金顯示 m_iGoldenFishSymbolId，無金顯示 m_iEmptySymbolId
        /// </summary>
        public void SetLockGoldenFishData(bool[] _WheelResult)
        {
            // The flag array is read by cell index, so it must be at least as long as m_SymbolAry.
            for (int i = 0; i < m_SymbolAry.Length; i++)
            {
                QUAVATO.SlotGameEx.SymbolInfomation info = null;
                if (_WheelResult[i])
                {
                    info = MainGameHostEx.MonoRef.GetSymbolSetting.CreateSymbolInfo(m_iGoldenFishSymbolId, 0);
                }
                else
                {
                    info = MainGameHostEx.MonoRef.GetSymbolSetting.CreateSymbolInfo(m_iEmptySymbolId, 0);
                }
                m_SymbolAry[i].ChangeSymbol(info);
            }
        }

        /// <summary>
        /// 重置：全部格子顯示空白符號
        /// </summary>
        public void ResetToEmpty()
        {
            for (int i = 0; i < m_SymbolAry.Length; i++)
            {
                var empty = MainGameHostEx.MonoRef.GetSymbolSetting.CreateSymbolInfo(m_iEmptySymbolId, 0);
                m_SymbolAry[i].ChangeSymbol(empty);
            }
        }


        public G99_FakeWheel()
        {
        }
    }
}
