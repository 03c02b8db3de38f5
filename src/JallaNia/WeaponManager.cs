/*
 * Runs the local player's firing and replays other seats' shots in a four-seat fish-shooting
 * scene. Each frame Update ticks unscaled cooldowns, checks CheckFireRequirements, and calls
 * PlayerShoot, which picks one mode from the skill flags (thunder, thunder-two, violent, lock or
 * normal), spawns bullets through BulletHandler and sends the matching request through
 * WeaponSystem. Remote shots arrive through OtherPlayerShootData into per-seat queues, and
 * OtherPlayerShoot replays them one per gap. The seat-indexed arrays (m_WeaponUIManager,
 * m_ShootQueueData, m_LockTarget, m_changeGunStatus) are shared by these paths, with seats 0–1 and
 * 2–3 aimed as two facing rows. Start must run before Update because it builds the queues and
 * fetches the systems that Update uses.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnitySteer2D.Behaviors;

namespace JallaNia
{
	public class WeaponManager : MonoBehaviour
	{
		/// <summary>
		/// Singleton set in Awake and cleared in OnDestroy; if several instances wake, the last one
		/// wins.
		/// </summary>
		public static WeaponManager Instance;

		protected WeaponDrill m_WeaponDrill;

		protected PlayerUIManager m_PlayerUIManager;

		[SerializeField]
		protected MainGameHandler m_MainGameHandler;

		[SerializeField]
		protected BulletHandler m_BulletHandler;

		protected InputController m_InputController;

		private WeaponSystem m_WeaponSys;

		protected ValriZo.GameSystem m_GameSystem;

		/// <summary>
		/// Search region centred on the origin that is passed to
		/// FishMaintainer.GetTargetableOddsFish when another seat's locked shot needs a replacement
		/// fish.
		/// </summary>
		protected Bounds m_Bounds = new Bounds(Vector3.zero, new Vector3(1136f, 640f, 1000f));

		public WeaponUIManager[] m_WeaponUIManager;

		[NonSerialized]
		public WeaponLocked m_WeaponLocked;

		private SkillSystem m_SkillSys;

		public float CanClickUI_Time = 0.5f;

		[NonSerialized]
		public float AFK_Time = 0f;

		[NonSerialized]
		public float m_AFK_TimeCoolDown = 0f;

		protected float m_AFKCountTime = 0f;

		protected float m_NoAFKCountTime = 0f;

		private bool isAFK_Flag = true;

		private FishMaintainer m_FishMaintainer;

		/// <summary>
		/// One entry per seat, created in Start. Each holds that seat's queued remote shots and a
		/// countdown that gates when the next one may be replayed.
		/// </summary>
		protected ShootQueueData[] m_ShootQueueData;

		/// <summary>
		/// Backing field for m_bEnableFire; always write through the property so that
		/// EnableFireEvent listeners are told.
		/// </summary>
		private bool _bEnableFire;

		/// <summary>
		/// Seconds written to m_fCurrShootDelay after a local shot. Weapon id 50001 uses
		/// m_fShootGap and any other weapon uses the matching special-gun gap.
		/// </summary>
		public float m_fShootGap = 0.22f;

		public float m_fSpecialGunShootGap = 0.15f;

		public float m_fSpecialGunLockShootGap = 0.12f;

		public float m_fSpecialGunViolentShootGap = 0.1f;

		protected float m_fLockShootGap = 0.15f;

		/// <summary>
		/// Counts down in unscaled time every Update. CheckFireRequirements refuses to fire while
		/// it is positive, and a mouse-down zeroes it so a click can fire on the next frame.
		/// </summary>
		protected float m_fCurrShootDelay;

		/// <summary>
		/// Local bullets believed to be in flight. It rises on each local shot and falls in
		/// HitFishRequest and OnViolentHit; CheckFireRequirements refuses once it reaches 20.
		/// </summary>
		protected int m_iLiveBulletNum;

		protected float m_fBulletLifeTime = 10f;

		protected const int m_TOTAL_WEAPONS = 4;

		protected Vector2 m_vShootPos;

		protected float m_fRotateAngle;

		/// <summary>
		/// Shots accepted in the current one-second window. m_fSceDelayTime times the window, and
		/// once the count passes m_ONE_SCE_SHOOT_MAX_COUNT, firing is refused until the window
		/// expires.
		/// </summary>
		protected int m_iOneSceShootCount;

		protected int m_ONE_SCE_SHOOT_MAX_COUNT = 20;

		protected float m_fSceDelayTime = 1f;

		[NonSerialized]
		public int[] m_iViolentBulletNumber = new int[] { 2, 2, 2, 2 };

		/// <summary>
		/// Offsets added to a weapon id to form a special bullet type. For example, weapon 50001 in
		/// a violent burst gives type 51001 (PlayerShoot adds the literal 1000, which equals this
		/// value).
		/// </summary>
		private const int m_iViolentBullet = 1000;

		private const int m_iThunderBullet = 2000;

		[NonSerialized]
		public int[] m_NormalGunType = new int[] { 50001, 50002 };

		/// <summary>
		/// Gun change waiting for each seat, with -1 meaning none. ChangeWeapon stores a value here
		/// while a gun skill is active, and OnSkillRemove applies it and resets the slot.
		/// </summary>
		private int[] m_changeGunStatus = new int[] { -1, -1, -1, -1 };

		/// <summary>
		/// Skill types for which IsUsingGunSkill reports true, which makes gun changes wait until
		/// such a skill is removed.
		/// </summary>
		private readonly List<ESkillType> m_useGunTypes = new List<ESkillType>
		{
			ESkillType.Electric,
			ESkillType.Drill,
			ESkillType.FireStorm,
			ESkillType.Lock,
			ESkillType.Ts_skc_electric,
			ESkillType.Violent,
			ESkillType.Wheel,
			ESkillType.Thunder,
			ESkillType.ThunderTwo,
			ESkillType.Ts_skc_drill
		};

		/// <summary>
		/// Set to the burst size minus one after a local violent burst and decremented by
		/// ViolentShootShow. PlayerShoot starts a new violent burst only when it is 0 or less.
		/// </summary>
		private int m_lViolentBullet;

		protected List<string> m_EmptyList = new List<string>();

		/// <summary>
		/// Last target object chosen for each seat. ViolentShootShow reads the main seat's entry
		/// after its delay to aim the follow-up bullet.
		/// </summary>
		[NonSerialized]
		public GameObject[] m_LockTarget = new GameObject[4];

		/// <summary>
		/// Once true, Update stops calling DelayDestroyHint after accepted shots.
		/// </summary>
		protected bool m_bHintDestroyed;

		[NonSerialized]
		public bool m_bLockSkill;

		[NonSerialized]
		public bool m_bViolentSkill;

		[NonSerialized]
		public bool m_bThunderSkill;

		[NonSerialized]
		public bool m_bThunderTwoSkill;

		[NonSerialized]
		public bool m_bCanTurnWeapon;

		[NonSerialized]
		public bool m_bIsSelfUsingSK;

		protected bool m_bIsAutoChangeBet;

		protected bool m_bIsAutoShootOnTemp;

		protected bool m_bIsPauseAutoShootTemp;

		/// <summary>
		/// Read by Update as a fire trigger alongside the mouse button and auto-shoot, and cleared
		/// when the player's money is too low.
		/// </summary>
		protected bool m_bIsSpaceKeyDown;

		[NonSerialized]
		public int m_iIsTurnKeyDown;

		/// <summary>
		/// Seconds between local thunder volleys.
		/// </summary>
		private float m_thunderspeed = 0.11f;

		private int m_lThunderBullet;

		[NonSerialized]
		public int m_thunderbulletsum = 3;

		/// <summary>
		/// Lock target handed to ShootInThunder when another seat is in thunder mode.
		/// </summary>
		public int m_otherthundertarget;

		private int m_THUNDER_ONE_SCE_SHOOT_MAX_COUNT = 11;

		/// <summary>
		/// Local thunder volleys in the current window. Update zeroes it each time
		/// m_thunderBulletCounter drops below 0, so CheckFireRequirements caps it at 11 per roughly
		/// one second.
		/// </summary>
		private int m_thunderBulletCount;

		private float m_thunderBulletCounter = 1f;

		/// <summary>
		/// The thunder-two fields below mirror the thunder ones: speed, volley size, target for
		/// other seats, per-window cap, count and window timer.
		/// </summary>
		private float m_fThunderTwoSpeed = 0.11f;

		private int m_iThunderTwoBullet;

		[NonSerialized]
		public int m_iThunderTwoBulletSum = 4;

		public int m_iOtherThunderTwoTarget;

		private int m_ITHUNDERTWO_ONE_SCE_SHOOT_MAX_COUNT = 11;

		private int m_IThunderTwoBulletCount;

		private float m_FThunderTwoBulletCounter = 1f;

		/// <summary>
		/// Bonus fish per seat, filled by SetBonusFishList. A local thunder-two volley reads its
		/// seat's entry with the indexer, so the list must be set before that, or the lookup throws
		/// KeyNotFoundException.
		/// </summary>
		private Dictionary<int, List<int>> m_BonusFishList = new Dictionary<int, List<int>>();

		/// <summary>
		/// Bullet type ids passed to BulletHandler for the thunder ball, its fake variant and the
		/// serial drill bullet.
		/// </summary>
		private int ThunderBallID = 57001;

		private int FakeThunderBallID = 58001;

		private int SerialDrillBulletID = 59001;

		/// <summary>
		/// Source of the numeric part of local bullet IDs; Awake sets its MaxNumber to 255.
		/// </summary>
		protected SerialNumber m_SerialNumber = new SerialNumber();

		/// <summary>
		/// The setter raises EnableFireEvent on every assignment, even when the value does not
		/// change.
		/// </summary>
		public bool m_bEnableFire
		{
			get
			{
				return this._bEnableFire;
			}
			set
			{
				this._bEnableFire = value;
				if (this.EnableFireEvent != null)
				{
					this.EnableFireEvent(value);
				}
			}
		}

		/// <summary>
		/// Setting this refreshes the auto-shoot icon through SetAutoShootImage, which uses
		/// m_PlayerUIManager. That field is assigned only in InitToEnablePlayersActions.
		/// </summary>
		public bool m_bAutoShootOn
		{
			get
			{
				return this.m_bIsAutoShootOnTemp;
			}
			set
			{
				this.m_bIsAutoShootOnTemp = value;
				this.SetAutoShootImage(false, false);
			}
		}

		public bool m_bPauseAutoShoot
		{
			get
			{
				return this.m_bIsPauseAutoShootTemp;
			}
			set
			{
				this.m_bIsPauseAutoShootTemp = value;
				this.SetAutoShootImage(false, false);
			}
		}

		/// <summary>
		/// True only when auto-shoot is on and not paused. Pausing suppresses auto fire without
		/// clearing the on flag, so unpausing resumes it.
		/// </summary>
		public bool IsAutoShoot
		{
			get
			{
				return this.m_bIsAutoShootOnTemp && !this.m_bIsPauseAutoShootTemp;
			}
		}

		public event Action<int, int, int, string> ShootCallbackEvent;

		public event Action<int, double> CountMoney;

		/// <summary>
		/// Runtime type name, so a subclass reports its own name rather than WeaponManager.
		/// </summary>
		public string RegisterName
		{
			get
			{
				return base.GetType().Name;
			}
		}

		public event Action<bool> EnableFireEvent;

		/// <summary>
		/// Registers the singleton and adds the WeaponDrill component before any Start runs.
		/// </summary>
		public virtual void Awake()
		{
			WeaponManager.Instance = this;
			this.m_SerialNumber.MaxNumber = 255;
			this.AddWeaponCtrls();
		}

		/// <summary>
		/// Fetches the game, weapon and skill systems, logging each one it cannot find. It then
		/// adds WeaponLocked if none was assigned, resolves the per-seat UI managers, builds the
		/// four shoot queues, enables fire and subscribes to mouse-down.
		/// </summary>
		public virtual void Start()
		{
			this.m_GameSystem = ValriZo.GameClient.Instance.getGameSystem();
			if (this.m_GameSystem == null)
			{
				global::Debug.LogError("weaponManager get m_GameSystem fail!");
			}
			this.m_WeaponSys = (ValriZo.GameClient.Instance.getSystem("weapon") as WeaponSystem);
			if (this.m_WeaponSys == null)
			{
				global::Debug.LogError("Get WeaponSystem fail!");
			}
			this.m_SkillSys = ValriZo.GameClient.Instance.getSkillSystem();
			if (this.m_SkillSys == null)
			{
				global::Debug.LogError("Get SkillSystem fail!");
			}
			else
			{
				// OnSkillRemove applies a gun change that was deferred while a gun skill was
				// active.
				this.m_SkillSys.Event_SkillRemove += this.OnSkillRemove;
			}
			this.m_InputController = InputController.Instance;
			if (this.m_WeaponLocked == null)
			{
				this.m_WeaponLocked = base.gameObject.AddComponent<WeaponLocked>();
			}
			this.SetWeaponUIManagers();
			this.m_iLiveBulletNum = 0;
			// Fixed at four seats; every seat index used elsewhere must fall in 0–3.
			this.m_ShootQueueData = new ShootQueueData[4];
			for (int i = 0; i < this.m_ShootQueueData.Length; i++)
			{
				ShootQueueData shootQueueData = new ShootQueueData();
				shootQueueData.fShootGapCountdown = 0f;
				shootQueueData.ShootDataList.Clear();
				this.m_ShootQueueData[i] = shootQueueData;
			}
			this.m_bEnableFire = true;
			this.m_InputController.MouseLeftBtnDown += this.OnShootWhenMouseDown;
		}

		public virtual void Update()
		{
			// Unscaled time keeps the shot cooldowns running even if Time.timeScale is changed.
			this.m_fCurrShootDelay -= Time.unscaledDeltaTime;
			this.m_fSceDelayTime -= Time.unscaledDeltaTime;
			this.m_thunderBulletCounter -= Time.unscaledDeltaTime;
			this.m_FThunderTwoBulletCounter -= Time.unscaledDeltaTime;
			// Restarts the thunder and thunder-two counting windows, turning their counts into
			// per-second caps.
			if (this.m_thunderBulletCounter < 0f)
			{
				this.m_thunderBulletCounter = 1f;
				this.m_thunderBulletCount = 0;
			}
			if (this.m_FThunderTwoBulletCounter < 0f)
			{
				this.m_FThunderTwoBulletCounter = 1f;
				this.m_IThunderTwoBulletCount = 0;
			}
			for (int i = 0; i < this.m_ShootQueueData.Length; i++)
			{
				if (this.m_ShootQueueData[i] != null)
				{
					this.m_ShootQueueData[i].fShootGapCountdown -= Time.unscaledDeltaTime;
				}
			}
			// Without a game system the frame ends here, so CheckAFK and remote shot replay are
			// skipped too.
			int mainPlayerSeat = -1;
			if (this.m_GameSystem != null)
			{
				mainPlayerSeat = this.m_GameSystem.getMainPlayerSeat();
			}
			else
			{
				return;
			}
			this.CheckAFK();
			if (this.m_InputController.GetMouseLeftBtnPress() || this.IsAutoShoot || this.m_bIsSpaceKeyDown)
			{
				// Only a held mouse button updates the aim; auto-shoot and the space key reuse the
				// last m_vShootPos and m_fRotateAngle.
				if (this.m_InputController.GetMouseLeftBtnPress())
				{
					this.m_vShootPos = this.m_InputController.GetMousePos();
					this.m_fRotateAngle = this.GetRotateAngle(this.m_vShootPos, mainPlayerSeat);
				}
				if (mainPlayerSeat < 0 || this.m_WeaponUIManager.Length < mainPlayerSeat || this.m_WeaponUIManager[mainPlayerSeat] == null)
				{
					return;
				}
				if (this.m_bCanTurnWeapon)
				{
					this.m_WeaponUIManager[mainPlayerSeat].TurnWeaponDirection(this.m_fRotateAngle);
				}
				ValriZo.Player mainPlayer = this.m_GameSystem.getMainPlayer();
				// Any positive result means every requirement passed; negative codes are reasons
				// to skip this frame.
				int fireCheck = this.CheckFireRequirements(mainPlayer);
				if (fireCheck > 0)
				{
					if (mainPlayer != null)
					{
						double uiMoney = PlayerUIManager.Instance.GetPlayerUICtrl(this.m_GameSystem.getMainPlayerSeat()).GetUiMoney();
						double bet_value = mainPlayer.bet_value;
						// Checks the money shown in the UI against the current bet. If the player
						// cannot cover one shot, auto-shoot is turned off locally and on the
						// server instead of firing.
						if (uiMoney <= 0.0 || uiMoney < bet_value)
						{
							this.m_bAutoShootOn = false;
							this.SetAutoShootImage(false, false);
							int mainPlayerSeat2 = ValriZo.GameClient.Instance.getGameSystem().getMainPlayerSeat();
							this.m_WeaponSys.SendPlayerAuto(mainPlayerSeat2, false);
							if (PopWindow_Global.Instance)
							{
								PlayerUIManager.Instance.OnOpenFlashAdTaco();
								this.m_bIsSpaceKeyDown = false;
							}
						}
						else
						{
							this.PlayerShoot(this.m_vShootPos, -1);
						}
					}
					else
					{
						global::Debug.Log("m_GameSystem.getPlayer() error", global::Debug.PrintLevel.all);
					}
					// Hints are closed after the first accepted shot attempt, and then no more
					// while m_bHintDestroyed stays true.
					if (!this.m_bHintDestroyed)
					{
						this.DelayDestroyHint();
					}
				}
			}
			// Remote seats are replayed every frame, whether or not the local player fired.
			this.OtherPlayerShoot();
		}

		/// <summary>
		/// Returns 1 when the local player may fire, otherwise a negative code; -3 and -5 each
		/// cover two different limits. The checks run in order, so the per-second counter is only
		/// incremented by calls that got past the earlier checks. Example: within one window, the
		/// 21st call that reaches it is refused, and refusals keep counting until m_fSceDelayTime
		/// runs out and the count restarts at 1.
		/// </summary>
		private int CheckFireRequirements(ValriZo.Player player)
		{
			if (!this.m_bEnableFire)
			{
				return -1;
			}
			if (this.m_fCurrShootDelay > 0f)
			{
				return -2;
			}
			if (this.m_iLiveBulletNum >= 20)
			{
				SystemMsgManager.Instance.UpdateSystemMsg("SYS_BULLET_MAX", ESystemMsgType.NormaldMsg);
				return -3;
			}
			if (this.m_thunderBulletCount >= this.m_THUNDER_ONE_SCE_SHOOT_MAX_COUNT)
			{
				global::Debug.LogError("thunderBullet on limit");
				return -3;
			}
			if (this.m_IThunderTwoBulletCount >= this.m_ITHUNDERTWO_ONE_SCE_SHOOT_MAX_COUNT)
			{
				global::Debug.LogError("thunderTwoBullet on limit!");
				return -5;
			}
			if (player == null)
			{
				global::Debug.LogError("CheckFireRequirements  !!! player  ");
				return -4;
			}
			if (this.m_fSceDelayTime > 0f)
			{
				if (++this.m_iOneSceShootCount > this.m_ONE_SCE_SHOOT_MAX_COUNT)
				{
					return -5;
				}
			}
			else
			{
				this.m_iOneSceShootCount = 1;
				this.m_fSceDelayTime = 1f;
			}
			// An active warning panel blocks fire; this check runs after the per-second counter
			// has already been incremented.
			if (PopWindow_Global.Instance.WarningPanel.activeSelf)
			{
				SystemMsgManager.Instance.UpdateSystemMsg("SYS_BULLET_NET", ESystemMsgType.NormaldMsg);
				return -8;
			}
			return 1;
		}

		/// <summary>
		/// Frees one live-bullet slot per report and forwards the bullet IDs and fish IDs to the
		/// skill system as a JSON object.
		/// </summary>
		public void OnViolentHit(List<string> _BulletIDs, List<int> _FishIDs, int _type)
		{
			this.m_iLiveBulletNum--;
			JSON _data = new JSON();
			_data["1"] = _BulletIDs;
			_data["7"] = _FishIDs;
			this.m_SkillSys.OnViolentHit(_data);
		}

		/// <summary>
		/// Re-enables fire and turning and gives the main player a default aim 100 units in front
		/// of the gun. Seats 0–1 aim upward (+y) and seats 2–3 aim downward. Example: a seat-0 gun
		/// at (0,-300) aims at (0,-200), giving angle 0.
		/// </summary>
		public void InitToEnablePlayersActions()
		{
			this.m_bEnableFire = true;
			this.m_bCanTurnWeapon = true;
			if (this.m_PlayerUIManager == null)
			{
				this.m_PlayerUIManager = PlayerUIManager.Instance;
			}
			int mainPlayerSeat = this.m_GameSystem.getMainPlayerSeat();
			Vector2 aimPos = this.m_MainGameHandler.GetWeaponPos(mainPlayerSeat);
			if (mainPlayerSeat < 2)
			{
				aimPos.y += 100f;
			}
			else
			{
				aimPos.y -= 100f;
			}
			this.m_vShootPos = aimPos;
			this.m_fRotateAngle = this.GetRotateAngle(this.m_vShootPos, mainPlayerSeat);
		}

		/// <summary>
		/// Toggles auto-shoot and reports it to the server, except in the pk level. The toggle is
		/// refused while the main seat has active skills, the player is self-using a skill, and
		/// none of the lock, violent, thunder or thunder-two flags is set.
		/// </summary>
		public virtual void HandleAutoShoot()
		{
			int mainPlayerSeat = ValriZo.GameClient.Instance.getGameSystem().getMainPlayerSeat();
			if (this.m_WeaponUIManager[mainPlayerSeat].UsingSkills.Count > 0 && this.m_bIsSelfUsingSK && !this.m_bLockSkill && !this.m_bViolentSkill && !this.m_bThunderSkill && !this.m_bThunderTwoSkill)
			{
				return;
			}
			this.m_bAutoShootOn = !this.m_bAutoShootOn;
			if (GameLogic_Lobby.Instance != null && GameLogic_Lobby.Instance.gameLevel != GameLogic_Lobby.GameLevel.pk)
			{
				this.m_WeaponSys.SendPlayerAuto(mainPlayerSeat, this.m_bAutoShootOn);
			}
		}

		/// <summary>
		/// With AlwaysSetImage, the icon is forced to active and the method returns without
		/// touching the speed animation or sound. Otherwise the icon and speed animation follow
		/// IsAutoShoot, and the on sound plays whenever auto-shoot is effective and no self skill
		/// is in use.
		/// </summary>
		public void SetAutoShootImage(bool AlwaysSetImage = false, bool active = false)
		{
			if (AlwaysSetImage)
			{
				this.m_PlayerUIManager.HandleAutoShoot(active);
				return;
			}
			if (this.IsAutoShoot)
			{
				this.m_PlayerUIManager.HandleAutoShoot(true);
				PlayerUIManager.Instance.SetWeaponSpeedInconAnimation(1);
			}
			else
			{
				this.m_PlayerUIManager.HandleAutoShoot(false);
				PlayerUIManager.Instance.SetWeaponSpeedInconAnimation(0);
			}
			if (AudioManager.Instance != null && !this.m_bIsSelfUsingSK && this.IsAutoShoot)
			{
				AudioManager.Instance.PlayOneShot("autoon", 1f);
			}
		}

		public void ForceSetShootPos(Vector2 ShootPos, int SeatID)
		{
			this.m_vShootPos = ShootPos;
			this.m_fRotateAngle = this.GetRotateAngle(this.m_vShootPos, SeatID);
		}

		/// <summary>
		/// Closes every visible user-info hint and player-UI hint. m_bHintDestroyed is set only if
		/// a user-info hint was found, so calls keep coming from Update until one is.
		/// </summary>
		public void DelayDestroyHint()
		{
			for (int i = 0; i < this.m_MainGameHandler.GetUserInfoHandler().Length; i++)
			{
				UserInfoHandler userInfoHandler = this.m_MainGameHandler.GetUserInfoHandler(i);
				if (null != userInfoHandler && userInfoHandler.GetHintActive())
				{
					if (PlayerUIManager.Instance.Event_SkillLoopTip != null)
					{
						PlayerUIManager.Instance.Event_SkillLoopTip(false);
					}
					userInfoHandler.DestroyHint();
					this.m_bHintDestroyed = true;
				}
			}
			for (int j = 0; j < this.m_MainGameHandler.GetPlayerUICtrl().Length; j++)
			{
				PlayerUICtrl playerUICtrl = this.m_MainGameHandler.GetPlayerUICtrl(j);
				if (null != playerUICtrl && playerUICtrl.GetHintActive())
				{
					playerUICtrl.CloseHint();
				}
			}
		}

		/// <summary>
		/// Handles only the main seat's bullets. A live-bullet slot is freed before the empty-list
		/// check, so a report with no dead fish still releases its slot without sending a hit
		/// request.
		/// </summary>
		public virtual void HitFishRequest(string strBulletID, int iBulletType, List<int> dieFishList, int iSeatID)
		{
			if (iSeatID != this.m_GameSystem.getMainPlayerSeat())
			{
				return;
			}
			this.m_iLiveBulletNum--;
			if (dieFishList == null || dieFishList.Count == 0)
			{
				global::Debug.LogError("HitFishRequest dieFishList is null or empty ");
				return;
			}
			if (iSeatID == this.m_GameSystem.getMainPlayerSeat())
			{
				this.m_WeaponSys.SendHitRequest(strBulletID, iBulletType, dieFishList);
			}
		}

		/// <summary>
		/// Mode priority is thunder, then thunder-two, then violent, then lock, then normal, and
		/// each mode overrides the delay just set. A bullet ID is created only for the lock and
		/// normal paths, and the thunder paths never add to the live-bullet count.
		/// </summary>
		public virtual void PlayerShoot(Vector2 vShootPos, int iBulletType = -1)
		{
			int seat = this.m_GameSystem.getMainPlayerSeat();
			this.m_fCurrShootDelay = this.m_fShootGap;
			int weaponId = this.m_GameSystem.getMainPlayer().weapon;
			if (weaponId != 50001)
			{
				this.m_fCurrShootDelay = this.m_fSpecialGunShootGap;
			}
			// When a main player exists, weaponId always ends up as that player's weapon, and
			// iBulletType falls back to the same weapon when passed as -1.
			ValriZo.Player mainPlayer = ValriZo.Global.Instance.GameClient().getGameSystem().getMainPlayer();
			if (mainPlayer != null)
			{
				if (iBulletType == -1)
				{
					iBulletType = mainPlayer.weapon;
				}
				if (iBulletType == -1)
				{
					weaponId = iBulletType;
				}
				else
				{
					weaponId = mainPlayer.weapon;
				}
			}
			else
			{
				global::Debug.LogError("m_GameSystem.getPlayer(" + this.m_GameSystem.getMainPlayerSeat() + ") = null");
			}
			if (this.m_bThunderSkill)
			{
				this.m_fCurrShootDelay = this.m_thunderspeed;
				base.StartCoroutine(this.ShootInThunder(weaponId + m_iThunderBullet, this.m_thunderbulletsum, seat, -1));
				return;
			}
			if (this.m_bThunderTwoSkill)
			{
				this.m_fCurrShootDelay = this.m_fThunderTwoSpeed;
				base.StartCoroutine(this.ShootInThunderTwo(weaponId + m_iThunderBullet, this.m_iThunderTwoBulletSum, seat, -1));
				return;
			}
			// Violent delay example: with weapon 50001 and a burst of 2 it is 0.22 / 2 = 0.11 s,
			// while other weapons use 0.1 s. A new burst starts only after the previous one has
			// run down m_lViolentBullet.
			if (this.m_bViolentSkill)
			{
				this.m_fCurrShootDelay = this.m_fShootGap / (float)this.m_iViolentBulletNumber[seat];
				if (weaponId != 50001)
				{
					this.m_fCurrShootDelay = this.m_fSpecialGunViolentShootGap;
				}
				if (this.m_lViolentBullet <= 0)
				{
					base.StartCoroutine(this.ShootInViolent(weaponId + 1000, new string[this.m_iViolentBulletNumber[seat]], seat, -1));
				}
				return;
			}
			string bulletId = this.CreateBulletID(seat);
			// Lock mode counts the bullet and plays the sound only if ShootInLock found a target;
			// ShootInLock sends the network request itself.
			if (this.m_bLockSkill)
			{
				this.m_fCurrShootDelay = this.m_fLockShootGap;
				if (weaponId != 50001)
				{
					this.m_fCurrShootDelay = this.m_fSpecialGunLockShootGap;
				}
				if (this.ShootInLock(bulletId, iBulletType, seat, -1))
				{
					this.m_iLiveBulletNum++;
					if (AudioManager.Instance != null)
					{
						AudioManager.Instance.PlayOneShot("03_shoot", 1f);
					}
				}
			}
			else
			{
				// The normal shot is drawn locally before the request is sent, so the bullet
				// appears without waiting for the server.
				this.VisualEffects(seat, bulletId, weaponId, iBulletType, vShootPos, 0f);
				this.HandleShootNetwork(vShootPos, bulletId, -1);
				this.m_iLiveBulletNum++;
				if (AudioManager.Instance != null)
				{
					AudioManager.Instance.PlayOneShot("03_shoot", 1f);
				}
			}
		}

		private void HandleViolentShoowNetwork(List<string> sBulletID, int target)
		{
			this.m_WeaponSys.ViolentShoot(target, sBulletID);
		}

		private void HandleThunderShootNetwork(List<string> sBulletID, int target)
		{
			this.m_WeaponSys.ThunderShoot(target, sBulletID);
		}

		private void HandleThunderTwoShootNetwork(List<string> sBulletID, int target, List<int> bonusFishID)
		{
			this.m_WeaponSys.ThunderTwoShoot(target, sBulletID, bonusFishID);
		}

		/// <summary>
		/// A positive target sid sends a lock shot. Any other value, including 0, sends a free shot
		/// at the aim point with coordinates truncated to integers.
		/// </summary>
		private void HandleShootNetwork(Vector2 vShootPos, string sBulletID, int target = -1)
		{
			if (target > 0)
			{
				this.m_WeaponSys.LockShoot(target, sBulletID);
			}
			else
			{
				this.m_WeaponSys.Shoot((int)vShootPos.x, (int)vShootPos.y, sBulletID);
			}
		}

		/// <summary>
		/// Draws one shot for any seat, aimed at vShootPos. The direction is the raw offset from
		/// the gun base, but when the angle was clamped to exactly ±90 that offset could point past
		/// the barrel, so a horizontal unit vector is used instead (+x for 90, -x for -90). Normal
		/// shots pass a lifetime of 0 to CreateBullet.
		/// </summary>
		public virtual void VisualEffects(int iSeatID, string sBulletID, int iGunType, int iBulletType, Vector2 vShootPos, float fBulletLifeTime = 0f)
		{
			float rotateAngle = this.GetRotateAngle(vShootPos, iSeatID);
			Vector3 direction = this.GetShootDirection(vShootPos, iSeatID);
			if (rotateAngle == 90f)
			{
				direction.x = 1f;
				direction.y = 0f;
			}
			else if (rotateAngle == -90f)
			{
				direction.x = -1f;
				direction.y = 0f;
			}
			// The main seat uses the single-argument TurnWeaponDirection overload and other seats
			// pass their seat index.
			if (iSeatID == this.m_GameSystem.getMainPlayerSeat())
			{
				this.m_WeaponUIManager[iSeatID].TurnWeaponDirection(rotateAngle);
			}
			else
			{
				this.m_WeaponUIManager[iSeatID].TurnWeaponDirection(rotateAngle, iSeatID);
			}
			this.m_BulletHandler.CreateBullet(direction, iSeatID, sBulletID, iBulletType, fBulletLifeTime, string.Empty, null);
			this.m_WeaponUIManager[iSeatID].ShootSparkles();
			if (this.ShootCallbackEvent != null)
			{
				this.ShootCallbackEvent(iSeatID, iGunType, iBulletType, sBulletID);
			}
		}

		/// <summary>
		/// Returns the barrel angle in degrees from atan2(dx, dy), measured from +y toward +x,
		/// where dx and dy are the floored offsets from the gun base. An invalid seat returns 0.
		/// Bottom-row seats (0–1) are clamped to [-90, 90]. Other top-row seats are pushed out of
		/// the open interval (-90, 90), so 45 becomes 90, but an exact 0 stays 0.
		/// </summary>
		public float GetRotateAngle(Vector2 vShootPos, int iSeatID)
		{
			if (iSeatID < 0 || this.m_WeaponUIManager.Length < iSeatID || this.m_WeaponUIManager[iSeatID] == null)
			{
				global::Debug.Log("Data not init yet, iSeatID = " + iSeatID, global::Debug.PrintLevel.all);
				return 0f;
			}
			float offsetX = -this.m_WeaponUIManager[iSeatID].GetGunBasePos().x;
			float offsetY = -this.m_WeaponUIManager[iSeatID].GetGunBasePos().y;
			float angle = Mathf.Atan2(Mathf.Floor(vShootPos.x + offsetX), Mathf.Floor(vShootPos.y + offsetY)) * 57.29578f;
			int mainPlayerSeat = this.m_GameSystem.getMainPlayerSeat();
			bool isMainPlayerTopRow = mainPlayerSeat >= 2;
			bool isSeatTopRow = iSeatID >= 2;
			float maxAngle = 90f;
			if (isMainPlayerTopRow)
			{
				if (isSeatTopRow)
				{
					if (mainPlayerSeat == iSeatID)
					{
						// When the main player sits in the top row, its own angle is mirrored to
						// its view. Example: gun at (0,300) and target (100,200) give raw
						// atan2(100,-100) = 135, and 180 - 135 = 45, which is kept.
						angle = angle * -1f + 180f;
						angle %= 360f;
						if (angle > 180f)
						{
							angle -= 360f;
						}
						if (angle > maxAngle)
						{
							angle = maxAngle;
						}
						if (angle < -maxAngle)
						{
							angle = -maxAngle;
						}
					}
					else
					{
						if (angle > 0f && angle < maxAngle)
						{
							angle = maxAngle;
						}
						if (angle < 0f && angle > -maxAngle)
						{
							angle = -maxAngle;
						}
					}
				}
				else
				{
					if (angle > maxAngle)
					{
						angle = maxAngle;
					}
					if (angle < -maxAngle)
					{
						angle = -maxAngle;
					}
				}
			}
			else if (isSeatTopRow)
			{
				if (angle > 0f && angle < maxAngle)
				{
					angle = maxAngle;
				}
				if (angle < 0f && angle > -maxAngle)
				{
					angle = -maxAngle;
				}
			}
			else
			{
				if (angle > maxAngle)
				{
					angle = maxAngle;
				}
				if (angle < -maxAngle)
				{
					angle = -maxAngle;
				}
			}
			return angle;
		}

		/// <summary>
		/// Nudges the current aim by isRight degrees, subtracting it for a top-row main player, and
		/// clamps the result to [-90, 90]. Example: a bottom-row aim of 88 with isRight 5 gives 93,
		/// which becomes 90.
		/// </summary>
		private float GetRotateAngleForKeyBoard(int isRight)
		{
			int mainPlayerSeat = this.m_GameSystem.getMainPlayerSeat();
			bool isMainPlayerTopRow = mainPlayerSeat >= 2;
			float maxAngle = 90f;
			float angle = this.m_fRotateAngle;
			if (isMainPlayerTopRow)
			{
				angle -= (float)isRight;
				angle %= 360f;
				if (angle > 180f)
				{
					angle -= 360f;
				}
				if (angle > maxAngle)
				{
					angle = maxAngle;
				}
				if (angle < -maxAngle)
				{
					angle = -maxAngle;
				}
			}
			else
			{
				angle += (float)isRight;
				if (angle > maxAngle)
				{
					angle = maxAngle;
				}
				if (angle < -maxAngle)
				{
					angle = -maxAngle;
				}
			}
			return angle;
		}

		/// <summary>
		/// Returns the unnormalized offset from the seat's gun base to the target. When it is
		/// stored in a Vector3, z is 0.
		/// </summary>
		private Vector2 GetShootDirection(Vector2 vShootPos, int iSeatID)
		{
			float offsetX = -this.m_WeaponUIManager[iSeatID].GetGunBasePos().x;
			float offsetY = -this.m_WeaponUIManager[iSeatID].GetGunBasePos().y;
			return new Vector2(vShootPos.x + offsetX, vShootPos.y + offsetY);
		}

		public Vector3 GetTurnWeaponDegree(int iSeatID, float rotateValue)
		{
			return this.m_WeaponUIManager[iSeatID].GetTurnWeaponDegree(iSeatID, rotateValue);
		}

		/// <summary>
		/// Queues a shot reported for another seat; the main seat's own reports are ignored. Each
		/// queue holds at most 20 entries, and the oldest is dropped first.
		/// </summary>
		public void OtherPlayerShootData(Vector3 vShootPos, int iGunType, string[] sBulletID, int iBulletType, int iSeatID = 0, int _Bet = -1, bool _isViolent = false, int target = -1)
		{
			if (iSeatID == this.m_GameSystem.getMainPlayerSeat())
			{
				return;
			}
			if (this.m_ShootQueueData[iSeatID].ShootDataList.Count >= 20)
			{
				this.m_ShootQueueData[iSeatID].ShootDataList.RemoveAt(0);
			}
			ShootData shootData = new ShootData();
			shootData.vShootPos = vShootPos;
			shootData.iGunType = iGunType;
			shootData.iBulletType = iBulletType;
			shootData.sBulletID = sBulletID;
			shootData.iBet = _Bet;
			shootData.target = target;
			shootData.isViolent = _isViolent;
			this.m_ShootQueueData[iSeatID].ShootDataList.Add(shootData);
		}

		/// <summary>
		/// For each seat, replays at most one queued shot when its countdown has expired and no
		/// drill, electric or firestorm skill is active. A shot the seat's UI money cannot cover is
		/// discarded without firing.
		/// </summary>
		private void OtherPlayerShoot()
		{
			for (int i = 0; i < this.m_ShootQueueData.Length; i++)
			{
				if (this.m_ShootQueueData[i].fShootGapCountdown <= 0f && this.m_ShootQueueData[i].ShootDataList.Count > 0 && this.OtherPlayerEnableShoot(i))
				{
					ShootData shootData = this.m_ShootQueueData[i].ShootDataList[0];
					PlayerUICtrl playerUICtrl = PlayerUIManager.Instance.GetPlayerUICtrl(i);
					if (null != playerUICtrl && playerUICtrl.GetUiMoney() >= shootData.iBet)
					{
						int weapon = ValriZo.GameClient.Instance.getGameSystem().getPlayer(i).weapon;
						// A queued violent shot falls through to the lock or normal path if the
						// skill system no longer reports violent mode for that seat. Lock and
						// normal replays use only the first bullet ID.
						if (shootData.isViolent && this.m_SkillSys.IsViolent(i))
						{
							base.StartCoroutine(this.ShootInViolent(weapon + 1000, shootData.sBulletID, i, shootData.target));
							this.m_ShootQueueData[i].fShootGapCountdown = this.m_fShootGap;
						}
						else if (shootData.target > 0)
						{
							this.ShootInLock(shootData.sBulletID[0], weapon, i, shootData.target);
							this.m_ShootQueueData[i].fShootGapCountdown = this.m_fLockShootGap;
						}
						else
						{
							this.VisualEffects(i, shootData.sBulletID[0], weapon, weapon, shootData.vShootPos, 0f);
							this.m_ShootQueueData[i].fShootGapCountdown = this.m_fShootGap;
						}
					}
					this.m_ShootQueueData[i].ShootDataList.Remove(shootData);
				}
				// Thunder and thunder-two volleys for other seats are started on each call while
				// the skill system reports that mode, independent of the queue countdown.
				if (this.m_SkillSys.IsThunder(i))
				{
					int mainPlayerSeat = this.m_GameSystem.getMainPlayerSeat();
					PlayerUICtrl playerUICtrl2 = PlayerUIManager.Instance.GetPlayerUICtrl(i);
					ValriZo.Player player = this.m_GameSystem.getPlayer(i);
					if (null != playerUICtrl2 && mainPlayerSeat != i && playerUICtrl2.GetUiMoney() >= player.bet_value)
					{
						int weapon2 = ValriZo.GameClient.Instance.getGameSystem().getPlayer(i).weapon;
						base.StartCoroutine(this.ShootInThunder(weapon2 + m_iThunderBullet, this.m_thunderbulletsum, i, this.m_otherthundertarget));
					}
				}
				else if (this.m_SkillSys.IsThunderTwo(i))
				{
					int mainPlayerSeat2 = this.m_GameSystem.getMainPlayerSeat();
					PlayerUICtrl playerUICtrl3 = PlayerUIManager.Instance.GetPlayerUICtrl(i);
					ValriZo.Player player2 = this.m_GameSystem.getPlayer(i);
					if (null != playerUICtrl3 && mainPlayerSeat2 != i && playerUICtrl3.GetUiMoney() >= player2.bet_value)
					{
						int weapon3 = ValriZo.GameClient.Instance.getGameSystem().getPlayer(i).weapon;
						base.StartCoroutine(this.ShootInThunderTwo(weapon3 + m_iThunderBullet, this.m_iThunderTwoBulletSum, i, this.m_iOtherThunderTwoTarget));
					}
				}
			}
		}

		/// <summary>
		/// Queue replay is paused while the seat uses drill, electric or firestorm, and the queued
		/// shots stay in place until then.
		/// </summary>
		private bool OtherPlayerEnableShoot(int seat)
		{
			return !this.GetSkillType(ESkillType.Drill, seat) && !this.GetSkillType(ESkillType.Electric, seat) && !this.GetSkillType(ESkillType.FireStorm, seat);
		}

		/// <summary>
		/// Fires one homing bullet at the seat's locked fish and returns false only when there is
		/// none. For other seats, if the angle fails CheckWeaponTurnDirection, untried fish inside
		/// m_Bounds are tried until one fits or none is left; the last one tried is kept. Only the
		/// main seat sends the lock request, carrying the original locked fish's sid.
		/// </summary>
		private bool ShootInLock(string sBulletID, int iBulletType, int iSeatID = 0, int target = -1)
		{
			Fish2D lockedTarget = this.m_WeaponLocked.GetLockedTarget(target, iSeatID);
			if (null == lockedTarget)
			{
				return false;
			}
			GameObject targetObject = lockedTarget.GetLockableCollider(null).gameObject;
			float angle = this.GetRotateAngle(targetObject.transform.position, iSeatID);
			int mainPlayerSeat = this.m_GameSystem.getMainPlayerSeat();
			if (iSeatID != mainPlayerSeat)
			{
				if (this.m_FishMaintainer == null)
				{
					this.m_FishMaintainer = FishMaintainer.Instance;
				}
				List<Fish2D> list = new List<Fish2D>();
				while (!this.CheckWeaponTurnDirection(angle, iSeatID, mainPlayerSeat))
				{
					Fish2D targetableOddsFish = this.m_FishMaintainer.GetTargetableOddsFish(this.m_Bounds, list, iSeatID);
					if (null == targetableOddsFish)
					{
						break;
					}
					list.Add(targetableOddsFish);
					targetObject = targetableOddsFish.GetLockableCollider(null).gameObject;
					angle = this.GetRotateAngle(targetObject.transform.position, iSeatID);
				}
			}
			this.m_LockTarget[iSeatID] = targetObject;
			Vector3 direction = this.GetShootDirection(targetObject.transform.position, iSeatID);
			this.m_BulletHandler.CreateBullet(direction, iSeatID, sBulletID, iBulletType, this.m_fBulletLifeTime, string.Empty, targetObject);
			this.m_WeaponUIManager[iSeatID].ShootSparkles();
			if (iSeatID == mainPlayerSeat)
			{
				this.m_WeaponUIManager[iSeatID].TurnWeaponDirection(angle);
			}
			else
			{
				this.m_WeaponUIManager[iSeatID].TurnWeaponDirection(angle, iSeatID);
			}
			if (iSeatID != mainPlayerSeat)
			{
				return true;
			}
			int targetSid = -1;
			if (null != lockedTarget)
			{
				targetSid = lockedTarget.sid;
			}
			this.HandleShootNetwork(targetObject.transform.position, sBulletID, targetSid);
			return true;
		}

		/// <summary>
		/// Contains no yield except yield break, so the whole body runs at once when StartCoroutine
		/// is called. It picks the target the same way as ShootInLock and turns the gun. For the
		/// main seat it creates fresh bullet IDs, counts the volley toward the per-second cap and
		/// sends the thunder request, while other seats get index strings ("0", "1", …). No bullet
		/// object is created in this method.
		/// </summary>
		private IEnumerator ShootInThunder(int iBulletType, int _BulletIDs, int iSeatID = 0, int target = -1)
		{
            Fish2D _Fish = m_WeaponLocked.GetLockedTarget(target, iSeatID);
            List<string> _lBulletID = new List<string>();
            if (null == _Fish)
            {
                yield break;
            }
            GameObject _LockTarget = _Fish.GetLockableCollider(null).gameObject;
            float fRotateAngle = GetRotateAngle(_LockTarget.transform.position, iSeatID);
            int mainPlayerSeat = m_GameSystem.getMainPlayerSeat();
            if (iSeatID != mainPlayerSeat)
            {
                ValriZo.Player player = m_GameSystem.getPlayer(iSeatID);
                if (m_FishMaintainer == null)
                {
                    m_FishMaintainer = FishMaintainer.Instance;
                }
                List<Fish2D> allFish = new List<Fish2D>();
                while (!CheckWeaponTurnDirection(fRotateAngle, iSeatID, mainPlayerSeat))
                {
                    Fish2D newfish = m_FishMaintainer.GetTargetableOddsFish(m_Bounds, allFish, iSeatID);
                    if (null == newfish)
                    {
                        break;
                    }
                    allFish.Add(newfish);
                    _LockTarget = newfish.GetLockableCollider(null).gameObject;
                    fRotateAngle = GetRotateAngle(_LockTarget.transform.position, iSeatID);
                }
            }
            m_LockTarget[iSeatID] = _LockTarget;
            Vector3 _ShootDirection = GetShootDirection(_LockTarget.transform.position, iSeatID);
            for (int i = 0; i < _BulletIDs; i++)
            {
                if (iSeatID == mainPlayerSeat)
                {
                    _lBulletID.Add(CreateBulletID(iSeatID));
                }
                else
                {
                    _lBulletID.Add(i.ToString());
                }
            }
            if (iSeatID == mainPlayerSeat)
            {
                int ilockTarget = -1;
                if (null != _Fish)
                {
                    ilockTarget = _Fish.sid;
                }
                if (AudioManager.Instance != null)
                {
                    AudioManager.Instance.PlayOneShot("Thunder_shoot2", 1f);
                }
                m_thunderBulletCount++;
                HandleThunderShootNetwork(_lBulletID, ilockTarget);
                m_lThunderBullet = _lBulletID.Count - 1;
                m_WeaponUIManager[iSeatID].TurnWeaponDirection(fRotateAngle);
            }
            else
            {
                m_WeaponUIManager[iSeatID].TurnWeaponDirection(fRotateAngle, iSeatID);
            }
		}

		/// <summary>
		/// Same flow as ShootInThunder but counts toward the thunder-two cap and sends the seat's
		/// bonus fish list with the request.
		/// </summary>
		private IEnumerator ShootInThunderTwo(int iBulletType, int _BulletIDs, int iSeatID = 0, int target = -1)
		{
            Fish2D _Fish = m_WeaponLocked.GetLockedTarget(target, iSeatID);
            List<string> _lBulletID = new List<string>();
            if (null == _Fish)
            {
                yield break;
            }
            GameObject _LockTarget = _Fish.GetLockableCollider(null).gameObject;
            float fRotateAngle = GetRotateAngle(_LockTarget.transform.position, iSeatID);
            int mainPlayerSeat = m_GameSystem.getMainPlayerSeat();
            if (iSeatID != mainPlayerSeat)
            {
                ValriZo.Player player = m_GameSystem.getPlayer(iSeatID);
                if (m_FishMaintainer == null)
                {
                    m_FishMaintainer = FishMaintainer.Instance;
                }
                List<Fish2D> allFish = new List<Fish2D>();
                while (!CheckWeaponTurnDirection(fRotateAngle, iSeatID, mainPlayerSeat))
                {
                    Fish2D newfish = m_FishMaintainer.GetTargetableOddsFish(m_Bounds, allFish, iSeatID);
                    if (null == newfish)
                    {
                        break;
                    }
                    allFish.Add(newfish);
                    _LockTarget = newfish.GetLockableCollider(null).gameObject;
                    fRotateAngle = GetRotateAngle(_LockTarget.transform.position, iSeatID);
                }
            }
            m_LockTarget[iSeatID] = _LockTarget;
            Vector3 _ShootDirection = GetShootDirection(_LockTarget.transform.position, iSeatID);
            for (int i = 0; i < _BulletIDs; i++)
            {
                if (iSeatID == mainPlayerSeat)
                {
                    _lBulletID.Add(CreateBulletID(iSeatID));
                }
                else
                {
                    _lBulletID.Add(i.ToString());
                }
            }
            if (iSeatID == mainPlayerSeat)
            {
                int iLockTarget = -1;
                if (null != _Fish)
                {
                    iLockTarget = _Fish.sid;
                }
                if (AudioManager.Instance != null)
                {
                    AudioManager.Instance.PlayOneShot("Thunder_shoot2", 1f);
                }
                m_IThunderTwoBulletCount++;
                HandleThunderTwoShootNetwork(_lBulletID, iLockTarget, m_BonusFishList[iSeatID]);
                m_iThunderTwoBullet = _lBulletID.Count - 1;
                m_WeaponUIManager[iSeatID].TurnWeaponDirection(fRotateAngle);
            }
            else
            {
                m_WeaponUIManager[iSeatID].TurnWeaponDirection(fRotateAngle, iSeatID);
            }
        }

		/// <summary>
		/// Main seat: charges one bet, spawns one bullet carrying all new IDs, sends the violent
		/// request, then waits gap / n and lets ViolentShootShow fire and charge once more.
		/// Example: with n = 2 and a 0.22 gap, m_lViolentBullet becomes 1, the wait is 0.11 s, and
		/// the follow-up brings it back to 0. Other seats instead spawn n ID-less bullets spaced by
		/// gap / n.
		/// </summary>
		private IEnumerator ShootInViolent(int iBulletType, string[] _BulletIDs, int iSeatID = 0, int target = -1)
		{
			Fish2D _Fish = this.m_WeaponLocked.GetLockedTarget(target, iSeatID);
			List<string> _lBulletID = new List<string>();
			if (null == _Fish)
			{
				yield break;
			}
			GameObject _LockTarget = _Fish.GetLockableCollider(null).gameObject;
			float fRotateAngle = this.GetRotateAngle(_LockTarget.transform.position, iSeatID);
			int mainPlayerSeat = this.m_GameSystem.getMainPlayerSeat();
			if (iSeatID != mainPlayerSeat)
			{
				if (this.m_FishMaintainer == null)
				{
					this.m_FishMaintainer = FishMaintainer.Instance;
				}
				List<Fish2D> allFish = new List<Fish2D>();
				while (!this.CheckWeaponTurnDirection(fRotateAngle, iSeatID, mainPlayerSeat))
				{
					Fish2D newfish = this.m_FishMaintainer.GetTargetableOddsFish(this.m_Bounds, allFish, iSeatID);
					if (null == newfish)
					{
						break;
					}
					allFish.Add(newfish);
					_LockTarget = newfish.GetLockableCollider(null).gameObject;
					fRotateAngle = this.GetRotateAngle(_LockTarget.transform.position, iSeatID);
				}
			}
			this.m_LockTarget[iSeatID] = _LockTarget;
			Vector3 _ShootDirection = this.GetShootDirection(_LockTarget.transform.position, iSeatID);
			for (int i = 0; i < _BulletIDs.Length; i++)
			{
				if (iSeatID == mainPlayerSeat)
				{
					_lBulletID.Add(this.CreateBulletID(iSeatID));
				}
				else
				{
					_lBulletID.Add(_BulletIDs[i]);
				}
			}
			if (iSeatID == mainPlayerSeat)
			{
				int ilockTarget = -1;
				if (null != _Fish)
				{
					ilockTarget = _Fish.sid;
				}
				this.m_GameSystem.AddMoneyToList(-(double)ValriZo.Global.Instance.GameClient().getGameSystem().getMainPlayer().bet_value, true, ValriZo.CreditType.lockShoot, 0.0, ValriZo.ItemType.Coin);
				this.m_iLiveBulletNum++;
				this.m_BulletHandler.CreateBullet(_ShootDirection, iSeatID, _lBulletID, iBulletType, this.m_fBulletLifeTime, string.Empty, _LockTarget);
				if (AudioManager.Instance != null)
				{
					AudioManager.Instance.PlayOneShot("violent_shoot", 1f);
				}
				this.m_WeaponUIManager[iSeatID].ShootSparkles();
				this.HandleViolentShoowNetwork(_lBulletID, ilockTarget);
				this.m_lViolentBullet = _lBulletID.Count - 1;
				float _delayTime = this.m_fShootGap / (float)_BulletIDs.Length;
				WaitForSeconds wsd = new WaitForSeconds(_delayTime);
				yield return wsd;
				this.ViolentShootShow(iBulletType);
			}
			else
			{
				float _delayTime = this.m_fShootGap / (float)_BulletIDs.Length;
				WaitForSeconds wsd = new WaitForSeconds(_delayTime);
				for (int j = 0; j < _BulletIDs.Length; j++)
				{
					this.m_BulletHandler.CreateBullet(_ShootDirection, iSeatID, this.m_EmptyList, iBulletType, this.m_fBulletLifeTime, string.Empty, _LockTarget);
					this.m_WeaponUIManager[iSeatID].ShootSparkles();
					yield return wsd;
				}
			}
			if (iSeatID == mainPlayerSeat)
			{
				this.m_WeaponUIManager[iSeatID].TurnWeaponDirection(fRotateAngle);
			}
			else
			{
				this.m_WeaponUIManager[iSeatID].TurnWeaponDirection(fRotateAngle, iSeatID);
			}
			yield break;
		}

		/// <summary>
		/// Follow-up shot of a local violent burst. It re-aims at the main seat's stored lock
		/// target, which must still exist, charges one bet and spawns an ID-less homing bullet.
		/// </summary>
		private void ViolentShootShow(int iBulletID)
		{
			this.m_lViolentBullet--;
			int mainPlayerSeat = this.m_GameSystem.getMainPlayerSeat();
			Vector3 direction = this.GetShootDirection(this.m_LockTarget[mainPlayerSeat].transform.position, mainPlayerSeat);
			this.m_GameSystem.AddMoneyToList(-(double)ValriZo.Global.Instance.GameClient().getGameSystem().getMainPlayer().bet_value, true, ValriZo.CreditType.lockShoot, 0.0, ValriZo.ItemType.Coin);
			this.m_BulletHandler.CreateBullet(direction, mainPlayerSeat, this.m_EmptyList, iBulletID, this.m_fBulletLifeTime, string.Empty, this.m_LockTarget[mainPlayerSeat]);
			if (AudioManager.Instance != null)
			{
				AudioManager.Instance.PlayOneShot("violent_shoot", 1f);
			}
			this.m_WeaponUIManager[mainPlayerSeat].ShootSparkles();
			this.m_WeaponUIManager[mainPlayerSeat].TurnWeaponDirection(this.GetRotateAngle(this.m_LockTarget[mainPlayerSeat].transform.position, mainPlayerSeat));
		}

		/// <summary>
		/// Seats 0–1 accept angles within [-90, 90] and seats 2–3 accept angles outside (-90, 90);
		/// exactly ±90 passes for both rows.
		/// </summary>
		private bool CheckWeaponTurnDirection(float fRotateAngle, int iSeatID, int mainPlayerSeat)
		{
			if (iSeatID < 2)
			{
				if (fRotateAngle > 90f || fRotateAngle < -90f)
				{
					return false;
				}
			}
			else if (fRotateAngle < 90f && fRotateAngle > -90f)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Bullet IDs take the form "&lt;seat&gt;_&lt;serial&gt;", for example "2_17".
		/// </summary>
		public string CreateBulletID(int iSeatID)
		{
			return iSeatID + "_" + this.m_SerialNumber.ID;
		}

		/// <summary>
		/// Copies each seat's WeaponUIManager from the user-info handlers. If the array is empty or
		/// any slot is null, polling continues in DelayGetWeaponUIManagers.
		/// </summary>
		private void SetWeaponUIManagers()
		{
			if (this.m_MainGameHandler == null)
			{
				global::Debug.LogError("MainGameHandler missing");
				return;
			}
			this.m_WeaponUIManager = new WeaponUIManager[this.m_MainGameHandler.GetUserInfoHandler().Length];
			for (int i = 0; i < this.m_MainGameHandler.GetUserInfoHandler().Length; i++)
			{
				this.m_WeaponUIManager[i] = this.m_MainGameHandler.GetUserInfoHandler(i).m_WeaponUIManager;
			}
			if (this.m_WeaponUIManager.Length > 0 && !System.Array.Exists(this.m_WeaponUIManager, w => w == null))
			{
				return;
			}
			base.StartCoroutine(this.DelayGetWeaponUIManagers());
		}

		/// <summary>
		/// Retries once per frame for up to 60 frames. Success requires exactly four non-null
		/// managers, otherwise it logs a failure after the last frame.
		/// </summary>
		private IEnumerator DelayGetWeaponUIManagers()
		{
			int count = 0;
			bool getWeaponUI = false;
			while (count < 60)
			{
				yield return null;
				if (this.m_WeaponUIManager.Length <= 0 || System.Array.Exists(this.m_WeaponUIManager, w => w == null))
				{
					int checkCount = 0;
					for (int i = 0; i < this.m_MainGameHandler.GetUserInfoHandler().Length; i++)
					{
						this.m_WeaponUIManager[i] = this.m_MainGameHandler.GetUserInfoHandler(i).m_WeaponUIManager;
						if (this.m_WeaponUIManager[i] != null)
						{
							checkCount++;
						}
					}
					if (checkCount == 4)
					{
						getWeaponUI = true;
						break;
					}
				}
				count++;
			}
			if (!getWeaponUI)
			{
				global::Debug.LogError("GetWeaponUIManager Fail");
			}
			else
			{
				global::Debug.Log("Got WeaponUIManager at frame: " + count, global::Debug.PrintLevel.all);
			}
			yield break;
		}

		/// <summary>
		/// Clearing the queue on join and on leave keeps shots queued for a previous occupant from
		/// being replayed for the new one.
		/// </summary>
		public void PlayerJoin(int iSeatID)
		{
			AudioManager.Instance.PlayOneShot("seat", 1f);
			this.m_WeaponUIManager[iSeatID].PlayerJoin(iSeatID);
			this.m_ShootQueueData[iSeatID].ShootDataList.Clear();
		}

		public void PlayerLeft(int iSeatID)
		{
			this.m_WeaponUIManager[iSeatID].PlayerLeft(iSeatID);
			this.m_ShootQueueData[iSeatID].ShootDataList.Clear();
		}

		/// <summary>
		/// Gun 0 asks for the default gun, which is m_NormalGunType[0] for the main seat and [1]
		/// for others. The chosen id is written to the player model before the UI swaps the gun.
		/// </summary>
		public GameObject ChangeWeaponUI(int iSeatID, int iGunType, bool ForceRotate = false, bool UseAppearAnim = false, bool UseLeaveAnim = false)
		{
			if (iGunType == 0)
			{
				if (iSeatID == this.m_GameSystem.getMainPlayerSeat())
				{
					iGunType = this.m_NormalGunType[0];
					this.m_GameSystem.getMainPlayer().weapon = iGunType;
				}
				else
				{
					iGunType = this.m_NormalGunType[1];
					this.m_GameSystem.getPlayer(iSeatID).weapon = iGunType;
				}
			}
			else
			{
				this.m_GameSystem.getPlayer(iSeatID).weapon = iGunType;
			}
			return this.m_WeaponUIManager[iSeatID].ChangeGun(iGunType, this.m_GameSystem.getMainPlayerSeat() == iSeatID, ForceRotate, UseAppearAnim, UseLeaveAnim);
		}

		public void InitDefaultGun(int iSeatID, int iGunType, bool ForceRotate = false, bool UseAppearAnim = false, bool UseLeaveAnim = false)
		{
			this.m_GameSystem.getPlayer(iSeatID).weapon = iGunType;
			this.m_WeaponUIManager[iSeatID].InitDefaultGun(iSeatID, iGunType);
		}

		public GameObject ChangeSpecialWeapon(int iSeatID, int iGunType, bool ForceRotate = false, bool UseAppearAnim = false, bool UseLeaveAnim = false)
		{
			return this.m_WeaponUIManager[iSeatID].ChangeGun(iGunType, this.m_GameSystem.getMainPlayerSeat() == iSeatID, ForceRotate, UseAppearAnim, UseLeaveAnim);
		}

		/// <summary>
		/// While the seat has a gun-related skill, the requested gun is only stored, and
		/// OnSkillRemove applies it later with the leave animation.
		/// </summary>
		public void ChangeWeapon(int iSeatID, int iGunType)
		{
			if (this.IsUsingGunSkill(iSeatID))
			{
				this.m_changeGunStatus[iSeatID] = iGunType;
			}
			else
			{
				this.ChangeWeaponUI(iSeatID, iGunType, true, true, false);
			}
		}

		/// <summary>
		/// Launches a thunder ball from the dead fish's position toward the fish with that sid,
		/// passing responder on to the bullet. If the fish is not found, it returns without calling
		/// responder.
		/// </summary>
		public void ShootThunderTwoEletricBall(int seat, ValriZo.DieFishData dieFishData, Action responder)
		{
			global::Debug.LogError("ShootThunderTwoEletricBall seat = " + seat + " sid = " + dieFishData.Sid);
			Vector3 pos = dieFishData.Pos;
			Fish2D targetFish = FishMaintainer.Instance.GetFishBySID(dieFishData.Sid);
			if (null == targetFish)
			{
				global::Debug.LogError("ThunderBall Target = null sid = " + dieFishData.Sid);
				return;
			}
			GameObject targetObject = targetFish.gameObject;
			this.m_BulletHandler.CreateBullet(pos, seat, string.Empty, this.ThunderBallID, this.m_fBulletLifeTime, responder, string.Empty, targetObject);
		}

		/// <summary>
		/// The fake ball starts at the target's own position and flies toward it.
		/// </summary>
		public void ShootFakeThunderTwoEletricBall(int seat, GameObject Target)
		{
			if (null == Target)
			{
				global::Debug.LogError("FakeThunderBall Target = null");
				return;
			}
			Vector3 position = Target.transform.position;
			this.m_BulletHandler.CreateBullet(position, seat, string.Empty, this.FakeThunderBallID, this.m_fBulletLifeTime, string.Empty, Target);
		}

		/// <summary>
		/// The numeric BulletID becomes the bullet's string ID, and the bullet type is always
		/// SerialDrillBulletID.
		/// </summary>
		public void ShootSerialDrillBullet(Vector3 ShootDirection, int Seat, Vector3 FirePos, int BulletID, float BulletLifeTime)
		{
			this.m_BulletHandler.CreateSerialDrillBullet(ShootDirection, Seat, BulletID.ToString(), this.SerialDrillBulletID, BulletLifeTime, FirePos);
		}

		/// <summary>
		/// Stops the fish and spawns a line effect that runs from the seat's fire point to the fish
		/// and is despawned after 1 s. The setup runs in the spawn callback, which captures fish
		/// and seat.
		/// </summary>
		public void ShootThunderTwoEletricLine(int seat, ValriZo.DieFishData dieFishData)
		{
			Fish2D fish = FishMaintainer.Instance.GetFishBySID(dieFishData.Sid);
			if (null == fish)
			{
				return;
			}
			fish.FlashSharkMovingStop();
			SourceManager.Instance.SpawnEffect("Skill_FlashLine", delegate (GameObject LineObj)
			{
				LineObj.gameObject.name = "Skill_Flash_Line" + fish.sid;
				Vector3 pos = this.GetBulletRespawns(seat).transform.position;
				LineObj.transform.position = pos;
				SourceManager.Instance.EffectForceDespawn(LineObj, 1f, true);
				ThunderLine thunderLine = LineObj.GetComponent<ThunderLine>();
				thunderLine.PlayThunder(this.GetBulletRespawns(seat), fish.gameObject, true);
			});
		}

		/// <summary>
		/// Applies a deferred gun change only once no gun-related skill is left on the seat.
		/// </summary>
		private void OnSkillRemove(int iSeatID)
		{
			if (!this.IsUsingGunSkill(iSeatID) && this.m_changeGunStatus[iSeatID] != -1)
			{
				this.ChangeWeaponUI(iSeatID, this.m_changeGunStatus[iSeatID], true, true, true);
				this.m_changeGunStatus[iSeatID] = -1;
			}
		}

		/// <summary>
		/// True when any skill the skill system lists for the seat is in m_useGunTypes; a seat with
		/// no entry or an empty list gives false.
		/// </summary>
		private bool IsUsingGunSkill(int iSeatID)
		{
			List<SkillModel> list = null;
			if (this.m_SkillSys.m_PlayerSkillList.TryGetValue(iSeatID, out list) && list != null && list.Count > 0)
			{
				for (int i = 0; i < list.Count; i++)
				{
					if (this.m_useGunTypes.Contains(list[i].SkillType))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Logs an empty array or each null slot without repairing either.
		/// </summary>
		private void CheckDataReferences()
		{
			if (this.m_WeaponUIManager.Length <= 0)
			{
				global::Debug.LogError("WeaponUIManager length invalid");
			}
			for (int i = 0; i < this.m_WeaponUIManager.Length; i++)
			{
				if (this.m_WeaponUIManager[i] == null)
				{
					global::Debug.LogError("WeaponUIManager[" + i + "] reference missing");
				}
			}
		}

		/// <summary>
		/// Adds WeaponDrill only when none exists on this object, so m_WeaponDrill is set only when
		/// this call adds it.
		/// </summary>
		private void AddWeaponCtrls()
		{
			if (base.gameObject.GetComponent<WeaponDrill>() == null)
			{
				this.m_WeaponDrill = base.gameObject.AddComponent<WeaponDrill>();
				this.m_WeaponDrill.Init(this);
			}
		}

		public GameObject GetWeaponParent(int iSeatID)
		{
			return this.m_WeaponUIManager[iSeatID].GetWeaponParent();
		}

		public GameObject GetPlayerCurrentGun(int iSeatID)
		{
			return this.m_WeaponUIManager[iSeatID].GetCurrentGun();
		}

		public GameObject GetPlayerDefaultGun(int iSeatID)
		{
			return this.m_WeaponUIManager[iSeatID].GetDefaultGun();
		}

		public void DisableAllWeaponSkin(int iSeatID)
		{
			this.m_WeaponUIManager[iSeatID].DisableAllGunSkin();
		}

		public void SetWeaponTurn(Vector3 Target, int SeatID)
		{
			Target.z = 0f;
			if (SeatID == this.m_GameSystem.getMainPlayerSeat())
			{
				this.m_WeaponUIManager[SeatID].TurnWeaponDirection(this.GetRotateAngle(Target, SeatID));
			}
			else
			{
				this.m_WeaponUIManager[SeatID].TurnWeaponDirection(this.GetRotateAngle(Target, SeatID), SeatID);
			}
		}

		public void SetWeaponTurn(float TargetAngle, int SeatID)
		{
			if (SeatID == this.m_GameSystem.getMainPlayerSeat())
			{
				this.m_WeaponUIManager[SeatID].TurnWeaponDirection(TargetAngle);
			}
			else
			{
				this.m_WeaponUIManager[SeatID].TurnWeaponDirection(TargetAngle, SeatID);
			}
		}

		public GameObject GetBulletRespawns(int iSeatID)
		{
			return this.m_WeaponUIManager[iSeatID].GetBulletFirePos();
		}

		public GameObject GetBulletRespawns(int iSeatID, int iGunIndex)
		{
			return this.m_WeaponUIManager[iSeatID].GetBulletFirePos(iGunIndex);
		}

		public void SetIsUsingSkill(int iSeatID, SkillModel sk)
		{
			this.m_WeaponUIManager[iSeatID].UsingSkills.Add(sk);
		}

		public void SetUnuseSkill(int iSeatID, SkillModel sk)
		{
			this.m_WeaponUIManager[iSeatID].UsingSkills.Remove(sk);
		}

		/// <summary>
		/// Seat -1 means the main seat. The check reads the UsingSkills list kept by
		/// SetIsUsingSkill and SetUnuseSkill, not the skill system.
		/// </summary>
		public bool GetSkillType(ESkillType sk, int iSeatID = -1)
		{
			int seat = iSeatID;
			if (seat == -1)
			{
				seat = ValriZo.GameClient.Instance.getGameSystem().getMainPlayerSeat();
			}
			WeaponUIManager weaponUIManager = this.m_WeaponUIManager[seat];
			for (int i = 0; i < weaponUIManager.UsingSkills.Count; i++)
			{
				if (weaponUIManager.UsingSkills[i].SkillType == sk)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Applies to lock, violent and special bullets created after the call; normal shots pass
		/// their own lifetime of 0.
		/// </summary>
		public void SetBulletLifeTime(float fTime)
		{
			this.m_fBulletLifeTime = fTime;
		}

		/// <summary>
		/// Aims and fires immediately without CheckFireRequirements, then turns the gun using the
		/// main-seat overload even when another seat is given.
		/// </summary>
		public void ShootAndTurnWeapon(Vector2 shootPos, int seat = -1)
		{
			if (seat == -1)
			{
				seat = this.m_GameSystem.getMainPlayerSeat();
			}
			this.m_vShootPos = shootPos;
			this.m_fRotateAngle = this.GetRotateAngle(this.m_vShootPos, seat);
			this.PlayerShoot(shootPos, -1);
			this.m_WeaponUIManager[seat].TurnWeaponDirection(this.m_fRotateAngle);
		}

		/// <summary>
		/// Using a skill forces the auto-shoot icon off through the AlwaysSetImage path; ending it
		/// restores the icon from IsAutoShoot.
		/// </summary>
		public void RentWeaponManager(bool isSelfUsingSkill)
		{
			this.m_bIsSelfUsingSK = isSelfUsingSkill;
			if (isSelfUsingSkill)
			{
				this.SetAutoShootImage(isSelfUsingSkill, !isSelfUsingSkill);
			}
			else
			{
				this.SetAutoShootImage(false, false);
			}
		}

		public void GunShootAnim()
		{
			this.m_WeaponUIManager[this.m_GameSystem.getMainPlayerSeat()].ShootEffects();
		}

		public GameObject GetGunObject(int index, int seat = -1)
		{
			if (seat == -1)
			{
				seat = this.m_GameSystem.getMainPlayerSeat();
			}
			return this.m_WeaponUIManager[seat].GetGunObject(index);
		}

		/// <summary>
		/// A click makes the next Update able to fire at once and marks the current AFK interval as
		/// active.
		/// </summary>
		private void OnShootWhenMouseDown()
		{
			ValriZo.Global.Instance.m_LastClickShootTime = Time.time;
			this.m_fCurrShootDelay = 0f;
			this.isAFK_Flag = false;
		}

		/// <summary>
		/// Replaces or adds the seat's list and logs its IDs.
		/// </summary>
		public void SetBonusFishList(int Seat, List<int> bonusFish)
		{
			if (this.m_BonusFishList.ContainsKey(Seat))
			{
				this.m_BonusFishList[Seat] = bonusFish;
			}
			else
			{
				this.m_BonusFishList.Add(Seat, bonusFish);
			}
			string fishIds = string.Empty;
			for (int i = 0; i < this.m_BonusFishList[Seat].Count; i++)
			{
				fishIds = string.Concat(new object[]
				{
					fishIds,
					"ID = ",
					this.m_BonusFishList[Seat][i],
					" "
				});
			}
			global::Debug.LogError("SetBonusFishList Seat = " + Seat + " | " + fishIds);
		}

		/// <summary>
		/// Disabled while AFK_Time is 0 or less. Every AFK_Time seconds of scaled time, the whole
		/// interval goes to the AFK total, or to the active total if there was a click, and the
		/// flag is reset. Example: with AFK_Time 60 and a click at 30 s, the first 60 s count as
		/// active.
		/// </summary>
		private void CheckAFK()
		{
			if ((double)this.AFK_Time <= 0.0)
			{
				return;
			}
			this.m_AFK_TimeCoolDown -= Time.deltaTime;
			if ((double)this.m_AFK_TimeCoolDown <= 0.0)
			{
				if (this.isAFK_Flag)
				{
					this.m_AFKCountTime += this.AFK_Time;
				}
				else
				{
					this.m_NoAFKCountTime += this.AFK_Time;
				}
				this.m_AFK_TimeCoolDown = this.AFK_Time;
				this.isAFK_Flag = true;
			}
		}

		/// <summary>
		/// Adds the elapsed part of the current interval, truncated to whole seconds, before
		/// reporting the totals. Example: AFK_Time 60 with 15.5 s left adds 44 s.
		/// </summary>
		public JSON GetPlayerOnlineTime()
		{
			JSON ijson = new JSON();
			int elapsedSeconds = (int)(this.AFK_Time - this.m_AFK_TimeCoolDown);
			if (this.isAFK_Flag)
			{
				this.m_AFKCountTime += (float)elapsedSeconds;
			}
			else
			{
				this.m_NoAFKCountTime += (float)elapsedSeconds;
			}
			ijson["afk_time"] = this.m_AFKCountTime;
			ijson["no_afk_time"] = this.m_NoAFKCountTime;
			ijson["total_time"] = this.m_AFKCountTime + this.m_NoAFKCountTime;
			return ijson;
		}

		/// <summary>
		/// Clears the singleton, detaches the mouse handler, drops EnableFireEvent subscribers and
		/// empties the bonus fish lists.
		/// </summary>
		private void OnDestroy()
		{
			WeaponManager.Instance = null;
			if (InputController.Instance != null)
			{
				InputController.Instance.MouseLeftBtnDown -= this.OnShootWhenMouseDown;
			}
			if (this.EnableFireEvent != null)
			{
				this.EnableFireEvent = null;
			}
			if (this.m_BonusFishList != null)
			{
				this.m_BonusFishList.Clear();
			}
		}
	}
}
