/*
 * Holds one public, inspector-serializable reference to a BulletElectric component.
 */
using UnityEngine;

namespace JallaNia
{
    // 電磁鎖
    // -----------------------------

    public class BulletElectricContainer : MonoBehaviour
    {
        public BulletElectric m_BulletElectric;
    }
}
