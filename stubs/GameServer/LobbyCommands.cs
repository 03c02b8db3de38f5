// The lobby's commands of the game-server stand-in: the lobby's start-up windows, the daily dice bonus and the shop's orders.
//   ENTER_MAIN_LOBBY's loading_order (LoadingOrder): DAILY_BONUS while not rolled today, TUTORIAL (the beginner's guide)
//        for a player with no exp yet, then GROUP_COMPETITION (the running race's announcement) for a player on a team of
//        the group competition (EventCommands' Cheer: joined on first asking); new_daily_bonus: true (the dice bonus).
//   ENTER_HRC_LOBBY (the lobby's high-roller icon) -> the high-roller lobby: ENTER_MAIN_LOBBY's reply (the same machines).
//   FORCE_LOGOUT_ALL_DEVICE (the settings' log-out of all devices) -> drops the player's ark token, so every device's
//        session ends (its next request: invalid token): {success true}.
//   GET_DAILY_SICBO_INFO -> {enable (not rolled today), point_multiple (by level), day_count (login
//        streak), extra_bonus[7] (gift days), login_day_odds[7], special_award[6] (triple odds per face),
//        vip_bonus_odds[] (per VIP level, %)}
//   PLAY_DAILY_SICBO {pay_type} -> three dice; basic_award = point_multiple * sum (a triple: * its
//        special_award), login_bonus and vip_level_bonus are % of it, total_award their sum (credited),
//        sicbo_result[3], extra_bonus[] (gifts), day_count, user_info. Once a day: again, status 700 (already rolled).
//   GET_REWARD_AD_INFO {type} -> {<type>: {ad_enable, left_num, reward_coin}}: the offer is on, none taken (no ad ever
//        loads, so none is ever watched).
//   MAKE_ORDER {pay_id, product_id} -> {order_id} for a product of GET_PRODUCT_LIST.
//   COMMIT_PURCHASE / COMMIT_RECEIPT {order_id?, receipt} -> credits the order's total_item once, for a
//        receipt of that order: {total_item, user_info, event}; otherwise {error} and nothing credited.
//   PUSH_MSG {user_id, msg} -> a message to that player's mailbox ({error} for no such player).
//   PULL_MAILBOX {start_idx} -> {mail_list: one entry per sender from start_idx, newest first: user_id,
//        nickname, game_level, custom_country, msg (the last), timestamp, unread, index,
//        send_msg_enable, third_party_info{type, id}}
//   PULL_MSG {user_id} -> {msg_list: the talk with that player: msg, timestamp, is_self}; marks it read.
//   DELETE_MSG {contact_id} -> drops the talk with that player from the mailbox.
//   GET_JP_INFO {game_id} -> {vip_limit, can_jackpot (the player's VIP level reaches it), jp_info: a linked
//        GRAND pool per slot game {game_id, jp_type, jp_frame, linking_id, jp_coin (seed by lines, grown by
//        the spins played), jp_event: the first game MUST_HIT {must_hit_by}, the others LIMIT (end_time)},
//        ingame_jp: the last game's own INGAME pool}
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class StandInServer
	{
		static readonly int[] s_loginDayOdds = { 0, 10, 20, 30, 40, 50, 100 };
		static readonly int[] s_giftDays = { 0, 0, 1, 0, 0, 0, 1 };
		static readonly int[] s_tripleOdds = { 10, 12, 14, 16, 18, 30 };

		readonly Dictionary<Player, DateTime> m_sicboDay = new Dictionary<Player, DateTime>();
		readonly Dictionary<string, (Player player, JsonObject product, bool paid)> m_orders = new Dictionary<string, (Player, JsonObject, bool)>();
		int m_nextOrder = 1;
		readonly List<(Player from, Player to, string msg, long time, bool read)> m_mails = new List<(Player, Player, string, long, bool)>();

		partial void AddLobbyHandlers()
		{
			CmdHandlers["ENTER_HRC_LOBBY"] = EnterMainLobby;
			CmdHandlers["FORCE_LOGOUT_ALL_DEVICE"] = (p, d) => { p.ArkToken = null; return new JsonObject { ["success"] = true }; };
			CmdHandlers["GET_DAILY_SICBO_INFO"] = DailySicboInfo;
			CmdHandlers["PLAY_DAILY_SICBO"] = PlayDailySicbo;
			CmdHandlers["GET_REWARD_AD_INFO"] = (p, d) => new JsonObject
			{
				[(string)d["type"] ?? "video"] = new JsonObject { ["ad_enable"] = true, ["left_num"] = 5, ["reward_coin"] = PointMultiple(p) * 10 },
			};
			CmdHandlers["MAKE_ORDER"] = MakeOrder;
			CmdHandlers["COMMIT_PURCHASE"] = CommitPurchase;
			CmdHandlers["COMMIT_RECEIPT"] = CommitPurchase;
			CmdHandlers["PUSH_MSG"] = PushMsg;
			CmdHandlers["PULL_MAILBOX"] = PullMailBox;
			CmdHandlers["PULL_MSG"] = PullMsg;
			CmdHandlers["GET_JP_INFO"] = JackpotInfo;
			CmdHandlers["DELETE_MSG"] = (p, d) => { m_mails.RemoveAll(m => m.to == p && m.from.ArkId == (string)d["contact_id"]); return new JsonObject(); };
		}

		static int PointMultiple(Player p) { return 100 * p.Level; }

		bool RolledToday(Player p)
		{
			DateTime last;
			return m_sicboDay.TryGetValue(p, out last) && last == DateTime.UtcNow.Date;
		}

		/// <summary>The windows the lobby opens on entering, in order (ENTER_MAIN_LOBBY's loading_order).</summary>
		JsonArray LoadingOrder(Player p)
		{
			JsonArray order = new JsonArray();
			if (!RolledToday(p)) order.Add("DAILY_BONUS");
			if (p.Exp == 0) order.Add("TUTORIAL");
			if (m_cheers.ContainsKey(p)) order.Add("GROUP_COMPETITION"); // the group competition runs each day (GET_GROUP_COMPETITION_RANK)
			return order;
		}

		static int[] VipBonusOdds() { return Enumerable.Range(0, 10).Select(v => v * 10).ToArray(); }

		static JsonArray Ints(IEnumerable<int> values) { return new JsonArray(values.Select(v => (JsonNode)v).ToArray()); }

		int DayCount(Player p)
		{
			// The streak counts the days since the account was made (the stand-in keeps no login history).
			return (int)((DateTimeOffset.UtcNow.ToUnixTimeSeconds() - p.CreateTime) / 86400) + 1;
		}

		JsonObject DailySicboInfo(Player p, JsonObject data)
		{
			return new JsonObject
			{
				["enable"] = !RolledToday(p), ["point_multiple"] = PointMultiple(p), ["day_count"] = DayCount(p),
				["extra_bonus"] = Ints(s_giftDays), ["login_day_odds"] = Ints(s_loginDayOdds),
				["special_award"] = Ints(s_tripleOdds), ["vip_bonus_odds"] = Ints(VipBonusOdds()),
			};
		}

		JsonObject PlayDailySicbo(Player p, JsonObject data)
		{
			if (RolledToday(p))
				return new JsonObject { ["status_id"] = 700, ["error"] = "already rolled today", ["user_info"] = UserStatus(p) };
			m_sicboDay[p] = DateTime.UtcNow.Date;
			int[] dice = { m_random.Next(1, 7), m_random.Next(1, 7), m_random.Next(1, 7) };
			bool triple = dice[0] == dice[1] && dice[1] == dice[2];
			int basic = PointMultiple(p) * (triple ? s_tripleOdds[dice[0] - 1] : dice.Sum());
			int day = DayCount(p);
			int login = basic * s_loginDayOdds[Math.Min(day, 7) - 1] / 100;
			int vip = basic * VipBonusOdds()[Math.Min(p.VipLevel, 9)] / 100;
			int total = basic + login + vip;
			p.Coin += total;
			JsonArray gifts = new JsonArray();
			if (s_giftDays[(day - 1) % 7] != 0) gifts.Add(new JsonObject { ["item_type"] = "coin", ["amount"] = PointMultiple(p) * 10 });
			return new JsonObject
			{
				["basic_award"] = basic, ["login_bonus"] = login, ["vip_level_bonus"] = vip, ["total_award"] = total,
				["sicbo_result"] = Ints(dice), ["extra_bonus"] = gifts, ["day_count"] = day, ["user_info"] = UserStatus(p),
			};
		}

		JsonObject MakeOrder(Player p, JsonObject data)
		{
			string payId = (string)data["pay_id"];
			JsonObject product = GetProductList(p, data)["product_list"].AsArray().Select(x => x.AsObject()).FirstOrDefault(x => (string)x["pay_id"] == payId);
			if (product == null) return new JsonObject { ["error"] = "no product " + payId };
			string orderId = "order-" + p.ArkId + "-" + m_nextOrder++;
			m_orders[orderId] = (p, product, false);
			return new JsonObject { ["order_id"] = orderId, ["pay_id"] = payId };
		}

		/// <summary>
		/// Credits an order once, only for its own player and a receipt naming it.
		/// </summary>
		JsonObject CommitPurchase(Player p, JsonObject data)
		{
			JsonObject receipt;
			try { receipt = JsonNode.Parse((string)data["receipt"] ?? "null") as JsonObject; }
			catch (System.Text.Json.JsonException) { receipt = null; }
			string orderId = receipt != null ? (string)receipt["order_id"] : null;
			if (orderId == null || (data["order_id"] != null && (string)data["order_id"] != orderId)
				|| !m_orders.TryGetValue(orderId, out var order) || order.player != p || order.paid)
				return new JsonObject { ["error"] = "receipt not accepted", ["user_info"] = UserStatus(p) };
			m_orders[orderId] = (p, order.product, true);
			JsonObject total = order.product["total_item"].AsObject();
			p.Coin += total["coin"].GetValue<long>();
			p.VipPoint += (int)total["vip_point"];
			while (p.VipPoint >= p.VipLevel * 550) p.VipLevel++;
			return new JsonObject { ["order_id"] = orderId, ["event"] = string.Empty, ["total_item"] = total.DeepClone(), ["user_info"] = UserStatus(p) };
		}

		JsonObject PushMsg(Player p, JsonObject data)
		{
			Player to;
			string msg = (string)data["msg"];
			if (!m_byArkId.TryGetValue((string)data["user_id"] ?? string.Empty, out to) || to == p || string.IsNullOrEmpty(msg))
				return new JsonObject { ["error"] = "no such player" };
			m_mails.Add((p, to, msg, DateTimeOffset.UtcNow.ToUnixTimeSeconds(), false));
			return new JsonObject();
		}

		JsonObject PullMailBox(Player p, JsonObject data)
		{
			int start = data["start_idx"] != null ? (int)data["start_idx"] : 0;
			JsonArray list = new JsonArray();
			var threads = m_mails.Where(m => m.to == p).GroupBy(m => m.from).OrderByDescending(g => g.Max(m => m.time)).ToList();
			for (int i = start; i < threads.Count; i++)
			{
				Player from = threads[i].Key;
				var last = threads[i].Last();
				list.Add(new JsonObject
				{
					["user_id"] = from.ArkId, ["nickname"] = from.Nickname, ["game_level"] = from.Level, ["custom_country"] = from.Country,
					["msg"] = last.msg, ["timestamp"] = last.time, ["unread"] = threads[i].Count(m => !m.read), ["index"] = i,
					["send_msg_enable"] = 1, ["third_party_info"] = ThirdParty(from),
				});
			}
			return new JsonObject { ["mail_list"] = list };
		}

		JsonObject PullMsg(Player p, JsonObject data)
		{
			string other = (string)data["user_id"];
			JsonArray list = new JsonArray();
			for (int i = 0; i < m_mails.Count; i++)
			{
				var m = m_mails[i];
				bool mine = m.from == p && m.to.ArkId == other;
				if (!mine && !(m.to == p && m.from.ArkId == other)) continue;
				if (!mine) m_mails[i] = (m.from, m.to, m.msg, m.time, true);
				list.Add(new JsonObject { ["msg"] = m.msg, ["timestamp"] = m.time, ["is_self"] = mine });
			}
			return new JsonObject { ["msg_list"] = list };
		}

		JsonObject JackpotInfo(Player p, JsonObject data)
		{
			const int vipLimit = 1;
			long end = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600;
			int spins = m_byArkId.Values.Sum(x => x.Spins);
			JsonArray linked = new JsonArray();
			for (int i = 0; i < s_games.Length; i++)
			{
				long coin = 20000L * int.Parse(s_games[i][2]) + 500L * spins;
				linked.Add(new JsonObject
				{
					["game_id"] = s_games[i][0], ["jp_type"] = "grand", ["jp_frame"] = "default", ["linking_id"] = "link_" + s_games[i][1], ["jp_coin"] = coin,
					["jp_event"] = i == 0 ? new JsonObject { ["event"] = "must_hit", ["must_hit_by"] = coin * 2 } : new JsonObject { ["event"] = "limit" },
					["end_time"] = end,
				});
			}
			string last = s_games[s_games.Length - 1][0];
			return new JsonObject
			{
				["vip_limit"] = vipLimit, ["can_jackpot"] = p.VipLevel >= vipLimit, ["jp_info"] = linked,
				["ingame_jp"] = new JsonArray(new JsonObject { ["game_id"] = last, ["jp_type"] = "ingame", ["jp_frame"] = "golden_reel", ["jp_coin"] = 1000L * int.Parse(s_games[s_games.Length - 1][2]) }),
			};
		}
	}
}
