/// <summary>
/// Status codes the game server returns in replies (PK battles, daily missions), and the scene
/// error tag the slot hosts log. PK codes lie in 800–899, the range NetCnct hands to the PK controller;
/// their numbers are this client's own choice and must agree with the game-server stand-in.
/// </summary>
public enum ErrorCode
{
    SUCCESSS = 0,
    SUCCESS = 0,
    ErrorScene = 1,
    PK_BATTLE_NOT_BEGIN = 801,
    PK_BATTLE_THE_STATUS_NOT_CORRECT = 802,
    PK_BATTLE_MAX_COUNT = 803,
    PK_BATTLE_NO_TICKET = 804,
    BATTLE_ROUND_HAS_ENDED = 805,
    GAME_INITIALD_NOT_DONE = 806,
    PK_CLIENT_UPDATE = 807,
    FREE_PASS_TICKET_ERROR = 808,
    COLLECT_DAILY_MISSION_REWARD_UNEXPECT = 4001,
}
