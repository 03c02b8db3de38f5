/*
 * Runs the free-game bonus round. The server's sg_state decides what each reply does: one kind
 * sets up the round (spin count, display reels, opening board), and the others carry a spin
 * result. A spin then flows through WheelSpin, ReceiveProcessData, the wheel finish event,
 * AfterWheelsAllStopped and DoAfterShowAward. Wilds that stay locked between spins are shown as
 * pooled overlay objects, tracked in m_WildAnimsAry by cell index x * 3 + y; SetLockWilds spawns
 * them after the award and SetUnlockWilds removes those the server lists in the unlock array. At
 * END the win board plays, the remaining overlays become real wild symbols, the stored reel strips
 * go back to the wheel controller and FinishSpecialGame closes the round.
 */
using System.Collections.Generic;
using DG.Tweening;
using QUAVATO.SlotGameEx;
using PathologicalGames;
using UnityEngine;

namespace QUAVATO
{
    public class G103_FreeGame : SpecialGameBase
    {
        [Header("Controller")]
        [SerializeField]
        private WheelsBlockManagerEx m_WheelManager;
        [SerializeField]
        private AwardControllerEx m_AwardCtrl;

        [Header("Objects")]
        [SerializeField]
        private GameObject m_OpeningBoard; //開場看板
        [SerializeField]
        private G103_YouWinBoard m_WinBoard;

        [SerializeField]
        private SpawnPool m_WildPool;
        [SerializeField]
        private GameObject m_WildPrefabs;

        // 特殊遊戲狀態
        private SpecialGameState m_SGStatus;

        /// <summary>
        /// Spins remaining, from sg_map key "0" (or set equal to the total at INIT); SetFreeGameBar
        /// turns it into the spin number shown.
        /// </summary>
        private int m_CurrentSpinTimes;
        private int m_TotalSpinTimes;
        private double m_TotalWinValue;

        private WinType m_WinType;
        /// <summary>
        /// Reel strips parsed from sg_map key "3". At INIT they are applied at once; at END they
        /// are held until AfterHideWinBoard passes them to the wheel controller.
        /// </summary>
        private List<short[]> m_FakeWheelDataAry;
        private WheelBlockResultArgs m_ResultArgs;
        private List<WheelBlockResultArgs> m_WheelBlockResultArgsList;
        /// <summary>
        /// Cells from sg_map key "4" that receive a locked-wild overlay after each award.
        /// </summary>
        private JSON[] m_LockWildsAry;
        /// <summary>
        /// Cells from sg_map key "5" whose overlays are swapped for real wild symbols once the
        /// wheels stop.
        /// </summary>
        private JSON[] m_UnlockWildsAry;
        /// <summary>
        /// Overlay animators indexed by x * 3 + y; the 15 slots cover x 0 to 4 and y 0 to 2, and a
        /// null slot means that cell has no overlay.
        /// </summary>
        private Animator[] m_WildAnimsAry;
        private AudioSource m_Music;
        /// <summary>
        /// Set by a lowering so TweenBGMHigher only restores volume that was actually lowered.
        /// </summary>
        private bool m_IsMusicLower;

        private void OnDestroy()
        {
            if (m_FakeWheelDataAry != null)
            {
                m_FakeWheelDataAry.Clear();
            }
            m_FakeWheelDataAry = null;
            m_ResultArgs = null;
            m_WheelBlockResultArgsList = null;
            m_LockWildsAry = null;
            m_UnlockWildsAry = null;
            m_WildAnimsAry = null;
            // Drops the wheel-finish handler that WheelSpin adds, in case the object is destroyed
            // while a spin is still running.
            m_WheelManager.Event_Finished -= OnWheelManagerFinished;
        }

        #region Public Method - 授權給GameManager呼叫
        /// <summary>
        /// [授權] 進入特殊遊戲時的開場動畫&表演
        /// </summary>
        public override void EnterSpecialGameOpening(JSON JsonData)
        {
            Initialized();
            // Initialized runs first so the overlay array exists and old lock lists are cleared
            // before any server reply is handled.
            SendFeverCommand();
        }

        public override void Recovery(JSON JsonData)
        {
            Initialized();
            // Rebuilds spin counts and locked-wild overlays from the saved state, then shows the
            // free-game scene directly, without the opening board; FinishRecovery follows after
            // 1.5 s.
            ReceiveRecoveryData(JsonData);

            G103_GameManager.Instance.SceneyCtrl.ShowFreeGame();
            G103_GameManager.Instance.SceneyCtrl.HideMainGame();

            DOVirtual.DelayedCall(1.5f, FinishRecovery).SetId(G103_GameManager.c_TweenKey);
        }

