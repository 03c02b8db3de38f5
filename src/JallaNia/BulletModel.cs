/*
 * Base bullet for pooled shots. One of the Init overloads resets the per-shot state: target,
 * direction, seat and exploded flag. FixedUpdate then calls Move on each physics step, which
 * bounces off the UI bounds, homes on a targetable fish and advances the bullet. OnHitFish and
 * Explode stop the movement, and Finished returns the object to its pool, or destroys it when it
 * has none.
 */
using ValriZo;
using PathologicalGames;
using System;
using System.Collections.Generic;
using UnitySteer2D.Behaviors;
using UnityEngine;

namespace JallaNia
{
	public class BulletModel : IPoolObeject
	{
		[NonSerialized]
        public string ID = String.Empty;
		[NonSerialized]
		public List<string> IDs = new List<string>();
		[NonSerialized]
		public string FeatureID = String.Empty;
		public float Speed = 100;
		public GameObject LockTarget;

		[NonSerialized]
        public int PlayerID = -1;

		[NonSerialized]
		public int m_iSeatID = -1;

		public int Type;
		protected BulletEffectHandler m_BulletEffectHandler;
		public Vector3 m_MoveDirection;

		protected bool m_IsExplode = false;
		protected Animator m_Animator;
		public Fish2D m_Fish2D;
        public List<int> m_FishID = new List<int>();
        Bounds _Bound;
        /// <summary>
        /// Reference step length: Speed is the distance covered per 0.02 s of fixed time.
        /// </summary>
        float m_BaseTime = 0.02f;
		// Use this for initialization
		protected virtual void Start()
		{
            _Bound = BoundCalculater.UIBounds;
        }

		/// <summary>
		/// Clears m_Fish2D when there is no target, so a pooled bullet keeps no homing from its
		/// last use. IDs is left as it was.
		/// </summary>
		public virtual void Init(string BulletID, int iBulletType, Vector3 Direction, int SeatID, float fBulletLifeTime, float SetSpeed = 17.7f, GameObject Target = null, string SetFeatureID = "")
		{
			ID = BulletID;
			FeatureID = SetFeatureID;
			Speed = SetSpeed;
			LockTarget = Target;
			if (LockTarget != null)
                m_Fish2D = LockTarget.GetComponentInParent<Fish2D>();
			else m_Fish2D = null;
			m_Animator = this.gameObject.GetComponentInChildren<Animator>();
            m_MoveDirection = Direction;
            m_MoveDirection.Normalize();
			m_IsExplode = false;
			m_iSeatID = SeatID;
			InitBulletEffect();
		}

		public virtual void Init(string BulletID, int iBulletType, Vector3 Direction, int SeatID, float fBulletLifeTime, System.Action responder ,float SetSpeed = 17.7f, GameObject Target = null, string SetFeatureID = "")
		{
			ID = BulletID;
			FeatureID = SetFeatureID;
			Speed = SetSpeed;
			LockTarget = Target;
			if (LockTarget != null)
				m_Fish2D = LockTarget.GetComponentInParent<Fish2D>();
			else m_Fish2D = null;
			m_Animator = this.gameObject.GetComponentInChildren<Animator>();
			m_MoveDirection = Direction;
			m_MoveDirection.Normalize();
			m_IsExplode = false;
			m_iSeatID = SeatID;
			InitBulletEffect();
		}
		/// <summary>
		/// This is the only overload that sets IDs, which subclasses test for Count &gt; 0 before
		/// gathering hit fish. ID is left as it was.
		/// </summary>
		public virtual void Init(List<string> BulletID, int iBulletType, Vector3 Direction,int SeatID, float fBulletLifeTime,float SetSpeed = 17.7f, GameObject Target = null, string SetFeatureID = "")
		{
			IDs = BulletID;
		    FeatureID = SetFeatureID;
		    Speed = SetSpeed;
		    LockTarget = Target;
		    if (LockTarget != null)
		        m_Fish2D = LockTarget.GetComponentInParent<Fish2D>();
		    else m_Fish2D = null;
		    m_Animator = this.gameObject.GetComponentInChildren<Animator>();
		    m_MoveDirection = Direction;
		    m_MoveDirection.Normalize();
		    m_IsExplode = false;
		    m_iSeatID = SeatID;
		    InitBulletEffect();
		}

		void InitBulletEffect()
		{
			m_BulletEffectHandler = BulletEffectHandler.Instance;
		}

