/*
 * Data holders for league results: an entry per ranked player, a prize bracket, a player's league
 * point and rank change, and the result of a race that bundles these. The player entry and the
 * point-rank record can parse server JSON; the other two are filled through their public fields.
 */
using UnityEngine;
using System.Collections.Generic;

namespace League
{
	public class RacingPlayerData
	{
		public string m_sFriendCode = string.Empty;	
		public string m_sPlayerNickName = string.Empty;
		public int m_iRank;
		public double m_dScore;

		public double m_dCoinPrize;

		public string m_sCountryCode = string.Empty;
		public ThirdPartyType m_ThirdPartyType;	
		public string m_sThirdPartyID = string.Empty;
		public string m_sThirdPartyPicUrl = string.Empty;

		/// <summary>
		/// Player id, rank and nickname are read unconditionally; the other keys are optional and
		/// leave their defaults when absent.
		/// </summary>
		public RacingPlayerData(JSON playerJS)
		{
			m_sFriendCode = playerJS.ToString("user_id");
			m_iRank = playerJS.ToInt("rank");
			m_sPlayerNickName = playerJS.ToString("nickname");
			BaseFunc.ThirdPartyDataParse(playerJS.ToJSON("third_party_info"), ref m_ThirdPartyType, ref m_sThirdPartyID, ref m_sThirdPartyPicUrl);
			if (playerJS.fields.ContainsKey("country"))
			{
				m_sCountryCode = playerJS.ToString("country");
			}
				
			// When both country keys exist, custom_country wins because it is read second.
			if(playerJS.fields.ContainsKey("custom_country"))
			{
				m_sCountryCode = playerJS.ToString("custom_country");
			}

			if(playerJS.fields.ContainsKey("score"))
			{
                m_dScore = playerJS.ToDouble("score");
			}

			if(playerJS.fields.ContainsKey("coin_prize"))
			{
				m_dCoinPrize = playerJS.ToDouble("coin_prize");
			}

			// Likewise, reward overrides coin_prize when both are present.
			if(playerJS.fields.ContainsKey("reward"))
			{
				m_dCoinPrize = playerJS.ToDouble("reward");
			}
		}

		public RacingPlayerData(string sFriendCode, string sPlayerNickName, int iRank, double dScore, double dCoinPrize, string sCountryCode, ThirdPartyType vThirdPartyType, string sThirdPartyID, string sThirdPartyPicUrl)
		{
			m_sFriendCode = sFriendCode;
			m_sPlayerNickName = sPlayerNickName;
			m_iRank = iRank;
			m_dScore = dScore;
			m_dCoinPrize = dCoinPrize;
			m_sCountryCode = sCountryCode;
			m_ThirdPartyType = vThirdPartyType;
			m_sThirdPartyID  = sThirdPartyID;
			m_sThirdPartyPicUrl = sThirdPartyPicUrl;
		}


		public override string ToString ()
		{
			// The prize is argument 8 but is printed after the score, so the format indexes do not
			// follow argument order.
			return string.Format ("[RacingPlayerData] m_sFriendCode:{0}, m_sPlayerNickName:{1}, m_iRank:{2}, m_dScore:{3}, m_dCoinPrize:{8}, m_sCountryCode:{4}, m_ThirdPartyType:{5}, m_sThirdPartyID:{6}, m_sThirdPartyPicUrl:{7}", m_sFriendCode, m_sPlayerNickName, m_iRank, m_dScore, m_sCountryCode, m_ThirdPartyType, m_sThirdPartyID, m_sThirdPartyPicUrl, m_dCoinPrize);
		}
	}

	public class PrizeData
	{	
		/// <summary>
		/// A value of -1 marks an unset bracket, and Reset restores it.
		/// </summary>
		public int m_iMinRank = -1;
		public int m_iMaxRank = -1;
		public double m_dPrize = -1;

		public PrizeData():base()
		{

		}

		public void Reset()
		{
			m_iMinRank = -1;
			m_iMaxRank = -1;
			m_dPrize = -1;
		}

		public string GetRankString()
		{
			string sRankString = string.Empty;
			// Ranks are stored zero-based and shown one-based: 0 to 0 gives #1, and 3 to 9 gives
			// #4~10. A max below the min also prints a single rank.
			if(m_iMinRank >= m_iMaxRank)
			{
                sRankString = "#" + (m_iMinRank + 1);
			}
			else
			{
                sRankString = "#" + (m_iMinRank + 1) + "~" + (m_iMaxRank + 1);
			}

			return sRankString;
		}

