/// <summary>
/// 連線後跟 GameServer 端的 Request Command 對照表
/// </summary>
using UnityEngine;

    /// <summary>
    /// The values are the command codes exchanged with the game server, so each number must stay as
    /// it is. Renaming or moving a member is harmless, but renumbering one changes the request
    /// actually sent. DEFAULT (-1) marks an invalid command.
    /// </summary>
    public enum CMD
    {
        DEFAULT = -1,                   // 錯誤指令

        /// <summary>
        /// Marks where the game command range begins, and it is itself value 0. Real game commands
        /// run from 1 up to 699.
        /// </summary>
        GAME_TYPE_START = 0,            // 遊戲指令, 由此開始
        LOGIN = 1,                      // 登入
        BIND_LOGIN = 2,
        TEST_SET_USER_DATA = 3,         // 測試用 set user data 的指令
        SEND_SESSION_LENGTH = 4,        // 送出 last session 時間長度

        /// <summary>
        /// The lobby, game-entry and invoke commands (5–10) are separate codes per lobby type. Pick
        /// the HRC variant only when entering HRC content.
        /// </summary>
        ENTER_MAIN_LOBBY = 5,           // 進入大廳
        ENTER_HRC_LOBBY = 6,            // 進入HRC大廳
        ENTER_NORMAL_GAME = 7,          // 進入一般遊戲場景
        ENTER_HRC_GAME = 8,             // 進入HRC遊戲
        /// <summary>
        /// The two INVOKE_* commands are named as server-initiated, so they may arrive from the
        /// server as well as be sent to it.
        /// </summary>
        INVOKE_NORMAL_GAME = 9,         // 召喚伺服器指示客戶端啟動一般小遊戲
        INVOKE_HRC_GAME = 10,           // 召喚伺服器指示客戶端啟動HRC小遊戲
        SHARE_COUPON = 11,              // 分享紅利 
        GET_ARK_USER_DATA = 12,         // 取得 Ark user data
        GET_ALL_REWARD = 13,
        PULL_MSG = 14,
        PUSH_MSG = 15,
        GET_COUPON_LIST = 16,
        COLLECT_COUPON = 17,

        GET_SIGN_PROMPT = 18,
        DAILY_SIGN_BONUS = 19,

        SEND_FACEBOOK_INVITE_NAME = 20,
        GET_FACEBOOK_ALREADY_INVITOR_NAME = 21,
        GET_INVITE_REWARD = 22,         // 領取FACEBOOK3次邀請獎勵
        ACCEPT_FRIEND = 23,
        ADD_FRIEND = 24,

        ADD_MULTI_FRIEND = 25,

        /// <summary>
        /// DELETE_FRIEND (26) and DEL_FRIEND (55) are different codes, as are DELETE_MSG (41) and
        /// DELETE_MESSAGE (101). Sending the wrong one reaches a different server handler.
        /// </summary>
        DELETE_FRIEND = 26,
        GET_RANK_DATA = 27,             // 取得排行榜資料
        PULL_MAILBOX = 28,

        GET_USER_DISPLAY_INFO = 29,
        SET_USER_NICKNAME = 30,
        GET_RANDOM_USER = 31,
        SET_USER_DISPLAY_COUNTRY = 32,
        GET_VIP_INFO = 33,
        GET_FRIENDS = 34,
        ENTER_MARIO_GAME = 35,              // 進入瑪莉小遊戲遊戲
        START_MARIO_GAME = 36,              // 啟動瑪莉小遊戲

        GET_USER_SPECIAL_BONUS_INFO = 37,   // 查詢特別獎勵的資訊 (僅查詢後端存的資訊), 預設後端為大廳
        GET_SPECIAL_BONUS = 38,             // 領取特別獎勵
        GET_SOCIAL_NOTICE = 39,             // 拉 Social notice 資訊

        SEND_CLICK_LOG = 40,                // 傳送 Like Log 給 GameServer
        DELETE_MSG = 41,                    // 刪除訊息

        /// <summary>
        /// Asks the server for each command's duration, so the set of commands is shared knowledge
        /// between both sides.
        /// </summary>
        CMD_DURATION = 42,                  // client 向 server 詢問每個 cmd 的 duration

        GET_USER_INFO = 43,                 // 找 server 取 user 資訊
        GET_GAMES_INFO = 44,                // 找 server 取遊戲相關資訊 (ex. 賠率表, 轉輪圖)
        GET_TABLE_GAMES_INFO = 45,          // 取多桌遊戲資訊

        START_GAME = 46,                    // 向 server 要求開始遊戲

        ENTER_BONUS_GAME = 47,              // 向 server 要求進入 bonus 遊戲
        ENTER_FEVER_GAME = 48,              // 向 server 要求進入 fever 遊戲

        ENTER_NEXT_LEVEL = 49,              // 向 server 要求下一關
        ENTER_FEVER_NEXT_LEVEL = 50,        // 向 server 要求進入下一個 fever level

        /// <summary>
        /// SPIN (51) and TOURNAMENT_SPIN (92) are distinct codes. Tournament play uses its own
        /// spin, bonus and fever commands from 92 to 96 rather than the normal ones at 47–51.
        /// </summary>
        SPIN = 51,                          // 請 server 給 symbol 表

        ENTER_SP_GAME = 52,                 // 向 server 要求進入小遊戲
        START_SP_GAME = 53,                 // 向 server 要求開始小遊戲

        CONFIRM_FRIEND = 54,
        DEL_FRIEND = 55,
        UPDATE_USER_INFO = 56,              // 更新玩家個人資訊

        GET_GIFT_INFO = 57,                 // 取得禮物資訊
        COLLECT_GIFT = 58,                  // 領取禮物
        SEND_GIFT = 59,                     // 送出禮物

        GET_GLOBAL_RANK = 60,               // 取得總排行
        GET_SLOT_RANK = 61,                 // 取得 Slot 排行

        QUERY_FRIENDS = 62,         // 查詢朋友
        BEGIN_SESSION = 63,
        END_SESSION = 64,

        SHARE_LUCK = 65,            // 分享幸運

        GET_COUPONS = 66,           // 取得優惠券
        GET_TIP = 67,
        GET_PROMO_INFO = 68,        // 取得促銷資訊

        GET_PROMO_REWARD = 69,      // 領取促銷獎勵

        SMS_TRANS = 70,             // SMS 確認
        CANCEL_SMS_TRANS = 71,      // 取消 SMS 交易

        /// <summary>
        /// ECHO carries no game action and serves only as a round-trip check of the connection.
        /// </summary>
        ECHO = 72,                  // 用於連線穩定性檢測
        EXIT_LUCKY_WHEEL = 73,
        ENTER_LUCKY_WHEEL = 74,
        SPIN_LUCKY_WHEEL = 75,      // 轉輪盤

        TAKE_TICKET_GAME_REWARD = 76,
        GET_TICKET_INFO = 77,       // 取得票券資訊
        BUY_TICKET = 78,    // 購買票券

        ENTER_TRIPLE_SEVEN_SLOT = 79,
        SPIN_TRIPLE_SEVEN_SLOT = 80,
        GET_TOURNAMENT_REWARD = 81,     // 取得比賽獎勵
        GET_LINK_REWARD = 82,           // 取得Link獎勵
        GET_NEWBIE_PACK_INFO = 83,
        SET_USER_COUNTRY = 84,

        //付費遊戲退換
        CLEAN_BONUS = 85,

        //tournament command
        RESET = 86,                         //對appStart重通過ip比較重置session
        /// <summary>
        /// Tournament commands occupy 86–97. A new tournament command placed elsewhere would need a
        /// fresh, unused number.
        /// </summary>
        TOURNAMENT_GET_LIVE_INFO = 87,      // 比賽中請求紀錄
        TOURNAMENT_GET_ROOM_LIST = 88,      // 取得比賽房間列表
        TOURNAMENT_GET_GAME_LIST = 89,      // 取得比賽桌子列表

        TOURNAMENT_ENTER_GAME = 90,
        TOURNAMENT_ENTER_MAINGAME = 91,     // 進入比賽一般場景

        TOURNAMENT_SPIN = 92,               // 向 server 要求 symbol 表
        TOURNAMENT_ENTER_BONUS_GAME = 93,   // 向 server 要求進入 bonus 遊戲
        TOURNAMENT_BONUS_NEXT_LEVEL = 94,   // 比賽bonus game進入下一關

        TOURNAMENT_ENTER_FEVER_GAME = 95,   // 向 server 要求進入 fever 遊戲
        TOURNAMENT_FEVER_NEXT_LEVEL = 96,   // 比賽fever game進入下一關


        TOURNAMENT_GIVE_UP_CREDIT = 97,     // 放棄累積積分

        ENTER_TICKET_DOUBLE_UP = 98,         // 進入Ticket Double game
        NEXTLEVEL_TICKET_DOUBLE_UP = 99,     // 在Ticket Double Up

        //私人信件功能
        PULL_MAIL = 100,        //取得私人信件
        DELETE_MESSAGE = 101,    //刪除信件
        SET_MESSAGE = 102,       //設定是否包收新jjjjjjjjjjjjjjj信號
        ASK_MESSAGE = 103,       //取得設定中的包收信號
        ADD_BLACK_FRIEND = 104,  
        DEL_BLACK_FRIEND = 105,  
        ENTER_DAILY_BONUS = 106, 
        GET_JP_AWARD = 107,     // 取得JackPot獎金 
        GET_JP_STATUS = 108,    // 取得JackPot 資訊
        GET_JP_WINNER = 109,    // 取得JackPot Winner Data
        //版內廣播
        //ANNOUNCE 會送至大廳其他玩家
        //SYSTEM_ANNOUNCE 會送至全部玩家(包含自己)
        NOTIFY_PLAYER_RANK = 110,//合併原先的NOTIFY_PLAYER_MAXWIN以及 NOTIFY_GRAND_OR_MEGA_JACKPOT，用以通知版內跑馬燈
        GET_PERSONAL_INFO=111,  // 取得個人詳細資訊
        GIVE_PRESENT = 112,
        RECEIVE_PRESENT = 113,
        ANNOUNCE = 114,
        SOCIAL_NETWORK_GET_DECO_SETTING=115,
        SOCIAL_NETWORK_GIVE_DECO=116,
        SOCIAL_NETWORK_GET_REC_DECO_HISTORY =117,
        /// <summary>
        /// The ticket games (118–136) each follow a pattern of ENTER, then START or SPIN, then
        /// NEXTLEVEL. The codes are not shared between games.
        /// </summary>
        ENTER_TICKET_GOD=118, //進入神射手票劵遊戲(可能在不同時期有相似遊戲玩法, 先加註流水號XDD)
        START_TICKET_GOD=119, //開啟神射上票券遊戲
        NEXTLEVEL_TICKET_GOD=120, //切換神射手遊戲回合 


        TICKET_SCRATCH_INFO = 121, // 刮刮樂資訊
        TICKET_SCRATCH_USER = 122, // 玩家submit刮刮樂資訊
        TICKET_SCRATCH_SELECT_CARD = 123, // 玩家選牌
        TICKET_SCRATCH_SELECT_GRID = 124, // 玩家刮網格
        TICKET_SCRATCH_COLLECT = 125, // 玩家領取累積點數獎勵


        ENTER_TICKET_JACK_BEAN = 126,
        START_TICKET_JACK_BEAN = 127,
        NEXTLEVEL_TICKET_JACK_BEAN = 128,
        GET_TICKET_LOBBY_INFO = 129, // 取得extra解法
        GET_TICKET_LOBBY_INFO2 = 130, // 取得extra解法

        GET_TICKET_GAME_WINNER = 131,   //取得一定金額跑馬燈資訊
        
        ENTER_TICKET_VAMPIRE = 132, // 進入吸血鬼 票劵遊戲
        START_TICKET_VAMPIRE = 133, // 開啟吸血鬼 票劵遊戲
        NEXTLEVEL_TICKET_VAMPIRE = 134, // 切換吸血鬼遊戲回合 

        ENTER_TICKET_MARIO = 135, // 進入mario票劵遊戲
        SPIN_TICKET_MARIO = 136, // 開啟mario票劵遊戲

        GUIDE_NEXT_STEP = 137 ,// 送出教學關卡進度

        /// <summary>
        /// Codes 138–203 are numbered sequentially with no gaps. Any new entry must take a number
        /// not already in use, because C# accepts duplicate enum values silently.
        /// </summary>
        TOURNAMENT_GET_HISTORY_LIST=138,//AP:取得比賽歷史紀錄列表
        TOURNAMENT_GET_SINGLE_HISTORY=139,//AP:取得比賽單筆歷史紀錄列表
        TOURNAMENT_GET_PERSONAL_HISTORY=140,//AP:取得個人比賽歷史紀錄列表

        //AP:排行榜信件
        GET_CONTEST_RANK_TIP=141,//AP:取得個人比賽歷史紀錄列表
        GET_CONTEST_RANK=142,//AP:取得N筆排行榜資料
        GET_LOADING_PAGE_CONTEST_RANK=143,//AP:取得個人比賽歷史紀錄列表

        GET_CONTEST_PRIZE_LIST=144,
        GET_CONTEST_RESULT=145,

        //download traffic duration
        DOWNLOAD_DURATION=146,//下載流量統計關閉程式之前呼叫

        SEND_ERROR_LOG = 147, // client error logs

        GET_POPUP_INFO=148,//AP:取得popup公告資訊
        GET_ADV_INFO=149,//AP:取得廣告資訊
        GET_NEWS_INFO=150,//AP:取得新聞資訊
        GET_BANNER_INFO=151,//AP:取得Banner資訊

        CLICK_TABLE_GAME = 152, //AP:點進資料表遊戲

		ENTER_TREASURE_GAME = 153, // 進入挖寶遊戲
		START_TREASURE_GAME = 154, // 開啟挖寶遊戲
		SELECT_TREASURE = 155, // 玩家挖寶
		BUY_TREASURE_EXTRA_TIMES = 156, // 玩家花金幣購買額外次數
		END_TREASURE_GAME = 157, // 計算挖寶並結束遊戲

        TEST_GET_KEYS = 158,

        GET_PERIOD_REWARD = 159, // 取得新任務獎勵
        GET_HONOR_LIST = 160,//AP:取得特殊資訊欄
        GET_CONTEST_GAME_LIST = 161, // 取得contest game list
        GET_LAST_CONTEST_WINNER = 162,//AP:取得上一次的比賽結果，跑馬燈用
        GET_TARGET_FRIEND_STATUS = 163,//AP:取得其他玩家是否在對戰中

        GET_CONTEST_SETTING = 164, // 取得可以領取獎勵的倒數訊息

        GET_CONTEST_RANK_RESULT = 165, // 取得各比賽前30名排行榜
        RESOLVE_TABLE_GAME = 166,
        GET_TIGER_SHARK_RANK_REWARD = 167,//AP:取得排行榜獎勵(鯊魚,老虎機)
        GET_TS_JP_WINNER=168,//AP:取得Super5jackpot中獎者
        SYSTEM_ANNOUNCE = 169,

        //家族->玩家
        //PK
        PK_GET_LOBBY_INFO=170,
        PK_GET_ROOM_INFO=171,
        /// <summary>
        /// The comment states this is polled every 30 seconds, so it is sent repeatedly and not
        /// once per screen.
        /// </summary>
        PK_UPDATE_ROOM_INFO=172,//(30秒輪詢)
        PK_UPDATE_USER_BATTLE_LIST=173,//(輪詢)
        PK_GET_BATTLE_RESULT =174,
        PK_ASK_JOIN_ROUND=175,//詢問玩家是否要參加該輪
        PK_JOIN_ROUND=176,//玩家參加該輪
        PK_GET_BATTLE_STATUS=177,
        PK_NEXT_ROUND=178,//玩家進入下輪
        PK_RETRY=179,//玩家進入重試
        PK_RETRYD = 180,//玩家進入重試
        PK_PLAY_AGAIN=181,//剩餘一名，檢查，玩家繼續玩
        PK_GET_PRIZE = 182,

        PK_UPDATE_WINNER_LIST = 183,//PK跑馬燈
        GET_PK_WINNER_LIST = 184,//PK跑馬燈
        GET_USER_PK_BATTLE_LIST = 185,
        GET_PK_INFO = 186,//取得pk資訊
        PK_FINISH_BATTLE = 187,//玩家結算


        //排行榜
        GET_CONTEST_RANK_PAGE=188, //AP:取得頁數排行榜
        GET_CONTEST_RANK_INFO=189, //AP:取得指定排行榜資訊
        GET_CONTEST_RANK_PLAYER_INFO=190, //AP:取得排行榜玩家資訊
        GET_CONTEST_RANK_DETAIL=191, //AP:取得指定玩家進度
        GET_CONTEST_RANK_DESCRIPTION=192, //AP:取得指定玩家名次資訊
        SPIN_DAILY_BONUS=193,       //轉每日獎勵
        COLLECT_DAILY_BONUS=194,    //每日獎勵領獎
        TEST_NEXT_DAILY_BONUS = 195, //開發者用來快速切換下一個轉輪
        
        //FEVER HOTPOT
        ENTER_FH_LOBBY=196,//FH燙火鍋Lobby
        GET_FH_VIP_TOUR_RANK=197,//FH燙火鍋Vip排行榜(每小時輪詢)
        GET_FH_RANK=198, //FH燙火鍋一般排行(向上滑動)


        //比賽設定
        GET_TS_CONTEST_PRIZE_LIST=199,//AP:取得比賽派彩獎勵明細表
        GET_TS_CONTEST_RESULT=200,//AP:取得比賽派彩獎牌(headcount達到設定)
        GET_TS_CONTEST_RANK=201,//AP:最高贏分排行榜
        GET_TS_LAST_CONTEST_WINNER=202,//AP:取得上一次的比賽結果，跑馬燈用
        GET_MAIL_PROMPT=203,//AP: 取得mail是否有新信件 
        // Commands the game calls that were missing here; game commands stay below 700.
        ACCEPT_TERMS_OF_SERVICE = 204,
        ARENA_ENTER_FEVER_GAME = 205,
        ARENA_ENTER_FEVER_NEXT_LEVEL = 206,
        ARENA_NEXT_FEVER_EX = 207,
        ARENA_SPIN = 208,
        ARENA_SPIN_EX = 209,
        ARENA_START_GAME = 210,
        ARENA_START_GAME_EX = 211,
        BIND_LEADER = 212,
        BUY_ACTIVITY_STORE_PRODUCT = 213,
        BUY_GASHAPON = 214,
        BUY_SL_CARD = 215,
        BUY_STORE_ITEM = 216,
        CHANGE_USER_BIRTHDAY = 217,
        CHANGE_USER_NICKNAME = 218,
        COLLECT_ACTIVITY_MISSION_BATTLE_PASS_REWARD = 219,
        COLLECT_ACTIVITY_MISSION_REWARD = 220,
        COLLECT_COIN_EVERYWHERE = 221,
        COLLECT_DAILY_MISSION_REWARD = 222,
        COLLECT_MEMBER_REWARD = 223,
        COLLECT_MYSTERY_ITEM_IN_USED = 224,
        CREATE_CAT_SHOP_PRODUCT = 225,
        ENTER_ARENA_ROOM = 226,
        ENTER_BONUS_NEXT_LEVEL = 227,
        ENTER_MARIO_GAME_V2 = 228,
        FIFA_WORLD_CUP_PLACE_BET = 229,
        FISH_PK_BACK_TO_LOBBY = 230,
        FORCE_LOGOUT_ALL_DEVICE = 231,
        GET_ACHIEVEMENT_DATA = 232,
        GET_ACHIEVEMENT_REWARD = 233,
        GET_ACHIEVEMENT_SUMMARY = 234,
        GET_ACT_BOARD_INFO = 235,
        GET_ANNOUNCEMENT = 236,
        GET_ARENA_LIVE_INFO = 237,
        GET_BAG_ITEMS = 238,
        GET_BIRTHDAY_STATUS = 239,
        GET_CAT_SHOP_INFO = 240,
        GET_DAILY_SICBO_INFO = 241,
        GET_FH_ACTIVITY_HAVE_REWARD_LIST = 242,
        GET_FH_LOADING_PICTURE = 243,
        GET_FH_PLAYER_COUNT = 244,
        GET_FH_TOP3 = 245,
        GET_FISHING_BOAT_INFO = 246,
        GET_FISHING_BOAT_STATUS = 247,
        GET_FISH_JP_INFO = 248,
        GET_FISH_REWARD = 249,
        GET_FREE_RED_ENVELOPE = 250,
        GET_FUSE_GAME_LIST = 251,
        GET_GASHAPON_INFO = 252,
        GET_GASHAPON_MACHINES = 253,
        GET_GROUP_COMPETITION_RANK = 254,
        GET_GROUP_COMPETITION_RESULT = 255,
        GET_JP_INFO = 256,
        GET_LEADER_REWARD_LIST = 257,
        GET_LEADER_USER_INFO = 258,
        GET_LG_FINAL_RANK = 259,
        GET_LG_RESULT_LIST = 260,
        GET_MYSTERY_ITEM = 261,
        GET_MYSTERY_ITEM_IN_USED = 262,
        GET_MY_CAT_SHOP_INFO = 263,
        GET_PK_FREEPASS_REWARD = 264,
        GET_QUESTIONNAIRE = 265,
        GET_RECOMMEND_INFO = 266,
        GET_RED_ENVELOPE = 267,
        GET_REWARD_AD_INFO = 268,
        GET_REWARD_AD_REWARD = 269,
        GET_TERMS_OF_SERVICE = 270,
        GET_TREASURE_BOWL_INFO = 271,
        GET_USER_LG_LIST = 272,
        GG_PROCESS = 273,
        GG_START_GAME = 274,
        GROUP_COMPETITION_FAKE_SPIN = 275,
        GROUP_COMPETITION_GET_CONTRIBUTION_RANK = 276,
        GROUP_COMPETITION_INGAME_ICON = 277,
        GUESS_CAT_SHOP_PRODUCT = 278,
        MONOPOLY_GET_JACKPOT_INFO = 279,
        MONOPOLY_ROLL_DICE = 280,
        NEXT_FEVER_EX = 281,
        OCEAN_KING = 282,
        PASS_CARD = 283,
        PK_ENTER_FEVER_GAME = 284,
        PK_ENTER_FEVER_NEXT_LEVEL = 285,
        PK_NEXT_FEVER_EX = 286,
        PK_SPIN = 287,
        PK_SPIN_EX = 288,
        PK_START_GAME = 289,
        PK_START_GAME_EX = 290,
        PLAYING_TOGETHER_SWITCH = 291,
        PLAY_DAILY_SICBO = 292,
        PULL_GIFT_BOX = 293,
        REFRESH_ACTIVITY_STORE_PAGE = 294,
        REFRESH_STORE_ITEM = 295,
        REMOVE_CAT_SHOP_PRODUCT = 296,
        SEARCH_CAT_SHOP_PRODUCT = 297,
        SPIN_EX = 298,
        START_GAME_EX = 299,
        START_MARIO_GAME_V2 = 300,
        SUBMIT_QUESTIONNAIRE = 301,
        TAKE_TREASURE_MAP_REWARD = 302,
        TEST_REVOKE_PASS_CARD = 303,
        TUTORIAL = 304,
        UPDATE_ACHIEVEMENT_SCORE = 305,
        UPDATE_ACHIEVEMENT_SCORE_ON_GENERAL = 306,
        USE_ITEM = 307,
        // Commands the feature hubs send (arena, league, scratch cards, bag skins, event window,
        // tournament and game centres).
        ARENA_GIVE_UP = 308,
        COLLECT_ARENA_PRIZE = 309,
        ENTER_ARENA_LOBBY = 310,
        ENTER_GAME_CENTER = 311,
        ENTER_SL_LOBBY = 312,
        ENTER_TOURNAMENT_CENTER = 313,
        GET_ARENA_ALL_CHAMPION_LIST = 314,
        GET_ARENA_NEW_RESULT = 315,
        GET_ARENA_USER_HISTORY = 316,
        GET_BAG_SKIN_ITEMS = 317,
        GET_EVENT_PANEL_INFO = 318,
        GET_FREE_SL_CARD_NOTICE = 319,
        GET_LG_RANK = 320,
        GET_LG_SETTING = 321,
        GET_LG_TIP = 322,
        GET_SL_CARD_HISTORY = 323,
        GET_SL_CARD_NEWS_TICKER = 324,
        GET_SL_CARD_WINNER_LIST = 325,
        GET_SPECIAL_EVENT_INFO = 326,
        GET_SPECIFY_SL_CARD_INFO = 327,
        USE_SKIN_ITEM = 328,
        GET_PIGGY_BANK_INFO = 329,
        /// <summary>
        /// Store and payment commands form a separate block starting at 700. Codes below 700 are
        /// game commands, which leaves room for game commands to grow without colliding with the
        /// store block.
        /// </summary>
        STORE_TYPE_START=700,

        GET_PRODUCT_LIST = 701,             // 取得商品列表

        /// <summary>
        /// The order number from MAKE_ORDER precedes COMMIT_PURCHASE and COMMIT_RECEIPT in the
        /// purchase flow.
        /// </summary>
        MAKE_ORDER = 702,                   // 取得mobile 產生訂單編號
        COMMIT_PURCHASE = 703,              // 購買方送出購買商品

        GET_FLASH_SALE = 704,               // 取得限時商品資訊
        ASK_FLASH_SALE_LEFT_NUM = 705,      // 取得限時商品剩餘個數
        FLASH_SALE_POP_UP = 706,            // 限時商品轉盤觸發Pop Up
        WEB_RECEIVE = 707,                  // 為了取得商品所需資訊’，由Web發出，有點像下一個溝通載體。
        COMMIT_RECEIPT = 708,               // 溝通收據付款資訊
        BUY_FAIL = 709,                     // 金流回應之異常狀況
        GET_PERIOD_SALE = 710,              // 取得期間限定商品資料
        ASK_STORE_PAGE = 711,

        GET_TICKET_PRODUCT_LIST=712,         // 取得票券商品列表
        GET_IN_GAME_JP_STATUS=713,          // 取得遊戲內獎池
        GET_NEW_JP_STATUS=714,              // 取得遊戲內獎池
        GET_NEW_JP_WINNER=715,              // 取得Super Jackpot獲獎者
        GET_IN_GAME_JP_IN_LOBBY=716,        // 取得遊戲內獎池於大廳
        GET_CHEER_ON_SALE = 717,
        GET_FISH_HUNTER_LAYERED_SALE = 718,
        GET_FISH_HUNTER_PACKAGE_SALE = 719,
        GET_SALE_GAME_INFO = 720,
        GET_SUPER_DEAL = 721,
        MYSTERY_STORE_POP_UP = 722,
        PASS_CARD_POP_UP = 723,
        SALE_GAME_POP_UP = 724,
        SUPER_DEAL_POP_UP = 725,
    }
