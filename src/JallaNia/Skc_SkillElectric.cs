/*
 * Runs the electromagnetic-gun skill card on the client, for both the local player and other
 * seats. UseSkill locks the local player's UI, opens the card UI and the declare board, and starts
 * a 60-unit lifetime timer. It then tweens a separate gun object into place before
 * ChangeElectricWeapon swaps in the real gun. OnFinishChangeWeapon runs once that gun is loaded:
 * it grabs the gun's manager and animator, hooks ShootEnd to the animation end, and starts the
 * countdown for the local player. PlayerShoot collects the fish the local beam touches and sends
 * them through m_ElectricObject, while SetOtherShoot only aims and animates another seat's gun.
 * SetFishesDead later kills the fish the server reports, and Update ends the skill through
 * UnuseSkill once the timer passes m_ExistTime.
 */
using System.Collections.Generic;
using UnityEngine;
using UnitySteer2D.Behaviors;
using DG.Tweening;
using System.Linq;
using ALLAVEX;
using ValriZo;

namespace JallaNia
{
    //這個類別針對的是電磁砲，玩家自家和其他玩家都會使用這個類別，來處理技能卡的行為
    //對象為客戶端
    public class Skc_SkillElectric : SkillModel
    {
        /// <summary>
        /// A gun object kept apart from the real weapon. UseSkill moves it from half the weapon
        /// anchor's height up to the anchor and back to 90% of it. OnFinishChangeWeapon hides it
        /// once the real gun reports it has loaded.
        /// </summary>
        [SerializeField]
        private GameObject m_FakeElectricGun;

        /// <summary>
        /// Gun id passed to ChangeSpecialWeapon and GetGunObject. OnFinishChangeWeapon also
        /// compares it with each load event, so events for other guns are ignored.
        /// </summary>
        private int m_GunID = 55001;
        /// <summary>
        /// Overwritten by UseSkill and ReuseSkill. It reaches the card UI as "fCountDownTime" only
        /// for the local player, after the gun has loaded.
        /// </summary>
        private float m_CountDownTime = 30f;
        /// <summary>
        /// Lifetime that Update compares against m_Timer. It is set to 60 when the skill starts and
        /// cut to 20 by ShootEnd after a local non-reshoot shot.
        /// </summary>
        private float m_ExistTime = 60f;

        /// <summary>
        /// Filled by ChangeSpecialWeapon or by a GetGunObject lookup. Most methods re-fetch it when
        /// it is still null, because a load can finish after the swap request.
        /// </summary>
        private GameObject m_ElectricGun;
        private GameObject m_ElectrCountDownObj;
        /// <summary>
        /// The AnimationEvents found under the loaded gun. Its AnimationEnd event drives ShootEnd,
        /// or ReWeaponToIdle in reshoot mode.
        /// </summary>
        private AnimationEvents m_AnimationEvent;
        /// <summary>
        /// Set only on the local player's path in OnFinishChangeWeapon. PlayerShoot uses it to
        /// gather touched fish.
        /// </summary>
        private BulletElectric m_Bullet;
        private BulletElectricContainer m_BulletContainer;
        /// <summary>
        /// Must be given through SetObject before PlayerShoot, because the delayed hit report is
        /// sent through it.
        /// </summary>
        private Skc_SkillElectricObject m_ElectricObject;
        private WeaponManager m_WeaponManager;
        private PlayerUIManager m_PlayerUI;
        /// <summary>
        /// Fire position of the player's normal weapon, captured when the electric gun loads
        /// outside reshoot mode. The gun is first turned toward it.
        /// </summary>
        private Vector2 m_OriginShootPos = Vector2.zero;
        /// <summary>
        /// Level string handed to ChangeGunEffect and the declare board. UnuseSkill clears it.
        /// </summary>
        private string SkillCardLevel = string.Empty;
        /// <summary>
        /// Entry tween built in UseSkill: stop other skills, move the gun object, then swap
        /// weapons.
        /// </summary>
        private Sequence m_Seq;


        private Coroutine m_DelayFishDead;
        private int m_BasicGunIndex;
        /// <summary>
        /// Guards PlayerShoot against repeat presses. It is reset when the countdown starts and in
        /// ClosePlayerShoot.
        /// </summary>
        private bool m_IsPlayerShooting;
        /// <summary>
        /// Set by ShootEnd. CheckUnuseSkill ends the skill only when this flag and
        /// m_IsShowDeadFishesInfo are both true.
        /// </summary>
        private bool m_IsEffectFinished;
        /// <summary>
        /// Set at the end of DelayFishDead, after the server's dead-fish result has been shown.
        /// </summary>
        private bool m_IsShowDeadFishesInfo;

        /// <summary>
        /// Passed to Fish2D.Kill as its death-duration argument for every fish this skill kills.
        /// </summary>
        private const float m_FISH_DEAD_TIME = 3f;
        private const float m_TOTAL_EXIST_TIME = 60f;
        /// <summary>
        /// Shorter lifetime used after the shot animation ends, while the server result may still
        /// be pending.
        /// </summary>
        private const float m_SHOOTED_EXIST_TIME = 20f;

