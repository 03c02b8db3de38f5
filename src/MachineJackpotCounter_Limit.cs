/*
 * Jackpot counter for a limited jackpot that shows its remaining lifetime. For LIMIT events,
 * SetJackpotCounter starts a coroutine that reads the lifetime from JackpotNumberCount once a
 * second and formats it into m_fLimitCountLabel. Start subscribes to the app-duration callback,
 * and OnDisable unsubscribes and stops the countdown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/*只有台灣地區會有這功能 一個全服 限量的JP*/
public class MachineJackpotCounter_Limit : MachineJackpotCounter_Base 
{
	public UILabel m_fLimitCountLabel;

	private bool m_isLimitCount = false;
	private int m_iLimitTime = -1;

	protected override void Start ()
	{
		RegisterEvent();
	}
	
	void OnDisable()
	{
		DeRegisterEvent();
		m_isLimitCount = false;
	}
	
	void RegisterEvent()
	{
		AppActiveStatus.s_DurationCallback += AppBack;
	}
	
	void DeRegisterEvent()
	{
		AppActiveStatus.s_DurationCallback -= AppBack;
	}

	public override void SetJackpotCounter (MachineIconJPData vData)
	{
		base.SetJackpotCounter (vData);

        // Only LIMIT jackpots start the once-a-second countdown, and only once while enabled
        // (OnDisable, which stops it, clears the flag).
        if (vData.m_EventType == JackpotEvent.LIMIT)
        {
			if( !m_isLimitCount )
            {
				m_isLimitCount = true;
				SetLimitTimeCount( GetJPLifeTime );
			}
		}
	}

	/*需要計時的JP*/
	private void SetLimitTimeCount( int _iEndTime )
	{
		m_iLimitTime = _iEndTime;
		// Shows the starting time at once, so the label has text during the first one-second wait.
		SetLimitTimtLabel( BaseFunc.getTimeString(m_iLimitTime));
		StartCoroutine(LimitTimeCount());
	}
	
	IEnumerator LimitTimeCount()
	{
		WaitForSeconds _Wait = new WaitForSeconds( 1.0f );
		while( m_isLimitCount )
		{
			yield return _Wait;
			SetLimitTimtLabel( BaseFunc.getTimeString(GetJPLifeTime) );
		}
		m_isLimitCount = false;
	}

	private int GetJPLifeTime
	{
		get
		{
			int _iTime = 0;
			_iTime =(int)JackpotNumberCount.MonoRef.GetJPLifeTime( m_sGameID , m_type );
			return _iTime;
		}
	}

	private void SetLimitTimtLabel( string _sText )
	{
		MultLang.SetLabel(m_fLimitCountLabel, _sText);
	}

	private void AppBack(float _fTime)
	{
		// Subtracts the reported duration, truncated to whole seconds, from the stored start time.
		m_iLimitTime = m_iLimitTime - (int)_fTime;
	}
}
