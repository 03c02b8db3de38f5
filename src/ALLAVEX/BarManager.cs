namespace ALLAVEX
{
    /// <summary>
    /// The older framework's way to the scene's bars: the top bar is the scene's TopBarManager
    /// (null when the scene has none).
    /// </summary>
    public class BarManager
    {
        public static readonly BarManager Instance = new BarManager();

        public TopBarManager GetTopBarControl()
        {
            return TopBarManager.MonoRef;
        }
    }
}
