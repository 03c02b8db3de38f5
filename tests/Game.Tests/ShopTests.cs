using System;
using System.Linq;
using Ark;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The shop from the lobby (21): the buy-coin window the top bar opens lists the products and orders through its buy
    // buttons, its pass card page, and the super deal window of the top bar's gift button, through BuyCtrl, NetCnct and
    // the server stand-in (the store stays unpaid but for a test's one paid purchase). The treasure map (TreatureMapCtrl).
    public class ShopTests : IDisposable
    {
        StandInServer server;
        readonly System.IO.StringWriter log = new System.IO.StringWriter();
        readonly System.IO.TextWriter console = Console.Out;

        public void Dispose()
        {
            Console.SetOut(console);
            EngineHost.Reset();
            server?.Dispose();
        }

        /// <summary>The start's lobby run; returns the server's player.</summary>
        StandInServer.Player Boot()
        {
            server = TestHost.BootToLobby();
            return server.FindPlayer(NetCnct.Instance.ArkID);
        }

        static T Shown<T>() where T : Component
        {
            T window = null;
            Assert.True(TestHost.Wait(() => (window = UnityEngine.Object.FindObjectOfType<T>()) != null), typeof(T).Name + " not shown");
            return window;
        }

        [Fact]
        public void ShopWindowListsTheProductsAndItsBuyButtonCreditsOnlyAPaidOrder()
        {
            var player = Boot();
            double start = player.Coin; // after the daily bonus
            TopBarManager.MonoRef.OpenCoinShopWindow();
            var shop = Shown<BuyCoinWindow>();
            Assert.True(TestHost.Wait(() => shop.m_BuyList[3].m_PriceLabel.text != string.Empty));
            Assert.Equal(new[] { "0.99", "4.99", "9.99", "19.99", "", "" }, shop.m_BuyList.Select(r => r.m_PriceLabel.text));
            Assert.Equal("299,400", shop.m_BuyList[1].m_TotalCoinsLabel.text); // 4.99's coins at the VIP 1 rate of 120%

            shop.OnClickBuyBtn_1(); // the store answers unpaid: nothing credited
            Assert.True(TestHost.Wait(() => !shop.IsBuying));
            Assert.Equal((start, start), (player.Coin, UserData.Instance.m_dCoinNum));

            PlatformStore.SetNextPurchasePaidForTest();
            shop.OnClickBuyBtn_1();
            Assert.True(TestHost.Wait(() => player.Coin == start + 299400 && UserData.Instance.m_dCoinNum == start + 299400));
            Assert.Equal("299,400", Shown<GetProductMessage>().m_ItemCoinLabel.text);
            Assert.Equal(20, player.VipPoint);
            Assert.Empty(PlatformStore.GetUnfinishedReceipts());
        }

        [Fact]
        public void PassCardPageSubscribesOnlyOnAPaidOrderAndItsFirstDayIsAnnouncedAndCollectedOnce()
        {
            var player = Boot();
            double start = player.Coin; // after the daily bonus
            TopBarManager.MonoRef.OpenCoinShopWindow(false, "pass_card");
            var page = Shown<BuyPassCardWindow>();
            Assert.True(TestHost.Wait(() => page.m_CoinUILabel.text == "49,900")); // a day's pay: a fifth of the shop's 4.99 coins
            page.OnClickBuyBtn(); // unpaid
            Assert.True(TestHost.Wait(() => !PassCardCtrl.Instance.m_bIsBuying));
            Assert.False(PassCardCtrl.Instance._bIsSubScribed);
            Assert.Equal((start, 0), (player.Coin, player.VipPoint));

            PlatformStore.SetNextPurchasePaidForTest();
            page.OnClickBuyBtn();
            Assert.True(TestHost.Wait(() => PassCardCtrl.Instance._bIsSubScribed && !PassCardCtrl.Instance.m_bIsBuying));
            Assert.Equal((start + 49900, 20), (player.Coin, player.VipPoint)); // the first day is paid when the pass is asked for
            double coins = UserData.Instance.m_dCoinNum;
            Shown<PassCardAnnouncementWindow>().OnClickOKBtn();
            Shown<PassCardCollectCoinWindow>().OnClickCollectBtn();
            Assert.True(TestHost.Wait(() => UnityEngine.Object.FindObjectOfType<PassCardCollectCoinWindow>() == null));
            Assert.Equal((coins + 49900, player.Coin), (UserData.Instance.m_dCoinNum, UserData.Instance.m_dCoinNum));
            PassCardCtrl.Instance.SendGetPassCardDataCmd(); // the same day again: nothing more paid
            Assert.True(TestHost.Wait(() => PassCardCtrl.Instance._bShowPassCard));
            Assert.Equal(start + 49900, player.Coin);
        }

        [Fact]
        public void SuperDealWindowFromTheGiftButtonSellsItsOfferOnceAndOnlyWhenPaid()
        {
            var player = Boot();
            double start = player.Coin; // after the daily bonus
            TopBarManager.MonoRef.m_ExpBarManager.SendMessage("OnClick"); // the top bar's gift button
            var deal = Shown<SuperDealMsg>();
            Assert.Equal(3, SuperDealCtrl.Instance.m_SuperDealInfoAry[0].m_ProductInfoAry.Length);
            Assert.Equal("1,298,700", ((UILabel)Field(deal, "m_SuperDealObjInfoAry", 6, "m_ProductObjGroupAry", 1, "m_CoinLabel")).text); // twice 9.99's coins
            deal.ClickBuyBtn1(); // unpaid: the window closes, the deal stays on offer
            Assert.True(TestHost.Wait(() => UnityEngine.Object.FindObjectOfType<SuperDealWindow>() == null));
            Assert.Equal(start, player.Coin);

            SuperDealCtrl.Instance.ShowPackage();
            PlatformStore.SetNextPurchasePaidForTest();
            Shown<SuperDealMsg>().ClickBuyBtn1();
            Assert.True(TestHost.Wait(() => player.Coin == start + 1298700 && UserData.Instance.m_dCoinNum == player.Coin));
            bool? left = null;
            SuperDealCtrl.Instance.m_OnGetDataCallback = ok => left = ok;
            SuperDealCtrl.Instance.SendSuperDealCmd();
            Assert.True(TestHost.Wait(() => left != null));
            Assert.False(left); // bought out
        }

        [Fact]
        public void AShopPurchaseOfTenDollarsOffersTheLuckyWheelWhoseSpinLandsOnTheServersHitAndIsCreditedOnce()
        {
            var player = Boot();
            TopBarManager.MonoRef.OpenCoinShopWindow();
            var shop = Shown<BuyCoinWindow>();
            Assert.True(TestHost.Wait(() => shop.m_BuyList[3].m_PriceLabel.text != string.Empty));
            shop.OnClickBuyBtn_2(); // 9.99, unpaid: no wheel
            Assert.True(TestHost.Wait(() => !shop.IsBuying));
            EngineHost.RunFrames(60);
            Assert.Null(UnityEngine.Object.FindObjectOfType<RouletteMono>());

            PlatformStore.SetNextPurchasePaidForTest();
            shop.OnClickBuyBtn_2();
            var roulette = Shown<RouletteMono>(); // offered with the 9.99's coins: its base 499,500 coins, up to x10
            Assert.True(TestHost.Wait(() => roulette.m_UIRoot.activeSelf));
            Assert.Equal(("499,500", "x10"), (roulette.m_BaseCoinLabel.text, roulette.m_MaxMultiplierLabel.text));
            double coins = player.Coin;
            PlatformStore.SetNextPurchasePaidForTest();
            roulette.BuyRouletteSale(); // its spin button
            var wheel = roulette.m_Wheel.m_Wheel;
            Assert.True(TestHost.Wait(() => roulette.m_ResultMultiplierLabel.text != string.Empty && !wheel.IsSpining));
            double rate = (player.Coin - coins) / 499500;
            float step = 360f / 8, angle = (float)Field(wheel, "m_fAccAngle") % 360;
            int landed = (8 - (int)Math.Round(angle / step)) % 8;
            Assert.Equal(rate.ToString(), roulette.m_ResultMultiplierLabel.text);
            Assert.Equal(new[] { 1, 1.5, 2, 2.5, 3, 4, 5, 10 }[landed], rate);

            roulette.CollectCoin(); // its OK button: the window closes and the win shows once
            Assert.Equal(((long)(rate * 499500)).ToString("N0"), Shown<GetProductMessage>().m_ItemCoinLabel.text);
            Assert.True(TestHost.Wait(() => UserData.Instance.m_dCoinNum == player.Coin));
            Assert.Equal(coins + rate * 499500, player.Coin);
            Assert.Empty(PlatformStore.GetUnfinishedReceipts());
        }

        /// <summary>A field's value, or an array entry's when an index follows the name (name, [index], name ...).</summary>
        static object Field(object o, params object[] path)
        {
            foreach (object step in path)
                o = step is int i ? ((Array)o).GetValue(i) : o.GetType().GetField((string)step, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).GetValue(o);
            return o;
        }

        StandInServer.Player LogIn() // as LobbyTests' (in the lobby, with the Login scene's PingHost)
        {
            server = TestHost.StartServer();
            Console.SetOut(log);
            return TestHost.LogIn(server, "shop-device-" + Guid.NewGuid().ToString("N"), true);
        }

        /// <summary>The map as TreatureMapWindow lays it out (its art is downloaded, so the map is given its nodes here):
        /// the Ctrl's GET_SALE_GAME_INFO reply, each stage through TreatureMap.SetNodeData.</summary>
        TreatureNode[] ShowMap(TreatureMap map, TreatureNode[] nodes)
        {
            JSON reply = null;
            NetCnct.Instance.SendCmd(CMD.GET_SALE_GAME_INFO, new JSON(), (t, st, data, sn, www, extra) => reply = data.ToJSON("data"), CmdData.LEVEL.NOMRAL, 0f);
            Assert.True(TestHost.Wait(() => reply != null), log.ToString());
            JSON[] campaigns = reply.ToJSON("treasure_map_sale").ToArray<JSON>("campaigns");
            if (campaigns.Length == 0) return null;
            JSON[] stages = campaigns[0].ToArray<JSON>("product_content");
            map.SetMapStageID(campaigns[0].ToInt("stage_id"), campaigns[0].ToString("map_id"), campaigns[0].ToString("campaign_id"), stages.Length);
            for (int i = 0; i < stages.Length; i++) map.SetNodeData(i, stages[i]);
            return nodes;
        }

        [Fact]
        public void TreasureMapTakesOnlyTheCurrentStageAFreeOneOnceAndABoughtOneOnlyOnAPaidCommit()
        {
            var player = LogIn();
            BuyCtrl.Instance.Init();
            Resources.Load<GameObject>("MapBtn").AddComponent<TreatureMapBtn>(); // the lobby button prefab; the reward window's texts
            GameObject reward = Resources.Load<GameObject>("PopUpMessage/REWARD_MESSAGE");
            reward.AddComponent<MultLangBehaviour>().m_ObjList.Add(reward);
            foreach (string id in new[] { "titlecontent", "textcontent", "BtnText" })
            {
                var label = new GameObject(id).AddComponent<UILabel>();
                label.transform.SetParent(reward.transform, false);
                label.IsMultLang = true;
                label.MultLangID = id;
            }
            var ctrl = new GameObject("TreatureMapCtrl").AddComponent<TreatureMapCtrl>();
            Assert.True(TestHost.Wait(() => ctrl.m_TreatureBtn != null && ctrl.m_TreatureBtn.gameObject.activeSelf), log.ToString()); // a sale is on
            var nodes = new TreatureNode[4];
            for (int i = 0; i < nodes.Length; i++) nodes[i] = Resources.Load<GameObject>("TreasureNode" + i).AddComponent<TreatureNode>();
            var map = Resources.Load<GameObject>("TreasureMap").AddComponent<TreatureMap>();
            typeof(TreatureMap).GetField("m_Nodes", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(map, nodes);

            ShowMap(map, nodes);
            Assert.Equal((true, true, false, false), (nodes[0].Free, nodes[0].Collider.enabled, nodes[1].Free, nodes[1].Collider.enabled));
            Assert.Equal(29940, nodes[0].coin); // a tenth of the shop's 4.99 coins (299400 at the VIP 1 rate)
            Assert.Equal(4.99, nodes[1].Product.m_dPrice);
            ctrl.SendGetOrBuy(nodes[0]);
            Assert.True(TestHost.Wait(() => GameObject.Find("REWARD_MESSAGE") != null), log.ToString());
            Assert.Equal(100000 + 29940, player.Coin);

            ShowMap(map, nodes); // claimed once: done and shut; the bought stage is next
            Assert.Equal((true, false, true), (nodes[0].OK.activeSelf, nodes[0].Collider.enabled, nodes[1].Collider.enabled));
            ArkClient.ResultStatus? status = null;
            BuyCtrl.s_BuyProductCallback = (t, s, data, sn, www, extra) => status = s;
            ctrl.SendGetOrBuy(nodes[1]);
            Assert.True(TestHost.Wait(() => status != null), log.ToString());
            Assert.Equal(ArkClient.ResultStatus.ThirdPartyCancel, status); // unpaid: nothing credited, still on sale
            Assert.Equal(100000 + 29940, player.Coin);
            Assert.True(ShowMap(map, nodes)[1].Collider.enabled);

            status = null;
            BuyCtrl.s_BuyProductCallback = (t, s, data, sn, www, extra) => status = s;
            PlatformStore.SetNextPurchasePaidForTest();
            ctrl.SendGetOrBuy(nodes[1]);
            Assert.True(TestHost.Wait(() => status != null), log.ToString());
            Assert.Equal(ArkClient.ResultStatus.Success, status);
            Assert.Equal(100000 + 29940 + nodes[1].coin, player.Coin);
            Assert.False(ShowMap(map, nodes)[1].Collider.enabled);
            Assert.True(nodes[1].OK.activeSelf && nodes[2].Free && nodes[2].Collider.enabled);
        }
    }
}
