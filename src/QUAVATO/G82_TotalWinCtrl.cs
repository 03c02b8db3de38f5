/*
 * Runs the closing total-win presentation: a prize panel animates in, then jumps, then one of two
 * award boards shows the prize and the final total. Callers store the values with SetTotalValue,
 * play PlayFuxingPrizeAppear, then call ShowBoard. The coroutine there waits until
 * OnFuxingPrizeJumpComplete sets a shared flag. A win above 0.1 selects board 3, whose win label
 * triggers a fly effect from the bottom bar and a scale-in of the win text. When whichever board
 * was shown reports finished, Event_Finished is raised.
 */
namespace QUAVATO
{
	using DG.Tweening;
	using SlotGameEx;
	using System;
	using System.Collections;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// 82 TotalWin
	/// </summary>
	public class G82_TotalWinCtrl : MonoBehaviour
	{
		/// <summary>
		/// 通知已完成的回呼
		/// </summary>
		public Action Event_Finished;

		/// <summary>
		/// 復興好禮獎板子
		/// </summary>
		[SerializeField]
		private G82_FreeGameTotalWinBoard m_FinalAwardBoard2;
		/// <summary>
		/// 復興好禮獎板子
		/// </summary>
		[SerializeField]
		private G82_FreeGameTotalWinBoard m_FinalAwardBoard3;

		/// <summary>
		/// 獎金Anim
		/// </summary>
		[SerializeField]
		private Animator m_FuxingPrizeAnim;

		/// <summary>
		/// 數字地方
		/// </summary>
		[SerializeField]
		private Text m_ValueText;

		/// <summary>
		/// 復興好禮獎獎金
		/// </summary>
		private double m_FuxingPrize;

		/// <summary>
		/// 贏分金額
		/// </summary>
		private double m_WinValue;

		/// <summary>
		/// 最終總贏分
		/// </summary>
		private double m_FinalTotalWinValue;

		/// <summary>
		/// 是否已跳動完成
		/// </summary>
		private bool m_IsFuxingPrizeJumpComplete = false;

		/// <summary>
		/// 協程遊戲物件
		/// </summary>
		private Coroutine m_Coroutine = null;

		/// <summary>
		/// 等待攜程啟動
		/// </summary>
		private WaitUntil m_WaitUntilFuxingPrizeJumped = null;

		/// <summary>
		/// 文字縮放Tween的Key
		/// </summary>
		private const string c_TweenScaleTextKey = "G82_TotalWinCtrlTweenKey";

		#region MB

		/// <summary>
		/// Awake
		/// </summary>
		private void Awake()
		{
			// Both boards start hidden; DoShowBoard activates only the one chosen by the win
			// value.
			m_FinalAwardBoard2.gameObject.SetActive(false);
			m_FinalAwardBoard3.gameObject.SetActive(false);

			// Both boards share the same handlers, so either board ends the sequence the same way.
			m_FinalAwardBoard3.Event_Finished += OnFinalWinBoardHideComplete;
			m_FinalAwardBoard2.Event_Finished += OnFinalWinBoardHideComplete;

			m_FinalAwardBoard3.Event_AppearComplete += OnFinalWinBoardAppearComplete;
			m_FinalAwardBoard2.Event_AppearComplete += OnFinalWinBoardAppearComplete;

			// Only board 3 is wired for the win label, since only that layout shows the separate
			// win value that gets the fly-in.
			m_FinalAwardBoard3.Event_WinLabelAppearComplete += OnFinalWinBoardWinLabelAppearComplete;

		}

		/// <summary>
		/// OnDestroy
		/// </summary>
		private void OnDestroy()
		{
			// m_Coroutine is only assigned by ShowBoard, so it is still null if no board was ever
			// shown.
			if (m_Coroutine != null)
			{
				StopCoroutine(m_Coroutine);
			}

			// Removes exactly the handlers added in Awake so the boards stop calling into this
			// destroyed controller.
			m_FinalAwardBoard3.Event_Finished -= OnFinalWinBoardHideComplete;
			m_FinalAwardBoard2.Event_Finished -= OnFinalWinBoardHideComplete;

			m_FinalAwardBoard3.Event_AppearComplete -= OnFinalWinBoardAppearComplete;
			m_FinalAwardBoard2.Event_AppearComplete -= OnFinalWinBoardAppearComplete;

			m_FinalAwardBoard3.Event_WinLabelAppearComplete -= OnFinalWinBoardWinLabelAppearComplete;
		}
		#endregion

		/// <summary>
		/// 復興好禮獎圖片升起
		/// </summary>
		public void PlayFuxingPrizeAppear(bool IsFreeGame)
		{
			m_ValueText.text = "0";
			// Only the non-free-game path plays the board sound here; the free-game animation
			// plays without it.
			if (IsFreeGame)
			{
				m_FuxingPrizeAnim.Play("Free_Appear", 0, 0f);
			}
			else
			{
				m_FuxingPrizeAnim.Play("Feature_Appear", 0, 0f);
				PlayShowFuxingPrizeBoardAudio();
			}

		}

