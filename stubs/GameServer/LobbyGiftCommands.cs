// The lobby's gifts of the game-server stand-in: the lucky-day (birthday) gift (LuckyDayCtrl, LuckyDayWindow, opened by the
// profile window's birthday button) and the bag's paid items reaching the game's coins.
//   GET_BIRTHDAY_STATUS -> {enable (1 while the player's birthday is not set), coin_reward (LuckyDayCoin x level)}
//   CHANGE_USER_BIRTHDAY {birthday "MMDD"} -> sets it and credits coin_reward once: {coin_reward, user_info}; refused
//        (status_id 2) once set or for a date that is no day of the year.
//   USE_ITEM -> as the bag's handler answers it, with user_info (the coins the items paid), which GameItemManager hands to
//        the game's coins.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class StandInServer
	{
		const int LuckyDayCoin = 5000;
		readonly Dictionary<Player, string> m_birthdays = new Dictionary<Player, string>();

		void AddLobbyGiftHandlers()
		{
			CmdHandlers["GET_BIRTHDAY_STATUS"] = (p, d) => new JsonObject
			{
				["enable"] = m_birthdays.ContainsKey(p) ? 0 : 1, ["coin_reward"] = LuckyDayCoin * p.Level,
			};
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
		}
	}
}
