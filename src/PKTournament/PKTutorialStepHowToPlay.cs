/*
 * How-to-play panel with a "don't show again" checkbox. ToggleNotDisplay flips the box and
 * m_bIsShowNextTime in opposite directions. Closing copies that flag into m_ret_data as
 * IsShowNextTime.
 */
using UnityEngine;

namespace PKTournament
{
	public class PKTutorialStepHowToPlay : PKTutorialStep
	{
		public GameObject m_CheckBoxGO;
		bool m_bIsShowNextTime = false;
		public MultLangBehaviour m_NextGetFreeTicketTime;

		public override void Start ()
		{
			m_CheckBoxGO.SetActive(false);
			m_bIsShowNextTime = true;

			// An hour value of zero shows a dash instead of a number.
			if(ArgsCtrl.Instance.m_iFreePassNextTime_Hour != 0)
			{
				m_NextGetFreeTicketTime.SetLabelStringFormat("next_get_time",new string[]{ArgsCtrl.Instance.m_iFreePassNextTime_Hour.ToString()});
			}
			else
			{
				m_NextGetFreeTicketTime.SetLabelStringFormat("next_get_time",new string[]{"-"});
			}
				
			base.Start ();

		}

		public void ToggleNotDisplay()
		{
			if(m_CheckBoxGO.activeSelf)
			{
				m_CheckBoxGO.SetActive(false);
				m_bIsShowNextTime = true;
			}
		 else
			{
				m_CheckBoxGO.SetActive(true);
				m_bIsShowNextTime = false;
			}
		}
		
		override public void CloseTutorial()
		{
			// This must come before base.CloseTutorial, which sends m_ret_data to the controller.
			m_ret_data["IsShowNextTime"] = m_bIsShowNextTime;
			base.CloseTutorial();
		}

	
	}
}
