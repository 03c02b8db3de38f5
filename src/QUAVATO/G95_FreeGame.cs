/*
 * Runs one free-spin feature round. GetRequest reads the server reply by its sg_state: an INIT
 * reply sets up the opening board, and a PROCESS or END reply stores a spin result, primes the
 * award controller and asks the wheel manager to stop on it. Once the award has shown, a chain of
 * delayed calls and public callbacks runs the effects in turn: the extra-spin effect,
 * feature-point collection, an optional spray, and the wet-symbol score move into the feature
 * area. The chain then either returns control through FinishedDoAfterProcess or, in END, shows the
 * total win board and leaves the special game. Fields such as m_SGStatus, m_FeatureSymY and
 * m_FeaturePointCollectCount carry state between these steps, and ResetData clears the per-round
 * values on entry and exit.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    public class G95_FreeGame : SpecialGameBase
    {
        #region SerializeField Param (Controller)

        [Header("Controller")]
        [SerializeField]
        private WheelsBlockManagerEx m_WheelManager;                         //連線管理
        [SerializeField]
        private AwardControllerEx m_AwardCtrl;                               //得獎次數、金額控制器
        [SerializeField]
        private G95_FreeGameBoard m_OpeningBoard;
        [SerializeField]
        private G95_TotalWinBoard m_TotalWinBoard;

        #endregion

        #region SerializeField Param (Objects)

        [Header("Objects")]
        [SerializeField]
        private G95_FeatureAreaCtrl m_FeatureAreaCtrl;
        [SerializeField]
        private Animator m_FreeSpinUpAnim;
        [SerializeField]
        private GameObject m_GunObj;
        [SerializeField]
        private Animator m_FeatureCollectAnim;
        [SerializeField]
        private GameObject[] m_FeaturePointAry;

        #endregion

        /// <summary>
        /// Last state read in GetRequest. END routes CheckShowNextProcess to the win board, and
        /// only PROCESS lets OnFeatureCollectShowComplete go on.
        /// </summary>
        private SlotGameEx.SpecialGameState m_SGStatus;
        private int m_CurrentSpinTimes;
        private int m_TotalSpinTimes;
        /// <summary>
        /// In END this holds the server total minus the feature win, so the award controller and
        /// the win board can show the two parts apart.
        /// </summary>
        private double m_TotalWinValue;
        private double m_FinalWinValue;
        private long m_FeatureWinValue;
        /// <summary>
        /// Set in Awake from the number of point slots; it caps m_FeaturePointCollectCount so it
        /// can be used as an index into m_FeaturePointAry.
        /// </summary>
        private int m_FeaturePointAmount;
        /// <summary>
        /// Points collected so far, from key "7" on recovery or counted up one per collect effect.
        /// It is compared with the level thresholds 1, 3 and 6.
        /// </summary>
        private int m_FeaturePointCollectCount;
        private SlotGameEx.WinType m_WinType;
        /// <summary>
        /// The sg_map of the END reply, kept so AfterHideWinBoard can rebuild the wheel strips from
        /// its key "3" after the board closes.
        /// </summary>
        private JSON m_EndJsonData;

        /// <summary>
        /// One strip per wheel. ChangeFakWheelData rewrites its arrays in place, so later reads see
        /// the swapped symbol IDs.
        /// </summary>
        private List<short[]> m_FakeWheelDataAry;
        private List<SlotGameEx.WheelBlockResultArgs> m_WheelBlockResultArgsList;

        


        private AudioSource m_Music;
        private bool m_IsMusicLower;


        /// <summary>
        /// Row of the feature symbol on wheel index 4, read from key "4". A value of -1 means none
        /// this spin, which skips the extra-spin and gun steps.
        /// </summary>
        private int m_FeatureSymY = -1;


        //特點數要累積的特點值
        private readonly int[] m_FeaturePointsLevelAry = new int[] { 1, 3, 6 };

        /// <summary>
        /// Board events are hooked once here, while wheel-manager events are hooked per spin in
        /// WheelSpin. OnDestroy removes both, plus any FeatureShowCtrl handlers still attached.
        /// </summary>
        private void Awake()
        {
            m_FreeSpinUpAnim.gameObject.SetActive(false);
            m_FeaturePointAmount = m_FeaturePointAry.Length;
            m_OpeningBoard.Event_AppearComplete += OnOpeningBoardPlayLoopAnim;
            m_OpeningBoard.Event_HideComplete += OnOpenBoardExitComplete;
            m_TotalWinBoard.Event_Finished += OnTotalWinBoardExitComplete;
            m_TotalWinBoard.gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            m_WheelManager.Event_Finished -= OnWheelManagerFinished;
            m_OpeningBoard.Event_AppearComplete -= OnOpeningBoardPlayLoopAnim;
            m_OpeningBoard.Event_HideComplete -= OnOpenBoardExitComplete;
            m_TotalWinBoard.Event_Finished -= OnTotalWinBoardExitComplete;
            G95_GameManager.Instance.FeatureShowCtrl.Event_SprayShowFinished -= OnSpraySymbolFinished;
            G95_GameManager.Instance.FeatureShowCtrl.Event_FeatureWinMoveEnd -= OnShowSymbolScoreFinished;
            G95_GameManager.Instance.FeatureShowCtrl.Event_FeatureShowAllFinished -= OnFeatureAllFinished;
        }

        /// <summary>
        /// Only resets and sends the request; the INIT reply then comes back through GetRequest and
        /// shows the opening board.
        /// </summary>
        public override void EnterSpecialGameOpening(JSON JsonData)
        {
            IsExecuting = true;
            ResetData();
            SendFeverCommand(null);
        }

        /// <summary>
        /// Skips the opening board and rebuilds the on-screen state from the saved sg_map instead.
        /// </summary>
        public override void Recovery(JSON JsonData)
        {
            IsExecuting = true;
            ResetData();
            ReceiveRecoveryData(JsonData);
        }

        /// <summary>
        /// Starts the wheels spinning with no result first, then sends the request;
        /// ReceiveProcessData later passes the result to SpinRequest so the wheels can stop on it.
        /// </summary>
        public override void DoProcess()
        {
            PlayBGM();
            WheelSpin();
            SendFeverCommand(null);
        }

        public override void DoAfterShowAward()
        {
            // Waits 1 s after a spin with no win and 0.25 s otherwise. Every tween here carries
            // the id G95ProcessTween.
            float delay = (m_WinType == SlotGameEx.WinType.NONE) ? 1f : 0.25f;
            DOVirtual.DelayedCall(delay, DelayToDoAfterShowAward, false).SetId("G95ProcessTween");
        }

        /// <summary>
        /// Order of priority: the extra-spin symbol first, then wet-symbol scores, otherwise
        /// straight on. Both effect paths come back to CheckShowNextProcess through their own
        /// callbacks.
        /// </summary>
        private void DelayToDoAfterShowAward()
        {
            m_AwardCtrl.Reset();
            if (m_FeatureSymY > -1)
            {
                ShowFreeSpinUp();
            }
            else if (G95_GameManager.Instance.FeatureShowCtrl.HaveWetSymbol())
            {
                ShowSymbolScore();
            }
            else
            {
                CheckShowNextProcess();
            }
        }

        private void CheckShowNextProcess()
        {
            // Clears the effect objects and shows again the wheel-4 feature symbol that
            // ShowGunShotAnim hid.
            m_FreeSpinUpAnim.gameObject.SetActive(false);
            m_GunObj.SetActive(false);
            if (m_FeatureSymY > -1)
            {
                G95_GameManager.Instance.WheelCtrl.GetSymbolByIndex(4, m_FeatureSymY).Show();
            }

            // END stops the music and opens the win board after the shared delay. Otherwise the
            // music is restored; a win type below BIG_WIN, by enum order, adds a 0.5 s wait before
            // handing back.
            if (m_SGStatus == SlotGameEx.SpecialGameState.END)
            {
                StopBGM();
                DOVirtual.DelayedCall(SlotGameEx.SlotGameDataEx.s_fWinBoardShowDelayTime, ShowWinBoard, true).SetId("G95ProcessTween");
            }
            else
            {
                TweenBGMHigher(0.5f);
                if (m_WinType < SlotGameEx.WinType.BIG_WIN)
                {
                    DOVirtual.DelayedCall(0.5f, FinishedDoAfterProcess, true).SetId("G95ProcessTween");
                }
                else
                {
                    FinishedDoAfterProcess();
                }
            }
        }

        /// <summary>
        /// Leaves the spin counts, m_SGStatus and m_WinType alone; the next parsed reply overwrites
        /// them.
        /// </summary>
        private void ResetData()
        {
            m_EndJsonData = null;
            m_TotalWinValue = 0d;
            m_FinalWinValue = 0d;
            m_FeatureWinValue = 0L;
            m_FeatureSymY = -1;
            m_FeaturePointCollectCount = 0;
            // The lists are created lazily on the first parse, so they may still be null here.
            if (m_FakeWheelDataAry != null)
            {
                m_FakeWheelDataAry.Clear();
            }
            if (m_WheelBlockResultArgsList != null)
            {
                m_WheelBlockResultArgsList.Clear();
            }
            m_FreeSpinUpAnim.gameObject.SetActive(false);
            m_GunObj.SetActive(false);
        }

        public override void GetRequest(JSON JsonData)
        {
            // Any state other than INIT, PROCESS or END is ignored after being stored.
            m_SGStatus = (SlotGameEx.SpecialGameState)JsonData.ToInt("sg_state");
            switch (m_SGStatus)
            {
                case SlotGameEx.SpecialGameState.INIT:
                    ReceiveInitData(JsonData);
                    break;
                case SlotGameEx.SpecialGameState.PROCESS:
                case SlotGameEx.SpecialGameState.END:
                    ReceiveProcessData(JsonData);
                    break;
            }
        }

        private void ReceiveInitData(JSON JsonData)
        {
            JSON sgJsonData = JsonData.ToJSON("sg_map");
            ParseSpinTimes(sgJsonData);
            m_CurrentSpinTimes = m_TotalSpinTimes;
            ParseFakeWheelData(sgJsonData);
            // The opening wheels use the strips from key "3". The feature area is zeroed and
            // symbol prefabs cleared before the board's events drive the scenery change and
            // FinishEnterGameOpening.
            G95_GameManager.Instance.WheelCtrl.SetWheelData(m_FakeWheelDataAry, null);
            m_FeatureAreaCtrl.SetText(0d);
            G95_GameManager.Instance.SymbolShowCtrl.ClearAllPrefab();
            m_OpeningBoard.ShowBoard();
        }

        private void ReceiveRecoveryData(JSON JsonData)
        {
            JSON sgJsonData = JsonData.ToJSON("sg_map");
            ParseSpinTimes(sgJsonData);
            // Passing current + 1 shows total - current remaining; for example, current 3 of 10
            // shows 7.
            SetFreeGameBar(m_CurrentSpinTimes + 1, m_TotalSpinTimes);

            // With any points collected, the start-game strips are taken over, and both the
            // visible symbols and the strips are swapped to match the levels already reached.
            m_FeaturePointCollectCount = sgJsonData.ToInt("7");
            if (m_FeaturePointCollectCount > 0)
            {
                SlotGameEx.WheelDataArgs wheelData = G95_GameManager.Instance.GetStartGameWheelData();
                m_FakeWheelDataAry = wheelData.FakeWheelDataAry;
                ChangeResultData();
                ChangeFakWheelData();
            }

            G95_GameManager.Instance.SceneryCtrl.ShowFreeGameScenery();
            m_FeatureWinValue = sgJsonData.ToInt64("6");
            m_FeatureAreaCtrl.SetText(m_FeatureWinValue);
            // Starts the state named after the count, such as "3", at normalized time 0.9, so it
            // lands near the end pose instead of replaying the collect.
            m_FeatureCollectAnim.Play(m_FeaturePointCollectCount.ToString(), 0, 0.9f);
            DOVirtual.DelayedCall(0.5f, FinishRecovery, false).SetId("G95ProcessTween");
        }

        private void ReceiveProcessData(JSON JsonData)
        {
            JSON sgJsonData = JsonData.ToJSON("sg_map");
            ParseSpinTimes(sgJsonData);
            // Key "2" holds the wheel result, "6" the feature win, "4" the feature-symbol row and
            // "5" the wet-symbol data handed to FeatureShowCtrl.
            SlotGameEx.WheelBlockResultArgs resultArgs = MainGameHostEx.MonoRef.ParseWheelResultData(sgJsonData.ToJSON("2"));
            m_FeatureWinValue = sgJsonData.ToInt64("6");
            m_FeatureSymY = sgJsonData.ToInt("4");
            G95_GameManager.Instance.FeatureShowCtrl.SetData(sgJsonData.ToArray<JSON>("5"));

            double thisWinValue = JsonData.ToDouble("this_win_amount");
            m_TotalWinValue = JsonData.ToDouble("total_win_amount");
            m_WinType = (SlotGameEx.WinType)JsonData.ToInt("win_type");

            // For END the server total includes the feature win. It is kept as the final value,
            // and only the rest goes to the award controller; for example, a total of 500 with a
            // feature win of 200 gives an award total of 300 and a final of 500. Keys "8" and "9"
            // replace the win type and this-win amount.
            if (m_SGStatus == SlotGameEx.SpecialGameState.END)
            {
                m_EndJsonData = sgJsonData;
                m_FinalWinValue = m_TotalWinValue;
                m_TotalWinValue -= m_FeatureWinValue;
                m_WinType = (SlotGameEx.WinType)sgJsonData.ToInt("8");
                thisWinValue = sgJsonData.ToDouble("9");
            }

            if (m_WheelBlockResultArgsList == null)
            {
                m_WheelBlockResultArgsList = new List<SlotGameEx.WheelBlockResultArgs>();
            }
            // The list is reused and always holds this single spin's result.
            m_WheelBlockResultArgsList.Clear();
            m_WheelBlockResultArgsList.Add(resultArgs);

            // Armed before SpinRequest, so the award data is ready when the wheels stop.
            m_AwardCtrl.Init(thisWinValue, m_TotalWinValue, m_WinType, m_WheelBlockResultArgsList, (SlotGameEx.GameStatusArgs)null, 2f);
            m_WheelManager.SpinRequest(m_WheelBlockResultArgsList);
        }

        private void ParseSpinTimes(JSON SgJsonData)
        {
            m_CurrentSpinTimes = SgJsonData.ToInt("0");
            m_TotalSpinTimes = SgJsonData.ToInt("1");
        }

        protected override void SetFreeGameBar(int CurrentTimes, int TotalTimes)
        {
            // Converts the spin index into remaining spins: current 1 of 10 shows 10, and current
            // 10 of 10 shows 1.
            int remainTimes = TotalTimes - CurrentTimes + 1;
            base.SetFreeGameBar(remainTimes, TotalTimes);
        }

        private void ParseFakeWheelData(JSON SgJsonData)
        {
            JSON wheelJsonData = SgJsonData.ToJSON("3");
            if (m_FakeWheelDataAry == null)
            {
                m_FakeWheelDataAry = new List<short[]>();
            }
            m_FakeWheelDataAry.Clear();

            // Only keys "0" to count-1 are looked up, in number order, so wheel order follows the
            // key numbers rather than the order of the fields.
            int count = wheelJsonData.fields.Count;
            for (int i = 0; i < count; i++)
            {
                string key = i.ToString();
                if (wheelJsonData.fields.ContainsKey(key))
                {
                    short[] wheelData = wheelJsonData.ToArray<short>(key);
                    m_FakeWheelDataAry.Add(wheelData);
                }
            }
        }

        /// <summary>
        /// Each count threshold that has been reached adds one swap: at 1 or more, 12 becomes 22;
        /// at 3 or more, 11 becomes 21; at 6 or more, 10 becomes 20. Because the checks use &gt;=,
        /// earlier swaps stay active; with a count of 3, IDs 12 and 11 are swapped and 10 is not.
        /// The strips are then pushed back to the wheels.
        /// </summary>
        private void ChangeFakWheelData()
        {
            if (m_FakeWheelDataAry == null)
            {
                return;
            }

            for (int i = 0; i < m_FakeWheelDataAry.Count; i++)
            {
                short[] wheelData = m_FakeWheelDataAry[i];
                for (int j = 0; j < wheelData.Length; j++)
                {
                    if (m_FeaturePointCollectCount >= m_FeaturePointsLevelAry[0] && wheelData[j] == 12)
                    {
                        wheelData[j] = 22;
                    }
                    else if (m_FeaturePointCollectCount >= m_FeaturePointsLevelAry[1] && wheelData[j] == 11)
                    {
                        wheelData[j] = 21;
                    }
                    else if (m_FeaturePointCollectCount >= m_FeaturePointsLevelAry[2] && wheelData[j] == 10)
                    {
                        wheelData[j] = 20;
                    }
                }
            }
            G95_GameManager.Instance.WheelCtrl.SetWheelData(m_FakeWheelDataAry, null);
        }

        /// <summary>
        /// Only called on recovery, when the count is above 0, so ID 12 needs no level check.
        /// Visible symbols get their wet version from FeatureShowCtrl.
        /// </summary>
        private void ChangeResultData()
        {
            G95_GameManager.Instance.SymbolShowCtrl.ClearAllPrefab();
            int symbolAmount = G95_GameManager.Instance.WheelCtrl.WheelAry[0].SymbolAmount;
            for (int x = 0; x < G95_GameManager.Instance.WheelCtrl.WheelAmount; x++)
            {
                for (int y = 0; y < symbolAmount; y++)
                {
                    UGUI_SymbolEx symbol = G95_GameManager.Instance.WheelCtrl.GetSymbolByIndex(x, y);
                    int symbolID = symbol.m_SymbolInfo.SymbolID;
                    if (symbolID == 12
                        || (m_FeaturePointCollectCount >= m_FeaturePointsLevelAry[1] && symbolID == 11)
                        || (m_FeaturePointCollectCount >= m_FeaturePointsLevelAry[2] && symbolID == 10))
                    {
                        symbol.ChangeSymbol(G95_GameManager.Instance.FeatureShowCtrl.GetWetSymInfo(symbolID));
                    }
                }
            }
        }

        private void WheelSpin()
        {
            m_AwardCtrl.Reset();
            SetFreeGameBar(m_CurrentSpinTimes, m_TotalSpinTimes);
            // Removing before adding keeps repeated spins from attaching the handler twice;
            // AfterWheelsAllStopped detaches it again.
            m_WheelManager.Event_Finished -= OnWheelManagerFinished;
            m_WheelManager.Event_Finished += OnWheelManagerFinished;
            m_WheelManager.Spin(null);
        }

        private void AfterWheelsAllStopped()
        {
            m_WheelManager.Event_Finished -= OnWheelManagerFinished;
            // Places the extra-spin animator over the wheel-4 feature symbol before the award
            // shows; it is only played later, in ShowFreeSpinUp.
            if (m_FeatureSymY > -1)
            {
                m_FreeSpinUpAnim.transform.position = G95_GameManager.Instance.WheelCtrl.GetSymbolByIndex(4, m_FeatureSymY).transform.position;
                m_FreeSpinUpAnim.gameObject.SetActive(true);
            }
            FinishedToShowAward();
        }

        /// <summary>
        /// Starts the Appear clip. The chain goes on through the public handlers
        /// OnFreeSpinUpAnimNeedShowLineEffect, OnNeedCollectFeaturePoints and
        /// OnFreeSpinUpAnimComplete, which this class never calls itself.
        /// </summary>
        private void ShowFreeSpinUp()
        {
            G95_GameManager.Instance.SymbolShowCtrl.HideAnimObj(4, m_FeatureSymY);
            m_FreeSpinUpAnim.Play("Appear", 0, 0f);
            PlayAudioWithFreeSpinPlus();
        }

        private void ShowFreeSpinUpCollectLine()
        {
            // The effect flies from the extra-spin position to the bottom spin button, then calls
            // AfterFreeSpinUp.
            G95_GameManager.Instance.CollectEffectCtrl.ShowFreeSpinUpMoveEffect(m_FreeSpinUpAnim.transform.position, SlotGameEx.SlotGameDataEx.s_BottomSpinBtnPosV3, OnFreeSpinUpLineEffectComplete);
        }

        private void AfterFreeSpinUp()
        {
            G95_GameManager.Instance.CollectEffectCtrl.ShowCollectEndEffect(SlotGameEx.SlotGameDataEx.s_BottomSpinBtnPosV3);
            DOVirtual.DelayedCall(0.25f, ReshowFreeSpinTimes, false).SetId("G95ProcessTween");
        }

        private void ReshowFreeSpinTimes()
        {
            // Shows total - current remaining; for example, current 4 of 11 shows 7.
            SetFreeGameBar(m_CurrentSpinTimes + 1, m_TotalSpinTimes);
        }

        private void AfterFreeSpinUpAnimComplete()
        {
            // Goes on to the score move only when every point slot is filled; otherwise the chain
            // continues from OnFeatureCollectShowComplete.
            if (m_FeaturePointCollectCount >= m_FeaturePointAmount)
            {
                m_FreeSpinUpAnim.Play("Wait", 0, 0f);
                ShowSymbolScore();
            }
        }

        private void ShowCollectPointsLineEffect()
        {
            // Counts up before indexing, so the first point flies to slot 0. Stopping at
            // m_FeaturePointAmount keeps the index in range.
            if (m_FeaturePointCollectCount < m_FeaturePointAmount)
            {
                m_FeaturePointCollectCount++;
                Vector3 targetPos = m_FeaturePointAry[m_FeaturePointCollectCount - 1].transform.position;
                G95_GameManager.Instance.CollectEffectCtrl.ShowCollectEffect(m_FreeSpinUpAnim.transform.position, targetPos, OnCollectFeaturePointsComplete);
                PlayAudioWithFeaturePointCollecting();
            }
        }

        private void ShowCollectFeaturePoints()
        {
            m_FeatureCollectAnim.Play(m_FeaturePointCollectCount.ToString(), 0, 0f);
            // Strips change only on the collect that lands exactly on a threshold.
            if (IsFeaturePointsLevelReached())
            {
                ChangeFakWheelData();
            }
        }

        private bool IsFeaturePointsLevelReached()
        {
            // Exact matches mean only the steps that reach 1, 3 or 6 count, not the ones between.
            return m_FeaturePointCollectCount == m_FeaturePointsLevelAry[0]
                || m_FeaturePointCollectCount == m_FeaturePointsLevelAry[1]
                || m_FeaturePointCollectCount == m_FeaturePointsLevelAry[2];
        }

        private void ShowGunShotAnim()
        {
            // The gun takes the extra-spin effect's place, and the feature symbol stays hidden
            // until CheckShowNextProcess shows it.
            m_GunObj.transform.position = m_FreeSpinUpAnim.transform.position;
            m_GunObj.SetActive(true);
            m_FreeSpinUpAnim.gameObject.SetActive(false);
            G95_GameManager.Instance.SymbolShowCtrl.HideSymbol(4, m_FeatureSymY);
        }

        private void SpraySymbol()
        {
            // Hooked per spray and removed inside OnSpraySymbolFinished, so each spray reports
            // once.
            G95_GameManager.Instance.FeatureShowCtrl.Event_SprayShowFinished += OnSpraySymbolFinished;
            G95_GameManager.Instance.FeatureShowCtrl.ShowSpray();
        }

        private void ShowSymbolScore()
        {
            // The first event updates the feature-area text, and the second goes on to
            // CheckShowNextProcess; each handler detaches itself.
            G95_GameManager.Instance.FeatureShowCtrl.Event_FeatureWinMoveEnd += OnShowSymbolScoreFinished;
            G95_GameManager.Instance.FeatureShowCtrl.Event_FeatureShowAllFinished += OnFeatureAllFinished;
            G95_GameManager.Instance.FeatureShowCtrl.MoveScoreToTarget(m_FeatureAreaCtrl.GetTextPos());
        }

        private void ShowWinBoard()
        {
            StopBGM();
            m_AwardCtrl.Reset();
            m_TotalWinBoard.gameObject.SetActive(true);
            // A positive feature win shows the two-part board: feature win, the rest, the final
            // total and the feature-area text. Otherwise only the final total is shown.
            if (m_FeatureWinValue > 0L)
            {
                m_TotalWinBoard.ShowTwoWinBoard(m_FeatureWinValue, m_TotalWinValue, m_FinalWinValue, m_FeatureAreaCtrl.GetText());
            }
            else
            {
                m_TotalWinBoard.ShowOneWinBoard(m_FinalWinValue);
            }
            // Swaps the scenery back while the board is still up; closing the board then leads to
            // AfterHideWinBoard.
            DOVirtual.DelayedCall(2.5f, BackToMainGameStyle, false).SetId("G95ProcessTween");
        }

        private void BackToMainGameStyle()
        {
            G95_GameManager.Instance.SceneryCtrl.ShowMaingameScenery();
            G95_GameManager.Instance.SymbolShowCtrl.ClearAllPrefab();
        }

        private void AfterHideWinBoard()
        {
            SlotGDK.Instance.Event_ShowWinAnimCount.Invoke(m_FinalWinValue, 1.5f);
            m_TotalWinBoard.gameObject.SetActive(false);
            // Must run before ResetData, which nulls m_EndJsonData and clears the strip list.
            ParseFakeWheelData(m_EndJsonData);
            G95_GameManager.Instance.WheelCtrl.SetWheelData(m_FakeWheelDataAry, null);
            // Drops any FeatureShowCtrl handlers still attached in case their events never fired.
            G95_GameManager.Instance.FeatureShowCtrl.Event_SprayShowFinished -= OnSpraySymbolFinished;
            G95_GameManager.Instance.FeatureShowCtrl.Event_FeatureWinMoveEnd -= OnShowSymbolScoreFinished;
            G95_GameManager.Instance.FeatureShowCtrl.Event_FeatureShowAllFinished -= OnFeatureAllFinished;
            ResetData();
            FinishSpecialGame();
        }

        #region Event Callbacks

        private void OnWheelManagerFinished()
        {
            AfterWheelsAllStopped();
        }

        private void OnOpeningBoardPlayLoopAnim()
        {
            G95_GameManager.Instance.SceneryCtrl.ShowFreeGameScenery();
        }

        private void OnOpenBoardExitComplete()
        {
            FinishEnterGameOpening();
        }

        private void OnTotalWinBoardExitComplete()
        {
            AfterHideWinBoard();
        }

        public void OnFreeSpinUpAnimNeedShowLineEffect()
        {
            ShowFreeSpinUpCollectLine();
        }

        private void OnFreeSpinUpLineEffectComplete()
        {
            AfterFreeSpinUp();
        }

        public void OnFreeSpinUpAnimComplete()
        {
            // Waits 0.5 s before deciding whether to go on to the score move.
            DOVirtual.DelayedCall(0.5f, AfterFreeSpinUpAnimComplete, false).SetId("G95ProcessTween");
        }

        public void OnNeedCollectFeaturePoints()
        {
            ShowCollectPointsLineEffect();
        }

        private void OnCollectFeaturePointsComplete()
        {
            ShowCollectFeaturePoints();
        }

        public void OnFeatureCollectShowComplete()
        {
            // A collect finishing in any state other than PROCESS stops the chain here.
            if (m_SGStatus != SlotGameEx.SpecialGameState.PROCESS)
            {
                return;
            }

            // A spray comes first: the gun shot after 0.5 s, then OnGunShotAnimComplete and
            // SpraySymbol. Wet-symbol scores come next, otherwise straight on.
            if (G95_GameManager.Instance.FeatureShowCtrl.CheckNeedSpraySymbol())
            {
                DOVirtual.DelayedCall(0.5f, ShowGunShotAnim, false).SetId("G95ProcessTween");
            }
            else if (G95_GameManager.Instance.FeatureShowCtrl.HaveWetSymbol())
            {
                ShowSymbolScore();
            }
            else
            {
                CheckShowNextProcess();
            }
        }

        public void OnGunShotAnimComplete()
        {
            SpraySymbol();
        }

        private void OnSpraySymbolFinished()
        {
            G95_GameManager.Instance.FeatureShowCtrl.Event_SprayShowFinished -= OnSpraySymbolFinished;
            ShowSymbolScore();
        }

        private void OnShowSymbolScoreFinished()
        {
            G95_GameManager.Instance.FeatureShowCtrl.Event_FeatureWinMoveEnd -= OnShowSymbolScoreFinished;
            // Animates the feature-area text up to the feature win from key "6".
            m_FeatureAreaCtrl.SetTextWithAnima(m_FeatureWinValue);
        }

        private void OnFeatureAllFinished()
        {
            G95_GameManager.Instance.FeatureShowCtrl.Event_FeatureShowAllFinished -= OnFeatureAllFinished;
            CheckShowNextProcess();
        }

        #endregion

        #region Audio

        private void PlayBGM()
        {
            // Only the first call starts the loop, hooks the award events that lower the volume
            // and pauses the main-game music over 0.5 s.
            if (m_Music == null)
            {
                m_IsMusicLower = false;
                m_Music = SlotAudioManager.Instance.PlayLoop("fg_music");
                AwardControllerEx.s_StartShowBingoEvent += OnTweenBGMLower;
                AwardControllerEx.s_BeforeDoBingoAlarm += OnTweenBGMLower;
                MainGameHostEx.MonoRef.SetMainGameBGMPause(0.5f);
            }
        }

        private void StopBGM()
        {
            // Unhooks the events, fades to 0.01 over 0.25 s, then stops the music and nulls it so
            // the next PlayBGM starts it fresh.
            AwardControllerEx.s_StartShowBingoEvent -= OnTweenBGMLower;
            AwardControllerEx.s_BeforeDoBingoAlarm -= OnTweenBGMLower;
            if (SlotAudioManager.Instance != null && m_Music != null)
            {
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, 0.01f, 0.25f, () =>
                {
                    SlotAudioManager.Instance.Stop(m_Music);
                    m_Music = null;
                });
            }
        }

        private void OnTweenBGMLower()
        {
            TweenBGMLower(0.1f, 0.5f);
        }

        public void TweenBGMLower(float VolumeValue = 0.1f, float TweenTime = 0.5f)
        {
            if (m_Music != null)
            {
                // The flag lets TweenBGMHigher restore full volume only after a lowering.
                m_IsMusicLower = true;
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, VolumeValue, TweenTime, null);
            }
        }

        public void TweenBGMHigher(float TweenTime = 0.5f)
        {
            if (m_Music != null && m_IsMusicLower)
            {
                m_IsMusicLower = false;
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, 1f, TweenTime, null);
            }
        }

        private void PlayAudioWithFreeSpinPlus()
        {
            SlotAudioManager.Instance.PlayOnce("sk_featuregun_+1", null, true);
        }

        private void PlayAudioWithFeaturePointCollecting()
        {
            // Runs after the count has gone up, so a different sound plays on the step that
            // reaches a threshold.
            if (IsFeaturePointsLevelReached())
            {
                SlotAudioManager.Instance.PlayOnce("sk_featuregun_+p", null, true);
            }
            else
            {
                SlotAudioManager.Instance.PlayOnce("sk_featuregun_+pl", null, true);
            }
        }

        #endregion
    }
}
