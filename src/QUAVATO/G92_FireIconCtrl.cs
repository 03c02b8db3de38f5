/*
 * Spawns pooled fire icons over the rows of one wheel that carry fire status, leaving out rows
 * whose lanterns are being kindled.
 */
using PathologicalGames;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// 高倍場火焰控制腳本
    /// </summary>
    public class G92_FireIconCtrl : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_FireIconPrefabs = null;
        [SerializeField]
        private GameObject m_FireIconRoot = null;
        [SerializeField]
        private SpawnPool m_Pool = null;

        /// <summary>
        /// 顯示火焰圖示(飛行道具特效)
        /// </summary>
        /// <param name="WheelIndex"> 目標輪軸ID </param>
        /// <param name="KindleAry"> 目標輪軸上被提燈的位置資料 </param>
        public void ShowFireIcons(int WheelIndex, G92_LanternData[] KindleAry)
        {
            G92_WheelEx Wheel = G92_GameManager.Instance.WheelCtrl.WheelAry[WheelIndex] as G92_WheelEx;
            // Rows are scanned from SymbolAmount - 2 down to StopRow. For example, with
            // SymbolAmount 10 and 3 open frames, StopRow is 6 and rows 8, 7 and 6 are checked.
            // With 0 open frames the loop does not run.
            int StopRow = Wheel.SymbolAmount - 1 - G92_GameManager.Instance.CloudsCtrl.GetOpenFrameCount(WheelIndex);
            int LeftPauseCount = 0;

            if (KindleAry != null)
            {
                LeftPauseCount = KindleAry.Length;
            }

            for (int i = Wheel.SymbolAmount - 1/*待機小雲那一格*/ - 1; i >= StopRow; i--)//算特效每目的地格子
            {
                if (Wheel.GetFireStatus(i))
                {
                    // Each kindled row uses up one pause and gets no icon. Once LeftPauseCount
                    // reaches 0, no further lookups are made.
                    if (LeftPauseCount > 0 && System.Array.FindIndex(KindleAry, o => o.SymbolIndex == i) > -1)
                    {
                        LeftPauseCount--;
                    }
                    else
                    {
                        UGUI_SymbolEx Symbol = Wheel.GetSymbolEx(i);
                        CreateFireIcon(Symbol.transform.position);
                    }
                }
            }
        }
        /// <summary>
        /// 創建火焰圖示
        /// </summary>
        /// <param name="Pos">目標位置</param>
        private void CreateFireIcon(Vector3 Pos)
        {
            Transform Fire = m_Pool.Spawn(m_FireIconPrefabs, m_FireIconRoot.transform);
            Fire.localScale = Vector3.one;
            Fire.position = Pos;
            // Handing the pool to AutoDespawnObj lets the icon return itself to the same pool.
            Fire.GetComponent<AutoDespawnObj>().SetPool(m_Pool);
        }
    }
}
