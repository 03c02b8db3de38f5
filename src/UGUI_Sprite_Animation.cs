/*
 * Plays a frame-by-frame animation by stepping a SpriteRenderer through mSpriteNames at mFPS
 * frames per second from FixedUpdate. Play restarts playback and Stop freezes it. At each wrap
 * past the last sprite the finish callback fires, and the animation may then stop, deactivate its
 * object, or pause for a delay before resuming. OnDisable and OnEnable reset it and optionally
 * restart it around such pauses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UGUI_Sprite_Animation : MonoBehaviour
{
    public int m_iStartIndex;

    [Tooltip("Replay Delay Time")]
    [HideInInspector]
    [SerializeField]
    protected float m_fReplayDelayTime;

    [Tooltip("Replay On Enable Function")]
    [SerializeField]
    protected bool m_isReplayOnEnable;

    [Tooltip("Disable GameObject On End")]
    [SerializeField]
    protected bool m_isDisableOnEnd;

    [SerializeField]
    public SpriteRenderer mSprite;

    public int mFPS = 30;
    public bool mLoop = true;
    protected float mDelta;

    [Tooltip("Replay By StartIndex Function")]
    [SerializeField]
    protected bool m_isReplayByStartIndex = true;

    protected bool mActive = true;
    protected int mIndex;


    /// <summary>
    /// 連續撥放結束才會執行
    /// </summary>
    public Action m_OnFinish;


    /// <summary>
    /// Frames are stored in play order. Play, Stop(int) and FixedUpdate index this list directly,
    /// so every index used must be in range.
    /// </summary>
    public List<Sprite> mSpriteNames = new List<Sprite>();


    /// <summary>
    /// 獲取目前的影格
    /// </summary>
    /// <value>The get frame index.</value>
    public int GetFrameIndex
    {
        get { return mIndex; }
    }



    /// <summary>
    /// Play ani
    /// </summary>
    public void Play()
    {
        mActive = true;

        if (m_isReplayByStartIndex)
        {
            mIndex = m_iStartIndex;
        }
        else
        {
            mIndex = 0;
        }
        mDelta = 0f;
        mSprite.sprite = mSpriteNames[mIndex];
    }


    /// <summary>
    /// Stop ani
    /// </summary>
    public void Stop()
    {
        mActive = false;
    }


    /// <summary>
    /// Stop ani
    /// 停止在指定幀數
    /// </summary>
    public void Stop(int _iFrameIndex)
    {
        mActive = false;
        mSprite.sprite = mSpriteNames[_iFrameIndex];
    }


    void FixedUpdate()
    {
        if (mActive && mSpriteNames.Count > 1 && Application.isPlaying && mFPS > 0)
        {
            // Leftover time carries over between steps. At 30 FPS (rate 0.0333) with a 0.02 fixed
            // step, mDelta reaches 0.04, the frame advances and 0.0067 remains. At most one frame
            // advances per physics step.
            mDelta += Time.fixedDeltaTime;
            float rate = 1f / mFPS;

            if (rate < mDelta)
            {
                mDelta = (rate > 0f) ? mDelta - rate : 0f;

                // m_OnFinish fires at every wrap, even while looping.
                if (++mIndex >= mSpriteNames.Count)
                {
                    mIndex = 0;

                    //連續撥放結束觸發Action
                    if (m_OnFinish != null)
                        m_OnFinish();

                    //連續撥放結束，關閉腳本
                    if (!mLoop)
                    {
                        mActive = false;
                        if (m_isDisableOnEnd)
                        {
                            gameObject.SetActive(false);
                            return;
                        }
                    }

                    //撥放完畢需要delay段時間才可以進行重播
                    if (m_fReplayDelayTime > 0f)
                    {
                        // Disabling triggers OnDisable, which resets the index and timer. The
                        // coroutine re-enables the component after the delay, and OnEnable
                        // restarts playback through Play if m_isReplayOnEnable is set. Meanwhile
                        // the last frame stays shown.
                        this.enabled = false;
                        StartCoroutine(DelayReplay(m_fReplayDelayTime));
                        mSprite.sprite = mSpriteNames[mSpriteNames.Count - 1];
                        return;
                    }
                }

                // After a non-looping end the sprite shown before the wrap stays, so the animation
                // rests on its last frame.
                if (mActive)
                {
                    mSprite.sprite = mSpriteNames[mIndex];
                }
            }
        }
    }

    IEnumerator DelayReplay(float _fDelayTime)
    {
        yield return new WaitForSeconds(_fDelayTime);
        this.enabled = true;
    }

    void OnEnable()
    {
        if (m_isReplayOnEnable)
            Play();
    }

    void OnDisable()
    {
        mIndex = 0;
        mDelta = 0f;
    }
}
