// The shop's sales of the game-server stand-in: the super deal (a limited offer per player).
//   GET_SUPER_DEAL {pay_type, lang} -> {super_deal_list: while the player's deal lasts (two hours from the
//        first ask) and is not bought out: one deal {event "Flash_Sale", left_time (seconds to its end),
//        left_number (purchases left), layout_type, ad_pic_url, product_content: the 4.99 and 9.99 coin
//        products at their price with twice their coins {total_item, price, flash_sale_id, product_id,
//        pay_id, currency_id, bag_item[]}}; an empty list after}
//   MAKE_ORDER {pay_id, flash_sale_id} -> an order for the live deal's product of that pay_id ({error} for
//        a deal that is over); without flash_sale_id, the shop's own order.
//   COMMIT_PURCHASE / COMMIT_RECEIPT -> as the shop's; a credited deal order takes one of its left_number.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class StandInServer
	{
		const int DealSeconds = 7200, DealPurchases = 1;
		readonly Dictionary<Player, (string id, long end, int left)> m_deals = new Dictionary<Player, (string, long, int)>();

		partial void AddShopHandlers()
		{
			var makeOrder = CmdHandlers["MAKE_ORDER"];
			var commit = CmdHandlers["COMMIT_PURCHASE"];
			CmdHandlers["GET_SUPER_DEAL"] = SuperDeal;
			CmdHandlers["MAKE_ORDER"] = (p, d) => string.IsNullOrEmpty((string)d["flash_sale_id"]) ? makeOrder(p, d) : MakeDealOrder(p, d);
			CmdHandlers["COMMIT_PURCHASE"] = CmdHandlers["COMMIT_RECEIPT"] = (p, d) =>
			{
				JsonObject reply = commit(p, d);
				string orderId = (string)reply["order_id"];
				if (orderId != null && m_orders[orderId].product["flash_sale_id"] != null && m_deals.TryGetValue(p, out var deal))
					m_deals[p] = (deal.id, deal.end, deal.left - 1);
				return reply;
			};
		}

		/// <summary>The player's deal products, or none when the deal is over (time out or bought out).</summary>
		JsonObject[] DealProducts(Player p, out (string id, long end, int left) deal)
		{
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			if (!m_deals.TryGetValue(p, out deal)) m_deals[p] = deal = ("fs-" + Guid.NewGuid().ToString("N").Substring(0, 8), now + DealSeconds, DealPurchases);
			if (deal.left <= 0 || now >= deal.end) return new JsonObject[0];
			string id = deal.id;
			return GetProductList(p, new JsonObject())["product_list"].AsArray().Select(x => x.AsObject()).Skip(1).Take(2).Select(x =>
			{
				JsonObject total = x["total_item"].AsObject();
				return new JsonObject
				{
					["total_item"] = new JsonObject { ["coin"] = 2 * total["coin"].GetValue<long>(), ["vip_point"] = total["vip_point"].DeepClone(), ["gem"] = 0, ["ticket"] = 0 },
					["price"] = x["price"].DeepClone(), ["flash_sale_id"] = id, ["product_id"] = x["product_id"].DeepClone(), ["pay_id"] = x["pay_id"].DeepClone(),
					["currency_id"] = x["currency_id"].DeepClone(), ["bag_item"] = new JsonArray(),
				};
			}).ToArray();
		}

		JsonObject SuperDeal(Player p, JsonObject data)
		{
			JsonObject[] products = DealProducts(p, out var deal);
			JsonArray list = new JsonArray();
			if (products.Length > 0)
				list.Add(new JsonObject
				{
					["event"] = "Flash_Sale", ["left_time"] = deal.end - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), ["left_number"] = deal.left,
					["layout_type"] = 0, ["ad_pic_url"] = string.Empty, ["product_content"] = new JsonArray(products),
				});
			return new JsonObject { ["super_deal_list"] = list };
		}

		JsonObject MakeDealOrder(Player p, JsonObject data)
		{
			JsonObject product = DealProducts(p, out var deal).FirstOrDefault(x => (string)x["flash_sale_id"] == (string)data["flash_sale_id"] && (string)x["pay_id"] == (string)data["pay_id"]);
			if (product == null) return new JsonObject { ["error"] = "sale over" };
			string orderId = "order-" + p.ArkId + "-" + m_nextOrder++;
			m_orders[orderId] = (p, product, false);
			return new JsonObject { ["order_id"] = orderId, ["pay_id"] = product["pay_id"].DeepClone() };
		}
	}
}
