using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The fish-hunter lobby scene's hub. On Start it fills the lobby from the ENTER_FH_LOBBY reply
/// that LoadingHost keeps in DragonCtrl.s_FH_EnterLobbyData (tutorial board, activity board,
/// room tiles, and the PK duel's entrance tile from "pk_room" {"status" (FishHunterPKRoomInfo.Status),
/// "free_pass", "unfinished_battle"}), then shows the level-up that LoadingHost fetched (LevelUpCtrl.DisplayLevelUp).
/// When that is done (LvUpRewardFinish) it enters the room asked for on the way back from a
/// table (GameLogic_Lobby.initData) or the tutorial (its room choice, isTutorialGoToRookieFlag)
/// and opens a fish-boat window that was held back meanwhile.
/// </summary>
public class FishHunterLobbyMain : MonoBehaviour
{
    public static FishHunterLobbyMain Instance { get; private set; }

    public FishHunterRoomMenu m_RoomMenu;
    public FH_LobbyTutorial m_Tutorial;
    public FishHunterOpenUI m_OpenUI;
    public FH_LeftRoot.FH_LobbyLeftRoot m_LeftRoot;
    public AudioCtrlManager m_AudioCtrlManager;
    [SerializeField]
    private string m_sBGMName = "bgm";

    /// <summary>
    /// Raised with the lobby data (listeners read "act_board_info"); a listener that subscribes
    /// after the data is in gets it at once, whichever Start runs first.
    /// </summary>
    public event Action<JSON> ActBoardUpdateEvent
    {
        add
        {
            m_ActBoardUpdate += value;
            if (m_LobbyData != null && value != null)
                value(m_LobbyData);
        }
        remove { m_ActBoardUpdate -= value; }
    }

    private Action<JSON> m_ActBoardUpdate;
    private JSON m_LobbyData;

