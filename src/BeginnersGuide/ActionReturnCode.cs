/*
 * Result codes returned by a tutorial step executor, telling the caller whether to advance, retry,
 * stop or report a mismatch.
 */
using UnityEngine;

namespace BeginnersGuide {
    #region [ Executor 相關 ]

    public enum ActionReturnCode {
        /// <summary>
        /// NONE is the first member, with value 0.
        /// </summary>
        NONE,
        TRIGGER_NEXT,                   // 執行成功後，依照條件驅動下一步
        FOCUS_OBJECT_NOT_FOUND_AND_RETRY,                // Action執行需要的素材不見了
        SCENE_NOT_MATCH,                // [3005] 目前場景與預期不符
        CONDITION_CHECK_FAILED,         // [3009] 執行條件不符合
        CONDITION_CHECK_FAILED_AND_TERMINATE,           // [3009][4002] 條件不符終止
        TERMINATE,                      // [4002] 終止
        CURRENT_STATE_EMPTY,            // [2004] 新手教學狀態為空
    }

    #endregion
}
