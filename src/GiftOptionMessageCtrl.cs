/*
 * This class holds the data and server calls behind sending a gem-to-coin gift to a receiver.
 * SendGetGiftItemInfo requests the gift options. GiftItemInfoCallback then stores the item list,
 * gem balance, VIP limit and default message and reports through OnItemInfoCallBack, or closes
 * through OnWindowClose when a sending limit is reached. PopupSendGiftMessage packs a chosen item
 * and receiver into JSON for a confirmation popup and hands that popup this controller.
 * SendSendGift posts a gift, and SendGiftCallback passes the reply data to OnSendGiftCallBack.
 */
using System;
using UnityEngine;

public class GiftOptionMessageCtrl 
{
	#region Callback Method
	/// <summary>
	/// Each callback is invoked only when non-null, so listeners are optional.
	/// </summary>
	public Action<bool> OnItemInfoCallBack;
	public Action<JSON> OnSendGiftCallBack;
	public Action<JSON> OnWindowClose;
	#endregion
	
	#region Private 
	
	/// <summary>
	/// Stays null until an enabled info reply with an items array arrives; each such reply replaces
	/// it whole.
	/// </summary>
	private ItemData[] m_ItemDataAry;
	private double m_dGemValue = 0;
	
	private NetCnct m_NetCnct;
	
	private int m_iVipLimit = 0;
	
	private string m_sDefaultMsg = string.Empty;
	#endregion
	
	#region Public

	public ItemData[] ItemDataAry
	{
		get{ return m_ItemDataAry; }
	}

	public string sDefaultMsg
	{
		get{ return m_sDefaultMsg; }
	}

	public double dGemValue
	{
		get{ return m_dGemValue; }
	}

	public int iVipLimit
	{
		get{ return m_iVipLimit; }
	}

	
	#endregion
	
	
	public GiftOptionMessageCtrl()
	{
		m_NetCnct = NetCnct.Instance;
	}

	public void SendGetGiftItemInfo(string _receiverID)
	{
		JSON sendjs = new JSON();
		sendjs["type"] = "gem_to_coin";
        sendjs["receiver_id"] = _receiverID;

		// The reply arrives in GiftItemInfoCallback.
		m_NetCnct.SendCmd(CMD.GET_GIFT_INFO, sendjs, GiftItemInfoCallback);
	}


