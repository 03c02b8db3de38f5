/*
 * Describes one store product: its ids, price and currency, the coin, gem, ticket and VIP-point
 * amounts it grants, and flags and extra data for particular sale events. Three constructors fill
 * different subsets of fields: a general store entry, a pass-card entry and an event-sale entry.
 * Any field a constructor skips keeps its initializer value. EventKind names the sale events.
 * ToString and ToString_PassCardFormat print the fields, one per line, for logging.
 */
using UnityEngine;
using System.Collections.Generic;

using Items;

public class ProductInfo
{
    /// <summary>
    /// Every constructor sets both ids. Which other fields are filled depends on the constructor
    /// used.
    /// </summary>
    public string m_sPayID = string.Empty;
    public string m_sProductID = string.Empty;

    /// <summary>
    /// Each reward kind has a base, a free-rate and a total amount. The constructors store all
    /// three as given and never derive the total from the other two.
    /// </summary>
    public double m_dBaseCoins = 0;
    public double m_dFreeRateCoins = 0;
    public double m_dTotalCoins = 0;

    public double m_dBaseGems = 0;
    public double m_dFreeRateGems = 0;
    public double m_dTotalGems = 0;

    public double m_dBaseTicket = 0;
    public double m_dFreeRateTicket = 0;
    public double m_dTotalTicket = 0;

    public string m_sCurrencySymbol = string.Empty;
    public string m_sCurrencyName = string.Empty;
    public string m_sLocalCurrencyName = string.Empty;

    public string m_sFlashSaleID = string.Empty;

    /// <summary>
    /// Stays None unless assigned from outside, because no constructor sets it.
    /// </summary>
    public JallaNia.ESkillType m_ItemFlashSaleIcon = JallaNia.ESkillType.None;

    /// <summary>
    /// Null by default and never set by a constructor, so check it for null before iterating.
    /// </summary>
    public List<Items.ItemInfo> m_ItemDataList = null;

    /// <summary>
    /// The base and total VP amounts are int, while the free rate is double.
    /// </summary>
    public int m_iBaseVP = 0;
    public double m_dFreeRateVP = 0;
    public int m_iTotalVP = 0;

    public double m_dPrice = 0;
    public double m_dLocalPrice = 0;
    /// <summary>
    /// Set only by the general constructor. m_iBackendID is set by none of them.
    /// </summary>
    public ProductTag m_tag;
    public int m_iBackendID = 0;

    public bool m_bIsTacoPackage = false;
    public bool m_bIsLuckyWheel = false;
    public EventKind m_EventType = EventKind.None;

    /// <summary>
    /// Both start null and no constructor sets them. m_TreatureMapSale is a JSON object, not an
    /// instance of the nested TreatureMapSale class.
    /// </summary>
    public Dictionary<string, int> m_FishItemDict = null;

    public JSON m_TreatureMapSale = null;

    /// <summary>
    /// Only the general constructor sets m_bAvailable. m_bIsGetStoreInfo is never set here,
    /// although ToString prints it.
    /// </summary>
    public bool m_bAvailable = false;
    public bool m_bIsGetStoreInfo = false;

    public bool m_bIsLuckyRate = false;

    /// <summary>
    /// Rate and price start at -1, unlike the other numeric fields, which start at 0. No
    /// constructor sets these two fields or m_dContentPromoCoin.
    /// </summary>
    public float m_fContentPromoRate = -1f;
    public float m_fContentPromoPrice = -1f;
    public double m_dContentPromoCoin = 0;

    public string m_sWeaponID = string.Empty;

    public int m_iGoldenSicboGuessChoose = 0;

    public int m_GoldenMarioGuessChoose = 0;

    public string m_sBattlePassID = string.Empty;

    public string m_sPassCardId = string.Empty;
    /// <summary>
    /// A double despite its prefix. Only the pass-card constructor sets it, and only
    /// ToString_PassCardFormat prints it.
    /// </summary>
    public double m_fPrePrice = 0;

