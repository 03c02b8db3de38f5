/*
 * Shows or hides one golden symbol, either at once or with a 0.25 s TweenAlpha fade, and restarts
 * its particle object on each fade. m_IsShowing records the last requested state. Both paths
 * return early when it already matches, so repeated calls do nothing.
 */
using System;
using UnityEngine;

namespace QUAVATO
{
    public class G54_BetUISymbolCtrl : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_ShowParticle;

        /// <summary>
        /// Starts true, so ShowSymbol(true) from the first OnEnable returns early.
        /// </summary>
        private bool m_IsShowing = true;

        private const float c_DurationTime = .25f;

        /// <summary>
        /// Forces the shown state whenever the object is enabled. SymbolTweenAlpha sets m_IsShowing
        /// before activating the object, so this call returns early and leaves a running fade-in
        /// alone.
        /// </summary>
        private void OnEnable()
        {
            ShowSymbol(true);
        }

        public void SymbolTweenAlpha(Boolean IsActive)
        {
            if (m_IsShowing == IsActive)
            {
                return;
            }
            m_IsShowing = IsActive;

            TweenAlpha Ts = gameObject.GetComponent<TweenAlpha>();
            Ts.enabled = false;
            Ts.Reset();
            // Clearing the callbacks stops an earlier fade-out from deactivating the object after
            // a fade-in has started.
            Ts.onFinished.Clear();
            Ts.duration = c_DurationTime;
            if (IsActive == true)
            {
                Ts.from = 0f;
                Ts.to = 1f;
                Ts.enabled = true;
                gameObject.SetActive(true);
                if (m_ShowParticle != null)
                {
                    // Turning the particle off and on again restarts it.
                    m_ShowParticle.SetActive(false);
                    m_ShowParticle.SetActive(true);
                }
            }
            else
            {
                Ts.from = 1f;
                Ts.to = 0f;
                Ts.enabled = true;
                Ts.AddOnFinished(TweenAlphaZeroFinished);
                if (m_ShowParticle != null)
                {
                    m_ShowParticle.SetActive(false);
                    m_ShowParticle.SetActive(true);
                }
            }
        }

        private void TweenAlphaZeroFinished()
        {
            gameObject.SetActive(false);
        }

        public void ShowSymbol(Boolean IsActive)
        {
            if (m_IsShowing == IsActive)
            {
                return;
            }
            m_IsShowing = IsActive;
            TweenAlpha Ts = gameObject.GetComponent<TweenAlpha>();
            if (Ts != null)
            {
                Ts.enabled = false;
                // Drops any fade-out callback so it cannot hide the symbol later. Setting alpha to
                // 1 keeps a half-finished fade from leaving the symbol transparent.
                Ts.onFinished.Clear();
                if (IsActive == true)
                {
                    Ts.value = 1f;
                }
            }
            gameObject.SetActive(IsActive);
            if (m_ShowParticle != null)
            {
                // The particle is switched off on both show and hide; only the fades start it.
                m_ShowParticle.SetActive(false);
            }
        }

        public void HideParticle()
        {
            if (m_ShowParticle != null)
            {
                m_ShowParticle.SetActive(false);
            }
        }
    }
}
