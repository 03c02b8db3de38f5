namespace GameCenter
{
    /// <summary>
    /// GameCenter 使用的 Data
    /// </summary>
    public class GameCenterData
    {
        #region - Game Setting Audio Data -
        /// <summary>
        /// Audio 開關
        /// </summary>
        public static bool s_bIsSoundOn = true;
        /// <summary>
        /// Starts at full volume; 1.0 is the loudest AudioSource level.
        /// </summary>
        public static float s_fAllMusicVolume = 1.0f;
        #endregion
    }
}
