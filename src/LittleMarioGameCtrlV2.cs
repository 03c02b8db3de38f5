/*
 * Holds the client state for the board game's normal and golden rounds and turns server JSON
 * replies into typed data objects. Entering the game sends a request whose reply becomes the
 * normal init data. Playing sends another request, whose reply becomes the normal result and also
 * carries the golden round's init data. Buying the golden round goes through the purchase
 * controller, and its reply becomes the golden result. Each step reports to listeners through the
 * public Action fields, and one shared instance keeps the latest data in its four properties.
 */
using UnityEngine;

public class LittleMarioGameCtrlV2
{

    /// <summary>
    /// One prize slot on the board, read once from its JSON and then exposed read-only. Its
    /// guess-game flag comes from the "is_guess_game" key, which InitData writes into each entry
    /// from its own round flag before constructing this.
    /// </summary>
    public class TablePrizeData
    {
        public enum ColorType
        {
            NONE = 0,
            GOLD = 1,
            SILVER = 2,
            DOUBLE = 3,
        }

        string m_sType = string.Empty;
        ColorType m_Color = ColorType.NONE;
        bool m_isGoldSilverType = false;
        double m_dValue = 0f;
        Items.ItemInfo m_ItemInfo = null;

        public TablePrizeData(JSON _JsData)
        {
            this.m_sType = _JsData.ToString("type");
            this.m_dValue = _JsData.ToDouble("value");
            // The integer is cast directly, so a value outside 0 to 3 becomes an unnamed ColorType
            // value instead of failing.
            this.m_Color = (ColorType)_JsData.ToInt("color");
            this.m_isGoldSilverType = _JsData.ToBoolean("is_guess_game");

            // The item info stays null unless the entry has a bag_item object, so callers must
            // null-check GetItemInfo.
            if (_JsData.fields.ContainsKey("bag_item"))
            {
                JSON JsBagItemData = _JsData.ToJSON("bag_item");
                this.m_ItemInfo = new Items.ItemInfo(JsBagItemData.ToString("name"), new Items.ItemInfoDynamic(JsBagItemData));
            }
        }

        public ColorType GetColor
        {
            get
            {
                return m_Color;
            }
        }

        public bool isGoldSilverType
        {
            get
            {
                return m_isGoldSilverType;
            }
        }

        public string sType

        {
            get
            {
                return m_sType;
            }
        }

        public double dValue

        {
            get
            {
                return m_dValue;
            }
        }

        public Items.ItemInfo GetItemInfo
        {
            get
            {
                return m_ItemInfo;
            }
        }
    }

    /// <summary>
    /// Setup data for one round. It holds the prize list, the jackpot amount and, when present, the
    /// sale offer used to buy the golden round. It also keeps the raw JSON for callers that need
    /// fields not parsed here.
    /// </summary>
    public class InitData
    {
        TablePrizeData[] m_InitTablePrizeDataAry = null;

        double m_dJackpotValue = 0;

        string m_sFlashSaleID = string.Empty;
        string m_sEvent = string.Empty;
        string m_sProductID = string.Empty;
        string m_sPayID = string.Empty;
        string m_sCurrencyID = string.Empty;
        double m_dPrice = 0;
        int m_iVpPoint = 0;

        JSON m_JSON;

        int m_iBonusShowType = 0;

        bool m_isGuessGame = false;

        public InitData(JSON _JsData)
        {
            m_JSON = _JsData;

            // The sale fields are read only when flash_sale_id exists. Otherwise all eight of them
            // keep their empty-string or zero defaults.
            if (_JsData.fields.ContainsKey("flash_sale_id"))
            {
                this.m_sFlashSaleID = _JsData.ToString("flash_sale_id");
                this.m_sEvent = _JsData.ToString("event");
                this.m_sProductID = _JsData.ToString("product_id");
                this.m_sCurrencyID = _JsData.ToString("currency_id");
                this.m_dPrice = _JsData.ToDouble("price");
                this.m_iVpPoint = _JsData.ToInt("vip_point");
                this.m_sPayID = _JsData.ToString("pay_id");
                this.m_iBonusShowType = _JsData.ToInt("bonus_show_type");
            }

            this.m_isGuessGame = _JsData.ToBoolean("guess_game");

            JSON[] p_arrayJSinitTablePrizeData = _JsData.ToArray<JSON>("prize_list");
            this.m_InitTablePrizeDataAry = new TablePrizeData[p_arrayJSinitTablePrizeData.Length];
            TablePrizeData TPrizeData = null;
            for (int i = 0; i < p_arrayJSinitTablePrizeData.Length; i++)
            {
                // Copies the round's guess-game flag into each prize entry before parsing it, so
                // every TablePrizeData in this round reports the same flag.
                p_arrayJSinitTablePrizeData[i]["is_guess_game"] = this.m_isGuessGame;
                TPrizeData = new TablePrizeData(p_arrayJSinitTablePrizeData[i]);
                this.m_InitTablePrizeDataAry[i] = TPrizeData;

                // If several entries are jackpots, the last one's value wins. With no jackpot
                // entry, dJackpotValue stays 0.
                if (TPrizeData.sType.Equals("jackpot"))
                {
                    this.m_dJackpotValue = TPrizeData.dValue;
                }
            }
        }

