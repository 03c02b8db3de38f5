/*
 * Animates a set of weapon parts for each shot and briefly shows a sparkle object. The parts and
 * the init and shoot arrays line up by index. Init snaps each part to its rest position, scale and
 * active state, ShootEffect tweens each part to its shoot values, and FinishShootEffect tweens it
 * back after a wait. Shoot must call ShootEffect before ShootSparkles, because ShootEffect runs
 * Init, which hides the sparkles. m_Coroutine holds the pending return, so a new shot can cancel
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace JallaNia
{
    public class GunNormalManager : GunManager
    {
        [SerializeField]
        private GameObject m_ShootSparkles;

        [Header("Shoot Effects")]
        [SerializeField]
        private GameObject[] m_WeaponComponents;
        [SerializeField]
        private Vector3[] m_vInitPos;
        [SerializeField]
        private Vector3[] m_vShootPos;

        [SerializeField]
        private Vector3[] m_vInitScale;
        [SerializeField]
        private Vector3[] m_vShootScale;

        [SerializeField]
        private bool[] m_bInitActive;
        [SerializeField]
        private bool[] m_bShootActive;

        private Coroutine m_Coroutine;

        [SerializeField]
        private float m_fSparklesEffectTime = 0.05f;
        [SerializeField]
        private float m_fShootEffectTime = 0.05f;
        [SerializeField]
        private float m_fFinishShootTime = 0.05f;


        public override void Init()
        {
            if(m_ShootSparkles != null)
            {
                m_ShootSparkles.SetActive(false);
            }

            for(int i=0; i<m_WeaponComponents.Length; i++)
            {
                if(m_WeaponComponents[i] == null)
                {
                    Debug.Log("m_WeaponComponents = null", Debug.PrintLevel.all);
                    continue;
                }

                // When a value array is shorter than m_WeaponComponents, the later parts are left
                // unchanged: with three parts and two init positions, part 2 keeps its current
                // position.
                if(m_vInitPos.Length > i)
                {
                    m_WeaponComponents[i].transform.localPosition = m_vInitPos[i];
                }

                if(m_vInitScale.Length > i)
                {
                    m_WeaponComponents[i].transform.localScale = m_vInitScale[i];
                }

                if(m_bInitActive.Length > i)
                {
                    m_WeaponComponents[i].SetActive(m_bInitActive[i]);
                }
            }
        }

        public override void Shoot()
        {
            ShootEffect();
            ShootSparkles();
        }

        public override void ShootEffect()
        {
            Init();

            for (int i = 0; i < m_WeaponComponents.Length; i++)
            {
                if (m_WeaponComponents[i] == null)
                {
                    Debug.Log("m_WeaponComponents = null", Debug.PrintLevel.all);
                    continue;
                }

                if (m_vShootPos.Length > i)
                {
                    m_WeaponComponents[i].transform.DOLocalMove(m_vShootPos[i], m_fShootEffectTime);
                }

                if (m_vShootScale.Length > i)
                {
                    m_WeaponComponents[i].transform.DOScale(m_vShootScale[i], m_fShootEffectTime);
                }

                if (m_bShootActive.Length > i)
                {
                    m_WeaponComponents[i].SetActive(m_bShootActive[i]);
                }
            }

            if (gameObject.activeInHierarchy && m_Coroutine != null)
            {
                StopCoroutine(m_Coroutine);
            }

            // Restarting the return means only the latest shot brings the parts back. On an
            // inactive object no coroutine starts, so the parts stay at their shoot values.
            if (gameObject.activeInHierarchy)
            {
                m_Coroutine = StartCoroutine(FinishShootEffect());
            }
        }

        IEnumerator FinishShootEffect()
        {
            // The wait equals the forward tween's length, so the return begins as that tween ends.
            // With the 0.05 s defaults, the parts reach the shoot pose at 0.05 s and are back at
            // rest at 0.10 s.
            WaitForSeconds _WaitForSeconds = new WaitForSeconds(m_fShootEffectTime);
            yield return _WaitForSeconds;

            for (int i = 0; i < m_WeaponComponents.Length; i++)
            {
            
                if (m_vInitPos.Length > i)
                {
                    m_WeaponComponents[i].transform.DOLocalMove(m_vInitPos[i], m_fFinishShootTime);
                }

                if (m_vInitScale.Length > i)
                {
                    m_WeaponComponents[i].transform.DOScale(m_vInitScale[i], m_fFinishShootTime);
                }

                if (m_bInitActive.Length > i)
                {
                    m_WeaponComponents[i].SetActive(m_bInitActive[i]);
                }
            }
        }

        private void ShootSparkles()
        {
            if(m_ShootSparkles == null)
            {
                return;
            }

            // A coroutine can only start on an active object, so an inactive gun just keeps the
            // sparkles hidden.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(ShowShootSparkles(m_fSparklesEffectTime));
            }
            else
            {
                m_ShootSparkles.SetActive(false);
            }
            
        }

        /// <summary>
        /// Earlier flashes are not stopped. With 0.05 s, shots at 0 s and 0.03 s both show the
        /// sparkles, and the first coroutine hides them at 0.05 s, 0.02 s into the second flash.
        /// </summary>
        IEnumerator ShowShootSparkles(float fDelay)
        {
            m_ShootSparkles.SetActive(true);
            yield return new WaitForSeconds(fDelay);
            m_ShootSparkles.SetActive(false);
        }
    }
}
