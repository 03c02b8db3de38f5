/*
 * Runs one seat's use of the electric skill. A placeholder gun flies from the crab's position to
 * the seat's weapon mount, the weapon is swapped for a special gun, and the local player fires it
 * once, or it fires by itself after a wait. UseSkill starts a tween that ends in
 * ChangeElectricWeapon and then OnFinishChangeWeapon. PlayerShoot sends the shot and, half a
 * second later, the hit fish IDs through the SkillElectricObject given to SetObject. The skill
 * ends through UnuseSkill when the lifetime Timer in Update runs out, or once both ShootEnd and
 * the delayed dead-fish display from SetFishesDead have run; other seats' shots are replayed by
 * SetOtherShoot.
 */
using ValriZo;
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnitySteer2D.Behaviors;
using System.Collections.Generic;

namespace JallaNia
{
    public class SkillElectric : SkillModel
    {
        /// <summary>
        /// Placeholder gun that is animated from the crab to the weapon mount and hidden once the
        /// real special gun is requested.
        /// </summary>
        [SerializeField]
        private GameObject m_FakeElectricGun;

        // Special Gun
        private GameObject m_ElectricGun;

        // CannonObj
        private GameObject m_ElectrCountDownObj = null;

        /// <summary>
        /// Found on the special gun in OnFinishChangeWeapon; its AnimationEnd event drives
        /// ShootEnd, and Destroy removes every listener from it.
        /// </summary>
        private ALLAVEX.AnimationEvents m_AnimationEvent;
        /// <summary>
        /// Taken from the special gun's BulletElectricContainer; it collects hit fish between
        /// StartGettingFish and StopGettingFish in PlayerShoot.
        /// </summary>
        private BulletElectric m_Bullet;
        private BulletElectricContainer m_BulletContainer;
        /// <summary>
        /// Must be set through SetObject before PlayerShoot runs, because it sends both the shot
        /// and the hit list.
        /// </summary>
        private SkillElectricObject m_ElectricObject;

        private WeaponManager m_WeaponManager;
        private PlayerUIManager m_PlayerUI;
        /// <summary>
        /// Fly-in tween built in UseSkill.
        /// </summary>
        private Sequence m_Seq;

        /// <summary>
        /// Special weapon ID passed to ChangeSpecialWeapon and used to filter FinishLoadGunAction
        /// callbacks.
        /// </summary>
        private int m_GunID = 55001;
        /// <summary>
        /// Lifetime in seconds that Update compares with m_Timer: 60 after UseSkill, then 20
        /// counted again from ShootEnd.
        /// </summary>
        private float m_ExistTime = m_TOTAL_EXIST_TIME;
        private Vector2 m_OriginShootPos = Vector2.zero;
        private Coroutine m_DelayFishDead;
        private int m_BasicGunIndex = 0;
        /// <summary>
        /// Set by the first PlayerShoot so later calls return at once and the wait coroutine stops.
        /// </summary>
        private bool m_IsPlayerShooting = false;
        /// <summary>
        /// Set by ShootEnd; together with m_IsShowDeadFishesInfo it lets CheckUnuseSkill end the
        /// skill, whichever of the two finishes last.
        /// </summary>
        private bool m_IsEffectFinished = false;
        private bool m_IsShowDeadFishesInfo = false;
        /// <summary>
        /// Seconds the local player gets to shoot before DoWaitPlayerShoot fires on their behalf.
        /// </summary>
        private const float m_MAX_WAIT_PLAYER_TIME = 30.0f;
        /// <summary>
        /// Passed to Fish2D.Kill as the death duration for every fish this skill kills.
        /// </summary>
        private const float m_FISH_DEAD_TIME = 3.0f;
        private const float m_TOTAL_EXIST_TIME = 60.0f;
        private const float m_SHOOTED_EXIST_TIME = 20.0f;
        /// <summary>
        /// Crab ID from UseSkill, -1 by default; it becomes the declared board's id and tags every
        /// coin drop.
        /// </summary>
        private int m_CrabSid = -1;

        /// <summary>
        /// A null timer means no lifetime check is running.
        /// </summary>
        private Timer m_Timer;

        protected override void Update()
        {
            base.Update();
            // The timer is cleared before the board is hidden, so this end-of-life branch runs
            // only once per started timer.
            if (m_Timer != null && m_Timer.IsAbove(m_ExistTime, true))
            {
                m_Timer = null;
                HideDeclaredBoard(false);
                UnuseSkill();
            }
        }

