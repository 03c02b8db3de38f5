/*
 * Dialog component that logs a window-shown event on start; each button logs its own event, then
 * asks the guide controller to transit, passing the inspector step name with 0 for next or 1 for
 * skip.
 */
using UnityEngine;

namespace BeginnersGuide
{
    /// <summary>
    /// 對話框元件 - 按鈕點擊、跳過
    /// </summary>
    public class BeginnersGuideDialogButtonAndSkip : MonoBehaviour
    {
        /// <summary>
        /// Passed unchanged as the first argument of both Transit calls.
        /// </summary>
        public string m_strCurrentStepNameCheck;

        void Start()
        {
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.GUIDE_LI_START_WINDOW_SHOW, string.Empty, string.Empty, false);
        }

        public void ButtonClick()
        {
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.GUIDE_LI_START_WINDOW_NEXT, string.Empty, string.Empty, false);
            BeginnersGuideController.MonoRef.Transit(m_strCurrentStepNameCheck, 0, null);
        }

        public void ButtonSkipClick()
        {
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.GUIDE_LI_START_WINDOW_SKIP, string.Empty, string.Empty, false);
            BeginnersGuideController.MonoRef.Transit(m_strCurrentStepNameCheck, 1, null);
        }
    }
}
