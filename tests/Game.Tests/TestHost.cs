using System;
using System.IO;
using System.Threading;
using Ark;
using GameServer;
using UnityEngine;

namespace Game.Tests
{
    // What the tests share: a clean engine, the game-server stand-in, and running frames until the game
    // has done something (with a short real-time pause per frame, so network replies can arrive).
    public static class TestHost
    {
        public static bool Wait(Func<bool> done, int maxFrames = 20000)
        {
            return EngineHost.RunUntil(() => { Thread.Sleep(1); return done(); }, maxFrames);
        }

        /// <summary>Runs act and frames until the server has answered the command (and the reply had frames to arrive).</summary>
        public static void Answered(StandInServer server, string cmd, Action act)
        {
            var handler = server.CmdHandlers[cmd];
            bool done = false;
            server.CmdHandlers[cmd] = (p, d) => { var r = handler(p, d); done = true; return r; };
            act();
            Xunit.Assert.True(Wait(() => done));
            EngineHost.RunFrames(120);
            server.CmdHandlers[cmd] = handler;
        }

        /// <summary>Logs in a device account through NetCnct (with the Login scene's PingHost, kept alive), in the lobby
        /// scene when asked; returns the server's player once the game's login callback has run.</summary>
        public static StandInServer.Player LogIn(StandInServer server, string device, bool inLobby = false)
        {
            if (inLobby && LoadSceneManager.Instance.NowState != SceneState.Lobby)
            {
                LoadSceneManager.Instance.LoadScene(SceneState.Lobby, SceneState.Lobby, false);
                Xunit.Assert.True(Wait(() => LoadSceneManager.Instance.NowState == SceneState.Lobby));
            }
            new GameObject("PingHost").AddComponent<PingHost>();
            Local.SetString(SaveType.MACIDFV, device);
            NetCnct.Instance.ServerUrl = server.HttpBaseUrl;
            bool done = false;
            ArkClient.ArkCallback loggedIn = (t, st, data, sn, www, extra) => done = true;
            NetCnct.s_LoginCallback += loggedIn;
            NetCnct.Instance.Login(ArkClient.LoginType.Device);
            Xunit.Assert.True(Wait(() => done));
            NetCnct.s_LoginCallback -= loggedIn;
            return server.FindPlayer(NetCnct.Instance.ArkID);
        }

        /// <summary>A fresh engine and a started server stand-in that the game's settings point at, with the start's
        /// scenes and prefabs (Start.Program.Install).</summary>
        public static StandInServer StartServer()
        {
            EngineHost.Reset();
            var server = new StandInServer();
            server.Start();
            Start.Program.Install(server, false);
            return server;
        }

        /// <summary>The lobby as a player finds it once its start-up windows are done: the start's lobby run, then the daily
        /// bonus rolled and collected and the beginner's guide skipped, by their buttons; the lobby's queue stands idle.</summary>
        public static StandInServer BootToLobby()
        {
            var server = Boot("lobby");
            LobbyTests.RollAndCollectDailyBonus();
            Xunit.Assert.True(Wait(() =>
            {
                var skip = UnityEngine.Object.FindObjectOfType<BeginnersGuide.BeginnersGuideDialogButtonAndSkip>();
                if (skip != null) skip.ButtonSkipClick();
                return LobbyHost.MonoRef.GetLobbyState() == LobbyHost.LobbyState.IDLE && !PopUpMessageCtrl.IsNowShowMessage();
            }), "the lobby's start-up windows did not end");
            return server;
        }

        /// <summary>A fresh data folder (PlayerPrefs, downloads) as the start's run has; the last one is deleted.</summary>
        public static void NewDataFolder()
        {
            string last = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory("quavato-test-").FullName);
            if (Path.GetFileName(last).StartsWith("quavato-test-")) Directory.Delete(last, true);
        }

        /// <summary>The README's start up to the run ("login", "loading", "lobby", "slot", "fish"), as a player runs it, against a fresh server.</summary>
        public static StandInServer Boot(string run = "lobby")
        {
            NewDataFolder();
            var server = StartServer();
            Xunit.Assert.True(Start.Program.Run(run), "the start's run '" + run + "' not reached");
            return server;
        }

        /// <summary>An object's field, public or not, declared on its class or a base (a window's labels and parts are not public).</summary>
        public static T Field<T>(object o, string name) { return (T)FieldOf(o, name).GetValue(o); }

        /// <summary>Sets an object's field, public or not (as Field finds it).</summary>
        public static void SetField(object o, string name, object value) { FieldOf(o, name).SetValue(o, value); }

        static System.Reflection.FieldInfo FieldOf(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            throw new MissingFieldException(o.GetType().Name, name);
        }

        /// <summary>The game's log (what it writes to the console), caught from here until disposed, which gives the console back.</summary>
        public static GameLog CatchLog() { return new GameLog(); }

        public sealed class GameLog : IDisposable
        {
            readonly StringWriter log = new StringWriter();
            readonly TextWriter console = Console.Out;

            public GameLog() { Console.SetOut(log); }

            public override string ToString() { return log.ToString(); }

            public void Dispose() { Console.SetOut(console); }
        }
    }
}