        /// <summary>
        /// Set/Get Object
        /// </summary>
        public void SetObject(SkillElectricObject Obj)
        {
            m_ElectricObject = Obj;
        }


        /// <summary>
        /// Clears the timer first so Update cannot end the skill a second time, and stops the
        /// other-player ready loop, which is started in OnFinishChangeWeapon.
        /// </summary>
        public override void UnuseSkill()
        {
            m_Timer = null;

            // Only the local player's seat turned special fish transparent in UseSkill, so only
            // that seat turns it back.
            if (m_IsPlayerSelf)
            {
                FishMaintainer.Instance.TransparentSpecialFish(false);
            }
            AudioManager.Instance.StopSound("drill_ready_other");
            base.UnuseSkill();
        }

        /// <summary>
        /// Tears down the listeners and, if the special gun is still shown, puts the seat's normal
        /// weapon back before the base cleanup.
        /// </summary>
        public override void Destroy()
        {
            if (m_AnimationEvent != null)
            {
                m_AnimationEvent.AnimationEnd.RemoveAllListeners();
            }

            if (InputController.Instance != null)
            {
                InputController.Instance.MouseLeftBtnUp -= PlayerShoot;
            }


            if (m_DelayFishDead != null)
            {
                StopCoroutine(m_DelayFishDead);
            }

            // m_WeaponManager is set only in UseSkill, so a Destroy that comes before UseSkill
            // logs this and skips the weapon revert.
            if (m_WeaponManager == null)
            {
                Debug.LogError("WeaponManager.Instance NULL");
            }
            else
            {
                // Unsubscribes here as well, for the case where the gun-load callback never
                // arrived to unsubscribe itself.
                if (m_WeaponManager.m_WeaponUIManager[SeatID] != null)
                {
                    m_WeaponManager.m_WeaponUIManager[SeatID].FinishLoadGunAction -= OnFinishChangeWeapon;
                }

                // Looks the gun up by ID when ChangeSpecialWeapon never returned it.
                if (m_ElectricGun == null)
                {
                    m_ElectricGun = WeaponManager.Instance.m_WeaponUIManager[SeatID].GetGunObject(m_GunID);
                }

                // The revert runs only while the special gun is still active, since ShootEnd may
                // already have restored the normal weapon.
                if (m_ElectricGun != null && m_ElectricGun.activeInHierarchy == true)
                {
                    ChangePlayerWeaponToDefault();
                }
            }

            if (m_IsPlayerSelf)
            {
                m_SkillSystem.MoveSkill(false);
                m_SkillSystem.SetUnLockUIClick();

                if (m_ElectrCountDownObj != null) // destory Cannonobj
                {
                    Object.Destroy(m_ElectrCountDownObj);
                    m_ElectrCountDownObj = null;
                }
            }

            base.Destroy();
        }

