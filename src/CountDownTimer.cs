/*
 * Counts down seconds and writes the remaining time to a UILabel in one of several formats. A
 * caller sets a length with SetCountDownTime or an end with SetTargetTimestamp, may add a one-shot
 * threshold event, and then calls StartCounting. StartCounting runs CountingByTarget, which
 * recomputes from the clock every 0.1 s, or CountingByCoroutine, which subtracts one second per
 * tick, as m_CDMethods selects. The clock is server time whenever NetCnct.Instance exists,
 * otherwise device time. Time spent in the background is subtracted through AppBack.
 */
using UnityEngine;
using System;
using System.Collections;
using Ark;

public class CountDownTimer : MonoBehaviour {

    #region 公開變數
    // 倒數時間輸出目標
    public UILabel m_TimerLabel;
    // 字串格式，為計時器前的字串
    public string m_StringFormat = string.Empty;
    [HideInInspector]
    public CDMethods m_CDMethods;
    #endregion

    #region 私有變數

    /// <summary>
    /// Remaining seconds; this can end slightly below zero because ticks are discrete.
    /// </summary>
    private double m_dCDTime;
    /// <summary>
    /// The end point, in seconds since the same epoch every method here uses.
    /// </summary>
    private double m_dTargetTimestamp;

    private System.DateTime m_DateTimeNow
    {
        get
        {
            // Whenever a NetCnct instance exists, every timestamp below is read from the server
            // clock instead of the device clock.
            if (NetCnct.Instance != null)
            {
                return RealTimeSinceStartUp.Instance.GetServerDateTime();
            }
            else
            {
                return System.DateTime.Now;
            }
        }
    }

    private Coroutine m_CountingCoroutine;
    #region 輸出格式設定，可以被外部選擇格式
    public enum TimeFormat
    {
        HH_MM_ss ,
        MM_ss      ,
        mm_ss      ,
        s,
        TRY_DD_HH_MM_ss ,
        DD_HH_MM_ss,
        HH_MM_ss_WithChar,
    }

    [Header("Parameter Settings")]
    public TimeFormat m_TimeFormat = TimeFormat.MM_ss; //預設
    #endregion

    #region 進階參數

    //倒數來源選擇
    public enum CDMethods
    {
        DEVICE_TIMESTAMP,
        COROUTINE,
    }
    //do what you want when time up.
    public delegate void TimeUpCallBack ();
    /// <summary>
    /// Called once when counting ends; each Set call replaces it rather than adding to it.
    /// </summary>
    public TimeUpCallBack TimeUpCallBackAction = null;

    //trigger when left time
    private double m_dLeftTimeForTriggerEvent;
    public delegate void EventCallBack();
    public EventCallBack EventCallBackAction = null;

    #endregion

    #endregion

    #region Unity 內建函式

    void Awake()
    {
        RegisterDelegate();
    }

    void OnDestroy()
    {
        UnregisterDelegate();

        if (m_CountingCoroutine != null)
        {
            ArkUtility.StopAsyncByCoroutine(m_CountingCoroutine);
        }
    }

    #region Hand App pause/resume events
    void RegisterDelegate()
    {
        // AppBack receives the background duration in seconds. It is registered in Awake and
        // removed in OnDestroy, so a destroyed timer is not called.
        AppActiveStatus.s_DurationCallback += AppBack;
    }

    void UnregisterDelegate()
    {
        AppActiveStatus.s_DurationCallback -= AppBack;
    }
    #endregion

    #endregion

    #region 自訂函式

    public double CountDownTime { get { return m_dCDTime; } }

    /// <summary>
    /// 設定倒數時間
    /// </summary>
    /// <param name="_seconds"></param>
    /// <param name="_callbackFunc"></param>
    public void SetCountDownTime(double _seconds, TimeUpCallBack _callbackFunc = null)
    {
        m_dCDTime = _seconds;
        TimeUpCallBackAction = _callbackFunc;

        // Every timestamp here is measured from this same fixed epoch, so a target passed to
        // SetTargetTimestamp must use it too. For example, now 1000 and 90 s give a target of
        // 1090.
        DateTime epochStart = new System.DateTime(1970, 1, 1, 8, 0, 0);
        double dCurrentTimestamp = (m_DateTimeNow - epochStart).TotalSeconds;
        m_dTargetTimestamp = dCurrentTimestamp + _seconds;

        // The label shows the starting value at once instead of waiting for the first tick.
        if (m_TimerLabel != null)
            if (string.IsNullOrEmpty(m_StringFormat))
                m_TimerLabel.text = getTimeString(m_dCDTime);
            else
                m_TimerLabel.text = m_StringFormat + getTimeString(m_dCDTime);
    }

