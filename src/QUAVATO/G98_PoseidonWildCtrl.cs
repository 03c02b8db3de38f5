/*
 * Plays the Poseidon wild's Spine animations on one object. The appear variants store a callback
 * and register OnSpinAnimComplete, which calls it when the animation ends; copy-start and the
 * bingo loops clear the callback and register none. Hide blanks the animation with "Empty" and
 * deactivates the object five frames later, and Show cancels such a pending deactivation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO {
    public class G98_PoseidonWildCtrl : MonoBehaviour {

        [SerializeField] private SpineAnimationCtrl m_SpinAnimCtrl;

        private Action Event_AnimComplete;

        private void OnDestroy()
        {
            StopAllCoroutines();
        }

        public void Show()
        {
            // Stops a DoDelayDeactive started by an earlier Hide, which would otherwise switch the
            // object off right after showing it.
            StopAllCoroutines();
            this.gameObject.SetActive(true);
            PlaySpineAnim("Empty");
        }

        public void Hide()
        {
            PlaySpineAnim("Empty");

            // Coroutines can only start on an active object, and an inactive one is already
            // hidden.
            if (this.gameObject.activeInHierarchy) {
                StartCoroutine(DoDelayDeactive());
            }
        }

        public void PlayNormalAppear(Action CallBack)
        {
            Event_AnimComplete = CallBack;
            PlaySpineAnim("In", OnSpinAnimComplete);
        }

        public void PlayCopyAppear(Action CallBack)
        {
            Event_AnimComplete = CallBack;
            PlaySpineAnim("Copy_Fadein", OnSpinAnimComplete);
        }

        public void PlayX5Appear(Action CallBack)
        {
            Event_AnimComplete = CallBack;
            PlaySpineAnim("X5_In", OnSpinAnimComplete);
        }
        
        public void PlayCopyStart()
        {
            Event_AnimComplete = null;
            PlaySpineAnim("Copy_Fadeout");
        }
        
        public void PlayNormalBingo()
        {
            Event_AnimComplete = null;
            PlaySpineAnim("Loop");
        }

        public void PlayX5Bingo()
        {
            Event_AnimComplete = null;
            PlaySpineAnim("X5_Loop");
        }

        public void PlayIdle() {
            m_SpinAnimCtrl.m_sAnimationName = "In";
            // Unlike PlaySpineAnim, this neither changes the complete event nor passes -1; it
            // gives ResetSpineAnima a fixed value.
            m_SpinAnimCtrl.ResetSpineAnima(1.66f);
        }

        public void PlayX5Idle() {
            m_SpinAnimCtrl.m_sAnimationName = "X5_In";
            m_SpinAnimCtrl.ResetSpineAnima(1.665f);
        }

        private void PlaySpineAnim(string AnimStr, Action<string> CallBack = null)
        {
            m_SpinAnimCtrl.m_sAnimationName = AnimStr;
            m_SpinAnimCtrl.SetCompleteEvent(CallBack);
            m_SpinAnimCtrl.ResetSpineAnima(-1);
        }

        // Spine Event
        private void OnSpinAnimComplete(string AnimStr)
        {
            // The finished animation's name is ignored; whichever callback was stored last is
            // called.
            if (Event_AnimComplete != null) {
                Event_AnimComplete();
            }
        }

        private IEnumerator DoDelayDeactive()
        {
            yield return null;
            yield return null;
            yield return null;
            yield return null;
            yield return null;
            this.gameObject.SetActive(false);
        }
    }
}
