/*
 * Keeps a fixed set of animators for reuse. Awake parks every serialized animator through Receive,
 * and Use hands out the oldest parked one active and tracks it as in use. Receive takes one back,
 * reparents it under the pool far off screen and deactivates it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    public class G78_SpecialWildPool : MonoBehaviour
    {
        [SerializeField] private Animator[] m_SpecialWildAnimatorAry;
        [SerializeField] private Queue<Animator> m_AnimatorQueue = new Queue<Animator>();
        private List<Animator> m_UsingAnimator = new List<Animator>();

        public void Awake()
        {
            for (int i = 0; i < m_SpecialWildAnimatorAry.Length; i++)
            {
                Receive(m_SpecialWildAnimatorAry[i]);
            }
        }

        /// <summary>
        /// Dequeue throws InvalidOperationException when every animator is in use; the caller sets
        /// parent and position afterward.
        /// </summary>
        public Animator Use()
        {
            Animator _TargetAnimator = m_AnimatorQueue.Dequeue();
            m_UsingAnimator.Add(_TargetAnimator);

            _TargetAnimator.gameObject.SetActive(true);
            return _TargetAnimator;
        }

        public void Receive(Animator m_Target)
        {
            if (m_Target == null)
            {
                return;
            }

            m_UsingAnimator.Remove(m_Target);
            m_AnimatorQueue.Enqueue(m_Target);

            m_Target.transform.SetParent(this.transform);
            m_Target.transform.localPosition = Vector3.one * 1000;

            m_Target.gameObject.SetActive(false);
        }

        /// <summary>
        /// Returns a copy, so callers may Receive animators while iterating it.
        /// </summary>
        public Animator[] GetAllUseAnimator()
        {
            return this.m_UsingAnimator.ToArray();
        }
    }
}
