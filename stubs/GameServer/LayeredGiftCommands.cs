// Stand-in for the game server (continued): the fish lobby's layered gift (FHMultLayerGift.FHMultLayerGiftWindow): two coin
// gifts and a fortune wheel, each a purchase of the day's sale. A paid wheel lands on a random one of its prizes and credits it.
//   GET_FISH_HUNTER_LAYERED_SALE {event} -> {status 0 (open), sale_list[{product_content[product]}] (the gifts), wheel_sale
//        {wheel[prizes], product_content[product]}}; product: {flash_sale_id (the day's), product_id, pay_id, currency_id,
//        price, base_item {coin, vip_point}, free_rate {coin, vip_point}, total_item {coin, vip_point}, bag_item []}
//   MAKE_ORDER {event fish_hunter_layered_sale, flash_sale_id, pay_id} -> an order for that product of the day's sale
//        ({error} otherwise); its COMMIT_PURCHASE credits a gift's coins (as the shop's), or the wheel's landed prize and
//        answers also game {fh_layered_wheel {hit_index}}, its total_item's coin the prize.
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class StandInServer
	{
		static readonly (string pay, double price, long coin)[] s_layeredGifts = { ("layer_gift01", 1.99, 100000), ("layer_gift02", 4.99, 300000) };
		static readonly long[] s_layeredWheel = { 50000, 80000, 100000, 150000, 200000, 300000, 500000, 1000000 };
		static string LayeredSaleId => "layered-" + DateTime.UtcNow.ToString("yyyyMMdd");

		static JsonObject LayeredProduct(string pay, double price, long coin) => new JsonObject
		{
			["flash_sale_id"] = LayeredSaleId, ["product_id"] = pay, ["pay_id"] = pay, ["currency_id"] = "USD", ["price"] = price,
			["base_item"] = new JsonObject { ["coin"] = coin, ["vip_point"] = (int)Math.Ceiling(price * 4) },
			["free_rate"] = new JsonObject { ["coin"] = 0, ["vip_point"] = 0 },
			["total_item"] = new JsonObject { ["coin"] = coin, ["vip_point"] = (int)Math.Ceiling(price * 4), ["gem"] = 0, ["ticket"] = 0 },
			["bag_item"] = new JsonArray(),
		};

		void AddLayeredGiftHandlers()
		{
			CmdHandlers["GET_FISH_HUNTER_LAYERED_SALE"] = (p, d) => new JsonObject
			{
				["status"] = 0,
				["sale_list"] = new JsonArray(s_layeredGifts.Select(g => (JsonNode)new JsonObject { ["product_content"] = new JsonArray(LayeredProduct(g.pay, g.price, g.coin)) }).ToArray()),
				["wheel_sale"] = new JsonObject
				{
					["wheel"] = new JsonArray(s_layeredWheel.Select(x => (JsonNode)x).ToArray()),
					["product_content"] = new JsonArray(LayeredProduct("layer_wheel01", 9.99, 0)),
				},
			};
			var makeOrder = CmdHandlers["MAKE_ORDER"];
			CmdHandlers["MAKE_ORDER"] = (p, d) =>
			{
				if (FeatStr(d, "event") != "fish_hunter_layered_sale") return makeOrder(p, d);
				string pay = FeatStr(d, "pay_id");
				JsonObject product = pay == "layer_wheel01" ? LayeredProduct(pay, 9.99, 0)
					: s_layeredGifts.Where(g => g.pay == pay).Select(g => LayeredProduct(g.pay, g.price, g.coin)).FirstOrDefault();
				if (product == null || FeatStr(d, "flash_sale_id") != LayeredSaleId) return new JsonObject { ["error"] = "sale over" };
				product["event"] = "fish_hunter_layered_sale";
				string orderId = "order-" + p.ArkId + "-" + m_nextOrder++;
				m_orders[orderId] = (p, product, false);
				return new JsonObject { ["order_id"] = orderId, ["pay_id"] = pay };
			};
			var commit = CmdHandlers["COMMIT_PURCHASE"];
			CmdHandlers["COMMIT_PURCHASE"] = CmdHandlers["COMMIT_RECEIPT"] = (p, d) =>
			{
				JsonObject reply = commit(p, d), product = reply["order_id"] != null ? m_orders[(string)reply["order_id"]].product : null;
				if ((string)product?["pay_id"] != "layer_wheel01") return reply;
				int hit = m_random.Next(s_layeredWheel.Length);
				p.Coin += s_layeredWheel[hit];
				reply["total_item"]["coin"] = s_layeredWheel[hit]; // the bought-product window's coins
				reply["user_info"] = UserStatus(p);
				reply["game"] = new JsonObject { ["fh_layered_wheel"] = new JsonObject { ["hit_index"] = hit, ["coin"] = s_layeredWheel[hit] } };
				return reply;
			};
		}
	}
}
