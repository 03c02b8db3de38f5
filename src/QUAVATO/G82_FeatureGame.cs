/*
 * Runs the G82 feature round on top of SpecialGameBase. GetRequest sorts server JSON by sg_state
 * into opening, per-spin and end handling, and Recovery rebuilds the board after a restart. Each
 * spin is a chain of callbacks: WheelSpin, wheel stop, flying feature symbols, plus-spin collect
 * shows, the feature symbol show, an optional Grand jackpot show, then FinishedToShowAward. In the
 * END state, DoAfterShowAward goes on to the prize board, the final win board and a scene change
 * back to the main game, where FinishSG restores the board. A per-wheel feature counter, fed by
 * the enter transition, recovery data and every wheel stop, decides whether the wheels' stop order
 * is regrouped before the next spin.
 */
using UnityEngine;
using DG.Tweening;

namespace QUAVATO {

    /// <summary>
    /// Flow methods rely on Awake having wired the show controller events first. Completion hooks
    /// such as FinishSpecialGame, FinishedToShowAward and FinishRecovery are inherited.
    /// </summary>
    public class G82_FeatureGame : SpecialGameBase {

        #region UI參考
        [Header("Controller")]
        [SerializeField] private WheelsBlockManagerEx m_WheelManager;
        /// <summary>
        /// Owns the wheel data and StopWheelSequenceAry, and is passed to both show controllers so
        /// they can reach the wheels.
        /// </summary>
        [SerializeField] private UGUI_WheelBlockControllerEx m_WheelCtrl;
        [SerializeField] private G82_FGTweenAlphaEffectCtrl m_TweenCtrl;
        [SerializeField] private G82_FeatureGameMainShowCtrl m_FeatureShowCtrl;
        [SerializeField] private G82_JackpotGrandWithFifteenSymbol m_JPShowCtrl;
        [SerializeField] private G82_CollectEffectCtrl m_CollectEffectCtrl; // 重轉飛Feature

        /// <summary>
        /// Its Event_Finished is attached only when END data arrives, and detached again in
        /// DoAfterHideFinelWinBoard.
        /// </summary>
        [SerializeField] private G82_TotalWinCtrl m_TotalWinCtrl;
        #endregion
   
        // 資料
        private SlotGameEx.SpecialGameState m_SGStatus;

        // 次數與統計
        private int m_CurrentSpinTimes;
        /// <summary>
        /// Both counts come from sg_map keys "0" and "1". Per SetFreeGameBar, the current value is
        /// the number of feature spins left, not the index.
        /// </summary>
        private int m_TotalSpinTimes;
        /// <summary>
        /// Last sg_map from ReceiveProcessData only. It is read at wheel stop (keys "4" and "5")
        /// and by FinishSG for the fake board.
        /// </summary>
        private JSON m_SGJsonData;
        /// <summary>
        /// Feature symbols locked per wheel, one entry per wheel of the five-wheel loops. Any entry
        /// reaching 3 sets m_IsNeedResortWheelIndex.
        /// </summary>
        private int[] m_CheckWheelIsFeatureFilled = new int[5];
        /// <summary>
        /// Plus-spin shows expected this spin (key "10"). Each collect callback counts it down
        /// toward zero.
        /// </summary>
        private int m_PlusSpinShowCount;
        /// <summary>
        /// Server total_win_amount. The field below holds sg_map key "8"; both are handed to the
        /// total win board.
        /// </summary>
        private double m_TotalWinValue;
        private double m_NowTotalWinValue;
        /// <summary>
        /// Sum of feature symbol values (key "9"), set only on END and zeroed in FinishSG.
        /// </summary>
        private double m_FeatureSymbolTotalValue;

        // JP值
        private double m_GrandJackpotAward;
        /// <summary>
        /// Set whenever a wheel counter hits 3, consumed and cleared by the next WheelSpin.
        /// </summary>
        private bool m_IsNeedResortWheelIndex;

