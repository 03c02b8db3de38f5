/*
 * Calls a callback after a set number of seconds, either once or repeatedly, using a coroutine
 * started through ArkUtility. Start resets the timer and begins the loop, Pause stops the
 * coroutine, and Resume restarts it without resetting the timer. Dispose stops the loop for good
 * and clears the callback.
 */
using System;
using Ark;
using UnityEngine;
using System.Collections;


public class Updater : IDisposable
{
	public delegate void OnTriggerEvent();

	public OnTriggerEvent OnTrigger;

	private float _fTriggerTime;

	/// <summary>
	/// 重複觸發事件
	/// </summary>
	private bool m_bIsRepeat;

	private bool m_bIsUpdating;

	private bool m_bDispossed;

	private Timer m_timer = new Timer();

	private IEnumerator m_updateRoutine;

	public Updater( float _fTriggerTime, OnTriggerEvent _event, bool _bIsRepeat = false )
	{
		m_fTriggerTime = _fTriggerTime;
		OnTrigger += _event;
		m_bIsRepeat = _bIsRepeat;
	}

	public float m_fTriggerTime
	{
		get{ return _fTriggerTime; }
		// Negative times are clamped to 0; for example, -5 becomes 0, which makes the loop yield
		// every frame.
		set{ _fTriggerTime = Mathf.Max( 0.0f, value ); }
	}

	public bool _bIsUpdating
	{
		get{ return m_bIsUpdating; }
	}

	#region Constructor & Destructor

	~Updater()
	{
		Dispose( false );
	}
	#endregion

	private IEnumerator Update()
	{
		while( m_bIsUpdating )
		{
			if( m_timer.IsAbove( m_fTriggerTime, m_bIsRepeat ) )
			{
				if( OnTrigger != null )
					OnTrigger();

				if( !m_bIsRepeat )
				{
					m_bIsUpdating = false;
				}
			}

			// The loop sleeps for the remaining time instead of polling every frame. Once that
			// remainder is zero or less, it yields a single frame.
			var fLeftTime = m_fTriggerTime - m_timer.GetTime();
			if( fLeftTime > 0.0f )
				yield return new WaitForSeconds( fLeftTime );
			else
				yield return null;

		}
	}

	public void Start()
	{
		m_timer.Reset();
		Resume();
	}

	public void Pause()
	{
		m_bIsUpdating = false;
		if( m_updateRoutine != null )
			ArkUtility.StopAsync( m_updateRoutine );
	}

	public void Resume()
	{
		// Checking m_bIsUpdating first keeps repeated Resume calls from starting a second
		// coroutine.
		if( !m_bIsUpdating )
		{
			m_bIsUpdating = true;
			if( m_updateRoutine != null )
				ArkUtility.StopAsync( m_updateRoutine );
			m_updateRoutine = Update();
			ArkUtility.StartAsync( m_updateRoutine );
		}
	}

	public void Reset( float _fTriggerTime )
	{
		m_fTriggerTime = _fTriggerTime;
		m_timer.Reset();
	}

	public void Stop()
	{
		Dispose();
	}

	public void Dispose()
	{
		Dispose( true );
		GC.SuppressFinalize( this );
	}

	private void Dispose( bool _bDispossing )
	{
		if( !m_bDispossed )
		{
			m_bIsUpdating = false;
			OnTrigger = null;

			// The finalizer path skips StopAsync and only clears the flag, which still ends the
			// loop at its next check.
			if( _bDispossing && m_updateRoutine != null )
				ArkUtility.StopAsync( m_updateRoutine );
		}
		m_bDispossed = true;
	}
}
