/*
 * Acts as the scene's single access point for the G95 controllers and keeps the latest start-game
 * and spin-result data from the shared game host. Awake hooks the wheel's spin request and the
 * host's static events, and OnDestroy unhooks them and clears the stored data. Each event handler
 * stores its own argument, and the spin handler also drops the start data.
 */
using UnityEngine;
using DG.Tweening;
using QUAVATO.SlotGameEx;
using System;

namespace QUAVATO
{
    public class G95_GameManager : MonoBehaviour
    {
        public static G95_GameManager Instance = null;

        #region reference
        public UGUI_WheelBlockControllerEx WheelCtrl;
        public G95_SymbolShowCtrl SymbolShowCtrl;
        public G95_SceneryCtrl SceneryCtrl;
        public G95_FeatureShowCtrl FeatureShowCtrl;
        public G95_CollectEffectCtrl CollectEffectCtrl;
        #endregion

        #region data
        public const string c_TweenKey = "G95ProcessTween";

        private StartGameExArgs m_StartArgs;
        private SpinResultExArgs m_ResultArgs;
        #endregion

        #region mono function
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }

            WheelCtrl.Event_GetSpinRequest += OnGetWheelRequest;
            MainGameHostEx.s_Event_SpinRequest += OnGetSpinRequest;
            MainGameHostEx.s_Event_AfterStartGameRequest += OnStartGame;
        }

        private void OnDestroy()
        {
            // Kills every pending tween tagged c_TweenKey, including the delayed calls
            // G95_SprayFeature chains, so none runs after teardown.
            DOTween.Kill(c_TweenKey);
            WheelCtrl.Event_GetSpinRequest -= OnGetWheelRequest;
            MainGameHostEx.s_Event_SpinRequest -= OnGetSpinRequest;
            MainGameHostEx.s_Event_AfterStartGameRequest -= OnStartGame;

            m_StartArgs = null;
            m_ResultArgs = null;
            Instance = null;
        }
        #endregion

        #region private function
        private void OnGetWheelRequest(WheelBlockResultArgs Args)
        {
            // For a result column such as {1, 5, 3}, FindIndex returns 1, so special symbols are
            // kept off the fifth wheel's fake strip; with no 4 or 5 it returns -1, they are
            // allowed and the stored result is cleared.
            G95_WheelEx FourWheel = WheelCtrl.WheelAry[4] as G95_WheelEx;

            int SymbolIndex = Array.FindIndex(Args.ResultAry[4], s => s == 4 || s == 5);
            if (SymbolIndex > -1)
            {
                FourWheel.SetHaveFeatureSymOnFakeWheel(false);
            }
            else
            {
                FourWheel.SetHaveFeatureSymOnFakeWheel(true);
                m_ResultArgs = null;
            }
        }

        public void SetSpinRequestDataInAwardControllerWhenFeatureTime()
        {
            // A win type ordered below NormalWin has its wins zeroed and the award start delayed 1
            // second; otherwise the award starts at once.
            if (m_ResultArgs.ThisWinType < WinType.NormalWin)
            {
                m_ResultArgs.ThisWinType = WinType.NoWin;
                m_ResultArgs.TotalWin = 0;
                m_ResultArgs.ThisWin = 0;
                MainGameHostEx.MonoRef.GetAwardController.ChangeStartDelayTime(1f);
            }
            else
            {
                MainGameHostEx.MonoRef.GetAwardController.ChangeStartDelayTime(0f);
            }

            MainGameHostEx.MonoRef.GetAwardController.Init(m_ResultArgs, 2f);
        }

        public WheelDataArgs GetStartGameWheelData()
        {
            return m_StartArgs.FakeWheelDataList[0];
        }

        private bool OnGetSpinRequest(EventArgs Args)
        {
            m_ResultArgs = Args as SpinResultExArgs;
            m_StartArgs = null;
            MainGameHostEx.MonoRef.GetAwardController.ChangeStartDelayTime(0f);
            return false;
        }

        private void OnStartGame(EventArgs Args)
        {
            m_StartArgs = Args as StartGameExArgs;
            if (m_StartArgs.GameStatusData.SGState != SpecialGameState.RECOVERY)
            {
                SceneryCtrl.ShowMaingameScenery();
            }
        }
        #endregion
    }
}
