namespace QUAVATO
{
    /// <summary>Symbols whose odds the info board is asked for, by symbol ID (the scatter is 2).</summary>
    public static class InfoBoardTarget
    {
        public const int SCATTER = 2;
    }
}
