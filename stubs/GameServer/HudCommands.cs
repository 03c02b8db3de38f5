// The VIP page's command of the game-server stand-in, and the jackpot winners the lobby's banners show.
//   GET_VIP_INFO -> {user_vip_status {vip_level, vip_point} (the player's), vip_level_info: one row per VIP
//        level 1..6 {vip_level, need_vip_point, next_vip_point (VipLevelPoints apart, the steps
//        COMMIT_PURCHASE levels up by), buy_coin_odds (the shop's VIP coin rate), add_point_odds,
//        share_post_odds, daily_bonus_odds and daily_sicbo_odds (1 + the dice bonus's VIP share)}}
//   GET_JP_INFO (LobbyCommands') also carries winner_info {winner_history: the wins
//        newest first {jp_id, create_time, user_id, nickname (the winner's then), game_id, jp_coin, jp_type,
//        third_party_info{type, id}}}; JackpotWon records a win.
//   GET_NEW_JP_STATUS -> {jp_list: the pools GET_JP_INFO tells of, a linked GRAND pool with its major and minor counters
//        (JackpotCounters), each {game_id, jp_type, coin, rate (JackpotRate a second, the count-up between asks), min_bet,
//        event, must_hit_by, life_time (seconds to a limit's end), num_type (jackpot_3 for the three counters, ingame)}, the
//        pool again as jp_type ingame for a game without its own in-game pool (the figure of the game's bet window), and
//        the top bar's high-roller pools (game_id "topbar", jp_type hrc_layer_a: all the linked GRAND pools together,
//        hrc_layer_b: half of that; min_bet TopbarMinBet)}
//   GET_IN_GAME_JP_STATUS {game_id} -> {"0", "1"...: the game's counters in that order (none for a game without a pool),
//        jp_winners: the game's winners, newest first (as winner_history's)}
//   GET_RANK_DATA {range Daily|Yesterday|Total, sort_by TotalWin|SingleWin|League} -> {rank_list: the players by
//        score, highest first {rank, nickname, score, reward{coin} (RankRewards by place), game_level, custom_country,
//        user_id, third_party_info}, me (the asker's row; rank 0 off the list), is_league, vip_limit, count_down_time
//        (seconds to the next UTC day on Daily, else 0), web_rank_active}; SlotWon records each slot spin's win (no day has
//        rolled over here, so Yesterday is empty), League its wins while the league runs (TournamentCommands' LeagueHours).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class StandInServer
	{
		const int VipLevelPoints = 550, JackpotRate = 5, TopbarMinBet = 5000;

		readonly List<JsonObject> m_jackpotWins = new List<JsonObject>();
		readonly Dictionary<string, Dictionary<Player, double>> m_rankScores = new Dictionary<string, Dictionary<Player, double>>();
		public int[] RankRewards = { 1000000, 500000, 200000 };
		public int RankVipLimit = 2;
		public float JackpotWinnerHudStayTime = 30; // the settings' jackpot_winner_hud_staytime: seconds a winner's banner stays up (the client's default)

		/// <summary>A slot spin's win for p: adds to today's and the all-time total win (and league points while the league
		/// runs), raises the single-win bests.</summary>
		public void SlotWon(Player p, double win)
		{
			int hour = DateTime.UtcNow.Hour;
			bool league = hour >= LeagueHours.From && hour < LeagueHours.To;
			lock (m_rankScores)
				foreach (string board in new[] { "Daily/TotalWin", "Total/TotalWin", "Daily/SingleWin", "Total/SingleWin", "Daily/League", "Total/League" })
				{
					if (board.EndsWith("League") && !league) continue;
					if (!m_rankScores.TryGetValue(board, out Dictionary<Player, double> scores)) m_rankScores[board] = scores = new Dictionary<Player, double>();
					scores[p] = !board.EndsWith("SingleWin") ? scores.GetValueOrDefault(p) + win : Math.Max(scores.GetValueOrDefault(p), win);
				}
		}

		/// <summary>A jackpot paid to p on a game (the spin that hits a pool); the lobby's winner list shows it.</summary>
		public void JackpotWon(Player p, string gameId, double coin, string jpType)
		{
			lock (m_jackpotWins)
				m_jackpotWins.Insert(0, new JsonObject
				{
					["jp_id"] = "jp" + m_jackpotWins.Count, ["create_time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), ["user_id"] = p.ArkId,
					["nickname"] = p.Nickname, ["game_id"] = gameId, ["jp_coin"] = coin, ["jp_type"] = jpType,
					["third_party_info"] = ThirdParty(p),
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
			CmdHandlers["GET_RANK_DATA"] = (p, d) =>
			{
				string range = (string)d["range"], sort = (string)d["sort_by"];
				List<KeyValuePair<Player, double>> ranked;
				lock (m_rankScores)
					ranked = m_rankScores.TryGetValue(range + "/" + sort, out Dictionary<Player, double> scores) ? scores.OrderByDescending(s => s.Value).ToList() : new List<KeyValuePair<Player, double>>();
				Func<Player, double, int, JsonObject> row = (q, score, rank) => new JsonObject
				{
					["rank"] = rank, ["nickname"] = q.Nickname, ["score"] = score, ["reward"] = new JsonObject { ["coin"] = rank >= 1 && rank <= RankRewards.Length ? RankRewards[rank - 1] : 0 },
					["game_level"] = q.Level, ["custom_country"] = q.Country, ["user_id"] = q.ArkId, ["third_party_info"] = ThirdParty(q),
				};
				int mine = ranked.FindIndex(s => s.Key == p) + 1;
				DateTime now = DateTime.UtcNow;
				return new JsonObject
				{
					["rank_list"] = new JsonArray(ranked.Select((s, i) => (JsonNode)row(s.Key, s.Value, i + 1)).ToArray()),
					["me"] = row(p, mine > 0 ? ranked[mine - 1].Value : 0, mine), ["is_league"] = sort == "League", ["vip_limit"] = RankVipLimit,
					["count_down_time"] = range == "Daily" ? (long)(now.Date.AddDays(1) - now).TotalSeconds : 0, ["web_rank_active"] = false,
				};
			};
			CmdHandlers["GET_NEW_JP_STATUS"] = JackpotStatus;
			CmdHandlers["GET_IN_GAME_JP_STATUS"] = InGameJackpotStatus;
			AddAchievementHandlers();
			var jpInfo = CmdHandlers["GET_JP_INFO"];
			CmdHandlers["GET_JP_INFO"] = (p, d) =>
			{
				JsonObject reply = jpInfo(p, d);
				lock (m_jackpotWins)
					reply["winner_info"] = new JsonObject { ["winner_history"] = new JsonArray(m_jackpotWins.Select(w => w.DeepClone()).ToArray()) };
				return reply;
			};
		}

		/// <summary>A pool's counters as a machine shows them: a linked GRAND pool's grand, major and minor (a fifth and a
		/// twentieth of it, which the mahjong jackpot pays), an in-game pool's own.</summary>
		static (string type, long coin)[] JackpotCounters(JsonNode pool)
		{
			long coin = pool["jp_coin"].GetValue<long>();
			return (string)pool["jp_type"] == "grand" ? new[] { ("grand", coin), ("major", coin / 5), ("minor", coin / 20) } : new[] { ((string)pool["jp_type"], coin) };
		}

		/// <summary>GET_IN_GAME_JP_STATUS {game_id}: the game's counters by index ("0", "1"...) and its jackpot winners.</summary>
		JsonObject InGameJackpotStatus(Player p, JsonObject data)
		{
			JsonObject info = JackpotInfo(p, data), reply = new JsonObject();
			string game = (string)data["game_id"];
			var counters = info["jp_info"].AsArray().Concat(info["ingame_jp"].AsArray()).Where(j => (string)j["game_id"] == game).SelectMany(JackpotCounters).ToArray();
			for (int i = 0; i < counters.Length; i++) reply[i.ToString()] = counters[i].coin;
			lock (m_jackpotWins)
				reply["jp_winners"] = new JsonArray(m_jackpotWins.Where(w => (string)w["game_id"] == game).Select(w => w.DeepClone()).ToArray());
			return reply;
		}

		JsonObject JackpotStatus(Player p, JsonObject data)
		{
			JsonObject info = JackpotInfo(p, data);
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			JsonArray list = new JsonArray();
			long linked = 0;
			var ownPools = info["ingame_jp"].AsArray().Select(j => (string)j["game_id"]).ToHashSet();
			foreach (JsonObject pool in info["jp_info"].AsArray().Concat(info["ingame_jp"].AsArray()).Select(x => x.AsObject()))
			{
				JsonObject e = pool["jp_event"] as JsonObject;
				long coin = pool["jp_coin"].GetValue<long>();
				if ((string)pool["jp_type"] == "grand") linked += coin;
				var counters = JackpotCounters(pool).ToList();
				if (!ownPools.Contains((string)pool["game_id"])) counters.Add(("ingame", coin)); // the machine's pool, as its bet window reads it
				foreach (var counter in counters)
					list.Add(new JsonObject
					{
						["game_id"] = pool["game_id"].DeepClone(), ["jp_type"] = counter.type, ["coin"] = counter.coin, ["rate"] = JackpotRate, ["min_bet"] = 0,
						["event"] = e != null ? e["event"].DeepClone() : "normal", ["must_hit_by"] = e?["must_hit_by"]?.DeepClone() ?? 0,
						["life_time"] = e != null && (string)e["event"] == "limit" ? pool["end_time"].GetValue<long>() - now : 0,
						["num_type"] = (string)pool["jp_type"] == "grand" ? "jackpot_3" : "ingame",
					});
			}
			foreach (var layer in new[] { ("hrc_layer_a", linked), ("hrc_layer_b", linked / 2) })
				list.Add(new JsonObject { ["game_id"] = "topbar", ["jp_type"] = layer.Item1, ["coin"] = layer.Item2, ["rate"] = JackpotRate, ["min_bet"] = TopbarMinBet, ["event"] = "normal" });
			return new JsonObject { ["jp_list"] = list };
		}
	}
}
