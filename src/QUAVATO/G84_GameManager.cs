using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// Scene-wide access point for this game's controllers, set in the inspector; the first
    /// instance to wake becomes Instance and clears it when destroyed.
    /// </summary>
    public class G84_GameManager : MonoBehaviour
    {
        public static G84_GameManager Instance = null;

        public G84_SceneryCtrl SceneryCtrl;
        public G84_SymbolShowCtrl SymbolShowCtrl;

        /// <summary>True while the free game opening plays; trace symbols wait for it.</summary>
        [System.NonSerialized]
        public bool IsFreeGameOpening = false;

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
