/*
 * Sends the player straight into the VIP room, then runs the board's close handler.
 */
using UnityEngine;

public class FH_AnniversaryBoard : MonoBehaviour
{
	public void CloseAnniversaryBoard()
	{
	}

	public void GotoVipRoom()
	{
		FishHunterLobbyMain.Instance.EnterRoomDirect(FishHunterRoomInfo.RoomType.vip);
		CloseAnniversaryBoard();
	}
}
