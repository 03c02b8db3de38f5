using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// Scene-wide access point for this game's controllers, set in the inspector; the first
    /// instance to wake becomes Instance and clears it when destroyed.
    /// </summary>
    public class G107_GameManager : MonoBehaviour
    {
        public static G107_GameManager Instance = null;

        public G107_FreeGame FreeGameCtrl;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
