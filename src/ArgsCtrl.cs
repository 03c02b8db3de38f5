/*
 * Holds the client's runtime tuning values, such as timeouts, feature switches, localized page
 * templates and pop-up weights, as public fields with built-in defaults, shared through one
 * eagerly created instance. InitData parses the downloaded config text once into argsJS and copies
 * keys onto the fields. Some keys are copied unconditionally and most only when present. It then
 * hands the same JSON to WaitCtrl and NetCnct, marks the instance initialised and notifies
 * LogCtrl. InitDataFromServer separately derives two version-gated flags from another JSON object,
 * and Init sets the night flag from the local clock. The remaining methods answer queries from the
 * loaded values: formatting localized page URLs, country list lookups, memory classification and a
 * weighted random pick of the pop-up to show after a scene change.
 */
using UnityEngine;
using System;
using Ark;
using System.Collections.Generic;

public class ArgsCtrl
{
    public bool m_isEventStart = false;
    /// <summary>
    /// Overwritten by "hrc_unlock_lv" without a presence check once InitData reaches that read, so
    /// the 40 here only holds before the config is applied.
    /// </summary>
    public int m_iHRCUnlockLv = 40;
    public float m_fLobbyAchievementHUDSpacingTime;
    public float m_fLobbyAchievementHUDDisappearTime;
    public float m_fMachineAchievementHUDSpacingTime;
    public float m_fMachineAchievementHUDDisappearTime;
    public bool m_isDisplayAchievement = false;
    /// <summary>Where videos and other patch files are downloaded from: TS for players in CN, S3 for the rest.</summary>
    public string m_sPatchUrl_TS = string.Empty;
    public string m_sPatchUrl_S3 = string.Empty;
    public bool m_isPostDialog = false;
    public bool m_isShowRankingLimit = false;
    public bool m_isCNMustGoProxy = false;
    /// <summary>
    /// Stays null until InitData copies the "cn_asset_site" object into it, so anything reading it
    /// before the config loads gets null.
    /// </summary>
    public JSON m_cnAstConfigJS = null;
    public bool m_isTacoCallBuyCoinCallResale = false;
    public float m_fJackpotWinnerHUDStayTime = 30f;
    public bool m_isUsingLocalNotification = false;
    public bool m_isUsingPlayerComeBackLocalNotification = false;
    public bool m_isRecoveryRetryCountResetWhenRecoverySuccess = false;
    public bool m_isCheckATIMD5 = false;
    public bool m_isRecordATIMD5 = false;
    public bool m_isThreeInOnePopUp = false;
    public bool m_isMachineCreateFailDelData = false;
    public bool m_isRemindBind = false;
    public bool m_isFacebookInviteRewardTag = false;
    public bool m_isFacebookInviteFriend = true;
    public int m_iFBBuyRetryMax = 2;
    public bool m_isDailyBounsVer2 = false;
    public int m_iMaxVPPoint = 150;
    public bool m_isCheckCheat = false;
    public bool m_isWarningCheat = false;
    public float m_fCheckBetInterval = 5f;
    public bool m_isShowBindEmailBtn = true;
    public bool m_isFishRootAvalible = false;
    public bool m_bFishHunterOpenAll = false;
    public bool m_bFishHunterMission = false;
    public bool m_isTotalRankTabShow = false;

    /// <summary>
    /// Guards InitData against running twice. It is set to true when InitData finishes, on failure
    /// as well as success. The public setter on IsInitDone can clear it, which reopens InitData;
    /// the list fields are then appended to again rather than rebuilt, so their entries would
    /// repeat.
    /// </summary>
    private bool m_bIsInitDone = false;
    public bool IsInitDone
    {
        get { return m_bIsInitDone; }
        set { m_bIsInitDone = value; }
    }
    public int m_iTournamentHintCount = 5;
    public float m_fShowJPInterval = 0;

    /// <summary>
    /// Null unless the config carries "loading_texture_url"; InitData never substitutes an empty
    /// array when the key is absent.
    /// </summary>
    public string[] m_LoadingTextureUrlAry;
    public bool m_isNeedToConfirmToDownload;
    public bool m_bIsFbLoginFailDeletePermission = false;
    public bool m_bIsFishDeepLink = false;
    public bool m_bIsEnableRandomPopEvent = false;
    public bool m_bIsBHD = false;
    public bool m_bIsInGameCommunityOpen = false;
    public bool m_bIsXmas = false;
    /// <summary>
    /// Written only by Init from the local clock; InitData leaves it alone.
    /// </summary>
    public bool m_bIsNight = false;
    public bool m_CnAskNetwork = false;
    public bool m_isCanUseLocalFbInfoLogin = false;  //PM: fb login failed + have fb login info -> enter login page for 5 times send new email.

    public string m_sOceanKingVersion = "2.3.8";
    public string m_sPostUrl = string.Empty;
    public string m_sPostUrltc = string.Empty;
    public string m_sReportUrl = string.Empty;
    public string m_sFanPageUrl = string.Empty;
    public string m_sCFUrl = string.Empty;
    public string m_sCheckReportUrl = string.Empty;
    /// <summary>
    /// Filled by InitData from "no_show_logo_area" and read by IsVisibleCounrtry. Entries are
    /// appended one by one, so duplicates in the config stay duplicated.
    /// </summary>
    public List<string> m_sInvisibleComLogoList = new List<string>();

