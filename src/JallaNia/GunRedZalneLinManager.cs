/*
 * Plays a normal or violent shot animation each time this gun fires, together with the matching
 * engine loop on animator layer 1. Shoot runs ShootEffect, which hides the sparkle object, and
 * then ShootSparkles, which shows it again. The sparkle is therefore switched off and on within
 * one call.
 */
using UnityEngine;

namespace JallaNia
{
    public class GunRedZalneLinManager : GunManager
    {
        [SerializeField] public Animator m_Animator;
        [SerializeField] private GameObject m_ShotSparkle;

        public bool m_IsViolentState = false;

        [SerializeField] private string m_sShotAnimName = "Gun_RedZalnelin_N_Shot";
        [SerializeField] private string m_sViolentShotAnimName = "Gun_RedZalnelin_V_Shot";
        [SerializeField] private string m_sViolentShotEngAnimName = "Gun_RedZalnelin_V_EngLoop";
        [SerializeField] private string m_sShotEngAnimName = "Gun_RedZalnelin_N_EngLoop";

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
                    // A fixed time of 0 restarts the shot state from its first frame on every
                    // shot.
                    m_Animator.PlayInFixedTime(m_sViolentShotAnimName, -1, 0.0f);
                    m_Animator.Play(m_sViolentShotEngAnimName, 1);
                }
                else
                {
                    // Both branches write layer 1, so a normal shot replaces a violent engine loop
                    // and the reverse.
                    m_Animator.PlayInFixedTime(m_sShotAnimName, -1, 0.0f);
                    m_Animator.Play(m_sShotEngAnimName, 1);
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
            // With both references cleared, later shot calls fail their null checks and do
            // nothing.
            m_Animator = null;
            m_ShotSparkle = null;

            base.DestoryGun();
        }
    }
}
