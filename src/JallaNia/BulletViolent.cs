/*
 * A bullet that either homes in on a locked fish or checks for a fish at its position every
 * physics step. On a hit it spawns a net effect scaled by the owner's bet, collects nearby fish
 * ids for the local player's shots, reports them through Explode, then finishes. Init must run
 * first to set lock mode, seat, effect type and sprite variant. m_FishID is filled in OnHitFish,
 * then read and cleared in Explode.
 */
using System.Collections.Generic;
using UnityEngine;
using UnitySteer2D.Behaviors;
using ValriZo;

namespace JallaNia
{	
	public class BulletViolent :  BulletModel
	{	
		int m_iExplosionType;
		int m_SeatID;
		int m_Mask;
		bool isLock = false;
        public GameObject[] RandomChangeObj;
        public bool isChangeImgByRandom = false;
        public bool isChangeImgByOrder = false;
        int m_iExplosionRotateType = 0;
        private float m_NetSize = 1.15f;
		/// <summary>
		/// Lock mode depends only on whether a Target was passed.
		/// </summary>
		public override void Init(List<string> BulletID , int BulletIndex, Vector3 Direction, int SeatID , float fBulletLifeTime , float SetSpeed = 17.7f , GameObject Target = null,string SetFeatureID = "")
		{
			if(Target != null)
			{	
				isLock = true;
			}
			else
			{
				isLock = false;
			}

			base.Init(BulletID , BulletIndex, Direction, SeatID, fBulletLifeTime, SetSpeed , Target,SetFeatureID);
			m_Mask = LayerMask.GetMask("FISH_ZORDER");
			m_SeatID = SeatID;
			m_iExplosionType = BulletIndex;
            // Bullet indices 93 and 94 use explosion rotate type 1; every other index uses 0.
            if (m_iExplosionType == 93) 
            {
                m_iExplosionRotateType = 1;
            }
            else if (m_iExplosionType == 94)
            {
                m_iExplosionRotateType = 1;
            }
            else
            {
                m_iExplosionRotateType = 0;
            }

            // Ordered mode takes precedence over random mode. It hides every object, then shows
            // one picked uniformly at random.
            if (isChangeImgByOrder == true)
            {
                int _changeNum = Random.Range(0, RandomChangeObj.Length);
                for (int i = 0; i < RandomChangeObj.Length; i++)
                {
                     RandomChangeObj[i].SetActive(false);
                }

                RandomChangeObj[_changeNum].SetActive(true);

            }
            else if (isChangeImgByRandom == true)
            {
                // Integer Random.Range excludes the upper bound, so _ran is 1 to 9. That gives a
                // 1-in-9 chance of showing the second object instead of the first. Only the first
                // two entries are touched.
                int _ran = Random.Range(1, 10);
                if (_ran == 1)
                {
                    if (RandomChangeObj.Length >= 2)
                    {
                        RandomChangeObj[0].SetActive(false);
                        RandomChangeObj[1].SetActive(true);
                    }
                }
                else
                {
                    if (RandomChangeObj.Length >= 2)
                    {
                        RandomChangeObj[0].SetActive(true);
                        RandomChangeObj[1].SetActive(false);
                    }
                }

            }
		}

		public override void Explode()
		{	
			base.Explode();

			// Only the main player's bullets with non-empty IDs report hits. The fish list is
			// cleared either way, so the next hit starts empty.
			if(m_iSeatID == GameClient.Instance.getGameSystem().getMainPlayerSeat() && IDs.Count > 0)
			{
				WeaponManager.Instance.OnViolentHit(IDs , m_FishID , Type);
			}
			
			m_FishID.Clear();
		}	

