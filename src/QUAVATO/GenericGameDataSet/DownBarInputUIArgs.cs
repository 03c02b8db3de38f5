/*
 * Input arguments from the down bar: auto-play count, total bet and line bet.
 */
namespace QUAVATO.GenericGameDataSet
{
    public class DownBarInputUIArgs : InputUIArgs
    {
        public int AutoPlayTime;
        public double TotalBet;
        public double LineBet;
    }
}
