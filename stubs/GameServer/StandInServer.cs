// Stand-in for the game server: Ark accounts, game/store commands, the table lookup and the
// table socket, on 127.0.0.1 with in-memory state.
//
// HTTP (HttpBaseUrl = "http://127.0.0.1:<port>"):
//   GET  /services/region/detect      -> {"country":"US","ip":"127.0.0.1","region":"US"}
//   GET  /config/args.sc, args_cn.sc   -> one JSON object (the format DownloadConfig reads): the
//        ArgsCtrl.InitData keys (cmd_time, resend_*, errormsg_times_max, achievement_update_rate and
//        achievement_save_rate (AchievementCommands), max_vp_point (the VIP table's last point, HudCommands), ...), the StatusCtrl keys
//        (maintenance false) and the addresses "server_url", "cn_server_url", "social_server_url",
//        "cn_social_server_url" (all HttpBaseUrl), "backup_host_urls" [HttpBaseUrl],
//        "asset_config": "asset.sc".
//   GET  /config/asset.sc              -> {"bundle_url": HttpBaseUrl + "/bundle", "assets": [{id, type, kb,
//        files: [{name, md5}]}]}, one asset per entry of Bundles (file name from BundleFiles or the name);
//        GET /bundle/<file> -> its bytes. GET /pic/<name> -> a blank picture (a sale's picture).
//   GET  /config/flag.sc               -> the flag config (SocialCommands' FlagConfig: src/Config/flag.sc).
//   FailNext > 0: that many next requests get HTTP 503 (an outage).
//   POST /ark/login    from_type, from_id, from_token, device_id
//                      -> {ark_id, ark_token, auto_id, from_id, from_token, is_new, block (Player.Blocked)}
//   POST /ark/bind     ark_id, ark_token, from_type, from_id, from_token -> {auto_id, invite_code}
//   POST /ark/register account, password, device_id -> {registerStatus: 0 new, 1 exists}
//   POST /cmd/<sys>    ark_id, ark_token, cmd, sn, data (base64 of the JSON), sign (hex
//                      HMAC-SHA1 of that base64 text with SignKey)
//        game/store/log -> {"status":{"id":0,"msg":"OK"},"data":{...}}
//        table|pktable connect/table -> {"status":0,"url":"127.0.0.1:<SocketPort>"}; tables -> {"status":0,"tables":[["127.0.0.1:<port>/<id>",n]]}
//   Forms are application/x-www-form-urlencoded. A bad ark token answers {"ark_status":"invalid_token"},
//   a sign-in type without an SDK {"ark_status":"third_party"}.
// Socket (SocketPort): plain TCP with one message per line, or a WebSocket (HTTP upgrade on the
// same port) with one text frame per message; ver1 = base64 of the UTF-8 JSON, ver2 = raw JSON.
//   Request {"cmd","data","sys","sn"}; reply {"ret":cmd,"sn","sys","data"}. The first message is
//   auth {ark_id, ark_token} -> data.status 0. "any"/"new"/"join" seat the player, "alive" needs no
//   reply; other commands go to SocketHandlers["sys/cmd"] or get {"status":0}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
	public sealed partial class StandInServer : IDisposable
	{
		/// <summary>
		/// One account: its Ark identity, session and game state.
		/// </summary>
		public sealed class Player
		{
			public string ArkId, ArkToken, FromType, FromId, FromToken, Cookie, TableId;
			public double Coin = 100000, Gem = 0;
			public int Level = 1, Exp = 0, VipLevel = 1, VipPoint = 0, Spins = 0;
			public string Nickname = string.Empty, GameId = string.Empty, Country = "US";
			public long CreateTime;
			public bool Blocked;
		}

		/// <summary>
		/// A socket client: the player it authenticated as and a way to send it a message.
		/// </summary>
		public sealed class Session
		{
			public Player Player;
			public Action<JsonObject> Send;
		}

		/// <summary>
		/// HMAC key the game signs command data with (BaseFunc_Crypt's key as shipped).
		/// </summary>
		public string SignKey = "YOUR_SIGN_KEY";

		/// <summary>
		/// Game/store command handlers keyed by command name: (player, request data) -> reply data.
		/// </summary>
		public readonly Dictionary<string, Func<Player, JsonObject, JsonObject>> CmdHandlers = new Dictionary<string, Func<Player, JsonObject, JsonObject>>();

		/// <summary>
		/// Socket command handlers keyed by "sys/cmd": (session, request data) -> reply data.
		/// </summary>
		public readonly Dictionary<string, Func<Session, JsonObject, JsonObject>> SocketHandlers = new Dictionary<string, Func<Session, JsonObject, JsonObject>>();

		/// <summary>
		/// Bundles the catalogue lists and /bundle/ serves: name -> (AstData type name, bytes).
		/// </summary>
		public readonly Dictionary<string, (string Type, byte[] Data)> Bundles = new Dictionary<string, (string Type, byte[] Data)>();

		/// <summary>
		/// The file a bundle is listed and served as, where it is not the bundle's name (name -> file name).
		/// </summary>
		public readonly Dictionary<string, string> BundleFiles = new Dictionary<string, string>();

		/// <summary>
		/// How many of the next HTTP requests to refuse with 503.
		/// </summary>
		public int FailNext;

		public string HttpBaseUrl { get; private set; }
		public int SocketPort { get; private set; }

		readonly object m_lock = new object();
		readonly Dictionary<string, Player> m_byArkId = new Dictionary<string, Player>();
		readonly Dictionary<string, Player> m_byFrom = new Dictionary<string, Player>();
		readonly Dictionary<string, string> m_accounts = new Dictionary<string, string>();
		readonly List<TcpClient> m_clients = new List<TcpClient>();
		int m_Reading; // socket reads whose messages are not yet handled

		/// <summary>
		/// True while a message sent to the table socket is unread or being handled (the test and start hosts let the
		/// game's clock wait for it).
		/// </summary>
		public bool Busy
		{
			get
			{
				if (Volatile.Read(ref m_Reading) > 0) return true;
				lock (m_clients) return m_clients.Any(c => { try { return c.Available > 0; } catch (Exception) { return false; } });
			}
		}
		readonly Random m_random = new Random();
		HttpListener m_http;
		TcpListener m_socket;
		int m_nextArkId = 1; // small ids keep ArkSocketClient.getSN exact (it packs the ark id into 10 bits); written as 8 digits, the
		                     // friend code the game shows (settings, profile) and the add-friend search takes (SearchPlayerMessageWindow)

		public StandInServer()
		{
			CmdHandlers["LOGIN"] = Login;
			CmdHandlers["BIND_LOGIN"] = Login;
			CmdHandlers["ENTER_MAIN_LOBBY"] = EnterMainLobby;
			CmdHandlers["GET_PRODUCT_LIST"] = GetProductList;
			CmdHandlers["START_GAME"] = StartGame;
			CmdHandlers["SPIN"] = Spin;
			CmdHandlers["ECHO"] = (p, d) => new JsonObject();
			CmdHandlers["GET_ARK_USER_DATA"] = GetArkUserData;
			AddFishHandlers();
			AddSlotHandlers();
			AddLobbyHandlers();
			AddFeatureHandlers();
			AddGenericSlotHandlers();
			AddMiniGameHandlers();
			AddFishLobbyHandlers();
			AddSocialHandlers();
			AddShopHandlers();
			AddEventHandlers();
			AddTournamentHandlers();
			AddHudHandlers();
			AddMiniJackpotHandlers();
			AddSaleHandlers();
		}

		/// <summary>
		/// The fish tables' socket commands, written in another file of this class
		/// (SocketHandlers["game/enter_game"] = ...).
		/// </summary>
		partial void AddFishHandlers();

		/// <summary>
		/// The slot machines' commands (START_GAME_EX, SPIN_EX, ...), written in another file of this
		/// class (CmdHandlers["SPIN_EX"] = ...).
		/// </summary>
		partial void AddSlotHandlers();

		/// <summary>
		/// The lobby's windows (daily bonus, shop, mail, friends, VIP ...), in another file of this class.
		/// </summary>
		partial void AddLobbyHandlers();

		/// <summary>
		/// Tournaments, event pages and mini games, in another file of this class.
		/// </summary>
		partial void AddFeatureHandlers();

		/// <summary>
		/// The older slot framework's game blocks and the generic games (GG_*), in another file of this class.
		/// </summary>
		partial void AddGenericSlotHandlers();
		partial void AddMiniGameHandlers();
		partial void AddFishLobbyHandlers();
		partial void AddSocialHandlers();
		partial void AddShopHandlers();
		partial void AddEventHandlers();
		partial void AddTournamentHandlers();
		partial void AddHudHandlers();
		partial void AddMiniJackpotHandlers();

		public void Start()
		{
			m_socket = new TcpListener(IPAddress.Loopback, 0);
			m_socket.Start();
			SocketPort = ((IPEndPoint)m_socket.LocalEndpoint).Port;
			for (int tries = 0; m_http == null; tries++)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				int port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				HttpListener http = new HttpListener();
				http.Prefixes.Add("http://127.0.0.1:" + port + "/");
				try
				{
					http.Start();
					m_http = http;
					HttpBaseUrl = "http://127.0.0.1:" + port;
				}
				catch (HttpListenerException)
				{
					if (tries > 10) throw;
				}
			}
			Task.Run(HttpLoop);
			Task.Run(SocketLoop);
		}

		public void Dispose()
		{
			try { m_http?.Close(); } catch (Exception) { }
			try { m_socket?.Stop(); } catch (Exception) { }
			lock (m_clients)
			{
				foreach (TcpClient c in m_clients) c.Close();
				m_clients.Clear();
			}
		}

		public Player FindPlayer(string arkId)
		{
			lock (m_lock) { return m_byArkId.TryGetValue(arkId ?? string.Empty, out Player p) ? p : null; }
		}

		#region HTTP
		async Task HttpLoop()
		{
			while (m_http.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = await m_http.GetContextAsync(); }
				catch (Exception) { return; }
				_ = Task.Run(() => Serve(ctx));
			}
		}

		void Serve(HttpListenerContext ctx)
		{
			string body;
			byte[] raw = null;
			int code = 200;
			try
			{
				string path = ctx.Request.Url.AbsolutePath.TrimEnd('/');
				Dictionary<string, string> form = ReadForm(ctx.Request);
				JsonNode reply;
				bool outage;
				lock (m_lock) { outage = FailNext > 0; if (outage) FailNext--; }
				if (outage)
				{
					code = 503;
					reply = new JsonObject { ["error"] = "unavailable" };
				}
				else if (path.StartsWith("/bundle/"))
				{
					lock (m_lock)
					{
						string file = Uri.UnescapeDataString(path.Substring(8));
						if (Bundles.TryGetValue(BundleFiles.FirstOrDefault(f => f.Value == file).Key ?? file, out var bundle)) raw = bundle.Data;
						else code = 404;
					}
					reply = new JsonObject { ["error"] = "not found" };
				}
				else if (path.StartsWith("/pic/")) { raw = BlankPicture; reply = new JsonObject(); }
				else if (path.EndsWith("/services/region/detect"))
					reply = new JsonObject { ["country"] = "US", ["ip"] = "127.0.0.1", ["region"] = "US" };
				else if (path.EndsWith("/config/flag.sc")) { raw = FlagConfig; reply = new JsonObject(); }
				else if (path.EndsWith("/config/asset.sc"))
					reply = AssetCatalogue();
				else if (path.StartsWith("/config/"))
					reply = Config();
				else if (path.StartsWith("/ark/"))
					reply = Ark(path.Substring(5), form);
				else if (path.StartsWith("/cmd/"))
					reply = Command(path.Substring(5), form);
				else
				{
					code = 404;
					reply = new JsonObject { ["error"] = "not found" };
				}
				body = reply.ToJsonString();
			}
			catch (Exception e)
			{
				code = 500;
				body = new JsonObject { ["error"] = e.Message }.ToJsonString();
			}
			try
			{
				byte[] bytes = raw ?? Encoding.UTF8.GetBytes(body);
				ctx.Response.StatusCode = code;
				ctx.Response.ContentType = raw != null ? "application/octet-stream" : "application/json; charset=utf-8";
				ctx.Response.ContentLength64 = bytes.Length;
				ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
				ctx.Response.Close();
			}
			catch (Exception) { }
		}

		static Dictionary<string, string> ReadForm(HttpListenerRequest request)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			string text = request.Url.Query.TrimStart('?');
			if (request.HasEntityBody)
			{
				using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
					text = text.Length > 0 ? text + "&" + reader.ReadToEnd() : reader.ReadToEnd();
			}
			foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				string key = Uri.UnescapeDataString((eq < 0 ? pair : pair.Substring(0, eq)).Replace('+', ' '));
				form[key] = eq < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
			}
			return form;
		}

		static string Field(Dictionary<string, string> form, string key)
		{
			return form.TryGetValue(key, out string v) ? v : string.Empty;
		}

		JsonObject Config()
		{
			return new JsonObject
			{
				["server_url"] = HttpBaseUrl,
				["cn_server_url"] = HttpBaseUrl,
				["social_server_url"] = HttpBaseUrl,
				["cn_social_server_url"] = HttpBaseUrl,
				["backup_host_urls"] = new JsonArray(HttpBaseUrl),
				["asset_config"] = "asset.sc",
				["maintenance"] = false,
				["cmd_time"] = 10,
				["show_net_status_during"] = 3,
				["resend1st_during_base"] = 0.5, ["resend1st_during_extra_max"] = 0.5,
				["resend2nd_during_base"] = 1, ["resend2nd_during_extra_max"] = 1,
				["resend_during_base"] = 2, ["resend_during_extra_max"] = 2,
				["resend_times_max"] = 3, ["resend_total_during_max"] = 45,
				["resend_ncube_during"] = 0.1, ["resend_ncube_during_max"] = 20,
				["errormsg_times_max"] = 3, ["ban_cmd_fail_threshold"] = 4,
				["achievement_update_rate"] = AchievementUpdateRate, ["achievement_save_rate"] = AchievementSaveRate,
				["max_vp_point"] = 6 * VipLevelPoints, ["jackpot_winner_hud_staytime"] = JackpotWinnerHudStayTime,
				["no_show_logo_area"] = new JsonArray(), ["is_ingame_community_open_android"] = true,
			};
		}

		/// <summary>
		/// The bundle catalogue (AstHandler's format), one single-file asset per bundle.
		/// </summary>
		JsonObject AssetCatalogue()
		{
			JsonArray assets = new JsonArray();
			lock (m_lock)
			{
				foreach (var b in Bundles)
				{
					string md5 = string.Concat(MD5.HashData(b.Value.Data).Select(x => x.ToString("x2")));
					assets.Add(new JsonObject
					{
						["id"] = b.Key, ["type"] = b.Value.Type, ["kb"] = b.Value.Data.Length / 1024f,
						["files"] = new JsonArray(new JsonObject { ["name"] = BundleFiles.TryGetValue(b.Key, out string file) ? file : b.Key, ["md5"] = md5 }),
					});
				}
			}
			return new JsonObject { ["bundle_url"] = HttpBaseUrl + "/bundle", ["assets"] = assets };
		}
		#endregion

		#region Ark accounts
		JsonNode Ark(string action, Dictionary<string, string> form)
		{
			lock (m_lock)
			{
				string fromType = Field(form, "from_type"), fromId = Field(form, "from_id"), fromToken = Field(form, "from_token");
				switch (action)
				{
					case "login":
					{
						Player p;
						bool isNew = false;
						if (fromType == "guest")
						{
							// A guest signs in again with its ark id and the from-token it was given.
							if (!m_byArkId.TryGetValue(fromId, out p) || p.FromType != "guest" || p.FromToken != fromToken)
							{
								if (fromId.Length > 0) return new JsonObject { ["ark_status"] = "invalid_token" };
								p = NewPlayer("guest", null, NewToken());
								p.FromId = p.ArkId;
								isNew = true;
							}
						}
						else if (fromType == "android" || fromType == "dalverex")
						{
							if (fromId.Length == 0) return new JsonObject { ["ark_status"] = "invalid_token" };
							if (fromType == "dalverex" && (!m_accounts.TryGetValue(fromId, out string pw) || pw != fromToken))
								return new JsonObject { ["ark_status"] = "invalid_token" };
							if (!m_byFrom.TryGetValue(fromType + ":" + fromId, out p))
							{
								p = NewPlayer(fromType, fromId, fromToken);
								isNew = true;
							}
						}
						else
						{
							return new JsonObject { ["ark_status"] = "third_party" };
						}
						p.ArkToken = NewToken();
						return new JsonObject
						{
							["ark_id"] = p.ArkId, ["ark_token"] = p.ArkToken, ["auto_id"] = p.ArkId,
							["from_id"] = p.FromId, ["from_token"] = p.FromToken, ["is_new"] = isNew, ["block"] = p.Blocked,
						};
					}
					case "bind":
					{
						Player p = Authed(form);
						if (p == null) return new JsonObject { ["ark_status"] = "invalid_token" };
						if (fromType != "dalverex") return new JsonObject { ["ark_status"] = "third_party" };
						if (!m_accounts.TryGetValue(fromId, out string pw) || pw != fromToken || m_byFrom.ContainsKey(fromType + ":" + fromId))
							return new JsonObject { ["ark_status"] = "invalid_token" };
						m_byFrom[fromType + ":" + fromId] = p;
						p.FromType = fromType;
						p.FromId = fromId;
						p.FromToken = fromToken;
						return new JsonObject { ["auto_id"] = p.ArkId, ["invite_code"] = InviteCode(p) };
					}
					case "register":
					{
						string account = Field(form, "account");
						if (m_accounts.ContainsKey(account)) return new JsonObject { ["registerStatus"] = 1 };
						m_accounts[account] = Field(form, "password");
						return new JsonObject { ["registerStatus"] = 0 };
					}
				}
				return new JsonObject { ["error"] = "unknown ark action " + action };
			}
		}

		Player NewPlayer(string fromType, string fromId, string fromToken)
		{
			Player p = new Player
			{
				ArkId = (m_nextArkId++).ToString("D8"), FromType = fromType, FromId = fromId, FromToken = fromToken,
				CreateTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
			};
			p.Nickname = "Player" + p.ArkId;
			m_byArkId[p.ArkId] = p;
			if (fromId != null) m_byFrom[fromType + ":" + fromId] = p;
			return p;
		}

		string NewToken()
		{
			return Guid.NewGuid().ToString("N");
		}

		static string InviteCode(Player p)
		{
			return Convert.ToString(long.Parse(p.ArkId), 16).ToUpperInvariant();
		}

		Player Authed(Dictionary<string, string> form)
		{
			return m_byArkId.TryGetValue(Field(form, "ark_id"), out Player p) && p.ArkToken == Field(form, "ark_token") && p.ArkToken != null ? p : null;
		}
		#endregion

		#region commands
		JsonNode Command(string sys, Dictionary<string, string> form)
		{
			Player p;
			lock (m_lock) { p = Authed(form); }
			if (p == null) return new JsonObject { ["ark_status"] = "invalid_token" };
			string dataB64 = Field(form, "data");
			if (!string.Equals(Sign(dataB64), Field(form, "sign"), StringComparison.OrdinalIgnoreCase))
				return Envelope(14, "bad sign", new JsonObject());
			JsonObject data = (dataB64.Length > 0 ? JsonNode.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(dataB64))) : null) as JsonObject ?? new JsonObject();
			string cmd = Field(form, "cmd");
			if (sys == "table" || sys == "pktable")
				return Table(cmd, data);
			if (sys == "together") return Together(p, cmd, data); // the slot table (SlotTableCommands.cs)
			// A command from an older session (another login since) is refused as a token error.
			string cookie = data["dalverex_cookie"] != null ? (string)data["dalverex_cookie"] : string.Empty;
			if (cmd != "LOGIN" && cmd != "BIND_LOGIN" && p.Cookie != null && cookie.Length > 0 && cookie != p.Cookie)
				return Envelope(5, "session", new JsonObject());
			Func<Player, JsonObject, JsonObject> handler;
			lock (m_lock)
			{
				if (!CmdHandlers.TryGetValue(cmd, out handler)) { Console.WriteLine("[server] no handler for " + sys + "/" + cmd + ": empty OK"); return Envelope(0, "OK", new JsonObject()); }
				// A handler refuses with a non-zero "status_id" in its reply (the envelope's status id).
				JsonObject reply = handler(p, data) ?? new JsonObject();
				int id = reply["status_id"] != null ? (int)reply["status_id"] : 0;
				reply.Remove("status_id");
				string msg = id == 0 ? "OK" : (string)reply["error"] ?? "error";
				// A reply whose only member is a "data" list is sent as that list (the envelope's data is an array).
				if (reply.Count == 1 && reply["data"] is JsonArray list) { reply.Remove("data"); return Envelope(id, msg, list); }
				return Envelope(id, msg, reply);
			}
		}

		string Sign(string data)
		{
			using (HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes(SignKey)))
				return string.Concat(hmac.ComputeHash(Encoding.UTF8.GetBytes(data)).Select(b => b.ToString("x2")));
		}

		static JsonObject Envelope(int id, string msg, JsonNode data)
		{
			return new JsonObject { ["status"] = new JsonObject { ["id"] = id, ["msg"] = msg }, ["data"] = data };
		}

		JsonObject Table(string cmd, JsonObject data)
		{
			string url = "127.0.0.1:" + SocketPort;
			if (cmd == "tables")
			{
				int count;
				lock (m_lock) { count = m_byArkId.Values.Count(x => x.TableId == "T1"); }
				return new JsonObject { ["status"] = 0, ["tables"] = new JsonArray(new JsonArray(url + "/T1", count)) };
			}
			return new JsonObject { ["status"] = 0, ["url"] = url };
		}

		static long Micros()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() * 1000;
		}

		JsonObject UserStatus(Player p)
		{
			return new JsonObject
			{
				["coin"] = p.Coin, ["gem"] = p.Gem, ["game_level"] = p.Level, ["exp"] = p.Exp, ["vip_level"] = p.VipLevel,
				["vip_point"] = p.VipPoint, ["nickname"] = p.Nickname, ["custom_country"] = p.Country, ["ip_country"] = "US",
				["ip_city"] = string.Empty, ["create_time"] = p.CreateTime, ["user_id"] = p.ArkId,
			};
		}

		static int NeedExp(int level) { return (level - 1) * level * 2500; }

		JsonObject LevelInfo(Player p)
		{
			return new JsonObject { ["game_level"] = p.Level, ["need_exp"] = NeedExp(p.Level), ["next_exp"] = NeedExp(p.Level + 1), ["max_bet_id"] = MaxBetId(p), ["level_reward"] = new JsonObject() };
		}

		// Bet tiers: id -> (line bet, unlock level).
		static readonly int[][] s_bets = { new[] { 0, 5, 1 }, new[] { 1, 10, 2 }, new[] { 2, 25, 3 }, new[] { 3, 50, 5 }, new[] { 4, 100, 8 }, new[] { 5, 500, 12 } };
		// Games: id, name, lines, unlock level (SlotGameEx machines: the game plays ids past M_Hercules on MachineHostEx).
		static readonly string[][] s_games = { new[] { "dalverexWitchForest", "WitchForest", "25", "1" }, new[] { "dalverexDayOfTheDead", "DayOfTheDead", "50", "1" }, new[] { "dalverexHoHoHo", "HoHoHo", "50", "3" } };

		/// <summary>The names of the games the lobby lists (their bundles' ids).</summary>
		public static IEnumerable<string> GameNames => LobbyGames.Select(g => g[1]);

		static int MaxBetId(Player p) { return s_bets.Where(b => b[2] <= p.Level).Max(b => b[0]); }

		JsonObject Login(Player p, JsonObject data)
		{
			p.Cookie = "session:" + Guid.NewGuid().ToString("N").Substring(0, 12);
			return new JsonObject
			{
				["user_status"] = UserStatus(p), ["server_time"] = Micros().ToString(), ["dalverex_cookie"] = p.Cookie,
				// The settings show the log-out of all devices (FORCE_LOGOUT_ALL_DEVICE, LobbyCommands.cs).
				["need_clear_login_data"] = false, ["enable_force_logout"] = true,
				// The server's version switches per channel: events from EventStartVersion on; no download confirmation asked.
				["extra_data"] = new JsonObject
				{
					["event_start_version"] = new JsonObject { ["Apk"] = EventStartVersion },
					["confirm_to_download_version_above"] = new JsonObject(),
				},
			};
		}

		/// <summary>The first client version that has the events on (the server's setting).</summary>
		public string EventStartVersion = "1.0.0";

		/// <summary>
		/// The account a sign-in (from_type, from_id) already belongs to, for the switch-account
		/// question; no user_id when it is free to bind.
		/// </summary>
		JsonObject GetArkUserData(Player p, JsonObject data)
		{
			return m_byFrom.TryGetValue((string)data["from_type"] + ":" + (string)data["from_id"], out Player owner) ? UserStatus(owner) : new JsonObject();
		}

		JsonObject EnterMainLobby(Player p, JsonObject data)
		{
			JsonArray games = new JsonArray();
			string[][] list = LobbyGames; // the SlotGameEx machines, then the older-framework and generic ones (GenericSlotCommands.cs)
			for (int i = 0; i < list.Length; i++)
			{
				int lines = PlayedLines(list[i]);
				JsonArray spec = new JsonArray();
				// A machine offers the bets its unlock level opens (the lobby locks its icon below the last one's level).
				foreach (int[] b in s_bets.Where(b => b[2] <= int.Parse(list[i][3]))) spec.Add(new JsonObject { ["bet_id"] = b[0], ["total_bet"] = b[1] * lines, ["unlock_level"] = b[2], ["unlock_vip_level"] = 0 });
				games.Add(new JsonObject
				{
					["game_id"] = list[i][0], ["game_name"] = list[i][1], ["game_name_en"] = list[i][1], ["sort_id"] = i + 1,
					["type"] = list[i].Length > 4 ? list[i][4] : "SLOT", ["slot_type"] = "LINE", ["max_lines"] = lines, ["stereotype"] = "HALF", ["enable"] = true,
					["is_using_new_tag"] = false, ["spec_bet_list"] = spec,
				});
			}
			JsonObject lineBet = new JsonObject();
			foreach (int[] b in s_bets) lineBet[b[0].ToString()] = new JsonObject { ["bet_value"] = b[1], ["unlock_level"] = b[2], ["unlock_vip_level"] = 0 };
			return new JsonObject
			{
				["user_info"] = UserStatus(p), ["level_info"] = LevelInfo(p), ["game_list"] = games,
				["loading_order"] = LoadingOrder(p), ["new_daily_bonus"] = true, ["line_bet"] = lineBet, ["max_bet_id"] = MaxBetId(p),
			};
		}

		JsonObject GetProductList(Player p, JsonObject data)
		{
			JsonArray products = new JsonArray();
			double[] prices = { 0.99, 4.99, 9.99, 19.99 };
			for (int i = 0; i < prices.Length; i++)
			{
				long coin = (long)(prices[i] * 50000 + 0.5);
				int rate = 100 + 10 * (i + p.VipLevel);
				products.Add(new JsonObject
				{
					["product_id"] = "coin0" + (i + 1), ["pay_id"] = "coin0" + (i + 1), ["pay_type"] = "GooglePlay", ["currency_id"] = "USD", ["price"] = prices[i],
					["base_item"] = new JsonObject { ["coin"] = coin, ["vip_point"] = (int)Math.Ceiling(prices[i] * 4) },
					["free_rate"] = new JsonObject { ["coin"] = rate, ["vip_point"] = 100 },
					["total_item"] = new JsonObject { ["coin"] = coin * rate / 100, ["vip_point"] = (int)Math.Ceiling(prices[i] * 4) },
				});
			}
			return new JsonObject
			{
				["user_info"] = UserStatus(p), ["product_list"] = products,
				["vip_level_info"] = new JsonObject { ["vip_level"] = p.VipLevel, ["need_vip_point"] = (p.VipLevel - 1) * 550, ["next_vip_point"] = p.VipLevel * 550, ["name"] = ((char)('A' + p.VipLevel - 1)).ToString() },
			};
		}

		static int Lines(string gameId)
		{
			string[] g = LobbyGames.FirstOrDefault(x => x[0] == gameId);
			return g == null ? 25 : int.Parse(g[2]);
		}

		JsonObject StartGame(Player p, JsonObject data)
		{
			p.GameId = (string)data["game_id"] ?? s_games[0][0];
			int lines = Lines(p.GameId);
			JsonArray bets = new JsonArray();
			foreach (int[] b in s_bets) bets.Add(new JsonObject { ["bet_id"] = b[0], ["line_bet"] = b[1], ["total_bet"] = b[1] * lines, ["unlock_level"] = b[2], ["unlock_vip_level"] = 0 });
			return new JsonObject
			{
				["game"] = OldGame(p, new JsonObject { ["game_id"] = p.GameId, ["max_lines"] = lines }), ["total_bet_list"] = bets,
				["user_info"] = UserStatus(p), ["level_info"] = LevelInfo(p),
			};
		}

		/// <summary>
		/// Takes the bet of the selected tier (none in free spins), pays the drawn board's line wins, adds exp and levels up.
		/// </summary>
		JsonObject Spin(Player p, JsonObject data)
		{
			int betId = data["bet_id"] != null ? (int)data["bet_id"] : (data["select_bet_id"] != null ? (int)data["select_bet_id"] : 0);
			int[] tier = s_bets.FirstOrDefault(b => b[0] == betId) ?? s_bets[0];
			double totalBet = tier[1] * Lines(p.GameId);
			if (tier[2] > p.Level || (OldFreeSpins(p)[1] == 0 && p.Coin < totalBet)) // a free spin takes no bet
				return new JsonObject { ["status_id"] = tier[2] > p.Level ? 3 : 4, ["error"] = tier[2] > p.Level ? "bet locked" : "coin not enough", ["user_info"] = UserStatus(p) };
			JsonObject game = OldSpin(p, tier[1], totalBet, out double win, out bool free);
			p.Coin += win - (free ? 0 : totalBet);
			if (win > 0) SlotWon(p, win); // the leaderboards' slot wins
			p.Exp += (int)totalBet;
			p.Spins++;
			bool levelUp = false;
			int level = p.Level;
			while (p.Exp >= NeedExp(p.Level + 1)) { p.Level++; levelUp = true; }
			JsonObject reply = new JsonObject
			{
				["bet_id"] = tier[0], ["total_bet"] = totalBet, ["win"] = win, ["coin"] = p.Coin, ["level_up"] = levelUp, ["game"] = game,
				["user_info"] = UserStatus(p), ["level_info"] = LevelInfo(p), ["balance"] = p.Coin, ["user_status"] = UserStatus(p),
			};
			if (levelUp) reply["game_level_info"] = LevelUpInfo(p, level); // the older machines' level-up show (MachineHost)
			return reply;
		}
		#endregion

		#region socket
		async Task SocketLoop()
		{
			while (true)
			{
				TcpClient client;
				try { client = await m_socket.AcceptTcpClientAsync(); }
				catch (Exception) { return; }
				lock (m_clients) m_clients.Add(client);
				new Thread(() => ServeSocket(client)) { IsBackground = true }.Start(); // it blocks on reads: not on the thread pool, whose few threads the replies need
			}
		}

		/// <summary>
		/// One client: a WebSocket when it opens with an HTTP upgrade ("GET "), otherwise TCP lines.
		/// Each message is base64 JSON (ver1) or raw JSON (ver2); replies use the client's form.
		/// </summary>
		void ServeSocket(TcpClient client)
		{
			Session session = new Session();
			NetworkStream stream = client.GetStream();
			object writeLock = new object();
			bool raw = false;
			WebSocket ws = null;
			session.Send = msg =>
			{
				string text = raw ? msg.ToJsonString() : Convert.ToBase64String(Encoding.UTF8.GetBytes(msg.ToJsonString()));
				lock (writeLock)
				{
					if (ws != null)
						ws.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(text)), WebSocketMessageType.Text, true, CancellationToken.None).GetAwaiter().GetResult();
					else
					{
						byte[] bytes = Encoding.UTF8.GetBytes(text + "\n");
						stream.Write(bytes, 0, bytes.Length);
					}
				}
			};
			Action<string> onMessage = line =>
			{
				line = line.Replace("\0", string.Empty).Trim();
				if (line.Length == 0) return;
				raw = line.StartsWith("{");
				JsonObject req = JsonNode.Parse(raw ? line : Encoding.UTF8.GetString(Convert.FromBase64String(line))) as JsonObject;
				if (req == null) return;
				JsonObject reply = SocketCommand(session, req);
				if (reply != null && req["sn"] != null)
				{
					JsonObject msg = new JsonObject { ["ret"] = (string)req["cmd"], ["sn"] = req["sn"].DeepClone(), ["data"] = reply };
					if (req["sys"] != null) msg["sys"] = (string)req["sys"];
					session.Send(msg);
				}
			};
			try
			{
				List<byte> pending = new List<byte>();
				byte[] buffer = new byte[4096];
				int n;
				while (pending.Count < 4 && (n = stream.Read(buffer, 0, buffer.Length)) > 0)
					pending.AddRange(buffer.Take(n));
				if (pending.Count >= 4 && Encoding.ASCII.GetString(pending.ToArray(), 0, 4) == "GET ")
				{
					while (IndexOf(pending, "\r\n\r\n") < 0 && (n = stream.Read(buffer, 0, buffer.Length)) > 0)
						pending.AddRange(buffer.Take(n));
					string head = Encoding.ASCII.GetString(pending.ToArray());
					string key = head.Split("\r\n").Where(h => h.StartsWith("Sec-WebSocket-Key:", StringComparison.OrdinalIgnoreCase)).Select(h => h.Substring(18).Trim()).FirstOrDefault() ?? string.Empty;
					string accept;
					using (SHA1 sha = SHA1.Create())
						accept = Convert.ToBase64String(sha.ComputeHash(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
					byte[] response = Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n");
					stream.Write(response, 0, response.Length);
					ws = WebSocket.CreateFromStream(stream, new WebSocketCreationOptions { IsServer = true });
					StringBuilder message = new StringBuilder();
					while (ws.State == WebSocketState.Open)
					{
						WebSocketReceiveResult r = ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).GetAwaiter().GetResult();
						if (r.MessageType == WebSocketMessageType.Close) break;
						Interlocked.Increment(ref m_Reading);
						try
						{
							message.Append(Encoding.UTF8.GetString(buffer, 0, r.Count));
							if (r.EndOfMessage)
							{
								onMessage(message.ToString());
								message.Clear();
							}
						}
						finally { Interlocked.Decrement(ref m_Reading); }
					}
				}
				else
				{
					do
					{
						int end;
						Interlocked.Increment(ref m_Reading);
						try
						{
							while ((end = pending.IndexOf((byte)'\n')) >= 0)
							{
								onMessage(Encoding.UTF8.GetString(pending.ToArray(), 0, end));
								pending.RemoveRange(0, end + 1);
							}
						}
						finally { Interlocked.Decrement(ref m_Reading); }
						n = stream.Read(buffer, 0, buffer.Length);
						pending.AddRange(buffer.Take(n));
					} while (n > 0);
				}
			}
			catch (Exception) { }
			lock (m_clients) m_clients.Remove(client);
			if (session.Player != null) lock (m_lock) session.Player.TableId = null;
			client.Close();
		}

		static int IndexOf(List<byte> data, string marker)
		{
			byte[] m = Encoding.ASCII.GetBytes(marker);
			for (int i = 0; i + m.Length <= data.Count; i++)
				if (!m.Where((c, j) => data[i + j] != c).Any()) return i;
			return -1;
		}

		/// <summary>
		/// Reply data for one request, or null for none.
		/// </summary>
		JsonObject SocketCommand(Session session, JsonObject req)
		{
			string cmd = (string)req["cmd"] ?? string.Empty;
			string sys = (string)req["sys"] ?? string.Empty;
			JsonObject data = req["data"] as JsonObject ?? new JsonObject();
			if (cmd == "auth")
			{
				lock (m_lock)
				{
					Player p = FindPlayer((string)data["ark_id"]);
					if (p == null || p.ArkToken != (string)data["ark_token"]) return new JsonObject { ["status"] = -1, ["msg"] = "auth failed" };
					session.Player = p;
				}
				return new JsonObject { ["status"] = 0 };
			}
			if (session.Player == null) return new JsonObject { ["status"] = -1, ["msg"] = "not authed" };
			if (cmd == "alive") return null;
			Func<Session, JsonObject, JsonObject> handler;
			if (SocketHandlers.TryGetValue(sys + "/" + cmd, out handler)) return handler(session, data);
			if ((sys == "table" || sys == "pktable") && (cmd == "any" || cmd == "new" || cmd == "join" || cmd == "pk"))
			{
				lock (m_lock) session.Player.TableId = cmd == "join" && data["id"] != null ? (string)data["id"] : "T1";
				return new JsonObject { ["status"] = 0, ["table_id"] = session.Player.TableId };
			}
			Console.WriteLine("[server] no socket handler for " + sys + "/" + cmd + ": {\"status\":0}");
			return new JsonObject { ["status"] = 0 };
		}
		#endregion
	}
}
