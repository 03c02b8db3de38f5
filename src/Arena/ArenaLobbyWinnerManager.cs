using System.Collections.Generic;
using UnityEngine;

namespace Arena
{
    /// <summary>
    /// The champions board of the arena lobby: fills its boxes, in order, with the champions of the
    /// last champion-list reply (data.center_champion_data: month key → players); boxes left over are
    /// reset.
    /// </summary>
    public class ArenaLobbyWinnerManager : MonoBehaviour
    {
        [SerializeField] private ArenaWinnerPlayerBox[] m_WinnerBoxes = new ArenaWinnerPlayerBox[0];

        public void UpdateData()
        {
            List<LeaderBoardPlayerData> winners = new List<LeaderBoardPlayerData>();
            JSON data = ArenaCtrl.s_monoRef != null ? ArenaCtrl.s_monoRef.m_ChampionListJson : null;
            JSON centers = data != null ? data.ToJSON("center_champion_data") : null;
            if (centers != null)
            {
                foreach (string key in centers.fields.Keys)
                {
                    JSON[] players = centers.ToArray<JSON>(key);
                    for (int i = 0; players != null && i < players.Length; i++)
                    {
                        winners.Add(new LeaderBoardPlayerData(players[i]));
                    }
                }
            }
            for (int i = 0; i < m_WinnerBoxes.Length; i++)
            {
                if (i < winners.Count)
                {
                    m_WinnerBoxes[i].gameObject.SetActive(true);
                    m_WinnerBoxes[i].UpdateUI(winners[i]);
                }
                else
                {
                    m_WinnerBoxes[i].Reset();
                }
            }
        }
    }
}
