namespace QUAVATO
{
    /// <summary>G113 plays its hack-and-fall game with G91's FallingWheelCtrl.</summary>
    public class G113_FallingWheelCtrl : G91_FallingWheelCtrl
    {
    }
}
