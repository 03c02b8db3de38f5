/*
 * Fills a sold-out popup from its ebg JSON. The bought amount and the cost go into the localized
 * content label, and every cost sprite shows a coin or gem icon depending on which cost key is
 * present. Widget grids are resized after the text changes, and a close callback registered
 * through RegistCloseCallback runs once when the popup is destroyed.
 */
using UnityEngine;

public class SoldOutPopMsg : PopUpMessageBaseData
{
    //Label content
    public MultLangBehaviour m_ContentMultLang;
    public UISprite[] m_CostSprites;
    public UIWidgetGrid[] m_UIWidgetGrids;

	string m_CostSpriteName;
    private VoidEmptyCallBack m_CloseCallback;

    void Start()
    {
        if (ebg != null)
        {
            int buyAmount = ebg.ToInt("amount");

            double cost = 0f;
            if (ebg.fields.ContainsKey("cost_coin"))
            {
                cost = ebg.ToDouble("cost_coin");
				m_CostSpriteName = "SL_Common_coin";
            }
            // When both keys are present, the gem cost and icon win because they are read second.
            // With neither key, the cost shows 0 and the sprite name is left unset.
            if (ebg.fields.ContainsKey("cost_gem"))
            {
                cost = ebg.ToDouble("cost_gem");
				m_CostSpriteName = "SL_Gem";
            }

			for(int i = 0 ; i < m_CostSprites.Length; ++i)
            {
				m_CostSprites[i].spriteName = m_CostSpriteName;
            }

            // N0 formats with group separators and no decimals, so 12345.6 becomes 12,346 in an
            // English culture.
            m_ContentMultLang.SetLabelString("buy_amount", buyAmount.ToString("N0"));
            m_ContentMultLang.SetLabelString("buy_cost", cost.ToString("N0"));

            for (int i = 0; i < m_UIWidgetGrids.Length; ++i)
            {
                m_UIWidgetGrids[i].InitSize();
            }
        }
    }

    void OnDestroy()
    {
        if (m_CloseCallback != null)
        {
            m_CloseCallback();
            // The callback is cleared after running so it fires only once.
            m_CloseCallback = null;
        }
    }




    public void RegistCloseCallback(VoidEmptyCallBack callback)
    {
        m_CloseCallback = callback;
    }
}
