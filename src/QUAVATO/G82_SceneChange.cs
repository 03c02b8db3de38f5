/*
 * Switches the slot table between the main game and the free, feature and jackpot scenes. It does
 * this by swapping backgrounds, moving the wheel and side panels, toggling main-game objects, and
 * carrying the grand jackpot value between per-scene pool items. ChangeGameScene checks the
 * current scene, picks a transition and stores one finish callback. Fade transitions hand layout
 * changes to the background controller's mid-tween event and report completion from its finish
 * event; instant ones do everything at once and call the callback directly. Only transitions into
 * or out of the main game are handled.
 */
using System;
using UnityEngine;

namespace QUAVATO
{
    public class G82_SceneChange : MonoBehaviour
    {
        /// <summary>
        /// The default value 0, MainGame, is the scene this component starts in, because
        /// m_CurrentSceneName is never assigned before the first change.
        /// </summary>
        public enum GameSceneName
        {
            MainGame = 0,
            FreeGame = 1,
            FeatureGame = 2,
            JackpotGame = 3
        }

        [SerializeField]
        private UGUI_WheelBlockControllerEx m_WheelCtrl;
        [SerializeField]
        private GameObject m_JPWinnerList;
        [SerializeField]
        private GameObject m_MainJPGameForeground;
        [SerializeField]
        private GameObject m_ActiveGoldenSymbolBoard;
        [SerializeField]
        private GameObject[] m_MainGameGobjAry;
        [SerializeField]
        private G82_FGTweenAlphaEffectCtrl m_FreeGameBGCtrl;
        [SerializeField]
        private G82_FGTweenAlphaEffectCtrl m_FeatureGameBGCtrl;
        [SerializeField]
        private G82_JackpotBGTweenEffectCtrl m_JackpotGameBGCtrl;

        /// <summary>
        /// One grand-jackpot display per scene; transitions copy the currently shown pool value
        /// from the scene being left into the scene being entered.
        /// </summary>
        [Header("GrandJackpot")]
        [SerializeField]
        private G82_InGameJackpotPoolItem m_MGGrandJPItem;
        [SerializeField]
        private G82_InGameJackpotPoolItem m_FGGrandJPItem;
        [SerializeField]
        private G82_InGameJackpotPoolItem m_FeatureGrandJPItem;

        /// <summary>
        /// Single finish callback, overwritten by every ChangeGameScene call, so a transition still
        /// in progress reports to the most recent caller.
        /// </summary>
        private Action Event_ChangeSceneFinishEvent;
        private GameSceneName m_CurrentSceneName;
        public GameSceneName GetCurrentSceneName
        {
            get { return m_CurrentSceneName; }
        }
        /// <summary>
        /// Cached in Awake and used by SetActiveWithMainGameObj, so the array length should not
        /// change afterwards.
        /// </summary>
        private int m_MGObjAryLength;

        #region Tween Ids
            private const string c_PoolProcessTweenKey = "SceneChange_JackpotPool";
        #endregion
        
        /// <summary>
        /// Runs while the scene is MainGame, so the background controllers are initialised and the
        /// main-game objects switched on.
        /// </summary>
        private void Awake()
        {
            m_MGObjAryLength = m_MainGameGobjAry.Length;
            m_FreeGameBGCtrl.Init();
            m_FeatureGameBGCtrl.Init();
            m_JackpotGameBGCtrl.Init();
            SetActiveWithMainGameObj(true);
        }

        private void OnDestroy()
        {
            // Kills any DOTween tweens with this id when the component is destroyed.
            DG.Tweening.DOTween.Kill(c_PoolProcessTweenKey);
        }

