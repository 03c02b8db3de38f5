using UnityEngine;

namespace QUAVATO
{
    /// <summary>This game's free spins (see G56_FreeGame); Watson's run animation plays its footsteps.</summary>
    public class G61_FreeGame : G56_FreeGame
    {
        [SerializeField] private string m_WatsonRunAudioKey = "watson_run";

        /// <summary>Animation event while Watson runs across the free game board.</summary>
        public void OnWatsonRunEvent()
        {
            SlotAudioManager.Instance.PlayOnce(m_WatsonRunAudioKey);
        }
    }
}
