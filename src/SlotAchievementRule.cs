using UnityEngine;

/// <summary>
/// NONE is 0, so a rule field that is never set means no rule.
/// </summary>
public enum SlotAchievementRule
{
    /// <summary>
    /// 無規則
    /// </summary>
    NONE = 0,
    /// <summary>
    /// 贏
    /// </summary>
    WIN = 1,
    /// <summary>
    /// 賭注
    /// </summary>
    BET = 2,
    /// <summary>
    /// 停
    /// </summary>
    SPIN = 3,
    /// <summary>
    /// 命中
    /// </summary>
    HIT = 4,
    /// <summary>
    /// 命中百萬
    /// </summary>
    HIT_100W = 5,
    /// <summary>
    /// 命中千萬
    /// </summary>
    HIT_1000W = 6,
    /// <summary>
    /// 贏BigWin
    /// </summary>
    BIG_WIN = 7,
    /// <summary>
    /// 贏MegaWin
    /// </summary>
    MEGA_WIN = 8,
    /// <summary>
    /// 贏SuperWin
    /// </summary>
    SUPER_WIN = 9,
}
