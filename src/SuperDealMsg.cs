/*
 * Fills a deal popup from a deal-info object and a command time. ChangeSuperDealInfo uses the
 * layout index to show one layout root and hide the rest. It fills each product group's coin,
 * price, VP, gem and ticket labels, and spawns item icons into that group's widget grid. It then
 * starts a countdown whose expiry calls TimeUp, which flags the deal as expired and greys out and
 * disables the buy buttons. Tween helpers drive the background colour and the root's position and
 * scale, and the three click methods pass a product index to the ClickBuyBtn handler.
 */
using UnityEngine;
using System.Collections.Generic;
using Items;
using DG.Tweening;

public class SuperDealMsg : MonoBehaviour {
	
	#region Id 劃分
	/// <summary>
	/// Each numeric value is used directly as an index into m_SuperDealObjInfoAry, so the inspector
	/// array order must follow these values.
	/// </summary>
	public enum LAYOUT_TYPE
	{
		None = 999,
		Single_Coin = 0,//slg 金幣
		Single_Item = 1,//slg 道具
		Single_Main_Coin_Item = 2,//slg 金幣Main；下方道具
		Single_Main_Item_Coin = 3,//slg 道具Main；下方金幣
		Double_Item = 4,//dlg 道具；
		Double_Main_Coin_Item = 5,//dlg 金幣Main；道具+寶石兩行
		Triple_Coin = 6,//tlg 金幣
		Double_AllBuy_Coin_Item = 7,//金幣Main；道具+寶石兩行
		Double_AllBuy_Item = 8//道具；
			
	}
	#endregion

	/// <summary>
	/// Reset to false at the start of each ChangeSuperDealInfo call. It becomes true when the
	/// remaining time is already negative, or when the countdown calls TimeUp.
	/// </summary>
	private bool m_bIsTimeUp;
	public bool bIsTimeUp
	{ get { return m_bIsTimeUp; } }

