// The shop's lucky wheel of the game-server stand-in (RouletteMono after a shop purchase).
//   COMMIT_PURCHASE / COMMIT_RECEIPT of a shop product of 9.99 or more -> as the shop's, and lucky_wheel: the player's wheel
//        offer {event "lucky_wheel", product_id, pay_id ("lucky_wheel_" + the product's), currency_id, price (the
//        product's), base_item {coin, vip_point} (the product's base), max_rate, wheel_map: eight {rate, color}} (kept
//        until spun; a new one replaces it).
//   MAKE_ORDER {event Lucky_Wheel, pay_id of the player's offer} -> an order for the wheel ({error} without that offer).
//   Its commit -> the wheel spun: hit_index drawn, the base coins x its rate credited, the offer gone: total_item {coin
//        (the win), vip_point}, lucky_wheel_data {the offer's fields, hit_index, item_sum_up {coin, vip_point}}, user_info.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class StandInServer
	{
		static readonly (double rate, string color)[] s_wheelMap =
			{ (1, "blue"), (1.5, "green"), (2, "purple"), (2.5, "red"), (3, "yellow"), (4, "white"), (5, "green"), (10, "red") };
		readonly Dictionary<Player, JsonObject> m_wheelOffers = new Dictionary<Player, JsonObject>();

		void AddRouletteHandlers()
		{
			var makeOrder = CmdHandlers["MAKE_ORDER"];
			CmdHandlers["MAKE_ORDER"] = (p, d) =>
			{
				if ((string)d["event"] != "Lucky_Wheel") return makeOrder(p, d);
				if (!m_wheelOffers.TryGetValue(p, out JsonObject offer) || (string)offer["pay_id"] != (string)d["pay_id"]) return new JsonObject { ["error"] = "no wheel on offer" };
				string orderId = "order-" + p.ArkId + "-" + m_nextOrder++;
				m_orders[orderId] = (p, new JsonObject
				{
					["pay_id"] = offer["pay_id"].DeepClone(), ["event"] = "lucky_wheel", ["wheel"] = offer.DeepClone(),
					["total_item"] = new JsonObject { ["coin"] = 0L, ["vip_point"] = offer["base_item"]["vip_point"].DeepClone() },
				}, false);
				return new JsonObject { ["order_id"] = orderId, ["pay_id"] = offer["pay_id"].DeepClone() };
			};
			var commit = CmdHandlers["COMMIT_PURCHASE"];
			CmdHandlers["COMMIT_PURCHASE"] = CmdHandlers["COMMIT_RECEIPT"] = (p, d) =>
			{
				JsonObject reply = commit(p, d), product = reply["order_id"] != null ? m_orders[(string)reply["order_id"]].product : null;
				if (product?["wheel"] != null)
				{
					JsonObject wheel = product["wheel"].DeepClone().AsObject();
					m_wheelOffers.Remove(p);
					int hit = m_random.Next(s_wheelMap.Length);
					long win = (long)(wheel["base_item"]["coin"].GetValue<long>() * s_wheelMap[hit].rate);
					p.Coin += win;
					JsonObject items = new JsonObject { ["coin"] = win, ["vip_point"] = wheel["base_item"]["vip_point"].DeepClone() };
					wheel["hit_index"] = hit;
					wheel["item_sum_up"] = items;
					reply["event"] = "lucky_wheel";
					reply["total_item"] = items.DeepClone();
					reply["lucky_wheel_data"] = wheel;
					reply["user_info"] = UserStatus(p);
				}
				else if (product?["pay_type"] != null && (double)product["price"] >= 9.99)
				{
					m_wheelOffers[p] = new JsonObject
					{
						["event"] = "lucky_wheel", ["product_id"] = product["product_id"].DeepClone(), ["pay_id"] = "lucky_wheel_" + (string)product["pay_id"],
						["currency_id"] = product["currency_id"].DeepClone(), ["price"] = product["price"].DeepClone(), ["base_item"] = product["base_item"].DeepClone(),
						["max_rate"] = s_wheelMap.Max(x => x.rate),
						["wheel_map"] = new JsonArray(s_wheelMap.Select(x => (JsonNode)new JsonObject { ["rate"] = x.rate, ["color"] = x.color }).ToArray()),
					};
					reply["lucky_wheel"] = m_wheelOffers[p].DeepClone();
				}
				return reply;
			};
		}
	}
}
