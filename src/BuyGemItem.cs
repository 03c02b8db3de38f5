/*
 * Fills one gem-store product tile from a ProductInfo and reports which product was bought.
 * SetData writes the gem counts, VP bonus, price and tag badges, and stores the product's pay ID
 * and the window's click handler. OnClick later wraps that pay ID in a JSON object and passes it
 * to the handler. Start must run before SetData, because SetData positions the gem label relative
 * to the position Start records.
 */
using UnityEngine;

public class BuyGemItem : MonoBehaviour
{
    #region [ 預設按鈕 ]

    /// <summary>
    /// [獲得寶石數字面板]
    /// </summary>
    [Header("可獲得寶石數")]
    [SerializeField] MultLangBehaviour m_GemAmountMultLang;
    
    /// <summary>
    /// 優惠前的寶石數字面板
    /// </summary>
    [Header("優惠前寶石數")]
    [SerializeField] MultLangBehaviour m_BaseGemAmountMultLang;

    /// <summary>
    /// [獲得VP面板]
    /// </summary>
    [Header("可獲得VP")]
    [SerializeField] UILabel m_VpLabel;

    /// <summary>
    /// [實際購買金額]
    /// </summary>
    [Header("銷售價格")]
    [SerializeField] UILabel m_PriceLabel;

    /// <summary>
    /// [熱銷品項Icon]
    /// </summary>
    [Header("HOT標籤")]
    [SerializeField] GameObject m_SaleTagObj;

    /// <summary>
    /// 特價優惠標簽
    /// </summary>
    [Header("SALE標籤")]
    [SerializeField] GameObject m_HotSaleTagObj;
    #endregion

    #region [ 欄位 ]

    /// <summary>
    /// 當前物件product_id
    /// </summary>
    string m_sPayID;
    #endregion
    #region [ Event - 購買按鈕 ]
    public event VoidJSONCallBack m_BuyClickCallback = null;
    /// <summary>
    /// Design-time local position of the total-gem label. It is the anchor for shifting that label
    /// when a base amount is also shown.
    /// </summary>
    Vector3 m_OriV3;
    #endregion
    private void Start()
    {
        m_OriV3 = m_GemAmountMultLang.transform.localPosition;
    }
    /// <summary>
    /// 按下購買按鈕
    /// </summary>
    public void OnClick(GameObject sender)
    {
        // Clicks before SetData has supplied a handler do nothing.
        if (m_BuyClickCallback != null)
        {
            JSON data = new JSON();
            data["pay_id"] = m_sPayID;

            m_BuyClickCallback(data);
        }
    }

    #region [ Functions ]

    /// <summary>
    /// 帶入product data
    /// </summary>
    public void SetData(ProductInfo _ProductInfo, VoidJSONCallBack onClick)
    {
        m_sPayID = _ProductInfo.m_sPayID;
        double _dBaseGemAmount = _ProductInfo.m_dBaseGems;

        double _dTotalGemAmount = _ProductInfo.m_dTotalGems;
        m_GemAmountMultLang.SetLabelString("gem_amount", _dTotalGemAmount.ToString());
        //實際獲得寶石大於原本寶石數
        if (_dTotalGemAmount > _dBaseGemAmount)
        {
            m_BaseGemAmountMultLang.gameObject.SetActive(true);
            m_BaseGemAmountMultLang.SetLabelString("gem_amount", _dBaseGemAmount.ToString());

            // Both amounts are shown, so the total moves 30 units below its recorded position. For
            // example, base 100 and total 120 shows both 100 and 120.
            m_GemAmountMultLang.transform.localPosition = new Vector3(m_OriV3.x, m_OriV3.y - 30);
        }
        else
        {
            // SetData can run again on the same tile, so the label is put back at its recorded
            // position in case an earlier bonus product left it shifted.
            m_GemAmountMultLang.transform.localPosition = m_OriV3;
            m_BaseGemAmountMultLang.gameObject.SetActive(false);
        }
        //活動商品的標籤
        if (_ProductInfo.m_tag == ProductTag.MOST_POP)
        {
            m_SaleTagObj.SetActive(false);
            m_HotSaleTagObj.SetActive(true);
        }
        else if (_ProductInfo.m_tag == ProductTag.BEST_VALUE)
        {
            m_SaleTagObj.SetActive(true);
            m_HotSaleTagObj.SetActive(false);
        }
        else
        {
            m_SaleTagObj.SetActive(false);
            m_HotSaleTagObj.SetActive(false);
        }
        //получить VP
        int _iVipPonits = _ProductInfo.m_iTotalVP;
        m_VpLabel.text = "+ " + _iVipPonits.ToString() + " VP";

        // Only the RMB currency uses the local price with a yen sign. Every other currency shows
        // m_dPrice with a dollar sign, so 4.99 becomes "$ 4.99".
        if (_ProductInfo.m_sLocalCurrencyName == "RMB")
        {
            m_PriceLabel.text = "¥ " + _ProductInfo.m_dLocalPrice;
        }
        else
		{
			m_PriceLabel.text = "$ " + _ProductInfo.m_dPrice;
		}
        // A null handler keeps the previous one; a non-null handler replaces it rather than adding
        // to it.
        if (onClick != null)
            m_BuyClickCallback = onClick;
    }

    #endregion
}
