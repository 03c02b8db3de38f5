/*
 * Popup where the player enters a friend code and sends it as a friend request; it also shows how
 * many friend slots are used out of the maximum.
 */
using UnityEngine;
using Ark;

public class InviteFriendMessageWindow : PopUpMessageBase
{
	public UILabel m_FriendCodeInputLabel;
	public UILabel m_FriendSpace;

    private InviteFriendMessageCtrl m_Ctrl = InviteFriendMessageCtrl.Instance;

	// Use this for initialization
	void Start()
	{
		// Opening steps: order the panels, block the screen behind, play the opening sound and
		// fill the labels. Then the lobby bar is held static until OnDisable releases it.
		SortPanelDepth();

		ShowBlackScreenBlock(true);

		StartSound();

		InitUI();

		EfficacyControler.SetLobbyBarPanelStatic(true);
	}

	public void InitUI()
	{
		UserData _UserData = UserData.Instance;

		// Shows used slots over maximum slots; e.g. 12 and 50 give "12  /  50".
		m_FriendSpace.text = _UserData.m_iFriendSpaceCount + "  /  " + _UserData.m_iMaxFriendSpace;
    }

	public void ClickInviteRewardButton()
	{
		Debug.Log(" == ClickInviteRewardButton ==", Debug.PrintLevel.all);

		string _sFriendCode = m_FriendCodeInputLabel.text;
	}

    public void SendFriendCode()
    {
        string _sFriendCode = m_FriendCodeInputLabel.text;

		// The label text goes out as typed, with no trimming or check here.
		m_Ctrl.SendAddFriend(_sFriendCode);

    }

	public void AddFriendtCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
    {
    }

    private void OnEnable()
    {
        // Subscribed on enable and removed on disable, so the static event holds no reference to
        // an inactive window.
        CouponShareMessageCtrl.s_GetCouponListCallback += AddFriendtCallback;
    }

    private void OnDisable()
    {
        EfficacyControler.SetLobbyBarPanelStatic(false);

        CouponShareMessageCtrl.s_GetCouponListCallback -= AddFriendtCallback;
    }
}
