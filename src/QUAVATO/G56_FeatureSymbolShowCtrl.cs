/*
 * Deactivates its own object once its wheel has stopped and the animation end has been reported,
 * in either order; whichever comes second closes it. OnEnable subscribes to the wheel, and the
 * stop handler unsubscribes itself, so only the first stop after enabling counts. Both flags are
 * cleared before deactivation.
 */
using UnityEngine;

namespace QUAVATO
{
    public class G56_FeatureSymbolShowCtrl : MonoBehaviour
    {
        [SerializeField]
        private WheelEx m_Wheel;

        private bool m_bAnimaEnd;
        private bool m_bWheelStopped;

        private void OnEnable()
        {
            m_Wheel.Event_WheelStopped += OnWheelStopEvent;
        }

        private void OnDestroy()
        {
            m_Wheel.Event_WheelStopped -= OnWheelStopEvent;
        }

        private void OnWheelStopEvent(int _iWheel, SymbolEx[] _ary)
        {
            m_Wheel.Event_WheelStopped -= OnWheelStopEvent;

            m_bWheelStopped = true;
            CheckCloseThisObj();
        }

        public void WhenAnimEnd()
        {
            m_bAnimaEnd = true;
            CheckCloseThisObj();
        }

        private void CheckCloseThisObj()
        {
            if (m_bAnimaEnd
                && m_bWheelStopped)
            {
                m_bWheelStopped = false;
                m_bAnimaEnd = false;

                this.gameObject.SetActive(false);
            }
        }
    }
}