        public TablePrizeData[] InitTablePrizeDataAry
        {
            get
            {
                return m_InitTablePrizeDataAry;
            }
        }

        public double dJackpotValue
        {
            get
            {
                return m_dJackpotValue;
            }
        }

        public string sFlashSaleID
        {
            get
            {
                return m_sFlashSaleID;
            }
        }

        public string sEvent
        {
            get
            {
                return m_sEvent;
            }
        }

        public string sProductID
        {
            get
            {
                return m_sProductID;
            }
        }

        public string sPayID
        {
            get
            {
                return m_sPayID;
            }
        }

        public string sCurrencyID
        {
            get
            {
                return m_sCurrencyID;
            }
        }

        public double dPrice
        {
            get
            {
                return m_dPrice;
            }
        }

        public int iVpPoint
        {
            get
            {
                return m_iVpPoint;
            }
        }

        public JSON GetJSON
        {
            get
            {
                return m_JSON;
            }
        }

        public int iBonusShowType
        {
            get
            {
                return m_iBonusShowType;
            }
        }

        public bool isGuessGame
        {
            get
            {
                return m_isGuessGame;
            }
        }
    }

    /// <summary>
    /// Outcome of one played round. It holds the winning board indexes, the amounts won, the
    /// guess-game details and, when the reply includes golden_mario_sale, the init data for the
    /// golden round that follows. The three public VIP fields are not set by this constructor; the
    /// purchase callback fills them afterwards.
    /// </summary>
    public class ResultData
    {
        int[] m_iWinSymbolIndexAry = null;

        double m_dWinCoin = 0f;

        double m_dWinGem = 0f;

        double m_dWinTicket = 0f;

        double m_dJackpotWin = 0f;

        double m_dExtraCoinByFriends = 0f;

        int m_iFriendCount = 0;

        Items.ItemInfo[] m_ItemInfoAry = null;

        InitData m_GoldenMarioData = null;

        bool m_isGuessGame = false;

        int m_iGuessGameChoose = 0;

        bool m_isHasGuessReward = false;

        public bool m_isVipLevelUp;

        public VIPInfo m_NowVipInfo;

        public VIPInfo m_NextVipInfo;

        public ResultData(JSON _JsData)
        {
            m_iWinSymbolIndexAry = _JsData.ToArray<int>("win_symbol_idx");
            this.m_dWinCoin = _JsData.ToDouble("win_coin");
            this.m_dWinGem = _JsData.ToDouble("win_gem");
            this.m_dWinTicket = _JsData.ToDouble("win_ticket");
            this.m_dJackpotWin = _JsData.ToDouble("jackpot_win");
            this.m_dExtraCoinByFriends = _JsData.ToDouble("extra_coin_by_friends");

            this.m_iFriendCount = _JsData.ToInt("friend_count");
            this.m_isGuessGame = _JsData.ToBoolean("guess_game");
            this.m_iGuessGameChoose = _JsData.ToInt("guess_game_choose");

            this.m_isHasGuessReward = _JsData.ToBoolean("has_guess_reward");

            // GoldenMarioData stays null when the key is absent. PlayMarioGameCallback copies it
            // into GoldenMarioInitData either way, so a reply without the key clears any earlier
            // golden init data.
            if (_JsData.fields.ContainsKey("golden_mario_sale"))
            {
                this.m_GoldenMarioData = new InitData(_JsData.ToJSON("golden_mario_sale"));
            }
        }

        public int[] iWinSymbolIndexAry
        {
            get
            {
                return m_iWinSymbolIndexAry;
            }
        }

        public double dWinCoin
        {
            get
            {
                return m_dWinCoin;
            }
        }

        public double dWinGem
        {
            get
            {
                return m_dWinGem;
            }
        }

        public double dWinTicket
        {
            get
            {
                return m_dWinTicket;
            }
        }

        public double dJackpotWin
        {
            get
            {
                return m_dJackpotWin;
            }
        }

        public double dExtraCoinByFriends
        {
            get
            {
                return m_dExtraCoinByFriends;
            }
        }

        public int iFriendCount
        {
            get
            {
                return m_iFriendCount;
            }
        }

