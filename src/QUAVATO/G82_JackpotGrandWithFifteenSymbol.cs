/*
 * Runs the grand-jackpot celebration that follows filling all fifteen positions with feature
 * symbols. Init stores the wheel and an optional feature-game show controller. ShowGrand stores
 * the finish callback, hooks the award board's disappear event and starts a timed coroutine. That
 * coroutine plays the alarm and launches the fifteen-symbol show, either through this component's
 * main-game path or through the feature-game controller when one was given. It then credits the
 * jackpot and opens the award board. The sequence ends only when the board reports that it has
 * disappeared; that handler resets the board and pools, unhooks the event and invokes the stored
 * callback.
 */
using System;
using UnityEngine;

namespace QUAVATO
{
    public class G82_JackpotGrandWithFifteenSymbol : MonoBehaviour
    {
        [SerializeField]
        private InGameJackpotPoolsCtrl m_InGameJackpotCtrl;
        [SerializeField]
        private G82_JackpotAwardBoard m_JPAwardBoard;
        /// <summary>
        /// 鑑賞期 Delay 時間
        /// </summary>
        [Header("Tween Properties")]
        [SerializeField]
        private float m_NextSymbolPlayDelayTime = 0.15f;
        /// <summary>
        /// Caller's completion callback, replaced by every ShowGrand call, so only the latest
        /// caller is notified. Init clears it, and OnJackpotAwardDisappear invokes it.
        /// </summary>
        private System.Action Event_AllFinished;

        [Header("Effect Show")]
        [SerializeField]
        private Animator m_JPWinFrameEffectAnim;
        [SerializeField]
        private G82_FeatureEffectCtrl[] m_FeatureSymbols;

        #region >>>>>>>>>>>> 工具 Reference >>>>>>>>>>>>
            /// <summary>
            /// Cached yield instructions reused by DoShowGrandWithFifteenSymbol: 1 s before the
            /// alarm, 2 s of alarm, and 3 s between crediting the jackpot and showing the board.
            /// </summary>
            private WaitForSeconds m_WaitForPrepareAlarmTime = new WaitForSeconds(1.0f);
            private WaitForSeconds m_WaitForAlarmTime = new WaitForSeconds(2.0f);
            private WaitForSeconds m_WaitForAllComplete = new WaitForSeconds(3.0f);       
        #endregion

        private UGUI_WheelBlockControllerEx m_WheelCtrl;

        private G82_FeatureGameMainShowCtrl m_FeatureShowCtrl;

        private G82_InGameJackpotExtraCtrl m_InGameJackpotExtraCtrl;

        /// <summary>
        /// Set false by ShowGrand and true once the fifteenth symbol has played, either from
        /// DoShowFiftennSymbolsShow or from the feature controller's callback.
        /// </summary>
        private bool m_IsSymbolsAllShowed;
		private WaitUntil m_WaitUntilSymbolsAllShowed;
		private WaitForSeconds m_WaitForGrandShowNextSymbolPlay;

        private void OnDestroy()
        {
            // Unhooks the board event so that a board outliving this component doesn't call back
            // into it.
            m_JPAwardBoard.Event_BoardDisappear -= new Action(OnJackpotAwardDisappear);
        }

        /// <summary>
        /// 先記錄起來後等到要播的時候再用
        /// </summary>
        public void Init(UGUI_WheelBlockControllerEx WheelCtrl, G82_FeatureGameMainShowCtrl FeatureShowCtrl)
        {
            m_WheelCtrl = WheelCtrl;
            m_FeatureShowCtrl = FeatureShowCtrl;
            // The extra-animation controller is expected on the same GameObject as the jackpot
            // pool controller.
            m_InGameJackpotExtraCtrl = m_InGameJackpotCtrl.GetComponent<G82_InGameJackpotExtraCtrl>();
            m_JPAwardBoard.ResetBoard();
            // Init only unhooks; ShowGrand attaches the disappear handler again.
            m_JPAwardBoard.Event_BoardDisappear -= new Action(OnJackpotAwardDisappear);
            Event_AllFinished = null;
        }

        public void SaveGrand(double GrandJackpotAward)
        {
            m_InGameJackpotCtrl.PlayerGetJackpotAwardButNeedKeepCount(0, GrandJackpotAward, 20.0F);
        }

        public void ShowGrand(double GrandJackpotAward, double TotalWinValue, Action OnAllFinished)
        {
            //播完所有出 15 次大獎後的表演
            Event_AllFinished = OnAllFinished;

            //先把 Board 的 EventRemove 再加回來
            m_JPAwardBoard.Event_BoardDisappear -= new Action(OnJackpotAwardDisappear);
            // Removing before adding keeps exactly one subscription even if ShowGrand runs twice.
            // Delegate removal matches on method and target, so a new Action instance still
            // removes the earlier one.
            m_JPAwardBoard.Event_BoardDisappear += new Action(OnJackpotAwardDisappear);

            //出 15 次大獎後的表演
            m_IsSymbolsAllShowed = false;
            if(m_WaitUntilSymbolsAllShowed == null)
            {
                m_WaitUntilSymbolsAllShowed = new WaitUntil(() => 
                {
                    return m_IsSymbolsAllShowed;
                });
            }
            StartCoroutine(DoShowGrandWithFifteenSymbol(GrandJackpotAward, TotalWinValue));
        }