        /// <summary>
        /// Shared DOTween id on every delayed step, so pending steps can be addressed together by
        /// id.
        /// </summary>
        private const string c_DelayProcessTweenKey = "G88_FeatureGameDelayProcessTween";

        // BGM
        private AudioSource m_Music;
        /// <summary>
        /// Lets TweenBGMHigher restore volume only after a lowering.
        /// </summary>
        private bool m_IsMusicLower = false;

        #region Unity生命週期
        /// <summary>
        /// The show controller must be initialised with the wheel controller before its events can
        /// fire into this class.
        /// </summary>
        private void Awake() {
            m_FeatureShowCtrl.Init(m_WheelCtrl);
            m_FeatureShowCtrl.Event_FlyShowFinished += OnFeatureShowAllFinished;
            m_FeatureShowCtrl.Event_MoveTextShowFinished += OnTextMoveShowAllFinished;
            m_TweenCtrl.Event_OnTheWayCustom += OnChangeSceneOnTheWay;
        }

        /// <summary>
        /// StopBGM runs first because it detaches the static AwardControllerEx events, which would
        /// otherwise keep referencing this destroyed object.
        /// </summary>
        private void OnDestroy() {
            StopBGM();

            m_FeatureShowCtrl.Event_FlyShowFinished -= OnFeatureShowAllFinished;
            m_FeatureShowCtrl.Event_MoveTextShowFinished -= OnTextMoveShowAllFinished;
            // Removing a handler that was never attached does nothing in C#, so this is fine even
            // if END data never arrived.
            m_TotalWinCtrl.Event_Finished -= OnFinalWinBoardHideComplete;
            m_TweenCtrl.Event_OnTheWayCustom -= OnChangeSceneOnTheWay;
        }

        #endregion

        #region 初始化步驟
        // 初始化
        private void IntializeOnEnter() {
            // Each entry into the feature game starts the shared feature target award at 0.
            G82_GameManager.MonoRef.FeatureSymManager.SetFeatureTargetAward(0);
        }

        #endregion

        #region 拿配獎結果
        // 資料來源
        public override void EnterSpecialGameOpening(JSON JsonData) {
            IsExecuting = true;
            IntializeOnEnter();

            // The return value says whether a transition plays. If it does, BGM and the fever
            // command wait for OnOpeningShowed; otherwise they run at once below.
            bool _isTransitionEffect = G82_GameManager.MonoRef.SceneChange.ChangeGameScene(G82_SceneChange.GameSceneName.FeatureGame, true, null, OnOpeningShowed);
            if (!_isTransitionEffect) {
                PlayBGM();
                SendFeverCommand();
            }
        }

        public override void Recovery(JSON JsonData) {
            IsExecuting = true;
            // 因為重啟是在 feature game process 因此做這一步
            m_SGStatus = SlotGameEx.SpecialGameState.RECOVERY;

            IntializeOnEnter();

            // The RECOVERY state makes OnChangeSceneOnTheWay skip LockScatter, so the feature
            // counters are rebuilt here from the saved data instead.
            ReceiveRecoveryData(JsonData);

            PlayBGM();
            // No transition is requested, so OnOpeningShowed never fires; BGM was started directly
            // above.
            G82_GameManager.MonoRef.SceneChange.ChangeGameScene(G82_SceneChange.GameSceneName.FeatureGame, false);

            FinishRecovery();
        }

        #endregion 

        #region DoProcess步驟

        /// <summary>
        /// Feature Game 開始執行Process
        /// </summary>
        public override void DoProcess() {
            // Passes the raw remaining/total values; the override converts them into a position.
            SetFreeGameBar(m_CurrentSpinTimes, m_TotalSpinTimes);
            WheelSpin();
        }

        public override void DoAfterShowAward() {
            // Only the final spin goes on to the prize board and the exit sequence; other spins
            // hand control straight back.
            if (m_SGStatus == SlotGameEx.SpecialGameState.END) {
                ShowFuxingPrizeBoard();
            }
            else {
                FinishedDoAfterProcess();
            }
        }

        #endregion