        public Items.ItemInfo[] ItemInfoAry
        {
            get
            {
                return m_ItemInfoAry;
            }
        }

        public InitData GoldenMarioData
        {
            get
            {
                return m_GoldenMarioData;
            }
        }

        public bool isGuessGame
        {
            get
            {
                return m_isGuessGame;
            }
        }

        public int iGuessGameChoose
        {
            get
            {
                return m_iGuessGameChoose;
            }
        }

        public bool isHasGuessReward
        {
            get
            {
                return m_isHasGuessReward;
            }
        }
    }

    /// <summary>
    /// Created eagerly once, so every caller shares these callbacks and this stored data.
    /// </summary>
    static LittleMarioGameCtrlV2 _Instance = new LittleMarioGameCtrlV2();

    public static LittleMarioGameCtrlV2 Instance
    {
        get
        {
            return _Instance;
        }
    }

    /// <summary>
    /// Listeners subscribe to these fields directly, and the callbacks below check each one for
    /// null before invoking it. A plain assignment replaces any earlier listener.
    /// </summary>
    public System.Action<int> OnGetSpecialBonusCDTime;

    public System.Action<bool, InitData> OnGetInitData;

    public System.Action<bool, ResultData> OnGetResultData;

    public System.Action<bool, InitData, ResultData> OnGetPurchaseResultData;

    public System.Action<int> OnGetCdTime;

    InitData m_NormalMarioInitData = null;
    public InitData NormalMarioInitData
    {
        get
        {
            return m_NormalMarioInitData;
        }
        set
        {
            m_NormalMarioInitData = value;
        }
    }

    ResultData m_NormalMarioResultData = null;
    public ResultData NormalMarioResultData
    {
        get
        {
            return m_NormalMarioResultData;
        }
        set
        {
            m_NormalMarioResultData = value;
        }
    }

    InitData m_GoldenMarioInitData = null;
    public InitData GoldenMarioInitData
    {
        get
        {
            return m_GoldenMarioInitData;
        }
        set
        {
            m_GoldenMarioInitData = value;
        }
    }

    ResultData m_GoldenMarioResultData = null;
    public ResultData GoldenMarioResultData
    {
        get
        {
            return m_GoldenMarioResultData;
        }
        set
        {
            m_GoldenMarioResultData = value;
        }
    }

    public void SendEnterMarioGame()
    {
        JSON Data = new JSON();
        // Sends an empty request. EnterMarioGameCallback handles the reply and fills
        // NormalMarioInitData.
        NetCnct.Instance.SendCmd(CMD.ENTER_MARIO_GAME_V2, Data, new Ark.ArkClient.ArkCallback(this.EnterMarioGameCallback), CmdData.LEVEL.NOMRAL, 0f);
    }

