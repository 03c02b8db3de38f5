/*
 * While enabled, adds rotateGap degrees to z every timeGap seconds, zeroing x and y.
 */
using UnityEngine;

public class RotateWithGap : MonoBehaviour
{
	public float rotateGap;
	public float timeGap;

	void OnEnable ()
	{
		InvokeRepeating ("Rotate", 0.01f, timeGap);
	}

	void OnDisable()
	{
		CancelInvoke ("Rotate");
	}

	void Rotate()
	{
		transform.eulerAngles = new Vector3 (0, 0, transform.eulerAngles.z + rotateGap);
	}
}
