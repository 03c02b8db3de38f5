using UnityEngine;
using System;

/// <summary>
/// Lobby button that opens the leaderboard popup and shows the round's time left as a radial fill.
/// </summary>
public class FH_LeaderBoardBtn : MonoBehaviour
{
    [Tooltip("The Parent gameobject to Reparent the popup leaderboard panel")]
    public GameObject m_Parent=null;

    /// <summary>
    /// for time out
    /// </summary>
    public UISprite m_FH_FillAmount;
    private double m_dTimeLeft;
    private double m_dTimeTotal;
    private DateTime m_dTimeDt;

    // Use this for initialization
    void Start () {
    
	}

    void Update()
    {
        // A zero time left or total means no round data yet, so no fill is computed and there is
        // no division by zero.
        if (m_dTimeLeft == 0 || m_dTimeTotal == 0)
        { 
            return;
        }
        if (m_dTimeLeft > 0)
        {
            // Time left is recomputed from the stored end time, so frame-rate drift never builds
            // up.
            TimeSpan ts = m_dTimeDt.Subtract(DateTime.Now);
            m_dTimeLeft = ts.TotalSeconds;
        }

        // Fill = left / total, e.g. 1800 of 3600 s gives 0.5; once left goes negative the fill
        // keeps that value.
        float dPercentage = (float)m_dTimeLeft / (float)m_dTimeTotal;
        if (m_FH_FillAmount != null)
        {
            m_FH_FillAmount.fillAmount = dPercentage;
        }
    }

    /// <summary>
    /// Sets the leader board time for start of countdown
    /// </summary>
    /// <param name="TimeLeft">Time left.</param>
    /// <param name="TimeTotal">Time total.</param>
    public void SetLeaderBoardTime(double TimeLeft, double TimeTotal)
    {
        m_dTimeLeft = TimeLeft;
        m_dTimeTotal = TimeTotal;
        // Stores the absolute end time; Update derives the remainder from it.
        m_dTimeDt = DateTime.Now.AddSeconds(m_dTimeLeft); // For Timer Passing

        float dPercentage = (float)m_dTimeLeft / (float)m_dTimeTotal;
        if (m_FH_FillAmount != null)
        {
            m_FH_FillAmount.fillAmount = dPercentage;
        }
    }

    /// <summary>
    /// Called when on button cick.
    /// open Popmessagebox in the parents.
    /// </summary>
    public void OnBtnCick()
    {
        GameObject Go = PopUpMessageCtrl.ShowFHLeaderBoardMessage(PopUpMessageCtrl.SocialPanelMessageType.FH_LEADERBOARD_MESSAGE);

        if (Go == null)
        {
			return;
        }

        // The popup is given this button so it can push fresh round times back to it.
        Go.GetComponent<FH_LeaderBoardControl>().m_FH_LeaderBoardBtn = this;
    }
}
