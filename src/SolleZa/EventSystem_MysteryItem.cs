/*
 * Shows one mystery-store offer as a card. Root stores the data, plays the entry tweens, and fills
 * the background, effects, names, info, picture, prices, VIP points, sold-out state and detail
 * button from it. Prices come from the offer data unless BuyCtrl reports a local price in RMB;
 * then the sale price is the local amount, and the original money price is converted with
 * ArgsCtrl's rate. Money offers show the money buy button and gem offers the gem button, while
 * sold-out offers show the purchased marker instead. SetPurchased and SetBtnEnabled let outside
 * code change the buy state later.
 */
using UnityEngine;
using System.Collections;

namespace SolleZa
{
    public class EventSystem_MysteryItem : MonoBehaviour
    {

        public System.Action<string> OnCliekDetailInfoBtn;
		/// <summary>
		/// Receives the card's offer data when either buy button is clicked.
		/// </summary>
		public System.Action<MysteryItemData> OnClickBuyBtn;

		/// <summary>
		/// Set by Root and read by GetFlashSaleID and every Set method, so Root must run first.
		/// </summary>
		private MysteryItemData m_Data;

        [SerializeField]
        private EventSystem_MysteryStoreMainPage m_MainPage;
        [SerializeField]
        private UISprite m_BackgroundSprite;
        [SerializeField]
        private Transform m_SpecialLevelEffectTf;
        [SerializeField]
        private UILabel[] m_NameLabelAry;
        [SerializeField]
        private Transform m_PicLoadingcircle;
        [SerializeField]
        private UITexture m_DefaultPicTexture;
        [SerializeField]
        private UITexture m_PicTexture;
        [SerializeField]
        private UILabel[] m_InfoLabelAry;
        [SerializeField]
        private Transform m_OriginalPriceRootTf;
        [SerializeField]
        private UILabel[] m_OriginalPriceLabelAry;
        [SerializeField]
        private UIWidgetGrid[] m_OriginalPriceGridAry;
        [SerializeField]
        private UILabel m_MoneyOnSalePriceLabel;
        [SerializeField]
        private UILabel m_GemOnSalePriceLabel;
        [SerializeField]
        private UIButton m_MoneyBuyBtn;
        [SerializeField]
        private UIButton m_GemBuyBtn;
        [SerializeField]
        private UIWidgetGrid m_GemBuyBtnGrid;
        [SerializeField]
        private Transform m_PurchasedBtnTf;
        [SerializeField]
        private UILabel m_VipLabel;
        [SerializeField]
        private UITweener[] m_TweenerAry;
        [SerializeField]
        private UITweener[] m_SpecialTweenerAry;
        [SerializeField]
        private UITweener[] m_BtnEnabledTweenerAry;

        [SerializeField]
        private Transform m_DetailBtnTf;


        /// <summary>
        /// Sprite names for panel types 0 to 3; any other type gets BG_0.
        /// </summary>
        private readonly string BG_0 = "MysteryStore_CardBg_04";
        private readonly string BG_1 = "MysteryStore_CardBg_03";
        private readonly string BG_2 = "MysteryStore_CardBg_01";
        private readonly string BG_3 = "MysteryStore_CardBg_02";

        /// <summary>
        /// The level effects are switched only in landscape, as SetBg shows.
        /// </summary>
        [SerializeField]
        private Transform m_Level3Effect;
        [SerializeField]
        private Transform m_Level3ParticleEffect;
        [SerializeField]
        private Transform m_Level2Effect;

        public string GetFlashSaleID
        {
            get
            {
                return m_Data.sFlashSaleId;
            }
        }

        /// <summary>
        /// 配置
        /// </summary>
        /// <param name="_Data"></param>
		public void Root(MysteryItemData _Data)
		{
            m_Data = _Data;
            InAnimation();
        }
			
        /// <summary>
        /// 清理
        /// </summary>
        public void Clean()
        {
            // Only the downloaded texture is destroyed; the card object is left for its owner.
            if (m_PicTexture != null && m_PicTexture.mainTexture != null)
                Destroy(m_PicTexture.mainTexture);
        }

        /// <summary>
        /// 设置按钮Enabled
        /// </summary>
        public void SetBtnEnabled(bool _isEnabled)
        {
            // Both buy buttons change together. The enable tweeners play forward when disabling
            // and in reverse when enabling.
            m_MoneyBuyBtn.isEnabled = _isEnabled;
            m_GemBuyBtn.isEnabled = _isEnabled;
            for (int i = 0; i < m_BtnEnabledTweenerAry.Length; i++)
            {
                if (_isEnabled)
                {
                    m_BtnEnabledTweenerAry[i].PlayReverse();
                }
                else
                {
                    m_BtnEnabledTweenerAry[i].PlayForward();
                }
            }
        }

