/*
 * Opens the lobby tutorial info popup when the info button is clicked.
 */
using UnityEngine;

public class FH_LobbyTutorialInfoBtn : MonoBehaviour {

	public void ClickInfoBtn()
	{
		GameObject objBoard = PopUpMessageCtrl.ShowMessage (PopUpMessageCtrl.SocialPanelMessageType.FH_LOBBY_TUTORIAL_INFO_PAGE);
	}
}
