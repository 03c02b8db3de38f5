using UnityEngine;
using UnityEngine.UI;

/*******************************
 *  招財鼠特殊牛顯示控制
 ******************************/

namespace QUAVATO
{
    /** @brief <b style="color:blue" >招財鼠特殊牛顯示控制</b> */
    public class G102_SpecialWildCtrl : MonoBehaviour
    {
        /** @brief <b style="color:blue" >數字影子</b> */
        [SerializeField]
        private Text m_NumberDown;
        /** @brief <b style="color:blue" >數字</b> */
        [SerializeField]
        private Text m_Number;
        /** @brief <b style="color:blue" >發亮數字</b> */
        [SerializeField]
        private Text m_LightNumber;

        /** @brief <b style="color:blue" >設定值</b>*/
        public void SetNumberValue(int _value)
        {
            // N0 adds group separators and no decimals, for example 12345 becomes "12,345". The
            // shadow, main and glow texts always show the same string.
            m_NumberDown.text = _value.ToString("N0");
            m_Number.text = m_NumberDown.text;
            m_LightNumber.text = m_NumberDown.text;
        }
    }
}
