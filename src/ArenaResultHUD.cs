/*
 * HUD popup for a new arena result: when the message arrives it closes itself if the player is
 * already in the arena lobby and plays a notice sound otherwise. Clicking closes it with its exit
 * animation, and the see-result button loads the Arena scene through the Loading scene.
 */
using static HUDManager;

public class ArenaResultHUD : HUDBase
{

	public AudioCtrlManager m_AudioCtrlManager;

	public override void ReceiveHUDMsg(JSON _HUDMsg)
	{
		// Checks the lobby again when the message arrives, since the state may have changed after
		// ArenaHUDCtrl queued it.
		if(DragonCtrl.State == DragonCtrl.DragonState.ARENA_LOBBY) {
			CloseHUD();
		}else {
			m_AudioCtrlManager.PlaySound("PK_notice_result");
		}
	}

	public void OnClick()
	{
		PlayHUDExitToClose();
	}

	public void ClickSeeResultBtn()
	{
		LoadSceneManager.Instance.LoadScene(SceneState.Loading,SceneState.Arena,true,string.Empty);
	}
}
