using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// Scene-wide access point for this game's controllers, set in the inspector; the first
    /// instance to wake becomes Instance and clears it when destroyed.
    /// </summary>
    public class G114_GameManager : MonoBehaviour
    {
        public static G114_GameManager Instance = null;

        public PathologicalGames.SpawnPool SymbolSpawnPool;
        public SymbolShowPrefabRule SymbolShowPrefabRule;
        public G114_FeatureCtrl FeatureCtrl;
        public G114_AttackActionCtrl AttackActionCtrl;
        public G114_FreeGame FreeGameCtrl;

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
