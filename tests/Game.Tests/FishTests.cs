using TrackPathEditor;
using UnitySteer2D.Behaviors;
using UnityEngine;
using Xunit;
using Kind = UnitySteer2D.Behaviors.Fish2D.enumFishKind;

namespace Game.Tests
{
    // Fish rules, path curves, room records, a fish swimming on its own, and the VIP tournament board's countdown.
    public class FishTests : System.IDisposable
    {
        public FishTests() { EngineHost.Reset(); }

        public void Dispose() { EngineHost.Reset(); }

        /// <summary>A fish prefab as the table's bundle holds it: body, steering and the fish on top, a child sprite.</summary>
        internal static GameObject FishPrefab()
        {
            var go = new GameObject("Fish2D");
            var sprite = new GameObject("Sprite");
            sprite.transform.SetParent(go.transform);
            sprite.AddComponent<SpriteLayerHandler>();
            go.AddComponent<FishRigidBody2D>();
            go.AddComponent<SteerForOceanKing2D>();
            go.AddComponent<Fish2D>();
            return go;
        }

        [Fact]
        public void RulesSortKindsAndNameEvents()
        {
            Assert.True(FishRules.IsBossFish(Kind.enumFishHumpbackWhale));
            Assert.False(FishRules.IsElecticBossFish(Kind.enumFishHumpbackWhale));
            Assert.True(FishRules.IsOceanKing(Kind.enumFishKingTaco03));
            Assert.False(FishRules.IsKingTaco(Kind.enumFishKingAnglerFish));
            Assert.Equal("Twister", FishRules.GetSubTypeKey(Fish2D.enumFishSubType.SpecialFish_Wind));
            Assert.Equal(string.Empty, FishRules.GetSubTypeKey(Fish2D.enumFishSubType.SpecialFish_None));
        }

        [Fact]
        public void BezierPointAndSlope()
        {
            Vector3 p0 = Vector3.zero, p1 = new Vector3(0, 1, 0), p2 = new Vector3(1, 1, 0), p3 = new Vector3(1, 0, 0);
            Assert.Equal(new Vector3(0.5f, 0.75f, 0), Bezier.GetPoint(p0, p1, p2, p3, 0.5f));
            Assert.Equal(p3, Bezier.GetPoint(p0, p1, p2, p3, 2f));
            Assert.Equal(new Vector3(0, 3, 0), Bezier.GetFirstDerivative(p0, p1, p2, p3, 0f));
            Assert.Equal(new Vector3(1.5f, 0, 0), Bezier.GetFirstDerivative(p0, p1, p2, p3, 0.5f));
        }

        [Fact]
        public void RoomTypeFromItsName()
        {
            var room = new FishHunterRoomInfo();
            room.SetRoomType("tutorial");
            Assert.Equal(FishHunterRoomInfo.RoomType.normal, room.m_RoomType);
            room.SetRoomType("king_taco");
            Assert.Equal(FishHunterRoomInfo.RoomType.king_taco, room.m_RoomType);
            Assert.True(room.m_bSpecialRoom);
        }

        // A seat's compact profile panel passes its player to its full panel (not yet marked full), marks it full and hides it.
        [Fact]
        public void CompactProfilePanelFillsItsFullPanelOnce()
        {
            OceanKing_UIPlayerInfos Panel(string name)
            {
                var p = new GameObject(name).AddComponent<OceanKing_UIPlayerInfos>();
                p.PlayerName = new GameObject("name").AddComponent<UILabel>();
                p.Gold = new GameObject("gold").AddComponent<UILabel>();
                p.LvLabel = new GameObject("lv").AddComponent<UILabel>();
                p.FlagSp = new GameObject("flag").AddComponent<UISprite>();
                p.VIPSprite = new GameObject("vip").AddComponent<UISprite>();
                p.VIPSpriteName = new[] { "vip1", "vip2" };
                p.VIPDiamondBlingEffect = new GameObject("bling");
                return p;
            }
            OceanKing_UIPlayerInfos compact = Panel("compact"), full = Panel("full");
            compact.SwitchObject = full.gameObject;
            compact.InitPlayer(3, 2, "Rival", 1500, "FA", "00000002");
            Assert.Equal("Rival 3 vip2 00000002", full.PlayerName.text + " " + full.LvLabel.text + " " + full.VIPSprite.spriteName + " " + full.m_strArkID);
            Assert.True(full.IsFull);
            Assert.False(full.gameObject.activeSelf);
            Assert.Same(compact.gameObject, full.SwitchObject);
        }

        // A machine-gun bullet reads the table's bounds at its start as every bullet does: it flies on to the edge (x 568).
        [Fact]
        public void MachineGunBulletFliesOnToTheTablesEdge()
        {
            var bullet = new GameObject("bullet").AddComponent<JallaNia.BulletMachineGun>();
            bullet.Init("1", 0, Vector3.right, 0, 10f, 10f);
            Assert.True(EngineHost.RunUntil(() => bullet.transform.localPosition.x > 500f, 600), "the bullet at x " + bullet.transform.localPosition.x);
        }

        [Fact]
        public void FishSwimsAlongItsHeadingWhenTicked()
        {
            new GameObject("FishMaintainer").AddComponent<FishMaintainer>();
            var fish = Object.Instantiate(FishPrefab()).GetComponent<Fish2D>();
            fish.Init(Fish2D.enumFishType.enumType_Gurnard, new Vector3(600, 400, 0), 90f);
            Assert.Equal(Fish2D.enumFishState.enumFishMoving, fish.state);
            // Heading 90 swims along -x (body +y turned a quarter counter-clockwise) and keeps its heading.
            for (int i = 0; i < 120; i++) fish.vProcess(1f / 30);
            Assert.Equal(90f, fish.craft.fOrientation, 2);
            Assert.Equal(400f, fish.craft.vPosition.y, 1);
            Assert.InRange(fish.craft.vPosition.x, 300f, 500f);
        }

        // The fish VIP tournament board: a good rank reply (GET_FH_TOP3, as its net hands it on) starts the countdown, whose
        // label shows the time left.
        [Fact]
        public void VipTourBoardCountsDownTheReplysTimeLeft()
        {
            var board = new GameObject("VIPTourRank").AddComponent<FH_VIPTourRankControl>();
            board.m_TimeLeftLabel = new GameObject("m_TimeLeftLabel").AddComponent<UILabel>();
            EngineHost.RunFrame();
            TestHost.Field<FH_VIPTourNet>(board, "m_SystemNet").ReceiveTourRank(new FH_TourData { time_left = 3600 });
            EngineHost.RunFrame();
            Assert.StartsWith("00:59:5", board.m_TimeLeftLabel.text);
        }
    }
}
