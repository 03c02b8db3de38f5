/*
 * Displays the arena prize popup. SetData reads room, seat and rank from the server JSON, fills
 * the rank label and the coin, ticket and gem display, and turns on the effects for that rank.
 * Start pauses the lobby music and plays a rank sound half a second later, and OnDestroy resumes
 * the lobby music. Pressing collect sends the request to ArenaCtrl, and the reply starts the
 * lobby's coin animation with the new coin balance and closes the window two seconds later.
 */
using UnityEngine;

namespace Arena
{
	public class ArenaCollectPrizeWindow : PopUpMessageBaseData
	{
		[Header("【Object Reference】")]
		[Tooltip("排名")]
		public MultLangBehaviour	m_Rank;
		[Tooltip("獎勵")]
		public CurrencyDisplay		m_CurrencyDisplay;
		[Tooltip("金幣位置(噴金幣用)")]
		public Transform			m_CoinCreatorTrans;
		public AudioCtrlManager		m_AudioCtrlManager;

		//---------特效群---------
		[Space(10)]
		public GameObject			m_CoinFountainGO;		//噴泉特效
		public GameObject			m_FireworkGO;			//煙火
		public GameObject			m_BGRotationSpinGO;		//旋轉背光

		//---------內部使用---------
		private string		m_sRoomID;			//此次領獎ID
		private string		m_sSeatSN;			//座號
		private int			m_iRank;			//排名

		public override void SetData(JSON _jsonData)
		{
			m_sRoomID = _jsonData.ToString("room_id");
			m_sSeatSN = _jsonData.ToString("seat_sn");
			m_iRank = _jsonData.ToInt("rank");

			// In English, ranks 1 to 3 get ordinal suffixes. Any other rank, and every other
			// language, shows the plain number, so rank 4 shows "4".
			string rankValue = m_iRank.ToString();
			//檢查是否為英文狀態
			MultLang.LangType nowLangType = MultLang.NowLangType;
			if (nowLangType == MultLang.LangType.en)
			{
				if (m_iRank == 1)
				{
					rankValue = "1st";
				}
				else if (m_iRank == 2)
				{
					rankValue = "2nd";
				}
				else if (m_iRank == 3)
				{
					rankValue = "3rd";
				}
			}

			m_Rank.SetLabelStringFormat("Rank", rankValue);	//排名次
			ShowEffect(m_iRank);

			JSON jsPrize = _jsonData.ToJSON("prize");
			double coin = jsPrize.ToDouble("coin");				//幣
			double ticket = jsPrize.ToDouble("ticket");			//票
			double gem = jsPrize.ToDouble("gem");				//鑽

			m_CurrencyDisplay.SetDataAndUpdate(coin, ticket, gem);
		}

		void Start()
		{
			ArenaLobby.MonoRef.m_AudioCtrlManager.PauseMusic("arena_lobbybgm");
			Invoke("InvokePlayAudio", 0.5f);
		}

		void OnDestroy()
		{
			// Detaching here covers a window that is destroyed before the collect reply arrives.
			// Removing a handler that was never added does nothing.
			ArenaCtrl.s_ReceiveCollectArenaPrize -= CollectPrizeCallback;
			ArenaLobby.MonoRef.m_AudioCtrlManager.PlayMusic("arena_lobbybgm", true, true);
		}

		/// <summary>
		/// Rank 1 and rank 2 each have their own sound. Every other rank, including 0 from a
		/// missing field, gets the coin-win sound.
		/// </summary>
		void InvokePlayAudio()
		{
			if (m_iRank == 1)
			{
				m_AudioCtrlManager.PlaySound("PK_round10winner", true, true);
			}
			else if (m_iRank == 2)
			{
				m_AudioCtrlManager.PlaySound("arena_win2", true, false);
			}
			else
			{
				m_AudioCtrlManager.PlaySound("PK_wincoins", true, false);
			}
		}

		public void OnClickCollect()
		{
			// The handler is attached before the request is sent, so it is in place when the reply
			// comes back. The callback detaches it again, which keeps it to one use.
			ArenaCtrl.s_ReceiveCollectArenaPrize += CollectPrizeCallback;
			ArenaCtrl.s_monoRef.CollectPrize(m_sRoomID, m_sSeatSN);
		}

		public void CollectPrizeCallback(JSON _jsonData, JSON _extraData)
		{
			ArenaCtrl.s_ReceiveCollectArenaPrize -= CollectPrizeCallback;

			JSON jsonData = _jsonData.ToJSON("data");
			JSON user_status = jsonData.ToJSON("user_status");
			double Coins = user_status.ToDouble("coin");
			ArenaLobby.MonoRef.CreateCoinCollectAnima(m_CoinCreatorTrans.position, Coins);

			// The two-second delay lets the coin animation run before the window closes. The
			// lobby's top-bar coin update waits 1.5 seconds of its own.
			Invoke("CloseButton", 2.0f);
		}

		void CloseButton()
		{
			ClickXButton(null);
		}

		/// <summary> 特效部分 </summary>
		private void ShowEffect(int _rank)
		{
			// All three effects are switched off first, so only the set for this rank stays on.
			// Rank 1 gets all three, rank 2 gets the fountain and the backlight, and any other
			// rank gets only the backlight.
			m_FireworkGO.SetActive(false);
			m_CoinFountainGO.SetActive(false);
			m_BGRotationSpinGO.SetActive(false);

			if (_rank == 1)
			{
				m_FireworkGO.SetActive(true);
				m_CoinFountainGO.SetActive(true);
				m_BGRotationSpinGO.SetActive(true);
			}
			else if (_rank == 2)
			{
				m_CoinFountainGO.SetActive(true);
				m_BGRotationSpinGO.SetActive(true);
			}
			else
			{
				m_BGRotationSpinGO.SetActive(true);
			}
		}
	}
}
