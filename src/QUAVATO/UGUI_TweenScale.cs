using DG.Tweening;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>Scales this UGUI object from one scale to another over a time.</summary>
    public class UGUI_TweenScale : MonoBehaviour
    {
        public void Play(Vector3 From, Vector3 To, float Duration)
        {
            transform.DOKill();
            transform.localScale = From;
            transform.DOScale(To, Duration);
        }
    }
}
