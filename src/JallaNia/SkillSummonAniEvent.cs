/*
 * Relays the summon animation's end event to SkillSummon.OnEnd as the animation-end signal.
 */
using UnityEngine;

namespace JallaNia
{
    public class SkillSummonAniEvent : MonoBehaviour
    {
        [SerializeField] private SkillSummon m_Summon;

        public SkillSummonAniEvent() { }

        public void AnimationEnd()
        {
            m_Summon.OnEnd(true);
        }
    }
}
