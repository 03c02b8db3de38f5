/*
 * Drives the character's Animator with two flags, a prewin loop and a cheer loop, so calls that
 * follow one another pick the right transition. The extra-ball methods change state depending on
 * which loop is active. RandomIdle clears both flags. The win and jackpot calls play a state
 * directly and leave the flags as they are.
 */
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// COPY. 爺爺管理
    /// </summary>
    public class G96_OldMenCtrl : MonoBehaviour
    {
        [SerializeField]
        private Animator m_MenAnime;

        /// <summary>
        /// At most one of these flags is true after any method here.
        /// </summary>
        private bool m_bPrewinLoop;
        private bool m_bCheerLoop;

        public void RandomIdle()
        {
            // A value from 0 to 100. Above 85 picks idle 3, above 70 picks idle 2, and anything
            // else picks idle 1, so roughly 15%, 15% and 70%. Example: 90 gives 3.
            float RandValue = Random.Range(0f, 1f) * 100f;
            int TargetIndex = 0;
            if (RandValue > 85)
            {
                TargetIndex = 3;
            }
            else if (RandValue > 70)
            {
                TargetIndex = 2;
            }
            else
            {
                TargetIndex = 1;
            }
            m_MenAnime.SetInteger("RandIdle", TargetIndex);

            m_bPrewinLoop = false;
            m_bCheerLoop = false;
        }

        public void StartShowExtraBall()
        {
            // From the cheer loop, a trigger moves into prewin. Otherwise, Extra is played only
            // when prewin is not already running.
            if (m_bCheerLoop)
            {
                m_MenAnime.SetTrigger("Cheer2Prewin");
                m_bCheerLoop = false;
                m_bPrewinLoop = true;
            }
            else
            {
                if (!m_bPrewinLoop)
                {
                    m_MenAnime.Play("Extra");
                    m_bPrewinLoop = true;
                }
            }
        }

        /// <summary>
        /// Ends whichever loop is active. With neither flag set, nothing is played.
        /// </summary>
        public void ExtraBuyEnd()
        {
            if (m_bCheerLoop)
            {
                m_bPrewinLoop = false;
                m_bCheerLoop = false;
                m_MenAnime.SetTrigger("Cheer2Idle");
            }
            else if (m_bPrewinLoop)
            {
                m_bCheerLoop = false;
                m_bPrewinLoop = false;
                // The integer overload excludes 4, so this picks Idle_1, Idle_2 or Idle_3.
                int RandValue = Random.Range(1, 4);
                m_MenAnime.Play("Idle_" + RandValue);
            }
        }

        /// <summary>
        /// Repeated calls while already cheering do nothing.
        /// </summary>
        public void ExtraBuyCheer()
        {
            if (!m_bCheerLoop)
            {
                m_bPrewinLoop = false;
                m_bCheerLoop = true;
                m_MenAnime.Play("PreWin_Open");
            }
        }

        public void NormalWin()
        {
            // Restarts NormalWin on layer 0 from its beginning, even when it is already playing.
            m_MenAnime.Play("NormalWin",0,0);
        }

        /// <summary>
        /// The jackpot methods play states by name and do not change either flag.
        /// </summary>
        public void JackpotPrewin()
        {
            m_MenAnime.Play("CheerLoop");
        }

        public void JackpotWin()
        {
            m_MenAnime.Play("JackpotWin");
        }

        public void JPBackToIdle()
        {
            int RandValue = Random.Range(1, 4);
            m_MenAnime.Play("Idle_" + RandValue);
        }
    }
}
