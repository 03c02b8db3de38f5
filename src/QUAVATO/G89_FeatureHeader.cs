/*
 * Shows and hides an Animator-driven header board. It tracks m_IsHide so that repeated hide
 * requests are ignored, and it raises Event_HideComplete once the object has been deactivated.
 */
namespace QUAVATO
{
    using System;
    using DG.Tweening;
    using UnityEngine;

    public class G89_FeatureHeader : MonoBehaviour
    {
        public Action Event_HideComplete;

        [SerializeField]
        private Animator m_Animator;

        private bool m_IsHide;

        private void Awake()
        {
            this.m_IsHide = true;
            this.m_Animator.gameObject.SetActive(false);
        }

        /// <summary>
        /// Switching the object off and on restarts the Animator. QuickStyle picks the state played
        /// from its start: 0 Appear, 1 QuickAppear, 2 Loop. Any other value plays no state
        /// explicitly.
        /// </summary>
        public void ShowBoard(short QuickStyle)
        {
            this.m_IsHide = false;
            this.m_Animator.gameObject.SetActive(false);
            this.m_Animator.gameObject.SetActive(true);

            if (QuickStyle == 0)
            {
                // 一般出現
                this.m_Animator.Play("Appear", 0, 0.0f);
            }
            else if (QuickStyle == 1)
            {
                // 斷線重連出現
                this.m_Animator.Play("QuickAppear", 0, 0.0f);
            }
            else if (QuickStyle == 2)
            {
                // 一般出現無動畫
                this.m_Animator.Play("Loop", 0, 0.0f);
            }
        }

        /// <summary>
        /// Returns at once if already hidden. An animated hide only fires the Hide trigger. Without
        /// animation, it jumps to 90% of Exit when active, then finishes the hide right away.
        /// </summary>
        public void Hide(bool IsAnima = true)
        {
            if (this.m_IsHide)
            {
                return;
            }
            this.m_IsHide = true;

            if (IsAnima)
            {
                this.m_Animator.SetTrigger("Hide");
            }
            else
            {
                if (this.m_Animator.gameObject.activeInHierarchy)
                {
                    this.m_Animator.Play("Exit", 0, 0.9f);
                }
                this.OnHideComplete();
            }
        }

        /// <summary>
        /// Marks the board hidden so a Hide call during the exit animation is ignored.
        /// </summary>
        public void DoHideAnimStart()
        {
            this.m_IsHide = true;
        }

        public void OnAppearComplete()
        {

        }

        public void OnHideComplete()
        {
            this.m_Animator.gameObject.SetActive(false);
            if (this.Event_HideComplete != null)
            {
                this.Event_HideComplete();
            }
        }
    }
}
