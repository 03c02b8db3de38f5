/*
 * Spreads a newline-separated odds string over the Text slots in order, four lines per slot.
 */
using UnityEngine;
using UnityEngine.UI;
using ALLAVEX;

namespace QUAVATO
{
    /// <summary> 遊戲94资讯列显示赔率用组件 </summary>
    public class G94_OddBox : UGUI_GameInfoOddBox
    {
        /// <summary> 赔率文字列表 </summary>
        [SerializeField] private Text[] m_OddText = default;

        /// <summary>
        /// 设定显示的文字
        /// </summary>
        /// <param name="Text"> 要显示的文字 </param>
        public override void SetValue(string Text)
        {
            string[] _textArray = Text.Split('\n');
            for (int i = 0; i < m_OddText.Length; i++)
            {
                m_OddText[i].text = string.Empty;
                // 每四行资料为一个区块
                for (int j = 0; j < 4; j++)
                {
                    if ((i * 4 + j) < _textArray.Length)
                    {
                        m_OddText[i].text += _textArray[i * 4 + j] + "\n";
                    }
                }
            }
        }
    }
}
