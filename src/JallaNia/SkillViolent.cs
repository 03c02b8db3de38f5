/*
 * Runs a timed skill that swaps a seat's cannon for a special variant, makes it aim at the locked
 * fish, and reverts everything when the skill ends. UseSkill reads the seat's current weapon ID,
 * picks the lock marker sprite by language and stops the Lock skill. It then hands off to one
 * method per weapon family: the normal cannon loads its ID plus 1000 and reports back through a
 * load callback, while every other listed family keeps its ID and sets its gun manager's IsViolent
 * animator flag. After a 0.1 s delay the own seat takes over WeaponManager flags (violent mode, no
 * manual turning, forced auto-shoot) and subscribes to target changes before base.UseSkill runs.
 * SetLock attaches a marker to the locked fish and Update turns the weapon toward it each frame;
 * UnuseSkill, DelayUnuseSkill and Destroy undo these steps in that order.
 */
using UnityEngine;
using DG.Tweening;

namespace JallaNia
{
    /// <summary>
    /// Per-seat skill component; SeatID, m_IsPlayerSelf, m_SkillSystem, m_GameSystem, SkillType and
    /// m_LimitTime are not declared here and are used as inherited state, with m_IsPlayerSelf
    /// deciding whether the shared WeaponManager flags are touched.
    /// </summary>
    public class SkillViolent : SkillModel
    {
        /// <summary>
        /// Offset added to the normal cannon's ID to get its special variant: 50001 + 1000 = 51001
        /// and 50002 + 1000 = 51002, exactly the two entries of m_ViolentWeaponID that
        /// OnWeaponChangeFinished waits for. Other weapon families do not use it.
        /// </summary>
        const int m_iViolent = 1000;

        /// <summary>
        /// True from UseSkill until UnuseSkill; Update only re-aims the weapon while this is set
        /// and a fish pivot exists.
        /// </summary>
        private bool m_IsViolenting;

        /// <summary>
        /// 葫芦锁定怪物的图片
        /// </summary>
        [SerializeField]
        GameObject  LockImg;
        /// <summary>
        /// 葫芦锁定怪物的图片
        /// </summary>
        [SerializeField]
        SpriteRenderer LockImgSprite;
        /// <summary>
        /// 葫芦锁定怪物的图片─多语系
        /// </summary>
        [SerializeField]
        Sprite[] LockLangSprite;


        /// <summary>
        /// 葫芦武器锁定用的
        /// </summary>
        private int[] m_ViolentWeaponID = { 51001, 51002 };

        /// <summary>
        /// Lock-target source copied from WeaponManager in UseSkill; its ChangeTargetCallbackEvent
        /// drives SetLock for the own seat and is unsubscribed in Destroy.
        /// </summary>
        private WeaponLocked m_WeaponLocked;

        /// <summary>
        /// Cached WeaponManager.Instance, set at the start of UseSkill; Destroy checks it for null
        /// because it stays unset if UseSkill never ran.
        /// </summary>
        private WeaponManager m_WeaponSys;

        /// <summary>
        /// Auto-shoot flag saved just before the skill forces auto-shoot on, and written back in
        /// Destroy unless a thunder skill flag is still set.
        /// </summary>
        private bool m_IsAutoShPreviousState;

        /// <summary>
        /// Transform of the currently locked fish; null means no target, which stops Update from
        /// turning the weapon.
        /// </summary>
        private Transform m_FishPivot;

        /// <summary>
        /// Starting scale of the marker's first appearance: DOScale(...).From() animates from this
        /// value back to the marker's current scale.
        /// </summary>
        [SerializeField]
        private float LockImgScale = 3f;

        /// <summary>
        /// Seconds that first-appearance scale tween takes.
        /// </summary>
        [SerializeField]
        private float LockImgScaleTime = 0.7f;
        /// <summary>
        /// False until the marker has shown once; the first lock pops in with the scale tween,
        /// later locks glide over from the previous position.
        /// </summary>
        private bool m_IsFirstUsed;
        /// <summary>
        /// Glide tween currently running, killed before a new one starts and reset to null by its
        /// OnKill callback.
        /// </summary>
        private Tweener _MoveTweener;

        /// <summary>
        /// Gun object returned for the special weapon. Each non-normal branch in UnuseSkill sets it
        /// to null, so if it is still set at the end of UnuseSkill the normal cannon path was used
        /// and its fade-out runs.
        /// </summary>
        private GameObject m_ViolentGun;
        /// <summary>
        /// Set only on the normal-cannon path, either from the returned gun or from the UI manager
        /// in OnWeaponChangeFinished.
        /// </summary>
        private GunViolentManager m_GunViolentManager;
        /// <summary>
        /// One manager field per weapon family; at most one is set per use, by the matching
        /// Use...GunViolent method, and UnuseSkill resets whichever ones are non-null.
        /// </summary>
        private GunHunterManager m_GunHunterManager;
        private GunPunisherManager m_GunPunisherManager;
        private GunDestroyerManager m_GunDestroyerManager;
        private GunJackOLanternManager m_GunJackOLanternManager;
        private GunSnowmanManager m_GunSnowmanManager;
        private GunRedZalneLinManager m_GunRedZalneLinManager;
        private GunGoldenZalneLinManager m_GunGoldenZalneLinManager;
        private GunLuckyCatManager m_GunLuckyCatManager;
        private GunPatrickManager m_GunPatrickManager;
        private GunPaschaManager m_GunPaschaManager;
        private GunGoldenFishManager m_GunGoldenFishManager;
        private GunPhoenixManager m_GunPhoenixManager;
        private GunVietnamManager m_GunVietnamManager;
        private GunPinataManager m_GunPinataManager;
        private GunMagpieManager m_GunMagpieManager;
        private GunMoonRabbitManager m_GunMoonRabbitManager;
        private GunSnowWhiteManager m_GunSnowWhiteManager;
        private GunZombieManager m_GunZombieManager;
        private GunVampireManager m_GunVampireManager;
        private GunTurkeyManager m_GunTurkeyManager;
        private GunRobotManager m_GunRobotManager;
        private GunMatryoshkManager m_GunMatryoshkManager;

