/*
 * Gives the object a random whole-degree z rotation from 0 to 359 each time it is enabled.
 */
using UnityEngine;

public class BulletExplosionRotate : MonoBehaviour {

    private void OnEnable() {
        int rot = Random.Range(0, 360);
        transform.localEulerAngles = new Vector3(0, 0, rot);
    }
}