        /// <summary>
        /// Scene 切換
        /// </summary>
        public bool ChangeGameScene(GameSceneName _TargetScene, bool _IsFade = true, Action _ChangePeriodEvent = null, Action _ChangeSceneFinish = null)
        {
            // The callback is stored and the golden-symbol board hidden before the same-scene
            // check, so even a rejected call replaces the previous callback.
            Event_ChangeSceneFinishEvent = null;
            Event_ChangeSceneFinishEvent = _ChangeSceneFinish;

            G82_GameManager.MonoRef.GoldSymbolCtrl.OnHideActiveGoldenSymbolBoard();

            // Returns false only when the target equals the current scene; the callback given is
            // then never invoked.
            if (m_CurrentSceneName == _TargetScene)
            {
                return false;
            }
            // The current scene is updated before the transition runs, so GetCurrentSceneName
            // already reports the target while a fade is in progress.
            if (m_CurrentSceneName == GameSceneName.MainGame && _TargetScene == GameSceneName.FreeGame)
            {
                m_CurrentSceneName = GameSceneName.FreeGame;
                if (_IsFade)
                {
                    MainGameToFreeGameWithFadeIn();
                }
                else
                {
                    MainGameToFreeGame();
                }
            }
            else if (m_CurrentSceneName == GameSceneName.MainGame && _TargetScene == GameSceneName.FeatureGame)
            {
                m_CurrentSceneName = GameSceneName.FeatureGame;
                if (_IsFade)
                {
                    MainGameToFeatureGameWithFadeIn();
                }
                else
                {
                    MainGameToFeatureGame();
                }
            }
            else if (m_CurrentSceneName == GameSceneName.MainGame && _TargetScene == GameSceneName.JackpotGame)
            {
                m_CurrentSceneName = GameSceneName.JackpotGame;
                if (_IsFade)
                {
                    MainGameToJackpotGameWithFadeIn();
                }
                else
                {
                    MainGameToJackpotGame();
                }
            }
            else if (m_CurrentSceneName == GameSceneName.FreeGame && _TargetScene == GameSceneName.MainGame)
            {
                m_CurrentSceneName = GameSceneName.MainGame;
                FreeGameToMainGame();
            }
            else if (m_CurrentSceneName == GameSceneName.FeatureGame && _TargetScene == GameSceneName.MainGame)
            {
                m_CurrentSceneName = GameSceneName.MainGame;
                FeatureeGameToMainGame();
            }
            else if (m_CurrentSceneName == GameSceneName.JackpotGame && _TargetScene == GameSceneName.MainGame)
            {
                m_CurrentSceneName = GameSceneName.MainGame;
                JackpotGameToMainGame();
            }

            // Pairs not covered above, such as FreeGame to FeatureGame, change nothing and invoke
            // no callback, but still return true.
            return true;
        }

        #region MainGameToFreeGame
            private void MainGameToFreeGame()
            {
                ShowWithFreeGame();
                SetActiveWithMainGameObj(false);
                m_FreeGameBGCtrl.ShowImmediately();
                m_FeatureGameBGCtrl.HideImmediately();
                if (Event_ChangeSceneFinishEvent != null)
                {
                    Event_ChangeSceneFinishEvent.Invoke();
                }
            }

            /// <summary>
            /// The layout swaps in Event_OnTheWay, partway through the background animation, and
            /// the handler clears itself so it applies only once. Event_Finish then reports
            /// completion through OnTweenComplete.
            /// </summary>
            private void MainGameToFreeGameWithFadeIn()
            {
                m_FreeGameBGCtrl.Event_OnTheWay = null;
                m_FreeGameBGCtrl.Event_Finish = null;
                m_FreeGameBGCtrl.Event_OnTheWay = (Ctrl) =>
                {
                    ShowWithFreeGame();
                    SetActiveWithMainGameObj(false);
                    m_FreeGameBGCtrl.Event_OnTheWay = null;
                };
                m_FreeGameBGCtrl.Event_Finish = OnTweenComplete;

                m_FreeGameBGCtrl.ShowWithSpine();
                m_FeatureGameBGCtrl.HideImmediately();
            }

            /// <summary>
            /// 前往 FreeGame 共用表現
            /// </summary>
            private void ShowWithFreeGame()
            {
                m_MainJPGameForeground.gameObject.SetActive(false);
                m_JPWinnerList.transform.localPosition = new Vector3(0.0F, 0.0F);
                // Free game shrinks the wheel to 0.96, lowers it to y -25 and shifts the
                // golden-symbol board to x 398. ShowWithMainGame moves them back to y -20 and x
                // 414.5.
                m_WheelCtrl.transform.localScale = new Vector3(0.96F, 0.96F, 0.96F);
                m_WheelCtrl.transform.localPosition = new Vector3(0.0F, -25.0F, 0.0F);
                m_ActiveGoldenSymbolBoard.transform.localPosition = new Vector3(398F, -27.0F, 0.0F);
                // Carries the main-game grand value into the free-game display so that its counter
                // continues from there.
                m_FGGrandJPItem.ResetCurrentNumberToAnim(m_MGGrandJPItem.JackpotNowPool);
            }
        #endregion

