/*
 * Runs the free-game special game. GetRequest routes server data by sg_state. The opening and win
 * boards drive result display and completion through their events. A spin starts in DoProcess:
 * after 0.5 s the feature wheels rotate, and when they stop the reels spin and the next fever
 * command is sent. ReceiveProcessData spins the reels with the response, and when they stop the
 * base class shows the award. At END the win board appears: its change event restores the
 * main-game wheels and its hide ends the game.
 */
namespace QUAVATO
{
    using System.Collections.Generic;
    using UnityEngine;
    using DG.Tweening;
    using QUAVATO.SlotGameEx;

    public class G89_FreeGame : SpecialGameBase
    {
        [Header("Controller")]
        [SerializeField]
        private WheelsBlockManagerEx m_WheelManager;
        [SerializeField]
        private AwardControllerEx m_AwardCtrl;
        [SerializeField]
        private G89_FreeGameBoard m_OpeningBoard;
        [SerializeField]
        private G89_FreeGameBoard m_WinBoard;

        // SGState
        private SpecialGameState m_SGStatus;
        // 當前次數
        private int m_CurrentSpinTimes;
        // 總共次數
        private int m_TotalSpinTimes;
        // 獲贏總金額
        private double m_TotalWinValue;
        /// <summary>
        /// Win type from the latest process response, passed to the award controller.
        /// </summary>
        private WinType m_WinType;
        private JSON m_EndJsonData;

        // 假輪盤資料
        private List<short[]> m_FakeWheelDataAry;
        // 輪帶資料
        private List<short[]> m_NextRusultList;
        // 主畫面有無 特色圖示
        private bool[] m_FeatureWheelAry;

        // 音樂
        private AudioSource m_Music;
        // 音樂是否被調低
        private bool m_IsMusicLower;

        /// <summary>
        /// Both boards send their change event to OnChangeResult, which picks the free-game or
        /// main-game view from m_SGStatus.
        /// </summary>
        private void Awake()
        {
            this.m_WinBoard.Event_HideComplete += this.OnHideWinBoard;
            this.m_WinBoard.Event_ChangeEvent += this.OnChangeResult;
            this.m_OpeningBoard.Event_HideComplete += this.OnHideOpening;
            this.m_OpeningBoard.Event_ChangeEvent += this.OnChangeResult;
        }

        private void OnDestroy()
        {
            this.StopBGM();
            this.m_WheelManager.Event_Finished -= this.OnWheelAllFinished;
            // The wild manager is reached only while G89_GameManager.Instance still exists.
            if (G89_GameManager.Instance != null)
                G89_GameManager.Instance.WildManager.Event_WhenFeatureWheelsAllStopped -= this.OnFeatureWheelsAllStopped;
            this.m_WinBoard.Event_HideComplete -= this.OnHideWinBoard;
            this.m_WinBoard.Event_ChangeEvent -= this.OnChangeResult;
            this.m_OpeningBoard.Event_HideComplete -= this.OnHideOpening;
            this.m_OpeningBoard.Event_ChangeEvent -= this.OnChangeResult;
        }

        // When getting fever command
        public override void EnterSpecialGameOpening(JSON JsonData)
        {
            this.IsExecuting = true;
            this.SendFeverCommand();
        }

        /// <summary>
        /// Restores an interrupted free game: reads the saved state and shows it, then lets the
        /// base class finish recovery.
        /// </summary>
        public override void Recovery(JSON JsonData)
        {
            this.IsExecuting = true;

            // G89
            G89_GameManager.Instance.SceneryCtrl.ShowFreeGameScenery(false);

            // 接收資料
            this.ReceiveRecoveryData(JsonData);

            // 需等特色圖示判定完畢後呼叫, 斷線重連結算特殊遊戲
            this.FinishRecovery();
        }