        //計算技能卡狀態的時間
        private Timer m_Timer;
        /// <summary>
        /// The GunElectricManager on the loaded gun. It is null until OnFinishChangeWeapon runs and
        /// is nulled again by UnuseSkill.
        /// </summary>
        private GunElectricManager m_GunManager;
        //是否為補打模式
        private bool bIsReShoot = false;

        //Animator
        private Animator _Animator;//武器的動畫

        /// <summary>
        /// Ends the card when its lifetime runs out.
        /// </summary>
        protected override void Update()
        {
            base.Update();
            //判斷是否到時間，如果是的話，取消卡片使用
            if (m_Timer != null)
            {
                // Checks the timer against m_ExistTime, which is 60 after a use or reuse, or 20
                // after ShootEnd.
                if ( m_Timer.IsAbove( m_ExistTime, true ) )
                {
                    // Clearing the timer before UnuseSkill makes the expiry fire once; later
                    // frames skip the check.
                    m_Timer = null;
                    UnuseSkill();
                }
            }
        }

        //設定技能需要使用的物件
        public void SetObject(Skc_SkillElectricObject Obj)
        {
            m_ElectricObject = Obj;
        }

        //取消技能
        public override void UnuseSkill()
        {
            // Clearing the level here means a later ReuseSkill must supply it again before the gun
            // effect is applied.
            SkillCardLevel = string.Empty;
            // m_GunManager is only set after OnFinishChangeWeapon. If this runs before the gun has
            // loaded, the call is skipped.
            if (m_GunManager != null)
            {
                m_GunManager.CloseGunEffect();
            }
            // With the manager nulled, ReuseSkill's direct ChangeGunEffect call is skipped, and
            // OnFinishChangeWeapon reapplies the level after the next load.
            m_GunManager = null;

            m_Timer = null;

            if (m_IsPlayerSelf)
            {
                // Undoes the fish transparency that UseSkill and ReuseSkill turn on for the local
                // player only.
                FishMaintainer.Instance.TransparentSpecialFish(false);
            }
            // 持續時間播放的音效, 要移除
            AudioManager.Instance.StopSound(m_IsPlayerSelf ? "drill_ready" : "drill_ready_other");

            // Hides the declare board opened by UseSkill or ReuseSkill before the base class tears
            // down the skill.
            HideDeclaredBoard(true);

            // Base cleanup runs last, after the gun effect, timer, sound and board have been
            // released.
            base.UnuseSkill();
        }

        //移除技能
        public override void Destroy()
        {
            //移除Event的監聽
            if (m_AnimationEvent != null)
            {
                // Removes every listener on AnimationEnd, both ShootEnd and ReWeaponToIdle, so no
                // callback reaches this object after it is destroyed.
                m_AnimationEvent.AnimationEnd.RemoveAllListeners();
            }

            if (m_DelayFishDead != null)
            {
                // Stops the stored dead-fish coroutine if one is recorded.
                StopCoroutine(m_DelayFishDead);
            }

            if (m_WeaponManager == null)
            {
                Debug.LogError("WeaponManager.Instance NULL");
            }
            else
            {
                if (m_WeaponManager.m_WeaponUIManager[SeatID] != null)
                {
                    // Unsubscribes so that a later gun load on this seat does not call
                    // OnFinishChangeWeapon on a destroyed skill.
                    m_WeaponManager.m_WeaponUIManager[SeatID].FinishLoadGunAction -= OnFinishChangeWeapon;
                }


                //還原武器
                if (m_ElectricGun == null)
                {
                    // If the swap never returned the gun, it is looked up by id so the active
                    // check below can still run.
                    m_ElectricGun = WeaponManager.Instance.m_WeaponUIManager[SeatID].GetGunObject(m_GunID);
                }
                if (m_ElectricGun != null)
                {
                    //如果還是電磁機就回復
                    if (m_ElectricGun.activeInHierarchy)
                        ChangePlayerWeaponToDefault();
                }
            }

            if (m_IsPlayerSelf)
            {
                // Local player only: releases the UI lock and reverses the MoveSkill(true) that
                // UseSkill applied.
                m_SkillSystem.SetUnLockUIClick();

                m_SkillSystem.MoveSkill(false);
                if (m_ElectrCountDownObj != null)
                {
                    // Removes the countdown object if one exists and clears the reference so it is
                    // not destroyed twice.
                    GameObject.Destroy(m_ElectrCountDownObj);
                    m_ElectrCountDownObj = null;
                }
            }

            base.Destroy();
        }

        /// <summary>
        /// 一般電磁砲的技能使用，使用於主玩家和其他玩家
        /// level 技能使用的等級
        /// BaseAward 技能使用的持有者的押分
        /// </summary>
       
