using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// Scene-wide access point for this game's controllers, set in the inspector; the first
    /// instance to wake becomes Instance and clears it when destroyed.
    /// </summary>
    public class G89_GameManager : MonoBehaviour
    {
        public static G89_GameManager Instance = null;

        public UGUI_WheelBlockControllerEx WheelCtrl;
        public G89_SymbolShowCtrl SymbolShowCtrl;
        public G89_SceneryCtrl SceneryCtrl;
        public G89_WildEffectManager WildManager;
        public G89_DataManager DataManager;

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
