/*
 * Runs the free-spin rounds of a five-wheel board that carries two gate frames. On each spin the
 * frames slide back and forth between the outer wheels and SendFeverCommand goes out. Once
 * GetRequest parses the result, each frame is steered to its stop wheel, and the wheels are
 * stopped only after both frames arrive. The wild figures then appear in the frames and may merge
 * or copy to the other frame, and the frames vanish before FinishedToShowAward is called. Parsed
 * result fields and the m_NeedMoveToTarget counter are the state shared between the request
 * handler and the tween callbacks.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>G98_FreeGame 本體 </summary>
    public class G98_FreeGame : SpecialGameBase
    {
        #region References
        [Header("Controller")]
        [SerializeField] private WheelsBlockManagerEx m_WheelManager;
        [SerializeField] private AwardControllerEx m_AwardCtrl;
        [Header("Scnery")]
        [SerializeField]
        private CanvasGroup m_FGBackground;
        [SerializeField]
        private CanvasGroup m_FGWheelBackground;
        [SerializeField]
        private CanvasGroup m_FGForeground;
        [Header("Main Objects")]
        [SerializeField]
        private G98_PoseidonWildCtrl[] m_PoseidonWildAry;
        [SerializeField]
        private G98_FreeGameGateFrame[] m_GateFrameAry;
        /// <summary>
        /// Replaces both gate frames when they stop on the same wheel, placed at the arriving
        /// frame's position; OnPoseidonWildX5AppearComplete sends it the Hide trigger.
        /// </summary>
        [SerializeField]
        private Animator m_CombineGateFrameObj;
        /// <summary>
        /// Slides along x from the hit frame's wheel to the other frame's wheel during a wild copy,
        /// and is deactivated 0.5 seconds after it arrives.
        /// </summary>
        [SerializeField]
        private GameObject m_CopyWildEffect;
        [SerializeField]
        private G98_FreeGameBoard m_OpeningBoard;
        [SerializeField]
        private G9798_YouWinBoard m_YouWinBoard;
        #endregion
        #region Private Variable
        private SlotGameEx.SpecialGameState m_SGStatus; //子遊戲狀態
        private int m_CurrentSpinTimes; //當前次數
        private int m_TotalSpinTimes; //總次數
        private double m_TotalWinValue; //總贏分
        private SlotGameEx.WinType m_WinType; //贏分類型
        private JSON m_EndJsonData; //結束資料暫存
        /// <summary>
        /// Reel strips read from JSON key "3" on entry and on the END state; they are pushed to the
        /// wheel controller on entry and again after the win board closes.
        /// </summary>
        private List<short[]> m_FakeWheelDataAry; //假盤面資料
        private SlotGameEx.WheelBlockResultArgs m_ResultArgs = null; //盤面結果
        /// <summary>
        /// Holds exactly one entry, the current m_ResultArgs, because m_AwardCtrl.Init takes a list
        /// of rounds.
        /// </summary>
        private List<SlotGameEx.WheelBlockResultArgs> m_WheelBlockResultArgsList; //播放中獎輪次集合（只有一輪）
        /// <summary>
        /// Filled once from the five wheels with y forced to 0; indices 0 and 4 are the two ends
        /// that frames bounce between.
        /// </summary>
        private Vector3[] m_WheelPositionAry; //各轉輪的座標集合
        /// <summary>該輪是否有WILD組合</summary>
        private bool m_IsFrameCombine = false;
        /// <summary>該輪是否有WILD複製</summary>
        private bool m_IsFrameCopying = false;
        /// <summary>WILD組合後是否需要延遲移動</summary>
        private bool m_IsNeedDelayToMove = false;
        /// <summary>左右WILD移動中狀態(4=左 0=右)</summary>
        private short[] m_GateFrameMoveXStatusAry = null;
        /// <summary>WILD最終停留輪子Index</summary>
        private short[] m_GateFrameStopWheelIndexAry = null;
        /// <summary>轉軸上是否有觸發WILD複製(有=true 沒有=false)</summary>
        private bool[] m_GateFrameHitWildAry = null;
        /// <summary>
        /// Frame moves, copy-effect moves and the delayed move and copy calls all share this id, so
        /// OnDestroy can kill them with one call.
        /// </summary>
        private const string c_MoveTweenKey = "G98WildMoveTweenKey"; //移動的Tween，用來停止移動與複製動畫
        #endregion
        #region Music Variable
        /// <summary>
        /// Looping free-game music. Null means it has not started yet, which PlayBGM uses to choose
        /// between starting the loop and restoring its volume.
        /// </summary>
        private AudioSource m_Music = null;
        private AudioSource m_MoveAudio = null;
        private AudioSource m_WildAppearAudio = null;
        private bool m_IsMusicLower = false;
        #endregion
        #region Inspector
        [Header("Properties")]
        [SerializeField]
        private float m_MoveFramesSecondsPerTenPx = 0.1f; //移動一定距離所花費的秒數
        [SerializeField]
        private float m_WhenLastCombineDelayTime = 0.5f; //兩圈只差一步的延遲時間
        #endregion
        /// <summary>尚未移動到目標位置的WILD數量</summary>
        private int m_NeedMoveToTarget = 2;

        #region Unity Event
        private void Awake()
        {
            // Closing the win board starts the exit path; OnDestroy removes this handler.
            m_YouWinBoard.Event_HideComplete += AfterHideWinBoard;
            // Each frame receives its own index 0 or 1, matching its slot in m_GateFrameAry and
            // m_PoseidonWildAry.
            m_GateFrameAry[0].Init(0);
            m_GateFrameAry[1].Init(1);
            m_PoseidonWildAry[0].Hide();
            m_PoseidonWildAry[1].Hide();
            m_CombineGateFrameObj.gameObject.SetActive(false);
        }
        private void OnDestroy()
        {
            // Stops any frame or copy tween still running, so no callback fires on a destroyed
            // object.
            DOTween.Kill(c_MoveTweenKey);
            m_WheelPositionAry = null;
            StopBGM();
            //event unregister.
            SlotGDK.Instance.Event_Spin -= OnMainGameSpin;
            m_WheelManager.Event_Finished -= OnWheelManagerFinished;
            m_YouWinBoard.Event_HideComplete -= AfterHideWinBoard;
            m_GateFrameAry[0].Event_HideComplete -= OnGateFrameOneHideComplete;
        }
        #endregion
        #region Main Game Flow Request
        /// <summary>設定填帥阿姆進入遊戲資料</summary>
        public override void EnterSpecialGameOpening(JSON JsonData)
        {
            // State is reset before the request goes out; the reply comes back through GetRequest
            // with the INIT state.
            Initialized();
            SendFeverCommand();
        }
        /// <summary>設定填帥阿姆復原遊戲資料</summary>
        public override void Recovery(JSON JsonData)
        {
            Initialized();
            // Scenery is set to full alpha at once instead of fading, because recovery skips the
            // opening board.
            ShowFreeGameScenery();
            ReceiveRecoveryData(JsonData);
            // FinishRecovery runs 0.5 seconds later, after the frames have been placed by
            // ReceiveRecoveryData.
            DOVirtual.DelayedCall(0.5f, FinishRecovery).SetId(G98_GameManager.Instance.TweenKey);
        }
        /// <summary>處理填帥阿姆tick資料</summary>
        public override void DoProcess()
        {
            // Order matters: the wheels spin and the frames start bouncing before the request is
            // sent, and they keep moving until GetRequest delivers the result.
            m_AwardCtrl.Reset();
            WheelSpin();
            // Both counters here still hold the previous reply's values, so the bar shows the spin
            // now starting.
            SetFreeGameBar(m_CurrentSpinTimes, m_TotalSpinTimes);
            SendFeverCommand();
        }
        /// <summary>與中獎線連動結束後執行</summary>
        public override void DoAfterShowAward()
        {
            m_AwardCtrl.Reset();
            // Base delay before continuing. With no win, an END round adds 1 or 0.5 seconds to it,
            // while a PROCESS round replaces it with 1.5 or 1 second. The longer value applies
            // when the frames moved with a delay.
            float tme = SlotGameEx.SlotGameDataEx.s_fWinBoardShowDelayTime;

            //盤面上沒有中獎再延遲
            if (m_SGStatus == SlotGameEx.SpecialGameState.END)
            {
                if (m_WinType == SlotGameEx.WinType.Null)
                {
                    if (m_IsNeedDelayToMove)
                        tme += 1f;
                    else
                        tme += 0.5f;
                }

                // Last round: the win board replaces the usual continuation.
                DOVirtual.DelayedCall(tme, ShowWinBoard).SetId(G98_GameManager.Instance.TweenKey);
            }
            else
            {
                if (m_WinType == SlotGameEx.WinType.Null)
                {
                    if (m_IsNeedDelayToMove)
                        tme = 1.5f;
                    else
                        tme = 1f;
                }

                DOVirtual.DelayedCall(tme, FinishedDoAfterProcess).SetId(G98_GameManager.Instance.TweenKey);
            }
        }
        #endregion
        #region Init
        /// <summary>初始化</summary>
        private void Initialized()
        {
            // Clears both flags so that the first WheelSpin cannot compute a delayed move from a
            // previous game.
            IsExecuting = true;
            m_IsFrameCombine = false;
            m_IsFrameCopying = false;
            G98_GameManager.Instance.SymbolShowCtrl.SetFreeGameTime(true);
            // Null stop indices tell WheelSpin and CheckThereIsGateFrameOnWheel that this game has
            // no finished round yet.
            m_GateFrameStopWheelIndexAry = null;

            // Status {4, 0} sends frame 0 toward wheel 4 and frame 1 toward wheel 0 first, so the
            // frames cross on their first pass.
            if (m_GateFrameMoveXStatusAry == null)
                m_GateFrameMoveXStatusAry = new short[] { 4, 0 };
            else
            {
                m_GateFrameMoveXStatusAry[0] = 4;
                m_GateFrameMoveXStatusAry[1] = 0;
            }

            // WheelSpin adds this handler on every spin, so it is removed here to avoid a second
            // subscription left by an interrupted earlier game.
            m_WheelManager.Event_Finished -= OnWheelManagerFinished;
        }
        #endregion

        #region Parse
        /// <summary>接收Json資料</summary>
        public override void GetRequest(JSON JsonData)
        {
            // States other than INIT, PROCESS and END fall through the switch and are ignored.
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
        /// <summary>接收Json開始資料</summary>
        private void ReceiveInitData(JSON JsonData)
        {
            JSON subJsonData = JsonData.ToJSON("sg_map");
            // The current count starts equal to the total, so SetFreeGameBar shows spin 1 of that
            // total.
            m_TotalSpinTimes = subJsonData.ToInt("1");
            m_CurrentSpinTimes = m_TotalSpinTimes;
            SetFreeGameBar(m_CurrentSpinTimes, m_TotalSpinTimes);

            ParseFakeWheelData(subJsonData);
            // The wheels show the reel strips from the reply before the opening board appears.
            G98_GameManager.Instance.WheelCtrl.SetWheelData(m_FakeWheelDataAry);

            ShowOpeningBoard();
        }
        /// <summary>接收Json復原資料</summary>
        private void ReceiveRecoveryData(JSON JsonData)
        {
            JSON subJsonData = JsonData.ToJSON("sg_map");
            ParseSpinTimes(subJsonData);
            // For example, with a current count of 7 and a total of 10, 8 is passed and the bar
            // shows 10 − 8 + 1 = 3.
            SetFreeGameBar(m_CurrentSpinTimes + 1, m_TotalSpinTimes);//因為剩餘次數會-1, 所以這裡要+1作為轉後顯示結果

            // Key "6" holds the two frames' saved stop wheels, and each frame is placed directly
            // on its wheel.
            m_GateFrameStopWheelIndexAry = subJsonData.ToArray<short>("6");
            InitWheelPosition();
            m_GateFrameAry[0].Show();
            m_GateFrameAry[1].Show();
            m_GateFrameAry[0].transform.position = m_WheelPositionAry[m_GateFrameStopWheelIndexAry[0]];
            m_GateFrameAry[1].transform.position = m_WheelPositionAry[m_GateFrameStopWheelIndexAry[1]];
        }
        /// <summary>接收Json操作資料</summary>
        private void ReceiveProcessData(JSON JsonData)
        {
            JSON subJsonData = JsonData.ToJSON("sg_map");

            ParseSpinTimes(subJsonData);

            //設定結果
            m_ResultArgs = MainGameHostEx.MonoRef.ParseWheelResultData(subJsonData.ToJSON("2"));
            m_GateFrameStopWheelIndexAry = subJsonData.ToArray<short>("4");
            m_GateFrameHitWildAry = subJsonData.ToArray<bool>("5");

            //獎項相關
            long AddCredit = JsonData.ToInt64("this_win_amount");
            m_TotalWinValue = JsonData.ToInt64("total_win_amount");

            m_WinType = (SlotGameEx.WinType)JsonData.ToInt("win_type");

            if (m_WheelBlockResultArgsList == null)
                m_WheelBlockResultArgsList = new List<SlotGameEx.WheelBlockResultArgs>();

            m_WheelBlockResultArgsList.Clear();
            m_WheelBlockResultArgsList.Add(m_ResultArgs);

            // The round's win data and board result are handed to the award controller before the
            // frames are steered.
            m_AwardCtrl.Init(AddCredit, m_TotalWinValue, m_WinType, m_WheelBlockResultArgsList, null, 2f);

            //如果是結束資料，假盤面也要更新
            if (m_SGStatus == SlotGameEx.SpecialGameState.END)
                ParseFakeWheelData(subJsonData);

            //是否有WILD組合/複製
            m_IsFrameCombine = (m_GateFrameStopWheelIndexAry[0] == m_GateFrameStopWheelIndexAry[1]) ? true : false;
            // A copy happens only when exactly one frame is hit; both hit or neither hit means no
            // copy.
            m_IsFrameCopying = (m_GateFrameHitWildAry[0] == m_GateFrameHitWildAry[1]) ? false : true;

            // m_IsNeedDelayToMove was set by WheelSpin for this spin. When it is true, targeting
            // waits 1 second at the default, giving the late second frame time to start bouncing.
            if (m_IsNeedDelayToMove)
                DOVirtual.DelayedCall(m_WhenLastCombineDelayTime * 2f, DoNextProcess).SetId(c_MoveTweenKey);
            else
                DoNextProcess();
        }

        private void DoNextProcess()
        {
            // Switching the counter from −1 to 2 means the next border arrival of each frame calls
            // TargetMovingFrame, and each target arrival counts it down.
            m_NeedMoveToTarget = 2;
        }
        /// <summary>整理次數</summary>
        private void ParseSpinTimes(JSON SgJsonData)
        {
            m_CurrentSpinTimes = SgJsonData.ToInt("0");
            m_TotalSpinTimes = SgJsonData.ToInt("1");
        }
        /// <summary>填帥阿姆條，目前轉?次</summary>
        protected override void SetFreeGameBar(int CurrentTimes, int TotalTimes)
        {
            // Converts the server's remaining count into the spin number shown; for example, total
            // 10 with current 10 shows 1, and current 3 shows 8.
            int showTimes = TotalTimes - CurrentTimes + 1;
            base.SetFreeGameBar(showTimes, TotalTimes);
        }
        /// <summary>解析假盤面資料</summary>
        private void ParseFakeWheelData(JSON SgJsonData)
        {
            JSON jsonWheelData = SgJsonData.ToJSON("3");

            if (m_FakeWheelDataAry == null)
                m_FakeWheelDataAry = new List<short[]>();

            m_FakeWheelDataAry.Clear();

            // Keys are read as "0" up to the field count minus one in order, and a missing key is
            // skipped without adding an entry.
            for (int iPos = 0, CountPos = jsonWheelData.fields.Count; iPos < CountPos; iPos++)
            {
                string key = string.Empty + iPos;

                if (jsonWheelData.fields.ContainsKey(key))
                {
                    short[] aryWheelData = jsonWheelData.ToArray<short>(key);
                    m_FakeWheelDataAry.Add(aryWheelData);
                }
            }
        }
        #endregion
        #region Freegame Opening & WIN
        /// <summary>顯示填帥開場板子</summary>
        private void ShowOpeningBoard()
        {
            // The board gets the total spin count and calls OnOpeningBoardHideComplete when it
            // closes.
            m_OpeningBoard.ShowBoard(m_TotalSpinTimes, OnOpeningBoardHideComplete);
            // The scenery fade starts 1.2 seconds after the board, while it is still on screen.
            DOVirtual.DelayedCall(1.2f, DelayToChangeOpening).SetId(G98_GameManager.Instance.TweenKey);
            PlayAudioWithOpening();
        }
        /// <summary>開場板子顯示後1.2秒延遲切換填帥阿姆場景</summary>
        private void DelayToChangeOpening()
        {
            FadeInFreeGameScenery();
        }
        #endregion
        #region Free Game Handle
        /// <summary>將輪子上的WILD移動到起始位置</summary>
        private void ShowGateFrames()
        {
            InitWheelPosition();
            m_GateFrameAry[0].Show();
            m_GateFrameAry[1].Show();

            // Frames start on wheels 1 and 3 and bounce outward toward 4 and 0 from there.
            m_GateFrameAry[0].transform.position = m_WheelPositionAry[1];
            m_GateFrameAry[1].transform.position = m_WheelPositionAry[3];

            PlayAudioWithGateFrameAppear();
        }
        /// <summary>初始化轉軸位置</summary>
        private void InitWheelPosition()
        {
            // Cached on first use only; wheel transforms are read once per instance of this class.
            if (m_WheelPositionAry == null)
            {
                m_WheelPositionAry = new Vector3[5];

                for (int iPos = 0; iPos < 5; iPos++)
                {
                    m_WheelPositionAry[iPos] = G98_GameManager.Instance.WheelCtrl.WheelAry[iPos].transform.position;
                    // Only x drives movement, but y is cleared so that frames placed from these
                    // positions all sit at world y 0.
                    m_WheelPositionAry[iPos].y = 0f;
                }
            }
        }
        /// <summary>開始轉軸</summary>
        private void WheelSpin()
        {
            PlayBGM();

            //如果有組合或影片沒跑完結束，要把第二輪以下補正
            if (m_GateFrameStopWheelIndexAry != null)
            {
                for (short iPos = 0; iPos < 2; iPos++)
                {
                    short index = m_GateFrameStopWheelIndexAry[iPos];

                    for (short x = 1; x < 4; x++)
                    {
                        UGUI_SymbolEx symbolEx = G98_GameManager.Instance.WheelCtrl.GetSymbolByIndex(index, x);
                        symbolEx.Show();
                    }
                }
            }

            // Paired with the removal in OnWheelManagerFinished, which keeps one subscription per
            // spin.
            m_WheelManager.Event_Finished += OnWheelManagerFinished;
            m_WheelManager.SetPlayMode(SlotGameEx.GamePlayMode.SpecialGame);
            m_WheelManager.Spin();

            // Not done in the INIT state because the frames were just shown by ShowGateFrames.
            // Otherwise the merged frame is dropped, both frames come back and both wild figures
            // are hidden.
            if (m_SGStatus != SlotGameEx.SpecialGameState.INIT)
            {
                //如果有組合或影片沒跑完結束，把GateFrame顯示出來
                m_CombineGateFrameObj.gameObject.SetActive(false);

                if (!m_GateFrameAry[0].gameObject.activeInHierarchy)
                {
                    m_GateFrameAry[0].Show();
                    m_GateFrameAry[1].Show();
                }

                m_GateFrameAry[0].Appear();
                m_GateFrameAry[1].Appear();

                m_PoseidonWildAry[0].Hide();
                m_PoseidonWildAry[1].Hide();
            }

            // −1 means no result yet, so frame moves end on a border and keep bouncing until
            // DoNextProcess sets the counter to 2.
            m_NeedMoveToTarget = -1;

            PlayAudioWithGateFrameMove();

            //沒組合或是組合在相同的那一個就直接移動兩個，不要延遲
            m_IsNeedDelayToMove = (m_IsFrameCombine && ((m_GateFrameStopWheelIndexAry != null && (m_GateFrameStopWheelIndexAry[0] == 0 || m_GateFrameStopWheelIndexAry[0] == 4)) || (m_GateFrameMoveXStatusAry[0] == m_GateFrameMoveXStatusAry[1])));

            if (m_IsNeedDelayToMove)
            {
                FreeMovingFrame(0);
                // Frame 1 starts 0.6 seconds after frame 0 at the default setting, which separates
                // the merged pair.
                DOVirtual.DelayedCall(m_WhenLastCombineDelayTime + 0.1f, () => FreeMovingFrame(1)).SetId(c_MoveTweenKey);
            }
            else
            {
                FreeMovingFrame(0);
                FreeMovingFrame(1);
            }
        }
        /// <summary>有停止命令，再call所有輪子的Spin</summary>
        private void CallAllWheelsStop()
        {
            // Each of the five wheels clears its pending results before the new result is
            // requested and all of them are stopped.
            for (int x = 0; x < 5; x++)
                (G98_GameManager.Instance.WheelCtrl.WheelAry[x] as G9798_WheelEx).SetResultEmptyList();

            G98_GameManager.Instance.WheelCtrl.SpinRequest(m_ResultArgs);
            G98_GameManager.Instance.WheelCtrl.StopAll();
        }
        private void AfterAllWheelsStopped()
        {
            CheckPoseidonWildStatus();
        }
        /// <summary>自由移動數值</summary>
        private void FreeMovingFrame(int Index)
        {
            // Once the result has arrived, no new bounce is started, because the border callback
            // then starts the target move.
            if (m_NeedMoveToTarget > -1)
                return;

            // The status entry is the wheel this move heads to; it is flipped below so the next
            // bounce goes to the opposite end.
            Vector3 target = m_WheelPositionAry[m_GateFrameMoveXStatusAry[Index]];
            float dis = Vector3.Distance(m_GateFrameAry[Index].transform.position, target);
            float sec = (dis / 10f) * m_MoveFramesSecondsPerTenPx;

            m_GateFrameAry[Index].Event_MoveEnd = OnGateFrameMoveOnBorder;
            m_GateFrameAry[Index].transform
                .DOMoveX(target.x, sec)
                .SetUpdate(false)
                .SetId(c_MoveTweenKey)
                .OnComplete(m_GateFrameAry[Index].MoveEnd);

            // Heading to wheel 0 plays the left animation and sets the next target to 4, and the
            // reverse applies for wheel 4.
            if (m_GateFrameMoveXStatusAry[Index] == 0)
            {
                m_GateFrameAry[Index].PlayMoveLeft();
                m_GateFrameMoveXStatusAry[Index] = 4;
            }
            else if (m_GateFrameMoveXStatusAry[Index] == 4)
            {
                m_GateFrameAry[Index].PlayMoveRight();
                m_GateFrameMoveXStatusAry[Index] = 0;
            }
        }
        /// <summary>計算指定數值</summary>
        private void TargetMovingFrame(int Index)
        {
            // Same timing rule as a bounce, but the move ends on the server's stop wheel and
            // reports through OnGateFrameMoveOnTarget.
            Vector3 target = m_WheelPositionAry[m_GateFrameStopWheelIndexAry[Index]];
            float dis = Vector3.Distance(m_GateFrameAry[Index].transform.position, target);
            float sec = (dis / 10f) * m_MoveFramesSecondsPerTenPx;

            m_GateFrameAry[Index].Event_MoveEnd = OnGateFrameMoveOnTarget;
            m_GateFrameAry[Index].transform
                .DOMoveX(target.x, sec)
                .SetUpdate(false)
                .SetId(c_MoveTweenKey)
                .OnComplete(m_GateFrameAry[Index].MoveEnd);
        }
        /// <summary>轉動結束判斷WILD該如何顯示</summary>
        private void CheckPoseidonWildStatus()
        {
            // With merged frames only frame 0's hit flag is checked. The X5 figure shows after 0.5
            // seconds, and otherwise the award display follows at once.
            if (m_IsFrameCombine)
            {
                if (m_GateFrameHitWildAry[0])
                    DOVirtual.DelayedCall(0.5f, ShowPoseidonWildX5Appear).SetId(c_MoveTweenKey);
                else
                    FinishedToShowAward();
            }
            else
            {
                // Each hit frame shows its figure, and every figure that finishes appearing goes
                // on to the copy check.
                if (m_GateFrameHitWildAry[0] || m_GateFrameHitWildAry[1])
                {
                    if (m_GateFrameHitWildAry[0])
                        ShowPoseidonWildNormalAppear(0);

                    if (m_GateFrameHitWildAry[1])
                        ShowPoseidonWildNormalAppear(1);
                }
                else
                    FinishedToShowAward();
            }
        }
        private void CheckPoseidonWildNeedCopy()
        {
            // Exactly one frame was hit, and that frame's figure and wheel are the source of the
            // copy.
            if (m_IsFrameCopying)
            {
                if (m_GateFrameHitWildAry[0])
                {
                    ShowPoseidonWildCopyStart(0);
                    ShowCopyWildEffect(m_GateFrameStopWheelIndexAry[0], m_GateFrameStopWheelIndexAry[1]);
                }
                else
                {
                    ShowPoseidonWildCopyStart(1);
                    ShowCopyWildEffect(m_GateFrameStopWheelIndexAry[1], m_GateFrameStopWheelIndexAry[0]);
                }
            }
            else
                GateFramesDisappear();
        }
        private void GateFramesDisappear()
        {
            // Removing before adding keeps one subscription even when this runs once per appearing
            // figure.
            m_GateFrameAry[0].Event_HideComplete -= OnGateFrameOneHideComplete;
            m_GateFrameAry[0].Event_HideComplete += OnGateFrameOneHideComplete;
            m_GateFrameAry[0].Disappear();
            m_GateFrameAry[1].Disappear();
        }
        /// <summary>顯示海神來了 X5</summary>
        private void ShowPoseidonWildX5Appear()
        {
            PlayAudioWithPoseidonWildAppear();
            // The X5 figure is placed on frame 0, which sits on the shared stop wheel.
            m_PoseidonWildAry[0].transform.position = m_GateFrameAry[0].transform.position;
            m_PoseidonWildAry[0].Show();
            m_PoseidonWildAry[0].PlayX5Appear(OnPoseidonWildX5AppearComplete);
        }
        /// <summary>顯示海神來了</summary>
        private void ShowPoseidonWildNormalAppear(int FrameIndex)
        {
            PlayAudioWithPoseidonWildAppear();
            m_PoseidonWildAry[FrameIndex].transform.position = m_GateFrameAry[FrameIndex].transform.position;
            m_PoseidonWildAry[FrameIndex].Show();
            m_PoseidonWildAry[FrameIndex].PlayNormalAppear(OnPoseidonWildNormalAppearComplete);
        }
        /// <summary>海神來了開始複製的跳動</summary>
        private void ShowPoseidonWildCopyStart(int FrameIndex)
        {
            m_PoseidonWildAry[FrameIndex].PlayCopyStart();
        }
        /// <summary>海神來了複製到WILD上</summary>
        private void ShowPoseidonWildCopyAppear(int FrameIndex)
        {
            m_PoseidonWildAry[FrameIndex].transform.position = m_GateFrameAry[FrameIndex].transform.position;
            m_PoseidonWildAry[FrameIndex].Show();
            m_PoseidonWildAry[FrameIndex].PlayCopyAppear(OnPoseidonWildCopyAppearComplete);
        }
        /// <summary>海神來了觸發子遊戲的表演</summary>
        private void ShowPoseidonWildBingo(int FrameIndex)
        {
            // The merge flag chooses between the X5 and normal animations, for both bingo and
            // idle.
            if (m_IsFrameCombine)
                m_PoseidonWildAry[FrameIndex].PlayX5Bingo();
            else
                m_PoseidonWildAry[FrameIndex].PlayNormalBingo();
        }
        private void StopPoseidonWildBingo(int FrameIndex)
        {
            if (m_IsFrameCombine)
                m_PoseidonWildAry[FrameIndex].PlayX5Idle();
            else
                m_PoseidonWildAry[FrameIndex].PlayIdle();
        }
        /// <summary>海神來了複製的特效</summary>
        private void ShowCopyWildEffect(int OriginIndex, int TargetIndex)
        {
            // Audio length depends on wheel distance; for example, 0 to 4 gives 4 and picks the
            // long clip, and 1 to 2 gives 1 and picks the short one.
            PlayAudioWithPoseidonWildCopy(Mathf.Abs(TargetIndex - OriginIndex));
            m_CopyWildEffect.transform.position = m_WheelPositionAry[OriginIndex];
            m_CopyWildEffect.gameObject.SetActive(true);
            float dis = Vector3.Distance(m_WheelPositionAry[OriginIndex], m_WheelPositionAry[TargetIndex]);
            float len = dis / 10f;
            float sec = len * m_MoveFramesSecondsPerTenPx;
            // The effect waits 0.15 seconds, then takes the same per-distance time as a frame
            // move, and OnCopyWildEffectMoveComplete shows the copied figure.
            m_CopyWildEffect.transform.DOMoveX(m_WheelPositionAry[TargetIndex].x, sec).SetUpdate(false).SetId(c_MoveTweenKey).SetDelay(0.15f).OnComplete(OnCopyWildEffectMoveComplete);
        }
        /// <summary>海神來了複製特效結束甩尾</summary>
        private void HideCopyWildEffect()
        {
            m_CopyWildEffect.gameObject.SetActive(false);
        }
        public bool CheckAndPlayThisWheelHavePoseidonWild(short WheelIndex)
        {
            // Frame 0 is checked first, so on a merged wheel only figure 0 plays its bingo
            // animation.
            if (m_GateFrameStopWheelIndexAry[0] == WheelIndex)
            {
                ShowPoseidonWildBingo(0);
                return true;
            }
            else if (m_GateFrameStopWheelIndexAry[1] == WheelIndex)
            {
                ShowPoseidonWildBingo(1);
                return true;
            }
            else
                return false;
        }
        public void StopPoseidonWildAnim(short WheelIndex)
        {
            // No stop indices means no figure has been placed, so there is nothing to stop.
            if (m_GateFrameStopWheelIndexAry == null)
                return;

            if (m_GateFrameStopWheelIndexAry[0] == WheelIndex)
                StopPoseidonWildBingo(0);
            else if (m_GateFrameStopWheelIndexAry[1] == WheelIndex)
                StopPoseidonWildBingo(1);
        }
        public bool CheckThereIsGateFrameOnWheel(short WheelIndex)
        {
            if (m_GateFrameStopWheelIndexAry == null)
                return false;

            // True when either frame stopped on the given wheel.
            return m_GateFrameStopWheelIndexAry[0] == WheelIndex || m_GateFrameStopWheelIndexAry[1] == WheelIndex;
        }
        public void ClearGateFrame()
        {
            // Runs on the first main-game spin after the free game, so the handler is removed and
            // the figures left on the board are hidden.
            SlotGDK.Instance.Event_Spin -= OnMainGameSpin;
            m_PoseidonWildAry[0].Hide();
            m_PoseidonWildAry[1].Hide();
        }
        #endregion
        #region WIN BOARD & SCENERY
        /// <summary>顯示結算板</summary>
        private void ShowWinBoard()
        {
            // The music fades out before the board shows, and every frame object is hidden,
            // including the merged one.
            StopBGM();
            m_GateFrameAry[0].Hide();
            m_GateFrameAry[1].Hide();
            m_CombineGateFrameObj.gameObject.SetActive(false);
            m_YouWinBoard.ShowBoard((long)m_TotalWinValue);
        }
        /// <summary>結算板關閉後往下一階段</summary>
        private void AfterHideWinBoard()
        {
            // Order: the wheels get the fake strips, the free-game symbol mode is turned off, and
            // the main-spin cleanup hook is armed before the scenery fades and the game ends.
            G98_GameManager.Instance.WheelCtrl.SetWheelData(m_FakeWheelDataAry);
            G98_GameManager.Instance.SymbolShowCtrl.SetFreeGameTime(false);
            SlotGDK.Instance.Event_Spin -= OnMainGameSpin;
            // Removing first keeps a single subscription across repeated free games.
            SlotGDK.Instance.Event_Spin += OnMainGameSpin;
            FadeOutFreeGameScenery();
            FinishSpecialGame();
        }
        /// <summary>更換為填帥阿姆場景前置處理</summary>
        private void FadeInFreeGameScenery()
        {
            m_FGBackground.DOFade(1f, 0.3f).SetId(G98_GameManager.Instance.TweenKey);
            m_FGWheelBackground.DOFade(1f, 0.3f).SetId(G98_GameManager.Instance.TweenKey);
            // The main-game layers are hidden only after the 0.3-second fade of the free-game
            // foreground completes, so the two sceneries never leave a gap.
            m_FGForeground.DOFade(1f, 0.3f).SetId(G98_GameManager.Instance.TweenKey).OnComplete(HideMainGameScenery);
        }
        private void HideMainGameScenery()
        {
            G98_GameManager.Instance.ChangeMainGameBGAlpha(0f);
            G98_GameManager.Instance.ChangeMainGameFGAlpha(0f);
            G98_GameManager.Instance.ChangeMainGameWheelBGAlpha(0f);
        }
        private void ShowFreeGameScenery()
        {
            m_FGBackground.alpha = 1f;
            m_FGForeground.alpha = 1f;
            m_FGWheelBackground.alpha = 1f;
            // Recovery shows the free-game layers at full alpha at once and hides the main-game
            // layers in the same step.
            HideMainGameScenery();
        }
        /// <summary>離開填帥阿姆後還原畫面</summary>
        private void FadeOutFreeGameScenery()
        {
            m_FGBackground.DOFade(0f, 0.3f).SetId(G98_GameManager.Instance.TweenKey);
            m_FGWheelBackground.DOFade(0f, 0.3f).SetId(G98_GameManager.Instance.TweenKey);
            m_FGForeground.DOFade(0f, 0.3f).SetId(G98_GameManager.Instance.TweenKey);

            // The main-game layers return to full alpha at once, beneath the free-game layers as
            // these fade out.
            G98_GameManager.Instance.ChangeMainGameBGAlpha(1f);
            G98_GameManager.Instance.ChangeMainGameFGAlpha(1f);
            G98_GameManager.Instance.ChangeMainGameWheelBGAlpha(1f);
        }
        #endregion
        #region Call Back
        private void OnOpeningBoardHideComplete()
        {
            ShowGateFrames();
            // FinishEnterGameOpening follows 0.5 seconds after the frames appear.
            DOVirtual.DelayedCall(0.5f, FinishEnterGameOpening).SetId(G98_GameManager.Instance.TweenKey);
        }
        private void OnGateFrameMoveOnBorder(int FrameIndex)
        {
            // The handler is cleared before the next move assigns its own, so one arrival triggers
            // only one follow-up.
            m_GateFrameAry[FrameIndex].Event_MoveEnd = null;

            // Once the result exists, this border arrival turns into the move to the stop wheel;
            // otherwise the frame bounces again.
            if (m_NeedMoveToTarget > -1)
                TargetMovingFrame(FrameIndex);
            else
                FreeMovingFrame(FrameIndex);
        }
        private void OnGateFrameMoveOnTarget(int FrameIndex)
        {
            m_GateFrameAry[FrameIndex].Event_MoveEnd = null;
            m_GateFrameAry[FrameIndex].StopMove();
            // Counts down from 2; the first arrival only plays the stop sound, and the second one
            // stops the wheels.
            m_NeedMoveToTarget -= 1;

            if (m_NeedMoveToTarget == 0)
            {
                StopAudioWithGateFrameMove();

                if (m_IsFrameCombine)
                {
                    // The merged object takes the position of the frame that arrived last, which
                    // is the same wheel as the other frame.
                    m_CombineGateFrameObj.gameObject.SetActive(true);
                    m_CombineGateFrameObj.transform.position = m_GateFrameAry[FrameIndex].transform.position;
                    m_GateFrameAry[0].Hide();
                    m_GateFrameAry[1].Hide();
                    PlayAudioWithGateFrameMerge();
                }
                else
                    PlayAudioWithGateFrameStop();

                // The wheels stop only after both frames have reached their stop wheels.
                CallAllWheelsStop();
            }
            else
                PlayAudioWithGateFrameStop();
        }
        private void OnCopyWildEffectMoveComplete()
        {
            PlayAudioWithPoseidonWildCopyEnd();
            DOVirtual.DelayedCall(0.5f, HideCopyWildEffect).SetId(c_MoveTweenKey);

            // The copy lands on the frame that was not hit.
            if (m_GateFrameHitWildAry[0])
                ShowPoseidonWildCopyAppear(1);
            else
                ShowPoseidonWildCopyAppear(0);
        }
        private void OnPoseidonWildNormalAppearComplete()
        {
            CheckPoseidonWildNeedCopy();
        }
        private void OnPoseidonWildX5AppearComplete()
        {
            // The merged frame object plays its hide animation once the X5 figure has appeared.
            m_CombineGateFrameObj.SetTrigger("Hide");
        }
        private void OnPoseidonWildCopyAppearComplete()
        {
            GateFramesDisappear();
        }
        public void OnGateFrameOneHideComplete()
        {
            // The handler removes itself, so a later hide of frame 0 does not restart the award
            // display.
            m_GateFrameAry[0].Event_HideComplete -= OnGateFrameOneHideComplete;
            m_CombineGateFrameObj.gameObject.SetActive(false);

            // The award display follows after 0.5 seconds with no win and after 1 second when
            // there is a win.
            if (m_WinType == SlotGameEx.WinType.Null)
                DOVirtual.DelayedCall(0.5f, FinishedToShowAward).SetId(G98_GameManager.Instance.TweenKey);
            else
                DOVirtual.DelayedCall(1f, FinishedToShowAward).SetId(G98_GameManager.Instance.TweenKey);
        }
        private void OnWheelManagerFinished()
        {
            // The handler removes itself before going on, so a second Finished event in the same
            // spin is ignored.
            m_WheelManager.Event_Finished -= OnWheelManagerFinished;
            AfterAllWheelsStopped();
        }
        private void OnMainGameSpin()
        {
            ClearGateFrame();
        }
        #endregion
        #region Music Play
        private void PlayBGM()
        {
            // When the music is already playing, it is only brought back to full volume over 0.2
            // seconds if it was lowered.
            if (m_Music != null)
            {
                TweenBGMHigher(0.2f);
                return;
            }

            m_IsMusicLower = false;
            m_Music = SlotAudioManager.Instance.PlayLoop("fg_music");

            // While the music plays, award bingo events lower it; StopBGM removes both handlers.
            AwardControllerEx.s_StartShowBingoEvent += OnTweenBGMLower;
            AwardControllerEx.s_BeforeDoBingoAlarm += OnTweenBGMLower;

            MainGameHostEx.MonoRef.SetMainGameBGMPause(0.5f);
        }
        private void StopBGM()
        {
            // The handlers are removed first, so an award event during the fade cannot lower the
            // dying track.
            AwardControllerEx.s_StartShowBingoEvent -= OnTweenBGMLower;
            AwardControllerEx.s_BeforeDoBingoAlarm -= OnTweenBGMLower;

            // Audio calls are skipped when the audio manager instance is gone, for example when
            // this runs from OnDestroy.
            if (SlotAudioManager.Instance != null)
            {
                if (m_Music != null)
                    SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, 0.01f, 0.25f, () =>
                    {
                        SlotAudioManager.Instance.Stop(m_Music);
                        m_Music = null;
                    });

                StopAudioWithGateFrameMove();
                StopAudioWithPoseidonWildAppearComplete();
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
        /// <summary>BGM降低音量</summary>
        public void TweenBGMLower(float VolumeValue = 0.1f, float TweenTime = 0.5f)
        {
            if (m_Music != null)
            {
                m_IsMusicLower = true;
                // Marks the music as lowered so that TweenBGMHigher knows it has something to
                // restore.
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, VolumeValue, TweenTime);
            }
        }
        /// <summary>BGM恢復音量</summary>
        public void TweenBGMHigher(float TweenTime = 0.5f)
        {
            // Volume returns to 1 only after it was lowered, so repeated calls do nothing.
            if (m_Music != null && m_IsMusicLower)
            {
                m_IsMusicLower = false;
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, 1f, TweenTime);
            }
        }

        private void PlayAudioWithOpening()
        {
            SlotAudioManager.Instance.PlayOnce("98_free_turn_bgm", null, true);
        }
        private void PlayAudioWithGateFrameAppear()
        {
            SlotAudioManager.Instance.PlayOnce("98_free_framein", null, true);
        }
        private void PlayAudioWithGateFrameMove()
        {
            // Only one move loop runs at a time; StopAudioWithGateFrameMove clears the reference
            // so the loop can start again.
            if (m_MoveAudio == null)
                m_MoveAudio = SlotAudioManager.Instance.PlayLoop("98_free_framemove");
        }
        private void StopAudioWithGateFrameMove()
        {
            if (m_MoveAudio != null)
            {
                SlotAudioManager.Instance.Stop(m_MoveAudio);
                m_MoveAudio = null;
            }
        }
        private void PlayAudioWithGateFrameStop()
        {
            SlotAudioManager.Instance.PlayOnce("98_free_frameinstop", null, true);
        }
        private void PlayAudioWithGateFrameMerge()
        {
            SlotAudioManager.Instance.PlayOnce("98_free_framemerge", null, true);
        }
        private void PlayAudioWithPoseidonWildAppear()
        {
            // While a wild-appear clip plays, further calls are ignored, so two figures appearing
            // together play one clip. The end callback clears the reference.
            if (m_WildAppearAudio == null)
                m_WildAppearAudio = SlotAudioManager.Instance.PlayOnce("98_free_reelwild", StopAudioWithPoseidonWildAppearComplete, false);
        }
        private void StopAudioWithPoseidonWildAppearComplete()
        {
            if (m_WildAppearAudio != null)
            {
                SlotAudioManager.Instance.Stop(m_WildAppearAudio);
                m_WildAppearAudio = null;
            }
        }
        private void PlayAudioWithPoseidonWildCopy(int MoveLength)
        {
            // MoveLength is a wheel-index distance, so 3 or 4 picks the long clip and 1 or 2 the
            // short one.
            if (MoveLength >= 3)
                SlotAudioManager.Instance.PlayOnce("98_free_reelwild_copy_long", null, true);
            else
                SlotAudioManager.Instance.PlayOnce("98_free_reelwild_copy_short", null, true);
        }
        private void PlayAudioWithPoseidonWildCopyEnd()
        {
            SlotAudioManager.Instance.PlayOnce("98_free_reelwild_copy_end", null, true);
        }
        #endregion
    }
}
