/*
 * Drives one product cell of the activity store. InitData stores an ActivityStoreItemData, and
 * SetUI uses it to fill the name, purchase-limit text, icon or model, price, VIP lock,
 * price-tiered background, buy button and explanation button. The buy state lives in both
 * m_BuyBtn.isEnabled and m_isCanClick, which every enabling path sets together. A click disables
 * the button, then hands the data and BuyProductCallback to OnBuyAction. The result comes back
 * through that callback, which updates the limit text and re-enables the button while purchases
 * remain. SetPlayerActivityCoinValue and SetBuyBtnEnableBecauseTime let the caller lock the button
 * afterwards.
 */
using Items;
using UnityEngine;

namespace SolleZa
{
    public class EventSystem_ActivityStoreProductItem : MonoBehaviour
    {
        public System.Action<ActivityStoreItemData, System.Action<EventSystem_ActivityStoreCtrl.BuyProductResultData>> OnBuyAction; // 買物品事件
        public System.Action<ActivityStoreItemData> OnExplanationAction;
        private ActivityStoreItemData m_Data;
        /// <summary>
        /// Format template read from the buyValue label's text on first use, before that label is
        /// overwritten with a formatted result.
        /// </summary>
        private string m_BuyValueStringTemp = string.Empty;
        private GameObject m_ItemObjectTemp; // 獎勵物件模型



        [SerializeField]
        private MultLangBehaviour m_ProductName; // 商品名稱
        [SerializeField]
        private MultLangBehaviour m_BuyValueLable; // 限制購買數量顯示文字
        [SerializeField]
        private UILabel m_PriceLable; // 商品價格顯示文字
        [SerializeField]
        private UIButton m_BuyBtn; // 購買按鈕
        [SerializeField]
        private Transform m_VipLock; // vip却封鎖
        [SerializeField]
        private NGUISpriteChange m_VipSymbol; // vip圖標
        [SerializeField]
        private NGUISpriteChange m_BgChanger; // 背景選擇
        [SerializeField]
        private Transform m_ItemCreateRoot; // 物件生成位置
        [SerializeField]
        private UISprite m_MysteryBoxSprite; // 寶箱圖案
        [SerializeField]
        private UIWidgetGrid m_PriceGrid;
        [SerializeField]
        private Transform m_ExplanationBtnTf;
        /// <summary>
        /// Overwritten by SetExplanationBtnEnable on every InitData.
        /// </summary>
        [SerializeField]
        private bool m_isExplanationEnable;
        [SerializeField]
        private UIWidget[] m_BtnUIWidgetAry; // 控制按鈕
        /// <summary>
        /// Guards OnClickBuyBtn against repeat clicks while a purchase is pending.
        /// </summary>
        private bool m_isCanClick;



        // 取得商品資料
        public ActivityStoreItemData GetData { get { return m_Data; } }



        // 初始化商品資料
        public void InitData(ActivityStoreItemData _Data, GameObject _ItemObjectTemp)
        {
            m_Data = _Data;
            m_ItemObjectTemp = _ItemObjectTemp;
            SetUI();
        }



        // 設定帳號現有的活動商城貨幣
        public void SetPlayerActivityCoinValue(double _dActivityCoin)
        {
            // Only ever disables: with price 500 and 300 coins the button greys out, but having
            // enough coins never re-enables it here.
            if (m_Data.dPrice > _dActivityCoin)
            {
                SetBuyBtnEnable(false);
            }
        }



        // 設定UI
        private void SetUI()
        {
            this.gameObject.name = m_Data.sID;
            SetName();
            SetBuyValue(m_Data.iCanBuyValue, m_Data.iMaxBuyValue);
            SetIcon();
            SetPrice();
            SetVipLock();
            SetBackground();
            // SetBtn decides the button from iCanBuyValue alone; a later
            // SetPlayerActivityCoinValue call can still disable it.
            SetBtn();
            SetExplanationBtnEnable();
        }



        // 設定商品圖標
        private void SetIcon()
        {
            // These four types show a spawned model from m_ItemObjectTemp; any other type is a box
            // whose sprite name is the prefix plus the type, e.g. type X gives
            // ActivityStore_TreasureBox_X.
            if (m_Data.sIconType.Equals("bag_item") ||
                m_Data.sIconType.Equals("coin")     ||
                m_Data.sIconType.Equals("gem")      ||
                m_Data.sIconType.Equals("ticket"))
            {
               m_MysteryBoxSprite.enabled = false;
               SetBagItemReward();
            }
            else
            {
                m_MysteryBoxSprite.enabled = true;
                m_MysteryBoxSprite.spriteName = "ActivityStore_TreasureBox_" + m_Data.sIconType;
            }
        }



