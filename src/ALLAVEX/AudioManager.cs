using System.Collections;
using UnityEngine;

namespace ALLAVEX
{
    /// <summary>
    /// The fish games' sound player under the ALLAVEX name some of their files use: the same
    /// component (and Instance) as JallaNia.AudioManager; the older machines also play their
    /// sounds through it by index.
    /// </summary>
    public class AudioManager : JallaNia.AudioManager
    {
        /// <summary>The older machines' sounds, played by their index.</summary>
        [SerializeField] private AudioSource[] m_SoundList = new AudioSource[0];

        public void PlaySound(int iIndex, float fVolume = 1f)
        {
            if (!m_bSoundIsMute && iIndex >= 0 && iIndex < m_SoundList.Length && m_SoundList[iIndex] != null)
            {
                m_SoundList[iIndex].volume = fVolume;
                m_SoundList[iIndex].Play();
            }
        }

        public void DelayPlaySound(float fDelay, int iIndex, float fVolume = 1f)
        {
            StartCoroutine(DelayPlay(fDelay, iIndex, fVolume));
        }

        private IEnumerator DelayPlay(float fDelay, int iIndex, float fVolume)
        {
            yield return new WaitForSeconds(fDelay);
            PlaySound(iIndex, fVolume);
        }

    }
}
