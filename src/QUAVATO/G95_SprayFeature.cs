/*
 * Plays the spray feature as a chain of DOTween delayed calls tagged with the game manager's tween
 * key. PlayFeature reads the feature JSON, finds symbol 4 on wheel 4 and, when there is a line
 * win, shows the bingo lines first. It then swaps that wheel symbol for an effect object and
 * starts the spray on FeatureShowCtrl. That controller's events drive the rest: spray finished
 * moves the score, score moved adds the feature win, and all finished unhooks the events, hands
 * the spin result to the game manager and clears IsPlaying.
 */
using System.Collections.Generic;
using UnityEngine;
using QUAVATO.SlotGameEx;
using System;
using System.Linq;
using DG.Tweening;

namespace QUAVATO
{
    /// <summary>
    /// Spray 特殊功能
    /// </summary>
    public class G95_SprayFeature : FeatureRemoteEx
    {
        [SerializeField]
        private GameObject m_CarEffectSym;

        /// <summary>
        /// Row index on wheel 4 of the first symbol 4 in the result column, set by PlayFeature.
        /// </summary>
        private int m_CarSymbolIndex = -1;
        /// <summary>
        /// Starts as the JSON "win" line win and later has "feature_win" added, so the shown count
        /// covers both.
        /// </summary>
        private double m_NowWin;
        private double m_FeatureWin;
        private UGUI_SymbolEx m_FeatureSymbol;

        private void OnDestroy()
        {
            if (G95_GameManager.Instance != null)
            {
                G95_GameManager.Instance.FeatureShowCtrl.Event_SprayShowFinished -= OnSprayShowFinished;
                G95_GameManager.Instance.FeatureShowCtrl.Event_FeatureWinMoveEnd -= OnScoreMoveFinished;
                G95_GameManager.Instance.FeatureShowCtrl.Event_FeatureShowAllFinished -= OnFeatureShowAllFinished;
            }

            m_FeatureSymbol = null;
        }

        public override void StartFeature()
        {

        }

        public override bool PlayFeature(FeatureData DataArg, List<short[]> ResultAry)
        {
            IsPlaying = true;
            m_Data = DataArg;

            JSON FeatureJson = m_Data.Value as JSON;
            m_CarSymbolIndex = Array.FindIndex(ResultAry[4], o => o == 4);
            m_FeatureSymbol = G95_GameManager.Instance.WheelCtrl.GetSymbolByIndex(4, m_CarSymbolIndex);
            m_FeatureWin = FeatureJson.ToDouble("feature_win");

            G95_GameManager.Instance.FeatureShowCtrl.SetData(FeatureJson.ToArray<JSON>("wet"));

            m_NowWin = 0;
            m_NowWin = FeatureJson.ToDouble("win");

            // Bingo only when win
            if (m_NowWin > 0)
            {
                // A single WheelBlockResultArgs carries every entry of the "bingo" array, so the
                // award controller treats all lines as one wheel block.
                List<WheelBlockResultArgs> TempWheelArgsList = new List<WheelBlockResultArgs>();
                WheelBlockResultArgs OneWheelArgs = new WheelBlockResultArgs();
                OneWheelArgs.BingoArgsList = new List<BingoArgs>();

                JSON[] TmpBingoArgs = FeatureJson.ToArray<JSON>("bingo");

                for (int i = 0, imax = TmpBingoArgs.Length; i < imax; i++)
                {
                    BingoArgs OneBingo = new BingoArgs(TmpBingoArgs[i]);
                    OneWheelArgs.BingoArgsList.Add(OneBingo);
                }

                TempWheelArgsList.Add(OneWheelArgs);

                // Total and current win are both the line win, and the award uses a 2 s parameter;
                // ShowBingo starts it 0.8 s later.
                MainGameHostEx.MonoRef.GetAwardController.Init(m_NowWin, m_NowWin, WinType.NormalWin, TempWheelArgsList, null, 2f);

                // Delay to play bingo
                DOVirtual.DelayedCall(0.8f, ShowBingo, false).SetId(G95_GameManager.c_TweenKey);
            }
            else
            {
                // No win to do other things.
                DOVirtual.DelayedCall(0.8f, PrepareShowFeature, false).SetId(G95_GameManager.c_TweenKey);
            }

            return true;
        }

