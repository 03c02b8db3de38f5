/*
 * Runs as a singleton created on first use, whose state is mostly static, so product lists, sale
 * objects and listener delegates are shared by every caller. All server calls go through
 * NetCnct.SendCmd, and each reply handler checks both the transport status and status.id == 0
 * before reading data; on any other reply it still tells its listener and passes the raw reply.
 * IsBuying allows one purchase at a time, from SendMakeOrder until EndBuy or DoCancelBuy. Sale
 * requests share RequestSale, which marks a sale as disabled before reading the reply, so a failed
 * fetch leaves it off.
 */
using System;
using System.Collections.Generic;
using Ark;
using UnityEngine;

/// <summary>
/// The shop and its purchases. Product lists come from the server (GET_PRODUCT_LIST); a purchase
/// asks the server for an order (MAKE_ORDER), has the platform store take the payment, then commits
/// the receipt (COMMIT_PURCHASE); only the server's reply to the commit credits the product
/// (ObtainProductData, s_BuyProductCallback). A paid receipt whose commit did not get through stays
/// with the store as unfinished and is committed again later (HandleStorageAndUnfinishReceipt,
/// COMMIT_RECEIPT). The sales (flash, taco, resale, discount, VIP-up and the fish-hunter sales) are
/// fetched with GET_FLASH_SALE by their event kind into FlashSaleInfo objects, and their listeners
/// are told.
/// Reply data: product lists {"product_list":[{pay_id, product_id, price, currency_id,
/// base_item{coin|gem|ticket, vip_point}, free_rate{...}, total_item{...}}]}, an order {"order_id"},
/// a commit {"total_item"|"item_sum_up": {coin, gem, ticket, vip_point}, "user_info": {coin, gem,
/// ticket, vip_level, vip_point}, a lucky wheel offered "lucky_wheel" or spun "lucky_wheel_data" (RouletteData)}, a sale {enable, left_time, left_number, total_number, ad_pic_url,
/// product_content[...]}.
/// </summary>
public class BuyCtrl
{
    public class AskFlashSaleLeftNumArgs : EventArgs
    {
        public int left_number = 0;
        public int total_number = 0;
        public int update_frequency = 0;
    }

