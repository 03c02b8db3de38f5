using System;
using Ark;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The lobby's jobs through the game's own controllers, NetCnct and the server stand-in: the start-up
    // queue (the daily dice bonus (14), the beginner's guide) and language (7), machine jackpots (16) and
    // rewarded ads (20), the texts of refusal and error windows, the lucky-day gift; shop purchases are in ShopTests (through the lobby's shop window), mail (15) in SocialTests.
    public class LobbyTests : IDisposable
    {
        readonly StandInServer server = TestHost.StartServer();
        TestHost.GameLog log; // the game's log, caught from the login

        public void Dispose()
        {
            log?.Dispose();
            EngineHost.Reset();
            server.Dispose();
        }

        /// <summary>In the lobby (the scene state other tests may have left elsewhere), a device login through
        /// NetCnct, as the Login scene does it; returns the server's player.</summary>
        StandInServer.Player LogIn(string device = null)
        {
            log = TestHost.CatchLog();
            return TestHost.LogIn(server, device ?? "lobby-device-" + Guid.NewGuid().ToString("N"), true);
        }

        /// <summary>The README's start to the lobby, against this test's server; returns the player.</summary>
        StandInServer.Player Boot()
        {
            TestHost.NewDataFolder(); // no picture an earlier run downloaded is in the cache
            Assert.True(Start.Program.Run("lobby"));
            return server.FindPlayer(NetCnct.Instance.ArkID);
        }

        /// <summary>The daily bonus window the lobby opened: its dice rolled and its award collected (the window closes);
        /// returns the award.</summary>
        internal static int RollAndCollectDailyBonus()
        {
            var window = GameObject.Find("DAILY_BONUS_MESSAGE_VER2").GetComponent<DailyBonusVer2MessageWindow>();
            int? rolled = null;
            DailyBonusVer2Ctrl.GetPlaySicboData told = id => rolled = id;
            DailyBonusVer2Ctrl.Instance.OnGetDailyPlaySicboData += told;
            window.OnClickDiceShakeBtn();
            Assert.True(TestHost.Wait(() => rolled != null));
            DailyBonusVer2Ctrl.Instance.OnGetDailyPlaySicboData -= told;
            EngineHost.RunFrames(60);
            window.OnClickCollectBtn(); // the dice's show skipped
            EngineHost.RunFrames(90);
            window.OnClickCollectBtn();
            Assert.True(TestHost.Wait(() => GameObject.Find("DAILY_BONUS_MESSAGE_VER2") == null));
            return DailyBonusVer2Ctrl.Instance.m_DailyBonusVer2GameResultData.m_iGetTotalCoin;
        }

        [Fact]
        public void DailyBonusOpensInTheLobbyAndItsRollCredits()
        {
            var player = Boot();
            Assert.NotNull(GameObject.Find("DAILY_BONUS_MESSAGE_VER2")); // opened by the lobby's start-up work
            Assert.Equal(LobbyHost.LobbyState.DAILY_BONUS, LobbyHost.MonoRef.GetLobbyState());
            double coins = UserData.Instance.m_dCoinNum, serverCoins = player.Coin;
            int award = RollAndCollectDailyBonus();
            var result = DailyBonusVer2Ctrl.Instance.m_DailyBonusVer2GameResultData;
            Assert.Equal(result.m_iBasicAward + result.m_iLoginComboBonus + result.m_iVIPBonus, award);
            Assert.Equal(serverCoins + award, player.Coin);
            Assert.Equal(coins + award, UserData.Instance.m_dCoinNum);
            // The top bar counts up to them in whole coins with separators.
            UILabel topBar = UnityEngine.Object.FindObjectOfType<TopBarManager>().m_CoinBank.m_CoinNumber.m_TargetnNumberUI;
            Assert.True(TestHost.Wait(() => topBar.text == (coins + award).ToString("N0")), topBar.text);
            Assert.Contains(",", topBar.text);
        }

        [Fact]
        public void DailyBonusClosedUnrolledOnAGiftDayCloses()
        {
            var player = Boot();
            // Two days on, the streak's third day is a gift day; the next start opens the daily bonus again.
            player.CreateTime -= 2 * 86400;
            Assert.True(Start.Program.Run("lobby"));
            var window = GameObject.Find("DAILY_BONUS_MESSAGE_VER2").GetComponent<DailyBonusVer2MessageWindow>();
            window.ClickXXBtn(); // closed before the dice are rolled
            Assert.True(TestHost.Wait(() => GameObject.Find("DAILY_BONUS_MESSAGE_VER2") == null));
        }

        [Fact]
        public void DailyBonusStreakPathFillsToTheDay()
        {
            Boot();
            var combo = GameObject.Find("DAILY_BONUS_MESSAGE_VER2").GetComponent<DailyBonusVer2MessageWindow>().m_DailyBonusVer2LoginCombo;
            // The streak's first day: its path fills to the first day's slot.
            Assert.True(TestHost.Wait(() => Math.Abs(combo.m_DayPathUISprite.fillAmount - 0.081f) < 0.002f));
        }

        /// <summary>The text of the string window shown now (the shipped text table's), once shown.</summary>
        static string Shown(string words)
        {
            PopUpStringMessageWindow window = null;
            Assert.True(TestHost.Wait(() => (window = UnityEngine.Object.FindObjectOfType<PopUpStringMessageWindow>()) != null));
            Assert.Contains(words, window.m_MsgLabel.text);
            return window.m_MsgLabel.text;
        }

        [Fact]
        public void RefusalAndErrorWindowsShowTheirTexts()
        {
            var player = Boot();
            // Rolled on another device meanwhile: the open daily bonus window's dice are refused (700), its words shown, nothing credited.
            server.CmdHandlers["PLAY_DAILY_SICBO"](player, new System.Text.Json.Nodes.JsonObject());
            double coins = player.Coin;
            GameObject.Find("DAILY_BONUS_MESSAGE_VER2").GetComponent<DailyBonusVer2MessageWindow>().OnClickDiceShakeBtn();
            Shown("already rolled today");
            Assert.Equal(coins, player.Coin);
            UnityEngine.Object.FindObjectOfType<PopUpStringMessageWindow>().ClickOKButton(); // closes the daily bonus too
            Assert.True(TestHost.Wait(() => GameObject.Find("DAILY_BONUS_MESSAGE_VER2") == null));

            // The settings' e-mail account window: a login with no e-mail address shows the format error's words.
            UnityEngine.Object.FindObjectOfType<TopBarManager>().OpenToolWindow();
            Assert.True(TestHost.Wait(() => UnityEngine.Object.FindObjectOfType<SettingMessageWindow>() != null));
            UnityEngine.Object.FindObjectOfType<SettingMessageWindow>().IGSBUtton();
            DALVEREXLoginMessage login = null;
            Assert.True(TestHost.Wait(() => (login = UnityEngine.Object.FindObjectOfType<DALVEREXLoginMessage>()) != null));
            login.m_ACInputBox.value = "no address";
            login.m_PWInputBox.value = "secret";
            login.ClickLogin();
            Shown("valid e-mail");
        }

        /// <summary>The top bar's player picture (the own profile), its birthday button shown while no birthday is set (then
        /// the date, January the first), then that button: the lucky-day window.</summary>
        static LuckyDayWindow OpenLuckyDay(bool set = false)
        {
            UnityEngine.Object.FindObjectOfType<FH_Profile>().OnClickProfileBtn();
            ProfileMessageWindow profile = null;
            Assert.True(TestHost.Wait(() => (profile = UnityEngine.Object.FindObjectOfType<ProfileMessageWindow>())?.m_NickName.text.Length > 0));
            Assert.Equal((!set, set ? "01/01" : ""), (profile.m_BirthBtn.activeSelf, profile.m_BirthLabel.text));
            profile.ClickBirthDayButton();
            LuckyDayWindow window = null;
            Assert.True(TestHost.Wait(() => (window = UnityEngine.Object.FindObjectOfType<LuckyDayWindow>()) != null));
            EngineHost.RunFrames(60);
            // Each wheel dragged once: it leaves "-" for its first entry, January the first.
            foreach (string part in new[] { "Month", "Day" })
            {
                GameObject drag = window.transform.Find("m_DayScrollCtrl/" + part + "ScrollView/" + part + "Drag").gameObject;
                UICamera.Notify(drag, "OnPress", true);
                UICamera.Notify(drag, "OnPress", false);
            }
            return window;
        }

        [Fact]
        public void HighRollerIconEntersTheHighRollerLobbyAndTheBackButtonReturns()
        {
            Boot();
            UnityEngine.Object.FindObjectOfType<HRCIcon>().Click();
            Assert.True(TestHost.Wait(() => LoadSceneManager.Instance.NowState == SceneState.RichLobby && RichLobbyHost.MonoRef != null));
            TopBarManager.MonoRef.BackToLobby();
            Assert.True(TestHost.Wait(() => LoadSceneManager.Instance.NowState == SceneState.Lobby && LobbyHost.MonoRef != null));
        }

        [Fact]
        public void SettingsLogOutOfAllDevicesEndsTheSessionOnTheLoginPage()
        {
            var player = Boot();
            UnityEngine.Object.FindObjectOfType<TopBarManager>().OpenToolWindow();
            SettingMessageWindow settings = null;
            Assert.True(TestHost.Wait(() => (settings = UnityEngine.Object.FindObjectOfType<SettingMessageWindow>()) != null));
            Assert.True(TestHost.Wait(() => settings.m_ForceLogoutObj.activeSelf, 300)); // its button shown (LOGIN's enable_force_logout)
            settings.ForceLogoutAllDevice();
            Assert.True(TestHost.Wait(() => LoadSceneManager.Instance.NowState == SceneState.Login));
            Assert.Null(player.ArkToken); // no device's session goes on
            Assert.False(Local.HasKey(SaveType.LOGIN_TYPE));
        }

        [Fact]
        public void LuckyDayGiftShowsFromTheProfileAndPaysOnce()
        {
            var player = Boot();
            RollAndCollectDailyBonus();
            LuckyDayWindow window = OpenLuckyDay();
            Assert.True(TestHost.Wait(() => window.m_CoinLabel.text == "5,000")); // the gift, by the player's level
            Assert.True(window.m_SendLuckyDayBtn.isEnabled);
            double coins = player.Coin;
            TestHost.Answered(server, "CHANGE_USER_BIRTHDAY", () => window.SendBirthDay());
            Assert.Equal(coins + 5000, player.Coin);
            Assert.Equal(player.Coin, UserData.Instance.m_dCoinNum);
            Assert.True(TestHost.Wait(() => UnityEngine.Object.FindObjectOfType<LuckyDayWindow>() == null));

            // Once: the window again offers no gift, and its send is refused with nothing paid.
            window = OpenLuckyDay(true);
            Assert.Equal("", window.m_CoinLabel.text);
            TestHost.Answered(server, "CHANGE_USER_BIRTHDAY", () => window.SendBirthDay());
            Shown("Error Code: 2");
            Assert.Equal(coins + 5000, player.Coin);
        }

        [Fact]
        public void TreasureBowlFilledByAPurchaseIsPaidAndShownAtTheNextStartOnce()
        {
            var player = Boot();
            RollAndCollectDailyBonus();
            // A paid 4.99 shop purchase (above the bowl's 0.99): a tenth of its 299,400 coins goes into the bowl.
            TopBarManager.MonoRef.OpenCoinShopWindow();
            BuyCoinWindow shop = null;
            Assert.True(TestHost.Wait(() => (shop = UnityEngine.Object.FindObjectOfType<BuyCoinWindow>())?.m_BuyList[3].m_PriceLabel.text.Length > 0));
            double coins = player.Coin;
            PlatformStore.SetNextPurchasePaidForTest();
            shop.OnClickBuyBtn_1();
            Assert.True(TestHost.Wait(() => player.Coin == coins + 299400 && !BuyCtrl.Instance.IsBuying && !shop.IsBuying));

            // The next start: entering the lobby pays the bowl, whose window the lobby shows first.
            Assert.True(Start.Program.Run("lobby"));
            TreasureBowlWindow bowl = null;
            Assert.True(TestHost.Wait(() => (bowl = UnityEngine.Object.FindObjectOfType<TreasureBowlWindow>()) != null));
            Assert.Equal("29,940", bowl.m_CoinLabel.text);
            Assert.Equal((coins + 299400 + 29940, coins + 299400 + 29940), (player.Coin, UserData.Instance.m_dCoinNum));

            // Closed, the down bar's bowl button shows it again, nothing paid again.
            bowl.ClickXButton(null);
            Assert.True(TestHost.Wait(() => UnityEngine.Object.FindObjectOfType<TreasureBowlWindow>() == null));
            DownBarManager.MonoRef.ClickTreasureBowlEventBtn();
            Assert.True(TestHost.Wait(() => UnityEngine.Object.FindObjectOfType<TreasureBowlWindow>()?.m_CoinLabel.text == "29,940"));
            Assert.Equal(coins + 299400 + 29940, player.Coin);
        }

        [Fact]
        public void BeginnersGuideFollowsTheDailyBonusAndLeadsToTheSpecialBonus()
        {
            Boot();
            int asked = 0;
            server.CmdHandlers.TryGetValue("GET_USER_SPECIAL_BONUS_INFO", out var info);
            server.CmdHandlers["GET_USER_SPECIAL_BONUS_INFO"] = (p, d) => { asked++; return info?.Invoke(p, d); };
            RollAndCollectDailyBonus();
            // The lobby's next work: the guide's start window, over the lobby.
            Assert.True(TestHost.Wait(() => UnityEngine.Object.FindObjectOfType<BeginnersGuide.BeginnersGuideDialogButtonAndSkip>() != null));
            Assert.Equal(LobbyHost.LobbyState.TUTORIAL, LobbyHost.MonoRef.GetLobbyState());
            var guide = BeginnersGuide.BeginnersGuideController.MonoRef;
            Assert.Equal("LobbyIntro", guide.m_CurrentCollectionsName);

            // Next: the special bonus is asked for and pointed at, raised above the guide's dark block; its tap moves the guide on.
            int before = asked; // the special bonus asks for its info on its own too
            UnityEngine.Object.FindObjectOfType<BeginnersGuide.BeginnersGuideDialogButtonAndSkip>().ButtonClick();
            var lobbyIntro = guide.m_Collections[0];
            Assert.Equal("StepSB-ReceiveBonus", lobbyIntro.CurrentStep.m_Name);
            Assert.True(TestHost.Wait(() => asked > before && UnityEngine.Object.FindObjectOfType<BeginnersGuide.BeginnersGuideDialogButtonAndSkip>() == null));
            Assert.Equal(4010, guide.m_FocusObjDic["SpecialBonus"].GetComponent<UIPanel>().depth);
            UnityEngine.Object.FindObjectOfType<DownBarManager>().ClickSpecialBonusBtn();
            Assert.Equal("StepSB-CollectCoinWaiting", lobbyIntro.CurrentStep.m_Name);
        }

        [Fact]
        public void BirthdayAskedAtTheStartHoldsTheQueueUntilItsWindowCloses()
        {
            var enter = server.CmdHandlers["ENTER_MAIN_LOBBY"];
            server.CmdHandlers["ENTER_MAIN_LOBBY"] = (p, d) => { var r = enter(p, d); r["loading_order"].AsArray().Insert(0, "SET_BIRTHDAY"); return r; };
            Boot();
            // No birthday set: the lucky-day window opens first, and the daily bonus waits for it.
            LuckyDayWindow window = null;
            Assert.True(TestHost.Wait(() => (window = UnityEngine.Object.FindObjectOfType<LuckyDayWindow>()) != null));
            EngineHost.RunFrames(120);
            Assert.Equal(LobbyHost.LobbyState.SET_BIRTHDAY, LobbyHost.MonoRef.GetLobbyState());
            Assert.Null(GameObject.Find("DAILY_BONUS_MESSAGE_VER2"));
            window.ClickClose();
            Assert.True(TestHost.Wait(() => GameObject.Find("DAILY_BONUS_MESSAGE_VER2") != null));
            Assert.Equal(LobbyHost.LobbyState.DAILY_BONUS, LobbyHost.MonoRef.GetLobbyState());
        }

        [Fact]
        public void TreasureBowlWhosePictureFailsToDownloadLetsTheQueueGoOn()
        {
            var enter = server.CmdHandlers["ENTER_MAIN_LOBBY"];
            server.CmdHandlers["ENTER_MAIN_LOBBY"] = (p, d) => { var r = enter(p, d); r["loading_order"].AsArray().Insert(0, "TREASURE_BOWL"); return r; };
            var info = server.CmdHandlers["GET_TREASURE_BOWL_INFO"];
            server.CmdHandlers["GET_TREASURE_BOWL_INFO"] = (p, d) => { var r = info(p, d); r["background_pic"] = server.HttpBaseUrl + "/missing/bowl_bg.png"; return r; };
            Boot();
            // No bowl window without its picture: the daily bonus comes next.
            Assert.True(TestHost.Wait(() => GameObject.Find("DAILY_BONUS_MESSAGE_VER2") != null));
            Assert.Null(UnityEngine.Object.FindObjectOfType<TreasureBowlWindow>());
        }

        [Fact]
        public void LobbyAdIconStaysHiddenWithNoAdAndItsTapShowsNoOffer()
        {
            var player = Boot();
            int rewards = 0;
            server.CmdHandlers["GET_REWARD_AD_REWARD"] = (p, d) => { rewards++; return new System.Text.Json.Nodes.JsonObject(); };
            var icon = UnityEngine.Object.FindObjectOfType<RewardAdIconCtrl>();
            Assert.NotNull(icon);
            // The server's offer is on, but no ad loads: the icon stays hidden.
            Assert.True(TestHost.Wait(() => RewardAdCtrl.Instance.m_bIsEnable));
            EngineHost.RunFrames(150);
            Assert.False(AdBanner.Instance.IsAdLoaded());
            Assert.False(icon.transform.Find("m_RootObj").gameObject.activeSelf);

            // Its tap: the offer window closes at once, no reward is asked for.
            icon.OnBtnClick();
            EngineHost.RunFrames(30);
            Assert.Null(GameObject.Find("REAWARD_AD_MESSAGE"));
            Assert.Equal(0, rewards);
            Assert.Equal(100000, player.Coin);
        }

        [Fact]
        public void DeviceLanguageChoosesTheGameLanguageAndItsServerCode()
        {
            var lang = LanguageCtrl.Instance;
            lang._LanguageType = LanguageCtrl.LanguageType.ENGLISH;
            lang.DeviceLangToGameLang("fr");
            Assert.Equal(LanguageCtrl.LanguageType.ENGLISH, lang._LanguageType);
            lang.DeviceLangToGameLang("zh_HK");
            Assert.Equal(LanguageCtrl.LanguageType.CHINESE_T, lang._LanguageType);
            Assert.Equal((int)LanguageCtrl.LanguageType.CHINESE_T, Local.GetInt(SaveType.LANGUAGE));
            Assert.Equal("zh_Hant", lang.Get_MultlangString);
            Assert.Equal("zh-Hant", lang.GetDeviceLangCodeForServer());
            lang._LanguageType = LanguageCtrl.LanguageType.ENGLISH; // the game's language is kept across tests
        }

        // The machine logos' atlas manager names each atlas by the game's language: Thai takes its own affix, an empty
        // one the English affix.
        [Fact]
        public void LogoAtlasNameTakesTheThaiAffix()
        {
            var go = new GameObject("MultLanPicManager");
            go.SetActive(false);
            var manager = go.AddComponent<MultLanPicManager>();
            manager.m_MultLanPicJob = new[]
            {
                new MultLanPicManager.MultLanPicJob { m_sAtlasName = "LobbyMachineLogo", m_sEn = "_en", m_sTh = "_th" },
                new MultLanPicManager.MultLanPicJob { m_sAtlasName = "Common", m_sEn = "_en" },
            };
            LanguageCtrl.Instance._LanguageType = LanguageCtrl.LanguageType.TH;
            try
            {
                go.SetActive(true);
                Assert.Equal("LobbyMachineLogo_th", manager.m_MultLanPicJob[0].MultAtlasName);
                Assert.Equal("Common_en", manager.m_MultLanPicJob[1].MultAtlasName);
            }
            finally
            {
                LanguageCtrl.Instance._LanguageType = LanguageCtrl.LanguageType.ENGLISH; // the game's language is kept across tests
            }
        }

        [Fact]
        public void MachineJackpotsAreReadFromTheServersPools()
        {
            LogIn();
            var jp = LobbyMachineJackpotCtrl.Instance;
            bool told = false;
            jp.OnGetMachineJpInfo = () => told = true;
            jp.SendGetJPInfo("dalverexDayOfTheDead");
            Assert.True(TestHost.Wait(() => told));
            Assert.True(jp.isCanJackpot);

            var mustHit = jp.GetJackpotInfoBysMachineID("dalverexWitchForest");
            Assert.Equal(JackpotType.GRAND, mustHit.m_Type);
            Assert.Equal(JackpotEvent.MUST_HIT, mustHit.m_EventType);
            Assert.Equal(2 * 20000 * 25, mustHit.m_dMustHitBy);
            Assert.Equal(0.8f, mustHit.m_fMustHitRate); // none sent: the default
            var limit = jp.GetJackpotInfoBysMachineID("dalverexDayOfTheDead");
            Assert.Equal(JackpotEvent.LIMIT, limit.m_EventType);
            Assert.True(limit.m_iEndTime > 0);
            // The machine's linked GRAND pool is found before its own INGAME one.
            Assert.Equal(JackpotType.GRAND, jp.GetJackpotInfoBysMachineID("dalverexHoHoHo").m_Type);
            Assert.Equal(JackpotFrame.GOLDEN_REEL, jp.GetMachineIconSingleJPDataAry[0].m_Frame);
            Assert.Null(jp.GetJackpotInfoBysMachineID("Normal_Unknown"));
        }

        [Fact]
        public void DiceHostPutsThePairFirst()
        {
            var dice = new GameObject("dice").AddComponent<DailyBonusVer2DiceHost>();
            Assert.False(dice.IsReadyHand(new[] { 1, 2, 3 }));
            Assert.True(dice.IsReadyHand(new[] { 3, 5, 3 }));
            Assert.Equal(2, dice.ReadyHandDiceIndex(new[] { 3, 5, 3 }));
            Assert.Equal(new[] { 3, 3, 5 }, dice.SequenceiDiceArray(new[] { 3, 5, 3 }));
            Assert.True(dice.IsReadyHand(new[] { 4, 4, 4 }));
            Assert.True(dice.Isleopard(new[] { 4, 4, 4 }));
            Assert.Equal(new[] { 4, 4, 4 }, dice.SequenceiDiceArray(new[] { 4, 4, 4 }));
        }
    }
}
