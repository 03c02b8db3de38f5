using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// Scene-wide access point for this game's controllers, set in the inspector; the first
    /// instance to wake becomes Instance and clears it when destroyed.
    /// </summary>
    public class G93_GameManager : MonoBehaviour
    {
        public static G93_GameManager Instance = null;

        public UGUI_WheelBlockControllerEx WheelCtrl;
        public G93_SymbolShowCtrl SymbolShowCtrl;
        public G93_RespinCtrl RespinCtrl;
        public G93_InGameJPExtraCtrl InGameJPCtrl;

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
