/*
 * Represents one page-indicator ball, shown or hidden by scaling BallObj between 0 and 1. The
 * change is either instant or a DOTween value tween lasting m_Duration, which the controller
 * copies from its ScaleDuration before calling Init.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace QUAVATO
{
	public class UGUI_PageBallItem : MonoBehaviour
	{
		public RectTransform BallObj;

		[HideInInspector]
		public float m_Duration;

		//=========================================
		#region GraphyicFuntion
		void SetScale(Vector3 scale)
		{
			BallObj.gameObject.transform.localScale = scale;
		}
		#endregion

		//=========================================
		#region Init

		/// <summary>
		/// 初始化物件
		/// </summary>
		public void Init()
		{
			// Zero scale is the hidden state. The controller calls this on every new ball and on
			// each ball after a resize.
			SetScale (Vector3.zero);
		}

		#endregion


		//=========================================
		#region Animator


		/// <summary>
		/// 隱藏小球
		/// </summary>
		/// <param name="type">動畫種類</param>
		public void Hide(UGUI_PageBallCtrl.AnimType type)
		{
			// Only NORMAL and FADEOUT act here; any other type does nothing. The fade always
			// starts from 1, whatever the current scale.
			switch (type) {
			case UGUI_PageBallCtrl.AnimType.NORMAL:
				{
					SetScale (Vector3.zero);
					break;
				}
			case UGUI_PageBallCtrl.AnimType.FADEOUT:
				{
					DOVirtual.Float (1, 0, m_Duration, value => {
						BallObj.localScale = new Vector3 (value, value, value);
					});
					break;
				}
			default:
				break;
			}
		}

		/// <summary>
		/// 顯示小球
		/// </summary>
		/// <param name="type">動畫種類</param>
		public void ShowUp( UGUI_PageBallCtrl.AnimType type )
		{
			switch (type) {
			case UGUI_PageBallCtrl.AnimType.NORMAL:
				{
					SetScale (Vector3.one);
					break;
				}
			case UGUI_PageBallCtrl.AnimType.FADEIN:
				{
					DOVirtual.Float (0, 1, m_Duration, value => {
						BallObj.localScale = new Vector3 (value, value, value);
					});
					break;
				}
			default:
				break;
			}
		}

		#endregion
	}
}
