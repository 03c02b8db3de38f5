/*
 * Holds the joined table's state and drives table entry: onJoinTable stores the game id and seat
 * and requests game and player init, and onInitGame resets pending credits, reads the jackpot and
 * rank flags, sets up the view and asks FishSystem for the fish script. A leaving player is
 * removed from the skill, weapon, UI and player systems. Coin and gem changes wait in
 * m_CreditListQueue until RemoveMoneyFromList matches them to server results, with one side of
 * each change, model or UI, applied on queueing and the other on matching. Entries older than 60
 * seconds are applied and dropped. Test methods send debug values through the test command.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JallaNia;
namespace ValriZo
{
	/// <summary>
	/// Per-table state filled from join and init replies; BetType is an index into BetList that
	/// GetNextBetValue moves.
	/// </summary>
	public class Game
	{
		public string id;
		public string player_id;
		public int seat;

	    public string BGM;
		public int SceneID;
        public double jackpot;

        public bool Enable_JP;
        public bool Enable_Rank;

        public int BetType;

		public List<int> BetList = new List<int>();
        public int NextBet;
        public int NextLv;
        public int NextVIP;
	}
	/// <summary>
	/// One pending coin or gem change; time is the Time.time after which RemoveInvalidData treats
	/// the entry as stale.
	/// </summary>
	public class CreditInfo
	{
		public CreditType type;      

		public ItemType itemType;

		public double creditDiff;

		/// <summary>
		/// True when the UI already shows the change and the player model waits for confirmation;
		/// false for the reverse order.
		/// </summary>
		public bool isWithholding;

		public float time;
	}
	public class GameSystem : BaseSystem
	{
        private FishSystem m_FishSystem;
		private PlayerSystem m_PlayerSystem;
		private Game m_GameInfo;

        public Action<JSON> OnLevelUpAction;
        public Action OnGameInitAction;
        public Action OnJoinTableFail;
        public Action<JSON> OnUpdateMarquee;
        public Action<int> OnLeaveTableAction;
        public Action OnRookieRoomFinsihAction;
        public Action RookieRoomShowFinsihAction;
        public Action OnCreditListQueneRemove;
        /// <summary>
        /// Fetched once from Camera.main in InitGameInfo and reused.
        /// </summary>
        private Camera m_MainCamera;
        /// <summary>
        /// IsInitGame and IsJoinTable are false while the matching reply is being applied or after
        /// a failed join, and true once it completes.
        /// </summary>
        public bool IsInitGame = false;
        public bool IsJoinTable = false;

		/// <summary>
		/// Pending changes in the order they were queued; RemoveMoneyFromList removes the first
		/// match.
		/// </summary>
		public List<CreditInfo> m_CreditListQueue = new List<CreditInfo>();
        public List<CreditInfo> m_GemListQueue = new List<CreditInfo>();

        public GameSystem(GameClient gameClient):base(gameClient, "game")
		{
			m_GameInfo = new Game();
		}
		public override void OnDestroy()
        {
            OnLevelUpAction = null;
            OnGameInitAction = null;
            OnJoinTableFail = null;
            OnUpdateMarquee = null;
            OnLeaveTableAction = null;
			// Pending credits are discarded without being applied to either the model or the UI.
			m_CreditListQueue.Clear();
            m_GemListQueue.Clear();
        }

        public override void Init()
        {
            // Sibling systems are fetched in Init, so they must already exist on the client by
            // then.
            m_FishSystem = m_GameClient.getFishSystem();
            m_PlayerSystem = m_GameClient.getPlayerSystem();

			// 加入/退出桌次
			Register("join_table", onJoinTable);
            Register("leave_table", onLeaveTable);
			// 初始化/更新桌次
			Register("init_game", onInitGame);
			Register("update_game", onUpdateGame);
            Register("marquee", onMarquee);
            Register("test", onTest);

            Register("hurray_sale", OnAchievementReward);
            Register("rookie_finish", OnRookieRoomFinsih);
		}

		public Game GameInfo()
		{
			return m_GameInfo;
		}

		public string TableID()
		{
			// Returns "default" only when there is no game info; before a join the id itself can
			// still be null.
			if (m_GameInfo == null)
			{
				return "default";
			}

			return m_GameInfo.id;
		}

		public int getMainPlayerSeat()
		{
			return m_GameInfo.seat;
		}

		public Player getPlayer(int seat)
		{
			return m_PlayerSystem.getPlayer(seat);
		}

		public Player getMainPlayer()
		{
			return m_PlayerSystem.getPlayer(m_GameInfo.seat);
		}

		public Dictionary<int, object> getAllPlayer()
		{
			return m_PlayerSystem.getAllPlayer();
		}

		public void onJoinTable(JSON data)
		{
			Global.DebugLog("GameSystem onJoinTable:" + data.serialized);
            IsJoinTable = false;
            string game_id = data.ToString("game_id");
            // A null or empty game_id counts as failure: IsJoinTable stays false, OnJoinTableFail
            // fires and no init requests are sent.
            if (game_id == null || game_id == string.Empty)
            {
                Debug.LogError("GameSystem onJoinTable fail:" + data.serialized);
                if (OnJoinTableFail != null)
                {
                    OnJoinTableFail();
                }
                return;
            }

            int seat = data.ToInt("seat");
            m_GameInfo.id = game_id;
            m_GameInfo.seat = seat;
            IsJoinTable = true;
			sendInitGameRequest();      
			m_PlayerSystem.sendInitPlayerRequest();

			// Demo mode also sends a test grant of 200000000 coins and 0 gems.
			if (Global.Instance.Demo) 
			{
				sendTestRequest();
			}
		}

        public void onLeaveTable(JSON data)
        {
            // Seat cleanup runs in the skill, weapon and UI systems before the player record is
            // removed, and OnLeaveTableAction is raised last with the seat.
            int seat = data.ToInt("seat");
            m_GameClient.getSkillSystem().OnLeaveTable(seat);
            WeaponManager.Instance.PlayerLeft(seat);
            PlayerUIManager.Instance.PlayerLeft(seat);

            m_PlayerSystem.removePlayer(seat);

            if (OnLeaveTableAction != null)
            {
                OnLeaveTableAction(seat);
            }

            Global.DebugLog("GameSystem onLeaveTable:" + data.serialized);
        }

		public void sendInitGameRequest()
		{
            JSON request = new JSON();
            request["game_id"] = m_GameInfo.id;

            Send("init_game", request);
            Global.DebugLog("GameSystem sendInitGameRequest:" + request.serialized);
        }

		public void onInitGame(JSON data)
		{
			// IsInitGame is set true only at the end, so an exception while applying the reply
			// leaves it false.
			IsInitGame = false;
			Global.DebugLog("GameSystem onInitGame:" + data.serialized);

			// Credits queued before this init are dropped without being applied.
			m_CreditListQueue.Clear();

            m_GameInfo.jackpot = data.ToDouble("jp");
            m_GameInfo.Enable_JP = data.ToBoolean("jp_enable");
            m_GameInfo.Enable_Rank = data.ToBoolean("rank_enable");

            // Uses the seat stored by onJoinTable.
            InitGameInfo(m_GameInfo.seat);
            // The reply to this request spawns the table's current fish through
            // FishSystem.InitFishScript.
            m_FishSystem.FishScriptRequest();
            m_GameClient.GetAchievementFlag = false;

            // kingData is optional and reaches the skill system only when present.
            JSON kingData = data.ToJSON("kingData");
            if (kingData != null)
            {
                m_GameClient.getSkillSystem().KingSpiderSync(kingData);
            }
            IsInitGame = true;
		}

		public void InitGameInfo(int seat)
		{
            // 初始化玩家位置 (自己在左下，上下反轉)
			WeaponManager.Instance.InitToEnablePlayersActions();
            MainGameHandler.Instance.InitAfterEnterGame();
            PlayerUIManager.Instance.InitPlayerUI(seat);
			// Only seats 2 and 3 rotate the game root and the main camera's parent; other seats
			// keep the default orientation.
			if (seat == 2 || seat == 3)
			{
                MainGameHandler.Instance.transform.GetComponent<RectTransform>().localRotation = new Quaternion(0f, 0f, 180f, 0f);
                if (m_MainCamera == null)
                {
                    m_MainCamera = Camera.main;
                }
                m_MainCamera.transform.parent.localRotation = new Quaternion(0f, 0f, 180f, 0f);
			}

			// Existing player records are cleared before the skill system's join setup and the
			// OnGameInitAction callback.
			m_PlayerSystem.removeAllPlayer();
            m_GameClient.getSkillSystem().OnJoinTable();
            // 初始化介面
            if (OnGameInitAction != null)
            {
                OnGameInitAction();
            }
		}

		public void sendUpdateGameRequest()
		{
            JSON request = new JSON();
            request["game_id"] = m_GameInfo.id;

            Send("update_game", request);
            Global.DebugLog("GameSystem sendUpdateGameRequest:" + request.serialized);
        }

		public void onUpdateGame(JSON data)
		{
			Global.DebugLog("GameSystem onUpdateGame:" + data.serialized);
		}

		public void sendTestRequest()
		{
			JSON req = new JSON();
            req["coin"] = 200000000;
            req["gem"] = 0;
            Send("test", req);
        }

        public void sendPauseGameRequest()
        {
            JSON request = new JSON();
            // Asks the server for a pause of 3 minutes.
            request["minutes"] = 3;

            Send("pause_game", request);
            Global.DebugLog("GameSystem sendPauseGameRequest:" + request.serialized);
        }

		public void SendTestPower(int power)
		{
			JSON req = new JSON ();
			req ["power"] = power;
			Send ("test", req);
			Global.DebugLog ("GameSystem SendTestPower:" + req.serialized);
		}

		public void SendTestItemSum(string skill_no,string AddSum)
		{
			JSON req = new JSON();
			// int.Parse throws on non-numeric text, in which case nothing is sent.
			int ItemSum = int.Parse(AddSum);
			req ["skill_no"] = skill_no;
			req ["skill_change"] = ItemSum;
			Send ("test", req);
			Global.DebugLog ("GameSystem SendTestPower:" + req.serialized);
		}

		public void SendTestElectricCardSum(string electric_level,string AddSum)
		{
			JSON req = new JSON();
			int ItemSum = int.Parse(AddSum);
			req ["electric_level"] = electric_level;
			req ["electric_count"] = ItemSum;
			Send ("test", req);
			// After the test grant, the skill system sends its weapon card message.
			GameClient.Instance.getSkillSystem().SendWeaponCardMessage();
		}

		public void SendTestDrillCardSum(string drill_level,string AddSum)
		{
			JSON req = new JSON();
			int ItemSum = int.Parse(AddSum);
			req ["drill_level"] = drill_level;
			req ["drill_count"] = ItemSum;
			Send ("test", req);
			GameClient.Instance.getSkillSystem().SendWeaponCardMessage();
		}

		public void SendTestWeaponSkinTime(string weapon_skin,string weapon_skin_time)
		{
			JSON req = new JSON();
			// Both values are parsed before the request is built, so either one being non-numeric
			// stops the send.
			int time_Amount = int.Parse(weapon_skin_time);
			int weaponSkin_index = int.Parse(weapon_skin);
			req ["weapon_skin"] = weaponSkin_index;
			req ["weapon_skin_time"] = time_Amount;
			Send ("test", req);
		}

		public void SendResetRookie()
		{
			JSON req = new JSON();
			int noob_bool = 1;
			req ["reset_rookie"] = noob_bool;
			Send ("test", req);
		}

		public void SendResetInit()
		{
			JSON req = new JSON();
			req ["init"] = 1;
			Send ("test", req);
			Global.DebugLog ("GameSystem SendTestPower:" + req.serialized);
        }

		public void onTest(JSON data)
		{
			Global.DebugLog("GameSystem onTest:" + data.serialized);
        }

		public override void Update()
		{
		}

        public void onMarquee(JSON data)
        {
            Debug.LogError("onMarquee " + data.serialized);
            Global.DebugLog("GameSystem onMarquee:" + data.serialized);

            if (OnUpdateMarquee != null)
            {
                OnUpdateMarquee(data);
            }
        }

        /// <summary>
        /// Steps BetType by one and keeps it within 0..BetList.Count-1, e.g. with 4 bets and
        /// BetType 3, adding leaves it at 3; an empty BetList blocks increases but still allows
        /// decreasing to 0.
        /// </summary>
        public int GetNextBetValue(bool bAdd)
        {
            if (bAdd)
            {
                if (m_GameInfo.BetList.Count > m_GameInfo.BetType + 1)
                    m_GameInfo.BetType++;
            }
            else
            {
                if (m_GameInfo.BetType - 1 >= 0)
                    m_GameInfo.BetType--;
            }

            return m_GameInfo.BetType;
        }

		public void AddMoneyToList(double creditDiff = 0, bool IsWithholding = false, CreditType type = CreditType.None , double Severcredit = 0 , ItemType itemType = ItemType.Coin)
		{
            // A zero change is never queued or applied.
            if (creditDiff == 0)
                return;

			CreditInfo info = new CreditInfo ();
			info.type = type;
			info.itemType = itemType;
			info.creditDiff = creditDiff;
			info.isWithholding = IsWithholding;
            // Each entry expires 60 seconds after it is queued.
            info.time = Time.time + 60;

            m_CreditListQueue.Add(info);

			// Withheld changes update only the UI now and reach the model when matched, while
			// other changes update the model now and the UI when matched; gem amounts are
			// truncated to int.
			if (IsWithholding) {
				if (itemType == ItemType.Coin) {
					PlayerUIManager.Instance.UpdateUIPlayerMoney (getMainPlayerSeat (), creditDiff, false);
				} else if (itemType == ItemType.Gem) {
					PlayerUIManager.Instance.UpdateUIPlayerGem (getMainPlayerSeat (), (int)creditDiff, false);
				}
			} else {
				if (itemType == ItemType.Coin) {
					getMainPlayer ().coin += creditDiff;
				} else if (itemType == ItemType.Gem) {
					getMainPlayer ().gem += (int)creditDiff;
				}
			}
		}

		public void RemoveMoneyFromList(double creditDiff = 0,bool IsWithholding = false,CreditType type = CreditType.None,ItemType itemType = ItemType.Coin)
		{
			bool findItem = false;

			// Finds the first entry with the same item type and withholding flag. Shoot and
			// lockShoot match by type alone and only when withholding, and differing amounts
			// correct the UI, e.g. queued -100 against confirmed -80 gives +20. Other types need
			// an exact amount match.
			foreach (CreditInfo info in m_CreditListQueue)
			{
				if (info.itemType != itemType)
					continue;

				if (info.isWithholding != IsWithholding)
					continue;

				if (type == CreditType.shoot || type == CreditType.lockShoot) 
				{
					if (info.type != type)
						continue;

					if (!IsWithholding)
						continue;

					if (info.creditDiff != creditDiff)
					{
						PlayerUIManager.Instance.UpdateUIPlayerMoney(getMainPlayerSeat(), -(info.creditDiff - creditDiff), false);
					}

					// The list is changed inside foreach, and the break right after keeps the
					// enumeration from continuing.
					m_CreditListQueue.Remove(info);
					findItem = true;
					break;
				}
				else if (info.creditDiff == creditDiff)
				{
					m_CreditListQueue.Remove(info);
					findItem = true;
					break;
				}
			}

            // Stale entries are applied and dropped on every call, before the failure check.
            RemoveInvalidData(m_CreditListQueue);
            // An unmatched call logs an error only when entries remain and the lobby level is not
            // pk; the amount below is applied either way.
            if (findItem == false && m_CreditListQueue.Count > 0)
            {
                if (GameLogic_Lobby.Instance && GameLogic_Lobby.Instance.gameLevel != GameLogic_Lobby.GameLevel.pk)
                {
                    Debug.LogError("Remove CreditInfo Fail ");
                }
            }

			// Mirrors AddMoneyToList: withheld changes now reach the model, and other changes now
			// reach the UI.
			if (IsWithholding) 
			{
				if (itemType == ItemType.Coin)
				{
					getMainPlayer ().coin += creditDiff;
				}
				else if (itemType == ItemType.Gem)
				{
					getMainPlayer ().gem += (int)creditDiff;
				}
			} 
			else 
			{
				if (itemType == ItemType.Coin)
				{
					PlayerUIManager.Instance.UpdateUIPlayerMoney (getMainPlayerSeat (), creditDiff, true);
				}
				else if (itemType == ItemType.Gem)
				{
					PlayerUIManager.Instance.UpdateUIPlayerGem(getMainPlayerSeat(), (int)creditDiff, true);
				}
			}

			if (m_CreditListQueue.Count == 0) {
				if (getMainPlayer ().coin != PlayerUIManager.Instance.GetPlayerUICtrl (getMainPlayerSeat ()).GetUiMoney ()) {
				}
			}
		}

		/// <summary>
		/// Sets only the seat and raises OnGameInitAction, without the view and player setup that
		/// InitGameInfo performs.
		/// </summary>
		public void PKGameInfoData(int seat)
		{
			if(m_GameInfo == null)
			{
				m_GameInfo = new Game();
			}
			m_GameInfo.seat = seat; 

            if (OnGameInitAction != null)
            {
                OnGameInitAction();
            }
		}

        public void OnAchievementReward(JSON data)
        {
            string getTypeString = data.ToString("type");
            // int.Parse throws if type is not numeric text; types above 7 also fetch the
            // achievement sale data.
            int getType = int.Parse(getTypeString);
            if (getType > 7)
            {
                BuyCtrl.Instance.GetFishHunterAchievementSaleData();
            }

            // The flag is set for every type, and onInitGame clears it.
            GameClient.Instance.GetAchievementFlag = true;
        }

        public void OnRookieRoomFinsih(JSON data)
        {
            if (OnRookieRoomFinsihAction != null)
            {
                OnRookieRoomFinsihAction();
            }
        }

        public void RookieRoomShowFinsih()
        {
            if (RookieRoomShowFinsihAction != null)
            {
                RookieRoomShowFinsihAction();
            }
        }

        void RemoveInvalidData(List<CreditInfo> list)
        {
            // Walks backwards so removing entry i leaves the indices still to visit unchanged.
            // Each expired entry is applied to the side it has not reached yet: the model for
            // withheld entries, the UI for the others.
            for (int i = list.Count - 1; i >= 0; --i)
            {
                if (list[i].time < Time.time)
                {
                    Debug.LogError("Data stayed in list for more than 60 sec, remove ItemType:"+list[i].itemType + "Type:Credit:"+ list[i].creditDiff+ "time: " + list[i].time + " list[i].isWithholding " + list[i].isWithholding);

                    if (list[i].itemType == ItemType.Coin)
                    {
                        if (list[i].isWithholding)
                        {
                            getMainPlayer().coin += list[i].creditDiff;
                        }
                        else
                        {
                            PlayerUIManager.Instance.UpdateUIPlayerMoney(getMainPlayerSeat(), list[i].creditDiff, false);
                        }
                    }
                    else if (list[i].itemType == ItemType.Gem)
                    {
                        if (list[i].isWithholding)
                        {
                            getMainPlayer().gem += (int)list[i].creditDiff;
                        }
                        else
                        {
                            PlayerUIManager.Instance.UpdateUIPlayerGem(getMainPlayerSeat(), (int)list[i].creditDiff, false);
                        }
                    }
                    // Remove compares by reference, so this entry is the one dropped.
                    list.Remove(list[i]);

                }
            }
        }
	}
}
