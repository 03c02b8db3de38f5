/*
 * Keeps a queue of AudioSource components on this GameObject for reuse. Use dequeues one and adds
 * a new component first when the queue is empty; Recover puts a source back.
 */
using UnityEngine;
using System.Collections.Generic;

namespace QUAVATO
{
    public class AudioSourcePool : MonoBehaviour
    {
        Queue<AudioSource> m_AudioSourceQue = new Queue<AudioSource>();

        public AudioSource Use()
        {
            if (m_AudioSourceQue.Count <= 0)
            {
                Add();
            }

            var ret = m_AudioSourceQue.Dequeue();

            return ret;
        }

        public void Recover(AudioSource _AudioSource)
        {
            m_AudioSourceQue.Enqueue(_AudioSource);
        }

        private void Add()
        {
            // Components are added to this GameObject and never removed, so the pool only grows.
            var newSource = this.gameObject.AddComponent<AudioSource>();
            m_AudioSourceQue.Enqueue(newSource);
        }
    }
}
