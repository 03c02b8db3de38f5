/*
 * Steers a lock-on thunder ball along a curved path to its target fish. Init picks a random side,
 * a dominant axis from the gun-to-target offset and a slow start speed. It then enables
 * FixedUpdate, which replaces the base step with OnRayCast2D followed by Move. Move recovers the
 * straight-line position by removing the last step's sideways offset, measures progress from the
 * gun along the dominant axis, speeds up past 35% and adds a sine-shaped offset that is zero at
 * both ends. OnRayCast2D explodes the ball within 60 units of the target's last known position and
 * stops all later steps.
 */
using System;

using ValriZo;

using DG.Tweening;

using UnitySteer2D.Behaviors;

using UnityEngine;


namespace JallaNia
{
    public class BulletThunderBall : BulletModel
    {
        WeaponManager m_WeaponManager;
        int m_iExplosionType;
        int m_SeatID;
        int m_Mask;
        float m_NetSize = 1.15f;
		private float m_fBaseTime = 0.02f;
        bool isLock;
        /// <summary>
        /// Invoked after a locked hit on a fish; set from Init's responder.
        /// </summary>
        private Action KillFishResponder;
        /// <summary>
        /// Last seen target position; Move keeps heading toward it after the target goes inactive.
        /// </summary>
        private Vector3 TargetLastPos;
       
        private Tween MoveBallTweenX;
        private Tween MoveBallTweenY;
        [SerializeField]
		private float m_fStartSpeed = 6f;
        [SerializeField]
        private float m_fMoveYRadian = 200f;
        [SerializeField]
        private float m_fSpeedUPPercent = 0.35f; //35%
        [SerializeField]
        private float m_fSpeedUPSpeed = 50f;
       
		private float m_fDisFishToGun, m_fDisBallToGun, m_fDisPercent, m_fAddMoveY,dis;

        /// <summary>
        /// +1 or -1, the side the arc bends to.
        /// </summary>
        private int m_irandomAddMoveDirection;
        /// <summary>
        /// 1 when progress is measured along x and the arc bends in y; 0 for the reverse.
        /// </summary>
        private int m_iTurnByXOrY;

        /// <summary>
        /// Set at the end of Init and cleared after impact, so FixedUpdate does nothing before
        /// setup or after the hit.
        /// </summary>
        private bool m_bIsInit;
        
        private Vector3
        AddMove,
        BallPosBeforeAddMove,
        BallPosAfterAddMove;

        private void Awake()
        {
            if (m_WeaponManager == null)
                m_WeaponManager = WeaponManager.Instance;
        }

        /// <summary>
        /// BulletContrller初始化後所執行動作.
        /// </summary>
        /// <param name="BulletID">Bullet的ID.</param>
        /// <param name="Direction">子彈運動方向.</param>
        /// <param name="SetSpeed">子彈位移速度.</param>
        /// <param name="fBulletLifeTime">子彈生命時間(飛多久).</param>
		/// <param name="Target">指定子彈的鎖定目標</param>
		public override void Init(string BulletID, int BulletIndex, Vector3 Direction,int SeatID, float fBulletLifeTime,
            Action responder,float SetSpeed = 17.7f, GameObject Target = null, string SetFeatureID = "")
		{

            // A LockTarget already held and active also counts as locked, even without Target.
            if (Target != null || (LockTarget != null && LockTarget.gameObject.activeInHierarchy))
            {
                isLock = true;
            }
            else
            {
                // Unlocked balls never hit, since OnRayCast2D checks only locked ones.
                isLock = false;
                Debug.LogError("ThunderBall Target is null ");
            }

            if (AudioManager.Instance != null)
            {
               AudioManager.Instance.PlayOneShot("ThunderBall_Shoot", 1f);
            }

            int rnd = UnityEngine.Random.Range(0, 2);
            // Integer Range(0, 2) gives 0 or 1, mapped to +1 and -1 for an even split.
            m_irandomAddMoveDirection = rnd < 1 ? 1 : -1;
            KillFishResponder = responder;
            Fish2D TmpFish = Target != null ? Target.GetComponentInParent<Fish2D>() : null;
            // The caller's speed is replaced by the slow start speed.
            SetSpeed = m_fStartSpeed;
            if (TmpFish)
            {
                // Stops the target fish through FlashSharkMovingStop before the ball starts.
                TmpFish.FlashSharkMovingStop();
            }
            base.Init(BulletID, BulletIndex, Direction, SeatID, fBulletLifeTime, SetSpeed, Target, SetFeatureID);
            if (LockTarget != null)
                TargetLastPos = LockTarget.transform.position;
            m_Mask = LayerMask.GetMask("FISH_ZORDER");
            m_SeatID = SeatID;
            // Needs LockTarget from base.Init; with none, m_iTurnByXOrY keeps its previous value.
            CheckAddMoveDirection();
            m_iExplosionType = BulletIndex;
            // Offset bookkeeping starts at the spawn point with no offset applied.
            BallPosBeforeAddMove = transform.position;
            AddMove = Vector3.zero;

            m_bIsInit = true;
        }
        /// <summary>
        /// 實作BulletModel的Explode function.
        /// </summary>
        public override void Explode()
        {
            base.Explode();
            m_FishID.Clear();
        }