		public string GetPrizeString()
		{
			// N0 rounds to a whole number with group separators for the current culture.
			string sPrizeString = m_dPrize.ToString("N0");
			return sPrizeString;
		}


	}

	public class LeaguePointRankData
	{
		/// <summary>
		/// The JSON path never sets the level, so it stays ELITE unless the full constructor is
		/// used.
		/// </summary>
		public LGLevel m_LGLevel = LGLevel.ELITE;
        public int     m_iRank;
        public int     m_iRankDelta;
        public double  m_dLGPoint;
        public double  m_dLGPointDelta;
        public int     m_iRemainGames;

		public LeaguePointRankData():base()
		{
			
		}

		public LeaguePointRankData(LGLevel vLGLevel, int iRank, int iRankDelta, double dLGPoint, double dLGPointDelta, int iRemainGames):base()
		{
			m_LGLevel = vLGLevel;
			m_iRank = iRank;	
			m_iRankDelta = iRankDelta;
			m_dLGPoint = dLGPoint;
			m_dLGPointDelta = dLGPointDelta;
			m_iRemainGames = iRemainGames;
		}

		/// <summary>
		/// Chains to the empty constructor, then parses.
		/// </summary>
		public LeaguePointRankData(JSON dataJS):this()
		{
			Init(dataJS);
		}

		public void Init(JSON dataJS)
		{
			// All five keys must be present. If any is missing, every field keeps its prior value,
			// so a partial object is never applied.
			if(!dataJS.fields.ContainsKey("rank"))
			{
				return;
			}

			if(!dataJS.fields.ContainsKey("rank_delta"))
			{
				return;
			}

			if(!dataJS.fields.ContainsKey("point"))
			{
				return;
			}

			if(!dataJS.fields.ContainsKey("point_delta"))
			{
				return;
			}

			if(!dataJS.fields.ContainsKey("remain_games"))
			{
				return;
			}

			m_iRank = dataJS.ToInt("rank");
			m_iRankDelta = dataJS.ToInt("rank_delta");
			m_dLGPoint = dataJS.ToDouble("point");
			m_dLGPointDelta = dataJS.ToDouble("point_delta");
			m_iRemainGames = dataJS.ToInt("remain_games");
		}


		public override string ToString ()
		{
            return string.Format("[LeaguePointRankData] m_LGLevel:{0}, m_iRank:{1}, m_iRankDelta:{2}, m_dLGPoint:{3}, m_dLGPointDelta:{4}, m_iRemainGames:{5}"
                , m_LGLevel, m_iRank, m_iRankDelta, m_dLGPoint, m_dLGPointDelta, m_iRemainGames);
        }

	}
		
	/// <summary>
	/// the league point and rank data that update in this league
	/// </summary>
	public class RacingResultData
	{
		/// <summary>
		/// my self rank
		/// </summary>
		public int m_iRank;

		/// <summary>
		/// league SN (player location tag)
		/// </summary>
        public string m_sLGSN                          = string.Empty;

		/// <summary>
		/// localized league name
		/// </summary>
		public string m_sLGName = string.Empty;

		/// <summary>
		/// player league level
		/// </summary>
		public LGLevel m_LGLevel = LGLevel.ELITE;

		/// <summary>
		/// coin prize a player earns in last race
		/// </summary>
		public double m_dCoinPrize = -1;

		/// <summary>
		/// the league points in last race
		/// </summary>
		public double m_dLGPoint = -1;

		/// <summary>
		/// the league rank data
		/// </summary>
        public LeaguePointRankData m_LeaguePointRankData = new LeaguePointRankData();

		/// <summary>
		/// league top players data
		/// </summary>
        public List<RacingPlayerData> m_TopPlayerList    = new List<RacingPlayerData>();

		/// <summary>
		/// Starts with -1 for prize and points, an empty rank record and an empty top-player list,
		/// so none of its references is null.
		/// </summary>
		public RacingResultData()
		{

		}

		public override string ToString ()
		{
            // The league name field is not included in this output.
            return string.Format("[RacingResultData] m_LGLevel:{0}, m_iRank:{1}, m_dCoinPrize:{2}, m_dLGPoint:{3}, m_LeaguePointRankData:{4}, m_TopPlayerList.Count:{5}, m_sLGSN: {6}"
                , m_LGLevel, m_iRank, m_dCoinPrize, m_dLGPoint, m_LeaguePointRankData.ToString(), m_TopPlayerList.Count, m_sLGSN);
		}
	}
}
