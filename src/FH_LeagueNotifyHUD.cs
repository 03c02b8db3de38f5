/*
 * Shows a league notification popup built from server JSON. It plays a show sound and, for type 2,
 * shows the tip panel with the minutes left. For type 3 it shows the contest panel instead. It
 * writes the prize pool and refreshes the prize picture, and a click closes the HUD through the
 * base exit.
 */
using UnityEngine;

public class FH_LeagueNotifyHUD : HUDBase
{
	[SerializeField] UILabel 			m_PrizeLabel;
	[SerializeField] GameObject 		m_TipGobj;
	[SerializeField] GameObject 		m_ContestGobj;
	[SerializeField] MultLangBehaviour	m_LeftTimeMult;

	[SerializeField] AudioCtrlManager m_AudioCtrlManager;

	[SerializeField] SetPicMultLang		m_SetPrizePicMultLang;
	public override void ReceiveHUDMsg(JSON _HUDData)
	{
		if(m_AudioCtrlManager != null)
			m_AudioCtrlManager.PlaySound("HUDShowSound", true);

		if(_HUDData.fields.ContainsKey("type"))
		{
			if(_HUDData.ToInt ("type") == 2 && m_TipGobj != null && m_ContestGobj != null)
			{
				if(m_LeftTimeMult != null && _HUDData.fields.ContainsKey("left_time"))
				{
					// Integer division by 60 truncates, and any result of 0 or below becomes 1, so
					// 59 gives 1 and 150 gives 2.
					int start_time = _HUDData.ToInt("left_time");
					start_time = start_time / 60;
					if(start_time <= 0)
					{
						start_time = 1;
					}
					m_LeftTimeMult.SetLabelStringFormat("fh_hud_left_time",start_time.ToString ());
				}
				m_TipGobj.SetActive(true);
				m_ContestGobj.SetActive(false);
			}
			else if(_HUDData.ToInt ("type") == 3 && m_TipGobj != null && m_ContestGobj != null)
			{
				m_TipGobj.SetActive(false);
				m_ContestGobj.SetActive(true);
			}
			if(_HUDData.fields.ContainsKey("prize_pool") && m_PrizeLabel != null)
			{
				// N0 rounds to a whole number with group separators, e.g. 1234567.8 becomes
				// 1,234,568 in an en-US culture.
				m_PrizeLabel.text = _HUDData.ToDouble("prize_pool").ToString ("N0");
			}
		}

		if(m_SetPrizePicMultLang != null)
		{
			m_SetPrizePicMultLang.SetPic();
		}
	}

	public void OnClickHUD()
	{
		PlayHUDExitToClose ();
	}

}
