/*
 * Relays parameterless calls to whichever of three serialized targets are assigned: a normal
 * board, a final board and a crab info page. Each method checks its target for null and skips it
 * when unassigned, so one component can sit on a prefab that carries only one board type.
 * AwardClose, ShowTatolWins and SmallizeStart reach both boards when both are set. The other
 * methods reach a single target.
 */
using UnityEngine;

namespace JallaNia 
{
    public class KingSpiderAnimationEvent : MonoBehaviour
    {
        [SerializeField] private KingSpiderBoard        m_kingSpiderBoard;
        [SerializeField] private KingSpiderBoardFinal   m_kingSpiderBoardFinal;
        [SerializeField] private KingSpderCrabInfo      m_KingSpderCrabInfo;
        /// <summary>
        /// Both boards destroy their own game object here, and the final board first drops coins
        /// for its seat.
        /// </summary>
        public void         AwardClose()                    {
            if(m_kingSpiderBoard != null)
            {
                m_kingSpiderBoard.AwardClose();
            }

            if (m_kingSpiderBoardFinal != null)
            {
                m_kingSpiderBoardFinal.AwardClose();
            }
        }

        /// <summary>
        /// The two boards react differently: the normal board fires its Show trigger, while the
        /// final board starts its two-second coin count.
        /// </summary>
        public void         ShowTatolWins()
        {
            if (m_kingSpiderBoard != null)
            {
                m_kingSpiderBoard.Show();
            }
            if (m_kingSpiderBoardFinal != null)
            {
                m_kingSpiderBoardFinal.Show();
            }
        }

        /// <summary>
        /// Only the final board reacts. With a multiplier of 1, this call also starts its count.
        /// </summary>
        public void         FirstMultiShow()
        {
            if (m_kingSpiderBoardFinal != null)
            {
                m_kingSpiderBoardFinal.ShowFirstAward();
            }
        }

        public void         SmallizeStart()
        {
            if (m_kingSpiderBoard != null)
            {
                m_kingSpiderBoard.OnSmallizeStart();
            }

            if (m_kingSpiderBoardFinal != null)
            {
                m_kingSpiderBoardFinal.OnSmallizeStart();
            }
        }

        public void         ShowBoardInfo() {
            if (m_kingSpiderBoard != null)
            {
                m_kingSpiderBoard.ShowBoardInfo();
            }
           
        }

        public void         JumpAwardCoin()
        {
            if (m_kingSpiderBoard != null)
            {
                m_kingSpiderBoard.JumpMoney();
            }
        }

        public void         MultiEffectStart()
        {
            if(m_kingSpiderBoardFinal != null)
            {
                m_kingSpiderBoardFinal.MultiEffectStart();
            }
        }

        public void         ShowInfoLight()
        {
            if (m_kingSpiderBoardFinal != null)
            {
                m_kingSpiderBoardFinal.ShowInfoLight();
            }
        }

        public void         PlayCloseSound()
        {
            if (m_kingSpiderBoard != null)
            {
                m_kingSpiderBoard.PlayCloseSound();
            }
        }

        public void         OpenInfoPage()
        {
            if (m_KingSpderCrabInfo != null)
            {
                m_KingSpderCrabInfo.OpenReady();
            }
        }

        public void         CloseInfoPage()
        {
            if (m_KingSpderCrabInfo != null)
            {
                m_KingSpderCrabInfo.Close();
            }
        }


    }

}
