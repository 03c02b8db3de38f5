/*
 * Plays each configured background object at random times. For each group, a coroutine waits a
 * random delay, shows the object and flips it or not, hides it after the clip length, then starts
 * itself again. The loops start in OnEnable and stop in OnDisable.
 */
using System.Collections;
using UnityEngine;
using System;

namespace QUAVATO
{
    public class G99_BackGroundAnimaRandomPlay : MonoBehaviour
    {
        [SerializeField]
        private RandomPlayGroup[] m_RandomPlayGroup;

        [Serializable]
        public class RandomPlayGroup
        {
            public GameObject m_TargetGobj;
            public float m_fAnimaClipLength;
            public float m_fRandomTime;
            /// <summary>
            /// Always holds the newest coroutine in the chain, because LoopPlay overwrites it on
            /// each restart. OnDisable stops this one.
            /// </summary>
            public Coroutine m_LoopCoroutine;
        }

        private void OnEnable()
        {
            for (int i = 0; i < m_RandomPlayGroup.Length; i++)
            {
                if (m_RandomPlayGroup[i].m_LoopCoroutine != null)
                {
                    StopCoroutine(m_RandomPlayGroup[i].m_LoopCoroutine);
                }
                m_RandomPlayGroup[i].m_LoopCoroutine = StartCoroutine(LoopPlay(m_RandomPlayGroup[i]));
            }
        }

        private void OnDisable()
        {
            for (int i = 0; i < m_RandomPlayGroup.Length; i++)
            {
                if (m_RandomPlayGroup[i].m_LoopCoroutine != null)
                {
                    StopCoroutine(m_RandomPlayGroup[i].m_LoopCoroutine);
                }
            }
        }

        private IEnumerator LoopPlay(RandomPlayGroup _RandomPlayGroup)
        {
            // Both arguments are treated as floats, so the delay is anywhere from 0 to
            // m_fRandomTime seconds.
            yield return new WaitForSeconds(UnityEngine.Random.Range(0, _RandomPlayGroup.m_fRandomTime));
            _RandomPlayGroup.m_TargetGobj.SetActive(true);
            // The int Range(0, 2) yields 0 or 1, so the object is turned 180 degrees about Y about
            // half the time.
            _RandomPlayGroup.m_TargetGobj.transform.rotation = Quaternion.Euler(new Vector3(0, UnityEngine.Random.Range(0, 2) == 0 ? 0 : 180, 0));
            yield return new WaitForSeconds(_RandomPlayGroup.m_fAnimaClipLength);
            _RandomPlayGroup.m_TargetGobj.SetActive(false);
            _RandomPlayGroup.m_LoopCoroutine = StartCoroutine(LoopPlay(_RandomPlayGroup));
        }

    }
}
