/*
 * Runs one seat's drill weapon-card skill, from activation through one shot to teardown. UseSkill
 * sets up the card UI and declared board and starts the exist timer. It then plays a DOTween
 * sequence that stops conflicting skills, slides the drill object in and swaps the seat's gun for
 * the drill gun. When the gun has loaded, OnWeaponChangeFinished waits 0.3 s and sets
 * m_IsReadyToShot. For the local player it also starts the countdown and subscribes ShotHandler to
 * the shoot callback. Shots come from PlayerShoot or, for other seats, from SetOtherShoot, and
 * ShotHandler uses up the readiness once. Update times the skill out unless an explosion result
 * arrived, and Destroy unhooks events and restores the default weapon.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace JallaNia
{
    public class Skc_SkillDrill : SkillModel
    {
        /// <summary>
        /// Gun ID used both to swap in the drill gun and to filter FinishLoadGunAction callbacks in
        /// OnWeaponChangeFinished.
        /// </summary>
        private int m_DrillWeaponID = 56001;
        private const float m_MAX_WAIT_PLAYER_TIME = 30;
        /// <summary>
        /// Bullet lifetime handed to SetBulletLifeTime when a shot is taken.
        /// </summary>
        private float m_LiveTime = 10.0f;
        /// <summary>
        /// Lifetime handed to VisualEffects for the drill shot, for both the local player and other
        /// seats.
        /// </summary>
        private float m_fBulletLifeTime = 10;
        [SerializeField] GameObject m_DrillObject;
        private float m_CountDownTime = 30f;
        private double m_TotalWin = 0f;
        private float m_ExistTime = 60.0f;
        /// <summary>
        /// Limit that Update compares the timer against; SetExistTimer can replace it while the
        /// timer is running.
        /// </summary>
        private float m_TotalExistTimer = 60f;
        private Vector3 m_TargetPosition = Vector3.zero;
        private Vector3 m_OriginScale = Vector3.zero;
        private Vector2 m_OriginShootPos = Vector3.zero;
        /// <summary>
        /// Set 0.3 s after the drill gun loads, or at once in SetOtherShoot; cleared by
        /// ShotHandler, so each readiness allows one handled shot.
        /// </summary>
        private bool m_IsReadyToShot;
        private bool m_IsExplosionDeads;
        /// <summary>
        /// Blocks PlayerShoot from sending a second shot; cleared again when the countdown starts
        /// and in ClosePlayerShoot.
        /// </summary>
        private bool m_IsPlayerShooting;
        /// <summary>
        /// A null timer means no timeout is pending; UseSkill creates it, and Update and UnuseSkill
        /// drop it.
        /// </summary>
        private Timer m_Timer;
        private bool m_IsEffectFinished;
        private bool m_IsShowDeadFishesInfo = false;
        private const float m_TOTAL_EXIST_TIME = 60f;
        /// <summary>
        /// While true, Update will not time the skill out.
        /// </summary>
        private bool m_ReceiveExplosion;
        private Sequence m_Seq;//飞行时的sequence

        private GameObject m_DrillGun;
        private WeaponManager m_WeaponManager;
        private int m_CrabSid = -1;
        private PlayerUIManager m_PlayerUI;
        private Skc_SkillDrillObject m_Object;
        private string SkillCardLevel = string.Empty;
        private double m_Coin;
        private int m_odds;
        private bool bIsReShoot = false;
        private GunDrillManager m_GunManager;
        private ALLAVEX.AnimationEvents m_AnimationEvent;
        /// <summary>
        /// The timer is nulled before HideDeclaredBoard and UnuseSkill run, so the timeout path
        /// runs only once even though Update keeps being called.
        /// </summary>
        protected override void Update()
        {
            base.Update();
            if (m_Timer != null && m_Timer.IsAbove(m_TotalExistTimer, true) && m_ReceiveExplosion == false)
            {
                m_Timer = null;

                HideDeclaredBoard(false);
                UnuseSkill();
            }
        }

        public int GetCrabID()
        {
            return m_CrabSid;
        }

        public void AddOdds(int odds)
        {
            m_odds += odds;
        }

        public void AddCoins(double coins)
        {
            m_Coin += coins;
        }

        public int GetOdds()
        {
            return m_odds;
        }

        public double GetCoin()
        {
            return m_Coin;
        }

        /// <summary>
        /// Has an effect only while the timer exists. It restarts the count from zero with the new
        /// limit, so a call after timeout or UnuseSkill is ignored.
        /// </summary>
        public void SetExistTimer(float ExistTime)
        {
            if (m_Timer != null)
            {
                m_Timer.Reset();
                m_TotalExistTimer = ExistTime;
            }
        }

        public void SetReceiveExplosion(bool received)
        {
            this.m_ReceiveExplosion = received;
        }

        public void SetObject(Skc_SkillDrillObject Obj)
        {
            m_Object = Obj;
        }

        /// <summary>
        /// Ends the shooting phase and closes the skill. The seat argument only decides the
        /// main-player steps (CountDownEnd and locking weapon turning); the weapon turn,
        /// drill-object lookup and CloseUI use SeatID.
        /// </summary>
        public void ClosePlayerShoot(int seat)
        {
            m_IsPlayerShooting = false;
            // Turns the seat's weapon toward the drill gun's fire point before the skill is torn
            // down.
            Vector3 FirePos = m_WeaponManager.m_WeaponUIManager[SeatID].GetBulletFirePos(m_DrillWeaponID).transform.position;
            m_WeaponManager.SetWeaponTurn(FirePos, SeatID);
            ALLAVEX.AudioManager.Instance.StopSound("drill_ready");

            JSON param = new JSON();
            param["fDelay"] = 0.2f;

            if (seat == m_GameSystem.getMainPlayerSeat())
            {
                m_PlayerUI.GetPlayerUICtrl(seat).SendWeaponCardUICommand(ESkillType.Ts_skc_drill, WeaponCardUIAction.CountDownEnd, param);
            }
            // Looks up the drill gun object from the seat's weapon UI when no object was assigned
            // in the inspector.
            if (m_DrillObject == null)
            {
                m_DrillObject = WeaponManager.Instance.m_WeaponUIManager[SeatID].GetGunObject(m_DrillWeaponID);
            }

            m_PlayerUI.GetPlayerUICtrl(SeatID).SendWeaponCardUICommand(ESkillType.Ts_skc_drill, WeaponCardUIAction.CloseUI, null);

            if (seat == m_GameSystem.getMainPlayerSeat())
            {
                m_WeaponManager.m_bCanTurnWeapon = false;
            }
            UnuseSkill();
        }

        /// <summary>
        /// Entry point for activating the card. base.UseSkill runs first, then SeatID and the level
        /// are stored, because everything after, including the declared-board callback and the gun
        /// swap, reads them.
        /// </summary>
        public void UseSkill(int Seat, string Level, double BaseAward, float CounDowntime, int UseCount)
        {
            base.UseSkill();

            this.SeatID = Seat;
            m_CountDownTime = CounDowntime;
            SkillCardLevel = Level;

            m_WeaponManager = WeaponManager.Instance;
            m_PlayerUI = PlayerUIManager.Instance;
            // Only the local player locks skill UI clicks, change of bet, and the special-fish
            // transparency; Destroy and UnuseSkill undo these under the same check.
            if (m_IsPlayerSelf)
            {
                m_SkillSystem.SetLockUIClick();
                m_SkillSystem.MoveSkill(true);
                m_PlayerUI.GetPlayerUICtrl(this.SeatID).IsLockChangeBet = true;
                m_WeaponManager.DelayDestroyHint();

                UnitySteer2D.Behaviors.FishMaintainer.Instance.TransparentSpecialFish(true);
            }
            PlayerUICtrl playerUICtrl = m_PlayerUI.GetPlayerUICtrl(Seat);
            playerUICtrl.SetWeaponCard(this);
            playerUICtrl.SendWeaponCardUICommand(ESkillType.Ts_skc_drill, WeaponCardUIAction.Init, null);

            JSON param = new JSON();
            param["IsPlayerSelf"] = m_IsPlayerSelf;
            param["Level"] = Level;
            param["Seat"] = SeatID;
            param["Use"] = UseCount;
            playerUICtrl.SendWeaponCardUICommand(ESkillType.Ts_skc_drill, WeaponCardUIAction.ShowUI, param);

            this.m_IsShowDeadFishesInfo = false;
            this.m_IsEffectFinished = false;
			// The callback runs once the board exists. If the board is not a
			// WeaponCardDeclaredBoard, the cast yields null and all of the board setup is skipped.
			ShowDeclaredBoard(-1, "WeaponDeclare", string.Empty,0.5f, -1d, 0, 0, 0d, ()=> {
				m_WeaponCardDeclaredBoard = this.m_DeclaredBoard as WeaponCardDeclaredBoard;
				if (null != m_WeaponCardDeclaredBoard) 
				{
					this.m_WeaponCardDeclaredBoard.IsMainPlayer = m_IsPlayerSelf;
					this.m_WeaponCardDeclaredBoard.StartDeclare(playerUICtrl.SpecialDeclaredAnchor.transform.position, m_GameSystem.getPlayer(Seat).vip_lv, Level, BaseAward, ESkillType.Ts_skc_drill);
					this.m_WeaponCardDeclaredBoard.SetWeaponCardDeclaredBoardType(ESkillType.Ts_skc_drill);
					this.m_WeaponCardDeclaredBoard.SetObject(this);
					if (this.m_IsPlayerSelf)
					{
						ShowAwardsManager.Instance.RefreshDeclareBoard(this.SeatID, m_TOTAL_EXIST_TIME);
						m_WeaponCardDeclaredBoard.isIntial=true;
					}
				}
			});
			// Fresh timer for this activation; Update compares it against m_TotalExistTimer.
			this.m_ExistTime = m_TOTAL_EXIST_TIME;
            this.m_Timer = new Timer();
            m_Timer.Reset();

            // Positions come from the weapon parent. For example, with DefaultPos.y = -4,
            // ShowPos.y is -2 and DrillPos.y is -3.6, so the drill starts at ShowPos, moves to the
            // parent in 0.3 s, then to DrillPos in 0.2 s.
            Vector3 DefaultPos = m_WeaponManager.GetWeaponParent(Seat).transform.position;
            Vector3 OriginPos = m_DrillObject.transform.position;
            OriginPos.y *= 1.2f;
            Vector3 ShowPos = new Vector3(DefaultPos.x, DefaultPos.y / 2, DefaultPos.z);
            Vector3 DrillPos = new Vector3(DefaultPos.x, DefaultPos.y * 0.9f, DefaultPos.z);
            m_DrillObject.transform.position = ShowPos;
            // Seats 2 and above get the drill object flipped 180 degrees about Z.
            if (Seat >= 2) m_DrillObject.transform.localRotation = Quaternion.Euler(0, 0, 180);
            // Kept in m_Seq. The first step stops the Lock, Violent, Thunder and ThunderTwo
            // skills, and the gun swap happens only after both moves finish.
            m_Seq = DOTween.Sequence();
            m_Seq.AppendCallback(() =>
            {
                StopOtherSkill();
            });
            m_Seq.Append(m_DrillObject.transform.DOMove(DefaultPos, 0.3f));
            m_Seq.Append(m_DrillObject.transform.DOMove(DrillPos, 0.2f));
            m_Seq.AppendCallback(ChangeDrillWeapon);
        }

        public void ReuseSkill(int Seat, string Level, double BaseAward, float CountDownTime, int UseCount)
        {
        }

        /// <summary>
        /// Clears the level, closes the gun effect and drops the timer so Update cannot end the
        /// skill again. It restores the special-fish transparency for the local player and stops
        /// whichever ready loop that seat uses before hiding the board.
        /// </summary>
        public override void UnuseSkill()
        {
            SkillCardLevel = string.Empty;
            if (m_GunManager != null)
                m_GunManager.CloseGunEffect();
            m_GunManager = null;

            m_Timer = null;

			if (m_IsPlayerSelf) 
			{
            	UnitySteer2D.Behaviors.FishMaintainer.Instance.TransparentSpecialFish(false);
        	}
            ALLAVEX.AudioManager.Instance.StopSound(m_IsPlayerSelf ? "drill_ready" : "drill_ready_other");
            HideDeclaredBoard(true);
            base.UnuseSkill();
        }

        public string GetSkillCardLevel()
        {
            return SkillCardLevel;
        }

        /// <summary>
        /// Teardown. Removing a handler that was never added to a C# event does nothing, so the
        /// unsubscriptions are harmless even if the gun never loaded or ShotHandler already removed
        /// itself.
        /// </summary>
        public override void Destroy()
        {
            if(m_AnimationEvent != null)
            {
                m_AnimationEvent.AnimationEnd.RemoveAllListeners();
            }

            if (m_WeaponManager == null)
            {
                Debug.LogError("WeaponManager.Instance NULL");
            }
            else
            {
                m_WeaponManager.ShootCallbackEvent -= ShotHandler;
                if (m_WeaponManager.m_WeaponUIManager[SeatID] != null)
                    m_WeaponManager.m_WeaponUIManager[SeatID].FinishLoadGunAction -= OnWeaponChangeFinished;
                // Bullet lifetime is reset here and again in ChangePlayerWeaponToDefault.
                m_WeaponManager.SetBulletLifeTime(0);

                //还原
                ChangePlayerWeaponToDefault();

            }

            // Undoes the UI lock and skill move that UseSkill applied for the local player.
            if (m_IsPlayerSelf)
            {
                m_SkillSystem.SetUnLockUIClick();
                m_SkillSystem.MoveSkill(false);
            }

            base.Destroy();
        }

        /// <summary>
        /// Forwards the use count to the declared board only once it has been created by the
        /// UseSkill callback.
        /// </summary>
        public void UpdateBaseAward(int UseCount)
        {
             if(m_WeaponCardDeclaredBoard != null)
            {
                m_WeaponCardDeclaredBoard.UpdateBaseAward(UseCount);
            }
        }

        /// <summary>
        /// Switches the seat back to the player's own weapon ID. For the local player, weapon
        /// turning stays off for 0.5 s. After that, turning, firing, auto-shoot and bet changes are
        /// restored and the rented weapon manager is released.
        /// </summary>
        private void ChangePlayerWeaponToDefault()
        {
            ValriZo.Player player = m_GameSystem.getPlayer(SeatID);
            if (player != null)
            {
                int defaultID = player.weapon;
                m_WeaponManager.ChangeWeaponUI(SeatID, defaultID, false, true);
                m_WeaponManager.SetBulletLifeTime(0f);
                if (m_IsPlayerSelf)
                {
                    m_WeaponManager.m_bCanTurnWeapon = false;

                    DOVirtual.DelayedCall(0.5f, () =>
                    {
                        m_WeaponManager.m_bCanTurnWeapon = true;
                        m_WeaponManager.RentWeaponManager(false);
                        m_WeaponManager.m_bPauseAutoShoot = false;
                        m_WeaponManager.m_bEnableFire = true;
                        if (m_PlayerUI != null)
                        {
                            m_PlayerUI.GetPlayerUICtrl(SeatID).IsLockChangeBet = false;
                        }
                        m_WeaponManager.m_bEnableFire = true;
                    });
                }
            }
        }
        //切换角色武器
        private void ChangeDrillWeapon()
        {
            m_DrillObject.SetActive(false);

            // The local player's normal firing and auto-shoot are paused while the drill is
            // active.
            if (m_IsPlayerSelf)
            {
                m_WeaponManager.RentWeaponManager(true);
                m_WeaponManager.m_bPauseAutoShoot = true;
                m_WeaponManager.m_bEnableFire = false;
            }
            if (ALLAVEX.AudioManager.Instance != null)
            {
                ALLAVEX.AudioManager.Instance.PlayOneShot("gunswitch_on", m_IsPlayerSelf ? 1.0f : 0.4f);
            }
            m_WeaponManager.m_WeaponUIManager[SeatID].FinishLoadGunAction += OnWeaponChangeFinished;
            m_DrillGun = m_WeaponManager.ChangeSpecialWeapon(SeatID, m_DrillWeaponID, false, false);

            if (m_DrillGun != null)
            {
                OnWeaponChangeFinished(m_DrillWeaponID);
            }
        }

        /// <summary>
        /// Ignores loads of any other gun. It unsubscribes itself, so it runs at most once per
        /// subscription.
        /// </summary>
        private void OnWeaponChangeFinished(int GunID)
        {
            if (m_DrillWeaponID != GunID)
            {
                return;
            }
            m_DrillObject.SetActive(false);
            m_WeaponManager.m_WeaponUIManager[SeatID].FinishLoadGunAction -= OnWeaponChangeFinished;

            m_DrillGun = m_WeaponManager.GetGunObject(m_DrillWeaponID, SeatID);

            m_GunManager = m_DrillGun.GetComponent<GunDrillManager>();

            if (m_GunManager != null)
            {
                // For other seats the race object is hidden and moved far off-screen; only the
                // main player's seat shows it.
                if (SeatID != m_GameSystem.getMainPlayerSeat())
                {
                    m_GunManager.SetRaceActive(false);
                    m_GunManager.m_ShootRace.transform.localPosition = new Vector3(999999.0f, 0f, 0f);

                }
                else
                {
                    m_GunManager.SetRaceActive(true);
                }
                // The gun effect depends on the level stored by UseSkill.
                m_GunManager.ChangeGunEffect(SkillCardLevel);
            }
            ValriZo.Player player = m_GameSystem.getPlayer(SeatID);
            if (player != null)
            {
                // Turns the weapon toward the fire point of the player's own weapon ID, which is
                // also stored in m_OriginShootPos.
                m_OriginShootPos = m_WeaponManager.m_WeaponUIManager[SeatID].GetBulletFirePos(player.weapon).transform.position;
                m_WeaponManager.SetWeaponTurn(m_OriginShootPos, SeatID);
            }

            float DelayTime = 0.3f;
            // The third argument makes this delay ignore Unity's time scale.
            DOVirtual.DelayedCall(DelayTime, () =>
        {
            m_IsReadyToShot = true;
            if (m_IsPlayerSelf)
            {
                ALLAVEX.AudioManager.Instance.PlaySound("drill_ready", true, 1.0f);
            }
            else
            {
                ALLAVEX.AudioManager.Instance.PlaySound("drill_ready_other", true, 0.5f);
            }

            // Only the local player starts a countdown and listens for the shoot callback; other
            // seats shoot through SetOtherShoot.
            if (m_IsPlayerSelf)
            {
                m_IsPlayerShooting = false;
                    JSON param = new JSON();
                param["fCountDownTime"] = m_CountDownTime;
                m_PlayerUI.GetPlayerUICtrl(SeatID).SendWeaponCardUICommand(ESkillType.Ts_skc_drill, WeaponCardUIAction.CountDownStart, param);
                m_WeaponManager.ShootCallbackEvent += ShotHandler;
            }
        }, true);
        }

        /// <summary>
        /// Stops four skill types for this seat so they cannot run alongside the drill.
        /// </summary>
        public void StopOtherSkill()
        {
            m_SkillSystem.StopSkill(ESkillType.Lock, SeatID);
            m_SkillSystem.StopSkill(ESkillType.Violent, SeatID);
            m_SkillSystem.StopSkill(ESkillType.Thunder, SeatID);
            m_SkillSystem.StopSkill(ESkillType.ThunderTwo, SeatID);
        }

        /// <summary>
        /// Handles a shot reported for another seat. If the gun has not finished loading, it forces
        /// the drill gun into place and marks it ready, so the coroutine below fires without
        /// waiting for the 0.3 s delay.
        /// </summary>
        public void SetOtherShoot(Vector3 ShootPos, int Seat)
        {
            if (m_IsReadyToShot == false)
            {
                m_DrillObject.transform.position = m_TargetPosition;
                m_DrillObject.transform.localScale = m_OriginScale;

                if (m_DrillGun == null)
                {
                    m_DrillObject.SetActive(false);
                    m_DrillGun = m_WeaponManager.ChangeSpecialWeapon(SeatID, m_DrillWeaponID, false, false);
                }
                m_DrillGun = m_WeaponManager.GetGunObject(m_DrillWeaponID, SeatID);
                m_WeaponManager.SetBulletLifeTime(m_LiveTime);
                m_IsReadyToShot = true;
            }
            // Reads m_WeaponCardDeclaredBoard directly, so it depends on the declared-board
            // callback from UseSkill having already run.
            m_WeaponCardDeclaredBoard.SetDeclareBoardPos();
            StartCoroutine(DoWaitOtherShoot(ShootPos, Seat));
        }

        /// <summary>
        /// Polls each frame until ready, then plays the shot effect at the reported position. It
        /// calls ShotHandler directly because other seats never subscribe it to the shoot callback.
        /// </summary>
        private IEnumerator DoWaitOtherShoot(Vector3 ShootPos, int Seat)
        {
            while (m_IsReadyToShot == false)
            {
                yield return null;
            }
            m_WeaponManager.VisualEffects(Seat, string.Empty, m_DrillWeaponID, m_DrillWeaponID, ShootPos,m_fBulletLifeTime);
            ShotHandler(Seat, m_DrillWeaponID, m_DrillWeaponID, string.Empty);
        }

        private IEnumerator DoWaitPlayerShoot()
        {
            float _Time = m_MAX_WAIT_PLAYER_TIME;
            while (_Time > 0 && m_IsPlayerShooting == false)
            {
                if (m_IsPlayerShooting)
                {
                    break;
                }
                yield return new WaitForSeconds(1.0f);
                _Time--;
            }
        }

        /// <summary>
        /// Local shot. It does nothing until the drill is ready or while a shot is already in
        /// flight. It ends the countdown UI, sends level, use count and fire position through
        /// m_Object, then turns the gun and plays the effect.
        /// </summary>
        public void PlayerShoot(string level = "S", bool IsReShoot = false, int use = 1)
        {
            if (m_IsReadyToShot == false)
            {
                return;
            }
            if (this.m_IsPlayerShooting)
            {
                return;
            }
            m_IsPlayerShooting = true;
            m_WeaponManager.SetBulletLifeTime(m_LiveTime);
            JSON param = new JSON();
            param["fDelay"] = 0.2f;
            m_PlayerUI.GetPlayerUICtrl(m_GameSystem.getMainPlayerSeat()).SendWeaponCardUICommand(ESkillType.Ts_skc_drill, WeaponCardUIAction.CountDownEnd, param);
            Vector3 FirePos = m_WeaponManager.m_WeaponUIManager[SeatID].GetBulletFirePos(m_DrillWeaponID).transform.position;
            m_Object.SendShoot(level,use,FirePos.x, FirePos.y);
            m_WeaponManager.SetWeaponTurn(FirePos,SeatID);
            m_WeaponManager.VisualEffects(SeatID, string.Empty, m_DrillWeaponID, m_DrillWeaponID, FirePos, m_fBulletLifeTime);
        }

        /// <summary>
        /// Reacts only to this seat while ready. It unsubscribes and clears readiness first, so
        /// repeated callbacks for the same shot are ignored, then switches sounds and hides the
        /// drill gun.
        /// </summary>
        private void ShotHandler(int iSeatID, int iGunType, int iBulletType, string strBullletID)
        {
            if (iSeatID == SeatID && m_IsReadyToShot)
            {
                m_WeaponManager.ShootCallbackEvent -= ShotHandler;
                m_IsReadyToShot = false;

                if(m_IsPlayerSelf)
                {
                    ALLAVEX.AudioManager.Instance.StopSound("drill_ready");
                    ALLAVEX.AudioManager.Instance.PlayOneShot("drill_shoot", 1f);
                }
                else
                {
                    ALLAVEX.AudioManager.Instance.StopSound("drill_ready_other");
                    ALLAVEX.AudioManager.Instance.PlayOneShot("drill_shoot_other", 0.5f);
                }

                if (m_DrillGun == null)
                {
                    m_DrillGun = m_WeaponManager.GetGunObject(m_DrillWeaponID, SeatID);
                }
                m_DrillGun.SetActive(false);
                if (m_IsPlayerSelf)
                {
                    // The local player's normal firing stays disabled after the shot until
                    // ChangePlayerWeaponToDefault re-enables it.
                    m_WeaponManager.m_bEnableFire = false;
                }
            }
        }

        /// <summary>
        /// Kills one fish hit by the drill. Double and winnings fish get a stay time that is then
        /// passed through GetQueueStayTime. Boss or dragon fish then take the raw stay time,
        /// replacing any queued value, and all other fish use 0. The same stay time is used for the
        /// award data and for Kill.
        /// </summary>
        public void SetDrillScore(UnitySteer2D.Behaviors.Fish2D Fish, double Win, int Odds, float DelayTime = 0f)
        {
            float StayTime = 0;
            if (FishRules.IsDoubleFish(Fish.kind) || FishRules.IsWinningsFish(Fish.kind))
            {
                StayTime = UnitySteer2D.Behaviors.FishMaintainer.Instance.GetFishStayTime((int)Fish.kind, false, FishRules.IsWinningsFish(Fish.kind), Odds);
                StayTime = GetQueueStayTime(StayTime);
            }

            if (FishRules.IsBossFish(Fish.kind))
            {
                StayTime = UnitySteer2D.Behaviors.FishMaintainer.Instance.GetFishStayTime((int)Fish.kind, false, FishRules.IsWinningsFish(Fish.kind), Odds);
            }
            else if (FishRules.IsDragonFish(Fish.kind))
            {
                StayTime = UnitySteer2D.Behaviors.FishMaintainer.Instance.GetFishStayTime((int)Fish.kind, false, FishRules.IsWinningsFish(Fish.kind), Odds);
			}
			// The fish ID is recorded on the declared board before the award is sent and the fish
			// is killed.
			AddFishIDToDeclared (Fish.sid);
            m_SkillSystem.CreateDieFishBurneffect(Fish);
            ValriZo.DieFishData deadFish = GetDieFishData(Fish, Win, Odds, (int)SkillType, StayTime, 0f, -1);
			m_SkillSystem.SendShowFishAward(SeatID, deadFish,false, ValriZo.CreditType.skDrillHit, 0);
            Fish.Kill(SeatID, true, StayTime, 3.0f, (int)SkillType);
        }

        /// <summary>
        /// Marks that fish died from the explosion.
        /// </summary>
        public void SetExplosionGetDeadFishes()
        {
            this.m_IsExplosionDeads = true;
        }

        /// <summary>
        /// Passes the final VIP rate, card win and base score to the declared board, so the board
        /// must already exist.
        /// </summary>
        public void SetFinallyMoney(double _base_score,double _skcWinCoin, float _vipRate)
        {
            m_WeaponCardDeclaredBoard.SetFinialDeclareData(_vipRate, _skcWinCoin, _base_score);
        }

        /// <summary>
        /// Only Wins and Odds are used: the total win is stored and passed on as the declared final
        /// money.
        /// </summary>
        public void SetDrillScoreWithExplosion(double Credits, double Wins, int Odds, double ExplosionWin)
        {
            m_TotalWin = Wins;
            SetDeclaredFinalMoney(m_TotalWin, Odds);
        }

        private IEnumerator DoPlaySpecialAward(int Odds, double Credits, int ExplosionWin)
        {
            if (m_IsExplosionDeads)
                yield return new WaitForSeconds(2f);

            yield return new WaitForSeconds(1.25f);

            UnuseSkill();
        }

    }

}
