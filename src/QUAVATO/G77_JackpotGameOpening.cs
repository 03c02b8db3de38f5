/*
 * Drives the opening animation that comes before the jackpot board. Show stores a callback and
 * activates the Animator object. Animation events close bat 1, then 0 and 2, then 3, and finally
 * invoke the stored callback through OnMainBoardShowStart. Hide deactivates the animation, and
 * Reset reverts the bats.
 */
using System;
using UnityEngine;

namespace QUAVATO
{
    public class G77_JackpotGameOpening : MonoBehaviour
    {
        private Action Event_MainShowStart;

        [SerializeField] private Animator m_Animator;
        [SerializeField] private G77_BatsCtrl m_BatsCtrl;

        private void OnDestroy()
        {
            Event_MainShowStart = null;
        }

        #region Initialize
        public void Init()
        {
            m_Animator.gameObject.SetActive(false);
        }
        #endregion

        #region Extend
        public void Show(Action ShowCallback)
        {
            // Replaces any earlier callback; it is invoked only by the animation event, not here.
            Event_MainShowStart = ShowCallback;
            m_Animator.gameObject.SetActive(true);
        }
        public void Hide()
        {
            m_Animator.gameObject.SetActive(false);
        }
        public void Reset()
        {
            m_BatsCtrl.RevertAllBat();
        }
        #endregion

        #region Event Callback
        public void OnFirstBatCloseEvent()
        {
            m_BatsCtrl.CloseBat(1);
        }
        public void OnSecondBatsCloseEvent()
        {
            m_BatsCtrl.CloseBat(0);
            m_BatsCtrl.CloseBat(2);
        }
        public void OnThirdBatCloseEvent()
        {
            m_BatsCtrl.CloseBat(3);
        }
        public void OnMainBoardShowStart()
        {
            Event_MainShowStart?.Invoke();
        }
        #endregion
    }
}
