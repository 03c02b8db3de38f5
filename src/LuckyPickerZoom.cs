/*
 * Zooms picker entries that carry UICenterOnClick as they move into and out of this trigger:
 * entering steps the scale from 1.1 up to 1.5 over successive frames, and leaving steps it back
 * from 1.4 down to 1.1. The running dictionary lets each collider's new animation cancel its
 * previous one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LuckyPickerZoom : MonoBehaviour
{
    /// <summary>
    /// Each collider's running enter or exit coroutine is stopped before the next one starts, so
    /// a quick exit does not overlap a running enlarge.
    /// </summary>
    private readonly Dictionary<Collider, Coroutine> running = new Dictionary<Collider, Coroutine>();

    private void OnTriggerEnter(Collider collision)
    {
        // Stopping first means a collider that leaves mid-enlarge shrinks from whatever scale it
        // reached instead of fighting the grow steps.
        StopRunning(collision);
        running[collision] = StartCoroutine(PickerBig(collision));
    }

    private void OnTriggerExit(Collider collision)
    {
       StopRunning(collision);
       running[collision] = StartCoroutine(PickerSmall(collision));
    }

    private void StopRunning(Collider collision)
    {
        Coroutine current;
        if (running.TryGetValue(collision, out current) && current != null)
        {
            StopCoroutine(current);
        }
    }

    IEnumerator PickerBig(Collider collision)
    {
        if (collision.GetComponent<UICenterOnClick>() != null)
        {
            // Assigning a Vector2 to localScale converts it to a Vector3 with z set to 0.
            collision.gameObject.transform.localScale = new Vector2(1.1f, 1.1f);
            yield return new WaitForEndOfFrame();
            collision.gameObject.transform.localScale = new Vector2(1.2f, 1.2f);
            yield return new WaitForEndOfFrame();
            collision.gameObject.transform.localScale = new Vector2(1.3f, 1.3f);
            yield return new WaitForEndOfFrame();
            collision.gameObject.transform.localScale = new Vector2(1.4f, 1.4f);
            yield return new WaitForEndOfFrame();
            collision.gameObject.transform.localScale = new Vector2(1.5f, 1.5f);
            yield return new WaitForEndOfFrame();
        }


        yield return null;
    }

    IEnumerator PickerSmall(Collider collision)
    {
        // Colliders without UICenterOnClick still get an entry in running, but their scale is left
        // alone.
        if (collision.GetComponent<UICenterOnClick>() != null)
        {
            collision.gameObject.transform.localScale = new Vector2(1.4f, 1.4f);
            yield return new WaitForEndOfFrame();
            collision.gameObject.transform.localScale = new Vector2(1.3f, 1.3f);
            yield return new WaitForEndOfFrame();
            collision.gameObject.transform.localScale = new Vector2(1.2f, 1.2f);
            yield return new WaitForEndOfFrame();
            collision.gameObject.transform.localScale = new Vector2(1.1f, 1.1f);
            yield return new WaitForEndOfFrame();
        }


        yield return null;
    }
}
