/*
 * Shows the number of spins left, animates each change after the first value, and calls a stored
 * callback when the count reaches zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PKTourContestTopBarSpinTimes : MonoBehaviour
{
	public UILabel m_LeftSpinTimesLabel;
	public UISprite m_BackgroundLightSprite;
	public TweenRotation m_SpinIconSprite;
	
	private bool m_bIsFirstTimeUpdateFinish;
	
	private int m_iLeftSpinTimes;

	private TweenScale m_LeftSpinTimeTweenScale;

	public delegate void TimesLeftZeroCallBack();
	public TimesLeftZeroCallBack TimesLeftZeroCallBackAction;
	
	public void Awake()
	{
		m_bIsFirstTimeUpdateFinish = false;
		// -1 means no value yet, so the first SetLeftSpinTimes call is never skipped by the
		// equality test, even for zero.
		m_iLeftSpinTimes = -1;
        m_LeftSpinTimesLabel.text = "-";
		m_LeftSpinTimeTweenScale = m_LeftSpinTimesLabel.gameObject.GetComponent<TweenScale>();
	}
	
	public void SetLeftSpinTimes(int _spinTimes, TimesLeftZeroCallBack _timesLeftZeroCallbackFunc)
	{
		if(m_iLeftSpinTimes == _spinTimes) return;
		
		m_iLeftSpinTimes = _spinTimes;
		TimesLeftZeroCallBackAction = _timesLeftZeroCallbackFunc;
			
		m_LeftSpinTimesLabel.text = string.Format("{0}", m_iLeftSpinTimes);	

		// The first value appears without the pop, rotate and light effects; later changes play
		// them.
		if(m_bIsFirstTimeUpdateFinish)
		{
			ChangeNumberPerform();
		}
		
		if(m_iLeftSpinTimes == 0)
		{
			TimesLeftZeroCallBackAction();
		}

		m_bIsFirstTimeUpdateFinish = true;
    }

	public void DeductSpinTimes()
	{
		// Fires the callback stored by the last SetLeftSpinTimes call when the count goes from 1
		// to 0.
		m_iLeftSpinTimes--;
		m_LeftSpinTimesLabel.text = string.Format("{0}", m_iLeftSpinTimes);
		
		ChangeNumberPerform();;
		
		if(m_iLeftSpinTimes == 0)
		{
            TimesLeftZeroCallBackAction();
		}
	}

    private void ChangeNumberPerform()
	{
		m_LeftSpinTimeTweenScale.ResetToBeginning(true);
        m_LeftSpinTimeTweenScale.PlayForward();

        m_SpinIconSprite.ResetToBeginning(true);
		m_SpinIconSprite.PlayForward();

        StartCoroutine(SpinBGLight());
    }
	
	/// <summary>
	/// A second change within that second starts another coroutine, and the earlier one still hides
	/// the light at its own deadline.
	/// </summary>
	IEnumerator SpinBGLight()
	{
        m_BackgroundLightSprite.gameObject.SetActive(true);
		yield return new WaitForSeconds(1.0f);
		m_BackgroundLightSprite.gameObject.SetActive(false);
	}
}
