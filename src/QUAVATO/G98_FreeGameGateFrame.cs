/*
 * Drives one indexed gate frame through its Animator: show, left or right moves, stop into loop,
 * hide and re-appear. It reports its index when a move ends and notifies when hiding finishes.
 * Disappear and Appear pair through a flag, so Appear replays the intro only after a Disappear.
 */
using System;
using UnityEngine;

namespace QUAVATO {
    public class G98_FreeGameGateFrame : MonoBehaviour {
        [SerializeField] private Animator m_Animator;

        public Action Event_HideComplete;
        public Action<int> Event_MoveEnd;

        private int m_FrameIndex = -1;
        private bool m_IsDisappearStatus;

        public void Init(int Index)
        {
            m_FrameIndex = Index;
            this.gameObject.SetActive(true);
            // Turning the object on and then off at once gives Unity one activation pass, which
            // runs the components' first-activation setup while leaving the frame hidden.
            this.gameObject.SetActive(false);
        }

        public void Show()
        {
            m_IsDisappearStatus = false;
            this.gameObject.SetActive(true);
            // Drops a Loop trigger left pending by an earlier StopMove, so it can't fire on this
            // new showing.
            m_Animator.ResetTrigger("Loop");
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }

        public void PlayMoveLeft()
        {
            m_Animator.Play("MoveL", 0, 0f);
        }

        public void PlayMoveRight()
        {
            m_Animator.Play("MoveR", 0, 0f);
        }

        public void StopMove()
        {
            m_Animator.Play("Stop", 0, 0f);
            m_Animator.SetTrigger("Loop");
        }

        public void Disappear()
        {
            if (!this.gameObject.activeInHierarchy) {
                return;
            }

            m_IsDisappearStatus = true;
            m_Animator.SetTrigger("Hide");
        }

        public void Appear()
        {
            if (!m_IsDisappearStatus) {
                return;
            }

            m_IsDisappearStatus = false;
            m_Animator.Play("In", 0, 0f);
        }

        public void MoveEnd()
        {
            if (Event_MoveEnd != null) {
                Event_MoveEnd(m_FrameIndex);
            }
        }

        // Other
        private void CallAnimHideComplete()
        {
            if (Event_HideComplete != null) {
                Event_HideComplete();
            }
        }
    }
}
