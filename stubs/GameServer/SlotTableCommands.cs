// Stand-in for the game server's slot table (the "together" system of the social server): the six seats a slot machine
// shows beside its reels, with emoji and gifts between the players seated there.
//   HTTP /cmd/together (replies {status 0, data}, not the game's envelope):
//     GetFriendList -> data: the player's friends' ark ids.
//     GetFriendTable {friend_list} -> data: the ids of the slot tables those friends sit at.
//   Socket (the lobby socket; table/connect as for any table):
//     table/any with an empty type (the slot table's; the fish tables name theirs) seats the player at the first slot
//     table with a free seat ("S1", "S2", ...), table/join {id} of a slot table at that one (status -1 when it is
//     full or unknown) -> {status 0, table_id}; then every player at the table gets the push together/seats_info
//     {table_id, seats{"0".."5": {user_id, extra_data{nickname, game_level, vip_level, third_party_info,
//     custom_country}, gift_data{gift id: expire time}} or null}, expire_time}. A player whose socket has closed
//     (or who sits at another table since) has left his seat at the next change.
//     together/update_gift_list -> {status 0, gift_list[{id, item_name, currency, price, priority, display_sec}]}.
//     together/update_emoticons -> {status 0}.
//     together/send_emoticon {type, id} -> the others at the table get together/send_emoticon {user_id, type, id}.
//     together/send_gift {receive[], item_type} -> takes the gift's price (coins) per receiver seated at the table
//       -> {status 0, receive (those), user_info{coin, gem}}, and the others get together/send_gift {send, receive,
//       item_type}; the gift shows on each receiver (gift_data) for its display time. Status -8 when the coins
//       don't cover it, -2 for an unknown gift or no receiver at the table.
//     together/notice_user_status {trigger_user, win_status} -> the others get it as together/notice_user_status.
//     together/pause_game, proceed_game -> {status 0}; the others get it with the player's user_id.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class StandInServer
	{
		public const int SlotTableSeats = 6;

		/// <summary>The slot table's gifts: id, name, price in coins, priority, display seconds.</summary>
		public static readonly (int Id, string Name, double Price, int Priority, int Seconds)[] TableGifts = { (1, "Rose", 100, 1, 5), (2, "Cake", 500, 2, 10) };

		sealed class SlotTable { public string Id; public Session[] Seats = new Session[SlotTableSeats]; public Dictionary<Player, Dictionary<int, long>> Gifts = new Dictionary<Player, Dictionary<int, long>>(); }
		readonly List<SlotTable> m_slotTables = new List<SlotTable>();

		void AddSlotTableHandlers()
		{
			Func<Session, JsonObject, JsonObject> any = SocketHandlers.TryGetValue("table/any", out var a) ? a : null, join = SocketHandlers.TryGetValue("table/join", out var j) ? j : null;
			SocketHandlers["table/any"] = (s, d) => d["type"] != null && (string)d["type"] == string.Empty ? SeatAtSlotTable(s, null)
				: any != null ? any(s, d) : SeatAt(s, "T1");
			SocketHandlers["table/join"] = (s, d) => ((string)d["id"] ?? string.Empty).StartsWith("S") ? SeatAtSlotTable(s, (string)d["id"])
				: join != null ? join(s, d) : SeatAt(s, (string)d["id"] ?? "T1");
			SocketHandlers["together/update_gift_list"] = (s, d) => new JsonObject
			{
				["status"] = 0, ["version"] = "1",
				["gift_list"] = new JsonArray(TableGifts.Select(g => (JsonNode)new JsonObject
				{
					["id"] = g.Id, ["item_name"] = g.Name, ["currency"] = "coin", ["price"] = g.Price, ["priority"] = g.Priority, ["display_sec"] = g.Seconds,
				}).ToArray()),
			};
			SocketHandlers["together/update_emoticons"] = (s, d) => new JsonObject { ["status"] = 0 };
			SocketHandlers["together/send_emoticon"] = (s, d) =>
			{
				TellTable(s, "send_emoticon", new JsonObject { ["user_id"] = s.Player.ArkId, ["type"] = (string)d["type"], ["id"] = (string)d["id"] });
				return new JsonObject { ["status"] = 0 };
			};
			SocketHandlers["together/send_gift"] = SendTableGift;
			SocketHandlers["together/notice_user_status"] = (s, d) =>
			{
				TellTable(s, "notice_user_status", new JsonObject { ["trigger_user"] = (string)d["trigger_user"], ["win_status"] = (string)d["win_status"] });
				return new JsonObject { ["status"] = 0 };
			};
			foreach (string cmd in new[] { "pause_game", "proceed_game" })
				SocketHandlers["together/" + cmd] = (s, d) =>
				{
					TellTable(s, cmd, new JsonObject { ["user_id"] = s.Player.ArkId });
					return new JsonObject { ["status"] = 0 };
				};
		}

		JsonObject SeatAt(Session s, string table)
		{
			lock (m_lock) s.Player.TableId = table;
			return new JsonObject { ["status"] = 0, ["table_id"] = table };
		}

		/// <summary>The together system's HTTP commands: the player's friends and the slot tables they sit at.</summary>
		JsonObject Together(Player p, string cmd, JsonObject data)
		{
			lock (m_lock)
			{
				List<Player> friends = m_byArkId.Values.Where(x => x != p && Friends(p, x)).ToList();
				if (cmd == "GetFriendList") return new JsonObject { ["status"] = 0, ["data"] = new JsonArray(friends.Select(f => (JsonNode)f.ArkId).ToArray()) };
				if (cmd == "GetFriendTable")
					return new JsonObject { ["status"] = 0, ["data"] = new JsonArray(m_slotTables.Where(t => Seated(t).Any(x => friends.Contains(x.Player))).Select(t => (JsonNode)t.Id).ToArray()) };
				return new JsonObject { ["status"] = -1 };
			}
		}

		/// <summary>The table's players still there: their socket open and not seated elsewhere since.</summary>
		static IEnumerable<Session> Seated(SlotTable t) { return t.Seats.Where(x => x != null && x.Player.TableId == t.Id); }

		SlotTable TableOf(Session s) { return m_slotTables.FirstOrDefault(t => t.Seats.Contains(s) && s.Player.TableId == t.Id); }

		/// <summary>Seats the player at that slot table (or the first with a free seat) and tells the table who sits where.</summary>
		JsonObject SeatAtSlotTable(Session s, string id)
		{
			SlotTable table;
			lock (m_lock)
			{
				foreach (SlotTable t in m_slotTables)
					for (int i = 0; i < SlotTableSeats; i++) if (t.Seats[i] != null && (t.Seats[i] == s || t.Seats[i].Player.TableId != t.Id)) t.Seats[i] = null;
				table = id != null ? m_slotTables.FirstOrDefault(t => t.Id == id) : m_slotTables.FirstOrDefault(t => t.Seats.Contains(null));
				if (id == null && table == null) m_slotTables.Add(table = new SlotTable { Id = "S" + (m_slotTables.Count + 1) });
				if (table == null || !table.Seats.Contains(null)) return new JsonObject { ["status"] = -1, ["msg"] = "no seat" };
				table.Seats[Array.IndexOf(table.Seats, null)] = s;
				s.Player.TableId = table.Id;
			}
			TellSeats(table);
			return new JsonObject { ["status"] = 0, ["table_id"] = table.Id };
		}

		void TellSeats(SlotTable t)
		{
			JsonObject seats = new JsonObject();
			List<Session> to;
			lock (m_lock)
			{
				long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
				for (int i = 0; i < SlotTableSeats; i++)
				{
					Session x = t.Seats[i];
					if (x == null || x.Player.TableId != t.Id) { seats[i.ToString()] = null; continue; }
					Player p = x.Player;
					JsonObject gifts = new JsonObject();
					if (t.Gifts.TryGetValue(p, out var own)) foreach (var g in own.Where(g => g.Value > now)) gifts[g.Key.ToString()] = g.Value;
					seats[i.ToString()] = new JsonObject
					{
						["user_id"] = p.ArkId, ["gift_data"] = gifts,
						["extra_data"] = new JsonObject { ["nickname"] = p.Nickname, ["game_level"] = p.Level, ["vip_level"] = p.VipLevel, ["third_party_info"] = ThirdParty(p), ["custom_country"] = p.Country },
					};
				}
				to = Seated(t).ToList();
			}
			foreach (Session x in to) Push(x, "together", "seats_info", new JsonObject { ["table_id"] = t.Id, ["seats"] = seats.DeepClone(), ["expire_time"] = 300 });
		}

		/// <summary>Pushes to the others at the player's slot table.</summary>
		void TellTable(Session s, string cmd, JsonObject data)
		{
			List<Session> to;
			lock (m_lock)
			{
				SlotTable t = TableOf(s);
				to = t == null ? new List<Session>() : Seated(t).Where(x => x != s).ToList();
			}
			foreach (Session x in to) Push(x, "together", cmd, (JsonObject)data.DeepClone());
		}

		JsonObject SendTableGift(Session s, JsonObject d)
		{
			int id = int.TryParse((string)d["item_type"] ?? string.Empty, out int n) ? n : -1;
			var gift = TableGifts.FirstOrDefault(g => g.Id == id);
			JsonArray receive = new JsonArray();
			lock (m_lock)
			{
				SlotTable t = TableOf(s);
				List<Player> to = t == null ? new List<Player>() : Seated(t).Where(x => x != s && (d["receive"] as JsonArray ?? new JsonArray()).Any(r => (string)r == x.Player.ArkId)).Select(x => x.Player).ToList();
				if (gift.Id == 0 || to.Count == 0) return new JsonObject { ["status"] = -2 };
				if (s.Player.Coin < gift.Price * to.Count) return new JsonObject { ["status"] = -8 };
				s.Player.Coin -= gift.Price * to.Count;
				long until = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + gift.Seconds;
				foreach (Player p in to)
				{
					if (!t.Gifts.ContainsKey(p)) t.Gifts[p] = new Dictionary<int, long>();
					t.Gifts[p][gift.Id] = until;
					receive.Add(p.ArkId);
				}
			}
			TellTable(s, "send_gift", new JsonObject { ["send"] = s.Player.ArkId, ["receive"] = receive.DeepClone(), ["item_type"] = id });
			return new JsonObject { ["status"] = 0, ["receive"] = receive, ["user_info"] = new JsonObject { ["coin"] = s.Player.Coin, ["gem"] = s.Player.Gem } };
		}
	}
}
