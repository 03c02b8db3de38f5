/// <summary>What a jackpot pool is doing: a plain pool, a must-hit pool, a time-limited pool or an
/// in-game pool (NONE: no pool).</summary>
public enum JackpotEvent
{
    NONE = 0,
    NORMAL,
    MUST_HIT,
    LIMIT,
    INGAME,
}
