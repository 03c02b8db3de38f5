// The social commands of the game-server stand-in: friends, gem-to-coin gifts between them, profiles.
// A friend code is the player's ark id (8 digits).
//   GET_FRIENDS -> {user_max_friend (40 + 10 per VIP level), user_friend_count (friends),
//        occupy_friend_space_count (friends and requests both ways), max_friend_space, friend_list: the
//        friends (status 2) and the requests to the player (status 1), in the order they were made:
//        friend_id, nickname, game_level, status, third_party_info{type, id}}
//   GET_RANDOM_USER -> {user_list: the other players that are no friends and not asked either way, the newest
//        RandomUsers: nickname, game_level, user_id, third_party_info}, user_friend_count, user_max_friend (as GET_FRIENDS)
//        (the add-friend page)
//   ADD_FRIEND {id_code} -> a request to that player: {error_msg ("" sent), reach_add_limit (no space left)}
//   ACCEPT_FRIEND {friend_id, is_accepted} -> answers that player's request: {friend_id, is_accepted};
//        status 1 for no such request.
//   DELETE_FRIEND {friend_id} -> ends the friendship (status 1 for no such friend).
//   GET_USER_DISPLAY_INFO {user_id} -> that player's profile (user_id "" for no such player); friend_state
//        -1 none, 0 a request to the asker, 1 friends, 3 asked by the asker, 4 the asker himself; ticket (his PK tickets), total_spin_times,
//        total_win_amount and max_win_amount (his slot spins, all-time slot wins and best single win: SlotWon);
//        send_gift_enable: friends and no gift to him today.
//        The asker's own profile has rename_status {enable 1, cost_gem (RenameCost: the first rename free, then
//        RenameGems), next_reset_time 0}; every profile has birth_status (LobbyGiftCommands' BirthStatus).
//   SET_USER_DISPLAY_COUNTRY {country} -> the asker's shown country (Player.Country, his profile's and user_info's
//        custom_country) set to that key of the flag config (FlagConfig, /config/flag.sc): {custom_country, user_info};
//        status 2103 for a key not in it.
//   CHANGE_USER_NICKNAME {nickname, cost_gem} -> renames the asker, taking the cost: {nickname, user_info}; status 2101
//        for an empty name, 2102 for a cost other than RenameCost, 2001 for too few gems.
//   GET_GIFT_INFO {type, receiver_id} -> {enable (friends), reach_person_limit (a gift to him today),
//        reach_total_limit (GiftsPerDay sent today), vip_limit, default_msg, user_info{gem}, items: item_id,
//        gem_cost, coin_sent (CoinsPerGem a gem)}
//   SEND_GIFT {receiver_id, item_id, msg, type} -> takes the gems, puts the gift in his box: {result 1, gem_cost,
//        reach_person_limit, reach_total_limit (after this gift), user_info{gem}};
//        status 1 for not enough gems, no such item or a gift he may not get.
//   PULL_GIFT_BOX {type[]} -> {gift_list: the gifts of those types not collected yet, newest first: gift_id,
//        user_id, nickname, msg, coin_receive, timestamp, new_tag, can_collect, type, custom_country,
//        third_party_info}
//   COLLECT_GIFT {gift_id} -> credits a gift of his once: {result (1 credited, 0 not), gift_id, user_info{coin}}
//   GET_RED_ENVELOPE {trigger_user, win_type} -> a seat mate's big/mega/super win offers the asker one envelope of
//        RedEnvelopeCoins for that win: {available (another player, such a win), type "free_gift", trigger_user, value,
//        ad_avalible false (ads never load)}
//   GET_SOCIAL_NOTICE -> the lobby's red dots: {gift_count (gifts not collected), msg_count (unread messages),
//        friend_notice (a request to the player waits), daily_mission_uncollect_count (daily mission rewards earned, not
//        collected), daily_mission_unfinish_count (daily missions not done), achievement_notice (an achievement reached,
//        its reward not collected)}
//   GET_FREE_RED_ENVELOPE {ad_watched, value} -> grabs the asker's oldest envelope of that value once: {value,
//        user_info{coin}}; status 1 for none left.
//   SHARE_COUPON (SlotCommands.cs) -> as there; a coupon shared offers each friend of the sharer a hundredth of its big win.
//   GET_COUPON_LIST {ark_id} -> {coupon_list: the coupons the asker's friends shared that he has not collected: coupon_id,
//        name (the sharer's nickname), content and share_coin (its coins), coupon_type 0, game_id, friend_code, symbol_id 0,
//        third_party{type, id, pic_url}}; GET_SOCIAL_NOTICE's coupon_count counts them.
//   COLLECT_COUPON {coupon_id} -> credits such a coupon once: {coin (its coins; 0 for a coupon not his to collect or
//        collected), coupon_id, user_balance}
//   The friends window's member tab (the recommend program): RecommendCommands.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class StandInServer
	{
		sealed class FriendLink { public Player From, To; public bool Accepted; }
		sealed class Gift { public int Id; public Player From, To; public string Msg, Type; public double Coin; public long Time; public bool Collected; }

		public const double CoinsPerGem = 1000;
		public const int GiftsPerDay = 5, RandomUsers = 10, RenameGems = 100;
		static readonly int[] s_giftGems = { 10, 50, 100 };
		readonly List<FriendLink> m_friendLinks = new List<FriendLink>();
		readonly List<Gift> m_gifts = new List<Gift>();
		readonly Dictionary<Player, int> m_renames = new Dictionary<Player, int>();
		/// <summary>The flag config (FlagCtrl.InitFlagData's text): the countries a player may show, keyed by country (the game's src/Config/flag.sc).</summary>
		public static readonly byte[] FlagConfig = ReadResource("flag.sc");

		static byte[] ReadResource(string name)
		{
			using (var stream = typeof(StandInServer).Assembly.GetManifestResourceStream(name))
			using (var bytes = new System.IO.MemoryStream()) { stream.CopyTo(bytes); return bytes.ToArray(); }
		}

		static readonly Dictionary<string, double> s_redEnvelopeCoins = new Dictionary<string, double> { ["big_win"] = 1000, ["mega_win"] = 2000, ["super_win"] = 5000 };
		readonly List<(Player To, double Value)> m_redEnvelopes = new List<(Player, double)>();

		sealed class SharedCoupon { public string Id, GameId; public Player From; public double Coins; public HashSet<Player> Collected = new HashSet<Player>(); }
		readonly List<SharedCoupon> m_sharedCoupons = new List<SharedCoupon>();

		IEnumerable<SharedCoupon> CouponsFor(Player p) { return m_sharedCoupons.Where(c => Friends(p, c.From) && !c.Collected.Contains(p)); }

		partial void AddSocialHandlers()
		{
			CmdHandlers["GET_FRIENDS"] = GetFriends;
			CmdHandlers["GET_RANDOM_USER"] = (p, d) => new JsonObject
			{
				["user_list"] = new JsonArray(m_byArkId.Values.Where(u => u != p && !m_friendLinks.Any(l => Link(l, p, u.ArkId))).Reverse().Take(RandomUsers)
					.Select(u => (JsonNode)new JsonObject { ["nickname"] = u.Nickname, ["game_level"] = u.Level, ["user_id"] = u.ArkId, ["third_party_info"] = ThirdParty(u) }).ToArray()),
				["user_friend_count"] = m_friendLinks.Count(l => l.Accepted && (l.From == p || l.To == p)), ["user_max_friend"] = MaxFriends(p),
			};
			CmdHandlers["ADD_FRIEND"] = AddFriend;
			CmdHandlers["ACCEPT_FRIEND"] = AcceptFriend;
			CmdHandlers["DELETE_FRIEND"] = (p, d) => m_friendLinks.RemoveAll(l => l.Accepted && Link(l, p, (string)d["friend_id"])) > 0 ? new JsonObject() : Refuse("not a friend");
			CmdHandlers["GET_USER_DISPLAY_INFO"] = UserDisplayInfo;
			CmdHandlers["CHANGE_USER_NICKNAME"] = ChangeNickname;
			CmdHandlers["SET_USER_DISPLAY_COUNTRY"] = (p, d) =>
			{
				string country = (string)d["country"] ?? string.Empty;
				if (!JsonNode.Parse(FlagConfig).AsObject().ContainsKey(country)) return new JsonObject { ["status_id"] = 2103, ["error"] = "no such country" };
				p.Country = country;
				return new JsonObject { ["custom_country"] = country, ["user_info"] = UserStatus(p) };
			};
			CmdHandlers["GET_GIFT_INFO"] = GiftInfo;
			CmdHandlers["SEND_GIFT"] = SendGift;
			CmdHandlers["PULL_GIFT_BOX"] = PullGiftBox;
			CmdHandlers["COLLECT_GIFT"] = CollectGift;
			CmdHandlers["GET_RED_ENVELOPE"] = GetRedEnvelope;
			CmdHandlers["GET_FREE_RED_ENVELOPE"] = GrabRedEnvelope;
			CmdHandlers["GET_SOCIAL_NOTICE"] = (p, d) => new JsonObject
			{
				["gift_count"] = m_gifts.Count(g => g.To == p && !g.Collected), ["msg_count"] = m_mails.Count(m => m.to == p && !m.read),
				["friend_notice"] = m_friendLinks.Any(l => l.To == p && !l.Accepted), ["coupon_count"] = CouponsFor(p).Count(),
				["daily_mission_uncollect_count"] = Enumerable.Range(1, s_dailyRewards.Length).Count(n => DailyRewardStatus(p, n) == 1),
				["daily_mission_unfinish_count"] = Enumerable.Range(0, s_missions.Length).Count(i => !DailyMissionDone(p, i)),
				["achievement_notice"] = AchievementsReached(p).Any(r => !r.collected),
			};
			var share = CmdHandlers["SHARE_COUPON"];
			CmdHandlers["SHARE_COUPON"] = (p, d) =>
			{
				JsonObject reply = share(p, d);
				if (reply["status_id"] == null) m_sharedCoupons.Add(new SharedCoupon { Id = (string)d["coupon_id"], GameId = p.GameId ?? string.Empty, From = p, Coins = Math.Floor(m_coupons[(string)d["coupon_id"]].win / 100) });
				return reply;
			};
			CmdHandlers["GET_COUPON_LIST"] = (p, d) => new JsonObject
			{
				["coupon_list"] = new JsonArray(CouponsFor(p).Select(c => (JsonNode)new JsonObject
				{
					["coupon_id"] = c.Id, ["name"] = c.From.Nickname, ["content"] = c.Coins, ["share_coin"] = c.Coins, ["coupon_type"] = 0,
					["game_id"] = c.GameId, ["friend_code"] = c.From.ArkId, ["symbol_id"] = 0,
					["third_party"] = new JsonObject { ["type"] = c.From.FromType ?? "guest", ["id"] = c.From.FromId ?? string.Empty, ["pic_url"] = string.Empty },
				}).ToArray()),
			};
			CmdHandlers["COLLECT_COUPON"] = (p, d) =>
			{
				string id = (string)d["coupon_id"] ?? string.Empty;
				SharedCoupon coupon = CouponsFor(p).FirstOrDefault(c => c.Id == id);
				if (coupon != null)
				{
					coupon.Collected.Add(p);
					p.Coin += coupon.Coins;
				}
				return new JsonObject { ["coin"] = coupon != null ? coupon.Coins : 0, ["coupon_id"] = id, ["user_balance"] = p.Coin };
			};
			AddRecommendHandlers(); // the friends window's member tab (RecommendCommands.cs)
		}

		/// <summary>Another player, a device account of that nickname (as made by its own login).</summary>
		public Player AddPlayer(string nickname)
		{
			Player p = NewPlayer("device", Guid.NewGuid().ToString("N"), null);
			p.Nickname = nickname;
			return p;
		}

		static JsonObject Refuse(string error) { return new JsonObject { ["status_id"] = 1, ["error"] = error }; }

		static bool Link(FriendLink l, Player p, string other) { return (l.From == p && l.To.ArkId == other) || (l.To == p && l.From.ArkId == other); }

		static int MaxFriends(Player p) { return 40 + 10 * p.VipLevel; }

		static JsonObject ThirdParty(Player p) { return new JsonObject { ["type"] = p.FromType ?? "guest", ["id"] = p.FromId ?? string.Empty }; }

		static bool Today(long time) { return DateTimeOffset.FromUnixTimeSeconds(time).UtcDateTime.Date == DateTime.UtcNow.Date; }

		bool Friends(Player p, Player other) { return m_friendLinks.Any(l => l.Accepted && Link(l, p, other.ArkId)); }

		JsonObject GetFriends(Player p, JsonObject data)
		{
			JsonArray list = new JsonArray();
			foreach (FriendLink l in m_friendLinks.Where(l => l.To == p || (l.From == p && l.Accepted)))
			{
				Player other = l.From == p ? l.To : l.From;
				list.Add(new JsonObject
				{
					["friend_id"] = other.ArkId, ["nickname"] = other.Nickname, ["game_level"] = other.Level,
					["status"] = l.Accepted ? 2 : 1, ["third_party_info"] = ThirdParty(other),
				});
			}
			return new JsonObject
			{
				["user_max_friend"] = MaxFriends(p), ["user_friend_count"] = m_friendLinks.Count(l => l.Accepted && (l.From == p || l.To == p)),
				["occupy_friend_space_count"] = m_friendLinks.Count(l => l.From == p || l.To == p), ["max_friend_space"] = MaxFriends(p),
				["friend_list"] = list,
			};
		}

		JsonObject AddFriend(Player p, JsonObject data)
		{
			Player to;
			if (!m_byArkId.TryGetValue((string)data["id_code"] ?? string.Empty, out to) || to == p)
				return new JsonObject { ["error_msg"] = "no such player", ["reach_add_limit"] = false };
			if (m_friendLinks.Any(l => Link(l, p, to.ArkId)))
				return new JsonObject { ["error_msg"] = "already asked", ["reach_add_limit"] = false };
			if (m_friendLinks.Count(l => l.From == p || l.To == p) >= MaxFriends(p))
				return new JsonObject { ["error_msg"] = string.Empty, ["reach_add_limit"] = true };
			m_friendLinks.Add(new FriendLink { From = p, To = to });
			return new JsonObject { ["error_msg"] = string.Empty, ["reach_add_limit"] = false };
		}

		JsonObject AcceptFriend(Player p, JsonObject data)
		{
			string from = (string)data["friend_id"];
			bool accept = data["is_accepted"] != null && (bool)data["is_accepted"];
			FriendLink link = m_friendLinks.FirstOrDefault(l => l.To == p && !l.Accepted && l.From.ArkId == from);
			if (link == null) return Refuse("no such request");
			if (accept) link.Accepted = true;
			else m_friendLinks.Remove(link);
			return new JsonObject { ["friend_id"] = from, ["is_accepted"] = accept };
		}

		JsonObject UserDisplayInfo(Player p, JsonObject data)
		{
			Player u;
			string id = (string)data["user_id"] ?? string.Empty;
			if (int.TryParse(id, out int number)) id = number.ToString("D8"); // the fish table's id is the ark id as a number
			if (!m_byArkId.TryGetValue(id, out u)) return new JsonObject { ["user_id"] = string.Empty };
			FriendLink link = m_friendLinks.FirstOrDefault(l => Link(l, p, u.ArkId));
			int state = u == p ? 4 : link == null ? -1 : link.Accepted ? 1 : link.To == p ? 0 : 3;
			JsonObject info = UserStatus(u);
			info["ticket"] = Feature(u).Ticket; // his PK tickets
			info["total_spin_times"] = u.Spins;
			lock (m_rankScores) // his all-time slot wins and best single win (SlotWon)
			{
				info["total_win_amount"] = m_rankScores.TryGetValue("Total/TotalWin", out Dictionary<Player, double> won) ? won.GetValueOrDefault(u) : 0;
				info["max_win_amount"] = m_rankScores.TryGetValue("Total/SingleWin", out Dictionary<Player, double> best) ? best.GetValueOrDefault(u) : 0;
			}
			info["friend_state"] = state;
			info["last_visit_date"] = u.CreateTime;
			info["third_party_info"] = ThirdParty(u);
			info["send_gift_enable"] = state == 1 && !m_gifts.Any(g => g.From == p && g.To == u && Today(g.Time));
			info["send_msg_enable"] = 1;
			if (u == p) info["rename_status"] = new JsonObject { ["enable"] = 1, ["cost_gem"] = RenameCost(p), ["next_reset_time"] = 0 };
			info["birth_status"] = BirthStatus(u, u == p);
			return info;
		}

		int RenameCost(Player p) { return m_renames.ContainsKey(p) ? RenameGems : 0; }

		JsonObject ChangeNickname(Player p, JsonObject data)
		{
			string name = ((string)data["nickname"] ?? string.Empty).Trim();
			int cost = RenameCost(p);
			if (name.Length == 0) return new JsonObject { ["status_id"] = 2101, ["error"] = "empty name" };
			if ((int?)data["cost_gem"] != cost) return new JsonObject { ["status_id"] = 2102, ["error"] = "cost expired" };
			if (p.Gem < cost) return new JsonObject { ["status_id"] = 2001, ["error"] = "gem not enough" };
			p.Gem -= cost;
			p.Nickname = name;
			m_renames[p] = m_renames.TryGetValue(p, out int n) ? n + 1 : 1;
			return new JsonObject { ["nickname"] = name, ["user_info"] = UserStatus(p) };
		}

		JsonObject GiftInfo(Player p, JsonObject data)
		{
			Player to;
			m_byArkId.TryGetValue((string)data["receiver_id"] ?? string.Empty, out to);
			JsonArray items = new JsonArray();
			foreach (int gems in s_giftGems)
				items.Add(new JsonObject { ["item_id"] = "gem_" + gems, ["gem_cost"] = gems, ["coin_sent"] = gems * CoinsPerGem });
			return new JsonObject
			{
				["enable"] = to != null && Friends(p, to),
				["reach_person_limit"] = m_gifts.Any(g => g.From == p && g.To == to && Today(g.Time)),
				["reach_total_limit"] = m_gifts.Count(g => g.From == p && Today(g.Time)) >= GiftsPerDay,
				["vip_limit"] = 1, ["default_msg"] = "A gift for you!", ["user_info"] = new JsonObject { ["gem"] = p.Gem }, ["items"] = items,
			};
		}

		JsonObject SendGift(Player p, JsonObject data)
		{
			Player to;
			JsonObject info = GiftInfo(p, data);
			string item = (string)data["item_id"] ?? string.Empty;
			int gems = s_giftGems.FirstOrDefault(g => "gem_" + g == item);
			if (!m_byArkId.TryGetValue((string)data["receiver_id"] ?? string.Empty, out to) || !(bool)info["enable"]
				|| (bool)info["reach_person_limit"] || (bool)info["reach_total_limit"])
				return Refuse("no gift to this player");
			if (gems == 0 || p.Gem < gems) return Refuse("not enough gems");
			p.Gem -= gems;
			m_gifts.Add(new Gift
			{
				Id = m_gifts.Count + 1, From = p, To = to, Msg = (string)data["msg"] ?? string.Empty, Type = (string)data["type"] ?? string.Empty,
				Coin = gems * CoinsPerGem, Time = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
			});
			info = GiftInfo(p, data);
			return new JsonObject
			{
				["result"] = 1, ["gem_cost"] = gems, ["reach_person_limit"] = info["reach_person_limit"].DeepClone(),
				["reach_total_limit"] = info["reach_total_limit"].DeepClone(), ["user_info"] = new JsonObject { ["gem"] = p.Gem },
			};
		}

		JsonObject PullGiftBox(Player p, JsonObject data)
		{
			var types = (data["type"] as JsonArray ?? new JsonArray()).Select(t => (string)t).ToList();
			JsonArray list = new JsonArray();
			foreach (Gift g in m_gifts.Where(g => g.To == p && !g.Collected && types.Contains(g.Type)).OrderByDescending(g => g.Id))
				list.Add(new JsonObject
				{
					["gift_id"] = g.Id.ToString(), ["user_id"] = g.From.ArkId, ["nickname"] = g.From.Nickname, ["msg"] = g.Msg,
					["coin_receive"] = g.Coin, ["timestamp"] = g.Time, ["new_tag"] = Today(g.Time), ["can_collect"] = true,
					["type"] = g.Type, ["custom_country"] = g.From.Country, ["third_party_info"] = ThirdParty(g.From),
				});
			return new JsonObject { ["gift_list"] = list };
		}

		JsonObject CollectGift(Player p, JsonObject data)
		{
			string id = (string)data["gift_id"];
			Gift gift = m_gifts.FirstOrDefault(g => g.To == p && !g.Collected && g.Id.ToString() == id);
			if (gift != null)
			{
				gift.Collected = true;
				p.Coin += gift.Coin;
			}
			return new JsonObject { ["result"] = gift != null ? 1 : 0, ["gift_id"] = id, ["user_info"] = new JsonObject { ["coin"] = p.Coin } };
		}

		JsonObject GetRedEnvelope(Player p, JsonObject data)
		{
			Player from;
			double value = 0;
			string user = (string)data["trigger_user"] ?? string.Empty;
			bool available = m_byArkId.TryGetValue(user, out from) && from != p && s_redEnvelopeCoins.TryGetValue((string)data["win_type"] ?? string.Empty, out value);
			if (available) m_redEnvelopes.Add((p, value));
			return new JsonObject { ["available"] = available, ["type"] = "free_gift", ["trigger_user"] = user, ["value"] = available ? value : 0, ["ad_avalible"] = false };
		}

		JsonObject GrabRedEnvelope(Player p, JsonObject data)
		{
			int i = m_redEnvelopes.FindIndex(e => e.To == p && e.Value == (double)data["value"]);
			if (i < 0) return Refuse("no red envelope");
			double value = m_redEnvelopes[i].Value;
			m_redEnvelopes.RemoveAt(i);
			p.Coin += value;
			return new JsonObject { ["value"] = value, ["user_info"] = new JsonObject { ["coin"] = p.Coin } };
		}
	}
}
