/*
 * Serializable distance and per-frame speed pair, editable in Inspector lists.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    [System.Serializable]
    public class G82_SpeedItem
    {
        public float Distance = 0;
        public float SpeedPerFrame = 250f;
    }
}
