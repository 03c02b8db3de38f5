namespace ALLAVEX
{
    /// <summary>The growing list of QUAVATO under the ALLAVEX name its users import.</summary>
    public class DynamicList<T> : QUAVATO.DynamicList<T>
    {
    }
}