    /// <summary>
    /// 設定倒數的時間， by timestamp.
    /// </summary>
    /// <param name="_targetTime"></param>
    /// <param name="_callbackFunc"></param>
    public void SetTargetTimestamp(double _targetTime, TimeUpCallBack _callbackFunc)
    {
        m_dTargetTimestamp = _targetTime;
        TimeUpCallBackAction = _callbackFunc;

        DateTime epochStart = new System.DateTime(1970, 1, 1, 8, 0, 0);
        double dCurrentTimestamp = (m_DateTimeNow - epochStart).TotalSeconds;
        // A target that is already in the past gives a negative remaining time.
        m_dCDTime = m_dTargetTimestamp - dCurrentTimestamp;

        if (m_TimerLabel != null)
            if (string.IsNullOrEmpty(m_StringFormat))
                m_TimerLabel.text = getTimeString(m_dCDTime);
            else
                m_TimerLabel.text = m_StringFormat + getTimeString(m_dCDTime);
    }

    /// <summary>
    /// Add a event call for specified left time.
    /// </summary>
    public void SetTriggerEventCallback(double _leftTime, EventCallBack _callbackFunc)
    {
        // The threshold is in seconds and stays zero until set. Nothing starts here, and the event
        // fires at most once per setting.
        m_dLeftTimeForTriggerEvent = _leftTime;
        EventCallBackAction = _callbackFunc;
    }

    /// <summary>
    /// 開始計時， this func is not auto called.
    /// 在StartCounting 之前需要手動 SetCountDownTime
    /// </summary>
    public void StartCounting()
    {
        // Stops any earlier run so that only one coroutine writes m_dCDTime. If the remaining time
        // is already zero or less, the loop is skipped and the time-up callback runs on the first
        // step without any wait.
        if(this.m_CountingCoroutine != null)
        {
            ArkUtility.StopAsyncByCoroutine(this.m_CountingCoroutine);
        }

        if (this.m_CDMethods == CDMethods.DEVICE_TIMESTAMP)
            this.m_CountingCoroutine = ArkUtility.StartAsyncAndReturn(CountingByTarget());
        else
            this.m_CountingCoroutine = ArkUtility.StartAsyncAndReturn(CountingByCoroutine());
    }

    public void StopCounting()
    {
        if(this.m_CountingCoroutine != null)
        {
            ArkUtility.StopAsyncByCoroutine(m_CountingCoroutine);
        }
    }

    /// <summary>
    /// 給外部類別取得時間
    /// </summary>
    public double getCountDownTime()
    {
        return m_dCDTime;
    }

    /// <summary>
    /// 清除function
    /// </summary>
    public void CleanCallback(TimeUpCallBack _callbackFunc = null)
    {
        // Removes that delegate if it is present; passing null leaves the callback unchanged.
        TimeUpCallBackAction -= _callbackFunc;
    }

    /// <summary>
    /// calc remain time by device timestamp.
    /// </summary>
    /// <returns></returns>
    IEnumerator CountingByTarget()
    {
        while (m_dCDTime > 0)
        {
            yield return new WaitForSeconds(0.1f);

            DateTime epochStart = new System.DateTime(1970, 1, 1, 8, 0, 0);
            double dCurrentTimestamp = (m_DateTimeNow - epochStart).TotalSeconds;
            // The remaining time is recomputed from the clock on each tick rather than
            // accumulated, so slow frames add no error. For example, target 1090 and now 1085.3
            // give 4.7.
            m_dCDTime = m_dTargetTimestamp - dCurrentTimestamp;

            if (m_TimerLabel != null)
                if (string.IsNullOrEmpty(m_StringFormat))
                    m_TimerLabel.text = getTimeString(m_dCDTime);
                else
                    m_TimerLabel.text = m_StringFormat + getTimeString(m_dCDTime);

            //剩餘時間小於某個時間點就觸卡
            if (m_dCDTime < m_dLeftTimeForTriggerEvent && EventCallBackAction != null)
            {
                // The check is strict and the callback is cleared after one call: with a threshold
                // of 10, it fires on the first tick below 10.
                EventCallBackAction();
                EventCallBackAction = null;
            }
        }

        // One more label update after the loop; most formats clamp a negative value to zero.
        if (m_TimerLabel != null)
            if (string.IsNullOrEmpty(m_StringFormat))
                m_TimerLabel.text = getTimeString(m_dCDTime);
            else
                m_TimerLabel.text = m_StringFormat + getTimeString(m_dCDTime);

        if (TimeUpCallBackAction != null)
            TimeUpCallBackAction();
    }

