/*
 * Shows the player's ticket count and runs the ticket purchase flow for the PK tournament.
 * ClickBuyTicket subscribes GetPkProductListCallback to BuyCtrl's product list callback, then
 * requests the list. The callback unsubscribes itself, checks the reply and opens the buy popup,
 * giving it UpdateTicketAmount to refresh the count. Action_OnSendBuyTicket receives true when the
 * request goes out and false when the reply arrives. Only one buy-button style object is shown at
 * a time, tracked by m_BuyButtonNowKey.
 */
using Ark;
using System;
using UnityEngine;


namespace PKTournament
{
    public class FHTicketInfoCtrl : PKTourBase
    {
        /// <summary>
        /// Called with true when the product list request starts and with false when its reply
        /// arrives, whatever the result.
        /// </summary>
        public Action<bool> Action_OnSendBuyTicket;

        public UILabel m_TicketNumLebel;            //目前持有的Ticket票券數量

        [Header("Buy Ticket Button")]
        [SerializeField]
        private GameObjectDictionary m_BuyButtonDic;
        [SerializeField]
        private string m_BuyButtonNormalStyleName = "Normal";
        /// <summary>
        /// Key of the style object now shown; empty before the first style is set.
        /// </summary>
        private string m_BuyButtonNowKey = string.Empty;

        private enum Sound
        {
            BUTTON_CLICK = 3,
        }

        private void Awake()
        {
            // All styles start hidden, so the call below leaves only the normal one showing.
            foreach (GameObject buyButton in m_BuyButtonDic.Values)
            {
                buyButton.SetActive(false);
            }
            SetBuyTicketButtonStyle(m_BuyButtonNormalStyleName);
        }

        public void SetTicketNum(int _ticketNum)
        {
            // A negative count shows "-" and leaves UserData unchanged.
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

            JSON openHowToPlayMsgJSON = new JSON();
            FHPKTourWindowHandler.Instance.OpenMsg("HowToPlay", openHowToPlayMsgJSON);
        }

        private void PlayButtonClickSound()
        {
            FHPKTourCtrl.Instance.PlaySound(PKTourDefine.SOUND.BUTTON_CLICK);
        }

        public void UpdateTicketAmount(double _dTicketCount)
        {
            // Rounds down before formatting, e.g. 12.7 shows as 12.
            m_TicketNumLebel.text = Mathf.Floor((float)_dTicketCount).ToString("N0");
        }

        public void SetBuyTicketButtonStyle(string StyleKey)
        {
            // A repeat key does nothing, and an unknown key leaves the current style showing.
            if (StyleKey == m_BuyButtonNowKey)
                return;
            if (m_BuyButtonDic.ContainsKey(StyleKey))
            {
                // The new style is shown before the old one is hidden.
                m_BuyButtonDic[StyleKey].SetActive(true);
                if (!string.IsNullOrEmpty(m_BuyButtonNowKey))
                {
                    if (m_BuyButtonDic.ContainsKey(m_BuyButtonNowKey))
                        m_BuyButtonDic[m_BuyButtonNowKey].SetActive(false);
                }
                m_BuyButtonNowKey = StyleKey;
            }
        }

        public void ClickBuyTicket()
        {
            // The handler is attached before the request is made, so it is in place when the reply
            // comes.
            BuyCtrl.s_ProductListCallback += new Ark.ArkClient.ArkCallback(GetPkProductListCallback);
            BuyCtrl.Instance.GetTicketProductList();
            if (Action_OnSendBuyTicket != null)
            {
                Action_OnSendBuyTicket(true);
            }
        }

        #region Network
        public void GetPkProductListCallback(string arkType, Ark.ArkClient.ResultStatus status,
                                               JSON arkData, string sn,
                                               Ark.ArkConnModule www, JSON extraLocalData)
        {
            // Detaches the handler before any check, so it is removed even when the reply is an
            // error.
            BuyCtrl.s_ProductListCallback -= new Ark.ArkClient.ArkCallback(GetPkProductListCallback);
            if (Action_OnSendBuyTicket != null)
            {
                Action_OnSendBuyTicket(false);
            }
            if (status != ArkClient.ResultStatus.SUCCESS || arkData == null)
            {
                Debug.LogError("伺服器回傳異常,處理一下錯誤訊息");
                return;
            }

            JSON statusJ = arkData.ToJSON("status");
            int iErroId = statusJ.ToInt("id");
            string sErroMsg = statusJ.ToString("msg");

            JSON dataJ = arkData.ToJSON("data");
            // A nonzero status id or missing data ends here with only a log.
            if (iErroId != 0 || dataJ == null)
            {
                Debug.LogError("伺服器回傳iErrorID:" + iErroId + "," + sErroMsg);
                return;
            }
            JSON productListJ = dataJ.ToJSON("products");
            if (productListJ != null)
            {
                // The popup opens only when the product list has at least one entry.
                if (productListJ.fields.Count > 0)
                {
                    PopUpMessageCtrl.ShowBuyTicketMessage(PopUpMessageCtrl.ToolPanelType.BUY_TICKET_MESSAGE_FHPK, dataJ, UpdateTicketAmount, true);
                }
            }

        }
        #endregion
    }
}
