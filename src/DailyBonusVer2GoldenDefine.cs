/// <summary>
/// Turns server JSON for a golden sicbo daily bonus into plain fields. GoldenSicboInitData reads
/// the purchase IDs, price, day counters, the per-face reward tables and the jackpot winner list.
/// GoldenSicboResultData reads a roll outcome, and its constructor first builds its own
/// GoldenSicboInitData from the same JSON, so the two share key names such as extra_bonus and
/// guess_game_reward. Both classes treat a JSON object with no fields as no reward, and neither
/// keeps state beyond the public fields set in its constructor.
/// </summary>
public class DailyBonusVer2GoldenDefine {

    /// <summary>
    /// Reward and purchase settings read once from the bonus JSON; a null argument returns early,
    /// so every field keeps its default, such as empty IDs, price -1 and two six-slot arrays.
    /// </summary>
    public class GoldenSicboInitData {
        public string m_sFlashSaleID = string.Empty;
        public string m_sProductID = string.Empty;
        public string m_sPayID = string.Empty;
        public string m_sCurrencyID = string.Empty;
        public int m_iVipPoint;
        /// <summary>
        /// -1 marks a price the server never sent.
        /// </summary>
        public double m_dPrice = -1;
        public int m_iDayCount;
        public int m_iLoginDayOdds;
        public int m_iExtraBonus;
        /// <summary>
        /// Six slots, one per face; both arrays are replaced or filled by the server lists.
        /// </summary>
        public double[] m_dSpecialCoinRewardAry = new double[6];
        public Items.ItemInfo[] m_SpecialItemRewardAry   = new Items.ItemInfo[6];
        public double m_dBasicCoinReward;
        public bool m_isGuessGame;
        public double m_dGuessGameRewardValue;
        public bool m_isActiveBonus;
        public int m_iBonusShowType;
        public bool m_isDiscountBonus;

        public JSON[] m_JackpotWinnerListJsAry;

        public GoldenSicboInitData(JSON _DataJS) {
            if (_DataJS == null) {
                return;
            }

            m_sFlashSaleID      = _DataJS.ToString("flash_sale_id");
            m_sProductID      = _DataJS.ToString("product_id");
            m_sPayID         = _DataJS.ToString("pay_id");
            m_sCurrencyID     = _DataJS.ToString("currency_id");

            m_iVipPoint         = _DataJS.ToInt("vip_point");
            m_dPrice            = _DataJS.ToDouble("price");
            m_iDayCount         = _DataJS.ToInt("day_count");
            m_iLoginDayOdds     = _DataJS.ToInt("login_day_odds");
            m_iExtraBonus       = _DataJS.ToInt("extra_bonus");

            m_dBasicCoinReward  = _DataJS.ToDouble("basic_coin_reward");
            m_isActiveBonus     = _DataJS.ToBoolean("active_bonus");
            m_isDiscountBonus   = _DataJS.ToBoolean("discount_bonus");

            // The server list replaces the default array outright, so its length follows the
            // server and may not be six.
            m_dSpecialCoinRewardAry = _DataJS.ToArray<double>("special_coin_reward");
            JSON[] itemJSArray = _DataJS.ToArray<JSON>("special_item_reward");
            // Reads up to six entries; missing or empty entries leave that slot null.
            for (int i = 0; i < m_SpecialItemRewardAry.Length && i < itemJSArray.Length; i++) {
                // A field-less object marks an empty slot, and skipping it keeps index i matched
                // to entry i; for entries [item, {}, item], slots 0 and 2 are filled and slot 1
                // stays null.
                if (itemJSArray[i].fields.Count == 0) {
                    continue;
                }
                Items.ItemInfoDynamic itemDynamic = new Items.ItemInfoDynamic(itemJSArray[i]);
                // Each slot item is built from its name plus the dynamic data parsed from the same
                // entry object.
                m_SpecialItemRewardAry[i] = new Items.ItemInfo(itemJSArray[i].ToString("name"), itemDynamic);
            }

            m_JackpotWinnerListJsAry         = _DataJS.ToArray<JSON>("jackpot_winner_list");
            // Expects a guess_game_reward object; the value is read from it directly.
            m_dGuessGameRewardValue          = _DataJS.ToJSON("guess_game_reward").ToDouble("value");
        }
    }

    /// <summary>
    /// Outcome of one roll; because it also carries a GoldenSicboInitData, callers can read the
    /// price, reward tables and jackpot list from a result alone.
    /// </summary>
    public class GoldenSicboResultData {
        public DailyBonusVer2GoldenDefine.GoldenSicboInitData m_InitData;
        public int[] m_iSicboResultAry;
        public double m_dTotalCoinReward;
        public double m_dBasicCoinReward;
        public int m_iExtraBonusType;                      // ExtraBonus結果：這個值為中哪些時 會在後面的JSON有資料
        public Items.ItemInfo m_TripleItemRewardData;        // 若骰子點數為三條 會有物品獎勵
        public JSON[] m_ExtraBonusRewardJsAry;             // 單雙 四條
        public int m_iGuessGameChoose;                     // 玩家猜猜樂選擇
        public JSON m_GuessGameRewardJs;                   // 猜猜樂有可能為獎勵VP或Gold：null：未中獎

        public bool m_isVipLevelUp;
        public VIPInfo m_NowVipInfo;
        public VIPInfo m_NextVipInfo;

        public double m_dAfterUserCoin;


        public GoldenSicboResultData(JSON _DataJs) {
            // Builds the init fields again from the same result object.
            m_InitData = new DailyBonusVer2GoldenDefine.GoldenSicboInitData(_DataJs);

            m_iSicboResultAry       = _DataJs.ToArray<int>("sicbo_result");
            m_dTotalCoinReward      = _DataJs.ToDouble("total_coin_reward");
            m_dBasicCoinReward      = _DataJs.ToDouble("basic_coin_reward");
            // Reads the same extra_bonus key that GoldenSicboInitData stores as m_iExtraBonus, but
            // here it is kept as the result type.
            m_iExtraBonusType       = _DataJs.ToInt("extra_bonus");

            // The triple item reward comes from total_item_reward and is built like the per-face
            // items, from its name and its dynamic data.
            JSON TripleJs = _DataJs.ToJSON("total_item_reward");
            // An empty total_item_reward means no triple item and leaves the field null.
            if (TripleJs.fields.Count>0) {
                Items.ItemInfoDynamic itemDynamic = new Items.ItemInfoDynamic(TripleJs);
                m_TripleItemRewardData = new Items.ItemInfo(TripleJs.ToString("name"), itemDynamic);
            }

            // Entries for extra bonus hits stay as raw JSON, to be read by whoever handles the
            // matching m_iExtraBonusType.
            m_ExtraBonusRewardJsAry = _DataJs.ToArray<JSON>("extra_bonus_reward");
            m_iGuessGameChoose      = _DataJs.ToInt("guess_game_choose");
            JSON _GuessGameRewardJs = new JSON();
            _GuessGameRewardJs      = _DataJs.ToJSON("guess_game_reward");
            // Kept only when it has fields, so null means no guess reward.
            if (_GuessGameRewardJs.fields.Count>0) {
                m_GuessGameRewardJs = _GuessGameRewardJs;
            }
        }

        /// <summary>
        /// Always 0.
        /// </summary>
        public double GetJackpotValue {
            get {
                return 0;
            }
        }
    }
}
