/*
 * Builds the client's analytics records and ships them to the server in batches. Every public log
 * call ends in AddEvent, which stamps the record with its type, name, two tags, the install id and
 * the Unix time in seconds. AddEvent then queues the record and flushes on a full batch or on
 * request. Flush holds everything back until SetActive runs after login. Timed steps pair
 * SetEventBegin with SetEventEnd under an id-plus-key string. Fish command round trips are summed
 * until PolingSendFishCmdDuration reports their mean and resets the counters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>The timed steps of the event time log (from the first to the second named step).</summary>
public enum EVENT_TIME_LOG_ID
{
    OpenPage_UnityInited,
    OpenPage_EnterLobby,
    UnityInited_LoginComplete,
    LoginComplete_BundleLoaded,
    BundleLoaded_EnterLobby,
    EnterLobby_AnyAction,
    EnterLobby_ClickSpecialBonus,
    SelectBet_GameDownloaded,
    SelectBet_GameInited,
    GameDownloaded_GameInited,
    GameInited_Spin,
}

/// <summary>
/// The game's event log. Player events, game events, client errors and timed steps are queued and
/// sent in batches of SEND_BATCH_COUNT over the Ark "log" system (command "send_events", data
/// {"events":[...]}) once the player is logged in (SetActive); an event marked "send now" flushes
/// the queue. Command round-trip times are averaged for the log. Partner (marketing SDK) events
/// have no SDK here and are only written to the log output.
/// </summary>
public class LogCtrl
{
    /// <summary>
    /// Each numeric value is sent as extra.event_id next to the member name, so renumbering a
    /// member changes what the server receives for that event.
    /// </summary>
    public enum EVENT_ID
    {
        NONE = 0,
        ACTIVITY_MISSION_ROULETTE_BUY = 1,
        BEGINNER_GUIDE_2CHOOSE1_CLICK_FISH = 2,
        BEGINNER_GUIDE_2CHOOSE1_CLICK_HELP = 3,
        BEGINNER_GUIDE_2CHOOSE1_CLICK_SKIP = 4,
        BEGINNER_GUIDE_2CHOOSE1_CLICK_SLOT = 5,
        CLICK_A_PLAYER_ON_SEARCH_PLAYER_SCREEN = 6,
        CLICK_BUY_GEM = 7,
        CLICK_BUY_POP_UP_TREASURE_BOWL_SCREEN = 8,
        CLICK_DOWNBAR_ACT_BOARD = 9,
        CLICK_FISHHUNTER = 10,
        CLICK_FISHHUNTER_KING_TACO_BET = 11,
        CLICK_FISHHUNTER_NORMAL_BET = 12,
        CLICK_FISHHUNTER_ROOKIE_BET = 13,
        CLICK_FISHHUNTER_VIP_BET = 14,
        CLICK_FISH_HUNTER_ICON_V2 = 15,
        CLICK_FISH_TUTORIAL_WINDOW = 16,
        CLICK_FLASH_SALE_BUTTON = 17,
        CLICK_GIFTBOX_BTN_IN_PROFILE = 18,
        CLICK_GIFTBOX_OPTION_ITEM = 19,
        CLICK_LOBBY_SUPER_DEAL_PACKAGE = 20,
        CLOSE_INVITE_REWARDS_SCREEN = 21,
        CLOSE_POP_UP_PROMO_PACKAGE_SCREEN = 22,
        CLOSE_POP_UP_TACO_PACKAGE_SCREEN = 23,
        CLOSE_POP_UP_TREASURE_BOWL_SCREEN = 24,
        CLOSE_RESALE = 25,
        CLOSE_REWARDING_WINDOW = 26,
        CLOSE_SEARCH_PLAYER_SCREEN = 27,
        CLOSE_TACO_FIRST_PURCHASE = 28,
        CLOSE_WEB_VIEW = 29,
        COLLECT_INVITED_100_FRIEND_REWARD = 30,
        COLLECT_INVITED_20_FRIENDS_REWARD = 31,
        COLLECT_INVITED_50_FRIENDS_REWARD = 32,
        COLLECT_SPECIAL_BONUS = 33,
        COLLECT_SUPER_BONUS = 34,
        COMPLETED_LOGIN = 35,
        CONFIRM_AND_DELETE_FRIEND = 36,
        CONFIRM_AND_REMOVE_GAME = 37,
        CONFIRM_DEFINITELY_THE_LANGUAGE = 38,
        CONFIRM_NATIONAL_FLAG = 39,
        CONFIRM_NICKNAME = 40,
        CONFIRM_THE_LANGUAGE = 41,
        CREATE_GAME_FAIL = 42,
        DELETE_MACHINE = 43,
        DISPLAY_THE_DELETE_FRIEND_BUTTON = 44,
        ENTER_HR_LOBBY = 45,
        ENTER_INVITE_REWARDS_SCREEN = 46,
        ENTER_LOBBY = 47,
        ENTER_SEARCH_PLAYER_SCREEN = 48,
        ENTER_SETTINGS_PAGE = 49,
        ENTER_SLOT_MACHINE = 50,
        ENTER_THE_FRIEND_SCREEN = 51,
        ENTER_THE_RANKING_SCREEN = 52,
        ENTER_THE_REMOVE_GAME_SCREEN = 53,
        EVENTPAGE_DAILY_MISSION = 54,
        EVENTPAGE_DRAGON_BOAT = 55,
        EVENTPAGE_FIFA_WORLD_CUP = 56,
        EVENTPAGE_GROUP_COMPETITION = 57,
        EVENTPAGE_MYSTERY_STORE = 58,
        EVENTPAGE_NOVICE_LEVEL_MISSION = 59,
        EVENTPAGE_NOVICE_LOGIN_MISSION = 60,
        EVENTPAGE_NOVICE_LOGIN_MISSION_2 = 61,
        EVENTPAGE_PIGGY_BANK = 62,
        EVENTPAGE_SHOW_ACTIVITY_STORE_PAGE = 63,
        EVENTPAGE_SHOW_MONOPOLY_PAGE = 64,
        EVENTSYSTEM_CLICK_MENU = 65,
        EVENTSYSTEM_SHOW_ACTIVITY_MISSION_PAGE = 66,
        EVENTSYSTEM_SHOW_DAILY_MISSION_PAGE = 67,
        EVENT_ACTIVITY_MISSION_CLICK_GO_BTN = 68,
        EVENT_SYSTEM_OPEN_MAIN_PAGE = 69,
        FAST_SPIN_BTN_CLICK = 70,
        FH_AUTO_OPEN_FISH_BOAT = 71,
        FH_OPEN_FISH_BOAT = 72,
        FISHHUNTERLOBBY_WEBVIEW_EVENT = 73,
        FISHHUNTER_ACHIEVEMENT_SALE_BUY = 74,
        FISHHUNTER_ACHIEVEMENT_SALE_CLOSE = 75,
        FISHHUNTER_BUY_COIN_WINDOW_BUY = 76,
        FISHHUNTER_BUY_COIN_WINDOW_CLOSE = 77,
        FISHHUNTER_BUY_COIN_WINDOW_OPEN = 78,
        FISHHUNTER_FIRSTPURCHASE_BUY = 79,
        FISHHUNTER_FIRSTPURCHASE_CLOSE = 80,
        FISHHUNTER_FIRSTPURCHASE_OPEN = 81,
        FISHHUNTER_FIRSTPURCHASE_POPUP = 82,
        FISHHUNTER_FLASH_SALE_PAGE_BUY = 83,
        FISHHUNTER_FLASH_SALE_PAGE_CLOSE = 84,
        FISHHUNTER_FLASH_SALE_PAGE_OPEN = 85,
        FISHHUNTER_INGAME_ITEM_FLASH_SALE_BUY = 86,
        FISHHUNTER_INGAME_ITEM_FLASH_SALE_COLSE = 87,
        FISHHUNTER_KING_TACO_BACK = 88,
        FISHHUNTER_MISSION_ROULETTE_BUY = 89,
        FISHHUNTER_MISSION_ROULETTE_POPUP = 90,
        FISHHUNTER_NORMAL_BACK = 91,
        FISHHUNTER_ROOKIE_BACK = 92,
        FISHHUNTER_TACO_BUY = 93,
        FISHHUNTER_TACO_CLOSE = 94,
        FISHHUNTER_TACO_POPUP = 95,
        FISHHUNTER_TUTORIAL_FINISH_1 = 96,
        FISHHUNTER_TUTORIAL_FINISH_2 = 97,
        FISHHUNTER_TUTORIAL_UNDONE_1 = 98,
        FISHHUNTER_TUTORIAL_UNDONE_2 = 99,
        FISHHUNTER_VIP_BACK = 100,
        FISH_DEEP_LINK_TAG = 101,
        FRIST_ENTER_APP = 102,
        GOOGLE_REWARD_VIDEO_ICON_CLICK_FH_TACO = 103,
        GOOGLE_REWARD_VIDEO_ICON_CLICK_FP = 104,
        GOOGLE_REWARD_VIDEO_ICON_CLICK_LOBBY = 105,
        GOOGLE_REWARD_VIDEO_ICON_CLICK_TACO = 106,
        GOOGLE_REWARD_VIDEO_REWARDED_FH_TACO = 107,
        GOOGLE_REWARD_VIDEO_REWARDED_FP = 108,
        GOOGLE_REWARD_VIDEO_REWARDED_LOBBY = 109,
        GOOGLE_REWARD_VIDEO_REWARDED_TACO = 110,
        GOOGLE_REWARD_VIDEO_STATUS_FH_TACO = 111,
        GOOGLE_REWARD_VIDEO_STATUS_FP = 112,
        GOOGLE_REWARD_VIDEO_STATUS_LOBBY = 113,
        GOOGLE_REWARD_VIDEO_STATUS_TACO = 114,
        GO_BACK_TO_GENERAL_LOBBY = 115,
        GO_BACK_TO_HIGH_SCORE_ROOM_LOBBY = 116,
        GUIDE_LI_START_WINDOW_NEXT = 117,
        GUIDE_LI_START_WINDOW_SHOW = 118,
        GUIDE_LI_START_WINDOW_SKIP = 119,
        GUIDE_OK_WINDOW_ACTION = 120,
        GUIDE_OK_WINDOW_SHOW = 121,
        GUIDE_OK_WINDOW_SKIP = 122,
        INGAME_COMMUNITY_CLICK_EMOJI = 123,
        INGAME_COMMUNITY_CLICK_TABLE_USER = 124,
        INGAME_COMMUNITY_CLICK_UI_PROFILE = 125,
        INGAME_COMMUNITY_CLICK_UI_SEND_COIN = 126,
        INGAME_COMMUNITY_CLICK_UI_SEND_GIFT = 127,
        LG_CLICK_HOW_UPGRADE = 128,
        LG_CLICK_IN_GAME_LEADERBOARD_WINDOW = 129,
        LG_CLICK_UPGRADE_TO_PURCHASE_PAGE = 130,
        LG_SWITCH_OFF_IN_GAME_RANK = 131,
        LG_SWITCH_ON_IN_GAME_RANK = 132,
        LOG_IN_WITH_E_MAIL = 133,
        LOG_IN_WITH_FACEBOOK = 134,
        LOG_IN_WITH_QQ = 135,
        LOG_IN_WITH_TWITTER = 136,
        LOG_IN_WITH_WECHAT = 137,
        LOG_OUT_OF_E_MAIL = 138,
        LOG_OUT_OF_FACEBOOK = 139,
        LOG_OUT_OF_QQ = 140,
        LOG_OUT_OF_TWITTER = 141,
        LOG_OUT_OF_WECHAT = 142,
        MEOW_BOSS_POPUP_WINDOW = 143,
        MEOW_BOSS_SHOW_CREATE_ITEM_WINDOW = 144,
        MEOW_BOSS_SHOW_GUESS_WINDOW = 145,
        MEOW_BOSS_SHOW_MY_SHOP = 146,
        OC_CLICK_BUY_CLOSE = 147,
        OC_CLICK_RESALE_CLOSE = 148,
        OC_CLICK_SALE_CLOSE = 149,
        OC_CLICK_TACO_CLOSE = 150,
        OC_CLICK_TACO_FIRST_PURCHASE_CLOSE = 151,
        OC_OPEN_RESALE = 152,
        OPEN_ACHIEVEMENT = 153,
        OPEN_BAG_ITEM_WINDOW = 154,
        OPEN_FISHHUNTER_KING_TACO_BETINFO = 155,
        OPEN_FISHHUNTER_NORMAL_BETINFO = 156,
        OPEN_FISHHUNTER_ROOKIE_BETINFO = 157,
        OPEN_FISHHUNTER_VIP_BETINFO = 158,
        OPEN_GEM_STORE = 159,
        OPEN_WEB_BILLING_SYSTEM_WINDOW = 160,
        OPEN_WEB_VIEW = 161,
        PASS_CARD_CLICK_PROFILE_BUY = 162,
        PASS_CARD_CLICK_PROFILE_NOTBUY = 163,
        PASS_CARD_CLICK_TABBTN_BUY = 164,
        PASS_CARD_CLICK_TABBTN_NOTBUY = 165,
        PIGGY_ROULETTE_BUY = 166,
        PK_TUTORIAL_FINISHED = 167,
        SCRATCH_CARD_CLICK_CARD = 168,
        SCRATCH_CARD_HISTORY = 169,
        SCRATCH_CARD_WINNER_LIST = 170,
        SEND_CLICK_TABLEGAME = 171,
        SHARE_BONUS_PLAYER_LEVEL_UP = 172,
        SHARE_THE_BONUS = 173,
        SHOW_CHEER_ON_PAGE = 174,
        TAP_BUY_COINS_ON_TOPBAR = 175,
        TAP_FISHHUNTER_KING_TACO = 176,
        TAP_FISHHUNTER_NORMAL = 177,
        TAP_FISHHUNTER_ROOKIE = 178,
        TAP_FISHHUNTER_VIP = 179,
        TAP_ON_BUY_COINS_ON_PAYMENT_SCREEN = 180,
        TAP_ON_BUY_COINS_ON_VIP_SCREEN = 181,
        TAP_ON_CLEAN_ALL_BUTTON = 182,
        TAP_ON_CUSTOMER_SERVICE_CENTER = 183,
        TAP_ON_E_COUPON = 184,
        TAP_ON_FAN_PAGE_BUTTON = 185,
        TAP_ON_INVITE_BUTTON = 186,
        TAP_ON_RANKING_GENERAL_RANKING_BUTTON = 187,
        TAP_ON_RANKING_SINGLE_WIN_BUTTON = 188,
        TAP_ON_RANKING_TODAY_BUTTON = 189,
        TAP_ON_RANKING_TOTAL_WIN_BUTTON = 190,
        TAP_ON_RANKING_YESTERDAY_BUTTON = 191,
        TAP_ON_RATE_OUR_APP = 192,
        TAP_ON_SELECT_ALL_BUTTON = 193,
        TAP_PK_FISHHUNTER = 194,
        TAP_PK_TOURNAMENT_FISHHUNTER = 195,
        TAP_TO_CHANGE_NATIONAL_FLAG = 196,
        TAP_TO_CHANGE_NICKNAME = 197,
        TAP_TO_CHANGE_THE_LANGUAGE = 198,
        TRIGGER_BUY_COIN_OPEN_BUY_COIN_WINDOW = 199,
        TRIGGER_BUY_COIN_OPEN_FLASH_SALE = 200,
        TRIGGER_GEMSTORE_ON_GEMGAME = 201,
        TURN_OFF_INGAME_COMMUNITY = 202,
        TURN_OFF_PUSH_NOTIFICATION = 203,
        TURN_OFF_SOUND_AND_MUSIC = 204,
        TURN_ON_INGAME_COMMUNITY = 205,
        TURN_ON_PUSH_NOTIFICATION = 206,
        TURN_ON_SOUND_AND_MUSIC = 207,
        VIEW_ANOTHER_PLAYERS_INFO = 208,
        VIEW_PAYMENT_SCREEN = 209,
        VIEW_PLAYER_INFO = 210,
        VIEW_POP_UP_TACO_PACKAGE_SCREEN = 211,
        VIEW_POP_UP_TREASURE_BOWL_SCREEN = 212,
        VIEW_RESALE = 213,
        VIEW_TACO_FIRST_PURCHASE = 214,
        VIEW_THE_PROMO_PACKAGE_SCREEN = 215,
        VIEW_VIP_SCREEN = 216
    }

    /// <summary>
    /// Sent by member name as the record's name, with the machine name as tag1, so renaming a
    /// member changes the logged text.
    /// </summary>
    public enum GAME_EVENT
    {
        DOWNLOAD,
        TAP,
        OPEN_BET_PANEL,
        ENTER,
    }

    public enum PARTNER_EVENT_ID
    {
        CompletedRegistration,
        AchievedLevel,
        CoinEveryCollect,
        /// <summary>
        /// CoinEveryCollec shares CoinEveryCollect's value, so both are the same id, and ToString
        /// on that value may print either name.
        /// </summary>
        CoinEveryCollec = CoinEveryCollect,
        DailyMissionAward,
    }

    private static LogCtrl s_Instance = null;
    public static LogCtrl Instance
    {
        get
        {
            if (s_Instance == null)
            {
                // Created on first access and then kept, so the queue, timings and counters live
                // for the whole app run.
                s_Instance = new LogCtrl();
            }
            return s_Instance;
        }
    }

    /// <summary>
    /// Queue length at which AddEvent flushes on its own.
    /// </summary>
    private const int SEND_BATCH_COUNT = 20;

    /// <summary>
    /// Flush copies this list into the send data and then swaps in a new, empty list.
    /// </summary>
    private List<JSON> m_EventQueue = new List<JSON>();

    private bool m_bIsInited = false;
    /// <summary>
    /// Stays false until SetActive runs; while false, Flush returns at once, so the queue keeps
    /// growing past SEND_BATCH_COUNT.
    /// </summary>
    private bool m_bIsActive = false;
    /// <summary>
    /// The server time given at login; it is logged as tag1 of session_end.
    /// </summary>
    private long m_lLoginTimeStamp = 0;
    /// <summary>
    /// The login request stored by AddSessionActiveData; it is attached as the extra of
    /// session_active.
    /// </summary>
    private JSON m_SessionData = new JSON();
    /// <summary>
    /// Start times keyed by TimeKey. SetEventEnd removes an entry once it is used, so each begin is
    /// measured at most once.
    /// </summary>
    private Dictionary<string, DateTime> m_EventBeginDic = new Dictionary<string, DateTime>();
    /// <summary>
    /// Finished durations in seconds, kept until Init clears them so that
    /// AddEventTimeLogInfoOfMachine can collect one machine's steps.
    /// </summary>
    private Dictionary<string, double> m_EventTimeDic = new Dictionary<string, double>();

    private float m_fCmdDurationTotal = 0;
    private int m_iCmdDurationCount = 0;

    // Fish server round trips: averaged and reported every gap.
    public int FishDelayTimes = 0;
    /// <summary>
    /// Sent as the name of the fish_cmd_duration record; it is empty until a caller sets it.
    /// </summary>
    public string FishServerSite = string.Empty;
    private float m_fFishDurationTotal = 0;
    private int m_iFishDurationCount = 0;
    /// <summary>
    /// A 60-second default, replaced by SetFishDurationGapTime when args carries a different
    /// positive value.
    /// </summary>
    private float m_fFishDurationGapTime = 60f;

    /// <summary>The id this install is known by in the logs.</summary>
    public static string GetUDID()
    {
        // A saved id takes priority; the device's unique identifier is used only when nothing is
        // saved.
        string sID = Local.GetString(SaveType.MACIDFV);
        return string.IsNullOrEmpty(sID) ? SystemInfo.deviceUniqueIdentifier : sID;
    }

    public void Init()
    {
        m_bIsInited = true;
        // Clearing the begin times means a step begun before Init can no longer be ended and
        // logged.
        m_EventBeginDic.Clear();
        m_EventTimeDic.Clear();
    }

    /// <summary>After each login: from now on the queued events are sent with the player's account.</summary>
    public void SetActive(long lServerTimeStamp, bool bIsAlreadyLogin)
    {
        m_lLoginTimeStamp = lServerTimeStamp;
        m_bIsActive = true;
        // Queued before Flush, so session_active goes out in the same command as everything queued
        // before login.
        AddEvent("session_active", "already_login", bIsAlreadyLogin.ToString(), string.Empty, m_SessionData);
        Flush();
    }

    private void Flush()
    {
        if (!m_bIsActive || m_EventQueue.Count == 0)
        {
            return;
        }
        JSON data = new JSON();
        // The whole queue goes out in one command, however far it grew before login.
        data["events"] = m_EventQueue.ToArray();
        m_EventQueue = new List<JSON>();
        // No reply handler is given, and the queue was already replaced above, so these events
        // leave the queue whatever the outcome.
        NetCnct.Instance.ArkClient.SendCmd("log", "send_events", data, null);
    }

    private void AddEvent(string sType, string sName, string sTag1, string sTag2, JSON extra = null, bool bSendNow = false)
    {
        JSON evt = new JSON();
        evt["type"] = sType;
        evt["name"] = sName;
        // Null tags become empty strings, so every record carries all four text fields.
        evt["tag1"] = sTag1 ?? string.Empty;
        evt["tag2"] = sTag2 ?? string.Empty;
        evt["udid"] = GetUDID();
        // Whole seconds since the Unix epoch in UTC, with the fraction cut off; for example, 90.9
        // seconds after the epoch gives 90.
        evt["time"] = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        if (extra != null)
        {
            evt["extra"] = extra;
        }
        Debug.Log("[LogCtrl] " + evt.serialized, Debug.PrintLevel.all);
        m_EventQueue.Add(evt);
        // With a batch of 20, the twentieth queued record triggers a send; before SetActive that
        // send does nothing and the records stay queued.
        if (bSendNow || m_EventQueue.Count >= SEND_BATCH_COUNT)
        {
            Flush();
        }
    }

    /// <summary>bSendNow: sends the queue at once instead of with the next full batch.</summary>
    public void LogPlayerEvent(EVENT_ID id, string sTag1 = "", string sTag2 = "", bool bSendNow = false)
    {
        JSON idJS = new JSON();
        // The enum's number goes into extra, and its name becomes the record's name.
        idJS["event_id"] = (int)id;
        AddEvent("player_event", id.ToString(), sTag1, sTag2, idJS, bSendNow);
    }

    public void LogPlayerEvent_Download(string sAstID)
    {
        AddEvent("download", sAstID, string.Empty, string.Empty);
    }

    public void LogPlayerGameEvent(string sMachineName, GAME_EVENT gameEvent)
    {
        AddEvent("game_event", gameEvent.ToString(), sMachineName, string.Empty);
    }

    public void LogResourceDownloadFailEvent(string sFileName)
    {
        AddEvent("download_fail", sFileName, string.Empty, string.Empty);
    }

    public void AddErrorLog(ErrorType type, int iCode, string sScene = "", string sMachineID = "")
    {
        // The scene and machine id are joined with a pipe only when a machine id is given: scene
        // "Lobby" with machine "12" gives "Lobby|12", and with no machine it gives "Lobby".
        AddEvent("error", type.ToString(), iCode.ToString(), sScene + (string.IsNullOrEmpty(sMachineID) ? string.Empty : "|" + sMachineID));
    }

    public void AddErrorLog(int iCode, string sScene = "", string sMachineID = "")
    {
        // Same layout as above, with the fixed name "code" in place of an error type.
        AddEvent("error", "code", iCode.ToString(), sScene + (string.IsNullOrEmpty(sMachineID) ? string.Empty : "|" + sMachineID));
    }

    public void SaveEndData()
    {
        // Only queued: it leaves with the next full batch or the next send-now record.
        AddEvent("session_end", string.Empty, m_lLoginTimeStamp.ToString(), string.Empty);
    }

    /// <summary>
    /// A fresh value per app run, as 32 hex digits without dashes, shared by every login in that
    /// run.
    /// </summary>
    private readonly string m_sSessionID = Guid.NewGuid().ToString("N");

    /// <summary>Marks a login request with this install and app session (udid, session_id) and
    /// keeps its device data for the session log; returns the same request.</summary>
    public JSON AddSessionActiveData(JSON loginData)
    {
        loginData["udid"] = GetUDID();
        loginData["session_id"] = m_sSessionID;
        // The caller's own object is changed and kept, so later edits to it also appear in the
        // session_active extra.
        m_SessionData = loginData;
        return loginData;
    }

    // ---- event time log ----

    private static string TimeKey(EVENT_TIME_LOG_ID id, string sKey)
    {
        // The id's name, a pipe and the key: SelectBet_GameInited with key "7" gives
        // "SelectBet_GameInited|7", and with no key the string ends in a bare pipe.
        return id.ToString() + "|" + sKey;
    }

    public void SetEventBegin(EVENT_TIME_LOG_ID id, string sKey = "")
    {
        // Beginning the same id and key again overwrites the earlier start, so only the latest
        // begin is measured.
        m_EventBeginDic[TimeKey(id, sKey)] = DateTime.UtcNow;
    }

    /// <summary>Begins at a given time (Unix milliseconds), e.g. when the page was opened.</summary>
    public void SetEventBegin(EVENT_TIME_LOG_ID id, double dBeginTimeStampMs)
    {
        // Always uses the empty key, so this start pairs only with SetEventEnd(id) called without
        // a key; for example, 1000 ms gives one second after the epoch.
        m_EventBeginDic[TimeKey(id, string.Empty)] = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(dBeginTimeStampMs);
    }

    public void SetEventEnd(EVENT_TIME_LOG_ID id, string sKey = "")
    {
        DateTime begin;
        string sTimeKey = TimeKey(id, sKey);
        // An end with no matching begin is ignored and logs nothing.
        if (!m_EventBeginDic.TryGetValue(sTimeKey, out begin))
        {
            return;
        }
        // Removing the begin turns a second end for the same key into a no-op.
        m_EventBeginDic.Remove(sTimeKey);
        double dSec = (DateTime.UtcNow - begin).TotalSeconds;
        // Kept for the per-machine summary; ending the same step again later overwrites the
        // earlier duration.
        m_EventTimeDic[sTimeKey] = dSec;
        // The duration is sent as text with three decimals: 2.34567 seconds gives "2.346".
        AddEvent("event_time", id.ToString(), sKey, dSec.ToString("F3"));
    }

    /// <summary>Sends the timed steps measured for this machine.</summary>
    public void AddEventTimeLogInfoOfMachine(string sMachineID)
    {
        JSON info = new JSON();
        foreach (KeyValuePair<string, double> kv in m_EventTimeDic)
        {
            // Only steps ended with this machine id as their key match. Steps with an empty key
            // end in a bare pipe and match only when sMachineID is empty.
            if (kv.Key.EndsWith("|" + sMachineID))
            {
                // The field name is the text before the first pipe: "GameDownloaded_GameInited|7"
                // becomes the field GameDownloaded_GameInited.
                info[kv.Key.Substring(0, kv.Key.IndexOf('|'))] = kv.Value;
            }
        }
        // Sent even when nothing matched, with an empty extra.
        AddEvent("event_time_machine", sMachineID, string.Empty, string.Empty, info);
    }

    // ---- command durations ----

    public void AddCmdDuration(float fSeconds)
    {
        m_fCmdDurationTotal += fSeconds;
        m_iCmdDurationCount++;
    }

    public void AddFishCmdDuration(float fSeconds)
    {
        m_fFishDurationTotal += fSeconds;
        m_iFishDurationCount++;
    }

    public float GetFishDurationGapTime()
    {
        return m_fFishDurationGapTime;
    }

    /// <summary>Takes the gap from args.sc ("fish_duration_gap_time"); true when it changed.</summary>
    public bool SetFishDurationGapTime()
    {
        // Read again on every call; a zero or negative value leaves the current gap unchanged.
        float fGap = ArgsCtrl.Instance.GetJsonData().ToFloat("fish_duration_gap_time");
        if (fGap > 0 && fGap != m_fFishDurationGapTime)
        {
            m_fFishDurationGapTime = fGap;
            // Returns true only when a new positive value replaced the old one.
            return true;
        }
        return false;
    }

    /// <summary>Reports the average fish round trip since the last report.</summary>
    public void PolingSendFishCmdDuration()
    {
        // With no samples nothing is reported, and the counters are left untouched.
        if (m_iFishDurationCount == 0)
        {
            return;
        }
        // tag1 is the mean with three decimals: trips of 0.1, 0.2 and 0.3 seconds sum to 0.6, and
        // 0.6 / 3 gives "0.200". tag2 is the delay count.
        AddEvent("fish_cmd_duration", FishServerSite, (m_fFishDurationTotal / m_iFishDurationCount).ToString("F3"), FishDelayTimes.ToString());
        // Reset after each report, so every report covers only the trips since the previous one.
        m_fFishDurationTotal = 0;
        m_iFishDurationCount = 0;
        FishDelayTimes = 0;
    }

    // ---- partner (marketing SDK) events: no SDK here ----

    private void PartnerEvent(string sEvent, string sKey = "", object value = null)
    {
        // Only writes to the log output; nothing is queued or sent.
        Debug.Log("[LogCtrl partner] " + sEvent + " " + sKey + " " + value, Debug.PrintLevel.all);
    }

    public void SendEventToPartner(PARTNER_EVENT_ID id, string sKey = "", float fValue = 0f, bool bWithValue = true)
    {
        // The enum name becomes the event, and the float is printed as given.
        PartnerEvent(id.ToString(), sKey, fValue);
    }

    public void SendEventToPartner(string sEvent, string sKey, float fValue, bool bWithValue)
    {
        PartnerEvent(sEvent, sKey, fValue);
    }

    public void SendConnectFailToParner(string sReason, string sProxy)
    {
        PartnerEvent("connect_fail", sReason, sProxy);
        // Unlike the other partner calls, this one is also queued as a connect_fail record, with
        // the proxy as tag1.
        AddEvent("connect_fail", sReason, sProxy, string.Empty);
    }

    public void SendDisplayErrorLogToParner(object errorCode)
    {
        // Convert.ToString turns a null code into an empty string.
        PartnerEvent("display_error", Convert.ToString(errorCode));
    }

    public void SendEnterLobbyEventToParner() { PartnerEvent("enter_lobby"); }
    public void SendEnterRichLobbyEventToParner() { PartnerEvent("enter_rich_lobby"); }
    /// <summary>
    /// Prints the current machine id taken from DragonCtrl.
    /// </summary>
    public void SendEnterGameEventToParner() { PartnerEvent("enter_game", DragonCtrl.s_sNowMachineID); }
    public void SendArgsConfigDownloadCompleteEventToParner() { PartnerEvent("args_config_download_complete"); }

    public void SendClickAnnouncement(string sAnnouncementID)
    {
        // The announcement id becomes the record's name; it is queued like any other record.
        AddEvent("click_announcement", sAnnouncementID, string.Empty, string.Empty);
    }
}
