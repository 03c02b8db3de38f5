// The lobby's and the fish lobby's sales of the game-server stand-in (BuyCtrl.RequestSale's GET_FLASH_SALE of these events, the
// fish item page), offered from the player's state, each a purchase of a shop product with more coins.
//   GET_FLASH_SALE {event} -> {event, enable, left_time (seconds to the next UTC day), left_number, total_number (1), layout_type 0,
//        layout, pic_name, ad_pic_url (a blank picture), product_content [{flash_sale_id, product_id, pay_id, currency_id, price,
//        base_item {coin, vip_point}, free_rate {coin, vip_point}, total_item {coin, vip_point}, bag_item [], appear_win (the player
//        bought before)}]}; enable false and no products while the player's state offers none. Each sale is bought once:
//     ReSale: after a credited shop purchase, that product with half its coins more.
//     vip_level_up: while the player's VIP level is above the one its last VIP sale was bought at (from 1): the 9.99 product, coins x2;
//        GET_SUPER_DEAL's list shows it too (PurchaseManager asks for it after a purchase that raised the VIP level): one more deal
//        {event "vip_level_up", left_time, left_number 1, layout_type 0 (one offer), ad_pic_url, product_content}.
//     Discount: after a shop purchase that offered the lucky wheel (RouletteCommands), that product with 30% more coins.
//     Flash_Sale: the day's 9.99 product, coins x2.
//     Taco_Now, Fish_Hunter_Taco and fish_hunter_ad_taco (FH_FlashTacoSalePage): the day's 4.99 product, coins x1.5.
//     Fish_Hunter_Sale: the fish first purchase, until one is bought: the 0.99, 4.99 and 9.99 products, coins x3.
//     Fish_Hunter_Ingame_Sale: the day's 0.99 product, coins x2.
//     Fish_Hunter_Weapon_Sale: off (it sells a weekly title's weapon; the stand-in's players hold none).
//   Other events go to the handler set before.
//   FLASH_SALE_POP_UP {flash_sale_id, event, choose} -> {} (a log).
//   ASK_FLASH_SALE_LEFT_NUM {flash_sale_id} -> {left_number (1 while on sale, else 0), total_number 1, update_frequency 10}.
//   GET_FISH_HUNTER_PACKAGE_SALE -> the day's package: {view_type 1, sale_list: three {product_content [product]} (the 0.99, 4.99 and
//        9.99 products, coins x2), can_buy_status [1 on sale, 0 bought], reward_status (0 until the three are bought, 1 then, 2
//        collected), reward_id, reward_item_list [{named "Coin", amount: the 0.99's coins}], left_time, event_limit false}.
//   GET_FISH_REWARD {reason_id 1, reward_id of the package} -> its reward credited once {reward_data_list, user_info}; refused
//        (status_id 1) before the three are bought or after. Other rewards go to the handler set before.
//   MAKE_ORDER {flash_sale_id, pay_id} of a live sale -> an order ({error} for a sale over or bought); its commit (as the shop's)
//        credits the product's coins and ends the sale; the reply's event is the sale's (lower case).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class StandInServer
	{
		readonly HashSet<string> m_salesBought = new HashSet<string>(); // flash_sale_id/pay_id
		readonly Dictionary<Player, (string order, JsonObject product)> m_lastShopBuy = new Dictionary<Player, (string, JsonObject)>();
		readonly Dictionary<Player, (string order, JsonObject product)> m_lastWheelBuy = new Dictionary<Player, (string, JsonObject)>();
		readonly Dictionary<Player, int> m_vipSaleLevel = new Dictionary<Player, int>();
		static string SaleDay => DateTime.UtcNow.ToString("yyyyMMdd");
		static int ToNextDay() => (int)(DateTime.UtcNow.Date.AddDays(1) - DateTime.UtcNow).TotalSeconds;

		void AddSaleHandlers()
		{
			AddFishBoatSaleHandlers(); // MiniGameCommands.cs: the paid boat's order, in front of the shop's deal orders
			var flashSale = CmdHandlers["GET_FLASH_SALE"];
			CmdHandlers["GET_FLASH_SALE"] = (p, d) =>
			{
				string evt = FeatStr(d, "event");
				JsonObject[] products = SaleProducts(p, evt);
				if (products == null) return flashSale(p, d);
				bool on = products.Length > 0;
				return new JsonObject
				{
					["event"] = evt, ["enable"] = on, ["left_time"] = on ? ToNextDay() : 0, ["left_number"] = on ? 1 : 0, ["total_number"] = 1,
					["layout_type"] = 0, ["layout"] = products.Length > 1 ? "Normal_Layout3P" : "Normal_Layout1P", ["pic_name"] = evt,
					["ad_pic_url"] = HttpBaseUrl + "/pic/" + evt, ["product_content"] = new JsonArray(products.Select(x => (JsonNode)x).ToArray()),
				};
			};
			CmdHandlers["FLASH_SALE_POP_UP"] = (p, d) => new JsonObject();
			var superDeal = CmdHandlers["GET_SUPER_DEAL"];
			CmdHandlers["GET_SUPER_DEAL"] = (p, d) =>
			{
				JsonObject reply = superDeal(p, d);
				JsonObject[] vip = SaleProducts(p, "vip_level_up");
				if (vip.Length > 0)
					reply["super_deal_list"].AsArray().Add(new JsonObject
					{
						["event"] = "vip_level_up", ["left_time"] = ToNextDay(), ["left_number"] = 1, ["layout_type"] = 0,
						["ad_pic_url"] = HttpBaseUrl + "/pic/vip_level_up", ["product_content"] = new JsonArray(vip.Select(x => (JsonNode)x).ToArray()),
					});
				return reply;
			};
			CmdHandlers["ASK_FLASH_SALE_LEFT_NUM"] = (p, d) => new JsonObject
			{
				["left_number"] = s_sales.SelectMany(e => SaleProducts(p, e)).Any(x => (string)x["flash_sale_id"] == FeatStr(d, "flash_sale_id")) ? 1 : 0,
				["total_number"] = 1, ["update_frequency"] = 10,
			};
			CmdHandlers["GET_FISH_HUNTER_PACKAGE_SALE"] = (p, d) =>
			{
				JsonObject[] products = Package(p);
				int[] status = products.Select(x => m_salesBought.Contains(SaleKey(x)) ? 0 : 1).ToArray();
				return new JsonObject
				{
					["view_type"] = 1, ["sale_list"] = new JsonArray(products.Select(x => (JsonNode)new JsonObject { ["product_content"] = new JsonArray(x) }).ToArray()),
					["can_buy_status"] = new JsonArray(status.Select(x => (JsonNode)x).ToArray()), ["reward_status"] = PackageReward(p), ["reward_id"] = PackageId(p),
					["reward_item_list"] = new JsonArray(new JsonObject { ["named"] = "Coin", ["amount"] = PackageRewardCoin(p) }),
					["left_time"] = ToNextDay(), ["event_limit"] = false,
				};
			};
			var reward = CmdHandlers["GET_FISH_REWARD"];
			CmdHandlers["GET_FISH_REWARD"] = (p, d) =>
			{
				if (FeatStr(d, "reward_id") != PackageId(p)) return reward(p, d);
				if (PackageReward(p) != 1) return new JsonObject { ["status_id"] = 1, ["error"] = "no reward to collect" };
				m_salesBought.Add(PackageId(p) + "/reward");
				p.Coin += PackageRewardCoin(p);
				return new JsonObject
				{
					["reward_data_list"] = new JsonArray(new JsonObject { ["item_list"] = new JsonArray(new JsonObject { ["named"] = "Coin", ["amount"] = PackageRewardCoin(p) }) }),
					["user_info"] = new JsonObject { ["coin"] = p.Coin },
				};
			};
			var makeOrder = CmdHandlers["MAKE_ORDER"];
			CmdHandlers["MAKE_ORDER"] = (p, d) =>
			{
				string id = FeatStr(d, "flash_sale_id");
				if (!id.StartsWith("sale-")) return makeOrder(p, d);
				JsonObject product = s_sales.Select(e => SaleProducts(p, e)).Append(Package(p).Where(x => !m_salesBought.Contains(SaleKey(x))).ToArray())
					.SelectMany(x => x).FirstOrDefault(x => (string)x["flash_sale_id"] == id && (string)x["pay_id"] == FeatStr(d, "pay_id"));
				if (product == null) return new JsonObject { ["error"] = "sale over" };
				string orderId = "order-" + p.ArkId + "-" + m_nextOrder++;
				m_orders[orderId] = (p, new JsonObject
				{
					["sale_id"] = id, ["sale_event"] = id.Split('.')[1], ["pay_id"] = product["pay_id"].DeepClone(), ["product_id"] = product["product_id"].DeepClone(),
					["price"] = product["price"].DeepClone(), ["total_item"] = product["total_item"].DeepClone(),
				}, false);
				return new JsonObject { ["order_id"] = orderId, ["pay_id"] = product["pay_id"].DeepClone() };
			};
			var commit = CmdHandlers["COMMIT_PURCHASE"];
			CmdHandlers["COMMIT_PURCHASE"] = CmdHandlers["COMMIT_RECEIPT"] = (p, d) =>
			{
				JsonObject reply = commit(p, d), product = reply["order_id"] != null ? m_orders[(string)reply["order_id"]].product : null;
				if (product?["sale_id"] != null)
				{
					m_salesBought.Add((string)product["sale_id"] + "/" + (string)product["pay_id"]);
					string evt = (string)product["sale_event"];
					if (evt == "vip_level_up") m_vipSaleLevel[p] = p.VipLevel;
					reply["event"] = evt == "package" ? "fish_hunter_package_sale" : evt.ToLowerInvariant();
				}
				else if (product?["pay_type"] != null && product["wheel"] == null)
				{
					m_lastShopBuy[p] = ((string)reply["order_id"], product);
					if (reply["lucky_wheel"] != null) m_lastWheelBuy[p] = ((string)reply["order_id"], product);
				}
				return reply;
			};
		}

		static readonly string[] s_sales = { "ReSale", "vip_level_up", "Discount", "Flash_Sale", "Taco_Now", "Fish_Hunter_Taco", "fish_hunter_ad_taco", "Fish_Hunter_Sale", "Fish_Hunter_Ingame_Sale", "Fish_Hunter_Weapon_Sale" };

		static string SaleKey(JsonObject product) => (string)product["flash_sale_id"] + "/" + (string)product["pay_id"];

		/// <summary>The sale's products on offer to the player (none when its state offers none, or bought); null for another event.</summary>
		JsonObject[] SaleProducts(Player p, string evt)
		{
			JsonObject[] shop = GetProductList(p, new JsonObject())["product_list"].AsArray().Select(x => x.AsObject()).ToArray();
			(JsonObject product, double rate)[] offer;
			string instance;
			switch (evt)
			{
				case "ReSale":
					if (!m_lastShopBuy.TryGetValue(p, out var last)) return new JsonObject[0];
					(offer, instance) = (new[] { (last.product, 1.5) }, last.order);
					break;
				case "vip_level_up":
					int at = m_vipSaleLevel.TryGetValue(p, out int l) ? l : 1;
					if (p.VipLevel <= at) return new JsonObject[0];
					(offer, instance) = (new[] { (shop[2], 2.0) }, "vip" + p.VipLevel);
					break;
				case "Discount":
					if (!m_lastWheelBuy.TryGetValue(p, out var wheel)) return new JsonObject[0];
					(offer, instance) = (new[] { (wheel.product, 1.3) }, wheel.order);
					break;
				case "Flash_Sale": (offer, instance) = (new[] { (shop[2], 2.0) }, SaleDay); break;
				case "Taco_Now": case "Fish_Hunter_Taco": case "fish_hunter_ad_taco": (offer, instance) = (new[] { (shop[1], 1.5) }, SaleDay); break;
				case "Fish_Hunter_Sale": (offer, instance) = (new[] { (shop[0], 3.0), (shop[1], 3.0), (shop[2], 3.0) }, "first"); break;
				case "Fish_Hunter_Ingame_Sale": (offer, instance) = (new[] { (shop[0], 2.0) }, SaleDay); break;
				case "Fish_Hunter_Weapon_Sale": return new JsonObject[0];
				default: return null;
			}
			string id = "sale-" + p.ArkId + "." + evt + "." + instance;
			JsonObject[] products = offer.Select(x => SaleProduct(p, id, x.product, x.rate)).ToArray();
			return products.Any(x => m_salesBought.Contains(SaleKey(x))) ? new JsonObject[0] : products;
		}

		JsonObject SaleProduct(Player p, string id, JsonObject shop, double rate)
		{
			long coin = (long)(shop["total_item"]["coin"].GetValue<long>() * rate);
			return new JsonObject
			{
				["flash_sale_id"] = id, ["product_id"] = shop["product_id"].DeepClone(), ["pay_id"] = shop["pay_id"].DeepClone(), ["currency_id"] = shop["currency_id"].DeepClone(),
				["price"] = shop["price"].DeepClone(), ["base_item"] = new JsonObject { ["coin"] = coin, ["vip_point"] = shop["total_item"]["vip_point"].DeepClone() },
				["free_rate"] = new JsonObject { ["coin"] = 0, ["vip_point"] = 0 },
				["total_item"] = new JsonObject { ["coin"] = coin, ["vip_point"] = shop["total_item"]["vip_point"].DeepClone() },
				["bag_item"] = new JsonArray(), ["appear_win"] = m_lastShopBuy.ContainsKey(p),
			};
		}

		string PackageId(Player p) => "sale-" + p.ArkId + ".package." + SaleDay;

		JsonObject[] Package(Player p)
		{
			JsonObject[] shop = GetProductList(p, new JsonObject())["product_list"].AsArray().Select(x => x.AsObject()).ToArray();
			return shop.Take(3).Select(x => SaleProduct(p, PackageId(p), x, 2.0)).ToArray();
		}

		long PackageRewardCoin(Player p) => Package(p)[0]["total_item"]["coin"].GetValue<long>();

		int PackageReward(Player p) => m_salesBought.Contains(PackageId(p) + "/reward") ? 2 : Package(p).All(x => m_salesBought.Contains(SaleKey(x))) ? 1 : 0;
	}
}
