/*
 * Server status codes for this feature and its cat shop, grouped by range: 21 and 28 are general
 * errors, 450–460 are shop and per-player limits, 800–801 are creation limits, and 900 means too
 * few gems.
 */
using UnityEngine;

/// <summary>
/// MeowBoss 狀態代碼
/// </summary>
public enum MeowBossErrorCodeStatue
{
    /// <summary>
    /// 錯誤: 餘額不足
    /// </summary>
    STATUS_CODE_ERR_COIN_NOT_ENOUGH = 21,
    /// <summary>
    /// 錯誤: 殭屍王玩家無法進入遊戲機台
    /// </summary>
    STATUS_CODE_ERR_PLAYING_OCEANKING = 28,

    STATUS_CODE_CAT_SHOP_DISABLE_ERROR = 450,
    STATUS_CODE_CAT_SHOP_VIP_ERROR = 451,
    STATUS_CODE_CAT_SHOP_PRODUCT_ERROR = 452,
    STATUS_CODE_CAT_SHOP_NUM_LIMIT_ERROR = 453,
    STATUS_CODE_CAT_SHOP_DAILY_LIMIT_ERROR = 454,
    STATUS_CODE_CAT_SHOP_MONTHLY_LIMIT_ERROR = 455,
    STATUS_CODE_CAT_SHOP_SN_ERROR = 456,
    STATUS_CODE_CAT_SHOP_ALREADY_GUESS_ERROR = 457,
    STATUS_CODE_CAT_SHOP_GUESS_COUNT_ERROR = 458,

    STATUS_CODE_CAT_SHOW_DAILY_GET_THIS_PLAYER_LIMIT = 459,
    STATUS_CODE_CAT_SHOW_MONTHLY_GET_THIS_PLAYER_LIMIT = 460,

    STATUS_CODE_ERR_GEM_NOT_ENOUGH = 900,

    /// <summary>
    /// These are declared after 900 but have lower values, because enum values need not follow
    /// declaration order.
    /// </summary>
    STATUS_CODE_CAT_SHOP_CREATE_DAILY_LIMIT_ERROR = 800,
    STATUS_CODE_CAT_SHOP_CREATE_MONTHLY_LIMIT_ERROR = 801,
}
