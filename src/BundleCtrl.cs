/*
 * Loads and unloads Unity asset bundles for one shared instance, scene by scene.
 * ChangeBundleToTargetScene picks language-specific bundle variants, builds an unload list and a
 * load list for the target scene, and runs SwitchBundle, which unloads first and loads a frame
 * later. LoadAstBundle starts one download coroutine for each bundle not already held. LoadDone
 * and GetLoadRate report progress from shared counters and the live request list. Loaded bundles
 * are keyed by local URL, and AddData links asset file names to those URLs, so GetResObject and
 * GetUIAtlas can pull assets out of bundles after trying Resources first and cache what they get.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using Ark;

public class BundleCtrl
{
	/// <summary>
	/// Created when the class is first used, so Instance is never null and every caller shares the
	/// same dictionaries, counters and coroutines.
	/// </summary>
	static BundleCtrl s_instance = new BundleCtrl();
	public static BundleCtrl Instance
	{
		get
		{
			return s_instance;
		}
	}

    /// <summary>
    /// Each value is an index into m_sBundleAry, so the enum and the array must keep the same order
    /// and length. Adding a bundle means appending to both at the same position.
    /// </summary>
    enum BUNDLE_NAME
    {
        achievement                     = 0,
        machine_small_icon              = 1,           
        machine_icon_en                 = 2,            
        machine_large_icon_en           = 3,      
        machine_choosebet_pic           = 4,    
        hrc_bg                          = 5,                     
        roulette                        = 6,                   
        hrc_icon                        = 7,                 
        common_us_atlas                 = 8,  
        common_cht_atlas                = 9,
        common_jp_atlas                 = 10,
        common_chs_atlas                = 11,
        lobby_iconlogo_us_atlas         = 12,
        daily_bonus_sicbo               = 13,
        passcard_atlas                  = 14,
        jackpot_atlas                   = 15,
        flash_sale                      = 16,
        jp_mini_game                    = 17,
        pk_msg                          = 18,
        pk_lobby                        = 19,
        gem_center_baner                = 20,
        hrc_lobby_jackpot               = 21,
        gamecenter                      = 22,
        fish_hunter_sale                = 23,
        topbar_jackpot_effect           = 24,
        scratch_card                    = 25,
        jackpot_win                     = 26,
        special_effect                  = 27,
        event_daily_mission             = 28,
        fish_hunter_mission_roulette    = 29,
        event_mystery_store             = 30,
        fh_pk_msg                       = 31,
        items_bag                       = 32,
        event_piggy                     = 33,
        event_dragon_boat               = 34,
        fish_hunter_obj                 = 35,
        event_fifa                      = 36,
        fish_lobby_message              = 37,
        ingame_community                = 38,
        fish_msg                        = 39,
        arena_detail                    = 40,
        scratch_lottery_detail          = 41,
        event_activity_mission          = 42,
        machine_icon_ja                 = 43,
        machine_large_icon_ja           = 44,
        lobby_iconlogo_ja_atlas         = 45,
        group_competition               = 46,
        fish_hunter_cachapon            = 47,
        event_activity_store            = 48,
        golden_mario_game_message       = 49,
        purchase_game_jackpot           = 50,
        fish_hunter_reward_page         = 51,
        event_announcement              = 52,
        fish_hunter_fish_boat           = 53,
        event_monopoly                  = 54,
        common_fish_us_atlas            = 55,
        common_fish_cht_atlas           = 56,
        common_fish_jp_atlas            = 57,
        common_fish_chs_atlas           = 58,
        jackpot_atlantis                = 59,
        event_battle_pass_activity_mission = 60,
        treasure_map                    = 61,
        machine_icon_vn                 = 62,
        machine_large_icon_vn           = 63,
        lobby_iconlogo_vn_atlas         = 64,
        common_vn_atlas                 = 65,
        common_fish_vn_atlas            = 66,
        meow_boss                       = 67,
        player_birthday                 = 68,
        fish_hunter_flash_taco2         = 69,
    }
    /// <summary>
    /// Supplies the file names behind BUNDLE_NAME, and GetBundleNameAry adds ".assetbundle" to
    /// them. The file name comes from this array, not from the enum name. For example,
    /// common_chs_atlas is index 11, which resolves to "common_cht(sim)_atlas.assetbundle".
    /// </summary>
    private string[] m_sBundleAry = new string[]
    {   
        "achievement",
        "machine_small_icon",  
        "machine_icon_en",   
        "machine_large_icon_en",
        "machine_choosebet_pic",
        "hrc_bg",               
        "roulette",              
        "hrc_icon",            
        "common_us_atlas",     
        "common_cht_atlas",
        "common_jp_atlas",
        "common_cht(sim)_atlas",
        "lobby_iconlogo_us_atlas",
        "daily_bonus_sicbo",  
        "passcard_atlas",
        "jackpot_atlas",
        "flash_sale",
        "jp_mini_game",
        "pk_msg",
        "pk_lobby",
        "gem_center_baner",
        "hrc_lobby_jackpot",
        "gamecenter",
        "fish_hunter_sale",
        "topbar_jackpot_effect",
        "scratch_card",
        "jackpot_win",
        "special_effect", 
        "event_daily_mission",
        "fish_hunter_mission_roulette",
        "event_mystery_store",
        "fh_pk_msg",
        "items_bag",
        "event_piggy",
        "event_dragon_boat",
        "fish_hunter_obj",
        "event_fifa",
        "fish_lobby_message",
        "ingame_community",
        "fish_msg",
        "arena_detail",
        "scratch_lottery_detail",
        "event_activity_mission",
        "machine_icon_ja",
        "machine_large_icon_ja",
        "lobby_iconlogo_ja_atlas",
        "group_competition",
        "fish_hunter_cachapon",
        "event_activity_store",
        "golden_mario_game_message",
        "purchase_game_jackpot",
        "fish_hunter_reward_page",
        "event_announcement",
        "fish_hunter_fish_boat",
        "event_monopoly",
        "common_fish_us_atlas",
        "common_fish_cht_atlas",
        "common_fish_jp_atlas",
        "common_fish_cht(sim)_atlas",
        "jackpot_atlantis",
        "event_battle_pass_activity_mission",
        "treasure_map",
        "machine_icon_vn",
        "machine_large_icon_vn",
        "lobby_iconlogo_vn_atlas",
        "common_vn_atlas",
        "common_fish_vn_atlas",
        "meow_boss",
        "player_birthday",
        "fish_hunter_flash_taco2",
    };

    /// <summary>
    /// Cache of assets already taken out of a bundle, keyed by asset file name. GetResObject fills
    /// it, and UnloadAstBundle or ClearObjDic empties it.
    /// </summary>
    Dictionary<string, UnityEngine.Object>      m_ObjDic          = new Dictionary<string, UnityEngine.Object>();
    /// <summary>
    /// Loaded bundles keyed by the local URL from Downloader.GetLocalURL. A key being present is
    /// what LoadAstBundle treats as "already loaded".
    /// </summary>
    Dictionary<string, AssetBundle>             m_AstBundleDic    = new Dictionary<string, AssetBundle>();
    /// <summary>
    /// Maps an asset file name to the bundle URL that holds it. UnloadAstBundle never removes these
    /// entries, so once a bundle is loaded again the same names resolve again.
    /// </summary>
    Dictionary<string, string>                  m_DataDic         = new Dictionary<string, string>();

    /// <summary>
    /// Requests started by LoadAstBundleCor for the current load batch. GetLoadRate sums their
    /// progress, and LoadAstBundle disposes and clears them at the start of a new batch.
    /// </summary>
    List<UnityWebRequest>                       m_WWWList         = new List<UnityWebRequest>();
    /// <summary>
    /// Instantiated atlas components keyed by atlas name, filled only for atlases that came from
    /// bundles, not from Resources.
    /// </summary>
    Dictionary<string, UIAtlas>                 m_UIAtlasDic      = new Dictionary<string, UIAtlas>();
    /// <summary>
    /// The running SwitchBundle coroutine, kept so that a newer scene change can stop an unfinished
    /// switch before starting its own.
    /// </summary>
    private Coroutine                           m_SwitchBundleCor = null;

    /// <summary>
    /// Download coroutines of the current batch. LoadAstBundle stops them all before starting a new
    /// batch.
    /// </summary>
    private List<Coroutine> m_LoadBundleCorList = new List<Coroutine>();

    #region Change Bundle
    /// <summary>
    /// Turns enum values into bundle file names. It may also append event bundle names from
    /// SocialNoticeBroadcastCtrl, skipping null or empty entries. This happens unless
    /// LoadSceneManager reports FishHunter, or the device is a low-end Android device heading to
    /// Machine. ChangeBundleToTargetScene builds both of its lists through this method, so the
    /// event names land in the unload list and in the load list alike.
    /// </summary>
    private string[] GetBundleNameAry(params BUNDLE_NAME[] name)
    {
        List<string> _NameList = new List<string>();
        for (int i = 0; i < name.Length; i++)
        {
            _NameList.Add(m_sBundleAry[(int)name[i]] + ".assetbundle");
        }
        // Checks LoadSceneManager's target state, not the state passed to
        // ChangeBundleToTargetScene.
        if (LoadSceneManager.Instance.TagetStatus != SceneState.FishHunter)
        {
            if (Application.platform == RuntimePlatform.Android && ArgsCtrl.Instance.IsLowEndDevice && LoadSceneManager.Instance.TagetStatus == SceneState.Machine)
            {
                // The early return keeps the list to the enum bundles alone, so low-end Android
                // devices entering Machine get no extra event bundles.
                return _NameList.ToArray();
            }
            string[] resStringAry = SocialNoticeBroadcastCtrl.Instance.GetEventArrivalStringArray();
            if (resStringAry != null)
            {
                for (int i = 0; i < resStringAry.Length; i++)
                {
                    if (!string.IsNullOrEmpty(resStringAry[i]))
                    {
                        _NameList.Add(resStringAry[i] + ".assetbundle");
                    }
                }
            }
        }
        return _NameList.ToArray();
    }

    /// <summary>
    /// Only English, Japanese and Vietnamese have their own large-icon bundle. Every other
    /// language, including both Chinese variants, gets the English bundle.
    /// </summary>
    private BUNDLE_NAME GetMachineLargeIconBundleName(LanguageCtrl.LanguageType _Lang)
    {
        BUNDLE_NAME _UseName = BUNDLE_NAME.machine_large_icon_en;
        switch (_Lang)
        {
            case LanguageCtrl.LanguageType.ENGLISH:
                _UseName = BUNDLE_NAME.machine_large_icon_en;
                break;
            case LanguageCtrl.LanguageType.JP:
                _UseName = BUNDLE_NAME.machine_large_icon_ja;
                break;
            case LanguageCtrl.LanguageType.VN:
                _UseName = BUNDLE_NAME.machine_large_icon_vn;
                break;
            default:
                _UseName = BUNDLE_NAME.machine_large_icon_en;
                break;
        }
        return _UseName;
    }

    /// <summary>
    /// Same mapping rule as the large icons: English, Japanese and Vietnamese map to their own logo
    /// atlas, and every other language gets the US atlas.
    /// </summary>
    private BUNDLE_NAME GetMachineIconLogoBundleName(LanguageCtrl.LanguageType _Lang)
    {
        BUNDLE_NAME _UseName = BUNDLE_NAME.lobby_iconlogo_us_atlas;
        switch (_Lang)
        {
            case LanguageCtrl.LanguageType.ENGLISH:
                _UseName = BUNDLE_NAME.lobby_iconlogo_us_atlas;
                break;
            case LanguageCtrl.LanguageType.JP:
                _UseName = BUNDLE_NAME.lobby_iconlogo_ja_atlas;
                break;
            case LanguageCtrl.LanguageType.VN:
                _UseName = BUNDLE_NAME.lobby_iconlogo_vn_atlas;
                break;
            default:
                _UseName = BUNDLE_NAME.lobby_iconlogo_us_atlas;
                break;
        }
        return _UseName;
    }

    /// <summary>
    /// Same mapping rule again: English, Japanese and Vietnamese each have their own machine icon
    /// bundle, and the rest fall back to English.
    /// </summary>
    private BUNDLE_NAME GetMachineIconBundleName(LanguageCtrl.LanguageType _Lang)
    {
        BUNDLE_NAME _UseName = BUNDLE_NAME.machine_icon_en;
        switch (_Lang)
        {
            case LanguageCtrl.LanguageType.ENGLISH:
                _UseName = BUNDLE_NAME.machine_icon_en;
                break;
            case LanguageCtrl.LanguageType.JP:
                _UseName = BUNDLE_NAME.machine_icon_ja;
                break;
            case LanguageCtrl.LanguageType.VN:
                _UseName = BUNDLE_NAME.machine_icon_vn;
                break;
            default:
                _UseName = BUNDLE_NAME.machine_icon_en;
                break;
        }
        return _UseName;
    }

    /// <summary>
    /// Unlike the machine-icon mappings, this one also covers traditional and simplified Chinese,
    /// with five languages in all. Unknown languages get the US atlas.
    /// </summary>
    private BUNDLE_NAME GetCommonLangPicBundleName(LanguageCtrl.LanguageType _Lang)
    {
        BUNDLE_NAME _UseName = BUNDLE_NAME.common_us_atlas;
        switch (_Lang)
        {
            case LanguageCtrl.LanguageType.ENGLISH:
                _UseName = BUNDLE_NAME.common_us_atlas;
                break;
            case LanguageCtrl.LanguageType.CHINESE_T:
                _UseName = BUNDLE_NAME.common_cht_atlas;
                break;
            case LanguageCtrl.LanguageType.CHINESE_S:
                _UseName = BUNDLE_NAME.common_chs_atlas;
                break;
            case LanguageCtrl.LanguageType.JP:
                _UseName = BUNDLE_NAME.common_jp_atlas;
                break;
            case LanguageCtrl.LanguageType.VN:
                _UseName = BUNDLE_NAME.common_vn_atlas;
                break;
            default:
                _UseName = BUNDLE_NAME.common_us_atlas;
                break;
        }
        return _UseName;
    }


    /// <summary>
    /// Mirrors GetCommonLangPicBundleName for the fish atlases. Every branch assigns a value, so
    /// unknown languages get common_fish_us_atlas.
    /// </summary>
    private BUNDLE_NAME GetFishCommonLangPicBundleName(LanguageCtrl.LanguageType _Lang)
    {
        BUNDLE_NAME _UseName = BUNDLE_NAME.common_us_atlas;
        switch (_Lang)
        {
            case LanguageCtrl.LanguageType.ENGLISH:
                _UseName = BUNDLE_NAME.common_fish_us_atlas;
                break;
            case LanguageCtrl.LanguageType.CHINESE_T:
                _UseName = BUNDLE_NAME.common_fish_cht_atlas;
                break;
            case LanguageCtrl.LanguageType.CHINESE_S:
                _UseName = BUNDLE_NAME.common_fish_chs_atlas;
                break;
            case LanguageCtrl.LanguageType.JP:
                _UseName = BUNDLE_NAME.common_fish_jp_atlas;
                break;
            case LanguageCtrl.LanguageType.VN:
                _UseName = BUNDLE_NAME.common_fish_vn_atlas;
                break;
            default:
                _UseName = BUNDLE_NAME.common_fish_us_atlas;
                break;
        }
        return _UseName;
    }

	/// <summary>
	/// Builds the unload and load lists for one target scene and hands them to SwitchBundle. A
	/// bundle named in neither list keeps its current state, whether loaded or not. A bundle named
	/// in both lists is unloaded and then reloaded, because unloading happens first.
	/// </summary>
	public void ChangeBundleToTargetScene(SceneState _TargetState)
    {
        // The language variants are resolved once here and then used in every case below, so each
        // case refers to the current language's bundle without its own switch.
        BUNDLE_NAME _CommonLangPic = GetCommonLangPicBundleName(LanguageCtrl.Instance._LanguageType);
        BUNDLE_NAME _FishCommonLangPic = GetFishCommonLangPicBundleName(LanguageCtrl.Instance._LanguageType);
        BUNDLE_NAME _MachineIconLogoPic = GetMachineIconLogoBundleName(LanguageCtrl.Instance._LanguageType);
        BUNDLE_NAME _MachineIconPic = GetMachineIconBundleName(LanguageCtrl.Instance._LanguageType);
        BUNDLE_NAME _MachineLargeIconPic = GetMachineLargeIconBundleName(LanguageCtrl.Instance._LanguageType);

        string[] _sUnloadBundleAry = null;
        string[] _sLoadBundleAry = null;
        
        switch (_TargetState)
        {
            // Login changes nothing: both lists are empty. LoadAstBundle with an empty list sets
            // the counters to -1, so LoadDone reports true and GetLoadRate reports 1.
            case SceneState.Login:
                _sUnloadBundleAry = new string[0];
                _sLoadBundleAry = new string[0];
                break;
            case SceneState.Lobby:
                // Lobby drops the fish, PK, mini-game and scratch-card bundles. Its unload list
                // includes hrc_bg, which the RichLobby case loads.
                _sUnloadBundleAry = GetBundleNameAry(BUNDLE_NAME.hrc_bg, BUNDLE_NAME.jp_mini_game, BUNDLE_NAME.pk_msg, BUNDLE_NAME.pk_lobby,
                    BUNDLE_NAME.gem_center_baner,
                    BUNDLE_NAME.fish_hunter_sale,
                    BUNDLE_NAME.scratch_card,
                    BUNDLE_NAME.jackpot_win, BUNDLE_NAME.special_effect,
                    BUNDLE_NAME.fish_hunter_mission_roulette, BUNDLE_NAME.fh_pk_msg,                    
                    BUNDLE_NAME.fish_hunter_obj, BUNDLE_NAME.fish_lobby_message, BUNDLE_NAME.ingame_community, BUNDLE_NAME.fish_msg, BUNDLE_NAME.arena_detail, BUNDLE_NAME.scratch_lottery_detail, BUNDLE_NAME.fish_hunter_cachapon,
                    BUNDLE_NAME.fish_hunter_fish_boat, _FishCommonLangPic, BUNDLE_NAME.meow_boss,
                    BUNDLE_NAME.fish_hunter_flash_taco2);

                // Lobby loads hrc_icon and both jackpot atlases. The RichLobby case unloads
                // hrc_icon and loads hrc_lobby_jackpot instead.
                _sLoadBundleAry = GetBundleNameAry(_MachineLargeIconPic, BUNDLE_NAME.machine_small_icon, BUNDLE_NAME.roulette, BUNDLE_NAME.achievement,
                    _MachineIconPic, BUNDLE_NAME.machine_choosebet_pic, BUNDLE_NAME.daily_bonus_sicbo,
                    BUNDLE_NAME.hrc_icon, BUNDLE_NAME.jackpot_atlas, BUNDLE_NAME.jackpot_atlantis, BUNDLE_NAME.passcard_atlas,
                    BUNDLE_NAME.flash_sale, _MachineIconLogoPic, _CommonLangPic, BUNDLE_NAME.event_daily_mission, BUNDLE_NAME.event_mystery_store, BUNDLE_NAME.items_bag, BUNDLE_NAME.event_announcement,
                    BUNDLE_NAME.event_activity_mission, BUNDLE_NAME.event_battle_pass_activity_mission, BUNDLE_NAME.golden_mario_game_message,
                    BUNDLE_NAME.purchase_game_jackpot, BUNDLE_NAME.treasure_map, BUNDLE_NAME.fish_hunter_reward_page, BUNDLE_NAME.player_birthday);
                break;
            case SceneState.RichLobby:
                _sUnloadBundleAry = GetBundleNameAry(BUNDLE_NAME.hrc_icon, BUNDLE_NAME.jp_mini_game, BUNDLE_NAME.jackpot_win, BUNDLE_NAME.special_effect,
                    BUNDLE_NAME.fish_hunter_mission_roulette,
                    BUNDLE_NAME.fish_hunter_obj, BUNDLE_NAME.ingame_community, BUNDLE_NAME.fish_msg, BUNDLE_NAME.arena_detail, BUNDLE_NAME.scratch_lottery_detail, BUNDLE_NAME.fish_hunter_cachapon, BUNDLE_NAME.fish_hunter_reward_page,
                    BUNDLE_NAME.fish_hunter_fish_boat, _FishCommonLangPic, BUNDLE_NAME.treasure_map, BUNDLE_NAME.meow_boss,
                    BUNDLE_NAME.fish_hunter_flash_taco2
                    );

                // Among the bundles RichLobby loads are hrc_bg and hrc_lobby_jackpot. It does not
                // load the jackpot atlases that Lobby loads.
                _sLoadBundleAry = GetBundleNameAry(_MachineLargeIconPic, BUNDLE_NAME.machine_small_icon, BUNDLE_NAME.hrc_bg, BUNDLE_NAME.roulette, BUNDLE_NAME.achievement,
                    _MachineIconPic, BUNDLE_NAME.machine_choosebet_pic, BUNDLE_NAME.daily_bonus_sicbo, BUNDLE_NAME.passcard_atlas, _MachineIconLogoPic,
                    _CommonLangPic, BUNDLE_NAME.hrc_lobby_jackpot,
                    BUNDLE_NAME.event_daily_mission, BUNDLE_NAME.event_mystery_store, BUNDLE_NAME.event_announcement,
                    BUNDLE_NAME.event_activity_mission, BUNDLE_NAME.event_battle_pass_activity_mission, BUNDLE_NAME.golden_mario_game_message,
                    BUNDLE_NAME.purchase_game_jackpot, BUNDLE_NAME.player_birthday);
                break;
            case SceneState.Machine:
            case SceneState.Machine_Bonus:
                // Machine and Machine_Bonus split on DragonCtrl.MachineState. The arena,
                // PK-tournament and center lobby states use the first pair of lists, and every
                // other state uses the second.
                if (DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY || 
                    DragonCtrl.MachineState == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY || 
                    DragonCtrl.MachineState == DragonCtrl.DragonState.CENTER_LOBBY)
                {
                    // In the lobby-like machine states, hrc_icon is unloaded along with the
                    // machine icon bundles. The other branch leaves hrc_icon alone and unloads
                    // hrc_lobby_jackpot.
                    _sUnloadBundleAry = GetBundleNameAry(BUNDLE_NAME.hrc_icon, BUNDLE_NAME.hrc_bg, _MachineIconPic, _MachineLargeIconPic,
                                                     BUNDLE_NAME.machine_choosebet_pic, BUNDLE_NAME.daily_bonus_sicbo, _MachineIconLogoPic,
                                                        BUNDLE_NAME.fish_hunter_mission_roulette, 
                                                        BUNDLE_NAME.fish_hunter_obj, BUNDLE_NAME.fish_msg, BUNDLE_NAME.scratch_lottery_detail, BUNDLE_NAME.fish_hunter_cachapon,
                                                        BUNDLE_NAME.golden_mario_game_message, BUNDLE_NAME.fish_hunter_reward_page,
                                                        BUNDLE_NAME.fish_hunter_fish_boat, _FishCommonLangPic, BUNDLE_NAME.treasure_map, BUNDLE_NAME.meow_boss,
                                                        BUNDLE_NAME.fish_hunter_flash_taco2);

                    _sLoadBundleAry = GetBundleNameAry(BUNDLE_NAME.machine_small_icon, BUNDLE_NAME.roulette, BUNDLE_NAME.achievement, _CommonLangPic,
                                        BUNDLE_NAME.jp_mini_game, BUNDLE_NAME.topbar_jackpot_effect, BUNDLE_NAME.jackpot_win, BUNDLE_NAME.special_effect, BUNDLE_NAME.event_daily_mission,
                    (DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY) ? BUNDLE_NAME.arena_detail : BUNDLE_NAME.pk_msg, 
                                                        BUNDLE_NAME.event_announcement,BUNDLE_NAME.ingame_community,
                                                        BUNDLE_NAME.event_activity_mission, BUNDLE_NAME.event_battle_pass_activity_mission, BUNDLE_NAME.player_birthday);
                }
                else
                {
                    // The plain machine branch also unloads arena_detail. Its load list adds
                    // event_mystery_store and purchase_game_jackpot, which the lobby-like branch
                    // does not load.
                    _sUnloadBundleAry = GetBundleNameAry(BUNDLE_NAME.hrc_bg, _MachineIconPic, _MachineLargeIconPic,
                                                     BUNDLE_NAME.machine_choosebet_pic, BUNDLE_NAME.daily_bonus_sicbo, _MachineIconLogoPic,
                                                     BUNDLE_NAME.hrc_lobby_jackpot, BUNDLE_NAME.fish_hunter_mission_roulette,                                                     
                                                     BUNDLE_NAME.fish_hunter_obj, BUNDLE_NAME.fish_msg, BUNDLE_NAME.arena_detail, BUNDLE_NAME.scratch_lottery_detail, BUNDLE_NAME.fish_hunter_cachapon,
                                                     BUNDLE_NAME.golden_mario_game_message, BUNDLE_NAME.fish_hunter_reward_page,
                                                     BUNDLE_NAME.fish_hunter_fish_boat, _FishCommonLangPic, BUNDLE_NAME.treasure_map, BUNDLE_NAME.meow_boss,
                                                     BUNDLE_NAME.fish_hunter_flash_taco2);

                    _sLoadBundleAry = GetBundleNameAry(BUNDLE_NAME.machine_small_icon, BUNDLE_NAME.roulette, BUNDLE_NAME.achievement,
                                        _CommonLangPic, BUNDLE_NAME.jp_mini_game, BUNDLE_NAME.topbar_jackpot_effect, BUNDLE_NAME.jackpot_win, BUNDLE_NAME.special_effect, BUNDLE_NAME.event_daily_mission,
                                        BUNDLE_NAME.event_mystery_store, BUNDLE_NAME.purchase_game_jackpot, BUNDLE_NAME.event_announcement, BUNDLE_NAME.ingame_community,
                                        BUNDLE_NAME.event_activity_mission, BUNDLE_NAME.event_battle_pass_activity_mission, BUNDLE_NAME.player_birthday);
                }
                break;
            case SceneState.PKTournament:
            case SceneState.Arena:
            case SceneState.TournamentCenter:
                // The three tournament scenes share one pair of lists. They unload fh_pk_msg and
                // load pk_msg and arena_detail.
                _sUnloadBundleAry = GetBundleNameAry(BUNDLE_NAME.hrc_icon, BUNDLE_NAME.hrc_bg, _MachineIconPic, _MachineLargeIconPic,
                    BUNDLE_NAME.machine_choosebet_pic, BUNDLE_NAME.daily_bonus_sicbo, _MachineIconLogoPic, BUNDLE_NAME.fish_hunter_mission_roulette,
                    BUNDLE_NAME.fh_pk_msg, BUNDLE_NAME.fish_hunter_obj, BUNDLE_NAME.fish_msg, BUNDLE_NAME.scratch_lottery_detail, BUNDLE_NAME.fish_hunter_cachapon,
                    BUNDLE_NAME.golden_mario_game_message, BUNDLE_NAME.fish_hunter_reward_page,
                    BUNDLE_NAME.fish_hunter_fish_boat, _FishCommonLangPic, BUNDLE_NAME.treasure_map, BUNDLE_NAME.meow_boss,
                    BUNDLE_NAME.fish_hunter_flash_taco2);

                _sLoadBundleAry = GetBundleNameAry(BUNDLE_NAME.machine_small_icon, BUNDLE_NAME.roulette, BUNDLE_NAME.achievement, BUNDLE_NAME.passcard_atlas,
                                    BUNDLE_NAME.pk_msg, _CommonLangPic, BUNDLE_NAME.event_daily_mission,BUNDLE_NAME.event_announcement,
                                    BUNDLE_NAME.arena_detail, BUNDLE_NAME.event_activity_mission, BUNDLE_NAME.event_battle_pass_activity_mission,
                                    BUNDLE_NAME.purchase_game_jackpot, BUNDLE_NAME.player_birthday);
                break;
            case SceneState.FishHunter:
                // fish_hunter_sale is in both the unload and load lists here, so entering
                // FishHunter reloads it. Neither list names machine_small_icon or hrc_icon, so
                // those keep their current state.
                _sUnloadBundleAry = GetBundleNameAry(BUNDLE_NAME.hrc_bg, _MachineIconPic, _MachineLargeIconPic,
                                                     BUNDLE_NAME.machine_choosebet_pic, BUNDLE_NAME.daily_bonus_sicbo, _MachineIconLogoPic,
                                                     BUNDLE_NAME.fish_hunter_sale, BUNDLE_NAME.event_daily_mission, BUNDLE_NAME.event_mystery_store,
                                                     BUNDLE_NAME.event_piggy, BUNDLE_NAME.event_dragon_boat, BUNDLE_NAME.group_competition, BUNDLE_NAME.event_activity_store,
                                                     BUNDLE_NAME.event_announcement, BUNDLE_NAME.event_fifa,
                                                     BUNDLE_NAME.fish_hunter_obj, BUNDLE_NAME.fish_lobby_message, BUNDLE_NAME.fish_msg,
                                                     BUNDLE_NAME.arena_detail, BUNDLE_NAME.scratch_lottery_detail,
                                                     BUNDLE_NAME.golden_mario_game_message, BUNDLE_NAME.purchase_game_jackpot, BUNDLE_NAME.treasure_map, BUNDLE_NAME.meow_boss
                                                 );

                // Apart from fish_hunter_sale, every fish_hunter bundle loaded here is absent from
                // this case's unload list, so only fish_hunter_sale is reloaded.
                _sLoadBundleAry = GetBundleNameAry(BUNDLE_NAME.roulette, BUNDLE_NAME.achievement, BUNDLE_NAME.passcard_atlas,
                    _CommonLangPic, _FishCommonLangPic, BUNDLE_NAME.fish_hunter_sale, 
                    BUNDLE_NAME.fish_hunter_mission_roulette,BUNDLE_NAME.event_activity_mission, BUNDLE_NAME.event_battle_pass_activity_mission, BUNDLE_NAME.fish_hunter_cachapon, BUNDLE_NAME.fish_hunter_reward_page, BUNDLE_NAME.fish_hunter_fish_boat,
                    BUNDLE_NAME.player_birthday, BUNDLE_NAME.fish_hunter_flash_taco2);
                break;
			case SceneState.FishHunterLobby:
                // This case unloads the large machine icons and jackpot atlases, but reloads
                // fish_hunter_mission_roulette through the load list below.
                _sUnloadBundleAry = GetBundleNameAry(BUNDLE_NAME.hrc_icon, BUNDLE_NAME.jackpot_atlas, BUNDLE_NAME.jackpot_atlantis, BUNDLE_NAME.jp_mini_game,
                                                     BUNDLE_NAME.fish_hunter_mission_roulette,
                                                     BUNDLE_NAME.fh_pk_msg,
                                                     BUNDLE_NAME.ingame_community,
                                                     BUNDLE_NAME.arena_detail, _MachineLargeIconPic, BUNDLE_NAME.scratch_lottery_detail, BUNDLE_NAME.treasure_map, BUNDLE_NAME.meow_boss,
                                                     BUNDLE_NAME.fish_hunter_flash_taco2);

                // The fish lobby loads the fish atlases and fish hunter bundles alongside the
                // regular machine icon bundles.
                _sLoadBundleAry = GetBundleNameAry(BUNDLE_NAME.machine_small_icon, BUNDLE_NAME.hrc_bg, BUNDLE_NAME.roulette, BUNDLE_NAME.achievement,
                                                    BUNDLE_NAME.machine_choosebet_pic, BUNDLE_NAME.daily_bonus_sicbo, BUNDLE_NAME.passcard_atlas,
                                                    _MachineIconPic, _MachineIconLogoPic, _CommonLangPic, _FishCommonLangPic, BUNDLE_NAME.fish_hunter_sale, BUNDLE_NAME.event_daily_mission,
                                                    BUNDLE_NAME.fish_hunter_mission_roulette, BUNDLE_NAME.event_mystery_store, BUNDLE_NAME.fish_hunter_obj, BUNDLE_NAME.fish_lobby_message, BUNDLE_NAME.fish_msg,
                                                    BUNDLE_NAME.event_activity_mission, BUNDLE_NAME.event_battle_pass_activity_mission, 
                                                    BUNDLE_NAME.event_announcement, BUNDLE_NAME.fish_hunter_cachapon, BUNDLE_NAME.fish_hunter_reward_page, BUNDLE_NAME.fish_hunter_fish_boat, BUNDLE_NAME.purchase_game_jackpot,
                    BUNDLE_NAME.player_birthday);
                break;
            case SceneState.FishHunterPKTournament:
                // This unload list includes fish_hunter_mission_roulette, and the load list loads
                // it again. fh_pk_msg appears only in the load list.
                _sUnloadBundleAry = GetBundleNameAry(BUNDLE_NAME.hrc_icon, BUNDLE_NAME.jackpot_atlas, BUNDLE_NAME.jackpot_atlantis, BUNDLE_NAME.jp_mini_game, BUNDLE_NAME.fish_hunter_mission_roulette,
                                                     BUNDLE_NAME.fish_hunter_obj, BUNDLE_NAME.ingame_community, BUNDLE_NAME.fish_msg,
                                                     BUNDLE_NAME.arena_detail, BUNDLE_NAME.scratch_lottery_detail, BUNDLE_NAME.fish_hunter_cachapon, BUNDLE_NAME.fish_hunter_reward_page,
                                                     BUNDLE_NAME.golden_mario_game_message, BUNDLE_NAME.fish_hunter_fish_boat, BUNDLE_NAME.treasure_map, BUNDLE_NAME.meow_boss,
                                                     BUNDLE_NAME.fish_hunter_flash_taco2);

                _sLoadBundleAry = GetBundleNameAry(_MachineLargeIconPic,
                                                    BUNDLE_NAME.machine_small_icon, BUNDLE_NAME.hrc_bg, BUNDLE_NAME.roulette, BUNDLE_NAME.achievement,
                                                    _MachineIconPic, BUNDLE_NAME.machine_choosebet_pic, BUNDLE_NAME.daily_bonus_sicbo, BUNDLE_NAME.passcard_atlas,
                                                    _MachineIconLogoPic, _FishCommonLangPic, _CommonLangPic, BUNDLE_NAME.fish_hunter_sale, BUNDLE_NAME.event_daily_mission,
                                                    BUNDLE_NAME.fish_hunter_mission_roulette, BUNDLE_NAME.event_mystery_store, BUNDLE_NAME.fh_pk_msg, BUNDLE_NAME.event_announcement,
                                                    BUNDLE_NAME.event_activity_mission, BUNDLE_NAME.event_battle_pass_activity_mission, BUNDLE_NAME.purchase_game_jackpot,
                                                    BUNDLE_NAME.player_birthday);
                break;
            case SceneState.GemGameMachine:
                // Unlike the other machine-type cases, this unload list leaves the large machine
                // icon bundle alone. It unloads gamecenter, which GameCenterLobby loads.
                _sUnloadBundleAry = GetBundleNameAry(BUNDLE_NAME.hrc_bg, _MachineIconPic, 
                                                     BUNDLE_NAME.machine_choosebet_pic, BUNDLE_NAME.daily_bonus_sicbo, _MachineIconLogoPic,
                    BUNDLE_NAME.gamecenter, BUNDLE_NAME.fish_hunter_mission_roulette,                                                    
                                                     BUNDLE_NAME.fish_hunter_obj, BUNDLE_NAME.fish_msg, BUNDLE_NAME.arena_detail,
                                                     _FishCommonLangPic,
                                                     BUNDLE_NAME.scratch_lottery_detail,
                                                     BUNDLE_NAME.fish_hunter_cachapon,
                                                     BUNDLE_NAME.fish_hunter_reward_page,
                                                     BUNDLE_NAME.golden_mario_game_message, BUNDLE_NAME.fish_hunter_fish_boat, BUNDLE_NAME.treasure_map, BUNDLE_NAME.meow_boss,
                                                     BUNDLE_NAME.fish_hunter_flash_taco2);

                _sLoadBundleAry = GetBundleNameAry(BUNDLE_NAME.machine_small_icon, BUNDLE_NAME.roulette, BUNDLE_NAME.achievement, _CommonLangPic,
                                                    BUNDLE_NAME.gem_center_baner, BUNDLE_NAME.event_daily_mission, BUNDLE_NAME.event_mystery_store, BUNDLE_NAME.event_announcement,
                                                    BUNDLE_NAME.event_activity_mission, BUNDLE_NAME.event_battle_pass_activity_mission, 
                                                    BUNDLE_NAME.purchase_game_jackpot, BUNDLE_NAME.player_birthday);
                break;
            case SceneState.GameCenterLobby:
                // This is the one unload list here that does not include meow_boss, and its load
                // list loads it. It also unloads scratch_card.
                _sUnloadBundleAry = GetBundleNameAry(BUNDLE_NAME.hrc_bg, _MachineIconPic, _MachineLargeIconPic,
                                                    BUNDLE_NAME.machine_choosebet_pic, BUNDLE_NAME.daily_bonus_sicbo, _MachineIconLogoPic,
                                                    _FishCommonLangPic,
                                                    BUNDLE_NAME.scratch_card, 
                                                    BUNDLE_NAME.fish_hunter_mission_roulette, BUNDLE_NAME.fish_hunter_obj, BUNDLE_NAME.fish_msg,
                                                    BUNDLE_NAME.arena_detail, BUNDLE_NAME.scratch_lottery_detail, BUNDLE_NAME.fish_hunter_cachapon, BUNDLE_NAME.fish_hunter_reward_page,
                                                    BUNDLE_NAME.golden_mario_game_message, BUNDLE_NAME.fish_hunter_fish_boat, BUNDLE_NAME.treasure_map, BUNDLE_NAME.fish_hunter_flash_taco2);

                _sLoadBundleAry = GetBundleNameAry(BUNDLE_NAME.machine_small_icon, BUNDLE_NAME.roulette, BUNDLE_NAME.achievement, _CommonLangPic,
                                                    BUNDLE_NAME.gem_center_baner, BUNDLE_NAME.gamecenter, BUNDLE_NAME.event_daily_mission, BUNDLE_NAME.event_mystery_store,
                                                    BUNDLE_NAME.event_announcement, BUNDLE_NAME.event_activity_mission, BUNDLE_NAME.event_battle_pass_activity_mission, 
                                                    BUNDLE_NAME.purchase_game_jackpot, BUNDLE_NAME.meow_boss, BUNDLE_NAME.player_birthday);
                break;
            case SceneState.ScratchLotteryLobby:
                // The scratch lottery lobby loads scratch_card and scratch_lottery_detail, which
                // most other cases leave alone or unload.
                _sUnloadBundleAry = GetBundleNameAry(BUNDLE_NAME.hrc_bg, _MachineIconPic, _MachineLargeIconPic,
                                                    BUNDLE_NAME.machine_choosebet_pic, BUNDLE_NAME.daily_bonus_sicbo, _MachineIconLogoPic,
                                                    BUNDLE_NAME.fish_hunter_mission_roulette, BUNDLE_NAME.fish_hunter_obj, BUNDLE_NAME.fish_msg,
                                                    BUNDLE_NAME.arena_detail, BUNDLE_NAME.fish_hunter_cachapon, BUNDLE_NAME.fish_hunter_reward_page,
                                                    BUNDLE_NAME.golden_mario_game_message, BUNDLE_NAME.fish_hunter_fish_boat, _FishCommonLangPic, BUNDLE_NAME.treasure_map, 
                                                    BUNDLE_NAME.meow_boss, BUNDLE_NAME.fish_hunter_flash_taco2);

                _sLoadBundleAry = GetBundleNameAry(BUNDLE_NAME.machine_small_icon, BUNDLE_NAME.roulette, BUNDLE_NAME.achievement, _CommonLangPic,
                                                    BUNDLE_NAME.gem_center_baner, BUNDLE_NAME.scratch_card, BUNDLE_NAME.event_daily_mission, BUNDLE_NAME.event_mystery_store,
                                                    BUNDLE_NAME.event_announcement, BUNDLE_NAME.scratch_lottery_detail, BUNDLE_NAME.event_activity_mission, BUNDLE_NAME.event_battle_pass_activity_mission, 
                                                    BUNDLE_NAME.purchase_game_jackpot , BUNDLE_NAME.player_birthday);
                break;
			default:
                // Any scene state not listed above is treated like Login: both lists are empty.
                _sUnloadBundleAry = new string[0];
                _sLoadBundleAry = new string[0];
                break;
		}
        // Stopping the earlier switch keeps an older unload or load from running after this one.
        if (m_SwitchBundleCor != null)
            ArkUtility.StopAsyncByCoroutine(m_SwitchBundleCor);
        m_SwitchBundleCor = ArkUtility.StartAsyncAndReturn(SwitchBundle(_sUnloadBundleAry, _sLoadBundleAry));
    }
    #endregion

    /// <summary>
    /// The end-of-frame waits put the unload and the load in separate frames. This lets the current
    /// frame finish with the old assets before they are destroyed. Instance is this same object,
    /// since the class keeps a single static instance.
    /// </summary>
    IEnumerator SwitchBundle(string[] _sUnloadBundleAry, string[] _sLoadBundleAry)
    {
        yield return new WaitForEndOfFrame();
        Instance.UnloadAstBundle(_sUnloadBundleAry);
        yield return new WaitForEndOfFrame();
        Instance.LoadAstBundle(_sLoadBundleAry);
    }

    #region AstBundle Load
    /// <summary>
    /// The number of downloads queued by the latest LoadAstBundle call, or -1 when it found nothing
    /// to load.
    /// </summary>
    int                                 m_iTotalShouldLoad  = 0;
    /// <summary>
    /// Counts coroutines that got past their first frame and created a request. It reaches
    /// m_iTotalShouldLoad only once every download has started.
    /// </summary>
    int                                 m_iShouldLoad       = 0;
    /// <summary>
    /// Counts downloads that finished, whether they succeeded or failed, so that LoadDone is not
    /// blocked by one failure.
    /// </summary>
    int                                 m_iLoadDone         = 0;
        
    /// <summary>
    /// 是否載完了
    /// </summary>
    public bool LoadDone()
    {
        // For example, with three bundles queued, the counters stay below 3 until every coroutine
        // has started and finished, and only then does this return true. An empty or fully cached
        // batch sets all three counters to -1, which also returns true. After
        // ClearShouldLoadAssetToMemoryData all three are 0, which returns false.
        return ( m_iShouldLoad == m_iTotalShouldLoad && m_iLoadDone == m_iShouldLoad
            && (m_iShouldLoad > 0 || m_iShouldLoad == -1) );
    }

    /// <summary>
    /// 清理掉所有應該下載的動作
    /// </summary>
    public void ClearShouldLoadAssetToMemoryData()
    {        
        // Zero is the "nothing requested yet" state: LoadDone returns false and GetLoadRate
        // returns 0 until the next LoadAstBundle call.
        m_iTotalShouldLoad      = 0;
        m_iShouldLoad           = 0;
        m_iLoadDone             = 0;
    }

    /// <summary>
    /// 卸載掉一組AstBundle
    /// </summary>
    public void UnloadAstBundle( string [] sAstBundle )
    {
        // Unlike LoadAstBundle, this method does not check for a null array, so callers must pass
        // an array, which may be empty.
        for( int i = 0 ; i < sAstBundle.Length ; i++ )
        {
            // Names are turned into the same local URL keys that LoadAstBundle used. A bundle
            // loaded under a different key is not found here.
            string sSource = Downloader.GetLocalURL( Downloader.FileType.Bundle , sAstBundle[i] );

            if( m_AstBundleDic.ContainsKey( sSource ) && m_AstBundleDic[ sSource ] != null )
            {
                // Unload(true) also destroys objects already taken out of the bundle, which is why
                // the cached references are dropped below.
                m_AstBundleDic[ sSource ].Unload(true);
                m_AstBundleDic[ sSource ] = null;
                m_AstBundleDic.Remove( sSource );
            }

            // The keys are copied first, because removing from m_ObjDic while enumerating it
            // directly would throw.
            List<string> KeysAry = new List<string>( m_ObjDic.Keys );

            for( int j = 0 ; j < KeysAry.Count ; j++ )
            {
                // A cached object belongs to this bundle when m_DataDic maps its file name to this
                // URL. Objects loaded through Resources have no such entry and stay cached.
                if( m_DataDic.ContainsKey( KeysAry[j] ) && m_DataDic[ KeysAry[j] ] == sSource )
                {
                    m_ObjDic[KeysAry[j]] = null;
                    m_ObjDic.Remove( KeysAry[j] );
                }
            }
        }
    }

    /// <summary>
    /// 下載一組AstBundle
    /// </summary>
    public void LoadAstBundle(string[] sAstBundle)
    {
        // A null array returns here, before anything else happens, so downloads in flight and the
        // counters from the previous batch stay as they were.
        if (sAstBundle == null)
        {
            Debug.LogError("LoadAstBundle( sAstBundle == null )");
            return;
        }

        // 停止所有的Bundle下載
        for (int i = 0; i < m_WWWList.Count; i++)
        {
            if (m_WWWList[i] != null)
                m_WWWList[i].Dispose();
            m_WWWList[i] = null;
        }
        m_WWWList.Clear();

        for (int i = 0; i < m_LoadBundleCorList.Count; i++)
        {
            ArkUtility.StopAsyncByCoroutine(m_LoadBundleCorList[i]);
            m_LoadBundleCorList[i]=null;
        }
        m_LoadBundleCorList.Clear();

        // The counters restart for this batch. Stopped coroutines never increment m_iLoadDone, so
        // the old values could not be trusted anyway.
        m_iTotalShouldLoad = m_iLoadDone = m_iShouldLoad = 0;
        bool bTobeLoad = false;
        for (int i = 0; i < sAstBundle.Length; i++)
        {
            string sSource = Downloader.GetLocalURL(Downloader.FileType.Bundle, sAstBundle[i]);

            // Only bundles not already in m_AstBundleDic are fetched. A name listed twice while
            // not yet loaded starts two downloads and counts twice. The second result then
            // overwrites the first in AddAstBundle.
            if (!m_AstBundleDic.ContainsKey(sSource))
            {
                m_iTotalShouldLoad++;
                m_LoadBundleCorList.Add(ArkUtility.StartAsyncAndReturn(LoadAstBundleCor(sSource)));
                bTobeLoad = true;
            }
        }
        // Setting all three counters to -1 marks "nothing to load", which LoadDone and GetLoadRate
        // treat as finished.
        if (bTobeLoad == false)
            m_iLoadDone = m_iShouldLoad = m_iTotalShouldLoad = -1;
    }

    /// <summary>
    /// Progress is the sum of the started requests' progress divided by the queued total. For
    /// example, with 4 queued and two started at 0.5 and 1.0, the result is 1.5 / 4 = 0.375.
    /// Requests not yet created add 0, and finished requests stay in the list, so they keep
    /// counting as complete.
    /// </summary>
    public float GetLoadRate()
    {
        if (m_iTotalShouldLoad < 0)
            return 1f;
        else if (m_iTotalShouldLoad == 0)
            return 0f;

        float _Rate = 0f;
        for (int i = 0; i < m_WWWList.Count; i++)
            _Rate += m_WWWList[i].downloadProgress;
        return _Rate / m_iTotalShouldLoad;
    }

    IEnumerator LoadAstBundleCor(string sSource)
    {
        // The request is created one frame after the coroutine is queued, so m_iShouldLoad rises a
        // frame later than m_iTotalShouldLoad.
        yield return new WaitForEndOfFrame();
        m_iShouldLoad++;

        UnityWebRequest _Req = UnityWebRequest.GetAssetBundle(sSource);
        m_WWWList.Add(_Req);
        // The request is added to m_WWWList before waiting, so GetLoadRate sees it during the
        // download and LoadAstBundle can dispose of it if a new batch starts.
        yield return _Req.Send();

        try
        {
            // Only network errors are caught by this check. Any other failure reaches GetContent,
            // and an exception from there is handled by the catch below.
            if (_Req == null || _Req.isNetworkError)
            {
                Debug.Log("Error sSource: " + sSource, Debug.PrintLevel.all);
            }
            else
            {
                AddAstBundle(sSource, DownloadHandlerAssetBundle.GetContent(_Req));
			}
			// m_iLoadDone is incremented on success, on a network error and in the catch. Whatever
			// the outcome, each download that reaches this point counts toward LoadDone.
			m_iLoadDone++;
        }
        catch (Exception ex)
        {
			m_iLoadDone++;
            Debug.LogError("!!!!!!!!! LoadAstBundleCor ERROR " + ex.ToString() + " !!!!!!!! ");
        }
    }

    /// <summary>
    /// 手動加入AstBundle
    /// </summary>
    public void AddAstBundle( string sSource , AssetBundle astBundle )
    {
        // Null or empty keys and null bundles are ignored. A failed download therefore leaves no
        // entry, and the next LoadAstBundle call will try that bundle again.
        if( string.IsNullOrEmpty(sSource) || astBundle == null)
            return;

        // Any existing entry for the key is replaced. The earlier bundle is not unloaded here.
        m_AstBundleDic[ sSource ] = astBundle;
    }
	#endregion

    /// <summary>
    /// sSource must match the key format of m_AstBundleDic, the local URL from
    /// Downloader.GetLocalURL. Otherwise GetResObject cannot find the bundle and UnloadAstBundle
    /// cannot find the cached object. A file name added again is remapped to the new source.
    /// </summary>
    public void AddData( string sFileName , string sSource )
    {
        m_DataDic[sFileName] = sSource;
    }

	/// <summary>
    /// 清空所有AstBundle
    /// </summary>
    public void ResetAstBundleData()
    {
        // The name-to-bundle map is cleared along with the bundles. m_ObjDic and m_UIAtlasDic are
        // left as they are, and ClearObjDic and ClearUIAtlas empty those.
        m_DataDic.Clear();

        List<string>	KeysArray = new List<string>( m_AstBundleDic.Keys );
        int				iKeys = KeysArray.Count;
        for( int i = 0 ; i < iKeys ; i++ )
        {
            string sKey = KeysArray[i];
            // Every entry is unloaded with Unload(true), which also destroys the assets taken out
            // of it. AddAstBundle never stores null, so each value here is a bundle.
            m_AstBundleDic[ sKey ].Unload(true);
            m_AstBundleDic[ sKey ] = null;
            m_AstBundleDic.Remove( sKey );
        }

        m_AstBundleDic.Clear();
    }

	/// <summary>
    /// 清空所有Obj
    /// </summary>
    public void ClearObjDic()
    {
        // Entries are set to null and the dictionary is cleared. The objects themselves are not
        // destroyed here.
        List<string>	KeysArray = new List<string>( m_ObjDic.Keys );
        int				iKeys = KeysArray.Count;
        for( int i = 0 ; i < iKeys ; i++ )
        {
            m_ObjDic[ KeysArray[i] ] = null;
        }

        m_ObjDic.Clear();
    }

    /// <summary>
    /// 主呼叫取得物件 , 如果呼叫的物件是存於靜態Bundle的話, 不釋放	
    /// </summary>
    public UnityEngine.Object GetResObject( string sFileName )
    {
        try
        {
            // Resources is checked first, so an asset with the same name in Resources always wins
            // over a bundle copy.
            UnityEngine.Object _ResObj = Resources.Load( sFileName );
            
            if( _ResObj != null )
                return _ResObj;

            // Cached results are returned as they are, including a null stored when LoadAsset
            // found nothing. That null is returned until the bundle is unloaded or ClearObjDic
            // runs.
            if( m_ObjDic.ContainsKey( sFileName ) )
                return m_ObjDic[ sFileName ];

            UnityEngine.Object _ReturnObj = null;
            
            //確認該檔案是否是動態load進來的
            if( !m_DataDic.ContainsKey( sFileName ) )
            {
                _ReturnObj = Resources.Load( sFileName );
                if( _ReturnObj != null )
                    return _ReturnObj;
                else
                    return null;
            }

            // 動態Load的檔案 , 找出他對應在哪個Bundle裡面
            string sSource = m_DataDic[ sFileName ];

            // When the mapped bundle is not loaded, an error is logged and null is returned, and
            // nothing is cached, so a later call can succeed once the bundle has loaded.
            if( m_AstBundleDic.ContainsKey(sSource) )
            {
                AssetBundle astCurrentBundle = m_AstBundleDic[ sSource ];

                // 有在Unity裡設定Bundle 名稱為 Atlas/名稱 為UIAtlas prefab			
                if( sFileName.Contains("Atlas") )
                {
                    _ReturnObj = astCurrentBundle.LoadAsset( sFileName );
                    m_ObjDic.Add( sFileName , _ReturnObj );
                }
                else
                {
                    _ReturnObj = astCurrentBundle.LoadAsset( sFileName );
                    m_ObjDic.Add( sFileName , _ReturnObj );
                }
            }
            else
            {
                Debug.LogError("!!!!!! " + sFileName );
            }

            return _ReturnObj;			
        }
        catch( Exception _ex )
        {
            // Any exception is logged and null is returned, so callers only ever see an object or
            // null.
            Debug.LogError( _ex.ToString() );
        }

        return null;
    }

    /// <summary>
    /// 取得UIAtlas
    /// 如果呼叫的物件是存於靜態Bundle的話, 不釋放
    /// </summary>
    public UIAtlas GetUIAtlas( string sUIAtlasName )
    {
        try
        {
            // Resources is searched under the plain name and then under the "Atlas/" prefix. An
            // atlas found there is returned without being instantiated or cached.
            UIAtlas _TempAtlas = Resources.Load(sUIAtlasName, typeof(UIAtlas)) as UIAtlas;
            if (_TempAtlas == null)
                _TempAtlas = Resources.Load("Atlas/"+sUIAtlasName, typeof(UIAtlas)) as UIAtlas;
            if (_TempAtlas != null)
                return _TempAtlas;

            if( !m_UIAtlasDic.ContainsKey( sUIAtlasName ) )
            {
                // A bundle atlas is loaded as a prefab through GetResObject and then instantiated
                // once. Later calls return the cached component instead of creating another copy.
                UnityEngine.Object _TmpObj = GetResObject( sUIAtlasName );

                if( _TmpObj != null )
                {
                    GameObject _GameObj = AppActiveStatus.MonoRef.InstantiateRes( _TmpObj );
				
                    if( _GameObj != null )
                    {
                        // GetComponent can return null here. The check below removes such an entry
                        // and returns null, and the next call tries again.
                        m_UIAtlasDic.Add( sUIAtlasName , _GameObj.GetComponent<UIAtlas>() );
                    }
                }
                else
                    Debug.LogError("Bundle Atlas " + sUIAtlasName + " is null!!");
            }

            if( m_UIAtlasDic.ContainsKey( sUIAtlasName ) )
            {
                // This also covers an instance that has been destroyed since it was cached,
                // because Unity objects compare equal to null once destroyed. The entry is
                // removed, so the next call instantiates a new copy.
                if( m_UIAtlasDic[ sUIAtlasName ] == null)
                {
                    m_UIAtlasDic.Remove(sUIAtlasName);
                    return null;
                }
                else
                    return m_UIAtlasDic[ sUIAtlasName ];
            }
        }
        catch( Exception _Ex )
        {
            Debug.LogError( _Ex.ToString() );
        }

        return null;
    }

	/// <summary>
    /// 清空所有UIAtlas
    /// </summary>
    public void ClearUIAtlas()
    {
        // Only references are dropped here. The GameObjects that GetUIAtlas instantiated are not
        // destroyed.
        List<string> KeysArray = new List<string>( m_UIAtlasDic.Keys );
        int iKeys = KeysArray.Count;
        for (int i = 0; i < iKeys; i++)
        {
            m_UIAtlasDic[ KeysArray[i] ] = null;
        }
        
        m_UIAtlasDic.Clear();
    }
};
