/*
 * Writes fever values from the game-start response into the format placeholders of a set of UI
 * texts. It subscribes on Awake, then removes itself on the first start-game event. Entries 2, 3
 * and 4 of the fever array fill {0}, {1} and {2} of each text.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace QUAVATO
{
    /// <summary>
    /// 資訊列捲軸符號控制
    /// </summary>
    public class G89_InfoSymbolData : MonoBehaviour
    {
        [SerializeField]
        private Text[] m_TargetTextAry;

        private void Awake()
        {
            MainGameHostEx.s_Event_AfterStartGameRequest += OnAfterStartGameRequest;
        }

        private void OnDestroy()
        {
            MainGameHostEx.s_Event_AfterStartGameRequest -= OnAfterStartGameRequest;
        }

        /// <summary>
        /// 進遊戲後將fever設定數量填入說明文字
        /// </summary>
        private void OnAfterStartGameRequest(EventArgs Args)
        {
            // Each text is its own format string, so a second pass would find no placeholders left
            // to fill.
            MainGameHostEx.s_Event_AfterStartGameRequest -= OnAfterStartGameRequest;

            short[] _Ary = (Args as SlotGameEx.StartGameExArgs).SpecialOddsJson.ToArray<short>("fever");

            string _Text = string.Empty;
            for(int i = 0; i < m_TargetTextAry.Length; i++)
            {
                _Text = m_TargetTextAry[i].text;
                m_TargetTextAry[i].text = string.Format(_Text, _Ary[2], _Ary[3], _Ary[4]);
            }
        }
    }
}