        /// <summary>
        /// Entry point for every seat. Only the own seat touches the player UI here; base.UseSkill
        /// is not called directly but later, in a delayed callback after the gun swap.
        /// </summary>
        public override void UseSkill()
        {
            // Current weapon ID of this seat from the game client; it selects the branch below and
            // is the ID the swap starts from.
            int weapon = ValriZo.GameClient.Instance.getPlayerSystem().getPlayer(SeatID).weapon;

            if (m_IsPlayerSelf)
            {
                // Only the local player's HUD gets the speed icon animation; UnuseSkill sets it
                // back to 0.
                PlayerUIManager.Instance.SetWeaponSpeedInconAnimation(1);
            }
            // Set before the swap so Update can re-aim as soon as a target is assigned.
            m_IsViolenting = true;

            // Cached here because UnuseSkill, Destroy and the helpers all use these references.
            m_WeaponSys = WeaponManager.Instance;
            m_WeaponLocked = m_WeaponSys.m_WeaponLocked;
            // The marker stays hidden until SetLock receives a non-null fish.
            LockImg.SetActive(false);
            // Picks the marker sprite by language code: CHT uses index 0, CHS 1, JP 3 and any
            // other code 2, so LockLangSprite needs at least four entries.
            switch (LanguageManager.Instance.GetLanguage())
            {
                case "CHT":
                    LockImgSprite.sprite = LockLangSprite[0];
                    break;
                case "CHS":
                    LockImgSprite.sprite = LockLangSprite[1];
                    break;
                case "JP":
                    LockImgSprite.sprite = LockLangSprite[3];
                    break;
                default:
                    LockImgSprite.sprite = LockLangSprite[2];
                    break;
            }
            //闪电鱼换枪先关闭其他鱼技能，再换枪
            if (AudioManager.Instance != null)
                AudioManager.Instance.PlayOneShot("drill_ready");
            // Ends this seat's Lock skill before the gun changes.
            StopOtherSkill();
            //检查是什麽武器要显示什麽激光

            switch (weapon)
            {
                // Each pair of IDs selects one weapon family. A weapon ID that is not listed does
                // nothing: no gun is swapped, no delayed callback is scheduled and base.UseSkill
                // is never reached from this call.
                case 50001:
                case 50002://普通炮
                    // Only the normal cannon goes through the +1000 remap.
                    UseNormalGunViolent(weapon);
                    break;
                case 60001:
                case 60002://炸弹鱼
                    // This and every later family pass their own ID unchanged and switch the gun's
                    // animation state instead.
                    UseHunterGunViolent(weapon);
                    break;
                case 70001:
                case 70002://小鲨鱼
                    UsePunisherGunViolent(weapon);
                    break;
                case 80001:
                case 80002://鱼雷
                    UseDestroyerGunViolent(weapon);
                    break;
                case 90001:
                case 90002://南瓜灯
                    UseJackOLanternGunViolent(weapon);
                    break;
                case 100001:
                case 100002://雪人
                    UseSnowmanGunViolent(weapon);
                    break;
                case 110001:
                case 110002://炮炮鱼炮口小
                    UseRedZalneLinGunViolent(weapon);
                    break;
                case 120001:
                case 120002://炮炮鱼炮口大
                    UseGoldenZalneLinGunViolent(weapon);
                    break;
                case 130001:
                case 130002://招财猫
                    UseLuckyCatGunViolent(weapon);
                    break;
                case 140001:
                case 140002://蟹老板
                    UsePatrickGunViolent(weapon);
                    break;
                case 150001:
                case 150002://帕斯卡
                    UsePaschaGunViolent(weapon);
                    break;
                case 160001:
                case 160002://比特鱼
                    UseGoldenFishGunViolent(weapon);
                    break;
                case 170001:
                case 170002://凤凰
                    UsePhoenixGunViolent(weapon);
                    break;
                case 180001:
                case 180002://春节
                    UseVietnamGunViolent(weapon);
                    break;
                case 190001:
                case 190002://砸金蛋
                    UsePinataGunViolent(weapon);
                    break;
                case 200001:
                case 200002://灯笼
                    UseMagpieGunViolent(weapon);
                    break;
                case 210001:
                case 210002://中秋
                    UseMoonRabbitGunViolent(weapon);
                    break;
                case 230001:
                case 230002://白雪公主
                    UseSnowWhiteGunViolent(weapon);
                    break;
                case 240001:
                case 240002://亡灵节
                    UseZombieGunViolent(weapon);
                    break;
                case 250001:
                case 250002://暗夜
                    UseVampireGunViolent(weapon);
                    break;
                case 260001:
                case 260002://感恩节
                    UseTurkeyGunViolent(weapon);
                    break;
                case 270001:
                case 270002://机器人
                    UseRobotGunViolent(weapon);
                    break;
                case 280001:
                case 280002://俄罗斯娃娃
                    UseMatryoshkaGunViolent(weapon);
                    break;
            }
        }