        private System.Collections.IEnumerator DoShowGrandWithFifteenSymbol(double GrandJackpotAward, double TotalWinValue)
        {
            yield return m_WaitForPrepareAlarmTime;
            PlayAlarmAudio();
            if(AwardControllerEx.s_BeforeDoBingoAlarm != null)
            {
                AwardControllerEx.s_BeforeDoBingoAlarm.Invoke();
            }
            yield return m_WaitForAlarmTime;
            // Without a feature-game controller the main-game path is used: existing symbol-show
            // prefabs are hidden and this component plays the fifteen effects itself.
            if(m_FeatureShowCtrl == null)
            {
                G82_GameManager.MonoRef.SymbolShowCtrl.HideAllPrefabs();
                PlayMGFifteenSymbolsShow();
            }
            else
            {
                m_FeatureShowCtrl.ShowFifteenSymbolsShow(m_NextSymbolPlayDelayTime, OnFifteenSymbolsAllShowed);
            }
            PlayGet15FeaturesAudio();
            m_JPWinFrameEffectAnim.gameObject.SetActive(true);
            m_InGameJackpotExtraCtrl.PlayExtraGetAnim();
            yield return G82_GameManager.MonoRef.CoroutineWaitForOneFrame;
            if(m_FeatureShowCtrl == null)
            {
                m_JPWinFrameEffectAnim.Play("MainGame", 0, 0.0F);
            }
            else
            {
                m_JPWinFrameEffectAnim.Play("FeatureGame", 0, 0.0F);
            }
            m_InGameJackpotCtrl.PlayerGetJackpotAward(0, GrandJackpotAward);
            yield return m_WaitForAllComplete;
            m_JPAwardBoard.ShowBoard(0, GrandJackpotAward);
            // Counts up the total win when it exceeds 0.1, otherwise the grand award alone; for
            // example, a total of 0 and a grand of 5000 shows 5000.
            SlotGDK.Instance.Event_ShowWinAnimCount.Invoke((TotalWinValue > 0.1F) ? TotalWinValue : GrandJackpotAward, 1.0F);
            m_JPWinFrameEffectAnim.gameObject.SetActive(false);
        }

		public void PlayMGFifteenSymbolsShow()
		{
			if (m_WaitForGrandShowNextSymbolPlay == null)
			{
				m_WaitForGrandShowNextSymbolPlay = new WaitForSeconds(m_NextSymbolPlayDelayTime);
			}
			StartCoroutine(DoShowFiftennSymbolsShow());
		}

		/// <summary>
		/// Walks rows from symCount-1 down to 1 and, within each row, reels from last to first, so
		/// row 0 and the last row are skipped. With SymbolAmount 5 and WheelAmount 5, rows 3, 2 and
		/// 1 times 5 reels give 15 plays, with Index running from 14 down to 0. Each effect shows
		/// its symbol's award and then waits m_NextSymbolPlayDelayTime. The effect at Index 0 flags
		/// completion instead of waiting.
		/// </summary>
		private System.Collections.IEnumerator DoShowFiftennSymbolsShow()
		{
			int Index = 14; //G82_FeatureEffect 0~14
			int symCount = m_WheelCtrl.WheelAry[0].SymbolAmount - 1;
			for (int Start = symCount - 1; Start > 0; --Start)
			{
				for (int i = (m_WheelCtrl.WheelAmount - 1); i >= 0; --i)
				{
					G82_SymbolEx sym = m_WheelCtrl.GetSymbolByIndex(i, Start) as G82_SymbolEx;
					G82_FeatureEffectCtrl effectCtrl = m_FeatureSymbols[Index];

					effectCtrl.gameObject.SetActive(true);
					effectCtrl.AwardValue = sym.GetNowAwardValue;
					effectCtrl.SetAwardInText();
					effectCtrl.PlayShowWinGrand(OnMGFeatureSymStartAnimComplete);

					if (Index > 0)
					{
						yield return m_WaitForGrandShowNextSymbolPlay;
					}
					else
					{
						//全部播完
						OnFifteenSymbolsAllShowed();
					}

					//Index 遞減
					Index--;

				}
			}
		}

		/// <summary>
		/// Callback from each effect's win animation; it hides that effect again.
		/// </summary>
		private void OnMGFeatureSymStartAnimComplete(G82_FeatureEffectCtrl Ctrl)
		{
			Ctrl.gameObject.SetActive(false);
		}

        private void OnFifteenSymbolsAllShowed()
        {
            m_IsSymbolsAllShowed = true;
        }

        private void OnJackpotAwardDisappear()
        {
            //Pool 上的文字重設
            m_JPAwardBoard.ResetBoard();
            m_InGameJackpotCtrl.AllPoolCounter();
            //把 script 與 Board 的 EventRemove		
            m_JPAwardBoard.Event_BoardDisappear -= new Action(OnJackpotAwardDisappear);
            if(Event_AllFinished != null)
            {
                Event_AllFinished.Invoke();
            }
        }

        private void PlayAlarmAudio()
        {
            SlotAudioManager.Instance.PlayOnce("bingo_alarm");
        }

        private void PlayGet15FeaturesAudio()
        {
            SlotAudioManager.Instance.PlayOnce("82_scatter15");
        }
    }
}
