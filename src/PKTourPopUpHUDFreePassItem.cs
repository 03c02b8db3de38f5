/*
 * Free-pass popup that closes at once while a PK tournament or arena lobby is showing. Otherwise
 * it shows either a dated free-pass panel or the plain one, then plays the notify sound.
 */
using UnityEngine;
using System;

public class PKTourPopUpHUDFreePassItem : HUDBase
{
	public GameObject m_LeftTimeGetFreePassObj;
	public UILabel[] m_LeftTimeLabel;

	public GameObject m_NormalGetFreePassObj;
	
	[SerializeField] private AudioCtrlManager m_AudioCtrlManager;
	
	public override void ReceiveHUDMsg(JSON _HUDMsg)
    {
	    if (DragonCtrl.State == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY ||
	        (DragonCtrl.State == DragonCtrl.DragonState.MACHINE &&
	         (DragonCtrl.MachineState == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY ||
	          DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY)))
	    {
		    this.CloseHUD();
		    return;
	    }
	    
	    
	    if (_HUDMsg.ToDouble("pkpass_final_date") > 0)
	    {
		    m_LeftTimeGetFreePassObj.SetActive(true);
			m_NormalGetFreePassObj.SetActive(false);

			// pkpass_final_date is read as seconds since the Unix epoch; for example 86400 gives
			// Jan 2, 1970.
			DateTime FinalDate = new DateTime(1970, 1, 1, 0, 0, 0, 0);
			FinalDate = FinalDate.AddSeconds(_HUDMsg.ToDouble("pkpass_final_date"));
			
			// The label for the current language holds the format template, and the date is
			// substituted into that label's own text.
			m_LeftTimeLabel[(int)MultLang.NowLangType].text = string.Format(m_LeftTimeLabel[(int)MultLang.NowLangType].text,
				FinalDate.ToString("MMM d, yyyy"));
		}
		else
		{
			m_LeftTimeGetFreePassObj.SetActive(false);
			m_NormalGetFreePassObj.SetActive(true);
	    }

        PlayNotifySound();
    }

    public void PlayNotifySound()
	{
		m_AudioCtrlManager.PlaySound("HUDShowSound", true, false);
	}
	
	public void GoToPKLobby()
	{
		LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.PKTournament, true, string.Empty);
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
