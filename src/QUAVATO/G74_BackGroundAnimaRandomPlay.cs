/*
 * Makes each configured background object appear at random moments for one clip length, facing one
 * way or mirrored at random. Enabling the component starts one coroutine per group, and disabling
 * it stops them. Each coroutine ends by starting its successor and storing the new handle in the
 * group, so the stored handle always names the coroutine that is running.
 */
using System.Collections;
using UnityEngine;

namespace QUAVATO
{
    public class G74_BackGroundAnimaRandomPlay : MonoBehaviour
    {
        [System.Serializable]
        public class RandomPlayGroup
        {
            public GameObject m_TargetGobj;
            public float m_fAnimaClipLength;
            public float m_fRandomTime;
            public Coroutine m_LoopCoroutine;
        }

        [SerializeField]
        private RandomPlayGroup[] m_RandomPlayGroup = default;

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
            // Example: with m_fRandomTime 3 and m_fAnimaClipLength 2, the object appears after 0
            // to 3 seconds, stays active for 2 seconds, and then the cycle repeats.
            yield return new WaitForSeconds(UnityEngine.Random.Range(0,_RandomPlayGroup.m_fRandomTime));
            _RandomPlayGroup.m_TargetGobj.SetActive(true);
            // A Y rotation of 180 mirrors the object, and either facing has an equal chance.
            _RandomPlayGroup.m_TargetGobj.transform.rotation = Quaternion.Euler(new Vector3(0, (UnityEngine.Random.Range(0, 2) == 0) ? 0 : 180, 0));
            yield return new WaitForSeconds(_RandomPlayGroup.m_fAnimaClipLength);
            _RandomPlayGroup.m_TargetGobj.SetActive(false);
            _RandomPlayGroup.m_LoopCoroutine = StartCoroutine(LoopPlay(_RandomPlayGroup));
        }
    }
}
