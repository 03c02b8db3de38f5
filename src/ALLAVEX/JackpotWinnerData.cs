/*
 * One jackpot winner entry as parsed from a server reply; GetWinnerCallBack sets isLastWinner on
 * the first entry only.
 */
using UnityEngine;

namespace ALLAVEX
{
    public class JackpotWinnerData
    {
        public string UserID;
        public string UserName;
        public string Country;
        public int Vip;
        public int GameId;
        public string GameName;

        public string JpType; // N = Normal Jackpot , H = High Roller Jackpot;
        public double RewardAmount;

        public string FBID;

        public double Timestamp; // jackpot中獎時間

        public bool isLastWinner;
    }
}