        /// <summary>
        /// Music starts before the half-second delay that leads to BeforeWheelSpin.
        /// </summary>
        public override void DoProcess()
        {
            // G89
            // 播放音樂
            this.PlayBGM();
            // 多0.5秒理論
            DOVirtual.DelayedCall(0.5f, this.BeforeWheelSpin, false).SetId("G89ProcessTween");
        }

        /// <summary>
        /// At END, the win board appears two seconds after the award. Otherwise the award is reset
        /// and the base class moves on.
        /// </summary>
        public override void DoAfterShowAward()
        {
            // G89
            if (this.m_SGStatus == SpecialGameState.END)
            {
                // 顯示結束
                DOVirtual.DelayedCall(2f, this.ShowWinBoard).SetId("G89ProcessTween");
            }
            else
            {
                this.m_AwardCtrl.Reset();
                this.FinishedDoAfterProcess();
            }
        }

        /// <summary>
        /// INIT starts the opening. PROCESS and END both carry a spin result, and END also carries
        /// the data for going back to the main game. Any other state is ignored.
        /// </summary>
        public override void GetRequest(JSON JsonData)
        {
            this.m_SGStatus = (SpecialGameState)JsonData.ToInt("sg_state");
            switch (this.m_SGStatus)
            {
                case SpecialGameState.INIT:
                    this.ReceiveInitData(JsonData);
                    break;
                case SpecialGameState.PROCESS:
                case SpecialGameState.END:
                    this.ReceiveProcessData(JsonData);
                    break;
            }
        }

        // Receive first game data (ex: spin times)
        private void ReceiveInitData(JSON JsonData)
        {
            // sg_map fields read here: 0 and 1 are the spin counts, 3 the fake wheel data, 5 the
            // result wheels, 4 the feature-wheel flags.
            var jsonSG = JsonData.ToJSON("sg_map");

            // 剩餘 免費遊戲旋轉次數
            this.ParseSpinTimes(jsonSG);
            this.SetFreeGameBar(this.m_CurrentSpinTimes, this.m_TotalSpinTimes);

            // 假輪盤資料
            this.ParseFakeWheelData(jsonSG);

            // 輪帶資料
            this.ParseResultWheelData(jsonSG);

            this.m_FeatureWheelAry = jsonSG.ToArray<bool>("4");

            // Show free game opening
            this.ShowOpening();
        }

        /// <summary>
        /// The server sends no result wheels here. m_NextRusultList is rebuilt from the 5 by 5
        /// symbols now on the wheels.
        /// </summary>
        private void ReceiveRecoveryData(JSON JsonData)
        {
            var jsonSG = JsonData.ToJSON("sg_map");

            // 剩餘 免費遊戲旋轉次數
            this.ParseSpinTimes(jsonSG);

            // 假輪盤資料
            this.ParseFakeWheelData(jsonSG);

            this.m_FeatureWheelAry = jsonSG.ToArray<bool>("4");

            // Entry i holds the five symbol IDs of wheel i, read with GetSymbolByIndex(i, j).
            this.m_NextRusultList = new List<short[]>();
            for (int i = 0; i < 5; ++i)
            {
                var ary = new short[5];
                for (int j = 0; j < 5; ++j)
                {
                    ary[j] = (short)G89_GameManager.Instance.WheelCtrl.GetSymbolByIndex(i, j).m_SymbolInfo.SymbolID;
                }
                this.m_NextRusultList.Add(ary);
            }

            // Show free game result
            this.ShowFreeGameResultData();
        }

