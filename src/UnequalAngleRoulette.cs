/*
 * Spins a roulette wheel whose slices have unequal sizes and brings it to rest inside a chosen
 * slice. StartRotate begins the spin, and SetAwardIndex picks a random stop angle in the award
 * slice. From that angle it works out where full-speed spinning must switch to braking.
 * FixedUpdate then runs a state machine through acceleration, full speed, deceleration, a slower
 * second rotation, an optional roll back, and the end. During the spin every angle change goes
 * through m_currentZ, which wraps the angle and tracks the slice under the arrow, firing
 * OnArrowIndexChange and tick audio.
 */
using UnityEngine;

public class UnequalAngleRoulette : MonoBehaviour
{
    public enum RotateDirection
    {
        /// <summary>
        /// The values serve as a step sign: UpdateCurrentDiskIndex lowers the slice index for -1
        /// and raises it for 1.
        /// </summary>
        Clockwise = -1,
        Counterclockwise = 1
    }

    /// <summary>
    /// Order matters: the m_currentZ setter tracks slices forward for every state up to
    /// SecondRotate and backward only in RollBackStart.
    /// </summary>
    enum RotateStatus
    {
        Idle,
        Accelerate,
        FullSpeed,
        Decelerate,
        SecondRotate,
        RollBackStart,
        RollBackEnd,
        End
    }

    public VoidIntCallBack OnArrowIndexChange = null;
    public VoidEmptyCallBack OnSpinFinish = null;

    [SerializeField]
    private GameObject[] m_arrowSide = new GameObject[0];
    [SerializeField]
    private AudioCtrlManager m_AudioMager;
    /// <summary>
    /// Relative slice weights that InitDiskAngles rescales in place to degrees summing to 360. The
    /// defaults sum to 16, so a weight of 1 becomes 22.5 degrees and a weight of 3 becomes 67.5
    /// degrees.
    /// </summary>
    public float[] DiskAngles = { 1, 3, 2, 2, 1, 3, 2, 2 };
    [SerializeField]
    private RotateDirection m_rotateDirection = RotateDirection.Clockwise;
    [SerializeField]
    private float m_fMaxRotateSpeed = 600;
    [SerializeField]
    private float m_fMaxRotateTime = 2;
    /// <summary>
    /// Reset on reaching full speed, so the wheel holds full speed for at least m_fMaxRotateTime
    /// before braking can begin.
    /// </summary>
    private Timer m_MaxRotateSpeedTimer = new Timer();
    [SerializeField]
    private float m_fAcceleration = 2.5f;
    [SerializeField]
    private float m_fDeceleration = -1.5f;

    [SerializeField]
    private float m_fSecondRotateSpeed = 100;
    [SerializeField]
    private float m_fSecondDeceleration = -0.5f;

    [SerializeField]
    private float m_fMinRotateSpeed = 5;

    [SerializeField]
    private float m_fRollBackAcceleration = -1.5f;
    [SerializeField]
    private float m_fRollBackDeceleration = 1.5f;

    [SerializeField]
    private float m_fMaxRollBackSpeed = -50;

    /// <summary>
    /// Added to the random target angle, with its sign flipped for clockwise spins in Awake.
    /// </summary>
    [SerializeField]
    private float m_fArrowWidth = 5;

    /// <summary>
    /// Sound index played on each tick, raised from 1 to 4 as the spin moves through its phases.
    /// </summary>
    private int m_iAudioIdx;
    private Vector3 m_currentAngle = Vector3.zero;
    /// <summary>
    /// Upper edge of each slice in degrees; the lower edge is that value minus the slice's
    /// DiskAngles entry.
    /// </summary>
    private float[] m_accumulatedDiskAngles;
    /// <summary>
    /// Degrees per unit of weight, also used as the spacing between audio ticks.
    /// </summary>
    private float m_fSingleDiskAngle;
    private int m_iCurSingleDiskIdx;
    private int m_iPrevSingleDiskIdx;
    public int CurrentIndex
    {
        get
        {
            return m_iCurrentIdx;
        }
        // Bounds are refreshed and the callback fires only for a changed, in-range value. An
        // out-of-range value such as the -1 from UpdateCurrentDiskIndex is still stored until it
        // is wrapped.
        private set
        {
            if (m_iCurrentIdx != value)
            {
                if (value >= 0 && value < DiskAngles.Length)
                {
                    m_fMaxCurIdxAngle = m_accumulatedDiskAngles[value];
                    m_fMinCurIdxAngle = m_fMaxCurIdxAngle - DiskAngles[value];

                    if (OnArrowIndexChange != null)
                    {
                        OnArrowIndexChange(value);
                    }
                }
            }

            m_iCurrentIdx = value;
        }
    }
    private int m_iCurrentIdx;
    private float m_fMinCurIdxAngle;
    private float m_fMaxCurIdxAngle;

