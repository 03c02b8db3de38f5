/*
 * Runs a fever bonus round on top of the slot machine: it fades in the fever backgrounds, may let
 * the player pick a door, then plays each round by spinning the wheels, sending a fever command
 * and parsing the server reply. GetRequest stores the reply's state, and ParseMainProcess hands
 * the wheel result to the wheel manager and the win data to the award controller. When the wheels
 * stop, the grow-up controller may enlarge them before the award is shown. DoAfterShowAward either
 * updates the spin bar for the next round or, at END, reverts the wheels, restores the main-game
 * look and finishes the special game. m_Status, m_MoveRangeAry and the spin counters are written
 * by the reply handlers and read by the spin, grow and award steps.
 */
namespace QUAVATO
{
    #region

    using QUAVATO.SlotGameEx;
    using System;
    using System.Collections;
    using UnityEngine;
    using DG.Tweening;

    #endregion

    /// <summary>
    /// Machine_53 昭和時光(GSP54)控制器實作
    /// </summary>
    public class G54_FeverGame : SpecialGameBase
    {
        #region static constant

        /// <summary>
        /// Sprite name prefixes on the lantern sprites: ShowBackgroundEffect replaces the first
        /// with the second, and HideBackgroundEffect does the reverse.
        /// </summary>
        private const string c_RedLantern = "R_";
        private const string c_GoldLantern = "Y_";

        /// <summary>
        /// One DOTween id shared by both background fades, so OnDestroy can kill whichever one is
        /// running.
        /// </summary>
        private const string c_ChangeBackgrounAlphaTweenKey = "ChangeBackgrounAlphaTween";

        #endregion

        #region SerializeField

        [Header("Background/Foreground")]
        [SerializeField]
        private GameObject m_MGBackground;

        [SerializeField]
        private UIWidget m_BackgroundWidget;

        [SerializeField]
        private UIWidget m_FGTreeBackgroundWidget;

        [SerializeField]
        private UIPanel m_WheelBackgroundPanel;

        [SerializeField]
        private GameObject m_TwoLanterns;

        [SerializeField]
        private G54_FeverGameOpening m_Opening;

        [SerializeField]
        private G54_GrowUpWheels m_GrowUpCtrl;

        [SerializeField]
        private G54_Tree m_Tree;

        [Header("Game Controllers")]
        [SerializeField]
        private WheelsBlockManagerEx m_WheelsManager;

        [SerializeField]
        private AwardControllerEx m_AwardCtrl;

        [SerializeField]
        private G54_BetUI m_BetUICtrl;

        #endregion

        #region private field

        /// <summary>
        /// Per-round values from sg_map key "4", passed to the grow-up controller. It is null when
        /// the key is absent or the entries sum to zero, and MoveWheel and RevertWheel both treat
        /// null or empty as no growth.
        /// </summary>
        private int[] m_MoveRangeAry;

        private UISprite[] m_TwoLanternsAry;

        /// <summary>
        /// Count of true entries in the bet UI's gold status. Above one, the door choice is shown
        /// with this many selectable doors.
        /// </summary>
        private int m_ShowSelectionCount;

        /// <summary>
        /// Total last passed to SetFreeGameBar. On a scatter retrigger the bar keeps this old total
        /// until DoAfterShowAward shows m_TotalSpinTimes.
        /// </summary>
        private int m_LastTotalSpinTimes;
        private int m_CurrentSpinTimes;
        private int m_TotalSpinTimes;

        /// <summary>
        /// Door index sent to the server, mirrored from the button index in OnOpeningTouched.
        /// </summary>
        private int m_ChooseDoorIndex;

        /// <summary>
        /// Set when a round's sg_map has key "8". It stops OnRevertWheelGrowFinished from starting
        /// another spin.
        /// </summary>
        private bool m_IsInJackpotGame;
        private bool m_IsFirstSpin;

        private SpecialGameState m_Status;

