/*
 * Turns the clip tables set on this prefab into named AudioSources, one per clip, for
 * AudioManager. Init creates two child objects, one for sound effects and one for music, adds a
 * source per clip to each, and fills the two dictionaries that the getters then hand over.
 */
using UnityEngine;
using System.Collections.Generic;

namespace JallaNia
{
    public class AudioStocker : MonoBehaviour
    {
        public AudioClipDictionary m_SoundClips = new AudioClipDictionary();
        public AudioClipDictionary m_BGMClips = new AudioClipDictionary();
        private SortedDictionary<string, AudioSource> m_SoundSource = new SortedDictionary<string, AudioSource>();
        private SortedDictionary<string, AudioSource> m_BGMSource = new SortedDictionary<string, AudioSource>();

        private GameObject m_SoundSourceObj;
        private GameObject m_BGMSourceObj;

        public void Init()
        {
            m_SoundSourceObj = new GameObject();
            m_SoundSourceObj.name = "SoundSourceObj";
            m_BGMSourceObj = new GameObject();
            m_BGMSourceObj.name = "BGMSourceObj";

            m_SoundSourceObj.transform.parent = this.gameObject.transform;

            // All sound sources sit as components on the same child object, so they share its
            // position; assigning by key means a repeated name keeps the last clip's source.
            foreach (var item in m_SoundClips)
            {
                AudioSource _Source = m_SoundSourceObj.AddComponent<AudioSource>();
                _Source.clip = item.Value;
                m_SoundSource[item.Key] = _Source;
            }

            m_BGMSourceObj.transform.parent = this.gameObject.transform;

            foreach (var item in m_BGMClips)
            {
                AudioSource _Source = m_BGMSourceObj.AddComponent<AudioSource>();
                _Source.clip = item.Value;
                m_BGMSource[item.Key] = _Source;
            }
        }

        /// <summary>
        /// These return the dictionaries themselves, which stay empty until Init has run.
        /// </summary>
        public SortedDictionary<string, AudioSource> GetSoundSource() { return m_SoundSource; }
        public SortedDictionary<string, AudioSource> GetBGMSource() { return m_BGMSource; }

        /// <summary>
        /// void OnDestroy
        /// </summary>
        void OnDestroy()
        {
            GameObject.Destroy(this);
        }
    }
}