		public override void OnHitFish(Collider2D Coll)
		{
            if (m_iSeatID == GameClient.Instance.getGameSystem().getMainPlayerSeat() && IDs.Count > 0)
            {
                // Gathers fish within HIT_RANGE of the bullet's position, with z flattened to 0.
                // If none are found, the collided fish's sid is used instead.
                m_FishID = FishMaintainer.Instance.GetHitFishsID(new Vector3(this.transform.position.x, this.transform.position.y, 0f), ValriZo.Global.Instance.HIT_RANGE);

                if (m_FishID.Count <= 0)
                {
                    Fish2D tfish2D = Coll.GetComponentInParent<Fish2D>();
                    int tid = 0;
                    tid = tfish2D.sid;
                    if (!m_FishID.Contains(tid))
                    {
                        m_FishID.Add(tid);
                    }
                }
            }
            if (GameClient.Instance.getGameSystem().getPlayer(m_SeatID) != null)
            {
                // The owner's bet decides the net scale: a bet_value of 150000 gives 0.83 and
                // 50000 gives 0.68. An empty seat also gives 0.68.
                m_NetSize = GameClient.Instance.getGameSystem().getPlayer(m_SeatID).bet_value > 100000 ? 0.83f : 0.68f;   
            }
            else
            {
                m_NetSize = 0.68f;
            }           
            // The effect is created before Explode so it is spawned while the bullet still exists.
            // Explode must run before Finished because it reads m_FishID.
            m_BulletEffectHandler.CreateEffect(m_iExplosionType, gameObject, m_NetSize , m_iExplosionRotateType);
			Explode();
			Finished();
		}
		public override void OnHitFish(Fish2D Fish)
		{
            if (m_iSeatID == GameClient.Instance.getGameSystem().getMainPlayerSeat() && IDs.Count > 0)
            {
                m_FishID = FishMaintainer.Instance.GetHitFishsID(new Vector3(this.transform.position.x, this.transform.position.y, 0f), ValriZo.Global.Instance.HIT_RANGE);
                // If the directly struck fish is missing from the ranged results, the list is
                // replaced by that fish alone. This guarantees the struck fish is always reported.
                if (!m_FishID.Contains(Fish.sid))
                {
                    m_FishID.Clear();
                    m_FishID.Add(Fish.sid);
                }

                if (m_FishID.Count <= 0)
                {
                    int thaveid = Fish.sid;
                    if (!m_FishID.Contains(thaveid))
                    {
                        m_FishID.Add(thaveid);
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
			m_BulletEffectHandler.CreateEffect(m_iExplosionType, gameObject, m_NetSize , m_iExplosionRotateType);
			Explode();
			Finished();
		}

		public override void FixedUpdate()
		{	
		 	OnRayCast2D();
			base.FixedUpdate();
		}
        
		public void OnRayCast2D()
		{	
			if(isLock)
			{
				// The lock target is fetched lazily from the weapon manager's per-seat slot when
				// none is held.
				if(LockTarget == null)
				{
					LockTarget = WeaponManager.Instance.m_LockTarget[m_iSeatID];
					m_Fish2D = LockTarget != null ? LockTarget.GetComponentInParent<Fish2D>() : null;
				}


				// While the locked fish stays targetable, normal hit detection is skipped. A hit
				// registers once the bullet is within 20 units of it.
				if(m_Fish2D != null && m_Fish2D.IsTargetable(m_SeatID) )
				{
				
					float fDistance = Vector2.Distance(LockTarget.transform.position, this.transform.position);
					
					
					if(fDistance <= 20)
					{
						m_Fish2D.HitPostion(m_MoveDirection);
						m_Fish2D.Hit(m_iSeatID);
						OnHitFish(m_Fish2D);
					}	

					return ;
				}	
			}
			
			// Unlocked bullets, or those whose lock is lost, hit the fish found at their position.
			// Fish that fail the seat's minimum-bet check or are transparent are ignored.
			Fish2D Fish = FishMaintainer.Instance.HitDetermine(this.transform.position);

			if(Fish == null)
			{
				return ; 
			}

			
			if(!Fish.CheckIsMinBet(m_SeatID))
			{
				return ;
			}

			if(Fish.m_bIsTransparent)
			{
				return ;
			}

			Fish.HitPostion(m_MoveDirection);
			Fish.Hit(m_iSeatID);
			OnHitFish(Fish);
		}
	}
}
