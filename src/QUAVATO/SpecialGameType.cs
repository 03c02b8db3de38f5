namespace QUAVATO
{
    /// <summary>G92's special game IDs for SpecialGameAgent: its one special game (the free game) is 0.</summary>
    public static class SpecialGameType
    {
        public const int None = 0;
    }
}
