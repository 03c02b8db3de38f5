/// <summary>
/// Serializable concrete subclass of SerializableDictionary mapping string keys to int values.
/// </summary>
[System.Serializable]
public class IntegerDictionary : SerializableDictionary<string, int> {
}
