/*
 * Serializable concrete subclass of SerializableDictionary mapping string keys to AudioClip
 * values.
 */
using UnityEngine;

[System.Serializable]
public class AudioClipDictionary : SerializableDictionary<string, AudioClip> {
}
