/*
 * Turns a 2D pointer to face whichever trigger collider it touches, and eases it back to its
 * starting rotation when it touches none. The trigger callbacks set or clear the followed
 * transform, and FixedUpdate applies the rotation each physics step. Disabling the collider
 * through SetColliderEnable freezes the pointer where it is.
 */
using UnityEngine;

/*******************************
 *  輪盤指針
 ******************************/

namespace QUAVATO
{
    /** @brief <b style="color:orange" >輪盤指針</b> */
    [RequireComponent(typeof(Rigidbody2D))]
    [RequireComponent(typeof(BoxCollider2D))]
    public class G102_RoulettePointer : MonoBehaviour
    {
        /** @brief <b style="color:orange" >指針追蹤中的物件</b> */
        private Transform m_FollowTform;
        /** @brief <b style="color:orange" >選取範圍框</b> */
        private BoxCollider2D m_Collider2D;
        /** @brief <b style="color:orange" >指針旋轉</b> */
        private Quaternion m_OriginalRotation = Quaternion.Euler(Vector3.zero);

        #region Awake

        private void Awake()
        {
            // The rotation at Awake is the rest pose that FixedUpdate returns to.
            m_OriginalRotation = transform.rotation;
            if (m_Collider2D == null)
            {
                m_Collider2D = gameObject.GetComponent<BoxCollider2D>();
            }
        }
        #endregion

        #region FixedUpdate

        /** @brief <b style="color:orange" >指針旋轉</b> */
        private void FixedUpdate()
        {
            if (!m_Collider2D.enabled) { return; }
            if (m_FollowTform == null)
            {
                // Lerp closes a fixed fraction of the remaining gap each step. With a 0.02 s step
                // that fraction is 20 × 0.02 = 0.4, so the pointer settles within a few steps.
                transform.rotation = Quaternion.Lerp(transform.rotation, m_OriginalRotation, 20 * Time.fixedDeltaTime);
            }
            else
            {
                Vector3 currentPos = this.m_FollowTform.position - transform.position;
                float _rotation = Mathf.Atan2(currentPos.y, currentPos.x) * Mathf.Rad2Deg;
                // The +90 offset aims the pointer's local down axis at the target. A target
                // straight below gives an atan2 of -90 and a rotation of 0.
                transform.rotation = Quaternion.Euler(0, 0, _rotation + 90f);
            }
        }

        public void SetColliderEnable(bool _bIsEnable)
        {
            if (m_Collider2D == null)
            {
                // Fetched here as well so the call works before Awake has run.
                m_Collider2D = gameObject.GetComponent<BoxCollider2D>();
            }

            m_Collider2D.enabled = _bIsEnable;
        }

        #endregion

        #region OnTriggerEnter2D . OnTriggerExit2D 

        /** @brief <b style="color:orange" >觸發後物件追蹤</b> */
        private void OnTriggerEnter2D(Collider2D other)
        {
            m_FollowTform = other.transform;
        }

        /** @brief <b style="color:orange" >離開後物件追蹤</b> */
        private void OnTriggerExit2D(Collider2D other)
        {
            // Any exit clears the target, even one from a collider other than the one being
            // followed.
            m_FollowTform = null;
        }

        #endregion
    }
}