        /// <summary>
        /// 设置已购买状态
        /// </summary>
        public void SetPurchased()
        {
            // Hides both buy buttons, whichever currency the offer uses.
            m_PurchasedBtnTf.gameObject.SetActive(true);
            m_MoneyBuyBtn.gameObject.SetActive(false);
            m_GemBuyBtn.gameObject.SetActive(false);
        }

        /// <summary>
        /// 進場動畫
        /// </summary>
        private void InAnimation()
        {
            for (int i = 0; i < m_TweenerAry.Length; i++)
            {
                m_TweenerAry[i].PlayForward();
            }
            SetUI();
        }

		/// <summary>
		/// 特殊动畫
		/// </summary>
		private void SpecialAnimation()
		{
            // Called only from SetBg, for a type 3 panel in landscape.
            for (int i = 0; i < m_SpecialTweenerAry.Length; i++)
            {
                m_SpecialTweenerAry[i].PlayForward();
            }
		}
        /// <summary>
        /// 設定UI
        /// </summary>
        private void SetUI()
        {
            // SetSoldOut runs after SetPrice, so for sold-out offers it overrides the buy-button
            // visibility that SetPrice chose.
            SetBg();
            SetName();
            SetInfo();
            SetTexture();
            SetPrice();
            SetVip();
            SetSoldOut();
            SetDetailBtnTf();
        }

        private void SetDetailBtnTf()
        {
            m_DetailBtnTf.gameObject.SetActive(!string.IsNullOrEmpty(m_Data.sDetailInfoUrl));
        }

        private void SetSoldOut()
        {
            // Sold out turns the purchased marker on and both buy buttons off. Otherwise only the
            // marker is turned off, which keeps the button SetPrice chose.
            if (m_Data.isSoldOut)
            {
                m_PurchasedBtnTf.gameObject.SetActive(m_Data.isSoldOut);
                m_MoneyBuyBtn.gameObject.SetActive(!m_Data.isSoldOut);
                m_GemBuyBtn.gameObject.SetActive(!m_Data.isSoldOut);
            }
            else
            {
                m_PurchasedBtnTf.gameObject.SetActive(false);
            }

            // The buttons end up disabled exactly when the offer is sold out.
            SetBtnEnabled(!(m_Data.isSoldOut));
        }

        private void SetVip()
        {
            // Zero or negative VIP points hide the label; a positive value such as 30 reads "VP
            // 30".
            if (m_Data.iVipPoint <= 0)
            {
                m_VipLabel.enabled = false;
            }
            else
            {
                m_VipLabel.text = "VP " + m_Data.iVipPoint.ToString();
            }
        }
        /// <summary>
        /// 設定價格
        /// </summary>
        private void SetPrice()
		{
			// Asks BuyCtrl for a local price for this pay ID. With none, or with a currency other
			// than RMB, the offer's own prices are used.
			JSON _localJson = BuyCtrl.Instance.GetLocalPriceProductInfo(m_Data.sPayId);
			// local_currency
			string _Cur = null;
			// local_amount
			double _Amt = 0.0f;
			if(_localJson != null)
			{
				_Cur = _localJson.ToString("local_currency");
				if(_Cur == "RMB")
				{
					// Only an RMB local price is read. For any other currency _Amt stays 0, but it
					// is then never shown.
					double _RMB = _localJson.ToDouble("local_amount");
					_Amt = _RMB;
				}
			}

            // The original-price row appears only for a positive original price.
            if (m_Data.dOriginalPrice > 0)
            {
                for (int i = 0; i < m_OriginalPriceLabelAry.Length; i++)
				{
					// RMB
					if(_Cur != null && _Cur == "RMB")
					{
						// Money prices are converted with ArgsCtrl's rate and rounded to whole
						// units with Math.Round's default round-half-to-even. For example, 4.99 at
						// a rate of 7 gives 34.93, shown as ¥35, and 34.5 would become 34. Gem
						// prices are shown unchanged.
						if (m_Data.sCurrencyType == "money")
							m_OriginalPriceLabelAry[i].text = "¥" + System.Math.Round(m_Data.dOriginalPrice * ArgsCtrl.Instance.m_iUSD_To_RMB, 0).ToString();
						else
							m_OriginalPriceLabelAry[i].text = m_Data.dOriginalPrice.ToString();
					}
					else
					{
						// Outside RMB, money prices get a $ prefix and gem prices get none, so
						// 4.99 in money shows as $4.99.
						string _Str = m_Data.sCurrencyType == "money" ? "$" : string.Empty;
						m_OriginalPriceLabelAry[i].text = _Str + m_Data.dOriginalPrice.ToString();
					}	
                }
                for (int i = 0; i < m_OriginalPriceGridAry.Length; i++)
                {
                    // The grids are resized after the labels change so they fit the new text.
                    m_OriginalPriceGridAry[i].InitSize();
                }
                m_OriginalPriceRootTf.gameObject.SetActive(true);
            }
            else
            {
                m_OriginalPriceRootTf.gameObject.SetActive(false);
            }
            if (m_Data.sCurrencyType == "money")
            {
				// In RMB the label shows the currency code and the local amount, for example "RMB
				// 32". Otherwise it shows the offer's currency ID and sale price.
				if(_Cur != null && _Cur == "RMB")
				{
					m_MoneyOnSalePriceLabel.text = _Cur + " "+ _Amt.ToString();
				}
				else
				{
					m_MoneyOnSalePriceLabel.text = m_Data.sCurrencyId + " " + m_Data.dOnSalePrice.ToString();
				}
                m_MoneyBuyBtn.gameObject.SetActive(true);
                m_GemBuyBtn.gameObject.SetActive(false);
            }
            else
            {
                m_GemOnSalePriceLabel.text = m_Data.dOnSalePrice.ToString();
                m_MoneyBuyBtn.gameObject.SetActive(false);
                m_GemBuyBtn.gameObject.SetActive(true);
                // The gem grid is resized after its label changes so the button fits the new
                // number.
                m_GemBuyBtnGrid.InitSize();
            }
        }

