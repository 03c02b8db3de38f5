/*
 * Extends the shared symbol-show controller to set the draw depth of the G95 animated symbols and
 * to keep scatter loops in step. The first symbol 2 whose stop animation is set up becomes the
 * reference. When any stopped symbol's animation completes, it starts looping with the reference's
 * loop time. ClearAllPrefab drops the reference for the next round.
 */
using UnityEngine;
using QUAVATO.SlotGameEx;
using DG.Tweening;

namespace QUAVATO
{
    /// <summary>
    /// 玩家派彩後，將可以中獎的圖騰顯示在前景的物件。
    /// </summary>
    public class G95_SymbolShowCtrl : UGUI_SymbolShowPrefabCtrl
    {
        /// <summary>
        /// First symbol 2 seen since the last ClearAllPrefab; its loop time is the one every
        /// stopped symbol copies.
        /// </summary>
        private G95_AnimSymCtrl m_FirstScatter;

        public override void ClearAllPrefab()
        {
            base.ClearAllPrefab();

            m_FirstScatter = null;
        }

        /// <summary>
        /// 播放輪帶停止時的動畫
        /// </summary>
        public override void PlayWheelStopAnimaPrefab(int SymbolId, Transform PrefabTform, int WheelIndex, int SortedIndex)
        {
            G95_AnimSymCtrl OneSymbolCtrl = PrefabTform.GetComponent<G95_AnimSymCtrl>();

            if (OneSymbolCtrl != null)
            {
                OneSymbolCtrl.SetDepth(GetDepth(WheelIndex, SortedIndex, SymbolId));
                // Clearing and then assigning makes OnScatterStopAnimComplete the only completion
                // handler, even when the prefab is reused.
                OneSymbolCtrl.Event_AnimComplete = null;
                OneSymbolCtrl.Event_AnimComplete = OnScatterStopAnimComplete;

                if (SymbolId == 2 && m_FirstScatter == null)
                {
                    m_FirstScatter = OneSymbolCtrl;
                }
            }
        }

        /// <summary>
        /// 播放 Bingo，事件呼叫前先判斷 Symbol ID
        /// </summary>
        public override void PlayBingoAnimaPrefab(int SymbolId, Transform PrefabTform, int WheelIndex, int SortedIndex)
        {
            G95_AnimSymCtrl OneSymbolCtrl = PrefabTform.GetComponent<G95_AnimSymCtrl>();

            if (OneSymbolCtrl != null)
            {
                OneSymbolCtrl.SetDepth(GetDepth(WheelIndex, SortedIndex, SymbolId));

                OneSymbolCtrl.PlayBingo(SymbolId);
            }
        }

        /// <summary>
        /// 進免費遊戲時，設定圖示動畫深度
        /// </summary>
        public override void PlayEnterSGBingoAnimaPrefab(int SymbolId, Transform PrefabTform, int WheelIndex, int SortedIndex)
        {
            G95_AnimSymCtrl OneSymbolCtrl = PrefabTform.GetComponent<G95_AnimSymCtrl>();

            if (OneSymbolCtrl != null)
            {
                OneSymbolCtrl.SetDepth(GetDepth(WheelIndex, SortedIndex, SymbolId));
            }
        }

        /// <summary>
        /// 將裁切遮罩建起來
        /// </summary>
        public void CreateTargetClipping(int WheelIndex, int SymbolIndex)
        {
            UGUI_SymbolEx _SymbolEx = m_WheelBlockControllerEx.WheelAry[WheelIndex].GetSymbolEx(SymbolIndex);
            SymbolShowSetting OneSetting = m_SymbolShowSettingList.Find(_SearchSymbolShowSetting => _SearchSymbolShowSetting.m_iSymbolID == _SymbolEx.m_SymbolInfo.SymbolID);

            if (OneSetting != null)
            {
                m_SymbolShowInfoAry[WheelIndex][SymbolIndex].m_SymbolEx = _SymbolEx;

                if (OneSetting.m_bOffClipping)
                {
                    CreatOffClippingTform(_SymbolEx, WheelIndex, SymbolIndex);
                }
            }
        }

        public void HideAnimObj(int WheelIndex, int SymbolIndex)
        {
            HideAnimaPrefab(WheelIndex, SymbolIndex);
        }

        private int GetDepth(int WheelIndex, int SymbolIndex, int SymbolID)
        {
            // Wheel 2, row 3 gives 2 × 6 + 3 = 15 plus the symbol setting's offset; wheels stay in
            // separate ranges only while a wheel shows at most six rows.
            return (WheelIndex * 6) + SymbolIndex + MainGameHostEx.MonoRef.GetSymbolSetting.CheckSymbolDepth(SymbolID);
        }

        private void OnScatterStopAnimComplete(G95_AnimSymCtrl Ctrl)
        {
            if (m_FirstScatter != null && m_FirstScatter.gameObject.activeInHierarchy)
            {
                // Every stopped symbol, the reference included, starts looping with the
                // reference's loop time, but only while that reference is still active.
                Ctrl.PlayLoop(m_FirstScatter.GetLoopTime());
            }

            // Cleared so the handler runs once per SetUp in PlayWheelStopAnimaPrefab.
            Ctrl.Event_AnimComplete = null;
        }
    }
}
