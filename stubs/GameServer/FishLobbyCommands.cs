// Stand-in for the game server (continued): the fish lobby's commands (LoadingHost sends them on the way
// to the fish lobby scene).
// RESOLVE_TABLE_GAME settles the fish table into the lobby: the player's status and level (levels the
// exp reached), with the level and the highest fish bet (FishBetList) before and after, and the levels' reward
// ("level_reward" coin: FishLevelReward times each level reached), credited here. ENTER_FH_LOBBY: the player's status, the rooms and the fish tutorials. A player below
// FishRoomLvLimit gets the rookie room too (the others show their lock); each room lists the table's bets
// with their level and VIP needs, and asks to buy coins when the player can't pay its lowest bet; the PK
// duel's entrance tile comes as "pk_room" (FishPk.cs). A
// tutorial is finished when the request's "tutorial_id_list" names it. A room's players ("player_num", and
// GET_FH_PLAYER_COUNT's count per room name) are the players seated at a fish table of that room (FishRooms).
// CLICK_TABLE_GAME (the fish entrance) refuses with status 28 a player already seated at a fish or fish PK table;
// GET_FH_LOADING_PICTURE gives the fish loading scene's picture (a blank one under /pic/).
// GET_FH_RANK (the fish lobby's leaderboard): "range" 0, the day's round, ranks the players by the coins they won at
// the fish tables today (FishWins, as the table's daily ranking), each with the reward of its place (FishRankRewards),
// "me" the asker's row (rank 0 off the list), "joined" whether the asker is on it, the round's time left to midnight
// (UTC); range 1 ranks the round before (FishLastWins, FishTable.cs), whose rewards its end paid.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class StandInServer
	{
		/// <summary>The level from which the rookie room is left out.</summary>
		public int FishRoomLvLimit = 10;
		/// <summary>A level reached at the fish table pays this many coins times the level.</summary>
		public int FishLevelReward = 100;
		static readonly string[] s_fishTutorials = { "T000001", "T000002" };

		/// <summary>The room of the fish table each player took (table/any's "type"), and how many sit at a table of a room.</summary>
		public readonly Dictionary<Player, string> FishRooms = new Dictionary<Player, string>();

		int FishRoomPlayers(string room)
		{
			lock (m_lock) return FishRooms.Count(r => r.Value == room && r.Key.TableId == "T1");
		}

		partial void AddFishLobbyHandlers()
		{
			CmdHandlers["CLICK_TABLE_GAME"] = (p, d) =>
			{
				return p.TableId == "T1" || (p.TableId?.StartsWith("PK") ?? false) ? new JsonObject { ["status_id"] = 28, ["error"] = "already at a fish table" } : new JsonObject();
			};
			AddFishPurchaseHandlers(); // FishTable.cs: the shop's commit is in
			CmdHandlers["GET_FH_LOADING_PICTURE"] = (p, d) => new JsonObject { ["picture_url"] = HttpBaseUrl + "/pic/fh_loading.png" };
			CmdHandlers["GET_FH_PLAYER_COUNT"] = (p, d) =>
				new JsonObject(new[] { "rookie", "normal", "vip", "king_taco" }.Select(r => KeyValuePair.Create(r, (JsonNode)FishRoomPlayers(r))));
			CmdHandlers["GET_FH_RANK"] = (p, d) =>
			{
				lock (m_lock)
				{
					FishRankRoll();
					Dictionary<Player, double> wins = (int?)d["range"] == 1 ? FishLastWins : FishWins;
					List<Player> ranked = wins.Where(w => w.Value > 0).OrderByDescending(w => w.Value).Select(w => w.Key).ToList();
					JsonObject Row(Player q, int rank) => new JsonObject
					{
						["user_id"] = q.ArkId, ["nickname"] = q.Nickname, ["third_party_info"] = ThirdParty(q), ["level"] = q.Level, ["vip_level"] = q.VipLevel,
						["country"] = q.Country, ["score"] = rank > 0 ? wins[q] : 0, ["rank"] = rank,
						["reward"] = new JsonObject { ["coin"] = rank >= 1 && rank <= FishRankRewards.Length ? FishRankRewards[rank - 1] : 0 },
					};
					System.DateTime now = System.DateTime.UtcNow;
					return new JsonObject
					{
						["rank_list"] = new JsonArray(ranked.Select((q, i) => (JsonNode)Row(q, i + 1)).ToArray()), ["me"] = Row(p, ranked.IndexOf(p) + 1),
						["joined"] = ranked.Contains(p) ? 1 : 0, ["time_left"] = (int)(now.Date.AddDays(1) - now).TotalSeconds, ["total_time"] = 86400,
						["vip_limit"] = 0, ["title"] = "Daily Ocean Rank",
					};
				}
			};
			CmdHandlers["RESOLVE_TABLE_GAME"] = (p, d) =>
			{
				bool levelUp = false;
				int before = p.Level, betBefore = FishBetList[Math.Max(0, FishBetsReached(p) - 1)];
				double reward = 0;
				while (p.Exp >= NeedExp(p.Level + 1)) { p.Level++; levelUp = true; reward += FishLevelReward * p.Level; }
				p.Coin += reward;
				JsonObject info = LevelInfo(p);
				info["level_reward"] = new JsonObject { ["coin"] = reward };
				info["before_game_level"] = before;
				info["before_max_bet_value"] = betBefore;
				info["max_bet_value"] = FishBetList[Math.Max(0, FishBetsReached(p) - 1)];
				return new JsonObject { ["user_status"] = UserStatus(p), ["game_level_up"] = levelUp, ["game_level_info"] = info };
			};
			CmdHandlers["ENTER_FH_LOBBY"] = (p, d) =>
			{
				string[] done = (d["tutorial_id_list"] as JsonArray ?? new JsonArray()).Select(t => (string)t).ToArray();
				JsonArray rooms = new JsonArray();
				foreach (string room in new[] { "rookie", "normal", "vip" }.Skip(p.Level < FishRoomLvLimit ? 0 : 1))
				{
					JsonArray bets = new JsonArray();
					for (int i = 0; i < FishBetList.Length; i++)
						bets.Add(new JsonObject { ["bet_value"] = FishBetList[i], ["limit_lv"] = FishBetLevel[i], ["limit_vip_lv"] = FishBetVip[i] });
					rooms.Add(new JsonObject
					{
						["room_name"] = room, ["enable"] = true, ["player_num"] = FishRoomPlayers(room), ["is_show_buy_coin"] = p.Coin < FishBetList[0], ["bet_list"] = bets,
					});
				}
				return new JsonObject
				{
					["user_info"] = UserStatus(p), ["room_list"] = rooms, ["vip_open_all"] = 0, ["fh_room_lv_limit"] = FishRoomLvLimit,
					["enable_exchange_center"] = false, ["pk_room"] = FishPkRoom(p),
					["tutorial_list"] = new JsonArray(s_fishTutorials.Select(t => (JsonNode)new JsonObject { ["tutorial_id"] = t, ["finish"] = done.Contains(t) }).ToArray()),
				};
			};
		}
	}
}
