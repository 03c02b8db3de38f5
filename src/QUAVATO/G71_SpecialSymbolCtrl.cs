/*
 * Controls one special symbol display. Sprite swaps go to the main sprite changer and any extra
 * ones together, the sprite can be faded to near invisible and back, and an optional animator can
 * be enabled, played, triggered or disabled. Init optionally disables the animator and picks up a
 * depth sorter for SortDepth. OnAnimationEnd reports completion through Event_FinishedAnim, which
 * OnDestroy clears.
 */
using System;
using UnityEngine;

namespace QUAVATO
{
    // 特殊符號+level
    public class G71_SpecialSymbolCtrl : MonoBehaviour
    {
        public Action<G71_SpecialSymbolCtrl> Event_FinishedAnim;

        [SerializeField] private UISprite                   m_Sprite;
        [SerializeField] private NGUISpriteChange           m_SpriteChanger;
        [SerializeField] private Animator                   m_MainAnimator;

        [Header("Setting")]
        [SerializeField] private bool                       m_IsHideAnimatorOnInit;

        [Header("Other Multiple Objects")]
        [SerializeField] private NGUISpriteChange[]         m_OtherChanger;

        /// <summary>
        /// Taken from the same GameObject in Init; it may be null, in which case SortDepth does
        /// nothing.
        /// </summary>
        private UIWidgetDepthSorting            m_DepthSorting;

        private void Awake()
        {
            Init();
        }

        private void OnDestroy()
        {
            Event_FinishedAnim = null;
        }

        public void Init()
        {
            if (m_IsHideAnimatorOnInit)
            {
                HideAnimator();
            }

            m_DepthSorting = GetComponent<UIWidgetDepthSorting>();
        }
         
        public void ChangeSprite(int SymID)
        {
            if (m_SpriteChanger != null)
            {
                // Symbol ids are offset by 10 from sprite indices, so SymID 12 selects index 2;
                // ChangeSpriteByIndex skips this offset.
                m_SpriteChanger.ChangeSprite(SymID - 10);
            }
     
            if (m_OtherChanger != null)
            {
                for (int i = 0, max = m_OtherChanger.Length; i < max; i++)
                {
                    m_OtherChanger[i].ChangeSprite(SymID - 10);
                }
            }
        }
        public void ChangeSpriteByIndex(int SpriteIndex)
        {
            if (m_SpriteChanger != null)
            {
                m_SpriteChanger.ChangeSprite(SpriteIndex);
            }

            if (m_OtherChanger != null)
            {
                for (int i = 0, max = m_OtherChanger.Length; i < max; i++)
                {
                    m_OtherChanger[i].ChangeSprite(SpriteIndex);
                }
            }
        }
        public void HideByAlpha()
        {
            // Sets the alpha almost to zero rather than zero; ShowByAlpha restores full opacity.
            m_Sprite.alpha = 0.01f;
        }
        public void ShowByAlpha()
        {
            m_Sprite.alpha = 1f;
        }
        public void PlayAnimator(string AniStateName)
        {
            if (m_MainAnimator != null)
            {
                // Enabling first undoes HideAnimator; an empty name only re-enables the animator
                // without restarting a state.
                m_MainAnimator.enabled = true;

                if(string.IsNullOrEmpty(AniStateName) == false)
                {
                    m_MainAnimator.Play(AniStateName, 0, 0);
                }
            }
        }

        public void PlayAnimatorWithTrigger(string AniTriggerName)
        {
            if (m_MainAnimator != null)
            {
                m_MainAnimator.enabled = true;
                m_MainAnimator.SetTrigger(AniTriggerName);
            }
        }

        public void HideAnimator()
        {
            if (m_MainAnimator != null)
            {
                m_MainAnimator.enabled = false;
            }
        }

        public float GetCurrentAnimationDuration()
        {
            // Returns the length in seconds of the state currently playing on layer 0.
            return m_MainAnimator.GetCurrentAnimatorStateInfo(0).length;
        }

        // depth計算用
        public void SortDepth(int BaseDepth)
        {
            if (m_DepthSorting != null)
            {
                m_DepthSorting.SortUIWidget(BaseDepth, true);
            }
        }
        
        // 播放結束要把資訊給外面
        public void OnAnimationEnd()
        {
            if (Event_FinishedAnim != null)
            {
                // Passes itself, so a shared handler knows which instance finished.
                Event_FinishedAnim.Invoke(this);
            }
        }
    }
}
