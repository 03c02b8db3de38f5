/*********************************************
 * Desc:    Trigger event and send it to whom register it.
*********************************************/
using System;

using UnityEngine;

/// <summary>
/// Each UI message callback below raises OnTriggerEvent only while the component is enabled and
/// only when its gesture matches the single configured trigger, so one instance reacts to exactly
/// one kind of input.
/// </summary>
public class UIButtonEventSender : MonoBehaviour 
{
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		OnDoubleClick,
	}

	public Trigger trigger = Trigger.OnClick;

	public int ID = 0;
    public int TotalBet = 0;
	bool mStarted = false;
	bool mHighlighted = false;
	
	/// <summary>
	/// Reuses an existing sender on go or adds one, then subscribes the handler; calling it twice
	/// with the same handler subscribes it twice, so each trigger invokes it twice.
	/// </summary>
	public static UIButtonEventSender AddTo(GameObject go, System.EventHandler onTriggerFunc)
	{
		UIButtonEventSender rtner = go.GetComponent<UIButtonEventSender>();
		if(rtner == null)
		{
			go.AddComponent<UIButtonEventSender>();
			rtner = go.GetComponent<UIButtonEventSender>();
		}			
		rtner.OnTriggerEvent += onTriggerFunc;
		return rtner;
	}
	
	public event System.EventHandler OnTriggerEvent;

	void Start () { mStarted = true; }

	void OnEnable ()
	{
		// Re-checks hover on re-enable only if Start has run and the pointer was over the button
		// before; if it left meanwhile, OnHover(false) raises OnMouseOut.
		if (mStarted && mHighlighted) OnHover(UICamera.IsHighlighted(gameObject));
	}

	/// <summary>
	/// Clearing the event on destroy drops every subscriber, so no handler is reached through this
	/// component afterwards.
	/// </summary>
	void OnDestroy() { OnTriggerEvent = null; }
    void OnHover (bool isOver)
    {
        if (enabled)
        {
            if (((isOver && trigger == Trigger.OnMouseOver) ||
                (!isOver && trigger == Trigger.OnMouseOut)))
            {
                Send();
            }
            // mHighlighted is updated only while enabled, and OnEnable reads it to decide whether
            // to re-check hover.
            mHighlighted = isOver;
        }
    }

    void OnPress (bool isPressed)
    {
        if (enabled)
        {
            if (((isPressed && trigger == Trigger.OnPress) ||
            (!isPressed && trigger == Trigger.OnRelease)))
            {
                Send();
            }
        }
    }

    void OnClick ()
    {
        if (enabled && trigger == Trigger.OnClick)
        {
            Send();
        }
    }

    void OnDoubleClick ()
    {
        if (enabled && trigger == Trigger.OnDoubleClick)
        {
            Send();
        }
    }

	void Send ()
	{
		if(OnTriggerEvent != null)
		{
			// Subscribers get ID and TotalBet as they are at trigger time and must cast the
			// EventArgs to OnTriggerArgs to read them.
			OnTriggerArgs args = new OnTriggerArgs(ID,TotalBet);
			OnTriggerEvent(this, args);
		}
	}
	
	public class OnTriggerArgs : System.EventArgs
	{
		public int ID;
        public int TotalBet;

        public OnTriggerArgs(int id,int totalBet)
        {
            this.ID = id;
            this.TotalBet = totalBet;
        }
	}
}
