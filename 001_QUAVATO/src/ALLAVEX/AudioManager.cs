namespace ALLAVEX
{
    /// <summary>
    /// The fish games' sound player under the ALLAVEX name some of their files use: the same
    /// component (and Instance) as JallaNia.AudioManager.
    /// </summary>
    public class AudioManager : JallaNia.AudioManager
    {
        /// <summary>Stops the music that is playing; the next PlayBGM starts it again.</summary>
        public void StopMusic()
        {
            if (m_PlayingBGM != null)
            {
                m_PlayingBGM.Stop();
                m_PlayingBGM = null;
            }
        }
    }
}
