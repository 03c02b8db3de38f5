/*
 * At start, moves each target over the screen position of the matching player UI background,
 * converting between the UI and world cameras.
 */
using UnityEngine;
using OceanKing;

public class OceanKing_PlayerInfoPos : MonoBehaviour 
{

	public Transform[] target;

	public Camera m_WorldCam;
	public Camera m_UiCam;

	void Start()
	{
		for (int i = 0; i < target.Length; i++)
		{
			Vector3 position = PlayerInfoManager.Instance.m_PlayerUIs[i].Bg.transform.position;
			NGUIMath.OverlayPosition(target[i].transform,position, m_UiCam, m_WorldCam);
		}
	}
}
