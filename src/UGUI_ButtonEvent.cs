using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Press state of a UGUI button: a press held for m_fLongPressTime seconds raises
/// OnDownLongEvent once (the spin button opens the auto play menu this way) and ends the press,
/// so its release is no click.
/// </summary>
public class UGUI_ButtonEvent : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
	public Action OnDownLongEvent;

	[SerializeField]
	protected float m_fLongPressTime = 1f;

	protected bool isDown;
	private float m_fDownTime;

	public virtual void OnPointerDown(PointerEventData eventData)
	{
		isDown = true;
		m_fDownTime = 0f;
	}

	public virtual void OnPointerUp(PointerEventData eventData)
	{
		isDown = false;
	}

	public virtual void OnPointerExit(PointerEventData eventData)
	{
		isDown = false;
	}

	protected virtual void Update()
	{
		if (!isDown)
			return;
		m_fDownTime += Time.deltaTime;
		if (m_fDownTime >= m_fLongPressTime)
		{
			isDown = false;
			if (OnDownLongEvent != null)
				OnDownLongEvent();
		}
	}
}
