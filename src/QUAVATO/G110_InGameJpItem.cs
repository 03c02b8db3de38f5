/*
 * Jackpot pool item that rescales its shown value when the sub-rate changes. The controller first
 * stores a new rate or level-up base through the setters, and ChangeRealNum then applies it.
 * Counting items multiply their counter and award by new/old rate, while other items jump to the
 * stored level-up value.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    public class G110_InGameJpItem : InGameJackpotPoolItem
    {
        [SerializeField]
        private NumberAnimation m_LastCounter_Anime;

        [SerializeField]
        private bool m_bCountingJp;

        /// <summary>
        /// Set by the controller when the bet is below the minimum or an item is in use. Counting
        /// items then set their numbers directly instead of animating.
        /// </summary>
        [System.NonSerialized]
        public bool m_bLowBetJp;

        private double m_dLevelUpAward;

        /// <summary>
        /// Rate the shown number currently reflects; SetStartGameRate sets it equal to the new
        /// rate, so the next ratio is 1.
        /// </summary>
        private double m_dLastSubRate;

        private double m_dNewSubRate;

        public void SetLevelUpBase(double _base)
        {
            m_dLevelUpAward = _base;
        }

        public void SetLevelUpRate(double _rate)
        {
            m_dNewSubRate = _rate;
        }

        public void SetStartGameRate(double _rate)
        {
            m_dNewSubRate = _rate;
            m_dLastSubRate = _rate;
        }

        public void ChangeAnimText()
        {
            if (m_bCountingJp)
            {

                if (m_bLowBetJp)
                {
                    m_LastCounter_Anime.SetNumberNow(m_Award);
                }
                else
                {
                    m_LastCounter_Anime.SetNumberNow(m_AwardCounter.currentNumber);
                    m_LastCounter_Anime.SetTargetNumberAnimation(m_Award, true);
                }
            }
            else
            {
                m_LastCounter_Anime.SetNumberNow(m_Award);
            }

        }

        public void ChangeRealNum()
        {
            if (m_bCountingJp)
            {
                if (m_bLowBetJp)
                {

                    // For example, counter 1,000 going from rate 1 to rate 2 becomes 2,000 at
                    // once, and the award is set to the same value.
                    double dNewCounter = m_AwardCounter.currentNumber * (m_dNewSubRate / m_dLastSubRate);
                    m_Award = dNewCounter;
                    m_dLastSubRate = m_dNewSubRate;
                    m_AwardCounter.SetNumberNow(dNewCounter);
                }
                else
                {
                    // Counter and target scale by the same ratio: 900 animating toward 1,000
                    // becomes 1,800 animating toward 2,000 at ratio 2.
                    double dNewCounter = m_AwardCounter.currentNumber * (m_dNewSubRate / m_dLastSubRate);
                    m_Award = m_Award * (m_dNewSubRate / m_dLastSubRate);
                    m_dLastSubRate = m_dNewSubRate;
                    m_AwardCounter.SetNumberNow(dNewCounter);
                    m_AwardCounter.SetTargetNumberAnimation(m_Award, true);
                }
            }
            else
            {
                // Non-counting items take the level-up base as both award and pool base.
                m_Award = m_dLevelUpAward;
                m_PoolBase = m_dLevelUpAward;
                m_AwardCounter.SetNumberNow(m_Award);
            }
        }


    }
}//namespace
