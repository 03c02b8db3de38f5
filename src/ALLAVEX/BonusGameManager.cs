namespace ALLAVEX
{
    /// <summary>
    /// The older framework's bonus game: when a start game reply says a bonus is pending, the
    /// loading screen sets the bonus protocol, so the bonus scene starts with the bonus game
    /// instead of the main game.
    /// </summary>
    public class BonusGameManager
    {
        public static readonly BonusGameManager Instance = new BonusGameManager();

        /// <summary>True from setPotocol until the bonus scene takes it.</summary>
        public bool m_bIsBonusProtocol;

        private BonusGameManager()
        {
        }

        public void setPotocol()
        {
            m_bIsBonusProtocol = true;
        }
    }
}
