// The start's scenes and prefabs: what the project's scene and prefab files hold, in their plainest working form (the
// classes on objects, the children and array entries the code looks up; no art). The start and the tests take them from
// here, and so does the engine stand-in when it loads a blank prefab (EngineHost.PrefabContent/ComponentContent).
// A scene is built by a [Scene] method; a blank prefab gets what a [Prefab] method gives it; an object carrying a class
// (in a scene or a prefab) gets what the [Holds] method of that class gives it, then its other empty fields are filled.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UObject = UnityEngine.Object;

namespace Start
{
    /// <summary>Builds the scene of that name (static void M()).</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    sealed class SceneAttribute : Attribute { public readonly string Name; public SceneAttribute(string name) { Name = name; } }

    /// <summary>Gives the blank prefab at a Resources path (or "bundle:asset") what it carries (static void M(GameObject prefab)).</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    sealed class PrefabAttribute : Attribute { public readonly string Path; public PrefabAttribute(string path) { Path = path; } }

    /// <summary>Gives an object carrying one of the classes (full names) what it holds (static void M(Component c)).</summary>
    [AttributeUsage(AttributeTargets.Method)]
    sealed class HoldsAttribute : Attribute { public readonly string[] Classes; public HoldsAttribute(params string[] classes) { Classes = classes; } }

    public static partial class Program
    {
        // Scene objects (class names) of each scene. The Login ones keep themselves (DontDestroyOnLoad): the
        // first five are named by LoginHost, the others are kept singletons that no code creates.
        static readonly string[] LoginObjects = { "AndroidStub", "PingHost", "DownloadConfig", "StatusCtrl", "WaitCtrl", "LoginHost",
            "MonitorSys", "AppActiveStatus", "AdBanner", "Arena.ArenaCtrl", "League.LGCtrl", "BeginnersGuide.BeginnersGuideController" };
        // Singletons that set their Instance in Awake/Start, live across scenes and don't keep themselves: children
        // of a Login root carrying the game's DontDestroyOnLoad component. CommSound is also the prefab
        // PrefabSingleton would load (it takes a live one first).
        static readonly string[] LoginKept = { "CommSound", "IEnumeraterQueue", "HUDManager", "PKTournament.PKTourCtrl", "PKTournament.FHPKTourCtrl", "JallaNia.GameLogic_Lobby" };
        // The Loading scene: the host, and the machines' top bar (MachineHostEx enables it there) with its piggy bank.
        static readonly string[] LoadingObjects = { "LoadingHost", "TopBarMainRoot", "TopBarManager", "PiggyBankCtrl" };
        static readonly string[] LobbyObjects = { "TopBarMainRoot", "TopBarManager", "DownBarManager", "MachineIconMenuManager", "TreatureMapCtrl", "FlashSaleRoot" };
        // Scene objects a run can't go without (the rest are left out with a note when not in the build).
        static readonly Dictionary<string, string[]> Needs = new Dictionary<string, string[]>
        {
            { "login", new[] { "LoadSceneManager", "LoginHost", "AndroidStub", "PingHost", "DownloadConfig", "StatusCtrl", "WaitCtrl", "NetCnct" } },
            { "loading", new[] { "LoadingHost" } },
            { "lobby", new[] { "LobbyHost", "MonitorSys", "MachineIconMenuManager", "TopBarManager", "DownBarManager" } },
            { "slot", new[] { "MachineHostEx", "QUAVATO.MainGameHostEx", "DragonCtrl", "TopBarMainRoot", "QUAVATO.WheelsBlockManagerEx", "QUAVATO.WheelBlockControllerEx",
                "QUAVATO.WheelEx", "QUAVATO.SymbolEx", "QUAVATO.AwardControllerEx", "QUAVATO.FrameControllerEx", "QUAVATO.SpecialGameAgent", "QUAVATO.G56_FreeGame", "QUAVATO.BottomBar", "SliceInputHandler" } },
            { "fish", new[] { "ValriZo.FishHunter", "JallaNia.SceneLoading", "EnterFishHunterCheck", "JallaNia.WeaponManager", "DragonCtrl", "FishHunterData",
                "LobbyLeftPinWindow", "FishHunterLobbyMain", "FishHunterRoomMenu", "FishHunterRoomMenuItem" } },
        };
        // What the scenes' prefab fields hold, where the code takes a component from them ("Class.field": classes).
        static readonly Dictionary<string, string[]> FieldContents = new Dictionary<string, string[]>
        {
            { "MachineIconBuilder.m_MachineIconPrefab_Full", new[] { "MachineIcon" } },
            { "MachineIconBuilder.m_MachineIconPrefab_Half", new[] { "MachineIcon" } },
            { "MachineIconBuilder.m_MachineIconPrefab_Large", new[] { "MachineIcon" } },
            { "MachineIconBuilder.m_HrcRootIconTf", new[] { "HRCIcon" } },
        };
        // Per-seat arrays of the fish table scene: one object for each of its four seats.
        static readonly string[] SeatFields = { "MainGameHandler.m_UserInfoHandler", "PlayerUIManager.m_PlayerUI" };
        // Fields the scenes leave empty: the fish table spawns each fish type from its bundle, not from one fish prefab.
        static readonly string[] Unfilled = { "FishMaintainer._FishPrefab" };
        const int FillDepth = 2; // placeholder objects are made for fields down to this depth (0: the scene objects' own fields)



