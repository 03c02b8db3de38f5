/*
 * Fills a ticket-purchase window with product entries and runs the purchase of the entry the
 * player clicks. On open, products come from the window's JSON data when m_data is set, sorted by
 * ascending price. Otherwise they come from BuyCtrl.s_TicketProductList in list order. Each
 * product fills the ProductUI slot with the same index and is kept in m_PKProductInfoAry under
 * that index. A click is traced back to its slot index and an order for that index is sent through
 * BuyCtrl. BuyProductCallback then shows the obtained product, updates the ticket count and closes
 * the window.
 */
using System;
using System.Linq;
using Ark;
using UnityEngine;
using System.Collections.Generic;

namespace PKTournament
{
    public class PKBuyTicketWindow : PKTourMsgBase
    {
        public ProductUI[] m_ProductUIAry;
        [SerializeField]
        private GameObject m_AnniversaryObj;

        /// <summary>
        /// Parallel to m_ProductUIAry: entry i holds the product shown in slot i, so a click's slot
        /// index looks up its product here.
        /// </summary>
        private PKProductInfo[] m_PKProductInfoAry;
        /// <summary>
        /// Set after the first fill. Click handlers are added only while it is false, so reopening
        /// the window refills the labels without subscribing OnBuyClickEvent twice.
        /// </summary>
        private bool m_IsDataSet = false;
        private bool m_bIsBuying = false;
        private int m_iDataHashCode = -1;

        public override void OnOpenWindowEvent()
        {
            base.OnOpenWindowEvent();

            // The list is checked even when m_data is present, so a null or empty BuyCtrl list
            // stops the window from filling on either path.
            if (BuyCtrl.s_TicketProductList == null ||
                BuyCtrl.s_TicketProductList.Count <= 0)
            {
                Debug.LogError("資料錯誤");
                return;
            }

            if (m_data != null)
                ParserData(m_data);
            else
                GetProductData(BuyCtrl.s_TicketProductList);
        }

        private void GetProductData(List<ProductInfo> dataList)
        {
            // Each index is also used directly on m_ProductUIAry, so the UI array must have at
            // least as many entries as the list. PKProductInfo is a struct, so the new array
            // already holds default entries and their fields are written in place.
            m_PKProductInfoAry = new PKProductInfo[dataList.Count];
            for (int i = 0; i < dataList.Count; i++)
            {
                var item = dataList[i];
                m_PKProductInfoAry[i].m_dAmount = item.m_dTotalTicket;
                // -1 marks no discount. With total 120 and base 100, the base 100 is kept and
                // ProductUI shows it as the original amount. With 100 and 100 the value is -1 and
                // no original amount is shown.
                m_PKProductInfoAry[i].m_dOriginAmount = item.m_dTotalTicket == item.m_dBaseTicket ? -1 : item.m_dBaseTicket;
                m_PKProductInfoAry[i].m_dPrice = item.m_dPrice;
                m_PKProductInfoAry[i].m_strId = item.m_sProductID;
                m_PKProductInfoAry[i].m_Tag = item.m_tag;
                m_PKProductInfoAry[i].m_dVPPoint = item.m_iTotalVP;
                m_ProductUIAry[i].SetData(m_PKProductInfoAry[i].m_dAmount, m_PKProductInfoAry[i].m_dOriginAmount,
                    m_PKProductInfoAry[i].m_dPrice, m_PKProductInfoAry[i].m_Tag, m_PKProductInfoAry[i].m_dVPPoint);


                if (!m_IsDataSet)
                {
                    m_ProductUIAry[i].m_OnBuyClickEvent += OnBuyClickEvent;
                }
            }
            // The list path always hides the special-sale object; only ParserData can turn it on,
            // and a missing is_special_sale key counts as false there.
            m_AnniversaryObj.SetActive(false);
            m_IsDataSet = true;
        }

