/*
 * Fills the free-spin count into the info page texts once, from the first start-game reply. Each
 * Text's current content is used as a format string, and {0} becomes element 2 of the free_spin
 * array; a text "{0} SPINS" with value 8 becomes "8 SPINS".
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using QUAVATO.SlotGameEx;

namespace QUAVATO
{
    public class G103_InfoExtraText : MonoBehaviour
    {
        [SerializeField]
        private Text[] m_FreeTimesTextAry;

        private void Awake()
        {
            MainGameHostEx.s_Event_AfterStartGameRequest += OnAfterStartGameRequest;
        }

        private void OnDestroy()
        {
            MainGameHostEx.s_Event_AfterStartGameRequest -= OnAfterStartGameRequest;
        }

        private void OnAfterStartGameRequest(EventArgs Args)
        {
            MainGameHostEx.s_Event_AfterStartGameRequest -= OnAfterStartGameRequest;

            StartGameExArgs RequestArgs = Args as StartGameExArgs;
            short[] FreeGameOdds = RequestArgs.SpecialOddsJson.ToArray<short>("free_spin");

            string formatStr = string.Empty;
            for (int i = 0; i < m_FreeTimesTextAry.Length; i++)
            {
                formatStr = m_FreeTimesTextAry[i].text;
                m_FreeTimesTextAry[i].text = string.Format(formatStr, FreeGameOdds[2]);
            }
        }
    }
}
