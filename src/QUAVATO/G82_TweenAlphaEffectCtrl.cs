/*
 * Fades a set of CanvasGroups in or out together as one canvas effect. Init caches the array
 * length and hides every group. Each tween gets the id prefix plus its index, so Exit can kill all
 * of them by id. Only the first group's tween reports completion through Event_Finish.
 */
namespace QUAVATO
{
	using DG.Tweening;
	using UnityEngine;

	/// <summary>
	/// Tween透明度
	/// </summary>
	public class G82_TweenAlphaEffectCtrl : CanvasObjectEffectBase
	{
		/// <summary>
		/// CanvasGroup陣列
		/// </summary>
		[SerializeField]
		private CanvasGroup[] m_CanvasGroupAry;

		/// <summary>
		/// CanvasGroup陣列長度
		/// </summary>
		private int m_CanvasGroupLength = 0;

		/// <summary>
		/// 轉換表演Tween的Key
		/// </summary>
		private const string c_ProcessTweenKey = "SceneChange_";

		/// <summary>
		/// 初始化
		/// </summary>
		public override void Init()
		{
			// Every loop uses this cached count, so Init must run first; before it, the count is 0
			// and show and hide do nothing.
			m_CanvasGroupLength = m_CanvasGroupAry.Length;
			HideImmediately();
		}

		/// <summary>
		/// 離開
		/// </summary>
		protected override void Exit()
		{
			for (int i = 0; i < m_CanvasGroupLength; i++)
			{
				DOTween.Kill(c_ProcessTweenKey + i);
			}
		}

		/// <summary>
		/// 有漸層顯示
		/// </summary>
		public override void ShowWithFade()
		{
			for (int i = 0; i < m_CanvasGroupLength; i++)
			{
				// Each group is set to alpha 0.01, activated, then faded to 1 over one second.
				m_CanvasGroupAry[i].alpha = 0.01f;
				m_CanvasGroupAry[i].gameObject.SetActive(true);
				m_DoProcessTween = m_CanvasGroupAry[i]
								   .DOFade(1, 1f)
								   .SetId(c_ProcessTweenKey + i);

				// Only group 0 reports completion; all groups share the same duration, so it ends
				// with the rest. An empty array never raises Event_Finish.
				if (i == 0)
				{
					m_DoProcessTween.OnComplete(OnComplete);
				}
			}
		}

		/// <summary>
		/// 沒漸層顯示
		/// </summary>
		public override void ShowImmediately()
		{
			for (int i = 0; i < m_CanvasGroupLength; i++)
			{
				m_CanvasGroupAry[i].alpha = 1;
				m_CanvasGroupAry[i].gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// 有漸層隱藏
		/// </summary>
		public override void HideWithFade()
		{
			for (int i = 0; i < m_CanvasGroupLength; i++)
			{
				// A for loop shares one variable across iterations, so the copy gives each lambda
				// its own group.
				int index = i;
				m_DoProcessTween = m_CanvasGroupAry[i]
								   .DOFade(0.01f, 0.25f)
								   .OnComplete(() => m_CanvasGroupAry[index].gameObject.SetActive(false))
								   .SetId(c_ProcessTweenKey + i);

				if (i == 0)
				{
					m_DoProcessTween.OnComplete(OnComplete);
				}
			}

		}

		/// <summary>
		/// 沒漸層隱藏
		/// </summary>
		public override void HideImmediately()
		{
			for (int i = 0; i < m_CanvasGroupLength; i++)
			{
				// Deactivates without changing alpha or killing running tweens.
				m_CanvasGroupAry[i].gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// On演出結束
		/// </summary>
		private void OnComplete()
		{
			if (Event_Finish != null)
			{
				Event_Finish(this);
			}
		}
	}

}
