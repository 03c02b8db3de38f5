// The start's fish run: enter a fish table from the lobby (the rookie room, or FishRoom), shoot once, then catch a fish (see Program.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UObject = UnityEngine.Object;

namespace Start
{
    public static partial class Program
    {
        // Fields of the fish table scene that hold a prefab of their own: its contents are filled as a scene object's.
        static readonly string[] PrefabFields = { "PlayerUICtrl.m_WeaponCardMgr" };
        // The fish whose prefabs the table's bundles hold (FishPrefab's keys: each in its own bundle, named as its type without
        // "enumType_"): type 0, and type 16, a double fish (its kind is one of FishRules.IsDoubleFish's: Fish2D's type n is of kind n).
        static readonly string[] FishPrefabs = PrefabNames(nameof(FishPrefab));
        // Arrays the code sizes (e.g. one weapon card tier button per WeaponCardLevel) whose every slot the prefab fills.
        static readonly string[] SlotFields = { "WeaponCardButton.m_TierBtns" };

        // The fish game's scenes. FishHunter_Init (the fish game's loading scene) holds the TableLoader, which
        // loads the static tables (EntityLibrary.TableManager) before the table scene opens and stays (kept across
        // scenes: the table's code asks it whether the tables are in; the fish lobby's PreloadAssetBundleManager
        // destroys it on the way out). The table scene has a
        // second camera, tagged CanvasCamera (MainGameHandler takes its UI camera by that tag), and the ShowAwardsManager
        // that each catch's FishDieEvent (raised by WeaponSystem with no check) goes to, and the top bar (its root and manager), whose coin bank
        // the table's coin shop (BuyCoinWindow) updates as it opens.
        [Scene("FishHunter_Init")]
        static void FishInitScene() { Build("FishHunter_Init", new[] { "JallaNia.SceneLoading", "EnterFishHunterCheck" }, new[] { "TableLoader" }); }

        /// <summary>The loading page's root is the loading object itself: it hides as the page closes (and stops its wait for the
        /// table), a download shows it again (SceneLoading.DownloadStart, OnGoBack). Its error panel shows only with an error.</summary>
        [Holds("JallaNia.SceneLoading")]
        static void LoadingPageRoot(Component loading)
        {
            SetField(loading, "m_LoadingRoot", loading.gameObject);
            GameObject error = NewObject("ErrorMsg", loading.transform);
            error.SetActive(false);
            SetField(loading, "ErrorMsg", error);
        }

        [Scene("FishHunter")]
        static void FishTableScene()
        {
            new GameObject("CanvasCamera") { tag = "CanvasCamera" }.AddComponent<Camera>();
            Build("FishHunter", FishPkTable(new[] { "ValriZo.FishHunter", "JallaNia.SceneLoading", "JallaNia.MainGameHandler", "JallaNia.InputController",
                "JallaNia.WeaponManager", "JallaNia.PlayerUIManager", "JallaNia.ShowAwardsManager", "JallaNia.PopWindow_Global", "JallaNia.EffectPreloadHandler", "JallaNia.LanguageManager",
                "UnitySteer2D.Behaviors.FishMaintainer", "TopBarMainRoot", "TopBarManager" }.Concat(TablePanels)));
            // The "waiting for a player" picture, one per language PlayerUIManager picks (EN, CHT, CHS, JP), shown
            // by each seat's waiting hint image.
            object ui = Get("JallaNia.PlayerUIManager");
            SetField(ui, "m_WaitPlayerWord", new Sprite[4]);
            foreach (object seat in (Array)Field(ui, "m_PlayerUI")) ((GameObject)Field(seat, "m_WaitingHint")).AddComponent<UnityEngine.UI.Image>();
            // The table's camera is 640 high (the ocean takes its size from it). The table's prefabs come from the fish bundles
            // (OceanKing/games and one per fish type): the fish first (the bullets' fish field refers to the fish prefab).
            Camera.main.orthographicSize = 320;
            string dir = Path.Combine(Directory.GetCurrentDirectory(), "OceanKing");
            foreach (string name in FishPrefabs) AssetBundle.LoadFromFile(Path.Combine(dir, name.ToLower())).LoadAsset(name);
            var games = AssetBundle.LoadFromFile(Path.Combine(dir, "games"));
            foreach (string gun in PrefabNames(nameof(GunPrefab))) games.LoadAsset(gun);
        }

