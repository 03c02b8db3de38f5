namespace ALLAVEX
{
    /// <summary>A reel of machine 42; G42_PrewinAnim, on the same object, watches it.</summary>
    public class G42_Wheel : WheelNew
    {
    }
}