	#region 更改 SuperDeal 資訊，開啟Ui時需要
	/// <summary>
	/// 更改 SuperDeal 資訊，開啟Ui時需要
	/// </summary>
	/// <param name="_SuperDealInfo"></param>
	public void ChangeSuperDealInfo(Texture2D _BgTexture, SuperDealCtrl.SuperDealInfo _SuperDealInfo, int iCmdTime)
	{
		m_bIsTimeUp = false;

		// The same integer selects the layout entry and is compared with LAYOUT_TYPE values for
		// alignment and all-buy handling.
		int iLayoutType = _SuperDealInfo.m_LayoutType;

		CloseAllLayout();
		m_SuperDealObjInfoAry[iLayoutType].m_LayoutRootGobj.SetActive(true);
		m_BgTexture.mainTexture = _BgTexture;

		ProductObjGroup[] ProductObjGroupAry = m_SuperDealObjInfoAry[iLayoutType].m_ProductObjGroupAry;
		SuperDealCtrl.SDProductInfo[] SDProductInfoAry = _SuperDealInfo.m_ProductInfoAry;

		// Icons spawned by the previous call are destroyed first, so reopening the popup does not
		// stack duplicate items in the grids.
		for (int i = 0; i < _RefItemList.Count; i++)
		{
			Destroy(_RefItemList[i].gameObject);
		}
		_RefItemList.Clear();
		AlignBottomBaseUIPos(iLayoutType);

		// The all-buy total is reset only when the sum label exists; the all-buy object is shown
		// just for the two AllBuy layouts.
		if((iLayoutType == (int)LAYOUT_TYPE.Double_AllBuy_Item || iLayoutType == (int)LAYOUT_TYPE.Double_AllBuy_Coin_Item) && m_lAllBuySum != null)
		{
			m_dAllBuyPrice = 0;
			if(m_AllBuyObj != null)
			{
				m_AllBuyObj.SetActive(true);
			}
		}
		else
		{
			if(m_AllBuyObj != null)
			{
				m_AllBuyObj.SetActive(false);
			}
		}

		m_LeftNumberLabel.text = "Left : " + _SuperDealInfo.m_iLeftNumber;
		// Remaining time is the deal's left time minus the command time. For example, 300 - 120
		// counts down 180, while 100 - 120 = -20 only sets the flag and never starts the timer.
		if (_SuperDealInfo.m_fLeftTime - iCmdTime < 0)
		{
			m_bIsTimeUp = true;
		}
		else
		{
			m_CountDownTimer.SetCountDownTime(_SuperDealInfo.m_fLeftTime - iCmdTime, TimeUp);
			m_CountDownTimer.StartCounting();
		}

		// Product info is read with the same index as the layout's groups, so the deal must supply
		// at least as many products as the layout has groups.
		for (int ProductGroupIdx = 0; ProductGroupIdx < ProductObjGroupAry.Length; ProductGroupIdx++)
		{
			#region 金幣
			if (ProductObjGroupAry[ProductGroupIdx].m_CoinLabel)
			{
				ProductObjGroupAry[ProductGroupIdx].m_CoinLabel.text = SDProductInfoAry[ProductGroupIdx].m_dCoin.ToString("N0");
			}
			#endregion
			#region (Local)價錢
			if (ProductObjGroupAry[ProductGroupIdx].m_PriceLabel)
			{
				// When local price info exists with currency "RMB", the local amount is shown.
				// Otherwise the deal's own currency id and price are used.
				JSON ProductInfoJSON = BuyCtrl.Instance.GetLocalPriceProductInfo(SDProductInfoAry[ProductGroupIdx].m_PayId);
				if (ProductInfoJSON != null)
				{
					double m_LocalAmount = ProductInfoJSON.ToDouble("local_amount");
					string m_LocalCurrency = ProductInfoJSON.ToString("local_currency");

					if (!string.IsNullOrEmpty(m_LocalCurrency) && m_LocalCurrency == "RMB")
					{
						ProductObjGroupAry[ProductGroupIdx].m_PriceLabel.text = m_LocalCurrency + " " + m_LocalAmount.ToString();
						if(iLayoutType == (int)LAYOUT_TYPE.Double_AllBuy_Item || iLayoutType == (int)LAYOUT_TYPE.Double_AllBuy_Coin_Item)
						{
							// The all-buy sum adds every group except the last one, and the label
							// is rewritten after each addition. For example, groups priced 10, 30
							// and 50 give a sum of 40.
							if (m_lAllBuySum != null && ProductGroupIdx < ProductObjGroupAry.Length - 1)
							{
								m_dAllBuyPrice += m_LocalAmount;
								m_lAllBuySum.text = m_LocalCurrency + " " + m_dAllBuyPrice.ToString();
							}
						}
					}
					else
					{
						ProductObjGroupAry[ProductGroupIdx].m_PriceLabel.text = SDProductInfoAry[ProductGroupIdx].m_CurrencyId + " " + SDProductInfoAry[ProductGroupIdx].m_dPrice.ToString();

						if(iLayoutType == (int)LAYOUT_TYPE.Double_AllBuy_Item || iLayoutType == (int)LAYOUT_TYPE.Double_AllBuy_Coin_Item)
						{
							if (m_lAllBuySum != null && ProductGroupIdx < ProductObjGroupAry.Length - 1)
							{
								m_dAllBuyPrice += SDProductInfoAry[ProductGroupIdx].m_dPrice;
								// The currency prefix comes from the group being added, so the
								// label shows the currency of the last group summed.
								m_lAllBuySum.text = SDProductInfoAry[ProductGroupIdx].m_CurrencyId + " " + m_dAllBuyPrice.ToString();
							}
						}
					}
				}
				else
				{
					ProductObjGroupAry[ProductGroupIdx].m_PriceLabel.text = SDProductInfoAry[ProductGroupIdx].m_CurrencyId + " " + SDProductInfoAry[ProductGroupIdx].m_dPrice.ToString();

					if(iLayoutType == (int)LAYOUT_TYPE.Double_AllBuy_Item || iLayoutType == (int)LAYOUT_TYPE.Double_AllBuy_Coin_Item)
					{
						if (m_lAllBuySum != null && ProductGroupIdx < ProductObjGroupAry.Length - 1)
						{
							m_dAllBuyPrice += SDProductInfoAry[ProductGroupIdx].m_dPrice;
							m_lAllBuySum.text = SDProductInfoAry[ProductGroupIdx].m_CurrencyId + " " + m_dAllBuyPrice.ToString();
						}
					}
				}
			}
			#endregion
			#region VP
			if (ProductObjGroupAry[ProductGroupIdx].m_VPLabel)
			{
				ProductObjGroupAry[ProductGroupIdx].m_VPLabel.text = "VP : " + SDProductInfoAry[ProductGroupIdx].m_dVP.ToString();
			}
			#endregion
			int ItemTotalNum = 0;
			#region Gem
			// A gem or ticket widget is shown only when its amount is above zero. It is touched
			// only if both the widget and its label are assigned.
			if (ProductObjGroupAry[ProductGroupIdx].m_GemUIWidget && ProductObjGroupAry[ProductGroupIdx].m_GemLabel)
			{
				if (SDProductInfoAry[ProductGroupIdx].m_dGem > 0)
				{
					ProductObjGroupAry[ProductGroupIdx].m_GemUIWidget.gameObject.SetActive(true);
					ProductObjGroupAry[ProductGroupIdx].m_GemLabel.text = SDProductInfoAry[ProductGroupIdx].m_dGem.ToString();
					ItemTotalNum++;
				}
				else
				{
					ProductObjGroupAry[ProductGroupIdx].m_GemUIWidget.gameObject.SetActive(false);
				}
			}
			#endregion
			#region Ticket
			if (ProductObjGroupAry[ProductGroupIdx].m_TicketUIWidget && ProductObjGroupAry[ProductGroupIdx].m_TicketLabel)
			{
				if (SDProductInfoAry[ProductGroupIdx].m_dTicket > 0)
				{
					ProductObjGroupAry[ProductGroupIdx].m_TicketUIWidget.gameObject.SetActive(true);
					ProductObjGroupAry[ProductGroupIdx].m_TicketLabel.text = SDProductInfoAry[ProductGroupIdx].m_dTicket.ToString();
					ItemTotalNum++;
				}
				else
				{
					ProductObjGroupAry[ProductGroupIdx].m_TicketUIWidget.gameObject.SetActive(false);
				}
			}
			#endregion
			#region Item
			// Items are built only when the grid already has a non-null widget array. The array is
			// then cleared and rebuilt with the gem widget, the ticket widget (each only if its
			// amount is positive), and then one widget per item, in that order.
			if (ProductObjGroupAry[ProductGroupIdx].m_ItemAlignCenterTform != null && ProductObjGroupAry[ProductGroupIdx].m_UIWidgetGrid.m_UIWidgetAry != null)
			{
				var goItem = BundleCtrl.Instance.GetResObject("Item") as GameObject;
				if(SDProductInfoAry[ProductGroupIdx].m_ItemInfoAry != null && SDProductInfoAry[ProductGroupIdx].m_ItemInfoAry.Count > 0 && goItem != null)
				{
					ProductObjGroupAry[ProductGroupIdx].m_UIWidgetGrid.m_UIWidgetAry= null;
					List<UIWidget> UIWidgetList = new List<UIWidget>();

					if(SDProductInfoAry[ProductGroupIdx].m_dGem>0 && ProductObjGroupAry[ProductGroupIdx].m_GemUIWidget)
					{
						UIWidgetList.Add(ProductObjGroupAry[ProductGroupIdx].m_GemUIWidget);
					}
					if(SDProductInfoAry[ProductGroupIdx].m_dTicket>0 && ProductObjGroupAry[ProductGroupIdx].m_TicketUIWidget)
					{
						UIWidgetList.Add(ProductObjGroupAry[ProductGroupIdx].m_TicketUIWidget);
					}

					for(int ItemIdx = 0 ; ItemIdx < SDProductInfoAry[ProductGroupIdx].m_ItemInfoAry.Count ; ItemIdx ++)
					{
						// Each icon is parented to the group's align transform at local origin
						// with 1.2 scale. It gets an added UIWidget at depth 150 so the grid can
						// lay it out with the other widgets.
						ItemObjCtrl InitItemForUI = GameObject.Instantiate(goItem,ProductObjGroupAry[ProductGroupIdx].m_ItemAlignCenterTform).GetComponent<ItemObjCtrl>();
						InitItemForUI.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
						InitItemForUI.transform.localPosition = Vector3.zero;
						UIWidget Widget = InitItemForUI.gameObject.AddComponent<UIWidget>();
						Widget.depth = 150;
						InitItemForUI.SetItem(SDProductInfoAry[ProductGroupIdx].m_ItemInfoAry[ItemIdx].m_StaticData, SDProductInfoAry[ProductGroupIdx].m_ItemInfoAry[ItemIdx].m_DynamicData, ItemObjCtrl.ClickEvent.ShowPopUpHint, false);
						UIWidgetList.Add(Widget);
						// Kept so the next ChangeSuperDealInfo call can destroy these icons.
						_RefItemList.Add(InitItemForUI);
					}

					ProductObjGroupAry[ProductGroupIdx].m_UIWidgetGrid.m_UIWidgetAry=UIWidgetList.ToArray();
					// InitSize runs after the array is assigned so the grid measures the rebuilt
					// widget list.
					ProductObjGroupAry[ProductGroupIdx].m_UIWidgetGrid.InitSize();
				}
			}
			#endregion
		}
	}
	#endregion
	/// <summary>
	/// Passed to the countdown as its expiry callback.
	/// </summary>
	private void TimeUp()
	{
		m_bIsTimeUp = true;
		BlockAllBtn(true);
	}

