// Stand-in for the NGUI library (UITweener and the Tween* components): each tween is a
// MonoBehaviour that advances on the engine's clock in Update (scaled or unscaled time, as
// ignoreTimeScale says), applies its value and, when a one-shot run ends, disables itself and
// fires onFinished and the old eventReceiver/callWhenFinished message.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut, EaseInCubic, EaseInExpo }
    public enum Style { Once, Loop, PingPong }

    public static UITweener current;

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
    public bool ignoreTimeScale = true;
    public float delay = 0f;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    public GameObject eventReceiver;
    public string callWhenFinished;

    bool mStarted = false;
    float mStartTime = 0f;
    float mDuration = 0f;
    float mAmountPerDelta = 1000f;
    float mFactor = 0f;
    List<EventDelegate> mTemp = null;

    float amountPerDelta
    {
        get
        {
            if (duration == 0f) return 1000f;
            if (mDuration != duration)
            {
                mDuration = duration;
                mAmountPerDelta = Mathf.Abs(1f / duration) * Mathf.Sign(mAmountPerDelta);
            }
            return mAmountPerDelta;
        }
    }

    public float tweenFactor { get { return mFactor; } set { mFactor = Mathf.Clamp01(value); } }

    /// <summary>The older name of ResetToBeginning.</summary>
    public void Reset() { ResetToBeginning(); }

    protected virtual void Start() { DoUpdate(); }

    protected virtual void Update() { DoUpdate(); }

    void DoUpdate()
    {
        // The tween is always driven from Update here. NGUI also offers useFixedUpdate, which
        // steps in FixedUpdate on scaled time.
        float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        float time = ignoreTimeScale ? Time.unscaledTime : Time.time;

        if (!mStarted)
        {
            delta = 0;
            mStarted = true;
            mStartTime = time + delay;
        }
        if (time < mStartTime) return;

        mFactor += (duration == 0f) ? 1f : amountPerDelta * delta;

        if (style == Style.Loop)
        {
            if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
        }
        else if (style == Style.PingPong)
        {
            if (mFactor > 1f)
            {
                mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
                mAmountPerDelta = -mAmountPerDelta;
            }
            else if (mFactor < 0f)
            {
                mFactor = -mFactor;
                mFactor -= Mathf.Floor(mFactor);
                mAmountPerDelta = -mAmountPerDelta;
            }
        }

        if ((style == Style.Once) && (duration == 0f || mFactor > 1f || mFactor < 0f))
        {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor, true);
            enabled = false;

            if (current != this)
            {
                UITweener before = current;
                current = this;
                if (onFinished != null)
                {
                    mTemp = onFinished;
                    onFinished = new List<EventDelegate>();
                    EventDelegate.Execute(mTemp);
                    for (int i = 0; i < mTemp.Count; ++i)
                    {
                        EventDelegate ed = mTemp[i];
                        if (ed != null && !ed.oneShot) EventDelegate.Add(onFinished, ed, ed.oneShot);
                    }
                    mTemp = null;
                }
                if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
                    eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
                current = before;
            }
        }
        else Sample(mFactor, false);
    }

    public void AddOnFinished(EventDelegate.Callback del) { EventDelegate.Add(onFinished, del); }
    public void AddOnFinished(EventDelegate del) { EventDelegate.Add(onFinished, del); }

    public void RemoveOnFinished(EventDelegate del)
    {
        if (onFinished != null) onFinished.Remove(del);
        if (mTemp != null) mTemp.Remove(del);
    }

    protected virtual void OnDisable() { mStarted = false; }

    public void Sample(float factor, bool isFinished)
    {
        float val = Mathf.Clamp01(factor);
        // NGUI's steeperCurves flag, which squares the eased value, has no counterpart here, so
        // the easing is always the plain curve.
        switch (method)
        {
            case Method.EaseIn:
                val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
                break;
            case Method.EaseOut:
                val = Mathf.Sin(0.5f * Mathf.PI * val);
                break;
            case Method.EaseInOut:
                val = val - Mathf.Sin(val * 2f * Mathf.PI) / (2f * Mathf.PI);
                break;
            case Method.BounceIn: val = BounceLogic(val); break;
            case Method.BounceOut: val = 1f - BounceLogic(1f - val); break;
            case Method.EaseInCubic: val = val * val * val; break;
            case Method.EaseInExpo: val = val == 0f ? 0f : Mathf.Pow(2f, 10f * (val - 1f)); break;
        }
        OnUpdate(animationCurve != null ? animationCurve.Evaluate(val) : val, isFinished);
    }

    float BounceLogic(float val)
    {
        if (val < 0.363636f) val = 7.5685f * val * val;
        else if (val < 0.727272f) val = 7.5625f * (val -= 0.545454f) * val + 0.75f;
        else if (val < 0.909090f) val = 7.5625f * (val -= 0.818181f) * val + 0.9375f;
        else val = 7.5625f * (val -= 0.9545454f) * val + 0.984375f;
        return val;
    }

    public void Play() { Play(true); }
    public void PlayForward() { Play(true); }
    public void PlayReverse() { Play(false); }

    public virtual void Play(bool forward)
    {
        mAmountPerDelta = Mathf.Abs(amountPerDelta);
        if (!forward) mAmountPerDelta = -mAmountPerDelta;
        if (!enabled)
        {
            enabled = true;
            mStarted = false;
        }
        DoUpdate();
    }

    public void ResetToBeginning() { ResetToBeginning(true); }

    /// <summary>This game's copy of NGUI adds the flag: false rewinds without applying the start value now.</summary>
    public void ResetToBeginning(bool sample)
    {
        mStarted = false;
        mFactor = (amountPerDelta < 0f) ? 1f : 0f;
        if (sample) Sample(mFactor, false);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        // An existing component keeps its curve and its onFinished list. NGUI's Begin resets the
        // curve to the default on every call and clears onFinished, so earlier finish callbacks
        // can fire again here.
        T comp = go.GetComponent<T>();
        if (comp == null)
        {
            comp = go.AddComponent<T>();
            comp.animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
        }
        comp.mStarted = false;
        comp.mFactor = 0f;
        comp.duration = duration;
        comp.mDuration = duration;
        comp.delay = 0f;
        comp.mAmountPerDelta = duration > 0f ? Mathf.Abs(1f / duration) : 1000f;
        comp.style = Style.Once;
        comp.eventReceiver = null;
        comp.callWhenFinished = null;
        comp.enabled = true;
        return comp;
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    /// <summary>This game's copy of NGUI adds it: the alpha goes to every widget and panel under the object too.</summary>
    public bool isSetChildren = false;

    UIRect mRect;
    SpriteRenderer mSr;
    bool mCached;

    /// <summary>
    /// There is no material case here. NGUI's TweenAlpha fades the material of a plain Renderer
    /// before falling back to a child UIRect, so such an object gets a child widget or nothing.
    /// </summary>
    void Cache()
    {
        mCached = true;
        mRect = GetComponent<UIRect>();
        if (mRect == null) mSr = GetComponent<SpriteRenderer>();
        if (mRect == null && mSr == null) mRect = GetComponentInChildren<UIRect>();
    }

    public float value
    {
        get
        {
            if (!mCached) Cache();
            if (mRect != null) return mRect.alpha;
            return mSr != null ? mSr.color.a : 1f;
        }
        set
        {
            if (!mCached) Cache();
            if (isSetChildren) { foreach (UIRect r in GetComponentsInChildren<UIRect>(true)) r.alpha = value; }
            else if (mRect != null) mRect.alpha = value;
            else if (mSr != null) { Color c = mSr.color; c.a = value; mSr.color = c; }
        }
    }

    protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        comp.from = comp.value;
        comp.to = alpha;
        if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
        return comp;
    }

}

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    UIWidget mWidget;
    SpriteRenderer mSr;
    bool mCached;

    /// <summary>
    /// Only a UIWidget or SpriteRenderer is found here. NGUI's TweenColor also drives a Renderer's
    /// material colour or a Light's colour, which here are left alone, and the getter reports black
    /// for them.
    /// </summary>
    void Cache()
    {
        mCached = true;
        mWidget = GetComponent<UIWidget>();
        if (mWidget == null) mSr = GetComponent<SpriteRenderer>();
    }

    public Color value
    {
        get
        {
            if (!mCached) Cache();
            if (mWidget != null) return mWidget.color;
            return mSr != null ? mSr.color : Color.black;
        }
        set
        {
            if (!mCached) Cache();
            if (mWidget != null) mWidget.color = value;
            else if (mSr != null) mSr.color = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished) { value = Color.Lerp(from, to, factor); }

    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        TweenColor comp = Begin<TweenColor>(go, duration);
        comp.from = comp.value;
        comp.to = color;
        if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
        return comp;
    }

}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;
    public bool worldSpace = false;

    public Vector3 value
    {
        get { return worldSpace ? transform.position : transform.localPosition; }
        set { if (worldSpace) transform.position = value; else transform.localPosition = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos) { return Begin(go, duration, pos, false); }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos, bool worldSpace)
    {
        TweenPosition comp = Begin<TweenPosition>(go, duration);
        comp.worldSpace = worldSpace;
        comp.from = comp.value;
        comp.to = pos;
        if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
        return comp;
    }

}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = from * (1f - factor) + to * factor;
    }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale comp = Begin<TweenScale>(go, duration);
        comp.from = comp.value;
        comp.to = scale;
        if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
        return comp;
    }

}

