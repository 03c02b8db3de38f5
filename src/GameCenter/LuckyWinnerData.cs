/*
 * Holds one lucky winner's display data. LuckyWinnerItem.Init shows the coin amount when it is
 * positive, otherwise the gem amount when that is positive.
 */
namespace GameCenter
{
    /// <summary>
    /// LuckyWinnerData
    /// </summary>
    public class LuckyWinnerData
    {
        public string m_strUserName;
        public string m_strUserID;
        public string m_strThirdPartyID;
        public ThirdPartyType m_ThirdPartyType;
        public string m_strThirdPartyPicUrl = null;

        public double m_dWinCoin = 0;
        public int m_iWinGem = 0;
    }
}
