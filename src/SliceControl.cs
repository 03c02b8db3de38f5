/*
 * Turns each drag delta into a swipe direction and a strength from 0 to 1, reported through
 * OnEventHappening. OnEventHappen(true) is raised once when a drag first produces a direction, and
 * OnEventHappen(false) when the press is released after that. Start normalizes the inspector
 * settings, and SetSmooth and SetCorrection keep m_fFinalCorrection equal to smooth times
 * correction, the factor that scales every delta.
 */
using UnityEngine;

public class SliceControl : MonoBehaviour {
	public delegate void EventHappen(bool _isStart);
	public delegate void EventHappening(SliceType _type, float _fWeight);

	public EventHappen		OnEventHappen;
	public EventHappening	OnEventHappening;
	
	[HideInInspector]
	public float m_fLimit = 0f;
	[HideInInspector]
	public float m_fSmooth = 0f;
	[HideInInspector]
	public float m_fCorrection = 1f;
	[HideInInspector]
	public float m_fWeight = 0f;

	bool m_isWeight;
	bool m_isSendEvent;
	bool m_isEnabled = true;
	float m_fFinalCorrection;
	
	public enum SliceType 
	{
		NONE = 0,
		RIGHT,
		LEFT,
		UP,
		Down
	}
	
	public void SetCorrection(float _fCorrection)
	{
		m_fCorrection = _fCorrection;
		// Recomputed here so OnDrag uses the new factor on its next call.
		m_fFinalCorrection = m_fSmooth * m_fCorrection;
	}

	public void SetSmooth(float _fSmooth)
	{
		m_fSmooth = _fSmooth;
		m_fFinalCorrection = m_fSmooth * m_fCorrection;
	}

	public void SetEnabled(bool _isEnabled)
	{
		m_isEnabled = _isEnabled;
	}
	
	void OnPress(bool _isPress)
	{
		if (_isPress)
		{
			Vector3 startPoint = Input.mousePosition;
		}
		else if (m_isSendEvent)
		{
			if (OnEventHappen != null)
			{
				SendStartEvent(false);
			}
			m_isSendEvent = false;
		}
	}

	void OnDrag(Vector2 _DeltaV2)
	{

		if (m_isEnabled)
		{
			// m_fLimit is compared with the raw delta below, while these scaled sizes only pick
			// the dominant axis; equal sizes give no direction.
			float fMoveX = Mathf.Abs(_DeltaV2.x * m_fFinalCorrection);
			float fMoveY = Mathf.Abs(_DeltaV2.y * m_fFinalCorrection);
			SliceType type = SliceType.NONE;
			float fWeight = 1f;

			if (_DeltaV2.x > m_fLimit && fMoveX > fMoveY)
			{
				type = SliceType.RIGHT;
				if (m_isWeight)
				{
					// E.g. fMoveX 5, smooth 1, weight 8 gives 0.5; this is kept within 0 to 1
					// below.
					fWeight = (fMoveX - m_fSmooth) / m_fWeight;
				}
			}
			else if (_DeltaV2.x < -m_fLimit && fMoveX > fMoveY)
			{
				type = SliceType.LEFT;
				
				if (m_isWeight)
				{
					fWeight = (fMoveX - m_fSmooth) / m_fWeight;
				}
			}
			else if (_DeltaV2.y > m_fLimit && fMoveX < fMoveY)
			{
				type = SliceType.UP;

				if (m_isWeight)
				{
					fWeight = (fMoveY - m_fSmooth) / m_fWeight;
				}
			}
			else if (_DeltaV2.y < -m_fLimit && fMoveX < fMoveY)
			{
				type = SliceType.Down;

				if (m_isWeight)
				{
					fWeight = (fMoveY - m_fSmooth) / m_fWeight;
				}
			}

			if (type != SliceType.NONE)
			{
				if (OnEventHappening != null)
				{
					if (fWeight > 1f)
					{
						fWeight = 1f;
					}
					else if (fWeight < 0f)
					{
						fWeight = 0f;
					}

					// The start event is raised only when OnEventHappening is also set, since this
					// sits inside that check.
					if (OnEventHappen != null && !m_isSendEvent)
					{
						SendStartEvent(true);
						m_isSendEvent = true;
					}
					OnEventHappening(type, fWeight);
				}
			}
		}
	}
	
	void SendStartEvent(bool _isStart)
	{
		OnEventHappen (_isStart);
	}

	void Start () 
	{
		// Negative inspector values are made positive; a weight of zero turns weighting off, so
		// fWeight stays 1.
		m_fLimit = Mathf.Abs (m_fLimit);
        m_fWeight = Mathf.Abs (m_fWeight);

		m_isWeight = (m_fWeight > 0);

		// Zero smooth or correction is replaced by 1 so the final factor never scales deltas to
		// nothing.
		if (m_fSmooth == 0)
		{
			m_fSmooth = 1f;
		}

		if (m_fCorrection == 0)
		{
			m_fCorrection = 1f;
		}
		
		m_fFinalCorrection = m_fSmooth * m_fCorrection;
	}
}
