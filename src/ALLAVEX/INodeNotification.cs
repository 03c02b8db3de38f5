using UnityEngine;

namespace ALLAVEX
{
    /// <summary>
    /// All parent Nodes will get observer function calls from children's indicators via this interface
    /// </summary>
    public interface INodeNotification
    {
        /// <summary>
        /// This observer function will be called when children's indicators be modified
        /// </summary>
        void OnNodeModified(IControlNode node);

        /// <summary>
        /// Called when a child node is destroyed, so the parent can drop its reference to that
        /// node.
        /// </summary>
        void OnNodeDestroy(IControlNode node);

    }
}
