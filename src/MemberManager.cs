/*
 * Drives a referral panel with three parts: a leader area showing the player's own code, a bind
 * area for entering a leader's code, and a reward area for collecting the bind reward. Requests go
 * through the shared NetCnct instance, each with its own callback, and most callbacks pass the
 * reply through CheckAndShowError before reading its "data" object. CheckCanUseMemberGroup only
 * decides whether the tab is visible, while ShowWindow fetches the same info again to fill in and
 * stack the areas. Binding takes two steps: a lookup of the leader's profile for confirmation,
 * then the bind request, whose reply refreshes the member areas.
 */
using FishCore;
using UnityEngine;
using Ark;
using UnityEngine.UI;

public class MemberManager : MonoBehaviour

{

	[SerializeField]
	private GameObject m_LoadingScreen;
	[SerializeField]
	private GameObject m_UIRoot;
	[SerializeField]
	private Transform m_LeaderArea;
	[SerializeField]
	private Transform m_MemberBindArea;
	[SerializeField]
	private Transform m_MemberRewardArea;
	[SerializeField]
	private UILabel m_LeaderCode;
	[SerializeField]
	private Transform m_RedPointHint;
	[SerializeField]
	private UIButton m_BindLeaderButton;
	[SerializeField]
	private UIButton m_MemberRewardButton;
	[SerializeField]
	private UILabel m_RewardVipLimitLabel;
	[SerializeField]
	private UILabel m_BindLeaderCodeLabel;
	[SerializeField]
	private Transform m_LeaderRewardMsg;
	[SerializeField]
	private Transform m_BindRewardPanel;
	[SerializeField]
	private Transform m_BindRewardAnimator;
	[SerializeField]
	private Transform m_BindRewardMsg;
	[SerializeField]
	private UILabel m_BindRewardValue;
	[SerializeField]
	private NGUISpriteChange m_BindRewardSprite;
	[SerializeField]
	private Transform m_WantBindInfoMsg;
	[SerializeField]
	private UILabel m_WantBindIDLabel;
	[SerializeField]
	private UILabel m_WantBindNicknameLabel;
	[SerializeField]
	private UserFBPic m_WantBindUserPic;



	/// <summary>
	/// The one connection object used for every command this class sends; it is read once, when the
	/// component is created.
	/// </summary>
	private NetCnct m_NetCnct = NetCnct.Instance;

	/// <summary>
	/// Set when a fetch starts and cleared when the info reply is an error or has empty data, so
	/// the next ShowWindow fetches again instead of only reactivating the root.
	/// </summary>
	private bool m_isShowBefore = false;

	private Transform m_MemberTab;
	/// <summary>
	/// Holds the "user_info" object from the last reward reply; it is reset to null before each
	/// collect request, so a failed reply leaves it null.
	/// </summary>
	private JSON m_BindRewardUserInfoJson;


	/// <summary>
	/// Hides the tab first, so it stays hidden until the availability reply shows that at least one
	/// section is enabled.
	/// </summary>
	public void CheckCanUseMemberGroup(Transform _MemberTab)
	{
		m_MemberTab = _MemberTab;
		EnableMemberGroup(false);
		GetCanUseInviteReward();
	}

	public void EnableMemberGroup(bool enable)
	{
		// m_MemberTab is only assigned by CheckCanUseMemberGroup, so that method must run before
		// this one is called from anywhere else.
		m_MemberTab.gameObject.SetActive(enable) ;
	}

	#region 介面操作,狀態

	public void ShowWindow()
	{
		// Only the first show, or the first one after a failed fetch, requests data and shows
		// loading. Later shows just reactivate the root without refetching.
		if (!m_isShowBefore) {
			ShowLoading (true);
			m_isShowBefore = true;
			m_UIRoot.SetActive (true);
			GetRemommendInfo ();
		} else {
			ReShowWindow ();
		}
	}

	public void DisableWindow ()
	{
		m_UIRoot.SetActive (false);
	}

