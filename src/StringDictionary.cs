/// <summary>
/// Serializable concrete subclass of SerializableDictionary mapping string keys to string values.
/// </summary>
[System.Serializable]
public class StringDictionary : SerializableDictionary<string, string> {
}
