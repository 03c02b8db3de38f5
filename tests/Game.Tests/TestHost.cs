using System;
using System.Threading;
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

        /// <summary>A fresh engine and a started server stand-in that the game's settings point at.</summary>
        public static StandInServer StartServer()
        {
            EngineHost.Reset();
            var server = new StandInServer();
            server.Start();
            DownloadConfig.s_sConfigBaseUrl = server.HttpBaseUrl;
            return server;
        }
    }
}
