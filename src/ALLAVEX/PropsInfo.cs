namespace ALLAVEX
{
    /// <summary>Props (items) a player can choose in an older machine.</summary>
    public class PropsInfo
    {
        public enum PropsType
        {
            Default = -1,
        }
    }
}
