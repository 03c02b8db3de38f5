/*
 * Shows a popup of ticket products and starts a purchase when one product widget is clicked.
 * InitUI fills a private product array either from a JSON payload, sorted by price, or from the
 * shared ticket product list. Each entry is pushed into the ProductUI at the same index, so the
 * product array and m_ProductUIAry must line up position by position. A buy click maps the sending
 * widget back to its index, checks the purchase module, subscribes BuyProductCallback and sends an
 * order. The callback unsubscribes itself, shows the obtained product, passes the new ticket count
 * to the delegate given to InitUI and closes the popup.
 */
using UnityEngine;
using System;
using PKTournament;

public class BuyTicketMessage : PopUpMessageBase
{
    /// <summary>
    /// Holds the values shown in one product slot, kept so a later buy click can find the product
    /// id by slot index.
    /// </summary>
    struct PKProductInfo
    {
        public double m_dAmount;
        /// <summary>
        /// -1 when the base ticket count equals the total, which tells the slot there is no
        /// separate original amount to show.
        /// </summary>
        public double m_dOriginAmount;
        public double m_dPrice;
        public string m_strId;
        /// <summary>
        /// Set only on the JSON path, from the product's key in the "products" object;
        /// GetProductData leaves it unset.
        /// </summary>
        public string m_strKey;
        public ProductTag m_Tag;
        public double m_dVPPoint;
    }

    /// <summary>
    /// Both fill loops write entry i here with no bounds check, so this array needs at least as
    /// many widgets as there are products.
    /// </summary>
    public ProductUI[] m_ProductUIAry;
    [SerializeField]
    private GameObject m_AnniversaryObj;

    private PKProductInfo[] m_PKProductInfoAry;
    private Int32 m_iDataHashCode = -1;
    /// <summary>
    /// Becomes true after the first fill, so a second InitUI call does not subscribe
    /// OnBuyClickEvent to the same widgets twice.
    /// </summary>
    private bool m_IsDataSet = false;
    private bool m_bIsBuying = false;
    /// <summary>
    /// Stored by InitUI and called with the new ticket count once a purchase succeeds.
    /// </summary>
    private PopUpMessageCtrl.UpdateTicketCallback m_UpdateTicketCallbackFunc = null;


    void Start()
    {
        SortPanelDepth();
        StartSound();
        // The popup opens with the loading block hidden; OnBuyClickEvent shows it while an order
        // is pending.
        ShowLoadingScreenBlock(false);
    }

    /// <summary>
    /// A non-null json selects ParserData, otherwise the shared product list is used. The list
    /// check runs first, so even a JSON payload is ignored when that list is null or empty.
    /// Exceptions are only logged, so a failure partway through can leave some slots filled and
    /// others not.
    /// </summary>
    public void InitUI(JSON json,PopUpMessageCtrl.UpdateTicketCallback _updateTicketCallback)
    {
        try
        {
            m_UpdateTicketCallbackFunc = _updateTicketCallback;
            if (BuyCtrl.s_TicketProductList == null || BuyCtrl.s_TicketProductList.Count <= 0)
            {
                Debug.LogError("資料錯誤");
                return;
            }

            if (json != null)
            {
                // ParserData sorts by price and reads the special-sale flag; GetProductData keeps
                // list order and always hides the anniversary object.
                ParserData(json);
            }
            else 
            {
                GetProductData(BuyCtrl.s_TicketProductList);
            }


        }
        catch (Exception ex)
        {
            Debug.LogError(ex.ToString());
        }
    }

    /// <summary>
    /// Copies each ProductInfo into the product array and into the widget at the same index. Local
    /// currency and amount come from a lookup by pay id. When the lookup returns null, an empty
    /// currency key and an amount of 0 are passed.
    /// </summary>
    private void GetProductData(System.Collections.Generic.List<ProductInfo> dataList) 
    {
        //前置商品
        m_PKProductInfoAry = new PKProductInfo[dataList.Count];
        for (int i = 0; i < dataList.Count; i++)
        {
            //輸出
            ProductInfo output = dataList[i];
            m_PKProductInfoAry[i].m_dAmount = output.m_dTotalTicket;
            // For example, total 120 and base 100 gives an original amount of 100, so the slot can
            // show a bonus; total 100 and base 100 gives -1.
            m_PKProductInfoAry[i].m_dOriginAmount = (output.m_dTotalTicket == output.m_dBaseTicket) ? -1 : output.m_dBaseTicket;
            m_PKProductInfoAry[i].m_dPrice = output.m_dPrice;
            m_PKProductInfoAry[i].m_strId = output.m_sProductID;
            m_PKProductInfoAry[i].m_Tag = output.m_tag;
            m_PKProductInfoAry[i].m_dVPPoint = output.m_iTotalVP;

            //PK券在地成本
            string localPriceKey = string.Empty;
            double localPriceValue = 0;
            // The lookup uses the pay id, not the product id stored in m_strId.
            JSON zoneProductInfo = BuyCtrl.Instance.GetLocalPriceProductInfo(output.m_sPayID);
            if (zoneProductInfo != null)
            {
                localPriceValue = zoneProductInfo.ToDouble("local_amount");
                localPriceKey = zoneProductInfo.ToString("local_currency");
            }
            //填入內容
            m_ProductUIAry[i].SetData(m_PKProductInfoAry[i].m_dAmount, m_PKProductInfoAry[i].m_dOriginAmount, m_PKProductInfoAry[i].m_dPrice,
                                    m_PKProductInfoAry[i].m_Tag, m_PKProductInfoAry[i].m_dVPPoint,
                                    localPriceKey, localPriceValue);
            //按鈕事件
            if (!m_IsDataSet)
            { m_ProductUIAry[i].m_OnBuyClickEvent += OnBuyClickEvent; }
        }

        // The shared list carries no special-sale flag, so this path always hides the anniversary
        // decoration.
        m_AnniversaryObj.SetActive(false);
        m_IsDataSet = true;
    }

