using UnityEngine;

namespace ALLAVEX
{
    /// <summary>
    /// This is General Control Node interface, if a UI need to be controlled, it should implement this interface.
    /// </summary>
    public interface IControlNode
    {
        /// <summary>
        /// Return UI current position
        /// </summary>
        Vector3 GetPosition();
        /// <summary>
        /// Set the UI on the position
        /// </summary>
        void SetPosition(Vector3 position);
    }
}