        /// <summary>
        /// [授權] 進入特殊遊戲的每一次操作（通常為轉輪）
        /// </summary>
        public override void DoProcess()
        {
            WheelSpin();
        }

        /// <summary>
        /// [授權] 進特殊遊戲操作後，要做的特殊動畫或表演
        /// </summary>
        public override void DoAfterShowAward()
        {
            m_AwardCtrl.Reset();
            if (m_SGStatus == SpecialGameState.END)
            {
                // Last spin: the win board appears after the shared win-board delay instead of
                // setting up another spin.
                DOVirtual.DelayedCall(SlotGameDataEx.s_fWinBoardShowDelayTime, ShowWinBoard).SetId(G103_GameManager.c_TweenKey);
            }
            else
            {
                // With locked wilds the wait grows to 2 s so the overlays and the lock sound can
                // play before the step is reported finished.
                float WaitForWildsShow = 1.0f;
                //設定下一輪轉輪上的Wilds為鎖定狀態
                if (m_LockWildsAry.Length > 0)
                {
                    SetLockWilds();
                    PlayAudioWithWildLock();
                    WaitForWildsShow = 2.0f;
                }
                DOVirtual.DelayedCall(WaitForWildsShow, FinishedDoAfterProcess).SetId(G103_GameManager.c_TweenKey);
            }
        }
        #endregion

        #region Private Method
        private void Initialized()
        {
            IsExecuting = true;
            m_LockWildsAry = null;
            m_UnlockWildsAry = null;
            // The array is created once and reused by later rounds; SetUnlockWilds and
            // DelayToChangeMGScene null its slots.
            if (m_WildAnimsAry == null)
            {
				m_WildAnimsAry = new Animator[15];
            }
			// Clears every overlay still in the pool so a new or recovered round starts with no
			// locked wilds.
			m_WildPool.DespawnAll();
        }

        /// <summary>
        /// 收到Server特殊遊戲的請求響應
        /// </summary>
        public override void GetRequest(JSON JsonData)
        {
            // INIT sets up the round; PROCESS and END both carry a spin result, with END also
            // marking the last spin. Any other state is ignored.
            m_SGStatus = (SpecialGameState)JsonData.ToInt("sg_state");
            switch (m_SGStatus)
            {
                case SpecialGameState.INIT:
                    ReceiveInitData(JsonData);
                    break;
                case SpecialGameState.PROCESS:
                case SpecialGameState.END:
                    ReceiveProcessData(JsonData);
                    break;
            }
        }

        private void ReceiveInitData(JSON JsonData)
        {
            JSON SpinTimesJson = JsonData.ToJSON("sg_map");
			// At INIT the total doubles as the remaining count, so the bar starts at spin 1 (see
			// SetFreeGameBar).
			m_TotalSpinTimes = SpinTimesJson.ToInt("1");
            
            m_CurrentSpinTimes = m_TotalSpinTimes;
            SetFreeGameBar(m_CurrentSpinTimes, m_TotalSpinTimes);

            ParseFakeWheelData(SpinTimesJson);

            G103_GameManager.Instance.WheelCtrl.SetWheelData(m_FakeWheelDataAry);
            m_FakeWheelDataAry.Clear();

            //看板動畫
            ShowOpeningBoard();
        }

        private void ReceiveRecoveryData(JSON JsonData)
        {
            JSON SgJson = JsonData.ToJSON("sg_map");

            ParseSpinTimes(SgJson);
            // Only the lock list is restored here; the unlock list stays null until the next
            // spin's reply.
            m_LockWildsAry = SgJson.ToArray<JSON>("4");

            SetLockWilds();
        }

