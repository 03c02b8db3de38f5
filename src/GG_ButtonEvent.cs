/*
 * Raises a click callback when the pointer is released while the base class reports a press.
 */
using System;
using UnityEngine.EventSystems;

public class GG_ButtonEvent : UGUI_ButtonEvent 
{
	public Action Event_OnButtonClick;

	public override void OnPointerUp(PointerEventData eventData)
	{
		if(isDown && Event_OnButtonClick != null)
		{
			Event_OnButtonClick ();
		}
		base.OnPointerExit (eventData);
	}
}