	/// <summary>
	/// 從handle進來是顯示用，如果不是顯示才顯示
	/// </summary>
	private void ReShowWindow()
	{
		// Reactivates the root without refetching, so the areas keep the data from the last
		// successful info fetch.
		if (!m_UIRoot.activeSelf) {
				m_UIRoot.SetActive (true);
		} 
	}



	private void ShowLoading(bool bEnable){
		// Calls SetActive only when the requested state differs from the current one.
		if (m_LoadingScreen.activeSelf != bEnable) {
			m_LoadingScreen.gameObject.SetActive (bEnable);
		}
	}

	#endregion 介面操作，狀態




	#region 是否可顯示
	private void GetCanUseInviteReward(){
		m_NetCnct.SendCmd (CMD.GET_RECOMMEND_INFO, null, GetCanUseInviteRewardCallback);
	}

	private void GetCanUseInviteRewardCallback(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, Ark.ArkConnModule connModule, JSON extraLocalData)
	{
		//error
		bool bError = false;
		// An unsuccessful status, a null or empty reply, or a nonzero "status.id" all count as
		// failure here; failure just hides the tab and shows no error popup, unlike the other
		// callbacks.
		if (status != ArkClient.ResultStatus.Success || null == arkData || arkData.fields.Count == 0) {
			bError = true;
		} else {
			int id = arkData.ToJSON ("status").ToInt ("id");
			if (id != 0) {
				bError = true;
			}
		}

		if (!bError) {
			JSON receiveData = arkData.ToJSON ("data");
			if (receiveData.fields.Count == 0) {
				EnableMemberGroup (false);
				return;
			}

			bool bLeader = false;
			JSON LeaderData = receiveData.ToJSON("leader_data");
			if (LeaderData.fields.Count != 0) {
				bLeader = LeaderData.ToBoolean("enable");
			}

			bool bMemberBind = false;
			bool bMemberReward = false;
			JSON MemberData = receiveData.ToJSON("member_data");
			if (MemberData.fields.Count != 0) {
					bMemberBind = MemberData.ToBoolean("enable");
					bMemberReward = MemberData.ToBoolean("enable_reward");
			}

			// One enabled flag is enough to show the tab; for example, leader disabled and member
			// "enable" false but "enable_reward" true still shows it.
			if (bLeader || bMemberBind || bMemberReward) {
				EnableMemberGroup (true);
			} else {
				EnableMemberGroup (false);
			}

		} else {
			EnableMemberGroup (false);
		}

	}

	#endregion



	#region 推薦資訊
	private void GetRemommendInfo()
	{
		m_NetCnct.SendCmd(CMD.GET_RECOMMEND_INFO, null, GetRemommendInfoCallback);
	}

	private void GetRemommendInfoCallback(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, Ark.ArkConnModule connModule, JSON extraLocalData)
	{
		bool bError = CheckAndShowError (status, arkData, sn, connModule, extraLocalData, CMD.GET_RECOMMEND_INFO);
		// Loading is hidden before the error branch, so it is cleared for failed replies too.
		ShowLoading (false);
		if (bError) {
			m_isShowBefore = false;
		}

		if (!bError) {
			JSON receiveData = arkData.ToJSON ("data");
			// Empty data is handled like an error: nothing is filled in and the next ShowWindow
			// fetches again.
			if (receiveData.fields.Count == 0) {
				m_isShowBefore = false;
				return;
			}

			//leader
			JSON LeaderData = receiveData.ToJSON("leader_data");
			if (LeaderData.fields.Count != 0) {

				bool bLeaderEnable = LeaderData.ToBoolean("enable");
				m_LeaderArea.gameObject.SetActive (bLeaderEnable);
				if (bLeaderEnable) {
					m_LeaderCode.text = LeaderData.ToString("code");
					// The red point is only updated while the leader area is enabled; otherwise it
					// keeps its earlier state.
					m_RedPointHint.gameObject.SetActive(LeaderData.ToBoolean("new_reward"));
				}
			} else {
					m_LeaderArea.gameObject.SetActive(false);
			}



			//member
			JSON MemberData = receiveData.ToJSON("member_data");
			if (MemberData.fields.Count != 0) {

				SetupMemberAreaData (MemberData);
			} else {
				//if JSON error
				m_MemberBindArea.gameObject.SetActive (false);
				m_MemberRewardArea.gameObject.SetActive (false);
			}

			//調整位置

			float VecY  = 205;

			// Visible areas are stacked top-down from y = 205 in steps of 205, and hidden ones are
			// skipped. Example: leader hidden, bind and reward shown gives bind at 205 and reward
			// at 0; all three shown gives 205, 0 and -205.
			float fV3Y = 205;

			float fAddY = VecY;

			if (m_LeaderArea.gameObject.activeSelf) {
				m_LeaderArea.localPosition = new Vector3 (m_LeaderArea.localPosition.x, fAddY, m_LeaderArea.localPosition.z);
				fAddY -= fV3Y;
			}

			if (m_MemberBindArea.gameObject.activeSelf) {
				m_MemberBindArea.localPosition = new Vector3 (m_MemberBindArea.localPosition.x, fAddY, m_MemberBindArea.localPosition.z);
				fAddY -= fV3Y;
			}

			if (m_MemberRewardArea.gameObject.activeSelf) {
				m_MemberRewardArea.localPosition = new Vector3 (m_MemberRewardArea.localPosition.x, fAddY, m_MemberRewardArea.localPosition.z);
			}




			// Loading is also cleared at the top of this callback, whatever the reply.
			ShowLoading (false);
		}
	}