        /// <summary>
        /// Wheel data from the END reply, applied to the bet UI in FeverFinishedShow.
        /// </summary>
        private WheelDataArgs m_FinalWheelArgData;

        private AudioSource m_Music;
        private AudioSource m_DoorMusic;

        private Coroutine m_WaitForCoinFlyFinished;
        /// <summary>
        /// Built once in Awake and reused by every run of WaitForIconFlyFinishedToGrowUp.
        /// </summary>
        private WaitWhile m_WaitForFlyWhile;

        #endregion private field

        #region MonoBehaviour function

        /// <summary>
        /// Starts with the fever layers and door opening hidden, so they appear only when
        /// ShowBackgroundEffect or Recovery turns them on. It also caches the lantern sprites and
        /// subscribes to the opening and grow-up events that drive the flow.
        /// </summary>
        private void Awake()
        {
            m_BackgroundWidget.gameObject.SetActive(false);
            m_FGTreeBackgroundWidget.gameObject.SetActive(false);
            m_WheelBackgroundPanel.gameObject.SetActive(false);

            m_Opening.gameObject.SetActive(false);

            // Keeps yielding while the tree is still flying coins, and resumes once IsPlayFlyCoin
            // is false.
            m_WaitForFlyWhile = new WaitWhile(() =>
            {
                bool lvTrue = true;

                return m_Tree.IsPlayFlyCoin == lvTrue;
            });

            m_TwoLanternsAry = m_TwoLanterns.GetComponentsInChildren<UISprite>();

            m_Opening.Event_Touched += OnOpeningTouched;
            m_Opening.Event_OpeningFinished += OnOpeningFinished;
            m_GrowUpCtrl.Event_GrowUpFinished += OnGrowUpFinished;
            m_GrowUpCtrl.Event_RevertFinished += OnRevertWheelGrowFinished;
        }

        /// <summary>
        /// Removes the subscriptions made in Awake, PlayBGM, ParseMainProcess and
        /// SpinRequestBackToReadyToStop. The AwardControllerEx events are static, so a handler left
        /// attached would still be invoked on this destroyed object.
        /// </summary>
        private void OnDestroy()
        {
            m_Opening.Event_Touched -= OnOpeningTouched;
            m_Opening.Event_OpeningFinished -= OnOpeningFinished;
            m_GrowUpCtrl.Event_GrowUpFinished -= OnGrowUpFinished;
            m_GrowUpCtrl.Event_RevertFinished -= OnRevertWheelGrowFinished;

            AwardControllerEx.s_BeforeDoBingoAlarm -= OnBeforeDoBingoAlarm;
            AwardControllerEx.s_StartShowBingoEvent -= TweenBGMLower;

            m_WheelsManager.Event_Finished -= OnWheelManagerFinish;

            if (DG.Tweening.DOTween.IsTweening(c_ChangeBackgrounAlphaTweenKey))
            {
                DG.Tweening.DOTween.Kill(c_ChangeBackgrounAlphaTweenKey);
            }

            if (m_WaitForCoinFlyFinished != null)
            {
                StopCoroutine(m_WaitForCoinFlyFinished);
            }
        }

        #endregion MonoBehaviour function

        #region override

        /// <summary>
        /// Resets the round state, fades in the fever look and counts the gold flags. With more
        /// than one flag, the door choice opens with the counts from sg_map "10". With one or none,
        /// door 0 is picked and the opening finished immediately, so the door screen is skipped.
        /// </summary>
        public override void EnterSpecialGameOpening(JSON JsonData)
        {
            // NO_SG makes DoProcess keep spinning and polling until a reply replaces the state.
            m_Status = SpecialGameState.NO_SG;
            IsExecuting = true;
            m_MoveRangeAry = null;

            ShowBackgroundEffect();

            bool[] goldStatus = m_BetUICtrl.GetGoldStatus();
            m_ShowSelectionCount = 0;
            for (int i = 0, max = goldStatus.Length; i < max; ++i)
            {
                if (goldStatus[i])
                {
                    ++m_ShowSelectionCount;
                }
            }

            if (m_ShowSelectionCount > 1)
            {
                JSON json = JsonData.ToJSON("sg_map");
                EnterOpening(json.ToArray<int>("10"));
            }
            else
            {
                OnOpeningTouched(0);
                OnOpeningFinished();
            }
        }

