/*
 * Free game start board with three balls. ShowBoard opens it with all balls looping, and
 * OnAppearFinished enables clicks and the select music. The first click picks one ball, darkens
 * the others and raises Event_ClickStartItem. OnBallSelectComplete raises
 * Event_BallSelectAnimComplete. HideBoard plays the exit, and OnDisappearFinished deactivates the
 * board.
 */
using UnityEngine;

namespace QUAVATO
{
	public class G77_FGStartBoard : MonoBehaviour
	{
		public System.Action<int> Event_ClickStartItem;
		public System.Action Event_BallSelectAnimComplete;

		[SerializeField] private Animator m_Animator;
		[SerializeField] private Animator[] m_BallAnimAry;
		[SerializeField] private SpineAnimationCtrl[] m_SpineAnimCtrlAry;
		[SerializeField] private SpineAnimationCtrl[] m_SpineBlurAnimCtrlAry;

		/// <summary>
		/// False on show, true once the appear animation ends, and false again after a click, so
		/// only one ball can be picked per showing.
		/// </summary>
		private bool m_IsCanClick;

		private AudioSource m_SeletBGM;

		public void Init()
		{
			m_Animator.gameObject.SetActive(false);
		}

		/// <summary>
		/// 顯示進場時間動畫
		/// </summary>
		public void ShowBoard()
		{
			m_IsCanClick = false;
			m_Animator.gameObject.SetActive(true);
			// Clears triggers left over from an earlier showing, so the board does not jump
			// straight to select or dark.
			m_Animator.ResetTrigger("Select");
			for (int i = 0; i < 3; i++)
			{
				m_BallAnimAry[i].gameObject.SetActive(true);
				m_BallAnimAry[i].ResetTrigger("Select");
				m_BallAnimAry[i].ResetTrigger("Dark");

				PlaySpineLoop(i);
			}

			PlayBallApearAudio();
		}

		/// <summary>
		/// 隱藏進場動畫
		/// </summary>
		public void HideBoard()
		{
			m_Animator.SetTrigger("Exit");

			StopSelectBGM();
		}

		private void SelectBallItem(int Index)
		{
			PlaySelectedAudio();

			m_Animator.SetTrigger("Select");
			m_BallAnimAry[Index].SetTrigger("Select");

			for (int i = 0; i < 3; i++)
			{
				if (i == Index)
					continue;

				m_BallAnimAry[i].SetTrigger("Dark");
				PlaySpineDark(i);
			}

			if (Event_ClickStartItem != null)
			{
				Event_ClickStartItem.Invoke(Index);
			}
		}

		private void PlaySpineLoop(int Index)
		{
			m_SpineAnimCtrlAry[Index].m_sAnimationName = "LOOP";
			m_SpineAnimCtrlAry[Index].IsLoop = true;
			m_SpineAnimCtrlAry[Index].ResetSpineAnima(-1f);

			m_SpineBlurAnimCtrlAry[Index].m_sAnimationName = "LOOP";
			m_SpineBlurAnimCtrlAry[Index].IsLoop = true;
			m_SpineBlurAnimCtrlAry[Index].ResetSpineAnima(-1f);
		}

		private void PlaySpineDark(int Index)
		{
			m_SpineAnimCtrlAry[Index].m_sAnimationName = "DARK";
			m_SpineAnimCtrlAry[Index].IsLoop = false;
			m_SpineAnimCtrlAry[Index].ResetSpineAnima(-1f);

			m_SpineBlurAnimCtrlAry[Index].m_sAnimationName = "DARK";
			// The main spine plays DARK once, while the blur layer loops it.
			m_SpineBlurAnimCtrlAry[Index].IsLoop = true;
			m_SpineBlurAnimCtrlAry[Index].ResetSpineAnima(-1f);
		}

		/// <summary>
		/// 是否正在顯示中
		/// </summary>
		public bool CheckIsShowing()
		{
			// Counts as showing from ShowBoard until OnDisappearFinished deactivates the object,
			// including while the exit animation plays.
			return m_Animator.gameObject.activeSelf;
		}

		public void OnAppearFinished()
		{
			m_IsCanClick = true;

			PlaySelectBGM();
		}

		public void OnDisappearFinished()
		{
			m_Animator.gameObject.SetActive(false);
		}

		public void OnBallItemClick(int Index)
		{
			if (m_IsCanClick)
			{
				// The music stops before the selection plays its own sound.
				StopSelectBGM();

				SelectBallItem(Index);
				m_IsCanClick = false;
			}
		}

		public void OnBallSelectComplete()
		{
			if (Event_BallSelectAnimComplete != null)
			{
				Event_BallSelectAnimComplete.Invoke();
			}
		}

		private void PlaySelectBGM()
		{
			m_SeletBGM = SlotAudioManager.Instance.PlayLoop("77_select_bgm");
		}

		private void StopSelectBGM()
		{
			if (m_SeletBGM != null && SlotAudioManager.Instance != null)
			{
				// The source is stopped and m_SeletBGM cleared only in the completion callback, so
				// the field stays set while the volume move runs.
				SlotAudioManager.Instance.VolumeMoveTowards(m_SeletBGM, m_SeletBGM.volume, 0.01f, 0.25f, () =>
				{
					SlotAudioManager.Instance.Stop(m_SeletBGM);
					m_SeletBGM = null;
				});
			}
		}

		private void PlayBallApearAudio()
		{ 
			SlotAudioManager.Instance.PlayOnce("77_fg_feature", null, true);
		}

		private void PlaySelectedAudio()
		{ 
			SlotAudioManager.Instance.PlayOnce("77_fg_select", null, true);
		}
	}
}
