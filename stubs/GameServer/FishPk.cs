// Stand-in for the game server's fish PK duel: the PK commands of battle_type "fish" (AddFishPkHandlers puts them in
// front of the slot PK's in FeatureCommands.cs) and the duel table's "pktable", "pkgame" and "pkweapon" socket commands.
// A room charges its tickets for a duel at the room's bet. The player (seat 0) and a rival the server seats and plays
// (seat 1) each have FishPkBullets bullets and FishPkSeconds seconds: a shot (pk_w1) uses a bullet, a hit (pk_w2)
// scores as the fish table's catches pay (a fish whose pot of bets reaches odds x bet dies and scores odds x bet); the
// rival shoots once a second at the oldest fish on the table and hits with every FishPkRivalAim-th shot (0: never).
// The duel ends when the time runs out or both are out of bullets: remain_time tells both done (-1), end_game follows;
// the result is by the scores, and a won duel's prize (by the room) is paid once into the coins.
//   ENTER_FH_LOBBY's "pk_room" {status 1 (open), free_pass, unfinished_battle}: the fish lobby's PK entrance tile.
//   PK_GET_LOBBY_INFO -> {user_info{coin, ticket}, enable_version, game_list [], tip_list, is_special_sale}
//   PK_UPDATE_ROOM_INFO -> {update_frequency, cur_battle_type "fish", room_list[{room_id, room_type, basic_ticket,
//        prize_pool, prize_list, combine_fee{ticket, freepass}, extend_ticket []}]}
//   PK_ASK_JOIN_ROUND {room_id} -> {game_id, game_name}, or 802 (tickets short); PK_JOIN_ROUND {room_id} -> {battle_id}
//        (the room's tickets paid), or {play_battle_id}: a new duel in a tied duel's room at no tickets, once per tie;
//   PK_PLAY_AGAIN {battle_id} (a tied duel's) -> {game_id, game_name}, or 802 (not a tie, or played again already); PK_GET_BATTLE_STATUS {battle_id} -> {battle_begin_left_time 0: the rival is there}
//   PK_GET_BATTLE_RESULT {battle_id} -> {opponent_done, player_win_result (0 lose, 1 win, 2 tie), round_no, scores,
//        user infos, cur/total_prize, can_get_prize, can_next_round false}, or 806 (not ended yet)
//   PK_UPDATE_USER_BATTLE_LIST -> {user_battle_list[{battle_id, room_type, status (0 in progress, 2 ended: its result
//        to see, 4 prize collected), player_win_result, scores, coin_reward}]}; PK_UPDATE_WINNER_LIST -> the won duels
//   PK_GET_PRIZE {battle_id} (a duel's id: "F...") -> {user_info{coin, ticket}}, or 807 (no prize due: lost or collected)
//   FISH_PK_BACK_TO_LOBBY {battle_id}: the player leaves the duel (out of bullets)
//   socket pktable/pk {battle_id} -> seated, then push pkgame/join_table; pkgame/init_game -> push init_game {bet,
//        round, player_data, opp_data} and player/update_table, and the duel's clock starts (remain_time each second);
//        pkweapon/pk_w1 {1 id, 2 seat, 4 x, 5 y} -> push pk_w1 with "22" the bullets left; pk_w2 {1, 2, 7 fish ids}
//        -> push pk_w2 {9 bet, 21 score, 8 caught fish}. Out of bullets or time, shots and hits score nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
	public sealed partial class StandInServer
	{
		sealed class FishDuel
		{
			public string Id, Room;
			public Player Player;
			public Session Session;
			public int Bet, Prize, Bullets, RivalBullets, RivalShots;
			public double Score, RivalScore;
			public DateTime End;
			public bool Started, Ended, Prized, Replayed;
			public Timer Clock;
		}

		// Fish PK rooms: type, tickets (a new player has 10: the high room needs more), bet, prize of a won duel.
		static readonly object[][] s_fishPkRooms = { new object[] { "low", 1, 10, 20000 }, new object[] { "mid", 3, 50, 80000 }, new object[] { "high", 20, 100, 300000 } };
		public int FishPkSeconds = 60, FishPkBullets = 100, FishPkRivalAim = 3;
		readonly List<FishDuel> m_fishDuels = new List<FishDuel>();

		FishDuel Duel(Player p, string id) { lock (m_lock) return m_fishDuels.FirstOrDefault(x => x.Player == p && x.Id == id); }

		static int DuelResult(FishDuel x) { return x.Score > x.RivalScore ? 1 : x.Score == x.RivalScore ? 2 : 0; }

		int DuelTime(FishDuel x) { return !x.Started ? FishPkSeconds : x.Ended ? -1 : Math.Max(0, (int)Math.Ceiling((x.End - DateTime.UtcNow).TotalSeconds)); }

		static JsonObject DuelRival(FishDuel x) { return PkUser("rival" + x.Id, "Rival"); }

		/// <summary>The fish PK commands, in front of the slot PK's: a request of battle_type "fish" (or a duel's prize) is the duel's.</summary>
		void AddFishPkHandlers()
		{
			var fish = new Dictionary<string, Func<Player, JsonObject, JsonObject>>
			{
				["PK_GET_LOBBY_INFO"] = (p, d) => new JsonObject
				{
					["user_info"] = new JsonObject { ["coin"] = p.Coin, ["ticket"] = Feature(p).Ticket }, ["enable_version"] = PkVersion,
					["game_list"] = new JsonArray(), ["tip_list"] = new JsonArray(), ["is_special_sale"] = false,
				},
				["PK_UPDATE_ROOM_INFO"] = (p, d) => new JsonObject
				{
					["update_frequency"] = 0, ["cur_battle_type"] = "fish",
					["room_list"] = new JsonArray(s_fishPkRooms.Select(r => (JsonNode)new JsonObject
					{
						["room_id"] = (string)r[0], ["room_type"] = (string)r[0], ["room_name"] = (string)r[0], ["basic_ticket"] = (int)r[1], ["prize_pool"] = (int)r[3],
						["prize_list"] = new JsonArray((int)r[3]), ["combine_fee"] = new JsonObject { ["ticket"] = (int)r[1], ["freepass"] = 0 }, ["extend_ticket"] = new JsonArray(),
					}).ToArray()),
				},
				["PK_ASK_JOIN_ROUND"] = (p, d) =>
				{
					object[] room = s_fishPkRooms.FirstOrDefault(r => (string)r[0] == FeatStr(d, "room_id"));
					if (room == null || Feature(p).Ticket < (int)room[1]) return new JsonObject { ["status_id"] = 802, ["error"] = "ticket not enough" };
					return new JsonObject { ["game_id"] = "FishHunter", ["game_name"] = "FishHunter" };
				},
				["PK_PLAY_AGAIN"] = (p, d) =>
				{
					FishDuel x = Duel(p, FeatStr(d, "battle_id"));
					if (x == null || !x.Ended || DuelResult(x) != 2 || x.Replayed) return new JsonObject { ["status_id"] = 802, ["error"] = "no tied duel to play again" };
					return new JsonObject { ["game_id"] = "FishHunter", ["game_name"] = "FishHunter" };
				},
				["PK_JOIN_ROUND"] = (p, d) =>
				{
					FishDuel tied = Duel(p, FeatStr(d, "play_battle_id"));
					object[] room = s_fishPkRooms.FirstOrDefault(r => (string)r[0] == (tied != null ? tied.Room : FeatStr(d, "room_id")));
					if (tied != null && (!tied.Ended || DuelResult(tied) != 2 || tied.Replayed)) return new JsonObject { ["status_id"] = 802, ["error"] = "no tied duel to play again" };
					if (room == null || tied == null && Feature(p).Ticket < (int)room[1]) return new JsonObject { ["status_id"] = 802, ["error"] = "ticket not enough" };
					if (tied != null) tied.Replayed = true; // a tie's play-again: the same room at no tickets
					else Feature(p).Ticket -= (int)room[1];
					var duel = new FishDuel
					{
						Id = "F" + m_nextBattle++, Room = (string)room[0], Player = p, Bet = (int)room[2], Prize = (int)room[3], Bullets = FishPkBullets, RivalBullets = FishPkBullets,
					};
					m_fishDuels.Add(duel);
					return new JsonObject { ["battle_id"] = duel.Id };
				},
				["PK_GET_BATTLE_STATUS"] = (p, d) =>
				{
					FishDuel x = Duel(p, FeatStr(d, "battle_id"));
					if (x == null) return new JsonObject { ["status_id"] = 805, ["error"] = "no such battle" };
					return new JsonObject { ["battle_begin_left_time"] = 0, ["update_frequency"] = 1, ["round_no"] = 1, ["user_info"] = PkUser(p.ArkId, p.Nickname), ["opponent_user_info"] = DuelRival(x) };
				},
				["PK_GET_BATTLE_RESULT"] = (p, d) =>
				{
					FishDuel x = Duel(p, FeatStr(d, "battle_id"));
					if (x == null) return new JsonObject { ["status_id"] = 805, ["error"] = "no such battle" };
					if (!x.Ended) return new JsonObject { ["status_id"] = 806, ["error"] = "not ended" };
					int result = DuelResult(x);
					return new JsonObject
					{
						["opponent_done"] = true, ["player_win_result"] = result, ["round_no"] = 1, ["battle_id"] = x.Id, ["player_score"] = x.Score, ["opponent_score"] = x.RivalScore,
						["user_info"] = DuelUser(p), ["opponent_user_info"] = DuelRival(x), ["pre_prize"] = 0, ["cur_prize"] = result == 1 ? x.Prize : 0,
						["total_prize"] = result == 1 ? x.Prize : 0, ["can_next_round"] = false, ["can_get_prize"] = result == 1 && !x.Prized, ["can_retry"] = false,
					};
				},
				["PK_UPDATE_USER_BATTLE_LIST"] = (p, d) =>
				{
					lock (m_lock)
						return new JsonObject
						{
							["update_frequency"] = 0,
							["user_battle_list"] = new JsonArray(m_fishDuels.Where(x => x.Player == p).Select(x => (JsonNode)new JsonObject
							{
								["battle_id"] = x.Id, ["battle_type"] = "fish", ["room_type"] = x.Room, ["round_no"] = 1, ["status"] = x.Prized ? 4 : x.Ended ? 2 : 0,
								["player_win_result"] = DuelResult(x), ["player_score"] = x.Score, ["opponent_score"] = x.RivalScore, ["opponent_user_info"] = DuelRival(x),
								["coin_reward"] = x.Prized ? x.Prize : 0,
							}).ToArray()),
						};
				},
				["PK_UPDATE_WINNER_LIST"] = (p, d) =>
				{
					lock (m_lock)
						return new JsonObject
						{
							["update_frequency"] = 0,
							["battle_winner_list"] = new JsonArray(m_fishDuels.Where(x => x.Ended && DuelResult(x) == 1).Select(x => (JsonNode)new JsonObject
							{
								["battle_id"] = x.Id, ["room_type"] = x.Room, ["winner_user_info"] = PkUser(x.Player.ArkId, x.Player.Nickname),
							}).ToArray()),
						};
				},
				["PK_GET_PRIZE"] = (p, d) =>
				{
					FishDuel x = Duel(p, FeatStr(d, "battle_id"));
					if (x == null || !x.Ended || DuelResult(x) != 1 || x.Prized) return new JsonObject { ["status_id"] = 807, ["error"] = "no prize" };
					x.Prized = true;
					p.Coin += x.Prize;
					return new JsonObject { ["user_info"] = new JsonObject { ["coin"] = p.Coin, ["ticket"] = Feature(p).Ticket } };
				},
				["FISH_PK_BACK_TO_LOBBY"] = (p, d) =>
				{
					FishDuel x = Duel(p, FeatStr(d, "battle_id"));
					if (x != null) x.Bullets = 0;
					return new JsonObject();
				},
			};
			foreach (var h in fish)
			{
				CmdHandlers.TryGetValue(h.Key, out Func<Player, JsonObject, JsonObject> slot);
				CmdHandlers[h.Key] = (p, d) => FeatStr(d, "battle_type") == "fish" || FeatStr(d, "battle_id").StartsWith("F") || slot == null ? h.Value(p, d) : slot(p, d);
			}

			SocketHandlers["pktable/pk"] = (s, d) =>
			{
				FishDuel x = Duel(s.Player, FeatStr(d, "battle_id"));
				if (x == null || x.Ended) return new JsonObject { ["status"] = 1, ["msg"] = "no such battle" };
				lock (m_lock)
				{
					x.Session = s;
					s.Player.TableId = "PK" + x.Id;
				}
				Push(s, "pkgame", "join_table", new JsonObject { ["seat"] = 0 });
				return new JsonObject { ["status"] = 0, ["table_id"] = s.Player.TableId };
			};
			SocketHandlers["pkgame/init_game"] = (s, d) =>
			{
				FishDuel x = SessionDuel(s);
				if (x == null) return null;
				JsonObject init;
				lock (m_lock)
				{
					if (!x.Started)
					{
						x.Started = true;
						x.End = DateTime.UtcNow.AddSeconds(FishPkSeconds);
						x.Clock = new Timer(_ => DuelTick(x), null, 1000, 1000);
					}
					JsonObject third = ThirdParty(s.Player);
					init = new JsonObject
					{
						["bet"] = x.Bet, ["round"] = "1",
						["player_data"] = new JsonObject { ["seat"] = 0, ["name"] = s.Player.Nickname, ["country"] = s.Player.Country, ["score"] = x.Score, ["bullets"] = x.Bullets, ["third_party_type"] = (string)third["type"], ["third_party_id"] = (string)third["id"] },
						["opp_data"] = new JsonObject { ["seat"] = 1, ["name"] = "Rival", ["country"] = "US", ["score"] = x.RivalScore, ["bullets"] = x.RivalBullets, ["online"] = 1 },
					};
				}
				Push(s, "pkgame", "init_game", init);
				Push(s, "player", "update_table", new JsonObject { ["players"] = new JsonArray() });
				return null;
			};
			SocketHandlers["pkgame/update_player"] = (s, d) => null; // the rival is in init_game's opp_data
			SocketHandlers["pkweapon/pk_w1"] = (s, d) =>
			{
				FishDuel x = SessionDuel(s);
				if (x == null) return null;
				JsonObject shot = (JsonObject)d.DeepClone();
				lock (m_lock)
				{
					if (x.Ended || x.Bullets <= 0) return null;
					x.Bullets--;
					shot["2"] = 0;
					shot["22"] = x.Bullets;
				}
				Push(s, "pkweapon", "pk_w1", shot);
				return null;
			};
			SocketHandlers["pkweapon/pk_w2"] = (s, d) =>
			{
				FishDuel x = SessionDuel(s);
				if (x == null) return null;
				JsonObject blast;
				lock (m_lock)
				{
					if (x.Ended) return null;
					JsonObject dead = DuelHits(x, (d["7"] as JsonArray ?? new JsonArray()).Select(n => (int)n), ref x.Score);
					blast = new JsonObject { ["1"] = d["1"]?.DeepClone(), ["2"] = 0, ["9"] = x.Bet, ["21"] = x.Score, ["8"] = dead };
				}
				Push(s, "pkweapon", "pk_w2", blast);
				return null;
			};
		}

		/// <summary>The fish lobby's PK entrance (ENTER_FH_LOBBY's "pk_room"): open (1), no free pass, the player's duels not ended.</summary>
		JsonObject FishPkRoom(Player p)
		{
			lock (m_lock) return new JsonObject { ["status"] = 1, ["free_pass"] = 0, ["unfinished_battle"] = m_fishDuels.Count(x => x.Player == p && !x.Ended) };
		}

		FishDuel SessionDuel(Session s) { lock (m_lock) return m_fishDuels.FirstOrDefault(x => x.Session == s && !x.Ended); }

		/// <summary>The duel's hits on the table's fish (each puts the bet in its pot; a full pot dies and scores odds x bet). Locked by the caller.</summary>
		JsonObject DuelHits(FishDuel x, IEnumerable<int> fishIds, ref double score)
		{
			JsonObject dead = new JsonObject();
			foreach (int id in fishIds)
			{
				if (!m_tableFish.TryGetValue(id, out TableFish f)) continue;
				f.Pot += x.Bet;
				if (f.Pot < (double)f.Odds * x.Bet) continue;
				m_tableFish.Remove(id);
				score += (double)f.Odds * x.Bet;
				dead[id.ToString()] = new JsonObject { ["10"] = f.Odds, ["11"] = (double)f.Odds * x.Bet, ["13"] = new JsonObject() };
			}
			return dead;
		}

		/// <summary>One second of the duel: the time left to both, the rival's shot (and hit), and the end.</summary>
		void DuelTick(FishDuel x)
		{
			var pushes = new List<(string Sys, string Cmd, JsonObject Data)>();
			lock (m_lock)
			{
				if (x.Ended) return;
				if (x.RivalBullets > 0)
				{
					x.RivalBullets--;
					x.RivalShots++;
					pushes.Add(("pkweapon", "pk_w1", new JsonObject { ["1"] = "R" + x.RivalShots, ["2"] = 1, ["4"] = 640, ["5"] = 400, ["22"] = x.RivalBullets }));
					int target = m_tableFish.Keys.DefaultIfEmpty(0).Min();
					if (FishPkRivalAim > 0 && x.RivalShots % FishPkRivalAim == 0 && target > 0)
					{
						JsonObject dead = DuelHits(x, new[] { target }, ref x.RivalScore);
						pushes.Add(("pkweapon", "pk_w2", new JsonObject { ["1"] = "R" + x.RivalShots, ["2"] = 1, ["9"] = x.Bet, ["21"] = x.RivalScore, ["8"] = dead }));
					}
				}
				x.Ended = DuelTime(x) <= 0 || x.Bullets <= 0 && x.RivalBullets <= 0;
				pushes.Add(("pkgame", "remain_time", new JsonObject
				{
					["0"] = new JsonObject { ["time"] = DuelTime(x), ["score"] = x.Score }, ["1"] = new JsonObject { ["time"] = DuelTime(x), ["score"] = x.RivalScore },
				}));
				if (x.Ended)
				{
					pushes.Add(("pkgame", "end_game", new JsonObject { ["ob"] = 0 }));
					x.Clock.Dispose();
					x.Session.Player.TableId = null;
				}
			}
			try { foreach (var m in pushes) x.Session.Send(new JsonObject { ["sys"] = m.Sys, ["cmd"] = m.Cmd, ["data"] = m.Data }); }
			catch (Exception) { x.Clock.Dispose(); } // the table's socket closed: the duel's clock stops
		}

		JsonObject DuelUser(Player p)
		{
			JsonObject user = PkUser(p.ArkId, p.Nickname);
			user["ticket"] = Feature(p).Ticket;
			return user;
		}
	}
}
