using System;
using Ark;
using GameServer;
using InGameCommunity;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Friends, gifts between them, profiles and the slot table's red envelopes through the game's own controllers, NetCnct and the server stand-in.
    public class SocialTests : IDisposable
    {
        readonly StandInServer server = TestHost.StartServer();

        public void Dispose()
        {
            EngineHost.Reset();
            server.Dispose();
        }

        /// <summary>A device login through NetCnct (in the lobby, as LobbyTests does it); returns the player's ark id.</summary>
        string LogIn(string device)
        {
            if (LoadSceneManager.Instance.NowState != SceneState.Lobby)
            {
                LoadSceneManager.Instance.LoadScene(SceneState.Lobby, SceneState.Lobby, false);
                Assert.True(TestHost.Wait(() => LoadSceneManager.Instance.NowState == SceneState.Lobby));
            }
            new GameObject("PingHost").AddComponent<PingHost>(); // the Login scene's, kept alive
            Local.SetString(SaveType.MACIDFV, device);
            NetCnct.Instance.ServerUrl = server.HttpBaseUrl;
            bool done = false;
            ArkClient.ArkCallback loggedIn = (t, st, data, sn, www, extra) => done = true;
            NetCnct.s_LoginCallback += loggedIn;
            NetCnct.Instance.Login(ArkClient.LoginType.Device);
            Assert.True(TestHost.Wait(() => done));
            NetCnct.s_LoginCallback -= loggedIn;
            return NetCnct.Instance.ArkID;
        }

        static FriendData Profile(string friendCode)
        {
            FriendData before = ProfileMessageCtrl.Instance.FriendData;
            ProfileMessageCtrl.Instance.SeneGetUserDisplay(friendCode);
            Assert.True(TestHost.Wait(() => ProfileMessageCtrl.Instance.FriendData != before));
            return ProfileMessageCtrl.Instance.FriendData;
        }

        static void AddFriend(string friendCode)
        {
            string msg = null;
            InviteFriendMessageCtrl.Instance.OnInviteFriendCallBack = m => msg = m;
            InviteFriendMessageCtrl.Instance.SendAddFriend(friendCode);
            Assert.True(TestHost.Wait(() => msg != null));
            Assert.Equal(string.Empty, msg);
        }

        static void Accept(string friendCode)
        {
            bool accepted = false;
            FriendRequestMessageCtrl.Instance.OnAccetpFriend = () => accepted = true;
            FriendRequestMessageCtrl.Instance.SeneAcceptFriend(friendCode, true);
            Assert.True(TestHost.Wait(() => accepted));
        }

        static void FriendList()
        {
            bool got = false;
            ArkClient.ArkCallback listed = (t, st, data, sn, www, extra) => got = true;
            FriendListCtrl.s_GetFriendListCallback += listed;
            FriendListCtrl.Instance.SeneGetFriendCmd();
            Assert.True(TestHost.Wait(() => got));
            FriendListCtrl.s_GetFriendListCallback -= listed;
        }

        [Fact]
        public void FriendRequestsComeFirstAndAreAcceptedOrDeletedThroughTheProfileAndTheList()
        {
            string carol = LogIn("social-carol");
            string alice = LogIn("social-alice");
            AddFriend(carol);
            Assert.Equal(3, Profile(carol).m_iFriendState); // asked by alice
            LogIn("social-carol");
            Accept(alice);
            string bob = LogIn("social-bob");
            AddFriend(alice);

            LogIn("social-alice");
            FriendList();
            var list = FriendListCtrl.Instance.m_FriendDataList;
            Assert.Equal(new[] { bob, carol }, list.ConvertAll(f => f.m_sFriendCode)); // the request first, though made later
            Assert.Equal(new[] { FriendData.Status.NeedToConfirm, FriendData.Status.AlreadyConfirm }, list.ConvertAll(f => f.m_Status));
            Assert.Equal(1, FriendListCtrl.Instance.FriendsCount);
            FriendData bobsProfile = Profile(bob);
            Assert.Equal(0, bobsProfile.m_iFriendState); // a request to alice: the add button accepts it
            Assert.Equal(1, Profile(carol).m_iFriendState);

            Accept(bob);
            FriendListCtrl.Instance.RefreshDataSelf(true, bob);
            Assert.Equal(2, FriendListCtrl.Instance.FriendsCount);
            bool deleted = false;
            ArkClient.ArkCallback onDelete = (t, st, data, sn, www, extra) => deleted = true;
            FriendListCtrl.s_DeleteFriendtCallback += onDelete;
            FriendListCtrl.Instance.SendDeleteFriend(carol);
            Assert.True(TestHost.Wait(() => deleted));
            FriendListCtrl.s_DeleteFriendtCallback -= onDelete;
            FriendListCtrl.Instance.RefreshDataSelf(false, carol);
            Assert.Equal(1, FriendListCtrl.Instance.FriendsCount);

            FriendList();
            var friend = Assert.Single(FriendListCtrl.Instance.m_FriendDataList);
            Assert.Equal((bob, FriendData.Status.AlreadyConfirm), (friend.m_sFriendCode, friend.m_Status));
            Assert.Equal(1, FriendListCtrl.Instance.FriendsCount);
            Assert.Equal(-1, Profile(carol).m_iFriendState);
        }

        [Fact]
        public void GiftToAFriendCostsGemsOnceADayAndIsCollectedOnce()
        {
            string bob = LogIn("gift-bob");
            string alice = LogIn("gift-alice");
            server.FindPlayer(alice).Gem = 60;
            AddFriend(bob);
            var gifts = new GiftOptionMessageCtrl();
            bool? enabled = null;
            gifts.OnItemInfoCallBack = ok => enabled = ok;
            gifts.SendGetGiftItemInfo(bob);
            Assert.True(TestHost.Wait(() => enabled != null));
            Assert.False(enabled); // not a friend yet
            LogIn("gift-bob");
            Accept(alice);
            LogIn("gift-alice");

            enabled = null;
            gifts.SendGetGiftItemInfo(bob);
            Assert.True(TestHost.Wait(() => enabled != null));
            Assert.True(enabled);
            Assert.Equal(60, gifts.dGemValue);
            var item = gifts.ItemDataAry[2]; // 100 gems: more than alice has
            JSON sent = null;
            bool replied = false;
            gifts.OnSendGiftCallBack = js => { sent = js; replied = true; };
            gifts.SendSendGift(Gift(bob, item.sItemID));
            Assert.True(TestHost.Wait(() => replied));
            Assert.Equal(60, server.FindPlayer(alice).Gem);
            item = gifts.ItemDataAry[1];
            replied = false;
            gifts.SendSendGift(Gift(bob, item.sItemID));
            Assert.True(TestHost.Wait(() => replied));
            Assert.Equal(60 - item.dCost, sent.ToJSON("user_info").ToDouble("gem"));
            bool closed = false;
            gifts.OnWindowClose = js => closed = true;
            gifts.SendGetGiftItemInfo(bob);
            Assert.True(TestHost.Wait(() => closed)); // one gift a day to him

            LogIn("gift-bob");
            var box = new GiftBoxPageCtrl();
            bool pulled = false;
            box.OnPullGiftBoxCallback = ok => pulled = ok;
            box.SendGetGiftInfo();
            Assert.True(TestHost.Wait(() => pulled));
            var gift = Assert.Single(box.GiftDataList);
            Assert.Equal((alice, "for you", item.dGiftValue), (gift.sUserID, gift.sMsg, gift.dGiftValue));
            double coins = server.FindPlayer(bob).Coin;
            GiftBoxPageCtrl.CollectGiftData collected = null;
            box.OnCollectGiftCallback = c => collected = c;
            box.SendCollectGift(gift.sGiftID);
            Assert.True(TestHost.Wait(() => collected != null));
            Assert.Equal((1, coins + item.dGiftValue), (collected.iResult, UserData.Instance.m_dCoinNum));
            collected = null;
            box.SendCollectGift(gift.sGiftID);
            Assert.True(TestHost.Wait(() => collected != null));
            Assert.Equal((0, coins + item.dGiftValue), (collected.iResult, UserData.Instance.m_dCoinNum));
        }

        [Fact]
        public void ASeatMatesBigWinRedEnvelopeIsGrabbedOnceAndCreditedThroughTheRoomSystem()
        {
            string bob = LogIn("envelope-bob");
            string alice = LogIn("envelope-alice");
            new GameObject("TopBarMainRoot").AddComponent<TopBarMainRoot>().m_CoinSymbolObj = new GameObject("coin");
            Resources.Load<GameObject>("TopBar").AddComponent<TopBarManager>();
            UnityEngine.Object.Instantiate(Resources.Load<GameObject>("TopBar"));
            JSON Ask(string trigger, string win) // the table's notice_user_status asks as SendGetRedEnvelope does
            {
                JSON req = new JSON(), got = null;
                req["trigger_user"] = trigger;
                req["win_type"] = win;
                NetCnct.Instance.SendCmd(CMD.GET_RED_ENVELOPE, req, (t, st, data, sn, www, extra) => got = data.ToJSON("data"), CmdData.LEVEL.IGNORE, 0f);
                Assert.True(TestHost.Wait(() => got != null));
                return got;
            }
            Assert.False(Ask(alice, "big_win").ToBoolean("available")); // her own win
            Assert.False(Ask(bob, "free_game").ToBoolean("available"));
            JSON envelope = Ask(bob, "big_win");
            Assert.True(envelope.ToBoolean("available"));
            double value = envelope.ToDouble("value"), coins = UserData.Instance.m_dCoinNum, serverCoins = server.FindPlayer(alice).Coin;
            bool grabbed = false;
            ArkClient.ArkCallback grab = (t, st, data, sn, www, extra) => { InGameRoomSystem.Instance.GetFreeRedEnvelopeCallback(t, st, data, sn, www, extra); grabbed = true; };
            InGameRoomSystem.Instance.CollectRedEnvelopeReward(false, value, grab);
            Assert.True(TestHost.Wait(() => grabbed));
            Assert.Equal((coins + value, serverCoins + value), (UserData.Instance.m_dCoinNum, server.FindPlayer(alice).Coin));
            grabbed = false;
            InGameRoomSystem.Instance.CollectRedEnvelopeReward(false, value, grab); // grabbed already
            Assert.True(TestHost.Wait(() => grabbed));
            Assert.Equal((coins + value, serverCoins + value), (UserData.Instance.m_dCoinNum, server.FindPlayer(alice).Coin));
        }

        static GiftOptionMessageCtrl.SendGiftData Gift(string receiver, string item)
        {
            JSON js = new JSON();
            js["ReceiverID"] = receiver;
            js["Msg"] = "for you";
            js["ItemID"] = item;
            return new GiftOptionMessageCtrl.SendGiftData(js);
        }
    }
}
