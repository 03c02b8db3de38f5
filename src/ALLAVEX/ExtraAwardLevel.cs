namespace ALLAVEX
{
    /// <summary>Level of an extra award (the server's "level" string), lowest first.</summary>
    public enum ExtraAwardLevel
    {
        C = 0,
        B,
        A,
        S,
        SS,
    }
}
