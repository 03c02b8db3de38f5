/*
 * Drives the jackpot pool displays and an eligibility tip from the player's total bet compared
 * with a minimum bet read from start-game extra info. GetExtraJPInfo runs after the start-game
 * request, storing min bet, max bet and per-pool base rates, then recomputes pools and shows a
 * tip; bet changes repeat that path through OnChangeBet. At or above the minimum, pool values are
 * server values scaled by total bet over max bet; below it they are total bet times a per-pool
 * base rate. RecieveJackpotData stores server values and pushes them to the pools, and spins fade
 * the tip out.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace QUAVATO
{
    public class G75_InGameJackpotCtrl : InGameJackpotPoolsCtrl
    {
        #region OwnVariable
        [SerializeField]
        private float m_fTipShowTime = 2;

        [SerializeField]
        private float m_fFadeTime = 0.5f;

        [SerializeField]
        private CanvasGroup m_JpTip;

        [SerializeField]
        private CanvasGroup m_NoJpTip;

        [SerializeField]
        private Text[] m_JpText;

        [SerializeField]
        private Text[] m_NoJpText;

        /// <summary>
        /// Per-pool multiplier of the total bet, used for pool values while the bet is below
        /// m_dMinBet.
        /// </summary>
        private double[] m_dBaseRate = new double[3];

        private double m_dMinBet;

        private double m_dMaxBet;

        private string[] m_OriginJpText; //有Jackpot顯示原始文字

        private DG.Tweening.Tweener m_JpTipTween;

        private DG.Tweening.Tweener m_NoJpTipTween;

        private Tween m_DelayClose;

        /// <summary>
        /// The tip group CloseJpTip will fade out; null until ChangeTip first shows a tip, so an
        /// earlier close does nothing.
        /// </summary>
        private CanvasGroup m_CurrentGroup;

        private bool m_bCanGetJP;

        /// <summary>
        /// Latest server pool values indexed by pool, later scaled by total bet over m_dMaxBet.
        /// </summary>
        private double[] m_dJackpotPool = new double[3];

        /// <summary>
        /// Total bet at the last ChangeJpByBet, used as the old side of the bet ratio when the bet
        /// changes again.
        /// </summary>
        private double m_dCurrentTotalBet;
        #endregion

        public void ChangeTip()
        {
            // Falling below the minimum only acts when the player was eligible, so the no-jackpot
            // tip shows once on that transition rather than on every smaller bet.
            if (m_bCanGetJP && SlotGameEx.SlotGameDataEx.s_dTotalBetValue < m_dMinBet)
            {
                m_bCanGetJP = false;
                // Running fades and the pending close are killed first so two tweens never drive
                // the same alpha at once.
                if (m_JpTipTween != null)
                {
                    m_JpTipTween.Kill();
                    m_JpTipTween = null;
                }

                if (m_NoJpTipTween != null)
                {
                    m_NoJpTipTween.Kill();
                    m_NoJpTipTween = null;
                }

                if (m_DelayClose != null)
                {
                    m_DelayClose.Kill();
                    m_DelayClose = null;
                }

                // The jackpot tip is faded out only if some of it is still visible.
                if (m_JpTip.alpha > 0)
                {
                    m_JpTipTween = FadeTip(m_JpTip, true, m_fFadeTime);
                }

                m_NoJpTipTween = FadeTip(m_NoJpTip, false, m_fFadeTime);
                m_CurrentGroup = m_NoJpTip;
                m_DelayClose = DOVirtual.DelayedCall(m_fTipShowTime, CloseJpTip);
            }
            else if (SlotGameEx.SlotGameDataEx.s_dTotalBetValue >= m_dMinBet)
            {
                m_bCanGetJP = true;
                // Raw texts are cached once because Replace consumes the {0} placeholder; without
                // the cache a second bet change would find nothing to replace.
                if (m_OriginJpText == null)
                {
                    m_OriginJpText = new string[m_JpText.Length];
                    for (int i = 0; i < m_JpText.Length; i++)
                    {
                        m_OriginJpText[i] = m_JpText[i].text;
                    }
                }

                for (int i = 0; i < m_JpText.Length; i++)
                {
                    // For example, a total bet of 500 with a minimum of 100 gives "5X".
                    m_JpText[i].text = m_OriginJpText[i].Replace("{0}", (SlotGameEx.SlotGameDataEx.s_dTotalBetValue / m_dMinBet).ToString("N0") + "X");
                }

                if (m_JpTipTween != null)
                {
                    m_JpTipTween.Kill();
                    m_JpTipTween = null;
                }

                if (m_NoJpTipTween != null)
                {
                    m_NoJpTipTween.Kill();
                    m_NoJpTipTween = null;
                }

                if (m_DelayClose != null)
                {
                    m_DelayClose.Kill();
                    m_DelayClose = null;
                }

                if (m_NoJpTip.alpha > 0)
                {
                    m_NoJpTipTween = FadeTip(m_NoJpTip, true, m_fFadeTime);
                }

                m_JpTipTween = FadeTip(m_JpTip, false, m_fFadeTime);
                m_CurrentGroup = m_JpTip;
                m_DelayClose = DOVirtual.DelayedCall(m_fTipShowTime, CloseJpTip);
            };
        }

        private void CloseJpTip()
        {
            // A spin can reach this before any tip was shown, in which case there is nothing to
            // fade.
            if (m_CurrentGroup == null) return;
            // Killed here because a spin may close the tip before the delayed call fires, which
            // would otherwise run a second fade later.
            if (m_DelayClose != null)
            {
                m_DelayClose.Kill();
                m_DelayClose = null;
            }

            if (m_CurrentGroup == m_NoJpTip)
            {
                m_NoJpTipTween = FadeTip(m_NoJpTip, true, m_fFadeTime);
            }
            else
            {
                m_JpTipTween = FadeTip(m_JpTip, true, m_fFadeTime);
            }
        }

        private Tweener FadeTip(CanvasGroup _group, bool _bIsFadeOut, float _duration)
        {
            // Fades start from the current alpha, so an interrupted fade carries on smoothly
            // instead of jumping; the returned tweener lets callers kill it.
            float StartValue = _group.alpha;
            if (_bIsFadeOut)
            {
                return DOVirtual.Float(StartValue, 0, _duration, (value) =>
                {
                    _group.alpha = value;
                });
            }
            else
            {
                return DOVirtual.Float(StartValue, 1, _duration, (value) =>
                {
                    _group.alpha = value;
                });
            }

        }

        private void GetExtraJPInfo(EventArgs _Args)
        {
            SlotGameEx.StartGameExArgs _ExArgs = _Args as SlotGameEx.StartGameExArgs;

            m_dMinBet = _ExArgs.ExtraInfo.ToDouble("min_bet");
            m_dMaxBet = _ExArgs.ExtraInfo.ToDouble("max_bet");
            m_dBaseRate = _ExArgs.ExtraInfo.ToArray<double>("base_rate");

            for (int i = 0; i < m_NoJpText.Length; i++)
            {
                // The replacement is written back into the text, so on later calls the placeholder
                // is gone and the text stays unchanged.
                m_NoJpText[i].text = m_NoJpText[i].text.Replace("{0}", m_dMinBet.ToString("N0"));
            }
            // Set before ChangeJpByBet so the first bet ratio there is 1 and the current pool
            // values are kept as they are.
            m_dCurrentTotalBet = SlotGameEx.SlotGameDataEx.s_dTotalBetValue;
            ChangeJpByBet();
            ChangeTip();
            GetStartGameRequest();
        }

        private void OnChangeBet()
        {
            // ChangeJpByBet runs before ChangeTip, so pool values are updated for the new bet
            // before the tip appears.
            OnSpinClick();
            ChangeJpByBet();
            ChangeTip();
        }

        private void ChangeJpByBet()
        {
            double AwardValue = 0;

            double BaseValue = 0;

            bool bIsEnoughBet = SlotGameEx.SlotGameDataEx.s_dTotalBetValue >= m_dMinBet;

            for (int i = 0; i < m_PoolLength; i++)
            {
                if (bIsEnoughBet)
                {
                    // Scales the shown pool by the bet change; a pool showing 1000 at bet 100
                    // shows 2000 after the bet rises to 200.
                    AwardValue = m_JackpotPoolAry[i].JackpotNowPool * (SlotGameEx.SlotGameDataEx.s_dTotalBetValue / m_dCurrentTotalBet);
                    // For example, a server value of 10000, a bet of 200 and a max bet of 1000
                    // give 2000.
                    BaseValue = m_dJackpotPool[i] * (SlotGameEx.SlotGameDataEx.s_dTotalBetValue / m_dMaxBet);

                    m_JackpotPoolAry[i].SetBase(SetFakeBaseAward(AwardValue));
                }
                else
                {
                    // Below the minimum, base and award are equal; a bet of 50 with rate 20 gives
                    // 1000 for that pool.
                    BaseValue = AwardValue = SlotGameEx.SlotGameDataEx.s_dTotalBetValue * m_dBaseRate[i];
                    m_JackpotPoolAry[i].SetBase(AwardValue);
                }

                m_JackpotPoolAry[i].SetAward(BaseValue, true);
            }
            // Recorded last so the next bet change scales from this bet.
            m_dCurrentTotalBet = SlotGameEx.SlotGameDataEx.s_dTotalBetValue;
        }

        protected override void RecieveJackpotData(JSON JsonData, float CounterTime)
        {
            m_NowCounterTotalTime = CounterTime;

            if (Event_GetJackpotPoolValue != null)
            {
                Event_GetJackpotPoolValue(JsonData);
            }

            bool bIsEnoughBet = SlotGameEx.SlotGameDataEx.s_dTotalBetValue >= m_dMinBet;

            for (int i = 0; i < m_PoolLength; i++)
            {
                double AwardValue = 0;

                m_JackpotPoolAry[i].SetCounterTime(CounterTime);
                // Server data keys pools by their index as a string, "0", "1" and so on.
                m_dJackpotPool[i] = JsonData.ToDouble(i.ToString());
                if (bIsEnoughBet)
                {
                    AwardValue = m_dJackpotPool[i] * (SlotGameEx.SlotGameDataEx.s_dTotalBetValue / m_dMaxBet);
                }
                else
                {
                    AwardValue = SlotGameEx.SlotGameDataEx.s_dTotalBetValue * m_dBaseRate[i];
                }


                m_JackpotPoolAry[i].SetCounterTime(CounterTime);

                // On the first data received every pool gets a base; later the base is reset only
                // when the new value falls below the pool's target.
                if (!m_FirstGetJackpotPoolFinished)
                {
                    if (bIsEnoughBet)
                    {
                        m_JackpotPoolAry[i].SetBase(SetFakeBaseAward(AwardValue));
                    }
                    else
                    {
                        m_JackpotPoolAry[i].SetBase(AwardValue);
                    }

                }

                // For a pool flagged in m_GetJackpotAry the value is only saved and not shown.
                if (!m_GetJackpotAry[i])
                {
                    if (AwardValue < m_JackpotPoolAry[i].JackpotTargetPool)
                    {
                        if (bIsEnoughBet)
                        {
                            m_JackpotPoolAry[i].SetBase(SetFakeBaseAward(AwardValue));
                        }
                        else
                        {
                            m_JackpotPoolAry[i].SetBase(AwardValue);
                        }
                    }
                    m_JackpotPoolAry[i].SetAward(AwardValue, true);
                }
                else
                {
                    m_JackpotPoolAry[i].SetAwardOnlySave(AwardValue);
                }
            }

            /////////////////  for list  ///////////////////
            if (!m_FirstGetJackpotPoolFinished)
            {
                for (int i = 0; i < m_ListLength; i++)
                {
                    GameObject m_Temp = SendGetJackpotWinnerList(i);
                    // Every RectTransform under each fetched list object is reset to unit scale.
                    RectTransform[] m_TempRtrans = m_Temp.GetComponentsInChildren<RectTransform>();
                    for (int k = 0; k < m_TempRtrans.Length; k++)
                    {
                        m_TempRtrans[k].localScale = Vector3.one;
                    }
                }

                if (m_WinnerListShowOnStart)
                {
                    // Delayed by one frame's delta time and tagged with an id, so OnDestroy can
                    // kill it if the object goes away first.
                    DOVirtual.DelayedCall(Time.deltaTime, () => { ShowWinnerList(m_ShowWinnerListIndexOnStart); }).SetId(c_DelayToShowListOnStartTweenKey);
                }
            }

            // Set after the list setup, so that setup and the unconditional base setting above run
            // only on the first data received.
            m_FirstGetJackpotPoolFinished = true;
        }

        #region UnityFunc

        void Awake()
        {
            SlotGDK.Instance.Event_Spin += CloseJpTip;
            SlotGDK.Instance.Event_ClickChangeBet += OnChangeBet;
            MainGameHostEx.s_Event_AfterStartGameRequest += GetExtraJPInfo;
        }

        void OnDestroy()
        {
            // Unsubscribes everything Awake attached, plus further spin and winner-list handlers.
            CancelInvoke();
            SlotGDK.Instance.Event_Spin -= CloseJpTip;
            SlotGDK.Instance.Event_ClickChangeBet -= OnChangeBet;
            MainGameHostEx.s_Event_AfterStartGameRequest -= GetExtraJPInfo;
            SlotGDK.Instance.Event_Spin -= OnSpinClick;
            SlotGDK.Instance.Event_ClickJPWinnerListContent -= OnTouchList;
            SlotGDK.Instance.Event_ReleaseJPWinnerListContent -= OnTouchOutList;

            if (DOTween.IsTweening(c_DelayToShowListOnStartTweenKey))
                DOTween.Kill(c_DelayToShowListOnStartTweenKey);
        }

        #endregion
    }
}