        public void UseSkill( int Seat, string Level, double BaseAward, float CounDowntime, int UseCount )
        {
            // The seat and both manager references are stored before base.UseSkill and before
            // every seat-indexed lookup below.
            SeatID = Seat;
            m_WeaponManager = WeaponManager.Instance;
            m_PlayerUI = PlayerUIManager.Instance;

            m_CountDownTime = CounDowntime;
            SkillCardLevel = Level;

            base.UseSkill();

            if ( m_IsPlayerSelf )
            {
                #region 換彈藥
                // Local player only: locks UI clicks, moves the skill, locks bet changes and makes
                // special fish transparent. The bet lock is released one second after
                // ChangePlayerWeaponToDefault.
                m_SkillSystem.SetLockUIClick();

                m_SkillSystem.MoveSkill( true );
                m_PlayerUI.GetPlayerUICtrl( SeatID ).IsLockChangeBet = true;
                m_WeaponManager.DelayDestroyHint();
                FishMaintainer.Instance.TransparentSpecialFish( true );
                #endregion
            }

            //使用者卡片的UI開啟
            PlayerUICtrl _Player = m_PlayerUI.GetPlayerUICtrl( Seat );
            // The card is registered on the seat's UI first, then initialised, then shown with the
            // JSON payload built below.
            _Player.SetWeaponCard(this);
            _Player.SendWeaponCardUICommand(ESkillType.Ts_skc_electric, WeaponCardUIAction.Init, null);

            //使用者認圖的UI設定
            JSON _InitData = new JSON();
            _InitData["IsPlayerSelf"] = m_IsPlayerSelf;
            _InitData["Level"] = Level;
            _InitData["Seat"] = SeatID;
            _InitData["Use"] = UseCount;
            _Player.SendWeaponCardUICommand( ESkillType.Ts_skc_electric, WeaponCardUIAction.ShowUI, _InitData );



            //顯示傷害提示獎金
            m_IsShowDeadFishesInfo = false;
            // Both completion flags are reset, so CheckUnuseSkill cannot end this use early on
            // flags left from a previous round.
            m_IsEffectFinished = false;
            // The board callback configures the board only when m_DeclaredBoard is a
            // WeaponCardDeclaredBoard. Any other board type is left unconfigured.
            ShowDeclaredBoard(-1, "WeaponDeclare", string.Empty, 0.5f, -1, 0, 0, 0, () => 
            {
                m_WeaponCardDeclaredBoard = m_DeclaredBoard as WeaponCardDeclaredBoard;
                if(m_WeaponCardDeclaredBoard != null)
                {
                    m_WeaponCardDeclaredBoard.IsMainPlayer = m_IsPlayerSelf;
                    m_WeaponCardDeclaredBoard.StartDeclare(
                       _Player.SpecialDeclaredAnchor.transform.position,
                       m_GameSystem.getPlayer(Seat).vip_lv,
                       Level,
                       BaseAward, ESkillType.Ts_skc_electric);
                    m_WeaponCardDeclaredBoard.SetWeaponCardDeclaredBoardType(ESkillType.Ts_skc_electric);
                    m_WeaponCardDeclaredBoard.SetObject(this);
                    if(m_IsPlayerSelf)
                    {
                        // Only the local player refreshes the awards board, with the full 60-unit
                        // lifetime.
                        ShowAwardsManager.Instance.RefreshDeclareBoard(SeatID, m_TOTAL_EXIST_TIME);
                        m_WeaponCardDeclaredBoard.isIntial = true;
                    }
                }
            });

            // The lifetime starts at 60. Update calls UnuseSkill when it runs out, unless ShootEnd
            // shortens it to 20 first.
            m_ExistTime = m_TOTAL_EXIST_TIME;
            m_Timer = new Timer();
            m_Timer.Reset();

            Vector3 _WeaponPos = m_WeaponManager.GetWeaponParent(SeatID).transform.position;
            Vector3 _FakeGunPos = m_FakeElectricGun.transform.position;
            _FakeGunPos.y *= 1.2f;
            // Start height is half of the anchor's y. For example, an anchor at y = -400 gives
            // -200.
            Vector3 _DownPos = new Vector3(_WeaponPos.x, _WeaponPos.y / 2, _WeaponPos.z);
            // Rest height is 90% of the anchor's y. For the same anchor at y = -400, this gives
            // -360, so the gun overshoots to -400 and settles at -360.
            Vector3 _UpPos = new Vector3(_WeaponPos.x, _WeaponPos.y * 9 / 10, _WeaponPos.z);

            m_FakeElectricGun.transform.position = _DownPos;
            // Seat ids 2 and above get the gun object flipped 180 degrees on Z. Seats 0 and 1 keep
            // its existing rotation.
            if(SeatID >= 2)
            {
                m_FakeElectricGun.transform.localRotation = Quaternion.Euler(0f, 0f, 180f);
            }

            // The order matters. Other skills stop first, then two moves run for 0.3 + 0.2 = 0.5
            // in total, and the real gun swap starts only after both finish.
            m_Seq = DOTween.Sequence();
            m_Seq.AppendCallback(() =>
            {
                StopOtherSkill();
            });
            m_Seq.Append(m_FakeElectricGun.transform.DOMove(_WeaponPos, 0.3f));
            m_Seq.Append(m_FakeElectricGun.transform.DOMove(_UpPos, 0.2f));
            m_Seq.AppendCallback(() => 
            {
                ChangeElectricWeapon();
            });
        }