        /// <summary>
        /// If the door is already chosen, rebuilds the fever screen directly in PROCESS state, with
        /// no fade and no opening.
        /// </summary>
        public override void Recovery(JSON JsonData)
        {
            IsExecuting = true;

            JSON json = JsonData.ToJSON("sg_map");

            // 大門還沒選還不進fever //
            if (json.fields.ContainsKey("10"))
            {
                EnterSpecialGameOpening(JsonData);
            }
            else
            {
                m_IsFirstSpin = false;
                PlayBGM();
                m_BackgroundWidget.gameObject.SetActive(true);
                m_FGTreeBackgroundWidget.gameObject.SetActive(true);
                m_WheelBackgroundPanel.gameObject.SetActive(true);
                m_MGBackground.SetActive(false);

                int currentTimes = json.ToInt("0");
                int totalTimes = json.ToInt("1");

                // A stored count of 0 is shown as 1, so 0 of 10 displays as 1/10, as RecieveInit's
                // currentTimes + 1 does.
                if (currentTimes == 0)
                {
                    ++currentTimes;
                }

                SetFreeGameBar(currentTimes, totalTimes);
                m_Status = SpecialGameState.PROCESS;

                if (JsonData.fields.ContainsKey("total_win_amount"))
                {
                    SlotGDK.Instance.Event_ShowWinAnim.Invoke(JsonData.ToDouble("total_win_amount"), 0);
                }

                FinishRecovery();
            }
        }

        /// <summary>
        /// Called by the base flow for each round. In NO_SG it spins and re-invokes itself every
        /// 0.5 s until GetRequest has replaced m_Status. INIT starts the round at once; any other
        /// state starts it after 1 s.
        /// </summary>
        public override void DoProcess()
        {
            m_AwardCtrl.Reset();

            if (m_Status == SpecialGameState.NO_SG)
            {
                m_WheelsManager.SetPlayMode(GamePlayMode.SpecialGame);
                m_WheelsManager.Spin(null);
                Invoke("DoProcess", 0.5f);
            }
            else if (m_Status == SpecialGameState.INIT)
            {
                RoundStart();
            }
            else
            {
                Invoke("RoundStart", 1);
            }
        }

        /// <summary>
        /// In END, reverts any grown wheels and closes the fever. In other states, refreshes the
        /// bar with the reply's real total, which on a retrigger replaces the old total kept by
        /// ParseMainProcess.
        /// </summary>
        public override void DoAfterShowAward()
        {
            m_AwardCtrl.Reset();

            if (m_Status == SpecialGameState.END)
            {
                RevertWheel();
                FeverFinishedShow();
            }
            else
            {
                SetFreeGameBar(m_CurrentSpinTimes, m_TotalSpinTimes);
                FinishedDoAfterProcess();
            }
        }

        /// <summary>
        /// State values other than INIT, PROCESS and END are stored but not otherwise handled.
        /// </summary>
        public override void GetRequest(JSON JsonData)
        {
            m_Status = (SpecialGameState)JsonData.ToInt("sg_state");

            switch (m_Status)
            {
                case SpecialGameState.INIT:
                    RecieveInit(JsonData);
                    break;

                case SpecialGameState.PROCESS:
                    RecieveProcess(JsonData);
                    break;

                case SpecialGameState.END:
                    RecieveEnd(JsonData);
                    break;
            }
        }

        #endregion override

        #region private function