        private void ParserData(JSON jsonData)
        {
            bool isAnniversary = false;
            if (jsonData.fields.ContainsKey("is_special_sale"))
                isAnniversary = jsonData.ToBoolean("is_special_sale");

            m_AnniversaryObj.SetActive(isAnniversary);

            JSON productJson = jsonData.ToJSON("products");
            // The keys are copied into an array so they can be reordered together with their
            // prices.
            string[] keyAry = new string[productJson.fields.Keys.Count];
            productJson.fields.Keys.CopyTo(keyAry, 0);
            float[] priceAry = new float[keyAry.Length];
            for (int i = 0; i < keyAry.Length; i++)
            {
                JSON tempJSON = productJson.ToJSON(keyAry[i]);
                priceAry[i] = tempJSON.ToFloat("price");
            }

            //小->大
            for (int i = 0; i < priceAry.Length; i++)
            {
                for (int j = i + 1; j < priceAry.Length; j++)
                {
                    // This exchange sort swaps each key along with its price, keeping the two
                    // arrays paired. Prices 30, 10, 20 become 10, 20, 30 with their keys moved the
                    // same way, so slot 0 gets the cheapest product.
                    if (priceAry[i] > priceAry[j])
                    {
                        float temp = priceAry[i];
                        priceAry[i] = priceAry[j];
                        priceAry[j] = temp;

                        string tempKey = keyAry[i];
                        keyAry[i] = keyAry[j];
                        keyAry[j] = tempKey;
                    }
                }
            }

            m_PKProductInfoAry = new PKProductInfo[keyAry.Length];
            for (int i = 0;
                i < keyAry.Length &&
                i < m_PKProductInfoAry.Length;
                i++)
            {
                JSON tempJSON = productJson.ToJSON(keyAry[i]);
                JSON total_item = tempJSON.ToJSON("total_item");
                int iTikcet = total_item.ToInt("ticket");
                double dVPPotin = total_item.ToDouble("vip_point");
                // Stays -1 when base_item has no ticket entry or when it equals the total, which
                // is the same no-discount marker that GetProductData uses.
                int baseTicket = -1;
                JSON base_item = tempJSON.ToJSON("base_item");
                if (base_item.fields.ContainsKey("ticket"))
                    baseTicket = base_item.ToInt("ticket");
                if (baseTicket == iTikcet)
                    baseTicket = -1;
                string productID = tempJSON.ToString("product_id");
                float price = tempJSON.ToFloat("price");
                // An absent tag becomes NONE. A tag string that names no ProductTag member makes
                // Enum.Parse throw.
                ProductTag pTag = (tempJSON["tag"] != null) ? (ProductTag)Enum.Parse(typeof(ProductTag), tempJSON.ToString("tag")) : ProductTag.NONE;

                m_PKProductInfoAry[i].m_dAmount = iTikcet;
                m_PKProductInfoAry[i].m_dOriginAmount = baseTicket;
                m_PKProductInfoAry[i].m_dPrice = price;
                m_PKProductInfoAry[i].m_strId = productID;
                m_PKProductInfoAry[i].m_strKey = keyAry[i];
                m_PKProductInfoAry[i].m_Tag = pTag;
                m_PKProductInfoAry[i].m_dVPPoint = dVPPotin;
                m_ProductUIAry[i].SetData(m_PKProductInfoAry[i].m_dAmount, m_PKProductInfoAry[i].m_dOriginAmount,
                    m_PKProductInfoAry[i].m_dPrice, m_PKProductInfoAry[i].m_Tag, m_PKProductInfoAry[i].m_dVPPoint);


                if (!m_IsDataSet)
                {
                    m_ProductUIAry[i].m_OnBuyClickEvent += OnBuyClickEvent;
                }
            }

            m_IsDataSet = true;
        }

