/*
 * Runs a lock-on skill on a Unity object for one seat. UseSkill picks a lock marker sprite by
 * language. For the local player, it also puts the weapon manager into lock mode: turning is off,
 * auto-shoot is forced on, and the previous auto-shoot state is saved. It then subscribes to
 * WeaponLocked target changes. Each target change goes through SetLock, which moves the marker
 * onto the fish and turns the seat's weapon toward it; Update keeps turning the weapon every frame
 * while locking. UnuseSkill stops locking and may clear the target. Destroy unsubscribes and
 * restores the weapon manager unless a thunder skill still needs it.
 */
using UnityEngine;
using DG.Tweening;

namespace JallaNia
{
    public class SkillLock : SkillModel
    {
        #region SERIALIZEFIELD
        [SerializeField]
        private GameObject LockImg;
        [SerializeField]
        private SpriteRenderer LockImgSprite;
        [SerializeField]
        private float LockImgScale = 3.0f;
        [SerializeField]
        private float LockImgScaleTime = 0.7f;
        [SerializeField]
        private Sprite[] LockLangSprite;
        #endregion

        #region PRIVATEFIELD
        /// <summary>
        /// Set true by UseSkill and false by UnuseSkill; while it is true, Update keeps aiming the
        /// weapon at m_FishPivot.
        /// </summary>
        bool m_IsLocking;
        /// <summary>
        /// The first target gets a scale-in animation on the marker; later targets make the marker
        /// slide from the previous position.
        /// </summary>
        bool m_IsFirstUsed;
        Transform m_FishPivot;
        WeaponLocked m_WeaponLocked;
        WeaponManager m_WeaponSys;
        /// <summary>
        /// Auto-shoot state from before the skill forced it on; Destroy restores it.
        /// </summary>
        bool m_IsAutoShPreviousState;
        /// <summary>
        /// The slide tween in progress, killed when a new target arrives and set to null by its
        /// OnKill callback.
        /// </summary>
        Tweener _MoveTweener;
        #endregion

        #region PUBLICMETHOD
        public override void UseSkill()
        {
            m_IsLocking = true;
            m_IsFirstUsed = false;
            m_WeaponSys = WeaponManager.Instance;
            m_WeaponLocked = m_WeaponSys.m_WeaponLocked;
            string Lang = LanguageManager.Instance.GetLanguage();
            // Maps "CHT" to sprite 0, "CHS" to 1, "JP" to 3 and any other language to 2, so
            // LockLangSprite needs at least four entries.
            switch(Lang)
            {
                case "CHT":
                    LockImgSprite.sprite = LockLangSprite[0];
                    break;
                case "CHS":
                    LockImgSprite.sprite = LockLangSprite[1];
                    break;
                default:
                    LockImgSprite.sprite = LockLangSprite[2];
                    break;
                case "JP":
                    LockImgSprite.sprite = LockLangSprite[3];
                    break;
            }

            // Only the local player's instance changes weapon manager state and sends the using
            // notice; other seats only show effects.
            if (m_IsPlayerSelf)
            {
                m_WeaponSys.RentWeaponManager(true);
                // Destroy removes this handler, which keeps the subscription paired.
                m_WeaponLocked.ChangeTargetCallbackEvent += this.OnChangeLockedFish;                
                // 鎖定鎖定炮不可轉向。
                m_WeaponSys.m_bLockSkill = true;
                m_WeaponSys.m_bCanTurnWeapon = false;
                // 鎖定鎖定炮一樣可以自動射擊。
                m_IsAutoShPreviousState = m_WeaponSys.m_bAutoShootOn;
                m_WeaponSys.m_bAutoShootOn = true;

                m_SkillSystem.SendUsingOnMe(SkillType, m_LimitTime);
                // 設定UI。
                PlayerUIManager.Instance.SetWeaponSpeedInconAnimation(1);
            }

            m_GunEffect.SetActive(m_IsPlayerSelf);
            m_GunEffectOther.SetActive(!m_IsPlayerSelf);
            // The marker stays hidden until SetLock receives a fish.
            LockImg.SetActive(false);
            
            base.UseSkill();

            // 播放鎖定技能準備聲。
            if (AudioManager.Instance != null)
                AudioManager.Instance.PlayOneShot("drill_ready", 1f);

            // 初始化鎖定狀態。
            if (m_IsPlayerSelf && m_WeaponLocked.GetLockedTarget() != null)
                OnChangeLockedFish(m_WeaponLocked.GetLockedTarget());

            // 每隻魚射線取得的辨識號碼初始化
            m_WeaponLocked.ResetRayCastFishs();
        }

