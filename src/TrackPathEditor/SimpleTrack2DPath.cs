using UnityEngine;

namespace TrackPathEditor
{
    /// <summary>
    /// A cubic Bezier path of four world points (start, two handles, end); the start and end are set
    /// from code, the handles are kept as offsets from them so the curve keeps its shape.
    /// </summary>
    public class SimpleTrack2DPath : MonoBehaviour
    {
        public Vector3 m_StartPoint;
        public Vector3 m_StartHandleOffset;
        public Vector3 m_EndHandleOffset;
        public Vector3 m_EndPoint;

        public void SetStartControlPoint(Vector3 _point)
        {
            m_StartPoint = _point;
        }

        public void SetEndControlPoint(Vector3 _point)
        {
            m_EndPoint = _point;
        }

        /// <summary>The point at t (0 start, 1 end).</summary>
        public Vector3 GetPoint(float _t)
        {
            return Bezier.GetPoint(m_StartPoint, m_StartPoint + m_StartHandleOffset, m_EndPoint + m_EndHandleOffset, m_EndPoint, _t);
        }
    }
}
