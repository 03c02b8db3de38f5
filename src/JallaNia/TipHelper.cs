/*
 * Shows a tip while the pointer is over a UI element. Start subscribes to the enter and exit
 * events of m_EventTarget, which defaults to the parent. It fills the text then if tables are
 * loaded, or else on first show. Filling looks up a static string or a skill table entry from
 * m_StrID and m_StrValue, then sizes the content and background to the text. Showing scales the
 * tip from 0 to 1 over 0.25 seconds; hiding scales it back and deactivates it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using EntityLibrary;

namespace JallaNia
{
	/// <summary>
	/// Tip提示 (Tip節點主要功能: 顯示 提示, 圖片需要有白色 9 宮格白底)
	/// 使用須知: 
	/// (1)須將 对应的 triggertip 放在需 trigger tip 的節點底下 做為子層
	/// (2)tip 請為 唯一的一個, 他有數種類型, 暫時以 switch 來劃分
	/// (3)rect test 作為 觸發的區域
	/// </summary>
	public class TipHelper : MonoBehaviour 
	{
		[SerializeField]
		private bool m_IsShowNote = true;
		[SerializeField]
		private ETipType m_TipType; //tip類型: 
		[SerializeField]
		private string m_StrID;//固定字串才用
		[SerializeField]
		private string m_StrValue;//xls檔裡面一對值
		[SerializeField]
		private GameObject m_Tip; //要觸發出來的Tip目標
		[SerializeField]
		private Text m_Title; //Tip Text
		[SerializeField]
		private Text m_Content; //Tip Text
		[SerializeField]
		private Image m_BG; //tip bg
		[SerializeField]
		private GameObject m_EventTarget; //事件接收target
		//tweening
		private Sequence m_Plan;

		/// <summary>
		/// Set after the first fill once tables are ready, even if the lookup failed, so a failed
		/// lookup is not retried on show.
		/// </summary>
		private bool m_IsFillInfo;

		/// <summary>
		/// Padding added to the background size beyond the text.
		/// </summary>
		private const float m_BGAddWidth = 20;
		private const float m_BGAddHeight = 10;

		// Use this for initialization
		void Start ()
		{
			InitUISpec();
			//tablemanager 可以用了 填色
			if(TableLoader.Instance.IsTableReady)
			{
				InitTipInfo();
			}
		}
		void OnDestroy()
		{
			//移除
			if(m_EventTarget != null)
			{
				EventListener.Get(m_EventTarget).onEnter -= OnTipShow; 
				EventListener.Get(m_EventTarget).onExit -= OnTipHide; 
			}
		}		
		private bool UpdateTipInfo()
		{
			switch (m_TipType)
			{
				case ETipType.Fixed:
					if(m_StrID != string.Empty)
					{
						string _TextStr = LanguageManager.Instance.GetStaticString(m_StrID);
						m_Title.text = _TextStr;
					}
				break;
				
				case ETipType.Skill:
					// Convert.ToUInt16 throws on non-numeric text or values above 65535.
					ushort _SkillKey = System.Convert.ToUInt16(m_StrID);
					ushort _SkillLV = System.Convert.ToUInt16(m_StrValue);
					SkillTipMsg _SkillTipMsg = TableManager.GetSkillTipMsg(_SkillKey, _SkillLV);
					if(_SkillTipMsg == null)
					{
						return false;
					}

					m_Title.text = _SkillTipMsg.Title;
					m_Content.text = _SkillTipMsg.Content;

					//代熱砲特別註清
					if (m_IsShowNote && _SkillTipMsg.Note != string.Empty && _SkillTipMsg.Note != "NONE")
					{
						m_Content.text += "\n";
						m_Content.text += _SkillTipMsg.Note;
						
						RectTransform _TMPParent = GetComponent<RectTransform>();
						if (_TMPParent != null)
						{
							Vector3 _TempPos = _TMPParent.localPosition;
							_TempPos.y += 14;
							_TMPParent.localPosition = _TempPos;
						}
					}
				break;

				case ETipType.VIP:
					//VIP 暫時沒有需求
				break;
				// For None or an unknown type, this returns false before any resizing.
				default:
					return false;
			}

			//重設訊息區域
			m_Content.rectTransform.sizeDelta = new Vector2(m_Content.rectTransform.rect.width, m_Content.preferredHeight);

			//bg resiz
			float _BGHeight = m_Title.rectTransform.rect.height;
			float _BGWidth = m_BG.rectTransform.rect.width;
			// Title height 30 and content height 50 give 30 + 50 + 10 = 90, with width equal to
			// the content's preferred width + 20. Without content, only the title's height and its
			// preferred width + 20 are used.
			if(m_Content.text.Trim() != string.Empty)
			{
				_BGHeight += m_Content.rectTransform.rect.height + m_BGAddHeight;
				_BGWidth = m_Content.preferredWidth;
				_BGWidth += m_BGAddWidth;

			}
			else
			{
				_BGWidth = m_Title.preferredWidth + m_BGAddWidth;
			}
			m_BG.rectTransform.sizeDelta = new Vector2(_BGWidth, _BGHeight);

			return true;
		}

		//提供外部刷新 
		public void UpdateTipInfo(string StrID, string StrValue, ETipType TipType = ETipType.None)
		{
			m_StrID = StrID;
			m_StrValue = StrValue;
			// Passing None keeps the current type.
			if(TipType != ETipType.None)
			{
				m_TipType = TipType;
			}

			// The result is ignored here, and m_IsFillInfo is left unchanged.
			UpdateTipInfo();
		}

		/// <summary>
		/// UI 初始化
		/// </summary>
		private void InitUISpec()
		{
			//需要受到事件通知的對像, 預設為  TipHelper 的挂载目標繼承目標 (二者要為同一個層級)
			if(m_EventTarget == null)
			{
				// With no parent and no target, nothing is subscribed and the default text is not
				// set.
				if(this.transform.parent == null)
				{
					return;
				}
				m_EventTarget = this.transform.parent.gameObject;
			}
			EventListener.Get(m_EventTarget).onEnter += OnTipShow; 
			EventListener.Get(m_EventTarget).onExit += OnTipHide; 
			//Set Default text
			m_Title.fontSize = 24;
			m_Content.fontSize = 24;
			m_Title.text = string.Empty;
			m_Content.text = string.Empty;
			//set init Bg alpha
			Color _TempColor = m_BG.color;
			_TempColor.a = 0.8f;
			m_BG.color = _TempColor;
			//set padding up down
			m_Content.lineSpacing = 1.2f;
		}
		
		//顯示時 -> 填色
		private void InitTipInfo()
		{
			if(m_IsFillInfo)
			{
				return;
			}
			//导表進度
			if(!TableLoader.Instance.IsTableReady)
			{
				return;
			}
			
			bool _IsUpdated = UpdateTipInfo();
			//fill 內容後 destory掉監聽器
			if(m_EventTarget != null && _IsUpdated && m_Title.text == string.Empty)
			{
				EventListener.Get(m_EventTarget).onEnter -= OnTipShow; 
				EventListener.Get(m_EventTarget).onExit -= OnTipHide;
			}

			m_IsFillInfo = true;
		}

		private void OnTipShow(GameObject Obj)
		{
			if(!m_IsFillInfo)
			{
				//填色
				InitTipInfo();
			}
			//顯示
			m_Tip.SetActive(true);
			//tweening
			m_Tip.transform.localScale = Vector3.zero;
			// Killing without completing stops a running hide before it deactivates the tip, so
			// show and hide never tween at the same time.
			m_Plan.Kill(false);
			m_Plan = DOTween.Sequence();
			m_Plan.Append(m_Tip.transform.DOScale(1.0f, 0.25f).SetEase(Ease.Linear));
			m_Plan.OnComplete(()=>{m_Plan.Kill(false);});
			m_Plan.Play();
		}

		private void OnTipHide(GameObject Obj)
		{
			m_Plan.Kill(false);
			m_Plan = DOTween.Sequence();
			m_Plan.Append(m_Tip.transform.DOScale(0.0f, 0.25f).SetEase(Ease.Linear));
			m_Plan.OnComplete(()=>{
				m_Tip.SetActive(false); 
				m_Plan.Kill(false);});
			m_Plan.Play();

		}	
	}
}
