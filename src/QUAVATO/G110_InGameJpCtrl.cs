/*
 * Scales the in-game jackpot display to the current total bet and sub-rate, and fades a tip saying
 * whether the bet qualifies for the first pool. The start-game response feeds GetExtraJPInfo,
 * which loads bet limits and rates, and then runs ChangeJpByBet to recompute the pools and
 * ChangeTip to fade the tips. A bet change repeats those two calls. RecieveJackpotData sets pool 0
 * from server data in one of two ways: scaled by bet over max bet, or as bet × base rate ×
 * sub-rate when the bet is below the minimum or an item is in use. While a level-up runs, incoming
 * data is parked and replayed by LevelUpEnd.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    /// <summary>
    /// 獎池控制器
    /// </summary>
    public class G110_InGameJpCtrl : InGameJackpotPoolsCtrl
    {
        #region// Variables

        /// <summary>
        /// Tip that fades in when the bet rises to the minimum and fades out 3 seconds later; its
        /// fade tween is kept in m_HaveJpTipAlpha.
        /// </summary>
        [SerializeField]
        private CanvasGroup m_JpTip;

        /// <summary>
        /// Tip that fades in when the bet drops below m_dMinBet and fades out 3 seconds later.
        /// </summary>
        [SerializeField]
        private CanvasGroup m_NoJpTip;

        /// <summary>
        /// The "{0}" in each text is replaced with the minimum bet formatted as "N0". After the
        /// first replacement the placeholder is gone, so later start-game events leave these texts
        /// unchanged.
        /// </summary>
        [SerializeField]
        private Text[] m_NoJpText;

        /// <summary>
        /// 龍門
        /// </summary>
        private double m_DragonGatePool;

        /// <summary>
        /// 最小垂降的金幣數
        /// </summary>
        private double m_dMinBet;

        /// <summary>
        /// Bet at which pool 0 shows the full server value, since award = pool × (bet / max bet) ×
        /// sub-rate. For example, pool 1,000,000 at bet 50, max 100 and rate 1 gives 500,000.
        /// </summary>
        private double m_dMaxBet;

        /// <summary>
        /// 一般遊戲倍率
        /// </summary>
        private double m_dDefaultSubRate;

        /// <summary>
        /// Sub-rate that pool 0's base was last scaled with. ChangeJpByBet divides by it, so a rate
        /// change rescales the value once and the field is then synced to the current rate.
        /// </summary>
        private double m_dLastSubRate;

        /// <summary>
        /// 現在的倍率
        /// </summary>
        private double m_dCurrentSubRate;

        /// <summary>
        /// 低於下限時，JP的倍率
        /// </summary>
        private double m_dJpBaseRate;

        /// <summary>
        /// 低於下限時，小獎池JP的倍率
        /// </summary>
        private double[] m_aConstantJpBaseRate;

        /// <summary>
        /// 目前的總額度
        /// </summary>
        private double m_dCurrentTotalBet;

        /// <summary>
        /// 建立好的獎池元件
        /// </summary>
        private G110_InGameJpItem[] m_G110JpItmeCtrl;

        /// <summary>
        /// 鎖定，升級前不可操控JP
        /// </summary>
        private bool m_bIsLevelUpping;

        /// <summary>
        /// 顯示過沒參與的Tip
        /// </summary>
        private bool m_bShowedNoJpTip;

        /// <summary>
        /// 道具使用中
        /// </summary>
        private bool m_bIsUsingItemCard;

        /// <summary>
        /// 暴存升級中的Jp資料
        /// </summary>
        private JSON m_JpDataCache;

        /// <summary>
        /// 暫存Jpcounter跑的時間
        /// </summary>
        private float m_fCounterTimeCache;

        /// <summary>
        /// Pending 3-second auto-hide for the tip shown last. It is killed before a new one is
        /// scheduled, so an older callback cannot hide a newer tip.
        /// </summary>
        private Tween m_DelayClose;

        /// <summary>
        /// Running alpha fades of the two tips. Each is killed before its replacement starts, so
        /// two tweens never write the same CanvasGroup.
        /// </summary>
        private Tween m_NoJpTipAlpha;

        private Tween m_HaveJpTipAlpha;

        #endregion//

        #region// MonoBehaviour

        private void Awake()
        {
            // Every element is later used through this array, so each pool item must be a
            // G110_InGameJpItem; `as` leaves null for any other type.
            m_G110JpItmeCtrl = new G110_InGameJpItem[m_JackpotPoolAry.Length];
            for (int i = 0; i < m_JackpotPoolAry.Length; ++i)
            {
                m_G110JpItmeCtrl[i] = m_JackpotPoolAry[i] as G110_InGameJpItem;
            }

            MainGameHostEx.s_Event_AfterStartGameRequest += GetExtraJPInfo;
            SlotGDK.Instance.Event_ClickChangeBet += OnChangeBet;
        }

        private void OnDestroy()
        {

            CancelInvoke();

            MainGameHostEx.s_Event_AfterStartGameRequest -= GetExtraJPInfo;
            SlotGDK.Instance.Event_ClickChangeBet -= OnChangeBet;
            SlotGDK.Instance.Event_Spin -= OnSpinClick;
            SlotGDK.Instance.Event_ClickJPWinnerListContent -= OnTouchList;
            SlotGDK.Instance.Event_ReleaseJPWinnerListContent -= OnTouchOutList;


            // Kills the delayed winner-list show queued on the first pool data, so it cannot fire
            // after this object is destroyed.
            if (DOTween.IsTweening(c_DelayToShowListOnStartTweenKey)) DOTween.Kill(c_DelayToShowListOnStartTweenKey);

        }

        #endregion//

        #region// Get and Set

        /// <summary>
        /// 恢復
        /// </summary>
        /// <param name="_subRate"></param>
        /// <param name="_constantJp"></param>
        public void Recovery(double _subRate, double[] _constantJp)
        {
            // Applies a level-up state at once. Pool 0 takes the new sub-rate and rescales its
            // shown value through ChangeRealNum, and pools 1 onward jump to their level-up bases.
            m_dLastSubRate = m_dCurrentSubRate;
            m_dCurrentSubRate = _subRate;

            m_G110JpItmeCtrl[0].SetLevelUpRate(_subRate);
            m_G110JpItmeCtrl[0].ChangeRealNum();
            // _constantJp[i - 1] belongs to pool i, so the array needs at least one entry fewer
            // than the pool count.
            for (int i = 1; i < m_G110JpItmeCtrl.Length; ++i)
            {
                m_G110JpItmeCtrl[i].SetLevelUpBase(_constantJp[i - 1]);
                m_G110JpItmeCtrl[i].ChangeRealNum();
            }
        }

        /// <summary>
        /// 設定擊中帶來JP升級的資訊
        /// </summary>
        /// <param name="_subRate"></param>
        /// <param name="_constantJp"></param>
        public void SetAndStartLevelUp(double _subRate, double[] _constantJp)
        {
            // Locks RecieveJackpotData until LevelUpEnd. The new rate and bases are only stored in
            // the items here; their ChangeRealNum applies them.
            m_bIsLevelUpping = true;
            m_dLastSubRate = m_dCurrentSubRate;
            m_dCurrentSubRate = _subRate;

            m_G110JpItmeCtrl[0].SetLevelUpRate(_subRate);
            for (int i = 1; i < m_G110JpItmeCtrl.Length; ++i)
            {
                m_G110JpItmeCtrl[i].SetLevelUpBase(_constantJp[i - 1]);
            }
        }

        /// <summary>
        /// 升級演出結束
        /// </summary>
        public void LevelUpEnd()
        {
            m_bIsLevelUpping = false;
            // Only the newest data received during the level-up is kept, because
            // RecieveJackpotData overwrote earlier ones.
            if (m_JpDataCache != null)
            {
                RecieveJackpotData(m_JpDataCache, m_fCounterTimeCache);
                m_JpDataCache = null;
                m_fCounterTimeCache = 0;
            }
        }

        /// <summary>
        /// 重設獎池
        /// </summary>
        public void ResetJpSetting()
        {

            // Returns to the default sub-rate and clears the item flag. m_dLastSubRate keeps the
            // old rate, so ChangeJpByBet scales pool 0 by default/old; for example, base 2,000
            // going from rate 2 to rate 1 at the same bet gives 1,000.
            m_bIsUsingItemCard = false;
            m_dLastSubRate = m_dCurrentSubRate;
            m_dCurrentSubRate = m_dDefaultSubRate;

            // Sets both of the item's rates, so its next ChangeRealNum ratio starts at 1.
            m_G110JpItmeCtrl[0].SetStartGameRate(m_dDefaultSubRate);
            ChangeJpByBet();

        }

        #endregion//

        #region// Public Function

        private void GetExtraJPInfo(EventArgs _Args)
        {
            SlotGameEx.StartGameExArgs args = _Args as SlotGameEx.StartGameExArgs;
            // Every value below stays zero or null until this handler runs, so ChangeJpByBet and
            // ChangeTip depend on it having run first.
            m_dMinBet = args.ExtraInfo.ToDouble("jp_min_bet");
            m_dMaxBet = args.ExtraInfo.ToDouble("jp_max_bet");
            m_dDefaultSubRate = args.ExtraInfo.ToDouble("main_sub_rate");
            // Current and last rates start equal, so the first ChangeJpByBet scales pool 0 by the
            // bet ratio alone.
            m_dCurrentSubRate = m_dDefaultSubRate;
            m_dLastSubRate = m_dDefaultSubRate;
            m_G110JpItmeCtrl[0].SetStartGameRate(m_dDefaultSubRate);

            m_dJpBaseRate = args.ExtraInfo.ToDouble("jackpot_base_rate");
            m_aConstantJpBaseRate = args.ExtraInfo.ToArray<double>("constant_jackpot_base_rate");

            for (int i = 0; i < m_NoJpText.Length; ++i)
            {
                m_NoJpText[i].text = m_NoJpText[i].text.Replace("{0}", m_dMinBet.ToString("N0"));
            }

            // Storing the bet before ChangeJpByBet makes the first bet ratio exactly 1.
            m_dCurrentTotalBet = SlotGameEx.SlotGameDataEx.s_dTotalBetValue;
            m_bIsUsingItemCard = SlotGDK.Instance.IsItemUsing;
            ChangeJpByBet();
            ChangeTip();

            GetStartGameRequest();
        }

        private void TweenJpTipAlpha(bool _have, bool _active)
        {
            // _have picks m_JpTip or m_NoJpTip, and _active picks target alpha 1 or 0. The
            // 0.5-second fade starts from the current alpha, so an interrupted fade continues from
            // where it stopped.
            float NowAlpha = 0f;
            float TargetAlpha = 0f;
            if (_have)
            {
                NowAlpha = m_JpTip.alpha;
                TargetAlpha = _active ? 1 : 0;
                if (m_HaveJpTipAlpha != null)
                {
                    m_HaveJpTipAlpha.Kill();
                    m_HaveJpTipAlpha = null;
                }
                m_HaveJpTipAlpha = DOVirtual.Float(NowAlpha, TargetAlpha, 0.5f, (value) => { m_JpTip.alpha = value; });
            }
            else
            {
                NowAlpha = m_NoJpTip.alpha;
                TargetAlpha = _active ? 1 : 0;
                if (m_NoJpTipAlpha != null)
                {
                    m_NoJpTipAlpha.Kill();
                    m_NoJpTipAlpha = null;
                }
                m_NoJpTipAlpha = DOVirtual.Float(NowAlpha, TargetAlpha, 0.5f, (value) => { m_NoJpTip.alpha = value; });
            }
        }

        /// <summary>
        /// Acts only when the bet crosses m_dMinBet, because m_bShowedNoJpTip remembers the side
        /// last shown. Going up shows board 0 and the qualifying tip; going down hides board 0 and
        /// shows the other tip. The flag starts false, so a bet that starts at or above the minimum
        /// shows no tip.
        /// </summary>
        private void ChangeTip()
        {
            if (m_dCurrentTotalBet >= m_dMinBet && m_bShowedNoJpTip)
            {

                ShowJackpotPoolBaord(0);
                m_bShowedNoJpTip = false;

                TweenJpTipAlpha(false, false);
                TweenJpTipAlpha(true, true);

                if (m_DelayClose != null)
                {
                    m_DelayClose.Kill();
                    m_DelayClose = null;
                }
                m_DelayClose = DOVirtual.DelayedCall(3f, () =>
                {
                    TweenJpTipAlpha(true, false);
                }
                );
            }
            else if (m_dCurrentTotalBet < m_dMinBet && !m_bShowedNoJpTip)
            {
                m_bShowedNoJpTip = true;
                HideJackpotPoolBaord(0);
                TweenJpTipAlpha(false, true);
                TweenJpTipAlpha(true, false);
                if (m_DelayClose != null)
                {
                    m_DelayClose.Kill();
                    m_DelayClose = null;
                }
                m_DelayClose = DOVirtual.DelayedCall(3f, () =>
                {
                    TweenJpTipAlpha(false, false);
                }
                );
            }

        }

        /// <summary>
        /// 放大JackpotPools 
        /// </summary>
        private void ChangeJpByBet()
        {
            // With a qualifying bet and no item, pool 0's base is its current value × new/old bet
            // × current/last rate; value 1,000 going from bet 10 to bet 20 at rates 1/1 gives
            // 2,000. The award follows the server pool.
            double dGrandJPNewBase = 0;
            double dAward = 0;
            // s_dTotalBetValue already holds the new bet, while m_dCurrentTotalBet keeps the
            // previous one until the end of this method.
            bool bLegalBet = SlotGameEx.SlotGameDataEx.s_dTotalBetValue >= m_dMinBet;
            // 非合法的JP下注額、第一小位則固定
            if (bLegalBet && !m_bIsUsingItemCard)
            {
                dGrandJPNewBase = m_JackpotPoolAry[0].JackpotNowPool * (SlotGameEx.SlotGameDataEx.s_dTotalBetValue / m_dCurrentTotalBet) * (m_dCurrentSubRate / m_dLastSubRate);
                dAward = m_DragonGatePool * (SlotGameEx.SlotGameDataEx.s_dTotalBetValue / m_dMaxBet) * m_dCurrentSubRate;
                m_JackpotPoolAry[0].SetBase(dGrandJPNewBase);
                (m_JackpotPoolAry[0] as G110_InGameJpItem).m_bLowBetJp = false;
                m_dLastSubRate = m_dCurrentSubRate;
            }
            else
            {
                // Base and award are equal here; for example, bet 5 × base rate 100 × rate 1 gives
                // 500.
                dAward = dGrandJPNewBase = SlotGameEx.SlotGameDataEx.s_dTotalBetValue * m_dJpBaseRate * m_dCurrentSubRate;
                m_JackpotPoolAry[0].SetBase(dGrandJPNewBase);
                (m_JackpotPoolAry[0] as G110_InGameJpItem).m_bLowBetJp = true;
                m_dLastSubRate = m_dCurrentSubRate;
            }
            // The flag is true only when the award is above the base, so it is always false in the
            // low-bet branch.
            m_JackpotPoolAry[0].SetAward(dAward, dAward > dGrandJPNewBase);

            // JackpotPool 1 to last
            for (int i = 1; i < m_JackpotPoolAry.Length; ++i)
            {
                // For example, bet 10 × constant rate 50 gives 500 for pool i.
                double dCal = SlotGameEx.SlotGameDataEx.s_dTotalBetValue * m_aConstantJpBaseRate[i - 1];
                m_JackpotPoolAry[i].SetAward(dCal, false);
            }

            // Stored last, so the next call's bet ratio is measured against this bet.
            m_dCurrentTotalBet = SlotGameEx.SlotGameDataEx.s_dTotalBetValue;
        }

        /// <summary>
        /// 更新JP
        /// </summary>
        protected override void RecieveJackpotData(JSON JsonData, float CounterTime)
        {

            // During a level-up the data and counter time are only stored; a later arrival
            // replaces an earlier one.
            if (m_bIsLevelUpping)
            {
                m_JpDataCache = JsonData;
                m_fCounterTimeCache = CounterTime;
                return;
            }

            m_NowCounterTotalTime = CounterTime;

            if (Event_GetJackpotPoolValue != null) Event_GetJackpotPoolValue(JsonData);

            bool bLegalBet = SlotGameEx.SlotGameDataEx.s_dTotalBetValue >= m_dMinBet;

            double dGrandJPTargetAward = 0;

            // 非合法的JP下注額
            m_JackpotPoolAry[0].SetCounterTime(CounterTime);
            // Key "0" holds the server value of pool 0. It is also kept for ChangeJpByBet to
            // rescale when the bet changes.
            m_DragonGatePool = JsonData.ToDouble("0");
            if (bLegalBet && !m_bIsUsingItemCard)
            {
                dGrandJPTargetAward = m_DragonGatePool * (SlotGameEx.SlotGameDataEx.s_dTotalBetValue / m_dMaxBet) * m_dCurrentSubRate;
            }
            else
            {
                dGrandJPTargetAward = SlotGameEx.SlotGameDataEx.s_dTotalBetValue * m_dJpBaseRate * m_dCurrentSubRate;
            }

            m_JackpotPoolAry[0].SetCounterTime(CounterTime);
            // On the first data the base is initialised from the target. A qualifying bet passes
            // it through SetFakeBaseAward first.
            if (!m_FirstGetJackpotPoolFinished)
            {
                if (bLegalBet && !m_bIsUsingItemCard)
                {
                    m_JackpotPoolAry[0].SetBase(SetFakeBaseAward(dGrandJPTargetAward));
                }
                else
                {
                    m_JackpotPoolAry[0].SetBase(dGrandJPTargetAward);
                }
            }

            // While m_GetJackpotAry[0] is false, a target below the current target lowers the base
            // before the award is set. Otherwise the target is only saved.
            if (!m_GetJackpotAry[0])
            {
                if (dGrandJPTargetAward < m_JackpotPoolAry[0].JackpotTargetPool)
                {
                    if (bLegalBet && !m_bIsUsingItemCard)
                    {
                        m_JackpotPoolAry[0].SetBase(SetFakeBaseAward(dGrandJPTargetAward));
                    }
                    else
                    {
                        m_JackpotPoolAry[0].SetBase(dGrandJPTargetAward);
                    }
                }

                m_JackpotPoolAry[0].SetAward(dGrandJPTargetAward, true);
            }
            else
            {
                m_JackpotPoolAry[0].SetAwardOnlySave(dGrandJPTargetAward);
            }

            // Runs once: resets the scale of every RectTransform under each winner list to 1. If
            // configured, it shows the start list one frame later under a tween id that OnDestroy
            // can kill.
            if (!m_FirstGetJackpotPoolFinished)
            {
                // 預設RectTransForm的縮放率
                for (int i = 0; i < m_ListLength; ++i)
                {
                    GameObject ListPool = SendGetJackpotWinnerList(i);
                    RectTransform[] rect = ListPool.GetComponentsInChildren<RectTransform>();
                    for (int j = 0; j < rect.Length; ++j)
                    {
                        rect[j].localScale = Vector3.one;
                    }
                }

                if (m_WinnerListShowOnStart)
                {
                    DOVirtual.DelayedCall(Time.deltaTime, () =>
                    {
                        ShowWinnerList(m_ShowWinnerListIndexOnStart);
                    }
                    , false).SetId(c_DelayToShowListOnStartTweenKey);
                }
            }


            m_FirstGetJackpotPoolFinished = true;

        }

        #endregion//

        #region// Events

        private void OnChangeBet()
        {

            // The item flag is read before ChangeJpByBet uses it. ChangeTip must come last because
            // it reads the m_dCurrentTotalBet that ChangeJpByBet just updated.
            m_bIsUsingItemCard = SlotGDK.Instance.IsItemUsing;
            OnSpinClick();
            ChangeJpByBet();
            ChangeTip();

        }

        #endregion//


    }
}
