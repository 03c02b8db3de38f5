/*
 * Spins the wheel through timed phases and stops it on a chosen slice. Spin works out the total
 * angle at which each phase ends, then stretches the constant-speed phase so the final angle lands
 * on the target, plus an optional rollback or offset. FixedUpdate advances velocity and angle on
 * each physics step, and snaps the angle to the precomputed value at every phase change. It raises
 * OnDecelSecondEvent when the last slow-down starts and OnResultEvent once on stopping, then
 * lights only the target slice.
 */
using System;
using System.Collections.Generic;
using FortuneWheel;
using UnityEngine;

namespace FortuneWheel
{
    /// <summary>
    /// 幸運轉盤轉輪(必須)
    /// </summary>
    public class Wheel : MonoBehaviour
    {
        /// <summary>
        /// The numeric values matter: the stage array is indexed by State, and GoToStep(state)
        /// snaps to index state-1, so reordering these breaks the stops.
        /// </summary>
        public enum State
        {
            Accel = 0,//加速期
            ConstantSpeed = 1,//等速期
            DecelFirst = 2,//減速期(一)
            DecelSecond = 3,//減速期(二)
            Rollback = 4, //回弾
            Stop = 5,//停止
        }

        //callback function
        public Action OnResultEvent;//轉動完畢 callback
        /// <summary>
        /// Each event holds a single handler, set by the Register methods and cleared in OnDestroy.
        /// </summary>
        public Action OnDecelSecondEvent;//減速期(二) callback

        #region PublicArgs
        [Space(5f)]
        [SerializeField]
        int m_iTargetSegment = 0;
        
        [Space(10f)]
        [SerializeField]
        Segment[] m_SegmentAry;
        
        [Space(5f)]
        [SerializeField]
        bool m_bIsRollback;

        [Space(5f)]
        [Header("Offest")]
        [SerializeField]
        float m_fOffSetAngle;
        [SerializeField]
        float m_fStartAngle;
        [SerializeField]
        float m_fEndAngle;
        [SerializeField]
        bool m_bRandomOffset;

        [HideInInspector]
        public bool m_bOffset;
        #endregion

        #region PrivateArgs
        FortuneWheelCtrl m_FortuneWheelCtrl;

        public State m_State;

        /// <summary>
        /// Total degrees turned during this spin, never wrapped at 360; it reaches the transform
        /// through m_currentAngle.
        /// </summary>
        float m_fAccAngle;
        [SerializeField]
        int m_iSegmentsCount = 18;

        /// <summary>
        /// Cumulative angle at the end of each phase, indexed by State: 0 Accel, 1 ConstantSpeed, 2
        /// DecelFirst, 3 DecelSecond, 4 Rollback, 5 Stop.
        /// </summary>
        float[] m_fStageFinishTotalAngleAry;

        [Space(5f)]
        [SerializeField]
        float m_fMaxVelocity = 400;
        [SerializeField]
        float m_fMidVelocity = 100;

        [SerializeField]
        float m_fAccelInterval = 1.5f;
        [SerializeField]
        float m_fConstantSpeedInterval = 1f;
        /// <summary>
        /// -1 means the base has not been captured yet; the first Spin copies the serialized
        /// interval here.
        /// </summary>
        private float m_fBaseConstantSpeedInterval = -1f;
        [SerializeField]
        float m_fDecelFirstInterval = 2f;
        [SerializeField]
        float m_fDecelSecondInterval = 3f;

        float m_fCurrentVelocity;

        [Space(5f)]
        [SerializeField]
        float m_fRollbackMoreAddAngle = 15.0f;
        [SerializeField]
        float m_fRollbackInterval = 1.0f;
        /// <summary>
        /// Seconds spent in DecelSecond, used to compute that phase's angle directly.
        /// </summary>
        float m_fDuration;
        /// <summary>
        /// Negative, so the rollback turns backwards: with the defaults it is 2*-15/1 = -30°/s.
        /// </summary>
        float m_fRollbackVelocity;
        [SerializeField]
        bool m_bIsClockwise = true;
        bool m_bIsStateInit;
        /// <summary>
        /// Makes OnResultEvent fire only once; only ResetWheel clears it.
        /// </summary>
        bool m_bIsResultShow;


