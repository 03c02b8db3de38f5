/// <summary>
/// The game's own fade tween component; it fades like TweenAlpha (callers rewind it with
/// ResetToBeginning(true) and play it forward).
/// </summary>
public class TweenAlphaPlus : TweenAlpha
{
}
