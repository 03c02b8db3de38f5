/*
 * Cross-fades between the main-game and fever-game backgrounds, wheel backgrounds and wheel
 * frames. It fades the wheel blocks out for the select board and back in for the fever game. It
 * records which background is shown, so a repeated fever-game call skips the fade, and it shows or
 * hides the fever multiplier and extra-count widgets. An optional callback is timed off the fade
 * durations, and only one can be pending at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QUAVATO.SlotGameEx;

namespace QUAVATO
{
    //不同裝飾背景的切換
    public class G58_SceneBreakCtrl : MonoBehaviour
    {
        public enum GameSceneName { 
            MainGame,
            SelectBoard,
            FeverGame
        };

        #region Inspector
        [SerializeField] private G58_FeverGameOddsMultiplier m_FeverGameOddsMultiplier;
        [SerializeField] private G58_FeverGameTempAmount m_FeverGameTempAmount;
        [SerializeField] private TweenAlpha m_MainGameBackgroundTA;
        [SerializeField] private TweenAlpha m_FeverGameBackgroundTA;
        [SerializeField] private TweenAlpha m_MainGameWheelBackgroundTA;
        [SerializeField] private TweenAlpha m_FeverGameWheelBackgroundTA;
        [SerializeField] private TweenAlpha m_MainGameWheelFrameTA;
        [SerializeField] private TweenAlpha m_FeverGameWheelFrameTA;
        [SerializeField] private TweenAlpha[] m_WheelBlockAllTA;
        #endregion
        /// <summary>
        /// Set when the select board hides the wheel blocks, so the fever-game switch fades them
        /// back in; no code here sets it back to false.
        /// </summary>
        private bool m_bHideWheelBlock = false;
        /// <summary>
        /// Stored by ShowTempAmountGobj and read only when switching to the fever game.
        /// </summary>
        private bool m_bShowTempAmount = false;
        private Coroutine m_TweenFinishCoroutine = null;
        /// <summary>
        /// Holds only MainGame or FeverGame; the select board leaves it unchanged.
        /// </summary>
        private GameSceneName m_BackgroundState = GameSceneName.MainGame;

        /// <summary>
        /// _CallBack is used only for FeverGame.
        /// </summary>
        public void ChangeGameScene(GameSceneName _GameSceneName, System.Action _CallBack = null)
        {
            switch (_GameSceneName)
            {
                case GameSceneName.MainGame:
                    ChangeToMainGame();
                    break;
                case GameSceneName.SelectBoard:
                    ChangeToSelectBoard();
                    break;
                case GameSceneName.FeverGame:
                    ChangeToFeverGame(_CallBack);
                    break;
                default:
                    break;
            }
        }

        private void ChangeToMainGame()
        {
            FadeInScene(m_FeverGameBackgroundTA, m_MainGameBackgroundTA);
            FadeInScene(m_FeverGameWheelBackgroundTA, m_MainGameWheelBackgroundTA);
            FadeInScene(m_FeverGameWheelFrameTA, m_MainGameWheelFrameTA);
            m_FeverGameOddsMultiplier.DisAppear();
            m_FeverGameTempAmount.DisAppear();
            m_BackgroundState = GameSceneName.MainGame;
        }

        private void ChangeToSelectBoard()
        {
            for(int i = 0; i < m_WheelBlockAllTA.Length; i++)
            {
                SlotBaseFunc.PlayTweenAlpha(m_WheelBlockAllTA[i], 1f, 0.01f, 0.5f);
            }

            m_FeverGameOddsMultiplier.DisAppear();
            m_FeverGameTempAmount.DisAppear();
            m_bHideWheelBlock = true;
        }

        private void ChangeToFeverGame(System.Action _CallBack = null)
        {
            if (m_bHideWheelBlock)
            {
                for (int i = 0; i < m_WheelBlockAllTA.Length; i++)
                {
                    SlotBaseFunc.PlayTweenAlpha(m_WheelBlockAllTA[i], 0.01f, 1f, 0.5f);
                }
            }

            // When the fever background is already shown, the fades are skipped, so _CallBack is
            // never invoked.
            if(GetCurrentBackgroundState() != GameSceneName.FeverGame)
            {
                // Only the first cross-fade carries the callback.
                FadeInScene(m_MainGameBackgroundTA, m_FeverGameBackgroundTA, _CallBack);
                FadeInScene(m_MainGameWheelBackgroundTA, m_FeverGameWheelBackgroundTA);
                FadeInScene(m_MainGameWheelFrameTA, m_FeverGameWheelFrameTA);
            }
            
            m_FeverGameOddsMultiplier.Appear();
            if (m_bShowTempAmount)
            {
                m_FeverGameTempAmount.Appear(true);
            }
            m_BackgroundState = GameSceneName.FeverGame;

        }

        private void FadeInScene(TweenAlpha _FromTA, TweenAlpha _ToTA, System.Action _CallBack = null)
        {
            // Fades out to 0.01 and in from 0.01, over 0.5 s each.
            SlotBaseFunc.PlayTweenAlpha(_FromTA, 1f, 0.01f, 0.5f);
            SlotBaseFunc.PlayTweenAlpha(_ToTA, 0.01f, 1f, 0.5f);
            if (_CallBack != null)
            {
                // A new callback stops the pending one, which is then dropped.
                if (m_TweenFinishCoroutine != null)
                {
                    StopCoroutine(m_TweenFinishCoroutine);
                }
                // Waits for the longer of the two tweens' duration fields, e.g. 0.5 and 0.8 give
                // 0.8.
                float _fTweenAlphaDuration = Mathf.Max(_FromTA.duration, _ToTA.duration);
                m_TweenFinishCoroutine = StartCoroutine(TweenFinishCallBack(_fTweenAlphaDuration, _CallBack));
            }
        }

        private IEnumerator TweenFinishCallBack(float _fMaxDuration, System.Action _CallBack)
        {
            yield return new WaitForSeconds(_fMaxDuration);
            if (_CallBack != null)
            {
                _CallBack.Invoke();
            }
        }

        public GameSceneName GetCurrentBackgroundState()
        {
            return m_BackgroundState;
        }

        public void ShowTempAmountGobj(bool _bShowTempAmount)
        {
            // Takes effect only at the next switch to the fever game.
            m_bShowTempAmount = _bShowTempAmount;
        }
    }

}
