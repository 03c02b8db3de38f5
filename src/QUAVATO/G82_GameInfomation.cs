namespace QUAVATO
{
    /// <summary>This game's symbol IDs used by the feature game.</summary>
    public static class G82_GameInfomation
    {
        /// <summary>
        /// Scatter, and the green and gold feature symbols shown with their collected awards (the
        /// reel IDs the feature game's recovery data uses for them).
        /// </summary>
        public enum FruitParty_SymType
        {
            Scatter = 2,
            FGGreenOpen = 5,
            FGGoldOpen = 6,
        }
    }
}
