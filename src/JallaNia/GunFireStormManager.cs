/*
 * Keeps the Animator's Shoot flag on for m_fShootEffectTime seconds after the latest shot.
 * ShootEffect sets the flag and restarts FinishShootEffect, which clears it when the wait ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace JallaNia
{
    public class GunFireStormManager : GunManager
    {
        [SerializeField]
        private Animator m_Animator;

        [SerializeField]
        private float m_fShootEffectTime = 0.5f;
        private Coroutine m_Coroutine;

        public override void ShootEffect()
        {
            if(m_Animator != null)
            {
                m_Animator.SetBool("Shoot", true);
            }

            // Cancelling the pending wait lets rapid shots extend the flag: with 0.5 s, shots at 0
            // s and 0.3 s clear it at 0.8 s. On an inactive object no wait starts, so the flag
            // stays set.
            if(gameObject.activeInHierarchy && m_Coroutine != null)
            {
                StopCoroutine(m_Coroutine);
            }

            if (gameObject.activeInHierarchy)
            {
                m_Coroutine = StartCoroutine(FinishShootEffect());
            }
        }

        IEnumerator FinishShootEffect()
        {
            WaitForSeconds _WaitForSeconds = new WaitForSeconds(m_fShootEffectTime);
            yield return _WaitForSeconds;

            if (m_Animator != null)
            {
                m_Animator.SetBool("Shoot", false);
            }
        }
    }
}
