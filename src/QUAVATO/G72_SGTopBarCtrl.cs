/*
 * Drives the multiplier bar: a row of numbers under m_NumberGroupRoot, plus two target numbers
 * showing the current value. When CheckAndChangeMultiplierNumber gets a higher index, a chain of
 * tweens runs. The previous number flies onto the target, the change animation plays, the root
 * slides one spacing, the next number lights and flies into the freed seat, and
 * Event_TopBarMoveNumAniComplete fires. m_BarIndex, m_PreparatoryNumberSeat and m_NumberDistanceX
 * carry state between these callbacks. Init sets m_NumberGroupCount and must run first.
 */
using UnityEngine;
using DG.Tweening;
using System;

namespace QUAVATO
{
	/// <summary>
	/// DALVEREX_72_FS 上方Bar控制器
	/// </summary>
	public class G72_SGTopBarCtrl : MonoBehaviour
	{
		public Action Event_TopBarShowAniComplete;
		public Action Event_TopBarMoveNumAniComplete;

		[SerializeField]
		private UIWidget m_TopBarUIWidget;
		[SerializeField]
		private Animator m_Animator;
		[SerializeField]
		private Animator m_TargetNumAnimator;

		[Header("Numbers")]
		[SerializeField]
		private G72_SGTopBarNumCtrl m_TargetNumber1;
		[SerializeField]
		private G72_SGTopBarNumCtrl m_TargetNumber2;
		[SerializeField]
		private GameObject m_NumberGroupRoot;
		[SerializeField]
		private G72_SGTopBarNumCtrl[] m_NumberGroupAry;
		/// <summary>
		/// Cached array length that Init sets. It stays zero until then.
		/// </summary>
		private int m_NumberGroupCount;

		private int m_BarIndex;
		/// <summary>
		/// World position where the newly lit number is parked: the spot of the number that just
		/// left, or item 0's spot in Recovery.
		/// </summary>
		private Vector3 m_PreparatoryNumberSeat;
		private float m_NumberDistanceX;

		/// <summary>
		/// Tween ids let OnDestroy kill running tweens. The first-number move appends the bar index
		/// to the move key.
		/// </summary>
		private const string c_TweenTopBarAlphaKey = "G72TweenTopBarAlphaKey";
		private const string c_TweenTopBarNumberMoveKey = "G72TweenTopBarNumberMoveKey";

		private void OnDestroy()
		{
			DG.Tweening.DOTween.Kill(c_TweenTopBarAlphaKey);
			DG.Tweening.DOTween.Kill(c_TweenTopBarNumberMoveKey);
			for (int i = 0; i < m_NumberGroupCount; i++)
			{
				DG.Tweening.DOTween.Kill(c_TweenTopBarNumberMoveKey + i);
			}
		}

		public void Init()
		{
			// Starts almost transparent, matching the end value of the HideBar fade.
			m_TopBarUIWidget.alpha = 0.001f;
			m_NumberGroupRoot.transform.localPosition = new Vector3(0, 0, 0);
			
			m_NumberGroupCount = m_NumberGroupAry.Length;
			for(int i = 0; i < m_NumberGroupCount; i++)
			{
				m_NumberGroupAry[i].Init();
			}
			m_TargetNumber1.Init();
			m_TargetNumber2.Init();
		}

		public void Reset()
		{
			m_NumberGroupRoot.transform.localPosition = new Vector3(0, 0, 0);
			for (int i = 0; i < m_NumberGroupCount; i++)
			{
				m_NumberGroupAry[i].Show();
				m_NumberGroupAry[i].SetOriginPos();
				m_NumberGroupAry[i].Darker();
			}
			m_NumberGroupAry[0].Lighter();

			m_TargetNumber1.ChangeNumber(0);
			m_TargetNumber1.Show();
			m_TargetNumber2.Hide();
			m_BarIndex = 0;
			m_NumberDistanceX = 0;
		}

