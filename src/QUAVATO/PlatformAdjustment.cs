/*
 * Applies a uniform scale factor and a 2D offset to a set of inspector-assigned objects, and
 * multiplies the clip scale of each assigned particle clipper by the same factor. Init is the only
 * entry point and works on the current values, so each call compounds on the last: calling it
 * twice with scale 2 leaves objects at four times their size.
 */
using UnityEngine;

namespace QUAVATO
{
    public class PlatformAdjustment : MonoBehaviour
    {
        [SerializeField] private GameObject[] m_ScaleAndMoveGameObjectAry;
        [SerializeField] private ParticleSystemClipper[] m_ParticleSystemClipperAry;

        public virtual void Init(Vector2 _OffsetV2, float _fScale)
        {
            if (m_ScaleAndMoveGameObjectAry != null)
            {
                for (int i = 0, iLen = m_ScaleAndMoveGameObjectAry.Length; i < iLen; i++)
                {
                    var tScale = m_ScaleAndMoveGameObjectAry[i].transform.localScale;
                    m_ScaleAndMoveGameObjectAry[i].transform.localScale = new Vector3(tScale.x * _fScale, tScale.y * _fScale, tScale.z * _fScale);
                    // The added vector has z = 0, so only local x and y shift.
                    m_ScaleAndMoveGameObjectAry[i].transform.localPosition += new Vector3(_OffsetV2.x, _OffsetV2.y);
                }
            }

            if (m_ParticleSystemClipperAry != null)
            {
                for (int i = 0; i < m_ParticleSystemClipperAry.Length; i++)
                {
                    m_ParticleSystemClipperAry[i].ClipScale = m_ParticleSystemClipperAry[i].ClipScale * _fScale;
                }
            }
        }
    }
}
