/*
 * Drives a search-for-players screen. The first ShowWindow shows a loading overlay and asks the
 * shared controller for random users. While this component is enabled, the controller's
 * OnGetRandomUser event hands the resulting list to CreatRandomFriendList, which builds one row
 * per user and then hides the overlay. Later ShowWindow calls only reactivate the root. The search
 * button opens a profile popup for a valid code and an error popup otherwise.
 */
using System.Collections.Generic;
using UnityEngine;

public class SearchPlayerMessageWindow : MonoBehaviour
{
	public GameObject m_UIRoot;

	public GameObject m_LoadingScreen;

	public UILabel m_FriendCodeInputLabel;

	public Transform m_ItemRoot;

	public SearchPlayerMessageItem m_ListItem;

	public UIGrid m_Grid;

	public UILabel m_FriendLimitLabel;

	private SearchPlayerMessageCtrl m_Ctrl = SearchPlayerMessageCtrl.Instance;

	private bool m_isShowBefore;

	public void ClickSearchButton()
	{
		string friendCode = this.m_FriendCodeInputLabel.text;
		// Any text whose length is not exactly 8, including empty text, shows the input-error
		// popup instead.
		if (friendCode != string.Empty && friendCode.Length == 8)
		{
			FriendData param = new FriendData
			{
				m_sFriendCode = friendCode
			};
			PopUpMessageCtrl.ShowSocialPanelMessage(PopUpMessageCtrl.SocialPanelMessageType.PROFILE_MESSAGE, param, true);
		}
		else
		{
			PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, MultLang.GetText(Txt.ADD_FRIEND_PAGE_INPUT_ERROR), null, null, false, true);
		}
	}

	private void InitLebal()
	{
		string limitText = MultLang.GetText(MultLangSet.Comm, Txt.FRIENDS_LIMIT);
		// Produces the localized prefix followed by current and maximum counts, for example prefix
		// + "12 / 50".
		string limitLabelText = limitText + this.m_Ctrl.iFriendsCount.ToString() + " / " + this.m_Ctrl.iMaxFriends.ToString();
		MultLang.SetLabel(this.m_FriendLimitLabel, limitLabelText);
	}

	/// <summary>
	/// Each call appends new rows under m_ItemRoot and does not remove rows already there.
	/// </summary>
	public void CreatRandomFriendList(List<FriendData> _FriendDataList)
	{
		this.InitLebal();
		for (int i = 0; i < _FriendDataList.Count; i++)
		{
			SearchPlayerMessageItem searchPlayerMessageItem = null;
			searchPlayerMessageItem = Object.Instantiate<SearchPlayerMessageItem>(this.m_ListItem);
			searchPlayerMessageItem.transform.parent = this.m_ItemRoot;
			// Setting transform.parent keeps the world scale, so the local scale is reset to 1 to
			// match the root's scale.
			searchPlayerMessageItem.transform.localScale = new Vector3(1f, 1f, 1f);
			searchPlayerMessageItem.Init(_FriendDataList[i]);
		}
		// Reposition runs once, after all rows exist, so the grid lays out the full list in one
		// pass.
		this.m_Grid.Reposition();
		this.SetLoadingScreen(false);
	}

	private void SetLoadingScreen(bool _isEnable)
	{
		this.m_LoadingScreen.SetActive(_isEnable);
	}

	public void ShowWindow()
	{
		// The random-user request is sent only on the first show, and later shows reuse the rows
		// already built.
		if (!this.m_isShowBefore)
		{
			this.SetLoadingScreen(true);
			this.m_Ctrl.SendGetRandomUser();
			this.m_isShowBefore = true;
			this.m_UIRoot.SetActive(true);
		}
		else
		{
			this.ReShowWindow();
		}
		LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.ENTER_SEARCH_PLAYER_SCREEN, string.Empty, string.Empty, false);
	}

	private void ReShowWindow()
	{
		this.m_UIRoot.SetActive(true);
	}

	public void DisableWindow()
	{
		this.m_UIRoot.SetActive(false);
	}

	private void OnEnable()
	{
		// The handler is attached on enable and removed on disable, so results that arrive while
		// the component is disabled do not build rows.
		SearchPlayerMessageCtrl.Instance.OnGetRandomUser += new SearchPlayerMessageCtrl.GetRandomUser(this.CreatRandomFriendList);
	}

	private void OnDisable()
	{
		LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.CLOSE_SEARCH_PLAYER_SCREEN, string.Empty, string.Empty, false);
		SearchPlayerMessageCtrl.Instance.OnGetRandomUser -= new SearchPlayerMessageCtrl.GetRandomUser(this.CreatRandomFriendList);
	}
}
