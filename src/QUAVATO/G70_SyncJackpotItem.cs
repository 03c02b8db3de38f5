/*
 * When enabled, waits until the end of the frame, then sets m_SetCounter at once to m_RefCounter's
 * current number, so both counters show the same value.
 */
using UnityEngine;
using System.Collections;

namespace QUAVATO
{
    public class G70_SyncJackpotItem : MonoBehaviour
    {
        [SerializeField]
        NumberAnimation m_RefCounter;

        [SerializeField]
        NumberAnimation m_SetCounter;

        private void OnEnable()
        {
            StartCoroutine(DelaySetCurrentNunber());
        }

        IEnumerator DelaySetCurrentNunber()
        {
            yield return new WaitForEndOfFrame();
            m_SetCounter.SetCurrentNumberNow(m_RefCounter.currentNumber);
        }

    }
}
