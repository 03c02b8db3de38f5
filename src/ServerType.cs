using UnityEngine;

/// <summary>
/// 對應伺服器類型
/// </summary>
public enum ServerType
{
    /// <summary>
    /// The numbers here pick a server type; inserting a value in the middle would shift the later
    /// ones.
    /// </summary>
    CB = 0,
    TEST = 1,
    OB = 2,
    ARK = 3,
}
