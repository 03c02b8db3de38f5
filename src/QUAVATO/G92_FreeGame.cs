/*
 * Runs slot 92's free-game bonus as a special game driven by server packets. GetRequest routes
 * each response by its sg_state to the init or process handler, which parse the sg_map object and
 * give the reels, clouds, lanterns and award display their data. On entry a start board appears;
 * its hide event starts a scene transition, a background swap and a coroutine that opens each
 * scatter on the reels and flies lights to the clouds before FinishEnterGameOpening. Each
 * DoProcess spins the reels and sends a command; the reply supplies the stop result, and the
 * reels' finish event leads to the award display and then DoAfterShowAward. In the END state a win
 * board appears and its hide event transitions back to the main game before FinishSpecialGame,
 * while Recovery rebuilds counters, clouds and lanterns from saved data instead of playing the
 * opening.
 */
using DG.Tweening;
using QUAVATO.SlotGameEx;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    /// <summary>
    /// Slot 92, FreeGame 免費遊戲主流程
    /// </summary>
    public class G92_FreeGame : SpecialGameBase
    {
        #region Field

        /// <summary>
        /// Reel manager that spins and stops the reels; its finish event is bound for each spin in
        /// WheelSpin and removed once the reels stop.
        /// </summary>
        [Header("Controller")]
        [SerializeField] private WheelsBlockManagerEx m_WheelManager = default;
        /// <summary>
        /// Gets each spin's win values and result in ReceiveProcessData, and is reset before every
        /// spin, after each award display and before the win board.
        /// </summary>
        [SerializeField] private AwardControllerEx m_AwardCtrl = default;
        /// <summary>
        /// Transition object; it is switched off and then on to replay the transition both when
        /// entering and when leaving the free game.
        /// </summary>
        [SerializeField] private GameObject m_ChangeSceneObjs = default;
        /// <summary>
        /// Free-game background whose alpha is set to 1 on entry or recovery and to 0 when
        /// returning to the main game.
        /// </summary>
        [SerializeField] private CanvasGroup m_FreeGameBG = default;

        /// <summary>
        /// The start board shows the total spin count and the win board the total win; their hide
        /// events, bound in Awake, drive the next stage.
        /// </summary>
        [Header("Board")]
        [SerializeField] private G92_FreeGameBoard m_StartBoard = default;
        [SerializeField] private G92_FreeGameBoard m_WinBoard = default;

        /// <summary>
        /// Scatter opening controllers, used in order, one for each scatter found during the
        /// opening, so there must be at least as many as scatters that can open.
        /// </summary>
        [SerializeField] private G92_ScatterOpenAnimCtrl[] m_ScatterAry = default;
        /// <summary>
        /// Light objects indexed by each flight's open index, so the length must cover the largest
        /// open count in the status array.
        /// </summary>
        [SerializeField] private AutoDespawnObj[] m_ScatterLightAry = default;
        /// <summary>
        /// Per-wheel backgrounds indexed by wheel: one is enabled as each scatter opens, and the
        /// first five are disabled after the win board hides.
        /// </summary>
        [SerializeField] private GameObject[] m_ScatterBGAry = default;

        /// <summary>
        /// Delays in scaled seconds from the start of a transition to the background swap and to
        /// the next stage, 1.5 s and 3 s by default.
        /// </summary>
        [Header("Changer")]
        [SerializeField] private float m_AllMaskTime = 1.5f;
        [SerializeField] private float m_AllFlyOutTime = 3f;

        /// <summary>
        /// Base light flight time for 98 units of distance, and the pause used twice after all
        /// scatters have shown.
        /// </summary>
        [Header("Others")]
        [SerializeField] private float m_LightFlyBaseDuration = 0.5f;
        [SerializeField] private float m_WaitForAfterScatterShowOverTime = 0.5f;

        // Status
        private SlotGameEx.SpecialGameState m_SGStatus = default;

        // SG狀態列相關資訊
        private int m_CurrentSpinTimes = default;
        /// <summary>
        /// Raw counters from sg_map keys 0 and 1; SetFreeGameBar turns them into the count that is
        /// shown.
        /// </summary>
        private int m_TotalSpinTimes = default;

        // Result
        private double m_TotalWinValue = default;
        /// <summary>
        /// Set from the process response; DoAfterShowAward adds a 0.5 s pause only when it is below
        /// BigWin.
        /// </summary>
        private WinType m_WinType = default;

        // EndJson
        private JSON m_EndJsonData = default;

        // WheelResultList
        private List<short[]> m_NextRusultList = default;

        // FakeWheel Data
        private List<short[]> m_FakeWheelDataAry = default;

        // WheelResultArgs
        private List<WheelBlockResultArgs> m_WheelBlockResultArgsList = default;

        // FG牌摺Open狀態陣列
        private short[] m_FGOpenStatusAry = default;

        // Scatter使用控制Index
        private int m_ScatterUseIndex = -1;

        // Scatter看控制用布林
        private bool m_IsScatterOpened = false;
        /// <summary>
        /// Flags set by a scatter controller's callbacks; the opening coroutine clears both before
        /// each scatter and waits on the opened flag.
        /// </summary>
        private bool m_NeedCallLight = false;

        /// <summary>
        /// True when a response carries lantern data under key 4 but no Rotating feature; the reels
        /// then get their stop result only after the lantern has moved.
        /// </summary>
        private bool m_IsNoFeatureButOutLantern = false;

        // WaitUntil
        private WaitUntil m_WaitForEverScatterOpened = default;
        /// <summary>
        /// Cached WaitUntil instances that poll the flag getters; they are created the first time
        /// the opening coroutine runs.
        /// </summary>
        private WaitUntil m_WaitForEverScatterCallLight = default;

        /// <summary>
        /// m_WaitForALittleTime is built once from m_WaitForAfterScatterShowOverTime, so later
        /// changes to that field are not picked up; m_WaitForLightFlyTime is rebuilt for each
        /// scatter because its length depends on the flights.
        /// </summary>
        private WaitForSeconds m_WaitForALittleTime = default;
        private WaitForSeconds m_WaitForLightFlyTime = default;

        // Tween Keys
        private const string c_ChangeSceneTweenKey = "G92ChangeSceneTweenKey";

        // Audio
        /// <summary>BGM</summary>
        private AudioSource m_Music = default;

        // 主畫面壓低音樂
        private bool m_IsMusicLower = default;

        #endregion Field

        #region Unity

        /// <summary>
        /// The board hide events are bound once for the object's lifetime and unbound in OnDestroy.
        /// </summary>
        private void Awake()
        {
            m_StartBoard.Event_HideComplete += OnStartBoardHiding;
            m_WinBoard.Event_HideComplete += OnWinBoardHiding;
        }

        /// <summary>
        /// Stops any running opening coroutine, clears every scatter controller and unbinds all
        /// handlers; the lantern handler is removed only while the game manager instance still
        /// exists.
        /// </summary>
        private void OnDestroy()
        {
            StopAllCoroutines();

            // m_ScatterUseIndex is reused here as the loop counter, as it is in the opening
            // coroutine and ChangeMainBackground.
            m_ScatterUseIndex = 0;

            while (m_ScatterUseIndex < m_ScatterAry.Length)
            {
                var target = m_ScatterAry[m_ScatterUseIndex];

                target.SetData(-1, -1);

                m_ScatterUseIndex++;
            }

            m_WheelManager.Event_Finished -= OnWheelManagerFinished;
            m_StartBoard.Event_HideComplete -= OnStartBoardHiding;
            m_WinBoard.Event_HideComplete -= OnWinBoardHiding;

            if (G92_GameManager.Instance != null)
                G92_GameManager.Instance.LanternsCtrl.Event_MoveComplete -= OnAnotherLanternStopped;
        }

        #endregion Unity

        #region RunFlow

        #region Game

        /// <summary>
        /// 自主性B段(通知饋贈型)遊戲開始，初始化展示、設置初始資料或狀態
        /// </summary>
        /// <param name="JsonData">Response Data</param>
        public override void EnterSpecialGameOpening(JSON JsonData)
        {
            // Marks the special game as running; the INIT data later handled by GetRequest starts
            // the opening board.
            IsExecuting = true;

            SendFeverCommand();
        }

        /// <summary>
        /// 有Recovery的情況下
        /// 兩種機制: 1.自主性 2.Fever
        /// 在EnterGameOpening之前進行Recovery
        /// </summary>
        /// <param name="JsonData">包含中斷所需資料的JsonData</param>
        public override void Recovery(JSON JsonData)
        {
            IsExecuting = true;

            // Counters, clouds and lanterns are rebuilt from saved data and the background appears
            // at once; FinishRecovery runs after a fixed 1.5 s, with no opening boards.
            ReceiveRecoveryData(JsonData);
            m_FreeGameBG.alpha = 1f;
            DOVirtual.DelayedCall(1.5f, FinishRecovery).SetId("G92ProcessTween");
        }

        /// <summary>
        /// 自主性遊戲內容
        /// </summary>
        public override void DoProcess()
        {
            // The reels start spinning before the command goes out; ReceiveProcessData later hands
            // them their stop result through SpinRequest.
            WheelSpin();

            SendFeverCommand();
        }

        /// <summary>
        /// 全部流程執行完畢
        /// </summary>
        public override void DoAfterShowAward()
        {
            m_AwardCtrl.Reset();

            // On END the music fades out and the win board follows after the shared delay.
            // Otherwise music lowered for the award goes back to full and the round finishes, with
            // an extra 0.5 s pause for wins below BigWin.
            if (m_SGStatus == SpecialGameState.END)
            {
                StopBGM();

                DOVirtual.DelayedCall(SlotGameDataEx.s_fWinBoardShowDelayTime, ShowWinBoard).SetId("G92ProcessTween");
            }
            else
            {
                TweenBGMHigher();

                if (m_WinType < WinType.BigWin)
                    DOVirtual.DelayedCall(0.5f, FinishedDoAfterProcess).SetId("G92ProcessTween");
                else
                    FinishedDoAfterProcess();
            }
        }

        /// <summary>
        /// 接收Request封包反序列化的JSON資料 JSONData
        /// </summary>
        public override void GetRequest(JSON JsonData)
        {
            // The state is stored first; any state other than INIT, PROCESS or END is stored but
            // not handled.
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

        #endregion Game

        #region Start

        /// <summary>
        /// Demo中，GameStatus_INIT的時候
        /// 顯示FreeGame畫面
        /// </summary>
        /// <param name="JsonData">GameStatus_INIT時的SG Json Data</param>
        private void ReceiveInitData(JSON JsonData)
        {
            JSON sgMap = JsonData.ToJSON("sg_map");

            // Spin counters and fake reel strips are parsed first, because the start board shows
            // the total and the reels need their strips before the opening.
            ParseSpinTimes(sgMap);
            ParseFakeWheelData(sgMap);

            G92_GameManager.Instance.WheelCtrl.SetWheelData(m_FakeWheelDataAry);

            // 開啟Scatter個數陣列
            m_FGOpenStatusAry = sgMap.ToArray<short>("6");

            // The opening status array from key 6 is read before the board shows, because the
            // scatter coroutine indexes it by wheel.
            ShowOpening();
        }

        private void ReceiveRecoveryData(JSON JsonData)
        {
            JSON sgMap = JsonData.ToJSON("sg_map");

            ParseSpinTimes(sgMap);
            // Passing current + 1 makes the bar show one less than ChangeFreeBackground does: with
            // total 10 and current 3 it shows 10 - 4 + 1 = 7 instead of 8.
            SetFreeGameBar(m_CurrentSpinTimes + 1, m_TotalSpinTimes);

            // 開啟Scatter個數陣列
            m_FGOpenStatusAry = sgMap.ToArray<short>("6");
            G92_GameManager.Instance.CloudsCtrl.SetFGCloudsStatus(m_FGOpenStatusAry);

            var wheelPosAry = sgMap.ToArray<short>("7");

            // Key 7 must hold at least five positions, one per wheel, because the loop reads
            // indices 0 to 4.
            for (int i = 0; i < 5; i++)
            {
                G92_GameManager.Instance.CloudsCtrl.ReShowByWheel(i, wheelPosAry[i]);
            }

            // 燈籠
            JSON[] lanternsJson = sgMap.ToArray<JSON>("5");
            // Each lantern JSON becomes a G92_LanternData in the order received, and the
            // controller then redraws all of them at once.
            DynamicList<G92_LanternData> lanList = new DynamicList<G92_LanternData>();

            for (int i = 0, cnt = lanternsJson.Length; i < cnt; i++)
            {
                G92_LanternData lantemData = new G92_LanternData(lanternsJson[i]);
                lanList.Add(lantemData);
            }

            G92_GameManager.Instance.LanternsCtrl.ReShowLanterns(lanList);
        }

        #endregion Start

        #region Process

        /// <summary>
        /// Demo中，DoProcess時
        /// 接收封包處理方式
        /// </summary>
        /// <param name="JsonData">解出IG內容後的Spin要求封包結果</param>
        private void ReceiveProcessData(JSON JsonData)
        {
            JSON sgMap = JsonData.ToJSON("sg_map");

            ParseSpinTimes(sgMap);

            // Current Result
            WheelBlockResultArgs wheelBlockResultArgs = MainGameHostEx.MonoRef.ParseWheelResultData(sgMap.ToJSON("2"));
            // Fire data comes from key 8, and the burst check uses the feature list of the result
            // just parsed from key 2.
            G92_GameManager.Instance.DataMgr.SetFire((IList)sgMap["8"]);
            G92_GameManager.Instance.DataMgr.CheckPrepareBurse(wheelBlockResultArgs.FeaturList);

            double thisWinValue = JsonData.ToDouble("this_win_amount");
            // this_win_amount feeds the award for this spin; total_win_amount is kept for the win
            // board.
            m_TotalWinValue = JsonData.ToDouble("total_win_amount");

            m_WinType = (WinType)(JsonData.ToInt("win_type"));

            // Only the END packet's sg_map is kept, because ChangeMainBackground later parses the
            // main game's reel strips and fire data from it.
            if (m_SGStatus == SpecialGameState.END)
            {
                m_EndJsonData = sgMap;
            }

            // The list is reused: it is cleared and refilled with the single current result, so
            // the award controller and the reel manager see the same one-entry list.
            if (m_WheelBlockResultArgsList == null)
                m_WheelBlockResultArgsList = new List<WheelBlockResultArgs>();

            m_WheelBlockResultArgsList.Clear();
            m_WheelBlockResultArgsList.Add(wheelBlockResultArgs);

            m_AwardCtrl.Init(thisWinValue, m_TotalWinValue, m_WinType, m_WheelBlockResultArgsList, null);

            var lanternData = sgMap.fields.ContainsKey("4");

            // With a lantern but no Rotating feature, the stop result is held back until
            // OnAnotherLanternStopped calls SpinRequest; otherwise the reels get it now and any
            // lantern is created alongside.
            m_IsNoFeatureButOutLantern = wheelBlockResultArgs.FeaturList.FindIndex(d => d.FeatureSection == FeatureType.Rotating) == -1 && lanternData;

            if (m_IsNoFeatureButOutLantern)
            {
                CheckLanternIsOutOfPlace(new G92_LanternData(sgMap.ToJSON("4")));
            }
            else
            {
                m_WheelManager.SpinRequest(m_WheelBlockResultArgsList);

                if (lanternData)
                {
                    CheckLanternIsOutOfPlace(new G92_LanternData(sgMap.ToJSON("4")));
                }
            }
        }

        #endregion Process

        #endregion RunFlow

        #region Parse SGData

        /// <summary>
        /// 自行判斷需要的資訊
        /// 更新SG剩餘次數
        /// </summary>
        private void ParseSpinTimes(JSON SgJsonData)
        {
            // Keys 0 and 1 of sg_map hold the current and total spin counts used by the bar and
            // the start board.
            m_CurrentSpinTimes = SgJsonData.ToInt("0");
            m_TotalSpinTimes = SgJsonData.ToInt("1");
        }

        protected override void SetFreeGameBar(int CurrentTimes, int TotalTimes)
        {
            // Turns the counter into a remaining count that includes the current spin: with total
            // 10, current 1 shows 10 and current 10 shows 1.
            var showCurrentSpinTimes = TotalTimes - CurrentTimes + 1;

            base.SetFreeGameBar(showCurrentSpinTimes, TotalTimes);
        }

        private void ParseFakeWheelData(JSON SgJsonData)
        {
            // Reads keys "0", "1" and so on, up to the field count; a missing key is skipped
            // rather than ending the loop, so with only keys 0 and 2 (count 2) just key 0 is read.
            var fakeWheelDatas = SgJsonData.ToJSON("3");

            if (m_FakeWheelDataAry == null) m_FakeWheelDataAry = new List<short[]>();
            m_FakeWheelDataAry.Clear();

            for (int i = 0, cnt = fakeWheelDatas.fields.Count; i < cnt; i++)
            {
                var key = string.Empty + i;

                if (fakeWheelDatas.fields.ContainsKey(key))
                {
                    var wheelData = fakeWheelDatas.ToArray<short>(key);
                    m_FakeWheelDataAry.Add(wheelData);
                }
            }
        }

        private void ParseResultWheelData(JSON SgJsonData)
        {
            // Same scheme as ParseFakeWheelData but reads key 9, filling m_NextRusultList, which
            // goes with the fake strips to SetWheelData on return to the main game.
            if (m_NextRusultList == null) m_NextRusultList = new List<short[]>();
            m_NextRusultList.Clear();

            var wheelData = SgJsonData.ToJSON("9");
            var realWheelData = string.Empty;

            for (int i = 0, cnt = wheelData.fields.Count; i < cnt; i++)
            {
                realWheelData = string.Empty + i;

                if (wheelData.fields.ContainsKey(realWheelData))
                {
                    var wheelData2 = wheelData.ToArray<short>(realWheelData);
                    m_NextRusultList.Add(wheelData2);
                }
            }
        }

        #endregion Parse SGData

        #region Show FreeGame Process

        private void ShowOpening()
        {
            m_StartBoard.gameObject.SetActive(true);
            // The board shows the total spin count; its hide event later calls ShowStartLanterns.
            m_StartBoard.ShowBoard(m_TotalSpinTimes);

            PlayOpenBoardAudio();
        }

        private void ShowStartLanterns()
        {
            // Switching off and then on makes Unity rerun the object's enable-time behaviour, so
            // the transition replays even if it was left active.
            m_ChangeSceneObjs.SetActive(false);
            m_ChangeSceneObjs.SetActive(true);

            PlayTransitionAudio();

            // Both calls use scaled time and share the change-scene tween id: the background swaps
            // at m_AllMaskTime and the scatter sequence starts at m_AllFlyOutTime, so the second
            // delay is expected to be the longer one.
            DOVirtual.DelayedCall(m_AllMaskTime, ChangeFreeBackground, false).SetId(c_ChangeSceneTweenKey);
            DOVirtual.DelayedCall(m_AllFlyOutTime, ShowNewCloudsStatus, false).SetId(c_ChangeSceneTweenKey);
        }

        private void ChangeFreeBackground()
        {
            // Clears the main-game lanterns and saves the current bet data before the clouds and
            // the bar take their free-game state; ChangeMainBackground shows that bet data again
            // later.
            G92_GameManager.Instance.LanternsCtrl.KillPrepareKillLantern();

            G92_GameManager.Instance.DataMgr.SaveNowBetData();

            G92_GameManager.Instance.CloudsCtrl.ShowAllClouds();
            G92_GameManager.Instance.LanternsCtrl.KillAllLanterns();

            SetFreeGameBar(m_CurrentSpinTimes, m_TotalSpinTimes);

            m_FreeGameBG.alpha = 1f;
        }

        private void ShowNewCloudsStatus()
        {
            StartCoroutine(DoShowNewCloudsStatus());
        }

        private IEnumerator DoShowNewCloudsStatus()
        {
            // The WaitUntil instances are created lazily and reused on later openings.
            if (m_WaitForEverScatterOpened == null)
                m_WaitForEverScatterOpened = new WaitUntil(CheckIsScatterOpend);

            if (m_WaitForEverScatterCallLight == null)
                m_WaitForEverScatterCallLight = new WaitUntil(CheckNeedCallLight);

            var tFlyTime = 0f;
            var nc = 0;
            var rotValue = 1;

            m_ScatterUseIndex = 0;

            // One entry per wheel, listing special symbols by visible row; the inner test treats
            // the value 1 as a scatter.
            var wheelSpecialSymbol = G92_GameManager.Instance.WheelCtrl.GetShowSpecialSymbolIDList();

            for (int i = 0, cnt = wheelSpecialSymbol.Count; i < cnt; i++)
            {
                // Wheels with an open count of zero are skipped; m_FGOpenStatusAry must have an
                // entry for every wheel in the list.
                if (m_FGOpenStatusAry[i] > 0)
                {
                    // 從上往下
                    for (int si = 0, scnt = wheelSpecialSymbol[i].Length; si < scnt; si++)
                    {
                        // 如果有Scatter，就進行Scatter點亮動畫與飛行
                        if (wheelSpecialSymbol[i][si] == 1)
                        {
                            // 取Bool判斷Scatter開啟完成與否
                            m_IsScatterOpened = false;
                            // Both flags are cleared before the controller is set up, so the wait
                            // below passes only once this scatter's own completion callback fires.
                            m_NeedCallLight = false;

                            // The symbol-show and scatter controllers take row si + 1, while the
                            // reel lookups use si itself.
                            G92_GameManager.Instance.SymbolShowCtrl.KillTargetPrefabe(i, si + 1);
                            UGUI_SymbolEx tSym = G92_GameManager.Instance.WheelCtrl.GetSymbolByVisibleSortedIndex(i, si);

                            // Controllers are used in order through m_ScatterUseIndex; the
                            // callbacks are assigned rather than added, so each opening replaces
                            // the previous ones.
                            m_ScatterAry[m_ScatterUseIndex].SetDepth(G92_GameManager.Instance.SymbolShowCtrl.CheckDepth(2, i, si + 1));

                            m_ScatterAry[m_ScatterUseIndex].SetData(i, si + 1);
                            m_ScatterAry[m_ScatterUseIndex].Event_CallLight = OnCallShowLight;
                            m_ScatterAry[m_ScatterUseIndex].Event_AnimComplete = OnScatterIsOpend;

                            m_ScatterAry[m_ScatterUseIndex].transform.position = tSym.transform.position;

                            // 播放Scatter開啟動畫
                            m_ScatterAry[m_ScatterUseIndex].PlayOpen(m_FGOpenStatusAry[i]);

                            PlayScatterOpenShowNumber();

                            tFlyTime = 0f;

                            // 播放Scatter飛出來，會依現在開啟顆數 飛N次
                            for (int fi = 0; fi < m_FGOpenStatusAry[i]; fi++)
                            {
                                // 讓Scatter從自己開始依序更上層發射，要一層一層打過去
                                nc = 4 - (fi + 1);
                                // nc runs from row 3 upward: open index 0 targets row 3, index 1
                                // row 2, index 2 row 1 and index 3 row 0; rotValue alternates the
                                // side of the curve, 1 for even indices and -1 for odd ones.
                                rotValue = fi % 2 == 0 ? 1 : -1;

                                Vector3 EndPos = Vector3.zero;

                                // 從上往下
                                EndPos = G92_GameManager.Instance.WheelCtrl.GetSymbolTransByVisibleSortedIndex(i, nc).position;

                                // When the target row is the scatter's own row, the light takes
                                // the looping path of fixed length; otherwise its time scales with
                                // distance, and tFlyTime keeps the longest flight.
                                if (nc == si)
                                {
                                    tFlyTime = Math.Max(tFlyTime, ShowLightToSelf(m_ScatterLightAry[fi], m_ScatterAry[m_ScatterUseIndex].transform.position, EndPos, i, fi, rotValue));
                                }
                                else
                                {
                                    tFlyTime = Math.Max(tFlyTime, ShowLight(m_ScatterLightAry[fi], m_ScatterAry[m_ScatterUseIndex].transform.position, EndPos, i, fi, rotValue));
                                }
                            }

                            // The fly sound plays only if at least one flight was started.
                            if (tFlyTime > 0)
                            {
                                PlayScatterFlghtFlyNumber();
                            }

                            m_ScatterBGAry[i].SetActive(true);

                            // Waits for the longest flight plus 0.5 s, then until the open
                            // animation reports completion; the symbol then becomes ID 20 plus the
                            // open count, so a count of 3 gives 23.
                            m_WaitForLightFlyTime = new WaitForSeconds(tFlyTime + 0.5f);
                            yield return m_WaitForLightFlyTime;
                            yield return m_WaitForEverScatterOpened;

                            tSym.ChangeSymbol(G92_GameManager.Instance.WheelCtrl.GetSymbolInfo((short)(20 + m_FGOpenStatusAry[i])));

                            m_ScatterUseIndex++;
                        }
                    }
                }
            }

            // After all scatters: pause, reset every controller and move it far from the reels,
            // pause again, then apply the cloud status and finish the opening.
            if (m_WaitForALittleTime == null)
                m_WaitForALittleTime = new WaitForSeconds(m_WaitForAfterScatterShowOverTime);

            yield return m_WaitForALittleTime;

            m_ScatterUseIndex = 0;

            while (m_ScatterUseIndex < m_ScatterAry.Length)
            {
                var target = m_ScatterAry[m_ScatterUseIndex];

                target.SetData(-1, -1);
                target.transform.position = new Vector3(500000f, 0f);

                m_ScatterUseIndex++;
            }

            yield return m_WaitForALittleTime;

            G92_GameManager.Instance.CloudsCtrl.SetFGCloudsStatus(m_FGOpenStatusAry);

            FinishEnterGameOpening();
        }

        private bool CheckNeedCallLight()
        {
            return m_NeedCallLight;
        }

        private bool CheckIsScatterOpend()
        {
            return m_IsScatterOpened;
        }

        private float ShowLight(AutoDespawnObj LightLine, Vector3 StartPos, Vector3 EndPos, int WheelIndex, int OpenIndex, int RotValue = 1)
        {
            // Quadratic Bezier from StartPos to EndPos, with the control point moved sideways by
            // half the distance; the duration is base × distance / 98, so 196 units with a 0.5 s
            // base take 1 s.
            LightLine.transform.position = StartPos;

            float lineDis = Vector3.Distance(EndPos, StartPos);
            Vector3 middlePos = StartPos;

            middlePos = middlePos + new Vector3(lineDis * 0.5f * RotValue, 0f);

            float flyTime = m_LightFlyBaseDuration;
            flyTime *= Mathf.Abs(lineDis) / 98f;

            // The light lives 0.5 s longer than its flight; when the tween completes, the cloud
            // for this wheel and open index is shown.
            LightLine.ResetExistTime(flyTime + 0.5f);
            LightLine.gameObject.SetActive(true);

            DOVirtual.Float(0f, 1f, flyTime, (tEmko) =>
            {
                var targetPos = SlotBaseFunc.SquareBezier(tEmko, StartPos, middlePos, EndPos);
                LightLine.transform.position = targetPos;
            }).SetEase(Ease.OutQuad).OnComplete(() => G92_GameManager.Instance.CloudsCtrl.ShowScatterCloudOut(WheelIndex, OpenIndex)).SetId("G92ProcessTween");

            return flyTime;
        }

        private float ShowLightToSelf(AutoDespawnObj LightLine, Vector3 StartPos, Vector3 EndPos, int WheelIndex, int OpenIndex, int RotValue = 1)
        {
            LightLine.transform.position = StartPos;

            // 自己到自己觸發，光會飛兩次，時間是x2做運算
            float flyTime = m_LightFlyBaseDuration * 2;

            // Loops back to the scatter's own row: two control points 200 units to the side, one
            // below and one above the start, form a cubic Bezier; the duration is fixed at twice
            // the base whatever the distance.
            Vector3 middlePos1 = StartPos + new Vector3(RotValue * 200, -100f);
            Vector3 middlePos2 = StartPos + new Vector3(RotValue * 200, 100f);

            LightLine.ResetExistTime(flyTime + 0.5f);
            LightLine.gameObject.SetActive(true);

            DOVirtual.Float(0f, 1f, flyTime, (tEmko) =>
            {
                var targetPos = SlotBaseFunc.CubeBezier(tEmko, StartPos, middlePos1, middlePos2, EndPos);
                LightLine.transform.position = targetPos;
            }).SetEase(Ease.OutQuad).OnComplete(() => G92_GameManager.Instance.CloudsCtrl.ShowScatterCloudOut(WheelIndex, OpenIndex)).SetId("G92ProcessTween");

            return flyTime;
        }

        #endregion Show FreeGame Process

        #region WheelSpin

        private void WheelSpin()
        {
            // Each spin resets the award, makes sure music is playing, updates the bar and clears
            // a prepared lantern before the reels start.
            m_AwardCtrl.Reset();

            PlayBGM();

            SetFreeGameBar(m_CurrentSpinTimes, m_TotalSpinTimes);
            G92_GameManager.Instance.LanternsCtrl.KillPrepareKillLantern();

            // Removing before adding keeps a single subscription even if an earlier spin's handler
            // was never removed.
            m_WheelManager.Event_Finished -= OnWheelManagerFinished;
            m_WheelManager.Event_Finished += OnWheelManagerFinished;

            m_WheelManager.Spin();
        }

        private void CheckLanternIsOutOfPlace(G92_LanternData LanternData)
        {
            // The one-shot move-complete handler is bound only in the no-feature case; it removes
            // itself and then releases the held stop result.
            if (m_IsNoFeatureButOutLantern)
            {
                G92_GameManager.Instance.LanternsCtrl.Event_MoveComplete -= OnAnotherLanternStopped;
                G92_GameManager.Instance.LanternsCtrl.Event_MoveComplete += OnAnotherLanternStopped;
            }

            G92_GameManager.Instance.LanternsCtrl.CreateOutLantern(LanternData);
        }

        #endregion WheelSpin

        #region ShowAward

        private void AfterWheelsAllStopped()
        {
            // The finish handler is removed so a later finish event cannot repeat the award step;
            // WheelSpin binds it again for the next spin.
            m_WheelManager.Event_Finished -= OnWheelManagerFinished;

            // 注意，不是雲
            // 這個函數代表這場spin流程已經結束(不一定結束FP)
            // 會開始顯示贏錢動畫
            FinishedToShowAward();
        }

        #endregion ShowAward

        #region End

        private void ShowWinBoard()
        {
            // The award is reset so no win display stays behind the board.
            m_AwardCtrl.Reset();

            m_WinBoard.gameObject.SetActive(true);
            m_WinBoard.ShowBoard(m_TotalWinValue);

            PlayEndBoardAudio();
        }

        private void AfterHideWinBoard()
        {
            // Hides the five per-wheel scatter backgrounds, replays the transition, and schedules
            // the main background swap and FinishSpecialGame with the same timings as the entry
            // transition.
            for (int i = 0; i < 5; i++)
            {
                m_ScatterBGAry[i].SetActive(false);
            }

            m_ChangeSceneObjs.SetActive(false);
            m_ChangeSceneObjs.SetActive(true);

            PlayTransitionAudio();

            DOVirtual.DelayedCall(m_AllMaskTime, ChangeMainBackground, false).SetId(c_ChangeSceneTweenKey);
            DOVirtual.DelayedCall(m_AllFlyOutTime, FinishSpecialGame, false).SetId(c_ChangeSceneTweenKey);
        }

        private void ChangeMainBackground()
        {
            // Restores the main game: hides the free background, clears the cloud status, shows
            // the saved bet data, loads fake and result strips and fire data (key 10) from the
            // stored END packet, then rebuilds the visible symbols.
            m_FreeGameBG.alpha = 0f;

            G92_GameManager.Instance.CloudsCtrl.SetFGCloudsStatus(null);

            G92_GameManager.Instance.DataMgr.ShowNowBetData();

            ParseFakeWheelData(m_EndJsonData);
            ParseResultWheelData(m_EndJsonData);

            G92_GameManager.Instance.WheelCtrl.SetWheelData(m_FakeWheelDataAry, m_NextRusultList);

            G92_GameManager.Instance.DataMgr.SetFire((IList)m_EndJsonData["10"]);

            G92_GameManager.Instance.SymbolShowCtrl.CreateAllShowingSymbolsOffclipping();

            m_ScatterUseIndex = 0;
        }

        #endregion End

        #region Events

        private void OnStartBoardHiding()
        {
            ShowStartLanterns();
        }

        private void OnWinBoardHiding()
        {
            AfterHideWinBoard();
        }

        private void OnWheelManagerFinished()
        {
            AfterWheelsAllStopped();
        }

        private void OnCallShowLight()
        {
            m_NeedCallLight = true;
        }

        private void OnScatterIsOpend()
        {
            m_IsScatterOpened = true;
        }

        private void OnAnotherLanternStopped()
        {
            // Unbinds first, so only the first lantern stop after this spin releases the reels.
            G92_GameManager.Instance.LanternsCtrl.Event_MoveComplete -= OnAnotherLanternStopped;
            m_WheelManager.SpinRequest(m_WheelBlockResultArgsList);
        }

        #endregion Events

        #region Audio

        private void PlayBGM()
        {
            // Music starts only when none is playing, so repeated spins keep one loop; starting it
            // also binds the award lowering events and pauses the main-game music.
            if (m_Music == null)
            {
                m_IsMusicLower = false;
                m_Music = SlotAudioManager.Instance.PlayLoop("sg_music");
                AwardControllerEx.s_StartShowBingoEvent += OnTweenBGMLower;
                AwardControllerEx.s_BeforeDoBingoAlarm += OnTweenBGMLower;
                MainGameHostEx.MonoRef.SetMainGameBGMPause(0.5f);
            }
        }

        /// <summary>
        /// Unbinds the lowering events, fades to 0.01 over 1 s, then stops the source and clears
        /// m_Music so the next PlayBGM starts a new loop.
        /// </summary>
        private void StopBGM()
        {
            AwardControllerEx.s_StartShowBingoEvent -= OnTweenBGMLower;
            AwardControllerEx.s_BeforeDoBingoAlarm -= OnTweenBGMLower;

            if (SlotAudioManager.Instance != null && m_Music != null)
            {
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, 0.01f, 1f, () =>
                {
                    SlotAudioManager.Instance.Stop(m_Music);
                    m_Music = null;
                });
            }
        }

        /// <summary>
        /// Drops the volume to 0.2 at once and marks the music as lowered, unlike TweenBGMLower,
        /// which fades.
        /// </summary>
        private void SetBGMLower()
        {
            // 設定當Bingo轉慢時，主畫面BGM也同步降低音量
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

        public void TweenBGMLower(float VolumeValue = 0f, float TweenTime = 0.5f)
        {
            // 設定當Bingo轉慢時，主畫面BGM也同步降低音量
            if (m_Music != null)
            {
                m_IsMusicLower = true;
                // Marking the music as lowered lets TweenBGMHigher know to restore it; by default
                // it fades to silence over 0.5 s.
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, VolumeValue, TweenTime);
            }
        }

        public void TweenBGMHigher(float TweenTime = 0.5f)
        {
            // 結束Bingo時，恢復Bingo轉慢時降低的主畫面BGM音量
            // 確認是否真的有被設定壓低BGM過
            if (m_Music != null && m_IsMusicLower)
            {
                m_IsMusicLower = false;
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, 1f, TweenTime);
            }
        }

        /// <summary>
        /// One-shot sound cues for the start board, the transitions, the scatter number, the
        /// scatter flight and the win board.
        /// </summary>
        private void PlayOpenBoardAudio()
        {
            SlotAudioManager.Instance.PlayOnce("92_Free_Numbers");
        }

        private void PlayTransitionAudio()
        {
            SlotAudioManager.Instance.PlayOnce("92_Free_Transitions");
        }

        private void PlayScatterOpenShowNumber()
        {
            SlotAudioManager.Instance.PlayOnce("92_Free_Scatter_Number");
        }

        private void PlayScatterFlghtFlyNumber()
        {
            SlotAudioManager.Instance.PlayOnce("92_Free_Scatter_Fly");
        }

        private void PlayEndBoardAudio()
        {
            SlotAudioManager.Instance.PlayOnce("92_Free_End");
        }

        #endregion Audio
    }
}
