/*
 * Forwards calls from animation events or other code to UnityEvents set in the inspector. Each On
 * method fires its matching event only when that field is set. OnMoveFoward passes its float on
 * through FloatEvent.
 */
using UnityEngine;
using UnityEngine.Events;

public class FishAnimationEventListener : MonoBehaviour
{
	public void OnSwimEnd()
	{
		if (this.SwimEnd != null)
		{
			this.SwimEnd.Invoke();
		}
	}

	public void OnCatchEnd()
	{
		if (this.CatchEnd != null)
		{
			this.CatchEnd.Invoke();
		}
	}

	public void OnBiteEnd()
	{
		if (this.BiteEnd != null)
		{
			this.BiteEnd.Invoke();
		}
	}

	public void OnSpitFireEnd()
	{
		if (this.SpitFireEnd != null)
		{
			this.SpitFireEnd.Invoke();
		}
	}

	public void OnCowerEnd()
	{
		if (this.CowerEnd != null)
		{
			this.CowerEnd.Invoke();
		}
	}

	public void OnMoveFoward(float Delta)
	{
		if (this.MoveFoward != null)
		{
			this.MoveFoward.Invoke(Delta);
		}
	}

	public UnityEvent SwimEnd;

	public UnityEvent CatchEnd;

	public UnityEvent BiteEnd;

	public UnityEvent SpitFireEnd;

	public FishAnimationEventListener.FloatEvent MoveFoward;

	public UnityEvent CowerEnd;

	/// <summary>
	/// A concrete serializable subclass is what lets the float event be shown and saved in the
	/// inspector.
	/// </summary>
	[System.Serializable]
	public class FloatEvent : UnityEvent<float>
	{
	}
}
