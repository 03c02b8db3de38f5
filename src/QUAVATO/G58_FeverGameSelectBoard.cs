/*
 * Shows the treasure-box pick screen, fills each box's free-spin count and three multipliers from
 * JSON, and runs the pick sequence. Activating the object starts the intro, and after the start
 * and appear clips the boxes loop and their colliders turn on. A click reports the index through
 * m_OnSelectBoard and locks every box. It then starts a chain of coroutines: cloud overlay, box
 * exit, switch to the fever scene, then the opening-end callback and self-deactivation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

namespace QUAVATO
{
	//選擇自動開轉寶箱選擇介面
	public class G58_FeverGameSelectBoard : MonoBehaviour
    {
		[System.Serializable]
		public class SelectBoardLabelGroup
        {
			public UILabel m_FreeSpinTimeLabel;
			public UILabel m_FreeSpinTimeLightLabel;
			[Header("由左至右")]
			public UILabel m_Bet0Label;
			public UILabel m_Bet1Label;
			public UILabel m_Bet2Label;
		}

		[System.Serializable]
		public class SelectBoard
        {
			public Animator m_Animator;
			public BoxCollider m_Collider;
		}

		#region Inspector
		[SerializeField] private Animator m_FeverGameOpeningAnimationAnimator;
		[SerializeField] private AnimationClip m_FeverGameStartAnimationClip;
		[SerializeField] private AnimationClip m_AppearAnimationClip;
		[SerializeField] private AnimationClip m_PickBoardAnimationClip;
		[SerializeField] private SkeletonAnimation m_DragonSpineAnima;
		[SerializeField] private AnimationClip m_CloudAnimaClip;
		[SerializeField] private GameObject m_CloudGobj;
		[SerializeField] private G58_SceneBreakCtrl m_SceneBreakCtrl;
		[SerializeField] private SelectBoard[] m_SelectBoard;
		[Header("由左至右")]
		[SerializeField] private SelectBoardLabelGroup[] m_SelectBoardLabelGroupAry;
		#endregion
		/// <summary>
		/// Receives the picked box index before any selection animation is triggered.
		/// </summary>
		public System.Action<int> m_OnSelectBoard;
		/// <summary>
		/// Raised when the cloud clip finishes, just before this object hides itself.
		/// </summary>
		public System.Action m_OpeningAnimationEnd;
		private Coroutine m_DelayShowPlayLoopCoroutine = null;
		private Coroutine m_DisAppearCoroutine = null;
		private Coroutine m_CloudAnimaFinishCoroutine = null;

		private void Start()
        {
           
        }

		private void OnDestroy()
        {
			
		}

		public void Init(JSON _DataJson)
        {
			//初始化參數
			for(int i = 0; i < _DataJson.fields.Count; i++)
            {
				JSON _TempJSON = _DataJson.ToJSON(i.ToString());
				int _iTempFreeSpinTime = _TempJSON.ToInt("0");
				m_SelectBoardLabelGroupAry[i].m_FreeSpinTimeLabel.text = _iTempFreeSpinTime.ToString();
				m_SelectBoardLabelGroupAry[i].m_FreeSpinTimeLightLabel.text = _iTempFreeSpinTime.ToString();
				int[] _iTempMulltiPars = _TempJSON.ToArray<int>("1");
				// Multipliers show as "X" plus the number, e.g. 5 shows "X5".
				m_SelectBoardLabelGroupAry[i].m_Bet0Label.text = "X" + _iTempMulltiPars[0].ToString();
				m_SelectBoardLabelGroupAry[i].m_Bet1Label.text = "X" + _iTempMulltiPars[1].ToString();
				m_SelectBoardLabelGroupAry[i].m_Bet2Label.text = "X" + _iTempMulltiPars[2].ToString();
			}
			// Activation fires OnEnable, which starts the intro; if the object is already active,
			// OnEnable does not run again.
			this.gameObject.SetActive(true);
		}

		private void OnEnable()
        {
			// Stops an earlier intro so re-enabling never runs two timers.
			if(m_DelayShowPlayLoopCoroutine != null)
            {
				StopCoroutine(m_DelayShowPlayLoopCoroutine);
			}
			m_DelayShowPlayLoopCoroutine = StartCoroutine(DelayShowPlayLoop());
		}

		IEnumerator DelayShowPlayLoop()
        {
			SlotAudioManager.Instance.PlayOnce("selectboard_appear", null, true);
			// The clips are waited back to back, so colliders turn on only after their summed
			// length.
			yield return new WaitForSeconds(m_FeverGameStartAnimationClip.length);
			yield return new WaitForSeconds(m_AppearAnimationClip.length);
			PlayLoopAnima();
		}

		private void PlayLoopAnima()
        {
			for(int i = 0; i < m_SelectBoard.Length; i++)
            {
				m_SelectBoard[i].m_Animator.SetTrigger("Loop");
				m_SelectBoard[i].m_Collider.enabled = true;
			}
		}

		public void ClickSelectBoard(int _iSelectIndex)
        {
			SlotAudioManager.Instance.PlayOnce("selectboard_choice", null, true);
			if (m_OnSelectBoard != null)
            {
				m_OnSelectBoard.Invoke(_iSelectIndex);
			}
			// Every collider is disabled so a second pick can't be made; only the chosen index
			// gets "Selected".
			for(int i = 0; i < m_SelectBoard.Length; i++)
            {
				m_SelectBoard[i].m_Collider.enabled = false;
				if(i == _iSelectIndex)
                {
					m_SelectBoard[i].m_Animator.SetTrigger("Selected");
				}
				else
				{
					m_SelectBoard[i].m_Animator.SetTrigger("UnSelected");
				}
			}
			if (m_DisAppearCoroutine != null)
			{
				StopCoroutine(m_DisAppearCoroutine);
			}
			m_DisAppearCoroutine = StartCoroutine(DisAppear());
		}
		
		private IEnumerator DisAppear()
        {
			// After the pick clip the cloud shows, and its own timer runs alongside this one.
			yield return new WaitForSeconds(m_PickBoardAnimationClip.length);
			m_CloudGobj.SetActive(true);
			if (m_CloudAnimaFinishCoroutine != null)
			{
				StopCoroutine(m_CloudAnimaFinishCoroutine);
			}
			m_CloudAnimaFinishCoroutine = StartCoroutine(CloudAnimaFinish());
			// After two more seconds the boxes exit and the scene switches. CloudAnimaFinish
			// deactivates this object, which stops its coroutines, so the cloud clip must outlast
			// this wait for these steps to run.
			yield return new WaitForSeconds(2f);
			for (int i = 0; i < m_SelectBoard.Length; i++)
			{
				m_SelectBoard[i].m_Animator.SetTrigger("DisAppear");
			}
			m_SceneBreakCtrl.ChangeGameScene(G58_SceneBreakCtrl.GameSceneName.FeverGame);
			m_FeverGameOpeningAnimationAnimator.SetTrigger("End");
		}

		private IEnumerator CloudAnimaFinish()
        {
			yield return new WaitForSeconds(m_CloudAnimaClip.length);
			if(m_OpeningAnimationEnd != null)
            {
				m_OpeningAnimationEnd.Invoke();
            }
			m_CloudGobj.gameObject.SetActive(false);
			this.gameObject.SetActive(false);
		}

		#region 點擊事件
		/// <summary>
		/// Button handlers for boxes 0–4; each index must lie within m_SelectBoard and the label
		/// array.
		/// </summary>
		public void ClickSelectBoard0()
        {
			ClickSelectBoard(0);
		}

		public void ClickSelectBoard1()
		{
			ClickSelectBoard(1);
		}

		public void ClickSelectBoard2()
		{
			ClickSelectBoard(2);
		}

		public void ClickSelectBoard3()
		{
			ClickSelectBoard(3);
		}

		public void ClickSelectBoard4()
		{
			ClickSelectBoard(4);
		}
		#endregion
	}


}
