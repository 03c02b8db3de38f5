/*
 * Fills placeholders in a set of Text fields with a number taken from the start-game reply. On the
 * first after-start-game-request event, it reads the "fever" array from the special odds data. It
 * then formats each text's current content using the third element of that array.
 */
using UnityEngine;
using UnityEngine.UI;
using QUAVATO.SlotGameEx;

#region G97-Scripts
namespace QUAVATO {
    /// <summary>
    /// [97]Info Symbol Data
    /// </summary>
    public class G97_InfoSymbolData : MonoBehaviour {
#region Parameters
        [SerializeField]
        private Text[] m_FreeTimesTextAry;
#endregion
#region BuiltIn-Function
        /// <summary>
        /// Awake
        /// </summary>
        void Awake() {
            MainGameHostEx.s_Event_AfterStartGameRequest += OnAfterStartGameRequest;
        }
        private void OnDestroy() {
            MainGameHostEx.s_Event_AfterStartGameRequest -= OnAfterStartGameRequest;
        }
#endregion
#region Function
#region Info
        /// <summary>
        /// On After Start Game Request
        /// </summary>
        /// <param name="Args"></param>
        private void OnAfterStartGameRequest(System.EventArgs Args) {
            // Unsubscribes before doing anything else, so the texts are formatted only once.
            MainGameHostEx.s_Event_AfterStartGameRequest -= OnAfterStartGameRequest;

            StartGameExArgs MyArgs = Args as StartGameExArgs;

            short[] Ary = MyArgs.SpecialOddsJson.ToArray<short>("fever");
            string Str = string.Empty;
            for(int i = 0; i < m_FreeTimesTextAry.Length; ++i) {
                Str = m_FreeTimesTextAry[i].text;
                // The existing text is the format string. For example, "{0} spins" with Ary[2] = 8
                // becomes "8 spins". The placeholder is consumed here, which is why this must run
                // only once.
                m_FreeTimesTextAry[i].text = string.Format(Str, Ary[2]);
            }
        }
#endregion
#endregion
    }
}
#endregion
