/*
 * Runs the game's skill layer: it keeps one list of active SkillModel components per seat, loads
 * skill prefabs under a shared root object, and sends or routes the skill messages exchanged with
 * the game client. Init must run first: it fetches the game system, builds the root and the four
 * seat lists, registers the icon-reply handlers and creates one handler object per skill kind.
 * OnJoinTable then requests the icon lists, and the replies fill m_IconList, which the icon
 * methods index into. Outgoing Send* calls and incoming On*Receive calls are forwarded to the
 * matching handler object. The many Action events tell UI code when skills start, stop, are
 * removed or pay out.
 */
using UnityEngine;
using System.Collections.Generic;
using ValriZo;
using System;
using UnitySteer2D.Behaviors;

namespace JallaNia
{
	/// <summary>
	/// Registers with the game client under the name "skill" through the base constructor. Handler
	/// objects receive this instance so they can call back into it.
	/// </summary>
	public class SkillSystem : ValriZo.BaseSystem
	{
		#region Event
		/// <summary>
		/// Raised by OnGetItemsReceive with an array copy of the freshly parsed icon list.
		/// </summary>
		public Action<SkillIconData[]> Event_GetSkillIconList;
		public Action<ESkillType, SkillIconData> Event_UseSkill;
		/// <summary>
		/// Raised by SendUsingOnMe with the skill type and the duration it was given.
		/// </summary>
		public Action<ESkillType, float> Event_SKillStart;
		public Action<ESkillType> Event_SkillFinish;
		public Action<ESkillType> Event_StopSkill;
		/// <summary>
		/// Raised at the start of UnuseSkill, before the skill leaves its seat list, so handlers
		/// still see it there.
		/// </summary>
		public Action<SkillModel, int> Event_SkillDestroy;
		/// <summary>
		/// Raised by UnuseSkill after the removal, with only the seat number.
		/// </summary>
		public Action<int> Event_SkillRemove;
		/// <summary>
		/// SetLockUIClick passes false and SetUnLockUIClick passes true.
		/// </summary>
		public Action<bool> Event_ClickEnabled;
		public Action<System.EventArgs> Event_SmallAward;
		/// <summary>
		/// Receives a FishDieEventArgs holding exactly one dead-fish entry, built by
		/// SendShowFishAward.
		/// </summary>
		public Action<System.EventArgs> Event_SingleFishAward;

		/// <summary>
		/// AddSkill raises this only when the new skill belongs to the main player's seat.
		/// </summary>
		public Action<ESkillType> Event_Skc_SKillStart;
		public Action<int> Event_Skc_SkillUse;
		/// <summary>
		/// UnuseSkill raises this only for the main player's seat.
		/// </summary>
		public Action<ESkillType> Event_Skc_SKillFinish;

		/// <summary>
		/// OnGetSkillCardReceive passes the raw skc_icons reply through without checking it.
		/// </summary>
		public Action<JSON> Event_Skc_ItemInfo;
		public Action<ESkillType, int, string, int> Event_Skc_Reuse;                // Reuse  [SkillType ] [ 玩家座位] [等級][剩餘數量]
		public Action<SkcStatus, SkcStatus> Event_Skc_StatusChange;

		//鎖定技能停止音效事件
		public Action<bool> Event_FireStormMoveSkill;
		/// <summary>
		/// These four are raised by AddSkill when a starting skill pauses the Lock, Violent,
		/// Thunder or ThunderTwo icon, and only when that icon was found.
		/// </summary>
		public Action Event_StopLockSkillLoop;
		public Action Event_StopViolentSkillLoop;
		public Action Event_StopThunderSkillLoop;
		public Action Event_StopThunderTwoSkillLoop;


		#endregion Event
		#region Field
		/// <summary>
		/// Set in Init. Most methods dereference it, so they must not run before Init.
		/// </summary>
		private GameSystem m_GameSystem;
		/// <summary>
		/// Parent of every spawned skill object. OnLeaveTable does nothing while it is null, and
		/// AddSkill recreates it on demand.
		/// </summary>
		public GameObject m_SkillRoot;
		public List<JSON> m_ElectricDataList;
		/// <summary>
		/// Stays null until the first sk_icons reply with status 0. The icon methods below index or
		/// search it without a null check.
		/// </summary>
		private List<SkillIconData> m_IconList;
		//Skill		
		public Dictionary<int, List<SkillModel>> m_PlayerSkillList = new Dictionary<int, List<SkillModel>>();
		// Skc
		private SkcStatus m_MainPlayerSkcStatus = SkcStatus.None;

		// Skill Object
		private SkillLockObject m_Lock;
		/// <summary>
		/// Per-skill handler objects. SetSkillObjects builds each one, the Send/On routing methods
		/// forward to them, and DeactiveSkillListener sets most of them back to null.
		/// </summary>
		private SkillViolentObject m_Violent;
		private SkillLaserObject m_Laser;
		private SkillFreezeObject m_Freeze;
		private SkillSummonObject m_Summon;
		private SkillThunderObject m_thunder;
		private SkillThunderTwoObject m_thunderTwo;
		private SkillWindObject m_Wind;
		private SkillFlashObject m_Flash;
		private SkillBombObject m_BombCrab;
		private SkillMultiBombObject m_MultiBombCrab;
		private SkillElectricObject m_Electric;
		private SkillDrillObject m_Drill;
		private SkillFireStormObject m_FireStorm;
		private SkillWheelObject m_Wheel;
		// skc
		private Skc_SkillElectricObject m_Skc_Electric;
		/// <summary>
		/// Skill-card variant of the drill. SendHit and SendExplosion use it for Ts_skc_drill, and
		/// getSkcDrillObject exposes it.
		/// </summary>
		private Skc_SkillDrillObject m_Skc_Drill;
		private SkillLuckyCatObject m_LuckyCat;
		private SkillSerialDrillObject m_SerialDrill;

		/// <summary>
		/// Target of the King Spider Crab forwarding methods near the end of the class.
		/// </summary>
		private KingSpiderCrab m_KingSpiderCrab;


