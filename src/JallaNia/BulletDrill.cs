/*
 * Drives a drill bullet from launch to explosion: Init resets state and starts Shooting, which
 * waits out the given lifetime, calls PrepareExplode, waits two more seconds, then polls until the
 * drill nears the screen centre or four seconds pass, and finally calls Explode. During normal
 * flight, FixedUpdate probes for a fish on alternate steps, and OnHitFish counts a hit at most
 * once per interval. Update advances that interval timer. Only the instance whose seat matches the
 * main player's sends hits and the explosion's fish list to the skill system; other seats get
 * quieter sounds and no camera shake. Explode spawns the blast, collects nearby fish, and returns
 * the bullet to the pool a second later through Finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnitySteer2D.Behaviors;
using DG.Tweening;

namespace JallaNia
{
    /// <summary>
    /// A drill shot that hits fish while flying, then slows and spins, and finally explodes near
    /// the screen centre.
    /// </summary>
    public class BulletDrill : BulletModel
    {
        public Animator m_MainAnimator;                                             // 本體動畫
        public SpriteRenderer BodySprite;                                           // 本體
        public GameObject HitEffectPrefab;                                          // 命中效果
        public TrailRenderer TailEffect;                                            // 尾巴粒子

        /// <summary>
        /// The default is overwritten from the parameter table on every Init.
        /// </summary>
        private float m_HIT_FISH_INTERVAL = 0.3f;
        private const float m_SPEED = 26.5f;                                        // 移動速度(車杯的速度加0.2倍)->(原為*1.2)
        private const float m_EXPLOSION_TIME = 2f;                                  // 自爆時間
        private const float m_FLYING_MAX_TIME = 4f;                                 // 最大飛行時間
        private const float m_EXPLOSION_RADIUS = 472.8f;                            // 爆炸半徑(螃蟹爆c*1.8)
        private const int m_MAX_CHECK_DIE_FISH = 30;                                // 爆炸秒殺魚的數量

        private bool m_IsReadyToExplode;                                            // 是否進入自爆狀態
        private Vector3 m_RotateAngle;                                              // 旋轉角度

        private Coroutine m_Coroutine;                                              // 主流程協程
        private Coroutine m_PrepareExplode;                                         // 準備爆炸協程
        /// <summary>
        /// Seconds since the last counted hit, advanced in Update only during normal flight;
        /// OnHitFish sets it to -100 while a hit is handled and back to 0 afterwards.
        /// </summary>
        private float m_HitFishTime;

        private SkillSystem m_SkillSys;                                             // 技能系統
        private int m_SeatID;                                                       // 持有者座位
        private int m_MainPlayerSeatID;
        /// <summary>
        /// Flipped on every OnRayCast2D call that gets past the explode checks, so only alternate
        /// calls probe for fish.
        /// </summary>
        private bool isCheck;

        /// <summary>
        /// Fish ids counted within roughly the last 0.1 seconds; each entry is removed by a delayed
        /// call, so the same fish can be counted again later.
        /// </summary>
        List<int> HitFishIDList = new List<int>();
        Vector3 m_OriginScaleBody;
        /// <summary>
        /// True from Init until PrepareExplode; while false, Update stops advancing the hit timer.
        /// </summary>
        bool m_Bullet_enable;
        int m_HitSendCount;
        Camera m_CanvasCamera;
        Camera m_MainCamera;
        /// <summary>
        /// Scale given to every transform of the explosion effect, root included, because
        /// GetComponentsInChildren also returns the object's own transform.
        /// </summary>
        Vector3 rangeSize = new Vector3(1f, 1f, 1f);

        public override void Init(string BulletID, int iBulletType, Vector3 Direction, int SeatID, float fBulletLifeTime, float SetSpeed = 17.7f, GameObject Target = null, string SetFeatureID = "")
        {
            // Runs first so each shot uses the current table value instead of the field default.
            InintHitFishInterval();

            if (null == m_CanvasCamera)
            {   
                // Looked up by tag once and then cached; Explode needs it to place the blast on
                // the overlay canvas.
                m_CanvasCamera = GameObject.FindGameObjectWithTag("CanvasCamera").GetComponent<Camera>();
            }

            m_SeatID = SeatID;
            m_MainPlayerSeatID = ValriZo.GameClient.Instance.getGameSystem().getMainPlayerSeat();
            // The speed passed in is ignored, and the drill always uses m_SPEED.
            SetSpeed = m_SPEED;
            // 飛行時間 = 子彈存在時間 + 自爆時間 + 自爆飛行時間
            float BulletAllLifeTime = fBulletLifeTime + m_EXPLOSION_TIME + 2f;
            // Example: a lifetime of 5 gives the base 5 + 2 + 2 = 9 seconds.
            base.Init(BulletID, iBulletType, Direction, SeatID, BulletAllLifeTime, SetSpeed, Target, SetFeatureID);

            TailEffect.sortingLayerName = BodySprite.sortingLayerName;
            // One order below the body so the trail draws behind the drill.
            TailEffect.sortingOrder = BodySprite.sortingOrder - 1;

            // Captured on every Init; Explode restores this scale before hiding the body, so the
            // next Init reads the unenlarged size.
            m_OriginScaleBody = BodySprite.transform.localScale;
            BodySprite.gameObject.SetActive(true);
            m_Bullet_enable = true;
            m_IsReadyToExplode = false;
            BodySprite.transform.localRotation = Quaternion.identity;
            m_SkillSys = ValriZo.GameClient.Instance.getSkillSystem(); 
            // Starting at 0 means the first hit is counted only after a full interval of flight.
            // With an interval of 0.3, a fish touched at 0.2 seconds shows the effect but sends
            // nothing.
            m_HitFishTime = 0;
            m_Animator.SetInteger("State", 0);
            // The handle is kept, while OnDestroy stops every coroutine, including this one, so a
            // destroyed drill never reaches Explode.
            m_Coroutine = StartCoroutine(Shooting(fBulletLifeTime));
        }

        private void InintHitFishInterval()
        {
            m_HIT_FISH_INTERVAL = EntityLibrary.TableManager.GetParameterData().DrillHitFishInterval;
        }

        // 發射
        IEnumerator Shooting(float fBulletLifeTime)
        {
            m_HitSendCount = 0;

            // 鑽頭轉轉轉
            m_Animator.SetInteger("State", 0);

            // 子彈存在時間
            yield return new WaitForSeconds(fBulletLifeTime);

            // 開始自爆
            PrepareExplode();

            // 自爆時間
            yield return new WaitForSeconds(m_EXPLOSION_TIME);

            // Runs as a separate coroutine, so the polling loop starts only after both waits have
            // finished.
            StartCoroutine(CheckExplodeBounding());
        }


        // 檢查是否碰到爆炸範圍
        IEnumerator CheckExplodeBounding()
        {
            // The explosion area is a box centred on the screen centre spanning half the screen
            // size on each axis, with the drill's position converted to screen pixels.
            if (null == m_MainCamera)
                m_MainCamera = Camera.main;
            // Example: at 1920x1080 the limits are ±480 horizontally and ±270 vertically around
            // the centre.
            var explodeBoundingWidth  = Screen.width / 4f;
            var explodeBoundingHeight = Screen.height / 4f;
            var _IsArrived = false;
            var _FlyingTime = 0f;


            // 除非到達爆炸區，否則都是一直迴圈
            while (!_IsArrived)
            {
                #region 檢查是否到達爆炸區域

                // 判斷是否碰到爆炸區域
                var _ScreenPos = m_MainCamera.WorldToScreenPoint(BodySprite.transform.position) - new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
                if (_ScreenPos.x > -explodeBoundingWidth &&
                    _ScreenPos.x <  explodeBoundingWidth &&
                    _ScreenPos.y > -explodeBoundingHeight &&
                    _ScreenPos.y <  explodeBoundingHeight)
                {
                    _IsArrived = true;
                    break;
                }

                #endregion

                #region 判斷是否飛行過久

                // Counts real frame time, so the four-second cap holds whatever the frame rate.
                _FlyingTime += Time.deltaTime;
                // Explodes anyway after 4 seconds if the area is never reached.
                if(_FlyingTime > m_FLYING_MAX_TIME)
                {
                    _IsArrived = true;
                    break;
                }
                #endregion

                yield return null;
            }

            // 開始爆炸   
            Explode();
        }
        public override void FixedUpdate()
        {
            OnRayCast2D();
            // The probe runs before the base step, so it tests the position from before this
            // step's movement.
            base.FixedUpdate();
        }

        // 射線追蹤
        public void OnRayCast2D()
        {
                        
            // No hits are detected once the self-destruct phase has begun or the base has marked
            // the bullet exploded.
            if (m_IsReadyToExplode) return;

            if (m_IsExplode) return;

            // Toggling means hit detection runs only on every other FixedUpdate.
            isCheck = !isCheck;

            if (!isCheck)
                return;

            // A null result means no fish at the drill's current position.
            var _targetFish = FishMaintainer.Instance.HitDetermine(transform.position);

            if (null == _targetFish) return;

            OnHitFish(_targetFish);
        }

        // 碰到魚
        override public void OnHitFish(Fish2D _Fish)
        {
            // 重複id不計算，是隱形機率的時候也不算
            if (HitFishIDList.Contains(_Fish.sid) || FishRules.IsSpecialHide(_Fish))
                return;

            // 碰撞特效
            var _hitEffect = Instantiate(HitEffectPrefab);
            // Parented beside the bullet rather than under it, so the effect stays put when the
            // drill moves on.
            _hitEffect.transform.SetParent(transform.parent,false);
            _hitEffect.transform.position = _Fish.transform.position;
            _hitEffect.name = "DrillHit_" + _Fish.transform.parent.name;
            _hitEffect.transform.localRotation = transform.localRotation;
            //hit音效 自己跟別人有差
         
            if(m_SeatID == m_MainPlayerSeatID)
            {
                AudioManager.Instance.PlayOneShot("drill_hit", 1);
            }else
            {
                // Effect and sound play for any fish not already in the list, even inside the
                // interval. A fish that stays under the drill therefore keeps showing hit effects
                // between counted hits.
                AudioManager.Instance.PlayOneShot("drill_hit_other", 0.5f);

            }

            //還沒到打擊間隔
            if (m_HitFishTime < m_HIT_FISH_INTERVAL)
                return;

            // Blocks further counted hits while this one is handled, and the reset to 0 below
            // reopens the interval.
            m_HitFishTime = -100;
            if (null == _Fish)
            {
                Debug.LogWarning("Hit Fish2D is null return!");
                return;
            }

            var _fishID = 0;
            _fishID = _Fish.sid;
            // Recorded only for counted hits, which keeps the same fish from being counted twice
            // on back-to-back checks.
            HitFishIDList.Add(_fishID);
            //名字有重複所以清掉
            DOVirtual.DelayedCall(0.1f,delegate()
            {
                // The final argument makes the delay run on unscaled time.
                HitFishIDList.Remove(_fishID);
            },true);

            //只有自己要送
            if (m_SeatID == m_MainPlayerSeatID)
            {
                m_HitSendCount++;
                // Other seats' drills only show effects, so each hit is sent once, by the owner's
                // client.
                m_SkillSys.SendHit(ESkillType.Drill, _fishID, string.Empty);
            }

            // 重置累加時間
            m_HitFishTime = 0f;
        }
        // 自爆
        public void PrepareExplode()
        {
            m_Animator.SetInteger("State",1);
            m_IsReadyToExplode = true;
            // Clearing this stops the hit timer in Update, and the ready flag makes OnRayCast2D
            // skip detection.
            m_Bullet_enable = false;
            // Enlarges the body while it spins; Explode restores the original scale.
            BodySprite.transform.localScale *= 1.5f;

            if (m_SeatID == m_MainPlayerSeatID)
            {
                // Explode stops this sound by the same name, so the name here and there must match
                // for each seat.
                AudioManager.Instance.PlaySound("drill_uncon", true, 1);
            }
            else
            {
                AudioManager.Instance.PlaySound("drill_uncon_other", true, 0.5f);

            }
            // Cuts the speed to 60% for the self-destruct phase.
            Speed *=0.6f;
        }

        IEnumerator SetSpeedDown()
        {
            // Each step removes 15, one second apart, for a total reduction of 45.
            Speed -= 15;
            yield return new WaitForSeconds(1f);

            Speed -= 15;
            yield return new WaitForSeconds(1f);

            Speed -= 15;
        }

        // 爆炸
        public override void Explode()
        {
            BodySprite.transform.localRotation = Quaternion.identity;
            BodySprite.transform.localScale = m_OriginScaleBody;
            // Hidden right after the reset, so the pooled object keeps a clean body transform for
            // the next Init.
            BodySprite.gameObject.SetActive(false);

            // The seat-dependent sound below is kept in step with PrepareExplode: the matching
            // loop name is stopped before the bomb sound plays.
            base.Explode();
            if (m_SeatID == m_MainPlayerSeatID)
            {
                AudioManager.Instance.StopSound("drill_uncon");
                AudioManager.Instance.PlayOneShot("drill_bomb", 1);
            }else
            {
                AudioManager.Instance.StopSound("drill_uncon_other");
                AudioManager.Instance.PlayOneShot("drill_bomb_other", 0.5f);

            }
            // The list is cleared before the spawn callback and again after sending, so no ids
            // carry over to the next shot.
            m_FishID.Clear();
            // The spawn completes through a callback, so the fish query, the send and the despawn
            // all happen inside it, after the effect exists.
            SourceManager.Instance.SpawnEffect("BombCrab_Exp", delegate (GameObject _BombCrabExp)
            {
                if (null != _BombCrabExp)
                {
                    Transform[] e = _BombCrabExp.GetComponentsInChildren<Transform>();
                    for (int i = 0; i < e.Length; i++)
                    {
                        e[i].localScale = rangeSize;
                    }

                    // Moved onto the CanvasText object, with the world position converted to
                    // overlay space through the cached canvas camera.
                    _BombCrabExp.transform.SetParent(GameObject.Find("CanvasText").transform);
                    _BombCrabExp.transform.position = transform.position.WorldToOverlayPosition(m_CanvasCamera); ;
                    // The effect is destroyed on its own after 3 seconds, independent of the
                    // bullet's despawn.
                    Destroy(_BombCrabExp, 3f);

                    // At most 30 fish are collected within the radius around the drill's position.
                    m_FishID = FishMaintainer.Instance.GetRangeAttackableID(transform.position, m_EXPLOSION_RADIUS, m_MAX_CHECK_DIE_FISH, true);

                    if (m_SeatID == m_MainPlayerSeatID)
                    {
                        // Only the owner reports the kill list, so each explosion is sent once.
                        m_SkillSys.SendExplosion(ESkillType.Drill, m_FishID.ToArray());
                    }
                    m_FishID.Clear();

                    if (m_SeatID == m_MainPlayerSeatID)
                    {
                        if (null == m_MainCamera)
                            m_MainCamera = Camera.main;
                        // One-second shake of 30 units on x and y with vibrato 25; on completion
                        // the camera's x and y are reset.
                        m_MainCamera
                            .DOShakePosition(1, new Vector3(30, 30, 0), 25, 90)
                            .SetEase(Ease.OutExpo)
                            .OnComplete(UnityExtensionMethods.ResetMainCameraPositionXY);
                    }

                    //只有一根秒下來每幀播放秒殺動畫    
                    DOVirtual.DelayedCall(1f, delegate ()
                    {
                        // Returns the bullet to the pool one second after the explosion, leaving
                        // time for the kill animations.
                        Finished();
                    }, true);
                }
                else
                {
                    Debug.LogError("[MultiBombCrab] BombCrabExp is NULL!!!!!!!!!");
                }
            });
        }

        // 飛行結束
        override public void Finished()
        {
            //回池子
            Despawn();
        }

        private void Update()
        {
            // 自爆狀態時旋轉
            if (m_IsReadyToExplode)
            {
                // Adds 5 degrees per frame, so the spin speed depends on frame rate.
                m_RotateAngle += new Vector3(0f, 0f, 5f);
                // The angle carries over between frames, so the body keeps turning from where it
                // stopped.
                BodySprite.transform.localRotation = Quaternion.Euler(m_RotateAngle);
            }
            else if(m_Bullet_enable)
            {
                // The hit interval timer runs only during normal flight.
                m_HitFishTime += Time.deltaTime;
            }
        }

        private void OnDestroy()
        {
            // Stops Shooting and CheckExplodeBounding, so a destroyed object never goes on to call
            // PrepareExplode or Explode.
            StopAllCoroutines();
        }


        public override void OnHitBorder()
        {
            // The base handling runs first, and then the owner's camera gets a short shake.
            base.OnHitBorder();
            
            if(m_SeatID == m_MainPlayerSeatID)
            {
                if (null == m_MainCamera)
                    m_MainCamera = Camera.main;
                // A quarter-second vertical shake of 10 units, using the fish cap constant of 30
                // as the vibrato.
                m_MainCamera
                    .DOShakePosition(0.25f, new Vector3(0, 10, 0), m_MAX_CHECK_DIE_FISH, 90)
                    .SetEase(Ease.OutExpo)
                    .OnComplete(UnityExtensionMethods.ResetMainCameraPositionXY);
            }
            
        }

    } 
}
