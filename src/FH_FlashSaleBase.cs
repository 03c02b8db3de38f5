/*
 * Holds the state and serialized layout shared by flash sale popups. Each SaleProduct pairs a root
 * object with the product data filled at runtime and one ProductUIGroup of widgets per product. A
 * ProductUIGroup gathers the coin, VP, price and item widgets, the buy button, and icon sizing
 * limits.
 */
using UnityEngine;
using System;
using System.Collections.Generic;



public class FH_FlashSaleBase : PopUpMessageBase
{
#region Fine Seirzable fileds
	protected enum State
	{
		INIT,
		IDLE,
		WAIT_BUY,
		BUY_COMPLETE,
		BUY_CANCEL,
		CLOSE,
	}

	[System.Serializable]
	protected class SaleProduct
	{
		public GameObject m_ProductRoot;
		[HideInInspector]
		public List<ProductInfo> m_ProductInfoList = new List<ProductInfo>();
		public List<ProductUIGroup> m_UIGroupList;
	}
	[System.Serializable]
	public class ProductUIGroup
	{
		public GameObject m_GiftRoot;
		public UIWidgetGrid m_CoinGrid;		
		public UILabel m_CoinLabel;
		public UILabel m_VpLabel;
		public UILabel m_PriceLabel;
		public UIButton m_BuyButton;
		public FH_NGUIButtonEventID m_ButtonEvent;
		public UIGrid m_ItemGrid;
		public float m_fIconScale = 1;
		public float m_fMaxIconWidth = 50;
		public float m_fMinIconWidth = 50;
		public int m_iMaxIconCount = 5;
	}

	[Header("---FH_FlashSaleBase---")]
	[SerializeField]
	protected GameObject m_LoadingCircle;
	[SerializeField]
	protected UIButton m_XBtn;
	[SerializeField]
	protected List<SaleProduct> m_SaleProduct;

#endregion
	protected Timer m_waitForBuyCompleteTimer = new Timer();
	protected FlashSaleInfo m_flashSaleinfo;
	/// <summary>
	/// Starts as IDLE; InitBase is what moves it to INIT.
	/// </summary>
	protected State m_State = State.IDLE;
	protected int m_iFlashType;



	public void InitBase()
	{
		m_State = State.INIT;


	}


}
