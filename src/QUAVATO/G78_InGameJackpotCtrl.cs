namespace QUAVATO
{
    /// <summary>G78's in-game jackpot pools, counted and paid as InGameJackpotPoolsCtrl does.</summary>
    public class G78_InGameJackpotCtrl : InGameJackpotPoolsCtrl
    {
    }
}
