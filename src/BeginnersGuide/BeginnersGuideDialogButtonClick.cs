/*
 * Button handler that asks the guide controller to transit with an empty step name and code 0.
 */
using UnityEngine;

namespace BeginnersGuide
{
    /// <summary>
    /// 對話框元件 - 按鈕點擊
    /// </summary>
    public class BeginnersGuideDialogButtonClick : MonoBehaviour
    {
        public void ButtonClick()
        {
            BeginnersGuideController.MonoRef.Transit(string.Empty, 0, null);
        }
    }
}
