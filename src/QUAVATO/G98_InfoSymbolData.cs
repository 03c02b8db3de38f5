/*
 * After the first start-game response, fills free-game counts into the info texts. Each text's
 * current content is used as a format string, with elements 2, 3 and 4 of the "fever" array as
 * {0}, {1} and {2}.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO {
    public class G98_InfoSymbolData : MonoBehaviour {
        [SerializeField] private Text[] m_FreeTimesTextAry;

        private void Awake()
        {
            MainGameHostEx.s_Event_AfterStartGameRequest += OnAfterStartGameRequest;
        }

        private void OnDestroy()
        {
            MainGameHostEx.s_Event_AfterStartGameRequest -= OnAfterStartGameRequest;
        }

        private void OnAfterStartGameRequest(System.EventArgs Args)
        {
            // Runs once, because formatting replaces the placeholders and a second pass would have
            // none to fill.
            MainGameHostEx.s_Event_AfterStartGameRequest -= OnAfterStartGameRequest;

            SlotGameEx.StartGameExArgs targetArgs = Args as SlotGameEx.StartGameExArgs;
            short[] freetimesAry = targetArgs.SpecialOddsJson.ToArray<short>("fever");

            string format = string.Empty;

            for (int i = 0; i < m_FreeTimesTextAry.Length; i++) {
                format = m_FreeTimesTextAry[i].text;
                m_FreeTimesTextAry[i].text = string.Format(format, freetimesAry[2], freetimesAry[3], freetimesAry[4]);
            }
        }
    }
}
