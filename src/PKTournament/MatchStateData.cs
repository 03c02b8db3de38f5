/*
 * Plain data record for one match row: battle ID, match, result and room state, current round,
 * opponent identity and picture, both scores, reward, a countdown value and the game to resume.
 */
namespace PKTournament
{
	public class MatchStateData
	{
		/// <summary>
		/// PKTourMatchesStateCtrl.UpdateData uses this as the dictionary key that matches incoming
		/// data to existing rows.
		/// </summary>
		public string m_strBattleID;
		public MatchType m_type;
		public MatchState m_state;
		public ResultState m_ResultState;
		public MatchRoomType m_RoomType;
		public int m_iCurrentRound;
		public string m_sOpponentUserID;
		public string m_sOpponentName;
		public string m_sOpponentCountry;
		public ThirdPartyType m_OpponentThirdPartyType;
		public string m_sOpponentThirdPartyPicUrl;
		public string m_sOpponentPicID;
		public double m_dOpponentScore;
		public double m_dMyScore;
		public double m_dReward;
		public int m_iCountDownTime;
		public string m_strResumeGameID;
		public string m_strResumeGameName;
	}
}
