/*
 * Shows a player profile popup for either the local player or another player, with stats, VIP
 * tier, country, birthday, nickname-change status, friend actions and an achievements tab. Awake
 * links the window to ProfileMessageCtrl and to the static MonoRef, and Start sets up the
 * achievement UI and the loading block. PrepareSendCmd stores a FriendData and asks the controller
 * for that user's display data. SetDisplay fills the labels and uses the friend code and an
 * integer friend state to choose which buttons appear. While the window is enabled it listens for
 * invite and accept events, so the add, invited and delete buttons can change without another
 * SetDisplay call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ProfileMessageWindow : PopUpMessageBase
{
	/// <summary>
	/// Static handle to the live window. Awake sets it and OnDestroy clears it, so MonoRef is null
	/// whenever no window exists and callers must check it.
	/// </summary>
	private static ProfileMessageWindow s_monoRef = null;

	#region
	/// <summary>
	/// Profile currently shown, assigned by both PrepareSendCmd and SetDisplay. Every click handler
	/// and the status helpers read it, so one of those two methods must run before any button is
	/// usable.
	/// </summary>
	private FriendData              m_Data                  = null;
	[SerializeField] public UISprite            	m_CoinSP				= null;
	[SerializeField] public UILabel            	    m_Coin					= null;
	[SerializeField] public UILabel            	    m_Gem					= null;
	[SerializeField] public UILabel            	    m_Ticket                = null;
	[SerializeField] public UILabel             	m_Level				    = null;
	[SerializeField] public UILabel             	m_FriendCode			= null;
	[SerializeField] public UILabel             	m_NickName				= null;
	[SerializeField] public UILabel             	m_TotalSpins			= null;
	[SerializeField] public UILabel             	m_TotalWin				= null;
	[SerializeField] public UILabel             	m_SingleWin				= null;
	[SerializeField] public UISprite            	m_Flag                  = null;
	[SerializeField] public UILabel             	m_CountryName           = null;
	[SerializeField] public UnityEngine.GameObject  m_BirthBtn              = null;
	[SerializeField] public UnityEngine.GameObject  m_BirthLabelObj         = null;
	[SerializeField] public UILabel             	m_BirthLabel		    = null;
	/// <summary>
	/// Drives the "next free rename" text in SetNickNameStatus. Its label shows either a fixed day
	/// count or a live countdown.
	/// </summary>
	[SerializeField] private CountDownTimer          m_ChangeNickNameTimer   = null;
											   
	[SerializeField] private UnityEngine.Transform	m_ChangeNickNameLabel	= null;
	[SerializeField] private UnityEngine.Transform	m_ChangeNickNameReachLimitLabel	= null;
	[SerializeField] public UIButton            	m_VIPButton				= null;
	[SerializeField] public UIButton				m_SendMessage			= null;
	[SerializeField] public UIButton				m_EditNickName			= null;
	[SerializeField] public UIButton				m_EditCountry			= null;
	[SerializeField] public NGUIWebGLNativeInputField m_NickNameInputButton	= null;
	[SerializeField] public UILabel                 m_NickNameEditLabel     = null;
	[SerializeField] public UIButton				m_InvitedButton			= null;
	[SerializeField] public UnityEngine.GameObject	m_InviteButtonObj		= null;
	[SerializeField] public UnityEngine.GameObject	m_DailyBinusButtonObj	= null;
	[SerializeField] public UnityEngine.GameObject	m_PassCardButtonObj	= null;
	[SerializeField] public UILabel					m_VIPLabel				= null;
	[SerializeField] public NGUISpriteChange		      m_VipSpriteChange     = null;
	[SerializeField] public UnityEngine.GameObject	m_VIPEffect				= null;
	[SerializeField] public UnityEngine.GameObject	m_AddFriendObj			= null;
	[SerializeField] public UIButton                m_AddFriendButton       = null;
	[SerializeField] public UnityEngine.GameObject  m_DelFriendObj			= null;
	[SerializeField] public UIButton                m_DelFriendButton       = null;
	[SerializeField] public TabButtonManager        m_TabButtonManager      = null;
	[SerializeField] public UserFBPic				_FBPic                  = null;
	[SerializeField] public UnityEngine.GameObject	m_ProfilePageObj		= null;
	[SerializeField] public UnityEngine.Transform	m_PlayerHistoryTf		= null;
	[SerializeField] public UISprite				m_PlayerHistoryBg		= null;
	[SerializeField] public UIButton				m_BagButton		        = null;
	[SerializeField] private UnityEngine.Transform	m_DisplayItemTrans      = null;
	[SerializeField] private UILabel                 m_DisplayItemLabel      = null;
    [SerializeField] public UILabel					m_LastLoginDateLabel    = null;
    /// <summary>
    /// Shown or hidden per profile from FriendData.m_isSendGiftEnable.
    /// </summary>
    [SerializeField] public UnityEngine.Transform                   m_SendGiftBtnObj        = null;

    [SerializeField] public Items.BuffsCtrl         m_BuffCtrl              = null;
    #endregion

    //:項目:achievement

    #region Achievements Tab!
    [SerializeField] public Transform               m_LatestAcRoot              = null;
	[SerializeField] public UILabel					m_AchievementPoint				= null;
	[SerializeField] public UnityEngine.GameObject	m_AchievementPageObj		    = null;
	[SerializeField] public UISprite[] 	            m_AchievementUISprite		    = null;
    [SerializeField] public RedDotNotification      m_AchievementRedDotNotice       = null;
    [SerializeField] public UnityEngine.GameObject[] m_AchievementUIObjAry = null;
    [SerializeField] public NGUISpriteChange			m_AchievementCupSpriteChange = null;
	[SerializeField] public UnityEngine.GameObject[] m_AchievementCupEffect     = null;
    /// <summary>
    /// Taken from the singleton when the window is created. OnDestroy sets it to null, so no method
    /// that uses it may run after destruction.
    /// </summary>
    private			 ProfileMessageCtrl	 			m_Ctrl		                = ProfileMessageCtrl.Instance;
	/// <summary>
	/// Holds the latest-achievement icons made by CreatLatestAchievement so AllIconShotUp can reach
	/// them. This class adds entries and never removes them.
	/// </summary>
	private 		 List<AchievementLatestIcon>     m_LatestIconList		    = new List<AchievementLatestIcon>();

    #region Action
    public static event VoidBoolCallBack s_ShowCallback;
    #endregion

    #endregion


    /// <summary>
    /// Read-only access to s_monoRef. It is null before Awake and after OnDestroy.
    /// </summary>
    public static ProfileMessageWindow MonoRef
    {
        get { return s_monoRef; }
    }

    #region Mono
    /// <summary>
    /// Registers the window with the controller and the static reference before Start, so other
    /// code can reach the window as soon as it exists.
    /// </summary>
    private void Awake()
	{
		m_Ctrl.m_ProfileMessageWindow   = this;
		s_monoRef						= this;
	}

	/// <summary>
	/// The red dot appears only when an achievement notice is pending and the profile is the local
	/// player's own, meaning its friend code equals UserData's ArkID. The loading block shown here
	/// stays up until SetDisplay hides it.
	/// </summary>
	private void Start()
	{
		EfficacyControler.SetLobbyBarPanelStatic(true);
		m_AchievementRedDotNotice.SetActive( SocialNoticeBroadcastCtrl.Instance.AchievementNotice && ProfileMessageCtrl.Instance.m_sThisProfileFriendCode == UserData.Instance.m_sArkID);
		SetAchievementUIDisplay(true);
		SortPanelDepth();
		StartSound();
		ShowBlackScreenBlock(true);
		ShowLoadingScreenBlock(true);
        ShowUIRoot(true);
		SetAchievementUISprite();
		SetResources();
	}

	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable means the handlers run only while the window
	/// is active, and re-enabling the window does not add them twice.
	/// </summary>
	private void OnEnable()
	{
		InviteFriendMessageCtrl.Instance.OnInviteFriendCallBack += AddFriendCallBack;
		FriendRequestMessageCtrl.Instance.OnAccetpFriend += AcceptFriend;
        return;
    }

	/// <summary>
	/// Undoes the lobby-bar static flag that Start set to true and removes the handlers added in
	/// OnEnable.
	/// </summary>
	private void OnDisable()
	{
		EfficacyControler.SetLobbyBarPanelStatic(false);
		InviteFriendMessageCtrl.Instance.OnInviteFriendCallBack -= AddFriendCallBack;
		FriendRequestMessageCtrl.Instance.OnAccetpFriend -= AcceptFriend;
        return;
    }

	/// <summary>
	/// Clears the controller's back-link and the static reference so neither keeps pointing at a
	/// destroyed window.
	/// </summary>
	private void OnDestroy()
	{
		m_Ctrl.m_ProfileMessageWindow = null;
		s_monoRef = null;
		m_Ctrl = null;
		m_Data = null;
	}
    #endregion

    #region Clicks
    /// <summary>
    /// Gives this window to the flag selector through m_PersonalInfoMessage. The component check
    /// skips that step when the spawned popup has no FlagSelectMessageWindow.
    /// </summary>
    public void ClickFlagButton()
	{
		LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.TAP_TO_CHANGE_NATIONAL_FLAG, "", "", false);
		UnityEngine.GameObject _CallMessage = PopUpMessageCtrl.ShowSocialPanelMessage(PopUpMessageCtrl.SocialPanelMessageType.SELSET_FLAG_MESSAGE, null, true);
		if (_CallMessage.GetComponent<FlagSelectMessageWindow>() != null)
			_CallMessage.GetComponent<FlagSelectMessageWindow>().m_PersonalInfoMessage = this;
    }

	/// <summary>
	/// Opens the VIP info popup with isfrombuywindow set to false.
	/// </summary>
	public void ClickVipButton()
	{
		JSON jsonData = new JSON();
		jsonData.fields.Add("isfrombuywindow", false);
		PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.VIP_ALL_INFO_MESSAGE, jsonData);
    }

	/// <summary>
	/// Sends the current name, the gem cost of a rename and the user id to the change-nickname
	/// popup.
	/// </summary>
	public void ClickEditNickNameButton()
	{
		LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.TAP_TO_CHANGE_NICKNAME, "", "", false);

		JSON changeNick = new JSON();
		changeNick["nick_name"] = m_Data.m_sName;
		changeNick["gem_cost"]  = m_Data.m_iRenameCostGem;
		changeNick["user_id"]   = m_Data.m_sFriendCode;

		PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.CHANGE_NICK_NAME_MESSAGE, changeNick);
    }

	/// <summary>
	/// Friend state 0 means this player has a pending request to accept, so an accept is sent; any
	/// other state sends a new add request. The button is disabled at once to stop repeat sends.
	/// AddFriendCallBack enables it again only when either side's friend list is full.
	/// </summary>
	public void ClickAddFriendButton()
	{
        if (m_Data.m_iFriendState == 0)
        {
            FriendRequestMessageCtrl.Instance.SeneAcceptFriend(m_Data.m_sFriendCode, true);
        }
        else
        {
            InviteFriendMessageCtrl.Instance.SendAddFriend(m_Data.m_sFriendCode);
        }
        BaseFunc.SetButtonEnble(m_AddFriendButton, false);
	}

	/// <summary>
	/// Sends the delete request, disables the button and refreshes the local friend list for this
	/// friend code, without waiting for a reply.
	/// </summary>
	public void ClickDelFriendButton()
	{
		LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.CONFIRM_AND_DELETE_FRIEND, "", "", false);

        InviteFriendMessageCtrl.Instance.SendDeleteFriend(m_Data.m_sFriendCode);
        BaseFunc.SetButtonEnble(m_DelFriendButton, false);
        FriendListCtrl.Instance.RefreshDataSelf(false, m_Data.m_sFriendCode, "");

    }

	/// <summary>
	/// Copies the profile's identity, level, picture and send status into a fresh chat entry and
	/// passes it to the chat room popup through InitData.
	/// </summary>
	public void ClickSendMessageButton()
	{
		PlayerMessageListData data  = new PlayerMessageListData();
		data.m_iLevel				= m_Data.m_iLv;
		data.m_iTime				= 0; // 沒有東西就只顯示 Now
		data.m_iUnread				= 0;
		data.m_sFBID				= m_Data.m_sFBID;
		data.m_sFriendCode			= m_Data.m_sFriendCode;
		data.m_sMessage				= ""; //沒有東西，打開就會去抓訊息資料了
		data.m_sName				= m_Data.m_sName;
		data.m_ThirdPartyType		= m_Data.m_ThirdPartyType;
		data.m_sThirdPartyID			= m_Data.m_sThirdPartyID;
		data.m_sThirdPartyPicUrl		= m_Data.m_sPicUrl;
		data.m_iSendStatus			= m_Data.m_iSendMsgStatus;
		UnityEngine.GameObject _msg = PopUpMessageCtrl.ShowSocialPanelMessage(PopUpMessageCtrl.SocialPanelMessageType.CHAT_ROOM_MESSAGE, null, true);
		_msg.GetComponent<ChatRoomMessageWindow>().InitData(data);
    }

	/// <summary>
	/// Does nothing while the dragon state is MACHINE. Otherwise it opens the bag window with an
	/// empty JSON.
	/// </summary>
	public void ClickBagButton()
	{
		if (DragonCtrl.State == DragonCtrl.DragonState.MACHINE)
			return;
		JSON JsonData = new JSON();
		PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.BAG_WINDOW, JsonData, true, true, false);
	}

	/// <summary>
	/// The check reads the local user's VIP level, not the profile's. At level 0 or 1 the VIP info
	/// popup opens instead; from level 2 up, the gift options popup receives the recipient's code,
	/// name, third-party data and country.
	/// </summary>
	public void ClickSendGiftButton()
	{
		LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.CLICK_GIFTBOX_BTN_IN_PROFILE, "", "", false);


        if (UserData.Instance.m_iVIPLv <= 1)
		{
			JSON jsonData = new JSON();
			jsonData.fields.Add("isfrombuywindow", false);
			PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.VIP_ALL_INFO_MESSAGE, jsonData);
        }
		else
		{
			JSON giftData = new JSON();
			giftData["FriendCode"]		= m_Data.m_sFriendCode;
			giftData["NickName"]		= m_Data.m_sName;
			giftData["ThirdPartyID"]	= m_Data.m_sThirdPartyID;
			giftData["ThirdPartyType"]	= m_Data.m_ThirdPartyType.ToString();
			giftData["ThirdPartyPicUrl"]= m_Data.m_sPicUrl;
			giftData["Country"]			= m_Data.m_sCountry;
			PopUpMessageCtrl.ShowGiftBoxMessage(PopUpMessageCtrl.SocialPanelMessageType.GIFT_OPTIONS_MESSAGE, giftData);
		}
	}

	/// <summary>
	/// Index 0 shows the profile page and index 1 the achievements page; any other index changes
	/// nothing. Country editing is enabled only on tab 0 of the player's own profile. Opening
	/// achievements on the own profile clears the pending notice in three places: the red dot, the
	/// broadcast flag and the down-bar marker.
	/// </summary>
	public void TabBtnClick(int _iSelectIndex)
	{
		switch (_iSelectIndex)
		{
			case 0:
				m_ProfilePageObj.SetActive(true);
				m_AchievementPageObj.SetActive(false);
				BaseFunc.SetButtonEnble(m_EditCountry, ProfileMessageCtrl.Instance.m_sThisProfileFriendCode == UserData.Instance.m_sArkID);
				break;
			case 1:
				m_ProfilePageObj.SetActive(false);
				m_AchievementPageObj.SetActive(true);
				BaseFunc.SetButtonEnble(m_EditCountry, false);
				LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.OPEN_ACHIEVEMENT, "", "", false);
				if((SocialNoticeBroadcastCtrl.Instance.AchievementNotice && ProfileMessageCtrl.Instance.m_sThisProfileFriendCode == UserData.Instance.m_sArkID))
				{
					m_AchievementRedDotNotice.SetActive(false);
					SocialNoticeBroadcastCtrl.Instance.AchievementNotice = false;
					DownBarManager.MonoRef.SetAchievementNoticeDisplay(false);
				}

				break;
		}
	}

	/// <summary>
	/// Jumps to the achievements tab through the tab manager.
	/// </summary>
	public void ClickAchiCup()
	{
		m_TabButtonManager.GoIndex(1, true, false);
	}

	public void ClickBirthDayButton()
	{
		PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.PLAYER_BIRTHDAY_WINDOW, null, true, true, false);
	}

	/// <summary>
	/// Forwards the daily sign-bonus request to DailyBonusCtrl.
	/// </summary>
	public void ClickDailyBonus()
	{
		DailyBonusCtrl.Instance.SeneGetSignBonus();
	}

	/// <summary>
	/// Opens the buy-coin panel on its pass_card page, picking the landscape or portrait variant
	/// from the screen orientation. It then logs whether the user already subscribes.
	/// </summary>
	public void ClickPassCard()
	{
		JSON jsonData = new JSON();

        jsonData["page"] = "pass_card";
        UnityEngine.GameObject _obj;
        if (ScreenCtrl.Instance.IsScreenLandscape)
        {
            _obj = PopUpMessageCtrl.ShowToolPanelPopUpMessage(PopUpMessageCtrl.ToolPanelType.BUY_COIN_MESSAGE, jsonData);
        }
        else
        {
            _obj = PopUpMessageCtrl.ShowToolPanelPopUpMessage(PopUpMessageCtrl.ToolPanelType.BUY_COIN_MESSAGE_PORTRAIT, jsonData);
        }

		if(!PassCardCtrl.Instance._bIsSubScribed)
		{
			LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.PASS_CARD_CLICK_PROFILE_NOTBUY, string.Empty, string.Empty, false);
		}
		else
		{
			LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.PASS_CARD_CLICK_PROFILE_BUY, string.Empty, string.Empty, false);
		}
	}
	#endregion

	#region Method
	/// <summary>
	/// Stores the data first so handlers have a profile to read, then asks the controller to fetch
	/// display data for that friend code.
	/// </summary>
	public void PrepareSendCmd(FriendData _FriendData)
	{
		m_Data = _FriendData;
		m_Ctrl.SeneGetUserDisplay(m_Data.m_sFriendCode);
	}

	/// <summary>
	/// Hides the loading block, stores the new data and fills every label. It then sets the buttons
	/// for own versus other profiles and for the friend state, applies later overrides, and ends
	/// with the achievement, nickname and birthday helpers, which read m_Data.
	/// </summary>
	public void SetDisplay(FriendData _FriendData)
    {
        ShowLoadingScreenBlock(false);
        m_Data						= _FriendData;
		m_Level.text				= _FriendData.m_iLv.ToString();
		// "N0" means group separators and no decimals. For example, 1234567.8 becomes "1,234,568"
		// under an en-US culture.
		m_Coin.text					= _FriendData.m_dCoinNum.ToString("N0");
		m_Gem.text					= _FriendData.m_dGem.ToString("N0");
		m_Ticket.text				= _FriendData.m_dTicket.ToString("N0");
		m_CoinSP.UpdateAnchors();
		m_FriendCode.text			= _FriendData.m_sFriendCode;
		m_NickName.text				= _FriendData.sName;
		m_TotalSpins.text			= _FriendData.m_dTotalSpin.ToString("N0");
		m_TotalWin.text				= _FriendData.m_dTotaleWin.ToString("N0");
		m_SingleWin.text			= _FriendData.m_dSingleWin.ToString("N0");
		// The last visit is stored as Unix seconds and is converted to a date before formatting.
		System.DateTime timeConvert	= BaseFunc.UnixTimeStampToDateTime(_FriendData.m_iLastVisitDate);
		m_LastLoginDateLabel.text	= BaseFunc.GetDateString(timeConvert);
		// Guest accounts have no third-party picture, so the picture component is not updated for
		// them.
		if (_FriendData.m_ThirdPartyType != ThirdPartyType.GUEST)
		{
			_FBPic.SetUserPic(_FriendData.m_sThirdPartyID, _FriendData.m_ThirdPartyType, _FriendData.m_sPicUrl);
		}
		m_Flag.spriteName = FlagCtrl.Instance.GetFlagFileNameBykey(_FriendData.m_sCountry);
		m_CountryName.text = FlagCtrl.Instance.GetCountryCodeByKey(_FriendData.m_sCountry);
		// The profile is the player's own when its friend code equals the local ArkID. Own
		// profiles get country editing and no messaging; other profiles hide nickname editing and
		// the bag.
		if (_FriendData.m_sFriendCode == UserData.Instance.m_sArkID)
		{
			LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.VIEW_PLAYER_INFO, "", "", false);

			BaseFunc.SetButtonEnble(m_SendMessage, false);
			BaseFunc.SetButtonEnble(m_EditCountry, true);
			// On the own profile the bag button appears only in LOBBY, RICH_LOBBY or
			// FISH_HUNTER_LOBBY.
			if(DragonCtrl.State == DragonCtrl.DragonState.LOBBY|| DragonCtrl.State == DragonCtrl.DragonState.RICH_LOBBY || DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER_LOBBY)
				m_BagButton.gameObject.SetActive(true);
			else
				m_BagButton.gameObject.SetActive(false);
			m_DisplayItemTrans.gameObject.SetActive(false);
		}
		else
		{
			LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.VIEW_ANOTHER_PLAYERS_INFO, "", "", false);

			BaseFunc.SetButtonEnble(m_SendMessage, true);
			BaseFunc.SetButtonEnble(m_BagButton, false);
			m_BagButton.gameObject.SetActive(false);
			m_EditNickName.gameObject.SetActive(false);
			m_EditCountry.isEnabled = false;

			m_DisplayItemTrans.gameObject.SetActive(false);
		}
		// States -1, 0 and 2 show Add, state 1 shows Delete, and state 3 shows a disabled invited
		// button. State 4 hides the social buttons and shows daily bonus and, if allowed, pass
		// card. In states -1, 2 and 3 the ArgsCtrl message flags can disable Send Message. Any
		// other value leaves these objects as they were.
		switch (_FriendData.m_iFriendState)
		{
			case -1:
				{
					m_AddFriendObj.SetActive(true);
					m_DelFriendObj.SetActive(false);
					m_SendMessage.gameObject.SetActive(true);
					if(!ArgsCtrl.Instance.m_isNotFriendCanSendMessage)
						BaseFunc.SetButtonEnble(m_SendMessage, false);
					m_InviteButtonObj.SetActive(false);
					m_DailyBinusButtonObj.SetActive(false);
					m_PassCardButtonObj.SetActive(false);
				}
				break;
			case 0:
				{
					m_AddFriendObj.SetActive(true);
					m_DelFriendObj.SetActive(false);
					m_SendMessage.gameObject.SetActive(true);
					if(!ArgsCtrl.Instance.m_isInviteMeICanSendMessage)
						BaseFunc.SetButtonEnble(m_SendMessage, false);
					m_InviteButtonObj.SetActive(false);
					m_DailyBinusButtonObj.SetActive(false);
					m_PassCardButtonObj.SetActive(false);
				}
				break;
			case 1:
				{
					m_AddFriendObj.SetActive(false);
					m_DelFriendObj.SetActive(true);
					m_SendMessage.gameObject.SetActive(true);
					m_InviteButtonObj.SetActive(false);
					m_DailyBinusButtonObj.SetActive(false);
					LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.DISPLAY_THE_DELETE_FRIEND_BUTTON, "", "", false);
					m_PassCardButtonObj.SetActive(false);
				}
				break;
			case 2:
				{
					m_AddFriendObj.SetActive(true);
					m_DelFriendObj.SetActive(false);
					m_SendMessage.gameObject.SetActive(true);
					if(!ArgsCtrl.Instance.m_isNotFriendCanSendMessage)
						BaseFunc.SetButtonEnble(m_SendMessage, false);
					m_InviteButtonObj.SetActive(false);
					m_DailyBinusButtonObj.SetActive(false);
					m_PassCardButtonObj.SetActive(false);
				}
				break;
			case 3:
				{
					m_AddFriendObj.SetActive(false);
					m_DelFriendObj.SetActive(false);
					m_InviteButtonObj.SetActive(true);
					m_SendMessage.gameObject.SetActive(true);
					if(!ArgsCtrl.Instance.m_isNotFriendCanSendMessage)
						BaseFunc.SetButtonEnble(m_SendMessage, false);
					BaseFunc.SetButtonEnble(m_InvitedButton, false);

					m_DailyBinusButtonObj.SetActive(false);

					m_PassCardButtonObj.SetActive(false);
				}
				break;
			case 4:
				{
					m_AddFriendObj.SetActive(false);
					m_DelFriendObj.SetActive(false);
					m_SendMessage.gameObject.SetActive(false);
					m_InviteButtonObj.SetActive(false);
					m_DailyBinusButtonObj.SetActive(true);

					m_PassCardButtonObj.SetActive(PassCardCtrl.Instance._bShowPassCard);
				}
				break;
		}
		// A send status of 0 hides Send Message whatever the friend state allowed above.
		if (m_Data.m_iSendMsgStatus == 0)
			m_SendMessage.gameObject.SetActive(false);
		// Under the second daily bonus version this hides the daily bonus button, even in state 4.
		if (ArgsCtrl.Instance.m_isDailyBounsVer2)
		{
			m_DailyBinusButtonObj.SetActive(false);
		}
		// Sprite index is VIP level minus one, so VIP 3 uses sprite 2. Levels above SpriteTotalNum
		// keep the previous sprite, and the effect shows only at exactly level 6.
		if(_FriendData.m_iVIPLv <= m_VipSpriteChange.SpriteTotalNum)
            m_VipSpriteChange.ChangeSprite(_FriendData.m_iVIPLv - 1);
        m_VIPEffect.SetActive(_FriendData.m_iVIPLv == 6);
		Txt text = VIPInfoMono.GetVipLabel(_FriendData.m_iVIPLv);
		MultLang.SetLabel(m_VIPLabel, MultLangSet.Comm, text);
		m_SendGiftBtnObj.gameObject.SetActive(_FriendData.m_isSendGiftEnable);
		// Thai VIP labels get a fixed font size of 25.
		if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.TH)
		{
			m_VIPLabel.fontSize = 25;
		}
		SetAchievementPoint();
		CreatLatestAchievement();
		SetNickNameStatus();
		SetBirthDayStatus();
	}

	#region BirthDay
	/// <summary>
	/// Decides between the birthday button, the birthday label or neither. Enable 1 shows the
	/// button. A non-empty custom birthday (with enable not 1) shows the label and clears the
	/// down-bar birthday notice. Enable 0 with no custom birthday hides both. Any other case leaves
	/// both objects unchanged.
	/// </summary>
	private void SetBirthDayStatus()
	{
		if(m_Data.m_iBirthEnable == 0 && m_Data.m_sBirthCustomBirth == string.Empty)
		{
			m_BirthBtn.gameObject.SetActive(false);
			m_BirthLabelObj.gameObject.SetActive(false);
		}
		else if(m_Data.m_iBirthEnable == 1)
		{
			m_BirthBtn.gameObject.SetActive(true);
			m_BirthLabelObj.gameObject.SetActive(false);
		}
		else if(m_Data.m_sBirthCustomBirth != string.Empty)
		{
			if(DownBarManager.MonoRef != null)
			{
				DownBarManager.MonoRef.SetBirthNoticeDisplay(false);
			}

			m_BirthBtn.gameObject.SetActive(false);
			// Needs at least four characters and reads them as two pairs; for example "0415"
			// becomes "04/15".
			m_BirthLabel.text = m_Data.m_sBirthCustomBirth.Substring(0,2) + '/' + m_Data.m_sBirthCustomBirth.Substring(2, 2);
			m_BirthLabelObj.gameObject.SetActive(true);
		}

		
	}
	#endregion

	/// <summary>
	/// Stopping the timer first keeps a countdown from an earlier SetDisplay from running on.
	/// Rename enable 0 hides the edit button, 1 shows it with the normal label, and 2 shows it
	/// disabled with the reach-limit label.
	/// </summary>
	private void SetNickNameStatus()
	{
		m_ChangeNickNameTimer.StopCounting();
		if(m_Data.m_iRenameEnable == 0)
		{
			m_EditNickName.gameObject.SetActive(false);
		}
		else if(m_Data.m_iRenameEnable == 1)
		{
			m_ChangeNickNameLabel.gameObject.SetActive(true);
			m_ChangeNickNameReachLimitLabel.gameObject.SetActive(false);
			m_EditNickName.gameObject.SetActive(true);
		}
		else if(m_Data.m_iRenameEnable == 2)
		{
			m_ChangeNickNameLabel.gameObject.SetActive(false);
			m_ChangeNickNameReachLimitLabel.gameObject.SetActive(true);
			m_EditNickName.gameObject.SetActive(true);
			BaseFunc.SetButtonEnble(m_EditNickName, false);
		}

		if(m_Data.m_iNextResetTime > 0)
		{
			m_ChangeNickNameTimer.m_TimerLabel.enabled = true;
			// The reset time is in seconds, so dividing by 86400 gives days. 259200 gives 3, shown
			// as a fixed "3" days text. 43200 gives 0.5, which starts a live countdown. Exactly
			// 86400 gives 1, which is not above 1, so it counts down too. With "N0", 1.5 days
			// shows as "2".
			float fDays = m_Data.m_iNextResetTime / (60 * 60 * 24f);
			if(fDays > 1f)
			{
				m_ChangeNickNameTimer.m_TimerLabel.text = MultLang.GetText(Txt.NEXT_FREE) + " " + fDays.ToString("N0") + MultLang.GetText(Txt.DAYS);
			}
			else
			{
				m_ChangeNickNameTimer.m_StringFormat = MultLang.GetText(Txt.NEXT_FREE) + " ";
				m_ChangeNickNameTimer.SetCountDownTime(m_Data.m_iNextResetTime);
				m_ChangeNickNameTimer.StartCounting();
			}
		}
		else
		{
			m_ChangeNickNameTimer.m_TimerLabel.enabled = false;
		}
	}

	/// <summary>
	/// Passes the buff JSON array to the buff controller when one is assigned.
	/// </summary>
	public void SetBuffStatus(JSON[] _buffsData)
	{
		if (m_BuffCtrl != null)
			m_BuffCtrl.SetData(_buffsData);	
	}

	/// <summary>
	/// Reads the local user's custom country key rather than m_Data, so it reflects the player's
	/// own country choice.
	/// </summary>
	public void UpdateCountryDisplay()
	{
		m_Flag.spriteName		= FlagCtrl.Instance.GetFlagFileNameBykey(UserData.Instance.m_sCustomCountryKey);
		m_CountryName.text		= FlagCtrl.Instance.GetCountryCodeByKey(UserData.Instance.m_sCustomCountryKey);
    }

    /// <summary>
    /// An empty message means success: Add is replaced by a disabled invited button. MY_FULL and
    /// YOUR_FULL enable Add again and show a popup. "limit" keeps Add visible but disabled. Any
    /// other string is handled like success.
    /// </summary>
    private void AddFriendCallBack(string _sMsg)
    {
        if (_sMsg == "")
        {
            m_AddFriendObj.SetActive(false);
            m_InviteButtonObj.SetActive(true);
            BaseFunc.SetButtonEnble(m_InvitedButton, false);
        }
        else
        {
            if (_sMsg == "MY_FULL")
            {
                BaseFunc.SetButtonEnble(m_AddFriendButton, true);
                PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, MultLang.GetText(Txt.OUR_FRIEND_FULL), null, null, false, true);
            }
            else
            if (_sMsg == "YOUR_FULL")
            {
                BaseFunc.SetButtonEnble(m_AddFriendButton, true);
                // Non-English languages format the localized full-list text with the friend's
                // name. English uses the dedicated friend-full message type and passes the name to
                // it.
                if (LanguageCtrl.Instance._LanguageType != LanguageCtrl.LanguageType.ENGLISH)
                {
                    string sMsg = string.Format(MultLang.GetText(Txt.OTHER_SIDE_FRIEND_FULL), m_Data.m_sName);
                    PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, sMsg, null, null, false, true);
                }
                else
                {
                    PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.FRIEND_FULL_MESSAGE, m_Data.m_sName);
                }
            }
            else
            if (_sMsg == "limit")
            {
                m_AddFriendObj.SetActive(true);
                BaseFunc.SetButtonEnble(m_AddFriendButton, false);
            }
            else
            {
                m_AddFriendObj.SetActive(false);
                m_InviteButtonObj.SetActive(true);
                BaseFunc.SetButtonEnble(m_InvitedButton, false);
            }
        }
    }

    /// <summary>
    /// Runs when an accept goes through and swaps Add for Delete, matching friend state 1.
    /// </summary>
    private void AcceptFriend()
    {
        m_AddFriendObj.SetActive(false);
        m_DelFriendObj.SetActive(true);
    }

    #endregion

    #region Achievements Tab!

    /// <summary>
    /// Returns early when no sprites are assigned. Otherwise it fetches the atlas on each pass and
    /// gives every sprite that same atlas.
    /// </summary>
    private void SetAchievementUISprite()
	{
        if (m_AchievementUISprite == null || m_AchievementUISprite.Length == 0)
        {
            return;
        }

		for(int i = 0; i < m_AchievementUISprite.Length; i++)
		{
			UIAtlas iconAtlas = BundleCtrl.Instance.GetUIAtlas("Common_GUI02_Atlas");
			m_AchievementUISprite[i].atlas = iconAtlas;
		}
   	}

	/// <summary>
	/// Treats the input as Unix seconds and adds them to 1970-01-01 with no time-zone conversion.
	/// The short date format follows the current culture.
	/// </summary>
	private string GetTimeString(int iTime)
	{
		DateTime timeConvert	= new DateTime(1970, 1, 1).AddSeconds(Convert.ToInt32(iTime));
		return timeConvert.ToShortDateString();
	}

	/// <summary>
	/// Points map to four cup tiers, and reaching the upper threshold of a tier also turns on that
	/// tier's effect. For example, 60000 gives sprite 2 with effect 2, 40000 gives sprite 2 with no
	/// effect, and anything below 5500 gives sprite 0. The effect array needs four entries, and
	/// effects are only switched on here.
	/// </summary>
	private void SetAchievementPoint()
	{
		int point = m_Ctrl.iAchievementPoint;
		MultLang.SetLabel(m_AchievementPoint, point.ToString("N0"));

		if (m_AchievementCupSpriteChange != null)
		{
			if (point >= 90000)
			{
				m_AchievementCupSpriteChange.ChangeSprite(3);
				m_AchievementCupEffect[3].SetActive(true);
			}
			else if (point >= 70000)
			{
				m_AchievementCupSpriteChange.ChangeSprite(3);
			}
			else if (point >= 50000)
			{
				m_AchievementCupSpriteChange.ChangeSprite(2);
				m_AchievementCupEffect[2].SetActive(true);
			}
			else if (point >= 35000)
			{
				m_AchievementCupSpriteChange.ChangeSprite(2);
			}
			else if (point >= 22000)
			{
				m_AchievementCupSpriteChange.ChangeSprite(1);
				m_AchievementCupEffect[1].SetActive(true);
			}
			else if (point >= 12000)
			{
				m_AchievementCupSpriteChange.ChangeSprite(1);
			}
			else if (point >= 5500)
			{
				m_AchievementCupSpriteChange.ChangeSprite(0);
				m_AchievementCupEffect[0].SetActive(true);
			}
			else
			{
				m_AchievementCupSpriteChange.ChangeSprite(0);
			}
		}
	}

	/// <summary>
	/// Creates at most six icons under m_LatestAcRoot at unit scale. They sit in a row at x = -617
	/// + 134*i and y = 35, so the sixth (i = 5) lands at x = 53. An empty list or a missing prefab
	/// creates nothing, and only icons that carry the component are initialised and tracked.
	/// </summary>
	private void CreatLatestAchievement()
	{
		if(m_Ctrl.m_LatestAcDataList == null || m_Ctrl.m_LatestAcDataList.Count == 0)
		{
			return;
		}

		UnityEngine.Object mPrefab = BundleCtrl.Instance.GetResObject("AchievementLatestIcon_Prefab");
		int iCount = m_Ctrl.m_LatestAcDataList.Count > 6 ? 6 : m_Ctrl.m_LatestAcDataList.Count;
		if(mPrefab != null)
		{
			for(int i = 0 ; i < iCount ; i++)
			{
				UnityEngine.GameObject _AcIconObj = UnityEngine.Object.Instantiate(mPrefab) as UnityEngine.GameObject;
				_AcIconObj.transform.parent = m_LatestAcRoot;
				_AcIconObj.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
				_AcIconObj.transform.localPosition = new UnityEngine.Vector3(-617 + (i * 134), 35, 0);
				AchievementLatestIcon _AcIcon = _AcIconObj.GetComponent<AchievementLatestIcon>();

				if (_AcIcon != null)
				{
					_AcIconObj.GetComponent<AchievementLatestIcon>().InitUI(m_Ctrl.m_LatestAcDataList[i]);
					m_LatestIconList.Add(_AcIcon);
				}
			}
		}
		
	}

	/// <summary>
	/// Switches each non-null achievement object. Hiding also moves the history panel to (0, 215),
	/// resizes its background to 876 by 254 and hides the red dot. Showing does not restore that
	/// layout.
	/// </summary>
	public void SetAchievementUIDisplay(bool _isDisplay)
	{
		if(m_AchievementUIObjAry == null && m_AchievementUIObjAry.Length <= 0)
		{
			return;
		}

		for(int i = 0; i < m_AchievementUIObjAry.Length; i++)
		{
			if(m_AchievementUIObjAry[i] != null)
			{
				m_AchievementUIObjAry[i].SetActive(_isDisplay);
			}
			
		}

		if(!_isDisplay)
		{
			m_PlayerHistoryTf.localPosition = new Vector3(0, 215, 0);
			m_PlayerHistoryBg.width = 876;
			m_PlayerHistoryBg.height = 254;

			m_AchievementRedDotNotice.SetActive(false);
		}
	}

	/// <summary>
	/// Passes the flag to every icon that CreatLatestAchievement recorded.
	/// </summary>
	public void AllIconShotUp(bool _isShotUp)
	{
		if(m_LatestIconList != null && m_LatestIconList.Count > 0)
		{
			for(int i = 0; i < m_LatestIconList.Count; i++)
			{
				m_LatestIconList[i].ShotUp(_isShotUp);
			}
		}
	}
	#endregion

	private void SetResources()
	{
	}

	public void ShowUI()
    {
    }


}
