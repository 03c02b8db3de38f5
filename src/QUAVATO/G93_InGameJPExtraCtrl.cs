/*
 * Runs the in-game jackpot pool display and the jackpot-win sequence for this game. Awake hooks
 * the start-game event, the bet-change click and the pool controller's custom pool event, and the
 * latest server pool per item is kept so each item can be rescaled when the bet changes. When the
 * total bet reaches the start-game minimum, every item except index 5 shows the server pool scaled
 * by totalBet/maxBet; otherwise an item shows totalBet times its base rate. A win runs
 * ShowGetJackpot, which plays the fly effect and the UI animation. OnJackpotUIStartAnimComplete
 * opens the board two seconds later, and closing the board reaches the caller's callback through
 * OnJackpotBoardFinished.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

using QUAVATO.SlotGameEx;

namespace QUAVATO
{
    public class G93_InGameJPExtraCtrl : MonoBehaviour
    {
        
        //Callback
        Action Event_JackpotShowFinished;
        /// <summary>
        /// Raised from OnShowJackpotPool with the item index, the displayed value and whether pool
        /// mode (animated) applies, but only while that item is not in its award state;
        /// G93_InfoJackpot assigns it directly.
        /// </summary>
        public Action<int, double, bool> Event_ShowInfoJPAward;

        //Counter相關
        [SerializeField]
        private InGameJackpotPoolsCtrl m_InGameJPCtrl;
        /// <summary>
        /// Its length sets m_JPItemAmount and the size of m_ServerPoolAry in Awake, so item indices
        /// from the pool event must stay below it.
        /// </summary>
        [SerializeField]
        private InGameJackpotPoolItem[] m_JackpotItemAry;

        //Jackpot特效相關
        [Header("Jackpot Win")]
        [SerializeField]
        private G93_JackpotEffectCtrl m_JPEffectCtrl;

        //JackpotUI相關
        [SerializeField]
        private Animator m_JackpotUIAnim;
        /// <summary>
        /// Animator state names indexed by jackpot index, played on layer 0 from normalized time 0.
        /// </summary>
        [SerializeField]
        private string[] m_JackpotAnimStatusAry;

        //得到JP的公告牌
        [SerializeField]
        private G93_JackpotBoard[] m_JackpotBoardAry;

        //其他Tip相關
        [Header("Jackpot Tip")]
        [SerializeField]
        private CanvasGroup m_HaveJpTipCanvasGroup;
        //下注不到無法玩Jackpot時出現
        [SerializeField]
        private CanvasGroup m_NoJpTipCanvasGroup;
        /// <summary>
        /// Looked up in OnStartGame, where its "{0}" is replaced in the live text by the minimum
        /// bet formatted N0 (1000 becomes "1,000"); once replaced, no placeholder remains for a
        /// later start event.
        /// </summary>
        private Text m_NoJPTipText;

        //目前得到的Jackpot金額
        int m_JPIndex = -1;
        double m_JPAward;
        //本次遊戲總贏分
        double m_TotalWin;

        int m_JPItemAmount;
        /// <summary>
        /// Gates OnChangeBet and the display part of OnShowJackpotPool until OnStartGame has read
        /// the min/max bet and the base rates.
        /// </summary>
        bool m_IsStarted = false;

        //開局的最小BET
        double m_MinBet = 1;
        //開局的最大BET
        double m_MaxBet = 1;

        //最近的下注
        double m_CurrentTotalBet = 0;

        /// <summary>
        /// True when the total bet reaches m_MinBet and, as set by CheckJPStatus, no item is in
        /// use; it picks pool mode or base-rate mode for every item but index 5.
        /// </summary>
        bool m_IsNeedJPCounter = true;
        /// <summary>
        /// Per-item multipliers read from "base_rate" in OnStartGame; the base-mode paths index it,
        /// so they rely on the start event having arrived.
        /// </summary>
        int[] m_BaseRateAry;

        //Jackpot Pool金額
        double[] m_ServerPoolAry;
        /// <summary>
        /// Scratch value shared by CheckSingleJPStatus and OnShowJackpotPool, overwritten on each
        /// use.
        /// </summary>
        double m_TargetValue;

        /// <summary>
        /// Until it turns true, the first pool-mode item processed gets its base set from the
        /// scaled pool unconditionally; it turns true after that one item, so later items only
        /// reset their base when the target drops.
        /// </summary>
        protected bool m_FirstGetJackpotPoolFinished = false;

        //淡入淡出Tween Key
        const string c_TweenTipKey = "G93_JPTipAlphaKey";
        //Tip停留時間
        [SerializeField]
        private float m_TipExistTime = 2F;
        /// <summary>
        /// Separate id for the delayed fade-out, so CheckTipShow can kill both a pending fade-in
        /// and a pending fade-out before starting a new tip.
        /// </summary>
        const string c_DelayTipKey = "G93_JPTipDelayKey";

        private AudioSource m_Music;
        /// <summary>
        /// Records that the loop volume was lowered, so TweenBGMHigher restores it only after a
        /// lowering.
        /// </summary>
        bool m_IsMusicLower = false;

        /// <summary>
        /// The server pool array is sized and both tips hidden before the handlers are hooked,
        /// because OnShowJackpotPool writes into that array.
        /// </summary>
        private void Awake()
        {
            m_IsStarted = false;
            m_JPItemAmount = m_JackpotItemAry.Length;
            m_ServerPoolAry = new double[m_JPItemAmount];
            m_HaveJpTipCanvasGroup.alpha = 0;
            m_NoJpTipCanvasGroup.alpha = 0;
            MainGameHostEx.s_Event_AfterStartGameRequest += OnStartGame;
            SlotGDK.Instance.Event_ClickChangeBet += OnChangeBet;
            m_InGameJPCtrl.Event_CustomJackpotPool += OnShowJackpotPool;
        }

        /// <summary>
        /// Unhooks the same three handlers and kills both tip tween ids, so no fade or HideTip
        /// callback runs on this object after it is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            m_ServerPoolAry = null;
            MainGameHostEx.s_Event_AfterStartGameRequest -= OnStartGame;
            SlotGDK.Instance.Event_ClickChangeBet -= OnChangeBet;
            m_InGameJPCtrl.Event_CustomJackpotPool -= OnShowJackpotPool;
            DOTween.Kill(c_TweenTipKey);
            DOTween.Kill(c_DelayTipKey);
        }

        //檢查JP Pool與Tip是否需要被顯示
        private void CheckJPStatus()
        {
            // Must be read before the next line overwrites the flag: the tip shows only when
            // eligibility flips. With min 1000, the old flag true and the bet dropped to 500 gives
            // true == true; the old flag false and the bet raised to 2000 gives false == false.
            // Both show a tip.
            bool isShowTip = m_IsNeedJPCounter == (SlotGameDataEx.s_dTotalBetValue < m_MinBet);
            m_IsNeedJPCounter = SlotGameDataEx.s_dTotalBetValue >= m_MinBet && !SlotGDK.Instance.IsItemUsing;
            // CheckTipShow reads the new flag to choose which tip to fade in.
            CheckTipShow(isShowTip);

            // Scales the server pool to the current bet: with bet 500 and max 1000, items show
            // half the pool; at the max bet they show the full pool.
            double rate = SlotGameDataEx.s_dTotalBetValue / m_MaxBet;
            for (int i = 0; i < m_JPItemAmount; i++)
            {
                // Every item is recomputed, including index 5, which always ends in base mode.
                CheckSingleJPStatus(i, rate);
            }
        }

        //檢查單個PoolItem的狀態
        //未開局的最大BET比例
        //若沒達門檻顯示基礎倍率而不是Jackpot
        private void CheckSingleJPStatus(int JPIndex, double Rate)
        {
            // Index 5 never shows a pool value; it always takes the base-rate branch.
            if (m_IsNeedJPCounter && JPIndex != 5)
            {
                //沒在跑的JackpotPool數值
                m_TargetValue = Math.Floor(m_ServerPoolAry[JPIndex] * Rate);
                //不用Award顯示，因為FreeSpin會改變比率
                m_JackpotItemAry[JPIndex].SetBase(SetFakeBaseAward(JPIndex, m_TargetValue));
                // Base comes from SetFakeBaseAward; pool 20000 at rate 0.5 gives target 10000, and
                // with bet 500 and base rate 10 the base is max(9000, 5000) = 9000, then the award
                // animates.
                m_JackpotItemAry[JPIndex].SetAward(m_TargetValue, true);
            }
            else
            {
                // Base mode: bet 500 at base rate 10 gives 5000, used as both base and award with
                // no animation.
                m_TargetValue = Math.Floor(SlotGameDataEx.s_dTotalBetValue * m_BaseRateAry[JPIndex]);
                m_JackpotItemAry[JPIndex].SetBase(m_TargetValue);
                m_JackpotItemAry[JPIndex].SetAward(m_TargetValue, false);
            }
        }

        /// <summary>
        /// Stores index, award, total win and callback for the later steps. Below index 5 the fly
        /// effect runs without a callback and the UI animation starts at once; index 5 or above
        /// starts the UI animation only when the fly effect calls OnTheLeastJPEffectComplete.
        /// </summary>
        public void ShowGetJackpot(int JPIndex, double Award, double TotalWin, short[] DarumaPosAry, Action OnCallBack)
        {
            m_JPIndex = JPIndex;
            m_JPAward = Award;
            m_TotalWin = TotalWin;
            Event_JackpotShowFinished = OnCallBack;

            m_InGameJPCtrl.PlayerGetJackpotAward(JPIndex, Award);

            if (JPIndex < 5)
            {
                m_JPEffectCtrl.ShowEffect(DarumaPosAry, JPIndex, null);
                m_JackpotUIAnim.Play(m_JackpotAnimStatusAry[JPIndex], 0, 0);
            }
            else
            {
                m_JPEffectCtrl.ShowEffect(DarumaPosAry, JPIndex, OnTheLeastJPEffectComplete);
            }
        }

        /// <summary>
        /// Records index and award, and asks the pool controller to keep counting only in pool mode
        /// for items other than 5; it sets no callback and opens no board.
        /// </summary>
        public void ShowGetJackpotWithCounter(int JPIndex, double Award)
        {
            m_JPIndex = JPIndex;
            m_JPAward = Award;
            if (m_IsNeedJPCounter && JPIndex != 5)
            {
                m_InGameJPCtrl.PlayerGetJackpotAwardButNeedKeepCount(JPIndex, Award, 1.25F);
            }
        }

        /// <summary>
        /// Returns 1 until OnStartGame reads "min_bet".
        /// </summary>
        public double GetMinTotalBet()
        {
            return m_MinBet;
        }

        /// <summary>
        /// The board is picked by m_JPIndex, so m_JackpotBoardAry is indexed by jackpot index; the
        /// board calls OnJackpotBoardFinished when it finishes.
        /// </summary>
        private void ShowJackpotBoard()
        {
            m_JackpotBoardAry[m_JPIndex].ShowBoard(m_JPIndex, m_JPAward, OnJackpotBoardFinished);
        }

        //該JP的最小值小於BASE的RATE
        private double SetFakeBaseAward(int JPIndex, double JackpotPool)
        {
            double baseRate = SlotGameDataEx.s_dTotalBetValue * m_BaseRateAry[JPIndex];
            // The base is the larger of 90% of the target and bet times base rate, without
            // flooring; 0.9F is a float literal widened to double, so the product is not exactly
            // 90%.
            double maxValue = JackpotPool * 0.9F;
            if (maxValue < baseRate)
            {
                return baseRate;
            }
            return maxValue;
        }

        private void ShowWinNumOnDownBar()
        {
            // Counts the stored total win up on the down bar over one second.
            SlotGDK.Instance.Event_ShowWinAnimCount(m_TotalWin, 1F);
        }

        /// <summary>
        /// NeedShow false does nothing. Otherwise both tip tweens are killed and the other tip is
        /// forced to alpha 0, so only the tip matching the new flag fades in, and its OnComplete
        /// schedules HideTip.
        /// </summary>
        private void CheckTipShow(bool NeedShow)
        {
            //有資格Count，但Tip拿掉了
            if (m_IsNeedJPCounter && NeedShow)
            {
                DOTween.Kill(c_TweenTipKey);
                DOTween.Kill(c_DelayTipKey);
                m_NoJpTipCanvasGroup.alpha = 0;
                m_HaveJpTipCanvasGroup.DOFade(1, 0.25F).SetId(c_TweenTipKey).OnComplete(HideTip);//顯示
            }
            //沒資格Count，Tip出現了，表示下注不足
            else if (!m_IsNeedJPCounter && NeedShow)
            {
                DOTween.Kill(c_TweenTipKey);
                DOTween.Kill(c_DelayTipKey);
                m_HaveJpTipCanvasGroup.alpha = 0;
                m_NoJpTipCanvasGroup.DOFade(1, 0.25F).SetId(c_TweenTipKey).OnComplete(HideTip);//顯示
            }
        }

        /// <summary>
        /// Runs after a fade-in; the 0.999 threshold picks whichever group reached full alpha,
        /// which then fades out after m_TipExistTime under the delay id.
        /// </summary>
        private void HideTip()
        {
            if (m_HaveJpTipCanvasGroup.alpha >= 0.999F)
            {
                m_HaveJpTipCanvasGroup.DOFade(0, 0.25F).SetDelay(m_TipExistTime).SetId(c_DelayTipKey);
            }
            else if (m_NoJpTipCanvasGroup.alpha >= 0.999F)
            {
                m_NoJpTipCanvasGroup.DOFade(0, 0.25F).SetDelay(m_TipExistTime).SetId(c_DelayTipKey);
            }
        }

        private void OnStartGame(EventArgs Args)
        {
            StartGameExArgs args = Args as StartGameExArgs;
            // Min and max bet are read as integers from the start-game extra info; m_MaxBet
            // divides the bet in the pool scaling.
            m_MinBet = args.ExtraInfo.ToInt("min_bet");
            m_MaxBet = args.ExtraInfo.ToInt("max_bet");
            m_BaseRateAry = args.ExtraInfo.ToArray<int>("base_rate");

            m_NoJPTipText = m_NoJpTipCanvasGroup.GetComponentInChildren<Text>();
            m_NoJPTipText.text = m_NoJPTipText.text.Replace("{0}", m_MinBet.ToString("N0"));

            // The flag is set from the bet alone before CheckJPStatus, so isShowTip there is
            // always false; the explicit CheckTipShow(true) then shows the tip matching the start
            // state.
            m_IsNeedJPCounter = SlotGameDataEx.s_dTotalBetValue >= m_MinBet;
            m_CurrentTotalBet = SlotGameDataEx.s_dTotalBetValue;
            CheckJPStatus();
            CheckTipShow(true);
            // Set only after setup, so bet changes and pool updates start acting on the values
            // read above.
            m_IsStarted = true;
        }

        //玩家更改Bet
        private void OnChangeBet()
        {
            // Ignores bet-change clicks before start or that leave the total bet unchanged, so no
            // animation or counter reset runs.
            if (m_IsStarted && m_CurrentTotalBet != SlotGameDataEx.s_dTotalBetValue)
            {
                //收回Coutner
                m_InGameJPCtrl.OnCloseClick();
                //檢查Item的狀態
                CheckJPStatus();
                // Recorded after the check, so the next click compares against this bet.
                m_CurrentTotalBet = SlotGameDataEx.s_dTotalBetValue;
                m_JackpotUIAnim.Play("ChangeBet", 0, 0);
            }
        }

        /// <summary>
        /// Counter time and server pool are stored for every update, even before start, so
        /// CheckJPStatus can later rescale from the latest pool.
        /// </summary>
        private void OnShowJackpotPool(int ItemIndex, InGameJackpotPoolItem PoolItem, double ServerPool, float CounterTime)
        {
            PoolItem.SetCounterTime(CounterTime);
            //因為比率關係，真實資料一定要保留下保留Server的Pool來做推算
            m_ServerPoolAry[ItemIndex] = ServerPool;

            // Before start, updates are only stored and nothing is displayed.
            if (!m_IsStarted)
            {
                return;
            }

            //有達門檻，顯示JP Pool
            if (m_IsNeedJPCounter && ItemIndex != 5)
            {
                //沒在跑的JackpotPool數值
                m_TargetValue = Math.Floor(ServerPool * (SlotGameDataEx.s_dTotalBetValue / m_MaxBet));

                // Only the first pool-mode item processed after start reaches this; later ones are
                // handled by the next check.
                if (!m_FirstGetJackpotPoolFinished)
                {
                    PoolItem.SetBase(SetFakeBaseAward(ItemIndex, m_TargetValue));
                }

                // While an item is in its award state, the value is only saved and no info event
                // is raised.
                if (!m_InGameJPCtrl.GetJPAwardStatus(ItemIndex))
                {
                    // When the new target falls below the item's current target pool, for example
                    // after a lower bet, the base is recomputed from the new target.
                    if (m_TargetValue < PoolItem.JackpotTargetPool)
                    {
                        PoolItem.SetBase(SetFakeBaseAward(ItemIndex, m_TargetValue));
                    }
                    PoolItem.SetAward(m_TargetValue, true);

                    if (Event_ShowInfoJPAward != null)
                    {
                        Event_ShowInfoJPAward(ItemIndex, m_TargetValue, true);
                    }
                }
                else
                {
                    PoolItem.SetAwardOnlySave(m_TargetValue);
                }
                // Set after the first pool-mode item, so the remaining items skip the
                // unconditional base.
                m_FirstGetJackpotPoolFinished = true;
            }
            else
            {
                // Same base-rate calculation as CheckSingleJPStatus: bet times the item's base
                // rate, floored.
                m_TargetValue = Math.Floor(SlotGameDataEx.s_dTotalBetValue * m_BaseRateAry[ItemIndex]);
                PoolItem.SetBase(m_TargetValue);
                if (!m_InGameJPCtrl.GetJPAwardStatus(ItemIndex))
                {
                    PoolItem.SetAward(m_TargetValue, false);

                    if (Event_ShowInfoJPAward != null)
                    {
                        Event_ShowInfoJPAward(ItemIndex, m_TargetValue, false);
                    }
                }
                else
                {
                    PoolItem.SetAwardOnlySave(m_TargetValue);
                }
            }
        }




        /// <summary>
        /// Plays the alarm, then opens the board after two seconds under the "G93ProcessTween" id;
        /// the false argument keeps the delay subject to Unity's time scale.
        /// </summary>
        public void OnJackpotUIStartAnimComplete()
        {
            SlotAudioManager.Instance.PlayOnce("bingo_alarm");
            DOVirtual.DelayedCall(2, ShowJackpotBoard, false).SetId("G93ProcessTween");

        }

        public void OnJackpotUIAnimComplete()
        {
        }

        /// <summary>
        /// 得到最少金額JP的特效播完
        /// </summary>
        private void OnTheLeastJPEffectComplete()
        {
            // Plays the UI state for the stored index, so for index 5 m_JackpotAnimStatusAry needs
            // an entry at 5.
            m_JackpotUIAnim.Play(m_JackpotAnimStatusAry[m_JPIndex], 0, 0);
        }

        /// <summary>
        /// JPBoard完成時Callback
        /// </summary>
        private void OnJackpotBoardFinished()
        {
            // Pool counters resume only for indices below 5 and in pool mode; then the win is
            // shown and the stored callback runs once.
            if (m_JPIndex < 5 && m_IsNeedJPCounter)
            {
                m_InGameJPCtrl.AllPoolCounter();
            }
            ShowWinNumOnDownBar();
            if (Event_JackpotShowFinished != null)
            {
                Event_JackpotShowFinished();
            }
            Event_JackpotShowFinished = null;
        }

        /// <summary>
        /// 放鬧牆
        /// </summary>
        private void PlayBGM()
        {
            // Starts the loop only when none is playing, resets the lowered flag, hooks both
            // lowering events and pauses the main BGM with 0.5.
            if (m_Music == null)
            {
                m_IsMusicLower = false;
                m_Music = SlotAudioManager.Instance.PlayLoop("jg_music");
                AwardControllerEx.s_StartShowBingoEvent += OnTweenBGMLower;
                AwardControllerEx.s_BeforeDoBingoAlarm += OnTweenBGMLower;
                MainGameHostEx.MonoRef.SetMainGameBGMPause(0.5F);
            }
        }

        /// <summary>
        /// 停止播放鬧牆
        /// </summary>
        private void StopBGM()
        {
            // Unhooks first regardless of state, then fades the loop to 0.01 over 0.25 s; m_Music
            // is cleared only when the fade ends, so PlayBGM cannot restart it before then.
            AwardControllerEx.s_StartShowBingoEvent -= OnTweenBGMLower;
            AwardControllerEx.s_BeforeDoBingoAlarm -= OnTweenBGMLower;
            if (SlotAudioManager.Instance != null && m_Music != null)
            {
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, 0.01F, 0.25F, () =>
                {
                    SlotAudioManager.Instance.Stop(m_Music);
                    m_Music = null;
                });
            }
        }

        /// <summary>
        /// 直接降低BGM音量
        /// </summary>
        private void SetBGMLower()
        {
            // Drops the volume instantly to 0.2 and marks it lowered so TweenBGMHigher can restore
            // it.
            if (m_Music != null)
            {
                m_IsMusicLower = true;
                m_Music.volume = 0.2F;
            }
        }

        private void OnTweenBGMLower()
        {
            // Lowering events fade to 0.1 over 0.5 s.
            TweenBGMLower(0.1F, 0.5F);
        }

        /// <summary>
        /// 漸漸降低BGM音量
        /// </summary>
        public void TweenBGMLower(float VolumeValue = 0.1F, float TweenTime = 0.5F)
        {
            if (m_Music != null)
            {
                m_IsMusicLower = true;
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, VolumeValue, TweenTime);
            }
        }

        /// <summary>
        /// 漸漸回復BGM音量
        /// </summary>
        public void TweenBGMHigher(float TweenTime = 0.5F)
        {
            // Fades back to full volume only after a lowering, clearing the flag so a second call
            // does nothing.
            if (m_Music != null && m_IsMusicLower)
            {
                m_IsMusicLower = false;
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, 1F, TweenTime);
            }
        }
    }
}
