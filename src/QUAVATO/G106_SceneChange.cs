/*
 * Cross-fades between the main-game and free-game canvas groups over m_fSceneBreakDuration and
 * resizes the reel masks for each scene. m_CurrentSceneName records the current scene; asking for
 * the scene already shown just runs the callback at once. Otherwise both sets are activated and a
 * DOVirtual float tween drives their alphas in opposite directions. The mask height and scene name
 * change immediately, and the callback runs after the same duration.
 */
using DG.Tweening;
using System;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// 場景轉換控制
    /// </summary>
    public class G106_SceneChange : MonoBehaviour
    {
        [SerializeField]
        private CanvasGroup[] m_MainGameCGAry; 
        [SerializeField]
        private CanvasGroup[] m_FreeGameCGAry;
        [SerializeField]
        private RectTransform[] m_ReelMaskRTform;

        /// <summary>
        /// Mask height for the main game; the free game uses the taller value below.
        /// </summary>
        private const float m_fMGMaskHight = 500.0f;
        private const float m_fFGMaskHeight = 795.0f;

        /// <summary>
        /// Starts as MainGame, so the first valid call is MainGameToFreeGame.
        /// </summary>
        private G106_GameSceneName m_CurrentSceneName = G106_GameSceneName.MainGame;
        private float m_fSceneBreakDuration = 1.0f;

        private Coroutine m_TweenFinishCoroutine;

        public G106_GameSceneName GetCurrentSceneName
        {
            get { return m_CurrentSceneName; }
        }

        private void OnDestroy()
        {
            m_TweenFinishCoroutine = null;
        }

        /// <summary>
        /// 由MainGame轉向FreeGame
        /// </summary>
        public void MainGameToFreeGame(Action _Callback = null)
        {
            // Here the callback runs synchronously, not after the transition time.
            if (m_CurrentSceneName == G106_GameSceneName.FreeGame) //相同場景不能轉
            {
                if (_Callback != null)
                {
                    _Callback();
                }
                return;
            }

            // Start alphas are set explicitly, so the fade begins from 0 and 1 whatever the groups
            // showed before.
            for (int i = 0; i < m_FreeGameCGAry.Length; i++) //開啟FG所有CG
            {
                m_FreeGameCGAry[i].alpha = 0.0f;
                m_FreeGameCGAry[i].gameObject.SetActive(true);
            }
            for (int i = 0; i < m_MainGameCGAry.Length; i++) //開啟MG所有CG
            {
                m_MainGameCGAry[i].alpha = 1.0f;
                m_MainGameCGAry[i].gameObject.SetActive(true);
            }

            // The faded-out groups are left active at alpha 0 when the tween ends.
            DOVirtual.Float(0, 1.0f, m_fSceneBreakDuration, (float _fAlpha) => //把透明度反轉
            {
                for (int i = 0; i < m_FreeGameCGAry.Length; i++)
                {
                    m_FreeGameCGAry[i].alpha = _fAlpha;
                }
                for (int i = 0; i < m_MainGameCGAry.Length; i++)
                {
                    m_MainGameCGAry[i].alpha = 1.0f - _fAlpha;
                }
            });

            for (int i = 0; i < m_ReelMaskRTform.Length; i++) //把遮罩距寸放大
            {
                // The mask height changes at once, not over the fade.
                m_ReelMaskRTform[i].sizeDelta = new Vector2(m_ReelMaskRTform[i].sizeDelta.x, m_fFGMaskHeight);
            }

            // Set before the fade ends, so GetCurrentSceneName already reports FreeGame during the
            // transition.
            m_CurrentSceneName = G106_GameSceneName.FreeGame;

            if (_Callback != null)
            {//指定過場完成後顯示
                // A separate delayed call with the fade's duration, so the callback runs when the
                // fade should be done.
                DOVirtual.DelayedCall(m_fSceneBreakDuration, () =>
                {
                    _Callback();
                });
            }
        }

        /// <summary>
        /// 由FreeGame轉向MainGame
        /// </summary>
        public void FreeGameToMainGame(Action _Callback = null)
        {
            if (m_CurrentSceneName == G106_GameSceneName.MainGame) //相同場景不能轉
            {
                if (_Callback != null)
                {
                    _Callback();
                }
                return;
            }

            for (int i = 0; i < m_MainGameCGAry.Length; i++) //開啟MG所有CG
            {
                // Mirror of MainGameToFreeGame: the main-game groups start at 0 and fade in.
                m_MainGameCGAry[i].alpha = 0.0f;
                m_MainGameCGAry[i].gameObject.SetActive(true);
            }
            for (int i = 0; i < m_FreeGameCGAry.Length; i++) //開啟FG所有CG
            {
                m_FreeGameCGAry[i].alpha = 1.0f;
                m_FreeGameCGAry[i].gameObject.SetActive(true);
            }

            DOVirtual.Float(0, 1.0f, m_fSceneBreakDuration, (float _fAlpha) => //把透明度反轉
            {
                for (int i = 0; i < m_MainGameCGAry.Length; i++)
                {
                    m_MainGameCGAry[i].alpha = _fAlpha;
                }
                for (int i = 0; i < m_FreeGameCGAry.Length; i++)
                {
                    m_FreeGameCGAry[i].alpha = 1.0f - _fAlpha;
                }
            });

            for (int i = 0; i < m_ReelMaskRTform.Length; i++) //把遮罩距寸放小
            {
                // Shrinks the masks back to the main-game height at once.
                m_ReelMaskRTform[i].sizeDelta = new Vector2(m_ReelMaskRTform[i].sizeDelta.x, m_fMGMaskHight);
            }

            m_CurrentSceneName = G106_GameSceneName.MainGame;

            if (_Callback != null)
            {//指定過場完成後顯示
                DOVirtual.DelayedCall(m_fSceneBreakDuration, () =>
                {
                    _Callback();
                });
            }
        }

        /// <summary>
        /// Lets callers wait the same time as the cross-fade.
        /// </summary>
        public float GetSceneBreakDuration()
        {
            return m_fSceneBreakDuration;
        }
    }
}
