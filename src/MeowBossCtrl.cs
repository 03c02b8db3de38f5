/*
 * Client-side request and response layer for the shop feature. Each public Send method packs its
 * arguments into a JSON object and hands it to the NetCnct singleton along with a matching private
 * callback. Every callback first drops replies whose transport status is not OK, logging them. The
 * guess, create and remove callbacks also check the server status id through ErrorCodeHandler.
 * Callbacks then turn the data block into ItemData and CreateProductInfo objects and pass them to
 * whichever public Action delegate the UI has assigned. Two fields carry state between calls, the
 * VIP limit from the latest storage or create reply and the serial of the pending guess, and both
 * are read only when ErrorCodeHandler builds its message.
 */
using System;
using Ark;
using UnityEngine;

public class MeowBossCtrl
{
    /// <summary>
    /// Callbacks write the matching value into each product's item_type key before ItemData reads
    /// it: EVENT_PRODUCT for shop listings and MY_PRODUCT for the player's own storage.
    /// </summary>
    public enum ItemType
    {
        EVENT_PRODUCT,
        MY_PRODUCT
    }

    /// <summary>
    /// Values 0 to 3 match the color field that ItemData reads; MeowBossItem.GetIconSpriteName maps
    /// them to sprite names.
    /// </summary>
    public enum ItemIconType
    {
        WHITE,
        RED,
        PURPLE,
        YELLOW,
    }

    /// <summary>
    /// Per-unit pricing and count limits for creating a product. CreateProductInfo's constructor
    /// fills it in place, which works because m_MakeItemInfoData is a field, not a property, so its
    /// members can be assigned directly.
    /// </summary>
    public struct MakeItemInfoData
    {
        public double m_dUnitGemCost;
        public double m_dUnitCoinReward;
        public int m_iMaxUnit;
    }

    /// <summary>
    /// Creation settings returned with storage, create and remove replies; each callback builds a
    /// fresh instance rather than updating a shared one.
    /// </summary>
    public class CreateProductInfo
    {
        public bool m_isEnable = false;
        public int m_iVipLimit = 0;
        /// <summary>
        /// These initial values are always replaced, since the only constructor overwrites every
        /// field from the JSON; the 20 never survives construction.
        /// </summary>
        public int m_iMaxProduct = 20;
        public bool m_isReachDailyLimit = false;
        public bool m_isReachMonthlyLimit = false;
        public MakeItemInfoData m_MakeItemInfoData = default(MakeItemInfoData);

        public CreateProductInfo(JSON _DataJS)
        {
            m_isEnable = _DataJS.ToBoolean("enable");
            m_iVipLimit = _DataJS.ToInt("vip_limit");
            m_iMaxProduct = _DataJS.ToInt("max_product");
            m_isReachDailyLimit = _DataJS.ToBoolean("reach_daily_limit");
            m_isReachMonthlyLimit = _DataJS.ToBoolean("reach_monthly_limit");
            m_MakeItemInfoData.m_dUnitGemCost = _DataJS.ToDouble("unit_gem_cost");
            m_MakeItemInfoData.m_dUnitCoinReward = _DataJS.ToDouble("unit_coin_reward");
            m_MakeItemInfoData.m_iMaxUnit = _DataJS.ToInt("max_unit");
        }
    }

    /// <summary>
    /// One product as shown in a list. Because this is a class holding a struct field,
    /// MeowBossItem.SetCollect changes m_BasicData in place, and every holder of the same ItemData
    /// sees the change.
    /// </summary>
    public class ItemData
    {
        /// <summary> MeowBoss 基本項目  </summary>
        public struct ItemBasicData
        {
            /// <summary> 產品序號 </summary>
            public string m_sSn;
            /// <summary> 花費金幣</summary>
            public double m_dCoinCost;
            /// <summary> 獎勵金幣 </summary>
            public double m_dCoinReward;
            /// <summary> 圖示 </summary>
            public int m_iItemIconType;
            /// <summary> 密碼種類 </summary>
            public int m_iPwType;
            /// <summary> 密碼長度 </summary>
            public int m_iPwLength;
            /// <summary> 剩餘時間 </summary>
            public int m_iLeftTime;
            /// <summary> 密碼內容 </summary>
            public string m_sPw;
            /// <summary> 花費寶物 </summary>
            public int m_iGemCost;
            /// <summary> 是否被領走 </summary>
            public bool m_isCollect;

