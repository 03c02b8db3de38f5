namespace QUAVATO
{
    /// <summary>This game's daruma symbols: yellow (2) and green (4, the lock that starts the respin).</summary>
    public enum G93SymbolID
    {
        Yellow_Fu = 2,
        Green_Fu = 4,
    }
}
