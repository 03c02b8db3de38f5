/*
 * Runs a pop-up where the player types a new nickname and pays gems to have the server change it.
 * Start reads the gem cost and user id and shows the cost. The OK button rejects blank or banned
 * names and checks the local gem count, then cleans the name with CheckString and sends it. A
 * server error shows a pop-up that is handed the name None, UpdateCostGem or OpenBuyGemWindow as
 * its follow-up on this object. A success reopens the profile, reports the new name through
 * ProfileMessageCtrl, stores the returned gem count and closes the window.
 */
using UnityEngine;

public class ChangeNickNameMessage : PopUpMessageBaseData
{
	//修改名稱花費寶石
	private int m_iGemCost;

	[Tooltip("輸入框")]
	[SerializeField]
	private UIInput m_UIInput;

	[Tooltip("花費寶石Label")]
	[SerializeField]
	private UILabel m_CostGemLabel;

    private NetCnct m_NetCnct = NetCnct.Instance;

	/// <summary>
	/// User id read in Start; RefreshProfileWindow puts it on the FriendData used to reopen that
	/// profile.
	/// </summary>
	private string m_sFriendCode = string.Empty;

    /// <summary>
    /// Start must run before OnClickOkBtn, because both the gem check and the sent cost_gem use
    /// m_iGemCost, which stays 0 until it is set here.
    /// </summary>
    void Start()
    {
		string _sInputText = MultLang.GetText(Txt.PLEASE_ENTER_NICK_NAME);
		m_UIInput.defaultText = _sInputText;

		//花費寶石
		m_iGemCost = ebg.ToInt("gem_cost");

		m_sFriendCode = ebg.ToString("user_id");

		// N0 adds group separators and no decimals, so 12500 shows as 12,500 in an en-US culture.
		m_CostGemLabel.text = m_iGemCost.ToString("N0");
    }

	/// <summary>
	/// 按下確認按鈕
	/// </summary>
	public void OnClickOkBtn()
	{
		//判斷名稱是否合法
		string _sName = m_UIInput.value;

		//是否為空
		if (string.IsNullOrEmpty(_sName) || _sName.Length == 0 || _sName.Replace(" ", string.Empty).Length == 0)
		{
			// A name made only of spaces, such as three spaces, becomes empty after Replace and is
			// rejected here before any request is sent.
			PopUpMessageCtrl.ShowStringPopUpMessage(
				PopUpMessageCtrl.StringMessageType.STRING_MESSAGE,
				MultLang.GetText(Txt.NICK_NAME_ILLEGAL),
				null);
			return;
		}

		//判斷是否含有中國禁字
		//新增判斷名稱變更後的名稱是否為禁字
		if (CnBanWords.Instance.IsContainsCNBanWord(_sName) ||
			CnBanWords.Instance.IsContainsCNBanWord(_sName
				.Replace(" ", string.Empty)
				.Replace("_", string.Empty)
				.Replace("-", string.Empty)))
		{
			// The second test strips spaces, underscores and hyphens, so a banned word broken up
			// with those characters is still matched; a hit on either test rejects the name.
			PopUpMessageCtrl.ShowStringPopUpMessage(
				PopUpMessageCtrl.StringMessageType.STRING_MESSAGE,
				MultLang.GetText(Txt.NICK_NAME_ILLEGAL),
				null);
			return;
		}

		// This only checks the locally cached gem count; the callback still handles a
		// GEM_COST_IS_NOT_ENOUGH reply from the server.
		if (!CheckGemEnought())
		{
            // Hands the pop-up this gameObject and the name OpenBuyGemWindow as its follow-up.
            PopUpMessageCtrl.ShowStringPopUpMessage(
                PopUpMessageCtrl.StringMessageType.STRING_MESSAGE,
                MultLang.GetText(Txt.NOT_ENOUGTH_GEM),
                gameObject,
                "OpenBuyGemWindow");
			return;
		}

		// The name that is sent is the result of CheckString, so it can differ from what the
		// player typed.
		string _sNewName = CheckString(_sName);
		SendSetUserNickName(_sNewName);
	}


