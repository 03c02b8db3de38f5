using System.Collections;
using System.Collections.Generic;
using ValriZo;
using UnityEngine;
using UnitySteer2D.Behaviors;


namespace JallaNia
{
    /// <summary>
    /// 技能資訊資料
    /// </summary>
    public class SkillIconData
    {
        public int SkillID;
        public int NormalQuantity;
        public int Diamond;
        public bool IsLocking;
        public float ColdDownTime;
        public int VIP;
        public int Test_Quantity;
        public int Gift_Quantity;
        public ESkillType[] RejectList;
        public bool IsUsing;

        public SkillIconData() {
        }

        /// <summary>
        /// 技能資訊設置
        /// </summary>
        /// <param name="_Data"></param>
        public SkillIconData(JSON _Data) {
            // Other fields are read without a presence check; only "cd" falls back, to 1 s when
            // absent.
            SkillID = _Data.ToInt("item_id");
            NormalQuantity = _Data.ToInt("qty");
            Diamond = _Data.ToInt("buy");
            IsLocking = _Data.ToBoolean("lock");
            VIP = _Data.ToInt("vip");
            ColdDownTime = _Data["cd"] != null ? _Data.ToFloat("cd") : 1.0f;
            Test_Quantity = _Data.ToInt("test_qty");
            Gift_Quantity = _Data.ToInt("gift_qty");
            // Looked up from the skill ID; types without a rule get null.
            RejectList = SkillRules.GetRejectList((ESkillType)SkillID);
            IsUsing = false;
        }

        ~SkillIconData() {
            RejectList = null;
        }

        public bool IsCostDiamond {
            get {
                // Exact zero test, so negative counts left by Cost do not count as paying with
                // diamonds.
                return NormalQuantity == 0 && Test_Quantity == 0;
            }
        }
        /// <summary>
        /// 扣除道具方法
        /// </summary>
        /// <param name="Value">數量</param>
        /// <returns></returns>
        public int Cost(int Value = 1) {
            // Trials are spent first. The amount is not clamped, so Cost(3) on 2 trials leaves -1
            // trials and normal stock unchanged.
            if(Test_Quantity > 0) {
                Test_Quantity -= Value;
                return Test_Quantity;
            }
            else {
                NormalQuantity -= Value;
                return NormalQuantity;
            }
        }
    }

    public class SkillRules
    {
        /// <summary>
        /// Skills the given skill excludes while it is active; Thunder excludes itself, and
        /// ThunderTwo and other types get null.
        /// </summary>
        public static ESkillType[] GetRejectList(ESkillType SkillID)
        {
            switch (SkillID)
            {
                case ESkillType.Lock:
                    return new ESkillType[] { ESkillType.Violent, ESkillType.Thunder, ESkillType.ThunderTwo };
                case ESkillType.Violent:
                    return new ESkillType[] { ESkillType.Thunder, ESkillType.ThunderTwo };
                case ESkillType.Thunder:
                    return new ESkillType[] { ESkillType.Thunder };
            }
            return null;
        }
    }

    /// <summary>
    /// Lightning skill: beams to the locked fish and sends a paid hit every m_AttackRate seconds
    /// while the skill is in use and the player can pay.
    /// </summary>
    public class SkillLaser : SkillModel
    {
        [SerializeField]
        GameObject m_ThunderRoot;
        [SerializeField]
        ThunderLine m_ThunderBody;
        [SerializeField]
        GameObject m_ThunderStart;
        [SerializeField]
        GameObject m_ThunderEnd;
        [SerializeField]
        GameObject m_ThunderWeapon;
        [SerializeField]
        Animator m_Animator;

        ValriZo.Player m_Player;

        WeaponLocked m_WeaponLocked;

        WeaponManager m_WeaponManager;

        float m_AttackRate = 0.3f;

        bool m_IsUsing = false;

        bool m_IsHitStopping = false;

        bool m_IsNoMoney = false;

        string m_BulletID = string.Empty;

        void Start()
        {
        }

        public override void UseSkill()
        {
            base.UseSkill();

            m_WeaponManager = WeaponManager.Instance;
            m_Player = ValriZo.GameClient.Instance.getGameSystem().getPlayer(SeatID);
            m_WeaponLocked = m_WeaponManager.m_WeaponLocked;

            SetThunderUsing(false);

            m_ThunderWeapon.SetActive(false);

            // Only the owning seat drives the weapon and sends hits; other seats only draw the
            // beam they receive through OnChangeLockedFish.
            if (m_IsPlayerSelf)
            {
                m_SkillSystem.SendUsingOnMe(SkillType, m_LimitTime);
                m_WeaponManager.RentWeaponManager(true);
                m_WeaponManager.m_bLockSkill = true;
                m_WeaponManager.m_bCanTurnWeapon = false;
                m_WeaponManager.m_bEnableFire = false;
                m_WeaponManager.m_bPauseAutoShoot = true;

                m_IsHitStopping = true;
                // Bullet ID is the skill type number followed by the seat, e.g. type 7 on seat 2
                // gives "72".
                m_BulletID = ((int)SkillType).ToString() + SeatID;

                m_WeaponLocked.ChangeTargetCallbackEvent += OnChangeLockedFishBySelf;
                // Target already locked before the skill began: it is picked up at once instead of
                // waiting for the next change event.
                if (m_WeaponLocked.GetLockedTarget() != null)
                    OnChangeLockedFishBySelf(m_WeaponLocked.GetLockedTarget());
            }
        }

