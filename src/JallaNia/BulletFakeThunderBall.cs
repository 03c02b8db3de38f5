/*
 * Drives a homing ball that flies from a seat's gun toward a target along a sine-shaped sideways
 * bulge, speeds up partway, and bursts with a net effect once near the target or on a fish hit.
 * Init picks a random bulge side and, through CheckAddMoveDirection, the axis along which progress
 * is measured. FixedUpdate then runs OnRayCast2D before Move on each physics step until m_bIsInit
 * is cleared. Move keeps the straight-line path and the sideways offset apart through AddMove, so
 * the offset is replaced on each step rather than added up.
 */
using UnityEngine;
using PathologicalGames;
using UnitySteer2D.Behaviors;
using ValriZo;
using DG.Tweening;
using EntityLibrary;

namespace JallaNia
{
    public class BulletFakeThunderBall : BulletModel
    {
        private float m_NetSize = 1.15f;

        /// <summary>
        /// Reference step length: Move scales each step by fixedDeltaTime / 0.02, so at a 0.01 s
        /// fixed step the ball moves half of Speed per call.
        /// </summary>
        private float m_fBaseTime = 0.02f;

        [SerializeField]
        private float m_fStartSpeed = 15.0f;

        /// <summary>
        /// Peak size of the sideways offset, reached halfway along the path; with 1.0 the ball
        /// strays at most one unit off the straight line.
        /// </summary>
        [SerializeField]
        private float m_fMoveYRadian = 1.0f;

        /// <summary>
        /// Fraction of the gun-to-target distance after which Speed switches to m_fSpeedUPSpeed.
        /// With 0.3 and a target 10 units away on the progress axis, the switch happens 3 units out
        /// and is not undone during the flight.
        /// </summary>
        [SerializeField]
        private float m_fSpeedUPPercent = 0.3f;

        [SerializeField]
        private float m_fSpeedUPSpeed = 20f;

        private float ShackLv = 8f;

        private WeaponManager m_WeaponManager;
        private int m_iExplosionType;
        private int m_SeatID;
        private int m_Mask;

        private bool isLock;

        private System.Action KillFishResponder;
        /// <summary>
        /// Point the ball steers to and measures progress against; it is refreshed on each step
        /// while the target stays valid and frozen once the target is lost.
        /// </summary>
        private Vector3 TargetLastPos;
        private Tween MoveBallTweenX;
        private Tween MoveBallTweenY;
        float m_fDisFishToGun;
        float m_fDisBallToGun;
        float m_fDisPercent;
        float m_fAddMoveY;
        float dis;

        int m_irandomAddMoveDirection;

        /// <summary>
        /// Gates FixedUpdate: it is set at the end of Init and cleared after a proximity burst, so
        /// a pooled ball stays idle until its next Init.
        /// </summary>
        bool m_bIsInit;

        /// <summary>
        /// Offset applied on the previous step; Move subtracts it from the current position to
        /// recover the straight-line position.
        /// </summary>
        Vector3 AddMove;
        Vector3 BallPosBeforeAddMove;
        Vector3 BallPosAfterAddMove;
        /// <summary>
        /// 1 means progress is measured along x and the offset goes on y; 0 means the reverse.
        /// </summary>
        int m_iTurnByXOrY;
        Camera m_MainCamera;
        static TweenCallback cur;
        void Awake()
        {
            if (m_WeaponManager == null)
            {
                m_WeaponManager = WeaponManager.Instance;
            }
        }
        public override void Init(string BulletID, int BulletIndex, Vector3 Direction, int SeatID, float fBulletLifeTime, float SetSpeed = 17.7f, GameObject Target = null, string SetFeatureID = "")
        {
            // The else branch only logs; without a target the ball still initialises and flies
            // unlocked.
            if (Target != null || (LockTarget != null && LockTarget.gameObject.activeInHierarchy))
            {
                isLock = true;
            }
            else
            {
                isLock = false;
                Debug.LogError("FakeThunderBall Target is null ");
            }
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.PlayOneShot("ThunderBall_Shoot", 1);
            }
            // The int overload of Random.Range excludes its upper bound, so this yields 0 or 1,
            // which map to +1 and -1 for an even chance of either side.
            int _iRandomDirection = Random.Range(0, 2);
            m_irandomAddMoveDirection = _iRandomDirection < 1 ? 1 : -1;

            Fish2D m_Fish = Target != null ? Target.GetComponentInParent<Fish2D>() : null;
            // The caller's speed is ignored; every flight starts at m_fStartSpeed.
            SetSpeed = m_fStartSpeed;
            base.Init(BulletID, BulletIndex, Direction, SeatID, fBulletLifeTime, SetSpeed, Target, SetFeatureID);
            // Without a target the ball steers to its own current position, and because isLock is
            // false it never bursts on proximity.
            TargetLastPos = LockTarget != null ? LockTarget.transform.position : transform.position;
            m_Mask = LayerMask.GetMask("FISH_ZORDER");
            m_SeatID = SeatID;
            // Runs after the new target and seat are set; without a target the axis stays at its
            // last value.
            CheckAddMoveDirection();
            m_iExplosionType = BulletIndex;
            BallPosBeforeAddMove = this.transform.position;
            AddMove = Vector3.zero;
            m_bIsInit = true;
        }