        private void RecieveInit(JSON JsonData)
        {
            JSON json = JsonData.ToJSON("sg_map");
            int currentTimes = json.ToInt("0");
            int totalTimes = json.ToInt("1");

            // The + 1 makes the bar show the upcoming spin: current 0 and total 10 display as
            // 1/10.
            SetFreeGameBar(currentTimes + 1, totalTimes);

            WheelDataArgs initWheelArgData = new WheelDataArgs();
            // Wheel strips parsed from sg_map "2" become the wheel manager's fake wheel data.
            initWheelArgData.FakeWheelDataAry = ParseFakeWheelData(JsonData);
            m_WheelsManager.SetFakeWheelsData(initWheelArgData);
        }

        private void RecieveProcess(JSON JsonData)
        {
            ParseMainProcess(JsonData);
        }

        /// <summary>
        /// Parses like PROCESS, and also keeps the reply's wheel data for FeverFinishedShow.
        /// </summary>
        private void RecieveEnd(JSON JsonData)
        {
            ParseMainProcess(JsonData);

            m_FinalWheelArgData = new WheelDataArgs();
            m_FinalWheelArgData.FakeWheelDataAry = ParseFakeWheelData(JsonData);
        }

        /// <summary>
        /// Reads the counters, the wheel result ("3"), the growth values ("4") and the jackpot flag
        /// ("8") from sg_map. It then sets up the award controller and hands the result to the
        /// wheel manager so the wheels can stop.
        /// </summary>
        private void ParseMainProcess(JSON JsonData)
        {
            JSON json = JsonData.ToJSON("sg_map");
            m_CurrentSpinTimes = json.ToInt("0");
            m_TotalSpinTimes = json.ToInt("1");

            GameStatusArgs statusArgs = new GameStatusArgs();
            WheelBlockResultArgs wheelData = MainGameHostEx.MonoRef.ParseWheelResultData(json.ToJSON("3"));
            m_MoveRangeAry = null;

            if (json.fields.ContainsKey("4"))
            {
                m_MoveRangeAry = json.ToArray<int>("4");
                int sum = 0;
                for (int i = 0, max = m_MoveRangeAry.Length; i < max; ++i)
                {
                    sum += m_MoveRangeAry[i];
                }

                // An all-zero array such as [0,0,0] is dropped, so no grow-up happens. [0,2,1]
                // sums to 3 and is kept.
                if (sum == 0)
                {
                    m_MoveRangeAry = null;
                }
            }

            m_IsInJackpotGame = false;
            // Jackpot trigger: requests INIT for special game 1 and hooks a one-shot handler that
            // removes the growth before the bingo alarm.
            if (json.fields.ContainsKey("8"))
            {
                m_IsInJackpotGame = true;

                statusArgs.SGState = SpecialGameState.INIT;
                statusArgs.SpecialGameID = 1;

                MainGameHostEx.MonoRef.GetSpecialGameAgent.SetRequest(statusArgs);

                AwardControllerEx.s_BeforeDoBingoAlarm += OnBeforeDoBingoAlarm;
            }

            // A scatter result counts as a retrigger. The agent is told, and the bar keeps the
            // previous total until DoAfterShowAward.
            if (wheelData.ScatterAry != null)
            {
                MainGameHostEx.MonoRef.GetSpecialGameAgent.SetRetrigger(IsNeedAlarm, IsClickStartButtonToEnterGame);
                SetFreeGameBar(m_CurrentSpinTimes, m_LastTotalSpinTimes);
            }
            else
            {
                SetFreeGameBar(m_CurrentSpinTimes, m_TotalSpinTimes);
            }

            double thisWinAmt = JsonData.ToDouble("this_win_amount");
            double totalWinAmt = JsonData.ToDouble("total_win_amount");
            WinType winType = (WinType)JsonData.ToInt("win_type");

            System.Collections.Generic.List<WheelBlockResultArgs> resultData = new System.Collections.Generic.List<WheelBlockResultArgs>();
            resultData.Add(wheelData);

            m_AwardCtrl.Init(thisWinAmt, totalWinAmt, winType, resultData, statusArgs, 2);

            // Subscribes before SpinRequest so the finish event is not missed.
            SpinRequestBackToReadyToStop(wheelData);
        }

