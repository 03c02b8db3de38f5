// Stand-in for the Unity engine (immediate-mode GUI, GUIText, Gizmos): these serve debug panels and
// editor drawing. Nothing is drawn; the engine calls OnGUI once a frame, in which a button is pressed and a
// text field typed into only when the host (the device's part, GUIHost) asked for it; labels drawn are kept.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The host's part of the immediate-mode GUI (the device; not a Unity API): on the next OnGUI pass, the button
    /// with that label is pressed and the first text field drawn gets the typed text; Labels are the last pass's labels.
    /// </summary>
    public static class GUIHost
    {
        static readonly List<string> s_Pending = new List<string>(), s_Pressing = new List<string>(), s_Drawing = new List<string>();
        static string s_PendingText, s_Typing;

        public static void Press(string label) { s_Pending.Add(label); }
        public static void Type(string text) { s_PendingText = text; }
        public static IReadOnlyList<string> Labels { get; private set; } = new string[0];

        /// <summary>One OnGUI pass (draw calls every active behaviour's OnGUI).</summary>
        internal static void Pass(Action draw)
        {
            s_Pressing.AddRange(s_Pending);
            s_Pending.Clear();
            s_Typing = s_PendingText;
            s_PendingText = null;
            s_Drawing.Clear();
            draw();
            Labels = s_Drawing.ToArray();
            s_Pressing.Clear();
            s_Typing = null;
        }

        internal static bool Pressed(string label) { return s_Pressing.Remove(label); }
        internal static string Typed(string text, int maxLength)
        {
            if (s_Typing == null) return text;
            text = s_Typing.Length > maxLength ? s_Typing.Substring(0, maxLength) : s_Typing;
            s_Typing = null;
            return text;
        }
        internal static void Drew(string label) { s_Drawing.Add(label); }
    }

    public class RectOffset
    {
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            border = new RectOffset { left = other.border.left, right = other.border.right, top = other.border.top, bottom = other.border.bottom };
            alignment = other.alignment; fontSize = other.fontSize;
            normal = new GUIStyleState { textColor = other.normal.textColor };
        }

        public RectOffset border { get; set; } = new RectOffset();
        public TextAnchor alignment { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public int fontSize { get; set; }
    }

    public sealed class GUISkin
    {
        public GUIStyle button { get; } = new GUIStyle();
        public GUIStyle textField { get; } = new GUIStyle();
    }

    public sealed class GUILayoutOption { }

    public static class GUI
    {
        public static GUISkin skin { get; set; } = new GUISkin();

        public static bool Button(Rect position, string text) { return GUIHost.Pressed(text); }
        public static bool Button(Rect position, string text, GUIStyle style) { return GUIHost.Pressed(text); }
        public static void Label(Rect position, string text, GUIStyle style) { GUIHost.Drew(text); }
        public static string TextField(Rect position, string text, int maxLength, GUIStyle style) { return GUIHost.Typed(text, maxLength); }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
        public static bool Button(string text, params GUILayoutOption[] options) { return GUIHost.Pressed(text); }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }
        public static string TextField(string text, int maxLength, params GUILayoutOption[] options) { return GUIHost.Typed(text, maxLength); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUIHost.Drew(text); }
        public static void Space(float pixels) { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
    }

    public sealed class GUIText : Behaviour
    {
        public int fontSize { get; set; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