	/// <summary>
	/// 檢查寶石數是否足夠
	/// </summary>
	private bool CheckGemEnought()
	{
		// Equal amounts pass, so 50 gems against a cost of 50 is enough; the double gem count is
		// compared against the int cost.
		return UserData.Instance.m_dGemNum >= m_iGemCost;
	}

	/// <summary>
	/// 檢查名稱是否合法
	/// </summary>
	private string CheckString(string _sString)
	{
		_sString = BaseFunc.CheckInput(_sString);

		//CN特別不允許禁字 再次做過濾
		if (UserData.Instance.m_sIPCountry == "CN")
		{
			// Only when the stored IP country is exactly "CN" is the name also run through
			// GetCNModifyWords, and the result replaces it.
			_sString = CnBanWords.Instance.GetCNModifyWords(_sString);
		}

		return _sString;
	}

	/// <summary>
	/// 送出改名請求
	/// </summary>
	/// <param name="_sName"></param>
	public void SendSetUserNickName(string _sName)
	{
		var sendCmd = new JSON();
		// Sends the cost shown to the player; a NICK_NAME_COST_EXPIRED reply is routed to
		// UpdateCostGem by GetCallbackFuncName.
		sendCmd["cost_gem"] = m_iGemCost;
		sendCmd["nickname"] = _sName;
		m_NetCnct.SendCmd(CMD.CHANGE_USER_NICKNAME, sendCmd, ChangeUserNicknameCallback, CmdData.LEVEL.NOMRAL);

		LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.CONFIRM_NICKNAME);

