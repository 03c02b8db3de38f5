using UnityEngine;

/// <summary>
/// PK 狀態代碼
/// </summary>
public enum PKErrorCodeStatus
{
    /// <summary>
    /// 錯誤: 開始輪次出錯    
    /// </summary>
    STATUS_CODE_ERR_PK_BEGIN_ROUND_ERR = 800,
    /// <summary>
    /// 錯誤: 房间ID不合规则    
    /// </summary>
    STATUS_CODE_ERR_PK_ROOM_ID_ERR = 801,
    /// <summary>
    /// 錯誤: PK门票不够    
    /// </summary>
    STATUS_CODE_ERR_PK_PKTICKET_NOT_ENOUGH = 802,
    /// <summary>
    /// 錯誤: JOIN ROUND数据错误    
    /// </summary>
    STATUS_CODE_ERR_PK_JOIN_ROUND_DATA_ERR = 803,
    /// <summary>
    /// 錯誤: CREATE ROUND出错    
    /// </summary>
    STATUS_CODE_ERR_PK_CREATE_ROUND_ERR = 804,
    /// <summary>
    /// 錯誤: ID异常    
    /// </summary>
    STATUS_CODE_ERR_PK_BATTLE_ID_ERR = 805,
    /// <summary>
    /// 錯誤: 取得结果状态异常    
    /// </summary>
    STATUS_CODE_ERR_PK_GET_RESULT_STATUS_ERR = 806,
    /// <summary>
    /// 錯誤: 状态异常    
    /// </summary>
    STATUS_CODE_ERR_PK_STATUS_ERR = 807,
    /// <summary>
    /// 錯誤: 比赛尚未开始     
    /// </summary>
    STATUS_CODE_ERR_PK_BATTLE_NOT_BEGIN = 808,
    /// <summary>
    /// 錯誤: 比赛已结束   
    /// </summary>
    STATUS_CODE_ERR_PK_BATTLE_FINISH = 809,
    /// <summary>
    /// 錯誤: 呼叫pk開始遊戲ID錯誤(不等於PKstageLevelID)     
    /// </summary>
    STATUS_CODE_ERR_PK_GAME_ID_ERR = 810,
    /// <summary>
    /// 錯誤: 呼叫pk開始的bet值錯誤(不小於PKGameBet)     
    /// </summary>
    STATUS_CODE_ERR_PK_BET_VALUE_ERR = 811,
    /// <summary>
    /// 到達當天PK可參加最大次數    
    /// </summary>
    STATUS_CODE_ERR_MAX_BATTLE_COUNT = 812,
    /// <summary>
    /// 版本錯誤    
    /// </summary>
    STATUS_CODE_ERR_PK_VERSION_ERROR = 813,
    /// <summary>
    /// 錯誤: FreePass次數錯誤
    /// </summary>
    STATUS_CODE_ERR_PK_FREE_PASS_NOT_ENOUGH = 814,
    /// <summary>
    /// 錯誤: 進入維護狀態
    /// </summary>
    STATUS_CODE_ERR_PK_IN_MAINTAIN_STATUS = 815,
    /// <summary>
    /// 錯誤: 增加有效期限出錯
    /// </summary>
    STATUS_CODE_ERR_PK_ADD_EXPIRATION = 816,
    /// <summary>
    /// 錯誤: 未知的錯誤    
    /// </summary>
    STATUS_CODE_ERR_PK_UNKNOW_ERROR = 899
}
