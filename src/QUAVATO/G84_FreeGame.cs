/*
 * Runs the free-game round of a slot scene. Server replies arrive through GetRequest, and their
 * "sg_map" object is parsed into spin counts, fake reel strips and per-wheel feature counts. Those
 * values then drive the opening show, a spin or the end of the round. The opening show spins the
 * marked wheels while paw objects stamp feature wilds onto passing symbols, then calls
 * FinishEnterGameOpening. Each spin reports through the wheel manager's Event_Finished to
 * FinishedToShowAward, and DoAfterShowAward either continues or, at END, shows the win board,
 * whose hide callback restores the main-game scenery and calls FinishSpecialGame. Delayed calls
 * share one DOTween id so OnDestroy can cancel them together.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace QUAVATO
{
    public class G84_FreeGame : SpecialGameBase
    {
        [Header("Controller")]
        [SerializeField]
        private WheelsBlockManagerEx m_WheelManager;

        [SerializeField]
        private UGUI_WheelBlockControllerEx m_WheelCtrl;

        [SerializeField]
        private AwardControllerEx m_AwardCtrl;

        [Header("Show Objects")]
        [SerializeField]
        private G84_FreeGameWinBoard m_WinBoard;

        [SerializeField]
        private Animator[] m_BGChangeAnimrAry;

        [SerializeField]
        private G84_WheelEx[] m_WheelAry;

        [SerializeField]
        private Transform[] m_PawAry;

        [SerializeField]
        private SlotGameEx.WheelRotateInfo m_BeginRotateInfo;

        /// <summary>
        /// State read from "sg_state" in GetRequest; DoAfterShowAward checks it for END.
        /// </summary>
        private SlotGameEx.SpecialGameState m_SGStatus;
        /// <summary>
        /// Raw counts from "sg_map" keys "0" and "1"; SetFreeGameBar turns them into the spin
        /// number that is shown.
        /// </summary>
        private int m_CurrentSpinTimes;
        private int m_TotalSpinTimes;
        private double m_TotalWinValue;
        private SlotGameEx.WinType m_WinType;
        /// <summary>
        /// Set only when a reply has the END state and null otherwise; AfterHideWinBoard parses the
        /// reel strips again from it.
        /// </summary>
        private JSON m_EndJsonData;
        /// <summary>
        /// Reused list of reel strips, one short array per JSON key found, cleared at the start of
        /// every parse.
        /// </summary>
        private List<short[]> m_FakeWheelDataAry;

        /// <summary>
        /// Per-wheel count from key "4". A value above zero marks a wheel for the opening show, and
        /// during the show it counts the paw strikes left on that wheel.
        /// </summary>
        private int[] m_BeginShowWheelAry;
        /// <summary>
        /// Set by OnWheelStopped and polled each frame by the opening coroutine's WaitUntil.
        /// </summary>
        private bool m_IsBeginShowWheelStopped;
        /// <summary>
        /// Cached paw count; zero means it has not been read yet.
        /// </summary>
        private int m_BeginShowPawAmount;
        /// <summary>
        /// Limits the punch sound to one play until AddFeatureWild clears it.
        /// </summary>
        private bool m_IsPlayedNekoPunch;

        /// <summary>
        /// Kept so OnDestroy can stop the opening coroutine if it is still running.
        /// </summary>
        private Coroutine m_BeginCoroutine;
        private WaitUntil m_WaitForBeginShowWheelStopped;

        /// <summary>
        /// Shared id for every delayed call in this class, so one Kill call cancels all of them.
        /// </summary>
        private const string c_ProcessDelayKey = "G84FG_ProcessDelayTweenKey";

        #region PROPERTY
        /// <summary>
        /// 每次在第幾格讓貓掌打下去
        /// </summary>
        [Header("Property")]
        [Tooltip("每次在第幾格讓貓掌打下去")]
        [SerializeField]
        private int m_BeginShowNekoPunchIndex = 4;

        /// <summary>
        /// 隔幾顆打一次
        /// </summary>
        [Tooltip("隔幾顆打一次")]
        [SerializeField]
        private int m_BeginShowSymbolDistanceCount = 3;

        /// <summary>
        /// Per-wheel countdown of symbol changes until the next paw strike; the fixed size of 6
        /// means wheel indices must stay below 6.
        /// </summary>
        private int[] m_BeginShowNowDistanceCountAry = new int[6];
        /// <summary>
        /// Guards each wheel so Stop is called on it only once during the show.
        /// </summary>
        private bool[] m_IsCallBeginWheelStopAry = new bool[6];
        /// <summary>
        /// True from the moment a paw is placed until the wild is stamped one symbol change later.
        /// </summary>
        private bool[] m_CallNekoPunchAry = new bool[6];
        #endregion // PROPERTY

        #region MUSIC
        /// <summary>
        /// Looping track returned by PlayLoop; null means no free-game music is playing, which
        /// PlayBGM uses to avoid starting it twice.
        /// </summary>
        private AudioSource m_Music;
        /// <summary>
        /// Set by the lowering methods; TweenBGMHigher restores the volume only while this is true.
        /// </summary>
        private bool m_IsMusicLower;
        #endregion // MUSIC

        void Awake()
        {
            // Hides the paws before anything is shown; the first call also caches the paw count.
            SetPowEnable(false);
            m_WinBoard.Event_ClickEnterGameStartButton += OnHideWinBoard;
        }

        void OnDestroy()
        {
            if (m_BeginCoroutine != null)
                StopCoroutine(m_BeginCoroutine);

            m_WaitForBeginShowWheelStopped = null;

            // Unhooks the wheel events in case the object is destroyed during the opening show;
            // removing a handler that was never added has no effect in C#.
            for (int i = 0; i < m_WheelCtrl.WheelAmount; i++)
            {
                m_WheelAry[i].Event_SymbolChanged -= OnWheelChangeSymbol;
                m_WheelAry[i].Event_WheelStopped -= OnWheelStopped;
                m_WheelAry[i].Event_FGRotationMove -= OnRotateMove;
            }

            // Kills pending delayed calls so none of them runs on a destroyed object.
            DG.Tweening.DOTween.Kill(c_ProcessDelayKey, false);
            AwardControllerEx.s_StartShowBingoEvent -= OnTweenBGMLower;
            AwardControllerEx.s_BeforeDoBingoAlarm -= OnTweenBGMLower;

            m_WinBoard.Event_ClickEnterGameStartButton -= OnHideWinBoard;
            m_WheelManager.Event_Finished -= OnWheelAllFinished;
        }

        #region STATE
        /// <summary>
        /// <see cref="SpecialGameBase.EnterSpecialGameOpening(JSON)"/>
        /// </summary>
        public override void EnterSpecialGameOpening(JSON JsonData)
        {
            // Opens the round: switches the scenery, clears symbol prefabs and sends the fever
            // command. The opening show itself starts from ReceiveInitData when GetRequest gets
            // the INIT state.
            IsExecuting = true;
            SetPowEnable(false);
            G84_GameManager.Instance.SceneryCtrl.ShowFreeGame(true);
            G84_GameManager.Instance.SymbolShowCtrl.ClearAllPrefab();
            SendFeverCommand();
        }

        /// <summary>
        /// <see cref="SpecialGameBase.Recovery(JSON)"/>
        /// </summary>
        public override void Recovery(JSON JsonData)
        {
            // Rebuilds the round from saved data without replaying the opening: the strips come
            // back with wilds already stamped, the music starts, and the marked backgrounds go
            // straight to "Stay".
            IsExecuting = true;
            SetPowEnable(false);
            ReceiveRecoveryData(JsonData);
            PlayBGM();
            G84_GameManager.Instance.SceneryCtrl.ShowFreeGame(false);
            RecoveryWheelBGStyle();
            FinishRecovery();
        }

        /// <summary>
        /// <see cref="SpecialGameBase.DoProcess"/>
        /// </summary>
        public override void DoProcess()
        {
            // The bar is updated before the spin starts, so it shows the spin now being played.
            SetFreeGameBar(m_CurrentSpinTimes, m_TotalSpinTimes);
            WheelSpin();
            // The spin animation starts before the command is sent; the result later reaches
            // ReceiveProcessData, which hands it to SpinRequest.
            SendFeverCommand();
        }

        /// <summary>
        /// <see cref="SpecialGameBase.DoAfterShowAward"/>
        /// </summary>
        public override void DoAfterShowAward()
        {
            // The award controller is reset before deciding whether the round ends or continues.
            m_AwardCtrl.Reset();

            if (m_SGStatus == SlotGameEx.SpecialGameState.END)
            {
                // At END the win board appears after 1.5 s; the delay uses the shared id, so
                // OnDestroy can cancel it.
                DG.Tweening.DOVirtual.DelayedCall(1.5f, ShowWinBoard).SetId(c_ProcessDelayKey);
            }
            else
            {
                TweenBGMHigher(0.5f);

                // A NORMAL win waits 0.5 s, the same time the music takes to come back up; other
                // win types continue at once.
                if (m_WinType == SlotGameEx.WinType.NORMAL)
                {
                    DG.Tweening.DOVirtual.DelayedCall(0.5f, FinishedDoAfterProcess).SetId(c_ProcessDelayKey);
                }
                else
                {
                    FinishedDoAfterProcess();
                }
            }
        }
        #endregion // STATE

        #region DATA
        /// <summary>
        /// 收到Server的Request資料
        /// </summary>
        public override void GetRequest(JSON JsonData)
        {
            m_SGStatus = (SlotGameEx.SpecialGameState)JsonData.ToInt("sg_state");

            // States other than INIT, PROCESS and END are ignored.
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
            JSON sgData = JsonData.ToJSON("sg_map");
            ParseSpinTimes(sgData);
            SetFreeGameBar(m_CurrentSpinTimes, m_TotalSpinTimes);
            ParseFakeWheelData(sgData);
            // Only wheel block 0 receives the fake strips.
            m_WheelManager.GetWheelBlock(0).SetWheelData(m_FakeWheelDataAry);
            // Read after the strips are parsed, because no wilds are stamped here; the opening
            // show stamps them live instead.
            m_BeginShowWheelAry = sgData.ToArray<int>("4");

            ShowBeginingShow();
        }

        private void ReceiveRecoveryData(JSON JsonData)
        {
            JSON sgData = JsonData.ToJSON("sg_map");
            ParseSpinTimes(sgData);
            // Must be read before ParseFakeWheelData with true, because that call indexes this
            // array to decide which strips get stamped.
            m_BeginShowWheelAry = sgData.ToArray<int>("4");
            ParseFakeWheelData(sgData, true);
            m_WheelManager.GetWheelBlock(0).SetWheelData(m_FakeWheelDataAry);
        }

        private void ReceiveProcessData(JSON JsonData)
        {
            JSON sgData = JsonData.ToJSON("sg_map");
            ParseSpinTimes(sgData);
            // Key "2" holds the wheel result that the main game host parses.
            SlotGameEx.WheelBlockResultArgs wrsArgs = MainGameHostEx.MonoRef.ParseWheelResultData(sgData.ToJSON("2"));
            double thisWinAmount = JsonData.ToDouble("this_win_amount");
            m_TotalWinValue = JsonData.ToDouble("total_win_amount");
            m_WinType = (SlotGameEx.WinType)JsonData.ToInt("win_type");

            if (m_SGStatus == SlotGameEx.SpecialGameState.END)
            {
                // Kept for AfterHideWinBoard, which parses the strips again after the win board
                // closes.
                m_EndJsonData = sgData;
            }

            List<SlotGameEx.WheelBlockResultArgs> wrsLst = new List<SlotGameEx.WheelBlockResultArgs>();
            wrsLst.Add(wrsArgs);
            // The single result is wrapped in a list because both the award controller and
            // SpinRequest take a list.
            m_AwardCtrl.Init(thisWinAmount, m_TotalWinValue, m_WinType, wrsLst, null, 2);

            // Gives the wheel manager the result for the spin that DoProcess started.
            m_WheelManager.SpinRequest(wrsLst);
        }

        /// <summary>
        /// 解析SG的轉輪次數
        /// </summary>
        private void ParseSpinTimes(JSON SgJsonData)
        {
            m_CurrentSpinTimes = SgJsonData.ToInt("0");
            m_TotalSpinTimes = SgJsonData.ToInt("1");
        }

        private void ParseFakeWheelData(JSON SgJsonData, bool NeedAddFeatureWild = false)
        {
            // The strips sit under key "3" with field names "0", "1" and so on.
            JSON wheelDataAry = SgJsonData.ToJSON("3");

            if (m_FakeWheelDataAry == null)
            {
                m_FakeWheelDataAry = new List<short[]>();
            }

            m_FakeWheelDataAry.Clear();
            // Stamping period. With the default distance count of 3 the period is 4, so positions
            // 0, 4, 8 and so on get the value 4, which matches the spacing of paw strikes in the
            // opening show.
            int distance = m_BeginShowSymbolDistanceCount + 1;

            // The bound is the field count, so a missing key skips that index and the later strips
            // move to earlier list positions.
            for (int i = 0, iMax = wheelDataAry.fields.Count; i < iMax; i++)
            {
                if (wheelDataAry.fields.ContainsKey(i + string.Empty))
                {
                    short[] wheelData = wheelDataAry.ToArray<short>(i + string.Empty);

                    // Used only on recovery; m_BeginShowWheelAry must already be set and cover
                    // every strip index.
                    if (NeedAddFeatureWild && m_BeginShowWheelAry[i] > 0)
                    {
                        for (int j = 0, jMax = wheelData.Length; j < jMax; j++)
                        {
                            if (j % distance == 0)
                            {
                                wheelData[j] = 4;
                            }
                        }
                    }

                    m_FakeWheelDataAry.Add(wheelData);
                }
            }
        }
        #endregion // DATA

        #region SHOW
        protected override void SetFreeGameBar(int CurrentTimes, int TotalTimes)
        {
            // Counts up from the server value: CurrentTimes 10 of 10 shows 1, and CurrentTimes 3
            // of 10 shows 10 - 3 + 1 = 8.
            int nowTimes = TotalTimes - CurrentTimes + 1;
            base.SetFreeGameBar(nowTimes, TotalTimes);
        }

        /// <summary>
        /// 開場顯示
        /// </summary>
        public void ShowBeginingShow()
        {
            // Stays raised for the whole opening; DoShowAddFeatureWild lowers it when the wheels
            // are done.
            G84_GameManager.Instance.IsFreeGameOpening = true;

            for (int i = 0; i < m_WheelCtrl.WheelAmount; i++)
            {
                // Wheels without a background animator are skipped.
                if (m_BGChangeAnimrAry[i] != null)
                {
                    if (m_BeginShowWheelAry[i] > 0)
                    {
                        // The background clip follows the wheel's feature wild index 1 to 4; any
                        // other value plays nothing.
                        switch (m_WheelAry[i].GetFeatureWildSymbolIndex())
                        {
                            case 1:
                                m_BGChangeAnimrAry[i].Play("01", 0, 0);
                                break;
                            case 2:
                                m_BGChangeAnimrAry[i].Play("02", 0, 0);
                                break;
                            case 3:
                                m_BGChangeAnimrAry[i].Play("03", 0, 0);
                                break;
                            case 4:
                                m_BGChangeAnimrAry[i].Play("04", 0, 0);
                                break;
                        }
                    }
                    else
                    {
                        m_BGChangeAnimrAry[i].Play("Empty", 0, 0);
                    }
                }
            }

            PlayBeginShowWheelBGAudio();
            // The paws start after 1.4 s. Passing false makes the delay follow Time.timeScale.
            DG.Tweening.DOVirtual.DelayedCall(1.4f, ShowNekoPunch, false).SetId(c_ProcessDelayKey);
        }

        private void ShowNekoPunch()
        {
            PlayBGM();
            m_BeginCoroutine = StartCoroutine(DoShowAddFeatureWild());
        }

        private IEnumerator DoShowAddFeatureWild()
        {
            if (m_WaitForBeginShowWheelStopped == null)
            {
                // The lambda reads the field on every poll, so one instance can be reused across
                // shows.
                m_WaitForBeginShowWheelStopped = new WaitUntil(() => { return m_IsBeginShowWheelStopped; });
            }

            // Reset before the spin, so a true left over from an earlier show cannot end the wait
            // at once.
            m_IsBeginShowWheelStopped = false;

            // Starts at 1, so wheel 0 never takes part in the show.
            for (int i = 1; i < m_WheelCtrl.WheelAmount; i++)
            {
                if (m_BeginShowWheelAry[i] > 0)
                {
                    // Overwrites any positive server count with 6, so each marked wheel gets six
                    // strikes.
                    m_BeginShowWheelAry[i] = 6;
                    m_IsCallBeginWheelStopAry[i] = false;
                    // Starting at 1 makes the first symbol change drop the counter to 0 and place
                    // the first paw straight away.
                    m_BeginShowNowDistanceCountAry[i] = 1;

                    m_WheelAry[i].FGPrepare();
                    // Removing each handler before adding it keeps one subscription even if the
                    // show runs again.
                    m_WheelAry[i].Event_SymbolChanged -= OnWheelChangeSymbol;
                    m_WheelAry[i].Event_WheelStopped -= OnWheelStopped;
                    m_WheelAry[i].Event_FGRotationMove -= OnRotateMove;
                    m_WheelAry[i].Event_SymbolChanged += OnWheelChangeSymbol;
                    m_WheelAry[i].Event_WheelStopped += OnWheelStopped;
                    m_WheelAry[i].Event_FGRotationMove += OnRotateMove;
                    m_WheelAry[i].Spin(m_BeginRotateInfo);
                }
            }

            // Resumes as soon as any subscribed wheel reports stopping, because all wheels share
            // one flag.
            yield return m_WaitForBeginShowWheelStopped;

            // Unhooks and resets every wheel from index 1, including wheels that were not spun.
            for (int i = 1; i < m_WheelCtrl.WheelAmount; i++)
            {
                m_WheelAry[i].Event_SymbolChanged -= OnWheelChangeSymbol;
                m_WheelAry[i].Event_WheelStopped -= OnWheelStopped;
                m_WheelAry[i].Event_FGRotationMove -= OnRotateMove;
                m_WheelAry[i].DownPrepare();
            }

            G84_GameManager.Instance.IsFreeGameOpening = false;
            FinishEnterGameOpening();
        }

        /// <summary>
        /// 轉輪換frame內符號，改成打上特徵Wild
        /// </summary>
        private void ChangeSymbolBeFeatureWild(int WheelIndex, UGUI_SymbolEx[] SymbolAry)
        {
            G84_GameManager.Instance.SymbolShowCtrl.PassNextSymbol(WheelIndex);
            // With the default distance count of 3, the counter goes from 1 to 0 on the first
            // change. That places a paw at the symbol after the punch index, plays the sound, uses
            // one strike and raises the punch flag. The next change resets it to 4 and drops it to
            // 3, which equals the distance count, so the wild is stamped at index 4 and the flag
            // is cleared. The counter then goes 2, 1, 0 and the next paw appears. Each paw
            // therefore shows one change before its wild, every fourth change.
            m_BeginShowNowDistanceCountAry[WheelIndex]--;

            if (m_CallNekoPunchAry[WheelIndex] && m_BeginShowNowDistanceCountAry[WheelIndex] == m_BeginShowSymbolDistanceCount)
            {
                AddFeatureWild(WheelIndex);
                m_CallNekoPunchAry[WheelIndex] = false;
            }

            if (m_BeginShowWheelAry[WheelIndex] > 0)
            {
                if (m_BeginShowNowDistanceCountAry[WheelIndex] <= 0)
                {
                    m_BeginShowNowDistanceCountAry[WheelIndex] = m_BeginShowSymbolDistanceCount + 1;
                    m_PawAry[WheelIndex].transform.position = m_WheelAry[WheelIndex].GetSymbolEx(m_BeginShowNekoPunchIndex + 1).transform.position;
                    m_PawAry[WheelIndex].gameObject.SetActive(true);
                    PlayNekoPunchAudio();
                    m_BeginShowWheelAry[WheelIndex]--;
                    m_CallNekoPunchAry[WheelIndex] = true;
                }
            }
            else if (!m_IsCallBeginWheelStopAry[WheelIndex] && m_WheelAry[WheelIndex].GetFakeWheelCurrentIndex() == 22)
            {
                m_WheelAry[WheelIndex].Stop();
                m_IsCallBeginWheelStopAry[WheelIndex] = true;
            }

        }

        /// <summary>
        /// 播放貓爪動畫、local貼圖
        /// </summary>
        private void AddFeatureWild(int WheelIndex)
        {
            // Re-arms the punch sound for the next paw.
            m_IsPlayedNekoPunch = false;
            // Stamps symbol info 4 at the punch index; the paste overlay below follows the same
            // index.
            m_WheelAry[WheelIndex].AddFeatureWild(m_BeginShowNekoPunchIndex, m_WheelCtrl.GetSymbolInfo(4));
            G84_GameManager.Instance.SymbolShowCtrl.ShowFeatureWildPaste(WheelIndex, m_BeginShowNekoPunchIndex);
        }

        private void RotateMove(int WheelIndex, float Speed)
        {
            // Speed moves the paw on the y axis only, so it follows the reel as it scrolls.
            Vector3 moveV = new Vector3(0, Speed);
            G84_GameManager.Instance.SymbolShowCtrl.RotationFeatureWildPaste(WheelIndex);
            m_PawAry[WheelIndex].transform.localPosition += moveV;
        }

        private void RecoveryWheelBGStyle()
        {
            for (int i = 0; i < m_WheelCtrl.WheelAmount; i++)
            {
                if (m_BGChangeAnimrAry[i] != null)
                {
                    // Marked wheels go straight to the settled "Stay" clip without the stamp
                    // animation.
                    if (m_BeginShowWheelAry[i] > 0)
                    {
                        m_BGChangeAnimrAry[i].Play("Stay", 0, 0);
                    }
                    else
                    {
                        m_BGChangeAnimrAry[i].Play("Empty", 0, 0);
                    }
                }
            }
        }
        #endregion // SHOW

        #region UTILITY
        private void SetPowEnable(bool IsEnable)
        {
            // Cached on the first call; an empty paw array leaves it at 0, so the array is read
            // again on the next call.
            if (m_BeginShowPawAmount == 0)
            {
                m_BeginShowPawAmount = m_PawAry.Length;
            }

            // Index 0 is left untouched, in line with the opening show, which starts its wheels at
            // 1.
            for (int i = 1; i < m_BeginShowPawAmount; i++)
            {
                m_PawAry[i].gameObject.SetActive(IsEnable);
            }
        }

        /// <summary>
        /// 所有輪帶各自Spin
        /// </summary>
        private void WheelSpin()
        {
            // Removing before adding keeps a single handler across repeated spins.
            m_WheelManager.Event_Finished -= OnWheelAllFinished;
            m_WheelManager.Event_Finished += OnWheelAllFinished;
            m_WheelManager.Spin();
        }

        /// <summary>
        /// 所有輪帶都停止轉動
        /// </summary>
        private void AfterWheelsAllStopped()
        {
            // Unhooked here and hooked again by each WheelSpin, so only the current spin's finish
            // reaches FinishedToShowAward.
            m_WheelManager.Event_Finished -= OnWheelAllFinished;
            FinishedToShowAward();
        }
        #endregion // UTILITY

        #region WIN BOARD
        private void ShowWinBoard()
        {
            // The music fades out as the board appears.
            StopBGM();
            m_WinBoard.ShowBoard(m_TotalWinValue);
        }

        /// <summary>
        /// 背景及遊戲畫面切換為MainGame
        /// </summary>
        private void ChangeScenery()
        {
            for (int i = 0; i < m_WheelCtrl.WheelAmount; i++)
            {
                if (m_BGChangeAnimrAry[i] != null)
                {
                    m_BGChangeAnimrAry[i].Play("Empty", 0, 0);
                }
            }

            // Every background animator is reset to "Empty" before the main-game scenery returns.
            G84_GameManager.Instance.SceneryCtrl.ShowMainGame(true, null);
        }

        /// <summary>
        /// 當WinBoard隱藏後
        /// </summary>
        private void AfterHideWinBoard()
        {
            // 因為falseWheel在BeingShow會被改掉，所以在這邊再收一次
            if (m_EndJsonData != null)
            {
                // NeedAddFeatureWild defaults to false, so the strips come back without stamped
                // wilds.
                ParseFakeWheelData(m_EndJsonData);
                m_WheelManager.GetWheelBlock(0).SetWheelData(m_FakeWheelDataAry);
            }

            ChangeScenery();
            FinishSpecialGame();
        }
        #endregion // WIN BOARD

        #region CALLBACK
        private void OnWheelChangeSymbol(int WheelIndex, UGUI_SymbolEx[] SymbolAry)
        {
            ChangeSymbolBeFeatureWild(WheelIndex, SymbolAry);
        }

        private void OnWheelStopped(int WheelIndex, UGUI_SymbolEx[] SymbolAry)
        {
            m_WheelCtrl.WheelAry[WheelIndex].Event_WheelStopped -= OnWheelStopped;
            // This handler only sets the shared flag; the coroutine unhooks the other events once
            // it resumes.
            m_IsBeginShowWheelStopped = true;
        }

        private void OnRotateMove(int WheelIndex, float Speed)
        {
            RotateMove(WheelIndex, Speed);
        }

        private void OnWheelAllFinished()
        {
            AfterWheelsAllStopped();
        }

        /// <summary>
        /// Spine完成換場景背景動畫
        /// </summary>
        public void OnChangeBGAnimComplete()
        {
        }

        public void OnNekoPunch()
        {
        }

        private void OnHideWinBoard()
        {
            AfterHideWinBoard();
        }
        #endregion // CALLBACK

        #region Audio
        private void PlayBGM()
        {
            // Only the first call does anything; both Recovery and ShowNekoPunch call this method.
            if (m_Music == null)
            {
                m_IsMusicLower = false;
                m_Music = SlotAudioManager.Instance.PlayLoop("sg_music");
                // The music is lowered whenever the award controller raises either of these
                // events; StopBGM removes both handlers.
                AwardControllerEx.s_StartShowBingoEvent += OnTweenBGMLower;
                AwardControllerEx.s_BeforeDoBingoAlarm += OnTweenBGMLower;
                MainGameHostEx.MonoRef.SetMainGameBGMPause(0.5f);
            }
        }

        private void StopBGM()
        {
            AwardControllerEx.s_StartShowBingoEvent -= OnTweenBGMLower;
            AwardControllerEx.s_BeforeDoBingoAlarm -= OnTweenBGMLower;

            if (SlotAudioManager.Instance != null && m_Music != null)
            {
                // Fades to 0.01 over 0.25 s, then stops the track and clears m_Music so a later
                // PlayBGM can start it again.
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
                // Sets the volume directly with no tween; the flag lets TweenBGMHigher restore it
                // later.
                m_Music.volume = 0.2f;
            }
        }

        private void OnTweenBGMLower()
        {
            TweenBGMLower();
        }

        /// <summary>
        /// <para>預設設定： 降成靜音（在0.5秒完成)</para>
        /// <para>如果要調整參數：</para>
        /// <para>一種是靜音：TweenBGMLower() -> 降成靜音</para>
        /// <para>一種是降到0.1：TweenBGMLower(0.1f) -> 降到0.1</para>
        /// <para>一種是0.3秒內靜音：TweenBGMLower(0f,0.3f) -> 降到靜音，在0.3秒完成</para>
        /// </summary>
        /// <param name="VolumeValue">降到的音量；參數未輸入時，預設為音量到0</param>
        /// <param name="TweenTime">Tween的時間；參數未輸入時，預設為0.5秒</param>
        public void TweenBGMLower(float VolumeValue = 0f, float TweenTime = 0.5f)
        {
            if (m_Music != null)
            {
                m_IsMusicLower = true;
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, VolumeValue, TweenTime);
            }
        }

        /// <summary>
        /// 將背景音樂音量還原成正常大小
        /// </summary>
        public void TweenBGMHigher(float TweenTime = 0.5f)
        {
            if (m_Music != null && m_IsMusicLower)
            {
                m_IsMusicLower = false;
                // Restores full volume 1 from wherever the volume is now.
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, 1, TweenTime);
            }
        }

        private void PlayBeginShowWheelBGAudio()
        {
            SlotAudioManager.Instance.PlayOnce("84_fg_reel", null, true);
        }

        private void PlayNekoPunchAudio()
        {
            // The flag is shared by all wheels, so paws placed on the same symbol change give one
            // sound.
            if (m_IsPlayedNekoPunch)
            {
                return;
            }

            m_IsPlayedNekoPunch = true;
            SlotAudioManager.Instance.PlayOnce("84_hand_fight", null, true);
        }
        #endregion // Audio
    }
}