        #region MainGameToFeatureGame
            /// <summary>
            /// 只需要處理 FG 部分，不考慮 FadeIn
            /// </summary>
            public void CreateScatter()
            {
                m_FeatureGameBGCtrl.NeedCallOnTheWayEvent(true);
            }

            private void MainGameToFeatureGame()
            {
                ShowWithFeatureGame();
                m_FreeGameBGCtrl.HideImmediately();
                m_FeatureGameBGCtrl.ShowImmediately();
                ChangeSymbolBecomeDark();
                if (Event_ChangeSceneFinishEvent != null)
                {
                    Event_ChangeSceneFinishEvent.Invoke();
                }
            }

            private void MainGameToFeatureGameWithFadeIn()
            {
                m_FeatureGameBGCtrl.Event_OnTheWay = null;
                m_FeatureGameBGCtrl.Event_Finish = null;

                //Scatter 會壓到 BG
                m_FeatureGameBGCtrl.NeedCallOnTheWayEvent(true);
                m_FeatureGameBGCtrl.Event_OnTheWay = (Ctrl) =>
                {
                    m_FeatureGameBGCtrl.Event_OnTheWay = null;
                    ChangeSymbolBecomeDark();
                    ShowWithFeatureGame();
                };
                m_FeatureGameBGCtrl.Event_Finish = OnTweenComplete;

                m_FeatureGameBGCtrl.ShowWithSpine();
                m_FreeGameBGCtrl.HideImmediately();
            }

            /// <summary>
            /// Darkens in two steps. GoldSymbolCtrl first darkens what it manages, then every cell
            /// on every reel is replaced with the symbol info whose id GetFiltSymbolId returns for
            /// that cell's current id.
            /// </summary>
            private void ChangeSymbolBecomeDark()
            {
                G82_GameManager.MonoRef.GoldSymbolCtrl.ChangeSymbolToDark();
                //也需要把目前盤面上的變黑
                for (int i = 0; i < m_WheelCtrl.WheelAmount; i++)
                {
                    for (int j = 0; j < m_WheelCtrl.WheelAry[i].SymbolAmount; j++)
                    {
                        G82_SymbolEx _sym = m_WheelCtrl.GetSymbolByIndex(i, j) as G82_SymbolEx;
                        SlotGameEx.SymbolInfomation _SymbolInfomation = m_WheelCtrl.GetSymbolInfo((short)G82_GameManager.MonoRef.GoldSymbolCtrl.GetFiltSymbolId(_sym.m_SymbolInfo.SymbolID));
                        _sym.ChangeSymbol(_SymbolInfomation);
                    }
                }
            }

            /// <summary>
            /// Reverting only calls GoldSymbolCtrl; there is no per-cell pass like the one in
            /// ChangeSymbolBecomeDark.
            /// </summary>
            private void ChangeSymbolBecomeNormal()
            {
                G82_GameManager.MonoRef.GoldSymbolCtrl.ChangeSymbolRevert();
            }

            /// <summary>
            /// 前往 FeatureGame 共用表現
            /// </summary>
            private void ShowWithFeatureGame()
			{
				m_MainJPGameForeground.gameObject.SetActive(false);
				m_JPWinnerList.transform.localPosition = new Vector3(0.0F, 0.0F);
				m_FeatureGrandJPItem.ResetCurrentNumberToAnim(m_MGGrandJPItem.JackpotNowPool);
			}
        #endregion

        #region FreeGameToMainGame
            private void FreeGameToMainGame()
            {
                m_FreeGameBGCtrl.Event_OnTheWay = null;
                m_FreeGameBGCtrl.Event_Finish = null;
                m_FreeGameBGCtrl.Event_OnTheWay = (Ctrl) =>
                {
                    ShowWithMainGame();
                    //並恢復 SeperatorLine 本來的 Scale
                    m_WheelCtrl.transform.localScale = Vector3.one;
                    SetActiveWithMainGameObj(true);
                    m_MGGrandJPItem.ResetCurrentNumberToAnim(m_FGGrandJPItem.JackpotNowPool);
                    G82_GameManager.MonoRef.GoldSymbolCtrl.ReCheckBetAndJackpot();
                };
                m_FreeGameBGCtrl.Event_Finish = OnTweenComplete;

                m_FreeGameBGCtrl.ShowWithSpine(false);
            }

