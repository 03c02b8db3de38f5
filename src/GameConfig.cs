/// <summary>Shared settings of the game's screens: the top bar's prefab and panel depth (as the machines use them).</summary>
public class GameConfig
{
    private static readonly GameConfig s_Instance = new GameConfig();
    public static GameConfig Instance { get { return s_Instance; } }

    public readonly string TOP_BAR_PREFAB_NAME = "MainTopBar";
    public readonly int TOP_BAR_DEPTH = 65;
}
