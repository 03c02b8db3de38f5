/*
 * Fills the pre-spin sales panel from a RouletteData's product: base coins, highest multiplier and
 * price. AfterSpin swaps it for the post-spin panel.
 */
using UnityEngine;

namespace FortuneWheel 
{
    public class SaleInfoCtrl : MonoBehaviour 
    {
        [SerializeField]
        private GameObject m_BeforeSpinPanel;
        [SerializeField]
        private GameObject m_AfterSpinPanel;
        [Space(5f)]
        [SerializeField]
        private UIWidgetGrid m_MultiplyRow;
        [SerializeField]
        private UILabel m_BaseCoinLabel;
        [SerializeField]
        private UILabel m_MaxMultiplierLabel;
        [SerializeField]
        private UILabel m_PriceLabel;
        #region Initalization
        void Awake()
        {
            m_BeforeSpinPanel.SetActive(true);
            m_AfterSpinPanel.SetActive(false);
        }

        public void InitSaleInfo(RouletteData _data)
        {
            m_BeforeSpinPanel.SetActive(true);
            m_AfterSpinPanel.SetActive(false);
            ProductInfo _info = _data.GetProduct();
            string _baseCoinText = _info.m_dBaseCoins.ToString("N0");
            // "N0" adds group separators, so 100000 becomes "100,000" (7 characters) and already
            // gets the smaller font; shorter values leave fontSize as it is.
            if (_baseCoinText.Length >= 7)
            {
                m_BaseCoinLabel.fontSize = 26;
            }
            m_BaseCoinLabel.text = _baseCoinText;
            m_MultiplyRow.InitSize();
            // A whole rate shows no decimals, such as x3; any other rate shows one decimal, such
            // as x2.5.
            string _format = BaseFunc.isIntegerNumber(_data.m_fMaxRate.ToString()) ? "N0" : "N1";
            m_MaxMultiplierLabel.text = "x" + _data.m_fMaxRate.ToString(_format);
            // Only the currency name RMB shows the local price with ¥; every other case shows
            // m_dPrice with $.
            if (!string.IsNullOrEmpty(_info.m_sLocalCurrencyName) && _info.m_sLocalCurrencyName == "RMB")
            {
                m_PriceLabel.text = "¥" + _info.m_dLocalPrice;
            }
            else
            {
                m_PriceLabel.text = "$" + _info.m_dPrice;
            }
        }
        #endregion
        public void AfterSpin()
        {
            m_BeforeSpinPanel.SetActive(false);
            m_AfterSpinPanel.SetActive(true);
        }
    }
}