        public override void Explode()
        {
            base.Explode();
            m_FishID.Clear();
        }

        /// <summary>
        /// Runs only for the local player's ball that carries an ID list. It collects the ids of
        /// fish within HIT_RANGE of the ball, flattened to z = 0, and falls back to the collided
        /// fish's sid when none are in range. It then sizes the net from the seat's bet, spawns the
        /// effect, explodes and despawns.
        /// </summary>
        public override void OnHitFish(Collider2D Coll)
        {
            if (m_iSeatID == ValriZo.GameClient.Instance.getGameSystem().getMainPlayerSeat() && IDs.Count > 0)
            {
                m_FishID =
                    FishMaintainer.Instance.GetHitFishsID(new Vector3(transform.position.x, transform.position.y, 0), Global.Instance.HIT_RANGE);
                if (m_FishID.Count <= 0)
                {
                    Fish2D fish = Coll.GetComponentInParent<Fish2D>();
                    int id = 0;
                    id = fish.sid;
                    if (m_FishID.Contains(id) == false)
                    {
                        m_FishID.Add(id);
                    }
                }
            }
            if (ValriZo.GameClient.Instance.getGameSystem().getPlayer(m_SeatID) != null)
            {
                // Example: a bet_value of 150000 gives 0.83, while exactly 100000 gives 0.68
                // because the test is strictly greater.
                m_NetSize = ValriZo.GameClient.Instance.getGameSystem().getPlayer(m_SeatID).bet_value > 100000 ? 0.83f : 0.68f;
            }
            else
            {
                m_NetSize = 0.68f;
            }

            m_BulletEffectHandler.CreateEffect(m_iExplosionType, this.gameObject, m_NetSize, 0);

            Explode();
            Finished();
        }

        public override void OnHitFish(Fish2D Fish)
        {
            if (m_iSeatID == ValriZo.GameClient.Instance.getGameSystem().getMainPlayerSeat() && IDs.Count > 0)
            {
                m_FishID = FishMaintainer.Instance.GetHitFishsID(new Vector3(transform.position.x, transform.position.y, 0), Global.Instance.HIT_RANGE);
                // If the struck fish is not among those in range, the list is replaced by that
                // fish alone, so from here on it always holds Fish.sid.
                if (m_FishID.Contains(Fish.sid) == false)
                {
                    m_FishID.Clear();
                    m_FishID.Add(Fish.sid);
                }
                if (m_FishID.Count <= 0)
                {
                    int id = Fish.sid;
                    if (m_FishID.Contains(id) == false)
                    {
                        m_FishID.Add(id);
                    }
                }
            }

            if (ValriZo.GameClient.Instance.getGameSystem().getPlayer(m_SeatID) != null)
            {
                m_NetSize = ValriZo.GameClient.Instance.getGameSystem().getPlayer(m_SeatID).bet_value > 100000 ? 0.83f : 0.68f;
            }
            else
            {
                m_NetSize = 0.68f;
            }

            m_BulletEffectHandler.CreateEffect(m_iExplosionType, gameObject, m_NetSize, 0);

            Explode();
            Finished();
        }

        /// <summary>
        /// Replaces the base step. The proximity check comes first, so a ball already in range
        /// bursts before moving again.
        /// </summary>
        public override void FixedUpdate()
        {
            if (m_bIsInit == true)
            {
                OnRayCast2D();
                Move();
            }
        }
        public override void Move()
        {
            // Homing continues only while the target is active and its fish is targetable by this
            // seat. Otherwise the lock is dropped for good and the ball heads to the last position
            // seen. Unlike the base Move, there is no border bounce and no m_IsExplode check.
            if (LockTarget != null && LockTarget.gameObject.activeInHierarchy == true && m_Fish2D.IsTargetable(m_SeatID))
            {
                TargetLastPos = LockTarget.transform.position;
                CorrectDirectionToTarget();
            }
            else
            {
                LockTarget = null;
                CorrectDirectionToLastPos();
            }

            BallPosBeforeAddMove = this.transform.position - AddMove;
            if (m_iTurnByXOrY == 1)
            {
                // Progress ratio is ball-to-gun over target-to-gun. Example: gun at x 0, target at
                // x 10 and ball at x 5 give 0.5, so sin(0.5π) = 1 and the offset is
                // ±m_fMoveYRadian on y. At ratios 0 and 1 the offset is 0, so the path starts and
                // ends on the straight line.
                m_fDisFishToGun = Mathf.Abs(TargetLastPos.x - m_WeaponManager.GetBulletRespawns(m_SeatID).transform.position.x);
                m_fDisBallToGun = Mathf.Abs(this.transform.position.x - m_WeaponManager.GetBulletRespawns(m_SeatID).transform.position.x);
                m_fDisPercent = m_fDisBallToGun / m_fDisFishToGun;
                if (m_fDisPercent >= m_fSpeedUPPercent)
                {
                    Speed = m_fSpeedUPSpeed;
                }

                m_fAddMoveY = m_fDisPercent * Mathf.PI;
                AddMove = new Vector3(0, Mathf.Sin(m_fAddMoveY) * m_fMoveYRadian * m_irandomAddMoveDirection, 0);
            }
            else
            {
                m_fDisFishToGun = Mathf.Abs(TargetLastPos.y - m_WeaponManager.GetBulletRespawns(m_SeatID).transform.position.y);
                m_fDisBallToGun = Mathf.Abs(this.transform.position.y - m_WeaponManager.GetBulletRespawns(m_SeatID).transform.position.y);
                m_fDisPercent = m_fDisBallToGun / m_fDisFishToGun;

                if (m_fDisPercent >= m_fSpeedUPPercent)
                {
                    Speed = m_fSpeedUPSpeed;
                }

                m_fAddMoveY = m_fDisPercent * Mathf.PI;
                AddMove = new Vector3(Mathf.Sin(m_fAddMoveY) * m_fMoveYRadian * m_irandomAddMoveDirection, 0, 0);
            }

            BallPosAfterAddMove = BallPosBeforeAddMove + AddMove;
            // Straight-line position plus the new offset, then one step along m_MoveDirection.
            transform.localPosition = BallPosAfterAddMove + m_MoveDirection * Speed * Time.fixedDeltaTime / m_fBaseTime;

        }

