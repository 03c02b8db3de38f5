/*
 * Shows one slot symbol by passing its sprite index to a sprite changer and lifting the
 * SpriteRenderer's sorting order by the symbol's depth. Awake records the base order that
 * ChangeSymbol builds on, and the getters prefer the SpriteRenderer when it is assigned.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

namespace QUAVATO 
{
	public class UGUI_SymbolEx : MonoBehaviour 
	{
		[NonSerialized] public SlotGameEx.SymbolInfomation m_SymbolInfo;
		[SerializeField] protected SpriteRenderer m_Sprite = null;
		[SerializeField] protected UGUISpriteChange m_SpriteChange = null;

		[SerializeField] protected int m_OriginalOrderInLayer = 0;

		public SpriteRenderer SpriteRenderer { get { return m_Sprite; } }
		/// <summary>
		/// Recording the base order lets each change set an absolute value instead of stacking:
		/// base 5 with depth 3 gives 8, and a later depth 0 returns it to 5.
		/// </summary>
		void Awake()
		{
			if (m_Sprite != null)
				m_OriginalOrderInLayer = m_Sprite.sortingOrder;
		}

		public virtual void ChangeSymbol(SlotGameEx.SymbolInfomation _info)
		{
			m_SymbolInfo = _info;
			if (m_SpriteChange != null)
				m_SpriteChange.ChangeSprite(m_SymbolInfo.SpriteIndex);
			if (m_Sprite != null)
			{
				// A depth of zero or below puts the sprite back on the base order.
				if (_info.SymbolDepth > 0 )
					m_Sprite.sortingOrder = m_OriginalOrderInLayer + _info.SymbolDepth;
				else
					m_Sprite.sortingOrder = m_OriginalOrderInLayer;
			}
		}

		public virtual void Show()
		{
			gameObject.SetActive(true);
		}

		public virtual void Hide()
		{
			gameObject.SetActive(false);
		}

		/// <summary>
		/// 取得排序優先權
		/// </summary>
		/// <returns>The priority.</returns>
		public int GetOrder()
		{
			if (m_Sprite != null)
				return m_Sprite.sortingOrder;

			// With no SpriteRenderer, the order comes from the sibling index in the hierarchy.
			return transform.GetSiblingIndex();
		}

		public Sprite GetSprite()
		{
			if (m_Sprite != null)
				return m_Sprite.sprite;
			else if (m_SpriteChange.TargetImage != null)
				return m_SpriteChange.TargetImage.sprite;

			return null;
		}

		/// <summary>
		/// 取得UGUI Image
		/// </summary>
		/// <returns>The image.</returns>
		public UnityEngine.UI.Image GetImage()
		{
			if (m_SpriteChange.TargetImage != null)
				return m_SpriteChange.TargetImage;
			return null;
		}

		public void SetEnable(bool _bIsShow)
		{
			m_SpriteChange.SetEnable(_bIsShow);
		}
	}
}
