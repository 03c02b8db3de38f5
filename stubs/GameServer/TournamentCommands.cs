// Stand-in for the game server's arena commands: a room charges its ticket fee for a seat, which holds an arena
// balance played on the room's machine (the spins, on the new machines, are in TournamentMachineCommands.cs: paid from
// the seat's balance; their wins are the seat's score). The live info tells the seat's rank among the room's seats by
// score. The run ends when the balance can't pay the smallest bet or the player gives up; the prize is paid once, by
// that rank.
//   ENTER_ARENA_LOBBY {center_id} -> {center_list[{center_id, center_name}], now_center_id, arena_room_list[{room_id,
//        room_title, game_id, game_name, status (1 join, 2 recovery: the player's unfinished seat), entry_end_time,
//        fee{ticket}, total_prize{coin}, prize_list[{min, max, coin}], max/join_player_count, winner_count,
//        user_best_rank (the best of the player's finished runs in the room; 0: none)}], user_status{ticket, coin, game_level}, is_special_sale, refresh_inteval}
//   GET_ARENA_NEW_RESULT {} -> {new_event_count, prize_list[{room_id, seat_sn, rank, score, prize{coin}}]: the player's
//        finished runs whose prize waits}
//   ENTER_ARENA_ROOM {room_id} -> the seat (a new one for the fee; the unfinished one again: recovery_flag), or 714
//        (tickets short), 716 (no such room). ARENA_GIVE_UP, GET_ARENA_LIVE_INFO, COLLECT_ARENA_PRIZE {room_id, seat_sn}:
//        another seat 717; a prize not due (unfinished, collected) 718. GET_ARENA_LIVE_INFO's neighbor_front/neighbor_behind
//        are the room's other seats: {rank, score, user_id, nickname, country}.
//   GET_ARENA_USER_HISTORY {} -> {history[{room_id, rank, user_id, nickname, country, third_party_info, score,
//        prize{coin}}]: the player's finished runs}
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class StandInServer
	{
		sealed class ArenaSeat
		{
			public string Sn, Room;
			public double Balance, Score;
			public bool Finished, Collected;
		}

		// Arena rooms: id, ticket fee, seat balance, game, prizes by rank (1st, 2nd, 3rd).
		static readonly object[][] s_arenaRooms = { new object[] { "arena_1", 2, 100, "dalverexWitchForest", new[] { 50000, 20000, 10000 } } };
		// Scores of the room's other seats, which a run's score is ranked against.
		static readonly double[] s_arenaRivals = { 250, 50 };

		readonly Dictionary<Player, ArenaSeat> m_arenaSeats = new Dictionary<Player, ArenaSeat>();
		// Every seat taken, in order (the player's finished runs stay listed and their prizes due after a new seat).
		readonly List<KeyValuePair<Player, ArenaSeat>> m_arenaRuns = new List<KeyValuePair<Player, ArenaSeat>>();
		int m_nextSeat = 1;

		// The seat's state; a game's start also has the room's (its end of play, its prizes).
		JsonObject ArenaInfo(ArenaSeat s, bool room = false)
		{
			JsonObject info = new JsonObject { ["balance"] = s.Balance, ["score"] = s.Score, ["is_finished"] = s.Finished, ["loading_tips"] = new JsonArray() };
			if (!room) return info;
			int[] prizes = (int[])s_arenaRooms.First(r => (string)r[0] == s.Room)[4];
			info["play_end_time"] = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 86400;
			info["winner_count"] = prizes.Length;
			info["total_prize"] = new JsonObject { ["coin"] = prizes.Sum() };
			info["prize_list"] = new JsonArray(prizes.Select((c, i) => (JsonNode)new JsonObject { ["min"] = i + 1, ["max"] = i + 1, ["coin"] = c }).ToArray());
			return info;
		}

		// Rank of a score among the room's seats (the rivals and the given scores): one more than the seats ahead of it.
		static int ArenaRank(double score, params double[] others) { return 1 + s_arenaRivals.Concat(others).Count(x => x > score); }

		ArenaSeat Seat(Player p, JsonObject d)
		{
			return m_arenaRuns.FirstOrDefault(x => x.Key == p && x.Value.Sn == FeatStr(d, "seat_sn") && x.Value.Room == FeatStr(d, "room_id")).Value;
		}

		partial void AddTournamentHandlers()
		{
			AddGroupCompetitionHandlers();
			AddCentreHandlers();
			AddTournamentMachineHandlers();
			AddLeagueHandlers();
			AddPkListHandlers();
			CmdHandlers["ENTER_ARENA_LOBBY"] = (p, d) =>
			{
				long end = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 86400;
				ArenaSeat seat = m_arenaSeats.GetValueOrDefault(p);
				return new JsonObject
				{
					["center_list"] = new JsonArray(new JsonObject { ["center_id"] = "C1", ["center_name"] = "Arena" }), ["now_center_id"] = "C1",
					["arena_room_list"] = new JsonArray(s_arenaRooms.Select(r => (JsonNode)new JsonObject
					{
						["room_id"] = (string)r[0], ["room_title"] = (string)r[3], ["game_id"] = (string)r[3], ["game_name"] = ((string)r[3]).Replace("dalverex", string.Empty),
						["status"] = seat != null && seat.Room == (string)r[0] && !seat.Finished ? 2 : 1, ["entry_end_time"] = end, ["recovery_end_time"] = end,
						["fee"] = new JsonObject { ["ticket"] = (int)r[1] }, ["total_prize"] = new JsonObject { ["coin"] = ((int[])r[4]).Sum() },
						["prize_list"] = new JsonArray(((int[])r[4]).Select((c, i) => (JsonNode)new JsonObject { ["min"] = i + 1, ["max"] = i + 1, ["coin"] = c }).ToArray()),
						["max_player_count"] = s_arenaRivals.Length + 1, ["join_player_count"] = s_arenaRivals.Length, ["winner_count"] = ((int[])r[4]).Length,
						["user_best_rank"] = m_arenaRuns.Where(x => x.Key == p && x.Value.Room == (string)r[0] && x.Value.Finished).Select(x => ArenaRank(x.Value.Score)).DefaultIfEmpty(0).Min(),
					}).ToArray()),
					["user_status"] = new JsonObject { ["ticket"] = Feature(p).Ticket, ["coin"] = p.Coin, ["game_level"] = p.Level }, ["is_special_sale"] = false, ["refresh_inteval"] = 30,
				};
			};
			CmdHandlers["GET_ARENA_NEW_RESULT"] = (p, d) =>
			{
				var due = m_arenaRuns.Where(x => x.Key == p && x.Value.Finished && !x.Value.Collected).Select(x => x.Value).ToList();
				return new JsonObject
				{
					["new_event_count"] = due.Count,
					["prize_list"] = new JsonArray(due.Select(s => (JsonNode)new JsonObject { ["room_id"] = s.Room, ["seat_sn"] = s.Sn, ["rank"] = ArenaRank(s.Score), ["score"] = s.Score, ["prize"] = new JsonObject { ["coin"] = ArenaPrize(s) } }).ToArray()),
				};
			};
			CmdHandlers["ENTER_ARENA_ROOM"] = (p, d) =>
			{
				object[] room = s_arenaRooms.FirstOrDefault(r => (string)r[0] == FeatStr(d, "room_id"));
				FeatureState f = Feature(p);
				if (room == null) return new JsonObject { ["status_id"] = 716 };
				bool recovery = m_arenaSeats.TryGetValue(p, out ArenaSeat s) && s.Room == (string)room[0] && !s.Finished;
				if (!recovery)
				{
					if (f.Ticket < (int)room[1]) return new JsonObject { ["status_id"] = 714 };
					f.Ticket -= (int)room[1];
					m_arenaSeats[p] = s = new ArenaSeat { Sn = "seat" + m_nextSeat++, Room = (string)room[0], Balance = (int)room[2] };
					m_arenaRuns.Add(new KeyValuePair<Player, ArenaSeat>(p, s));
				}
				JsonObject info = ArenaInfo(s, true);
				info["game_id"] = (string)room[3];
				info["game_name"] = ((string)room[3]).Replace("dalverex", string.Empty);
				info["seat_sn"] = s.Sn;
				info["room_id"] = s.Room;
				return new JsonObject { ["user_status"] = new JsonObject { ["ticket"] = f.Ticket, ["coin"] = p.Coin }, ["arena_info"] = info, ["recovery_flag"] = recovery };
			};
			CmdHandlers["ARENA_GIVE_UP"] = (p, d) =>
			{
				ArenaSeat s = Seat(p, d);
				if (s == null) return new JsonObject { ["status_id"] = 717 };
				s.Finished = true;
				return new JsonObject { ["arena_info"] = ArenaInfo(s) };
			};
			CmdHandlers["GET_ARENA_LIVE_INFO"] = (p, d) =>
			{
				ArenaSeat s = Seat(p, d);
				if (s == null) return new JsonObject { ["status_id"] = 717 };
				// The seat's rank and score, with the room's other seats ahead of it and behind it.
				System.Func<bool, JsonArray> others = ahead => new JsonArray(s_arenaRivals.Select((x, i) => (x, i)).Where(r => r.x > s.Score == ahead).OrderByDescending(r => r.x)
					.Select(r => (JsonNode)new JsonObject { ["rank"] = ArenaRank(r.x, s.Score), ["score"] = r.x, ["user_id"] = "arena_rival" + (r.i + 1), ["nickname"] = "Rival " + (r.i + 1), ["country"] = "US" }).ToArray());
				return new JsonObject
				{
					["user"] = new JsonObject { ["user_id"] = p.ArkId, ["nickname"] = p.Nickname, ["rank"] = ArenaRank(s.Score), ["score"] = s.Score },
					["neighbor_front"] = others(true), ["neighbor_behind"] = others(false), ["reload_interval"] = 5,
				};
			};
			CmdHandlers["GET_ARENA_USER_HISTORY"] = (p, d) => new JsonObject
			{
				["history"] = new JsonArray(m_arenaRuns.Where(x => x.Key == p && x.Value.Finished).Select(x => (JsonNode)new JsonObject
				{
					["room_id"] = x.Value.Room, ["rank"] = ArenaRank(x.Value.Score), ["user_id"] = p.ArkId, ["nickname"] = p.Nickname, ["country"] = p.Country,
					["third_party_info"] = ThirdParty(p), ["score"] = x.Value.Score,
					["prize"] = new JsonObject { ["coin"] = ArenaPrize(x.Value) },
				}).ToArray()),
			};
			CmdHandlers["COLLECT_ARENA_PRIZE"] = (p, d) =>
			{
				ArenaSeat s = Seat(p, d);
				if (s == null || !s.Finished || s.Collected) return new JsonObject { ["status_id"] = 718 };
				s.Collected = true;
				double prize = ArenaPrize(s);
				p.Coin += prize;
				return new JsonObject { ["rank"] = ArenaRank(s.Score), ["score"] = s.Score, ["prize"] = new JsonObject { ["coin"] = prize }, ["user_status"] = UserStatus(p) };
			};
		}

		/// <summary>The prize of a seat's run, by its rank.</summary>
		static double ArenaPrize(ArenaSeat s)
		{
			int rank = ArenaRank(s.Score);
			int[] prizes = (int[])s_arenaRooms.First(r => (string)r[0] == s.Room)[4];
			return rank <= prizes.Length ? prizes[rank - 1] : 0;
		}
	}

	// The group competition (GroupCompetitionCtrl, DragonBoatCtrl): a day-long race of three teams (the team the
	// cheer-on sale gave the player). A competition spin (GROUP_COMPETITION_FAKE_SPIN) adds GroupSpinScore times
	// the player's score rate (CheerScoreRate while the cheer-on buff lasts) to the player's contribution and is
	// announced on the race's marquee; a team's score is its members' contributions.
	//   GET_GROUP_COMPETITION_RANK {serial (the last announcement seen)} -> {is_activity_start, event_id (the day's),
	//        event_total_time, event_end_time (to UTC midnight), my_group, my_score, total_cheer_on_time,
	//        accumulated_coin, group_info[{group, score, user_id (top contributor), cheer_up_time}],
	//        announce[{serial, group, player_name, cheer_up_time}] (those after the serial)}
	//   GROUP_COMPETITION_GET_CONTRIBUTION_RANK {event_id, updated_time} -> {rank_list[{rank, user_id, nickname,
	//        score}] (the player's team, by contribution), user_rank (0: none yet), user_score}; another event: error.
	public sealed partial class StandInServer
	{
		const int GroupSpinScore = 100;
		readonly Dictionary<Player, double> m_groupScores = new Dictionary<Player, double>();
		readonly List<(int group, string name, long cheer)> m_groupNews = new List<(int, string, long)>();

		static string GroupEventId() => "group-" + System.DateTime.UtcNow.ToString("yyyyMMdd");

		IEnumerable<Player> GroupMembers(int group) => m_groupScores.Keys.Where(m => Cheer(m).group == group).OrderByDescending(m => m_groupScores[m]);

		void AddGroupCompetitionHandlers()
		{
			CmdHandlers["GROUP_COMPETITION_FAKE_SPIN"] = (p, d) =>
			{
				var c = Cheer(p);
				m_groupScores[p] = m_groupScores.GetValueOrDefault(p) + GroupSpinScore * (c.left > 0 ? CheerScoreRate : 1);
				m_groupNews.Add((c.group, p.Nickname, c.left));
				return new JsonObject { ["my_score"] = m_groupScores[p] };
			};
			CmdHandlers["GET_GROUP_COMPETITION_RANK"] = (p, d) =>
			{
				var c = Cheer(p);
				int.TryParse(FeatStr(d, "serial"), out int seen);
				long now = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
				return new JsonObject
				{
					["is_activity_start"] = true, ["event_id"] = GroupEventId(), ["event_total_time"] = 86400, ["event_end_time"] = 86400 - now % 86400,
					["my_group"] = c.group, ["my_score"] = m_groupScores.GetValueOrDefault(p), ["total_cheer_on_time"] = c.left,
					["accumulated_coin"] = m_groupScores.Values.Sum(),
					["group_info"] = new JsonArray(Enumerable.Range(0, 3).Select(g => (JsonNode)new JsonObject
					{
						["group"] = g, ["score"] = GroupMembers(g).Sum(m => m_groupScores[m]), ["user_id"] = GroupMembers(g).FirstOrDefault()?.ArkId ?? string.Empty,
						["cheer_up_time"] = GroupMembers(g).Select(m => Cheer(m).left).DefaultIfEmpty(0).Max(),
					}).ToArray()),
					["announce"] = new JsonArray(m_groupNews.Select((n, i) => (i + 1, n)).Where(x => x.Item1 > seen).Select(x => (JsonNode)new JsonObject
					{
						["serial"] = x.Item1.ToString(), ["group"] = x.n.group, ["player_name"] = x.n.name, ["cheer_up_time"] = x.n.cheer,
					}).ToArray()),
				};
			};
			CmdHandlers["GROUP_COMPETITION_GET_CONTRIBUTION_RANK"] = (p, d) =>
			{
				if (FeatStr(d, "event_id") != GroupEventId()) return new JsonObject { ["status_id"] = 719 };
				List<Player> team = GroupMembers(Cheer(p).group).ToList();
				return new JsonObject
				{
					["rank_list"] = new JsonArray(team.Select((m, i) => (JsonNode)new JsonObject { ["rank"] = i + 1, ["user_id"] = m.ArkId, ["nickname"] = m.Nickname, ["score"] = m_groupScores[m] }).ToArray()),
					["user_rank"] = team.IndexOf(p) + 1, ["user_score"] = m_groupScores.GetValueOrDefault(p),
				};
			};
		}
	}

	// The tournament centre's tiles (TournamentCenterManager), from the tournaments' schedule (the server's settings, UTC):
	// PK battles are open during PkHours of each day; the fish tournament runs in FishSeason (none by default).
	//   ENTER_TOURNAMENT_CENTER {} -> {pk{enable (now in PkHours), notify_count}, arena{enable (any room), notify_count
	//        (the player's finished arena run whose prize is not collected yet: 1)}, fish{status (1: in its season,
	//        2: coming soon), notify_count}}
	public sealed partial class StandInServer
	{
		public (int From, int To) PkHours = (0, 24);
		public (System.DateTime Start, System.DateTime End)? FishSeason;

		void AddCentreHandlers()
		{
			CmdHandlers["ENTER_TOURNAMENT_CENTER"] = (p, d) =>
			{
				System.DateTime now = System.DateTime.UtcNow;
				int prize = m_arenaRuns.Any(x => x.Key == p && x.Value.Finished && !x.Value.Collected) ? 1 : 0;
				bool season = FishSeason is var (start, end) && now >= start && now < end;
				return new JsonObject
				{
					["pk"] = new JsonObject { ["enable"] = now.Hour >= PkHours.From && now.Hour < PkHours.To, ["notify_count"] = 0 },
					["arena"] = new JsonObject { ["enable"] = s_arenaRooms.Length > 0, ["notify_count"] = prize },
					["fish"] = new JsonObject { ["status"] = season ? 1 : 2, ["notify_count"] = 0 },
				};
			};
		}
	}
}

