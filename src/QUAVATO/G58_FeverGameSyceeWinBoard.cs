/*
 * Shows the multiplier on every label and the win amount, then fades out and hides on request. The
 * finish handler is added for each fade and removes itself when it runs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
	//Sycee中獎金額顯示
	public class G58_FeverGameSyceeWinBoard : MonoBehaviour
    {
		#region Inspector
		[SerializeField] private UILabel[] m_OddsMultipliterLabelAry;
		[SerializeField] private UILabel m_WinNumberLabel;
		[SerializeField] private UIWidget m_SyceeWinBoardUIWidge;
		[SerializeField] private TweenAlpha m_SyceeWinBoardTA;
		[SerializeField] private Animator m_SyceeWinBoardAnimator;
		#endregion
		
		public void Appear(int _iOddsMultipliter, double _dWinNumber)
        {
			m_SyceeWinBoardAnimator.enabled = true;
			this.gameObject.SetActive(true);
			for(int i = 0; i < m_OddsMultipliterLabelAry.Length; i++)
            {
				m_OddsMultipliterLabelAry[i].text = "X" + _iOddsMultipliter.ToString();
			}
			// "N0" rounds and adds group separators, e.g. 12345.6 shows "12,346" in a culture that
			// uses commas.
			m_WinNumberLabel.text = _dWinNumber.ToString("N0");
			m_SyceeWinBoardUIWidge.alpha = 1.0f;
		}

		public void DisAppear()
        {
			m_SyceeWinBoardAnimator.enabled = false;
			SlotBaseFunc.PlayTweenAlpha(m_SyceeWinBoardTA, 1.0f, 0f, 0.5f);
			EventDelegate.Add(m_SyceeWinBoardTA.onFinished, SyceeWinBoardTAFinish);
		}
		private void SyceeWinBoardTAFinish()
        {
			// Removing the handler stops later fades from running it again or stacking copies.
			EventDelegate.Remove(m_SyceeWinBoardTA.onFinished, SyceeWinBoardTAFinish);
			this.gameObject.SetActive(false);
		}

		public float GetTweenAlphaDurationTime()
        {
			return m_SyceeWinBoardTA.duration;
		}
	}
}
