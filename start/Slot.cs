// The start's slot run: enter a slot machine from the lobby and spin once (see Program.cs).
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
        static bool Slot()
        {
            object menu = Get("MachineIconMenuManager");
            var list = Field(Field(menu, "m_MachineCtrl"), "m_MachineDataList") as System.Collections.IEnumerable;
            object machine = list?.Cast<object>().FirstOrDefault(m => Field(m, "m_MachineEnteranceType")?.ToString() == "SLOT" && Field(m, "m_isMachineEnable") is bool e && e);
            if (machine == null) { Say("no enabled SLOT machine in the lobby's machine list"); return false; }
            string id = (string)Field(machine, "m_sMachineID");
            string scene = (string)T("DragonCtrl").GetMethod("GetMachineSceneName").Invoke(null, new object[] { id });
            if (string.IsNullOrEmpty(scene)) { Say("DragonCtrl.GetMachineSceneName knows no scene for machine " + id); return false; }
            // START_GAME_EX is answered in the Loading scene, whose top bar MachineHostEx enables; the machine scene holds
            // MainGameHostEx and its parts; MachineHostEx makes itself (MachineHostEx.Instance).
            SceneManager.RegisterBuilder("Loading", () => Build("Loading", new[] { "LoadingHost", "TopBarMainRoot", "TopBarManager", "PiggyBankCtrl" }));
            SceneManager.RegisterBuilder(scene, () => BuildMachine(scene));
            Say("tap machine " + id + " (scene " + scene + ")");
            Call(menu, "RemoteStartMachine", machine);
            // The bet window (a prefab, not here) would open; what its first bet button does:
            object bet = (Field(machine, "m_BetInfoJS") as System.Collections.IEnumerable)?.Cast<object>().FirstOrDefault();
            int betId = bet != null ? (int)Call(bet, "ToInt", "bet_id") : 1, total = bet != null ? (int)Call(bet, "ToInt", "total_bet") : 0;
            Say("choose bet " + betId + " (total " + total + ")");
            Call(menu, "EnterMachineWithSelectBet", machine, betId, total);
            if (!Frames("machine " + id + " started", () => s_Seen.ContainsKey("START_GAME_EX") && Scene() == scene)) return false;
            if (!Frames("one spin", Every(2f, () =>
            {
                Say("tap Spin");
                Call(FieldOf(T("MachineHostEx"), "m_InputCtrlEx").GetValue(null), "OnClickSpinButton");
            }, () => s_Seen.ContainsKey("SPIN_EX")))) return false;
            // Shown: the wheels stopped on the server's board and its award played out (the machine is ready again).
            object host = T("QUAVATO.MainGameHostEx").GetField("MonoRef").GetValue(null);
            if (!Frames("spin shown", () => Field(host, "NowGameStatus").ToString() == "ReadyToSpin")) return false;
            var board = (List<short[]>)Call(UObject.FindObjectOfType(T("QUAVATO.WheelBlockControllerEx")), "GetResultAry");
            Say("board " + string.Join(" | ", board.Select(r => string.Join(" ", r))) + "; coins " + s_Server.FindPlayer(ArkId()).Coin);
            return true;
        }

        /// <summary>
        /// The machine scene's prefab, as SlotTests builds it, with blank art: a 5x3 wheel block (a symbol above and
        /// below the frame), the award and bingo-frame controllers, the symbol table, the audio manager and G56's free game.
        /// </summary>
        static void BuildMachine(string scene)
        {
            Build(scene, new[] { "QUAVATO.MainGameHostEx", "UICamera", "TopBarMainRoot", "TopBarManager", "PiggyBankCtrl" });
            // The prefabs MachineHostEx takes from Resources (the NGUI bottom bar, the slice listener), their fields filled as a scene object's.
            foreach (var prefab in new[] { ("InGameDownBarEx", "QUAVATO.BottomBar"), ("SliceListener", "SliceInputHandler") })
            {
                var go = (GameObject)Resources.Load(prefab.Item1);
                if (go.GetComponent(T(prefab.Item2)) == null) Fill(go.AddComponent(T(prefab.Item2)), 0);
            }
            GameObject root = ((Component)Get("QUAVATO.MainGameHostEx")).gameObject;
            root.SetActive(false);
            Part(root, "QUAVATO.AudioSourcePool");
            ((System.Collections.IDictionary)Field(Part(root, "QUAVATO.SlotAudioManager"), "m_CommonAudioDic"))["bingo_alarm"] = new AudioClip();
            Type item = T("QUAVATO.SymbolSetting+SymbolSettingItem");
            Array symbols = Array.CreateInstance(item, 7);
            for (int id = 1; id <= 7; id++)
            {
                object s = Activator.CreateInstance(item);
                SetField(s, "SymbolID", id);
                SetField(s, "SymbolType", Enum.Parse(T("QUAVATO.SlotGameEx.SymbolType"), id == StandInServer.Wild ? "Wild" : id == StandInServer.Scatter ? "Scatter" : "Normal"));
                symbols.SetValue(s, id - 1);
            }
            SetField(Part(root, "QUAVATO.SymbolSetting"), "m_SymbolIDAry", symbols);
            Component wheels = Part(root, "QUAVATO.WheelsBlockManagerEx"), block = Part(wheels.gameObject, "QUAVATO.WheelBlockControllerEx");
            ((System.Collections.IList)Field(Field(block, "WheelRotateInfoList"), "List")).Add(Activator.CreateInstance(T("QUAVATO.SlotGameEx.WheelRotateInfo")));
            Array wheelAry = Array.CreateInstance(T("QUAVATO.WheelEx"), StandInServer.Reels);
            for (int r = 0; r < StandInServer.Reels; r++)
            {
                Component wheel = Part(block.gameObject, "QUAVATO.WheelEx");
                wheel.transform.localPosition = new Vector3(r * 100, 0, 0);
                SetField(wheel, "VisibleSymbolAmount", StandInServer.Rows);
                for (int i = 0; i < StandInServer.Rows + 2; i++)
                {
                    Component symbol = Part(wheel.gameObject, "QUAVATO.SymbolEx");
                    symbol.gameObject.AddComponent(T("UISprite"));
                    symbol.transform.localPosition = new Vector3(0, 200 - i * 100, 0);
                }
                wheelAry.SetValue(wheel, r);
            }
            SetField(block, "WheelAry", wheelAry);
            ((System.Collections.IList)Field(Field(wheels, "WheelControllerList"), "List")).Add(New("QUAVATO.WheelsBlockManagerEx+WheelCtrlItem", "WheelIndex", 0, "WheelBlock", block));
            Component award = Part(root, "QUAVATO.AwardControllerEx"), frames = Part(award.gameObject, "QUAVATO.FrameControllerEx");
            SetField(frames, "m_BingoFramePool", frames.gameObject.AddComponent(T("PathologicalGames.SpawnPool")));
            SetField(frames, "m_BingoFramePrefab", new GameObject("BingoFrame"));
            Array show = Array.CreateInstance(T("QUAVATO.AwardControllerEx+ShowFrameObj"), 1);
            show.SetValue(New("QUAVATO.AwardControllerEx+ShowFrameObj", "m_WheelBlockControllerEx", block, "m_FrameControllerEx", frames), 0);
            SetField(award, "m_ShowFrameObj", show);
            Component free = Part(Part(root, "QUAVATO.SpecialGameAgent").gameObject, "QUAVATO.G56_FreeGame");
            SetField(free, "SpecialGameID", 0);
            SetField(free, "m_WheelManager", wheels);
            SetField(free, "m_AwardCtrl", award);
            SetField(free, "m_FreeGameScenery", new GameObject("FreeGameScenery"));
            root.SetActive(true);
        }

        static Component Part(GameObject parent, string type) { return NewObject(type.Substring(type.LastIndexOfAny(new[] { '.', '+' }) + 1), parent.transform).AddComponent(T(type)); }

        /// <summary>A new object of a class, with fields set from (name, value) pairs.</summary>
        static object New(string type, params object[] fields)
        {
            object o = Activator.CreateInstance(T(type));
            for (int i = 0; i < fields.Length; i += 2) SetField(o, (string)fields[i], fields[i + 1]);
            return o;
        }
    }
}
