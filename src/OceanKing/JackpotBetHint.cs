/*
 * Shows the jackpot qualifying-bet hint. A match selects sprite 0, label text 255 and the
 * jackpot-on sound, and hides the block object. No match selects sprite 1, text 256 and the off
 * sound, and shows the block object. The hint fades in over 0.1 s, stays 2 s, starts a 2 s
 * fade-out, and is deactivated 1 s into that fade.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace OceanKing
{
	public class JackpotBetHint : MonoBehaviour
	{
		public NGUISpriteChange m_SignSprite;
		public UILabel m_HintLabel;
		public GameObject m_DisableBlockGo;

		private Coroutine m_CoroutineShow;
		private bool m_bIsMatch;

		public void SetHint(bool bIsMatch)
		{
			if(bIsMatch)
			{
				m_SignSprite.ChangeSprite(0);
				MultLang.SetLabel(m_HintLabel, MultLangSet.Comm, 255);
				OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._02_jackpot_on);
				m_DisableBlockGo.SetActive(false);
			}
			else
			{
				m_SignSprite.ChangeSprite(1);
				MultLang.SetLabel(m_HintLabel, MultLangSet.Comm, 256);
				OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._03_jackpot_off);
				m_DisableBlockGo.SetActive(true);
			}

			if(!gameObject.activeSelf)
			{
				gameObject.SetActive(true);
			}

			// Stopping the older timer means a repeated call restarts the display time, so an
			// earlier timer cannot hide the new hint.
			if(m_CoroutineShow != null)
			{
				StopCoroutine(m_CoroutineShow);
			}
			m_CoroutineShow = StartCoroutine(CoroutineClose());

			TweenAlpha twa = TweenAlpha.Begin(gameObject, 0.1f, 1f);
		}

		IEnumerator CoroutineClose()
		{
			yield return new WaitForSeconds(2f);
			TweenAlpha twa = TweenAlpha.Begin(gameObject, 2f, 0f);
			yield return new WaitForSeconds(1f);
			gameObject.SetActive(false);
			m_CoroutineShow = null;
		}
	}
}
