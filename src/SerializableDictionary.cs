using System.Collections.Generic;

/// <summary>
/// Base of the closed tables (AudioClipDictionary, GameObjectDictionary, IntegerDictionary,
/// SpriteDictionary, StringDictionary) that components keep as inspector data and look up by key.
/// </summary>
[System.Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
}