        public override void UnuseSkill()
        {
            m_IsUsing = false;

            if (null != AudioManager.Instance)
            {
                AudioManager.Instance.StopSound("skill_lightning");
            }

            if (m_IsPlayerSelf)
            {
                m_SkillSystem.SendUnuseOnMe(SkillType);
				// The weapon object is returned under this transform before the base teardown
				// runs.
				m_ThunderWeapon.transform.parent = this.transform;
                m_WeaponManager.m_bLockSkill = false;
                m_WeaponManager.m_bCanTurnWeapon = true;
                m_WeaponManager.m_bEnableFire = true;
            }

            StopAllCoroutines();

            base.UnuseSkill();
        }

        public override void Destroy()
        {
            if (m_IsPlayerSelf)
            {
                if (m_WeaponManager != null)
                {
                    // Auto-shoot and the rented weapon manager are released here, not in
                    // UnuseSkill, so they stay held until Destroy.
                    m_WeaponManager.m_bPauseAutoShoot = false;
                    m_WeaponManager.RentWeaponManager(false);
                }
               
                if (m_WeaponLocked != null)
                {
                    m_WeaponLocked.ChangeTargetCallbackEvent -= OnChangeLockedFishBySelf;
                }
            }
            base.Destroy();
        }

        public void SetAttackData(float Speed)
        {
            m_AttackRate = Speed;
        }

        public void OnChangeLockedFish(GameObject Fish)
        {
            LockFish = Fish;
            SetThunderUsing(LockFish != null);
            SetThunder();
        }

        public void OnChangeLockedFishBySelf(GameObject Fish)
        {
            // Once out of money the target is dropped, so the beam and further hits stop.
            if(!m_IsNoMoney)
                OnChangeLockedFish(Fish);
            else
                LockFish = null;


            if (LockFish != null)
            {
                var _FishSid = LockFish.GetComponentInParent<Fish2D>();
                if (_FishSid != null)
                {
                    m_SkillSystem.SendHit(SkillType, _FishSid.sid);
                }

                SendHitFish();
            }

        }

        private GameObject LockFish;

        void SetThunderUsing(bool IsUsing = true)
        {
            m_ThunderBody.SetActive(IsUsing);
            m_ThunderEnd.SetActive(IsUsing);
            m_IsUsing = IsUsing;

            m_ThunderRoot.transform.position = m_WeaponManager.GetBulletRespawns(SeatID).transform.position;
        }

        void SendHitFish()
        {
            // A single hit loop at a time: the flag is false while DoSendHitFish runs and is set
            // back when the loop ends.
            if (m_IsHitStopping)
            {
                StartCoroutine(DoSendHitFish());
            }
            m_IsHitStopping = false;
        }

        IEnumerator DoSendHitFish()
        {
            while (m_IsUsing)
            {
                yield return new WaitForSeconds(m_AttackRate);
                var _Fish = m_WeaponLocked.GetLockedFish();
                // Fish with sid 0 or less are skipped without being hit or charged.
                if (_Fish != null && _Fish.sid > 0)
                {
                    _Fish.Hit(SeatID);
                    bool bEnoughMoney = m_SkillSystem.SendHitWithMoney(SkillType, m_BulletID, _Fish.sid);
                    if (!bEnoughMoney)
                    {
                        // A refused paid hit only stops the skill if the system also reports no
                        // money to attack.
                        m_IsNoMoney = !m_SkillSystem.IsHaveMoneyToAttack;
                    }

                }
            }
                
            m_IsHitStopping = true;
        }

        void SetThunder()
        {
            if (LockFish == null)
            {
                // A remote seat whose target is lost ends its skill right away; the owner keeps
                // the skill and only hides the beam.
                if (!m_IsPlayerSelf)
                {
                    StopAllCoroutines();
                    UnuseSkill();
                }
                    
                SetThunderUsing(false);
                return;


            }

            var _Fish2D = LockFish.GetComponentInParent<Fish2D>();
            // The lock target may sit above or below the Fish2D in the hierarchy, so both
            // directions are searched.
            if (_Fish2D == null)
                _Fish2D = LockFish.GetComponentInChildren<Fish2D>();
            var _LocckPosition = _Fish2D.GetLockPosition();

            m_WeaponManager.SetWeaponTurn(_LocckPosition, SeatID);
            m_ThunderBody.PlayThunder(m_ThunderRoot.transform.position, _LocckPosition);

            var _Rot = m_ThunderBody.RotateValue;

            // 避免旋轉的問題
            m_ThunderRoot.transform.position = m_WeaponManager.GetBulletRespawns(SeatID).transform.position;

            m_ThunderEnd.transform.position = _LocckPosition;
            // End effect is raised 15 local units above the lock point.
            m_ThunderEnd.transform.localPosition += new Vector3(0, 15, 0);
            m_ThunderEnd.transform.rotation = Quaternion.Euler(0, 0, _Rot);
            m_ThunderStart.transform.rotation = Quaternion.Euler(0, 0, _Rot);

            if (null != AudioManager.Instance)
            {
                AudioManager.Instance.PlaySoundNoOverlapping("skill_lightning");
            }
        }

        void Update()
        {
            if (m_IsUsing)
            {
                // Out of money clears the target every frame, so SetThunder turns the beam off.
                if (m_IsNoMoney)
                    LockFish = null;
                SetThunder();
            }
        }
    }
}
