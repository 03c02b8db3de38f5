/*
 * Holds what a player received when obtaining a product: coin, gem and ticket amounts, VIP points
 * before and after, VIP levels, the reward dialog type, roulette data, the source JSON and
 * mystery-product flags. The JSON constructor fills the core fields and derives the
 * mystery-product type from the "mystery_product_type" field through ParserMysteryProductType. The
 * copy constructor carries over only part of the fields.
 */
using System.Collections.Generic;
using Items;
//取得商品時的資料紀錄
public class GetProductData
{
    //取得的 金流商品商品
    public double m_dCoin;
    public double m_dGem;
    public double m_dTicket;
    public List<ItemInfo> m_ItemDataList; // 改用不特定道具
    public int m_iVPOri;
    public int m_iVPAdd;
    public bool m_bIsVIPUp;
    public VIPInfo m_nowVIP;
    public VIPInfo m_nextVIP;
    public TYPE m_type;
    //Roulette相關．
    public RouletteData m_RouletteData;
    public JSON m_JSON;
    public string m_sEventName;
    public bool m_bIsMysteryProduct;
    public MYSTERY_PRODUCT_TYPE m_MysteryProductType;
    public bool m_bIsTaco; //是否是 taco 升級版的產品(野生動物園 Taco 商店的 VIP 14 以後的產品)

    //ShowRewardDialogByInfo 的輔助參數
    public enum TYPE
    {
        DEFAULT,
        NOMARL,
        STORAGE,
        SUPER_DEAL,
        WEB_OBTAIN,
        FB_OBTAIN,
    }

    //Mystery Product
    public enum MYSTERY_PRODUCT_TYPE
    {
        UNKNOW,
        ONCE,
        BUFF,
        DAILY,
    }

    public JSON m_GoldenSicboRecoveryData;

    public LittleMarioGameCtrlV2.InitData m_GoldenMarioGameInitData;
    public LittleMarioGameCtrlV2.ResultData m_GoldenMarioGameResultData;

    // BattlePass相關
    public string m_sBattlePassSystemType = string.Empty;
    public bool m_isBattlePassPurchaseSuccess = false;

    //--constructer
    public GetProductData()
    {
        // Creates an empty RouletteData so m_RouletteData is set even when no roulette applies;
        // every other field keeps its default.
        m_RouletteData = new RouletteData();
    }
    /// <summary>
    /// Copies only the fields assigned below; m_ItemDataList, m_sEventName, m_bIsTaco, the golden
    /// game fields and the BattlePass fields keep their defaults.
    /// </summary>
    public GetProductData(GetProductData vData)
    {
        m_dCoin = vData.m_dCoin;
        m_dGem = vData.m_dGem;
        m_dTicket = vData.m_dTicket;
        m_iVPOri = vData.m_iVPOri;
        m_iVPAdd = vData.m_iVPAdd;
        m_bIsVIPUp = vData.m_bIsVIPUp;
        m_nowVIP = vData.m_nowVIP;
        m_nextVIP = vData.m_nextVIP;
        m_type = vData.m_type;
        m_RouletteData = vData.m_RouletteData;
        m_JSON = vData.m_JSON;
        m_bIsMysteryProduct = vData.m_bIsMysteryProduct;
        m_MysteryProductType = vData.m_MysteryProductType;
    }

    //--constructer
    public GetProductData(JSON js, double dCoin, int iVPOri, int iVPAdd, VIPInfo nowVIP, VIPInfo nextVIP, bool bIsVIPUp, TYPE type, RouletteData vRouletteData)
    {
        // m_dGem and m_dTicket are not set here and stay 0; js must be non-null because its fields
        // are read below.
        m_dCoin = dCoin;
        m_iVPOri = iVPOri;
        m_iVPAdd = iVPAdd;
        m_nowVIP = nowVIP;
        m_nextVIP = nextVIP;
        m_bIsVIPUp = bIsVIPUp;
        m_type = type;
        m_RouletteData = vRouletteData;
        m_JSON = js;

        // Without the key, the type stays UNKNOW and the flag stays false. For example, "daily"
        // gives DAILY and sets the flag to true, while "Daily" gives UNKNOW and false.
        if (m_JSON.fields.ContainsKey("mystery_product_type"))
        {
            m_MysteryProductType = ParserMysteryProductType(m_JSON.ToString("mystery_product_type"));
            if (m_MysteryProductType != MYSTERY_PRODUCT_TYPE.UNKNOW)
            {
                m_bIsMysteryProduct = true;
            }
            else
            {
                m_bIsMysteryProduct = false;
            }
        }
    }
    /// <summary>
    /// Computed on each read; for example, 120 original points plus 30 added gives 150.
    /// </summary>
    public int m_iVpAfter
    {
        get
        {
            return m_iVPOri + m_iVPAdd;
        }
    }

    /// <summary>
    /// 解析神祕商品類別
    /// </summary>
    public MYSTERY_PRODUCT_TYPE ParserMysteryProductType(string sType)
    {
        // Matching is exact and case-sensitive, so null, empty or any other text returns UNKNOW.
        MYSTERY_PRODUCT_TYPE eType = MYSTERY_PRODUCT_TYPE.UNKNOW;

        if (string.IsNullOrEmpty(sType))
        {
            eType = MYSTERY_PRODUCT_TYPE.UNKNOW;
        }
        else if (sType == "buff")
        {
            eType = MYSTERY_PRODUCT_TYPE.BUFF;
        }
        else if (sType == "daily")
        {
            eType = MYSTERY_PRODUCT_TYPE.DAILY;
        }
        else if (sType == "once")
        {
            eType = MYSTERY_PRODUCT_TYPE.ONCE;
        }

        return eType;
    }

    //--print
    public override string ToString()
    {
        // Prints the nine core fields, one per line; items, JSON and roulette data are left out.
        return string.Format("dCoin:{0} \ndGem:{1} \ndTicket:{2} \niVPOri:{3} \niVPAdd:{4} \nnowVIP:{5} \nnextVIP:{6} \nbIsVIPUp:{7} \ntype:{8} \n",
            m_dCoin, m_dGem, m_dTicket, m_iVPOri, m_iVPAdd, m_nowVIP, m_nextVIP, m_bIsVIPUp, m_type);
    }
}
