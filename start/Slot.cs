// The start's slot run: enter a slot machine from the lobby and spin once (see Program.cs).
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
            Say("tap machine " + id + " (scene " + scene + ")");
            object bet = (Field(machine, "m_BetInfoJS") as System.Collections.IEnumerable)?.Cast<object>().FirstOrDefault();
            Say("choose bet " + Call(bet, "ToInt", "bet_id") + " (total " + Call(bet, "ToInt", "total_bet") + ") in its bet window");
            if (!TapMachine(machine, 0)) { Say("the bet window did not open"); return false; }
            if (!Frames("machine " + id + " started", () => s_Seen.ContainsKey("START_GAME_EX") && Scene() == scene)) return false;
            if (!Frames("one spin", Every(2f, () =>
            {
                Say("tap Spin");
                Call(FieldOf(T("MachineHostEx"), "m_InputCtrlEx").GetValue(null), "OnClickSpinButton");
            }, () => s_Seen.ContainsKey("SPIN_EX")))) return false;
            // Shown: the wheels stopped on the server's board and its award played out (the machine is ready again); a big
            // win's share-win window (BigWinMessage) is closed by its close button.
            object host = T("QUAVATO.MainGameHostEx").GetField("MonoRef").GetValue(null);
            if (!Frames("spin shown", () =>
            {
                UObject share = UObject.FindObjectOfType(T("BigWinMessage"));
                if (share != null)
                {
                    Say("share-win window: " + Field(share, "m_BigWinType") + " " + Field(Field(share, "m_WinCoinLabel"), "text") + "; tap its close");
                    Call(share, "OnClickXButton");
                }
                return share == null && Field(host, "NowGameStatus").ToString() == "ReadyToSpin";
            })) return false;
            var board = (List<short[]>)Call(UObject.FindObjectOfType(T("QUAVATO.WheelBlockControllerEx")), "GetResultAry");
            Say("board " + string.Join(" | ", board.Select(r => string.Join(" ", r))) + "; coins " + s_Server.FindPlayer(ArkId()).Coin);
            return true;
        }

        /// <summary>The scenes of the lobby's SlotGameEx machines (the server's games, "dalverex" + bundle name, but those a [Scene] method builds): each is BuildMachine.</summary>
        static void RegisterMachineScenes()
        {
            foreach (string name in StandInServer.GameNames)
            {
                string scene = (string)T("DragonCtrl").GetMethod("GetMachineSceneName").Invoke(null, new object[] { "dalverex" + name });
                bool own = typeof(Program).GetMethods(Any).Any(m => m.GetCustomAttributes<SceneAttribute>().Any(a => a.Name == scene)); // the older and generic machines' (GenericSlots.cs)
                if (!string.IsNullOrEmpty(scene) && !own) SceneManager.RegisterBuilder(scene, () => BuildMachine(scene));
            }
        }

        /// <summary>
        /// The machine scene's prefab, with blank art: a 5x3 wheel block (a symbol above and
        /// below the frame), the award and bingo-frame controllers, the symbol table, the audio manager and G56's free game;
        /// and the contents of the Resources prefabs the platform's machine UI (MachineHostEx, MainGameUICloner) copies.
        /// </summary>
        static void BuildMachine(string scene)
        {
            Build(scene, new[] { "QUAVATO.MainGameHostEx", "UICamera", "PiggyBankCtrl" });
            MachineUIPrefabs();
            // MachineHostEx's NGUI bottom bar and slice listener.
            Prefab("SliceListener", "SliceInputHandler");
            var freeBar = (GameObject)Field(Prefab("InGameDownBarEx", "QUAVATO.BottomBar"), "FreeGameBar");
            if (freeBar.transform.childCount == 0) NewObject("Label", freeBar.transform).AddComponent(T("UILabel")); // the free game bar's spin count
            SlotWinEffects();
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
            InfoBoard(root);
            root.SetActive(true);
        }

        /// <summary>
        /// The machine's info board (the paytable its down bar's info button opens: InfoController): its page dots, drag
        /// board, its style tools and two pages, the symbols' and the odds' (a box per paying symbol of the server's pay table, by its id).
        /// </summary>
        static void InfoBoard(GameObject root)
        {
            Component info = Part(root, "QUAVATO.InfoController"), board = Part(info.gameObject, "QUAVATO.GameInfoBoard");
            Component dots = Part(board.gameObject, "QUAVATO.PageBallCtrl"), dot = Part(dots.gameObject, "QUAVATO.PageBallItem");
            SetField(dot, "m_PageBallCtrl", dots);
            SetField(dot, "BallObj", dot.gameObject.AddComponent(T("TweenScale")));
            SetField(dots, "m_BallBase", dot);
            GameObject pages = NewObject("Pages", board.transform);
            SetField(board, "m_Indicator", dots);
            SetField(board, "m_DragBoard", NewObject("DragBoard", board.transform));
            SetField(board, "m_ContentBoard", pages);
            Type pageType = T("QUAVATO.GameInfoPage+PageTypeList");
            SetField(Part(pages, "QUAVATO.GameInfoPage"), "PageType", Enum.Parse(pageType, "Symbol"));
            Component odds = Part(pages, "QUAVATO.GameInfoPage");
            SetField(odds, "PageType", Enum.Parse(pageType, "ODDS"));
            foreach (var pay in StandInServer.SlotOdds.Where(o => o.Value.Any(v => v > 0)))
            {
                Component box = Part(odds.gameObject, "QUAVATO.GameInfoOddBox");
                SetField(box, "OddIndex", pay.Key);
                NewObject("Value", box.transform).AddComponent(T("UILabel"));
            }
            SetField(info, "m_InfoBoard", board);
            SetField(info, "m_SwitchAtlasTool", board.gameObject.AddComponent(T("QUAVATO.SwitchAtlasTool"))); // the platform's style (CustomSettingData)
            SetField(info, "m_PanelRedepthTool", board.gameObject.AddComponent(T("QUAVATO.PanelRedepthTool")));
        }

        /// <summary>The share-win window's machine icon (BigWinMessage's Awake copies it under its icon root).</summary>
        [Prefab("SHARE_WIN_MESSAGE_ICON_M_Prefab")]
        static void ShareWinIcon(GameObject prefab) { prefab.AddComponent(T("MachineIcon_M_Pic")); }

        /// <summary>The share-win window's title sprites, a frame each: the big win's by BigWinType (bigwin, megawin, superwin), the
        /// jackpot's (jackpot, grand, major, minor).</summary>
        [Holds("BigWinMessage")]
        static void ShareWinWindow(Component window)
        {
            Inner(window, "m_BigWinSp", "UISprite", "NGUISpriteChange");
            ((List<string>)Field(Field(window, "m_BigWinSp"), "m_sprites")).AddRange(new[] { "bigwin", "megawin", "superwin" });
            Inner(window, "m_JackpotWinSp", "UISprite", "NGUISpriteChange");
            ((List<string>)Field(Field(window, "m_JackpotWinSp"), "m_sprites")).AddRange(new[] { "jackpot", "grand", "major", "minor" });
        }

        /// <summary>The down bar's spin button (AutoPlayComboBtn): a tap spins, a hold opens the auto-spin menu.</summary>
        [Holds("QUAVATO.BottomBar")]
        static void DownBarSpinButton(Component bar) { Inner(bar, "SpinButton", "QUAVATO.AutoPlayComboBtn"); }

        /// <summary>The down bar's arena win number, in a dialog of its own, hidden at the start: an arena win shows the number's parent and hides it
        /// once counted (BottomBarBase.UpdateWinDialog, WaitStopDialog), the bar staying on.</summary>
        [Holds("QUAVATO.BottomBar")]
        static void DownBarArenaWin(Component bar)
        {
            GameObject dialog = NewObject("ArenaWinDialog", bar.transform);
            Component number = NewObject("ArenaWinNumber", dialog.transform).AddComponent(T("NumberAnimation"));
            Fill(number, 0);
            SetField(bar, "ArenaWinNumber", number);
            dialog.SetActive(false); // hidden until a win shows it
        }

        /// <summary>The auto-spin menu's item template: a count button (its labels, a click sender and a collider) it copies per count.</summary>
        [Holds("QUAVATO.AutoPlayTimesMenu")]
        static void AutoSpinMenu(Component menu)
        {
            GameObject item = NewObject("TimesItem", menu.transform);
            Fill(item.AddComponent(T("QUAVATO.AutoPlayTimesItem")), 0);
            item.AddComponent(T("UIButtonEventSender"));
            item.AddComponent<BoxCollider>();
            item.SetActive(false); // a template: its copies show
            SetField(menu, "m_TimesItemBase", item);
        }

        /// <summary>
        /// The Resources prefabs a machine's platform UI copies (MachineHostEx, MainGameUICloner): the message and
        /// achievement roots' panels, the league's race window and the top bar, their fields filled as a scene object's.
        /// </summary>
        static void MachineUIPrefabs()
        {
            foreach (string path in new[] { "MessageRoot", "AchievementHUDRoot_Machine" }) Prefab(path, "UIPanel");
            Prefab("LeagueIngameRacingWindow", "League.LGIngameMainWindow"); // the league's race window (players above level 1)
            // The top bar (MainTopBar): its manager with its panel, the root script that drives it, the jackpot screen.
            Array panels = Array.CreateInstance(T("UIPanel"), 1);
            panels.SetValue(Prefab("MainTopBar", "UIPanel"), 0);
            Component bar = Prefab("MainTopBar", "TopBarManager", "m_PanelAry", panels);
            Prefab("MainTopBar", "TopBarMainRoot", "m_TopBarManager", bar);
            // Its jackpot sill takes copies of three badge prefabs (a sprite with a tween: met, not met, VIP limit).
            object sill = Field(Prefab("MainTopBar", "TopbarJackpotScreen"), "m_JackpotSill");
            foreach (string badge in new[] { "m_JackpotSillV", "m_JackpotSillX", "m_JackpotLimit" })
            {
                Prefab(badge, "UISprite");
                SetField(sill, badge, Prefab(badge, "TweenAlpha").gameObject);
            }
        }

        /// <summary>The win effect manager (SlotWinEffectManager) the UI cloner copies for MachineHostEx and MachineHostGeneric.</summary>
        static void SlotWinEffects()
        {
            // The win effect manager: a clip per win sound it plays, and per win type an effect prefab (small wins' and big wins').
            Component wins = Prefab("SlotWinEffectManager", "SlotAwardManager");
            var clips = (System.Collections.IDictionary)Field(wins, "m_WinAudioDic");
            foreach (string sound in ((IEnumerable<string>)Field(Field(wins, "m_WinSoundSetDic"), "Values")).Concat(new[] { "sp_win_loop", "sp_win_end" })) clips[sound] = new AudioClip();
            Type effectObj = T("SlotAwardManager+EffectObj"), winType = T("QUAVATO.SlotGameEx.WinType");
            Array effects = Array.CreateInstance(effectObj, 7);
            for (int w = 1; w <= 7; w++)
            {
                Component effect = Prefab("WinEffect" + w, w < 4 ? "NGUISmallWinEffectShowCtrl" : "QUAVATO.WinEffectCtrl");
                if (w >= 4) SetField(effect, "m_DelayToShowObj", New("QUAVATO.WinEffectCtrl+DelayToShowObj"));
                else if (((Component)Field(effect, "m_TitleChanger")).GetComponent(T("UISprite")) == null)
                    ((Component)Field(effect, "m_TitleChanger")).gameObject.AddComponent(T("UISprite")); // the title sprite it changes
                effects.SetValue(New("SlotAwardManager+EffectObj", "m_EffectType", Enum.ToObject(winType, w), "m_rootObj", effect.gameObject), w - 1);
            }
            SetField(wins, "m_EffectObjAry", effects);
        }
    }
}
