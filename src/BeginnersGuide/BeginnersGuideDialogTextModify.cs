/*
 * SetText fills the target label's "ClickMachine" format string with the given arguments.
 */
using UnityEngine;

namespace BeginnersGuide
{
    /// <summary>
    /// 對話框元件 - 文字修改
    /// </summary>
    public class BeginnersGuideDialogTextModify : MonoBehaviour
    {
        public MultLangBehaviour m_TargetLabel;

        public void SetText(string[] s)
        {
            m_TargetLabel.SetLabelStringFormat("ClickMachine", s);
        }
    }
}
