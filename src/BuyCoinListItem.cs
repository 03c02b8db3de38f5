/*
 * Fills one row of the coin shop list from a product: coin amounts, bonus rate, price with
 * currency and VIP points. Optional labels are null-checked, but m_TotalCoinsLabel and
 * m_PriceLabel are written directly and must be assigned. SetDataVisible then shows or hides the
 * price-related labels.
 */
using UnityEngine;

public class BuyCoinListItem : MonoBehaviour
{
    public ProductTag m_ProductTag;
    public UILabel m_TotalCoinsLabel; // 總計

    public UILabel m_CurrencyLabel;  // 幣別標籤
    public UILabel m_PriceLabel;  // 價格標籤
    public UILabel m_VipPointLabel; // vip經驗值標籤

    public UIButton m_BuyButton;

    public GameObject m_RateObj; // 倍數obj
    public GameObject m_LuckyRateObj; // 幸運物件

    public UILabel m_FreeRateLabel; // 倍數標籤
    public UILabel m_BaseCoinsLabel;  // 基本coin

    public TreasureBowlTag m_TreasureBowlTag; // 夕陽聚寶盆tag
    public float m_fTreasureBowlTagAnimationDelayTime = 0.5f;

    /// <summary>
    /// Products priced in RMB show the local currency name and local price, and all others show the
    /// currency symbol and standard price; this overload always makes the row visible.
    /// </summary>
    public void updateData(ProductInfo vCommodity)
    {
        if (!string.IsNullOrEmpty(vCommodity.m_sLocalCurrencyName) && vCommodity.m_sLocalCurrencyName == "RMB")
        {
            this.updateData(vCommodity.m_dBaseCoins, vCommodity.m_dFreeRateCoins, vCommodity.m_dTotalCoins, vCommodity.m_sLocalCurrencyName, vCommodity.m_dLocalPrice, vCommodity.m_tag, vCommodity.m_bIsLuckyRate, true, vCommodity.m_iTotalVP);
        }
        else
        {
            this.updateData(vCommodity.m_dBaseCoins, vCommodity.m_dFreeRateCoins, vCommodity.m_dTotalCoins, vCommodity.m_sCurrencySymbol, vCommodity.m_dPrice, vCommodity.m_tag, vCommodity.m_bIsLuckyRate, true, vCommodity.m_iTotalVP);
        }
    }

    // 更新資料
    public void updateData(double dBaseCoins, double dFreeRate, double dTotalCoins, string sCurrencySymbol, double dPrice, ProductTag tag, bool bLuckyRate, bool bVisible, int iVipPoint)
    {
        if (this.m_BaseCoinsLabel != null)
            m_BaseCoinsLabel.text = string.Format("{0:N0}", dBaseCoins);

        // A rate of 0 shows Lucky; otherwise the rate minus 100 is rounded, so 150 shows 50% and
        // 100 shows 0%.
        if (this.m_FreeRateLabel != null)
            m_FreeRateLabel.text = dFreeRate == 0 ? "Lucky" : string.Format("{0}%", (int)Mathf.Round((float)(dFreeRate - 100)));

        m_TotalCoinsLabel.text = string.Format("{0:N0}", dTotalCoins);

        if(m_CurrencyLabel != null)
            m_CurrencyLabel.text = sCurrencySymbol;

        // Landscape shows only the number, while portrait puts the symbol on a line above the
        // price.
        m_PriceLabel.text = ScreenCtrl.Instance.IsScreenLandscape == true ? dPrice.ToString() : sCurrencySymbol + "\n" + dPrice.ToString();

        if (this.m_VipPointLabel != null)
        {
            MultLang.SetLabel(this.m_VipPointLabel, iVipPoint.ToString() + " VP");
        }

        SetDataVisible(bVisible);
    }

    // 設定Active
    public void SetDataVisible(bool bVisible)
    {

        // Only the currency, total and price labels are toggled; the base coin, rate and VIP
        // labels are left as they are.
        if (m_CurrencyLabel != null)
            this.SetGameobjectActive(m_CurrencyLabel.gameObject, bVisible);
        if (m_TotalCoinsLabel != null)
            this.SetGameobjectActive(m_TotalCoinsLabel.gameObject, bVisible);
        if (m_PriceLabel != null)
            this.SetGameobjectActive(m_PriceLabel.gameObject, bVisible);
    }

    // 設定SetTreasureBowlTag
    private void SetTreasureBowlTag(double _dPrice)
    {
        // When Check accepts the price, the tag's animation starts on this component after
        // m_fTreasureBowlTagAnimationDelayTime; otherwise nothing changes.
        bool Result = m_TreasureBowlTag.Check(_dPrice);

        if (Result == true)  // 要開啟
        {
            StartCoroutine(m_TreasureBowlTag.StartAnimation(m_fTreasureBowlTagAnimationDelayTime));
        }
    }

    // 設定Active
    private void SetGameobjectActive(GameObject _Gobj, bool _isActive)
    {
        if (_Gobj != null)
        {
            // Compares against activeInHierarchy, so an object under an inactive parent still gets
            // SetActive(true).
            if (_Gobj.activeInHierarchy != _isActive)
            {
                _Gobj.SetActive(_isActive);
            }
        }
    }
}
