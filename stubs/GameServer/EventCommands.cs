// The event commands of the game-server stand-in (a part of StandInServer): the battle pass, the event store, the
// piggy bank and the group competition's cheer-on sale.
// The battle pass (EventSystem_BattlePassActivityMissionPage): missions reached by spinning, each with a free reward
// and a pass reward; the pass is a purchase, and a mission's pass reward is credited only once the pass is bought.
//   GET_SPECIAL_EVENT_INFO {event: "battle_pass"} -> {page "ActivityMission", event, countdown_time (to next Monday),
//        banner_url, battle_pass_sale_info {purchased, flash_sale_id, pay_id, product_id, currency_id, price, vip_point,
//        battle_pass_id}, missions_list[{id, name, target_times, current_times (spins), battle_pass_status (0 not done,
//        1 free reward to claim, 3 free claimed and pass reward not, 2 all claimed), basic_reward_collected,
//        battle_pass_reward_collected, reward_list[{type, value}], battle_pass_reward_list[...]}]}
//   COLLECT_ACTIVITY_MISSION_BATTLE_PASS_REWARD {mission_id, event} -> the mission as above (with mission_id) and
//        delta_balance {coin, gem, ticket}: the free reward if unclaimed, the pass reward if bought and unclaimed;
//        refused (status_id 1) when the mission is not done or nothing is left to claim.
//   MAKE_ORDER {event battle_pass_sale, flash_sale_id, pay_id} -> an order for the season's pass ({error} if bought);
//        its COMMIT_PURCHASE unlocks the pass and answers also game {battle_pass_sale_data {success}}.
// Stand-in for the game server's event store (EventSystem_ActivityStoreCtrl): the player earns store coins
// by playing (StoreCoinPerSpin a spin) and trades them for coins or gems; each item can be bought a few
// times a day (the store refreshes at UTC midnight), some only from a VIP level.
//   REFRESH_ACTIVITY_STORE_PAGE {lang} -> {banner_url, refresh_countdown_time (to the refresh),
//        total_activity_time (to the event's end, next Monday), activity_store_coin, store_item[{id, name,
//        icon_type, value, price, max_buy_value, can_buy_value, vip_lock}]}
//   BUY_ACTIVITY_STORE_PRODUCT {id} -> {status: 0 bought, 1 short of store coins, 2 refused (no such item,
//        sold out for today, VIP lock), id, activity_store_coin, max_buy_value, can_buy_value,
//        final_balance {the credited currency's new balance}}
// The piggy bank (PiggyBankCtrl) saves PiggyShare of every bet the player has played, up to
// PiggyMaxPerLevel times the player's level; breaking it is a purchase (not served here).
//   GET_PIGGY_BANK_INFO -> {enable, is_full (savings at the cap)}
//   GET_SPECIAL_EVENT_INFO {event: "piggy_bank"} -> {page "PiggyBank", event, count_down_time (to UTC
//        midnight), pic_url (a picture under /pic/), current_reward, max_reward}; other events go to the
//        handler set before.
// The group competition's cheer-on sale (EventSystem_CheerOnMessageCtrl): three packs of the day, each a
// purchase that gives coins and VIP points and lengthens the player's score buff; the player joins a team
// (round robin) on first asking.
//   GET_CHEER_ON_SALE {lang, pay_type} -> {total_cheer_on_time (buff seconds left), score_rate (while the
//        buff lasts), my_group, sale_vip_level, cheer_on_pack[3]{flash_sale_id (the day's), pay_id, product_id,
//        currency_id, price, coin, vip_point, buff_time (seconds), score_rate, event group_competition_buff_*}}
//   MAKE_ORDER {event group_competition_buff_*, flash_sale_id, pay_id} -> an order for that pack of the day's
//        sale ({error} otherwise); COMMIT_PURCHASE of it (as the shop's) adds the pack's buff_time and answers
//        also game {vip_level_info {vip_level}, extra_data {my_group, total_cheer_on_time}}.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class StandInServer
	{
		// Store items: id, currency, amount, price in store coins, buys a day, VIP level needed.
		static readonly object[][] s_storeItems = { new object[] { "coin_pack", "coin", 20000, 50, 2, 0 }, new object[] { "gem_pack", "gem", 10, 100, 1, 3 } };
		const int StoreCoinPerSpin = 10, PiggyMaxPerLevel = 100;
		const double PiggyShare = 0.1;
		const int CheerScoreRate = 2;
		static readonly (string evt, double price, int hours)[] s_cheerPacks = { ("group_competition_buff_low", 0.99, 1), ("group_competition_buff_medium", 4.99, 3), ("group_competition_buff_high", 9.99, 6) };
		readonly Dictionary<Player, (int group, long end)> m_cheers = new Dictionary<Player, (int, long)>();

		sealed class StoreState
		{
			public double Spent;
			public DateTime Day;
			public readonly Dictionary<string, int> Bought = new Dictionary<string, int>();
		}

		readonly Dictionary<Player, StoreState> m_stores = new Dictionary<Player, StoreState>();

		StoreState Store(Player p)
		{
			if (!m_stores.TryGetValue(p, out StoreState s)) m_stores[p] = s = new StoreState();
			if (s.Day != DateTime.UtcNow.Date) { s.Day = DateTime.UtcNow.Date; s.Bought.Clear(); }
			return s;
		}

		double StoreCoin(Player p) { return p.Spins * StoreCoinPerSpin - Store(p).Spent; }

		int StoreLeft(Player p, object[] item) { return (int)item[4] - (Store(p).Bought.TryGetValue((string)item[0], out int n) ? n : 0); }

		static double PiggyMax(Player p) { return PiggyMaxPerLevel * p.Level; }

		static double PiggySaved(Player p) { return Math.Min(p.Exp * PiggyShare, PiggyMax(p)); }

		(int group, long left) Cheer(Player p)
		{
			if (!m_cheers.TryGetValue(p, out var c)) m_cheers[p] = c = (m_cheers.Count % 3, 0);
			return (c.group, Math.Max(0, c.end - DateTimeOffset.UtcNow.ToUnixTimeSeconds()));
		}

		static JsonObject[] CheerPacks() => s_cheerPacks.Select((c, i) => new JsonObject
		{
			["flash_sale_id"] = "cheer-" + DateTime.UtcNow.ToString("yyyyMMdd"), ["pay_id"] = "cheer0" + (i + 1), ["product_id"] = "cheer0" + (i + 1),
			["currency_id"] = "USD", ["price"] = c.price, ["coin"] = (long)(c.price * 50000 + 0.5), ["vip_point"] = (int)Math.Ceiling(c.price * 4),
			["buff_time"] = c.hours * 3600, ["score_rate"] = CheerScoreRate, ["event"] = c.evt,
		}).ToArray();

		// Battle pass missions: spins needed, free coins, pass coins.
		static readonly (int spins, int free, int pass)[] s_bpMissions = { (5, 1000, 5000), (10, 2000, 10000) };
		readonly Dictionary<Player, (bool bought, HashSet<string> claimed)> m_battlePasses = new Dictionary<Player, (bool, HashSet<string>)>();
		static string PassSaleId => "bp-" + DateTime.UtcNow.ToString("yyyyMMdd");

		(bool bought, HashSet<string> claimed) Pass(Player p)
		{
			if (!m_battlePasses.TryGetValue(p, out var s)) m_battlePasses[p] = s = (false, new HashSet<string>());
			return s;
		}

		JsonObject PassMission(Player p, int i)
		{
			var s = Pass(p);
			string id = "bp" + (i + 1);
			bool free = s.claimed.Contains(id + "/free"), pass = s.claimed.Contains(id + "/pass");
			Func<int, JsonArray> reward = c => new JsonArray(new JsonObject { ["type"] = "coin", ["value"] = c });
			return new JsonObject
			{
				["id"] = id, ["mission_id"] = id, ["name"] = "Spin " + s_bpMissions[i].spins, ["target_times"] = s_bpMissions[i].spins,
				["current_times"] = Math.Min(p.Spins, s_bpMissions[i].spins),
				["battle_pass_status"] = p.Spins < s_bpMissions[i].spins ? 0 : !free ? 1 : !pass ? 3 : 2,
				["basic_reward_collected"] = free, ["battle_pass_reward_collected"] = pass,
				["reward_list"] = reward(s_bpMissions[i].free), ["battle_pass_reward_list"] = reward(s_bpMissions[i].pass),
			};
		}

		void AddBattlePassHandlers()
		{
			var eventPage = CmdHandlers["GET_SPECIAL_EVENT_INFO"];
			CmdHandlers["GET_SPECIAL_EVENT_INFO"] = (p, d) => FeatStr(d, "event") != "battle_pass" ? eventPage(p, d) : new JsonObject
			{
				["page"] = "ActivityMission", ["event"] = "battle_pass", ["banner_url"] = string.Empty,
				["countdown_time"] = (int)(DateTime.UtcNow.Date.AddDays(((int)DayOfWeek.Monday - (int)DateTime.UtcNow.DayOfWeek + 6) % 7 + 1) - DateTime.UtcNow).TotalSeconds,
				["battle_pass_sale_info"] = new JsonObject
				{
					["purchased"] = Pass(p).bought, ["flash_sale_id"] = PassSaleId, ["pay_id"] = "battle_pass01", ["product_id"] = "battle_pass01",
					["currency_id"] = "USD", ["price"] = 4.99, ["vip_point"] = 20, ["battle_pass_id"] = "season-" + DateTime.UtcNow.ToString("yyyyMM"),
				},
				["missions_list"] = new JsonArray(s_bpMissions.Select((m, i) => (JsonNode)PassMission(p, i)).ToArray()),
			};
			CmdHandlers["COLLECT_ACTIVITY_MISSION_BATTLE_PASS_REWARD"] = (p, d) =>
			{
				int i = Enumerable.Range(0, s_bpMissions.Length).FirstOrDefault(k => "bp" + (k + 1) == FeatStr(d, "mission_id"), -1);
				var s = Pass(p);
				double coin = 0;
				if (i >= 0 && p.Spins >= s_bpMissions[i].spins)
				{
					if (s.claimed.Add("bp" + (i + 1) + "/free")) coin += s_bpMissions[i].free;
					if (s.bought && s.claimed.Add("bp" + (i + 1) + "/pass")) coin += s_bpMissions[i].pass;
				}
				if (coin == 0) return new JsonObject { ["status_id"] = 1, ["error"] = "nothing to collect" };
				p.Coin += coin;
				JsonObject reply = PassMission(p, i);
				reply["delta_balance"] = new JsonObject { ["coin"] = coin, ["gem"] = 0, ["ticket"] = 0 };
				return reply;
			};
			var makeOrder = CmdHandlers["MAKE_ORDER"];
			CmdHandlers["MAKE_ORDER"] = (p, d) =>
			{
				if (FeatStr(d, "event") != "battle_pass_sale") return makeOrder(p, d);
				if (Pass(p).bought || FeatStr(d, "flash_sale_id") != PassSaleId || FeatStr(d, "pay_id") != "battle_pass01") return new JsonObject { ["status_id"] = 1, ["error"] = "no pass on sale" };
				string orderId = "order-" + p.ArkId + "-" + m_nextOrder++;
				m_orders[orderId] = (p, new JsonObject
				{
					["pay_id"] = "battle_pass01", ["event"] = "battle_pass_sale", ["total_item"] = new JsonObject { ["coin"] = 0L, ["vip_point"] = 20, ["gem"] = 0, ["ticket"] = 0 },
				}, false);
				return new JsonObject { ["order_id"] = orderId, ["pay_id"] = "battle_pass01" };
			};
			var commit = CmdHandlers["COMMIT_PURCHASE"];
			CmdHandlers["COMMIT_PURCHASE"] = CmdHandlers["COMMIT_RECEIPT"] = (p, d) =>
			{
				JsonObject reply = commit(p, d);
				if (reply["order_id"] == null || (string)m_orders[(string)reply["order_id"]].product["event"] != "battle_pass_sale") return reply;
				m_battlePasses[p] = (true, Pass(p).claimed);
				reply["game"] = new JsonObject { ["battle_pass_sale_data"] = new JsonObject { ["success"] = true } };
				return reply;
			};
		}

		partial void AddEventHandlers()
		{
			AddLobbyGiftHandlers();
			CmdHandlers["GET_CHEER_ON_SALE"] = (p, d) =>
			{
				var c = Cheer(p);
				return new JsonObject
				{
					["total_cheer_on_time"] = c.left, ["score_rate"] = c.left > 0 ? CheerScoreRate : 1, ["my_group"] = c.group,
					["sale_vip_level"] = p.VipLevel, ["cheer_on_pack"] = new JsonArray(CheerPacks()),
				};
			};
			var makeOrder = CmdHandlers["MAKE_ORDER"];
			CmdHandlers["MAKE_ORDER"] = (p, d) =>
			{
				if (!FeatStr(d, "event").StartsWith("group_competition_buff")) return makeOrder(p, d);
				JsonObject pack = CheerPacks().FirstOrDefault(x => (string)x["flash_sale_id"] == FeatStr(d, "flash_sale_id") && (string)x["pay_id"] == FeatStr(d, "pay_id"));
				if (pack == null) return new JsonObject { ["error"] = "sale over" };
				string orderId = "order-" + p.ArkId + "-" + m_nextOrder++;
				m_orders[orderId] = (p, new JsonObject
				{
					["pay_id"] = pack["pay_id"].DeepClone(), ["event"] = pack["event"].DeepClone(), ["buff_time"] = pack["buff_time"].DeepClone(),
					["total_item"] = new JsonObject { ["coin"] = pack["coin"].DeepClone(), ["vip_point"] = pack["vip_point"].DeepClone(), ["gem"] = 0, ["ticket"] = 0 },
				}, false);
				return new JsonObject { ["order_id"] = orderId, ["pay_id"] = pack["pay_id"].DeepClone() };
			};
			var commit = CmdHandlers["COMMIT_PURCHASE"];
			CmdHandlers["COMMIT_PURCHASE"] = CmdHandlers["COMMIT_RECEIPT"] = (p, d) =>
			{
				JsonObject reply = commit(p, d), product = reply["order_id"] != null ? m_orders[(string)reply["order_id"]].product : null;
				if (product?["buff_time"] == null) return reply;
				var c = Cheer(p);
				long end = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + c.left + (int)product["buff_time"];
				m_cheers[p] = (c.group, end);
				reply["game"] = new JsonObject
				{
					["vip_level_info"] = new JsonObject { ["vip_level"] = p.VipLevel },
					["extra_data"] = new JsonObject { ["my_group"] = c.group, ["total_cheer_on_time"] = Cheer(p).left },
				};
				return reply;
			};
			CmdHandlers["GET_PIGGY_BANK_INFO"] = (p, d) => new JsonObject { ["enable"] = true, ["is_full"] = PiggySaved(p) >= PiggyMax(p) };
			Func<Player, JsonObject, JsonObject> eventPage = CmdHandlers["GET_SPECIAL_EVENT_INFO"];
			CmdHandlers["GET_SPECIAL_EVENT_INFO"] = (p, d) => FeatStr(d, "event") != "piggy_bank" ? eventPage(p, d) : new JsonObject
			{
				["page"] = "PiggyBank", ["event"] = "piggy_bank", ["count_down_time"] = (int)(DateTime.UtcNow.Date.AddDays(1) - DateTime.UtcNow).TotalSeconds,
				["pic_url"] = HttpBaseUrl + "/pic/piggy_bank.png", ["current_reward"] = PiggySaved(p), ["max_reward"] = PiggyMax(p),
			};
			CmdHandlers["REFRESH_ACTIVITY_STORE_PAGE"] = (p, d) =>
			{
				DateTime now = DateTime.UtcNow;
				return new JsonObject
				{
					["banner_url"] = string.Empty, ["refresh_countdown_time"] = (int)(now.Date.AddDays(1) - now).TotalSeconds,
					["total_activity_time"] = (int)(now.Date.AddDays(((int)DayOfWeek.Monday - (int)now.DayOfWeek + 6) % 7 + 1) - now).TotalSeconds,
					["activity_store_coin"] = StoreCoin(p),
					["store_item"] = new JsonArray(s_storeItems.Select(i => (JsonNode)new JsonObject
					{
						["id"] = (string)i[0], ["name"] = (string)i[0], ["icon_type"] = (string)i[1], ["value"] = (int)i[2], ["price"] = (int)i[3],
						["max_buy_value"] = (int)i[4], ["can_buy_value"] = StoreLeft(p, i), ["vip_lock"] = (int)i[5],
					}).ToArray()),
				};
			};
			CmdHandlers["BUY_ACTIVITY_STORE_PRODUCT"] = (p, d) =>
			{
				object[] item = s_storeItems.FirstOrDefault(i => (string)i[0] == FeatStr(d, "id"));
				JsonObject balance = new JsonObject();
				int status = item == null || StoreLeft(p, item) <= 0 || p.VipLevel < (int)item[5] ? 2 : StoreCoin(p) < (int)item[3] ? 1 : 0;
				if (status == 0)
				{
					StoreState s = Store(p);
					s.Spent += (int)item[3];
					s.Bought[(string)item[0]] = (s.Bought.TryGetValue((string)item[0], out int n) ? n : 0) + 1;
					if ((string)item[1] == "coin") balance["coin"] = p.Coin += (int)item[2];
					else balance["gem"] = p.Gem += (int)item[2];
				}
				return new JsonObject
				{
					["status"] = status, ["id"] = FeatStr(d, "id"), ["activity_store_coin"] = StoreCoin(p), ["final_balance"] = balance,
					["max_buy_value"] = item != null ? (int)item[4] : 0, ["can_buy_value"] = item != null ? StoreLeft(p, item) : 0,
				};
			};
			AddBattlePassHandlers();
			AddEventPageHandlers();
			AddTreasureMapPictures();
			AddLayeredGiftHandlers();
			AddMonopolyHandlers();
		}
	}
}