        /// <summary>
        /// Normal cannon path. It subscribes to the seat's gun-load event so a gun that finishes
        /// loading later still reports back, and also handles the case where ChangeSpecialWeapon
        /// returns the gun at once.
        /// </summary>
        private void UseNormalGunViolent(int weapon)
        {
            m_WeaponSys.m_WeaponUIManager[SeatID].FinishLoadGunAction += OnWeaponChangeFinished;
            // Example: 50002 becomes 51002; this remapped value is what ChangeSpecialWeapon loads
            // and what OnWeaponChangeFinished compares.
            weapon += m_iViolent;
            m_ViolentGun = m_WeaponSys.ChangeSpecialWeapon(SeatID, weapon);
            if (m_ViolentGun != null)
            {
                m_GunViolentManager = m_ViolentGun.GetComponent<GunViolentManager>();
                // ColorRevert is applied to the new gun before the shared finish step.
                m_GunViolentManager.ColorRevert();
                // Called directly because the gun already exists; the ID filter inside accepts
                // only the value expected for this seat.
                OnWeaponChangeFinished(weapon);
            }
        }

        /// <summary>
        /// Hunter family: swaps with the unchanged ID, then sets the animator bool IsViolent and
        /// the manager's m_IsViolentState; UnuseSkill clears both.
        /// </summary>
        private void UseHunterGunViolent(int weapon)
        {
            //炸弹鱼换枪
            m_ViolentGun = m_WeaponSys.ChangeSpecialWeapon(SeatID, weapon);
            if (m_ViolentGun != null)
            {
                m_GunHunterManager = m_ViolentGun.GetComponent<GunHunterManager>();
                m_GunHunterManager.m_Animator.SetBool("IsViolent", true);
                m_GunHunterManager.m_IsViolentState = true;
            }
            // Runs even when no gun came back, so the skill still starts after the delay; only the
            // animation step is skipped.
            SetOnWeaponChangeFinished();
        }

        private void UsePunisherGunViolent(int weapon)
        {
            //小鲨鱼换枪
            m_ViolentGun = m_WeaponSys.ChangeSpecialWeapon(SeatID, weapon);
            if (m_ViolentGun != null)
            {
                m_GunPunisherManager = m_ViolentGun.GetComponent<GunPunisherManager>();
                m_GunPunisherManager.m_Animator.SetBool("IsViolent", true);
                m_GunPunisherManager.m_IsViolentState = true;
            }
            // Same shared start step as the other families; without it this path would never reach
            // base.UseSkill or the own-seat weapon setup.
            SetOnWeaponChangeFinished();
        }

        private void UseDestroyerGunViolent(int weapon)
        {
            //鱼雷换枪
            m_ViolentGun = m_WeaponSys.ChangeSpecialWeapon(SeatID, weapon);
            if (m_ViolentGun != null)
            {
                m_GunDestroyerManager = m_ViolentGun.GetComponent<GunDestroyerManager>();
                m_GunDestroyerManager.m_Animator.SetBool("IsViolent", true);
                m_GunDestroyerManager.m_IsViolentState = true;
            }
            SetOnWeaponChangeFinished();
        }

        private void UseJackOLanternGunViolent(int weapon)
        {
            //南瓜灯换枪
            m_ViolentGun = m_WeaponSys.ChangeSpecialWeapon(SeatID, weapon);
            if (m_ViolentGun != null)
            {
                m_GunJackOLanternManager = m_ViolentGun.GetComponent<GunJackOLanternManager>();
                m_GunJackOLanternManager.m_Animator.SetBool("IsViolent", true);
                m_GunJackOLanternManager.m_IsViolentState = true;
            }
            SetOnWeaponChangeFinished();
        }

        private void UseSnowmanGunViolent(int weapon)
        {
            //雪人换枪
            m_ViolentGun = m_WeaponSys.ChangeSpecialWeapon(SeatID, weapon);
            if (m_ViolentGun != null)
            {
                m_GunSnowmanManager = m_ViolentGun.GetComponent<GunSnowmanManager>();
                m_GunSnowmanManager.m_Animator.SetBool("IsViolent", true);
                m_GunSnowmanManager.m_IsViolentState = true;
            }
            SetOnWeaponChangeFinished();
        }

        private void UseRedZalneLinGunViolent(int weapon)
        {
            //炮炮鱼炮口小换枪
            m_ViolentGun = m_WeaponSys.ChangeSpecialWeapon(SeatID, weapon);
            if (m_ViolentGun != null)
            {
                m_GunRedZalneLinManager = m_ViolentGun.GetComponent<GunRedZalneLinManager>();
                m_GunRedZalneLinManager.m_Animator.SetBool("IsViolent", true);
                m_GunRedZalneLinManager.m_IsViolentState = true;
            }
            SetOnWeaponChangeFinished();
        }