        /// <summary>
        /// Collects arrays under keys "0", "1" and so on from sg_map "2". index advances only on a
        /// hit, so after the first missing key all later checks fail: keys "0", "1", "3" yield two
        /// arrays.
        /// </summary>
        private System.Collections.Generic.List<short[]> ParseFakeWheelData(JSON JsonData)
        {
            JSON json = JsonData.ToJSON("sg_map");
            JSON wheelJson = json.ToJSON("2");

            int index = 0;

            System.Collections.Generic.List<short[]> wheelData = new System.Collections.Generic.List<short[]>();
            for (int i = 0, max = wheelJson.fields.Count; i < max; ++i)
            {
                string key = string.Empty + index;
                if (wheelJson.fields.ContainsKey(key))
                {
                    short[] group = wheelJson.ToArray<short>(key);
                    wheelData.Add(group);
                    ++index;
                }
            }

            return wheelData;
        }

        private void EnterOpening(int[] TotalFreeSpinAry)
        {
            PlayOpenDoorsSound();
            PlayDoorChooseBGM();

            m_Opening.gameObject.SetActive(true);

            m_Opening.Init(TotalFreeSpinAry, m_ShowSelectionCount);
        }

        /// <summary>
        /// Mirrors the pressed button: Index 0 sends 4. With five buttons, 4 - Index is the
        /// CountAry position whose count that button displays, because Init labels button i with
        /// CountAry[length - 1 - i].
        /// </summary>
        private void OnOpeningTouched(int Index)
        {
            m_ChooseDoorIndex = 4 - Index;

            m_IsFirstSpin = true;

            JSON json = new JSON();
            json["1"] = m_ChooseDoorIndex;

            SendFeverCommand(json);
        }

        /// <summary>
        /// Raised by the opening after its close animation. It switches from the door music to the
        /// fever BGM and lets the base flow continue.
        /// </summary>
        private void OnOpeningFinished()
        {
            m_Opening.gameObject.SetActive(false);

            ChangeBGM();

            FinishEnterGameOpening();
        }

        /// <summary>
        /// Fades the three fever layers from almost transparent to opaque over 0.5 s. The main-game
        /// background is turned off only when the fade completes, so it stays visible underneath
        /// during the fade. The lanterns switch immediately.
        /// </summary>
        private void ShowBackgroundEffect()
        {
            m_BackgroundWidget.gameObject.SetActive(true);
            m_FGTreeBackgroundWidget.gameObject.SetActive(true);
            m_WheelBackgroundPanel.gameObject.SetActive(true);

            DG.Tweening.DOVirtual.Float(0.01f, 1, 0.5f, (float a) =>
            {
                m_BackgroundWidget.alpha = a;
                m_FGTreeBackgroundWidget.alpha = a;
                m_WheelBackgroundPanel.alpha = a;
            }).SetId(c_ChangeBackgrounAlphaTweenKey).OnComplete(() =>
            {
                m_MGBackground.SetActive(false);
            });

            for (int i = 0; i < m_TwoLanternsAry.Length; ++i)
            {
                m_TwoLanternsAry[i].spriteName = m_TwoLanternsAry[i].spriteName.Replace(c_RedLantern, c_GoldLantern);
            }
        }

