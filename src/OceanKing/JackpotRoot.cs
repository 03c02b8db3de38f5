/*
 * Drives the jackpot UI from ArkSystem_Handler events. Pool updates set the qualifying bet and a
 * target prize. Two coroutines, each waking every 0.05 s, raise the displayed prize toward that
 * target and write it to the label, so the number climbs instead of jumping. The qualifying-bet
 * hint is shown when the player's bet is checked against the qualifying bet, and win messages open
 * the win window. Clicking toggles the winner list and requests its data; clicking a winner
 * requests that user's display. Only one request of each kind is in flight at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace OceanKing
{
	public class JackpotRoot : MonoBehaviour
	{
		public GameObject m_JackpotPool;
		public JackpotWinnerList m_JackpotWinnerList;
		public UILabel m_PrizePoolLabel;
		public GameObject m_LoadingObj;
		public JackpotWinWindow m_JpWinWindow;
		public JackpotBetHint m_QualifyingBetHint;

		private ArkSystem_Handler m_ArkSystem_Handler;
		/// <summary>
		/// Stays -1 until a pool update with a positive prize arrives. CheckQualifyBet does nothing
		/// while it is not above zero.
		/// </summary>
		private int m_iQualifyingBet = -1;
		/// <summary>
		/// Seconds over which the displayed prize closes its gap to the target, extended by
		/// ArgsCtrl's m_fJPDelayTime.
		/// </summary>
		private float m_fBtwnDuration = 20f;
		private bool m_bIsWaitRequested = false;
		private bool m_bIsSetUpOnWinnerItemClick = false;
		private bool m_bIsWaitPersonRequested = false;
		private bool m_bIsHintQualifyBet = false;
		private bool m_bIsMatchQualifyBet = false;
		private double m_dJpPrize = 0;
		/// <summary>
		/// The value shown on the label. It trails m_dJpPrize.
		/// </summary>
		private double m_dClientShowPrize = 0;
		/// <summary>
		/// Increase per second added to the displayed prize.
		/// </summary>
		private double m_dPrizeCountAdd = 0;
		private bool m_bHasJackpot = false;

		#region MonoBehaviorEventFunc
		void Awake()
		{
			m_JackpotPool.SetActive(false);
			m_JackpotWinnerList.SetActive(false);
			m_ArkSystem_Handler = ArkSystem_Handler.Instance;
		}

		void Start()
		{
			m_ArkSystem_Handler.ReceiveJackpotPoolUpdateCallbackEvent += ReceiveJackpotPoolUpdate;
			m_ArkSystem_Handler.ReceiveJackpotWinInfoCallbackEvent += ReceiveJackpotWin;
		}

		void OnDestroy()
		{
			if(m_ArkSystem_Handler != null)
			{
				m_ArkSystem_Handler.ReceiveJackpotPoolUpdateCallbackEvent -= ReceiveJackpotPoolUpdate;
				m_ArkSystem_Handler.ReceiveJackpotWinInfoCallbackEvent -= ReceiveJackpotWin;
			}
		}
		#endregion

		#region JP pool funtionality
		public void ReceiveJackpotPoolUpdate(JSON json)
		{
			double prize = json.ToDouble("prize");
			if(prize > 0)
			{
				m_iQualifyingBet = json.ToInt("jp_bet");

				// Prevents the rate division below from running with a zero or negative total
				// duration.
				if((m_fBtwnDuration + ArgsCtrl.Instance.m_fJPDelayTime) > 0)
				{
					if(!m_bHasJackpot)
					{
						m_bHasJackpot = true;
						m_dJpPrize = prize;
						// The first positive update starts the display at 90% of the prize. For
						// example, a prize of 1,000,000 shows 900,000. With 20 s and no delay, the
						// rate is 100,000 / 20 = 5,000 per second, or 250 per 0.05 s tick.
						m_dClientShowPrize = m_dJpPrize*0.9;
						m_JackpotPool.SetActive(true);

						StartCoroutine(UpdateJackpotPrize(0.05f));
						StartCoroutine(UpdateJackpotPrizeLabel(0.05f));
					}
					else
					{
						// A rising prize only moves the target, so the display keeps climbing. A
						// falling prize also resets the display to 90% of the new value.
						if(prize >= m_dJpPrize)
						{
							m_dJpPrize = prize;
						}
						else if(prize < m_dJpPrize)
						{
							m_dJpPrize = prize;
							m_dClientShowPrize = m_dJpPrize*0.9;
						}
					}
					// The rate is recomputed from the current gap on every update, so each message
					// rescales the climb to fill the full duration again.
					m_dPrizeCountAdd = (m_dJpPrize-m_dClientShowPrize)/(m_fBtwnDuration+ArgsCtrl.Instance.m_fJPDelayTime);
				}
			}
			else
			{
				// Clearing this flag is what ends both coroutine loops at their next wake-up.
				m_bHasJackpot = false;
				m_JackpotPool.SetActive(false);
				StopCoroutine(UpdateJackpotPrize(0.05f));
				StopCoroutine(UpdateJackpotPrizeLabel(0.05f));
			}
		}

		IEnumerator UpdateJackpotPrize(float _fDelayTime)
		{
			while(m_bHasJackpot)
			{
				yield return new WaitForSeconds(_fDelayTime);
				// If neither the target nor the rate is positive, the pool stops counting and is
				// hidden.
				if(m_dJpPrize > 0 || m_dPrizeCountAdd > 0)
				{
					m_dClientShowPrize += m_dPrizeCountAdd*_fDelayTime;
					// Clamped so the displayed prize never passes the target.
					if(m_dClientShowPrize > m_dJpPrize)
					{
						m_dClientShowPrize = m_dJpPrize;
					}
				}
				else
				{
					m_bHasJackpot = false;
					m_JackpotPool.SetActive(false);
				}
			}
		}

		IEnumerator UpdateJackpotPrizeLabel(float _fDelayTime)
		{
			while(m_bHasJackpot)
			{
				yield return new WaitForSeconds(_fDelayTime);
				if(m_dClientShowPrize > 0)
				{
					MultLang.SetLabel(m_PrizePoolLabel, string.Format("{0:n0}", m_dClientShowPrize));
				}
				else
				{
					m_bHasJackpot = false;
					m_JackpotPool.SetActive(false);
				}
			}
		}
		#endregion
		
		#region JP bet hint functionality
		/// <summary>
		/// Debounces bet changes: any number of changes within 0.1 s lead to one CheckQualifyBet
		/// call. It always returns 0.
		/// </summary>
		private int OnBetChange(int changeNumber)
		{
			if(!IsInvoking("CheckQualifyBet"))
			{
				Invoke("CheckQualifyBet", 0.1f);
			}
			return 0;
		}

		public void IntervalCheckQualifyBet(float interval)
		{
			StartCoroutine(CoCheckQualifyBet(interval));
		}

		IEnumerator CoCheckQualifyBet(float interval)
		{
			yield return new WaitForSeconds(interval);
			// Polls every frame until the hint has been shown once. After that, only OnBetChange
			// or direct calls refresh it.
			while(!m_bIsHintQualifyBet)
			{
				CheckQualifyBet();
				yield return new WaitForEndOfFrame();
			}
		}

		public void CheckQualifyBet()
		{
			if(m_iQualifyingBet > 0)
			{
				// A bet equal to the qualifying bet counts as a match; for example, qualifying 100
				// with a bet of 100 matches.
				bool bIsMatch = PlayerInfoManager.Instance.m_iPlayerBet >= m_iQualifyingBet ? true : false;
				ShowQualifyingBetHint(bIsMatch);
			}
		}

		private void ShowQualifyingBetHint(bool bIsMatch)
		{
			// SetHint runs only the first time or when the match result flips, so repeated checks
			// with the same result do not replay the sound.
			if(!m_bIsHintQualifyBet || m_bIsMatchQualifyBet != bIsMatch)
			{
				m_bIsHintQualifyBet = true;
				m_bIsMatchQualifyBet = bIsMatch;
				m_QualifyingBetHint.SetHint(m_bIsMatchQualifyBet);
			}
		}
		#endregion

		#region JP win info functionality
		public void ReceiveJackpotWin(JSON jsonData)
		{
			// Messages without a "win" field are ignored.
			if(jsonData.fields.ContainsKey("win"))
			{
				double winPrize = jsonData.ToDouble("win");
				m_JpWinWindow.Show(winPrize);
			}
		}
		#endregion

		#region JP winner list functionality
		private void RequestJackpotWinnerData()
		{
			// Allows one winner-list request at a time. The handler is subscribed only for that
			// request and removed when the reply arrives.
			if(m_bIsWaitRequested)
				return;
			
			m_ArkSystem_Handler.GetJackpotWinnerCallbackEvent += ReceivedJackpotWinnerData;
			m_ArkSystem_Handler.RequestJackpotWinner();
			m_bIsWaitRequested = true;
		}
		
		private void ReceivedJackpotWinnerData(JSON json)
		{
			m_ArkSystem_Handler.GetJackpotWinnerCallbackEvent -= ReceivedJackpotWinnerData;
			m_bIsWaitRequested = false;
			m_LoadingObj.SetActive(false);
			if(json != null)
			{
				m_JackpotWinnerList.SetUpData(json);
				// The click delegate is passed to the list only once, however many times data is
				// loaded.
				if(!m_bIsSetUpOnWinnerItemClick)
				{
					m_JackpotWinnerList.SetUpClickDelegate(OnWinnerItemClick);
					m_bIsSetUpOnWinnerItemClick = true;
				}
			}
		}
		
		private void OnWinnerItemClick(string strUserID)
		{
			// Allows one user lookup at a time. The flag is cleared and the handler removed when
			// the reply arrives.
			if(m_bIsWaitPersonRequested)
				return;
			
			m_bIsWaitPersonRequested = true;
			m_ArkSystem_Handler.GetUserDisplayCallbackEvent += ReceiveUserInfo;
			m_ArkSystem_Handler.SeneGetUserDisplay(strUserID);
		}
		
		private void ReceiveUserInfo(JSON jsonData)
		{
			m_bIsWaitPersonRequested = false;
			
			m_ArkSystem_Handler.GetUserDisplayCallbackEvent -= ReceiveUserInfo;
			Debug.Log("ReceiveUserInfo:" + jsonData.serialized);
			m_JackpotWinnerList.SetWinnerProfiler(jsonData);
		}
		#endregion
		
		/// <summary>
		/// Toggles the winner list and requests data only when the list is now visible.
		/// m_LoadingObj is activated on every click, and only ReceivedJackpotWinnerData deactivates
		/// it.
		/// </summary>
		public void OnClick()
		{
			m_JackpotWinnerList.SetActive(!m_JackpotWinnerList.gameObject.activeSelf);
			if(m_JackpotWinnerList.gameObject.activeSelf)
			{
				RequestJackpotWinnerData();
			}
			m_LoadingObj.SetActive(true);
		}
	}
}