public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Quaternion value { get { return transform.localRotation; } set { transform.localRotation = value; } }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Quaternion.Euler(new Vector3(Mathf.Lerp(from.x, to.x, factor), Mathf.Lerp(from.y, to.y, factor), Mathf.Lerp(from.z, to.z, factor)));
    }


}

public class TweenHeight : UITweener
{
    public int from = 100;
    public int to = 100;

    UIWidget mWidget;

    UIWidget cachedWidget { get { if (mWidget == null) mWidget = GetComponent<UIWidget>(); return mWidget; } }
    public int value { get { return cachedWidget.height; } set { cachedWidget.height = value; } }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Mathf.RoundToInt(from * (1f - factor) + to * factor);
    }


}

public class TweenVolume : UITweener
{
    [Range(0f, 1f)] public float from = 1f;
    [Range(0f, 1f)] public float to = 1f;

    AudioSource mSource;

    AudioSource audioSource { get { if (mSource == null) mSource = GetComponent<AudioSource>(); return mSource; } }
    public float value { get { return audioSource != null ? mSource.volume : 0f; } set { if (audioSource != null) mSource.volume = value; } }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = from * (1f - factor) + to * factor;
        if (audioSource != null) mSource.enabled = (mSource.volume > 0.01f);
    }

}

public class TweenFill : UITweener
{
    [Range(0f, 1f)] public float from = 1f;
    [Range(0f, 1f)] public float to = 1f;

    UIBasicSprite mSprite;

    public float value
    {
        get { if (mSprite == null) mSprite = GetComponent<UIBasicSprite>(); return mSprite != null ? mSprite.fillAmount : 0f; }
        set { if (mSprite == null) mSprite = GetComponent<UIBasicSprite>(); if (mSprite != null) mSprite.fillAmount = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }

}
