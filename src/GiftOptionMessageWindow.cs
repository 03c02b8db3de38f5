/*
 * A popup lets the player pick a coin gift to send to a receiver for gems. Root builds the
 * receiver from JSON, creates a fresh controller, wires its callbacks and the static buy-product
 * event, and requests the options. The reply fills up to four list items and the gem label. A
 * chosen item opens a confirmation popup when the player has enough gems, and otherwise a prompt
 * to buy gems. OnDestroy clears the controller callbacks and removes the static handler.
 */
using UnityEngine;

public class GiftOptionMessageWindow : PopUpMessageBase
{
	[SerializeField] UILabel m_GemLabel;
	
	private GiftOptionMessageCtrl m_Ctrl;
	
	[SerializeField] GiftOptionListItem[] m_ItemAry;  
	
	private GiftOptionMessageCtrl.ReceiverData m_ReceiverData;

	private TweenPosition m_DeltaTP;
	
	void Start()
	{
		ShowBlackScreenBlock(true);
		SortPanelDepth();
		StartSound();
	}
	
	public override void Root(JSON _ReceiverDataJS)
	{		
		m_ReceiverData = new GiftOptionMessageCtrl.ReceiverData(_ReceiverDataJS);
		// Init must run before base.Root so the controller exists when the request goes out.
		Init();
		base.Root(null);
	}
	
	private void Init()
	{
		m_Ctrl = new GiftOptionMessageCtrl();
		RegisterAction();
		m_Ctrl.SendGetGiftItemInfo(m_ReceiverData.sFriendCode);
		
		// Shows the locally cached balance until the reply's gem value replaces it.
		SetGemLabel(UserData.Instance.m_dGemNum);
	}
	
	void PopupTextAndConfirmWindow(GiftOptionMessageCtrl.ItemData _ItemData, GiftOptionMessageCtrl.ReceiverData _ReceiverData)
	{
		m_Ctrl.PopupSendGiftMessage(_ItemData, _ReceiverData);
	}

	void SetGemLabel(double _dGemValue)
	{
		m_GemLabel.text = _dGemValue.ToString("N0");
	}

	public void ShowGemDelta(double dCostCnt)
	{
		// The number is a clone of the gem label that rises 20 units over one second and is
		// destroyed by CleanGemDelta when the tween ends. Non-negative values are white and
		// negative ones are orange-red, so -50 shows in orange-red.
		UILabel _label = Instantiate(m_GemLabel);
		_label.transform.SetParent(m_GemLabel.transform.parent, false);
		_label.text = dCostCnt.ToString();
		if (dCostCnt >= 0)
			_label.color = new Color(1, 1, 1);
		else
			_label.color = new Color(1, 0.3f, 0);


		m_DeltaTP = TweenPosition.Begin(_label.gameObject, 1, new Vector3(m_GemLabel.transform.localPosition.x, m_GemLabel.transform.localPosition.y + 20, m_GemLabel.transform.localPosition.z));
		// NGUI calls the method with this name on eventReceiver when the tween finishes.
		m_DeltaTP.callWhenFinished = "CleanGemDelta";
		m_DeltaTP.eventReceiver = this.gameObject;
	}

	public void CleanGemDelta()
	{
		if(m_DeltaTP != null)
		{
			// Destroys the cloned label that carries the tween, not m_GemLabel itself.
			Destroy(m_DeltaTP.gameObject);
		}
	}
	
