/*
 * Holds activity store data and sends its two server requests through EventSystemCtrl's command
 * sender. SendGetStroeItemData requests the store page; its callback parses the reply and then
 * raises OnGetStoreItemData. SendBuyProduct sends a product ID; its callback builds a
 * BuyProductResultData, updates the stored activity coin and passes the result to
 * OnBuyProductCallBack. Before parsing, the fields are reset to -1 or empty values, which mean
 * "not received".
 */
using System;
using UnityEngine;

namespace SolleZa
{
    public class EventSystem_ActivityStoreCtrl
    {
        private EventSystemCtrl m_Ctrl;

        private ActivityStoreItemData[] m_StoreItemDataAry;

        private double m_dRefreshCountdownTime = -1;

        private double m_dTotalActivityTime = -1;
        private double m_dActivityStoreCoin = -1;
        private string m_sBannerUrl = string.Empty;

        public double dRefreshCountdownTime { get{ return this.m_dRefreshCountdownTime; }}
        public double dTotalActivityTime { get{ return this.m_dTotalActivityTime; }}
        public double dActivityStoreCoin { get{ return this.m_dActivityStoreCoin; }}
        public string sBannerUrl { get { return this.m_sBannerUrl; } }

        public ActivityStoreItemData[] StoreItemDataAry { get { return this.m_StoreItemDataAry; } }

        public Action OnGetStoreItemData;
        public Action<BuyProductResultData> OnBuyProductCallBack;

        /// <summary>
        /// Uses the EventSystemCtrl singleton as it is at construction time.
        /// </summary>
        public EventSystem_ActivityStoreCtrl()
        {
            this.m_Ctrl = EventSystemCtrl.Instance;
        }

        private void CleanData()
        {
            m_dRefreshCountdownTime = -1;
            m_dTotalActivityTime = -1;
            this.m_dActivityStoreCoin = -1;
            this.m_sBannerUrl = string.Empty;
            m_StoreItemDataAry = null;
        }

        public void SendGetStroeItemData()
        {
            JSON _js = new JSON();
            _js["lang"] = LanguageCtrl.Instance.GetDeviceLangCodeForServer ();
            this.m_Ctrl.CmdSender.Send(CMD.REFRESH_ACTIVITY_STORE_PAGE, _js, CmdData.LEVEL.NOMRAL, SendGetStroeItemDataCallback);
        }

        /// <summary>
        /// A failed status or null data returns without raising the event. A successful reply
        /// without "data" still raises it, with the fields left as they were.
        /// </summary>
        private void SendGetStroeItemDataCallback(string arkType, Ark.ArkClient.ResultStatus status, JSON arkData, string sn, Ark.ArkConnModule www, JSON extraLocalData)
        {
            if (status != Ark.ArkClient.ResultStatus.OK || arkData == null)
            {
                return;
            }

            if (arkData.fields.ContainsKey("data"))
            {
                this.ParserStorePageData(arkData.ToJSON("data"));
            }

            if(OnGetStoreItemData != null)
            {
                OnGetStoreItemData();
            }
        }

        /// <summary>
        /// Resets the fields first, so an empty reply leaves the -1 values and a null item array.
        /// </summary>
        public void ParserStorePageData(JSON _JsData)
        {
            CleanData();

            if (_JsData == null || _JsData.fields.Count <= 0)
            {
                return;
            }
            this.m_sBannerUrl = _JsData.ToString("banner_url");
            this.m_dRefreshCountdownTime = _JsData.ToDouble("refresh_countdown_time");
            // A countdown of zero or less becomes 1; for example, -5 is stored as 1.
            this.m_dRefreshCountdownTime = this.m_dRefreshCountdownTime <= 0 ? 1 : this.m_dRefreshCountdownTime;
            this.m_dTotalActivityTime = _JsData.ToDouble ("total_activity_time");
            m_dActivityStoreCoin = _JsData.ToDouble("activity_store_coin");

            JSON[] storeItemDataJS = _JsData.ToArray<JSON>("store_item");

            // An empty store_item array leaves StoreItemDataAry null rather than empty.
            if (storeItemDataJS.Length > 0)
            {
                this.m_StoreItemDataAry = new ActivityStoreItemData[storeItemDataJS.Length];

                for (int i = 0; i < storeItemDataJS.Length; i++)
                {
                    this.m_StoreItemDataAry[i] = new ActivityStoreItemData(storeItemDataJS[i]);
                }
            }
        }

