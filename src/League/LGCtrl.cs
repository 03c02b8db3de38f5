using System;
using Ark;
using UnityEngine;

namespace League
{
	/// <summary>
	/// Hub of the league (a timed slot race inside the machines): reads the league settings, and while
	/// a machine is open (SetGameID) polls the round's state and the player's rank every
	/// SynchronizeTime seconds; the in-game windows read the state from here and listen on
	/// s_ReceiveLGTip / s_ReceiveLGRank. The list windows get the whole reply (status and data) of
	/// their request, or null when it failed. One lives for the whole session.
	/// </summary>
	public class LGCtrl : LGBase
	{
		public static LGCtrl s_monoRef = null;

		public static VoidJSONCallBack s_ReceiveLGTip;
		public static VoidJSONCallBack s_ReceiveLGRank;
		public static VoidJSONCallBack s_ReceiveLGResultList;
		public static VoidJSONCallBack s_ReceiveLGFinalRank;
		public static VoidJSONCallBack s_ReceiveUserLGList;

		// Settings (GET_LG_SETTING).
		public float SynchronizeTime = 10f;
		public float UpdateRankTimeDuring = 1f;
		public float ShowUpMasterHintTime = 5f;
		public int RankDisplayEliteThrehold = 500;
		public int RankDisplayMasterThrehold = 100;
		public int MasterGetPrizeVIPLimit = 0;
		public double LGLevelThreshold = 0;

		// Round state (GET_LG_TIP / GET_LG_RANK).
		public LGState State = LGState.OFFLINE;
		public LGLevel LGLevel = LGLevel.ELITE;
		public double[] LevelPrizeAry = new double[2];
		public int TotalPlayerNum = 0;
		public int PrizeListLen = 0;
		public int UserRank = 0;

		private string m_strGameID = string.Empty;
		private double m_dLeftTime = 0;
		private float m_fLeftTimeAt = 0;

		/// <summary>Seconds left in the current state, counted down locally between replies.</summary>
		public double LeftTime
		{
			get { return Math.Max(0, m_dLeftTime - (Time.time - m_fLeftTimeAt)); }
		}

		void Awake()
		{
			if (s_monoRef != null && s_monoRef != this)
			{
				Destroy(gameObject);
				return;
			}
			s_monoRef = this;
			DontDestroyOnLoad(gameObject);
			gameObject.AddComponent<LGResultHandler>();
		}

		void OnDestroy()
		{
			if (s_monoRef == this)
			{
				s_monoRef = null;
			}
		}

		public void GetSetting()
		{
			Send(CMD.GET_LG_SETTING, new JSON(), CmdData.LEVEL.NOMRAL, (t, s, d, sn, w, e) =>
			{
				JSON data = GetData(s, d);
				if (data == null)
				{
					return;
				}
				SynchronizeTime = data.ToFloat("synchronize_time");
				UpdateRankTimeDuring = data.ToFloat("update_rank_time_during");
				ShowUpMasterHintTime = data.ToFloat("show_up_master_hint_time");
				RankDisplayEliteThrehold = data.ToInt("rank_display_elite_threhold");
				RankDisplayMasterThrehold = data.ToInt("rank_display_master_threhold");
				MasterGetPrizeVIPLimit = data.ToInt("master_get_prize_vip_limit");
				LGLevelThreshold = data.ToDouble("lg_level_threshold");
				if (SynchronizeTime <= 0)
				{
					SynchronizeTime = 10f;
				}
			});
		}

		/// <summary>The machine the player is in; empty stops the polling (lobby).</summary>
		public void SetGameID(string _strGameID)
		{
			m_strGameID = _strGameID ?? string.Empty;
			CancelInvoke("GetTipRankImmediately");
			if (m_strGameID.Length == 0)
			{
				State = LGState.OFFLINE;
			}
		}

		/// <summary>Asks for the round state now, then again every SynchronizeTime seconds while in a machine.</summary>
		public void GetTipRankImmediately()
		{
			CancelInvoke("GetTipRankImmediately");
			if (m_strGameID.Length == 0)
			{
				return;
			}
			JSON req = new JSON();
			req["game_id"] = m_strGameID;
			Send(CMD.GET_LG_TIP, req, CmdData.LEVEL.NOMRAL, (t, s, d, sn, w, e) =>
			{
				JSON data = GetData(s, d);
				if (data != null)
				{
					ReadTip(data);
					if (s_ReceiveLGTip != null)
					{
						s_ReceiveLGTip(data);
					}
					if (State == LGState.CONTEST)
					{
						GetRank();
					}
				}
				if (m_strGameID.Length > 0)
				{
					Invoke("GetTipRankImmediately", SynchronizeTime);
				}
			});
		}

