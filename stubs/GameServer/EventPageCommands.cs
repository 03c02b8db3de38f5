// Stand-in for the game server (continued): the event window's menu and the pages it opens (SolleZa.EventSystemMessageWindow
// asks for the menu, then for the page of the event a menu item names; the reply's "page" names the page's prefab).
//   GET_EVENT_PANEL_INFO -> {user_info {coin, ticket, gem}, special_bg, event_list[{event_cmd, event_name, new_tag}]}:
//        the events of s_events in that order, new_tag while the daily mission has a reward to collect.
//   GET_SPECIAL_EVENT_INFO {event}: activity_mission -> {page "ActivityMission", event, countdown_time (to next Monday),
//        banner_url, missions_list[{id, name, target_times, current_times (spins), status (0 not done, 1 to collect,
//        2 collected), reward_list[{type, value}]}]}; activity_store -> {page "ActivityStore", event} and the store's page
//        (REFRESH_ACTIVITY_STORE_PAGE); group_competition and dragon_boat -> {page "GroupCompetition" / "DragonBoat",
//        event, sent_time_gap} and the race (GET_GROUP_COMPETITION_RANK); the others go to the handler set before.
//   COLLECT_ACTIVITY_MISSION_REWARD {mission_id, event} -> {mission_id, status 2, is_roulette false, delta_balance {coin,
//        gem, ticket, bag_item [{name "Coin", amount}] (as the fish table's panel reads it)}} once the mission is done; refused
//        (status_id 1) before, or when collected already. am2 also offers its wheel (is_roulette, MissionWheelCommands.cs).
//   GET_FH_ACTIVITY_HAVE_REWARD_LIST (the fish table's activity mission panel) -> {event "activity_mission", missions_list [the
//        missions whose reward waits: {id, name, reward_list [{bag_item {name "Coin", amount, param []}}]}]}.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class StandInServer
	{
		static readonly (string cmd, string name)[] s_events =
		{
			("daily_mission", "Daily Mission"), ("activity_mission", "Activity Mission"), ("battle_pass", "Battle Pass"), ("activity_store", "Event Store"),
			("piggy_bank", "Piggy Bank"), ("group_competition", "Group Competition"), ("dragon_boat", "Dragon Boat"), ("monopoly", "Monopoly"),
		};
		// Activity missions: spins needed, coins.
		static readonly (int spins, int coin)[] s_activityMissions = { (3, 3000), (15, 30000) };
		readonly HashSet<(Player, int)> m_activityCollected = new HashSet<(Player, int)>();

		static int ToMonday() => (int)(DateTime.UtcNow.Date.AddDays(((int)DayOfWeek.Monday - (int)DateTime.UtcNow.DayOfWeek + 6) % 7 + 1) - DateTime.UtcNow).TotalSeconds;

		int ActivityStatus(Player p, int i) => m_activityCollected.Contains((p, i)) ? 2 : p.Spins >= s_activityMissions[i].spins ? 1 : 0;

		void AddEventPageHandlers()
		{
			CmdHandlers["GET_EVENT_PANEL_INFO"] = (p, d) => new JsonObject
			{
				["user_info"] = new JsonObject { ["coin"] = p.Coin, ["ticket"] = Feature(p).Ticket, ["gem"] = p.Gem }, ["special_bg"] = false,
				["event_list"] = new JsonArray(s_events.Select(e => (JsonNode)new JsonObject
				{
					["event_cmd"] = e.cmd, ["event_name"] = e.name,
					["new_tag"] = e.cmd == "daily_mission" && Enumerable.Range(1, s_dailyRewards.Length).Any(n => DailyRewardStatus(p, n) == 1),
				}).ToArray()),
			};
			var eventPage = CmdHandlers["GET_SPECIAL_EVENT_INFO"];
			CmdHandlers["GET_SPECIAL_EVENT_INFO"] = (p, d) =>
			{
				string e = FeatStr(d, "event");
				JsonObject page;
				switch (e)
				{
					case "activity_mission":
						return new JsonObject
						{
							["page"] = "ActivityMission", ["event"] = e, ["countdown_time"] = ToMonday(), ["banner_url"] = string.Empty,
							["missions_list"] = new JsonArray(s_activityMissions.Select((m, i) => (JsonNode)new JsonObject
							{
								["id"] = "am" + (i + 1), ["name"] = "Spin " + m.spins, ["target_times"] = m.spins, ["current_times"] = Math.Min(p.Spins, m.spins),
								["status"] = ActivityStatus(p, i), ["reward_list"] = new JsonArray(new JsonObject { ["type"] = "coin", ["value"] = m.coin }),
							}).ToArray()),
						};
					case "activity_store":
						page = CmdHandlers["REFRESH_ACTIVITY_STORE_PAGE"](p, d);
						page["page"] = "ActivityStore";
						break;
					case "group_competition":
					case "dragon_boat":
						page = CmdHandlers["GET_GROUP_COMPETITION_RANK"](p, new JsonObject());
						page["page"] = e == "dragon_boat" ? "DragonBoat" : "GroupCompetition";
						page["sent_time_gap"] = 30;
						break;
					default:
						return eventPage(p, d);
				}
				page["event"] = e;
				return page;
			};
			CmdHandlers["COLLECT_ACTIVITY_MISSION_REWARD"] = (p, d) =>
			{
				int i = Enumerable.Range(0, s_activityMissions.Length).FirstOrDefault(k => "am" + (k + 1) == FeatStr(d, "mission_id"), -1);
				if (i < 0 || ActivityStatus(p, i) != 1) return new JsonObject { ["status_id"] = 1, ["error"] = "nothing to collect" };
				m_activityCollected.Add((p, i));
				p.Coin += s_activityMissions[i].coin;
				return new JsonObject
				{
					["mission_id"] = "am" + (i + 1), ["status"] = 2, ["is_roulette"] = false,
					["delta_balance"] = new JsonObject
					{
						["coin"] = s_activityMissions[i].coin, ["gem"] = 0, ["ticket"] = 0,
						["bag_item"] = new JsonArray(new JsonObject { ["name"] = "Coin", ["amount"] = s_activityMissions[i].coin }),
					},
				};
			};
			CmdHandlers["GET_FH_ACTIVITY_HAVE_REWARD_LIST"] = (p, d) => new JsonObject
			{
				["event"] = "activity_mission",
				["missions_list"] = new JsonArray(Enumerable.Range(0, s_activityMissions.Length).Where(i => ActivityStatus(p, i) == 1).Select(i => (JsonNode)new JsonObject
				{
					["id"] = "am" + (i + 1), ["name"] = "Spin " + s_activityMissions[i].spins,
					["reward_list"] = new JsonArray(new JsonObject { ["bag_item"] = new JsonObject { ["name"] = "Coin", ["amount"] = s_activityMissions[i].coin, ["param"] = new JsonArray() } }),
				}).ToArray()),
			};
			AddMissionWheelHandlers();
		}
	}
}
