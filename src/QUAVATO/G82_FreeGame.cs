/*
 * Runs the free-game bonus round, driven by server replies. GetRequest routes each reply by its
 * sg_state, and the Receive methods fill spin counters, wheel strips, feature-wild totals, the
 * grand jackpot amount and award data. DoProcess then spins the wheels. When every wheel stops, a
 * 0.75 s delay either plays the grand-jackpot sequence or goes straight to award showing. After
 * that, DoAfterShowAward plays the feature-wild collect effect if the server total grew. On END it
 * shows the total-win board, and that board's finish event switches back to the main-game scene
 * before FinishSG resets state. Every delayed DOTween call shares one id so OnDestroy can kill
 * them, and the audio helpers share the m_Music and m_IsMusicLower state.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using PathologicalGames;

namespace QUAVATO
{
    public class G82_FreeGame : SpecialGameBase
    {
        [Header("Controller")]
        [SerializeField]
        private WheelsBlockManagerEx m_WheelManager;
        [SerializeField]
        private UGUI_WheelBlockControllerEx m_WheelCtrl;
        [SerializeField]
        private AwardControllerEx m_AwardCtrl;
        [SerializeField]
        private InGameJackpotPoolsCtrl m_InGameJackpotCtrl;
        [SerializeField]
        private G82_CollectEffectCtrl m_CollectEffectCtrl;
        [SerializeField]
        private G82_TotalWinCtrl m_TotalWinCtrl;
        [SerializeField]
        private Text m_SingleFeatureAwardText;
        [SerializeField]
        private Text m_TotalFeatureAwardText;

        [Header("Jackpot")]
        [SerializeField]
        private G82_JackpotAwardBoard m_JPAwardBoard;
        [SerializeField]
        private Animator m_FrameParticleEffectAnim;
        [SerializeField]
        private GameObject m_GrandJPSymbolEffectPrefabs;
        [SerializeField]
        private SpawnPool m_EffectPool;
        
        /// <summary>
        /// Last state received in GetRequest; ReceiveProcessData and DoAfterFeatureWildShowed check
        /// it for END to decide whether the round closes.
        /// </summary>
        private SlotGameEx.SpecialGameState m_SGStatus;

        /// <summary>
        /// Read from sg_map key "0"; SetFreeGameBar treats it as spins left, not spins played.
        /// </summary>
        private int m_CurrentSpinTimes;

        private int m_TotalSpinTimes;

        /// <summary>
        /// Comes from top-level total_win_amount, or from sg_map key "8" when the state is END.
        /// </summary>
        private double m_TotalWinValue;
        /// <summary>
        /// Only set on END, from top-level total_win_amount, and handed to the total-win board
        /// together with the feature and round totals.
        /// </summary>
        private double m_TotalFinalWin;

        private SlotGameEx.WinType m_WinType;
        /// <summary>
        /// Kept on END so FinishSG can reload the wheel strips from key "3" after the scene has
        /// changed back.
        /// </summary>
        private JSON m_EndJsonData;

        private DynamicList<Transform> m_EffectList = new DynamicList<Transform>();

        private double m_GrandJackpotAward;

        /// <summary>
        /// Feature-wild total already shown to the player; it is the start value of the next
        /// collect effect.
        /// </summary>
        private double m_FeatureWildLastTotalAward;
        /// <summary>
        /// Latest feature-wild total from the server (key "5"); m_IsNeedFeatureWildShow is decided
        /// by comparing a new value against it.
        /// </summary>
        private double m_FeatureWildTotalAward;

        private bool m_IsNeedFeatureWildShow;

        /// <summary>
        /// Cell coordinates ("x", "y") for the grand-jackpot symbol effects, from sg_map key "9";
        /// null when the key is absent.
        /// </summary>
        private JSON[] m_EffectDataAry;

        /// <summary>
        /// The waits are cached so the coroutine does not allocate a new object at each yield.
        /// </summary>
        private WaitForSeconds m_WaitForHideEffect = new WaitForSeconds(0.5f);
        private WaitForSeconds m_WaitForOneSecond = new WaitForSeconds(1f);
        private WaitForSeconds m_WaitForTwoSecond = new WaitForSeconds(2f);
        private WaitForSeconds m_WaitForDelayShowBoard = new WaitForSeconds(3f);

        /// <summary>
        /// Shared id of every delayed call in this class, so one DOTween.Kill cancels them all.
        /// </summary>
        private const string c_DelayProcessTweenKey = "G88_FreeGameDelayProcessTween";

        /// <summary>
        /// The static AwardControllerEx events would keep calling this destroyed object unless
        /// unsubscribed, and killing the tweens stops delayed callbacks from running after
        /// destruction.
        /// </summary>
        private void OnDestroy()
        {
            AwardControllerEx.s_StartShowBingoEvent -= OnTweenBGMLower;
            AwardControllerEx.s_BeforeDoBingoAlarm -= OnTweenBGMLower;
            m_JPAwardBoard.Event_BoardDisappear -= OnJackpotAwardDisappear;
            m_TotalWinCtrl.Event_Finished -= OnFinalWinBoardHideComplete;
            DOTween.Kill(c_DelayProcessTweenKey, false);
            StopAllCoroutines();
            m_EffectPool.DespawnAll();
        }

        /// <summary>
        /// ChangeGameScene reports whether the fever screen is shown; if it is, OnOpeningShowed
        /// starts music and sends the command once the opening finishes, otherwise both happen at
        /// once.
        /// </summary>
        public override void EnterSpecialGameOpening(JSON JsonData)
        {
            IsExecuting = true;
            InitSpeicalGame();

            bool IsShowFeverScreen = G82_GameManager.MonoRef.SceneChange.ChangeGameScene(
                G82_SceneChange.GameSceneName.FreeGame, true, null, OnOpeningShowed);
            if (!IsShowFeverScreen)
            {
                SendFeverCommand();
                PlayBGM();
            }
        }

        /// <summary>
        /// Restores texts and wheel strips from saved data and changes scene without transition
        /// (false); the opening collect effect is not replayed.
        /// </summary>
        public override void Recovery(JSON JsonData)
        {
            IsExecuting = true;
            InitSpeicalGame();
            ReceiveRecoveryData(JsonData);

            G82_GameManager.MonoRef.SceneChange.ChangeGameScene(
                G82_SceneChange.GameSceneName.FreeGame, false);

            PlayBGM();
            FinishRecovery();
        }

        /// <summary>
        /// Clears the previous award and refreshes the bar before spinning, so the bar shows the
        /// spin about to play.
        /// </summary>
        public override void DoProcess()
        {
            m_AwardCtrl.Reset();
            SetFreeGameBar(m_CurrentSpinTimes, m_TotalSpinTimes);
            WheelSpin();
        }

        public override void DoAfterShowAward()
        {
            CheckFeatureWildShowing();
        }

        /// <summary>
        /// Adds board event handlers on each call; they are removed in DoAfterHideFinelWinBoard and
        /// OnDestroy, so calling this twice without those adds the handlers twice.
        /// </summary>
        private void InitSpeicalGame()
        {
            m_IsNeedFeatureWildShow = false;
            m_JPAwardBoard.ResetBoard();
            m_JPAwardBoard.Event_BoardDisappear += OnJackpotAwardDisappear;
            m_TotalWinCtrl.Event_Finished += OnFinalWinBoardHideComplete;
            m_GrandJackpotAward = 0;
            m_FeatureWildTotalAward = 0;
            m_FeatureWildLastTotalAward = 0;
            m_SingleFeatureAwardText.text = "0";
            m_TotalFeatureAwardText.text = "0";
            m_TotalWinCtrl.PlayFuxingPrizeAppear(true);
        }

        /// <summary>
        /// PROCESS and END share one parser; END is then told apart inside it by m_SGStatus, and
        /// any other state is ignored.
        /// </summary>
        public override void GetRequest(JSON JsonData)
        {
            m_SGStatus = (SlotGameEx.SpecialGameState)JsonData.ToInt("sg_state");
            switch (m_SGStatus)
            {
                case SlotGameEx.SpecialGameState.INIT:
                    ReceiveInitData(JsonData);
                    break;
                case SlotGameEx.SpecialGameState.PROCESS:
                    ReceiveProcessData(JsonData);
                    break;
                case SlotGameEx.SpecialGameState.END:
                    ReceiveProcessData(JsonData);
                    break;
            }
        }

        /// <summary>
        /// Key "4" is the single feature target award; the 0.5 s delayed collect effect finishes
        /// the opening via OnSingleFeatureAwardFinished.
        /// </summary>
        private void ReceiveInitData(JSON JsonData)
        {
            JSON SgJsonData = JsonData.ToJSON("sg_map");
            ParseSpinTimes(SgJsonData);
            SetFreeGameBar(m_CurrentSpinTimes, m_TotalSpinTimes);

            List<short[]> AllfakeWheelData = ParseFakeWheelData(SgJsonData);
            m_WheelManager.GetWheelBlock(0).SetWheelData(AllfakeWheelData);

            G82_GameManager.MonoRef.FeatureSymManager.SetFeatureTargetAward(
                SgJsonData.ToDouble("4"));

            DOVirtual.DelayedCall(0.5f,ShowScatterBaseAward).SetId(c_DelayProcessTweenKey);
        }

        /// <summary>
        /// Sets m_FeatureWildLastTotalAward equal to the total, so the next ReceiveProcessData only
        /// flags a collect effect for growth after recovery.
        /// </summary>
        private void ReceiveRecoveryData(JSON JsonData)
        {
            JSON SgJsonData = JsonData.ToJSON("sg_map");
            ParseSpinTimes(SgJsonData);

            List<short[]> AllfakeWheelData = ParseFakeWheelData(SgJsonData);
            m_WheelManager.GetWheelBlock(0).SetWheelData(AllfakeWheelData);

            double SingleFeatureAward = SgJsonData.ToDouble("4");
            G82_GameManager.MonoRef.FeatureSymManager.SetFeatureTargetAward(
                SingleFeatureAward);
            m_SingleFeatureAwardText.text = SlotBaseFunc.ScoreAbbr(SingleFeatureAward, 1);

            m_FeatureWildLastTotalAward = SgJsonData.ToDouble("5");
            m_FeatureWildTotalAward = m_FeatureWildLastTotalAward;
            m_TotalFeatureAwardText.text = SlotBaseFunc.ScoreAbbr(m_FeatureWildTotalAward, 1);
        }

        private void ReceiveProcessData(JSON JsonData)
        {
            JSON SgJsonData = JsonData.ToJSON("sg_map");

            ParseSpinTimes(SgJsonData);
            SlotGameEx.WheelBlockResultArgs WheelResultArgs = MainGameHostEx.MonoRef.
                ParseWheelResultData(SgJsonData.ToJSON("2"));
            
            // Compares before overwriting: a stored 300 and a new 450 set the flag; an equal or
            // lower value clears it.
            m_IsNeedFeatureWildShow = SgJsonData.ToDouble("5") > m_FeatureWildTotalAward;
            m_FeatureWildTotalAward = SgJsonData.ToDouble("5");

            m_GrandJackpotAward = SgJsonData.ToDouble("6");

            // Cleared on every reply so coordinates from an earlier spin are never reused.
            m_EffectDataAry = null;
            if (SgJsonData.fields.ContainsKey("9"))
            {
                m_EffectDataAry = SgJsonData.ToArray<JSON>("9");
            }

            double StepAward = JsonData.ToDouble("this_win_amount");
            m_TotalWinValue = JsonData.ToDouble("total_win_amount");
            m_WinType = (SlotGameEx.WinType)JsonData.ToInt("win_type");

            // On END the step award, round total and win type come from sg_map keys "11", "8" and
            // "10" instead of the top-level fields.
            if(m_SGStatus == SlotGameEx.SpecialGameState.END)
            {
                m_TotalWinValue = SgJsonData.ToDouble("8");
                StepAward = SgJsonData.ToDouble("11");
                m_WinType = (SlotGameEx.WinType)SgJsonData.ToDouble("10");
            }
                          
            // The single wheel result is wrapped in a one-item list because both the award
            // controller and the wheel manager take a list.
            List<SlotGameEx.WheelBlockResultArgs> WheelAwardArgs = 
                new List<SlotGameEx.WheelBlockResultArgs>();
            WheelAwardArgs.Add(WheelResultArgs);
            m_AwardCtrl.Init(StepAward, m_TotalWinValue, m_WinType, WheelAwardArgs,
                null, 2f);

            if(m_SGStatus == SlotGameEx.SpecialGameState.END)
            {
                // The board receives three values: feature-wild total, top-level total_win_amount
                // and the round total from key "8".
                m_TotalFinalWin = JsonData.ToDouble("total_win_amount");
                m_TotalWinCtrl.SetTotalValue(m_FeatureWildTotalAward, m_TotalFinalWin, 
                    m_TotalWinValue);
                m_EndJsonData = SgJsonData;
            }

            // Only hands over the result; the wheels start turning when WheelSpin calls Spin.
            m_WheelManager.SpinRequest(WheelAwardArgs);
        }

        private void ParseSpinTimes(JSON SgJsonData)
        {
            m_CurrentSpinTimes = SgJsonData.ToInt("0");
            m_TotalSpinTimes = SgJsonData.ToInt("1");
        }

        /// <summary>
        /// Reads keys "0" to n-1, where n is the number of fields, skipping absent keys; with
        /// fields "0", "1", "3" it reads "0" and "1", skips "2" and never reaches "3".
        /// </summary>
        private List<short[]> ParseFakeWheelData(JSON SgJsonData)
        {
            JSON WheelData = SgJsonData.ToJSON("3");
            List<short[]> AllfakeWheelData = new List<short[]>();
            for (int i = 0, imax = WheelData.fields.Count; i < imax; i++)
            {
                string Key = string.Empty + i;
                if (WheelData.fields.ContainsKey(Key))
                {
                    short[] SymbolData = WheelData.ToArray<short>(Key);
                    AllfakeWheelData.Add(SymbolData);
                }
            }
            return AllfakeWheelData;
        }

        /// <summary>
        /// Assigned with "=", replacing any earlier handler; the effect starts from 0.
        /// </summary>
        private void ShowScatterBaseAward()
        {
            m_CollectEffectCtrl.Event_FlyFinished = OnSingleFeatureAwardFinished;
            m_CollectEffectCtrl.PlayEffects(0, true);
        }

        private void WheelSpin()
        {
            // Subscribed before Spin so the finish event cannot be missed; WheelAllStopped removes
            // it so the next spin does not add a second handler.
            m_WheelManager.Event_Finished += OnWheelAllFinished;
            m_WheelManager.Spin();
            SendFeverCommand();
        }

        private void WheelAllStopped()
        {
            m_WheelManager.Event_Finished -= OnWheelAllFinished;

            // The 0.75 s pause separates the wheel stop from the jackpot check.
            DOVirtual.DelayedCall(
                0.75f, CheckHadGrandJackpot).SetId(c_DelayProcessTweenKey);
        }

        private void CheckHadGrandJackpot()
        {
            if (m_GrandJackpotAward > 0)
            {
                StartCoroutine(DoShowGrandJackpot());
            }
            else
            {
                FinishedToShowAward();
            }
        }


        /// <summary>
        /// Timeline: keep-count jackpot, 1 s, alarm, 2 s, spawn effects and pay the jackpot, 3 s,
        /// board, 0.5 s, despawn. The flow does not continue here; it resumes when the board raises
        /// Event_BoardDisappear.
        /// </summary>
        private IEnumerator DoShowGrandJackpot()
        {
            m_InGameJackpotCtrl.
                PlayerGetJackpotAwardButNeedKeepCount(0, m_GrandJackpotAward);
            yield return m_WaitForOneSecond;
            PlayAlarmAudio();
            if(AwardControllerEx.s_BeforeDoBingoAlarm != null)
            {
                // Subscribers include OnTweenBGMLower while the free-game music plays.
                AwardControllerEx.s_BeforeDoBingoAlarm();
            }
          
            yield return m_WaitForTwoSecond;
            //Show Effect
            m_EffectList.Clear();
            int VisibleY = 0;
            for (int Index = 0;Index < m_EffectDataAry.Length;Index++)
            {
                int VisibleX = m_EffectDataAry[Index].ToInt("x");
                VisibleY = m_EffectDataAry[Index].ToInt("y");
                // Spawned under the pool, then moved to the world position of the visible symbol
                // at (x, y).
                Transform EffectObj = m_EffectPool.Spawn(m_GrandJPSymbolEffectPrefabs, 
                    m_EffectPool.transform);
                EffectObj.localScale = Vector3.one;
                EffectObj.position = 
                    m_WheelCtrl.GetSymbolTransByVisibleSortedIndex(VisibleX, VisibleY).position;
                m_EffectList.Add(EffectObj);
            }
            PlayGetGrandJPAudio();
            m_InGameJackpotCtrl.PlayerGetJackpotAward(0, m_GrandJackpotAward);
            m_FrameParticleEffectAnim.gameObject.SetActive(true);
            // Normalized time 0 restarts the clip even if it was already playing.
            m_FrameParticleEffectAnim.Play("FreeGame", 0, 0);

            yield return m_WaitForDelayShowBoard;
            m_JPAwardBoard.ShowBoard(0, m_GrandJackpotAward);

            SlotGDK.Instance.Event_ShowWinAnimCount(m_GrandJackpotAward, 1f);
            
            //Hide Effect
            yield return m_WaitForHideEffect;
            // Despawns from the front until the list is empty, so the pool gets back every spawned
            // effect.
            while (m_EffectList.Count > 0)
            {
                m_EffectPool.Despawn(m_EffectList[0]);
                m_EffectList.RemoveAt(0);
            }
        }

        /// <summary>
        /// The effect runs from the last shown total; with Last 300 and total 450 it starts at 300,
        /// and Last becomes 450 for the next spin.
        /// </summary>
        private void CheckFeatureWildShowing()
        {
            if (m_IsNeedFeatureWildShow)
            {
                m_AwardCtrl.Reset();
                m_CollectEffectCtrl.Event_FlyFinished = OnTotalFeatureAwardFinished;
                m_CollectEffectCtrl.PlayEffects(m_FeatureWildLastTotalAward, false);
                m_FeatureWildLastTotalAward = m_FeatureWildTotalAward;
            }
            else
            {
                DoAfterFeatureWildShowed();
            }
        }

        /// <summary>
        /// On END the final board follows after 0.5 s; otherwise music is raised and the spin
        /// process ends.
        /// </summary>
        private void DoAfterFeatureWildShowed()
        {
            if (m_SGStatus == SlotGameEx.SpecialGameState.END)
            {
                m_AwardCtrl.Reset();
                DOVirtual.DelayedCall(0.5f, ShowFinalWinBoard).SetId(c_DelayProcessTweenKey);
            }
            else
            {
                TweenBGMHigher(0.5f);
                FinishedDoAfterProcess();
            }
        }

        private void ShowFinalWinBoard()
        {
            StopBGM();
            m_TotalWinCtrl.ShowBoard();
        }

        /// <summary>
        /// Board handlers are removed before leaving; the scene change calls
        /// ChangeToMainGameFinished, which calls FinishSG.
        /// </summary>
        private void DoAfterHideFinelWinBoard()
        {
            m_JPAwardBoard.Event_BoardDisappear -= OnJackpotAwardDisappear;
            m_TotalWinCtrl.Event_Finished -= OnFinalWinBoardHideComplete;

            G82_GameManager.MonoRef.SceneChange.ChangeGameScene(
                G82_SceneChange.GameSceneName.MainGame, true, null, ChangeToMainGameFinished);
        }

        /// <summary>
        /// Zeroes the totals and texts so the next entry starts fresh, then restores the wheel
        /// strips from the END data before handing back.
        /// </summary>
        private void FinishSG()
        {
            m_GrandJackpotAward = 0;
            m_FeatureWildTotalAward = 0;
            m_FeatureWildLastTotalAward = 0;
            m_SingleFeatureAwardText.text = "0";
            m_TotalFeatureAwardText.text = "0";

            if (m_EndJsonData != null)
            {
                List<short[]> AllfakeWheelData = ParseFakeWheelData(m_EndJsonData);
                m_WheelManager.GetWheelBlock(0).SetWheelData(AllfakeWheelData);
            }
            FinishSpecialGame();
        }

        /// <summary>
        /// Converts spins left into the spin number: with 10 total, 10 left shows 1 and 1 left
        /// shows 10.
        /// </summary>
        protected override void SetFreeGameBar(int CurrentTimes, int TotalTimes)
        {
            int PlayTimes = (TotalTimes - CurrentTimes) + 1;
            base.SetFreeGameBar(PlayTimes, TotalTimes);
        }

        #region Event
        private void OnOpeningShowed()
        {
            PlayBGM();
            SendFeverCommand();
        }

        private void OnWheelAllFinished()
        {
            WheelAllStopped();
        }

        private void OnSingleFeatureAwardFinished()
        {
            m_CollectEffectCtrl.Event_FlyFinished = null;
            FinishEnterGameOpening();
        }

        private void OnTotalFeatureAwardFinished()
        {
            m_CollectEffectCtrl.Event_FlyFinished = null;
            DoAfterFeatureWildShowed();
        }

        /// <summary>
        /// Resets the board and pool counters and resumes award showing; music is raised here only
        /// for a Normal win type.
        /// </summary>
        private void OnJackpotAwardDisappear()
        {
            m_JPAwardBoard.ResetBoard();
            m_InGameJackpotCtrl.AllPoolCounter();
            if(m_WinType == SlotGameEx.WinType.Normal)
            {
                TweenBGMHigher(0.1f);
            }
            FinishedToShowAward();
        }

        /// <summary>
        /// Waits 1 s after the board hides before changing scene.
        /// </summary>
        private void OnFinalWinBoardHideComplete()
        {
            DOVirtual.DelayedCall(1f,
                DoAfterHideFinelWinBoard).SetId(c_DelayProcessTweenKey);
        }

        private void ChangeToMainGameFinished()
        {
            FinishSG();
        }
        #endregion

        #region AudioControll
        /// <summary>
        /// Null means no free-game music is playing; PlayBGM uses this to choose between starting
        /// the music and raising its volume.
        /// </summary>
        private AudioSource m_Music;
        private bool m_IsMusicLower = false;

        /// <summary>
        /// The first call starts the loop, subscribes the static lowering events and pauses the
        /// main-game music; later calls only raise the volume if it was lowered.
        /// </summary>
        private void PlayBGM()
        {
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
                TweenBGMHigher(0.5f);
            }
        }

        /// <summary>
        /// Fades from the current volume to 0.01 over 0.25 s, then stops and nulls m_Music so the
        /// next PlayBGM starts fresh.
        /// </summary>
        private void StopBGM()
        {
            AwardControllerEx.s_StartShowBingoEvent -= OnTweenBGMLower;
            AwardControllerEx.s_BeforeDoBingoAlarm -= OnTweenBGMLower;
            if(SlotAudioManager.Instance != null && m_Music != null)
            {
                SlotAudioManager.Instance.VolumeMoveTowards(
                    m_Music, m_Music.volume, 0.01f, 
                    0.25f,
                    ()=> 
                    {
                        SlotAudioManager.Instance.Stop(m_Music);
                        m_Music = null;
                    }
                );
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
        /// Sets m_IsMusicLower so TweenBGMHigher knows to restore; by default it fades to 0 over
        /// 0.5 s.
        /// </summary>
        public void TweenBGMLower(float VolumeValue = 0,float TweenTime = 0.5f)
        {
            if(m_Music != null)
            {
                m_IsMusicLower = true;
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume,
                    VolumeValue, TweenTime);
            }
        }
        /// <summary>
        /// Acts only after a lowering, and fades back to full volume 1.
        /// </summary>
        public void TweenBGMHigher(float TweenTime = 0.5f)
        {
            if (m_Music != null && m_IsMusicLower)
            {
                m_IsMusicLower = false;
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, 1f, TweenTime);
            }
        }
        /// <summary>
        /// Ducks the music to 0.1 over 0.25 s under the alarm.
        /// </summary>
        private void PlayAlarmAudio()
        {
            TweenBGMLower(0.1f, 0.25f);
            SlotAudioManager.Instance.PlayOnce("bingo_alarm");
        }
        private void PlayGetGrandJPAudio()
        {
            TweenBGMLower(0.1f, 0.25f);
            SlotAudioManager.Instance.PlayOnce("82_free_grand");
        }
        #endregion
    }
}
