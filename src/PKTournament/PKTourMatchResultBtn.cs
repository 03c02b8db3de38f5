/*
 * Drives a match result button that shows either a normal face or a countdown face.
 * ShowCountDownResultBtn sets the remaining time, colours the time and caption red or green, and
 * starts one countdown coroutine. The isCounting flag keeps later calls from starting a second
 * coroutine, so those calls only reset the time and state. When the count reaches zero, the
 * coroutine raises OnChangeStateEvent with a follow-up state chosen from the stored MatchState.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PKTournament
{
	public class PKTourMatchResultBtn : MonoBehaviour
	{
		public GameObject m_BtnNormalObj;
		public GameObject m_BtnCDObj;
		public GameObject m_CDResumeLabel;
		public GameObject m_CDResultLabel;
		public MultLangBehaviour m_MultLangBehaviour;
		/// <summary>
		/// Threshold in seconds, compared with a strict less-than: with 10, a remaining time of 9
		/// is red and 10 is green.
		/// </summary>
		public int m_iHintLessThanSec;

		private int m_iCurrentCountDownTime;
		private MatchState m_CurrentState;
		/// <summary>
		/// True while a CountDownTimer coroutine is expected to run. OnDisable resets it so that
		/// the next countdown call can start a fresh coroutine.
		/// </summary>
		private bool isCounting = false;

		public delegate void ChangeStateAction(MatchState _state, ResultState _resultState);
		public event ChangeStateAction OnChangeStateEvent;

		public void Awake()
		{
			m_BtnNormalObj.SetActive(false);
			m_BtnCDObj.SetActive(false);
			isCounting = false;
		}

		private void OnDisable()
		{
			isCounting = false;
		}


		public void ShowNormalResultBtn(string _showText, MatchState _state)
		{
			m_CurrentState = _state;
			m_BtnNormalObj.SetActive(true);
			m_BtnCDObj.SetActive(false);
		}

		/// <summary>
		/// A repeat call while counting overwrites only the time and state, and the running
		/// coroutine keeps the _prefixString it was started with.
		/// </summary>
		public void ShowCountDownResultBtn(string _showText,string _prefixString, int _countDownTime, MatchState _state, bool _isNewCreate = true)
		{
			m_CurrentState = _state;
			m_BtnNormalObj.SetActive(false);
			m_BtnCDObj.SetActive(true);

			m_iCurrentCountDownTime = _countDownTime;

			string strColor;
			if(m_iCurrentCountDownTime < m_iHintLessThanSec)
			{
				strColor = "[FF0000]";
			}
			else
			{
				strColor = "[00FF00]";
			}
			m_MultLangBehaviour.SetLabelString("m_BtnCDTimeText", (strColor + getTimeString(m_iCurrentCountDownTime)));

			// A prefix other than "LEFT" or "RETRY" leaves both caption objects and the caption
			// text as they were.
			if (_prefixString == "LEFT") {
				m_CDResumeLabel.SetActive(true);
				m_CDResultLabel.SetActive(false);

				m_MultLangBehaviour.SetLabelString("m_BtnCDLabelText", strColor + MultLang.GetText (MultLangSet.Comm, Txt.PK_HISTORY_LEFT_TXT));
			} else if (_prefixString == "RETRY") {
				m_CDResumeLabel.SetActive(false);
				m_CDResultLabel.SetActive(true);

				m_MultLangBehaviour.SetLabelString("m_BtnCDLabelText", strColor + MultLang.GetText (MultLangSet.Comm, Txt.PK_HISTORY_RETRY_TXT));
			}

			if (isCounting == false ) {
				StartCoroutine (CountDownTimer (_prefixString));
				isCounting = true;
			}
		}

		public void CloseAllBtn()
		{
			m_BtnNormalObj.SetActive(false);
			m_BtnCDObj.SetActive(false);
		}

		public void FinishBtn()
		{
			m_BtnNormalObj.SetActive(false);
			m_BtnCDObj.SetActive(false);
		}

		/// <summary>
		/// Each tick waits one second before decrementing, so a start of 3 shows 00:02, 00:01 and
		/// 00:00 over three seconds. A start of 0 or below skips the loop and ends after 0.1 s.
		/// </summary>
		IEnumerator CountDownTimer(string _prefixString)
		{
			while(m_iCurrentCountDownTime > 0)
			{
				yield return new WaitForSeconds(1);

				m_iCurrentCountDownTime -- ;

				string strColor;
				if(m_iCurrentCountDownTime < m_iHintLessThanSec)
				{
					strColor = "[FF0000]";
				}
				else
				{
					strColor = "[00FF00]";
				}
				m_MultLangBehaviour.SetLabelString("m_BtnCDTimeText", (strColor + getTimeString(m_iCurrentCountDownTime)));

				if (_prefixString == "LEFT") {
					m_CDResumeLabel.SetActive(true);
					m_CDResultLabel.SetActive(false);

					m_MultLangBehaviour.SetLabelString("m_BtnCDLabelText", strColor + MultLang.GetText (MultLangSet.Comm, Txt.PK_HISTORY_LEFT_TXT));
				} else if (_prefixString == "RETRY") {
					m_CDResumeLabel.SetActive(false);
					m_CDResultLabel.SetActive(true);

					m_MultLangBehaviour.SetLabelString("m_BtnCDLabelText", strColor + MultLang.GetText (MultLangSet.Comm, Txt.PK_HISTORY_RETRY_TXT));
				}
			}

			yield return new WaitForSeconds(0.1f);
			ChangeCountDownToNormalBtn();
		}

		private void ChangeCountDownToNormalBtn()
		{
			isCounting = false;
			// Only NotFinish and Retry raise the event; any other stored state ends the countdown
			// without notifying anyone.
			if(m_CurrentState == MatchState.NotFinish)
			{
				//Don't know the other player is exist.
				OnChangeStateEvent(MatchState.WaitingOpponent, ResultState.Pending);
			}
			else if (m_CurrentState == MatchState.Retry)
			{
				OnChangeStateEvent(MatchState.WaitConfirm, ResultState.Lose);
			}

		}

		/// <summary>
		/// Negative values are clamped to 0 and hours are dropped, so 3725 s gives 62 minutes,
		/// wrapped to 2, and the result is "02:05".
		/// </summary>
		string getTimeString(int iTime)
		{
			if(iTime < 0 )
				iTime = 0;

			int second = iTime % 60;
			int minute = iTime / 60 % 60;

			return string.Format("{0:00}:{1:00}", minute, second);
		}

	}
}
