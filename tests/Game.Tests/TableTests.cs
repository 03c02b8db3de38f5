using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Ark;
using EntityLibrary;
using GameServer;
using InGameCommunity;
using TorvoVel;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Static tables loaded from their binary streams and looked up by key.
    public class TableTests
    {
        static MemoryStream BetStream(params (uint index, uint bet)[] rows)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            foreach (var text in new[] { "Index", "UINT", "Bet", "UINT" })
            {
                var bytes = Encoding.UTF8.GetBytes(text);
                writer.Write((ushort)bytes.Length);
                writer.Write(bytes);
            }
            writer.Write(rows.Length);
            foreach (var row in rows) { writer.Write(row.index); writer.Write(row.bet); }
            stream.Position = 0;
            return stream;
        }

        [Fact]
        public void LoadsRowsAndFindsThemByKey()
        {
            var table = new GenericTable<BetList>();
            Assert.True(table.Load(BetStream((1, 10), (2, 50)), new BetList()));
            Assert.Equal(2, table.Count);
            Assert.Equal(50u, table.GetData(2).Bet);
            Assert.Null(table.GetData(3));
            Assert.Equal(196613u, new DoubleKey(3, 5).UIntKey);
            Assert.Equal(66051u, new TripleKey(1, 2, 3).UIntKey);
        }

        [Fact]
        public void RefusesDuplicateKeysAndWrongHeaders()
        {
            var table = new GenericTable<BetList>();
            Assert.False(table.Load(BetStream((1, 10), (1, 20)), new BetList()));
            Assert.Equal(10u, table.GetData(1).Bet);

            var wrong = BetStream((1, 10));
            wrong.Position = 2; wrong.WriteByte((byte)'X'); wrong.Position = 0;
            Assert.False(table.Load(wrong, new BetList()));
            Assert.Equal(0, table.Count);
        }
    }

    // The slot table: a level-2 player entering a machine from the lobby is seated at a slot table (the machine's
    // table content, the together system over the lobby socket); a seat mate (another device, seated through its own
    // socket) is seen, and an emoji and a gift go each way through the table's own handlers; his big win's red envelope is
    // grabbed by its tap.
    public class SlotTableTests : IDisposable
    {
        readonly StandInServer server = Boot();

        /// <summary>The start's lobby run with the table's singletons of this process forgotten (a machine entered past level 1
        /// in an earlier test leaves them joined to that test's server); a launch makes its own.</summary>
        static StandInServer Boot()
        {
            ForgetTogether();
            return TestHost.Boot("lobby");
        }

        /// <summary>The room system and the social clients are the game's singletons: the next run makes its own.</summary>
        static void ForgetTogether()
        {
            foreach (var (type, field) in new[] { (typeof(LobbyClient), "s_Instance"), (typeof(LanlaRia.GameClient), "inst_allmanager"), (typeof(InGameRoomSystem), "_instance") })
                type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }

        public void Dispose()
        {
            ForgetTogether();
            EngineHost.Reset();
            server.Dispose();
        }


        /// <summary>
        /// The player (level 2: the table shows from there) enters a machine from the lobby and its table connects; a seat
        /// mate (another device logged in, seated at a slot table through its own socket) sits at it. heard: the together
        /// pushes the mate gets.
        /// </summary>
        (StandInServer.Player me, ArkClient mate, ArkSocketClient socket, TableController table) SeatAMate(List<JSON> heard)
        {
            var me = server.FindPlayer(NetCnct.Instance.ArkID);
            me.Level = 2;
            Lobby.Enter("dalverexWitchForest");
            var table = UnityEngine.Object.FindObjectOfType<TableController>();
            Assert.True(TestHost.Wait(() => InGameRoomSystem.Instance.IsSocketConnect && table.m_bIsGiftInfoLoad));
            var mate = new ArkClient();
            ArkClient.ResultStatus? status = null;
            mate.Login((t, s, d, sn, www, extra) => status = s, server.HttpBaseUrl, ArkClient.LoginType.Device, 10, null, "", "", "mate-device");
            Assert.True(TestHost.Wait(() => status != null));
            server.FindPlayer(mate.ArkId).Nickname = "Mate";
            var socket = new ArkSocketClient(mate);
            socket.tableFastJoin((c, j) => { }, (c, j) => { if (j.ToString("sys") == "together") heard.Add(j.ToJSON("data")); }, c => { }, "");
            Assert.True(TestHost.Wait(() => table.GetSeatIDByUser(mate.ArkId) >= 0));
            return (me, mate, socket, table);
        }

        [Fact]
        public void ASeatMateIsSeenAndEmojiAndGiftsGoBothWays()
        {
            var heard = new List<JSON>();
            var (me, mate, socket, table) = SeatAMate(heard);
            Seat[] seats = TestHost.Field<Seat[]>(table, "m_SeatAry");
            Seat mateSeat = seats[table.GetSeatIDByUser(mate.ArkId)], mySeat = seats[table.GetSeatIDByUser(me.ArkId)];
            Assert.Equal("Mate", TestHost.Field<UILabel>(TestHost.Field<InGameCommunity.PlayerInfo>(mateSeat, "m_PlayerInfo"), "m_NameLabel").text);

            // Emoji: the picker's third icon reaches the mate; the mate's fifth shows on its seat.
            var picker = UnityEngine.Object.FindObjectOfType<EmojiPicker>();
            picker.OnClickExpressionBtn();
            picker.OnClickExpressionIcon("Emoji_icon_3");
            Assert.True(TestHost.Wait(() => heard.Any(d => d.ToString("user_id") == me.ArkId && d.ToString("id") == "2")));
            socket.sendCmd("send_emoticon", new JSON { ["type"] = "normal", ["id"] = "4" }, "together");
            Assert.True(TestHost.Wait(() => TestHost.Field<NGUISpriteChange>(TestHost.Field<Emoji>(mateSeat, "m_Emoji"), "m_EmojiSprite").mSprite.spriteName == "Emoji_icon_5"));

            // Gifts: the mate's seat menu's gift button, the window's send: the mate hears it and the price is taken; the
            // mate's cake lands on the player's seat.
            mateSeat.ClickPlayerInfoAndShowMenu();
            mateSeat.ClickSendGiftBtn();
            double coins = me.Coin;
            UnityEngine.Object.FindObjectOfType<GiftProductWindow>().ClickSendOne();
            Assert.True(TestHost.Wait(() => heard.Any(d => d.ToString("send") == me.ArkId && d.ToInt("item_type") == 1)));
            Assert.Equal(coins - StandInServer.TableGifts[0].Price, me.Coin);
            Assert.True(TestHost.Wait(() => UserData.Instance.m_dCoinNum == me.Coin));
            socket.sendCmd("send_gift", new JSON { ["receive"] = new[] { me.ArkId }, ["item_type"] = "2" }, "together");
            var gift = TestHost.Field<UISprite>(TestHost.Field<InGameCommunity.PlayerInfo>(mySeat, "m_PlayerInfo"), "m_GiftSprite");
            Assert.True(TestHost.Wait(() => gift.gameObject.activeSelf && gift.spriteName == "gift_2"));
            socket.closeSocket();
        }

        // A seat mate's big win (his game's notice through the table) puts a red envelope on his seat; its tap grabs it
        // (GET_FREE_RED_ENVELOPE) and credits the player once; a second tap takes nothing. His free game offers none.
        [Fact]
        public void ASeatMatesBigWinRedEnvelopeIsGrabbedOnceByItsTap()
        {
            var (me, mate, socket, table) = SeatAMate(new List<JSON>());
            int asked = 0;
            var ask = server.CmdHandlers["GET_RED_ENVELOPE"];
            server.CmdHandlers["GET_RED_ENVELOPE"] = (p, d) => { asked++; return ask(p, d); };
            var envelopes = InGameRoomSystem.Instance.m_RedEnvelopeJsons;
            int seat = table.GetSeatIDByUser(mate.ArkId);
            socket.sendCmd("notice_user_status", new JSON { ["trigger_user"] = mate.ArkId, ["win_status"] = "free_game" }, "together");
            socket.sendCmd("notice_user_status", new JSON { ["trigger_user"] = mate.ArkId, ["win_status"] = "big_win" }, "together");
            Assert.True(TestHost.Wait(() => envelopes[seat] != null));
            Assert.Equal(1, asked);

            double coins = me.Coin, shown = UserData.Instance.m_dCoinNum, value = envelopes[seat].ToDouble("value");
            var envelope = TestHost.Field<RedEnvelopeManager>(TestHost.Field<Seat[]>(table, "m_SeatAry")[seat], "m_RedEnvelope");
            envelope.OnClickRedEnvelope();
            Assert.True(TestHost.Wait(() => UserData.Instance.m_dCoinNum == shown + value));
            Assert.Equal(coins + value, me.Coin);
            envelope.OnClickRedEnvelope();
            EngineHost.RunFrames(60);
            Assert.Equal((coins + value, shown + value), (me.Coin, UserData.Instance.m_dCoinNum));
            socket.closeSocket();
        }
    }
}
