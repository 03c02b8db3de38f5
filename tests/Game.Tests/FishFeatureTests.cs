using System;
using System.Linq;
using GameServer;
using JallaNia;
using UnitySteer2D.Behaviors;
using UnityEngine;
using UnityEngine.UI;
using ValriZo;
using Xunit;

namespace Game.Tests
{
    // The table's other parts, from the start's fish run to the normal room (the rookie room has no jackpot,
    // ranking or stickers): the jackpot pool and its bet gate, emoji stickers, the daily ranking of the table's wins.
    public class FishFeatureTests
    {

        static void TapSea() { WeaponManager.Instance.PlayerShoot(new Vector2(640f, 400f), -1); } // as the start's run taps it

        [Fact]
        public void JackpotCountsUpToThePoolTheShotsFillAndOpensAtTheServersBetGate()
        {
            using (var run = new FishRun("normal"))
            {
                var jp = UnityEngine.Object.FindObjectOfType<JackpotManager>();
                Text pool = TestHost.Field<Text>(jp, "m_EnableTxt");
                GameObject closed = TestHost.Field<GameObject>(jp, "m_DisableObj");
                Func<string> serverPool = () => run.Server.FishJackpot.ToString("#,0");

                // Three shots at the chosen bet (100) add 1% each; the next poll (10 s) counts up to that pool.
                for (int i = 0; i < 3; i++) { TapSea(); EngineHost.RunFrames(15); }
                Assert.True(TestHost.Wait(() => pool.text == serverPool() && serverPool() == "1,000,005", 3000)); // and the run's two shots
                Assert.True(closed.activeSelf); // bet 100 is under the gate (200)

                // The seat's bet + button: the bet reaches the gate, which opens; its shots add 2 each.
                PlayerUIManager.Instance.GetPlayerUICtrl(GameClient.Instance.getGameSystem().getMainPlayerSeat()).OnBtnClickAddBet();
                Assert.True(TestHost.Wait(() => !closed.activeSelf));
                Assert.Equal(200, GameClient.Instance.getGameSystem().getMainPlayer().bet_value);
                TapSea();
                Assert.True(TestHost.Wait(() => pool.text == "1,000,007", 3000));
            }
        }

