/*
 * Adapts the player and option UI to the screen aspect ratio once, in Awake. Screens of ratio 1.77
 * or wider get their anchors disabled and fixed x positions. Screens of ratio 1.34 or less get
 * their player UI scaled down. Any ratio in between deactivates this object.
 */
using UnityEngine;
using System.Collections.Generic;

public class OceanKing_ReviseUI : MonoBehaviour 
{
	/// <summary>
	/// Values are used as indices into _PlayerUIAnchor, so the list must follow this order.
	/// </summary>
	private enum Pos{BL, UL, BR, UR};

	public UIAnchor _OptionUIAnchor;
	public List<UIAnchor> _PlayerUIAnchor = new List<UIAnchor>();	

	private float m_iWidth;
	private float m_iHeight;
	private float m_fScale;
	private float m_fRate;

	void Awake()
	{
		m_fRate = 3.2f;

		m_iWidth = Screen.width;
		m_iHeight = Screen.height;
		m_fScale = m_iWidth / m_iHeight;

		if(m_fScale >= 1.77)
		{
			SetPlayerUI_Position(990);
		}
		else if(m_fScale <= 1.34)
		{
			// The scale is height over width: a 1024x768 screen gives 0.75.
			SetPlayerUI_Scale(m_iHeight/m_iWidth);
		}
		else
			this.gameObject.SetActive(false);
	}

	void SetPlayerUI_Position(float value)
	{
		_PlayerUIAnchor[(int)Pos.BL].enabled = false;
		// Anchors are disabled so they don't move the items back. Left items go to -value+28, so
		// -962 for 990. The two-argument Vector3 keeps y and sets z to 0.
		_PlayerUIAnchor[(int)Pos.BL].transform.localPosition = new Vector3(-value + 28,_PlayerUIAnchor[(int)Pos.BL].transform.localPosition.y);

		_PlayerUIAnchor[(int)Pos.UL].enabled = false;
		_PlayerUIAnchor[(int)Pos.UL].transform.localPosition = new Vector3(-value + 28,_PlayerUIAnchor[(int)Pos.UL].transform.localPosition.y);

		_PlayerUIAnchor[(int)Pos.BR].enabled = false;
		_PlayerUIAnchor[(int)Pos.BR].transform.localPosition = new Vector3(value - 28,_PlayerUIAnchor[(int)Pos.BR].transform.localPosition.y);

		_PlayerUIAnchor[(int)Pos.UR].enabled = false;
		_PlayerUIAnchor[(int)Pos.UR].transform.localPosition = new Vector3(value - 28,_PlayerUIAnchor[(int)Pos.UR].transform.localPosition.y);

		_OptionUIAnchor.enabled = false;
		_OptionUIAnchor.transform.localPosition = new Vector3(value - 20 ,_OptionUIAnchor.transform.localPosition.y);
	}

	void SetPlayerUI_Scale(float value)
	{
		for (int i = 0; i < _PlayerUIAnchor.Count; i++) 
		{
			_PlayerUIAnchor[i].transform.localScale = new Vector3(value, value, 1);
		}
	}
}