        /// <summary>
        /// SeatID and the manager references are assigned before anything reads them;
        /// m_IsPlayerSelf is read right after base.UseSkill.
        /// </summary>
        public void UseSkill(int Seat, Vector3 CrabPos, int CrabID = -1)
        {
            SeatID = Seat;
            m_WeaponManager = WeaponManager.Instance;
            m_PlayerUI = PlayerUIManager.Instance;
            base.UseSkill();

            // For the local player, firing, UI clicks and bet changes stay locked until the
            // delayed callback in ChangePlayerWeaponToDefault releases them.
            if (m_IsPlayerSelf)
            {
                StopOtherSkill();
                m_WeaponManager.RentWeaponManager(true);
                m_WeaponManager.m_bEnableFire = false;

                m_SkillSystem.SetLockUIClick();
                m_SkillSystem.MoveSkill(true);
                m_PlayerUI.GetPlayerUICtrl(SeatID).IsLockChangeBet = true;

                FishMaintainer.Instance.TransparentSpecialFish(true);
            }

            m_IsShowDeadFishesInfo = false;
            m_IsEffectFinished = false;
            m_CrabSid = CrabID;

            // True when this skill belongs to a seat other than the main player's.
            bool _IsOtherPlayer = (SeatID != ValriZo.GameClient.Instance.getGameSystem().getMainPlayerSeat()) ? true : false;
            // When the board is ready it takes the crab ID; on the local seat the refresh and the
            // isIntial flag wait 1.25 s, while other seats get them at once.
            ShowDeclaredBoard(3, "SpecialDeclare_Electric", "50_shell_info_j", 0.5f, -1.0, 0, 0.0f, 0.0, () =>
            { 
                m_DeclaredBoard.id = m_CrabSid;
                if (!_IsOtherPlayer)
                {
                    DOVirtual.DelayedCall(1.25f, () => { ShowAwardsManager.Instance.RefreshDeclareBoard(SeatID, 10.0f); m_DeclaredBoard.isIntial = true; });
                }
                else
                {
                    ShowAwardsManager.Instance.RefreshDeclareBoard(SeatID, 10.0f);
                    m_DeclaredBoard.isIntial = true;
                }
            });
            
            // play!

            m_ExistTime = m_TOTAL_EXIST_TIME;
            // Starts the 60 s lifetime; ShootEnd later resets this timer to a 20 s limit.
            m_Timer = new Timer();
            m_Timer.Reset();
            Vector3 _OriginPos = m_WeaponManager.GetWeaponParent(SeatID).transform.position;
            Vector3 _OriginScale = m_FakeElectricGun.transform.localScale;
            Vector3 _PunchPos = m_FakeElectricGun.transform.position;
            // Only the punch offset's y is scaled, e.g. a fake gun at y = 100 punches with y =
            // 120.
            _PunchPos.y *= 1.2f;

            // The fake gun starts at the crab's position and flies to the weapon mount.
            m_FakeElectricGun.transform.position = CrabPos;
            // Seats 2 and up, such as seat 3, sit on the opposite side, so the fake gun is turned
            // 180 degrees.
            if ((SeatID) >= 2.0f) {
                m_FakeElectricGun.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 180.0f);
            }
            m_FakeElectricGun.SetActive(false);
            
            // Timeline: 0.5 s wait, show, 1 s punch, stop other skills, then a 1 s move to the
            // mount. During the move the gun grows to scale 4 in 0.5 s and returns to its original
            // scale from 0.7 s to 1.0 s, so both end together at about 2.5 s, when
            // ChangeElectricWeapon runs.
            m_Seq = DOTween.Sequence();
            m_Seq.AppendInterval(0.5f).AppendCallback(() => { m_FakeElectricGun.SetActive(true); }).Append(m_FakeElectricGun.transform.DOPunchPosition(_PunchPos, 1, 5, 0)).
                                      AppendCallback(() => { StopOtherSkill(); });

                                      m_Seq.Append(m_FakeElectricGun.transform.DOMove(_OriginPos, 1.0f)).
                                      Join(m_FakeElectricGun.transform.DOScale(4.0f, 0.5f)).
                                      Join(m_FakeElectricGun.transform.DOScale(_OriginScale, 0.3f).SetDelay(0.7f)).AppendCallback(ChangeElectricWeapon);
        }

        /// <summary>
        /// Restores the weapon the game system records for the seat; if the player has left, it
        /// only warns and changes nothing.
        /// </summary>
        private void ChangePlayerWeaponToDefault()
        {
            if (m_GameSystem.getPlayer(SeatID) == null)
            {
                Debug.LogWarning("[Skill Electric] Player Seat " + SeatID + " is Left.");
                return;
            }
            int _Weapon = m_GameSystem.getPlayer(SeatID).weapon;
            m_WeaponManager.ChangeWeaponUI(SeatID, _Weapon, false, true, true);
            // Called with 0 when the normal weapon is restored.
            m_WeaponManager.SetBulletLifeTime(0);

            if (m_IsPlayerSelf)
            {
                // effect finished, move weapon and set to normal.
                DOVirtual.DelayedCall(1.0f, () =>
                {
                    m_WeaponManager.m_bCanTurnWeapon = true;
                    m_WeaponManager.m_bPauseAutoShoot = false;
                    m_WeaponManager.RentWeaponManager(false);

                    if (m_PlayerUI != null)
                    { 
                        m_PlayerUI.GetPlayerUICtrl(SeatID).IsLockChangeBet = false;
                    }
                        
                    m_WeaponManager.m_bEnableFire = true;
                });
            }
        }

