/*
 * Plays an emoji bubble beside a seat for four seconds. Show places the root, the emoji sprite and
 * the background for the requested side, picks the emoji by index and starts the animator.
 * FinishShow later clears the flag, stops the animator and scales the bubble to zero. While
 * m_isShowing is set, calls to Show do nothing, so a new emoji has to wait until the current one
 * ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace InGameCommunity
{
	public class Emoji : MonoBehaviour
	{
		[SerializeField] private Animator m_EmojiAnimator;
		[SerializeField] private NGUISpriteChange m_EmojiSprite;
		[SerializeField] private NGUISpriteChange m_EmojiBG;

		private bool m_isShowing;

		private Seat m_SeatCtrl;

		public void ShowEmoji_Test(JSON _data)
		{
			int _iEmojiType = _data.ToInt("emoji_type");

			Show(_iEmojiType, Side.LEFT);
		}

		/// <summary>
		/// Scale zero plus a disabled animator keeps the bubble invisible until the first Show.
		/// </summary>
		void Awake()
		{
			m_isShowing = false;
			m_EmojiAnimator.gameObject.transform.localScale = Vector3.zero;
			m_EmojiAnimator.enabled = false;
		}

		public void SetSeatController(Seat _seat, bool _bIsSelf) {
			// A null seat keeps the one stored earlier; the second argument is not read.
			if (_seat != null)
			{
				m_SeatCtrl = _seat;
			}
		}

		public void Show(int _idx, Side _side) 
		{
			if (m_isShowing == false)
			{
				// Side and the show trigger are set before the layout switch, so the animator sees
				// the new side when it is enabled below.
				m_EmojiAnimator.SetInteger("Side", (int)_side);
				m_EmojiAnimator.SetTrigger("TriggerShow");

				// RIGHT mirrors the emoji horizontally and BOTTOM vertically; left and right use
				// background sprite 0, top and bottom use sprite 1.
				switch (_side)
				{
				case Side.LEFT :
					{
						transform.localPosition = new Vector3(15f, 0f, 0f);
						m_EmojiSprite.transform.localPosition = new Vector3(57.5f, -2.5f, 0f);
						m_EmojiBG.transform.localPosition = new Vector3(50f, 0f, 0f);
						m_EmojiSprite.transform.localScale = new Vector3(1f, 1f, 1f);
						m_EmojiBG.ChangeSprite(0);
						break;
					}
				case Side.RIGHT :
					{
						transform.localPosition = new Vector3(-100f, 0f, 0f);
						m_EmojiSprite.transform.localPosition = new Vector3(57.5f, -2.5f, 0f);
						m_EmojiBG.transform.localPosition = new Vector3(50f, 0f, 0f);
						m_EmojiSprite.transform.localScale = new Vector3(-1f, 1f, 1f);
						m_EmojiBG.ChangeSprite(0);
						break;
					}
				case Side.TOP :
					{
						transform.localPosition = new Vector3(-42.5f, -66f, 0f);
						m_EmojiSprite.transform.localPosition = new Vector3(0f, -36.31f, 0f);
						m_EmojiBG.transform.localPosition = new Vector3(0f, -30f, 0f);
						m_EmojiSprite.transform.localScale = new Vector3(1f, 1f, 1f);
						m_EmojiBG.ChangeSprite(1);
						break;
					}
				case Side.BOTTOM :
					{
						transform.localPosition = new Vector3(-42.5f, 66f, 0f);
						m_EmojiSprite.transform.localPosition = new Vector3(0f, -36.31f, 0f);
						m_EmojiBG.transform.localPosition = new Vector3(0f, -30f, 0f);
						m_EmojiSprite.transform.localScale = new Vector3(1f, -1f, 1f);
						m_EmojiBG.ChangeSprite(1);
						break;
					}
				}
				
				m_isShowing = true;

				m_EmojiSprite.ChangeSprite(_idx);

				m_EmojiAnimator.enabled = true;
				m_EmojiAnimator.Play(0);

				// The hide delay is a fixed four seconds, not tied to the clip length.
				StartCoroutine(FinishShow());
			}
		}

		private IEnumerator FinishShow()
		{
			yield return new WaitForSeconds(4f);
			m_isShowing = false;
			m_EmojiAnimator.enabled = false;
			m_EmojiAnimator.gameObject.transform.localScale = Vector3.zero;
		}
	}
}