            public ItemType m_ItemType;
        }

        /// <summary> MeowBoss 基本項目  </summary>
        public ItemBasicData m_BasicData = default(ItemBasicData);

        /// <summary>
        /// Copies each key into m_BasicData. item_type is cast to ItemType without a range check,
        /// so the list callbacks set that key on the JSON before calling this.
        /// </summary>
        public ItemData(JSON _JS)
        {
            m_BasicData.m_sSn = _JS.ToString("sn");
            m_BasicData.m_dCoinCost = _JS.ToDouble("coin_cost");
            m_BasicData.m_dCoinReward = _JS.ToDouble("coin_reward");
            m_BasicData.m_iItemIconType = _JS.ToInt("color");
            m_BasicData.m_iPwType = _JS.ToInt("pw_type");
            m_BasicData.m_iPwLength = _JS.ToInt("pw_length");
            m_BasicData.m_iLeftTime = _JS.ToInt("left_time");
            m_BasicData.m_iGemCost = _JS.ToInt("gem_cost");
            m_BasicData.m_isCollect = _JS.ToBoolean("collected");
            m_BasicData.m_ItemType = (ItemType)_JS.ToInt("item_type");
            m_BasicData.m_sPw = _JS.ToString("password");
        }
    }

    /// <summary>
    /// Result handed to OnGuessCatShopProduct on a zero status id. The -1 defaults mark values the
    /// reply did not fill; this stays true for m_iLeftGuessTime when left_guess_count is absent.
    /// </summary>
    public class GuessCallbackData
    {
        public bool m_isSuccess;
        /// <summary> 玩家的猜測次數  </summary>
        public int m_iLeftGuessTime = -1;
        public int m_iErrorCode;
        public double m_dCoinCost = -1;
        public double m_dRewardCoin = -1;
        public double m_dUserCoin = -1;
    }

    /// <summary>
    /// Taken from NetCnct.Instance at construction and set to null by Clean. Any Send method called
    /// after Clean dereferences null, so Clean belongs at teardown.
    /// </summary>
    private NetCnct m_NetCtrl;

    /// <summary> 展覽中得Item </summary>
    public Action<bool, int, ItemData[]> OnGetCatShopInfo;
    /// <summary> 我的倉儲 的資料 </summary>
    public Action<bool, CreateProductInfo, ItemData[], double> OnGetStorageInfo;
    /// <summary> 猜解結果得資料 </summary>
    public Action<GuessCallbackData> OnGuessCatShopProduct;
    /// <summary> 我的專屬架 資料 </summary>
    public Action<CreateProductInfo> OnGetMyCatShopInfo;
    /// <summary> 搜尋出的 ItemData </summary>
    public Action<ItemData> OnGetSearchCatShopProduct;
    /// <summary> 顯示錯誤字串 </summary>
    public Action<string, Action> OnShowErrorStringMsg;
    /// <summary> 建立商品之後回傳商品資訊</summary>
    public Action<CreateProductInfo, ItemData, double> OnGetCreateProductData;
    /// <summary> 刪除商品後的 回調  </summary>
    public Action<bool, double, double, CreateProductInfo> OnGetRemoveCatShopProductData;


    /// <summary>
    /// VIP level needed to create products, copied from the latest my-shop-info or create reply. It
    /// stays 0 until one arrives and feeds only the code 451 message.
    /// </summary>
    private int m_iCreateVipLimit = 0;
    /// <summary> 猜測產品的 ID 紀錄 </summary>
    private string m_sGuessItemIDTemp = string.Empty;

    public MeowBossCtrl()
    {
        m_NetCtrl = NetCnct.Instance;
    }

    public void Clean()
    {
        m_NetCtrl = null;
    }

    /// <summary>
    /// 送出取得 展覽商品 的請求
    /// </summary>
    public void SendGetCatShopInfo()
    {
        JSON js = new JSON();
        m_NetCtrl.SendCmd(CMD.GET_CAT_SHOP_INFO, js, SendGetCatShopInfoCallback);
    }

