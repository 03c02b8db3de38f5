/*
 * Holds one tournament ranking row. Init resets every field to its empty value except Is_self,
 * which keeps its previous value.
 */
using UnityEngine;

namespace JallaNia
{
    public class TournamentPlayerData
    {
        public string id;

        public string nickname = string.Empty;

        public string country;

        public string FBID = string.Empty;

        public int Rank;

        public double Score;

        public int VipLevel;

        public bool Is_self;

        public void Init()
        {
            // id and country become null, while nickname and FBID become empty strings.
            id = null;
            country = null;
            nickname = string.Empty;
            FBID = string.Empty;
            Rank = 0;
            Score = 0;
            VipLevel = 0;
        }
    }

}
