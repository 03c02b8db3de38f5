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

        static Assembly s_Game;
        static StandInServer s_Server;
        static readonly ConcurrentDictionary<string, int> s_Seen = new ConcurrentDictionary<string, int>();
        static readonly Dictionary<Type, Component> s_SceneObjects = new Dictionary<Type, Component>();
        static readonly Stopwatch s_Clock = new Stopwatch();
        static double s_Seconds = 180;
        static bool s_RealTime;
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

            using (var server = new StandInServer())
            {
                server.Start();
                Install(server, true);
                Say("game-server stand-in at " + s_Server.HttpBaseUrl + ", table socket 127.0.0.1:" + s_Server.SocketPort + ", data in " + dir);
                bool ok = Run(run);
                Say(ok ? "run '" + run + "' reached" : "run '" + run + "' NOT reached");
                Directory.SetCurrentDirectory(Path.GetTempPath());
                try { Directory.Delete(dir, true); } catch (IOException) { }
                return ok ? 0 : 1;
            }
        }

        /// <summary>
        /// The host around a started server (the start's, or a test's, after EngineHost.Reset): the bundles it serves, the
        /// game's settings pointed at it, the game's Resources folder, the scenes and the prefabs' content. realTime: frames
        /// run at most as fast as real time (the start); else as fast as they can (the tests).
        /// </summary>
        public static void Install(StandInServer server, bool realTime)
        {
            s_Game = typeof(LoadSceneManager).Assembly;
            s_Server = server;
            s_RealTime = realTime;
            EngineHost.ServersBusy = () => server.Busy; // the game's clock waits for the table socket's messages
            s_Seen.Clear();
            s_SceneObjects.Clear();
            // A machine's bundle (the catalogue lists it by the machine's name); the engine stand-in loads it as an empty bundle.
            foreach (string name in StandInServer.GameNames)
            {
                s_Server.Bundles[name] = ("Machine", System.Text.Encoding.UTF8.GetBytes(name));
                s_Server.BundleFiles[name] = "dalverex" + name + ".assetbundle"; // the scene file LoadSceneManager opens
            }
            // The fish lobby's bundles (LoadingHost fetches them on the way to the fish lobby; the first holds its scene).
            foreach (string name in new[] { "fish_hunter_lobby", "fish_msg" })
            {
                s_Server.Bundles["bundle_" + name] = ("Common_Fish", System.Text.Encoding.UTF8.GetBytes(name));
                s_Server.BundleFiles["bundle_" + name] = name + ".assetbundle";
            }
            s_Server.Bundles["bundle_game_center"] = ("Default", System.Text.Encoding.UTF8.GetBytes("game_center")); // the game centre's scene
            s_Server.BundleFiles["bundle_game_center"] = "game_center.assetbundle";
            CentreBundles(); // the game centre's games (Events.cs)
            foreach (string cmd in new[] { "LOGIN", "ENTER_MAIN_LOBBY", "START_GAME_EX", "SPIN_EX", "ENTER_FH_LOBBY" }) WatchCmd(cmd);
            WatchSocket("weapon/w1");
            PointSettings();
            // A new start: the Loading scene loads the game's text tables again (MultLang keeps the last ones within a process).
            PropertyInfo loaded = T("MultLang").GetProperty("OnLoadLangType");
            loaded.SetValue(null, Enum.ToObject(loaded.PropertyType, -1));
            // The game's Resources (Unity packs them into the player): src/Resources of this checkout.
            string repo = AppContext.BaseDirectory;
            while (repo != null && !Directory.Exists(Path.Combine(repo, "src", "Resources"))) repo = Path.GetDirectoryName(repo.TrimEnd(Path.DirectorySeparatorChar));
            string resources = repo != null ? Path.Combine(repo, "src", "Resources") : null;
            if (resources != null && !EngineHost.ResourceFolders.Contains(resources)) EngineHost.ResourceFolders.Add(resources);
            RegisterScenes();
            FishBundles();
            FeatureBundles();
            s_Clock.Restart();
            s_Frames = 0;
        }

        /// <summary>Runs the start's steps up to the run (login, loading, lobby, then slot or fish; "page": the Login scene
        /// until its login page is shown, before the Guest tap); true when reached.</summary>
        public static bool Run(string run)
        {
            int upTo = Array.IndexOf(Runs, run);
            return Login(run == "page")
                && (upTo < 1 || Loading())
                && (upTo < 2 || Lobby())
                && (upTo < 3 || (run == "slot" ? Slot() : Fish()));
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
            // ResourceCheck's config hosts (a developer panel's fixed addresses) are this machine's stand-in.
            foreach (string host in new[] { "gb-test-store.example", "cn-config-store.example" }) UnityEngine.Networking.WebHosts.Map[host] = new Uri(s_Server.HttpBaseUrl).Authority;
        }

        // ---- the runs ----
        static bool Login(bool pageOnly)
        {
            SceneManager.LoadScene("Login");
            s_Seen.TryRemove("LOGIN", out _); // a start again in the same process (the saved login signs in by itself)
            bool tapped = false;
            bool ok = Frames(pageOnly ? "login page" : "guest login", () =>
            {
                // The login page is up (LoginHost.ShowLoading(false)): tap Guest.
                object host = Get("LoginHost");
                if (!tapped && Field(host, "m_LoginPageObj") is GameObject page && page.activeSelf
                    && Field(host, "m_LoadingPageObj") is GameObject loading && !loading.activeSelf)
                {
                    if (pageOnly) return true;
                    tapped = true;
                    Say("login page shown: tap Guest");
                    Call(host, "GuestOrDeviceLogin");
                }
                return s_Seen.ContainsKey("LOGIN") && Scene() == "Loading";
            });
            if (ok && !pageOnly) Say("logged in as ark id " + ArkId());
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
            // Its start-up queue (LobbyHost's loading order) then stands at its first window (a pop-up or the guide) or at its end.
            Func<string> work = () => Call(Get("LobbyHost"), "GetLobbyState")?.ToString();
            Func<bool> popUp = () => (bool)T("PopUpMessageCtrl").GetMethod("IsNowShowMessage").Invoke(null, null);
            if (!Frames("lobby start-up", () => Field(Get("MonitorSys"), "m_bIsRecording") is bool b && b && icons()?.Length > 0 && icons().All(i => i != null && i.gameObject.activeSelf)
                && (work() == "IDLE" || work() == "TUTORIAL" || popUp()))) return false;
            var windows = ((IEnumerable<GameObject>)FieldOf(T("PopUpMessageCtrl"), "s_PopUpMessageObjList").GetValue(null)).Where(w => w != null).Select(w => w.name);
            Say("lobby start-up work: " + work() + (popUp() ? ", window open: " + string.Join(", ", windows) : ""));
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
                if (!s_RealTime) Thread.Sleep(1); // a moment for the server's replies
                else if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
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
