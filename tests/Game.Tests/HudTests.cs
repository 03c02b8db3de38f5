using System;
using System.Reflection;
using Ark;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // VIP and HUD banners (16) through the game's own window and controllers, NetCnct and the server stand-in: the VIP
    // page asks for the VIP table and the player's tier and points, and shows each tier's needs and multipliers, the
    // bar toward the next tier and the points still needed; the lobby's jackpot winners come as banners, one at a time;
    // the lobby's leaderboard asks the server for a board's ranking, the player's own row and the rewards by place.
    public class HudTests : IDisposable
    {
        readonly StandInServer server = TestHost.StartServer();

        public void Dispose()
        {
            EngineHost.Reset();
            server.Dispose();
        }

        /// <summary>A device login through NetCnct (in the lobby, as LobbyTests does it); returns the server's player.</summary>
        StandInServer.Player LogIn()
        {
            return TestHost.LogIn(server, "vip-device-" + Guid.NewGuid().ToString("N"), true);
        }

        static T Child<T>(Component parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go.AddComponent<T>();
        }

        /// <summary>A child label for each empty label field of c.</summary>
        static void Labels(Component c)
        {
            foreach (FieldInfo f in c.GetType().GetFields())
                if (f.FieldType == typeof(UILabel) && f.GetValue(c) == null) f.SetValue(c, Child<UILabel>(c, f.Name));
        }

        /// <summary>What the VIP window's prefab holds on its VIP tab: the page with its six tier rows, the crowns of
        /// the tier now and the next (six sprites each), the progress bar (animated) and the highlight of the tier now.</summary>
        static void VipWindowPrefab()
        {
            var window = Resources.Load<GameObject>("PopUpMessage/VIP_ALL_INFO_MESSAGE").AddComponent<VipAllInfoMessageWindow>();
            var tab = (GameObject)typeof(VipAllInfoMessageWindow).GetField("m_VipInfoTabPageGobj", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window);
            var page = tab.AddComponent<VipInfoTabPage>();
            page.m_VipAllInfoMessageWindow = window;
            Labels(page);
            for (int i = 0; i < 6; i++)
            {
                page.m_VipInfo.Add(Child<VipInfoLabel>(page, "row" + i));
                Labels(page.m_VipInfo[i]);
            }
            page.m_NowVipMono = Child<VIPInfoMono>(page, "now");
            page.m_NextVipMono = Child<VIPInfoMono>(page, "next");
            foreach (var mono in new[] { page.m_NowVipMono, page.m_NextVipMono })
            {
                mono.m_SymbolSp = Child<UISprite>(mono, "crown").gameObject.AddComponent<NGUISpriteChange>();
                for (int lv = 1; lv <= 6; lv++) mono.m_SymbolSp.m_sprites.Add("crown" + lv);
            }
            page.m_ScrollBar = Child<ScrollBarManager>(page, "bar");
            page.m_ScrollBar.m_FrontSprite = Child<UISprite>(page.m_ScrollBar, "front");
            page.m_ScrollBar.m_ParticleObject = Child<Transform>(page.m_ScrollBar, "particle");
            page.m_ScrollBar.m_isAutoUpdate = true;
            Labels(page.m_ScrollBar);
            page.m_NowVIPBg = Child<UISprite>(page, "now_bg").transform;
            MultLang.SetTextData(MultLangSet.Comm, new TextAsset("{\"" + (int)Txt.NEED_MORE_VP + "\":{\"Text\":\"{0} VP to go\"}}"), MultLang.WidgetType.Label);
        }

        /// <summary>Opens the VIP window as the lobby's VIP button does.</summary>
        static VipAllInfoMessageWindow OpenVipWindow()
        {
            PopUpMessageCtrl.DestroyAllPopUpMessage();
            EngineHost.RunFrame();
            var data = new JSON();
            data.fields.Add("isfrombuywindow", false);
            return PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.VIP_ALL_INFO_MESSAGE, data).GetComponent<VipAllInfoMessageWindow>();
        }

        [Fact]
        public void VipPageTakesTheServersTierAndPointsAndShowsTheBarTowardTheNextTier()
        {
            var player = LogIn();
            VipWindowPrefab();
            int asked = 0;
            var info = server.CmdHandlers["GET_VIP_INFO"];
            server.CmdHandlers["GET_VIP_INFO"] = (p, d) => { asked++; return info(p, d); };
            player.VipLevel = 2; // points bought since the login
            player.VipPoint = 800;

            // The game still holds VIP 1: the window opens on the discount tab and the VIP tab asks nothing yet.
            var window = OpenVipWindow();
            EngineHost.RunFrames(30);
            var page = window.GetComponentInChildren<VipInfoTabPage>(true);
            Assert.False(page.gameObject.activeSelf);
            Assert.Equal(0, asked);

            // Its tab asks the server: the reply moves the tier and points, the bar fills (800 - 550) of (1100 - 550).
            window.OnClickTabPage((int)VipAllInfoMessageWindow.TAB_PAGE.VIP_INFO);
            Assert.True(TestHost.Wait(() => UserData.Instance.m_iVIPLv == 2));
            Assert.Equal(800, UserData.Instance.m_iVPNum);
            Assert.Equal(new[] { "0", "550", "1,100", "1,650", "2,200", "2,750" }, Array.ConvertAll(page.m_VipInfo.ToArray(), r => r.m_PointToReach.text));
            Assert.Equal("x1.2", page.m_VipInfo[1].m_BuyingCoins.text);
            Assert.Equal("800 / 1,100", page.m_VipPointLabel.text);
            Assert.Equal("300 VP to go", page.m_NeedVipPoint.text);
            Assert.Equal("crown2", page.m_NowVipMono.m_SymbolSp.mSprite.spriteName);
            Assert.Equal("crown3", page.m_NextVipMono.m_SymbolSp.mSprite.spriteName);
            Assert.Same(page.m_VipInfo[1].transform, page.m_NowVIPBg.parent);
            Assert.True(TestHost.Wait(() => Math.Abs(page.m_ScrollBar.m_FrontSprite.fillAmount - 250f / 550f) < 1e-4f, 600));

            // The top tier: its own row's points, a full bar, nothing more to reach; now VIP 2, the page opens at once.
            player.VipLevel = 6;
            player.VipPoint = 3000;
            page = OpenVipWindow().GetComponentInChildren<VipInfoTabPage>(true);
            Assert.True(TestHost.Wait(() => UserData.Instance.m_iVIPLv == 6));
            Assert.Equal(2, asked);
            Assert.Equal("3,000 / 2,750", page.m_VipPointLabel.text);
            Assert.Equal("0 VP to go", page.m_NeedVipPoint.text);
            Assert.Equal("crown6", page.m_NextVipMono.m_SymbolSp.mSprite.spriteName);
            Assert.Equal("UIVIP_select_bg-1", page.m_NowVIPBg.GetComponent<UISprite>().spriteName);
            Assert.True(TestHost.Wait(() => page.m_ScrollBar.m_FrontSprite.fillAmount == 1f, 600));
        }

        [Fact]
        public void JackpotWinnersShowAsBannersOneAtATimeNewestFirstAndEachOnlyOnce()
        {
            var player = LogIn();
            DragonCtrl.State = DragonCtrl.DragonState.LOBBY; // as LobbyHost sets it
            HUDCtrl.Instance.IsFirstTime = false; // past the login's first winner list
            ArgsCtrl.Instance.m_fJackpotWinnerHUDStayTime = 1f; // args.sc's jackpot_winner_hud_staytime
            var hud = new GameObject("HUDManager").AddComponent<HUDManager>();
            var banner = Resources.Load<GameObject>("JP_WINNER_HUD");
            var jackpotHud = banner.AddComponent<JackpotHUD>();
            foreach (var anim in new[] { jackpotHud.m_EnterAnimation, jackpotHud.m_ExitAnimation }) // Unity makes these, the blank prefab has none
            {
                anim.m_TweenAlphaSetting = new HUDBase.TweenAlphaSetting();
                anim.m_TweenPositionSetting = new HUDBase.TweenPositionSetting();
            }
            hud.AddHUDGobj(banner);
            var shown = new System.Collections.Generic.List<string>();
            int most = 0;
            bool was = false;
            Func<int, bool> showsUntil = count => TestHost.Wait(() => // notes each banner as it comes up
            {
                var playing = hud.GetComponentsInChildren<JackpotHUD>();
                most = Math.Max(most, playing.Length);
                if (playing.Length > 0 && !was) shown.Add(playing[0].m_NickNameLabel.text);
                was = playing.Length > 0;
                return shown.Count >= count && !was && !hud.HUDIsPlay;
            }, 60 * 30);
            bool told = false;
            LobbyMachineJackpotCtrl.Instance.OnGetMachineJpInfo = () => told = true;
            foreach (string name in new[] { "Ann", "Bob", "Cy" })
            {
                player.Nickname = name;
                server.JackpotWon(player, "dalverexDayOfTheDead", 50000, "grand");
            }
            LobbyMachineJackpotCtrl.Instance.SendGetJPInfo("all");
            Assert.True(TestHost.Wait(() => told));
            Assert.True(showsUntil(3));
            Assert.Equal(new[] { "Cy", "Bob", "Ann" }, shown);
            Assert.Equal(1, most);

            // The next list holds one new win: only that one shows.
            player.Nickname = "Dee";
            server.JackpotWon(player, "dalverexWitchForest", 80000, "major");
            shown.Clear();
            told = false;
            LobbyMachineJackpotCtrl.Instance.SendGetJPInfo("all");
            Assert.True(TestHost.Wait(() => told));
            Assert.True(showsUntil(1));
            Assert.Equal(new[] { "Dee" }, shown);
        }

        [Fact]
        public void LeaderboardTakesTheServersRankingAndOwnRowAndAnEmptyBoardKeepsTheLastList()
        {
            var player = LogIn();
            player.Nickname = "Me";
            var ann = new StandInServer.Player { ArkId = "ann", Nickname = "Ann" };
            var bob = new StandInServer.Player { ArkId = "bob", Nickname = "Bob" };
            server.SlotWon(ann, 4000);
            server.SlotWon(bob, 9000);
            server.SlotWon(player, 3000);
            server.SlotWon(player, 2500);
            var ctrl = LeaderBoardMessageCtrl.Instance;
            int replies = 0;
            ArkClient.ArkCallback heard = (t, st, data, sn, www, extra) => replies++;
            LeaderBoardMessageCtrl.s_GetRandDataCallback += heard;
            try
            {
                // Today's total win: the list by score with each place's reward, the player's own row second.
                ctrl.SendGetRandData("Daily", "TotalWin");
                Assert.True(TestHost.Wait(() => replies == 1));
                Assert.False(ctrl.m_isNonGameData);
                Assert.Equal(new[] { "Bob", "Me", "Ann" }, ctrl.RandDataList.ConvertAll(r => r.m_sName).ToArray());
                Assert.Equal(new[] { 9000.0, 5500, 4000 }, ctrl.RandDataList.ConvertAll(r => r.m_dScore).ToArray());
                Assert.Equal(new[] { 1000000.0, 500000, 200000 }, ctrl.RandDataList.ConvertAll(r => r.m_dAward).ToArray());
                Assert.Equal(2, ctrl.MyRankData.m_iRank);
                Assert.Equal(500000, ctrl.MyRankData.m_dAward);
                Assert.Equal(2, ctrl.m_iVip_Limit);
                Assert.InRange(ctrl.LastTime, 1, 86400);

                // Single win ranks the best spin: the player falls to third.
                ctrl.SendGetRandData("Daily", "SingleWin");
                Assert.True(TestHost.Wait(() => replies == 2));
                Assert.Equal(new[] { "Bob", "Ann", "Me" }, ctrl.RandDataList.ConvertAll(r => r.m_sName).ToArray());
                Assert.Equal(3, ctrl.MyRankData.m_iRank);
                Assert.Equal(3000, ctrl.MyRankData.m_dScore);

                // Yesterday's board is empty: no data is told, the last list and own row stay.
                ctrl.SendGetRandData("Yesterday", "TotalWin");
                Assert.True(TestHost.Wait(() => replies == 3));
                Assert.True(ctrl.m_isNonGameData);
                Assert.Equal(new[] { "Bob", "Ann", "Me" }, ctrl.RandDataList.ConvertAll(r => r.m_sName).ToArray());
                Assert.Equal(3, ctrl.MyRankData.m_iRank);
            }
            finally
            {
                LeaderBoardMessageCtrl.s_GetRandDataCallback -= heard;
            }
        }
    }
}
