/*
 * Rotates a pointer to face the 2D trigger it currently overlaps, and eases it back to its
 * starting rotation when nothing is overlapped. Trigger enter sets the followed transform and
 * trigger exit clears it. FixedUpdate acts only while the collider is enabled through
 * SetColliderEnable.
 */
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// 讓固定在輪盤上的物件（箭頭）指向目前正在碰撞的物件
    /// </summary>
    [RequireComponent(typeof(Rigidbody2D))]
    [RequireComponent(typeof(BoxCollider2D))]
    public class G106_RoulettePointer : MonoBehaviour
    {
        private Transform m_FollowTform; //跟隨的Transform（指向對象）
        private Quaternion m_OriginalRotation = Quaternion.Euler(Vector3.zero); //原始的旋轉角度
        private BoxCollider2D m_Collider2D; //碰圖塊時要用的碰撞

        private void Awake()
        {
            // The world rotation at startup becomes the rest pose.
            m_OriginalRotation = transform.rotation;

            if (m_Collider2D == null)
            {
                m_Collider2D = gameObject.GetComponent<BoxCollider2D>();
            }
        }

        void FixedUpdate()
        {
            if (!m_Collider2D.enabled) //沒在使用就不理你
            {
                return;
            }

            if (m_FollowTform == null) //沒有在跟隨對象回復原位
            {
                // The lerp factor is 15 × fixedDeltaTime, e.g. 0.3 per step at a 0.02 s step.
                transform.rotation = Quaternion.Lerp(transform.rotation, m_OriginalRotation, 15f * Time.fixedDeltaTime);
            }
            else //跟隨對象轉動
            {
                Vector3 Dir = m_FollowTform.position - transform.position;
                float angle = Mathf.Atan2(Dir.y, Dir.x) * Mathf.Rad2Deg;
                // Atan2 measures from +X, and the +90 turns the local −Y axis toward the target. A
                // target straight to the right gives 90 degrees.
                transform.rotation = Quaternion.Euler(0, 0, angle + 90);
            }
        }

        public void SetColliderEnable(bool _bIsEnable)
        {
            if (m_Collider2D == null)
            {
                m_Collider2D = gameObject.GetComponent<BoxCollider2D>();
            }
            m_Collider2D.enabled = _bIsEnable;
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            m_FollowTform = other.transform;
        }

        void OnTriggerExit2D(Collider2D other)
        {
            // Any exit clears the target, even if another collider is still overlapping.
            m_FollowTform = null;
        }
    }
}
