using System;
using Ark;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The lobby's jobs through the game's own controllers, NetCnct and the server stand-in: the start-up
    // queue and language (7), shop purchases (13), the daily dice bonus (14), mail (15), machine jackpots
    // (16) and rewarded ads (20).
    public class LobbyTests : IDisposable
    {
        readonly StandInServer server = TestHost.StartServer();
        readonly System.IO.StringWriter log = new System.IO.StringWriter(); // the game's log, shown on a failed login or purchase
        readonly System.IO.TextWriter console = Console.Out;

        public LobbyTests()
        {
            DailyBonusWindowPrefab();
        }

        /// <summary>What the daily bonus window's prefab holds that its code looks up: the labels of its multi-language
        /// texts (one language object each, the fallback one) and its two gift box prefabs; and its buttons' texts (in
        /// the text table of the LoadMultLangSetting prefab).</summary>
        static void DailyBonusWindowPrefab()
        {
            var window = Resources.Load<GameObject>("PopUpMessage/DAILY_BONUS_MESSAGE_VER2").AddComponent<DailyBonusVer2MessageWindow>();
            foreach (var (texts, id) in new[] { (window.m_BaseAwardMultLang, "base_award_label"), (window.m_DailyBonusVer2BottomBar.m_CollectAndSkipBtnMultLanLabel, "CollectAndSkip") })
            {
                var label = texts.gameObject.AddComponent<UILabel>();
                label.IsMultLang = true;
                label.MultLangID = id;
                texts.m_ObjList.Add(texts.gameObject);
            }
            window.m_DailyBonusVer2LoginCombo.m_DiceBtn.AddComponent<Animator>();
            window.m_DailyBonusVer2LoginCombo.m_HeadIconParentTform.gameObject.AddComponent<TweenPosition>();
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            typeof(DailyBonusVer2MessageWindow).GetField("m_GiftBoxPrefab", flags).SetValue(window, new[] { Resources.Load<GameObject>("GiftBoxSmall"), Resources.Load<GameObject>("GiftBoxBig") });
            typeof(DailyBonusVer2MessageWindow).GetField("m_fTipPositionAry", flags).SetValue(window, new float[7]);
            MultLang.SetTextData(MultLangSet.Comm, new TextAsset("{\"" + (int)Txt.DAILY_BONUS_VER2_SKIP_RESULT_TXT + "\":{\"Text\":\"Skip\"},\""
                + (int)Txt.DAILY_BONUS_VER2_COLLECT + "\":{\"Text\":\"Collect\"}}"), MultLang.WidgetType.Label);
        }

        public void Dispose()
        {
            Console.SetOut(console);
            ArgsCtrl.Instance.m_isDailyBounsVer2 = false; // a test's switch; ArgsCtrl outlives the test (the next lobby would wait for the window)
            EngineHost.Reset();
            server.Dispose();
        }

        /// <summary>In the lobby (the scene state other tests may have left elsewhere), a device login through
        /// NetCnct, as the Login scene does it; returns the server's player.</summary>
        StandInServer.Player LogIn(string device = null)
        {
            Console.SetOut(log);
            return TestHost.LogIn(server, device ?? "lobby-device-" + Guid.NewGuid().ToString("N"), true);
        }

        [Fact]
        public void DailyDiceBonusShowsTheServersOffersAndItsRollOnce()
        {
            var player = LogIn();
            var ctrl = DailyBonusVer2Ctrl.Instance;
            bool? enabled = null;
            ctrl.OnGetDailySicboInitData = on => enabled = on;
            ctrl.SendDailySicboInitDataCmd();
            Assert.True(TestHost.Wait(() => enabled != null));
            Assert.True(enabled);
            Assert.Equal(100 * player.Level, ctrl.m_DailyBonusVer2InitData.m_iPointAward);
            Assert.Equal(new[] { 10, 12, 14, 16, 18, 30 }, ctrl.m_DailyBonusVer2InitData.m_iTripleBonusAry);

            double before = player.Coin;
            int? id = null;
            ctrl.OnGetDailyPlaySicboData = i => id = i;
            ctrl.SendPlaySicboDataCmd("0");
            Assert.True(TestHost.Wait(() => id != null));
            var result = ctrl.m_DailyBonusVer2GameResultData;
            Assert.Equal(0, id);
            Assert.Equal(3, result.m_iDiceAry.Length);
            Assert.Equal(result.m_iBasicAward + result.m_iLoginComboBonus + result.m_iVIPBonus, result.m_iGetTotalCoin);
            Assert.Equal(before + result.m_iGetTotalCoin, player.Coin);

            // Rolled today: the next offer is off.
            enabled = null;
            ctrl.SendDailySicboInitDataCmd();
            Assert.True(TestHost.Wait(() => enabled != null));
            Assert.False(enabled);
        }

        [Fact]
        public void DailyBonusWindowRollsOnItsButtonAndCreditsTheServersAwardOnCollect()
        {
            var player = LogIn();
            new GameObject("TopBarMainRoot").AddComponent<TopBarMainRoot>().m_CoinSymbolObj = new GameObject("coin"); // the lobby's (no bars)
            var ctrl = DailyBonusVer2Ctrl.Instance;
            ctrl.OnGetDailySicboInitData = null;
            ctrl.SendDailySicboInitDataCmd();
            Assert.True(TestHost.Wait(() => GameObject.Find("DAILY_BONUS_MESSAGE_VER2") != null));
            var window = GameObject.Find("DAILY_BONUS_MESSAGE_VER2").GetComponent<DailyBonusVer2MessageWindow>();
            double coins = UserData.Instance.m_dCoinNum, serverCoins = player.Coin;
            int? rolled = null;
            ctrl.OnGetDailyPlaySicboData += id => rolled = id;
            window.OnClickDiceShakeBtn();
            Assert.True(TestHost.Wait(() => rolled != null));
            int award = ctrl.m_DailyBonusVer2GameResultData.m_iGetTotalCoin;
            Assert.Equal(serverCoins + award, player.Coin);

            // Skip the dice's show, then collect: the award is added once, and the window closes.
            EngineHost.RunFrames(60);
            window.OnClickCollectBtn();
            EngineHost.RunFrames(90);
            Assert.Equal(coins, UserData.Instance.m_dCoinNum);
            window.OnClickCollectBtn();
            Assert.True(TestHost.Wait(() => GameObject.Find("DAILY_BONUS_MESSAGE_VER2") == null));
            Assert.Equal(coins + award, UserData.Instance.m_dCoinNum);
        }

        [Fact]
        public void LobbyQueueHoldsForTheDailyBonusWindowAndGoesOnWhenTheBonusIsOff()
        {
            LogIn();
            ArgsCtrl.Instance.m_isDailyBounsVer2 = true; // ENTER_MAIN_LOBBY's new_daily_bonus
            int asked = 0;
            var info = server.CmdHandlers["GET_DAILY_SICBO_INFO"];
            server.CmdHandlers["GET_DAILY_SICBO_INFO"] = (p, d) => { asked++; return info(p, d); };
            var queue = WorkOrderCtrl.Instance.m_LoadingOrder;
            Func<LobbyHost> enterLobby = () =>
            {
                DailyBonusVer2Ctrl.Instance.OnGetDailySicboInitData = null;
                queue.Clear();
                queue.AddRange(new[] { WorkOrderCtrl.WorkName.DAILY_BONUS, WorkOrderCtrl.WorkName.WEB_VIEW }); // as LoadingHost reads loading_order
                return new GameObject("LobbyHost").AddComponent<LobbyHost>();
            };

            // The bonus is on: its window opens and the rest of the queue waits for it.
            var lobby = enterLobby();
            Assert.True(TestHost.Wait(() => asked == 1 && GameObject.Find("DAILY_BONUS_MESSAGE_VER2") != null)); // the reply can come frames after the server counts it
            EngineHost.RunFrames(30);
            Assert.Equal(LobbyHost.LobbyState.DAILY_BONUS, lobby.GetLobbyState());
            Assert.Equal(new[] { WorkOrderCtrl.WorkName.WEB_VIEW }, queue);
            Assert.NotNull(GameObject.Find("DAILY_BONUS_MESSAGE_VER2"));
            UnityEngine.Object.Destroy(lobby.gameObject);
            PopUpMessageCtrl.DestroyAllPopUpMessage();
            EngineHost.RunFrame();

            // Rolled today: the server says off and the queue runs to its end.
            int? rolled = null;
            DailyBonusVer2Ctrl.Instance.OnGetDailyPlaySicboData = id => rolled = id;
            DailyBonusVer2Ctrl.Instance.SendPlaySicboDataCmd("0");
            Assert.True(TestHost.Wait(() => rolled != null));
            lobby = enterLobby();
            Assert.True(TestHost.Wait(() => lobby.GetLobbyState() == LobbyHost.LobbyState.IDLE, 600));
            Assert.Equal(2, asked);
            Assert.Empty(queue);
        }

        [Fact]
        public void MessageFromAChatReachesTheOtherPlayersMailBoxUntilDeleted()
        {
            string reader = LogIn("mail-reader").ArkId;
            string writer = LogIn("mail-writer").ArkId;
            int pushed = 0, deleted = 0;
            var push = server.CmdHandlers["PUSH_MSG"];
            var delete = server.CmdHandlers["DELETE_MSG"];
            server.CmdHandlers["PUSH_MSG"] = (p, d) => { pushed++; return push(p, d); };
            server.CmdHandlers["DELETE_MSG"] = (p, d) => { deleted++; return delete(p, d); };
            var chat = new GameObject("CHAT_ROOM_MESSAGE").AddComponent<ChatRoomMessageWindow>();
            chat.m_Input = new GameObject("m_Input").AddComponent<UIInput>();
            chat.InitData(new PlayerMessageListData { m_sFriendCode = reader, m_iSendStatus = 1 });
            chat.m_Input.value = "see you at the slots";
            chat.ClickSendButton();
            Assert.True(TestHost.Wait(() => pushed == 1));

            LogIn("mail-reader");
            var mail = new MailBoxPageCtrl();
            bool pulled = false;
            mail.OnSendPullMailBoxCallback = () => pulled = true;
            mail.SendPullMailBox(0);
            Assert.True(TestHost.Wait(() => pulled));
            var entry = Assert.Single(mail.m_MessageListDataList);
            Assert.Equal(writer, entry.m_sFriendCode);
            Assert.Equal("see you at the slots", entry.m_sMessage);
            Assert.Equal(1, entry.m_iUnread);
            Assert.Equal(ThirdPartyType.GUEST, entry.m_ThirdPartyType);

            mail.DelMessageItemByFriendCode(writer);
            mail.SendDelMsg(writer);
            Assert.True(TestHost.Wait(() => deleted == 1));
            pulled = false;
            mail.SendPullMailBox(0);
            Assert.True(TestHost.Wait(() => pulled));
            Assert.Empty(mail.m_MessageListDataList);
        }

        [Fact]
        public void RewardedVideoNeverLoadsAndIsAskedForAgainOnlyAfterTheDelay()
        {
            new GameObject("DownloadConfig").AddComponent<DownloadConfig>();
            var ads = new GameObject("AdBanner").AddComponent<AdBanner>();
            EngineHost.RunFrame();
            int failed = 0;
            GoogleMobileAds.Api.RewardBasedVideoAd.Instance.OnAdFailedToLoad += (sender, e) => failed++;
            ArgsCtrl.Instance.m_fGetAdsDelayTime = 10f;
            ads.RequestRewardBasedVideo(AdBanner.UnitKind.Taco);
            EngineHost.RunFrame();
            Assert.Equal(1, failed);
            Assert.False(ads.IsAdLoaded());

            // The failure is handled (retry 2 s later), but the retry waits for the end of the delay window.
            Assert.False(TestHost.Wait(() => failed > 1, 60 * 5));
            Assert.Equal(AdBanner.Status.Idle, ads.AdBannerStatus);
            Assert.True(TestHost.Wait(() => failed == 2, 60 * 10));
            Assert.True(Time.time >= 10f);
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

        [Fact]
        public void ShopOrderUnpaidCreditsNothingAndAPaidOneOnlyThroughTheServer()
        {
            bool listed = false;
            BuyCtrl.s_ProductListCallback = (t, s, data, sn, www, extra) => listed = true;
            var player = LogIn();
            var buy = BuyCtrl.Instance;
            buy.Init();
            Assert.True(TestHost.Wait(() => listed)); // the login's GET_PRODUCT_LIST
            ProductInfo product = BuyCtrl.s_CoinProductList[1];
            Assert.Equal(4.99, product.m_dPrice);

            int commits = 0;
            var commit = server.CmdHandlers["COMMIT_PURCHASE"];
            server.CmdHandlers["COMMIT_PURCHASE"] = (p, d) => { commits++; return commit(p, d); };
            ArkClient.ResultStatus? status = null;
            BuyCtrl.s_BuyProductCallback = (t, s, data, sn, www, extra) => status = s;
            double coins = UserData.Instance.m_dCoinNum;

            buy.SendMakeOrder(ProductInfo.Type.Coin, 1);
            Assert.True(TestHost.Wait(() => status != null), log.ToString());
            Assert.Equal(ArkClient.ResultStatus.ThirdPartyCancel, status);
            Assert.Equal(0, commits);
            Assert.Equal(coins, UserData.Instance.m_dCoinNum);
            Assert.Equal(100000, player.Coin);

            PlatformStore.SetNextPurchasePaidForTest();
            status = null;
            buy.SendMakeOrder(ProductInfo.Type.Coin, 1);
            Assert.True(TestHost.Wait(() => status != null));
            Assert.Equal(ArkClient.ResultStatus.Success, status);
            Assert.Equal(1, commits);
            Assert.Equal(product.m_dTotalCoins, buy.ObtainProductData.m_dCoin);
            Assert.Equal(100000 + product.m_dTotalCoins, player.Coin);
            Assert.Equal(player.Coin, UserData.Instance.m_dCoinNum);
            Assert.Empty(PlatformStore.GetUnfinishedReceipts());
        }
    }
}
