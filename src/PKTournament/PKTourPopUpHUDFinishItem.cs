/*
 * Finish popup that closes itself while a PK, arena or fish-hunter PK lobby is already showing and
 * otherwise plays the notify sound; its lobby button goes through PKTourCtrl.
 */
using UnityEngine;

namespace PKTournament
{
	public class PKTourPopUpHUDFinishItem : HUDBase
	{
		[SerializeField] private AudioCtrlManager m_AudioCtrlManager;

		public override void ReceiveHUDMsg(JSON _HUDMsg)
		{
			if (DragonCtrl.State == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY ||
				(DragonCtrl.State == DragonCtrl.DragonState.MACHINE &&
				(DragonCtrl.MachineState == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY ||
				DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY)) || 
				(DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER && DragonCtrl.MachineState == DragonCtrl.DragonState.FISH_HUNTER_PK_TOURNAMENT_LOBBY))
			{
				this.CloseHUD();
				return;
			}
			PlayNotifySound();
		}
		
		public void GoToPKLobby()
		{
			// Does nothing when no PKTourCtrl instance exists.
			if (PKTourCtrl.Instance != null)
			{
				PKTourCtrl.Instance.ToPKLobby();
			}
		}

		public void PlayNotifySound()
		{
			m_AudioCtrlManager.PlaySound("HUDShowSound", true, false);
		}

		public void OnClick()
		{
			PlayHUDExitToClose();
		}
		
		void Start()
		{
			this.gameObject.transform.localScale = Vector3.one;
		}
	}
}