        // A shot at the gate's bet that fills the pool to the server's hit wins it: credited once on the server, its award board counts
        // the win up from zero, and the winners' list (asked after the win, shown by the banner's tap) lists it with the winner's level and coins
        // (its row's taps open, close and reopen the winner's board); a second win's board (the pooled one again) counts up
        // from zero and ends too.
        [Fact]
        public void ShotFillingThePoolToTheServersHitWinsTheJackpotAndTheWinnersListShowsIt()
        {
            using (var run = new FishRun("normal"))
            {
                var jp = UnityEngine.Object.FindObjectOfType<JackpotManager>();
                PlayerUIManager.Instance.GetPlayerUICtrl(GameClient.Instance.getGameSystem().getMainPlayerSeat()).OnBtnClickAddBet(); // bet 200, the gate
                Assert.True(TestHost.Wait(() => !TestHost.Field<GameObject>(jp, "m_DisableObj").activeSelf));
                run.Server.FishJackpotHit = run.Server.FishJackpot + 1; // this shot's 2 fill it
                var rival = run.Server.AddPlayer("Rival"); // an earlier winner, the list's second row
                (rival.Coin, rival.Gem) = (7000, 9);
                run.Server.FishJackpotWins.Add((rival, 5000));
                run.Me.Level = 3;
                run.Me.Gem = 40;
                double coin = run.Me.Coin, pool = run.Server.FishJackpot + 2;
                TapSea();
                JackpotWinner board = null;
                Assert.True(TestHost.Wait(() => (board = UnityEngine.Object.FindObjectOfType<JackpotWinner>()) != null, 5000), "the award board");
                Func<Text, double, bool> countsFromZero = (award, win) => double.Parse(award.text, System.Globalization.NumberStyles.Number) < win / 2
                    && TestHost.Wait(() => award.text == win.ToString("N0"), 3000);
                Assert.True(countsFromZero(TestHost.Field<Text>(board, "m_AwardText"), pool), "the count-up to the win");
                Assert.Equal(coin - 200 + pool, run.Me.Coin);
                Assert.Equal(1000000, run.Server.FishJackpot);
                JackpotListBox first = TestHost.Field<JackpotListBox>(jp, "m_FirstBox");
                Assert.True(TestHost.Wait(() => first.gameObject.activeSelf));
                Assert.Equal((run.Me.Nickname, pool.ToString("N0")), (TestHost.Field<Text>(first, "m_NameText").text, TestHost.Field<Text>(first, "m_AwardText").text));
                board.OnGetClick(); // the board's finish drops the win into the seat's money
                PlayerUICtrl seat = PlayerUIManager.Instance.GetPlayerUICtrl(GameClient.Instance.getGameSystem().getMainPlayerSeat());
                Assert.True(TestHost.Wait(() => seat.GetUiMoney() == run.Me.Coin, 3000), "the seat's money");
                jp.OnJackpotClick(); // the banner's tap: the winners' list slides in
                Assert.True(TestHost.Wait(() => TestHost.Field<GameObject>(jp, "m_Openview").activeSelf && TestHost.Field<bool>(jp, "m_IsWinnerListShowing") && !TestHost.Field<bool>(jp, "m_IsOpenViewMove"), 3000), "the list slid in");
                Assert.Equal(2, run.Server.FishJackpotWins.Count);
                Assert.Equal((run.Me.Level, run.Me.Coin), (first.PlayerInfo.level, first.PlayerInfo.coin)); // the winner's level and coins
                first.OnClickBox(); // the row's tap opens the winner's player board, a second closes it, a third opens it again
                PlayerProfileUI profile = TestHost.Field<PlayerProfileUI>(PlayerUIManager.Instance, "m_FreePlayerProfile");
                Func<(string, string, string)> shown = () => (TestHost.Field<Text>(profile, "m_NameText").text, TestHost.Field<Text>(profile, "m_MoneyText").text, TestHost.Field<Text>(profile, "m_GemText").text);
                Assert.True(profile.gameObject.activeInHierarchy);
                Assert.Equal(int.Parse(run.Me.ArkId).ToString(), profile.PlayerID);
                Assert.True(TestHost.Wait(() => shown() == (run.Me.Nickname, run.Me.Coin.ToString("N0"), "40")), "the winner's board: " + shown());
                first.OnClickBox();
                Assert.False(profile.gameObject.activeInHierarchy);
                first.OnClickBox();
                Assert.True(profile.gameObject.activeInHierarchy);
                Assert.Equal(int.Parse(run.Me.ArkId).ToString(), profile.PlayerID);
                TestHost.Field<GridLayoutGroup>(jp, "m_Grid").GetComponentInChildren<JackpotListBox>().OnClickBox(); // the second row's tap: its own winner
                Assert.True(TestHost.Wait(() => shown() == ("Rival", "7,000", "9")), "the second winner's board: " + shown());

                // A second win at the table: its board (the pooled one again) counts up from zero, ends on its collect too and counts into the seat.
                run.Server.FishJackpotHit = run.Server.FishJackpot + 1;
                pool = run.Server.FishJackpot + 2;
                TapSea();
                Assert.True(TestHost.Wait(() => run.Server.FishJackpotWins.Count == 3 && (board = UnityEngine.Object.FindObjectOfType<JackpotWinner>()) != null, 5000), "the second board");
                Assert.True(countsFromZero(TestHost.Field<Text>(board, "m_AwardText"), pool), "the second count-up");
                board.OnGetClick();
                Assert.True(TestHost.Wait(() => UnityEngine.Object.FindObjectOfType<JackpotWinner>() == null && seat.GetUiMoney() == run.Me.Coin, 3000), "the seat's money: " + seat.GetUiMoney());
            }
        }

