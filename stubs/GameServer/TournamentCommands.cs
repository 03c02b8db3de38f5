// Stand-in for the game server's arena commands: a room charges its ticket fee for a seat, which holds
// an arena balance played on the room's machine (spins as SPIN, paid from the seat's balance; wins are
// the seat's score). The run ends when the balance can't pay a bet or the player gives up; the prize
// is paid once, by the score's rank against the room's other seats.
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
		static readonly object[][] s_arenaRooms = { new object[] { "arena_1", 2, 5000, "dalverexHercules", new[] { 50000, 20000, 10000 } } };
		// Scores of the room's other seats, which a run's score is ranked against.
		static readonly double[] s_arenaRivals = { 6000, 3000 };

		readonly Dictionary<Player, ArenaSeat> m_arenaSeats = new Dictionary<Player, ArenaSeat>();
		int m_nextSeat = 1;

		JsonObject ArenaInfo(ArenaSeat s)
		{
			return new JsonObject { ["balance"] = s.Balance, ["score"] = s.Score, ["is_finished"] = s.Finished, ["loading_tips"] = new JsonArray() };
		}

		ArenaSeat Seat(Player p, JsonObject d)
		{
			return m_arenaSeats.TryGetValue(p, out ArenaSeat s) && s.Sn == FeatStr(d, "seat_sn") && s.Room == FeatStr(d, "room_id") ? s : null;
		}

		partial void AddTournamentHandlers()
		{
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
				}
				JsonObject info = ArenaInfo(s);
				info["game_id"] = (string)room[3];
				info["game_name"] = ((string)room[3]).Replace("dalverex", string.Empty);
				info["seat_sn"] = s.Sn;
				info["room_id"] = s.Room;
				return new JsonObject { ["user_status"] = new JsonObject { ["ticket"] = f.Ticket, ["coin"] = p.Coin }, ["arena_info"] = info, ["recovery_flag"] = recovery };
			};
			CmdHandlers["ARENA_START_GAME"] = (p, d) =>
			{
				ArenaSeat s = Seat(p, d);
				if (s == null) return new JsonObject { ["status_id"] = 717 };
				JsonObject reply = StartGame(p, d);
				reply["arena_info"] = ArenaInfo(s);
				return reply;
			};
			CmdHandlers["ARENA_SPIN"] = (p, d) =>
			{
				ArenaSeat s = Seat(p, d);
				if (s == null || s.Finished) return new JsonObject { ["status_id"] = 717 };
				// The machine's spin, paid from and into the seat's balance instead of the player's coins.
				double coin = p.Coin;
				p.Coin = s.Balance;
				JsonObject reply = Spin(p, d);
				s.Balance = p.Coin;
				p.Coin = coin;
				reply.Remove("user_info");
				reply["coin"] = s.Balance;
				if (reply["status_id"] != null) return reply;
				s.Score += (double)reply["win"];
				s.Finished = s.Balance < (double)reply["total_bet"];
				reply["arena_info"] = ArenaInfo(s);
				return reply;
			};
			CmdHandlers["ARENA_GIVE_UP"] = (p, d) =>
			{
				ArenaSeat s = Seat(p, d);
				if (s == null) return new JsonObject { ["status_id"] = 717 };
				s.Finished = true;
				return new JsonObject { ["arena_info"] = ArenaInfo(s) };
			};
			CmdHandlers["COLLECT_ARENA_PRIZE"] = (p, d) =>
			{
				ArenaSeat s = Seat(p, d);
				if (s == null || !s.Finished || s.Collected) return new JsonObject { ["status_id"] = 718 };
				s.Collected = true;
				int rank = 1 + s_arenaRivals.Count(x => x > s.Score);
				int[] prizes = (int[])s_arenaRooms.First(r => (string)r[0] == s.Room)[4];
				double prize = rank <= prizes.Length ? prizes[rank - 1] : 0;
				p.Coin += prize;
				return new JsonObject { ["rank"] = rank, ["score"] = s.Score, ["prize"] = new JsonObject { ["coin"] = prize }, ["user_status"] = UserStatus(p) };
			};
		}
	}
}
