/*
 * Gift-sending popup that shows the receiver, the chosen gift and its value, lets the player edit
 * a message, and sends the gift through a GiftOptionMessageCtrl. Root must receive the gift and
 * receiver JSON first, since InitUI reads both. SetCtrl then supplies the controller, subscribes
 * to its send result and sets the placeholder text. ClickConfirmBtn sends once; OnSendGiftCallBack
 * then either plays the success effect and closes after three seconds, or shows an error and
 * closes at once. OnDestroy removes the subscription.
 */
using UnityEngine;
using System.Collections;

public class SendGifMessageWindow : PopUpMessageBase
{
	[SerializeField] Animator m_SendAnimator = null;
	[SerializeField] UILabel m_GiftValueLabel = null;
	[SerializeField] UILabel m_MsgText = null;
	[SerializeField] Transform[] m_CoinSpriteAry = null;
	[SerializeField] NGUIWebGLNativeInputField m_MsgInput = null;
	[SerializeField] UserFBPic m_FbPic = null;
	[SerializeField] UILabel m_ReceiverNameLabel = null;
	[SerializeField] UISprite m_ReceiverCountryFlag = null;
	[SerializeField] private AudioCtrlManager m_AudioCtrlManager = null;

	private enum Sound
	{
		SEND_SUCCESS
	}

	private GiftOptionMessageCtrl.ItemData m_ItemData = null;
	private GiftOptionMessageCtrl.ReceiverData m_ReceiverData = null;

	string m_Msg = string.Empty;
	string m_sDefaultMsg = string.Empty;

	GiftOptionMessageCtrl m_Ctrl = null;
	/// <summary>
	/// Cleared on the first confirm and not set again in this class, so one window sends at most
	/// one request.
	/// </summary>
	bool m_isCanClick = true;
	/// <summary>
	/// The limit flags are stored with the result so the delayed Close can add the limit notice.
	/// </summary>
	bool m_bIsReachPersonLimit;
	bool m_bIsReachTotalLimit;

	public override void Root(JSON _DataJs)
	{
		ShowBlackScreenBlock(true);

		m_ItemData = new GiftOptionMessageCtrl.ItemData(_DataJs.ToJSON("GiftItem"));
		m_ReceiverData = new GiftOptionMessageCtrl.ReceiverData(_DataJs.ToJSON("Receiver"));


		InitUI();
	}

	public void SetCtrl(GiftOptionMessageCtrl _Ctrl)
	{
		m_Ctrl = _Ctrl;
		Register();

		SetDefaultMsg();
	}

	void InitUI()
	{
		SetReceiverUI();
		SetDefaultCoinspriteUI();
		SetGiftValue();
		// The language-based text fills the input, while SetDefaultMsg sets the controller's text
		// as its placeholder.
		m_MsgInput.value = GetDefaultMsg();
	}

	string GetDefaultMsg()
    {
		string _sMsg = string.Empty;
		// ID and any unlisted language use the same English text as ENGLISH.
		switch(LanguageCtrl.Instance._LanguageType)
		{
			case LanguageCtrl.LanguageType.CHINESE_T:
				_sMsg = "送你禮盒添好運"; 
				break;
			case LanguageCtrl.LanguageType.CHINESE_S:
				_sMsg = "送你礼盒添好运"; 
				break;
			case LanguageCtrl.LanguageType.ENGLISH:
				_sMsg = "Here are some gift for good luck!";
				break;
			case LanguageCtrl.LanguageType.ID:
				_sMsg = "Here are some gift for good luck!";
				break;
			case LanguageCtrl.LanguageType.JP:
				_sMsg = "ギフトボックスを贈呈致します";
				break;
			case LanguageCtrl.LanguageType.TH:
                _sMsg = "ส่งกล่องของขวัญให้คุณเพื่อให้ประสบโชคดี";
                break;
			default:
				_sMsg = "Here are some gift for good luck!";
				break;
		}

		return _sMsg;
    }

	void Register()
	{
		if(m_Ctrl != null)
		{
			m_Ctrl.OnSendGiftCallBack += OnSendGiftCallBack;
		}
	}

	void Unregister()
	{
		if(m_Ctrl != null)
		{
			m_Ctrl.OnSendGiftCallBack -= OnSendGiftCallBack;
		}
	}

	void SetReceiverUI()
	{
		m_ReceiverNameLabel.text = m_ReceiverData.sNickName;
		m_ReceiverCountryFlag.spriteName = FlagCtrl.Instance.GetFlagFileNameBykey(m_ReceiverData.sCountry);

		// Only Facebook, Twitter and WeChat receivers get a user picture request.
		if(m_ReceiverData.ThirdPartyType == ThirdPartyType.FACEBOOK || m_ReceiverData.ThirdPartyType == ThirdPartyType.TWITTER || m_ReceiverData.ThirdPartyType == ThirdPartyType.WECHAT)
		{
			m_FbPic.SetUserPic(m_ReceiverData.sThirdPartyID, m_ReceiverData.ThirdPartyType, m_ReceiverData.sThirdPartyPicUrl, true, true);
		}
	}

