// The start: the host's part, i.e. what Unity's player and the scene files do for this game. It starts the
// game-server stand-in, points the game's settings at it, builds each scene's objects when the game loads
// that scene (the hosts, plus blank placeholders for their serialized fields: no art), and runs frames,
// printing the game's log and one "[start]" line per step reached.
//   dotnet run --project start -- [login|loading|lobby|slot|fish] [--seconds N]
// login: guest login (Login scene); loading: on to the lobby (Loading scene); lobby: the lobby's start-up;
// slot: enter a slot machine and spin once; fish: enter a fish table, shoot once and catch a fish. Exit code 0 when the
// run is reached, 1 when not (time limit: --seconds of wall time, default 180). Frames run at most as fast
// as real time (the game's timeouts are in simulated seconds).
// The game's classes are looked up by name, so the start builds whatever is in the game's build; a class
// a run needs that is not in the build is named in the output.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UObject = UnityEngine.Object;

namespace Start
{
    public static partial class Program
    {
        static readonly string[] Runs = { "login", "loading", "lobby", "slot", "fish" };

        // Scene objects (class names) of each scene. The Login ones keep themselves (DontDestroyOnLoad): the
        // first five are named by LoginHost, the others are kept singletons that no code creates.
        static readonly string[] LoginObjects = { "AndroidStub", "PingHost", "DownloadConfig", "StatusCtrl", "WaitCtrl", "LoginHost",
            "MonitorSys", "AppActiveStatus", "AdBanner", "Arena.ArenaCtrl", "League.LGCtrl", "BeginnersGuide.BeginnersGuideController" };
        // Singletons that set their Instance in Awake/Start, live across scenes and don't keep themselves: children
        // of a Login root carrying the game's DontDestroyOnLoad component. CommSound is also the prefab
        // PrefabSingleton would load (it takes a live one first).
        static readonly string[] LoginKept = { "CommSound", "IEnumeraterQueue", "HUDManager", "PKTournament.PKTourCtrl", "JallaNia.GameLogic_Lobby" };
        static readonly string[] LobbyObjects = { "TopBarMainRoot", "TopBarManager", "DownBarManager", "MachineIconMenuManager" };
        // Scene objects a run can't go without (the rest are left out with a note when not in the build).
        static readonly Dictionary<string, string[]> Needs = new Dictionary<string, string[]>
        {
            { "login", new[] { "LoadSceneManager", "LoginHost", "AndroidStub", "PingHost", "DownloadConfig", "StatusCtrl", "WaitCtrl", "NetCnct" } },
            { "loading", new[] { "LoadingHost" } },
            { "lobby", new[] { "LobbyHost", "MonitorSys", "MachineIconMenuManager", "TopBarManager", "DownBarManager" } },
            { "slot", new[] { "MachineHostEx", "QUAVATO.MainGameHostEx", "DragonCtrl", "TopBarMainRoot", "QUAVATO.WheelsBlockManagerEx", "QUAVATO.WheelBlockControllerEx",
                "QUAVATO.WheelEx", "QUAVATO.SymbolEx", "QUAVATO.AwardControllerEx", "QUAVATO.FrameControllerEx", "QUAVATO.SpecialGameAgent", "QUAVATO.G56_FreeGame", "QUAVATO.BottomBar", "SliceInputHandler" } },
            { "fish", new[] { "ValriZo.FishHunter", "JallaNia.SceneLoading", "EnterFishHunterCheck", "JallaNia.WeaponManager", "DragonCtrl", "FishHunterData",
                "LobbyLeftPinWindow", "FishHunterLobbyMain", "FishHunterRoomMenu", "FishHunterRoomMenuItem" } },
        };
        // What the scenes' prefab fields hold, where the code takes a component from them ("Class.field": classes).
        static readonly Dictionary<string, string[]> FieldContents = new Dictionary<string, string[]>
        {
            { "MachineIconBuilder.m_MachineIconPrefab_Full", new[] { "MachineIcon" } },
            { "MachineIconBuilder.m_MachineIconPrefab_Half", new[] { "MachineIcon" } },
            { "MachineIconBuilder.m_MachineIconPrefab_Large", new[] { "MachineIcon" } },
            { "MachineIconBuilder.m_HrcRootIconTf", new[] { "HRCIcon" } },
        };
        // The texts the runs' scenes show (Txt name: English text): the Comm table of the LoadMultLangSetting prefab, which the Loading scene loads.
        static readonly Dictionary<string, string> Texts = new Dictionary<string, string> { { "GAME_BET_CHOISE_UNLOCK_AT", "UNLOCK AT {0}" } };
        // Per-seat arrays of the fish table scene: one object for each of its four seats.
        static readonly string[] SeatFields = { "MainGameHandler.m_UserInfoHandler", "PlayerUIManager.m_PlayerUI" };
        // Fields the scenes leave empty: the fish table spawns each fish type from its bundle, not from one fish prefab.
        static readonly string[] Unfilled = { "FishMaintainer._FishPrefab" };
        const int FillDepth = 2; // placeholder objects are made for fields down to this depth (0: the scene objects' own fields)

