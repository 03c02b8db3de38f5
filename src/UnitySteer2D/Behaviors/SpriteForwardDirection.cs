/*
 * Which way a sprite treats as forward: up, down, right or left, values 0 to 3.
 */
using UnityEngine;

namespace UnitySteer2D.Behaviors
{
    public enum SpriteForwardDirection
    {
        Up = 0,
        Down = 1,
        Right = 2,
        Left = 3,
    }
}
