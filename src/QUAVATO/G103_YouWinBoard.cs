/*
 * Shows a win amount on a board, keeps a callback passed to Show, and runs it later from
 * AnimCallHideComplete.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    public class G103_YouWinBoard : MonoBehaviour
    {
        /// <summary>
        /// Each Show call replaces this callback, and Hide does not run it.
        /// </summary>
        System.Action Event_HideComplete;

        [SerializeField] Text m_AwardText;

        public void Show(double WinValue, System.Action CallBack)
        {
            this.Event_HideComplete = CallBack;
            // "N0" rounds to a whole number with group separators, so 12345.6 shows as "12,346"
            // under a culture that uses commas.
            this.m_AwardText.text = WinValue.ToString("N0");
            this.gameObject.SetActive(true);
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Does nothing if Show was given a null callback.
        /// </summary>
        void AnimCallHideComplete()
        {
            if (this.Event_HideComplete != null)
            {
                this.Event_HideComplete();
            }
        }
    }
}
