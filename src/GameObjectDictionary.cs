/*
 * Serializable concrete subclass of SerializableDictionary mapping string keys to GameObject
 * values.
 */
using UnityEngine;

[System.Serializable]
public class GameObjectDictionary : SerializableDictionary<string, GameObject> {
}
