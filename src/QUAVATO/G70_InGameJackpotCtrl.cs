/*
 * Drives the in-game jackpot display and scales the shared pool value to the player's current
 * total bet. GetExtraJPInfo reads min_bet, max_bet and base_rate after the start-game request, and
 * the scaling depends on those values. SetJPValueForRate recomputes on each bet change, and
 * RecieveJackpotData recomputes on each pool update. A bet at or above min_bet shows the pool
 * scaled by bet/max_bet, and a lower bet shows bet times base_rate. It also shows an eligible or
 * ineligible tip that goes away after a delay or on spin, and it places the first winner list.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;
using DG.Tweening;
using System;

namespace QUAVATO
{
    public class G70_InGameJackpotCtrl : InGameJackpotPoolsCtrl
    {
        [SerializeField]
        InGameJackpotPoolItem m_CurrentJPPool;
        [SerializeField]
        Transform m_MainGameJpWinnerParentTform;
        [SerializeField]
        Transform m_BonusGameJpWinnerParentTform;
        [SerializeField]
        Animator m_JpChangeAnimator;

        [SerializeField]
        TweenAlpha m_JpTipTA, m_NoJpTipTA;
        /// <summary>
        /// The tip currently on screen; it is nulled once it starts to disappear, so a second close
        /// does nothing.
        /// </summary>
        TweenAlpha m_CurrentShowJpTip = null;
        /// <summary>
        /// Forces the tip to appear on the first rate update even when eligibility has not changed
        /// from its initial false value.
        /// </summary>
        bool m_bFirstShowJpTip = true;

        public float m_fJpTipDelayTime;
        Coroutine m_JpTipDelayDisappearCoroutine = null;

        [SerializeField]
        UILabel[] m_MinBetLabel;

        /// <summary>
        /// Eligibility from the previous update, compared in SetJPValueForRate so that a tip is
        /// shown only when it flips.
        /// </summary>
        bool m_bCanGetJp = false;
        double m_dMinBet;
        double m_dMaxBet;
        double m_dBaseRate;

        void Awake()
        {
            SlotGDK.Instance.Event_Spin += CloseJpTip;
            SlotGDK.Instance.Event_ClickChangeBet += SetJPValueForRate;
            MainGameHostEx.s_Event_AfterStartGameRequest += GetExtraJPInfo;
        }

        /// <summary>
        /// Hides the base OnDestroy with new. It also detaches the spin and list-touch handlers and
        /// kills the delayed show-list tween by its id, so that tween cannot fire after
        /// destruction.
        /// </summary>
        new void OnDestroy()
        {
            CancelInvoke();
            SlotGDK.Instance.Event_Spin -= CloseJpTip;
            SlotGDK.Instance.Event_ClickChangeBet -= SetJPValueForRate;
            MainGameHostEx.s_Event_AfterStartGameRequest -= GetExtraJPInfo;

            SlotGDK.Instance.Event_Spin -= OnSpinClick;
            SlotGDK.Instance.Event_ClickJPWinnerListContent -= OnTouchList;
            SlotGDK.Instance.Event_ReleaseJPWinnerListContent -= OnTouchOutList;
            if (DOTween.IsTweening(c_DelayToShowListOnStartTweenKey))
            {
                DOTween.Kill(c_DelayToShowListOnStartTweenKey);
            }
        }
        public void WinnerListVisible(bool _bIsShow)
        {
            if (_bIsShow)
            {
                m_WinnerListObjAry[0].gameObject.SetActive(true);
            }
            else
            {
                // Hiding first kills the pending start-up show call so it cannot reopen the list.
                if (DOTween.IsTweening(c_DelayToShowListOnStartTweenKey))
                {
                    DOTween.Kill(c_DelayToShowListOnStartTweenKey);
                }
                m_WinnerListObjAry[0].KillTweenAnima();
                m_WinnerListObjAry[0].transform.localPosition = new Vector3(0, 100000);
                m_WinnerListObjAry[0].gameObject.SetActive(false);
            }
        }

        void GetExtraJPInfo(EventArgs _Args)
        {
            SlotGameEx.StartGameExArgs Args = _Args as SlotGameEx.StartGameExArgs;
            m_dMinBet = Args.ExtraInfo.ToInt("min_bet");
            m_dMaxBet = Args.ExtraInfo.ToInt("max_bet");
            m_dBaseRate = Args.ExtraInfo.ToInt("base_rate");
            for (int i = 0; i < m_MinBetLabel.Length; i++)
            {
                // Each label's own text is the format string, so it must hold a {0} placeholder.
                // N0 adds group separators: for example, 1000 becomes 1,000 in cultures that use
                // commas.
                m_MinBetLabel[i].text = string.Format(m_MinBetLabel[i].text, m_dMinBet.ToString("N0"));
            }
            // Rates are applied before the base class's GetStartGameRequest is called.
            SetJPValueForRate();
            GetStartGameRequest();
        }

        void SetJPValueForRate()
        {
            double nowPool = 0;
            double targetPool = 0;
            bool bCanGetJp = SlotGameEx.SlotGameDataEx. s_dTotalBetValue >= m_dMinBet;

            // Example: a pool of 1,000,000 with bet 50 and max_bet 500 gives 100,000. Below
            // min_bet, bet 10 with base_rate 200 gives 2,000 for both values.
            if (bCanGetJp)
            {
                //在可引爆下限金額範圍內按下限比例
                nowPool = m_CurrentJPPool.JackpotNowPool * (SlotGameEx.SlotGameDataEx.s_dTotalBetValue / m_dMaxBet);
                targetPool = m_CurrentJPPool.JackpotTargetPool * (SlotGameEx.SlotGameDataEx.s_dTotalBetValue / m_dMaxBet);
            }
            else
            {
                //超過可引爆下限金額範圍內用固定倍率
                targetPool = nowPool = SlotGameEx.SlotGameDataEx.s_dTotalBetValue * m_dBaseRate;
            }

            // The tip is redrawn only when eligibility flips or on the first call. The pending
            // disappear coroutine is stopped first so an older timer cannot hide the new tip
            // early.
            if (m_bCanGetJp != bCanGetJp || m_bFirstShowJpTip)
            {
                m_bFirstShowJpTip = false;
                if (m_JpTipDelayDisappearCoroutine != null) StopCoroutine(m_JpTipDelayDisappearCoroutine);
                if (bCanGetJp)
                {
                    m_CurrentShowJpTip = m_JpTipTA;
                    m_JpTipTA.gameObject.SetActive(true);
                    m_NoJpTipTA.gameObject.SetActive(false);
                    // The tween component is disabled and alpha forced to 1 so the tip starts
                    // fully visible until JpTipDelayDisappear acts on it.
                    m_JpTipTA.enabled = false;
                    m_JpTipTA.value = 1;
                    m_JpTipDelayDisappearCoroutine = StartCoroutine(JpTipDelayDisappear());
                }
                else
                {
                    m_CurrentShowJpTip = m_NoJpTipTA;
                    m_JpTipTA.gameObject.SetActive(false);
                    m_NoJpTipTA.gameObject.SetActive(true);
                    m_NoJpTipTA.enabled = false;
                    m_NoJpTipTA.value = 1;
                    m_JpTipDelayDisappearCoroutine = StartCoroutine(JpTipDelayDisappear());
                }
            }

            m_bCanGetJp = bCanGetJp;
            for (int i = 0; i < m_PoolLength; i++)
            {
                if (bCanGetJp)
                {
                    // Eligible bets pass the base through SetFakeBaseAward before it is set;
                    // ineligible bets use the flat value directly.
                    m_JackpotPoolAry[i].SetBase(SetFakeBaseAward(nowPool));
                }
                else
                {
                    m_JackpotPoolAry[i].SetBase(nowPool);
                }
                m_JackpotPoolAry[i].SetAward(targetPool, true);
            }
            // The change effect is triggered on every call, not only when eligibility flips.
            m_JpChangeAnimator.SetTrigger("PlayEffect");
        }

        protected override void RecieveJackpotData(JSON JsonData, float CounterTime)
        {
            // The pool value is read from key "0"; AwardValue below reads the same key.
            double JPValue = JsonData.ToDouble("0");
            m_NowCounterTotalTime = CounterTime;

            if (Event_GetJackpotPoolValue != null)
            {
                Event_GetJackpotPoolValue(JsonData);
            }

            //取資料後更新JP資訊
            double BaseValue = 0;
            double AwardValue = JsonData.ToDouble("0");
            // Same eligibility rule as SetJPValueForRate, applied to the newly received pool
            // value.
            bool bCanGetJp = SlotGameEx.SlotGameDataEx.s_dTotalBetValue >= m_dMinBet;

            if (bCanGetJp)
            {
                BaseValue = AwardValue * (SlotGameEx.SlotGameDataEx.s_dTotalBetValue / m_dMaxBet);
            }
            else
            {
                BaseValue = SlotGameEx.SlotGameDataEx.s_dTotalBetValue * m_dBaseRate;
            }

            m_CurrentJPPool.SetCounterTime(CounterTime);
            for (int i = 0; i < m_PoolLength; i++)
            {
                m_JackpotPoolAry[i].SetCounterTime(CounterTime);
                // On the first received data only, every item's base is set without further
                // conditions.
                if (!m_FirstGetJackpotPoolFinished)
                {
                    if (bCanGetJp)
                    {
                        m_JackpotPoolAry[i].SetBase(SetFakeBaseAward(BaseValue));
                    }
                    else
                    {
                        m_JackpotPoolAry[i].SetBase(BaseValue);
                    }
                }
                // Items flagged in m_GetJackpotAry only store the new award, without animating.
                // The others reset their base first when the received value is below
                // m_CurrentJPPool.JackpotTargetPool, which is read here before the current pool is
                // given the new value below.
                if (!m_GetJackpotAry[i])
                {
                    if (AwardValue < m_CurrentJPPool.JackpotTargetPool)
                    {
                        if (bCanGetJp)
                        {
                            m_JackpotPoolAry[i].SetBase(SetFakeBaseAward(BaseValue));
                        }
                        else
                        {
                            m_JackpotPoolAry[i].SetBase(BaseValue);
                        }
                    }
                    m_JackpotPoolAry[i].SetAward(BaseValue, true);
                }
                else
                {
                    m_JackpotPoolAry[i].SetAwardOnlySave(BaseValue);
                }
            }
            // The current pool gets the unscaled value, both animated and saved.
            m_CurrentJPPool.SetAward(JPValue, true);
            m_CurrentJPPool.SetAwardOnlySave(JPValue);

            // Winner lists are requested only on the first data. The delayed call waits one
            // frame's deltaTime, follows time scale and carries an id, so OnDestroy and
            // WinnerListVisible can kill it.
            if (!m_FirstGetJackpotPoolFinished)
            {
                for (int list_index = 0; list_index < m_ListLength; list_index++)
                {
                    SendGetJackpotWinnerList(list_index);
                }

                //等下個週期確保可以同時用Store List
                if (m_WinnerListShowOnStart)
                {
                    DOVirtual.DelayedCall(Time.deltaTime, () =>
                    {
                        ShowWinnerList(m_ShowWinnerListIndexOnStart);
                    }, false).SetId(c_DelayToShowListOnStartTweenKey);
                }
            }

            // Set after the loops so the first-time branches above run only on the first call.
            m_FirstGetJackpotPoolFinished = true;
        }

        /// <summary>
        /// 因Jackpot窗移至主視窗外，此處為提供i-Slot舊對接劇本遇Jackpot跳窗後開窗播一poper動畫用
        /// </summary>
        public void FruitCanivalJackpotClick(int Index)
        {
            // Toggles the first winner list. When it is hiding, index 0 reparents it to the main
            // game parent at scale 1 and any other index to the bonus parent at scale 0.75; it is
            // then moved to y 100000 and shown. Otherwise it is hidden.
            if (m_WinnerListObjAry[0].CheckListIsHiding())
            {
                if (Index == 0)
                {
                    m_WinnerListObjAry[0].transform.SetParent(m_MainGameJpWinnerParentTform);
                    m_WinnerListObjAry[0].transform.localScale = Vector3.one;
                }
                else
                {
                    m_WinnerListObjAry[0].transform.SetParent(m_BonusGameJpWinnerParentTform);
                    m_WinnerListObjAry[0].transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
                }
                m_WinnerListObjAry[0].transform.localPosition = new Vector3(0, 100000, 0);

                ShowWinnerList(0);
            }
            else
            {
                HideWinnerList(0);
            }
        }

        IEnumerator JpTipDelayDisappear()
        {
            // After m_fJpTipDelayTime seconds, the current tip, if any, goes to PlayTweenAlpha and
            // is cleared so CloseJpTip will not replay it.
            yield return new WaitForSeconds(m_fJpTipDelayTime);
            if (m_CurrentShowJpTip != null)
            {
                SlotBaseFunc.PlayTweenAlpha(m_CurrentShowJpTip, 1, 0, 1);
                m_CurrentShowJpTip = null;
            }
        }

        void CloseJpTip()
        {
            // Runs on spin: it cancels the timer and starts the disappearance at once.
            if (m_JpTipDelayDisappearCoroutine != null) StopCoroutine(m_JpTipDelayDisappearCoroutine);
            if (m_CurrentShowJpTip != null)
            {
                SlotBaseFunc.PlayTweenAlpha(m_CurrentShowJpTip, 1, 0, 1);
                m_CurrentShowJpTip = null;
            }
        }
    }
}