	#region //Callback Method
	private void OnItemInfoCallBack(bool _isSuccess)
	{
		if(_isSuccess)
		{
			if(m_Ctrl.ItemDataAry == null)
			{
				Debug.LogError("[GiftBox] Error !! Item Data Ary is Null !!");
				PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, "[GiftBox] Error!! Get Gift Option Fail !",null,null,false,true);
				ClickXButton();
				return;
			}

			// Clamping limits the loop to the four item slots. Six options fill slots 0 to 3, and
			// two options fill slots 0 and 1 and leave the rest unfilled.
			int iItemSum = Mathf.Clamp(m_Ctrl.ItemDataAry.Length,0 ,4);

			for(int i = 0; i < iItemSum; i ++)
			{
				m_ItemAry[i].Root(m_Ctrl.ItemDataAry[i],this);
			}

			SetGemLabel(m_Ctrl.dGemValue);
			// The loading block is removed only on this success path; the other paths close the
			// window.
			ShowLoadingScreenBlock(false);
		}
		else
		{
			ClickXButton();
		}
	}
	
	private void OnSendGiftCallBack(JSON _DataJs)
	{
		if(_DataJs == null)
		{
			// A null reply from the controller's exception path is read as an empty reply.
			_DataJs = new JSON();
		}

		int iResult = _DataJs.ToInt("result");

		bool reachPersonLimit = _DataJs.ToBoolean("reach_person_limit");
		bool reachTotalLimit = _DataJs.ToBoolean("reach_total_limit");

		// Reaching a limit closes the window, but the result check below still runs.
		if(reachPersonLimit == true || reachTotalLimit == true)
		{
			ClickXButton();
		}

		// Only result 1 updates the cached gem count, the label and the floating delta; results 2
		// and 3 change nothing here.
		if (iResult == 1)
		{
			double dGemValue = _DataJs.ToJSON("user_info").ToDouble("gem");
			double dGemCost = _DataJs.ToDouble("gem_cost");
			UserData.Instance.m_dGemNum = dGemValue;
			SetGemLabel(dGemValue);
			
			ShowGemDelta(dGemCost);
			
		}
		else if (iResult == 2)
		{
			// 過期
		}
		else if (iResult == 3)
		{
			// 寶石不夠
		}
	}

	private void OnBuyItemComplete(string arkType, Ark.ArkClient.ResultStatus status, JSON arkData, string sn, Ark.ArkConnModule www, JSON extraLocalData)
	{
		// Refreshes from the cached gem count after any purchase reply, whatever its status.
		SetGemLabel(UserData.Instance.m_dGemNum);
	}
	#endregion
	
	public void ClickSendGiftBtn(GiftOptionMessageCtrl.ItemData _ItemData)
	{
		LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.CLICK_GIFTBOX_OPTION_ITEM, string.Empty, string.Empty, false);

		// A cost equal to the balance is allowed, so with 100 gems an item costing 100 goes on to
		// confirmation.
		if (_ItemData.dCost <= UserData.Instance.m_dGemNum)
		{
			PopupTextAndConfirmWindow(_ItemData, m_ReceiverData);
		}
		else
		{
			string _sString = MultLang.GetText(Txt.GIFTBOX_NOT_ENOUGH_GEMS);
			// The buy button calls ClickBuyGemBtn on this gameObject by name.
			PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE,
		                                        _sString, Txt.GIFTBOX_BUY_GEM_BTN, gameObject, "ClickBuyGemBtn", true, true);
		}
	}

	public void ClickBuyGemBtn()
	{
		JSON json = new JSON();
		json["page"] = "gem";
		PopUpMessageCtrl.ShowToolPanelPopUpMessage(PopUpMessageCtrl.ToolPanelType.BUY_COIN_MESSAGE, json, true);
	}

	#region Private Method
	private void RegisterAction()
	{
		m_Ctrl.OnItemInfoCallBack 	+= OnItemInfoCallBack;
		m_Ctrl.OnSendGiftCallBack 	+= OnSendGiftCallBack;
		m_Ctrl.OnWindowClose		+= ClickXButton;
		BuyCtrl.s_BuyProductCallback += OnBuyItemComplete;
	}
	
	private void UnregisterAction()
	{
		// Assigning null drops every subscriber on the controller, not only this window's
		// handlers.
		m_Ctrl.OnItemInfoCallBack 	= null;
		m_Ctrl.OnSendGiftCallBack 	= null;
		m_Ctrl.OnWindowClose		= null;
		BuyCtrl.s_BuyProductCallback -= OnBuyItemComplete; 
	}
	
	void OnDestroy()
	{
		UnregisterAction();
		m_Ctrl = null;
	}
	#endregion
}
