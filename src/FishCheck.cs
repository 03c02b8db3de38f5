/*
 * Sets or clears the "isKilled" animator bool on every object in m_Fishs, so the whole group is
 * marked killed or alive at once.
 */
using UnityEngine;
using UnitySteer2D.Behaviors;

public class FishCheck : MonoBehaviour {

	public GameObject[]             m_Fishs;

	public void SetKill()
	{
		for(int i = 0 ; i < m_Fishs.Length ; i++)
		{
			m_Fishs[i].GetComponent<Animator>().SetBool("isKilled", true);
		}
	}

	public void SetAlive()
	{
		for(int i = 0 ; i < m_Fishs.Length ; i++)
		{
			m_Fishs[i].GetComponent<Animator>().SetBool("isKilled", false);
		}
	}
}
