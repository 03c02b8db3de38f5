/*
 * Adjusts the values shown on the in-game jackpot pools to the current total bet. The start-game
 * event supplies min_bet, max_bet and base_rate. A bet at or above the minimum scales each server
 * pool by bet over max bet and counts up from a lowered base, while a lower bet shows a fixed bet
 * times base rate. Pool updates from InGameJackpotPoolsCtrl, bet changes and recount requests all
 * apply this rule, and m_ServerPoolAry keeps the latest server value per pool so a bet change can
 * recompute without new data. A tip fades in when counting turns on or off, and a separate region
 * manages a looping BGM.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
using SlotGameDataEx = QUAVATO.SlotGameEx.SlotGameDataEx;

namespace QUAVATO
{
    public class G9798_InGameJPExtraCtrl : MonoBehaviour
    {
        /// <summary>
        /// Raised for pool updates that are not in an award state. It carries the pool index, the
        /// shown value and whether the pool counts; G9798_InfoJackpot uses it to mirror values onto
        /// its own items.
        /// </summary>
        public System.Action<int, double, bool>      Event_ShowInfoJPAward;

        [SerializeField]
        private InGameJackpotPoolsCtrl  m_InGameJPCtrl;
        [SerializeField]
        private InGameJackpotPoolItem[] m_JackpotItemAry;
        [Header("Jackpot Tip")]
        [SerializeField]
        private CanvasGroup             m_HaveJpTipCanvasGroup;
        [SerializeField]
        private CanvasGroup             m_NoJpTipCanvasGroup;
        [SerializeField]
        private float                   m_TipExistTime = 2;

        private int                     m_JPItemAmount;
        /// <summary>
        /// Both stay at 1 until OnStartGame reads them, so before that any bet of 1 or more counts
        /// as above the minimum.
        /// </summary>
        private double                  m_MinBet = 1;
        private double                  m_MaxBet = 1;
        private bool                    m_IsStarted;
        private double                  m_CurrentTotalBet;
        /// <summary>
        /// True while the total bet is at least m_MinBet. Counting pools scale the server value,
        /// and the others show a fixed base.
        /// </summary>
        private bool                    m_IsNeedJPCounter = true;
        private Text                    m_NoJPTipText;

        private int[]                   m_BaseRateAry;
        private double[]                m_ServerPoolAry;
        /// <summary>
        /// Scratch value shared by the check and update methods; it is only meaningful right after
        /// each assignment.
        /// </summary>
        private double                  m_TargetValue;

        /// <summary>
        /// Set once the last pool index has arrived in counting mode, so only the first round of
        /// updates seeds each item's base.
        /// </summary>
        protected bool                  m_FirstGetJackpotPoolFinished;

        /// <summary>
        /// Shared tween ids let a new tip cancel both the fade-in and the delayed fade-out of the
        /// previous one.
        /// </summary>
        const string                    c_TweenTipKey = "G93_JPTipAlphaKey";
        const string                    c_DelayTipKey = "G93_JPTipDelayKey";

        #region Call By Unity
        void Awake()
        {
            m_IsStarted = false;
            m_JPItemAmount = m_JackpotItemAry.Length;
            // Sized to the item array, so pool indices from the pools controller must stay below
            // the item count.
            m_ServerPoolAry = new double[m_JPItemAmount];

            m_HaveJpTipCanvasGroup.alpha = 0;
            m_NoJpTipCanvasGroup.alpha = 0;

            // Every subscription made here is removed in OnDestroy. SlotGDK.Instance is
            // dereferenced, so it must exist by Awake.
            MainGameHostEx.s_Event_AfterStartGameRequest += OnStartGame;
            SlotGDK.Instance.Event_ClickChangeBet += OnChangeBet;
            m_InGameJPCtrl.Event_CustomJackpotPool += OnShowJackpotPool;
            m_InGameJPCtrl.Event_CustomJackpotPoolRecounter += OnRecounter;
        }

        void OnDestroy()
        {
            m_ServerPoolAry = null;
            MainGameHostEx.s_Event_AfterStartGameRequest -= OnStartGame;
            SlotGDK.Instance.Event_ClickChangeBet -= OnChangeBet;
            m_InGameJPCtrl.Event_CustomJackpotPool -= OnShowJackpotPool;
            m_InGameJPCtrl.Event_CustomJackpotPoolRecounter -= OnRecounter;
            DOTween.Kill(c_TweenTipKey);
            DOTween.Kill(c_DelayTipKey);
        }
        #endregion

        #region JP Status
        /// <summary>
        /// 檢查顯示狀態
        /// </summary>
        void CheckJPStatus()
        {
            // The previous state is kept so the tip shows only when the bet crosses m_MinBet, in
            // either direction.
            var IsNowOnCounting = m_IsNeedJPCounter;
            m_IsNeedJPCounter = SlotGameDataEx.s_dTotalBetValue >= m_MinBet;

            CheckTipShow(IsNowOnCounting != m_IsNeedJPCounter);

            // One ratio serves all pools. For example, a total bet of 50 with a max bet of 100
            // halves every server pool, and a bet above the max scales the pools up.
            var DieRate = SlotGameDataEx.s_dTotalBetValue / m_MaxBet;
            for (int i = 0; i < m_JPItemAmount; i++)
            {
                CheckSingleJPStatus(i, DieRate);
            }
        }

        void CheckSingleJPStatus(int JPIndex, double Rate)
        {
            if (m_IsNeedJPCounter)
            {
                // Floor drops fractions: a server pool of 1,235 at rate 0.5 shows 617.
                m_TargetValue = Math.Floor(m_ServerPoolAry[JPIndex] * Rate);

                m_JackpotItemAry[JPIndex].SetBase(SetFakeBaseAward(JPIndex, m_TargetValue));
                m_JackpotItemAry[JPIndex].SetAward(m_TargetValue, true);
            }
            else
            {
                // Below the minimum, base and award are the same value. For example, a bet of 20
                // with a base rate of 100 gives 2,000.
                m_TargetValue = Math.Floor(SlotGameDataEx.s_dTotalBetValue * m_BaseRateAry[JPIndex]);

                m_JackpotItemAry[JPIndex].SetBase(m_TargetValue);
                m_JackpotItemAry[JPIndex].SetAward(m_TargetValue, false);
            }
        }
        #endregion
        #region Showing Jackpot Pool
        /// <summary>
        /// 得獎直接顯示獎池
        /// </summary>
        public void ShowGetJackpot(int JPIndex, double Award)
        {
            m_InGameJPCtrl.PlayerGetJackpotAward(JPIndex, Award);
        }

        /// <summary>
        /// 得獎保留倒數
        /// </summary>
        public void ShowGetJackpotWithCounter(int JPIndex, double Award)
        {
            // Below the minimum bet nothing is passed on; ShowGetJackpot above has no such check.
            if (m_IsNeedJPCounter)
            {
                m_InGameJPCtrl.PlayerGetJackpotAwardButNeedKeepCount(JPIndex, Award);
            }
        }

        /// <summary>
        /// 重新倒數
        /// </summary>
        public void ShowJackpotWinComplete()
        {
            if (m_IsNeedJPCounter)
            {
                m_InGameJPCtrl.AllPoolCounter();
            }
        }

        #endregion

        /// <summary>
        /// Gives the counting start value: the higher of 90% of the pool and this bet's base award.
        /// </summary>
        double SetFakeBaseAward(int JPIndex, double JackpotPool)
        {
            double BaseRate = SlotGameDataEx.s_dTotalBetValue * m_BaseRateAry[JPIndex]; //這次投注之底獎

            // 0.9f is widened to double, so the factor is slightly under 0.9. For example, a pool
            // of 10,000 gives about 8,999.9998.
            double FullYourEyes = JackpotPool * 0.9f; //不能讓玩家直接看到最終值

            // Example: a bet of 20 with a base rate of 100 gives 2,000. A pool of 2,000 gives
            // about 1,800, so 2,000 is returned; a pool of 10,000 returns about 9,000.
            if (FullYourEyes < BaseRate)  //如果小於底獎，就從底獎開始倒數
                return BaseRate;

            return FullYourEyes;
        }

        void CheckTipShow(bool NeedShow)
        {
            // Picks the tip that matches the new state, cancels any running tip tweens, hides the
            // other tip at once, and lets HideTip schedule the fade-out when the fade-in ends.
            if (m_IsNeedJPCounter && NeedShow)
            {
                DOTween.Kill(c_TweenTipKey);
                DOTween.Kill(c_DelayTipKey);
                m_NoJpTipCanvasGroup.alpha = 0;
                m_HaveJpTipCanvasGroup.DOFade(1, 0.25f).SetId(c_TweenTipKey).OnComplete(HideTip);
            }
            else if(!m_IsNeedJPCounter && NeedShow)
            {
                DOTween.Kill(c_TweenTipKey);
                DOTween.Kill(c_DelayTipKey);
                m_HaveJpTipCanvasGroup.alpha = 0;
                m_NoJpTipCanvasGroup.DOFade(1, 0.25f).SetId(c_TweenTipKey).OnComplete(HideTip);
            }
        }

        void HideTip()
        {
            // Whichever tip has reached full alpha fades out after m_TipExistTime seconds, under
            // the delay id so a later tip can cancel it.
            if(m_HaveJpTipCanvasGroup.alpha >= 0.999f)
                m_HaveJpTipCanvasGroup.DOFade(0, 0.25f).SetDelay(m_TipExistTime).SetId(c_DelayTipKey);
            else if(m_NoJpTipCanvasGroup.alpha >= 0.999f)
                m_NoJpTipCanvasGroup.DOFade(0, 0.25f).SetDelay(m_TipExistTime).SetId(c_DelayTipKey);
        }

        #region Event
        private void OnStartGame(EventArgs Args)
        {
            // Args must be a StartGameExArgs whose ExtraInfo carries min_bet, max_bet and
            // base_rate. base_rate needs an entry for every pool, since pools index into it.
            var JPArgs = Args as SlotGameEx.StartGameExArgs;

            // The integer results are stored as double, so later divisions by m_MaxBet keep their
            // fractions.
            m_MinBet = JPArgs.ExtraInfo.ToInt("min_bet");
            m_MaxBet = JPArgs.ExtraInfo.ToInt("max_bet");
            m_BaseRateAry = JPArgs.ExtraInfo.ToArray<int>("base_rate");

            m_NoJPTipText = m_NoJpTipCanvasGroup.GetComponentInChildren<Text>();
            // The {0} placeholder gets the minimum bet with group separators, for example 1000 as
            // 1,000 with the current culture. Replace works on the text as it is now, so once
            // filled, a later start finds no placeholder.
            m_NoJPTipText.text = m_NoJPTipText.text.Replace("{0}", m_MinBet.ToString("N0"));

            // Set before CheckJPStatus so its crossing check sees no change and shows no tip
            // there; the tip is then forced on two lines below.
            m_IsNeedJPCounter = (SlotGameDataEx.s_dTotalBetValue >= m_MinBet);

            m_CurrentTotalBet = SlotGameDataEx.s_dTotalBetValue;
            CheckJPStatus();

            CheckTipShow(true);
            // Pool updates and bet changes only take effect after this point.
            m_IsStarted = true;
        }
        private void OnChangeBet()
        {
            // Clicks before start or that leave the bet unchanged are ignored. The in-game panel
            // is closed before the pools are recomputed.
            if (m_IsStarted && m_CurrentTotalBet != SlotGameDataEx.s_dTotalBetValue)
            {
                m_InGameJPCtrl.OnCloseClick();
                CheckJPStatus();

                m_CurrentTotalBet = SlotGameDataEx.s_dTotalBetValue;
            }
        }
        private void OnShowJackpotPool(int ItemIndex, InGameJackpotPoolItem PoolItem, double ServerPool, float CounterTime)
        {
            // Counter time and server value are stored even before start, so the first
            // CheckJPStatus in OnStartGame already has pool values.
            PoolItem.SetCounterTime(CounterTime);
            m_ServerPoolAry[ItemIndex] = ServerPool;

            if (!m_IsStarted)   //還未有OnStartGame就直接結束
                return;

            if (m_IsNeedJPCounter) //有中獎計算機
            {
                // Same scaling as CheckJPStatus: a server pool of 100,000 with a bet of 30 and a
                // max bet of 100 gives 30,000.
                m_TargetValue = System.Math.Floor(ServerPool * (SlotGameDataEx.s_dTotalBetValue / m_MaxBet));

                if(!m_FirstGetJackpotPoolFinished)
                {
                    //第一次進入資料初始化
                    PoolItem.SetBase(SetFakeBaseAward(ItemIndex, m_TargetValue));
                }

                // In the award branch the value goes through SetAwardOnlySave instead, and no info
                // event is raised.
                if (!m_InGameJPCtrl.GetJPAwardStatus(ItemIndex))  //沒得獎
                {
                    if (m_TargetValue < PoolItem.JackpotTargetPool) //如果伺服器值小於剩下的倒數和底獎，重啟倒數
                    {
                        PoolItem.SetBase(SetFakeBaseAward(ItemIndex, m_TargetValue));
                    }
                    
                    PoolItem.SetAward(m_TargetValue, true);

                    if (Event_ShowInfoJPAward != null)
                        Event_ShowInfoJPAward(ItemIndex, m_TargetValue, true);
                }
                else //得獎中
                {
                    PoolItem.SetAwardOnlySave(m_TargetValue);
                }

                // Reaching the last index ends the first round, so seeding depends on pools
                // arriving from index 0 upward.
                if (ItemIndex + 1 >= m_JPItemAmount)
                {
                    m_FirstGetJackpotPoolFinished = true;
                }
            }
            else //無中獎計算機
            {
                m_TargetValue = System.Math.Floor(SlotGameDataEx.s_dTotalBetValue * m_BaseRateAry[ItemIndex]);

                PoolItem.SetBase(m_TargetValue);
                if (!m_InGameJPCtrl.GetJPAwardStatus(ItemIndex))  //沒得獎
                {
                    PoolItem.SetAward(m_TargetValue, false);

                    if (Event_ShowInfoJPAward != null)
                        Event_ShowInfoJPAward(ItemIndex, m_TargetValue, false);
                }
                else //得獎中
                {
                    PoolItem.SetAwardOnlySave(m_TargetValue);
                }
            }
        }

        private void OnRecounter(int ItemIndex, InGameJackpotPoolItem Item)
        {
            Item.HideJackpotAwardEffect();
            // A target near zero leaves nothing to count toward, so the item only hides its award
            // effect.
            if (Item.JackpotTargetPool > 0.001f)
            {
                // The base is recomputed from the stored target with the current bet's base rate,
                // so the recount starts at 90% of the target or at the bet's base award, whichever
                // is higher.
                Item.SetBase(SetFakeBaseAward(ItemIndex, Item.JackpotTargetPool));
                Item.ReConuter();
            }
        }
        #endregion


        #region MusicControll

        /// <summary>
        /// Non-null while the loop clip is playing; PlayBGM does not start a second one while it is
        /// set.
        /// </summary>
        AudioSource                             m_Music;
        bool                                    m_IsMusicLower;

        void PlayBGM()
        {
            if (m_Music == null)
            {
                m_IsMusicLower = false;
                m_Music = SlotAudioManager.Instance.PlayLoop("jg_music");
                // Bingo events lower the music while it plays; StopBGM removes both handlers.
                AwardControllerEx.s_StartShowBingoEvent += OnTweenBGMLower;
                AwardControllerEx.s_BeforeDoBingoAlarm += OnTweenBGMLower;
                MainGameHostEx.MonoRef.SetMainGameBGMPause(0.5f);
            }
        }

        void StopBGM()
        {
            AwardControllerEx.s_StartShowBingoEvent -= OnTweenBGMLower;
            AwardControllerEx.s_BeforeDoBingoAlarm -= OnTweenBGMLower;
            if (SlotAudioManager.Instance != null && m_Music != null)
            {
                // Fades from the current volume to 0.01 over 0.25 s and only then stops and clears
                // m_Music. A PlayBGM call during the fade still sees it non-null and does nothing.
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, 0.01f, 0.25f,
                () =>
                {
                    SlotAudioManager.Instance.Stop(m_Music);
                    m_Music = null;
                });
            }
        }

        void SetBGMLower()
        {
            if (m_Music != null)
            {
                m_IsMusicLower = true;
                // Sets the volume at once, unlike TweenBGMLower, and marks the music lowered so
                // TweenBGMHigher can restore it.
                m_Music.volume = 0.2f;
            }
        }

        void OnTweenBGMLower()
        {
            TweenBGMLower(0.1f, 0.5f);
        }

        public void TweenBGMLower(float VolumeValue = 0.1f, float TweenTime = 0.5f)
        {
            if (m_Music != null)
            {
                m_IsMusicLower = true;
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, VolumeValue, TweenTime);
            }
        }


        public void TweenBGMHigher(float TweenTime = 0.5f)
        {
            // Only restores after a lowering, fading back to full volume.
            if (m_Music != null && m_IsMusicLower)
            {
                m_IsMusicLower = false;
                SlotAudioManager.Instance.VolumeMoveTowards(m_Music, m_Music.volume, 1, TweenTime);
            }
        }
        #endregion
    }
}