        /// <summary>
        /// 一般電磁砲的技能再次使用(1+N)
        /// level 技能使用的等級
        /// BaseAward 技能使用的持有者的押分
        /// </summary>
        public void ReuseSkill( int Seat, string Level, double BaseAward, float CountDownTime, int UseCount )
        {
            // SeatID and the manager references are not set here, so ReuseSkill relies on an
            // earlier UseSkill on this object.
            m_CountDownTime = CountDownTime;
            SkillCardLevel = Level;
            // Needs _Animator, which is set in OnFinishChangeWeapon, so the gun must have loaded
            // at least once. Clearing IsReturnShoot undoes SetReShootAnimate.
            _Animator.SetBool("IsReturnShoot", false);

            base.UseSkill();

            if( m_IsPlayerSelf )
            {
                m_SkillSystem.SetLockUIClick();
                m_PlayerUI.GetPlayerUICtrl( SeatID ).IsLockChangeBet = true;
                //更換等級除彈
                if( m_GunManager != null )
                {
                    // Applies the new level at once if the gun manager is still held. Otherwise
                    // OnFinishChangeWeapon applies it after the swap.
                    m_GunManager.ChangeGunEffect( SkillCardLevel );
                }
                FishMaintainer.Instance.TransparentSpecialFish( true );
            }

            //使用者卡片的UI開啟
            PlayerUICtrl _Player = m_PlayerUI.GetPlayerUICtrl( Seat );
            _Player.SetWeaponCard( this );

            //顯示傷害提示獎金
            m_IsShowDeadFishesInfo = false;
            m_IsEffectFinished = false;
            // An active board is hidden before a new one is requested, so a fresh declare starts
            // for this use.
            if (m_WeaponCardDeclaredBoard != null && m_WeaponCardDeclaredBoard.isActiveAndEnabled)
            {
                m_WeaponCardDeclaredBoard.Hide(false);
            }

            ShowDeclaredBoard(-1, "WeaponDeclare", string.Empty, 0.5f, -1, 0, 0, 0, () => 
            {
                m_WeaponCardDeclaredBoard = m_DeclaredBoard as WeaponCardDeclaredBoard;
                if (m_WeaponCardDeclaredBoard != null)
                {
                    m_WeaponCardDeclaredBoard.IsMainPlayer = m_IsPlayerSelf;
                    m_WeaponCardDeclaredBoard.StartDeclare(
                       _Player.SpecialDeclaredAnchor.transform.position,
                       m_GameSystem.getPlayer(Seat).vip_lv,
                       Level,
                       BaseAward, ESkillType.Ts_skc_electric);
                    m_WeaponCardDeclaredBoard.SetWeaponCardDeclaredBoardType(ESkillType.Ts_skc_electric);
                    m_WeaponCardDeclaredBoard.SetObject(this);
                }
            });

            // Restarts the full 60-unit lifetime for the new use.
            m_ExistTime = m_TOTAL_EXIST_TIME;
            m_Timer = new Timer();
            m_Timer.Reset();

            // Reuse skips the gun-object tween and swaps the weapon directly.
            ChangeElectricWeapon();
        }
        /// <summary>
        /// Forwards the new use count to the declare board. It does nothing if the board has not
        /// been created yet.
        /// </summary>
        public void UpdateBaseAward( int UseCount )
        {
            if( m_WeaponCardDeclaredBoard != null )
            {
                m_WeaponCardDeclaredBoard.UpdateBaseAward( UseCount );
            }
        }


        /// <summary>
        /// 改變玩家的武器為一般武器
        /// </summary>
        private void ChangePlayerWeaponToDefault()
        {
            //玩家已經離開
            if (m_GameSystem.getPlayer(SeatID) == null)
            {
                // If the player has left, nothing is restored, including the delayed unlock below.
                Debug.LogWarning("[Skill Electric] Player Seat " + SeatID + " is Left.");
                return;
            }

            // Restores the weapon id stored on the player record, not the electric gun id.
            int _WeaponId = m_GameSystem.getPlayer(SeatID).weapon;

            m_WeaponManager.ChangeWeaponUI(SeatID, _WeaponId, false, true, true);
            // Bullet lifetime is set to zero as the weapon is changed back.
            m_WeaponManager.SetBulletLifeTime(0f);
            if (m_IsPlayerSelf)
            {
                //爆破彈結束恢復代攻
                DOVirtual.DelayedCall(1f, () =>
                {
                    m_WeaponManager.m_bCanTurnWeapon = true;
                    m_WeaponManager.m_bPauseAutoShoot = false;
                    m_WeaponManager.RentWeaponManager(false);
                    if (m_PlayerUI != null)
                    {
                        m_PlayerUI.GetPlayerUICtrl(SeatID).IsLockChangeBet = false;
                    }
                    m_WeaponManager.m_bEnableFire = true;
                }, true);
            }
        }

