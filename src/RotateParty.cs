/*
 * Shows one of m_Targets at a time by tweening its Y scale between 0 and 1. Start opens the first
 * target and closes the rest, then waits m_fDisplayTime before calling Play. Each Play closes the
 * current target and opens the next, wrapping at the end, and the opening tween's finish callback
 * schedules the next Play.
 */
using UnityEngine;
using System.Collections.Generic;

public class RotateParty : MonoBehaviour {

	public List<GameObject> m_Targets = null;

	int m_LastIndex = 0;
	int m_CurrentIndex = 0;
	Vector3 m_OpenV3 = new Vector3(1, 1, 1);
	Vector3 m_CloseV3 = new Vector3(1, 0, 1);
	public float m_fDuration = 1;
	public float m_fDisplayTime = 3;

	// Use this for initialization
	void Start () {
		m_LastIndex = -1;
		m_CurrentIndex = 0;
		for (int i = 0; i < m_Targets.Count; i++)
		{
			if (i == m_CurrentIndex)
			{
				m_Targets[i].transform.localScale = m_OpenV3;
			}
			else
			{
				m_Targets[i].transform.localScale = m_CloseV3;
			}
		}


		PlayOnFinish();
	}

	public void PlayOnFinish()
	{
		
		Invoke("Play", m_fDisplayTime);
	}

	void Play()
	{
		m_LastIndex = m_CurrentIndex;
		m_CurrentIndex++;
		if (m_CurrentIndex >= m_Targets.Count)
		{
			m_CurrentIndex = 0;
		}

		TweenRotate(m_LastIndex, false, false);
		TweenRotate(m_CurrentIndex, true, true);

	}

	void TweenRotate(int index, bool open, bool needCallback)
	{
		if (index >= 0 && m_Targets.Count > index)
		{
			TweenScale tweenScale = TweenScale.Begin(m_Targets[index], m_fDuration, open? m_OpenV3 : m_CloseV3);
			tweenScale.from = open? m_CloseV3 : m_OpenV3;
			// The opening is delayed by half the duration, so the two tweens overlap: with
			// m_fDuration 1, closing runs from 0 to 1s and opening from 0.5 to 1.5s.
			tweenScale.delay = open? m_fDuration / 2 : 0;

			if (needCallback)
			{
				tweenScale.AddOnFinished(PlayOnFinish);
			}
			else
			{
				tweenScale.onFinished.Clear();
			}
		}

	}
}
