using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// Keeps the particle systems under it inside the clip area of their UIPanel: a system whose
    /// position leaves the area (the panel's clip region scaled by ClipScale about its centre) is not
    /// drawn until it comes back. A panel that does not clip shows them all.
    /// </summary>
    public class ParticleSystemClipper : MonoBehaviour
    {
        public float ClipScale = 1f;

        private UIPanel m_Panel;

        private void LateUpdate()
        {
            if (m_Panel == null)
            {
                m_Panel = NGUITools.FindInParents<UIPanel>(gameObject);
            }
            if (m_Panel == null || m_Panel.clipping == UIDrawCall.Clipping.None)
            {
                return;
            }

            Vector4 _Clip = m_Panel.finalClipRegion;
            foreach (ParticleSystemRenderer _Renderer in GetComponentsInChildren<ParticleSystemRenderer>(true))
            {
                Vector3 _Pos = m_Panel.transform.InverseTransformPoint(_Renderer.transform.position);
                _Renderer.enabled = Mathf.Abs(_Pos.x - _Clip.x) <= _Clip.z * 0.5f * ClipScale
                    && Mathf.Abs(_Pos.y - _Clip.y) <= _Clip.w * 0.5f * ClipScale;
            }
        }
    }
}
