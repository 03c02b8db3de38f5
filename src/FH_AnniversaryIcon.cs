/*
 * Shows a countdown icon for a deadline given in seconds. SetLeftTime turns the seconds into an
 * absolute time, and each frame Update recomputes what is left, relabels the icon and hides it
 * once under a minute remains. Because Unity runs Update only on active objects, the countdown
 * stops once the icon is hidden.
 */
using System;
using UnityEngine;

public class FH_AnniversaryIcon : MonoBehaviour
{
	public bool IsShowing
	{
		get { return gameObject.activeSelf; }
	}
	public UILabel m_LeftTimeLabel;
	private double m_dLeftTime;
	private DateTime m_DateTime;

	private void Awake()
	{
		ActiveIcon(false);
	}

	private void Start()
	{

	}

	private void Update()
	{
		//不足1分鐘隱藏icon
		TimeSpan spendTime = m_DateTime.Subtract(DateTime.Now);
		// Below 60 seconds, including any time past the deadline, the icon hides itself; for
		// example SetLeftTime(0) shows it for one frame at most.
		if (spendTime.TotalSeconds >= 60)
			SetLeftTimeLabel(spendTime);
		else
			ActiveIcon(false);
	}

	/// <summary>
	/// From two days up the label shows whole days rounded by "N0", so 2.6 days reads "3 days";
	/// below that it shows hours and minutes.
	/// </summary>
	private void SetLeftTimeLabel(TimeSpan timeSpan)
	{
		//2天以上顯示幾天
		if (timeSpan.TotalDays >= 2)
			m_LeftTimeLabel.text = timeSpan.TotalDays.ToString("N0") + " days";
		else
			m_LeftTimeLabel.text = BaseFunc.getTimeString_hm(timeSpan.TotalSeconds);
	}

	public void SetLeftTime(double leftTime)
	{
		if (leftTime < 0)
		{
			ActiveIcon(false);
		}
		else
		{
			ActiveIcon(true);
			// Stored as a wall-clock deadline, so the remaining time stays correct however often
			// Update runs.
			m_DateTime = DateTime.Now.AddSeconds(leftTime);
		}
	}

	public void ActiveIcon(bool active)
	{
		if (gameObject.activeSelf != active)
			gameObject.SetActive(active);
	}

	public void ShowAnniversaryBoard()
	{
	}
}
