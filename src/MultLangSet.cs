using UnityEngine;

/// <summary>
///  多語系名稱分類
/// </summary>
public enum MultLangSet
{
    /// <summary>
    /// Max equals the count of real sets (Comm and Game), so it can size an array or bound a loop.
    /// </summary>
    Default = -1,
    /// <summary>
    /// 通用
    /// </summary>
    Comm = 0,
    /// <summary>
    /// 機台遊戲
    /// </summary>
    Game = 1,
    Max = 2,
}
