/*
 * Forwards three moments of a witch fly as events carrying m_iWitchFly, so listeners such as
 * G56_FeatureRemote know which reel's witch raised them. A call with no listener does nothing, and
 * TakeOff raises nothing.
 */
using System;
using UnityEngine;

namespace QUAVATO
{
    public class G56_FlyEvent : MonoBehaviour
    {
        /// <summary>
        /// Must equal the reel index that G56_FeatureRemote uses for its per-reel arrays.
        /// </summary>
        public int m_iWitchFly;

        public Action<int> FlyToTopEvent;
        public Action<int> AnimEndEvent;
        public Action<int> FlyOutScreenEvent;
            

        public void TakeOff()
        {
        }

        public void FlyToTop()
        {
            if (FlyToTopEvent != null)
            {
                FlyToTopEvent(m_iWitchFly);
            }
        }

        public void AnimationEnd()
        {
            if (AnimEndEvent != null)
            {
                AnimEndEvent(m_iWitchFly);
            }
        }

        public void FlyOutScreen()
        {
            if (FlyOutScreenEvent != null)
            {
                FlyOutScreenEvent(m_iWitchFly);
            }
        }
    }
}
