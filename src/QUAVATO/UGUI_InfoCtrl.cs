/*
 * Forwards info requests through static events. Init, SetInfoData, Open and Close each invoke the
 * matching static Action when it has subscribers, and Close first raises SlotGDK's
 * info-page-closed event. Because the events are static, every instance shares the same
 * subscribers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using QUAVATO;

namespace QUAVATO
{
	public class UGUI_InfoCtrl : MonoBehaviour
	{
		public static Action s_InitInfoEvent;
		public static Action s_OpenInfoEvent;
	    public static Action s_CloseInfoEvent;
	    public static Action<Dictionary<int, int[]>, JSON> s_GetInfoDataEvent = null;

	    public void Init()
		{
			if (s_InitInfoEvent != null)
			{
				s_InitInfoEvent();
			}
		}

	    public void SetInfoData(Dictionary<int, int[]> oddsDic, JSON extraJson)
		{
			if (s_GetInfoDataEvent != null)
			{
				s_GetInfoDataEvent(oddsDic, extraJson);
			}
		}
	   
		public void Open()
		{
			if (s_OpenInfoEvent != null)
			{
				s_OpenInfoEvent();
			}
		}

		public void Close()
		{
	        if (SlotGDK.Instance.Event_InfoPageClosed != null)
	        {
	            SlotGDK.Instance.Event_InfoPageClosed();
	        }

	        if (s_CloseInfoEvent != null) 
			{
				s_CloseInfoEvent();
			}
		}
	}
}
