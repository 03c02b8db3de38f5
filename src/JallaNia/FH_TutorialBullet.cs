/*
 * Drives one homing bullet in the tutorial. Init records the start position, speed and target,
 * then starts shooting. Each FixedUpdate checks the distance to LockTarget and then steers
 * straight at it. Within 20 units the bullet shows its explosion and reports the hit to the
 * tutorial weapon. One second later it hides itself and resets to local (0, 2.5, 0) until Init is
 * called again.
 */
using UnityEngine;
using DG.Tweening;
using ValriZo;
using System;
namespace JallaNia
{
	public class FH_TutorialBullet : MonoBehaviour
	{

        #region [SerializeField]

        [SerializeField]
        private GameObject m_BulletBG;
        [SerializeField]
        private GameObject m_BulletExplosion;


        #endregion


        [NonSerialized]
        public GameObject LockTarget;

        private Vector3 m_MoveDirection = Vector3.zero;
        private Vector3 Ori_pos = Vector3.zero;
        private bool m_IsExplode;
        private bool m_StartShoot = false;
        public System.Action Hit_Fish;

        public float Speed = 100;

        #region - Unity Function -

        void FixedUpdate()
        {
            // LockTarget must be non-null while shooting, because both the hit check and the
            // steering read its position.
            if (m_StartShoot) {
                OnHitFishBound();
                Move();
            }
            
        }

        public void Init(Vector3 Direction, float fBulletLifeTime, GameObject Target, float SetSpeed = 17.7f, string SetFeatureID = "")
        {
            Ori_pos = transform.localPosition;
            Speed = SetSpeed;
            LockTarget = Target;
            m_MoveDirection = Direction;
            m_MoveDirection.Normalize();
            m_IsExplode = false;
            m_StartShoot = true;
        }

        #endregion
        public void OnHitFish()
        {
            m_StartShoot = false;

            m_BulletBG.SetActive(false);
            m_BulletExplosion.SetActive(true);
            FH_TutorialSystem.Instance.gerTutorialWeapon().HitFish();
            // The delayed reset keeps the explosion visible for one second before the object is
            // deactivated and restored for reuse.
            DOVirtual.DelayedCall(1, () => {
                m_BulletExplosion.SetActive(false);
                gameObject.SetActive(false);
                m_BulletBG.SetActive(true);
                transform.localPosition = new Vector3(0, 2.5f, 0);
                m_IsExplode = true;
            });
           
        }

        private void Move()
        {
            if (m_IsExplode) {
                return;
            }

            CorrectDirectionToTarget();
            // Each fixed step moves the bullet Speed local units, with no time scaling; at the
            // default 17.7 it moves 17.7 units per step.
            transform.localPosition += (m_MoveDirection * Speed) ;

        }

        private void CorrectDirectionToTarget() {
            Vector3 tempPos = new Vector3(LockTarget.transform.position.x, LockTarget.transform.position.y, 0);
            m_MoveDirection = tempPos - new Vector3(transform.position.x,transform.position.y,0);
            m_MoveDirection.Normalize();
            transform.localRotation = Quaternion.Euler(0, 0, -1 * 180 / 3.14159265f * Mathf.Atan2(m_MoveDirection.x, m_MoveDirection.y));


        }


        void OnHitFishBound() {
            // Converting to Vector2 drops Z, so only the distance in the screen plane counts.
            float dis = Vector2.Distance(LockTarget.transform.position, transform.position);
            if (dis <= 20) {
                OnHitFish();
            }
        }

	}



}
