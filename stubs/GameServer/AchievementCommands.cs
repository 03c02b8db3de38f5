// The achievements of the game-server stand-in: each player's goals, a chain of levels per goal kind, and the profile's
// achievements tab (the levels reached, their points and coin rewards).
//   START_GAME_EX (SlotCommands') also carries social_data{achievement_info: the player's slot goal of each chain
//        {sub_achievement_id, rule (SPIN, WIN, BIG_WIN, BET: a SlotAchievementRule), remainder}}; a finished chain sends none.
//   UPDATE_ACHIEVEMENT_SCORE {achi_data_pack: [{achi_data{all_achievement_data: [{sub_achievement_id, remainder,
//        is_max_level, delta_score}], user_id, ts}, signature}]} -> each current slot goal's delta_score is taken off its
//        remainder: {all_achievement_data: per goal {sub_achievement_id, remainder, is_max_level}, or once it is reached
//        {sub_achievement_id "", complete_sub_achievement_id [it], after_sub_achievement_id (the next level, "" after
//        the last), remainder (the next level's), is_max_level (the last was reached)}}; ids not the player's current
//        goals are left out.
//   UPDATE_ACHIEVEMENT_SCORE_ON_GENERAL {all_achievement_data: [the same entries]} -> the same, for the general goals
//        (the settings' rate-our-app, "000701").
//   GET_USER_DISPLAY_INFO (SocialCommands') also carries achievement_info{achievement_total_point (the points of the
//        levels reached), latest_achievement (the last six reached, oldest first)}.
//   GET_ACHIEVEMENT_SUMMARY {user_id} -> that player's {bar_info: [{title (Summary, then each bar: General, Game),
//        bar_max_value, bar_current_value: the points of all its levels and of those reached}], new_achievement_notice:
//        the menu commands (a chain's rule, a general one's bar) with a level reached and not collected}
//   GET_ACHIEVEMENT_DATA {page, user_id} -> that player's levels on the page (Summary: all; a bar; a chain's rule), a
//        list: [{sub_achievement_id, bar_max_value (the level's target), bar_current_value, achievement_point,
//        reach_datetime (0 while not reached), reward_coin, is_collect (its reward collected)}]
//   GET_ACHIEVEMENT_REWARD {sub_achievement_id} -> credits a reached level's reward_coin to the asker once:
//        {sub_achievement_id, reward_coin, user_info}; status 1 for a level not reached or collected before.
// An id is the goal kind's four digits and the level's two. The BET chain's "000506" is one this client bans
// (AchievementDataCenter): it never reports or shows it. The settings (Config) carry the client's sync and save rates.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class StandInServer
	{
		/// <summary>The chains: their summary bar (General, Game), their rule ("" for a general goal, no slot goal), their levels
		/// (id, target, points, reward coins).</summary>
		static readonly (string bar, string rule, (string id, double target, int points, double reward)[] levels)[] s_achievementChains =
		{
			("Game", "SPIN", new[] { ("000101", 1.0, 10, 1000.0), ("000102", 10.0, 20, 5000.0), ("000103", 50.0, 50, 20000.0) }),
			("Game", "WIN", new[] { ("000201", 5000.0, 10, 1000.0), ("000202", 50000.0, 50, 20000.0) }),
			("Game", "BIG_WIN", new[] { ("000301", 3.0, 10, 2000.0), ("000302", 10.0, 20, 10000.0) }),
			("Game", "BET", new[] { ("000506", 10000.0, 10, 1000.0) }),
			("General", "", new[] { ("000701", 1.0, 10, 2000.0) }),
		};
		/// <summary>The settings' achievement_update_rate and achievement_save_rate: the seconds between the client's syncs
		/// (UPDATE_ACHIEVEMENT_SCORE) and between its saves of the goals' progress (its timers count once a second).</summary>
		public int AchievementUpdateRate = 120, AchievementSaveRate = 5;
		readonly Dictionary<Player, (int level, double left)[]> m_achievements = new Dictionary<Player, (int, double)[]>();
		/// <summary>Each player's levels reached: id -> when (unix seconds), its reward collected; in the order reached.</summary>
		readonly Dictionary<Player, List<(string id, long time, bool collected)>> m_achievementsReached = new Dictionary<Player, List<(string, long, bool)>>();

		/// <summary>The player's current slot goals: id -> what is left to reach it (a finished chain has none).</summary>
		public Dictionary<string, double> Achievements(Player p)
		{
			lock (m_achievements)
				return AchievementState(p).Select((s, c) => (s, c)).Where(x => x.s.level < s_achievementChains[x.c].levels.Length && s_achievementChains[x.c].rule.Length > 0)
					.ToDictionary(x => s_achievementChains[x.c].levels[x.s.level].id, x => x.s.left);
		}

		(int level, double left)[] AchievementState(Player p)
		{
			if (!m_achievements.TryGetValue(p, out var state))
				m_achievements[p] = state = s_achievementChains.Select(c => (0, c.levels[0].target)).ToArray();
			return state;
		}

		List<(string id, long time, bool collected)> AchievementsReached(Player p)
		{
			if (!m_achievementsReached.TryGetValue(p, out var reached)) m_achievementsReached[p] = reached = new List<(string, long, bool)>();
			return reached;
		}

		void AddAchievementHandlers()
		{
			var startGame = CmdHandlers["START_GAME_EX"];
			CmdHandlers["START_GAME_EX"] = (p, d) =>
			{
				JsonObject reply = startGame(p, d);
				JsonArray goals = new JsonArray();
				foreach (var goal in Achievements(p))
					goals.Add(new JsonObject { ["sub_achievement_id"] = goal.Key, ["rule"] = AchievementLevel(goal.Key).rule, ["remainder"] = goal.Value });
				if (reply["social_data"] == null) reply["social_data"] = new JsonObject();
				reply["social_data"]["achievement_info"] = goals;
				return reply;
			};
			CmdHandlers["UPDATE_ACHIEVEMENT_SCORE"] = (p, d) => UpdateAchievements(p,
				(d["achi_data_pack"] as JsonArray ?? new JsonArray()).SelectMany(pack => pack?["achi_data"]?["all_achievement_data"] as JsonArray ?? new JsonArray()), true);
			CmdHandlers["UPDATE_ACHIEVEMENT_SCORE_ON_GENERAL"] = (p, d) => UpdateAchievements(p, d["all_achievement_data"] as JsonArray ?? new JsonArray(), false);
			var display = CmdHandlers["GET_USER_DISPLAY_INFO"];
			CmdHandlers["GET_USER_DISPLAY_INFO"] = (p, d) =>
			{
				JsonObject reply = display(p, d);
				Player u;
				if (!m_byArkId.TryGetValue((string)d["user_id"] ?? string.Empty, out u)) return reply;
				lock (m_achievements)
				{
					var reached = AchievementsReached(u);
					reply["achievement_info"] = new JsonObject
					{
						["achievement_total_point"] = reached.Sum(r => AchievementLevel(r.id).level.points),
						["latest_achievement"] = new JsonArray(reached.Skip(System.Math.Max(0, reached.Count - 6)).Select(r => (JsonNode)r.id).ToArray()),
					};
				}
				return reply;
			};
			CmdHandlers["GET_ACHIEVEMENT_SUMMARY"] = AchievementSummary;
			CmdHandlers["GET_ACHIEVEMENT_DATA"] = AchievementData;
			CmdHandlers["GET_ACHIEVEMENT_REWARD"] = AchievementReward;
		}

		static (string bar, string rule, (string id, double target, int points, double reward) level) AchievementLevel(string id)
		{
			var chain = s_achievementChains.First(c => c.levels.Any(l => l.id == id));
			return (chain.bar, chain.rule, chain.levels.First(l => l.id == id));
		}

		/// <summary>Takes each entry's delta_score off its current goal (slot goals, or general ones).</summary>
		JsonObject UpdateAchievements(Player p, IEnumerable<JsonNode> entries, bool slot)
		{
			JsonArray result = new JsonArray();
			lock (m_achievements)
			{
				var state = AchievementState(p);
				foreach (JsonNode entry in entries)
				{
					string id = (string)entry["sub_achievement_id"];
					int c = Enumerable.Range(0, state.Length).FirstOrDefault(i => state[i].level < s_achievementChains[i].levels.Length && s_achievementChains[i].levels[state[i].level].id == id
						&& (s_achievementChains[i].rule.Length > 0) == slot, -1);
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
					AchievementsReached(p).Add((id, System.DateTimeOffset.UtcNow.ToUnixTimeSeconds(), false));
					result.Add(new JsonObject
					{
						["sub_achievement_id"] = string.Empty, ["complete_sub_achievement_id"] = new JsonArray(id),
						["after_sub_achievement_id"] = last ? string.Empty : levels[next].id, ["remainder"] = state[c].left, ["is_max_level"] = last,
					});
				}
			}
			return new JsonObject { ["all_achievement_data"] = result };
		}

		/// <summary>The player of the request's user_id (the asker for none).</summary>
		Player AchievementsOf(Player p, JsonObject data)
		{
			return m_byArkId.TryGetValue((string)data["user_id"] ?? string.Empty, out Player u) ? u : p;
		}

		JsonObject AchievementSummary(Player p, JsonObject data)
		{
			Player u = AchievementsOf(p, data);
			lock (m_achievements)
			{
				var reached = AchievementsReached(u);
				var bars = new[] { "Summary" }.Concat(s_achievementChains.Select(c => c.bar).Distinct());
				return new JsonObject
				{
					["bar_info"] = new JsonArray(bars.Select(bar => (JsonNode)new JsonObject
					{
						["title"] = bar,
						["bar_max_value"] = s_achievementChains.Where(c => bar == "Summary" || c.bar == bar).SelectMany(c => c.levels).Sum(l => l.points),
						["bar_current_value"] = reached.Where(r => bar == "Summary" || AchievementLevel(r.id).bar == bar).Sum(r => AchievementLevel(r.id).level.points),
					}).ToArray()),
					["new_achievement_notice"] = new JsonArray(reached.Where(r => !r.collected).Select(r => AchievementLevel(r.id)).Select(l => l.rule.Length > 0 ? l.rule : l.bar)
						.Distinct().Select(cmd => (JsonNode)cmd).ToArray()),
				};
			}
		}

		JsonObject AchievementData(Player p, JsonObject data)
		{
			Player u = AchievementsOf(p, data);
			string page = (string)data["page"] ?? string.Empty;
			JsonArray list = new JsonArray();
			lock (m_achievements)
			{
				var state = AchievementState(u);
				var reached = AchievementsReached(u);
				for (int c = 0; c < s_achievementChains.Length; c++)
				{
					var chain = s_achievementChains[c];
					if (page != "Summary" && page != chain.bar && page != chain.rule) continue;
					for (int i = 0; i < chain.levels.Length; i++)
					{
						var level = chain.levels[i];
						var r = reached.FirstOrDefault(x => x.id == level.id);
						list.Add(new JsonObject
						{
							["sub_achievement_id"] = level.id, ["bar_max_value"] = level.target,
							["bar_current_value"] = i < state[c].level ? level.target : i == state[c].level ? level.target - state[c].left : 0,
							["achievement_point"] = level.points, ["reach_datetime"] = r.id != null ? r.time : 0, ["reward_coin"] = level.reward,
							["is_collect"] = r.id != null && r.collected,
						});
					}
				}
			}
			return new JsonObject { ["data"] = list }; // sent as the reply's data list
		}

		JsonObject AchievementReward(Player p, JsonObject data)
		{
			string id = (string)data["sub_achievement_id"] ?? string.Empty;
			lock (m_achievements)
			{
				var reached = AchievementsReached(p);
				int i = reached.FindIndex(r => r.id == id);
				if (i < 0 || reached[i].collected) return Refuse(i < 0 ? "achievement not reached" : "reward collected");
				reached[i] = (id, reached[i].time, true);
				double coins = AchievementLevel(id).level.reward;
				p.Coin += coins;
				return new JsonObject { ["sub_achievement_id"] = id, ["reward_coin"] = coins, ["user_info"] = UserStatus(p) };
			}
		}
	}
}