		public virtual void FixedUpdate()
		{
			Move();
		}
        /// <summary>
        /// Once Explode has run, the bullet stops moving. Example: with Speed 17.7 and a 0.02 s
        /// fixed step, the bullet moves 17.7 units per call.
        /// </summary>
        public virtual void Move()
        {
            if (m_IsExplode) return;

            CheckCollideBorder();

            // Homing depends on the fish component rather than LockTarget alone, so a bullet whose
            // target has no Fish2D parent flies straight.
            if (m_Fish2D != null && m_Fish2D.IsTargetable(m_iSeatID))
            {
                CorrectDirectionToTarget();
            }
            transform.localPosition += m_MoveDirection * Speed * Time.fixedDeltaTime / m_BaseTime;
        }

        public virtual void CorrectDirectionToTarget()
        {
            Vector3 CurrentPoint = new Vector3(LockTarget.transform.position.x, LockTarget.transform.position.y, 0);
            m_MoveDirection = CurrentPoint - (new Vector3(transform.position.x, transform.position.y, 0));
            m_MoveDirection.Normalize();
            this.transform.localRotation = Quaternion.Euler(0, 0, -Mathf.Rad2Deg * Mathf.Atan2(m_MoveDirection.x, m_MoveDirection.y));
        }
		/// <summary>
		/// 觸碰邊界後，改變方向
		/// </summary>
		protected void CheckCollideBorder()
		{
			if (transform.localPosition.x > _Bound.max.x && m_MoveDirection.x > 0)
			{
				m_MoveDirection.x *= -1;
				gameObject.transform.rotation = Quaternion.Euler(0, 0, -Mathf.Rad2Deg * Mathf.Atan2(m_MoveDirection.x, m_MoveDirection.y));
                OnHitBorder();
            }
            else if (transform.localPosition.x < _Bound.min.x && m_MoveDirection.x < 0)
			{
				m_MoveDirection.x *= -1;
				gameObject.transform.rotation = Quaternion.Euler(0, 0, -Mathf.Rad2Deg * Mathf.Atan2(m_MoveDirection.x, m_MoveDirection.y));
                OnHitBorder();
            }
            else if (transform.localPosition.y > _Bound.max.y && m_MoveDirection.y > 0)
            {
				m_MoveDirection.y *= -1;
				gameObject.transform.rotation = Quaternion.Euler(0, 0, -Mathf.Rad2Deg * Mathf.Atan2(m_MoveDirection.x, m_MoveDirection.y));
                OnHitBorder();
            }
            else if (transform.localPosition.y < _Bound.min.y && m_MoveDirection.y < 0)
			{
				m_MoveDirection.y *= -1;
				gameObject.transform.rotation = Quaternion.Euler(0, 0, -Mathf.Rad2Deg * Mathf.Atan2(m_MoveDirection.x, m_MoveDirection.y));
                OnHitBorder();
            }
			else if (GameLogic_Lobby.Instance != null)
            {
                if (GameLogic_Lobby.Instance.gameLevel == GameLogic_Lobby.GameLevel.pk)
                {
                    // In pk mode an extra ceiling sits at three quarters of max.y; with max.y 400
                    // it is at 300. It is tested only when none of the four edges fired.
                    float _checkMax = (_Bound.max.y / 2.0f) * 1.5f;
                    if (transform.localPosition.y > _checkMax && m_MoveDirection.y > 0)
                    {
                        m_MoveDirection.y *= -1;
                        gameObject.transform.rotation = Quaternion.Euler(0, 0, -Mathf.Rad2Deg * Mathf.Atan2(m_MoveDirection.x, m_MoveDirection.y));
                        OnHitBorder();
                    }
                }
            }
        }

        /// <summary>
        /// A bounce drops the lock, so after a reflection the bullet flies straight instead of
        /// turning back toward its target.
        /// </summary>
        public virtual void OnHitBorder()
		{
			Distarget();
        }

        public virtual void Distarget()
		{
			LockTarget = null;
			m_Fish2D = null;
		}

		public virtual void Explode()
		{
			m_IsExplode = true;
		}

		public virtual void Finished()
		{
			Despawn();
		}

		/// <summary>
		/// Returns the object to its pool when m_SpawnPool is set and destroys it otherwise, so
		/// Finished always removes the bullet.
		/// </summary>
		protected void Despawn()
		{
			if (m_SpawnPool != null)
			{
				m_SpawnPool.Despawn(transform);
			}
			else
			{
				UnityEngine.Object.Destroy(gameObject);
			}
		}

		public virtual void OnHitFish(Collider2D Coll)
		{
			Explode();
		}
		public virtual void OnHitFish(Fish2D Fish)
		{
			Explode();
		}

		/// <summary>
		/// Does nothing when the object has no Collider2D.
		/// </summary>
		public void EnableCollider2D(bool Enable)
		{
			Collider2D coll = GetComponent<Collider2D>();
			if (coll != null)
			{
				coll.enabled = Enable;
			}
		}
    }
}