	#region 依據Layout UI不同做 Align
	/// <summary>
	/// 依據Layout UI不同做 Align
	/// </summary>
	/// <param name="_LayoutType"></param>
	private void AlignBottomBaseUIPos(int _LayoutType)
	{
		// Coin-led layouts put the bottom base at y = -402 and item-led layouts at y = -390,
		// keeping x and z. The AllBuy types and any other value leave the position unchanged.
		switch (_LayoutType)
		{
			case (int)LAYOUT_TYPE.Single_Coin:
			case (int)LAYOUT_TYPE.Single_Main_Coin_Item:
			case (int)LAYOUT_TYPE.Triple_Coin:
				m_BottomBaseUI.transform.localPosition = new Vector3(m_BottomBaseUI.transform.localPosition.x, -402, m_BottomBaseUI.transform.localPosition.z);
				break;
			case (int)LAYOUT_TYPE.Single_Item:
			case (int)LAYOUT_TYPE.Single_Main_Item_Coin:
			case (int)LAYOUT_TYPE.Double_Item:
			case (int)LAYOUT_TYPE.Double_Main_Coin_Item:
				m_BottomBaseUI.transform.localPosition = new Vector3(m_BottomBaseUI.transform.localPosition.x, -390, m_BottomBaseUI.transform.localPosition.z);
				break;

		}
	}
	#endregion

