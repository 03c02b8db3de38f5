namespace QUAVATO
{
    /// <summary>The jackpot game's background: its canvas groups fade in and out as G82_TweenAlphaEffectCtrl does.</summary>
    public class G82_JackpotBGTweenEffectCtrl : G82_TweenAlphaEffectCtrl
    {
    }
}
