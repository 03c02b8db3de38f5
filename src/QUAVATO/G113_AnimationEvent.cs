namespace QUAVATO
{
    /// <summary>G113 plays its hack-and-fall game with G91's AnimationEvent.</summary>
    public class G113_AnimationEvent : G91_AnimationEvent
    {
    }
}
