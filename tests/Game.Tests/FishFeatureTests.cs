using System;
using System.Linq;
using Ark;
using GameServer;
using JallaNia;
using UnityEngine;
using UnityEngine.UI;
using ValriZo;
using Xunit;

namespace Game.Tests
{
    // Job 11, the table's other parts over its socket: the jackpot pool and its bet gate, emoji stickers,
    // the daily ranking of the table's wins.
    public class FishFeatureTests : IDisposable
    {
        readonly StandInServer server;
        readonly GameClient client;

        public FishFeatureTests()
        {
            server = TestHost.StartServer();
            GameClient.Instance.CloseGameClient();
            client = GameClient.Instance;
        }

        public void Dispose()
        {
            EngineHost.FrameStarted -= client.Update;
            client.CloseGameClient();
            EngineHost.Reset();
            server.Dispose();
        }

        /// <summary>Logs in and joins the table socket the way the lobby does (GameClient.EnterGame).</summary>
        void EnterTable()
        {
            var ark = new ArkClient();
            ArkClient.ResultStatus? status = null;
            ark.Login((type, s, data, sn, www, extra) => status = s, server.HttpBaseUrl, ArkClient.LoginType.Device, 10, null, "", "", "fish-2");
            Assert.True(TestHost.Wait(() => status != null));
            bool open = false;
            client.EnterGame(ark, "normal", json => open |= json.ToInt("callback") == (int)GameClientCallBack.SOCKET_OPEN_SUCCESS);
            Assert.True(TestHost.Wait(() => open));
        }

        /// <summary>Sets a serialized field as the scene file would.</summary>
        static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(target, value);
        }