        /// <summary>The asset names of a [Prefab] method's keys (bundle:asset): the one list of what the table scene loads.</summary>
        static string[] PrefabNames(string method)
        {
            return typeof(Program).GetMethod(method, Any).GetCustomAttributes<PrefabAttribute>().Select(a => a.Path.Substring(a.Path.IndexOf(':') + 1)).ToArray();
        }

        /// <summary>A fish prefab of the fish bundles (the fish table loads those named here), given once (not again for each table scene):
        /// the fish with its sprite and its hit area.</summary>
        [Prefab("gurnard:Gurnard"), Prefab("shark:Shark")]
        static void FishPrefab(GameObject fish)
        {
            NewObject("Sprite", fish.transform).AddComponent(T("SpriteLayerHandler"));
            Component hits = NewObject("Hits", fish.transform).AddComponent(T("FishColliderHandler"));
            ((System.Collections.IList)Field(hits, "m_ColliderList")).Add(NewObject("Area", hits.transform).AddComponent(T("RadiusChecker")));
            foreach (string c in new[] { "UnitySteer2D.Behaviors.FishRigidBody2D", "UnitySteer2D.Behaviors.SteerForOceanKing2D", "UnitySteer2D.Behaviors.Fish2D" }) fish.AddComponent(T(c));
            // The fish's state looks (Fish2D ends them on every death): the handler and its "freeze" child.
            GameObject mask = NewObject("Mask", fish.transform);
            NewObject("freeze", mask.transform);
            mask.AddComponent(T("FishMaskStatusHandler"));
        }

        /// <summary>The normal guns (the gun table's rows, in the table's bundle "games"; the fish table loads those named here) and their
        /// bullets, "Bullet_" and the gun's name (whose fish field refers to the fish prefab, not to a fish of its own).</summary>
        [Prefab("games:Gun001"), Prefab("games:Bullet_Gun001"), Prefab("games:Gun002"), Prefab("games:Bullet_Gun002")]
        static void GunPrefab(GameObject prefab) { prefab.AddComponent(T(prefab.name.StartsWith("Bullet_") ? "JallaNia.BulletNormal" : "JallaNia.GunManager")); }

        /// <summary>
        /// The table scene's and the table's bundles (files here; their contents are not read) where the bundle source points: the asset
        /// bundle manager's setting (the fish lobby's preload sets it only for a room tile needing a download, and the
        /// tiles never ask for one).
        /// </summary>
        static void FishBundles()
        {
            string bundles = Path.Combine(Directory.GetCurrentDirectory(), "OceanKing");
            Directory.CreateDirectory(bundles);
            foreach (string file in new[] { "fishhunter.scene", "fh_tutorial.scene", "games" }.Concat(FishPrefabs.Select(f => f.ToLower()))) File.WriteAllBytes(Path.Combine(bundles, file), new byte[] { 1 });
            T("AssetBundles.AssetBundleManager").GetMethod("SetSourceAssetBundleURL").Invoke(null, new object[] { bundles });
        }

        /// <summary>The game server of the fish games: a scene setting of GameLogic_Lobby.</summary>
        [Holds("JallaNia.GameLogic_Lobby")]
        static void FishServer(Component lobby)
        {
            SetField(lobby, "ServerUrl", s_Server.HttpBaseUrl);
            SetField(lobby, "ServerCNUrl", s_Server.HttpBaseUrl);
        }

