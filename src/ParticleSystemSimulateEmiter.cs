/*
 * Each enable fast-forwards every listed particle system by the set time, then plays it, since
 * Simulate leaves systems paused.
 */
using UnityEngine;

public class ParticleSystemSimulateEmiter : MonoBehaviour
{
   [SerializeField]    
    float m_fSimulateTime;

    [SerializeField]
    ParticleSystem[] m_ParticleSystemAry;

    void OnEnable()
    {
        for (int i = 0; i < m_ParticleSystemAry.Length; i++)
        {
            m_ParticleSystemAry[i].Simulate(m_fSimulateTime);
            m_ParticleSystemAry[i].Play();
        }        
    }
}
