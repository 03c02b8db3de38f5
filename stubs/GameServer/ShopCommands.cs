// The shop's sales of the game-server stand-in: the super deal (a limited offer per player).
//   ENTER_MAIN_LOBBY -> the lobby's, its loading_order asking the lobby to check the pass card (PASS_CARD).
//   GET_SUPER_DEAL {pay_type, lang} -> {super_deal_list: while the player's deal lasts (two hours from the
//        first ask) and is not bought out: one deal {event "Flash_Sale", left_time (seconds to its end),
//        left_number (purchases left), layout_type 6 (three coin offers), ad_pic_url (a blank picture, GET
//        /pic/<name>), product_content: the 4.99, 9.99 and 19.99 coin products at their price with twice their
//        coins {total_item, price, flash_sale_id, product_id, pay_id, currency_id, bag_item[]}}; an empty list after}
//   MAKE_ORDER {pay_id, flash_sale_id} -> an order for the live deal's product of that pay_id ({error} for
//        a deal that is over); without flash_sale_id, the shop's own order.
//   COMMIT_PURCHASE / COMMIT_RECEIPT -> as the shop's; a credited deal order takes one of its left_number.
//   PASS_CARD {pay_type} -> {enable, collect_count_down_time (seconds to the next UTC day), products: the
//        30-day pass {pass_card_id, product_id, pay_id, currency_id, pre_price, price, coin (a day's pay: a
//        fifth of the shop's 4.99 coins), total_coin (30 days'), vip_point, total_vip_point}; while the
//        player holds a pass: buy_status {price, coin, expire_time, vip_level, left_days, total_days,
//        collect_days}, and, the first ask of a day, product_item {coin, vip_point, announcement (the first
//        day)} with that day's coins credited (a missed day is lost); the pass ends after 30 days}
//   MAKE_ORDER {pay_id of the pass} -> an order for the pass ({error} while one is held); its commit credits
//        the pass's vip_point and starts it. TEST_REVOKE_PASS_CARD -> ends the player's pass.
//   GET_SALE_GAME_INFO -> {treasure_map_sale: {campaigns: while the player's map is not done, one campaign
//        {campaign_id, map_id, stage_id (the stage to take), left_time, bg_pic_url, product_content: the stages
//        {icon_index, coin, is_free, and for a bought stage the shop's 4.99/9.99 product (price, pay_id ...)}}}}
//   TAKE_TREASURE_MAP_REWARD {campaign_id, stage_id} -> the current free stage's coins, the map moves on
//        {after_user_info}; any other stage is refused (status 1). SALE_GAME_POP_UP -> {} (a log).
//   MAKE_ORDER {event treasure_map_sale, flash_sale_id} -> an order for the current bought stage ({error} for
//        another); its commit credits the stage's coins and moves the map on.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class StandInServer
	{
		const int DealSeconds = 7200, DealPurchases = 1;
		/// <summary>A 1x1 grey PNG: the picture served for any sale's picture address (no art here).</summary>
		static readonly byte[] BlankPicture = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGNgAAAAAgABSK+kcQAAAABJRU5ErkJggg==");
		const int PassDays = 30;
		static readonly int[] s_mapStages = { 0, 1, 0, 2 }; // a free stage (0), or the shop product it sells
		readonly Dictionary<Player, int> m_mapStage = new Dictionary<Player, int>();
		readonly Dictionary<Player, (string id, long end, int left)> m_deals = new Dictionary<Player, (string, long, int)>();
		readonly Dictionary<Player, (DateTime start, DateTime paid, int days)> m_passes = new Dictionary<Player, (DateTime, DateTime, int)>();

		partial void AddShopHandlers()
		{
			var enterLobby = CmdHandlers["ENTER_MAIN_LOBBY"];
			CmdHandlers["ENTER_MAIN_LOBBY"] = (p, d) => { JsonObject r = enterLobby(p, d); r["loading_order"].AsArray().Add("PASS_CARD"); return r; };
			var makeOrder = CmdHandlers["MAKE_ORDER"];
			var commit = CmdHandlers["COMMIT_PURCHASE"];
			CmdHandlers["GET_SUPER_DEAL"] = SuperDeal;
			CmdHandlers["MAKE_ORDER"] = (p, d) => (string)d["pay_id"] == (string)PassProduct(p)["pay_id"] ? MakePassOrder(p)
				: string.IsNullOrEmpty((string)d["flash_sale_id"]) ? makeOrder(p, d) : MakeDealOrder(p, d);
			CmdHandlers["PASS_CARD"] = PassCard;
			CmdHandlers["GET_SALE_GAME_INFO"] = TreasureMap;
			CmdHandlers["SALE_GAME_POP_UP"] = (p, d) => new JsonObject();
			CmdHandlers["TAKE_TREASURE_MAP_REWARD"] = (p, d) =>
			{
				JsonObject stage = MapStage(p, d);
				if (stage == null || !(bool)stage["is_free"]) return new JsonObject { ["status_id"] = 1, ["error"] = "not the free stage" };
				p.Coin += stage["coin"].GetValue<long>();
				m_mapStage[p] = (int)stage["stage"] + 1;
				return new JsonObject { ["after_user_info"] = UserStatus(p) };
			};
			var shopOrder = CmdHandlers["MAKE_ORDER"];
			CmdHandlers["MAKE_ORDER"] = (p, d) =>
			{
				if ((string)d["event"] != "treasure_map_sale") return shopOrder(p, d);
				JsonObject stage = MapStage(p, d);
				if (stage == null || (bool)stage["is_free"]) return new JsonObject { ["error"] = "not the stage on sale" };
				string orderId = "order-" + p.ArkId + "-" + m_nextOrder++;
				m_orders[orderId] = (p, stage, false);
				return new JsonObject { ["order_id"] = orderId, ["pay_id"] = stage["pay_id"].DeepClone() };
			};
			CmdHandlers["TEST_REVOKE_PASS_CARD"] = (p, d) => { m_passes.Remove(p); return new JsonObject(); };
			CmdHandlers["COMMIT_PURCHASE"] = CmdHandlers["COMMIT_RECEIPT"] = (p, d) =>
			{
				JsonObject reply = commit(p, d);
				string orderId = (string)reply["order_id"];
				if (orderId != null && m_orders[orderId].product["flash_sale_id"] != null && m_orders[orderId].product["stage"] == null && m_deals.TryGetValue(p, out var deal))
					m_deals[p] = (deal.id, deal.end, deal.left - 1);
				if (orderId != null && m_orders[orderId].product["pass_card_id"] != null)
					m_passes[p] = (DateTime.UtcNow.Date, DateTime.MinValue, 0);
				if (orderId != null && m_orders[orderId].product["stage"] != null) m_mapStage[p] = (int)m_orders[orderId].product["stage"] + 1;
				return reply;
			};
			AddRouletteHandlers();
		}

		/// <summary>The player's deal products, or none when the deal is over (time out or bought out).</summary>
		JsonObject[] DealProducts(Player p, out (string id, long end, int left) deal)
		{
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			if (!m_deals.TryGetValue(p, out deal)) m_deals[p] = deal = ("fs-" + Guid.NewGuid().ToString("N").Substring(0, 8), now + DealSeconds, DealPurchases);
			if (deal.left <= 0 || now >= deal.end) return new JsonObject[0];
			string id = deal.id;
			return GetProductList(p, new JsonObject())["product_list"].AsArray().Select(x => x.AsObject()).Skip(1).Take(3).Select(x =>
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
					["layout_type"] = 6, ["ad_pic_url"] = HttpBaseUrl + "/pic/super_deal", ["product_content"] = new JsonArray(products),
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

		/// <summary>The 30-day pass on sale: a day's pay is a fifth of the shop's 4.99 coins.</summary>
		JsonObject PassProduct(Player p)
		{
			JsonObject shop = GetProductList(p, new JsonObject())["product_list"][1].AsObject();
			long day = shop["base_item"]["coin"].GetValue<long>() / 5;
			int vp = (int)shop["base_item"]["vip_point"];
			return new JsonObject
			{
				["pass_card_id"] = "pass" + PassDays, ["product_id"] = "pass_card" + PassDays, ["pay_id"] = "pass_card" + PassDays, ["currency_id"] = "USD",
				["pre_price"] = Math.Round(day * PassDays / 50000.0, 2), ["price"] = shop["price"].DeepClone(), ["coin"] = day, ["total_coin"] = day * PassDays,
				["vip_point"] = vp, ["total_vip_point"] = vp, ["total_item"] = new JsonObject { ["coin"] = 0L, ["vip_point"] = vp },
			};
		}

		/// <summary>The player's map: a free stage pays a tenth of the shop's 4.99 coins; a bought stage sells a shop product.</summary>
		JsonObject[] MapStages(Player p)
		{
			JsonArray shop = GetProductList(p, new JsonObject())["product_list"].AsArray();
			return s_mapStages.Select((k, i) =>
			{
				JsonObject x = shop[Math.Max(k, 1)].AsObject(), total = x["total_item"].AsObject();
				var stage = new JsonObject { ["stage"] = i, ["icon_index"] = i % 5, ["is_free"] = k == 0, ["flash_sale_id"] = "tm-" + p.ArkId + "-" + i };
				if (k == 0) stage["coin"] = total["coin"].GetValue<long>() / 10;
				else foreach (string f in new[] { "price", "currency_id", "product_id", "pay_id", "total_item" }) stage[f] = x[f].DeepClone();
				if (k != 0) { stage["coin"] = total["coin"].DeepClone(); stage["vip_point"] = total["vip_point"].DeepClone(); }
				return stage;
			}).ToArray();
		}

		/// <summary>The current stage when the request names it (by stage_id or its flash_sale_id), else null.</summary>
		JsonObject MapStage(Player p, JsonObject d)
		{
			m_mapStage.TryGetValue(p, out int at);
			JsonObject[] stages = MapStages(p);
			if (at >= stages.Length) return null;
			bool named = d["stage_id"] != null ? (int)d["stage_id"] == at && (string)d["campaign_id"] == "tm-" + p.ArkId : (string)d["flash_sale_id"] == (string)stages[at]["flash_sale_id"];
			return named ? stages[at] : null;
		}

		JsonObject TreasureMap(Player p, JsonObject data)
		{
			m_mapStage.TryGetValue(p, out int at);
			JsonArray campaigns = new JsonArray();
			if (at < s_mapStages.Length)
				campaigns.Add(new JsonObject
				{
					["campaign_id"] = "tm-" + p.ArkId, ["map_id"] = "map1", ["stage_id"] = at, ["left_time"] = (int)(DateTime.UtcNow.Date.AddDays(1) - DateTime.UtcNow).TotalSeconds,
					["bg_pic_url"] = new JsonArray(), ["product_content"] = new JsonArray(MapStages(p).Select(x => (JsonNode)x).ToArray()),
				});
			return new JsonObject { ["treasure_map_sale"] = new JsonObject { ["campaigns"] = campaigns } };
		}

		JsonObject MakePassOrder(Player p)
		{
			if (m_passes.ContainsKey(p)) return new JsonObject { ["error"] = "pass held" };
			string orderId = "order-" + p.ArkId + "-" + m_nextOrder++;
			JsonObject product = PassProduct(p);
			m_orders[orderId] = (p, product, false);
			return new JsonObject { ["order_id"] = orderId, ["pay_id"] = product["pay_id"].DeepClone() };
		}

		JsonObject PassCard(Player p, JsonObject data)
		{
			DateTime today = DateTime.UtcNow.Date;
			JsonObject product = PassProduct(p);
			product.Remove("total_item");
			JsonObject reply = new JsonObject
			{
				["enable"] = true, ["collect_count_down_time"] = (int)(today.AddDays(1) - DateTime.UtcNow).TotalSeconds, ["products"] = new JsonArray(product),
			};
			if (m_passes.TryGetValue(p, out var pass) && (today - pass.start).Days >= PassDays) m_passes.Remove(p);
			if (!m_passes.TryGetValue(p, out pass)) return reply;
			long day = product["coin"].GetValue<long>();
			if (pass.paid != today)
			{
				m_passes[p] = pass = (pass.start, today, pass.days + 1);
				p.Coin += day;
				reply["product_item"] = new JsonObject { ["coin"] = day, ["vip_point"] = 0, ["announcement"] = pass.days == 1 };
			}
			reply["buy_status"] = new JsonObject
			{
				["price"] = product["price"].DeepClone(), ["coin"] = day, ["expire_time"] = new DateTimeOffset(pass.start.AddDays(PassDays)).ToUnixTimeSeconds(),
				["vip_level"] = p.VipLevel, ["left_days"] = PassDays - 1 - (today - pass.start).Days, ["total_days"] = PassDays, ["collect_days"] = pass.days,
			};
			return reply;
		}
	}
}
