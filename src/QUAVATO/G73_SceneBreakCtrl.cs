/*
 * Switches between a main-game scene and a fever-game scene by cross-fading two groups of
 * TweenAlpha objects and moving each scene's objects far away or back to the origin. On a switch
 * the outgoing scene's objects are moved away at once, both alpha groups fade over
 * m_fSceneBreakDuration seconds, and a coroutine then runs a finish method. That method brings the
 * incoming objects to local zero and only then records the new current scene. Only one finish
 * coroutine is kept, so a newer transition replaces a pending one.
 */
using UnityEngine;
using System;
using System.Collections;

namespace QUAVATO
{
    //G73的場景轉換
    public class G73_SceneBreakCtrl : MonoBehaviour
    {
        public enum GameSceneName
        {
            MainGame,
            FeverGame
        }

        [SerializeField]
        private TweenAlpha[] m_MainGameTAAry = default; //主遊戲TA

        [SerializeField]
        private GameObject[] m_MainGameGobjAry = default; //主遊戲GOBJ

        [SerializeField]
        private TweenAlpha[] m_FeverGameTAAry = default;//FEVER遊戲TA

        [SerializeField]
        private GameObject[] m_FeverGameGobjAry = default; //FEVER遊戲GOBJ

        /// <summary>
        /// Used both as the fade length and, plus 0.1 s, as the wait before the finish method; with
        /// 1 s the finish runs at 1.1 s.
        /// </summary>
        private float m_fSceneBreakDuration = 1f; //場景轉換的秒數
        public float GetSceneBreakDuration()
        {
            return m_fSceneBreakDuration;
        }

        /// <summary>
        /// Local position used to move a scene's objects away instead of deactivating them.
        /// </summary>
        private Vector3 m_HideGobjPosV3 = new Vector3(10000,10000,10000);
        /// <summary>
        /// Defaults to MainGame, the enum's first value. Only the two finish methods change it, so
        /// during a fade it still names the outgoing scene.
        /// </summary>
        private GameSceneName m_CurrentSceneName;

        private Coroutine m_TweenFinishCoroutine; //蓋TweenFinishCallBack用
        public GameSceneName GetCurrentSceneName { get => m_CurrentSceneName;}

        private void Start()
        {
            //設定當前場景 , 隱藏其他場景的Gobj
            if(m_CurrentSceneName == GameSceneName.MainGame)
            {
                for (int i = 0; i < m_FeverGameGobjAry.Length; i++)
                {
                    m_FeverGameGobjAry[i].transform.localPosition = m_HideGobjPosV3;
                }
            }
            else if(m_CurrentSceneName == GameSceneName.FeverGame)
            {
                for (int i = 0; i < m_MainGameGobjAry.Length; i++)
                {
                    m_MainGameGobjAry[i].transform.localPosition = m_HideGobjPosV3 ;
                }
            }
        }

        private void OnDestroy()
        {
            m_TweenFinishCoroutine = null;
        }

        /// <summary>
        /// 轉換Scene
        /// </summary>
        public void ChangeGameScene(GameSceneName _TargetScene)
        {
            // Because the current scene changes only when the finish method runs, a repeated call
            // with the same target during a fade is not caught here; it restarts both fades and
            // the finish wait.
            if (m_CurrentSceneName == _TargetScene)
                return;

            if (m_CurrentSceneName == GameSceneName.MainGame &&
                _TargetScene == GameSceneName.FeverGame)
            {
                MainGameToFeverGame();
            }

            // This check cannot also match after the first branch ran, since neither transition
            // method changes m_CurrentSceneName before its finish method runs.
            if (m_CurrentSceneName == GameSceneName.FeverGame && 
                _TargetScene == GameSceneName.MainGame)
            {
                FeverGameToMainGame();
            }
        }

        private void MainGameToFeverGame()
        {
            FadeInScene(m_MainGameTAAry , m_FeverGameTAAry , m_fSceneBreakDuration , MainGameToFeverGameFinish);

            for (int i = 0; i < m_MainGameGobjAry.Length; i++)
            {
                m_MainGameGobjAry[i].transform.localPosition = m_HideGobjPosV3;
            }
        }

        private void MainGameToFeverGameFinish()
        {
            for (int i = 0; i < m_FeverGameGobjAry.Length; i++)
            {
                m_FeverGameGobjAry[i].transform.localPosition = Vector3.zero;
            }
            m_CurrentSceneName = GameSceneName.FeverGame;
        }

        private void FeverGameToMainGame()
        {
            FadeInScene(m_FeverGameTAAry, m_MainGameTAAry, m_fSceneBreakDuration, FeverGameToMainGameFinish);
            for (int i = 0; i < m_FeverGameGobjAry.Length; i++)
            {
                m_FeverGameGobjAry[i].transform.localPosition = m_HideGobjPosV3;
            }
        }

        private void FeverGameToMainGameFinish()
        {
            for (int i = 0; i < m_MainGameGobjAry.Length; i++)
            {
                m_MainGameGobjAry[i].transform.localPosition = Vector3.zero;
            }
            m_CurrentSceneName = GameSceneName.MainGame;
        }

        /// <summary>
        /// Sets every object in both groups active, then fades the outgoing group from alpha 1 to 0
        /// and the incoming group from 0 to 1 over the same duration. When a callback is given, any
        /// earlier pending finish coroutine is stopped first, so only the latest transition's
        /// finish method runs.
        /// </summary>
        private void FadeInScene(TweenAlpha[] _FromTA , TweenAlpha[]_ToTA , float _fDuration , Action _CallBack = null)
        {
            for (int i = 0; i < _FromTA.Length; i++)
            {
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
                if(m_TweenFinishCoroutine != null)
                {
                    StopCoroutine(m_TweenFinishCoroutine);
                }
                m_TweenFinishCoroutine = StartCoroutine(TweenFinishCallBack(_fDuration , _CallBack));
            }
        }

        private IEnumerator TweenFinishCallBack(float _fSceneBreakDuration , Action _CallBack)
        {
            // The extra 0.1 s makes the finish method run just after the fade duration has passed;
            // with the default 1 s it waits 1.1 s.
            yield return new WaitForSeconds(_fSceneBreakDuration + 0.1f);

            if (_CallBack != null)
            {
                _CallBack();
            }
        }

    }
}
