/*
 * On enable, jumps the named Animator state to its end, waits m_StartTime seconds, then replays it
 * from the start every m_DelayTime seconds.
 */
using UnityEngine;
using System.Collections;

public class AnimationPlayStartRandom : MonoBehaviour {
	public string m_strAnimatorName ;
	public float m_DelayTime;
	public float m_StartTime;

	Animator m_Anima;

	void OnEnable()
	{
		m_Anima = this.gameObject.GetComponent<Animator>();

		m_Anima.Play(m_strAnimatorName, 0, 1);

		StartCoroutine(StartAndPlay(m_StartTime));

	}
		
	IEnumerator StartAndPlay(float _delayTime) 
	{	

		yield return new WaitForSeconds(_delayTime);


		m_Anima.Play( m_strAnimatorName ,0 , 0);
		StartCoroutine(StartAndPlay(m_DelayTime));
	}
}
