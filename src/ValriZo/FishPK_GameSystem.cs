/*
 * Handles the pkgame message channel for a two-seat PK match and turns server replies into player,
 * weapon and UI setup plus public events. Init must run first: it stores the player system,
 * registers one handler per incoming message, and creates the PK window when the lobby is in the
 * PK level. A join_table reply triggers init_game and update_player requests, and the init_game
 * reply sets the bet and builds the user and, if named, the opponent. remain_time tracks whether
 * the opponent has finished, which decides whether a later leave_table removes that opponent.
 * end_game either schedules the finish request or switches to observation.
 */
using System;
using UnityEngine;

namespace ValriZo
{
	public class FishPK_GameSystem : BaseSystem
	{
		/// 遊戲初始化完成;
		public System.Action<JSON> Event_InitGame;
		/// 當玩家更新;
		public System.Action<JSON> Event_UpdatePlayer;
		/// 遊戲倒數時間;
		public System.Action<JSON> Event_RemainTime;
		/// 可以提前結束本局遊戲(currek 與 maxk);
		public System.Action Event_CanEarlyStop;
		/// 對手離開;
		public System.Action Event_EmptyOpp;
		/// 監看開啟;
		public System.Action Event_Ob;
		/// 監看關閉;
		public System.Action Close_Ob;
		/// leave_table 離開遊戲(Server 端進來會蓋掉原功能);
		public System.Action<int> OnLeaveTableAction;
		/// 結束;
		public System.Action<int> Event_GameEnd;

		/// 關閉連線;
		public bool SOCKET_CLOSE_SERVER;

		/// <summary>
		/// Assigned in Init; the handlers that use it rely on Init having run.
		/// </summary>
		private PlayerSystem m_PlayerSystem;
		/// 押注金額;
		private int bet;
		/// 對手的玩家下注完畢;
		bool b_IsOppPlayerDone;

		public FishPK_GameSystem(GameClient gameClient) : base(gameClient, "pkgame")
		{
		}

		/// <summary>
		/// <para> 初始化 </para>
		/// </summary>
		public override void Init()
		{
			m_PlayerSystem = m_GameClient.getPlayerSystem();
			// Each incoming message name maps to one handler; the can_early_stop reply goes to
			// Early_stop, while the outgoing request is named early_stop.
			Register("join_table", onJoinPKTable);
			Register("init_game", onPK_InitGame);
			Register("update_player", onUpdate_PKplayer);
			Register("end_game", onPK_GameEnd);
			Register("remain_time", onUpdate_RemainTime);
			Register("can_early_stop", Early_stop);
			Register("leave_table", onLeave_table);
			Register("test", onPK_test);

			///建立UI介面;
			if (JallaNia.GameLogic_Lobby.Instance == null)
            {
				Debug.LogError("GameLogic_Lobby is NUll");
            }
			else if (JallaNia.GameLogic_Lobby.Instance.gameLevel != JallaNia.GameLogic_Lobby.GameLevel.pk)
            {
				Debug.LogError("GameLevel is not pk");
			}
			// The checks above only log; Init still completes, and the PK window is created only
			// when the lobby exists and is in the PK level.
			if (JallaNia.GameLogic_Lobby.Instance != null && 
				JallaNia.GameLogic_Lobby.Instance.gameLevel == JallaNia.GameLogic_Lobby.GameLevel.pk)
			{
				PKTournament.FHPKTourCtrl.Instance.CreatePKWindowHandler();
			}
		}

		#region -- send --

		/// <summary> join_table 代表加入任務; </summary>
		/// <param name="data"></param>
		private void onJoinPKTable(JSON data)
		{
			// The join reply's content is not read; it triggers init_game with a fixed EN language
			// and then update_player with an empty body, in that order.
			string SelectLanguage = "EN";
			JSON Data = new JSON();
			JSON Data2 = new JSON();

			Data["lang"] = SelectLanguage;
			Send("init_game", Data);
			Send("update_player", Data2);
		}

