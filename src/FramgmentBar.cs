using UnityEngine;

/// <summary>
/// This empty component is separate from FragmentBar; note the different spelling.
/// </summary>
public class FramgmentBar : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
