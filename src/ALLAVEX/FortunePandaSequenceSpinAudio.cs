using UnityEngine;

namespace ALLAVEX
{
    /// <summary>
    /// The reels' spin sounds, one audio source per reel, played in sequence; m_iPlayingIndex is
    /// the one playing. A stop either cuts the sound or only turns it down, as m_UseStopType says.
    /// </summary>
    public class FortunePandaSequenceSpinAudio : MonoBehaviour
    {
        public enum AudioStopType
        {
            STOP = 0,
            SMALL_VOLUME,
        }

        public static FortunePandaSequenceSpinAudio Instance = null;

        [SerializeField] private AudioSource[] m_AudioSources;
        [SerializeField] private float m_SmallVolume = 0.2f;

        public AudioStopType m_UseStopType = AudioStopType.STOP;
        [System.NonSerialized] public int m_iPlayingIndex = -1;

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public void ChangeAudioSource(int ReelIndex, AudioSource Source)
        {
            m_AudioSources[ReelIndex] = Source;
        }

        public void StopAudioNO(int Index)
        {
            if (Index < 0 || Index >= m_AudioSources.Length || m_AudioSources[Index] == null)
            {
                return;
            }
            if (m_UseStopType == AudioStopType.SMALL_VOLUME)
            {
                m_AudioSources[Index].volume = m_SmallVolume;
            }
            else
            {
                m_AudioSources[Index].Stop();
                if (m_iPlayingIndex == Index)
                {
                    m_iPlayingIndex = -1;
                }
            }
        }
    }
}
