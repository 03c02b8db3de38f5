using UnityEngine;

namespace JallaNia
{
    /// <summary>
    /// The fishing-boat button on the fish table: shown or hidden with the tool bar, with a red dot
    /// while a boat's catch can be collected and a sailing mark while a boat is out.
    /// </summary>
    public class FishBoatManager : MonoBehaviour
    {
        public static FishBoatManager Instance = null;

        [SerializeField] private GameObject m_FishBoatBtn;
        [SerializeField] private GameObject m_RedDot;
        [SerializeField] private GameObject m_SailingMark;

        void Awake()
        {
            Instance = this;
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public void EnableFishBoat(bool _bEnable)
        {
            if (m_FishBoatBtn != null)
            {
                m_FishBoatBtn.SetActive(_bEnable);
            }
        }

        public void SetFishBoatRedDot(bool _bShow)
        {
            if (m_RedDot != null)
            {
                m_RedDot.SetActive(_bShow);
            }
        }

        /// <summary>From the boat window's status reply.</summary>
        public void IsHaveCollect(bool _bCanCollect, bool _bHaveSailing)
        {
            SetFishBoatRedDot(_bCanCollect);
            if (m_SailingMark != null)
            {
                m_SailingMark.SetActive(_bHaveSailing && !_bCanCollect);
            }
        }
    }
}