        private void UseGoldenZalneLinGunViolent(int weapon)
        {
            //炮炮鱼炮口大换枪
            m_ViolentGun = m_WeaponSys.ChangeSpecialWeapon(SeatID, weapon);
            if (m_ViolentGun != null)
            {
                m_GunGoldenZalneLinManager = m_ViolentGun.GetComponent<GunGoldenZalneLinManager>();
                m_GunGoldenZalneLinManager.m_Animator.SetBool("IsViolent", true);
                m_GunGoldenZalneLinManager.m_IsViolentState = true;
            }
            SetOnWeaponChangeFinished();
        }

        private void UseLuckyCatGunViolent(int weapon)
        {
            //招财猫换枪
            m_ViolentGun = m_WeaponSys.ChangeSpecialWeapon(SeatID, weapon);
            if (m_ViolentGun != null)
            {
                m_GunLuckyCatManager = m_ViolentGun.GetComponent<GunLuckyCatManager>();
                m_GunLuckyCatManager.m_Animator.SetBool("IsViolent", true);
                m_GunLuckyCatManager.m_IsViolentState = true;
            }
            SetOnWeaponChangeFinished();
        }

        private void UsePatrickGunViolent(int weapon)
        {
            //蟹老板换枪
            m_ViolentGun = m_WeaponSys.ChangeSpecialWeapon(SeatID, weapon);
            if (m_ViolentGun != null)
            {
                m_GunPatrickManager = m_ViolentGun.GetComponent<GunPatrickManager>();
                m_GunPatrickManager.m_Animator.SetBool("IsViolent", true);
                m_GunPatrickManager.m_IsViolentState = true;
            }
            SetOnWeaponChangeFinished();
        }

        private void UsePaschaGunViolent(int weapon)
        {
            //帕斯卡换枪
            m_ViolentGun = m_WeaponSys.ChangeSpecialWeapon(SeatID, weapon);
            if (m_ViolentGun != null)
            {
                m_GunPaschaManager = m_ViolentGun.GetComponent<GunPaschaManager>();
                m_GunPaschaManager.m_Animator.SetBool("IsViolent", true);
                m_GunPaschaManager.m_IsViolentState = true;
            }
            SetOnWeaponChangeFinished();
        }

        private void UseGoldenFishGunViolent(int weapon)
        {
            //比特鱼换枪
            m_ViolentGun = m_WeaponSys.ChangeSpecialWeapon(SeatID, weapon);
            if (m_ViolentGun != null)
            {
                m_GunGoldenFishManager = m_ViolentGun.GetComponent<GunGoldenFishManager>();
                m_GunGoldenFishManager.m_Animator.SetBool("IsViolent", true);
                m_GunGoldenFishManager.m_IsViolentState = true;
            }
            SetOnWeaponChangeFinished();
        }

        private void UsePhoenixGunViolent(int weapon)
        {
            //凤凰换枪
            m_ViolentGun = m_WeaponSys.ChangeSpecialWeapon(SeatID, weapon);
            if (m_ViolentGun != null)
            {
                m_GunPhoenixManager = m_ViolentGun.GetComponent<GunPhoenixManager>();
                m_GunPhoenixManager.m_Animator.SetBool("IsViolent", true);
                m_GunPhoenixManager.m_IsViolentState = true;
            }
            SetOnWeaponChangeFinished();
        }

        private void UseVietnamGunViolent(int weapon)
        {
            //春节换枪
            m_ViolentGun = m_WeaponSys.ChangeSpecialWeapon(SeatID, weapon);
            if (m_ViolentGun != null)
            {
                m_GunVietnamManager = m_ViolentGun.GetComponent<GunVietnamManager>();
                m_GunVietnamManager.m_Animator.SetBool("IsViolent", true);
                m_GunVietnamManager.m_IsViolentState = true;
            }
            SetOnWeaponChangeFinished();
        }

        private void UsePinataGunViolent(int weapon)
        {
            //砸金蛋换枪
            m_ViolentGun = m_WeaponSys.ChangeSpecialWeapon(SeatID, weapon);
            if (m_ViolentGun != null)
            {
                m_GunPinataManager = m_ViolentGun.GetComponent<GunPinataManager>();
                m_GunPinataManager.m_Animator.SetBool("IsViolent", true);
                m_GunPinataManager.m_IsViolentState = true;
            }
            SetOnWeaponChangeFinished();
        }

        private void UseMagpieGunViolent(int weapon)
        {
            //灯笼换枪
            m_ViolentGun = m_WeaponSys.ChangeSpecialWeapon(SeatID, weapon);
            if (m_ViolentGun != null)
            {
                m_GunMagpieManager = m_ViolentGun.GetComponent<GunMagpieManager>();
                m_GunMagpieManager.m_Animator.SetBool("IsViolent", true);
                m_GunMagpieManager.m_IsViolentState = true;
            }
            SetOnWeaponChangeFinished();
        }

        private void UseMoonRabbitGunViolent(int weapon)
        {
            //中秋换枪
            m_ViolentGun = m_WeaponSys.ChangeSpecialWeapon(SeatID, weapon);
            if (m_ViolentGun != null)
            {
                m_GunMoonRabbitManager = m_ViolentGun.GetComponent<GunMoonRabbitManager>();
                m_GunMoonRabbitManager.m_Animator.SetBool("IsViolent", true);
                m_GunMoonRabbitManager.m_IsViolentState = true;
            }
            SetOnWeaponChangeFinished();
        }

