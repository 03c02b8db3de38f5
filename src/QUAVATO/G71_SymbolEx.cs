/*
 * After the base symbol change, Special-type symbols draw mirrored horizontally and every other
 * type resets to no flip, so a reused sprite never keeps a stale mirror.
 */
using System;
using UnityEngine;

namespace QUAVATO
{
    // 特殊符號水平翻轉顯示
    public class G71_SymbolEx : SymbolEx 
    {
        public override void ChangeSymbol(SlotGameEx.SymbolInfomation Info)
        {
            base.ChangeSymbol(Info);
            if (Info.Type == SlotGameEx.SymbolType.Special) {
                m_Sprite.flip = UIBasicSprite.Flip.Horizontally;
            } else {
                m_Sprite.flip = UIBasicSprite.Flip.Nothing;
            }
        }
    }
}
