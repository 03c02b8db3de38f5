/*
 * Jackpot pool item that keeps a second NumberAnimation, m_ExtraCounter, in step with
 * m_AwardCounter. Every override applies the same base, award, duration and animation choice to
 * both.
 */
using UnityEngine;
using DG.Tweening;

namespace QUAVATO
{
    public class G70_InGameJackpotItem : InGameJackpotPoolItem
    {
        [SerializeField]
        public NumberAnimation m_ExtraCounter;
        
        public override void ReConuter()
        {
            // Restarts both counters from the pool base and animates them toward the stored award.
            m_AwardCounter.SetNumberNow(m_PoolBase);
            m_AwardCounter.SetTargetNumberAnimation(m_Award, false);
            m_ExtraCounter.SetNumberNow(m_PoolBase);
            m_ExtraCounter.SetTargetNumberAnimation(m_Award, false);
        }

        public override void SetAward(double Award, bool IsPlayAnimation)
        {
            m_Award = Award;
            if (IsPlayAnimation)
            {
                m_AwardCounter.SetTargetNumberAnimation(Award, true);
                m_ExtraCounter.SetTargetNumberAnimation(Award, true);
            }
            else
            {
                m_AwardCounter.SetNumberNow(m_Award);
                m_ExtraCounter.SetNumberNow(m_Award);
            }
        }

        /// <summary>
        /// Setting the base jumps both counters to it immediately; it is also the start point that
        /// ReConuter uses.
        /// </summary>
        public override void SetBase(double Base)
        {
            m_PoolBase = Base;
            m_AwardCounter.SetNumberNow(Base);
            m_ExtraCounter.SetNumberNow(Base);
        }

        public override void SetCounterTime(float CounterDurationTime)
        {
            m_AwardCounter.totalAnimationTime = CounterDurationTime;
            m_ExtraCounter.totalAnimationTime = CounterDurationTime;
        }
    }
}
