/*
 * Toggles an expression panel open and closed and shows a chosen expression icon for a limited
 * time. OnClickExpressionBtn flips the shared m_IsOpen flag and, when the panel tween is assigned,
 * drives that tween, the blocking background and the icon colliders from the flag.
 * OnClickExpressionIcon reuses the toggle to close the panel, swaps the displayed sprite and
 * starts a timed show that the ShowIconCountTime coroutine reverses after m_fShowTime seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExpressionManager : MonoBehaviour 
{
	[SerializeField] private GameObject m_BlockBg;
	[SerializeField] private TweenScale m_EmotionRootTween;
	[SerializeField] private NGUISpriteChange m_SpriteChange;
	[SerializeField] private TweenScale m_ShowIconRootTween;
	[SerializeField] private Collider[] m_IconCollider;

	[SerializeField] private float m_fShowTime = 3f;

	private Coroutine m_ShowCoroutine;

	private bool m_IsOpen;

	public void OnClickExpressionBtn() 
	{
		m_IsOpen = !m_IsOpen;
		// Without a panel tween only the flag flips; the background and colliders are left as they
		// were.
		if (m_EmotionRootTween != null)
		{
			if (m_IsOpen)
			{
				m_EmotionRootTween.PlayForward();
			}
			else
			{
				m_EmotionRootTween.PlayReverse();
			}

			if (m_BlockBg != null)
			{
				m_BlockBg.SetActive(m_IsOpen);
			}
			
			// Icon colliders follow the open flag, so icons can be clicked only while the panel is
			// open.
			SwitchIconColldider(m_IsOpen);
		}
	}

	public void OnClickExpressionIcon(string iIconName) 
	{
		int _index = GetNameIndex(iIconName);

		// The panel is open when an icon is clicked, so this toggle closes it.
		OnClickExpressionBtn();

		m_SpriteChange.ChangeSprite(_index);
		
		if (m_ShowIconRootTween != null)
		{
			// A running countdown is stopped first, so a second pick restarts the full m_fShowTime
			// wait instead of hiding early.
			if (m_ShowCoroutine != null)
			{
				StopCoroutine(m_ShowCoroutine);
			}
			m_ShowIconRootTween.PlayForward();
			m_ShowCoroutine = StartCoroutine(ShowIconCountTime());
		}
	}

	private void SwitchIconColldider(bool bActive)
	{
		if (m_IconCollider != null && m_IconCollider.Length > 0)
		{
			for (int i = 0; i < m_IconCollider.Length; i++)
			{
				m_IconCollider[i].enabled = bActive;
			}
		}
	}

	private int GetNameIndex (string strSpriteName)
	{
		// The third '_'-separated part is read as a 1-based number and turned into a 0-based
		// sprite index, e.g. "a_b_3" gives 2.
		string[] _splitAry = strSpriteName.Split('_');
		int _index = 100;
		
		if(_splitAry[2] != null)
		{
			int.TryParse(_splitAry[2], out _index);
		}
		
		_index--;
		
		return _index;
	}

	private IEnumerator ShowIconCountTime()
	{
		yield return new WaitForSeconds(m_fShowTime);
		m_ShowIconRootTween.PlayReverse();
	}
}
