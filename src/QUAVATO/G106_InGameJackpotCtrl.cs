/*
 * Keeps the in-game jackpot pool displays in step with the total bet and with the pool values
 * reported through m_InGameJPCtrl. Awake subscribes to the start-game event, the bet-change event
 * and the pool controller's two custom events. OnStartGame reads the minimum bet, maximum bet and
 * base-rate array from the start-game extra info and marks the control started; only after that do
 * bet changes and pool updates change what is shown. Server pool values are cached in
 * m_ServerPoolAry and scaled by the bet ratio, while pools whose m_bJPStateAry entry is false show
 * total bet times their base rate instead. A Get/No tip image fades in when the bet crosses the
 * minimum and fades out after m_TipExistTime.
 */
using DG.Tweening;
using QUAVATO.SlotGameEx;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    /// <summary>
    /// 使用自定義JackpotPool方式顯示JackpotPool.
    /// 主要分為Pool數字改變，與有Item贏得Jackpot的通知，ReSet Pool的數字回上方較高PoolPos.
    /// </summary>
    public class G106_InGameJackpotCtrl : MonoBehaviour
    {
        /// <summary>
        /// Source of the CustomJackpotPool and Recounter events, and the target of board show/hide,
        /// award and close calls.
        /// </summary>
        [SerializeField]
        protected InGameJackpotPoolsCtrl m_InGameJPCtrl;
        /// <summary>
        /// 遊戲中顯示的Jackpot Pool.
        /// </summary>    
        [SerializeField]
        public InGameJackpotPoolItem[] m_JackpotItemAry;

        [Header("Jackpot Tip")]
        /// <summary>
        /// 提示Jackpot現在狀態(Get)的圖片.
        /// </summary>
        [SerializeField]
        protected CanvasGroup m_GetJpTipCanvasGroup;
        /// <summary>
        /// 提示Jackpot現在狀態(No)的圖片.
        /// </summary>
        [SerializeField]
        protected CanvasGroup m_NoJpTipCanvasGroup;
        /// <summary>
        /// NoJpTip上的文字
        /// </summary>
        protected UnityEngine.UI.Text m_NoJPTipText;

        /// <summary>
        /// Each text here is set to the minimum bet in N0 format once the start-game data arrives.
        /// </summary>
        [SerializeField]
        private UnityEngine.UI.Text[] m_InfoPageJPGate;

        /// <summary>
        /// Info-page copies of the pools, given the same base and award values as m_JackpotItemAry
        /// in CheckSingleJackPotStatus.
        /// </summary>
        [SerializeField]
        private InGameJackpotPoolItem[] m_InfoPageJP;
        /// <summary>
        /// JackpotItem數目
        /// </summary>
        protected int m_JPItemAmount;
        /// <summary>
        /// G106_InGameJackpotCtrl是否有正常開始
        /// </summary>
        protected bool m_IsStarted;
        /// <summary>
        /// 目前押分基準.
        /// </summary>
        protected double m_CurrentTotalBet;
        /// <summary>
        /// 用來計算各獎池的獎勵數值基準.
        /// </summary>
        protected int[] m_BaseRateAry;
        /// <summary>
        /// Server回傳Pool數值備份.
        /// </summary>
        protected double[] m_ServerPoolAry;
        /// <summary>
        /// 目前顯示Target數值，暫存用.
        /// </summary>
        protected double m_TargetValue;
        /// <summary>
        /// Tween Tag Key
        /// </summary>
        protected const string c_TweenTipKey = "InGameJPTipAlphaKey";
        /// <summary>
        /// Id of the delayed fade-out started by HideTip. It is kept separate from the fade-in id
        /// so CheckTipShow can kill both.
        /// </summary>
        protected const string c_DelayTipKey = "InGameJPTipDelayKey";
        /// <summary>
        /// 最低有效Bet(The least BetValue to get Jackpot Award).OnClickBet Change Jackpot State.
        /// </summary>
        protected double m_MinBet = 1;
        /// <summary>
        /// 當等於MinBet時最大可獲取的Jackpot(System Setting)
        /// </summary>
        protected double m_MaxBet = 1;
        /// <summary>
        /// 目前押分是否足夠獲得Jackpot(在顯示池的圖上須有對應狀況)
        /// </summary>
        protected bool m_IsTotalBetExceedMinBet = true;
        /// <summary>
        /// 贏得Jackpot提示顯示的時間
        /// </summary>
        [SerializeField]
        protected float m_TipExistTime = 2.0f;
        /// <summary>
        /// Jackpot Item的狀態，決定目前要UI顯示哪種Pool，False用UnableJackpotPool、True用JackpotPool.
        /// </summary>
        private bool[] m_bJPStateAry = { true, true, false, false,false };

        /// <summary>
        /// Stays 1 until OnStartGame reads jp_min_bet.
        /// </summary>
        public double MinBet
        {
            get
            {
                return m_MinBet;
            }
        }
        /// <summary>
        /// m_JackpotItemAry and m_InGameJPCtrl must be assigned before this runs, since both are
        /// used without null checks. Both tips start fully transparent.
        /// </summary>
        protected void Awake()
        {
            m_IsStarted = false;
            m_JPItemAmount = m_JackpotItemAry.Length;
            m_ServerPoolAry = new double[m_JPItemAmount];

            if (m_GetJpTipCanvasGroup != null)
            {
                m_GetJpTipCanvasGroup.alpha = 0.0f;
            }
            if (m_NoJpTipCanvasGroup != null)
            {
                m_NoJpTipCanvasGroup.alpha = 0.0f;
            }
            


            MainGameHostEx.s_Event_AfterStartGameRequest += new Action<EventArgs>(OnStartGame);
            SlotGDK.Instance.Event_ClickChangeBet += OnChangeBet;
            m_InGameJPCtrl.Event_CustomJackpotPool += OnShowJackpotPool;
            m_InGameJPCtrl.Event_CustomJackpotPoolRecounter += OnRecounter;
        }

        /// <summary>
        /// Kills both tween ids so that no fade, and no HideTip callback, runs on the tip groups
        /// after this object is gone.
        /// </summary>
        protected void OnDestroy()
        {
            m_ServerPoolAry = null;
            // Removing a freshly created delegate still works, because C# delegate removal matches
            // by target and method.
            MainGameHostEx.s_Event_AfterStartGameRequest -= new Action<EventArgs>(OnStartGame);
            SlotGDK.Instance.Event_ClickChangeBet -= OnChangeBet;
            m_InGameJPCtrl.Event_CustomJackpotPool -= OnShowJackpotPool;
            m_InGameJPCtrl.Event_CustomJackpotPoolRecounter -= OnRecounter;

            DOTween.Kill(c_TweenTipKey);
            DOTween.Kill(c_DelayTipKey);
        }
        /// <summary>
        /// 確認是否需要顯示提示圖.
        /// </summary>
        protected void CheckShowTips()
        {
            //當超過需確認提示圖，產生變動才顯示.
            bool bNeedShowTip = (m_IsTotalBetExceedMinBet != (SlotGameDataEx.s_dTotalBetValue >= m_MinBet));            
            // The flag is updated after the comparison, so a tip shows only when the bet crosses
            // the minimum. Example: with a minimum of 100 and the flag true, a bet of 50 gives
            // NeedShow true, the flag becomes false and the "No" tip fades in. A further drop to
            // 20 shows nothing.
            m_IsTotalBetExceedMinBet = (SlotGameDataEx.s_dTotalBetValue >= m_MinBet);
            CheckTipShow(bNeedShowTip);
        }
        /// <summary>
        /// 確認所有Jackpot目前對應的狀態.
        /// </summary>
        protected void CheckAllJackpotStatus()
        {
            // Must run first, because CheckSingleJackPotStatus reads the flag that this call
            // refreshes.
            CheckShowTips();

            double JPRate;

            // The bet is raised to at least the minimum, so the rate never drops below min/max.
            // Example: min 1, max 100, bet 50 gives rate 0.5; a bet of 0.5 uses 1 and gives 0.01.
            double fBet = (SlotGameDataEx.s_dTotalBetValue > m_MinBet ? SlotGameDataEx.s_dTotalBetValue : m_MinBet);

            JPRate = fBet / m_MaxBet;

            for (int i = 0; i < m_JPItemAmount; i++)
            {
                CheckSingleJackPotStatus(i, JPRate);

            }
        }
        /// <summary>
        /// 個別確認Jackpot目前對應的狀態.
        /// </summary>
        /// <param name="JPIndex"></param>
        protected void CheckSingleJackPotStatus(int JPIndex,double Rate)
        {
            // Active pools show or hide their board by the bet flag and display floor(server pool
            // × rate), e.g. 10000 × 0.5 = 5000. Inactive pools display floor(total bet × base
            // rate) and pass false to SetAward.
            if (m_bJPStateAry[JPIndex])
            {
                if (m_IsTotalBetExceedMinBet)
                {
                    m_InGameJPCtrl.ShowJackpotPoolBaord(JPIndex);
                }
                else
                {
                    m_InGameJPCtrl.HideJackpotPoolBaord(JPIndex);
                }
                m_TargetValue = System.Math.Floor(m_ServerPoolAry[JPIndex] * Rate);
                // The base is computed before SetAward, because SetFakeBaseAward reads the main
                // item's current number.
                m_JackpotItemAry[JPIndex].SetBase(SetFakeBaseAward(JPIndex, m_TargetValue));
                m_JackpotItemAry[JPIndex].SetAward(m_TargetValue, true);

                // SetFakeBaseAward runs again here, after the main item's SetBase and SetAward,
                // and still reads the main item's number rather than the info item's.
                m_InfoPageJP[JPIndex].SetBase(SetFakeBaseAward(JPIndex, m_TargetValue));
                m_InfoPageJP[JPIndex].SetAward(m_TargetValue, true);
                
            }
            else
            {
                m_TargetValue = System.Math.Floor(SlotGameDataEx.s_dTotalBetValue * m_BaseRateAry[JPIndex]);
                m_JackpotItemAry[JPIndex].SetBase(m_TargetValue);
                m_JackpotItemAry[JPIndex].SetAward(m_TargetValue, false);

                m_InfoPageJP[JPIndex].SetBase(m_TargetValue);
                m_InfoPageJP[JPIndex].SetAward(m_TargetValue, false);
            }
        }
        /// <summary>
        /// 顯示得到Jackpot獎池，由SlotCustomJackpotPool.
        /// </summary>
        /// <param name="JPIndex"></param>
        /// <param name="Award"></param>
        public void ShowGetJackpot(int JPIndex, double Award)
        {
            // Passes the award through with no bet check, unlike ShowGetJackpotWithCounter.
            m_InGameJPCtrl.PlayerGetJackpotAward(JPIndex, Award);
        }
        /// <summary>
        /// 顯示得到獎池Jackpot,由主程結果時緩慢數目,若過程中有顯示Timeout的話再由SlotCustomJackpotPool重啟動效果.
        /// </summary>
        /// <param name="JPIndex"></param>
        /// <param name="Award"></param>
        public void ShowGetJackpotWithCounter(int JPIndex, double Award)
        {
            // Only when the bet meets the minimum; the fixed 15.0f is passed to the pool
            // controller as is.
            if (m_IsTotalBetExceedMinBet)
            {
                m_InGameJPCtrl.PlayerGetJackpotAwardButNeedKeepCount(JPIndex, Award, 15.0f);
            }
        }
        /// <summary>
        /// 緩慢累積Jackpot Item數量.
        /// </summary>
        public void ShowJackpotWinComplete()
        {
            if (m_IsTotalBetExceedMinBet)
            {
                // Also skipped while the bet is below the minimum.
                m_InGameJPCtrl.AllPoolCounter();
            }
        }
        /// <summary>
        ///  計算Jackpot顯示用的起始Base數值.
        /// </summary>
        /// <param name="JPIndex"></param>
        /// <param name="JackpotPool"></param>
        /// <returns></returns>
        public double SetFakeBaseAward(int JPIndex, double JackpotPool)
        {
            // Keeps the item's current number when it lies strictly below the pool and above both
            // floors. Otherwise it returns the larger of 90% of the pool and bet × base rate.
            // Example: bet 10 and rate 50 give 500, and a pool of 1000 gives 900. A current value
            // of 950 returns 950, a current value of 1200 returns 900, and a pool of 500 returns
            // 500. Requires m_BaseRateAry, which is set only in OnStartGame.
            double JPRate = SlotGameDataEx.s_dTotalBetValue* m_BaseRateAry[JPIndex];
            double fBase = JackpotPool * 0.90f;
            double CurrentValue = m_JackpotItemAry[JPIndex].GetCurrentNumber();

            if (CurrentValue < JackpotPool && CurrentValue > JPRate && CurrentValue > fBase)
            {
                return CurrentValue;
            }
            if(fBase < JPRate)
            {
                return JPRate;
            }
            return fBase;
        }
        /// <summary>
        /// 顯示提示圖狀態.
        /// </summary>
        /// <param name="NeedShow"></param>
        protected void CheckTipShow(bool NeedShow)
        {
            // Does nothing when NeedShow is false. Otherwise it kills both tween ids, so a pending
            // fade-out cannot hide the new tip. It then clears the opposite tip at once and fades
            // this one in over 0.25 s, with HideTip chained.
            if(m_IsTotalBetExceedMinBet && NeedShow) 
            {
                DOTween.Kill(c_TweenTipKey);
                DOTween.Kill(c_DelayTipKey);

                if (m_NoJpTipCanvasGroup != null)
                {
                    m_NoJpTipCanvasGroup.alpha = 0.0f;
                }
                if (m_GetJpTipCanvasGroup != null)
                {
                    m_GetJpTipCanvasGroup.DOFade(1.0f, 0.25f).SetId(c_TweenTipKey).OnComplete(HideTip);
                }
            }
            else if (!m_IsTotalBetExceedMinBet && NeedShow)
            {
                DOTween.Kill(c_TweenTipKey);
                DOTween.Kill(c_DelayTipKey);

                if (m_GetJpTipCanvasGroup != null)
                {
                    m_GetJpTipCanvasGroup.alpha = 0.0f;
                }
                if (m_NoJpTipCanvasGroup != null)
                {
                    m_NoJpTipCanvasGroup.DOFade(1.0f, 0.25f).SetId(c_TweenTipKey).OnComplete(HideTip);
                }
            }           
        }
        /// <summary>
        /// 進行隱藏提示圖動作.
        /// </summary>
        protected void HideTip()
        {
            // Picks whichever group has reached full opacity, allowing for float error; the Get
            // tip is checked first. It fades out over 0.25 s after m_TipExistTime.
            if (m_GetJpTipCanvasGroup != null && m_GetJpTipCanvasGroup.alpha >= 0.999f)
            {
                m_GetJpTipCanvasGroup.DOFade(0.0f, 0.25f).SetDelay(m_TipExistTime).SetId(c_DelayTipKey);
            }
            else if (m_NoJpTipCanvasGroup != null && m_NoJpTipCanvasGroup.alpha >= 0.999f)
            {
                m_NoJpTipCanvasGroup.DOFade(0.0f, 0.25f).SetDelay(m_TipExistTime).SetId(c_DelayTipKey);
            }            
        }
        /// <summary>
        /// 執行StartGame request 後要完成的動作.
        /// </summary>
        /// <param name="Args"></param>
        protected void OnStartGame(EventArgs Args)
        {
            // Reads the three jackpot settings from the start-game extra info; m_BaseRateAry is
            // needed by every later pool calculation.
            StartGameExArgs EventArgs = Args as StartGameExArgs;
            m_MinBet = EventArgs.ExtraInfo.ToDouble("jp_min_bet");
            m_MaxBet = EventArgs.ExtraInfo.ToDouble("jp_max_bet");
            m_BaseRateAry = EventArgs.ExtraInfo.ToArray<int>("jp_base_rate");

            if (m_NoJpTipCanvasGroup != null)
            {
                m_NoJPTipText = m_NoJpTipCanvasGroup.GetComponentInChildren<Text>();
                // Fills the "{0}" placeholder in the tip text with the minimum bet, using zero
                // decimals and the culture's group separator.
                m_NoJPTipText.text = m_NoJPTipText.text.Replace("{0}", m_MinBet.ToString("N0")); //使用新的字串格式玩家方便閱讀(1,000,000.00)
            }

            // The flag is set directly, so the CheckShowTips inside CheckAllJackpotStatus sees no
            // change. The CheckTipShow(true) call below then shows the current state anyway.
            m_IsTotalBetExceedMinBet = SlotGameDataEx.s_dTotalBetValue >= m_MinBet;
            m_CurrentTotalBet = SlotGameDataEx.s_dTotalBetValue;
            CheckAllJackpotStatus();
            
            CheckTipShow(true);
            // From here on, OnChangeBet and OnShowJackpotPool update the display.
            m_IsStarted = true;

            if (m_InfoPageJPGate != null)
            {
                for (int i =0; i < m_InfoPageJPGate.Length; i++)
                {
                    m_InfoPageJPGate[i].text = m_MinBet.ToString("N0");
                }
            }
        }
        /// <summary>
        /// 執行OnChangeBet Event 後要完成的動作.
        /// </summary>
        protected void OnChangeBet()
        {
            // Runs only after the start-game data and when the total bet really changed; the
            // stored bet is updated after the recalculation.
            if (m_IsStarted && m_CurrentTotalBet!= SlotGameDataEx.s_dTotalBetValue)
            {
                // Closes the pool controller's open view before the pools are recalculated for the
                // new bet.
                m_InGameJPCtrl.OnCloseClick();
                CheckAllJackpotStatus();
                m_CurrentTotalBet = SlotGameDataEx.s_dTotalBetValue;

            }
        }
        /// <summary>
        /// 執行主遊戲SetAward後要完成的動作.
        /// </summary>
        /// <param name="ItemIndex"></param>
        /// <param name="PoolItem"></param>
        /// <param name="ServerPool"></param>
        /// <param name="CounterTime"></param>
        protected void OnShowJackpotPool( int ItemIndex, InGameJackpotPoolItem PoolItem,double ServerPool,float CounterTime)
        {
            // The server value is cached even before start, so that OnStartGame's
            // CheckAllJackpotStatus has values to scale.
            PoolItem.SetCounterTime(CounterTime);
            m_ServerPoolAry[ItemIndex] = ServerPool;

            if (!m_IsStarted)
            {
                return;
            }

            // Uses the same rate as CheckAllJackpotStatus: the bet is clamped up to the minimum
            // and divided by the maximum bet.
            if (m_bJPStateAry[ItemIndex])
            {
                double JPRate;
                //App暫定遊戲中Jackpot大於0
                double fBet = (SlotGameDataEx.s_dTotalBetValue > m_MinBet? SlotGameDataEx.s_dTotalBetValue: m_MinBet);

                //m_max_bet對應單獎池Pool數值.
                JPRate = fBet / m_MaxBet;

                //首先基於會判斷是否大於TotalBet，若沒有則跳回JackpotUnableBoard.
                m_TargetValue = System.Math.Floor(ServerPool * JPRate);

                //用countercomplete狀態來判斷是否在顯示，沒在顯示則直接顯示新的累積.縮在boardenble敘述中
                if (!m_InGameJPCtrl.GetJPAwardStatus(ItemIndex))
                {
                    //當Pool要顯示比較下方的，現階段應該已經到Jackpot了.
                    if (m_TargetValue < PoolItem.JackpotTargetPool)
                    {
                        // The base is re-seeded only when the new target is below the item's
                        // current target pool.
                        PoolItem.SetBase(SetFakeBaseAward(ItemIndex, m_TargetValue));
                    }
                    PoolItem.SetAward(m_TargetValue, true);
                    // Listeners are told only when the value is shown directly, not when it is
                    // just saved.
                    if (Event_ShowInfoJPAward != null)
                        Event_ShowInfoJPAward(ItemIndex, m_TargetValue, true);
                }
                //如果在顯示中則直接儲存資料.
                else
                {
                    // While GetJPAwardStatus is true for this index, the value is stored without
                    // updating the display.
                    PoolItem.SetAwardOnlySave(m_TargetValue);
                }

            }
            else
            {

                // Inactive pools ignore ServerPool for display and use total bet × base rate.
                m_TargetValue = System.Math.Floor(SlotGameDataEx.s_dTotalBetValue * m_BaseRateAry[ItemIndex]);
                PoolItem.SetBase(m_TargetValue);
                //用countercomplete狀態來判斷是否在顯示，沒在顯示則直接顯示新的累積.縮在boardenble敘述中
                if (!m_InGameJPCtrl.GetJPAwardStatus(ItemIndex))
                {
                    PoolItem.SetAward(m_TargetValue, false);
                    if (Event_ShowInfoJPAward != null)
                        Event_ShowInfoJPAward(ItemIndex, m_TargetValue, false);

                }
                //如果在顯示中則直接儲存資料.
                else
                {
                    PoolItem.SetAwardOnlySave(m_TargetValue);
                }
            }
        }
        /// <summary>
        /// 當Pool顯示時間到重新產生動畫表現的事件，實際上只重設底層的函數，我們在Reconter function再次將數值塞回.
        /// </summary>
        /// <param name="ItemIndex"></param>
        /// <param name="Item"></param>
        protected void OnRecounter( int ItemIndex ,InGameJackpotPoolItem Item)
        {
            //當Pool結算表現重新計數時應隱藏得到Jackpot的表現
            Item.HideJackpotAwardEffect();
            
            // Only targets above 0.001 restart counting. The base is re-derived from the target
            // before ReConuter.
            if (Item.JackpotTargetPool > 0.001f)
            {
                //重計時把Base也一併偷渡，讓下一次播放時不會app要扣錢時剛好繳完。
                Item.SetBase(SetFakeBaseAward(ItemIndex, Item.JackpotTargetPool));
                Item.ReConuter();
            }                        
        }
        /// <summary>
        /// 當押分改變時傳回MainCtrl控制Jackpot改變等事件的方法.
        /// </summary>
        public Action<int, double, bool> Event_ShowInfoJPAward;
        

    }
}
