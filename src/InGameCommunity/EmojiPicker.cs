/*
 * Lets the local player pick an emoji from a popup and sends it. The object stays inactive until
 * SetSeatController supplies the seat and table. OnClickExpressionBtn toggles the popup through
 * animator parameters, and the icon colliders and the blocking background collider follow the open
 * flag. Picking an icon closes the popup, shows the emoji on the own seat, sends it through the
 * table and disables the open button for four seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace InGameCommunity
{
	public class EmojiPicker : MonoBehaviour 
	{
		[SerializeField] private BoxCollider m_BlockBg;
		[SerializeField] private Animator m_EmojiAnimator;
		[SerializeField] private Collider[] m_IconCollider;
		[SerializeField] private UIButton m_OpenIconBtn;

		[SerializeField] private float m_fShowTime = 3f;

		private Coroutine m_ShowCoroutine;
		private Seat m_SeatCtrl;
		private TableController m_tableCtrl;

		private bool m_IsOpen;

		void Awake()
		{
			gameObject.SetActive(false);
			// m_IsOpen starts false, so the icon colliders start disabled.
			SwitchIconColldider(m_IsOpen);
		}

		public void SetSeatController(TableController _tableCtrl, Seat _seat) {
			if (_seat != null)
			{
				m_SeatCtrl = _seat;
			}
			if (_tableCtrl != null)
			{
				m_tableCtrl = _tableCtrl;
			}
			// Activation happens even when both arguments are null, in which case the previous
			// references are kept.
			gameObject.SetActive(true);
		}

		public void OnClickExpressionBtn() 
		{
			// Orientation is read again on every toggle, so the animator opens the popup in the
			// current layout.
			if (ScreenCtrl.Instance.IsScreenPortrait == true)
			{
				m_EmojiAnimator.SetBool("isPortrait", true);
			}
			else
			{
				m_EmojiAnimator.SetBool("isPortrait", false);
			}

			m_IsOpen = !m_IsOpen;
			m_EmojiAnimator.SetBool("isOpen", m_IsOpen);
			SwitchIconColldider(m_IsOpen);
			m_BlockBg.enabled = m_IsOpen;

			if (m_IsOpen)
			{
				// The event is logged only when the popup opens, not when it closes.
				LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.INGAME_COMMUNITY_CLICK_EMOJI, string.Empty, string.Empty, false);
			}
		}

		/// <summary>
		/// Forces the closed state without updating orientation or logging, unlike the toggle.
		/// </summary>
		public void CloseExpressionBtn()
		{
			m_IsOpen = false;
			m_EmojiAnimator.SetBool("isOpen", m_IsOpen);
			SwitchIconColldider(m_IsOpen);
			m_BlockBg.enabled = m_IsOpen;
		}

		public void OnClickExpressionIcon(string iIconName) 
		{
			int _index = GetNameIndex(iIconName);

			// Icons are clickable only while the popup is open, so this toggle closes it.
			OnClickExpressionBtn();

			m_SeatCtrl.ShowEmoji(_index);

			m_tableCtrl.SendEmoji(_index);

			// The open button is locked only when it is assigned; FinishShow unlocks it four
			// seconds later.
			if (m_OpenIconBtn != null)
			{
				m_OpenIconBtn.SetState(UIButtonColor.State.Disabled, true);
				m_OpenIconBtn.GetComponent<BoxCollider>().enabled = false;	
				StartCoroutine(FinishShow());
			}
		}

		private void SwitchIconColldider(bool bActive)
		{
			if (m_IconCollider != null && m_IconCollider.Length > 0)
			{
				for (int i = 0; i < m_IconCollider.Length; i++)
				{
					m_IconCollider[i].enabled = bActive;
				}
			}
		}

		private int GetNameIndex (string strSpriteName)
		{
			// The third '_'-separated part, minus one, is the emoji index, e.g. "a_b_5" gives 4; a
			// non-numeric part makes TryParse output 0, which becomes -1.
			string[] _splitAry = strSpriteName.Split('_');
			int _index = 100;
			
			if(_splitAry[2] != null)
			{
				int.TryParse(_splitAry[2], out _index);
			}
			
			_index--;
			
			return _index;
		}

		private IEnumerator FinishShow()
		{
			yield return new WaitForSeconds(4f);
			m_OpenIconBtn.GetComponent<BoxCollider>().enabled = true;
			if (m_OpenIconBtn != null)
			{
				m_OpenIconBtn.SetState(UIButtonColor.State.Normal, true);
			}
		}

		public void ActiveButtonCollider(bool bActive)
		{
			if (m_OpenIconBtn != null)
			{
				m_OpenIconBtn.GetComponent<BoxCollider>().enabled = bActive;
			}
		}
	}
}
