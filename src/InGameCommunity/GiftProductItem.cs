/*
 * One selectable gift entry in the gift list. SetGift loads a JSON record into a GiftData and
 * shows its currency sprite, price and icon, and it hides the entry when the currency type is
 * NONE. A click first reports the gift's id, currency and price to the owning GiftProductList,
 * which clears every entry's highlight, and only then highlights this entry. Before any data is
 * set, the getters return NONE, 0 or -1.
 */
using UnityEngine;
using Ark;

namespace InGameCommunity
{
    public class GiftProductItem : MonoBehaviour
    {
        [SerializeField]private UISprite m_GiftSprite;
        [SerializeField]private NGUISpriteChange m_GiftCurrencyTypeSC;
        [SerializeField]private UILabel m_GiftPriceLabel; //显示价格  
        [SerializeField]private GameObject m_GiftSelectedGO; //显示被选择高亮显示  

        /// <summary>
        /// Created on the first SetGift call and reused after that; later calls overwrite it
        /// through SetByJSON.
        /// </summary>
        private GiftData m_GiftItemInfo;
        private GiftProductList m_GiftProductList;

        //Only For Test
        public void SetGift_Test(JSON _data)
        {
            SetGift(null, _data);
        }

        /// <summary>
        /// 设置礼物道具
        /// </summary>
        /// <param name="_giftProductList">礼物道列表,因为Awake时机可能不同</param>
        /// <param name="_data">该道具数据</param>
        public void SetGift(GiftProductList _giftProductList, JSON _data)
        {
            // A null list keeps the previous owner, so the test path can refill the entry without
            // losing it.
            if(_giftProductList != null)
            {
                m_GiftProductList = _giftProductList;
            }

            if(m_GiftItemInfo == null)
            {
                m_GiftItemInfo = new GiftData();
            }
            m_GiftItemInfo.SetByJSON(_data);
            //隐藏方式终止之后设置Active(true)造成Animation Warning
            this.gameObject.SetActive(true);

            if(m_GiftItemInfo.currencyType != GiftData.CURRENCY_TYPE.NONE)
            {
                m_GiftCurrencyTypeSC.ChangeSprite((int)m_GiftItemInfo.currencyType);
            }
            else
            {
                // The entry is activated again on every call, so a NONE currency hides it only
                // until it is refilled with a priced gift.
                this.gameObject.SetActive(false);
            }
            m_GiftPriceLabel.text = m_GiftItemInfo.price.ToString();
            m_GiftItemInfo.SetGiftIcon(m_GiftSprite, false, false);
        }
        
        public void ShowSelected(bool _isSelected)
        {
            m_GiftSelectedGO.SetActive(_isSelected);
        }

        public GiftData.CURRENCY_TYPE GetCurrencyType()
        {
            if(m_GiftItemInfo == null)
            {
                return GiftData.CURRENCY_TYPE.NONE;
            }
            return m_GiftItemInfo.currencyType;
        }

        public double GetPrice()
        {
            if(m_GiftItemInfo == null)
            {
                return 0;
            }
            return m_GiftItemInfo.price;
        }

        public int GetGiftID()
        {
            if(m_GiftItemInfo == null)
            {
                return -1;
            }
            return m_GiftItemInfo.id;
        }
        
        /*** UI ***/
        public void OnClick()
        {
            if(m_GiftProductList != null)
            {
                //这里不传this, 因为ScrollView滚动也会触发, 如: burn gift list
                m_GiftProductList.ClickSelectHint(m_GiftItemInfo.id, m_GiftItemInfo.currencyType, m_GiftItemInfo.price);
            }
            // Must run after ClickSelectHint, which turns off every entry's highlight, including
            // this one's.
            ShowSelected(true);
        }
    }
}