	#region 關閉所有LayoutUI
	private void CloseAllLayout()
	{
		// Hides every layout root so only the one chosen in ChangeSuperDealInfo stays active.
		for (int i = 0; i < m_SuperDealObjInfoAry.Length; i++)
		{
			m_SuperDealObjInfoAry[i].m_LayoutRootGobj.SetActive(false);
		}
	}
	#endregion


	#region 重整UIWidget順序
	/// <summary>
	/// 重整UIWidget順序
	/// </summary>
	/// <param name="_iStartIndex"></param>
	public void SortUIWidget(int _iStartIndex)
	{
		// Assigns consecutive depths from the start index; for example, a start of 10 with three
		// widgets gives 10, 11 and 12.
		if(m_UIWidgetAry == null)
			return;

		int iNowDepth = 0;
		for (int i = 0; i < m_UIWidgetAry.Length; i++)
		{
			m_UIWidgetAry[i].depth = _iStartIndex + i;
			iNowDepth = _iStartIndex + i;
		}
	}
	#endregion


	#region Block All Btn
	public void BlockAllBtn(bool _bIsBlock)
	{
		if(m_SuperDealObjInfoAry == null)
			return;
		
		// Walks every layout, not just the active one. Groups without a buy button or a
		// BoxCollider are skipped.
		for ( int LayoutIdx = 0 ; LayoutIdx < m_SuperDealObjInfoAry.Length ; LayoutIdx++ )
		{
			for(int i=0;i< m_SuperDealObjInfoAry[LayoutIdx].m_ProductObjGroupAry.Length;i++)
			{
				if(m_SuperDealObjInfoAry[LayoutIdx].m_ProductObjGroupAry[i].m_BuyBtn==null)
					continue;

				BoxCollider Collider = m_SuperDealObjInfoAry[LayoutIdx].m_ProductObjGroupAry[i].m_BuyBtn.GetComponent<BoxCollider>();

				if(Collider!=null)
				{
					BoxCollider BoxCollider = m_SuperDealObjInfoAry[LayoutIdx].m_ProductObjGroupAry[i].m_BuyBtn.GetComponent<BoxCollider>();
					if(BoxCollider == null)
						continue;
					// Blocking disables the collider so the button takes no clicks, and tints all
					// child sprites gray; unblocking restores white.
					BoxCollider.enabled = !_bIsBlock;

					UISprite[] UISprite = m_SuperDealObjInfoAry[LayoutIdx].m_ProductObjGroupAry[i].m_BuyBtn.GetComponentsInChildren<UISprite>(); 
					for(int j=0;j<UISprite.Length;j++)
					{
						if(_bIsBlock)
						{
							UISprite[j].color = Color.gray;
						}
						else
						{
							UISprite[j].color = Color.white;
						}
					}
				}
			}
		}
	}
	#endregion
			
