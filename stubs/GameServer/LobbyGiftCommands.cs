// The lobby's gifts of the game-server stand-in: the lucky-day (birthday) gift (LuckyDayCtrl, LuckyDayWindow, opened by the
// profile window's birthday button), the bag's paid items reaching the game's coins and the treasure bowl.
//   GET_BIRTHDAY_STATUS -> {enable (1 while the player's birthday is not set), custom_birth (the set "MMDD", or ""),
//        coin_reward (LuckyDayCoin x level)}; the same is a profile's birth_status (GET_USER_DISPLAY_INFO: the
//        asker's own shows the birthday button while enable is 1, then the date).
//   CHANGE_USER_BIRTHDAY {birthday "MMDD"} -> sets it and credits coin_reward once: {coin_reward, user_info}; refused
//        (status_id 2) once set or for a date that is no day of the year.
//   USE_ITEM -> as the bag's handler answers it, with user_info (the coins the items paid), which GameItemManager hands to
//        the game's coins.
// The treasure bowl (TreasureBowlCtrl, TreasureBowlWindow): a purchase above BowlThreshold puts BowlRatio of its coins into
// the player's bowl; the bowl is paid at the player's next lobby entry (ENTER_MAIN_LOBBY credits it and orders the
// lobby's TREASURE_BOWL work, which shows the bowl).
//   GET_TREASURE_BOWL_INFO -> {is_activity_start, latest_reward (the last pay), accumulated_reward (all paid), end_time
//        (next Monday), reward_threshold, reward_ratio, background_pic, reward_hint_pic, open_pop_up_btn_pic, btn_msg}
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class StandInServer
	{
		const int LuckyDayCoin = 5000;
		const double BowlThreshold = 0.99, BowlRatio = 0.1;
		readonly Dictionary<Player, string> m_birthdays = new Dictionary<Player, string>();
		readonly Dictionary<Player, (double pot, double paid, double latest)> m_bowls = new Dictionary<Player, (double, double, double)>();

		/// <summary>A player's birthday state; only his own asking may set it (enable).</summary>
		JsonObject BirthStatus(Player p, bool own)
		{
			return new JsonObject
			{
				["enable"] = own && !m_birthdays.ContainsKey(p) ? 1 : 0,
				["custom_birth"] = m_birthdays.TryGetValue(p, out string day) ? day : string.Empty, ["coin_reward"] = LuckyDayCoin * p.Level,
			};
		}

		void AddLobbyGiftHandlers()
		{
			CmdHandlers["GET_BIRTHDAY_STATUS"] = (p, d) => BirthStatus(p, true);
			CmdHandlers["CHANGE_USER_BIRTHDAY"] = (p, d) =>
			{
				string day = FeatStr(d, "birthday");
				if (m_birthdays.ContainsKey(p) || !DateTime.TryParseExact("2000" + day, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
					return new JsonObject { ["status_id"] = 2, ["error"] = "birthday already set or no date" };
				m_birthdays[p] = day;
				int reward = LuckyDayCoin * p.Level;
				p.Coin += reward;
				return new JsonObject { ["coin_reward"] = reward, ["user_info"] = UserStatus(p) };
			};
			var useItem = CmdHandlers["USE_ITEM"];
			CmdHandlers["USE_ITEM"] = (p, d) =>
			{
				JsonObject reply = useItem(p, d);
				if (reply["status_id"] == null) reply["user_info"] = UserStatus(p);
				return reply;
			};
			CmdHandlers["GET_TREASURE_BOWL_INFO"] = (p, d) =>
			{
				m_bowls.TryGetValue(p, out var bowl);
				return new JsonObject
				{
					["is_activity_start"] = true, ["latest_reward"] = bowl.latest, ["accumulated_reward"] = bowl.paid,
					["end_time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + ToMonday(), ["reward_threshold"] = BowlThreshold, ["reward_ratio"] = BowlRatio,
					["background_pic"] = HttpBaseUrl + "/pic/bowl_bg.png", ["reward_hint_pic"] = HttpBaseUrl + "/pic/bowl_tag.png",
					["open_pop_up_btn_pic"] = HttpBaseUrl + "/pic/bowl_btn.png", ["btn_msg"] = "Buy coins",
				};
			};
			var enterLobby = CmdHandlers["ENTER_MAIN_LOBBY"];
			CmdHandlers["ENTER_MAIN_LOBBY"] = (p, d) =>
			{
				bool pays = m_bowls.TryGetValue(p, out var bowl) && bowl.pot > 0;
				if (pays)
				{
					p.Coin += bowl.pot;
					m_bowls[p] = (0, bowl.paid + bowl.pot, bowl.pot);
				}
				JsonObject reply = enterLobby(p, d);
				if (pays) reply["loading_order"].AsArray().Insert(0, "TREASURE_BOWL");
				return reply;
			};
			foreach (string cmd in new[] { "COMMIT_PURCHASE", "COMMIT_RECEIPT" })
			{
				var commit = CmdHandlers[cmd];
				CmdHandlers[cmd] = (p, d) =>
				{
					JsonObject reply = commit(p, d);
					if (reply["error"] == null && reply["order_id"] != null && m_orders.TryGetValue((string)reply["order_id"], out var order)
						&& Num(order.product["price"]) > BowlThreshold)
					{
						m_bowls.TryGetValue(p, out var bowl);
						m_bowls[p] = (bowl.pot + Math.Floor(BowlRatio * Num(reply["total_item"]?["coin"])), bowl.paid, bowl.latest);
					}
					return reply;
				};
			}
		}
	}
}