        /// <summary>
        /// Within 60 units of TargetLastPos this creates the net effect, explodes and despawns the
        /// ball, shakes the camera for the local player's seat, and plays the bomb sound. Finished
        /// does not return from this method, so the lines after it still run.
        /// </summary>
        public void OnRayCast2D()
        {
            if (!isLock)
                return;
            dis = Vector2.Distance(TargetLastPos, transform.position);
            if (dis <= 60f)
            {
                if (ValriZo.GameClient.Instance.getGameSystem().getPlayer(m_SeatID) != null)
                {
                    m_NetSize = ValriZo.GameClient.Instance.getGameSystem().getPlayer(m_SeatID).bet_value > 100000 ? 0.83f : 0.68f;
                }
                else
                {
                    m_NetSize = 0.68f;
                }
                m_BulletEffectHandler.CreateEffect(m_iExplosionType, this.gameObject, m_NetSize, 0);

                Explode();
                Finished();
                MoveBallTweenX.Kill(false);
                MoveBallTweenY.Kill(false);
                Vector3 m_vShackLv = new Vector3(ShackLv, ShackLv, 0);
                if (m_MainCamera == null)
                {
                    m_MainCamera = Camera.main;
                }
                if (ValriZo.GameClient.Instance.getGameSystem().getMainPlayerSeat() == m_SeatID)
                {
                    // 0.4 s shake of strength ShackLv on x and y; on completion the camera's x and
                    // y are reset so no drift remains.
                    m_MainCamera.DOShakePosition(0.4f, m_vShackLv, 22, 90, false).SetEase(Ease.InOutQuart).OnComplete(UnityExtensionMethods.ResetMainCameraPositionXY);
                }
                if (AudioManager.Instance != null)
                {
                    AudioManager.Instance.PlayOneShot("ThunderBall_Bomb", 1);
                }
                // Prevents the burst from repeating on later steps.
                m_bIsInit = false;

            }
            else
            {
                return;
            }
        }


        /// <summary>
        /// The axis with the larger gap between target and gun becomes the progress axis, and ties
        /// go to x. Example: gaps of 8 on x and 3 on y give 1. Without a target the previous value
        /// is kept.
        /// </summary>
        void CheckAddMoveDirection()
        {
            if (LockTarget == null)
            {
                return;
            }
            float DisTargetToGunX = Mathf.Abs(LockTarget.transform.position.x - m_WeaponManager.GetBulletRespawns(m_SeatID).transform.position.x);
            float DisTargetToGunY = Mathf.Abs(LockTarget.transform.position.y - m_WeaponManager.GetBulletRespawns(m_SeatID).transform.position.y);
            m_iTurnByXOrY = DisTargetToGunX < DisTargetToGunY ? 0 : 1;
        }

        /// <summary>
        /// The rotation is -atan2(x, y) in degrees, so moving straight up gives 0° and moving right
        /// gives -90°.
        /// </summary>
        void CorrectDirectionToLastPos()
        {
            Vector3 CurrentPoint = new Vector3(TargetLastPos.x, TargetLastPos.y, 0);
            m_MoveDirection = CurrentPoint - (new Vector3(transform.position.x, transform.position.y, 0));
            m_MoveDirection.Normalize();
            this.transform.localRotation = Quaternion.Euler(0, 0, -Mathf.Rad2Deg * Mathf.Atan2(m_MoveDirection.x, m_MoveDirection.y));
        }
    }
}
