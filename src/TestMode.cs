using UnityEngine;

/// <summary>
/// 測試模式流程狀態
/// </summary>
public enum TestMode
{
    /// <summary>
    /// 預設狀態
    /// </summary>
    DEFAULT = 0,

    /// <summary>
    /// 移除所有本機的AssetBundle
    /// </summary>
    REMOVE_LOCAL_ALL,

    /// <summary>
    /// 移除本機的AssetBundleList
    /// </summary>
    REMOVE_LOCAL_LOGIN,

    /// <summary>
    /// 移除本機的Bundle
    /// </summary>
    REMOVE_LOCAL_BUNDLE,
}
