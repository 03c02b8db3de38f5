/*
 * Shows a reward popup built from a RewardInfoData. InitUI stores the data, and SetStart fills the
 * texts. SetState then classifies the packages as currency-only, items-only, mixed or mystery
 * product, and SetReward lays out the matching content. Currency rows reuse fixed slots and are
 * stacked around m_fCenterY through m_SortGobjList, while items are instantiated from a bundle
 * prefab into a grid. Every close path ends in ClickXButton. On destroy, NextWindown chains the
 * next popup: a VIP upgrade, the next queued reward, or, for mixed rewards, a second popup holding
 * only the item packages.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpecialRewardMessage : PopUpRewardMessageBase
{
	public MultLangBehaviour m_TitleContent;

	public MultLangBehaviour m_TextContent;

	public MultLangBehaviour m_BtnTextContent;

	public AudioCtrlManager m_AudioCtrlManager;

	public Transform m_RewardItemParent;

	/// <summary>
	/// Slots are indexed by currency: 0 coin, 1 gem, 2 ticket, 3 VP. The array needs an entry at
	/// each index whose type appears.
	/// </summary>
	public RewardItemNormal[] m_RewardItemNormal = new RewardItemNormal[0];

	private GameObject m_RewardItemPrefab;

	public UIGrid m_GoodsGrid;

	/// <summary>
	/// Starts at NON, and SetState moves it to a concrete type. If the list is empty and the reward
	/// is not a mystery product, it stays NON and SetReward lays out nothing.
	/// </summary>
	private SpecialRewardMessage.RewardType m_StateType = SpecialRewardMessage.RewardType.NON;

	private RewardInfoData m_RewardData;

	/// <summary>
	/// Holds one entry per currency row shown, in package-list order. Entry 0 is the anchor that
	/// the other rows are positioned from.
	/// </summary>
	private List<SpecialRewardMessage.SortType> m_SortGobjList = new List<SpecialRewardMessage.SortType>();

	private RewardMessageCtrl m_RewardCtrl = RewardMessageCtrl.Instance;

	/// <summary>
	/// Set when a coin package is shown. It makes SetPositionX align the other rows to the coin row
	/// and makes OnClickCollectBtn wait 1.3 s before closing.
	/// </summary>
	private bool m_bHaveCoin;

	/// <summary>
	/// Local Y around which the stacked currency rows are centred.
	/// </summary>
	public float m_fCenterY;

	[SerializeField]
	private Transform m_MystertyCheckTipLabel;

	[SerializeField]
	private Transform m_MystertyCollectTipLabel;

	[SerializeField]
	private Transform m_MystertyCheckBtn;

	[SerializeField]
	private Transform m_GoToBtnTf;

	[SerializeField]
	private Transform m_UseBtnTf;

	[SerializeField]
	private Transform m_VersionUpdateTipLabel;

	public void InitUI(RewardInfoData Data)
	{
		this.m_RewardData = Data;
		this.SetStart();
	}

	private void SetStart()
	{
		this.SortPanelDepth();
		this.ShowBlackScreenBlock(true);
		this.m_AudioCtrlManager.PlaySound("RewardPopUpOpen", true, false);
		string messageText = this.m_RewardData.m_sText;
		// Only text containing "{0}" goes through string.Format to insert the player's name. Other
		// text is shown unchanged, braces included.
		if (messageText.IndexOf("{0}") != -1)
		{
			messageText = string.Format(messageText, UserData.Instance.sName);
		}
		this.m_TitleContent.SetLabelString("titlecontent", this.m_RewardData.m_sTitle);
		this.m_TextContent.SetLabelString("textcontent", messageText);
		this.m_BtnTextContent.SetLabelString("BtnText", this.m_RewardData.m_sBtnText);
		// SetState must run before SetReward, because SetReward branches on the type it chooses.
		this.SetState();
		this.SetReward();
	}

	private void SetState()
	{
		// Example: [COIN, ITEMS] goes NON→NORMALTYPE→MIXTYPE, and [ITEMS, GEM] goes
		// NON→ITEMTYPE→MIXTYPE. A list holding only currencies ends as NORMALTYPE.
		if (this.m_RewardData.m_RewardPackageList != null && this.m_RewardData.m_RewardPackageList.Count > 0)
		{
			for (int i = 0; i < this.m_RewardData.m_RewardPackageList.Count; i++)
			{
				if (this.m_RewardData.m_RewardPackageList[i].m_type == RewardPackage.RewardType.COIN || this.m_RewardData.m_RewardPackageList[i].m_type == RewardPackage.RewardType.GEM || this.m_RewardData.m_RewardPackageList[i].m_type == RewardPackage.RewardType.TICKET || this.m_RewardData.m_RewardPackageList[i].m_type == RewardPackage.RewardType.VP)
				{
					this.m_StateType = (this.m_StateType == SpecialRewardMessage.RewardType.ITEMTYPE || this.m_StateType == SpecialRewardMessage.RewardType.MIXTYPE) ? SpecialRewardMessage.RewardType.MIXTYPE : SpecialRewardMessage.RewardType.NORMALTYPE;
				}
				// This does not depend on order. Currency seen either before or after an item
				// produces MIXTYPE.
				if (this.m_RewardData.m_RewardPackageList[i].m_type == RewardPackage.RewardType.ITEMS)
				{
					if (this.m_StateType == SpecialRewardMessage.RewardType.NORMALTYPE)
					{
						this.m_StateType = SpecialRewardMessage.RewardType.MIXTYPE;
					}
					else if (this.m_StateType == SpecialRewardMessage.RewardType.NON)
					{
						this.m_StateType = SpecialRewardMessage.RewardType.ITEMTYPE;
					}
				}
			}
		}
		else if (this.m_RewardData.m_bIsMysteryProduct)
		{
			this.m_StateType = SpecialRewardMessage.RewardType.MYSTERY_STORE;
		}
	}

	private void SetReward()
	{
		// NON has no case, so nothing is laid out for it.
		switch (this.m_StateType)
		{
		case SpecialRewardMessage.RewardType.NORMALTYPE:
			this.ShowNormalReward();
			break;
		case SpecialRewardMessage.RewardType.ITEMTYPE:
			this.ShowItemReward();
			break;
		case SpecialRewardMessage.RewardType.MIXTYPE:
			this.ShowMixReward();
			break;
		case SpecialRewardMessage.RewardType.MYSTERY_STORE:
			this.ShowMysteryReward();
			break;
		}
	}

	/// <summary>
	/// Each currency goes into its fixed slot. A second package of the same type re-initializes
	/// that slot and adds another sort entry for it.
	/// </summary>
	private void ShowNormalReward()
	{
		if (this.m_RewardData.m_RewardPackageList != null)
		{
			for (int i = 0; i < this.m_RewardData.m_RewardPackageList.Count; i++)
			{
				if (this.m_RewardData.m_RewardPackageList[i].m_type == RewardPackage.RewardType.COIN)
				{
					this.m_RewardItemNormal[0].InitUI(this.m_RewardData.m_RewardPackageList[i].m_dRewardAmount);
					// Reward and m_CoinFlyBegin are inherited members. A zero coin amount leaves
					// no icon as the coin-fly start.
					this.Reward = this.m_RewardData.m_RewardPackageList[i].m_dRewardAmount;
					if (this.m_RewardData.m_RewardPackageList[i].m_dRewardAmount > 0.0)
					{
						this.m_CoinFlyBegin = this.m_RewardItemNormal[0].m_IconSprite.gameObject;
					}
					else
					{
						this.m_CoinFlyBegin = null;
					}
					this.m_bHaveCoin = true;
					this.GetGobjInChildren(this.m_RewardItemNormal[0].gameObject);
				}
				else if (this.m_RewardData.m_RewardPackageList[i].m_type == RewardPackage.RewardType.GEM)
				{
					this.m_RewardItemNormal[1].InitUI(this.m_RewardData.m_RewardPackageList[i].m_dRewardAmount);
					// Gem and ticket record their type in the inherited m_type, while VP and coin
					// do not.
					this.m_type = RewardPackage.RewardType.GEM;
					this.GetGobjInChildren(this.m_RewardItemNormal[1].gameObject);
				}
				else if (this.m_RewardData.m_RewardPackageList[i].m_type == RewardPackage.RewardType.TICKET)
				{
					this.m_RewardItemNormal[2].InitUI(this.m_RewardData.m_RewardPackageList[i].m_dRewardAmount);
					this.m_type = RewardPackage.RewardType.TICKET;
					this.GetGobjInChildren(this.m_RewardItemNormal[2].gameObject);
				}
				else if (this.m_RewardData.m_RewardPackageList[i].m_type == RewardPackage.RewardType.VP)
				{
					this.m_RewardItemNormal[3].InitUI(this.m_RewardData.m_RewardPackageList[i].m_dRewardAmount);
					this.GetGobjInChildren(this.m_RewardItemNormal[3].gameObject);
				}
			}
			// Sorting runs only after every currency row has been registered.
			this.SortNormalReward();
		}
	}

	/// <summary>
	/// Pairs the first UISprite and the first UILabel found under a row, so the two move together
	/// when positioned. A row lacking either component would throw here.
	/// </summary>
	private void GetGobjInChildren(GameObject ParentGobj)
	{
		SpecialRewardMessage.SortType sortEntry = new SpecialRewardMessage.SortType();
		sortEntry.m_SpriteGobj = ParentGobj.GetComponentInChildren<UISprite>().gameObject;
		sortEntry.m_LabelGobj = ParentGobj.GetComponentInChildren<UILabel>().gameObject;
		this.m_SortGobjList.Add(sortEntry);
	}

	private void SortNormalReward()
	{
		// With a coin row present, the other rows first take the coin row's world X, and then
		// every row gets its Y.
		if (this.m_bHaveCoin)
		{
			this.SetPositionX();
			this.SetPositionY();
		}
		else
		{
			this.SetPositionY();
		}
	}

	private void SetPositionX()
	{
		// Starts at 1 because entry 0 is the anchor. Only the world X changes.
		for (int i = 1; i < this.m_SortGobjList.Count; i++)
		{
			this.m_SortGobjList[i].m_SpriteGobj.transform.position = new Vector3(this.m_SortGobjList[0].m_SpriteGobj.transform.position.x, this.m_SortGobjList[i].m_SpriteGobj.transform.position.y, this.m_SortGobjList[i].m_SpriteGobj.transform.position.z);
			this.m_SortGobjList[i].m_LabelGobj.transform.position = new Vector3(this.m_SortGobjList[0].m_LabelGobj.transform.position.x, this.m_SortGobjList[i].m_LabelGobj.transform.position.y, this.m_SortGobjList[i].m_LabelGobj.transform.position.z);
		}
	}

	/// <summary>
	/// Rows are 49 apart and centred on c = m_fCenterY. For 3 rows, half = 1 and startY = c+49,
	/// giving c+49, c and c-49. For 4 rows, half = 2 and startY = c+24.5+49, giving c+73.5, c+24.5,
	/// c-24.5 and c-73.5. A single row sits at c.
	/// </summary>
	private void SetPositionY()
	{
		if (this.m_SortGobjList.Count > 0)
		{
			float spacing = 49f;
			float startY = this.m_fCenterY;
			if (this.m_SortGobjList.Count % 2 == 0)
			{
				int count = this.m_SortGobjList.Count;
				// count / 2 is integer division, done before the cast to float.
				float half = (float)(count / 2);
				startY += spacing / 2f + spacing * (half - 1f);
			}
			else
			{
				int count = this.m_SortGobjList.Count;
				float half = (float)(count / 2);
				startY += spacing * half;
			}
			this.m_SortGobjList[0].m_SpriteGobj.transform.localPosition = new Vector3(this.m_SortGobjList[0].m_SpriteGobj.transform.localPosition.x, startY, this.m_SortGobjList[0].m_SpriteGobj.transform.localPosition.z);
			this.m_SortGobjList[0].m_LabelGobj.transform.localPosition = new Vector3(this.m_SortGobjList[0].m_LabelGobj.transform.localPosition.x, startY, this.m_SortGobjList[0].m_LabelGobj.transform.localPosition.z);
			for (int i = 1; i < this.m_SortGobjList.Count; i++)
			{
				// Each row sits 49 below the previous one. Sprite and label chains are computed
				// separately, so each keeps its own x and z.
				this.m_SortGobjList[i].m_SpriteGobj.transform.localPosition = new Vector3(this.m_SortGobjList[i].m_SpriteGobj.transform.localPosition.x, this.m_SortGobjList[i - 1].m_SpriteGobj.transform.localPosition.y - spacing, this.m_SortGobjList[i].m_SpriteGobj.transform.localPosition.z);
				this.m_SortGobjList[i].m_LabelGobj.transform.localPosition = new Vector3(this.m_SortGobjList[i].m_LabelGobj.transform.localPosition.x, this.m_SortGobjList[i - 1].m_LabelGobj.transform.localPosition.y - spacing, this.m_SortGobjList[i].m_LabelGobj.transform.localPosition.z);
			}
		}
	}

	private void ShowItemReward()
	{
		// The item prefab is loaded by name. If it is missing, or there are no packages, the popup
		// closes immediately.
		this.m_RewardItemPrefab = (BundleCtrl.Instance.GetResObject("Item") as GameObject);
		if (this.m_RewardItemPrefab != null)
		{
			if (this.m_RewardData.m_RewardPackageList != null && this.m_RewardData.m_RewardPackageList.Count > 0)
			{
				RewardPackage rewardPackage = null;
				bool hasUnknownItem = false;
				for (int i = 0; i < this.m_RewardData.m_RewardPackageList.Count; i++)
				{
					rewardPackage = this.m_RewardData.m_RewardPackageList[i];
					// Packages without item data, such as currencies, are skipped here.
					if (rewardPackage.m_ItemData != null)
					{
						Items.ItemObjCtrl itemCtrl = UnityEngine.Object.Instantiate<GameObject>(this.m_RewardItemPrefab, this.m_RewardItemParent).GetComponent<Items.ItemObjCtrl>();
						itemCtrl.transform.localScale = Vector3.one;
						itemCtrl.transform.localPosition = Vector3.zero;
						itemCtrl.SetItem(rewardPackage.m_ItemData.m_StaticData, rewardPackage.m_ItemData.m_DynamicData, Items.ItemObjCtrl.ClickEvent.DoNothing, false, null, false);
						// A single unknown item among those shown is enough to switch the buttons
						// to the update tip.
						if (!hasUnknownItem && itemCtrl.IsUnknowItem())
						{
							hasUnknownItem = true;
						}
					}
				}
				this.SetItemPosition();
				// Mystery-product buttons take precedence over the update tip.
				if (this.m_RewardData.m_bIsMysteryProduct)
				{
					this.ShowMysteryReward();
				}
				else if (hasUnknownItem)
				{
					this.ShowUpdateTips();
				}
				else
				{
					this.SetItemBtnUI();
				}
			}
			else
			{
				this.ClickXButton(null);
			}
		}
		else
		{
			this.ClickXButton(null);
		}
	}

	private void SetItemPosition()
	{
		if (this.m_GoodsGrid != null)
		{
			this.m_GoodsGrid.Reposition();
		}
	}

	private void ShowMixReward()
	{
		// Mixed rewards show only their currencies here. The item packages follow in the second
		// popup that NextWindown opens.
		this.ShowNormalReward();
	}

	private void ShowMysteryReward()
	{
		// BUFF shows the check tip and DAILY the collect tip, both with the check button in place
		// of collect. ONCE shows the collect button. Any other value leaves those objects
		// unchanged, and in every case the update tip, go-to and use buttons are hidden.
		switch (this.m_RewardData.m_MysteryProductType)
		{
		case GetProductData.MYSTERY_PRODUCT_TYPE.BUFF:
			this.m_MystertyCheckTipLabel.gameObject.SetActive(true);
			this.m_MystertyCheckBtn.gameObject.SetActive(true);
			this.m_CollectBtn.gameObject.SetActive(false);
			break;
		case GetProductData.MYSTERY_PRODUCT_TYPE.DAILY:
			this.m_MystertyCollectTipLabel.gameObject.SetActive(true);
			this.m_MystertyCheckBtn.gameObject.SetActive(true);
			this.m_CollectBtn.gameObject.SetActive(false);
			break;
		case GetProductData.MYSTERY_PRODUCT_TYPE.ONCE:
			this.m_MystertyCollectTipLabel.gameObject.SetActive(false);
			this.m_MystertyCheckBtn.gameObject.SetActive(false);
			this.m_CollectBtn.gameObject.SetActive(true);
			break;
		}
		this.m_VersionUpdateTipLabel.gameObject.SetActive(false);
		this.m_GoToBtnTf.gameObject.SetActive(false);
		this.m_UseBtnTf.gameObject.SetActive(false);
	}

	private void SetItemBtnUI()
	{
		this.m_VersionUpdateTipLabel.gameObject.SetActive(false);
		// Use or go-to buttons appear only for a single-package reward with a positive amount.
		// Slots and weapon skins get Use, OceanKing and special coins get Go To, and anything else
		// gets Collect. With more than one package, only Collect is turned on.
		if (this.m_RewardData != null && this.m_RewardData.m_RewardPackageList != null && this.m_RewardData.m_RewardPackageList.Count == 1 && this.m_RewardData.m_RewardPackageList[0] != null)
		{
			if ((this.m_RewardData.m_RewardPackageList[0].m_ItemData.m_DynamicData.Category == Items.Category.Slots || this.m_RewardData.m_RewardPackageList[0].m_ItemData.m_DynamicData.Category == Items.Category.OceanKingWeaponSkin) && this.m_RewardData.m_RewardPackageList[0].m_ItemData.m_DynamicData.Amount > 0)
			{
				this.m_CollectBtn.gameObject.SetActive(false);
				this.m_UseBtnTf.gameObject.SetActive(true);
				this.m_GoToBtnTf.gameObject.SetActive(false);
			}
			else if ((this.m_RewardData.m_RewardPackageList[0].m_ItemData.m_DynamicData.Category == Items.Category.OceanKing || this.m_RewardData.m_RewardPackageList[0].m_ItemData.m_DynamicData.Category == Items.Category.SpecialCoin) && this.m_RewardData.m_RewardPackageList[0].m_ItemData.m_DynamicData.Amount > 0)
			{
				this.m_CollectBtn.gameObject.SetActive(false);
				this.m_UseBtnTf.gameObject.SetActive(false);
				this.m_GoToBtnTf.gameObject.SetActive(true);
			}
			else
			{
				this.m_MystertyCollectTipLabel.gameObject.SetActive(false);
				this.m_MystertyCheckBtn.gameObject.SetActive(false);
				this.m_CollectBtn.gameObject.SetActive(true);
				this.m_GoToBtnTf.gameObject.SetActive(false);
				this.m_UseBtnTf.gameObject.SetActive(false);
			}
		}
		else
		{
			this.m_CollectBtn.gameObject.SetActive(true);
		}
	}

	private void ShowUpdateTips()
	{
		this.m_GoToBtnTf.gameObject.SetActive(false);
		this.m_UseBtnTf.gameObject.SetActive(false);
		this.m_MystertyCollectTipLabel.gameObject.SetActive(false);
		this.m_MystertyCheckBtn.gameObject.SetActive(false);
		this.m_GoToBtnTf.gameObject.SetActive(false);
		this.m_UseBtnTf.gameObject.SetActive(false);
		this.m_CollectBtn.gameObject.SetActive(true);
		// Collect stays available next to the update tip.
		this.m_VersionUpdateTipLabel.gameObject.SetActive(true);
	}

	public void ClickItemCollectBtn()
	{
		// Weapon skins open the bag window with a skin flag and close this popup through the bag
		// callback. Special coins spend one item and also close when the capsule window closes.
		// Other items spend one item and close at once.
		if (this.m_RewardData.m_RewardPackageList != null && this.m_RewardData.m_RewardPackageList.Count == 1 && this.m_RewardData.m_RewardPackageList[0] != null && this.m_RewardData.m_RewardPackageList[0].m_ItemData != null)
		{
			if (this.m_RewardData.m_RewardPackageList[0].m_ItemData.m_DynamicData.Category == Items.Category.OceanKingWeaponSkin)
			{
				JSON param = new JSON();
				param["skin"] = true;
				Items.BagItemsManager.Instance.OnUseRewardCallBack = new Action(this.CloseWindow);
				PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.BAG_WINDOW, param, true, true, true);
				// Scaling to zero hides the popup but keeps it alive, so the registered callback
				// can still close it.
				base.gameObject.transform.localScale = Vector3.zero;
			}
			else if (this.m_RewardData.m_RewardPackageList[0].m_ItemData.m_DynamicData.Category == Items.Category.SpecialCoin)
			{
				Cachapon.FH_CachaponWindow.CloseCachaponEvent = new Action(this.CloseWindow);
				GameItemManager.Instance.CostItem(this.m_RewardData.m_RewardPackageList[0].m_ItemData, new Action<JSON>(this.CostItemCallBack), 1);
				base.gameObject.transform.localScale = Vector3.zero;
			}
			else
			{
				GameItemManager.Instance.CostItem(this.m_RewardData.m_RewardPackageList[0].m_ItemData, new Action<JSON>(this.CostItemCallBack), 1);
				this.ClickXButton(null);
			}
		}
		else
		{
			this.ClickXButton(null);
		}
	}

	public void CostItemCallBack(JSON _JsData)
	{
		// Closes once the spend request's reply arrives.
		this.ClickXButton(null);
	}

	public void OnClickCollectBtn()
	{
		// With a coin row, the 1.3 s delay lets the coin-fly play before closing. The button is
		// disabled so repeated taps do nothing.
		float delay = 0f;
		if (this.m_bHaveCoin)
		{
			delay = 1.3f;
		}
		if (this.m_CollectBtn != null)
		{
			BaseFunc.SetButtonEnble(this.m_CollectBtn, false);
		}
		if (this.m_StateType == SpecialRewardMessage.RewardType.MIXTYPE || this.m_StateType == SpecialRewardMessage.RewardType.NORMALTYPE)
		{
			this.PlayCoinFly();
		}
		// Invoke finds CloseWindow by its name as a string, so renaming that method stops this
		// delayed close.
		base.Invoke("CloseWindow", delay);
	}

	public void OnClickGoCheckBtn()
	{
		// If the event-system window is open, it is told to switch to its "in_used_item" page. The
		// popup closes either way.
		GameObject eventWindow = PopUpMessageCtrl.FindTheSmaePopUpWindow(PopUpMessageCtrl.ToolPanelType.EVENT_SYSTEM_MESSAGE.ToString());
		if (eventWindow != null)
		{
			JSON message = new JSON();
			JSON extraData = new JSON();
			extraData["page"] = "in_used_item";
			message["extra_data"] = extraData;
			eventWindow.SendMessage("ExtraMessage", message);
		}
		this.CloseWindow();
	}

	private void OnDestroy()
	{
		LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.CLOSE_REWARDING_WINDOW, string.Empty, string.Empty, false);
		// Chaining runs on destroy, so every close path reaches it, except item rewards shown
		// during the tutorial, which chain nothing.
		if (this.m_StateType == SpecialRewardMessage.RewardType.ITEMTYPE && NewTutorialMono.MonoRef != null && NewTutorialMono.MonoRef.IsTutorialProcess)
		{
			return;
		}
		this.NextWindown();
	}

	private void CloseWindow()
	{
		// Shared callbacks are cleared so later capsule or bag events no longer call back into
		// this closing popup.
		if (Cachapon.FH_CachaponWindow.CloseCachaponEvent != null)
		{
			Cachapon.FH_CachaponWindow.CloseCachaponEvent = null;
		}
		if (Items.BagItemsManager.Instance.OnUseRewardCallBack != null)
		{
			Items.BagItemsManager.Instance.OnUseRewardCallBack = null;
		}
		this.ClickXButton(null);
	}

	private void NextWindown()
	{
		// NORMALTYPE and ITEMTYPE lead to a VIP upgrade popup or the next queued reward. MIXTYPE
		// reopens this popup with only the item packages, which then classifies as ITEMTYPE and
		// chains on its own destroy. MYSTERY_STORE and NON chain nothing.
		this.UpdateCoin();
		if (this.m_StateType == SpecialRewardMessage.RewardType.NORMALTYPE || this.m_StateType == SpecialRewardMessage.RewardType.ITEMTYPE)
		{
			this.SetVIPUp(this.m_RewardData);
			if (this.m_bIsVIPUp)
			{
				VIPInfo[] param = new VIPInfo[]
				{
					this.m_nowVIP,
					this.m_nextVIP
				};
				VipUpgradeMessageWindow.TYPE eType = VipUpgradeMessageWindow.TYPE.REWARD;
				PopUpMessageCtrl.ShowVIPUpMessage(PopUpMessageCtrl.ToolPanelType.VIP_UPGRADE_MESSAGE, param, eType, null, true);
			}
			else
			{
				this.m_RewardCtrl.ShowNextReward();
			}
		}
		else if (this.m_StateType == SpecialRewardMessage.RewardType.MIXTYPE)
		{
			RewardInfoData rewardInfoData = new RewardInfoData();
			rewardInfoData.m_sTitle = this.m_RewardData.m_sTitle;
			rewardInfoData.m_sText = this.m_RewardData.m_sText;
			rewardInfoData.m_bIsVIPUp = this.m_RewardData.m_bIsVIPUp;
			rewardInfoData.m_nowVIP = this.m_RewardData.m_nowVIP;
			rewardInfoData.m_nextVIP = this.m_RewardData.m_nextVIP;
			rewardInfoData.m_sBtnText = this.m_RewardData.m_sBtnText;
			rewardInfoData.m_bIsMysteryProduct = this.m_RewardData.m_bIsMysteryProduct;
			for (int i = 0; i < this.m_RewardData.m_RewardPackageList.Count; i++)
			{
				if (this.m_RewardData.m_RewardPackageList[i].m_type == RewardPackage.RewardType.ITEMS)
				{
					RewardPackage rewardPackage = new RewardPackage();
					// The same package objects are added to the new list rather than copies.
					rewardPackage = this.m_RewardData.m_RewardPackageList[i];
					rewardInfoData.m_RewardPackageList.Add(rewardPackage);
				}
			}
			PopUpMessageCtrl.ShowRewardPopUpMessage(PopUpMessageCtrl.RewardMessageType.REWARD_SPECIAL_MESSAGE, rewardInfoData, true);
		}
	}

	/// <summary>
	/// Pairs a row's icon and label so that both are positioned together.
	/// </summary>
	public class SortType
	{
		public GameObject m_SpriteGobj;

		public GameObject m_LabelGobj;
	}

	/// <summary>
	/// NON is the unset state, and SetState replaces it.
	/// </summary>
	private enum RewardType
	{
		NORMALTYPE,
		ITEMTYPE,
		MIXTYPE,
		MYSTERY_STORE,
		NON
	}

	private enum NormalType
	{
		COIN,
		GEM,
		TICKET,
		VP
	}
}
