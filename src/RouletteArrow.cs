/*
 * Swings a roulette pointer. Between RotateStart and RotateEnd, trigger contacts record the slot
 * side being touched, and each stay pushes the arrow's local z angle against the roulette's
 * current speed. Once no side is touched, FixedUpdate eases the angle back to zero. The angle is
 * held in m_currentAngle and written to the transform through m_fCurrentZ.
 */
using UnityEngine;
public class RouletteArrow : MonoBehaviour
{
    [SerializeField]
    private UnequalAngleRoulette m_roulette;

    [SerializeField]
    private float m_fMaxArrowAngle = 30f;

    [SerializeField]
    private float m_fSpeedCoefficient = 1f;

    [SerializeField]
    private float m_fMaxAngleChange = 5f;
 
    [SerializeField]
    private float m_fRecoverSpeed = 25f;

    private Transform m_arrowTrans;

    private bool m_bIsRotateEnd = true;

    private Vector3 m_currentAngle;

    private GameObject m_hitObj;

    private float m_fCurrentZ
    {
        get
        {
            return m_currentAngle.z;
        }
        set
        {
            m_currentAngle.z = value;
            m_arrowTrans.localEulerAngles = m_currentAngle;
        }
    }

    public bool IsHittingSide
    {
        get
        {
            return m_hitObj != null;
        }
    }

    public GameObject HitObject
    {
        get
        {
            return m_hitObj;
        }
    }

    private void Start()
    {
        m_arrowTrans = transform;
        // Turns the per-second recovery speed into a per-fixed-step amount; for example 25 with a
        // fixedDeltaTime of 0.02 gives 0.5 degrees per step.
        m_fRecoverSpeed *= Time.fixedDeltaTime;
    }

    private void FixedUpdate()
    {
        if (!IsHittingSide && m_fCurrentZ != 0)
        {
            // Snaps to zero when within one step so the arrow does not overshoot and jitter around
            // rest.
            if (Mathf.Abs(m_fCurrentZ) <= m_fRecoverSpeed)
            {
                m_fCurrentZ = 0f;
            }
            else if (m_fCurrentZ > 0)
            {
                m_fCurrentZ -= m_fRecoverSpeed;
            }
            else
            {
                m_fCurrentZ += m_fRecoverSpeed;
            }
        }
    }

    private void OnTriggerEnter(Collider _arrowSide)
    {
        if (!m_bIsRotateEnd)
        {
            m_hitObj = _arrowSide.gameObject;
        }
    }

    private void OnTriggerStay()
    {
        if (!m_bIsRotateEnd)
        {
            CalculateArrowAngle();
        }
    }

    private void OnTriggerExit()
    {
        if (!m_bIsRotateEnd)
        {
            m_hitObj = null;
        }
    }

    public void RotateStart()
    {
        m_bIsRotateEnd = false;
    }

    /// <summary>
    /// Clearing the hit object lets FixedUpdate return the arrow to rest after the spin.
    /// </summary>
    public void RotateEnd()
    {
        m_bIsRotateEnd = true;
        m_hitObj = null;
    }

    private void CalculateArrowAngle()
    {
        // Max = 30
        if (Mathf.Abs(m_fCurrentZ) <= m_fMaxArrowAngle)
        {
            // For example, a speed of 8 with coefficient 1 is clamped to 5, so z moves from 0 to
            // -5 and reaches the -30 cap after repeated stays.
            float fHorizontal = m_roulette.CurrentSpeed * m_fSpeedCoefficient;
            fHorizontal = Mathf.Clamp(fHorizontal, -m_fMaxAngleChange, m_fMaxAngleChange);
            m_fCurrentZ -= fHorizontal;
            m_fCurrentZ = Mathf.Clamp(m_fCurrentZ, -m_fMaxArrowAngle, m_fMaxArrowAngle);
        }
    }
}
