using System;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Friends and the mail box from the lobby (21): the friends window of the down bar lists friends and requests, a row
    // opens the player's profile, whose add button accepts a request and whose message button opens a chat (15); the top
    // bar's mail box pulls gifts and messages; the add page finds a player by the friend code his settings show; a
    // friend's profile sends a gift through the gift windows (the slot table's red envelopes: SlotTableTests); the own
    // profile's achievements tab lists the server's achievements and pays a reached one's reward once; the down bar's
    // collect button lists a friend's shared coupon and credits it once; the friends window's member tab binds another
    // player's leader code and pays the member reward once. NetCnct and the server stand-in throughout.
    public class SocialTests : IDisposable
    {
        StandInServer server = TestHost.StartServer();

        public void Dispose()
        {
            EngineHost.Reset();
            server.Dispose();
        }

        /// <summary>The start's lobby run (in place of the bare server); returns the server's player.</summary>
        StandInServer.Player Boot(bool startUpDone = false)
        {
            server.Dispose();
            server = startUpDone ? TestHost.BootToLobby() : TestHost.Boot("lobby");
            return server.FindPlayer(NetCnct.Instance.ArkID);
        }

        /// <summary>Another player (a) as the server knows one; a request from a to b, accepted by b when asked.</summary>
        void Ask(StandInServer.Player a, StandInServer.Player b, bool accepted)
        {
            server.CmdHandlers["ADD_FRIEND"](a, new JsonObject { ["id_code"] = b.ArkId });
            if (accepted) server.CmdHandlers["ACCEPT_FRIEND"](b, new JsonObject { ["friend_id"] = a.ArkId, ["is_accepted"] = true });
        }

        static T[] Rows<T>(Component window, int count) where T : Component
        {
            T[] rows = null;
            Assert.True(TestHost.Wait(() => (rows = window.GetComponentsInChildren<T>()).Length == count), typeof(T).Name + ": " + rows?.Length);
            return rows;
        }

        [Fact]
        public void FriendsWindowListsRequestsFirstAndTheProfileAcceptsARequestOnce()
        {
            var me = Boot();
            StandInServer.Player ann = server.AddPlayer("Ann"), bob = server.AddPlayer("Bob"), cy = server.AddPlayer("Cy");
            Ask(me, bob, true);
            Ask(ann, me, false);
            Ask(cy, me, false);
            int accepts = 0;
            var accept = server.CmdHandlers["ACCEPT_FRIEND"];
            server.CmdHandlers["ACCEPT_FRIEND"] = (p, d) => { accepts++; return accept(p, d); };

            DownBarManager.MonoRef.ClickFriendButton();
            var window = UnityEngine.Object.FindObjectOfType<FriendMessageWindow>();
            var rows = Rows<PersonalSocialBox>(window, 3);
            Assert.Equal(new[] { "Ann", "Cy", "Bob" }, Array.ConvertAll(rows, r => r.m_NameLabel.text)); // the requests first
            Assert.Equal(1, FriendListCtrl.Instance.FriendsCount);

            rows[0].OnClick(); // Ann's profile: her request, so its add button accepts it
            ProfileMessageWindow profile = null; // shown once her data came (the Ctrl keeps an earlier test's player until then)
            Assert.True(TestHost.Wait(() => (profile = UnityEngine.Object.FindObjectOfType<ProfileMessageWindow>())?.m_NickName.text == "Ann"));
            Assert.Equal((0, "Ann"), (ProfileMessageCtrl.Instance.FriendData.m_iFriendState, profile.m_NickName.text));
            profile.ClickAddFriendButton();
            Assert.True(TestHost.Wait(() => FriendListCtrl.Instance.FriendsCount == 2));
            profile.ClickAddFriendButton(); // again: no request left, the server refuses and nothing changes
            Assert.True(TestHost.Wait(() => accepts == 2));
            EngineHost.RunFrames(10);
            Assert.Equal(2, FriendListCtrl.Instance.FriendsCount);
            Assert.Equal(FriendData.Status.AlreadyConfirm, FriendListCtrl.Instance.m_FriendDataList.Find(f => f.m_sFriendCode == ann.ArkId).m_Status);
            Assert.Equal(FriendData.Status.NeedToConfirm, FriendListCtrl.Instance.m_FriendDataList.Find(f => f.m_sFriendCode == cy.ArkId).m_Status);
            Assert.Equal(2, server.CmdHandlers["GET_FRIENDS"](me, new JsonObject())["user_friend_count"].GetValue<int>());

            profile.ClickXButton();
            Assert.True(TestHost.Wait(() => UnityEngine.Object.FindObjectOfType<ProfileMessageWindow>() == null));
            rows[2].OnClick(); // Bob's profile: a friend, its delete button ends it
            Assert.True(TestHost.Wait(() => ProfileMessageCtrl.Instance.FriendData?.m_sFriendCode == bob.ArkId && UnityEngine.Object.FindObjectOfType<ProfileMessageWindow>() != null));
            Assert.Equal(1, ProfileMessageCtrl.Instance.FriendData.m_iFriendState);
            UnityEngine.Object.FindObjectOfType<ProfileMessageWindow>().ClickDelFriendButton();
            Assert.True(TestHost.Wait(() => server.CmdHandlers["GET_FRIENDS"](me, new JsonObject())["user_friend_count"].GetValue<int>() == 1));
            Assert.Equal(1, FriendListCtrl.Instance.FriendsCount);
        }

        [Fact]
        public void MailBoxShowsTheGiftsAndMessagesItPullsAndCollectsAGiftOnce()
        {
            var me = Boot();
            StandInServer.Player ann = server.AddPlayer("Ann"), bob = server.AddPlayer("Bob");
            foreach (var (from, gems) in new[] { (ann, 10), (bob, 50) })
            {
                Ask(from, me, true);
                from.Gem = gems;
                server.CmdHandlers["SEND_GIFT"](from, new JsonObject { ["receiver_id"] = me.ArkId, ["item_id"] = "gem_" + gems, ["msg"] = "gift", ["type"] = "gem_to_coin" });
                server.CmdHandlers["PUSH_MSG"](from, new JsonObject { ["user_id"] = me.ArkId, ["msg"] = "hi from " + from.Nickname });
            }

            TopBarManager.MonoRef.OpenMailBoxWindow(); // it opens on the gifts
            var window = UnityEngine.Object.FindObjectOfType<MailBoxMainMessageWindow>();
            var gifts = Rows<GiftListItem>(window, 2);
            Assert.Equal(new[] { ("Bob", 50000.0), ("Ann", 10000.0) }, Array.ConvertAll(gifts, g => (g.Data.sUserName, g.Data.dGiftValue))); // newest first
            gifts[0].ClickCollectBtn();
            Assert.True(TestHost.Wait(() => me.Coin == 150000 && UserData.Instance.m_dCoinNum == 150000));
            gifts[0].ClickCollectBtn(); // a second tap on the collected gift does nothing
            EngineHost.RunFrames(30);
            Assert.Equal((150000.0, 150000.0), (me.Coin, UserData.Instance.m_dCoinNum));

            window.m_TabButton.m_TabButtonList[1].SendMessage("OnClick"); // the messages tab
            var messages = Rows<MessageListItem>(window, 2);
            Assert.Equal(new[] { "hi from Ann", "hi from Bob" }, messages.Select(m => m.m_Message.text).OrderBy(m => m));
        }

        // The down bar's collect button: the coupon a friend shared from his big win (the share-win window's SHARE_COUPON), listed
        // and collected once.
        [Fact]
        public void DownBarsCollectButtonListsAFriendsSharedCouponAndCreditsItOnce()
        {
            var me = Boot();
            var ann = server.AddPlayer("Ann");
            Ask(ann, me, true);
            server.SlotStrips["G56"] = new[] { new[] { StandInServer.Wild } }.SelectMany(s => Enumerable.Repeat(s, StandInServer.Reels)).ToArray(); // her spin: a big win
            server.CmdHandlers["START_GAME_EX"](ann, new JsonObject { ["game_id"] = "G56" });
            var bigWin = server.CmdHandlers["SPIN_EX"](ann, new JsonObject { ["bet_id"] = 0 })["social_data"]["big_win_info"];
            server.CmdHandlers["SHARE_COUPON"](ann, new JsonObject { ["coupon_id"] = bigWin["coupon_id"].DeepClone() });

            DownBarManager.MonoRef.ClickCollectButton();
            var row = Rows<CouponShareItem>(Shown<CollectMessageWindow>(), 1)[0];
            double worth = Math.Floor((double)bigWin["big_win"] / 100); // a hundredth of her win
            Assert.Equal(("Ann", worth.ToString("N0"), true), (row.m_NameLabel.text, row.m_CoinLabel.text, row.m_ButtonCoin.activeSelf));
            double coin = me.Coin;
            TestHost.Answered(server, "COLLECT_COUPON", row.OnClickCollect);
            Assert.True(TestHost.Wait(() => UserData.Instance.m_dCoinNum == coin + worth));
            Assert.Equal(coin + worth, me.Coin);
            Assert.False(row.m_ButtonCoin.activeSelf); // collected: no button to collect it again
        }

        /// <summary>A player whose own device has signed in before (the server's /ark/login), so the game can log in as it.</summary>
        StandInServer.Player DevicePlayer(string device, string nickname)
        {
            using var http = new System.Net.Http.HttpClient();
            var form = new System.Net.Http.FormUrlEncodedContent(new System.Collections.Generic.Dictionary<string, string>
                { ["from_type"] = "android", ["from_id"] = device, ["from_token"] = device, ["device_id"] = device });
            string reply = http.PostAsync(server.HttpBaseUrl + "/ark/login", form).Result.Content.ReadAsStringAsync().Result;
            var player = server.FindPlayer((string)JsonNode.Parse(reply)["ark_id"]);
            player.Nickname = nickname;
            return player;
        }

        [Fact]
        public void MessageFromAFriendsProfileReachesTheirMailBoxUntilDeleted()
        {
            server.Dispose();
            server = TestHost.BootToLobby();
            var me = server.FindPlayer(NetCnct.Instance.ArkID);
            var bob = DevicePlayer("chat-bob", "Bob");
            Ask(me, bob, true);
            int pushes = 0;
            var push = server.CmdHandlers["PUSH_MSG"];
            server.CmdHandlers["PUSH_MSG"] = (p, d) => { pushes++; return push(p, d); };

            DownBarManager.MonoRef.ClickFriendButton();
            Rows<PersonalSocialBox>(UnityEngine.Object.FindObjectOfType<FriendMessageWindow>(), 1)[0].OnClick(); // Bob's profile
            ProfileMessageWindow profile = null;
            Assert.True(TestHost.Wait(() => (profile = UnityEngine.Object.FindObjectOfType<ProfileMessageWindow>())?.m_NickName.text == "Bob"));
            profile.ClickSendMessageButton();
            var chat = UnityEngine.Object.FindObjectOfType<ChatRoomMessageWindow>();
            chat.ClickSendButton(); // nothing typed: nothing is sent
            chat.m_Input.value = "see you at the slots";
            chat.ClickSendButton();
            Assert.Equal("see you at the slots", Rows<UILabel>(chat.m_Grid, 1)[0].text); // shown once the server took it
            Assert.Equal(1, pushes);
            chat.ClickXButton();
            Assert.True(TestHost.Wait(() => chat == null));

            TestHost.LogIn(server, "chat-bob", true); // Bob's turn
            TopBarManager.MonoRef.OpenMailBoxWindow();
            var window = UnityEngine.Object.FindObjectOfType<MailBoxMainMessageWindow>();
            Assert.True(TestHost.Wait(() => window.m_TabButton.m_isTabOnSelectList[0])); // it opens on the gifts
            window.m_TabButton.m_TabButtonList[1].SendMessage("OnClick"); // the messages tab
            var row = Rows<MessageListItem>(window, 1)[0];
            Assert.Equal((me.Nickname, "see you at the slots", true), (row.m_NameLabel.text, row.m_Message.text, row.m_NewMsgObj.activeSelf));
            row.Click(); // Bob reads it: the chat window shows the talk, the row's new mark goes off
            Assert.Equal("see you at the slots", Rows<UILabel>(UnityEngine.Object.FindObjectOfType<ChatRoomMessageWindow>().m_Grid, 1)[0].text);
            Assert.False(row.m_NewMsgObj.activeSelf);
            var list = window.GetComponentInChildren<MessageGridListView>();
            list.ClickEditButton();
            row.DoRemove(); // the row's remove button, shown in edit mode
            Rows<MessageListItem>(window, 0);
            Assert.True(list.m_NoMessageLabel.gameObject.activeSelf);
            Assert.True(TestHost.Wait(() => server.CmdHandlers["PULL_MAILBOX"](bob, new JsonObject())["mail_list"].AsArray().Count == 0));
        }

        static T Shown<T>() where T : Component
        {
            T window = null;
            Assert.True(TestHost.Wait(() => (window = UnityEngine.Object.FindObjectOfType<T>()) != null), typeof(T).Name + " not shown");
            return window;
        }

        /// <summary>The friends window's row of that player, tapped: his profile, once his data came.</summary>
        static ProfileMessageWindow Profile(int rows, int row, string nickname)
        {
            DownBarManager.MonoRef.ClickFriendButton();
            Rows<PersonalSocialBox>(Shown<FriendMessageWindow>(), rows)[row].OnClick();
            ProfileMessageWindow profile = null;
            Assert.True(TestHost.Wait(() => (profile = UnityEngine.Object.FindObjectOfType<ProfileMessageWindow>())?.m_NickName.text == nickname));
            return profile;
        }

        [Fact]
        public void FriendFoundByTheCodeHisSettingsShowIsAskedAndAcceptsFromHisFriendList()
        {
            server.Dispose();
            server = TestHost.BootToLobby();
            var ann = DevicePlayer("add-ann", "Ann");
            var bob = DevicePlayer("add-bob", "Bob");
            TestHost.LogIn(server, "add-bob", true);
            TopBarManager.MonoRef.OpenToolWindow(); // Bob's settings show his friend code
            var settings = Shown<SettingMessageWindow>();
            string code = null;
            Assert.True(TestHost.Wait(() => (code = settings.m_FriendCodeLabel.text) != string.Empty));
            settings.ClickXButton();

            // Ann types it on the friends window's add page: his profile (the code shown), whose add button asks him.
            TestHost.LogIn(server, "add-ann", true);
            DownBarManager.MonoRef.ClickFriendButton();
            var friends = Shown<FriendMessageWindow>();
            friends.m_TabButtonManager.m_TabButtonList[1].SendMessage("OnClick");
            Assert.True(TestHost.Wait(() => friends.m_AddFriendWindow.m_FriendLimitLabel.text == "Friends: 0 / 50"), friends.m_AddFriendWindow.m_FriendLimitLabel.text); // her space (VIP 1)
            friends.m_AddFriendWindow.m_FriendCodeInputLabel.text = code;
            friends.m_AddFriendWindow.ClickSearchButton();
            ProfileMessageWindow profile = null;
            Assert.True(TestHost.Wait(() => (profile = UnityEngine.Object.FindObjectOfType<ProfileMessageWindow>())?.m_NickName.text == "Bob"));
            Assert.Equal((code, -1), (profile.m_FriendCode.text, ProfileMessageCtrl.Instance.FriendData.m_iFriendState));
            TestHost.Answered(server, "ADD_FRIEND", profile.ClickAddFriendButton);
            profile.ClickXButton();
            friends.ClickXButton();

            // Bob's friend list shows her request; her profile's add button accepts it.
            TestHost.LogIn(server, "add-bob", true);
            profile = Profile(1, 0, "Ann");
            profile.ClickAddFriendButton();
            Assert.True(TestHost.Wait(() => FriendListCtrl.Instance.FriendsCount == 1));
            Assert.Equal(1, server.CmdHandlers["GET_FRIENDS"](ann, new JsonObject())["user_friend_count"].GetValue<int>());
        }

        // The friends window's member tab (the recommend program), shown once the server offers it: another player's leader
        // code typed and bound (her id and nickname shown to confirm), then the member reward collected once.
        [Fact]
        public void MemberTabBindsAnotherPlayersLeaderCodeAndCollectsTheMemberRewardOnce()
        {
            var me = Boot();
            var ann = server.AddPlayer("Ann");
            string code = (string)server.CmdHandlers["GET_RECOMMEND_INFO"](ann, new JsonObject())["leader_data"]["code"];

            TestHost.Answered(server, "GET_RECOMMEND_INFO", DownBarManager.MonoRef.ClickFriendButton); // the window asks whether to show the tab
            var friends = Shown<FriendMessageWindow>();
            var tab = friends.m_TabButtonManager.m_TabButtonList[2];
            Assert.True(tab.gameObject.activeSelf);
            tab.SendMessage("OnClick");
            MemberManager page = friends.m_MemberWindow;
            UIButton bind = TestHost.Field<UIButton>(page, "m_BindLeaderButton"), collect = TestHost.Field<UIButton>(page, "m_MemberRewardButton");
            Assert.True(TestHost.Wait(() => TestHost.Field<UILabel>(page, "m_LeaderCode").text.Length > 0)); // his own code
            Assert.False(collect.isEnabled); // no leader bound yet

            page.GetComponentInChildren<UIInput>().value = code;
            TestHost.Answered(server, "GET_LEADER_USER_INFO", () => bind.SendMessage("OnClick"));
            Transform box = TestHost.Field<Transform>(page, "m_WantBindInfoMsg");
            Assert.Equal((true, "ID:" + ann.ArkId, "Ann"), (box.gameObject.activeSelf, TestHost.Field<UILabel>(page, "m_WantBindIDLabel").text, TestHost.Field<UILabel>(page, "m_WantBindNicknameLabel").text));
            TestHost.Answered(server, "BIND_LEADER", () => box.Find("OKButton").SendMessage("OnClick"));
            Assert.Equal((false, false, true), (box.gameObject.activeSelf, bind.isEnabled, collect.isEnabled)); // bound: no second bind

            double coin = me.Coin;
            TestHost.Answered(server, "COLLECT_MEMBER_REWARD", () => collect.SendMessage("OnClick"));
            Assert.Equal((coin + StandInServer.RecommendCoins, coin + StandInServer.RecommendCoins), (me.Coin, UserData.Instance.m_dCoinNum));
            Assert.Equal(StandInServer.RecommendCoins.ToString("N0"), TestHost.Field<UILabel>(page, "m_BindRewardValue").text);
            Assert.False(collect.isEnabled);
            Transform message = TestHost.Field<Transform>(page, "m_BindRewardMsg");
            Assert.True(TestHost.Wait(() => message.gameObject.activeSelf)); // after the reward's animation
            message.Find("CloseButton").SendMessage("OnClick");
            Assert.False(TestHost.Field<Transform>(page, "m_BindRewardPanel").gameObject.activeSelf);
        }

        [Fact]
        public void OwnProfilesEditNameButtonRenamesThePlayerTheFirstTimeFree()
        {
            var me = Boot();
            UnityEngine.Object.FindObjectOfType<FH_Profile>().OnClickProfileBtn(); // the top bar's player picture
            ProfileMessageWindow profile = Shown<ProfileMessageWindow>();
            Assert.True(TestHost.Wait(() => profile.m_EditNickName.gameObject.activeSelf));
            profile.ClickEditNickNameButton();
            ChangeNickNameMessage rename = Shown<ChangeNickNameMessage>();
            rename.GetComponentInChildren<UIInput>(true).value = "Neo";
            TestHost.Answered(server, "CHANGE_USER_NICKNAME", rename.OnClickOkBtn);
            Assert.Equal(("Neo", 0.0), (me.Nickname, me.Gem));
            Assert.True(TestHost.Wait(() => UnityEngine.Object.FindObjectsOfType<ProfileMessageWindow>().Any(w => w.m_NickName.text == "Neo"))); // shown again
            Assert.Null(UnityEngine.Object.FindObjectOfType<ChangeNickNameMessage>());
        }

        // The own profile's flag button (once the lobby's start-up and the beginner's guide are done) lists the flag config's
        // countries, each with its own flag; a flag tapped and confirmed sets the player's country (SET_USER_DISPLAY_COUNTRY),
        // which the server keeps: the profile shows it, and shows it again when opened anew. The guide's dark cover stays dark.
        [Fact]
        public void OwnProfilesFlagListSetsTheCountryTheServerKeeps()
        {
            var me = Boot(true);
            UnityEngine.Object.FindObjectOfType<FH_Profile>().OnClickProfileBtn();
            ProfileMessageWindow profile = Shown<ProfileMessageWindow>();
            Assert.True(TestHost.Wait(() => profile.m_CountryName.text == "USA"), profile.m_CountryName.text); // the server's first country
            profile.ClickFlagButton();
            FlagSelectMessageWindow window = Shown<FlagSelectMessageWindow>();
            FlagBtn[] flags = Rows<FlagBtn>(window, 6);
            Assert.Equal(("Flag_of_the_United_States", "United States"), (flags[0].m_Flag.spriteName, window.m_ChooseCountryLabel.text));
            Assert.Equal(6, flags.Select(f => f.m_Flag.spriteName).Distinct().Count());
            flags[5].SendMessage("OnClick");
            Assert.Equal("Unknown", window.m_ChooseCountryLabel.text); // the last flag (FA) by its place
            flags[3].SendMessage("OnClick");
            Assert.Equal("Japan", window.m_ChooseCountryLabel.text);
            TestHost.Answered(server, "SET_USER_DISPLAY_COUNTRY", window.ClickOKButton);
            Assert.Equal("JP", me.Country);
            Assert.Equal(("Flag_of_Japan", "JPN"), (profile.m_Flag.spriteName, profile.m_CountryName.text));
            Assert.Null(UnityEngine.Object.FindObjectOfType<FlagSelectMessageWindow>());
            profile.ClickXButton();
            Assert.True(TestHost.Wait(() => UnityEngine.Object.FindObjectOfType<ProfileMessageWindow>() == null));
            UnityEngine.Object.FindObjectOfType<FH_Profile>().OnClickProfileBtn();
            Assert.True(TestHost.Wait(() => UnityEngine.Object.FindObjectOfType<ProfileMessageWindow>()?.m_CountryName.text == "JPN"));
            Assert.DoesNotContain("Flag", Resources.Load<GameObject>("BlackScreenBlock").GetComponent<UISprite>().spriteName ?? "");
        }

        // A friend's profile offers no flag button: its profile tab, tapped back to from the achievements tab, keeps it off.
        [Fact]
        public void FriendsProfileKeepsItsFlagButtonOffOnItsProfileTab()
        {
            var me = Boot();
            var bob = server.AddPlayer("Bob");
            Ask(me, bob, true);
            ProfileMessageWindow profile = Profile(1, 0, "Bob");
            Assert.False(profile.m_EditCountry.isEnabled);
            profile.m_TabButtonManager.m_TabButtonList[1].SendMessage("OnClick"); // the achievements tab
            profile.m_TabButtonManager.m_TabButtonList[0].SendMessage("OnClick"); // back to the profile
            Assert.True(profile.m_ProfilePageObj.activeSelf);
            Assert.False(profile.m_EditCountry.isEnabled);
        }

        [Fact]
        public void OwnProfilesAchievementsTabListsTheServersProgressAndPaysAReachedOnesRewardOnce()
        {
            var me = Boot();
            UnityEngine.Object.FindObjectOfType<FH_Profile>().OnClickProfileBtn();
            ProfileMessageWindow profile = Shown<ProfileMessageWindow>();
            Assert.True(TestHost.Wait(() => profile.m_AchievementPoint.text == "0")); // none reached
            profile.m_TabButtonManager.m_TabButtonList[1].SendMessage("OnClick"); // the achievements tab
            AchievementMessageWindow window = Shown<AchievementMessageWindow>();
            AchievementMenuBtn[] menu = Rows<AchievementMenuBtn>(window.m_BtnRoot, 3); // the sub-categories hidden
            Assert.Equal(new[] { "Summary", "General", "Game" }, menu.Select(b => b.m_Data.m_sTitle));
            Assert.Equal(new[] { "Summary", "General", "Game" }, Rows<AchievementSummeryBar>(window.m_SummeryRoot, 3).Select(b => b.name));
            menu[2].Click(); // Game: its spins and wins, none reached
            AchievementDetail[] rows = Rows<AchievementDetail>(window.m_DetailRoot, 5);
            Assert.Equal("0/1", rows.Single(r => r.m_Data.m_sID == "000101").m_ProgressLabel.text);
            Assert.DoesNotContain(rows, r => r.m_CollectButton.activeSelf);

            // The settings' rate-our-app: the server counts its achievement, "000701", reached.
            UnityEngine.Object.FindObjectOfType<TopBarManager>().OpenToolWindow();
            SettingMessageWindow settings = Shown<SettingMessageWindow>();
            TestHost.Answered(server, "UPDATE_ACHIEVEMENT_SCORE_ON_GENERAL", settings.RateOurAppButton);
            settings.ClickXButton();
            menu[1].Click(); // General: the rate-our-app, reached, its reward waiting
            AchievementDetail row = Rows<AchievementDetail>(window.m_DetailRoot, 1)[0];
            Assert.Equal(("000701", "1/1", "2,000", true), (row.m_Data.m_sID, row.m_ProgressLabel.text, row.m_RewardLabel.text, row.m_CollectButton.activeSelf));
            double coins = me.Coin;
            TestHost.Answered(server, "GET_ACHIEVEMENT_REWARD", row.OnClickCollect);
            Assert.Equal((coins + 2000, coins + 2000), (me.Coin, UserData.Instance.m_dCoinNum));
            Assert.False(row.m_CollectButton.activeSelf);

            // Once: shown again (after the spins' page) collected, no button to collect it again.
            window.m_BtnRoot.GetComponentsInChildren<AchievementMenuBtn>().Single(b => b.m_Data.m_sTitle == "Spins").Click();
            Rows<AchievementDetail>(window.m_DetailRoot, 3);
            menu[1].Click();
            Assert.False(Rows<AchievementDetail>(window.m_DetailRoot, 1)[0].m_CollectButton.activeSelf);
        }

        // The achievement summary bar's number (NumberAnimationPlus) counts to its rate: playing while it counts, not before
        // or after.
        [Fact]
        public void SummaryBarsNumberPlaysOnlyWhileItCounts()
        {
            var go = new GameObject("rate");
            go.AddComponent<UILabel>();
            var number = go.AddComponent<NumberAnimationPlus>();
            EngineHost.RunFrame();
            number.SetNowNumber(0);
            Assert.False(number.IsPlaying);
            number.SetTargetNumberWithAnumation(0, 50);
            EngineHost.RunFrames(30);
            Assert.True(number.IsPlaying);
            Assert.True(TestHost.Wait(() => number.dCurrentNumber == 50, 300));
            Assert.False(number.IsPlaying);
        }

        [Fact]
        public void GiftFromAFriendsProfileCostsGemsOnceADayAndReachesHisMailBox()
        {
            server.Dispose();
            server = TestHost.BootToLobby();
            var bob = DevicePlayer("gift-bob", "Bob");
            var alice = DevicePlayer("gift-alice", "Alice");
            (alice.VipLevel, alice.Gem) = (2, 60); // gifts from VIP 2
            Ask(alice, bob, true);
            TestHost.LogIn(server, "gift-alice", true);

            // Bob's profile, its gift button: the options the server offers, a gem cost each; the 50 gems one, confirmed.
            var profile = Profile(1, 0, "Bob");
            profile.ClickSendGiftButton();
            var options = Shown<GiftOptionMessageWindow>().GetComponentsInChildren<GiftOptionListItem>(true);
            Assert.True(TestHost.Wait(() => options[1].GetComponentInChildren<UILabel>(true).text == "50,000"));
            // The 100 gems one, more than she has: the message's "Buy gems" opens the shop on its gem page (the buy-coin tab).
            options[2].ClickSendBtn();
            var message = Shown<PopUpStringMessageWindow>();
            Assert.Equal("Not enough gems.", message.m_MsgLabel.text);
            message.ClickOKButton();
            var shop = Shown<BuyCoinWindow>();
            Assert.True(TestHost.Wait(() => shop.m_BuyCoinPage.activeSelf && !shop.m_PassCardPage.activeSelf));
            Assert.Equal(BuyCoinWindow.DEFAULT_TAB_PAGE.BUY_COIN_PAGE, TestHost.Field<BuyCoinWindow.DEFAULT_TAB_PAGE>(shop, "m_NowPage"));
            shop.ClickXButton();
            Assert.True(TestHost.Wait(() => UnityEngine.Object.FindObjectOfType<BuyCoinWindow>() == null));
            options[1].ClickSendBtn();
            TestHost.Answered(server, "SEND_GIFT", Shown<SendGifMessageWindow>().ClickConfirmBtn);
            Assert.Equal((10, 10.0), (alice.Gem, UserData.Instance.m_dGemNum));
            UILabel gems = TestHost.Field<UILabel>(UnityEngine.Object.FindObjectOfType<TopBarManager>(), "m_GemLabel");
            Assert.True(TestHost.Wait(() => gems.text == "10"), gems.text); // the top bar's gems
            Assert.True(TestHost.Wait(() => UnityEngine.Object.FindObjectOfType<SendGifMessageWindow>() == null && UnityEngine.Object.FindObjectOfType<GiftOptionMessageWindow>() == null));

            // One gift a day to him: the gift button's window closes at once.
            TestHost.Answered(server, "GET_GIFT_INFO", profile.ClickSendGiftButton);
            Assert.Null(UnityEngine.Object.FindObjectOfType<GiftOptionMessageWindow>());
            Assert.Equal(10, alice.Gem);

            // Bob's mail box holds it, and collects it.
            TestHost.LogIn(server, "gift-bob", true);
            TopBarManager.MonoRef.OpenMailBoxWindow();
            var gift = Rows<GiftListItem>(Shown<MailBoxMainMessageWindow>(), 1)[0];
            Assert.Equal(("Alice", 50000.0), (gift.Data.sUserName, gift.Data.dGiftValue));
            double coin = bob.Coin;
            gift.ClickCollectBtn();
            Assert.True(TestHost.Wait(() => bob.Coin == coin + 50000));
        }
    }
}
