/*
 * A free-pass tip panel. A close that does not come from a click takes effect only after the panel
 * has been open over three seconds, and it saves the show-tip flag as 0. ActiveStepTip restarts
 * the timer when the panel is reopened. Panels whose m_iStep is one past a NEXT_GET step fill
 * their label with dFinalDate in Start.
 */
using UnityEngine;
using System;

namespace PKTournament
{
	public class PKTutorialStepFreePassTip : PKTutorialStep
	{
		private Timer m_CloseTimer ;
		public MultLangBehaviour m_MultLangBehaviour;
		public int m_iStep;

		public override void Start()
		{
			m_CloseTimer = new Timer();
			m_CloseTimer.Reset();

			ShowMultLang();
			base.Start();

		}

		public void ActiveStepTip()
		{
			if (m_CloseTimer == null)
				m_CloseTimer = new Timer();
			m_CloseTimer.Reset();
			this.gameObject.SetActive(true);
		}

		override public void CloseTutorial()
		{
			if(!PKTutorialCtrl.Instance.isClickShow)//非點選關閉按鈕或者獎券按鈕 關閉
			{
				// A close attempted before three seconds is ignored, and the panel stays open.
				if(m_CloseTimer.IsAbove(3f))
				{
					base.CloseTutorial();
					Local.SetInt(SaveType.PK_FREE_PASS_SHOW_TIP,0);
				}

			}
			else
			{
				base.CloseTutorial();
			}
		}

		public void OnClickBuyButton()
		{
			if (TopBarMainRoot.MonoRef != null)
			{
				TopBarMainRoot.MonoRef.ClickCoinButton(false, "coin");

			}
			// Goes through the overridden close, so the three-second rule applies unless
			// isClickShow is set.
			this.CloseTutorial();
		}

		void ShowMultLang(){
			if(m_iStep == (int)PK_TUTORIAL_STEP.PK_FREE_PASS_NEXT_GET_STEP1 + 1 ||
				m_iStep == (int)PK_TUTORIAL_STEP.PK_FREE_PASS_NEXT_GET_STEP2 + 1 ||
				m_iStep == (int)PK_TUTORIAL_STEP.PK_FREE_PASS_NEXT_GET_STEP3 + 1)
			{
				if(m_MultLangBehaviour != null && PKTutorialCtrl.Instance != null)
				{
					// dFinalDate counts seconds from the Unix epoch and is shown as month, day and
					// year.
					DateTime ugs = new DateTime(1970, 1, 1, 0, 0, 0, 0);
					ugs = ugs.AddSeconds(PKTutorialCtrl.Instance.dFinalDate);

					m_MultLangBehaviour.SetLabelStringFormat("pkpass_final_date", new string[] {ugs.ToString("MMM d, yyyy") } );
				}
			}



		}


	}
}