	void SetDefaultCoinspriteUI()
	{
		for (int i = 0; i < m_CoinSpriteAry.Length; i++)
		{
			// Only the sprite at the item's position index is active; e.g. index 2 with four
			// sprites shows just the third, and an index outside the array shows none.
			if(m_ItemData.iPositionInIndex == i)
			{
				m_CoinSpriteAry[i].gameObject.SetActive(true);
			}
			else
			{
				m_CoinSpriteAry[i].gameObject.SetActive(false);
			}
		}
	}

	void SetGiftValue()
	{
		m_GiftValueLabel.text = m_ItemData.dGiftValue.ToString("N0");
	}

	void SetDefaultMsg()
	{
		m_MsgInput.defaultText = m_Ctrl.sDefaultMsg;
	}

	public void OnMsgChange()
	{
		m_Msg = m_MsgInput.value;
	}

	void StartSendSuccessEffect()
	{
		m_SendAnimator.enabled = true;

		m_AudioCtrlManager.PlaySound((int)Sound.SEND_SUCCESS, true);
	}

	public void ClickConfirmBtn()
	{
        if (!m_isCanClick)
        {
            return;
        }

		SendGift();
		ShowLoadingScreenBlock(true);
	}

	void SendGift()
	{
        // The flag is cleared before the null check, so a missing controller also blocks further
        // clicks.
        m_isCanClick = false;

        if (m_Ctrl == null)
		{
			Debug.LogError("[GiftBox] Send Gift Ctrl is null!! plz check");
			return;
		}

		// An empty m_Msg is replaced by the controller's sDefaultMsg, not by the text
		// GetDefaultMsg put in the field. m_Msg is empty when OnMsgChange never stored input or
		// the input was cleared.
		GiftOptionMessageCtrl.SendGiftData _SendGiftData = new GiftOptionMessageCtrl.SendGiftData(new JSON()
		{
			["ReceiverID"] = m_ReceiverData.sFriendCode,
			["Msg"] = string.IsNullOrEmpty(m_Msg) ? m_Ctrl.sDefaultMsg : m_Msg,
			["ItemID"] = m_ItemData.sItemID,
		});

		m_Ctrl.SendSendGift(_SendGiftData);
	}

	void OnSendGiftCallBack(JSON _DataJs)
	{
		// A null result closes the window without any message.
		if (_DataJs == null)
		{
			ClickXButton(null);
			return;
		}

		int _iResult = _DataJs.ToInt("result");

		m_bIsReachPersonLimit = _DataJs.ToBoolean("reach_person_limit");
		m_bIsReachTotalLimit = _DataJs.ToBoolean("reach_total_limit");

		// Result 1 is success. Result 2 shows the not-enough-gems text, 3 a VIP error and any
		// other value an unknown error; every case other than success closes at once.
		if(_iResult == 1)
		{
			DelayClose();
			StartSendSuccessEffect();
            ShowLoadingScreenBlock(false);
        }
		else if(_iResult == 2)
        {
			string _sMsg = MultLang.GetText(Txt.GIFTBOX_NOT_ENOUGH_GEMS);
			PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, _sMsg);
			ClickXButton(null);
		}
		else if(_iResult == 3)
        {
			PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, "[GiftBox] Error!! Not enough VIP !");
			ClickXButton(null);
		}
		else
        {
			PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, "[GiftBox] Error!! Unknow !");
			ClickXButton(null);
		}
	}

	void DelayClose()
    {
		// Stopping running coroutines first keeps a repeated success from queuing two closes.
		StopAllCoroutines();
		StartCoroutine(Close(3f));
    }

	IEnumerator Close(float _fDelay)
    {
		yield return new WaitForSeconds(_fDelay);

		// Either limit adds the limit notice on a second line after the success text.
		if(m_bIsReachPersonLimit || m_bIsReachTotalLimit)
        {
			string _sMsg = MultLang.GetText(Txt.GIFTBOX_SEND_GIFT_SUCCESS);
			_sMsg += "\n";
			_sMsg += MultLang.GetText(Txt.SEND_GEM_GIFT_LIMIT);

			PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, _sMsg);

		}
		else
        {
			string _sMsg = MultLang.GetText(Txt.GIFTBOX_SEND_GIFT_SUCCESS);
			PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, _sMsg);
		}

		ClickCancelButton(null);
	}

	void OnDestroy()
	{
		// Removes the handler so the controller does not keep calling into a destroyed window.
		Unregister();
	}
}
