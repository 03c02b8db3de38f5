/*
 * Destroys its GameObject two seconds after DestorySelf, only when m_IsUseDestorySelf is set.
 */
using UnityEngine;

public class OceanKing_CoinBurst : MonoBehaviour {
	public bool m_IsUseDestorySelf;
	public void DestorySelf ()
	{
		if(m_IsUseDestorySelf)
			Destroy(this.gameObject,2f);
	}
}
