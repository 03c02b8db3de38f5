/*
 * Ties the dung beetle reel controller's mid-symbol animation to this object's active state,
 * starting it on enable and stopping it on disable, each only when IsPlayingAnim shows it isn't
 * already in that state.
 */
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// Handle symbol anim start and stop.
    /// </summary>
    public class G88_BeetleReelAnimeHandle : MonoBehaviour
    {
        private void OnEnable()
        {
            if (!G88_DungBeetleReelCtrl.Instance.IsPlayingAnim)
            {
                G88_DungBeetleReelCtrl.Instance.PlayMidSymbolAnim();
            }
        }

        private void OnDisable()
        {
            if (G88_DungBeetleReelCtrl.Instance.IsPlayingAnim)
            {
                G88_DungBeetleReelCtrl.Instance.StopMidSymbolAnim();
            }
        }
    }
}
