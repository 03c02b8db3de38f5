using UnityEngine;

namespace ALLAVEX
{
    /// <summary>The scene object machine 42's prewin effect is wired to beside its WheelManager; the reels' state is kept by the reels themselves.</summary>
    public class WheelStateController : MonoBehaviour
    {
    }
}