        private void UseSnowWhiteGunViolent(int weapon)
        {
            //白雪公主换枪
            m_ViolentGun = m_WeaponSys.ChangeSpecialWeapon(SeatID, weapon);
            if (m_ViolentGun != null)
            {
                m_GunSnowWhiteManager = m_ViolentGun.GetComponent<GunSnowWhiteManager>();
                m_GunSnowWhiteManager.m_Animator.SetBool("IsViolent", true);
                m_GunSnowWhiteManager.m_IsViolentState = true;
            }
            SetOnWeaponChangeFinished();
        }

        private void UseZombieGunViolent(int weapon)
        {
            //亡灵节换枪
            m_ViolentGun = m_WeaponSys.ChangeSpecialWeapon(SeatID, weapon);
            if (m_ViolentGun != null)
            {
                m_GunZombieManager = m_ViolentGun.GetComponent<GunZombieManager>();
                m_GunZombieManager.m_Animator.SetBool("IsViolent", true);
                m_GunZombieManager.m_IsViolentState = true;
            }
            SetOnWeaponChangeFinished();
        }

        private void UseVampireGunViolent(int weapon)
        {
            //暗夜换枪
            m_ViolentGun = m_WeaponSys.ChangeSpecialWeapon(SeatID, weapon);
            if (m_ViolentGun != null)
            {
                m_GunVampireManager = m_ViolentGun.GetComponent<GunVampireManager>();
                m_GunVampireManager.m_Animator.SetBool("IsViolent", true);
                m_GunVampireManager.m_IsViolentState = true;
            }
            SetOnWeaponChangeFinished();
        }

        private void UseTurkeyGunViolent(int weapon)
        {
            //感恩节换枪
            m_ViolentGun = m_WeaponSys.ChangeSpecialWeapon(SeatID, weapon);
            if (m_ViolentGun != null)
            {
                m_GunTurkeyManager = m_ViolentGun.GetComponent<GunTurkeyManager>();
                m_GunTurkeyManager.m_Animator.SetBool("IsViolent", true);
                m_GunTurkeyManager.m_IsViolentState = true;
            }
            SetOnWeaponChangeFinished();
        }

        private void UseRobotGunViolent(int weapon)
        {
            //机器人换枪
            m_ViolentGun = m_WeaponSys.ChangeSpecialWeapon(SeatID, weapon);
            if (m_ViolentGun != null)
            {
                m_GunRobotManager = m_ViolentGun.GetComponent<GunRobotManager>();
                m_GunRobotManager.m_Animator.SetBool("IsViolent", true);
                m_GunRobotManager.m_IsViolentState = true;
            }
            SetOnWeaponChangeFinished();
        }

        private void UseMatryoshkaGunViolent(int weapon)
        {
            //俄罗斯娃娃换枪
            m_ViolentGun = m_WeaponSys.ChangeSpecialWeapon(SeatID, weapon);
            if (m_ViolentGun != null)
            {
                m_GunMatryoshkManager = m_ViolentGun.GetComponent<GunMatryoshkManager>();
                m_GunMatryoshkManager.m_Animator.SetBool("IsViolent", true);
                m_GunMatryoshkManager.m_IsViolentState = true;
            }
            SetOnWeaponChangeFinished();
        }

        /// <summary>
        /// Shared start step for all non-normal families, deferred 0.1 s with DOTween's
        /// DOVirtual.DelayedCall.
        /// </summary>
        private void SetOnWeaponChangeFinished()
        {
            DOVirtual.DelayedCall(0.1f, () =>
            {
                if (m_IsPlayerSelf)
                {
                    // This block runs only for the local seat because these flags live on the
                    // single WeaponManager; turning is disabled and auto-shoot is forced on, and
                    // Destroy restores both.
                    m_WeaponSys.RentWeaponManager(true);
                    m_WeaponLocked.ChangeTargetCallbackEvent += OnChangeLockedFish;
                    m_WeaponSys.m_bViolentSkill = true;
                    m_WeaponSys.m_bCanTurnWeapon = false;
                    // Must be read before the next line overwrites it, or Destroy would restore
                    // true instead of the player's own setting.
                    m_IsAutoShPreviousState = m_WeaponSys.m_bAutoShootOn;
                    m_WeaponSys.m_bAutoShootOn = true;

                    // Reports the skill and its limit time to the skill system.
                    m_SkillSystem.SendUsingOnMe(SkillType, m_LimitTime);
                    // A fish already locked before the skill started gets the marker and aim at
                    // once instead of waiting for the next change event.
                    if (m_WeaponLocked.GetLockedTarget() != null)
                    {
                        OnChangeLockedFish(m_WeaponLocked.GetLockedTarget());
                    }
                }

                // Runs for every seat, after the local setup, so base skill logic starts once the
                // flags are in place.
                base.UseSkill();
            });
        }

        /// <summary>
        /// Stops the Lock skill for this seat through the skill system.
        /// </summary>
        public void StopOtherSkill()
        {
            m_SkillSystem.StopSkill(ESkillType.Lock, SeatID);
        }

