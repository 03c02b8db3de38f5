/*
 * Base component for a game event. GameEventSwitch records whether the event is on, and
 * SetUIBtnSwitch checks that flag before toggling the UIButton. OnDestroy drops the click
 * callback.
 */
using UnityEngine;

public class GameEvent_Base : MonoBehaviour {
    public delegate void GameEventDelegate(bool _isOn, System.Object _object);
    public delegate void VoidDelegate();
    public VoidDelegate OnBtnClick;

    public UIButton m_UIButton;

    bool m_isActive = false;

    public virtual void Start()
    {
    }

    public virtual void GameEventSwitch(bool _isOn, System.Object _object = null)
    {
        m_isActive = _isOn;
    }

    public virtual void SetUIBtnSwitch(bool _isOn)
    {
        // Ignored while the event is off.
        if (m_isActive == false && m_UIButton != null)
            return;

        BaseFunc.SetButtonEnble(m_UIButton,_isOn);
    }

    public virtual void OnDestroy()
    {
        OnBtnClick = null;
    }
}
