namespace ALLAVEX
{
    /// <summary>The Plus main game host of module 1 machines; it runs the round as MainGameHost does.</summary>
    public class MainGameHostPlus : MainGameHost
    {
    }
}
