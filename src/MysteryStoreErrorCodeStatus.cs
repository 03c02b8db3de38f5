using UnityEngine;

/// <summary>
/// 神秘商店 狀態代碼
/// </summary>
public enum MysteryStoreErrorCodeStatus
{
    /// <summary>
    /// 錯誤: 重整花費不正確
    /// </summary>
    STATUS_CODE_ERR_MYSTERY_REFRESH_COST_NOT_RIGHT = 251,

    /// <summary>
    /// 錯誤: 重整次數不夠
    /// </summary>
    STATUS_CODE_ERR_MYSTERY_REFRESH_TIMES_NOT_ENOUGT = 252,

    /// <summary>
    /// 錯誤: 找不到購買項目
    /// </summary>
    STATUS_CODE_ERR_MYSTERY_PRODUCT_NOT_FOUND = 253,

    /// <summary>
    /// 錯誤: 項目已賣光
    /// </summary>
    STATUS_CODE_ERR_MYSTERY_PRODUCT_SOLD_OUT = 254,

    /// <summary>
    /// 錯誤: 因蓋亞轉移導致項目無法購買                       
    /// </summary>
    STATUS_CODE_ERR_MYSTERY_CURRENCY_TYPE_ERROR = 255,

    /// <summary>
    /// 錯誤: 該購買項目已過期                                 
    /// </summary>
    STATUS_CODE_ERR_MYSTERY_PRODUCT_EXPIRE = 256,

    /// <summary>
    /// 錯誤: 該物品已領過
    /// </summary>
    STATUS_CODE_ERR_MYSTERY_PRODUCT_GET_ALREADY = 257,

    /// <summary>
    /// 錯誤: 使用者餘額不足
    /// </summary>
    STATUS_CODE_ERR_MYSTERY_USER_BALANCE_NOT_ENOUGH = 258,

     /// <summary>
    /// 錯誤: 未知的錯誤                                   
    /// </summary>
    STATUS_CODE_ERR_MYSTERY_UNKNOW_ERROR = 259
}
