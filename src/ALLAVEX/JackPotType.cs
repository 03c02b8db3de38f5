namespace ALLAVEX
{
    /// <summary>Jackpot kinds named in jackpot status requests (the name is sent as "type").</summary>
    public enum JackPotType
    {
        highroller,
    }
}
