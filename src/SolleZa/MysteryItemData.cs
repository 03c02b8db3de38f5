/*
 * Parses one mystery-store item from JSON into read-only fields. These are the flash sale,
 * product, pay and currency ids, a currency type, title and info texts, a detail URL, a picture
 * URL, original and sale prices, VIP points, a panel type and a sold-out flag. When the currency
 * type is "money", it also builds a ProductInfo for the sale price, tagged as a mystery-store
 * sale. For any other currency type GetProductInfo returns null, so callers must check it before
 * use.
 */
using UnityEngine;

namespace SolleZa
{
    public class MysteryItemData
    {
        private ProductInfo m_ProductInfo = null;
        private string m_sFlashSaleId = string.Empty;
        private string m_sProductId = string.Empty;
        private string m_sPayId = string.Empty;
        private string m_sCurrencyId = string.Empty;
        private string m_sCurrencyType = string.Empty;
        private string m_sTitle = string.Empty;
        private string m_sInfo = string.Empty;
        private string m_sDetailInfoUrl = string.Empty;
        private string m_sPicUrl = string.Empty;
        private double m_dOriginalPrice = -1;
        private double m_dOnsalePrice = -1;
        private int m_iVipPoint = -1;
        private int m_iPanelType = -1;
        /// <summary>
        /// Starts true, but the constructor always overwrites it from sold_out.
        /// </summary>
        private bool m_isSoleOut = true;

        public MysteryItemData(JSON _JsData)
        {
            this.m_sFlashSaleId = _JsData.ToString("flash_sale_id");
            this.m_sProductId = _JsData.ToString("product_id");
            this.m_sPayId = _JsData.ToString("pay_id");
            this.m_sCurrencyId = _JsData.ToString("currency_id");
            this.m_sCurrencyType = _JsData.ToString("currency_type");
            this.m_sTitle = _JsData.ToString("title");
            this.m_sInfo = _JsData.ToString("info");
            // Every backslash is removed from the detail URL, so an escaped value such as a\/b
            // becomes a/b.
            this.m_sDetailInfoUrl = _JsData.ToString("detail_info").Replace("\\",string.Empty);
            this.m_sPicUrl = _JsData.ToString("pic_url");
            this.m_dOriginalPrice = _JsData.ToDouble("original_price");
            this.m_dOnsalePrice = _JsData.ToDouble("on_sale_price");
            this.m_iVipPoint = _JsData.ToInt("vip_point");
            this.m_iPanelType = _JsData.ToInt("panel_type");
            this.m_isSoleOut = _JsData.ToBoolean("sold_out");

            // The match is exact and case-sensitive, so "Money" or an empty type gives no
            // ProductInfo.
            if (this.m_sCurrencyType == "money")
            {
                // ProductInfo gets the on-sale price, not the original price. The argument order
                // is flash sale id, pay id, then product id.
                this.m_ProductInfo = new ProductInfo(this.m_sFlashSaleId,this.m_sPayId,this.m_sProductId, ProductInfo.EventKind.Mystery_Store_Sale, this.m_sCurrencyId, this.m_dOnsalePrice);
            }
        }

        #region property
        public string sFlashSaleId
        {
            get
            {
                return this.m_sFlashSaleId;
            }
        }

        public string sProductId
        {
            get
            {
                return this.m_sProductId;
            }
        }

        public string sPayId
        {
            get
            {
                return this.m_sPayId;
            }
        }

        public string sCurrencyId
        {
            get
            {
                return this.m_sCurrencyId;
            }
        }

        public string sCurrencyType
        {
            get
            {
                return this.m_sCurrencyType;
            }
        }

        public string sTitle
        {
            get
            {
                return this.m_sTitle;
            }
        }

        public string sInfo
        {
            get
            {
                return this.m_sInfo;
            }
        }

        public string sDetailInfoUrl
        {
            get
            {
                return this.m_sDetailInfoUrl;
            }
        }

        public string sPicUrl
        {
            get
            {
                return this.m_sPicUrl;
            }
        }

        public double dOriginalPrice
        {
            get
            {
                return this.m_dOriginalPrice;
            }
        }

        public double dOnSalePrice
        {
            get
            {
                return this.m_dOnsalePrice;
            }
        }

        public int iVipPoint
        {
            get
            {
                return this.m_iVipPoint;
            }
        }

        public int iPanelType
        {
            get
            {
                return this.m_iPanelType;
            }
        }

        public bool isSoldOut
        {
            get
            {
                return this.m_isSoleOut;
            }
        }

        public ProductInfo GetProductInfo
        {
            get
            {
                return m_ProductInfo;
            }
        }
        #endregion
    }
}
