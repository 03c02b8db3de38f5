/*
 * Plays a normal or violent shot animation each time this gun fires, picked by m_IsViolentState,
 * and restarts a sparkle object. Shoot runs ShootEffect, which hides the sparkle, and then
 * ShootSparkles, which shows it again. The object is therefore switched off and on within one
 * call.
 */
using UnityEngine;

namespace JallaNia
{
    public class GunPinataManager : GunManager
    {
        [SerializeField] public Animator m_Animator;
        [SerializeField] private GameObject m_ShotSparkle;

        public bool m_IsViolentState = false;

        [SerializeField] private string m_sShotAnimName = "Gun_Pinata_N_Shot";
        [SerializeField] private string m_sViolentShotAnimName = "Gun_Pinata_V_Shot";

        public override void Init()
        {
            if (m_Animator != null)
            {
                // Init clears the animator's "IsViolent" parameter but leaves m_IsViolentState
                // unchanged.
                m_Animator.SetBool("IsViolent", false);
            }
        }

        public override void Shoot()
        {
            ShootEffect();
            ShootSparkles();
        }

        public override void ShootEffect()
        {
            if (m_Animator != null)
            {
                if (m_IsViolentState == true)
                {
                    // A fixed time of 0 restarts the named state from its first frame on every
                    // shot, even if the clip is still playing.
                    m_Animator.PlayInFixedTime(m_sViolentShotAnimName, -1, 0.0f);
                }
                else
                {
                    m_Animator.PlayInFixedTime(m_sShotAnimName, -1, 0.0f);
                }
            }

            if (m_ShotSparkle != null)
            {
                m_ShotSparkle.SetActive(false);
            }
        }

        void ShootSparkles()
        {
            if (m_ShotSparkle != null)
            {
                m_ShotSparkle.SetActive(true);
            }
        }

        public override void DestoryGun()
        {
            // With both references cleared, later ShootEffect and ShootSparkles calls fail their
            // null checks and do nothing.
            m_Animator = null;
            m_ShotSparkle = null;

            base.DestoryGun();
        }
    }
}
