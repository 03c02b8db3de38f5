/*
 * Serializable concrete subclass of SerializableDictionary mapping string keys to Sprite values.
 */
using UnityEngine;

[System.Serializable]
public class SpriteDictionary : SerializableDictionary<string, Sprite> {
}
