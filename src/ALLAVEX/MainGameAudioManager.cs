/*
 * Holds one scene's music and sound sources and offers play and stop calls through a static
 * Instance. Awake sets Instance, and OnDestroy clears it only while it still points at this
 * object. Every play goes through Play, which skips a missing source, a source that is already
 * playing, and any request while GameManager's sound flag is off. Stops go through Stop, which
 * only skips a missing source. The prewin play and stop calls also raise static events, so other
 * code can follow the prewin state.
 */
using System;
using UnityEngine;

namespace ALLAVEX
{
    /// <summary>
    /// The older machines' music and sounds: background music for normal, free and special
    /// spins and the fever game, the coin count music, and win sounds. Nothing plays while the
    /// platform's sound switch is off.
    /// </summary>
    public class MainGameAudioManager : MonoBehaviour
    {
        /// <summary>
        /// The last manager to run Awake takes over Instance, so a second manager in a later scene
        /// replaces the first.
        /// </summary>
        public static MainGameAudioManager Instance = null;

        [SerializeField] private AudioSource m_NormalSpinMusic;
        [SerializeField] private AudioSource m_FreeSpinMusic;
        [SerializeField] private AudioSource m_SpecialSpinMusic;
        [SerializeField] private AudioSource m_FeverGameBGMusic;
        [SerializeField] private AudioSource m_CoinCountMusic;
        [SerializeField] private AudioSource m_GeneralWinSound;
        [SerializeField] private AudioSource[] m_Sounds;
        [SerializeField] private AudioSource m_PrewinMusic;

        public static event EventHandler PlayPrewinMusicEvent;
        public static event EventHandler StopPrewinMusicEvent;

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

        public void PlayGeneralWinSound() { Play(m_GeneralWinSound); }
        public void PlayFeverGameBGMusic() { Play(m_FeverGameBGMusic); }
        /// <summary>
        /// The volume is set even when sound is off or the music is already playing, so this
        /// changes the loudness of a running track without restarting it.
        /// </summary>
        public void PlayFeverGameBGMusic(float fVolume) { if (m_FeverGameBGMusic != null) { m_FeverGameBGMusic.volume = fVolume; } Play(m_FeverGameBGMusic); }
        /// <summary>
        /// The event is raised even when Play skipped the source, so listeners see that prewin was
        /// asked for, not whether it is audible.
        /// </summary>
        public void PlayPrewinMusic() { Play(m_PrewinMusic); PlayPrewinMusicEvent?.Invoke(this, EventArgs.Empty); }
        public void StopPrewinMusic() { Stop(m_PrewinMusic); StopPrewinMusicEvent?.Invoke(this, EventArgs.Empty); }
        public void StopFeverGameBGMusic() { Stop(m_FeverGameBGMusic); }
        public void StopNormalSpinMusic() { Stop(m_NormalSpinMusic); }
        public void StopFreeSpinMusic() { Stop(m_FreeSpinMusic); }
        public void StopSpecialSpinMusic() { Stop(m_SpecialSpinMusic); }
        public void StopCoinConutMusic() { Stop(m_CoinCountMusic); }

        /// <summary>
        /// Stops only the general win sound and the m_Sounds array. The spin, fever, coin count and
        /// prewin music keep playing.
        /// </summary>
        public void StopAllSound()
        {
            Stop(m_GeneralWinSound);
            for (int i = 0; i < m_Sounds.Length; i++)
            {
                Stop(m_Sounds[i]);
            }
        }

        private static void Play(AudioSource Source)
        {
            // The isPlaying check keeps a repeated call from restarting a sound from its
            // beginning.
            if (Source != null && GameManager.Instance.m_bIsSoundOn && !Source.isPlaying)
            {
                Source.Play();
            }
        }

        private static void Stop(AudioSource Source)
        {
            if (Source != null)
            {
                Source.Stop();
            }
        }
    }
}