    private int m_iAwardIndex;
    private GameObject m_rightArrowSide;
    private GameObject m_leftArrowSide;

    /// <summary>
    /// Edges of the award slice from which SetAwardIndex draws its random target.
    /// </summary>
    private float m_fMinTargetAngle;
    private float m_fMaxTargetAngle;

    [SerializeField]
    private Transform m_rouletteTrans;
    [SerializeField]
    private RouletteArrow m_arrow;

    public float CurrentSpeed
    {
        get
        {
            return m_fCurrentSpeed;
        }
    }
    private float m_fCurrentSpeed;
    private RotateStatus m_rotateStatus = RotateStatus.Idle;

    private float m_currentZ
    {
        get
        {
            return m_currentAngle.z;
        }
        set
        {
            // Wrapping keeps the angle in [0, 360), matching the range of m_accumulatedDiskAngles
            // used for slice lookup.
            m_currentAngle.z = NormalizeAngle(value);

            // RollBackEnd and End do not track here, because those states assign CurrentIndex
            // directly.
            if (m_rotateStatus <= RotateStatus.SecondRotate)
            {
                UpdateCurrentDiskIndex((int) m_rotateDirection);
            }
            else if (m_rotateStatus == RotateStatus.RollBackStart)
            {
                UpdateCurrentDiskIndex(-(int)m_rotateDirection);
            }
        }
    }

    private float m_fTargetAngle;
    private float m_fDecelerationAngle;
    private float m_fSecondDecelerationAngle;
    private bool m_bIsIndexAssigned = false;
    void Awake()
    {
        // Clockwise flips every signed parameter, so each speed's sign matches the spin direction
        // and Z falls during a clockwise spin.
        if (m_rotateDirection == RotateDirection.Clockwise)
        {
            m_fMaxRotateSpeed *= -1f;
            m_fAcceleration *= -1f;
            m_fDeceleration *= -1f;
            m_fSecondRotateSpeed *= -1f;
            m_fSecondDeceleration *= -1f;
            m_fMinRotateSpeed *= -1f;
            m_fRollBackAcceleration *= -1f;
            m_fRollBackDeceleration *= -1f;
            m_fMaxRollBackSpeed *= -1f;
            m_fArrowWidth *= -1f;
        }

        // Converts the inspector values to per-FixedUpdate-step units: speeds are multiplied by
        // the step time and accelerations by its square. For example, 600 degrees per second at a
        // 0.02 step becomes 12 degrees per step.
        m_fMaxRotateSpeed *= Time.fixedDeltaTime;

        m_fAcceleration *= Time.fixedDeltaTime * Time.fixedDeltaTime;
        m_fDeceleration *= Time.fixedDeltaTime * Time.fixedDeltaTime;

        m_fSecondRotateSpeed *= Time.fixedDeltaTime;
        m_fSecondDeceleration *= Time.fixedDeltaTime * Time.fixedDeltaTime;

        m_fMinRotateSpeed *= Time.fixedDeltaTime;

        m_fRollBackAcceleration *= Time.fixedDeltaTime * Time.fixedDeltaTime;
        m_fRollBackDeceleration *= Time.fixedDeltaTime * Time.fixedDeltaTime;

        m_fMaxRollBackSpeed *= Time.fixedDeltaTime;

        InitDiskAngles();
    }

