/*
 * Runs the chain-drill skill bullet, which flies at a set speed, strikes fish repeatedly on
 * contact and can blow up over an area. Init resets the visuals, forces the speed and starts
 * Shooting. After the given life time, Shooting fades the drill with PrepareDisappear and calls
 * Finished two seconds later. While the drill flies, OnRayCast2D feeds contacts to OnHitFish,
 * which shows an impact on each new contact but sends a skill hit only once m_HitFishTime, counted
 * up in Update, reaches the table interval. Explode spawns the blast effect; once the effect
 * exists, it collects fish in range, sends them for the local player and finishes the bullet a
 * second later.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using ValriZo;

using DG.Tweening;
using EntityLibrary;

using UnitySteer2D.Behaviors;

using UnityEngine;

using Random = UnityEngine.Random;

/// <summary>
/// 連錘子彈
/// </summary>
namespace JallaNia
{
    public class BulletSerialDrill : BulletModel
    {
        [SerializeField]
        private float m_fDisappearTime = 1f; //消失總時間(秒)

        private string m_sBulletID = string.Empty;

        public Animator m_MainAnimator;
        public SpriteRenderer BodySprite;
        public SpriteRenderer EletricSprite;
        public GameObject HitEffectPrefab;
        public TrailRenderer TailEffect;

        private Vector3 rangeSize = new Vector3(1f, 1f, 1f);

        /// <summary>
        /// Minimum seconds between sent hits; Init replaces the 0.3 default with
        /// DrillHitFishInterval from the parameter table.
        /// </summary>
        private float m_HIT_FISH_INTERVAL = 0.3f; //擊魚時間(秒)
        private float m_HitFishTime = 0f;
        private bool m_IsReadyToDisappear = false;
        private Vector3 m_RotateAngle;
        private Vector3 m_OriginScaleBody; //子彈縮放動畫原本大小

        private const float m_SPEED = 26.5f; //子彈飛行速度
        /// <summary>
        /// Used as the gap between fade and Finished in Shooting, and added twice as padding to the
        /// base lifetime.
        /// </summary>
        private const float m_DISAPEAR_TIME = 2f;
        private const float m_FLYING_MAX_TIME = 4f; //子彈飛行最長時間
        /// <summary>
        /// Explode passes this radius and the fish cap below to GetRangeAttackableID.
        /// </summary>
        private const float m_EXPLOSION_RADIUS = 472.8f; //爆破範圍.
        private const int m_MAX_CHECK_DIE_FISH = 30; //爆破最多打死魚.
       
		/// <summary>
		/// Ids of fish struck within the last 0.1 s; OnHitFish ignores repeat contacts with them.
		/// </summary>
		List<int> HitFishIDList = new List<int>();
		Coroutine m_Coroutine;
		Coroutine m_PrepareExplode;
		SkillSystem m_SkillSys;
		int m_SeatID;
		int m_MainPlayerSeatID;
		bool isCheck;
		/// <summary>
		/// While true, Update advances m_HitFishTime; PrepareDisappear clears it.
		/// </summary>
		bool m_Bullet_enable = false;
		int m_HitSendCount;
		Camera m_CanvasCamera;
		Camera m_MainCamera;

		/// <summary>
		/// BulletContrller初始化後所執行動作.
		/// </summary>
		/// <param name="BulletID">Bullet的ID.</param>
		/// <param name="Direction">子彈運動方向.</param>
		/// <param name="SetSpeed">子彈位移速度.</param>
		/// <param name="fBulletLifeTime">子彈生命時間(飛多久).</param>
		/// <param name="Target">子彈鎖定目標.</param>
		/// <param name="SetFeatureID">子彈特徵id, default is BulletID's value string.</param>
		public override void Init(string BulletID, int iBulletType, Vector3 Direction,int SeatID, float fBulletLifeTime, float SetSpeed = 17.7f, 
			GameObject Target = null, string SetFeatureID = "")
		{
            InintHitFishInterval();
			transform.localScale = new Vector2(0.6f, 0.6f);
			EletricSprite.SetAlpha(1);
			BodySprite.SetAlpha(1);
			TailEffect.enabled = true;

            if (m_CanvasCamera == null)
                m_CanvasCamera = GameObject.FindGameObjectWithTag("CanvasCamera").GetComponent<Camera>();
			m_sBulletID = BulletID;
			m_SeatID = SeatID;
            m_MainPlayerSeatID = GameClient.Instance.getGameSystem().getMainPlayerSeat();

            // The caller's speed is ignored; the drill flies at 26.5.
            SetSpeed = m_SPEED;

            // Two 2 s pads are added, so 5 s becomes 9 s, which outlasts Shooting's own 5 + 2 s
            // path to Finished.
            float lifeTime = fBulletLifeTime + m_DISAPEAR_TIME + m_DISAPEAR_TIME;
            base.Init(BulletID, iBulletType, Direction, SeatID, lifeTime, SetSpeed, Target, SetFeatureID);

            TailEffect.sortingLayerName = BodySprite.sortingLayerName;
            // One order below the body so the trail draws behind it.
            TailEffect.sortingOrder = BodySprite.sortingOrder - 1;

			// Saved so Explode can restore the body scale before hiding it.
			m_OriginScaleBody = BodySprite.transform.localScale;
			BodySprite.gameObject.SetActive(true);
			m_Bullet_enable = true;

			m_IsReadyToDisappear = false;
			BodySprite.transform.localRotation = Quaternion.identity;
			m_SkillSys = GameClient.Instance.getSkillSystem();
			m_HitFishTime = 0f;
			m_Animator.SetInteger("State", 0);

			m_Coroutine = StartCoroutine(Shooting(fBulletLifeTime));
		}

        private void InintHitFishInterval()
            =>m_HIT_FISH_INTERVAL = TableManager.GetParameterData().DrillHitFishInterval;

        IEnumerator Shooting(float fBulletLifeTime)
        {
            m_HitSendCount = 0;
            m_Animator.SetInteger("State", 0);

            // Detection and hits continue for the full life time; only then does the fade start
            // and block OnRayCast2D.
            yield return new WaitForSeconds(fBulletLifeTime);

            PrepareDisappear();
            yield return new WaitForSeconds(m_DISAPEAR_TIME);

            Finished();
        }
		IEnumerator CheckExplodeBounding()
        {
			// The arrival box is a quarter of the screen size on each side of the screen centre,
			// with the drill's position converted to screen pixels. A 1920-pixel width gives ±480.
			if (m_MainCamera == null)
				m_MainCamera = Camera.main;
			float explodeBoundingWidth = Screen.width / 4f;   // 引爆範圍
			float explodeBoundingHeight = Screen.height / 4f; // 引爆範圍
			bool _IsArrived = false;
			float _FlyingTime = 0f;
            while (_IsArrived == false)
            {

                // Converted to screen pixels and shifted so the screen centre is the origin.
                Vector3 _ScreenPos = m_MainCamera.WorldToScreenPoint(BodySprite.transform.position) - new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
                if (_ScreenPos.x > -explodeBoundingWidth &&
                    _ScreenPos.x < explodeBoundingWidth &&
                    _ScreenPos.y > -explodeBoundingWidth &&
                    _ScreenPos.y < explodeBoundingWidth)
                {
                    _IsArrived = true;
                    break;
                }

                _FlyingTime += Time.deltaTime;
                // Stops waiting after 4 s of flight and explodes wherever the drill is.
                if (_FlyingTime > m_FLYING_MAX_TIME)
                {
                    _IsArrived = true;
                    break;
                }

                yield return null;
            }
            Explode();
        }
        /// <summary>
        /// 子彈呼叫方法
        /// 設子彈移動方向
        /// </summary>
        public override void FixedUpdate()
        {
            OnRayCast2D();
            base.FixedUpdate();
        }
        public void OnRayCast2D()
        {
            if (m_IsReadyToDisappear || m_IsExplode)
            {
                return; //準備消失或是已經爆炸就不執行這一幀.
            }

            // Alternates, so the fish lookup runs every second fixed step.
            isCheck = !isCheck;
            if (!isCheck)
            {
                return;
            }

            Fish2D fish = FishMaintainer.Instance.HitDetermine(transform.position);
            if (fish == null)
            {
                return;
            }

            OnHitFish(fish);
        }
        /// <summary>
        /// 實作擊中魚.
        /// </summary>
        /// <param name="_Fish">擊中的魚.</param>
		public override void OnHitFish(Fish2D _Fish)
		{
			// A fish struck less than 0.1 s ago, or one FishRules marks as specially hidden,
			// produces no effect, sound or hit.
			if (HitFishIDList.Contains(_Fish.sid) || FishRules.IsSpecialHide(_Fish))
				return;

            // The impact effect and sound play on each accepted contact, even when the interval
            // check below then stops the hit from being sent.
            GameObject DrillHiteffect = Instantiate(HitEffectPrefab); //撞擊魚特效
            DrillHiteffect.transform.SetParent(transform.parent, false);
            DrillHiteffect.transform.position = _Fish.transform.position;
            DrillHiteffect.name = "DrillHit_" + _Fish.transform.parent.name;
            DrillHiteffect.transform.localRotation = transform.localRotation;

            if (m_SeatID == m_MainPlayerSeatID)
                AudioManager.Instance.PlayOneShot("drill_hit", 1f);
            else
                AudioManager.Instance.PlayOneShot("drill_hit_other", 0.5f);

            if (m_HitFishTime < m_HIT_FISH_INTERVAL)//m_HIT_FISH_INTERVAL 擊魚時間間隔
            { 
				return;
			}
            // Pushes the timer far below the interval while the hit is handled; it is set back to
            // 0 at the end, so the next send waits a full interval, e.g. 0.3 s of Update time.
            m_HitFishTime = -100f;

			if (_Fish == null) {
				Debug.LogWarning("Hit Fish2D is null return!");
				return;
			}

			int FishID = 0;
			FishID = _Fish.sid;

			HitFishIDList.Add(FishID);
			// Removes the id after 0.1 s, ignoring time scale, so the same fish can be struck
			// again.
			DOVirtual.DelayedCall(0.1f, () =>
			{
				HitFishIDList.Remove(FishID);

			}, true);

			// Only the local player's bullet sends hits, counting them in m_HitSendCount, which
			// Shooting resets.
			if (m_SeatID == m_MainPlayerSeatID)
			{
				m_HitSendCount++;
				m_SkillSys.SendHit(ESkillType.SerialDrill, FishID, m_sBulletID);
			}
			m_HitFishTime = 0f;
		}
        /// <summary>
        /// 讓子彈準備消失(消失動畫)
        /// </summary>
        public void PrepareDisappear()
        {
            // Stops further detection and freezes the hit timer before the fade begins.
            m_IsReadyToDisappear = true;
            m_Bullet_enable = false;

			EletricSprite.DOFade(0f, m_fDisappearTime);
            // The trail is switched off only when the body fade completes, m_fDisappearTime
            // seconds later.
            BodySprite.DOFade(0f, m_fDisappearTime).OnComplete(delegate
            {
                TailEffect.enabled = false;
            });
        }
        IEnumerator SetSpeedDown()
        {
            // Lowers Speed by 15 three times, one second apart, 45 in all.
            Speed -= 15f;
            yield return new WaitForSeconds(1f);
            Speed -= 15f;
            yield return new WaitForSeconds(1f);
            Speed -= 15f;
        }
        /// <summary>
        /// 實作BulletModel的Explode function.
        /// </summary>
        public override void Explode()
        {
			// Restores the body's rotation and saved scale before hiding it, so the next Init
			// starts from the original look.
			BodySprite.transform.localRotation = Quaternion.identity;
			BodySprite.transform.localScale = m_OriginScaleBody;
			BodySprite.gameObject.SetActive(false);

			base.Explode();

            if (m_SeatID == m_MainPlayerSeatID)
            {
                AudioManager.Instance.StopSound("drill_uncon");
                AudioManager.Instance.PlayOneShot("drill_bomb", 1f);
            }
            else
            {
                AudioManager.Instance.StopSound("drill_uncon_other");
                AudioManager.Instance.PlayOneShot("drill_bomb_other", 0.5f);
            }

            m_FishID.Clear();


			// The effect arrives through a callback; the blast query, the sends and Finished run
			// only if it is non-null.
			SourceManager.Instance.SpawnEffect("BombCrab_Exp", (_BombCrabExp) =>
			{
				if (_BombCrabExp != null)
				{
					Transform[] ts = _BombCrabExp.GetComponentsInChildren<Transform>();
					foreach (Transform t in ts)
					{
						// GetComponentsInChildren includes the root, so every transform in the
						// effect is set to rangeSize (1,1,1).
						t.localScale = rangeSize;
					}
					_BombCrabExp.transform.SetParent(GameObject.Find("CanvasText").transform);
					// Converts the drill's world position onto the overlay canvas with the camera
					// found in Init.
					_BombCrabExp.transform.position = transform.position.WorldToOverlayPosition(m_CanvasCamera);
					Destroy(_BombCrabExp, 3f);

					//爆破範圍的魚確認是否死亡
					m_FishID = FishMaintainer.Instance.GetRangeAttackableID(transform.position, m_EXPLOSION_RADIUS, m_MAX_CHECK_DIE_FISH,true);

					if (m_SeatID == m_MainPlayerSeatID)
					{
						m_SkillSys.SendExplosion(ESkillType.SerialDrill, m_FishID.ToArray());
					}
					m_FishID.Clear();
					if (m_SeatID == m_MainPlayerSeatID)
					{
						if (m_MainCamera == null)
							m_MainCamera = Camera.main;

						// Shakes for 1 s with strength 30 on x and y, 25 vibrato and 90
						// randomness, then resets the camera's x and y.
						m_MainCamera.DOShakePosition(1, new Vector3(30, 30, 0), 25, 90, false).
							SetEase(Ease.OutExpo).
							OnComplete(UnityExtensionMethods.ResetMainCameraPositionXY);
					}

					// Finishing is delayed 1 s, ignoring time scale.
					DOVirtual.DelayedCall(1f, () =>
					{
						Finished();
					}, true);
				}

			});
		}
  
        /// <summary>
		/// implement BulletModel OnDespawn function.
		/// </summary>
		public override void Finished()
		{
       
            // Only Despawn runs here; the base Finished is not called.
            Despawn();
        }

        private void Update()
        {
            if (m_Bullet_enable)
            {
                // Seconds since the last sent hit; OnHitFish compares this with
                // m_HIT_FISH_INTERVAL.
                m_HitFishTime += Time.deltaTime;
            }
        }

        private void OnDestroy()
        {
            // Stops Shooting and any other running coroutine when the object is destroyed.
            StopAllCoroutines();
        }

        /// <summary>
        /// 用來出發撞到邊界時的動作.
        /// </summary>
        public override void OnHitBorder()
        {
            base.OnHitBorder();
        }
    }
}
