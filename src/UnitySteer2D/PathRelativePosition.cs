using UnityEngine;

namespace UnitySteer2D
{
    /**
     * POD which contains information about an agent's position relative to
     * a specified path. 
     */
    public struct PathRelativePosition
    {
        /// <summary>
        /// Value type like the 3D version, but Tangent is a Vector2.
        /// </summary>
        public float Outside;
        public Vector2 Tangent;


        public int SegmentIndex;
    }
}
