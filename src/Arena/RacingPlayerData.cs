/*
 * Racing player row with two ways in: parsing one player JSON or taking every value as an
 * argument. The JSON path always reads user id, rank, nickname and third-party info, and reads
 * country, score and coin prize only when their keys exist, so missing keys leave 0 or an empty
 * string. ToString prints every field for logs.
 */
namespace Arena{
	public class RacingPlayerData {
		public int m_iRank;                   // rank                        
		public string m_sFriendCode = string.Empty;               // user_id                             
		public string m_sPlayerNickName = string.Empty;           // nickname                             
		public double m_dScore;                // score                  
		public string m_sCountryCode = string.Empty;              // custom_country
		public double m_dCoinPrize;
		public ThirdParty m_ThirdParty = new ThirdParty();
        //目前只有在stand里面使用了，需要其他接口的时候确认。
        public RacingPlayerData(JSON playerJS){
			m_sFriendCode = playerJS.ToString("user_id");
			m_iRank = playerJS.ToInt("rank");
			m_sPlayerNickName = playerJS.ToString("nickname");
			m_ThirdParty.SetValue( playerJS.ToJSON( "third_party_info" ) );
			if( playerJS.fields.ContainsKey( "custom_country"))
			{
				m_sCountryCode = playerJS.ToString  ("custom_country");
			}
            if (playerJS.fields.ContainsKey("score"))
            {
                m_dScore = playerJS.ToDouble  ("score");
            }
            // Both keys fill the coin prize; when both are present, reward is read last and wins.
            if (playerJS.fields.ContainsKey("coin_prize"))
            {
                m_dCoinPrize = playerJS.ToDouble  ("coin_prize");
            }
			if( playerJS.fields.ContainsKey( "reward" ))
			{
				m_dCoinPrize = playerJS.ToDouble  ("reward");
			}
		}
        //目前只在登入页使用了这个接口，需要获取其他接口的时候用回 上面Json解析。
        public RacingPlayerData( string sFriendCode, string sPlayerNickName, int iRank, double dScore, double dCoinPrize,
								string sCountryCode, ThirdPartyType vThirdPartyType, string sThirdPartyID, string sThirdPartyPicUrl )
		{
			m_sFriendCode = sFriendCode;
			m_sPlayerNickName = sPlayerNickName;
			m_iRank = iRank;
            m_dScore = dScore;
			m_dCoinPrize = dCoinPrize;
			m_sCountryCode = sCountryCode;
			m_ThirdParty.SetValue( vThirdPartyType, sThirdPartyID, sThirdPartyPicUrl );
		}

		public override string ToString(){
			// The coin prize is argument 8, after the third-party values, but is printed fifth in
			// the text.
			return string.Format("[RacingPlayerData] m_sFriendCode:{0}, m_sPlayerNickName:{1}, m_iRank:{2}, m_dScore:{3}, m_dCoinPrize:{8}, m_sCountryCode:{4}, m_ThirdPartyType:{5}, m_sThirdPartyID:{6}, m_sThirdPartyPicUrl:{7}", m_sFriendCode, m_sPlayerNickName, m_iRank, m_dScore, m_sCountryCode, m_ThirdParty.m_Type, m_ThirdParty.m_sID, m_ThirdParty.m_sPicUrl, m_dCoinPrize);
		}
	}
}
