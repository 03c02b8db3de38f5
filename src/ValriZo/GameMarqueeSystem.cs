namespace ValriZo
{
    /// <summary>The "marquee" socket system: hands the server's marquee pushes to GameSystem's marquee event.</summary>
    public class GameMarqueeSystem : BaseSystem
    {
        public GameMarqueeSystem(GameClient gameClient) : base(gameClient, "marquee")
        {
        }

        public override void Init()
        {
            Register("marquee", data => m_GameClient.getGameSystem().onMarquee(data));
        }
    }
}