        /// <summary>
        /// 改變武器為電磁機
        /// </summary>
        private void ChangeElectricWeapon()
        {
            // The local player enters rent mode with manual and auto fire blocked while the
            // electric gun is in use.
            if (m_IsPlayerSelf)
            {
                //代攻中
                m_WeaponManager.RentWeaponManager(true);
                m_WeaponManager.m_bEnableFire = false;
                m_WeaponManager.m_bPauseAutoShoot = true;
            }

            if ( AudioManager.Instance != null )
            {
                AudioManager.Instance.PlayOneShot( "02_weapon_change", m_IsPlayerSelf ? 1f : 0.4f );
            }
            // The handler is subscribed before the swap request, so a load that completes later is
            // still caught.
            m_WeaponManager.m_WeaponUIManager[SeatID].FinishLoadGunAction += OnFinishChangeWeapon;
            m_ElectricGun = m_WeaponManager.ChangeSpecialWeapon(SeatID, m_GunID, false, false, false);
            // 如果武器已經切換, 就直接執行 OnFinishChangeWeapon, 不然原本會等 GunStateChange 發生時, 才會觸發
            if ( m_ElectricGun != null )
            {
                // If the gun was already available, the handler runs at once instead of waiting
                // for a load event.
                OnFinishChangeWeapon( m_GunID );
            }
        }

        //當武器改變成功時所會執行的動作(請參考WeaponUIManager中的EquipGun)
        private void OnFinishChangeWeapon(int GunID)
        {
            // Load events for other gun ids are ignored, and the subscription stays in place.
            if( m_GunID != GunID )
            {
                return;
            }
            m_FakeElectricGun.SetActive(false);

            // The handler removes its own subscription, so later loads on this seat do not re-run
            // the setup.
            m_WeaponManager.m_WeaponUIManager[SeatID].FinishLoadGunAction -= OnFinishChangeWeapon;
            if (m_ElectricGun == null)
            {
                m_ElectricGun = WeaponManager.Instance.m_WeaponUIManager[SeatID].GetGunObject(m_GunID);
            }
            m_GunManager = m_ElectricGun.GetComponent<GunElectricManager>();
            if (m_GunManager != null)
            {
                //如果不是玩家
                if (SeatID != m_GameSystem.getMainPlayerSeat())
                {
                    m_GunManager.SetRaceActive(false);
                    // 收掉電磁砲的 race
                    m_GunManager.m_ShootRace.transform.localPosition = new Vector3(999999f, 0f, 0f);
                }
                else
                {
                    m_GunManager.SetRaceActive(true);
                }
                // Applies the stored card level to the gun effect; ReuseSkill depends on this
                // after UnuseSkill has cleared the manager.
                m_GunManager.ChangeGunEffect(SkillCardLevel);
            }

            //轉向子彈角度(以原本的擊發口為基準)
            Player _Player = m_GameSystem.getPlayer(SeatID);
            // On a reshoot the current aim is kept. Otherwise the gun turns toward the normal
            // weapon's fire position.
            if (_Player != null && !bIsReShoot)
            {
                m_OriginShootPos = m_WeaponManager.m_WeaponUIManager[SeatID].GetBulletFirePos(_Player.weapon).transform.position;
                m_WeaponManager.SetWeaponTurn(m_OriginShootPos, SeatID);
            }

            //訂閱武器動畫播放完的Function
            m_AnimationEvent = m_ElectricGun.GetComponentInChildren<AnimationEvents>();
            if (m_AnimationEvent != null)
            {
                // Subscribes ShootEnd for each load; ShootEnd removes itself when it runs.
                m_AnimationEvent.AnimationEnd.AddListener(ShootEnd);
            }

            //播放武器預備知動畫
            _Animator = m_ElectricGun.GetComponentInChildren<Animator>();
            if (_Animator != null)
            {
                // IsFire is set to false so the gun sits in its ready pose until a shot.
                _Animator.SetBool("IsFire", false);
            }

            if (!m_IsPlayerSelf)
            {
                // Other seats only start a looping ready sound at 0.5 volume after 0.5.
                // SetOtherShoot stops that sound.
                DOVirtual.DelayedCall(0.5f, () =>
                {
                    //其他玩家
                    AudioManager.Instance.PlaySound("drill_ready_other", true, 0.5f);
                }, true);
            }
            else
            {
                // The local player needs the bullet container for hit detection. Without it, the
                // method returns before the countdown is started.
                m_BulletContainer = m_ElectricGun.GetComponentInChildren<BulletElectricContainer>();
                if (m_BulletContainer == null)
                {
                    Debug.LogError("m_BulletContainer NULL");
                    return;
                }
                m_Bullet = m_BulletContainer.m_BulletElectric;
                //播放音樂
                
                DOVirtual.DelayedCall(0.5f, () =>
                {
                    AudioManager.Instance.PlaySound("drill_ready", true, 1f);
                    if (m_IsPlayerSelf)
                    {
                        // Allows PlayerShoot again once the countdown UI has started.
                        m_IsPlayerShooting = false;
                        JSON _Data = new JSON();
                        _Data["fCountDownTime"] = m_CountDownTime;
                        m_PlayerUI.GetPlayerUICtrl(SeatID).SendWeaponCardUICommand(ESkillType.Ts_skc_electric, WeaponCardUIAction.CountDownStart, _Data);
                    }
                }, true);
                
                
            }
        }