		/// <summary>
		/// 取得贏分
		/// </summary>
		/// <param name="Prize">獎金</param>
		/// <param name="Win">贏分</param>
		/// <param name="FinalTotalWin">總贏分</param>
		public void SetTotalValue(double Prize, double FinalTotalWin, double Win)
		{
			// Values are only stored here and read later by DoShowBoard and the board callbacks,
			// so this must run before ShowBoard.
			m_FuxingPrize = Prize;
			m_FinalTotalWinValue = FinalTotalWin;
			m_WinValue = Win;
		}

		/// <summary>
		/// 顯示板子
		/// </summary>
		public void ShowBoard()
		{
			// The cached WaitUntil reads this flag, so it must be cleared first; a true value left
			// from an earlier run would skip the wait.
			m_IsFuxingPrizeJumpComplete = false;
			m_Coroutine = StartCoroutine(DoShowBoard());
		}

		/// <summary>
		/// 顯示板子攜程
		/// </summary>
		/// <returns></returns>
		IEnumerator DoShowBoard()
		{
			if (m_WaitUntilFuxingPrizeJumped == null)
			{
				// Built once and reused; it polls the flag every frame.
				m_WaitUntilFuxingPrizeJumped = new WaitUntil(() => m_IsFuxingPrizeJumpComplete == true);
			}

			// A win above 0.1 picks Jump3 and board 3; a win of 0.05 picks Jump and board 2. The
			// same test repeats after the wait, so m_WinValue must not change in between.
			if (m_WinValue > 0.1f)
			{
				m_FuxingPrizeAnim.SetTrigger("Jump3");
			}
			else
			{
				m_FuxingPrizeAnim.SetTrigger("Jump");
			}

			PlayJumpFuxingPrizeBoardAudio();

			// If OnFuxingPrizeJumpComplete is never called, no board is ever shown.
			yield return m_WaitUntilFuxingPrizeJumped;

			if (m_WinValue > 0.1f)
			{
				//開啟3個板子
				m_FinalAwardBoard3.SetBoardValue(m_FuxingPrize, m_FinalTotalWinValue);
				m_FinalAwardBoard3.ShowBoard();
			}
			else
			{
				//開啟2個板子
				m_FinalAwardBoard2.SetBoardValue(m_FuxingPrize, m_FinalTotalWinValue);
				m_FinalAwardBoard2.ShowBoard();
			}

			yield break;

		}

		/// <summary>
		/// 下方贏分飛到文字地方
		/// </summary>
		private void FlyDownBarWinValue()
		{
			//下方贏分丟過來的動畫
			G82_GameManager.MonoRef.CollectEffectCtrl.PlayEffectToTarget(
			   SlotGameDataEx.s_BottomCoinNumberPosV3,
			   m_FinalAwardBoard3.WinValueText.transform.position,
			   0.3f,
			   OnWinLabelFlyTextComplete
			   );
		}

		#region Event

		/// <summary>
		/// On基礎獎板子跳動完成
		/// </summary>
		public void OnFuxingPrizeJumpComplete()
		{
			m_IsFuxingPrizeJumpComplete = true;
		}

		/// <summary>
		/// On顯示基礎獎獎板子完成
		/// </summary>
		private void OnFinalWinBoardAppearComplete()
		{
			// Hands the final total to the bottom bar's count-up, only when a listener is
			// attached.
			if (SlotGDK.Instance.Event_ShowWinAnimCount != null)
			{
				//主遊戲的底部贏分開始跳動
				SlotGDK.Instance.Event_ShowWinAnimCount(m_FinalTotalWinValue, 2);
			}
		}

		/// <summary>
		/// 通知獎板子顯示bar贈分完成
		/// </summary>
		private void OnFinalWinBoardWinLabelAppearComplete()
		{
			FlyDownBarWinValue();
		}

		/// <summary>
		/// 文字飛行結束回呼
		/// </summary>
		private void OnWinLabelFlyTextComplete()
		{
			// DOScale with From makes the text start at scale 1.5 and shrink back to its current
			// scale over 0.3 seconds.
			m_FinalAwardBoard3.SetBoardWinValue(m_WinValue);
			m_FinalAwardBoard3.WinValueText.transform.DOScale(1.5f, 0.3f).From();
		}

		/// <summary>
		/// 復興好禮獎板子關閉完成
		/// </summary>
		private void OnFinalWinBoardHideComplete()
		{
			if (Event_Finished != null)
			{
				Event_Finished();
			}
		}

		#endregion

		#region Audio

		/// <summary>
		/// 顯示總獎金底板音效
		/// </summary>
		private void PlayShowFuxingPrizeBoardAudio()
		{
			SlotAudioManager.Instance.PlayOnce("82_value_board");
		}

		/// <summary>
		/// 總獎金數字跳動音效
		/// </summary>
		private void PlayJumpFuxingPrizeBoardAudio()
		{
			SlotAudioManager.Instance.PlayOnce("82_value_total");
		}

		#endregion
	}

}
