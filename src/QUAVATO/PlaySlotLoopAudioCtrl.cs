/*
 * Starts a looping sound from SlotAudioManager on enable and stops it on disable or on StopAudio,
 * keeping the returned AudioSource as its handle.
 */
using UnityEngine;

namespace QUAVATO
{
    /// <summary>Plays a slot sound in a loop while this object is shown, until StopAudio.</summary>
    public class PlaySlotLoopAudioCtrl : MonoBehaviour
    {
        [SerializeField] private string m_AudioKey = string.Empty;

        private AudioSource m_Audio;

        private void OnEnable()
        {
            if (m_Audio == null && SlotAudioManager.Instance != null)
            {
                m_Audio = SlotAudioManager.Instance.PlayLoop(m_AudioKey);
            }
        }

        private void OnDisable()
        {
            StopAudio();
        }

        public void StopAudio()
        {
            if (m_Audio != null && SlotAudioManager.Instance != null)
            {
                SlotAudioManager.Instance.Stop(m_Audio);
            }
            // Cleared even when the manager is gone, so the next OnEnable can start a new loop.
            m_Audio = null;
        }
    }
}
