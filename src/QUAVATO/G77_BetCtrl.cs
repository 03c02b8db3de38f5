/*
 * Lights bats and jackpot boards by bet threshold. The start-game reply gives four "gold_sym"
 * thresholds, and index i is on when the current bet is at least m_BetLineAry[i]. The start
 * request sets the lights directly through StartGame, while bet changes use the animated OpenLight
 * and CloseLight.
 */
using UnityEngine;

namespace QUAVATO
{
	public class G77_BetCtrl : MonoBehaviour
	{
		[SerializeField] private G77_BatsCtrl m_BatsCtrl;
		[SerializeField] private InGameJackpotPoolsCtrl m_JackpotCtrl;

		private double[] m_BetLineAry;

		private void Awake()
		{
			Init();
		}

		private void OnDestroy()
		{
			MainGameHostEx.s_Event_AfterStartGameRequest -= OnStartGameRequest;
			SlotGDK.Instance.Event_ClickChangeBet -= OnChangeBet;
		}

		public void Init()
		{
			MainGameHostEx.s_Event_AfterStartGameRequest += OnStartGameRequest;
			SlotGDK.Instance.Event_ClickChangeBet += OnChangeBet;
		}

		public double[] GetBetLineAry()
		{
			return m_BetLineAry;
		}

		/// <summary>
		/// Re-applies the current bet through the animated bet-change path.
		/// </summary>
		public void ReverBetStatus()
		{
			OnChangeBet();
		}

		private void OnStartGameRequest(System.EventArgs Args)
		{
			SlotGameEx.StartGameExArgs tArgs = Args as SlotGameEx.StartGameExArgs;
			// Thresholds come from the start-game reply; until it arrives OnChangeBet has none to
			// compare and leaves the lights to this first setting.
			m_BetLineAry = tArgs.ExtraInfo.ToArray<double>("gold_sym");

			double tBetValue = SlotGameEx.SlotGameDataEx.s_dBetValue;

			// For example, with thresholds 1, 5, 10 and 50 and a bet of 10, indexes 0 to 2 light
			// and index 3 stays off.
			for (int i = 3; i >= 0; i--)
			{
				bool IsLight = tBetValue >= m_BetLineAry[i];
				m_BatsCtrl.StartGame(i, IsLight);
				
				if (IsLight)
				{
					m_JackpotCtrl.ShowJackpotPoolBaord(i);
				}
				else
				{
					m_JackpotCtrl.HideJackpotPoolBaord(i);
				}
			}
		}

		private void OnChangeBet()
		{
			if (m_BetLineAry == null)
			{
				return;
			}

			double tBetValue = SlotGameEx.SlotGameDataEx.s_dBetValue;
			for (int i = 3; i >= 0; i--)
			{
				if (tBetValue >= m_BetLineAry[i])
				{
					m_BatsCtrl.OpenLight(i);
					m_JackpotCtrl.ShowJackpotPoolBaord(i);
				}
				else
				{
					m_BatsCtrl.CloseLight(i);
					m_JackpotCtrl.HideJackpotPoolBaord(i);
				}
			}
		}
	}
}
