/*
 * A pooled effect whose Init starts a three-second DespawnTimer, passing on the inspector flag
 * m_ReturnPool.
 */
using UnityEngine;

namespace JallaNia
{
    public class FishBurnEffect : IPoolObeject
    {
        public void Init(float StayTime)
        {
            this.DespawnTimer(3f, this.m_ReturnPool);
        }

        [SerializeField]
        private bool m_ReturnPool = true;
    }
}
