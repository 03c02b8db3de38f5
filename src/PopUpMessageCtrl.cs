/*
 * Every Show method reduces to Open, passing the enum member's name as the type name plus the data
 * to forward. Callers' anchor, lock and dark-cover flags are not passed to the window. Open loads
 * or builds the window, names and parents it, and records it in s_PopUpMessageObjList, and string
 * messages also in s_StringMessageQueue. HandData then picks an init method by reflection, scoring
 * each candidate's parameters against the data with Fits. Purge runs before most reads to drop
 * destroyed windows and reveal the next waiting string message. s_OnPopupMessage is raised on
 * every open and close.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Opens and closes the game's pop-up windows. A window is opened by its type: the prefab
/// Resources/PopUpMessage/&lt;type name&gt; (given the window component the game expects for that type,
/// s_WindowComponentDic, when it does not carry it), otherwise a new object carrying it. The object
/// is named after the type, put under the message root and handed the caller's data through the
/// window's init method (s_InitMethodNames) whose parameters fit the data. Open windows are kept in
/// order; the newest is closed by the back key. String messages queue: while one is open, the next
/// waits hidden and shows when the earlier one closes.
/// </summary>
public static class PopUpMessageCtrl
{
    /// <summary>
    /// Member names double as prefab names under Resources/PopUpMessage and as keys of
    /// s_WindowComponentDic, so renaming a member breaks both lookups for that window.
    /// </summary>
    public enum StringMessageType { STRING_MESSAGE, FRIEND_FULL_MESSAGE, FHPK_STRING_MESSAGE, ITEM_DETAIL_MESSAGE }

    public enum ErrorMessageType { ERROR_STRING_MESSAGE, MACHINE_ERROR_MESSAGE, FHPK_ERROR_STRING_MESSAGE }

    public enum LoginPanelType { LOGIN_ERROR_MESSAGE, DALVEREX_LOGIN_MESSGAE, DALVEREX_NEW_ACCOUNT_MESSAGE, COLLECT_EMAIL }

    public enum MachineEffectMessageType { LEVEL_UP_MESSAGE, SHARE_WIN_MESSAGE, JACKPOT_WIN_MESSAGE, RECOVERY_MESSAGE, JP_MINI_GAME }

    public enum MachineToolMessageType { SELECT_BET_MESSAGE, DELETE_MACHINE_MESSAGE, DOWNLOAD_MACHINE_MESSAGE, FH_SELECT_BET_MESSAGE }

    public enum GemGameToolMessageType { DOWNLOAD_GEM_GAME_MESSAGE }

    public enum RewardMessageType
    {
        REWARD_MESSAGE, SINGLE_WIN_MESSAGE, TOTAL_WIN_MESSAGE, REWARD_NORMAL_MESSAGE, REWARD_SPECIAL_MESSAGE,
        SPECIAL_RANK_MESSAGE, XMAS_REWARD_MESSAGE, OCEANKING_RANK_REWARE_MESSAGE, REWARD_PIGGYBANK_MESSAGE,
        OCEANLEAGUE_LEADER_AWARD_MESSAGE, GOT_FREE_ITEM_MSG, PK_FREEPASS_REWARD_MESSAGE, PK_FREEPASS_RUNOUT_MESSAGE,
        FHPK_FREEPASS_REWARD_MESSAGE, FHPK_FREEPASS_RUNOUT_MESSAGE,
    }

    public enum ToolPanelType
    {
        SETTING_MESSAGE, MAIL_BOX_MESSAGE, BUY_COIN_MESSAGE, BUY_COIN_MESSAGE_PORTRAIT, GET_PRODUCT_MESSAGE,
        VIP_UPGRADE_MESSAGE, FLASH_SALE_MESSAGE, FH_TACO_SALE_MESSAGE, NEWS_MESSAGE, TERMS_OF_SERVICE,
        ANNOUNCEMENT_MESSAGE, EVENT_SYSTEM_MESSAGE, LOGIN_USERINFO_MESSAGE, LOGIN_NOTICE_MESSAGE, GAME_REVIEW_MESSAGE,
        BUY_TICKET_MESSAGE, BUY_TICKET_MESSAGE_FHPK, NEW_ROULETTE_MESSAGE, NEW_ROULETTE_MESSAGE_CRM,
        TREASURE_BOWL_MESSAGE, TREASURE_MAP, SUPER_DEAL_MESSAGE, COLLECT_PASS_CARD_MESSAGE,
        PASS_CARD_ANNOUNCEMENT_MESSAGE, DAILY_BONUS_MESSAGE_VER2, DAILY_BONUS_MESSAGE_GOLDEN, DAILY_BONUS_GIFT_WINDOW,
        MARIO_GAME_MESSAGE_V2, GOLDEN_MARIO_GAME_MESSAGE, GOLDEN_SILVER_MARIO_GAME_MESSAGE,
        PURCHASE_GAME_JACKPOT_WIN_MESSAGE, GET_FH_ITEM_MSG, BEGINNER_GUIDE_2CHOOSE1_MESSAGE, XMAS_SLEIGH_RACE_POPUP,
        XMAS_CHEER_ON_PACK,
    }

    /// <summary>
    /// A member with no dictionary entry opens only if a prefab of that name exists; otherwise a
    /// bare object is made and a warning logged.
    /// </summary>
    public enum SocialPanelMessageType
    {
        PROFILE_MESSAGE, FRIEND_MESSAGE, COLLECT_MESSAGE, LEADER_BOARD_MESSAGE, VIP_ALL_INFO_MESSAGE, BAG_WINDOW,
        SELSET_FLAG_MESSAGE, CHANGE_NICK_NAME_MESSAGE, CHAT_ROOM_MESSAGE, GIFT_OPTIONS_MESSAGE, SEND_GIFT_MESSAGE,
        PLAYER_BIRTHDAY_WINDOW, BIND_NOTIFY_MESSAGE, BIND_REWARD_MESSAGE, REMIND_BIND_MESSAGE, QUESTIONNAIRE_MESSAGE,
        REAWARD_AD_MESSAGE, ITEM_INFO_MESSAGE, MEOW_BOSS_MESSAGE_WINDOW, DRAGONBOAT_NOTIFICATION_MESSAGE,
        DRAGONBOAT_RACING_MESSAGE, LEAGUE_POINT_LEADER_AWARD_MESSAGE, LEAGUE_POINT_RANK_MESSAGE, LEAGUE_POINT_TOP,
        LEAGUE_UPGRADE_MESSAGE, CHOOSE_1_SLOT_WINDOW, SYNTHSIZE_WINDOW, RED_ENVELOPE_SALE_WINDOW,
        SPECIAL_EVENT_SALE_WINDOW, JALRINEX_VIDEO, JALRINEX_GIFT_WINDOW, InGame_Room_Remind_Msg,
        ARENA_HOW_TO_PLAY_WINDOE, ARENA_ROOM_INFO_WINDOW, ARENA_HISTORY_PLAYER_WINDOW, SL_CARD_PACKAGE,
        SL_CARD_GETPRIZE, SL_SOLDOUT_MSG, SL_LUCKY_WINNERS_WINDOW, FH_LEADERBOARD_MESSAGE,
        FH_LOBBY_TO_FISHLOBBY_WINDOW, FH_LOBBY_TUTORIAL_INFO_PAGE, FH_TACO_SALE_MESSAGE_V2, FH_FISH_GAME_MSG,
        FH_FISH_GAME_INFO_MSG, FH_ACT_BOARD_INFO_MESSAGE, FH_ITEM_PAGE_MESSAGE, FH_MULT_GIFT, FH_REWARD_PAGE,
        FH_CACHAPON, FH_CachaponInfoWindow, FH_CachaponRewardWindow,
    }

    /// <summary>Status codes of the fish mission roulette replies.</summary>
    public enum ErrorCode
    {
        ARK_SUCCESS = 0,
        ARK_FISHHUNTER_MISSION_ROULETTE_AWARD_INDEX_OUT_OF_RANGE = 1001,
    }

    /// <summary>
    /// Handed to the buy-ticket window as its second datum after the JSON.
    /// </summary>
    public delegate void UpdateTicketCallback(double dTicket);

    /// <summary>Told whether any pop-up is open, each time one opens or closes.</summary>
    public static Action<bool> s_OnPopupMessage;

    /// <summary>The window component of each type (type name -> component class), for prefabs that
    /// do not carry it and types that have no prefab.</summary>
    private static readonly Dictionary<string, string> s_WindowComponentDic = new Dictionary<string, string>
    {
        { "STRING_MESSAGE", "PopUpStringMessageWindow" }, { "FHPK_STRING_MESSAGE", "PopUpStringMessageWindow" },
        { "FRIEND_FULL_MESSAGE", "PopUpFriendFullMessageWindow" }, { "ITEM_DETAIL_MESSAGE", "ItemDetailMessageWindow" },
        { "ERROR_STRING_MESSAGE", "ErrorMessage" }, { "FHPK_ERROR_STRING_MESSAGE", "ErrorMessage" },
        { "MACHINE_ERROR_MESSAGE", "MachineErrorMessage" },
        { "LOGIN_ERROR_MESSAGE", "LoginErrorMessgae" }, { "DALVEREX_LOGIN_MESSGAE", "DALVEREXLoginMessage" },
        { "DALVEREX_NEW_ACCOUNT_MESSAGE", "DALVEREXNewAccountMessage" }, { "COLLECT_EMAIL", "CollectEmailMessage" },
        { "LEVEL_UP_MESSAGE", "LvUpMessage" }, { "SHARE_WIN_MESSAGE", "BigWinMessage" },
        { "JACKPOT_WIN_MESSAGE", "JackPotWinMsg" }, { "RECOVERY_MESSAGE", "RecoveryMessage" },
        { "SELECT_BET_MESSAGE", "MachineSelectBetMessageWindow" }, { "DELETE_MACHINE_MESSAGE", "DeleteMachineMessageWindow" },
        { "DOWNLOAD_MACHINE_MESSAGE", "MachineDownloadMessageWindow" }, { "FH_SELECT_BET_MESSAGE", "FishHunterEnterGameCtrl" },
        { "REWARD_MESSAGE", "RewardMessageWindow" }, { "REWARD_SPECIAL_MESSAGE", "SpecialRewardMessage" },
        { "REWARD_NORMAL_MESSAGE", "NormalRewardMessage" }, { "SPECIAL_RANK_MESSAGE", "RankRewardMessage" },
        { "XMAS_REWARD_MESSAGE", "GroupcometitionRewardMessage" }, { "OCEANKING_RANK_REWARE_MESSAGE", "OceanKingRankRewardMessage" },
        { "OCEANLEAGUE_LEADER_AWARD_MESSAGE", "FH_LeagueRewardCtrl" },
        { "SETTING_MESSAGE", "SettingMessageWindow" }, { "MAIL_BOX_MESSAGE", "MailBoxMainMessageWindow" },
        { "BUY_COIN_MESSAGE", "BuyCoinWindow" }, { "BUY_COIN_MESSAGE_PORTRAIT", "BuyCoinWindow" },
        { "GET_PRODUCT_MESSAGE", "GetProductMessage" }, { "VIP_UPGRADE_MESSAGE", "VipUpgradeMessageWindow" },
        { "FLASH_SALE_MESSAGE", "FlashSalePage" }, { "FH_TACO_SALE_MESSAGE", "FishHunterTacoPage" },
        { "FH_FLASH_SALE_MESSAGE", "FishHunterFlashSalePage" }, { "FH_ITEM_FLASH_SALE_MESSAGE", "FishHunterItemFlashSalePage" },
        { "NEWS_MESSAGE", "NewsMessage" }, { "TERMS_OF_SERVICE", "TermsOfServiceWindow" },
        { "EVENT_SYSTEM_MESSAGE", "SolleZa.EventSystemMessageWindow" }, { "LOGIN_USERINFO_MESSAGE", "LoginUserInfoMessage" },
        { "GAME_REVIEW_MESSAGE", "GameReviewMessageWindow" }, { "BUY_TICKET_MESSAGE", "BuyTicketMessage" },
        { "BUY_TICKET_MESSAGE_FHPK", "BuyTicketMessage" }, { "NEW_ROULETTE_MESSAGE", "RouletteMono" },
        { "NEW_ROULETTE_MESSAGE_CRM", "RouletteMono" }, { "TREASURE_BOWL_MESSAGE", "TreasureBowlWindow" },
        { "TREASURE_MAP", "TreatureMapWindow" }, { "SUPER_DEAL_MESSAGE", "SuperDealWindow" },
        { "COLLECT_PASS_CARD_MESSAGE", "PassCardCollectCoinWindow" }, { "PASS_CARD_ANNOUNCEMENT_MESSAGE", "PassCardAnnouncementWindow" },
        { "DAILY_BONUS_MESSAGE_VER2", "DailyBonusVer2MessageWindow" }, { "DAILY_BONUS_MESSAGE_GOLDEN", "DailyBonusVer2GoldenMainWindow" },
        { "DAILY_BONUS_GIFT_WINDOW", "DailyBonusVer2GiftWindow" }, { "MARIO_GAME_MESSAGE_V2", "LittleMarioGameWindowV2" },
        { "GOLDEN_MARIO_GAME_MESSAGE", "LittleMarioGameWindowV2" }, { "GOLDEN_SILVER_MARIO_GAME_MESSAGE", "LittleMarioGameWindowV2" },
        { "PURCHASE_GAME_JACKPOT_WIN_MESSAGE", "PurchaseJackpotWinMessage" }, { "GET_FH_ITEM_MSG", "GetFishHunterItemPage" },
        { "BEGINNER_GUIDE_2CHOOSE1_MESSAGE", "BeginnersGuide2Choose1Message" },
        { "XMAS_SLEIGH_RACE_POPUP", "GroupCompetition.GroupCompetitionAnnouncement" },
        { "XMAS_CHEER_ON_PACK", "SolleZa.EventSystem_CheerOnMessageWindow" },
        { "PROFILE_MESSAGE", "ProfileMessageWindow" }, { "FRIEND_MESSAGE", "FriendMessageWindow" },
        { "COLLECT_MESSAGE", "CollectMessageWindow" },
        { "LEADER_BOARD_MESSAGE", "LeaderBoardMessageWindow" }, { "VIP_ALL_INFO_MESSAGE", "VipAllInfoMessageWindow" },
        { "SELSET_FLAG_MESSAGE", "FlagSelectMessageWindow" }, { "CHANGE_NICK_NAME_MESSAGE", "ChangeNickNameMessage" },
        { "GIFT_OPTIONS_MESSAGE", "GiftOptionMessageWindow" }, { "SEND_GIFT_MESSAGE", "SendGifMessageWindow" },
        { "PLAYER_BIRTHDAY_WINDOW", "LuckyDayWindow" }, { "BIND_NOTIFY_MESSAGE", "BindNotifyMessage" },
        { "BIND_REWARD_MESSAGE", "BindRewardMessage" }, { "REMIND_BIND_MESSAGE", "RemindBindMessageWindow" },
        { "QUESTIONNAIRE_MESSAGE", "QuestionnaireMessageWindow" }, { "REAWARD_AD_MESSAGE", "RewardAdMsgCtrl" },
        { "MEOW_BOSS_MESSAGE_WINDOW", "MeowBossMainWindow" }, { "DRAGONBOAT_NOTIFICATION_MESSAGE", "DragonBoatNotificationWindow" },
        { "DRAGONBOAT_RACING_MESSAGE", "DragonBoatRacingWindow" }, { "LEAGUE_POINT_RANK_MESSAGE", "LeaguePointRankingMsg" },
        { "LEAGUE_POINT_LEADER_AWARD_MESSAGE", "LeagueAwardMsg" }, { "LEAGUE_UPGRADE_MESSAGE", "LeagueUpgradeMsg" },
        { "CHOOSE_1_SLOT_WINDOW", "FragmentChoose" }, { "SYNTHSIZE_WINDOW", "FragmentSynthsize" },
        { "RED_ENVELOPE_SALE_WINDOW", "RedEnvelopeSaleWindow" }, { "SPECIAL_EVENT_SALE_WINDOW", "SpecialEventSaleWindow" },
        { "JALRINEX_VIDEO", "jalriNexVideoPopupMsg" }, { "InGame_Room_Remind_Msg", "InGameRemindMsg" },
        { "ARENA_HOW_TO_PLAY_WINDOE", "ArenaHowToPlayWindow" }, { "ARENA_ROOM_INFO_WINDOW", "Arena.ArenaRoomInfoWindow" },
        { "ArenaGameFinishedWindow", "Arena.ArenaGameFinishedWindow" },
        { "SL_CARD_PACKAGE", "ScratchLottory.CardInfoWindowManager" }, { "SL_SOLDOUT_MSG", "SoldOutPopMsg" },
        { "SL_CARD_GETPRIZE", "ScratchLottory.ScratchCardGetPrize" },
        { "SL_LUCKY_WINNERS_WINDOW", "ScratchLottory.SLLuckyWinnersWindowCtrl" }, { "FH_LEADERBOARD_MESSAGE", "FH_LeaderBoardControl" },
        { "FH_LOBBY_TO_FISHLOBBY_WINDOW", "FH_LobbyTutorialToFish" }, { "FH_TACO_SALE_MESSAGE_V2", "FH_FlashTacoSalePage" },
        { "FH_FISH_GAME_INFO_MSG", "FH_FishBoat.FH_FishBoatInfoWindow" }, { "FH_FISH_GAME_MSG", "FH_FishBoat.FH_FishBoatWindow" },
        { "FH_MULT_GIFT", "FHMultLayerGift.FHMultLayerGiftWindow" }, { "FH_ITEM_PAGE_MESSAGE", "FH_ItemPage.FH_ItemPageMessage" },
        { "FH_CachaponInfoWindow", "Cachapon.FH_CachaponInfoWindow" }, { "FH_CachaponRewardWindow", "Cachapon.FH_CachaponRewardWindow" },
        { "PIGGY_BANK_ROULETTE_MESSAGE", "PiggyBankRouletteMono" },
    };

    /// <summary>
    /// Only public instance methods with these names count as init methods. Their order here does
    /// not affect the choice, which is decided by fit.
    /// </summary>
    private static readonly string[] s_InitMethodNames = { "InitUI", "Init", "Root", "SetData", "InitData", "PrepareSendCmd" };

    /// <summary>
    /// Every recorded window in opening order; the last one is what UndoAction closes.
    /// </summary>
    private static List<GameObject> s_PopUpMessageObjList = new List<GameObject>();
    /// <summary>
    /// String windows in opening order. Only the first is ever made visible; the rest wait
    /// inactive.
    /// </summary>
    private static List<GameObject> s_StringMessageQueue = new List<GameObject>();

    /// <summary>Drops windows destroyed by their own code; the next queued string message shows
    /// when the one before it is gone.</summary>
    private static void Purge()
    {
        // Unity's equality treats destroyed objects as null, so windows destroyed by their own
        // code drop out here.
        s_PopUpMessageObjList.RemoveAll(go => go == null);
        s_StringMessageQueue.RemoveAll(go => go == null);
        // With A open and B waiting hidden, once A is destroyed and purged, B moves to index 0 and
        // is shown.
        if (s_StringMessageQueue.Count > 0 && !s_StringMessageQueue[0].activeSelf)
        {
            s_StringMessageQueue[0].SetActive(true);
        }
    }

    public static int PopUpMessageObjListCount
    {
        // Purges first, so the count leaves out windows destroyed since the last call.
        get { Purge(); return s_PopUpMessageObjList.Count; }
    }

    public static bool IsNowShowMessage()
    {
        return PopUpMessageObjListCount > 0;
    }

    public static Transform GetMessageRoot(string sRootName)
    {
        // GameObject.Find only sees active objects, so an inactive root is not found and a second
        // one is created.
        GameObject root = GameObject.Find(sRootName);
        if (root == null)
        {
            root = new GameObject(sRootName);
        }
        return root.transform;
    }

    public static GameObject FindTheSmaePopUpWindow(string sTypeName)
    {
        Purge();
        // Returns the first window whose name matches the type name it was opened with, or null
        // when none is open.
        return s_PopUpMessageObjList.Find(go => go.name == sTypeName);
    }

    // ---- opening ----

    private static GameObject Open(string sTypeName, bool bQueueString, params object[] data)
    {
        Purge();
        // A missing prefab gives null, which sends Open to the bare-object branch below.
        GameObject prefab = Resources.Load<GameObject>("PopUpMessage/" + sTypeName);
        string sClass;
        // The class is looked up by full name in PopUpMessageCtrl's own assembly; names in a
        // namespace, such as Arena.ArenaRoomInfoWindow, are written in full. An unknown name gives
        // null.
        Type type = s_WindowComponentDic.TryGetValue(sTypeName, out sClass) ? typeof(PopUpMessageCtrl).Assembly.GetType(sClass) : null;
        // The component is added to the loaded prefab before instantiation, so the copy carries it
        // from the start.
        if (prefab != null && type != null && prefab.GetComponent(type) == null)
        {
            prefab.AddComponent(type);
        }
        GameObject go;
        if (prefab != null)
        {
            go = UnityEngine.Object.Instantiate(prefab);
        }
        else
        {
            // Without a prefab the window is a bare object carrying only the window component, if
            // one is known.
            go = new GameObject(sTypeName);
            if (type != null)
            {
                go.AddComponent(type);
            }
            else
            {
                Debug.LogWarning("PopUpMessageCtrl: no window for " + sTypeName);
            }
        }
        // Replaces the "(Clone)" name Instantiate gives, so FindTheSmaePopUpWindow can match the
        // window by its type name.
        go.name = sTypeName;
        // Passing false keeps the prefab's local position, rotation and scale under the root.
        go.transform.SetParent(GetMessageRoot("MessageRoot"), false);
        // Decided before this window is queued, so the first string message shows at once and only
        // later ones wait.
        bool bWait = bQueueString && s_StringMessageQueue.Count > 0;
        if (bQueueString)
        {
            s_StringMessageQueue.Add(go);
        }
        if (bWait)
        {
            // Hidden before HandData, so a waiting message is initialised while inactive; Purge
            // shows it later.
            go.SetActive(false);
        }
        HandData(go, data);
        // Added after the init call, so a window's init that looks at the open list does not find
        // itself.
        s_PopUpMessageObjList.Add(go);
        if (s_OnPopupMessage != null)
        {
            // Raised with true on every open, even when the new window waits hidden.
            s_OnPopupMessage(true);
        }
        return go;
    }

    /// <summary>Calls the window's init method that takes the most of the given data (the
    /// caller's trailing flags may be left over; parameters the caller did not give get their
    /// default, or null/false/0), preferring the one that needs the fewest such defaults. A caller
    /// that gives no data (all null) inits the window itself, with its data (TreatureMapCtrl,
    /// GroupCompetitionCtrl, DailyBonusVer2Ctrl): then only an InitUI of the data alone is called
    /// (RecoveryMessage and BuyCoinWindow take a missing one).</summary>
    private static void HandData(GameObject go, object[] data)
    {
        if (data == null)
        {
            // A null array is treated as one null datum.
            data = new object[] { null };
        }
        // Also true for an empty array, as when Open is given no data, since TrueForAll of an
        // empty array is true. In that case Fits returns 0 for every method, nothing scores above
        // 0, and no init is called.
        bool bNoData = Array.TrueForAll(data, o => o == null);
        MethodInfo best = null;
        MonoBehaviour bestTarget = null;
        // The best method so far: how many data it takes and how many of its parameters it leaves
        // to be filled.
        int iBestUsed = 0, iBestFilled = 0;
        foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
        {
            foreach (MethodInfo mi in mb.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                ParameterInfo[] ps = mi.GetParameters();
                // Skips methods whose names are not in s_InitMethodNames. When all data are null,
                // it also skips everything except a one-parameter InitUI.
                if (Array.IndexOf(s_InitMethodNames, mi.Name) < 0 || (bNoData && !(mi.Name == "InitUI" && ps.Length == 1)))
                {
                    continue;
                }
                int iUsed = Fits(ps, data);
                int iFilled = ps.Length - iUsed;
                // More data taken wins, and on a tie fewer filled parameters wins; a method that
                // takes no data is never chosen. With data (json, true), SetData(JSON) takes 1
                // while InitUI(JSON, bool) takes 2 and wins. InitUI(JSON, bool, int) also takes 2
                // but fills 1, so it loses to InitUI(JSON, bool). Among exact equals, the first
                // found stays.
                if (iUsed > iBestUsed || (iUsed == iBestUsed && iUsed > 0 && iFilled < iBestFilled))
                {
                    best = mi;
                    bestTarget = mb;
                    iBestUsed = iUsed;
                    iBestFilled = iFilled;
                }
            }
        }
        if (best == null)
        {
            // When no method fits, the window is left as instantiated.
            return;
        }
        ParameterInfo[] bestPs = best.GetParameters();
        object[] args = new object[bestPs.Length];
        for (int i = 0; i < bestPs.Length; i++)
        {
            Type t = bestPs[i].ParameterType;
            // Beyond the data, a parameter gets its declared default if it has one, else 0 or
            // false for value types and null for references. Data beyond the parameter count are
            // dropped.
            args[i] = i < data.Length ? data[i] : (bestPs[i].IsOptional ? bestPs[i].DefaultValue : (t.IsValueType ? Activator.CreateInstance(t) : null));
        }
        try
        {
            // Exceptions thrown inside the init are logged and not rethrown, so the window stays
            // open and recorded.
            best.Invoke(bestTarget, args);
        }
        catch (TargetInvocationException e)
        {
            Debug.LogError("PopUpMessageCtrl: " + go.name + "." + best.Name + ": " + e.InnerException);
        }
    }

    /// <summary>How many of the given data the parameters take in order (0: they do not fit).</summary>
    private static int Fits(ParameterInfo[] ps, object[] data)
    {
        // Only the overlap is checked: three parameters and two data check two positions and
        // return 2.
        int iUsed = Math.Min(ps.Length, data.Length);
        for (int i = 0; i < iUsed; i++)
        {
            object o = data[i];
            Type t = ps[i].ParameterType;
            // Null fits a reference or Nullable parameter but not a plain value type. A non-null
            // datum must be an instance of the parameter's type, so a boxed int fits int.
            if (o == null ? (t.IsValueType && Nullable.GetUnderlyingType(t) == null) : !t.IsInstanceOfType(o))
            {
                // One mismatch rejects the whole method, which then scores 0 like a method that
                // takes nothing.
                return 0;
            }
        }
        return iUsed;
    }

    // ---- closing ----

    public static void DestroyPopUpMessageMult(GameObject go)
    {
        if (go == null)
        {
            return;
        }
        s_PopUpMessageObjList.Remove(go);
        // Both lists drop the window before Destroy, which Unity defers to the end of the frame.
        // The Purge below therefore already sees the next queued string message at index 0 and
        // shows it.
        s_StringMessageQueue.Remove(go);
        UnityEngine.Object.Destroy(go);
        Purge();
        if (s_OnPopupMessage != null)
        {
            // False only when this was the last recorded window.
            s_OnPopupMessage(s_PopUpMessageObjList.Count > 0);
        }
    }

    public static void DestroyAllPopUpMessage()
    {
        // Destroys every recorded window, including waiting ones. Both lists are cleared
        // afterwards, so no queued message is revealed.
        foreach (GameObject go in s_PopUpMessageObjList)
        {
            if (go != null)
            {
                UnityEngine.Object.Destroy(go);
            }
        }
        s_PopUpMessageObjList.Clear();
        s_StringMessageQueue.Clear();
        if (s_OnPopupMessage != null)
        {
            s_OnPopupMessage(false);
        }
    }

    /// <summary>The back key: closes the newest window.</summary>
    public static void UndoAction()
    {
        Purge();
        if (s_PopUpMessageObjList.Count > 0)
        {
            // Closing through DestroyPopUpMessageMult keeps both lists and the listeners in step.
            DestroyPopUpMessageMult(s_PopUpMessageObjList[s_PopUpMessageObjList.Count - 1]);
        }
    }

    // ---- the callers' entry points ----

    public static GameObject ShowStringPopUpMessage(StringMessageType type, object content, params object[] args)
    {
        List<object> data = new List<object> { content };
        // Called with no extra args, params gives an empty array and the data is just the content;
        // an explicit null array adds one null after the content.
        data.AddRange(args ?? new object[] { null });
        // True queues the window behind any open string message.
        return Open(type.ToString(), true, data.ToArray());
    }

    public static GameObject ShowItemDetailPopUpMessage(StringMessageType type, string sTitle, string sContent, GameObject target, string sFunction, bool bIsShowXBtn)
    {
        // Also queued as a string message; the five values reach an init in this order.
        return Open(type.ToString(), true, sTitle, sContent, target, sFunction, bIsShowXBtn);
    }

    public static GameObject ShowErrorMessage(ErrorMessageType type, ErrorInfo info, bool bIsNeedAnchor = true)
    {
        // Error windows are not queued; only the info is forwarded.
        return Open(type.ToString(), false, info);
    }

    public static GameObject ShowLoginPanelMessage(LoginPanelType type, object data = null, object caller = null, bool bIsNeedAnchor = true)
    {
        // Data and caller go in that order, so an init taking (data, caller) receives both, and
        // one taking only data still fits.
        return Open(type.ToString(), false, data, caller);
    }

    public static GameObject ShowMessage(SocialPanelMessageType type, object data = null, bool bIsNeedAnchor = true, bool bIsLock = true, bool bIsDarkCover = false)
    {
        return Open(type.ToString(), false, data);
    }

    public static GameObject ShowSocialPanelMessage(SocialPanelMessageType type, object data = null, bool bIsNeedAnchor = true)
    {
        return Open(type.ToString(), false, data);
    }

    public static GameObject ShowGiftBoxMessage(SocialPanelMessageType type, object data, bool bIsNeedAnchor = true)
    {
        return Open(type.ToString(), false, data);
    }

    public static GameObject ShowBindRewardMessage(SocialPanelMessageType type, JSON data)
    {
        return Open(type.ToString(), false, data);
    }

    public static GameObject ShowRemindBindMessage(SocialPanelMessageType type, object data, bool bIsNeedAnchor = true)
    {
        return Open(type.ToString(), false, data);
    }

    public static GameObject ShowQuestionnaireMessage(SocialPanelMessageType type, object data, bool bIsNeedAnchor = true)
    {
        return Open(type.ToString(), false, data);
    }

    public static GameObject ShowGroupCompetitionMessage(SocialPanelMessageType type, JSON data, bool bIsNeedAnchor = true)
    {
        return Open(type.ToString(), false, data);
    }

    public static GameObject ShowLeagueResultMessage(SocialPanelMessageType type, JSON data, bool _bIsNeedAnchor = true)
    {
        return Open(type.ToString(), false, data);
    }

    public static GameObject ShowFHLeaderBoardMessage(SocialPanelMessageType type)
    {
        // No data: Open gets an empty array, so no init method is called on this window.
        return Open(type.ToString(), false);
    }

    public static GameObject ShowLobbyToFishHunterLobbyWindow(SocialPanelMessageType type)
    {
        return Open(type.ToString(), false);
    }

    public static GameObject ShowToolPanelPopUpMessage(ToolPanelType type, object data = null, bool bIsNeedAnchor = true)
    {
        return Open(type.ToString(), false, data);
    }

    public static GameObject ShowToolPanelMessage(ToolPanelType type, object data, bool bIsNeedAnchor = true)
    {
        return Open(type.ToString(), false, data);
    }

    public static GameObject ShowToolMessage(ToolPanelType type, JSON data, bool bIsNeedAnchor = true, bool bIsLock = true)
    {
        return Open(type.ToString(), false, data);
    }

    public static GameObject ShowPopupMessageFromBundle(ToolPanelType type, object data = null, bool bIsNeedAnchor = true, bool bIsLock = true)
    {
        return Open(type.ToString(), false, data);
    }

    public static GameObject ShowGetProductMessage(ToolPanelType type, GetProductData data, GetProductData prevData = null, bool bIsNeedAnchor = true, bool bShowItem = true)
    {
        // An init must declare (data, prevData, bShowItem) in that order to receive all three;
        // bIsNeedAnchor is not forwarded.
        return Open(type.ToString(), false, data, prevData, bShowItem);
    }

    public static GameObject ShowVIPUpMessage(ToolPanelType type, VIPInfo[] vipInfo, VipUpgradeMessageWindow.TYPE vipType, GetProductData product = null, bool bIsNeedAnchor = true)
    {
        // vipType is forwarded after product, which is the reverse of this method's own parameter
        // order.
        return Open(type.ToString(), false, vipInfo, product, vipType);
    }

    public static GameObject ShowFlashSalePopUpMessage(ToolPanelType type, FlashSaleInfo info, bool bIsNeedAnchor, bool bIsFishHunter, Action onClose = null)
    {
        // The fish hunter's flash sale and its in-game item sale have pages of their own (their init takes the page's
        // data, the item page also its close callback).
        if (info != null && info.m_EventType == ProductInfo.EventKind.Fish_Hunter_Sale)
        {
            // The sale page's init receives the info and a fresh, empty JSON as its page data.
            return Open("FH_FLASH_SALE_MESSAGE", false, info, new JSON());
        }
        if (info != null && info.m_EventType == ProductInfo.EventKind.Fish_Hunter_Ingame_Sale)
        {
            // onClose goes third; even when null it still fits a delegate parameter.
            return Open("FH_ITEM_FLASH_SALE_MESSAGE", false, info, new JSON(), onClose);
        }
        // bIsFishHunter follows the info, so an init taking (FlashSaleInfo, bool) receives it.
        return Open(type.ToString(), false, info, bIsFishHunter);
    }

    public static GameObject ShowFishHunterTacoPopUpMessage(ToolPanelType type, FlashSaleInfo info, bool bIsNeedAnchor = true)
    {
        return Open(type.ToString(), false, info);
    }

    public static GameObject ShowRouletteMessage(ToolPanelType type, GetProductData product, bool bIsNeedAnchor = true)
    {
        return Open(type.ToString(), false, product);
    }

    public static GameObject ShowTreasureBowlPopUpMessage(ToolPanelType type, bool bIsNeedAnchor = true)
    {
        // Opened without data, so the window's init methods are not called here.
        return Open(type.ToString(), false);
    }

    public static GameObject ShowBuyTicketMessage(ToolPanelType type, JSON data, UpdateTicketCallback callback, bool bIsNeedAnchor = true)
    {
        // The callback follows the JSON, so an init declared as (JSON, UpdateTicketCallback) gets
        // both.
        return Open(type.ToString(), false, data, callback);
    }

    public static GameObject ShowGetFishHunterItemPopUpMessage(ToolPanelType type, string sPurchaseEvent, object itemList, bool bIsNeedAnchor = true)
    {
        return Open(type.ToString(), false, sPurchaseEvent, itemList);
    }

    public static GameObject ShowMachineEffectPopUpMessage(MachineEffectMessageType type, JSON data, bool _bIsLock = true, bool _bIsDarkCover = true, Action finishCallback = null)
    {
        // The share-win window's InitUI takes the data and a flag (whether its close raises its finish callback): the lock
        // flag, which its callers all set. Given the callback instead, its InitUI would not fit and the base SetData would run.
        if (type == MachineEffectMessageType.SHARE_WIN_MESSAGE)
        {
            return Open(type.ToString(), false, data, _bIsLock);
        }
        // A null finishCallback still fits a reference parameter, so an init taking (JSON, Action)
        // takes 2 data and beats one taking only the JSON.
        return Open(type.ToString(), false, data, finishCallback);
    }

    public static GameObject ShowJPMiniGameMessage(MachineEffectMessageType type, JSON data, bool bIsNeedAnchor = true)
    {
        return Open(type.ToString(), false, data);
    }

    public static GameObject ShowMachineToolPopUpMessage(MachineToolMessageType type, object data = null, bool bIsNeedAnchor = true)
    {
        return Open(type.ToString(), false, data);
    }

    public static GameObject ShowGemGameToolPopUpMessage(GemGameToolMessageType type, object data)
    {
        return Open(type.ToString(), false, data);
    }

    public static GameObject ShowRewardPopUpMessage(RewardMessageType type, object data, bool _bIsNeedAnchor = true)
    {
        return Open(type.ToString(), false, data);
    }

    public static GameObject ShowRewardMessage(RewardMessageType type, bool _bIsNeedAnchor = true)
    {
        // No data is forwarded, so no init method runs on this reward window.
        return Open(type.ToString(), false);
    }

    public static GameObject ShowFHLeageuRewardMessage(RewardMessageType type)
    {
        return Open(type.ToString(), false);
    }

    public static GameObject ShowGroupCompetitionReward(string sType, JSON data, bool _bIsNeedAnchor = true)
    {
        // The type name comes straight from the caller, so it must match a prefab name or a
        // dictionary key.
        return Open(sType, false, data);
    }

    public static GameObject ShowPiggyBankRouletteMessage(object data)
    {
        // Opened by a dictionary key that has no enum member.
        return Open("PIGGY_BANK_ROULETTE_MESSAGE", false, data);
    }

    /// <summary>Opens the event-system window on the named event page.</summary>
    public static GameObject OpenEventWindow(string sEventName)
    {
        JSON data = new JSON();
        // The event name travels in the JSON under "event", and the window is opened through the
        // tool path.
        data["event"] = sEventName;
        return ShowToolMessage(ToolPanelType.EVENT_SYSTEM_MESSAGE, data, true);
    }
}
