/*
 * Counts down one gift's display time in one-second ticks. When the time reaches zero it stops
 * ticking and reports itself through TimeoutCallback, which in I17AvatorInfoExample removes the
 * gift and destroys this object.
 */
using UnityEngine;

namespace LanlaRia
{
	public class ShowAvatarGift : MonoBehaviour 
	{
	   
		public int Priority;
		public int Order;
		public float RemainTime;
		public GiftType ShowType;
		public System.Action<ShowAvatarGift> TimeoutCallback;
		
		public ShowAvatarGift()
		{		
		}

	 	public void InitShowAvatarGift(int priority, float remaintime, GiftType showtype, int order, System.Action<ShowAvatarGift> timeoutcb)
		{
			Priority = priority;	
			Order = order;		   
			RemainTime = remaintime;
			ShowType = showtype;
			TimeoutCallback = timeoutcb;
			// The first tick runs immediately, so RemainTime 3 reaches 0 on the third tick, about
			// two seconds after the call.
			InvokeRepeating("TimerTask", 0.0f, 1.0f);
		}

		void TimerTask ()
		{
			RemainTime -= 1;
			if (RemainTime <= 0)
			{
				OverTime();
			}
		}
		
		public void OverTime()
		{
			CancelInvoke("TimerTask");
			TimeoutCallback.Invoke(this);
		}
	}
}
