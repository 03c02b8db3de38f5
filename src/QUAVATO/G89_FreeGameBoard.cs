/*
 * Drives a board shown as a Spine animation inside an Animator object. SetSpineBoard picks the
 * language-specific enter, loop and exit clips for a spin count and plays enter. ShowBoard writes
 * an award amount and replays the enter clip. The enter clip's callback raises Event_ChangeEvent.
 * OnClickHide fires the Animator Hide trigger once, and OnHideComplete rearms the enter clip,
 * deactivates the object and raises Event_HideComplete.
 */
namespace QUAVATO
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    public class G89_FreeGameBoard : MonoBehaviour
    {
        public Action Event_HideComplete;
        public Action Event_ChangeEvent;
        [SerializeField]
        private Animator m_Animator;
        [SerializeField]
        private G89_SpineAnimCtrl m_SpineAnimCtrl;
        [SerializeField]
        private Text[] m_AwardValueTextAry;
        [SerializeField]
        private float m_SmallTextSize = 0.8f;
        private string m_EnterAnimaKey;
        private string m_LoopAnimaKey;
        private string m_ExitAnimaKey;
        private string m_LangStr = string.Empty;
        private int m_TextCount;
        private bool m_IsHide;
        private void Awake()
        {
            this.m_TextCount = this.m_AwardValueTextAry.Length;
            // The language is captured once here, so clip keys built later use the language
            // current at Awake.
            this.m_LangStr = MultLang.NowLangType.ToString();
            this.m_Animator.gameObject.SetActive(false);
        }

        /// <summary>
        /// N0 adds group separators and rounds away decimals: 12345678.6 gives 12,345,679 under a
        /// comma-grouping culture. Only the first text is narrowed, and only along X, when its
        /// string is longer than 11 characters.
        /// </summary>
        public void ShowBoard(double AwardValue)
        {
            // Text
            for (int i = 0; i < this.m_TextCount; ++i)
            {
                this.m_AwardValueTextAry[i].text = AwardValue.ToString("N0");
                if(i == 0 && this.m_AwardValueTextAry[i].text.Length > 11)
                {
                    m_AwardValueTextAry[i].transform.localScale = new Vector3(m_SmallTextSize, 1, 1);
                }
            }

            this.m_IsHide = false;
            // ShowAppear replays whichever enter key SetSpineBoard last set.
            this.ShowAppear();
            this.m_Animator.gameObject.SetActive(false);
            this.m_Animator.gameObject.SetActive(true);
        }

        public void SetSpineBoard(int FreeSpin)
        {
            this.m_IsHide = false;

            // FreeSpin 10 gives in_X10_ followed by the language name. If that clip is missing
            // from the Spine data, the _en clip is used instead, and the same holds for loop and
            // exit.
            this.m_EnterAnimaKey = "in_X" + FreeSpin + "_" + this.m_LangStr;
            if (!this.m_SpineAnimCtrl.CheckSpineAnimaExist(this.m_EnterAnimaKey))
            {
                this.m_EnterAnimaKey = "in_X" + FreeSpin + "_en";
            }
            this.m_LoopAnimaKey = "loop_X" + FreeSpin + "_" + this.m_LangStr;
            if (!this.m_SpineAnimCtrl.CheckSpineAnimaExist(this.m_LoopAnimaKey))
            {
                this.m_LoopAnimaKey = "loop_X" + FreeSpin + "_en";
            }
            this.m_ExitAnimaKey = "out_X" + FreeSpin + "_" + this.m_LangStr;
            if (!this.m_SpineAnimCtrl.CheckSpineAnimaExist(this.m_ExitAnimaKey))
            {
                this.m_ExitAnimaKey = "out_X" + FreeSpin + "_en";
            }

            // Switching the object off and on restarts the Animator before the enter clip plays.
            this.m_Animator.gameObject.SetActive(false);
            this.m_Animator.gameObject.SetActive(true);
            this.ShowAppear();
        }

        private void ShowAppear()
        {
            if (this.m_SpineAnimCtrl != null)
            {
                this.m_SpineAnimCtrl.m_sAnimationName = this.m_EnterAnimaKey;
                this.m_SpineAnimCtrl.IsLoop = false;
                // The enter clip plays once, and OnChangeEvent is passed to ResetSpineAnima as the
                // callback that raises Event_ChangeEvent.
                this.m_SpineAnimCtrl.ResetSpineAnima(this.OnChangeEvent);
            }
        }

        private void ShowLoop()
        {
            // Play Loop Anima
            if (this.m_SpineAnimCtrl != null)
            {
                this.m_SpineAnimCtrl.m_sAnimationName = this.m_LoopAnimaKey;
                this.m_SpineAnimCtrl.IsLoop = true;
                this.m_SpineAnimCtrl.ResetSpineAnima(-1f);
            }
        }

        private void ShowDisappear()
        {
            if (this.m_SpineAnimCtrl != null)
            {
                this.m_SpineAnimCtrl.m_sAnimationName = this.m_ExitAnimaKey;
                // The exit clip is also set to loop.
                this.m_SpineAnimCtrl.IsLoop = true;
                this.m_SpineAnimCtrl.ResetSpineAnima(-1f);
            }
        }

        private void Hide()
        {
            this.m_Animator.SetTrigger("Hide");
        }

        public void DoHideAnimStart()
        {
            this.m_IsHide = true;
            this.ShowDisappear();
        }

        public void OnAppearComplete()
        {
            this.ShowLoop();
        }

        /// <summary>
        /// m_IsHide stops repeated clicks from firing the Hide trigger again. DoHideAnimStart sets
        /// it too.
        /// </summary>
        public void OnClickHide()
        {
            if (this.m_IsHide)
            {
                return;
            }
            this.m_IsHide = true;

            this.Hide();
        }

        public void OnHideComplete()
        {
            // The enter clip is reset before deactivation, so the next showing starts from it.
            this.ShowAppear();
            this.m_Animator.gameObject.SetActive(false);
            if (this.Event_HideComplete != null)
            {
                this.Event_HideComplete();
            }
        }
        public void OnChangeEvent()
        {
            if (this.Event_ChangeEvent != null)
            {
                this.Event_ChangeEvent();
            }
        }
    }
}