        /// <summary>
        /// 當玩家按下按鈕來執行技能
        /// </summary>
        public void PlayerShoot(string level = "S", bool IsReShoot = false, int use = 1)
        {
            // Repeat presses are ignored until the countdown restarts or ClosePlayerShoot runs.
            if (m_IsPlayerShooting)
                return;

            m_IsPlayerShooting = true;
            // The reshoot flag is read by ShootEnd, SetReShootAnimate and the next
            // OnFinishChangeWeapon.
            bIsReShoot = IsReShoot;

            // The gun turns toward its own fire position, and the same point is later reported as
            // the shot origin.
            Vector3 _Pos = m_WeaponManager.m_WeaponUIManager[SeatID].GetBulletFirePos(m_GunID).transform.position;
            m_WeaponManager.SetWeaponTurn(_Pos, SeatID);

            // 移除一開始需要的音效
            AudioManager.Instance.StopSound("drill_ready");
            AudioManager.Instance.PlayOneShot("CannonShoot", 1f);
            //播放倒數結束動畫
            JSON _Data = new JSON();
            _Data["fDelay"] = 0.2f;
            // The countdown-end animation is sent to the main player's seat UI after a 0.2 delay.
            m_PlayerUI.GetPlayerUICtrl(m_GameSystem.getMainPlayerSeat()).SendWeaponCardUICommand(ESkillType.Ts_skc_electric, WeaponCardUIAction.CountDownEnd, _Data);


            if (m_ElectricGun == null)
            {
                m_ElectricGun = WeaponManager.Instance.m_WeaponUIManager[SeatID].GetGunObject(m_GunID);
            }
            if (_Animator == null)
            {
                _Animator = m_ElectricGun.GetComponentInChildren<Animator>();
            }
            // Hit collection starts together with the fire animation and is stopped 0.5 later.
            m_Bullet.StartGettingFish();
            _Animator.SetBool("IsFire", true);
            //封鎖轉向
            m_WeaponManager.m_bCanTurnWeapon = false;

            //延遲執行
            DOVirtual.DelayedCall(0.5f, () =>
            {
                m_Bullet.StopGettingFish();

                //取得打到的魚
                Dictionary<int, Fish2D> _HitFish = new Dictionary<int, Fish2D>();
                for (int i = 0; i < m_Bullet.m_HitFish.Count; i++)
                {
                    if (m_Bullet.m_HitFish[i] == null)
                        continue;

                    if(FishRules.IsSpecialHide(m_Bullet.m_HitFish[i]))
                        continue;

                    if (_HitFish.ContainsKey(m_Bullet.m_HitFish[i].sid) == false)
                    {
                        _HitFish.Add(m_Bullet.m_HitFish[i].sid, m_Bullet.m_HitFish[i]);
                    }
                }
                int[] _HitFishID = new int[_HitFish.Count];
                _HitFish.Keys.CopyTo(_HitFishID, 0);
                // Sends the level, the unique ids, the shot origin and the use count. An empty id
                // array is still sent.
                m_ElectricObject.SendFishesHit(level, _HitFishID, _Pos.x, _Pos.y, use);
                
            }, true);

            
        }

        //當玩家關閉技能時
        public void ClosePlayerShoot(int seat)
        {
            // Resets the shot guard and turns the gun toward its own fire position before closing.
            m_IsPlayerShooting = false;
            Vector3 _Pos = m_WeaponManager.m_WeaponUIManager[SeatID].GetBulletFirePos( m_GunID ).transform.position;
            m_WeaponManager.SetWeaponTurn( _Pos, SeatID );
            AudioManager.Instance.StopSound("drill_ready");
            //播放倒數結束動畫
            JSON _Data = new JSON();
            _Data["fDelay"] = 0.2f;
            // Only the main player's seat gets the countdown-end animation; CloseUI is still sent
            // for SeatID.
            if(seat == m_GameSystem.getMainPlayerSeat())
                m_PlayerUI.GetPlayerUICtrl(seat).SendWeaponCardUICommand(ESkillType.Ts_skc_electric, WeaponCardUIAction.CountDownEnd, _Data);

            if (m_ElectricGun == null)
            {
                m_ElectricGun = WeaponManager.Instance.m_WeaponUIManager[SeatID].GetGunObject(m_GunID);
            }
            if(_Animator == null)
            {
                _Animator = m_ElectricGun.GetComponentInChildren<Animator>();
            }

            m_PlayerUI.GetPlayerUICtrl(SeatID).SendWeaponCardUICommand(ESkillType.Ts_skc_electric, WeaponCardUIAction.CloseUI, null);
            //封鎖轉向
            if (seat == m_GameSystem.getMainPlayerSeat())
                m_WeaponManager.m_bCanTurnWeapon = false;
            // Closing always ends the skill through UnuseSkill.
            UnuseSkill();
        }

        //關閉其他技能
        public void StopOtherSkill()
        {
            // Stops Lock, Violent, Thunder and ThunderTwo on this seat. UseSkill runs this as the
            // first step of its tween.
            m_SkillSystem.StopSkill(ESkillType.Lock,SeatID);
            m_SkillSystem.StopSkill(ESkillType.Violent,SeatID);
            m_SkillSystem.StopSkill(ESkillType.Thunder,SeatID);
            m_SkillSystem.StopSkill(ESkillType.ThunderTwo,SeatID);
        }