        #region 作業流程

        /// <summary>
        /// 取得資料，初始化
        /// </summary>
        public override void GetRequest(JSON JsonData) {
            // The state is stored even for values outside INIT, PROCESS and END, but then no data
            // is parsed.
            m_SGStatus = (SlotGameEx.SpecialGameState)JsonData.ToInt("sg_state");

            switch (m_SGStatus) {
                case SlotGameEx.SpecialGameState.INIT:
                    ReceiveInitData(JsonData);
                    break;
                case SlotGameEx.SpecialGameState.PROCESS:
                case SlotGameEx.SpecialGameState.END:
                    ReceiveProcessData(JsonData);
                    break;
            }
        }

        /// <summary>
        /// 接收開場資料
        /// </summary>
        private void ReceiveInitData(JSON JsonData) {
            JSON _sgMap = JsonData.ToJSON("sg_map");

            // 初始化
            ParseSpinTimes(_sgMap);
            SetFreeGameBar(m_CurrentSpinTimes, m_TotalSpinTimes);
            // The fake strips come from key "3", the same source FinishSG uses at the end.
            var _fakeWheels = ParseFakeWheelData(_sgMap);
            m_WheelCtrl.SetWheelData(_fakeWheels);

            // 表演結束
            FinishEnterGameOpening();
        }

        private void ReceiveRecoveryData(JSON JsonData) {
            JSON _sgMap = JsonData.ToJSON("sg_map");

            ParseSpinTimes(_sgMap);
            var _fakeWheels = ParseFakeWheelData(_sgMap);
            m_WheelCtrl.SetWheelData(_fakeWheels);

            // Feature 資料恢復
            JSON _featureMap = _sgMap.ToJSON("11");
            // Key "11" holds one int array per wheel. Each positive entry adds one to that wheel's
            // feature counter.
            var _wheelExpectIndex = new System.Collections.Generic.List<int[]>();
            // Keys "0" up to field count minus one are probed, and missing ones are skipped. For
            // fields {"0","2"}, count is 2, so only "0" is read.
            for (int i = 0, imax = _featureMap.fields.Count; i < imax; i++) {
                string _tarKeyIndex = string.Empty + i;
                if (_featureMap.fields.ContainsKey(_tarKeyIndex)) {
                    int[] _tarValueAry = _featureMap.ToArray<int>(_tarKeyIndex);
                    _wheelExpectIndex.Add(_tarValueAry);

                    for (int k = 0, kmax = _tarValueAry.Length; k < kmax; k++) {
                        if (_tarValueAry[k] > 0) {
                            m_CheckWheelIsFeatureFilled[i]++;
                            if (m_CheckWheelIsFeatureFilled[i] >= 3) {
                                m_IsNeedResortWheelIndex = true;
                            }
                        }
                    }
                }
            }

            // Key "12" adds into the same counters. A wheel with two positive entries in "11" and
            // one in "12" reaches 3 and triggers regrouping.
            _featureMap = _sgMap.ToJSON("12");
            var _wheelSpinTimes = new System.Collections.Generic.List<double[]>();
            for (int i = 0, imax = _featureMap.fields.Count; i < imax; i++) {
                string _tarKeyIndex = string.Empty + i;
                if (_featureMap.fields.ContainsKey(_tarKeyIndex)) {
                    double[] _tarValueAry = _featureMap.ToArray<double>(_tarKeyIndex);
                    _wheelSpinTimes.Add(_tarValueAry);

                    for (int k = 0, kmax = _tarValueAry.Length; k < kmax; k++) {
                        if (_tarValueAry[k] > 0) {
                            m_CheckWheelIsFeatureFilled[i]++;
                            if (m_CheckWheelIsFeatureFilled[i] >= 3) {
                                m_IsNeedResortWheelIndex = true;
                            }
                        }
                    }
                }
            }

            // Both lists go to the show controller so it can redraw the locked feature symbols.
            m_FeatureShowCtrl.Recovery(_wheelExpectIndex, _wheelSpinTimes);
        }

