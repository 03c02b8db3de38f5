/*
 * Drives one numeric display in a top bar by swapping digit sprites, cross-fading a normal and a
 * dark widget, and tweening the object away. Init must run first, since it stores the start
 * position and the changer count that ChangeNumber loops over.
 */
using DG.Tweening;
using System;
using UnityEngine;

namespace QUAVATO
{
	public class G72_SGTopBarNumCtrl : MonoBehaviour
	{
		[SerializeField] private NGUISpriteChange[] m_SpriteChangerAry;
		[SerializeField] private UIWidget m_NormalWidget;
		[SerializeField] private UIWidget m_DarkWidget;

		private int m_ChangerCount = 0;
		private Vector3 m_OriginPos;

		private void OnDestroy()
		{
			// Kills every tween with this id, which all instances share, not only this object's.
			DOTween.Kill("LighterWithAnimation");
		}

		public void Init()
		{
			m_OriginPos = transform.localPosition;
			m_ChangerCount = m_SpriteChangerAry.Length;
			if (m_NormalWidget != null)
				m_NormalWidget.gameObject.SetActive(true);

			if (m_DarkWidget != null)
				m_DarkWidget.gameObject.SetActive(true);
		}

		public void Show()
		{
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		public void SetOriginPos()
		{
			transform.localPosition = m_OriginPos;
		}

		public Vector3 GetOriginPos()
		{
			return m_OriginPos;
		}

		public void Lighter()
		{
			if (m_NormalWidget != null)
				m_NormalWidget.alpha = 1f;

			if (m_DarkWidget != null)
				m_DarkWidget.alpha = 0.001f;
		}

		public void LighterWithAnimation()
		{
			if (m_NormalWidget != null && m_DarkWidget != null)
				DOVirtual.Float(0.001f, 1f, 0.25f, (float a) =>
				{
					m_NormalWidget.alpha = a;
					// Dark alpha mirrors normal, so their sum stays 1; at a = 0.4 dark is 0.6.
					m_DarkWidget.alpha = 1f - a;
				}).SetId("LighterWithAnimation");
		}

		public void Darker()
		{
			if (m_NormalWidget != null)
				m_NormalWidget.alpha = 0.001f;

			if (m_DarkWidget != null)
				m_DarkWidget.alpha = 1f;
		}

		public void ChangeNumber(int Index)
		{
			// Before Init the count is 0, so nothing changes.
			for (int i = 0; i < m_ChangerCount; i++)
			{
				m_SpriteChangerAry[i].ChangeSprite(Index);
			}
		}

		public void MoveToMultiplier(float PosX, string TweenID, Action OnCompleteEvent)
		{
			Sequence sequence = DOTween.Sequence();
			sequence.SetId(TweenID);
			// Nudges 20 units right in local space, then slides to PosX in world space, 0.6
			// seconds in all.
			sequence.Append(transform.DOLocalMoveX(transform.localPosition.x + 20f, 0.3f).SetEase(Ease.OutCubic));
			sequence.Append(transform.DOMoveX(PosX, 0.3f).SetEase(Ease.Linear));
			sequence.OnComplete(() =>
			{
				// The object is hidden before the caller's callback runs.
				Hide();
				OnCompleteEvent?.Invoke();
			});
		}

		public void MoveToPreparatorySeat(Vector3 TargetPos, string TweenID, TweenCallback OnCompleteEvent)
		{
			transform.DOMove(TargetPos, 0.25f).SetId(TweenID).OnComplete(OnCompleteEvent);
		}
	}
}
