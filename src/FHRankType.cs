/// <summary>
/// Which fish leaderboard GET_FH_RANK asks for; sent as the "range" number: 0 the running period,
/// 1 the one before (the game-server stand-in must use the same codes).
/// </summary>
public enum FHRankType
{
    Current = 0,
    Previous = 1,
}
