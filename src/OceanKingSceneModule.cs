/*
 * Drives the shared scene presentation: background switching with an optional cross-fade,
 * per-background music and particle effects, a bubble transition, camera shake, a queued server
 * broadcast bar and a multi-hit alarm. CheckAndChangeScene is the main entry and runs the
 * background, music, transition and particle steps in that order. Coroutines carry the timed work.
 * The fields m_bShow and IsMultiHitIng keep the broadcast loop and the multi-hit alarm from
 * running twice at once. Other code reaches the component through the static Instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class OceanKingSceneModule : MonoBehaviour {

    public SpriteRenderer       m_SpriteBG;
    public PlayerInfoManager    m_PlayerInfoManager;
    public OceanKing.OceanKing_AudioManager        m_AudioManager;
    public GameObject           m_UICamera;
    public GameObject           m_GameSceneCamera;
    public GameObject[]         m_BackgroundEffectPrefab;
    public GameObject           m_BubbleTransitionEffectPrefab;

    public bool isBubbleTransition = false; // Inspector to choose

    /// <summary>
    /// Background index last applied by CheckAndChangeScene; -1 after Start, so the first call with
    /// any index from 0 up goes through.
    /// </summary>
    private int iCurrentBgIndex;
    /// <summary>
    /// Sign of the current shake offset, flipped on every shake frame; as a field it keeps its sign
    /// from one shake to the next.
    /// </summary>
    private int shakingParam = -1;

    private GameObject m_BubbleTransitionEffectGO;
    private GameObject m_BackgroundEffectGO;
    private float BUBBLE_EFFECT_POS_Y = -600f;
    public  Sprite[]            Backgrounds;
    /// <summary>
    /// Index into Backgrounds currently shown, set by TriggerBackgroundTransition, which can also
    /// be called without CheckAndChangeScene.
    /// </summary>
    private int                 m_iNowUseBgIndex;
    private int                 m_iFadeOutBgIndex = -1;
    /// <summary>
    /// Copy of m_SpriteBG created on the first fade and reused for every later fade to hold the
    /// outgoing image.
    /// </summary>
    private SpriteRenderer m_Fadeout_Sprite = null;

    private GameObject[]        SceneAlarmPrefab;

    // Multi-Hit Alarm prefab and Bar
    public GameObject           m_ContentParent;
    public GameObject           m_ContentUILabel;
    private bool                m_bShow = false;
    /// <summary>
    /// Seconds each broadcast message occupies, including its 0.2 s scale-in and 0.2 s scale-out;
    /// AddServerBrocastMsg can change it, and the new value is kept for later messages.
    /// </summary>
    private float               m_fShowGapTime = 4f;
    /// <summary>
    /// Pending broadcast texts; 20 is only the initial capacity and the queue grows beyond it.
    /// </summary>
    private Queue<string>       m_BrocastMsgQueue = new Queue<string>(20);
    public GameObject[]         MultiHitAlarmPrefab;
    /// <summary>
    /// True while a multi-hit alarm plays; MultiHitAlarm ignores calls until it resets.
    /// </summary>
    public bool                 IsMultiHitIng{get;set;}

    private static OceanKingSceneModule _instance = null;
    public static OceanKingSceneModule Instance
    {
        get
        {
            if (_instance == null)
            {
                // When accessed before Start, this requires a GameObject at exactly this hierarchy
                // path that carries this component.
                _instance = GameObject.Find("/Managers/OceanKing_SceneModule").GetComponent<OceanKingSceneModule>();
            }
            return _instance;
        }
    }

    void OnDestroy()
    {
        m_BubbleTransitionEffectPrefab  = null;
        m_BackgroundEffectPrefab        = null;
        m_GameSceneCamera               = null;
        m_UICamera                      = null;
        m_PlayerInfoManager             = null;
        m_AudioManager                  = null; 
        _instance                       = null; 
    }

	// Use this for initialization
	void Start () {

        // Start claims the static reference, replacing whatever the lazy lookup found.
        _instance = this;

        if (m_SpriteBG == null)
        {
            Debug.LogError("[SceneModule] m_SpriteBG does not assign. Some function will not work correctly.");
        }

        if (m_PlayerInfoManager == null)
        {
            Debug.LogError("[SceneModule] m_PlayerInfoManager does not assign. Some function will not work correctly.");
        }

        if (m_AudioManager == null)
        {
            Debug.LogError("[SceneModule] m_AudioManager does not assign. Some function will not work correctly.");
        }

        if (m_UICamera == null)
        {
            Debug.LogError("[SceneModule] m_UICamera does not assign. Some function will not work correctly.");
        }

        if (m_GameSceneCamera == null)
        {
            Debug.LogError("[SceneModule] m_GameSceneCamera does not assign. The function of camera shaking will not work correctly.");
        }

        if (m_BackgroundEffectPrefab.Length == 0)
        {
            Debug.LogError("[SceneModule] m_BackgroundEffectPrefab does not assign. The function of scene effect will not work correctly.");
        }

        // -1 matches no valid index, so the next CheckAndChangeScene always switches.
        iCurrentBgIndex = -1;
        m_Fadeout_Sprite = null;
        IsMultiHitIng = false;
	}

    public bool CheckAndChangeScene(int bgIndex, bool isFadeEffect, bool isTriggerTransitionEffect)
    {
        // Repeating the current index does nothing and returns false; true means every step below
        // ran.
        if (iCurrentBgIndex == bgIndex)
        {
            return false;
        }

        TriggerBackgroundTransition(bgIndex, isFadeEffect);
        PlayBackgroundMusic(bgIndex);

        if (isTriggerTransitionEffect && isBubbleTransition)
        {
            TriggerTransitionEffect();
        }

        ShowBackgroundParticlesEffect(bgIndex);

        iCurrentBgIndex = bgIndex;

        return true;
    }

    public void TriggerBackgroundTransition(int bgIndex, bool isFadeEffect)
    {
        // Indices past the end log an error and leave the background unchanged.
        if (Backgrounds.Length <= bgIndex)
        {
            Debug.LogError("Background index over array range");
            return;
        }

        // For switch scene to do effect
        m_iFadeOutBgIndex = m_iNowUseBgIndex;
        m_iNowUseBgIndex = bgIndex;

        if (isFadeEffect)
        {
            if (m_Fadeout_Sprite == null)
            {
                // The copy takes the outgoing sprite and sits under the same parent at the same
                // position, one sorting order above. It fades from white to clear over 2 s while
                // m_SpriteBG fades from clear to white with the new sprite, which gives a
                // cross-fade.
                m_Fadeout_Sprite = Instantiate(m_SpriteBG) as SpriteRenderer;
            }

            m_Fadeout_Sprite.enabled = true;
            m_Fadeout_Sprite.sprite = m_SpriteBG.sprite;
            m_Fadeout_Sprite.transform.parent = m_SpriteBG.transform.parent;
            m_Fadeout_Sprite.transform.localPosition = m_SpriteBG.transform.localPosition;
            m_Fadeout_Sprite.sortingOrder = m_SpriteBG.sortingOrder + 1;
            m_Fadeout_Sprite.color = Color.white;
            TweenColor fadeOutColor = TweenColor.Begin(m_Fadeout_Sprite.gameObject, 2, Color.clear);
            // When the fade-out ends, FadeOutFinished hides the copy's renderer.
            fadeOutColor.eventReceiver = gameObject;
            fadeOutColor.callWhenFinished = "FadeOutFinished";
            m_SpriteBG.color = Color.clear;
            TweenColor fadeInColor = TweenColor.Begin(m_SpriteBG.gameObject, 2, Color.white);
        }

        // The new sprite is assigned right after the fades start, so m_SpriteBG begins transparent
        // while showing it.
        m_SpriteBG.sprite = Backgrounds[m_iNowUseBgIndex];
        ResizeSpriteToScreen(m_SpriteBG);

        if (m_PlayerInfoManager != null && m_PlayerInfoManager.IsReverseSeat)
        {
            // For a reversed seat the background is turned 180 degrees around z.
            m_SpriteBG.transform.rotation = Quaternion.Euler(0, 0, 180);
        }
    }

    void PlayBackgroundMusic(int bgIndex)
    {
        // Indices 0 to 5 select the music track with the same numeric value; 6 and above all use
        // track 1, so background 7 plays track 1.
        int index = bgIndex >= 6 ? 1 : bgIndex;
        m_AudioManager.Play((OceanKing.OceanKing_AudioManager.BGM)index, 0.8f);
    }

    void FadeOutFinished(System.Object sender)
    {
        UITweener t = sender as UITweener;
        if (t != null)
        {
            // Hides the faded copy and removes only the finished tween component, so the next fade
            // can reuse the same copy and renderer.
            t.GetComponent<SpriteRenderer>().enabled = false;
            DestroyImmediate(t);
        }
    }

    /// <summary>
    /// Resize a sprite to the smallest scale that covers the whole current screen
    /// </summary>
    /// <param name="sr"> The sprite you want to resize</param>
    void ResizeSpriteToScreen(SpriteRenderer sr)
    {
        if (sr == null)
        {
            return;
        }

        sr.transform.localScale = new Vector3(1f, 1f, 1f);
        float width     = sr.sprite.bounds.size.x;
        // Fitting uses the sprite height reduced by 224 units, not the full height.
        float height    = sr.sprite.bounds.size.y - 224;

        // Orthographic view height in world units: orthographicSize 540 gives 1080, and on a
        // 1920x1080 screen the width then comes out as 1920.
        float worldScreenHeight = Camera.main.orthographicSize * 2f;        
        float worldScreenWidth  = worldScreenHeight / Screen.height * Screen.width;

        float heightScale = worldScreenHeight / height;
        float widthScale  = worldScreenWidth / width;

        // The larger factor wins so the sprite covers both dimensions. For a sprite 2000 wide
        // whose fitted height is 1080 on that screen, heightScale is 1 and widthScale 0.96, so the
        // scale is 1 and the width overflows.
        if ( heightScale > widthScale)
        {
            sr.transform.localScale = new Vector3(heightScale, heightScale, sr.transform.localScale.z);
        }
        else
        {
            sr.transform.localScale = new Vector3(widthScale, widthScale, sr.transform.localScale.z);
        }

        Debug.Log("### ResizeSpriteToScreen ### : bgSp.bounds.size.x: " + sr.bounds.size.x, Debug.PrintLevel.all);
        Debug.Log("### ResizeSpriteToScreen ### : bgSp.bounds.size.y: " + sr.bounds.size.y, Debug.PrintLevel.all);
    }
    #region Simple scene effect

    public void TriggerTransitionEffect()
    {
        // Only one bubble effect exists at a time; a call while one is alive does nothing.
        if (m_BubbleTransitionEffectPrefab != null && m_BubbleTransitionEffectGO == null)
        {
            m_BubbleTransitionEffectGO = GameObject.Instantiate(m_BubbleTransitionEffectPrefab) as GameObject;
            m_BubbleTransitionEffectGO.transform.parent = m_UICamera.transform;
            // Placed under the UI camera at BUBBLE_EFFECT_POS_Y, and removed 5 s later by
            // DestoryBubbleEffectParticle.
            m_BubbleTransitionEffectGO.transform.localPosition = new Vector3(0, BUBBLE_EFFECT_POS_Y, 0);
            m_BubbleTransitionEffectGO.transform.localScale = new Vector3(1, 1, 1);

            Invoke("DestoryBubbleEffectParticle", 5.0f);
        }
    }

    public void DestoryBubbleEffectParticle()
    {
        Destroy(m_BubbleTransitionEffectGO);
        m_BubbleTransitionEffectGO = null;
    }

    public void ShowBackgroundParticlesEffect(int bgIndex)
    {
        // The previous background's effect is destroyed first, so at most one background particle
        // effect exists; a null prefab slot leaves the scene with none.
        if (m_BackgroundEffectGO != null)
        {
            Destroy(m_BackgroundEffectGO);
            m_BackgroundEffectGO = null;
        }

        if (m_BackgroundEffectPrefab[bgIndex] != null)
        {
            m_BackgroundEffectGO = Instantiate(m_BackgroundEffectPrefab[bgIndex]) as GameObject;
            // The instance has no parent, so these local values are also its world values.
            m_BackgroundEffectGO.transform.localPosition = Vector3.zero;
            m_BackgroundEffectGO.transform.localScale = Vector3.one;
        }
    }

    public void TriggerCameraSideShake(float _duration, float _intensity, Vector2 _side)
    {
        StartCoroutine(CameraShake(_duration, _intensity, _side));
    }

    public void TriggerCameraShake(float _duration, float _intensity)
    {
        StartCoroutine(CameraShake(_duration, _intensity, new Vector2(1, 1)));
    }

    IEnumerator CameraShake(float _duration, float _intensity, Vector2 _side)
    {
        GameObject[] _cameraArray = new GameObject[] { m_GameSceneCamera };
        float t = 0;
        while (t < _duration)
        {
            for (var i = 0; i < _cameraArray.Length; i++)
            {
                GameObject _cameraObj = _cameraArray[i];
                // Offset = intensity × ±1 × remaining fraction × side, with the sign alternating
                // each frame. With intensity 10 over 1.5 s, at t = 0.75 the offset is ±5 times
                // each side component. The position is set absolutely, not added to a base
                // position.
                float newPosX = (float)_intensity * shakingParam * (1 - (t / _duration)) * _side.x;
                float newPosY = (float)_intensity * shakingParam * (1 - (t / _duration)) * _side.y;
                float newPosZ = _cameraObj.transform.localPosition.z;
                _cameraObj.transform.localPosition = new Vector3(newPosX, newPosY, newPosZ); //用 个人向量Vector(新x,新y, 原来z)
                shakingParam = -shakingParam;
            }
            yield return 0;
            t += Time.deltaTime;
        }

        {
            // After the loop the camera is put back at x = y = 0, keeping its z.
            for (var i = 0; i < _cameraArray.Length; i++)
            {
                GameObject _cameraObj = _cameraArray[i];
                float newPosZ = _cameraObj.transform.localPosition.z;
                _cameraObj.transform.localPosition = new Vector3(0f, 0f, newPosZ); // '特别-.-' 先归零 有时候会被shake 'x,y' 带歪 = =~
            }
        }
    }

    public void SceneAlarm(int id)
    {
        // Out-of-range ids and empty slots only log a warning.
        if (SceneAlarmPrefab == null || id >= SceneAlarmPrefab.Length)
        {
            Debug.LogWarning("[SceneModule] The id is out of range in scene alarm prefab array");
            return;
        }

        if (SceneAlarmPrefab[id] == null)
        {
            Debug.LogWarning("[SceneModule] The scene alarm prefab is not exist. (Assign null)");
            return;
        }

        // The alarm is stored in the same field as the bubble effect. While it exists,
        // TriggerTransitionEffect creates no new bubble, and a pending DestoryBubbleEffectParticle
        // call destroys the alarm.
        m_BubbleTransitionEffectGO = GameObject.Instantiate(SceneAlarmPrefab[id]) as GameObject;
        m_BubbleTransitionEffectGO.transform.parent = m_UICamera.transform;
        m_BubbleTransitionEffectGO.transform.localPosition = new Vector3(0, 0, 0);
        m_BubbleTransitionEffectGO.transform.localScale = new Vector3(1, 1, 1);
    }
    #endregion

    public void AddServerBrocastMsg( string msg, float showTime = -1)
    {
        m_BrocastMsgQueue.Enqueue(msg);
        // A showTime of -1 keeps the current gap; any other value replaces it for this message and
        // all later ones.
        m_fShowGapTime = showTime != -1 ? showTime : m_fShowGapTime;

        // Only one broadcast loop runs: the coroutine sets m_bShow before its first yield, so
        // later calls just enqueue.
        if (!m_bShow)
        {
            StartCoroutine(CoroutineBrocastMsg());
        }
    }

    IEnumerator CoroutineBrocastMsg()
    {
        while (m_BrocastMsgQueue.Count > 0)
        {
            if (!m_bShow)
            {
                // The bar slides in once per run of queued messages, with a 0.5 s wait for it to
                // arrive.
                m_bShow = true;
                ShowNotify();
                //  Set notify light sprite's scale 0 prepare to tween to 1
                m_ContentUILabel.transform.localScale = new Vector3(1f, 0f, 1f);
                yield return new WaitForSeconds(0.5f);
            }

            m_ContentUILabel.GetComponent<UILabel>().text = m_BrocastMsgQueue.Dequeue();

            if (!m_ContentUILabel.GetComponent<UILabel>().enabled)
            {
                m_ContentUILabel.GetComponent<UILabel>().enabled = true;
            }

            // Each message scales in for 0.2 s, stays until m_fShowGapTime has passed in total,
            // and scales out in the last 0.2 s. With the default 4 s, that is 3.8 s of waiting,
            // then 0.2 s out.
            TweenScale twcIn = TweenScale.Begin(m_ContentUILabel, 0.2f, Vector3.one);
            twcIn.method = UITweener.Method.EaseInOut;

            yield return new WaitForSeconds(m_fShowGapTime - 0.2f);

            TweenScale twcOut = TweenScale.Begin(m_ContentUILabel, 0.2f, new Vector3(1f, 0f, 1f));
            twcOut.method = UITweener.Method.EaseIn;

            yield return new WaitForSeconds(0.2f);

            // Messages queued before this check are shown in the same run without redrawing the
            // bar. Once the queue is empty, the bar hides and the flag resets, so the next message
            // starts a new run.
            if (m_BrocastMsgQueue.Count == 0)
            {
                m_bShow = false;
                StopCoroutine(CoroutineBrocastMsg());
                HideNotify();
                yield break;
            }
        }
    }

    void HideNotify()
    {
        //  Hide off screen, disable notify light glow, deactivate game object
        float hideDuration = 0.5f;
        // Slides the bar from y = -128 back to 0 over 0.5 s while its alpha drops to 0 in 0.25 s;
        // RealHideNotify deactivates it when the slide finishes.
        TweenPosition tweenIn = TweenPosition.Begin(m_ContentParent, hideDuration, Vector3.zero);
        tweenIn.from = new Vector3(0f, -128f, 0f);
        tweenIn.eventReceiver = gameObject;
        tweenIn.callWhenFinished = "RealHideNotify";

        TweenAlpha Out = TweenAlpha.Begin(m_ContentParent, 0.25f, 0);
        Out.from = 1f;
        Out.delay = 0f;
    }

    void RealHideNotify()
    {
        m_ContentParent.SetActive(false);
    }

    void ShowNotify()
    {
        //  Notify bar font display and light glot appear, tween in
        float showDuration = 0.5f;
        // Slides the bar from 0 down to y = -128 over 0.5 s, the reverse of HideNotify.
        TweenPosition tweenIn = TweenPosition.Begin(m_ContentParent, showDuration, new Vector3(0f, -128f, 0f));
        tweenIn.from = new Vector3(0f, 0f, 0f);
        tweenIn.eventReceiver = gameObject;
        tweenIn.method = UITweener.Method.EaseOut;

        //  Font in
        TweenAlpha fontIn = TweenAlpha.Begin(m_ContentUILabel, 0.25f, 1.0f);
        // The label fades in over 0.25 s after a 0.25 s delay.
        fontIn.from = 0f;
        fontIn.delay = 0.25f;
        
        //  Light glow Out and In
        TweenAlpha emptyOut = TweenAlpha.Begin(m_ContentParent, 0.01f, 0);
        // Parent alpha is sent to 0, then rises to 0.6 over 0.25 s after a 0.01 s delay.
        TweenAlpha glowIn = TweenAlpha.Begin(m_ContentParent, 0.25f, 0.6f);
        glowIn.from = 0f;
        glowIn.delay = 0.01f;

        m_ContentParent.SetActive(true);

        // If the bar is still inactive in the hierarchy because its parent is off, the parent is
        // switched on, but only when it is named NotifyBar.
        if (!m_ContentParent.activeInHierarchy
            && m_ContentParent.transform.parent.name == "NotifyBar")
        {
            m_ContentParent.transform.parent.gameObject.SetActive(true);
        }
    }

    public void MultiHitAlarm(int iHitCount, Vector3 pos)
    {
        // Ignored while an alarm is playing, and when fewer than two alarm objects are assigned.
        if (IsMultiHitIng || null == MultiHitAlarmPrefab || MultiHitAlarmPrefab.Length < 2)
        {
            return;
        }

        IsMultiHitIng = true;

        StartCoroutine(MultiHitDelayDisapear(iHitCount, Vector3.zero));
    }

    IEnumerator MultiHitDelayDisapear(int iHitCount, Vector3 pos)
    {
        // The alarm index is the hit count minus the number of alarm objects. With 3 objects, 4
        // hits picks index 1, while 6 or more hits exceed the range and end at once, clearing
        // IsMultiHitIng.
        int playIndex = iHitCount - MultiHitAlarmPrefab.Length;

        if (playIndex >= MultiHitAlarmPrefab.Length)
        {
            IsMultiHitIng = false;
            yield break;
        }

        // Alarm objects are existing instances reused in place, not instantiated. OverlayPosition
        // converts pos from the game camera's view into the UI camera's space, and then z is set
        // to 0.
        Transform HintTrans = MultiHitAlarmPrefab[playIndex].transform;
        NGUIMath.OverlayPosition(HintTrans, pos, m_GameSceneCamera.GetComponent<Camera>(), m_UICamera.GetComponent<Camera>());
        MultiHitAlarmPrefab[playIndex].transform.localPosition = new Vector3(HintTrans.localPosition.x, HintTrans.localPosition.y, 0) ;
        MultiHitAlarmPrefab[playIndex].SetActive(true);
        MultiHitAlarmPrefab[playIndex].GetComponentInChildren<EffectPlayer>().enabled = true;
        // The alarm shows for 4 s alongside a 1.5 s camera shake of intensity 10, then plays its
        // TweenScale for 0.25 s.
        TriggerCameraShake(1.5f, 10f);
        yield return new WaitForSeconds(4f);
        TweenScale ts = MultiHitAlarmPrefab[playIndex].GetComponent<TweenScale>();
        ts.PlayForward();
        yield return new WaitForSeconds(0.25f);
        // Reset so the same object can play again: hidden, parked at twice the screen height,
        // effect off and tween rewound.
        MultiHitAlarmPrefab[playIndex].SetActive(false);
        MultiHitAlarmPrefab[playIndex].transform.localPosition = new Vector3(0, Screen.height * 2f);
        MultiHitAlarmPrefab[playIndex].GetComponentInChildren<EffectPlayer>().enabled = false;
        ts.ResetToBeginning();

        IsMultiHitIng = false;
    }
}
