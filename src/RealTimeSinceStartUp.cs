/*
 * Keeps a server-clock estimate in a singleton. SetTimeFromServer stores a server reference time
 * and restarts an elapsed-time counter. A per-frame coroutine and the AppActiveStatus duration
 * callback both add to that counter. GetServerTime sums the reference and the counter, both in
 * millionths of a second.
 */
using System.Collections;
using UnityEngine;
using Ark;
using System;
using System.Collections.Generic;

public class RealTimeSinceStartUp
{
    public delegate void TimeUpCallBack();
	public TimeUpCallBack TimeUpCallBackAction;

    public delegate void EventCallBack();
    public EventCallBack EventCallBackAction;

    private static RealTimeSinceStartUp _instance;
	private long m_lServerStartUpTime;
	/// <summary>
	/// -1 means not yet synced, and reads then give 0; SetTimeFromServer resets it to 0.
	/// </summary>
	private long m_lRealTime = -1;

	private RealTimeSinceStartUp() 
    {
    }

    private Coroutine m_CounterCoroutine;

    public static RealTimeSinceStartUp Instance
    {
        get
        {
            if (_instance == null)
                _instance = new RealTimeSinceStartUp();
            return _instance;
        }
    }

    void RegisterDelegate()
    {
        AppActiveStatus.s_DurationCallback += new VoidFloatCallBack(AppBack);
    }

    void UnregisterDelegate()
    {
        AppActiveStatus.s_DurationCallback -= new VoidFloatCallBack(AppBack);
    }

	public void SetTimeFromServer(long _serverTime)
	{
        // Removing before adding keeps a single subscription when the server time is set again.
        UnregisterDelegate();
        RegisterDelegate();
		m_lServerStartUpTime = _serverTime;
        m_lRealTime = 0;
        // Stops the previous counter so that two coroutines never both add frame time.
        if (m_CounterCoroutine != null) {
            ArkUtility.StopAsyncByCoroutine (m_CounterCoroutine);
        }
        m_CounterCoroutine = ArkUtility.StartAsyncAndReturn(Counter());
	}
    
	private IEnumerator Counter()
	{
        while (true)
        {
            // Seconds scaled by 1e6, so a 0.016 s frame adds 16000.
            m_lRealTime += (long)(Time.deltaTime * 1e6f);
            yield return new WaitForEndOfFrame();
        }
    }

    void AppBack(float _fDeltaTime)
    {
        m_lRealTime += (long)(_fDeltaTime * 1e6f);
    }

    public double GetServerTime()
    {
        // Long division truncates to whole seconds, so 1,500,000 + 2,700,000 = 4,200,000 gives 4.
        return (m_lServerStartUpTime + m_lRealTime)/ 1000000;
    }

    public System.DateTime GetServerDateTime()
    {
        // The base is the Unix epoch shifted forward by eight hours.
        DateTime datetimenow = new System.DateTime(1970, 1, 1, 8, 0, 0).AddSeconds(GetServerTime());
            return datetimenow;
    }
}