	//member
	private void SetupMemberAreaData(JSON memberDataJson)
	{
		bool bMeMberEnable = memberDataJson.ToBoolean ("enable");
		// "enable" controls the bind area and "enable_reward" controls the reward area; the two
		// are set independently.
		m_MemberBindArea.gameObject.SetActive (bMeMberEnable);
		if (bMeMberEnable) {
			
			m_BindLeaderCodeLabel.text = memberDataJson.ToString ("code");

			// When the server returns a non-empty code, the bind button and the collider on the
			// label's parent are disabled, so the code can't be changed or sent again.
			if (!string.IsNullOrEmpty (m_BindLeaderCodeLabel.text)) {
				m_BindLeaderButton.isEnabled = false;
				m_BindLeaderCodeLabel.transform.parent.gameObject.GetComponent<BoxCollider>().enabled=false;
			}
		}

		bool bMeMberEnableReward = memberDataJson.ToBoolean("enable_reward");
		m_MemberRewardArea.gameObject.SetActive (bMeMberEnableReward);
		if(bMeMberEnableReward){
			// -1 means the reply has no "reward_vip_limit" field; it is then used below as the
			// only case in which collecting is possible.
			int iRewardVipLimit = -1;
			if (memberDataJson.fields.ContainsKey("reward_vip_limit")) {
				iRewardVipLimit = memberDataJson.ToInt ("reward_vip_limit");
				m_RewardVipLimitLabel.text = string.Format(MultLang.GetText(Txt.RECOMMEND_REWARD_LIMIT), MultLang.GetText(MultLangSet.Comm,VIPInfoMono.GetVipLabel(iRewardVipLimit)));
			} else {
				m_RewardVipLimitLabel.text = MultLang.GetText(Txt.RECOMMEND_GET_REWARD_HINT);
			}

			// The button is enabled only when there is no VIP limit field, the code label is
			// non-empty and "collected" is false. The label is only refreshed while the bind area
			// is enabled, so otherwise it keeps its earlier text.
			if (iRewardVipLimit == -1 && !string.IsNullOrEmpty(m_BindLeaderCodeLabel.text)) {
				if (memberDataJson.ToBoolean ("collected")) {
					m_MemberRewardButton.isEnabled = false;
					m_MemberRewardButton.gameObject.GetComponentInChildren<UILabel> (true).text = MultLang.GetText (Txt.ALREADY_COLLECTED);
				} else {
					m_MemberRewardButton.isEnabled = true;
					m_MemberRewardButton.gameObject.GetComponentInChildren<UILabel> (true).text = MultLang.GetText(Txt.LOBBY_COLLECT);
				}
			} else {
				m_MemberRewardButton.gameObject.GetComponentInChildren<UILabel> (true).text = MultLang.GetText(Txt.RECOMMEND_INCOMPLETE);
				m_MemberRewardButton.isEnabled = false;


			}
		}

	}
	#endregion