        // The table's sound and music buttons mute both; a jackpot win's board mutes the table while it shows, and its end
        // leaves the player's own mutes as they were.
        [Fact]
        public void JackpotBoardsEndKeepsThePlayersSoundAndMusicMute()
        {
            using (var run = new FishRun("normal"))
            {
                var jp = UnityEngine.Object.FindObjectOfType<JackpotManager>();
                PlayerUIManager.Instance.GetPlayerUICtrl(GameClient.Instance.getGameSystem().getMainPlayerSeat()).OnBtnClickAddBet(); // bet 200, the gate
                Assert.True(TestHost.Wait(() => !TestHost.Field<GameObject>(jp, "m_DisableObj").activeSelf));
                PlayerUIManager.Instance.MuteSound();
                PlayerUIManager.Instance.MuteBGM();
                run.Server.FishJackpotHit = run.Server.FishJackpot + 1;
                TapSea();
                JackpotWinner board = null;
                Assert.True(TestHost.Wait(() => (board = UnityEngine.Object.FindObjectOfType<JackpotWinner>()) != null, 5000), "the award board");
                Assert.True(JallaNia.AudioManager.Instance.m_bTempSoundIsMute);
                board.OnGetClick();
                Assert.True(TestHost.Wait(() => !JallaNia.AudioManager.Instance.m_bTempSoundIsMute, 3000), "the board's end");
                Assert.Equal((true, true), (JallaNia.AudioManager.Instance.m_bSoundIsMute, JallaNia.AudioManager.Instance.m_bBGMIsMute));
            }
        }

        // The tournament notice at a table (no code of the run holds it), started and told the contest is ready: the
        // panel of the table's room (normal) slides in, the VIP room's stays.
        [Fact]
        public void TournamentNoticeSlidesInThePanelOfTheTablesRoom()
        {
            using (var run = new FishRun("normal"))
            {
                Resources.Load<GameObject>("NoticeInGame").AddComponent<NoticeInGameManager>();
                var notice = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("NoticeInGame")).GetComponent<NoticeInGameManager>();
                Action<string, object[]> call = (name, args) => typeof(NoticeInGameManager).GetMethod(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(notice, args);
                call("OnInit", null);
                call("onSetNotice", new object[] { new JSON { ["status"] = (int)TourStatus.Game_Ready, ["contest_sn"] = "c1" } });
                EngineHost.RunFrames(60);
                Func<string, float> x = panel => TestHost.Field<GameObject>(notice, panel).transform.localPosition.x;
                Assert.Equal((-485f, 0f), (x("m_NoramlNoticeObj"), x("m_VipNoticeObj")));
            }
        }

        [Fact]
        public void EmojiFromThePacksTheVipLevelOpensShowsAtTheSeatOncePerServerCooldown()
        {
            using (var run = new FishRun("normal"))
            {
                PlayerUICtrl seat = PlayerUIManager.Instance.GetPlayerUICtrl(GameClient.Instance.getGameSystem().getMainPlayerSeat());
                var stickers = TestHost.Field<GameObject>(seat, "m_StickerMenu").GetComponent<StickerManager>();
                GameObject[] slots = TestHost.Field<GameObject[]>(stickers, "stickerList");
                Image shown = TestHost.Field<GameObject>(stickers, "m_stircker").GetComponent<Image>();
                Button button = TestHost.Field<Image>(stickers, "m_StickerBtnImg").GetComponent<Button>();
                Func<int> sent = run.Count("social/emoji");
                run.Server.FishEmojiCd = 1;

                // The menu the seat's join asked for (get_emojis): VIP 1 opens the "fish" pack only.
                Assert.True(TestHost.Wait(() => slots[5].GetComponent<Image>().sprite != null));
                Assert.Equal("fish_005", slots[5].GetComponent<Image>().sprite.name);

                // The sticker button, then a sticker and (too soon) another: the server shows the first at the
                // seat and refuses the second within its cooldown; the button waits the cooldown out.
                stickers.ClickStickerMenuBtn();
                stickers.StickerBtn(slots[2]);
                stickers.StickerBtn(slots[4]);
                Assert.True(TestHost.Wait(() => shown.sprite != null && sent() == 2));
                Assert.Equal("fish_002", shown.sprite.name);
                Assert.False(button.enabled);
                float shownAt = Time.time;
                Assert.True(TestHost.Wait(() => button.enabled));
                Assert.InRange(Time.time - shownAt, 0.9f, 1.2f); // FishEmojiCd
                Assert.Equal("fish_002", shown.sprite.name);

                System.Threading.Thread.Sleep(1000); // the server's cooldown is in its own (real) time; the test's frames run ahead of it
                stickers.ClickStickerMenuBtn();
                stickers.StickerBtn(slots[4]);
                Assert.True(TestHost.Wait(() => shown.sprite.name == "fish_004"));
            }
        }