        private void ReceiveProcessData(JSON JsonData)
        {
            JSON SgJson = JsonData.ToJSON("sg_map");

            ParseSpinTimes(SgJson);

            // Key "2" holds the wheel result; it is wrapped in a one-item list because the award
            // controller takes a list.
            m_ResultArgs = MainGameHostEx.MonoRef.ParseWheelResultData(SgJson.ToJSON("2"));
            long ThisWin = JsonData.ToInt64("this_win_amount");
            m_TotalWinValue = JsonData.ToInt64("total_win_amount");
            m_WinType = (WinType)JsonData.ToInt("win_type");

            if (m_WheelBlockResultArgsList == null)
            {
                m_WheelBlockResultArgsList = new List<WheelBlockResultArgs>();
            }
            m_WheelBlockResultArgsList.Clear();
            m_WheelBlockResultArgsList.Add(m_ResultArgs);

            m_AwardCtrl.Init(ThisWin, m_TotalWinValue, m_WinType, m_WheelBlockResultArgsList);

            //計算轉輪
            if (m_SGStatus == SpecialGameState.END)
            {
                // Reel strips are parsed only on the last spin and kept until the win board
                // closes.
                ParseFakeWheelData(SgJson);
            }
            m_LockWildsAry = SgJson.ToArray<JSON>("4");
            m_UnlockWildsAry = SgJson.ToArray<JSON>("5");
            // Hands the result to the wheels started by WheelSpin; their Event_Finished later
            // leads to AfterWheelsAllStopped.
            m_WheelManager.SpinRequest(m_ResultArgs);
        }

        private void ParseSpinTimes(JSON SgJsonData)
        {
            m_CurrentSpinTimes = SgJsonData.ToInt("0");
            m_TotalSpinTimes = SgJsonData.ToInt("1");
        }

        protected override void SetFreeGameBar(int CurrentTimes, int TotalTimes)
        {
            // The server counts spins remaining, but the bar shows the current spin number.
            // Example: total 10 and remaining 10 give 1; remaining 3 gives 10 - 3 + 1 = 8.
            int ShowTimes = TotalTimes - CurrentTimes + 1;
            base.SetFreeGameBar(ShowTimes, TotalTimes);
        }

        private void ParseFakeWheelData(JSON SgJsonData)
        {
            JSON stackWheelJson = SgJsonData.ToJSON("3");
            if (m_FakeWheelDataAry == null)
            {
                m_FakeWheelDataAry = new List<short[]>();
            }
            m_FakeWheelDataAry.Clear();
            // Keys are read as "0", "1" and so on, up to the field count, which keeps reel order;
            // a missing key is skipped. Example: fields "0" to "4" give five strips in that order.
            for (int i = 0, n = stackWheelJson.fields.Count; i < n; i++)
            {
                string Key = string.Empty + i;
                if (stackWheelJson.fields.ContainsKey(Key))
                {
                    short[] WheelData = stackWheelJson.ToArray<short>(Key);
                    m_FakeWheelDataAry.Add(WheelData);
                }
            }
        }

        #region Showing Method-動畫相關
        /// <summary>
        /// 看板動畫顯示
        /// </summary>
        private void ShowOpeningBoard()
        {
            m_OpeningBoard.gameObject.SetActive(true);
            PlayAudioWithOpening();
            // The scene fades to the free game 1 s after the board appears; the board is hidden
            // later through AnimCallOpeningBoardHiding.
            DOVirtual.DelayedCall(1.0f, DelayToChangeFGScene).SetId(G103_GameManager.c_TweenKey);
        }

        private void DelayToChangeFGScene()
        {
            G103_GameManager.Instance.SceneyCtrl.ShowFreeGameWithFadeIn();
        }

        /// <summary>
        /// 看板動畫隱藏
        /// </summary>
        private void AfterOpeningBoardHiding()
        {
            m_OpeningBoard.gameObject.SetActive(false);
            // The opening is reported finished only after the board is hidden.
            FinishEnterGameOpening();
        }


        /// <summary>
        /// 轉輪啟動
        /// </summary>
        private void WheelSpin()
        {
            m_AwardCtrl.Reset();
            PlayBGM();
            SetFreeGameBar(m_CurrentSpinTimes, m_TotalSpinTimes);

            // Removing before adding leaves exactly one subscription, even if an earlier handler
            // was never removed.
            m_WheelManager.Event_Finished -= OnWheelManagerFinished;
            m_WheelManager.Event_Finished += OnWheelManagerFinished;

            m_WheelManager.Spin();
            // The wheels start spinning before the request is sent; the result reaches them later
            // through SpinRequest in ReceiveProcessData.
            SendFeverCommand();
        }

        /// <summary>
        /// 在所有轉輪停止後，檢查個別結位是否為Wild
        /// </summary>
        private void AfterWheelsAllStopped()
        {
            // Unsubscribes so the handler runs once per spin; WheelSpin subscribes again for the
            // next spin.
            m_WheelManager.Event_Finished -= OnWheelManagerFinished;
            if (m_UnlockWildsAry.Length > 0)
            {
                //1. 設定下一輪顯示的Wilds
                SetUnlockWilds();

                //2. Delay一下，進入播放該次獲得獎項
                DOVirtual.DelayedCall(0.2f, FinishedToShowAward).SetId(G103_GameManager.c_TweenKey);;
            }
            else
            {
                FinishedToShowAward();
            }
        }

