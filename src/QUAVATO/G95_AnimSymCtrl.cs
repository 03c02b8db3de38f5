/*
 * Wraps a sprite-based symbol animation. It forwards the one-shot sprite animation's finish
 * callback as Event_AnimComplete, passing itself as the argument, starts an optional looping
 * animation from a given frame, swaps the small symbol by ID and sets the sprite's sorting order.
 * The finish handler is hooked in Awake and unhooked in OnDestroy, and the loop animation is
 * stopped in Awake until PlayLoop starts it.
 */
using System;
using UnityEngine;

namespace QUAVATO
{
    public class G95_AnimSymCtrl : MonoBehaviour
    {
        public Action<G95_AnimSymCtrl> Event_AnimComplete = null;

        [SerializeField]
        protected SpriteRenderer m_Sprite = null;
        [SerializeField]
        protected LittleSymbolShowCtrl m_LittleSymbolCtrl = null;
        [SerializeField]
        protected UGUI_Sprite_Animation m_SpriteAnima = null;
        [SerializeField]
        protected UGUI_Sprite_Animation m_SpriteLoopAnima = null;

        protected void Awake()
        {
            if (m_SpriteAnima != null)
            {
                m_SpriteAnima.m_OnFinish += OnAnimComplete;
            }

            if (m_SpriteLoopAnima != null)
            {
                m_SpriteLoopAnima.Stop();
            }
        }

        private void OnDestroy()
        {
            if (m_SpriteAnima != null)
            {
                m_SpriteAnima.m_OnFinish -= OnAnimComplete;
            }
        }

        public void SetDepth(int DepthValue)
        {
            if (m_Sprite != null)
            {
                m_Sprite.sortingOrder = DepthValue;
            }
        }

        public void PlayBingo(int SymbolID = -1)
        {
            // With the default of -1, or any ID of zero or less, nothing changes.
            if (m_LittleSymbolCtrl != null && SymbolID > 0)
            {
                m_LittleSymbolCtrl.ChangeSymbol(SymbolID);
            }
        }

        public void PlayLoop(int LoopStartIndex)
        {
            if (m_SpriteLoopAnima != null)
            {
                m_SpriteLoopAnima.m_iStartIndex = LoopStartIndex;
                m_SpriteLoopAnima.Play();
            }
        }

        public int GetLoopTime()
        {
            if (m_SpriteAnima != null)
            {
                // Reports the one-shot animation's current frame index, not the loop's, and
                // returns 0 when that animation is not assigned.
                return m_SpriteAnima.GetFrameIndex;
            }

            return 0;
        }

        protected void OnAnimComplete()
        {
            if (Event_AnimComplete != null)
            {
                Event_AnimComplete(this);
            }
        }
    }
}
