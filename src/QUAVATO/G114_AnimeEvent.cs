/*
 * Relays animation-event calls to Action events and plays sound cues for the free-game boards.
 */
using System;
using UnityEngine;

namespace QUAVATO
{
	public class G114_AnimeEvent : MonoBehaviour
	{
		public Action Event_AnimaStart;
		public Action Event_AnimaEnd;
		public Action Event_MixAttackShowEnd;

		private AudioSource m_AudioSource = null;
		public void OnMixAttackShowEnd()
		{
			Event_MixAttackShowEnd?.Invoke();
		}

		public void OnAnimaStart()
		{
			Event_AnimaStart?.Invoke();
		}

		public void OnAnimaEnd()
		{
			Event_AnimaEnd?.Invoke();
		}

		public void OnFreeGameEndBoardLoop()
		{
			// The loop starts at most once per component, since the returned source is kept and
			// never cleared here.
			if(m_AudioSource == null)
			{
				m_AudioSource = SlotAudioManager.Instance.PlayLoop("win_loop");
			}
		}

		public void OnFGBoardYiYoSound()
		{
			SlotAudioManager.Instance.PlayOnce("FG_Board_yiyo");
		}

		public void OnAwardBoardScore()
		{
			SlotAudioManager.Instance.PlayOnce("FG_WinBoard_Score");
		}
	}
}