        /// <summary>
        /// 如果是其他玩家，只需要改變子彈的角度(伺服器回復使用此技能)
        /// 玩家在這之前已經透過ChangeElectricWeapon改變了武器
        /// </summary>
        /// <param name="X"></param>
        /// <param name="Y"></param>
        public void SetOtherShoot(float X, float Y, bool IsReShoot = false)
        {
            // Stores the reshoot flag for another seat's shot, then stops that seat's looping
            // ready sound.
            bIsReShoot = IsReShoot;
            // 有收到伺服器發動技能後, 就移除原本播放的音效
            AudioManager.Instance.StopSound("drill_ready_other");
            
            if (m_WeaponManager == null)
            {
                Debug.LogError("WeaponManager.Instance NULL");
                return;
            }
            if (m_ElectricGun == null)
            {
                m_ElectricGun = WeaponManager.Instance.m_WeaponUIManager[SeatID].GetGunObject(m_GunID);
            }
            if( _Animator == null )
            {
                _Animator = m_ElectricGun.GetComponentInChildren<Animator>();
            }

            //播射出去的聲音
            AudioManager.Instance.PlayOneShot("CannonShoot_other", 0.5f);

            // Aims at the server-supplied point. The fire animation's end later calls ShootEnd,
            // which for another seat only removes the listener.
            Vector3 _Target = new Vector3(X, Y, 0);
            m_WeaponManager.SetWeaponTurn(_Target, SeatID);

            _Animator.SetBool("IsFire", true);
        }

        /// <summary>
        /// 電磁砲在伺服器運行完畢後，透過此Function告知誰被打到魚了
        /// </summary>
        public void SetFishesDead(int[] DeadList, double TotalFishWin, int TotalFishOdds, int[] OddsList, double Bet)
        {
            // Starts the delayed kill coroutine for the server's dead-fish result.
            StartCoroutine(DelayFishDead(DeadList, TotalFishWin, TotalFishOdds, OddsList, Bet));
        }

        //讓魚延遲死亡
        private System.Collections.IEnumerator DelayFishDead(int[] DeadList, double TotalWin, int TotalOdds, int[] OddsList, double Bet)
        {
            // An empty dead list is logged, but the final total is still shown after the wait.
            bool _IsNoDeadFishes = false;
            if (DeadList.Length == 0)
            {
                Debug.LogError("[Skill Electric] DeadList Length is 0!");
                _IsNoDeadFishes = true;
            }
            //如果魚還沒打到，就會等一下爆魚
            yield return new WaitForSeconds(1f);

            //讓所有被打到的魚死亡
            if (_IsNoDeadFishes == false)
            {
                SetFishesRealDead(DeadList, OddsList, Bet);
                SetDeclaredFinalMoney(TotalWin, TotalOdds);
            }
            else
            {
                SetDeclaredFinalMoney(TotalWin, TotalOdds);
            }
            // Marks the result as shown. This is one of the two flags CheckUnuseSkill requires.
            m_IsShowDeadFishesInfo = true;
        }

        public void SetFinallyMoney(double _base_score, double _skcWinCoin, float _vipRate)
        {
            // Requires the declare board to exist, so it must come after ShowDeclaredBoard's
            // callback has run.
            m_WeaponCardDeclaredBoard.SetFinialDeclareData(_vipRate, _skcWinCoin, _base_score);
        }

        /// <summary>
        /// 讓魚死亡
        /// </summary>
        /// <param name="DeadList"></param>
        private void SetFishesRealDead(int[] DeadList, int[] OddsList, double Bet)
        {
            // DeadList and OddsList are paired by index, so OddsList must be at least as long as
            // DeadList.
            for (int i = 0; i < DeadList.Length; i++)
            {
                Fish2D _Fish2D = FishMaintainer.Instance.GetFishBySID(DeadList[i]);
                if (_Fish2D == null)
                {
                    // If the fish is already gone, coins worth Bet × odds are dropped toward a
                    // fixed point. Seats 0 and 2 use x = -1200, others x = 1200. Main seat 0 or 1
                    // gives y = -320, otherwise 320. For example, seat 2 with main seat 3, bet 10
                    // and odds 30 drops 300 toward (-1200, 320).
                    int _SeatEndPos = 1200;
                    if (SeatID == 0 || SeatID == 2)
                    {
                        _SeatEndPos = -1200;
                    }

                    int _ValLV = -320;
                    if (m_GameSystem.getMainPlayerSeat() > 1)
                    {
                        _ValLV = 320;
                    }
                    Vector3 _SlotEndPos = new Vector3(_SeatEndPos, _ValLV, 0);
                    //因為目標魚不見了，直接透過掉分的方式來給分數，bulletPos直接給-1
                    DropItemManager.Instance.DropCoins(50, Bet * OddsList[i], (int)SkillType, SeatID, _SlotEndPos, -1, -1, 0, 0f, -1);

                    continue;
                }

                //紀錄有打到的魚的ID(給遊戲結束展示用)
                AddFishIDToDeclared(_Fish2D.sid);
                //魚死亡的火焰特效
                m_SkillSystem.CreateDieFishBurneffect(_Fish2D);

                //魚死亡的QueueTime
                float _QueueTime = 0f;
                // Only double or winnings fish get a queue delay. It comes from their stay time
                // and is adjusted by GetQueueStayTime. All others die with no queue.
                if (FishRules.IsDoubleFish(_Fish2D.kind) || FishRules.IsWinningsFish(_Fish2D.kind))
                {
                    _QueueTime = FishMaintainer.Instance.GetFishStayTime((int)_Fish2D.kind, false, FishRules.IsWinningsFish(_Fish2D.kind), OddsList[i]);
                    _QueueTime = GetQueueStayTime(_QueueTime);
                }
                // 當前押注值
                double _Bet = Bet;

                //顯示得獎動畫，如果是範圍傷害，就快速顯示
                DieFishData _DieFishData = GetDieFishData(_Fish2D, _Bet * OddsList[i], OddsList[i], (int)SkillType, _QueueTime, 0f, -1);
                m_SkillSystem.SendShowFishAward(SeatID, _DieFishData, false, CreditType.None, 0f, false);
                //讓魚死亡
                _Fish2D.Kill(SeatID, true, _QueueTime, m_FISH_DEAD_TIME, (int)SkillType);
            }
        }

