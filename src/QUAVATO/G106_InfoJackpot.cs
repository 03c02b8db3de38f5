/*
 * Shows jackpot pool values and bet text on a game info page. Showing the page sets each pool
 * item's counter time and starts a coroutine. That coroutine fills in the bet texts, hooks the
 * extra controller's award event, and copies local pool values every frame until a server award
 * arrives. Hiding the page unhooks that event. Destroying the object also stops the coroutine and
 * drops the page hooks.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

namespace QUAVATO
{
	/// <summary>
	/// Game info jackpot page.
	/// </summary>
	public class G106_InfoJackpot : MonoBehaviour
	{
		#region  Unity inspector serialize
		/// <summary> Target info page that set at inspector. </summary>
		[SerializeField]
		UGUI_GameInfoPage m_TargetInfoPage = null;

		/// <summary> Jackpot controller. </summary>
		[SerializeField]
		InGameJackpotPoolsCtrl m_InGameJPCtrl = null;

		/// <summary> Extra jackpot controller. </summary>
		[SerializeField]
		G106_InGameJackpotCtrl m_InGameExtraJPCtrl = null;

		/// <summary> Jackpot pool item array. </summary>
		[SerializeField]
		InGameJackpotPoolItem[] m_JackpotPoolAry = { };

		/// <summary> Bet text array. </summary>
		[SerializeField]
		Text[] m_BetTextAry = { };
		#endregion

		#region private
		/// <summary> Wait for end of frame. </summary>
		WaitForEndOfFrame m_WaitForEndOfFrame = new WaitForEndOfFrame();

		/// <summary> Jackpot pool length. </summary>
		int m_PoolLength;

		/// <summary> Whether receive Server Jackpot pool award infomation items. </summary>
		bool m_IsGetServerJackpot;

		/// <summary>
		/// Handle of the running WaitForCounterInit, kept so OnDestroy can stop it.
		/// </summary>
		Coroutine m_WaitForCounterInitCoroutine = null;
		#endregion

		#region Unity function
		private void Awake()
		{
			m_TargetInfoPage.Event_ShowPage += new Action(OnShowPage);
			m_TargetInfoPage.Event_HidePage += new Action(OnHidePage);

			// Both per-pool loops use this cached count, and the value array from m_InGameJPCtrl
			// is read with the same index, so it must hold at least this many entries.
			m_PoolLength = m_JackpotPoolAry.Length;
		}
		private void OnDestroy()
		{
			if (m_WaitForCounterInitCoroutine != null)
			{
				StopCoroutine(m_WaitForCounterInitCoroutine);
				m_WaitForCounterInitCoroutine = null;
			}

			m_InGameExtraJPCtrl.Event_ShowInfoJPAward -= new Action<int, double, bool>(OnGetJackpotPool);
			m_TargetInfoPage.Event_ShowPage -= new Action(OnShowPage);
			m_TargetInfoPage.Event_HidePage -= new Action(OnHidePage);
		}
		#endregion

		#region private function
		IEnumerator WaitForCounterInit()
		{
			#region Bet multiple
			string s = string.Empty;
			string betstr = m_InGameExtraJPCtrl.MinBet.ToString("N0");
			for (int i = 0; i < m_BetTextAry.Length; i++)
			{
				s = m_BetTextAry[i].text;
				// Each text's current content serves as the format string, with {0} taking the
				// minimum bet with thousands separators, e.g. 5000 becomes "5,000".
				m_BetTextAry[i].text = string.Format(s, betstr);
			}
			#endregion

			#region Wait For initial counter
			// Assignment rather than += replaces any handler already on the event.
			m_InGameExtraJPCtrl.Event_ShowInfoJPAward = new Action<int, double, bool>(OnGetJackpotPool);

			yield return m_WaitForEndOfFrame;

			// Each frame without a server award, the local controller's values are shown without
			// animation; OnGetJackpotPool sets the flag that ends this loop.
			while (m_IsGetServerJackpot == false)
			{
				double[] aryTempAwards = m_InGameJPCtrl.GetJackpotPoolValueAry();
				for (int i = 0; i < m_PoolLength; i++)
				{
					m_JackpotPoolAry[i].SetAward(aryTempAwards[i], false);
				}

				yield return m_WaitForEndOfFrame;
			}
			#endregion
		}
		#endregion

		#region Custom event
		private void OnShowPage()
		{
			m_IsGetServerJackpot = false;

			for (int i = 0; i < m_PoolLength; i++)
			{
				// Every pool gets the controller's current total counter time.
				m_JackpotPoolAry[i].SetCounterTime((m_InGameJPCtrl.NowCounterTotalTime));
			}
			m_WaitForCounterInitCoroutine = StartCoroutine(WaitForCounterInit());
		}
		private void OnHidePage()
		{
			m_InGameExtraJPCtrl.Event_ShowInfoJPAward -= new Action<int, double, bool>(OnGetJackpotPool);
		}
		private void OnGetJackpotPool(int JPIndex, double JPAward, bool IsAnima)
		{
			m_IsGetServerJackpot = true;
			// JPIndex must be a valid index into m_JackpotPoolAry.
			m_JackpotPoolAry[JPIndex].SetAward(JPAward, IsAnima);
		}
		#endregion
	}
}
