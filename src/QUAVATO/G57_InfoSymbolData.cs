/*
 * Inserts the free-spin count into a set of labels once. On the first after-start-game event it
 * reads the "fever" odds array and formats each label's text with the entry at index 2 as {0}.
 */
using System;
using UnityEngine;

using QUAVATO.SlotGameEx;

namespace QUAVATO
{
    public class G57_InfoSymbolData : MonoBehaviour
    {
        [SerializeField]
        private UILabel[] m_ReplaceFreeSpinLabelAry;

        void Awake()
        {
            MainGameHostEx.s_Event_AfterStartGameRequest += OnAfterStartGameRequest;
        }

        private void OnDestroy()
        {
            MainGameHostEx.s_Event_AfterStartGameRequest -= OnAfterStartGameRequest;
        }

        private void OnAfterStartGameRequest(EventArgs Args)
        {
            // Unsubscribing first makes this run only once; the fever array must have at least
            // three entries.
            MainGameHostEx.s_Event_AfterStartGameRequest -= OnAfterStartGameRequest;
            StartGameExArgs ResultArgs = Args as StartGameExArgs;
            short[] FeverOdds = ResultArgs.SpecialOddsJson.ToArray<short>("fever");
            short FeergTimes = FeverOdds[2];

            for (int i = 0; i < m_ReplaceFreeSpinLabelAry.Length; i++)
            {
                string OriginText = m_ReplaceFreeSpinLabelAry[i].text;
                m_ReplaceFreeSpinLabelAry[i].text = string.Format(OriginText, FeergTimes);
            }
        }
    }
}