    private List<FishHunterRoomInfo> m_RoomInfoList = new List<FishHunterRoomInfo>();
    private bool m_bStartUpDone = false;
    private bool m_bFishBoatPopUpWaiting = false;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        LvUpMessage.s_FinishCallback -= LvUpRewardFinish;
        if (Instance == this)
        {
            Instance = null;
        }
    }

    void Start()
    {
        ElseBGMStartOnWindow(false);

        JSON data = DragonCtrl.s_FH_EnterLobbyData;
        if (data != null)
        {
            m_LobbyData = data;
            if (m_Tutorial != null)
                m_Tutorial.SetData(data);
            if (m_ActBoardUpdate != null)
                m_ActBoardUpdate(data);
            m_RoomInfoList = ParseRoomList(data);
            if (m_RoomMenu != null)
                m_RoomMenu.BuildMenu(m_RoomInfoList, data.ToInt("vip_open_all"));
            JSON pk = data.ToJSON("pk_room");
            if (m_RoomMenu != null && pk != null)
                m_RoomMenu.CreatePKEntrance(new FishHunterPKRoomInfo
                {
                    m_Status = (FishHunterPKRoomInfo.Status)pk.ToInt("status"),
                    m_iFreePassCount = pk.ToInt("free_pass"),
                    m_iUnfinishedBattleCount = pk.ToInt("unfinished_battle"),
                });
        }

        if (DragonCtrl.s_LobbyDataWithFishHonter != null && DragonCtrl.s_LobbyDataWithFishHonter.m_ExtraDataJson != null)
        {
            // The level-up popup ends with LvUpMessage.s_FinishCallback; without a level-up
            // DisplayLevelUp calls LvUpRewardFinish itself.
            if (DragonCtrl.s_LobbyDataWithFishHonter.IsLevelUp)
                LvUpMessage.s_FinishCallback += LvUpRewardFinish;
            LevelUpCtrl.Instance.DisplayLevelUp();
        }
        else
        {
            LvUpRewardFinish();
        }
    }

    /// <summary>
    /// Rooms of the lobby reply: "room_list" entries {"room_name", "enable", "player_num",
    /// "is_show_buy_coin", "bet_list": [{"bet_value", "limit_lv", "jp_limit_vip_lv", "limit_vip_lv"}]}.
    /// </summary>
    private static List<FishHunterRoomInfo> ParseRoomList(JSON data)
    {
        var list = new List<FishHunterRoomInfo>();
        foreach (JSON room in data.ToArray<JSON>("room_list"))
        {
            var info = new FishHunterRoomInfo();
            info.m_sRoomName = room.ToString("room_name");
            info.SetRoomType(info.m_sRoomName);
            info.m_bEnable = room.ToBoolean("enable");
            info.m_iPlayerNum = room.ToInt("player_num");
            info.m_bIsShowBuyCoin = room.ToBoolean("is_show_buy_coin");
            JSON[] bets = room.ToArray<JSON>("bet_list");
            info.m_BetInfoAry = new FishHunterRoomInfo.BetInfo[bets.Length];
            for (int i = 0; i < bets.Length; i++)
            {
                info.m_BetInfoAry[i] = new FishHunterRoomInfo.BetInfo
                {
                    m_iBetValue = bets[i].ToInt("bet_value"),
                    m_iLimitLv = bets[i].ToInt("limit_lv"),
                    m_iJpLimitVipLv = bets[i].ToInt("jp_limit_vip_lv"),
                    m_iLimitVipLv = bets[i].ToInt("limit_vip_lv"),
                };
            }
            list.Add(info);
        }
        return list;
    }

    /// <summary>End of the start-up level-up display; the held-back room entry and boat window follow.</summary>
    public void LvUpRewardFinish()
    {
        LvUpMessage.s_FinishCallback -= LvUpRewardFinish;
        m_bStartUpDone = true;

        FH_LobbyInitData initData = JallaNia.GameLogic_Lobby.Instance != null ? JallaNia.GameLogic_Lobby.Instance.initData : null;
        if (initData != null)
        {
            JallaNia.GameLogic_Lobby.Instance.initData = null;
            EnterRoomDirect(initData.m_roomType, initData.m_bIsShowBuyCoin);
        }
        else if (JallaNia.GameLogic_Lobby.Instance != null && JallaNia.GameLogic_Lobby.Instance.isTutorialGoToRookieFlag)
        {
            // The tutorial's enter-room button chose the room (FH_TutorialManager.EnterRoomBtnClick): on to its table.
            JallaNia.GameLogic_Lobby.Instance.isTutorialGoToRookieFlag = false;
            LoadSceneManager.Instance.LoadScene("FishHunter_Init", false);
        }

        if (m_bFishBoatPopUpWaiting)
            PopUpFishBoatWindow();
    }

    /// <summary>Opens the bet choice of a room tile's room.</summary>
    public void EnterRoom(FishHunterRoomInfo roomInfo)
    {
        if (m_OpenUI != null && roomInfo != null)
            m_OpenUI.OpenUI(roomInfo);
    }

    /// <summary>Opens the bet choice of the lobby's room of that type; nothing when the lobby has none.</summary>
    public void EnterRoomDirect(FishHunterRoomInfo.RoomType roomType, bool bShowBuyCoin = false)
    {
        FishHunterRoomInfo roomInfo = m_RoomInfoList.Find(r => r.m_RoomType == roomType);
        if (roomInfo == null)
            return;
        roomInfo.m_bIsShowBuyCoin |= bShowBuyCoin;
        EnterRoom(roomInfo);
    }

    /// <summary>Pauses the lobby music while another window plays its own, and resumes it.</summary>
    public void ElseBGMStartOnWindow(bool _isOn)
    {
        if (m_AudioCtrlManager != null)
            m_AudioCtrlManager.PlayMusic(m_sBGMName, !_isOn, true);
    }

    /// <summary>A reward waits on a fish boat: the boat window opens once start-up is done.</summary>
    public void PopUpFishBoatWindow()
    {
        if (!m_bStartUpDone || m_LeftRoot == null)
        {
            m_bFishBoatPopUpWaiting = true;
            return;
        }
        m_bFishBoatPopUpWaiting = false;
        m_LeftRoot.OnClickFishBoatBtn(true);
    }
}