    /// <summary>
    /// ToString on a member gives its exact name, and PurchaseManager passes
    /// vip_level_up.ToString() as an event name. Lower-case members match the lower-case event
    /// strings compared there. Mixed-case members such as Fish_Hunter_Taco differ in case from
    /// "fish_hunter_taco", and == is case-sensitive. Values count up from 0 at None, so adding a
    /// member anywhere but the end shifts the integer value of every later member.
    /// </summary>
    public enum EventKind
    {
        None,
        Taco_Pre_First_Purchase,                 // 購買過首單的TACO                 
        Taco_Now_First_Purchase,                 // 當下的TACO 首單(選購數量必須等於1)
        Taco_Pre,                                // 購買過首單的TACO (過了首單日期)  
        Taco_Now,                                // 當下的TACO (時間內) (選購數量大於等於1)
        Fish_Hunter_Taco,                        // 捕魚TACO包
        Lucky_Wheel,                             // 幸運輪盤
        Flash_Sale,                              // TACO限時搶購
        Fish_Hunter_Sale,                        // 捕魚限時搶購
        Fish_Hunter_Ingame_Sale,                 // 遊戲內限時搶購
        ReSale,                                  // 限時特賣
        Pass_Card,                               // 月卡
        Discount,                                // 限時優惠
        Fish_Hunter_Wheel,                       // 捕魚租轉水車輪盤
        Mystery_Store_Sale,                      // 神秘商店贈品
        piggy_bank_wheel,                        // 小豬轉輪盤
        special_sale,                            // 超值勁爆組包
        jackpot_winner,                          // 累積彩池
        vip_level_up,                            // VIP升級
        game_level_up,                           // 遊戲等級升級
        master_league_winner,                    // 大師聯盟優勝獎勵
        elite_league_winner,                     // 菁英聯盟優勝獎勵
        arena_winner,                            // Dalvino Online內部賽冠軍
        pk_winner,                               // Dalvino Pk冠軍
        scratch_card_winner,                     // 刮刮卡
        game_center_winner,                      // 遊戲中心
        slot_winner,                             // 高手決鬥冠軍
        daily_bonus_triple,                      // 每日免費金幣加成
        achievement_point,                       // 達成某分數
        total_login_date,                        // 累積登入
        Fish_Hunter_Hurray_Sale,                 // 捕魚歡騰商店
        fu_gift_special_event,                   // 福卡
        ad_freepass_times,                       // 看廣告兌換次數
        fu_gift_tag,                             // 禮物糖
        red_envelope,                            // 紅包
        basic_sale,                              // 基礎特賣
        Fish_Hunter_Weapon_Sale,                 // 周長稱號限時特賣
        activity_mission_wheel,                  // 週中輪盤
        golden_daily_sicbo,                      // 第四代骰寶
        group_competition_buff_low,              // 銅牌商店加成
        group_competition_buff_medium,           // 銀牌商店加成
        group_competition_buff_high,             // 金牌商店加成
        silver_lucky_wheel,                      // 幸運輪盤(第三代)
        golden_mario_sale,                       // 小瑪莉代購
        fish_hunter_package_sale,                // 捕魚大促代購
        vipup_sale,                              // VIP升階特賣
        fish_hunter_fishing_boat_sale,           // 捕魚漁船特賣
        monopoly_sale,                           // 遊戲圈贈送道具
        golden_sicbo_sale,                       // 第五代骰寶代購
        fish_hunter_layered_sale,                // 捕魚分層代購
        battle_pass_sale,                        // BattlePass 代購          
        treasure_map_sale,                       // 導寶地圖
        fish_hunter_ad_taco,                     // OceanKing 看廣告 將TacoPack放送的活動。
    };

    public enum Type
    {
        /// <summary>
        /// Default is -1, so Coin, Gem and Ticket take the values 0, 1 and 2.
        /// </summary>
        Default = -1,

        Coin,
        Gem,
        Ticket,
    };

    /// <summary>
    /// Leaves every field at its initializer value.
    /// </summary>
    public ProductInfo()
    {

    }

    /// <summary>
    /// General store entry. Gem, ticket, base and free-rate VP, event, flash-sale and local-price
    /// fields keep their defaults. Example: base 1000, rate 200 and total 1200 are stored exactly
    /// as passed, with no check that 1000 + 200 equals 1200.
    /// </summary>
    public ProductInfo(string sPayID,
                       string sProductID,
                       double dBaseCoins,
                       double dFreeRateCoins,
                       double dTotalCoins,
                       string sCurrencySymbol,
                       string sCurrencyName,
                       double dPrice,
                       int iTotalVP,
                       ProductTag tag,
                       bool bLuckyRate,
                       bool bAvailable)
    {
        this.m_sPayID = sPayID;
        this.m_sProductID = sProductID;

        this.m_dBaseCoins = dBaseCoins;
        this.m_dFreeRateCoins = dFreeRateCoins;
        this.m_dTotalCoins = dTotalCoins;

        this.m_sCurrencySymbol = sCurrencySymbol;
        this.m_sCurrencyName = sCurrencyName;

        this.m_dPrice = dPrice;

        this.m_iTotalVP = iTotalVP;
        this.m_tag = tag;

        this.m_bIsLuckyRate = bLuckyRate;

        this.m_bAvailable = bAvailable;
    }

