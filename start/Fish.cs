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
            return Frames("one shot", Every(1f, () =>
            {
                Say("tap the sea: shoot");
                Call(T("JallaNia.WeaponManager").GetField("Instance").GetValue(null), "PlayerShoot", new Vector2(640f, 400f), -1);
            }, () => s_Seen.ContainsKey("weapon/w1")));
        }
    }
}