    /// <summary>
    /// Reads the optional is_special_sale flag, which counts as false when the key is missing. It
    /// orders the product keys by ascending price, then fills the slots in that order, so slot 0
    /// holds the cheapest product.
    /// </summary>
    private void ParserData(JSON jsonData)
    {
        bool _isSpecial = false;
        if (jsonData.fields.ContainsKey("is_special_sale"))
        {
            _isSpecial = jsonData.ToBoolean("is_special_sale");
        }
        m_AnniversaryObj.SetActive(_isSpecial);

        //前置商品
        JSON _products = jsonData.ToJSON("products");
        // The keys are copied into an array so they can be swapped in step with their prices.
        string[] keyAry = new string[_products.fields.Keys.Count];
        _products.fields.Keys.CopyTo(keyAry, 0);
        float[] sortAry = new float[keyAry.Length];
        for (int i = 0; i < keyAry.Length; i++)
        {
            JSON _product = _products.ToJSON(keyAry[i]);
            sortAry[i] = _product.ToFloat("price");
        }
        // This is an exchange sort: each position i is compared with every later j and the pair is
        // swapped when i is dearer. For example, prices 300,100,200 become 100,300,200 at i=0 and
        // then 100,200,300 at i=1, and the keys move with them.
        for (int i = 0; i < sortAry.Length; i++)
        {
            for (int j = i + 1; j < sortAry.Length; j++)
            {
                if (sortAry[i] > sortAry[j])
                {
                    var tmp = sortAry[i];
                    sortAry[i] = sortAry[j];
                    sortAry[j] = tmp;
                    var tmp2 = keyAry[i];
                    keyAry[i] = keyAry[j];
                    keyAry[j] = tmp2;
                }
            }
        }
        m_PKProductInfoAry = new PKProductInfo[keyAry.Length];
        for (int i = 0; i < keyAry.Length && i < m_PKProductInfoAry.Length; i++)
        {
            JSON _product = _products.ToJSON(keyAry[i]);
            JSON _totalItem = _product.ToJSON("total_item");
            int _ticket = _totalItem.ToInt("ticket");
            double _vipPoint = _totalItem.ToDouble("vip_point");

            int _basePoint = -1;
            JSON _baseItem = _product.ToJSON("base_item");
            if (_baseItem.fields.ContainsKey("ticket"))
            {
                _basePoint = _baseItem.ToInt("ticket");
            }
            if (_basePoint == _ticket) { _basePoint = -1; }


            string _id = _product.ToString("product_id");
            float _price = _product.ToFloat("price");
            // A present tag is parsed by enum name, and Enum.Parse throws on an unknown name.
            // InitUI's catch then logs it, and this slot and every later slot stay unfilled.
            ProductTag _tag = (_product["tag"] != null) ? (ProductTag)Enum.Parse(typeof(ProductTag), _product.ToString("tag"))
                                                        : ProductTag.NONE;

            m_PKProductInfoAry[i].m_dAmount = _ticket;
            m_PKProductInfoAry[i].m_dOriginAmount = _basePoint;
            m_PKProductInfoAry[i].m_dPrice = _price;
            m_PKProductInfoAry[i].m_strId = _id;
            // The original JSON key is kept alongside the sorted position.
            m_PKProductInfoAry[i].m_strKey = keyAry[i];
            m_PKProductInfoAry[i].m_Tag = _tag;
            m_PKProductInfoAry[i].m_dVPPoint = _vipPoint;

            //PK券在地成本
            string localPriceKey = string.Empty;
            double localPriceValue = 0;
            // The local price is looked up by the product's pay_id, with the same empty-key and 0
            // default as in GetProductData.
            JSON zoneProductInfo = BuyCtrl.Instance.GetLocalPriceProductInfo(_product.ToString("pay_id"));
            if (zoneProductInfo != null)
            {
                localPriceValue = zoneProductInfo.ToDouble("local_amount");
                localPriceKey = zoneProductInfo.ToString("local_currency");
            }
            //填入內容
            m_ProductUIAry[i].SetData(m_PKProductInfoAry[i].m_dAmount, m_PKProductInfoAry[i].m_dOriginAmount, m_PKProductInfoAry[i].m_dPrice,
                                    m_PKProductInfoAry[i].m_Tag, m_PKProductInfoAry[i].m_dVPPoint, 
                                    localPriceKey, localPriceValue);
            //按鈕事件
            if (!m_IsDataSet)
            { m_ProductUIAry[i].m_OnBuyClickEvent += OnBuyClickEvent; }
        }

        m_IsDataSet = true;
    }