        /// <summary>
        /// Hides the fake gun, locks the local seat's normal firing and auto-shoot, and asks for
        /// the special gun.
        /// </summary>
        private void ChangeElectricWeapon()
        {
            m_FakeElectricGun.SetActive(false);
            if (m_IsPlayerSelf)
            {
                m_WeaponManager.RentWeaponManager(true);
                m_WeaponManager.m_bEnableFire = false;
                m_WeaponManager.m_bPauseAutoShoot = true;
            }
            if (AudioManager.Instance != null) {
                AudioManager.Instance.PlayOneShot("gunswitch_on", m_IsPlayerSelf ? 1.0f : 0.4f);
            }
            // Subscribes before requesting the gun so that a load finishing later is still caught.
            // If the gun comes back at once it is handled directly, and the handler unsubscribes
            // on its first call so it does not run twice.
            m_WeaponManager.m_WeaponUIManager[SeatID].FinishLoadGunAction += OnFinishChangeWeapon;
            m_ElectricGun = m_WeaponManager.ChangeSpecialWeapon(SeatID, m_GunID, false, false, false);
            if (m_ElectricGun != null)
            {
                OnFinishChangeWeapon(m_GunID);
            }
        }


        /// <summary>
        /// Callbacks for other gun IDs are ignored and leave the subscription in place.
        /// </summary>
        private void OnFinishChangeWeapon(int GunID)
        {
            if (m_GunID != GunID)
            {
                return;
            }
            m_WeaponManager.m_WeaponUIManager[SeatID].FinishLoadGunAction -= OnFinishChangeWeapon;
            if (m_ElectricGun == null)
            {
                m_ElectricGun = WeaponManager.Instance.m_WeaponUIManager[SeatID].GetGunObject(m_GunID);
            }

            GunElectricManager _Manager = m_ElectricGun.GetComponent<GunElectricManager>();
            if (_Manager != null)
            {
                // The race effect on the gun is active only on the main player's own seat.
                if (SeatID != m_GameSystem.getMainPlayerSeat())
                {
                    _Manager.SetRaceActive(false);
                }
                else
                {
                    _Manager.SetRaceActive(true);
                }
            }
            
            Player _Player = m_GameSystem.getPlayer(SeatID);
            if (_Player != null) {
                // Aims at the fire point of the seat's recorded normal weapon, so the special gun
                // starts out pointing the same way.
                m_OriginShootPos = m_WeaponManager.m_WeaponUIManager[SeatID].GetBulletFirePos(_Player.weapon).transform.position;
                m_WeaponManager.SetWeaponTurn(m_OriginShootPos, SeatID);
            }

            m_AnimationEvent = m_ElectricGun.GetComponentInChildren<ALLAVEX.AnimationEvents>();

            if (m_AnimationEvent != null)
            {
                m_AnimationEvent.AnimationEnd.AddListener(ShootEnd);
            }

            Animator _Animator = m_ElectricGun.GetComponentInChildren<Animator>();

            if (_Animator != null)
            {
                // Resets the fire flag so the gun starts idle; PlayerShoot or SetOtherShoot sets
                // it later.
                _Animator.SetBool("IsFire", false);
            }

            // Other seats only loop the ready sound and stop here; their shot arrives through
            // SetOtherShoot, and SetOtherShoot stops the sound.
            if (m_IsPlayerSelf == false)
            {
                DOVirtual.DelayedCall(0.5f, () =>
                {
                    AudioManager.Instance.PlaySound("drill_ready_other", true, 0.5f);
                });

                return;
            }
            // Bullet, shoot button and wait timer exist only for the local player, who collects
            // the hits.
            m_BulletContainer = m_ElectricGun.GetComponentInChildren<BulletElectricContainer>();
            if (m_BulletContainer == null)
            {
                Debug.LogError("m_BulletContainer NULL");
                return;
            }

            m_Bullet = m_BulletContainer.m_BulletElectric;

            if (m_IsPlayerSelf) {
                m_PlayerUI.GetPlayerUICtrl(m_GameSystem.getMainPlayerSeat()).SetSpecialWeapon(this);
            }
            // After 0.5 s the ready loop and the press-to-shoot message start, and the 30 s wait
            // begins.
            DOVirtual.DelayedCall(0.5f, () =>
            {
                AudioManager.Instance.PlaySound("drill_ready", true, 1.0f);
                if (m_IsPlayerSelf)
                {
                    SystemMsgManager.Instance.UpdateSystemMsg("SYS_MOUSE_PRESS", ESystemMsgType.SkillShootMsg);
                    m_IsPlayerShooting = false;
                    StartCoroutine(DoWaitPlayerShoot());
                }
            });
        }

