/*
 * Fish-hunter finish popup that closes itself while a lobby is already showing and otherwise plays
 * the notify sound; its lobby button goes through FHPKTourCtrl.
 */
using UnityEngine;

namespace PKTournament
{
	public class FHPKTourPopUpHUDFinishItem : HUDBase
	{
		[SerializeField] private AudioCtrlManager m_AudioCtrlManager;

        public override void ReceiveHUDMsg(JSON _HUDMsg)
        {
	        // Three state combinations count as already in a lobby: the fish-hunter PK lobby
	        // itself, a machine over a PK or arena lobby, or fish hunter over its PK lobby.
	        if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER_PK_TOURNAMENT_LOBBY ||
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
			// Does nothing when no FHPKTourCtrl instance exists.
			if (FHPKTourCtrl.Instance != null)
			{
				FHPKTourCtrl.Instance.ToPKLobby();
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
