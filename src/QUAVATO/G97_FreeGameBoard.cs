/*
 * Shows a board with a count in two Text fields, plays a sound when it appears, and reports back
 * when it hides. ShowBoard stores the caller's action, fills both texts, activates the object and
 * plays the "97_free_panel" clip once. CallAnimHideComplete later runs that action and then
 * deactivates the object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

#region G97-Scripts
namespace QUAVATO {
    /// <summary>
    /// [97]Free Game Board
    /// </summary>
    public class G97_FreeGameBoard : MonoBehaviour {
#region Parameters
        [SerializeField]
        private Text m_TimesText;
        [SerializeField]
        private Text m_TimesLightText;
        private System.Action Event_HideComplete = null;
#endregion
#region BuiltIn-Function
        /// <summary>
        /// On destroy
        /// </summary>
        void OnDestroy() {            
            // Drops the stored action so it is not held after the board is destroyed.
            Event_HideComplete = null;
        }
#endregion
#region Function
        /// <summary>
        /// Show Board
        /// </summary>
        /// <param name="Times"></param>
        /// <param name="CompleteFunc"></param>
        public void ShowBoard(int Times, System.Action CompleteFunc) {
            Event_HideComplete = CompleteFunc;
            m_TimesText.text = Times.ToString();
            // Copies from the first text rather than from Times, so both fields always show the
            // same string; for example, 12 becomes "12" in each.
            m_TimesLightText.text = m_TimesText.text;
            gameObject.SetActive(true);
            PlayAudioWithAppear();
        }
        /// <summary>
        /// Call Animation Hide Complete
        /// </summary>
        private void CallAnimHideComplete() {            
            // The action is not cleared after it runs, so it stays stored until the next ShowBoard
            // or OnDestroy replaces it.
            if(Event_HideComplete != null) {
                Event_HideComplete();
            }
            gameObject.SetActive(false);
        }
        /// <summary>
        /// Play Audio With Appear
        /// </summary>
        private void PlayAudioWithAppear() {
            SlotAudioManager.Instance.PlayOnce("97_free_panel", null, true);
        }
#endregion
    }
}

#endregion
