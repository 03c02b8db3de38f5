/*
 * Drives an ordinary fired bullet. Init records the seat, the explosion effect index and whether a
 * lock target was given, and each FixedUpdate runs OnRayCast2D before the base movement. A hit
 * comes from reaching the locked fish or from the fish lookup at the bullet's position, and it
 * goes through OnHitFish. OnHitFish fills m_FishID with struck fish ids for the local player's
 * seat, sizes and spawns the net effect, then calls Explode to send the ids through WeaponManager
 * and then Finished. m_FishID is shared state, and Explode empties it after each request.
 */
using UnityEngine;
using UnitySteer2D.Behaviors;

namespace JallaNia
{
    public class BulletNormal : BulletModel
    {
        string m_bulletID;
        int m_iExplosionType;
        int m_SeatID;
        int m_Mask;
        /// <summary>
        /// Net effect scale passed to CreateEffect; each hit recomputes it from the shooter's bet
        /// before using it.
        /// </summary>
        float m_NetSize = 1.15f;
        /// <summary>
        /// isLock comes from whether Init got a target; isCheck flips every fixed step so free hit
        /// detection runs on alternate steps.
        /// </summary>
        bool isLock, isCheck;
        public GameObject s1;
        public GameObject s2;
        /// <summary>
        /// When set, Init picks between the s1 and s2 visuals at random.
        /// </summary>
        public bool isChangeImg = false;


        /// <summary>
        /// BulletContrller初始化後所執行動作.
        /// </summary>
        /// <param name="BulletID">Bullet的ID.</param>
        /// <param name="Direction">子彈運動方向.</param>
        /// <param name="SetSpeed">子彈位移速度.</param>
        /// <param name="fBulletLifeTime">子彈生命時間(飛多久).</param>
		/// <param name="Target">指定子彈的鎖定目標</param>
		public override void Init(string BulletID, int BulletIndex, Vector3 Direction,int SeatID, float fBulletLifeTime, float SetSpeed = 17.7f, GameObject Target = null, string SetFeatureID = "")
		{
 
            // A non-null Target switches OnRayCast2D to homing checks against the seat's lock
            // target.
            if (Target != null)
            {
                isLock = true;
            }
            else
            {
                isLock = false;

            }

            base.Init(BulletID, BulletIndex, Direction, SeatID, fBulletLifeTime, SetSpeed, Target, SetFeatureID);

            m_Mask = LayerMask.GetMask("FISH_ZORDER");
            m_SeatID = SeatID;
            m_iExplosionType = BulletIndex;
            if (isChangeImg)
            {
                // Integer Random.Range excludes the upper bound, so x is 1 to 9 and s2 shows on
                // about one bullet in nine; otherwise s1 shows.
                int x = Random.Range(1, 10);
                if (x == 1)
                {
                    s1.SetActive(false);
                    s2.SetActive(true);
                }
                else {
                    s1.SetActive(true);
                    s2.SetActive(false);
                }
            }
        }
        /// <summary>
        /// 實作BulletModel的Explode function.
        /// </summary>
        public override void Explode()
        {
            base.Explode();
		    // Reports the ids gathered by OnHitFish, which fills the list only for the local
		    // player's seat, then clears it so later hits do not resend them.
		    WeaponManager.Instance.HitFishRequest(ID, Type, m_FishID, m_iSeatID);
		    m_FishID.Clear();
        }

        /// <summary>
        /// 實作擊中魚.
        /// </summary>
        /// <param name="Coll">擊中魚的Collider.</param>
        public override void OnHitFish(Collider2D Coll)
        {

            // Only the local player's bullets collect fish ids; other seats' bullets still show
            // the net and explode.
            if (m_iSeatID == ValriZo.GameClient.Instance.getGameSystem().getMainPlayerSeat())
            {
                //抓有打中魚sid
                m_FishID = FishMaintainer.Instance.GetHitFishsID(new Vector3(transform.position.x, transform.position.y, 0),ValriZo.Global.Instance.HIT_RANGE);


                // If the range lookup finds nothing, falls back to the fish owning the struck
                // collider, so that one id is reported.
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
            if (ValriZo.GameClient.Instance.getGameSystem().getPlayer(m_SeatID) != null)
            {
                // Bets above 100000 get the larger 0.83 net; a 50000 bet gets 0.68, as does a seat
                // with no player.
                m_NetSize = ValriZo.GameClient.Instance.getGameSystem().getPlayer(m_SeatID).bet_value > 100000 ? 0.83f : 0.68f;
            }
            else {
                m_NetSize = 0.68f;
            }
            //魚爆炸 & 子彈爆炸.(特效)
            m_BulletEffectHandler.CreateEffect(m_iExplosionType, this.gameObject, m_NetSize, 0);

            //執行爆炸function.
            Explode();
            // Explode runs first so the hit request goes out before the bullet is finished.
            Finished();

        }

        public override void OnHitFish(Fish2D Fish)
        {
            if (m_iSeatID == ValriZo.GameClient.Instance.getGameSystem().getMainPlayerSeat())
            {
                //抓有打中魚sid
                m_FishID = FishMaintainer.Instance.GetHitFishsID(new Vector3(transform.position.x, transform.position.y, 0), ValriZo.Global.Instance.HIT_RANGE);

                // If the range lookup missed the fish actually hit, the list is replaced by that
                // fish alone; a range result of {7, 9} for a hit on fish 4 becomes {4}.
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
            if (ValriZo.GameClient.Instance.getGameSystem().getPlayer(m_SeatID) != null)
            {
                m_NetSize = ValriZo.GameClient.Instance.getGameSystem().getPlayer(m_SeatID).bet_value > 100000 ? 0.83f : 0.68f;
            }
            else {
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
            // Hit checks run before the base movement in each fixed step.
            OnRayCast2D();
            base.FixedUpdate();
        }
        public void OnRayCast2D()
        {

            // Flipped on every call, so the free detection below runs only every second fixed
            // step, while the locked check runs every step.
            isCheck = !isCheck;
            if (isLock == true)
            {
                if (LockTarget == null)
                {
                    // With no target held, takes the seat's current lock target from WeaponManager
                    // on each step until one is found.
                    LockTarget = WeaponManager.Instance.m_LockTarget[m_iSeatID];
                    m_Fish2D = LockTarget != null ? LockTarget.GetComponentInParent<Fish2D>() : null;
                }
                if (m_Fish2D != null && m_Fish2D.IsTargetable(m_SeatID))
                {


                    float dis = Vector2.Distance(LockTarget.transform.position, transform.position);
                    // Homing hits trigger within 20 units. Farther away the method still returns
                    // without free detection, so a locked bullet passes over other fish while its
                    // target stays targetable.
                    if (dis <= 20)
                    {

                        m_Fish2D.HitPostion(m_MoveDirection);
                        m_Fish2D.Hit(m_iSeatID);
                        OnHitFish(m_Fish2D);
                    }
                    return;
                }
            }

            if (!isCheck)
            {
                return;
            }

            Fish2D fish = FishMaintainer.Instance.HitDetermine(transform.position);
            if (fish == null)
            {
                return;
            }

            // Fish that fail the seat's minimum-bet check, or that are transparent, are passed
            // through.
            if (!fish.CheckIsMinBet(m_SeatID))
            {
                return;
            }
            if (fish.m_bIsTransparent)
            {
                return;
            }


            // The fish gets the hit direction and seat before OnHitFish explodes the bullet.
            fish.HitPostion(m_MoveDirection);
            fish.Hit(m_iSeatID);

            OnHitFish(fish);


        }
    }
}