        // Receive process data, include normal data, maybe got end data
        private void ReceiveProcessData(JSON JsonData)
        {
            var jsonSG = JsonData.ToJSON("sg_map");

            // 剩餘 免費遊戲旋轉次數
            this.ParseSpinTimes(jsonSG);

            // 輪帶資料
            var resultData = MainGameHostEx.MonoRef.ParseWheelResultData(jsonSG.ToJSON("2"));
            this.m_FeatureWheelAry = jsonSG.ToArray<bool>("4");

            // The wild manager gets this spin's flags from key 4 now. At END, m_FeatureWheelAry is
            // then replaced by key 6, which ShowMainGameResultData applies later.
            G89_GameManager.Instance.WildManager.SetResultList(resultData.ResultAry, this.m_FeatureWheelAry);

            // 獲獎金額
            double awardValue = JsonData.ToDouble("this_win_amount");
            this.m_TotalWinValue = JsonData.ToDouble("total_win_amount");
            this.m_WinType = (WinType)JsonData.ToInt("win_type");

            if (this.m_SGStatus == SpecialGameState.END)
            {
                // 假輪盤資料
                this.ParseFakeWheelData(jsonSG);

                // 輪帶資料
                this.ParseResultWheelData(jsonSG);

                this.m_FeatureWheelAry = jsonSG.ToArray<bool>("6");
            }

            // The award controller and the wheel manager get the same one-item list. The wheel
            // manager's finish event later leads to OnWheelAllFinished.
            var list = new List<WheelBlockResultArgs>();
            list.Add(resultData);
            this.m_AwardCtrl.Init(awardValue, this.m_TotalWinValue, this.m_WinType, list);
            this.m_WheelManager.SpinRequest(list);

            G89_GameManager.Instance.WildManager.CheckIsAllFeature(false);
        }

        private void ParseSpinTimes(JSON SgJsonData)
        {
            this.m_CurrentSpinTimes = SgJsonData.ToInt("0");
            this.m_TotalSpinTimes = SgJsonData.ToInt("1");
        }

        /// <summary>
        /// CurrentTimes is the remaining count, so the bar shows the spin number. With total 10, 10
        /// remaining shows 1, and 3 remaining shows 8.
        /// </summary>
        protected override void SetFreeGameBar(int CurrentTimes, int TotalTimes)
        {
            int times = TotalTimes - CurrentTimes + 1;
            base.SetFreeGameBar(times, TotalTimes);
        }

        /// <summary>
        /// Reuses one list and reads keys "0" up to the field count minus one, skipping missing
        /// keys. With fields 0, 1 and 3, only wheels 0 and 1 are read.
        /// </summary>
        private void ParseFakeWheelData(JSON SgJsonData)
        {
            // 假輪盤資料
            var jsonFakeWheel = SgJsonData.ToJSON("3");

            if (this.m_FakeWheelDataAry == null)
            {
                this.m_FakeWheelDataAry = new List<short[]>();
            }
            this.m_FakeWheelDataAry.Clear();

            for (int i = 0, imax = jsonFakeWheel.fields.Count; i < imax; ++i)
            {
                string key = string.Empty + i;
                if (jsonFakeWheel.fields.ContainsKey(key))
                {
                    short[] wheel = jsonFakeWheel.ToArray<short>(key);
                    this.m_FakeWheelDataAry.Add(wheel);
                }
            }
        }

        /// <summary>
        /// Uses the same key scheme as ParseFakeWheelData, but reads key 5 into m_NextRusultList.
        /// </summary>
        private void ParseResultWheelData(JSON SgJsonData)
        {
            var jsonWheelData = SgJsonData.ToJSON("5");

            if (this.m_NextRusultList == null)
            {
                this.m_NextRusultList = new List<short[]>();
            }
            this.m_NextRusultList.Clear();

            for (int i = 0, imax = jsonWheelData.fields.Count; i < imax; ++i)
            {
                string key = string.Empty + i;
                if (jsonWheelData.fields.ContainsKey(key))
                {
                    short[] ary = jsonWheelData.ToArray<short>(key);
                    this.m_NextRusultList.Add(ary);
                }
            }
        }

        private void ShowOpening()
        {
            // G89
            this.m_OpeningBoard.SetSpineBoard(this.m_TotalSpinTimes);
        }

        private void AfterShowOpening()
        {
            // G89
            G89_GameManager.Instance.SceneryCtrl.ShowFreeGameScenery(true);

            this.FinishEnterGameOpening();
        }

