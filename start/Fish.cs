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

        static bool Fish()
        {
            // What a rookie room's button does (FishHunterRoomMenuItem): choose the room and bet, open the table.
            object data = Activator.CreateInstance(T("FishHunterData"));
            SetField(data, "sChooseRoom", "rookie");
            SetField(data, "iChooseBet", 50);
            SetStatic("DragonCtrl", "sFishHunterData", data);
            // The fish lobby's preload (PreloadAssetBundleManager) would have set the bundle source and fetched the
            // table scene's bundle (a file here; its contents are not read). The game server is a scene setting.
            string bundles = Path.Combine(Directory.GetCurrentDirectory(), "OceanKing");
            Directory.CreateDirectory(bundles);
            File.WriteAllBytes(Path.Combine(bundles, "fishhunter.scene"), new byte[] { 1 });
            T("AssetBundles.AssetBundleManager").GetMethod("SetSourceAssetBundleURL").Invoke(null, new object[] { bundles });
            object lobby = T("JallaNia.GameLogic_Lobby").GetProperty("Instance").GetValue(null);
            SetField(lobby, "ServerUrl", s_Server.HttpBaseUrl);
            SetField(lobby, "ServerCNUrl", s_Server.HttpBaseUrl);
            Say("tap rookie fish room");
            Call(T("LoadSceneManager").GetProperty("Instance").GetValue(null), "LoadScene", "FishHunter_Init", false);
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
