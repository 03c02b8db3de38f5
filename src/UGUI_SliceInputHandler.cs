using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Swipe-down input over the UGUI reels: a press released more than the slice limit below where
/// it started raises OnSliceTrigger (a spin or stop, as the spin button would).
/// </summary>
public class UGUI_SliceInputHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public Action OnSliceTrigger;

	private float m_fSliceLimit = 100f;
	private Vector2 m_DownPosition;

	public void SetSliceLimit(float _fLimit)
	{
		m_fSliceLimit = _fLimit;
	}

	//放到同層的第_iSiblingIndex個
	public void AddToParentAndSetTransform(int _iSiblingIndex)
	{
		transform.SetSiblingIndex(_iSiblingIndex);
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		m_DownPosition = eventData.position;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (m_DownPosition.y - eventData.position.y > m_fSliceLimit && OnSliceTrigger != null)
			OnSliceTrigger();
	}
}