        // The fish lobby scene (FishHunterLobby, a SceneState): its hub, the room menu, the preload manager, the leaderboard's
        // button (FH_LeaderBoardBtn, which opens the leaderboard window and shows its round's time) and the top bar (root and
        // manager: coins, the coin shop, the back button to the lobby). The menu's
        // room prefabs, one per FishHunterRoomInfo.RoomType in that order, are tiles carrying FishHunterRoomMenuItem.
        [Scene("FishHunterLobby")]
        static void BuildFishLobby()
        {
            Build("FishHunterLobby", new[] { "FishHunterLobbyMain", "FishHunterRoomMenu", "PreloadAssetBundleManager", "FH_LeaderBoardBtn", "TopBarMainRoot", "TopBarManager" });
            Array rooms = Array.CreateInstance(typeof(GameObject), Enum.GetNames(T("FishHunterRoomInfo+RoomType")).Length);
            for (int i = 0; i < rooms.Length; i++)
            {
                string type = Enum.GetName(T("FishHunterRoomInfo+RoomType"), i);
                var room = new GameObject(char.ToUpper(type[0]) + type.Substring(1) + "Room"); // NormalRoom, RookieRoom, King_tacoRoom ...
                room.SetActive(false);
                Fill(room.AddComponent(T("FishHunterRoomMenuItem")), 0);
                rooms.SetValue(room, i);
            }
            SetField(Get("FishHunterRoomMenu"), "m_RoomItem", rooms);
        }

        /// <summary>The fish lobby's leaderboard window: its row prefabs (the top three's and the others'), kept under an inactive
        /// holder so that they don't show as rows (their copies do), and its two tabs (the round now, the round before).</summary>
        [Holds("FH_LeaderBoardControl")]
        static void FishLeaderBoard(Component window)
        {
            GameObject prefabs = NewObject("Prefabs", window.transform);
            prefabs.SetActive(false);
            foreach (string field in new[] { "m_Top3RaceItem", "m_RaceItemPrefab" })
            {
                Component row = NewObject(field, prefabs.transform).AddComponent(T("FH_LeaderBoardItem"));
                SetField(row, "m_FHLeaderBoardControl", window); // the window sets it on each copy
                Fill(row, 1);
                SetField(window, field, row);
            }
            SetField(window, "m_TabGO", new[] { NewObject("CurrentTab", window.transform), NewObject("PreviousTab", window.transform) });
        }

        /// <summary>A fishing boat's info window (its board's info button): the prefabs of its list's section title and prize row.</summary>
        [Holds("FH_FishBoat.FH_FishBoatInfoWindow")]
        static void FishBoatInfo(Component window)
        {
            SetField(window, "m_TitlePrefab", Template("FH_FishBoatInfoTitle", "FH_FishBoat.FH_FishBoatInfoItem").gameObject);
            SetField(window, "m_ContentPrefab", Template("FH_FishBoatInfoContent", "FH_FishBoat.FH_FishBoatInfoItem").gameObject);
        }

        /// <summary>A boat info row: its name and amount labels.</summary>
        [Holds("FH_FishBoat.FH_FishBoatInfoItem")]
        static void FishBoatInfoRow(Component row)
        {
            SetField(row, "m_InfoItem", New("FH_FishBoat.FH_FishBoatInfoItem+LabelData", "m_Label", Part(row.gameObject, "UILabel"), "m_NumLabel", Part(NewObject("Num", row.transform), "UILabel")));
        }

        /// <summary>The fish lobby's room the fish run enters ("rookie", the one a new player is offered first; or "normal", "vip").</summary>
        public static string FishRoom = "rookie";

