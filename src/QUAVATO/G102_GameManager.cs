using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// Scene-wide access point for this game's controllers, set in the inspector; the first
    /// instance to wake becomes Instance and clears it when destroyed.
    /// </summary>
    public class G102_GameManager : MonoBehaviour
    {
        public static G102_GameManager Instance = null;

        public G102_CashGameCtrl PickGameCtrl;
        public G102_FreeGame FreeGameCtrl;
        public G102_BonusGame BonusGameCtrl;
        public G102_CoinSystem CoinSystemCtrl;
        public G102_RotaryWheelController RotaryWheelCtrl;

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

        /// <summary>Short form of a score for the game's labels (e.g. 1.5K).</summary>
        public string ScoreAbbr(double dScore, int iDecimals)
        {
            return SlotBaseFunc.ScoreAbbr(dScore, iDecimals);
        }
    }
}
