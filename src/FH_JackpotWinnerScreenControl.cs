/*
 * Logs the screen size when it starts and, when BaseFunc.IsPadScale is set, shrinks this object's
 * x scale to 0.9 while keeping its y and z scale.
 */
using UnityEngine;

public class FH_JackpotWinnerScreenControl : MonoBehaviour {

	// Use this for initialization
	void Start () {
        Debug.Log("Get Height of Screen ---" + Screen.height, Debug.PrintLevel.all);
        Debug.Log("Get width of Screen ---" + Screen.width, Debug.PrintLevel.all);

        float fXScale = 1;

        if (BaseFunc.IsPadScale)
        {
            fXScale = 0.9f;
        }

        gameObject.transform.localScale = new Vector3(fXScale, gameObject.transform.localScale.y, gameObject.transform.localScale.z);
    }
	
}