        /// <summary>
        /// Runs on the first mouse-button-up after the gun is ready, or from DoWaitPlayerShoot; the
        /// flag lets it run only once.
        /// </summary>
        public void PlayerShoot()
        {
            if (m_IsPlayerShooting == true)
            {
                return;
            }
            m_IsPlayerShooting = true;
            // Aims and reports the special gun's own fire point, not a cursor position.
            Vector3 _ShootPos = m_WeaponManager.m_WeaponUIManager[SeatID].GetBulletFirePos(m_GunID).transform.position;
            m_WeaponManager.SetWeaponTurn(_ShootPos, SeatID);

            // Send Shoot
            m_ElectricObject.SendShoot(SeatID, _ShootPos.x, _ShootPos.y);
            AudioManager.Instance.StopSound("drill_ready");
            AudioManager.Instance.PlayOneShot("CannonShoot", 1.0f);
            // Closes the shoot prompt after 0.2 s if it is showing; otherwise it flags it to
            // close.
            if (SystemMsgManager.Instance.GetMsgType() == ESystemMsgType.SkillShootMsg)
            {
                SystemMsgManager.Instance.OnShowTimeOut(0.2f);
            }
            else
            {
                SystemMsgManager.Instance.SetCloseSkillShootMsg(true);
            }
            // Start Play Effect
            if (m_ElectricGun == null)
            {
                m_ElectricGun = WeaponManager.Instance.m_WeaponUIManager[SeatID].GetGunObject(m_GunID);
            }
            Animator _Animator = m_ElectricGun.GetComponentInChildren<Animator>();
            if (_Animator == null)
            {
                Debug.LogError("_Animator = NULL");
                return;
            }

            // Hit collection starts together with the fire animation and stops 0.5 s later.
            m_Bullet.StartGettingFish();
            // Start effect!!
            _Animator.SetBool("IsFire", true);
            m_PlayerUI.GetPlayerUICtrl(m_GameSystem.getMainPlayerSeat()).CloseSpecialWeaponShootBtn();
            if (m_IsPlayerSelf)
            {
                m_WeaponManager.m_bCanTurnWeapon = false;
            }
            // Unsubscribes so later clicks do not reach PlayerShoot.
            InputController.Instance.MouseLeftBtnUp -= PlayerShoot;

            // Builds a duplicate-free list of fish IDs to send: it skips null entries, electric
            // boss fish, ocean kings and special hidden fish, and keeps the first entry per sid.
            // For example, hits [sid 5, sid 5, boss sid 9] send [5].
            DOVirtual.DelayedCall(0.5f, () => {
                m_Bullet.StopGettingFish();
                Dictionary<int, Fish2D> _HideFishes = new Dictionary<int, Fish2D>();
                for (int i = 0; i < m_Bullet.m_HitFish.Count; i++)
                {
                    if (m_Bullet.m_HitFish[i] == null)
                        continue;
                    Fish2D.enumFishKind _Kind = m_Bullet.m_HitFish[i].kind;
                    if (FishRules.IsElecticBossFish(_Kind) || FishRules.IsOceanKing(_Kind) || FishRules.IsSpecialHide(m_Bullet.m_HitFish[i])) {
                        continue;
                    }
                    if (!_HideFishes.ContainsKey(m_Bullet.m_HitFish[i].sid))
                    {
                        _HideFishes.Add(m_Bullet.m_HitFish[i].sid, m_Bullet.m_HitFish[i]);
                    }
                }
                int[] _KeyArr = new int[_HideFishes.Count];
                _HideFishes.Keys.CopyTo(_KeyArr, 0);
                m_ElectricObject.SendFishesHit(SeatID, _KeyArr);
            });
        }

        /// <summary>
        /// Checks once a second and takes 1 from a counter that starts at 30. It gives up after
        /// about 30 s, or sooner once the player shoots, and then shoots for the player.
        /// </summary>
        private IEnumerator DoWaitPlayerShoot()
        {
            float _Time = m_MAX_WAIT_PLAYER_TIME;
            while (_Time > 0.0f && !m_IsPlayerShooting)
            {
                yield return new WaitForSeconds(1.0f);
                _Time--;
                if (m_IsPlayerShooting)
                {
                    break;
                }
            }
            if (m_IsPlayerShooting == false)
            {
                // The input handler is removed before the forced shot so a later click cannot fire
                // again.
                InputController.Instance.MouseLeftBtnUp -= PlayerShoot;
                PlayerShoot();
            }
        }

