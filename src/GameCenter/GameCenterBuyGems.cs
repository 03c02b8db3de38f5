/*
 * Shows the player's gem balance in a label and keeps it current by subscribing to UserData's
 * gem-update callback from Awake until OnDestroy; InitGemAmount both seeds the label and stores
 * the amount in UserData.
 */
using UnityEngine;

namespace GameCenter
{
    /// <summary>
    /// 入口購買鑽石元件
    /// </summary>
    public class GameCenterBuyGems : MonoBehaviour
    {
        [Header("【Object Reference】")]
        public UILabel m_GemNumLabel;

        private void Awake()
        {
            RegisterEvent();
        }

        private void OnDestroy()
        {
            UnregisterEvent();
        }

        /// <summary>
        /// 初始化鑽石數量
        /// </summary>
        /// <param name="_dGemCount"></param>
        public void InitGemAmount(double _dGemCount)
        {
            // The double is cast to float and floored, then "N0" adds group separators with no
            // decimals, so 1234.7 displays as 1,234 under a comma-grouping culture.
            m_GemNumLabel.text = Mathf.Floor((float)_dGemCount).ToString("N0");
            UserData.Instance.m_dGemNum = _dGemCount;

        }

        private void UpdateGem()
        {
            // Same floor-and-group formatting as InitGemAmount, read back from UserData.
            m_GemNumLabel.text = Mathf.Floor((float)UserData.Instance.m_dGemNum).ToString("N0");
        }

        /// <summary>
        /// 註冊事件訂閱
        /// </summary>
        private void RegisterEvent()
        {
            UserData.Instance.OnUpdateGemCallBack += UpdateGem;
        }

        /// <summary>
        /// 解除事件訂閱
        /// </summary>
        private void UnregisterEvent()
        {
            UserData.Instance.OnUpdateGemCallBack -= UpdateGem;
        }

    }
}
