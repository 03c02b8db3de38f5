/*
 * Hands symbol win animations to the wheel block controller passed in, first stopping the running
 * special-symbol animation and this controller's coroutines when the win involves a special
 * symbol.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace QUAVATO
{
    public class G61_FrameControllerEx : FrameControllerEx
    {
        public override void ShowSymbolAnim(List<short[]> AnimPosList, WheelblockCtrlExBase WheelBlockCtrl, bool bIsSpecialSymbol)
        {
            // Special-symbol wins first stop the running special-symbol animation and this
            // controller's coroutines.
            if (bIsSpecialSymbol)
            {
                StopSGSymbolAnim();//增加強制停止招財
                StopAllCoroutines();
            }
            // The passed controller is stored in the inherited field before the call, replacing
            // any controller kept from an earlier win.
            m_WheelBlocksCtrl = WheelBlockCtrl;
            m_WheelBlocksCtrl.ShowBingoSymbolAnim(AnimPosList, bIsSpecialSymbol);
        }
    }
}
