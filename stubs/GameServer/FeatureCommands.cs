// Stand-in for the game server's tournament, event-page and mini-game commands: PK rooms and battles
// (the opponent plays one random spin for each of the player's, the result comes from the scores),
// the daily-mission event page (missions read the player's spins and level) and the gashapon machine
// (draws paid in gems). Tickets, battles and collected rewards are kept per player in this file.
//   PK_NEXT_ROUND {battle_id} -> {game_id, game_name}: a won round of a battle with more rounds; PK_RETRY {battle_id} -> the
//        same: a lost round past the first, not collected, within PkRetrySeconds (on Clock) of its loss first told
//        (PK_GET_BATTLE_RESULT's retry_left_time counts them down), or 804 (tickets short); else 802. PK_JOIN_ROUND {next_battle_id or
//        retry_battle_id} -> {battle_id}: the battle's next round, or its round again for the room's tickets.
//   PK_RETRYD {battle_id} -> {game_id, game_name}: a lost round that PK_RETRY takes, in a room that prices the retry-down
//        (the round below the lost one, for the room's retry-down tickets), or 804 (tickets short); else 802.
//        PK_JOIN_ROUND {retryd_battle_id} -> {battle_id}: the battle goes on from that round, the tickets taken then.
//   PK_PLAY_AGAIN {battle_id} -> {game_id, game_name}: a tied round, not collected; else 802. PK_JOIN_ROUND {play_battle_id}
//        -> {battle_id}: the tied round played again, at no tickets (the join sends ticket 0; the tie panel shows no cost).
//   PK_UPDATE_ROOM_INFO -> {room_list[{room_id, room_name (its id, as the fish PK's), basic_ticket, prize_list, extend_ticket[{begin_round, ticket, is_sale}] (mid and
//        high: round 3), ...}]}; PK_ASK_JOIN_ROUND / PK_JOIN_ROUND {room_id, begin_round} start a battle at round one for the room's
//        tickets or at its later round for that round's tickets (null when short or not offered).
//   GET_GASHAPON_INFO {machine_id} -> {info (how to play), chance_info[{named "Coin", amount, chance}]}: the machine's prizes,
//        each as likely (BUY_GASHAPON draws them alike).
//   PK_UPDATE_WINNER_LIST {battle_type "slots"} -> {battle_winner_list[{battle_id, room_type, winner_user_info}]}: the won
//        slot battles (the fish duels' are FishPk.cs's).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class StandInServer
	{
		sealed class PkBattle
		{
			public string Id, Room, GameId;
			public int Round, Begin, LeftSpin, OppLeftSpin, LineBet;
			public double Score, OppScore;
			public long End;
			public bool Prized;
			public double Lost = -1; // when the round's loss was first told (Clock), -1 before
		}

		sealed class FeatureState
		{
			public double Ticket = 10;
			public PkBattle Battle;
			public readonly HashSet<int> Collected = new HashSet<int>();
		}

		// PK rooms: type, tickets (to join, and to retry a round), line bet, prize of a won round (the prize list: it times the rounds won),
		// tickets to retry down (a lost round's retry from the round below it; 0: the room offers none), a later starting round
		// the ticket window offers and its tickets (0: none; the battle starts there: the rounds before it are not won, their prizes not kept, no retry of its first round).
		static readonly object[][] s_pkRooms = { new object[] { "low", 1, 5, 20000, 0, 0, 0 }, new object[] { "mid", 3, 25, 80000, 2, 3, 8 }, new object[] { "high", 5, 100, 300000, 3, 3, 14 } };
		// A battle has PkRounds rounds (the rooms' prize lists: the prize reached by each round won); a won round goes on to the
		// next, the last one's prize is collected in the PK lobby. A lost round keeps the prize of the rounds won before it;
		// past the first round, the lose panel offers it again for the room's tickets for PkRetrySeconds.
		const int PkSpins = 10, PkSeconds = 180, PkRetrySeconds = 60, PkRounds = 5;
		// Daily missions: name, target, what it counts (spins or level); rewards (five: the page's five boxes): coin, missions needed.
		static readonly object[][] s_missions = { new object[] { "Spin 5 times", 5, "spin" }, new object[] { "Spin 20 times", 20, "spin" }, new object[] { "Reach level 3", 3, "level" },
			new object[] { "Spin 50 times", 50, "spin" }, new object[] { "Reach level 5", 5, "level" } };
		static readonly int[][] s_dailyRewards = { new[] { 5000, 1 }, new[] { 20000, 2 }, new[] { 50000, 3 }, new[] { 100000, 4 }, new[] { 200000, 5 } };
		// Gashapon prices (draws, gems) and prizes (coins) a draw picks from.
		static readonly int[][] s_gashaponPrices = { new[] { 1, 10 }, new[] { 10, 90 } };
		static readonly int[] s_gashaponPrizes = { 1000, 2000, 5000, 10000, 100000 };

		readonly Dictionary<Player, FeatureState> m_features = new Dictionary<Player, FeatureState>();
		int m_nextBattle = 1;

		FeatureState Feature(Player p)
		{
			if (!m_features.TryGetValue(p, out FeatureState f)) m_features[p] = f = new FeatureState();
			return f;
		}

		static string FeatStr(JsonObject d, string key) { return d[key] != null ? d[key].ToString() : string.Empty; }
		static int FeatInt(JsonObject d, string key) { return d[key] != null && int.TryParse(d[key].ToString(), out int v) ? v : 0; }

		partial void AddFeatureHandlers()
		{
			CmdHandlers["PK_GET_LOBBY_INFO"] = (p, d) => new JsonObject
			{
				["user_info"] = new JsonObject { ["coin"] = p.Coin, ["ticket"] = Feature(p).Ticket }, ["enable_version"] = PkVersion,
				["game_list"] = new JsonArray(s_games.Select(g => (JsonNode)g[0]).ToArray()), ["tip_list"] = new JsonArray(), ["is_special_sale"] = false,
			};
			CmdHandlers["PK_UPDATE_ROOM_INFO"] = (p, d) => new JsonObject
			{
				["update_frequency"] = 1, ["cur_battle_type"] = "slots",
				["room_list"] = new JsonArray(s_pkRooms.Select(r => (JsonNode)new JsonObject
				{
					["room_id"] = (string)r[0], ["room_type"] = (string)r[0], ["room_name"] = (string)r[0], ["basic_ticket"] = (int)r[1], ["prize_pool"] = (int)r[3] * 10,
					["prize_list"] = new JsonArray(Enumerable.Range(1, PkRounds).Select(i => (JsonNode)((int)r[3] * i)).ToArray()), ["extend_ticket"] = new JsonArray(((int)r[6] > 0 ? new[] { r } : new object[0][])
						.Select(x => (JsonNode)new JsonObject { ["begin_round"] = (int)x[5], ["ticket"] = (int)x[6], ["is_sale"] = false }).ToArray()),
					["combine_fee"] = new JsonObject { ["ticket"] = (int)r[1], ["freepass"] = 0 }, ["begin_round"] = 1, ["freepass"] = 0, ["take_interval"] = 0, ["pkpass_left_time"] = 0,
					["max_pkpass_limit"] = 0, ["pkpass_final_date"] = string.Empty, ["free_pass_run_out"] = true,
				}).ToArray()),
			};
			CmdHandlers["PK_ASK_JOIN_ROUND"] = (p, d) =>
			{
				int room = Array.FindIndex(s_pkRooms, r => (string)r[0] == FeatStr(d, "room_id"));
				if (room < 0 || Feature(p).Ticket < PkJoinTickets(s_pkRooms[room], FeatInt(d, "begin_round"))) return null;
				return PkGame((string)s_pkRooms[room][0]);
			};
			CmdHandlers["PK_NEXT_ROUND"] = (p, d) =>
			{
				PkBattle b = PkFind(p, FeatStr(d, "battle_id"));
				return b == null || !PkCanNext(b) ? new JsonObject { ["status_id"] = 802 } : PkGame(b.Room);
			};
			CmdHandlers["PK_RETRY"] = (p, d) =>
			{
				PkBattle b = PkFind(p, FeatStr(d, "battle_id"));
				if (b == null || !PkCanRetry(b)) return new JsonObject { ["status_id"] = 802 };
				return Feature(p).Ticket < PkTickets(b) ? new JsonObject { ["status_id"] = 804 } : PkGame(b.Room);
			};
			CmdHandlers["PK_RETRYD"] = (p, d) =>
			{
				PkBattle b = PkFind(p, FeatStr(d, "battle_id"));
				if (b == null || !PkCanRetryDown(b)) return new JsonObject { ["status_id"] = 802 };
				return Feature(p).Ticket < PkDownTickets(b) ? new JsonObject { ["status_id"] = 804 } : PkGame(b.Room);
			};
			CmdHandlers["PK_PLAY_AGAIN"] = (p, d) =>
			{
				PkBattle b = PkFind(p, FeatStr(d, "battle_id"));
				return b == null || !PkCanPlayAgain(b) ? new JsonObject { ["status_id"] = 802 } : PkGame(b.Room);
			};
			CmdHandlers["PK_JOIN_ROUND"] = (p, d) =>
			{
				FeatureState f = Feature(p);
				string next = FeatStr(d, "next_battle_id"), retry = FeatStr(d, "retry_battle_id"), again = FeatStr(d, "play_battle_id"), down = FeatStr(d, "retryd_battle_id");
				if (next != string.Empty || retry != string.Empty || again != string.Empty || down != string.Empty)
				{
					PkBattle b = PkFind(p, next + retry + again + down);
					if (b == null || !(next != string.Empty ? PkCanNext(b) : retry != string.Empty ? PkCanRetry(b) && f.Ticket >= PkTickets(b)
						: down != string.Empty ? PkCanRetryDown(b) && f.Ticket >= PkDownTickets(b) : PkCanPlayAgain(b))) return new JsonObject { ["status_id"] = 802 };
					if (next != string.Empty) b.Round++;
					else if (retry != string.Empty) f.Ticket -= PkTickets(b);
					else if (down != string.Empty)
					{
						f.Ticket -= PkDownTickets(b);
						b.Round--;
					}
					b.Score = b.OppScore = 0;
					b.Lost = -1;
					b.LeftSpin = b.OppLeftSpin = PkSpins;
					b.End = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + PkSeconds;
					m_pkOppWinStatus.Remove(b);
					return new JsonObject { ["battle_id"] = b.Id };
				}
				object[] room = s_pkRooms.FirstOrDefault(r => (string)r[0] == FeatStr(d, "room_id"));
				if (room == null || f.Ticket < PkJoinTickets(room, FeatInt(d, "begin_round"))) return null;
				f.Ticket -= PkJoinTickets(room, FeatInt(d, "begin_round"));
				f.Battle = new PkBattle
				{
					Id = "B" + m_nextBattle++, Room = (string)room[0], GameId = FeatStr(d, "game_id"), Round = Math.Max(1, FeatInt(d, "begin_round")), Begin = Math.Max(1, FeatInt(d, "begin_round")),
					LeftSpin = PkSpins, OppLeftSpin = PkSpins, LineBet = (int)room[2], End = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + PkSeconds,
				};
				return new JsonObject { ["battle_id"] = f.Battle.Id };
			};
			CmdHandlers["PK_START_GAME"] = (p, d) =>
			{
				JsonObject reply = StartGame(p, d);
				PkBattle b = PkFind(p, FeatStr(d, "pk_battle_id"));
				if (b != null) reply["pk_data"] = new JsonObject { ["pk_battle_begin_left_time"] = 0, ["pk_battle_line_bet_value"] = b.LineBet, ["pk_player_left_spin"] = b.LeftSpin, ["pk_player_left_time"] = PkLeftTime(b) };
				return reply;
			};
			CmdHandlers["PK_SPIN"] = (p, d) =>
			{
				PkBattle b = PkFind(p, FeatStr(d, "pk_battle_id"));
				if (b == null || b.LeftSpin <= 0 || PkLeftTime(b) <= 0) return null;
				double win = PkWin(b);
				b.Score += win;
				b.LeftSpin--;
				b.OppScore += PkWin(b);
				b.OppLeftSpin--;
				return new JsonObject { ["win"] = win, ["pk_data"] = new JsonObject { ["pk_player_score"] = b.Score, ["pk_player_left_spin"] = b.LeftSpin, ["pk_player_left_time"] = PkLeftTime(b) } };
			};
			CmdHandlers["PK_GET_BATTLE_STATUS"] = (p, d) =>
			{
				PkBattle b = PkFind(p, FeatStr(d, "battle_id"));
				if (b == null) return null;
				return new JsonObject
				{
					["battle_begin_left_time"] = 0, ["update_frequency"] = 1, ["round_no"] = b.Round,
					["user_info"] = PkUser(p.ArkId, p.Nickname), ["player_score"] = b.Score, ["player_left_spin"] = b.LeftSpin, ["player_left_time"] = PkLeftTime(b),
					["opponent_user_info"] = PkUser("bot" + b.Id, "Rival"), ["opponent_score"] = b.OppScore, ["opponent_left_spin"] = b.OppLeftSpin,
					["opponent_left_time"] = PkLeftTime(b), ["opponent_game_status"] = 0, ["opponent_win_status"] = m_pkOppWinStatus.GetValueOrDefault(b),
					["player_can_finish"] = b.LeftSpin > 0 && PkLeftTime(b) <= 0,
				};
			};
			// Giving up: the player's remaining spins are lost, the opponent plays out its own.
			CmdHandlers["PK_FINISH_BATTLE"] = (p, d) =>
			{
				PkBattle b = PkFind(p, FeatStr(d, "battle_id"));
				if (b == null) return null;
				b.LeftSpin = 0;
				for (; b.OppLeftSpin > 0; b.OppLeftSpin--) b.OppScore += PkWin(b);
				return new JsonObject { ["battle_id"] = b.Id };
			};
			CmdHandlers["PK_GET_BATTLE_RESULT"] = (p, d) =>
			{
				PkBattle b = PkFind(p, FeatStr(d, "battle_id"));
				if (b == null) return null;
				int result = PkResult(b);
				JsonObject user = PkUser(p.ArkId, p.Nickname);
				user["ticket"] = Feature(p).Ticket; // the lose panel's tickets held
				return new JsonObject
				{
					["opponent_done"] = b.OppLeftSpin <= 0, ["player_win_result"] = result, ["round_no"] = b.Round, ["battle_id"] = b.Id,
					["player_score"] = b.Score, ["opponent_score"] = b.OppScore, ["user_info"] = user, ["opponent_user_info"] = PkUser("bot" + b.Id, "Rival"),
					["pre_prize"] = b.Round > b.Begin ? PkRoomPrize(b) * (b.Round - 1) : 0, ["cur_prize"] = result == 1 ? PkRoomPrize(b) : 0, ["total_prize"] = PkPrize(b), ["can_next_round"] = PkCanNext(b),
					["can_get_prize"] = PkPrizeDue(b), ["can_retry"] = PkCanRetry(b), ["retry_ticket"] = PkTickets(b), ["retry_left_time"] = PkRetryLeft(b),
					["can_retry_down"] = PkCanRetryDown(b), ["retry_down_round"] = b.Round - 1, ["retry_down_ticket"] = PkDownTickets(b),
				};
			};
			CmdHandlers["PK_GET_PRIZE"] = (p, d) =>
			{
				PkBattle b = PkFind(p, FeatStr(d, "battle_id"));
				if (b == null) return null;
				if (PkPrizeDue(b))
				{
					b.Prized = true;
					p.Coin += PkPrize(b);
				}
				return new JsonObject { ["user_info"] = new JsonObject { ["coin"] = p.Coin, ["ticket"] = Feature(p).Ticket } };
			};

			CmdHandlers["GET_EVENT_PANEL_INFO"] = (p, d) => new JsonObject
			{
				["user_info"] = new JsonObject { ["coin"] = p.Coin, ["ticket"] = Feature(p).Ticket, ["gem"] = p.Gem },
				["event_list"] = new JsonArray(new JsonObject { ["event_cmd"] = "daily_mission", ["event_name"] = "Daily Mission", ["new_tag"] = Enumerable.Range(1, s_dailyRewards.Length).Any(n => DailyRewardStatus(p, n) == 1) }),
				["special_bg"] = false,
			};
			CmdHandlers["GET_SPECIAL_EVENT_INFO"] = (p, d) =>
			{
				if (FeatStr(d, "event") != "daily_mission") return null;
				DateTime now = DateTime.UtcNow;
				return new JsonObject
				{
					["page"] = "DailyMission", ["event"] = "daily_mission", ["count_down_time"] = (int)(now.Date.AddDays(1) - now).TotalSeconds,
					["reward_list"] = new JsonArray(Enumerable.Range(1, s_dailyRewards.Length).Select(n => (JsonNode)DailyRewardInfo(p, n)).ToArray()),
					["mission_list"] = new JsonArray(Enumerable.Range(0, s_missions.Length).Select(i => (JsonNode)new JsonObject
					{
						["mission_no"] = i + 1, ["name"] = (string)s_missions[i][0], ["finish"] = DailyMissionDone(p, i), ["target_times"] = (int)s_missions[i][1], ["current_times"] = Math.Min(DailyMissionCount(p, i), (int)s_missions[i][1]),
					}).ToArray()),
				};
			};
			// A reward not yet earned, or already collected, answers error 2 (ParserError: unexpected).
			CmdHandlers["COLLECT_DAILY_MISSION_REWARD"] = (p, d) =>
			{
				int no = FeatInt(d, "reward_no");
				if (DailyRewardStatus(p, no) != 1) return new JsonObject { ["error"] = 2 };
				Feature(p).Collected.Add(no);
				p.Coin += s_dailyRewards[no - 1][0];
				return new JsonObject
				{
					["reward_info"] = DailyRewardInfo(p, no),
					["delta_balance"] = new JsonObject { ["coin"] = s_dailyRewards[no - 1][0], ["gem"] = 0, ["ticket"] = 0, ["bag_item"] = new JsonObject() },
				};
			};

			CmdHandlers["GET_GASHAPON_MACHINES"] = (p, d) => new JsonObject
			{
				["enable"] = true,
				["machine_list"] = new JsonArray(new JsonObject
				{
					["machine_id"] = "gem_machine", ["user_currency_value"] = p.Gem, ["currency_type"] = "gem", ["bg_effect"] = 0, ["pic_url"] = string.Empty, ["currency_pic_url"] = string.Empty,
					["price_list"] = new JsonArray(s_gashaponPrices.Select(x => (JsonNode)new JsonObject { ["draw_count"] = x[0], ["amount"] = x[1], ["free_draw_count"] = 0 }).ToArray()),
					["super_win_list"] = new JsonArray(new JsonObject { ["named"] = "Coin", ["amount"] = s_gashaponPrizes.Max() }),
				}),
			};
			// The machine's info (its info button): how to play, and each prize with its chance (every prize alike); another machine: 2.
			CmdHandlers["GET_GASHAPON_INFO"] = (p, d) => FeatStr(d, "machine_id") != "gem_machine" ? new JsonObject { ["status_id"] = 2 } : new JsonObject
			{
				["info"] = "Pick a draw and pay its gems: each capsule holds one prize at random.",
				["chance_info"] = new JsonArray(s_gashaponPrizes.Select(x => (JsonNode)new JsonObject
				{
					["named"] = "Coin", ["amount"] = x, ["chance"] = (100.0 / s_gashaponPrizes.Length).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + "%",
				}).ToArray()),
			};
			// Each draw pays one prize at random; short of gems, nothing is drawn (the game's status 352).
			CmdHandlers["BUY_GASHAPON"] = (p, d) =>
			{
				int id = FeatInt(d, "price_id");
				if (FeatStr(d, "machine_id") != "gem_machine" || id < 0 || id >= s_gashaponPrices.Length || p.Gem < s_gashaponPrices[id][1]) return null;
				p.Gem -= s_gashaponPrices[id][1];
				JsonArray rewards = new JsonArray();
				for (int i = 0; i < s_gashaponPrices[id][0]; i++)
				{
					int prize = s_gashaponPrizes[m_random.Next(s_gashaponPrizes.Length)];
					p.Coin += prize;
					rewards.Add(new JsonObject { ["named"] = "Coin", ["amount"] = prize });
				}
				return new JsonObject { ["currency_type"] = "gem", ["after_buy_currency_value"] = p.Gem, ["reward_list"] = rewards };
			};
			CmdHandlers["PK_UPDATE_WINNER_LIST"] = (p, d) =>
			{
				lock (m_lock)
					return new JsonObject
					{
						["update_frequency"] = 0,
						["battle_winner_list"] = new JsonArray(m_pkPlayed.Where(x => PkResult(x.battle) == 1).Select(x => (JsonNode)new JsonObject
						{
							["battle_id"] = x.battle.Id, ["room_type"] = x.battle.Room, ["winner_user_info"] = PkUser(x.player.ArkId, x.player.Nickname),
						}).ToArray()),
					};
			};
			AddFishPkHandlers(); // battle_type "fish": the fish duel (FishPk.cs)
		}

		PkBattle PkFind(Player p, string id)
		{
			PkBattle b = Feature(p).Battle;
			return b != null && b.Id == id ? b : null;
		}

		static int PkLeftTime(PkBattle b) { return (int)Math.Max(0, b.End - DateTimeOffset.UtcNow.ToUnixTimeSeconds()); }

		static JsonObject PkUser(string id, string name) { return new JsonObject { ["user_id"] = id, ["nickname"] = name, ["country"] = "US", ["third_party_info"] = new JsonObject() }; }

		/// <summary>One spin's score: the battle's line bet times the lines of its game times a random multiple (mostly 0).</summary>
		double PkWin(PkBattle b)
		{
			int roll = m_random.Next(100);
			return (double)b.LineBet * Lines(b.GameId) * (roll < 60 ? 0 : roll < 90 ? 1 : roll < 98 ? 5 : 20);
		}

		/// <summary>Both sides of the round are out of spins (or time).</summary>
		static bool PkDone(PkBattle b) { return (b.LeftSpin <= 0 || PkLeftTime(b) <= 0) && (b.OppLeftSpin <= 0 || PkLeftTime(b) <= 0); }

		/// <summary>0 lose, 1 win, 2 tie, once the round is done; 0 before.</summary>
		static int PkResult(PkBattle b) { return !PkDone(b) ? 0 : b.Score > b.OppScore ? 1 : b.Score == b.OppScore ? 2 : 0; }

		static object[] PkRoom(string room) { return s_pkRooms.First(r => (string)r[0] == room); }

		static int PkTickets(PkBattle b) { return (int)PkRoom(b.Room)[1]; }

		/// <summary>Tickets to start a battle in a room at a round: the first, or the later one the room offers (else more than any held).</summary>
		static int PkJoinTickets(object[] room, int round) { return round <= 1 ? (int)room[1] : round == (int)room[5] && (int)room[6] > 0 ? (int)room[6] : int.MaxValue; }

		static double PkRoomPrize(PkBattle b) { return (int)PkRoom(b.Room)[3]; }

		static int PkDownTickets(PkBattle b) { return (int)PkRoom(b.Room)[4]; }

		/// <summary>The room's machine (low, mid, high play the first, second, third game).</summary>
		static JsonObject PkGame(string room)
		{
			string[] game = s_games[Array.IndexOf(s_pkRooms, PkRoom(room))];
			return new JsonObject { ["game_id"] = game[0], ["game_name"] = game[1] };
		}

		/// <summary>The prize the done round leaves: the prize list's entry of the rounds won (this one's too when won).</summary>
		static double PkPrize(PkBattle b) { return !PkDone(b) ? 0 : PkRoomPrize(b) * (PkResult(b) == 1 ? b.Round : b.Round > b.Begin ? b.Round - 1 : 0); }

		static bool PkCanNext(PkBattle b) { return PkResult(b) == 1 && b.Round < PkRounds; }

		bool PkCanRetry(PkBattle b) { return PkDone(b) && PkResult(b) == 0 && b.Round > b.Begin && !b.Prized && PkRetryLeft(b) > 0; }

		/// <summary>Seconds left of a lost round's retry: PkRetrySeconds from the first time its loss is told (the lose panel's countdown).</summary>
		int PkRetryLeft(PkBattle b)
		{
			if (!PkDone(b) || PkResult(b) != 0) return PkRetrySeconds;
			if (b.Lost < 0) b.Lost = Clock();
			return (int)Math.Max(0, Math.Ceiling(PkRetrySeconds - (Clock() - b.Lost)));
		}

		bool PkCanRetryDown(PkBattle b) { return PkCanRetry(b) && PkDownTickets(b) > 0; }

		static bool PkCanPlayAgain(PkBattle b) { return PkResult(b) == 2 && !b.Prized; }

		static bool PkPrizeDue(PkBattle b) { return PkPrize(b) > 0 && !PkCanNext(b) && !b.Prized; }

		static int DailyMissionCount(Player p, int i) { return (string)s_missions[i][2] == "spin" ? p.Spins : p.Level; }

		static bool DailyMissionDone(Player p, int i) { return DailyMissionCount(p, i) >= (int)s_missions[i][1]; }

		/// <summary>0 not earned yet, 1 can collect, 2 collected; -1 no such reward.</summary>
		int DailyRewardStatus(Player p, int no)
		{
			if (no < 1 || no > s_dailyRewards.Length) return -1;
			if (Feature(p).Collected.Contains(no)) return 2;
			return Enumerable.Range(0, s_missions.Length).Count(i => DailyMissionDone(p, i)) >= s_dailyRewards[no - 1][1] ? 1 : 0;
		}

		JsonObject DailyRewardInfo(Player p, int no)
		{
			return new JsonObject { ["reward_no"] = no, ["type"] = "coin", ["status"] = DailyRewardStatus(p, no), ["value"] = s_dailyRewards[no - 1][0].ToString(), ["tag"] = string.Empty };
		}
	}
}
