// Stand-in for the game server (continued): the fish table's "player", "dailyrank" and "fish"
// socket commands, on the session's player (seat 0, alone at the table).
using System;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class StandInServer
	{
		/// <summary>The table's bets; update_bet's "bet_type" indexes it.</summary>
		public int[] FishBetList = { 100, 200, 500, 1000 };

		partial void AddFishHandlers()
		{
			SocketHandlers["player/init_player"] = (s, d) => new JsonObject { ["players"] = new JsonArray(FishPlayer(s.Player)) };
			SocketHandlers["player/update_bet"] = (s, d) =>
			{
				int type = Math.Max(0, Math.Min(FishBetList.Length - 1, (int?)d["bet_type"] ?? 0));
				return new JsonObject { ["seat"] = 0, ["bet"] = FishBetList[type] };
			};
			SocketHandlers["player/get_weapon_skins"] = (s, d) => new JsonObject { ["skins"] = new JsonObject { ["0"] = 1 } };
			SocketHandlers["player/change_weapon_skin"] = (s, d) => new JsonObject { ["status"] = 0, ["weapon"] = (int?)d["weapon"] ?? 0 };
			SocketHandlers["player/reflash_coin"] = (s, d) =>
			{
				lock (m_lock)
				{
					s.Player.Coin += (double?)d["coin"] ?? 0;
					s.Player.Gem += (double?)d["gem"] ?? 0;
					return new JsonObject { ["coin"] = s.Player.Coin, ["gem"] = s.Player.Gem, ["vip_lv"] = s.Player.VipLevel };
				}
			};
			SocketHandlers["dailyrank/info"] = (s, d) =>
			{
				long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), start = now - now % 86400;
				return new JsonObject { ["session_start_time"] = start, ["session_end_time"] = start + 86400, ["remaining_time"] = start + 86400 - now, ["rule_arg"] = 0 };
			};
			SocketHandlers["dailyrank/now"] = (s, d) => FishRanking(s.Player);
			SocketHandlers["dailyrank/last"] = (s, d) => FishRanking(s.Player);
			SocketHandlers["fish/fish_script"] = (s, d) => new JsonObject { ["current"] = 0, ["scene"] = 0, ["fish_group"] = new JsonArray() };
			SocketHandlers["fish/fish_script_time"] = (s, d) => new JsonObject { ["current"] = 0 };
		}

		static JsonObject FishPlayer(Player p)
		{
			return new JsonObject
			{
				["seat"] = 0, ["id"] = p.ArkId, ["name"] = p.Nickname, ["coin"] = p.Coin, ["gem"] = p.Gem,
				["vip_lv"] = p.VipLevel, ["level"] = p.Level, ["weapon"] = 0, ["country"] = "US", ["fb_id"] = string.Empty,
			};
		}

		/// <summary>A ranking with the player alone at first place, no score yet.</summary>
		static JsonObject FishRanking(Player p)
		{
			JsonObject row = new JsonObject
			{
				["user_id"] = p.ArkId, ["nickname"] = p.Nickname, ["country"] = "US", ["level"] = p.Level,
				["vip_level"] = p.VipLevel, ["score"] = 0, ["rank"] = 1, ["coin"] = p.Coin, ["gem"] = p.Gem,
				["reward"] = new JsonObject { ["coin"] = 0 },
			};
			return new JsonObject
			{
				["total"] = 1,
				["leader"] = new JsonArray(row),
				["my_rank"] = new JsonObject { ["score"] = 0, ["rank"] = 1, ["reward"] = new JsonObject { ["coin"] = 0 } },
			};
		}
	}
}