        /// <summary>
        /// After fading out, resets alpha to 1 before deactivating, because Recovery reactivates
        /// these layers without a fade and relies on full alpha.
        /// </summary>
        private void HideBackgroundEffect()
        {
            DG.Tweening.DOVirtual.Float(1, 0.01f, 0.5f, (float a) =>
            {
                m_BackgroundWidget.alpha = a;
                m_FGTreeBackgroundWidget.alpha = a;
                m_WheelBackgroundPanel.alpha = a;
            }).SetId(c_ChangeBackgrounAlphaTweenKey).OnComplete(() =>
            {
                m_BackgroundWidget.alpha = 1;
                m_FGTreeBackgroundWidget.alpha = 1;
                m_WheelBackgroundPanel.alpha = 1;
                m_BackgroundWidget.gameObject.SetActive(false);
                m_FGTreeBackgroundWidget.gameObject.SetActive(false);
                m_WheelBackgroundPanel.gameObject.SetActive(false);

                m_MGBackground.SetActive(true);
            });

            for (int i = 0; i < m_TwoLanternsAry.Length; ++i)
            {
                m_TwoLanternsAry[i].spriteName = m_TwoLanternsAry[i].spriteName.Replace(c_GoldLantern, c_RedLantern);
            }
        }

        #region Bar

        /// <summary>
        /// Records the total before forwarding, for the retrigger case in ParseMainProcess.
        /// </summary>
        protected override void SetFreeGameBar(int CurrentTimes, int TotalTimes)
        {
            m_LastTotalSpinTimes = TotalTimes;

            base.SetFreeGameBar(CurrentTimes, TotalTimes);
        }

        #endregion Bar

        #region Wheel

        /// <summary>
        /// If the wheels were grown they are reverted first, and the spin then starts in
        /// OnRevertWheelGrowFinished. Otherwise the spin starts now.
        /// </summary>
        private void RoundStart()
        {
            PlayBGM();
            m_IsFirstSpin = false;
            bool lvWheelRevert = RevertWheel();

            if (!lvWheelRevert)
            {
                SpinWheels();
            }
        }

        /// <summary>
        /// Spins locally and sends a fever command with no payload to request the next result.
        /// </summary>
        private void SpinWheels()
        {
            m_WheelsManager.SetPlayMode(GamePlayMode.SpecialGame);
            m_WheelsManager.Spin(null);

            SendFeverCommand(null);
        }

        private void SpinRequestBackToReadyToStop(WheelBlockResultArgs ResultArgs)
        {
            m_WheelsManager.Event_Finished += OnWheelManagerFinish;
            m_WheelsManager.SpinRequest(ResultArgs);
        }

        /// <summary>
        /// One-shot handler: it unsubscribes itself so each SpinRequest leads to a single
        /// MoveWheel.
        /// </summary>
        private void OnWheelManagerFinish()
        {
            m_WheelsManager.Event_Finished -= OnWheelManagerFinish;

            MoveWheel();
        }

        /// <summary>
        /// After the stop, goes to the award directly when there is no growth. Otherwise it grows
        /// the wheels, first waiting for the tree's coin flight if it is still playing.
        /// </summary>
        private void MoveWheel()
        {
            // 如果沒得滾表示已停止，直接結束流程 //
            if (m_MoveRangeAry == null || m_MoveRangeAry.Length == 0)
            {
                SpinEnd();
                return;
            }

            if (m_Tree.IsPlayFlyCoin)
            {
                m_WaitForCoinFlyFinished = StartCoroutine(WaitForIconFlyFinishedToGrowUp());
            }
            else
            {
                m_GrowUpCtrl.GrowUp(m_MoveRangeAry);

                PlayGrowUpSound();
            }
        }

        /// <summary>
        /// Returns whether a revert was started. RoundStart relies on Event_RevertFinished to
        /// continue when this is true.
        /// </summary>
        private bool RevertWheel()
        {
            if (m_MoveRangeAry == null || m_MoveRangeAry.Length == 0)
            {
                return false;
            }

            m_GrowUpCtrl.RevertWheel();

            return true;
        }

        private IEnumerator WaitForIconFlyFinishedToGrowUp()
        {
            yield return m_WaitForFlyWhile;
            m_GrowUpCtrl.GrowUp(m_MoveRangeAry);
        }

        /// <summary>
        /// Leaves a 0.5 s pause after growing before the award is shown.
        /// </summary>
        private void OnGrowUpFinished()
        {
            Invoke("SpinEnd", 0.5f);
        }

