/*
 * Runs one seat's thunder skill. The spawner first calls SetEffect with the beam effect, then
 * UseSkill. UseSkill puts the seat's weapon into locked auto fire and tracks the locked fish,
 * turning the gun toward it until UnuseSkill destroys the effect and the lock marker. For the
 * local player, locks come from WeaponLocked's ChangeTargetCallbackEvent. For other seats they
 * come through the weapon system's OtherThunderLock event, read from SkillThunderLine's per-seat
 * m_LockTarget. Per-seat auto states are stored in m_IsAuto and mirrored to SkillThunderLine by
 * CheckAuto. UnuseSkill and Destroy remove the event subscriptions that UseSkill adds.
 */
using UnityEngine;
using UnitySteer2D.Behaviors;
using DG.Tweening;

namespace JallaNia
{
    public class SkillThunder : SkillModel
    {
        /// <summary>
        /// Scale the lock marker starts from on the first lock for the local player;
        /// DOScale(...).From() tweens from this value down to the scale of 1 set just before.
        /// </summary>
        [SerializeField]
        private float ThunderLockImgScale = 3f;

        /// <summary>
        /// Duration in seconds of that shrink tween.
        /// </summary>
        [SerializeField]
        private float ThunderLockImgScaleTime = 0.7f;

        [SerializeField]
        private GameObject ThunderLockImg;

        [SerializeField]
        private GameObject ThunderLockCircleImg;

        [SerializeField]
        private GameObject ThunderHitImg;

        [SerializeField]
        private SpriteRenderer ThunderImgSprite;

        /// <summary>
        /// Banner sprites indexed by language: 0 for CHT, 1 for CHS, 3 for JP, 2 for any other
        /// language.
        /// </summary>
        [SerializeField]
        private Sprite[] ThunderLangSprite;

        /// <summary>
        /// Transform of the currently locked fish; null when nothing is locked, which stops Update
        /// from turning the gun.
        /// </summary>
        private Transform m_FishPivot;
        private WeaponLocked m_WeaponLocked;
        private WeaponManager m_WeaponMgr;
        /// <summary>
        /// True from UseSkill until UnuseSkill; gates gun turning in Update.
        /// </summary>
        private bool m_IsThundering = false;
        /// <summary>
        /// False until the first lock of this use. It decides whether SetLock snaps and scales the
        /// marker onto the fish or moves it over from the previous fish.
        /// </summary>
        private bool m_IsFirstUsed = false;
        /// <summary>
        /// Auto-shoot flag saved by UseSkill so UnuseSkill can restore it.
        /// </summary>
        private bool m_IsAutoShPreviousState;
        private GameObject _thunderEffect;
        /// <summary>
        /// Auto-fire flag per seat, indexed by seat number (0 to 3), written by CheckAuto.
        /// </summary>
        public bool[] m_IsAuto = new bool[4];
        /// <summary>
        /// Running marker move tween; its OnKill callback sets it back to null so SetLock only
        /// kills a live tween.
        /// </summary>
        private DG.Tweening.Tweener _MoveTweener;

        public override void UseSkill()
        {
            m_IsThundering = true;
            m_IsFirstUsed = false;
            // Managers are cached here because SetLock, Update and DelayUnuseSkill use them later;
            // Update keeps the hit image hidden while m_WeaponMgr is null.
            m_WeaponMgr = WeaponManager.Instance;
            m_WeaponLocked = m_WeaponMgr.m_WeaponLocked;
            m_IsAuto[SeatID] = true;

            // Each instance hears auto-state changes for every seat; CheckAuto records them all
            // and reacts only to its own seat.
            ValriZo.GameClient.Instance.getWeaponSystem().OtherIsAuto += CheckAuto;
            // Reads the effect passed in by SetEffect, so SetEffect has to be called before
            // UseSkill.
            _thunderEffect.GetComponentInChildren<SkillThunderLine>().CheckPlayerAuto(SeatID, true);
            switch (LanguageManager.Instance.GetLanguage())
            {
                case "CHT":
                    ThunderImgSprite.sprite = ThunderLangSprite[0];
                    break;
                case "CHS":
                    ThunderImgSprite.sprite = ThunderLangSprite[1];
                    break;
                case "JP":
                    ThunderImgSprite.sprite = ThunderLangSprite[3];
                    break;
                default: 
                    ThunderImgSprite.sprite = ThunderLangSprite[2];
                    break;
            }
            ThunderHitImg.SetActive(false);
            ThunderLockImg.SetActive(false);
            ThunderLockCircleImg.SetActive(false);

            // Lock and Violent skills of the same seat are stopped so they do not run beside this
            // one.
            StopOtherSkill();

            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.PlayOneShot("drill_ready");
            }

