using UnityEngine;

/// <summary>
/// The numbers map directly to tags sent by the server; 0 means no tag is shown.
/// </summary>
public enum ProductTag
{
    /// <summary>
    /// 無標籤
    /// </summary>
    NONE = 0,
    /// <summary>
    /// Best Value
    /// </summary>
    BEST_VALUE = 1,
    /// <summary>
    /// Most Popular
    /// </summary>
    MOST_POP = 2,
}