    /// <summary>
    /// Finds the index of the clicked widget with Equals and uses it both to read the product id
    /// and as the argument to SendMakeOrder. If no widget matches, the click is ignored.
    /// </summary>
    private void OnBuyClickEvent(object sender, EventArgs args)
    {
        if (sender == null) { Debug.LogError("sender is null"); return; }

        int iBuyID = -1;
        for (int i = 0; i < m_ProductUIAry.Length; i++)
        {
            if (m_ProductUIAry[i].Equals(sender))
            {
                iBuyID = i;
                break;
            }
        }

        if (iBuyID != -1)
        {
            string strPID = m_PKProductInfoAry[iBuyID].m_strId;

            // The guards run in order: no purchase module, a purchase already in progress, then an
            // uninitialised store. Only the last of these shows a popup to the player; the first
            // two just log.
            if (BuyCtrl.Instance == null) { Debug.LogError("購幣的模組 BuyCtrl is null"); return; }
            if (BuyCtrl.Instance.IsBuying) { Debug.LogError("購幣的模組 BuyCtrl 正在處理購幣"); return; }
            if (!BuyCtrl.Instance.IsStoreInited)
            {
                // The click is refused before any callback is subscribed, so nothing needs to be
                // undone here.
                PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, Txt.ERROR_CHECK_PAYMENT, Txt.OK, null, null, false, true);
                return;
            }

            //成功回呼
            BuyCtrl.s_BuyProductCallback += this.BuyProductCallback;

            //通知伺服器 - 購買碼訂單產生
            BuyCtrl.Instance.SendMakeOrder(ProductInfo.Type.Ticket, iBuyID);

            //開啟載入動畫
            ShowLoadingScreenBlock(true);
        }
    }

    public void ClickCloseBtn()
    {
        this.ClickXButton();
    }

    /// <summary>
    /// Unsubscribes from the static callback before checking anything, so every return path leaves
    /// no stale handler. The obtained-product popup is shown as soon as the outer status is OK,
    /// before the server's inner status id is checked. The popup closes only when that id is 0 and
    /// data is present; the failure paths leave it open.
    /// </summary>
    private void BuyProductCallback(string arkType, Ark.ArkClient.ResultStatus status, JSON arkData, string sn, Ark.ArkConnModule www, JSON extraLocalData)
    {
        ShowLoadingScreenBlock(false);
        BuyCtrl.s_BuyProductCallback -= this.BuyProductCallback;
        if (status != Ark.ArkClient.ResultStatus.OK || arkData == null)
        {
            Debug.LogError("伺服器回傳異常,處理一下錯誤訊息");
            return;
        }

        GetProductData _get_product_data = BuyCtrl.Instance.ObtainProductData;
        PopUpMessageCtrl.ShowGetProductMessage(PopUpMessageCtrl.ToolPanelType.GET_PRODUCT_MESSAGE, _get_product_data);

        JSON infoJson = arkData.ToJSON("status");
        int _id = infoJson.ToInt("id");
        string _msg = infoJson.ToString("msg");
        JSON dataJson = arkData.ToJSON("data");
        if (_id != 0 || dataJson == null)
        {
            Debug.LogError("伺服器回傳iErrorID:" + _id + "," + _msg);
            return;
        }

        JSON gameData = dataJson.ToJSON("game");
        JSON after_user_dataJson = gameData.ToJSON("after_user_data");
        // A missing ticket field gives -1, which skips the update callback. For example,
        // after_user_data {"ticket": 35} passes 35 to the delegate.
        int nowTicket = after_user_dataJson.fields.ContainsKey("ticket") ? after_user_dataJson.ToInt("ticket") : -1;
        if (m_UpdateTicketCallbackFunc != null && nowTicket != -1)
        {
            m_UpdateTicketCallbackFunc(nowTicket);
        }
        // Reached only on full success; every failure path above returns with the popup still
        // open.
        this.ClickXButton();
    }
}
