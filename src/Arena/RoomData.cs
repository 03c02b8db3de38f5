/*
 * Arena room read from one room JSON: id, skin, title, status, end times, game id, play interval,
 * player counts, winner count, entry fee, total prize, the ranked prize list and the user's best
 * rank. Each prize list entry becomes a PrizeData ranked by position from 1.
 */
using System.Collections.Generic;
using System;

namespace Arena
{
	public class RoomData
	{
		public string m_sID = string.Empty;
		public int m_iSkinID;
		public string m_sTitle = string.Empty;
		public RoomStatus m_Status = RoomStatus.NONE;
		/// <summary>
		/// Whole-number value from entry_end_time; the JSON number is read as a double and
		/// converted below.
		/// </summary>
		public long m_lEntryEndTimeStamp; // 報名截止時間
		/// <summary>
		/// Whole-number value from recovery_end_time, converted the same way as the entry end time.
		/// </summary>
		public long m_lRecoveryEndTime;
		public string m_sGameID = string.Empty;
		public double m_dPlayTimeInterval;//game 結束每次间隔時間
		public int m_iMaxPlayerCount;      // max_player_count		
		public int m_iJoinPlayerCount;		// join_player_count
		public CurrencyData m_EntryPriceData = new CurrencyData();
		public CurrencyData m_TotalPrizeData = new CurrencyData();
		public int m_iWinnerCount;          // winner_count
		public List<PrizeData> m_PrizeList = new List<PrizeData>();
		public int m_iUserRank;
	
		public RoomData ( JSON dataJS ){
			m_sID = dataJS.ToString("room_id");
			m_iSkinID = dataJS.ToInt("room_skin_id");
			m_sTitle = dataJS.ToString("room_title");
			// The int is cast to RoomStatus as is; a value with no matching member is still
			// stored.
			m_Status = (RoomStatus)dataJS.ToInt("status");
			// Convert.ToInt64 rounds a double to the nearest whole number, with halves going to
			// the even one: 1.5 gives 2 and 2.5 also gives 2.
			m_lEntryEndTimeStamp = Convert.ToInt64(dataJS.ToDouble("entry_end_time"));
			m_lRecoveryEndTime = Convert.ToInt64(dataJS.ToDouble("recovery_end_time"));
			m_sGameID = dataJS.ToString("game_id");
			m_dPlayTimeInterval = dataJS.ToDouble("play_time_interval");
			m_iMaxPlayerCount = dataJS.ToInt("max_player_count");
			m_iJoinPlayerCount = dataJS.ToInt("join_player_count");
			m_iWinnerCount = dataJS.ToInt("winner_count");

			m_EntryPriceData.SetValue(dataJS.ToJSON("fee"));
			m_TotalPrizeData.SetValue(dataJS.ToJSON("total_prize"));
			JSON[] _PrizeAry = dataJS.ToArray<JSON>("prize_list");
			for(int i = 0; i < _PrizeAry.Length; i++ ){
				// Rank is the position in prize_list plus one, so the first entry is rank 1.
				m_PrizeList.Add( new PrizeData( i+1, _PrizeAry[i] ) );
			}
			m_iUserRank = dataJS.ToInt("user_best_rank");
		}

	}
}