        // A VIP 3 player's menu holds both packs the server opens (get_emojis: "fish" and "vip"), each in its own slots.
        [Fact]
        public void StickerMenuOfAVipThreePlayerHoldsEveryPackTheServerOpens()
        {
            using (var run = new FishRun("normal", "lobby"))
            {
                run.Me.VipLevel = 3;
                Assert.True(Start.Program.Run("fish"));
                PlayerUICtrl seat = PlayerUIManager.Instance.GetPlayerUICtrl(GameClient.Instance.getGameSystem().getMainPlayerSeat());
                var stickers = TestHost.Field<GameObject>(seat, "m_StickerMenu").GetComponent<StickerManager>();
                GameObject[] slots = TestHost.Field<GameObject[]>(stickers, "stickerList");
                Assert.True(TestHost.Wait(() => slots[11].GetComponent<Image>().sprite != null));
                Assert.Equal(new[] { "fish_000", "fish_005", "vip_000", "vip_005" }, new[] { 0, 5, 6, 11 }.Select(i => slots[i].GetComponent<Image>().sprite.name));
            }
        }

        [Fact]
        public void DailyRankingListsTheTablesWinsWithTheirRewards()
        {
            using (var run = new FishRun("normal"))
            {
                var rank = UnityEngine.Object.FindObjectOfType<DailyRankManager>();
                GameObject panel = TestHost.Field<GameObject>(rank, "m_DailyRankUIObj");
                run.Server.FishWins[new StandInServer.Player { ArkId = "7", Nickname = "Rival" }] = 300;
                Assert.Equal(100, run.Server.FishWins[run.Me]); // the run's catch: odds 1 at bet 100

                // The leaderboard button: the rival leads with 300, the player is second with 100 and its reward.
                rank.Open();
                Assert.True(TestHost.Wait(() => panel.activeSelf));
                string Row(Component row, string field) => TestHost.Field<Text>(row, field).text;
                var top = TestHost.Field<DailyRankObj[]>(rank, "m_LeaderTopThree");
                Assert.Equal(new[] { "Rival", "300", "50,000" }, new[] { Row(top[0], "m_NameTxt"), Row(top[0], "m_ScoreTxt"), Row(top[0], "m_RewardTxt") });
                Assert.Equal(new[] { "2", "100", "20,000" }, new[] { Row(top[1], "m_RankTxt"), Row(top[1], "m_ScoreTxt"), Row(top[1], "m_RewardTxt") });
                Assert.False(top[2].gameObject.activeSelf);
                var mine = TestHost.Field<DailyRankObj>(rank, "m_MyRankObj");
                Assert.Equal(new[] { "2", "100", "20,000" }, new[] { Row(mine, "m_RankTxt"), Row(mine, "m_ScoreTxt"), Row(mine, "m_RewardTxt") });

                // The day's round ends: the last tab lists it, and its rewards were paid.
                run.Server.FishRankDay = DateTime.UtcNow.Date.AddDays(-1);
                double coin = run.Me.Coin;
                TestHost.Field<Button>(rank, "m_LastButton").onClick.Invoke();
                Assert.True(TestHost.Wait(() => top[1].gameObject.activeSelf && Row(top[1], "m_ScoreTxt") == "100" && !TestHost.Field<GameObject>(rank, "m_LoadingObj").activeSelf));
                Assert.Equal(new[] { "Rival", "300", "50,000" }, new[] { Row(top[0], "m_NameTxt"), Row(top[0], "m_ScoreTxt"), Row(top[0], "m_RewardTxt") });
                Assert.Equal(coin + 20000, run.Me.Coin);
            }
        }

