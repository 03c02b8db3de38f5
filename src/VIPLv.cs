using UnityEngine;

/// <summary>
/// <para>VIP 的等級</para>
/// </summary>
public enum VIPLv
{
    /// <summary>
    /// Bronze is 1 through Diamond 6, so a tier number maps straight to its member. Max is 7.
    /// </summary>
    Default,
    /// <summary>
    /// <para>銅牌</para>
    /// </summary>
    Bronze,
    /// <summary>
    /// <para>銀牌</para>
    /// </summary>
    Silver,
    /// <summary>
    /// <para>金牌</para>
    /// </summary>
    Gold,
    /// <summary>
    /// <para>紅寶石</para>
    /// </summary>
    Ruby,
    /// <summary>
    /// <para>翡翠</para>
    /// </summary>
    Emerald,
    /// <summary>
    /// <para>鑽石</para>
    /// </summary>
    Diamond,
    /// <summary>
    /// 註解: 最大數量，勿用
    /// </summary>
    Max
}