		public FishFormationConfig m_FishFormationConfig = new FishFormationConfig();
		private WeaponData m_WeaponData = new WeaponData();
		#endregion Field
		#region Prop
		/// <summary>
		/// The setter is private. In this class only SetSkillObjects writes it, resetting it to
		/// None.
		/// </summary>
		public SkcStatus MainPlayerSkcStatus
		{
			get { return m_MainPlayerSkcStatus; }
			private set
			{
				m_MainPlayerSkcStatus = value;
			}
		}

		public GameSystem getGameSystem()
		{
			return m_GameSystem;
		}

		/// <summary>
		/// Compares the money shown in the main seat's UI with the bet, and the comparison is
		/// strict. For example, UI money 100 with a bet of 100 gives false, while 101 gives true.
		/// </summary>
		public bool IsHaveMoneyToAttack
		{
			get
			{
				GameSystem GameSys = m_GameSystem;
				ValriZo.Player MainPlayer = GameSys.getMainPlayer();
				return PlayerUIManager.Instance.GetPlayerUICtrl( MainPlayer.seat).GetUiMoney() > MainPlayer.bet_value;
			}
		}

		/// <summary>
		/// The runtime type name, used as the tag in the error log of OnGetItemsReceive.
		/// </summary>
		public string RegisterName
		{
			get
			{
				return this.GetType().Name;
			}
		}
		#endregion Prop

		/// <summary>
		/// Does no setup of its own; Init does all the wiring.
		/// </summary>
		public SkillSystem(GameClient gameClient)
				: base(gameClient, "skill")
		{
		}
		/// <summary>
		/// Runs the same clean-up as OnDestroy.
		/// </summary>
		~SkillSystem()
		{
			if (m_IconList != null)
			{
				m_IconList.Clear();
			}
			DeactiveSkillListener();
		}

		public override void OnDestroy()
		{
			if (m_IconList != null)
			{
				m_IconList.Clear();
			}
			DeactiveSkillListener();
		}
		/// <summary>
		/// Both requests are answered asynchronously, to the handlers registered in
		/// SetSkillObjects.
		/// </summary>
		public void OnJoinTable()
		{
			SendSkillItemsMessage();
			SendWeaponCardMessage();
		}

		/// <summary>
		/// Ends every active skill of the leaving seat except LuckyCat. Clear then empties the
		/// whole list, which also drops LuckyCat entries without calling UnuseSkill on them.
		/// </summary>
		public void OnLeaveTable(int SeatID)
		{
			if (m_SkillRoot == null)
			{
				return;
			}
			// The indexer throws for seats outside 0 to 3 before the null test can apply.
			if ((m_PlayerSkillList[SeatID] != null) && m_PlayerSkillList[SeatID].Count > 0)
			{
				for (int i = 0; i < m_PlayerSkillList[SeatID].Count; i++)
				{
					if (m_PlayerSkillList[SeatID][i].SkillType == ESkillType.LuckyCat)
						continue;
					m_PlayerSkillList[SeatID][i].UnuseSkill();
				}
				// Runs after the loop, so the list is cleared whatever the loop did.
				m_PlayerSkillList[SeatID].Clear();
			}
		}

		/// <summary>
		/// The order matters: the game system must be set before the handler objects are created,
		/// and the seat lists must exist before AddSkill or FindSkill run.
		/// </summary>
		public override void Init()
		{
			m_GameSystem = m_GameClient.getGameSystem();
			CreateSkillRoot();
			SetSkillObjects();
		}

		/// <summary>
		/// Also replaces all four seat lists with empty ones. When AddSkill calls this again after
		/// the root is lost, every previously tracked skill is dropped from the lists.
		/// </summary>
		void CreateSkillRoot()
		{
			// Create root
			m_SkillRoot = new GameObject();
			m_SkillRoot.name = "SkillSystemRoot";
			m_SkillRoot.layer = LayerMask.NameToLayer("WEAPON_ZORDER");

			// Seats 0 to 3 only. Every per-seat method relies on exactly these keys.
			for (int i = 0; i < 4; i++)
			{
				m_PlayerSkillList[i] = new List<SkillModel>();
			}
		}

		void SetSkillObjects()
		{
			// Reply handlers for the two icon requests that OnJoinTable sends.
			Register("sk_icons", OnGetItemsReceive);
			Register("skc_icons", OnGetSkillCardReceive);

			// Skill
			m_Lock = new SkillLockObject(this, m_GameClient);
			m_Violent = new SkillViolentObject(this, m_GameClient);
			m_Laser = new SkillLaserObject(this, m_GameClient);
			m_Freeze = new SkillFreezeObject(this, m_GameClient);
			m_Summon = new SkillSummonObject(this, m_GameClient);
			m_thunder = new SkillThunderObject(this, m_GameClient);
			m_Wind = new SkillWindObject(this, m_GameClient);
			m_Flash = new SkillFlashObject(this, m_GameClient);
			m_BombCrab = new SkillBombObject(this, m_GameClient);
			m_MultiBombCrab = new SkillMultiBombObject(this, m_GameClient);
			m_Electric = new SkillElectricObject(this, m_GameClient);
			m_Drill = new SkillDrillObject(this, m_GameClient);
			m_FireStorm = new SkillFireStormObject(this, m_GameClient);
			m_Wheel = new SkillWheelObject(this, m_GameClient);

			// Skc
			m_Skc_Electric = new Skc_SkillElectricObject(this, m_GameClient);
			m_Skc_Drill = new Skc_SkillDrillObject(this, m_GameClient);

			m_LuckyCat = new SkillLuckyCatObject(this, m_GameClient);

			m_thunderTwo = new SkillThunderTwoObject(this, m_GameClient);

			m_KingSpiderCrab = new KingSpiderCrab(this, m_GameClient);

			m_SerialDrill = new SkillSerialDrillObject(this, m_GameClient);


			// Weapon State
			MainPlayerSkcStatus = SkcStatus.None;
		}