    private static BuyCtrl s_Instance = null;
    /// <summary>
    /// Created on first use and never replaced.
    /// </summary>
    public static BuyCtrl Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new BuyCtrl();
            }
            return s_Instance;
        }
    }

    // ---- listeners ----
    public static ArkClient.ArkCallback s_ProductListCallback;
    /// <summary>
    /// Told when a purchase ends, whether it was credited, failed or stopped by the store, with the
    /// reply that ended it.
    /// </summary>
    public static ArkClient.ArkCallback s_BuyProductCallback;
    public static ArkClient.ArkCallback s_WebReceiveCallback;
    public static ArkClient.ArkCallback s_StorageReceiveCallback;
    public static EventHandler s_FlashSaleInfoCallback;
    public static EventHandler s_FlashSaleNumCallback;
    public static EventHandler FHFlashSaleInfoCallback;
    public static Action<bool> s_TacoSaleInfoCallback;
    public static Action<bool> OnGetSaleInfo;
    public static Action OnGetFHAchievementSaleInfo;
    public Action OnGetFHWeaponSaleEvent;
    private Action<bool> m_FHFlashSaleListener;

    // ---- products ----
    public static List<ProductInfo> s_CoinProductList = new List<ProductInfo>();
    public static List<ProductInfo> s_GemProductList = new List<ProductInfo>();
    public static List<ProductInfo> s_TicketProductList = new List<ProductInfo>();
    public List<GetProductData> WebProductDataList = new List<GetProductData>();
    public List<GetProductData> StorageProductDataList = new List<GetProductData>();
    /// <summary>What the last purchase credited once committed (cleared when the next purchase starts).</summary>
    public GetProductData ObtainProductData = null;

    // ---- sales ----
    public static FlashSaleInfo s_FlashSaleInfo = new FlashSaleInfo(ProductInfo.EventKind.Flash_Sale);
    public static FlashSaleInfo s_TacoSaleInfo = new FlashSaleInfo(ProductInfo.EventKind.Taco_Now);
    public static FlashSaleInfo s_ReSaleInfo = new FlashSaleInfo(ProductInfo.EventKind.ReSale);
    public static FlashSaleInfo s_DiscountSaleInfo = new FlashSaleInfo(ProductInfo.EventKind.Discount);
    public static FlashSaleInfo s_VipUpSaleInfo = new FlashSaleInfo(ProductInfo.EventKind.vip_level_up);
    public static FlashSaleInfo s_FHFlashSaleInfo = new FlashSaleInfo(ProductInfo.EventKind.Fish_Hunter_Sale);
    public static FlashSaleInfo s_FHTacoSaleInfo = new FlashSaleInfo(ProductInfo.EventKind.Fish_Hunter_Taco);
    public static FlashSaleInfo s_FHAchievementSaleInfo = new FlashSaleInfo(ProductInfo.EventKind.Fish_Hunter_Hurray_Sale);
    public static FlashSaleInfo s_FHMissionRouletteInfo = new FlashSaleInfo(ProductInfo.EventKind.Fish_Hunter_Wheel);
    public static FlashSaleInfo s_FHWeaponSaleInfo = new FlashSaleInfo(ProductInfo.EventKind.Fish_Hunter_Weapon_Sale);
    public static FlashSaleInfo s_FHItemSaleInfo = new FlashSaleInfo(ProductInfo.EventKind.Fish_Hunter_Ingame_Sale);

    // ---- state ----
    public string m_sPayType = "GooglePlay";
    public string m_sAppID = string.Empty;
    public bool IsStoreInited { get { return PlatformStore.IsInited; } }
    public bool IsBuying = false;
    public int m_iFHFlashSaleAutoPopUpCount = 0;
    public bool m_bIsFHNeedAutoPopUp = false;
    public bool m_bIsFHAchievementSalePageClosed = true;
    public bool m_bWindowIsOpen = false;
    /// <summary>
    /// Both read the fish in-game item sale. The time left is truncated, so 12.8 gives 12.
    /// </summary>
    public bool m_bCanBuyItemFalshSale { get { return s_FHItemSaleInfo.enable; } }
    public int m_iNowRemainTime { get { return (int)s_FHItemSaleInfo.left_time; } }
    private bool m_bFHFlashSaleUpdating = false;
    /// <summary>The special (resale) background of the coin shop and its countdown.</summary>
    public string sPicName = string.Empty;
    public Texture SpecSaleTexture = null;
    public int iSpecSaleLeftTime = 0;
    // The fish flash sale page: shown, its vertical offset, and its refresh button.
    public bool m_bIsShowingFHFlashSalePage = false;
    public float m_fFHFlashSalePageOffset = 0f;
    public bool m_bFHFlashCanRefresh = true;
    public Action m_FHRefreshEvent;
    private ProductInfo m_BuyingProduct = null;

    public void Init()
    {
        PlatformStore.Init();
        // Also clears a purchase left marked as running.
        IsBuying = false;
    }

    // ---- product lists ----

    public void SendProductList()
    {
        JSON cmd = new JSON();
        cmd["pay_type"] = m_sPayType;
        NetCnct.Instance.SendCmd(CMD.GET_PRODUCT_LIST, cmd, ProductListCallback);
    }

    /// <summary>
    /// Sends the same GET_PRODUCT_LIST request, whose reply refills all three lists at once.
    /// </summary>
    public void SendGemProductList()
    {
        SendProductList();
    }

    public void GetTicketProductList()
    {
        JSON cmd = new JSON();
        cmd["pay_type"] = m_sPayType;
        NetCnct.Instance.SendCmd(CMD.GET_TICKET_PRODUCT_LIST, cmd, ProductListCallback);
    }

    private void ProductListCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        // A status id of 0 marks success. The listener below is called whatever the outcome.
        if (status == ArkClient.ResultStatus.Success && cmdData != null && cmdData.ToJSON("status").ToInt("id") == 0)
        {
            JSON data = cmdData.ToJSON("data");
            List<ProductInfo> coin = new List<ProductInfo>(), gem = new List<ProductInfo>(), ticket = new List<ProductInfo>();
            foreach (JSON item in data.ToArray<JSON>("product_list"))
            {
                ProductInfo info = ParseProductInfo(item);
                JSON baseItem = item.ToJSON("base_item");
                // Sorted by which key base_item carries: gem wins over ticket, and a product with
                // neither counts as a coin product.
                if (baseItem.fields.ContainsKey("gem")) gem.Add(info);
                else if (baseItem.fields.ContainsKey("ticket")) ticket.Add(info);
                else coin.Add(info);
            }
            // A list is replaced only when the reply had products of that kind, so a reply without
            // gems keeps the previous gem list.
            if (coin.Count > 0) s_CoinProductList = coin;
            if (gem.Count > 0) s_GemProductList = gem;
            if (ticket.Count > 0) s_TicketProductList = ticket;
        }
        if (s_ProductListCallback != null)
        {
            s_ProductListCallback(sArkType, status, cmdData, sSN, www, extraLocalData);
        }
    }

    private static ProductInfo ParseProductInfo(JSON item)
    {
        ProductInfo info = new ProductInfo();
        info.m_sPayID = item.ToString("pay_id");
        info.m_sProductID = item.ToString("product_id");
        info.m_sFlashSaleID = item.ToString("flash_sale_id");
        info.m_sCurrencyName = item.ToString("currency_id");
        info.m_dPrice = item.ToDouble("price");
        // An event name that is not an EventKind value gives None.
        info.m_EventType = Instance.ParserEventType(item.ToString("event"));
        JSON baseItem = item.ToJSON("base_item");
        JSON freeRate = item.ToJSON("free_rate");
        JSON total = item.ToJSON("total_item");
        info.m_dBaseCoins = baseItem.ToDouble("coin");
        info.m_dFreeRateCoins = freeRate.ToDouble("coin");
        info.m_dTotalCoins = total.ToDouble("coin");
        info.m_dBaseGems = baseItem.ToDouble("gem");
        info.m_dFreeRateGems = freeRate.ToDouble("gem");
        info.m_dTotalGems = total.ToDouble("gem");
        info.m_dBaseTicket = baseItem.ToDouble("ticket");
        info.m_dFreeRateTicket = freeRate.ToDouble("ticket");
        info.m_dTotalTicket = total.ToDouble("ticket");
        info.m_iBaseVP = baseItem.ToInt("vip_point");
        info.m_dFreeRateVP = freeRate.ToDouble("vip_point");
        info.m_iTotalVP = total.ToInt("vip_point");
        info.m_bIsTacoPackage = item.ToBoolean("appear_win"); // the player bought before (TacoCtrl: a taco package, not a first purchase)
        info.m_bAvailable = true;
        // The store's local price is copied in only when the store knows the pay id; otherwise the
        // local price fields are left as they are.
        JSON local = Instance.GetLocalPriceProductInfo(info.m_sPayID);
        if (local != null)
        {
            info.m_dLocalPrice = local.ToDouble("local_amount");
            info.m_sLocalCurrencyName = local.ToString("local_currency");
            info.m_bIsGetStoreInfo = true;
        }
        return info;
    }

    /// <summary>The store's local price of a product {local_amount, local_currency}, or null.</summary>
    public JSON GetLocalPriceProductInfo(string sPayID)
    {
        return PlatformStore.GetLocalPrice(sPayID);
    }

    public ProductInfo.EventKind ParserEventType(string sEvent)
    {
        if (string.IsNullOrEmpty(sEvent))
        {
            return ProductInfo.EventKind.None;
        }
        foreach (ProductInfo.EventKind kind in Enum.GetValues(typeof(ProductInfo.EventKind)))
        {
            // Names are compared ignoring case, so "flash_sale" matches Flash_Sale.
            if (string.Equals(kind.ToString(), sEvent, StringComparison.OrdinalIgnoreCase))
            {
                return kind;
            }
        }
        return ProductInfo.EventKind.None;
    }

    // ---- purchase ----

    public void SendMakeOrder(ProductInfo.Type type, int iIndex, bool bIsTaco = false)
    {
        // Any type other than Gem or Ticket selects the coin list.
        List<ProductInfo> list = type == ProductInfo.Type.Gem ? s_GemProductList : (type == ProductInfo.Type.Ticket ? s_TicketProductList : s_CoinProductList);
        if (iIndex < 0 || iIndex >= list.Count)
        {
            Debug.LogError("BuyCtrl.SendMakeOrder: no " + type + " product " + iIndex);
            return;
        }
        SendMakeOrder(list[iIndex], bIsTaco);
    }

    public void SendMakeOrder(ProductInfo product, bool bIsTaco = false)
    {
        // A second purchase while one is running is dropped without telling any listener.
        if (IsBuying || product == null)
        {
            return;
        }
        IsBuying = true;
        m_BuyingProduct = product;
        ObtainProductData = null; // this purchase's, once committed (not an earlier one's)
        JSON cmd = new JSON();
        cmd["pay_type"] = m_sPayType;
        cmd["pay_id"] = product.m_sPayID;
        cmd["product_id"] = product.m_sProductID;
        cmd["flash_sale_id"] = product.m_sFlashSaleID;
        cmd["event"] = product.m_EventType.ToString();
        cmd["is_taco"] = bIsTaco;
        if (!string.IsNullOrEmpty(m_sAppID))
        {
            cmd["app_id"] = m_sAppID;
        }
        NetCnct.Instance.SendCmd(CMD.MAKE_ORDER, cmd, MakeOrderCallback, CmdData.LEVEL.HIGH);
    }

    private void MakeOrderCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        // The order id is read only from a successful reply; when it is missing, it stays empty.
        string sOrderID = cmdData != null && cmdData.ToJSON("status").ToInt("id") == 0 ? cmdData.ToJSON("data").ToString("order_id") : string.Empty;
        if (status != ArkClient.ResultStatus.Success || string.IsNullOrEmpty(sOrderID))
        {
            // A transport success without an order id is passed on as ServerError, so listeners
            // never see Success for an order that was not made.
            EndBuy(sArkType, status == ArkClient.ResultStatus.Success ? ArkClient.ResultStatus.ServerError : status, cmdData, sSN, www, extraLocalData);
            return;
        }
        // The store answers later; the order id is captured, so the commit names the same order.
        PlatformStore.Purchase(m_BuyingProduct.m_sPayID, sOrderID, (result, sReceipt) =>
        {
            // Any store result other than Paid, whether cancelled or failed, ends the purchase as
            // ThirdPartyCancel with no reply data.
            if (result != PlatformStore.Result.Paid)
            {
                Debug.Log("BuyCtrl: store answered " + result + " for order " + sOrderID, Debug.PrintLevel.all);
                EndBuy(sArkType, ArkClient.ResultStatus.ThirdPartyCancel, null, sSN, www, extraLocalData);
                return;
            }
            JSON cmd = new JSON();
            cmd["order_id"] = sOrderID;
            cmd["pay_type"] = m_sPayType;
            cmd["receipt"] = sReceipt;
            // The receipt is captured in the lambda, so the commit handler consumes exactly this
            // receipt.
            NetCnct.Instance.SendCmd(CMD.COMMIT_PURCHASE, cmd, (t, st, data, sn, w, extra) => CommitCallback(sReceipt, t, st, data, sn, w, extra), CmdData.LEVEL.HIGH);
        });
    }

    private void CommitCallback(string sReceipt, string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        bool bCredited = status == ArkClient.ResultStatus.Success && cmdData != null && cmdData.ToJSON("status").ToInt("id") == 0;
        if (bCredited)
        {
            // The receipt is consumed only after the server has credited it. An uncredited receipt
            // stays unfinished with the store and is sent again by
            // HandleStorageAndUnfinishReceipt.
            PlatformStore.Consume(sReceipt);
            GetProductData product = new GetProductData();
            ParseProductDataRef(ref product, cmdData.ToJSON("data"), GetProductData.TYPE.NOMARL);
            ObtainProductData = product;
        }
        // Read before EndBuy, which clears m_BuyingProduct.
        bool bPassCard = m_BuyingProduct != null && m_BuyingProduct.m_EventType == ProductInfo.EventKind.Pass_Card;
        EndBuy(sArkType, status, cmdData, sSN, www, extraLocalData);
        // Requested after the listener has been told, and only for a credited purchase.
        if (bPassCard && bCredited)
        {
            // A bought pass card: its page (BuyPassCardWindow) waits for the pass data again.
            PassCardCtrl.Instance.SendGetPassCardDataCmd();
        }
    }

    private void EndBuy(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        // Cleared before the listener is called, so a listener can start the next purchase at
        // once.
        IsBuying = false;
        m_BuyingProduct = null;
        if (s_BuyProductCallback != null)
        {
            s_BuyProductCallback(sArkType, status, cmdData, sSN, www, extraLocalData);
        }
    }

    /// <summary>The player left the store page while paying: the purchase no longer waits.</summary>
    public void DoCancelBuy()
    {
        // No listener is told.
        IsBuying = false;
        m_BuyingProduct = null;
    }

    /// <summary>Commits the paid receipts the server has not credited yet; true when some were sent
    /// (the replies fill StorageProductDataList and tell s_StorageReceiveCallback).</summary>
    public bool HandleStorageAndUnfinishReceipt()
    {
        // Each receipt gets its own request, sent without waiting for the replies to earlier ones.
        List<string> receipts = PlatformStore.GetUnfinishedReceipts();
        foreach (string sReceipt in receipts)
        {
            JSON cmd = new JSON();
            cmd["pay_type"] = m_sPayType;
            cmd["receipt"] = sReceipt;
            // Each reply consumes the receipt that its own request committed.
            string sThisReceipt = sReceipt;
            NetCnct.Instance.SendCmd(CMD.COMMIT_RECEIPT, cmd, (t, st, data, sn, w, extra) =>
            {
                if (st == ArkClient.ResultStatus.Success && data != null && data.ToJSON("status").ToInt("id") == 0)
                {
                    PlatformStore.Consume(sThisReceipt);
                    GetProductData product = new GetProductData();
                    ParseProductDataRef(ref product, data.ToJSON("data"), GetProductData.TYPE.NOMARL);
                    // Entries are only appended; nothing in this class clears this list.
                    StorageProductDataList.Add(product);
                }
                if (s_StorageReceiveCallback != null)
                {
                    s_StorageReceiveCallback(t, st, data, sn, w, extra);
                }
            });
        }
        // True means that requests went out, not that any receipt was credited.
        return receipts.Count > 0;
    }

    /// <summary>Settings' "refresh transaction": commits the unfinished receipts again.</summary>
    public void RefreshUnreceiveGoods()
    {
        HandleStorageAndUnfinishReceipt();
    }

    /// <summary>Collects what was bought on the web shop (WEB_RECEIVE).</summary>
    public void DoWebObtain(string sPayType)
    {
        JSON cmd = new JSON();
        cmd["pay_type"] = sPayType;
        NetCnct.Instance.SendCmd(CMD.WEB_RECEIVE, cmd, (t, st, data, sn, w, extra) =>
        {
            // Cleared even when the reply failed, so the listener then sees an empty list.
            WebProductDataList.Clear();
            if (st == ArkClient.ResultStatus.Success && data != null && data.ToJSON("status").ToInt("id") == 0)
            {
                foreach (JSON item in data.ToJSON("data").ToArray<JSON>("product_list"))
                {
                    GetProductData product = new GetProductData();
                    ParseProductDataRef(ref product, item, GetProductData.TYPE.NOMARL);
                    WebProductDataList.Add(product);
                }
            }
            if (s_WebReceiveCallback != null)
            {
                s_WebReceiveCallback(t, st, data, sn, w, extra);
            }
        });
    }

    // ---- reading a credited product ----

    /// <summary>Reads the user's VIP state from a reply's "user_info" (or "user_status"): the level
    /// before (the player's current one) and after; true when it went up. The player data follow the
    /// reply.</summary>
    public static bool GetUserVIPData(JSON data, out VIPInfo nowVIP, out VIPInfo nextVIP)
    {
        nowVIP = new VIPInfo();
        // Both start at the current level, so a reply without vip_level reports no change.
        nowVIP.m_iVIPLv = UserData.Instance.m_iVIPLv;
        nextVIP = new VIPInfo();
        nextVIP.m_iVIPLv = UserData.Instance.m_iVIPLv;
        if (data == null)
        {
            return false;
        }
        // user_info is preferred; user_status is read only when user_info is absent.
        JSON user = data.fields.ContainsKey("user_info") ? data.ToJSON("user_info") : (data.fields.ContainsKey("user_status") ? data.ToJSON("user_status") : null);
        if (user == null || !user.fields.ContainsKey("vip_level"))
        {
            return false;
        }
        nextVIP.m_iVIPLv = user.ToInt("vip_level");
        // The new level, and the VIP points when the reply gives them, are written straight into
        // UserData.
        UserData.Instance.m_iVIPLv = user.ToInt("vip_level");
        if (user.fields.ContainsKey("vip_point"))
        {
            UserData.Instance.m_iVPNum = user.ToInt("vip_point");
        }
        // Example: level 3 before and 5 in the reply gives true; an equal or lower level gives
        // false.
        return nextVIP.m_iVIPLv > nowVIP.m_iVIPLv;
    }

    public static void ParseProductDataRef(ref GetProductData product, JSON data, GetProductData.TYPE type)
    {
        // item_sum_up is preferred over total_item when both are present.
        ParseItems(ref product, data, data == null ? null : (data.fields.ContainsKey("item_sum_up") ? data.ToJSON("item_sum_up") : data.ToJSON("total_item")), type);
    }

    /// <summary>Like ParseProductDataRef, but the items of a wheel purchase are under
    /// "lucky_wheel_data"."item_sum_up".</summary>
    public static void ParseProductDataRef_Deep(ref GetProductData product, JSON data, GetProductData.TYPE type)
    {
        if (data != null && data.fields.ContainsKey("lucky_wheel_data"))
        {
            ParseItems(ref product, data, data.ToJSON("lucky_wheel_data").ToJSON("item_sum_up"), type);
        }
        else
        {
            ParseProductDataRef(ref product, data, type);
        }
    }

    private static void ParseItems(ref GetProductData product, JSON data, JSON items, GetProductData.TYPE type)
    {
        // A null product is replaced with a new one, which is why the parameter is passed by ref.
        if (product == null)
        {
            product = new GetProductData();
        }
        product.m_type = type;
        product.m_JSON = data;
        // With no data, only the type and the null JSON are set; items and player data are left
        // alone.
        if (data == null)
        {
            return;
        }
        product.m_sEventName = data.ToString("event");
        // A lucky wheel: offered with a shop purchase ("lucky_wheel", PurchaseManager's Roulette step shows it), spun by
        // its own purchase ("lucky_wheel_data" with the hit_index, RouletteMono.BuyProductCallback).
        if (data.fields.ContainsKey("lucky_wheel")) product.m_RouletteData.SetRouletteInitData(data.ToJSON("lucky_wheel"));
        if (data.fields.ContainsKey("lucky_wheel_data")) product.m_RouletteData.SetRouletteResultData(data.ToJSON("lucky_wheel_data"));
        if (items != null)
        {
            product.m_dCoin = items.ToDouble("coin");
            product.m_dGem = items.ToDouble("gem");
            product.m_dTicket = items.ToDouble("ticket");
            product.m_iVPAdd = items.ToInt("vip_point");
        }
        // Read before GetUserVIPData, which may overwrite the VIP points, so m_iVPOri holds the
        // count from before this reply.
        product.m_iVPOri = UserData.Instance.m_iVPNum;
        product.m_bIsVIPUp = GetUserVIPData(data, out product.m_nowVIP, out product.m_nextVIP);
        JSON user = data.fields.ContainsKey("user_info") ? data.ToJSON("user_info") : null;
        if (user != null)
        {
            // A balance is overwritten only when the reply carries its key.
            if (user.fields.ContainsKey("coin")) UserData.Instance.m_dCoinNum = user.ToDouble("coin");
            if (user.fields.ContainsKey("gem")) UserData.Instance.m_dGemNum = user.ToDouble("gem");
            if (user.fields.ContainsKey("ticket")) UserData.Instance.m_dTicket = user.ToDouble("ticket");
        }
    }

    // ---- sales ----

    /// <summary>Fetches the sale of one event kind into its FlashSaleInfo, then calls done.</summary>
    private void RequestSale(FlashSaleInfo info, Action done)
    {
        JSON cmd = new JSON();
        cmd["event"] = info.m_EventType.ToString();
        NetCnct.Instance.SendCmd(CMD.GET_FLASH_SALE, cmd, (t, st, data, sn, w, extra) =>
        {
            // Marked as fetched and disabled before the reply is read, so a failed request leaves
            // the sale known but off.
            info.m_isGetData = true;
            info.enable = false;
            if (st == ArkClient.ResultStatus.Success && data != null && data.ToJSON("status").ToInt("id") == 0)
            {
                JSON sale = data.ToJSON("data");
                info.m_JSON = sale;
                info.enable = sale.ToBoolean("enable");
                info.left_time = sale.ToFloat("left_time");
                info.left_number = sale.ToInt("left_number");
                info.total_number = sale.ToInt("total_number");
                // When the reply has no ad_pic_url, the previous fetch's URL is kept.
                if (sale.fields.ContainsKey("ad_pic_url"))
                {
                    info.ad_pic_url = sale.ToString("ad_pic_url");
                }
                List<ProductInfo> products = new List<ProductInfo>();
                foreach (JSON item in sale.ToArray<JSON>("product_content"))
                {
                    ProductInfo p = ParseProductInfo(item);
                    // Every product is tagged with the sale's kind, replacing the event that
                    // ParseProductInfo read.
                    p.m_EventType = info.m_EventType;
                    products.Add(p);
                }
                // Replaced only on success, so after a failed fetch the previous products stay
                // while enable is false.
                info.product_content = products.ToArray();
            }
            // done runs whatever the outcome, so listeners have to check enable.
            if (done != null)
            {
                done();
            }
        });
    }

    public void SendGetTacoSale()
    {
        RequestSale(s_TacoSaleInfo, () => { if (s_TacoSaleInfoCallback != null) s_TacoSaleInfoCallback(true); });
    }

    public void SendGetFishTacoSale()
    {
        RequestSale(s_FHTacoSaleInfo, () => { if (s_TacoSaleInfoCallback != null) s_TacoSaleInfoCallback(false); });
    }

    /// <summary>The resale also gives the coin shop its special background and countdown.</summary>
    public void SendGetReSale()
    {
        RequestSale(s_ReSaleInfo, () =>
        {
            // A disabled resale clears the countdown and the picture name.
            iSpecSaleLeftTime = s_ReSaleInfo.enable ? (int)s_ReSaleInfo.left_time : 0;
            string sPic = s_ReSaleInfo.enable ? s_ReSaleInfo.m_JSON.ToString("pic_name") : string.Empty;
            if (sPic != sPicName)
            {
                sPicName = sPic;
                SpecSaleTexture = null;
                // A new texture is fetched only when the picture name changed and the URL starts
                // with "http"; an empty name leaves SpecSaleTexture null.
                if (!string.IsNullOrEmpty(sPicName) && s_ReSaleInfo.ad_pic_url.StartsWith("http"))
                {
                    ArkUtility.StartAsync(DownloadSpecSaleTexture(s_ReSaleInfo.ad_pic_url, sPicName));
                }
            }
        });
    }

    private System.Collections.IEnumerator DownloadSpecSaleTexture(string sUrl, string sPic)
    {
        WWW www = new WWW(sUrl);
        yield return www;
        // Discarded if the picture changed while the download ran, so a late download cannot
        // replace the texture of a newer sale.
        if (string.IsNullOrEmpty(www.error) && sPic == sPicName)
        {
            SpecSaleTexture = www.texture;
        }
    }

    public void SendGetFlashSale(bool bTellListeners)
    {
        // With bTellListeners false, the sale is refreshed without telling anyone.
        RequestSale(s_FlashSaleInfo, () =>
        {
            if (bTellListeners && s_FlashSaleInfoCallback != null) s_FlashSaleInfoCallback(null, s_FlashSaleInfo);
        });
    }

    public void SendGetDiscountSale()
    {
        RequestSale(s_DiscountSaleInfo, null);
    }

    public void SendGetVipUpSale()
    {
        RequestSale(s_VipUpSaleInfo, null);
    }

    /// <summary>Asks how many of the flash sale are left; s_FlashSaleNumCallback is told.</summary>
    public void SendAskFlashSaleLeftNum(string sFlashSaleID)
    {
        JSON cmd = new JSON();
        cmd["flash_sale_id"] = sFlashSaleID;
        NetCnct.Instance.SendCmd(CMD.ASK_FLASH_SALE_LEFT_NUM, cmd, (t, st, data, sn, w, extra) =>
        {
            // Nothing is told when the reply failed or no one listens.
            if (st != ArkClient.ResultStatus.Success || data == null || s_FlashSaleNumCallback == null)
            {
                return;
            }
            JSON d = data.ToJSON("data");
            AskFlashSaleLeftNumArgs args = new AskFlashSaleLeftNumArgs();
            args.left_number = d.ToInt("left_number");
            args.total_number = d.ToInt("total_number");
            args.update_frequency = d.ToInt("update_frequency");
            s_FlashSaleNumCallback(null, args);
        });
    }

    /// <summary>The flash sale button (and the VIP window's buy-now): fetches the sale (and what is left
    /// of it), tells the flash sale listeners (FlashSaleRoot, while it waits for the sale) and opens the
    /// sale page with the server's products; false when it is known to be off.</summary>
    public static bool FlashSalePopUp(bool bFromVipWindow)
    {
        // Returns false at once only for a sale that was fetched and found disabled. Otherwise the
        // sale is requested, and true is returned before the reply arrives.
        if (s_FlashSaleInfo.m_isGetData && !s_FlashSaleInfo.enable)
        {
            return false;
        }
        Instance.RequestSale(s_FlashSaleInfo, () =>
        {
            if (s_FlashSaleInfoCallback != null) s_FlashSaleInfoCallback(null, s_FlashSaleInfo);
            // An enabled sale with no products opens nothing.
            if (!s_FlashSaleInfo.enable || s_FlashSaleInfo.product_content.Length == 0)
            {
                return;
            }
            Instance.SendAskFlashSaleLeftNum(s_FlashSaleInfo.product_content[0].m_sFlashSaleID);
            // The page as the other sales open theirs (TacoCtrl, PurchaseManager): the count it can buy, its time left, its layout.
            GameObject page = PopUpMessageCtrl.ShowFlashSalePopUpMessage(PopUpMessageCtrl.ToolPanelType.FLASH_SALE_MESSAGE, s_FlashSaleInfo, true, false);
            FlashSalePage sale = page.GetComponent<FlashSalePage>();
            // total_number is used when it is above zero, otherwise left_number: total 0 and left
            // 5 give 5.
            sale.ResetCanBuyNumber(s_FlashSaleInfo.total_number > 0 ? s_FlashSaleInfo.total_number : s_FlashSaleInfo.left_number);
            sale.ResetCountDownTime(s_FlashSaleInfo.left_time);
            sale.Layout = GetFlashSaleLayoutType(s_FlashSaleInfo);
        });
        return true;
    }

    /// <summary>Tells the server a sale was shown by a game event (FLASH_SALE_POP_UP).</summary>
    public void SendFlashSalePopUp(string sFlashSaleID, ProductInfo.EventKind kind, int iChoose = 0)
    {
        JSON cmd = new JSON();
        cmd["flash_sale_id"] = sFlashSaleID;
        cmd["event"] = kind.ToString();
        cmd["choose"] = iChoose;
        NetCnct.Instance.SendCmd(CMD.FLASH_SALE_POP_UP, cmd, null);
    }

    public static FlashSalePage.LayoutTypes GetFlashSaleLayoutType(FlashSaleInfo info)
    {
        string sLayout = info.m_JSON.ToString("layout");
        foreach (FlashSalePage.LayoutTypes layout in Enum.GetValues(typeof(FlashSalePage.LayoutTypes)))
        {
            if (layout.ToString() == sLayout)
            {
                return layout;
            }
        }
        // A missing or unknown layout name falls back to Normal_Layout1P.
        return FlashSalePage.LayoutTypes.Normal_Layout1P;
    }

    // ---- fish-hunter sales ----

    public void InitFHFlashSale()
    {
        // m_bFHFlashSaleUpdating gates IsFHFlashSaleAvailable, so the fish flash sale counts as
        // available only between InitFHFlashSale and StopFHFlashSaleUpdate.
        m_bFHFlashSaleUpdating = true;
        SendGetFHFlashSale(false);
        RequestSale(s_FHItemSaleInfo, null);
    }

    public void StopFHFlashSaleUpdate()
    {
        m_bFHFlashSaleUpdating = false;
    }

    public void SendGetFHFlashSale(bool bPopUp)
    {
        RequestSale(s_FHFlashSaleInfo, () =>
        {
            if (FHFlashSaleInfoCallback != null) FHFlashSaleInfoCallback(null, s_FHFlashSaleInfo);
            // Registered listeners get the raw enable flag, not IsFHFlashSaleAvailable.
            if (m_FHFlashSaleListener != null) m_FHFlashSaleListener(s_FHFlashSaleInfo.enable);
            if (OnGetSaleInfo != null) OnGetSaleInfo(s_FHFlashSaleInfo.enable);
            if (bPopUp && s_FHFlashSaleInfo.enable) ShowFHFlashSalePage(true);
        });
    }

    public bool IsFHFlashSaleAvailable()
    {
        return m_bFHFlashSaleUpdating && s_FHFlashSaleInfo.enable;
    }

    public void RegisterFHFlashSale(Action<bool> listener)
    {
        m_FHFlashSaleListener += listener;
        // The new listener is called at once with the current state, so it does not wait for the
        // next fetch.
        listener(IsFHFlashSaleAvailable());
    }

    public void UnregisterFHFlashSale(Action<bool> listener)
    {
        m_FHFlashSaleListener -= listener;
    }

    public void ShowFHFlashSalePage(bool bIsNeedAnchor)
    {
        PopUpMessageCtrl.ShowFlashSalePopUpMessage(PopUpMessageCtrl.ToolPanelType.FLASH_SALE_MESSAGE, s_FHFlashSaleInfo, bIsNeedAnchor, true);
    }

    /// <summary>After a refresh the fish flash sale page's refresh button waits args.sc
    /// "fh_flash_sale_refresh_time" seconds (default 60), then m_FHRefreshEvent is told.</summary>
    public void FHRefreshBtnTimer()
    {
        m_bFHFlashCanRefresh = false;
        // A missing setting, or one of zero or below, falls back to 60 seconds.
        float fWait = ArgsCtrl.Instance.GetJsonData().ToFloat("fh_flash_sale_refresh_time");
        // The wait runs through ArkUtility.StartAsync, since this class is not a MonoBehaviour and
        // cannot start coroutines itself.
        ArkUtility.StartAsync(RefreshWait(fWait > 0 ? fWait : 60f));
    }

    private System.Collections.IEnumerator RefreshWait(float fWait)
    {
        yield return new WaitForSeconds(fWait);
        m_bFHFlashCanRefresh = true;
        if (m_FHRefreshEvent != null)
        {
            m_FHRefreshEvent();
        }
    }

    public void FHFlashSalePopUp()
    {
        SendGetFHFlashSale(true);
    }

    /// <summary>The fish lobby opens the fish flash sale by itself a limited number of times.</summary>
    public void FHFlashSaleAutoPopUp()
    {
        // Each automatic pop-up uses up m_bIsFHNeedAutoPopUp, so another one needs the flag set
        // again; the count only grows here.
        if (m_bIsFHNeedAutoPopUp && IsFHFlashSaleAvailable())
        {
            m_bIsFHNeedAutoPopUp = false;
            m_iFHFlashSaleAutoPopUpCount++;
            ShowFHFlashSalePage(true);
        }
    }

    /// <summary>A skill icon with none of its item left opens the fish taco sale when one is on that sells the skill's item; true
    /// when it did.</summary>
    public bool SkillTacoFHFlashSale(JallaNia.ESkillType skill)
    {
        // Needs an enabled fish taco sale with at least one product whose m_ItemFlashSaleIcon is
        // this skill.
        if (!s_FHTacoSaleInfo.enable || s_FHTacoSaleInfo.product_content == null || !Array.Exists(s_FHTacoSaleInfo.product_content, p => p.m_ItemFlashSaleIcon == skill))
        {
            return false;
        }
        PopUpMessageCtrl.ShowFishHunterTacoPopUpMessage(PopUpMessageCtrl.ToolPanelType.FH_TACO_SALE_MESSAGE, s_FHTacoSaleInfo, true);
        return true;
    }

    public void ShowFHItemFlashSalePage(bool bIsNeedAnchor, Action onClose)
    {
        GameObject page = PopUpMessageCtrl.ShowFlashSalePopUpMessage(PopUpMessageCtrl.ToolPanelType.FLASH_SALE_MESSAGE, s_FHItemSaleInfo, bIsNeedAnchor, true, onClose);
        // When no page opened, onClose is called at once, so the caller's flow continues.
        if (page == null && onClose != null)
        {
            onClose();
        }
    }

    public void OpenSalePage()
    {
        SendGetFHFlashSale(true);
    }

    public void SendGetFHAchievementSale(bool bPopUp)
    {
        RequestSale(s_FHAchievementSaleInfo, () =>
        {
            if (OnGetFHAchievementSaleInfo != null) OnGetFHAchievementSaleInfo();
            if (bPopUp) PopupFHAchievementSalePage();
        });
    }

    public void GetFishHunterAchievementSaleData()
    {
        SendGetFHAchievementSale(false);
    }

    /// <summary>The achievement sale page reads s_FHAchievementSaleInfo; tells its listeners.</summary>
    public void SetFishHunterAchievementSaleInfo()
    {
        if (OnGetFHAchievementSaleInfo != null)
        {
            OnGetFHAchievementSaleInfo();
        }
    }

    public void PopupFHAchievementSalePage()
    {
        if (s_FHAchievementSaleInfo.enable)
        {
            // Marked as open here; nothing in this class sets it back to true.
            m_bIsFHAchievementSalePageClosed = false;
            PopUpMessageCtrl.ShowFlashSalePopUpMessage(PopUpMessageCtrl.ToolPanelType.FLASH_SALE_MESSAGE, s_FHAchievementSaleInfo, true, true);
        }
    }

    public void SendGetFHMissionRouletteData(bool bPopUp)
    {
        RequestSale(s_FHMissionRouletteInfo, () => { if (bPopUp) PopupFHMissionRoulettePage(); });
    }

    public void GetFishHunterMissionRouletteData()
    {
        SendGetFHMissionRouletteData(false);
    }

    public void PopupFHMissionRoulettePage()
    {
        // The roulette page gets the sale's whole reply as its product JSON.
        if (s_FHMissionRouletteInfo.enable && s_FHMissionRouletteInfo.product_content != null && s_FHMissionRouletteInfo.product_content.Length > 0)
        {
            GetProductData product = new GetProductData();
            product.m_JSON = s_FHMissionRouletteInfo.m_JSON;
            PopUpMessageCtrl.ShowRouletteMessage(PopUpMessageCtrl.ToolPanelType.NEW_ROULETTE_MESSAGE, product, true);
        }
    }

    /// <summary>The roulette page closed: a credited wheel purchase refreshes the wheel sale.</summary>
    public void OnCloseRoulettePage(GetProductData product)
    {
        // A null product, meaning nothing was credited, leaves the wheel sale as it is.
        if (product != null)
        {
            SendGetFHMissionRouletteData(false);
        }
    }

    public void InitFHWeaponSale()
    {
        SetFHWeaponSale();
    }

    public void SetFHWeaponSale()
    {
        RequestSale(s_FHWeaponSaleInfo, () => { if (OnGetFHWeaponSaleEvent != null) OnGetFHWeaponSaleEvent(); });
    }

    public FlashSaleInfo GetFHWeaponSaleInfo()
    {
        // Null until the weapon sale has been fetched once, even if that fetch failed, since
        // RequestSale sets m_isGetData either way.
        return s_FHWeaponSaleInfo.m_isGetData ? s_FHWeaponSaleInfo : null;
    }
}
