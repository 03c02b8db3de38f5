/// <summary>
/// Status codes the game server returns in replies (PK battles, daily missions), and the scene
/// error tag the slot hosts log. The PK numbers are this client's own choice and must agree with the
/// game-server stand-in.
/// </summary>
public enum ErrorCode
{
    SUCCESSS = 0,
    SUCCESS = 0,
    ErrorScene = 1,
    PK_BATTLE_NOT_BEGIN = 3001,
    PK_BATTLE_THE_STATUS_NOT_CORRECT = 3002,
    PK_BATTLE_MAX_COUNT = 3003,
    PK_BATTLE_NO_TICKET = 3004,
    BATTLE_ROUND_HAS_ENDED = 3005,
    GAME_INITIALD_NOT_DONE = 3006,
    PK_CLIENT_UPDATE = 3007,
    FREE_PASS_TICKET_ERROR = 3008,
    COLLECT_DAILY_MISSION_REWARD_UNEXPECT = 4001,
}
