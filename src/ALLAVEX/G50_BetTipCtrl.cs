/*
 * Shows a tip board that scales up, waits three seconds, then scales down and deactivates, and
 * hides it early when a spin is pressed. Show leads to DoWaitForView, then Hide, then DoDisactive,
 * which clears the flag. Each phase is a DOTween tween tagged with a string id, so it can be
 * checked and killed by that id, and m_IsShowed blocks a second Show while the board is up.
 */
using DG.Tweening;
using UnityEngine;

namespace ALLAVEX
{
    public class G50_BetTipCtrl : MonoBehaviour
    {
        // 提示版
        [SerializeField] private GameObject m_TipBoard;

        // 是否有出現
        private bool m_IsShowed;

        // 佈景 - Show
        private const string c_ShowTweenKey = "G50TipBoardShowTween";

        // 佈景 - Hide
        private const string c_HideTweenKey = "G50TipBoardHideTween";

        // 佈景 - WaitForView
        private const string c_WaitForViewFinishedKey = "G50TipBoardViewWaitingTween";

        /// <summary>
        /// 準備中
        /// </summary>
        private void Awake()
        {
            m_TipBoard.SetActive(false);
            m_IsShowed = false;
            // Subscribed in Awake and removed in OnDestroy, so spins reach ClickToHide only while
            // this object exists.
            InputHandler.SpinCallBackEvent += OnSpin;
        }

        /// <summary>
        /// 銷毀
        /// </summary>
        private void OnDestroy()
        {
            InputHandler.SpinCallBackEvent -= OnSpin;

            // Kills all three tagged tweens so no callback touches the board after destruction.
            if (DOTween.IsTweening(c_ShowTweenKey)) {
                DOTween.Kill(c_ShowTweenKey);
            }

            if (DOTween.IsTweening(c_HideTweenKey)) {
                DOTween.Kill(c_HideTweenKey);
            }

            if (DOTween.IsTweening(c_WaitForViewFinishedKey)) {
                DOTween.Kill(c_WaitForViewFinishedKey);
            }
        }

        /// <summary>
        /// 顯示
        /// </summary>
        public void Show()
        {
            if (m_IsShowed) {
                return;
            }

            m_IsShowed = true;
            m_TipBoard.SetActive(true);
            DoTweenScale(0.1f, 1f, c_ShowTweenKey, DoWaitForView);
        }

        /// <summary>
        /// 點擊消失
        /// </summary>
        public void ClickToHide()
        {
            // The flag is cleared once hiding finishes, so a later Show call can display the board again.
            if (!m_IsShowed) {
                return;
            }

            // Returns when a hide is already running, so the scale-down is not restarted.
            if (DOTween.IsTweening(c_HideTweenKey)) {
                return;
            }

            // Killing the show and wait tweens first stops DoWaitForView or the delayed Hide from
            // firing on top of this hide.
            if (DOTween.IsTweening(c_ShowTweenKey)) {
                DOTween.Kill(c_ShowTweenKey);
            }

            if (DOTween.IsTweening(c_WaitForViewFinishedKey)) {
                DOTween.Kill(c_WaitForViewFinishedKey);
            }

            Hide();
        }

        /// <summary>
        /// 隱藏
        /// </summary>
        private void Hide()
        {
            DoTweenScale(1f, 0.05f, c_HideTweenKey, DoDisactive);
        }

        /// <summary>
        /// 做等待發呆
        /// </summary>
        private void DoWaitForView()
        {
           // The delay is in seconds, and the id lets ClickToHide cancel it.
           DOVirtual.DelayedCall(3, Hide).SetId(c_WaitForViewFinishedKey);
        }

        /// <summary>
        /// 不顯示
        /// </summary>
        private void DoDisactive()
        {
            m_TipBoard.SetActive(false);
            m_IsShowed = false;
        }

        /// <summary>
        /// 做縮放
        /// </summary>
        private void DoTweenScale(float StartValue, float EndValue, string TweenKey, System.Action CallBack)
        {
            // Snaps to the start scale first; for example, a show killed at 0.6 restarts the hide
            // from 1.
            if (m_TipBoard.transform.localScale.x != StartValue) {
                m_TipBoard.transform.localScale = new Vector2(StartValue, StartValue);
            }

            // Every scale tween lasts 0.2 seconds and runs the callback, if any, on completion.
            m_TipBoard.transform.DOScale(EndValue, 0.2f).SetId(TweenKey).OnComplete(() =>
            {
                if(CallBack != null) {
                    CallBack();
                }
            });
        }


        /// <summary>
        /// 按下開始遊戲
        /// </summary>
        private void OnSpin(object sender, System.EventArgs Args)
        {
            ClickToHide();
        }
    }
}
