/// <summary>
/// The "status"."id" of a reply that the server answers with its own message (nickname change).
/// NONE is success. The other numbers are this client's own choice and must agree with the
/// game-server stand-in.
/// </summary>
public enum ERROR_MSG_ID
{
    NONE = 0,
    ACCOUNT_ALREADT_IN_GAME = 1005,
    GEM_COST_IS_NOT_ENOUGH = 2001,
    NICK_NAME_UPDATE_MSG_FAIL = 2101,
    NICK_NAME_COST_EXPIRED = 2102,
    NICK_NAME_ALEADY_IN_UPDATE = 2103,
}