		/// <summary> init_game </summary>
		private void onPK_InitGame(JSON data)
		{
			// Subscribers see the raw message before the bet or any player is set up.
			if (Event_InitGame != null)
				Event_InitGame(data);

			// Read before PlayerData, which copies bet into each Player it builds; before any
			// init_game it is zero.
			bet = data.ToInt("bet");
			//玩家資料;
			JSON _player = data.ToJSON("player_data");
			double score = _player.ToDouble("score");

			Player _player_data = PlayerData(_player);
			GameClient.Instance.getGameSystem().PKGameInfoData(_player_data.seat);

			JallaNia.WeaponManager.Instance.InitToEnablePlayersActions();
			JallaNia.MainGameHandler.Instance.InitAfterEnterGame();
			JallaNia.PlayerUIManager.Instance.InitPlayerUI(_player_data.seat);

			// Existing players are cleared first; the user is then created, joined to the UI and
			// weapons with weapon UI 0, and given the score as displayed money.
			this.m_PlayerSystem.removeAllPlayer();
			GameClient.Instance.getFishSystem().FishScriptRequest();
			GameClient.Instance.getPlayerSystem().createPlayer(_player_data.seat);
			JallaNia.PlayerUIManager.Instance.PKPlayerJoin(_player_data);
			JallaNia.WeaponManager.Instance.PlayerJoin(_player_data.seat);
			JallaNia.WeaponManager.Instance.ChangeWeaponUI(_player_data.seat, 0, false, false, false);
			JallaNia.PlayerUIManager.Instance.UpdateUIPlayerMoney(_player_data.seat, score, false);

			//對手資料;
			Player _opp_data = new Player();

			JSON Opp_data = data.ToJSON("opp_data");
			// The opponent exists only when opp_data carries a name key; otherwise Event_EmptyOpp
			// fires and no opponent is created.
			if (Opp_data.fields.ContainsKey("name"))
			{
				int Bullets = Opp_data.ToInt("bullets");;
				_opp_data = PlayerData(Opp_data);

				GameClient.Instance.getPlayerSystem().createPlayer(_opp_data.seat);
				JallaNia.PlayerUIManager.Instance.PKPlayerJoin(_opp_data);
				int OnLine = Opp_data.ToInt("online");
				// An offline opponent (online 0) is created and then passed to onLeave_table,
				// which removes it again unless it was already marked done; Event_UpdatePlayer
				// fires either way.
				if (OnLine != 0) 
				{
					JallaNia.WeaponManager.Instance.PlayerJoin(_opp_data.seat);
					JallaNia.WeaponManager.Instance.ChangeWeaponUI(_opp_data.seat, 0, false, false, false); 
				}
				else
                {
					onLeave_table(Opp_data);
				}
				if (Event_UpdatePlayer != null)
					Event_UpdatePlayer(Opp_data);
			}
			else
			{
				if (Event_EmptyOpp != null)
					Event_EmptyOpp();
			}

		}

		/// <summary>
		/// <para> 玩家數據 </para>
		/// </summary>
		private Player PlayerData(JSON data)
        {
			Player _player = new Player();
			//武器;
			_player.weapon = data.ToInt("seat");
			_player.seat = data.ToInt("seat");
			_player.bet_value = bet;
			_player.name = data.ToString("name");
			_player.country = data.ToString("country");
			_player.coin = data.ToDouble("score");
			//有串 FB 時的 ID;
			string type = data.ToString("third_party_type");
			// The third-party id is stored in one field chosen by type; any other type leaves all
			// three unset.
			if (type == "facebook")
				_player.FBID = data.ToString("third_party_id");
			else if (type == "twitter")
				_player.Twitter = data.ToString("third_party_id");
			else if (type == "wechat")
				_player.WeChat = data.ToString("third_party_id");

			return _player;
		}

		/// <summary> update_player </summary>
		private void onUpdate_PKplayer(JSON data)
		{
			// Updates for the user's own seat are ignored; only the other seat is created and
			// joined.
			int player_seat = data.ToInt("seat");
			//正常玩家，但我是玩家為什麼要做;
			if (player_seat == GameClient.Instance.getGameSystem().getMainPlayerSeat())
				return;

			Player Data_player = new Player();
			if (data != null)
			{
				Data_player = PlayerData(data);
				GameClient.Instance.getPlayerSystem().createPlayer(Data_player.seat);
				JallaNia.PlayerUIManager.Instance.PKPlayerJoin(Data_player);
				JallaNia.WeaponManager.Instance.PlayerJoin(Data_player.seat);
				JallaNia.WeaponManager.Instance.ChangeWeaponUI(Data_player.seat, 0, false, false, false);	

				if (Event_UpdatePlayer != null)
					Event_UpdatePlayer(data);
			}
		}

