// Stand-in for the game server's special bonus (SpecialBonusWindow, SpecialBonusCtrl) and its board
// (LittleMarioGameCtrlV2). The lobby's bonus pays SpecialBonusCoin times the player's level once its countdown
// (SpecialBonusCooldown) has run out, and counts a turn; after five turns the board is played instead. Each countdown
// sent is the wait as the game counts it: its count takes a second off at once (SpecialBonusWindow.Count), and only
// GET_SPECIAL_BONUS's reader adds one back; the waits run on Clock (real seconds; a test may give it the game's).
//   GET_USER_SPECIAL_BONUS_INFO -> {sp_bonus_time (turns, 0-5), sp_get_countdown (seconds left, plus one)}
//   GET_SPECIAL_BONUS -> {bonus_amount, balance, sp_bonus_time, sp_get_countdown}; refused (status_id 1) while counting
//        down or after five turns.
// ENTER_MARIO_GAME_V2 lays out the board's prizes from the player's level, START_MARIO_GAME_V2 draws one cell
// once the five turns are done and the countdown has run out, credits its value, clears the turns and starts
// the next countdown (MarioCooldown, shorter with a higher VIP level; sent plus one).
// Scratch cards (SLCtrl/SLCardGameCtrl): BUY_SL_CARD sells what is left of a card's stock, charges its price
// for each card sold and credits each card's prize (its spots showing the card's lucky number: SLHitRate percent of the cards
// have it on a spot, the others on none and pay nothing); the reply's pictures are the card's (as its tile's).
// ENTER_SL_LOBBY lists the cards (SLCardIconData: price, pictures under /pic/, sold out once the stock is gone),
// GET_SPECIFY_SL_CARD_INFO {card_id} gives one card with its info (data: total_card_num left, times, hit_rate,
// prize_structure [{value, number}] from its spot prizes), GET_FREE_SL_CARD_NOTICE has no free card to tell of,
// GET_SL_CARD_NEWS_TICKER each card's latest wins (cards {card_id: {content: ["<nickname> won <prize>", ... the last 5]}}).
// GET_SL_CARD_HISTORY lists the cards (card_history [{card_id, grand_coin (its top spot prize), price, lunched_time,
// lunched_card_num (sold), its pictures}]), GET_SL_CARD_WINNER_LIST {card_id} the players who won on it (winner_list
// [{user_id, nickname, custom_country, third_party_info}]).
// The bag (Items.BagWindowCtrl, BagItemInfo, GameItemManager): GET_BAG_ITEMS lists the player's items (a new bag
// holds coin boxes worth the player's level); USE_ITEM {id, amount} spends that many (refused, status 2, beyond
// what is owned) and pays each one's coins (param[0]); a used-up item leaves the bag. Its skin tab (BagSkinItemsManager): the
// player's gun skins (FishSkills.cs's FishSkins, the fish table's guns), the one every player holds named "default_fish_weapon",
// the others "fish_weapon_<gun>".
//   GET_BAG_SKIN_ITEMS -> {items [{name, equiped, level "C", category "OceanKingWeaponSkin", expired_timestamp (now + the seconds
//        left; 0 for ever)}]}: the owned ones (seconds left not 0).
//   USE_SKIN_ITEM {item_id (a name; empty: the default)} -> as GET_BAG_SKIN_ITEMS, that gun equipped (the fish table's, as
//        change_weapon_skin); refused (status_id 1) for a skin not owned.
// The game centre (GameCenter.GameCenterManager): ENTER_GAME_CENTER -> {game_list [{game_id}]}, the centre's gem games (the
// ones DragonCtrl.GetGameCenterGameSceneName knows), and scratch_lottery {status 1 (open)}, the scratch cards' entrance.
// The fish lobby's fishing boats (FH_FishBoatWindow): two free boats (Nemo, Taco) sail for the player from the first look;
// Nemo arrives after FishBoatSailSeconds, Taco an hour later; an arrived boat's reward (FishBoatCoin) is collected once,
// then it waits on its mission (status 0: Nemo's "shoot" FishBoatMissionShots shots, Taco's "kill" FishBoatMissionCatches
// fish, at the fish tables: weapon/w1 and w2 count them) and, the mission done, sails again.
// A paid boat (boat_type 2, "vip") is on sale for the shop's 4.99 product; bought, it sails FishPaidBoatSails times (each two
// hours more than Nemo's), then is on sale again.
//   GET_FISHING_BOAT_STATUS -> {enable, speed_up_start_time, speed_up_end_time, free_boat_list[{boat_id, reward_id,
//        boat_type (0 Nemo, 1 Taco), status (0 on its mission, 2 sailing, 3 arrived), wait_time (seconds left), mission_type,
//        mission_amount, player_mission_count (the mission's count so far)}], paid_boat_list [the paid boat
//        {boat_id, reward_id, boat_type, status (0 on sale, 2, 3), wait_time, total_reward_times, current_reward_times (sails
//        collected), pay_id, product_id, price, currency_id}]}
//   MAKE_ORDER {event fish_hunter_fishing_boat_sale, flash_sale_id (the boat's id), pay_id} -> an order ({error} while bought);
//        its commit (as the shop's: VIP points, no coins) sets the boat sailing.
//   GET_FISHING_BOAT_INFO {boat_id, pay_type} -> {info, guaranteed_win_list [{named "Coin", amount_min, amount_max}] (the
//        boat's reward), choose_one_win_list [], rare_win_list []}; an unknown boat refused (status_id 1).
//   GET_FISH_REWARD {reason_id 2 (3: the paid boat's), reward_id} -> {reward_data_list[{item_list[{named "Coin", amount}]}], user_info {coin}};
//        refused (status_id 1) while the boat sails.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class StandInServer
	{
		// Board cells: type and base value (times the player's level).
		static readonly object[][] s_marioCells =
		{
			new object[] { "coin", 1000 }, new object[] { "coin", 2000 }, new object[] { "coin", 5000 }, new object[] { "coin", 10000 },
			new object[] { "coin", 1000 }, new object[] { "coin", 3000 }, new object[] { "coin", 20000 }, new object[] { "jackpot", 100000 },
		};
		const int SpecialBonusCoin = 2000, SpecialBonusTurns = 5;
		/// <summary>Seconds from one special bonus to the next, and from a board's draw to the next bonus (at VIP level 1).</summary>
		public int SpecialBonusCooldown = 600, MarioCooldown = 3600;
		/// <summary>The special bonus's and the fishing boats' clock, in seconds.</summary>
		public Func<double> Clock = () => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0;

		// Each player's bonus turns and when the next bonus (or draw) is allowed (Clock's seconds).
		readonly Dictionary<Player, (int turns, double ready)> m_specialBonus = new Dictionary<Player, (int, double)>();

		/// <summary>The turns and the whole seconds still to wait.</summary>
		(int turns, long left) SpecialBonus(Player p)
		{
			var b = m_specialBonus.GetValueOrDefault(p);
			return (b.turns, (long)Math.Ceiling(Math.Max(0, b.ready - Clock())));
		}

		static double MarioValue(Player p, int cell) { return (int)s_marioCells[cell][1] * Math.Max(1, p.Level); }

		long MarioNow() { return (long)Clock(); }

		// Scratch cards on sale: id, price (in its currency), currency, stock when the server starts.
		static readonly object[][] s_slCards = { new object[] { "card_stand01", 1000, "coin", 3 }, new object[] { "card_gem01", 10, "gem", 5 } };
		static readonly int[] s_slSpotPrizes = { 1, 2, 5, 10, 50, 200 }; // times the price
		readonly Dictionary<string, int> m_slSold = new Dictionary<string, int>();
		readonly Dictionary<string, List<string>> m_slNews = new Dictionary<string, List<string>>(); // card id -> its latest wins
		readonly Dictionary<string, List<Player>> m_slWinners = new Dictionary<string, List<Player>>(); // card id -> who won on it

		/// <summary>A card as the scratch cards' lobby lists it.</summary>
		JsonObject SLCard(object[] card)
		{
			string id = (string)card[0];
			bool gem = (string)card[2] == "gem";
			return new JsonObject
			{
				["card_id"] = id, ["background_pic"] = HttpBaseUrl + "/pic/" + id + "_bg.png", ["cover_pic"] = HttpBaseUrl + "/pic/" + id + "_cover.png",
				["logo_pic"] = HttpBaseUrl + "/pic/" + id + "_logo.png", ["sold_out"] = m_slSold.GetValueOrDefault(id) >= (int)card[3], ["is_free"] = false,
				["free_card_to_use"] = false, ["price"] = new JsonObject { ["coin"] = gem ? 0 : (int)card[1], ["gem"] = gem ? (int)card[1] : 0 },
				["type"] = 1, ["layout"] = 1, ["available_to_buy"] = true,
			};
		}

		/// <summary>Percent of the cards that win (their info's hit_rate).</summary>
		public int SLHitRate = 50;

		/// <summary>One card: six spots [number, prize, bingo] of numbers 1-9; each spot showing the lucky number pays its prize. A winning
		/// card (SLHitRate of them) has it on a spot, a losing one on none.</summary>
		JsonObject SLScratch(int price)
		{
			int[] numbers = Enumerable.Range(0, 6).Select(i => m_random.Next(1, 10)).ToArray();
			int[] lose = Enumerable.Range(1, 9).Except(numbers).ToArray();
			int lucky = m_random.Next(100) < SLHitRate ? numbers[m_random.Next(numbers.Length)] : lose[m_random.Next(lose.Length)];
			double prize = 0;
			JsonArray spots = new JsonArray();
			foreach (int number in numbers)
			{
				int spotPrize = s_slSpotPrizes[m_random.Next(s_slSpotPrizes.Length)] * price;
				if (number == lucky) prize += spotPrize;
				spots.Add(new JsonObject { ["0"] = number.ToString(), ["1"] = spotPrize.ToString(), ["2"] = number == lucky });
			}
			string win = prize == 0 ? "none" : prize < 10 * price ? "normal" : prize < 50 * price ? "minor" : prize < 200 * price ? "major" : "grand";
			return new JsonObject { ["lucky_number"] = lucky, ["result"] = spots, ["prize"] = prize, ["win_result"] = win };
		}

		/// <summary>One kind of item in a player's bag; Coin is what each one pays when used.</summary>
		sealed class BagItem { public string Id, Name, Category; public int Amount; public double Coin; }
		readonly Dictionary<Player, List<BagItem>> m_bags = new Dictionary<Player, List<BagItem>>();

		List<BagItem> Bag(Player p)
		{
			if (!m_bags.TryGetValue(p, out var bag))
				m_bags[p] = bag = new List<BagItem>
				{
					new BagItem { Id = "coin_box", Name = "CoinBox", Category = "MysteryBox", Amount = 5, Coin = 1000 * Math.Max(1, p.Level) },
					new BagItem { Id = "coin_bag", Name = "CoinBag", Category = "Common", Amount = 1, Coin = 500 * Math.Max(1, p.Level) },
				};
			return bag;
		}

		/// <summary>A gun skin's name in the bag.</summary>
		string BagSkinName(int gun) => gun == FishSkinGift.Keys.First() ? "default_fish_weapon" : "fish_weapon_" + gun;

		JsonObject BagSkins(Player p)
		{
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			int on = FishWeapon(p);
			return new JsonObject
			{
				["items"] = new JsonArray(FishSkins(p).Where(s => s.Value != 0).Select(s => (JsonNode)new JsonObject
				{
					["name"] = BagSkinName(s.Key), ["equiped"] = s.Key == on, ["level"] = "C", ["category"] = "OceanKingWeaponSkin",
					["expired_timestamp"] = s.Value < 0 ? 0 : now + s.Value,
				}).ToArray()),
			};
		}

		// The treasure map's pictures (its first, middle and end map, TreatureMapWindow), served under /pic/ (after the
		// shop's handlers: AddEventHandlers calls this).
		void AddTreasureMapPictures()
		{
			var treasureMap = CmdHandlers["GET_SALE_GAME_INFO"];
			CmdHandlers["GET_SALE_GAME_INFO"] = (p, d) =>
			{
				JsonObject reply = treasureMap(p, d);
				foreach (JsonNode c in reply["treasure_map_sale"]?["campaigns"] as JsonArray ?? new JsonArray())
					c["bg_pic_url"] = new JsonArray(new[] { "first", "middle", "end" }.Select(m => (JsonNode)(HttpBaseUrl + "/pic/map_" + m + ".png")).ToArray());
				return reply;
			};
		}

		/// <summary>Seconds the first free boat sails (the second an hour more).</summary>
		public int FishBoatSailSeconds = 3600;
		const int FishBoatCoin = 20000;
		static readonly string[] s_boats = { "nemo", "taco" };
		readonly Dictionary<(Player, int), long> m_boatArrival = new Dictionary<(Player, int), long>();
		/// <summary>A free boat's mission (Nemo's shots, Taco's catches) and, for a boat on it, the count so far.</summary>
		public int FishBoatMissionShots = 100, FishBoatMissionCatches = 20;
		static readonly string[] s_boatMissions = { "shoot", "kill" };
		readonly Dictionary<(Player, int), int> m_boatMission = new Dictionary<(Player, int), int>();

		int BoatMissionAmount(int boat) { return boat == 0 ? FishBoatMissionShots : FishBoatMissionCatches; }

		/// <summary>Counts shots or catches at a fish table into the player's boats on that mission; a boat whose mission is done sails.</summary>
		void BoatMissionCount(Player p, string type, int count)
		{
			for (int i = 0; i < s_boats.Length; i++)
			{
				if (s_boatMissions[i] != type || count <= 0 || !m_boatMission.TryGetValue((p, i), out int done)) continue;
				if (done + count < BoatMissionAmount(i)) { m_boatMission[(p, i)] = done + count; continue; }
				m_boatMission.Remove((p, i));
				m_boatArrival.Remove((p, i)); // it sails from now
			}
		}

		/// <summary>The paid boat (its boat_type 2): the shop's 4.99 product buys FishPaidBoatSails sails; the sails collected of the bought ones.</summary>
		const string PaidBoatId = "vip";
		public int FishPaidBoatSails = 3;
		readonly Dictionary<Player, int> m_paidBoatSails = new Dictionary<Player, int>();

		/// <summary>The paid boat as the boat window reads it: on sale (status 0) with its product, or bought: sailing (2) or arrived (3).</summary>
		JsonObject PaidBoat(Player p)
		{
			JsonObject shop = GetProductList(p, new JsonObject())["product_list"][1].AsObject();
			bool bought = m_paidBoatSails.TryGetValue(p, out int sails);
			long left = bought ? BoatLeft(p, s_boats.Length) : 0;
			return new JsonObject
			{
				["boat_id"] = PaidBoatId, ["reward_id"] = PaidBoatId + "-reward", ["boat_type"] = 2, ["status"] = !bought ? 0 : left > 0 ? 2 : 3, ["wait_time"] = left,
				["total_reward_times"] = FishPaidBoatSails, ["current_reward_times"] = sails, ["pay_id"] = shop["pay_id"].DeepClone(),
				["product_id"] = shop["product_id"].DeepClone(), ["price"] = shop["price"].DeepClone(), ["currency_id"] = shop["currency_id"].DeepClone(),
			};
		}

		/// <summary>The paid boat's order (MAKE_ORDER {event fish_hunter_fishing_boat_sale, flash_sale_id = boat_id}), refused while it is
		/// bought; its commit (as the shop's: the product's VIP points, no coins) sets it sailing. Called by AddSaleHandlers, in front of
		/// the shop's deal orders (which take any other flash_sale_id).</summary>
		void AddFishBoatSaleHandlers()
		{
			var makeOrder = CmdHandlers["MAKE_ORDER"];
			CmdHandlers["MAKE_ORDER"] = (p, d) =>
			{
				if (FeatStr(d, "event") != "fish_hunter_fishing_boat_sale") return makeOrder(p, d);
				JsonObject boat = PaidBoat(p);
				if (FeatStr(d, "flash_sale_id") != PaidBoatId || (int)boat["status"] != 0) return new JsonObject { ["error"] = "no boat on sale" };
				string orderId = "order-" + p.ArkId + "-" + m_nextOrder++;
				JsonObject shop = GetProductList(p, new JsonObject())["product_list"][1].AsObject();
				m_orders[orderId] = (p, new JsonObject
				{
					["boat"] = PaidBoatId, ["pay_id"] = boat["pay_id"].DeepClone(), ["product_id"] = boat["product_id"].DeepClone(), ["price"] = boat["price"].DeepClone(),
					["total_item"] = new JsonObject { ["coin"] = 0L, ["vip_point"] = shop["total_item"]["vip_point"].DeepClone(), ["gem"] = 0, ["ticket"] = 0 },
				}, false);
				return new JsonObject { ["order_id"] = orderId, ["pay_id"] = boat["pay_id"].DeepClone() };
			};
			var commit = CmdHandlers["COMMIT_PURCHASE"];
			CmdHandlers["COMMIT_PURCHASE"] = CmdHandlers["COMMIT_RECEIPT"] = (p, d) =>
			{
				JsonObject reply = commit(p, d), product = reply["order_id"] != null ? m_orders[(string)reply["order_id"]].product : null;
				if (product?["boat"] == null) return reply;
				m_paidBoatSails[p] = 0;
				m_boatArrival.Remove((p, s_boats.Length)); // it sails from now
				reply["event"] = "fish_hunter_fishing_boat_sale";
				return reply;
			};
		}

		long BoatLeft(Player p, int boat)
		{
			if (!m_boatArrival.TryGetValue((p, boat), out long at)) m_boatArrival[(p, boat)] = at = MarioNow() + FishBoatSailSeconds + 3600 * boat;
			return Math.Max(0, at - MarioNow());
		}

		/// <summary>The game centre's gem games (GameCenter.GameCenterManager's entrances), in order.</summary>
		public static readonly string[] CentreGames = { "SuperSeven", "Wonderland", "SpinRich" };

		partial void AddMiniGameHandlers()
		{
			CmdHandlers["ENTER_GAME_CENTER"] = (p, d) => new JsonObject
			{
				["game_list"] = new JsonArray(CentreGames.Select(g => (JsonNode)new JsonObject { ["game_id"] = g }).ToArray()),
				["scratch_lottery"] = new JsonObject { ["status"] = 1 },
			};
			CmdHandlers["GET_FISHING_BOAT_STATUS"] = (p, d) => new JsonObject
			{
				["enable"] = true, ["speed_up_start_time"] = 0, ["speed_up_end_time"] = 0, ["paid_boat_list"] = new JsonArray(PaidBoat(p)),
				["free_boat_list"] = new JsonArray(s_boats.Select((b, i) => (JsonNode)new JsonObject
				{
					["boat_id"] = b, ["reward_id"] = b + "-reward", ["boat_type"] = i, ["mission_type"] = s_boatMissions[i], ["mission_amount"] = BoatMissionAmount(i),
					["player_mission_count"] = m_boatMission.GetValueOrDefault((p, i)),
					["status"] = m_boatMission.ContainsKey((p, i)) ? 0 : BoatLeft(p, i) > 0 ? 2 : 3, ["wait_time"] = m_boatMission.ContainsKey((p, i)) ? 0 : BoatLeft(p, i),
				}).ToArray()),
			};
			CmdHandlers["GET_FISHING_BOAT_INFO"] = (p, d) => Array.IndexOf(s_boats, FeatStr(d, "boat_id")) < 0 ? new JsonObject { ["status_id"] = 1 } : new JsonObject
			{
				["info"] = "", ["choose_one_win_list"] = new JsonArray(), ["rare_win_list"] = new JsonArray(),
				["guaranteed_win_list"] = new JsonArray(new JsonObject { ["named"] = "Coin", ["amount_min"] = FishBoatCoin, ["amount_max"] = FishBoatCoin }),
			};
			CmdHandlers["GET_FISH_REWARD"] = (p, d) =>
			{
				int i = Array.IndexOf(s_boats.Append(PaidBoatId).ToArray(), FeatStr(d, "reward_id").Replace("-reward", ""));
				if (i < 0 || i == s_boats.Length && !m_paidBoatSails.ContainsKey(p) || m_boatMission.ContainsKey((p, i)) || BoatLeft(p, i) > 0) return new JsonObject { ["status_id"] = 1, ["error"] = "sailing" };
				m_boatArrival.Remove((p, i));
				if (i < s_boats.Length) m_boatMission[(p, i)] = 0; // a free boat waits on its mission
				if (i == s_boats.Length && ++m_paidBoatSails[p] >= FishPaidBoatSails) m_paidBoatSails.Remove(p); // its sails used: on sale again
				p.Coin += FishBoatCoin;
				return new JsonObject
				{
					["reward_data_list"] = new JsonArray(new JsonObject { ["item_list"] = new JsonArray(new JsonObject { ["named"] = "Coin", ["amount"] = FishBoatCoin }) }),
					["user_info"] = new JsonObject { ["coin"] = p.Coin },
				};
			};
			CmdHandlers["GET_BAG_ITEMS"] = (p, d) => new JsonObject
			{
				["items"] = new JsonArray(Bag(p).Select(i => (JsonNode)new JsonObject
				{
					["id"] = i.Id, ["name"] = i.Name, ["amount"] = i.Amount, ["level"] = "C", ["category"] = i.Category,
					["is_lock"] = false, ["is_new"] = false, ["param"] = new JsonArray(i.Coin.ToString()),
				}).ToArray()),
				["upper_limit"] = 100, ["fh_room_lv_limit"] = FishRoomLvLimit,
			};
			CmdHandlers["USE_ITEM"] = (p, d) =>
			{
				BagItem item = Bag(p).FirstOrDefault(i => i.Id == FeatStr(d, "id"));
				int n = FeatInt(d, "amount");
				if (item == null || n < 1 || n > item.Amount) return new JsonObject { ["status_id"] = 2 };
				item.Amount -= n;
				if (item.Amount == 0) Bag(p).Remove(item);
				p.Coin += n * item.Coin;
				return new JsonObject { ["id"] = item.Id, ["amount"] = item.Amount, ["win_coin"] = n * item.Coin, ["coin"] = p.Coin };
			};
			CmdHandlers["GET_BAG_SKIN_ITEMS"] = (p, d) => BagSkins(p);
			CmdHandlers["USE_SKIN_ITEM"] = (p, d) =>
			{
				string name = FeatStr(d, "item_id");
				int gun = name == "" ? FishSkinGift.Keys.First() : FishSkins(p).Keys.FirstOrDefault(g => BagSkinName(g) == name);
				if (FishSkins(p).GetValueOrDefault(gun) == 0) return new JsonObject { ["status_id"] = 1, ["error"] = "not owned" };
				m_fishWeapon[p] = gun;
				return BagSkins(p);
			};
			// Sells min(amount, stock left); short of the price of those, nothing is sold (error 352).
			CmdHandlers["BUY_SL_CARD"] = (p, d) =>
			{
				object[] card = s_slCards.FirstOrDefault(c => (string)c[0] == FeatStr(d, "card_id"));
				if (card == null || FeatStr(d, "cost_type") != (string)card[2]) return new JsonObject { ["status_id"] = 2 };
				int asked = FeatInt(d, "amount"), price = (int)card[1];
				m_slSold.TryGetValue((string)card[0], out int sold);
				int n = Math.Max(0, Math.Min(asked, (int)card[3] - sold));
				bool gem = (string)card[2] == "gem";
				if ((gem ? p.Gem : p.Coin) < n * price) return new JsonObject { ["status_id"] = 352 };
				m_slSold[(string)card[0]] = sold + n;
				JsonObject[] cards = Enumerable.Range(0, n).Select(i => SLScratch(price)).ToArray();
				double prize = cards.Sum(c => (double)c["prize"]);
				if (gem) p.Gem -= n * price; else p.Coin -= n * price;
				p.Coin += prize;
				if (prize > 0)
				{
					if (!m_slNews.TryGetValue((string)card[0], out List<string> news)) m_slNews[(string)card[0]] = news = new List<string>();
					news.Add(p.Nickname + " won " + prize.ToString("N0"));
					if (news.Count > 5) news.RemoveAt(0);
					if (!m_slWinners.TryGetValue((string)card[0], out List<Player> winners)) m_slWinners[(string)card[0]] = winners = new List<Player>();
					if (!winners.Contains(p)) winners.Add(p);
				}
				JsonObject tile = SLCard(card); // its pictures are the card's
				return new JsonObject
				{
					["card_id"] = (string)card[0], ["user_buy_num"] = asked, ["actually_buy_num"] = n, ["actually_pay"] = new JsonObject { [(string)card[2]] = n * price },
					["total_prize"] = prize, ["background_pic"] = (string)tile["background_pic"], ["cover_pic"] = (string)tile["cover_pic"], ["type"] = 1, ["layout"] = 1,
					["scratch_result"] = new JsonArray(cards), ["stock"] = (int)card[3] - sold - n,
					["sold_out"] = sold + n >= (int)card[3], ["is_free"] = false, ["free_card_to_use"] = false, // the lobby's tile
				};
			};
			CmdHandlers["ENTER_SL_LOBBY"] = (p, d) => new JsonObject { ["cards"] = new JsonArray(s_slCards.Select(c => (JsonNode)SLCard(c)).ToArray()) };
			CmdHandlers["GET_SPECIFY_SL_CARD_INFO"] = (p, d) =>
			{
				object[] card = s_slCards.FirstOrDefault(c => (string)c[0] == FeatStr(d, "card_id"));
				if (card == null) return new JsonObject { ["status_id"] = 2 };
				long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
				JsonObject reply = SLCard(card);
				reply["data"] = new JsonObject
				{
					["card_id"] = (string)card[0], ["total_card_num"] = (int)card[3] - m_slSold.GetValueOrDefault((string)card[0]), ["start_time"] = now - 86400,
					["end_time"] = now + 86400, ["hit_rate"] = SLHitRate, ["how_to_play"] = "Scratch the spots showing the lucky number.",
					["prize_structure"] = new JsonArray(s_slSpotPrizes.Reverse().Select(x => (JsonNode)new JsonObject { ["value"] = x * (int)card[1], ["number"] = (int)card[3] }).ToArray()),
				};
				return reply;
			};
			CmdHandlers["GET_FREE_SL_CARD_NOTICE"] = (p, d) => new JsonObject { ["has_notice"] = false };
			CmdHandlers["GET_SL_CARD_NEWS_TICKER"] = (p, d) => new JsonObject
			{
				["cards"] = new JsonObject(m_slNews.Select(x => KeyValuePair.Create(x.Key, (JsonNode)new JsonObject { ["content"] = new JsonArray(x.Value.Select(l => (JsonNode)l).ToArray()) }))),
				["frequency"] = 60,
			};
			CmdHandlers["GET_SL_CARD_HISTORY"] = (p, d) => new JsonObject
			{
				["card_history"] = new JsonArray(s_slCards.Select(c =>
				{
					JsonObject card = SLCard(c);
					return (JsonNode)new JsonObject
					{
						["card_id"] = (string)c[0], ["grand_coin"] = s_slSpotPrizes.Max() * (int)c[1], ["price"] = card["price"].DeepClone(),
						["lunched_time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 86400, ["lunched_card_num"] = m_slSold.GetValueOrDefault((string)c[0]),
						["logo_pic"] = (string)card["logo_pic"], ["background_pic"] = (string)card["background_pic"], ["cover_pic"] = (string)card["cover_pic"],
					};
				}).ToArray()),
			};
			CmdHandlers["GET_SL_CARD_WINNER_LIST"] = (p, d) => new JsonObject
			{
				["winner_list"] = new JsonArray(m_slWinners.GetValueOrDefault(FeatStr(d, "card_id"), new List<Player>()).Select(w => (JsonNode)new JsonObject
				{
					["user_id"] = w.ArkId, ["nickname"] = w.Nickname, ["custom_country"] = w.Country, ["third_party_info"] = ThirdParty(w),
				}).ToArray()),
			};
			CmdHandlers["GET_USER_SPECIAL_BONUS_INFO"] = (p, d) =>
			{
				var b = SpecialBonus(p);
				return new JsonObject { ["sp_bonus_time"] = b.turns, ["sp_get_countdown"] = b.left > 0 ? b.left + 1 : 0 };
			};
			CmdHandlers["GET_SPECIAL_BONUS"] = (p, d) =>
			{
				var b = SpecialBonus(p);
				if (b.left > 0 || b.turns >= SpecialBonusTurns) return new JsonObject { ["status_id"] = 1, ["error"] = "not yet" };
				double bonus = SpecialBonusCoin * Math.Max(1, p.Level);
				p.Coin += bonus;
				// The wait ends a moment before the countdown sent, so the claim the game sends itself when its count ends is taken.
				m_specialBonus[p] = (b.turns + 1, Clock() + SpecialBonusCooldown - 0.5);
				return new JsonObject { ["bonus_amount"] = bonus, ["balance"] = p.Coin, ["sp_bonus_time"] = b.turns + 1, ["sp_get_countdown"] = SpecialBonusCooldown };
			};
			CmdHandlers["ENTER_MARIO_GAME_V2"] = (p, d) => new JsonObject
			{
				["guess_game"] = false,
				["prize_list"] = new JsonArray(s_marioCells.Select((c, i) => (JsonNode)new JsonObject { ["type"] = (string)c[0], ["value"] = MarioValue(p, i), ["color"] = 0 }).ToArray()),
			};
			CmdHandlers["START_MARIO_GAME_V2"] = (p, d) =>
			{
				// A refusal carries no data: the game takes an empty reply as a failed draw.
				var b = SpecialBonus(p);
				if (b.turns < SpecialBonusTurns || b.left > 0) return new JsonObject { ["status_id"] = 1 };
				int cell = m_random.Next(s_marioCells.Length);
				double win = MarioValue(p, cell);
				p.Coin += win;
				int cooldown = MarioCooldown / Math.Max(1, p.VipLevel);
				m_specialBonus[p] = (0, Clock() + cooldown);
				return new JsonObject
				{
					["win_symbol_idx"] = new JsonArray(cell), ["win_coin"] = win, ["win_gem"] = 0, ["win_ticket"] = 0,
					["jackpot_win"] = (string)s_marioCells[cell][0] == "jackpot" ? win : 0, ["extra_coin_by_friends"] = 0, ["friend_count"] = 0,
					["guess_game"] = false, ["sp_get_countdown"] = cooldown + 1, ["balance"] = p.Coin,
				};
			};
		}
	}
}