namespace GameServer
{
	// The league (LGCtrl): a daily race of the machines' slot wins (the leaderboard's daily total win), run during
	// LeagueHours of each UTC day in rounds of an hour (the window counts a round's time down in minutes and seconds); the
	// player's rank is among the league's other players (LeagueRivals' points), the first LeaguePrizes ranks are paid.
	//   GET_LG_SETTING {} -> {synchronize_time, update_rank_time_during, show_up_master_hint_time,
	//        rank_display_elite_threhold, rank_display_master_threhold, master_get_prize_vip_limit, lg_level_threshold}
	//   GET_LG_TIP {game_id} -> {status (contest in LeagueHours, coming in the hour before, else offline), left_time (seconds to the
	//        round's end, or the contest's start), player_lg_level (1: elite), level_prize [master, elite], total_player_num}
	//   GET_LG_RANK {game_id} -> {user_rank, user_point, total_player_num, prize_list_len}
	public sealed partial class StandInServer
	{
		public (int From, int To) LeagueHours = (0, 24);
		public double[] LeagueRivals = { 2000, 100 };
		public int LeaguePrizes = 2;

		double LeaguePoints(Player p)
		{
			lock (m_rankScores) return m_rankScores.TryGetValue("Daily/TotalWin", out Dictionary<Player, double> wins) ? wins.GetValueOrDefault(p) : 0;
		}