        static Assembly s_Game;
        static StandInServer s_Server;
        static readonly ConcurrentDictionary<string, int> s_Seen = new ConcurrentDictionary<string, int>();
        static readonly Dictionary<Type, Component> s_SceneObjects = new Dictionary<Type, Component>();
        static readonly Stopwatch s_Clock = new Stopwatch();
        static double s_Seconds = 180;
        static int s_Frames, s_Built;

        public static int Main(string[] args)
        {
            string run = "lobby";
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--seconds" && i + 1 < args.Length) s_Seconds = double.Parse(args[++i]);
                else if (Runs.Contains(args[i])) run = args[i];
                else { Console.WriteLine("usage: start [" + string.Join("|", Runs) + "] [--seconds N]"); return 2; }
            }
            // A fresh working folder per run (deleted at the end): PlayerPrefs.json and the download folders live there.
            string dir = Path.Combine(Path.GetTempPath(), "quavato-start-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(dir);
            Directory.SetCurrentDirectory(dir);
            s_Game = Assembly.Load("Game");

            int upTo = Array.IndexOf(Runs, run);
            List<string> missing = Runs.Take(Math.Min(upTo, 2) + 1).Append(run).SelectMany(r => Needs[r]).Where(n => T(n) == null).Distinct().ToList();
            if (missing.Count > 0)
            {
                Say("run '" + run + "' needs classes not in the game's build: " + string.Join(", ", missing));
                return 1;
            }

            using (s_Server = new StandInServer())
            {
                s_Server.Start();
                // A machine's bundle (the catalogue lists it by the machine's name); the engine stand-in loads it as an empty bundle.
                if (run == "slot")
                    foreach (string name in StandInServer.GameNames)
                    {
                        s_Server.Bundles[name] = ("Machine", System.Text.Encoding.UTF8.GetBytes(name));
                        s_Server.BundleFiles[name] = "dalverex" + name + ".assetbundle"; // the scene file LoadSceneManager opens
                    }
                // The fish lobby's bundles (LoadingHost fetches them on the way to the fish lobby; the first holds its scene).
                if (run == "fish")
                    foreach (string name in new[] { "fish_hunter_lobby", "fish_msg" })
                    {
                        s_Server.Bundles["bundle_" + name] = ("Common_Fish", System.Text.Encoding.UTF8.GetBytes(name));
                        s_Server.BundleFiles["bundle_" + name] = name + ".assetbundle";
                    }
                foreach (string cmd in new[] { "LOGIN", "ENTER_MAIN_LOBBY", "START_GAME_EX", "SPIN_EX", "ENTER_FH_LOBBY" }) WatchCmd(cmd);
                WatchSocket("weapon/w1");
                Say("game-server stand-in at " + s_Server.HttpBaseUrl + ", table socket 127.0.0.1:" + s_Server.SocketPort + ", data in " + dir);
                PointSettings();
                // The game's Resources (Unity packs them into the player): 001_QUAVATO/src/Resources of this checkout.
                string repo = AppContext.BaseDirectory;
                while (repo != null && !Directory.Exists(Path.Combine(repo, "001_QUAVATO"))) repo = Path.GetDirectoryName(repo.TrimEnd(Path.DirectorySeparatorChar));
                if (repo != null) EngineHost.ResourceFolders.Add(Path.Combine(repo, "001_QUAVATO", "src", "Resources"));
                RegisterScenes();
                var texts = new JsonObject();
                foreach (var t in Texts) texts[((int)Enum.Parse(T("Txt"), t.Key)).ToString()] = new JsonObject { ["Text"] = t.Value };
                Prefab("LoadMultLangSetting", "LoadMultLangSetting", "m_MultLangSet", Enum.Parse(T("MultLangSet"), "Comm"), "m_txtData", new[] { new TextAsset(texts.ToJsonString()) });
                s_Clock.Start();
                bool ok = Login()
                    && (upTo < 1 || Loading())
                    && (upTo < 2 || Lobby())
                    && (upTo < 3 || (run == "slot" ? Slot() : Fish()));
                Say(ok ? "run '" + run + "' reached" : "run '" + run + "' NOT reached");
                Directory.SetCurrentDirectory(Path.GetTempPath());
                try { Directory.Delete(dir, true); } catch (IOException) { }
                return ok ? 0 : 1;
            }
        }