    public void EnterMarioGameCallback(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
    {
        // On a transport failure, listeners get (false, null) and the stored init data is left as
        // it was.
        if (status != Ark.ArkClient.ResultStatus.Success)
        {
            Ark.ArkDebug.LogError("EnterMarioGameCallback callback: sArkType=" + sArkType + " arkStatus=" + status.ToString() + " error=" + www.error);

            if (OnGetInitData != null)
            {
                OnGetInitData(false, null);
            }

            return;
        }

        try
        {
            JSON Data = cmdData.ToJSON("data");

            // A missing or empty data object also counts as failure and is reported the same way.
            if (Data == null || Data.fields.Count <= 0)
            {
                if (OnGetInitData != null)
                {
                    OnGetInitData(false, null);
                }

                return;
            }

            // Replaces the stored init data only after the reply has passed both checks.
            m_NormalMarioInitData = new InitData(Data);

            if (OnGetInitData != null)
            {
                OnGetInitData(true, m_NormalMarioInitData);
            }


        }
        catch
        {

        }
    }

    public void SendPlayMarioGame()
    {
        JSON Data = new JSON();
        // The request carries the device language code and the purchase controller's current pay
        // type.
        Data["lang"] = LanguageCtrl.Instance.GetDeviceLangCodeForServer(string.Empty);
        Data["pay_type"] = BuyCtrl.Instance.m_sPayType;

        NetCnct.Instance.SendCmd(CMD.START_MARIO_GAME_V2, Data, new Ark.ArkClient.ArkCallback(this.PlayMarioGameCallback), CmdData.LEVEL.NOMRAL, 0f);
    }

    public void PlayMarioGameCallback(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
    {
        if (status != Ark.ArkClient.ResultStatus.Success)
        {
            Ark.ArkDebug.LogError("PlayMarioGameCallback callback: sArkType=" + sArkType + " arkStatus=" + status.ToString() + " error=" + www.error);

            if (OnGetResultData != null)
            {
                OnGetResultData(false, null);
            }
            
            return;
        }

        try
        {
            JSON Data = cmdData.ToJSON("data");

            if (Data == null || Data.fields.Count <= 0)
            {
                if (OnGetResultData != null)
                {
                    OnGetResultData(false, null);
                }

                return;
            }

            double dGetSpecialBonusCountdown = Data.ToDouble("sp_get_countdown");

            // Stores the result first and the golden init data second, then fires the countdown
            // listener before the result listener. A result listener can therefore already read
            // both stored values.
            m_NormalMarioResultData = new ResultData(Data);

            // 獲取金瑪莉次數初始化資料(點擊紀錄,獎勵)
            m_GoldenMarioInitData = m_NormalMarioResultData.GoldenMarioData;
            
            if (OnGetSpecialBonusCDTime != null)
            {
                // The int cast truncates toward zero, so a countdown of 12.9 is passed on as 12.
                OnGetSpecialBonusCDTime((int)dGetSpecialBonusCountdown);
            }
            
            if (OnGetResultData != null)
            {
                OnGetResultData(true, m_NormalMarioResultData);
            }
        }
        catch
        {

        }
    }

    /// <summary>
    /// Starts a purchase of the golden round. It subscribes BuyGoldenMarioCallback to the purchase
    /// controller's static callback before submitting, so the handler is attached when the reply
    /// comes back. It then builds an order tagged as a golden sale, carrying the guess choice (0 by
    /// default), and submits it.
    /// </summary>
    public void SendGoldenMarioMakeOrder(string _sFlashSaleID, string _sPayID, string _sProductID, string _sCurrencyID, double _dPrice, int _iGuessChoose = 0)
    {
        BuyCtrl.s_BuyProductCallback += this.BuyGoldenMarioCallback;

        ProductInfo CreatePi = new ProductInfo(_sFlashSaleID, _sPayID, _sProductID
                                                                , ProductInfo.EventKind.golden_mario_sale, _sCurrencyID, _dPrice);
        CreatePi.m_GoldenMarioGuessChoose = _iGuessChoose;

        BuyCtrl.Instance.SendMakeOrder(CreatePi, false);
    }

    private void BuyGoldenMarioCallback(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
    {
        // Unsubscribes at once, so one order triggers this handler only once.
        BuyCtrl.s_BuyProductCallback -= this.BuyGoldenMarioCallback;

        bool isSuccess = false;

        if (status == Ark.ArkClient.ResultStatus.ThirdPartyError)
        {
            isSuccess = false;
        }
        else if (status == Ark.ArkClient.ResultStatus.ThirdPartyCancel)
        {
            isSuccess = false;
        }

        // Success requires a status id of 0 and a nested data.game.golden_mario_data object that
        // parses to a non-empty array of winning indexes. Every other path, including third-party
        // errors and cancels, reports false.
        int iStatus = -1;
        if (cmdData != null && cmdData.fields.ContainsKey("status"))
        {
            JSON jsStatus = (JSON)cmdData["status"];
            iStatus = jsStatus.ToInt("id");

            if (iStatus == 0)
            {
                JSON Data = cmdData.ToJSON("data");

                if (Data != null && Data.fields.ContainsKey("game"))
                {
                    Data = Data.ToJSON("game");

                    if (Data != null && Data.fields.ContainsKey("golden_mario_data"))
                    {
                        JSON GoldenMarioResult = new JSON();
                        GoldenMarioResult = Data.ToJSON("golden_mario_data");

                        if (GoldenMarioResult != null && GoldenMarioResult.fields.Count > 0)
                        {
                            // The stored golden result is replaced as soon as a non-empty object
                            // parses, before the index check runs.
                            this.m_GoldenMarioResultData = new ResultData(GoldenMarioResult);

                            if (this.m_GoldenMarioResultData.iWinSymbolIndexAry != null && this.m_GoldenMarioResultData.iWinSymbolIndexAry.Length > 0)
                            {
                                isSuccess = true;
                                // VIP data is read from the game object, not from
                                // golden_mario_data, and only on success. The call's result goes
                                // into m_isVipLevelUp, and its two out values fill the current and
                                // next VIP info.
                                this.m_GoldenMarioResultData.m_isVipLevelUp = BuyCtrl.GetUserVIPData(Data, out m_GoldenMarioResultData.m_NowVipInfo, out m_GoldenMarioResultData.m_NextVipInfo);
                            }
                        }
                    }
                }
            }
        }

        // Init data is always passed as null here. On a false path, listeners still get whatever
        // result is stored: the one parsed above if parsing got that far, otherwise the previous
        // one.
        if (this.OnGetPurchaseResultData != null)
        {
            this.OnGetPurchaseResultData(isSuccess, null, this.m_GoldenMarioResultData);
        }
    }
}