        static bool Fish()
        {
            // The lobby's fish entrance (its left pin window's Treasure of the Deep Sea button): through the Loading scene
            // (ENTER_FH_LOBBY) to the fish lobby, whose room menu builds a tile per room of the reply.
            Say("tap the lobby's fish entrance");
            Call(Field(Get("LobbyHost"), "m_LobbyLeftPinWindow"), "ClickTreasureOfDeepSeaBtn");
            // The fish lobby's start-up ends (FishHunterLobbyMain.LvUpRewardFinish) after it built its room tiles.
            if (!Frames("fish lobby", () => s_Seen.ContainsKey("ENTER_FH_LOBBY") && Scene() == "FishHunterLobby"
                && Field(T("FishHunterLobbyMain").GetProperty("Instance").GetValue(null), "m_bStartUpDone") is bool up && up)) return false;
            var tiles = UObject.FindObjectsOfType(T("FishHunterRoomMenuItem")).Cast<Component>().ToList();
            Say("rooms: " + string.Join(", ", tiles.Select(r => Field(Field(r, "RoomInfo"), "m_sRoomName"))));
            Component room = tiles.FirstOrDefault(r => Field(Field(r, "RoomInfo"), "m_RoomType").ToString() == FishRoom);
            if (room == null) return false;
            Say("tap the " + FishRoom + " room (" + room.name + ")");
            Call(room, "EnterRoomBtnClick");
            if (FishRoom != "rookie" && !ChooseBet()) return false;
            if (!Frames("fish table joined", () => s_Server.FindPlayer(ArkId())?.TableId != null && Scene() == "FishHunter")) return false;
            // The table opens (FishHunter.DelayOpenScreen lifts the loading page's Restriction) once the fish are in
            // sync and the table's players came in (update_table).
            if (!Frames("fish table open", () => Field(FieldOf(T("JallaNia.SceneLoading"), "instance").GetValue(null), "Restriction") is bool open && open)) return false;
            if (!Frames("one shot", Every(1f, () =>
            {
                Say("tap the sea: shoot");
                Call(T("JallaNia.WeaponManager").GetField("Instance").GetValue(null), "PlayerShoot", new Vector2(640f, 400f), -1);
            }, () => s_Seen.ContainsKey("weapon/w1")))) return false;
            // The server echoes the shot (weapon w1) with the credit left; the game's WeaponSystem.onShoot keeps it on its player.
            double coin = s_Server.FindPlayer(ArkId()).Coin;
            object game = Call(T("ValriZo.GameClient").GetProperty("Instance").GetValue(null), "getGameSystem");
            if (!Frames("shot answered: the game's player has credit " + coin, () => Field(Call(game, "getMainPlayer"), "credit") is double c && c == coin)) return false;
            // The host's server puts a fish on the table (type 0, a gurnard, odds 1: one hit kills it). Tap it: the game's
            // bullet flies to it and hits it (its hit check), the game sends the hit (weapon w2) and takes the win.
            int sid = s_Server.SpawnFish(0, 50, 50, 90, 1);
            WatchSocket("weapon/w2");
            object fishes = Get("UnitySteer2D.Behaviors.FishMaintainer");
            if (!Frames("catch: the bullet hit the fish (weapon w2)", Every(1f, () =>
            {
                var fish = Call(fishes, "GetFishBySID", sid) as Component;
                if (fish == null) return;
                Say("tap the fish " + sid + " at " + fish.transform.position + ": shoot");
                Vector3 p = Camera.main.WorldToScreenPoint(fish.transform.position);
                Call(T("JallaNia.WeaponManager").GetField("Instance").GetValue(null), "PlayerShoot", new Vector2(p.x, p.y), -1);
            }, () => s_Seen.ContainsKey("weapon/w2")))) return false;
            StandInServer.Player me = s_Server.FindPlayer(ArkId());
            coin = me.Coin;
            if (!Frames("catch answered: fish " + sid + " caught for " + s_Server.FishWins[me] + ", the game's player has credit " + coin, () => Field(Call(game, "getMainPlayer"), "credit") is double c && c == coin)) return false;
            // The game kills the caught fish (its death look, then it leaves the table).
            return Frames("caught fish " + sid + " gone from the table", () => Call(fishes, "GetFishBySID", sid) == null);
        }
    }
}