        // ---- settings: every address the game calls comes from here ----
        static void PointSettings()
        {
            SetStatic("DownloadConfig", "s_sConfigBaseUrl", s_Server.HttpBaseUrl);
            // LoginHost's region detection reads these Local (PlayerPrefs) keys.
            string detect = s_Server.HttpBaseUrl + "/services/region/detect";
            PlayerPrefs.SetString("CNCT_NORMAL_SITE", detect);
            PlayerPrefs.SetString("CNCT_CN_SITE", detect);
            PlayerPrefs.Save();
        }

        // ---- scenes ----
        static void RegisterScenes()
        {
            foreach (string name in Enum.GetNames(T("SceneState"))) SceneManager.RegisterBuilder(name, () => Build(name, new string[0]));
            SceneManager.RegisterBuilder("Login", () => Build("Login", LoginObjects, LoginKept));
            SceneManager.RegisterBuilder("Loading", () => Build("Loading", new[] { "LoadingHost" }));
            SceneManager.RegisterBuilder("Lobby", () => Build("Lobby", LobbyObjects.Prepend("LobbyHost").ToArray()));
            SceneManager.RegisterBuilder("RichLobby", () => Build("RichLobby", LobbyObjects.Prepend("RichLobbyHost").ToArray()));
            RegisterFishScenes();
        }

        /// <summary>
        /// One scene: a camera tagged MainCamera, an EventSystem, a MessageRoot, one root object per listed class
        /// (named as the class, as GameObject.Find looks it up) and the kept ones under a DontDestroyOnLoad root,
        /// their serialized fields filled with placeholders. All are built inactive and woken together, as a
        /// loaded scene is.
        /// </summary>
        static void Build(string scene, string[] objects, string[] kept = null)
        {
            foreach (Type t in s_SceneObjects.Keys.ToList())
                if (s_SceneObjects[t] == null) s_SceneObjects.Remove(t);
            var roots = new List<GameObject>();
            GameObject cam = NewObject("Main Camera", null);
            cam.tag = "MainCamera";
            cam.AddComponent<Camera>();
            roots.Add(cam);
            GameObject events = NewObject("EventSystem", null);
            events.AddComponent<UnityEngine.EventSystems.EventSystem>();
            roots.Add(events);
            GameObject messages = NewObject("MessageRoot", null); // where pop-ups and flying coins go
            messages.tag = "MessageRoot";
            roots.Add(messages);
            GameObject managers = null;
            if (kept != null)
            {
                managers = NewObject("Managers", null);
                if (T("DontDestroyOnLoad") != null) managers.AddComponent(T("DontDestroyOnLoad"));
                else UObject.DontDestroyOnLoad(managers);
                roots.Add(managers);
            }
            var built = new List<Component>();
            foreach (string name in objects.Concat(kept ?? new string[0]))
            {
                Type t = T(name);
                if (t == null) { Say("scene " + scene + ": " + name + " is not in the build; left out"); continue; }
                if (s_SceneObjects.ContainsKey(t)) continue; // a kept singleton of an earlier scene
                bool child = kept != null && kept.Contains(name);
                GameObject go = NewObject(t.Name, child ? managers.transform : null);
                Component c = go.AddComponent(t);
                s_SceneObjects[t] = c;
                built.Add(c);
                if (!child) roots.Add(go);
            }
            s_Built = 0;
            foreach (Component c in built) Fill(c, 0);
            Say("scene " + scene + " built: " + string.Join(", ", built.Select(c => c.GetType().Name)) + " (+" + s_Built + " placeholders)");
            foreach (GameObject go in roots) go.SetActive(true);
        }