        // Blocks input while the request is out; ChangeUserNicknameCallback handles the reply.
        ShowLoadingScreenBlock(true);
	}


	public void ChangeUserNicknameCallback(
	string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
	{
		try
		{
			// A failed transport status or a missing body returns here without a pop-up and
			// without closing the window.
			if (status != Ark.ArkClient.ResultStatus.SUCCESS || cmdData == null)
			{
				return;
			}
            // The server's own result code sits in status.id, and ERROR_MSG_ID.NONE means the
            // change succeeded.
            int _iStatusID = cmdData.ToJSON("status").ToInt("id");

			//server有自己的回應碼
			if (_iStatusID != (int)ERROR_MSG_ID.NONE)
			{
				// For example, GEM_COST_IS_NOT_ENOUGH gives the not-enough-gem text with
				// OpenBuyGemWindow as the follow-up, and an unlisted code gives the generic
				// failure text with None.
				PopUpMessageCtrl.ShowStringPopUpMessage(
					PopUpMessageCtrl.StringMessageType.STRING_MESSAGE,
					GetErrorMsgString(_iStatusID),
					gameObject,
					GetCallbackFuncName(_iStatusID));
				return;
			}

			//刷新個人檔案
			RefreshProfileWindow();

			// The profile has already been reopened at this point; a data object with no fields
			// skips the name and gem updates, but the window still closes.
			var JdData = (JSON)cmdData["data"];
			if (JdData != null && JdData.fields.Count > 0)
			{
				string _sChangedNickName = JdData.ToString("nickname");

				//外部勾稽呼叫
				if (ProfileMessageCtrl.Instance.OnNickNameChange != null)
				{
					// Listeners get the name as the server returned it, which can differ from the
					// name typed or cleaned locally.
					ProfileMessageCtrl.Instance.OnNickNameChange(_sChangedNickName);
				}

				if (JdData.fields.ContainsKey("user_info"))
				{
					// The local gem count is replaced with the server's total; the cost is never
					// subtracted locally.
					double _dGemNum = JdData.ToJSON("user_info").ToDouble("gem");
					UserData.Instance.m_dGemNum = _dGemNum;
				}
			}
			ClickXButton();
		}
		catch (System.Exception e)
		{
			// An exception while reading the reply still closes the window before it is logged.
			ClickXButton();
			Debug.LogError(e.ToString());
		}
	}

	/// <summary>
	/// Maps a server code to pop-up text. Both name-check failures and too-frequent changes share
	/// CHANGE_NICK_NAME_FAIL, as do all unlisted codes through the default branch.
	/// </summary>
	private string GetErrorMsgString(int _iErrorID)
	{
		//server會處理好CD時間相關的制式流程 我們只須知道是哪個error 而不需再次判斷
		string _sErrorMsg;
		switch (_iErrorID)
		{
			//名稱驗證失敗
			case (int)ERROR_MSG_ID.NICK_NAME_UPDATE_MSG_FAIL:    //名稱驗證失敗
				_sErrorMsg = MultLang.GetText(Txt.CHANGE_NICK_NAME_FAIL);
				break;
			//價格過期
			case (int)ERROR_MSG_ID.NICK_NAME_COST_EXPIRED:
				_sErrorMsg = MultLang.GetText(Txt.GEM_COST_OUT_OF_DATE);
				break;
			//名稱變更過於頻繁
			case (int)ERROR_MSG_ID.NICK_NAME_ALEADY_IN_UPDATE:    //名稱變更過於頻繁
				_sErrorMsg = MultLang.GetText(Txt.CHANGE_NICK_NAME_FAIL);
				break;
			//寶石不足
			case (int)ERROR_MSG_ID.GEM_COST_IS_NOT_ENOUGH:   //寶石不足
				_sErrorMsg = MultLang.GetText(Txt.NOT_ENOUGTH_GEM);
				break;
			//account已經被搶登入 home先被玩家自己先擋掉 不會進到這個error
			case (int)ERROR_MSG_ID.ACCOUNT_ALREADT_IN_GAME:
				_sErrorMsg = MultLang.GetText(Txt.ERROR_ACCOUNT_ALREADY_IN_OCEAN_KING);
				break;

			default:
				_sErrorMsg = MultLang.GetText(Txt.CHANGE_NICK_NAME_FAIL);
				break;
		}

		return _sErrorMsg;
	}

	/// <summary>
	/// Returns the name of a public method on this class. Only GEM_COST_IS_NOT_ENOUGH and
	/// NICK_NAME_COST_EXPIRED get their own follow-up; every other code gets "None", which just
	/// closes the window.
	/// </summary>
	private string GetCallbackFuncName(int _iErrorID)
	{
		string _sCallbackName;
		switch (_iErrorID)
		{
			case (int)ERROR_MSG_ID.GEM_COST_IS_NOT_ENOUGH:
				_sCallbackName = nameof(OpenBuyGemWindow);
				break;

			case (int)ERROR_MSG_ID.NICK_NAME_COST_EXPIRED:
				_sCallbackName = nameof(UpdateCostGem);
				break;

			default:
				_sCallbackName = "None";
				break;
		}

		return _sCallbackName;
	}

	//只關閉視窗
	public void None()
	{
		ClickXButton();
	}

	//refresh profile
	public void UpdateCostGem()
	{
		// Follow-up for a NICK_NAME_COST_EXPIRED reply: reopens the profile for m_sFriendCode,
		// then closes this window.
		RefreshProfileWindow();
		ClickXButton();
	}

	//打開購買寶石窗
	public void OpenBuyGemWindow()
	{
		// When there is no TopBarMainRoot instance the gem shop is skipped, but this window still
		// closes.
		if (TopBarMainRoot.Instance != null)
		{
			TopBarMainRoot.Instance.ClickCoinButton(false,"gem");
		}
		ClickXButton();
	}



	//重整Porifile
	private void RefreshProfileWindow()
	{
		// Only the friend code is set on the FriendData passed to the social panel.
		var _fdData = new FriendData();
		_fdData.m_sFriendCode = m_sFriendCode;
		PopUpMessageCtrl.ShowSocialPanelMessage(PopUpMessageCtrl.SocialPanelMessageType.PROFILE_MESSAGE, _fdData, true);
	}
}