		void AddLeagueHandlers()
		{
			CmdHandlers["GET_LG_SETTING"] = (p, d) => new JsonObject
			{
				["synchronize_time"] = 10, ["update_rank_time_during"] = 1, ["show_up_master_hint_time"] = 5, ["rank_display_elite_threhold"] = 500,
				["rank_display_master_threhold"] = 100, ["master_get_prize_vip_limit"] = 0, ["lg_level_threshold"] = 0,
			};
			CmdHandlers["GET_LG_TIP"] = (p, d) =>
			{
				System.DateTime now = System.DateTime.UtcNow;
				bool contest = now.Hour >= LeagueHours.From && now.Hour < LeagueHours.To, coming = !contest && LeagueHours.From < LeagueHours.To && (now.Hour + 1) % 24 == LeagueHours.From; // no hours: no league to come
				System.DateTime until = now.Date.AddHours(now.Hour + 1); // the round's end, or the contest's start
				return new JsonObject
				{
					["status"] = contest ? "contest" : coming ? "coming" : "offline", ["left_time"] = contest || coming ? (int)(until - now).TotalSeconds : 0,
					["player_lg_level"] = 1, ["level_prize"] = new JsonArray(100000, 50000), ["total_player_num"] = LeagueRivals.Length + 1,
				};
			};
			CmdHandlers["GET_LG_RANK"] = (p, d) =>
			{
				double points = LeaguePoints(p);
				return new JsonObject
				{
					["user_rank"] = 1 + LeagueRivals.Count(x => x > points), ["user_point"] = points, ["total_player_num"] = LeagueRivals.Length + 1, ["prize_list_len"] = LeaguePrizes,
				};
			};
		}
	}
}