    void FixedUpdate()
    {
        switch (m_rotateStatus)
        {
            case RotateStatus.Idle:
                break;
            case RotateStatus.Accelerate:
                m_fCurrentSpeed += m_fAcceleration;
                // Magnitudes are compared because the speed is negative for clockwise spins.
                if (Mathf.Abs(m_fCurrentSpeed) >= Mathf.Abs(m_fMaxRotateSpeed))
                {
                    m_fCurrentSpeed = m_fMaxRotateSpeed;
                    m_MaxRotateSpeedTimer.Reset();
                    m_rotateStatus = RotateStatus.FullSpeed;
                    m_iAudioIdx = 2;
                }
                m_currentZ += m_fCurrentSpeed;
                m_rouletteTrans.localEulerAngles = m_currentAngle;
                break;
            case RotateStatus.FullSpeed:
                m_fCurrentSpeed = m_fMaxRotateSpeed;
                // Braking starts only once the minimum time has passed, SetAwardIndex has run, and
                // the wheel is within one step of m_fDecelerationAngle. Snapping onto that angle
                // makes the planned braking distance start from an exact spot. Clearing the flag
                // means each spin needs its own SetAwardIndex call.
                if (m_MaxRotateSpeedTimer.IsAbove(m_fMaxRotateTime, false) && m_bIsIndexAssigned &&
                    Mathf.Abs(m_fDecelerationAngle - m_currentZ) <= Mathf.Abs(m_fCurrentSpeed))
                {
                    m_currentZ = m_fDecelerationAngle;
                    m_rouletteTrans.localEulerAngles = m_currentAngle;
                    m_rotateStatus = RotateStatus.Decelerate;
                    m_iAudioIdx = 3;
                    m_bIsIndexAssigned = false;
                }
                else
                {
                    m_currentZ += m_fCurrentSpeed;
                    m_rouletteTrans.localEulerAngles = m_currentAngle;
                }
                break;
            case RotateStatus.Decelerate:
                m_fCurrentSpeed += m_fDeceleration;
                // When the speed reaches the second speed, the wheel jumps to the planned
                // second-phase start. This absorbs the gap between stepwise motion and the
                // continuous braking formula.
                if (IsRotateSpeedBelow(m_fSecondRotateSpeed))
                {
                    m_fCurrentSpeed = m_fSecondRotateSpeed;
                    m_currentZ = m_fSecondDecelerationAngle + m_fCurrentSpeed;
                    m_rouletteTrans.localEulerAngles = m_currentAngle;
                    m_rotateStatus = RotateStatus.SecondRotate;
                    m_iAudioIdx = 4;
                }
                else
                {
                    m_currentZ += m_fCurrentSpeed;
                    m_rouletteTrans.localEulerAngles = m_currentAngle;
                }
                break;
            case RotateStatus.SecondRotate:
                m_fCurrentSpeed += m_fSecondDeceleration;
                // Below the minimum speed there are three outcomes. The wheel rolls back if it
                // overshot or touches the wrong peg, stops if it is on the award slice with
                // nothing touching the arrow, or keeps creeping until its speed crosses zero.
                if (IsRotateSpeedBelow(m_fMinRotateSpeed))
                {
                    if (IsNeedRollBack())
                    {
                        m_fCurrentSpeed = 0f;
                        m_rotateStatus = RotateStatus.RollBackStart;
                    }
                    else if (CurrentIndex == m_iAwardIndex && m_arrow.HitObject == null)
                    {
                        m_fCurrentSpeed = 0f;
                        m_rotateStatus = RotateStatus.End;
                    }
                    else if (IsRotateSpeedBelow())
                    {
                        m_fCurrentSpeed = 0f;
                        m_rotateStatus = RotateStatus.End;
                    }
                }

                m_currentZ += m_fCurrentSpeed;
                m_rouletteTrans.localEulerAngles = m_currentAngle;
                break;
            case RotateStatus.RollBackStart:
                // Roll-back speed has the opposite sign to the spin and is capped at
                // m_fMaxRollBackSpeed, continuing until IsNeedRollBack clears.
                if (IsNeedRollBack())
                {
                    m_fCurrentSpeed += m_fRollBackAcceleration;
                    if (Mathf.Abs(m_fCurrentSpeed) > Mathf.Abs(m_fMaxRollBackSpeed))
                    {
                        m_fCurrentSpeed = m_fMaxRollBackSpeed;
                    }

                    m_currentZ += m_fCurrentSpeed;
                    m_rouletteTrans.localEulerAngles = m_currentAngle;
                }
                else
                {
                    m_rotateStatus = RotateStatus.RollBackEnd;
                }
                break;
            case RotateStatus.RollBackEnd:
                // Forcing the award index here keeps the callback and bounds correct while the
                // reverse motion brakes back to zero.
                CurrentIndex = m_iAwardIndex;

                m_fCurrentSpeed += m_fRollBackDeceleration;
                if (IsRotateSpeedBelow(0f, true))
                {
                    m_fCurrentSpeed = 0f;
                    m_rotateStatus = RotateStatus.End;
                }

                m_currentZ += m_fCurrentSpeed;
                m_rouletteTrans.localEulerAngles = m_currentAngle;
                break;
            case RotateStatus.End:
                // Lasts a single step: plays the final sound, settles the index, returns to Idle,
                // then notifies the arrow and listeners.
                if (m_AudioMager != null)
                {
                    m_AudioMager.PlaySound(5, true);
                }

                CurrentIndex = m_iAwardIndex;
                m_rotateStatus = RotateStatus.Idle;
                m_arrow.RotateEnd();

                if (OnSpinFinish != null)
                {
                    OnSpinFinish();
                }
                break;
        }
    }

