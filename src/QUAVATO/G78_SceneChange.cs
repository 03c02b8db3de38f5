/*
 * Switches the slot presentation between a main game and a fever game, with one transition for
 * each direction. ChangeGameScene stores the caller's two callbacks and picks MainGameToFeverGame
 * or FeverGameToMainGame. Each transition crossfades the two CanvasGroup arrays over
 * m_fSceneBreakDuration and swaps the feature bar's light pattern. It fires Event_ChangeSceneObj
 * when the swap starts, and m_ChangeSceneFinish once a delayed finish method records the new
 * scene. Timing runs through MonoBehaviour.Invoke with method names as strings, so those methods
 * must keep their names.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using QUAVATO.SlotGameEx;
using DG.Tweening;

namespace QUAVATO
{
    public class G78_SceneChange : MonoBehaviour
    {
        public enum GameSceneName
        {
            MainGame,
            FeverGame
        }
        /// <summary>
        /// Starts as MainGame, the enum default, and changes only in the two finish methods, so
        /// during a transition it still holds the scene being left.
        /// </summary>
        private GameSceneName m_CurrentSceneName;

        [SerializeField] private G78_AnimationClipRef m_AnimationClipRef;
        [SerializeField] private G78_FeatureBar m_FeatureBar;
        [SerializeField] private Animator m_FreeGameTruckAnimator;
        [SerializeField] private Animator m_FeverGameWheelAnimator;
        [SerializeField] private CanvasGroup[] m_MainGameCGAry;
        [SerializeField] private CanvasGroup[] m_FreeGameCGAry;

        public Action Event_ChangeSceneObj;
        public Action m_ChangeSceneFinish;

        private float m_fSceneBreakDuration = 1f;

        /// <summary>
        /// Five flags, each passed whole to the feature bar's SetLightAry; the main pattern
        /// alternates and the fever pattern sets all five.
        /// </summary>
        private readonly bool[] m_bMainGameLightAry = new bool[5] { true, false, true, false, true };
        private readonly bool[] m_bFeverGameLightAry = new bool[5] { true, true, true, true, true };

        public GameSceneName GetCurrentSceneName
        {
            get { return m_CurrentSceneName; }
        }

        private void Awake()
        {
            m_FeatureBar.m_EventInitFinish += Init;
        }

        private void OnDestroy()
        {
            m_FeatureBar.m_EventInitFinish -= Init;
        }

        /// <summary>
        /// Runs once: it removes itself from the bar's event after applying the main-game pattern,
        /// so later init events from the bar leave the lights as they are.
        /// </summary>
        private void Init()
        {
            m_FeatureBar.SetLightAry(m_bMainGameLightAry);
            m_FeatureBar.m_EventInitFinish -= Init;
        }

        public void ChangeGameScene(GameSceneName _TargetScene, Action _ChangeSceneObj = null, Action _ChangeSceneFinish = null)
        {
            // Callbacks are replaced before the same-scene check, so a call for the current scene
            // still overwrites them while starting no transition.
            Event_ChangeSceneObj = null;
            m_ChangeSceneFinish = null;

            Event_ChangeSceneObj = _ChangeSceneObj;
            m_ChangeSceneFinish = _ChangeSceneFinish;
            if (m_CurrentSceneName == _TargetScene)
            {
                return;
            }

            if (m_CurrentSceneName == GameSceneName.MainGame && _TargetScene == GameSceneName.FeverGame)
            {
                MainGameToFeverGame();
            }
            else if (m_CurrentSceneName == GameSceneName.FeverGame && _TargetScene == GameSceneName.MainGame)
            {
                FeverGameToMainGame();
            }
        }

        private void MainGameToFeverGame()
        {
            m_FreeGameTruckAnimator.gameObject.SetActive(true);
            m_FreeGameTruckAnimator.Rebind();

            // The swap runs at 0.66 of the clip length and the finish at its full length; for a 3
            // s clip that is 1.98 s and 3 s, with the 1 s crossfade ending at 2.98 s.
            Invoke("ChangeFreeGameGobj", m_AnimationClipRef.GetAnimationClip(G78_AnimationClipName.FreeGameSceneChange).length * 0.66f);
            Invoke("MainGameToFeverGameFinish", m_AnimationClipRef.GetAnimationClip(G78_AnimationClipName.FreeGameSceneChange).length);
        }

        private void ChangeFreeGameGobj()
        {
            m_FeatureBar.SetLightAry(m_bFeverGameLightAry);
            for (int i = 0; i < m_MainGameCGAry.Length; i++)
            {
                m_MainGameCGAry[i].alpha = 1;
                m_MainGameCGAry[i].gameObject.SetActive(true);
            }
            for (int i = 0; i < m_FreeGameCGAry.Length; i++)
            {
                m_FreeGameCGAry[i].alpha = 0;
                m_FreeGameCGAry[i].gameObject.SetActive(true);
            }
            // Tweens a value from 0 to 1 over the break duration; main groups take 1 - value and
            // free-game groups take value, so at 0.25 they sit at 0.75 and 0.25.
            DOVirtual.Float(0, 1, m_fSceneBreakDuration, (_fAlpha) =>
            {
                for (int i = 0; i < m_MainGameCGAry.Length; i++)
                {
                    m_MainGameCGAry[i].alpha = 1 - _fAlpha;
                }

                for (int i = 0; i < m_FreeGameCGAry.Length; i++)
                {
                    m_FreeGameCGAry[i].alpha = _fAlpha;
                }
            });

            if (Event_ChangeSceneObj != null)
            {
                Event_ChangeSceneObj();
            }
        }

        private void MainGameToFeverGameFinish()
        {
            m_FeverGameWheelAnimator.Rebind();
            m_FreeGameTruckAnimator.gameObject.SetActive(false);

            m_CurrentSceneName = GameSceneName.FeverGame;
            if (m_ChangeSceneFinish != null)
            {
                m_ChangeSceneFinish();
            }
        }

        /// <summary>
        /// No intro animation here: the crossfade, light swap and Event_ChangeSceneObj all happen
        /// at once, and the finish is scheduled one break duration later, when the fade is
        /// complete.
        /// </summary>
        private void FeverGameToMainGame()
        {
            for (int i = 0; i < m_MainGameCGAry.Length; i++)
            {
                m_MainGameCGAry[i].alpha = 0;
                m_MainGameCGAry[i].gameObject.SetActive(true);
            }
            for (int i = 0; i < m_FreeGameCGAry.Length; i++)
            {
                m_FreeGameCGAry[i].alpha = 1;
                m_FreeGameCGAry[i].gameObject.SetActive(true);
            }
            DOVirtual.Float(0, 1, m_fSceneBreakDuration, (_fAlpha) =>
            {
                for (int i = 0; i < m_MainGameCGAry.Length; i++)
                {
                    m_MainGameCGAry[i].alpha = _fAlpha;
                }

                for (int i = 0; i < m_FreeGameCGAry.Length; i++)
                {
                    m_FreeGameCGAry[i].alpha = 1 - _fAlpha;
                }

            });
            m_FeatureBar.SetLightAry(m_bMainGameLightAry);
            if (Event_ChangeSceneObj != null)
            {
                Event_ChangeSceneObj();
            }

            Invoke("FeverGameToMainGameFinish", m_fSceneBreakDuration);
        }

        private void FeverGameToMainGameFinish()
        {
            for (int i = 0; i < m_FreeGameCGAry.Length; i++)
            {
                m_FreeGameCGAry[i].gameObject.SetActive(false);
            }

            m_CurrentSceneName = GameSceneName.MainGame;
            if (m_ChangeSceneFinish != null)
            {
                m_ChangeSceneFinish();
            }
        }

        public float GetSceneBreakDuration()
        {
            return m_fSceneBreakDuration;
        }
    } 
}
