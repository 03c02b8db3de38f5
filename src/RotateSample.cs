/*
 * Starts an endless iTween ping-pong quarter-turn about x after 0.4 seconds.
 */
using UnityEngine;

public class RotateSample : MonoBehaviour {
	void Start() {
		iTween.RotateBy(gameObject, iTween.Hash("x", 0.25, "easeType", "easeInOutBack", "loopType", "pingPong", "delay", .4));
	}
}
