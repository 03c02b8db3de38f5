// Stand-in for the game server (continued): the fish table's "player", "dailyrank", "fish" and
// "weapon" socket commands, on the session's player (seat 0, alone at the table). The systems send
// these without "sn", so the answers go out as pushes {"sys","cmd","data"}.
// Table: "any" seats the player at seat 0 at a table of the room it names ("type") and pushes join_table; init_game is pushed back;
// init_player is answered with the seated players, then update_table tells the table as it stands.
// Gun skins: get_weapon_skins tells each skin's seconds left (-1 for ever, 0 not owned); change_weapon_skin equips an owned one.
// Coins: reflash_coin adds its coin and gem to the player's, but for type Buy (a purchase or a collected reward, credited by
// its own command: it only asks for the balance) and PlayerLvUp (the level's reward, credited by RESOLVE_TABLE_GAME). A purchase committed at a fish table (COMMIT_PURCHASE / COMMIT_RECEIPT)
// also gives game {product_item {coin, gem}}: the product's, which the table's FishSale sends back with reflash_coin; for a
// sale's order, game.event too: the sale's event in lower case (fish_hunter_sale: the fish first purchase).
// Bets: init_player and reflash_coin carry the bets the player's level and VIP reach ("bet_list") and the
// next one ("next_bet", "next_lv", "next_vip"); update_bet takes one of the reached bets.
// Fish: SpawnFish puts a fish on the table (frame = server frames since the table began, 30 a
// second) and pushes fish_create; fish_script sends every live fish with the current frame.
// Weapon: w1 takes the bet off the coin (and adds it to the exp) and echoes the shot with the credit left; w4 (the violent skill's
// volley at its locked fish) takes the bet for each of its bullets ("1") and echoes it the same way; w2 adds
// the bet to each hit fish's pot, and a fish whose pot reaches odds x bet dies and pays odds x bet. The w1 shots and w2 catches
// count into the fishing boats' missions (MiniGameCommands.cs).
// Rookie room: the w1 shot whose exp reaches the level the rookie room ends at (FishRoomLvLimit) pushes game/rookie_finish,
// once; RESOLVE_TABLE_GAME (the table's level-up request) then raises the level.
// Jackpot: every shot adds FishJackpotRate of its bet to the pool; get_jackpot_info tells the pool and
// the bet and VIP level it takes. A w1 shot at that bet and VIP level (not in the rookie room) that fills the pool to
// FishJackpotHit wins it: credited once, pushed to the table as jackpot/win_jackpot {win, jp (the pool again from
// FishJackpotSeed), seat, win_info {get_reward, user_info}}; get_jackpot_history lists the wins {history [{get_reward,
// type 0, user_info}]}, the latest first. Emoji ("social"): get_emojis counts the stickers of each pack the
// player's VIP level opens; emoji shows one of them at the seat, at most once in FishEmojiCd seconds.
// Daily rank: "now" ranks the players by the coins they won at the table today (FishWins), "last" by the round before
// (FishLastWins). A round is a UTC day (FishRankDay): the first ranking or win after it ends pays each place's reward
// (FishRankRewards) into its player's coins and keeps the round as the round before.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class StandInServer
	{
		/// <summary>The table's bets; update_bet's "bet_type" indexes it. Each needs the player level and VIP level below.</summary>
		public int[] FishBetList = { 100, 200, 500, 1000 };
		public int[] FishBetLevel = { 1, 1, 5, 10 };
		public int[] FishBetVip = { 0, 0, 0, 2 };

		/// <summary>A fish on the table: its record as sent, its odds and the bets shot into it.</summary>
		sealed class TableFish { public JsonObject Data; public int Odds; public double Pot; }

		readonly Dictionary<int, TableFish> m_tableFish = new Dictionary<int, TableFish>();
		readonly Dictionary<Player, int> m_fishBetType = new Dictionary<Player, int>();
		readonly List<Session> m_fishSessions = new List<Session>();
		readonly DateTime m_tableStart = DateTime.UtcNow;
		int m_nextFishId = 1;
		/// <summary>The players told their rookie room is over (rookie_finish).</summary>
		readonly HashSet<Player> m_rookieDone = new HashSet<Player>();

		/// <summary>The table jackpot's pool, the part of each shot's bet it takes, and the bet and VIP level it pays to.</summary>
		public double FishJackpot = 1000000, FishJackpotRate = 0.01;
		public int FishJackpotBet = 200, FishJackpotVip = 1;
		/// <summary>The pool a qualifying shot (at the bet and VIP level it pays to) must fill it to, to win it; the pool it starts again from.</summary>
		public double FishJackpotHit = 2000000, FishJackpotSeed = 1000000;
		/// <summary>The table jackpot's wins, the latest first: the winner and the coins won.</summary>
		public readonly List<(Player Winner, double Win)> FishJackpotWins = new List<(Player, double)>();
		/// <summary>Emoji packs: name, the VIP level that opens it, how many stickers it holds.</summary>
		public object[][] FishEmojiPacks = { new object[] { "fish", 0, 6 }, new object[] { "vip", 3, 6 } };
		public int FishEmojiCd = 3;
		readonly Dictionary<Player, DateTime> m_emojiTime = new Dictionary<Player, DateTime>();
		/// <summary>The coins each player has won at the table today (the daily ranking's score), and the ranking's coin reward by place.</summary>
		public readonly Dictionary<Player, double> FishWins = new Dictionary<Player, double>();
		public int[] FishRankRewards = { 50000, 20000, 10000 };
		/// <summary>The day (UTC) of the round FishWins counts, and the round before's wins.</summary>
		public DateTime FishRankDay = DateTime.UtcNow.Date;
		public readonly Dictionary<Player, double> FishLastWins = new Dictionary<Player, double>();

		/// <summary>Under m_lock: ends the round when its day is over, paying its places' rewards; FishWins starts the new one.</summary>
		void FishRankRoll()
		{
			if (DateTime.UtcNow.Date <= FishRankDay) return;
			FishLastWins.Clear();
			foreach (var w in FishWins.Where(w => w.Value > 0)) FishLastWins[w.Key] = w.Value;
			var places = FishLastWins.OrderByDescending(w => w.Value).Take(FishRankRewards.Length).Select(w => w.Key).ToList();
			for (int i = 0; i < places.Count; i++) places[i].Coin += FishRankRewards[i];
			FishWins.Clear();
			FishRankDay = DateTime.UtcNow.Date;
		}

		int FishFrame() { return (int)((DateTime.UtcNow - m_tableStart).TotalSeconds * 30); }

		static void Push(Session s, string sys, string cmd, JsonObject data)
		{
			try { s.Send(new JsonObject { ["sys"] = sys, ["cmd"] = cmd, ["data"] = data }); } catch (Exception) { } // a closed session
		}

		/// <summary>Puts a fish of type at (x, y) percent, heading o, on the table; tells seated clients. Returns its id.</summary>
		public int SpawnFish(int type, int x, int y, int o, int odds)
		{
			List<Session> seated;
			JsonObject fish;
			lock (m_lock)
			{
				int id = m_nextFishId++;
				fish = new JsonObject { ["id"] = id, ["type"] = type, ["x"] = x, ["y"] = y, ["o"] = o, ["size"] = 1, ["frame"] = FishFrame() };
				m_tableFish[id] = new TableFish { Data = fish, Odds = odds };
				seated = m_fishSessions.ToList();
			}
			foreach (Session s in seated) Push(s, "fish", "fish_create", new JsonObject { ["script_type"] = "fish", ["fish"] = fish.DeepClone() });
			return (int)fish["id"];
		}

		int FishBet(Player p)
		{
			return FishBetList[m_fishBetType.TryGetValue(p, out int type) ? type : 0];
		}

		partial void AddFishHandlers()
		{
			// Seating (as the server's own table/any) then join_table; init_game opens the table: the jackpot on, no ranking.
			SocketHandlers["table/any"] = (s, d) =>
			{
				lock (m_lock) { s.Player.TableId = "T1"; FishRooms[s.Player] = (string)d["type"] ?? "normal"; }
				Push(s, "game", "join_table", new JsonObject { ["game_id"] = s.Player.TableId, ["seat"] = 0 });
				return new JsonObject { ["status"] = 0, ["table_id"] = s.Player.TableId };
			};
			SocketHandlers["game/init_game"] = (s, d) =>
			{
				double jp;
				lock (m_lock) jp = FishJackpot;
				Push(s, "game", "init_game", new JsonObject { ["jp"] = jp, ["jp_enable"] = true, ["rank_enable"] = false });
				return null;
			};
			SocketHandlers["player/init_player"] = (s, d) =>
			{
				Push(s, "player", "init_player", FishBets(s.Player, new JsonObject { ["players"] = new JsonArray(FishPlayer(s.Player)) }));
				Push(s, "player", "update_table", new JsonObject { ["players"] = new JsonArray(FishPlayer(s.Player)) });
				return null;
			};
			SocketHandlers["player/update_bet"] = (s, d) =>
			{
				int type = Math.Max(0, Math.Min(FishBetsReached(s.Player) - 1, (int?)d["bet_type"] ?? 0));
				lock (m_lock) m_fishBetType[s.Player] = type;
				Push(s, "player", "update_bet", new JsonObject { ["seat"] = 0, ["bet"] = FishBetList[type] });
				return null;
			};
			SocketHandlers["player/get_weapon_skins"] = (s, d) =>
			{
				Dictionary<int, int> skins = FishSkins(s.Player);
				lock (m_lock) return new JsonObject { ["skins"] = new JsonObject(skins.Select(k => KeyValuePair.Create(k.Key.ToString(), (JsonNode)k.Value))) };
			};
			SocketHandlers["player/change_weapon_skin"] = (s, d) =>
			{
				int gun = (int?)d["weapon"] ?? 0;
				Dictionary<int, int> skins = FishSkins(s.Player);
				lock (m_lock)
				{
					if (skins.GetValueOrDefault(gun) == 0) return new JsonObject { ["status"] = 1, ["weapon"] = gun }; // not owned (or run out)
					m_fishWeapon[s.Player] = gun;
					return new JsonObject { ["status"] = 0, ["weapon"] = gun };
				}
			};
			SocketHandlers["player/reflash_coin"] = (s, d) =>
			{
				lock (m_lock)
				{
					if ((string)d["type"] != "Buy" && (string)d["type"] != "PlayerLvUp") // a purchase's (or collected reward's, or level's) coins were credited by its own command
					{
						s.Player.Coin += (double?)d["coin"] ?? 0;
						s.Player.Gem += (double?)d["gem"] ?? 0;
					}
					return FishBets(s.Player, new JsonObject { ["coin"] = s.Player.Coin, ["gem"] = s.Player.Gem, ["vip_lv"] = s.Player.VipLevel });
				}
			};
			SocketHandlers["dailyrank/info"] = (s, d) =>
			{
				long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), start = now - now % 86400;
				return new JsonObject { ["session_start_time"] = start, ["session_end_time"] = start + 86400, ["remaining_time"] = start + 86400 - now, ["rule_arg"] = 0 };
			};
			SocketHandlers["dailyrank/now"] = (s, d) => FishRanking(s.Player, d, false);
			SocketHandlers["dailyrank/last"] = (s, d) => FishRanking(s.Player, d, true);
			SocketHandlers["fish/fish_script"] = (s, d) =>
			{
				JsonObject script;
				lock (m_lock)
				{
					if (!m_fishSessions.Contains(s)) m_fishSessions.Add(s);
					script = new JsonObject { ["current"] = FishFrame(), ["scene"] = 0, ["fish_group"] = new JsonArray(m_tableFish.Values.Select(f => f.Data.DeepClone()).ToArray()) };
				}
				Push(s, "fish", "fish_script", script);
				return null;
			};
			SocketHandlers["fish/fish_script_time"] = (s, d) =>
			{
				Push(s, "fish", "fish_script_time", new JsonObject { ["current"] = FishFrame() });
				return null;
			};
			SocketHandlers["weapon/w1"] = (s, d) =>
			{
				JsonObject shot = (JsonObject)d.DeepClone(), won = null;
				List<Session> seated;
				bool graduated;
				lock (m_lock)
				{
					double bet = FishBet(s.Player);
					if (s.Player.Coin >= bet) { s.Player.Coin -= bet; s.Player.Exp += (int)bet; FishJackpot += bet * FishJackpotRate; won = FishJackpotWin(s.Player, bet); BoatMissionCount(s.Player, "shoot", 1); }
					shot["3"] = s.Player.Coin;
					seated = m_fishSessions.ToList();
					graduated = FishRooms.GetValueOrDefault(s.Player) == "rookie" && s.Player.Exp >= NeedExp(FishRoomLvLimit) && m_rookieDone.Add(s.Player);
				}
				Push(s, "weapon", "w1", shot);
				if (graduated) Push(s, "game", "rookie_finish", new JsonObject { ["game_level"] = FishRoomLvLimit });
				if (won != null) foreach (Session t in seated) Push(t, "jackpot", "win_jackpot", (JsonObject)won.DeepClone());
				return null;
			};
			SocketHandlers["weapon/w4"] = (s, d) =>
			{
				JsonObject volley = (JsonObject)d.DeepClone();
				lock (m_lock)
				{
					double bet = FishBet(s.Player);
					foreach (JsonNode n in d["1"] as JsonArray ?? new JsonArray())
						if (s.Player.Coin >= bet) { s.Player.Coin -= bet; FishJackpot += bet * FishJackpotRate; }
					volley["3"] = s.Player.Coin;
				}
				Push(s, "weapon", "w4", volley);
				return null;
			};
			SocketHandlers["weapon/w2"] = (s, d) =>
			{
				JsonObject dead = new JsonObject();
				JsonObject blast;
				lock (m_lock)
				{
					int bet = FishBet(s.Player);
					foreach (JsonNode n in d["7"] as JsonArray ?? new JsonArray())
					{
						if (!m_tableFish.TryGetValue((int)n, out TableFish f)) continue;
						f.Pot += bet;
						if (f.Pot < (double)f.Odds * bet) continue;
						m_tableFish.Remove((int)n);
						s.Player.Coin += (double)f.Odds * bet;
						FishRankRoll();
						FishWins[s.Player] = FishWins.GetValueOrDefault(s.Player) + (double)f.Odds * bet;
						dead[((int)n).ToString()] = new JsonObject { ["10"] = f.Odds, ["11"] = (double)f.Odds * bet, ["12"] = 0, ["14"] = 0, ["13"] = new JsonObject() };
					}
					BoatMissionCount(s.Player, "kill", dead.Count);
					blast = new JsonObject { ["1"] = d["1"]?.DeepClone(), ["2"] = d["2"]?.DeepClone(), ["9"] = bet, ["3"] = s.Player.Coin, ["15"] = 0, ["8"] = dead };
				}
				Push(s, "weapon", "w2", blast);
				return null;
			};
			SocketHandlers["jackpot/get_jackpot_history"] = (s, d) =>
			{
				lock (m_lock)
					return new JsonObject
					{
						["history"] = new JsonArray(FishJackpotWins.Select(w => (JsonNode)new JsonObject { ["get_reward"] = w.Win, ["type"] = 0, ["user_info"] = JackpotUser(w.Winner) }).ToArray()),
					};
			};
			SocketHandlers["jackpot/get_jackpot_info"] = (s, d) =>
			{
				lock (m_lock) return new JsonObject { ["jp"] = FishJackpot, ["bet_gate"] = FishJackpotBet, ["vip_level"] = FishJackpotVip };
			};
			SocketHandlers["social/get_emojis"] = (s, d) =>
				new JsonObject { ["emojis"] = new JsonObject(FishEmojiPacks.Where(e => (int)e[1] <= s.Player.VipLevel).Select(e => KeyValuePair.Create((string)e[0], (JsonNode)(int)e[2]))) };
			SocketHandlers["social/emoji"] = (s, d) =>
			{
				string pack = (string)d["pack"], id = (string)d["id"];
				object[] open = FishEmojiPacks.FirstOrDefault(e => (string)e[0] == pack && (int)e[1] <= s.Player.VipLevel);
				lock (m_lock)
				{
					if (open == null || !int.TryParse(id, out int n) || n < 0 || n >= (int)open[2]) return null;
					if (m_emojiTime.TryGetValue(s.Player, out DateTime last) && (DateTime.UtcNow - last).TotalSeconds < FishEmojiCd) return null;
					m_emojiTime[s.Player] = DateTime.UtcNow;
				}
				return new JsonObject { ["seat"] = 0, ["pack"] = pack, ["id"] = id, ["cd"] = FishEmojiCd };
			};
			AddFishSkillHandlers();
			// The player, rank, jackpot, social and skill systems send without "sn" too: their answers go out as pushes.
			foreach (string key in SocketHandlers.Keys.Where(k => new[] { "player/", "dailyrank/", "jackpot/", "social/", "skill/" }.Any(k.StartsWith)).ToList())
			{
				Func<Session, JsonObject, JsonObject> answer = SocketHandlers[key];
				string[] sysCmd = key.Split('/');
				SocketHandlers[key] = (s, d) =>
				{
					JsonObject data = answer(s, d);
					if (data != null) Push(s, sysCmd[0], sysCmd[1], data);
					return null;
				};
			}
		}

		/// <summary>A purchase committed while the player sits at a fish table: the reply's game part gives the table (FishSale) the
		/// product's coins and gems, product_item {coin, gem}, which it sends back with reflash_coin (type Buy). Chained on the
		/// shop's commit (AddFishLobbyHandlers).</summary>
		void AddFishPurchaseHandlers()
		{
			var commit = CmdHandlers["COMMIT_PURCHASE"];
			CmdHandlers["COMMIT_PURCHASE"] = CmdHandlers["COMMIT_RECEIPT"] = (p, d) =>
			{
				JsonObject reply = commit(p, d);
				if (!(reply["total_item"] is JsonObject total) || !(p.TableId == "T1" || (p.TableId?.StartsWith("PK") ?? false))) return reply;
				reply["game"] = new JsonObject { ["product_item"] = new JsonObject { ["coin"] = total["coin"]?.DeepClone() ?? 0, ["gem"] = total["gem"]?.DeepClone() ?? 0 } };
				string sale = reply["order_id"] != null ? (string)m_orders[(string)reply["order_id"]].product["sale_event"] : null;
				if (sale != null) reply["game"]["event"] = sale.ToLowerInvariant(); // a bought sale's (the in-game sale button hides on fish_hunter_sale)
				return reply;
			};
		}

		/// <summary>A shot that fills the pool to FishJackpotHit, at the bet and VIP level the pool pays to, wins it: the pool is credited
		/// to the player once, kept in the wins and starts again from FishJackpotSeed. Returns win_jackpot's data, or null. Locked by the caller.</summary>
		JsonObject FishJackpotWin(Player p, double bet)
		{
			if (FishJackpot < FishJackpotHit || bet < FishJackpotBet || p.VipLevel < FishJackpotVip || FishRooms.GetValueOrDefault(p) == "rookie") return null;
			double win = FishJackpot;
			p.Coin += win;
			FishJackpotWins.Insert(0, (p, win));
			FishJackpot = FishJackpotSeed;
			return new JsonObject { ["win"] = win, ["jp"] = FishJackpot, ["seat"] = 0, ["win_info"] = new JsonObject { ["get_reward"] = win, ["user_info"] = JackpotUser(p) } };
		}

		static JsonObject JackpotUser(Player p)
		{
			return new JsonObject
			{
				["user_id"] = int.Parse(p.ArkId).ToString(), ["nickname"] = p.Nickname, ["country"] = p.Country, ["vip_lv"] = p.VipLevel, ["level"] = p.Level, ["coin"] = p.Coin, // user_id: the table's id (init_player's, a number)
				["third_party_info"] = ThirdParty(p),
			};
		}

		/// <summary>How many of the table's bets (from the lowest on) the player's level and VIP level reach.</summary>
		int FishBetsReached(Player p)
		{
			int n = 0;
			while (n < FishBetList.Length && FishBetLevel[n] <= p.Level && FishBetVip[n] <= p.VipLevel) n++;
			return n;
		}

		/// <summary>Adds the bets the player may choose and the next one's amount and requirements (0 when none is left).</summary>
		JsonObject FishBets(Player p, JsonObject reply)
		{
			int n = FishBetsReached(p);
			reply["bet_list"] = new JsonArray(FishBetList.Take(n).Select(b => JsonValue.Create(b)).ToArray<JsonNode>());
			reply["next_bet"] = n < FishBetList.Length ? FishBetList[n] : 0;
			reply["next_lv"] = n < FishBetList.Length ? FishBetLevel[n] : 0;
			reply["next_vip"] = n < FishBetList.Length ? FishBetVip[n] : 0;
			return reply;
		}

		JsonObject FishPlayer(Player p)
		{
			return new JsonObject
			{
				["seat"] = 0, ["id"] = p.ArkId, ["name"] = p.Nickname, ["coin"] = p.Coin, ["gem"] = p.Gem,
				["vip_lv"] = p.VipLevel, ["level"] = p.Level, ["weapon"] = FishWeapon(p), ["country"] = p.Country, ["fb_id"] = string.Empty, ["bet_value"] = FishBet(p),
			};
		}

		/// <summary>Today's ranking (or the round before's) by the coins won at the table, rows start..start+count, and the player's own row.</summary>
		JsonObject FishRanking(Player p, JsonObject d, bool last)
		{
			lock (m_lock)
			{
				FishRankRoll();
				Dictionary<Player, double> wins = last ? FishLastWins : FishWins;
				List<Player> ranked = wins.Where(w => w.Value > 0).OrderByDescending(w => w.Value).Select(w => w.Key).ToList();
				int start = Math.Max(0, (int?)d["start"] ?? 0), mine = ranked.IndexOf(p) + 1;
				JsonObject Reward(int rank) => new JsonObject { ["coin"] = rank >= 1 && rank <= FishRankRewards.Length ? FishRankRewards[rank - 1] : 0 };
				return new JsonObject
				{
					["total"] = ranked.Count,
					["leader"] = new JsonArray(ranked.Skip(start).Take((int?)d["count"] ?? ranked.Count).Select((q, i) => (JsonNode)new JsonObject
					{
						["user_id"] = q.ArkId, ["nickname"] = q.Nickname, ["country"] = q.Country, ["level"] = q.Level, ["vip_level"] = q.VipLevel,
						["score"] = wins[q], ["rank"] = start + i + 1, ["coin"] = q.Coin, ["gem"] = q.Gem, ["reward"] = Reward(start + i + 1),
						["third_party_info"] = ThirdParty(q),
					}).ToArray()),
					["my_rank"] = new JsonObject { ["score"] = wins.GetValueOrDefault(p), ["rank"] = mine, ["reward"] = Reward(mine) },
				};
			}
		}
	}
}
