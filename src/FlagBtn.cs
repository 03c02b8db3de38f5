/*
 * Holds scene references to a flag sprite and its check-mark object.
 */
using UnityEngine;

public class FlagBtn : MonoBehaviour
{
	public UISprite m_Flag;

	public GameObject m_Check;
}
