/*
 * Shows the total-win board at the end of free spins in a one-value or two-value layout. It fills
 * the texts and restarts the matching Animator state, and plays the appear sound. Public callbacks
 * start the collect effect toward the line-win text, and when the exit animation completes they
 * raise Event_Finished. A looping sound is tracked so it can be stopped on end or destroy.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using QUAVATO.SlotGameEx;

namespace QUAVATO
{
    public class G95_TotalWinBoard : MonoBehaviour
    {
        public Action Event_Finished;

        #region field reference
        [SerializeField]
        private Animator m_Animator;

        [SerializeField]
        private Text m_TotalWinText;

        [SerializeField]
        private Text m_PrizeText;

        [SerializeField]
        private Text m_PrizeLightText;

        [SerializeField]
        private Text m_LineWinText;

        [SerializeField]
        private Text m_LineWinLightText;

        [SerializeField]
        private Text m_EffectPrizeText;
        #endregion

        #region data
        /// <summary>
        /// Handle of the looping board music; non-null only between PlayAudioWithLoop and
        /// PlayAudioWithEnd or OnDestroy.
        /// </summary>
        private AudioSource m_LoopAudio;
        #endregion

        private void OnDestroy()
        {
            if(SlotAudioManager.Instance != null && m_LoopAudio != null)
            {
                SlotAudioManager.Instance.Stop(m_LoopAudio);
            }

            m_LoopAudio = null;
        }

        /// <summary>
        /// 單型態贏分
        /// </summary>
        /// <param name="TotalWin"> 贏分 </param>
        public void ShowOneWinBoard(double TotalWin)
        {
            // "N0" adds group separators and rounds to a whole number, so 1234567.8 shows as
            // "1,234,568" in a culture using commas.
            m_TotalWinText.text = TotalWin.ToString("N0");

            m_Animator.Play("One_Appear", 0, 0);

            PlayAudioWithAppear();
        }

        /// <summary>
        /// 雙型態贏分
        /// </summary>
        /// <param name="Prize"> 獎 </param>
        /// <param name="LineWin"> 線贏分 </param>
        /// <param name="TotalWin"> 贏分 </param>
        /// <param name="AreaPrizeStr"> 特殊區顯示的獎項字串 </param>
        public void ShowTwoWinBoard(long Prize, double LineWin, double TotalWin, string AreaPrizeStr)
        {
            m_EffectPrizeText.text = AreaPrizeStr;
            m_PrizeText.text = Prize.ToString("N0");
            // Each light text copies its base text so both layers show the same formatted value.
            m_PrizeLightText.text = m_PrizeText.text;
            m_LineWinText.text = LineWin.ToString("N0");
            m_LineWinLightText.text = m_LineWinText.text;
            m_TotalWinText.text = TotalWin.ToString("N0");

            m_Animator.Play("Two_Appear", 0, 0);

            PlayAudioWithAppear();
        }

        /// <summary>
        /// 有出現線贏分時，呼叫特效演出動畫演出
        /// </summary>
        public void OnCallCollectEffect()
        {
            // The effect travels from the bottom coin position to the line-win text, and on
            // arrival OnCollcetEffectEnd plays the end effect there.
            G95_GameManager.Instance.CollectEffectCtrl.ShowFreeSpinUpMoveEffect(SlotGameDataEx.s_BottomCoinNumberPosV3, m_LineWinText.transform.position,
                OnCollcetEffectEnd);
        }

        /// <summary>
        /// 動畫消失動畫演算為贏分面板的最終階段，於動畫結束時進入任務結束
        /// </summary>
        public void OnExitAnimComplete()
        {
            if(Event_Finished != null)
            {
                Event_Finished();
            }
        }

        private void OnCollcetEffectEnd()
        {
            G95_GameManager.Instance.CollectEffectCtrl.ShowCollectEndEffect(m_LineWinText.transform.position);
        }

        #region audio

        private void PlayAudioWithAppear()
        {
            SlotAudioManager.Instance.PlayOnce("sk_free_end", null, true);
        }

        private void PlayAudioWithLoop()
        {
            // The null check keeps a second call from starting another loop while one is already
            // playing.
            if(m_LoopAudio == null)
            {
                m_LoopAudio = SlotAudioManager.Instance.PlayLoop("sk_free_endbgm");
            }
        }

        private void PlayAudioWithEnd()
        {
            if(m_LoopAudio != null)
            {
                SlotAudioManager.Instance.Stop(m_LoopAudio);
            }

            m_LoopAudio = null;

            SlotAudioManager.Instance.PlayOnce("sk_free_endlout", null, true);
        }
        #endregion
    }
}
