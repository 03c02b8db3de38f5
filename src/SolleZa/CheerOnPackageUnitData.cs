/*
 * Parses one cheer-on package offer from JSON: flash sale, product, pay and currency ids, price,
 * coin amount, buff time, VIP points, an event name and a score rate. The properties sit in a
 * region above the fields they read, and all values are fixed after construction. Only score_rate
 * is optional; every other key is read unconditionally.
 */
using UnityEngine;

namespace SolleZa
{
    public class CheerOnPackageUnitData
    {
        #region property
        private float m_fCheerOnTime;
        private int m_iVpPoint;

        public string sFlashSaleId
        {
            get
            {
                return m_sFlashSaleId;
            }
        }
        public string sProductId
        {
            get
            {
                return m_sProductId;
            }
        }
        public string sPayId
        {
            get
            {
                return m_sPayId;
            }
        }
        public string sCurrencyId
        {
            get
            {
                return m_sCurrencyId;
            }
        }
        public double dPrice
        {
            get
            {
                return m_dPrice;
            }
        }
        public double dCoin
        {
            get
            {
                return m_dCoin;
            }
        }
        public float fCheerOnTime
        {
            get
            {
                return m_fCheerOnTime;
            }
        }
        public int iVpPoint
        {
            get
            {
                return m_iVpPoint;
            }
        }

        public string sEvent
        {
            get
            {
                return m_sEvent;
            }
        }

        public int iScoreRate
        {
            get
            {
                return m_iScoreRate;
            }
        }

        #endregion


        private string m_sFlashSaleId = string.Empty;
        private string m_sProductId = string.Empty;
        private string m_sPayId = string.Empty;
        private string m_sCurrencyId = string.Empty;
        private double m_dPrice = -1;
        private double m_dCoin = -1;
        private string m_sEvent = string.Empty;
        /// <summary>
        /// The default of 2 applies only when the JSON lacks score_rate. For example, a record
        /// without the key reports iScoreRate 2, while one with score_rate 3 reports 3.
        /// </summary>
        private int m_iScoreRate = 2;

        public CheerOnPackageUnitData(JSON _JsData)
        {
            m_sFlashSaleId = _JsData.ToString("flash_sale_id");
            m_sProductId = _JsData.ToString("product_id");
            m_sPayId = _JsData.ToString("pay_id");
            m_sCurrencyId = _JsData.ToString("currency_id");
            m_dPrice = _JsData.ToDouble("price");
            m_dCoin = _JsData.ToDouble("coin");
            // Comes from the buff_time key and is stored as a float in whatever unit the server
            // sends.
            m_fCheerOnTime = _JsData.ToFloat("buff_time");
            // Read from the vip_point key.
            m_iVpPoint = _JsData.ToInt("vip_point");
            m_sEvent = _JsData.ToString("event");
            if (_JsData.fields.ContainsKey("score_rate"))
            {
                m_iScoreRate = _JsData.ToInt("score_rate");
            }
        }
    }
}
