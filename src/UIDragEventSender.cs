/*
 * Forwards NGUI press and drag messages on a GameObject to plain EventHandler subscribers, passing
 * the pressed state or the drag delta in OnPressArgs or OnDragArgs. AddTo attaches or reuses the
 * component, and DetachEvent clears both handlers.
 */
using UnityEngine;
using System;

public class UIDragEventSender : MonoBehaviour
{
	public event System.EventHandler OnDragEvent;
	public event System.EventHandler OnPressEvent;

    private bool mStarted = false;
    void Start()
    {
        mStarted = true;
    }

    public static void AddTo(GameObject target, System.EventHandler dragHandler, System.EventHandler pressHandler)
	{
		UIDragEventSender comp = target.GetComponent<UIDragEventSender>();
		if (comp == null)
		{
			target.AddComponent<UIDragEventSender>();
			comp = target.GetComponent<UIDragEventSender>();
		}
		// Plain assignment replaces any handler set earlier, so each object holds one drag and one
		// press handler. Passing null clears that handler.
		comp.OnDragEvent = dragHandler;
		comp.OnPressEvent = pressHandler;
	}

	public static void DetachEvent(GameObject target)
	{
		UIDragEventSender comp = target.GetComponent<UIDragEventSender>();
		if (comp != null)
		{
			comp.OnDragEvent = null;
			comp.OnPressEvent = null;
		}
	}

	void OnPress(bool isPress)
	{
		// A disabled component forwards nothing.
		if (enabled && OnPressEvent != null)
		{
			OnPressArgs args = new OnPressArgs(isPress);
			OnPressEvent(this, args);
		}
	}

	void OnDrag(Vector2 delta)
	{
		if ( enabled && OnDragEvent != null)
		{
			OnDragArgs args = new OnDragArgs(delta);
			OnDragEvent(this, args);
		}
	}

	public class OnDragArgs : EventArgs
	{
		public Vector2 delta;
		public OnDragArgs(Vector2 diff)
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
}
