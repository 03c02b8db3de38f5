using PathologicalGames;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// An effect that returns itself to its spawn pool (or just hides, without a pool) a set
    /// time after it is shown; with no time set it waits for CallCompleteEvent.
    /// </summary>
    public class AutoDespawnObj : MonoBehaviour
    {
        [SerializeField] private float m_ExistTime = 0f;

        private SpawnPool m_Pool;

        public void SetPool(SpawnPool Pool)
        {
            m_Pool = Pool;
        }

        /// <summary>Shows for ExistTime seconds from now (or from when it is next shown).</summary>
        public void ResetExistTime(float ExistTime)
        {
            m_ExistTime = ExistTime;
            if (isActiveAndEnabled)
            {
                CancelInvoke("CallCompleteEvent");
                Invoke("CallCompleteEvent", m_ExistTime);
            }
        }

        private void OnEnable()
        {
            if (m_ExistTime > 0f)
            {
                Invoke("CallCompleteEvent", m_ExistTime);
            }
        }

        private void OnDisable()
        {
            CancelInvoke("CallCompleteEvent");
        }

        public void CallCompleteEvent()
        {
            CancelInvoke("CallCompleteEvent");
            if (m_Pool != null && m_Pool.IsSpawned(transform))
            {
                m_Pool.Despawn(transform);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
}
