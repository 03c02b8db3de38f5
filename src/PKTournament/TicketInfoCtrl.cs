/*
 * Shows the player's ticket count, switches which buy-ticket button style is visible, and starts
 * the ticket purchase. ClickBuyTicket requests the ticket product list and raises
 * Action_OnSendBuyTicket with true. The reply handler raises it with false. On a successful reply
 * that has products, it opens the buy-ticket popup with the returned data and UpdateTicketAmount
 * as the callback. m_BuyButtonNowKey tracks which button in m_BuyButtonDic is currently shown.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Ark;

namespace PKTournament
{
    public class TicketInfoCtrl : PKTourBase
    {
        public Action<bool> Action_OnSendBuyTicket;
        public UILabel m_TicketNumLebel;

        [Header("Buy Ticket Button")] [SerializeField]
        private GameObjectDictionary m_BuyButtonDic;
        [SerializeField]
        private string m_BuyButtonNormalStyleName = "Normal";
        /// <summary>
        /// Empty at start, so the first SetBuyTicketButtonStyle call from Awake is not skipped as
        /// already current.
        /// </summary>
        private string m_BuyButtonNowKey = string.Empty;

        private void Awake()
        {
            foreach (var buyButton in m_BuyButtonDic.Values)
            {
                buyButton.SetActive(false);
            }
            SetBuyTicketButtonStyle(m_BuyButtonNormalStyleName);
        }

        public void SetTicketNum(int _ticketNum)
        {
            // A non-negative count is also stored in UserData and shown with group separators,
            // 12345 as 12,345 in many cultures. A negative count shows a dash and leaves UserData
            // unchanged.
            if (_ticketNum >= 0)
            {
                UserData.Instance.m_dTicket = _ticketNum;
                m_TicketNumLebel.text = _ticketNum.ToString("N0");
            }
            else
            {
                m_TicketNumLebel.text = "-";
            }
        }

        public void OpenHowToPlayWindow()
        {
            PlayButtonClickSound();

            JSON json = new JSON();
            PKTourWindowHandler.Instance.OpenMsg("HowToPlay", json);
        }

        void PlayButtonClickSound()
        {
            PKTourCtrl.Instance.PlaySound(PKTourDefine.SOUND.BUTTON_CLICK);
        }

        public void UpdateTicketAmount(double _dTicketCount)
        {
            // Rounds down and only updates the label: 12.7 shows as 12, and UserData is not
            // touched.
            m_TicketNumLebel.text = Mathf.Floor((float)_dTicketCount).ToString("N0");
        }

        #region 更改購買按鈕
        public void SetBuyTicketButtonStyle(string StyleKey)
        {
            // An unknown key falls through and the current button stays visible. For a known key,
            // the new button is shown before the old one is hidden.
            if (StyleKey == m_BuyButtonNowKey) return;

            if (m_BuyButtonDic.ContainsKey(StyleKey))
            {
                m_BuyButtonDic[StyleKey].SetActive(true);
                if (!string.IsNullOrEmpty(m_BuyButtonNowKey) && m_BuyButtonDic.ContainsKey(m_BuyButtonNowKey))
                {
                    m_BuyButtonDic[m_BuyButtonNowKey].SetActive(false);
                }
                m_BuyButtonNowKey = StyleKey;
            }
        }
        #endregion

        #region 購買門票
        public void ClickBuyTicket()
        {
            // Removed when the reply arrives, whatever its result.
            BuyCtrl.s_ProductListCallback += GetPkProductListCallback;
            BuyCtrl.Instance.GetTicketProductList();
            if (Action_OnSendBuyTicket != null)
            {                
                Action_OnSendBuyTicket(true);                
            }
        }

        public void GetPkProductListCallback(string arkType, ArkClient.ResultStatus status, JSON arkData,
            string sn, ArkConnModule www, JSON extraLocalData)
        {
            BuyCtrl.s_ProductListCallback -= GetPkProductListCallback;
            Action_OnSendBuyTicket?.Invoke(false);

            if (status != ArkClient.ResultStatus.Success || arkData == null)
            {
                Debug.LogError("伺服器回傳異常,處理一下錯誤訊息");
                return;
            }

            JSON statusJSON = arkData.ToJSON("status");
            int iErrorID = statusJSON.ToInt("id");
            string sErrorMessage = statusJSON.ToString("msg");

            JSON dataJSON = arkData.ToJSON("data");
            if (iErrorID != 0 || dataJSON == null)
            {
                Debug.LogError("伺服器回傳iErrorID:" + iErrorID + "," + sErrorMessage);
                return;
            }
            else
            {
                JSON productJSON = dataJSON.ToJSON("products");
                // A missing or empty products object ends the flow with no popup and no log
                // message.
                if (productJSON != null && productJSON.fields.Count > 0)
                {                    
                    PopUpMessageCtrl.ShowBuyTicketMessage(
                        PopUpMessageCtrl.ToolPanelType.BUY_TICKET_MESSAGE, dataJSON,
                        UpdateTicketAmount);
                }
            }
        }
        #endregion

        #region Sound
        enum Sound
        {
            BUTTON_CLICK = 3,
        }
        #endregion
    }
}
