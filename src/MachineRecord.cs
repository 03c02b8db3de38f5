/*
 * Keys for locally saved machine round data; Default is -1, and the real keys run from 0 through
 * 8.
 */
using UnityEngine;

/// <summary>
/// 機台存取本地資料型別
/// </summary>
public enum MachineRecord
{
    Default = -1,
    /// <summary>
    /// 回合是否開始過
    /// </summary>
    RoundStarted = 0,
    RoundPreCost = 1,
    RoundEnded = 2,
    RoundSpinToken = 3,
    RoundSessionID = 4,
    RoundBetID = 5,
    RetryCount = 6,
    RoundMD5 = 7,
    RoundBets = 8,
}
