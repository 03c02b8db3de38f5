/*
 * Switches the slot's visuals between the main, bonus and fever scenes. ChangeGameScene hides the
 * jackpot tips and the winner list, then starts one of five transitions. Entering the bonus game
 * plays the animator's "In" clip, leaving it for fever plays "Out", and the other three cross-fade
 * two TweenAlpha groups over m_fSceneBreakDuration through FadeInScene. Each transition ends in a
 * finish step, run by coroutine or Invoke after the clip or fade length, that records the new
 * scene, deactivates the old scene's objects and shows the winner list again. Callers can read
 * those lengths through the Get...Duration methods to time their own work.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using QUAVATO;

namespace QUAVATO
{
    public class G70_SceneBreakCtrl : MonoBehaviour
    {
        [SerializeField]
        Animator m_BonusGameAnimator;

        [SerializeField]
        AnimationClip m_BonusGameInAnimaClip;

        [SerializeField]
        AnimationClip m_BonusGameOutAnimaClip;

        [SerializeField]
        UIPanel m_MaskPanel;

        /// <summary>
        /// The objects that make up the main game scene; the finish step of any transition away
        /// from it resets and deactivates them.
        /// </summary>
        [SerializeField]
        TweenAlpha[] m_MainGameTAAry;

        [SerializeField]
        TweenAlpha[] m_FeverGameTAAry;

        [SerializeField]
        TweenAlpha[] m_BonusGameTAAry;

        [SerializeField]
        G70_InGameJackpotCtrl m_InGameJackpotCtrl;

        [SerializeField]
        GameObject[] m_JpTipGobj;

        public enum GameSceneName
        {
            MainGame,
            BonusGame,
            FeverGame,
        }

        /// <summary>
        /// Starts as MainGame, the enum's default. The finish steps set it after their wait, except
        /// MainGameToBonusGameFinish, which sets it before waiting, so it already reads BonusGame
        /// during the "In" clip.
        /// </summary>
        GameSceneName m_CurrentSceneName;

        /// <summary>
        /// Seconds used by every FadeInScene cross-fade and returned by GetSceneBreakDuration.
        /// </summary>
        float m_fSceneBreakDuration = 1f;

        /// <summary>
        /// Kept apart from m_TweenFinishCoroutine, so a later cross-fade does not cancel a pending
        /// main-to-bonus finish, and a new main-to-bonus entry does not cancel a pending fade
        /// callback.
        /// </summary>
        Coroutine MainGameToBonusGameFinishCoroutine;

        Coroutine m_TweenFinishCoroutine;

        public GameSceneName GetCurrentSceneName
        {
            get
            {
                return m_CurrentSceneName;
            }
        }

        private void OnDestroy()
        {
            m_BonusGameAnimator = null;
            m_MaskPanel = null;
            m_TweenFinishCoroutine = null;
        }

        /// <summary>
        /// Pairs that are not listed, such as a scene to itself or FeverGame to BonusGame, still
        /// hide the winner list and tips but start no transition, so the list stays hidden until a
        /// later finish step shows it.
        /// </summary>
        public void ChangeGameScene(GameSceneName _From, GameSceneName _To)
        {
            m_InGameJackpotCtrl.WinnerListVisible(false);
            for (int i = 0; i < m_JpTipGobj.Length; i++)
            {
                m_JpTipGobj[i].SetActive(false);
            }
            if (_From == GameSceneName.MainGame && _To == GameSceneName.BonusGame)
            {
                MainGameToBonusGame();
            }
            else if (_From == GameSceneName.BonusGame && _To == GameSceneName.FeverGame)
            {
                BonusGameToFeverGame();
            }
            else if (_From == GameSceneName.BonusGame && _To == GameSceneName.MainGame)
            {
                BonusGameToMainGame();
            }
            else if (_From == GameSceneName.FeverGame && _To == GameSceneName.MainGame)
            {
                FeverGameToMainGame();
            }
            else if (_From == GameSceneName.MainGame && _To == GameSceneName.FeverGame)
            {
                MainGameToFeverGame();
            }
        }

        /// <summary>
        /// Matches the wait in MainGameToBonusGameFinish, so callers can time their work to the end
        /// of the bonus "In" clip.
        /// </summary>
        public float GetMainGameToBonusGameDuration()
        {
            return m_BonusGameInAnimaClip.length;
        }

        void MainGameToBonusGame()
        {
            // Soft clipping is used for the bonus "In" animation; BonusGameToFeverGame switches
            // the same panel to TextureMask.
            m_MaskPanel.clipping = UIDrawCall.Clipping.SoftClip;
            // Layer 0 at normalized time 0 restarts the "In" state from its first frame, even if
            // it is already playing.
            m_BonusGameAnimator.Play("In", 0, 0f);
            for (int i = 0; i < m_BonusGameTAAry.Length; i++)
            {
                // Each bonus item gets the arguments 0, 1, 0, the last one in the duration slot
                // that FadeInScene fills, and is activated so the clip can show it.
                SlotBaseFunc.PlayTweenAlpha(m_BonusGameTAAry[i], 0f, 1f, 0f);
                m_BonusGameTAAry[i].gameObject.SetActive(true);
            }

            // A repeated call restarts the wait, so only one finish step runs, for the latest
            // entry.
            if (MainGameToBonusGameFinishCoroutine != null)
            {
                StopCoroutine(MainGameToBonusGameFinishCoroutine);
            }
            MainGameToBonusGameFinishCoroutine = StartCoroutine(MainGameToBonusGameFinish());

        }

        IEnumerator MainGameToBonusGameFinish()
        {
            m_CurrentSceneName = GameSceneName.BonusGame;

            // The main game objects stay active under the bonus animation until the clip's full
            // length has passed.
            yield return new WaitForSeconds(m_BonusGameInAnimaClip.length);

            for (int i = 0; i < m_MainGameTAAry.Length; i++)
            {
                SlotBaseFunc.PlayTweenAlpha(m_MainGameTAAry[i], 0f, 1f, 0f);
                m_MainGameTAAry[i].gameObject.SetActive(false);
            }
            m_InGameJackpotCtrl.WinnerListVisible(true);
        }

        void MainGameToFeverGame()
        {
            FadeInScene(m_MainGameTAAry, m_FeverGameTAAry, m_fSceneBreakDuration, MainGameToFeverGameFinish);
        }

        /// <summary>
        /// Runs m_fSceneBreakDuration seconds after MainGameToFeverGame, through
        /// TweenFinishCallBack.
        /// </summary>
        void MainGameToFeverGameFinish()
        {
            m_CurrentSceneName = GameSceneName.FeverGame;
            for (int i = 0; i < m_MainGameTAAry.Length; i++)
            {
                SlotBaseFunc.PlayTweenAlpha(m_MainGameTAAry[i], 0f, 1f, 0f);
                m_MainGameTAAry[i].gameObject.SetActive(false);
            }
            m_InGameJackpotCtrl.WinnerListVisible(true);
        }

        /// <summary>
        /// Matches the Invoke delay in BonusGameToFeverGame.
        /// </summary>
        public float GetBonusGameToFeverGameDuration()
        {
            return m_BonusGameOutAnimaClip.length;
        }

        void BonusGameToFeverGame()
        {
            m_MaskPanel.clipping = UIDrawCall.Clipping.TextureMask;
            m_BonusGameAnimator.Play("Out", 0, 0f);
            for (int i = 0; i < m_FeverGameTAAry.Length; i++)
            {
                SlotBaseFunc.PlayTweenAlpha(m_FeverGameTAAry[i], 0f, 1f, 0f);
                m_FeverGameTAAry[i].gameObject.SetActive(true);
            }
            // Clears every pending Invoke on this component, so a repeated call schedules only one
            // BonusGameToFeverGameFinish.
            CancelInvoke();
            Invoke("BonusGameToFeverGameFinish", m_BonusGameOutAnimaClip.length);
        }

        void BonusGameToFeverGameFinish()
        {
            m_CurrentSceneName = GameSceneName.FeverGame;

            for (int i = 0; i < m_BonusGameTAAry.Length; i++)
            {
                SlotBaseFunc.PlayTweenAlpha(m_BonusGameTAAry[i], 0f, 1f, 0f);
                m_BonusGameTAAry[i].gameObject.SetActive(false);
            }
            m_InGameJackpotCtrl.WinnerListVisible(true);
        }

        void BonusGameToMainGame()
        {
            FadeInScene(m_BonusGameTAAry, m_MainGameTAAry, m_fSceneBreakDuration, BonusGameToMainGameFinish);
        }

        void BonusGameToMainGameFinish()
        {
            m_CurrentSceneName = GameSceneName.MainGame;

            for (int i = 0; i < m_BonusGameTAAry.Length; i++)
            {
                SlotBaseFunc.PlayTweenAlpha(m_BonusGameTAAry[i], 0f, 1f, 0f);
                m_BonusGameTAAry[i].gameObject.SetActive(false);
            }
            m_InGameJackpotCtrl.WinnerListVisible(true);
        }

        void FeverGameToMainGame()
        {
            FadeInScene(m_FeverGameTAAry, m_MainGameTAAry, m_fSceneBreakDuration, FeverGameToMainGameFinish);
        }

        void FeverGameToMainGameFinish()
        {
            m_CurrentSceneName = GameSceneName.MainGame;

            for (int i = 0; i < m_FeverGameTAAry.Length; i++)
            {
                SlotBaseFunc.PlayTweenAlpha(m_FeverGameTAAry[i], 0f, 1f, 0f);
                m_FeverGameTAAry[i].gameObject.SetActive(false);
            }
            m_InGameJackpotCtrl.WinnerListVisible(true);
        }

        public float GetSceneBreakDuration()
        {
            return m_fSceneBreakDuration;
        }

        /// <summary>
        /// Both arrays are activated first, so the outgoing set can fade from 1 to 0 while the
        /// incoming set fades from 0 to 1 over _fDuration. The outgoing objects are deactivated
        /// only by the callback. Starting a new fade stops the previous callback coroutine, so when
        /// two fades overlap only the latest finish step runs.
        /// </summary>
        void FadeInScene(TweenAlpha[] _FromTA, TweenAlpha[] _ToTA, float _fDuration, System.Action _CallBack)
        {
            for (int i = 0; i < _FromTA.Length; i++)
            {
                _FromTA[i].gameObject.SetActive(true);
                SlotBaseFunc.PlayTweenAlpha(_FromTA[i], 1f, 0f, _fDuration);
            }
            for (int i = 0; i < _ToTA.Length; i++)
            {
                _ToTA[i].gameObject.SetActive(true);
                SlotBaseFunc.PlayTweenAlpha(_ToTA[i], 0f, 1f, _fDuration);
            }
            if (_CallBack != null)
            {
                if (m_TweenFinishCoroutine != null)
                {
                    StopCoroutine(m_TweenFinishCoroutine);
                }
                m_TweenFinishCoroutine = StartCoroutine(TweenFinishCallBack(_fDuration, _CallBack));
            }
        }

        /// <summary>
        /// Example: with m_fSceneBreakDuration at 1, FeverGameToMainGameFinish runs one second
        /// after the cross-fade starts.
        /// </summary>
        IEnumerator TweenFinishCallBack(float _fSceneBreakDuration, System.Action _CallBack)
        {
            yield return new WaitForSeconds(_fSceneBreakDuration);
            if (_CallBack != null)
            {
                _CallBack();
            }
        }

        #region InGameJackpot
        public void GetJackpot(double _dJPAward)
        {
            // Forwards the award with 0 as the first argument.
            m_InGameJackpotCtrl.PlayerGetJackpotAward(0, _dJPAward);
        }

        public void JackpotRecouter()
        {
            m_InGameJackpotCtrl.AllPoolCounter();
        }
        #endregion
    }
}
