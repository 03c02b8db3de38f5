using UnityEngine;

/// <summary>
/// 社群變數類型
/// </summary>
public enum SocialTxt
{
    /// <summary>
    /// NON is -1 and Default is 0, so Max at 1 counts only Default as a real value.
    /// </summary>
    NON = -1,

    /// <summary>
    /// 預設
    /// </summary>
    Default = 0,
    Max = 1,
}
