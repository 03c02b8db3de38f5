namespace QUAVATO
{
	using System;
	using UnityEngine;

	/// <summary>
	/// AnimatorEvent
	/// </summary>
	public class G83_AnimatorEvent : MonoBehaviour
	{
		/// <summary>
		/// SG切換去SG的回呼
		/// </summary>
		public Action Event_SGSelectTransShow;

		/// <summary>
		/// 達變成大的回呼
		/// </summary>
		public Action<int> Event_FeatureChangeWild;

		/// <summary>
		/// SG得分板子關閉回呼
		/// </summary>
		public Action Event_SGWinBoardEnd;

		/// <summary>
		/// winboardLoop聲音
		/// </summary>
		private AudioSource m_WinBoardLoop;
		/// <summary>
		/// The value -1 means no index has been assigned; G83_FeatureCtrl sets the index in Start
		/// to the element's position in its array.
		/// </summary>
		private int m_WildAnimID = -1;
		public int WildIndex { set { m_WildAnimID = value; } }
		/// <summary>
		/// SG切換去SG的回呼
		/// </summary>
		public void OnSGSelectTransShow()
		{
			if (Event_SGSelectTransShow != null)
			{
				Event_SGSelectTransShow();
			}
		}

		/// <summary>
		/// 達變成大的回呼
		/// </summary>
		public void OnFeatureChangeWild()
		{
			if (Event_FeatureChangeWild != null)
			{
				// These methods are called from animation events, and the wild index tells the
				// listener which cell to change.
				Event_FeatureChangeWild(m_WildAnimID);
			}
		}

		/// <summary>
		/// SG得分板子關閉回呼
		/// </summary>
		public void OnSGWinBoardOut()
		{
			if (Event_SGWinBoardEnd != null)
			{
				Event_SGWinBoardEnd();
			}
		}

		/// <summary>
		/// 設置自身物件Off
		/// </summary>
		public void SetActiveOffSelf()
		{
			gameObject.SetActive(false);
		}

		/// <summary>
		/// FreeGame傳送聲音
		/// </summary>
		public void FreeGameTransSound()
		{
			SlotAudioManager.Instance.PlayOnce("change_to_sg");
		}

		/// <summary>
		/// SG得分板子打開聲音
		/// </summary>
		public void WinBoardOpenSound()
		{
			SlotAudioManager.Instance.PlayOnce("sg_win_board");
		}

		/// <summary>
		/// SG得分板子Loop聲音
		/// </summary>
		public void WinBoardLoopSound()
		{
			// The guard stops a second loop from starting, which would be left playing with no
			// handle to stop it.
			if (m_WinBoardLoop == null)
            {
				m_WinBoardLoop = SlotAudioManager.Instance.PlayLoop("sg_win_loop");
			}
		}

		/// <summary>
		/// SG得分板子Loop聲音關閉
		/// </summary>
		public void WinBoardLoopSoundOff()
		{
			SlotAudioManager.Instance.Stop(m_WinBoardLoop);
			// The handle is cleared so the next loop request can start a new one.
			m_WinBoardLoop = null;
		}

	}
}