        /// <summary>
        /// 實作擊中魚.
        /// </summary>
        /// <param name="Coll">擊中魚的Collider.</param>
        public override void OnHitFish(Collider2D Coll)
        {
            // IDs is a base list; while it is empty, no fish ids are gathered, even for the local
            // player.
            if (m_iSeatID == ValriZo.GameClient.Instance.getGameSystem().getMainPlayerSeat() && IDs.Count>0)
            {
                //抓有打中魚sid
                m_FishID = FishMaintainer.Instance.GetHitFishsID(new Vector3(transform.position.x, transform.position.y, 0), ValriZo.Global.Instance.HIT_RANGE);


                if (m_FishID.Count <= 0)
                {
                    Fish2D TmpFish = Coll.GetComponentInParent<Fish2D>();
                    int FishID = 0;
                    FishID = TmpFish.sid;
                    if (!m_FishID.Contains(FishID))
                    {
                        m_FishID.Add(FishID);
                    }
                }

            }
            if (GameClient.Instance.getGameSystem().getPlayer(m_SeatID) != null)
            {
                // Above a 100000 bet the net is 0.83; otherwise, or with no player, it is 0.68.
                m_NetSize = GameClient.Instance.getGameSystem().getPlayer(m_SeatID).bet_value > 100000 ? 0.83f : 0.68f;
            }
            else
            {
                m_NetSize = 0.68f;
            }
            //魚爆炸 & 子彈爆炸.(特效)
            m_BulletEffectHandler.CreateEffect(m_iExplosionType, this.gameObject, m_NetSize, 0);

            //執行爆炸function.
            Explode();
            Finished();
        }

        public override void OnHitFish(Fish2D Fish)
        {
            if (m_iSeatID == ValriZo.GameClient.Instance.getGameSystem().getMainPlayerSeat()&& IDs.Count > 0)
            {
                //抓有打中魚sid
                m_FishID = FishMaintainer.Instance.GetHitFishsID(new Vector3(transform.position.x, transform.position.y, 0), ValriZo.Global.Instance.HIT_RANGE);

                // If the fish actually hit is missing from the range result, only that fish is
                // reported.
                if (!m_FishID.Contains(Fish.sid))
                {
                    m_FishID.Clear();
                    m_FishID.Add(Fish.sid);
                }

                if (m_FishID.Count <= 0)
                {
                    int FishID = Fish.sid;
                    if (!m_FishID.Contains(FishID))
                    {
                        m_FishID.Add(FishID);
                    }
                }

            }
            if (GameClient.Instance.getGameSystem().getPlayer(m_SeatID) != null)
            {
                m_NetSize = GameClient.Instance.getGameSystem().getPlayer(m_SeatID).bet_value > 100000 ? 0.83f : 0.68f;
            }
            else
            {
                m_NetSize = 0.68f;
            }
            //魚爆炸 & 子彈爆炸.(特效)
            m_BulletEffectHandler.CreateEffect(m_iExplosionType, this.gameObject, m_NetSize, 0);

            //執行爆炸function.
            Explode();
            Finished();
        }
   
        public override void FixedUpdate()
        {
            // The base FixedUpdate is not called; all movement comes from Move.
            if (m_bIsInit)
            {
                OnRayCast2D();
                Move();
            }
       
        }