    public float m_fCmdTimeout = 45f;
    public float m_fShowNetStatusDuring = 8f;
    /// <summary>
    /// 30 * 60 evaluates to 1800, but InitData replaces it unconditionally with
    /// "tuoku_bet_multiple_during", as it does the next two fields.
    /// </summary>
    public float m_fTacoBetMultipleWaitTime = 30 * 60;
    public float m_fTacoBetBelowWaitTime = 30 * 60;
    public float m_fTacoMultiple = 10f;
    public float m_fGetMediaSourceWaitTime = 5f;
    public int m_iBamCmdFailThreshold = 4;
    public int m_iAchievementUpdateRate = 60;
    public int m_iAchievementSaveRate = 5;
    /// <summary>
    /// 60 * 60 * 24 * 8 evaluates to 691200. It is replaced unconditionally by "delete_ad_pic_time"
    /// in InitData.
    /// </summary>
    public double m_dDeleteADPicTime = 60f * 60 * 24 * 8;
    public float m_fJPDelayTime = 10;
    public bool m_isNotFriendCanSendMessage = true;
    public bool m_isInviteMeICanSendMessage = true;
    public float m_fSpinButtonDisableTime = 0.8f;
    public int m_iRecoveryRetryCount = 5;
    public int m_iSampleOfMonitorCount = 10;
    public int m_iSampleOfMonitorEveryMinute = 5;
    public float m_fTimeToJumpFBPublishPermission = 1.4f;
    public string m_sWebRankUrl = string.Empty;
    public float m_fFBBuyRetryDuring = 0.5f;
    public float m_fFlashSalePicWaitTime = 7f;
    public float m_fFlashSalePicWaitTimeInGame = 2f;
    public string m_sFBGameReviewUrl = string.Empty;
    public float m_fSaveEndDataDuringForFB = 20f;
    public float m_fFlashInfoDuringForFB = 10f;
    public int m_iChopsticks = 1001;
    public bool m_isCheckAsset = true;
    public int m_iDownloadConfigRetryMax = 2;
    public int m_iDownloadAssetRamGate_MB = 1024;
    public int m_iAutoCloseWindowInSec = 5;
    /// <summary>
    /// Template with one {0} slot that the matching GetAbout...Url helper fills with a language
    /// name; "about_zalnelin_league_url" replaces it when that key is present. The other template
    /// fields below follow the same pattern.
    /// </summary>
    private string m_sAboutZalneLinLeagueUrl = "https://cdn.example/web/AboutZalneLinLeague/AboutZalneLinLeague_{0}.html";
    private string m_sAboutLeaguePointUrl = "https://cdn.example/web/AboutLeaguePoint/AboutLeaguePoint_{0}.html";
    private string m_sSurveyMonkeyUrl = string.Empty;
    public string m_sSubscriptionRuleUrl = string.Empty;

    public float m_fWaitFBInitCallbackTime = 15f;
    public string m_fishhunter_server = string.Empty;
    public string m_fishhunter_china_server = string.Empty;
    public string m_sOceanKingWebRankUrl = string.Empty;
    public double m_dBindReward = 100000;
    public string m_sAboutArenaUrl = string.Empty;
    public bool m_isPKTournamentOpen = true;
    public int m_iArenaTopbarRankNeighborCount = 5;
    public float m_fDownloadWaitTime = 60f;
    public float m_fDownloadWaitTime_FH = 60f;
    public float m_fFlashSalePageLoadDefaultTextureTime = 7f;
    public float m_fShowPopInterval = 1f;
    public float m_fDelMachinePressTime = 2;
    public bool m_isBigWinPostToFbDefault = true;
    public int m_iFreePassNextTime_Hour = 24; //Default Free Pass next time value...

    public int m_iDownloadBundleNumAtOnce = 3;
    public float m_fViewDownloadSplit = 4f;
    public float m_fFishItemFlashSaleUpdateTime = 180f; //180sec = 3min
    public double m_dFishItemFlashSaleHideTime = 1800f; //30min
    public int m_iFishBagItemLvLimit = 10;
    /// <summary>
    /// Kept at ALLRECORD when the config key is missing or its text fails Enum.Parse.
    /// </summary>
    public FBPostDefaultTick m_FBPostDefaultTick = FBPostDefaultTick.ALLRECORD;
    public string m_fishhunter_pk_server = string.Empty;
    /// <summary>
    /// Per-language message table keyed by language code. It starts as an empty JSON object and is
    /// replaced wholesale by the "fb_post_message" object when that key exists.
    /// </summary>
    public JSON m_sFBPostJS = new JSON();
    /// <summary>
    /// Looks up the device language code in m_sFBPostJS. A code with no entry in the table falls
    /// back to the "en" entry, so a config only needs an English message to cover every device.
    /// </summary>
    public string m_sFBPostMessage
    {
        get
        {
            string lang = LanguageCtrl.Instance.GetDeviceLangCode();
            if (!m_sFBPostJS.fields.ContainsKey(lang))
                lang = "en";

            return m_sFBPostJS.ToString(lang);
        }
    }
    private string m_sAboutBagAndItemsURL = "https://cdn.example/web/AboutBagAndItems/AboutBagAndItems_{0}.html";
    private string m_sAboutDragonRaceURL = "https://cdn.example/web/AboutDragonRace/AboutDragonRace_{0}.html";
    private string m_sAboutFIFAURL = "https://cdn.example/web/AboutFIFA/FIFA_{0}.html";
    private string m_sAboutFishLeagueURL = "https://cdn.example/web/AboutFHLeague/FishLeague_{0}.html";
    private string m_sAboutActivityStoreURL = "https://cdn.example/web/AboutActivityStore/AboutActivityStore_{0}.html";
    /// <summary>
    /// Empty by default, unlike the templates above. GetAboutDailyBonusUrl returns null for as long
    /// as it stays empty.
    /// </summary>
    private string m_sAboutDailyBonusURL = string.Empty;
    private string m_sMonopolyAboutURL = string.Empty;
    private string m_sAboutMeowBossURL = string.Empty;
    /// <summary>
    /// Exact-match country list filled from "disable_guest_login_country" and read by
    /// IsDisableGuestLoginCountry.
    /// </summary>
    public List<string> m_DisableGuestLoginCountryList = new List<string>();
    public int m_iFishTutorialToFishLobbyLvMax = 30;
    //tutorial
    public string m_sTutorialMachineID = "igsHelloDoggy";
    public string m_strFishDeepPath = "fish_deep_path";
    public string m_strDeepLinkGiftCode = string.Empty;
    public bool m_bBeginnersGuideEnable = true;
    /// <summary>
    /// Comma-separated integer weights, one per SceneRandPopEvent index starting at NON; this
    /// string and the three below use the same format. The default of 100 followed by zeros makes
    /// GetScenePopEventIndex return NON every time for that scene.
    /// </summary>
    public string m_strLobbyEventRand = "100,0,0,0,0,0";
    public string m_strFishEventRand = "100,0,0,0,0,0";
    public string m_strGemLobbyEventRand = "100,0,0,0,0,0";
    public string m_strTourEventRand = "100,0,0,0,0,0";
    /// <summary>
    /// Searched by substring in CheckIsFishGuideContry, not split into separate codes.
    /// </summary>
    public string m_strFishGuideContry = string.Empty;
    /// <summary>
    /// Megabyte threshold compared with SystemInfo.systemMemorySize by IsLowEndDevice; a device
    /// exactly at the threshold counts as low-end.
    /// </summary>
    public int m_iLowEndDeviceMemory = 512;
    public string m_sI17GameLoginWebsiteURL = string.Empty;
    public string m_sI17GameMemberWebsiteURL = string.Empty;
    public int m_iUSD_To_RMB = 7;
    public double m_dDragonWheelThreshold = 50;
    /// <summary>
    /// Replaced from "CommitPurchaseWaitforSec" when present; the next field comes from
    /// "CancelPurchaseWaitforSec".
    /// </summary>
    public float m_fWaitForCommit = 1f;                // purchase can receive cancel request after x sec    
    public float m_fPaymentWaitForCancel = 1f;         // wait x sec for cancel request    
    public bool m_InGameCannotOpenInfo = true;         // Whether the black curtain can be closed in the lobby.
    public float m_fGetAdsDelayTime = 40f;
    public bool m_isThirdPartyPicEnable = true;        // IOS platform for popup ads.
    public string m_DirectlySlotId = string.Empty;
    public bool m_SendLogToAppierFlag = true;
    public float m_fMonopolyFlashSaleCDTime = 7200;
    public bool m_bRecvMemoryWarningUnloadResource = true;
    private string m_sAboutMembershipUrl = "https://cdn.example/web/Membership/Membership_{0}.html";

