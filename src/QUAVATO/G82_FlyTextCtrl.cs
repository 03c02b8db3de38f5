/*
 * Shows an award value in abbreviated form on a Text, using one of three fonts for scatter, gold
 * wild or green wild, and keeps the raw value for GetAwardValue.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    public class G82_FlyTextCtrl : MonoBehaviour
    {
        [SerializeField]
        private Text m_TargetText;

        [SerializeField]
        private Font m_ScatterFont;
        [SerializeField]
        private Font m_GoldWildFont;
        [SerializeField]
        private Font m_GreenWildFont;

        /// <summary>
        /// Holds the unformatted value last passed to a setter, so readers get the exact number
        /// rather than the abbreviated text.
        /// </summary>
        private double m_AwardValue;

        public double GetAwardValue { get { return m_AwardValue; } }

        public void SetScatterText(double AwardValue)
        {
            m_AwardValue = AwardValue;
            m_TargetText.font = m_ScatterFont;
            // The same abbreviation with argument 1 is used in all three setters; only the font
            // differs.
            m_TargetText.text = SlotBaseFunc.ScoreAbbr(AwardValue, 1);
        }

        public void SetGreenText(double AwardValue)
        {
            m_AwardValue = AwardValue;
            m_TargetText.font = m_GreenWildFont;
            m_TargetText.text = SlotBaseFunc.ScoreAbbr(AwardValue, 1);
        }

        public void SetGoldText(double AwardValue)
        {
            m_AwardValue = AwardValue;
            m_TargetText.font = m_GoldWildFont;
            m_TargetText.text = SlotBaseFunc.ScoreAbbr(AwardValue, 1);
        }
    }
}