        /// <summary>
        /// 如果魚都沒死掉
        /// </summary>
        /// <returns></returns>
        private System.Collections.IEnumerator OtherPlayerShow(double TotalWin, int Seat, int _TotalOdds)
        {
            // Waits 1.25, then shows a small award with a 1.4 argument and drops the total as
            // coins for the given seat at the origin.
            yield return new WaitForSeconds(1.25f);
            m_SkillSystem.SendShowSmallAward(Fish2D.enumFishSubType.SpecialFish_Laser, TotalWin, Seat, _TotalOdds, false, 1.4f, CreditType.None);
            DropItemManager.Instance.DropCoins(50, TotalWin, (int)ESkillType.Ts_skc_electric, Seat, new Vector3(0, 0, 0), -1, -1, 0, 0f, -1);
        }

        private System.Collections.IEnumerator DoPlaySpecialAward(double TotalWin, int Odds)
        {
            // Waits 0.4, then shows the small award with the SkillElectricGun credit type and
            // drops the total as coins for this seat.
            yield return new WaitForSeconds(0.4f);
            //延遲0.4秒再顯示，效果會比較好
            m_SkillSystem.SendShowSmallAward(Fish2D.enumFishSubType.SpecialFish_Laser, TotalWin, SeatID, Odds, false, 0f, CreditType.SkillElectricGun);
            DropItemManager.Instance.DropCoins(50, TotalWin, (int)ESkillType.Ts_skc_electric, SeatID, new Vector3(0, 0, 0), -1, -1, 0, 0f, -1);
        }

        //設定寶石數
        public void Set_GemCounts(int Seat, int Counts)
        {
            // Forwards the gem count to the player UI for the given seat.
            m_PlayerUI.SetUIPlayerGem(Seat, Counts, false);
        }

        public void ShootEnd()
        {
            // Only a local, non-reshoot shot restores the normal weapon. It shortens the lifetime
            // to 20 and marks the effect as finished.
            if (!bIsReShoot && m_IsPlayerSelf)
            {
                //武器變回來
                if (m_WeaponManager != null)
                    ChangePlayerWeaponToDefault();

                //技能取消了，但伺服器狀態還不知有沒有延遲爆魚，設定20秒來控管是否要把technic skin刪除
                m_ExistTime = m_SHOOTED_EXIST_TIME;
                // The timer may have been cleared by an earlier UnuseSkill, so a new one is
                // created before reset.
                if (m_Timer == null)
                {
                    m_Timer = new Timer();
                }
                m_Timer.Reset();
                m_IsEffectFinished = true;
                // Ends the skill at once if the dead-fish result has already been shown. Otherwise
                // Update ends it when the 20-unit lifetime expires.
                CheckUnuseSkill();
            }


            //移除Event的監聽
            if (m_AnimationEvent != null)
            {
                // Removes itself so the next load's subscription does not add a second ShootEnd.
                m_AnimationEvent.AnimationEnd.RemoveListener(ShootEnd);
            }
            
        }

        public void ReWeaponToIdle()
        {
            // Returns the gun to its idle pose; this needs _Animator to have been set by an
            // earlier load.
            _Animator.SetBool("IsFire", false);

            //移除Event的監聽
            if (m_AnimationEvent != null)
            {
                m_AnimationEvent.AnimationEnd.RemoveListener(ReWeaponToIdle);
            }
        }

        //檢查是否可以取消技能
        private void CheckUnuseSkill()
        {
            // The skill ends here only when both the shot animation and the dead-fish display have
            // finished.
            if (m_IsEffectFinished && m_IsShowDeadFishesInfo)
                UnuseSkill();
        }

        //為了補打而設定停止特效
        public void SetReShootAnimate()
        {
            // Used only in reshoot mode. ReWeaponToIdle is queued on the next animation end,
            // IsReturnShoot is set, and turning is allowed again.
            if (bIsReShoot)
            {
                //訂閱動畫播放完的Function
                if (m_AnimationEvent != null)
                {
                    m_AnimationEvent.AnimationEnd.AddListener( ReWeaponToIdle );
                }
                _Animator.SetBool("IsReturnShoot", true);
                m_WeaponManager.m_bCanTurnWeapon = true;
            }
        }
    }
}
