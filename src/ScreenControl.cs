using FishCore;
using UnityEngine;

public class ScreenControl : MonoBehaviour {

	// Use this for initialization
	void Start () {
        Debug.Log("Get Height of Screen ---" + Screen.height, Debug.PrintLevel.all);
        Debug.Log("Get width of Screen ---" + Screen.width, Debug.PrintLevel.all);
        float _scale = 1;
        // Applied once at Start; tablet-shaped screens shrink this object and children to 90
        // percent.
        if (BaseFunc.IsPadScale) {
            _scale = 0.9f;
        }

        gameObject.transform.localScale = new Vector3(_scale, _scale, _scale);

    }

	// Update is called once per frame
	void Update () {
		
	}
}
