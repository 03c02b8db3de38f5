/*
 * Drives one player's slot on the contest top bar. The slot starts in a waiting look and switches
 * to name, picture and flag when player data arrives; after that it shows a countdown and the
 * spins left. Running out of spins and running out of time both go through ShowDoneSpinning, which
 * sets isDoneSpinning. From then on SetLeftTime and SetLeftSpin return early, so the done view
 * stays, and time-up also calls the registered delegate.
 */
using System;
using UnityEngine;

namespace PKTournament
{
	public class PKTourContestTopBarGameState : MonoBehaviour
	{
		public CountDownTimer 						m_CountDownTimer;
		public PKTourContestTopBarSpinTimes			m_LeftSpinTimes;
		
		public GameObject 							m_DoneGO;
		public GameObject							m_WaitingGO;
		
		public GameObject 							m_CountryFlagGO;
		public UILabel								m_PlayerNameLabel;
		public UserFBPic 							m_PlayerFBPic;
		public UISprite								m_PlayerCountryFlag;
		
		private bool								isDoneSpinning;
		
		public TimesUpDelegate 						m_TimesUpDelegate;
		
		public delegate void TimesUpDelegate();
		
		public void Start()
		{
			m_LeftSpinTimes.gameObject.SetActive(false);
			m_CountDownTimer.gameObject.SetActive(false);
			m_DoneGO.SetActive(false);
			m_WaitingGO.SetActive(true);

			m_CountryFlagGO.SetActive(false);
			m_PlayerNameLabel.gameObject.SetActive(false);
			
			m_PlayerFBPic.gameObject.SetActive(true);
			m_PlayerCountryFlag.gameObject.SetActive(true);
		}
		
		public void SetPlayerData(string _name, string _thirdPartyID, ThirdPartyType _thirdPartyType, string _strThirdPartyURL, string _country, int _vip)
		{
			// Shows the default picture and hides the user picture before SetUserPic is asked for
			// the third-party one.
			m_PlayerFBPic.SetDefaultPictureVisible(true);
			m_PlayerFBPic.SetUserPictureVisible(false);
			
			m_PlayerNameLabel.gameObject.SetActive(true);

			m_CountryFlagGO.SetActive(true);
			m_WaitingGO.SetActive(false);

			m_PlayerNameLabel.text = _name;
			
			NobodyPic np = m_PlayerFBPic.GetComponent<NobodyPic>();
			if (np != null)
			{
				np.ChangePic(false);
			}
			
			m_PlayerFBPic.SetUserPic(_thirdPartyID, _thirdPartyType, _strThirdPartyURL, true, true, null);

            SetCountryFlag(_country);
		}
		
		public void SetLeftTime(int _leftTime)
		{
			if(isDoneSpinning) return;
			
			// Each call sets a new countdown time and starts counting again.
			ShowLeftTime();
			m_CountDownTimer.SetCountDownTime(_leftTime, ShowTimeUp);
			m_CountDownTimer.StartCounting();
		}
		
		public void SetLeftSpin(int _leftSpin)
		{
			if(isDoneSpinning) return;
			
			// ShowDoneSpinning is handed over as the zero callback, so reaching zero spins ends
			// the slot just as time-up does, but without calling the times-up delegate.
			m_LeftSpinTimes.SetLeftSpinTimes(_leftSpin, ShowDoneSpinning);
		}
		
		public bool IsDoneSpining()
		{
			return isDoneSpinning;
		}
		
		public void SetTimesUpDelegate(TimesUpDelegate _TimesUpDelegate)
		{
			m_TimesUpDelegate = _TimesUpDelegate;
		}
		
		public void ShowDoneSpinning()
		{
			m_LeftSpinTimes.gameObject.SetActive(false);
			m_CountDownTimer.gameObject.SetActive(false);
			m_DoneGO.SetActive(true);
			isDoneSpinning = true;
		}
		
		void ShowLeftTime()
		{
			m_LeftSpinTimes.gameObject.SetActive(true);
			m_CountDownTimer.gameObject.SetActive(true);
			m_DoneGO.SetActive(false);
		}
		
		void ShowTimeUp()
		{
			ShowDoneSpinning();
			
			// The delegate is optional; with none registered, only the done view is shown.
			if(m_TimesUpDelegate != null)
			{
				m_TimesUpDelegate();
			}
		}

		void SetCountryFlag(string _flagCode)
	    {
	        if (m_PlayerCountryFlag != null)
	        {
	            try
	            {
	                m_PlayerCountryFlag.spriteName = FlagCtrl.Instance.GetFlagFileNameBykey(_flagCode);
	                m_PlayerCountryFlag.gameObject.SetActive(true);
	            }
	            catch (Exception ex)
	            {
	                // A failing flag lookup is logged, and the flag keeps its previous sprite and
	                // visibility.
	                Debug.LogError(string.Format("SetCountryFlag Error : {0}",ex));
	            }
	        }
	    }

    }
}