        /// <summary>
        /// Continues into the next spin only in PROCESS and outside a jackpot. Reverts started from
        /// OnBeforeDoBingoAlarm or from DoAfterShowAward at END therefore do not spin.
        /// </summary>
        private void OnRevertWheelGrowFinished()
        {
            if (!m_IsInJackpotGame && m_Status == SpecialGameState.PROCESS)
            {
                SpinWheels();
            }
        }

        private void SpinEnd()
        {
            FinishedToShowAward();
        }

        #endregion Wheel

        #region End Fever

        /// <summary>
        /// One-shot: unsubscribes itself and shrinks the wheels before the jackpot alarm. Clearing
        /// m_MoveRangeAry makes later revert calls do nothing.
        /// </summary>
        private void OnBeforeDoBingoAlarm()
        {
            AwardControllerEx.s_BeforeDoBingoAlarm -= OnBeforeDoBingoAlarm;

            RevertWheel();
            m_MoveRangeAry = null;
        }

        private void FeverFinishedShow()
        {
            HideBackgroundEffect();

            // m_FinalWheelArgData is set by RecieveEnd.
            m_BetUICtrl.SetFakeWheelDataArray(m_FinalWheelArgData.FakeWheelDataAry);

            StopBGM();

            FinishSpecialGame();
        }

        #endregion End Fever

        #endregion private function

        #region Audio functuion

        private void PlayDoorChooseBGM()
        {
            MainGameHostEx.MonoRef.SetMainGameBGMPause(0.5f);

            m_DoorMusic = SlotAudioManager.Instance.PlayLoop("18_Free_golden");
        }

        /// <summary>
        /// If door music is playing, moves its volume and, in the callback, stops it and starts the
        /// fever BGM. In the single-gold path no door music was started, so BGM starts directly.
        /// </summary>
        private void ChangeBGM()
        {
            if (m_DoorMusic != null)
            {
                SlotAudioManager.Instance.VolumeMoveTowards(m_DoorMusic, 1, 0.2f, 0.5f, () =>
                {
                    SlotAudioManager.Instance.Stop(m_DoorMusic);
                    m_DoorMusic = null;

                    PlayBGM();
                });
            }
            else
            {
                PlayBGM();
            }
        }

        /// <summary>
        /// Creates the fever loop once, and on later calls raises the existing loop's volume
        /// instead. Removing before adding keeps exactly one TweenBGMLower subscription however
        /// often this runs.
        /// </summary>
        private void PlayBGM()
        {
            MainGameHostEx.MonoRef.SetMainGameBGMPause(0.5f);

            if (m_Music == null)
            {
                m_Music = SlotAudioManager.Instance.PlayLoop("07_Free_BGM");
            }
            else
            {
                TweenBGMHigher();
            }

            AwardControllerEx.s_StartShowBingoEvent -= TweenBGMLower;
            AwardControllerEx.s_StartShowBingoEvent += TweenBGMLower;
        }

        private void TweenBGMLower()
        {
            SlotAudioManager.Instance.VolumeMoveTowards(m_Music, 1, 0, 0.5f, null);
        }

        private void TweenBGMHigher()
        {
            // Only restores volume that was lowered to 0.2 or below, so a loop already at full
            // volume is not pulled back to 0.
            if (m_Music.volume <= 0.2f)
            {
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, 0, 1, 0.5f, null);
            }
        }

        private void PlayOpenDoorsSound()
        {
            SlotAudioManager.Instance.PlayOnce("08_Free_change1", null, true);
        }

        private void PlayGrowUpSound()
        {
            SlotAudioManager.Instance.PlayOnce("19_Free_up", null, true);
        }

        private void StopBGM()
        {
            AwardControllerEx.s_StartShowBingoEvent -= TweenBGMLower;

            SlotAudioManager.Instance.Stop(m_Music);
            // Clearing the reference makes the next PlayBGM start a new loop.
            m_Music = null;
        }

        #endregion Audio functuion
    }
}