        static GameObject NewObject(string name, Transform parent)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            else go.SetActive(false);
            return go;
        }

        /// <summary>
        /// Gives each empty serialized field (public, or [SerializeField]) what Unity's scene would: an empty
        /// string, array or list; for a GameObject or component (down to FillDepth), a blank child object named
        /// as the field, or the scene object of that class if the scene has one.
        /// </summary>
        static void Fill(Component host, int depth)
        {
            for (Type t = host.GetType(); t != null && t.Assembly == s_Game; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
                    bool seat = SeatFields.Contains(t.Name + "." + f.Name);
                    if (seat || SlotFields.Contains(t.Name + "." + f.Name))
                    {
                        var seats = seat ? Array.CreateInstance(f.FieldType.GetElementType(), 4) : (Array)f.GetValue(host);
                        for (int i = 0; i < seats.Length; i++) seats.SetValue(Placeholder(seats.GetType().GetElementType(), f.Name + i, host.transform, depth), i);
                        f.SetValue(host, seats);
                        continue;
                    }
                    if (f.GetValue(host) != null || Unfilled.Contains(t.Name + "." + f.Name)) continue;
                    object v = Placeholder(f.FieldType, f.Name, host.transform, PrefabFields.Contains(t.Name + "." + f.Name) ? -1 : depth);
                    if (v != null) f.SetValue(host, v);
                    string[] contents;
                    if (FieldContents.TryGetValue(t.Name + "." + f.Name, out contents) && v != null)
                        foreach (string name in contents)
                        {
                            Component c = ((v as GameObject) ?? ((Component)v).gameObject).AddComponent(T(name));
                            if (c != null) Fill(c, 0); // a prefab's root: its contents are filled as a scene object's
                        }
                }
        }

        static object Placeholder(Type type, string name, Transform parent, int depth)
        {
            if (type == typeof(string)) return string.Empty;
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (depth > FillDepth) return null;
            if (type == typeof(GameObject)) { s_Built++; return NewObject(name, parent); }
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return null;
            Component c;
            if (s_SceneObjects.TryGetValue(type, out c) && c != null) return c;
            c = NewObject(name, parent).AddComponent(type);
            if (c == null) return null;
            s_Built++;
            // A class that keeps a static reference to itself is one per scene: every field shares it.
            if (type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Any(f => f.FieldType == type)) s_SceneObjects[type] = c;
            Fill(c, depth + 1);
            return c;
        }

        // ---- the runs ----
        static bool Login()
        {
            SceneManager.LoadScene("Login");
            bool tapped = false;
            bool ok = Frames("guest login", () =>
            {
                // The login page is up (LoginHost.ShowLoading(false)): tap Guest.
                object host = Get("LoginHost");
                if (!tapped && Field(host, "m_LoginPageObj") is GameObject page && page.activeSelf
                    && Field(host, "m_LoadingPageObj") is GameObject loading && !loading.activeSelf)
                {
                    tapped = true;
                    Say("login page shown: tap Guest");
                    Call(host, "GuestOrDeviceLogin");
                }
                return s_Seen.ContainsKey("LOGIN") && Scene() == "Loading";
            });
            if (ok) Say("logged in as ark id " + ArkId());
            return ok;
        }

        static bool Loading()
        {
            return Frames("loading scene to the lobby", () => s_Seen.ContainsKey("ENTER_MAIN_LOBBY") && (Scene() == "Lobby" || Scene() == "RichLobby"));
        }

