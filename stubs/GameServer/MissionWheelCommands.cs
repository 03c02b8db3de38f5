// The activity missions' wheel of the game-server stand-in (PiggyBankRouletteMono, opened by SolleZa.EventSystem_ActivityMissionCtrl
// when a mission's collect reply says is_roulette): the second activity mission (am2) is a wheel mission.
//   COLLECT_ACTIVITY_MISSION_REWARD of am2 -> as the other missions, and the player's mission wheel offered (the shop's
//        4.99 product's base coins and VIP points, the shop wheel's map); is_roulette true while that offer stands.
//   GET_FLASH_SALE {event activity_mission_wheel} -> {event, left_time, product_content [{flash_sale_id, product_id, pay_id,
//        currency_id, price, vip_point, base_item {coin}, max_rate, wheel_map: {rate, color} ...}]}; refused (status_id 1)
//        without an offer. Other events go to the handler set before.
//   MAKE_ORDER {event activity_mission_wheel, flash_sale_id, pay_id of the offer} -> an order ({error} without that offer).
//   Its commit -> the wheel spun: hit_index drawn, the base coins x its rate credited, the offer gone: total_item {coin (the
//        win), vip_point}, product_id, flash_sale_id, currency_id, base_item {coin, vip_point}, commit_data {pay_id},
//        game {activity_mission_wheel {hit_index, wheel_map, max_rate, price, item_sum_up {coin, vip_point}}}, user_info.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class StandInServer
	{
		const int WheelMission = 1; // am2
		readonly Dictionary<Player, JsonObject> m_missionWheels = new Dictionary<Player, JsonObject>();

		void AddMissionWheelHandlers()
		{
			var collect = CmdHandlers["COLLECT_ACTIVITY_MISSION_REWARD"];
			CmdHandlers["COLLECT_ACTIVITY_MISSION_REWARD"] = (p, d) =>
			{
				JsonObject reply = collect(p, d);
				if ((string)reply["mission_id"] != "am" + (WheelMission + 1)) return reply;
				JsonObject product = GetProductList(p, d)["product_list"].AsArray().Select(x => x.AsObject()).First(x => (double)x["price"] == 4.99);
				m_missionWheels[p] = new JsonObject
				{
					["flash_sale_id"] = "amw-" + p.ArkId + "-" + m_nextOrder++, ["product_id"] = product["product_id"].DeepClone(),
					["pay_id"] = "activity_mission_wheel_" + (string)product["pay_id"], ["currency_id"] = product["currency_id"].DeepClone(),
					["price"] = product["price"].DeepClone(), ["vip_point"] = product["base_item"]["vip_point"].DeepClone(),
					["base_item"] = new JsonObject { ["coin"] = product["base_item"]["coin"].DeepClone() }, ["max_rate"] = s_wheelMap.Max(x => x.rate),
					["wheel_map"] = new JsonArray(s_wheelMap.Select(x => (JsonNode)new JsonObject { ["rate"] = x.rate, ["color"] = x.color }).ToArray()),
				};
				reply["is_roulette"] = m_missionWheels.ContainsKey(p);
				return reply;
			};
			var flashSale = CmdHandlers.TryGetValue("GET_FLASH_SALE", out var f) ? f
				: (p, d) => { System.Console.WriteLine("[server] no handler for GET_FLASH_SALE of event " + FeatStr(d, "event") + ": empty OK"); return new JsonObject(); };
			CmdHandlers["GET_FLASH_SALE"] = (p, d) =>
			{
				if (FeatStr(d, "event") != "activity_mission_wheel") return flashSale(p, d);
				if (!m_missionWheels.TryGetValue(p, out JsonObject offer)) return new JsonObject { ["status_id"] = 1, ["error"] = "no wheel on offer" };
				return new JsonObject { ["event"] = "activity_mission_wheel", ["left_time"] = ToMonday(), ["product_content"] = new JsonArray(offer.DeepClone()) };
			};
			var makeOrder = CmdHandlers["MAKE_ORDER"];
			CmdHandlers["MAKE_ORDER"] = (p, d) =>
			{
				if (FeatStr(d, "event") != "activity_mission_wheel") return makeOrder(p, d);
				if (!m_missionWheels.TryGetValue(p, out JsonObject offer) || (string)offer["pay_id"] != FeatStr(d, "pay_id") || (string)offer["flash_sale_id"] != FeatStr(d, "flash_sale_id"))
					return new JsonObject { ["error"] = "no wheel on offer" };
				string orderId = "order-" + p.ArkId + "-" + m_nextOrder++;
				m_orders[orderId] = (p, new JsonObject
				{
					["pay_id"] = offer["pay_id"].DeepClone(), ["event"] = "activity_mission_wheel", ["mission_wheel"] = offer.DeepClone(),
					["total_item"] = new JsonObject { ["coin"] = 0L, ["vip_point"] = offer["vip_point"].DeepClone() },
				}, false);
				return new JsonObject { ["order_id"] = orderId, ["pay_id"] = offer["pay_id"].DeepClone() };
			};
			var commit = CmdHandlers["COMMIT_PURCHASE"];
			CmdHandlers["COMMIT_PURCHASE"] = CmdHandlers["COMMIT_RECEIPT"] = (p, d) =>
			{
				JsonObject reply = commit(p, d), wheel = reply["order_id"] != null ? m_orders[(string)reply["order_id"]].product["mission_wheel"]?.AsObject() : null;
				if (wheel == null) return reply;
				m_missionWheels.Remove(p);
				int hit = m_random.Next(s_wheelMap.Length);
				long win = (long)(wheel["base_item"]["coin"].GetValue<long>() * s_wheelMap[hit].rate);
				p.Coin += win;
				JsonObject items = new JsonObject { ["coin"] = win, ["vip_point"] = wheel["vip_point"].DeepClone() };
				reply["event"] = "activity_mission_wheel";
				reply["total_item"] = items.DeepClone();
				reply["product_id"] = wheel["product_id"].DeepClone();
				reply["flash_sale_id"] = wheel["flash_sale_id"].DeepClone();
				reply["currency_id"] = wheel["currency_id"].DeepClone();
				reply["base_item"] = new JsonObject { ["coin"] = wheel["base_item"]["coin"].DeepClone(), ["vip_point"] = wheel["vip_point"].DeepClone() };
				reply["commit_data"] = new JsonObject { ["pay_id"] = wheel["pay_id"].DeepClone() };
				reply["game"] = new JsonObject
				{
					["activity_mission_wheel"] = new JsonObject
					{
						["hit_index"] = hit, ["wheel_map"] = wheel["wheel_map"].DeepClone(), ["max_rate"] = wheel["max_rate"].DeepClone(),
						["price"] = wheel["price"].DeepClone(), ["item_sum_up"] = items,
					},
				};
				reply["user_info"] = UserStatus(p);
				return reply;
			};
		}
	}
}