		public void Recovery(int Index)
		{
			m_BarIndex = Index;
			int targetIndex = Index;
			// Once the index reaches the count, the highlight falls back one, e.g. count 5 and
			// Index 5 gives 4.
			if(Index >= m_NumberGroupCount)
			{
				targetIndex--;
			}
			Debug.Log("targetIndex = " + targetIndex, Debug.PrintLevel.all);
			
			m_PreparatoryNumberSeat = m_NumberGroupAry[0].transform.position;
			float moveDistance = 0;
			if (m_BarIndex < m_NumberGroupCount && m_BarIndex > 0)
			{
				// Shifts the root so number Index lands where number 0 was. For example, local x
				// values of 0 and 300 for items 0 and 2 give a shift of -300. The seat is read
				// before this shift.
				moveDistance = m_NumberGroupAry[0].transform.localPosition.x - m_NumberGroupAry[m_BarIndex].transform.localPosition.x;
			}

			m_NumberGroupRoot.transform.localPosition = new Vector3(m_NumberGroupRoot.transform.localPosition.x + moveDistance, 0);

			for (int i = 0; i < Index; i++)
			{
				m_NumberGroupAry[i].Hide();
			}

			m_NumberGroupAry[targetIndex].Lighter();
			m_NumberGroupAry[targetIndex].transform.position = m_PreparatoryNumberSeat;
			
			m_TargetNumber1.ChangeNumber(Index);

			// ShowBar plays Idle and fades in, then the Recovery state replaces Idle at once.
			ShowBar();
			ShowBarWithNoAnimator();
		}
		
		public void HideBar()
		{
			m_Animator.SetTrigger("NoLoop");
			DOVirtual.Float(1, 0.001f, 0.5f, (float a) => {
				m_TopBarUIWidget.alpha = a;
			}).SetId(c_TweenTopBarAlphaKey);
		}

		public void ShowBar()
		{
			// Clears a pending NoLoop trigger left by HideBar so it does not fire after the bar is
			// shown again.
			m_Animator.ResetTrigger("NoLoop");
			PlayIdle();
			DOVirtual.Float(0.001f, 1, 0.5f, (float a) => {
				m_TopBarUIWidget.alpha = a;
			}).SetId(c_TweenTopBarAlphaKey);
		}

		public void PlayIdle()
		{
			m_Animator.Play("Idle", 0, 0);
		}

		/// <summary>
		/// 播放顯示BAR動畫
		/// </summary>
		public void ShowBarWithAnimator()
		{
			m_Animator.Play("Into", 0, 0);
			PlayEnterBarAudio();
		}

		/// <summary>
		/// 播放顯示BAR 無動畫
		/// </summary>
		public void ShowBarWithNoAnimator()
		{
			m_Animator.Play("Recovery", 0, 0);
		}

		/// <summary>
		/// 播放中獎時數字放大
		/// </summary>
		public void PlayTargetNumberWin()
		{
			m_TargetNumAnimator.Play("Win", 0, 0);
		}
		
		public void PlayTargetNumberChange()
		{
			m_TargetNumAnimator.Play("Change", 0, 0);
		}

		/// <summary>
		/// 傳進判斷倍率是否增加
		/// </summary>
		/// <param name="Index"></param>
		/// <returns></returns>
		public bool CheckAndChangeMultiplierNumber(int Index)
		{
			// An equal or lower index returns false and changes nothing.
			if (m_BarIndex < Index)
			{
				m_BarIndex = Index;
				TweenMoveTargetNumber();
				return true;
			}
			return false;
		}

		/// <summary>
		/// 傳送第一個數字到右邊
		/// </summary>
		private void TweenMoveTargetNumber()
		{
			// m_BarIndex must already be raised here. Number m_BarIndex - 1 is the one that
			// leaves, and its current spot becomes the seat for the next number.
			m_PreparatoryNumberSeat = m_NumberGroupAry[m_BarIndex - 1].transform.position;
			CalculatorNextDistanceX();

			m_TargetNumber2.ChangeNumber(m_BarIndex);
			m_NumberGroupAry[m_BarIndex - 1].MoveToMultiplier(m_TargetNumber1.transform.position.x,
				c_TweenTopBarNumberMoveKey + m_BarIndex, OnTweenFirstNumToTargetComplete);
			PlayNumberMoveAudio();
		}

