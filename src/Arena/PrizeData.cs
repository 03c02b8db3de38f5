/*
 * A prize with its rank: the caller passes the 1-based rank, and the amount is parsed from a
 * currency JSON into CurrencyData.
 */
namespace Arena
{
	public class PrizeData
	{
        public int m_iRank = -1;
		/// <summary>
		/// Created with the object, so it is never null even before SetValue fills it.
		/// </summary>
		public CurrencyData m_dPrizeData = new CurrencyData(); // 奬勵值

        public PrizeData (int iRank, JSON currencyJS){
            m_iRank = iRank;
			m_dPrizeData.SetValue(currencyJS);
		}

	}
}
