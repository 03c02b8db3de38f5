/*
 * Keeps a running clock based on a TimeData base time that Reset sets from the server or Init sets
 * from the device clock. The current time is the base plus the Unity unscaled time that has passed
 * since that call. AdjTimeStamp converts device Unix seconds into the same timeline by using the
 * device time recorded at the last Reset.
 */
using System;
using UnityEngine;

/// <summary>
/// Unix時間戳記.
/// </summary>
public class TimeStamper
{
    #region interface
    public bool GetServerAdj
    {
        get { return m_bServerAdj; }
    }

    public long GetNow_16
    {
        // Elapsed seconds are scaled to microseconds; a base of 1,000,000,000,000,000 plus 2.5 s
        // gives 1,000,000,002,500,000.
        get { return m_BaseTimeStamp.Timestamp_16 + (long)(GetTime() * 1e6f); }
    }

    public long GetNow_10
    {
        get { return m_BaseTimeStamp.Timestamp_10 + (long)GetTime(); }
    }

    public double GetNow_10_Decimal
    {
        get { return m_BaseTimeStamp.Timestamp_10_Decimal + GetTime(); }
    }

    public long GetBase_16
    {
        get { return m_BaseTimeStamp.Timestamp_16; }
    }

    public long GetBase_10
    {
        get { return m_BaseTimeStamp.Timestamp_10; }
    }

    public double GetBase_10_Decimal
    {
        get { return m_BaseTimeStamp.Timestamp_10_Decimal; }
    }

    public int GetBase_Date
    {
        get { return m_BaseTimeStamp.Date; }
    }


    /// <summary>
    /// With a server base of 1000 s, a device time of 900 s recorded at Reset and an input of 950,
    /// the result is 1050.
    /// </summary>
    public long AdjTimeStamp(long lLocalTimeStamp_10)
    {
        long lLocalTimeOffset = lLocalTimeStamp_10 - m_lLocalTimeStampAtServerAdj;
        long result = m_BaseTimeStamp.Timestamp_10 + lLocalTimeOffset;

        return result;
    }
    #endregion
    #region private
    // reset by server
    private TimeData m_BaseTimeStamp = new TimeData();
    private bool m_bServerAdj = false;
    private long m_lLocalTimeStampAtServerAdj;

    // use for calc delta time
    private float m_BaseUnscaledTime;

    public void Reset(long lTimeStamp_16)
    {
        m_BaseUnscaledTime = Time.unscaledTime;
        m_BaseTimeStamp.Reset(lTimeStamp_16);

        // Whole device Unix seconds are recorded at the moment of the server adjustment so that
        // AdjTimeStamp can measure offsets from it.
        m_lLocalTimeStampAtServerAdj = (long)(DateTime.UtcNow.Subtract(new System.DateTime(1970, 1, 1)).TotalMilliseconds / 1000);

        m_bServerAdj = true;
    }

    public void Init()
    {
        m_BaseUnscaledTime = Time.unscaledTime;
        m_BaseTimeStamp.Reset();
    }

    /// <summary>
    /// Uses unscaled time, so pausing or slowing Time.timeScale does not affect the clock.
    /// </summary>
    public float GetTime()
    {
        float now = Time.unscaledTime;
        float result = now - m_BaseUnscaledTime;

        return result;
    }
    #endregion
}