    /// <summary>
    /// Pass-card entry. m_EventType stays None, m_sCurrencySymbol stays empty, and the free-rate
    /// amounts stay 0.
    /// </summary>
    public ProductInfo(string sPassCardId,
                       string sPayID,
                       string sProductID,
                       string sCurrencyName,
                       double dPrePrice,
                       double dPrice,
                       double dBaseCoins,
                       double dTotalCoins,
                       int iBaseVP,
                       int iTotalVP)
    {
        this.m_sPassCardId = sPassCardId;
        this.m_sPayID = sPayID;
        this.m_sProductID = sProductID;

        this.m_sCurrencyName = sCurrencyName;

        this.m_fPrePrice = dPrePrice;
        this.m_dPrice = dPrice;

        this.m_dBaseCoins = dBaseCoins;
        this.m_dTotalCoins = dTotalCoins;

        this.m_iBaseVP = iBaseVP;
        this.m_iTotalVP = iTotalVP;
    }

    /// <summary>
    /// Event-sale entry. Only the ids, event kind, currency name and price are set, so every grant
    /// amount stays 0 and m_bAvailable stays false.
    /// </summary>
    public ProductInfo(string _sFlashSaleID, string _sPayID, string _sProductID, EventKind _EventKind, string _sCurrencyName, double _dPrice)
    {
        m_sPayID = _sPayID;
        m_sProductID = _sProductID;

        this.m_EventType = _EventKind;

        this.m_sFlashSaleID = _sFlashSaleID;

        this.m_sCurrencyName = _sCurrencyName;

        this.m_dPrice = _dPrice;
    }
    /// <summary>
    /// Prints the ten fields the pass-card constructor sets. The first labelled value is
    /// m_sPassCardId.
    /// </summary>
    public string ToString_PassCardFormat()
    {
        return string.Format("m_sMonthlyPassId.{0} " +
                         "\nm_sPayID:{1} " +
                         "\nm_sProductID:{2} " +
                         "\nm_sCurrencyName:{3} " +
                         "\nm_fPrePrice:{4} " +
                         "\nm_dPrice:{5} " +
                         "\nm_dBaseCoins:{6} " +
                         "\nm_dTotalCoins:{7} " +
                         "\nm_iBaseVP:{8} " +
                         "\nm_iTotalVP:{9} \n",
                         m_sPassCardId,
                         m_sPayID,
                         m_sProductID,
                         m_sCurrencyName,
                         m_fPrePrice,
                         m_dPrice,
                         m_dBaseCoins,
                         m_dTotalCoins,
                         m_iBaseVP,
                         m_iTotalVP);
    }

    /// <summary>
    /// Fifteen indexed placeholders are matched to the argument list by position. Adding a field
    /// means keeping the {n} indexes and the arguments in step. The currency name is printed under
    /// the currency_id label.
    /// </summary>
    public override string ToString()
    {
        return string.Format("tag.{0} " +
                             "\nflash_sale_id:{1} " +
                             "\nproduct_id:{2} " +
                             "\npay_id:{3} " +
                             "\ncurrency_id:{4} " +
                             "\nprice:{5} " +
                             "\nbase_item.coin:{6} " +
                             "\nbase_item.vip_point:{7} " +
                             "\nfree_rate.coin:{8} " +
                             "\nfree_rate.vip_point:{9} " +
                             "\ntotal_item.coin:{10} " +
                             "\ntotal_item.vip_point:{11} " +
                             "\nlucky_rate:{12} " +
                             "\navailable:{13} " +
                             "\nis_get_store_info:{14} \n",
                             m_tag,
                             m_sFlashSaleID,
                             m_sProductID,
                             m_sPayID,
                             m_sCurrencyName,
                             m_dPrice,
                             m_dBaseCoins,
                             m_iBaseVP,
                             m_dFreeRateCoins,
                             m_dFreeRateVP,
                             m_dTotalCoins,
                             m_iTotalVP,
                             m_bIsLuckyRate,
                             m_bAvailable,
                             m_bIsGetStoreInfo);
    }

    /// <summary>
    /// A plain holder with public snake_case fields and no logic.
    /// </summary>
    public class TreatureMapSale
    {
        public int stage_id;
        public string map_id;
        public string campaign_id;

        public TreatureMapSale()
        {

        }
    }

}