        /// <summary>
        /// Stops four skill types on this seat; UseSkill calls it for the local player up front,
        /// and the tween calls it again for every seat.
        /// </summary>
        public void StopOtherSkill()
        {
            m_SkillSystem.StopSkill(ESkillType.Lock, SeatID);
            m_SkillSystem.StopSkill(ESkillType.Violent, SeatID);
            m_SkillSystem.StopSkill(ESkillType.Thunder, SeatID);
            m_SkillSystem.StopSkill(ESkillType.ThunderTwo, SeatID);
        }

        /// <summary>
        /// Replays another seat's shot at the reported position. A missing animator is only logged;
        /// the sound and the aim still happen.
        /// </summary>
        public void SetOtherShoot(float X, float Y)
        {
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

            Animator _Animator = m_ElectricGun.GetComponentInChildren<Animator>();
            if (_Animator == null)
            {
                Debug.LogError("_Animator = NULL");
            }
            AudioManager.Instance.PlayOneShot("CannonShoot_other", 0.5f);
            Vector3 _ShootPos = new Vector3(X, Y, 0.0f);
            m_WeaponManager.SetWeaponTurn(_ShootPos, SeatID);
            if (_Animator != null)
            {
                _Animator.SetBool("IsFire", true);
            }
        }

        /// <summary>
        /// Entry point for the dead-fish result; the display waits in DelayFishDead.
        /// </summary>
        public void SetFishesDead(int[] DeadList, double TotalWin, int TotalOdds, int[] OddsList, double Credits, int Bet)
        { 
            StartCoroutine(DelayFishDead(DeadList, TotalWin, TotalOdds, OddsList, Credits, Bet));
        }

        /// <summary>
        /// Waits 1 s and then shows the result. An empty list only sets the final board money, and
        /// either way it marks the info as shown so the skill can end.
        /// </summary>
        private IEnumerator DelayFishDead(int[] DeadList, double TotalWin, int TotalOdds, int[] OddsList, double Credits, int Bet)
        {
            bool _IsNoDeadFishes = false;
            if (DeadList.Length == 0)
            {
                Debug.LogError("[Skill Electric] DeadList Length is 0!");
                _IsNoDeadFishes = true;
            }
            yield return new WaitForSeconds(1.0f);
            if (!_IsNoDeadFishes)
            {
                SetFishesRealDead(DeadList, OddsList, Bet);
                SetDeclaredFinalMoney(TotalWin, TotalOdds);
            }
            else
            {
                SetDeclaredFinalMoney(TotalWin, TotalOdds);
            }
            m_IsShowDeadFishesInfo = true;
            CheckUnuseSkill();
        }

