/*
 * Base class for the gun models. It holds the bullet fire point and uses DOTween to slide the gun
 * in and out. GunAppearAnim and GunLeaveAnim share m_GunMoveCoroutine, and each stops the running
 * move before starting its own. Shoot only forwards to ShootEffect, which does nothing here, and
 * DestoryGun clears the references and destroys the whole GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace JallaNia
{
    public class GunManager : MonoBehaviour
    {
        [SerializeField]
        protected GameObject m_BulletFirePos;

        protected Coroutine m_GunMoveCoroutine;

        public virtual void Init()
        {

        }

        public GameObject GetBulletFirePos()
        {
            return m_BulletFirePos;
        }

        public virtual void Shoot()
        {
            ShootEffect();
        }

        public virtual void ShootEffect()
        {
           
        }

        public virtual void GunAppearAnim(bool IsPlayerSelf, bool HasLeaveAnim = false)
        {
            // Killing the tweens on this transform cancels a pending leave move, so its OnComplete
            // cannot hide the gun after it has reappeared.
            transform.DOKill();
            transform.localRotation = Quaternion.identity;
            transform.localPosition = new Vector3(0, -150, 0);
            gameObject.SetActive(true);
            if(m_GunMoveCoroutine != null)
            {
                StopCoroutine(m_GunMoveCoroutine);
            }

            m_GunMoveCoroutine = StartCoroutine(GunAppear(IsPlayerSelf,HasLeaveAnim));
        }

        protected virtual IEnumerator GunAppear(bool IsPlayerSelf,bool HasLeaveAnim = false)
        {
            if (IsPlayerSelf)
            {
                WeaponManager.Instance.m_bEnableFire = false;
            }
            // For the player's own gun, firing stays disabled until the 0.2 s rise to y 0
            // finishes. With HasLeaveAnim the rise first waits 0.5 s, which is GunLeave's 0.3 s
            // delay plus its 0.2 s drop.
            yield return transform.DOLocalMoveY(0, 0.2f).SetDelay(HasLeaveAnim ? 0.5f : 0).WaitForCompletion();
            
            if(IsPlayerSelf)
            {
                WeaponManager.Instance.m_bEnableFire = true;
            }
            m_GunMoveCoroutine = null;
        }

        public virtual void GunLeaveAnim()
        {
            if (m_GunMoveCoroutine != null)
            {
                StopCoroutine(m_GunMoveCoroutine);
            }

            if(gameObject.activeInHierarchy)
            {
                m_GunMoveCoroutine = StartCoroutine(GunLeave());
            }
        }

        protected virtual IEnumerator GunLeave()
        {
            transform.DOLocalRotate(new Vector3(0, 0, 0), 0.3f).SetEase(Ease.OutCubic);
            // The rotation is not awaited. The gun is deactivated only when the drop to y -150
            // completes, 0.5 s after the call.
            yield return transform.DOLocalMoveY(-150, 0.2f).SetDelay(0.3f).OnComplete(()=>{
                    gameObject.SetActive(false);
                });
             m_GunMoveCoroutine = null;
        }

        public virtual void DestoryGun()
        {
            GameObject thisObj = this.gameObject;
            m_BulletFirePos = null;
            m_GunMoveCoroutine = null;
            UnityEngine.Object.Destroy(thisObj);
        }
    }
}
