/*
 * Plays a win board for a final amount in stages. Show runs the black-screen Animator state and a
 * Spine entrance, and the Spine "start" event then brings the board up. The appear-complete event
 * allows clicks and schedules an automatic close after five seconds. A close, by timeout or by
 * click, sets the exit trigger and raises Event_PrepareExit, and the exit-complete event raises
 * Event_Complete. Show and Hide move the root by opposite 10000-unit x offsets and add and remove
 * the Spine handler, so they must alternate, with Init (which hides) called first.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace QUAVATO
{
    public class G60_WinBoard : MonoBehaviour
    {
        #region Param_Action
        /// <summary>
        /// Raised when closing starts, before the exit animation has played; Event_Complete follows
        /// only when OnBoardExitComplete is called.
        /// </summary>
        public Action Event_PrepareExit;
        public Action Event_Complete;
        #endregion Param_Action

        #region Param_UnitySet
        [SerializeField] private GameObject m_BoardRoot = null;
        [SerializeField] private Animator m_BoardAnimator = null;
        [SerializeField] private Spine.Unity.SkeletonAnimation m_MonkeyKing = null;
        [SerializeField] private UILabel m_WinAmountLabel = null;
        [SerializeField] private UILabel m_WinAmountLightLabel = null;
        [SerializeField] private UnityEvent m_ResetEvent = null;
        #endregion Param_UnitySet

        #region Param_Condition
        /// <summary>
        /// True only from the appear-complete event until a close begins. It blocks clicks during
        /// the entrance and blocks a second close.
        /// </summary>
        private bool m_IsCanClick;
        #endregion Param_Condition

        #region Param_Const
        private const float c_DelayToCloseTime = 5f;
        /// <summary>
        /// These ids let the pending auto-close and the one-frame renderer delay be found and
        /// killed, both here and on destroy.
        /// </summary>
        private const string c_DelayCloseTweenKey = "YouWinBoardDelayCloseTweenKey";
        private const string c_DelayProcessTweenKey = "YouWinBoardDelayProcessTweenKey";
        #endregion Param_Const

        #region Param_SoundController
        private AudioSource m_BoardBGM;
        #endregion Param_SoundController

        #region Method_Unity
        /// <summary>
        /// Removes the Spine handler and kills both keyed tweens, so no delayed callback reaches
        /// this board after it is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            if (m_MonkeyKing.state != null)
            {
                m_MonkeyKing.state.Event -= OnMonkeyKingSpineComplete;
            }
            if (DG.Tweening.DOTween.IsTweening(c_DelayCloseTweenKey))
            {
                DG.Tweening.DOTween.Kill(c_DelayCloseTweenKey);
            }
            if (DG.Tweening.DOTween.IsTweening(c_DelayProcessTweenKey))
            {
                DG.Tweening.DOTween.Kill(c_DelayProcessTweenKey);
            }
            m_BoardRoot = null;
            m_MonkeyKing = null;
        }
        #endregion Method_Unity

        #region Method_Private
        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            Hide();
        }

        /// <summary>
        /// 顯示
        /// </summary>
        public void Show(double WinAmount)
        {
            // Undoes the +10000 x offset from Hide. For example, x 10000 after Init returns to 0;
            // a second Show without a Hide would leave it at -10000.
            m_BoardRoot.transform.localPosition -= new Vector3(10000, 0);
            if (!m_BoardRoot.activeSelf)
            {
                m_BoardRoot.SetActive(true);
            }
            // Clicks stay blocked until OnBoardAppearComplete runs.
            m_IsCanClick = false;
            ShowBlack();
            PlayMonkeyKingEnter();
            SetWinAmount(WinAmount);
            PlayBoardShowAudio();
            PlayBoardBGM();
        }

         /// <summary>
         /// 隱藏
         /// </summary>
        public void Hide()
        {
            StopBoardBGM();

            // Invoked on every hide, including the first one from Init, before the root moves
            // away.
            m_ResetEvent.Invoke();

            m_BoardRoot.transform.localPosition += new Vector3(10000, 0);
            // Turning the Animator off freezes the board; ShowBlack turns it back on.
            m_BoardAnimator.enabled = false;

            // Pairs with the += in PlayMonkeyKingEnter so that repeated shows do not stack
            // handlers.
            if (m_MonkeyKing.state != null)
            {
                m_MonkeyKing.state.Event -= OnMonkeyKingSpineComplete;
            }
            m_MonkeyKing.gameObject.SetActive(false);
            m_IsCanClick = false;
        }

        /// <summary>
        /// 設置獲得金額
        /// </summary>
        /// <param name="WinAmount"></param>
        private void SetWinAmount(double WinAmount)
        {
            // "N0" rounds to whole units with group separators from the current culture; for
            // example, 1234567.6 becomes "1,234,568" under an English culture.
            m_WinAmountLabel.text = WinAmount.ToString("N0");
            m_WinAmountLightLabel.text = WinAmount.ToString("N0");
        }

        /// <summary>
        /// 顯示前黑幕動畫
        /// </summary>
        private void ShowBlack()
        {
            m_BoardAnimator.enabled = true;
            m_BoardAnimator.Play("Enter", 0, 0f);
        }

        /// <summary>
        /// 控制王進場
        /// </summary>
        private void PlayMonkeyKingEnter()
        {
            // The renderer stays off for one frame's deltaTime after Enter_Left is set, then the
            // keyed delayed call turns it back on.
            m_MonkeyKing.GetComponent<MeshRenderer>().enabled = false;
            m_MonkeyKing.gameObject.SetActive(true);
            // The "start" event from this skeleton is the only path to ShowBoard; without this
            // subscription the board never appears.
            m_MonkeyKing.state.Event += OnMonkeyKingSpineComplete;
            m_MonkeyKing.state.SetAnimation(0, "Enter_Left", false);
            DOVirtual.DelayedCall(Time.deltaTime, () =>
            {
                m_MonkeyKing.GetComponent<MeshRenderer>().enabled = true;
            }).SetId(c_DelayProcessTweenKey);
        }

        /// <summary>
        /// 顯示YouWinBoard
        /// </summary>
        private void ShowBoard()
        {
            // Clears an exit trigger that may still be set from an earlier close, so Appear is not
            // followed at once by the exit transition.
            m_BoardAnimator.ResetTrigger("exit");
            m_BoardAnimator.Play("Appear", 0, 0f);
        }

        /// <summary>
        /// 播放YouWinBoard發光動畫
        /// </summary>
        private void PlayBoardLightLoop()
        {
            m_BoardAnimator.Play("Loop", 0, 0f);
        }

        /// <summary>
        /// 隱藏YouWinBoard
        /// </summary>
        private void HideBoard()
        {
            m_IsCanClick = false;
            StopBoardBGM();
            // The exit transition lives in the Animator; the end of its animation is expected to
            // call OnBoardExitComplete.
            m_BoardAnimator.SetTrigger("exit");

            if (Event_PrepareExit != null)
            {
                Event_PrepareExit();
            }
        }
        #endregion Method_Private

        #region Method_Listener
        /// <summary>
        /// Reacts only to the Spine event named "start" and ignores all other events.
        /// </summary>
        private void OnMonkeyKingSpineComplete(Spine.TrackEntry trackEntry, Spine.Event e)
        {
            if (e.Data.Name == "start")
            {
                ShowBoard();
            }
        }
        #endregion Method_Listener

        #region Method_Event
        /// <summary>
        /// YouWinBoard after completed animation event
        /// </summary>
        public void OnBoardAppearComplete()
        {
            // Kills any earlier auto-close first, so a repeated appear event restarts the
            // five-second countdown instead of adding a second close.
            m_IsCanClick = true;
            if (DOTween.IsTweening(c_DelayCloseTweenKey))
            {
                DOTween.Kill(c_DelayCloseTweenKey);
            }
            DOVirtual.DelayedCall(c_DelayToCloseTime, HideBoard).SetId(c_DelayCloseTweenKey);
        }

        /// <summary>
        /// YouWinBoard after completed animation event
        /// </summary>
        public void OnBoardExitComplete()
        {
            if (Event_Complete != null)
            {
                Event_Complete();
            }
        }

        /// <summary>
        /// Click Close Button Event
        /// </summary>
        public void OnClickClose()
        {
            // The flag is cleared and the pending auto-close killed before HideBoard, so a click
            // and the timeout cannot both close the same showing.
            if (m_IsCanClick)
            {
                m_IsCanClick = false;
                if (DOTween.IsTweening(c_DelayCloseTweenKey))
                {
                    DOTween.Kill(c_DelayCloseTweenKey);
                }
                HideBoard();
            }
        }
        #endregion Method_Event

        #region Method_SoundPlay
        /// <summary>
        /// result 出現音效
        /// </summary>
        private void PlayBoardShowAudio()
        {
            SlotAudioManager.Instance.PlayOnce("monkey_fg_result");
        }

        /// <summary>
        /// 播放黃色字底板BGM
        /// </summary>
        private void PlayBoardBGM()
        {
            m_BoardBGM = SlotAudioManager.Instance.PlayLoop("monkey_fg_result_music");
        }

        /// <summary>
        /// 漸減關閉黃色字底板BGM
        /// </summary>
        private void TweenStopBoardBGM()
        {
            SlotAudioManager.Instance.VolumeMoveTowards(m_BoardBGM, m_BoardBGM.volume, 1f, 0.3f, () =>
            {
                StopBoardBGM();
            });
        }

        /// <summary>
        /// 關閉YouWinBoardBGM
        /// </summary>
        private void StopBoardBGM()
        {
            // Hide runs from Init, so the audio manager may not exist yet; the field is cleared in
            // either case.
            if (SlotAudioManager.Instance != null)
            {
                SlotAudioManager.Instance.Stop(m_BoardBGM);
            }
            m_BoardBGM = null;
        }
        #endregion Method_SoundPlay

    }

}
