/*
 * Forwards parameterless calls into optional Action callbacks and can hide its own GameObject. It
 * also starts and stops a looping "fg_result" sound across a pair of calls.
 */
using System;
using UnityEngine;

namespace QUAVATO
{
    public class G101_AnimeEvent : MonoBehaviour
    {
        public Action Event_AnimeStart;
        public Action Event_AnimeEnd;
        public Action Event_FGEffectEnd;
        public Action Event_StopAnimaPrefab;

        /// <summary>
        /// Looping source started by OnFreeGameEndBoardIn. Null means no loop is held, so In can
        /// start a new one after End has run.
        /// </summary>
        AudioSource m_AudioSource;

        public void OnAnimeStart()
        {
            if (Event_AnimeStart != null)
            {
                Event_AnimeStart();
            }
        }

        public void OnAnimeEnd()
        {
            if (Event_AnimeEnd != null)
            {
                Event_AnimeEnd();
            }
        }

        public void OnFGEffectEnd()
        {
            if (Event_FGEffectEnd != null)
            {
                Event_FGEffectEnd();
            }
        }

        public void OnStopAnimaPrefab()
        {
            if (Event_StopAnimaPrefab != null)
            {
                Event_StopAnimaPrefab();
            }
        }

        public void CloseFeatureAnimator()
        {
            gameObject.SetActive(false);
        }
        public void OnFreeGameEndBoardIn()
        {
            // The null check keeps repeated In calls from starting a second loop that End would
            // not stop.
            if(m_AudioSource == null)
            {
                m_AudioSource = SlotAudioManager.Instance.PlayLoop("fg_result");
            }       
        }
        public void OnFreeGameEndBoardEnd()
        {
            SlotAudioManager.Instance.Stop(m_AudioSource);
            m_AudioSource = null;
        }
    }
}
