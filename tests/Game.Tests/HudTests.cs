using System;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // VIP, leaderboard and jackpots from the start's runs (21), through the windows the lobby opens,
    // NetCnct and the server stand-in: the VIP page asks for the VIP table and the player's tier when its tab opens; the
    // leaderboard shows the server's ranking and own row, its league tab the league points; the lobby's jackpot polling
    // shows the pools on the machines and the high-roller icon and each new winner as a banner once (the slot
    // achievements: SlotTests).
    public class HudTests : IDisposable
    {
        StandInServer server;

        public void Dispose()
        {
            EngineHost.Reset();
            server?.Dispose();
        }

        /// <summary>The start's run; returns the server's player.</summary>
        StandInServer.Player Boot(string run = "lobby")
        {
            server = run == "lobby" ? TestHost.BootToLobby() : TestHost.Boot(run);
            return server.FindPlayer(NetCnct.Instance.ArkID);
        }

        static T Shown<T>() where T : Component
        {
            T window = null;
            Assert.True(TestHost.Wait(() => (window = UnityEngine.Object.FindObjectOfType<T>()) != null), typeof(T).Name + " not shown");
            return window;
        }

        static void Tap(Component tabs, int index) { ((TabButtonManager)tabs).m_TabButtonList[index].SendMessage("OnClick"); }

        // A reached achievement's reward waiting: the down bar's profile red dot lights at the lobby's next notice poll
        // (GET_SOCIAL_NOTICE), the own profile's achievements tab shows its dot, and the tab's tap puts both out. The profile
        // also shows the PK tickets held and the slot spins, total win and best single win the server counted.
        [Fact]
        public void AnAchievementsWaitingRewardLightsTheProfilesRedDotsUntilItsTabOpens()
        {
            var player = Boot();
            player.Spins = 2;
            server.SlotWon(player, 3000);
            server.SlotWon(player, 2500);
            TopBarManager.MonoRef.OpenToolWindow();
            TestHost.Answered(server, "UPDATE_ACHIEVEMENT_SCORE_ON_GENERAL", Shown<SettingMessageWindow>().RateOurAppButton); // "000701" reached
            Shown<SettingMessageWindow>().ClickXButton();
            TestHost.Answered(server, "GET_SOCIAL_NOTICE", () => { });
            GameObject downDot = DownBarManager.MonoRef.m_ProfileRedDotNotice.transform.Find("RedDotSprite").gameObject;
            Assert.True(downDot.activeSelf);
            UnityEngine.Object.FindObjectOfType<FH_Profile>().OnClickProfileBtn();
            var profile = Shown<ProfileMessageWindow>();
            Assert.True(TestHost.Wait(() => profile.m_NickName.text.Length > 0));
            Assert.Equal(("10", "2", "5,500", "3,000"), (profile.m_Ticket.text, profile.m_TotalSpins.text, profile.m_TotalWin.text, profile.m_SingleWin.text));
            GameObject tabDot = profile.m_AchievementRedDotNotice.transform.Find("RedDotSprite").gameObject;
            Assert.True(TestHost.Wait(() => tabDot.activeSelf));
            Tap(profile.m_TabButtonManager, 1);
            Assert.False(downDot.activeSelf || tabDot.activeSelf);
        }

        // A friend's gift waiting: back in the lobby from the high-roller lobby, the top bar's gift tip shows (at the lobby's
        // idle, by the mail box button) and closes itself after its time.
        [Fact]
        public void GiftTipShowsBackInTheLobbyWhileAGiftWaitsAndClosesItself()
        {
            var me = Boot();
            var ann = server.AddPlayer("Ann");
            server.CmdHandlers["ADD_FRIEND"](ann, new JsonObject { ["id_code"] = me.ArkId });
            server.CmdHandlers["ACCEPT_FRIEND"](me, new JsonObject { ["friend_id"] = ann.ArkId, ["is_accepted"] = true });
            ann.Gem = 10;
            server.CmdHandlers["SEND_GIFT"](ann, new JsonObject { ["receiver_id"] = me.ArkId, ["item_id"] = "gem_10", ["msg"] = "gift", ["type"] = "gem_to_coin" });
            TestHost.Answered(server, "GET_SOCIAL_NOTICE", () => { }); // the lobby's notice poll: a gift waits
            UnityEngine.Object.FindObjectOfType<HRCIcon>().Click();
            Assert.True(TestHost.Wait(() => LoadSceneManager.Instance.NowState == SceneState.RichLobby && RichLobbyHost.MonoRef != null));
            TopBarManager.MonoRef.BackToLobby();
            GiftNoticePop tip = Shown<GiftNoticePop>();
            Assert.True(TestHost.Wait(() => tip == null));
        }

        [Fact]
        public void VipPageAsksForTheTierWhenItsTabOpensAndShowsTheBarTowardTheNextTier()
        {
            var player = Boot();
            int asked = 0;
            var info = server.CmdHandlers["GET_VIP_INFO"];
            server.CmdHandlers["GET_VIP_INFO"] = (p, d) => { asked++; return info(p, d); };
            player.VipLevel = 2; // points bought since the login
            player.VipPoint = 800;

            // The game still holds VIP 1: the window opens on the discount tab and the VIP page asks nothing yet.
            DownBarManager.MonoRef.ClickVipBtn();
            var window = Shown<VipAllInfoMessageWindow>();
            var page = window.GetComponentInChildren<VipInfoTabPage>(true);
            EngineHost.RunFrames(30);
            Assert.False(page.gameObject.activeSelf);
            Assert.Equal(0, asked);

            // Its tab asks the server: the reply moves the tier and points, the bar fills (800 - 550) of (1100 - 550).
            Tap(window.GetComponentInChildren<TabButtonManager>(), (int)VipAllInfoMessageWindow.TAB_PAGE.VIP_INFO);
            Assert.True(TestHost.Wait(() => UserData.Instance.m_iVIPLv == 2));
            Assert.Equal(800, UserData.Instance.m_iVPNum);
            Assert.Equal(new[] { "0", "550", "1,100", "1,650", "2,200", "2,750" }, page.m_VipInfo.Select(r => r.m_PointToReach.text));
            Assert.Equal("x1.2", page.m_VipInfo[1].m_BuyingCoins.text);
            var now = page.m_NowVipMono; // the tier now's box: its row's rates (coins, VP, share post, daily bonus)
            Assert.Equal(("x1.2", "x1", "x1", "x1.2"), (now.m_BuyCoinRateLabel.text, now.m_VPRateLabel.text, now.m_SharePostRateLabel.text, now.m_DailyRateLabel.text));
            Assert.Equal(("800 / 1,100", "300 VP to go"), (page.m_VipPointLabel.text, page.m_NeedVipPoint.text));
            Assert.Equal(("crown2", "crown3"), (page.m_NowVipMono.m_SymbolSp.mSprite.spriteName, page.m_NextVipMono.m_SymbolSp.mSprite.spriteName));
            Assert.Same(page.m_VipInfo[1].transform, page.m_NowVIPBg.parent);
            Assert.True(TestHost.Wait(() => Math.Abs(page.m_ScrollBar.m_FrontSprite.fillAmount - 250f / 550f) < 1e-4f, 600));

            // The top tier: its own row's points, a full bar, nothing more to reach; now VIP 2, the page opens at once.
            window.ClickXButton();
            player.VipLevel = 6;
            player.VipPoint = 3000;
            DownBarManager.MonoRef.ClickVipBtn();
            Assert.True(TestHost.Wait(() => UserData.Instance.m_iVIPLv == 6));
            page = Shown<VipInfoTabPage>();
            Assert.Equal(2, asked);
            Assert.Equal(("3,000 / 2,750", "0 VP to go"), (page.m_VipPointLabel.text, page.m_NeedVipPoint.text));
            Assert.Equal(("crown6", "UIVIP_select_bg-1"), (page.m_NextVipMono.m_SymbolSp.mSprite.spriteName, page.m_NowVIPBg.GetComponent<UISprite>().spriteName));
            Assert.True(TestHost.Wait(() => page.m_ScrollBar.m_FrontSprite.fillAmount == 1f, 600));
        }

        [Fact]
        public void LeaderboardShowsTheServersRankingAndOwnRowAndAnEmptyBoardShowsNoData()
        {
            var player = Boot();
            player.Nickname = "Me";
            server.SlotWon(server.AddPlayer("Ann"), 4000);
            server.SlotWon(server.AddPlayer("Bob"), 9000);
            server.SlotWon(player, 3000);
            server.SlotWon(player, 2500);
            DownBarManager.MonoRef.ClickLeaderBoardBtn();
            var board = Shown<LeaderBoardMessageWindow>();
            Func<string[]> names = () => board.m_RankGridView.GetComponentsInChildren<LeaderBlock>().Select(r => r.m_NameLabel.text).ToArray();

            // Today's total win: the list by score, the player's own row second with its reward; the window stays open.
            Assert.True(TestHost.Wait(() => names().Length == 3));
            Assert.Equal(new[] { "Bob", "Me", "Ann" }, names());
            Assert.Equal(("2", "5,500", "500,000"), (board.m_YourNormalRank.text, board.m_YourNormalScore.text, board.m_YourNormalReward.text));
            Assert.True(board.gameObject.activeInHierarchy);

            // Single win ranks the best spin: the player falls to third.
            Tap(board.m_WinTypeTabManager, 2);
            Assert.True(TestHost.Wait(() => board.m_YourNormalRank.text == "3"));
            Assert.True(TestHost.Wait(() => names().SequenceEqual(new[] { "Bob", "Ann", "Me" })));
            Assert.Equal("3,000", board.m_YourNormalScore.text);

            // The league tab ranks the league points the spins scored while the league runs, with the player's own row.
            Func<string[]> league = () => board.m_LeagueGridView.GetComponentsInChildren<LeaderBlock>().Select(r => r.m_NameLabel.text).ToArray();
            Tap(board.m_WinTypeTabManager, 0);
            Assert.True(TestHost.Wait(() => league().SequenceEqual(new[] { "Bob", "Me", "Ann" })));
            Assert.Equal(("Me", "5,500", "500,000"), (board.m_LeagueRankSelf.m_Block.m_NameLabel.text, board.m_LeagueRankSelf.m_Block.m_Score.text, board.m_LeagueRankSelf.m_Block.m_RewardCoinOutLine.text));

            // Yesterday's board (league points) is empty: the no-data panel shows.
            Tap(board.m_TabManager, 1);
            Assert.True(TestHost.Wait(() => board.m_NoDataGO.activeSelf));
            Assert.False(board.m_LeagueRankGO.activeSelf);
        }

        [Fact]
        public void JackpotPoolsShowOnTheMachinesAndTheHighRollerIconAndEachNewWinnerShowsOnce()
        {
            var player = Boot();
            JsonArray pools = server.CmdHandlers["GET_JP_INFO"](player, new JsonObject())["jp_info"].AsArray();
            double witch = pools[0]["jp_coin"].GetValue<long>(), all = pools.Sum(p => p["jp_coin"].GetValue<long>());
            var icon = UnityEngine.Object.FindObjectsOfType<MachineIcon>().First(i => i.name.EndsWith("WitchForest"));
            Func<UILabel, double> shown = label => double.TryParse(label.text, System.Globalization.NumberStyles.Number, null, out double v) ? v : 0;
            Assert.True(TestHost.Wait(() => icon.GetJackpotCounter != null && shown(icon.GetJackpotCounter.m_CoinLabelAnimation) >= witch));
            Assert.InRange(shown(icon.GetJackpotCounter.m_CoinLabelAnimation), witch, witch + 5 * Time.time); // counted up at 5 a second
            Assert.True(TestHost.Wait(() => shown(UnityEngine.Object.FindObjectOfType<HRCIcon>().m_JackpotNumLabel) >= all));

            // Wins after the login's list come as banners at the next poll, one at a time, newest first, each up for the settings'
            // stay time with the win counted up on its coin label.
            var banners = new System.Collections.Generic.List<(string, string, float)>();
            bool showing = false;
            (string name, string coin, float since) up = default;
            Func<int, bool> shownUntil = count => TestHost.Wait(() =>
            {
                var playing = UnityEngine.Object.FindObjectsOfType<JackpotHUD>();
                Assert.True(playing.Length <= 1);
                if (playing.Length > 0 && !showing) up = (playing[0].m_NickNameLabel.text, null, Time.time);
                if (playing.Length > 0) up.coin = playing[0].m_CoinLabel.text;
                else if (showing) banners.Add((up.name, up.coin, Time.time - up.since));
                showing = playing.Length > 0;
                return banners.Count >= count && !showing && !HUDManager.Instance.HUDIsPlay;
            }, 60 * 60 * (count + 1));
            foreach (string name in new[] { "Ann", "Bob", "Cy" }) server.JackpotWon(server.AddPlayer(name), "dalverexDayOfTheDead", 50000, "grand");
            Assert.True(shownUntil(3));
            Assert.Equal(new[] { ("Cy", "50,000"), ("Bob", "50,000"), ("Ann", "50,000") }, banners.Select(b => (b.Item1, b.Item2)));
            Assert.All(banners, b => Assert.InRange(b.Item3, server.JackpotWinnerHudStayTime, server.JackpotWinnerHudStayTime + 3));

            // The next lists hold the same wins and one new: only the new one shows.
            server.JackpotWon(server.AddPlayer("Dee"), "dalverexWitchForest", 80000, "major");
            banners.Clear();
            Assert.True(shownUntil(1));
            Assert.False(TestHost.Wait(() => UnityEngine.Object.FindObjectOfType<JackpotHUD>() != null, 60 * 25));
            Assert.Equal(new[] { ("Dee", "80,000") }, banners.Select(b => (b.Item1, b.Item2)));
        }

        // The window manager (ALLAVEX.UIManager, which opens a jackpot winner's player info) opens a window from its prefab
        // (OnAddUI) kept on close: another prefab opened after it in the same layer is that prefab, not the hidden window;
        // the same prefab opened again is its hidden window.
        [Fact]
        public void WindowManagerOpensTheRequestedPrefabAfterAnotherClosedOne()
        {
            EngineHost.Reset();
            new GameObject("UI Root").AddComponent<UICamera>();
            var tool = ALLAVEX.UIManagerTool.s_UIManageTool;
            var firstPrefab = new GameObject("FirstWindow");
            GameObject first = tool.OnAddUI(firstPrefab, ALLAVEX.UILayerType.Normal, true, null, ALLAVEX.UIColliderType.None, ALLAVEX.UICloseType.WaitThisWindow);
            tool.OnCloseUI(first);
            EngineHost.RunFrame();
            Assert.False(first.activeSelf);
            GameObject second = tool.OnAddUI(new GameObject("SecondWindow"), ALLAVEX.UILayerType.Normal, true, null, ALLAVEX.UIColliderType.None, ALLAVEX.UICloseType.WaitThisWindow);
            Assert.StartsWith("SecondWindow", second.name);
            Assert.False(first.activeSelf);
            Assert.Same(first, tool.OnAddUI(firstPrefab, ALLAVEX.UILayerType.Normal, true, null, ALLAVEX.UIColliderType.None, ALLAVEX.UICloseType.WaitThisWindow));
            Assert.True(first.activeSelf);
        }
    }
}
