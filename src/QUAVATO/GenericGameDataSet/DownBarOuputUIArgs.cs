/*
 * Output arguments for the down bar: free-game counts, auto-play count, win animation range and
 * time, and bet settings; WinNumAnimeStart defaults to -1.
 */
namespace QUAVATO.GenericGameDataSet
{
    public class DownBarOuputUIArgs : OutputUIArgs
    {
        public int CurrentFreeTime;
        public int TotalFreeTime;
        public int AutoPlayTime;
        public double WinNumAnimeStart = -1;
        public double WinNumAnimeTarget;
        public float WinAnimeTime;
        public double TotalBet;
        public double LineBet;
        public int Line;
    }
}
