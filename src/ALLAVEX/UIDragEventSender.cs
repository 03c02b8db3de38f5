using System;
using UnityEngine;

namespace ALLAVEX
{
/// <summary>
/// UIDragEventSender allows you to send mouse event from the collider
/// </summary>
public class UIDragEventSender : MonoBehaviour
{
    bool mStarted = false;

    public class OnDragArgs : EventArgs
    {
        public Vector2 delta;
        public OnDragArgs( Vector2 diff )
        {
            delta = diff;
        }
    }
    public class OnPressArgs : EventArgs
    {
        public bool isPressed;
        public OnPressArgs( bool pressed )
        {
            isPressed = pressed;
        }
    }
    // Events that should be hooked up to delegates
    public event EventHandler OnDragEvent;
    public event EventHandler OnPressEvent;

    void Start()
    {
        mStarted = true;
    }

    /// <summary>
    /// Allows to dynamically attach drag event to a collider
    /// It is safe to call this function each time you wish to attach an event
    /// </summary>
    static public void AddTo( GameObject target, EventHandler dragHandler,
        EventHandler pressHandler )
    {
        UIDragEventSender script = target.GetComponent<UIDragEventSender>();
        if ( script == null )
        {
            // The component is fetched again after AddComponent, because script is still null
            // here.
            target.AddComponent<UIDragEventSender>();
            script = target.GetComponent<UIDragEventSender>();
        }
        // Plain assignment replaces any existing handlers. Repeated calls leave exactly one
        // handler per event instead of stacking them.
        script.OnDragEvent = dragHandler;
        script.OnPressEvent = pressHandler;
    }

    static public void DetachEvent( GameObject target )
    {
        UIDragEventSender script = target.GetComponent<UIDragEventSender>();
        if ( script != null )
        {
            // The component stays attached, but both events stop forwarding.
            script.OnDragEvent = null;
            script.OnPressEvent = null;
        }
    }

    /// <summary>
    /// Handler to trigger pressed event
    /// </summary>
    void OnPress( bool isPress )
    {
        // This check is what stops forwarding while the component is off, since Unity messages
        // still reach disabled components.
        if ( enabled )
        {
            if ( OnPressEvent != null )
            {
                // Handlers receive these as EventArgs and must cast them to OnPressArgs or
                // OnDragArgs.
                OnPressArgs args = new OnPressArgs( isPress );
                OnPressEvent( this, args );
            }
        }
    }

    /// <summary>
    /// Handler to trigger drag event
    /// </summary>
    void OnDrag( Vector2 delta )
    {
        if ( enabled )
        {
            if ( OnDragEvent != null )
            {
                OnDragArgs args = new OnDragArgs( delta );
                OnDragEvent( this, args );
            }
        }
    }
}
}
