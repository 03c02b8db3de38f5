/*
 * Leaderboard entry read from one player JSON: user id, nickname, country, third-party profile,
 * room, won prize, announce flag, champion skin and cost type. The user id is stored as the friend
 * code and champion_skin_id as the background type.
 */
namespace Arena
{
	public class LeaderBoardPlayerData
	{
		public string m_sFriendCode = string.Empty;
		public string m_sNickName = string.Empty;
        public string m_sCountryCode = string.Empty;
        public string m_sRoomID = string.Empty;
		public double m_dPrize;
        public bool m_bAnnouceFlag;
        public ThirdParty m_ThirdParty = new ThirdParty();
        public int m_iBgType;
        public string m_sCostType = string.Empty;

        public LeaderBoardPlayerData (JSON vLeaderBoardPlayerJS)
        {
            m_sFriendCode = vLeaderBoardPlayerJS.ToString("user_id");
            m_sNickName = vLeaderBoardPlayerJS.ToString("nickname");
			m_sCountryCode = vLeaderBoardPlayerJS.ToString("country");
			m_ThirdParty.SetValue(vLeaderBoardPlayerJS.ToJSON("third_party_info"));

            m_sRoomID = vLeaderBoardPlayerJS.ToString("room_id");
            // The prize is read from win_prize as a plain number, unlike PrizeData, which parses a
            // currency object.
            m_dPrize = vLeaderBoardPlayerJS.ToDouble("win_prize");
            m_bAnnouceFlag = vLeaderBoardPlayerJS.ToBoolean("announce_flag");
            m_bAnnouceFlag = vLeaderBoardPlayerJS.ToBoolean("announce_flag");
            m_iBgType = vLeaderBoardPlayerJS.ToInt("champion_skin_id");
            m_sCostType = vLeaderBoardPlayerJS.ToString("cost_type");
        }
    }
}