        /// <summary>
        /// 接收Process用轉輪資料
        /// </summary>
        private void ReceiveProcessData(JSON JsonData) {

            JSON _sgMap = JsonData.ToJSON("sg_map");

            // 接收
            ParseSpinTimes(_sgMap);

            // 結果
            var _wheelResult = MainGameHostEx.MonoRef.ParseWheelResultData(_sgMap.ToJSON("2"));

            // JP值
            m_GrandJackpotAward = _sgMap.ToDouble("6");
            // The Grand is saved only when positive; CheckHadGrandJackpot tests the same value
            // later to decide whether to play it.
            if (m_GrandJackpotAward > 0) {
                m_JPShowCtrl.SaveGrand(m_GrandJackpotAward);
            }

            // 例牌出現
            m_PlusSpinShowCount = _sgMap.ToInt("10");

            // 獎金統計
            m_TotalWinValue = JsonData.ToDouble("total_win_amount");

            // 如果該次 Feature Game 結束
            if (m_SGStatus == SlotGameEx.SpecialGameState.END) {
                // 大獎統計
                m_FeatureSymbolTotalValue = _sgMap.ToDouble("9");
                // Key "8" is the running total, used both by the Grand show and by the final
                // board.
                m_NowTotalWinValue = _sgMap.ToDouble("8");

                // 設定數值
                m_TotalWinCtrl.SetTotalValue(m_FeatureSymbolTotalValue, m_TotalWinValue, m_NowTotalWinValue);
                // Removing before adding keeps exactly one subscription even if END data arrives
                // twice.
                m_TotalWinCtrl.Event_Finished -= OnFinalWinBoardHideComplete;
                m_TotalWinCtrl.Event_Finished += OnFinalWinBoardHideComplete;
            }

            // 結束時使用的假盤面
            m_SGJsonData = _sgMap;

            // List
            var _wheelResultList = new System.Collections.Generic.List<SlotGameEx.WheelBlockResultArgs>();
            // SpinRequest takes a list, and this game supplies one result per spin.
            _wheelResultList.Add(_wheelResult);

            // 停輪
            m_WheelManager.SpinRequest(_wheelResultList);
        }

        /// <summary>
        /// 解析Spin的次數資料
        /// </summary>
        private void ParseSpinTimes(JSON SgJsonData) {
            m_CurrentSpinTimes = SgJsonData.ToInt("0");
            m_TotalSpinTimes = SgJsonData.ToInt("1");
        }

        /// <summary>
        /// 解析轉輪的假圖資料
        /// </summary>
        private System.Collections.Generic.List<short[]> ParseFakeWheelData(JSON SgJsonData) {
            JSON _fakeMap = SgJsonData.ToJSON("3");            
            var _fakeWheels = new System.Collections.Generic.List<short[]>();

            // Same key walk as in recovery. A key at or above the field count is never read, and
            // missing wheels are skipped rather than padded.
            for (int i = 0, imax = _fakeMap.fields.Count; i < imax; i++) {
                string _tarKeyIndex = string.Empty + i;
                if (_fakeMap.fields.ContainsKey(_tarKeyIndex)) {
                    short[] _tarValueAry = _fakeMap.ToArray<short>(_tarKeyIndex);
                    _fakeWheels.Add(_tarValueAry);
                }
            }

            return _fakeWheels;
        }

        /// <summary>
        /// 起始－轉輪轉動
        /// </summary>
        private void WheelSpin() {
            G82_GameManager.MonoRef.SymbolShowCtrl.ResetCustom();
            // Subscribed once per spin and removed in WheelAllStopped, so each stop is handled
            // once.
            m_WheelManager.Event_Finished += OnWheelAllFinished;
            if (m_IsNeedResortWheelIndex) {
                // Wheels whose counter is 3 or more share their stop slot with the next wheel.
                // Counters [3,1,0,4,2] give the sequence [0,0,1,2,2].
                int _currMinIndex = 0;
                for (int i = 0; i < 5; i++) {
                    m_WheelCtrl.StopWheelSequenceAry[i] = _currMinIndex;
                    if (m_CheckWheelIsFeatureFilled[i] < 3) {
                        _currMinIndex++;
                    }
                }
                m_WheelCtrl.SortWheelStop();
                // Cleared so the order is only rebuilt after another counter reaches 3.
                m_IsNeedResortWheelIndex = false;
            }
            m_WheelManager.Spin();

            SendFeverCommand(); // 傳Fever指令
        }

