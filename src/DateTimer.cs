using System;
using System.Globalization;

/// <summary>
/// A wall-clock timer (survives app restarts): counts seconds since its last reset, which can be
/// saved as a string (GetLastTime) and restored (SetLastTime).
/// </summary>
public class DateTimer
{
    private DateTime m_LastTime = DateTime.UtcNow;

    public DateTimer()
    {
    }

    /// <summary>Starts from a saved last time (GetLastTime).</summary>
    public DateTimer(string sLastTime)
    {
        SetLastTime(sLastTime);
    }

    public void Reset()
    {
        m_LastTime = DateTime.UtcNow;
    }

    /// <summary>Seconds since the last reset.</summary>
    public double GetTime()
    {
        return (DateTime.UtcNow - m_LastTime).TotalSeconds;
    }

    public bool IsAbove(double dSeconds, bool bAutoReset)
    {
        if (GetTime() >= dSeconds)
        {
            if (bAutoReset)
            {
                Reset();
            }
            return true;
        }
        return false;
    }

    public string GetLastTime()
    {
        return m_LastTime.ToString("o", CultureInfo.InvariantCulture);
    }

    public void SetLastTime(string sLastTime)
    {
        DateTime time;
        if (DateTime.TryParse(sLastTime, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out time))
        {
            m_LastTime = time.ToUniversalTime();
        }
    }
}
