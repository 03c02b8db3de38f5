/*
 * Fills one numbered prize row of a result window and lets the player select it. StartSet records
 * the row number and owning window, plays a sound for the win tier, turns on highlight objects for
 * the higher tiers and writes the prize. SelectBtn uses the window's shared m_SelectCallBack
 * delegate: invoking it lets the previously selected row hide its frame and unsubscribe itself,
 * then this row subscribes, shows its frame and asks the card game controller to show its card.
 */
using UnityEngine;

namespace ScratchLottory
{
	public class CardResultWindowItem : MonoBehaviour
	{
		public GameObject m_BackgroundGobj;
		public GameObject m_SelectFrameGobj;
		public GameObject m_BigWinIconGobj;
		public UILabel m_PrizeLabel;
		public UILabel m_NoLabel;
		public MultLangBehaviour m_MultiNoLabel;

		private CardResultWindow m_ResultWindow;
		private int m_iMyNo = 1;

		public void StartSet(int iNo, double dPrize, CardResultWindow ResultWindow, WIN_TYPE eWinType)
		{
			m_iMyNo = iNo;
			m_ResultWindow = ResultWindow;
			// The row number gets a trailing dot, so 3 is shown as "3.".
			m_NoLabel.text = iNo.ToString() + ".";

			switch (eWinType)
			{
				case WIN_TYPE.NON:
					PlayNoWinMusicClip();
					break;
				case WIN_TYPE.NORMAL:
					PlayNormalWinMusicClip();
					break;
				case WIN_TYPE.MINOR:
					PlaySmallWinMusicClip();
					// MINOR, MAJOR and GRAND turn on the background. Only GRAND also shows the
					// big-win icon. NON and NORMAL leave both as they are.
					m_BackgroundGobj.SetActive(true);
					break;
				case WIN_TYPE.MAJOR:
					PlayBigWinMusicClip();
					m_BackgroundGobj.SetActive(true);
					break;
				case WIN_TYPE.GRAND:
					PlayBigWinMusicClip();
					m_BackgroundGobj.SetActive(true);
					m_BigWinIconGobj.SetActive(true);
					break;
				default:
					break;
			}

			// N0 rounds to a whole number with group separators, so 1234567.8 shows as 1,234,568
			// in a culture using commas.
			m_PrizeLabel.text = dPrize.ToString ("N0");
		}

		public void SelectBtn()
		{
			if (m_ResultWindow.SelectItem)
			{
				if (m_ResultWindow.m_SelectCallBack != null)
				{
					// This runs the earlier row's selectBtnCallBack, which removes itself and
					// hides its frame, so only the newly selected row keeps one.
					m_ResultWindow.m_SelectCallBack();
				}
				m_ResultWindow.m_SelectCallBack += selectBtnCallBack;
				m_SelectFrameGobj.SetActive(true);
				SLCardGameCtrl.MonoRef.ShowCardResult(m_iMyNo, true);
			}
		}

		public void selectBtnCallBack()
		{
			m_ResultWindow.m_SelectCallBack -= selectBtnCallBack;
			m_SelectFrameGobj.SetActive(false);
		}


		void PlayNoWinMusicClip()
		{
			SLCtrl.Instance.AudioManager.PlaySound((int)SLCtrl.MySLMusicKind.NO_WIN_AUDIO, true);
		}

		void PlayNormalWinMusicClip()
		{
			SLCtrl.Instance.AudioManager.PlaySound((int)SLCtrl.MySLMusicKind.REGULAR_WIN_AUDIO, true);
		}

		void PlayBigWinMusicClip()
		{
			SLCtrl.Instance.AudioManager.PlaySound((int)SLCtrl.MySLMusicKind.GRAND_WIN_AUDIO, true);
		}

		void PlaySmallWinMusicClip()
		{
			SLCtrl.Instance.AudioManager.PlaySound((int)SLCtrl.MySLMusicKind.MINOR_WIN_AUDIO, true);
		}


		void OnDestroy()
		{
			m_ResultWindow = null;
		}
	}
}
