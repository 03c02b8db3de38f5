/*
 * Sets a uniform scale once on wake from BaseFunc.GetResizeRate(1.5f).
 */
using UnityEngine;

public class ResizeByScreen : MonoBehaviour {
	void Awake() {
		float scaleValue = BaseFunc.GetResizeRate(1.5f);
		gameObject.transform.localScale = new Vector3 (scaleValue, scaleValue, scaleValue);
	}
}
