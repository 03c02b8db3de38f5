/*
 * Plays a jackpot win as a timed sequence. The jackpot UI highlights the given tier, and after 1.5
 * s the win board appears with its sound. The coroutine then waits until
 * AnimCallWinBoardHideComplete sets the hide flag, resets both animators to JP -1, hides the title
 * and board, and runs the stored callback. The other AnimCall methods only play sounds, so the
 * sequence stays paused until that last one is called.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    public class G103_InGameJPWinCtrl : MonoBehaviour
    {
        [SerializeField]
        private Animator m_JackpotUIAnimator;
        [SerializeField]
        private Animator m_JackpotWinAnimator;
        [SerializeField]
        private GameObject[] m_JackpotUITitleAry;
        [SerializeField]
        private Text m_JackpotAwardText;
        [SerializeField]
        private GameObject[] m_JackpotWinBoardTitleAry;

        /// <summary>
        /// Tier index for both animators, the board title array and the sound choice; 0 selects the
        /// grand sound.
        /// </summary>
        private int m_JPIndex = -1;
        private bool m_IsWinBoardHideComplete;
        private Action Event_Complete;

        private WaitForSeconds m_WaitForJPUIWinAniEnd;
        private WaitUntil m_WaitUntilWinBoardHide;

        private void Awake()
        {
            m_JackpotWinAnimator.gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            m_WaitUntilWinBoardHide = null;
            m_WaitForJPUIWinAniEnd = null;
            Event_Complete = null;
            StopAllCoroutines();
        }

        public void ShowJackpotWin(int JPIndex, double JPAward, Action FinishCallBack)
        {
            Event_Complete = FinishCallBack;
            m_JPIndex = JPIndex;
            // N0 formats with no decimals and with group separators, e.g. 1234567 as 1,234,567 in
            // an English culture.
            m_JackpotAwardText.text = JPAward.ToString("N0");
            // Reset before the coroutine starts; a flag left true from the last win would skip the
            // wait.
            m_IsWinBoardHideComplete = false;

            // Both wait objects are built once and reused by later wins.
            if (m_WaitForJPUIWinAniEnd == null)
            {
                m_WaitForJPUIWinAniEnd = new WaitForSeconds(1.5f);
            }

            if (m_WaitUntilWinBoardHide == null)
            {
                m_WaitUntilWinBoardHide = new WaitUntil(CheckWinBoardHide);
            }

            StartCoroutine(DoShowJackpotWin());
        }

        private IEnumerator DoShowJackpotWin()
        {
            m_JackpotUIAnimator.SetInteger("JP", m_JPIndex);
            m_JackpotWinBoardTitleAry[m_JPIndex].SetActive(true);
            yield return m_WaitForJPUIWinAniEnd;

            PlayAudioWithAppear();

            m_JackpotWinAnimator.gameObject.SetActive(true);
            // One frame passes after the board is activated before its JP parameter is set.
            yield return null;
            m_JackpotWinAnimator.SetInteger("JP", m_JPIndex);

            yield return m_WaitUntilWinBoardHide;

            // -1 takes both animators out of any tier state.
            m_JackpotWinAnimator.SetInteger("JP", -1);
            m_JackpotWinBoardTitleAry[m_JPIndex].SetActive(false);
            m_JackpotWinAnimator.gameObject.SetActive(false);
            yield return null;
            m_JackpotUIAnimator.SetInteger("JP", -1);

            if (Event_Complete != null)
            {
                Event_Complete.Invoke();
            }
        }

        private bool CheckWinBoardHide()
        {
            return m_IsWinBoardHideComplete;
        }

        #region Show Animation - Anim Call Function
        public void AnimCallBoardAppearComplete()
        {
            PlayAudioWithLoop();
        }
        #endregion

        #region Hide Animation - Anim Call Function
        public void AnimCallBoardHideStart()
        {
            PlayAudioWithDisappear();
        }

        public void AnimCallWinBoardHideComplete()
        {
            m_IsWinBoardHideComplete = true;
        }
        #endregion

        public Vector3 GetJackpotUITitlePos(int JPIndex)
        {
            return m_JackpotUITitleAry[JPIndex].transform.position;
        }


        #region Audio Property
        private void PlayAudioWithAppear()
        {
            SlotAudioManager.Instance.PlayOnce("103_jp_appear", null, true);
        }

        private void PlayAudioWithLoop()
        {
            if (m_JPIndex == 0)
            {
                SlotAudioManager.Instance.PlayOnce("103_jp_grand", null, true);
            }
            else
            {
                SlotAudioManager.Instance.PlayOnce("103_jp_others", null, true);
            }
        }

        private void PlayAudioWithDisappear()
        {
            SlotAudioManager.Instance.PlayOnce("103_jp_disappear", null, true);
        }
        #endregion
    }
}
