/*
 * Runs a drill bullet in three phases. In flight, every second physics step tests for a fish under
 * the bullet, and the main player's seat sends throttled hit packets. Before exploding, the bullet
 * slows, grows and spins. The explosion gathers fish within a radius, reports them for the main
 * player and despawns the bullet. Init sets the seat, trail and state, then starts Shooting, which
 * calls PrepareExplode after the flight time and, two seconds later, CheckExplodeBounding, which
 * ends in Explode. Update advances the hit cooldown or the spin, depending on the phase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ValriZo;
using DG.Tweening;
using EntityLibrary;
using UnityEngine;
using UnitySteer2D.Behaviors;

namespace JallaNia
{
    public class Skc_BulletDrill : BulletModel
    {
        /// <summary>
        /// Trail effects per skill card level. ChangeGunEffect uses indices 0 to 4, so the array
        /// needs at least five entries, and it leaves exactly one of them active.
        /// </summary>
        [SerializeField]
        private GameObject[] m_SkcGunEffect;
        public Animator m_MainAnimator;
        public SpriteRenderer BodySprite;
        public GameObject HitEffectPrefab;
        public TrailRenderer TailEffect;

        /// <summary>
        /// Set by PrepareExplode. It stops hit detection in OnRayCast2D and switches Update from
        /// counting the cooldown to spinning the body.
        /// </summary>
        bool m_IsReadyToExplode = false;
        Vector3 m_RotateAngle = Vector3.zero;

        /// <summary>
        /// Seconds since the last accepted hit, advanced in Update only during normal flight.
        /// OnHitFish sends a hit only once this reaches m_HIT_FISH_INTERVAL.
        /// </summary>
        float m_HitFishTime = 0;

        // 爆炸半徑
        const float m_EXPLOSION_RADIUS = 472.8f;

        //子彈速度
        const float m_SPEED = 26.5f;
        //爆炸時間
        const float m_EXPLOSION_TIME = 2f;
        //爆炸判斷時間
        const float m_FLYING_MAX_TIME = 4f;
        //最大偵測死亡魚隻數量
        const int m_MAX_CHECK_DIE_FISH = 30;

        /// <summary>
        /// Defaults to 0.3 seconds and is replaced from the parameter table on every Init.
        /// </summary>
        float m_HIT_FISH_INTERVAL = 0.3f;
        /// <summary>
        /// Sids of fish hit within the last 0.1 seconds. OnHitFish ignores them, so touching one
        /// fish does not repeat its effect on every check.
        /// </summary>
        List<int> HitFishIDList = new List<int>();

        Vector3 m_OriginScaleBody;
        Coroutine m_Coroutine;
        Coroutine m_PrepareExplode;
        SkillSystem m_SkillSys;

        /// <summary>
        /// Comparing these decides whether the bullet belongs to the local main player, which gates
        /// hit and explosion packets, camera shakes and full-volume sound.
        /// </summary>
        int m_SeatID = 0, m_MainPlayerSeatID = 0;
        /// <summary>
        /// isCheck flips on each physics step, so OnRayCast2D tests only on every second step.
        /// </summary>
        bool isCheck = false, m_Bullet_enable = false;

        /// <summary>
        /// Counts hit packets sent since Shooting last started.
        /// </summary>
        int m_HitSendCount = 0;
        /// <summary>
        /// Applied to every transform of the explosion effect, including its root.
        /// </summary>
        Vector3 rangeSize = new Vector3(1, 1, 1);

        Camera m_CanvasCamera;
        Camera m_MainCamera;
        public override void Init(string BulletID, int iBulletType, Vector3 Direction, int SeatID,
            float fBulletLifeTime, float SetSpeed = 17.7f, GameObject Target = null, string SetFeatureID = "")
        {
            // Read first, so the cooldown uses the table value from this shot on.
            InintHitFishInterval();
            if (m_CanvasCamera == null)
            {
                // Looked up once per instance and kept for placing the explosion effect on the
                // overlay.
                m_CanvasCamera = GameObject.FindGameObjectWithTag("CanvasCamera").GetComponent<Camera>();
            }
            m_SeatID = SeatID;
            m_MainPlayerSeatID = ValriZo.GameClient.Instance.getGameSystem().getMainPlayerSeat();
            //子彈速度
            SetSpeed = m_SPEED;
            //子彈飛行時間
            float _explosionTime = fBulletLifeTime + m_EXPLOSION_TIME + m_EXPLOSION_TIME;
            // SetSpeed was overwritten above, so any speed argument is replaced by m_SPEED. The
            // base gets the flight time plus twice m_EXPLOSION_TIME: a 3 second flight gives 3 + 2
            // + 2 = 7 seconds.
            base.Init(BulletID, iBulletType, Direction, SeatID, _explosionTime, SetSpeed, Target, SetFeatureID);
            // Must run before the sorting lines below, because it replaces TailEffect with the
            // trail of the chosen level. That trail then draws one order behind the body.
            ChangeGunEffect();
            TailEffect.sortingLayerName = BodySprite.sortingLayerName;
            TailEffect.sortingOrder = BodySprite.sortingOrder - 1;
            // Stored so Explode can undo the 1.5x enlargement from PrepareExplode.
            m_OriginScaleBody = BodySprite.transform.localScale;
            BodySprite.gameObject.SetActive(true);
            m_Bullet_enable = true;
            m_IsReadyToExplode = false;
            BodySprite.transform.localRotation = Quaternion.identity;
            m_SkillSys = ValriZo.GameClient.Instance.getSkillSystem();
            m_HitFishTime = 0;
            m_Animator.SetInteger("State", 0);
            m_Coroutine = StartCoroutine(Shooting(fBulletLifeTime));
        }

        public void ChangeGunEffect()
        {
            string _level = string.Empty;
            SkillSystem _skcSys = ValriZo.GameClient.Instance.getSkillSystem();
            // If several drill skills are listed, the last one's level wins. m_SeatID must already
            // be set, which is why Init assigns it before calling this.
            for (int i = 0; i < _skcSys.m_PlayerSkillList[m_SeatID].Count; i++)
            {
                if (_skcSys.m_PlayerSkillList[m_SeatID][i].SkillType == ESkillType.Ts_skc_drill)
                {
                    Skc_SkillDrill _sw = _skcSys.m_PlayerSkillList[m_SeatID][i] as Skc_SkillDrill;
                    _level = _sw.GetSkillCardLevel();
                }
            }
            for (int i = 0; i < m_SkcGunEffect.Length; i++)
            {
                m_SkcGunEffect[i].SetActive(false);
            }
            // Maps SS, S, A, B and C to indices 0 to 4. Any other level, including none found,
            // falls back to index 0, like SS.
            switch (_level)
            {
                case "SS":
                    m_SkcGunEffect[0].SetActive(true);
                    TailEffect = m_SkcGunEffect[0].GetComponent<TrailRenderer>();
                    break;
                case "S":
                    m_SkcGunEffect[1].SetActive(true);
                    TailEffect = m_SkcGunEffect[1].GetComponent<TrailRenderer>();
                    break;
                case "A":
                    m_SkcGunEffect[2].SetActive(true);
                    TailEffect = m_SkcGunEffect[2].GetComponent<TrailRenderer>();
                    break;
                case "B":
                    m_SkcGunEffect[3].SetActive(true);
                    TailEffect = m_SkcGunEffect[3].GetComponent<TrailRenderer>();
                    break;
                case "C":
                    m_SkcGunEffect[4].SetActive(true);
                    TailEffect = m_SkcGunEffect[4].GetComponent<TrailRenderer>();
                    break;
                default:
                    m_SkcGunEffect[0].SetActive(true);
                    TailEffect = m_SkcGunEffect[0].GetComponent<TrailRenderer>();
                    break;
            }
        }

        void InintHitFishInterval()
        {
            m_HIT_FISH_INTERVAL = TableManager.GetParameterData().DrillHitFishInterval;
        }

        IEnumerator Shooting(float fBulletLifeTime = 0)
        {
            m_HitSendCount = 0;
            m_Animator.SetInteger("State", 0);
            yield return new WaitForSeconds(fBulletLifeTime); // 飛到遠近剛好的時間後

            // From here, m_IsReadyToExplode blocks new hits while the bullet slows and spins.
            PrepareExplode();
            
            yield return new WaitForSeconds(m_EXPLOSION_TIME); // 緩衝時間到了以後

            StartCoroutine(CheckExplodeBounding()); // 開始check 要不要爆了
        }

        private IEnumerator CheckExplodeBounding()
        {
            //爆炸時彈頭所在範圍
            if (m_MainCamera == null)
                m_MainCamera = Camera.main;
            // The target zone is the middle half of the screen. On 1920x1080, the bullet must be
            // within 480 pixels horizontally and 270 vertically of the centre.
            float _explosion_boundingW = Screen.width / 4f;
            float _explosion_boundingH = Screen.height / 4f;
        
            bool _IsArrived = false;
            float _FlyingTime = 0f;
            while (!_IsArrived)
            {
                // Converts to screen pixels and moves the origin to the screen centre, so the
                // bounds are symmetric.
                Vector3 _ScreenPos = m_MainCamera.WorldToScreenPoint(BodySprite.transform.position) - new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
                if (_ScreenPos.x > -_explosion_boundingW &&
                    _ScreenPos.x < +_explosion_boundingW &&
                    _ScreenPos.y > -_explosion_boundingH &&
                    _ScreenPos.y < +_explosion_boundingH)
                {
                    // 在爆炸判定範圍內
                    _IsArrived = true;
                    break;
                }

                // Counted in frame time, so the 4 second cap ends the wait even if the bullet
                // never enters the zone.
                _FlyingTime += Time.deltaTime;
                if (_FlyingTime > m_FLYING_MAX_TIME) //超過一定飛行時間(子彈飛出遊戲畫面的狀況)
                {
                    _IsArrived = true;
                    break;
                }

                yield return null;
            }
            // Both exits of the loop reach this call, so once this check starts the drill
            // explodes.
            Explode();
        }

        public override void FixedUpdate()
        {
            OnRayCast2D(); // 繼承子彈基本物理特性

            base.FixedUpdate();
        }
        public void OnRayCast2D()
        {
            // No hits once the bullet is preparing to explode or has exploded; m_IsExplode comes
            // from the base class.
            if (m_IsReadyToExplode || m_IsExplode)
            {
                return;
            }
            isCheck = !isCheck;
            if (!isCheck)
            {
                return;
            }
            // A point test at the bullet's position, so at most one fish is considered per check.
            Fish2D fish = FishMaintainer.Instance.HitDetermine(transform.position);

            if (fish == null)
            { 
                return;
            }
            else
            {
                OnHitFish(fish);
            }
        }

        public override void OnHitFish(Fish2D _Fish)
        {
            // Contact with a fish hit in the last 0.1 seconds, or with a specially hidden fish,
            // produces nothing at all.
            if (HitFishIDList.Contains(_Fish.sid) || FishRules.IsSpecialHide(_Fish))
                return;
            // The effect and sound play on every accepted contact, even when the cooldown below
            // holds back the hit packet.
            GameObject _effect = Instantiate(HitEffectPrefab);
            _effect.transform.SetParent(this.transform.parent, false);
            _effect.transform.position = _Fish.transform.position;
            _effect.name = "DrillHit_" + _Fish.transform.parent.name;
            _effect.transform.localRotation = transform.localRotation;
            if (m_SeatID == m_MainPlayerSeatID)
            {
                AudioManager.Instance.PlayOneShot("drill_hit", 1.0f);
            }
            else
            {
                AudioManager.Instance.PlayOneShot("drill_hit_other", 0.5f);
            }
            // Example: with a 0.3 second interval, a contact 0.1 seconds after the last accepted
            // hit shows effects but goes no further until Update has added 0.3 seconds.
            if (m_HitFishTime < m_HIT_FISH_INTERVAL) return;
            m_HitFishTime = -100f;
            if (_Fish == null)
            {
                Debug.LogWarning($"Hit Fish2D is null return!");
                return;
            }
            
            int _FishID = 0;
            _FishID = _Fish.sid;
            // Blocks this fish for 0.1 seconds. The delayed removal uses the captured local, so it
            // removes this sid.
            HitFishIDList.Add(_FishID);
            DOVirtual.DelayedCall(0.1f, () =>
           { 
              HitFishIDList.Remove(_FishID);
           });

            //設定打擊表演
            if (m_SeatID == m_MainPlayerSeatID)
            {
                //發送打擊封包
                m_HitSendCount++;
                // Only the main player's bullet reports hits; other seats' bullets only show
                // effects.
                m_SkillSys.SendHit(ESkillType.Ts_skc_drill, _FishID, string.Empty);
            }
            // Restarts the cooldown after the hit is accepted.
            m_HitFishTime = 0;
        }

        public void PrepareExplode()
        {
            //剛爆炸前準備
            m_Animator.SetInteger("State", 1);
            m_IsReadyToExplode = true;
            m_Bullet_enable = false;
            // Multiplies the current scale; Explode restores m_OriginScaleBody.
            BodySprite.transform.localScale *= 1.5f;
            if (m_SeatID == m_MainPlayerSeatID)
            {
                // Loops until Explode stops the sound of the same name for this seat.
                AudioManager.Instance.PlaySound("drill_uncon", true, 1.0f);
            }
            else
            {
                AudioManager.Instance.PlaySound("drill_uncon_other", true, 0.5f);
            }
            // 速度緩慢
            Speed *= 0.6f;
        }

        IEnumerator SetSpeedDown()
        {
            Speed -= 15;
            yield return new WaitForSeconds(1f);
            Speed -= 15;
            yield return new WaitForSeconds(1f);
            Speed -= 15;
        }

        public override void Explode()
        {
            // Undoes the spin and enlargement from PrepareExplode before hiding the body.
            BodySprite.transform.localRotation = Quaternion.identity;
            BodySprite.transform.localScale = m_OriginScaleBody;
            BodySprite.gameObject.SetActive(false);
            base.Explode();

            if (m_SeatID == m_MainPlayerSeatID)
            {
                // Stops the looping sound that PrepareExplode started for the same seat.
                AudioManager.Instance.StopSound("drill_uncon");
                AudioManager.Instance.PlayOneShot("drill_bomb", 1.0f);
            }
            else
            {
                AudioManager.Instance.StopSound("drill_uncon_other");
                AudioManager.Instance.PlayOneShot("drill_bomb_other", 0.5f);
            }

            m_FishID.Clear(); // 爆炸後才偵測收到死亡的名單

            //爆炸特效
            SourceManager.Instance.SpawnEffect("BombCrab_Exp", (_BombCrabExp) =>
            {
                if (_BombCrabExp != null)
                {
                    // GetComponentsInChildren includes the root, so the effect itself and all its
                    // children get rangeSize.
                    for (int i = 0; i < _BombCrabExp.GetComponentsInChildren<Transform>().Length; i++)
                    {
                        _BombCrabExp.GetComponentsInChildren<Transform>()[i].localScale = rangeSize;
                    }

                    // Parented under the CanvasText object, which is why the position below is
                    // converted with the canvas camera.
                    _BombCrabExp.transform.SetParent(GameObject.Find("CanvasText").transform);

                    //自己的炸彈爆炸位置計算
                    _BombCrabExp.transform.position = transform.position.WorldToOverlayPosition(m_CanvasCamera);

                    // The effect is removed after 3 seconds, independent of the steps below.
                    Destroy(_BombCrabExp, 3);

                    //偵測死亡魚 ID
                    m_FishID = FishMaintainer.Instance.GetRangeAttackableID(transform.position, m_EXPLOSION_RADIUS, m_MAX_CHECK_DIE_FISH, true);

                    //是主角就發送打到的魚
                    if (m_SeatID == m_MainPlayerSeatID)
                    {
                        // Sends up to m_MAX_CHECK_DIE_FISH (30) fish found within 472.8 units of
                        // the bullet. Other seats only query the list and discard it.
                        m_SkillSys.SendExplosion(ESkillType.Ts_skc_drill, m_FishID.ToArray());
                    }

                    // Cleared again, so the list does not carry over.
                    m_FishID.Clear();

                    //正在使用技能的玩家螢幕震動
                    if (m_SeatID == m_MainPlayerSeatID)
                    {
                        if (m_MainCamera == null)
                        {
                            m_MainCamera = Camera.main;
                        }
                        // A one-second shake of 30 units on X and Y, after which the camera's XY
                        // is reset.
                        m_MainCamera.DOShakePosition(1.0f, new Vector3(30, 30, 0), 25, 90, false)
                                          .SetEase(Ease.OutExpo)
                                          .OnComplete(UnityExtensionMethods.ResetMainCameraPositionXY);
                    }

                    // Finished, and so Despawn, is scheduled only on this branch, one second after
                    // the effect appears.
                    DOVirtual.DelayedCall(1f, () => { Finished(); });
                }
                else
                {
                    Debug.LogError("[MultiBombCrab] BombCrabExp is NULL!!!!!!!!!");
                }
            });
        }

        public override void Finished()
        {
            Despawn();
        }

        private void Update()
        {
            if (m_IsReadyToExplode)
            {
                // Spins the body 5 degrees per frame, so the spin speed follows the frame rate.
                m_RotateAngle += new Vector3(0, 0, 5); ;
                BodySprite.transform.localRotation = Quaternion.Euler(m_RotateAngle);
            }
            else if (m_Bullet_enable)
            {
                // Cooldown time accrues only during normal flight, not while preparing to explode.
                m_HitFishTime += Time.deltaTime;
            }
        }

        private void OnDestroy()
        {
            // Stops Shooting and CheckExplodeBounding so they do not run on a destroyed object.
            StopAllCoroutines();
        }

        private static TweenCallback cux = null;
        private static TweenCallback cuy = null;

        public override void OnHitBorder()
        {
            base.OnHitBorder();
            if (m_SeatID == m_MainPlayerSeatID)
            {
                if (m_MainCamera == null)
                {
                    m_MainCamera = Camera.main;
                }
                // A short vertical shake of 10 units. m_MAX_CHECK_DIE_FISH is passed as the
                // vibrato count, so the value is 30 here.
                m_MainCamera.DOShakePosition(0.25f, new Vector3(0, 10, 0), m_MAX_CHECK_DIE_FISH, 90, false)
                                  .SetEase(Ease.OutExpo)
                                  .OnComplete(UnityExtensionMethods.ResetMainCameraPositionXY);
            }
        }
    }
}
