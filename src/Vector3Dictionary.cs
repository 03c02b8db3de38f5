/*
 * Serializable concrete subclass of SerializableDictionary mapping string keys to Vector3 values.
 */
using UnityEngine;

[System.Serializable]
public class Vector3Dictionary : SerializableDictionary<string, Vector3> {
}
