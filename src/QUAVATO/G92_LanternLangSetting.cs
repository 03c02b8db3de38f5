using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// 東亞 -【使用類】語系設定
    /// </summary>
    public class G92_LanternLangSetting : MonoBehaviour
    {
        /// <summary>
        /// 王冠JP 語系 (固定 3 , 用 3 種語系快取回傳對應皇冠圖片)
        /// </summary>
        [SerializeField] private SetMultLangWithImage[] m_JackpotTitleLangAry;

        /// <summary>
        /// 獲取 -- 免費黃金大紅燈籠標題圖
        /// </summary>
        /// <param name="SymbolID"> JP 的符號 </param>
        public Sprite GetJPTitle(int SymbolID)
        {
            // Assumes the jackpot symbols run consecutively starting at JackpotA, with the array
            // in the same order; an ID outside that range throws IndexOutOfRangeException.
            var index = SymbolID - (int)SlotSymbol.JackpotA;
            return m_JackpotTitleLangAry[index].GetMutLangSprite();
        }
 
    }
}
