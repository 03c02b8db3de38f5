// Stand-in for the NGUI library (UISpriteAnimation, with the members this game's copy adds:
// m_iStartIndex, m_OnFinish, FrameIndex, GetFrameIndex): steps the sibling UISprite through the
// atlas sprites whose names start with namePrefix, on the engine's unscaled clock.
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UISprite))]
public class UISpriteAnimation : MonoBehaviour
{
    [SerializeField] protected int mFPS = 30;
    [SerializeField] protected string mPrefix = "";
    [SerializeField] protected bool mLoop = true;
    [SerializeField] protected bool mSnap = true;

    /// <summary>The frame a Play or a rebuild starts from.</summary>
    public int m_iStartIndex;

    /// <summary>Runs each time the last frame has been shown.</summary>
    public Action m_OnFinish;

    protected UISprite mSprite;
    protected float mDelta = 0f;
    protected int mIndex = 0;
    protected bool mActive = true;
    protected List<string> mSpriteNames = new List<string>();

    public int frames { get { return mSpriteNames.Count; } }
    public int framesPerSecond { get { return mFPS; } set { mFPS = value; } }
    public string namePrefix { get { return mPrefix; } set { if (mPrefix != value) { mPrefix = value; RebuildSpriteList(); } } }
    public bool loop { get { return mLoop; } set { mLoop = value; } }
    public bool isPlaying { get { return mActive; } }
    public int GetFrameIndex { get { return mIndex; } }

    public int FrameIndex
    {
        get { return mIndex; }
        set
        {
            mIndex = mSpriteNames.Count > 0 ? ((value % mSpriteNames.Count) + mSpriteNames.Count) % mSpriteNames.Count : 0;
            ShowFrame();
        }
    }

    protected virtual void Start() { RebuildSpriteList(); }

    protected virtual void Update()
    {
        if (!mActive || mSpriteNames.Count <= 1 || mFPS <= 0) return;
        mDelta += Time.unscaledDeltaTime;
        float rate = 1f / mFPS;
        // The loop catches up several frames in one Update after a long pause, where NGUI advances
        // at most one frame per Update. A finished non-looping run stays on its last index here,
        // while NGUI resets the index to 0.
        while (mActive && rate < mDelta)
        {
            mDelta = (rate > 0f) ? mDelta - rate : 0f;
            if (++mIndex >= mSpriteNames.Count)
            {
                mIndex = 0;
                if (!mLoop) { mIndex = mSpriteNames.Count - 1; mActive = false; }
                if (m_OnFinish != null) m_OnFinish();
            }
            ShowFrame();
        }
    }

    void ShowFrame()
    {
        if (mSprite == null || mIndex < 0 || mIndex >= mSpriteNames.Count) return;
        mSprite.spriteName = mSpriteNames[mIndex];
        if (mSnap) mSprite.MakePixelPerfect();
    }

    public void RebuildSpriteList()
    {
        if (mSprite == null) mSprite = GetComponent<UISprite>();
        mSpriteNames.Clear();
        if (mSprite != null && mSprite.atlas != null)
        {
            foreach (UISpriteData sd in mSprite.atlas.spriteList)
                if (string.IsNullOrEmpty(mPrefix) || sd.name.StartsWith(mPrefix)) mSpriteNames.Add(sd.name);
            mSpriteNames.Sort();
        }
        if (m_iStartIndex > 0 && m_iStartIndex < mSpriteNames.Count) mIndex = m_iStartIndex;
    }

    public void Play() { mActive = true; }

    public void Pause() { mActive = false; }

    public void Stop() { mActive = false; mIndex = 0; mDelta = 0f; }

    public void ResetToBeginning()
    {
        mActive = true;
        mIndex = m_iStartIndex > 0 && m_iStartIndex < mSpriteNames.Count ? m_iStartIndex : 0;
        mDelta = 0f;
        ShowFrame();
    }
}
