// Stand-in for the game server's special bonus board (LittleMarioGameCtrlV2): ENTER_MARIO_GAME_V2 lays
// out the board's prizes from the player's level, START_MARIO_GAME_V2 draws one cell once the player's
// cooldown has run out, credits its value and starts the next cooldown (shorter with a higher VIP level).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class StandInServer
	{
		// Board cells: type and base value (times the player's level).
		static readonly object[][] s_marioCells =
		{
			new object[] { "coin", 1000 }, new object[] { "coin", 2000 }, new object[] { "coin", 5000 }, new object[] { "coin", 10000 },
			new object[] { "coin", 1000 }, new object[] { "coin", 3000 }, new object[] { "coin", 20000 }, new object[] { "jackpot", 100000 },
		};
		const int MarioCooldown = 3600;

		// When each player's next draw is allowed (Unix seconds).
		readonly Dictionary<Player, long> m_marioReady = new Dictionary<Player, long>();

		static double MarioValue(Player p, int cell) { return (int)s_marioCells[cell][1] * Math.Max(1, p.Level); }

		static long MarioNow() { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }

		partial void AddMiniGameHandlers()
		{
			CmdHandlers["ENTER_MARIO_GAME_V2"] = (p, d) => new JsonObject
			{
				["guess_game"] = false,
				["prize_list"] = new JsonArray(s_marioCells.Select((c, i) => (JsonNode)new JsonObject { ["type"] = (string)c[0], ["value"] = MarioValue(p, i), ["color"] = 0 }).ToArray()),
			};
			CmdHandlers["START_MARIO_GAME_V2"] = (p, d) =>
			{
				long now = MarioNow();
				// A refusal carries no data: the game takes an empty reply as a failed draw.
				if (m_marioReady.TryGetValue(p, out long ready) && ready > now) return new JsonObject { ["status_id"] = 1 };
				int cell = m_random.Next(s_marioCells.Length);
				double win = MarioValue(p, cell);
				p.Coin += win;
				int cooldown = MarioCooldown / Math.Max(1, p.VipLevel);
				m_marioReady[p] = now + cooldown;
				return new JsonObject
				{
					["win_symbol_idx"] = new JsonArray(cell), ["win_coin"] = win, ["win_gem"] = 0, ["win_ticket"] = 0,
					["jackpot_win"] = (string)s_marioCells[cell][0] == "jackpot" ? win : 0, ["extra_coin_by_friends"] = 0, ["friend_count"] = 0,
					["guess_game"] = false, ["sp_get_countdown"] = cooldown, ["balance"] = p.Coin,
				};
			};
		}
	}
}
