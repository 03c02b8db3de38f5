using UnityEngine;

/// <summary>
/// Empty component. m_iValue is hidden in the Inspector but, being public, is still serialized.
/// </summary>
public class Test : MonoBehaviour {

	[HideInInspector]
	public int m_iValue;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
