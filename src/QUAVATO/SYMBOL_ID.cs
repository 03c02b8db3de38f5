namespace QUAVATO
{
    /// <summary>
    /// G113's symbol IDs: the wilds as in G91 (1 and the 2x wild 3), and the range of the little
    /// multiplier symbols shown by LittleSymbolShowCtrl (1x to 100x), which the first commit does
    /// not number; 11 to 18 is assumed.
    /// </summary>
    public enum SYMBOL_ID
    {
        WILD = 1,
        WILD_2X = 3,
        LITTLE1X = 11,
        LITTLE100X = 18,
    }
}