        /// <summary>
        /// 設定圖片
        /// </summary>
		private void SetTexture()
        {
			m_PicLoadingcircle.gameObject.SetActive(true);
			// Unity cannot start a coroutine on an inactive object. An inactive card therefore
			// keeps its loading circle and default picture.
			if (this.gameObject.activeInHierarchy)
				StartCoroutine(GetTexture(m_Data.sPicUrl));
		}

        private IEnumerator GetTexture(string _sUrl)
        {

            WWW _www = new WWW(_sUrl);

            yield return _www;
            // A response under 10 bytes counts as a failure, as an error does. The loading circle
            // and default picture then stay.
            if (_www.error != null || _www.size < 10)
            {
                Debug.Log("[event] mystery store " + _www.error, Debug.PrintLevel.all);
            }
            else
            {
                m_PicTexture.mainTexture = _www.texture;
                m_PicLoadingcircle.gameObject.SetActive(false);
                m_DefaultPicTexture.enabled = false;
                m_PicTexture.enabled = true;
            }
            // The request is disposed on both paths, after the texture has been taken from it.
            _www.Dispose();
            _www = null;
        }

        /// <summary>
        /// 設定次標簡述
        /// </summary>
        private void SetInfo()
        {
            for (int i = 0; i < m_InfoLabelAry.Length; i++)
            {
                m_InfoLabelAry[i].text = m_Data.sInfo;
            }
        }

        /// <summary>
        /// 設定名稱
        /// </summary>
        private void SetName()
        {
            for (int i = 0; i < m_NameLabelAry.Length; i++)
            {
                m_NameLabelAry[i].text = m_Data.sTitle;
            }
        }

        /// <summary>
        /// 設定背景
        /// </summary>
        private void SetBg()
        {
            m_BackgroundSprite.spriteName = GetBgSpriteName(m_Data.iPanelType);
            // Panel effects appear only in landscape; in portrait the special and level 3 effects
            // are hidden.
            if (!ScreenCtrl.Instance.IsScreenPortrait)
            {

                if (m_Data.iPanelType == 3)
                {
                    m_SpecialLevelEffectTf.gameObject.SetActive(true);
                    m_Level3Effect.gameObject.SetActive(true);
                    if (BaseFunc.IsPadScale)
                    {
                        // On pad screens the particle scale is multiplied by 0.9 on top of its
                        // current value. A scale of 1 becomes 0.9.
                        m_Level3ParticleEffect.transform.localScale *= 0.9f;
                    }
                    SpecialAnimation();
                }
                else if (m_Data.iPanelType == 2)
                {
                    m_SpecialLevelEffectTf.gameObject.SetActive(false);
                    // Type 2 shows its level 2 effect instead of the special one.
                    m_Level2Effect.gameObject.SetActive(true);
                }
                else
                {
                    m_SpecialLevelEffectTf.gameObject.SetActive(false);
                }
            }
            else
            {
                m_SpecialLevelEffectTf.gameObject.SetActive(false);
                m_Level3Effect.gameObject.SetActive(false);
            }
        }

        private string GetBgSpriteName(int _iType)
        {
            switch (_iType)
            {
                case 0:
                    return BG_0;
                case 1:
                    return BG_1;
                case 2:
                    return BG_2;
                case 3:
                    return BG_3;
                default:
                    return BG_0;
            }
        }

        /// <summary>
        /// 點擊詳細按鈕
        /// </summary>
        public void ClickDetailInfoBtn()
        {
            if (OnCliekDetailInfoBtn != null)
                OnCliekDetailInfoBtn(m_Data.sDetailInfoUrl);
        }



		public void ClickBuyBtn()
		{
			// With no listener attached, the click is ignored.
			if (OnClickBuyBtn != null)
			OnClickBuyBtn(m_Data);
		}
    }
}
