/*
 * Shows the free-game total-win board with prize, line bet and final total. ShowBoard activates it
 * and plays audio. An animation event then calls OnAnimAppearComplete, which starts the stay timer
 * and loop audio. After m_BoardStayDuration seconds, or a click, HideBoard fires the Hide trigger
 * and fades the loop. The disappear animation event calls Finish, which raises Event_Finished and
 * deactivates the object. m_IsHideBoard keeps a second hide from triggering again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    public class G82_FreeGameTotalWinBoard : MonoBehaviour
    {
        public System.Action Event_AppearComplete;
        public System.Action Event_WinLabelAppearComplete;
        public System.Action Event_Finished;
        [SerializeField]
        private Animator m_Animator;
        [SerializeField]
        private Text m_PrizeText;
        [SerializeField]
        private Text m_LineBetText;
        [SerializeField]
        private Text m_WinValueText;
        [SerializeField]
        private Text m_TotalWinText;
        [SerializeField]
        private float m_BoardStayDuration = 5;

        /// <summary>
        /// Starts true so Awake hides the board until ShowBoard is called.
        /// </summary>
        private bool m_IsHideBoard = true;
        private Coroutine m_StayCoroutine;
        private WaitForSeconds m_WaitForBoardStay;
        private AudioSource m_LoopAudio;

        public Text WinValueText { get { return m_WinValueText; } }

        private void Awake()
        {
            CreateWait();
            if (m_IsHideBoard)
            {
                gameObject.SetActive(false);
            }
        }

        private void OnDestroy()
        {
            StopAllCoroutines();
        }

        /// <summary>
        /// "N0" groups thousands with no decimals, so 1234567.8 shows as 1,234,568; the win value
        /// is blanked for later filling.
        /// </summary>
        public void SetBoardValue(double Prize, double FinalTotalWin)
        {
            m_PrizeText.text = Prize.ToString("N0");
            m_LineBetText.text = SlotGameEx.SlotGameDataEx.s_dBetValue.ToString("N0");
            m_TotalWinText.text = FinalTotalWin.ToString("N0");
            if (m_WinValueText != null)
            {
                m_WinValueText.text = string.Empty;
            }
        }

        public void SetBoardWinValue(double WinValue)
        {
            if (m_WinValueText != null)
            {
                m_WinValueText.text = WinValue.ToString("N0");
            }
        }

        public void ShowBoard()
        {
            m_IsHideBoard = false;
            gameObject.SetActive(true);
            PlayAppearAudio();
        }
        public void HideBoard()
        {
            // Returns early if already hiding, so a click and the stay timer cannot both fire
            // Hide.
            if (m_IsHideBoard) return;

            m_IsHideBoard = true;
            m_Animator.SetTrigger("Hide");
            StopLoopAudio();
        }

        private IEnumerator DoWaitforBoardStayFinished()
        {
            // The wait is built only once, so changing m_BoardStayDuration after that has no
            // effect.
            CreateWait();
            yield return m_WaitForBoardStay;
            HideBoard();
        }

        private void Finish()
        {
            // Clears any pending Hide so it does not fire on the next show.
            m_Animator.ResetTrigger("Hide");
            if (Event_Finished != null)
            {
                Event_Finished();
            }
            gameObject.SetActive(false);
        }

        private void CreateWait()
        {
            if (m_WaitForBoardStay == null)
            {
                m_WaitForBoardStay = new WaitForSeconds(m_BoardStayDuration);
            }
        }

        #region Event
        public void OnAnimAppearComplete()
        {
            m_StayCoroutine = StartCoroutine(DoWaitforBoardStayFinished());
            PlayLoopAudio();
            if (Event_AppearComplete != null)
            {
                Event_AppearComplete();
            }
            
        }

        public void OnAnimDissappearComlete()
        {
            Finish();
        }

        public void OnWinLabelAppeared()
        {
            if(Event_WinLabelAppearComplete != null)
            {
                Event_WinLabelAppearComplete();
            }
        }

        public void OnClickBaord()
        {
            // Stops the stay timer so it does not call HideBoard again later.
            if (m_StayCoroutine != null)
            {
                StopCoroutine(m_StayCoroutine);
            }
            HideBoard();
        }
        #endregion 

        #region AudioControll
        private void PlayAppearAudio()
        {
            SlotAudioManager.Instance.PlayOnce("82_total_win_appear");
        }

        public void PlayMixScoreAudio()
        {
            SlotAudioManager.Instance.PlayOnce("82_total_win_mix");
        }

        private void PlayLoopAudio()
        {
            m_LoopAudio = SlotAudioManager.Instance.PlayOnce("82_win_loop", null, false);
        }

        /// <summary>
        /// Fades the loop to 0 over 0.25 s, then stops it and clears the reference.
        /// </summary>
        private void StopLoopAudio()
        {
            if(m_LoopAudio != null)
            {
                SlotAudioManager.Instance.VolumeMoveTowards(m_LoopAudio, m_LoopAudio.volume,
                    0, 0.25f, 
                    ()=> 
                    {
                        SlotAudioManager.Instance.Stop(m_LoopAudio);
                        m_LoopAudio = null;
                    });
            }
        }
        #endregion
    }
}