        // 沒有說明資料時隱藏說明圖標
        private void SetExplanationBtnEnable()
        {
            // Currency rewards hide the explanation button; bag_item and box types keep it.
            if (m_Data.sIconType.Equals("coin") ||
                m_Data.sIconType.Equals("gem") ||
                m_Data.sIconType.Equals("ticket"))
            {
                m_ExplanationBtnTf.gameObject.SetActive(false);
                m_isExplanationEnable = false;
            }
            else
            {
                m_ExplanationBtnTf.gameObject.SetActive(true);
                m_isExplanationEnable = true;
            }
        }



        // 設定按鈕
        private void SetBtn()
        {
            if (m_Data.iCanBuyValue > 0)
            {
                SetBuyBtnEnable(true);
            }
            else
            {
                SetBuyBtnEnable(false);
            }
        }



        // 設定道具名稱
        private void SetName()
        {
            m_ProductName.FindLabel("name").text = m_Data.sName;
        }



        // 設定限制購買整數
        private void SetBuyValue(int _iCanBuyValue, int _iMaxBuyValue)
        {
            // Read only once per cell because after the first call the label holds formatted text,
            // not placeholders. If the label text is {0}/{1}, can-buy 3 and max 5 give 3/5.
            if (string.IsNullOrEmpty(m_BuyValueStringTemp))
            {
                UILabel BuyValueLabelTemp_buyValue = m_BuyValueLable.FindLabel("buyValue");
                m_BuyValueStringTemp = BuyValueLabelTemp_buyValue.text;                
            }
            string[] sAry = new string[] { _iCanBuyValue.ToString(), _iMaxBuyValue.ToString() };
            string sBuyValue = string.Format(m_BuyValueStringTemp, sAry);
            m_BuyValueLable.SetLabelString("buyValue", sBuyValue);
        }



        // 設定價格
        private void SetPrice()
        {
            // N0 rounds to no decimals with group separators, so 12345.6 shows as 12,346 under an
            // en-US culture.
            m_PriceLable.text = m_Data.dPrice.ToString("N0");
            m_PriceGrid.InitSize();
        }



        // vip鎖設定
        private void SetVipLock()
        {
            // The lock shows when the required VIP level exceeds the player's. The symbol sprite
            // index is that level minus one, so a lock of 3 picks sprite 2.
            if (m_Data.iVipLock > UserData.Instance.m_iVIPLv)
            {
                m_VipLock.gameObject.SetActive(true);
                m_VipSymbol.ChangeSprite(m_Data.iVipLock - 1);
            }
            else
            {
                m_VipLock.gameObject.SetActive(false);
            }
        }



        // 背景選擇
        private void SetBackground()
        {
            // 普通
            // "ActivityStore_ProgressBar_Common", 
            // "ActivityStore_ProgressBar_Bronzed", 
            // "ActivityStore_ProgressBar_Silvered",  
            // "ActivityStore_ProgressBar_Gilded"

            // 依照價格設定
            // 1000 以下普通
            // 1000以上通白銅
            // 5000以上銀
            // 1萬以上金
            if (m_Data.dPrice >= 10000)
            {
                // Checks run from the highest threshold down, so a boundary price falls into the
                // higher tier: 10000 gives index 3, exactly 5000 gives 2, 999 gives 0.
                m_BgChanger.ChangeSprite(3);
                return;
            }
            if (m_Data.dPrice >= 5000)
            {
                m_BgChanger.ChangeSprite(2);
                return;
            }
            if (m_Data.dPrice >= 1000)
            {
                m_BgChanger.ChangeSprite(1);
                return;
            }
            m_BgChanger.ChangeSprite(0);
        }