    /// <summary>
    /// Builds the same product list as SendGetCatShopInfoCallback, but from the get_cat_shop_info
    /// text resource instead of a server reply, then raises OnGetCatShopInfo with it.
    /// </summary>
    private void SendGetCatShopInfoTest()
    {
        TextAsset Ta = Resources.Load("get_cat_shop_info") as TextAsset;
        JSON js = new JSON();
        js.serialized = Ta.ToString();

        JSON js_data = js.ToJSON("data");

        bool isEnable = js_data.ToBoolean("enable");
        int iUpdateTime = js_data.ToInt("left_update_time");
        JSON[] list_js = js_data.ToArray<JSON>("product_list");
        ItemData[] ItemDataAry = new ItemData[list_js.Length];
        ItemData meowBossItemData = null;
        for (int i = 0; i < ItemDataAry.Length; i++)
        {
            // Tagging each listing as EVENT_PRODUCT before construction is what makes MeowBossItem
            // route its clicks to the guess flow and skip the countdown.
            list_js[i]["item_type"] = (int)ItemType.EVENT_PRODUCT;
            meowBossItemData = new ItemData(list_js[i]);
            ItemDataAry[i] = meowBossItemData;
        }

        if (OnGetCatShopInfo != null)
        {
            OnGetCatShopInfo(isEnable, iUpdateTime, ItemDataAry);
        }
    }

    private void SendGetCatShopInfoCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        // A transport failure only logs and returns, so OnGetCatShopInfo is not raised and
        // listeners get no reply at all.
        if (status != ArkClient.ResultStatus.EResultStatus_OK)
        {
            ArkDebug.LogError("SendGetCatShopInfoCallback callback: sArkType=" + sArkType + " arkStatus=" + status.ToString() + " error=" + www.error);
            return;
        }

        // This reply's status id is not checked; enable, left_update_time and product_list are
        // read straight from data.
        JSON js_data = cmdData.ToJSON("data");
        bool isEnable = js_data.ToBoolean("enable");
        int iUpdateTime = js_data.ToInt("left_update_time");
        JSON[] list_js = js_data.ToArray<JSON>("product_list");
        ItemData[] ItemDataAry = new ItemData[list_js.Length];
        ItemData meowBossItemData = null;
        for (int i = 0; i < ItemDataAry.Length; i++)
        {
            list_js[i]["item_type"] = (int)ItemType.EVENT_PRODUCT;
            meowBossItemData = new ItemData(list_js[i]);
            ItemDataAry[i] = meowBossItemData;
        }

