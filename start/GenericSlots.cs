// The start's content for entering machines from the lobby (the bet window) and the scenes of the older-framework and
// generic machines the lobby lists (see Scenes.cs).
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Start
{
    public static partial class Program
    {
        /// <summary>
        /// The bet window a machine's tap opens (SELECT_BET_MESSAGE): a bet button per tier the stand-in has (each
        /// with its on/off and jackpot states, hidden until its bet's Init shows one, so the buttons past the machine's bets
        /// show nothing; labels and level lock); its jackpot rule widgets are in Social.cs.
        /// </summary>
        [Holds("MachineSelectBetMessageWindow")]
        static void MachineBetWindow(Component window)
        {
            var buttons = (IList)Field(window, "m_SelectButton");
            while (buttons.Count < 6)
            {
                Component b = Part(window.gameObject, "SelectBetButton");
                Fill(b, 0);
                foreach (string state in new[] { "m_On", "m_Off", "m_JackPotOn", "m_JackPotOff" }) ((GameObject)Field(b, state)).SetActive(false); // shown by its bet's Init
                buttons.Add(b);
            }
        }

        /// <summary>Taps a machine of the lobby's strip, then its bet window's button of that bet; false when either is not there.</summary>
        static bool TapMachine(object machine, int bet)
        {
            Call(Get("MachineIconMenuManager"), "RemoteStartMachine", machine);
            var window = UnityEngine.Object.FindObjectOfType(T("MachineSelectBetMessageWindow"));
            var button = (Field(window, "m_SelectButton") as IList)?.Cast<Component>().ElementAtOrDefault(bet);
            if (button == null) return false;
            var jackpot = (GameObject)Field(button, "m_JackPotOn"); // a jackpot bet's state (the machine's pool reached), else the plain one
            (jackpot.activeSelf ? jackpot : (GameObject)Field(button, "m_On")).SendMessage("OnClick");
            return true;
        }

        // ---- the older framework: G53 (Hercules) ----
        /// <summary>
        /// G53's machine scene, with blank objects for the art: the platform's parts (the input handler the down bar wires its
        /// buttons to, the UI cloner that makes MachineHost, the top bar and the down bar), and the machine under its agent: the
        /// grid host, 5 reels of 6 symbols (3 shown), symbol ids 0-11 with 2 the scatter, the free-game bar, G53's free game and
        /// fever game (its prefab's content as G53Content gives it), the win effects, the game's audio and the award process.
        /// </summary>
        [Scene("Game53_Hercules_MG")]
        static void BuildG53()
        {
            MachineUIPrefabs();
            OldDownBar();
            Build("Game53_Hercules_MG", new[] { "UICamera", "ALLAVEX.InputHandler", "ALLAVEX.MainGameUICloner" });
            var agent = UnityEngine.Object.FindObjectOfType(T("ALLAVEX.MainGameUIAgent")); // the cloner's copy of the down bar
            foreach (string b in new[] { "AddBetButton", "DecBetButton" }) // the bet buttons the agent doesn't aim: at the scene's input handler
                SetField(((Component)Field(agent, b)).GetComponent(T("UIButtonMessage")), "target", ((Component)Get("ALLAVEX.InputHandler")).gameObject);
            var root = new GameObject("G53");
            root.SetActive(false);
            root.AddComponent(T("ALLAVEX.MainGameAgent"));
            Component host = Part(root, "ALLAVEX.MainGameHostPlus_Grid");
            Component manager = Part(host.gameObject, "ALLAVEX.WheelController_Grid");
            Array wheels = Array.CreateInstance(T("Wheel"), StandInServer.Reels);
            for (int r = 0; r < wheels.Length; r++)
            {
                Component wheel = Part(manager.gameObject, "ALLAVEX.Wheel_Grid");
                Array symbols = Array.CreateInstance(T("ALLAVEX.Symbol"), 6);
                for (int i = 0; i < symbols.Length; i++)
                {
                    Component symbol = Part(wheel.gameObject, "ALLAVEX.Symbol");
                    symbol.gameObject.AddComponent(T("UISprite"));
                    symbols.SetValue(symbol, i);
                }
                SetField(wheel, "Symbols", symbols);
                wheels.SetValue(wheel, r);
            }
            SetField(manager, "m_Wheels", wheels);
            SetField(manager, "m_SymbolIds", Enumerable.Range(0, 12).ToArray());
            Type types = T("ALLAVEX.Symbol+Types");
            Array kinds = Array.CreateInstance(types, 12);
            for (int id = 0; id < kinds.Length; id++) kinds.SetValue(Enum.Parse(types, id == StandInServer.Scatter ? "Scatter" : "Normal"), id);
            SetField(manager, "m_SymbolTypes", kinds);
            Component free = Part(host.gameObject, "ALLAVEX.G53_FreeGame");
            SetField(free, "m_MainGameHost", host);
            foreach (string f in new[] { "m_MGSceneGobj", "m_MGFrameGobj", "m_FGSceneGobj", "m_FGFrameGobj", "m_MGAnima", "m_FGAnima" })
                SetField(free, f, NewObject(f, free.transform));
            Component fever = Part(host.gameObject, "ALLAVEX.G53_Hercules_FeverGame");
            fever.gameObject.AddComponent(T("UIPanel"));
            SetField(fever, "m_MainGameHost", host);
            SetField(fever, "m_WheelCtrl_Grid", manager);
            SetField(fever, "m_FreeGameCtrl", free);
            G53Content(fever, 2);
            ((Component)Field(fever, "m_SpecialSymMove")).gameObject.AddComponent(T("UIPanel"));
            SetField(Field(fever, "m_RespinCtrl"), "m_NumSpriteName", new[] { "1", "2", "3" });
            SetField(Part(root, "ALLAVEX.MainGameAudioManager"), "m_Sounds", new AudioSource[0]);
            SetField(host, "m_EffectManager", G53Content(Part(host.gameObject, "ALLAVEX.EffectManager"), 0));
            SetField(host, "m_WheelManager", manager);
            SetField(host, "m_FreeGame", free);
            SetField(host, "m_FeverGame", fever);
            SetField(host, "m_FreeGameBar", NewObject("FreeGameBar", host.transform));
            SetField(host, "m_FreeGameTimesLabel", NewObject("FreeGameTimes", host.transform).AddComponent(T("UILabel")));
            object award = Field(Get("ALLAVEX.InputHandler"), "awardDiaplayControl");
            SetField(host, "m_AwardDisplay", award);
            SetField(fever, "m_AwardControl", award);
            // The award process: the spin and bet buttons it switches, the win effects it asks about.
            Component process = Part(root, "ALLAVEX.NewAwardProcessCtrl"), input = Part(root, "ALLAVEX.InputController");
            Fill(input, 0);
            SetField(host, "InputController", input);
            SetField(process, "m_InputController", input);
            SetField(process, "m_EffectManager", Field(host, "m_EffectManager"));
            root.SetActive(true);
        }

        /// <summary>
        /// A G53 part's prefab content, blank: each serialized object field left empty gets one (a GameObject with the
        /// tweens, sprite (the Hercules figure's a filled one) and sprite animation the code takes; a component, filled so to
        /// depth), each such array 16 of them (4 white sprites of a Hercules figure, 20 lock sprites), other arrays none.
        /// </summary>
        static Component G53Content(Component c, int depth)
        {
            for (Type t = c.GetType(); t != null && t.Assembly == s_Game; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type ft = f.FieldType, et = ft.IsArray ? ft.GetElementType() : ft;
                    bool isObject = et == typeof(GameObject) || typeof(Component).IsAssignableFrom(et) && !T("ALLAVEX.MainGameHost").IsAssignableFrom(et) && !T("ALLAVEX.WheelManager").IsAssignableFrom(et);
                    object v = f.GetValue(c);
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true) || v as UnityEngine.Object || ft.IsArray && v != null || !ft.IsArray && !isObject) continue;
                    int size = !ft.IsArray ? 1 : !isObject ? 0 : f.Name == "m_WhiteSprite" ? 4 : f.Name == "m_SymbolLockList" ? 20 : 16;
                    Array items = Array.CreateInstance(et, size);
                    for (int i = 0; i < size; i++)
                    {
                        GameObject go = NewObject(f.Name + i, c.transform);
                        if (et == typeof(GameObject))
                        {
                            foreach (string k in new[] { "TweenAlpha", "TweenFill", f.Name == "m_HerculesObj" ? "UIFilledSprite" : "UISprite", "UISpriteAnimation" }) go.AddComponent(T(k));
                            items.SetValue(go, i);
                        }
                        else items.SetValue(depth > 0 ? G53Content(go.AddComponent(et), depth - 1) : go.AddComponent(et), i);
                    }
                    f.SetValue(c, ft.IsArray ? items : items.GetValue(0));
                }
            return c;
        }

        /// <summary>
        /// The older framework's down bar (InGameDownBar_Robin, which MainGameUIAgent drives): its buttons carry the message
        /// the agent aims at the input handler (spin, stop and start presses, bet +/- and max bet; the others' names the art would set).
        /// </summary>
        static void OldDownBar()
        {
            Component bar = Prefab("InGameDownBar_Robin", "ALLAVEX.MainGameUIAgent");
            foreach (var b in new[] { ("SpinButton", "SpinRequestIfAvailable"), ("StopButton", "StopRequestIfAvailable"), ("StartButton", "StartPressIfAvailable"),
                ("MaxBetButton", "MaxBetIfAvailable"), ("SmallMaxBetButton", "MaxBetIfAvailable"), ("AddBetButton", "AddBetIfAvailable"), ("DecBetButton", "DecBetIfAvailable"),
                ("FastSpinButton", ""), ("InfoButton", ""), ("BagButton", "") })
            {
                object button = Field(bar, b.Item1);
                GameObject go = button as GameObject ?? ((Component)button).gameObject;
                Component message = go.GetComponent(T("UIButtonMessage")) ?? go.AddComponent(T("UIButtonMessage"));
                SetField(message, "functionName", b.Item2);
            }
        }

        // ---- the generic games ----
        [Scene("Game96_MexicanBingo_MG")]
        static void BuildG96()
        {
            MachineUIPrefabs();
            SlotWinEffects();
            Build("Game96_MexicanBingo_MG", new[] { "UICamera", "QUAVATO.G96_GameHost" });
            GameMusic((Component)Field(Get("QUAVATO.G96_GameHost"), "m_SlotAudioManager"), "mg_music", "extra_buy_music");
        }

        /// <summary>A generic game's audio manager: its source pool and the music clips it plays.</summary>
        static void GameMusic(Component audio, params string[] music)
        {
            audio.gameObject.AddComponent(T("QUAVATO.AudioSourcePool"));
            foreach (string key in music) ((IDictionary)Field(audio, "m_CommonAudioDic"))[key] = new AudioClip();
        }

        /// <summary>G96's host: its protocol processor, down bar input, jackpot system, award and bonus controllers, cards, balls, odds table, audio.</summary>
        [Holds("QUAVATO.G96_GameHost")]
        static void G96Host(Component host)
        {
            HostParts(host, ("m_ProtocolProcessor", "QUAVATO.G96_PotocolProcessor"), ("m_IOCtrl", "QUAVATO.G96_InputCtrl"), ("m_InGameJpSystem", "QUAVATO.G96_JackpotSystem"),
                ("m_AwardCtrl", "QUAVATO.G96_AwardCtrl"), ("m_SGCtrl", "QUAVATO.G96_SpecialGameCtrl"), ("m_InfoCtrl", "QUAVATO.GG_InfoController"), ("m_CardSystem", "QUAVATO.G96_CardSystem"),
                ("m_BallsSystme", "QUAVATO.G96_BallsSystem"), ("m_TransitionCtrl", "QUAVATO.G96_GameTransitionCtrl"), ("m_ExtraBuyTipBoardCtrl", "QUAVATO.G96_ExtraBuyTipBoardCtrl"),
                ("m_OddsTableSystem", "QUAVATO.G96_OddsTableSystem"), ("m_SlotAudioManager", "QUAVATO.SlotAudioManager"));
        }

        /// <summary>G96's pay-from-win board: hidden until the host shows it (an extra ball the coins can't pay, the round's win can); its Yes and No buttons.</summary>
        [Holds("QUAVATO.G96_ExtraBuyTipBoardCtrl")]
        static void G96ExtraBuyTipBoard(Component board)
        {
            board.gameObject.SetActive(false);
            foreach (string answer in new[] { "Yes", "No" })
                NewObject(answer + "Button", board.transform).AddComponent<UnityEngine.UI.Button>().onClick.AddPersistentListener(board, "OnClick" + answer);
        }

        /// <summary>
        /// G94's (match-3) machine scene: the update manager its symbols fall on, the symbol table (ids 1-4, 1 the wild and 2
        /// the scatter, as the stand-in's board), the audio manager (with the main game's music) and the host with its parts.
        /// </summary>
        [Scene("Game94_GummyBear_MG")]
        static void BuildG94()
        {
            MachineUIPrefabs();
            SlotWinEffects();
            Build("Game94_GummyBear_MG", new[] { "UICamera", "QUAVATO.GG_UpdateManager", "QUAVATO.M3G_SymbolSetting", "QUAVATO.SlotAudioManager", "QUAVATO.G94_GameHost" });
            // The main game's music per feature level (its clips in the audio manager, which plays through its source pool).
            string[] music = Enumerable.Range(1, 3).Select(l => "mg_music_" + l).ToArray();
            SetField(Get("QUAVATO.G94_GameHost"), "m_MG_BGM_KeyList", music);
            GameMusic((Component)Get("QUAVATO.SlotAudioManager"), music.Append("sg_music").ToArray()); // and the special game's
        }

        [Holds("QUAVATO.M3G_SymbolSetting")]
        static void Match3Symbols(Component setting)
        {
            Type info = T("QUAVATO.M3G_SymbolSetting+SymbolSettingInfo"), kind = T("QUAVATO.GenericGameDataSet.M3G_SymbolType");
            Array items = Array.CreateInstance(info, 4);
            for (int id = 1; id <= items.Length; id++)
                items.SetValue(New("QUAVATO.M3G_SymbolSetting+SymbolSettingInfo", "SymbolID", id, "SymbolType", Enum.Parse(kind, id == 1 ? "Wild" : id == StandInServer.M3Scatter ? "Scatter" : "Normal")), id - 1);
            SetField(setting, "m_ItemAry", items);
        }

        /// <summary>
        /// G94's host: its protocol processor, the generic down bar input, the award, special game and feature controllers, the
        /// board, the info pages, and after them the odds page (M3G_GameInfoPage), a box per symbol (ids 1-4) that shows its pays.
        /// </summary>
        [Holds("QUAVATO.G94_GameHost")]
        static void G94Host(Component host)
        {
            HostParts(host, ("m_ProtocolProcessor", "QUAVATO.G94_ProtocolProcessor"), ("m_IOCtrl", "QUAVATO.GG_DownBarInputCtrl"), ("m_AwardCtrl", "QUAVATO.G94_AwardCtrl"),
                ("m_SGCtrl", "QUAVATO.G94_SpecialGameCtrl"), ("m_WheelBlockCtrl", "QUAVATO.M3G_WheelBlockCtrl"), ("m_InfoCtrl", "QUAVATO.GG_InfoController"), ("m_FeatureCtrl", "QUAVATO.G94_FeatureCtrl"));
            var content = (GameObject)Field(Field(Field(host, "m_InfoCtrl"), "m_InfoBoard"), "m_ContentBoard");
            Component odds = Part(content, "QUAVATO.M3G_GameInfoPage");
            SetField(odds, "PageType", Enum.Parse(T("QUAVATO.UGUI_GameInfoPage+PageTypeList"), "ODDS"));
            for (int id = 1; id <= 4; id++)
            {
                Component box = Part(odds.gameObject, "QUAVATO.UGUI_GameInfoOddBox");
                SetField(box, "OddIndex", id);
                Fill(box, 1);
            }
        }

        /// <summary>
        /// The match-3 board: 5 columns (the stand-in's M3Cols) of 5 shown symbols and 5 waiting above (and above them 5 more
        /// places, where an elimination's new symbols enter), columns 0-4 in use, and the fall of a spin and of an elimination
        /// (their speeds). A symbol's animator holds its clips' events the round waits on.
        /// </summary>
        [Holds("QUAVATO.M3G_WheelBlockCtrl")]
        static void Match3Board(Component block)
        {
            Array wheels = Array.CreateInstance(T("QUAVATO.M3G_Wheel"), StandInServer.M3Cols);
            for (int c = 0; c < wheels.Length; c++)
            {
                Component wheel = Part(block.gameObject, "QUAVATO.M3G_Wheel");
                wheel.transform.localPosition = new Vector3(c * 100, 0, 0);
                foreach (var row in new[] { ("m_TopSymbolAry", 600 + 100 * StandInServer.M3Rows, 2 * StandInServer.M3Rows), ("m_VsblSymbolAry", 0, StandInServer.M3Rows) })
                {
                    Array symbols = Array.CreateInstance(T("QUAVATO.M3G_Symbol"), row.Item3);
                    for (int r = 0; r < symbols.Length; r++)
                    {
                        Component symbol = Part(wheel.gameObject, "QUAVATO.G94_Symbol");
                        SetField(symbol, "m_Image", symbol.gameObject.AddComponent<UnityEngine.UI.Image>());
                        Animator anime = symbol.gameObject.AddComponent<Animator>(); // its stop, vanish and reshow clips
                        ClipEvent(anime, "Brake", "BrakeAnimaEnd"); // the brake's end brings the symbol to rest (a falling diamond's after its own stop)
                        ClipEvent(anime, "DiamondStop", "DiamondStopEnd");
                        SetField(symbol, "m_Anime", anime);
                        Fill(symbol, 1); // its collect and wild-change images, its particles
                        symbol.transform.localPosition = new Vector3(0, row.Item2 + 200 - r * 100, 0);
                        symbols.SetValue(symbol, r);
                    }
                    SetField(wheel, row.Item1, symbols);
                }
                SetField(wheel, "m_iTopSymVsblMinIndex", (short)StandInServer.M3Rows); // the top's first rows wait for an elimination's new symbols
                SetField(wheel, "m_ReadyToFallPos", new Vector3(0, 1800, 0));
                wheels.SetValue(wheel, c);
            }
            SetField(block, "m_WheelAry", wheels);
            SetField(block, "m_iWheelIndexMax", (short)(StandInServer.M3Cols - 1));
            SetField(block, "m_ThisGroup", block.gameObject.AddComponent<CanvasGroup>());
            var falls = (IList)Field(Field(block, "m_FallParamList"), "List");
            foreach (string name in new[] { "SpinFall", "EliminateFall" })
                falls.Add(New("QUAVATO.GenericGameDataSet.M3G_FallingParam", "m_FallingName", name, "m_fBeginSpeed", 50f, "m_fGravity", 10f, "m_fTargetSpeed", 200f));
        }

        /// <summary>G94's award: the win text it shows over each run (a text) and the win figures' font.</summary>
        [Holds("QUAVATO.G94_AwardCtrl")]
        static void G94Award(Component award)
        {
            Component text = Template("G94_AwardText", "QUAVATO.G94_CollectTextCtrl");
            if (((Array)Field(text, "m_TextAry"))?.Length is null or 0) SetField(text, "m_TextAry", new[] { text.gameObject.AddComponent<UnityEngine.UI.Text>() });
            SetField(award, "m_AwardTextAnime", text.gameObject);
            SetField(award, "m_AwardNumFontAry", new[] { new Font() });
        }

        /// <summary>The generic down bar's prefab name (the down bar input copies it) and its anchor.</summary>
        [Holds("QUAVATO.GG_DownBarInputCtrl")]
        static void GenericDownBarInput(Component input)
        {
            if ((string)Field(input, "m_DownbarResourceName") == string.Empty) SetField(input, "m_DownbarResourceName", "GG_DownBar");
            Component anchor = Part(input.gameObject, "QUAVATO.GG_DownBarAnchor"); // the positions the down bar tells the platform
            Fill(anchor, 1);
            SetField(input, "m_AnchorObj", anchor.gameObject);
        }

        /// <summary>The generic games' down bar: its buttons and their showing parts, the play button's click event.</summary>
        [Prefab("GG_DownBar")]
        static void GenericDownBar(GameObject prefab) { Prefab("GG_DownBar", "QUAVATO.GG_DownBarCtrlBase"); }

        /// <summary>The info pages' page dots: the dot they copy.</summary>
        [Holds("QUAVATO.UGUI_PageBallCtrl")]
        static void PageDots(Component dots)
        {
            Component dot = Part(dots.gameObject, "QUAVATO.UGUI_PageBallItem");
            Fill(dot, 1);
            SetField(dots, "m_BallBase", dot);
        }

        /// <summary>G94's free game board: its Spine keys' six slots (in, loop, out of the board and of its extra part) and the extra part's key per language (en, zh_Hant, zh_Hans, ja);
        /// its animator, whose closing clip ("Out") ends with the board's end (OnAnimeEnd).</summary>
        [Holds("QUAVATO.G94_FreeGameBoardCtrl")]
        static void G94FreeGameBoard(Component board)
        {
            Animator animator = board.gameObject.AddComponent<Animator>();
            ClipEvent(animator, "Out", "OnAnimeEnd");
            SetField(board, "m_Animator", animator);
            Component keys = Part(board.gameObject, "QUAVATO.SpineAnimationCtrlEventKey");
            Array slots = Array.CreateInstance(T("QUAVATO.SpineAnimationCtrlEventKey+SpineAnimationCtrlInfo"), 6);
            for (int i = 0; i < slots.Length; i++) slots.SetValue(New("QUAVATO.SpineAnimationCtrlEventKey+SpineAnimationCtrlInfo"), i);
            SetField(keys, "m_SpineAnimationCtrlInfoAry", slots);
            SetField(board, "m_SpineKeyCtrl", keys);
            foreach (string f in new[] { "m_ExtraInKeyAry", "m_ExtraLoopKeyAry", "m_ExtraOutKeyAry" })
                SetField(board, f, new[] { "en", "zh_Hant", "zh_Hans", "ja" }.Select(l => f.Substring(8, f.Length - 14) + "_" + l).ToArray());
        }

        /// <summary>G94's special game: its result board (you win) and the board's animator, whose clip, played as the board shows, starts
        /// the way back to the main game at its loop (OnAnimeStartLoopEvent) and closes the board at its end (OnAnimeEndEvent).</summary>
        [Holds("QUAVATO.G94_SpecialGameCtrl")]
        static void G94SpecialGame(Component game)
        {
            Component board = Part(game.gameObject, "QUAVATO.G94_AnimeEvent");
            board.gameObject.SetActive(false);
            Animator animator = board.gameObject.AddComponent<Animator>();
            ClipEvent(animator, "Show", "OnAnimeStartLoopEvent", "OnAnimeEndEvent");
            animator.SetDefaultState("Show");
            SetField(game, "m_YouWinBoard", board);
        }

        /// <summary>G94's next-level board: a board, check mark and toggle per collect level (its three collect symbols), its close text per language.</summary>
        [Holds("QUAVATO.G94_FeatureNextLevelBoardCtrl")]
        static void G94NextLevelBoard(Component board)
        {
            int levels = 3;
            SetField(board, "m_LevelBoard", Enumerable.Range(0, levels).Select(i => NewObject("Level" + i, board.transform)).ToArray());
            SetField(board, "m_CheckImage", Enumerable.Range(0, levels).Select(i => NewObject("Check" + i, board.transform)).ToArray());
            SetField(board, "m_CheckToggle", Enumerable.Range(0, levels).Select(i => NewObject("Toggle" + i, board.transform).AddComponent<UnityEngine.UI.Toggle>()).ToArray());
            SetField(board, "m_CloseMultLang", Enum.GetNames(T("QUAVATO.MultLang+LangType")).Select(l => "CLOSE ({0})").ToArray());
        }

        /// <summary>The generic down bar's auto-spin menu: the count item it copies per count (hidden: SetupMenu shows its copies).</summary>
        [Holds("QUAVATO.GG_AutoSpinHandler")]
        static void GenericAutoSpinMenu(Component menu)
        {
            Component item = Part(menu.gameObject, "QUAVATO.GG_AutoPlayTimesItem");
            Fill(item, 1);
            item.gameObject.SetActive(false);
            SetField(menu, "m_TimesItemBase", item.gameObject);
        }

        /// <summary>A generic game's info board: its content board with one page (the board opens on its first) and its close button (the down bar input's InfoPage_Close).</summary>
        [Holds("QUAVATO.UGUI_GameInfoBoard")]
        static void InfoBoard(Component board)
        {
            GameObject content = NewObject("Content", board.transform);
            Fill(Part(content, "QUAVATO.UGUI_GameInfoPage"), 1);
            SetField(board, "m_ContentBoard", content);
            NewObject("CloseButton", board.transform).AddComponent<UnityEngine.UI.Button>().onClick.AddPersistentListener((Component)Get("QUAVATO.GG_DownBarInputCtrl"), "OnClickInfoClose");
        }

        /// <summary>
        /// A generic game host's parts (field, class): one of each, which the parts' own fields of those classes (or of
        /// the classes they derive from) take too, as the scene wires them; then each is filled.
        /// </summary>
        static void HostParts(Component host, params (string Field, string Type)[] parts)
        {
            var made = parts.Select(p => (p.Field, Part: Part(host.gameObject, p.Type))).ToList();
            foreach (var p in made)
            {
                SetField(host, p.Field, p.Part);
                for (Type t = p.Part.GetType(); t != null && t.Assembly == s_Game; t = t.BaseType) if (!s_SceneObjects.ContainsKey(t)) s_SceneObjects[t] = p.Part;
            }
            foreach (var p in made) Fill(p.Part, 1);
        }

        /// <summary>G96's down bar (with its extra-buy and collect buttons), which its input copies.</summary>
        [Holds("QUAVATO.G96_InputCtrl")]
        static void G96DownBarInput(Component input) { SetField(input, "m_DownbarResourceName", "G96_DownBar"); }

        [Prefab("G96_DownBar")]
        static void G96DownBar(GameObject prefab) { Prefab("G96_DownBar", "QUAVATO.G96_DownBarCtrl"); }

        /// <summary>
        /// G96's cards (4, the machine's max_costs, side by side): each with its 15 numbers (in their places: a bought extra ball
        /// flies to its number's) and their prewin marks, an arrow per row line (lines 0-2), a prewin line per other line (3-9, 13-16)
        /// and a win effect per big line (10-17).
        /// </summary>
        [Holds("QUAVATO.G96_CardSystem")]
        static void G96Cards(Component cards)
        {
            Array all = Array.CreateInstance(T("QUAVATO.G96_CardController"), 4);
            for (int c = 0; c < all.Length; c++)
            {
                Component card = Part(cards.gameObject, "QUAVATO.G96_CardController");
                card.transform.localPosition = new Vector3(c * 600, 0, 0);
                SetField(card, "m_ID", c);
                Array numbers = Parts(card, "QUAVATO.G96_CardNumberCtrl", 15);
                for (int i = 0; i < numbers.Length; i++) ((Component)numbers.GetValue(i)).transform.localPosition = new Vector3(100 + i / 3 * 100, 100 + i % 3 * 100, 0); // column, row
                SetField(card, "m_NumberCtrl", numbers);
                SetField(card, "m_PrewinNumberCtrl", Parts(card, "QUAVATO.G96_PrewinCardNumCtrl", 15));
                foreach (var objs in new[] { ("m_WinArrow", 3), ("m_PrewinLine", 11), ("m_WinEffect", 8) })
                    SetField(card, objs.Item1, Enumerable.Range(0, objs.Item2).Select(i => NewObject(objs.Item1 + i, card.transform)).ToArray());
                Fill(card, 1);
                all.SetValue(card, c);
            }
            SetField(cards, "m_Cards", all);
        }

        /// <summary>n children of the owner carrying the class, filled.</summary>
        static Array Parts(Component owner, string type, int n)
        {
            Array parts = Array.CreateInstance(T(type), n);
            for (int i = 0; i < n; i++)
            {
                Component c = Part(owner.gameObject, type);
                Fill(c, 2);
                parts.SetValue(c, i);
            }
            return parts;
        }

        /// <summary>
        /// G96's balls: a slot per ball of a draw (the stand-in's 30), three extra balls (the stand-in's BingoExtraBalls), each with its
        /// button and animator, whose clip showing the bought ball ("ChangeResult") ends with its event (AnimeEnd); the middle
        /// extra-buy button buys the first ball not bought (OnClickMidBallForExtrabuy).
        /// </summary>
        [Holds("QUAVATO.G96_BallsSystem")]
        static void G96Balls(Component balls)
        {
            SetField(balls, "m_BallCtrlAry", Parts(balls, "QUAVATO.G96_BallController", 30));
            SetField(balls, "m_ExtraBallAry", Parts(balls, "QUAVATO.G96_BallController", 3));
            Array events = Parts(balls, "QUAVATO.G96_AnimationEvent", 3);
            SetField(balls, "m_ExtraBallAnimeEvent", events);
            SetField(balls, "m_ExtraBallAnime", events.Cast<Component>().Select(e =>
            {
                Animator anime = e.gameObject.AddComponent<Animator>();
                ClipEvent(anime, "ChangeResult", "AnimeEnd");
                return anime;
            }).ToArray());
            var middle = NewObject("MiddleExtraBuyBtn", balls.transform).AddComponent<UnityEngine.UI.Button>();
            middle.onClick.AddPersistentListener(balls, "OnClickMidBallForExtrabuy");
            SetField(balls, "m_MiddleExtraBuyBtn", middle);
            SetField(balls, "m_ExtraBallBtn", Enumerable.Range(0, 3).Select(i => NewObject("ExtraBallBtn" + i, balls.transform).AddComponent<UnityEngine.UI.Button>()).ToArray());
        }

        /// <summary>G96's odds table: a row per line group (the one-row lines, lines 3-9, the two-row lines, lines 13-17), each with its line id and a prewin point per card number.</summary>
        [Holds("QUAVATO.G96_OddsTableSystem")]
        static void G96OddsTable(Component table)
        {
            int[] lines = new[] { 0 }.Concat(Enumerable.Range(3, 7)).Append(10).Concat(Enumerable.Range(13, 5)).ToArray();
            Array rows = Parts(table, "QUAVATO.G96_OddsCtrl", lines.Length);
            for (int i = 0; i < lines.Length; i++)
            {
                Component row = (Component)rows.GetValue(i);
                SetField(row, "m_iLineID", lines[i]);
                SetField(row, "m_PrewinPointAry", Enumerable.Range(0, 15).Select(n => NewObject("Prewin" + n, row.transform)).ToArray());
            }
            SetField(table, "m_OddsCtrlAry", rows);
        }
    }
}
