using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// Scene-wide access point for this game's controllers, set in the inspector; the first
    /// instance to wake becomes Instance and clears it when destroyed.
    /// </summary>
    public class G87_GameManager : MonoBehaviour
    {
        public static G87_GameManager Instance = null;

        public UGUI_WheelBlockControllerEx WheelCtrl;
        public G87_SymbolShowCtrl SymbolShowCtrl;
        public G87_WildManager WildManager;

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
