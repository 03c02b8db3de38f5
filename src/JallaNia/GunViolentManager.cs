/*
 * Gives a sprite-based gun its firing feedback by tweening child parts with DOTween between a rest
 * pose and a shot pose, flashing a sparkle object, and now and then switching on a smoke object.
 * Shoot flashes the sparkles. ShootEffect then snaps the parts to rest, tweens them to the shot
 * pose, and schedules FinishShootEffect to tween them back. FadeOut and ColorRevert fade the
 * renderers' alpha out and restore it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace JallaNia
{
    public class GunViolentManager : GunManager
    {
        [SerializeField] private SpriteRenderer[] m_SpriteRneders;

        [SerializeField] private GameObject m_ShootSparkles;

        [Header("Shoot Effects")]
        [SerializeField] GameObject[] m_WeaponComponents;

        /// <summary>
        /// These arrays pair with m_WeaponComponents by index. An array shorter than
        /// m_WeaponComponents leaves that property untouched for the later components.
        /// </summary>
        [SerializeField] Vector3[] m_vInitPos;
        [SerializeField] Vector3[] m_vShootPos;
        [SerializeField] Vector3[] m_vInitScale;
        [SerializeField] Vector3[] m_vShootScale;
        [SerializeField] bool[] m_bInitActive;
        [SerializeField] bool[] m_bShootActive;

        /// <summary>
        /// Handle of the pending FinishShootEffect, kept so that a new shot can cancel the previous
        /// return.
        /// </summary>
        Coroutine m_Coroutine;

        /// <summary>
        /// Each value is in seconds. With the defaults, a part reaches the shot pose 0.05 after
        /// firing and is back at rest about 0.1 after firing.
        /// </summary>
        [SerializeField]
        float m_fSparklesEffectTime = 0.06f, m_fShootEffectTime = 0.05f, m_fFinishShootTime = 0.05f;

        [SerializeField] GameObject m_SmokeObject;
        [SerializeField] float m_SmokeDelayTime = 1f;
        /// <summary>
        /// Time.time of the last smoke activation, or of Start; CheckSmokeState measures its
        /// cooldown from this.
        /// </summary>
        float m_SmokeFPSTime;

        void Start()
        {
            if (m_ShootSparkles != null)
            {
                m_ShootSparkles.SetActive(false);
            }

            if(m_SmokeObject != null)
            {
                m_SmokeFPSTime = Time.time;
            }
        }

        void OnDisable()
        {
            // Disabling the object stops its coroutines, so ShowShootSparkles could leave the
            // sparkles on; hiding them here covers that case.
            if (m_ShootSparkles != null)
            {
                m_ShootSparkles.SetActive(false);
            }
        }
        #region Shoot Effect

        void ShootSparkles()
        {
            if (m_ShootSparkles == null)
            {
                return;
            }

            // Unity cannot start a coroutine on an inactive object, so in that case the sparkles
            // are only hidden.
            if (gameObject.activeInHierarchy == true)
            {
                StartCoroutine(ShowShootSparkles(m_fSparklesEffectTime));
            }
            else
            {
                m_ShootSparkles.SetActive(false);
            }
        }

        IEnumerator ShowShootSparkles(float fDelay)
        {
            m_ShootSparkles.SetActive(true);
            yield return new WaitForSeconds(fDelay);

            m_ShootSparkles.SetActive(false);
        }

        /// <summary>
        /// Snaps every non-null component to its rest position, scale and active flag at once, with
        /// no tween.
        /// </summary>
        public override void Init()
        {
            for (int i = 0; i < m_WeaponComponents.Length; i++)
            {
                if (m_WeaponComponents[i] == null)
                {
                    Debug.Log("m_WeaponComponents = null", Debug.PrintLevel.all);
                    continue;
                }

                if (m_vInitPos.Length > i)
                {
                    m_WeaponComponents[i].transform.localPosition = m_vInitPos[i];
                }

                if (m_vInitScale.Length > i)
                {
                    m_WeaponComponents[i].transform.localScale = m_vInitScale[i];
                }

                if (m_bInitActive.Length > i)
                {
                    m_WeaponComponents[i].SetActive(m_bInitActive[i]);
                }
            }
        }

        public override void Shoot()
        {
            ShootSparkles();
            ShootEffect();
        }

        public override void ShootEffect()
        {
            // Resetting first means a shot fired during a running return tween still starts from
            // the rest pose.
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

            // Stopping the earlier FinishShootEffect keeps it from sending parts back partway
            // through this shot's outward tween.
            if (gameObject.activeInHierarchy == true)
            {
                if (m_Coroutine != null)
                {
                    StopCoroutine(m_Coroutine);
                }
            }

            if (gameObject.activeInHierarchy == true)
            {
                m_Coroutine = StartCoroutine(FinishShootEffect());
            }

            if (m_SmokeObject != null)
            {
                CheckSmokeState();
            }
        }

        IEnumerator FinishShootEffect()
        {
            // Waiting the outward tween time makes the return start just as the shot pose is
            // reached.
            WaitForSeconds _WaitForSeconds = new WaitForSeconds(m_fShootEffectTime);
            yield return _WaitForSeconds;

            for (int i = 0; i < m_WeaponComponents.Length; i++)
            {
                if (m_WeaponComponents[i] == null)
                {
                    continue;
                }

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
        #endregion


        private void CheckSmokeState()
        {
            // Example with a 1 second delay: Start at t=10 and a shot at 10.5 gives 0.5, so no
            // smoke. A shot at 11.2 gives 1.2, so the smoke turns on and the cooldown restarts. A
            // still-active smoke object blocks this regardless of time, and this code never turns
            // it off.
            if(m_SmokeObject.activeInHierarchy == false && 
                Time.time - m_SmokeFPSTime > m_SmokeDelayTime)
            {
                m_SmokeFPSTime = Time.time;
                m_SmokeObject.SetActive(true);
            }
        }

        #region for violent
        public void FadeOut(float _time)
        {
            for (int i = 0; i < m_SpriteRneders.Length; i++)
            {
                // Each renderer's alpha tweens to 0 over _time seconds.
                m_SpriteRneders[i].DOFade(0, _time);
            }
        }

        public void ColorRevert()
        {
            for (int i = 0; i < m_SpriteRneders.Length; i++)
            {
                // Killing the renderer's tweens first stops a running FadeOut from lowering alpha
                // again after it is set to 1.
                m_SpriteRneders[i].DOKill();
                Color color = m_SpriteRneders[i].color;
                color.a = 1.0f;
                m_SpriteRneders[i].color = color;
            }
        }
        #endregion
    }
}
