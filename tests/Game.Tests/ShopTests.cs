using System;
using Ark;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The shop beyond the basic order (13): the super deal, fetched by SuperDealCtrl and bought as its window
    // orders it, and the pass card (PassCardCtrl's PASS_CARD, bought as BuyPassCardWindow orders it), through
    // BuyCtrl, NetCnct and the server stand-in.
    public class ShopTests : IDisposable
    {
        readonly StandInServer server = TestHost.StartServer();
        readonly System.IO.StringWriter log = new System.IO.StringWriter();
        readonly System.IO.TextWriter console = Console.Out;

        public void Dispose()
        {
            Console.SetOut(console);
            ArgsCtrl.Instance.m_isEventStart = false;
            EngineHost.Reset();
            server.Dispose();
        }

        StandInServer.Player LogIn() // as LobbyTests' (in the lobby, with the Login scene's PingHost)
        {
            Console.SetOut(log);
            return TestHost.LogIn(server, "shop-device-" + Guid.NewGuid().ToString("N"), true);
        }

        [Fact]
        public void SuperDealIsNewOnceAndEndsWhenAPaidOrderIsCommitted()
        {
            var player = LogIn();
            var deals = SuperDealCtrl.Instance;
            deals.Clear();
            bool? got = null;
            deals.m_OnGetDataCallback = ok => got = ok;
            Func<bool?> fetch = () => { got = null; deals.SendSuperDealCmd(); Assert.True(TestHost.Wait(() => got != null), log.ToString()); return got; };

            Assert.True(fetch());
            Assert.True(deals.HasNewGift());
            var offer = deals.m_SuperDealInfoAry[0];
            var item = offer.m_ProductInfoAry[0];
            Assert.InRange(offer.m_fLeftTime, 7190, 7200);
            Assert.Equal(1, offer.m_iLeftNumber);
            Assert.Equal(4.99, item.m_dPrice);
            Assert.Equal(598800, item.m_dCoin); // twice the shop's 4.99 coins (299400 at the VIP 1 rate of 120%)
            Assert.True(fetch());
            Assert.False(deals.HasNewGift()); // the same flash sale again

            var buy = BuyCtrl.Instance;
            buy.Init();
            ArkClient.ResultStatus? status = null;
            BuyCtrl.s_BuyProductCallback = (t, s, data, sn, www, extra) => status = s;
            Func<ArkClient.ResultStatus?> order = () =>
            {
                status = null;
                buy.SendMakeOrder(new ProductInfo(item.m_sFlashSaleID, item.m_PayId, item.m_sProductID,
                    (ProductInfo.EventKind)Enum.Parse(typeof(ProductInfo.EventKind), offer.m_Event), item.m_CurrencyId, item.m_dPrice));
                Assert.True(TestHost.Wait(() => status != null), log.ToString());
                return status;
            };
            Assert.Equal(ArkClient.ResultStatus.ThirdPartyCancel, order());
            Assert.Equal(100000, player.Coin);
            Assert.True(fetch()); // an unpaid order leaves the deal on offer

            PlatformStore.SetNextPurchasePaidForTest();
            Assert.Equal(ArkClient.ResultStatus.Success, order());
            Assert.Equal(100000 + item.m_dCoin, player.Coin);
            Assert.Equal(player.Coin, UserData.Instance.m_dCoinNum);
            Assert.False(fetch()); // bought out: an empty list
            Assert.Empty(deals.m_SuperDealInfoAry);
            Assert.Equal(ArkClient.ResultStatus.ServerError, order()); // the server refuses the old offer
            Assert.Equal(100000 + item.m_dCoin, player.Coin);
        }

        /// <summary>PASS_CARD through PassCardCtrl (with the events on: the server's switch the stand-in's login leaves
        /// off; and the Login scene's AppActiveStatus).</summary>
        void FetchPass()
        {
            ArgsCtrl.Instance.m_isEventStart = true;
            if (AppActiveStatus.MonoRef == null) new GameObject("AppActiveStatus").AddComponent<AppActiveStatus>();
            bool got = false;
            PassCardCtrl.Instance.OnGetPassCardData = () => got = true;
            PassCardCtrl.Instance.SendGetPassCardDataCmd();
            Assert.True(TestHost.Wait(() => got), log.ToString());
        }

        ArkClient.ResultStatus? BuyPass(bool paid)
        {
            ArkClient.ResultStatus? status = null;
            BuyCtrl.s_BuyProductCallback = (t, s, data, sn, www, extra) => status = s;
            if (paid) PlatformStore.SetNextPurchasePaidForTest();
            BuyCtrl.Instance.SendMakeOrder(PassCardCtrl.Instance.m_PassCardProductInfoList[0], false);
            Assert.True(TestHost.Wait(() => status != null), log.ToString());
            return status;
        }

        [Fact]
        public void PassCardIsHeldOnlyAfterAPaidCommitAndPaysItsCoinsOnceADay()
        {
            var player = LogIn();
            var pass = PassCardCtrl.Instance;
            BuyCtrl.Instance.Init();
            FetchPass();
            Assert.True(pass._bShowPassCard);
            Assert.False(pass._bIsSubScribed);
            var card = Assert.Single(pass.m_PassCardProductInfoList);
            Assert.Equal(ProductInfo.EventKind.Pass_Card, card.m_EventType);
            Assert.Equal(49900, card.m_dBaseCoins); // a fifth of the shop's 4.99 coins a day, for 30 days
            Assert.Equal(30 * 49900, card.m_dTotalCoins);

            Assert.Equal(ArkClient.ResultStatus.ThirdPartyCancel, BuyPass(false));
            FetchPass();
            Assert.False(pass._bIsSubScribed);
            Assert.Equal(100000, player.Coin);

            Assert.Equal(ArkClient.ResultStatus.Success, BuyPass(true));
            Assert.Equal(100000, player.Coin); // the purchase gives VIP points; the coins come day by day
            Assert.Equal(20, player.VipPoint);
            FetchPass();
            Assert.True(pass._bIsSubScribed);
            var status = pass.m_PassCardStatus;
            Assert.Equal((49900, 1, 29, 30), (status.m_iCoin, status.m_CollectDays, status.m_iLeftDays, status.m_TotalDays));
            Assert.Equal(100000 + 49900, player.Coin);
            Assert.NotNull(GameObject.Find("PASS_CARD_ANNOUNCEMENT_MESSAGE")); // the first day's pay is announced

            FetchPass(); // the same day: held, nothing more paid
            Assert.True(pass._bIsSubScribed);
            Assert.Equal(1, pass.m_PassCardStatus.m_CollectDays);
            Assert.InRange(pass.m_PassCardStatus.m_iCollectCountDownTime, 1, 86400);
            Assert.Equal(100000 + 49900, player.Coin);
            Assert.Equal(ArkClient.ResultStatus.ServerError, BuyPass(true)); // a second pass is refused
        }

        [Fact]
        public void PassCardAnnouncementLeadsToTheCollectWindowWhichShowsTheDaysCoinsOnce()
        {
            var player = LogIn();
            BuyCtrl.Instance.Init();
            FetchPass();
            Assert.Equal(ArkClient.ResultStatus.Success, BuyPass(true));
            double coins = UserData.Instance.m_dCoinNum;
            FetchPass();
            Assert.True(TestHost.Wait(() => GameObject.Find("PASS_CARD_ANNOUNCEMENT_MESSAGE") != null));
            GameObject.Find("PASS_CARD_ANNOUNCEMENT_MESSAGE").GetComponent<PassCardAnnouncementWindow>().OnClickOKBtn();
            Assert.True(TestHost.Wait(() => GameObject.Find("COLLECT_PASS_CARD_MESSAGE") != null));
            GameObject.Find("COLLECT_PASS_CARD_MESSAGE").GetComponent<PassCardCollectCoinWindow>().OnClickCollectBtn();
            Assert.True(TestHost.Wait(() => GameObject.Find("COLLECT_PASS_CARD_MESSAGE") == null));
            Assert.Equal(coins + 49900, UserData.Instance.m_dCoinNum);
            Assert.Equal(player.Coin, UserData.Instance.m_dCoinNum);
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
