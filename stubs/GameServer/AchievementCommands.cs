// The slot achievements of the game-server stand-in: each player's goals, a chain of levels per goal kind.
//   START_GAME_EX (SlotCommands') also carries social_data{achievement_info: the player's goal of each chain
//        {sub_achievement_id, rule (SPIN, WIN, BET, BIG_WIN: a SlotAchievementRule), remainder}}; a finished chain sends none.
//   UPDATE_ACHIEVEMENT_SCORE {achi_data_pack: [{achi_data{all_achievement_data: [{sub_achievement_id, remainder,
//        is_max_level, delta_score}], user_id, ts}, signature}]} -> each current goal's delta_score is taken off its
//        remainder: {all_achievement_data: per goal {sub_achievement_id, remainder, is_max_level}, or once it is reached
//        {sub_achievement_id "", complete_sub_achievement_id [it], after_sub_achievement_id (the next level, "" after
//        the last), remainder (the next level's), is_max_level (the last was reached)}}; ids not the player's current
//        goals are left out.
// An id is the goal kind's four digits and the level's two. The BET chain's "000506" is one this client bans
// (AchievementDataCenter): it never reports it. The settings (Config) carry the client's sync and save rates.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class StandInServer
	{
		static readonly (string rule, (string id, double target)[] levels)[] s_achievementChains =
		{
			("SPIN", new[] { ("000101", 1.0), ("000102", 10.0), ("000103", 50.0) }),
			("WIN", new[] { ("000201", 5000.0), ("000202", 50000.0) }),
			("BIG_WIN", new[] { ("000301", 3.0), ("000302", 10.0) }),
			("BET", new[] { ("000506", 10000.0) }),
		};
		/// <summary>The settings' achievement_update_rate and achievement_save_rate: the seconds between the client's syncs
		/// (UPDATE_ACHIEVEMENT_SCORE) and between its saves of the goals' progress (its timers count once a second).</summary>
		public int AchievementUpdateRate = 120, AchievementSaveRate = 5;
		readonly Dictionary<Player, (int level, double left)[]> m_achievements = new Dictionary<Player, (int, double)[]>();

		/// <summary>The player's current goals: id -> what is left to reach it (a finished chain has none).</summary>
		public Dictionary<string, double> Achievements(Player p)
		{
			lock (m_achievements)
				return AchievementState(p).Select((s, c) => (s, c)).Where(x => x.s.level < s_achievementChains[x.c].levels.Length)
					.ToDictionary(x => s_achievementChains[x.c].levels[x.s.level].id, x => x.s.left);
		}

		(int level, double left)[] AchievementState(Player p)
		{
			if (!m_achievements.TryGetValue(p, out var state))
				m_achievements[p] = state = s_achievementChains.Select(c => (0, c.levels[0].target)).ToArray();
			return state;
		}

		void AddAchievementHandlers()
		{
			var startGame = CmdHandlers["START_GAME_EX"];
			CmdHandlers["START_GAME_EX"] = (p, d) =>
			{
				JsonObject reply = startGame(p, d);
				JsonArray goals = new JsonArray();
				foreach (var goal in Achievements(p))
					goals.Add(new JsonObject { ["sub_achievement_id"] = goal.Key, ["rule"] = s_achievementChains.First(c => c.levels.Any(l => l.id == goal.Key)).rule, ["remainder"] = goal.Value });
				if (reply["social_data"] == null) reply["social_data"] = new JsonObject();
				reply["social_data"]["achievement_info"] = goals;
				return reply;
			};
			CmdHandlers["UPDATE_ACHIEVEMENT_SCORE"] = UpdateAchievements;
		}

		JsonObject UpdateAchievements(Player p, JsonObject data)
		{
			JsonArray result = new JsonArray();
			lock (m_achievements)
			{
				var state = AchievementState(p);
				foreach (JsonNode pack in data["achi_data_pack"] as JsonArray ?? new JsonArray())
					foreach (JsonNode entry in pack?["achi_data"]?["all_achievement_data"] as JsonArray ?? new JsonArray())
					{
						string id = (string)entry["sub_achievement_id"];
						int c = Enumerable.Range(0, state.Length).FirstOrDefault(i => state[i].level < s_achievementChains[i].levels.Length && s_achievementChains[i].levels[state[i].level].id == id, -1);
						if (c < 0) continue;
						var levels = s_achievementChains[c].levels;
						double left = state[c].left - (double)entry["delta_score"];
						if (left > 0)
						{
							state[c] = (state[c].level, left);
							result.Add(new JsonObject { ["sub_achievement_id"] = id, ["remainder"] = left, ["is_max_level"] = false });
							continue;
						}
						int next = state[c].level + 1;
						bool last = next >= levels.Length;
						state[c] = (next, last ? 0 : levels[next].target);
						result.Add(new JsonObject
						{
							["sub_achievement_id"] = string.Empty, ["complete_sub_achievement_id"] = new JsonArray(id),
							["after_sub_achievement_id"] = last ? string.Empty : levels[next].id, ["remainder"] = state[c].left, ["is_max_level"] = last,
						});
					}
			}
			return new JsonObject { ["all_achievement_data"] = result };
		}
	}
}
