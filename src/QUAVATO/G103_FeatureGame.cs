/*
 * Runs a bomb respin bonus round on a 15-cell feature grid, indexed as column times 3 plus row
 * over 5 columns and 3 rows, driven by server replies. The entry path shows the opening board,
 * sends the first command after 0.7 s and copies the main-grid symbols onto the feature grid.
 * GetRequest routes each reply by sg_state. INIT sets up bombs and the respin counter. PROCESS and
 * END parse stop results and stop the wheels. After each stop, bombs are added and removed, and
 * CheckIsEnd either spins again or, at END, plays the awards, the win board and the return to the
 * main game. Every delayed step is tagged with c_TweenKey so OnDestroy can kill any pending ones.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using QUAVATO.SlotGameEx;

namespace QUAVATO
{
    public class G103_FeatureGame : SpecialGameBase
    {
        #region Inspector settings

        [Header("Objects")]
        [SerializeField] private GameObject m_OpeningBoard = null;
        [SerializeField] private G103_YouWinBoard m_WinBoard = null;
        [SerializeField] private G103_RespinPanelCtrl m_RespinPanelCtrl = null;
        [Header("Properties")]
        [SerializeField] private Color m_DarkSymbolColor = new Color(100f, 100f, 100f, 255f);
        private readonly Color m_OriginSymbolColor = new Color(255f, 255f, 255f, 255f);

        #endregion

        #region Variables

        private SpecialGameState m_SGStatus;
        /// <summary>
        /// One flag per grid cell, shared by the spin, lock and recovery steps; a true cell is
        /// skipped by WheelSpin and keeps its bomb symbol.
        /// </summary>
        private bool[] m_WheelLockedAry = new bool[15];
        /// <summary>
        /// Respin count taken from key "0" of the server map; AfterWheelCtrlAllStopped treats the
        /// value 3 as a refill to the maximum.
        /// </summary>
        private int m_CurrentSpinTimes;

        /// <summary>
        /// Win of the final reply, subtracted from m_TotalWinValue to give the starting amount for
        /// the bomb award display.
        /// </summary>
        private long m_ThisWinValue;
        private long m_TotalWinValue;

        private WinType m_WinType;

        /// <summary>
        /// Per-wheel stop symbol arrays parsed from key "2", handed to the wheel controller as stop
        /// targets.
        /// </summary>
        private List<short[]> m_ResultDataList;
        private List<short[]> m_FakeWheelDataList;

        private JSON m_FGJsonData;

        /// <summary>
        /// Bombs to add, from key "4", applied 0.7 s after the wheels stop.
        /// </summary>
        private JSON[] m_AddBombAry;
        /// <summary>
        /// Bomb ids to remove, from key "5", applied 0.75 s after the add.
        /// </summary>
        private short[] m_RemoveBombAry;

        /// <summary>
        /// Award entries from key "6", present only in END replies and shown by ShowAward.
        /// </summary>
        private JSON[] m_BombAwardAry;

        /// <summary>
        /// Shared DOTween id for every delayed call, so a single Kill cancels all pending steps.
        /// </summary>
        private const string c_TweenKey = "G103BombGameKey";
        #endregion

        private AudioSource m_Music = null;
        private bool m_IsMusicLower = false;

        #region Unity functions

        private void Awake()
        {
            m_OpeningBoard.SetActive(false);
            m_WinBoard.Hide();
            m_RespinPanelCtrl.Hide();
        }

        private void OnDestroy()
        {
            // Pending delayed calls would otherwise fire into a destroyed object.
            DOTween.Kill(c_TweenKey);

            // The manager may already be gone during scene teardown, so handlers are detached only
            // while it exists.
            if (G103_GameManager.Instance != null)
            {
                G103_GameManager.Instance.FeatureWheelCtrl.Event_Finished -= OnWheelCtrlFinished;

                // Mirrors the 15 subscriptions made in Initialized.
                for (int i = 0; i < 15; i++)
                {
                    G103_GameManager.Instance.FeatureWheelCtrl.WheelAry[i].Event_SymbolChanged -= OnPassNextSymbol;
                }
            }

            m_FakeWheelDataList = null;
            m_ResultDataList = null;

            m_FGJsonData = null;

            m_AddBombAry = null;
            m_RemoveBombAry = null;

            m_BombAwardAry = null;
        }
        #endregion

        public override void EnterSpecialGameOpening(JSON JsonData)
        {
            Initialized();

            ShowOpening();
        }

        public override void Recovery(JSON JsonData)
        {
            Initialized();

            G103_GameManager.Instance.SceneyCtrl.ShowFreatureGame();
            G103_GameManager.Instance.SceneyCtrl.HideMainGame();

            ReceiveRecoveryData(JsonData);

            if (G103_GameManager.Instance.BombsManager.HadBigBomb())
            {
                DOVirtual.DelayedCall(0.75f, FinishRecovery).SetId(c_TweenKey);
            }
            else
            {
                FinishRecovery();
            }
        }

        public override void DoProcess()
        {
            DOVirtual.DelayedCall(1f, WheelSpin).SetId(c_TweenKey);
        }

        public override void DoAfterShowAward()
        {
            DOVirtual.DelayedCall(SlotGameDataEx.s_fWinBoardShowDelayTime, ShowWinBoard).SetId(c_TweenKey);
        }

        /// <summary>
        /// Resets locks, subscribes the symbol-change handlers, restores the default stop order and
        /// enables the spin button before either a new round or a recovery.
        /// </summary>
        private void Initialized()
        {
            IsExecuting = true;

            MainGameHostEx.MonoRef.GetAwardController.Reset();

            G103_GameManager.Instance.SymbolShowCtrl.ClearAllPrefab();

            for (int i = 0; i < 15; i++)
            {
                m_WheelLockedAry[i] = false;
                // Removing before adding keeps exactly one handler per wheel even when this runs
                // more than once.
                G103_GameManager.Instance.FeatureWheelCtrl.WheelAry[i].Event_SymbolChanged -= OnPassNextSymbol;
                G103_GameManager.Instance.FeatureWheelCtrl.WheelAry[i].Event_SymbolChanged += OnPassNextSymbol;
                // Sets the stop order to 0..14 by cell index; WheelSpin later sets locked cells to
                // -1.
                G103_GameManager.Instance.FeatureWheelCtrl.StopWheelSequenceAry[i] = i;
            }

            G103_GameManager.Instance.FeatureWheelCtrl.SortWheelStop();

            SlotGDK.Instance.Event_ActiveSpinBtn.Invoke(true);
        }

        /// <summary>
        /// 當獎勵全部發送完畢後要回到主遊戲的動作
        /// </summary>
        private void FeatureGameFinished()
        {
            m_WinBoard.Hide();

            if (m_ResultDataList != null)
            {
                m_ResultDataList.Clear();
            }
            if (m_FakeWheelDataList != null)
            {
                m_FakeWheelDataList.Clear();
            }
            m_FGJsonData = null;

            m_AddBombAry = null;
            m_RemoveBombAry = null;

            m_BombAwardAry = null;

            G103_GameManager.Instance.BombsManager.Event_StopBombAppearAnimComplete = null;

            G103_GameManager.Instance.SymbolShowCtrl.CreateAllShowingSymbolsOffclipping();

            FinishSpecialGame();
        }

        public override void GetRequest(JSON JsonData)
        {
            // INIT arrives only for the first command; PROCESS and END carry spin results and
            // share one parser, with END adding awards.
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

        /// <summary>
        /// Replaces any leftover bomb display with the initial bombs from key "4" and starts the
        /// respin panel at 3.
        /// </summary>
        private void ReceiveInitData(JSON JsonData)
        {
            JSON sg_map = JsonData.ToJSON("sg_map");

            G103_GameManager.Instance.BombsManager.ClearAllSymbolShowBomb();
            G103_GameManager.Instance.BombsManager.AddBombDataList(sg_map.ToArray<JSON>("4"));

            m_RespinPanelCtrl.Show();
            m_RespinPanelCtrl.Init(3);

            m_CurrentSpinTimes = 2;

            // Also reached from AfterHideOpening, so the opening finishes after the later of the
            // reply and the board hide.
            CheckDoFinishEnterOpening();
        }

        /// <summary>
        /// Rebuilds grid state from a saved map: the respin count, the locked cells covered by each
        /// bomb rectangle, and the symbol colours.
        /// </summary>
        private void ReceiveRecoveryData(JSON JsonData)
        {
            JSON sg_map = JsonData.ToJSON("sg_map");

            m_CurrentSpinTimes = sg_map.ToInt("0");

            JSON[] addBombAry = sg_map.ToArray<JSON>("4");

            int i, j, k, l, index;

            bool[] lockArr = new bool[15];

            for (i = 0, l = addBombAry.Length; i < l; i++)
            {
                short[] upper_left = addBombAry[i].ToArray<short>("upper_left");
                short[] lower_right = addBombAry[i].ToArray<short>("lower_right");

                // Each bomb covers an inclusive rectangle. For example, upper_left (1,0) and
                // lower_right (2,1) give j 1..2 and k 0..1, marking indices 3, 4, 6 and 7.
                for (j = upper_left[0]; j <= lower_right[0]; j++)
                {
                    for (k = upper_left[1]; k <= lower_right[1]; k++)
                    {
                        index = j * 3 + k;
                        lockArr[index] = true;
                    }
                }
            }

            // Symbol id 4 is the bomb symbol also checked in SetFeatureWheelData, SetWheelLocked
            // and WheelSpin.
            var symbolInfo = G103_GameManager.Instance.FeatureWheelCtrl.GetSymbolInfo(4);

            for (i = 0, l = 15; i < l; i++)
            {
                var symbol = G103_GameManager.Instance.FeatureWheelCtrl.GetSymbolByVisibleSortedIndex(i, 0);

                // Covered cells become the bomb symbol at full colour; every other cell is dimmed.
                if (lockArr[i])
                {
                    symbol.ChangeSymbol(symbolInfo);
                    symbol.GetImage().color = m_OriginSymbolColor;
                }
                else
                {
                    symbol.GetImage().color = m_DarkSymbolColor;
                }
            }

            // 設定生成 Respin BombSymbol
            G103_GameManager.Instance.BombsManager.AddBombDataList(addBombAry);

            // Reads the symbols just swapped in, so it must run after the loop above to mark those
            // cells locked.
            SetWheelLocked();

            m_RespinPanelCtrl.Show();
            m_RespinPanelCtrl.Init(m_CurrentSpinTimes);
        }

        /// <summary>
        /// Stores the spin result and bomb changes, then stops the wheels; the rest of the flow
        /// continues from OnWheelCtrlFinished.
        /// </summary>
        private void ReceiveProcessData(JSON JsonData)
        {
            JSON sg_map = JsonData.ToJSON("sg_map");
            m_CurrentSpinTimes = sg_map.ToInt("0");
            ParseData(sg_map.ToJSON("2"), ref m_ResultDataList);
            
            m_AddBombAry = sg_map.ToArray<JSON>("4");
            m_RemoveBombAry = sg_map.ToArray<short>("5");

            if (m_SGStatus == SpecialGameState.END)
            {
                m_BombAwardAry = sg_map.ToArray<JSON>("6");

                for (int i = 0, l = m_BombAwardAry.Length; i < l; i++)
                {
                    int awardType = m_BombAwardAry[i].ToInt("award_type");

                    // Award types 0 to 3 also update the jackpot counter display; higher types are
                    // left to ShowAward.
                    if (awardType < 4)
                    {
                        G103_GameManager.Instance.JackpotQuotaAccPlusCtrl.ShowGetJackpotWithCounter(awardType, m_BombAwardAry[i].ToInt64("award_value"));
                    }
                }

                // Key "9" is optional; when it is missing, m_FGJsonData is reset to null so an
                // earlier value is not kept.
                if (sg_map.fields.ContainsKey("9"))
                {
                    m_FGJsonData = sg_map.ToJSON("9");
                }
                else
                {
                    m_FGJsonData = null;
                }

                m_ThisWinValue = JsonData.ToInt64("this_win_amount");
                m_TotalWinValue = JsonData.ToInt64("total_win_amount");
            }

            // 設定轉輪停輪條件
            G103_GameManager.Instance.FeatureWheelCtrl.SetResultAry(m_ResultDataList);
            // Wheels stop on the result arrays set just before, so SetResultAry must come first.
            G103_GameManager.Instance.FeatureWheelCtrl.StopAll();
        }

        /// <summary>
        /// Reads keys "0", "1" and so on up to the field count, in order. A missing key is skipped,
        /// so with fields "0" and "2" the count is 2 and "2" is never read.
        /// </summary>
        private void ParseData(JSON JsonData, ref List<short[]> TargetList)
        {
            if (TargetList == null)
            {
                TargetList = new List<short[]>();
            }
            // Reuses the caller's list, so earlier results are dropped before the new ones are
            // added.
            TargetList.Clear();

            for (int i = 0, l = JsonData.fields.Count; i < l; i++)
            {
                string key = string.Empty + i;

                if (JsonData.fields.ContainsKey(key))
                {
                    short[] data = JsonData.ToArray<short>(key);
                    TargetList.Add(data);
                }
            }
        }

        /// <summary>
        /// Converts the count of remaining spins into the spin number shown. With 3 in total, a
        /// current value of 3 shows 1 and a value of 1 shows 3.
        /// </summary>
        protected override void SetFreeGameBar(int CurrentTimes, int TotalTimes)
        {
            int showTimes = TotalTimes - CurrentTimes + 1;
            base.SetFreeGameBar(showTimes, TotalTimes);
        }

        private void ShowOpening()
        {
            m_OpeningBoard.SetActive(true);

            PlayAudioWithOpening();

            DOVirtual.DelayedCall(0.7f, DelayToSendInitCommand).SetId(c_TweenKey);
        }

        /// <summary>
        /// Sends the first command with no payload, whose reply comes back through GetRequest as
        /// INIT.
        /// </summary>
        private void DelayToSendInitCommand()
        {
            SendFeverCommand(null);

            SetFeatureWheelData();

            G103_GameManager.Instance.SceneyCtrl.ShowFeatureGameWithFadeIn();
        }

        /// <summary>
        /// Copies each visible main-grid symbol onto row 1 of the matching feature wheel. Cell
        /// i*3+j is column i, row j, so column 2, row 1 becomes index 7.
        /// </summary>
        private void SetFeatureWheelData()
        {
            int wheelIndex = 0;

            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    wheelIndex = (i * 3 + j);

                    var mainSymbol = G103_GameManager.Instance.WheelCtrl.GetSymbolByVisibleSortedIndex(i, j);
                    var featureSymbol = G103_GameManager.Instance.FeatureWheelCtrl.GetSymbolByIndex(wheelIndex, 1);
                    
                    featureSymbol.ChangeSymbol(mainSymbol.m_SymbolInfo);

                    // A bomb cell is locked and keeps showing the main-grid symbol, while its
                    // feature copy is hidden.
                    if (mainSymbol.m_SymbolInfo.SymbolID == 4)
                    {
                        m_WheelLockedAry[wheelIndex] = true;
                        mainSymbol.Show();
                        featureSymbol.Hide();
                    }
                    else
                    {
                        featureSymbol.Show();
                        featureSymbol.GetImage().color = m_DarkSymbolColor;
                    }
                }
            }
        }

        private void AfterHideOpening()
        {
            m_OpeningBoard.SetActive(false);

            CheckDoFinishEnterOpening();
        }

        private void CheckDoFinishEnterOpening()
        {
            // Needs both the board hidden and the INIT reply received; the first of the two to
            // arrive does nothing.
            if (!m_OpeningBoard.activeInHierarchy && m_SGStatus == SpecialGameState.INIT)
            {
                FinishEnterGameOpening();
            }
        }

        /// <summary>
        /// Starts one respin: spins every unlocked wheel, takes locked wheels out of the stop order
        /// and sends the next command 0.3 s later.
        /// </summary>
        private void WheelSpin()
        {
            PlayBGM();

            G103_GameManager.Instance.FeatureWheelCtrl.PrepareSpin();
            // The handler removes itself after each finish, so it is attached again here, once per
            // spin.
            G103_GameManager.Instance.FeatureWheelCtrl.Event_Finished -= OnWheelCtrlFinished;
            G103_GameManager.Instance.FeatureWheelCtrl.Event_Finished += OnWheelCtrlFinished;

            var bResort = false;
            for (int i = 0; i < 15; i++)
            {
                if (!m_WheelLockedAry[i])
                {
                    G103_GameManager.Instance.FeatureWheelCtrl.SpinSingle(i, GamePlayMode.SpecialGame);
                }
                else
                {
                    // A re-sort is needed only when a cell newly leaves the stop order; cells
                    // already at -1 do not trigger one.
                    if (G103_GameManager.Instance.FeatureWheelCtrl.StopWheelSequenceAry[i] > -1)
                    {
                        bResort = true;
                    }
                    G103_GameManager.Instance.FeatureWheelCtrl.StopWheelSequenceAry[i] = -1;
                }

                var symbol = G103_GameManager.Instance.FeatureWheelCtrl.GetSymbolByIndex(i, 1);
                // Bomb symbols on row 1 are hidden, including those on wheels that are spinning.
                if (symbol.m_SymbolInfo.SymbolID == 4)
                {
                    symbol.Hide();
                }
            }

            if (bResort)
            {
                G103_GameManager.Instance.FeatureWheelCtrl.SortWheelStop();
            }

            m_RespinPanelCtrl.Next();
            DOVirtual.DelayedCall(0.3f, SendCommand).SetId(c_TweenKey);
        }

        private void SendCommand()
        {
            SendFeverCommand(null);
        }

        /// <summary>
        /// Lights special symbols and dims all others as each wheel passes a symbol; only the first
        /// three entries are read.
        /// </summary>
        private void PassNextSymbol(UGUI_SymbolEx[] SymbolAry)
        {
            for (int i = 0; i < 3; i++)
            {
                if (SymbolAry[i].m_SymbolInfo.Type == SymbolType.Special)
                {
                    SymbolAry[i].GetImage().color = m_OriginSymbolColor;
                }
                else
                {
                    SymbolAry[i].GetImage().color = m_DarkSymbolColor;
                }
            }
        }

        /// <summary>
        /// With new bombs, the bombs are applied after a delay and the flow then goes to
        /// CheckIsEnd. Without them, it goes to CheckIsEnd at once.
        /// </summary>
        private void AfterWheelCtrlAllStopped()
        {
            if (m_AddBombAry.Length > 0)
            {
                // A count of 3 after a stop means the respin counter was refilled, so the respin
                // effect plays and the newly landed bombs are locked.
                if (m_CurrentSpinTimes == 3)
                {
                    TweenBGMLower(0.3f, 0.5f);

                    ShowRespin();
                    SetWheelLocked();
                }

                DOVirtual.DelayedCall(0.7f, ChangeBombs).SetId(c_TweenKey);
            }
            else
            {
                CheckIsEnd();
            }
        }

        private void SetWheelLocked()
        {
            for (int i = 0; i < 15; i++)
            {
                var symbol = G103_GameManager.Instance.FeatureWheelCtrl.GetSymbolByIndex(i, 1);
                if (symbol.m_SymbolInfo.SymbolID == 4)
                {
                    m_WheelLockedAry[i] = true;
                }
            }
        }

        private void ShowRespin()
        {
            G103_GameManager.Instance.BombsManager.ShowStopBombRespinAnim();
            m_RespinPanelCtrl.BackToMaxSpin();
            PlayAudioWithRespin();
        }

        /// <summary>
        /// Timeline from the wheels stopping: bombs are added at 0.7 s, removals run at 1.45 s and
        /// CheckIsEnd runs at 2.45 s.
        /// </summary>
        private void ChangeBombs()
        {
            G103_GameManager.Instance.BombsManager.AddBombDataList(m_AddBombAry);

            DOVirtual.DelayedCall(0.75f, RemoveBomb).SetId(c_TweenKey);
            DOVirtual.DelayedCall(1.75f, CheckIsEnd).SetId(c_TweenKey);
        }

        private void RemoveBomb()
        {
            // Clears the displayed bombs before applying the removal list.
            G103_GameManager.Instance.BombsManager.ClearAllSymbolShowBomb();
            G103_GameManager.Instance.BombsManager.RemoveBombDataList(m_RemoveBombAry);
        }

        /// <summary>
        /// END goes to the awards. Otherwise the next spin waits 1 s if a big bomb is on the grid,
        /// or starts at once.
        /// </summary>
        private void CheckIsEnd()
        {
            if (m_SGStatus == SpecialGameState.END)
            {
                DOVirtual.DelayedCall(1f, ShowAward).SetId(c_TweenKey);
            }
            else if (G103_GameManager.Instance.BombsManager.HadBigBomb())
            {
                DOVirtual.DelayedCall(1f, WheelSpin).SetId(c_TweenKey);
            }
            else
            {
                WheelSpin();
            }
        }

        private void ShowAward()
        {
            TweenBGMLower(0.1f, 0.3f);
            // The display starts from the total before this reply. For example, a total of 5000
            // and a final win of 1200 give a start of 3800.
            G103_GameManager.Instance.BombsManager.ShowBombAwards(m_BombAwardAry, m_TotalWinValue - m_ThisWinValue, OnBombAwardsShowComplete);
        }

        /// <summary>
        /// Stops the music, shows the total win and starts the scene change after 1 s. Closing the
        /// board leads to FeatureGameFinished.
        /// </summary>
        private void ShowWinBoard()
        {
            StopBGM();

            PlayAudioWithWin();

            m_WinBoard.Show(m_TotalWinValue, OnWinBoardHideComplete);

            DOVirtual.DelayedCall(1f, DelayToChangeScenery).SetId(c_TweenKey);
        }

        private void DelayToChangeScenery()
        {
            // Clears bombs and the respin panel before the feature scene fades out.
            G103_GameManager.Instance.BombsManager.Clear();
            m_RespinPanelCtrl.Hide();
            G103_GameManager.Instance.SceneyCtrl.HideeatureGameWithFadeOut();
        }

        #region AnimationCallback

        /// <summary>
        /// Invoked by the opening board's animation when it finishes hiding.
        /// </summary>
        public void AnimCallOpenBoardHideComplete()
        {
            AfterHideOpening();
        }

        #endregion

        #region Event listeners

        private void OnPassNextSymbol(int WheelIndex, UGUI_SymbolEx[] SymbolAry)
        {
            PassNextSymbol(SymbolAry);
        }

        /// <summary>
        /// Detaching here makes each spin produce a single AfterWheelCtrlAllStopped call.
        /// </summary>
        private void OnWheelCtrlFinished(int CtrlIndex)
        {
            G103_GameManager.Instance.FeatureWheelCtrl.Event_Finished -= OnWheelCtrlFinished;
            AfterWheelCtrlAllStopped();
        }

        private void OnBombAwardsShowComplete()
        {
            FinishedToShowAward();
        }

        private void OnWinBoardHideComplete()
        {
            FeatureGameFinished();
        }

        #endregion
        
        #region Audio

        /// <summary>
        /// The first call starts the looped music, hooks the award events that lower the volume and
        /// pauses the main game music. Later calls only restore the volume if it was lowered.
        /// </summary>
        private void PlayBGM()
        {
            if (null == m_Music)
            {
                m_IsMusicLower = false;
                m_Music = SlotAudioManager.Instance.PlayLoop("feature_music");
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
            // The award hooks are removed even when no music is playing, matching the subscription
            // made in PlayBGM.
            AwardControllerEx.s_StartShowBingoEvent -= OnTweenBGMLower;
            AwardControllerEx.s_BeforeDoBingoAlarm -= OnTweenBGMLower;
            if (SlotAudioManager.Instance != null && m_Music != null)
            {
                // Fades to 0.01 over 0.25 s, then stops and clears the reference so the next
                // PlayBGM starts a fresh loop.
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
                m_Music.volume = 0.2f;
            }
        }

        private void OnTweenBGMLower()
        {
            TweenBGMLower();
        }

        /// <summary>
        /// Marks the music as lowered so TweenBGMHigher will later restore it to full volume.
        /// </summary>
        public void TweenBGMLower(float VolumeValue = 0.1f, float TweenTime = 0.5f)
        {
            if (m_Music != null)
            {
                m_IsMusicLower = true;
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, VolumeValue, TweenTime);
            }
        }

        public void TweenBGMHigher(float TweenTime = 0.5f)
        {
            // Does nothing unless a lower call came first, so repeated spins do not restart the
            // fade.
            if (m_Music != null && m_IsMusicLower)
            {
                m_IsMusicLower = false;
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, 1f, TweenTime);
            }
        }

        private void PlayAudioWithOpening()
        {
            SlotAudioManager.Instance.PlayOnce("103_feature_opening");
        }

        private void PlayAudioWithRespin()
        {
            SlotAudioManager.Instance.PlayOnce("103_feature_respin_refresh");
        }

        private void PlayAudioWithWin()
        {
            SlotAudioManager.Instance.PlayOnce("103_win");
        }

        #endregion
    }
}