        [Fact]
        public void GunShopEquipsAnOwnedSkinOnTheSeatAndLeavesAnUnownedOneLocked()
        {
            using (var run = new FishRun())
            {
                PlayerUIManager.Instance.OnOpenWeaponChangeUI(); // the tool panel's change-gun button
                var shop = UnityEngine.Object.FindObjectOfType<ChangeGunUIManager>();
                Assert.True(TestHost.Wait(() => shop.transform.localScale == new Vector3(0.9f, 0.9f, 0f))); // the skins and the sale are in: the page shows
                Transform list = TestHost.Field<GameObject>(shop, "GunListRoot").transform;
                Assert.True(list.Find("50001/Icon_E").gameObject.activeSelf); // equipped, for ever
                Assert.Equal(Vector3.one, list.Find("50001/PermanentText").localScale);
                Assert.Equal("--:--:--", list.Find("50003/LeftTimeText").GetComponent<Text>().text); // not owned
                Button equip = TestHost.Field<Button>(shop, "m_Equip");

                shop.SelectGun(50003); // a skin the player doesn't own: equip stays off
                Assert.False(equip.interactable);
                shop.SelectGun(50002); // owned for three days
                Assert.True(equip.interactable);
                shop.OnClickEquipBtn();
                Assert.True(TestHost.Wait(() => shop.transform.localScale == Vector3.zero)); // equipped: the page closes
                int seat = GameClient.Instance.getGameSystem().getMainPlayerSeat();
                Assert.Equal(50002, GameClient.Instance.getGameSystem().getMainPlayer().weapon);
                Assert.Equal(50002, run.Server.FishWeapon(run.Me));
                Assert.True(TestHost.Wait(() => WeaponManager.Instance.m_WeaponUIManager[seat].GetGunObject(50002) != null)); // the seat's gun is the skin's
            }
        }