namespace GameServer
{
	// The PK notices, lists and ticket shop around the PK lobbies (LobbyLeftPinWindow, PKTourCtrl, PKTourLobby), from the PK
	// battles played (the slot battles of FeatureCommands.cs, kept here as they are joined, and FishPk.cs's fish duels);
	// and the arena's champions (TournamentCommands.cs's seats). No free pass is given (the rooms' freepass is 0).
	//   GET_PK_INFO {channel} -> {enable (now in PkHours), free_pass_left_days 0}
	//   GET_PK_FREEPASS_REWARD {} -> {pkpass_reward 0, free_pass_run_out false, next_take_left_time -1 (none to come)}
	//   GET_PK_WINNER_LIST {} -> {update_frequency 0, winner_list[{battle_id, battle_type, win_coin, winner_user_info}]}:
	//        every player's won battles, slot and fish
	//   GET_USER_PK_BATTLE_LIST {} -> {update_frequency 0, user_battle_list[{battle_id, battle_type, status (0 in play,
	//        2 reckoned)}]}: the player's battles, slot and fish
	//   PK_UPDATE_USER_BATTLE_LIST -> FishPk.cs's list (the fish duels) and the player's slot battles {battle_id,
	//        battle_type "slots", room_type, round_no, status (0 in play, 2 ended: its result to see, 4 prize collected),
	//        player_win_result, scores, opponent_user_info, coin_reward}
	//   GET_TICKET_PRODUCT_LIST {pay_type} -> {product_list: the ticket products {product_id, pay_id, price, base_item and
	//        total_item {ticket, coin 0, vip_point}}, products: the same by product id}
	//   MAKE_ORDER {pay_id of a ticket product} -> an order; its COMMIT_PURCHASE (the shop's: a paid receipt, once)
	//        credits the tickets: game{after_user_data{ticket}}
	//   GET_ARENA_ALL_CHAMPION_LIST {} -> {center_champion_data{C1: the finished seats that ranked first, newest first
	//        [{user_id, nickname, country, third_party_info, room_id, win_prize, champion_skin_id 0, cost_type "coin",
	//        announce_flag true}]}}
	public sealed partial class StandInServer
	{
		// Ticket products: pay id, price, tickets.
		static readonly (string pay, double price, int tickets)[] s_ticketProducts = { ("ticket01", 0.99, 5), ("ticket02", 4.99, 30), ("ticket03", 9.99, 70) };
		readonly List<(Player player, PkBattle battle)> m_pkPlayed = new List<(Player, PkBattle)>();

