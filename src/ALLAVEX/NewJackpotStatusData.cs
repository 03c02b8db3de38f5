/*
 * One parsed jackpot status: the pool, game IDs, minimum bet and the latest winner.
 */
using UnityEngine;

namespace ALLAVEX
{
    public class NewJackpotStatusData
    {
        public string JackpotType;
        public int[] JackpotGameID;
        public double JackpotPool;
        public double JackpotBabyFound;
        public int JackpotMinbet;
        public JackpotWinnerData LastWinner;
    }
}