        // The weapon card panel (skc_icons at the join), the C tier's use page equipping two of the three cards, then the
        // seat's card panel firing the electric cannon once (a second tap sends nothing): the fish in its beam is caught, the
        // one beside it swims on; the server's win (the card's and the fish's odds x the level's bet x 2 cards x the VIP
        // rate) is the seat's credit and the board's payout, and the tier shows the card left.
        [Fact]
        public void ElectricCardEquipsTheChosenCountAndFiresOnceAtTheFishInItsBeam()
        {
            using (var run = new FishRun())
            {
                int seat = GameClient.Instance.getGameSystem().getMainPlayerSeat();
                PlayerUICtrl ctrl = PlayerUIManager.Instance.GetPlayerUICtrl(seat);
                var cards = TestHost.Field<WeaponCardManager>(ctrl, "m_WeaponCardMgr");
                var electric = TestHost.Field<WeaponCardButton>(cards, "m_SKC_ElectricBtn");
                WeaponCardTierBtn[] tiers = TestHost.Field<WeaponCardTierBtn[]>(electric, "m_TierBtns"), drills = TestHost.Field<WeaponCardTierBtn[]>(TestHost.Field<WeaponCardButton>(cards, "m_SKC_DrillBtn"), "m_TierBtns");
                WeaponCardTierBtn c = tiers[(int)WeaponCardManager.WeaponCardLevel.C];

                // skc_icons at the join: three electric cannon cards of level C (bet 500), no drill cards.
                Assert.True(TestHost.Wait(() => c.m_iCount == 3));
                Assert.Equal(new[] { "3", "500" }, new[] { TestHost.Field<Text>(c, "m_CountText").text, TestHost.Field<Text>(c, "m_BetText").text });
                Assert.Equal("--", TestHost.Field<Text>(drills[(int)WeaponCardManager.WeaponCardLevel.C], "m_CountText").text);
                Assert.False(TestHost.Field<Button>(drills[(int)WeaponCardManager.WeaponCardLevel.C], "m_Btn").interactable); // none left: can't be picked

                // The C tier's tap opens the use page; + twice (up to the three owned), - once: two cards, confirmed.
                // The server takes them and the card's cannon comes to the seat, its panel ready to fire.
                electric.OnClickTierBtn(c);
                var page = TestHost.Field<WeaponCardUsePage>(cards, "m_WeaponCardUsePage");
                Assert.True(page.gameObject.activeSelf);
                page.OnClickPlus();
                page.OnClickPlus();
                page.OnClickMinus();
                page.OnClickConfirm();
                var panel = (WeaponCardUI_Electric)TestHost.Field<WeaponCardPlayerUI>(ctrl, "m_WeaponCardUI_electric");
                Assert.True(TestHost.Wait(() => TestHost.Field<bool>(panel, "m_bIsReadyToShoot")));
                Assert.Equal(1, run.Server.FishCards(run.Me)["31001:C"]);
                Assert.True(TestHost.Field<Button>(panel, "m_BtnShoot").enabled);

                int inBeam = run.Server.SpawnFish(0, 50, 50, 90, 3), beside = run.Server.SpawnFish(0, 95, 50, 90, 4);
                Assert.True(TestHost.Wait(() => FishMaintainer.Instance.GetFishBySID(beside) != null));
                EngineHost.RunFrames(5); // the fish swim in
                Func<int> shots = run.Count("skill/skc_electric_hit");
                double coin = run.Me.Coin;
                panel.OnUIButtonShoot();
                panel.OnUIButtonShoot();
                Assert.True(TestHost.Wait(() => c.m_iCount == 1));
                double win = (10 + 3) * 500 * 2 * 1.25; // VIP 1
                Assert.Equal(coin + win, run.Me.Coin);
                Assert.Equal(run.Me.Coin, GameClient.Instance.getGameSystem().getMainPlayer().credit);
                Assert.True(TestHost.Wait(() => FishMaintainer.Instance.GetFishBySID(inBeam) == null || FishMaintainer.Instance.GetFishBySID(inBeam).isKilled));
                Assert.False(FishMaintainer.Instance.GetFishBySID(beside).isKilled);
                Assert.Equal(win, TestHost.Field<double>(UnityEngine.Object.FindObjectOfType<WeaponCardDeclaredBoard>(), "m_FinalCoin"));
                Assert.Equal(1, shots());

                // The card's skill ends (its time is up) and gives the seat back: the auto-fire button shoots.
                Func<int> fired = run.Count("weapon/w1");
                Assert.True(TestHost.Wait(() => WeaponManager.Instance.m_WeaponUIManager[seat].UsingSkills.Count == 0 && !WeaponManager.Instance.m_bIsSelfUsingSK));
                PlayerUIManager.Instance.AutoShoot();
                Assert.True(TestHost.Wait(() => fired() >= 3));
            }
        }

        // The table's activity mission panel: once the info page closes, it asks the missions whose reward waits (a slot mission the
        // player's spins reached), shows the first, and its collect credits the reward once, into the seat's money.
        [Fact]
        public void ActivityMissionPanelShowsAWaitingRewardWhoseCollectReachesTheSeat()
        {
            using (var run = new FishRun("normal"))
            {
                run.Me.Spins = 3; // the first activity mission (3 spins, 3,000 coins) reached
                UnityEngine.Object.FindObjectOfType<InfoPageManager>().OnClickClose();
                var panel = UnityEngine.Object.FindObjectOfType<ActivityMissionManager>();
                Assert.True(TestHost.Wait(() => TestHost.Field<bool>(panel, "m_bIsShow"), 600), "the panel shows");
                Assert.Equal("Spin 3", TestHost.Field<Text>(panel, "m_MissionText").text);
                double coin = run.Me.Coin;
                panel.OnClickCollectBtn();
                PlayerUICtrl seat = PlayerUIManager.Instance.GetPlayerUICtrl(GameClient.Instance.getGameSystem().getMainPlayerSeat());
                Assert.True(TestHost.Wait(() => run.Me.Coin == coin + 3000 && seat.GetUiMoney() == run.Me.Coin, 3000), "the reward in the seat: " + seat.GetUiMoney() + " " + run.Me.Coin);
            }
        }
    }
}