        // ---- scenes and prefabs: what the project's scene and prefab files hold ----
        /// <summary>
        /// Registers each scene's builder with the engine (a scene with no [Scene] builder is built empty, with the camera,
        /// event system and message root) and the prefabs' content: [Prefab] methods give what a blank prefab carries, [Holds]
        /// methods what an object carrying a class holds (in a scene here, or in a prefab the engine loads).
        /// </summary>
        static void RegisterScenes()
        {
            foreach (string name in Enum.GetNames(T("SceneState"))) SceneManager.RegisterBuilder(name, () => Build(name, new string[0]));
            foreach (MethodInfo m in typeof(Program).GetMethods(Any))
            {
                foreach (SceneAttribute a in m.GetCustomAttributes<SceneAttribute>())
                    SceneManager.RegisterBuilder(a.Name, () => m.Invoke(null, null));
                foreach (PrefabAttribute a in m.GetCustomAttributes<PrefabAttribute>()) s_Prefabs[a.Path] = m;
                foreach (HoldsAttribute a in m.GetCustomAttributes<HoldsAttribute>())
                    foreach (string c in a.Classes)
                    {
                        if (!s_Holds.ContainsKey(c)) s_Holds[c] = new List<MethodInfo>();
                        if (!s_Holds[c].Contains(m)) s_Holds[c].Add(m);
                    }
            }
            EngineHost.PrefabContent = (key, prefab) =>
            {
                MethodInfo m;
                if (s_Prefabs.TryGetValue(key, out m)) Invoke(m, prefab);
            };
            EngineHost.ComponentContent = Holds;
            // NGUI's widgets (sprites, labels, panels, anchors, tweens, buttons, grids, scroll views...) and the game's item tile: parts
            // of their own prefab.
            EngineHost.Widgets = new[] { "Items.ItemObjCtrl", "UIRect", "UIAnchor", "UIStretch", "UITweener", "UIButtonColor", "UIButtonMessage", "UIEventListener",
                "UIEventTrigger", "UIInput", "UIToggle", "UIGrid", "UITable", "UIScrollView", "UIProgressBar", "UIDragScrollView", "SpringPanel",
                "UICenterOnChild", "UIWrapContent", "UICenterOnClick", "UISpriteAnimation" }.Select(T).ToArray();
            RegisterMachineScenes();
        }

        static readonly Dictionary<string, MethodInfo> s_Prefabs = new Dictionary<string, MethodInfo>();
        static readonly Dictionary<string, List<MethodInfo>> s_Holds = new Dictionary<string, List<MethodInfo>>();

        /// <summary>What an object carrying the component's class (and the classes it derives from) holds.</summary>
        static void Holds(Component c)
        {
            List<MethodInfo> ms;
            for (Type t = c.GetType(); t != null && t.Assembly == s_Game; t = t.BaseType)
                if (s_Holds.TryGetValue(t.FullName, out ms))
                    foreach (MethodInfo m in ms) Invoke(m, c);
        }

        static void Invoke(MethodInfo m, object arg)
        {
            try { m.Invoke(null, new[] { arg }); }
            catch (TargetInvocationException e) { Console.WriteLine("content " + m.Name + ": " + e.InnerException); }
        }

        [Scene("Login")] static void LoginScene() { Build("Login", LoginObjects, LoginKept); }
        [Scene("Loading")] static void LoadingScene() { Build("Loading", LoadingObjects); }
        [Scene("Lobby")] static void LobbyScene() { Build("Lobby", LobbyObjects.Prepend("LobbyHost").ToArray()); }
        [Scene("RichLobby")] static void RichLobbyScene() { Build("RichLobby", LobbyObjects.Prepend("RichLobbyHost").ToArray()); }

