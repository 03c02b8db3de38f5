/*
 * Holds four currency amounts as doubles, filled from a JSON object either when constructed or
 * later through SetValue.
 */
namespace Arena
{
    // 재화 정보.
    public class CurrencyData
    {
        public double m_dCoin = 0;
        public double m_dTicket = 0;
        public double m_dGem = 0;
        public double m_dFreePass = 0;

        public CurrencyData() { }

        public CurrencyData(JSON dataJS)
        {
            SetValue(dataJS);
        }

        /// <summary>
        /// Overwrites all four fields, so a reused instance keeps no amounts from earlier data.
        /// </summary>
        public void SetValue(JSON dataJS)
        {
            m_dCoin = dataJS.ToDouble("coin");
            m_dTicket = dataJS.ToDouble("ticket");
            m_dGem = dataJS.ToDouble("gem");
            m_dFreePass = dataJS.ToDouble("free_pass");
        }
    }
}
