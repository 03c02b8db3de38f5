// Stand-in for the NGUI library (UIGrid, UITable, UIScrollView, UIProgressBar, UIScrollBar,
// UIDragScrollView, UICenterOnChild, UIWrapContent, SpringPanel): grids and tables really lay
// their children out; scroll views move their content and panel clip offset when told to (there
// is no dragging); springs move a panel to a target on the frame loop.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical, CellSnap }

    public Arrangement arrangement = Arrangement.Horizontal;
    public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
    public int maxPerLine = 0;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool animateSmoothly = false;
    public bool hideInactive = true;

    /// <summary>This game's copy of NGUI adds it: set on the grids that stack the achievement HUDs.</summary>
    public bool m_isUsingInAchievement = false;

    protected bool mReposition = false;

    public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

    /// <summary>Nothing is dragged here, so the content never leaves its panel.</summary>
    public void ConstrainWithinPanel() { }

    protected virtual void Start() { Reposition(); }

    protected virtual void Update()
    {
        if (mReposition) Reposition();
    }

    /// <summary>Places the children in rows (or columns) of maxPerLine cells, shifted so the pivot sits at the origin.</summary>
    public virtual void Reposition()
    {
        mReposition = false;
        List<Transform> list = ChildList(transform, hideInactive);
        int x = 0, y = 0, maxX = 0, maxY = 0;
        foreach (Transform t in list)
        {
            float depth = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Horizontal ?
                new Vector3(cellWidth * x, -cellHeight * y, depth) : new Vector3(cellWidth * y, -cellHeight * x, depth);
            maxX = Mathf.Max(maxX, x);
            maxY = Mathf.Max(maxY, y);
            if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
        }
        if (pivot != UIWidget.Pivot.TopLeft && list.Count > 0)
        {
            Vector2 po = NGUIMath.GetPivotOffset(pivot);
            float w = arrangement == Arrangement.Horizontal ? maxX * cellWidth : maxY * cellWidth;
            float h = arrangement == Arrangement.Horizontal ? maxY * cellHeight : maxX * cellHeight;
            float fx = Mathf.Lerp(0f, w, po.x), fy = Mathf.Lerp(-h, 0f, po.y);
            foreach (Transform t in list)
            {
                Vector3 p = t.localPosition;
                t.localPosition = new Vector3(p.x - fx, p.y - fy, p.z);
            }
        }
    }

    /// <summary>The children in sibling order, leaving out inactive ones when asked.</summary>
    internal static List<Transform> ChildList(Transform parent, bool hideInactive)
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < parent.childCount; ++i)
        {
            Transform t = parent.GetChild(i);
            if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
        }
        return list;
    }
}

public class UITable : MonoBehaviour
{
    public enum Direction { Down, Up }

    public int columns = 0;
    public Direction direction = Direction.Down;
    public bool hideInactive = true;
    public Vector2 padding = Vector2.zero;

    protected bool mReposition = false;

    public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

    protected virtual void Start() { Reposition(); }

    protected virtual void LateUpdate() { if (mReposition) Reposition(); }

    /// <summary>Places the children by their widget bounds in rows of `columns` cells, each column as wide and each row as tall as its largest child.</summary>
    public virtual void Reposition()
    {
        mReposition = false;
        List<Transform> children = UIGrid.ChildList(transform, hideInactive);
        int cols = columns > 0 ? columns : children.Count;
        if (children.Count == 0) return;
        int rows = (children.Count + cols - 1) / cols;
        Bounds[] bounds = new Bounds[children.Count];
        float[] colWidth = new float[cols];
        float[] rowHeight = new float[rows];
        for (int i = 0; i < children.Count; ++i)
        {
            bounds[i] = NGUIMath.CalculateRelativeWidgetBounds(children[i], children[i]);
            Vector3 s = children[i].localScale;
            colWidth[i % cols] = Mathf.Max(colWidth[i % cols], bounds[i].size.x * s.x);
            rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], bounds[i].size.y * s.y);
        }
        float y = 0f;
        for (int r = 0; r < rows; ++r)
        {
            float x = 0f;
            for (int c = 0; c < cols && r * cols + c < children.Count; ++c)
            {
                int i = r * cols + c;
                Transform t = children[i];
                Vector3 s = t.localScale;
                Bounds b = bounds[i];
                float px = x - b.min.x * s.x + padding.x;
                float py = direction == Direction.Down ? -(y + b.max.y * s.y + padding.y) : y - b.min.y * s.y + padding.y;
                t.localPosition = new Vector3(px, py, t.localPosition.z);
                x += colWidth[c] + padding.x * 2f;
            }
            y += rowHeight[r] + padding.y * 2f;
        }
    }
}

public class UIScrollView : MonoBehaviour
{
    public delegate void OnDragNotification();
    public enum Movement { Horizontal, Vertical, Unrestricted, Custom }
    public enum DragEffect { None, Momentum, MomentumAndSpring }

