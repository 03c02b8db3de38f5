using System;
using Ark;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Job 4: server commands through the Ark client, the table socket, and request signing.
    public class NetworkTests : IDisposable
    {
        readonly StandInServer server = new StandInServer();

        public NetworkTests()
        {
            EngineHost.Reset();
            server.Start();
        }

        public void Dispose()
        {
            EngineHost.Reset();
            server.Dispose();
        }

        static bool Wait(Func<bool> done) => TestHost.Wait(done);

        ArkClient LoggedIn()
        {
            var client = new ArkClient();
            ArkClient.ResultStatus? status = null;
            client.Login((type, s, data, sn, www, extra) => status = s, server.HttpBaseUrl, ArkClient.LoginType.Device, 10, null, "", "", "device-1");
            Assert.True(Wait(() => status != null));
            Assert.Equal(ArkClient.ResultStatus.Success, status);
            Assert.False(string.IsNullOrEmpty(client.ArkId));
            return client;
        }

        [Fact]
        public void SignsRequestsWithHmacSha1OfTheBase64Text()
        {
            Assert.Equal("1cf53d4e13a84eba28bc71953959fa0753928a4d", BaseFunc_Crypt.encodeRequest("{\"a\":1}", "key"));
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", BaseFunc_Crypt.GetMD5Hash(System.Text.Encoding.UTF8.GetBytes("abc")));
        }

        [Fact]
        public void CommandRepliesReachTheCallbackWithTheirData()
        {
            var client = LoggedIn();
            JSON reply = null;
            ArkClient.ResultStatus status = ArkClient.ResultStatus.NetworkError;
            var data = new JSON();
            data["device"] = "test";
            client.SendCmd("game", "LOGIN", data, (type, s, cmdData, sn, www, extra) => { status = s; reply = cmdData; }, "7");
            Assert.True(Wait(() => reply != null));
            Assert.Equal(ArkClient.ResultStatus.Success, status);
            Assert.Equal(0, reply.ToJSON("status").ToInt("id"));
            Assert.True(reply.ToJSON("data").ToJSON("user_status").ToDouble("coin") > 0);

            // A session whose token the server no longer knows is told so, not answered.
            client.ArkToken = "stale";
            reply = null;
            client.SendCmd("game", "LOGIN", data, (type, s, cmdData, sn, www, extra) => { status = s; reply = cmdData ?? new JSON(); }, "8");
            Assert.True(Wait(() => reply != null));
            Assert.Equal(ArkClient.ResultStatus.InvalidToken, status);
        }

        [Fact]
        public void TableSocketAuthenticatesThenAnswersACommand()
        {
            var socket = new ArkSocketClient(LoggedIn());
            ArkSocketClient joined = null;
            bool done = false;
            socket.tableFastJoin((c, json) => { joined = c; done = true; }, (c, json) => { }, c => { });
            Assert.True(Wait(() => done));
            Assert.NotNull(joined);
            JSON answer = null;
            int error = 99;
            socket.sendCmd("ping", new JSON(), "game", (c, json, code, cmd, ms) => { answer = json ?? new JSON(); error = code; });
            Assert.True(Wait(() => answer != null));
            Assert.Equal(0, error);
            Assert.Equal("ping", answer.ToString("ret"));
            socket.closeSocket();
        }
    }
}