		/// <summary>
		/// Clears the UI event subscriptions and most handler references. It is called from both
		/// OnDestroy and the finalizer.
		/// </summary>
		void DeactiveSkillListener()
		{
			Event_SkillFinish = null;
			Event_SKillStart = null;
			Event_UseSkill = null;
			Event_GetSkillIconList = null;

			Event_SkillDestroy = null;
			Event_SkillRemove = null;

			m_Lock = null;
			m_Laser = null;
			m_Freeze = null;
			m_Summon = null;
			m_thunder = null;
			m_thunderTwo = null;
			m_Wind = null;
			m_Flash = null;
			m_BombCrab = null;
			m_MultiBombCrab = null;
			m_Electric = null;
			m_Drill = null;
			m_FireStorm = null;
			m_Wheel = null;
			// Skc
			m_Skc_Electric = null;
			m_KingSpiderCrab = null;
			m_SerialDrill = null;

			Event_Skc_SKillStart = null;
			Event_Skc_SkillUse = null;
			Event_Skc_SKillFinish = null;
		}

		#region Do skill

		/// <summary>
		/// The steps run in this order: destroy event, removal from the seat list, remove event,
		/// then UI unlock for the main seat. SeatID defaults to 0.
		/// </summary>
		public void UnuseSkill(SkillModel Skill, int SeatID=0)
		{
			if (Event_SkillDestroy != null)
			{
				Event_SkillDestroy(Skill, SeatID);
			}

			if (m_PlayerSkillList[SeatID].Contains(Skill))
			{
				m_PlayerSkillList[SeatID].Remove(Skill);
			}
			if (Event_SkillRemove != null)
			{
				Event_SkillRemove(SeatID);
			}
			// The skill-card finish event and the icon unlocks apply only to the main player's
			// seat.
			if(SeatID == m_GameSystem.getMainPlayerSeat())
			{
				if (Event_Skc_SKillFinish != null)
				{
					Event_Skc_SKillFinish( Skill.SkillType );
				}

				// Without a skill UI manager the icon unlocks are skipped entirely.
				if (DropItemManager.Instance.m_SkillUIManager == null)
					return;
				// Undoes the pauses that AddSkill set, using the same predicates. For example,
				// ending Electric unlocks all four icons, while ending Thunder unlocks only Lock
				// and Violent.
				if (isLockPause (Skill.SkillType))
				{
					SkillIcon icon = DropItemManager.Instance.m_SkillUIManager.GetSkillIcon (ESkillType.Lock);
					if (icon != null) {
						icon.IsLockSkill = false;
					}
				}
				if (isViolentPause (Skill.SkillType))
				{
					SkillIcon icon = DropItemManager.Instance.m_SkillUIManager.GetSkillIcon (ESkillType.Violent);
					if (icon != null) {
						icon.IsLockSkill = false;
					}
				}
				if (isThunderPause (Skill.SkillType))
				{
					SkillIcon icon = DropItemManager.Instance.m_SkillUIManager.GetSkillIcon (ESkillType.Thunder);
					if (icon != null) {
						icon.IsLockSkill = false;
					}
				}
				if (isThunderTwoPause (Skill.SkillType))
				{
					SkillIcon icon = DropItemManager.Instance.m_SkillUIManager.GetSkillIcon (ESkillType.ThunderTwo);
					if (icon != null) {
						icon.IsLockSkill = false;
					}
				}


			}
		}
		/// <summary>
		/// Asynchronous. The skill is only added to the seat list inside the load callback, so
		/// FindSkill and the Is* checks miss it until then. OnSkillAdded runs once after creation
		/// on both exit paths of the callback.
		/// </summary>
		public void AddSkill(ESkillType Choice, int PlayerSeat , float Time , int SkillLv, Action<SkillModel> OnSkillAdded)
		{
			// For example, Choice Lock at seat 2 gives the object name "SkillLock2" and the prefab
			// name "Skill_Lock".
			string _SkillObjName = GetObjectName(Choice.ToString(),PlayerSeat);
			string _SkillName = string.Format("Skill_{0}",Choice.ToString());
			GameObject _SkillObject = null;
			SourceManager.Instance.Load("games", _SkillName, (_SkillPrefabs) =>
			{
				// 載入武器物件
				if (_SkillPrefabs != null)
				{
					_SkillObject = GameObject.Instantiate (_SkillPrefabs);				
				} else
				{
					//создание скилла вручную, в случае, если ресурс не найден
					_SkillObject = new GameObject();
					// For example, Lock gives "SkillLock". Type.GetType with a simple name only
					// matches a type without a namespace in the calling assembly or the core
					// library.
					string skillScriptName = string.Format ("Skill{0}", Choice.ToString());
					Type scriptType = Type.GetType(skillScriptName);
					_SkillObject.AddComponent(scriptType);
				}

				//重建Skill 物件
				if (m_SkillRoot == null)
				{
					// This also resets all seat lists; see CreateSkillRoot.
					CreateSkillRoot();
				}
				_SkillObject.transform.parent = m_SkillRoot.transform;
				_SkillObject.name = _SkillObjName;

				// The prefab, or the component added as a fallback, must be a SkillModel, or a
				// subclass, for Init to be reached.
				SkillModel _Skill = _SkillObject.GetComponent<SkillModel>();
				// The last argument tells the skill whether it belongs to the main player.
				_Skill.Init(Choice, this, PlayerSeat , Time, SkillLv, (PlayerSeat==m_GameSystem.getMainPlayerSeat()));

				// 加入使用中的Skill 清單
				m_PlayerSkillList[PlayerSeat].Add(_Skill);

				// Skc status
				if(PlayerSeat == m_GameSystem.getMainPlayerSeat())
				{
					// 送出戰法卡使用開始事件
					if (Event_Skc_SKillStart != null)
					{
						Event_Skc_SKillStart(Choice);
					}

					// In these levels there is no skill UI, so the icon pause is skipped and the
					// method returns right after OnSkillAdded.
					if (DropItemManager.Instance.m_SkillUIManager == null &&
					    GameLogic_Lobby.Instance != null &&
					    (GameLogic_Lobby.Instance.gameLevel == GameLogic_Lobby.GameLevel.king_taco
					    || GameLogic_Lobby.Instance.gameLevel == GameLogic_Lobby.GameLevel.normal
					    || GameLogic_Lobby.Instance.gameLevel == GameLogic_Lobby.GameLevel.vip))
					{
						if (OnSkillAdded != null)
						{
							OnSkillAdded(_Skill);
						}
						return;
					}

					// Starting Choice pauses other icons through nested predicates. Drill pauses
					// all four icons and fires all four stop-loop events; Violent pauses only
					// Lock; Thunder pauses Lock and Violent; ThunderTwo pauses Lock, Violent and
					// Thunder.
					if (DropItemManager.Instance.m_SkillUIManager != null)
					{
						if (isLockPause (Choice))
						{
							SkillIcon icon = DropItemManager.Instance.m_SkillUIManager.GetSkillIcon (ESkillType.Lock);
							if (icon != null) {
								icon.IsLockSkill = true;

								if (Event_StopLockSkillLoop != null)
								{
									Event_StopLockSkillLoop ();
								}
							}
						}
						if (isViolentPause (Choice))
						{
							SkillIcon icon = DropItemManager.Instance.m_SkillUIManager.GetSkillIcon (ESkillType.Violent);
							if (icon != null) {
								icon.IsLockSkill = true;

								if (Event_StopViolentSkillLoop != null)
								{
									Event_StopViolentSkillLoop ();
								}
							}
						}

						if (isThunderPause (Choice))
						{
							SkillIcon icon = DropItemManager.Instance.m_SkillUIManager.GetSkillIcon (ESkillType.Thunder);
							if (icon != null) {
								icon.IsLockSkill = true;

								if (Event_StopThunderSkillLoop != null)
								{
									Event_StopThunderSkillLoop ();
								}
							}
						}

						if (isThunderTwoPause (Choice))
						{
							SkillIcon icon = DropItemManager.Instance.m_SkillUIManager.GetSkillIcon (ESkillType.ThunderTwo);
							if (icon != null) {
								icon.IsLockSkill = true;

								if (Event_StopThunderTwoSkillLoop != null)
								{
									Event_StopThunderTwoSkillLoop ();
								}
							}
						}
					}
				}


				if (OnSkillAdded != null)
				{
					OnSkillAdded(_Skill);
				}
			});
		}

