using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Frame animation of the UISprite on its object, through the atlas sprites whose names start with
/// namePrefix (in name order). Once plays the frames one time; Loop repeats them loop times (0: for
/// ever); PingPong runs them back and forth. At the end the component disables itself, hides the
/// sprite or shows the first frame as asked, and sends callWhenFinished to eventReceiver.
/// </summary>
[RequireComponent(typeof(UISprite))]
public class UISpriteAnimationPlus : MonoBehaviour
{
    public int framesPerSecond = 30;
    public UITweener.Style style = UITweener.Style.Loop;
    /// <summary>Passes to play with Style.Loop or PingPong; 0 or less repeats for ever.</summary>
    public int loop = 0;
    public bool hideWhenEnd = false;
    public bool showFirstSpriteWhenEnd = false;
    public GameObject eventReceiver;
    public string callWhenFinished;

    [SerializeField]
    private string mPrefix = string.Empty;

    private UISprite mSprite;
    private List<string> mSpriteNames = new List<string>();
    private float mDelta = 0f;
    private int mIndex = 0;
    private int mStep = 1;
    private int mLoopCount = 0;
    private bool mPaused = false;

    public string namePrefix
    {
        get { return mPrefix; }
        set
        {
            if (mPrefix != value)
            {
                mPrefix = value;
                RebuildSpriteList();
            }
        }
    }

    private void Start()
    {
        RebuildSpriteList();
    }

    private void Update()
    {
        if (mPaused || framesPerSecond <= 0)
        {
            return;
        }
        if (mSpriteNames.Count == 0)
        {
            RebuildSpriteList();
            if (mSpriteNames.Count == 0)
            {
                return;
            }
        }

        mDelta += Time.deltaTime;
        float _Rate = 1f / framesPerSecond;
        while (enabled && !mPaused && mDelta >= _Rate)
        {
            mDelta -= _Rate;
            NextFrame();
        }
    }

    private void NextFrame()
    {
        int _Next = mIndex + mStep;
        if (_Next >= 0 && _Next < mSpriteNames.Count)
        {
            mIndex = _Next;
            ShowFrame();
            return;
        }

        if (style == UITweener.Style.Once)
        {
            Finish();
            return;
        }
        if (style == UITweener.Style.PingPong && mStep > 0 && mSpriteNames.Count > 1)
        {
            mStep = -1;
            mIndex += mStep;
            ShowFrame();
            return;
        }

        ++mLoopCount;
        if (loop > 0 && mLoopCount >= loop)
        {
            Finish();
            return;
        }
        mStep = 1;
        mIndex = style == UITweener.Style.PingPong ? Mathf.Min(1, mSpriteNames.Count - 1) : 0;
        ShowFrame();
    }

    private void Finish()
    {
        if (showFirstSpriteWhenEnd)
        {
            mIndex = 0;
            ShowFrame();
        }
        if (hideWhenEnd)
        {
            ShowSprite(false);
        }
        enabled = false;
        if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
        {
            eventReceiver.SendMessage(callWhenFinished, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void ShowFrame()
    {
        if (mSprite == null || mIndex < 0 || mIndex >= mSpriteNames.Count)
        {
            return;
        }
        mSprite.spriteName = mSpriteNames[mIndex];
        mSprite.MakePixelPerfect();
    }

    public void RebuildSpriteList()
    {
        if (mSprite == null)
        {
            mSprite = GetComponent<UISprite>();
        }
        mSpriteNames.Clear();
        if (mSprite != null && mSprite.atlas != null)
        {
            foreach (UISpriteData _Data in mSprite.atlas.spriteList)
            {
                if (string.IsNullOrEmpty(mPrefix) || _Data.name.StartsWith(mPrefix))
                {
                    mSpriteNames.Add(_Data.name);
                }
            }
            mSpriteNames.Sort(string.CompareOrdinal);
        }
    }

    /// <summary>Plays on (from the first frame when IsReset) and enables the component.</summary>
    public void PlaySpriteAnim(bool IsReset = false)
    {
        if (IsReset)
        {
            ResetSpriteAnim();
        }
        mPaused = false;
        enabled = true;
    }

    public void PauseSpriteAnim()
    {
        mPaused = true;
    }

    /// <summary>Back to the first frame with the loop count cleared; playing or paused stays as it was.</summary>
    public void ResetSpriteAnim()
    {
        RebuildSpriteList();
        mDelta = 0f;
        mIndex = 0;
        mStep = 1;
        mLoopCount = 0;
        ShowFrame();
    }

    /// <summary>The older name of ResetSpriteAnim.</summary>
    public void Reset()
    {
        ResetSpriteAnim();
    }

    public void ShowSprite(bool IsShow)
    {
        if (mSprite == null)
        {
            mSprite = GetComponent<UISprite>();
        }
        if (mSprite != null)
        {
            mSprite.enabled = IsShow;
        }
    }
}
