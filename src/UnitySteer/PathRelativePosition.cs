using UnityEngine;


namespace UnitySteer
{
    /**
     * POD which contains information about an agent's position relative to
     * a specified path. 
     */
    public struct PathRelativePosition
    {
        /// <summary>
        /// Value type: assigning copies the fields, so edits to a copy do not reach the original.
        /// </summary>
        public float Outside;


        public Vector3 Tangent;


        public int SegmentIndex;
    }
}