    /// <summary>
    /// calc remain time by coroutine.
    /// </summary>
    /// <returns></returns>
    IEnumerator CountingByCoroutine()
    {
        //倒數計時
        while (m_dCDTime > 0)
        {
            // WaitForSeconds uses scaled time, so this mode follows Time.timeScale and never reads
            // the clock.
            yield return new WaitForSeconds(1f); //每次減一秒
            // A fractional start stays fractional: 2.5 goes to 1.5, 0.5 and -0.5, stopping after
            // three ticks.
            m_dCDTime--;

            //將秒數轉為 時：分：秒
            if (m_TimerLabel != null)
            {
                if (string.IsNullOrEmpty(m_StringFormat))
                    m_TimerLabel.text = getTimeString(m_dCDTime);
                else
                    m_TimerLabel.text = m_StringFormat + getTimeString(m_dCDTime);
            }

            //剩餘時間小於某個時間點就觸卡
            if (m_dCDTime < m_dLeftTimeForTriggerEvent && EventCallBackAction != null)
            {
                EventCallBackAction();
                EventCallBackAction = null;
            }
        }

        if (TimeUpCallBackAction != null)
            TimeUpCallBackAction();
    }
    /// <summary>
    /// Splits the seconds into fields according to m_TimeFormat, flooring each field. Every format
    /// except s clamps negatives to zero.
    /// </summary>
    private string getTimeString(double dTime)
    {
        switch(m_TimeFormat)
        {
            // Days appear only above 86400 s. 90061 gives 01:01:01:01, but exactly 86400 gives
            // 00:00:00 because hours wrap at 24.
            case TimeFormat.TRY_DD_HH_MM_ss:
                if (dTime < 0)
                    dTime = 0;

                //秒數
                int _iSeconds = Mathf.FloorToInt((float)(dTime % 60));
                //分鐘數
                int _iMinutes = Mathf.FloorToInt((float)(dTime / 60) % 60);
                //小時
                int _iHours = Mathf.FloorToInt((float)(dTime / 3600) % 24);
                //天數
                int _iDays = Mathf.FloorToInt((float)(dTime / 86400));
                //如果為一天以上顯示 天:時:分:秒
                if (dTime > 86400)
                {
                    return string.Format("{0:00}:{1:00}:{2:00}:{3:00}", _iDays, _iHours, _iMinutes, _iSeconds);
                }
                //小於一天顯示 為時:分:秒
                else
                {
                    return string.Format("{0:00}:{1:00}:{2:00}", _iHours, _iMinutes, _iSeconds);
                }
            case TimeFormat.DD_HH_MM_ss:
                if (dTime < 0)
                    dTime = 0;

                //秒數
                _iSeconds = Mathf.FloorToInt((float)(dTime % 60));
                //分鐘數
                _iMinutes = Mathf.FloorToInt((float)(dTime / 60) % 60);
                //小時
                _iHours = Mathf.FloorToInt((float)(dTime / 3600) % 24);
                //天數
                _iDays = Mathf.FloorToInt((float)(dTime / 86400));

                return string.Format("{0:00}:{1:00}:{2:00}:{3:00}", _iDays, _iHours, _iMinutes, _iSeconds);
            // Hours are not wrapped: 90061 gives 25:01:01.
            case TimeFormat.HH_MM_ss:
                if (dTime < 0)
                    dTime = 0;

                //秒數
                _iSeconds = Mathf.FloorToInt((float)(dTime % 60));
                //分鐘數
                _iMinutes = Mathf.FloorToInt((float)(dTime / 60) % 60);
                //小時
                _iHours = Mathf.FloorToInt((float)(dTime / 60 / 60));

                return string.Format("{0:00}:{1:00}:{2:00}", _iHours, _iMinutes, _iSeconds);
            case TimeFormat.HH_MM_ss_WithChar:
                if (dTime < 0)
                    dTime = 0;

                //秒數
                _iSeconds = Mathf.FloorToInt((float)(dTime % 60));
                //分鐘數
                _iMinutes = Mathf.FloorToInt((float)(dTime / 60) % 60);
                //小時
                _iHours = Mathf.FloorToInt((float)(dTime / 60 / 60));

                return string.Format("{0:00}h:{1:00}m:{2:00}s", _iHours, _iMinutes, _iSeconds);
            // Minutes are not wrapped: 3725 gives 62:05.
            case TimeFormat.MM_ss:
                if (dTime < 0)
                    dTime = 0;

                //秒數
                _iSeconds = Mathf.FloorToInt((float)(dTime % 60));
                //分鐘數
                _iMinutes = Mathf.FloorToInt((float)(dTime / 60));

                return string.Format("{0:00}:{1:00}", _iMinutes, _iSeconds);
            // Like MM_ss, but the minutes are not padded: 65 gives 1:05.
            case TimeFormat.mm_ss:
                if (dTime < 0)
                    dTime = 0;

                //秒數
                _iSeconds = Mathf.FloorToInt((float)(dTime % 60));
                //分鐘數
                _iMinutes = Mathf.FloorToInt((float)(dTime / 60));

                return string.Format("{0}:{1:00}", _iMinutes, _iSeconds);
            // No clamping here: -0.5 floors to -1 and prints as -01.
            case TimeFormat.s:
                _iSeconds = Mathf.FloorToInt((float)dTime);

                return string.Format("{0:00}", _iSeconds);
            default:
                return "ERROR";
        }
    }

    void AppBack( float _fDeltaTime)
    {
        // Only whole seconds are subtracted, so 12.9 s removes 12. In timestamp mode, the next
        // tick recomputes from the clock and overwrites this value.
        m_dCDTime -= (int)_fDeltaTime;
    }

    #endregion
}