        /// <summary>
        /// Finish step for the normal cannon, reached either directly from UseNormalGunViolent or
        /// through FinishLoadGunAction with the ID of whatever gun the seat loads.
        /// </summary>
        private void OnWeaponChangeFinished(int GunID)
        {
            // Expected ID is 51001 for the own seat and 51002 for others; any other loaded gun,
            // including unrelated weapon changes, returns early.
            int Result = m_IsPlayerSelf ? m_ViolentWeaponID[0] : m_ViolentWeaponID[1];


            if (Result != GunID)
            {
                return;
            }

            // When ChangeSpecialWeapon returned null, the gun is fetched from the seat's UI
            // manager by the expected ID once it has loaded.
            if (m_ViolentGun == null)
            {
                m_ViolentGun = WeaponManager.Instance.m_WeaponUIManager[SeatID].GetGunObject(Result);
                m_GunViolentManager = m_ViolentGun.GetComponent<GunViolentManager>();
                m_GunViolentManager.ColorRevert();
            }




            // Same deferred start as SetOnWeaponChangeFinished, including saving auto-shoot before
            // forcing it on.
            DOVirtual.DelayedCall(0.1f, () =>
            {
                if (m_IsPlayerSelf)
                {
                    m_WeaponSys.RentWeaponManager(true);
                    m_WeaponLocked.ChangeTargetCallbackEvent += OnChangeLockedFish;
                    m_WeaponSys.m_bViolentSkill = true;
                    m_WeaponSys.m_bCanTurnWeapon = false;
                    m_IsAutoShPreviousState = m_WeaponSys.m_bAutoShootOn;
                    m_WeaponSys.m_bAutoShootOn = true;

                    m_SkillSystem.SendUsingOnMe(SkillType, m_LimitTime);


                    if (m_WeaponLocked.GetLockedTarget() != null)
                    {
                        OnChangeLockedFish(m_WeaponLocked.GetLockedTarget());
                    }
                }

                base.UseSkill();
            });
            // Runs at once, before the deferred block, for both own and other seats.
            m_WeaponLocked.ResetRayCastFishs();
        }

        /// <summary>
        /// Ends the skill for any seat: clears flags, resets whichever family manager was set, then
        /// either fades the normal gun first or finishes immediately.
        /// </summary>
        public override void UnuseSkill()
        {
            m_IsViolenting = false;
            if (m_IsPlayerSelf)
            {
                // Only the violent flag is released here; auto-shoot, turning and rent state are
                // restored later in Destroy.
                m_WeaponSys.m_bViolentSkill = false;
                PlayerUIManager.Instance.SetWeaponSpeedInconAnimation(0);
            }
            // Each block undoes what its Use... method set and nulls both the manager and
            // m_ViolentGun, so the check after these blocks only sees the normal cannon.
            if (m_GunHunterManager != null)
            {
                m_GunHunterManager.m_Animator.SetBool("IsViolent", false);
                m_GunHunterManager.m_IsViolentState = false;
                m_GunHunterManager = null;
                m_ViolentGun = null;
            }

            if (m_GunPunisherManager != null)
            {
                m_GunPunisherManager.m_Animator.SetBool("IsViolent", false);
                m_GunPunisherManager.m_IsViolentState = false;
                m_GunPunisherManager = null;
                m_ViolentGun = null;
            }

            if (m_GunDestroyerManager != null)
            {
                m_GunDestroyerManager.m_Animator.SetBool("IsViolent", false);
                m_GunDestroyerManager.m_IsViolentState = false;
                m_GunDestroyerManager = null;
                m_ViolentGun = null;
            }

            if (m_GunJackOLanternManager != null)
            {
                m_GunJackOLanternManager.m_Animator.SetBool("IsViolent", false);
                m_GunJackOLanternManager.m_IsViolentState = false;
                m_GunJackOLanternManager = null;
                m_ViolentGun = null;
            }

            if (m_GunSnowmanManager != null)
            {
                m_GunSnowmanManager.m_Animator.SetBool("IsViolent", false);
                m_GunSnowmanManager.m_IsViolentState = false;
                m_GunSnowmanManager = null;
                m_ViolentGun = null;
            }

            if (m_GunRedZalneLinManager != null)
            {
                m_GunRedZalneLinManager.m_Animator.SetBool("IsViolent", false);
                m_GunRedZalneLinManager.m_IsViolentState = false;
                m_GunRedZalneLinManager = null;
                m_ViolentGun = null;
            }

            if (m_GunGoldenZalneLinManager != null)
            {
                m_GunGoldenZalneLinManager.m_Animator.SetBool("IsViolent", false);
                m_GunGoldenZalneLinManager.m_IsViolentState = false;
                m_GunGoldenZalneLinManager = null;
                m_ViolentGun = null;
            }

            if (m_GunLuckyCatManager != null)
            {
                m_GunLuckyCatManager.m_Animator.SetBool("IsViolent", false);
                m_GunLuckyCatManager.m_IsViolentState = false;
                m_GunLuckyCatManager = null;
                m_ViolentGun = null;
            }

            if (m_GunPatrickManager != null)
            {
                m_GunPatrickManager.m_Animator.SetBool("IsViolent", false);
                m_GunPatrickManager.m_IsViolentState = false;
                m_GunPatrickManager = null;
                m_ViolentGun = null;
            }

            if (m_GunPaschaManager != null)
            {
                m_GunPaschaManager.m_Animator.SetBool("IsViolent", false);
                m_GunPaschaManager.m_IsViolentState = false;
                m_GunPaschaManager = null;
                m_ViolentGun = null;
            }

            if (m_GunGoldenFishManager != null)
            {
                m_GunGoldenFishManager.m_Animator.SetBool("IsViolent", false);
                m_GunGoldenFishManager.m_IsViolentState = false;
                m_GunGoldenFishManager = null;
                m_ViolentGun = null;
            }

            if (m_GunPhoenixManager != null)
            {
                m_GunPhoenixManager.m_Animator.SetBool("IsViolent", false);
                m_GunPhoenixManager.m_IsViolentState = false;
                m_GunPhoenixManager = null;
                m_ViolentGun = null;
            }

            if (m_GunVietnamManager != null)
            {
                m_GunVietnamManager.m_Animator.SetBool("IsViolent", false);
                m_GunVietnamManager.m_IsViolentState = false;
                m_GunVietnamManager = null;
                m_ViolentGun = null;
            }

            if (m_GunPinataManager != null)
            {
                m_GunPinataManager.m_Animator.SetBool("IsViolent", false);
                m_GunPinataManager.m_IsViolentState = false;
                m_GunPinataManager = null;
                m_ViolentGun = null;
            }

            if (m_GunMagpieManager != null)
            {
                m_GunMagpieManager.m_Animator.SetBool("IsViolent", false);
                m_GunMagpieManager.m_IsViolentState = false;
                m_GunMagpieManager = null;
                m_ViolentGun = null;
            }

            if (m_GunMoonRabbitManager != null)
            {
                m_GunMoonRabbitManager.m_Animator.SetBool("IsViolent", false);
                m_GunMoonRabbitManager.m_IsViolentState = false;
                m_GunMoonRabbitManager = null;
                m_ViolentGun = null;
            }

            if (m_GunSnowWhiteManager != null)
            {
                m_GunSnowWhiteManager.m_Animator.SetBool("IsViolent", false);
                m_GunSnowWhiteManager.m_IsViolentState = false;
                m_GunSnowWhiteManager = null;
                m_ViolentGun = null;
            }

            if (m_GunZombieManager != null)
            {
                m_GunZombieManager.m_Animator.SetBool("IsViolent", false);
                m_GunZombieManager.m_IsViolentState = false;
                m_GunZombieManager = null;
                m_ViolentGun = null;
            }

            if (m_GunVampireManager != null)
            {
                m_GunVampireManager.m_Animator.SetBool("IsViolent", false);
                m_GunVampireManager.m_IsViolentState = false;
                m_GunVampireManager = null;
                m_ViolentGun = null;
            }

            if (m_GunTurkeyManager != null)
            {
                m_GunTurkeyManager.m_Animator.SetBool("IsViolent", false);
                m_GunTurkeyManager.m_IsViolentState = false;
                m_GunTurkeyManager = null;
                m_ViolentGun = null;
            }

            if (m_GunRobotManager != null)
            {
                m_GunRobotManager.m_Animator.SetBool("IsViolent", false);
                m_GunRobotManager.m_IsViolentState = false;
                m_GunRobotManager = null;
                m_ViolentGun = null;
            }

            // Last family reset; after this m_ViolentGun is null unless the normal cannon path set
            // it.
            if (m_GunMatryoshkManager != null)
            {
                m_GunMatryoshkManager.m_Animator.SetBool("IsViolent", false);
                m_GunMatryoshkManager.m_IsViolentState = false;
                m_GunMatryoshkManager = null;
                m_ViolentGun = null;
            }

            // Example: a normal cannon fades over 0.5 s and DelayUnuseSkill runs after the same
            // 0.5 s; a Hunter gun reaches the else branch and finishes at once.
            if (m_ViolentGun != null)
            {
                // While the thunder-two flag is set on the WeaponManager the fade is skipped, but
                // the 0.5 s wait still applies.
                if (!m_WeaponSys.m_bThunderTwoSkill)
                {
                    m_GunViolentManager.FadeOut(0.5f);
                }
                DOVirtual.DelayedCall(0.5f, () =>
                {
                    DelayUnuseSkill();
                });
            }
            else
            {
                DelayUnuseSkill();
            }
        }