        public void SendBuyProduct(ActivityStoreItemData _Data)
        {
            JSON _js = new JSON();
            _js["id"] = _Data.sID;
            this.m_Ctrl.CmdSender.Send(CMD.BUY_ACTIVITY_STORE_PRODUCT, _js, CmdData.LEVEL.NOMRAL, SendBuyProductCallback);
        }

        private void SendBuyProductCallback(string arkType, Ark.ArkClient.ResultStatus status, JSON arkData, string sn, Ark.ArkConnModule www, JSON extraLocalData)
        {
            if (status != Ark.ArkClient.ResultStatus.OK || arkData == null)
            {
                return;
            }

            if(OnBuyProductCallBack != null)
            {
                OnBuyProductCallBack(this.ParserBuyProductData(arkData));
            }
        }

        /// <summary>
        /// Returns null when "data" is missing or empty, and OnBuyProductCallBack then receives
        /// null. Otherwise the stored activity coin takes the value from the purchase reply.
        /// </summary>
        private BuyProductResultData ParserBuyProductData(JSON _JsData)
        {
            _JsData = _JsData.ToJSON("data");
            if (_JsData != null && _JsData.fields.Count > 0)
            {
                BuyProductResultData _ResultData =  new BuyProductResultData(_JsData);
                this.m_dActivityStoreCoin = _ResultData.dActivityStoreCoin;
                return _ResultData;
            }
            return null;
        }

        /// <summary>
        /// Parsed purchase reply. Each Final field stays -1 unless its key appears in
        /// final_balance.
        /// </summary>
        public class BuyProductResultData
        {
            private string m_sProductID = string.Empty;

            private double m_dActivityStoreCoin = -1;

            private int m_iStatue = -1;

            private int m_iMaxBuyValue = -1;

            private int m_iCanBuyValue = -1;

            private double m_dFinalCoin = -1;

            private double m_dFinalGem = -1;

            private double m_dFinalTicket = -1;

            private int m_iFinalBagItem = -1;

            public string sProductID { get { return m_sProductID; } }

            public double dActivityStoreCoin { get { return m_dActivityStoreCoin; } }

            public int iStatue { get { return m_iStatue; } }

            public int iMaxBuyValue { get { return m_iMaxBuyValue; } }

            public int iCanBuyValue { get { return m_iCanBuyValue; } }

            public double dFinalCoin { get { return m_dFinalCoin; } }

            public double dFinalGem { get { return m_dFinalGem; } }

            public double dFinalTicket { get { return m_dFinalTicket; } }
            public int iFinalBagItem { get { return m_iFinalBagItem; } }

            public BuyProductResultData(JSON _JsData)
            {
                m_iStatue = _JsData.ToInt("status");
                m_sProductID = _JsData.ToString("id");
                m_dActivityStoreCoin = _JsData.ToDouble("activity_store_coin");
                m_iMaxBuyValue = _JsData.ToInt("max_buy_value");
                m_iCanBuyValue = _JsData.ToInt("can_buy_value");

                // A missing final_balance becomes an empty JSON, so every Final field stays -1.
                JSON _FinalBalanceJs = _JsData.ToJSON("final_balance") ?? new JSON();

                if (_FinalBalanceJs.fields.ContainsKey("coin"))
                {
                    m_dFinalCoin = _FinalBalanceJs.ToDouble("coin");
                }

                if (_FinalBalanceJs.fields.ContainsKey("gem"))
                {
                    m_dFinalGem = _FinalBalanceJs.ToDouble("gem");
                }

                if (_FinalBalanceJs.fields.ContainsKey("ticket"))
                {
                    m_dFinalTicket = _FinalBalanceJs.ToDouble("ticket");
                }

                if(_FinalBalanceJs.fields.ContainsKey("bag_item"))
                {
                    // Only the presence of bag_item is recorded, as 1, not how many items it
                    // holds.
                    m_iFinalBagItem = 1;
                }
            }


        }
    }
}
