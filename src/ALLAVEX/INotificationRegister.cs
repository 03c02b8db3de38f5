using UnityEngine;

namespace ALLAVEX
{
    /// <summary>
    /// All control nodes have to implement this interface if they want to be register for observers to make callback
    /// </summary>
    public interface INotificationRegister
    {
        /// <summary>
        /// The bool return reports whether registration or unregistration took effect. Each
        /// successful register should eventually be paired with an unregister.
        /// </summary>
        bool NotificationRegister(INodeNotification parent);
        bool NotificationUnRegister(INodeNotification parent);
    }
}
