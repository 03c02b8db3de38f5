/*
 * Shows a timed notice of a received gift. Show looks up the GiftData by id through the table
 * controller, sets its icon, opens the animator and writes the send count into the "ShowInfo"
 * label. CloseRoutine closes the notice after five seconds, and a second Show while it is open
 * restarts that timer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace InGameCommunity
{
	public class SendGiftNotify : MonoBehaviour
	{
		//Only For Test
		public void Show_Test(JSON _data)
		{
			int sendNum = _data.ToInt("send_count");
            int giftID = _data.ToInt("gift");
			Show(sendNum, giftID);
		}

		[SerializeField]private MultLangBehaviour m_LabelMLB;
		[SerializeField]private UISprite m_Sprite;

		private Animator m_Animator;
		private Coroutine m_Coroutine;

        private string m_originalText;

		void Awake()
		{
            m_Animator = GetComponent<Animator>();
            m_Coroutine = null;
            m_originalText = string.Empty;
		}

        public void Show(int _realSendCount, int _giftID)
        {
            TableController tableCtrl = InGameRoomSystem.Instance.GetTableController();
            GiftData data = tableCtrl.GetGiftData(_giftID);
            if(data == null)
            {
                // Unknown gift ids are ignored, which leaves any open notice and its timer
                // untouched.
                return;
            }
            
            data.SetGiftIcon(m_Sprite, false, false);
            m_Animator.SetBool("isOpen", true);
            if(m_Coroutine != null)
            {
                StopCoroutine(m_Coroutine);
            }

            //Default Label, may it be changed next time ""x{0}"
            if(m_originalText == string.Empty)
            {
                m_originalText = m_LabelMLB.FindLabel("ShowInfo").text;
            }
            // The stored template is written back before formatting, because formatting replaces
            // the label text and a second call would otherwise have no placeholder left to fill.
            m_LabelMLB.SetLabelString("ShowInfo", m_originalText);
            m_LabelMLB.SetLabelStringFormat("ShowInfo", _realSendCount.ToString());

            m_Coroutine = StartCoroutine(CloseRoutine());
        }

		private IEnumerator CloseRoutine()
		{
			yield return new WaitForSeconds(5f);
			m_Animator.SetBool("isOpen", false);
            //Set to Default Info. Except "chat_format"
            m_LabelMLB.SetLabelString("ShowInfo", m_originalText);
		}
	}
}