        // 設定購買按鈕開關
        public void SetBuyBtnEnable(bool _isEnable)
        {
            m_BuyBtn.isEnabled = _isEnable;
            m_isCanClick = _isEnable;
            // Disabling tints every widget in m_BtnUIWidgetAry half grey; enabling resets them to
            // white.
            Color color = _isEnable ? new Color(1f, 1f, 1f) : new Color(0.5f, 0.5f, 0.5f);
            for (int i = 0; i < m_BtnUIWidgetAry.Length; i++)
            {
                m_BtnUIWidgetAry[i].color = color;
            }
        }
        public void SetBuyBtnEnableBecauseTime(bool _isEnable)
        {
            // Sold-out products stay locked whatever the time, and unlike SetBuyBtnEnable this
            // leaves the widget colours untouched.
            if (m_Data.iCanBuyValue <= 0)
            {
                return;
            }
            m_BuyBtn.isEnabled = _isEnable;
            m_isCanClick = _isEnable;
        }



        //----------------------------------呼叫OnBuyAction--------------------------------------
        // 按下購買按鈕
        public void OnClickBuyBtn()
        {
            if (m_isCanClick == false)
            {
                return;
            }
            // Disabled before OnBuyAction runs so a second click cannot send another purchase
            // while the first is pending; BuyProductCallback re-enables it when the result allows.
            m_isCanClick = false;
            SetBuyBtnEnable(false);
            if (OnBuyAction != null)
            {
                OnBuyAction(m_Data, BuyProductCallback);
            }
        }


        // 按下說明按鈕
        public void OnClickExplanationBtn()
        {
            if (m_isExplanationEnable == false)
            {
                return;
            }
            if (OnExplanationAction != null)
            {
                OnExplanationAction(m_Data);
            }
        }



        void OnDestroy()
        {
            // Only the buy delegate is cleared; OnExplanationAction keeps its handlers.
            OnBuyAction = null;
        }

        

        // 購買商品後, 咱們購買欄位與招牌欄位是否爲0, 以此調整購買按鈕開關
        private void BuyProductCallback(EventSystem_ActivityStoreCtrl.BuyProductResultData _ResultData)
        {
            // A null result re-enables the button so the player can retry.
            if (_ResultData == null)
            {
                m_isCanClick = true;
                SetBuyBtnEnable(true);
                return;
            }
            // The limit text updates only on status 0. The button re-enables whenever iCanBuyValue
            // stays positive, whatever the status, and stays disabled when it reaches zero.
            if (_ResultData.iStatue == 0)
            {
                SetBuyValue(_ResultData.iCanBuyValue, _ResultData.iMaxBuyValue);
            }
            if (_ResultData.iCanBuyValue > 0)
            {
                m_isCanClick = true;
                SetBuyBtnEnable(true);
            }
        }



        // 建立背包物件
        private Transform SetBagItemReward()
        {
            // With no template passed to InitData nothing is spawned, and since SetIcon already
            // hid the box sprite the cell shows no icon.
            if (m_ItemObjectTemp == null)
            {
                return null;
            }

            // The copy is parented under m_ItemCreateRoot and its local transform reset, so it
            // sits at the root's origin at unit scale.
            ItemObjCtrl tagItemObjCtrl = GameObject.Instantiate(m_ItemObjectTemp, m_ItemCreateRoot).GetComponent<ItemObjCtrl>();
            if (tagItemObjCtrl != null)
            {                
                tagItemObjCtrl.transform.localScale     = Vector3.one;
                tagItemObjCtrl.transform.localPosition  = Vector3.zero;
                tagItemObjCtrl.transform.localRotation  = Quaternion.Euler(Vector3.zero);
                if (m_Data.sIconType.Equals("bag_item"))
                {
                    tagItemObjCtrl.SetItem(m_Data.GetItemInfo.m_StaticData, m_Data.GetItemInfo.m_DynamicData, ItemObjCtrl.ClickEvent.DoNothing);
                }
                else if (m_Data.sIconType.Equals("coin"))
                {
                    // dItemValue is cast to int, which truncates fractions, e.g. 2.9 becomes 2.
                    tagItemObjCtrl.SetSpecialItem(ItemObjCtrl.SpecialItemType.Coin, (int)m_Data.dItemValue);
                }
                else if (m_Data.sIconType.Equals("gem"))
                {
                    tagItemObjCtrl.SetSpecialItem(ItemObjCtrl.SpecialItemType.Gem, (int)m_Data.dItemValue);
                }
                else if (m_Data.sIconType.Equals("ticket"))
                {
                    tagItemObjCtrl.SetSpecialItem(ItemObjCtrl.SpecialItemType.Ticket, (int)m_Data.dItemValue);
                }
                return tagItemObjCtrl.transform;
            }
            // Also null when the template carries no ItemObjCtrl; the instantiated copy then stays
            // under the root with its transform unchanged.
            return null;
        }
    }
}