            if (m_IsPlayerSelf)
            {
                // Local player: the weapon manager is rented, gun turning is blocked and auto fire
                // is forced on. The previous auto flag is kept for UnuseSkill.
                m_WeaponMgr.RentWeaponManager(true);
                m_WeaponLocked.ChangeTargetCallbackEvent += OnChangeLockedFish;

                m_WeaponMgr.m_bThunderSkill = true;
                m_WeaponMgr.m_bCanTurnWeapon = false;
                m_IsAutoShPreviousState = m_WeaponMgr.m_bAutoShootOn;
                m_WeaponMgr.m_bAutoShootOn = true;
                m_SkillSystem.SendUsingOnMe(SkillType, m_LimitTime);

                PlayerUIManager.Instance.SetWeaponSpeedInconAnimation((int)GunSpeedType.Fast);
                m_IsAuto[ValriZo.GameClient.Instance.getGameSystem().getMainPlayerSeat()] = true;
                AudioManager.Instance.PlayOneShot("Thunder_shoot");
            }
            else
            {
                // Other seats get lock updates as seat and fish id through the weapon system.
                ValriZo.GameClient.Instance.getWeaponSystem().OtherThunderLock += GetOtherLockedFish;
            }

            if (m_IsPlayerSelf)
            {
                // A target locked before the skill started is applied at once, placing the marker
                // and turning the gun.
                if (m_WeaponLocked.GetLockedTarget() != null)
                {
                    OnChangeLockedFish(m_WeaponLocked.GetLockedTarget());
                }
            }

            base.UseSkill();
            m_WeaponLocked.ResetRayCastFishs();
        }

        public override void UnuseSkill()
        {
            // Auto-state updates stop first because CheckAuto uses _thunderEffect, which
            // DelayUnuseSkill destroys.
            ValriZo.GameClient.Instance.getWeaponSystem().OtherIsAuto -= CheckAuto;
            
            m_IsThundering = false;
            if (m_IsPlayerSelf)
            {
                // Restores the auto-shoot flag saved in UseSkill and returns the gun speed icon to
                // normal.
                m_WeaponMgr.m_bAutoShootOn = false;
                m_WeaponMgr.m_bAutoShootOn = m_IsAutoShPreviousState;
                m_WeaponMgr.m_bThunderSkill = false;
                PlayerUIManager.Instance.SetWeaponSpeedInconAnimation((int)GunSpeedType.Normal);
            }

            DelayUnuseSkill();
        }

        /// <summary>
        /// Reports the end of the skill for the local seat and clears the lock unless it was set by
        /// hand (isSelfLock), then destroys the beam effect and the lock marker.
        /// </summary>
        private void DelayUnuseSkill()
        {
            if (m_IsPlayerSelf)
            {
                m_SkillSystem.SendUnuseOnMe(SkillType);
                if (!m_WeaponLocked.isSelfLock)
                {
                    m_WeaponLocked.ResetTarget();
                }
            }
            if (_thunderEffect != null)
            {
                GameObject.Destroy(_thunderEffect);
            }

            if (ThunderLockImg != null)
            {
                GameObject.Destroy(ThunderLockImg);
            }

            base.UnuseSkill();

            m_WeaponLocked.SetRayCastLog(1);
        }

        /// <summary>
        /// For the local player, weapon turning and the rented manager are released only while
        /// m_bThunderTwoSkill is false. For other seats the lock handler is removed.
        /// </summary>
        public override void Destroy()
        {
            if (m_IsPlayerSelf)
            {
                if (m_WeaponLocked != null){
                    m_WeaponLocked.ChangeTargetCallbackEvent -= OnChangeLockedFish;
                }
                if (m_WeaponMgr != null && !m_WeaponMgr.m_bThunderTwoSkill)
                {
                    m_WeaponMgr.m_bCanTurnWeapon = true;
                    m_WeaponMgr.RentWeaponManager(false);
                }
            }
            else
            {
                if (ValriZo.GameClient.Instance.getWeaponSystem().OtherThunderLock != null)
                    ValriZo.GameClient.Instance.getWeaponSystem().OtherThunderLock -= GetOtherLockedFish;
            }
            
            base.Destroy();
        }

        /// <summary>
        /// Ignores fishid and uses the target SkillThunderLine holds for this seat; it acts only
        /// for its own seat, with auto on and a target present.
        /// </summary>
        private void GetOtherLockedFish(int seat, int fishid)
        {
            GameObject t = _thunderEffect.GetComponentInChildren<SkillThunderLine>().m_LockTarget[seat];

            if (seat == SeatID && m_IsAuto[seat] && t != null)
            {
                OnChangeLockedFish(t); 
            }
        }

        private void OnChangeLockedFish(GameObject Fish)
        {
            SetLock(Fish);
        }