        static T Child<T>(Transform parent, string name) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent);
            return go.AddComponent<T>();
        }

        /// <summary>
        /// Gives each empty serialized field of c what its prefab holds: a child named as the field with the
        /// field's part (and an "Image" child, as the rank tabs have), three rows of a row array, four
        /// language slots of a sprite array.
        /// </summary>
        static void Fill(Component c)
        {
            foreach (var f in c.GetType().GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance))
            {
                if (f.GetValue(c) != null || f.GetCustomAttributes(typeof(SerializeField), false).Length == 0) continue;
                if (f.FieldType == typeof(Sprite[])) f.SetValue(c, new Sprite[4]);
                else if (f.FieldType == typeof(DailyRankObj[])) f.SetValue(c, Enumerable.Range(0, 3).Select(i => (DailyRankObj)Part(c, f.Name + i, typeof(DailyRankObj))).ToArray());
                else if (f.FieldType == typeof(GameObject)) f.SetValue(c, Part(c, f.Name, typeof(RectTransform)).gameObject);
                else if (new[] { typeof(Text), typeof(Image), typeof(Button), typeof(DailyRankObj) }.Contains(f.FieldType)) f.SetValue(c, Part(c, f.Name, f.FieldType));
            }
        }

        static Component Part(Component parent, string name, Type type)
        {
            Component part = Child<RectTransform>(parent.transform, name);
            Child<Image>(part.transform, "Image");
            part = part.GetComponent(type) ?? part.gameObject.AddComponent(type);
            if (part is DailyRankObj) Fill(part);
            return part;
        }

        [Fact]
        public void JackpotCountsUpToThePoolTheShotsFillAndOpensAtTheServersBetGate()
        {
            FishTableTests.BuildTable();
            new GameObject("LanguageManager").AddComponent<LanguageManager>();
            var jp = new GameObject("Jackpot", typeof(RectTransform)).AddComponent<JackpotManager>();
            Fill(jp);
            Child<GridLayoutGroup>(jp.transform.Find("m_Openview"), "Grid");
            Child<JackpotListBox>(jp.transform.Find("m_Openview"), "First");
            Transform msgs = Child<RectTransform>(jp.transform, "Msg");
            foreach (string msg in new[] { "warning", "normal" }) Child<Text>(Child<RectTransform>(msgs, msg).transform, "Text");
            Text enableTxt = jp.transform.Find("m_EnableTxt").GetComponent<Text>();
            GameObject disabled = jp.transform.Find("m_DisableObj").gameObject;
            EnterTable();
            EngineHost.FrameStarted += client.Update; // FishHunter.Update's tick: the systems' clocks
            Player me = client.getPlayerSystem().createPlayer(client.getGameSystem().getMainPlayerSeat());

            // Three shots at bet 100 add 1% each; the first poll (10 s) counts up to that pool.
            for (int i = 0; i < 3; i++) client.getWeaponSystem().Shoot(300, 200, "0_" + i);
            Assert.True(TestHost.Wait(() => enableTxt.text == "1,000,003", 3000));
            Assert.True(disabled.activeSelf); // bet 100 (init_player's) is under the gate (200)

            // The bet reaching the gate opens it; its shots add 2 each.
            client.getPlayerSystem().sendUpdateBetRequest(1);
            Assert.True(TestHost.Wait(() => !disabled.activeSelf));
            Assert.True(enableTxt.gameObject.activeSelf);
            Assert.Equal(200, me.bet_value);
            client.getWeaponSystem().Shoot(300, 200, "0_3");
            Assert.True(TestHost.Wait(() => enableTxt.text == "1,000,005", 3000));
        }

        [Fact]
        public void EmojiFromThePacksTheVipLevelOpensShowsAtTheSeatForTheServersCooldown()
        {
            FishTableTests.BuildTable();
            new GameObject("InputController").AddComponent<InputController>();
            var seat = new GameObject("Seat0").AddComponent<PlayerUICtrl>(); // seat 0, the main player's
            var bundle = seat.gameObject.AddComponent<SpritesBundle>();
            foreach (string key in new[] { "fish", "vip" }.SelectMany(p => Enumerable.Range(0, 6).Select(i => p + "_00" + i)))
            {
                bundle.SpriteDic[key] = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
                bundle.SpriteDic[key].name = key;
            }
            var stickers = Enumerable.Range(0, 6).Select(i => Child<Image>(seat.transform, "Sticker" + i)).ToArray();
            Image shown = Child<Image>(seat.transform, "Shown"), button = Child<Image>(seat.transform, "Button"), cd = Child<Image>(seat.transform, "CD");
            button.gameObject.AddComponent<Button>();
            var manager = seat.gameObject.AddComponent<StickerManager>();
            Set(manager, "m_Menu", new GameObject("Menu"));
            Set(manager, "stickerList", stickers.Select(s => s.gameObject).ToArray());
            Set(manager, "m_stircker", shown.gameObject);
            Set(manager, "m_stirckerBoard", new GameObject("Board"));
            Set(manager, "m_SpritesBundle", bundle);
            Set(manager, "m_PlayerUICtrl", seat);
            Set(manager, "m_StickerBtnImg", button);
            Set(manager, "m_StickerCDImg", cd);
            EnterTable();

            // The menu (PlayerUIManager.PlayerJoin's SendInit): VIP 1 opens the "fish" pack, VIP 3 also "vip".
            client.getStickerSystem().SendInit();
            Assert.True(TestHost.Wait(() => stickers[5].sprite != null));
            Assert.Equal("fish_005", stickers[5].sprite.name);
            server.FindPlayer("1").VipLevel = 3;
            client.getStickerSystem().SendInit();
            Assert.True(TestHost.Wait(() => stickers[5].sprite.name == "vip_005"));

            // A tap sends the sticker; the server shows it at the seat, the button waits out its cooldown.
            manager.StickerBtn(stickers[2].gameObject);
            Assert.True(TestHost.Wait(() => shown.sprite != null));
            float shownAt = Time.time;
            Assert.Equal("vip_002", shown.sprite.name);
            Assert.False(button.GetComponent<Button>().enabled);
            Assert.True(TestHost.Wait(() => button.GetComponent<Button>().enabled));
            Assert.InRange(Time.time - shownAt, 2.9f, 3.2f); // FishEmojiCd
            Assert.False(cd.gameObject.activeSelf);
        }

        [Fact]
        public void DailyRankingRanksTodaysTableWinsWithTheirRewards()
        {
            var fishes = FishTableTests.BuildTable();
            new GameObject("LanguageManager").AddComponent<LanguageManager>();
            var rank = new GameObject("DailyRank").AddComponent<DailyRankManager>();
            Fill(rank);
            rank.m_ScrollViewContrl = rank.gameObject.AddComponent<ScrollViewContrl>();
            var panel = (GameObject)typeof(DailyRankManager).GetField("m_DailyRankUIObj", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(rank);
            panel.SetActive(false); // shown by the first page
            EnterTable();
            Player me = client.getPlayerSystem().createPlayer(client.getGameSystem().getMainPlayerSeat());
            var rival = new StandInServer.Player { ArkId = "7", Nickname = "Rival" };
            server.FishWins[rival] = 300;

            // A fish of odds 2 caught at bet 100 wins 200 today.
            client.getFishSystem().FishScriptRequest();
            int sid = server.SpawnFish(0, 50, 50, 90, 2);
            Assert.True(TestHost.Wait(() => fishes.GetFishBySID(sid) != null));
            FishDieEventArgs caught = null;
            client.getWeaponSystem().FishDieEvent = e => caught = e;
            client.getWeaponSystem().Blast("0_1", new System.Collections.Generic.List<int> { sid });
            client.getWeaponSystem().Blast("0_2", new System.Collections.Generic.List<int> { sid });
            Assert.True(TestHost.Wait(() => caught != null));

            // The leaderboard button: the rival leads with 300, the player is second with 200 and its reward.
            rank.Open();
            Assert.True(TestHost.Wait(() => panel.activeSelf));
            string Row(Component row, string field) => row.transform.Find(field).GetComponent<Text>().text;
            var top = (DailyRankObj[])typeof(DailyRankManager).GetField("m_LeaderTopThree", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(rank);
            Assert.Equal(new[] { "Rival", "300", "50,000" }, new[] { Row(top[0], "m_NameTxt"), Row(top[0], "m_ScoreTxt"), Row(top[0], "m_RewardTxt") });
            Assert.Equal(new[] { "2", "200", "20,000" }, new[] { Row(top[1], "m_RankTxt"), Row(top[1], "m_ScoreTxt"), Row(top[1], "m_RewardTxt") });
            Assert.False(top[2].gameObject.activeSelf);
            Component mine = rank.transform.Find("m_MyRankObj");
            Assert.Equal(new[] { "2", "200", "20,000" }, new[] { Row(mine, "m_RankTxt"), Row(mine, "m_ScoreTxt"), Row(mine, "m_RewardTxt") });
        }
    }
}
