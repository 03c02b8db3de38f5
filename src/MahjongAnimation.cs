/*
 * Builds the frame lists for a tile flip on an NGUI sprite animation. The forward list holds every
 * atlas sprite whose name starts with mFirstHalfPrefix, sorted by name, followed by the sorted
 * sprites that start with the selected entry of mLastHalfPrefix. The reverse list is that same
 * sequence backwards. InitSpriteList chooses the last-half entry and rebuilds both lists;
 * PlayForward and PlayReverse swap the base class's frame list before playing. SetFaceDown and
 * SetFaceUp jump straight to the first or last forward frame without animating.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UISprite))]
public class MahjongAnimation : UISpriteAnimation
{
    /// <summary>
    /// Frame rate, copied into the base mFPS at Start.
    /// </summary>
    public int m_FPS;

    public string mFirstHalfPrefix;
    /// <summary>
    /// Indexed by m_iLastHalfIdx; an index at or past the array length adds no second-half frames.
    /// </summary>
    public string[] mLastHalfPrefix;
    private List<string> mPlayForwardSpriteNames = new List<string>();
    private List<string> mPlayReverseSpriteNames = new List<string>();

    public int m_iLastHalfIdx;

    /// <summary>
    /// Rebuilds with the current m_iLastHalfIdx, so an index set in the inspector takes effect
    /// before any InitSpriteList call; the animation stays non-looping and inactive until a play
    /// call.
    /// </summary>
    protected override void Start()
    {
        mFPS = m_FPS;
        mLoop = false;
        mActive = false;

        MergeSpriteList();
    }

    public void InitSpriteList(int _lastHalfIdx)
    {
        m_iLastHalfIdx = _lastHalfIdx;
        MergeSpriteList();
    }

    public void PlayForward()
    {
        // Assigns the list itself, so a later MergeSpriteList, which clears and refills it, also
        // changes the frames the base class is playing.
        mSpriteNames = mPlayForwardSpriteNames;
        Play();
    }

    public void PlayReverse()
    {
        mSpriteNames = mPlayReverseSpriteNames;
        Play();
    }

    public void SetFaceDown()
    {
        if (mSprite == null)
            mSprite = GetComponent<UISprite>();

        // An empty list (no atlas or no matching names) leaves the sprite as it is.
        if (mPlayForwardSpriteNames != null && mPlayForwardSpriteNames.Count != 0)
        {
            mSprite.spriteName = mPlayForwardSpriteNames[0];
        }
    }

    public void SetFaceUp()
    {
        if (mSprite == null)
            mSprite = GetComponent<UISprite>();

        if (mPlayForwardSpriteNames != null && mPlayForwardSpriteNames.Count != 0)
        {
            mSprite.spriteName = mPlayForwardSpriteNames[mPlayForwardSpriteNames.Count - 1];
        }
    }

    //----------------------------------------------------------
    // Helper function.
    //----------------------------------------------------------

    private void MergeSpriteList()
    {
        if (mSprite == null)
            mSprite = GetComponent<UISprite>();

        // Clearing both lists first makes each rebuild replace the old frames instead of appending
        // to them.
        mPlayForwardSpriteNames.Clear();
        mPlayReverseSpriteNames.Clear();

        if (mSprite != null && mSprite.atlas != null)
        {
            List<UISpriteData> sprites = mSprite.atlas.spriteList;

            // 搜尋符合名稱的第一段圖片。
            for (int i = 0, imax = sprites.Count; i < imax; ++i)
            {
                UISpriteData sprite = sprites[i];

                // A null or empty prefix matches every sprite in the atlas.
                if (string.IsNullOrEmpty(mFirstHalfPrefix) || sprite.name.StartsWith(mFirstHalfPrefix))
                {
                    mPlayForwardSpriteNames.Add(sprite.name);
                }
            }
            // Text sort puts numbered frames in order, e.g. prefix01 before prefix02; without zero
            // padding, prefix10 would sort before prefix2.
            mPlayForwardSpriteNames.Sort();

            // 搜尋符合名稱的第二段圖片。
            if (m_iLastHalfIdx < mLastHalfPrefix.Length)
            {
                List<string> tempList = new List<string>();
                for (int i = 0, imax = sprites.Count; i < imax; ++i)
                {
                    UISpriteData sprite = sprites[i];

                    if (string.IsNullOrEmpty(mLastHalfPrefix[m_iLastHalfIdx]) || sprite.name.StartsWith(mLastHalfPrefix[m_iLastHalfIdx]))
                    {
                        tempList.Add(sprite.name);
                    }
                }
                tempList.Sort();

                // Second-half frames go after the first-half ones, so forward play runs the first
                // prefix's frames and then the chosen suit's frames.
                for (int i = 0; i < tempList.Count; i++)
                {
                    mPlayForwardSpriteNames.Add(tempList[i]);
                }
            }
        }

        mSpriteNames = mPlayForwardSpriteNames;

        // Example: forward [a1, a2, b1] gives reverse [b1, a2, a1].
        for (int i = 0; i < mPlayForwardSpriteNames.Count; i++)
        {
            mPlayReverseSpriteNames.Add(mPlayForwardSpriteNames[mPlayForwardSpriteNames.Count - i - 1]);
        }

        // A start index of zero or less, or one past the last frame, leaves mIndex unchanged.
        if (m_iStartIndex > 0 && m_iStartIndex < mSpriteNames.Count)
        {
            mIndex = m_iStartIndex;
        }
    }
}
