/*
 * Gift-sending popup. SetData reads the single target user and the list of all users, fills the
 * gift list and the coin and gem balances, and dims the background. Choosing a gift, including the
 * automatic choice of the first one, comes back through UpdateSelectedGift, which stores the gift
 * id and shows the price for one target and for all targets. The send buttons disable themselves
 * and pass the stored gift id, with one or all user ids, to InGameRoomSystem; SetData enables them
 * again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace InGameCommunity
{
    public class GiftProductWindow : PopUpMessageBaseData
    {
        [SerializeField]private NGUISpriteChange m_BtnCurrencyOneSC;//This Price Currency Img
        [SerializeField]private NGUISpriteChange m_BtnCurrencyAllSC;//All Price Currency Img
        [SerializeField]private UILabel m_OnePrice;
        [SerializeField]private UILabel m_AllPrice;
        [SerializeField]private UILabel m_UserCoin;//User顯示Coin
        [SerializeField]private UILabel m_UserGem;
        [SerializeField]private GiftProductList m_GiftProductList;

        private string m_sTargetUserID;//送禮對象UID
        private List<string> m_sTargetAllUserIDList; //JSon array;所有送禮ID對
        private int m_sTargetGiftID; //選擇禮物

        [SerializeField]private UIButton m_SendOneBtn;
        [SerializeField]private UIButton m_SendAllBtn;

        //Only For Test
        public void UpdateData_Test(JSON _data)
        {
            UpdateGiftList(_data); //初始化顯示禮物清單
        }

        public override void SetData(JSON _data)
        {
            m_SendOneBtn.isEnabled = true;
            m_SendAllBtn.isEnabled = true;

            //Message收到的Data
            m_sTargetUserID = _data.ToString("user_id");
            string[] all_uids = _data.ToArray<string>("all_user_id");

            // Empty ids and the local player's own ArkID are dropped, so sending to all never
            // includes the sender. This list must be built before UpdateGiftList, because the
            // first gift's total price is computed from its count.
            m_sTargetAllUserIDList = new List<string>();
            for(int i = 0; i < all_uids.Length; ++i)
            {
                string uid = all_uids[i];

                if(uid != string.Empty && uid != UserData.Instance.m_sArkID)
                {
                    m_sTargetAllUserIDList.Add(uid);
                }
            }

            UpdateGiftList(_data); //初始化顯示禮物清單
            UpdateUserBalance(UserData.Instance.m_dCoinNum, UserData.Instance.m_dGemNum);
            InGameRoomSystem.Instance.OnCloseGiftWindow = ClickXButton; //That is no need to remove after this Window be closed when first login
            ShowBlackScreenBlock(true);
        }

        /// <summary>
        /// UpdateGiftPrice (Single and All), when select gift item. 
        /// </summary>
        public void UpdateSelectedGift(int _giftID, GiftData.CURRENCY_TYPE _currency, double _price)
        {
            m_sTargetGiftID = _giftID;
            m_BtnCurrencyOneSC.ChangeSprite((int)_currency);
            m_BtnCurrencyAllSC.ChangeSprite((int)_currency);
            m_OnePrice.text = _price.ToString();
            // Total for sending to everyone: a price of 50 with 4 filtered targets shows 200.
            m_AllPrice.text = (_price * m_sTargetAllUserIDList.Count).ToString();
        }

        public void UpdateUserBalance(double _coin, double _gem)
        {
            // N0 adds group separators and drops decimals, so 1234567.6 shows as 1,234,568 under a
            // culture that uses commas.
            m_UserCoin.text = string.Format("{0:N0}", _coin); //逗點4捨五入的000 顯示方式
            m_UserGem.text = string.Format("{0:N0}",  _gem);
        }

        public void UpdateGiftList(JSON _data)
        {
            JSON[] gift_list = _data.ToArray<JSON>("gift_list");

            //顯示禮物列表
            m_GiftProductList.SetGiftProductWindow(this);
            m_GiftProductList.UpdateData(gift_list);
        }
        
        public void ClickSendOne()
        {
            // After a send both buttons stay disabled until SetData runs again, which blocks a
            // second send from the same popup.
            m_SendOneBtn.isEnabled = false;
            m_SendAllBtn.isEnabled = false;
            List<string> targetUserIDs = new List<string>();
            // Sending to one target still uses a list, holding only the target id from SetData.
            targetUserIDs.Add(m_sTargetUserID);

            InGameRoomSystem.Instance.GetTableController().OnClickBGBlock();
            InGameRoomSystem.Instance.SendGiftToSocket(m_sTargetGiftID, targetUserIDs);
        }

        public void ClickSendAll()
        {
            m_SendOneBtn.isEnabled = false;
            m_SendAllBtn.isEnabled = false;
            
            InGameRoomSystem.Instance.GetTableController().OnClickBGBlock();
            InGameRoomSystem.Instance.SendGiftToSocket(m_sTargetGiftID, m_sTargetAllUserIDList);
        }

        public override void ClickXButton(JSON js = null)
        {
            base.ClickXButton(js);
            InGameRoomSystem.Instance.GetTableController().OnClickBGBlock();
        }
    }
}
