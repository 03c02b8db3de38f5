using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// The feature game's buoy bars, one per reel. AddBuoy adds one buoy to a reel's bar in the
    /// server's state (G99_FeatureGameBuoyBar.BuoyBarState) and tells whether that reel has now
    /// reached its fish wild.
    /// </summary>
    public class G99_FeatureGameCtrl : MonoBehaviour
    {
        [SerializeField] private G99_FeatureGameBuoyBar[] m_BuoyBars;

        private void Awake()
        {
            for (int i = 0; i < m_BuoyBars.Length; i++)
            {
                m_BuoyBars[i].m_iWheelIndex = i;
            }
        }

        public bool AddBuoy(int WheelIndex, int BuoyState)
        {
            var State = (G99_FeatureGameBuoyBar.BuoyBarState)BuoyState;
            m_BuoyBars[WheelIndex].AddBuoy(State, null);
            return State == G99_FeatureGameBuoyBar.BuoyBarState.Reach;
        }
    }
}