        float m_currentAngle
        {
            get
            {
                return m_fAccAngle;
            }
            set
            {
                m_fAccAngle = value;

                Vector3 angle = transform.localEulerAngles;
                // Only the sign of z depends on direction; m_fAccAngle stays positive in both
                // directions.
                angle.z = m_bIsClockwise ? -value : value;
                transform.localEulerAngles = angle;
            }
        }
        #endregion

        #region Initialization
        void Awake()
        {
            m_State = State.Stop;
            m_fCurrentVelocity = 0.0f;
            m_fAccAngle = 0.0f;
            // Six slots, one for each State value.
            m_fStageFinishTotalAngleAry = new float[6];
            m_bIsStateInit = false;
            m_bIsResultShow = false;
        }

        private void OnDestroy()
        {
            OnResultEvent = null;
            OnDecelSecondEvent = null;
        }

        public void ActiveOffset()
        {
            if (m_bRandomOffset)
            {
                // The offset is drawn again only when ActiveOffset is called; otherwise the
                // serialized m_fOffSetAngle is used.
                m_fOffSetAngle = UnityEngine.Random.Range(m_fStartAngle, m_fEndAngle);
            }
            m_bOffset = true;
        }
        #endregion

        #region Public Define
        /// <summary>
        /// 指針判斷
        /// </summary>
        public float CurrentVelocity
        {
            get
            {
                return m_fCurrentVelocity;
            }
        }

        /// <summary>
        /// 目前角度位在哪個扇形上 Eg. 向前:0~19 | 向後:1~20
        /// </summary>
        public float SegmentAngle
        {
            get
            {
                // Position within the current slice, measured from the boundary half a slice
                // before it. With 20° slices, 95° gives (95+10)%20 = 5, and any multiple of 20°
                // gives 10. The Pointer reacts while this value is between its trigger angles.
                return ((m_fAccAngle + (360.0f / m_iSegmentsCount) / 2) % (360.0f / m_iSegmentsCount));
            }
        }

        /// <summary>
        /// 回傳轉動狀態
        /// </summary>
        public bool IsSpining
        {
            get
            {
                return !(m_State == State.Stop);
            }
        }

        public bool IsClockwise
        {
            get
            {
                return m_bIsClockwise;
            }
        }

        public State CurrentState
        {
            get
            {
                return m_State;
            }
        }
        #endregion

        #region Funtion for Outside
        /// <summary>
        /// 初始化記錄FortuneWheelCtrl的位置(必須)
        /// </summary>
        /// <param name="_fortuneWheelCtrl"></param>
        public void Initial(FortuneWheelCtrl _fortuneWheelCtrl)
        {
            m_FortuneWheelCtrl = _fortuneWheelCtrl;
        }

        /// <summary>
        /// 註冊CallbackFuncatio - Result Effect
        /// </summary>
        /// <param name="_func"></param>
        public void RegisterResultCallbackFunction(Action _func)
        {
            OnResultEvent = _func;
        }

        /// <summary>
        /// 註冊CallbackFuncatio - Prewin Effect
        /// </summary>
        /// <param name="_func"></param>
        public void RegisterDecelSecondCallbackFunction(Action _func)
        {
            OnDecelSecondEvent = _func;
        }
        

        public void SetSegamentsData(List<RouletteArgs> _dataList)
        {
            // Entries in _dataList beyond the slice count are ignored, and slices past the end of
            // the list keep their previous data.
            for (int i = 0; i < m_SegmentAry.Length; i++)
            {
                if (i < _dataList.Count)
                {
                    RouletteArgs _info = _dataList[i];
                    m_SegmentAry[i].SetMultiply(_info.m_fMultiplier);
                    // m_iColorIndex is -1 when the colour name fails to parse.
                    m_SegmentAry[i].SetBGColor(_info.m_iColorIndex);
                }
            }
        }

