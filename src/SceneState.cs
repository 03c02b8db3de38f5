using UnityEngine;

/// <summary>
/// 場景狀態列舉
/// </summary>
public enum SceneState
{
    /// <summary>
    /// 初始狀態
    /// </summary>
    Default = 0,

    /// <summary>
    /// 登入
    /// </summary>
    Login,
    /// <summary>
    /// 讀取
    /// </summary>
    Loading,
    /// <summary>
    /// 大廳
    /// </summary>
    Lobby,
    /// <summary>
    /// 富人大廳
    /// </summary>
    RichLobby,
    /// <summary>
    /// 機台模式
    /// </summary>
    Machine,
    /// <summary>
    /// 機台模式 - 免費升級押同樣金額
    /// </summary>
    Machine_Bonus,
    /// <summary>
    /// 殭屍王
    /// </summary>
    OceanKing,
    /// <summary>
    /// 戰鬥出錯
    /// </summary>
    Exception,
    /// <summary>
    /// FishHunter大廳
    /// </summary>
    FishHunterLobby,
    /// <summary>
    /// FishHunter
    /// </summary>
    FishHunter,
    /// <summary>
    /// PK模式
    /// </summary>
    PKTournament,
     /// <summary>
    /// 競技場
    /// </summary>
    Arena,
    /// <summary>
    /// 任務中心
    /// </summary>
    TournamentCenter,
    /// <summary>
    ///游戲中心
    /// </summary>
    GameCenterLobby,

    /// <summary>
    /// Jackpot祕語闖關模式(舊JackpotMode改名)
    /// </summary>
    GemGameMachine,
    /// <summary>
    /// 刮刮樂游戲中心
    /// </summary>
    ScratchLotteryLobby,

        /// <summary>
    /// 捕魚PK遊戲
    /// </summary>
    FishHunterPKTournament,

    /// <summary>
    /// 大廳神秘商店測試
    /// </summary>
    LobbyTest,

    /// <summary>
    /// Max:放在最後方
    /// </summary>
    Max,
}
