// The start's fish run: enter a fish table from the lobby and shoot once (see Program.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UObject = UnityEngine.Object;

namespace Start
{
    public static partial class Program
    {
        // The fish game's scenes. FishHunter_Init (the fish game's loading scene) holds the TableLoader, which
        // loads the static tables (EntityLibrary.TableManager) before the table scene opens. The table scene has a
        // second camera, tagged CanvasCamera (MainGameHandler takes its UI camera by that tag).
        static void RegisterFishScenes()
        {
            SceneManager.RegisterBuilder("FishHunter_Init", () => Build("FishHunter_Init", new[] { "JallaNia.SceneLoading", "EnterFishHunterCheck", "TableLoader" }));
            SceneManager.RegisterBuilder("FishHunter", () =>
            {
                new GameObject("CanvasCamera") { tag = "CanvasCamera" }.AddComponent<Camera>();
                Build("FishHunter", new[] { "ValriZo.FishHunter", "JallaNia.SceneLoading", "JallaNia.MainGameHandler", "JallaNia.InputController",
                    "JallaNia.WeaponManager", "JallaNia.PlayerUIManager", "JallaNia.PopWindow_Global", "JallaNia.EffectPreloadHandler", "JallaNia.LanguageManager",
                    "UnitySteer2D.Behaviors.FishMaintainer" });
                // The "waiting for a player" picture, one per language PlayerUIManager picks (EN, CHT, CHS, JP), shown
                // by each seat's waiting hint image.
                object ui = Get("JallaNia.PlayerUIManager");
                SetField(ui, "m_WaitPlayerWord", new Sprite[4]);
                foreach (object seat in (Array)Field(ui, "m_PlayerUI")) ((GameObject)Field(seat, "m_WaitingHint")).AddComponent<UnityEngine.UI.Image>();
            });
        }

        // The fish lobby scene (FishHunterLobby, a SceneState): its hub, the room menu and the preload manager. The menu's
        // room prefabs, one per FishHunterRoomInfo.RoomType in that order, are tiles carrying FishHunterRoomMenuItem.
        static void BuildFishLobby()
        {
            Build("FishHunterLobby", new[] { "FishHunterLobbyMain", "FishHunterRoomMenu", "PreloadAssetBundleManager" });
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

        static bool Fish()
        {
            SceneManager.RegisterBuilder("FishHunterLobby", BuildFishLobby);
            // The table scene's bundle (a file here; its contents are not read) where the bundle source points: the asset
            // bundle manager's setting (the fish lobby's preload sets it only for a room tile needing a download, and the
            // tiles never ask for one). The game server of the fish games is a scene setting of GameLogic_Lobby.
            string bundles = Path.Combine(Directory.GetCurrentDirectory(), "OceanKing");
            Directory.CreateDirectory(bundles);
            File.WriteAllBytes(Path.Combine(bundles, "fishhunter.scene"), new byte[] { 1 });
            T("AssetBundles.AssetBundleManager").GetMethod("SetSourceAssetBundleURL").Invoke(null, new object[] { bundles });
            object lobby = T("JallaNia.GameLogic_Lobby").GetProperty("Instance").GetValue(null);
            SetField(lobby, "ServerUrl", s_Server.HttpBaseUrl);
            SetField(lobby, "ServerCNUrl", s_Server.HttpBaseUrl);
            // The lobby's fish entrance (its left pin window's Treasure of the Deep Sea button): through the Loading scene
            // (ENTER_FH_LOBBY) to the fish lobby, whose room menu builds a tile per room of the reply.
            Say("tap the lobby's fish entrance");
            Call(Field(Get("LobbyHost"), "m_LobbyLeftPinWindow"), "ClickTreasureOfDeepSeaBtn");
            // The fish lobby's start-up ends (FishHunterLobbyMain.LvUpRewardFinish) after it built its room tiles.
            if (!Frames("fish lobby", () => s_Seen.ContainsKey("ENTER_FH_LOBBY") && Scene() == "FishHunterLobby"
                && Field(T("FishHunterLobbyMain").GetProperty("Instance").GetValue(null), "m_bStartUpDone") is bool up && up)) return false;
            var tiles = UObject.FindObjectsOfType(T("FishHunterRoomMenuItem")).Cast<Component>().ToList();
            Say("rooms: " + string.Join(", ", tiles.Select(r => Field(Field(r, "RoomInfo"), "m_sRoomName"))));
            Component rookie = tiles.FirstOrDefault(r => Field(Field(r, "RoomInfo"), "m_RoomType").ToString() == "rookie");
            if (rookie == null) return false;
            Say("tap the rookie room (" + rookie.name + ")");
            Call(rookie, "EnterRoomBtnClick");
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
            return Frames("shot answered: the game's player has credit " + coin, () => Field(Call(game, "getMainPlayer"), "credit") is double c && c == coin);
        }
    }
}
