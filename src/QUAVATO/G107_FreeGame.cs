using System;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// The free game's roulette bookkeeping: how long the roulette has turned in this spin; a
    /// free game wheel's stop ends that turn.
    /// </summary>
    public class G107_FreeGame : MonoBehaviour
    {
        /// <summary>Seconds the roulette has turned in this spin (written by G107_RouletteRotate).</summary>
        [NonSerialized] public float m_fRotatedTime;

        public void OnWheelStopped()
        {
            m_fRotatedTime = 0f;
        }
    }
}
