namespace QUAVATO
{
    /// <summary>G57's symbol IDs (the number in each name), as ints to compare with SymbolInfo.SymbolID.</summary>
    public static class CSFT_SYMBOL_ID
    {
        public const int S2_YELLOW_RED = 2;
        public const int S4_WOLF = 4;
        public const int S6_RED = 6;
        public const int S7_GREEN = 7;
        public const int S8_PURPLE = 8;
        public const int S10_WOLF1 = 10;
        public const int S11_WOLF2 = 11;
        public const int S12_WHITE_WOLF = 12;
        public const int S14_WHITE_A = 14;
        public const int S15_BLACK_K = 15;
        public const int S16_BLACK_Q = 16;
        public const int S17_BLACK_J = 17;
        public const int S18_WHITE_10 = 18;
    }
}