    public int m_iWingRetryMax = 5;
    public string m_sWingAddr = string.Empty;

    /// <summary>
    /// Holds the whole parsed config after InitData. GetJsonData hands out this same object, and
    /// InitData passes it to WaitCtrl and NetCnct.
    /// </summary>
    private JSON argsJS = new JSON();
    /// <summary>
    /// Created with the class, so Instance never returns null. The constructor is public, though,
    /// so code that builds its own ArgsCtrl gets a separate set of defaults that InitData on the
    /// shared instance does not touch.
    /// </summary>
    private static ArgsCtrl s_Instance = new ArgsCtrl();
    public ArgsCtrl()
    {
    }
    public static ArgsCtrl Instance
    {
        get
        {
            return s_Instance;
        }
    }

    /// <summary>
    /// Returns the live config object itself, so any change a caller makes to it is seen by every
    /// other holder of the reference.
    /// </summary>
    public JSON GetJsonData()
    {
        return argsJS;
    }

    /// <summary>
    /// InitData chooses a value from the config text by exact, case-sensitive name. Enum.Parse also
    /// accepts a numeric string, so "1" yields ALLFALSE.
    /// </summary>
    public enum FBPostDefaultTick
    {
        ALLTRUE,
        ALLFALSE,
        ALLRECORD,
    }
    /// <summary>
    /// Sets the night flag from the device's local hour, independent of any config. Hours 18
    /// through 23 and 0 through 4 count as night. At 17:59 Hour is 17, which is not night; 18:00 is
    /// night; 4:59 is night and 5:00 is not. The flag is only recomputed when Init runs again.
    /// </summary>
    public void Init()
    {
        if (System.DateTime.Now.Hour > 17 || System.DateTime.Now.Hour < 5) //Is Ngiht
        {
            m_bIsNight = true;
        }
        else
        {
            m_bIsNight = false;
        }
    }