        /// <summary>
        /// OddsList is read at the same index as DeadList, so the two must be the same length.
        /// </summary>
        private void SetFishesRealDead(int[] DeadList, int[] OddsList, int Bet)
        {
            bool _HasBossInList = false;
            bool _HasDarginInList = false;
            bool _HasDoubleInList = false;
            float _Remain = FishMaintainer.Instance.GetAdditionalStayTime();
            // First pass marks which special kinds are among the dead. The else-if order means a
            // dragon fish is never also counted as boss or double.
            for (int i = 0; i < DeadList.Length; ++i)
            {
                Fish2D _Data = FishMaintainer.Instance.GetFishBySID(DeadList[i]);
                if(_Data != null)
                {
                    if (FishRules.IsDragonFish(_Data.kind))
                    {
                        _HasDarginInList = true;
                    }
                    else if (FishRules.IsBossFish(_Data.kind))
                    {
                        _HasBossInList = true;
                    }
                    else if (FishRules.IsDoubleFish(_Data.kind))
                    {
                        _HasDoubleInList = true;
                    }
                }
            }
            
            for (int i = 0; i < DeadList.Length; i++) {
                Fish2D _Fish2D = FishMaintainer.Instance.GetFishBySID(DeadList[i]);
                // A fish already gone from the scene is still paid: coins worth Bet × odds (e.g.
                // 10 × 30 = 300) drop from off screen. x is -1200 for seats 0 and 2 and 1200
                // otherwise; y is 320 when the main player sits at seat 2 or 3 and -320 otherwise.
                if (_Fish2D == null)
                {
                    var _Pos = new Vector3(SeatID == 0 || SeatID == 2 ? -1200.0f : 1200.0f
                        , m_GameSystem.getMainPlayerSeat() > 1 ? 320.0f : -320.0f, 0.0f);
                    DropItemManager.Instance.DropCoins(50, Bet * OddsList[i], (int)SkillType, SeatID, _Pos, -1, -1, 0, 0, m_CrabSid);
                    continue;
                }
                
                AddFishIDToDeclared(_Fish2D.sid);
                m_SkillSystem.CreateDieFishBurneffect(_Fish2D);
                float _FishStayTime = 0.0f;
                float _AddtionalTime = 0.0f;
                bool _IsExtendPerformTime = false;
                _FishStayTime = FishMaintainer.Instance.GetFeatureFishStayTime((int)_Fish2D.kind, false, FishRules.IsWinningsFish(_Fish2D.kind), OddsList[i], out _AddtionalTime, _HasDarginInList, _HasBossInList, _HasDoubleInList);
                // Double and winnings fish extend their show time only when a dragon or boss also
                // died. Otherwise the stay time is taken from GetQueueStayTime. A boss extends its
                // time only when a dragon is in the list.
                if (FishRules.IsDoubleFish(_Fish2D.kind) || FishRules.IsWinningsFish(_Fish2D.kind)) {
                    _IsExtendPerformTime = true; 
                    if (!_HasDarginInList && !_HasBossInList)
                    {
                        _IsExtendPerformTime = false;
                        _FishStayTime = GetQueueStayTime(_FishStayTime);
                    }
                }
                else if (FishRules.IsBossFish(_Fish2D.kind) && _HasDarginInList) {
                    _IsExtendPerformTime = true;
                }
                // Each fish's win is Bet times its own odds.
                DieFishData _Data = GetDieFishData(_Fish2D, Bet * OddsList[i], OddsList[i], (int)SkillType, (float)_FishStayTime, 0.0f, m_CrabSid);
                if (_Data.Wins < 0)
                {
                    Debug.LogError("_Data.Wins < 0 ! , : " + _Data.Wins + ", " + _Data.Odds + ", " + Bet);
                }
                m_SkillSystem.SendShowFishAward(SeatID, _Data, false, CreditType.None, _AddtionalTime, _IsExtendPerformTime);
                _Fish2D.Kill(SeatID, true, _FishStayTime, m_FISH_DEAD_TIME, (int)SkillType);
            }
        }

        private IEnumerator OtherPlayerShow(double TotalWin, int Seat, int _TotalOdds)
        {
            yield return new WaitForSeconds(1.25f);
            m_SkillSystem.SendShowSmallAward(Fish2D.enumFishSubType.SpecialFish_Laser, TotalWin, Seat, _TotalOdds, false, 1.4f, CreditType.None);
            DropItemManager.Instance.DropCoins(50, TotalWin, 10007, Seat, new Vector3(0, 0, 0), -1, -1, 0, 0, m_CrabSid);
        }

        IEnumerator DoPlaySpecialAward(double TotalWin, int Odds)
        {
            yield return new WaitForSeconds(0.4f);
            m_SkillSystem.SendShowSmallAward(Fish2D.enumFishSubType.SpecialFish_Laser, TotalWin, SeatID, Odds, false, 0.0f, CreditType.SkillElectricGun);
            DropItemManager.Instance.DropCoins(50, TotalWin, 10007, SeatID, new Vector3(0, 0, 0), -1, -1, 0, 0, m_CrabSid);
        }

        public void Set_GemCounts(int Seat, int Counts)
        {
            m_PlayerUI.SetUIPlayerGem(Seat, Counts, false);
        }

        /// <summary>
        /// Runs when the fire animation ends. It restores the normal weapon, starts a new 20 s
        /// limit on the timer and marks the effect as finished.
        /// </summary>
        public void ShootEnd()
        {
            if(m_WeaponManager != null)
            ChangePlayerWeaponToDefault();
            m_ExistTime = m_SHOOTED_EXIST_TIME;
            if (m_Timer == null)
            {
                m_Timer = new Timer();
            }
            m_Timer.Reset();
            m_IsEffectFinished = true;
            CheckUnuseSkill();
        }

        /// <summary>
        /// The skill ends only when the animation and the dead-fish display have both finished, in
        /// either order.
        /// </summary>
        private void CheckUnuseSkill()
        {
            if (m_IsEffectFinished && m_IsShowDeadFishesInfo) {
                UnuseSkill();
            }
        }
    }
}