        /// <summary>
        /// 轉輪結束
        /// </summary>
        private void WheelAllStopped() {
            m_WheelManager.Event_Finished -= OnWheelAllFinished;

            // 飛入Feature 並 判斷是否需要重排輪的次序
            int[] _addFeatureCount = m_FeatureShowCtrl.SetFlyFeatureSymbols(m_SGJsonData.ToArray<JSON>("4"), m_SGJsonData.ToArray<JSON>("5"));
            for (int i = 0; i < 5; i++) {
                m_CheckWheelIsFeatureFilled[i] += _addFeatureCount[i];
                if (m_CheckWheelIsFeatureFilled[i] >= 3) {
                    m_IsNeedResortWheelIndex = true;
                }
            }

            // 等特徵表演完後再檢查例牌，如果沒特徵演出，照常進行
            DOVirtual.DelayedCall(0.5f, CheckPlusSpinShow).SetId(c_DelayProcessTweenKey);
        }

        // 檢查例牌表演
        private void CheckPlusSpinShow() {
            // Plus-spin shows run before the feature show. After a wheel stop, this runs through a
            // 0.5 s delay.
            if (m_PlusSpinShowCount > 0) {
                // Each finished symbol calls OnSinglePlusSpinShowFinished; the chain only
                // continues once the count drops to zero.
                G82_GameManager.MonoRef.SymbolShowCtrl.CallAllPlusSymboalPlayCollect(OnSinglePlusSpinShowFinished);
            }
            else {
                CheckFeatureShow();
            }
        }

        /// <summary>
        /// 所有+Spin表演完畢後要做的事
        /// </summary>
        private void AfterPlusSpinShowFinished() {
            // Waits one second after the last plus-spin show before the feature show.
            DOVirtual.DelayedCall(1f, CheckFeatureShow).SetId(c_DelayProcessTweenKey);
        }

        /// <summary>
        /// 確認Feature CollectSymbol表演
        /// </summary>
        private void CheckFeatureShow() {
            // Completion comes back through Event_FlyShowFinished to OnFeatureShowAllFinished.
            m_FeatureShowCtrl.CheckPlayAllFeatureSymbolShow();
        }

        /// <summary>
        /// 確認是否有Grand出現
        /// </summary>
        private void CheckHadGrandJackpot() {
            if (m_GrandJackpotAward > 0) {
                // Music drops to 0.1 over 0.25 s and is raised again in OnJackpotAwardAllFinished.
                TweenBGMLower(0.1f, 0.25f);
                m_JPShowCtrl.Init(m_WheelCtrl, m_FeatureShowCtrl);
                m_JPShowCtrl.ShowGrand(m_GrandJackpotAward, m_NowTotalWinValue, OnJackpotAwardAllFinished);
            }
            else {
                FinishedToShowAward();
            }
        }

        /// <summary>
        /// 輪次結束後，顯示福星
        /// </summary>
        private void ShowFuxingPrizeBoard() {
            m_TotalWinCtrl.PlayFuxingPrizeAppear(false);
            // The delay ignores Time.timeScale, so it still elapses if game time is slowed or
            // paused.
            DOVirtual.DelayedCall(0.5f, ShowFuxingPrizeFly, true).SetAutoKill().SetId(c_DelayProcessTweenKey);
        }

        /// <summary>
        /// 顯示福星的飛行動畫
        /// </summary>
        private void ShowFuxingPrizeFly() {
            // Completion arrives via Event_MoveTextShowFinished, which opens the final win board.
            m_FeatureShowCtrl.ShowFinal();
        }