	#region

	#region 輸入推薦碼

	/// <summary>
	/// First step of binding: fetches the leader's profile so the player can confirm it before
	/// BindLeader is sent.
	/// </summary>
	private void GetLeaderUserInfo(string strLeaderCode)
	{
		JSON sendJsonData = new JSON ();
		sendJsonData ["code"] = strLeaderCode;
		m_NetCnct.SendCmd (CMD.GET_LEADER_USER_INFO, sendJsonData, GetLeaderUserInfoCallback);
	}


	private void GetLeaderUserInfoCallback(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, Ark.ArkConnModule connModule, JSON extraLocalData)
	{
		bool bError = CheckAndShowError (status, arkData, sn, connModule, extraLocalData, CMD.GET_LEADER_USER_INFO);
		if (!bError) {
			JSON receiveData = arkData.ToJSON ("data");
			if (receiveData.fields.Count > 0) {
				JSON LeaderData = receiveData.ToJSON ("leader_user_info");
				m_WantBindInfoMsg.gameObject.SetActive (true);
				m_WantBindIDLabel.text = "ID:" + LeaderData.ToString ("user_id");
				m_WantBindNicknameLabel.text = LeaderData.ToString ("nickname");
				JSON thirdPartyInfo = LeaderData.ToJSON("third_party_info");
				// The picture is only set when third-party info is present; otherwise the picture
				// widget keeps the state it already had.
				if (thirdPartyInfo != null) {
					string second_party_id = thirdPartyInfo.ToString("id");
					string typeStr = thirdPartyInfo.ToString("type");
					string thirdPartpPicUrlStr = thirdPartyInfo.ToString("pic_url");

					UserFBPic.ThirdPartyPicInfo thirdPartyPicInfo = new UserFBPic.ThirdPartyPicInfo(second_party_id, thirdPartpPicUrlStr, typeStr);

					m_WantBindUserPic.SetUserPic(thirdPartyPicInfo, true, false);
				}
			}


		}
	}

	public void ClickBindLeader()
	{
		// Reads the code from the bind label; an empty label sends nothing.
		if (!string.IsNullOrEmpty (m_BindLeaderCodeLabel.text)) {
				GetLeaderUserInfo (m_BindLeaderCodeLabel.text);
		} else {
			// no input
		}
	}

	public void ClickBindLeaderOK()
	{
		// Second step, normally reached from the confirmation shown by GetLeaderUserInfoCallback;
		// it sends the same label text.
		if (!string.IsNullOrEmpty (m_BindLeaderCodeLabel.text)) {
			BindLeader (m_BindLeaderCodeLabel.text);
		} else {
			// no input
		}
	}

	public void ClickCancelBindLeader()
	{
		// Clears the confirmation fields and puts the default picture back, so the next lookup
		// starts from a blank state.
		m_WantBindInfoMsg.gameObject.SetActive (false);
		m_WantBindIDLabel.text = string.Empty;
		m_WantBindNicknameLabel.text = string.Empty;
		m_WantBindUserPic.SetDefaultPictureVisible(true);
		m_WantBindUserPic.SetUserPictureVisible(false);
	}


	private void BindLeader(string strBindLeaderCode)
	{
		JSON sendJsonData = new JSON ();
		sendJsonData ["code"] = strBindLeaderCode;
		m_NetCnct.SendCmd (CMD.BIND_LEADER, sendJsonData, BindLeaderCallback);
	}

	private void BindLeaderCallback(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, Ark.ArkConnModule connModule, JSON extraLocalData)
	{
		// The confirmation is closed before the error check, so it closes whether or not the bind
		// succeeded.
		m_WantBindInfoMsg.gameObject.SetActive (false);

		bool bError = CheckAndShowError (status, arkData, sn, connModule, extraLocalData, CMD.BIND_LEADER);

        if (!bError) {
			JSON receiveData = arkData.ToJSON ("data");

			// The areas are not repositioned here, so they keep the positions from the last info
			// fetch.
			if (receiveData.fields.Count == 0) {
				m_MemberBindArea.gameObject.SetActive (false);
				m_MemberRewardArea.gameObject.SetActive (false);
				return;
			}

			//member
			JSON MemberData = receiveData.ToJSON("member_data");
			if (MemberData.fields.Count != 0) {

				SetupMemberAreaData (MemberData);
			} else {
				//if JSON error
				m_MemberBindArea.gameObject.SetActive (false);
				m_MemberRewardArea.gameObject.SetActive (false);
			}

		}
	}

