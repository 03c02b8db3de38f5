/// <summary>
/// Fish animation states: the value is the animators' "State" parameter, the name the Spine animation.
/// </summary>
public enum EFishAnimaitonState
{
    SWIM,
    SWIM2,
    INTO,
    CATCH,
    CATCH1,
    CATCH2,
    CATCH1_LEAVE,
    CATCH2_LEAVE,
    LEAVE,
    SPIN,
    FREEZE,
    UP,
    Bite,
    CLAP,
    SPITFIRE,
    TREASURE_HIT,
    CAKE_END,
    SWIM_Bell,
    CHANGE_Bell,
    CHANGE_Cat,
}
