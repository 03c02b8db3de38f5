/*
 * Switches the visible game mode among main, feature and free game. It first hides every
 * background, wheel background and wheel controller object, then shows the set for the chosen
 * mode. ChangeGameScene is the entry point, and each ChangeTo method calls CloseAllSceneGobj
 * first, so only one set remains on. The shared wheel frame comes back for main and feature but
 * stays hidden in free game. The two scene-break animations are driven separately, so callers
 * decide whether they run before or after a switch.
 */
using UnityEngine;
namespace QUAVATO
{
    public class G55_SceneBreakCtrl : MonoBehaviour
    {
        /// <summary>
        /// Each value matches one switch case; a value outside these three falls through the switch
        /// and changes nothing.
        /// </summary>
        public enum GameSceneName
        {
            MainGame = 0,
            FeatureGame,
            FreeGame,
        }

        [SerializeField]
        private GameObject m_WheelFrame;

        [SerializeField]
        private GameObject m_MainGameBackground;

        [SerializeField]
        private GameObject m_MainGameWheelBackground;

        [SerializeField]
        private WheelBlockControllerEx m_MainGameWheelBlockControllerEx;

        [SerializeField]
        private GameObject m_FreeGameBackground;

        [SerializeField]
        private GameObject m_FreeGameWheelBackground;

        [SerializeField]
        private WheelBlockControllerEx m_FreeGameWheelBlockControllerEx;

        [SerializeField]
        private Animator m_FreeGameSceneBreakAnimator;

        [SerializeField]
        private GameObject m_FeatureGameBackground;

        [SerializeField]
        private GameObject m_FeatureGameWheelBackground;

        [SerializeField]
        private WheelBlockControllerEx m_FeatureGameWheelBlockControllerEx;

        [SerializeField]
        private Animator m_FeatureGameSceneBreakAnimator;





        /// <summary>
        /// Example: ChangeGameScene(FreeGame) hides all nine mode objects and the frame, then shows
        /// the three free-game objects and leaves the frame off.
        /// </summary>
        public void ChangeGameScene(GameSceneName _GameSceneName)
        {
            switch (_GameSceneName)
            {
                case GameSceneName.MainGame:
                    ChangeToMainGame();
                    break;
                case GameSceneName.FeatureGame:
                    ChangeToFeatureGame();
                    break;
                case GameSceneName.FreeGame:
                    ChangeToFreeGame();
                    break;
            }
        }

        /// <summary>
        /// Only the mode objects and the frame are hidden here; the break animators are left
        /// untouched, so a running break stays visible across a switch.
        /// </summary>
        private void CloseAllSceneGobj()
        {
            m_MainGameBackground.SetActive(false);
            m_MainGameWheelBackground.SetActive(false);
            m_MainGameWheelBlockControllerEx.gameObject.SetActive(false);

            m_FeatureGameBackground.SetActive(false);
            m_FeatureGameWheelBackground.SetActive(false);
            m_FeatureGameWheelBlockControllerEx.gameObject.SetActive(false);

            m_FreeGameBackground.SetActive(false);
            m_FreeGameWheelBackground.SetActive(false);
            m_FreeGameWheelBlockControllerEx.gameObject.SetActive(false);

            // The frame is turned off here, and each ChangeTo method decides whether to show it
            // again.
            m_WheelFrame.SetActive(false);
        }

        private void ChangeToMainGame()
        {
            CloseAllSceneGobj();

            m_MainGameBackground.SetActive(true);
            m_MainGameWheelBackground.SetActive(true);
            m_MainGameWheelBlockControllerEx.gameObject.SetActive(true);

            m_WheelFrame.SetActive(true);
        }

        private void ChangeToFeatureGame()
        {
            CloseAllSceneGobj();

            m_FeatureGameBackground.SetActive(true);
            m_FeatureGameWheelBackground.SetActive(true);
            m_FeatureGameWheelBlockControllerEx.gameObject.SetActive(true);


            m_WheelFrame.SetActive(true);
        }

        private void ChangeToFreeGame()
        {
            CloseAllSceneGobj();

            m_FreeGameBackground.SetActive(true);
            m_FreeGameWheelBackground.SetActive(true);
            m_FreeGameWheelBlockControllerEx.gameObject.SetActive(true);

            // Free game is the only mode that leaves the frame hidden. This line repeats the state
            // CloseAllSceneGobj already set.
            m_WheelFrame.SetActive(false);
        }

        /// <summary>
        /// Passing true plays the sound, activates the animator object and restarts the state.
        /// Passing false only hides the object and does not stop the sound.
        /// </summary>
        public void PlayFeatureGameBreakSceneAnimation(bool _bIsPlaySceneBreak)
        {
            if (_bIsPlaySceneBreak)
            {
                SlotAudioManager.Instance.PlayOnce("sg0_scenebreak");
                m_FeatureGameSceneBreakAnimator.gameObject.SetActive(true);
                // Play with layer 0 and normalized time 0 restarts the state from its beginning,
                // even if it is already playing.
                m_FeatureGameSceneBreakAnimator.Play("DayofTheDead_bonus", 0, 0f);
            }
            else
            {
                m_FeatureGameSceneBreakAnimator.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// This works the same way as the feature-game break, but with its own sound, animator and
        /// state. Nothing here hides it when the animation ends, so a call with false is needed.
        /// </summary>
        public void PlayFreeGameBreakSceneAnimation(bool _bIsPlaySceneBreak)
        {
            if (_bIsPlaySceneBreak)
            {
                SlotAudioManager.Instance.PlayOnce("sg1_scenebreak");
                m_FreeGameSceneBreakAnimator.gameObject.SetActive(true);
                m_FreeGameSceneBreakAnimator.Play("DayofTheDead_freegame", 0, 0f);
            }
            else
            {
                m_FreeGameSceneBreakAnimator.gameObject.SetActive(false);
            }
        }

    }
}