        /// <summary>
        /// Runs 0.5 s into DoProcess. Removing before adding keeps exactly one subscription however
        /// often this runs. When the feature wheels stop, WheelSpin follows.
        /// </summary>
        private void BeforeWheelSpin()
        {
            this.m_AwardCtrl.Reset();
            // add event
            G89_GameManager.Instance.WildManager.Event_WhenFeatureWheelsAllStopped -= this.OnFeatureWheelsAllStopped;
            G89_GameManager.Instance.WildManager.Event_WhenFeatureWheelsAllStopped += this.OnFeatureWheelsAllStopped;

            G89_GameManager.Instance.WildManager.CheckIsFeatureTime();
            G89_GameManager.Instance.WildManager.ChangeLightFrames();
            G89_GameManager.Instance.WildManager.RotateFeatureWheel();

            this.SetFreeGameBar(this.m_CurrentSpinTimes, this.m_TotalSpinTimes);
        }
        /// <summary>
        /// Uses the same remove-then-add guard for the reel finish event, then rotates the reels
        /// and sends the fever command.
        /// </summary>
        private void WheelSpin()
        {
            // add event
            this.m_WheelManager.Event_Finished -= this.OnWheelAllFinished;
            this.m_WheelManager.Event_Finished += this.OnWheelAllFinished;

            // G89
            G89_GameManager.Instance.WildManager.RotateFreeGameWheels();
            this.SendFeverCommand();
        }

        private void AfterWheelsAllStopped()
        {
            this.FinishedToShowAward();
        }

        private void ShowWinBoard()
        {
            // G89
            // 關音樂
            this.StopBGM();

            this.m_AwardCtrl.Reset();
            // The win board shows the total win, and its hide event leads to FinishSpecialGame.
            this.m_WinBoard.ShowBoard(this.m_TotalWinValue);
        }

        private void AfterHideWinBoard()
        {
            // G89
            // 遊戲結束
            this.FinishSpecialGame();
        }

        /// <summary>
        /// Called at END from the win board's change event. Puts the main-game result back with the
        /// key 6 flags. If a feature is then active, it also reapplies the current bet's saved
        /// snapshot from the data manager.
        /// </summary>
        private void ShowMainGameResultData()
        {
            // G89
            G89_GameManager.Instance.SymbolShowCtrl.ClearAllPrefab();
            G89_GameManager.Instance.WildManager.HideLightFrames();
            G89_GameManager.Instance.WheelCtrl.SetWheelData(this.m_FakeWheelDataAry, this.m_NextRusultList);
            G89_GameManager.Instance.WildManager.SetResultList(this.m_NextRusultList, this.m_FeatureWheelAry);
            G89_GameManager.Instance.WildManager.CheckIsFeatureTime();
            if (G89_GameManager.Instance.WildManager.GetIsFeatureNow())
            {
                G89_GameManager.Instance.WildManager.ShowFeatureHeader(2);
                G89_GameManager.Instance.DataManager.ShowCurrentBetDataWhenItemUsed();
            }
            else
            {
                G89_GameManager.Instance.SceneryCtrl.ShowMainGameScenery();
            }
            G89_GameManager.Instance.SymbolShowCtrl.CreateAllShowingSymbolsOffclipping();
        }

        /// <summary>
        /// Shows the next result and feature flags with free-game light frames, both between spins
        /// and on recovery.
        /// </summary>
        private void ShowFreeGameResultData()
        {
            // G89
            G89_GameManager.Instance.SymbolShowCtrl.ScatterBGAllHide(false);
            G89_GameManager.Instance.SymbolShowCtrl.ClearAllPrefab();
            G89_GameManager.Instance.WheelCtrl.SetWheelData(this.m_FakeWheelDataAry, this.m_NextRusultList);
            G89_GameManager.Instance.WildManager.HideFeatureHeader(false);
            G89_GameManager.Instance.WildManager.SetResultList(this.m_NextRusultList, this.m_FeatureWheelAry);
            G89_GameManager.Instance.WildManager.CheckIsFeatureTime();
            G89_GameManager.Instance.WildManager.ChangeLightFrames();
        }

