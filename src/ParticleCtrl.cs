/*
 * On each enable, sets the shape radius of each listed particle system, taking the value from the
 * portrait, pad or normal array according to the current screen.
 */
using UnityEngine;

public class ParticleCtrl : MonoBehaviour {

    #region public

    [SerializeField]
    private Transform[] m_ParticleObjs;

    [SerializeField]
    private float[] m_fPortraitValues;

    [SerializeField]
    private float[] m_fIpadValues;

    [SerializeField]
    private float[] m_fNormalValues;

    #endregion

    #region public function

    void OnEnable()
    {
        for (int i = 0; i < m_ParticleObjs.Length; i++)
        {
            // -1 marks "no value", so a configured radius of exactly -1 is never applied.
            float radius = -1f;
            // Priority is portrait, then pad scale, then normal; if an array is too short for
            // index i, the next branch is tried.
            if (ScreenCtrl.Instance.IsScreenPortrait && i < m_fPortraitValues.Length)
            {
                radius = m_fPortraitValues[i];
            }
            else if (BaseFunc.IsPadScale && i < m_fIpadValues.Length)
            {
                radius = m_fIpadValues[i];
            }
            else if (i < m_fNormalValues.Length)
            {
                radius = m_fNormalValues[i];
            }

            // Skips entries with no Transform or no ParticleSystem.
            if (radius != -1f && m_ParticleObjs[i] != null && m_ParticleObjs[i].GetComponent<ParticleSystem>() != null)
            {
                ParticleSystem aParticleSystem = m_ParticleObjs[i].GetComponent<ParticleSystem>();
                ParticleSystem.ShapeModule vShape = aParticleSystem.shape;                               
                // ShapeModule is a struct view of the system, so setting the radius on this copy
                // changes the particle system itself.
                vShape.radius = radius;
            }
        }
    }

    #endregion
}