    public Movement movement = Movement.Horizontal;
    public DragEffect dragEffect = DragEffect.MomentumAndSpring;
    public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
    public bool disableDragIfFits = false;
    public UIProgressBar horizontalScrollBar;
    public OnDragNotification onDragStarted;
    public OnDragNotification onDragFinished;
    public OnDragNotification onMomentumMove;
    public OnDragNotification onStoppedMoving;

    protected UIPanel mPanel;
    protected bool mPressed = false;
    bool mStartSaved;
    Vector3 mStartPos;
    Vector2 mStartClip;

    public UIPanel panel { get { if (mPanel == null) mPanel = GetComponent<UIPanel>(); return mPanel; } }
    public bool isDragging { get { return mPressed; } }

    protected virtual void Awake() { SaveStart(); }

    void SaveStart()
    {
        if (mStartSaved) return;
        mStartSaved = true;
        mStartPos = transform.localPosition;
        mStartClip = panel != null ? panel.clipOffset : Vector2.zero;
    }

    /// <summary>Moves the content by the offset; the panel's clip region follows it the other way, as NGUI's scroll views do.</summary>
    public virtual void MoveRelative(Vector3 relative)
    {
        SaveStart();
        transform.localPosition += relative;
        if (panel != null) { Vector2 co = panel.clipOffset; co.x -= relative.x; co.y -= relative.y; panel.clipOffset = co; }
        if (onMomentumMove != null) onMomentumMove();
    }

    /// <summary>Returns the content to where it stood when the scroll view woke.</summary>
    public void ResetPosition()
    {
        SaveStart();
        transform.localPosition = mStartPos;
        if (panel != null) panel.clipOffset = mStartClip;
    }

    public void Scroll(float delta)
    {
        if (!enabled || delta == 0f) return;
        float d = delta * 50f;
        MoveRelative(movement == Movement.Horizontal ? new Vector3(d, 0f, 0f) : new Vector3(0f, -d, 0f));
        if (onStoppedMoving != null) onStoppedMoving();
    }

    internal void Press(bool pressed)
    {
        mPressed = pressed;
        if (pressed) { if (onDragStarted != null) onDragStarted(); }
        else
        {
            if (onDragFinished != null) onDragFinished();
            if (onStoppedMoving != null) onStoppedMoving();
        }
    }
}

public class UIProgressBar : MonoBehaviour
{
    public UIWidget foregroundWidget;

    [SerializeField] protected float mValue = 1f;

    public float value { get { return mValue; } set { mValue = Mathf.Clamp01(value); } }
}

public class UIScrollBar : UIProgressBar
{
    [SerializeField] protected float mSize = 1f;

    public float barSize { get { return mSize; } set { mSize = Mathf.Clamp01(value); } }
}

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;

    void OnPress(bool pressed) { if (scrollView != null && enabled) scrollView.Press(pressed); }
    void OnScroll(float delta) { if (scrollView != null && enabled) scrollView.Scroll(delta); }
}

public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public static SpringPanel current;

    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public OnFinished onFinished;

    UIPanel mPanel;
    UIScrollView mDrag;

    protected virtual void Update()
    {
        if (mPanel == null) { mPanel = GetComponent<UIPanel>(); mDrag = GetComponent<UIScrollView>(); }
        Vector3 before = transform.localPosition;
        Vector3 after = Vector3.Lerp(before, target, Mathf.Clamp01(strength * Time.unscaledDeltaTime));
        bool done = (after - target).sqrMagnitude < 0.01f;
        if (done) { after = target; enabled = false; }
        transform.localPosition = after;
        Vector3 offset = after - before;
        if (mPanel != null) { Vector2 co = mPanel.clipOffset; co.x -= offset.x; co.y -= offset.y; mPanel.clipOffset = co; }
        if (mDrag != null && mDrag.onMomentumMove != null) mDrag.onMomentumMove();
        if (done && onFinished != null) { current = this; onFinished(); current = null; }
    }

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null) sp = go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }
}