        public void ResetWheel()
        {
            // Through the setter this also turns the transform back to 0°.
            m_currentAngle = 0.0f;
            m_bIsResultShow = false;
            m_bOffset = false;
        }

        /// <summary>
        /// 主動開始轉動轉輪(必須)
        /// </summary>
        /// <param name="_targetSegment">0~19 正過來 開始轉動前統一為0 也可設定-1(不是亂數運算) 或開始轉動後才設定是不行的</param>
        /// <param name="_isRollback">回彈 開始轉動前統一為1</param>
        public void Spin(int _targetSegment = -1, bool _isRollback = false)
        {
            // A negative target, which is the default, keeps the previous m_iTargetSegment.
            if (_targetSegment >= 0)
            {
                m_iTargetSegment = _targetSegment;
            }

            m_bIsRollback = _isRollback;
            // Every spin measures from the serialized constant-speed interval as it was before the
            // first spin, so the extra angle below is added to that base.
            if (m_fBaseConstantSpeedInterval < 0f) m_fBaseConstantSpeedInterval = m_fConstantSpeedInterval;
            
            //stage angle
            m_fStageFinishTotalAngleAry[0] = m_fAccelInterval * m_fMaxVelocity * 0.5f;
            // Each phase angle is the area under the speed curve: accelerating from 0 to max is a
            // triangle, constant speed a rectangle, the first slow-down a trapezoid and the second
            // a triangle down to 0. The defaults give 300, 700, 1200 and 1350.
            m_fStageFinishTotalAngleAry[1] = m_fStageFinishTotalAngleAry[0] + m_fBaseConstantSpeedInterval * m_fMaxVelocity;
            m_fStageFinishTotalAngleAry[2] = m_fStageFinishTotalAngleAry[1] + (m_fMidVelocity + m_fMaxVelocity) * m_fDecelFirstInterval * 0.5f;
            m_fStageFinishTotalAngleAry[3] = m_fStageFinishTotalAngleAry[2] + m_fDecelSecondInterval * m_fMidVelocity * 0.5f;

            float addAngle = m_fStageFinishTotalAngleAry[3];
            //m_fConstantSpeedInterval 增加Offset秒速

            float overAngle = addAngle % 360;
            // A clockwise spin reaches slice k after turning (count - k) slices, and a
            // counter-clockwise spin after k slices.
            float clockwise = m_bIsClockwise ? m_iSegmentsCount - m_iTargetSegment : m_iTargetSegment;
            float targetSegAngle = 360.0f / m_iSegmentsCount * clockwise;
            float resultAngle = 0f;
            // resultAngle is the extra forward turn, from 0 to 360, that moves the natural stop
            // onto the target. With the defaults, 18 slices, target 0 and clockwise: overAngle is
            // 1350%360 = 270 and targetSegAngle is 360, so 90 is added; target 3 gives 300 and 30.
            if (overAngle > targetSegAngle)
            {
                resultAngle = 360.0f - (overAngle - targetSegAngle);
            }
            else
            {
                resultAngle = targetSegAngle - overAngle;
            }

            if (m_bIsRollback)
            {
                // The wheel overshoots by this amount and then turns back by the same amount, so
                // stage 4 ends up equal to the plain target angle.
                resultAngle += m_fRollbackMoreAddAngle;
                m_fRollbackVelocity = (2 * -m_fRollbackMoreAddAngle) / m_fRollbackInterval;
            }
            else if(m_bOffset)
            {
                resultAngle += m_fOffSetAngle;
            }
            // The extra angle is absorbed by a longer constant-speed phase.
            m_fConstantSpeedInterval = m_fBaseConstantSpeedInterval + (resultAngle / m_fMaxVelocity);
            // Continuing the example, 1 + 90/400 = 1.225 s at 400°/s moves stage 1 to 790 and the
            // final stop to 1440, exactly four turns.
            m_fStageFinishTotalAngleAry[1] = m_fStageFinishTotalAngleAry[0] + m_fConstantSpeedInterval * m_fMaxVelocity;

            m_fStageFinishTotalAngleAry[2] = m_fStageFinishTotalAngleAry[1] + (m_fMidVelocity + m_fMaxVelocity) * m_fDecelFirstInterval * 0.5f;
            m_fStageFinishTotalAngleAry[3] = m_fStageFinishTotalAngleAry[2] + m_fDecelSecondInterval * m_fMidVelocity * 0.5f;
            m_fStageFinishTotalAngleAry[4] = m_fStageFinishTotalAngleAry[3] - (m_bIsRollback ? m_fRollbackMoreAddAngle : 0.0f); //歸位角度
            // Stop has no motion of its own, so its end angle equals Rollback's.
            m_fStageFinishTotalAngleAry[5] = m_fStageFinishTotalAngleAry[4];

            m_fDuration = 0.0f;
            m_currentAngle = 0.0f;
            m_fCurrentVelocity = 0.0f;
            m_fAccAngle = 0;

            // Only a stopped wheel enters Accel. A call during a spin still zeroes angle and
            // velocity and recomputes the stages, while the current phase carries on.
            if (m_State == State.Stop)
            {
                m_bIsStateInit = true;
                m_State = State.Accel;
                SegmentAllLight(true);
            }
        }
        #endregion