            private void FeatureeGameToMainGame()
            {
                m_FeatureGameBGCtrl.Event_OnTheWay = null;
                m_FeatureGameBGCtrl.Event_Finish = null;
                m_FeatureGameBGCtrl.Event_OnTheWay = (Ctrl) =>
                {
                    ShowWithMainGame();
                    SetActiveWithMainGameObj(true);
                    m_FeatureGameBGCtrl.NeedCallOnTheWayEvent(false);
                    ChangeSymbolBecomeNormal();
                    m_MGGrandJPItem.ResetCurrentNumberToAnim(m_FeatureGrandJPItem.JackpotNowPool);
                };
                m_FeatureGameBGCtrl.Event_Finish = OnTweenComplete;

                m_FeatureGameBGCtrl.ShowWithSpine(false);
            }
        #endregion

        #region MainGameToJackpotGame
            /// <summary>
            /// The layout returns to the main game at once and only the jackpot background fades
            /// out; the callback fires when that fade completes.
            /// </summary>
            private void JackpotGameToMainGame()
            {
                ShowWithMainGame();
                SetActiveWithMainGameObj(true);
                m_JackpotGameBGCtrl.Event_Finish = null;
                m_JackpotGameBGCtrl.Event_Finish = OnTweenComplete;
                m_JackpotGameBGCtrl.HideWithFade();
            }

            /// <summary>
            /// 前往 Main_Game 共用表現
            /// </summary>
            private void ShowWithMainGame()
            {
                m_WheelCtrl.transform.localPosition = new Vector3(0.0F, -20.0F, 0.0F);
                m_ActiveGoldenSymbolBoard.transform.localPosition = new Vector3(414.5F, -27.0F, 0.0F);
                m_JPWinnerList.transform.localPosition = new Vector3(-310.0F, 0.0F);
                m_MainJPGameForeground.transform.localPosition = new Vector3(0, 0);
                m_MainJPGameForeground.gameObject.SetActive(true);
            }
        #endregion
                
        private void MainGameToJackpotGame()
        {
            HideWhenShowJackpotGame();
            SetActiveWithMainGameObj(false);
            m_JackpotGameBGCtrl.ShowImmediately();
            //若是 FG 表現會變成上面是 FG 下面卻是 Jackpot 部分
            m_FreeGameBGCtrl.HideImmediately();
            m_FeatureGameBGCtrl.HideImmediately();

            if (Event_ChangeSceneFinishEvent != null)
            {
                Event_ChangeSceneFinishEvent.Invoke();
            }
        }

        /// <summary>
        /// Unlike the other fades, all layout changes wait for Event_Finish, so the wheel and board
        /// move only after the jackpot background has fully faded in. The free and feature
        /// backgrounds are not touched here.
        /// </summary>
        private void MainGameToJackpotGameWithFadeIn()
        {
            m_JackpotGameBGCtrl.Event_Finish = null;
            m_JackpotGameBGCtrl.Event_Finish = (Ctrl) => {
                HideWhenShowJackpotGame();
                SetActiveWithMainGameObj(false);
                if (Event_ChangeSceneFinishEvent != null)
                {
                    Event_ChangeSceneFinishEvent.Invoke();
                }
            };
            m_JackpotGameBGCtrl.ShowWithFade();
        }

        private void HideWhenShowJackpotGame()
        {
            // Moves the wheel and golden-symbol board to x 5000 instead of deactivating them;
            // ShowWithMainGame places them back.
            m_WheelCtrl.transform.localPosition = new Vector3(5000.0F, -20.0F, 0.0F);
            m_ActiveGoldenSymbolBoard.transform.localPosition = new Vector3(5000.0F, -27.0F, 0.0F);
        }

        private void SetActiveWithMainGameObj(bool IsActive)
        {
            for(int i=0; i < m_MGObjAryLength; i++)
            {
                m_MainGameGobjAry[i].SetActive(IsActive);
            }
        }

        /// <summary>
        /// Shared Event_Finish handler for the fade transitions; the controller argument is
        /// ignored.
        /// </summary>
        private void OnTweenComplete(CanvasObjectEffectBase Ctrl)
        {
            if (Event_ChangeSceneFinishEvent != null)
            {
                Event_ChangeSceneFinishEvent.Invoke();
            }
        }
    }
}
