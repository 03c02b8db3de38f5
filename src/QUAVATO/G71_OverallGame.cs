/*
 * Runs a slot-machine special game whose own wheel block replaces main-game wheels 1 to 3 while it
 * runs: feature wheel i stands for main wheel i / 3 + 1 at visible row i % 3. The opening fades
 * the background in, and DoProcess then sends the first fever command. GetRequest routes each
 * reply by its sg_state. The INIT reply converts locked main-game wilds to the feature symbol,
 * which starts the first spin. Each round spins only unlocked wheels, sends the next command, and
 * stops on the PROCESS result; stop events update the lock count, and the finished event loops to
 * the next spin. On END, the feature results are written back into the main-game wheels and handed
 * to the award controller. m_LockedWheelsAry, m_Status and m_EndJsonData are shared along this
 * whole path.
 */
using DG.Tweening;
using PathologicalGames;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// G71 系列全轉特色遊戲的 Controller
    /// </summary>
    public class G71_OverallGame : SpecialGameBase
    {
        /// <summary>
        /// 特色遊戲轉輪的 Controller
        /// </summary>
        [Header("Controller")]
        [SerializeField]
        private WheelBlockControllerEx m_WheelCtrl = null;

        /// <summary>
        /// 小輪盤的 Controller
        /// </summary>
        [SerializeField]
        private WheelBlockControllerEx m_MGWheelCtrl = null;

        /// <summary>
        /// 最中間的 Controller
        /// </summary>
        [SerializeField]
        private G71_CtrlCenter m_CtrlCenter = null;

        /// <summary>
        /// 背景黑色
        /// </summary>
        [SerializeField]
        private UIWidget m_Background = null;

        /// <summary>
        /// 背景藍色
        /// </summary>
        [SerializeField]
        private UIWidget m_WheelBackground = null;

        /// <summary>
        /// 小轉盤的 Lines
        /// </summary>
        [SerializeField]
        private GameObject m_WheelLines = null;

        /// <summary>
        /// 固定鎖定格子的 Group
        /// </summary>
        [SerializeField]
        private GameObject m_OffClippingSymGroup = null;

        /// <summary>
        /// 切去的特效池
        /// </summary>
        [SerializeField]
        private SpawnPool m_CutEffectPool = null;

        /// <summary>
        /// 目前動畫狀態
        /// </summary>
        private SlotGameEx.SpecialGameState m_Status = SlotGameEx.SpecialGameState.NO_SG;

        /// <summary>
        /// 已經鎖定的輪盤陣列
        /// </summary>
        private int[] m_LockedWheelsAry = null;

        /// <summary>
        /// 目前被 Lock 住的輪盤數量
        /// </summary>
        private int m_LockedWheelCount = 0;

        /// <summary>
        /// 最後出現的 Symbol ID 是不是在 Locked 裡面
        /// </summary>
        private bool m_IsLastestHaveSymbol = false;

        /// <summary>
        /// 固定住，且要顯示的 Symbol
        /// </summary>
        private G71_SpecialSymbolCtrl[] m_OffClippingSpriteAry = null;

        /// <summary>
        /// 結束遊戲的傳來的資料
        /// </summary>
        private JSON m_EndJsonData = null;

        /// <summary>
        /// Seconds to wait before every feature spin, and before finishing when every wheel ended
        /// up locked.
        /// </summary>
        private const float c_DelayWheelSpinTime = 1.5f;

        /// <summary>
        /// Id for every delayed spin or finish call, so OnDestroy can kill a pending one.
        /// </summary>
        private const string c_G71DelayCallTweenKey = "G71OG_DelayCallTweenKey";

        /// <summary>
        /// Id for the background fades in and out, shared so either can be killed as one.
        /// </summary>
        private const string c_G71TweenBGAlphaKey = "G71OG_TweenBGAlphaKey";

        /// <summary>
        /// Id for the delayed SetFeatureSymbolShowEnd call made in CheckFinishFeatureGame.
        /// </summary>
        private const string c_G71TweenDelayFeatureKillKey = "G71OG_DelayFeatureKillKey";

        /// <summary>
        /// Looping source returned by PlayBGM; PlayBGM only starts the music while this is null,
        /// and StopBGM clears it once the fade ends.
        /// </summary>
        private AudioSource m_Music = null;

        /// <summary>
        /// Lets TweenBGMHigher raise the volume only after it has been lowered.
        /// </summary>
        private bool m_IsMusicLower = false;

        /// <summary>
        /// Highest wheel index spun in the latest WheelSpin; it stays -1 until the first spin.
        /// SetLocked compares against it to tell whether the last spinning wheel locked.
        /// </summary>
        private int m_NowLastestIndex = -1;

        private void Awake()
        {
            // Init waits for the host's init event and then removes itself from it, so it runs
            // once.
            MainGameHostEx.s_Init += Init;
        }

        private void OnDestroy()
        {
            // Kills pending tweens by id, so no delayed spin, finish or fade calls back into a
            // destroyed object.
            DOTween.Kill(c_G71DelayCallTweenKey);
            DOTween.Kill(c_G71TweenBGAlphaKey);
            DOTween.Kill(c_G71TweenDelayFeatureKillKey);
            MainGameHostEx.s_Init -= Init;

            // Removes the wheel handlers that Init added, so the wheel objects hold no reference
            // to this component.
            m_WheelCtrl.Event_Finished -= OnWheelBlockFinished;
            for (int WheelIndex = 0; WheelIndex < m_WheelCtrl.WheelAmount; WheelIndex++)
            {
                m_WheelCtrl.WheelAry[WheelIndex].Event_WheelBreakAndBound -= OnWheelBreak;
                m_WheelCtrl.WheelAry[WheelIndex].Event_WheelStopped -= OnWheelStopped;
            }
            // PlayBGM adds this handler, and it is removed here as well in case the object is
            // destroyed mid-game.
            AwardControllerEx.s_StartShowBingoEvent -= TweenBGMLower;
        }

        /// <summary>
        /// 基本的初始化
        /// </summary>
        public void Init()
        {
            MainGameHostEx.s_Init -= Init;
            m_WheelCtrl.Init(1);
            for (int WheelIndex = 0; WheelIndex < m_WheelCtrl.WheelAmount; WheelIndex++)
            {
                // Each feature wheel reports its break and its stop here: breaks rewrite the last
                // symbol, stops update locks.
                m_WheelCtrl.WheelAry[WheelIndex].Event_WheelBreakAndBound += OnWheelBreak;
                m_WheelCtrl.WheelAry[WheelIndex].Event_WheelStopped += OnWheelStopped;
            }
            m_WheelCtrl.Event_Finished += OnWheelBlockFinished;
            m_WheelCtrl.gameObject.SetActive(false);
            m_WheelLines.SetActive(false);
            // Passing true includes inactive children. The array is indexed by wheel index
            // everywhere, so the child order must match the wheel order.
            m_OffClippingSpriteAry = m_OffClippingSymGroup.GetComponentsInChildren<G71_SpecialSymbolCtrl>(true);
            m_OffClippingSymGroup.SetActive(false);
            // Starts at the same 0.01 alpha the opening fade begins from.
            SetBGAlpha(0.01f);
        }

        public override void EnterSpecialGameOpening(JSON JsonData)
        {
            // Resets per-game state. m_LockedWheelCount is only ever incremented, so it must be
            // zeroed here.
            IsExecuting = true;
            m_Status = SlotGameEx.SpecialGameState.NO_SG;
            m_EndJsonData = null;
            m_LockedWheelCount = 0;

            // Fades both backgrounds from 0.01 to 1 over 0.8 seconds, then lets the base class
            // finish the opening.
            DOVirtual.Float(0.01f, 1, 0.8f, SetBGAlpha).SetId(c_G71TweenBGAlphaKey).OnComplete(FinishEnterGameOpening);
            m_WheelLines.SetActive(true);
            m_CtrlCenter.ShowTargetPrewinFire(0);
            m_CtrlCenter.ShowTargetPrewinFire(4);

            PlayBGM();
        }

        /// <summary>
        /// Rebuilds a game in progress from the saved map. It skips the wild-cutting step, shows
        /// the locks directly and spins after the usual delay. m_Status is RECOVERY, so DoProcess
        /// sends nothing.
        /// </summary>
        public override void Recovery(JSON JsonData)
        {
            IsExecuting = true;
            m_Status = SlotGameEx.SpecialGameState.RECOVERY;
            m_EndJsonData = null;
            m_LockedWheelCount = 0;

            RecieveRecovery(JsonData);
            m_OffClippingSymGroup.SetActive(true);
            // Hides main wheels 1 to 3, so the feature wheel block shows in their place.
            EnableMainGameWheels(false);
            m_WheelLines.SetActive(true);
            m_WheelCtrl.gameObject.SetActive(true);
            DOVirtual.DelayedCall(c_DelayWheelSpinTime, WheelSpin).SetId(c_G71DelayCallTweenKey);
            m_CtrlCenter.ShowTargetPrewinFire(0);
            m_CtrlCenter.ShowTargetPrewinFire(4);
            SetBGAlpha(1);

            PlayBGM();
            // Recovery is reported finished at once; the spin still follows after
            // c_DelayWheelSpinTime.
            FinishRecovery();
        }

        /// <summary>
        /// Acts only while m_Status is NO_SG, that is after the opening and before any reply has
        /// set a state.
        /// </summary>
        public override void DoProcess()
        {
            switch (m_Status)
            {
                case SlotGameEx.SpecialGameState.NO_SG:
                    SendFeverCommand();
                    break;
            }
        }

        /// <summary>
        /// Expects m_EndJsonData, which RecieveProcess sets on the END reply. When the end map has
        /// bingo data under key "4", every visible row of main wheels 1 to WheelAmount - 2 gets the
        /// off-clipping display. All of them use wheel 0's top and visible counts.
        /// </summary>
        public override void DoAfterShowAward()
        {
            if (m_EndJsonData.fields.ContainsKey("4"))
            {
                int TopOutAmount = m_MGWheelCtrl.WheelAry[0].OutOfTopSymbolAmount;
                int BottomWildAmount = TopOutAmount + m_MGWheelCtrl.WheelAry[0].VisibleSymbolAmount;
                for (int WheelIndex = 1; WheelIndex < m_MGWheelCtrl.WheelAmount - 1; WheelIndex++)
                {
                    for (int SymIndex = TopOutAmount; SymIndex < BottomWildAmount; SymIndex++)
                    {
                        m_CtrlCenter.ShowMGOffclipping(WheelIndex, SymIndex);
                    }
                }
            }

            // Fades back out over 0.5 seconds, then ends the special game through the base class.
            DOVirtual.Float(1, 0.01f, 0.5f, SetBGAlpha).SetId(c_G71TweenBGAlphaKey).OnComplete(FinishSpecialGame);
            m_WheelLines.SetActive(false);

            StopBGM();
        }

        public override void GetRequest(JSON JsonData)
        {
            // Any other state value is still stored in m_Status, but nothing is parsed for it.
            m_Status = (SlotGameEx.SpecialGameState)JsonData.ToInt("sg_state");
            switch (m_Status)
            {
                case SlotGameEx.SpecialGameState.INIT:
                    RecieveInit(JsonData);
                    break;
                case SlotGameEx.SpecialGameState.PROCESS:
                    RecieveProcess(JsonData);
                    break;
                // END carries one last spin result, so it is parsed like PROCESS; RecieveProcess
                // also keeps the end data.
                case SlotGameEx.SpecialGameState.END:
                    RecieveProcess(JsonData);
                    break;
            }
        }

        /// <summary>
        /// 回復的時候用來處理的指令
        /// </summary>
        /// <param name="JsonData">The json data.</param>
        private void RecieveRecovery(JSON JsonData)
        {
            // Map keys: "5" is the feature symbol ID, "6" the wheel data, "2" the second list
            // passed to SetWheelData, and "3" one lock flag per wheel (1 = locked).
            JSON WheelMapData = JsonData.ToJSON("sg_map");
            G71_Setting.Instance.OverallFeatureSymID = WheelMapData.ToInt("5");
            List<short[]> RecoveryWheelData = ParseWheelData(WheelMapData.ToJSON("6"));
            List<short[]> BottomWildData = ParseWheelData(WheelMapData.ToJSON("2"));
            m_WheelCtrl.SetWheelData(RecoveryWheelData, BottomWildData);
            m_LockedWheelsAry = WheelMapData.ToArray<int>("3");
            for (int WheelIndex = 0; WheelIndex < m_WheelCtrl.WheelAmount; WheelIndex++)
            {
                m_OffClippingSpriteAry[WheelIndex].ChangeSprite(G71_Setting.Instance.OverallFeatureSymID);
                // Locked wheels show the feature symbol sprite at once, with no cut effect,
                // because the lock was already applied before recovery.
                if (m_LockedWheelsAry[WheelIndex] == 1)
                {
                    m_OffClippingSpriteAry[WheelIndex].ShowByAlpha();
                }
                else
                {
                    m_OffClippingSpriteAry[WheelIndex].HideByAlpha();
                }
                // Puts symbol 0 into each wheel's last slot directly, as a break event would.
                OnWheelBreak(WheelIndex);
            }
        }

        /// <summary>
        /// 初始化用來處裡的資料
        /// </summary>
        /// <param name="JsonData">The json data.</param>
        private void RecieveInit(JSON JsonData)
        {
            JSON WheelMapData = JsonData.ToJSON("sg_map");
            G71_Setting.Instance.OverallFeatureSymID = WheelMapData.ToInt("5");
            List<short[]> InitWheelData = ParseWheelData(WheelMapData.ToJSON("6"));
            // Unlike recovery, the second wheel list is built from the symbols visible on main
            // wheels 1 to WheelAmount - 2.
            List<short[]> TopWildData = ParseInitData();
            m_WheelCtrl.SetWheelData(InitWheelData, TopWildData);
            m_LockedWheelsAry = new int[m_WheelCtrl.WheelAmount];
            for (int WheelIndex = 0; WheelIndex < m_WheelCtrl.WheelAmount; WheelIndex++)
            {
                m_LockedWheelsAry[WheelIndex] = 0;
                // Resets every sprite to the current feature symbol and hides it; locks are shown
                // later by SetAllLocked or SetLocked.
                m_OffClippingSpriteAry[WheelIndex].ChangeSprite(G71_Setting.Instance.OverallFeatureSymID);
                m_OffClippingSpriteAry[WheelIndex].HideByAlpha();
            }
            // The server flags decide which main-game symbols InitMainGameSymbolToLock converts.
            m_LockedWheelsAry = WheelMapData.ToArray<int>("3");
            InitMainGameSymbolToLock();
        }

        /// <summary>
        /// Applies one spin result. Locks are copied element by element into the array made by init
        /// or recovery, so NextLockedAry needs at least WheelAmount entries.
        /// </summary>
        private void RecieveProcess(JSON JsonData)
        {
            JSON PlayMapData = JsonData.ToJSON("sg_map");
            int[] NextLockedAry = PlayMapData.ToArray<int>("3");
            for (int WheelIndex = 0; WheelIndex < m_WheelCtrl.WheelAmount; WheelIndex++)
            {
                // The flags are updated before StopAll, so OnWheelStopped reads this round's locks
                // when it calls SetLocked.
                m_LockedWheelsAry[WheelIndex] = NextLockedAry[WheelIndex];
            }

            SlotGameEx.WheelBlockResultArgs SpinResultArgs = new SlotGameEx.WheelBlockResultArgs();
            SpinResultArgs.ResultAry = ParseWheelData(PlayMapData.ToJSON("2"));

            m_WheelCtrl.SpinRequest(SpinResultArgs);
            // Stops every wheel on the result; the stop and finish events then drive SetLocked and
            // CheckFinishFeatureGame.
            m_WheelCtrl.StopAll();

            if (m_Status == SlotGameEx.SpecialGameState.END)
            {
                // Keeps the end map plus the totals and win type from the outer reply, for
                // FinishedFeatureGame and DoAfterShowAward.
                m_EndJsonData = PlayMapData;
                m_EndJsonData["total_win_amount"] = JsonData.ToInt64("total_win_amount");
                m_EndJsonData["this_win_amount"] = JsonData.ToInt64("this_win_amount");
                m_EndJsonData["win_type"] = JsonData.ToInt("win_type");
            }
        }

        //// 以下是一些指令的處理函式 ////

        private List<short[]> ParseWheelData(JSON WheelJsonData)
        {
            // Reads arrays under the keys "0", "1", "2" and so on, in order. ZIndex only advances
            // when its key exists, so collection stops at the first missing index. For example,
            // fields {"0","2"} yield one array, because "1" is never found.
            int ZIndex = 0;
            List<short[]> WheelDataList = new List<short[]>();
            for (int i = 0, Length = WheelJsonData.fields.Count; i < Length; i++)
            {
                // Turns the index into its string key.
                string IndexString = string.Empty + ZIndex;
                if (WheelJsonData.fields.ContainsKey(IndexString))
                {
                    short[] SymOfWheel = WheelJsonData.ToArray<short>(IndexString);
                    WheelDataList.Add(SymOfWheel);
                    ZIndex++;
                }
            }
            return WheelDataList;
        }

        private List<short[]> ParseInitData()
        {
            // Takes main wheels 1 to WheelAmount - 2, top row to bottom, and wraps each symbol ID
            // as {0, id, 0}. With three visible rows, main wheel 1 fills entries 0 to 2 and wheel
            // 2 fills entries 3 to 5, matching the feature wheel order.
            List<short[]> XLoackedDataList = new List<short[]>();
            for (int WheelZIndex = 1, Amount = m_MGWheelCtrl.WheelAmount - 1; WheelZIndex < Amount; WheelZIndex++)
            {
                int TopAmount = m_MGWheelCtrl.WheelAry[WheelZIndex].OutOfTopSymbolAmount;
                int ArrayAmount = TopAmount + m_MGWheelCtrl.WheelAry[WheelZIndex].VisibleSymbolAmount;
                for (int i = TopAmount; i < ArrayAmount; i++)
                {
                    SymbolEx SpriteSymbol = m_MGWheelCtrl.GetTargetSymbolBySortedIndex(WheelZIndex, i);
                    short[] WheelDatas = new short[] { 0, (short)SpriteSymbol.SymbolInfo.SymbolID, 0 };
                    XLoackedDataList.Add(WheelDatas);
                }
            }
            return XLoackedDataList;
        }

        /// <summary>
        /// Turns every locked position whose main-game symbol is a wild into the feature symbol,
        /// using a cut effect. The lock display and the first spin wait until the first effect
        /// completes. Without any wild, they happen at once.
        /// </summary>
        private void InitMainGameSymbolToLock()
        {
            bool isNeedLocked = true;
            bool IsChangedWild = false;
            bool isPlayChangeWild = false;
            for (int WheelIndex = 0; WheelIndex < m_WheelCtrl.WheelAmount; WheelIndex++)
            {
                if (m_LockedWheelsAry[WheelIndex] == 1)
                {
                    // For example, feature wheel 7 maps to main wheel 7 / 3 + 1 = 3 at row 7 % 3 =
                    // 1, and its sorted index adds that wheel's out-of-top count.
                    int MgWheelIndex = WheelIndex / 3 + 1;
                    int MgSymVIndex = WheelIndex % 3;
                    int MgSymIndex = (MgSymVIndex + m_MGWheelCtrl.WheelAry[MgWheelIndex].OutOfTopSymbolAmount);
                    SymbolEx CutoffSymbol = m_MGWheelCtrl.GetTargetSymbolBySortedIndex(MgWheelIndex, MgSymIndex);
                    if (CutoffSymbol.SymbolInfo.Type == SlotGameEx.SymbolType.Wild)
                    {
                        // The change-wild sound plays once per batch, not once per wild.
                        if (!IsChangedWild)
                        {
                            PlayChangeWildAudio();
                        }
                        IsChangedWild = true;
                        // Spawns the pool's first prefab at the symbol, under the pool's own
                        // transform.
                        Transform CutEffect = m_CutEffectPool.Spawn(m_CutEffectPool._perPrefabPoolOptions[0].prefab, CutoffSymbol.transform.position, CutoffSymbol.transform.rotation, m_CutEffectPool.transform);
                        // A C# for-loop variable is shared by every iteration, so it is copied
                        // before the lambdas capture it.
                        int ChangeWheelIndex = WheelIndex;
                        G71_CutEffectCtrl EffectCtrl = CutEffect.GetComponent<G71_CutEffectCtrl>();
                        EffectCtrl.Play(MgSymVIndex);
                        EffectCtrl.Event_SymbolChange = PlayChild =>
                        {
                            // At the effect's change point, the main-game symbol and slot 0 of the
                            // matching feature wheel both switch to the feature symbol ID.
                            m_MGWheelCtrl.SetTargetSymbolInfo(MgWheelIndex, MgSymVIndex, (short)G71_Setting.Instance.OverallFeatureSymID);
                            SymbolEx ChangedSym = m_WheelCtrl.SetTargetSymbolInfo(ChangeWheelIndex, 0, (short)G71_Setting.Instance.OverallFeatureSymID);
                            // The effect is pooled, so its handlers are cleared, and a reused
                            // instance never runs an old closure.
                            PlayChild.Event_SymbolChange = null;
                        };
                        EffectCtrl.Event_Complete = (PlayChild) =>
                        {
                            PlayChild.Event_Complete = null;
                            m_CutEffectPool.Despawn(PlayChild.transform);
                            // Only the first effect to complete locks the wheels and prepares the
                            // spin; later ones only despawn.
                            if (!isPlayChangeWild)
                            {
                                isPlayChangeWild = true;
                                if (isNeedLocked) SetAllLocked();
                                PrepareWheelSpin();
                            }
                        };
                    }
                    else
                    {
                        isNeedLocked = true;
                    }
                }
            }

            // With no wild converted, no effect will call back, so locking and the spin start
            // here.
            if (!IsChangedWild)
            {
                if (isNeedLocked) SetAllLocked();
                PrepareWheelSpin();
            }
        }

        /// <summary>
        /// Swaps the main wheels for the feature wheels and the locked-symbol overlay, then
        /// schedules the first spin.
        /// </summary>
        private void PrepareWheelSpin()
        {
            m_OffClippingSymGroup.SetActive(true);
            m_WheelCtrl.gameObject.SetActive(true);
            EnableMainGameWheels(false);
            DOVirtual.DelayedCall(c_DelayWheelSpinTime, WheelSpin).SetId(c_G71DelayCallTweenKey);
        }

        /// <summary>
        /// Spins only the wheels flagged 0. The loop leaves m_NowLastestIndex at the highest
        /// unlocked index. If every wheel is locked, nothing spins and the old index stays. The
        /// fever command then asks for this round's result.
        /// </summary>
        private void WheelSpin()
        {
            m_WheelCtrl.PrepareSpin();
            m_IsLastestHaveSymbol = false;
            for (int i = 0; i < m_WheelCtrl.WheelAmount; i++)
            {
                if (m_LockedWheelsAry[i] == 0)
                {
                    m_WheelCtrl.SpinSingle(i, SlotGameEx.GamePlayMode.SpecialGame);
                    m_NowLastestIndex = i;
                }
            }
            SendFeverCommand();
        }

        /// <summary>
        /// Runs when the whole block stops. If the last spun wheel locked, the feature-symbol show
        /// ends after 0.45 seconds instead of at once. Before END it spins again after 1.5 seconds.
        /// On END it finishes after 1.5 seconds when every wheel is locked, otherwise after 1.2
        /// seconds.
        /// </summary>
        private void CheckFinishFeatureGame()
        {
            if (m_IsLastestHaveSymbol)
            {
                DOVirtual.DelayedCall(0.45f, m_CtrlCenter.SetFeatureSymbolShowEnd).SetId(c_G71TweenDelayFeatureKillKey);
            }
            else
            {
                m_CtrlCenter.SetFeatureSymbolShowEnd();
            }

            if (m_Status == SlotGameEx.SpecialGameState.END)
            {
                if (m_LockedWheelCount == m_WheelCtrl.WheelAmount)
                {
                    DOVirtual.DelayedCall(c_DelayWheelSpinTime, FinishedFeatureGame).SetId(c_G71DelayCallTweenKey);
                }
                else
                {
                    DOVirtual.DelayedCall(1.2f, FinishedFeatureGame).SetId(c_G71DelayCallTweenKey);
                }
            }
            else
            {
                DOVirtual.DelayedCall(c_DelayWheelSpinTime, WheelSpin).SetId(c_G71DelayCallTweenKey);
            }
        }

        /// <summary>
        /// Copies the feature results back into the main game. Feature wheels 0 to 2 go to main
        /// wheel 1, 3 to 5 to main wheel 2, and so on. All of them use wheel 1's top and visible
        /// counts.
        /// </summary>
        private void FinishedFeatureGame()
        {
            m_CtrlCenter.HideOFGAniObjs();
            SlotGameEx.WheelBlockResultArgs WheelResult = new SlotGameEx.WheelBlockResultArgs();
            WheelResult.WheelCtrlIndex = 0;
            int SymVIndex = 1;
            int TopOutAmount = m_MGWheelCtrl.WheelAry[SymVIndex].OutOfTopSymbolAmount;
            int BottomWildAmount = TopOutAmount + m_MGWheelCtrl.WheelAry[SymVIndex].VisibleSymbolAmount;
            for (int WheelZIndex = 0, Amount = m_WheelCtrl.WheelAmount; WheelZIndex < Amount; WheelZIndex++)
            {
                // For example, feature wheel 4 gives SymIndex 1: its sorted symbol 1 goes to main
                // wheel 2 at TopOutAmount + 1.
                int SymIndex = WheelZIndex % 3;
                int MGSymIndex = SymIndex + TopOutAmount;
                SymbolEx ResultSym = null;
                {
                    ResultSym = m_WheelCtrl.GetTargetSymbolBySortedIndex(WheelZIndex, 1);
                    SetSymIDAtMG(ResultSym.SymbolInfo.SymbolID, SymVIndex, MGSymIndex);
                }
                // The first wheel of each triple also supplies the slot just above the visible
                // rows, from its sorted symbol 0.
                if (SymIndex == 0)
                {
                    ResultSym = m_WheelCtrl.GetTargetSymbolBySortedIndex(WheelZIndex, 0);
                    SetSymIDAtMG(ResultSym.SymbolInfo.SymbolID, SymVIndex, TopOutAmount - 1);
                }
                // The third wheel of each triple writes symbol 0 just below the visible rows, then
                // moves on to the next main wheel.
                if (SymIndex == 2)
                {
                    SetSymIDAtMG(0, SymVIndex, BottomWildAmount);
                    SymVIndex++;
                }
            }

            bool AwardJump = false;
            // Key "4" holds the bingo list. Only when it exists are the symbols of every main
            // wheel's visible rows passed to the center controller, and the award controller
            // initialized.
            if (m_EndJsonData.fields.ContainsKey("4"))
            {
                for (int WheelIndex = 0; WheelIndex < m_MGWheelCtrl.WheelAmount; WheelIndex++)
                {
                    for (int SymIndex = TopOutAmount; SymIndex < BottomWildAmount; SymIndex++)
                    {
                        m_CtrlCenter.PrepareToSetSymbolShowInfo(WheelIndex, SymIndex, m_MGWheelCtrl.GetTargetSymbolBySortedIndex(WheelIndex, SymIndex));
                    }
                }
                WheelResult.BingoArgsList = new List<SlotGameEx.BingoArgs>();
                JSON[] BingoJSONAry = m_EndJsonData.ToArray<JSON>("4");
                for (int i = 0, Length = BingoJSONAry.Length; i < Length; i++)
                {
                    SlotGameEx.BingoArgs BingoArgs = new SlotGameEx.BingoArgs(BingoJSONAry[i]);
                    WheelResult.BingoArgsList.Add(BingoArgs);
                }

                double TotalMoney = m_EndJsonData.ToInt64("total_win_amount");
                double ThisMoney = m_EndJsonData.ToInt64("this_win_amount");
                int WinType = m_EndJsonData.ToInt("win_type");
                SlotGameEx.WinType WhichWinType = (SlotGameEx.WinType)WinType;
                List<SlotGameEx.WheelBlockResultArgs> SpinResultList = new List<SlotGameEx.WheelBlockResultArgs>();
                SpinResultList.Add(WheelResult);
                MainGameHostEx.MonoRef.GetAwardController.Init(ThisMoney, TotalMoney, WhichWinType, SpinResultList, null, 2f);
                // A Big or higher win delays the award hand-off by 0.5 seconds; smaller ones lower
                // the music and hand off at once.
                AwardJump = WhichWinType >= SlotGameEx.WinType.Big;
            }

            // Puts the main wheels back in place of the feature block and clears the prewin fire.
            m_WheelCtrl.gameObject.SetActive(false);
            EnableMainGameWheels(true);
            m_OffClippingSymGroup.SetActive(false);
            m_CtrlCenter.StopAllPrewinFire();

            if (AwardJump)
            {
                DOVirtual.DelayedCall(0.50f, FinishedToShowAward).SetId(c_G71DelayCallTweenKey);
            }
            else
            {
                TweenBGMLower();
                FinishedToShowAward();
            }
        }

        /// <summary>
        /// 把主遊戲裡面的輪盤的物件啟動或關閉
        /// </summary>
        /// <param name="IsEnabled">是不是要啟動</param>
        private void EnableMainGameWheels(bool IsEnabled)
        {
            // Only main wheels 1 to 3 are toggled, because the feature block covers exactly those.
            // Hiding them also hides the main-game animation objects.
            m_MGWheelCtrl.WheelAry[1].gameObject.SetActive(IsEnabled);
            m_MGWheelCtrl.WheelAry[2].gameObject.SetActive(IsEnabled);
            m_MGWheelCtrl.WheelAry[3].gameObject.SetActive(IsEnabled);
            if (!IsEnabled)
            {
                m_CtrlCenter.HideMGAniObjs();
            }
        }

        /// <summary>
        /// 設置主遊戲裡面輪盤的符號
        /// </summary>
        /// <param name="SymID">符號ID</param>
        /// <param name="WheelIndex">主遊戲裡面的輪盤</param>
        /// <param name="SymIndex">主遊戲輪盤裡面的將排序放到上面，所需要的排序順序</param>
        private void SetSymIDAtMG(int SymID, int WheelIndex, int SymIndex)
        {
            // Looks up the symbol info by ID in the main-game controller, then changes the symbol
            // at that sorted index.
            SlotGameEx.SymbolInfomation SelectedSymbol = m_MGWheelCtrl.GetSymbolInfo((short)SymID);
            m_MGWheelCtrl.WheelAry[WheelIndex].GetSymbolBySortedIndex(SymIndex).ChangeSymbol(SelectedSymbol);
        }

        /// <summary>
        /// Both backgrounds share one alpha; this also serves as the DOTween fade callback.
        /// </summary>
        private void SetBGAlpha(float a)
        {
            m_WheelBackground.alpha = a;
            m_Background.alpha = a;
        }

        /// <summary>
        /// Called for each stopped wheel. It counts and shows a lock when the flag is 1, and marks
        /// whether that wheel was the last one spun.
        /// </summary>
        private void SetLocked(int WheelIndex)
        {
            if (m_LockedWheelsAry[WheelIndex] == 1)
            {
                m_LockedWheelCount++;
                m_OffClippingSpriteAry[WheelIndex].ShowByAlpha();
                if (WheelIndex == m_NowLastestIndex)
                {
                    m_IsLastestHaveSymbol = true;
                }
            }
        }

        /// <summary>
        /// Applies every flag at once after the wild conversion. m_LockedWheelCount is compared
        /// with WheelAmount in CheckFinishFeatureGame.
        /// </summary>
        private void SetAllLocked()
        {
            for (int WheelIndex = 0; WheelIndex < m_WheelCtrl.WheelAmount; WheelIndex++)
            {
                if (m_LockedWheelsAry[WheelIndex] == 1)
                {
                    m_LockedWheelCount++;
                    m_OffClippingSpriteAry[WheelIndex].ShowByAlpha();
                }
            }
        }

        //// 以下是事件處裡函式 ////

        /// <summary>
        /// 原核 XForm 的那一個條轉盤破了
        /// XForm 的盤是 1 張，直接把原本應該要停在盤外的格子改成 Wild
        /// </summary>
        /// <param name="WheelIndex">是哪一個轉盤</param>
        private void OnWheelBreak(int WheelIndex)
        {
            // The last sorted slot is SymbolAmount - 1. It gets symbol ID 0, the same ID
            // FinishedFeatureGame writes below the visible rows.
            int SymIndex = m_WheelCtrl.WheelAry[WheelIndex].SymbolAmount - 1;
            SymbolEx SymCtrl = m_WheelCtrl.WheelAry[WheelIndex].GetSymbolBySortedIndex(SymIndex);
            SymCtrl.ChangeSymbol(m_WheelCtrl.GetSymbolInfo(0));
        }

        /// <summary>
        /// 當輪盤已經停下來的時候
        /// </summary>
        /// <param name="WheelIndex">輪盤的Index</param>
        /// <param name="ResultAry">輪盤結果</param>
        private void OnWheelStopped(int WheelIndex, SymbolEx[] ResultAry)
        {
            // The result array is not used; only the lock flag matters here.
            SetLocked(WheelIndex);
        }

        /// <summary>
        /// 當這一次轉輪結束
        /// </summary>
        /// <param name="CtrlIndex">在這轉拉霸控制器的哪一個 index</param>
        private void OnWheelBlockFinished(int CtrlIndex)
        {
            CheckFinishFeatureGame();
        }

        /// <summary>
        /// The null check keeps opening and recovery from starting the music or adding the award
        /// handler twice.
        /// </summary>
        private void PlayBGM()
        {
            if (m_Music == null)
            {
                m_IsMusicLower = false;
                m_Music = SlotAudioManager.Instance.PlayLoop("71_overall_bgm");
                AwardControllerEx.s_StartShowBingoEvent += TweenBGMLower;
                MainGameHostEx.MonoRef.SetMainGameBGMPause(0.5f);
            }
        }

        /// <summary>
        /// Removes the award handler first. After VolumeMoveTowards completes, the callback stops
        /// the source and clears m_Music, so a later PlayBGM starts fresh.
        /// </summary>
        private void StopBGM()
        {
            AwardControllerEx.s_StartShowBingoEvent -= TweenBGMLower;
            if (m_Music != null && SlotAudioManager.Instance != null)
            {
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, 0.10f, 0.01f, 0.5f, () =>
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
                // Sets the flag too, so TweenBGMHigher will restore the volume.
                m_IsMusicLower = true;
                m_Music.volume = 0.2f;
            }
        }

        private void TweenBGMLower()
        {
            // Also runs when the award controller starts showing a bingo, through the handler
            // added in PlayBGM.
            m_IsMusicLower = true;
            SlotAudioManager.Instance.VolumeMoveTowards(m_Music, 1.00f, 0.1f, 0.5f);
        }

        private void TweenBGMHigher()
        {
            // Raises the volume only after a lowering, then clears the flag either way.
            if (m_IsMusicLower)
            {
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, 0.1f, 1.00f, 0.5f);
            }
            m_IsMusicLower = false;
        }

        private void PlayChangeWildAudio()
        {
            SlotAudioManager.Instance.PlayOnce("71_overall_specify");
        }
    }
}
