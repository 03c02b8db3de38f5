/*
 * Makes special wild symbols (ID 4) show their values when their win animation plays. The values
 * come from a table indexed by wheel and sorted position. Start fills the table with zeros,
 * SetSpecialWildResult replaces it whole, and PlayBingoAnimaPrefab reads it before handing off to
 * the base class.
 */
using UnityEngine;

/****************************************************
 * 目錄控制
 ***************************************************/

namespace QUAVATO
{
    /** @brief <b style="color:#AA00FF;" >輪軸目錄控制</b> */
    public class G102_SymbolShowCtrl : UGUI_SymbolShowPrefabCtrl
    {
        /** @brief <b style="color:#AA00FF;" >招財鼠ID</b> */
        private const int m_SpecialWildID = 4;
        /** @brief <b style="color:orange" >招財鼠位置與數值結果</b> */
        private short[][] m_SpWildResult;

        #region Start

        private void Start()
        {
            m_SpWildResult = new short[m_WheelBlockControllerEx.WheelAry.Length][];
            for (int i = 0; i < m_SpWildResult.Length; i++)
            {
                m_SpWildResult[i] = new short[m_WheelBlockControllerEx.WheelAry.Length];
                for (int j = 0; j < m_SpWildResult[i].Length; j++)
                {
                    m_SpWildResult[i][j] = 0;
                }
            }
        }
        #endregion

        #region SetSpecialWildResult

        /** @brief <b style="color:orange" >設定招財鼠位置與數值結果</b> */
        public void SetSpecialWildResult(short[][] _result)
        {
            // The caller's array is kept by reference, so later changes to it show up here. It
            // must be indexable by wheel index and sorted position.
            m_SpWildResult = _result;
        }
        #endregion

        #region PlayBingoAnimaPrefab

        /** @brief <b style="color:#AA00FF;" >播放圖案動畫</b> */
        public override void PlayBingoAnimaPrefab(int _iSymbolId, Transform _PrefabTform, int _iWheelIndex, int _iSortedIndex)
        {
            // A zero entry means no value, so the prefab keeps its text, but the base animation
            // always plays. The prefab must carry a G102_SpecialWildCtrl, which shows the value
            // with thousands separators.
            if (m_SpWildResult[_iWheelIndex][_iSortedIndex] != 0 && _iSymbolId == m_SpecialWildID)
            {
                _PrefabTform.GetComponent<G102_SpecialWildCtrl>().SetNumberValue(m_SpWildResult[_iWheelIndex][_iSortedIndex]);
            }
            base.PlayBingoAnimaPrefab(_iSymbolId, _PrefabTform, _iWheelIndex, _iSortedIndex);
        }
        #endregion
    }
}