        public override void PlayEnding()
        {
            // Removing delegates that were never added does nothing, so this is harmless when
            // ShowFeature never ran.
            G95_GameManager.Instance.FeatureShowCtrl.Event_SprayShowFinished -= OnSprayShowFinished;
            G95_GameManager.Instance.FeatureShowCtrl.Event_FeatureWinMoveEnd -= OnScoreMoveFinished;
            G95_GameManager.Instance.FeatureShowCtrl.Event_FeatureShowAllFinished -= OnFeatureShowAllFinished;
        }

        #region private function

        /// <summary>
        /// 播放中獎線演出
        /// </summary>
        private void ShowBingo()
        {
            // 開始播放 Bingo 演出
            MainGameHostEx.MonoRef.GetAwardController.DoStart();

            // 延遲處理打開 Spray Model
            DOVirtual.DelayedCall(2f, PrepareShowFeature, false).SetId(G95_GameManager.c_TweenKey);
        }

        /// <summary>
        /// 播放中獎演出後，處理打開 Spray Model
        /// </summary>
        private void PrepareShowFeature()
        {
            MainGameHostEx.MonoRef.GetAwardController.Reset();

            // 隱藏該圖示的動畫物件
            G95_GameManager.Instance.SymbolShowCtrl.HideAnimObj(4, m_CarSymbolIndex);

            // 放置貼圖
            m_CarEffectSym.transform.position = m_FeatureSymbol.transform.position;
            // The effect object takes the car symbol's world position before it is shown, then the
            // wheel symbol is hidden so only the effect is visible.
            m_CarEffectSym.gameObject.SetActive(true);

            // 隱藏輪帶上的圖示
            m_FeatureSymbol.Hide();

            // 延遲顯示 Spray 演出
            DOVirtual.DelayedCall(1f, ShowFeature, false).SetId(G95_GameManager.c_TweenKey);
        }

        /// <summary>
        /// 顯示 Spray Model
        /// </summary>
        private void ShowFeature()
        {
            // 註冊事件
            G95_GameManager.Instance.FeatureShowCtrl.Event_SprayShowFinished += OnSprayShowFinished;
            // Handlers are added only here, after the bingo and preparation delays, so events from
            // earlier spray shows cannot reach this run.
            G95_GameManager.Instance.FeatureShowCtrl.Event_FeatureWinMoveEnd += OnScoreMoveFinished;
            G95_GameManager.Instance.FeatureShowCtrl.Event_FeatureShowAllFinished += OnFeatureShowAllFinished;

            // 顯示 Spray 演出
            G95_GameManager.Instance.FeatureShowCtrl.ShowSpray();
        }

        /// <summary>
        /// Spray 演出結束後，顯示 Spray 噴出去的分數
        /// </summary>
        private void OnSprayShowFinished()
        {
            G95_GameManager.Instance.FeatureShowCtrl.MoveScoreToTarget(SlotGameDataEx.s_BottomCoinNumberPosV3);
        }

        /// <summary>
        /// 演出分數移動後，計算分數，呼叫特效演出動畫演出
        /// </summary>
        private void OnScoreMoveFinished()
        {
            // With "win" 50 and "feature_win" 200, the count animates to 250 over 0.25 s.
            m_NowWin += m_FeatureWin;

            SlotGDK.Instance.Event_ShowWinAnimCount(m_NowWin, 0.25f);

            G95_GameManager.Instance.CollectEffectCtrl.ShowCollectEndEffect(SlotGameDataEx.s_BottomCoinNumberPosV3);
        }

        /// <summary>
        /// 演出都結束後，結束 Spray 特殊演出
        /// </summary>
        private void OnFeatureShowAllFinished()
        {
            // Unhooking first keeps a later spray show from calling these handlers again.
            G95_GameManager.Instance.FeatureShowCtrl.Event_SprayShowFinished -= OnSprayShowFinished;
            G95_GameManager.Instance.FeatureShowCtrl.Event_FeatureWinMoveEnd -= OnScoreMoveFinished;
            G95_GameManager.Instance.FeatureShowCtrl.Event_FeatureShowAllFinished -= OnFeatureShowAllFinished;

            // 如果有贈送免費遊戲的話，最後出現的分數不包含中線分數。
            G95_GameManager.Instance.SetSpinRequestDataInAwardControllerWhenFeatureTime();

            // 特殊動畫消失
            m_CarEffectSym.gameObject.SetActive(false);

            // 都結束後，才出現貼圖
            m_FeatureSymbol.Show();

            // Cleared only after all steps above, so the feature counts as playing through the
            // whole delayed chain.
            IsPlaying = false;
        }

        #endregion
    }
}
