/*
 * Shows the large feature symbol and drives its end animation. Init sets the sprite from the
 * game-wide feature symbol ID and clears a pending End trigger, SetEndTrigger starts the ending,
 * and OnAniEnd raises Event_FinishedAnim.
 */
using System;
using UnityEngine;

namespace QUAVATO
{
    public class G71_FeatureBigSym : MonoBehaviour
    {
        public Action<G71_FeatureBigSym> Event_FinishedAnim;

        [SerializeField]
        private NGUISpriteChange m_SpriteChanger;
        [SerializeField]
        private Animator m_Animator;
        
        
        /// <summary>
        /// Cleared in OnDisable, so the sprite is set again on each enable; because Awake and
        /// OnEnable both call Init, the flag keeps the sprite from being set twice on first
        /// activation.
        /// </summary>
        private bool m_Inited = false;

        private void Awake()
        {
            Init();
        }

        private void OnEnable()
        {
            Init();
        }

        private void OnDisable()
        {
            m_Inited = false;
        }

        private void OnDestroy()
        {
        }


        public void Init()
        {
            // Runs before the early return, so an End trigger left over from before a disable
            // never carries into the next showing.
            m_Animator.ResetTrigger("End");
            if (m_Inited) { return; }

            m_Inited = true;

            // The sprite index is the symbol ID minus 10; for example, ID 13 selects index 3.
            m_SpriteChanger.ChangeSprite(G71_Setting.Instance.OverallFeatureSymID - 10);
        }

        public void SetEndTrigger()
        {
            m_Animator.SetTrigger("End");
        }

        public void OnAniEnd()
        {
            if (Event_FinishedAnim != null)
            {
                Event_FinishedAnim(this);
            }
        }

    }
}