	/// <summary>
	/// Serialized so the inspector can assign a group's widgets. ChangeSuperDealInfo skips any
	/// unassigned label or widget, so a layout needs only the parts it displays.
	/// </summary>
	[System.Serializable]
	public class ProductObjGroup
	{
		public UILabel m_CoinLabel;

		public Transform 	m_ItemAlignCenterTform;
		public UIWidget 		m_GemUIWidget;
		public UILabel m_GemLabel;
		public UIWidget m_TicketUIWidget;
		public UILabel 		m_TicketLabel;
		public UIWidgetGrid m_UIWidgetGrid;


		public UILabel m_PriceLabel;
		public UILabel m_VPLabel;
		public UIButton m_BuyBtn;
	}
		
	[System.Serializable]
	public class SuperDealObjInfo
	{
		/// <summary>
		/// Root object toggled on or off as the active layout.
		/// </summary>
		public GameObject m_LayoutRootGobj;
		public ProductObjGroup[] m_ProductObjGroupAry;
	}

	private float m_fMsgRootChangeAnimaDuration = 0.5f;

	private List<ItemObjCtrl> _RefItemList = new List<ItemObjCtrl>();

	/// <summary>
	/// Reset puts the tween back to its start before the new endpoints and duration are applied,
	/// then plays it forward on scaled time. SetTP and SetTS follow the same steps for position and
	/// scale.
	/// </summary>
	public void SetBGTC(Color _From,Color _To,float _fDuration)
	{
		m_BGTC.Reset();
		m_BGTC.from = _From;
		m_BGTC.to = _To;
		m_BGTC.duration = _fDuration;
		m_BGTC.ignoreTimeScale = false;
		m_BGTC.PlayForward ();
	}


	public void SetTP(Vector3 _fFrom,Vector3 _To,float _fDuration)
	{
		m_MsgRootTP.Reset();
		m_MsgRootTP.from = _fFrom;
		m_MsgRootTP.to = _To;
		m_MsgRootTP.duration = _fDuration;
		m_MsgRootTP.ignoreTimeScale = false;
		m_MsgRootTP.PlayForward ();
	}


	public void SetTS(Vector3 _fFrom,Vector3 _To,float _fDuration)
	{
		m_MsgRootTS.Reset();
		m_MsgRootTS.from = _fFrom;
		m_MsgRootTS.to = _To;
		m_MsgRootTS.duration = _fDuration;
		m_MsgRootTS.ignoreTimeScale = false;
		m_MsgRootTS.PlayForward ();
	}

	/// <summary>
	/// Returns the tween's current value, so a call during the tween returns an in-between colour.
	/// </summary>
	public Color GetBGColor()
	{
		return m_BGTC.value;
	}

	[SerializeField]
	private TweenPosition m_MsgRootTP;
	[SerializeField]
	private TweenColor m_BGTC;

	[SerializeField]
	private TweenScale m_MsgRootTS;

	[SerializeField]
	private UITexture m_BgTexture;
	[SerializeField]
	private Transform m_BottomBaseUI;
	[SerializeField]
	private CountDownTimer m_CountDownTimer;
	[SerializeField]
	private UILabel m_LeftNumberLabel;

	[SerializeField]
	private SuperDealObjInfo[] m_SuperDealObjInfoAry;

	[SerializeField]
	UIWidget[] m_UIWidgetAry;

	/// <summary>
	/// Each ClickBuyBtn method passes its fixed index (0, 1 or 2) to this handler. Nothing happens
	/// when no handler is assigned.
	/// </summary>
	public System.Action<int> ClickBuyBtn;
	public void ClickBuyBtn0()
	{
		if (ClickBuyBtn != null)
		{
			ClickBuyBtn(0);
		}
	}
	public void ClickBuyBtn1()
	{
		if (ClickBuyBtn != null)
		{
			ClickBuyBtn(1);
		}
	}
	public void ClickBuyBtn2()
	{
		if (ClickBuyBtn != null)
		{
			ClickBuyBtn(2);
		}
	}

	[SerializeField]
	private GameObject m_AllBuyObj;
	[SerializeField]
	private UILabel m_lAllBuySum;
	/// <summary>
	/// Running all-buy total, reset to zero on each ChangeSuperDealInfo call for an AllBuy layout
	/// that has a sum label.
	/// </summary>
	private double m_dAllBuyPrice;
}
