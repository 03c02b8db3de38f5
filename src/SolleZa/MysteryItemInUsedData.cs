/*
 * Holds a mystery-store item the player has in use, parsed from JSON. It keeps the flash sale id,
 * texts, detail and picture URLs, a status string, expiration and next-collect times, and a panel
 * type. Flash sale id, status and next-collect time have setters so they can change after parsing;
 * every other field is fixed once set.
 */
using UnityEngine;


namespace SolleZa
{
    public class MysteryItemInUsedData
    {
        private string m_sFlashSaleId = string.Empty;
        private string m_sTitle = string.Empty;
        private string m_sInfo = string.Empty;
        private string m_sDetailInfoUrl = string.Empty;
        private string m_sPicUrl = string.Empty;
        private string m_sStatus = string.Empty;
        private double m_dExpirationTime = -1;
        private double m_dNextCollectTime = -1;
        private int m_iPanelType = -1;

        /// <summary>
        /// Leaves empty strings and -1 numbers. Afterwards only the three settable properties can
        /// change them.
        /// </summary>
        public MysteryItemInUsedData() { }

        public MysteryItemInUsedData(JSON _JsData)
        {
            m_sFlashSaleId = _JsData.ToString("flash_sale_id");
            m_sTitle = _JsData.ToString("title");
            m_sInfo = _JsData.ToString("info");
            // Unlike MysteryItemData, backslashes are not stripped from detail_info here.
            m_sDetailInfoUrl = _JsData.ToString("detail_info");
            m_sPicUrl = _JsData.ToString("pic_url");
            m_sStatus = _JsData.ToString("status");
            m_dExpirationTime = _JsData.ToDouble("expiration_time");
            // One is added to the server's next_collect_time, so 100 becomes 101.
            m_dNextCollectTime = _JsData.ToDouble("next_collect_time")+1;
            m_iPanelType = _JsData.ToInt("panel_type");
        }

        #region property
        public string sFlashSaleId
        {
            get
            {
                return this.m_sFlashSaleId;
            }
            set
            {
                this.m_sFlashSaleId = value;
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

        public string sStatus
        {
            get
            {
                return this.m_sStatus;
            }
            set
            {
                m_sStatus = value;
            }
        }

        public double dExpirationTime
        {
            get
            {
                return this.m_dExpirationTime;
            }
        }

        public double dNextCollectTime
        {
            get
            {
                return this.m_dNextCollectTime;
            }
            set
            {
                m_dNextCollectTime = value;
            }
        }

        public int iPanelType
        {
            get
            {
                return this.m_iPanelType;
            }
        }
        #endregion
    }
}
