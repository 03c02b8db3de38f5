/*
 * Restarts the normal or violent shot clip on this gun's Animator and flashes its sparkle object.
 * Shoot first runs ShootEffect, which turns the sparkle off, and then runs ShootSparkles, which
 * turns it back on, so every shot re-enables the sparkle. Init resets the Animator's IsViolent
 * parameter, but not m_IsViolentState.
 */
using UnityEngine;

namespace JallaNia
{
    public class GunLuckyCatManager : GunManager
    {
        [SerializeField]
        public Animator m_Animator;
        [SerializeField]
        private GameObject m_ShotSparkle;

        [SerializeField]
        private string m_sShotAnimName = "Gun_Luckycat_N_Shot";
        [SerializeField]
        private string m_sViolentShotAnimName = "Gun_Luckycat_V_Shot";
        public bool m_IsViolentState = false;

        public override void Init()
        {
            if(m_Animator != null)
            {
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
            if(m_Animator != null)
            {
                if(m_IsViolentState)
                {
                    m_Animator.PlayInFixedTime(m_sViolentShotAnimName, -1, 0);
                }
                else
                {
                    m_Animator.PlayInFixedTime(m_sShotAnimName, -1, 0);
                }
            }

            if(m_ShotSparkle != null)
            {
                m_ShotSparkle.SetActive(false);
            }
        }

        private void ShootSparkles()
        {
            if(m_ShotSparkle != null)
            {
                m_ShotSparkle.SetActive(true);
            }
        }

        /// <summary>
        /// Drops this class's references, then lets the base class clear its own and destroy the
        /// GameObject.
        /// </summary>
        public override void DestoryGun()
        {
            m_Animator = null;
            m_ShotSparkle = null;
            base.DestoryGun();
        }
    }
}