        public override void Move()
        {
           
            // While the target is active, its position is tracked and the direction corrected;
            // once it is inactive, the lock is dropped and the ball keeps heading for
            // TargetLastPos.
            if(LockTarget!=null && LockTarget.gameObject.activeInHierarchy)
            {
                TargetLastPos = LockTarget.transform.position;
                CorrectDirectionToTarget();
            }
            else
            {
                LockTarget = null;
            }
            

            // Removes the last step's sideways offset to recover the straight-line position.
            BallPosBeforeAddMove = transform.position - AddMove;

            if (m_iTurnByXOrY == 1)
            {
				m_fDisFishToGun = Mathf.Abs(TargetLastPos.x - m_WeaponManager.GetBulletRespawns(m_SeatID).transform.position.x); 
				m_fDisBallToGun = Mathf.Abs(transform.position.x - m_WeaponManager.GetBulletRespawns(m_SeatID).transform.position.x);
                // Progress from gun to target along x: with the gun at x 0, the target at 400 and
                // the ball at 140, this gives 0.35, which triggers the speed-up.
                m_fDisPercent = m_fDisBallToGun / m_fDisFishToGun;

                if (m_fDisPercent >= m_fSpeedUPPercent)
                    this.Speed = m_fSpeedUPSpeed;
                m_fAddMoveY = m_fDisPercent * Mathf.PI;
				// Sideways offset is sin(progress·π)·200: 0 at the gun, the full 200 at halfway
				// and back to 0 at the target, with the sign chosen in Init.
				AddMove = new Vector3(0, Mathf.Sin(m_fAddMoveY) * m_fMoveYRadian * m_irandomAddMoveDirection, 0);
            }
            else
            {
				m_fDisFishToGun = Mathf.Abs(TargetLastPos.y - m_WeaponManager.GetBulletRespawns(m_SeatID).transform.position.y); 
				m_fDisBallToGun = Mathf.Abs(transform.position.y - m_WeaponManager.GetBulletRespawns(m_SeatID).transform.position.y);
                m_fDisPercent = m_fDisBallToGun / m_fDisFishToGun;

                if (m_fDisPercent >= m_fSpeedUPPercent)
                    this.Speed = m_fSpeedUPSpeed;
                m_fAddMoveY = m_fDisPercent * Mathf.PI;
				AddMove = new Vector3(Mathf.Sin(m_fAddMoveY) * m_fMoveYRadian * m_irandomAddMoveDirection, 0, 0);
            }
            BallPosAfterAddMove = BallPosBeforeAddMove + AddMove;
            // fixedDeltaTime / 0.02 scales the step, so a 0.02 s fixed step moves Speed units: 6,
            // then 50 after the speed-up.
            transform.localPosition = BallPosAfterAddMove + m_MoveDirection * Speed * Time.fixedDeltaTime / m_fBaseTime;
        }

		public void OnRayCast2D()
		{
            // Impact is checked against the last known target position, not the live fish.
            if (isLock == true)
            {
                dis = Vector2.Distance(TargetLastPos, transform.position);
                // Within 60 units the ball hits. With m_Fish2D, the fish takes the hit and the
                // responder is told; without it, the effect and explosion run with no fish.
                if (dis <= 60)
                {
                    if (m_Fish2D)
                    {
                        m_Fish2D.HitPostion(m_MoveDirection);
                        m_Fish2D.Hit(m_iSeatID);
                        OnHitFish(m_Fish2D);
						if (KillFishResponder != null)
							KillFishResponder.Invoke();
					}
					else
					{
                        Debug.LogError("BulletThunderBall m_Fish2D is Null");
						if (GameClient.Instance.getGameSystem().getPlayer(m_SeatID) != null)
						{
							m_NetSize = GameClient.Instance.getGameSystem().getPlayer(m_SeatID).bet_value > 100000 ? 0.83f : 0.68f;
						}
						else
						{
							m_NetSize = 0.68f;
						}
			            //魚爆炸 & 子彈爆炸.(特效)
			            m_BulletEffectHandler.CreateEffect(m_iExplosionType, this.gameObject, m_NetSize, 0);

			            //執行爆炸function.
			            Explode();
			            Finished();
					}
					MoveBallTweenX.Kill();
					MoveBallTweenY.Kill();
                    if (AudioManager.Instance != null)
                    {
                        AudioManager.Instance.PlayOneShot("ThunderBall_Bomb", 1f);
                    }

                    // Clearing m_bIsInit stops FixedUpdate, so the hit happens once and the ball
                    // stops moving.
                    m_bIsInit = false;
                }
				return;
            }
		    
        }

        private void CheckAddMoveDirection()
        {
            if (LockTarget == null)
                return;
            float dis1 = Mathf.Abs(LockTarget.transform.position.x - m_WeaponManager.GetBulletRespawns(m_SeatID).transform.position.x);
            float dis2 = Mathf.Abs(LockTarget.transform.position.y - m_WeaponManager.GetBulletRespawns(m_SeatID).transform.position.y);

            // Picks the axis with the larger gun-to-target distance, with ties going to x; 300
            // across and 100 up gives 1.
            m_iTurnByXOrY = dis1 < dis2 ? 0 : 1;

        }
    }
}
