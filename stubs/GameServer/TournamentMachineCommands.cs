// Stand-in for the game server's PK and arena commands on the new slot machines (MachineHostEx): the start and the
// spins of SlotCommands.cs, played for the PK battle or the arena seat instead of the player's coins.
//   PK_START_GAME_EX {game_id, pk_battle_id} -> START_GAME_EX's reply with pk_data {pk_battle_begin_left_time 0,
//        pk_battle_line_bet_value (the room's), pk_player_left_spin, pk_player_left_time}; another battle: 802.
//   PK_SPIN_EX {pk_battle_id} -> a board at the battle's line bet (no coins taken): its win is the player's score; the
//        opponent plays a board of its own (its win times PkRivalRate). pk_data {pk_player_score, pk_player_left_spin,
//        pk_player_left_time}; social_data.big_win_info (SlotCommands' BigWinInfo) for a win from 10 times the total bet. No spin or time left: 805 (the round has ended). The opponent's last board is its win status in
//        PK_GET_BATTLE_STATUS (opponent_win_status 1 big, 2 mega, 3 super: 10, 25, 50 times the total bet; the
//        opponent plays no free games: opponent_game_status 0).
//   ARENA_START_GAME_EX {room_id, seat_sn, game_id} -> START_GAME_EX's reply with arena_info {balance, score, is_finished};
//        another seat: 717.
//   ARENA_SPIN_EX {room_id, seat_sn, bet_id} -> a board at the bet's line bet, paid from the seat's balance (not the
//        player's coins); its win adds to the seat's score; big_win_info as PK_SPIN_EX's. The run finishes when the balance can't pay the smallest
//        bet. A finished seat, or a bet above the balance: 717.
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class StandInServer
	{
		/// <summary>The first client version the PK lobby lets play (the server's setting).</summary>
		public string PkVersion = "1.0.0";
		/// <summary>What the opponent's boards' wins count, times (0: it never scores).</summary>
		public double PkRivalRate = 1;

		readonly System.Collections.Generic.Dictionary<PkBattle, int> m_pkOppWinStatus = new System.Collections.Generic.Dictionary<PkBattle, int>();

		void AddTournamentMachineHandlers()
		{
			AddArenaMachineHandlers();
			CmdHandlers["PK_START_GAME_EX"] = (p, d) =>
			{
				PkBattle b = PkFind(p, FeatStr(d, "pk_battle_id"));
				if (b == null) return new JsonObject { ["status_id"] = 802 };
				JsonObject reply = StartGameEx(p, d);
				reply["pk_data"] = new JsonObject { ["pk_battle_begin_left_time"] = 0, ["pk_battle_line_bet_value"] = b.LineBet, ["pk_player_left_spin"] = b.LeftSpin, ["pk_player_left_time"] = PkLeftTime(b) };
				return reply;
			};
			CmdHandlers["PK_SPIN_EX"] = (p, d) =>
			{
				PkBattle b = PkFind(p, FeatStr(d, "pk_battle_id"));
				if (b == null) return new JsonObject { ["status_id"] = 802 };
				if (b.LeftSpin <= 0 || PkLeftTime(b) <= 0) return new JsonObject { ["status_id"] = 805 };
				JsonObject reply = BoardSpin(p, b.LineBet, out double win);
				if (BigWinInfo(p, win, b.LineBet * Paylines.Length) is JsonObject big) reply["social_data"]["big_win_info"] = big;
				b.Score += win;
				b.LeftSpin--;
				BoardSpin(p, b.LineBet, out double theirs);
				theirs *= PkRivalRate;
				b.OppScore += theirs;
				double times = theirs / (b.LineBet * Paylines.Length);
				m_pkOppWinStatus[b] = times >= 50 ? 3 : times >= 25 ? 2 : times >= 10 ? 1 : 0;
				b.OppLeftSpin--;
				reply["pk_data"] = new JsonObject { ["pk_player_score"] = b.Score, ["pk_player_left_spin"] = b.LeftSpin, ["pk_player_left_time"] = PkLeftTime(b) };
				return reply;
			};
		}

		void AddArenaMachineHandlers()
		{
			CmdHandlers["ARENA_START_GAME_EX"] = (p, d) =>
			{
				ArenaSeat s = Seat(p, d);
				if (s == null) return new JsonObject { ["status_id"] = 717 };
				JsonObject reply = StartGameEx(p, d);
				reply["arena_info"] = ArenaInfo(s, true);
				return reply;
			};
			CmdHandlers["ARENA_SPIN_EX"] = (p, d) =>
			{
				ArenaSeat s = Seat(p, d);
				int[] tier = s_bets.FirstOrDefault(b => b[0] == FeatInt(d, "bet_id")) ?? s_bets[0];
				if (s == null || s.Finished || s.Balance < tier[1] * Paylines.Length) return new JsonObject { ["status_id"] = 717 };
				s.Balance -= tier[1] * Paylines.Length;
				JsonObject reply = BoardSpin(p, tier[1], out double win);
				if (BigWinInfo(p, win, tier[1] * Paylines.Length) is JsonObject big) reply["social_data"]["big_win_info"] = big;
				s.Score += win;
				s.Finished = s.Balance < s_bets[0][1] * Paylines.Length;
				reply["arena_info"] = ArenaInfo(s);
				return reply;
			};
		}

		/// <summary>The player's PK battle: its scores and the player's spins left (null when none).</summary>
		public (double Score, double Opponent, int LeftSpins)? PkBattleOf(Player p)
		{
			lock (m_lock) { PkBattle b = Feature(p).Battle; return b == null ? null : (b.Score, b.OppScore, b.LeftSpin); }
		}

		/// <summary>A spin of the player's machine at a line bet, paid by the tournament (the player's coins stay).</summary>
		JsonObject BoardSpin(Player p, int lineBet, out double win)
		{
			JsonObject block = Block(Draw(Strips(p)), lineBet, out win);
			return new JsonObject
			{
				["wheel_blocks"] = new JsonArray(block), ["this_win_amount"] = win, ["total_win_amount"] = win, ["win_type"] = WinTypeOf(win, lineBet * Paylines.Length),
				["social_data"] = new JsonObject { ["balance"] = p.Coin, ["single_win"] = win, ["user_status"] = UserStatus(p) },
			};
		}
	}
}
