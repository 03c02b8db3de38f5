using System;
using UnityEngine;

namespace ALLAVEX
{
    /// <summary>Where a line segment starts, how long it is, its turn and whether it is drawn mirrored.</summary>
    [Serializable]
    public class UISpriteLineConfig
    {
        public Vector3 Position = Vector3.zero;
        public float Length = 0f;
        public Quaternion Rotation = Quaternion.identity;
        public bool isLRInvert = false;
    }
}
