/*
 * Relays animation-timed calls to one SkillWheel. Each public method forwards to a matching
 * SkillWheel method, and the two private sound methods can still be reached by Unity animation
 * events, which find methods by name.
 */
using UnityEngine;

namespace JallaNia
{
    public class SkillWheelAniEvent : MonoBehaviour
    {
        /// <summary>
        /// Must be set in the Inspector, since every method uses it without a null check.
        /// </summary>
        [SerializeField]
        SkillWheel m_SkillWheel;

        /// <summary>
        /// Round 0, 1 and 2 start the first, second and third rounds; any other value does nothing.
        /// </summary>
        public void StartWheel(int _Round)
        {
            if (_Round == 0)
            {
                m_SkillWheel.StartFirstRound();
            }
            else if(_Round == 1)
            {
                m_SkillWheel.StartSecondRound();
            }
            else if(_Round == 2)
            {
                m_SkillWheel.StartThirdRound();
            }
        }

        public void CloseWheelEffect()
        {
            m_SkillWheel.CloseWheelEffect();
        }

        public void WinBigMove()
        {
            m_SkillWheel.OnBigWinMove();
        }

        public void WinBigShow()
        {
            m_SkillWheel.OnBigWinShow();
        }

        public void WinBigIngotsShow()
        {
            m_SkillWheel.OnWinBigIngotsShow();
        }

        public void WinBigJump()
        {
            m_SkillWheel.OnJumpOdds();
        }

        public void WinBigChangeText()
        {
            m_SkillWheel.ChangeOddsText();
        }

        public void WinScoreCloseWheel()
        {
            m_SkillWheel.WinScoreCloseWheel();
        }

        public void CloseSkill()
        {
            m_SkillWheel.UnuseSkill();
        }
        public void ShowMaxOdds()
        {
            // Only plays a sound; no wheel state is changed here.
            m_SkillWheel.PlayerAudio("Roulette_Declare");
        }

        void JumpOneSound()
        {
            m_SkillWheel.PlayerAudio("Roulette_Ingots1");
        }

        void JumpOtherSound()
        {
            m_SkillWheel.JumpOtherSoundOdds();
        }
    }

}
