// Stand-in for the NGUI library (UILabel, UIFont): keeps the text and style the game sets; the
// printed size is measured as fixed-advance glyphs (half the font size wide, one line per row).
using UnityEngine;

public class UILabel : UIWidget
{
    public enum Effect { None, Shadow, Outline, Outline8 }
    public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

    [SerializeField] string mText = "";
    [SerializeField] int mFontSize = 16;
    [SerializeField] UIFont mFont;
    [SerializeField] FontStyle mFontStyle = FontStyle.Normal;
    [SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
    [SerializeField] NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;
    [SerializeField] Effect mEffectStyle = Effect.None;
    [SerializeField] Color mEffectColor = Color.black;
    [SerializeField] bool mApplyGradient = false;
    [SerializeField] Color mGradientTop = Color.white;
    [SerializeField] Color mGradientBottom = new Color(0.7f, 0.7f, 0.7f);
    [SerializeField] int mSpacingX = 0;
    [SerializeField] bool mUseFloatSpacing = false;
    [SerializeField] int mMaxLineCount = 0;

    /// <summary>This game's copy of NGUI adds these: whether the label takes its text from the language tables, and under which ID.</summary>
    public bool IsMultLang = false;
    public string MultLangID = "";

    public string text
    {
        get { return mText; }
        set
        {
            string v = value ?? "";
            if (mText == v) return;
            mText = v;
            if (mOverflow == Overflow.ResizeFreely || mOverflow == Overflow.ResizeHeight) AssumeNaturalSize();
            MarkAsChanged();
        }
    }

    public int fontSize { get { return mFontSize; } set { mFontSize = Mathf.Clamp(value, 0, 256); MarkAsChanged(); } }
    public UIFont bitmapFont { get { return mFont; } set { mFont = value; MarkAsChanged(); } }
    public FontStyle fontStyle { get { return mFontStyle; } set { mFontStyle = value; MarkAsChanged(); } }
    public Overflow overflowMethod { get { return mOverflow; } set { mOverflow = value; MarkAsChanged(); } }
    public NGUIText.Alignment alignment { get { return mAlignment; } set { mAlignment = value; MarkAsChanged(); } }
    public Effect effectStyle { get { return mEffectStyle; } set { mEffectStyle = value; MarkAsChanged(); } }
    public Color effectColor { get { return mEffectColor; } set { mEffectColor = value; MarkAsChanged(); } }
    public bool applyGradient { get { return mApplyGradient; } set { mApplyGradient = value; MarkAsChanged(); } }
    public Color gradientTop { get { return mGradientTop; } set { mGradientTop = value; MarkAsChanged(); } }
    public Color gradientBottom { get { return mGradientBottom; } set { mGradientBottom = value; MarkAsChanged(); } }
    public int spacingX { get { return mSpacingX; } set { mSpacingX = value; MarkAsChanged(); } }
    public bool useFloatSpacing { get { return mUseFloatSpacing; } set { mUseFloatSpacing = value; MarkAsChanged(); } }
    public int maxLineCount { get { return mMaxLineCount; } set { mMaxLineCount = value; MarkAsChanged(); } }

    /// <summary>Size of the printed text, in pixels.</summary>
    public Vector2 printedSize
    {
        get
        {
            // Lines break only at '\n' here and glyph widths are never read. NGUI also wraps text
            // to the widget width under ClampContent and ResizeHeight. With useFloatSpacing the
            // spacing term here is zero, while NGUI uses its separate float spacing value.
            string[] lines = NGUIText.StripSymbols(mText).Split('\n');
            float sx = mUseFloatSpacing ? 0f : mSpacingX;
            int longest = 0;
            foreach (string l in lines) longest = Mathf.Max(longest, l.Length);
            int rows = mMaxLineCount > 0 ? Mathf.Min(lines.Length, mMaxLineCount) : lines.Length;
            return new Vector2(longest * (mFontSize * 0.5f + sx), rows * mFontSize);
        }
    }

    public void AssumeNaturalSize()
    {
        Vector2 s = printedSize;
        if (mOverflow != Overflow.ResizeHeight) mWidth = Mathf.Max(2, Mathf.CeilToInt(s.x));
        mHeight = Mathf.Max(2, Mathf.CeilToInt(s.y));
    }

    public override void MakePixelPerfect() { AssumeNaturalSize(); }
}

public class UIFont : MonoBehaviour
{
}
