/*
 * Prize list row that shows ranks 1 to 3 as a cup sprite and a place sprite in place of the rank
 * text, and lower ranks as plain text. The prize amount is set the same way as in the base row.
 * Both sprites are optional, each null-checked before use.
 */
using UnityEngine;

namespace Arena
{
    public class ArenaPrizeListItemWithTopEffect : ArenaPrizeListItem
    {
        [SerializeField] private UISprite m_RankCupSprit;
        [SerializeField] private UISprite m_RankNumSprit;

        /// <summary>
        /// Overrides the base SetUI, so it also runs through a reference of the base type, as
        /// ArenaPrizeListWindow.OnInitializePrizeItem calls it.
        /// </summary>
        public override void SetUI(PrizeData _Data)
        {
            // The base SetUI is not called, so the rank label text is only written for ranks above
            // 3.
            m_PrizeLabel.text = _Data.m_dPrizeData.m_dCoin.ToString("N0");
            if (_Data.m_iRank <= 3)
            {
                OpenRankEffect(_Data.m_iRank);
                m_RankLabel.enabled = false;
            }
            else
            {
                CloseRankEffect();
                m_RankLabel.enabled = true;
                m_RankLabel.text = _Data.m_iRank.ToString();
            }
        }

		public void OpenRankEffect(int iRank)
		{
			if (m_RankCupSprit != null)
			{
				m_RankCupSprit.enabled = true;
				// The rank is 1-based, so rank 1 picks the first name: rank 2 gives room_cup_2.
				string[] SpriteNames = new string[] { "room_cup_1", "room_cup_2", "room_cup_3" };
				m_RankCupSprit.spriteName = SpriteNames[iRank - 1];
			}
			if (m_RankNumSprit != null)
			{
				m_RankNumSprit.enabled = true;
				string[] SpriteNames = new string[] { "room_1st", "room_2nd", "room_3rd" };
				m_RankNumSprit.spriteName = SpriteNames[iRank - 1];
			}
		}

        private void CloseRankEffect()
        {
            if (m_RankCupSprit != null)
            {
                m_RankCupSprit.enabled = false;
            }
			if (m_RankNumSprit != null)
			{
				m_RankNumSprit.enabled = false;
			}
        }
    }
}