public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback(GameObject centeredObject);

    public SpringPanel.OnFinished onFinished;
    public OnCenterCallback onCenter;

    GameObject mCenteredObject;
    UIScrollView mScrollView;

    UIScrollView scrollView { get { if (mScrollView == null) mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject); return mScrollView; } }

    protected virtual void OnEnable() { Recenter(); }

    /// <summary>Centres the child nearest to the middle of the panel.</summary>
    public void Recenter()
    {
        UIScrollView sv = scrollView;
        if (sv == null || sv.panel == null) return;
        Vector3 center = PanelCenter(sv);
        Transform closest = null;
        float min = float.MaxValue;
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform t = transform.GetChild(i);
            if (!t.gameObject.activeInHierarchy) continue;
            float d = (sv.transform.InverseTransformPoint(t.position) - center).sqrMagnitude;
            if (d < min) { min = d; closest = t; }
        }
        CenterOn(closest, sv, center);
    }

    public void CenterOn(Transform target)
    {
        UIScrollView sv = scrollView;
        if (sv == null || sv.panel == null) return;
        CenterOn(target, sv, PanelCenter(sv));
    }

    static Vector3 PanelCenter(UIScrollView sv)
    {
        Vector4 clip = sv.panel.finalClipRegion;
        return new Vector3(clip.x, clip.y, 0f);
    }

    void CenterOn(Transform target, UIScrollView sv, Vector3 center)
    {
        if (target == null) return;
        mCenteredObject = target.gameObject;
        Vector3 offset = sv.transform.InverseTransformPoint(target.position) - center;
        if (sv.movement == UIScrollView.Movement.Horizontal) offset.y = 0f;
        else if (sv.movement == UIScrollView.Movement.Vertical) offset.x = 0f;
        offset.z = 0f;
        sv.MoveRelative(-offset);
        if (onCenter != null) onCenter(mCenteredObject);
        if (onFinished != null) onFinished();
    }
}

public class UIWrapContent : MonoBehaviour
{
    public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

    public int itemSize = 100;
    public bool cullContent = true;
    public int minIndex = 0;
    public int maxIndex = 0;
    public bool hideInactive = false;
    public OnInitializeItem onInitializeItem;

    protected Transform mTrans;
    protected UIPanel mPanel;
    protected UIScrollView mScroll;
    protected bool mHorizontal = false;
    protected List<Transform> mChildren = new List<Transform>();

    protected virtual void Start()
    {
        SortBasedOnScrollMovement();
        WrapContent();
    }

    protected virtual void LateUpdate() { WrapContent(); }

    protected bool CacheScrollView()
    {
        mTrans = transform;
        mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
        mScroll = mPanel != null ? mPanel.GetComponent<UIScrollView>() : null;
        if (mScroll == null) return false;
        mHorizontal = mScroll.movement == UIScrollView.Movement.Horizontal;
        return true;
    }

    public virtual void SortBasedOnScrollMovement()
    {
        if (!CacheScrollView()) return;
        CollectChildren();
        if (mHorizontal) mChildren.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
        else mChildren.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
        ResetChildPositions();
    }

    public virtual void SortAlphabetically()
    {
        if (!CacheScrollView()) return;
        CollectChildren();
        mChildren.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        ResetChildPositions();
    }

    void CollectChildren()
    {
        mChildren.Clear();
        for (int i = 0; i < mTrans.childCount; ++i)
        {
            Transform t = mTrans.GetChild(i);
            if (!hideInactive || t.gameObject.activeInHierarchy) mChildren.Add(t);
        }
    }

    protected virtual void ResetChildPositions()
    {
        for (int i = 0; i < mChildren.Count; ++i)
        {
            Transform t = mChildren[i];
            t.localPosition = mHorizontal ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
            UpdateItem(t, i);
        }
    }

    /// <summary>Moves items that left the panel's view to the other end of the row and refreshes them with their new index.</summary>
    public virtual void WrapContent()
    {
        if (mPanel == null || mChildren.Count == 0) return;
        float extents = itemSize * mChildren.Count * 0.5f;
        Vector4 clip = mPanel.finalClipRegion;
        Vector3 center = mTrans.InverseTransformPoint(mPanel.transform.TransformPoint(new Vector3(clip.x, clip.y, 0f)));
        for (int i = 0; i < mChildren.Count; ++i)
        {
            Transform t = mChildren[i];
            Vector3 pos = t.localPosition;
            float distance = mHorizontal ? pos.x - center.x : pos.y - center.y;
            float shift = distance < -extents ? extents * 2f : distance > extents ? -extents * 2f : 0f;
            if (shift == 0f) continue;
            if (mHorizontal) pos.x += shift; else pos.y += shift;
            int realIndex = Mathf.RoundToInt(mHorizontal ? pos.x / itemSize : -pos.y / itemSize);
            if (minIndex == maxIndex || (minIndex <= realIndex && realIndex <= maxIndex))
            {
                t.localPosition = pos;
                UpdateItem(t, i);
            }
        }
    }

    protected virtual void UpdateItem(Transform item, int index)
    {
        if (onInitializeItem == null) return;
        int realIndex = mHorizontal ? Mathf.RoundToInt(item.localPosition.x / itemSize) : Mathf.RoundToInt(-item.localPosition.y / itemSize);
        onInitializeItem(item.gameObject, index, realIndex);
    }
}

/// <summary>Centres its object in the scroll view when it is clicked.</summary>
public class UICenterOnClick : MonoBehaviour
{
    void OnClick()
    {
        UICenterOnChild center = NGUITools.FindInParents<UICenterOnChild>(gameObject);
        if (center != null && center.enabled) center.CenterOn(transform);
    }
}
