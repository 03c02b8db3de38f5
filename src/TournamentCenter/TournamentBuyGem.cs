/*
 * Shows the player's gem balance on the tournament screen, keeps it in step with UserData's gem
 * updates, and opens the gem store popup on request. UpdateGemAndCost deducts a cost locally and
 * floats a copy of the label showing the amount spent.
 */
using UnityEngine;


namespace TournamentCenter
{
    /// <summary>
    /// 寶石購買視窗
    /// </summary>
    public class TournamentBuyGem : MonoBehaviour
    {
        #region -- Unity editor --
        [Header("【Object Reference】")]
        public UILabel m_GemNumLabel;
        #endregion

        #region [ callback ]
        public void OnClickBuyGem()
        {
            JSON json = new JSON();
            json["taco_call"] = false; //贊助寶石的時候賦予false來開常態視窗
            json["page"] = "gem";
            PopUpMessageCtrl.ShowToolPanelPopUpMessage(PopUpMessageCtrl.ToolPanelType.BUY_COIN_MESSAGE, json);
        }
        #endregion

        void Start()
        {   
            // Subscribed in Start and removed in OnDestroy, so UserData does not keep calling this
            // component after it is destroyed.
            UserData.Instance.OnUpdateGemCallBack += UpdateGemAmount;
        }

        void OnDestroy()
        {
            UserData.Instance.OnUpdateGemCallBack -= UpdateGemAmount;
        }

        public void UpdateGemAndCost(double dCost)
        {
            UserData.Instance.m_dGemNum -= dCost;

            // The clone sits beside the original under the same parent, is tinted orange, and
            // tweens 20 units upward over one second.
            UILabel labelItem = GameObject.Instantiate(m_GemNumLabel);
            labelItem.transform.SetParent(m_GemNumLabel.transform.parent, false);
            labelItem.text = "-" + dCost.ToString();
            labelItem.color = new Color(1, 0.3f, 0);
            TweenPosition.Begin(labelItem.gameObject, 1, new Vector3(m_GemNumLabel.transform.localPosition.x,
                m_GemNumLabel.transform.localPosition.y + 20, m_GemNumLabel.transform.localPosition.z));
        }

        public void UpdateGemAmount()
        {
            // N0 adds group separators and drops decimals, so 12345 becomes 12,345 in an English
            // culture.
            m_GemNumLabel.text = UserData.Instance.m_dGemNum.ToString("N0");
        }
    }
}
