/*
 * Repeatedly invokes OnLongPressEvent while the pointer is held on this object, and repeats faster
 * as the hold goes on. Pointer down sets bIsHold and starts a coroutine that waits the current
 * interval, invokes the event, then shifts the interval by fDiffValue within [fLowerLimit,
 * fUpperLimit]. Pointer up or exit clears the hold, stops the coroutine and resets the interval.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

// Add this component to any game object that you need to trigger a long press event.
public class LongPressHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler {
	// How long must pointer be down on this object to trigger a long press
	[SerializeField, Tooltip("How long must pointer be down on this object to trigger a long press")]
	private float fInitHoldTime = 0.5f;

	[SerializeField]
	private float fUpperLimit = 1f;

	[SerializeField]
	private float fLowerLimit = 0.1f;

	[SerializeField]
	private float fDiffValue = -0.1f;

	public UnityEvent OnLongPressEvent = new UnityEvent();

	private float fCurHoldTime;
	private Coroutine m_LongPressCoroutine;

	[HideInInspector]
	public bool bIsHold;

	private void Awake () {
		fCurHoldTime = fInitHoldTime;
	}

	private void OnDestroy () {
		if (m_LongPressCoroutine != null) {
			StopCoroutine(m_LongPressCoroutine);
		}
		OnLongPressEvent.RemoveAllListeners();
	}

	public void OnPointerDown (PointerEventData eventData) {
		bIsHold = true;
		m_LongPressCoroutine = StartCoroutine(OnLongPress());
	}

	public void OnPointerUp (PointerEventData eventData) {
		bIsHold = false;
		if (m_LongPressCoroutine != null) {
			StopCoroutine(m_LongPressCoroutine);
		}
		// Resetting the interval makes the next press start again at fInitHoldTime.
		fCurHoldTime = fInitHoldTime;
	}

	public void OnPointerExit (PointerEventData eventData) {
		bIsHold = false;
		if (m_LongPressCoroutine != null) {
			StopCoroutine(m_LongPressCoroutine);
		}
		fCurHoldTime = fInitHoldTime;
	}

	private System.Collections.IEnumerator OnLongPress () {
		while (bIsHold == true) {
			yield return new WaitForSeconds(fCurHoldTime);
			OnLongPressEvent.Invoke();
			// With the defaults the intervals run 0.5, 0.4, 0.3, 0.2 and 0.1, then stay at the 0.1
			// floor.
			fCurHoldTime = Mathf.Clamp(fCurHoldTime + fDiffValue, fLowerLimit, fUpperLimit);
		}
	}
}
