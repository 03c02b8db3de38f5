// The VIP page's command of the game-server stand-in, and the jackpot winners the lobby's banners show.
//   GET_VIP_INFO -> {user_vip_status {vip_level, vip_point} (the player's), vip_level_info: one row per VIP
//        level 1..6 {vip_level, need_vip_point, next_vip_point (VipLevelPoints apart, the steps
//        COMMIT_PURCHASE levels up by), buy_coin_odds (the shop's VIP coin rate), add_point_odds,
//        share_post_odds, daily_bonus_odds and daily_sicbo_odds (1 + the dice bonus's VIP share)}}
//   GET_JP_INFO (LobbyCommands') also carries, once a jackpot was won, winner_info {winner_history: the wins
//        newest first {jp_id, create_time, user_id, nickname (the winner's then), game_id, jp_coin, jp_type,
//        third_party_info{type, id}}}; JackpotWon records a win.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class StandInServer
	{
		const int VipLevelPoints = 550;

		readonly List<JsonObject> m_jackpotWins = new List<JsonObject>();

		/// <summary>A jackpot paid to p on a game (the spin that hits a pool); the lobby's winner list shows it.</summary>
		public void JackpotWon(Player p, string gameId, double coin, string jpType)
		{
			lock (m_jackpotWins)
				m_jackpotWins.Insert(0, new JsonObject
				{
					["jp_id"] = "jp" + m_jackpotWins.Count, ["create_time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), ["user_id"] = p.ArkId,
					["nickname"] = p.Nickname, ["game_id"] = gameId, ["jp_coin"] = coin, ["jp_type"] = jpType,
					["third_party_info"] = new JsonObject { ["type"] = "guest", ["id"] = p.ArkId },
				});
		}

		partial void AddHudHandlers()
		{
			CmdHandlers["GET_VIP_INFO"] = (p, d) =>
			{
				JsonArray rows = new JsonArray(Enumerable.Range(1, 6).Select(lv => (JsonNode)new JsonObject
				{
					["vip_level"] = lv, ["need_vip_point"] = (lv - 1) * VipLevelPoints, ["next_vip_point"] = lv * VipLevelPoints,
					["buy_coin_odds"] = (100 + 10 * lv) / 100.0, ["add_point_odds"] = 1, ["share_post_odds"] = 1,
					["daily_bonus_odds"] = 1 + VipBonusOdds()[lv] / 100.0, ["daily_sicbo_odds"] = 1 + VipBonusOdds()[lv] / 100.0,
				}).ToArray());
				return new JsonObject { ["user_vip_status"] = new JsonObject { ["vip_level"] = p.VipLevel, ["vip_point"] = p.VipPoint }, ["vip_level_info"] = rows };
			};
			var jpInfo = CmdHandlers["GET_JP_INFO"];
			CmdHandlers["GET_JP_INFO"] = (p, d) =>
			{
				JsonObject reply = jpInfo(p, d);
				lock (m_jackpotWins)
					if (m_jackpotWins.Count > 0)
						reply["winner_info"] = new JsonObject { ["winner_history"] = new JsonArray(m_jackpotWins.Select(w => w.DeepClone()).ToArray()) };
				return reply;
			};
		}
	}
}
