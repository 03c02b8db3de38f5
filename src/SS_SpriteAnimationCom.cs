/*
 * Plays a frame-by-frame sprite animation on a SpriteRenderer. RebuildSpriteList builds one flat
 * list of array positions: first the one-shot PreOnceFrames entries, then the LoopFrames entries,
 * optionally filtered by a name prefix. Update steps through a range of that list at a fixed frame
 * rate, forward or backward. At the end, whenPlayEnd either stops the animation or restarts it
 * past the one-shot part, optionally after a delay, then runs the finish callback. Playing state
 * is the component's enabled flag, so Play, Pause and disabling the component are the same switch.
 */
using System.Collections.Generic;
using UnityEngine;

public class SS_SpriteAnimationCom : MonoBehaviour
{
    //循環撥放時，播放結束到重新播放，效果器不會重置，所以間隔延遲必須自己再計時
    public float m_fLoopDelayTime = 0;
    /// <summary>
    /// Set by whenPlayEnd; while true, Update only accumulates m_fNowDelay and holds the current
    /// frame.
    /// </summary>
    private bool m_bWaitDelay = false;
    private float m_fNowDelay = 0;

    public bool m_bHideWhenEnd = false;//動畫撥放完時關掉GameObject
    public Sprite[] PreOnceFrames = null;
    public Sprite[] LoopFrames = null;

    [HideInInspector]
    public SpriteRenderer mUnitySprite = null;
    [HideInInspector]
    public Transform mTrans = null;

    public delegate void cbFunc();

    [SerializeField]
    protected int framerate = 20;
    public bool ignoreTimeScale = true;
    public bool loop = true;

    public string m_Prefix = string.Empty;
    /// <summary>
    /// Positions into PreOnceFrames for the first m_iPreOnceCount entries and into LoopFrames for
    /// the rest.
    /// </summary>
    protected List<int> m_vecSpriteNum = new List<int>();

    private int mIndex = 0;
    /// <summary>
    /// Time at which the next frame is due, on the same clock Update uses.
    /// </summary>
    private float mUpdate = 0f;
    // Number of list entries that hold PreOnceFrames positions.
    private int m_iPreOnceCount = 0;

    private cbFunc m_callback = null;

    /// <summary>
    /// Play range given as entries of m_vecSpriteNum; both zero means the whole list, and a start
    /// above the end plays backward.
    /// </summary>
    public int m_iStartIndex = 0;
    public int m_iEndIndex = 0;

    public bool isPlaying
    {
        get { return enabled; }
    }

    public int framesPerSecond
    {
        get { return framerate; }
        set { framerate = value; }
    }

    public cbFunc callWhenFinished
    {
        get { return m_callback; }
        set { m_callback = value; }
    }

    /// <summary>
    /// Changing the prefix resets the range to the whole list and rebuilds the entry list at once.
    /// </summary>
    public string namePrefix
    {
        get { return m_Prefix; }
        set
        {
            if (m_Prefix != value)
            {
                m_Prefix = value;
                m_iStartIndex = 0;
                m_iEndIndex = 0;
                RebuildSpriteList();
            }
        }
    }


    public void Pause()
    {
        enabled = false;
    }

    public void Play()
    {
        enabled = true;
    }

    public void ResetToBeginning(bool bClearCb = false)
    {
        // The due time is left as it was, so the next step happens once the previously scheduled
        // time has passed.
        mIndex = m_iStartIndex;
        m_bWaitDelay = false;
        m_fNowDelay = 0;
        if (bClearCb)
        {
            m_callback = null;
        }
        if (PreOnceFrames != null && mIndex < m_iPreOnceCount)
        {
            // Shows the first frame at once, from the array its list entry belongs to. The frame
            // list must already be built in Awake.
            mUnitySprite.sprite = PreOnceFrames[m_vecSpriteNum[mIndex]];
        }
        else if (LoopFrames != null && LoopFrames.Length > 0)
        {
            mUnitySprite.sprite = LoopFrames[m_vecSpriteNum[mIndex]];
        }
    }

    public void ResetToBeginningAndPlay(bool bClearCb = false)
    {
        ResetToBeginning(bClearCb);
        enabled = true;
    }

    void Awake()
    {
        if (mUnitySprite == null)
        {
            mUnitySprite = GetComponent<SpriteRenderer>();
            if (mUnitySprite == null)
            {
                // Without a SpriteRenderer the component turns itself off and skips building the
                // frame list.
                enabled = false;
                return;
            }
        }

        RebuildSpriteList();

        if (mTrans == null)
        {
            mTrans = transform;
            if (mTrans == null)
            {
                Debug.LogError("No transform");
            }
        }

        mIndex = m_iStartIndex;
    }

    public void SortFrameByName() {
        // Sorts both frame arrays in place by sprite name, logging each name in the new order.
        System.Array.Sort(LoopFrames, (x, y) => { return x.name.CompareTo(y.name); });
        for (int i = 0, count = LoopFrames.Length; i < count; i++)
        {
            Debug.Log( LoopFrames[i].name, Debug.PrintLevel.all);
        }

        System.Array.Sort(PreOnceFrames, (x, y) => { return x.name.CompareTo(y.name); });
        for (int i = 0, count = PreOnceFrames.Length; i < count; i++)
        {
            Debug.Log( PreOnceFrames[i].name, Debug.PrintLevel.all);
        }
    }

    void Start()
    {
    }


