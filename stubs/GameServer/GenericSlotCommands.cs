// Stand-in for the game server's older slot framework and generic games (G96 bingo), computed from
// the request and the player's state.
//   Older framework (START_GAME / SPIN, in StandInServer.cs): their "game" block carries view_reels
//     (each reel's 3 shown rows top to bottom, reel after reel, drawn from the strips as SlotCommands
//     draws them) and game_state{is_fever 0, is_bonus 0, is_scatter, total_free_spins,
//     current_free_spin; START_GAME adds free_game_multipiler 1 while free spins are left}. 3 or more scatters start FreeSpins free spins (no bet taken); each free
//     spin counts one up and the last (current == total) ends them. SPIN's game also has win_amount
//     (the board's line wins at the line bet) and win_type (0 none, 1 normal, 4 big at 10x the total bet); SPIN's
//     big_win_info (SlotCommands' BigWinInfo) for a win from 10 times the total bet.
//     G53's fever (is_fever 1, fever_id 3 and its fever_map while it runs): ENTER_FEVER_GAME /
//     ENTER_FEVER_NEXT_LEVEL, see OldFever.
//   GG_START_GAME {game_id} -> bet_info[], max_costs, auto_spin_info, social_data{user_info},
//     recovery_data {} (no unfinished round), extra_info{max_bet, min_bet}; the bingo machine (G96): odds (line id -> [odds]);
//     the match-3 machine (G94): odds (symbol id -> a run's pay by its cells, times the total bet).
//   GG_PROCESS {command_name BINGO_MG_FALL_BALL, line, line_bet, total_bet, card_number_ary (15
//     numbers a card, column * 3 + row)}: draws BingoBalls distinct balls of 1..BingoMax (at random, or from 1 up: BingoInOrder); each ball
//     that completes a line of a card pays BingoOdds x line bet and cancels the card's hit lines the
//     new line holds -> command_name, game_data{fall_balls, award_list[{fall_index, card_id,
//     win{id, win_amount, total_win_amount (the round's so far), odds, cancel_hit_line}}] in the
//     balls' order (then the cards'), and while a card is one ball short of a line and extra balls are left
//     (BingoExtraBalls): next_extra_cost (see BingoExtraCost), social_data{balance}; else the collect (BingoCollect).
//     BINGO_MG_EXTRA_BUY buys an extra ball or collects: see BingoExtraBuy. No new draw while an extra ball is offered or
//     a bonus is due. BINGO_SG (G96's bonus picks): see BingoSg.
//   GG_PROCESS M3G_MG_SPIN {total_bet} / M3G_MG_FALL (G94 match-3): see Match3; M3G_SG: see Match3Sg.
//   Other commands: status id 2.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class StandInServer
	{
		/// <summary>
		/// The lobby's older-framework and generic machines, listed after the SlotGameEx ones (s_games): id, name,
		/// lines (cards for bingo; a generic game's total bet is its line bet times these), unlock level, lobby type.
		/// </summary>
		static readonly string[][] s_moreGames =
		{
			new[] { "dalverexHercules", "Hercules", "5", "1", "SLOT" }, new[] { "dalverexBingoBingo", "BingoBingo", "4", "1", "GENERIC" },
			new[] { "dalverexGummyParty", "GummyParty", "4", "1", "GENERIC" },
		};
		static string[][] LobbyGames => s_games.Concat(s_moreGames).ToArray();

		/// <summary>The lines a lobby machine is played with: a SlotGameEx machine's START_GAME_EX paylines, else its own.</summary>
		static int PlayedLines(string[] game) { return s_games.Contains(game) ? Paylines.Length : int.Parse(game[2]); }

		/// <summary>A player's free spins of the older framework: done and total.</summary>
		readonly Dictionary<Player, int[]> m_oldFreeSpins = new Dictionary<Player, int[]>();

		public const int BingoMax = 75; // G96's cards: 5 columns of 15 numbers

		/// <summary>Balls drawn per bingo round (of 1..BingoMax).</summary>
		public int BingoBalls = 30;

		/// <summary>
		/// Draws a round's balls from 1 up, not at random: a certain draw whatever the cards (a card's column c holds 3 of 15c+1..15c+15), e.g.
		/// 60 balls complete line 8 (columns 1-3) of every card and leave line 0 one ball short (column 4); an extra ball is then the
		/// smallest number not drawn on a card.
		/// </summary>
		public bool BingoInOrder;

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
			CmdHandlers["ENTER_FEVER_GAME"] = EnterFever;
			CmdHandlers["ENTER_FEVER_NEXT_LEVEL"] = EnterFeverNextLevel;
			// SPIN's big win (BigWinInfo of its win over its total bet) for the older machine's share-win window (MachineHost).
			var spin = CmdHandlers["SPIN"];
			CmdHandlers["SPIN"] = (p, d) =>
			{
				JsonObject reply = spin(p, d);
				JsonObject big = reply["status_id"] == null ? BigWinInfo(p, (double)reply["win"], (double)reply["total_bet"]) : null;
				if (big != null) reply["big_win_info"] = big;
				return reply;
			};
		}

		JsonObject GgStartGame(Player p, JsonObject data)
		{
			p.GameId = (string)data["game_id"] ?? "dalverexBingoBingo";
			int lines = PlayedLines(s_moreGames.First(g => g[0] == p.GameId)); // the lobby's figure: its bet window's total bets are the round's
			JsonArray bets = new JsonArray();
			foreach (int[] b in s_bets) bets.Add(new JsonObject { ["bet_id"] = b[0], ["line_bet"] = b[1], ["total_bet"] = b[1] * lines, ["unlock_level"] = b[2], ["unlock_vip_level"] = 0 });
			JsonObject reply = new JsonObject
			{
				["bet_info"] = bets, ["max_costs"] = 4, ["recovery_data"] = new JsonObject(),
				["extra_info"] = new JsonObject { ["max_bet"] = s_bets.Max(b => b[1]) * lines, ["min_bet"] = s_bets.Min(b => b[1]) * lines },
				["auto_spin_info"] = new JsonObject { ["unlocked_vip"] = 0, ["count_type"] = new JsonArray(10, 50), ["level"] = new JsonArray(1, 1), ["unlocked"] = new JsonArray(true, true) },
				["social_data"] = new JsonObject { ["user_info"] = UserStatus(p) },
			};
			if (p.GameId == "dalverexBingoBingo") reply["odds"] = Numbered(Enumerable.Range(0, BingoLines.Length).Select(l => new[] { BingoOdds(l) }));
			// G94's pay table (its info board's odds page): per symbol id (0: none), a run's pay by its cells (index cells - 1,
			// from 3), times the total bet, as Match3Step pays: cells x id / 10.
			if (p.GameId == "dalverexGummyParty")
			{
				JsonObject odds = new JsonObject();
				for (int id = 0; id <= Math.Max(M3Symbols, 4); id++) // the board's four kinds, also while fewer are dealt
					odds[id.ToString()] = new JsonArray(Enumerable.Range(1, M3Cols * M3Rows).Select(n => (JsonNode)(n >= 3 ? n * id / 10.0 : 0)).ToArray());
				reply["odds"] = odds;
			}
			return reply;
		}

		static double Num(JsonNode n) { return n == null ? 0 : double.Parse(n.ToString(), System.Globalization.CultureInfo.InvariantCulture); }

		JsonObject GgProcess(Player p, JsonObject data)
		{
			string name = (string)data["command_name"] ?? string.Empty;
			if (name == "M3G_MG_SPIN" || name == "M3G_MG_FALL") return Match3(p, name, data);
			if (name == "M3G_SG") return Match3Sg(p);
			if (name == "BINGO_SG") return BingoSg(p, data);
			if (name == "BINGO_MG_EXTRA_BUY") return BingoExtraBuy(p, data);
			if (name != "BINGO_MG_FALL_BALL") return new JsonObject { ["status_id"] = 2, ["error"] = "unknown command " + name };
			double lineBet = Num(data["line_bet"]), totalBet = Num(data["total_bet"]);
			int[][] cards = (data["card_number_ary"] as JsonArray ?? new JsonArray()).Select(c => c.AsArray().Select(n => (int)Num(n)).ToArray()).ToArray();
			if (cards.Length == 0 || cards.Any(c => c.Length != 15) || lineBet <= 0) return new JsonObject { ["status_id"] = 2, ["error"] = "bad cards" };
			if (m_bingo.TryGetValue(p, out BingoRound left) && (left.Open || left.SgStatus.Contains(1))) return new JsonObject { ["status_id"] = 2, ["error"] = left.Open ? "round running" : "bonus pending" };
			if (p.Coin < totalBet) return new JsonObject { ["status_id"] = 4, ["error"] = "coin not enough" };
			BingoRound round = m_bingo[p] = new BingoRound { LineBet = lineBet, TotalBet = totalBet, Cards = cards, CardWin = new double[cards.Length], SgStatus = new int[cards.Length] };
			round.Hit = cards.Select(_ => new List<int>()).ToArray();
			int[] balls = Enumerable.Range(1, BingoMax).OrderBy(_ => BingoInOrder ? 0 : m_random.Next()).Take(BingoBalls).ToArray();
			// Each ball that completes a line of a card pays it; a line holding earlier hit lines of the card cancels them.
			var wins = new List<(int fall, int card, JsonObject win, double paid)>();
			for (int f = 0; f < balls.Length; f++)
			{
				round.Drawn.Add(balls[f]);
				for (int c = 0; c < cards.Length; c++) foreach (var w in BingoHits(round, c, balls[f], round.Hit[c])) wins.Add((f, c, w.win, w.paid));
			}
			// In the order the balls fall (the client shows a ball's awards as it falls), each with the round's win so far.
			JsonArray awards = BingoAwards(round, wins);
			p.Coin -= totalBet;
			p.Spins++;
			JsonObject game = new JsonObject { ["fall_balls"] = new JsonArray(balls.Select(b => (JsonNode)b).ToArray()), ["award_list"] = awards };
			return BingoOfferOrCollect(p, round, name, game);
		}

		/// <summary>Extra balls a bingo round offers at most (the scene's extra-ball slots); 0: every draw is collected at once.</summary>
		public int BingoExtraBalls = 3;

		/// <summary>The wins a ball adds to a card (its hit lines updated): each line it completes, less the hit lines that line holds.</summary>
		static List<(JsonObject win, double paid)> BingoHits(BingoRound round, int c, int ball, List<int> hit)
		{
			var wins = new List<(JsonObject, double)>();
			int[] card = round.Cards[c];
			for (int l = 0; l < BingoLines.Length; l++)
			{
				int[] line = BingoLines[l];
				if (hit.Contains(l) || !line.Any(i => card[i] == ball) || !line.All(i => card[i] == ball || round.Drawn.Contains(card[i]))) continue;
				int[] cancel = hit.Where(h => BingoLines[h].All(line.Contains)).ToArray();
				double win = BingoOdds(l) * round.LineBet;
				hit.RemoveAll(cancel.Contains);
				hit.Add(l);
				wins.Add((new JsonObject { ["id"] = l, ["win_amount"] = win, ["odds"] = BingoOdds(l), ["cancel_hit_line"] = new JsonArray(cancel.Select(h => (JsonNode)h).ToArray()) }, win - cancel.Sum(h => BingoOdds(h) * round.LineBet)));
			}
			return wins;
		}

		/// <summary>The awards of a draw or an extra ball, in the balls' order then the cards', each with the round's win so far; their pay goes to their card.</summary>
		static JsonArray BingoAwards(BingoRound round, List<(int fall, int card, JsonObject win, double paid)> wins)
		{
			JsonArray awards = new JsonArray();
			foreach (var w in wins.OrderBy(x => x.fall).ThenBy(x => x.card))
			{
				round.CardWin[w.card] += w.paid;
				w.win["total_win_amount"] = round.CardWin.Sum();
				awards.Add(new JsonObject { ["fall_index"] = w.fall, ["card_id"] = w.card, ["win"] = w.win });
			}
			return awards;
		}

		/// <summary>
		/// The next extra ball's cost while a card is one ball short of a line it has not hit and extra balls are left (else -1): the
		/// win a ball of those not drawn adds on average (the chance of each pay), at least 1.
		/// </summary>
		static double BingoExtraCost(BingoRound round, int left)
		{
			bool shortOne = Enumerable.Range(0, round.Cards.Length).Any(c => Enumerable.Range(0, BingoLines.Length)
				.Any(l => !round.Hit[c].Contains(l) && BingoLines[l].Count(i => !round.Drawn.Contains(round.Cards[c][i])) == 1));
			if (left <= 0 || !shortOne) return -1;
			int[] rest = Enumerable.Range(1, BingoMax).Where(n => !round.Drawn.Contains(n)).ToArray();
			double pays = rest.Sum(n => Enumerable.Range(0, round.Cards.Length).Sum(c => BingoHits(round, c, n, new List<int>(round.Hit[c])).Sum(w => w.paid)));
			return Math.Max(1, Math.Ceiling(pays / rest.Length));
		}

		/// <summary>
		/// A draw's or extra ball's game_data: next_extra_cost while the round offers an extra ball, else collected (see BingoCollect).
		/// </summary>
		JsonObject BingoOfferOrCollect(Player p, BingoRound round, string name, JsonObject game)
		{
			round.Cost = BingoExtraCost(round, BingoExtraBalls - round.Extras);
			round.Open = round.Cost > 0;
			if (round.Open)
			{
				game["next_extra_cost"] = round.Cost;
				if (round.Gaming > 0) game["gaming"] = round.Gaming;
				return new JsonObject { ["command_name"] = name, ["game_data"] = game, ["social_data"] = new JsonObject { ["balance"] = p.Coin } };
			}
			return BingoCollect(p, round, name, game);
		}

		/// <summary>
		/// The round's end: its win (less the win spent on extra balls, gaming) is paid -> collect true, win_type, total_win,
		/// card_sg_status (1 for a card that made the full card: its bonus is due), special_game_id (the first such card or -1);
		/// social_data{balance, single_win, big_win_info (BigWinInfo) for a round's win from 10 times the total bet}.
		/// </summary>
		JsonObject BingoCollect(Player p, BingoRound round, string name, JsonObject game)
		{
			double total = round.CardWin.Sum();
			for (int c = 0; c < round.Cards.Length; c++) round.SgStatus[c] = round.Hit[c].Contains(BingoLines.Length - 1) ? 1 : 0;
			p.Coin += total - round.Gaming;
			if (total > 0) SlotWon(p, total); // the leaderboards' slot wins
			game["collect"] = true;
			game["win_type"] = total <= 0 ? 0 : total >= round.TotalBet * 10 ? 4 : 1;
			game["total_win"] = total;
			game["card_sg_status"] = Ints(round.SgStatus);
			game["special_game_id"] = Array.IndexOf(round.SgStatus, 1);
			JsonObject social = new JsonObject { ["balance"] = p.Coin, ["single_win"] = total, ["user_status"] = UserStatus(p) };
			if (BigWinInfo(p, total, round.TotalBet) is JsonObject big) social["big_win_info"] = big; // the share-win window (MachineHostGeneric)
			return new JsonObject { ["command_name"] = name, ["game_data"] = game, ["social_data"] = social };
		}

		/// <summary>
		/// BINGO_MG_EXTRA_BUY {extra_type, total_bet, extra_select_index} while a round offers an extra ball: buy_from_coin takes
		/// next_extra_cost from the coins (status 4 when short), buy_from_win from the round's win (gaming); either draws a ball not
		/// drawn (BingoInOrder: the smallest not drawn on a card) -> extra_num, award_list (its wins), gaming, then the next offer or the
		/// collect; collect ends the round.
		/// </summary>
		JsonObject BingoExtraBuy(Player p, JsonObject data)
		{
			string type = (string)data["extra_type"] ?? string.Empty;
			if (!m_bingo.TryGetValue(p, out BingoRound round) || !round.Open) return new JsonObject { ["status_id"] = 2, ["error"] = "no extra ball" };
			JsonObject game = new JsonObject();
			if (type == "collect") { round.Open = false; return BingoCollect(p, round, "BINGO_MG_EXTRA_BUY", game); }
			if (type == "buy_from_coin" && p.Coin < round.Cost) return new JsonObject { ["status_id"] = 4, ["error"] = "coin not enough" };
			if (type == "buy_from_win" && round.CardWin.Sum() - round.Gaming < round.Cost) return new JsonObject { ["status_id"] = 2, ["error"] = "win not enough" };
			if (type == "buy_from_coin") p.Coin -= round.Cost;
			else if (type == "buy_from_win") round.Gaming += round.Cost;
			else return new JsonObject { ["status_id"] = 2, ["error"] = "bad extra_type" };
			int[] rest = Enumerable.Range(1, BingoMax).Where(n => !round.Drawn.Contains(n)).ToArray();
			int ball = BingoInOrder ? rest.First(n => round.Cards.Any(c => c.Contains(n))) : rest[m_random.Next(rest.Length)];
			round.Drawn.Add(ball);
			round.Extras++;
			var wins = new List<(int fall, int card, JsonObject win, double paid)>();
			for (int c = 0; c < round.Cards.Length; c++) foreach (var w in BingoHits(round, c, ball, round.Hit[c])) wins.Add((round.Drawn.Count - 1, c, w.win, w.paid));
			game["extra_num"] = ball;
			game["award_list"] = BingoAwards(round, wins);
			game["gaming"] = round.Gaming;
			return BingoOfferOrCollect(p, round, "BINGO_MG_EXTRA_BUY", game);
		}

		/// <summary>Items of G96's bonus and the picks it starts with; a pick's pay (times the line bet) by result: Chilli, Beans, ChiliCan, BeansSoup.</summary>
		public const int BingoItems = 12, BingoPicks = 3;
		static readonly int[] s_bingoSgOdds = { 2, 3, 5, 5 };

		/// <summary>A player's last bingo round: its line bet, each card's win and bonus state (0 none, 1 to play, 2 played), and the bonus being played (item results, -1 unopened).</summary>
		sealed class BingoRound
		{
			public double LineBet, TotalBet, BonusWin, Cost, Gaming; public double[] CardWin, ItemWin; public int[] SgStatus, Items; public int Picks, Extras; public bool Open;
			public int[][] Cards; public List<int>[] Hit; public HashSet<int> Drawn = new HashSet<int>(); // the cards, their hit lines, the balls drawn; Open while an extra ball is offered
		}
		readonly Dictionary<Player, BingoRound> m_bingo = new Dictionary<Player, BingoRound>();

		/// <summary>
		/// BINGO_SG {sg_id (the card whose bonus is next), data{pick_index}}: without a pick it starts the
		/// card's bonus (status 1, pick_times BingoPicks); a pick opens an unopened item (result 0-4 at
		/// random): Chilli / Beans pay their odds x line bet, ChiliCan / BeansSoup pay theirs and double
		/// every opened Chilli / Beans item (extra_odds 2, award_change: the items' new wins, else 0),
		/// Taco gives add_pick 1. status 2 while picks are left, 3 at the last: the bonus (sum of the
		/// items) is paid, the card's status becomes 2 -> card_sg_status, special_game_id (the next card
		/// or -1), card_win_ary, total_win_amount (the round's).
		/// </summary>
		JsonObject BingoSg(Player p, JsonObject data)
		{
			int card = (int)Num(data["sg_id"]), pick = data["data"]?["pick_index"] != null ? (int)Num(data["data"]["pick_index"]) : -1;
			if (!m_bingo.TryGetValue(p, out BingoRound r) || card < 0 || card != Array.IndexOf(r.SgStatus, 1)) return new JsonObject { ["status_id"] = 2, ["error"] = "no bonus" };
			JsonObject game = new JsonObject();
			if (pick < 0)
			{
				r.Items = Enumerable.Repeat(-1, BingoItems).ToArray();
				r.ItemWin = new double[BingoItems];
				r.Picks = BingoPicks;
				r.BonusWin = 0;
				game["status"] = 1;
			}
			else
			{
				if (r.Items == null || pick >= BingoItems || r.Items[pick] >= 0) return new JsonObject { ["status_id"] = 2, ["error"] = "bad pick" };
				int type = r.Items[pick] = m_random.Next(5);
				r.Picks--;
				game["result"] = type;
				if (type == 4) { r.Picks++; game["add_pick"] = 1; }
				else
				{
					r.ItemWin[pick] = s_bingoSgOdds[type] * r.LineBet;
					game["result_win"] = r.ItemWin[pick];
					if (type >= 2)
					{
						double[] change = new double[BingoItems];
						for (int i = 0; i < BingoItems; i++) if (r.Items[i] == type - 2) change[i] = r.ItemWin[i] *= 2;
						game["extra_odds"] = 2;
						game["award_change"] = new JsonArray(change.Select(v => (JsonNode)v).ToArray());
					}
				}
				r.BonusWin = r.ItemWin.Sum();
				game["bonus_win"] = r.BonusWin;
				game["status"] = r.Picks > 0 ? 2 : 3;
				if (r.Picks == 0)
				{
					p.Coin += r.BonusWin;
					if (r.BonusWin > 0) SlotWon(p, r.BonusWin);
					r.CardWin[card] += r.BonusWin;
					r.SgStatus[card] = 2;
					r.Items = null;
					game["card_sg_status"] = Ints(r.SgStatus);
					game["special_game_id"] = Array.IndexOf(r.SgStatus, 1);
					game["card_win_ary"] = new JsonArray(r.CardWin.Select(v => (JsonNode)v).ToArray());
					game["total_win_amount"] = r.CardWin.Sum();
				}
			}
			game["pick_times"] = r.Picks;
			return new JsonObject { ["command_name"] = "BINGO_SG", ["game_data"] = game, ["social_data"] = new JsonObject { ["balance"] = p.Coin, ["single_win"] = r.Picks == 0 ? r.BonusWin : 0 } };
		}

		static JsonArray ViewReels(int[][] board)
		{
			return new JsonArray(board.SelectMany(reel => reel.Skip(1).Take(Rows)).Select(v => (JsonNode)v).ToArray());
		}

		/// <summary>game_state of free spins {done, total} (a scatter state while some are left) and of a fever (is_fever, fever_id 3 and the fever_map of its board).</summary>
		JsonObject OldGameState(Player p, int[] fs)
		{
			JsonObject state = new JsonObject { ["is_fever"] = 0, ["is_bonus"] = 0, ["is_scatter"] = fs[0] < fs[1] ? 1 : 0, ["total_free_spins"] = fs[1], ["current_free_spin"] = fs[0] };
			if (m_oldFevers.TryGetValue(p, out OldFever f)) { state["is_fever"] = 1; state["fever_id"] = 3; state["fever_map"] = FeverMap(f); }
			return state;
		}

		int[] OldFreeSpins(Player p) { return m_oldFreeSpins.TryGetValue(p, out int[] fs) ? fs : new[] { 0, 0 }; }

		/// <summary>START_GAME's game block: a start board and the state of unfinished free spins (with their multiplier, 1) and fever.</summary>
		JsonObject OldGame(Player p, JsonObject game)
		{
			game["view_reels"] = ViewReels(Draw(Strips(p)));
			JsonObject state = OldGameState(p, OldFreeSpins(p));
			if ((int)state["is_scatter"] == 1) state["free_game_multipiler"] = 1;
			game["game_state"] = state;
			return game;
		}

		/// <summary>SPIN's game block: a drawn board, its line wins and the free spins or G53 fever it starts or plays.</summary>
		JsonObject OldSpin(Player p, int lineBet, double totalBet, out double win, out bool free)
		{
			int[][] board = Draw(Strips(p));
			Block(board, lineBet, out win);
			int[] fs = OldFreeSpins(p);
			free = fs[1] > 0;
			if (free && ++fs[0] >= fs[1]) m_oldFreeSpins.Remove(p);
			else if (!free && board.Sum(reel => reel.Skip(1).Take(Rows).Count(s => s == Scatter)) >= 3) m_oldFreeSpins[p] = fs = new[] { 0, FreeSpins };
			if (p.GameId.Replace("_high", string.Empty) == "dalverexHercules" && board[0].Skip(1).Take(Rows).Contains(Wild)) m_oldFevers[p] = new OldFever { LineBet = lineBet, TotalBet = totalBet };
			return new JsonObject { ["view_reels"] = ViewReels(board), ["win_amount"] = win, ["win_type"] = win <= 0 ? 0 : win >= totalBet * 10 ? 4 : 1, ["game_state"] = OldGameState(p, fs) };
		}

		/// <summary>
		/// G53's fever (dalverexHercules; a wild on reel 0 of a spin starts it): a board of 4 columns of 4
		/// cells (cell = column * 4 + row) respun FeverRespins times; each respin locks a symbol on each
		/// open cell with a chance of 1 in FeverLockOdds: FeverSymbol (Hercules, pays 1 x line bet) or, 1 in FeverWildOdds,
		/// the next (wild, pays 2); a full column pays twice. Lock: each cell's symbol or 0; New: locked by
		/// the last respin; Done: respins done (-1 before the first level).
		/// </summary>
		public const int FeverRespins = 3, FeverSymbol = 10;
		public int FeverLockOdds = 4, FeverWildOdds = 2;
		sealed class OldFever { public int[] Lock = new int[16]; public bool[] New = new bool[16]; public int Done = -1; public double LineBet, TotalBet, Won; }
		readonly Dictionary<Player, OldFever> m_oldFevers = new Dictionary<Player, OldFever>();

		/// <summary>ENTER_FEVER_GAME {game_id}: the fever a spin started -> game{game_state}, user_info.</summary>
		JsonObject EnterFever(Player p, JsonObject data)
		{
			if (!m_oldFevers.ContainsKey(p)) return new JsonObject { ["status_id"] = 2, ["error"] = "no fever" };
			return new JsonObject { ["game"] = new JsonObject { ["game_state"] = OldGameState(p, OldFreeSpins(p)) }, ["user_info"] = UserStatus(p) };
		}

		/// <summary>
		/// ENTER_FEVER_NEXT_LEVEL {game_id}: the first gives fever_id 5 (INIT_FEVER: the empty board),
		/// each next a respin: fever_id 2 (LEVEL), or 4 (RESULT) on the last respin or a full board, which
		/// pays the fever's win -> game{fever_id, fever_map}, user_info; the RESULT's big_win_info (BigWinInfo of the fever's win
		/// over the total bet of the spin that started it) for the share-win window after the round (MachineHost).
		/// </summary>
		JsonObject EnterFeverNextLevel(Player p, JsonObject data)
		{
			if (!m_oldFevers.TryGetValue(p, out OldFever f)) return new JsonObject { ["status_id"] = 2, ["error"] = "no fever" };
			int kind = 5;
			if (f.Done++ >= 0)
			{
				for (int i = 0; i < f.Lock.Length; i++) if (f.New[i] = f.Lock[i] == 0 && m_random.Next(FeverLockOdds) == 0) f.Lock[i] = m_random.Next(FeverWildOdds) == 0 ? FeverSymbol + 1 : FeverSymbol;
				f.Won = Enumerable.Range(0, 4).Sum(c => f.Lock.Skip(c * 4).Take(4).Sum(s => s > 0 ? s - 9 : 0) * (f.Lock.Skip(c * 4).Take(4).All(s => s > 0) ? 2 : 1)) * f.LineBet;
				kind = f.Done >= FeverRespins || f.Lock.All(s => s > 0) ? 4 : 2;
			}
			JsonObject game = new JsonObject { ["fever_id"] = kind, ["fever_map"] = FeverMap(f) };
			JsonObject reply = new JsonObject { ["game"] = game };
			if (kind == 4)
			{
				p.Coin += f.Won;
				if (f.Won > 0) SlotWon(p, f.Won);
				m_oldFevers.Remove(p);
				if (BigWinInfo(p, f.Won, f.TotalBet) is JsonObject big) reply["big_win_info"] = big;
			}
			reply["user_info"] = UserStatus(p);
			return reply;
		}

		/// <summary>
		/// The fever board as G53 reads it, [{key, value}]: 0 respins done, 1 their total, 2 win lines
		/// [{symbols: the cells of each locked symbol}], 3 each cell's [shown symbol, locked symbol or 0],
		/// 4 lock states (a row per reel, reel 0 none, each reel's cells between two 0s: 1 locked by the
		/// last respin, 2 before), 5 and 6 the fever's win, 10 full columns (per reel, 1 full), 11 no
		/// special move, 99 the cells' strips [{"cell": [symbols]}] (0-3, below the fever symbols).
		/// </summary>
		JsonArray FeverMap(OldFever f)
		{
			IEnumerable<int> Cells(Func<int, bool> pick) => Enumerable.Range(0, f.Lock.Length).Where(pick);
			JsonObject strips = new JsonObject();
			foreach (int i in Cells(_ => true)) strips[i.ToString()] = Ints(Enumerable.Range(0, 4).Select(k => (i + k) % 4));
			JsonNode[] values =
			{
				Math.Max(f.Done, 0), FeverRespins,
				new JsonArray(f.Lock.Where(s => s > 0).Distinct().Select(s => (JsonNode)new JsonObject { ["symbols"] = Ints(Cells(i => f.Lock[i] == s)) }).ToArray()),
				new JsonArray(Cells(_ => true).Select(i => (JsonNode)Ints(new[] { f.Lock[i] > 0 ? f.Lock[i] : m_random.Next(4), f.Lock[i] })).ToArray()),
				new JsonArray(Enumerable.Range(0, Reels).Select(r => (JsonNode)Ints(Enumerable.Range(-1, 6).Select(k => r == 0 || k < 0 || k > 3 || f.Lock[(r - 1) * 4 + k] == 0 ? 0 : f.New[(r - 1) * 4 + k] ? 1 : 2))).ToArray()),
				f.Won, f.Won, Ints(Enumerable.Range(0, Reels).Select(r => r > 0 && f.Lock.Skip((r - 1) * 4).Take(4).All(s => s > 0) ? 1 : 0)), 0, new JsonArray(strips),
			};
			int[] keys = { 0, 1, 2, 3, 4, 5, 6, 10, 11, 99 };
			return new JsonArray(keys.Select((k, i) => (JsonNode)new JsonObject { ["key"] = k, ["value"] = values[i] }).ToArray());
		}

		public const int M3Cols = 5, M3Rows = 5;

		/// <summary>Symbol kinds of the match-3 board (ids 1..M3Symbols); each pays its id per cell, times the total bet / 10.</summary>
		public int M3Symbols = 4;

		/// <summary>G94's scatter id (G94_Define.ScatterID); a main round whose last board holds M3SgScatters of it starts M3SgSpins special spins.</summary>
		public const int M3Scatter = 2, M3SgSpins = 3;
		public int M3SgScatters = 8;

		/// <summary>A player's match-3 round: columns (top to bottom), the symbols waiting above each column (nearest last), the cells to eliminate and the round's win; a special game's spins (Spin -1 before its start), their win and the falls of the spin.</summary>
		sealed class Match3Round { public List<int>[] Board, Above; public bool[][] Clear; public double Won, TotalBet, Acc; public int Spin, Spins, Combo; }
		readonly Dictionary<Player, Match3Round> m_match3 = new Dictionary<Player, Match3Round>(), m_match3Sg = new Dictionary<Player, Match3Round>();

		static bool HasRuns(Match3Round r) { return r?.Clear != null && r.Clear.Any(c => c.Any(x => x)); }

		/// <summary>
		/// M3G_MG_SPIN takes the bet and drops a new board; M3G_MG_FALL (while the last board had runs)
		/// removes the runs' cells, the rest falls and the symbols above fill each column from the top.
		/// Each reply: pre_fall_symbols (what waits above each column), result_symbols (the columns, top
		/// to bottom), fall_symbols (per column, M3Rows places above the waiting symbols: 0, then the new ones that
		/// enter them, top to bottom; FALL only), eliminate_list
		/// [{symbol_id, pos (per column, 1 for each cell of a run of 3 or more in a row or column),
		/// win}], this_win, total_win (the round's), win_type, feature_data{collect_level 1 (the first level: no collect symbols here), collect_count 0};
		/// the last board of a round with M3SgScatters scatters: special_game_symbols (1 at each); social_data{balance,
		/// single_win, big_win_info (BigWinInfo) of the round's win on its last board when no special game follows}; there the
		/// round's win counts as one slot win (SlotWon: the leaderboards, league and profile totals), as a spin's on the other machines.
		/// </summary>
		JsonObject Match3(Player p, string name, JsonObject data)
		{
			m_match3.TryGetValue(p, out Match3Round round);
			bool spin = name == "M3G_MG_SPIN";
			if (spin)
			{
				double totalBet = Num(data["total_bet"]);
				if (totalBet <= 0) return new JsonObject { ["status_id"] = 2, ["error"] = "bad bet" };
				if (HasRuns(round)) return new JsonObject { ["status_id"] = 2, ["error"] = "round running" };
				if (p.Coin < totalBet) return new JsonObject { ["status_id"] = 4, ["error"] = "coin not enough" };
				p.Coin -= totalBet;
				p.Spins++;
				m_match3Sg.Remove(p);
				round = m_match3[p] = new Match3Round { TotalBet = totalBet };
			}
			else if (!HasRuns(round)) return new JsonObject { ["status_id"] = 2, ["error"] = "nothing to fall" };
			JsonObject game = Match3Step(round, spin, out double win);
			p.Coin += win;
			int[][] scatters = Enumerable.Range(0, M3Cols).Select(c => round.Board[c].Select(v => v == M3Scatter ? 1 : 0).ToArray()).ToArray();
			if (!HasRuns(round) && scatters.Sum(c => c.Sum()) >= M3SgScatters)
			{
				game["special_game_symbols"] = new JsonArray(scatters.Select(c => (JsonNode)Ints(c)).ToArray());
				m_match3Sg[p] = new Match3Round { TotalBet = round.TotalBet, Won = round.Won, Spin = -1, Spins = M3SgSpins };
			}
			JsonObject social = new JsonObject { ["balance"] = p.Coin, ["single_win"] = win };
			bool end = !HasRuns(round) && !m_match3Sg.ContainsKey(p); // the round's end
			if (end && round.Won > 0) SlotWon(p, round.Won); // the leaderboards' slot wins: the round's
			if (end && BigWinInfo(p, round.Won, round.TotalBet) is JsonObject big) social["big_win_info"] = big; // MachineHostGeneric's share-win window
			return new JsonObject { ["command_name"] = name, ["game_data"] = game, ["social_data"] = social };
		}

		/// <summary>
		/// M3G_SG (G94's special game, free match-3 spins at the round's bet): first status 1 (Init:
		/// total_spin, total_win of the round so far); then, while the last board has runs, a fall
		/// (status 3, or 5 when it leaves no runs on the last spin), else the next spin (status 2, or 4
		/// when it is the last and has no runs). Boards as M3G_MG_*, and current_spin, total_spin,
		/// acc_win (the special game's), combo_count (falls of this spin), combo_bonus_rate 1; the last: social_data's
		/// big_win_info (BigWinInfo) of the whole round's win, which counts there as one slot win.
		/// </summary>
		JsonObject Match3Sg(Player p)
		{
			if (!m_match3Sg.TryGetValue(p, out Match3Round r)) return new JsonObject { ["status_id"] = 2, ["error"] = "no special game" };
			JsonObject game;
			if (r.Spin < 0)
			{
				r.Spin = 0;
				game = new JsonObject { ["status"] = 1, ["total_win"] = r.Won };
			}
			else
			{
				bool fall = HasRuns(r);
				if (fall) r.Combo++;
				else { r.Spin++; r.Combo = 0; }
				game = Match3Step(r, !fall, out double win);
				p.Coin += win;
				r.Acc += win;
				bool last = !HasRuns(r) && r.Spin >= r.Spins;
				if (last) m_match3Sg.Remove(p);
				if (last && r.Won > 0) SlotWon(p, r.Won); // the leaderboards' slot wins: the whole round's
				game["status"] = fall ? (last ? 5 : 3) : (last ? 4 : 2);
				game["acc_win"] = r.Acc;
				game["combo_count"] = r.Combo;
				game["combo_bonus_rate"] = 1;
			}
			game["current_spin"] = r.Spin;
			game["total_spin"] = r.Spins;
			JsonObject social = new JsonObject { ["balance"] = p.Coin, ["single_win"] = 0 };
			if (!m_match3Sg.ContainsKey(p) && BigWinInfo(p, r.Won, r.TotalBet) is JsonObject big) social["big_win_info"] = big; // the round's win, its special game's too
			return new JsonObject { ["command_name"] = "M3G_SG", ["game_data"] = game, ["social_data"] = social };
		}

		/// <summary>One board of a match-3 round (a new drop, or the fall of the last runs), its runs and their win (added to the round's).</summary>
		JsonObject Match3Step(Match3Round round, bool spin, out double win)
		{
			JsonArray fall = null;
			if (spin)
			{
				round.Board = new List<int>[M3Cols];
				round.Above = new List<int>[M3Cols];
				for (int c = 0; c < M3Cols; c++)
				{
					round.Board[c] = Enumerable.Range(0, M3Rows).Select(_ => m_random.Next(1, M3Symbols + 1)).ToList();
					round.Above[c] = Enumerable.Range(0, M3Rows).Select(_ => m_random.Next(1, M3Symbols + 1)).ToList();
				}
			}
			else
			{
				fall = new JsonArray();
				for (int c = 0; c < M3Cols; c++)
				{
					List<int> kept = round.Board[c].Where((s, r) => !round.Clear[c][r]).ToList();
					int n = M3Rows - kept.Count;
					List<int> drop = round.Above[c].Skip(round.Above[c].Count - n).ToList();
					round.Above[c].RemoveRange(round.Above[c].Count - n, n);
					List<int> added = Enumerable.Range(0, n).Select(_ => m_random.Next(1, M3Symbols + 1)).ToList();
					round.Above[c].InsertRange(0, added);
					round.Board[c] = drop.Concat(kept).ToList();
					fall.Add(new JsonArray(Enumerable.Range(0, M3Rows).Select(r => (JsonNode)(r < M3Rows - n ? 0 : added[r - (M3Rows - n)])).ToArray()));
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
			win = 0;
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
			JsonArray Columns(List<int>[] cols) => new JsonArray(cols.Select(col => (JsonNode)Ints(col)).ToArray());
			JsonObject game = new JsonObject
			{
				["pre_fall_symbols"] = Columns(round.Above), ["result_symbols"] = Columns(round.Board), ["eliminate_list"] = eliminate,
				["this_win"] = win, ["total_win"] = round.Won, ["win_type"] = round.Won <= 0 ? 0 : round.Won >= round.TotalBet * 10 ? 4 : 1,
				["feature_data"] = new JsonObject { ["collect_level"] = 1, ["collect_count"] = 0 },
			};
			if (fall != null) game["fall_symbols"] = fall;
			return game;
		}
	}
}
