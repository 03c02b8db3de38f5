/*
 * A component whose empty Start and Update do no work.
 */
using UnityEngine;

public class OceanKingVoiceModule : MonoBehaviour {

	void Start () {

	}

	void Update () {

	}
}