    void OnDestroy()
    {
        // Drops listener references so no callbacks reach other objects after destruction.
        OnSpinFinish = null;
        OnArrowIndexChange = null;
    }

    public void StartRotate()
    {
        // The wheel accelerates from whatever speed it holds, and it will not leave full speed
        // until SetAwardIndex has been called.
        m_rotateStatus = RotateStatus.Accelerate;
        m_arrow.RotateStart();
        if (m_AudioMager != null)
        {
            m_AudioMager.PlaySound(0, true);
        }
        m_iAudioIdx = 1;
    }

    public void SetAwardIndex(int _iAwardIdx)
    {
        // An index past the last slice is rejected, leaving any earlier target in place.
        if (_iAwardIdx >= DiskAngles.Length)
        {
            Debug.LogError("Roulette Award Index " + _iAwardIdx + " Is Invalid!");
            return;
        }
        
        m_fMinTargetAngle = 0f;
        m_fMaxTargetAngle = m_accumulatedDiskAngles[_iAwardIdx];
        m_fMinTargetAngle = m_fMaxTargetAngle - DiskAngles[_iAwardIdx];

        // A random angle inside the award slice, shifted by the arrow width and wrapped to [0,
        // 360).
        m_fTargetAngle = UnityEngine.Random.Range(m_fMinTargetAngle, m_fMaxTargetAngle);
        m_fTargetAngle = NormalizeAngle(m_fTargetAngle + m_fArrowWidth);

        // Braking distances come from v² = u² + 2as, using -a so both distances carry the sign
        // opposite to the motion. Adding them to the target therefore gives points before it in
        // the spin direction: the full-speed exit point and the second-phase start.
        float fSecondRotateDegree = (m_fSecondRotateSpeed * m_fSecondRotateSpeed - m_fMaxRotateSpeed * m_fMaxRotateSpeed) / (2f * -m_fDeceleration);
        float fSecondDecelerationDegree = 0f;
        if (m_fSecondDeceleration != 0f)
        {
            fSecondDecelerationDegree = (-m_fSecondRotateSpeed * m_fSecondRotateSpeed) / (2f * -m_fSecondDeceleration);
        }
        fSecondRotateDegree += fSecondDecelerationDegree;

        m_fDecelerationAngle = NormalizeAngle(m_fTargetAngle + fSecondRotateDegree);
        m_fSecondDecelerationAngle = NormalizeAngle(m_fTargetAngle + fSecondDecelerationDegree);

        // Peg i is the left edge of slice i and peg i+1 is its right edge, wrapping around. With 8
        // pegs, award 7 uses pegs 7 and 0.
        m_leftArrowSide = m_arrowSide[_iAwardIdx];

        int iTempIdx = _iAwardIdx == (m_arrowSide.Length - 1) ? 0: _iAwardIdx + 1;
        m_rightArrowSide = m_arrowSide[iTempIdx];

        m_iAwardIndex = _iAwardIdx;

        m_bIsIndexAssigned = true;
    }

    public void PlayHitSideAudio()
    {
        if (m_AudioMager != null)
        {
            m_AudioMager.PlaySound(m_iAudioIdx , true);
        }
    }

    private float NormalizeAngle(float _fAngle)
    {
        // The C# remainder keeps the sign of its input, so negatives are shifted up: -30 gives
        // 330, and 725 gives 5.
        _fAngle = _fAngle % 360f;

        if (_fAngle < 0f)
        {
            _fAngle += 360f;
        }

        return _fAngle;
    }

