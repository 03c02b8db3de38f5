/*
 * Shows a single mission reward. It turns on the coin, gem or ticket icon and writes the amount
 * with group separators.
 */
using UnityEngine;
namespace SolleZa
{
    public class EventSystem_ActivityMissionRewardItem : MonoBehaviour
    {
        [SerializeField]
        private Transform m_CoinTf;

        [SerializeField]
        private Transform m_GemTf;

        [SerializeField]
        private Transform m_TicketTf;

        [SerializeField]
        private UILabel m_RewardLabel;

        /// <summary>
        /// Any other reward type leaves the icons and label unchanged.
        /// </summary>
        public void SetReward(ActivityMissionItemData.RewardData _Data)
        {
            if (_Data.sRewardType == "coin")
            {
                SetCoin(_Data);
            }
            else if (_Data.sRewardType == "gem")
            {
                SetGem(_Data);
            }
            else if (_Data.sRewardType == "ticket")
            {
                SetTicket(_Data);
            }
        }

        private void SetCoin(ActivityMissionItemData.RewardData _Data)
        {
            m_CoinTf.gameObject.SetActive(true);
            m_GemTf.gameObject.SetActive(false);
            m_TicketTf.gameObject.SetActive(false);

            // "N0" rounds to a whole number with separators, so 1234.6 shows as "1,235" (the
            // separator depends on the culture).
            this.m_RewardLabel.text = _Data.dValue.ToString("N0");
        }

        private void SetGem(ActivityMissionItemData.RewardData _Data)
        {
            m_GemTf.gameObject.SetActive(true);
            m_CoinTf.gameObject.SetActive(false);
            m_TicketTf.gameObject.SetActive(false);

            this.m_RewardLabel.text = _Data.dValue.ToString("N0");
        }

        private void SetTicket(ActivityMissionItemData.RewardData _Data)
        {
            m_GemTf.gameObject.SetActive(false);
            m_CoinTf.gameObject.SetActive(false);
            m_TicketTf.gameObject.SetActive(true);

            this.m_RewardLabel.text = _Data.dValue.ToString("N0");
        }

    }
}
