// Stand-in for the game server (continued): the fish table's skill items and weapon cards ("skill" socket commands)
// and the player's gun skins (FishTable.cs's get_weapon_skins, change_weapon_skin), on the session's player at seat 0. The skill system sends without "sn": the answers go out as pushes.
// sk_icons: the player's stock of each skill item asked for, its price in gems, the VIP level it needs
// ("lock" when the player's is below). sk_lock, sk_violent, sk_freeze, sk_summon, sk_thunder, sk_thunder2:
// one use of the item, or of its price in gems when none is left; status 2 below its VIP level, 1 with
// neither an item nor the gems; a use lasts the skill's seconds ("time"; the freeze's "freeze_time", with the fish it
// stops, "fishes": all on the table; the summon's fish, "fish_data", which it puts on the table). skc_icons: the player's weapon cards of
// each level and the bet each level fires at; skc_electric_switch, skc_drill_switch: equip (taking the cards) or put away.
// skc_electric_hit: the equipped electric cannon's one shot, on the fish its beam hit (the request's "fish" still on the
// table): every one of them is caught. It pays (the card's own odds + the fish's odds) x the level's bet x the cards
// used x the VIP rate; status 1 with no electric card of the request's level equipped.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class StandInServer
	{
		/// <summary>A skill item: its id, its use command, its price in gems, the VIP level it needs and how long a use lasts.</summary>
		public sealed class FishSkill { public int Id, Gems, Vip; public string Cmd; public float Seconds; }

		public readonly List<FishSkill> FishSkills = new List<FishSkill>
		{
			new FishSkill { Id = 30001, Cmd = "sk_lock", Gems = 10, Vip = 0, Seconds = 5 },
			new FishSkill { Id = 30002, Cmd = "sk_violent", Gems = 10, Vip = 0, Seconds = 5 },
			new FishSkill { Id = 30003, Cmd = "sk_freeze", Gems = 10, Vip = 0, Seconds = 5 },
			new FishSkill { Id = 30004, Cmd = "sk_summon", Gems = 10, Vip = 0, Seconds = 5 },
			new FishSkill { Id = 30005, Cmd = "sk_thunder", Gems = 20, Vip = 1, Seconds = 5 },
			new FishSkill { Id = 30006, Cmd = "sk_thunder2", Gems = 30, Vip = 3, Seconds = 5 },
		};
		/// <summary>The fish a summon brings (its type and odds).</summary>
		public int FishSummonType = 0, FishSummonOdds = 10;
		/// <summary>The items a new player has (item id: count), and each player's items.</summary>
		public Dictionary<int, int> FishItemGift = new Dictionary<int, int> { { 30001, 2 }, { 30003, 2 } };
		readonly Dictionary<Player, Dictionary<int, int>> m_fishItems = new Dictionary<Player, Dictionary<int, int>>();

		/// <summary>The player's items (item id: count), given the new player's items on first use.</summary>
		public Dictionary<int, int> FishItems(Player p)
		{
			lock (m_lock)
			{
				if (!m_fishItems.TryGetValue(p, out Dictionary<int, int> items)) m_fishItems[p] = items = new Dictionary<int, int>(FishItemGift);
				return items;
			}
		}

		/// <summary>The table's gun skins and a new player's seconds left of each (-1: for ever, 0: not owned), and each player's skins and equipped gun.</summary>
		public Dictionary<int, int> FishSkinGift = new Dictionary<int, int> { { 50001, -1 }, { 50002, 3 * 86400 }, { 50003, 0 } };
		readonly Dictionary<Player, Dictionary<int, int>> m_fishSkins = new Dictionary<Player, Dictionary<int, int>>();
		readonly Dictionary<Player, int> m_fishWeapon = new Dictionary<Player, int>();

		public Dictionary<int, int> FishSkins(Player p)
		{
			lock (m_lock)
			{
				if (!m_fishSkins.TryGetValue(p, out Dictionary<int, int> skins)) m_fishSkins[p] = skins = new Dictionary<int, int>(FishSkinGift);
				return skins;
			}
		}

		/// <summary>The gun the player has equipped (the first skin until one is changed).</summary>
		public int FishWeapon(Player p) { lock (m_lock) return m_fishWeapon.GetValueOrDefault(p, FishSkinGift.Keys.First()); }

		/// <summary>Weapon cards (31001 electric cannon, 31002 air-strike drill) by level, SS to C, and the bet each level fires at.</summary>
		public static readonly string[] FishCardLevels = { "SS", "S", "A", "B", "C" };
		public int[] FishCardBets = { 10000, 5000, 2000, 1000, 500 };
		/// <summary>The weapon cards a new player has ("id:level": count), and each player's.</summary>
		public Dictionary<string, int> FishCardGift = new Dictionary<string, int> { { "31001:C", 3 } };
		readonly Dictionary<Player, Dictionary<string, int>> m_fishCards = new Dictionary<Player, Dictionary<string, int>>();
		/// <summary>A card's own odds (its base award is these x its bet x the cards used) and the VIP rate's step per VIP level.</summary>
		public int FishCardBaseOdds = 10;
		public double FishCardVipStep = 0.25;
		/// <summary>The card each player has equipped: "id:level" and the cards used.</summary>
		readonly Dictionary<Player, (string Card, int Use)> m_fishCardOn = new Dictionary<Player, (string, int)>();

		public Dictionary<string, int> FishCards(Player p)
		{
			lock (m_lock)
			{
				if (!m_fishCards.TryGetValue(p, out Dictionary<string, int> cards)) m_fishCards[p] = cards = new Dictionary<string, int>(FishCardGift);
				return cards;
			}
		}

		void AddFishSkillHandlers()
		{
			SocketHandlers["skill/skc_icons"] = (s, d) =>
			{
				Dictionary<string, int> cards = FishCards(s.Player);
				JsonArray items = new JsonArray();
				lock (m_lock)
					foreach (JsonNode id in d["icons"] as JsonArray ?? new JsonArray())
						for (int l = 0; l < FishCardLevels.Length; l++)
							items.Add(new JsonObject { ["item_id"] = (int)id, ["level"] = FishCardLevels[l], ["qty"] = cards.GetValueOrDefault((int)id + ":" + FishCardLevels[l]), ["bet"] = FishCardBets[l] });
				return new JsonObject { ["status"] = 0, ["items"] = items };
			};
			// Equipping ("switch" 1) takes the "use" cards of the level and fires at use x the level's bet; status 1 without
			// that many cards. "switch" 0 puts the card away.
			foreach (string card in new[] { "electric", "drill" })
			{
				int id = card == "electric" ? 31001 : 31002;
				SocketHandlers["skill/skc_" + card + "_switch"] = (s, d) =>
				{
					Dictionary<string, int> cards = FishCards(s.Player);
					string level = (string)d["level"] ?? string.Empty;
					int on = (int?)d["switch"] ?? 0, use = Math.Max(1, (int?)d["use"] ?? 1), l = Array.IndexOf(FishCardLevels, level);
					lock (m_lock)
					{
						if (on == 0)
						{
							m_fishCardOn.Remove(s.Player);
							return new JsonObject { ["status"] = 0, ["seat"] = 0, ["switch"] = 0, ["level"] = level };
						}
						if (l < 0 || cards.GetValueOrDefault(id + ":" + level) < use) return new JsonObject { ["status"] = 1, ["seat"] = 0, ["switch"] = 1, ["level"] = level };
						cards[id + ":" + level] -= use;
						m_fishCardOn[s.Player] = (id + ":" + level, use);
						return new JsonObject { ["status"] = 0, ["seat"] = 0, ["switch"] = 1, ["level"] = level, ["use"] = use, ["base_score"] = (double)FishCardBaseOdds * FishCardBets[l] * use, ["wait_time"] = 30 };
					}
				};
			}
			SocketHandlers["skill/skc_electric_hit"] = (s, d) =>
			{
				string level = (string)d["level"] ?? string.Empty;
				lock (m_lock)
				{
					if (!m_fishCardOn.TryGetValue(s.Player, out var on) || on.Card != "31001:" + level) return new JsonObject { ["status"] = 1, ["seat"] = 0, ["level"] = level };
					m_fishCardOn.Remove(s.Player);
					int bet = FishCardBets[Array.IndexOf(FishCardLevels, level)];
					var caught = (d["fish"] as JsonArray ?? new JsonArray()).Select(n => (int)n).Distinct().Where(m_tableFish.ContainsKey).ToList();
					int[] odds = caught.Select(f => m_tableFish[f].Odds).ToArray();
					caught.ForEach(f => m_tableFish.Remove(f));
					double rate = 1 + s.Player.VipLevel * FishCardVipStep, win = (FishCardBaseOdds + odds.Sum()) * (double)bet * on.Use * rate;
					s.Player.Coin += win;
					FishRankRoll();
					FishWins[s.Player] = FishWins.GetValueOrDefault(s.Player) + win;
					return new JsonObject
					{
						["status"] = 0, ["seat"] = 0, ["level"] = level, ["qty"] = FishCards(s.Player)[on.Card], ["credits"] = s.Player.Coin, ["bet"] = bet, ["use"] = on.Use,
						["total_win"] = win, ["vip_rate"] = rate, ["fish_odds"] = odds.Sum(), ["base_odds"] = FishCardBaseOdds,
						["odds"] = new JsonArray(odds.Select(o => (JsonNode)o).ToArray()), ["fish"] = new JsonArray(caught.Select(f => (JsonNode)f).ToArray()),
						["x"] = d["x"]?.DeepClone(), ["y"] = d["y"]?.DeepClone(),
					};
				}
			};
			SocketHandlers["skill/sk_icons"] = (s, d) =>
			{
				Dictionary<int, int> items = FishItems(s.Player);
				JsonArray icons = new JsonArray();
				lock (m_lock)
					foreach (JsonNode id in d["icons"] as JsonArray ?? new JsonArray())
					{
						FishSkill sk = FishSkills.FirstOrDefault(k => k.Id == (int)id);
						if (sk == null) continue;
						icons.Add(new JsonObject
						{
							["item_id"] = sk.Id, ["qty"] = items.GetValueOrDefault(sk.Id), ["test_qty"] = 0, ["gift_qty"] = 0, ["buy"] = sk.Gems,
							["vip"] = sk.Vip, ["lock"] = sk.Vip > s.Player.VipLevel, ["cd"] = 1,
						});
					}
				return new JsonObject { ["status"] = 0, ["items"] = icons };
			};
			foreach (FishSkill skill in FishSkills)
			{
				FishSkill sk = skill;
				SocketHandlers["skill/" + sk.Cmd] = (s, d) =>
				{
					Dictionary<int, int> items = FishItems(s.Player);
					int status = 0;
					lock (m_lock)
					{
						if (sk.Vip > s.Player.VipLevel) status = 2;
						else if (items.GetValueOrDefault(sk.Id) > 0) items[sk.Id]--;
						else if (s.Player.Gem >= sk.Gems) s.Player.Gem -= sk.Gems;
						else status = 1;
						JsonObject reply = new JsonObject { ["status"] = status, ["seat"] = 0, ["time"] = status == 0 ? sk.Seconds : 0, ["gem"] = s.Player.Gem, ["id"] = sk.Id };
						if (sk.Cmd == "sk_summon" && status == 0) // the summoned fish, put on the table (the client places it)
						{
							int id = m_nextFishId++;
							m_tableFish[id] = new TableFish { Data = new JsonObject { ["id"] = id, ["type"] = FishSummonType, ["x"] = 50, ["y"] = 50, ["o"] = 0, ["size"] = 1, ["frame"] = FishFrame() }, Odds = FishSummonOdds };
							reply["fish_data"] = new JsonArray(new JsonObject { ["id"] = id, ["type"] = FishSummonType, ["num"] = 1, ["x"] = 0, ["y"] = 0 });
						}
						if (sk.Cmd == "sk_freeze") // the freeze's time and the fish it stops: every fish on the table
						{
							reply["freeze_time"] = reply["time"].DeepClone();
							reply["fishes"] = new JsonArray(status == 0 ? m_tableFish.Keys.Select(f => (JsonNode)f).ToArray() : new JsonNode[0]);
						}
						return reply;
					}
				};
			}
		}
	}
}