        /// <summary>
        /// 呼叫表演最後的金額統計
        /// </summary>
        private void ShowFinalWinBoard() {
            // The music fades out just before the final board is shown.
            StopBGM();
            m_TotalWinCtrl.ShowBoard();
        }

        /// <summary>
        /// 最終結果板隱藏去後要做的動作
        /// </summary>
        private void DoAfterHideFinelWinBoard() {
            // Detached here so the handler attached on END does not carry into a later round.
            m_TotalWinCtrl.Event_Finished -= OnFinalWinBoardHideComplete;
            // With a transition, the dark phase calls m_FeatureShowCtrl.Exit through
            // OnChangeSceneOnTheWay unless the state is RECOVERY; FinishSG runs once the change
            // completes.
            G82_GameManager.MonoRef.SceneChange.ChangeGameScene(G82_SceneChange.GameSceneName.MainGame, true, null, ChangeToMainGameFinished);
        }

        /// <summary>
        /// 整個Feature業務結束
        /// </summary>
        private void FinishSG() {

            m_GrandJackpotAward = 0;
            m_FeatureSymbolTotalValue = 0;

            // 所有演出結束設定假盤面
            if (m_SGJsonData != null) {
                // Restores the fake strips from the last stored sg_map so the board shows them
                // after the round.
                var _fakeWheels = ParseFakeWheelData(m_SGJsonData);
                m_WheelCtrl.SetWheelData(_fakeWheels);
            }

            // Identity order 0 to 4 undoes any regrouping made by WheelSpin.
            for (int i = 0; i < 5; i++) {
                m_WheelCtrl.StopWheelSequenceAry[i] = i;
            }
            m_WheelCtrl.SortWheelStop();
            
            FinishSpecialGame();
        }
        #endregion

        #region 共用函式

        /// <summary>
        /// 設定右下Feature次數UIText
        /// </summary>
        protected override void SetFreeGameBar(int CurrentTimes, int TotalTimes) {
            // SG_MAP內的Count是代表剩下幾次Feature Game
            // UI通知的次數是根據第幾次Feature Game而改變
            int _currTimes = TotalTimes - CurrentTimes + 1;
            // With 10 total, 10 remaining shows 1, and 1 remaining shows 10.
            base.SetFreeGameBar(_currTimes, TotalTimes);
        }
        /// <summary>
        /// 在過場進行處理的地方
        /// </summary>
        private void LockScatter() {
            // Enter returns the per-wheel counts present at entry. They overwrite the counters
            // rather than add, so each round starts from that count.
            int[] _setFeatureCount = m_FeatureShowCtrl.Enter();
            for (int i = 0; i < 5; i++) {
                m_CheckWheelIsFeatureFilled[i] = _setFeatureCount[i];
                if (m_CheckWheelIsFeatureFilled[i] >= 3) {
                    m_IsNeedResortWheelIndex = true;
                }
            }
        }

        /// <summary>
        /// 對話方給予暗幕過場進行中的通知
        /// </summary>
        private void OnChangeSceneOnTheWay(bool IsEnterFeatureGame) {
            // Also blocks m_FeatureShowCtrl.Exit until GetRequest replaces the RECOVERY state.
            if (m_SGStatus == SlotGameEx.SpecialGameState.RECOVERY) {     // 如果是復活就不用繼續做過場動作
                return;
            }

            if (IsEnterFeatureGame) {       // 進入Feature Game的黑暗過場
                LockScatter();
            }
            else {                          // 離開Feature Game的黑暗過場
                m_FeatureShowCtrl.Exit();
            }
        }

        // Opening圈圈繪製好時的通知
        private void OnOpeningShowed() {
            // Runs only when EnterSpecialGameOpening got a transition; otherwise the same two
            // calls ran there.
            PlayBGM();
            SendFeverCommand();
        }

        // 轉輪結束通知
        private void OnWheelAllFinished() {
            WheelAllStopped();
        }