	#endregion 輸入推薦碼



	#region 領取推薦獎勵

	public void ClickCollectMemberReward()
	{
		// Loading stays on until CollectMemberRewardCallback turns it off.
		ShowLoading (true);
		CollectMemberReward ();
	}

	private void CollectMemberReward()
	{
		m_BindRewardUserInfoJson = null;
		m_NetCnct.SendCmd (CMD.COLLECT_MEMBER_REWARD, null, CollectMemberRewardCallback);
	}

	private void CollectMemberRewardCallback(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, Ark.ArkConnModule connModule, JSON extraLocalData)
	{
		// The button is marked as collected before the error check, so it stays disabled even
		// after a failed reply until SetupMemberAreaData runs again.
		m_MemberRewardButton.isEnabled = false;
		m_MemberRewardButton.gameObject.GetComponentInChildren<UILabel> (true).text = MultLang.GetText (Txt.ALREADY_COLLECTED);

		bool bError = CheckAndShowError (status, arkData, sn, connModule, extraLocalData, CMD.COLLECT_MEMBER_REWARD);
		ShowLoading (false);
		if (!bError) {
			JSON receiveData = arkData.ToJSON ("data");
			if (receiveData == null || receiveData.fields.Count == 0) {
				return;
			}

			JSON recceiveReward = receiveData.ToJSON ("reward");
			m_BindRewardUserInfoJson = receiveData.ToJSON ("user_info");
			// The cached coin and gem totals are overwritten only for the keys the reply contains.
			if (m_BindRewardUserInfoJson.fields.ContainsKey ("coin")) {
				UserData.Instance.m_dCoinNum = m_BindRewardUserInfoJson.ToDouble ("coin");
			}

			if (m_BindRewardUserInfoJson.fields.ContainsKey ("gem")) {
				UserData.Instance.m_dGemNum = m_BindRewardUserInfoJson.ToDouble ("gem");
			}


			string RewardTypeStr = recceiveReward.ToString ("type");

			// Sprite index 0 is used for "coin" and 1 for "gem"; any other type hides the sprite
			// object.
			if (RewardTypeStr == "coin") {
				m_BindRewardSprite.ChangeSprite (0);
			} else if (RewardTypeStr == "gem") {
				m_BindRewardSprite.ChangeSprite (1);
			} else {
				m_BindRewardSprite.gameObject.SetActive (false);
			}

		

			double dRewardValue = recceiveReward.ToDouble ("value");
			// "N0" adds group separators and drops decimals, for example 12345.6 becomes "12,346"
			// under a culture that uses commas.
			m_BindRewardValue.text = dRewardValue.ToString ("N0");


			ShowLoading (false);
			m_BindRewardPanel.gameObject.SetActive (true);
			m_BindRewardAnimator.gameObject.SetActive (true);
			// After 4 seconds ShowBindRewardMsg swaps the animator for the message. The method is
			// called by its name as a string, so renaming it breaks this call without a compile
			// error.
			Invoke ("ShowBindRewardMsg", 4f);


		}
	}

	private void ShowBindRewardMsg()
	{
		// Reopens the panel in case it was closed during the 4-second wait.
		if (!m_BindRewardPanel.gameObject.activeSelf) {
			m_BindRewardPanel.gameObject.SetActive (true);
		}

		m_BindRewardAnimator.gameObject.SetActive (false);
		m_BindRewardMsg.gameObject.SetActive (true);

	}

