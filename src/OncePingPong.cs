/*
 * Forces a tween to play a single time, then plays it forward or back on request.
 */
using UnityEngine;

public class OncePingPong : MonoBehaviour
{
	public UITweener m_TweenScale;
    
	private void Awake()
	{
		m_TweenScale.style = UITweener.Style.Once;
	}

	public void OnPlay()
	{
		m_TweenScale.enabled = true;
		m_TweenScale.PlayForward();
	}

	public void OnPlayReverse()
	{
		m_TweenScale.PlayReverse();
		
	}
}
