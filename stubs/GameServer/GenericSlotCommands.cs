// Stand-in for the game server's older slot framework and generic games (G96 bingo), computed from
// the request and the player's state.
//   Older framework (START_GAME / SPIN, in StandInServer.cs): their "game" block carries view_reels
//     (each reel's 3 shown rows top to bottom, reel after reel, drawn from the strips as SlotCommands
//     draws them) and game_state{is_fever 0, is_bonus 0, is_scatter, total_free_spins,
//     current_free_spin}. 3 or more scatters start FreeSpins free spins (no bet taken); each free
//     spin counts one up and the last (current == total) ends them. SPIN's game also has win_amount
//     (the board's line wins at the line bet) and win_type (0 none, 1 normal, 4 big at 10x the total bet).
//   GG_START_GAME {game_id} -> bet_info[], max_costs, auto_spin_info, social_data{user_info},
//     recovery_data {} (no unfinished round), extra_info{max_bet, min_bet}; G96: odds (line id -> [odds]).
//   GG_PROCESS {command_name BINGO_MG_FALL_BALL, line, line_bet, total_bet, card_number_ary (15
//     numbers a card, column * 3 + row)}: draws BingoBalls distinct balls of 1..BingoMax; each ball
//     that completes a line of a card pays BingoOdds x line bet and cancels the card's hit lines the
//     new line holds -> command_name, game_data{fall_balls, award_list[{fall_index, card_id,
//     win{id, win_amount, total_win_amount (the card's), odds, cancel_hit_line}}], collect true,
//     win_type, total_win}, social_data{balance, single_win}.
//   GG_PROCESS M3G_MG_SPIN {total_bet} / M3G_MG_FALL (G94 match-3): see Match3. Other commands: status id 2.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class StandInServer
	{
		/// <summary>A player's free spins of the older framework: done and total.</summary>
		readonly Dictionary<Player, int[]> m_oldFreeSpins = new Dictionary<Player, int[]>();

		public const int BingoMax = 60;

		/// <summary>Balls drawn per bingo round (of 1..BingoMax).</summary>
		public int BingoBalls = 30;

		/// <summary>G96's award lines: the card indexes (column * 3 + row) of each line id (as G96_Define.AwardLineType).</summary>
		public static readonly int[][] BingoLines =
		{
			new[] { 0, 3, 6, 9, 12 }, new[] { 1, 4, 7, 10, 13 }, new[] { 2, 5, 8, 11, 14 }, new[] { 2, 4, 6, 10, 14 }, new[] { 0, 4, 8, 10, 12 },
			new[] { 1, 4, 6, 7, 8, 10, 13 }, new[] { 0, 5, 8, 11, 12 }, new[] { 2, 3, 6, 9, 14 }, new[] { 3, 4, 5, 6, 8, 9, 10, 11 },
			new[] { 0, 2, 4, 6, 8, 10, 12, 14 }, new[] { 0, 1, 3, 4, 6, 7, 9, 10, 12, 13 }, new[] { 1, 2, 4, 5, 7, 8, 10, 11, 13, 14 },
			new[] { 0, 2, 3, 5, 6, 8, 9, 11, 12, 14 }, new[] { 0, 1, 2, 4, 7, 10, 12, 13, 14 }, new[] { 2, 4, 5, 6, 8, 10, 11, 14 },
			new[] { 0, 1, 2, 3, 5, 6, 7, 8, 9, 11, 12, 13, 14 }, new[] { 0, 1, 2, 3, 5, 6, 8, 9, 11, 12, 13, 14 }, Enumerable.Range(0, 15).ToArray(),
		};

		/// <summary>A line's pay, times the line bet: its number of cells less 4, squared (5 cells pay 1, the full card 121).</summary>
		public static int BingoOdds(int line) { return (BingoLines[line].Length - 4) * (BingoLines[line].Length - 4); }

		partial void AddGenericSlotHandlers()
		{
			CmdHandlers["GG_START_GAME"] = GgStartGame;
			CmdHandlers["GG_PROCESS"] = GgProcess;
		}

		JsonObject GgStartGame(Player p, JsonObject data)
		{
			p.GameId = (string)data["game_id"] ?? "G96";
			JsonArray bets = new JsonArray();
			foreach (int[] b in s_bets) bets.Add(new JsonObject { ["bet_id"] = b[0], ["line_bet"] = b[1], ["total_bet"] = b[1] * 4, ["unlock_level"] = b[2], ["unlock_vip_level"] = 0 });
			JsonObject reply = new JsonObject
			{
				["bet_info"] = bets, ["max_costs"] = 4, ["recovery_data"] = new JsonObject(),
				["extra_info"] = new JsonObject { ["max_bet"] = s_bets.Max(b => b[1]) * 4, ["min_bet"] = s_bets.Min(b => b[1]) * 4 },
				["auto_spin_info"] = new JsonObject { ["unlocked_vip"] = 0, ["count_type"] = new JsonArray(10, 50), ["level"] = new JsonArray(1, 1), ["unlocked"] = new JsonArray(true, true) },
				["social_data"] = new JsonObject { ["user_info"] = UserStatus(p) },
			};
			if (p.GameId == "G96") reply["odds"] = Numbered(Enumerable.Range(0, BingoLines.Length).Select(l => new[] { BingoOdds(l) }));
			return reply;
		}

		static double Num(JsonNode n) { return n == null ? 0 : double.Parse(n.ToString(), System.Globalization.CultureInfo.InvariantCulture); }

		JsonObject GgProcess(Player p, JsonObject data)
		{
			string name = (string)data["command_name"] ?? string.Empty;
			if (name == "M3G_MG_SPIN" || name == "M3G_MG_FALL") return Match3(p, name, data);
			if (name != "BINGO_MG_FALL_BALL") return new JsonObject { ["status_id"] = 2, ["error"] = "unknown command " + name };
			double lineBet = Num(data["line_bet"]), totalBet = Num(data["total_bet"]);
			int[][] cards = (data["card_number_ary"] as JsonArray ?? new JsonArray()).Select(c => c.AsArray().Select(n => (int)Num(n)).ToArray()).ToArray();
			if (cards.Length == 0 || cards.Any(c => c.Length != 15) || lineBet <= 0) return new JsonObject { ["status_id"] = 2, ["error"] = "bad cards" };
			if (p.Coin < totalBet) return new JsonObject { ["status_id"] = 4, ["error"] = "coin not enough" };
			int[] balls = Enumerable.Range(1, BingoMax).OrderBy(_ => m_random.Next()).Take(BingoBalls).ToArray();
			// Each ball that completes a line of a card pays it; a line holding earlier hit lines of the card cancels them.
			JsonArray awards = new JsonArray();
			double total = 0;
			for (int c = 0; c < cards.Length; c++)
			{
				List<int> hit = new List<int>();
				double cardWin = 0;
				for (int f = 0; f < balls.Length; f++)
				{
					HashSet<int> drawn = new HashSet<int>(balls.Take(f + 1));
					for (int l = 0; l < BingoLines.Length; l++)
					{
						int[] line = BingoLines[l];
						if (hit.Contains(l) || !line.Any(i => cards[c][i] == balls[f]) || !line.All(i => drawn.Contains(cards[c][i]))) continue;
						int[] cancel = hit.Where(h => BingoLines[h].All(line.Contains)).ToArray();
						double win = BingoOdds(l) * lineBet;
						cardWin += win - cancel.Sum(h => BingoOdds(h) * lineBet);
						hit.RemoveAll(cancel.Contains);
						hit.Add(l);
						awards.Add(new JsonObject
						{
							["fall_index"] = f, ["card_id"] = c,
							["win"] = new JsonObject { ["id"] = l, ["win_amount"] = win, ["total_win_amount"] = cardWin, ["odds"] = BingoOdds(l), ["cancel_hit_line"] = new JsonArray(cancel.Select(h => (JsonNode)h).ToArray()) },
						});
					}
				}
				total += cardWin;
			}
			p.Coin += total - totalBet;
			p.Spins++;
			return new JsonObject
			{
				["command_name"] = name,
				["game_data"] = new JsonObject
				{
					["fall_balls"] = new JsonArray(balls.Select(b => (JsonNode)b).ToArray()), ["award_list"] = awards,
					["collect"] = true, ["win_type"] = total <= 0 ? 0 : total >= totalBet * 10 ? 4 : 1, ["total_win"] = total,
				},
				["social_data"] = new JsonObject { ["balance"] = p.Coin, ["single_win"] = total, ["user_status"] = UserStatus(p) },
			};
		}

		static JsonArray ViewReels(int[][] board)
		{
			return new JsonArray(board.SelectMany(reel => reel.Skip(1).Take(Rows)).Select(v => (JsonNode)v).ToArray());
		}

		/// <summary>game_state of free spins {done, total}: a scatter state while some are left.</summary>
		static JsonObject OldGameState(int[] fs)
		{
			return new JsonObject { ["is_fever"] = 0, ["is_bonus"] = 0, ["is_scatter"] = fs[0] < fs[1] ? 1 : 0, ["total_free_spins"] = fs[1], ["current_free_spin"] = fs[0] };
		}

		int[] OldFreeSpins(Player p) { return m_oldFreeSpins.TryGetValue(p, out int[] fs) ? fs : new[] { 0, 0 }; }

		/// <summary>START_GAME's game block: a start board and the state of unfinished free spins.</summary>
		JsonObject OldGame(Player p, JsonObject game)
		{
			game["view_reels"] = ViewReels(Draw(Strips(p)));
			game["game_state"] = OldGameState(OldFreeSpins(p));
			return game;
		}

		/// <summary>SPIN's game block: a drawn board, its line wins and the free spins it starts or plays.</summary>
		JsonObject OldSpin(Player p, int lineBet, double totalBet, out double win, out bool free)
		{
			int[][] board = Draw(Strips(p));
			Block(board, lineBet, out win);
			int[] fs = OldFreeSpins(p);
			free = fs[1] > 0;
			if (free && ++fs[0] >= fs[1]) m_oldFreeSpins.Remove(p);
			else if (!free && board.Sum(reel => reel.Skip(1).Take(Rows).Count(s => s == Scatter)) >= 3) m_oldFreeSpins[p] = fs = new[] { 0, FreeSpins };
			return new JsonObject { ["view_reels"] = ViewReels(board), ["win_amount"] = win, ["win_type"] = win <= 0 ? 0 : win >= totalBet * 10 ? 4 : 1, ["game_state"] = OldGameState(fs) };
		}

		public const int M3Cols = 5, M3Rows = 5;

		/// <summary>Symbol kinds of the match-3 board (ids 1..M3Symbols); each pays its id per cell, times the total bet / 10.</summary>
		public int M3Symbols = 4;

		/// <summary>A player's match-3 round: columns (top to bottom), the symbols waiting above each column (nearest last), the cells to eliminate and the round's win.</summary>
		sealed class Match3Round { public List<int>[] Board, Above; public bool[][] Clear; public double Won, TotalBet; }
		readonly Dictionary<Player, Match3Round> m_match3 = new Dictionary<Player, Match3Round>();

		/// <summary>
		/// M3G_MG_SPIN takes the bet and drops a new board; M3G_MG_FALL (while the last board had runs)
		/// removes the runs' cells, the rest falls and the symbols above fill each column from the top.
		/// Each reply: pre_fall_symbols (what waits above each column), result_symbols (the columns, top
		/// to bottom), fall_symbols (per column, the rows' new symbols or 0; FALL only), eliminate_list
		/// [{symbol_id, pos (per column, 1 for each cell of a run of 3 or more in a row or column),
		/// win}], this_win, total_win (the round's), win_type, feature_data{collect_level 0, collect_count}.
		/// </summary>
		JsonObject Match3(Player p, string name, JsonObject data)
		{
			m_match3.TryGetValue(p, out Match3Round round);
			JsonArray fall = null;
			if (name == "M3G_MG_SPIN")
			{
				double totalBet = Num(data["total_bet"]);
				if (totalBet <= 0) return new JsonObject { ["status_id"] = 2, ["error"] = "bad bet" };
				if (round != null && round.Clear.Any(c => c.Any(x => x))) return new JsonObject { ["status_id"] = 2, ["error"] = "round running" };
				if (p.Coin < totalBet) return new JsonObject { ["status_id"] = 4, ["error"] = "coin not enough" };
				p.Coin -= totalBet;
				p.Spins++;
				round = m_match3[p] = new Match3Round { TotalBet = totalBet, Board = new List<int>[M3Cols], Above = new List<int>[M3Cols] };
				for (int c = 0; c < M3Cols; c++)
				{
					round.Board[c] = Enumerable.Range(0, M3Rows).Select(_ => m_random.Next(1, M3Symbols + 1)).ToList();
					round.Above[c] = Enumerable.Range(0, M3Rows).Select(_ => m_random.Next(1, M3Symbols + 1)).ToList();
				}
			}
			else
			{
				if (round == null || !round.Clear.Any(c => c.Any(x => x))) return new JsonObject { ["status_id"] = 2, ["error"] = "nothing to fall" };
				fall = new JsonArray();
				for (int c = 0; c < M3Cols; c++)
				{
					List<int> kept = round.Board[c].Where((s, r) => !round.Clear[c][r]).ToList();
					int n = M3Rows - kept.Count;
					List<int> drop = round.Above[c].Skip(round.Above[c].Count - n).ToList();
					round.Above[c].RemoveRange(round.Above[c].Count - n, n);
					round.Above[c].InsertRange(0, Enumerable.Range(0, n).Select(_ => m_random.Next(1, M3Symbols + 1)));
					round.Board[c] = drop.Concat(kept).ToList();
					fall.Add(new JsonArray(Enumerable.Range(0, M3Rows).Select(r => (JsonNode)(r < n ? drop[r] : 0)).ToArray()));
				}
			}
			// Runs: 3 or more of a symbol in a row or a column.
			round.Clear = Enumerable.Range(0, M3Cols).Select(_ => new bool[M3Rows]).ToArray();
			for (int c = 0; c < M3Cols; c++)
				for (int r = 0; r < M3Rows; r++)
				{
					int s = round.Board[c][r];
					if (r + 2 < M3Rows && round.Board[c][r + 1] == s && round.Board[c][r + 2] == s) for (int k = r; k < M3Rows && round.Board[c][k] == s; k++) round.Clear[c][k] = true;
					if (c + 2 < M3Cols && round.Board[c + 1][r] == s && round.Board[c + 2][r] == s) for (int k = c; k < M3Cols && round.Board[k][r] == s; k++) round.Clear[k][r] = true;
				}
			JsonArray eliminate = new JsonArray();
			double win = 0;
			for (int s = 1; s <= M3Symbols; s++)
			{
				int sym = s, cells = Enumerable.Range(0, M3Cols).Sum(c => Enumerable.Range(0, M3Rows).Count(r => round.Clear[c][r] && round.Board[c][r] == sym));
				if (cells == 0) continue;
				double w = cells * sym * round.TotalBet / 10;
				win += w;
				eliminate.Add(new JsonObject
				{
					["symbol_id"] = sym, ["win"] = w,
					["pos"] = new JsonArray(Enumerable.Range(0, M3Cols).Select(c => (JsonNode)new JsonArray(Enumerable.Range(0, M3Rows).Select(r => (JsonNode)(round.Clear[c][r] && round.Board[c][r] == sym ? 1 : 0)).ToArray())).ToArray()),
				});
			}
			round.Won += win;
			p.Coin += win;
			JsonArray Columns(List<int>[] cols) => new JsonArray(cols.Select(col => (JsonNode)new JsonArray(col.Select(v => (JsonNode)v).ToArray())).ToArray());
			JsonObject game = new JsonObject
			{
				["pre_fall_symbols"] = Columns(round.Above), ["result_symbols"] = Columns(round.Board), ["eliminate_list"] = eliminate,
				["this_win"] = win, ["total_win"] = round.Won, ["win_type"] = round.Won <= 0 ? 0 : round.Won >= round.TotalBet * 10 ? 4 : 1,
				["feature_data"] = new JsonObject { ["collect_level"] = 0, ["collect_count"] = 0 },
			};
			if (fall != null) game["fall_symbols"] = fall;
			return new JsonObject { ["command_name"] = name, ["game_data"] = game, ["social_data"] = new JsonObject { ["balance"] = p.Coin, ["single_win"] = win } };
		}
	}
}