        void FixedUpdate()
        {
            float angularAcceleration = 0.0f;
            switch (m_State)
            {
                case State.Accel: //加速度
                    angularAcceleration = m_fMaxVelocity / m_fAccelInterval;
                    // The defaults give 400/1.5 ≈ 266.7°/s² for 1.5 s.
                    m_fCurrentVelocity += angularAcceleration * Time.fixedDeltaTime;
                    if (Mathf.Abs(m_fCurrentVelocity) >= Mathf.Abs(m_fMaxVelocity))
                    {
                        //change etage
                        m_fCurrentVelocity = m_fMaxVelocity;
                        // GoToStep snaps the angle to stage 0, so step-size rounding does not
                        // shift where the wheel finally stops.
                        GoToStep(State.ConstantSpeed);
                    }
                    else
                    {
                        m_currentAngle += m_fCurrentVelocity * Time.fixedDeltaTime;
                    }
                    break;

                case State.ConstantSpeed: //等速
                    m_fCurrentVelocity = m_fMaxVelocity;
                    // This phase ends by angle rather than by time, which is how the interval
                    // stretched in Spin takes effect.
                    if (Mathf.Abs(m_currentAngle) >= Mathf.Abs(m_fStageFinishTotalAngleAry[1]))
                    {
                        m_fCurrentVelocity = m_fMaxVelocity;
                        GoToStep(State.DecelFirst);
                    }
                    else
                    {
                        m_currentAngle += m_fCurrentVelocity * Time.fixedDeltaTime; //角度 = 恆速
                    }
                    break;

                case State.DecelFirst://減速(一)
                    // The defaults give (100-400)/2 = -150°/s², reaching 100°/s after 2 s.
                    angularAcceleration = (m_fMidVelocity - m_fMaxVelocity) / m_fDecelFirstInterval;
                    m_fCurrentVelocity += angularAcceleration * Time.fixedDeltaTime;
                    if (Mathf.Abs(m_fCurrentVelocity) <= Mathf.Abs(m_fMidVelocity))
                    {
                        m_fCurrentVelocity = m_fMidVelocity;
                        GoToStep(State.DecelSecond);
                        if (OnDecelSecondEvent != null)
                        {
                            // Raised right after the snap to stage 2, once per spin, because the
                            // state is left at that point.
                            OnDecelSecondEvent();
                        }
                    }
                    else
                    {
                        //角度 增加速度
                        m_currentAngle += m_fCurrentVelocity * Time.fixedDeltaTime;
                    }
                    break;

                case State.DecelSecond://減速(二)
                    m_fDuration += Time.fixedDeltaTime;
                    angularAcceleration = -m_fMidVelocity / m_fDecelSecondInterval;
                    m_fCurrentVelocity += angularAcceleration * Time.fixedDeltaTime;
                    if (m_fCurrentVelocity <= 0.0f)
                    {
                        m_fCurrentVelocity = m_fRollbackVelocity;
                        // Entering Rollback snaps the angle to stage 3; without rollback, the next
                        // step goes straight to Stop.
                        GoToStep(State.Rollback);
                    }
                    else
                    {
                        // Here the angle is computed from elapsed time rather than summed: stage 2
                        // plus mid*t - ½(mid/interval)t². At t = 3 s with the defaults this adds
                        // 300 - 150 = 150, exactly reaching stage 3.
                        m_currentAngle = m_fStageFinishTotalAngleAry[2];//角度
                        m_currentAngle += m_fMidVelocity * m_fDuration - 0.5f * (m_fMidVelocity / m_fDecelSecondInterval) * m_fDuration * m_fDuration;
                    }
                    break;

                case State.Rollback://回彈加速度
                    // The acceleration opposes the negative starting speed, so speed rises from
                    // -30 to 0 over the rollback interval and covers -15°.
                    angularAcceleration = -m_fRollbackVelocity / m_fRollbackInterval;
                    m_fCurrentVelocity += angularAcceleration * Time.fixedDeltaTime;

                    // Without rollback this ends on the first step; GoToStep(Stop) then snaps the
                    // angle to stage 4, the target angle.
                    if (!m_bIsRollback || m_fCurrentVelocity >= 0.0f)//反轉速度
                    {
                        m_fCurrentVelocity = 0f;
                        GoToStep(State.Stop);
                        if (!m_bIsResultShow)
                        {
                            if (OnResultEvent != null)
                            {
                                OnResultEvent();
                            }
                            m_bIsResultShow = true;
                        }
                        // Only the target slice stays lit; SegmentAllLight(true) in Spin or
                        // ResetAll lights them all again.
                        SegmentFocusLight(m_iTargetSegment);
                    }
                    else
                    {
                        m_currentAngle += m_fCurrentVelocity * Time.fixedDeltaTime;//角度
                    }
                    break;

                case State.Stop:
                    break;

                default:
                    break;
            }
        }

        #region Private Methods
        /// <summary>
        /// 轉動轉盤移動到該狀態最後的角度(停止動畫)
        /// </summary>
        /// <param name="_state"></param>
        private void GoToStep(State _state)
        {
            // Sets the angle to the end of the previous phase at index state-1; this is never
            // called with Accel, which would read index -1.
            m_currentAngle = m_fStageFinishTotalAngleAry[(int)_state - 1];
            m_State = _state;
        }

        /// <summary>
        /// 啟動扇形亮燈
        /// </summary>
        /// <param name="id"></param>
        public void SegmentFocusLight(int id)
        {
            for (int i = 0; i < m_SegmentAry.Length; i++)
            {
                // An id outside the array leaves every slice dark.
                if (i == id)
                {
                    m_SegmentAry[i].SetLight(true);
                }
                else
                {
                    m_SegmentAry[i].SetLight(false);
                }
            }
        }

        /// <summary>
        /// 啟動全扇形燈
        /// </summary>
        /// <param name="_bIsOpen"></param>
        public void SegmentAllLight(bool _bIsOpen)
        {
            for (int i = 0; i < m_SegmentAry.Length; i++)
            {
                m_SegmentAry[i].SetLight(_bIsOpen);
            }
        }
        #endregion

    }
}