        /// <summary>
        /// 當個重轉表演結束
        /// </summary>
        private void OnSinglePlusSpinShowFinished(G82_SpecialSymCtrl Ctrl) {
            m_PlusSpinShowCount--;
            // The override shows total minus current plus one. With 10 total, 8 remaining and 2
            // shows, the first callback passes 8 and 9, showing 2 of 9; the second passes 9 and
            // 10, showing 2 of 10.
            SetFreeGameBar(m_CurrentSpinTimes - m_PlusSpinShowCount + 1, m_TotalSpinTimes - m_PlusSpinShowCount);

            if (m_PlusSpinShowCount <= 0) {
                AfterPlusSpinShowFinished();
            }
        }

        // Feature表演結束，檢查
        private void OnFeatureShowAllFinished() {
            // A 0.75 s pause separates the feature show from the jackpot check.
            DOVirtual.DelayedCall(0.75f, CheckHadGrandJackpot).SetId(c_DelayProcessTweenKey);
        }

        // Text表演結束，跑金額結算顯示
        private void OnTextMoveShowAllFinished() {
            ShowFinalWinBoard();
        }

        // Jackpot表演結束的Callback
        private void OnJackpotAwardAllFinished() {
            // Volume returns to full over 0.25 s, but only if it had been lowered.
            TweenBGMHigher(0.25f);
            FinishedToShowAward();
        }

        // 最終結果值結算後，要轉回來物原先的MainGame了
        private void OnFinalWinBoardHideComplete() {
            // Waits one second after the board hides before returning to the main game.
            DOVirtual.DelayedCall(1f, DoAfterHideFinelWinBoard).SetId(c_DelayProcessTweenKey);
        }

        // 換場結束
        private void ChangeToMainGameFinished() {
            FinishSG();
        }

        #endregion

        #region 音效
        // BGM設定
        private void PlayBGM() {
            // Starts only when no track is held, which also keeps the static events from being
            // added twice.
            if (m_Music == null) {
                m_IsMusicLower = false;
                m_Music = SlotAudioManager.Instance.PlayLoop("feature_music");
                AwardControllerEx.s_StartShowBingoEvent += OnTweenBGMLower;
                AwardControllerEx.s_BeforeDoBingoAlarm += OnTweenBGMLower;

                // The main game BGM is paused while the feature music plays.
                MainGameHostEx.MonoRef.SetMainGameBGMPause(0.5f);
            }
        }

        private void StopBGM() {
            AwardControllerEx.s_StartShowBingoEvent -= OnTweenBGMLower;
            AwardControllerEx.s_BeforeDoBingoAlarm -= OnTweenBGMLower;

            if (SlotAudioManager.Instance != null && m_Music != null) {
                // m_Music is cleared only in the fade callback, so a PlayBGM call during the 0.25
                // s fade does nothing.
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, 0.01f, 0.25f, () => {
                    SlotAudioManager.Instance.Stop(m_Music);
                    m_Music = null;
                });
            }
        }

        private void SetBGMLower() {
            if (m_Music != null) {
                m_IsMusicLower = true;
                // Sets the volume instantly, with no tween, and marks the music as lowered so
                // TweenBGMHigher can restore it.
                m_Music.volume = 0.2f;
            }
        }

        private void OnTweenBGMLower() {
            TweenBGMLower();
        }

        /// <summary>
        /// Reached from award events and the Grand show; the flag is set so a later raise is
        /// allowed.
        /// </summary>
        public void TweenBGMLower(float VolumeValue = 0.1f, float TweenTime = 0.5f) {
            if (m_Music != null) {
                m_IsMusicLower = true;
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, VolumeValue, TweenTime);
            }
        }

        public void TweenBGMHigher(float TweenTime = 0.5f) {
            // Restores full volume only after a lowering, so repeated calls cannot raise music
            // that was never lowered.
            if (m_Music != null && m_IsMusicLower) {
                m_IsMusicLower = false;
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, 1f, TweenTime);
            }
        }

        #endregion
    }
}
