/*
 * Holds one moment as a DateTime together with two values derived from it: a Unix timestamp in
 * microseconds and an int date in yyyyMMdd form. Each constructor and Reset overload converts its
 * input to a DateTime and passes it to the private Reset, which recomputes both derived values.
 * The properties read those values back as whole seconds, fractional seconds or microseconds.
 */
using System;

/// <summary>
/// 時間資料.
/// 紀錄當下時間，時間格式為Unix時間戳記
/// </summary>
public class TimeData
{
    public TimeData()
    {
        Reset();
    }

    public TimeData(long lTimeStamp)
    {
        Reset(lTimeStamp);
    }


    /// <summary>
    /// Gives Unix seconds, with the fraction, for the current UTC time moved fSec seconds ahead.
    /// </summary>
    public static double GetTimestamp_10_Decimal_AddSec(float fSec)
    {
        DateTime targetNow = DateTime.UtcNow.AddSeconds(fSec);
        // Uses UTC, so the result does not depend on the device's time zone.
        double timestamp = (targetNow - new System.DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds;
        return timestamp;
    }

    public void Reset()
    {
        Reset(DateTime.UtcNow);
    }

    public void NowAddSec(float fSec)
    {
        DateTime targetNow = DateTime.UtcNow.AddSeconds(fSec);
        Reset(targetNow);
    }

    public void ResetTimeStamp10(long lTimeStamp10)
    {
        Reset(BaseFunc.ConvertFromUnixTimestamp(lTimeStamp10));
    }

    /// <summary>
    /// Takes microseconds; 1,700,000,000,123,456 becomes 1,700,000,000.123456 seconds.
    /// </summary>
    public void Reset(long lTimeStamp)
    {
        //lTimeStamp 16位數
        Reset(BaseFunc.ConvertFromUnixTimestamp(lTimeStamp / 1e6));
    }

    private void Reset(DateTime now)
    {
        m_DateTime = now;
        // The date is read 8 hours ahead of the stored time, so 16:00 UTC or later already counts
        // as the next day.
        DateTime cDate = m_DateTime.AddHours(8);
        m_iDate = Convert.ToInt32(string.Format("{0:yyyyMMdd}", cDate));
        // Milliseconds are multiplied by 1000, so the stored value is in microseconds.
        m_lTimestamp = (long)(m_DateTime.Subtract(new System.DateTime(1970, 1, 1)).TotalMilliseconds * 1000);
    }


    /// <summary>
    /// Integer division drops the fraction; 1,700,000,000,999,999 gives 1,700,000,000.
    /// </summary>
    public int Timestamp_10
    {
        get { return (int)(m_lTimestamp / 1000000);}
    }
    public long Timestamp_16
    {
        get { return m_lTimestamp; }
    }

    public double Timestamp_10_Decimal
    {
        get { return m_lTimestamp / 1e6; }
    }
    public int Date
    {
        get { return m_iDate; }
    }

    private int m_iDate;
    private long m_lTimestamp;
    private DateTime m_DateTime = new DateTime();
    public DateTime SystemDateTime
    {
        get { return m_DateTime; }
    }
}