        // The Comm text table (the texts every window shows, by Txt number), shipped as Resources/MultLang/Comm_en.json.
        [Prefab("LoadMultLangSetting")]
        static void LanguageTexts(GameObject prefab)
        {
            Component c = prefab.AddComponent(T("LoadMultLangSetting"));
            SetField(c, "m_MultLangSet", Enum.Parse(T("MultLangSet"), "Comm"));
            SetField(c, "m_txtData", new[] { Resources.Load<TextAsset>("MultLang/Comm_en") });
        }

        /// <summary>A count-up's time: a second (the art sets it; a count-up of no time never plays, and its label stays empty).</summary>
        [Holds("NumberAnimationCurve")]
        static void CountUpTime(Component countUp) { if ((float)Field(countUp, "m_fAnimationTime") <= 0) SetField(countUp, "m_fAnimationTime", 1f); }

        /// <summary>The Login scene's text-table loader (LoginHost.m_MultLangObj, switched on as the login starts): the same
        /// loader as the Loading scene's prefab, so the login page's windows show their texts.</summary>
        [Holds("LoginHost")]
        static void LoginTexts(Component host)
        {
            GameObject loader = NewObject("m_MultLangObj", host.transform);
            LanguageTexts(loader);
            SetField(host, "m_MultLangObj", loader);
        }

        /// <summary>The login page's terms window: a language group per tab (English, traditional and simplified Chinese), each
        /// with its agree text, check mark and agree button.</summary>
        [Holds("TermsOfServiceWindow")]
        static void TermsWindow(Component window)
        {
            Type group = T("TermsOfServiceWindow+TermsMultiLangGobjGroup");
            Array groups = Array.CreateInstance(group, 3);
            for (int i = 0; i < groups.Length; i++)
            {
                GameObject agree = NewObject("AgreeBtn" + i, window.transform);
                groups.SetValue(New(group.FullName, "m_AgreeTextGroupGobj", NewObject("AgreeText" + i, window.transform),
                    "m_CheckMarkGobj", NewObject("CheckMark" + i, window.transform), "m_AgreeBtnCollider", agree.AddComponent<BoxCollider>(),
                    "m_AgreeBtnBg", agree.AddComponent(T("UISprite"))), i);
            }
            SetField(window, "m_TermsMultiLangGobjAry", groups);
        }

        /// <summary>
        /// One scene: a camera tagged MainCamera, an EventSystem, a MessageRoot, one root object per listed class
        /// (named as the class, as GameObject.Find looks it up) and the kept ones under a DontDestroyOnLoad root,
        /// their serialized fields filled with placeholders. All are built inactive and woken together, as a
        /// loaded scene is.
        /// </summary>
        static void Build(string scene, string[] objects, string[] kept = null)
        {
            foreach (Type t in s_SceneObjects.Keys.ToList())
                if (s_SceneObjects[t] == null) s_SceneObjects.Remove(t);
            var roots = new List<GameObject>();
            GameObject cam = NewObject("Main Camera", null);
            cam.tag = "MainCamera";
            cam.AddComponent<Camera>();
            roots.Add(cam);
            GameObject events = NewObject("EventSystem", null);
            events.AddComponent<UnityEngine.EventSystems.EventSystem>();
            roots.Add(events);
            GameObject messages = NewObject("MessageRoot", null); // where pop-ups and flying coins go
            messages.tag = "MessageRoot";
            roots.Add(messages);
            GameObject managers = null;
            if (kept != null)
            {
                managers = NewObject("Managers", null);
                if (T("DontDestroyOnLoad") != null) managers.AddComponent(T("DontDestroyOnLoad"));
                else UObject.DontDestroyOnLoad(managers);
                roots.Add(managers);
            }
            var built = new List<Component>();
            foreach (string name in objects.Concat(kept ?? new string[0]))
            {
                Type t = T(name);
                if (t == null) { Say("scene " + scene + ": " + name + " is not in the build; left out"); continue; }
                if (s_SceneObjects.ContainsKey(t)) continue; // a kept singleton of an earlier scene
                bool child = kept != null && kept.Contains(name);
                GameObject go = NewObject(t.Name, child ? managers.transform : null);
                Component c = go.AddComponent(t);
                s_SceneObjects[t] = c;
                built.Add(c);
                if (!child) roots.Add(go);
            }
            s_Built = 0;
            foreach (Component c in built) Fill(c, 0);
            Say("scene " + scene + " built: " + string.Join(", ", built.Select(c => c.GetType().Name)) + " (+" + s_Built + " placeholders)");
            foreach (GameObject go in roots) go.SetActive(true);
        }

        static GameObject NewObject(string name, Transform parent)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            else go.SetActive(false);
            return go;
        }

