/*
 * Turns the local player's weapon actions into server commands and applies the server's replies
 * for every seat. Each outgoing call builds a JSON payload keyed by WeaponData's short keys and
 * sends it under a WeaponSystemCmd name; Init registers a handler for each reply. A shot by the
 * main player books a pending debit with the game system right away, and the server's echo removes
 * that debit. For other seats, the echo replays the bullet and pre-deducts their displayed money.
 * Blast replies list killed fish, which pass through HitFishRequestCallback to FishDieEvent and
 * FishMaintainer; Init must run first because it sets m_GameSystem.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnitySteer2D.Behaviors;

namespace JallaNia
{
	/// <summary>
	/// Maps each payload field name to the short string key used in the JSON exchanged with the
	/// server. The values are wire keys, not defaults, so editing one changes what the server must
	/// send and read.
	/// </summary>
	class WeaponData
	{
		public string id = "1";
		public string seat = "2";
		public string credits = "3";
		public string x = "4";
		public string y = "5";
		public string fish_id = "6";
		public string fish_id_list = "7";
		public string fish_dead_dict = "8";
		public string bet = "9";
		public string odds = "10";
		public string coin = "11";
		public string gem = "12";
		public string item_dict = "13";
		public string addticket = "14";
		public string ticket = "15";
		public string king_status = "16";
		public string multiple = "17";
		public string nick_name = "18";
		public string third_party_type = "19";
		public string third_party_id = "20";
		public string pk_score = "21";
		public string pk_bullets = "22";
		public string Token_dict = "23";
		public string have_reward_item = "24";
		public string player_auto = "25";
		public string player_id = "26";
		public string bonus_fish_id_list = "27";
		public string bonus_fish_effect = "28"; //雷射2 effect ID
	}

	/// <summary>
	/// Command names used both to send weapon messages and, in Init, to register the handlers for
	/// the matching server replies.
	/// </summary>
	class WeaponSystemCmd
	{
		public string shoot = "w1";
		public string blast = "w2";
		public string lock_shoot = "w3";
		public string violent_shoot = "w4";
		public string thunder_shoot = "w5";
		public string player_auto = "w6";
		public string thunder2_shoot = "w7";
	}

	/// <summary>
	/// Register and Send come from the base class. m_GameSystem stays null until Init runs.
	/// </summary>
	public class WeaponSystem : ValriZo.BaseSystem 
	{
		private float NETWORK_TIMEOUT_WARNING = 1.0f;
		private int NETWORK_TIMEOUT_WARNING_TIMES = 10;
		
		private int SHOOT_TIMEOUT_ERROR = 10;
		private int SHOOT_TIMEOUT_WARNING = 3;
		
		private bool isNetworkWarning = false;
		private int m_iWarningTimes = 0;
		
		private bool isShootError = false;
		private bool isShootWarning = false;
		
		/// <summary>
		/// When true, onReGunInfo ignores the server's weapon list and hands the fixed list from
		/// CheatMode to WeaponListEvent instead.
		/// </summary>
		private bool m_Cheat = false;

		// Call by BulletFlyingController Player Attack FishGroup
		public Action<FishDieEventArgs> FishDieEvent;
		
		// Call by GameWindow_Betting Show Confirm Window
		public Action<int> BetUpgradeEvent;
		
		// Call by PopWindow_TreasureSale List All Weapons WindowID In Server Table
		public Action<JSON[]> WeaponListEvent;
		
		// Call by PopWindow_TreasureSale List All Unlock Themes
		public Action<JSON> ThemeUnlockEvent;
		
		public Action<float> NetworkBlockShootEvent;
		public Action NetworkErrorEvent;

		//their connor have lock someone target call this. 
		public Action<int, int> OtherThunderLock;
		/// <summary>
		/// Raised by GetPlayerAuto with a seat number and that seat's auto-shoot flag.
		/// </summary>
		public Action<int, bool> OtherIsAuto;

		WeaponData m_WeaponData = new WeaponData();
		WeaponSystemCmd m_WeaponSystemCmd = new WeaponSystemCmd();
		
		ValriZo.GameSystem m_GameSystem;

		Dictionary<string, float> m_TimeoutMap = new Dictionary<string, float>();
		Dictionary<string, float> m_UpdateTimeout = new Dictionary<string, float> ();
		
		public WeaponSystem(ValriZo.GameClient gameClient) 
			:base (gameClient, "weapon")
		{
			
		}

		/// <summary>
		/// Drops the subscribers of the events set to null below and empties both timeout maps.
		/// </summary>
		public override void OnDestroy()
		{
			FishDieEvent = null;
			BetUpgradeEvent = null;
			WeaponListEvent = null;
			ThemeUnlockEvent = null;
			NetworkBlockShootEvent = null;
			NetworkErrorEvent = null;

			m_TimeoutMap.Clear();
			m_UpdateTimeout.Clear();
		}
		
		public string RegisterName 
		{
			get 
            { 
                return this.GetType().Name; 
            } 
		}
		
		/// <summary>
		/// Binds each incoming command to its handler. The last three commands are plain strings
		/// that are not part of WeaponSystemCmd. m_GameSystem is cached here, so calling any send
		/// or handler that uses it before Init fails.
		/// </summary>
		public override void Init()
		{
			Register(m_WeaponSystemCmd.shoot, this.onShoot);
			Register(m_WeaponSystemCmd.blast, this.onBlast);
			Register(m_WeaponSystemCmd.lock_shoot, this.onLockShoot);
			Register(m_WeaponSystemCmd.violent_shoot, this.onViolentShoot);
			Register(m_WeaponSystemCmd.thunder_shoot, this.onThunderShoot);
			Register(m_WeaponSystemCmd.thunder2_shoot, this.onThunder2Shoot);
			Register(m_WeaponSystemCmd.player_auto, this.GetPlayerAuto);

			Register ("bet_upgrade", this.onBetUpgrade);
			Register ("weapon_info", this.onReGunInfo);
			Register ("theme_unlock", this.onThemeUnlock);

			m_GameSystem = m_GameClient.getGameSystem ();
		}

		/// <summary>
		/// Sends a seat's auto-shoot state; a reply under the same command arrives in
		/// GetPlayerAuto.
		/// </summary>
		public void SendPlayerAuto (int seat, bool IsAuto )
		{
			JSON data = new JSON ();
			data [m_WeaponData.seat] = seat;
			data [m_WeaponData.player_auto] = IsAuto;
			Send (m_WeaponSystemCmd.player_auto, data);
		}

		/// <summary>
		/// Reads the seat and auto flag from the message and forwards them to OtherIsAuto when it
		/// has a subscriber.
		/// </summary>
		public void GetPlayerAuto (JSON Data )
		{
			int Seat = Data.ToInt (m_WeaponData.seat );
			bool IsAuto = Data.ToBoolean (m_WeaponData.player_auto);
			if (OtherIsAuto != null) {
				OtherIsAuto(Seat , IsAuto );
			}
		}
		
		public void onThemeUnlock(JSON Data)
		{
			if (ThemeUnlockEvent != null)
				ThemeUnlockEvent(Data);
		}
		
		/// <summary>
		/// Sends a point-aimed shot, then books a debit of one bet for the main player at once, so
		/// the shown credit drops before the server answers. For example, a bet_value of 10 adds a
		/// -10 entry tagged CreditType.shoot, which onShoot later removes.
		/// </summary>
		public void Shoot( int x, int y, string id)
		{
			ValriZo.Player player = ValriZo.Global.Instance.GameClient().getGameSystem().getMainPlayer();
			int seat = player.seat;
			
			JSON data = new JSON();
			data[m_WeaponData.x] = x;
			data[m_WeaponData.y] = y;
			data[m_WeaponData.id] = id;
			data[m_WeaponData.seat] = seat;
			
			Send(m_WeaponSystemCmd.shoot, data);
			
			m_GameSystem.AddMoneyToList( -player.bet_value, true, ValriZo.CreditType.shoot );
		}

		/// <summary>
		/// Handles the server's echo of a point shot from any seat. The server's credits overwrite
		/// player.credit before the seat check; an unknown seat is ignored.
		/// </summary>
		public void onShoot( JSON data )
		{
			int x = data.ToInt (m_WeaponData.x);
			int y = data.ToInt (m_WeaponData.y);
			string id = data.ToString (m_WeaponData.id);
			int seat = data.ToInt (m_WeaponData.seat);
			double credit = data.ToDouble (m_WeaponData.credits);
			
			ValriZo.Player player = m_GameSystem.getPlayer (seat);
			
			if (player == null) {
				return;
			}
			
			player.credit = credit;
			int weapon = player.weapon;

			int bet = player.bet_value;
			// For another seat, the bullet is replayed at the sent coordinates with that player's
			// current weapon and bet, using target -1 because no fish is locked.
			if (seat != m_GameSystem.getMainPlayerSeat ()) {
				ReceiveShootRequestCallback (x, y, weapon, new string[] { id }, bet, seat, -1);

				//Avoid player's money is not enought by asyncism data
				if( PlayerUIManager.Instance.GetPlayerUICtrl(seat).GetUiMoney() >= bet )
				{
					PlayerUIManager.Instance.PreCountUIPlayerMoney(seat, -1 * player.bet_value);
				}
			} else {
				// For the main player the bullet is already flying. This removes the -bet entry
				// that Shoot added, so the amount and CreditType here must stay equal to those in
				// Shoot.
				m_GameSystem.RemoveMoneyFromList (-player.bet_value, true, ValriZo.CreditType.shoot);
			}
		}

		/// <summary>
		/// Works like Shoot but aims at a fish id instead of a point. The debit is tagged lockShoot
		/// so that onLockShoot can remove it.
		/// </summary>
		public void LockShoot(int fish_id, string id)
		{
			ValriZo.Player player = ValriZo.Global.Instance.GameClient().getGameSystem().getMainPlayer();
			int seat = player.seat;
			
			JSON data = new JSON();
			data[m_WeaponData.id] = id;
			data[m_WeaponData.seat] = seat;
			data[m_WeaponData.fish_id] = fish_id;
			
			Send(m_WeaponSystemCmd.lock_shoot, data);
			
			m_GameSystem.AddMoneyToList( -player.bet_value, true, ValriZo.CreditType.lockShoot );
		}

		/// <summary>
		/// Unlike onShoot, this copies nothing into player.credit, and it pre-deducts another
		/// seat's UI money without comparing it to that seat's displayed balance first.
		/// </summary>
		public void onLockShoot( JSON data )
		{
			int fish_id = data.ToInt (m_WeaponData.fish_id);
			string id = data.ToString (m_WeaponData.id);
			int seat = data.ToInt (m_WeaponData.seat);
			double credit = data.ToDouble (m_WeaponData.credits);
			
			ValriZo.Player player = m_GameSystem.getPlayer (seat);
			if (player == null) {
				return;
			}
			
			int weapon = player.weapon;
			
			int bet = player.bet_value;
			if (seat != m_GameSystem.getMainPlayerSeat ()) {
				// Other seats replay the bullet at zero coordinates, with the locked fish id as
				// the target.
				ReceiveShootRequestCallback (0, 0, weapon, new string[] { id }, bet, seat, fish_id);
				
				PlayerUIManager.Instance.PreCountUIPlayerMoney(seat, -1 * player.bet_value);
			} else {
				m_GameSystem.RemoveMoneyFromList (-player.bet_value, true, ValriZo.CreditType.lockShoot);
			}
		}
		/// <summary>
		/// Sends several bullet ids at one fish. The fish id is wrapped in a one-item fish_id_list.
		/// One lockShoot debit per bullet id is booked before sending; for example, three ids with
		/// a bet of 10 add three -10 entries.
		/// </summary>
		public void ThunderShoot(int fish_id, List<string> bulletID)
		{
			ValriZo.Player player = ValriZo.Global.Instance.GameClient().getGameSystem().getMainPlayer();
			int seat = player.seat;

			bool isAuto= WeaponManager.Instance.m_bAutoShootOn;
			
			JSON data = new JSON();
			List<string> list = new List<string>();
			list.Add(fish_id.ToString());
			data[m_WeaponData.id] = bulletID;
			data[m_WeaponData.seat] = seat;
			data[m_WeaponData.fish_id_list] = list;

			for( int i = 0; i < bulletID.Count; i++)
			{
				if (seat == m_GameSystem.getMainPlayerSeat ()) {
					m_GameSystem.AddMoneyToList( -player.bet_value, true, ValriZo.CreditType.lockShoot );
				}
			}
			
			Send(m_WeaponSystemCmd.thunder_shoot, data);
		}
		
		/// <summary>
		/// Removes or pre-deducts one bet for each returned bullet id, matching the per-bullet
		/// debits that ThunderShoot booked. For other seats, the first listed fish becomes their
		/// thunder target, so fish_id_list needs at least one entry that int.Parse accepts.
		/// </summary>
		public void onThunderShoot( JSON data )
		{

			string[] fish_id = data.ToArray<string> (m_WeaponData.fish_id_list);
			string[] id = data.ToArray<string> (m_WeaponData.id);
			int seat = data.ToInt (m_WeaponData.seat);
			double credit = data.ToDouble (m_WeaponData.credits);
			ValriZo.Player player = m_GameSystem.getPlayer (seat);
			if (player == null) {
				return;
			}
			
			int bet = player.bet_value;
			for (int i = 0; i < id.Length; i++) {
				if (seat != m_GameSystem.getMainPlayerSeat ()) {
					PlayerUIManager.Instance.PreCountUIPlayerMoney(seat, -1 * player.bet_value);
				} else {
					m_GameSystem.RemoveMoneyFromList (-player.bet_value, true, ValriZo.CreditType.lockShoot);
				}
			}
			if (seat != m_GameSystem.getMainPlayerSeat ()) {
				// Stores the target on WeaponManager before raising OtherThunderLock, so
				// subscribers can read it.
				WeaponManager.Instance.m_otherthundertarget = int.Parse(fish_id[0]);
				if(OtherThunderLock != null)
				{
					OtherThunderLock(seat , int.Parse(fish_id[0]));
				}
			}
		}

		/// <summary>
		/// Sends a burst of bullet ids at one fish id under violent_shoot. Unlike ThunderShoot, no
		/// debit is booked before sending.
		/// </summary>
		public void ViolentShoot(int fish_id, List<string> bulletID)
		{
			ValriZo.Player player = ValriZo.Global.Instance.GameClient().getGameSystem().getMainPlayer();
			int seat = player.seat;
			
			JSON data = new JSON();
			data[m_WeaponData.id] = bulletID;
			data[m_WeaponData.seat] = seat;
			data[m_WeaponData.fish_id] = fish_id;
			
			Send(m_WeaponSystemCmd.violent_shoot, data);
		}
		
		/// <summary>
		/// Charges one bet per bullet id in the same way as onThunderShoot. It then replays the
		/// whole burst for another seat as a violent shot at the fish id, passing the fixed bullet
		/// type 51002 instead of player.weapon.
		/// </summary>
		public void onViolentShoot(JSON data)
		{
			int fish_id = data.ToInt (m_WeaponData.fish_id);
			string[] id = data.ToArray<string>(m_WeaponData.id);
			int seat = data.ToInt (m_WeaponData.seat);
			double credit = data.ToDouble (m_WeaponData.credits);
			ValriZo.Player player = m_GameSystem.getPlayer (seat);
			if (player == null) {
				return;
			}
			
			int bet = player.bet_value;
			for (int i = 0; i < id.Length; i++) {
				
				if (seat != m_GameSystem.getMainPlayerSeat ()) {
					PlayerUIManager.Instance.PreCountUIPlayerMoney(seat, -1 * player.bet_value);
				} else {
					m_GameSystem.RemoveMoneyFromList (-player.bet_value, true, ValriZo.CreditType.lockShoot);
				}
			}
			if (seat != m_GameSystem.getMainPlayerSeat ()) {
				ReceiveShootRequestCallback (0, 0, 51002, id, bet, seat, fish_id, true);
			}
		}
		/// <summary>
		/// Same as ThunderShoot, but also sends the bonus fish ids under bonus_fish_id_list and
		/// uses the thunder2_shoot command.
		/// </summary>
		public void ThunderTwoShoot(int fish_id, List<string> bulletID , List<int> bonusFishID)
		{
			ValriZo.Player player = ValriZo.Global.Instance.GameClient().getGameSystem().getMainPlayer();
			int seat = player.seat;
			
			bool isAuto= WeaponManager.Instance.m_bAutoShootOn;
			
			JSON data = new JSON();
			List<string> list = new List<string>();
			list.Add(fish_id.ToString());
			data[m_WeaponData.id] = bulletID;
			data[m_WeaponData.seat] = seat;
			data[m_WeaponData.fish_id_list] = list;
			data [m_WeaponData.bonus_fish_id_list] = bonusFishID;
			
			for( int i = 0; i < bulletID.Count; i++)
			{
				if (seat == m_GameSystem.getMainPlayerSeat ()) {
					m_GameSystem.AddMoneyToList( -player.bet_value, true, ValriZo.CreditType.lockShoot );
				}
			}
			
			Send(m_WeaponSystemCmd.thunder2_shoot, data);
		}
		
		/// <summary>
		/// Mirrors onThunderShoot, except that the other seat's target is stored in
		/// m_iOtherThunderTwoTarget. The bonus list is not read.
		/// </summary>
		public void onThunder2Shoot( JSON data )
		{
			
			string[] fish_id = data.ToArray<string> (m_WeaponData.fish_id_list);
			string[] id = data.ToArray<string> (m_WeaponData.id);
			int seat = data.ToInt (m_WeaponData.seat);
			double credit = data.ToDouble (m_WeaponData.credits);
			ValriZo.Player player = m_GameSystem.getPlayer (seat);
			if (player == null) {
				return;
			}
			
			int bet = player.bet_value;
			for (int i = 0; i < id.Length; i++) {
				if (seat != m_GameSystem.getMainPlayerSeat ()) {
					PlayerUIManager.Instance.PreCountUIPlayerMoney(seat, -1 * player.bet_value);
				} else {
					m_GameSystem.RemoveMoneyFromList (-player.bet_value, true, ValriZo.CreditType.lockShoot);
				}
			}
			if (seat != m_GameSystem.getMainPlayerSeat ()) {
				WeaponManager.Instance.m_iOtherThunderTwoTarget = int.Parse(fish_id[0]);
				if(OtherThunderLock != null)
				{
					OtherThunderLock(seat , int.Parse(fish_id[0]));
				}
			}
		}
		/// <summary>
		/// Reports that a bullet hit the listed fish, always on behalf of the main player's seat;
		/// the result arrives in onBlast.
		/// </summary>
		public void Blast(string id, List<int> fishes)
		{
			int seat = m_GameSystem.getMainPlayerSeat ();

			JSON data = new JSON();
			data[m_WeaponData.id] = id;
			data[m_WeaponData.seat] = seat;
			data[m_WeaponData.fish_id_list] = fishes;
			
			Send(m_WeaponSystemCmd.blast, data);
		}
		
		/// <summary>
		/// Applies a hit result. The server's credits become the player's credit, and each
		/// fish_dead_dict entry becomes a DieFishData. Fish with no local Fish2D pay out at once;
		/// the others are handled by bonusFishEffect. Effect 0 drops items and books winnings now,
		/// while effect 1 waits for the electric-ball callback.
		/// </summary>
		public void onBlast( JSON data )
		{
			string strBulletID = data.ToString (m_WeaponData.id);
			int seat = data.ToInt (m_WeaponData.seat);
			int bet = data.ToInt (m_WeaponData.bet);
			double credits = data.ToDouble (m_WeaponData.credits);
			int ticket = data.ToInt (m_WeaponData.ticket);
			int totalAddTicket = 0;
            bool IsReward = data.ToBoolean(m_WeaponData.have_reward_item);
            int PlayerId = data.ToInt(m_WeaponData.player_id);
            JSON die = data.ToJSON (m_WeaponData.fish_dead_dict);

            int bonusFishEffect = data.ToInt(m_WeaponData.bonus_fish_effect);

			ValriZo.Player player = m_GameSystem.getPlayer (seat);
			if (player == null) {
				return;
			}
			
			player.credit = credits;

			// Only the main player's signal panel shows the server coin value.
			if (seat == m_GameSystem.getMainPlayerSeat () && PopWindow_Global.Instance != null) {
				PopWindow_Global.Instance.UISignalPanel.SetServerCoin(credits, 0);
			}

			List<ValriZo.DieFishData> vecFishInfo = new List<ValriZo.DieFishData> ();
			foreach (KeyValuePair<string, object> kvp in die.fields) {
				// Keys are server fish ids in decimal text; Convert.ToInt32 throws FormatException
				// on a non-numeric key.
				int sid = System.Convert.ToInt32(kvp.Key);
				int odds = 0;
				double coin = 0;
				int gem = 0;
				int addticket = 0;
				JSON itemDict = null;
				JSON TokenDict = null;
				
				JSON value = (JSON)kvp.Value;
				odds = value.ToInt (m_WeaponData.odds);
				coin = value.ToDouble (m_WeaponData.coin);
				gem = value.ToInt (m_WeaponData.gem);
				addticket = value.ToInt (m_WeaponData.addticket);
				itemDict = value.ToJSON(m_WeaponData.item_dict);
				TokenDict = value.ToJSON(m_WeaponData.Token_dict);
				
				ValriZo.DieFishData dieFishInfo = new ValriZo.DieFishData ();
				dieFishInfo.Sid = sid;
				dieFishInfo.Wins = coin;
				dieFishInfo.Odds = odds;
				dieFishInfo.Gem = gem;
				dieFishInfo.Ticket = addticket;
				totalAddTicket += addticket;
				
				// Items and tokens share one list, which is created only when at least one of the
				// two dictionaries is present.
				if(itemDict != null || TokenDict != null) {
					dieFishInfo.Item = new List<ValriZo.DieFishData.item>();
				}
				
				if(itemDict != null) {
					foreach (KeyValuePair<string, object> mapping in itemDict.fields) {
						int itemID = 0;
						int itemCount = 0;
						itemID = System.Convert.ToInt32(mapping.Key);
						// Counts pass through Convert.ToInt16, so each must lie within
						// -32768..32767 or an OverflowException is thrown.
						itemCount = System.Convert.ToInt16(mapping.Value);
						dieFishInfo.AddItem(itemID, itemCount);
					}
				}

				if (TokenDict != null) {
					foreach (KeyValuePair<string, object> mapping in TokenDict.fields) {
						int itemID = 0;
						int itemCount = 0;
						// Token keys are converted to Int32, the same as item keys.
						itemID = System.Convert.ToInt32(mapping.Key);
						itemCount = System.Convert.ToInt16(mapping.Value);
						dieFishInfo.AddItem(itemID, itemCount);
					}
				}
					
				vecFishInfo.Add (dieFishInfo);

				// The kill is recorded against this seat. When no Fish2D comes back, the win goes
				// straight to the seat's UI money and coin, and items drop with no fish position.
				Fish2D _Fish = FishMaintainer.Instance.SetFishKillPlayerByServerID (sid, seat);
                
				if ( _Fish == null) {
					

					PlayerUIManager.Instance.UpdateUIPlayerMoney (seat, dieFishInfo.Wins);
					m_GameSystem.getPlayer(seat).coin += dieFishInfo.Wins;

					// Drop item
					if (dieFishInfo.Item.Count > 0)
					{
						DropItemManager.Instance.DropItem(dieFishInfo, seat);
					}	
					continue;
				}  
				dieFishInfo.Pos = _Fish.transform.position;
                switch (bonusFishEffect)
                {
                    case 0:
                        {
                            // Drop item
                            if (dieFishInfo.Item.Count > 0)
                            {
                                DropItemManager.Instance.DropItem(dieFishInfo, seat);
                            }

                            // Winnings are booked only for the main player, and feature fish from
                            // IsCustomFeatureFish are skipped. The server credit total is passed
                            // along with the win.
                            if (seat == m_GameSystem.getMainPlayerSeat() && !IsCustomFeatureFish(_Fish))
                            {
                                m_GameSystem.AddMoneyToList(dieFishInfo.Wins, false, ValriZo.CreditType.None, credits);
                            }
                            break;
                        }
                    case 1:
                    {
                        // The lambda captures _Fish and dieFishInfo. If the Fish2D is destroyed
                        // before the callback runs, Unity's overloaded == makes _Fish == null
                        // true, so the fish is paid like an off-screen fish and is not reported to
                        // HitFishRequestCallback.
                        WeaponManager.Instance.ShootThunderTwoEletricBall(seat, dieFishInfo, ()=>
                        {
                            if (_Fish == null)
                            {
                                PlayerUIManager.Instance.UpdateUIPlayerMoney(seat, dieFishInfo.Wins);
                                m_GameSystem.getPlayer(seat).coin += dieFishInfo.Wins;

                                // Drop item
                                if (dieFishInfo.Item.Count > 0)
                                {
                                    DropItemManager.Instance.DropItem(dieFishInfo, seat);
                                }
                            }
                            else
                            {
                                // Drop item
                                if (dieFishInfo.Item.Count > 0)
                                {
                                    DropItemManager.Instance.DropItem(dieFishInfo, seat);
                                }

                                if (seat == m_GameSystem.getMainPlayerSeat() && !IsCustomFeatureFish(_Fish))
                                {
                                    m_GameSystem.AddMoneyToList(dieFishInfo.Wins, false, ValriZo.CreditType.None, credits);
                                }

                                HitFishRequestCallback(credits ,strBulletID, new List<ValriZo.DieFishData> { dieFishInfo }, bet, seat, IsReward, PlayerId);
                            }
                        });
                        break;
                    }
                }
             }
			// The server's ticket already includes this hit's additions; subtracting them stores
			// the value from before the award. For example, a ticket of 50 with 5 added stores 45.
			if (totalAddTicket > 0) {
				player.ticket = ticket - totalAddTicket;
			}
			// With effect 1, each fish is reported from its own callback, so the batch report runs
			// only for effect 0 or below.
			if (bonusFishEffect <= 0)
			{
			    HitFishRequestCallback(credits, strBulletID, vecFishInfo, bet, seat, IsReward, PlayerId);
			}
		}
		
		/// <summary>
		/// Asks the server for a bet upgrade with no payload; the answer arrives in onBetUpgrade.
		/// </summary>
		public void onPressBetUpgrade()
		{
			Send ("bet_upgrade", null);
		}
		
		/// <summary>
		/// On success, this stores the new gem count and looks up the new max bet level in the bet
		/// table. It books that level's RewardGold as a win for the main player, then raises
		/// BetUpgradeEvent with the level. A failed reply is only logged.
		/// </summary>
		public void onBetUpgrade(JSON data)
		{
			bool ok = data.ToBoolean ("ok");
			if( !ok )
			{
				Debug.Log ("Upgrade bet fail", Debug.PrintLevel.all);
				return;
			}
			int bet = data.ToInt ("bet_type_max");
			int gem = data.ToInt ("gem");
			ValriZo.Player player = m_GameSystem.getMainPlayer ();
			player.gem = gem;

			uint iKey = (uint)bet;
			int iAddCWin = EntityLibrary.TableManager.GetBetLevel (iKey).RewardGold;
			m_GameSystem.AddMoneyToList (iAddCWin, false, ValriZo.CreditType.None, 0);
			
			if (BetUpgradeEvent != null)
				BetUpgradeEvent (bet);
		}

		public void OnReceiveClubMessage(string Cmd, IEventClubMember Sender, System.EventArgs Args, Action<string,IEventClubMember,System.EventArgs> CallBack = null)
		{

		}

		// request gun info
		public void onGunInfo()
		{
			// Sends the main player's seat under weapon_info; the weapon list comes back in
			// onReGunInfo.
			ValriZo.Player player = ValriZo.Global.Instance.GameClient().getGameSystem().getMainPlayer();
			int seat = player.seat;
			
			JSON data = new JSON();
			data ["seat"] = seat;
			Send("weapon_info", data);
		}
		
		/// <summary>
		/// Builds fixed weapon entries, each enabled with limit_time -1, for use when m_Cheat is
		/// set. Only the entries placed in the array at the end are returned.
		/// </summary>
		JSON[] CheatMode()
		{
			JSON data1 = new JSON();
			data1 ["item_id"] = 50001;
			data1 ["enable"] = true;
			data1 ["limit_time"] = -1;
			
			JSON data2 = new JSON();
			data2 ["item_id"] = 51001;
			data2 ["enable"] = true;
			data2 ["limit_time"] = -1;
			
			JSON data3 = new JSON();
			data3 ["item_id"] = 51002;
			data3 ["enable"] = true;
			data3 ["limit_time"] = -1;
			
			JSON data4 = new JSON();
			data4 ["item_id"] = 51003;
			data4 ["enable"] = true;
			data4 ["limit_time"] = -1;

			JSON data5 = new JSON();
			data5 ["item_id"] = 51004;
			data5 ["enable"] = true;
			data5 ["limit_time"] = -1;

			JSON data6 = new JSON();
			data6 ["item_id"] = 51005;
			data6 ["enable"] = true;
			data6 ["limit_time"] = -1;

			JSON data7 = new JSON();
			data7 ["item_id"] = 51006;
			data7 ["enable"] = true;
			data7 ["limit_time"] = -1;

			JSON data8 = new JSON();
			data8 ["item_id"] = 51007;
			data8 ["enable"] = true;
			data8 ["limit_time"] = -1;

			JSON data9 = new JSON();
			data9 ["item_id"] = 51008;
			data9 ["enable"] = true;
			data9 ["limit_time"] = -1;

			JSON data10 = new JSON();
			data10 ["item_id"] = 51009;
			data10 ["enable"] = true;
			data10 ["limit_time"] = -1;

			JSON[] data = {data1,data2,data3,data4,data5,data6,data7};
			
			return data;
		}
		
		public void onReGunInfo(JSON data)
		{			
			// The server list is read in both branches but is used only when m_Cheat is false.
			JSON[] info = data.ToArray<JSON>("info");
			
			if (m_Cheat)
			{
				
				JSON[] _CheatDatta = CheatMode();
				if(WeaponListEvent != null && _CheatDatta != null)
				{
					WeaponListEvent(_CheatDatta);
				}else
				{
					Debug.LogError("_CheatDatta NULL");
				}
			}
			else if (WeaponListEvent != null)
			{
				WeaponListEvent(info);
			}
		}
		
		/// <summary>
		/// Forwards another seat's shot to WeaponManager. The aim point becomes a Vector3 with z
		/// set to 0, and iBulletType fills both the second and the fourth argument.
		/// </summary>
		void ReceiveShootRequestCallback(int iMouseX, int iMouseY, int iBulletType, string[] strBulletID, int iBet, int iSeatID, int target, bool isViolent = false)
		{
			WeaponManager.Instance.OtherPlayerShootData (new Vector3 (iMouseX, iMouseY, 0f), 
			                          iBulletType, 
			                          strBulletID, 
			                          iBulletType, 
			                          iSeatID, 
			                          iBet,
			                          isViolent,
			                          target);
		}
		
		/// <summary>
		/// When the fish list is null or empty, nothing is sent and an error is logged; otherwise
		/// this is a plain Blast.
		/// </summary>
		public void SendHitRequest(string strBulletID, int iBulletType, List<int> veciFishID)
		{
			if (null == veciFishID || 0 == veciFishID.Count) 
			{
				Debug.LogError("[ArkSystemHandler]HitRequest fish id list is null");
				return;
			}

			Blast(strBulletID, veciFishID);
		}
		
		/// <summary>
		/// Turns a batch of killed fish into one FishDieEvent and one KillFishes call. A fish with
		/// no local Fish2D, or any fish when iBet is 0, is logged and dropped. Feature fish are
		/// skipped without a log, and processing continues with the next entry.
		/// </summary>
		public void HitFishRequestCallback(double FishCredit, string strBulletID, List<ValriZo.DieFishData> dieFishArray, int iBet, int iSeatID = -1 , bool IsReward = false , int PlayerID = 0)
		{
			if(null == dieFishArray || 0 == dieFishArray.Count)
				return;
			
			List<ValriZo.DieFishData> vecFishInfo = new List<ValriZo.DieFishData>();
			
			FishDieEventArgs fishDieEventArgs = new FishDieEventArgs();
			fishDieEventArgs.PlaySeat = iSeatID;
			fishDieEventArgs.DieFishDataList.Clear();
			fishDieEventArgs.BulletID = strBulletID;
			fishDieEventArgs.FishCredits = FishCredit;
			fishDieEventArgs.creditType = ValriZo.CreditType.blast;
			fishDieEventArgs.IsReward = IsReward;
			fishDieEventArgs.PlayerID = PlayerID;


			int highestOdds = 0;
			float fishStayTime = 0f;
			bool isDouble = false;
			for( int i = 0; i < dieFishArray.Count; i++)
			{
				int Sid = dieFishArray[i].Sid;
				int dieFishSubType = dieFishArray[i].SubType;
				Fish2D die_fish = FishMaintainer.Instance.SetFishKillPlayerByServerID(Sid, iSeatID);
				if(die_fish != null && iBet != 0)
				{
					if (IsCustomFeatureFish(die_fish))
					{
						// A feature fish is skipped here; fish after it in the list are still
						// processed.
						continue;
					}

					dieFishArray[i].Type = (int)die_fish.type;
					dieFishArray[i].SubType = (int)die_fish.SubType;
					dieFishArray[i].Pos = die_fish.transform.position;
					dieFishArray[i].Kind = (int)die_fish.kind;
					// Only double and boss fish feed the longest stay time, and with it the shared
					// delay used below.
					if (FishRules.IsDoubleFish((Fish2D.enumFishKind)dieFishArray[i].Kind) ||
					    FishRules.IsBossFish((Fish2D.enumFishKind)dieFishArray[i].Kind)) {
						if (dieFishArray[i].Odds > highestOdds) {
							highestOdds = dieFishArray[i].Odds;
						}
						if (FishRules.IsDoubleFish((Fish2D.enumFishKind)dieFishArray[i].Kind)) {
							isDouble = true;
						}
						float stayTime = FishMaintainer.Instance.GetFishStayTime(dieFishArray[i].Kind, false, false, dieFishArray[i].Odds);
						if (stayTime > fishStayTime) {
							fishStayTime = stayTime;
						}
					}
					fishDieEventArgs.DieFishDataList.Add (dieFishArray[i]);
					vecFishInfo.Add(dieFishArray[i]);
				}
                else
                {
                    Debug.LogWarning("[WeaponSystem] HitFishRequestCallback fish2D is null:" + i + ", sid:" + Sid + ", subType:" + dieFishSubType + ", iBet: " + iBet);
                }
				
			}

			// When the main player's batch held more than one entry and included a double fish,
			// every award shows for the longest stay time so the awards finish together. For
			// example, stay times of 2 and 5 both become 5.
			bool delayAddUpCredits = false;
			if (dieFishArray.Count > 1 && iSeatID == ValriZo.GameClient.Instance.getGameSystem().getMainPlayerSeat() && isDouble) {
				delayAddUpCredits = true;
			}

			for (int j = 0; j < fishDieEventArgs.DieFishDataList.Count; j++) {
				float curFishStayTime = 0f;
				if (delayAddUpCredits)
				{
					curFishStayTime = fishStayTime;
				}
				else
				{
						// The winnings-fish flag is always taken from the first catch; kind and
						// odds are this fish's own.
						curFishStayTime = FishMaintainer.Instance.GetFishStayTime (fishDieEventArgs.DieFishDataList [j].Kind, false, FishRules.IsWinningsFish ((Fish2D.enumFishKind)dieFishArray[0].Kind), fishDieEventArgs.DieFishDataList [j].Odds);	
				}
				fishDieEventArgs.DieFishDataList[j].ShowAwardsTime = curFishStayTime;
				// vecFishInfo and DieFishDataList receive the same objects in the same order, so
				// index j refers to the same fish in both.
				vecFishInfo[j].ShowAwardsTime = curFishStayTime;
			}
			
			if(fishDieEventArgs.DieFishDataList.Count > 0)
			{
				// Raised only when at least one fish passed the filtering above.
				FishDieEvent( fishDieEventArgs ) ;
			}
			
			if(null == FishMaintainer.Instance)
			{
				Debug.LogError( this.GetType().Name + " HitFishRequestCallback FishMaintainer.Instance is null!!" );
				return;
			}
				
			
			// Kills are sent to FishMaintainer only for the fish that were kept, using the same
			// filtered list that went into the event.
			if(vecFishInfo.Count > 0)
				FishMaintainer.Instance.KillFishes(iSeatID, iBet, vecFishInfo);
		}

        /// <summary>
        /// True for the listed special types and for the wind sub-type. Such fish get no winnings
        /// booked in onBlast and are left out of HitFishRequestCallback's batch.
        /// </summary>
        private bool IsCustomFeatureFish(Fish2D Fish)
        {
            switch (Fish.type)
            {
                case Fish2D.enumFishType.enumType_BombCrab:
                case Fish2D.enumFishType.enumType_LaserCrab:
                case Fish2D.enumFishType.enumType_DrillCrab:
                case Fish2D.enumFishType.enumType_FireStorm:
                case Fish2D.enumFishType.enumType_WheelCrab:
                case Fish2D.enumFishType.enumType_MultiBombCrab:
                case Fish2D.enumFishType.enumType_FlashShark:
                case Fish2D.enumFishType.enumType_LuckyCat:
                case Fish2D.enumFishType.enumType_SerialDrillCrab:
                    return true;
            }

            if ((Fish.SubType == Fish2D.enumFishSubType.SpecialFish_Wind))
            {
                return true;
            }

            return false;
        }

		/// <summary>
		/// Resets the network-warning counter and empties the shot timeout map. m_UpdateTimeout is
		/// left unchanged.
		/// </summary>
		public void ClearTimeoutMap()
		{
			m_iWarningTimes = 0;
			m_TimeoutMap.Clear();
		}
	}
};
