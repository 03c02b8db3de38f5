namespace QUAVATO
{
    /// <summary>G77's symbol IDs by number (S2 is symbol 2).</summary>
    public enum ST
    {
        S2 = 2,
        S10 = 10,
    }
}