		/// <summary> 遊戲倒數時間 </summary>
		private void onUpdate_RemainTime(JSON data)
        {
			if (Event_RemainTime != null)
				Event_RemainTime(data);

			// The payload holds one object per seat under keys 0 and 1. A time of -1 on the seat
			// that is not the user's marks the opponent done; for example, with user seat 0,
			// {"1":{"time":-1}} sets the flag.
			JSON Player0 = data.ToJSON("0");
			JSON Player1 = data.ToJSON("1");
			int P0_Time = Player0.ToInt("time");
			int P1_Time = Player1.ToInt("time");
			if (m_GameClient.getGameSystem().getMainPlayerSeat() == 0)
            {
				if(P1_Time == -1)
				{
					// Nothing in this class sets the flag back to false.
					b_IsOppPlayerDone = true;
				}
			}
            else if (P0_Time == -1)
            {
				b_IsOppPlayerDone = true;
			}
		}

		/// <summary> end_game 遊戲結束 </summary>
		private void onPK_GameEnd(JSON data)
        {
			int _isOb = data.ToInt("ob");

			int Seat = m_GameClient.getGameSystem().getMainPlayerSeat();

			// Event_GameEnd fires first, with the user's seat, before the ob branch runs.
			if (Event_GameEnd != null)
				Event_GameEnd(GameClient.Instance.getGameSystem().getMainPlayerSeat());

			// An ob value of 0 ends the match: observation closes, SOCKET_CLOSE_SERVER is set, and
			// after 2.3 s, unaffected by time scale, the finish request goes out if the lobby is
			// still in the PK level. Any other value returns to the lobby and opens observation.
			if (_isOb == 0) 
			{
				if (Close_Ob != null)
					Close_Ob();
				SOCKET_CLOSE_SERVER = true;
				//判斷是否離開時間，如果沒有要在沒有網路後離開，再次離開的話因為會因為資料已經夠了，所以回傳空值時，就會有問題;
				DG.Tweening.DOVirtual.DelayedCall(2.3f, () => 
				{
					if (JallaNia.GameLogic_Lobby.Instance != null && JallaNia.GameLogic_Lobby.Instance.gameLevel == JallaNia.GameLogic_Lobby.GameLevel.pk)
					{
						PKTournament.FHPKTourCtrl.Instance.ReqCalledFinishGame(m_GameClient.getGameSystem().getMainPlayerSeat());
					}
				}, true);
			}
			else 
			{
				if (JallaNia.GameLogic_Lobby.Instance != null &&
					JallaNia.GameLogic_Lobby.Instance.gameLevel == JallaNia.GameLogic_Lobby.GameLevel.pk)
				{
					PKTournament.FHPKTourCtrl.Instance.ReqBackToLobby();
				}
				if (Event_Ob != null)
					Event_Ob();
			}
		}

		/// <summary> 傳送測試押注 </summary>
		public void SendTestPower(int power)
		{
			JSON Data = new JSON();
			Data["power"] = power;
			Send("test", Data);
		}

		/// <summary> 獨自結束關卡 </summary>
		private void Early_stop(JSON data)
        {
			// Only raises Event_CanEarlyStop; SendEarlyStop sends the stop itself.
			if (Event_CanEarlyStop != null)
				Event_CanEarlyStop();
        }

		/// <summary> early_stop 自己先獨自結束關卡(撐完最短時間後 ) </summary>
		public void SendEarlyStop()
        {
			JSON Data = new JSON();
			Send("early_stop", Data);

		}

		/// <summary> test(右下角按鈕 「0」) </summary>
		/// <param name="data"></param>
		private void onPK_test(JSON data)
        {
        }

		/// <summary> leave_table </summary>
		private void onLeave_table(JSON data)
        {
			int _seat = data.ToInt("seat");

			// Skill and weapon systems are always told about the leave; the callback, UI removal
			// and player removal happen only while the opponent is not marked done, so a finished
			// opponent stays on screen.
			m_GameClient.getSkillSystem().OnLeaveTable(_seat);
			JallaNia.WeaponManager.Instance.PlayerLeft(_seat);

            if (!b_IsOppPlayerDone)
            {
				if (OnLeaveTableAction != null)
					OnLeaveTableAction(_seat);

				JallaNia.PlayerUIManager.Instance.PlayerLeft(_seat); 
				
				m_PlayerSystem.removePlayer(_seat);
            }
			
        }
        #endregion

    }

}