		static JsonObject TicketProduct((string pay, double price, int tickets) t)
		{
			JsonObject item = new JsonObject { ["ticket"] = t.tickets, ["coin"] = 0L, ["vip_point"] = (int)System.Math.Ceiling(t.price * 4) };
			return new JsonObject
			{
				["product_id"] = t.pay, ["pay_id"] = t.pay, ["pay_type"] = "GooglePlay", ["currency_id"] = "USD", ["price"] = t.price,
				["base_item"] = item, ["free_rate"] = new JsonObject { ["ticket"] = 100 }, ["total_item"] = item.DeepClone(),
			};
		}

		/// <summary>The PK battles of a player (null: every player's), slot and fish.</summary>
		List<(string id, string type, Player player, bool won, bool ended, double prize)> PkBattles(Player only)
		{
			lock (m_lock)
				return m_pkPlayed.Where(x => only == null || x.player == only)
					.Select(x => (x.battle.Id, "slots", x.player, PkResult(x.battle) == 1, x.battle.LeftSpin <= 0 || PkLeftTime(x.battle) <= 0, PkPrize(x.battle)))
					.Concat(m_fishDuels.Where(x => only == null || x.Player == only).Select(x => (x.Id, "fish", x.Player, x.Ended && DuelResult(x) == 1, x.Ended, (double)x.Prize))).ToList();
		}

