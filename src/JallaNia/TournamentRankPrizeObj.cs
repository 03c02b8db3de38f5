/*
 * Fills one prize-table row with rank and prize text and picks its background sprite.
 */
using UnityEngine;
using UnityEngine.UI;


namespace JallaNia
{
    public class TournamentRankPrizeObj : MonoBehaviour
    {
        #region SerializeField
        [SerializeField]
        private Text m_RankText;
        [SerializeField]
        private Text m_PrizeText;
        [SerializeField]
        public Image m_PrizeBg;
        public Sprite[] PrizeBg;

        #endregion
        public void SetData(string RankText, string PrizeText, bool ChangePrizeColor)
        {
            if (m_RankText != null)
            {
                m_RankText.text = RankText;
            }
            if (m_PrizeText != null)
            {
                m_PrizeText.text = PrizeText;
            }

            // True selects PrizeBg[0] and false selects PrizeBg[1], so the array needs at least
            // two sprites. Missing text fields are skipped, but m_PrizeBg must be set.
            if (ChangePrizeColor)
            {
                m_PrizeBg.sprite = PrizeBg[0];

            }
            else
            {
                m_PrizeBg.sprite = PrizeBg[1];

            }
        }


    }
}
