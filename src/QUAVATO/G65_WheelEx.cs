namespace QUAVATO
{
    /// <summary>
    /// A fever game reel whose fake strip carries the collected wilds: SetWild gives the number
    /// of wilds to run past and returns how much longer the reel must turn to show them all.
    /// </summary>
    public class G65_WheelEx : WheelEx
    {
        public float SetWild(int Count)
        {
            if (SymbolAmount < 2)
            {
                return 0f;
            }
            // GetSymbolRotationTime spans SymbolAmount - 1 symbol steps.
            return Count * GetSymbolRotationTime() / (SymbolAmount - 1);
        }
    }
}
