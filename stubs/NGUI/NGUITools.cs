// Stand-in for the NGUI library (NGUITools, NGUIMath, NGUIText): the helper functions the game
// calls (adding children and widgets, finding parents and roots, pivots, widget bounds, placing
// a transform over a point seen by another camera, stripping text tags).
using System.Text;
using UnityEngine;

public static class NGUITools
{
    public static GameObject AddChild(GameObject parent)
    {
        GameObject go = new GameObject();
        Attach(parent, go);
        return go;
    }

    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab) as GameObject;
        if (go != null) { go.name = prefab.name; Attach(parent, go); }
        return go;
    }

    static T AddChild<T>(GameObject parent) where T : Component
    {
        GameObject go = AddChild(parent);
        go.name = typeof(T).Name;
        return go.AddComponent<T>();
    }

    static void Attach(GameObject parent, GameObject go)
    {
        if (parent == null) return;
        Transform t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
    }

    static int CalculateNextDepth(GameObject go)
    {
        int depth = -1;
        foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>()) depth = Mathf.Max(depth, w.depth);
        return depth + 1;
    }

    public static T AddWidget<T>(GameObject go) where T : UIWidget
    {
        int depth = CalculateNextDepth(go);
        T widget = AddChild<T>(go);
        widget.width = 100;
        widget.height = 100;
        widget.depth = depth;
        return widget;
    }

    public static UISprite AddSprite(GameObject go, UIAtlas atlas, string spriteName)
    {
        UISprite sprite = AddWidget<UISprite>(go);
        sprite.type = UIBasicSprite.Type.Sliced;
        sprite.atlas = atlas;
        sprite.spriteName = spriteName;
        return sprite;
    }

    public static BoxCollider AddWidgetCollider(GameObject go)
    {
        if (go == null) return null;
        BoxCollider box = go.GetComponent<BoxCollider>();
        if (box == null) box = go.AddComponent<BoxCollider>();
        UIWidget w = go.GetComponent<UIWidget>();
        if (w != null) w.ResizeCollider();
        return box;
    }

    public static T AddMissingComponent<T>(this GameObject go) where T : Component
    {
        T comp = go.GetComponent<T>();
        return comp != null ? comp : go.AddComponent<T>();
    }

    public static void Destroy(Object obj)
    {
        if (obj == null) return;
        if (obj is Transform t) obj = t.gameObject;
        if (obj is GameObject go) go.transform.parent = null;
        Object.Destroy(obj);
    }

    public static T FindInParents<T>(GameObject go) where T : Component { return go == null ? null : go.GetComponentInParent<T>(); }

    public static GameObject GetRoot(GameObject go)
    {
        if (go == null) return null;
        Transform t = go.transform;
        while (t.parent != null) t = t.parent;
        return t.gameObject;
    }
}

public static class NGUIMath
{
    /// <summary>Where the pivot sits in the widget, 0..1 from the bottom-left corner.</summary>
    public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
    {
        Vector2 v = Vector2.zero;
        if (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Bottom) v.x = 0.5f;
        else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight) v.x = 1f;
        if (pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Right) v.y = 0.5f;
        else if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight) v.y = 1f;
        return v;
    }

    /// <summary>Bounds of every active widget under content, in relativeTo's space.</summary>
    public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
    {
        bool any = false;
        Vector3 min = Vector3.zero, max = Vector3.zero;
        if (content != null && relativeTo != null)
        {
            foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>())
            {
                if (!w.enabled) continue;
                foreach (Vector3 c in w.localCorners)
                {
                    Vector3 p = relativeTo.InverseTransformPoint(w.transform.TransformPoint(c));
                    if (!any) { min = max = p; any = true; }
                    else
                    {
                        min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
                        max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
                    }
                }
            }
        }
        if (!any) return new Bounds(Vector3.zero, Vector3.zero);
        return new Bounds((min + max) * 0.5f, max - min);
    }

    /// <summary>Puts trans over the point worldPos as seen by worldCam, in the space myCam renders.</summary>
    public static void OverlayPosition(Transform trans, Vector3 worldPos, Camera worldCam, Camera myCam)
    {
        worldPos = myCam.ScreenToWorldPoint(worldCam.WorldToScreenPoint(worldPos));
        Transform parent = trans.parent;
        trans.localPosition = parent != null ? parent.InverseTransformPoint(worldPos) : worldPos;
    }
}

public static class NGUIText
{
    public enum Alignment { Automatic, Left, Center, Right, Justified }

    /// <summary>The text without [rrggbb], [-], [b], [i], [u], [s], [sub], [sup], [url=...] and [/...] tags.</summary>
    public static string StripSymbols(string text)
    {
        if (string.IsNullOrEmpty(text) || text.IndexOf('[') < 0) return text;
        StringBuilder sb = new StringBuilder(text.Length);
        for (int i = 0; i < text.Length; ++i)
        {
            if (text[i] == '[')
            {
                int end = text.IndexOf(']', i);
                if (end > i && IsTag(text.Substring(i + 1, end - i - 1))) { i = end; continue; }
            }
            sb.Append(text[i]);
        }
        return sb.ToString();
    }

    static bool IsTag(string s)
    {
        if (s == "-" || s == "b" || s == "i" || s == "u" || s == "s" || s == "c" || s == "sub" || s == "sup") return true;
        if (s.StartsWith("/") || s.StartsWith("url=")) return true;
        if (s.Length != 6 && s.Length != 8) return false;
        foreach (char ch in s) if (!System.Uri.IsHexDigit(ch)) return false;
        return true;
    }
}
