/*
 * Keeps idle AudioSources in a first-in, first-out queue on this GameObject. Use takes one, adding
 * a new AudioSource component when the queue is empty, and Recover puts one back. Components are
 * only ever added, so the pool grows to the largest number in use at once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameCenter
{
    /// <summary>
    /// 接管所有AudioSource
    /// 用法: Use 與 Recover。
    /// </summary>
    public class GameCenterAudioSourcePool : MonoBehaviour
    {
        #region - Private Data - 
        private Queue<AudioSource> m_AudioSourceQue = new Queue<AudioSource>();
        #endregion

        /// <summary>
        /// 使用 (ex: Play)
        /// </summary>
        public AudioSource Use()
        {
            if(m_AudioSourceQue.Count <= 0)
            {
                Add();
            }

            AudioSource CurrentUse = m_AudioSourceQue.Dequeue();
            return CurrentUse;
        }

        /// <summary>
        /// 回收
        /// </summary>
        public void Recover(AudioSource AS_RecoverAudioSource)
        {
            // There is no duplicate check, so each source must be returned only once.
            m_AudioSourceQue.Enqueue(AS_RecoverAudioSource);
        }

        #region Private
        private void Add()
        {
            AudioSource Age = gameObject.AddComponent<AudioSource>();
            m_AudioSourceQue.Enqueue(Age);
        }
        #endregion

    }
}