        public override void UnuseSkill()
        {
            m_IsUnuse = true;
            m_IsLocking = false;

            if (m_IsPlayerSelf)
            {
                // Only the local player's marker is ever shown, and it is destroyed here when the
                // skill ends.
                Destroy(LockImg.gameObject);
                m_SkillSystem.SendUnuseOnMe(SkillType);
                // 設定UI。
                PlayerUIManager.Instance.SetWeaponSpeedInconAnimation(0);
                // 取消鎖定炮鎖定。
                if(!m_WeaponLocked.isSelfLock)
                {
                    // The target is cleared only when WeaponLocked does not report isSelfLock.
                    m_WeaponLocked.ResetTarget();
                }
            }

            base.UnuseSkill();           
            // 空射時設為0。
            m_WeaponLocked.SetRayCastLog(0);
        }

        public override void Destroy()
        {
            if (m_IsPlayerSelf)
            {
                // 取消預設鎖定功能。
                if (m_WeaponLocked != null)
                    m_WeaponLocked.ChangeTargetCallbackEvent -= this.OnChangeLockedFish;

                if (m_WeaponSys != null)
                {
                    // 取消鎖定炮鎖定。
                    m_WeaponSys.m_bLockSkill = false;
                    // 故意寫在裡面，因為有其他鎖相關技能則要讓它維持。
                    if (!m_WeaponSys.m_bThunderSkill && !m_WeaponSys.m_bThunderTwoSkill)
                    {
                        // 恢復自動射擊開啟與否。
                        if (m_WeaponSys.IsAutoShoot)
                            m_WeaponSys.m_bAutoShootOn = m_IsAutoShPreviousState;

                        // 鎖定炮可以轉向。
                        m_WeaponSys.m_bCanTurnWeapon = true;
                        m_WeaponSys.RentWeaponManager(false);
                    }
                }
            }

            base.Destroy();
        }
        #endregion

        #region PRIVATEMETHOD

        // 鎖定
        void OnChangeLockedFish(GameObject Fish)
        {
            SetLock(Fish);
        }

        void SetLock(GameObject Fish)
        {
            Debug.LogError("LOCK抓魚 ");
            // A null fish puts the marker back under this object, hides it and clears m_FishPivot
            // so Update stops aiming; the weapon is not turned.
            if (Fish == null)
            {
                LockImg.transform.parent = transform;
                LockImg.transform.localScale = Vector3.one;
                LockImg.SetActive(false);
                m_FishPivot = null;
                return;
            }
            // The marker is visible only for the local player, but the pivot is set for every seat
            // so the weapon still turns.
            LockImg.SetActive(m_IsPlayerSelf);
            m_FishPivot = Fish.transform;

            if (m_IsPlayerSelf)
            {
                if (!m_IsFirstUsed)
                {
                    LockImg.transform.parent = m_FishPivot;
                    LockImg.transform.localPosition = Vector3.zero;
                    LockImg.transform.localScale = Vector3.one;
                    // With the default values, the marker shrinks from scale 3 down to 1 over 0.7
                    // seconds, centred on the fish.
                    LockImg.transform.DOScale(LockImgScale, LockImgScaleTime).From().SetAutoKill(true);
                    m_IsFirstUsed = true;
                }
                else
                {
                    if (_MoveTweener != null)
                        _MoveTweener.Kill(false);

                    // The slide starts from the previous parent's position, or from the marker
                    // itself when it has no parent.
                    Vector3 Pos = new Vector3();
                    if(LockImg.transform.parent!=null)
                    {
                        Pos = LockImg.transform.parent.position;
                    }else
                    {
                        Pos = LockImg.transform.position;
                    }
                    
                    LockImg.transform.parent = m_FishPivot;
                    LockImg.transform.localScale = Vector3.one;
                    // The duration grows with the squared distance and is capped: 20 units gives
                    // 400 × 0.0005 = 0.2 s, and 30 units gives 0.45, which is capped to 0.3 s.
                    float Dis = 0.0005f * (Pos-m_FishPivot.position).sqrMagnitude;
                    if (Dis > 0.3f)
                        Dis = 0.3f;
                    // Setting the parent keeps the world position, so the local offset is non-zero
                    // and this tween slides it to the fish's centre.
                    _MoveTweener = LockImg.transform.DOLocalMove(Vector3.zero, Dis).SetEase(Ease.Linear).SetAutoKill(true);
                    _MoveTweener.OnComplete(() =>
                    {
                        LockImg.transform.localPosition = Vector3.zero;
                    });
                    _MoveTweener.OnKill(() =>
                    {
                        // Clearing the field on kill stops the next SetLock from killing a tween
                        // that has already finished.
                        _MoveTweener = null;
                    });
                }
            }

            SetRotateWeapon(m_FishPivot.position);
        }


        private void SetRotateWeapon(Vector3 ShootPos)
        {
            // SeatID selects which seat's weapon turns, so each seat's instance aims its own
            // weapon.
            m_WeaponSys.SetWeaponTurn(ShootPos, SeatID);
        }

        private void Update()
        {
            if (m_IsLocking && m_FishPivot != null)
            {
                SetRotateWeapon(m_FishPivot.position);
            }
        }
        #endregion
    }
}
