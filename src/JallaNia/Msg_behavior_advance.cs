/*
 * Fills a message popup with text, an optional image and title, a button label and callbacks, then
 * shows it through the base window. A message whose TMsgType is equal to or lower than the one
 * currently showing is ignored. OnDisable resets the level to Default, so Normal or High messages
 * can open again. An optional countdown coroutine labels the confirm button with the remaining
 * seconds and then acts as if the button were pressed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

namespace JallaNia
{
	public class Msg_behavior_advance : Msg_behavior
	{
		public Text MSGText;
		public GameObject MSGBtn_Confirm;
		public Text MSGBtn_Confirmtext;
		public GameObject MSGBtn_Back;
		public GameObject m_Line;
		public Text m_TitileMSGText;
		public Image m_Image;
		private Vector3 m_NoImageTextPosition = new Vector3(0.0f, 100f, 0f);
		private Vector3 m_ImageTextPosition = new Vector3(0.0f, 26.5f, 0f);

		private int m_LangIndex = 0;
		/// <summary>
		/// Indexed by the integer value of the LanguageManager.Language chosen in UpdateMSG, so the
		/// order of entries must match those enum values.
		/// </summary>
		private string[] m_Btnlang = { "確認", "确认", "Confirm" };
		private string m_BtnTextValue = string.Empty;
		private float m_countDown;
		private TMsgType m_MsgType = TMsgType.Default;

		public enum TMsgType
		{
			/// <summary>
			/// 未false的狀態 讓跳出的東西去判斷用
			/// </summary>
			Default,
			/// <summary>
			/// 一般級別的訊息
			/// </summary>
			Normal,
			/// <summary>
			/// 高級別的訊息
			/// </summary>
			High,
		}

		public void PlayBtnSound(GameObject btn = null)
		{
			// With no stored callback the confirm button just closes the window; otherwise the
			// callback runs once and is then cleared.
			if (abc == null)
			{
				CloseWindow();
				return;
            }
			((EventListener.VoidDelegate)abc)(btn);
			abc = null;
        }
		private object abc;

		public void UpdateMSG(string msg, TMsgType _type, EventListener.VoidDelegate AfterFunc = null, EventListener.VoidDelegate CloseFunc = null,Sprite istexture = null, bool isclose = false,string titleMsg = "",float countdown = 0f,string BtnText = "")
		{
			// For example, while a High message is shown a Normal one returns here, and a second
			// High one is dropped too, because equal levels do not replace each other.
			if (_type <= m_MsgType) return;
			m_MsgType = _type;
            // Any countdown still running from an earlier message is stopped before the new one is
            // set up.
            StopCoroutine("CountDownTime");
			if (BtnText == string.Empty)
			{
				switch (LanguageManager.Instance.GetLanguage())
				{
					case "CHT":
						m_LangIndex = (int)LanguageManager.Language.CHT;
                        break;
                    case "CHS":
                        m_LangIndex = (int)LanguageManager.Language.CHS;
                        break;
                    default:
                        m_LangIndex = (int)LanguageManager.Language.English;
                        break;
				}

				m_BtnTextValue = m_Btnlang[m_LangIndex];
			}
			else
            {
				m_BtnTextValue = BtnText;
			}
            if (AfterFunc != null)
            {
				abc = AfterFunc;
                // Both branches route the confirm click through PlayBtnSound, which chooses
                // between running the callback and closing the window.
                EventListener.Get(MSGBtn_Confirm).onClick = PlayBtnSound;
            }
            else
            {
				abc = null;
                EventListener.Get(MSGBtn_Confirm).onClick = PlayBtnSound;
            }
            if (CloseFunc != null)
            {
                EventListener.Get(MSGBtn_Back).onClick = CloseFunc;
            }
            else
            {
                EventListener.Get(MSGBtn_Back).onClick = CloseWindow;
            }

            MSGBtn_Back.SetActive(isclose);

			if (istexture != null)
			{
				m_Image.sprite = istexture;
				MSGText.GetComponent<RectTransform>().anchoredPosition = m_ImageTextPosition;
				m_Image.gameObject.SetActive(true);
				MSGText.fontSize = 26;
			}
			else
			{
				MSGText.GetComponent<RectTransform>().anchoredPosition = m_NoImageTextPosition;
				m_Image.gameObject.SetActive(false);
				MSGText.fontSize = 23;
			}
			MSGText.text = msg;

			// The title layout overrides the text position and font size chosen by the image
			// branch above.
			if(titleMsg != string.Empty)
            {
				MSGText.GetComponent<RectTransform>().anchoredPosition = m_ImageTextPosition;
				m_TitileMSGText.text = titleMsg;
				m_Line.SetActive(true);
				MSGText.fontSize = 26;
            }
            else
            {
				MSGText.GetComponent<RectTransform>().anchoredPosition = m_NoImageTextPosition;
				m_Line.SetActive(false);
				MSGText.fontSize = 23;
			}

            MSGBtn_Confirmtext.text = m_BtnTextValue;

			ShowWindow();

			if(countdown > 0f)
            {
				m_countDown = countdown;
				StartCoroutine("CountDownTime");
			}

		}

		IEnumerator CountDownTime()
        {
			if(m_countDown > 0f)
            {
				// The label shows the remaining seconds as a whole number, refreshed each frame,
				// until the time runs out and the confirm action fires.
				for (float i = m_countDown; i > 0f; i -= Time.deltaTime)
				{
					MSGBtn_Confirmtext.text = m_BtnTextValue + "(" + i.ToString("F0") + ")";
					yield return 0;
				}
				PlayBtnSound();

			}
		}

		private void OnDisable()
		{
			StopCoroutine("CountDownTime");
			// Resetting the level here is what lets later messages pass the priority check in
			// UpdateMSG.
			m_MsgType = TMsgType.Default;
			m_countDown = 0f;
			m_Image.sprite = null;
			MSGText.text = string.Empty;
			m_TitileMSGText.text = string.Empty;
			m_BtnTextValue = string.Empty;
		}
	}
}