        static bool Lobby()
        {
            // The lobby's start-up (LobbyHost.Co_Start) ends by starting the device-status record; the machine strip is laid out.
            Func<Component[]> icons = () => (Field(Field(Get("MachineIconMenuManager"), "m_MachineIconBuilder"), "m_MachineIconAry") as Array)?.Cast<Component>().ToArray();
            if (!Frames("lobby start-up", () => Field(Get("MonitorSys"), "m_bIsRecording") is bool b && b && icons()?.Length > 0 && icons().All(i => i != null && i.gameObject.activeSelf))) return false;
            Say("machine strip: " + string.Join(", ", icons().Select(i => i.name + " at x " + i.transform.localPosition.x
                + (((GameObject)Field(i, "m_LVLockObj")).activeSelf ? " (" + Field(Field(i, "m_LVLockLabel"), "text") + ")" : ""))));
            return true;
        }

        /// <summary>Runs frames until done() holds; each try of act() is followed by `seconds` of frames.</summary>
        static Func<bool> Every(float seconds, Action act, Func<bool> done)
        {
            double next = 0;
            return () =>
            {
                if (done()) return true;
                if (Time.time >= next) { next = Time.time + seconds; act(); }
                return false;
            };
        }

        /// <summary>Runs frames (paced to real time) until done() holds or the time limit passes.</summary>
        static bool Frames(string step, Func<bool> done)
        {
            while (s_Clock.Elapsed.TotalSeconds < s_Seconds)
            {
                bool reached;
                try { reached = done(); }
                catch (Exception e) { Say("step check failed: " + (e.InnerException ?? e).Message); reached = false; }
                if (reached)
                {
                    Say("step reached: " + step + " (frame " + s_Frames + ", " + Time.time.ToString("0.0") + " s game time)");
                    return true;
                }
                EngineHost.RunFrame();
                s_Frames++;
                double ahead = s_Frames * EngineHost.FrameTime - s_Clock.Elapsed.TotalSeconds;
                if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
            }
            Say("step NOT reached: " + step + " (time limit " + s_Seconds + " s; scene " + Scene() + ")");
            return false;
        }

        // ---- the server: which commands it answered (the handlers are wrapped, not changed) ----
        static void WatchCmd(string cmd)
        {
            Func<StandInServer.Player, JsonObject, JsonObject> h;
            s_Server.CmdHandlers.TryGetValue(cmd, out h);
            s_Server.CmdHandlers[cmd] = (p, d) => { JsonObject r = h != null ? h(p, d) : null; Seen(cmd); return r; };
        }

        static void WatchSocket(string key)
        {
            Func<StandInServer.Session, JsonObject, JsonObject> h;
            s_Server.SocketHandlers.TryGetValue(key, out h);
            s_Server.SocketHandlers[key] = (s, d) => { JsonObject r = h != null ? h(s, d) : new JsonObject { ["status"] = 0 }; Seen(key); return r; };
        }

        static void Seen(string what)
        {
            if (s_Seen.AddOrUpdate(what, 1, (k, n) => n + 1) == 1) Say("server answered " + what);
        }

        // ---- helpers ----
        static void Say(string line) { Console.WriteLine("[start] " + line); }
        static string Scene() { return SceneManager.GetActiveScene().name; }
        static string ArkId() { return Field(T("NetCnct").GetProperty("Instance").GetValue(null), "ArkID") as string; }
        static Type T(string name) { return s_Game.GetType(name); }
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;

        /// <summary>The live scene object of a class, or null.</summary>
        static object Get(string type)
        {
            Component c;
            return s_SceneObjects.TryGetValue(T(type), out c) && c != null ? c : null;
        }

        static FieldInfo FieldOf(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Any);
                if (f != null) return f;
            }
            return null;
        }

        static object Field(object target, string name)
        {
            if (target == null) return null;
            FieldInfo f = FieldOf(target.GetType(), name);
            if (f != null) return f.GetValue(target);
            PropertyInfo p = target.GetType().GetProperty(name, Any);
            return p != null ? p.GetValue(target) : null;
        }

        static void SetField(object target, string name, object value) { FieldOf(target.GetType(), name).SetValue(target, value); }
        static void SetStatic(string type, string name, object value) { FieldOf(T(type), name).SetValue(null, value); }

        static object Call(object target, string method, params object[] args)
        {
            MethodInfo m = target.GetType().GetMethods(Any).First(x => x.Name == method && x.GetParameters().Length == args.Length);
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Console.WriteLine(e.InnerException); return null; }
        }
    }
}
