namespace PKTournament
{
    /// <summary>
    /// Battle "status" of a PK match in the lobby list (cast from the server int). The lobby of slots
    /// calls the resumable state Resumable, the fish lobby InProgress: one state, one value. The numbers
    /// follow PKBattleStatus (started, player done, result calculated, retry).
    /// </summary>
    public enum MatchState
    {
        Resumable = 0,
        InProgress = 0,
        WaitingOpponent = 1,
        WaitConfirm = 2,
        Retry = 3,
        Finished = 4,
        NotFinish = 5,
    }

    /// <summary>Status of a battle in the winner list (PK_UPDATE_WINNER_LIST "status").</summary>
    public enum PKBattleStatus
    {
        Initialized = 0,
        Finished = 1,
        CalculationFinished = 2,
        RetryDown = 3,
    }

    /// <summary>"player_win_result": 0 lose, 1 win, 2 tie (PKTourMsgBattleResult).</summary>
    public enum ResultState
    {
        Lose = 0,
        Win = 1,
        Tie = 2,
        Pending = 3,
    }

    /// <summary>Room level, from "room_type" low / mid / high.</summary>
    public enum MatchRoomType
    {
        Low,
        Middle,
        High,
    }

    /// <summary>Game of a match in the lobby list, from "battle_type".</summary>
    public enum MatchType
    {
        SLOTS,
        FISHING,
    }

    /// <summary>Battle type; its lower-case name is sent as "battle_type" (slots, table, fish).</summary>
    public enum BattleType
    {
        SLOTS,
        TABLE,
        FISH,
    }

    /// <summary>How the next battle game is entered; picks the request the controller sends.</summary>
    public enum EnterGameState
    {
        JOIN_NEW_GAME,
        NEXT_ROUND,
        RETRY_ROUND,
        RETRY_DOWN_ROUND,
        RESUME_ROUND,
        PLAY_AGAIN,
        END,
    }

    /// <summary>Where the fish PK scene goes after loading.</summary>
    public enum LoadingStage
    {
        None_PK,
        GotoPKLobby,
        Replay_PK,
        GotoLoginLobby,
    }

    /// <summary>Big-win sign shown on the contest top bar.</summary>
    public enum FeatureSignType
    {
        NONE,
        FREE_GAME,
        BIG_WIN,
        MEGA_WIN,
        SUPER_WIN,
    }

    /// <summary>
    /// Tutorial steps; each value is an index into PKTutorialCtrl.m_TutorialStep. Room tips run
    /// ROOM_TIP + room id (rooms 0..2), the STEP1..3 groups the same way.
    /// </summary>
    public enum PK_TUTORIAL_STEP
    {
        PK_HOW_TO_PLAY,
        PK_FREE_PASS_ROOM_TIP,
        PK_FREE_PASS_JOIN_TIP,
        PK_FREE_PASS_LEFT_TIME,
        PK_FREE_PASS_NEXT_GET,
        PK_BATTLE_SPIN,
        PK_BATTLE_ARROW,
        PK_FREE_PASS_SHOW_TIP_STEP1,
        PK_FREE_PASS_SHOW_TIP_STEP2,
        PK_FREE_PASS_SHOW_TIP_STEP3,
        PK_FREE_PASS_NEXT_GET_STEP1,
        PK_FREE_PASS_NEXT_GET_STEP2,
        PK_FREE_PASS_NEXT_GET_STEP3,
        FEATURE_GAME_FIRST_START_SPIN,
    }
}

namespace PKTournament
{
    /// <summary>Called with the window's object name when a PK window closes.</summary>
    public delegate void MsgCallback(string name);
}
