using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    /// <summary>
    /// The info page's numbers that come from the start data: the total bets at which the gold
    /// symbol levels begin, and the scatter odds (per count of scatters).
    /// </summary>
    public class G90_InfoPageDataSet : MonoBehaviour
    {
        [SerializeField] private Text[] m_BetNumberTexts;
        [SerializeField] private Text[] m_ScatterOddTexts;

        public void SetBetNumber(double[] BetThreshold)
        {
            for (int i = 0; i < m_BetNumberTexts.Length && i < BetThreshold.Length; i++)
            {
                m_BetNumberTexts[i].text = BetThreshold[i].ToString("N0");
            }
        }

        public void SetScatterOdd(int[] Odds)
        {
            for (int i = 0; i < m_ScatterOddTexts.Length && i < Odds.Length; i++)
            {
                m_ScatterOddTexts[i].text = Odds[i].ToString("N0");
            }
        }
    }
}