    private void InitDiskAngles()
    {
        // Reads the starting pose so the initial slice index matches the wheel's actual angle.
        m_currentAngle = m_rouletteTrans.localEulerAngles;

        float fTotalAngle = 0f;
        for (int i = 0; i < DiskAngles.Length; ++i)
        {
            fTotalAngle += DiskAngles[i];
        }
        m_fSingleDiskAngle = 360f / fTotalAngle;

        m_accumulatedDiskAngles = new float[DiskAngles.Length];
        float fAccDiskAngle = 0f;
        bool bAssigned = false;
        for (int i = 0; i < m_accumulatedDiskAngles.Length; ++i)
        {
            float fUnEqualDiskAngle = DiskAngles[i] * m_fSingleDiskAngle;
            // From here on DiskAngles holds degrees, which the CurrentIndex setter and
            // SetAwardIndex rely on.
            DiskAngles[i] = fUnEqualDiskAngle;

            fAccDiskAngle += fUnEqualDiskAngle;
            m_accumulatedDiskAngles[i] = fAccDiskAngle;

            // The first slice whose upper edge exceeds the angle holds it. With the defaults, Z =
            // 30 passes 22.5 and stops at 90, giving index 1.
            if (m_currentZ < fAccDiskAngle && !bAssigned)
            {
                CurrentIndex = i;
                m_fMaxCurIdxAngle = m_accumulatedDiskAngles[i];
                m_fMinCurIdxAngle = m_fMaxCurIdxAngle - DiskAngles[i];
                bAssigned = true;
            }
        }
    }

    private void UpdateCurrentDiskIndex(int _rotateDirection)
    {
        // Steps one slice whenever the angle leaves the current bounds, wrapping from -1 to the
        // last slice or from past the end to 0.
        if (_rotateDirection == -1)
        {
            if (m_currentZ >= m_fMaxCurIdxAngle || m_currentZ < m_fMinCurIdxAngle)
            {
                int iTempIndex;
                CurrentIndex = iTempIndex = CurrentIndex - 1;

                if (iTempIndex < 0)
                {
                    CurrentIndex = m_accumulatedDiskAngles.Length - 1;
                }
            }
        }
        else
        {
            if (m_currentZ > m_fMaxCurIdxAngle || m_currentZ <= m_fMinCurIdxAngle)
            {
                int iTempIndex;
                CurrentIndex = iTempIndex = CurrentIndex + 1;

                if (iTempIndex >= m_accumulatedDiskAngles.Length)
                {
                    CurrentIndex = 0;
                }
            }
        }
        // Audio
        m_iCurSingleDiskIdx = (int)(m_currentZ / m_fSingleDiskAngle);
        // A tick plays when the angle crosses into a new multiple of the unit slice. With the
        // defaults, 50 degrees divided by 22.5 gives tick 2.
        if (m_iCurSingleDiskIdx != m_iPrevSingleDiskIdx)
        {
            PlayHitSideAudio();
            m_iPrevSingleDiskIdx = m_iCurSingleDiskIdx;
        }
    }
    
    /// <summary>
    /// Speeds are signed, so "below" means the magnitude has fallen to the threshold in the spin
    /// direction. During roll back the comparison reverses, because the speed returns toward zero
    /// from the opposite sign.
    /// </summary>
    private bool IsRotateSpeedBelow(float _fSpeed = 0f , bool _bIsRollBack = false)
    {
        if (_bIsRollBack)
        {
            return (m_rotateDirection == RotateDirection.Clockwise && m_fCurrentSpeed <= _fSpeed) ||
               (m_rotateDirection == RotateDirection.Counterclockwise && m_fCurrentSpeed >= _fSpeed);
        }
        else
        {
            return (m_rotateDirection == RotateDirection.Clockwise && m_fCurrentSpeed >= _fSpeed) ||
                 (m_rotateDirection == RotateDirection.Counterclockwise && m_fCurrentSpeed <= _fSpeed);
        }
    }
    /// <summary>
    /// Roll back is needed when the arrow touches the peg on the award slice's far edge in the spin
    /// direction, or when the wheel has passed into the next slice that way.
    /// </summary>
    private bool IsNeedRollBack()
    {
        bool bHitSide = false;
        bool bIdxError = false;
        if (m_rotateDirection == RotateDirection.Clockwise)
        {
            bHitSide = m_arrow.HitObject == m_leftArrowSide;

            int iTempIdx = m_iAwardIndex - 1;
            if (iTempIdx == - 1)
            {
                iTempIdx = DiskAngles.Length - 1;
            }
            bIdxError = CurrentIndex == iTempIdx;

        }
        else
        {
            bHitSide = m_arrow.HitObject == m_rightArrowSide;
            int iTempIdx = m_iAwardIndex + 1;
            if (iTempIdx == DiskAngles.Length)
            {
                iTempIdx = 0;
            }
            bIdxError = CurrentIndex == iTempIdx;

        }

        return bHitSide || bIdxError;
    }

}
