// Stand-in for the game server's mahjong jackpot (MiniJPGame.MiniJPGameController, opened by MachineHostEx.JackpotShow when
// a spin's jackpot_win carries Mahjong_mini_game). A paid SPIN_EX (not one starting a free game) on a machine with a linked
// pool (GET_JP_INFO's jp_info), by a player whose VIP level reaches the pool's vip_limit, hits the jackpot with
// MahjongJackpotChance: the server draws the prize and the tiles the player will pick, credits the prize at once and records
// the win (JackpotWon); the picks only show it.
//   SPIN_EX -> also social_data{jackpot_win{jp_type, jp_coin, Mahjong_mini_game{grand, major, minor (the pool's counters as the machine shows
//        them, JackpotCounters; "progressive"), mini, bonus (MiniJackpotBets and BonusJackpotBets times the total bet; "fixed"):
//        {coin, type}, player_hands: one suit letter per pick (G green, R red, W white, I ingot, F fu; no more of a suit than
//        the board's 18 tiles hold, 3 3 3 4 5), ending on the third tile of the won suit (green grand, red major, white
//        minor, ingot mini; fu only fills hands, as the client's JackpotType names no bonus; no other suit gets three), and
//        on half the hands change_index (the last pick) with change_tile (another suit's letter: the tile first shows it,
//        then turns into the won one)}}, user_status with the prize (balance is the spin's: the client adds the prize when
//        its win message is collected)}
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class StandInServer
	{
		/// <summary>The chance that a paid spin on a linked machine hits the mahjong jackpot.</summary>
		public double MahjongJackpotChance = 0.002;
		public int MiniJackpotBets = 50, BonusJackpotBets = 20;

		const string Suits = "GRWIF";
		static readonly int[] s_suitTiles = { 3, 3, 3, 4, 5 };
		// The suits a hand can be won with, their prize and weight (of 100).
		static readonly (char suit, string prize, int weight)[] s_jackpotSuits = { ('G', "grand", 3), ('R', "major", 12), ('W', "minor", 25), ('I', "mini", 60) };

		partial void AddMiniJackpotHandlers()
		{
			var spin = CmdHandlers["SPIN_EX"];
			CmdHandlers["SPIN_EX"] = (p, d) =>
			{
				JsonObject reply = spin(p, d);
				if (reply["error"] == null && reply["game_state"] == null) MahjongJackpot(p, d, reply);
				return reply;
			};
		}

		void MahjongJackpot(Player p, JsonObject data, JsonObject reply)
		{
			JsonObject info = JackpotInfo(p, data);
			JsonNode pool = info["jp_info"].AsArray().FirstOrDefault(j => (string)j["game_id"] == p.GameId);
			if (pool == null || p.VipLevel < (int)info["vip_limit"] || m_random.NextDouble() >= MahjongJackpotChance) return;
			int betId = (int)data["bet_id"];
			double totalBet = s_bets.First(b => b[0] == betId)[1] * Paylines.Length;
			var prizes = JackpotCounters(pool).ToDictionary(c => c.type, c => (coin: (double)c.coin, type: "progressive"));
			prizes["mini"] = (MiniJackpotBets * totalBet, "fixed");
			prizes["bonus"] = (BonusJackpotBets * totalBet, "fixed");
			int roll = m_random.Next(100);
			var won = s_jackpotSuits.First(s => (roll -= s.weight) < 0);
			// The other suits' tiles (two at most each), shuffled with two of the won suit; its third comes last.
			var hand = new List<char> { won.suit, won.suit };
			foreach (char s in Suits.Where(s => s != won.suit)) hand.AddRange(Enumerable.Repeat(s, m_random.Next(3)));
			hand = hand.OrderBy(_ => m_random.Next()).ToList();
			hand.Add(won.suit);
			var game = new JsonObject { ["player_hands"] = new JsonArray(hand.Select(c => (JsonNode)c.ToString()).ToArray()) };
			foreach (var prize in prizes) game[prize.Key] = new JsonObject { ["coin"] = prize.Value.coin, ["type"] = prize.Value.type };
			if (m_random.Next(2) == 0)
			{
				game["change_index"] = hand.Count - 1;
				game["change_tile"] = Suits.Where(s => s != won.suit).ElementAt(m_random.Next(Suits.Length - 1)).ToString();
			}
			double coin = prizes[won.prize].coin;
			p.Coin += coin;
			JackpotWon(p, p.GameId, coin, won.prize);
			JsonObject social = reply["social_data"].AsObject();
			social["jackpot_win"] = new JsonObject { ["jp_type"] = won.prize, ["jp_coin"] = coin, ["Mahjong_mini_game"] = game };
			social["user_status"] = UserStatus(p); // the balance stays the spin's: the win message adds the prize to it
		}
	}
}