        /// <summary>
        /// 設定下一輪顯示的Wilds
        /// </summary>
        private void SetUnlockWilds()
        {
            // One symbol info, id 5, is used as the wild face for every unlocked cell.
            SymbolInfomation WildInfo = G103_GameManager.Instance.WheelCtrl.GetSymbolInfo(5);
            int XVisibelSortedIndex = 0;
            int YVisibelSortedIndex = 0;
            for (int i = 0, n = m_UnlockWildsAry.Length; i < n; i++)
            {
                JSON InfomationJson = m_UnlockWildsAry[i];
                XVisibelSortedIndex = InfomationJson.ToInt("x");
                YVisibelSortedIndex = InfomationJson.ToInt("y");
				
                // Example: x 2, y 1 gives slot 7, the same slot SetLockWilds filled for that cell.
                int index = XVisibelSortedIndex * 3 + YVisibelSortedIndex;
                UGUI_SymbolEx WildSym = G103_GameManager.Instance.WheelCtrl.GetSymbolByVisibleSortedIndex(XVisibelSortedIndex, YVisibelSortedIndex);
                WildSym.ChangeSymbol(WildInfo);
                // The show controller receives the row as y + 1, one higher than the row used for
                // the wheel lookup above.
                G103_GameManager.Instance.SymbolShowCtrl.SetTargetSymbolShowInfo(XVisibelSortedIndex, YVisibelSortedIndex + 1, WildSym);

                Animator WildAnim = m_WildAnimsAry[index];
                // Each overlay goes back to the pool after i * 0.01 s, so the third unlocked cell
                // despawns after 0.02 s and removals are staggered.
                m_WildPool.Despawn(WildAnim.transform, i * 0.01f);
                m_WildAnimsAry[index] = null;
            }
        }

        /// <summary>
        /// 設定下一輪顯示的Wilds
        /// </summary>
        private void SetLockWilds()
        {
            int XVisibelSortedIndex = 0;
            int YVisibelSortedIndex = 0;
            for (int i = 0, n = m_LockWildsAry.Length; i < n; i++)
            {
                JSON InfomationJson = m_LockWildsAry[i];
                XVisibelSortedIndex = InfomationJson.ToInt("x");
                YVisibelSortedIndex = InfomationJson.ToInt("y");
                // Each overlay is placed at the world position of the visible symbol but is
                // parented to the pool's transform, not to the reel.
                Vector3 targetPos = G103_GameManager.Instance.WheelCtrl.GetSymbolTransByVisibleSortedIndex(XVisibelSortedIndex, YVisibelSortedIndex).position;
                Transform WildTrans = m_WildPool.Spawn(m_WildPrefabs.transform, m_WildPool.transform);
				WildTrans.position = targetPos;
				// Stored by x * 3 + y so SetUnlockWilds and DelayToChangeMGScene can find the
				// overlay for a cell.
				m_WildAnimsAry[XVisibelSortedIndex * 3 + YVisibelSortedIndex] = WildTrans.GetComponent<Animator>();
            }
        }

		/// <summary>
		/// 顯示你贏了
		/// </summary>
		private void ShowWinBoard()
		{
            StopBGM();
            PlayAudioWithWin();
            // AfterHideWinBoard runs when the board is dismissed; in the meantime the scene
            // switches back after 1 s.
            m_WinBoard.Show(m_TotalWinValue, AfterHideWinBoard);
            DOVirtual.DelayedCall(1.0f, DelayToChangeMGScene).SetId(G103_GameManager.c_TweenKey);
		}

        /// <summary>
        /// 隱藏你贏了
        /// </summary>
        private void AfterHideWinBoard()
        {
            m_WinBoard.Hide();

            // The reel strips from the final reply are applied here; every per-round list is then
            // released, so the next round rebuilds it.
            G103_GameManager.Instance.WheelCtrl.SetWheelData(m_FakeWheelDataAry);
            m_FakeWheelDataAry.Clear();
            m_FakeWheelDataAry = null;

            m_WheelBlockResultArgsList.Clear();
            m_WheelBlockResultArgsList = null;
            m_ResultArgs = null;

            m_LockWildsAry = null;
            m_UnlockWildsAry = null;

            FinishSpecialGame();
        }

