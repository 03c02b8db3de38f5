namespace JallaNia
{
    /// <summary>
    /// The fish games' room levels under their numbered names (SkillFireStorm compares
    /// GameLogic_Lobby.gameLevel with them): GameLevel_N is the GameLogic_Lobby.GameLevel of value N.
    /// </summary>
    public static class GameLogic
    {
        public static class GameLevelType
        {
            public const GameLogic_Lobby.GameLevel GameLevel_1 = (GameLogic_Lobby.GameLevel)1;
        }
    }
}
