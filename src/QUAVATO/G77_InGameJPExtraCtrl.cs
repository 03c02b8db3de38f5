/*
 * Scales one in-game jackpot display to the current bet. The server's min_bet, max_bet and
 * base_rate arrive with the start game response. Below min_bet the display shows the bet times
 * base_rate without counting; at or above it, the display shows the pool scaled by bet over
 * max_bet, with counting. CheckJPStatus recomputes this at start and on every bet change, and
 * OnShowJackpotPool recomputes it for each pool update. The pool controller's other events hide
 * the other boards on an award and restore the bet and item on a recount.
 */
using System;
using UnityEngine;

namespace QUAVATO
{
    public class G77_InGameJPExtraCtrl : MonoBehaviour
    {
        [SerializeField]
        private G77_BetCtrl m_BetCtrl;
        [SerializeField]
        private InGameJackpotPoolsCtrl m_InGameJPCtrl;
        [SerializeField]
        private InGameJackpotPoolItem m_InGameJPItem;

        private double m_TargetValue;
        private double m_JackpotPoolValue;
        /// <summary>
        /// Set true by a counting pool update once the base is set. A non-counting update clears
        /// it, so the next counting update sets the base again.
        /// </summary>
        protected bool m_FirstGetJackpotPoolFinished;
        private bool m_IsNeedJPCounter;

        /// <summary>
        /// These stay at 1 until OnStartGame replaces them with integer values from the server.
        /// </summary>
        private double m_MinBet = 1f;
        private double m_MaxBet = 1f;
        private double m_BaseRate = 1f;

        private void OnDestroy()
        {
            MainGameHostEx.s_Event_AfterStartGameRequest -= OnStartGame;
            SlotGDK.Instance.Event_ClickChangeBet -= OnChangeBet;

            m_InGameJPCtrl.Event_CustomJackpotPool -= OnShowJackpotPool;
            m_InGameJPCtrl.Event_PlayerGetJPAward -= OnPlayerGetAward;
            m_InGameJPCtrl.Event_WhenJackpotPoolRecounter -= OnJackpotPoolRecounter;
        }

        private void Awake()
        {
            MainGameHostEx.s_Event_AfterStartGameRequest += OnStartGame;
            SlotGDK.Instance.Event_ClickChangeBet += OnChangeBet;

            m_InGameJPCtrl.Event_CustomJackpotPool += OnShowJackpotPool;
            m_InGameJPCtrl.Event_PlayerGetJPAward += OnPlayerGetAward;
            m_InGameJPCtrl.Event_WhenJackpotPoolRecounter += OnJackpotPoolRecounter;
        }

        private void CheckJPStatus()
        {
            m_IsNeedJPCounter = SlotGameEx.SlotGameDataEx.s_dTotalBetValue >= m_MinBet;

            if (m_IsNeedJPCounter)
            {
                // Example: a pool of 1,000,000, max_bet 100 and a total bet of 50 give Rate 0.5, a
                // target of 500,000 and a shown base of 375,000. A max_bet of 0 makes the double
                // division give infinity or NaN instead of throwing.
                double Rate = SlotGameEx.SlotGameDataEx.s_dTotalBetValue / m_MaxBet;

                m_TargetValue = m_JackpotPoolValue * Rate;
                m_InGameJPItem.SetBase(SetFakeBaseAward(m_TargetValue));
                m_InGameJPItem.SetAward(m_TargetValue, true);
            }
            else
            {
                // Example: a total bet of 10 with base_rate 500 gives 5,000 as both base and
                // award, without counting.
                m_TargetValue = SlotGameEx.SlotGameDataEx.s_dTotalBetValue * m_BaseRate;

                m_InGameJPItem.SetBase(m_TargetValue);
                m_InGameJPItem.SetAward(m_TargetValue, false);
            }
        }

        /// <summary>
        /// 顯示ＪＰ基底值
        /// </summary>
        protected double SetFakeBaseAward(double JackpotPool)
        {
            // The base is 75% of the target, so the shown base sits below the target.
            return JackpotPool * 0.75f;
        }

        private void OnStartGame(EventArgs Args)
        {
            SlotGameEx.StartGameExArgs ReposeArgs = Args as SlotGameEx.StartGameExArgs;

            m_MinBet = ReposeArgs.ExtraInfo.ToInt("min_bet");
            m_MaxBet = ReposeArgs.ExtraInfo.ToInt("max_bet");
            m_BaseRate = ReposeArgs.ExtraInfo.ToInt("base_rate");

            CheckJPStatus();
        }

        /// <summary>
        /// 顯示JP Pool
        /// </summary>
        /// <param name="ItemIndex"></param>
        /// <param name="PoolItem"></param>
        /// <param name="ServerPool"></param>
        private void OnShowJackpotPool(int ItemIndex, InGameJackpotPoolItem PoolItem, double ServerPool, float CounterTime)
        {
            m_InGameJPItem.SetCounterTime(CounterTime);

            // The latest pool is kept so CheckJPStatus can rescale it when the bet changes.
            m_JackpotPoolValue = ServerPool;

            if (m_IsNeedJPCounter)
            {
                m_TargetValue = ServerPool * (SlotGameEx.SlotGameDataEx.s_dTotalBetValue / m_MaxBet);
                if (!m_FirstGetJackpotPoolFinished)
                {
                    m_InGameJPItem.SetBase(SetFakeBaseAward(m_TargetValue));
                }

                // When GetJPAwardStatus is true for this item, the new target is only stored
                // through SetAwardOnlySave. Otherwise the base is pulled down if the target fell
                // below the item's JackpotTargetPool, and then the award is set with counting.
                if (!m_InGameJPCtrl.GetJPAwardStatus(ItemIndex))
                {
                    if (m_TargetValue < m_InGameJPItem.JackpotTargetPool)
                    {
                        m_InGameJPItem.SetBase(SetFakeBaseAward(m_TargetValue));
                    }
                    m_InGameJPItem.SetAward(m_TargetValue, true);
                }
                else
                {
                    m_InGameJPItem.SetAwardOnlySave(m_TargetValue);
                }

                m_FirstGetJackpotPoolFinished = true;
            }
            else
            {
                // Without counting, the base reuses the last bet-based target from CheckJPStatus;
                // ServerPool does not enter it.
                m_InGameJPItem.SetBase(m_TargetValue);
                m_FirstGetJackpotPoolFinished = false;

                if (!m_InGameJPCtrl.GetJPAwardStatus(ItemIndex))
                {
                    m_InGameJPItem.SetAward(m_TargetValue, false);
                }
                else
                {
                    m_InGameJPItem.SetAwardOnlySave(m_TargetValue);
                }
            }
        }

        private void OnChangeBet()
        {
            CheckJPStatus();
        }

        /// <summary>
        /// 頹敗者
        /// </summary>
        /// <param name="AwardIndex"></param>
        private void OnPlayerGetAward(int AwardIndex, double AwardValue)
        {
            for(int i = 0; i < 5; ++i)
            {
                // Hides every board from index 0 to 4 except the winning one.
                if(AwardIndex != i)
                {
                    m_InGameJPCtrl.HideJackpotPoolBaord(i);
                }
            }
        }

        private void OnJackpotPoolRecounter()
        {
            m_BetCtrl.ReverBetStatus();
            m_InGameJPItem.SetEnable();
        }
    }
}
