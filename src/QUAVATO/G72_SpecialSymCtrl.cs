/*
 * Plays the Into, Bingo and Loop states of a special symbol and tracks whether it may be
 * despawned. That flag is false from PlayInto until its completion, and true after Bingo or Loop.
 */
using System;
using UnityEngine;

namespace QUAVATO
{
	/// <summary>
	/// DALVEREX_72_FS 特殊圖示控制器
	/// </summary>
	public class G72_SpecialSymCtrl : MonoBehaviour
	{
		public Action<G72_SpecialSymCtrl> Event_PlayIntoFinished;

		[SerializeField]
		private Animator m_Animator;

		private bool m_CanDespawn;
		public bool CanDespawn
		{
			get { return m_CanDespawn; }
		}

		private void OnDestroy()
		{
			Event_PlayIntoFinished = null;
		}

		public void PlayInto()
		{
			m_CanDespawn = false;
			m_Animator.Play("Into", 0, 0);
		}

		public void PlayBingo()
		{
			m_CanDespawn = true;
			m_Animator.Play("Bingo", 0, 0);
		}

		public void PlayLoop(float PlayTime = 0)
		{
			m_CanDespawn = true;
			m_Animator.Play("Loop", 0, PlayTime);
		}

		/// <summary>
		/// 取得目前已經播放當前循環動畫的時間
		/// </summary>
		/// <returns></returns>
		public float GetLoopTime()
		{
			if (m_CanDespawn)
			{
				AnimatorStateInfo thisInfo = m_Animator.GetCurrentAnimatorStateInfo(0);
				AnimatorClipInfo[] clipInfos = m_Animator.GetCurrentAnimatorClipInfo(0);
				// Keeps only the fractional part of the normalized time and scales it by the clip
				// length. For example, 2.25 on a 2 s clip gives 0.5 s.
				float normaTime = thisInfo.normalizedTime - (float)Math.Truncate(thisInfo.normalizedTime);
				float time = clipInfos[0].clip.length * normaTime;
				return time;
			}

			return 0;
		}

		#region Animator event
		/// <summary>
		/// 播放進場動畫完成標記為可以DESPAWN
		/// </summary>
		public void OnPlayIntoComplete()
		{
			if(Event_PlayIntoFinished != null)
			{
				// Listeners run before the flag is set, so CanDespawn still reads false inside
				// them.
				Event_PlayIntoFinished(this);
			}

			m_CanDespawn = true;
		}
		#endregion
	}
}
