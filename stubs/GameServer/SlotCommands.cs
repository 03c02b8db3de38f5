// Stand-in for the game server's slot machines (SlotGameEx commands): START_GAME_EX, SPIN_EX and
// NEXT_FEVER_EX, computed from the request and the player's state.
//   A machine has 5 reels of 3 rows (each reel's window also holds the symbol above and below
//   the frame, as result_wheels/init_wheels carry it) drawn at random from its strips (SlotStrips[game_id], or the
//   default strips), 5 paylines (Paylines, a row per reel) and a pay table (SlotOdds: symbol ->
//   pay per line bet for 1..5 of a kind). Symbol 1 is wild (stands for any other but the
//   scatter), 2 the scatter: 3 or more anywhere start a free game (sg_id 0) of FreeSpins spins.
//   START_GAME_EX {game_id, select_bet_id} -> max_lines, fixed_lines, bet_info[], bet_id_min/max,
//     bet_value_min/max, wheel_blocks[{id 0, fake_wheels, init_wheels}], odds, auto_spin_info, and a game_state
//     (sg_state 4, current_script{sg_map}) while a free game is unfinished.
//   SPIN_EX {bet_id, bet_lines_or_ways} -> takes line bet x lines from the coins, pays the line
//     wins: wheel_blocks[{id, result_wheels, bingo[], bingo_type 0}], this/total_win_amount,
//     win_type, game_state{sg_state 1, current_sg_id 0} on a trigger, social_data{balance, single_win, user_status,
//     game_level_info (LevelUpInfo) when the spin levels the player up, big_win_info (BigWinInfo) for a big win}.
//   NEXT_FEVER_EX {sg_id} -> sg_state 1 (INIT: sg_map "0" spins done, "1" total, "3" strips),
//     then per free spin sg_state 2, 3 on the last (sg_map "2" the spin's wheel block; with the
//     last, "3" the main game strips); this_win_amount, total_win_amount (the free game's sum), social_data{balance; with
//     the last, big_win_info when the free game's sum is a big win (the machine shows one share-win window a round)}.
//   SHARE_COUPON {coupon_id} -> {}: the share-win window's coupon of a big win (shared or closed), taken once; another
//     player's, an unknown or a taken one: status 1.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class StandInServer
	{
		public const int Reels = 5, Rows = 3, Wild = 1, Scatter = 2, FreeSpins = 3;

		/// <summary>Reel strips per game id (5 strips of symbol ids); games not listed use DefaultStrips.</summary>
		public readonly Dictionary<string, int[][]> SlotStrips = new Dictionary<string, int[][]>();

		static readonly int[] s_strip = { 3, 4, 5, 6, 7, 1, 3, 4, 5, 2, 6, 7, 3, 4, 5, 6, 3, 7, 4, 5 };
		public static readonly int[][] DefaultStrips = Enumerable.Range(0, Reels).Select(r => s_strip.Skip(r * 3).Concat(s_strip.Take(r * 3)).ToArray()).ToArray();

		/// <summary>Row of each reel, per payline (line_id = index + 1).</summary>
		public static readonly int[][] Paylines = { new[] { 1, 1, 1, 1, 1 }, new[] { 0, 0, 0, 0, 0 }, new[] { 2, 2, 2, 2, 2 }, new[] { 0, 1, 2, 1, 0 }, new[] { 2, 1, 0, 1, 2 } };

		/// <summary>Symbol id -> pay (times the line bet) for 1..5 of a kind.</summary>
		public static readonly Dictionary<int, int[]> SlotOdds = new Dictionary<int, int[]>
		{
			[1] = new[] { 0, 0, 50, 200, 1000 }, [2] = new[] { 0, 0, 0, 0, 0 }, [3] = new[] { 0, 0, 5, 20, 100 },
			[4] = new[] { 0, 0, 5, 20, 100 }, [5] = new[] { 0, 0, 10, 30, 150 }, [6] = new[] { 0, 0, 10, 40, 200 }, [7] = new[] { 0, 0, 20, 80, 400 },
		};

		/// <summary>
		/// game_level_info of a spin that levelled the player up (the level-up window's and the machine's bet unlock read it):
		/// LevelInfo with the level before and the highest line bet it had and has now (no level reward).
		/// </summary>
		JsonObject LevelUpInfo(Player p, int before)
		{
			JsonObject info = LevelInfo(p);
			info["before_game_level"] = before;
			info["before_max_bet_value"] = s_bets.Where(b => b[2] <= before).Max(b => b[1]);
			info["max_bet_value"] = s_bets.Where(b => b[2] <= p.Level).Max(b => b[1]);
			info["special_bonus"] = 0;
			return info;
		}

		/// <summary>The big wins' coupons (coupon_id -> its player, taken by SHARE_COUPON, and its win).</summary>
		readonly Dictionary<string, (Player player, bool shared, double win)> m_coupons = new Dictionary<string, (Player, bool, double)>();

		/// <summary>A player's unfinished free game.</summary>
		sealed class FreeGame { public int Done, Total, LineBet, BetId; public double Won; public bool Started; }
		readonly Dictionary<Player, FreeGame> m_freeGames = new Dictionary<Player, FreeGame>();

		partial void AddSlotHandlers()
		{
			CmdHandlers["START_GAME_EX"] = StartGameEx;
			CmdHandlers["SPIN_EX"] = SpinEx;
			CmdHandlers["NEXT_FEVER_EX"] = NextFeverEx;
			CmdHandlers["SHARE_COUPON"] = (p, d) =>
			{
				string id = (string)d["coupon_id"] ?? string.Empty;
				lock (m_coupons)
				{
					if (!m_coupons.TryGetValue(id, out var c) || c.player != p || c.shared) return new JsonObject { ["status_id"] = 1, ["error"] = "no such coupon" };
					m_coupons[id] = (p, true, c.win);
				}
				return new JsonObject();
			};
			AddSlotTableHandlers(); // the slot table's seats, emoji and gifts (SlotTableCommands.cs)
		}

		int[][] Strips(Player p) { return SlotStrips.TryGetValue(p.GameId ?? string.Empty, out int[][] s) ? s : DefaultStrips; }

		static JsonObject Numbered(IEnumerable<IEnumerable<int>> rows)
		{
			JsonObject o = new JsonObject();
			int i = 0;
			foreach (IEnumerable<int> row in rows) o[(i++).ToString()] = new JsonArray(row.Select(v => (JsonNode)v).ToArray());
			return o;
		}

		JsonObject StartGameEx(Player p, JsonObject data)
		{
			p.GameId = (string)data["game_id"] ?? "G56";
			int lines = Paylines.Length;
			JsonArray bets = new JsonArray();
			foreach (int[] b in s_bets) bets.Add(new JsonObject { ["bet_id"] = b[0], ["line_bet"] = b[1], ["unlock_level"] = b[2], ["unlock_vip_level"] = 0, ["special_bet"] = 0 });
			int[][] strips = Strips(p);
			JsonObject reply = new JsonObject
			{
				["max_lines"] = lines, ["fixed_lines"] = true, ["bet_info"] = bets,
				["bet_id_min"] = s_bets[0][0], ["bet_value_min"] = s_bets[0][1],
				["bet_id_max"] = s_bets[s_bets.Length - 1][0], ["bet_value_max"] = s_bets[s_bets.Length - 1][1],
				["wheel_blocks"] = new JsonArray(new JsonObject { ["id"] = 0, ["fake_wheels"] = Numbered(strips), ["init_wheels"] = Numbered(strips.Select(s => Enumerable.Range(0, Rows + 2).Select(i => s[i % s.Length]))) }),
				["odds"] = Numbered(Enumerable.Range(0, SlotOdds.Keys.Max() + 1).Select(k => SlotOdds.TryGetValue(k, out int[] o) ? o : new int[Reels])),
				["social_data"] = new JsonObject { ["user_info"] = UserStatus(p) },
				["auto_spin_info"] = new JsonObject { ["auto_spin"] = true, ["unlocked_vip"] = 0, ["count_type"] = new JsonArray(10, 50), ["level"] = new JsonArray(1, 1), ["unlocked"] = new JsonArray(1, 1) },
			};
			if (m_freeGames.TryGetValue(p, out FreeGame fg))
			{
				fg.Started = true; // the recovery script opens it: the next NEXT_FEVER_EX is a spin
				reply["game_state"] = new JsonObject
				{
					["sg_state"] = 4, ["current_sg_id"] = 0, ["current_bet_id"] = fg.BetId, ["current_lines"] = lines,
					["current_script"] = new JsonObject { ["sg_map"] = new JsonObject { ["0"] = fg.Done, ["1"] = fg.Total, ["3"] = Numbered(strips) } },
				};
				reply["total_win_amount"] = fg.Won;
			}
			return reply;
		}

		/// <summary>One board: reel -> its window (the row above the frame, the 3 rows, the row below), from a random stop on each strip.</summary>
		int[][] Draw(int[][] strips)
		{
			return strips.Select(s => { int stop = m_random.Next(s.Length); return Enumerable.Range(0, Rows + 2).Select(r => s[(stop + r) % s.Length]).ToArray(); }).ToArray();
		}

		/// <summary>The wheel block of a board with its line wins (left to right, wild for any symbol but the scatter).</summary>
		static JsonObject Block(int[][] board, int lineBet, out double win)
		{
			JsonArray bingo = new JsonArray();
			win = 0;
			for (int l = 0; l < Paylines.Length; l++)
			{
				int[] cells = Enumerable.Range(0, Reels).Select(r => board[r][1 + Paylines[l][r]]).ToArray();
				int symbol = cells.FirstOrDefault(c => c != Wild);
				if (symbol == 0) symbol = Wild;
				if (symbol == Scatter) continue;
				int count = 0;
				while (count < Reels && (cells[count] == symbol || cells[count] == Wild)) count++;
				int pay = count == 0 ? 0 : SlotOdds[symbol][count - 1] * lineBet;
				if (pay == 0) continue;
				win += pay;
				int line = l;
				bingo.Add(new JsonObject
				{
					["line_id"] = l + 1, ["symbol_id"] = symbol, ["win_amount"] = pay,
					["bingo_pos"] = Numbered(Enumerable.Range(0, Reels).Select(r => Enumerable.Range(0, Rows).Select(row => r < count && Paylines[line][r] == row ? 1 : 0))),
				});
			}
			return new JsonObject { ["id"] = 0, ["result_wheels"] = Numbered(board), ["bingo"] = bingo, ["bingo_type"] = 0 };
		}

		/// <summary>The multiples of the total bet a win is big (10), mega (25) and super (50) from: the client's win sounds
		/// (WinEffectManager's big_win from 10 times the bet, mega_win from 25, super_win from 50).</summary>
		static readonly (int times, string type)[] s_bigWins = { (50, "superwin"), (25, "megawin"), (10, "bigwin") };

		/// <summary>win_type from the win over the total bet: 0 none, 1 normal, 4 big, 5 mega, 6 super (s_bigWins).</summary>
		static int WinTypeOf(double win, double totalBet) { return win <= 0 ? 0 : win >= totalBet * 50 ? 6 : win >= totalBet * 25 ? 5 : win >= totalBet * 10 ? 4 : 1; }

		/// <summary>
		/// social_data.big_win_info of a win at or past the big-win multiple of the total bet (s_bigWins), for the share-win
		/// window (BigWinMessage) and the achievements: {type (bigwin, megawin, superwin), big_win (the win), coupon_id (a new
		/// coupon of the player's)}; null below it.
		/// </summary>
		JsonObject BigWinInfo(Player p, double win, double totalBet)
		{
			string type = s_bigWins.Where(b => win >= totalBet * b.times).Select(b => b.type).FirstOrDefault();
			if (win <= 0 || type == null) return null;
			string coupon;
			lock (m_coupons)
			{
				coupon = "C" + (m_coupons.Count + 1);
				m_coupons[coupon] = (p, false, win);
			}
			return new JsonObject { ["type"] = type, ["big_win"] = win, ["coupon_id"] = coupon };
		}

		JsonObject SpinEx(Player p, JsonObject data)
		{
			int betId = data["bet_id"] != null ? (int)data["bet_id"] : 0;
			int[] tier = s_bets.FirstOrDefault(b => b[0] == betId);
			int lines = Paylines.Length;
			if (tier == null || tier[2] > p.Level) return new JsonObject { ["error"] = "bet locked" };
			if (m_freeGames.ContainsKey(p)) return new JsonObject { ["error"] = "free game running" };
			double totalBet = tier[1] * lines;
			if (p.Coin < totalBet) return new JsonObject { ["error"] = "coin not enough" };
			int[][] board = Draw(Strips(p));
			JsonObject block = Block(board, tier[1], out double win);
			p.Coin += win - totalBet;
			if (win > 0) SlotWon(p, win); // the leaderboards' slot wins
			p.Exp += (int)totalBet;
			p.Spins++;
			int level = p.Level;
			while (p.Exp >= NeedExp(p.Level + 1)) p.Level++;
			JsonObject reply = new JsonObject
			{
				["wheel_blocks"] = new JsonArray(block), ["this_win_amount"] = win, ["total_win_amount"] = win, ["win_type"] = WinTypeOf(win, totalBet),
				["social_data"] = new JsonObject { ["balance"] = p.Coin, ["single_win"] = win, ["user_status"] = UserStatus(p) },
			};
			if (p.Level > level) reply["social_data"]["game_level_info"] = LevelUpInfo(p, level);
			JsonObject bigWin = BigWinInfo(p, win, totalBet);
			if (bigWin != null) reply["social_data"]["big_win_info"] = bigWin;
			int scatters = board.Sum(reel => reel.Skip(1).Take(Rows).Count(s => s == Scatter));
			if (scatters >= 3)
			{
				m_freeGames[p] = new FreeGame { Total = FreeSpins, LineBet = tier[1], BetId = tier[0] };
				block["win_special_symbols"] = Numbered(board.Select(reel => reel.Skip(1).Take(Rows).Select(s => s == Scatter ? 1 : 0)));
				reply["game_state"] = new JsonObject { ["sg_state"] = 1, ["current_sg_id"] = 0, ["current_bet_id"] = tier[0], ["current_lines"] = lines };
			}
			return reply;
		}

		JsonObject NextFeverEx(Player p, JsonObject data)
		{
			int sgId = data["sg_id"] != null ? (int)data["sg_id"] : -1;
			if (sgId != 0 || !m_freeGames.TryGetValue(p, out FreeGame fg)) return new JsonObject { ["error"] = "no special game", ["sg_id"] = sgId, ["sg_state"] = 0 };
			int[][] strips = Strips(p);
			JsonObject map = new JsonObject { ["0"] = fg.Done, ["1"] = fg.Total };
			if (!fg.Started)
			{
				fg.Started = true;
				map["3"] = Numbered(strips);
				return new JsonObject { ["sg_id"] = 0, ["sg_state"] = 1, ["sg_map"] = map, ["this_win_amount"] = 0, ["total_win_amount"] = 0, ["win_type"] = 0 };
			}
			JsonObject block = Block(Draw(strips), fg.LineBet, out double win);
			fg.Done++;
			fg.Won += win;
			p.Coin += win;
			if (win > 0) SlotWon(p, win); // the leaderboards' slot wins
			bool end = fg.Done >= fg.Total;
			if (end) m_freeGames.Remove(p);
			map["0"] = fg.Done;
			map["2"] = block;
			if (end) map["3"] = Numbered(strips);
			JsonObject social = new JsonObject { ["balance"] = p.Coin };
			JsonObject bigWin = end ? BigWinInfo(p, fg.Won, fg.LineBet * Paylines.Length) : null;
			if (bigWin != null) social["big_win_info"] = bigWin;
			return new JsonObject
			{
				["sg_id"] = 0, ["sg_state"] = end ? 3 : 2, ["sg_map"] = map, ["this_win_amount"] = win, ["total_win_amount"] = fg.Won,
				["win_type"] = WinTypeOf(win, fg.LineBet * Paylines.Length), ["social_data"] = social,
			};
		}
	}
}
