// Stand-in for the NGUI library (UIRect, UIWidget, UIBasicSprite, UISprite, UITexture, UILabel):
// widgets keep the state the game sets (size, depth, colour, sprite, text); no rendering.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public abstract float alpha { get; set; }

    public virtual void ResetAnchors() { }
    public virtual void UpdateAnchors() { }
    public void ResetAndUpdateAnchors() { ResetAnchors(); UpdateAnchors(); }
    /// <summary>
    /// Ignored here; NGUI anchors the widget's four sides to the target.
    /// </summary>
    public virtual void SetAnchor(GameObject go) { }
    public virtual void SetAnchor(Transform t) { SetAnchor(t != null ? t.gameObject : null); }
}

public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth = 0;
    public bool autoResizeBoxCollider = false;
    public UIDrawCall drawCall;

    public virtual Color color { get { return mColor; } set { mColor = value; MarkAsChanged(); } }
    public override float alpha { get { return mColor.a; } set { mColor.a = value; MarkAsChanged(); } }
    public Pivot pivot { get { return mPivot; } set { mPivot = value; MarkAsChanged(); } }
    /// <summary>
    /// Only stored here; NGUI also has the panel re-sort its draw calls.
    /// </summary>
    public int depth { get { return mDepth; } set { mDepth = value; } }
    public virtual int width { get { return mWidth; } set { mWidth = Mathf.Max(value, 2); ResizeColliderIfAuto(); MarkAsChanged(); } }
    public virtual int height { get { return mHeight; } set { mHeight = Mathf.Max(value, 2); ResizeColliderIfAuto(); MarkAsChanged(); } }
    public Vector2 localSize { get { return new Vector2(width, height); } }
    public bool isVisible { get { return enabled && gameObject.activeInHierarchy && mColor.a > 0.001f; } }
    internal Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(mPivot); } }

    /// <summary>Corners in the widget's own space: bottom-left, top-left, top-right, bottom-right.</summary>
    internal Vector3[] localCorners
    {
        get
        {
            Vector2 po = pivotOffset;
            float x0 = -po.x * width, y0 = -po.y * height, x1 = x0 + width, y1 = y0 + height;
            return new[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
        }
    }

    /// <summary>
    /// Empty in this stub, so nothing is marked for a rebuild; NGUI flags the widget so that its
    /// panel refills the geometry.
    /// </summary>
    public virtual void MarkAsChanged() { }

    /// <summary>This game's copy of NGUI adds it: brings the widget up to date at once.</summary>
    public void MonoUpdate() { MarkAsChanged(); }
    /// <summary>
    /// Empty here; NGUI's widget version rounds the local position to whole pixels.
    /// </summary>
    public virtual void MakePixelPerfect() { }

    void ResizeColliderIfAuto() { if (autoResizeBoxCollider) ResizeCollider(); }

    public void ResizeCollider()
    {
        BoxCollider box = GetComponent<BoxCollider>();
        if (box == null) return;
        Vector3[] c = localCorners;
        box.center = (c[0] + c[2]) * 0.5f;
        box.size = new Vector3(width, height, box.size.z);
    }
}

public abstract class UIBasicSprite : UIWidget
{
    public enum Type { Simple, Sliced, Tiled, Filled, Advanced }
    public enum Flip { Nothing, Horizontally, Vertically, Both }

    [SerializeField] protected Type mType = Type.Simple;
    [SerializeField] protected float mFillAmount = 1f;
    [SerializeField] protected Flip mFlip = Flip.Nothing;

    public virtual Type type { get { return mType; } set { mType = value; MarkAsChanged(); } }
    public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); MarkAsChanged(); } }
    public Flip flip { get { return mFlip; } set { mFlip = value; MarkAsChanged(); } }
}

public class UISprite : UIBasicSprite
{
    [SerializeField] UIAtlas mAtlas;
    [SerializeField] string mSpriteName;

    public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; MarkAsChanged(); } }
    public string spriteName { get { return mSpriteName; } set { mSpriteName = value; MarkAsChanged(); } }

    public UISpriteData GetAtlasSprite() { return mAtlas != null && !string.IsNullOrEmpty(mSpriteName) ? mAtlas.GetSprite(mSpriteName) : null; }

    /// <summary>
    /// Every sprite type takes the atlas size here; NGUI does so only for Simple and Filled
    /// sprites, or for sprites with no border.
    /// </summary>
    public override void MakePixelPerfect()
    {
        UISpriteData sp = GetAtlasSprite();
        if (sp == null) return;
        width = sp.width + sp.paddingLeft + sp.paddingRight;
        height = sp.height + sp.paddingTop + sp.paddingBottom;
    }

    /// <summary>This game's copy of NGUI adds it: sizes the sprite to its atlas pixels and leaves the transform's scale as it is.</summary>
    public void MakePixelPerfectButNotScale() { MakePixelPerfect(); }
}

/// <summary>The NGUI 2 name of a filled sprite.</summary>
public class UIFilledSprite : UISprite
{
    public override Type type { get { return Type.Filled; } set { } }
}

/// <summary>The NGUI 2 name of a sliced sprite.</summary>
public class UISlicedSprite : UISprite
{
    public override Type type { get { return Type.Sliced; } set { } }
}

public class UITexture : UIBasicSprite
{
    [SerializeField] Texture mTexture;
    [SerializeField] Material mMat;

    public Texture mainTexture { get { return mTexture ?? (mMat != null ? mMat.mainTexture : null); } set { mTexture = value; MarkAsChanged(); } }
    public Material material { get { return mMat; } set { mMat = value; MarkAsChanged(); } }

    public override void MakePixelPerfect()
    {
        Texture tex = mainTexture;
        if (tex == null) return;
        width = tex.width;
        height = tex.height;
    }
}
