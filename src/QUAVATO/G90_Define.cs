namespace QUAVATO
{
    /// <summary>This game's levels and scenes.</summary>
    public static class G90_Define
    {
        /// <summary>Gold symbol level of a bet: the index of the first bet threshold the bet reaches.</summary>
        public enum GoldSymbolLv
        {
            Lv_1 = 0,
            Lv_2,
            Lv_3,
            Lv_4,
        }

        /// <summary>Jackpot awards, in the order of the jackpot area's animators.</summary>
        public enum JPAwardType
        {
            Grand = 0,
            Major,
            Minor,
            Mini,
        }

        /// <summary>Piggy bank level, raised as collected coins pass its thresholds.</summary>
        public enum PigLv
        {
            Lv_0 = 0,
            Lv_1,
            Lv_2,
        }

        /// <summary>Scene shown by the special game transition.</summary>
        public enum SGType
        {
            MainGame = 0,
            FreeGame,
            JackpotGame,
        }
    }
}
