/*
 * After the start-game request, fills {0} to {2} in each free-times text with entries 2, 3 and 4
 * of the "fever" special odds array.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using QUAVATO.SlotGameEx;

namespace QUAVATO
{
    public class G93_InfoSymbolData : MonoBehaviour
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
            // Unhooks before formatting, so a later start event cannot format the already filled
            // texts again.
            MainGameHostEx.s_Event_AfterStartGameRequest -= OnAfterStartGameRequest;
            StartGameExArgs args = Args as StartGameExArgs;
            short[] specialOddsAry = args.SpecialOddsJson.ToArray<short>("fever");
            string nowString = string.Empty;
            for (int i = 0; i < m_FreeTimesTextAry.Length; i++)
            {
                nowString = m_FreeTimesTextAry[i].text;
                m_FreeTimesTextAry[i].text = string.Format(nowString, specialOddsAry[2], specialOddsAry[3], specialOddsAry[4]);
            }
        }
    }
}