        /// <summary>
        /// Final teardown, run after any fade.
        /// </summary>
        private void DelayUnuseSkill()
        {
            if (m_IsPlayerSelf)
            {
                // Unity's Object.Destroy on the marker, own seat only; the marker may still be
                // parented to a fish at this point.
                Destroy(LockImg.gameObject);
                // Tells the skill system the skill stopped, then clears the lock target only when
                // the player has not locked it themselves.
                m_SkillSystem.SendUnuseOnMe(SkillType);
                if (!m_WeaponLocked.isSelfLock)
                {
                    m_WeaponLocked.ResetTarget();
                }
            }
            // Base teardown and SetRayCastLog run for every seat.
            base.UnuseSkill();
            m_WeaponLocked.SetRayCastLog(1);
        }

        /// <summary>
        /// Cleanup when the skill object is destroyed. For the own seat it unsubscribes both
        /// events, reverts the weapon UI unless thunder-two is active, and restores auto-shoot,
        /// turning and rent state only when neither thunder flag is set.
        /// </summary>
        public override void Destroy()
        {
            if (m_IsPlayerSelf)
            {
                if (m_WeaponLocked != null)
                {
                    m_WeaponLocked.ChangeTargetCallbackEvent -= OnChangeLockedFish;
                }

                if (m_WeaponSys != null)
                {
                    // Removing a handler that was never added leaves a C# event unchanged, so this
                    // has no effect for families that never subscribed.
                    m_WeaponSys.m_WeaponUIManager[SeatID].FinishLoadGunAction -= OnWeaponChangeFinished;

                    if (!m_WeaponSys.m_bThunderTwoSkill)
                    {
                        ChangePlayerWeaponToDefault();
                    }

                    // Skipped while either thunder flag is set, leaving auto-shoot, turning and
                    // rent state as they are.
                    if (!m_WeaponSys.m_bThunderSkill && !m_WeaponSys.m_bThunderTwoSkill)
                    {
                        m_WeaponSys.m_bAutoShootOn = m_IsAutoShPreviousState;
                        m_WeaponSys.m_bCanTurnWeapon = true;
                        m_WeaponSys.RentWeaponManager(false);
                    }
                }
            }
            else
            {
                // Other seats only unsubscribe and revert the weapon UI, using the skill system's
                // per-seat thunder-two check instead of the WeaponManager flag.
                if (m_WeaponSys != null)
                {
                    m_WeaponSys.m_WeaponUIManager[SeatID].FinishLoadGunAction -= OnWeaponChangeFinished;


                    if (!m_SkillSystem.IsThunderTwo(SeatID))
                    {
                        ChangePlayerWeaponToDefault();
                    }
                }
            }
            base.Destroy();
        }