		/// <summary>
		/// Level is passed as a string and forwarded unchanged, together with the remaining count.
		/// </summary>
		public void ReuseSkillCard( ESkillType SkillType, int Seat,string Level, int Use )
		{
			if (Event_Skc_Reuse != null)
			{
				Event_Skc_Reuse( SkillType, Seat, Level, Use );
			}
		}

		public void UseSkillCard( int Quantity )
		{
			if (Event_Skc_SkillUse!= null)
			{
				Event_Skc_SkillUse( Quantity );
			}
		}

		/// <summary>
		/// Skill types whose start pauses the Lock icon. Each later predicate repeats this set
		/// minus one type: first Violent, then Thunder, then ThunderTwo. So a skill never pauses
		/// its own icon.
		/// </summary>
		bool isLockPause(ESkillType _type)
		{
			if (_type == ESkillType.Electric || 
				_type == ESkillType.FireStorm || 
				_type == ESkillType.Drill || 
				_type == ESkillType.Violent || 
				_type == ESkillType.Wheel || 
				_type == ESkillType.Ts_skc_electric || 
				_type== ESkillType.Thunder ||
				_type== ESkillType.Ts_skc_drill||
				_type== ESkillType.ThunderTwo)
			{
				return true;
			}
			return false;
		}

		bool isViolentPause(ESkillType _type)
		{
			if (_type == ESkillType.Electric || 
				_type == ESkillType.FireStorm || 
				_type == ESkillType.Drill || 
				_type == ESkillType.Wheel || 
				_type == ESkillType.Ts_skc_electric || 
				_type== ESkillType.Thunder ||
				_type== ESkillType.Ts_skc_drill||
				_type== ESkillType.ThunderTwo)
			{
				return true;
			}
			return false;
		}