		/// <summary>
		/// 讓外進去的左邊數字移動到正確位置
		/// </summary>
		private void TweenMoveOthersNumber()
		{	
			if (m_BarIndex <= m_NumberGroupCount)
			{
				m_NumberGroupRoot.transform.DOLocalMoveX(m_NumberGroupRoot.transform.localPosition.x + m_NumberDistanceX, 0.5f)
				.OnComplete(OnTweenOtherNumsComplete).SetId(c_TweenTopBarNumberMoveKey);
			}
			else
			{
				OnTweenMoveAllComplete();
			}
		}

		/// <summary>
		/// 將下一個數字創造到預備位置飛向中央
		/// </summary>
		private void TweenMoveNextNumberLighter()
		{
			m_NumberGroupAry[m_BarIndex].LighterWithAnimation();
			m_NumberGroupAry[m_BarIndex].MoveToPreparatorySeat(m_PreparatoryNumberSeat,
				c_TweenTopBarNumberMoveKey, OnTweenMoveAllComplete);
		}

		/// <summary>
		/// 計算移動多少距離 移動距離為下一個數字對上一個數字的座標差
		/// </summary>
		private void CalculatorNextDistanceX()
		{
			if (m_BarIndex < m_NumberGroupCount && m_BarIndex > 0)
			{
				// Spacing between neighbouring numbers. For example, local x values of 300 and 450
				// give -150, a slide of 150 to the left. Outside 0 < m_BarIndex < count the
				// previous value is kept.
				m_NumberDistanceX = m_NumberGroupAry[m_BarIndex - 1].transform.localPosition.x 
					- m_NumberGroupAry[m_BarIndex].transform.localPosition.x;
			}
		}

		/// <summary>
		/// 確認是否為最後一個倍率
		/// </summary>
		/// <returns></returns>
		public bool CheckLastestIndex()
		{
			return m_BarIndex >= m_NumberGroupCount;
		}
		#region Animator functions
		/// <summary>
		/// 框框動畫結束
		/// </summary>
		public void OnIntoAniComplete()
		{
			if (Event_TopBarShowAniComplete != null)
			{
				Event_TopBarShowAniComplete();
			}
		}

		/// <summary>
		/// 第一個數字移動至定位
		/// </summary>
		private void OnTweenFirstNumToTargetComplete()
		{
			PlayNumberMoveStopAudio();
			PlayTargetNumberChange();
			TweenMoveOthersNumber();
		}

		/// <summary>
		/// 在動畫期間將數字倍率轉正
		/// </summary>
		public void OnPlayTargetNumberChangeComplete()
		{
			// Called from outside this class. It puts the new multiplier on the first number and
			// hides the second, which held the value during the change.
			m_TargetNumber1.ChangeNumber(m_BarIndex);
			m_TargetNumber1.Show();
			m_TargetNumber2.Hide();
		}

		/// <summary>
		/// 所有下一個數字到達後
		/// </summary>
		private void OnTweenOtherNumsComplete()
		{
			// At the last number there is no next one to light, so the chain ends after the slide.
			if (m_BarIndex == m_NumberGroupCount)
			{
				OnTweenMoveAllComplete();
			}
			else
			{
				TweenMoveNextNumberLighter();
			}
		}

		/// <summary>
		/// 揭曉倍率移動完成
		/// </summary>
		private void OnTweenMoveAllComplete()
		{
			if (Event_TopBarMoveNumAniComplete != null)
			{
				Event_TopBarMoveNumAniComplete();
			}
		}
		#endregion

		#region audio
		/// <summary>
		/// "72_fg_miltbar"//進入倍率條
		/// </summary>
		private void PlayEnterBarAudio()
		{
			SlotAudioManager.Instance.PlayOnce("72_fg_miltbar");
		}
		/// <summary>
		/// "72_fg_miltmove"//倍率條移動
		/// </summary>
		private void PlayNumberMoveAudio()
		{
			SlotAudioManager.Instance.PlayOnce("72_fg_miltmove");
		}
		/// <summary>
		/// "72_fg_miltstop"//倍率條停止
		/// </summary>
		private void PlayNumberMoveStopAudio()
		{
			SlotAudioManager.Instance.PlayOnce("72_fg_miltstop");
		}
		#endregion
	}
}
