/*
 * Scales jackpot pool displays by the player's total bet. OnStartGame reads min_bet, max_bet and
 * base_rate from the start-game extra info. From then on, a total bet at or above min bet shows
 * each pool as the server pool times bet divided by max bet, with an animated count. A lower bet
 * shows a static bet-times-base-rate value. Server values arrive through the pools controller's
 * custom-pool event and are cached per index, so a bet change can recompute every item, and a
 * fading tip appears whenever the bet crosses the min-bet threshold.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using QUAVATO.SlotGameEx;

namespace QUAVATO
{
    public class InGameJPQuotaAccPlusCtrl : MonoBehaviour
    {
        #region EVENT
        /// <summary>
        /// Raised with pool index, shown value and counter mode after each custom pool update that
        /// is not in an award state.
        /// </summary>
        public Action<int, double, bool> Event_ShowInfoJPAward;
        #endregion
        #region FIELD
        [SerializeField]
		protected InGameJackpotPoolsCtrl m_InGameJPCtrl;
		[SerializeField]
		protected InGameJackpotPoolItem[] m_JackpotItemAry;
		[Header("Jackpot Tip")]
		[SerializeField]
		protected CanvasGroup m_GetJpTipCanvasGroup;
		[SerializeField]
		protected CanvasGroup m_NoJpTipCanvasGroup;
		protected Text m_NoJPTipText;
		protected int m_JPItemAmount;
		protected bool m_IsStarted;

		protected double m_CurrentTotalBet;
		/// <summary>
		/// Filled only by OnStartGame; the code that reads it runs from OnStartGame itself or after
		/// m_IsStarted is set.
		/// </summary>
		protected int[] m_BaseRateAry;
		/// <summary>
		/// Last server pool per item index, sized to m_JackpotItemAry in Awake, so indices coming
		/// from the pools controller must stay below that length.
		/// </summary>
		protected double[] m_ServerPoolAry;
		protected double m_MinBet = 1;
        protected double m_MaxBet = 1;
        protected double m_TargetValue;
		protected bool m_FirstGetJackpotPoolFinished;
		/// <summary>
		/// True when the total bet is at least m_MinBet; chooses scaled animated values over static
		/// bet-times-base-rate values.
		/// </summary>
		protected bool m_IsNeedJPCounter = true;
		protected const string c_TweenTipKey = "InGameJPTipAlphaKey";
		protected const string c_DelayTipKey = "InGameJPTipDelayKey";

		[SerializeField]
		protected float m_TipExistTime = 2f;
		#endregion
		#region PROPERTY
		public double MinBet
		{
			get
			{
				return m_MinBet;
			}
		}
		#endregion
		#region UNITY_EVENT
		protected void Awake()
		{
			m_IsStarted = false;
			m_JPItemAmount = m_JackpotItemAry.Length;
			m_ServerPoolAry = new double[m_JPItemAmount];

			if(m_GetJpTipCanvasGroup != null)
			{
				m_GetJpTipCanvasGroup.alpha = 0f;
			}

			if(m_NoJpTipCanvasGroup != null)
			{
				m_NoJpTipCanvasGroup.alpha = 0f;
			}

			MainGameHostEx.s_Event_AfterStartGameRequest += OnStartGame;
            SlotGDK.Instance.Event_ClickChangeBet += OnChangeBet;
			m_InGameJPCtrl.Event_CustomJackpotPool += OnShowJackpotPool;
			m_InGameJPCtrl.Event_CustomJackpotPoolRecounter += OnRecounter;
        }

		protected void OnDestroy()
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
        #region METHOD
        protected void CheckShowTips()
		{
			// Equality binds looser than >=, so this compares the stored flag with the new bet
			// test; the flag is read before the next line overwrites it.
			bool IsNeedJPCounterChanged = m_IsNeedJPCounter != SlotGameDataEx.s_dTotalBetValue >= m_MinBet;
			m_IsNeedJPCounter = SlotGameDataEx.s_dTotalBetValue >= m_MinBet;
			CheckTipShow(IsNeedJPCounterChanged);
		}

		protected void CheckAllJackpotStatus()
        {
			CheckShowTips();
			// Example: bet 50 and max bet 500 give Rate 0.1, so a server pool of 100000 shows
			// 10000.
			double Rate = SlotGameDataEx.s_dTotalBetValue / m_MaxBet;
			for (int i = 0; i < m_JPItemAmount; i++)
			{
				CheckSingleJackPotStatus(i , Rate);
			}
		}

		protected void CheckSingleJackPotStatus( int JPIndex , double Rate)
		{
			if (m_IsNeedJPCounter)
			{
				m_TargetValue = Math.Floor(m_ServerPoolAry[JPIndex] * Rate );
				// The base is set again on each call, so a bet change restarts the count from the
				// value SetFakeBaseAward picks.
				m_JackpotItemAry[JPIndex].SetBase(SetFakeBaseAward(JPIndex , m_TargetValue));
				m_JackpotItemAry[JPIndex].SetAward(m_TargetValue, true);
			}
			else
			{
				// Below min bet the server pool is ignored: bet 50 with base rate 20 shows 1000,
				// set directly with no animation.
				m_TargetValue = Math.Floor(SlotGameDataEx.s_dTotalBetValue * m_BaseRateAry[JPIndex]);
				m_JackpotItemAry[JPIndex].SetBase(m_TargetValue);
				m_JackpotItemAry[JPIndex].SetAward(m_TargetValue, false);
			}
		}

		//收到中獎獎金
		public void ShowGetJackpot( int JPIndex , double Award)
		{
			m_InGameJPCtrl.PlayerGetJackpotAward(JPIndex , Award);
		}
		//顯示中獎獎項
		public void ShowGetJackpotWithCounter(int JPIndex, double Award)
		{
			if (m_IsNeedJPCounter)
			{
				// The 15 becomes that pool item's count-up time.
				m_InGameJPCtrl.PlayerGetJackpotAwardButNeedKeepCount(JPIndex, Award, 15f);
			}
		}
		//全部JP遊戲結束
		public void ShowJackpotWinComplete()
		{
			if (m_IsNeedJPCounter)
			{
				m_InGameJPCtrl.AllPoolCounter();
			}
		}

		/// <summary>
		/// Picks the value a count-up starts from. With bet 50, base rate 20 and pool 10000, Base
		/// is 1000 and Result is 9000. A displayed 9500 lies above 9000 and below 10000, so the
		/// count continues from it, while a displayed 5000 gives 9000. A pool of 0 gives Result 0,
		/// below Base, so Base is returned.
		/// </summary>
		protected double SetFakeBaseAward(int JPIndex , double JackpotPool)
		{
			double Base = SlotGameDataEx.s_dTotalBetValue * m_BaseRateAry[JPIndex];
			double Result = JackpotPool * 0.9f;
			//JP第二次跳出來時基底值會採用目前JP的值，當JP數值已經大於取得的真實值，會僅採用猜測與穩定值
			double CurJPValue = m_JackpotItemAry[JPIndex].GetCurrentNumber();
			if ( CurJPValue < JackpotPool && CurJPValue > Base && Result < CurJPValue)
			{
				return CurJPValue;
			}

			//當Jackpot是0(代表沒下注)的時候，會計時酷Jackpot計算出來的價格依舊比較大
			//造成當bet=0時依舊可以正常顯示數值
			if(Result < Base)
			{
				return Base;
			}
			return Result;
		}

		//玩家投入JP比例有變化直接顯示
		protected void CheckTipShow(bool NeedShow)
		{
			// Both tips use the same tween ids, so killing them first stops any fade-in or delayed
			// fade-out of the other tip before this one starts.
			if (m_IsNeedJPCounter && NeedShow)
			{
				DOTween.Kill(c_TweenTipKey);
				DOTween.Kill(c_DelayTipKey);
				if (m_NoJpTipCanvasGroup != null)
				{
					m_NoJpTipCanvasGroup.alpha = 0f;
				}

				if (m_GetJpTipCanvasGroup != null)
				{
					m_GetJpTipCanvasGroup.DOFade(1f, 0.25f).SetId(c_TweenTipKey).OnComplete(HideTip);
				}
			}
			else if(!m_IsNeedJPCounter && NeedShow)
			{
				DOTween.Kill(c_TweenTipKey);
				DOTween.Kill(c_DelayTipKey);
				if (m_GetJpTipCanvasGroup != null)
				{
					m_GetJpTipCanvasGroup.alpha = 0f;
				}

				if (m_NoJpTipCanvasGroup != null)
				{
					m_NoJpTipCanvasGroup.DOFade(1f, 0.25f).SetId(c_TweenTipKey).OnComplete(HideTip);
				}
			}
		}

		protected void HideTip()
		{
			// Only a tip that reached full alpha, within 0.999, gets the delayed fade-out; the
			// get-tip is checked first.
			if (m_GetJpTipCanvasGroup != null && m_GetJpTipCanvasGroup.alpha >= 0.999f)
			{
				m_GetJpTipCanvasGroup.DOFade(0f, 0.25f).SetId(c_DelayTipKey).SetDelay(m_TipExistTime);
			}

			else if (m_NoJpTipCanvasGroup != null && m_NoJpTipCanvasGroup.alpha >= 0.999f)
			{
				m_NoJpTipCanvasGroup.DOFade(0f, 0.25f).SetId(c_DelayTipKey).SetDelay(m_TipExistTime);
			}
		}

		//有變更投注額及底注取得
		protected void OnStartGame(EventArgs Args)
		{
			StartGameExArgs StartArgs = Args as StartGameExArgs;
			// Min and max bet are read as integers; max bet later divides the bet to get the pool
			// rate.
			m_MinBet = StartArgs.ExtraInfo.ToInt("min_bet");
			m_MaxBet = StartArgs.ExtraInfo.ToInt("max_bet");
			m_BaseRateAry = StartArgs.ExtraInfo.ToArray<int>("base_rate");
			if(m_NoJpTipCanvasGroup != null)
			{
				m_NoJPTipText = m_NoJpTipCanvasGroup.GetComponentInChildren<Text>();
				// The placeholder is replaced in the label text itself, so only the first call
				// finds it.
				m_NoJPTipText.text = m_NoJPTipText.text.Replace("{0}", m_MinBet.ToString("N0"));
			}

			// Set before CheckAllJackpotStatus, so CheckShowTips inside it sees no change; the
			// CheckTipShow(true) after it then shows the tip for the current state.
			m_IsNeedJPCounter = SlotGameDataEx.s_dTotalBetValue >= m_MinBet;
			m_CurrentTotalBet = SlotGameDataEx.s_dTotalBetValue;
			CheckAllJackpotStatus();
			CheckTipShow(true);
			// Set last: until now OnShowJackpotPool only caches server pools and OnChangeBet
			// ignores bet changes.
			m_IsStarted = true;
        }

		protected void OnChangeBet()
        {
			// Recomputes only on a real bet change after start, and closes open winner lists first.
			if (m_IsStarted && m_CurrentTotalBet != SlotGameDataEx.s_dTotalBetValue)
			{
				m_InGameJPCtrl.OnCloseClick();
				CheckAllJackpotStatus();
				m_CurrentTotalBet = SlotGameDataEx.s_dTotalBetValue;
			}
        }

		protected void OnShowJackpotPool(int ItemIndex , InGameJackpotPoolItem PoolItem , double ServerPool , float CounterTime )
		{
			PoolItem.SetCounterTime(CounterTime);
			// Cached before the start check, so OnStartGame can use pools that arrived earlier.
			m_ServerPoolAry[ItemIndex] = ServerPool;
			if (!m_IsStarted)
			{
				return;
			}

			if (m_IsNeedJPCounter)
			{
				m_TargetValue = Math.Floor(ServerPool * (SlotGameDataEx.s_dTotalBetValue / m_MaxBet));
				//第一次直接顯示數值，無第一次再做動畫
				if (!m_FirstGetJackpotPoolFinished)
				{
					PoolItem.SetBase(SetFakeBaseAward(ItemIndex,m_TargetValue));
				}

				//未得獎中
				if (!m_InGameJPCtrl.GetJPAwardStatus(ItemIndex))
				{
					//獎金有減少時，將數字直接做重數計動畫
					if (m_TargetValue < PoolItem.JackpotTargetPool)
					{
						PoolItem.SetBase(SetFakeBaseAward(ItemIndex,m_TargetValue));
					}
					PoolItem.SetAward(m_TargetValue, true);

					if (Event_ShowInfoJPAward != null)
					{
						Event_ShowInfoJPAward(ItemIndex, m_TargetValue , true);
					}
				}
				else
				{
					// While the pool is in an award state the new target is only stored; a later
					// recount animates to it.
					PoolItem.SetAwardOnlySave(m_TargetValue);
				}

				// The first-pass flag is set once the last item index has been handled.
				if( ItemIndex + 1 >= m_JPItemAmount)
				{
					m_FirstGetJackpotPoolFinished  = true;
				}
			}
			else
			{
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

		protected void OnRecounter( int ItemIndex , InGameJackpotPoolItem Item)
		{
			Item.HideJackpotAwardEffect();
			// A target of 0, such as the one saved right after a win, skips the recount and only
			// hides the effect.
			if (Item.JackpotTargetPool > 0.001f)
			{
				Item.SetBase(SetFakeBaseAward(ItemIndex, Item.JackpotTargetPool));
				Item.ReConuter();
			}
		}
        #endregion
    }
}
