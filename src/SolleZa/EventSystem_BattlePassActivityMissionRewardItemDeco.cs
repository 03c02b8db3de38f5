/*
 * Shows or hides a reward slot's collected mark and lock mark from an integer status.
 */
using UnityEngine;

namespace SolleZa
{
    public class EventSystem_BattlePassActivityMissionRewardItemDeco : MonoBehaviour
    {
        /// <summary>SetStatus values: not collected (no overlay), collected, blocked without the pass (lock).</summary>
        public enum Status { Locked = 0, Unlock = 1, IsBlocked = 2 }

        [SerializeField]
        private Transform m_CollectedTf;
        [SerializeField]
        private Transform m_LockTf;

        /// <summary>
        /// Compares against the enum cast to int so callers can pass raw numbers. Status 1 shows
        /// only the collected mark and 2 shows only the lock; 0 and any value outside 0 to 2 hide
        /// both.
        /// </summary>
        public void SetStatus(int _iStatus)
        {
            switch (_iStatus)
            {
                case (int)Status.Locked:
                    m_CollectedTf.gameObject.SetActive(false);
                    m_LockTf.gameObject.SetActive(false);
                    break;
                case (int)Status.Unlock:
                    m_CollectedTf.gameObject.SetActive(true);
                    m_LockTf.gameObject.SetActive(false);
                    break;
                case (int)Status.IsBlocked:
                    m_CollectedTf.gameObject.SetActive(false);
                    m_LockTf.gameObject.SetActive(true);
                    break;
                default:
                    m_CollectedTf.gameObject.SetActive(false);
                    m_LockTf.gameObject.SetActive(false);
                    break;
            }
        }
    }
}
