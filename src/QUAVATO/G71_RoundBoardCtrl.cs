/*
 * Appear replays the Appear state from its start, Dissapear fires the out trigger, ChangeRound
 * sends one index to every sprite changer, and OnRoundPlayFinished forwards to
 * Event_RoundPlayFinish.
 */
using System;
using UnityEngine;

namespace QUAVATO
{
    // 輪次牌
    public class G71_RoundBoardCtrl : MonoBehaviour
    {
        public Action Event_RoundPlayFinish;

        [SerializeField] private Animator               m_Animator;
        [SerializeField] private NGUISpriteChange[]     m_SpriteChanger;

        public void Appear()
        {
            if (m_Animator.isInitialized) {
                // Drops a pending out trigger so a new appearance is not cut short; the whole step
                // is skipped before the animator is initialized.
                m_Animator.ResetTrigger("out");
                m_Animator.Play("Appear", 0, 0);
            }
        }

        public void ChangeRound(int RoundIndex)
        {
            for (int index = 0, count = m_SpriteChanger.Length; index < count; index++) {
                m_SpriteChanger[index].ChangeSprite(RoundIndex);
            }
        }

        public void Dissapear()
        {
            m_Animator.SetTrigger("out");
        }

        public void OnRoundPlayFinished()
        {
            if (Event_RoundPlayFinish != null) {
                Event_RoundPlayFinish.Invoke();
            }
        }
    }
}
