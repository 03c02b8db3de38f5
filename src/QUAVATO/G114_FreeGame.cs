using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    /// <summary>
    /// The free game's state shared with the attack show: the boss animator, the monster row
    /// (symbol ids, with their odds labels) and the free game's total win.
    /// </summary>
    public class G114_FreeGame : MonoBehaviour
    {
        public Animator m_TenguAnima;
        [SerializeField] private Text[] m_MonsterOddsTexts;

        [NonSerialized] public double m_dTotalWinValue;
        [NonSerialized] public List<short> m_sMonsterData = new List<short>();

        /// <summary>Puts monster _symbol with _odds at place _index of the monster row.</summary>
        public void RemakeMonsterListSwitch(int _index, short _symbol, double _odds)
        {
            if (m_MonsterOddsTexts != null && _index < m_MonsterOddsTexts.Length)
            {
                m_MonsterOddsTexts[_index].text = "x" + _odds;
            }
        }
    }
}
