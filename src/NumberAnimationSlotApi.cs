/// <summary>
/// The calls the slot framework (ALLAVEX/QUAVATO counters, jackpot pools, win labels) makes on
/// NumberAnimation, laid over the count logic in NumberAnimation.cs.
/// </summary>
public partial class NumberAnimation
{
    bool m_bIsFinishAnim = true;

    public double currentNumber
    {
        get { return m_dCurrentNumber; }
        set { SetCurrentNumber(value); }
    }

    public double targetNumber { get { return m_dTargetNumber; } }

    public float totalAnimationTime
    {
        get { return m_fTotalAnimationTime; }
        set { m_fTotalAnimationTime = value; }
    }

    /// <summary>
    /// True once the count has reached its target. Setting false after a new target waits for
    /// that count; setting true marks the count done.
    /// </summary>
    public bool IsFinishAnim
    {
        get { return m_bIsFinishAnim || !IsPlaying; }
        set { m_bIsFinishAnim = value; }
    }

    public double GetCurrentNumber() { return m_dCurrentNumber; }

    /// <summary>Current and target both become the number, shown at once.</summary>
    public void SetNumberNow(double _dNumber)
    {
        SetAnimation(false);
        SetNowNumber(_dNumber);
    }

    /// <summary>Only the shown number changes; a running count goes on toward its target.</summary>
    public void SetCurrentNumberNow(double _dNumber)
    {
        m_dCurrentNumber = _dNumber;
        if (m_TargetnNumberUI != null)
            SetNumberLabel();
    }

    /// <summary>
    /// Counts to the target over totalAnimationTime. _isContinue keeps the running schedule
    /// (a rolling jackpot pool); otherwise the count starts afresh from the shown number.
    /// </summary>
    public void SetTargetNumberAnimation(double _dTargetNumber, bool _isContinue = false)
    {
        m_bIsFinishAnim = false;
        if (_isContinue && m_iNowCountTime > 0)
            SetTargetNumberContinue(_dTargetNumber);
        else
            SetTargetNumberWithAnumation(_dTargetNumber);
    }

    public void SetTargetNumberAnimationEx(double _dTargetNumber, float _fTotalTime, bool _isContinue = false)
    {
        SetTargetNumber(_dTargetNumber, _fTotalTime, _isContinue);
    }

    /// <summary>A time of zero or less shows the target at once.</summary>
    public void SetTargetNumber(double _dTargetNumber, float _fTotalTime, bool _isContinue = false)
    {
        if (_fTotalTime <= 0f)
        {
            SetNumberNow(_dTargetNumber);
            return;
        }
        m_fTotalAnimationTime = _fTotalTime;
        SetTargetNumberAnimation(_dTargetNumber, _isContinue);
    }
}
