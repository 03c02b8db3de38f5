using UnityEngine;

namespace ALLAVEX
{
    /// <summary>Plays a machine's named sound clips on its own audio source (once or looped), if sound is on.</summary>
    public class TicketAudioManager : MonoBehaviour
    {
        [SerializeField] private AudioSource m_AudioSource;
        [SerializeField] private AudioClip[] m_Clips;

        public void PlaySound(string ClipName, bool bLoop)
        {
            if (!GameManager.Instance.m_bIsSoundOn)
            {
                return;
            }
            for (int i = 0; i < m_Clips.Length; i++)
            {
                if (m_Clips[i] != null && m_Clips[i].name == ClipName)
                {
                    m_AudioSource.clip = m_Clips[i];
                    m_AudioSource.loop = bLoop;
                    m_AudioSource.Play();
                    return;
                }
            }
        }
    }
}
