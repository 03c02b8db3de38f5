using UnityEngine;
/// <summary>
/// 存取本地資料型別
/// </summary>
public enum SaveType
{
    /// <summary>
    /// 預設
    /// </summary>
    DEFAULT = 0,
    /// <summary>
    /// 登入類型
    /// </summary>
    LOGIN_TYPE = 1,
    /// <summary>
    /// 是否開聲音
    /// </summary>
    SOUND_OPEN = 2,
    /// <summary>
    /// 第一次開啟遊戲時間
    /// </summary>
    FIRST_OPEN_TIME = 3,
    /// <summary>
    /// 檢查回傳值是否為憑證儲存符號
    /// </summary>
    SESSION_DATA = 4,
    /// <summary>
    /// 社群通知設定
    /// </summary>
    NOTIFY_SET = 5,
    /// <summary>
    /// 社群狀況是否開起
    /// </summary>
    INGAME_COMMUNITY_SET = 6,
    /// <summary>
    /// 語系設定
    /// </summary>
    LANGUAGE = 7,
    /// <summary>
    /// 綁訂推播
    /// </summary>
    BIND_NOTIFY = 8,
    /// <summary>
    /// ARKID
    /// </summary>
    ARK_ID = 9,
    /// <summary>
    /// ARKToken
    /// </summary>
    ARK_FROM_TOKEN = 10,
    /// <summary>
    /// 伺服器環境
    /// </summary>
    ENV_MODE = 11,
    /// <summary>
    /// IGS帳號
    /// </summary>
    DALVEREX_AC = 12,
    /// <summary>
    /// IGS密碼
    /// </summary>
    DALVEREX_PW = 13,
    /// <summary>
    /// 是否有寫過給五顆星評論
    /// </summary>
    HAS_GAME_REVIEW = 14,
    /// <summary>
    /// 開始跳出Taco下注金額以下次數
    /// </summary>
    TIMER_BET_BELOW = 15,
    /// <summary>
    /// 開始跳出倍數來跳Taco，倍數乘幾
    /// </summary>
    TIMER_BET_MULTIPLE = 16,
    /// <summary>
    /// 跳出Taco要在Bet下次數以下
    /// </summary>
    TACO_APPEAR_TIMES_BET_BELOW = 17,
    /// <summary>
    /// 跳出Taco要在Bet某倍數以下
    /// </summary>
    TACO_APPEAR_TIMES_BET_MULTIPLE = 18,
    /// <summary>
    /// 連線圖標: 正常連線的網址
    /// </summary>
    CNCT_NORMAL_SITE = 19,
    /// <summary>
    /// 連線圖標: 大陸連線的網址
    /// </summary>
    CNCT_CN_SITE = 20,
    /// <summary>
    /// 連線圖標: 連線次數
    /// </summary>
    CNCT_TRY_TIMES = 21,
    /// <summary>
    /// 連線圖標: 量測連線的閥值
    /// </summary>
    CNCT_COMPARE_RATE_THRESHOLD = 22,
    /// <summary>
    /// 連線圖標: 連線狀態須改變的稍差閥值
    /// </summary>
    CNCT_MORE_WAIT_THRESHOLD = 23,
    /// <summary>
    /// 連線圖標: 連線狀態須改變的差閥值
    /// </summary>
    CNCT_TOTAL_WAIT_THRESHOLD = 24,
    /// <summary>
    /// 機台Achievement數據檔
    /// </summary>
    SLOT_ACHIEVEMENT_DATA_FILE = 25,
    /// <summary>
    /// 機台Achievement數據檔備份
    /// </summary>
    SLOT_ACHIEVEMENT_DATA_BACKUP = 26,
    /// <summary>
    /// 連到國家
    /// </summary>
    IP_COUNTRY = 27,
    /// <summary>
    /// 連線是否使用Proxy
    /// </summary>
    CNCT_PROXY = 28,
    /// <summary>
    /// MICAIDFV
    /// </summary>
    MACIDFV = 29,
    /// <summary>
    /// FlashSaleLocalPic
    /// </summary>
    LOCAL_FLASH_SALE_PIC = 30,
    /// <summary>
    /// UpdateJackpotHUD使用的ID (安卓) 
    /// </summary>
    JACKPOT_HUD_ID = 31,
    /// <summary>
    /// UpdateJackpotHUD要清除紀錄才使用的ID (安卓) 
    /// </summary>
    JACKPOT_HUD_ID_CLEAR_RECORD = 32,
    /// <summary>
    /// Every value from here down to 90 is a distinct number. Renumbering one would read data saved
    /// under the old number as a different setting.
    /// </summary>
    LAST_TIME_REMIND_BIND = 33,
    OC_DIALOG_EVENT = 34,
    OC_GAME_INFO_AUTO_DISPLAY = 35,
    TEST_PAY_PRODUCT_ID = 36,
    TEST_PAY_PRODUCT_PRICE = 37,
    OLD_FB_LANGUAGE = 38,
    FISH_ITEM_FLASH_SALE_SHOW = 39,
    FISH_ITEM_FLASH_SALE_CHANGE_TIME = 40,
    FISH_ITEM_FLASH_SALE_HAVE_SEE_FIRST = 41,
    PK_HOW_TO_PLAY_TUTORIAL_SHOW = 42,
    LOBBY_PK_FREE_PASS_TUTORIAL_IS_SHOW = 43,
    PK_FREE_PASS_LOBBY_TUTORIAL_SHOW = 44,
    PK_BATTLE_TUTORIAL_SHOW = 45,
    PK_FREE_PASS_SHOW_TIP = 46,
    PK_TOUR_WINNER_LIST_SHOW = 47,
    PK_TOUR_FINISH_LIST_SHOW = 48,
    PK_FREE_PASS_SHOW_DATE = 49,
    PK_FREE_PASS_NEXT_GET_SHOW = 50,
    PK_FREE_PASS_RUN_OUT_SHOW = 51,
    UP_MASTER_THRESHOLD = 52,
    LG_FINAL_POINT_TOP1_DATE = 53,
    ARENA_INGAME_TUTORIAL = 54,
    AR_HOW_TO_PLAY_TUTORIAL_SHOW = 55,
    ARENA_LOBBY_TUTORIAL_SHOW = 56,
    DAILY_FREE_PASS = 57,
    FAST_SPIN = 58,
    CNCT_NORMAL_IP_SITE = 59,
    CNCT_CN_IP_SITE = 60,
    FH_PK_HOW_TO_PLAY_TUTORIAL_SHOW = 61,
    FH_PK_FREE_PASS_LOBBY_TUTORIAL_SHOW = 62,
    FH_PK_BATTLE_TUTORIAL_SHOW = 63,
    FH_PK_FREE_PASS_SHOW_TIP = 64,
    FH_PK_FREE_PASS_NEXT_GET_SHOW = 65,
    TOURNAMENT_LOBBY_FREE_PASS_TUTORIAL_IS_SHOW = 66,
    FH_ENTER_FROM_LOBBY = 67,
    HAVE_ENTER_SLOT = 68,
    FH_ENTER_WINDOWN_TOTAL_SHOW_NUM = 69,
    RECORD_FB_POST_DEFAULT = 70,
    BEGINNERS_GUIDE_SPECIAL_BONUS = 71,
    BEGINNERS_GUIDE_LOBBY_INTRO = 72,
    BEGINNERS_GUIDE_MACHINE = 73,
    BEGINNERS_GUIDE_OCEAN_KING = 74,
    FH_IS_PRELOAD_ASSETBUNDLE = 75,
    FH_ROOKIE_IS_PRELOAD_ASSETBUNDLE = 76,
    FH_TACO_IS_PRELOAD_ASSETBUNDLE = 77,
    FH_TUTORIAL_IS_PRELOAD_ASSETBUNDLE = 78,
    BEGINNERS_GUIDE_LOBBY_INTRO_GEMCENTER = 79,
    BEGINNERS_GUIDE_LOBBY_INTRO_TOURNAMENT = 80,
    BEGINNERS_GUIDE_LOBBY_INTRO_OCEANKING2 = 81,
    BEGINNERS_GUIDE_MACHINE_GAME_ICON = 82,
    BEGINNERS_GUIDE_MACHINE_PLAY_BTN = 83,
    BEGINNERS_GUIDE_IN_GAME_COMMUNITY = 84,
    FIRST_USE_IN_GAME_COMMUNITY = 85,
    GROUP_COMPETITION_EVENT_ANNOUNCEMENT_SHOW = 86,
    FH_BOADR_SHOW_DATE = 87,
    /// <summary>
    /// The keys up to 32 carry their own notes above; from 33 onward the names are the only label.
    /// </summary>
    F_USER_ID = 88,
    F_TOKEN = 89,
    MEOW_BOSS_UPDATE_TIME = 90,
}