        private void OnBuyClickEvent(object sender, EventArgs args)
        {
            if (sender == null)
            {
                Debug.LogError("sender is null");
                return;
            }


            // Found by comparing each ProductUI to the sender, which ProductUI.OnBuyClick passes
            // as itself. A sender not in the array leaves -1 and the click does nothing.
            int iProductIndex = -1;
            for (int i = 0; i < m_ProductUIAry.Length; i++)
            {
                if (m_ProductUIAry[i].Equals(sender))
                {
                    iProductIndex = i;
                    break;
                }
            }

            if (iProductIndex != -1)
            {
                string productID = m_PKProductInfoAry[iProductIndex].m_strId;
                if (BuyCtrl.Instance == null)
                {
                    Debug.LogError("購幣的模組 BuyCtrl is null");
                    return;
                }

                if (BuyCtrl.Instance.IsBuying)
                {
                    //避免再跳出一個視窗
                    Debug.LogError("購幣的模組 BuyCtrl 正在處理購幣");
                    return;
                }

                if (!BuyCtrl.Instance.IsStoreInited)
                {
                    PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE,
                        Txt.ERROR_CHECK_PAYMENT, Txt.OK);
                    return;
                }

                // Subscribed before the order is sent so the reply is caught. The callback removes
                // itself, which keeps one subscription per order.
                BuyCtrl.s_BuyProductCallback += BuyProductCallback;
                BuyCtrl.Instance.SendMakeOrder(ProductInfo.Type.Ticket, iProductIndex);
                PKTourWindowHandler.Instance.ShowLoadingCircle();
            }
        }

        private void BuyProductCallback(string arkType, ArkClient.ResultStatus status, JSON arkData,
            string sn, ArkConnModule www, JSON extraLocalData)
        {
            // Removed first so that the reply to a later purchase does not reach this handler
            // again.
            BuyCtrl.s_BuyProductCallback -= BuyProductCallback;            
            PKTourWindowHandler.Instance.ShowLoadingCircle(false);
            if (status != ArkClient.ResultStatus.Success || arkData == null)
            {
                Debug.LogError("伺服器回傳異常,處理一下錯誤訊息");
                if (status == ArkClient.ResultStatus.ThirdPartyCancel ||
                    status == ArkClient.ResultStatus.ThirdPartyError)
                {
                    PKTourWindowHandler.Instance.ShowLoadingCircle(false);
                }
                return;
            }

            // The obtained-product popup is shown before the reply's status id is checked, so it
            // appears even when that id reports an error.
            var productInfo = BuyCtrl.Instance.ObtainProductData;
            PopUpMessageCtrl.ShowGetProductMessage(
                PopUpMessageCtrl.ToolPanelType.GET_PRODUCT_MESSAGE, productInfo, null, true);

            JSON statusJSON = arkData.ToJSON("status");
            int iErrorID = statusJSON.ToInt("id");
            string sErrorMessage = statusJSON.ToString("msg");

            JSON dataJSON = arkData.ToJSON("data");
            if (iErrorID != 0 ||
                dataJSON == null)
            {
                Debug.LogError("伺服器回傳iErrorID:" + iErrorID + "," + sErrorMessage);
            }
            else
            {
                JSON messageJSON = dataJSON.ToJSON("game");
                var afterUserData = messageJSON.ToJSON("after_user_data");

                // The ticket entry in after_user_data is passed to PKTourCtrl as the new ticket
                // amount. When it is absent, -1 skips the update, but the window still closes.
                int iPrice = afterUserData.fields.ContainsKey("ticket") ? afterUserData.ToInt("ticket") : -1;
                if (iPrice != -1)
                {
                    PKTourCtrl.Instance.UpdateTicketAmount(iPrice);
                }
                OnClose();
            }

        }

        /// <summary>
        /// Value type, so entries are changed in place through the array. m_dOriginAmount is -1
        /// when there is no original amount, and m_strKey is set only by ParserData.
        /// </summary>
        private struct PKProductInfo
        {
            public double m_dAmount;
            public double m_dOriginAmount;
            public double m_dPrice;
            public string m_strId;
            public string m_strKey;
            public ProductTag m_Tag;
            public double m_dVPPoint;
        }
    }
}