    /// <summary>
    /// Derives m_isEventStart and m_isNeedToConfirmToDownload from per-channel version strings in
    /// the JSON passed in, not from argsJS. It ignores IsInitDone, so it can run before or after
    /// InitData and as often as needed, and it returns true on every path.
    /// </summary>
    public bool InitDataFromServer(JSON _JsData)
    {
        string vCurrentVer = DeviceInfo.GameRealVersion();
        string _channel = UserData.Instance.m_Channel.ToString();
        // The channel read from UserData is discarded and replaced by the Apk enum name, so both
        // lookups below always use the key "Apk" whatever the user's channel is.
        _channel = ArkLog.Channel.Apk.ToString(); //CFG305 自有APK不會送channel

        JSON _event_start_version_js = _JsData.ToJSON("event_start_version");
        // An empty string for the channel entry, whether the key is missing or the value is blank,
        // hides the event. Otherwise the flag is true when BaseFunc.CompareVersion of the current
        // version against the configured one returns zero or less.
        if (_event_start_version_js.ToString(_channel) != string.Empty)  // event go baseon server config
        {
            m_isEventStart = BaseFunc.CompareVersion(vCurrentVer, _event_start_version_js.ToString(_channel)) <= 0; // client More than server list or equal to.
        }
        else
        {
            m_isEventStart = false; // PM suggest is hidden.
        }


        //download config hidden.
        JSON _need_to_confirm_download_js = _JsData.ToJSON("confirm_to_download_version_above");
        if (_need_to_confirm_download_js.ToString(_channel) != string.Empty)
        {
            // Uses the opposite comparison to the one above, true when CompareVersion returns zero
            // or more. A result of exactly zero therefore satisfies both this test and the one for
            // m_isEventStart.
            m_isNeedToConfirmToDownload = BaseFunc.CompareVersion(vCurrentVer, _need_to_confirm_download_js.ToString(_channel)) >= 0;
        }
        else
        {
            m_isNeedToConfirmToDownload = false; // if nothing default give none
        }


        return true;
    }
    /// <summary>
    /// Convenience overload for a finished download. It passes the response text on, with sTag and
    /// downloadFailFun forwarded unchanged.
    /// </summary>
    public bool InitData(WWW vDataWWW, string sTag = "", Downloader.BoolDataHandlerDelegate downloadFailFun = null)
    {
        return InitData(vDataWWW.text, sTag, downloadFailFun);
    }
    /// <summary>
    /// Copies the config text onto the fields once. A second call logs and returns false without
    /// changing anything. Keys read without a ContainsKey check always overwrite the field with
    /// whatever the JSON accessor yields, so their defaults do not survive a missing key. Guarded
    /// keys keep the default. If anything throws partway, fields assigned before the throw keep
    /// their new values and later ones keep their old values. The instance is still marked
    /// initialised, LogCtrl is not notified, and false is returned.
    /// </summary>
    public bool InitData(string sText, string sTag = "", Downloader.BoolDataHandlerDelegate downloadFailFun = null)
    {
        try
        {
            if (IsInitDone)
            {
                Debug.Log("ArgsCtrl Already Inited");
                return false;
            }

            string vCurrentVer = DeviceInfo.GameRealVersion();
            string _channel = UserData.Instance.m_Channel.ToString();
            _channel = ArkLog.Channel.Apk.ToString(); //CFG305 自有APK不會送channel

            // Assigning the raw text here is what every read below draws from; the rest of the
            // method only reads from argsJS.
            argsJS.serialized = sText;
            m_sPostUrl = argsJS.ToString("facebook_post_url");
            m_sPostUrltc = argsJS.ToString("facebook_post_url_tc");
            m_sReportUrl = argsJS.ToString("report_url");
            m_sFanPageUrl = argsJS.ToString("fanpage_url");
            m_sCheckReportUrl = argsJS.ToString("check_report_url");

            m_fCmdTimeout = argsJS.ToFloat("cmd_time");
            m_fShowNetStatusDuring = argsJS.ToFloat("show_net_status_during");
            // WaitCtrl gets the config only if MonoRef already exists when this runs; otherwise
            // this call skips it. NetCnct receives it unconditionally.
            if (WaitCtrl.MonoRef != null)
                WaitCtrl.MonoRef.InitData(argsJS);
            NetCnct.Instance.InitConfigData(argsJS);

            // Read without a presence check. Each entry is logged and appended with no
            // deduplication.
            string[] sInvisibleComLogoList = argsJS.ToArray<string>("no_show_logo_area");
            for (int i = 0; i < sInvisibleComLogoList.Length; i++)
            {
                Debug.Log(sInvisibleComLogoList[i]);
                m_sInvisibleComLogoList.Add(sInvisibleComLogoList[i]);
            }


            m_fTacoMultiple = argsJS.ToFloat("tuoku_bet_multiple");
            m_fTacoBetMultipleWaitTime = argsJS.ToFloat("tuoku_bet_multiple_during");
            m_fTacoBetBelowWaitTime = argsJS.ToFloat("tuoku_bet_below_during");
            // A ContainsKey guard like this one means the field's built-in default survives when
            // the key is absent; most keys below follow this pattern.
            if (argsJS.fields.ContainsKey("get_media_source_wait_time"))
            {
                m_fGetMediaSourceWaitTime = argsJS.ToFloat("get_media_source_wait_time");
            }
            m_iHRCUnlockLv = argsJS.ToInt("hrc_unlock_lv");

            m_iBamCmdFailThreshold = argsJS.ToInt("ban_cmd_fail_threshold");
            m_isPostDialog = argsJS.ToBoolean("post_dialog");

            m_iAchievementUpdateRate = argsJS.ToInt("achievement_update_rate");
            m_iAchievementSaveRate = argsJS.ToInt("achievement_save_rate");

            //未抽取說明 角色資料中的地區才顯示
            m_isShowRankingLimit = argsJS.ToBoolean("show_ranking_limit");
            m_fLobbyAchievementHUDSpacingTime = argsJS.ToFloat("lobby_achievement_hud_space_time");
            m_fLobbyAchievementHUDDisappearTime = argsJS.ToFloat("lobby_achievement_hud_disappear_time");

            m_fMachineAchievementHUDSpacingTime = argsJS.ToFloat("machine_achievement_hud_space_time");
            m_fMachineAchievementHUDDisappearTime = argsJS.ToFloat("machine_achievement_hud_disappear_time");
            m_isDisplayAchievement = argsJS.ToBoolean("is_display_achievement");
            m_sPatchUrl_TS = argsJS.ToString("patch_url_ts");
            m_sPatchUrl_S3 = argsJS.ToString("patch_url_s3");

            m_dDeleteADPicTime = argsJS.ToDouble("delete_ad_pic_time");
            m_isCNMustGoProxy = argsJS.ToBoolean("cn_must_go_proxy");
            m_cnAstConfigJS = argsJS.ToJSON("cn_asset_site");
            m_isTacoCallBuyCoinCallResale = argsJS.ToBoolean("taco_call_buycoin_call_resale");

            m_fJPDelayTime = argsJS.ToFloat("jp_count_delaytime");
            m_isNotFriendCanSendMessage = argsJS.ToBoolean("is_not_friend_can_send_message");
            m_isInviteMeICanSendMessage = argsJS.ToBoolean("is_invite_me_i_can_send_message");

            m_fJackpotWinnerHUDStayTime = argsJS.ToFloat("jackpot_winner_hud_staytime");
            m_isUsingLocalNotification = argsJS.ToBoolean("is_using_local_notification");
            m_isUsingPlayerComeBackLocalNotification = argsJS.ToBoolean("is_using_player_come_back_local_notification");
            m_fSpinButtonDisableTime = argsJS.ToFloat("ati_button_disable_time");

            m_iRecoveryRetryCount = argsJS.ToInt("ati_recovery_retry_count");
            m_isRecoveryRetryCountResetWhenRecoverySuccess = argsJS.ToBoolean("ati_recovery_reset_when_recovery_success");
            m_isCheckATIMD5 = argsJS.ToBoolean("ati_check_file");
            m_isRecordATIMD5 = argsJS.ToBoolean("ati_record_file");
            m_isThreeInOnePopUp = argsJS.ToBoolean("threeinone_popup");

            m_iSampleOfMonitorCount = argsJS.ToInt("sample_of_monitor_count");
            m_fTimeToJumpFBPublishPermission = argsJS.ToFloat("time_to_jump_fb_publish_permission");

            m_isMachineCreateFailDelData = argsJS.ToBoolean("machine_create_fail_del_data");
            m_sWebRankUrl = argsJS.ToString("web_rank_url");
            m_isRemindBind = argsJS.ToBoolean("is_remind_bind");
            m_isFacebookInviteRewardTag = argsJS.ToBoolean("is_facebook_invite_reward_tag");
            m_fFBBuyRetryDuring = argsJS.ToFloat("fb_buy_retry_during");
            m_iFBBuyRetryMax = argsJS.ToInt("fb_buy_retry_max");
            m_iMaxVPPoint = argsJS.ToInt("max_vp_point");
            m_fSaveEndDataDuringForFB = argsJS.ToFloat("save_end_data_during_for_fb");
            m_fFlashInfoDuringForFB = argsJS.ToFloat("flash_info_during_for_fb");
            m_isFacebookInviteFriend = argsJS.ToBoolean("is_facebook_invite_friend");
            m_iChopsticks = argsJS.ToInt("chopsticks");
            m_isCheckAsset = argsJS.ToBoolean("is_check_asset");

            m_isCheckCheat = argsJS.ToBoolean("is_check_cheat");
            m_isWarningCheat = argsJS.ToBoolean("is_warning_cheat");
            m_fCheckBetInterval = argsJS.ToFloat("check_bet_Interval");

            // Guarded, so a config without this key keeps the default of 2 retries.
            if (argsJS.fields.ContainsKey("download_config_retry_max"))
            {
                m_iDownloadConfigRetryMax = argsJS.ToInt("download_config_retry_max");
            }

            m_isShowBindEmailBtn = argsJS.ToBoolean("is_show_bind_email_btn");

            if (argsJS.fields.ContainsKey("auto_close_window_in_sec"))
            {
                m_iAutoCloseWindowInSec = argsJS.ToInt("auto_close_window_in_sec");
            }

            m_isTotalRankTabShow = argsJS.ToBoolean("is_total_rank_tab_show");

            if (argsJS.fields.ContainsKey("about_zalnelin_league_url"))
            {
                m_sAboutZalneLinLeagueUrl = argsJS.ToString("about_zalnelin_league_url");
            }
            if (argsJS.fields.ContainsKey("about_league_point_url"))
            {
                m_sAboutLeaguePointUrl = argsJS.ToString("about_league_point_url");
            }
            if (argsJS.fields.ContainsKey("about_bag_and_items_url"))
            {
                m_sAboutBagAndItemsURL = argsJS.ToString("about_bag_and_items_url");
            }
            if (argsJS.fields.ContainsKey("about_dragon_race_url"))
            {
                m_sAboutDragonRaceURL = argsJS.ToString("about_dragon_race_url");
            }
            if (argsJS.fields.ContainsKey("about_activity_store_url"))
            {
                m_sAboutActivityStoreURL = argsJS.ToString("about_activity_store_url");
            }
            if (argsJS.fields.ContainsKey("about_fifa_url"))
            {
                m_sAboutFIFAURL = argsJS.ToString("about_fifa_url");
            }
            if (argsJS.fields.ContainsKey("about_fish_league_url"))
            {
                m_sAboutFishLeagueURL = argsJS.ToString("about_fish_league_url");
            }
            if (argsJS.fields.ContainsKey("subscription_rule_url"))
            {
                m_sSubscriptionRuleUrl = argsJS.ToString("subscription_rule_url");
            }

            // Only this key can turn the PK tournament off; without it the default true stays.
            if (argsJS.fields.ContainsKey("is_PKTournament_Open"))
            {
                m_isPKTournamentOpen = argsJS.ToBoolean("is_PKTournament_Open");
            }

            if (argsJS.fields.ContainsKey("about_daily_bonus_url"))
            {
                m_sAboutDailyBonusURL = argsJS.ToString("about_daily_bonus_url");
            }

            if (argsJS.fields.ContainsKey("fishhunter_server"))
            {
                m_fishhunter_server = argsJS.ToString("fishhunter_server");
            }

            if (argsJS.fields.ContainsKey("fishhunter_china_server"))
            {
                m_fishhunter_china_server = argsJS.ToString("fishhunter_china_server");
            }

            if (argsJS.fields.ContainsKey("oceanking_web_rank_url"))
            {
                m_sOceanKingWebRankUrl = argsJS.ToString("oceanking_web_rank_url");
            }

            if (argsJS.fields.ContainsKey("arena_topbar_rank_neighbor_count"))
            {
                m_iArenaTopbarRankNeighborCount = argsJS.ToInt("arena_topbar_rank_neighbor_count");
            }

            if (argsJS.fields.ContainsKey("bind_reward"))
            {
                m_dBindReward = argsJS.ToDouble("bind_reward");
            }

            if (argsJS.fields.ContainsKey("about_arena_url"))
            {
                m_sAboutArenaUrl = argsJS.ToString("about_arena_url");
            }

            if (argsJS.fields.ContainsKey("wait_time_download"))
            {
                m_fDownloadWaitTime = argsJS.ToFloat("wait_time_download");
            }
            if (argsJS.fields.ContainsKey("wait_time_download_fh"))
            {
                m_fDownloadWaitTime_FH = argsJS.ToFloat("wait_time_download_fh");
            }
            if (argsJS.fields.ContainsKey("show_pop_interval"))
            {
                m_fShowPopInterval = argsJS.ToFloat("show_pop_interval");
            }
            if (argsJS.fields.ContainsKey("show_JP_interval"))
            {
                m_fShowJPInterval = argsJS.ToFloat("show_JP_interval");
            }
            if (argsJS.fields.ContainsKey("del_machine_press_time"))
            {
                m_fDelMachinePressTime = argsJS.ToFloat("del_machine_press_time");
            }
            if (argsJS.fields.ContainsKey("free_pass_next_time_hr"))
            {
                m_iFreePassNextTime_Hour = argsJS.ToInt16("free_pass_next_time_hr");
            }
            if (argsJS.fields.ContainsKey("download_bundle_at_once"))
            {
                m_iDownloadBundleNumAtOnce = argsJS.ToInt("download_bundle_at_once");
            }
            // The inner try keeps a bad value here from reaching the outer catch. A failed parse
            // is logged, m_FBPostDefaultTick stays as it was, and the rest of InitData carries on.
            if (argsJS.fields.ContainsKey("fb_post_setting_ALLTRUE_or_ALLFALSE_or_ALLRECORD"))
            {
                string sData = argsJS.ToString("fb_post_setting_ALLTRUE_or_ALLFALSE_or_ALLRECORD");
                try
                {
                    m_FBPostDefaultTick = (FBPostDefaultTick)Enum.Parse(typeof(FBPostDefaultTick), sData);
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                }
            }
            if (argsJS.fields.ContainsKey("view_download_split"))
            {
                m_fViewDownloadSplit = argsJS.ToFloat("view_download_split");
            }
            // Replaces the whole message table, so languages missing from the new object fall back
            // to "en" in m_sFBPostMessage.
            if (argsJS.fields.ContainsKey("fb_post_message"))
            {
                m_sFBPostJS = argsJS.ToJSON("fb_post_message");
            }
            if (argsJS.fields.ContainsKey("fishhunter_pk_server"))
            {
                m_fishhunter_pk_server = argsJS.ToString("fishhunter_pk_server");
            }
            // Only assigned when the key exists, which is why m_LoadingTextureUrlAry can remain
            // null after a successful load.
            if (argsJS.fields.ContainsKey("loading_texture_url"))
            {
                m_LoadingTextureUrlAry = argsJS.ToArray<string>("loading_texture_url");
            }
            //tutorial
            if (argsJS.fields.ContainsKey("fish_tutorial_to_fish_lobby"))
            {
                m_iFishTutorialToFishLobbyLvMax = argsJS.ToInt("fish_tutorial_to_fish_lobby");
            }
            if (argsJS.fields.ContainsKey("fish_item_flash_ingame_update_time"))
            {
                m_fFishItemFlashSaleUpdateTime = argsJS.ToFloat("fish_item_flash_ingame_update_time");
            }
            if (argsJS.fields.ContainsKey("fish_item_flash_ingame_hide_time"))
            {
                m_dFishItemFlashSaleHideTime = argsJS.ToDouble("fish_item_flash_ingame_hide_time");
            }
            if (argsJS.fields.ContainsKey("fish_bag_item_lv_limit"))
            {
                m_iFishBagItemLvLimit = argsJS.ToInt("fish_bag_item_lv_limit");
            }
            if (argsJS.fields.ContainsKey("tutorial_machine_id"))
            {
                m_sTutorialMachineID = argsJS.ToString("tutorial_machine_id");
            }
            if (argsJS.fields.ContainsKey("fb_login_fail_delete_permission"))
            {
                m_bIsFbLoginFailDeletePermission = argsJS.ToBoolean("fb_login_fail_delete_permission");
            }
            if (argsJS.fields.ContainsKey("beginners_guide_enable"))
            {
                m_bBeginnersGuideEnable = argsJS.ToBoolean("beginners_guide_enable");
            }
            // Unlike the other guarded keys, a missing key here explicitly clears the flag instead
            // of leaving the field as it was.
            if (argsJS.fields.ContainsKey("random_pop_enable"))
            {
                m_bIsEnableRandomPopEvent = argsJS.ToBoolean("random_pop_enable");
            }
            else m_bIsEnableRandomPopEvent = false;

            if (argsJS.fields.ContainsKey("random_event_lobby_chance"))
            {
                m_strLobbyEventRand = argsJS.ToString("random_event_lobby_chance");
            }
            if (argsJS.fields.ContainsKey("random_event_gemcenter_chance"))
            {
                m_strGemLobbyEventRand = argsJS.ToString("random_event_gemcenter_chance");
            }
            if (argsJS.fields.ContainsKey("random_event_tournament_chance"))
            {
                m_strTourEventRand = argsJS.ToString("random_event_tournament_chance");
            }
            if (argsJS.fields.ContainsKey("random_event_fishlobby_chance"))
            {
                m_strFishEventRand = argsJS.ToString("random_event_fishlobby_chance");
            }
            if (argsJS.fields.ContainsKey("fish_guide_contry"))
            {
                m_strFishGuideContry = argsJS.ToString("fish_guide_contry");
            }
            // Both reads are unconditional, so a config without these keys still assigns whatever
            // the accessor returns.
            m_bIsBHD = argsJS.ToBoolean("is_birthday");
            m_bIsInGameCommunityOpen = argsJS.ToBoolean("is_ingame_community_open_android");
            if (argsJS.fields.ContainsKey("low_end_device_memory"))
            {
                m_iLowEndDeviceMemory = argsJS.ToInt("low_end_device_memory");
            }

            if (argsJS.fields.ContainsKey("i17game_login_website_url"))
            {
                m_sI17GameLoginWebsiteURL = argsJS.ToString("i17game_login_website_url");
            }

            if (argsJS.fields.ContainsKey("i17game_member_website_url"))
            {
                m_sI17GameMemberWebsiteURL = argsJS.ToString("i17game_member_website_url");
            }

            if (argsJS.fields.ContainsKey("usd_to_rmb"))
            {
                m_iUSD_To_RMB = argsJS.ToInt("usd_to_rmb");
            }

            if (argsJS.fields.ContainsKey("dragon_wheel_threshold"))
            {
                m_dDragonWheelThreshold = argsJS.ToDouble("dragon_wheel_threshold");
            }

            if (argsJS.fields.ContainsKey("CommitPurchaseWaitforSec"))
            {
                m_fWaitForCommit = argsJS.ToFloat("CommitPurchaseWaitforSec");
            }

            if (argsJS.fields.ContainsKey("CancelPurchaseWaitforSec"))
            {
                m_fPaymentWaitForCancel = argsJS.ToFloat("CancelPurchaseWaitforSec");
            }

            if (argsJS.fields.ContainsKey("AppHolidayKind"))
            {
                string _AppHolidayKind = argsJS.ToString("AppHolidayKind");
                // Only the exact text "xmas" sets the flag. Any other value or a missing key
                // leaves it as it was, and nothing in this class sets it back to false.
                if (_AppHolidayKind == "xmas")
                    m_bIsXmas = true;
            }

            if (argsJS.fields.ContainsKey("ingame_cannot_open_info"))
            {
                m_InGameCannotOpenInfo = argsJS.ToBoolean("ingame_cannot_open_info");
            }

            if (argsJS.fields.ContainsKey("cn_ask_network"))
            {
                m_CnAskNetwork = argsJS.ToBoolean("cn_ask_network");
            }

            if (argsJS.fields.ContainsKey("third_party_pic_enable"))
            {
                m_isThirdPartyPicEnable = argsJS.ToBoolean("third_party_pic_enable");
            }

            /////////// country filter for guest login /////////////
            string[] _disable_guest_login_contry = argsJS.ToArray<string>("disable_guest_login_country");
            for (int i = 0; i < _disable_guest_login_contry.Length; i++)
            {
                m_DisableGuestLoginCountryList.Add(_disable_guest_login_contry[i]);
            }

            if (argsJS.fields.ContainsKey("get_ads_delay_time"))
            {
                m_fGetAdsDelayTime = argsJS.ToFloat("get_ads_delay_time");
            }


            if (argsJS.fields.ContainsKey("send_log_to_appier"))
            {
                m_SendLogToAppierFlag = argsJS.ToBoolean("send_log_to_appier");
            }

            if (argsJS.fields.ContainsKey("about_monopoly_url"))
            {
                m_sMonopolyAboutURL = argsJS.ToString("about_monopoly_url");
            }
            if (argsJS.fields.ContainsKey("about_meow_boss_url"))
            {
                m_sAboutMeowBossURL = argsJS.ToString("about_meow_boss_url");
            }

            if (argsJS.fields.ContainsKey("about_survey_monkey_url"))
            {
                m_sSurveyMonkeyUrl = argsJS.ToString("about_survey_monkey_url");
            }

            if (argsJS.fields.ContainsKey("monopoly_flashsale_cd"))
            {
                m_fMonopolyFlashSaleCDTime = argsJS.ToFloat("monopoly_flashsale_cd"); //CD time for show Monopoly flashsale.
            }


            if (argsJS.fields.ContainsKey("lowmemory_unload_unuse"))
            {
                m_bRecvMemoryWarningUnloadResource = argsJS.ToBoolean("lowmemory_unload_unuse"); //Receive Memory Warning and release unused memory.
            }

            if (argsJS.fields.ContainsKey("can_use_local_fb_info_login"))
            {
                m_isCanUseLocalFbInfoLogin = argsJS.ToBoolean("can_use_local_fb_info_login");
            }

            if (argsJS.fields.ContainsKey("about_membership_url"))
            {
                m_sAboutMembershipUrl = argsJS.ToString("about_membership_url");
            }

            if (argsJS.fields.ContainsKey("wing_addr"))
            {
                m_sWingAddr = argsJS.ToString("wing_addr");
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
            // Marking the instance done even on failure means later InitData calls return false at
            // the guard instead of retrying the parse.
            m_bIsInitDone = true;
            return false;
        }
        m_bIsInitDone = true;
        // Reached only on success, after the flag is set, so the partner event is sent at most
        // once per completed load.
        LogCtrl.Instance.SendArgsConfigDownloadCompleteEventToParner();
        return true;
    }
    public bool IsLowEndDevice
    {
        get
        {
            // systemMemorySize is reported in megabytes. With the default of 512, a 512 MB device
            // is low-end and a 1024 MB device is not. The threshold is read through Instance
            // rather than this object.
            return SystemInfo.systemMemorySize <= Instance.m_iLowEndDeviceMemory;
        }
    }
    /// <summary>
    /// Puts the language into the {0} slot of the template, using "ENGLISH" when the language is
    /// null or empty. The arena template defaults to empty, and string.Format on an empty template
    /// yields an empty string, so an unconfigured page gives "" rather than null.
    /// </summary>
    public string GetAboutArenaUrl(string strLanguege)
    {
        if (string.IsNullOrEmpty(strLanguege))
        {
            return string.Format(m_sAboutArenaUrl, "ENGLISH");
        }
        return string.Format(m_sAboutArenaUrl, strLanguege);
    }

    /// <summary>
    /// Same substitution with a built-in default template, so it returns a usable address even when
    /// the config omits the key.
    /// </summary>
    public string GetAboutZalneLinLeagueUrl(string strLanguege)
    {
        if (string.IsNullOrEmpty(strLanguege))
        {
            return string.Format(m_sAboutZalneLinLeagueUrl, "ENGLISH");
        }
        return string.Format(m_sAboutZalneLinLeagueUrl, strLanguege);
    }

    public string GetAboutLeaguePointUrl(string strLanguege)
    {
        if (string.IsNullOrEmpty(strLanguege))
        {
            return string.Format(m_sAboutLeaguePointUrl, "ENGLISH");
        }
        return string.Format(m_sAboutLeaguePointUrl, strLanguege);
    }

    /// <summary>
    /// The MeowBoss template defaults to empty, so this returns "" until "about_meow_boss_url" is
    /// configured.
    /// </summary>
    public string GetAboutMeowBossUrl(string strLanguege)
    {
        if (string.IsNullOrEmpty(strLanguege))
        {
            return string.Format(m_sAboutMeowBossURL, "ENGLISH");
        }
        return string.Format(m_sAboutMeowBossURL, strLanguege);
    }

    public string GetAboutBagAndItemsUrl(string strLanguage)
    {
        if (string.IsNullOrEmpty(strLanguage))
        {
            return string.Format(m_sAboutBagAndItemsURL, "ENGLISH");
        }
        return string.Format(m_sAboutBagAndItemsURL, strLanguage);
    }

    public string GetAboutDragonRaceUrl(string strLanguage)
    {
        if (string.IsNullOrEmpty(strLanguage))
        {
            return string.Format(m_sAboutDragonRaceURL, "ENGLISH");
        }
        return string.Format(m_sAboutDragonRaceURL, strLanguage);
    }

    public string GetAboutActivityStoreUrl(string strLanguage)
    {
        if (string.IsNullOrEmpty(strLanguage))
        {
            return string.Format(m_sAboutActivityStoreURL, "ENGLISH");
        }
        return string.Format(m_sAboutActivityStoreURL, strLanguage);
    }

    /// <summary>
    /// The Monopoly template also defaults to empty and gives "" until "about_monopoly_url" is set.
    /// </summary>
    public string GetAboutMonopolyUrl(string strLanguage)
    {
        if (string.IsNullOrEmpty(strLanguage))
        {
            return string.Format(m_sMonopolyAboutURL, "ENGLISH");
        }
        return string.Format(m_sMonopolyAboutURL, strLanguage);
    }
    public string GetAboutFIFAUrl(string strLanguage)
    {
        if (string.IsNullOrEmpty(strLanguage))
        {
            return string.Format(m_sAboutFIFAURL, "ENGLISH");
        }
        return string.Format(m_sAboutFIFAURL, strLanguage);
    }
    public string GetAboutFishLeagueUrl(string strLanguage)
    {
        if (string.IsNullOrEmpty(strLanguage))
        {
            return string.Format(m_sAboutFishLeagueURL, "ENGLISH");
        }
        return string.Format(m_sAboutFishLeagueURL, strLanguage);
    }
    /// <summary>
    /// Unlike the sibling helpers, it checks the template before the language and returns null
    /// rather than "" when no daily bonus page is configured. Callers must handle null.
    /// </summary>
    public string GetAboutDailyBonusUrl(string strLanguage)
    {
        if (string.IsNullOrEmpty(m_sAboutDailyBonusURL))
        {
            return null;
        }
        if (string.IsNullOrEmpty(strLanguage))
        {
            return string.Format(m_sAboutDailyBonusURL, "ENGLISH");
        }
        return string.Format(m_sAboutDailyBonusURL, strLanguage);
    }
    public string GetAboutMembershipUrl(string strLanguege)
    {
        if (string.IsNullOrEmpty(strLanguege))
        {
            return string.Format(m_sAboutMembershipUrl, "ENGLISH");
        }
        return string.Format(m_sAboutMembershipUrl, strLanguege);
    }
    /// <summary>
    /// Returns false when the list is empty or the country is null or empty. Otherwise it returns
    /// true only when the country is not in the list, by exact, case-sensitive match. With the list
    /// holding "CN", "TW" gives true and "CN" gives false.
    /// </summary>
    public bool IsVisibleCounrtry(string sCountry)
    {
        if (m_sInvisibleComLogoList.Count == 0 || string.IsNullOrEmpty(sCountry))
            return false;

        return !m_sInvisibleComLogoList.Contains(sCountry);
    }
    /// <summary>
    /// Each value is the position of its weight in the comma-separated rand strings. MAX is not
    /// selectable: any chosen index at or beyond it becomes NON.
    /// </summary>
    public enum SceneRandPopEvent
    {
        NON = 0,                //不出現, also used in MeowBoss.
        LOBBY_CHOSICE = 1,      //大廳 選擇Pop, also used in MeowBoss
        FISH_CHOSICE = 2,       //深海 選擇Pop 
        MYSTERY_STORE = 3,      //寶石Pop 
        FLASH_SALE = 4,         //60 Graden Pop 
        MONTH_CARD = 5,         //月卡bonus Pop 
        MAX = 6,
    }
    /// <summary>
    /// Picks the weight string from the scene transition recorded by LoadSceneManager, then makes a
    /// weighted random choice of a pop-up index. Any transition without a weight string, or a
    /// string whose weights sum to zero, gives NON.
    /// </summary>
    public SceneRandPopEvent GetScenePopEventIndex()
    {
        SceneState _lastState = LoadSceneManager.Instance.LastState;
        SceneState _nowState = LoadSceneManager.Instance.NowState;
        string _RandPercent = string.Empty;
        // Only four transitions have weights: Lobby from anywhere but Login, GameCenterLobby from
        // Lobby, TournamentCenter from Lobby, and FishHunterLobby from FishHunter. Arriving at
        // Lobby from Login falls through and leaves _RandPercent empty.
        if (_nowState == SceneState.Lobby && _lastState != SceneState.Login)
        {
            _RandPercent = m_strLobbyEventRand;
        }
        else if (_nowState == SceneState.GameCenterLobby && _lastState == SceneState.Lobby)
        {
            _RandPercent = m_strGemLobbyEventRand;
        }
        else if (_nowState == SceneState.TournamentCenter && _lastState == SceneState.Lobby)
        {
            _RandPercent = m_strTourEventRand;
        }
        else if (_nowState == SceneState.FishHunterLobby && _lastState == SceneState.FishHunter)
        {
            _RandPercent = m_strFishEventRand;
        }

        int _value = 0;
        if (!string.IsNullOrEmpty(_RandPercent))
        {
            string[] strArray = _RandPercent.Split(',');
            if (strArray != null && strArray.Length > 0)
            {

                int[] sterController = new int[strArray.Length];
                int _sum = 0;
                int _Rand = 0;
                for (int i = 0; i < strArray.Length; i++)
                {
                    // Convert.ToInt16 throws on a non-numeric or empty entry, as from a trailing
                    // comma, and nothing in this method catches it, so a malformed config string
                    // propagates to the caller.
                    sterController[i] = Convert.ToInt16(strArray[i]);
                    _sum += sterController[i];
                }

                if (_sum > 0)
                {
                    // The int overload of Random.Range excludes its upper bound, so _Rand runs
                    // from 0 to _sum - 1.
                    _Rand = UnityEngine.Random.Range(0, _sum);
                    int _maxvalue = 0;
                    for (int i = 0; i < sterController.Length; i++)
                    {
                        _maxvalue += sterController[i];
                        // Takes the first index whose running total exceeds _Rand, so a zero
                        // weight can never be chosen. With "50,0,30,20" the sum is 100: a draw of
                        // 0-49 gives 0 (NON), 50-79 gives 2 (FISH_CHOSICE), and 80-99 gives 3
                        // (MYSTERY_STORE).
                        if (_maxvalue > _Rand)
                        {
                            _value = i;
                            break;
                        }
                    }
                }
            }
        }

        // A weight in the seventh position or later would produce an index of 6 or more, which
        // maps to NON instead of an undefined enum value.
        return (SceneRandPopEvent)(_value >= (int)SceneRandPopEvent.MAX ? SceneRandPopEvent.NON : (SceneRandPopEvent)_value);
    }
    /// <summary>
    /// Returns true when the country text occurs anywhere in m_strFishGuideContry, so with "TW,HK"
    /// both "HK" and a fragment such as "K" match. An empty argument matches, because IndexOf of an
    /// empty string returns 0. A null argument throws ArgumentNullException, but only once the
    /// config string is non-empty.
    /// </summary>
    public bool CheckIsFishGuideContry(string strContry)
    {
        if (string.IsNullOrEmpty(m_strFishGuideContry))
        {
            return false;
        }

        return m_strFishGuideContry.IndexOf(strContry) != -1;
    }
    /// <summary>
    /// Exact, case-sensitive membership test. It returns false when the list is empty or the
    /// country is null or empty, so guest login stays open by default.
    /// </summary>
    public bool IsDisableGuestLoginCountry(string _country)
    {
        if (m_DisableGuestLoginCountryList.Count == 0 || string.IsNullOrEmpty(_country))
            return false;

        return m_DisableGuestLoginCountryList.Contains(_country);
    }
}
