namespace QUAVATO
{
    /// <summary>G113 plays its hack-and-fall game with G91's ComboBoardCtrl.</summary>
    public class G113_ComboBoardCtrl : G91_ComboBoardCtrl
    {
    }
}