        // Event
        private void OnFeatureWheelsAllStopped()
        {
            // The handler unsubscribes itself, so the feature wheels stopping again starts no reel
            // spin until BeforeWheelSpin subscribes once more.
            G89_GameManager.Instance.WildManager.Event_WhenFeatureWheelsAllStopped -= this.OnFeatureWheelsAllStopped;
            // When last feature wheel anima has done, start next spin
            this.WheelSpin();
        }

        private void OnWheelAllFinished()
        {
            // Also one-shot. WheelSpin re-adds it before each reel spin.
            this.m_WheelManager.Event_Finished -= this.OnWheelAllFinished;
            this.AfterWheelsAllStopped();
        }

        private void OnChangeResult()
        {
            if (this.m_SGStatus == SpecialGameState.END)
            {
                this.ShowMainGameResultData();
            }
            else
            {
                this.ShowFreeGameResultData();
            }
        }

        private void OnHideOpening()
        {
            this.AfterShowOpening();
        }

        private void OnHideWinBoard()
        {
            this.AfterHideWinBoard();
        }

        /// <summary>
        /// The first call starts the loop, hooks both bingo events to lower it, and pauses the
        /// main-game music. Later calls only bring a lowered track back to full over 0.25 s.
        /// </summary>
        private void PlayBGM()
        {
            if (this.m_Music == null)
            {
                this.m_IsMusicLower = false;
                this.m_Music = SlotAudioManager.Instance.PlayLoop("sg_music");
                // add event tween when bingo effect will be showed
                AwardControllerEx.s_StartShowBingoEvent += this.OnTweenBGMLower;
                AwardControllerEx.s_BeforeDoBingoAlarm += this.OnTweenBGMLower;
                MainGameHostEx.MonoRef.SetMainGameBGMPause(0.5f);
            }
            else if (this.m_Music.volume < 1.0f)
            {
                this.TweenBGMHigher(0.25f);
            }
        }

        /// <summary>
        /// Fades to 0.01 over 0.25 s, then stops the source and clears m_Music, so the next PlayBGM
        /// starts a fresh one.
        /// </summary>
        private void StopBGM()
        {
            AwardControllerEx.s_StartShowBingoEvent -= this.OnTweenBGMLower;
            AwardControllerEx.s_BeforeDoBingoAlarm -= this.OnTweenBGMLower;

            if (SlotAudioManager.Instance != null && this.m_Music != null)
            {
                SlotAudioManager.Instance.VolumeMoveTowards(this.m_Music, this.m_Music.volume, 0.01f, 0.25f, 
                () =>
                {
                    SlotAudioManager.Instance.Stop(this.m_Music);
                    this.m_Music = null;
                });
            }
        }

        private void SetBGMLower()
        {
            if (this.m_Music != null)
            {
                this.m_IsMusicLower = true;
                this.m_Music.volume = 0.2f;
            }
        }

        private void OnTweenBGMLower()
        {
            this.TweenBGMLower();
        }

        /// <summary>
        /// By default fades to silence over 0.5 s. It marks the music lowered so TweenBGMHigher
        /// will act.
        /// </summary>
        public void TweenBGMLower(float VolumeValue = 0f, float TweenTime = 0.5f)
        {
            if (this.m_Music != null)
            {
                this.m_IsMusicLower = true;
                SlotAudioManager.Instance.VolumeMoveTowards(this.m_Music, this.m_Music.volume, VolumeValue, TweenTime, null);
            }
        }

        /// <summary>
        /// Acts only after a lowering, fading back to full volume.
        /// </summary>
        public void TweenBGMHigher(float TweenTime = 0.5f)
        {
            if (this.m_Music != null && this.m_IsMusicLower)
            {
                this.m_IsMusicLower = false;
                SlotAudioManager.Instance.VolumeMoveTowards(this.m_Music, this.m_Music.volume, 1.0f, TweenTime, null);
            }
        }
    }
}
