// Stand-in for the NGUI library (UICamera, UIButtonColor, UIButton, UIButtonMessage,
// UIEventListener, UIEventTrigger, UIInput, UIToggle): there is no touch input; NGUI's event
// messages (OnClick, OnPress(bool), OnHover(bool), OnSubmit) reach objects through
// UICamera.Notify or SendMessage, and these components run the game's listeners and keep the
// button states.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public enum EventType { World_3D, UI_3D, World_2D, UI_2D }

    static List<UICamera> list = new List<UICamera>();
    static GameObject mHovered;

    public static UICamera current = null;

    public EventType eventType = EventType.UI_3D;
    public bool useMouse = true;
    public bool useTouch = true;

    public static Camera mainCamera { get { return list.Count > 0 ? list[0].GetComponent<Camera>() : null; } }

    public static bool IsHighlighted(GameObject go) { return go != null && mHovered == go; }

    /// <summary>Sends an NGUI event message (e.g. "OnClick", "OnPress" with true/false) to go, with current set to the first UI camera.</summary>
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go == null || !go.activeInHierarchy) return;
        UICamera before = current;
        if (current == null && list.Count > 0) current = list[0];
        if (funcName == "OnHover") mHovered = (obj is bool over && over) ? go : (mHovered == go ? null : mHovered);
        go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
        current = before;
    }

    protected virtual void Awake() { if (!list.Contains(this)) list.Add(this); }
    protected virtual void OnDestroy() { list.Remove(this); }
}

public class UIButtonColor : MonoBehaviour
{
    public enum State { Normal, Hover, Pressed, Disabled }

    public GameObject tweenTarget;
    public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
    public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
    public Color disabledColor = Color.grey;
    public float duration = 0.2f;

    protected Color mDefaultColor;
    protected bool mInitDone = false;
    protected State mState = State.Normal;
    protected UIWidget mWidget;

    public virtual bool isEnabled { get { return enabled; } set { enabled = value; } }

    protected virtual void OnInit()
    {
        mInitDone = true;
        if (tweenTarget == null) tweenTarget = gameObject;
        mWidget = tweenTarget.GetComponent<UIWidget>();
        mDefaultColor = mWidget != null ? mWidget.color : Color.white;
    }

    protected virtual void Awake() { if (!mInitDone) OnInit(); }

    protected virtual void OnEnable() { if (mState != State.Normal && isEnabled) SetState(State.Normal, true); }

    protected virtual void OnHover(bool isOver) { if (isEnabled) SetState(isOver ? State.Hover : State.Normal, false); }

    protected virtual void OnPress(bool isPressed) { if (isEnabled) SetState(isPressed ? State.Pressed : State.Normal, false); }

    /// <summary>Colours the target as the state says, at once or over `duration`.</summary>
    public virtual void SetState(State state, bool instant)
    {
        if (!mInitDone) OnInit();
        if (mState == state) return;
        mState = state;
        Color c = state == State.Hover ? hover : state == State.Pressed ? pressed : state == State.Disabled ? disabledColor : mDefaultColor;
        if (tweenTarget == null) return;
        if (!instant && duration > 0f) { TweenColor.Begin(tweenTarget, duration, c); return; }
        TweenColor tc = tweenTarget.GetComponent<TweenColor>();
        if (tc != null) { tc.value = c; tc.enabled = false; }
        else if (mWidget != null) mWidget.color = c;
    }
}

public class UIButton : UIButtonColor
{
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();

    [SerializeField] string mNormalSprite;
    UISprite mSprite;

    /// <summary>This game's copy of NGUI adds it: colours the button's labels.</summary>
    public void UpdateUILabelColor(Color color)
    {
        foreach (UILabel label in GetComponentsInChildren<UILabel>(true)) label.color = color;
    }

    /// <summary>A button is enabled while the component and its collider (if any) are.</summary>
    public override bool isEnabled
    {
        get
        {
            if (!enabled) return false;
            Collider col = GetComponent<Collider>();
            return col == null || col.enabled;
        }
        set
        {
            if (isEnabled == value) return;
            Collider col = GetComponent<Collider>();
            if (col != null) col.enabled = value;
            else enabled = value;
            SetState(value ? State.Normal : State.Disabled, false);
        }
    }

    public string normalSprite
    {
        get { if (!mInitDone) OnInit(); return mNormalSprite; }
        set
        {
            if (!mInitDone) OnInit();
            mNormalSprite = value;
            if (mSprite != null && mState == State.Normal) mSprite.spriteName = value;
        }
    }

    protected override void OnInit()
    {
        base.OnInit();
        mSprite = mWidget as UISprite;
        if (mSprite != null && string.IsNullOrEmpty(mNormalSprite)) mNormalSprite = mSprite.spriteName;
    }

    protected override void OnEnable()
    {
        if (isEnabled) { if (mInitDone && mState != State.Normal) SetState(State.Normal, true); }
        else SetState(State.Disabled, true);
    }

    protected virtual void OnClick()
    {
        if (current != null || !isEnabled) return;
        current = this;
        EventDelegate.Execute(onClick);
        current = null;
    }
}

public class UIButtonMessage : MonoBehaviour
{
    public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, OnDoubleClick }

    public GameObject target;
    public string functionName;
    public Trigger trigger = Trigger.OnClick;

    void OnHover(bool isOver) { if ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut)) Send(); }
    void OnPress(bool isPressed) { if ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease)) Send(); }
    void OnClick() { if (trigger == Trigger.OnClick) Send(); }
    void OnDoubleClick() { if (trigger == Trigger.OnDoubleClick) Send(); }

    void Send()
    {
        if (string.IsNullOrEmpty(functionName) || !enabled) return;
        (target != null ? target : gameObject).SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);

    public VoidDelegate onSubmit;
    public VoidDelegate onClick;
    public BoolDelegate onPress;

    void OnSubmit() { if (onSubmit != null) onSubmit(gameObject); }
    void OnClick() { if (onClick != null) onClick(gameObject); }
    void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null) listener = go.AddComponent<UIEventListener>();
        return listener;
    }
}

public class UIEventTrigger : MonoBehaviour
{
    public static UIEventTrigger current;

    public List<EventDelegate> onPress = new List<EventDelegate>();
    public List<EventDelegate> onRelease = new List<EventDelegate>();
    public List<EventDelegate> onClick = new List<EventDelegate>();

    void Run(List<EventDelegate> list)
    {
        if (current != null) return;
        current = this;
        EventDelegate.Execute(list);
        current = null;
    }

    void OnPress(bool pressed) { Run(pressed ? onPress : onRelease); }
    void OnClick() { Run(onClick); }
}

public class UIInput : MonoBehaviour
{
    static UIInput selection;

    public UILabel label;

    [SerializeField] protected string mValue;
    protected string mDefaultText = "";

    public string defaultText
    {
        get { return mDefaultText; }
        set { mDefaultText = value; if (string.IsNullOrEmpty(mValue) && label != null) label.text = value; }
    }

    public string value
    {
        get { return mValue ?? ""; }
        set
        {
            mValue = value ?? "";
            if (label != null) label.text = mValue.Length == 0 ? mDefaultText : mValue;
        }
    }

    public bool isSelected
    {
        get { return selection == this; }
        set { if (value) selection = this; else if (selection == this) selection = null; }
    }
}

public class UIToggle : MonoBehaviour
{
}
