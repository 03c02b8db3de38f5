/*
 * Collects fish inside a box collider. Starting clears the list and activates the object. Stopping
 * replaces the list with the fish maintainer's attackable fish within the box's bounds, then
 * deactivates the object.
 */
using UnityEngine;
using System.Collections.Generic;
using UnitySteer2D.Behaviors;

namespace JallaNia
{
    /// <summary>
    /// 電子6鎖抓魚器
    /// </summary>
    public class BulletElectric : MonoBehaviour
    {
        public List<Fish2D> m_HitFish = new List<Fish2D>(); //!<存著所有抓到的魚

        [SerializeField]
        Collider2D m_Bound; //!< 範圍的盒子

        public void StartGettingFish()
        {
            m_HitFish.Clear();
            gameObject.SetActive(true);
        }

        public void StopGettingFish()
        {
            // This runs before SetActive(false), so the query reads the bounds while the collider
            // is still active.
            m_HitFish = UnitySteer2D.Behaviors.FishMaintainer.Instance.GetRangeAttackable(m_Bound.bounds);
            gameObject.SetActive(false);
        }
    }
}