        // Delegates stay null until the UI assigns them, hence the check before each call here and
        // in the callbacks below.
        if (OnGetCatShopInfo != null)
        {
            OnGetCatShopInfo(isEnable, iUpdateTime, ItemDataAry);
        }
    }

    public void SendGuessCatShopProduct(string _sSn, string _sCode)
    {
        // Remembered so that ErrorCodeHandler can name the product in the code 457 message. Only
        // one guess is tracked, so a second call made before the first reply arrives overwrites
        // it.
        m_sGuessItemIDTemp = _sSn;
        JSON js = new JSON();
        js["sn"] = _sSn;
        // Guesses are sent upper-cased, so typing ab12 sends AB12.
        js["password"] = _sCode.ToUpper();
        m_NetCtrl.SendCmd(CMD.GUESS_CAT_SHOP_PRODUCT, js, SendGuessCatShopProductCallback);
    }

    private void SendGuessCatShopProductCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        if (status != ArkClient.ResultStatus.EResultStatus_OK)
        {
            ArkDebug.LogError("SendGuessCatShopProductCallback callback: sArkType=" + sArkType + " arkStatus=" + status.ToString() + " error=" + www.error);
            return;
        }

        // Status id 0 is the only success. ErrorCodeHandler shows the message for any other id and
        // returns false.
        int iResult = cmdData.ToJSON("status").ToInt("id");
        if (ErrorCodeHandler(iResult, null))
        {
            JSON js_data = cmdData.ToJSON("data");
            GuessCallbackData CallbackData = new GuessCallbackData();
            CallbackData.m_isSuccess = js_data.ToBoolean("success");
            CallbackData.m_dCoinCost = js_data.ToDouble("coin_cost");
            CallbackData.m_dRewardCoin = js_data.ToDouble("coin_reward");
            CallbackData.m_dUserCoin = js_data.ToJSON("user_info").ToDouble("coin");
            // left_guess_count is optional, so m_iLeftGuessTime keeps -1 when it is missing.
            if (js_data.fields.ContainsKey("left_guess_count"))
            {
                CallbackData.m_iLeftGuessTime = js_data.ToInt("left_guess_count");
            }
            if (OnGuessCatShopProduct != null)
            {
                OnGuessCatShopProduct(CallbackData);
            }
        }
        else
        {
            if (OnGuessCatShopProduct != null)
            {
                // Listeners get null on a server error and must tell it apart from a result whose
                // m_isSuccess is false.
                OnGuessCatShopProduct(null);
            }
        }
        // Cleared only after a reply with OK transport status; the early return above skips this
        // line.
        m_sGuessItemIDTemp = string.Empty;
    }

    public void SendGetMyCatShopInfo()
    {
        JSON js = new JSON();
        m_NetCtrl.SendCmd(CMD.GET_MY_CAT_SHOP_INFO, js, SendGetMyCatShopInfoCallback);
    }

    /// <summary>
    /// SendGetMyCatShopInfo 的 Callback
    /// </summary>
    private void SendGetMyCatShopInfoCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        if (status != ArkClient.ResultStatus.EResultStatus_OK)
        {
            ArkDebug.LogError("SendGetMyCatShopInfoCallback callback: sArkType=" + sArkType + " arkStatus=" + status.ToString() + " error=" + www.error);
            return;
        }

        JSON js_data = cmdData.ToJSON("data");
        bool isEnable = js_data.ToBoolean("enable");

        double dReturnGemCost = js_data.ToDouble("return_gem_cost");
        // 儲存櫃子時會用到回傳的資訊
        if (dReturnGemCost > 0f)
        {
            // Only a positive return_gem_cost refreshes the cached gem count in UserData; for 0 or
            // less, user_info is not read.
            double dGemNum = js_data.ToJSON("user_info").ToDouble("gem");
            UserData.Instance.m_dGemNum = dGemNum;
        }

        JSON js_MakeItemInfo = js_data.ToJSON("create_product_info");
        CreateProductInfo __CreateProductInfo = new CreateProductInfo(js_MakeItemInfo);
        // Cached so that a later code 451 message can name the VIP level this reply requires.
        m_iCreateVipLimit = __CreateProductInfo.m_iVipLimit;

        JSON[] list_js = js_data.ToArray<JSON>("product_list");
        ItemData[] ItemDataAry = new ItemData[list_js.Length];
        ItemData meowBossItemData = null;
        for (int i = 0; i < ItemDataAry.Length; i++)
        {
            // Storage entries are tagged MY_PRODUCT, which makes MeowBossItem start their
            // countdown and route their clicks to ClickMyProductAction.
            list_js[i]["item_type"] = (int)ItemType.MY_PRODUCT;
            meowBossItemData = new ItemData(list_js[i]);
            ItemDataAry[i] = meowBossItemData;
        }

        if (OnGetStorageInfo != null)
        {
            // dReturnGemCost is passed through even when it is 0 or less, in which case UserData
            // was not touched.
            OnGetStorageInfo(isEnable, __CreateProductInfo, ItemDataAry, dReturnGemCost);
        }
    }


    /// <summary>
    /// The values are sent as given, with no local check against CreateProductInfo. The server's
    /// status id decides whether the product is created.
    /// </summary>
    public void SendCreateCatShopProduct(double _dUnitCostGem, double _dUnitCoinReward, int _iNum, string _sPw)
    {
        JSON js = new JSON();
        js["unit_gem_cost"] = _dUnitCostGem;
        js["unit_coin_reward"] = _dUnitCoinReward;
        js["unit_num"] = _iNum;
        js["password"] = _sPw;
        m_NetCtrl.SendCmd(CMD.CREATE_CAT_SHOP_PRODUCT, js, SendCreateCatShopProductCallback);
    }

    private void SendCreateCatShopProductCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        if (status != ArkClient.ResultStatus.EResultStatus_OK)
        {
            ArkDebug.LogError("SendCreateCatShopProductCallback callback: sArkType=" + sArkType + " arkStatus=" + status.ToString() + " error=" + www.error);
            return;
        }

        int iStatusID = cmdData.ToJSON("status").ToInt("id");
        // On a non-zero status, ErrorCodeHandler shows the message and OnGetCreateProductData is
        // not raised. The caller then hears of the failure only through OnShowErrorStringMsg.
        if (ErrorCodeHandler(iStatusID))
        {
            JSON js_data = cmdData.ToJSON("data");
            JSON js_MakeItemInfo = js_data.ToJSON("create_product_info");
            CreateProductInfo __CreateProductInfo = new CreateProductInfo(js_MakeItemInfo);
            m_iCreateVipLimit = __CreateProductInfo.m_iVipLimit;
            ItemData MyStorageData = null;

            // product_info may be absent, in which case the delegate receives a null ItemData.
            if (js_data.fields.ContainsKey("product_info"))
            {
                JSON js_ItemInfo = js_data.ToJSON("product_info");
                js_ItemInfo["item_type"] = (int)ItemType.MY_PRODUCT;
                MyStorageData = new ItemData(js_ItemInfo);
            }

            // Holds the gem value from user_info, and that is what reaches the delegate's double
            // argument. UserData is not updated here, unlike in the remove reply.
            double dUserCoin = js_data.ToJSON("user_info").ToDouble("gem");

            if (OnGetCreateProductData != null)
            {
                OnGetCreateProductData(__CreateProductInfo, MyStorageData, dUserCoin);
            }
        }
        else
        {
            // error code
        }
    }

    public void SendSearchCatShopProduct(string _sSn)
    {
        JSON js = new JSON();
        js["sn"] = _sSn;
        m_NetCtrl.SendCmd(CMD.SEARCH_CAT_SHOP_PRODUCT, js, SendSearchCatShopProductCallback);
    }

    private void SendSearchCatShopProductCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        if (status != ArkClient.ResultStatus.EResultStatus_OK)
        {
            ArkDebug.LogError("SendSearchCatShopProductCallback callback: sArkType=" + sArkType + " arkStatus=" + status.ToString() + " error=" + www.error);
            return;
        }

        JSON js_data = cmdData.ToJSON("data");
        ItemData ItemData = null;
        // A null data block or an empty product_info both yield a null ItemData, which listeners
        // receive in place of a product. A found item gets no item_type tag, so its type is
        // whatever the reply carries under that key.
        if (js_data != null && js_data.ToJSON("product_info").fields.Count > 0)
        {
            JSON js_ItemInfo = js_data.ToJSON("product_info");
            ItemData = new ItemData(js_ItemInfo);
        }

        if (OnGetSearchCatShopProduct != null)
        {
            OnGetSearchCatShopProduct(ItemData);
        }
    }

    public void SendRemoveCatShopProduct(string _sSn)
    {
        JSON js = new JSON();
        js["sn"] = _sSn;
        m_NetCtrl.SendCmd(CMD.REMOVE_CAT_SHOP_PRODUCT, js, SendRemoveCatShopProductCallback);
    }

    private void SendRemoveCatShopProductCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
        if (status != ArkClient.ResultStatus.EResultStatus_OK)
        {
            ArkDebug.LogError("SendRemoveCatShopProductCallback callback: sArkType=" + sArkType + " arkStatus=" + status.ToString() + " error=" + www.error);
            return;
        }

        int iStatusID = cmdData.ToJSON("status").ToInt("id");
        // On success the new gem balance goes into UserData before the delegate runs, so listeners
        // that read UserData already see it.
        if (ErrorCodeHandler(iStatusID))
        {
            JSON js_data = cmdData.ToJSON("data");
            double dReturnGemCost = js_data.ToDouble("gem_return");
            double dUserGem = js_data.ToJSON("user_info").ToDouble("gem");

            JSON js_MakeItemInfo = js_data.ToJSON("create_product_info");
            CreateProductInfo __CreateProductInfo = new CreateProductInfo(js_MakeItemInfo);

            UserData.Instance.m_dGemNum = dUserGem;

            if (OnGetRemoveCatShopProductData != null)
            {
                OnGetRemoveCatShopProductData(true, dReturnGemCost, dUserGem, __CreateProductInfo);
            }
        }
        else if (OnGetRemoveCatShopProductData != null)
        {
            // Failure reports false with -1 amounts and a null CreateProductInfo, after
            // ErrorCodeHandler has already shown its message.
            OnGetRemoveCatShopProductData(false, -1, -1, null);
        }
    }

    /// <summary>
    /// Turns a server status id into a localized message, shows it through OnShowErrorStringMsg
    /// with _Callback attached, and returns true only for id 0. Id 0 builds no message, so nothing
    /// is shown. An unlisted id such as 999 shows the unexpected-error text followed by _999.
    /// </summary>
    public bool ErrorCodeHandler(int _iID, Action _Callback = null)
    {
        bool isPass = (_iID == 0) ? true : false;
        string sShowMsg = string.Empty;
        switch (_iID)
        {
            case 0:
                // 成功無事
                break;
            case 28:
                sShowMsg = MultLang.GetText(Txt.PLAYING_OCEANKING2);
                break;
            case 450:
                // Not login 登入無效
                sShowMsg = MultLang.GetText(Txt.ERROR_UNEXPECTED) + "_" + _iID;
                break;
            case 21:
                // 寶物 不夠猜測
                sShowMsg = MultLang.GetText(Txt.MEOW_BOSS_GUESS_COIN_ENOUGTH);
                break;
            case 451:
                // vip 等級 不夠
                sShowMsg = string.Format(MultLang.GetText(Txt.MEOW_BOSS_VIP_UNLOCK_AT), MultLang.GetText(VIPInfoMono.GetVipLabel(m_iCreateVipLimit)));
                break;
            case 452:
                // vip 無此功能
                sShowMsg = MultLang.GetText(Txt.ERROR_UNEXPECTED) + "_" + _iID;
                break;
            case 453:
                // 超過item 上限
                sShowMsg = MultLang.GetText(Txt.MEOW_BOSS_ITEM_LIMIT);
                break;
            case 454:
                // 超過 一日 取得上限
                sShowMsg = MultLang.GetText(Txt.MEOW_BOSS_DAILY_LIMIT);
                break;
            case 455:
                // 超過 一月 取得上限
                sShowMsg = MultLang.GetText(Txt.MEOW_BOSS_MONTHLY_LIMIT);
                break;
            case 456:
                // 找不到該 Item
                sShowMsg = MultLang.GetText(Txt.MEOW_BOSS_NO_ITEM);
                break;
            case 457:
                // 該 Item 已經被領取
                sShowMsg = string.Format(MultLang.GetText(Txt.MEOW_BOSS_TOO_LATE), m_sGuessItemIDTemp);
                break;
            case 458:
                // 玩家 猜測次數不足
                sShowMsg = MultLang.GetText(Txt.MEOW_BOSS_NOT_ENOUGHT_GUESS_TIME);
                break;
            case 800:
                // 已經預約多個產品, 拒絕新增
                sShowMsg = MultLang.GetText(Txt.MEOW_BOSS_CREATE_ITEM_DAILY_LIMIT);
                break;
            case 801:
                // 已經達到单月上架产品上限
                sShowMsg = MultLang.GetText(Txt.MEOW_BOSS_CREATE_ITEM_MONTHLY_LIMIT);
                break;
            case 459:
                //Reach player and daily limit
                sShowMsg = MultLang.GetText(Txt.MEOW_BOSS_DAILY_GET_THIS_PLAYER_LIMIT);
                break;
            case 460:
                //Reach player and monthly limit    
                sShowMsg = MultLang.GetText(Txt.MEOW_BOSS_MONTHLY_GET_THIS_PLAYER_LIMIT);
                break;
            case 900:
                sShowMsg = MultLang.GetText(Txt.GIFTBOX_NOT_ENOUGH_GEMS);
                break;
            default:
                sShowMsg = MultLang.GetText(Txt.ERROR_UNEXPECTED) + "_" + _iID;
                break;
        }

        // Nothing is shown when no listener is assigned either, and the return value does not
        // depend on whether anything was shown.
        if (!string.IsNullOrEmpty(sShowMsg))
        {
            if (OnShowErrorStringMsg != null)
            {
                OnShowErrorStringMsg(sShowMsg, _Callback);
            }
        }

        return isPass;
    }
}
