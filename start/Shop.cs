// What the shop's windows hold (the buy-coin window with its coin rows and pass card page, the bought-product window,
// the super deal window and its banners): the children, classes and array entries their code looks up, no art. See
// Scenes.cs. Also the helpers the lobby's windows share (Social.cs).
using System;
using System.Reflection;
using UnityEngine;
using UObject = UnityEngine.Object;

namespace Start
{
    public static partial class Program
    {
        static GameObject s_Shelf;

        /// <summary>A window prefab's root is kept under an inactive holder (an asset: its parts are no live objects); its copies are live.</summary>
        static GameObject Shelved(Component window)
        {
            if (s_Shelf == null)
            {
                s_Shelf = new GameObject("Prefabs");
                s_Shelf.SetActive(false);
                UObject.DontDestroyOnLoad(s_Shelf);
            }
            if (window.transform.parent == null) window.transform.SetParent(s_Shelf.transform, false);
            return window.gameObject;
        }

        /// <summary>n children of host (name + index) carrying the class, their fields filled, as an array of that class.</summary>
        static Array Parts(Component host, string type, int n, string name)
        {
            Array parts = Array.CreateInstance(type == null ? typeof(GameObject) : T(type), n);
            for (int i = 0; i < n; i++)
            {
                GameObject go = NewObject(name + i, host.transform);
                if (type == null) { parts.SetValue(go, i); continue; }
                Component c = go.AddComponent(T(type));
                Fill(c, 0);
                parts.SetValue(c, i);
            }
            return parts;
        }

        /// <summary>Each empty Transform field of a window gets a child of its own (not the window's Transform, which blank
        /// prefab filling would give it); each named field gets its class on a child of a group of its own (code that
        /// switches the label's parent).</summary>
        static void OwnParts(Component window, params string[] grouped)
        {
            foreach (string name in grouped)
            {
                FieldInfo f = FieldOf(window.GetType(), name);
                f.SetValue(window, NewObject(name, NewObject(name + "Group", window.transform).transform).AddComponent(f.FieldType));
            }
            for (Type t = window.GetType(); t != null && t.Assembly == s_Game; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.FieldType == typeof(Transform) && IsSerialized(f) && f.GetValue(window) == null)
                        f.SetValue(window, NewObject(f.Name, window.transform).transform);
        }

        /// <summary>A child of host carrying a tab manager whose n tab buttons (tapped) message the window (function(index)).</summary>
        static Component Tabs(Component host, GameObject window, string name, int n, string function)
        {
            Component tabs = NewObject(name, host.transform).AddComponent(T("TabButtonManager"));
            Fill(tabs, 0);
            var buttons = (System.Collections.IList)Field(tabs, "m_ObjTabButtonList");
            foreach (Component b in Parts(tabs, "TabButton", n, "tab"))
            {
                SetField(b, "_EventType", Enum.Parse(T("TabButton+m_EventType"), "CLICK")); // a tap on it selects it
                buttons.Add(b.gameObject);
            }
            SetField(tabs, "m_TargetObj", window);
            SetField(tabs, "m_sFunctionName", function);
            return tabs;
        }

        /// <summary>The buy-coin window: its layout parts (one per LAYOUT_GOBJ), the page tabs (coin, pass card) and the
        /// coin tabs with their six rows; the pass card page carries the pass card window, its layout parts (one per its LAYOUT_GOBJ).</summary>
        [Holds("BuyCoinWindow")]
        static void BuyCoinWindow(Component window)
        {
            GameObject go = Shelved(window);
            OwnParts(window);
            SetField(window, "m_LayoutGobjAry", Parts(window, null, Enum.GetNames(T("BuyCoinWindow").GetNestedType("LAYOUT_GOBJ", Any)).Length, "layout"));
            SetField(window, "m_TabPageTabMager", Tabs(window, go, "PageTabs", 2, "OnClickTabPage"));
            SetField(window, "m_CoinProductTabBtnMager", Tabs(window, go, "CoinTabs", 6, "OnSelectItem"));
            SetField(window, "m_BuyList", Parts(window, "BuyCoinListItem", 6, "row"));
            GameObject page = NewObject("m_PassCardPage", window.transform);
            SetField(window, "m_PassCardPage", page);
            Component pass = page.AddComponent(T("BuyPassCardWindow"));
            SetField(pass, "m_BuyCoinWindow", window);
            SetField(pass, "m_LayoutGobjAry", Parts(pass, null, Enum.GetNames(T("BuyPassCardWindow").GetNestedType("LAYOUT_GOBJ", Any)).Length, "layout"));
            Fill(pass, 0);
        }

        /// <summary>The bought-product window: its coin, gem and ticket labels each in a group it shows or hides.</summary>
        [Holds("GetProductMessage")]
        static void GetProductMessage(Component window)
        {
            Shelved(window);
            OwnParts(window, "m_ItemCoinLabel", "m_ItemGemLabel", "m_ItemTicketLabel");
        }

        static bool IsSerialized(FieldInfo f) { return !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)); }
        static bool IsSerializable(Type t) { return t.IsClass && !t.IsArray && t.IsDefined(typeof(SerializableAttribute), false); }

        /// <summary>A [Serializable] object as Unity keeps one (o, or a new one of the type): its empty serializable objects
        /// made, its components on children of parent (named as the fields), filled.</summary>
        static object Serialized(Type type, Transform parent, object o = null)
        {
            o = o ?? Activator.CreateInstance(type);
            foreach (FieldInfo g in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                object held = g.GetValue(o);
                if (!IsSerialized(g)) continue;
                if (IsSerializable(g.FieldType)) g.SetValue(o, Serialized(g.FieldType, parent, held));
                else if (held != null) continue;
                else if (g.FieldType == typeof(GameObject)) g.SetValue(o, NewObject(g.Name, parent));
                else if (typeof(Component).IsAssignableFrom(g.FieldType))
                {
                    Component c = NewObject(g.Name, parent).AddComponent(g.FieldType);
                    Fill(c, 0);
                    g.SetValue(o, c);
                }
            }
            return o;
        }

        /// <summary>The super deal window: its banners are copies of a prefab carrying SuperDealMsg, from its spawn pool.</summary>
        [Holds("SuperDealWindow")]
        static void SuperDealWindow(Component window)
        {
            Shelved(window);
            OwnParts(window);
            SetField(window, "m_SuperDealMsgPrefab", Prefab("SuperDealMsg", "SuperDealMsg").transform);
        }

        /// <summary>A super deal banner: one layout per LAYOUT_TYPE value (0-8, in that order), each with its root and its
        /// product groups (one for the single layouts, three for Triple_Coin, two for the others), each group its labels
        /// and buy button.</summary>
        [Holds("SuperDealMsg")]
        static void SuperDealMsg(Component msg)
        {
            OwnParts(msg);
            Type info = T("SuperDealMsg+SuperDealObjInfo"), group = T("SuperDealMsg+ProductObjGroup");
            Array layouts = Array.CreateInstance(info, 9);
            for (int i = 0; i < layouts.Length; i++)
            {
                GameObject root = NewObject("layout" + i, msg.transform);
                Array groups = Array.CreateInstance(group, i < 4 ? 1 : i == 6 ? 3 : 2);
                for (int g = 0; g < groups.Length; g++) groups.SetValue(Serialized(group, NewObject("group" + g, root.transform).transform), g);
                layouts.SetValue(New(info.FullName, "m_LayoutRootGobj", root, "m_ProductObjGroupAry", groups), i);
            }
            SetField(msg, "m_SuperDealObjInfoAry", layouts);
        }
    }
}
