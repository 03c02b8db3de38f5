/*
 * Runs the client networking against a local server started for each test: request signing and
 * hashing, NetCnct command replies, resends with backoff, banning of ignorable commands, the token
 * gate after a session is taken over, and the table socket. Tests log in through the LoginTests
 * helpers, then swap per-command handlers on server.CmdHandlers to make the server fail on
 * purpose. The shared calls counter, bumped with Interlocked.Increment, records how many requests
 * actually reached the server.
 */
using System;
using System.Text.Json.Nodes;
using System.Threading;
using Ark;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Server commands through NetCnct (resend, ban, token gate), the table socket, and request signing.
    public class NetworkTests : IDisposable
    {
        readonly StandInServer server = TestHost.StartServer();
        int calls;

        public void Dispose()
        {
            EngineHost.Reset();
            server.Dispose();
        }

        /// <summary>
        /// Returns whether done became true before TestHost.Wait gave up; callers assert on the
        /// result.
        /// </summary>
        static bool Wait(Func<bool> done) => TestHost.Wait(done);

        ArkClient LoggedIn()
        {
            var client = new ArkClient();
            ArkClient.ResultStatus? status = null;
            // A device login to the server's HTTP base URL; the callback only records the status,
            // and success must leave a non-empty ArkId.
            client.Login((type, s, data, sn, www, extra) => status = s, server.HttpBaseUrl, ArkClient.LoginType.Device, 10, null, "", "", "device-1");
            Assert.True(Wait(() => status != null));
            Assert.Equal(ArkClient.ResultStatus.Success, status);
            Assert.False(string.IsNullOrEmpty(client.ArkId));
            return client;
        }

        /// <summary>
        /// The game logged in as a guest through the Login scene's config and NetCnct.
        /// </summary>
        StandInServer.Player GameLoggedIn()
        {
            LoginTests.LoadConfig(server);
            Assert.NotNull(LoginTests.Login(ArkClient.LoginType.Guest));
            NetCnct.Instance.ClearBanCMDDic(); // as the lobby does on entering
            // The player record found by NetCnct's ArkID lets a test change that player's cookie
            // on the server.
            return server.FindPlayer(NetCnct.Instance.ArkID);
        }

        /// <summary>
        /// The server answers cmd with an HTTP 500 the first `failures` times, then with the call count.
        /// </summary>
        void Failing(string cmd, int failures)
        {
            server.CmdHandlers[cmd] = (p, d) =>
            {
                // With failures=2 the first two calls throw (an HTTP 500) and the third answers
                // {calls:3}; int.MaxValue never succeeds and 0 never fails.
                if (Interlocked.Increment(ref calls) <= failures) throw new InvalidOperationException("server down");
                return new JsonObject { ["calls"] = calls };
            };
        }

        [Fact]
        public void SignsRequestsWithHmacSha1OfTheBase64Text()
        {
            // Fixed expected digests: a change to the key, the text encoding or the hash breaks
            // them.
            Assert.Equal("1cf53d4e13a84eba28bc71953959fa0753928a4d", BaseFunc_Crypt.encodeRequest("{\"a\":1}", "key"));
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", BaseFunc_Crypt.GetMD5Hash(System.Text.Encoding.UTF8.GetBytes("abc")));
        }

        [Fact]
        public void CommandRepliesReachTheCallbackWithTheirData()
        {
            GameLoggedIn();
            JSON reply = null;
            var data = new JSON();
            data["game_id"] = "dalverexDayOfTheDead";
            NetCnct.Instance.SendCmd(CMD.START_GAME, data, (type, s, cmdData, sn, www, extra) => reply = cmdData);
            Assert.True(Wait(() => reply != null));
            // The status id of 0 and max_lines of 50 come from the server's START_GAME answer for
            // this game_id.
            Assert.Equal(0, reply.ToJSON("status").ToInt("id"));
            Assert.Equal(50, reply.ToJSON("data").ToJSON("game").ToInt("max_lines"));
        }

        [Fact]
        public void FailedCommandsAreResentWithBackoffThenReportedAsANetworkError()
        {
            GameLoggedIn();
            Failing("GET_VIP_INFO", 2);
            JSON reply = null;
            // Time.time is taken before the send, so the elapsed game time covers both backoff
            // waits.
            float sentAt = Time.time;
            NetCnct.Instance.SendCmd(CMD.GET_VIP_INFO, null, (type, s, cmdData, sn, www, extra) => reply = cmdData);
            Assert.True(Wait(() => reply != null));
            // calls=3 means two failed attempts were resent and the third got through; the
            // callback saw only that final reply.
            Assert.Equal(3, reply.ToJSON("data").ToInt("calls"));
            // Backoff from args.sc: 0.5 s + up to 0.5 s, then 1 s + up to 1 s (plus the frames the three replies take on a busy machine).
            Assert.InRange(Time.time - sentAt, 1.5f, 4.5f);

            // One that keeps failing is sent 1 + resend_times_max + 1 times, then the error window opens.
            calls = 0;
            // calls is cleared first so the count below covers only this command; reply stays null
            // because the callback never runs once the error window opens.
            Failing("GET_VIP_INFO", int.MaxValue);
            reply = null;
            NetCnct.Instance.SendCmd(CMD.GET_VIP_INFO, null, (type, s, cmdData, sn, www, extra) => reply = cmdData);
            Assert.True(Wait(() => GameObject.Find("ERROR_STRING_MESSAGE") != null));
            Assert.Equal(5, calls);
            Assert.Null(reply);
        }

        [Fact]
        public void ADailyRollThatKeepsFailingShowsItsErrorCode()
        {
            // Run("lobby") starts the game straight in the lobby, where the daily bonus window is
            // found by its object name.
            Assert.True(Start.Program.Run("lobby"));
            Failing("PLAY_DAILY_SICBO", int.MaxValue);
            GameObject.Find("DAILY_BONUS_MESSAGE_VER2").GetComponent<DailyBonusVer2MessageWindow>().OnClickDiceShakeBtn();
            Assert.True(Wait(() => GameObject.Find("ERROR_STRING_MESSAGE") != null));
            // A command's network error (type 2), the command (PLAY_DAILY_SICBO, 292), the transfer's status (a network error, 1).
            Assert.Equal("2292001", GameObject.Find("ERROR_STRING_MESSAGE").GetComponent<ErrorMessage>().m_ErrCodeLabel.text);
        }

        [Fact]
        public void IgnoredCommandsThatKeepFailingAreBannedUntilCleared()
        {
            GameLoggedIn();
            Failing("ECHO", int.MaxValue);
            // Each IGNORE send goes out only after the previous failure has landed, and the count
            // rises by exactly one per send.
            for (int i = 1; i <= 4; i++)
            {
                NetCnct.Instance.SendCmd(CMD.ECHO, null, null, CmdData.LEVEL.IGNORE);
                Assert.True(Wait(() => calls == i));
                TestHost.Wait(() => false, 100); // the failure reaches NetCnct
            }
            // The fifth send never reaches the server: 120 frames later it still counts 4, so four
            // failures ban ECHO.
            NetCnct.Instance.SendCmd(CMD.ECHO, null, null, CmdData.LEVEL.IGNORE);
            EngineHost.RunFrames(120);
            Assert.Equal(4, calls);

            // Clearing the ban dictionary lets the same command through again.
            NetCnct.Instance.ClearBanCMDDic();
            NetCnct.Instance.SendCmd(CMD.ECHO, null, null, CmdData.LEVEL.IGNORE);
            Assert.True(Wait(() => calls == 5));
        }

        [Fact]
        public void ASessionTakenOverElsewhereClosesTheTokenGateUntilTheNextLogin()
        {
            StandInServer.Player player = GameLoggedIn();
            Failing("ECHO", 0);
            string cookie = player.Cookie;
            // With the server's cookie changed, the normal-level ECHO is refused before its
            // handler runs, so calls stays 0 and the error window opens.
            player.Cookie = "another device";
            NetCnct.Instance.SendCmd(CMD.ECHO, null);
            Assert.True(Wait(() => GameObject.Find("ERROR_STRING_MESSAGE") != null));
            Assert.Equal(0, calls);

            // Refused at the gate, even once the server would take it; ignorable commands still go.
            player.Cookie = cookie;
            // With the cookie restored, a normal send is still held back for 120 frames, while an
            // IGNORE send is passed.
            NetCnct.Instance.SendCmd(CMD.ECHO, null);
            EngineHost.RunFrames(120);
            Assert.Equal(0, calls);
            NetCnct.Instance.SendCmd(CMD.ECHO, null, null, CmdData.LEVEL.IGNORE);
            Assert.True(Wait(() => calls == 1));

            // A fresh guest login reopens the gate, and a normal ECHO reaches the server as call
            // 2.
            Assert.NotNull(LoginTests.Login(ArkClient.LoginType.Guest));
            NetCnct.Instance.SendCmd(CMD.ECHO, null);
            Assert.True(Wait(() => calls == 2));
        }

        [Fact]
        public void TableSocketAuthenticatesThenAnswersACommand()
        {
            var socket = new ArkSocketClient(LoggedIn());
            ArkSocketClient joined = null;
            bool done = false;
            // tableFastJoin takes three callbacks; only the first, which receives the client, is
            // used to record the join.
            socket.tableFastJoin((c, json) => { joined = c; done = true; }, (c, json) => { }, c => { });
            Assert.True(Wait(() => done));
            Assert.NotNull(joined);
            JSON answer = null;
            int error = 99;
            // error starts at 99 so a callback that never runs can't pass as 0, and a null json is
            // replaced so the wait still ends.
            socket.sendCmd("ping", new JSON(), "game", (c, json, code, cmd, ms) => { answer = json ?? new JSON(); error = code; });
            Assert.True(Wait(() => answer != null));
            Assert.Equal(0, error);
            // The answer carries the command name back in ret.
            Assert.Equal("ping", answer.ToString("ret"));
            socket.closeSocket();
        }
    }
}