        /// <summary>
        /// 設定Lock位置
        /// </summary>
        private void SetLock(GameObject Fish){
            
            // No target: the marker goes back under this skill, is reset and hidden, and
            // m_FishPivot becomes null so Update stops turning the gun.
            if (Fish == null){
                
                ThunderLockImg.transform.SetParent(transform);
                ThunderLockImg.transform.localScale = Vector3.one;
                ThunderLockImg.SetActive(false);
                m_FishPivot = null;
                return;
            }
            
            ThunderLockImg.SetActive(true);
            // The circle is shown only to the local player.
            if(m_IsPlayerSelf)
                ThunderLockCircleImg.SetActive(true);
            else
                ThunderLockCircleImg.SetActive(false);
            m_FishPivot = Fish.transform;

            // First lock: the marker is placed at the fish's origin. For the local player it
            // shrinks from ThunderLockImgScale to 1 over ThunderLockImgScaleTime (3 to 1 over 0.7
            // s by default).
            if (!m_IsFirstUsed)
            {
                ThunderLockImg.transform.parent = m_FishPivot;
                ThunderLockImg.transform.localPosition = Vector3.zero;
                ThunderLockImg.transform.localScale = Vector3.one;

                if (m_IsPlayerSelf)
                {
                    ThunderLockImg.transform
                        .DOScale(ThunderLockImgScale, ThunderLockImgScaleTime)
                        .From()
                        .SetAutoKill(true);
                }

                m_IsFirstUsed = true;
            }
            else
            {
                // Later locks: the running move tween is killed without completing, so the marker
                // moves from wherever it is now.
                if (_MoveTweener != null)
                    _MoveTweener.Kill(false);

                Vector3 TempPos = Vector3.zero;

                if (ThunderLockImg.transform.parent != null)
                {
                    TempPos = ThunderLockImg.transform.parent.position;
                }
                else
                {
                    TempPos = ThunderLockImg.transform.position;
                }
                // SetParent keeps the world position, so the marker starts at its old spot in the
                // new fish's space, and the tween below carries it to local zero.
                ThunderLockImg.transform.SetParent(m_FishPivot);
                ThunderLockImg.transform.localScale = Vector3.one;


                //設 1 0.0005s 是因為...讓魚群集中的情況下，捕捉目標效果有CrossFade的視覺效果
                float TimeSet = 0.0005f;
                 _MoveTweener = ThunderLockImg.transform.DOLocalMove(Vector3.zero, TimeSet,false).SetEase(Ease.Linear).SetAutoKill(true);

                // Snaps exactly to the fish's origin when the move finishes.
                _MoveTweener.OnComplete(() =>
                {
                    //初始化
                    ThunderLockImg.transform.localPosition = Vector3.zero;
                });
                _MoveTweener.OnKill(() =>
                {
                    _MoveTweener = null;
                });
            }

            // Turns the gun at once instead of waiting for the next Update.
            SetRotateWeapon(m_FishPivot.position);
       
            ThunderHitImg.SetActive(true);

            // After 0.2 s, ignoring time scale, re-applies this seat's auto state. This hides the
            // hit image shown above again if auto is off.
            DG.Tweening.DOVirtual.DelayedCall(0.2f, delegate ()
            {
                CheckAuto(SeatID, m_IsAuto[SeatID]);
            }, true);
        }

        private void SetRotateWeapon(Vector3 ShootPos)
        {// 轉向槍口
            m_WeaponMgr.SetWeaponTurn(ShootPos, SeatID);
        }

        /// <summary>
        /// Each frame the gun follows the locked fish. For the local player the hit image shows
        /// only while auto shoot is on or the left mouse button is held.
        /// </summary>
        private void Update()
        { 
            if ((m_IsThundering) && (m_FishPivot != null))
            {
                SetRotateWeapon(m_FishPivot.position); 
            }

            if (m_IsPlayerSelf)
            {
                if (m_WeaponMgr == null)
                {
                    ThunderHitImg.SetActive(false);
                    return;
                }

                if (m_WeaponMgr.m_bAutoShootOn || InputController.Instance.GetMouseLeftBtnPress())
                {
                    ThunderHitImg.SetActive(true);
                }
                else
                {
                    ThunderHitImg.SetActive(false);
                }
            }
        }

        public void SetEffect(GameObject _effect)
        {
            _thunderEffect = _effect;
        }

        private void StopOtherSkill()
        {
            m_SkillSystem.StopSkill(ESkillType.Lock, SeatID);
            m_SkillSystem.StopSkill(ESkillType.Violent, SeatID);
        }

        /// <summary>
        /// Stores the seat's auto flag, forwards it to the beam, and shows or hides the hit image
        /// when the seat is this skill's own.
        /// </summary>
        private void CheckAuto(int seat, bool Is_Auto)
        {
            m_IsAuto[seat] = Is_Auto;
            _thunderEffect.GetComponentInChildren<SkillThunderLine>().CheckPlayerAuto(seat, Is_Auto);
            if (seat == SeatID)
            {
                if (!Is_Auto)
                {
                    ThunderHitImg.SetActive(false);
                }else
                {
                    ThunderHitImg.SetActive(true);
                }
                
            }
        }
    }
}