        private void DelayToChangeMGScene()
        {
            G103_GameManager.Instance.SceneyCtrl.HideFreeGameWithFadeOut();

            // Reverses x * 3 + y: slot 7 gives x = 7 / 3 = 2 and y = 7 % 3 = 1. Each cell still
            // holding an overlay gets a real wild symbol before the pool is emptied.
            for (int i = 0; i < 15; i++)
            {
                if (m_WildAnimsAry[i] != null)
                {
                    int indexX = i / 3;
                    int indexY = i % 3;
                    UGUI_SymbolEx WildSym = G103_GameManager.Instance.WheelCtrl.GetSymbolByVisibleSortedIndex(indexX, indexY);
                    WildSym.ChangeSymbol(G103_GameManager.Instance.WheelCtrl.GetSymbolInfo(5));
                    m_WildAnimsAry[i] = null;
                }
            }
            m_WildPool.DespawnAll();
        }
        #endregion

        #endregion

        #region Anim Call Function

        /// <summary>
        /// Public entry for the opening board's hide step; the opening does not finish until this
        /// is called.
        /// </summary>
        public void AnimCallOpeningBoardHiding()
        {
            AfterOpeningBoardHiding();
        }

        #endregion

        #region Wheel Block Event
        private void OnWheelManagerFinished()
        {
            AfterWheelsAllStopped();
        }
        #endregion

        #region Audio Control - 播放音效相關

        private void PlayBGM()
        {
            // The first spin of a round starts the loop, hooks the award events that lower it and
            // pauses the main-game music. Later spins only restore volume that was lowered during
            // the previous award.
            if (m_Music == null)
            {
                m_IsMusicLower = false;
                m_Music = SlotAudioManager.Instance.PlayLoop("fg_music");

                AwardControllerEx.s_StartShowBingoEvent += OnTweenBGMLower;
                AwardControllerEx.s_BeforeDoBingoAlarm += OnTweenBGMLower;
                MainGameHostEx.MonoRef.SetMainGameBGMPause(0.5f);
            }
            else
            {
                TweenBGMHigher();
            }
        }

        private void StopBGM()
        {
            // Award events are unhooked first so no lowering tween starts while the music fades
            // out.
            AwardControllerEx.s_StartShowBingoEvent -= OnTweenBGMLower;
            AwardControllerEx.s_BeforeDoBingoAlarm -= OnTweenBGMLower;

            if ((SlotAudioManager.Instance != null) && (m_Music != null))
            {
                // Fades to 0.01 over 0.25 s, then stops the loop and clears m_Music so the next
                // round's PlayBGM starts a new loop.
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, 0.01f, 0.25f, () =>
                {
                    SlotAudioManager.Instance.Stop(m_Music);
                    m_Music = null;
                });
            }
        }

        private void SetBGMLower()
        {
            if (m_Music != null)
            {
                m_IsMusicLower = true;
                // Sets the volume at once, without a tween, and marks it lowered so TweenBGMHigher
                // will restore it.
                m_Music.volume = 0.2f;
            }
        }

        private void OnTweenBGMLower()
        {
            TweenBGMLower();
        }


        /// <summary>
        /// 背景Music音量降低
        /// </summary>
        public void TweenBGMLower(float VolumeValue = 0.1f, float TweenTime = 0.5f)
        {
            if (m_Music != null)
            {
                m_IsMusicLower = true;
                // With the defaults, the volume moves from its current level to 0.1 over 0.5 s.
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, VolumeValue, TweenTime);
            }
        }

        /// <summary>
        /// 背景Music音量回復
        /// </summary>
        public void TweenBGMHigher(float TweenTime = 0.2f)
        {
            if ((m_Music != null) && m_IsMusicLower)
            {
                m_IsMusicLower = false;
                // Returns to full volume 1.0, over 0.2 s by default.
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, 1.0f, TweenTime);
            }
        }

        private void PlayAudioWithOpening()
        {
            SlotAudioManager.Instance.PlayOnce("103_free_turn", null, true);
        }

        private void PlayAudioWithWin()
        {
            SlotAudioManager.Instance.PlayOnce("103_win", null, true);
        }

        private void PlayAudioWithWildLock()
        {
            SlotAudioManager.Instance.PlayOnce("103_free_wild_lock", null, true);
        }
        #endregion
    }
}
