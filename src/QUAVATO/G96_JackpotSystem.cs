/*
 * Scales the in-game jackpot pools to the player's line bet and shows whether that bet qualifies
 * for a jackpot. Only a line bet at or above the minimum bet qualifies. SetJackpotInfo and InitBet
 * supply the bet limits and the starting bet. Init then sets the tips and pools. ChangeBet runs on
 * each later bet change. RecieveJackpotData takes each server pool value and rescales it by the
 * same bet ratio. Pool targets from the server are kept so that later bet changes can rescale the
 * pools without new data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace QUAVATO
{
    /// <summary>
    /// COPY. 遊戲的Jackpot系統
    /// </summary>
    public class G96_JackpotSystem : GG_InGameJpSystem
    {
        /// <summary>
        /// Raised once at the end of Init, with whether the current bet qualifies.
        /// </summary>
        public System.Action<bool> Event_InitEnd;

        private Dictionary<double, float> m_BetForJpPool;
        [Header("Costom Obj")]
        [SerializeField]
        private GameObject m_NoJpTip;
        [SerializeField]
        private GameObject m_HaveJpTip;
        [SerializeField]
        private Text[] m_NoJpTipText;
        [SerializeField]
        private Text[] m_HaveJpTipText;
        [SerializeField]
        private Animator m_JackpotTriggerAnime;
        /// <summary>
        /// True when the current line bet is at or above m_dMinBet. It is recomputed on every bet
        /// change and every data update.
        /// </summary>
        private bool m_bCanGetJp;
        private double m_dMaxBet;
        private double m_dMinBet;

        /// <summary>
        /// Makes the no-jackpot tip appear once per drop below the minimum, instead of on every
        /// below-minimum change.
        /// </summary>
        private bool m_bShowedNoJpTip;
        /// <summary>
        /// The pending auto-hide for whichever tip is showing. It is killed before a new one
        /// starts, so an earlier timer cannot hide the newer tip.
        /// </summary>
        private Tween m_DelayClose;

        private double m_dCurrentLineBet;
        private double m_dLastLineBet;
        private double m_dTargetJpPool;
        /// <summary>
        /// The last server value for each pool, indexed like m_JackpotPoolAry.
        /// </summary>
        private double[] m_TargetJpPoolAry;

        /// <summary>
        /// The have-jackpot texts as first read, with their {0} placeholder still in place, so the
        /// multiplier can be filled in again on each change.
        /// </summary>
        private string[] m_OriginHaveJpText;

        public bool CanGetJackpot
        {
            get
            {
                return m_bCanGetJp;
            }
        }

        /// <summary>
        /// The tips and pools are set from whatever SetJackpotInfo and InitBet have stored.
        /// ChangeJpByBet(true) gives each pool a fresh base.
        /// </summary>
        public override void Init()
        {
            base.Init();

            ChangeTip();
            ChangeJpByBet(true);

            if (Event_InitEnd != null)
            {
                Event_InitEnd(m_bCanGetJp);
            }
        }

        /// <summary>
        /// 設置Jackpot遊戲資訊
        /// </summary>
        /// <param name="_max">最大bet</param>
        /// <param name="_min">最小bet</param>
        public void SetJackpotInfo(double _max, double _min)
        {
            // Both limits are used as divisors below and in the pool scaling, so they must not be
            // 0.
            m_dMaxBet = _max;
            m_dMinBet = _min;

            // The originals are captured only once. Later calls then still find the placeholder.
            if (m_OriginHaveJpText == null)
            {
                m_OriginHaveJpText = new string[m_HaveJpTipText.Length];
                for (int i = 0; i < m_HaveJpTipText.Length; i++)
                {
                    m_OriginHaveJpText[i] = m_HaveJpTipText[i].text;
                }
            }

            // These texts are replaced in place, so the first call fills their {0}, and later
            // calls leave the text as it already is.
            for (int i = 0; i < m_NoJpTipText.Length; i++)
            {
                m_NoJpTipText[i].text = m_NoJpTipText[i].text.Replace("{0}", m_dMinBet.ToString("N0"));
            }
            for (int i = 0; i < m_HaveJpTipText.Length; i++)
            {
                // Example: a current line bet of 4 with a minimum of 2 fills {0} with "2X".
                m_HaveJpTipText[i].text = m_OriginHaveJpText[i].Replace("{0}", (m_dCurrentLineBet / m_dMinBet).ToString("N0") + "X");
            }
        }

        /// <summary>
        /// Moves the current bet into the last bet, with no tip or pool update. The next
        /// ChangeJpByBet compares these two values.
        /// </summary>
        public void InitBet(double _lineBet)
        {
            m_dLastLineBet = m_dCurrentLineBet;
            m_dCurrentLineBet = _lineBet;
        }

        /// <summary>
        /// 改變押注時要做反應
        /// </summary>
        /// <param name="_lineBet">BET值</param>
        /// <returns>有奖励TRUE</returns>
        public bool ChangeBet(double _lineBet)
        {
            // Shifting the old bet into m_dLastLineBet first lets ChangeJpByBet scale the pools by
            // the ratio of the new bet to the old one.
            m_dLastLineBet = m_dCurrentLineBet;
            m_dCurrentLineBet = _lineBet;

            ChangeTip();
            ChangeJpByBet(false);

            return m_bCanGetJp;
        }

        /// <summary>
        /// Turning the animator off freezes the trigger animation where it is.
        /// </summary>
        public void JackpotTrigger(bool _active)
        {
            m_JackpotTriggerAnime.enabled = _active;
        }

        private void ChangeTip()
        {
            // At or above the minimum, the board and the multiplier tip are shown each time, and
            // the tip hides after 3 seconds.
            if (m_dCurrentLineBet >= m_dMinBet)
            {
                ShowJackpotPoolBaord(0);
                // Cleared so that a later drop below the minimum shows the no-jackpot tip again.
                m_bShowedNoJpTip = false;

                if (m_OriginHaveJpText == null)
                {
                    m_OriginHaveJpText = new string[m_HaveJpTipText.Length];
                    for (int i = 0; i < m_HaveJpTipText.Length; i++)
                    {
                        m_OriginHaveJpText[i] = m_HaveJpTipText[i].text;
                    }
                }
                for (int i = 0; i < m_HaveJpTipText.Length; i++)
                {
                    m_HaveJpTipText[i].text = m_OriginHaveJpText[i].Replace("{0}", (m_dCurrentLineBet / m_dMinBet).ToString("N0") + "X");
                }

                m_NoJpTip.SetActive(false);
                m_HaveJpTip.SetActive(true);
                if (m_DelayClose != null)
                {
                    m_DelayClose.Kill();
                    m_DelayClose = null;
                }
                m_DelayClose = DOVirtual.DelayedCall(3, () => { m_HaveJpTip.SetActive(false); });
            }
            else
            {
                // Below the minimum, the board is hidden and the tip is shown only on the first
                // change. Further changes below the minimum show nothing until the bet reaches the
                // minimum again.
                if (!m_bShowedNoJpTip)
                {
                    m_bShowedNoJpTip = true;
                    
                    HideJackpotPoolBaord(0);

                    m_HaveJpTip.SetActive(false);
                    m_NoJpTip.SetActive(true);
                    if (m_DelayClose != null)
                    {
                        m_DelayClose.Kill();
                        m_DelayClose = null;
                    }
                    m_DelayClose = DOVirtual.DelayedCall(3, () => { m_NoJpTip.SetActive(false); });
                }
            }
        }

        /// <summary>
        /// Rescales every pool's award to the current bet. When _first is true, each pool also gets
        /// a new fake base.
        /// </summary>
        private void ChangeJpByBet(bool _first)
        {
            // A bet equal to the last bet leaves the pools as they are. This also makes a repeated
            // call with the same bet do nothing.
            if ((m_dLastLineBet == m_dCurrentLineBet))
            {
                return;
            }

            double FakeAward = 0;
            double JpAward = 0;

            m_bCanGetJp = m_dCurrentLineBet >= m_dMinBet;

            for (int i = 0; i < m_PoolLength; i++)
            {
                // Uses that pool's own server value when there is one. Otherwise it falls back to
                // the last single value received.
                double TargetPool = (m_TargetJpPoolAry != null && i < m_TargetJpPoolAry.Length) ? m_TargetJpPoolAry[i] : m_dTargetJpPool;
                if (m_bCanGetJp)
                {
                    // Example: a target of 10000 with a line bet of 2 and a max bet of 10 gives an
                    // award of 2000.
                    JpAward = TargetPool * (m_dCurrentLineBet / m_dMaxBet);
                    if (_first)
                    {
                        FakeAward = SetFakeBaseAward(JpAward);
                        m_JackpotPoolAry[i].SetBase(FakeAward);
                    }
                    else
                    {
                        // When the bet was already qualifying, the live pool is scaled by the bet
                        // ratio so the shown amount jumps in proportion. Example: a pool of 1500
                        // going from a bet of 2 to 4 becomes 3000. Coming up from below the
                        // minimum keeps the old base.
                        if (m_dLastLineBet >= m_dMinBet)
                        {
                            FakeAward = m_JackpotPoolAry[i].JackpotNowPool * (m_dCurrentLineBet / m_dLastLineBet);
                            m_JackpotPoolAry[i].SetBase(FakeAward);
                        }
                    }
                }
                else
                {
                    // A bet below the minimum shows the pool as it would be at the minimum bet,
                    // and the base changes only on the first call.
                    JpAward = TargetPool * (m_dMinBet / m_dMaxBet);
                    if (_first)
                    {
                        FakeAward = SetFakeBaseAward(JpAward);
                        m_JackpotPoolAry[i].SetBase(FakeAward);
                    }
                }
                m_JackpotPoolAry[i].SetAward(JpAward, true);
            }

            // Marks this bet as applied, so the next call with the same bet returns early.
            m_dLastLineBet = m_dCurrentLineBet;
        }

        /// <summary>
        /// Each pool i reads key i.ToString() from "data". Each pool's value is also kept in
        /// m_TargetJpPoolAry, which ChangeJpByBet later uses per pool.
        /// </summary>
        protected override void RecieveJackpotData(JSON JsonData, float CounterTime)
        {
            // Null data leaves the pools, the counter time and the first-data flag unchanged.
            if (JsonData == null)
            {
                return;
            }

            JSON JPPoolData = JsonData.ToJSON("data");
            m_NowCounterTotalTime = CounterTime;

            // Subscribers get the raw pool JSON before any rescaling.
            if (Event_GetJackpotPoolValue != null)
            {
                Event_GetJackpotPoolValue(JPPoolData);
            }

            // Recomputed here as well, since the bet could have changed since the last update.
            m_bCanGetJp = m_dCurrentLineBet >= m_dMinBet;

            for (int i = 0; i < m_PoolLength; i++)
            {
                double JpAward = 0;

                m_JackpotPoolAry[i].SetCounterTime(CounterTime);
                m_dTargetJpPool = JPPoolData.ToDouble(i.ToString());
                // Rebuilt whenever the pool count differs, so index i is always valid inside this
                // loop.
                if (m_TargetJpPoolAry == null || m_TargetJpPoolAry.Length != m_PoolLength)
                {
                    m_TargetJpPoolAry = new double[m_PoolLength];
                }
                m_TargetJpPoolAry[i] = m_dTargetJpPool;

                // The award uses the same ratio as ChangeJpByBet: the current bet over the max
                // bet, or the minimum bet over the max bet when the bet is too low.
                if (m_bCanGetJp)
                {
                    JpAward = m_dTargetJpPool * (m_dCurrentLineBet / m_dMaxBet);
                }
                else
                {
                    JpAward = m_dTargetJpPool * (m_dMinBet / m_dMaxBet);
                }

                m_JackpotPoolAry[i].SetCounterTime(CounterTime);
                // On the first data only, every pool starts from a fresh fake base.
                if (!m_FirstGetJackpotPoolFinished)
                {
                    if (m_bCanGetJp)
                    {
                        m_JackpotPoolAry[i].SetBase(SetFakeBaseAward(JpAward));
                    }
                    else
                    {
                        m_JackpotPoolAry[i].SetBase(SetFakeBaseAward(JpAward));
                    }
                }

                // Pools flagged in m_GetJackpotAry keep their display. They only store the new
                // award.
                if (!m_GetJackpotAry[i])
                {
                    // When the new award is below the pool's present target, the pool is rebased
                    // before the award is set.
                    if (JpAward < m_JackpotPoolAry[i].JackpotTargetPool)
                    {
                        if (m_bCanGetJp)
                        {
                            m_JackpotPoolAry[i].SetBase(SetFakeBaseAward(JpAward));
                        }
                        else
                        {
                            m_JackpotPoolAry[i].SetBase(SetFakeBaseAward(JpAward));
                        }
                    }

                    m_JackpotPoolAry[i].SetAward(JpAward, true);
                }
                else
                {
                    m_JackpotPoolAry[i].SetAwardOnlySave(JpAward);
                }
            }

            // On the first data only, every winner list is scaled to 1. If enabled, the chosen
            // list is shown after a delay of one frame's deltaTime, tagged with
            // c_DelayToShowListOnStartTweenKey.
            if (!m_FirstGetJackpotPoolFinished)
            {
                for (int i = 0; i < m_ListLength; i++)
                {
                    GameObject TargetListObj = SendGetJackpotWinnerList(i);

                    RectTransform[] TargetTransformAry = TargetListObj.GetComponentsInChildren<RectTransform>();

                    for (int j = 0; j < TargetTransformAry.Length; j++)
                    {
                        TargetTransformAry[j].localScale = Vector3.one;
                    }
                }

                if (m_WinnerListShowOnStart)
                {
                    DOVirtual.DelayedCall(Time.deltaTime, () =>
                    {
                        ShowWinnerList(m_ShowWinnerListIndexOnStart);
                    }).SetId(c_DelayToShowListOnStartTweenKey);
                }
            }
            // Set after the list setup, so the first-data steps run only once.
            m_FirstGetJackpotPoolFinished = true;
        }
    }
}