		private void GetRank()
		{
			JSON req = new JSON();
			req["game_id"] = m_strGameID;
			Send(CMD.GET_LG_RANK, req, CmdData.LEVEL.NOMRAL, (t, s, d, sn, w, e) =>
			{
				JSON data = GetData(s, d);
				if (data == null)
				{
					return;
				}
				UserRank = data.ToInt("user_rank");
				TotalPlayerNum = data.ToInt("total_player_num");
				PrizeListLen = data.ToInt("prize_list_len");
				if (s_ReceiveLGRank != null)
				{
					s_ReceiveLGRank(data);
				}
			});
		}

		/// <summary>status (offline/ready/coming/contest/end), left_time, player_lg_level, level_prize[master, elite], result_list[] of finished rounds.</summary>
		private void ReadTip(JSON _data)
		{
			string strState = _data.ToString("status");
			LGState state;
			State = !string.IsNullOrEmpty(strState) && Enum.TryParse(strState.ToUpper(), out state) ? state : LGState.OFFLINE;
			m_dLeftTime = _data.ToDouble("left_time");
			m_fLeftTimeAt = Time.time;
			LGLevel = _data.ToInt("player_lg_level") == 0 ? LGLevel.Master : LGLevel.ELITE;
			double[] prizes = _data.ToArray<double>("level_prize");
			if (prizes != null && prizes.Length >= 2)
			{
				LevelPrizeAry = prizes;
			}
			if (_data.fields.ContainsKey("total_player_num"))
			{
				TotalPlayerNum = _data.ToInt("total_player_num");
			}
			JSON[] results = _data.ToArray<JSON>("result_list");
			for (int i = 0; results != null && i < results.Length; i++)
			{
				LGResultHandler.s_monoRef.AddResult(results[i]);
			}
		}

		public void GetLGResultList(int _iDateRange)
		{
			JSON req = new JSON();
			req["date_range"] = _iDateRange;
			Send(CMD.GET_LG_RESULT_LIST, req, CmdData.LEVEL.NOMRAL, (t, s, d, sn, w, e) => Forward(s_ReceiveLGResultList, s, d));
		}

		public void GetLGFinalRank(string _strSn)
		{
			JSON req = new JSON();
			req["lg_sn"] = _strSn;
			Send(CMD.GET_LG_FINAL_RANK, req, CmdData.LEVEL.NOMRAL, (t, s, d, sn, w, e) => Forward(s_ReceiveLGFinalRank, s, d));
		}

		public void GetUserLGList(string _strUserID, int _iDateType)
		{
			JSON req = new JSON();
			req["user_id"] = _strUserID;
			req["date_type"] = _iDateType;
			Send(CMD.GET_USER_LG_LIST, req, CmdData.LEVEL.NOMRAL, (t, s, d, sn, w, e) => Forward(s_ReceiveUserLGList, s, d));
		}

		/// <summary>Shows the top player of a finished round on the winner HUD (hud_type LG_MASTER_TOP1 or LG_POINT_TOP1).</summary>
		public void ShowWinnerHUD(RacingPlayerData _player, string _strHudType)
		{
			if (_player == null)
			{
				return;
			}
			JSON hud = new JSON();
			hud["hud_type"] = _strHudType;
			hud["user_id"] = _player.m_sFriendCode;
			hud["nick_name"] = _player.m_sPlayerNickName;
			hud["country"] = _player.m_sCountryCode;
			hud["prize"] = _player.m_dCoinPrize;
			hud["reward"] = _player.m_dCoinPrize;
			JSON thirdParty = new JSON();
			thirdParty["id"] = _player.m_sThirdPartyID;
			thirdParty["pic_url"] = _player.m_sThirdPartyPicUrl;
			thirdParty["type"] = _player.m_ThirdPartyType.ToString();
			hud["third_party_info"] = thirdParty;
			HUDManager.Instance.AddHUDMsg(new HUDManager.HUDMsgInfo(HUDManager.HUD_MSG_GOBJ_NAME.LEAGUE_WINNER_HUD, hud, HUDManager.HUD_MSG_PRIORITY_SEQUENCE.LEAGUE_WINNER));
		}

		private static JSON GetData(ArkClient.ResultStatus _status, JSON _reply)
		{
			if (_status != ArkClient.ResultStatus.OK || _reply == null || _reply.ToJSON("status").ToInt("id") != 0)
			{
				return null;
			}
			return _reply.ToJSON("data");
		}

		private static void Forward(VoidJSONCallBack _event, ArkClient.ResultStatus _status, JSON _reply)
		{
			if (_event != null)
			{
				_event(_status == ArkClient.ResultStatus.OK ? _reply : null);
			}
		}
	}
}
