/*
 * Shows a feather notice effect while the wheel spins. PlayFeature marks the feature ended, shows
 * the effect, starts the notice sound, blocks quick stop and waits for the wheel's all-stopped
 * event. OnWheelAllStop triggers the Hide animation, fades out the sound, allows quick stop again
 * and calls Finish.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    public class G77_GoldPreshowFeature : FeatureRemoteEx
    {
        [SerializeField]
        private UGUI_WheelBlockControllerEx m_WheelCtrl;
        [SerializeField]
        private GameObject m_FeatherEffect;
        [SerializeField]
        private Animator m_FeatherEffectAnim;

        private AudioSource m_Audio = null;

        private void Awake()
        {
            m_FeatherEffect.SetActive(false);
        }

        public override void StartFeature()
        {
            IsPlaying = true;
        }

        public override bool PlayFeature(SlotGameEx.FeatureData DataArg, List<short[]> ResultAry)
        {
            m_Data = DataArg;
            m_Data.FeatureSection = SlotGameEx.FeatureType.End;
            m_FeatherEffect.SetActive(true);
            PlayEffectAudio();


            m_WheelCtrl.CanQuickStop = false;
            // Removing before adding keeps a single subscription even if PlayFeature runs again
            // before the wheel stops.
            m_WheelCtrl.Event_AllStopped -= OnWheelAllStop;
            m_WheelCtrl.Event_AllStopped += OnWheelAllStop;
            return true;
        }

        public override void PlayEnding()
        {

        }

        private void OnWheelAllStop(int CtrlIndex)
        {
            // Unsubscribes itself so only the first stop after PlayFeature finishes the feature.
            m_WheelCtrl.Event_AllStopped -= OnWheelAllStop;
            m_FeatherEffectAnim.SetTrigger("Hide");
            StopEffectAudio();
            m_WheelCtrl.CanQuickStop = true;
            Finish();
        }

        private void PlayEffectAudio()
        {
            m_Audio = SlotAudioManager.Instance.PlayOnce("77_goldenreel_notice", null, false);
        }
        private void StopEffectAudio()
        {
            if (m_Audio != null)
            {
                // Fades to silence over 0.3 s, then stops the sound and clears the handle.
                SlotAudioManager.Instance.VolumeMoveTowards(m_Audio, m_Audio.volume, 0f, 0.3f, () =>
                {
                    SlotAudioManager.Instance.Stop(m_Audio);
                    m_Audio = null;
                });
            }
        }
    }
}