		void AddPkListHandlers()
		{
			CmdHandlers["GET_PK_INFO"] = (p, d) => new JsonObject { ["enable"] = System.DateTime.UtcNow.Hour >= PkHours.From && System.DateTime.UtcNow.Hour < PkHours.To, ["free_pass_left_days"] = 0 };
			CmdHandlers["GET_PK_FREEPASS_REWARD"] = (p, d) => new JsonObject { ["pkpass_reward"] = 0, ["free_pass_run_out"] = false, ["next_take_left_time"] = -1 };
			CmdHandlers["GET_PK_WINNER_LIST"] = (p, d) => new JsonObject
			{
				["update_frequency"] = 0,
				["winner_list"] = new JsonArray(PkBattles(null).Where(x => x.won).Select(x => (JsonNode)new JsonObject
				{
					["battle_id"] = x.id, ["battle_type"] = x.type, ["win_coin"] = x.prize, ["winner_user_info"] = PkUser(x.player.ArkId, x.player.Nickname),
				}).ToArray()),
			};
			CmdHandlers["GET_USER_PK_BATTLE_LIST"] = (p, d) => new JsonObject
			{
				["update_frequency"] = 0,
				["user_battle_list"] = new JsonArray(PkBattles(p).Select(x => (JsonNode)new JsonObject { ["battle_id"] = x.id, ["battle_type"] = x.type, ["status"] = x.ended ? 2 : 0 }).ToArray()),
			};
			var join = CmdHandlers["PK_JOIN_ROUND"];
			CmdHandlers["PK_JOIN_ROUND"] = (p, d) =>
			{
				JsonObject reply = join(p, d);
				PkBattle b = Feature(p).Battle;
				if (b != null && (string)reply?["battle_id"] == b.Id && !m_pkPlayed.Contains((p, b))) m_pkPlayed.Add((p, b)); // a next round or retry: the same battle
				return reply;
			};
			var battles = CmdHandlers["PK_UPDATE_USER_BATTLE_LIST"];
			CmdHandlers["PK_UPDATE_USER_BATTLE_LIST"] = (p, d) =>
			{
				JsonObject reply = battles(p, d);
				foreach (PkBattle b in m_pkPlayed.Where(x => x.player == p).Select(x => x.battle))
				{
					bool ended = b.LeftSpin <= 0 || PkLeftTime(b) <= 0;
					reply["user_battle_list"].AsArray().Add(new JsonObject
					{
						["battle_id"] = b.Id, ["battle_type"] = "slots", ["room_type"] = b.Room, ["round_no"] = b.Round, ["status"] = b.Prized ? 4 : ended ? 2 : 0,
						["player_win_result"] = PkResult(b), ["player_score"] = b.Score, ["opponent_score"] = b.OppScore, ["opponent_user_info"] = PkUser("bot" + b.Id, "Rival"),
						["coin_reward"] = b.Prized ? PkPrize(b) : 0,
					});
				}
				return reply;
			};

			CmdHandlers["GET_TICKET_PRODUCT_LIST"] = (p, d) => new JsonObject
			{
				["product_list"] = new JsonArray(s_ticketProducts.Select(t => (JsonNode)TicketProduct(t)).ToArray()),
				["products"] = new JsonObject(s_ticketProducts.Select(t => new KeyValuePair<string, JsonNode>(t.pay, TicketProduct(t)))),
				["is_special_sale"] = false,
			};
			var makeOrder = CmdHandlers["MAKE_ORDER"];
			CmdHandlers["MAKE_ORDER"] = (p, d) =>
			{
				var ticket = s_ticketProducts.FirstOrDefault(t => t.pay == FeatStr(d, "pay_id"));
				if (ticket.pay == null) return makeOrder(p, d);
				string orderId = "order-" + p.ArkId + "-" + m_nextOrder++;
				m_orders[orderId] = (p, TicketProduct(ticket), false);
				return new JsonObject { ["order_id"] = orderId, ["pay_id"] = ticket.pay };
			};
			var commit = CmdHandlers["COMMIT_PURCHASE"];
			CmdHandlers["COMMIT_PURCHASE"] = CmdHandlers["COMMIT_RECEIPT"] = (p, d) =>
			{
				JsonObject reply = commit(p, d), product = reply["order_id"] != null ? m_orders[(string)reply["order_id"]].product : null;
				if (!s_ticketProducts.Any(t => t.pay == (string)product?["pay_id"])) return reply;
				Feature(p).Ticket += (int)product["total_item"]["ticket"];
				reply["game"] = new JsonObject { ["after_user_data"] = new JsonObject { ["ticket"] = Feature(p).Ticket } };
				return reply;
			};

			CmdHandlers["GET_ARENA_ALL_CHAMPION_LIST"] = (p, d) => new JsonObject
			{
				["center_champion_data"] = new JsonObject
				{
					["C1"] = new JsonArray(m_arenaRuns.Where(x => x.Value.Finished && ArenaRank(x.Value.Score) == 1).OrderByDescending(x => int.Parse(x.Value.Sn.Substring(4)))
						.Select(x => (JsonNode)new JsonObject
						{
							["user_id"] = x.Key.ArkId, ["nickname"] = x.Key.Nickname, ["country"] = x.Key.Country, ["third_party_info"] = ThirdParty(x.Key),
							["room_id"] = x.Value.Room, ["win_prize"] = ArenaPrize(x.Value), ["champion_skin_id"] = 0, ["cost_type"] = "coin", ["announce_flag"] = true,
						}).ToArray()),
				},
			};
		}
	}
}
