using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the results of finished league rounds (from LGCtrl's round-state replies, "result_list")
/// until a lobby or machine has opened, then shows each in the league award window (entries with
/// "rank_name" show the point-rank variant). Lives on the LGCtrl object.
/// </summary>
public class LGResultHandler : MonoBehaviour
{
    public static LGResultHandler s_monoRef = null;

    private readonly Queue<JSON> m_PendingResults = new Queue<JSON>();

    void Awake()
    {
        s_monoRef = this;
    }

    void OnDestroy()
    {
        if (s_monoRef == this)
        {
            s_monoRef = null;
        }
    }

    public void AddResult(JSON _result)
    {
        if (_result != null)
        {
            m_PendingResults.Enqueue(_result);
        }
    }

    /// <summary>A lobby or machine is up: the pending results are shown now.</summary>
    public void SetToShowResult()
    {
        while (m_PendingResults.Count > 0)
        {
            PopUpMessageCtrl.ShowLeagueResultMessage(PopUpMessageCtrl.SocialPanelMessageType.LEAGUE_POINT_LEADER_AWARD_MESSAGE, m_PendingResults.Dequeue());
        }
    }
}
