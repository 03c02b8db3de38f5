namespace ALLAVEX
{
    /// <summary>
    /// The fish games' sound player under the ALLAVEX name some of their files use: the same
    /// component (and Instance) as JallaNia.AudioManager.
    /// </summary>
    public class AudioManager : JallaNia.AudioManager
    {
    }
}
