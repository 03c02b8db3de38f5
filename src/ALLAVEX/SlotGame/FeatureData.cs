namespace ALLAVEX.SlotGame
{
    /// <summary>A feature the server sent with a spin: its key, its value (as the feature reads it) and when it plays.</summary>
    public class FeatureData
    {
        public string Key;
        public object Value;
        public FeatureType Type;

        public FeatureData(string Key, object Value, FeatureType Type)
        {
            this.Key = Key;
            this.Value = Value;
            this.Type = Type;
        }
    }
}
