/*
 * Sets itself as the static Instance in Start, so other code can set this object's UIPanel depth.
 */
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class DarkScreenCtrl : MonoBehaviour {
	public static DarkScreenCtrl Instance;
	UIPanel m_Panel;


	// Use this for initialization
	void Start () {
		m_Panel = this.GetComponent<UIPanel>();
		Instance = this;
	}
	
	public void SetPanelDepth (int _depth)
	{
		m_Panel.depth = _depth;
	}


}
