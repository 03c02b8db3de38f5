/*
 * Turns a held press, or auto-play, into repeated fire calls at most once every 0.25 s, checked in
 * FixedUpdate. The auto-play state arrives through a static event that is subscribed only while
 * this component is enabled.
 */
using UnityEngine;
using OceanKing;

public class OceanKing_TouchScreen : MonoBehaviour 
{
	private bool m_bIsTouch;
	private bool m_bIsAutoPlay;

	private	float m_fTouchCounter = -1f;
	private float m_fDelay = 0.25f;
	
	private void OnPress(bool isPressed)
	{
		if(isPressed)
		{
			// Backdates the timer by the delay, so the first shot fires on the first tick after
			// time moves on.
			m_fTouchCounter = Time.time - m_fDelay;
			m_bIsTouch = true;
		}
		else
		{
			// Under auto-play the timer keeps running after release, so firing continues.
			if(!m_bIsAutoPlay)
				m_fTouchCounter = -1;
			m_bIsTouch = false;
		}	
	}

	private bool IsFireCounter() 
	{	
		if(m_fTouchCounter >= 0f && (Time.time - m_fTouchCounter) > m_fDelay)
		{
			m_fTouchCounter = Time.time;
			return true;
		}
		return false;
	}

	private void IsAutoPlay(bool _IsPlay) 
	{
		m_bIsAutoPlay = _IsPlay;

		if(!_IsPlay)
			m_fTouchCounter = -1f;
		else
			m_fTouchCounter = Time.time;
	}


	void OnEnable()
	{
		OceanKing_UIPlayerControl.OnAutoPlayEvent += IsAutoPlay;
	}
	
	void OnDisable()
	{
		OceanKing_UIPlayerControl.OnAutoPlayEvent -= IsAutoPlay;
	}
	
	void FixedUpdate()
	{
		// A held press fires with true and auto-play fires with false; both share one timer, so
		// they never double the rate.
		if(m_bIsTouch && IsFireCounter())
		{
			OceanKing_WeaponSystem.Instance.TouchsControl(true);
		}
		else if(m_bIsAutoPlay && IsFireCounter())
		{
			OceanKing_WeaponSystem.Instance.TouchsControl(false);
		}
	}
}
