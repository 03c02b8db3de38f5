/*
 * Extends the base symbol change so that a title image shows only for Special symbols with an ID
 * above 4, its sprite looked up by ID in the game manager's language setting; any other symbol
 * hides it.
 */
using UnityEngine;
using UnityEngine.UI;
using QUAVATO.SlotGameEx;

namespace QUAVATO
{
    public class G92_SymbolEx : UGUI_SymbolEx
    {
        [SerializeField]
        Image m_JackpotTitle;

        public override void ChangeSymbol(SlotGameEx.SymbolInfomation _info)
        {
            base.ChangeSymbol(_info);

            if (_info.SymbolID > 4 && _info.Type == SymbolType.Special)
            {
                m_JackpotTitle.gameObject.SetActive(true);
                m_JackpotTitle.sprite = G92_GameManager.Instance.LangSetting.GetJPTitle(_info.SymbolID);
            }
            else
            {
                m_JackpotTitle.gameObject.SetActive(false);
            }
        }
    }
}
