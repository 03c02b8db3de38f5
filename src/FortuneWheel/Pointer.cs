/*
 * Moves the tick pointer and starts spin sounds from the Wheel's state, which it reads once per
 * physics step. While the wheel's angle is within the first few degrees past a slice boundary, the
 * pointer tilts in proportion to that angle and one sound for the current phase starts. Outside
 * that window the pointer eases back to zero. Initial must supply the Wheel before the first
 * FixedUpdate, and ResetFlag clears the sound flags between spins.
 */
using UnityEngine;

namespace FortuneWheel
{
    public class Pointer : MonoBehaviour
    {
        Wheel m_Wheel;
        AudioCtrlManager m_AudioCtrlManager;
        [SerializeField]
        float m_fMaxPointerAngle = 45.0f;
        [SerializeField]
        float m_fRecoverSpeed = 10.0f;

        [SerializeField]
        float m_fPointerTriggerStartAngle = 1f;
        [SerializeField]
        float m_fPointerTriggerEndAngle = 8f;

        /// <summary>
        /// Holds the pointer rotation; only z ever changes, and m_fCurrentZ keeps it within
        /// ±m_fMaxPointerAngle.
        /// </summary>
        Vector3 m_currentAngle;
        float m_fCurrentZ
        {
            get
            {
                return m_currentAngle.z;
            }
            set
            {
                m_currentAngle.z = Mathf.Clamp(value, -m_fMaxPointerAngle, m_fMaxPointerAngle);
                transform.localEulerAngles = m_currentAngle;
            }
        }

        /// <summary>
        /// _isPlaySound allows only one sound per boundary window; _isPlayLoop records that the
        /// Spin01 loop was started during this spin.
        /// </summary>
        bool _isPlaySound;
        bool _isPlayLoop;

        void Awake()
        {
            m_fCurrentZ = 0;
        }

        void OnDestroy()
        {
            StopAllCoroutines();
        }

        #region Pointer
        public void Initial(Wheel _Wheel)
        {
            m_Wheel = _Wheel;
            _isPlaySound = false;
            _isPlayLoop = false;
        }

        public void ResetFlag()
        {
            _isPlaySound = false;
            _isPlayLoop = false;
        }
        
        public void SetAudioManager(AudioCtrlManager _AudioCtrl)
        {
            m_AudioCtrlManager = _AudioCtrl;
        }

        void FixedUpdate()
        {
            // Nothing updates while the wheel is stopped, so the pointer keeps whatever tilt it
            // last had.
            if (!m_Wheel.IsSpining)
            {
                return;
            }

            float angle = m_Wheel.SegmentAngle;

            //handler sound
            if (angle >= m_fPointerTriggerStartAngle && angle < m_fPointerTriggerEndAngle)
            {
                // With the defaults (45° maximum, window 1–8°), an angle of 7 gives 7*45/7 = 45°
                // and 1 gives about 6.4°; the setter clamps anything larger to 45.
                float pointerDuration = angle * m_fMaxPointerAngle / (m_fPointerTriggerEndAngle - m_fPointerTriggerStartAngle);
                // Outside Rollback the tilt can only grow within a window; during Rollback it
                // follows the angle on every step.
                if (m_Wheel.CurrentState == Wheel.State.Rollback || Mathf.Abs(m_fCurrentZ) < pointerDuration)
                {
                    m_fCurrentZ = m_Wheel.IsClockwise ? pointerDuration : -pointerDuration;
                }
                if (!_isPlaySound && m_AudioCtrlManager != null)
                {
                    if (m_Wheel.CurrentState == Wheel.State.ConstantSpeed)
                    {
                        if (!_isPlayLoop)
                        {
                            // Spin01 is started with both flags true at most once per spin. In the
                            // other phases it is called with both flags false if it was started,
                            // and then Spin02 or Spin03 is played.
                            m_AudioCtrlManager.PlaySound("Spin01", true, true);
                            _isPlayLoop = true;
                        }
                    }
                    else if (m_Wheel.CurrentState == Wheel.State.Accel || m_Wheel.CurrentState == Wheel.State.DecelFirst)
                    {
                        if (_isPlayLoop)
                        {
                            m_AudioCtrlManager.PlaySound("Spin01", false, false);
                        }
                        m_AudioCtrlManager.PlaySound("Spin02", true, false);
                    }
                    else if (m_Wheel.CurrentState == Wheel.State.DecelSecond)
                    {
                        if (_isPlayLoop)
                        {
                            m_AudioCtrlManager.PlaySound("Spin01", false, false);
                        }
                        m_AudioCtrlManager.PlaySound("Spin03", true, false);
                    }
                    
                    _isPlaySound = true;
                }
            }
            else
            {
                if (m_Wheel.CurrentVelocity > 200.0f)
                {
                    // This overwrites the serialized recover speed on every step: above 200°/s the
                    // pointer returns 2° per step, otherwise 5°. For example, from 45° at 400°/s
                    // it goes 43, 41, … and snaps to 0 once it is within 2°.
                    m_fRecoverSpeed = 2.0f;
                }
                else
                {
                    m_fRecoverSpeed = 5.0f;
                }
                if (Mathf.Abs(m_fCurrentZ) <= m_fRecoverSpeed)
                {
                    m_fCurrentZ = 0;
                }
                else if (m_fCurrentZ > 0)
                {
                    m_fCurrentZ -= m_fRecoverSpeed;
                }
                else
                {
                    m_fCurrentZ += m_fRecoverSpeed;
                }
                // Leaving the window re-arms the sound for the next boundary.
                _isPlaySound = false;
            }
        }
        #endregion
    }
}
