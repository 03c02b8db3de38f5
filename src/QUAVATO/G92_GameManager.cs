using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// Scene-wide access point for this game's controllers, set in the inspector; the first
    /// instance to wake becomes Instance and clears it when destroyed.
    /// </summary>
    public class G92_GameManager : MonoBehaviour
    {
        public static G92_GameManager Instance = null;

        public UGUI_WheelBlockControllerEx WheelCtrl;
        public G92_SymbolShowCtrl SymbolShowCtrl;
        public G92_CloudsCtrl CloudsCtrl;
        public G92_LanternsCtrl LanternsCtrl;
        public G92_FireIconCtrl FireIconCtrl;
        public G92_DataManager DataMgr;
        public G92_LanternLangSetting LangSetting;
        public InGameJackpotPoolsCtrl InGameJPCtrl;
        public G92_FreeGame FreeGameCtrl;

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
