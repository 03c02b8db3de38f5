using UnityEngine;

/// <summary>
/// 遊戲類型Template
/// </summary>
public enum SlotPlayMode
{
    /// <summary>
    /// 一般模式
    /// </summary>
    Normal = 0,
    /// <summary>
    /// 免費轉轉轉
    /// </summary>
    FreeGame,
    /// <summary>
    /// 水果機
    /// </summary>
    BonusGame,
    /// <summary>
    /// 闖關模式
    /// </summary>
    FeatureGame,
    /// <summary>
    /// Fever
    /// </summary>
    FeverGame,
    /// <summary>
    /// 小轉免費轉
    /// </summary>
    FreeSpin,




}