        /// <summary>
        /// Gives each empty serialized field (public, or [SerializeField]) what Unity's scene would: an empty
        /// string, array or list; for a GameObject or component (down to FillDepth), a blank child object named
        /// as the field, or the scene object of that class if the scene has one.
        /// </summary>
        static void Fill(Component host, int depth)
        {
            Holds(host);
            for (Type t = host.GetType(); t != null && t.Assembly == s_Game; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
                    bool seat = SeatFields.Contains(t.Name + "." + f.Name);
                    if (seat || SlotFields.Contains(t.Name + "." + f.Name))
                    {
                        var seats = seat ? Array.CreateInstance(f.FieldType.GetElementType(), 4) : (Array)f.GetValue(host);
                        for (int i = 0; i < seats.Length; i++) seats.SetValue(Placeholder(seats.GetType().GetElementType(), f.Name + i, host.transform, depth), i);
                        f.SetValue(host, seats);
                        continue;
                    }
                    if (f.GetValue(host) != null || Unfilled.Contains(t.Name + "." + f.Name)) continue;
                    object v = Placeholder(f.FieldType, f.Name, host.transform, PrefabFields.Contains(t.Name + "." + f.Name) ? -1 : depth);
                    if (v != null) f.SetValue(host, v);
                    string[] contents;
                    if (FieldContents.TryGetValue(t.Name + "." + f.Name, out contents) && v != null)
                        foreach (string name in contents)
                        {
                            Component c = ((v as GameObject) ?? ((Component)v).gameObject).AddComponent(T(name));
                            if (c != null) Fill(c, 0); // a prefab's root: its contents are filled as a scene object's
                        }
                }
        }

        static object Placeholder(Type type, string name, Transform parent, int depth)
        {
            if (type == typeof(string)) return string.Empty;
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (depth > FillDepth) return null;
            if (type == typeof(GameObject)) { s_Built++; return NewObject(name, parent); }
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return null;
            Component c;
            if (s_SceneObjects.TryGetValue(type, out c) && c != null) return c;
            c = NewObject(name, parent).AddComponent(type);
            if (c == null) return null;
            s_Built++;
            // A class that keeps a static reference to itself is one per scene: every field shares it; but never a widget (NGUI's
            // UIButton.current, UITweener.current: each field a button or tween of its own).
            if (!EngineHost.Widgets.Any(w => w.IsAssignableFrom(type)) && type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Any(f => f.FieldType == type)) s_SceneObjects[type] = c;
            Fill(c, depth + 1);
            return c;
        }


        static GameObject s_Assets;

        /// <summary>A prefab (Resources.Load's object for that path) holding a component of the class, its fields set from (name, value)
        /// pairs, the others filled. Prefabs are kept under an inactive holder: as assets, they don't wake; their copies do.</summary>
        static Component Prefab(string path, string type, params object[] fields)
        {
            if (s_Assets == null)
            {
                s_Assets = new GameObject("Assets");
                s_Assets.SetActive(false);
                UObject.DontDestroyOnLoad(s_Assets);
            }
            var go = (GameObject)Resources.Load(path);
            go.transform.SetParent(s_Assets.transform, false);
            Component c = go.GetComponent(T(type));
            if (c != null) return c;
            c = go.AddComponent(T(type));
            for (int i = 0; i < fields.Length; i += 2) SetField(c, (string)fields[i], fields[i + 1]);
            Fill(c, 0);
            return c;
        }

        /// <summary>Sets the host's field to a child of its own carrying the field's class, its content filled as a scene object's (not a
        /// prefab: no other prefab's field takes it as a prefab's root).</summary>
        static Component OwnPart(Component host, string field)
        {
            FieldInfo f = FieldOf(host.GetType(), field);
            Component c = NewObject(field, host.transform).AddComponent(f.FieldType);
            Fill(c, 1);
            f.SetValue(host, c);
            return c;
        }

        static Component Part(GameObject parent, string type) { return NewObject(type.Substring(type.LastIndexOfAny(new[] { '.', '+' }) + 1), parent.transform).AddComponent(T(type)); }

        /// <summary>A new object of a class, with fields set from (name, value) pairs.</summary>
        static object New(string type, params object[] fields)
        {
            object o = Activator.CreateInstance(T(type));
            for (int i = 0; i < fields.Length; i += 2) SetField(o, (string)fields[i], fields[i + 1]);
            return o;
        }

        /// <summary>An animator state's clip, as the art's: it calls the methods one after another, evenly over its second (as every
        /// state lasts here), the last at its end.</summary>
        static void ClipEvent(Animator animator, string state, params string[] functions)
        {
            animator.SetStateClip(state, new AnimationClip { name = state, events = functions.Select((f, i) => new AnimationEvent { time = (i + 1f) / functions.Length, functionName = f }).ToArray() });
        }
    }
}
