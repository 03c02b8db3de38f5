/*
 * Switches the board between the main game and two fever-game wheel layouts by driving two
 * Animators, alpha tweens, timed callbacks and a fish-tank effect. ChangeGameScene is the entry
 * point: it picks a transition from the current and target states, then records the target as
 * current. Each transition ends by copying the target wheel root's scale onto the bingo-frame
 * root, either at once, through Invoke after a clip length, or at the end of a coroutine. The
 * duration getters expose the same timings so callers can wait for a transition to finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    public class G99_SceneBreakCtrl : MonoBehaviour
    {
        [SerializeField]
        private Animator m_MGToFGAnimator;//只給MainGame與FeverGame轉場用
        [SerializeField]
        private Animator m_FGWWheelChangeAnimator;//只給FeverGameAWheel與FeverGameBWheel轉場用
        [SerializeField]
        private TweenAlpha[] m_MainGameTAAry;//只給MGtoFG動Alpha用
        [SerializeField]
        private TweenAlpha[] m_FeverGameTAAry;//只給MGtoFG動Alpha用
        [SerializeField]
        private GameObject[] m_FakeGobjAry;//只給WheelToFish943使用，防止遮住假滾輪
        [SerializeField]
        private GameObject[] m_FeverGameWheelGobjAry;//只給WheelToFish943使用
        [SerializeField]
        private AnimationClip m_AToBWheelAnimaClip;//只給WheelToFish943使用
        [SerializeField]
        private AnimationClip m_MGtoFGAWheelAnimaClip;//只給MGtoFG使用
        [SerializeField]
        private Transform m_BingoFrameRootTform;//只給BingoFrame Root使用
        [SerializeField]
        private Transform m_FeverGameAWheelRootTform;//只給FeverGameAWheel Root使用
        [SerializeField]
        private Transform m_FeverGameBWheelRootTform;//只給FeverGameBWheel Root使用
        [SerializeField]
        private GameObject m_FishTankEffect;
        /// <summary>
        /// 遊戲轉場時間
        /// </summary>
        private float m_fSceneBreakDuration = 1;
        /// <summary>
        /// This is how long the fish-tank effect stays on before the A-to-B wheel animation is
        /// triggered.
        /// </summary>
        private float m_fWaitForFishTankEffectDisappearDuration = 0.8f;
        /// <summary>
        /// 現在的狀態
        /// </summary>
        private GameSceneName m_CurrentSceneName;
        public GameSceneName GetCurrentSceneName
        {
            get
            {
                return m_CurrentSceneName;
            }
        }
        /// <summary>
        /// 計時切換畫面用
        /// </summary>
        private Coroutine m_TweenFinishCoroutine;
        /// <summary>
        /// 魚缸狀態
        /// </summary>
        public enum GameSceneName
        {
            MainGame,
            FeverGameAWheel,
            FeverGameBWheel,
        }
        /// <summary>
        /// 魚缸轉場動畫名稱
        /// </summary>
        private enum FeverGameSceneBreakAnimaName
        {
            /// <summary>
            /// Member names are passed to the Animators as trigger strings through ToString(), so
            /// they must match the trigger names in the controllers.
            /// </summary>
            MGtoFG,
            FG,
        }
        /// <summary>
        /// FeverGame轉輪動畫名稱
        /// </summary>
        private enum FeverGameSceneAnimaName
        {
            AtoB,
            AWheel,
            BWheel,
        }
        private void OnDestroy()
        {
            // This only drops the reference, since coroutines on this object end when it is
            // destroyed.
            m_TweenFinishCoroutine = null;
        }
        /// <summary>
        /// 更換場景，  此方法的場景變換不考慮前後關聯(ex: Main-->FeverA 為特殊場景；Main--FeverB為一般轉換場景)
        /// </summary>
        /// <param name="_TargetScene"></param>
        public void ChangeGameScene(GameSceneName _TargetScene)
        {
            //如果早就在目標場景中了，就不用轉
            if (m_CurrentSceneName == _TargetScene)
                return;
            else if(m_CurrentSceneName==GameSceneName.MainGame && _TargetScene== GameSceneName.FeverGameAWheel)
            {
                MainGameToFeverGameAWheel();
            }
            else if (m_CurrentSceneName == GameSceneName.FeverGameAWheel && _TargetScene == GameSceneName.FeverGameBWheel)
            {
                FeverGameAWheelToFeverGameBWheel();
            }
            else if (m_CurrentSceneName == GameSceneName.FeverGameBWheel && _TargetScene == GameSceneName.MainGame)
            {
                FeverGameBWheelToMainGame();
            }
            else if (m_CurrentSceneName == GameSceneName.MainGame && _TargetScene == GameSceneName.FeverGameBWheel)
            {
                MainGameToFeverGameBWheel();
            }
            // This line runs for every pair of differing states, including pairs that have no
            // transition above. The state therefore follows the request even without an animation:
            // A to Main plays nothing but still sets MainGame.
            m_CurrentSceneName = _TargetScene;
        }
        /// <summary>
        /// MainGame轉FeverGameAWheel
        /// </summary>
        private void MainGameToFeverGameAWheel()
        {
            m_MGToFGAnimator.enabled = true;
            m_MGToFGAnimator.SetTrigger(FeverGameSceneBreakAnimaName.MGtoFG.ToString());

            m_FGWWheelChangeAnimator.enabled = true;
            m_FGWWheelChangeAnimator.SetTrigger(FeverGameSceneAnimaName.AWheel.ToString());
            
            // On this path the fever-game alpha tweens are set straight to 1 rather than faded,
            // and the main-game alpha tweens are not touched.
            for (int i = 0; i < m_FeverGameTAAry.Length; i++)
            {
                m_FeverGameTAAry[i].value = 1;
            }
            // Invoke looks the method up by name, so renaming MainGameToFeverGameAWheelFinish
            // would stop the scale copy without any error. The delay is the MGtoFG clip length.
            Invoke("MainGameToFeverGameAWheelFinish", m_MGtoFGAWheelAnimaClip.length);
        }
        /// <summary>
        /// MainGame轉FeverGameAWheel結束
        /// </summary>
        private void MainGameToFeverGameAWheelFinish()
        {
            m_BingoFrameRootTform.localScale = m_FeverGameAWheelRootTform.localScale;
        }
        /// <summary>
        /// FeverGameAWheel轉FeverGameBWheel
        /// </summary>
        private void FeverGameAWheelToFeverGameBWheel()
        {
            StartCoroutine(FeverGameAWheelToFeverGameBWheelProcess());
        }
        private IEnumerator FeverGameAWheelToFeverGameBWheelProcess()
        {
            // The steps run in order: effect on, wait 0.8 s, effect off, trigger AtoB, wait the
            // AtoB clip, then copy the B scale. GetFeverGameAWheelToBWheelAnimaTime returns the
            // sum of these two waits.
            m_FishTankEffect.SetActive(true);
            yield return new WaitForSeconds(m_fWaitForFishTankEffectDisappearDuration);
            m_FishTankEffect.SetActive(false);
            m_FGWWheelChangeAnimator.enabled = true;
            m_FGWWheelChangeAnimator.SetTrigger(FeverGameSceneAnimaName.AtoB.ToString());
            
            yield return new WaitForSeconds(m_AToBWheelAnimaClip.length);
            m_BingoFrameRootTform.localScale = m_FeverGameBWheelRootTform.localScale;
        }
        /// <summary>
        /// FeverGameBWheel轉MainGame
        /// </summary>
        private void FeverGameBWheelToMainGame()
        {
            FadeInScene(m_FeverGameTAAry, m_MainGameTAAry, m_fSceneBreakDuration);
            // The scale resets at once, not after the fade started above finishes.
            m_BingoFrameRootTform.localScale = Vector3.one;
        }
        /// <summary>
        /// MainGame轉FeverGameBWheel
        /// </summary>
        private void MainGameToFeverGameBWheel()
        {
            FadeInScene(m_MainGameTAAry, m_FeverGameTAAry, m_fSceneBreakDuration);
            m_FGWWheelChangeAnimator.enabled = true;
            m_FGWWheelChangeAnimator.SetTrigger(FeverGameSceneAnimaName.BWheel.ToString());

            m_MGToFGAnimator.enabled = true;
            m_MGToFGAnimator.SetTrigger(FeverGameSceneBreakAnimaName.FG.ToString());
            // This is the same by-name Invoke as on the A path, but it is delayed by the fade
            // duration (1 second) instead of a clip length.
            Invoke("MainGameToFeverGameBWheelFinish", m_fSceneBreakDuration);
        }
        private void MainGameToFeverGameBWheelFinish()
        {
            m_BingoFrameRootTform.localScale = m_FeverGameBWheelRootTform.localScale;
        }
        /// <summary>
        /// 切換畫面需費時間
        /// </summary>
        /// <returns></returns>
        public float GetSceneBreakDuration()
        {
            return m_fSceneBreakDuration;
        }
        /// <summary>
        /// FeverGameAWheel轉為BWheel經歷時間
        /// </summary>
        /// <returns></returns>
        public float GetFeverGameAWheelToBWheelAnimaTime()
        {
            // For example, a 1.5 s AtoB clip gives 1.5 + 0.8 = 2.3 s, matching the coroutine's two
            // waits.
            return m_AToBWheelAnimaClip.length + m_fWaitForFishTankEffectDisappearDuration;
        }
        /// <summary>
        /// 顯示或隱藏FeverGame輪子以及假的輪子
        /// </summary>
        /// <param name="_bIsShow"></param>
        public void ChangeFeverGameWheel(bool _bIsShow)
        {
            // Each real fever wheel object gets _bIsShow, and each fake wheel object gets its
            // inverse.
            for (int i = 0; i < m_FeverGameWheelGobjAry.Length; i++)
            {
                m_FeverGameWheelGobjAry[i].SetActive(_bIsShow);
            }
            for (int i = 0; i < m_FakeGobjAry.Length; i++)
            {
                m_FakeGobjAry[i].SetActive(!_bIsShow);
            }
        }
        /// <summary>
        /// 場景轉換淡入淡出
        /// </summary>
        /// <param name="_FromTA"></param>
        /// <param name="_ToTA"></param>
        private void FadeInScene(TweenAlpha[] _FromTA, TweenAlpha[] _ToTA, float _fDuration, System.Action _CallBack = null)
        {
            for (int i = 0; i < _FromTA.Length; i++)
            {
                // Both sets are activated first so their tweens are visible. From tweens are
                // called with 1 to 0 and To tweens with 0 to 1, all over the same duration.
                _FromTA[i].gameObject.SetActive(true);
                SlotBaseFunc.PlayTweenAlpha(_FromTA[i], 1, 0, _fDuration);
            }
            for (int i = 0; i < _ToTA.Length; i++)
            {
                _ToTA[i].gameObject.SetActive(true);
                SlotBaseFunc.PlayTweenAlpha(_ToTA[i], 0, 1, _fDuration);
            }
            if(_CallBack != null)
            {
                // Only one completion callback is pending at a time: a new one stops the previous
                // coroutine, so the earlier callback never runs.
                if (m_TweenFinishCoroutine != null)
                    StopCoroutine(m_TweenFinishCoroutine);
                m_TweenFinishCoroutine = StartCoroutine(TweenFinishCallBack(_fDuration, _CallBack));
            }
        }

        private IEnumerator TweenFinishCallBack(float _fSceneBreakDuration,System.Action _CallBack)
        {
            yield return new WaitForSeconds(_fSceneBreakDuration);
            if(_CallBack!=null)
            {
                _CallBack();
            }
        }
    }
}
