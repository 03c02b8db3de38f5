namespace QUAVATO
{
    /// <summary>Pig collect slots, as indexes of G57_PigCollectCtrl's items; the last is the wild pig.</summary>
    public enum G57_PigBlock
    {
        Pig1 = 0,
        Pig2,
        Pig3,
        Pig4,
        WildPig,
    }
}
