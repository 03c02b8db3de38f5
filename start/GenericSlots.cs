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
        /// The bet window a machine's tap opens (SELECT_BET_MESSAGE): a bet button per tier the stand-in offers (each
        /// with its on/off and jackpot states, labels and level lock) and the nine jackpot rule widgets it indexes (JP_RULE_*).
        /// </summary>
        [Holds("MachineSelectBetMessageWindow")]
        static void BetWindow(Component window)
        {
            var buttons = (IList)Field(window, "m_SelectButton");
            while (buttons.Count < 6) { Component b = Part(window.gameObject, "SelectBetButton"); Fill(b, 0); buttons.Add(b); }
            SetField(window, "m_JackpotRuleAry", Array.CreateInstance(T("SelectBetMessage_JackpotRule_Base"), 9));
        }

        /// <summary>Taps a machine of the lobby's strip, then its bet window's button of that bet; false when either is not there.</summary>
        static bool TapMachine(object machine, int bet)
        {
            Call(Get("MachineIconMenuManager"), "RemoteStartMachine", machine);
            var window = UnityEngine.Object.FindObjectOfType(T("MachineSelectBetMessageWindow"));
            var button = (Field(window, "m_SelectButton") as IList)?.Cast<Component>().ElementAtOrDefault(bet);
            if (button == null) return false;
            ((GameObject)Field(button, "m_On")).SendMessage("OnClick");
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
        /// tweens, sprite and sprite animation the code takes; a component, filled so to depth), each such array 16 of them
        /// (4 white sprites of a Hercules figure, 20 lock sprites), other arrays none.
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
                            foreach (string k in new[] { "TweenAlpha", "TweenFill", "UISprite", "UISpriteAnimation" }) go.AddComponent(T(k));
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
        /// the agent aims at the input handler (spin, stop and start presses; the others' names the art would set).
        /// </summary>
        static void OldDownBar()
        {
            Component bar = Prefab("InGameDownBar_Robin", "ALLAVEX.MainGameUIAgent");
            foreach (var b in new[] { ("SpinButton", "SpinRequestIfAvailable"), ("StopButton", "StopRequestIfAvailable"), ("StartButton", "StartPressIfAvailable"),
                ("MaxBetButton", ""), ("SmallMaxBetButton", ""), ("FastSpinButton", ""), ("InfoButton", ""), ("BagButton", "") })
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
        }
    }
}
