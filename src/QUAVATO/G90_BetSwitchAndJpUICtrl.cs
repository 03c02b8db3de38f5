/*
 * Maps the total bet to a gold-symbol level from 0 to 4 and keeps reel strips, jackpot lights and
 * the bet-switch UI in step with it. GetStartGameRequest reads the bet thresholds and level-0 fake
 * strips, derives strips for levels 1 to 4, and applies the current bet through ClickChangeBet. It
 * then loads the start result converted for that level. Each bet change animates every level
 * crossed, swaps the wheel data and shows the large UI for three seconds. CloseShowUI cuts that
 * short when all reels spin.
 */
using System;
using UnityEngine;
using DG.Tweening;
using QUAVATO;

namespace QUAVATO
{
	public class G90_BetSwitchAndJpUICtrl : MonoBehaviour
	{
		[SerializeField] UGUI_WheelBlockControllerEx m_WheelblockCtrl  ;    // 輪轉盤顯示物件的管理員
        [SerializeField] G90_InfoPageDataSet         m_InfoDataSet     ;    // 裡面有 InfoPage 相關的資訊
		[SerializeField] GameObject[]                m_BigUIRoot       ;    // 大 UI 的根目錄
		[SerializeField] Animator[]                  m_SmallTurnAnim   ;    // 小 UI 的轉動動畫
		[SerializeField] GameObject[]                m_SmallEffectAnim ;    // 小 UI 的特效
		[SerializeField] Animator[]                  m_BigTurnAnim     ;    // 大 UI 的轉動動畫
		[SerializeField] GameObject[]                m_BigEffectAnim   ;    // 大 UI 的特效
		[SerializeField] Animator[]                  m_JackpotAnim     ;    // JP & Bonus 的會有亮暗不同的動畫
		/// <summary>
		/// Parallel to m_NormalSymbolID: entry n is the gold symbol that levels above n show as
		/// m_NormalSymbolID[n].
		/// </summary>
		[SerializeField] short[]                     m_GoldSymbolID    ;    // 金框圖示
		[SerializeField] short[]                     m_NormalSymbolID  ;    // 非金框圖示
        [SerializeField] GameObject                  m_BetUIMask       ;    // 遮罩
		// Logic
		G90_Define.GoldSymbolLv      m_CurrentLv       = (G90_Define.GoldSymbolLv)4;             // 當前狀態
        public G90_Define.GoldSymbolLv CurrentBetLv
        {
            get
            {
                return m_CurrentLv;
            }
        }
		/// <summary>
		/// Entry n is lit, and the matching m_bSymbolIsGold entry is gold, while the current level
		/// is at most n. LevelUpShow and LevelDownShow maintain both.
		/// </summary>
		bool[]                       m_bJackpotStatus  = new bool[4]{false,false,false,false};   // 當前狀態是亮還是暗
		bool[]                       m_bSymbolIsGold   = new bool[4]{false,false,false,false};   // 是否為金框
        double[]                     m_BetThreshold;
        DG.Tweening.Tween            m_CloseBetUITween;             // 居關上
        /// <summary>
        /// Indexed by level: entry 0 comes from the start or free-game data, and entries 1 to 4 are
        /// built by CreateAllFakeSymbol.
        /// </summary>
        System.Collections.Generic.List<System.Collections.Generic.List<short[]>> m_AllFakeSymbolAry;          // 各等級的 Fake
        // Event
        // 外部物件呼叫 1:JP有出現 來改變 JP區的圖示呈現方式
        public void TriggerJackpot(G90_Define.JPAwardType _award)
        {
            for(int i = 0 ; i < m_JackpotAnim.Length ; ++i)
            {
                // The awarded jackpot plays its trigger animation and every other lit one turns
                // dark; unlit ones are left alone.
                if(i == (int)_award)
                {
                    m_JackpotAnim[i].Play("TriggerJP");
                }
                else if(m_bJackpotStatus[i])
                {
                    m_JackpotAnim[i].Play("TurnBlack");
                }
            }
        }
        // 外部物件呼叫 2:JP沒有圖現過 來改變 JP區的圖示呈現方式
        public void RecoveryJackpot()
        {
            for(int i = 0 ; i < m_bJackpotStatus.Length ; ++i)
            {
                if(m_bJackpotStatus[i])
                {
                    m_JackpotAnim[i].Play("Light");
                }
            }
        }
        // 外部物件呼叫 3:Free Game 結束的時候給從新設定Fake的方法
        public void FreeGameEndSetFakeReel(System.Collections.Generic.List<short[]> _fake)
        {
            // Rebuilt from the new level-0 strips so all five levels match them. No start result
            // is applied here, hence the null.
            if(m_AllFakeSymbolAry != null)
            {
                m_AllFakeSymbolAry.Clear();
            }
            else
            {
                m_AllFakeSymbolAry = new System.Collections.Generic.List<System.Collections.Generic.List<short[]>>();
            }
            m_AllFakeSymbolAry.Add(_fake);
            // 產生其他等級的
            CreateAllFakeSymbol();
            // 個別輪面的控制器
            m_WheelblockCtrl.SetWheelData(m_AllFakeSymbolAry[(int)m_CurrentLv],null);
        }
        // 下注切換的方法
        private void ClickChangeBet()
        {
            // An unchanged level returns before any UI appears.
            G90_Define.GoldSymbolLv _lv = BetToLv(SlotGameEx.SlotGameDataEx.s_dTotalBetValue);     // 點下下注按鈕的當下 Lv 是幾
            if(_lv == m_CurrentLv)
            {
                return;
            }
            // 先顯示外框
            for(int i = 0 ; i < m_BigUIRoot.Length ; ++i)
            {
                m_BigUIRoot[i].SetActive(true);
            }
            m_BetUIMask.SetActive(true);
            // 先暫回平時狀態
            for (int i = 0 ; i < m_bSymbolIsGold.Length ; ++i)
            {
                if(m_bSymbolIsGold[i])
                {
                    m_BigTurnAnim[i].Play("Gold");
                }
            }

            // 沿路都會有變化
            if (_lv < m_CurrentLv)
            {
                // A lower level means more gold symbols, and each level crossed is animated in
                // turn. From 4 to 1, LevelUpShow runs for 3, 2 and 1; from 1 to 3, LevelDownShow
                // runs for 1 and 2.
                for (int i = (int)m_CurrentLv - 1; i >= (int)_lv ; --i)
                {
                    LevelUpShow(i);
                }
            }
            else
            {
                for ( int i = (int)m_CurrentLv ; i < (int)_lv ;++i)
                {
                    LevelDownShow(i);
                }
            }
            // 制定 Lv.? 的輪盤定義
            m_WheelblockCtrl.SetWheelData( m_AllFakeSymbolAry[ (int)_lv ] , null );
            // 換 Lv
            m_CurrentLv = _lv;
            // Tween 操作
            if (m_CloseBetUITween != null)
            {
                // Kill(false) drops the pending close without running it, so each change restarts
                // the three-second window.
                m_CloseBetUITween.Kill(false);
            }
            m_CloseBetUITween = DOVirtual.DelayedCall( 3f , () =>
            {
                for (int i = 0 ; i < m_BigUIRoot.Length ; ++i)
                {
                    m_BigUIRoot[i].SetActive(false);
                }
                m_BetUIMask.SetActive(false);
            } , false );
        }
        // 取得 StartGame 的時候轉輪要被定義的方法
        private void GetStartGameRequest(System.EventArgs _Args)
        {
            // Order matters: thresholds and all fake levels must exist before ClickChangeBet,
            // which calls BetToLv and indexes m_AllFakeSymbolAry. ChangeStartResult then uses the
            // level that ClickChangeBet just set.
            SlotGameEx.StartGameExArgs _args = _Args as SlotGameEx.StartGameExArgs;
            // 依 Bet 大小設定不同等級 
            m_BetThreshold = _args.ExtraInfo.ToArray<double>("JpThreshold");
            // FakeReel Array
            m_AllFakeSymbolAry = new System.Collections.Generic.List<System.Collections.Generic.List<short[]>>();
            m_AllFakeSymbolAry.Add(_args.FakeWheelDataList[0].FakeWheelDataAry);
            // 當 BaseGame 要剛開始時候的 Result
            System.Collections.Generic.List<short[]> m_StartResult = _args.FakeWheelDataList[0].ResultWheelDataAry;
            // 設定當前下注門檻
            m_InfoDataSet.SetBetNumber(m_BetThreshold);
            // 設定 Scatter 賠率
            m_InfoDataSet.SetScatterOdd(_args.OddsDic[2]);
            // Create All FakeSymbol
            CreateAllFakeSymbol();
            // Call 一次 Bet Switch 的方法
            ClickChangeBet();
            // 個別輪面的控制器
            m_WheelblockCtrl.SetWheelData(m_AllFakeSymbolAry[(int)m_CurrentLv],ChangeStartResult(m_StartResult));
        }
        private void CreateAllFakeSymbol()
        {
            // Each level copies the previous one with one gold id swapped, so level n has gold ids
            // 0 to n-1 replaced. For example, level 2 is level 1 with m_GoldSymbolID[1] turned
            // into m_NormalSymbolID[1]. It reads entry lv-1 and appends, so the list must hold
            // only level 0 on entry, and it ends with five.
            for (int lv = 1 ; lv <= 4 ; ++lv)
            {
                System.Collections.Generic.List<short[]> _lvFake = new System.Collections.Generic.List<short[]>();
                System.Collections.Generic.List<short[]> _previousLvFake = m_AllFakeSymbolAry[lv - 1];
                for(int j = 0 ; j < _previousLvFake.Count ; ++j)
                {
                    // A new array is made for each strip, so earlier levels stay unchanged.
                    short[] m_OtherLevelFake = new short[_previousLvFake[j].Length];
                    for(int i = 0 ; i < m_OtherLevelFake.Length ; ++i)
                    {
                        if(_previousLvFake[j][i] == m_GoldSymbolID[ lv - 1 ])
                        {
                            m_OtherLevelFake[i] = m_NormalSymbolID[ lv - 1 ];
                        }
                        else
                        {
                            m_OtherLevelFake[i] = _previousLvFake[j][i];
                        }
                    }
                    // 存起來
                    _lvFake.Add(m_OtherLevelFake);
                }
                m_AllFakeSymbolAry.Add(_lvFake);
            }
        }
        // 依當前等及不同把結果轉換顯示結果
        private System.Collections.Generic.List<short[]> ChangeStartResult(System.Collections.Generic.List<short[]> _start)
        {
            // Converts in place and returns the same list, so the caller's arrays change. At level
            // 2, gold ids 0 and 1 become their normal ids and the rest stay gold.
            for (int i = 0 ; i < _start.Count ; ++i)
            {
                for(int j = 0 ; j < _start[i].Length ; ++j)
                {
                    for (int lv = 0 ; lv < (int)m_CurrentLv ; ++lv)
                    {
                        if(_start[i][j] == m_GoldSymbolID[lv])
                        {
                            _start[i][j] = m_NormalSymbolID[lv];
                        }
                    }
                }
            }
            return _start;
        }
        // BetSwitch UI 關閉的方法
        public void CloseShowUI()
        {
            if (m_CloseBetUITween != null)
            {
                // The pending close is killed without completing, and the UI is hidden at once.
                m_CloseBetUITween.Kill(false);
                m_CloseBetUITween = null;
            }
            m_BetUIMask.SetActive(false);
            for (int i = 0 ; i < m_BigUIRoot.Length ; ++i)
            {
                m_BigUIRoot[i].SetActive(false);
            }
        }
        // ->>比 BetSwitch 高一個等級的時候的圖示處理
        private void LevelUpShow(int _index)
        {
            // Indices outside 0 to 3 are logged and ignored.
            if(_index >= 4 || _index < 0)
            {
                Debug.LogError("LevelUpShow Index is over the range! _index : " + _index);
                return;
            }
            // Lv.5->Bonus , Lv.4->JP.Grand , Lv.3->JP.Major , Lv.2->JP.Minor , Lv.1->JP.Mini
            // JP部份 JP圖示要獲亮起
            m_JackpotAnim[_index].Play("TurnLight");
            m_bJackpotStatus[_index] = true;
            // Switch UI的顯示
            m_bSymbolIsGold[_index] = true;
            m_BigTurnAnim[_index].Play("TurnGold");
            // 特效部份
            if(m_BigEffectAnim[_index].activeSelf)
            {
                m_BigEffectAnim[_index].SetActive(false);
            }
            if(m_SmallEffectAnim[_index].activeSelf)
            {
                m_SmallEffectAnim[_index].SetActive(false);
            }
            m_BigEffectAnim[_index].SetActive(true);
            m_SmallEffectAnim[_index].SetActive(true);
            // 小圖示的特性
            m_SmallTurnAnim[_index].Play("TurnGold");
        }
        // <<-比 BetSwitch 低一個等級的時候的圖示處理
        private void LevelDownShow(int _index)
        {
            // Out-of-range indices return without a log.
            if(_index >= 4 || _index < 0)
            {
                return;
            }
            // Lv.5->Bonus , Lv.4->JP.Grand , Lv.3->JP.Major , Lv.2->JP.Minor , Lv.1->JP.Mini
            // JP部份 JP圖示要變灰
            m_JackpotAnim[_index].Play("TurnBlack");
            m_bJackpotStatus[_index] = false;
            // Switch UI的顯示
            m_bSymbolIsGold[_index] = false;
            // 特效部份
            if(m_BigEffectAnim[_index].activeSelf)
            {
                m_BigEffectAnim[_index].SetActive(false);
            }
            if(m_SmallEffectAnim[_index].activeSelf)
            {
                m_SmallEffectAnim[_index].SetActive(false);
            }
            m_BigEffectAnim[_index].SetActive(true);
            m_SmallEffectAnim[_index].SetActive(true);
            // 大圖示的動畫
            m_BigTurnAnim[_index].Play("TurnNormal");
            // 小圖示的特性
            m_SmallTurnAnim[_index].Play("TurnNormal");
        }
        // 依 betThreshold 決定 Lv
        private G90_Define.GoldSymbolLv BetToLv(double _totalBet)
        {
            // Returns the first threshold index the bet meets, so the thresholds are read from the
            // highest down. With thresholds {100, 50, 20, 10}, a bet of 60 fails 100, meets 50 and
            // gives level 1.
            for (int i = 0 ; i < m_BetThreshold.Length ; ++i)
            {
                if(_totalBet >= m_BetThreshold[i])
                {
                    return (G90_Define.GoldSymbolLv)i;
                }
            }
            // A bet below every threshold falls back to the highest level.
            return (G90_Define.GoldSymbolLv)4;
        }
        #region Unity Callback
        private void Awake()
        {
            // Bet clicks, start-game data and all-spin events stay hooked for the component's
            // lifetime and are released in OnDestroy.
            SlotGDK.Instance.Event_ClickChangeBet += ClickChangeBet;
            MainGameHostEx.s_Event_AfterStartGameRequest += GetStartGameRequest;
            m_WheelblockCtrl.Event_AllSpin += CloseShowUI;
            for (int i = 0 ; i < m_bJackpotStatus.Length ; ++i)
            {
                m_bJackpotStatus[i] = false;
            }
            for (int i = 0 ; i < m_bJackpotStatus.Length ; ++i)
            {
                m_bSymbolIsGold[i] = false;
            }
        }
        private void OnDestroy()
        {
            SlotGDK.Instance.Event_ClickChangeBet -= ClickChangeBet;
            MainGameHostEx.s_Event_AfterStartGameRequest -= GetStartGameRequest;
            m_WheelblockCtrl.Event_AllSpin -= CloseShowUI;
        }
        void Start()
        {

        }
        #endregion
	}
}