		bool isThunderPause(ESkillType _type)
		{
			if (_type == ESkillType.Electric || 
				_type == ESkillType.FireStorm || 
				_type == ESkillType.Drill || 
				_type == ESkillType.Wheel || 
				_type == ESkillType.Ts_skc_electric || 
				_type== ESkillType.Ts_skc_drill||
				_type== ESkillType.ThunderTwo)
			{
				return true;
			}
			return false;
		}
		bool isThunderTwoPause(ESkillType _type)
		{
			if (_type == ESkillType.Electric || 
				_type == ESkillType.FireStorm || 
				_type == ESkillType.Drill || 
				_type == ESkillType.Wheel || 
				_type == ESkillType.Ts_skc_electric || 
				_type== ESkillType.Ts_skc_drill)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns the first active skill of that type on the seat, or null when there is none.
		/// </summary>
		public SkillModel FindSkill(ESkillType SkillID,int SeatID)
		{
			for (int i = 0; i < m_PlayerSkillList[SeatID].Count; i++)
			{
				if (m_PlayerSkillList[SeatID][i].SkillType == SkillID)
				{
					return m_PlayerSkillList[SeatID][i];
				}
			}
			return null;
		}

		/// <summary>
		/// Only the first matching skill is stopped. A second skill of the same type on the seat
		/// stays active.
		/// </summary>
		public void StopSkill(ESkillType SkillID,int SeatID)
		{
			SkillModel _NeedRemoveSkill = null;
			for (int i = 0; i < m_PlayerSkillList[SeatID].Count; i++)
			{
				if (m_PlayerSkillList[SeatID][i].SkillType == SkillID)
				{
					_NeedRemoveSkill = m_PlayerSkillList[SeatID][i];
					break;
				}
			}
			if (_NeedRemoveSkill != null)
			{
				// The board is hidden before UnuseSkill, and the list entry is removed last.
				_NeedRemoveSkill.HideDeclaredBoard(false);
				_NeedRemoveSkill.UnuseSkill();

				m_PlayerSkillList[SeatID].Remove(_NeedRemoveSkill);
			}
		}

		/// <summary>
		/// Stops the skill on the main player's own seat.
		/// </summary>
		public void CallStopSkillBySelf(ESkillType SkillID)
		{
			int SeatID = m_GameSystem.getMainPlayerSeat();
			StopSkill(SkillID, SeatID);
		}
		#endregion Do skill

		#region Messages

		#region MH - Skill Items

		/// <summary>
		/// Sends a fixed set of six skill ids. The reply is handled by OnGetItemsReceive.
		/// </summary>
		public void SendSkillItemsMessage()
		{
			List<int> _arrSkillID = new List<int>();
			
			// 玩家須解鎖，才發送item list請求，故先訂死
			_arrSkillID.Add(30001);	// Lock
			_arrSkillID.Add(30002);	// Violent
			_arrSkillID.Add(30003);	// Freeze
			_arrSkillID.Add(30004);	// Summon 
			_arrSkillID.Add(30005);	// Thunder
			_arrSkillID.Add(30006);	// thunderTwo triple strike crab

			JSON Data = new JSON();
			// The payload has the form {"icons":[30001,...,30006]}.
			Data["icons"] = _arrSkillID;

			Send("sk_icons", Data);
		}

		/// <summary>
		/// A null reply logs an error, and a non-zero status logs a warning; in both cases the
		/// previous icon list is kept. Otherwise the list is rebuilt from the "items" array.
		/// </summary>
		private void OnGetItemsReceive(JSON Data)
		{
			if (Data == null)
			{
				Debug.LogError("[" + RegisterName + "][Receive : sk_icon] json data is NULL!");
				return;
			}
			JSON jd = Data;
			if (jd.ToInt("status") != 0)
			{
				Debug.LogWarning("[Item][Init] Status Problem");
				return;
			}

			// The list is replaced, not extended, so icon indices refer to the latest reply only.
			m_IconList = new List<SkillIconData>();
			JSON[] items = jd.ToArray<JSON>("items");
			foreach (JSON item in items)
			{
				m_IconList.Add(new SkillIconData(item));
			}
			
			// Handlers receive an array copy, so later rebuilds do not change arrays already
			// handed out.
			if(Event_GetSkillIconList!=null)
				Event_GetSkillIconList(m_IconList.ToArray());	
		}
		#endregion

		#region MH - sk card items

		/// <summary>
		/// Requests the two skill-card icons. The reply goes raw to Event_Skc_ItemInfo.
		/// </summary>
		public void SendWeaponCardMessage()
		{
			var _arrWeaponID = new List<int>();
			_arrWeaponID.Add(31001);//电磁炮
			_arrWeaponID.Add(31002);//空袭加农炮

			JSON jd = new JSON();
			jd["icons"] = _arrWeaponID;

			Send("skc_icons", jd);
		}

		void OnGetSkillCardReceive(JSON data)
		{
			if( Event_Skc_ItemInfo != null )
			{
				Event_Skc_ItemInfo(data);
			}
		}
		#endregion
		#region MH - Use Skill Message
		/// <summary>
		/// Writes the id into the payload, overwriting any "id" the caller set, then picks the
		/// command from the id. Ids without a branch send nothing.
		/// </summary>
		public void SendUseSkill(int SkillID, JSON data = null)
		{
			int Seat = m_GameSystem.getMainPlayerSeat();
			if (data == null)
			{
				data = new JSON();
			}

			data["id"] = SkillID;

			if(SkillID == 30004)		// Summon
			{
				Send("sk_summon", data);
			}
			else if(SkillID == 30001)	// Lock
			{
				Send("sk_lock", data);
			}
			else if(SkillID == 30003)	// Freeze
			{
				Send("sk_freeze", data);
			}
			else if(SkillID == 30002)	// Violent
			{
				Send("sk_violent", data);
			}
			else if(SkillID == 30005)	// Thunder
			{
				Send("sk_thunder", data);
			}
			else if (SkillID == 10007)	//Rail gun
			{
				// Only the rail gun payload also carries "sys" and the sender's seat.
				data["sys"] = "skill";
				data["seat"] = Seat;
				Send("sk_railgun_use", data);
			}
			else if(SkillID == 30006)	// thunderTwo triple-shot crab
			{
				Send("sk_thunder2", data);
			}
		}

		#endregion

		#region Skill UI
		/// <summary>
		/// Index must be valid for m_IconList. Cheaper rejected skills are stopped first, then the
		/// cost is applied. Gem caps the player's gem count: 50 becomes 40 when Gem is 40, while 30
		/// stays 30.
		/// </summary>
		public SkillIconData CheckSkillIconUsing(int Index, int Gem)
		{
			SkillIconData SkillData = m_IconList[Index];

			CheckAndDoCoverSkill(SkillData);

			// 付費判斷
			if (!SkillData.IsCostDiamond)
			{
				// Skills not paid in diamonds consume one unit of their own count instead.
				SkillData.Cost(1);
			}
			else
			{
				PlayerUIManager.Instance.GetPlayerUICtrl(m_GameSystem.getMainPlayerSeat()).JumpGem(-SkillData.Diamond);
				if (m_GameSystem.getMainPlayer().gem > Gem)
				{
					m_GameSystem.getMainPlayer().gem = Gem;
				}
			}
			return SkillData;
		}

		/// <summary>
		/// For each rejected id, only the first icon with that id and a strictly lower Diamond
		/// price is considered. Example: a 20-diamond skill stops an in-use 10-diamond rejected
		/// skill, but leaves one priced at 20.
		/// </summary>
		public void CheckAndDoCoverSkill(SkillIconData SkillData)
		{
			if (SkillData.RejectList != null)
			{
				for (int i = 0; i < SkillData.RejectList.Length; i++)
				{
					var item = SkillData.RejectList[i];
					int index = m_IconList.FindIndex(icon => icon.SkillID == (int)item && icon.Diamond < SkillData.Diamond);
					if (index > -1)
					{
						SkillIconData skillIcon = m_IconList[index];
						if (skillIcon.IsUsing)
						{
							skillIcon.IsUsing = false;
							if (Event_StopSkill != null)
							{
								Event_StopSkill((ESkillType)skillIcon.SkillID);
							}
							// The icon flag, the stop event and the actual skill removal on the
							// main seat are all done together.
							StopSkill((ESkillType)skillIcon.SkillID, m_GameSystem.getMainPlayerSeat());
						}
					}
				}
			}
		}

		//點除技能icon之前，確認是否具有較高階之skill effect而不需點按。
		public bool CheckNotRejectSkill(int Index)
		{
			// The mirror of CheckAndDoCoverSkill: returns false as soon as an in-use rejected icon
			// costs strictly more. Two icons of equal price block neither each other nor cover one
			// another.
			bool result = true;
			SkillIconData _SkillData = m_IconList[Index];
			if (_SkillData.RejectList != null)
			{
				for (int i = 0; i < _SkillData.RejectList.Length; i++)
				{
					var item = _SkillData.RejectList[i];
					int index = m_IconList.FindIndex(icon => icon.SkillID == (int)item && icon.Diamond > _SkillData.Diamond);
					if (index > -1)
					{
						SkillIconData skillIcon = m_IconList[index];
						if (skillIcon.IsUsing)
						{
							result = false;
							break;
						}
					}
				}
			}
			return result;
		}

		public void SetLockUIClick()
		{
			if (Event_ClickEnabled != null)
			{
				Event_ClickEnabled(false);
			}
		}
		public void SetUnLockUIClick()
		{
			if (Event_ClickEnabled != null)
			{
				Event_ClickEnabled(true);
			}
		}

		/// <summary>
		/// An icon whose SkillID equals the enum value must exist in m_IconList; otherwise Find
		/// returns null and the next line throws.
		/// </summary>
		public void SendUsingOnMe(ESkillType Type, float _time)
		{
			SkillIconData _DataIcon = m_IconList.Find((i) => { return i.SkillID == (int)Type; });
			_DataIcon.IsUsing = true;

			if(Event_SKillStart != null)
			{
				Event_SKillStart(Type, _time);
			}
		}

		/// <summary>
		/// Has the same precondition as SendUsingOnMe, and clears the flag that SendUsingOnMe set.
		/// </summary>
		public void SendUnuseOnMe(ESkillType Type)
		{
			SkillIconData _DataIcon = m_IconList.Find((i) => { return i.SkillID == (int)Type; });
			_DataIcon.IsUsing = false;
			
			if(Event_SkillFinish != null)
			{
				Event_SkillFinish(Type);
			}
		}
		#endregion Skill UI

		#region Skill Award
		public void SendShowBigAward(UnitySteer2D.Behaviors.Fish2D.enumFishSubType SubType, double TotalWin, int PlaySeat, int Odds, Vector3 Pos, bool IsDrop = true, float Delay = 1.4f,ValriZo.CreditType creditType = ValriZo.CreditType.None)
		{
		}

		public void SendShowSmallAward(UnitySteer2D.Behaviors.Fish2D.enumFishSubType SubType, double TotalWin, int PlaySeat, int Odds, bool IsDrop = true, float Delay = 1.4f, ValriZo.CreditType creditType = ValriZo.CreditType.None)
		{
		}

		/// <summary>
		/// The event arguments are built only when a handler is subscribed. The credited amount is
		/// the fish's Wins value.
		/// </summary>
		public void SendShowFishAward(int player, DieFishData dieFishData, bool ShowAwardUI = true ,ValriZo.CreditType creditType = ValriZo.CreditType.None,float moveDelaytime = 0,bool isQuickJump = false)
		{
			if (Event_SingleFishAward != null){
				FishDieEventArgs FishDieEA =  new FishDieEventArgs();
				FishDieEA.DieFishDataList.Clear();
				FishDieEA.DieFishDataList.Add(dieFishData);
				FishDieEA.PlaySeat = player;
				FishDieEA.ShowUI = ShowAwardUI;
				FishDieEA.creditType = creditType;
				FishDieEA.FishCredits = dieFishData.Wins;
				FishDieEA.MoveDelayTime = moveDelaytime;
				FishDieEA.IsQuickJump = isQuickJump;
				Event_SingleFishAward( FishDieEA);
			}
		}

		#endregion  // Skill Award

		#endregion Messages

		#region Tools
		/// <summary>
		/// Builds names such as "SkillThunder1". AddSkill and GetSkillByName depend on this format
		/// matching.
		/// </summary>
		public static string GetObjectName(string Type, int Seat)
		{
			string _ObjectName = "Skill";
			return _ObjectName + Type + Seat.ToString();
		}

		/// <summary>
		/// Strips the "sk_" prefix and parses case-insensitively, so "sk_thunder" gives Thunder.
		/// Enum.Parse throws ArgumentException for names that match no member.
		/// </summary>
		private ESkillType ConvertCmdToType(string Cmd)
		{
			string typeString = Cmd.Replace("sk_", string.Empty);
			object parsed = Enum.Parse(typeof(ESkillType), typeString, true);
			if (parsed != null)
			{
				return (ESkillType)parsed;
			}
			return ESkillType.None;
		}

		/// <summary>
		/// Checks only direct children of the root and returns the first name match. The result is
		/// null when nothing matches or when the child has no SkillModel.
		/// </summary>
		private SkillModel GetSkillByName(string SkillName)
		{
			int _Count = m_SkillRoot.transform.childCount;
			for (int i = 0; i < _Count; i++)
			{
				Transform _ChildTransform = m_SkillRoot.transform.GetChild(i);
				if (_ChildTransform.name == SkillName)
				{
					return _ChildTransform.GetComponent<SkillModel>();
				}
			}
			return null;
		}

		/// <summary> 是否具有水雷技能 </summary>
		public bool IsWheel(int seat)
		{
			// Each Is* check below scans only the seat's active list for one type. A skill still
			// loading in AddSkill is not yet counted.
			for (int i = 0; i < m_PlayerSkillList[seat].Count; i++)
			{
				if (m_PlayerSkillList[seat][i].SkillType == ESkillType.Wheel)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary> 是否具有锁定技能 </summary>
		public bool IsLock(int seat)
		{
			for (int i = 0; i < m_PlayerSkillList[seat].Count; i++)
			{
				if (m_PlayerSkillList[seat][i].SkillType == ESkillType.Lock)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary> 是否具有狂暴技能 </summary>
		public bool IsViolent(int seat)
		{
			for (int i = 0; i < m_PlayerSkillList[seat].Count; i++)
			{
				if (m_PlayerSkillList[seat][i].SkillType == ESkillType.Violent)
				{
					return true;
				}
			}
			return false;
		}

		public bool IsThunder(int seat)
		{
			for (int i = 0; i < m_PlayerSkillList[seat].Count; i++)
			{
				if (m_PlayerSkillList[seat][i].SkillType == ESkillType.Thunder)
				{
					return true;
				}
			}
			return false;
		}
		public bool IsThunderTwo(int seat)
		{
			for (int i = 0; i < m_PlayerSkillList[seat].Count; i++)
			{
				if (m_PlayerSkillList[seat][i].SkillType == ESkillType.ThunderTwo)
				{
					return true;
				}
			}
			return false;
		}
		public bool IsFireStorm(int seat)
		{
			for (int i = 0; i < m_PlayerSkillList[seat].Count; i++)
			{
				if (m_PlayerSkillList[seat][i].SkillType == ESkillType.FireStorm)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True when any of the four turret-style skills is active: Electric, Drill, or their two
		/// skill-card variants.
		/// </summary>
		public bool IsEquipSkillTurrent(int seat)
		{
			for(int i = 0; i < m_PlayerSkillList[seat].Count; i ++)
			{
				bool _bResult = (m_PlayerSkillList[seat][i].SkillType == ESkillType.Electric || 
								 m_PlayerSkillList[seat][i].SkillType == ESkillType.Drill ||
								 m_PlayerSkillList[seat][i].SkillType == ESkillType.Ts_skc_electric ||
								 m_PlayerSkillList[seat][i].SkillType == ESkillType.Ts_skc_drill);
				
				if(_bResult)
				{
					return true;
				}
			}
			return false;
		}

		public bool IsMultiBombSkill(int seat)
		{
			for (int i = 0; i < m_PlayerSkillList[seat].Count; i++)
			{
				if (m_PlayerSkillList[seat][i].SkillType == ESkillType.MultiBomb)
				{
					return true;
				}
			}
			return false;
		}

		public bool IsBombSkill(int seat)
		{
			for (int i = 0; i < m_PlayerSkillList[seat].Count; i++)
			{
				if (m_PlayerSkillList[seat][i].SkillType == ESkillType.Bomb)
				{
					return true;
				}
			}
			return false;
		}

		public bool IsSerialDrillSkill(int seat)
		{
			for (int i = 0; i < m_PlayerSkillList[seat].Count; i++)
			{
				if (m_PlayerSkillList[seat][i].SkillType == ESkillType.SerialDrill)
				{
					return true;
				}
			}
			return false;
		}
		#endregion Tools

		#region OutSendCmdSetting
		/// <summary>
		/// Only Flash handles range lists; other types are ignored.
		/// </summary>
		public void SendRangeFishes(ESkillType SkillType, int SkillFishID, int[] FishIDs)
		{
			if (SkillType == ESkillType.Flash)
			{
				m_Flash.SendFlashRangeFishes(SkillFishID, FishIDs);
			}
		}

		/// <summary>
		/// Routes to one of three drill handlers; every other type is ignored.
		/// </summary>
		public void SendExplosion(ESkillType SkillType, int[] FishIDs)
		{
			if (SkillType == ESkillType.Drill)
			{
				m_Drill.SendExplosion(FishIDs);
			}
			else if (SkillType == ESkillType.Ts_skc_drill)
			{
				m_Skc_Drill.SendExplosion(FishIDs);
			}else if(SkillType == ESkillType.SerialDrill)
			{
				m_SerialDrill.SendExplosion(FishIDs);
			}
		}

		/// <summary>
		/// The types are mutually exclusive, so at most one handler is called. BulletID is used
		/// only by SerialDrill, and Laser sends as the main seat.
		/// </summary>
		public void SendHit(ESkillType SkillType, int HitFishID, string BulletID = "")
		{
			if(HitFishID == 0)
			{
				Debug.LogWarning("[Skill][SendHit] Fish ID is 0!!!!!!!!!!!!!!");
				return;
			}

			if (SkillType == ESkillType.Drill)
			{
				m_Drill.SendHit(HitFishID);
			}
			if (SkillType == ESkillType.Laser)
			{
				m_Laser.SendShoot(m_GameSystem.getMainPlayerSeat(), new int[] { HitFishID });
			}
			
			if (SkillType == ESkillType.Ts_skc_drill)
			{
				m_Skc_Drill.SendHit(HitFishID);
			}
			if (SkillType == ESkillType.SerialDrill)
			{
				m_SerialDrill.SendHit(HitFishID,BulletID);
			}
		}

		public void SendFireStormHit(List <int> _hitFishs)
		{
			m_FireStorm.SendHit(_hitFishs);
		}

		public void SynFireStorm(int multiple, float timeleft, double score,int seat,int bet)
		{
			m_FireStorm.SetFireStormStatus(multiple, timeleft, score,seat,bet);
		}

		/// <summary>
		/// Once the fish id and money checks pass, twice the bet is subtracted; a bet of 10 records
		/// -20. True is returned only when the hit went to the laser handler.
		/// </summary>
		public bool SendHitWithMoney(ESkillType SkillType, string BulletID, int Fish)
		{
			if (Fish == 0)
			{
				Debug.LogWarning("[Skill][Send: sk_hit] Fish ID is 0!!!!!!!!!!!!!!");
				return false;
			}

			if (!IsHaveMoneyToAttack)
			{
				Debug.LogWarning("[Skill][Send: sk_hit] You don't have enough money.");
				return false;
			}
			// The player is read through the global client here, not through m_GameSystem.
			Player mainPlayer = Global.Instance.GameClient().getGameSystem().getMainPlayer();
			m_GameSystem.AddMoneyToList(-mainPlayer.bet_value * 2, true);
			
			var FishList = new List<int>();
			FishList.Add(Fish);

			if (SkillType == ESkillType.Laser)
			{
				m_Laser.SendHit(m_GameSystem.getMainPlayerSeat(), BulletID, FishList);
				return true;
			}
			return false;
		}

		public void SendSpecialFishDead(ESkillType SkillType, int FishID)
		{
			// For example, Bomb gives the command "sk_bomb".
			string Cmd = "sk_" + SkillType.ToString().ToLower();
			JSON Data = new JSON();
			Data["id"] = FishID;
			Send(Cmd, Data);
		}

		#endregion OutSendCmdSetting

		#region Recieve Messages
		/// <summary>
		/// The On*Receive methods below pass incoming data unchanged to the matching handler
		/// object.
		/// </summary>
		public void OnLockReceive(JSON JsonData)
		{
			m_Lock.OnInfoReceive(JsonData);
		}

		public void OnFreezeReceive(JSON JsonData)
		{
			m_Freeze.OnInfoReceive(JsonData);
		}

		public void OnSummonReceive(JSON JsonData)
		{
			m_Summon.OnInfoReceive(JsonData);
		}

		public void OnLaserReceive(JSON JsonData)
		{
			m_Laser.OnInfoReceive(JsonData);
		}

		public void OnWindReceive(JSON JsonData)
		{
			m_Wind.OnInfoReceive(JsonData);
		}

		public void OnFlashReceive(JSON JsonData)
		{
            m_Flash.OnInfoReceive(JsonData);
		}

		public void OnBombReceive(JSON JsonData)
		{
			m_BombCrab.OnInfoReceive(JsonData);
		}

		public void OnMultiBombReceive(JSON JsonData)
		{
			m_MultiBombCrab.OnInfoReceive(JsonData);
		}

		public void OnDrillReceive(JSON JsonData)
		{
			m_Drill.OnInfoReceive(JsonData);
		}

		public void OnElectricReceive(JSON JsonData)
		{
			m_Electric.OnInfoReceive(JsonData);
		}

		public void OnFireStormReceive(JSON JsonData)
		{
			m_FireStorm.OnInfoReceive(JsonData);
		}

		public void MoveSkill(bool IsHide)
		{
			if (Event_FireStormMoveSkill != null)
			{
				Event_FireStormMoveSkill(IsHide);
			}
		}

		/// <summary>
		/// Violent data goes to ViolentBlast rather than an OnInfoReceive method.
		/// </summary>
		public void OnViolentHit(JSON JsonData)
		{
			m_Violent.ViolentBlast(JsonData);
		}

		//Create burn skill CrabKing Efffect
		public void CreateDieFishBurneffect(Fish2D DieFish )
		{
			// Null fish and fish whose isBurn is already set are skipped, so list callers can pass
			// unresolved entries.
			Fish2D _Fish = DieFish;
			if (_Fish == null || _Fish.isBurn)
			{
				return;
			}
			_Fish.CreateBurnEffect();
			SpriteLayerHandler _SpriteHandler = _Fish.gameObject.GetComponentInChildren<SpriteLayerHandler>();
			// Without a SpriteLayerHandler the burn effect is still created, but no explosions
			// spawn.
			if (_SpriteHandler == null) return;

			var _FishBound = _SpriteHandler.GetBounds();

			float _fArea = _FishBound.size.x * _FishBound.size.y;
			// The count depends on the half-width: above 150 gives 6, above 100 gives 5, otherwise
			// 2. For example, extents.x 120 gives 5 effects at scale 1.2.
			float _iEffectNum = _FishBound.extents.x > 150 ? 6 : _FishBound.extents.x > 100 ? 5 : 2;

			// Offsets stay within 35% of the half-extents; extents (200, 80) give x in ±70 and y
			// in ±28.
			Vector3 _MaxSpawnRect = _FishBound.extents * 0.35f;

			for (int i = 0; i < _iEffectNum; i++)
			{
				Vector3 _Point = Vector3.zero;
				Vector3 _Shift = Vector3.zero;

				_Shift.x = UnityEngine.Random.Range(-_MaxSpawnRect.x, _MaxSpawnRect.x);
				_Shift.y = UnityEngine.Random.Range(-_MaxSpawnRect.y, _MaxSpawnRect.y);

				// The fish's game-logic position is converted to Unity space before the random
				// shift is added.
				_Point =  Fish2D.cocos2Unity( _Fish.craft.vPosition)+ _Shift;

				float _EffectSize = _FishBound.extents.x > 150 ? 2f : _FishBound.extents.x > 100 ? 1.2f : 0.5f;
				Vector3 _ScaleVec = new Vector3(_EffectSize, _EffectSize, 1);

				// Spawning is asynchronous. Scale and the 3-second lifetime are applied inside the
				// callback once the effect exists.
				SourceManager.Instance.SpawnEffect("FireExplosionEffect", _Point, Quaternion.identity, (_Obj) =>
				{
					var _Effect = _Obj;
					_Effect.transform.localScale = _ScaleVec;

					var _Script = _Effect.GetComponent<FishBurnEffect>();
					_Script.Init(3f);
				});
			}
		}

		//Create burn skill CrabKing Efffect
		public void CreateDieFishBurneffect(List<Fish2D> DieFishList)
		{
			for (int i = 0; i < DieFishList.Count; i++)
			{
				Fish2D _Fish = DieFishList[i];
				CreateDieFishBurneffect (_Fish);
			}
		}

		//Create burn skill CrabKing Efffect
		public void CreateDieFishBurneffect(int[] DieFishList)
		{
			for (int i = 0; i < DieFishList.Length; i++)
			{
				// Ids that resolve to no fish give null, which the single-fish overload skips.
				Fish2D _Fish = FishMaintainer.Instance.GetFishBySID(DieFishList[i]);
				CreateDieFishBurneffect(_Fish);
			}
		}
		#endregion Recieve>

        #region King Spider Crab
        /// <summary>
        /// The King Spider methods forward unchanged to the crab handler, which holds that skill's
        /// state.
        /// </summary>
        public void KingSpiderEnter()
        {
            m_KingSpiderCrab.OnKingEnterEvent();
        }

        public void KingSpiderLeave()
        {
            m_KingSpiderCrab.OnKingLeaveEvent();
        }

        public void KingSpiderSync(JSON data)
        {
            m_KingSpiderCrab.SyncKingSpider(data);
        }

        public bool KingSpiderSyncFish(int sid, Fish2D fish)
        {
           return m_KingSpiderCrab.SyncKingSpiderFishCheck(sid, fish);
        }
        #endregion
        
        /// <summary>
        /// Give other code direct access to the two skill-card handlers created in SetSkillObjects.
        /// </summary>
        public Skc_SkillElectricObject getSkcElectricObject() {
            return m_Skc_Electric;
        }
        public Skc_SkillDrillObject getSkcDrillObject() {
            return m_Skc_Drill;
        }
    }
}