        /// <summary>
        /// 改变玩家武器为正常武器
        /// </summary>
        private void ChangePlayerWeaponToDefault()
        {
            // Reads the seat's player from the game system; a seat with no player is left
            // unchanged.
            ValriZo.Player ArkPlayer = m_GameSystem.getPlayer(SeatID);
            if (ArkPlayer == null)
            {
                return;
            }

            // Re-applies the seat's stored weapon ID to the weapon UI.
            int WeaponID = ArkPlayer.weapon;
            m_WeaponSys.ChangeWeaponUI(SeatID, WeaponID);
        }

        /// <summary>
        /// Handler for ChangeTargetCallbackEvent; forwards the new target, which may be null.
        /// </summary>
        private void OnChangeLockedFish(GameObject Fish)
        {
            SetLock(Fish);
        }

        /// <summary>
        /// Moves the marker to the new fish and aims the weapon there. A null fish puts the marker
        /// back under this component, hides it and clears the pivot.
        /// </summary>
        private void SetLock(GameObject Fish)
        {
            if (Fish == null)
            {
                // Reparenting back here stops the marker from following the old fish.
                LockImg.transform.parent = transform;
                LockImg.transform.localScale = Vector3.one;
                LockImg.SetActive(false);
                m_FishPivot = null;
                return;
            }
            // The marker is visible only to the local player, while the pivot is stored either
            // way.
            LockImg.SetActive(m_IsPlayerSelf);
            m_FishPivot = Fish.transform;

            if (m_IsPlayerSelf)
            {
                if (!m_IsFirstUsed)
                {
                    // First lock: the marker snaps to the fish centre and scales in from
                    // LockImgScale.
                    LockImg.transform.parent = m_FishPivot;
                    LockImg.transform.localPosition = Vector3.zero;

                    LockImg.transform.DOScale(LockImgScale, LockImgScaleTime).From().SetAutoKill();
                    m_IsFirstUsed = true;
                }
                else
                {
                    // Kills a glide still heading to an earlier fish so two tweens never move the
                    // marker at once.
                    if (_MoveTweener != null)
                    {
                        _MoveTweener.Kill();
                    }
                    Vector3 temp = Vector3.zero;
                    // Start point for the distance: the previous fish's position if the marker is
                    // still parented, otherwise its own world position.
                    if (LockImg.transform.parent != null)
                    {
                        temp = LockImg.transform.parent.position;
                    }
                    else
                    {
                        temp = LockImg.transform.position;
                    }

                    // Assigning parent keeps the world position, so the local move to zero below
                    // glides from where the marker was to the new fish.
                    LockImg.transform.parent = m_FishPivot;
                    LockImg.transform.localScale = Vector3.one;
                    // Duration grows with squared distance and is capped: 20 units away gives
                    // 0.0005 × 400 = 0.2 s, while 30 units gives 0.45 s, cut to 0.3 s.
                    float t = 0.0005f * (temp - m_FishPivot.position).sqrMagnitude;
                    if (t > 0.3f)
                    {
                        t = 0.3f;
                    }

                    // Linear ease; the tween is auto-killed when it completes, which triggers
                    // OnKill and clears _MoveTweener.
                    _MoveTweener = LockImg.transform.DOLocalMove(Vector3.zero, t).SetEase(Ease.Linear).SetAutoKill();
                    _MoveTweener.OnComplete(() =>
                    {
                        // Snaps exactly onto the centre when the glide ends.
                        LockImg.transform.localPosition = Vector3.zero;
                    });
                    _MoveTweener.OnKill(() =>
                    {
                        _MoveTweener = null;
                    });
                }
            }
            // Aims the seat's weapon at the fish now; Update keeps following it.
            SetRotateWeapon(m_FishPivot.position);
        }

        /// <summary>
        /// Turns this seat's weapon toward a world position through WeaponManager.
        /// </summary>
        private void SetRotateWeapon(Vector3 ShootPos)
        {
            m_WeaponSys.SetWeaponTurn(ShootPos, SeatID);
        }

        private void Update()
        {
            // Re-aims every frame so the gun follows a moving fish; stops once UnuseSkill clears
            // the flag or SetLock clears the pivot.
            if (m_IsViolenting && m_FishPivot != null)
            {
                SetRotateWeapon(m_FishPivot.position);
            }
        }
    }
}
