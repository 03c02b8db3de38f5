namespace ALLAVEX
{
    /// <summary>An alpha tween of the NGUI kind, kept by the main game UI for its win number.</summary>
    public class TweenAlphaTo : TweenAlpha
    {
    }
}