    // Update is called once per frame
    void Update()
    {
        if ((PreOnceFrames == null && LoopFrames == null) || ((LoopFrames.Length == 0) && (PreOnceFrames.Length == 0)))
        {
            enabled = false;
            return;
        }
        // A single entry never advances, and a zero or negative frame rate freezes the current
        // frame.
        if (framerate > 0 && m_vecSpriteNum.Count > 1)
        {
            // With ignoreTimeScale, timing uses real time, so slowing or pausing via
            // Time.timeScale does not affect the animation.
            float realTime = ignoreTimeScale ? Time.realtimeSinceStartup : Time.time;
            if (m_bWaitDelay)
            {
                float deltaTime = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                m_fNowDelay += deltaTime;
                if (m_fNowDelay > m_fLoopDelayTime)
                {
                    m_bWaitDelay = false;
                }
            }
            else if (mUpdate < realTime)
            {
                mUpdate = realTime;
                if (m_iStartIndex < 0)
                {
                    m_iStartIndex = 0;
                }
                if (m_iEndIndex < 0)
                {
                    m_iEndIndex = 0;
                }

                if (m_iStartIndex == 0 && m_iEndIndex == 0)
                {
                    // The range is filled in on the first due frame; for example, 4 one-shot and 6
                    // loop entries give an end of 9.
                    m_iEndIndex = m_vecSpriteNum.Count - 1;
                }

                if (m_iStartIndex <= m_iEndIndex)
                {
                    // Stepping past the end calls whenPlayEnd, which moves mIndex back before
                    // UpdateSprite reads it, so the index never leaves the range here.
                    if (++mIndex > m_iEndIndex)
                    {
                        whenPlayEnd();
                    }
                }
                else
                {
                    if (--mIndex < m_iEndIndex)
                    {
                        whenPlayEnd();
                    }
                }

                // After a non-looping finish the component is disabled, so the last frame drawn
                // stays on screen.
                if (enabled)
                {
                    UpdateSprite();
                }
            }//~ if time
        }//~ if framerate
    }

    protected void whenPlayEnd()
    {
        mIndex = m_iStartIndex;
        if (!loop)
        {
            enabled = false;

            if (m_bHideWhenEnd)
            {
                gameObject.SetActive(false);
            }
        }
        else
        {
            // Looping resumes after the one-shot frames, kept within the play range. For example,
            // with 3 one-shot and 5 loop frames, playback restarts at entry 3. A backward range,
            // or one without loop entries, restarts at its start.
            if (m_iStartIndex <= m_iEndIndex && m_iPreOnceCount <= m_iEndIndex)
            {
                mIndex = Mathf.Max(m_iPreOnceCount, m_iStartIndex);
            }
        }

        // The restart frame drawn later in this same Update is then held for about
        // m_fLoopDelayTime before stepping resumes.
        if (m_fLoopDelayTime > 0)
        {
            m_bWaitDelay = true;
            m_fNowDelay = 0;
        }

        // The callback runs on every finish, looping or not, after the state above is settled.
        if (m_callback != null)
        {
            m_callback();
        }
    }

    public virtual void RebuildSpriteList()
    {
        if (m_vecSpriteNum == null)
        {
            m_vecSpriteNum = new List<int>();
        }
        m_vecSpriteNum.Clear();

        //前搖
        if (PreOnceFrames != null && PreOnceFrames.Length > 0)
        {
            for (int i = 0; i < PreOnceFrames.Length; ++i)
            {
                // An empty prefix keeps every frame; otherwise only sprites whose names start with
                // it are kept.
                if ((string.IsNullOrEmpty(m_Prefix) || PreOnceFrames[i].name.StartsWith(m_Prefix)))
                {
                    m_vecSpriteNum.Add(i);
                }
            }
        }
        // Everything added so far is one-shot, which sets the boundary between the two arrays.
        m_iPreOnceCount = m_vecSpriteNum.Count;

        if (m_vecSpriteNum != null && LoopFrames.Length > 0)
        {
            for (int i = 0; i < LoopFrames.Length; ++i)
            {
                if ((string.IsNullOrEmpty(m_Prefix) || LoopFrames[i].name.StartsWith(m_Prefix)))
                {
                    m_vecSpriteNum.Add(i);
                }
            }
        }
    }

    void UpdateSprite()
    {
        if (mUnitySprite == null)
        {
            mUnitySprite = GetComponent<SpriteRenderer>();
            //如果new一個的話遊戲卡頓且container會爆掉
            if (mUnitySprite == null)
            {
                enabled = false;
                return;
            }
        }

        float realTime = ignoreTimeScale ? Time.realtimeSinceStartup : Time.time;
        if (framerate != 0)
        {
            // At 20 frames per second the next frame is due 1 / 20 = 0.05 s later.
            mUpdate = realTime + Mathf.Abs(1f / framerate);
        }

        if (mUnitySprite != null)
        {
            // Entries below the one-shot entry count come from the one-shot array. All later
            // entries come from LoopFrames.
            if (PreOnceFrames != null && mIndex < m_iPreOnceCount)
            {
                mUnitySprite.sprite = PreOnceFrames[m_vecSpriteNum[mIndex]];
            }
            else
            {
                mUnitySprite.sprite = LoopFrames[m_vecSpriteNum[mIndex]];
            }
            
        }
    }

    void OnDestroy()
    {
        LoopFrames = null;
        PreOnceFrames = null;
        mUnitySprite = null;
        mTrans = null;
        callWhenFinished = null;
        m_vecSpriteNum = null;
    }
}
