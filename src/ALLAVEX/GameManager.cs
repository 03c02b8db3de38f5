namespace ALLAVEX
{
    /// <summary>
    /// Platform-wide state the older framework reads: the sound switch, and whether the machine
    /// being played is a high-roller room (its id ends with "_high") or the main game.
    /// </summary>
    public class GameManager
    {
        public enum State
        {
            MainGame = 0,
            HighRoller,
        }

        public static readonly GameManager Instance = new GameManager();

        public bool m_bIsSoundOn = true;

        public State Status
        {
            get
            {
                return !string.IsNullOrEmpty(DragonCtrl.s_sNowMachineID) && DragonCtrl.s_sNowMachineID.EndsWith("_high") ? State.HighRoller : State.MainGame;
            }
        }

        private GameManager()
        {
        }
    }
}
