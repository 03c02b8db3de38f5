namespace ALLAVEX
{
    /// <summary>A bonus reply received from the server, kept until the bonus game reads it.</summary>
    public class recvBonus
    {
        public JSON Data;
    }
}
