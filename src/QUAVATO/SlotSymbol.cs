namespace QUAVATO
{
    /// <summary>G92's symbol IDs: the jackpot lanterns are the special symbols from 5 up.</summary>
    public enum SlotSymbol
    {
        JackpotA = 5,
    }
}
