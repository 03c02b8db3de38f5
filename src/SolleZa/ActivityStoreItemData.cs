/*
 * Holds one activity-store product parsed from server JSON: id, name, an explanation sub-object,
 * icon type, price, item value, purchase limits, a VIP lock value and an optional bag item. Null
 * or empty JSON leaves every field at its default. Strings stay empty, numbers stay -1 and the
 * explanation and item stay null, so callers see -1 when nothing was parsed.
 */
using UnityEngine;

namespace SolleZa
{
    public class ActivityStoreItemData
    {
        /// <summary>
        /// Kept as raw JSON rather than text, so callers read whatever structure "explanation"
        /// holds.
        /// </summary>
        JSON m_sExplanationTextJS = null;
        private string m_sID = string.Empty;
        private string m_sName = string.Empty;
        private string m_sProductIconUrl = string.Empty;
        private string m_sIconType = string.Empty;

        private double m_dPrice = -1;
        private double m_dItemValue = -1;

        /// <summary>
        /// The max and remaining buy counts are stored as given. Nothing here checks that the
        /// remaining count stays within the max.
        /// </summary>
        private int m_iMaxBuyValue = -1;
        private int m_iCanBuyValue = -1;
        private int m_iVipLock = -1;

        Items.ItemInfo m_ItemInfo = null;

        public ActivityStoreItemData(JSON _JsData)
        {
            // The early return happens before any read, so a null or empty object never reaches
            // the ToXxx calls.
            if (_JsData == null || _JsData.fields.Count <= 0)
            {
                return;
            }
            m_sID = _JsData.ToString("id");
            m_sName = _JsData.ToString("name");
            m_sExplanationTextJS = _JsData.ToJSON("explanation");
            m_sIconType = _JsData.ToString("icon_type");
            m_dItemValue = _JsData.ToDouble("value");
            m_dPrice = _JsData.ToDouble("price");
            m_iMaxBuyValue = _JsData.ToInt("max_buy_value");
            m_iCanBuyValue = _JsData.ToInt("can_buy_value");
            m_iVipLock = _JsData.ToInt("vip_lock");
            // The bag item is optional even in a filled record; without it GetItemInfo returns
            // null.
            if (_JsData.fields.ContainsKey("bag_item"))
            {
                var _JsonItem = _JsData.ToJSON("bag_item");
                Items.ItemInfoDynamic ItemInfoDynamic = new Items.ItemInfoDynamic(_JsonItem);
                m_ItemInfo = new Items.ItemInfo(_JsonItem.ToString("name"), ItemInfoDynamic);
            }
        }

        public string sID
        {
            get
            {
                return this.m_sID;
            }
        }

        public string sName
        {
            get
            {
                return this.m_sName;
            }
        }

        public JSON sExplanationTextJS
        {
            get
            {
                return this.m_sExplanationTextJS;
            }
        }

        public string sIconType
        {
            get
            {
                return this.m_sIconType;
            }
        }

        public Items.ItemInfo GetItemInfo
        {
            get
            {
                return m_ItemInfo;
            }
        }

        public double dPrice
        {
            get
            {
                return this.m_dPrice;
            }
        }

        public double dItemValue
        {
            get
            {
                return this.m_dItemValue;
            }
        }

        public int iMaxBuyValue
        {
            get
            {
                return this.m_iMaxBuyValue;
            }
        }

        public int iCanBuyValue
        {
            get
            {
                return this.m_iCanBuyValue;
            }
        }

        public int iVipLock
        {
            get { return m_iVipLock; }
        }



    }
}
