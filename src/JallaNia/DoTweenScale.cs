/*
 * Pulses the object's scale toward 0.95 on x and y over five seconds and back again, then pauses
 * three seconds, repeating while the component is active.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

namespace JallaNia
{
    public class DoTweenScale : MonoBehaviour
    {
        IEnumerator Start()
        {
            while (isActiveAndEnabled)
            {
                yield return transform.DOScale(new Vector3(0.95f, 0.95f, 1f), 5f).SetLoops(2, LoopType.Yoyo).WaitForCompletion();
                yield return new WaitForSeconds(3f);
            }
        }

        void Update()
        {

        }
    }
}