	public void CloseRewardMsg()
	{
		m_BindRewardMsg.gameObject.SetActive (false);
		m_BindRewardPanel.gameObject.SetActive (false);

        // Only the coin total is pushed to the top bar here; a gem total updated in UserData is
        // not shown here.
        TopBarManager.MonoRef.UpdateCoin(UserData.Instance.m_dCoinNum, true);


	}
	#endregion 領取推薦獎勵



	#region 詳情內容
	public void ClickQueryLeaderRewardList()
	{
		// Ignores clicks while the list is already open; loading is cleared in the callback.
		if (!m_LeaderRewardMsg.gameObject.activeSelf) {
			ShowLoading (true);
			GetLeaderRewardList ();
		}
	}

	private void GetLeaderRewardList()
	{
		m_NetCnct.SendCmd (CMD.GET_LEADER_REWARD_LIST, null, GetLeaderRewardListCallback);
	}

	private void GetLeaderRewardListCallback(string arkType, ArkClient.ResultStatus status, JSON arkData, string sn, Ark.ArkConnModule connModule, JSON extraLocalData)
	{
		// Loading is hidden before the error check, so it is cleared on failure too.
		ShowLoading (false);

		bool bError = CheckAndShowError (status, arkData, sn, connModule, extraLocalData, CMD.GET_LEADER_REWARD_LIST);
		if (!bError) {
			JSON receiveData = arkData.ToJSON ("data");

			if (receiveData == null || receiveData.fields.Count == 0) {
				return;
			} else {

				m_LeaderRewardMsg.gameObject.SetActive (true);
				m_LeaderRewardMsg.GetComponent<LeaderRewardListMsg> ().SetData (receiveData);
			}
		}
		else{
			// On error the list stays closed, while empty data just returns and leaves the panel
			// as it was.
			m_LeaderRewardMsg.gameObject.SetActive (false);
		}

	}

	public void ClickCloseLeaderRewardMsg()
	{
		if (m_LeaderRewardMsg.gameObject.activeSelf) {
			m_LeaderRewardMsg.gameObject.SetActive (false);
			// Fetches the info again after closing the list, so the leader area and the red point
			// reflect any change.
			GetRemommendInfo ();
		}
	}
	#endregion 詳情內容



	public void ClickCopyLeaderCode(string strLeaderCode)
	{
		// An empty code is ignored; otherwise the code is copied and a success text is passed
		// along.
		if (!string.IsNullOrEmpty (strLeaderCode)) {
			AndroidStub.MonoRef.CopyToClipboard (strLeaderCode, MultLang.GetText(Txt.RECOMMEND_COPY_SUCCESS));
		}
	}

	/// <summary>
	/// Returns true on any error. A network failure shows a popup carrying the numeric status and
	/// the command, and other errors are checked and reported by NetCnct from the reply.
	/// </summary>
	private bool CheckAndShowError(ArkClient.ResultStatus status, JSON arkData, string sn,  Ark.ArkConnModule connModule, JSON extraLocalData, CMD CmdName)
	{
		if (status != ArkClient.ResultStatus.Success) {
			// error type network
			PopUpMessageCtrl.ShowErrorMessage (PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE, new ErrorInfo (ErrorType.CMD_NET_ERROR, (int)status, connModule, CmdName), true);
			return true;
		}

		bool bError = m_NetCnct.IsStatusErrorAndShowErrorMsg (arkData, connModule, extraLocalData, ErrorType.CMD_ERROR);
		return bError;
	}

	public void ShowMoreInfoWeb()
	{
		// The link is chosen by the current language; with no link, only an error is logged and no
		// popup opens.
		string strUrl = ArgsCtrl.Instance.GetAboutMembershipUrl(LanguageCtrl.Instance._LanguageType.ToString());

		if (string.IsNullOrEmpty (strUrl)) {
			Debug.LogError ("webview no url");
		} else {
			GameObject go = PopUpMessageCtrl.ShowToolPanelPopUpMessage (PopUpMessageCtrl.ToolPanelType.NEWS_MESSAGE, null, true);
			go.GetComponentInChildren<NewsWeb> ().OpenWebView (strUrl, false, NewsWeb.NEWS_WEB_STYLE.BIG_WINDOW);
		}
	}


	#endregion



}
