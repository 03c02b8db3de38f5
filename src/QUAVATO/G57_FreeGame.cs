/*
 * Runs the free-game round: it switches the scene from the main-game layout to the free-game
 * layout, plays one spin per server reply, and then switches back. GetRequest routes each reply by
 * sg_state. INIT loads the reel strips, PROCESS drives one spin and its award, and END stores what
 * the main game needs afterwards. The rest is chained through callbacks and DOTween delayed calls
 * that share one id. A Spine event brings the wolf in, the opening ends after two finish signals,
 * a wheel stop triggers the wolf's blow, and the award step leads into the exit transition and
 * DoEnd.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Spine;
using DG.Tweening;
using QUAVATO.SlotGameEx;

namespace QUAVATO
{
    public class G57_FreeGame : SpecialGameBase
    {
        [SerializeField]
        private SkeletonAnimation m_BackgroundSpineAni;
        [SerializeField]
        private Animator m_EnterChangeWheelAni;
        [SerializeField]
        private Animator m_ExitChangeWheelAni;
        [SerializeField]
        private GameObject m_GameRoot;

        [SerializeField]
        private G57_WolfFeature m_Wolf;
        [SerializeField]
        private G57_PigCollectCtrl m_PigCollectCtrl;

        [SerializeField]
        WheelsBlockManagerEx m_WheelManager;
        [SerializeField]
        WheelBlockControllerEx m_WheelCtrl;
        [SerializeField]
        AwardControllerEx m_AwardCtrl;

        /// <summary>
        /// Holds the last sg_state received, or RECOVERY / NO_SG set locally; DoProcess,
        /// CheckFinishDoAfterProcess and OnWolfEnterAniComplelte branch on it.
        /// </summary>
        private SlotGameEx.SpecialGameState m_Status;
        /// <summary>
        /// Set when DoProcess could not send its command because m_Status was zero; RecieveInit
        /// sends the command once the reel data are in place.
        /// </summary>
        private bool m_IsNotSendProcessCmd;
        private bool m_IsShowAward;
        /// <summary>
        /// Set from sg_map key "11" in ParseWheelResult. While true, CheckFinishDoAfterProcess
        /// stays in the free game even on END. DoProcess clears it before each request.
        /// </summary>
        private bool m_IsEnterFeatureGame;
        /// <summary>
        /// Set once key "0" reaches zero; DoProcess then sends the next command without spinning.
        /// Only Reset clears it.
        /// </summary>
        private bool m_IsFinalFG = false;

        private int m_EnterShowFinishCount;
        private int m_CurrentTimes;
        private int m_TotalTimes;

        private Vector3 m_OriginScale;
        /// <summary>
        /// Main-game data built by RecieveEnd and used by DoEnd; while null, DoEnd does nothing.
        /// </summary>
        private JSON m_NextMGData;

        private const int c_EnterShowFinishedMaxCount = 2;
        private const string c_DelayCallTweenKey = "FGDelayCall";

        void Start()
        {
            Init();
        }

        /// <summary>
        /// Removes the handlers added in Init, WheelSpin and PlayBGM, and kills any pending delayed
        /// call by its shared id so none of them runs after destruction.
        /// </summary>
        private void OnDestroy()
        {
            m_WheelManager.Event_Finished -= OnWheelsStopComplete;
            m_BackgroundSpineAni.state.Event -= OnBackgroundAniWolfEvent;
            AwardControllerEx.s_StartShowBingoEvent -= TweenBGMLower;

            if (DOTween.IsTweening(c_DelayCallTweenKey))
            {
                DOTween.Kill(c_DelayCallTweenKey);
            }
        }

        /// <summary>
        /// Hooks the Spine event that brings the wolf in, and hides the background and both
        /// wheel-change animators until a round starts.
        /// </summary>
        private void Init()
        {
            m_BackgroundSpineAni.state.Event += OnBackgroundAniWolfEvent;

            m_BackgroundSpineAni.gameObject.SetActive(false);
            m_EnterChangeWheelAni.gameObject.SetActive(false);
            m_ExitChangeWheelAni.gameObject.SetActive(false);

            m_Wolf.Init();
        }

        /// <summary>
        /// Resumes a free game in progress. The layout is set instantly, and the RECOVERY status
        /// makes the wolf's arrival call FinishRecovery instead of counting toward the opening. The
        /// bar shows spins already played: key "0" = 7 and key "1" = 10 gives 3 of 10.
        /// </summary>
        public override void Recovery(JSON JsonData)
        {
            Reset();
            m_AwardCtrl.Reset();
            m_Status = SlotGameEx.SpecialGameState.RECOVERY;

            SetGameRootFGSize();
            PlayBGM();

            JSON SGMapJson = JsonData.ToJSON("sg_map");
            m_PigCollectCtrl.RecoverFreeGame();
            m_Wolf.CheckWolfSymbol();
            ParseSpinTimesData(SGMapJson);
            SetFreeGameBar(m_TotalTimes - m_CurrentTimes, m_TotalTimes);

            // When key "11" is true, the kill feature is re-registered for recovery and the
            // process status skips ahead to DoAfterShowAward.
            bool IsEnterFeatureGame = SGMapJson.ToBoolean("11");
            if (IsEnterFeatureGame)
            {
                SetKillFeatureRecovery(SGMapJson, (int)SlotGameEx.SpecialGame.KillFeature);
                NowFeverProcessStatus = SpecialGameAgent.SGProcessStatus.DoAfterShowAward;
            }
        }

        /// <summary>
        /// Starts a fresh free game from the main game. It clears per-round state and the pig
        /// board, and starts the BGM at reduced volume. The opening signal count restarts at zero
        /// before ShowFGBackground plays the transition.
        /// </summary>
        public override void EnterSpecialGameOpening(JSON JsonData)
        {
            Reset();
            m_AwardCtrl.Reset();
            m_WheelCtrl.HideOverFrameSymbol();
            m_Status = SlotGameEx.SpecialGameState.NO_SG;
            m_EnterShowFinishCount = 0;

            m_PigCollectCtrl.Clear();
            PlayBGM();
            SetBGMLower();
            ShowFGBackground();
        }

        /// <summary>
        /// Resets the per-round flags shared by Recovery and EnterSpecialGameOpening, and gives the
        /// host a 0.5 s delay for the return from this special game to the main game.
        /// </summary>
        private void Reset()
        {
            IsExecuting = true;
            m_IsFinalFG = false;
            m_IsNotSendProcessCmd = false;
            m_IsShowAward = false;
            m_NextMGData = null;
            MainGameHostEx.MonoRef.SetSGtoMGDelayTime(.500f);
        }

        /// <summary>
        /// After END this only finishes the post-award step. Otherwise the reels start spinning
        /// before the reply arrives; ParseWheelResult later passes the result to
        /// m_WheelManager.SpinRequest. A zero status defers the command to RecieveInit.
        /// </summary>
        public override void DoProcess()
        {
            m_AwardCtrl.Reset();

            if (m_Status == SlotGameEx.SpecialGameState.END)
            {
                FinishedDoAfterProcess();
            }
            else
            {
                if (!m_IsFinalFG)
                {
                    WheelSpin();
                }

                m_IsEnterFeatureGame = false;

                if (m_Status != 0)
                {
                    SendFeverCommand(null);
                }
                else
                {
                    m_IsNotSendProcessCmd = true;
                }
            }
        }

        /// <summary>
        /// Values other than INIT, PROCESS and END are stored in m_Status but trigger no handler.
        /// </summary>
        public override void GetRequest(JSON JsonData)
        {
            m_Status = (SlotGameEx.SpecialGameState)JsonData.ToInt("sg_state");

            switch (m_Status)
            {
                case SlotGameEx.SpecialGameState.INIT:
                    RecieveInit(JsonData);
                    break;
                case SlotGameEx.SpecialGameState.PROCESS:
                    RecieveProcess(JsonData);
                    break;
                case SlotGameEx.SpecialGameState.END:
                    RecieveEnd(JsonData);
                    break;
            }
        }

        /// <summary>
        /// With a win the check runs at once; with no win it first waits 0.6 s.
        /// </summary>
        public override void DoAfterShowAward()
        {
            if (m_IsShowAward)
            {
                CheckFinishDoAfterProcess();
            }
            else
            {
                DOVirtual.DelayedCall(.6f, CheckFinishDoAfterProcess, true).SetId(c_DelayCallTweenKey);
            }
        }

        /// <summary>
        /// Leaves the free game only on END with no kill feature pending. The BGM is turned down,
        /// the wolf leaves and hides, and 0.5 s later ShowMGBackground starts the exit. Every other
        /// case ends the post-award step and waits for the next DoProcess.
        /// </summary>
        private void CheckFinishDoAfterProcess()
        {
            if (m_Status == SlotGameEx.SpecialGameState.END && !m_IsEnterFeatureGame)
            {
                TweenBGMLower();
                m_Wolf.Leave(() =>
                {
                    m_Wolf.Hide();
                    DOVirtual.DelayedCall(.500f, ShowMGBackground, true).SetId(c_DelayCallTweenKey);
                });
            }
            else
            {
                FinishedDoAfterProcess();
            }
        }

        /// <summary>
        /// Runs one fixed time step after ShowMGForeground and replays the main-game result saved
        /// by RecieveEnd. It restores the pig board from keys "3" and "4" and asks the agent to
        /// show the award back in the main game. It then loads wheel result "9" onto the reels,
        /// prepares the award from "10" and triggers the exit animator's "Out".
        /// </summary>
        private void DoEnd()
        {
            if (m_NextMGData != null)
            {
                SetKillFeatureRecovery(m_NextMGData, (int)SlotGameEx.SpecialGame.FreeGame);
                MainGameHostEx.MonoRef.GetSpecialGameAgent.SetNeedBackToMGToShowAward();

                SlotGameEx.WheelBlockResultArgs BlockResult = MainGameHostEx.MonoRef.ParseWheelResultData(m_NextMGData.ToJSON("9"));
                List<WheelBlockResultArgs> BlockResults = new List<SlotGameEx.WheelBlockResultArgs>();
                BlockResults.Add(BlockResult);

                JSON AwardJson = m_NextMGData.ToJSON("10");
                int win_type = AwardJson.ToInt("win_type");
                SlotGameEx.WinType winType = (SlotGameEx.WinType)win_type;

                m_AwardCtrl.Init(
                    AwardJson.ToDouble("this_win_amount"),
                    AwardJson.ToDouble("total_win_amount"),
                    winType,
                    BlockResults,
                    null, 2f);

                m_WheelCtrl.SetWheelData(null, BlockResult.ResultAry);
                m_ExitChangeWheelAni.SetTrigger("Out");
            }
        }

        /// <summary>
        /// Animated entry. The background plays MainToFree, whose WolfComing event later brings the
        /// wolf in, while the pig board and the entry wheel-change animator play their entries and
        /// the root shrinks over 1.5 s.
        /// </summary>
        public void ShowFGBackground()
        {
            m_BackgroundSpineAni.gameObject.SetActive(true);
            m_BackgroundSpineAni.state.SetAnimation(0, "MainToFree", false);
            m_BackgroundSpineAni.timeScale = 1f;

            m_PigCollectCtrl.EnterFreeGame();

            m_EnterChangeWheelAni.gameObject.SetActive(true);
            m_EnterChangeWheelAni.Play("Enter", 0);

            TweenGameRootFGSize();
            PlayTurnToFreeAudio();
        }

        /// <summary>
        /// Scale is saved before tweening so ShowMGForeground can restore it. SetGameRootFGSize
        /// applies the same end position and scale instantly, so both places must keep the same
        /// values.
        /// </summary>
        private void TweenGameRootFGSize()
        {
            m_OriginScale = m_GameRoot.transform.localScale;
            m_GameRoot.transform.DOLocalMove(new Vector3(42.5f, -40f), 1.5f).SetEase(Ease.OutCubic);
            m_GameRoot.transform.DOScale(new Vector3(0.8f, 0.8f, 0.8f), 1.5f).SetEase(Ease.OutCubic);
        }

        private void SetGameRootFGSize()
        {
            m_OriginScale = m_GameRoot.transform.localScale;
            m_GameRoot.transform.localPosition = new Vector3(42.5f, -40f);
            m_GameRoot.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            m_BackgroundSpineAni.gameObject.SetActive(true);
            // Starting MainToFree at 1.96 s puts the background at a later point of the transition
            // instead of replaying it; the wolf is then brought in directly.
            TrackEntry track = m_BackgroundSpineAni.state.SetAnimation(0, "MainToFree", false);
            m_BackgroundSpineAni.timeScale = 1f;
            track.TrackTime = 1.96f;

            m_Wolf.Coming(OnWolfEnterAniComplelte);
        }

        /// <summary>
        /// Starts the exit wheel-change animation and turns the BGM down while the turn-to-main
        /// sound plays.
        /// </summary>
        public void ShowMGBackground()
        {
            m_ExitChangeWheelAni.gameObject.SetActive(true);
            m_ExitChangeWheelAni.Play("Enter", 0);

            BeforeStopTweenBGMLower();
            PlayTurnToMainAudio();
        }

        /// <summary>
        /// FreeToMain at 10× speed quickly returns the background, the root goes back to (0, 0) at
        /// the saved scale, and DoEnd waits one fixed time step.
        /// </summary>
        public void ShowMGForeground()
        {
            m_BackgroundSpineAni.state.SetAnimation(0, "FreeToMain", false);
            m_BackgroundSpineAni.timeScale = 10f;

            m_PigCollectCtrl.ExitFreeGame();

            m_GameRoot.transform.localPosition = new Vector3(0, 0);
            m_GameRoot.transform.localScale = m_OriginScale;

            DOVirtual.DelayedCall(Time.fixedDeltaTime, DoEnd, true).SetId(c_DelayCallTweenKey);
        }

        /// <summary>
        /// Sends the command whose INIT reply fills the free-game reels.
        /// </summary>
        public void FinishEnterStrawAni()
        {
            SendFeverCommand(null);
        }

        /// <summary>
        /// Gives one of the two finish signals that end the opening.
        /// </summary>
        public void FinishOutStrawAni()
        {
            CallFinishedEnterShow();
        }

        /// <summary>
        /// Stops the free-game BGM, which also removes its bingo hook, and hands control back
        /// through FinishSpecialGame.
        /// </summary>
        public void FinishedRevertMG()
        {
            StopBGM();
            FinishSpecialGame();
        }

        private void OnBackgroundAniWolfEvent(TrackEntry trackEntry, Spine.Event e)
        {
            if (e.Data.Name == "WolfComing")
            {
                m_Wolf.Coming(OnWolfEnterAniComplelte);
            }
        }

        /// <summary>
        /// The wolf idles after arriving. In a fresh round this counts as an opening signal; during
        /// recovery it ends recovery.
        /// </summary>
        private void OnWolfEnterAniComplelte()
        {
            m_Wolf.Stay();

            if (m_Status != SlotGameEx.SpecialGameState.RECOVERY)
            {
                CallFinishedEnterShow();
            }
            else
            {
                FinishRecovery();
            }
        }

        /// <summary>
        /// Example: the wolf arriving makes the count 1 and FinishOutStrawAni makes it 2, which
        /// meets the maximum of 2, so FinishEnterGameOpening is scheduled 0.75 s later.
        /// </summary>
        private void CallFinishedEnterShow()
        {
            m_EnterShowFinishCount++;
            if (m_EnterShowFinishCount >= c_EnterShowFinishedMaxCount)
            {
                DOVirtual.DelayedCall(.75f, FinishEnterGameOpening, true).SetId(c_DelayCallTweenKey);
            }
        }

        /// <summary>
        /// Reel arrays sit under sg_map key "12" with keys "0", "1", "2" and so on, read in order.
        /// SpinIndex only advances on a key that exists, so arrays after a missing key are skipped.
        /// The loop runs at most fields.Count times.
        /// </summary>
        private void RecieveInit(JSON JsonData)
        {
            JSON SGMapJson = JsonData.ToJSON("sg_map");

            ParseSpinTimesData(SGMapJson);
            JSON ResultJson = SGMapJson.ToJSON("12");

            int SpinIndex = 0;
            List<short[]> Results = new List<short[]>();
            for (int i = 0, max = ResultJson.fields.Count; i < max; i++)
            {
                string SpinKey = String.Empty + SpinIndex;
                if (ResultJson.fields.ContainsKey(SpinKey))
                {
                    short[] BlockResult = ResultJson.ToArray<short>(SpinKey);
                    Results.Add(BlockResult);
                    SpinIndex++;
                }
            }

            m_WheelCtrl.SetWheelData(null, Results);
            m_EnterChangeWheelAni.SetTrigger("Out");

            if (m_IsNotSendProcessCmd)
            {
                SendFeverCommand(null);
            }
        }

        private void RecieveProcess(JSON JsonData)
        {
            ParseWheelResult(JsonData);
        }

        /// <summary>
        /// Keeps only what DoEnd needs. That is sg_map keys "3", "4", "8" and wheel result "9",
        /// plus the win amounts and win type under "10". It then moves on to the award step.
        /// </summary>
        private void RecieveEnd(JSON JsonData)
        {
            JSON SGMapJson = JsonData.ToJSON("sg_map");

            m_NextMGData = new JSON();
            m_NextMGData["3"] = SGMapJson.ToInt("3");
            m_NextMGData["4"] = SGMapJson.ToInt("4");
            m_NextMGData["8"] = SGMapJson.ToInt("8");
            m_NextMGData["9"] = SGMapJson.ToJSON("9");

            JSON AwardJson = new JSON();
            AwardJson["this_win_amount"] = JsonData.ToDouble("this_win_amount");
            AwardJson["total_win_amount"] = JsonData.ToDouble("total_win_amount");
            AwardJson["win_type"] = JsonData.ToInt("win_type");
            m_NextMGData["10"] = AwardJson;

            FinishedToShowAward();
        }

        /// <summary>
        /// Handles one spin. It parses wheel result "7", prepares the award, updates the spin
        /// counts and lets the wolf prepare from the same result. When key "11" is true it queues a
        /// kill-feature INIT request. Only then does it pass the result to the wheel manager.
        /// </summary>
        private void ParseWheelResult(JSON JsonData)
        {
            JSON SGMapJson = JsonData.ToJSON("sg_map");
            SlotGameEx.WheelBlockResultArgs BlockResult = MainGameHostEx.MonoRef.ParseWheelResultData(SGMapJson.ToJSON("7"));

            List<WheelBlockResultArgs> BlockResults = new List<SlotGameEx.WheelBlockResultArgs>();
            BlockResults.Add(BlockResult);

            m_IsShowAward = false;
            long Award = JsonData.ToInt64("total_win_amount");
            long ThisAward = JsonData.ToInt64("this_win_amount");
            int WinType = JsonData.ToInt("win_type");
            SlotGameEx.WinType winType = (SlotGameEx.WinType)WinType;

            m_IsShowAward = (winType != SlotGameEx.WinType.NoWin);

            MainGameHostEx.MonoRef.GetAwardController.Init(
                ThisAward,
                Award,
                winType,
                BlockResults,
                null, 2f);

            ParseSpinTimesData(SGMapJson);

            m_Wolf.PrepareBlow(SGMapJson, BlockResult);

            if (SGMapJson.fields.ContainsKey("11"))
            {
                m_IsEnterFeatureGame = SGMapJson.ToBoolean("11");
                if (m_IsEnterFeatureGame)
                {
                    SlotGameEx.GameStatusArgs SG = new SlotGameEx.GameStatusArgs();
                    SG.SGState = SlotGameEx.SpecialGameState.INIT;
                    SG.SpecialGameID = (int)SlotGameEx.SpecialGame.KillFeature;
                    SG.SpecialGameJsonData = null;
                    MainGameHostEx.MonoRef.GetSpecialGameAgent.SetRequest(SG);
                }
            }

            m_WheelManager.SpinRequest(BlockResult);
        }

        /// <summary>
        /// Key "1" is the total; key "0" reaching zero marks the final spin.
        /// </summary>
        private void ParseSpinTimesData(JSON mapJson)
        {
            m_CurrentTimes = mapJson.ToInt("0");
            m_TotalTimes = mapJson.ToInt("1");

            if (m_CurrentTimes == 0)
            {
                m_IsFinalFG = true;
            }
        }

        /// <summary>
        /// Runs at spin start using counts from the previous reply, so "0" = 7 with "1" = 10 shows
        /// 4 of 10.
        /// </summary>
        private void ShowSpinTimes()
        {
            SetFreeGameBar(m_TotalTimes - m_CurrentTimes + 1, m_TotalTimes);
        }

        /// <summary>
        /// Removing the handler before adding it keeps repeated spins from stacking subscriptions;
        /// OnWheelsStopComplete removes it again on the first stop.
        /// </summary>
        private void WheelSpin()
        {
            TweenBGMHigher();

            m_WheelManager.Event_Finished -= OnWheelsStopComplete;
            m_WheelManager.Event_Finished += OnWheelsStopComplete;
            m_WheelManager.Spin(null);
            ShowSpinTimes();
        }

        private void OnWheelsStopComplete()
        {
            m_WheelManager.Event_Finished -= OnWheelsStopComplete;
            m_Wolf.Blow(() =>
            {
                FinishedToShowAward();
            });
        }

        /// <summary>
        /// If the agent does not yet hold special game SGID, a RECOVERY entry carrying keys "3" and
        /// "4" is registered. Otherwise the pig board is restored directly from those two values.
        /// </summary>
        private void SetKillFeatureRecovery(JSON JsonData, int SGID)
        {
            bool IsAlreadyExist = MainGameHostEx.MonoRef.GetSpecialGameAgent.CheckSpecialGameIsExist(SGID);

            if (!IsAlreadyExist)
            {
                SlotGameEx.GameStatusArgs SG = new SlotGameEx.GameStatusArgs();
                SG.SGState = SlotGameEx.SpecialGameState.RECOVERY;
                SG.SpecialGameID = SGID;
                SG.SpecialGameJsonData = new JSON();

                JSON SGMapJson = new JSON();
                SGMapJson["3"] = JsonData.ToInt("3");
                SGMapJson["4"] = JsonData.ToInt("4");
                SG.SpecialGameJsonData["sg_map"] = SGMapJson;
                MainGameHostEx.MonoRef.GetSpecialGameAgent.SetRecovery(SG);
            }
            else
            {
                m_PigCollectCtrl.Recovery(JsonData.ToInt("3"), JsonData.ToInt("4"));
            }
        }

        #region BGM / AudioMethod

        private AudioSource m_Music;
        /// <summary>
        /// True while the BGM is turned down; TweenBGMHigher only ramps back up when it is set.
        /// </summary>
        private bool m_IsMusicLower = false;

        /// <summary>
        /// Pauses the main-game BGM, starts the loop and hooks TweenBGMLower to the global bingo
        /// event; StopBGM and OnDestroy unhook it.
        /// </summary>
        private void PlayBGM()
        {
            MainGameHostEx.MonoRef.SetMainGameBGMPause(.5f);

            m_IsMusicLower = false;
            m_Music = SlotAudioManager.Instance.PlayLoop("08_FreeGame_BGM");
            AwardControllerEx.s_StartShowBingoEvent += TweenBGMLower;
        }

        private void SetBGMLower()
        {
            if (m_Music != null)
            {
                m_IsMusicLower = true;
                m_Music.volume = 0.2f;
            }
        }

        private void TweenBGMLower()
        {
            m_IsMusicLower = true;
            SlotAudioManager.Instance.VolumeMoveTowards(m_Music, 1f, 0f, .500f, null);
        }

        /// <summary>
        /// Clears the flag whether or not a ramp was started.
        /// </summary>
        private void TweenBGMHigher()
        {
            if (m_IsMusicLower)
            {
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, 0f, 1f, .500f, null);
            }
            m_IsMusicLower = false;
        }

        private void BeforeStopTweenBGMLower()
        {
            SlotAudioManager.Instance.VolumeMoveTowards(m_Music, 1f, 0.01f, .3f, null);
        }

        private void StopBGM()
        {
            AwardControllerEx.s_StartShowBingoEvent -= TweenBGMLower;

            SlotAudioManager.Instance.Stop(m_Music);
            m_Music = null;
        }

        //彩虹2倍連線
        public void PlayWinX2CollectedMusicAudio()
        {
            SlotAudioManager.Instance.Stop(m_Music);
            m_Music = SlotAudioManager.Instance.PlayLoop("10_Collect_cycle");
        }

        /// <summary>
        /// Swaps back only when the collect loop started by PlayWinX2CollectedMusicAudio is
        /// playing.
        /// </summary>
        public void RevertPlayFreeGameAudio()
        {
            if (null != m_Music && m_Music.clip.name == "10_Collect_cycle")
            {
                SlotAudioManager.Instance.Stop(m_Music);
                m_Music = SlotAudioManager.Instance.PlayLoop("08_FreeGame_BGM");
            }
        }

        private void PlayTurnToFreeAudio()
        {
            SlotAudioManager.Instance.PlayOnce("18.Free_turn", null, true);
        }

        private void PlayTurnToMainAudio()
        {
            SlotAudioManager.Instance.PlayOnce("24.Free_turn2", null, true);
        }

        #endregion
    }
}