	public void GiftItemInfoCallback(	string sArkType,
										Ark.ArkClient.ResultStatus status,
										JSON cmdData,
										string sSN,
										Ark.ArkConnModule www,
										JSON extraLocalData)
	{
		if (status != Ark.ArkClient.ResultStatus.SUCCESS)
		{
			Ark.ArkDebug.LogError("GetGiftItemInfoCallback callback: sArkType=" + sArkType +
									" arkStatus=" + status.ToString() + " error=" + www.error);
			return;
		}
		try
		{
			JSON _dataJS = cmdData.ToJSON("data");

			bool reachPersonLimit = _dataJS.ToBoolean("reach_person_limit");
			bool reachTotalLimit = _dataJS.ToBoolean("reach_total_limit");

			// Either limit flag takes priority over enable: the window is closed with null, then a
			// localized limit message is shown.
			if(reachPersonLimit == true || reachTotalLimit == true)
			{
				if (OnWindowClose != null)
				{
					OnWindowClose(null);
				}
				
				PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, MultLang.GetText(Txt.SEND_GEM_GIFT_LIMIT), null, null, false, true);
			}
			else
			{
				// A reply with enable false reports failure and leaves the stored values from any
				// earlier reply unchanged.
				if(_dataJS != null && _dataJS.ToBoolean("enable"))
				{
					m_iVipLimit = _dataJS.ToInt("vip_limit");

					// The gem balance is nested inside user_info rather than at the top of data.
					m_dGemValue = _dataJS.ToJSON("user_info").ToDouble("gem");

					m_sDefaultMsg = _dataJS.ToString("default_msg");

					JSON[] _ItemDataAry = _dataJS.ToArray<JSON>("items");

					// When items is absent, the previous array is kept and success is still
					// reported.
					if(_ItemDataAry != null)
					{
						m_ItemDataAry = null;
						m_ItemDataAry = new ItemData[_ItemDataAry.Length];
						
						for(int i = 0; i < _ItemDataAry.Length; i ++)
						{
							m_ItemDataAry[i] = new ItemData(_ItemDataAry[i]);
							// The array position overwrites any PositionIndex read from the item
							// JSON, so the first item gets 0 and the third gets 2.
							m_ItemDataAry[i].iPositionInIndex = i;
						}
					}
					
					if(OnItemInfoCallBack != null)
					{
						OnItemInfoCallBack(true);
					}
					
				}
				else
				{
					if(OnItemInfoCallBack != null)
					{
						OnItemInfoCallBack(false);
					}
				}
			}
		
		}
		catch(Exception e)
		{
			// Any exception while parsing is only logged, and no callback fires for this reply.
			Debug.LogError("[GiftBox] GetGiftItemInfoCallback error " + e.ToString());
		}
	}

	/// <summary>
	/// One gift option: gem_cost becomes dCost and coin_sent becomes dGiftValue. These keys match
	/// what PopupSendGiftMessage writes, so the option can be rebuilt from that JSON.
	/// </summary>
	public class ItemData
	{
		private string m_sItemID = string.Empty;
		private double m_dCost = 0;
		private double m_dGiftValue = 0;
		private int m_iPositionInIndex = 0; 
		
		public ItemData (JSON _JSON)
		{
			m_sItemID = _JSON.ToString("item_id");
		    m_dCost = _JSON.ToDouble("gem_cost");
			m_dGiftValue = _JSON.ToDouble("coin_sent");
			// For items from the info reply, this value is replaced by the array position right
			// after construction.
			m_iPositionInIndex = _JSON.ToInt("PositionIndex");
		}

		public string sItemID
		{
			get{ return m_sItemID;}
		}
		

		public double dCost
		{	
			get{ return m_dCost;}
		}

		
		public double dGiftValue
		{	
			get{ return m_dGiftValue;}
		}
		
		public int iPositionInIndex
		{
			get{ return m_iPositionInIndex;}
			set{ m_iPositionInIndex = value;}
		}
		
	}
	
	/// <summary>
	/// The item is written with the keys ItemData reads, and the receiver with the keys
	/// ReceiverData reads. This lets the confirmation popup rebuild both, along with the stored
	/// default message.
	/// </summary>
	public void PopupSendGiftMessage(ItemData _ItemData, ReceiverData _ReceiverData)
	{

		JSON _SendMailJS = new JSON();        

		JSON _GiftItemJS = new JSON();
		JSON _ReceiverJS = new JSON();

		// GIFT ICON
		_GiftItemJS["gem_cost"] = _ItemData.dCost;
		_GiftItemJS["coin_sent"] = _ItemData.dGiftValue;
		_GiftItemJS["item_id"] = _ItemData.sItemID;
		_GiftItemJS["PositionIndex"] = _ItemData.iPositionInIndex;
		
		// RECEIVER
		_ReceiverJS["FriendCode"] = _ReceiverData.sFriendCode;
		_ReceiverJS["NickName"] = _ReceiverData.sNickName;
		_ReceiverJS["Country"] = _ReceiverData.sCountry;
		_ReceiverJS["ThirdPartyID"] = _ReceiverData.sThirdPartyID;
		_ReceiverJS["ThirdPartyPicUrl"] = _ReceiverData.sThirdPartyPicUrl;

		// Lowercased to match ReceiverData's lowercased switch, so GUEST becomes guest.
		_ReceiverJS["ThirdPartyType"] = _ReceiverData.ThirdPartyType.ToString().ToLower();

		_SendMailJS["GiftItem"] = _GiftItemJS;
		_SendMailJS["Receiver"] = _ReceiverJS;
		
		_SendMailJS["DefaultMsg"] = m_sDefaultMsg ;
		
		GameObject _GameObject = PopUpMessageCtrl.ShowGiftBoxMessage(	PopUpMessageCtrl.SocialPanelMessageType.SEND_GIFT_MESSAGE,
								   	 						 			_SendMailJS,
										 							true);

																		
		// The popup must carry a SendGifMessageWindow, which receives this controller and its
		// stored data.
		_GameObject.GetComponent<SendGifMessageWindow>().SetCtrl(this);
	}

	/// <summary>
	/// Holds a send request read from the JSON keys ReceiverID, Msg and ItemID.
	/// </summary>
	public class SendGiftData
	{
		private string m_sReceiverID= string.Empty;
		private string m_sMsg = string.Empty;
		private string m_sItemID= string.Empty;

		public string sReceiverID {		get {		return m_sReceiverID;	} }
		public string sMsg {			get {		return m_sMsg;			} }
		public string sItemID {			get {		return m_sItemID;		} }
		
		public SendGiftData (JSON _DataJs)
		{
			m_sReceiverID = _DataJs.ToString("ReceiverID");
			m_sMsg = _DataJs.ToString("Msg");
			m_sItemID = _DataJs.ToString("ItemID");
		}
	}

	public void SendSendGift(SendGiftData _Data)
	{
		JSON sendjs = new JSON();       
		
		sendjs["receiver_id"] = _Data.sReceiverID;
		sendjs["msg"] = _Data.sMsg;
		sendjs["item_id"] = _Data.sItemID;
		// Uses the same type string as the info request in SendGetGiftItemInfo.
		sendjs["type"] = "gem_to_coin";
		
		m_NetCnct.SendCmd( CMD.SEND_GIFT, sendjs, SendGiftCallback);
	}
	
	public void SendGiftCallback(	string sArkType,
									Ark.ArkClient.ResultStatus status,
									JSON cmdData,
									string sSN,
									Ark.ArkConnModule www,
									JSON extraLocalData)
	{
		if (status != Ark.ArkClient.ResultStatus.SUCCESS)
		{
			Ark.ArkDebug.LogError("SendGiftCallback: sArkType=" + sArkType +
                                    " arkStatus=" + status.ToString() + " error=" + www.error);
			
			return;
		}
		try
		{
			JSON dataJS = cmdData.ToJSON("data");
			JSON statusJS = cmdData.ToJSON("status");
			
			int statusId = statusJS.ToInt("id");
			// A nonzero status id shows an error popup, but the data is still passed to
			// OnSendGiftCallBack afterwards.
			if ( statusId != 0 )
			{
				PopUpMessageCtrl.ShowErrorMessage( PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE,
													new ErrorInfo( ErrorType.CMD_ERROR, statusId, null, CMD.SEND_GIFT ),
													true);
			}

			if (OnSendGiftCallBack != null)
			{
				OnSendGiftCallBack(dataJS);
			}
		
		}
		catch(Exception e)
		{
			// On an exception, listeners get null so they are still notified.
			if (OnSendGiftCallBack != null)
			{
				OnSendGiftCallBack(null);
			}
			
			Debug.LogError("[GiftBox] SendGiftCallback error " + e.ToString());
		}
	}
	
	/// <summary>
	/// Receiver details rebuilt from the JSON that PopupSendGiftMessage writes.
	/// </summary>
	public class ReceiverData
	{
		private string m_sFriendCode = string.Empty;
		private string m_sNickName = string.Empty;
		private string m_sCountry = string.Empty;
		private string m_sThirdPartyID = string.Empty;
		private string m_sThirdPartyPicUrl = string.Empty;
		
		private ThirdPartyType m_ThirdPartyType;

		public string sFriendCode {			get {		return m_sFriendCode;		} }
		public string sNickName {			get {		return m_sNickName;			} }
		public string sCountry {			get {		return m_sCountry;			} }
		public string sThirdPartyID {		get {		return m_sThirdPartyID;		} }
		public string sThirdPartyPicUrl {	get {		return m_sThirdPartyPicUrl;	} }
		public ThirdPartyType ThirdPartyType {
			get
			{
				return m_ThirdPartyType;
			}
		}
		
		public ReceiverData(JSON _DataJS)
		{
			m_sFriendCode = _DataJS.ToString("FriendCode");
			m_sNickName = _DataJS.ToString("NickName");
			m_sCountry = _DataJS.ToString("Country");
			m_sThirdPartyID = _DataJS.ToString("ThirdPartyID");
			// Only twitter and wechat keep ThirdPartyPicUrl; for other types sThirdPartyPicUrl
			// stays empty. Any unrecognised type string falls back to GUEST.
			switch(_DataJS.ToString("ThirdPartyType").ToLower())
			{
				case "guest":
				m_ThirdPartyType = ThirdPartyType.GUEST;
				break;
				
				case "facebook":
				m_ThirdPartyType = ThirdPartyType.FACEBOOK;
				break;
				
				case "twitter":
				m_ThirdPartyType = ThirdPartyType.TWITTER;
				m_sThirdPartyPicUrl = _DataJS.ToString("ThirdPartyPicUrl");
				break;
				
				case "dalverex":
				m_ThirdPartyType = ThirdPartyType.DALVEREX;
				break;

				case "wechat":
				m_ThirdPartyType = ThirdPartyType.WECHAT;
				m_sThirdPartyPicUrl = _DataJS.ToString("ThirdPartyPicUrl");
				break;

				default:
				// 怕沒抓到時，會沒辦法初始化 所以設定一個預設值
				m_ThirdPartyType = ThirdPartyType.GUEST;
				break;
			}
		}
	}
}
